using TelnoVel.Core;
using Obberen.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Obberen.Core;

namespace Obberen.Core
{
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
            if (r.ReadToFollowing("Category"))
            {
              var categories = new List<HotkeyCategory>();

              r.MoveToAttribute("Name");
              var name = r.Value;

              r.MoveToAttribute("Icon");
              var iconText = r.Value;

              r.MoveToContent();
              XmlReader innerReader = r.ReadSubtree();

              string inName;
              string inURL;
              while (innerReader.Read())
              {
                if (innerReader.Name == "Search")
                {
                  innerReader.MoveToFirstAttribute();
                  inName = innerReader.Value;

                  innerReader.MoveToNextAttribute();
                  inURL = innerReader.Value;

                  categories.Add(new HotkeyCategory(inName, inURL));
                }
              }

              var item = new SelectCategory(name, categories.ToArray(), iconText);

              outCategories.Add(item);
            }
          }
          catch (Exception e)
          {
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
