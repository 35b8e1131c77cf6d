using System;

namespace Obberen
{
  /// <summary>
  /// A named search URL. It is opened only if it contains %search%.
  /// </summary>
  [Serializable]
  public class HotkeyURL
  {
    public HotkeyURL(string name, string url)
    {
      Name = name;
      URL = url;
    }

    public string Name { get; set; }
    public string URL { get; set; }
  }
}
