/*
 * Carries a human index, a booster index and an allow flag after the base command fields. ReadFrom
 * restores them in the same order, and ToString logs each as a name = value line.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdBoosterAllowChangedDesc : CmdDesc
    {
        public byte HumanIndex { get; set; }
        public byte BoosterIndex { get; set; }
        public bool Allow { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(HumanIndex);
            writer.Write(BoosterIndex);
            writer.Write(Allow);
        }

        /// <summary>
        /// Reads must match WriteTo exactly: base fields, then HumanIndex, BoosterIndex and Allow.
        /// Swapping two reads would shift every value that follows.
        /// </summary>
        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            HumanIndex = reader.ReadByte();
            BoosterIndex = reader.ReadByte();
            Allow = reader.ReadBoolean();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            // Only this command's fields are logged, because base.ToString is not called.
            sb.Append("HumanIndex = ").Append(HumanIndex).AppendLine();
            sb.Append("BoosterIndex = ").Append(BoosterIndex).AppendLine();
            sb.Append("Allow = ").Append(Allow).AppendLine();
            return sb;
        }
    }
}
