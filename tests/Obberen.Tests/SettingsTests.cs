using Obberen.Util;
using Xunit;

namespace Obberen.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void StartWithWindowsAndStartMinimizedTurnOnAndOff()
        {
            // Each setting is turned on and then off, so both end off whatever they were before.
            StartupManager.SetStartup(true);
            Assert.True(StartupManager.IsStartupEnabled());
            StartupManager.SetStartup(false);
            Assert.False(StartupManager.IsStartupEnabled());

            StartupManager.SetStartMinimzed(true);
            Assert.True(StartupManager.IsStartMinimizedEnabled());
            StartupManager.SetStartMinimzed(false);
            Assert.False(StartupManager.IsStartMinimizedEnabled());
        }
    }
}
