using System.IO;

namespace SM_Core
{
    public static class BinaryDataExt
    {
        public static void Write(this BinaryWriter writer, IBinaryData data)
        {
            data.WriteTo(writer);
        }

        /// <summary>
        /// Reads into the given instance and returns it.
        /// </summary>
        public static IBinaryData ReadIBinaryData(this BinaryReader reader, IBinaryData data)
        {
            data.ReadFrom(reader);
            return data;
        }
    }
}
