using System.IO;

namespace SM_Core
{
    /// <summary>
    /// A BinaryWriter over its own growing buffer, reused between packs through Reset.
    /// </summary>
    public class DataWriter : BinaryWriter
    {
        public DataWriter() : base(new MemoryStream())
        {
        }

        public void Reset()
        {
            Flush();
            OutStream.SetLength(0);
        }

        public byte[] GetBytes()
        {
            Flush();
            return ((MemoryStream)OutStream).ToArray();
        }
    }
}
