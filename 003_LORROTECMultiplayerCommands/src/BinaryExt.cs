/*
 * Extension methods let BinaryWriter and BinaryReader carry the engine's vectors and rotations and
 * lists of IBinaryData items. Each read method takes the values in the same order that its write
 * method puts them.
 */
using System.Collections.Generic;
using System.IO;
using SM_Core;
using UnityEngine;
using Quaternion = UnityEngine.Quaternion;

namespace LORROTEC.MultiplayerCommands
{
    /// <summary>
    /// Writes and reads the engine values and the info lists that the commands carry.
    /// </summary>
    public static class BinaryExt
    {
        public static void WriteVector3(this BinaryWriter writer, Vector3 value)
        {
            // Three four-byte floats in the order x, y, z make 12 bytes, which ReadVector3 takes
            // back in that order.
            writer.Write(value.x);
            writer.Write(value.y);
            writer.Write(value.z);
        }

        public static Vector3 ReadVector3(this BinaryReader reader)
        {
            // Separate locals fix the read order x, y, z to match WriteVector3.
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            float z = reader.ReadSingle();
            return new Vector3(x, y, z);
        }

        public static void WriteQuaternion(this BinaryWriter writer, Quaternion value)
        {
            // Four floats with w last make 16 bytes, which ReadQuaternion takes back in that
            // order.
            writer.Write(value.x);
            writer.Write(value.y);
            writer.Write(value.z);
            writer.Write(value.w);
        }

        public static Quaternion ReadQuaternion(this BinaryReader reader)
        {
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            float z = reader.ReadSingle();
            float w = reader.ReadSingle();
            return new Quaternion(x, y, z, w);
        }

        public static void WriteList<T>(this BinaryWriter writer, List<T> list) where T : IBinaryData
        {
            // The count goes first as a four-byte int so ReadList knows how many items follow.
            // Each item then writes its own fields.
            writer.Write(list.Count);
            foreach (T item in list)
            {
                item.WriteTo(writer);
            }
        }

        /// <summary>
        /// Clears the list and fills it with the items read.
        /// </summary>
        public static void ReadList<T>(this BinaryReader reader, List<T> list) where T : IBinaryData, new()
        {
            list.Clear();
            // With a stored count of 2, two new items are made with the parameterless constructor,
            // and each reads its own bytes in turn.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                T item = new T();
                item.ReadFrom(reader);
                list.Add(item);
            }
        }
    }
}
