/*
 * Carries only an int target character id after the base command fields. It is read back with
 * GetInt to match the int written.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdCharacterWantLockDesc : CmdDesc
    {
        public int TargetCharacterId { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(TargetCharacterId);
        }

        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            TargetCharacterId = reader.GetInt();
        }

        /// <summary>
        /// Output covers TargetCharacterId alone; base fields do not appear.
        /// </summary>
        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("TargetCharacterId = ").Append(TargetCharacterId).AppendLine();
            return sb;
        }
    }
}
