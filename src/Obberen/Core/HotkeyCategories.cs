using TelnoVel.Core;
using Obberen.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace Obberen.Core
{
  /// <summary>
  /// Builds the category list from the XML bytes stored under "Categories" in the registry store.
  /// Each Category element becomes one SelectCategory.
  /// </summary>
  class HotkeyCategories
  {
    public static List<SelectCategory> BuildCategories()
    {
      var outCategories = new List<SelectCategory>();

      var dlFileData = (byte[])RegistryManager.Read("Categories");

      using (var stream = new MemoryStream(dlFileData))
      using (var r = XmlReader.Create(stream))
      {
        while (!r.EOF)
        {
          try
          {
            // ReadToFollowing returns false at the end of input, which leaves EOF set and ends the
            // outer loop.
            if (r.ReadToFollowing("Category"))
            {
              var categories = new List<HotkeyCategory>();

              r.MoveToAttribute("Name");
              var name = r.Value;

              r.MoveToAttribute("Icon");
              var iconText = r.Value;

              r.MoveToContent();
              // ReadSubtree keeps the inner loop to this Category's children, so Search elements
              // of the next category are not taken here.
              XmlReader innerReader = r.ReadSubtree();

              while (innerReader.Read())
              {
                if (innerReader.Name == "Search")
                {
                  // Search attributes are read by position: the first is the name and the second
                  // is the URL.
                  innerReader.MoveToFirstAttribute();
                  var inName = innerReader.Value;

                  innerReader.MoveToNextAttribute();
                  var inURL = innerReader.Value;

                  categories.Add(new HotkeyCategory(inName, inURL));
                }
              }

              outCategories.Add(new SelectCategory(name, categories.ToArray(), iconText));
            }
          }
          catch (Exception e)
          {
            // A parse error stops reading, but the categories already built are still returned.
            CrashLog.WriteLog(e);
            break;
          }
        }
      }

      return outCategories;
    }
  }

  public class HotkeyCategory
  {
    public string Name { get; set; }
    public string URL { get; set; }

    public HotkeyCategory(string name, string url)
    {
      Name = name;
      URL = url;
    }

    public override string ToString()
    {
      return base.ToString();
    }

  }
}
