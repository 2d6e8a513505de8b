/*
 * Carries a Vector3 array and an sbyte array, each sent as an int count followed by its elements
 * after the base fields. ReadFrom sizes both arrays from those counts, and ToString logs only the
 * counts.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;
using UnityEngine;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdCharacterSynchDesc : CmdDesc
    {
        public Vector3[] Positions { get; set; }
        public sbyte[] RotationsBytesY { get; set; }

        /// <summary>
        /// Empty arrays rather than null let WriteTo and ToString run on a fresh instance.
        /// </summary>
        public CmdCharacterSynchDesc()
        {
            Positions = new Vector3[0];
            RotationsBytesY = new sbyte[0];
        }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(Positions.Length);
            foreach (Vector3 value in Positions)
            {
                writer.WriteVector3(value);
            }
            // Each array has its own count, so the lengths may differ. With 3 positions and 2
            // rotations, the data holds 3, three vectors, 2, then two sbytes.
            writer.Write(RotationsBytesY.Length);
            foreach (sbyte value in RotationsBytesY)
            {
                writer.Write(value);
            }
        }

        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            // A count of zero gives an empty array and skips the loop. A negative count makes the
            // allocation throw.
            Positions = new Vector3[reader.GetInt()];
            for (int i = 0; i < Positions.Length; ++i)
            {
                Positions[i] = reader.ReadVector3();
            }
            RotationsBytesY = new sbyte[reader.GetInt()];
            for (int i = 0; i < RotationsBytesY.Length; ++i)
            {
                RotationsBytesY[i] = reader.ReadSByte();
            }
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("Positions count = ").Append(Positions.Length).AppendLine();
            sb.Append("RotationsBytesY count = ").Append(RotationsBytesY.Length).AppendLine();
            return sb;
        }
    }
}
