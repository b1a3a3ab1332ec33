// Stand-in for the SnmpSharpNet library (not served by any package registry here), written from its callers in this project.
// Variable bindings, the PDU (RFC 3416) and the scoped PDU of SNMPv3 (RFC 3412).
using System;
using System.Collections.Generic;

namespace SnmpSharpNet
{
    /// <summary>One variable binding.</summary>
    public class Vb
    {
        public Oid Oid { get; set; }

        public AsnType Value { get; set; }
    }

    public class VbCollection
    {
        private readonly List<Vb> items = new List<Vb>();

        public Vb this[int i] => items[i];

        public int Count => items.Count;

        /// <summary>Adds a binding of the OID with a Null value, as a request carries.</summary>
        public void Add(string oid)
        {
            items.Add(new Vb { Oid = new Oid(oid), Value = new Null() });
        }

        internal void Add(Vb vb)
        {
            items.Add(vb);
        }

        internal void Clear()
        {
            items.Clear();
        }
    }

    /// <summary>
    /// Only Get, Response and Report are defined in this stub, and Pdu.Decode rejects any other
    /// tag. SnmpSharpNet's PduType also has GetNext, Set, GetBulk, Inform and the trap types.
    /// </summary>
    public enum PduType
    {
        Get = 0xA0,
        Response = 0xA2,
        Report = 0xA8,
    }

    public class Pdu
    {
        public Pdu() : this(PduType.Get)
        {
        }

        public Pdu(PduType type)
        {
            Type = type;
            VbList = new VbCollection();
        }

        public PduType Type { get; set; }

        public int RequestId { get; set; }

        /// <summary>
        /// ErrorStatus and ErrorIndex are internal in this stub, unlike SnmpSharpNet, where callers
        /// read them as public properties of the Pdu.
        /// </summary>
        internal int ErrorStatus { get; set; }

        internal int ErrorIndex { get; set; }

        public VbCollection VbList { get; }

        public int VbCount => VbList.Count;

        /// <summary>PDU ::= [type] IMPLICIT SEQUENCE { request-id, error-status, error-index, variable-bindings }.</summary>
        internal byte[] Encode()
        {
            byte[][] bindings = new byte[VbList.Count][];
            for (int i = 0; i < bindings.Length; i++)
            {
                Vb vb = VbList[i];
                AsnType value = vb.Value ?? new Null();
                bindings[i] = Ber.Tlv(Ber.Sequence, vb.Oid.Encode(), value.Encode());
            }
            return Ber.Tlv((byte)Type,
                Ber.EncodeInteger(RequestId),
                Ber.EncodeInteger(ErrorStatus),
                Ber.EncodeInteger(ErrorIndex),
                Ber.Tlv(Ber.Sequence, bindings));
        }

        /// <summary>Reads a PDU at pos into this object, replacing its fields and bindings.</summary>
        internal void Decode(byte[] buffer, ref int pos, int end)
        {
            int length;
            byte tag = Ber.ReadHeader(buffer, ref pos, end, out length);
            if (tag != (byte)PduType.Get && tag != (byte)PduType.Response && tag != (byte)PduType.Report)
            {
                throw new FormatException(string.Format("Unsupported PDU type 0x{0:X2}", tag));
            }
            int pduEnd = pos + length;
            int requestId = Ber.ReadInt32(buffer, ref pos, pduEnd);
            int errorStatus = Ber.ReadInt32(buffer, ref pos, pduEnd);
            int errorIndex = Ber.ReadInt32(buffer, ref pos, pduEnd);
            int listEnd = Ber.Enter(buffer, ref pos, pduEnd, Ber.Sequence);
            List<Vb> bindings = new List<Vb>();
            while (pos < listEnd)
            {
                int vbEnd = Ber.Enter(buffer, ref pos, listEnd, Ber.Sequence);
                AsnType name = AsnType.Read(buffer, ref pos, vbEnd);
                if (!(name is Oid))
                {
                    throw new FormatException("Variable binding name is not an OID");
                }
                AsnType value = AsnType.Read(buffer, ref pos, vbEnd);
                if (pos != vbEnd)
                {
                    throw new FormatException("Extra data in a variable binding");
                }
                bindings.Add(new Vb { Oid = (Oid)name, Value = value });
            }
            if (listEnd != pduEnd)
            {
                throw new FormatException("Extra data after the variable bindings");
            }
            Type = (PduType)tag;
            RequestId = requestId;
            ErrorStatus = errorStatus;
            ErrorIndex = errorIndex;
            VbList.Clear();
            foreach (Vb vb in bindings)
            {
                VbList.Add(vb);
            }
            pos = pduEnd;
        }
    }

    /// <summary>SNMPv3 ScopedPDU: the PDU with its context engine id and context name.</summary>
    public class ScopedPdu : Pdu
    {
        public OctetString ContextEngineId { get; } = new OctetString();

        public OctetString ContextName { get; } = new OctetString();

        internal byte[] EncodeScoped()
        {
            return Ber.Tlv(Ber.Sequence,
                Ber.EncodeOctets(ContextEngineId.ToArray()),
                Ber.EncodeOctets(ContextName.ToArray()),
                Encode());
        }

        internal void DecodeScoped(byte[] buffer, ref int pos, int end)
        {
            int scopedEnd = Ber.Enter(buffer, ref pos, end, Ber.Sequence);
            byte[] contextEngineId = Ber.ReadOctets(buffer, ref pos, scopedEnd);
            byte[] contextName = Ber.ReadOctets(buffer, ref pos, scopedEnd);
            Decode(buffer, ref pos, scopedEnd);
            ContextEngineId.Set(contextEngineId);
            ContextName.Set(contextName);
            pos = scopedEnd;
        }
    }
}
