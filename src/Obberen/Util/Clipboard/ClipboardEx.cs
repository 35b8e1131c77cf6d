using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;

namespace Obberen.Util.Clipboard
{
  public static class ClipboardEx
  {
    [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
    internal static extern IntPtr GetForegroundWindow();

    [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
    internal static extern IntPtr GetActiveWindow();

    /// <summary>
    /// Copy highlighted text to the Clipboard.
    /// </summary>
    /// <returns>Clipboard text.</returns>
    public static string CopyHighlighted()
    {
      try
      {
        string res = "";
        Thread.Sleep(500);
        // Hotkeys are off while Ctrl+C is synthesized, so the hook cannot treat those keys as a
        // chord. Both exit paths set the flag back to false.
        HotkeyController.DisableHotkeys = true;
        Utilities.WriteKeyboard(Keys.ControlKey, true);
        Thread.Sleep(100);
        Utilities.WriteKeyboard(Keys.C, true);
        Thread.Sleep(100);
        Utilities.WriteKeyboardChar(GetActiveWindow(), 3);
        Thread.Sleep(100);
        Utilities.WriteKeyboard(Keys.ControlKey, false);
        Thread.Sleep(100);
        Utilities.WriteKeyboard(Keys.C, false);
        Thread.Sleep(100);
        // Read only after the key presses and pauses. On any error the method returns an empty
        // string, not null.
        res = System.Windows.Forms.Clipboard.GetText();
        HotkeyController.DisableHotkeys = false;
        return res;
      }
      catch (Exception e)
      {
        CrashLog.WriteLog(e);
        HotkeyController.DisableHotkeys = false;
        return string.Empty;
      }
    }
  }
}
