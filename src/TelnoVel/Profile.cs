using System.IO;

namespace TelnoVel
{
  /// <summary>
  /// Filename is the file name without extension, e.g. "C:\p\work.dat" gives "work".
  /// </summary>
  class Profile
  {
    public string Path { get; set; }
    public string Filename { get; set; }

    public Profile(string path)
    {
      Path = path;
      Filename = System.IO.Path.GetFileNameWithoutExtension(path);
    }
  }
}
