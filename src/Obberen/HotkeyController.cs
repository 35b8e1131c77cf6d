using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.IO;
using Obberen.Util;
using Util;
using Obberen.Util.Clipboard;
using TelnoVel;

namespace Obberen
{
  /// <summary>
  /// Watches global key events and matches a two-key chord of tilde then a hotkey's key. The search
  /// runs only after every key is released.
  /// </summary>
  class HotkeyController
  {
    public static bool DisableHotkeys { get; set; }
    /// <summary>
    /// Set by the constructor, so the last controller built is the one returned.
    /// </summary>
    public static HotkeyController Instance { get; private set; }

    private GlobalKeyboardHook hook;

    public ObservableCollection<HotKey> HotKeys { get; private set; }

    /// <summary>
    /// Keys currently held, in press order. Index 0 is the first key of a chord.
    /// </summary>
    List<Keys> downedKeys = new List<Keys>();

    List<MethodInvoker> instantSearchPointers = new List<MethodInvoker>();

    /// <summary>
    /// The last two released keys, used for the double-tilde check.
    /// </summary>
    List<Keys> lastKeys = new List<Keys>();

    public event EventHandler DoubleTilde;

    public HotkeyController(GlobalKeyboardHook hook)
    {
      this.hook = hook;
      this.hook.KeyDown += hook_KeyDown;
      this.hook.KeyUp += hook_KeyUp;

      HotKeys = new ObservableCollection<HotKey>();

      Instance = this;
    }

    public void Add(HotKey hotKey)
    {
      HotKeys.Add(hotKey);
    }

    /// <summary>
    /// Per hotkey: Int32 key code, name, Int32 URL count, then name and URL for each URL. Load and
    /// the import preview read this same layout, so change all three together.
    /// </summary>
    public void Save(string filename)
    {
      using (var stream = File.Create(filename))
      using (var writer = new BinaryWriter(stream))
      {
        foreach (var hotkey in HotKeys)
        {
          writer.Write((int)hotkey.Key.RawKey);
          writer.Write(hotkey.Name);
          writer.Write(hotkey.URLs.Length);
          foreach (var url in hotkey.URLs)
          {
            writer.Write(url.Name);
            writer.Write(url.URL);
          }
        }
      }
    }

    public void Load(string filename)
    {
      // The list is cleared before the file opens, so a missing or truncated file leaves it empty
      // or partly filled.
      HotKeys.Clear();

      using (var stream = File.Open(filename, FileMode.Open))
      using (var reader = new BinaryReader(stream))
      {
        // Records run to the end of the stream. A cut-off record throws EndOfStreamException out
        // of Load.
        while (stream.Position < stream.Length)
        {
          var key = new NiceKey((Keys)reader.ReadInt32());
          var name = reader.ReadString();

          var len = reader.ReadInt32();
          var urls = new List<HotkeyURL>();
          while (len-- > 0)
          {
            var urlName = reader.ReadString();
            var url = reader.ReadString();

            urls.Add(new HotkeyURL(urlName, url));
          }

          HotKeys.Add(new HotKey(key, name, urls.ToArray()));
        }
      }
    }

    /// <summary>
    /// Returns a marker line, then the compressed text, then a marker line. The compressed text is
    /// the profile name, a newline and the Base64 of the saved file.
    /// </summary>
    public string Export(string savedFilename)
    {
      // The temp file is deleted in finally, even when saving fails.
      string tmp = Path.GetTempFileName();

      try
      {
        Save(tmp);

        var profileName = Path.GetFileNameWithoutExtension(savedFilename);
        var text = profileName + "\n" + Convert.ToBase64String(File.ReadAllBytes(tmp));
        var cText = StringCompressor.CompressString(text);
        return "---SSP---" + '\n' + cText + '\n' + "---SSP---";
      }
      finally
      {
        File.Delete(tmp);
      }
    }

    public string[] Decode(string importCode)
    {
      try
      {
        if (!importCode.StartsWith("---SSP---") || !importCode.EndsWith("---SSP---"))
          throw new Exception("Invalid profile casing...");

        // Once the markers are removed, the newline after the first and the one before the last
        // are dropped. The result is [0] profile name and [1] Base64 data, or null on any error.
        importCode = importCode.Replace("---SSP---", String.Empty);
        importCode = importCode.Remove(0, 1);
        importCode = importCode.Remove(importCode.Length - 1, 1);

        var decompressed = StringCompressor.DecompressString(importCode);

        return decompressed.Split(new char[] { '\n' });
      }
      catch (Exception e)
      {
        CrashLog.WriteLog(e);
        return null;
      }
    }

