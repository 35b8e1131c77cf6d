/*
 * Copies the clipboard's formats to a folder of XML files and puts them back. GetClipboard reads
 * each format's memory into a DataClip, SaveToFile writes the clips as 0.cli, 1.cli and so on,
 * ReadFromFile reads them back in that order, and SetClipboard copies each into new global memory
 * handed to the clipboard. Serialize and Deserialize chain these pairs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.Xml;
using System.Runtime.InteropServices;

namespace Obberen.Util.Clipboard
{
    public class ClipboardHelper
    {
        /// <summary>
        /// The Win32 call succeeds only while this process has the clipboard open, which
        /// SetClipboard arranges before calling it.
        /// </summary>
        public static bool EmptyClipboard()
        {
            return Win32ClipboardAPI.EmptyClipboard();
        }

        public static bool SetClipboard(ReadOnlyCollection<DataClip> clipData)
        {
            if (Win32ClipboardAPI.OpenClipboard(IntPtr.Zero) == false)
            {
                return false;
            }
            EmptyClipboard();

            foreach (var c in clipData)
            {
                IntPtr handle = Win32MemoryAPI.GlobalAlloc(0x2002, c.Size);
                IntPtr buffer = Win32MemoryAPI.GlobalLock(handle);
                if ((int)c.Size.ToUInt32() > 0)
                {
                    Marshal.Copy(c.Buffer, 0, buffer, c.Buffer.GetLength(0));
                }

                Win32MemoryAPI.GlobalUnlock(handle);
                // After SetClipboardData takes a handle, the system owns that memory, so the
                // handle is not freed here. A registered format's number differs from session to
                // session, so it is looked up again by its name.
                Win32ClipboardAPI.SetClipboardData(c.FormatName == "0" ? c.Format : Win32ClipboardAPI.RegisterClipboardFormat(c.FormatName), handle);
            }

            Win32ClipboardAPI.CloseClipboard();

            return true;
        }

        public static void SaveToFile(ReadOnlyCollection<DataClip> clipData, string clipName)
        {
            // The counter names the files 0.cli, 1.cli and on in the order the clips were read,
            // the order ReadFromFile rebuilds.
            int clipNumber = 0;

            // The folder is cleared first so files from a larger earlier save cannot join this
            // set; three clips saved over five would otherwise leave 3.cli and 4.cli behind.
            if (Directory.Exists(clipName))
            {
                Directory.Delete(clipName, true);
            }

            DirectoryInfo dirInfo = Directory.CreateDirectory(clipName);

            foreach (var clip in clipData)
            {
                XmlSerializer xmlSerialize = new XmlSerializer(typeof(DataClip));

                using (StreamWriter sw = new StreamWriter(dirInfo.FullName + "\\" + clipNumber.ToString() + ".cli", false))
                {
                    xmlSerialize.Serialize(sw, clip);
                }

                clipNumber++;
            }
        }

        private static ReadOnlyCollection<DataClip> ReadFromFile(string clipName)
        {
            List<DataClip> clpInData = new List<DataClip>();
            // A missing folder yields an empty list, and Deserialize then still opens and empties
            // the clipboard.
            if (Directory.Exists(clipName))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(clipName);
                // Files are opened by index from 0 up to the file count minus one, so the folder
                // must hold only the consecutive names SaveToFile writes.
                for (int i = 0; i < dirInfo.GetFiles().GetLength(0); i++)
                {
                    XmlSerializer xmlSerialize = new XmlSerializer(typeof(DataClip));
                    FileInfo fileInfo = new FileInfo(dirInfo.FullName + "\\" + i.ToString() + ".cli");

                    using (FileStream fs = fileInfo.Open(FileMode.Open))
                    using (XmlReader reader = XmlReader.Create(fs, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                    {
                        clpInData.Add((DataClip)xmlSerialize.Deserialize(reader));
                    }
                }
            }

            return new ReadOnlyCollection<DataClip>(clpInData);
        }

        public static void Serialize(string clipName)
        {
            var clp = GetClipboard();
            SaveToFile(clp, clipName);
        }

        public static bool Deserialize(string clipName)
        {
            var clp = ReadFromFile(clipName);
            return SetClipboard(clp);
        }

        public static ReadOnlyCollection<DataClip> GetClipboard()
        {
            List<DataClip> clpData = new List<DataClip>();

            // If the clipboard cannot be opened, the result is an empty collection, the same as
            // for an empty clipboard.
            if (Win32ClipboardAPI.OpenClipboard(IntPtr.Zero) == false)
            {
                return new ReadOnlyCollection<DataClip>(clpData);
            }

            uint format = 0;

            // EnumClipboardFormats starts from 0, returns the format after the one given and ends
            // with 0, so the loop walks the list once.
            while ((format = Win32ClipboardAPI.EnumClipboardFormats(format)) != 0)
            {
                string formatName = "0";

                // Only formats numbered above 14 get a name lookup; for the rest, and for any
                // whose lookup fails, FormatName stays "0", which SetClipboard reads as use the
                // number.
                if (format > 14)
                {
                    StringBuilder s = new StringBuilder(100);
                    if (Win32ClipboardAPI.GetClipboardFormatName(format, s, 100) > 0)
                    {
                        formatName = s.ToString();
                    }
                }

                // A format whose data cannot be fetched comes back as a null handle and is left
                // out of the result.
                IntPtr handle = Win32ClipboardAPI.GetClipboardData(format);

                if (handle != IntPtr.Zero)
                {
                    UIntPtr size = Win32MemoryAPI.GlobalSize(handle);
                    IntPtr buffer = Win32MemoryAPI.GlobalLock(handle);
                    byte[] buffByte;

                    if ((int)size.ToUInt32() > 0)
                    {
                        buffByte = new byte[(int)size.ToUInt32()];

                        Marshal.Copy(buffer, buffByte, 0, buffByte.Length);
                    }
                    else
                    {
                        buffByte = new byte[0];
                    }
                    Win32MemoryAPI.GlobalUnlock(handle);

                    // SetClipboard restores a format by its FormatName where it has one, else by
                    // the numeric Format.
                    clpData.Add(new DataClip(format, formatName, buffByte));
                }
            }

            Win32ClipboardAPI.CloseClipboard();

            return new ReadOnlyCollection<DataClip>(clpData);
        }
    }
}
