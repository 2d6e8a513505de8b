using System.Text;
using SM_Core;

namespace SM_NetworkCore
{
    /// <summary>
    /// The answer to CmdPingDesc; the connection that receives it measures the round trip.
    /// </summary>
    public class CmdPingAnswerDesc : CmdDesc
    {
        public int SomeData { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(SomeData);
        }

        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);
            SomeData = reader.GetInt();
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            return sb.Append("SomeData = ").Append(SomeData).AppendLine();
        }
    }
}
