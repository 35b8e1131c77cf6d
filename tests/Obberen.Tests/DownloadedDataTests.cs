using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Obberen.Core;
using Obberen.Util;
using TelnoVel;
using Xunit;

namespace Obberen.Tests
{
    public class DownloadedDataTests
    {
        // Stores a file of the update server as Updater stores its download.
        static XDocument storeDownload(string setting, string file)
        {
            // The served files sit in a nest folder beside the test binaries.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "nest", file);
            // Invalid UTF-8 bytes turn into U+FFFD on the way through the string, so the stored
            // value is always valid UTF-8.
            RegistryManager.Write(setting, Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(File.ReadAllBytes(path))));
            return XDocument.Load(path);
        }

        [Fact]
        public void CategoriesReadBackAsServed()
        {
            var served = storeDownload("Categories", "categories.xml").Descendants("Category").Select(c => c.Attribute("Name").Value + ": " +
                string.Join(", ", c.Elements("Search").Select(s => s.Attribute("Name").Value + " " + s.Attribute("URL").Value)));

            var categories = HotkeyCategories.BuildCategories();

            Assert.Equal(served, categories.Select(c => c.Name + ": " + string.Join(", ", c.Categories.Select(s => s.Name + " " + s.URL))));
            // The served file must list "Most Popular" first and end with a category that has no
            // searches.
            Assert.Equal("Most Popular", categories.First().Name);
            Assert.Empty(categories.Last().Categories);
            // Every search URL must carry the %SEARCH% placeholder.
            Assert.All(categories.SelectMany(c => c.Categories), s => Assert.Contains("%SEARCH%", s.URL));
        }

        [Fact]
        public void TutorialsReadBackAsServed()
        {
            var served = storeDownload("Help", "help.xml").Descendants("Tutorial").Select(t => t.Attribute("Name").Value + " " + t.Attribute("URL").Value);

            var tutorials = Tutorial.BuildTutorials();

            Assert.NotEmpty(tutorials);
            Assert.Equal(served, tutorials.Select(t => t.Name + " " + t.URL));
        }
    }
}
