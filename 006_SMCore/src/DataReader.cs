using System.IO;

namespace SM_Core
{
    /// <summary>
    /// A BinaryReader reused between unpacks: Init gives it the data and the index to start at;
    /// Readed counts the bytes read since then.
    /// </summary>
    public class DataReader : BinaryReader
    {
        private int m_start;

        public DataReader() : base(new MemoryStream())
        {
        }

        public int Readed
        {
            get { return (int)BaseStream.Position - m_start; }
        }

        public void Init(byte[] data, int start)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(data, 0, data.Length);
            stream.Position = start;
            m_start = start;
        }

        public int GetInt()
        {
            return ReadInt32();
        }

        public float GetFloat()
        {
            return ReadSingle();
        }
    }
}
