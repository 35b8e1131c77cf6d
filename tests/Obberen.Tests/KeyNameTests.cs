using System.Linq;
using System.Windows.Forms;
using Obberen.Util;
using Xunit;

namespace Obberen.Tests
{
    public class KeyNameTests
    {
        [Fact]
        public void StepFourNamesEachKeyOnce()
        {
            Assert.Equal("A", Helpers.RawKeyToString(Keys.A));
            Assert.Equal("7", Helpers.RawKeyToString(Keys.D7));
            Assert.Equal("+", Helpers.RawKeyToString(Keys.Oemplus));
            Assert.Equal("Caps Lock", Helpers.RawKeyToString(Keys.Capital));
            Assert.Equal("F5", Helpers.RawKeyToString(Keys.F5));

            // Oemtilde is never offered, and no two offered keys may share a name, or hotkeys
            // could not be told apart by name.
            var keys = Utilities.GetKeys();
            Assert.DoesNotContain(Keys.Oemtilde, keys);
            Assert.Equal(keys.Length, Helpers.RawKeysToList(keys).Distinct().Count());
        }
    }
}
