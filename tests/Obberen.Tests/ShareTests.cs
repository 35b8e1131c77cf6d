using System.IO;
using Util;
using Xunit;

namespace Obberen.Tests
{
    public class ShareTests
    {
        [Fact]
        public void ExportedProfileDecodesAndImportsIntoANewFile()
        {
            // The file name without its extension comes back as the first decoded part.
            string file = Path.Combine(Path.GetTempPath(), "Shared Work.sshk");
            ProfileTests.NewProfile().Save(file);
            var controller = new HotkeyController(new GlobalKeyboardHook());
            controller.Load(file);

            string[] parts = controller.Decode(controller.Export(file));

            Assert.Equal("Shared Work", parts[0]);
            var importer = new HotkeyController(new GlobalKeyboardHook());
            string imported = Path.GetTempFileName();
            // The second decoded part is the profile text that Import writes into the new file.
            importer.Import(parts[1], imported);
            Assert.Equal(ProfileTests.Describe(controller), ProfileTests.Describe(importer));
            File.Delete(file);
            File.Delete(imported);
        }

        [Fact]
        public void DecodeRefusesATextWithoutTheCasing()
        {
            var controller = ProfileTests.NewProfile();

            // Without the ---SSP--- markers Decode must return null instead of throwing.
            Assert.Null(controller.Decode(controller.Export("Work.sshk").Replace("---SSP---", "")));
        }
    }
}
