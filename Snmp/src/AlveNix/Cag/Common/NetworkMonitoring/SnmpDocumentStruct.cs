using System.Collections.Generic;

namespace AlveNix.Cag.Common.NetworkMonitoring
{
    /// <summary>
    /// The monitoring configuration and the report share this one JSON shape.
    /// </summary>
    public class SnmpDocumentStruct
    {
        public string Version;
        public List<SnmpGroupStruct> Groups;
    }

    public class SnmpGroupStruct
    {
        public int Id;
        public string Name;
        public List<SnmpDeviceStruct> Devices;
    }

    public class SnmpDeviceStruct
    {
        public int Id;
        public string Description;
        public bool Enabled;
        public string IP;
        public SnmpVersion Version;
        public string Community;
        public string Context;
        public string V3User;
        public string V3Password;
        public string V3EncryptionKey;
        public SnmpAuth Authentication;
        public SnmpEnc Encryption;
        public string PlatformDeviceUid;
        public List<SnmpMonitorStruct> Monitors;
    }

    public class SnmpMonitorStruct
    {
        public string Name;
        public string OID;
        public string PlatformMonitorUid;
        public bool SendsEmail;
        public bool CreatesTicket;
        public SnmpRuleStruct Rule;
    }

    /// <summary>
    /// Current, Error and InAlert are filled in by the report; the configuration leaves them out.
    /// </summary>
    public class SnmpRuleStruct
    {
        public string Description;
        public string AlertIf;
        public bool DontEvaluate;
        public string Current;
        public string Error;
        public bool InAlert;
    }
}
