using Obberen;
using Obberen.Util;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;

namespace TelnoVel
{
    /// <summary>
    /// Wrapper class allowing Tutorial elements to be easily parsed from the downloaded help XML.
    /// </summary>
    internal class Tutorial
    {
        public string Name { get; set; }
        public string URL { get; set; }

        public Tutorial(string name, string url)
        {
            Name = name;
            URL = url;
        }

        /// <summary>
        /// Reads Tutorial elements from the XML bytes stored under "Help". Each gives a name and a
        /// URL.
        /// </summary>
        public static ObservableCollection<Tutorial> BuildTutorials()
        {
            var tuts = new ObservableCollection<Tutorial>();

            var dlFileData = (byte[])RegistryManager.Read("Help");

            using (var stream = new MemoryStream(dlFileData))
            using (var r = XmlReader.Create(stream))
            {
                // ReadToFollowing returns false at the end, which sets EOF and ends the loop.
                while (!r.EOF)
                {
                    try
                    {
                        if (r.ReadToFollowing("Tutorial"))
                        {
                            r.MoveToAttribute("Name");
                            var name = r.Value;

                            r.MoveToAttribute("URL");
                            var url = r.Value;

                            tuts.Add(new Tutorial(name, url));
                        }
                    }
                    catch (Exception e)
                    {
                        // A parse error stops reading, but the tutorials already read are still
                        // returned.
                        CrashLog.WriteLog(e);
                        break;
                    }
                }
            }

            return tuts;
        }
    }
}
