/*
 * Carries a human index, an action byte and a float value after the base command's data, written
 * and read in that order.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdSetStateDesc : CmdDesc
    {
        public byte HumanIndex { get; set; }
        public byte Action { get; set; }
        public float Value { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(HumanIndex);
            writer.Write(Action);
            writer.Write(Value);
        }

        /// <summary>
        /// The reads follow WriteTo: two bytes, then the float. Swapping HumanIndex and Action on
        /// one side alone would mix them up without any error.
        /// </summary>
        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            HumanIndex = reader.ReadByte();
            Action = reader.ReadByte();
            Value = reader.GetFloat();
        }

        /// <summary>
        /// Writes one line per field and returns the same builder for chaining.
        /// </summary>
        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("HumanIndex = ").Append(HumanIndex).AppendLine();
            sb.Append("Action = ").Append(Action).AppendLine();
            sb.Append("Value = ").Append(Value).AppendLine();
            return sb;
        }
    }
}
