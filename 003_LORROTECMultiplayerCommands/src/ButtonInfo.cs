/*
 * A button's index, its pressed and pressable flags and its remaining cooldown go to a stream and
 * come back in the same order. ToString appends them as one text line.
 */
using System.IO;
using System.Text;
using SM_Core;

namespace LORROTEC.MultiplayerCommands
{
    /// <summary>
    /// A button's state, handed to a player who joins a running game.
    /// </summary>
    public class ButtonInfo : IBinaryData
    {
        public byte ButtonIndex { get; set; }
        public bool IsPressed { get; set; }
        public bool IsCanBePressed { get; set; }
        public float CurCooldownTime { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            // The layout is one byte, two one-byte booleans and a four-byte float, so each button
            // takes seven bytes.
            writer.Write(ButtonIndex);
            writer.Write(IsPressed);
            writer.Write(IsCanBePressed);
            writer.Write(CurCooldownTime);
        }

        public void ReadFrom(BinaryReader reader)
        {
            // The reads must follow the write order. Otherwise every later button in a list would
            // be misread.
            ButtonIndex = reader.ReadByte();
            IsPressed = reader.ReadBoolean();
            IsCanBePressed = reader.ReadBoolean();
            CurCooldownTime = reader.ReadSingle();
        }

        public StringBuilder ToString(StringBuilder sb)
        {
            // False flags add nothing, so a pressable, unpressed button 2 reads "Button 2
            // pressable, cooldown 0".
            return sb.Append("Button ").Append(ButtonIndex).Append(IsPressed ? " pressed" : string.Empty)
                .Append(IsCanBePressed ? " pressable" : string.Empty).Append(", cooldown ").Append(CurCooldownTime).AppendLine();
        }
    }
}
