// Stand-in for the SnmpSharpNet library (not served by any package registry here), written from its callers in this project.
// User-based Security Model (RFC 3414): key derivation, HMAC-96 authentication, DES-CBC privacy,
// AES-CFB128 privacy (RFC 3826) and, the same way, AES192/AES256 and 3DES-EDE with the localized
// key extended as in draft-blumenthal-aes-usm (Kul || H(Kul) || ...).
using System;
using System.Security.Cryptography;
using System.Threading;

namespace SnmpSharpNet
{
    public enum AuthenticationDigests
    {
        None,
        MD5,
        SHA1,
    }

    public enum PrivacyProtocols
    {
        None,
        DES,
        AES128,
        AES192,
        AES256,
        TripleDES,
    }

    public class UserSecurityModel
    {
        private const int MacLength = 12;

        // Local counters for the privacy salts (RFC 3414 8.1.1.1, RFC 3826 3.1.2.1), started at random values.
        private static int desSalt = RandomNumberGenerator.GetInt32(int.MinValue, int.MaxValue);
        private static long aesSalt = BitConverter.ToInt64(RandomNumberGenerator.GetBytes(8), 0);

        public OctetString EngineId { get; } = new OctetString();

        public int EngineBoots { get; set; }

        public int EngineTime { get; set; }

        internal OctetString SecurityName { get; } = new OctetString();

        internal AuthenticationDigests Authentication { get; set; }

        internal PrivacyProtocols Privacy { get; set; }

        /// <summary>Ku from the authentication password (not yet localized to an engine).</summary>
        internal byte[] AuthKey { get; set; }

        /// <summary>Ku from the privacy password, made with the authentication hash.</summary>
        internal byte[] PrivKey { get; set; }

        internal static byte[] Hash(AuthenticationDigests digest, byte[] data)
        {
            switch (digest)
            {
                case AuthenticationDigests.MD5: return MD5.HashData(data);
                case AuthenticationDigests.SHA1: return SHA1.HashData(data);
                default: throw new InvalidOperationException("No authentication digest selected");
            }
        }

        /// <summary>RFC 3414 A.2: hash of 1,048,576 octets of the repeated password.</summary>
        internal static byte[] PasswordToKey(byte[] password, AuthenticationDigests digest)
        {
            if (password == null || password.Length == 0)
            {
                throw new ArgumentException("A USM password must not be empty");
            }
            // Replies are decoded again on every poll, so each password is hashed only once.
            return KeyCache.GetOrAdd(digest + ":" + Convert.ToBase64String(password), _ =>
            {
                byte[] stream = new byte[1048576];
                for (int i = 0; i < stream.Length; i++)
                {
                    stream[i] = password[i % password.Length];
                }
                return Hash(digest, stream);
            });
        }

        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, byte[]> KeyCache = new System.Collections.Concurrent.ConcurrentDictionary<string, byte[]>();

        /// <summary>RFC 3414 A.2: Kul = H(Ku || engineID || Ku).</summary>
        internal static byte[] Localize(byte[] ku, byte[] engineId, AuthenticationDigests digest)
        {
            byte[] data = new byte[ku.Length * 2 + engineId.Length];
            ku.CopyTo(data, 0);
            engineId.CopyTo(data, ku.Length);
            ku.CopyTo(data, ku.Length + engineId.Length);
            return Hash(digest, data);
        }

        /// <summary>First 12 octets of the HMAC of the whole message with the localized auth key.</summary>
        internal byte[] Mac(byte[] engineId, byte[] message)
        {
            if (AuthKey == null)
            {
                throw new InvalidOperationException("No authentication secret set");
            }
            byte[] key = Localize(AuthKey, engineId, Authentication);
            byte[] mac = Authentication == AuthenticationDigests.MD5
                ? HMACMD5.HashData(key, message)
                : HMACSHA1.HashData(key, message);
            byte[] result = new byte[MacLength];
            Array.Copy(mac, result, MacLength);
            return result;
        }

        /// <summary>The localized privacy key, extended by appending hashes of itself to at least need octets.</summary>
        private byte[] PrivacyKey(byte[] engineId, int need)
        {
            if (PrivKey == null)
            {
                throw new InvalidOperationException("No privacy secret set");
            }
            byte[] key = Localize(PrivKey, engineId, Authentication);
            while (key.Length < need)
            {
                byte[] more = Hash(Authentication, key);
                byte[] longer = new byte[key.Length + more.Length];
                key.CopyTo(longer, 0);
                more.CopyTo(longer, key.Length);
                key = longer;
            }
            return key;
        }

        private static void PutInt32(byte[] target, int offset, int value)
        {
            target[offset] = (byte)(value >> 24);
            target[offset + 1] = (byte)(value >> 16);
            target[offset + 2] = (byte)(value >> 8);
            target[offset + 3] = (byte)value;
        }

        private static byte[] Slice(byte[] source, int offset, int count)
        {
            byte[] result = new byte[count];
            Array.Copy(source, offset, result, 0, count);
            return result;
        }

