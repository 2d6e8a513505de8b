/*
 * Wraps a host address string that is written and read as one length-prefixed string. Equality and
 * hashing are taken from that text.
 */
using System.IO;
using System.Text;
using SM_Core;

namespace SM_NetworkCore
{
    /// <summary>
    /// A host's network address as the master server hands it on; equal when the text is.
    /// </summary>
    public class IpAddres : IBinaryData
    {
        public string Address { get; set; }

        public IpAddres()
        {
            // Starts empty rather than null, so WriteTo and GetHashCode work on a fresh instance.
            Address = string.Empty;
        }

        public IpAddres(string address)
        {
            Address = address;
        }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Address);
        }

        public void ReadFrom(BinaryReader reader)
        {
            Address = reader.ReadString();
        }

        public StringBuilder ToString(StringBuilder sb)
        {
            return sb.Append(Address);
        }

        public override string ToString()
        {
            return Address;
        }

        public override bool Equals(object obj)
        {
            IpAddres other = obj as IpAddres;
            // The comparison is ordinal and case-sensitive, so "Host" and "host" differ.
            return other != null && other.Address == Address;
        }

        public override int GetHashCode()
        {
            return Address.GetHashCode();
        }
    }
}
