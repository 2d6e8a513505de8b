using System.IO;
using System.Text;

namespace SM_Core
{
    /// <summary>
    /// Data that writes and reads itself, fields in the same order both ways.
    /// </summary>
    public interface IBinaryData
    {
        void WriteTo(BinaryWriter writer);
        void ReadFrom(BinaryReader reader);
        StringBuilder ToString(StringBuilder sb);
    }
}
