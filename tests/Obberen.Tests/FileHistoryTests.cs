using System.IO;
using System.Linq;
using Obberen.Util;
using Xunit;

namespace Obberen.Tests
{
    public class FileHistoryTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts with an empty history.
        /// </summary>
        public FileHistoryTests()
        {
            Directory.CreateDirectory(Constants.ConfigLocation);
            FileHistory.History.Clear();
        }

        [Fact]
        public void PushMovesAListedProfileToTheTopAndWritesTheFile()
        {
            string first = Path.GetTempFileName(), second = Path.GetTempFileName();

            FileHistory.Push(first);
            FileHistory.Push(second);
            // Pushing a listed path again moves it to the top instead of adding a second entry.
            FileHistory.Push(first);

            Assert.Equal(new[] { first, second }, FileHistory.History.Select(p => p.Path));
            Assert.Equal(new[] { first, second }, File.ReadAllLines(Constants.FileHistoryLocation));
        }

        [Fact]
        public void LoadLeavesOutAProfileThatIsGoneAndSaysSo()
        {
            string kept = Path.GetTempFileName(), gone = Path.GetTempFileName();
            File.Delete(gone);
            // The missing path comes first, so Load meets it before the kept one.
            File.WriteAllLines(Constants.FileHistoryLocation, new[] { gone, kept });

            // Load throws for the missing path yet still takes in the path after it.
            Assert.Throws<FileNotFoundException>(() => FileHistory.Load());

            Assert.Equal(new[] { kept }, FileHistory.History.Select(p => p.Path));
        }
    }
}
