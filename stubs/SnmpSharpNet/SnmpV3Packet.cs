// Stand-in for the SnmpSharpNet library (not served by any package registry here), written from its callers in this project.
// SNMPv3 message (RFC 3412) with USM security parameters (RFC 3414):
// SEQUENCE { INTEGER 3, SEQUENCE { msgID, msgMaxSize, msgFlags, msgSecurityModel },
//            OCTET STRING (USM parameters), ScopedPDU or OCTET STRING encryptedPDU }.
using System;
using System.Security.Cryptography;

namespace SnmpSharpNet
{
    public class SnmpV3Packet : SnmpPacket
    {
        private const int Version3 = 3;
        private const int UsmSecurityModel = 3;
        private const byte FlagAuth = 0x01;
        private const byte FlagPriv = 0x02;
        // Every message this project sends asks for a Report when the agent refuses it.
        private const byte FlagReportable = 0x04;

        public SnmpV3Packet()
        {
            USM = new UserSecurityModel();
            ScopedPdu = new ScopedPdu();
            MaxMessageSize = 65507;
        }

        public int MessageId { get; set; }

        public int MaxMessageSize { get; set; }

        public UserSecurityModel USM { get; }

        public ScopedPdu ScopedPdu { get; }

        public override Pdu Pdu => ScopedPdu;

        public void NoAuthNoPriv(byte[] userName)
        {
            USM.SecurityName.Set(userName);
            USM.Authentication = AuthenticationDigests.None;
            USM.Privacy = PrivacyProtocols.None;
            USM.AuthKey = null;
            USM.PrivKey = null;
        }

        /// <summary>A digest of None leaves the packet without authentication.</summary>
        public void authNoPriv(byte[] userName, byte[] authenticationSecret, AuthenticationDigests digest)
        {
            NoAuthNoPriv(userName);
            if (digest != AuthenticationDigests.None)
            {
                USM.AuthKey = UserSecurityModel.PasswordToKey(authenticationSecret, digest);
                USM.Authentication = digest;
            }
        }

        /// <summary>Privacy needs authentication; a privacy protocol of None gives authNoPriv.</summary>
        public void authPriv(byte[] userName, byte[] authenticationSecret, AuthenticationDigests digest, byte[] privacySecret, PrivacyProtocols privacy)
        {
            if (digest == AuthenticationDigests.None && privacy != PrivacyProtocols.None)
            {
                throw new ArgumentException("Privacy requires an authentication digest", nameof(digest));
            }
            authNoPriv(userName, authenticationSecret, digest);
            if (privacy != PrivacyProtocols.None)
            {
                USM.PrivKey = UserSecurityModel.PasswordToKey(privacySecret, digest);
                USM.Privacy = privacy;
            }
        }

        public void SetEngineTime(int engineBoots, int engineTime)
        {
            USM.EngineBoots = engineBoots;
            USM.EngineTime = engineTime;
        }

        /// <summary>
        /// Reads the header and the USM parameters only (no digest check, no decryption); sets
        /// MessageId and MaxMessageSize and returns the message's engine id, boots, time and user.
        /// </summary>
        public UserSecurityModel GetUSM(byte[] buffer, int length)
        {
            Header h = Parse(buffer, length);
            MessageId = h.MessageId;
            MaxMessageSize = h.MaxSize;
            UserSecurityModel usm = new UserSecurityModel();
            usm.EngineId.Set(h.EngineId);
            usm.EngineBoots = h.Boots;
            usm.EngineTime = h.Time;
            usm.SecurityName.Set(h.UserName);
            return usm;
        }

        public override byte[] encode()
        {
            bool auth = USM.Authentication != AuthenticationDigests.None;
            bool priv = USM.Privacy != PrivacyProtocols.None;
            if (priv && !auth)
            {
                throw new InvalidOperationException("Privacy requires authentication");
            }
            byte[] engineId = USM.EngineId.ToArray();
            byte[] scoped = ScopedPdu.EncodeScoped();
            byte[] privParameters = new byte[0];
            byte[] msgData = priv
                ? Ber.EncodeOctets(USM.Encrypt(scoped, engineId, USM.EngineBoots, USM.EngineTime, out privParameters))
                : scoped;
            byte flags = (byte)((auth ? FlagAuth : 0) | (priv ? FlagPriv : 0) | FlagReportable);
            byte[] securityParameters = Ber.Tlv(Ber.Sequence,
                Ber.EncodeOctets(engineId),
                Ber.EncodeInteger(USM.EngineBoots),
                Ber.EncodeInteger(USM.EngineTime),
                Ber.EncodeOctets(USM.SecurityName.ToArray()),
                Ber.EncodeOctets(new byte[auth ? 12 : 0]),
                Ber.EncodeOctets(privParameters));
            byte[] message = Ber.Tlv(Ber.Sequence,
                Ber.EncodeInteger(Version3),
                Ber.Tlv(Ber.Sequence,
                    Ber.EncodeInteger(MessageId),
                    Ber.EncodeInteger(MaxMessageSize),
                    Ber.EncodeOctets(new[] { flags }),
                    Ber.EncodeInteger(UsmSecurityModel)),
                Ber.EncodeOctets(securityParameters),
                msgData);
            if (auth)
            {
                // The HMAC is computed with msgAuthenticationParameters zeroed, then put in its place.
                Header h = Parse(message, message.Length);
                byte[] mac = USM.Mac(engineId, message);
                Array.Copy(mac, 0, message, h.AuthOffset, mac.Length);
            }
            return message;
        }

