/*
 * One clipboard format's data, its number, registered name and raw bytes, shaped for XmlSerializer
 * with a parameterless constructor and public read/write properties.
 */
using System;


namespace Obberen.Util.Clipboard
{
    [Serializable()]
    public class DataClip
    {
        private uint format;

        public uint Format
        {
            get { return format; }
            set { format = value; }
        }
        private string formatName;

        public string FormatName
        {
            get { return formatName; }
            set { formatName = value; }
        }

        private byte[] buffer;

        public byte[] Buffer
        {
            get { return buffer; }
            set { buffer = value; }
        }
        private int size;

        /// <summary>
        /// Taken from the buffer length, so a 12-byte buffer gives 12; with no buffer it falls back
        /// to the size field, which only the constructor sets, to 0. XmlSerializer skips this
        /// get-only property, so after loading it is derived again from Buffer.
        /// </summary>
        public UIntPtr Size
        {
            get
            {
                if (buffer != null)
                {
                    return new UIntPtr(Convert.ToUInt32(buffer.GetLength(0)));
                }
                else
                {
                    return new UIntPtr(Convert.ToUInt32(size));
                }
            }
        }

        public DataClip(uint format, string formatName, byte[] buffer)
        {
            this.format = format;
            this.formatName = formatName;
            this.buffer = buffer;
            this.size = 0;
        }

        public DataClip()
        {
        }
    }
}
