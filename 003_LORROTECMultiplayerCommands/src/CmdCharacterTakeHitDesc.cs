/*
 * Carries a character index and a PunchInfo, which writes itself after the index. ReadFrom builds
 * a new PunchInfo before reading, so nothing from an earlier instance remains.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdCharacterTakeHitDesc : CmdDesc
    {
        public byte CharacterIndex { get; set; }
        public PunchInfo PunchInfo { get; set; }

        /// <summary>
        /// The default PunchInfo keeps WriteTo and ToString from hitting null before anything has
        /// been read.
        /// </summary>
        public CmdCharacterTakeHitDesc()
        {
            PunchInfo = new PunchInfo();
        }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(CharacterIndex);
            PunchInfo.WriteTo(writer);
        }

        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            CharacterIndex = reader.ReadByte();
            PunchInfo = new PunchInfo();
            PunchInfo.ReadFrom(reader);
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("CharacterIndex = ").Append(CharacterIndex).AppendLine();
            sb.AppendLine("PunchInfo:");
            PunchInfo.ToString(sb);
            return sb;
        }
    }
}