    /// <summary>
    /// profile is the Base64 part only. The file is overwritten and then becomes the current list.
    /// </summary>
    public void Import(string profile, string filename)
    {
      var output = Convert.FromBase64String(profile);

      File.WriteAllBytes(filename, output);

      Load(filename);
    }

    public void Remove(HotKey hotKey)
    {
      HotKeys.Remove(hotKey);
    }

    object keySync = new object();

    void hook_KeyUp(object sender, KeyEventArgs e)
    {
      lock (keySync)
      {
        try
        {
          // Holds at most two entries; the oldest is dropped before a new one is added.
          if (lastKeys.Count == 2)
            lastKeys.RemoveAt(0);
          lastKeys.Add(e.KeyData);

          if (downedKeys.Contains(e.KeyData))
          {
            downedKeys.Remove(e.KeyData);

            // Returning here still runs finally. Queued searches there are skipped while hotkeys
            // are disabled.
            if (DisableHotkeys)
              return;
          }
        }
        finally
        {
          // Queued searches run only once every key is up, so a search starts only after the whole
          // chord is released.
          if (!DisableHotkeys && downedKeys.Count == 0 && instantSearchPointers.Count > 0)
          {
            foreach (var method in instantSearchPointers)
            {
              method();
            }
            instantSearchPointers.Clear();
          }
          checkDoubleTilde();
        }
      }
    }

    void hook_KeyDown(object sender, KeyEventArgs e)
    {
      lock (keySync)
      {
        // A held key's auto-repeat is ignored, except that a held tilde keeps being swallowed.
        if (!downedKeys.Contains(e.KeyData))
        {
          downedKeys.Add(e.KeyData);

          // The toggle combo is checked before the disabled test, so TILDE + ESC can re-enable
          // hotkeys.
          checkHotkeyDisableCombo();

          if (DisableHotkeys)
            return;

          foreach (var hotkey in HotKeys)
          {
            bool result = true;
            // Only a two-key chord can match. With any other count, a leading tilde is still
            // marked handled.
            if (downedKeys.Count != 2)
            {
              if (downedKeys[0] == Keys.Oemtilde || downedKeys[0] == Keys.Oem3)
                e.Handled = true;
            }
            else
            {
              result = (downedKeys[0] == Keys.Oemtilde || downedKeys[0] == Keys.Oem3) && downedKeys[1] == hotkey.Key.RawKey;

              if (result)
              {
                e.Handled = true;
                // Execute is deferred to key-up. The first matching hotkey wins and ends the loop.
                instantSearchPointers.Add(() =>
                {
                  hotkey.Execute();
                });
                return;
              }
            }
          }

        }
        else
        {
          if (e.KeyData == Keys.Oemtilde || e.KeyData == Keys.Oem3)
            e.Handled = true;
        }
      }
    }

    private void checkHotkeyDisableCombo()
    {
      if (downedKeys.Count == 2)
      {
        // Tilde and Escape toggle in either order.
        if ((downedKeys[0] == Keys.Oemtilde || downedKeys[0] == Keys.Oem3) && downedKeys[1] == Keys.Escape ||
            (downedKeys[0] == Keys.Escape && (downedKeys[1] == Keys.Oemtilde || downedKeys[1] == Keys.Oem3)))
        {
          DisableHotkeys = !DisableHotkeys;
          App.TrayIcon.ShowBalloonTip(1000, DisableHotkeys ? "Hotkeys Disabled" : "Hotkeys Enabled", DisableHotkeys ?
            "Hotkeys have been disabled. Press TILDE + ESC to re-enable hotkeys." : "Hotkeys have been enabled.", ToolTipIcon.Info);
          App.OnHotKeyStateChanged();
        }
      }
    }

    private void checkDoubleTilde()
    {
      // Fires on two tilde releases in a row. Clearing lastKeys stops a third tilde from firing
      // again.
      if (lastKeys.Count == 2 && lastKeys[0] == Keys.Oemtilde && lastKeys[1] == Keys.Oemtilde)
      {
        if (DoubleTilde != null && !DisableHotkeys)
          DoubleTilde(this, EventArgs.Empty);

        lastKeys.Clear();
      }
    }

    internal void Clear()
    {
      HotKeys.Clear();
    }
  }
}
