// Stand-in for the SnmpSharpNet library (not served by any package registry here), written from its callers in this project.
namespace SnmpSharpNet
{
    /// <summary>Base of the SNMP message classes.</summary>
    public abstract class SnmpPacket
    {
        public abstract Pdu Pdu { get; }

        /// <summary>The BER encoding of the whole message.</summary>
        public abstract byte[] encode();

        /// <summary>
        /// Parses a message from the first length bytes of buffer into this packet and returns the
        /// number of bytes read. Throws on malformed data.
        /// </summary>
        public abstract int decode(byte[] buffer, int length);
    }
}
