using Obberen;
using System.Windows;

namespace TelnoVel
{
    /// <summary>
    /// Confirms a saved hotkey with its key and the sites it searches.
    /// </summary>
    static class HotkeyMessageBox
    {
        public static void Show(HotKey hk)
        {
            MessageBox.Show($"Hotkey \'{hk.Name}\' saved.\r\n\r\nPress {hk.KeyString} to search:\r\n{hk.UrlList}", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
    }
}
