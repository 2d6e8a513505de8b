/*
 * Carries a human index and a float ExtraHealth value after the base command fields. Both are read
 * back in write order and logged.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdCharacterExtraHealthDesc : CmdDesc
    {
        public byte HumanIndex { get; set; }
        public float ExtraHealth { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(HumanIndex);
            writer.Write(ExtraHealth);
        }

        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            HumanIndex = reader.ReadByte();
            // GetFloat is the counterpart of the float written by WriteTo. Reading any other type
            // would misalign the data that follows.
            ExtraHealth = reader.GetFloat();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("HumanIndex = ").Append(HumanIndex).AppendLine();
            sb.Append("ExtraHealth = ").Append(ExtraHealth).AppendLine();
            return sb;
        }
    }
}
