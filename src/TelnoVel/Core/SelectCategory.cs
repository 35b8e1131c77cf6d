using Obberen.Core;

namespace TelnoVel.Core
{
  /// <summary>
  /// One named category with icon text and its search entries. The icon falls back to the default
  /// when none is given.
  /// </summary>
  public class SelectCategory
  {
    public string Name { get; set; }
    public string Icon { get; set; }
    public HotkeyCategory[] Categories { get; set; }

    public SelectCategory(string name, HotkeyCategory[] cats, string icon = "␢")
    {
      Name = name;
      Categories = cats;
      Icon = icon;
    }
  }
}
