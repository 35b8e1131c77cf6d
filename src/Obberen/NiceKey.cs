using System.Windows.Forms;
using Obberen.Util;

namespace Obberen
{
  /// <summary>
  /// Pairs a key code with display text computed once in the constructor. Setting RawKey later does
  /// not update ReadableKey.
  /// </summary>
  public class NiceKey
  {
    public Keys RawKey { get; set; }
    public string ReadableKey { get; set; }

    public NiceKey(Keys key)
    {
      RawKey = key;
      ReadableKey = Helpers.RawKeyToString(key);
    }

    public override string ToString()
    {
      return ReadableKey;
    }

  }
}
