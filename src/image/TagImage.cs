using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PhotoSearch.image
{
    /// <summary>
    /// A tagged picture (.apg). The file is a header, then the original picture's bytes. The header
    /// is the magic "APG1", its own size in bytes (Int32), the guid and the tags text, the count of
    /// extension strings (Int32) and each one's key and value; strings as BinaryWriter writes them.
    /// </summary>
    public class TagImage
    {
        public static string EXT_WITH_DOT = ".apg";

        internal static readonly byte[] MAGIC = Encoding.ASCII.GetBytes("APG1");

        private Dictionary<string, string> extInfo = new Dictionary<string, string>();

        public string Guid { get; set; }

        public string Tags { get; set; }

        public byte[] ImageData { get; set; }

        /// <summary>
        /// Where the picture's bytes begin in the file.
        /// </summary>
        internal int HeaderSize { get; set; }

        /// <summary>
        /// "" where the key is absent.
        /// </summary>
        public string GetExtInfoString(string key)
        {
            string value;
            return extInfo.TryGetValue(key, out value) ? value : "";
        }

        public void SetExtInfoString(string key, string value)
        {
            extInfo[key] = value;
        }

        public void UpdateHeaderSize()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                WriteHeader(new BinaryWriter(ms));
                HeaderSize = (int)ms.Length;
            }
        }

        internal void WriteHeader(BinaryWriter writer)
        {
            writer.Write(MAGIC);
            writer.Write(HeaderSize);
            writer.Write(Guid ?? "");
            writer.Write(Tags ?? "");
            writer.Write(extInfo.Count);
            foreach (KeyValuePair<string, string> pair in extInfo)
            {
                writer.Write(pair.Key);
                writer.Write(pair.Value ?? "");
            }
            writer.Flush();
        }
    }
}
