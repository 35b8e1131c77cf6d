namespace Obberen
{
  /// <summary>
  /// Group header for one hotkey in the import preview. It does not override equality, so each
  /// instance forms its own group.
  /// </summary>
  public class ExpanderHeader
  {
    public string Name { get; set; }
    public string KeyString { get; set; }
    public HotKey HotkeyInstance { get; set; }

    public bool Opened { get; set; }
  }
}
