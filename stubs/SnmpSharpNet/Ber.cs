// Stand-in for the SnmpSharpNet library (not served by any package registry here), written from its callers in this project.
// BER helpers (definite lengths only) used by the value types, the PDU and the packets.
using System;
using System.IO;

namespace SnmpSharpNet
{
    internal static class Ber
    {
        internal const byte Sequence = 0x30;
        internal const byte Integer = 0x02;
        internal const byte Octets = 0x04;

        /// <summary>Tag, definite length and the concatenation of the parts as content.</summary>
        internal static byte[] Tlv(byte tag, params byte[][] parts)
        {
            int length = 0;
            foreach (byte[] part in parts)
            {
                length += part.Length;
            }
            MemoryStream ms = new MemoryStream(length + 6);
            ms.WriteByte(tag);
            if (length < 0x80)
            {
                ms.WriteByte((byte)length);
            }
            else
            {
                int count = length > 0xFFFFFF ? 4 : length > 0xFFFF ? 3 : length > 0xFF ? 2 : 1;
                ms.WriteByte((byte)(0x80 | count));
                for (int i = count - 1; i >= 0; i--)
                {
                    ms.WriteByte((byte)(length >> (8 * i)));
                }
            }
            foreach (byte[] part in parts)
            {
                ms.Write(part, 0, part.Length);
            }
            return ms.ToArray();
        }

        /// <summary>Minimal two's complement content octets.</summary>
        internal static byte[] Signed(long value)
        {
            int count = 8;
            while (count > 1)
            {
                long top9 = value >> (8 * count - 9);
                if (top9 != 0 && top9 != -1)
                {
                    break;
                }
                count--;
            }
            byte[] result = new byte[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = (byte)(value >> (8 * (count - 1 - i)));
            }
            return result;
        }

        /// <summary>Minimal unsigned content octets, with a leading zero when the high bit is set.</summary>
        internal static byte[] Unsigned(ulong value)
        {
            int count = 1;
            while (count < 8 && (value >> (8 * count)) != 0)
            {
                count++;
            }
            bool pad = ((value >> (8 * count - 1)) & 1) != 0;
            byte[] result = new byte[count + (pad ? 1 : 0)];
            for (int i = 0; i < count; i++)
            {
                result[result.Length - 1 - i] = (byte)(value >> (8 * i));
            }
            return result;
        }

        internal static byte[] EncodeInteger(long value)
        {
            return Tlv(Integer, Signed(value));
        }

        internal static byte[] EncodeOctets(byte[] value)
        {
            return Tlv(Octets, value);
        }

        internal static long DecodeSigned(byte[] buffer, int offset, int length)
        {
            if (length < 1 || length > 8)
            {
                throw new FormatException("Bad INTEGER length " + length);
            }
            long value = (buffer[offset] & 0x80) != 0 ? -1L : 0L;
            for (int i = 0; i < length; i++)
            {
                value = (value << 8) | buffer[offset + i];
            }
            return value;
        }

        internal static ulong DecodeUnsigned(byte[] buffer, int offset, int length)
        {
            if (length < 1 || length > 9 || (length == 9 && buffer[offset] != 0))
            {
                throw new FormatException("Bad unsigned integer length " + length);
            }
            ulong value = 0;
            for (int i = 0; i < length; i++)
            {
                value = (value << 8) | buffer[offset + i];
            }
            return value;
        }

        /// <summary>
        /// Reads a tag and a definite length at pos, leaving pos at the content. The content must
        /// end at or before end.
        /// </summary>
        internal static byte ReadHeader(byte[] buffer, ref int pos, int end, out int length)
        {
            if (pos + 2 > end)
            {
                throw new FormatException("Truncated BER header");
            }
            byte tag = buffer[pos++];
            int first = buffer[pos++];
            if (first < 0x80)
            {
                length = first;
            }
            else
            {
                int count = first & 0x7F;
                if (count == 0 || count > 4 || pos + count > end)
                {
                    throw new FormatException("Unsupported BER length");
                }
                long value = 0;
                for (int i = 0; i < count; i++)
                {
                    value = (value << 8) | buffer[pos++];
                }
                if (value > int.MaxValue)
                {
                    throw new FormatException("BER length too large");
                }
                length = (int)value;
            }
            if (length > end - pos)
            {
                throw new FormatException("BER length past the end of the data");
            }
            return tag;
        }

        /// <summary>Reads a header that must carry the tag; returns where its content ends.</summary>
        internal static int Enter(byte[] buffer, ref int pos, int end, byte tag)
        {
            int length;
            byte actual = ReadHeader(buffer, ref pos, end, out length);
            if (actual != tag)
            {
                throw new FormatException(string.Format("Expected tag 0x{0:X2}, found 0x{1:X2}", tag, actual));
            }
            return pos + length;
        }

        internal static int ReadInt32(byte[] buffer, ref int pos, int end)
        {
            int contentEnd = Enter(buffer, ref pos, end, Integer);
            long value = DecodeSigned(buffer, pos, contentEnd - pos);
            if (value < int.MinValue || value > int.MaxValue)
            {
                throw new FormatException("INTEGER out of 32-bit range");
            }
            pos = contentEnd;
            return (int)value;
        }

        internal static byte[] ReadOctets(byte[] buffer, ref int pos, int end)
        {
            int contentEnd = Enter(buffer, ref pos, end, Octets);
            byte[] value = new byte[contentEnd - pos];
            Array.Copy(buffer, pos, value, 0, value.Length);
            pos = contentEnd;
            return value;
        }

        internal static void CheckEmpty(int length)
        {
            if (length != 0)
            {
                throw new FormatException("Zero-length value expected");
            }
        }

        internal static void CheckBuffer(byte[] buffer, int length)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException(nameof(buffer));
            }
            if (length < 0 || length > buffer.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(length));
            }
        }
    }
}