        private static byte[] PadTo(byte[] data, int block)
        {
            byte[] padded = new byte[(data.Length + block - 1) / block * block];
            data.CopyTo(padded, 0);
            return padded;
        }

        private int AesKeyLength()
        {
            return Privacy == PrivacyProtocols.AES128 ? 16 : Privacy == PrivacyProtocols.AES192 ? 24 : 32;
        }

        /// <summary>Encrypts a scoped PDU encoding; privParameters receives the salt to send.</summary>
        internal byte[] Encrypt(byte[] plain, byte[] engineId, int boots, int time, out byte[] privParameters)
        {
            switch (Privacy)
            {
                case PrivacyProtocols.DES:
                case PrivacyProtocols.TripleDES:
                {
                    bool triple = Privacy == PrivacyProtocols.TripleDES;
                    byte[] key = PrivacyKey(engineId, triple ? 32 : 16);
                    privParameters = new byte[8];
                    PutInt32(privParameters, 0, boots);
                    PutInt32(privParameters, 4, Interlocked.Increment(ref desSalt));
                    byte[] iv = CbcIv(key, triple, privParameters);
                    using (SymmetricAlgorithm cipher = CbcCipher(key, triple))
                    {
                        return cipher.EncryptCbc(PadTo(plain, 8), iv, PaddingMode.None);
                    }
                }
                case PrivacyProtocols.AES128:
                case PrivacyProtocols.AES192:
                case PrivacyProtocols.AES256:
                {
                    byte[] key = PrivacyKey(engineId, AesKeyLength());
                    long salt = Interlocked.Increment(ref aesSalt);
                    privParameters = new byte[8];
                    PutInt32(privParameters, 0, (int)(salt >> 32));
                    PutInt32(privParameters, 4, (int)salt);
                    using (Aes aes = Aes.Create())
                    {
                        aes.Key = Slice(key, 0, AesKeyLength());
                        byte[] cipherText = aes.EncryptCfb(PadTo(plain, 16), AesIv(boots, time, privParameters), PaddingMode.None, 128);
                        return Slice(cipherText, 0, plain.Length);
                    }
                }
                default:
                    throw new InvalidOperationException("No privacy protocol selected");
            }
        }

        /// <summary>Decrypts an encryptedPDU with the salt from msgPrivacyParameters.</summary>
        internal byte[] Decrypt(byte[] encrypted, byte[] engineId, int boots, int time, byte[] privParameters)
        {
            if (privParameters == null || privParameters.Length != 8)
            {
                throw new CryptographicException("msgPrivacyParameters must be 8 octets");
            }
            switch (Privacy)
            {
                case PrivacyProtocols.DES:
                case PrivacyProtocols.TripleDES:
                {
                    if (encrypted.Length == 0 || encrypted.Length % 8 != 0)
                    {
                        throw new CryptographicException("Encrypted data is not a whole number of blocks");
                    }
                    bool triple = Privacy == PrivacyProtocols.TripleDES;
                    byte[] key = PrivacyKey(engineId, triple ? 32 : 16);
                    using (SymmetricAlgorithm cipher = CbcCipher(key, triple))
                    {
                        return cipher.DecryptCbc(encrypted, CbcIv(key, triple, privParameters), PaddingMode.None);
                    }
                }
                case PrivacyProtocols.AES128:
                case PrivacyProtocols.AES192:
                case PrivacyProtocols.AES256:
                {
                    byte[] key = PrivacyKey(engineId, AesKeyLength());
                    using (Aes aes = Aes.Create())
                    {
                        aes.Key = Slice(key, 0, AesKeyLength());
                        byte[] plain = aes.DecryptCfb(PadTo(encrypted, 16), AesIv(boots, time, privParameters), PaddingMode.None, 128);
                        return Slice(plain, 0, encrypted.Length);
                    }
                }
                default:
                    throw new InvalidOperationException("No privacy protocol selected");
            }
        }

        /// <summary>DES: key octets 0..7, pre-IV 8..15. 3DES: key 0..23, pre-IV 24..31. IV = pre-IV XOR salt.</summary>
        private static byte[] CbcIv(byte[] key, bool triple, byte[] salt)
        {
            byte[] iv = Slice(key, triple ? 24 : 8, 8);
            for (int i = 0; i < 8; i++)
            {
                iv[i] ^= salt[i];
            }
            return iv;
        }

        private static SymmetricAlgorithm CbcCipher(byte[] key, bool triple)
        {
            SymmetricAlgorithm cipher = triple ? TripleDES.Create() : DES.Create();
            cipher.Key = Slice(key, 0, triple ? 24 : 8);
            return cipher;
        }

        /// <summary>RFC 3826 3.1.2.1: IV = engineBoots || engineTime || salt.</summary>
        private static byte[] AesIv(int boots, int time, byte[] salt)
        {
            byte[] iv = new byte[16];
            PutInt32(iv, 0, boots);
            PutInt32(iv, 4, time);
            salt.CopyTo(iv, 8);
            return iv;
        }
    }
}
