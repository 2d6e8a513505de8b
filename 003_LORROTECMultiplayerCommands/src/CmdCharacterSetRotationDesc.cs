/*
 * Carries a human index and an sbyte RotationBytesY after the base command fields. Both are read
 * back in write order and logged.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdCharacterSetRotationDesc : CmdDesc
    {
        public byte HumanIndex { get; set; }
        /// <summary>
        /// Limited to -128 to 127. This class stores and sends the value as is, with no scaling.
        /// </summary>
        public sbyte RotationBytesY { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(HumanIndex);
            writer.Write(RotationBytesY);
        }

        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            HumanIndex = reader.ReadByte();
            RotationBytesY = reader.ReadSByte();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("HumanIndex = ").Append(HumanIndex).AppendLine();
            sb.Append("RotationBytesY = ").Append(RotationBytesY).AppendLine();
            return sb;
        }
    }
}
