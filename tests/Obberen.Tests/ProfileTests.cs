using System.IO;
using System.Linq;
using System.Windows.Forms;
using Obberen;
using Util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obberen.Tests
{
    public class ProfileTests
    {
        internal static HotkeyController NewProfile()
        {
            // Each controller installs its own desktop-wide keyboard hook.
            var controller = new HotkeyController(new GlobalKeyboardHook());
            controller.Add(new HotKey(new NiceKey(Keys.G), "Web", new[] {
                new HotkeyURL("Google", "http://www.google.com/search?q=%SEARCH%"),
                new HotkeyURL("Wikipedia", "https://en.wikipedia.org/wiki/%SEARCH%") }));
            controller.Add(new HotKey(new NiceKey(Keys.D5), "Video", new[] {
                new HotkeyURL("YouTube", "https://www.youtube.com/results?search_query=%SEARCH%"),
                new HotkeyURL("IMDB", "http://www.imdb.com/find?q=%SEARCH%"),
                new HotkeyURL("Reddit", "https://www.reddit.com/search?q=%SEARCH%") }));
            return controller;
        }

        internal static string[] Describe(HotkeyController controller)
        {
            // Key, name and URL list together describe a hotkey; equal arrays mean the same
            // hotkeys in the same order.
            return controller.HotKeys.Select(hk => hk.KeyString + "|" + hk.Name + "|" + hk.RawUrlList).ToArray();
        }

        [Fact]
        public void SavedProfileLoadsIntoANewControllerUnchanged()
        {
            var saved = NewProfile();
            // A hotkey with no URLs put at the front checks that an empty list and the order both
            // survive the save.
            saved.HotKeys.Insert(0, new HotKey(new NiceKey(Keys.E), "No sites yet", new HotkeyURL[0]));
            string file = Path.GetTempFileName();
            saved.Save(file);

            var loaded = new HotkeyController(new GlobalKeyboardHook());
            loaded.Load(file);

            Assert.Equal(Describe(saved), Describe(loaded));
            File.Delete(file);
        }

        [Fact]
        public void ShippedDefaultProfileLoadsEmptyInPlaceOfTheCurrentOne()
        {
            var controller = NewProfile();

            // Load replaces the hotkeys already held instead of adding to them; the shipped
            // default holds none.
            controller.Load(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Default.sshk"));

            Assert.Empty(controller.HotKeys);
        }
    }
}
