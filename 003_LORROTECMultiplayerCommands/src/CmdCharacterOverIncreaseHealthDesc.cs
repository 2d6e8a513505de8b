/*
 * Carries a character index and a float health delta after the base command fields. They are read
 * back in write order and logged one per line.
 */
using System.Text;
using SM_Core;
using SM_NetworkCore;

namespace LORROTEC.MultiplayerCommands
{
    public class CmdCharacterOverIncreaseHealthDesc : CmdDesc
    {
        public byte CharacterIndex { get; set; }
        public float DeltaHealth { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(CharacterIndex);
            writer.Write(DeltaHealth);
        }

        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            CharacterIndex = reader.ReadByte();
            DeltaHealth = reader.GetFloat();
        }

        /// <summary>
        /// Prints only this command's two fields, because base.ToString is not called.
        /// </summary>
        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("CharacterIndex = ").Append(CharacterIndex).AppendLine();
            sb.Append("DeltaHealth = ").Append(DeltaHealth).AppendLine();
            return sb;
        }
    }
}
