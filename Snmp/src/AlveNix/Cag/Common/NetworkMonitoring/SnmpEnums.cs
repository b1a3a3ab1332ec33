/*
 * Choices a device entry carries: its SNMP version, its authentication hash and its privacy
 * cipher.
 */
namespace AlveNix.Cag.Common.NetworkMonitoring
{
    public enum SnmpVersion
    {
        V2,
        V3
    }

    public enum SnmpAuth
    {
        None,
        MD5,
        SHA1
    }

    public enum SnmpEnc
    {
        None,
        DES,
        AES128,
        AES192,
        AES256,
        TripleDES
    }
}
