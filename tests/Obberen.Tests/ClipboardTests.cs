using System;
using System.IO;
using System.Linq;
using System.Text;
using Obberen.Util.Clipboard;
using Xunit;

namespace Obberen.Tests
{
    public class ClipboardTests
    {
        static string[] describe(System.Collections.Generic.IEnumerable<DataClip> clips)
        {
            // Format number plus hex bytes catches changes in order, format and content in one
            // assertion.
            return clips.Select(c => c.Format + ": " + BitConverter.ToString(c.Buffer)).ToArray();
        }

        [Fact]
        public void SnapshotInAFolderRestoresEveryFormatAndItsBytes()
        {
            var clips = new[] {
                new DataClip(13, "0", Encoding.Unicode.GetBytes("highlighted text\0")),
                new DataClip(1, "0", Encoding.ASCII.GetBytes("highlighted text\0")),
                new DataClip(49161, "0", new byte[] { 1, 2, 3, 250 }) };
            // The clipboard is shared by the whole desktop, so this test replaces whatever the
            // user had copied.
            Assert.True(ClipboardHelper.SetClipboard(Array.AsReadOnly(clips)));
            string folder = Path.Combine(Path.GetTempPath(), "clip-" + Guid.NewGuid());

            ClipboardHelper.Serialize(folder);
            // An empty list clears the clipboard, proving the restore below comes from the folder
            // alone.
            ClipboardHelper.SetClipboard(Array.AsReadOnly(new DataClip[0]));
            Assert.Empty(ClipboardHelper.GetClipboard());
            ClipboardHelper.Deserialize(folder);

            // Formats must come back in the order they were set, not just as a set.
            Assert.Equal(describe(clips), describe(ClipboardHelper.GetClipboard()));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SnapshotFromAnEarlierSessionRestoresARegisteredFormatByItsName()
        {
            string folder = Path.Combine(Path.GetTempPath(), "clip-" + Guid.NewGuid());
            // This number need not be what the running session gives the name, so Deserialize has
            // to restore the format by its saved name.
            ClipboardHelper.SaveToFile(Array.AsReadOnly(new[] { new DataClip(0xC0FF, "Search Tool Clip Format", new byte[] { 7, 8, 9 }) }), folder);

            ClipboardHelper.Deserialize(folder);

            var clip = ClipboardHelper.GetClipboard().Single();
            Assert.Equal("Search Tool Clip Format", clip.FormatName);
            Assert.Equal(new byte[] { 7, 8, 9 }, clip.Buffer);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void CopyThatFailsLeavesHotkeysOn()
        {
            // Set first so the assertion proves the flag survived the failed copy.
            HotkeyController.DisableHotkeys = false;

            // stubs/win32 serves no keybd_event, so the key press that copies throws here.
            Assert.Equal(string.Empty, ClipboardEx.CopyHighlighted());

            Assert.False(HotkeyController.DisableHotkeys);
        }
    }
}
