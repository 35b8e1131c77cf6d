using System;
using System.Text;
using System.IO;
using System.IO.Compression;

namespace Obberen.Util
{
    /// <summary>
    /// Output is base64 of a 4-byte header holding the UTF-8 length, in BitConverter byte order,
    /// then the gzip data. For "abc" the header holds 3.
    /// </summary>
    static class StringCompressor
    {
        // PURPOSE: Takes a string, and returns a compressed
        // string of the uncompressed information.
        public static string CompressString(string text)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(text);

            var ms = new MemoryStream();
            // leaveOpen keeps ms usable after disposing the GZipStream, and that dispose writes
            // the final gzip bytes.
            using (var zip = new GZipStream(ms, CompressionMode.Compress, true))
            {
                zip.Write(buffer, 0, buffer.Length);
            }

            ms.Position = 0;
            byte[] compressed = new byte[ms.Length];
            ms.Read(compressed, 0, compressed.Length);

            byte[] gzBuffer = new byte[compressed.Length + 4];
            Buffer.BlockCopy(compressed, 0, gzBuffer, 4, compressed.Length);
            Buffer.BlockCopy(
                BitConverter.GetBytes(buffer.Length), 0, gzBuffer, 0, 4);
            return Convert.ToBase64String(gzBuffer);
        }

        // PURPOSE: Decompresses a compressed string that has been passed in,
        // and returns the uncompressed string of characters.
        public static string DecompressString(string compressedText)
        {
            byte[] gzBuffer = Convert.FromBase64String(compressedText);
            using (var ms = new MemoryStream())
            {
                // The stored length sizes the output buffer, so the first 4 bytes are skipped when
                // the gzip data is copied.
                int msgLength = BitConverter.ToInt32(gzBuffer, 0);
                ms.Write(gzBuffer, 4, gzBuffer.Length - 4);

                var buffer = new byte[msgLength];

                ms.Position = 0;
                using (var zip = new GZipStream(ms, CompressionMode.Decompress))
                {
                    // One Read may return fewer bytes than asked for, so it is called until the
                    // buffer is full or the data ends.
                    int read = 0, count;
                    while (read < buffer.Length && (count = zip.Read(buffer, read, buffer.Length - read)) > 0)
                        read += count;
                }

                return Encoding.UTF8.GetString(buffer);
            }
        }
    }
}
