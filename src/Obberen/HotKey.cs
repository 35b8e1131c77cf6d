using Obberen.Util;
using System;
using System.Linq;
using System.Windows.Input;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Obberen
{
  [Serializable]
  public class HotKey
  {
    public string Name { get; set; }
    public HotkeyURL[] URLs { get; set; }

    /// <summary>
    /// Display names of all URLs, one per line. A hotkey with no URLs gives an empty string.
    /// </summary>
    public string UrlList
    {
      get
      {
        string res = "";
        bool afterFirst = false;
        foreach (var url in URLs)
        {
          if (afterFirst)
            res += Environment.NewLine;
          res += url.Name;
          afterFirst = true;
        }

        return res;
      }
    }

    public string RawUrlList
    {
      get
      {
        string res = "";
        bool afterFirst = false;
        foreach (var url in URLs)
        {
          if (afterFirst)
            res += Environment.NewLine;
          res += url.Name + ": " + url.URL;
          afterFirst = true;
        }

        return res;
      }
    }

    public NiceKey Key { get; set; }
    /// <summary>
    /// Every hotkey is tilde followed by Key, so the text always starts with "TILDE + ".
    /// </summary>
    public string KeyString { get { return "TILDE + " + Key.ReadableKey; } }

    public ExpanderHeader ExpandHeader { get; private set; }
    private static Random rand = new Random();

    public HotKey(NiceKey key, string name, HotkeyURL[] urls)
    {
      URLs = urls;
      Name = name;
      Key = key;

      // This runs after Key is assigned, so the header gets the key text.
      this.ExpandHeader = new ExpanderHeader() { Name = name, KeyString = KeyString, HotkeyInstance = this};
    }

    public void UpdateExpander(bool opened)
    {
      // A new header object replaces the current one. Anything still holding the old header does
      // not see the new Opened value.
      this.ExpandHeader = new ExpanderHeader() { Name = Name, KeyString = KeyString, HotkeyInstance = this, Opened = opened};
    }

    /// <summary>
    /// With test set, the literal "Hotkey Test" is searched instead of the selection or the
    /// clipboard.
    /// </summary>
    public void Execute(bool test = false)
    {
      try
      {
        // AutoCopy is stored as an integer string, and any nonzero value means copy the selection
        // first. If it fails to parse, the outer catch logs it and no URL opens.
        int ac = int.Parse((string)RegistryManager.Read("AutoCopy"));
        var autocopy = Convert.ToBoolean(ac);

        string txt = null;

        if (!test)
        {
          if (autocopy)
          {
            txt = Obberen.Util.Clipboard.ClipboardEx.CopyHighlighted();
          }
          else
          {
            txt = System.Windows.Forms.Clipboard.GetText();
          }
        }
        else
        {
          txt = "Hotkey Test";
        }

        foreach (var url in URLs)
        {
          try
          {
            // Only URLs containing %search% are opened. The match is case-insensitive, both here
            // and in the replace.
            if (url.URL.ToLower().Contains("%search%"))
            {
              // The text is URL-escaped, e.g. "a b" becomes "a%20b", and null is searched as
              // empty. A failure is caught per URL, so the remaining URLs still open.
              Process.Start(Regex.Replace(url.URL, "%search%", Uri.EscapeDataString(txt ?? string.Empty), RegexOptions.IgnoreCase));
            }
          }
          catch (Exception e)
          {
            CrashLog.WriteLog(e);
          }
        }
      }
      catch (Exception e)
      {
        CrashLog.WriteLog(e);
      }
    }

    public override string ToString()
    {
      return Name + "|" + KeyString;
    }
  }
}
