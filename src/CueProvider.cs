/*
 * Sets or clears the placeholder text a WinForms TextBox shows while it is empty, by sending its
 * edit control the cue-banner message through SendMessage.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public static class CueProvider
{
    private const int EM_SETCUEBANNER = 0x1501;

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, [MarshalAs(UnmanagedType.LPWStr)] string lParam);

    public static void SetCue(TextBox textBox, string cue)
    {
        // Reading Handle creates the native control if it does not exist yet.
        SendMessage(textBox.Handle, EM_SETCUEBANNER, 0, cue);
    }

    public static void ClearCue(TextBox textBox)
    {
        SendMessage(textBox.Handle, EM_SETCUEBANNER, 0, string.Empty);
    }

}
