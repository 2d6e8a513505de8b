/*
 * Carries a human index and a Unity Vector3 position after the base fields. The vector goes
 * through the writer's and reader's Vector3 helpers, in the same order both ways.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;
using UnityEngine;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdCharacterSetPositionDesc : CmdDesc
    {
        public byte HumanIndex { get; set; }
        public Vector3 Position { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(HumanIndex);
            writer.WriteVector3(Position);
        }

        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            HumanIndex = reader.ReadByte();
            Position = reader.ReadVector3();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("HumanIndex = ").Append(HumanIndex).AppendLine();
            // Appending a Vector3 uses its own ToString, which may show fewer digits than the
            // stored floats hold.
            sb.Append("Position = ").Append(Position).AppendLine();
            return sb;
        }
    }
}
