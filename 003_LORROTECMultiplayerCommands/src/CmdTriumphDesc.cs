/*
 * Carries one player index int after the base command's data.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdTriumphDesc : CmdDesc
    {
        public int PlayerIndex { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(PlayerIndex);
        }

        /// <summary>
        /// Reads the base data, then the int, in WriteTo's order. Changing one side alone breaks
        /// the other.
        /// </summary>
        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            PlayerIndex = reader.GetInt();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("PlayerIndex = ").Append(PlayerIndex).AppendLine();
            return sb;
        }
    }
}
