/*
 * Descriptor that carries a host time and a client time as two floats.
 */
using SM_Core;
using System.Text;

namespace SM_NetworkCore
{
    public class CmdSyncGameTimeDesc : CmdDesc
    {
        public float HostTime { get; set; }

        public float ClientTime { get; set; }

        public override void WriteTo(DataWriter writer)
        {
            base.WriteTo(writer);

            // Written host first, then client; ReadFrom reads them in the same order, or the two
            // values would swap.
            writer.Write(HostTime);
            writer.Write(ClientTime);
        }

        public override void ReadFrom(DataReader reader)
        {
            base.ReadFrom(reader);

            HostTime = reader.GetFloat();
            ClientTime = reader.GetFloat();
        }

        #region ToString
        /// <summary>
        /// Overrides the parameterless ToString directly, so this text differs from the builder
        /// version below.
        /// </summary>
        public override string ToString()
        {
            return "HostTime: " + HostTime + ";\nClientTime: " + ClientTime;
        }

        public override StringBuilder ToString(StringBuilder sb)
        {
            sb.Append("Host time = ").Append(HostTime).AppendLine();
            sb.Append("Client time = ").Append(ClientTime).AppendLine();

            return sb;
        }
        #endregion
    }
}