        public override int decode(byte[] buffer, int length)
        {
            Header h = Parse(buffer, length);
            bool auth = (h.Flags & FlagAuth) != 0;
            bool priv = (h.Flags & FlagPriv) != 0;
            if (USM.Authentication != AuthenticationDigests.None)
            {
                if (!auth)
                {
                    throw new CryptographicException("Message is not authenticated");
                }
                if (h.AuthParameters.Length != 12)
                {
                    throw new CryptographicException("msgAuthenticationParameters must be 12 octets");
                }
                byte[] copy = new byte[h.End];
                Array.Copy(buffer, copy, h.End);
                Array.Clear(copy, h.AuthOffset, 12);
                byte[] mac = USM.Mac(h.EngineId, copy);
                if (!CryptographicOperations.FixedTimeEquals(mac, h.AuthParameters))
                {
                    throw new CryptographicException("Message digest does not match");
                }
            }
            if (USM.Privacy != PrivacyProtocols.None && !priv)
            {
                throw new CryptographicException("Message is not encrypted");
            }
            if (priv && USM.Privacy == PrivacyProtocols.None)
            {
                throw new CryptographicException("Message is encrypted and no privacy secret is set");
            }
            ScopedPdu scoped = new ScopedPdu();
            int pos = h.DataOffset;
            if (priv)
            {
                byte[] encrypted = Ber.ReadOctets(buffer, ref pos, h.End);
                byte[] plain = USM.Decrypt(encrypted, h.EngineId, h.Boots, h.Time, h.PrivParameters);
                int plainPos = 0;
                scoped.DecodeScoped(plain, ref plainPos, plain.Length);
            }
            else
            {
                scoped.DecodeScoped(buffer, ref pos, h.End);
            }
            if (pos != h.End)
            {
                throw new FormatException("Extra data after the scoped PDU");
            }

            MessageId = h.MessageId;
            MaxMessageSize = h.MaxSize;
            USM.EngineId.Set(h.EngineId);
            USM.EngineBoots = h.Boots;
            USM.EngineTime = h.Time;
            USM.SecurityName.Set(h.UserName);
            ScopedPdu.ContextEngineId.Set(scoped.ContextEngineId.ToArray());
            ScopedPdu.ContextName.Set(scoped.ContextName.ToArray());
            ScopedPdu.Type = scoped.Type;
            ScopedPdu.RequestId = scoped.RequestId;
            ScopedPdu.ErrorStatus = scoped.ErrorStatus;
            ScopedPdu.ErrorIndex = scoped.ErrorIndex;
            ScopedPdu.VbList.Clear();
            for (int i = 0; i < scoped.VbList.Count; i++)
            {
                ScopedPdu.VbList.Add(scoped.VbList[i]);
            }
            return h.End;
        }

        /// <summary>The header and USM fields of a message, with the offsets decode and encode need.</summary>
        private sealed class Header
        {
            internal int MessageId;
            internal int MaxSize;
            internal byte Flags;
            internal byte[] EngineId;
            internal int Boots;
            internal int Time;
            internal byte[] UserName;
            internal byte[] AuthParameters;
            internal int AuthOffset;
            internal byte[] PrivParameters;
            internal int DataOffset;
            internal int End;
        }

        private static Header Parse(byte[] buffer, int length)
        {
            Ber.CheckBuffer(buffer, length);
            Header h = new Header();
            int pos = 0;
            h.End = Ber.Enter(buffer, ref pos, length, Ber.Sequence);
            int version = Ber.ReadInt32(buffer, ref pos, h.End);
            if (version != Version3)
            {
                throw new FormatException("Not an SNMPv3 message (version " + version + ")");
            }
            int headerEnd = Ber.Enter(buffer, ref pos, h.End, Ber.Sequence);
            h.MessageId = Ber.ReadInt32(buffer, ref pos, headerEnd);
            h.MaxSize = Ber.ReadInt32(buffer, ref pos, headerEnd);
            byte[] flags = Ber.ReadOctets(buffer, ref pos, headerEnd);
            int model = Ber.ReadInt32(buffer, ref pos, headerEnd);
            if (flags.Length != 1 || pos != headerEnd)
            {
                throw new FormatException("Malformed msgGlobalData");
            }
            h.Flags = flags[0];
            if ((h.Flags & (FlagAuth | FlagPriv)) == FlagPriv)
            {
                throw new FormatException("msgFlags has privacy without authentication");
            }
            if (model != UsmSecurityModel)
            {
                throw new FormatException("Unsupported security model " + model);
            }
            int parametersEnd = Ber.Enter(buffer, ref pos, h.End, Ber.Octets);
            int usmEnd = Ber.Enter(buffer, ref pos, parametersEnd, Ber.Sequence);
            h.EngineId = Ber.ReadOctets(buffer, ref pos, usmEnd);
            h.Boots = Ber.ReadInt32(buffer, ref pos, usmEnd);
            h.Time = Ber.ReadInt32(buffer, ref pos, usmEnd);
            h.UserName = Ber.ReadOctets(buffer, ref pos, usmEnd);
            h.AuthParameters = Ber.ReadOctets(buffer, ref pos, usmEnd);
            h.AuthOffset = pos - h.AuthParameters.Length;
            h.PrivParameters = Ber.ReadOctets(buffer, ref pos, usmEnd);
            if (pos != usmEnd || usmEnd != parametersEnd)
            {
                throw new FormatException("Malformed USM security parameters");
            }
            h.DataOffset = pos;
            return h;
        }
    }
}
