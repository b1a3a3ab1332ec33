// Stand-in for the SnmpSharpNet library (not served by any package registry here), written from its callers in this project.
// SNMPv2c message (RFC 1901 / RFC 3416): SEQUENCE { INTEGER version (1), OCTET STRING community, PDU }.
using System;

namespace SnmpSharpNet
{
    public class SnmpV2Packet : SnmpPacket
    {
        private const int Version2c = 1;

        private readonly Pdu pdu = new Pdu();

        public SnmpV2Packet()
        {
            Community = new OctetString();
        }

        public SnmpV2Packet(string community)
        {
            Community = new OctetString(community);
        }

        /// <summary>
        /// Community is internal in this stub, unlike SnmpSharpNet, where it is a public property
        /// that callers can read and set.
        /// </summary>
        internal OctetString Community { get; }

        public override Pdu Pdu => pdu;

        public override byte[] encode()
        {
            return Ber.Tlv(Ber.Sequence,
                Ber.EncodeInteger(Version2c),
                Ber.EncodeOctets(Community.ToArray()),
                pdu.Encode());
        }

        public override int decode(byte[] buffer, int length)
        {
            Ber.CheckBuffer(buffer, length);
            int pos = 0;
            int end = Ber.Enter(buffer, ref pos, length, Ber.Sequence);
            int version = Ber.ReadInt32(buffer, ref pos, end);
            if (version != Version2c)
            {
                throw new FormatException("Not an SNMPv2c message (version " + version + ")");
            }
            byte[] community = Ber.ReadOctets(buffer, ref pos, end);
            pdu.Decode(buffer, ref pos, end);
            if (pos != end)
            {
                throw new FormatException("Extra data after the PDU");
            }
            Community.Set(community);
            return end;
        }
    }
}
