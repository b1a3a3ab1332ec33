/*
 * These tests check how the configuration text becomes requests: one request per monitor, plus one
 * without monitor data for a device that has none. They also cover how AssignID numbers those
 * requests, how ValidateRequests marks each one, how the V3 security level is chosen, and how
 * records compare and hash. Most tests share the same flow: Requests runs Deserialize and then
 * AssignID, and the assertions index the resulting list by position. That makes the device order
 * in Configuration part of every expectation.
 */
using System.Linq;
using AlveNix.Cag.Common.NetworkMonitoring;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

namespace Snmp.Tests
{
    public class RequestTests
    {
        /// <summary>
        /// Each device covers one case: a v2c device with two monitors, full v3 privacy with a
        /// numeric Version, a v3 key without a password, a disabled device, a host name instead of
        /// an IP, an empty OID, a device with no monitors, and a device without PlatformDeviceUid.
        /// </summary>
        internal const string Configuration = @"{
  ""Version"": ""1"",
  ""Groups"": [
    { ""Id"": 1, ""Name"": ""Core"", ""Devices"": [
      { ""Id"": 11, ""Description"": ""v2c switch"", ""Enabled"": true, ""IP"": ""127.0.0.10"", ""Version"": ""V2"", ""Community"": ""public"", ""PlatformDeviceUid"": ""dev-11"",
        ""Monitors"": [
          { ""Name"": ""location"", ""OID"": ""1.3.6.1.2.1.1.6.0"", ""PlatformMonitorUid"": ""mon-1"", ""SendsEmail"": true, ""Rule"": { ""Description"": ""in the lab"", ""AlertIf"": ""(=) \""TestLab\"""" } },
          { ""Name"": ""interfaces"", ""OID"": ""1.3.6.1.2.1.2.1.0"", ""CreatesTicket"": true, ""Rule"": { ""Description"": ""many"", ""AlertIf"": ""(>) 3"", ""DontEvaluate"": true } } ] },
      { ""Id"": 12, ""Description"": ""v3 router"", ""Enabled"": true, ""IP"": ""127.0.0.11"", ""Version"": 1, ""Context"": ""ctx"", ""V3User"": ""privuser"", ""V3Password"": ""authpass123"", ""V3EncryptionKey"": ""privpass123"", ""Authentication"": ""SHA1"", ""Encryption"": ""AES128"", ""PlatformDeviceUid"": ""dev-12"",
        ""Monitors"": [ { ""Name"": ""uptime"", ""OID"": ""1.3.6.1.2.1.1.3.0"", ""Rule"": { ""AlertIf"": ""(>) 0"" } } ] },
      { ""Id"": 13, ""Description"": ""v3 key without password"", ""Enabled"": true, ""IP"": ""127.0.0.12"", ""Version"": ""V3"", ""V3User"": ""someone"", ""V3EncryptionKey"": ""key"", ""PlatformDeviceUid"": ""dev-13"",
        ""Monitors"": [ { ""Name"": ""uptime"", ""OID"": ""1.3.6.1.2.1.1.3.0"", ""Rule"": { ""AlertIf"": ""(>) 0"" } } ] } ] },
    { ""Id"": 2, ""Name"": ""Edge"", ""Devices"": [
      { ""Id"": 21, ""Description"": ""disabled"", ""Enabled"": false, ""IP"": ""127.0.0.13"", ""Version"": ""V2"", ""Community"": ""public"", ""PlatformDeviceUid"": ""dev-21"",
        ""Monitors"": [ { ""Name"": ""uptime"", ""OID"": ""1.3.6.1.2.1.1.3.0"", ""Rule"": { ""AlertIf"": ""(>) 0"" } } ] },
      { ""Id"": 22, ""Description"": ""host name"", ""Enabled"": true, ""IP"": ""printer.local"", ""Version"": ""V2"", ""Community"": ""public"", ""PlatformDeviceUid"": ""dev-22"",
        ""Monitors"": [ { ""Name"": ""uptime"", ""OID"": ""1.3.6.1.2.1.1.3.0"", ""Rule"": { ""AlertIf"": ""(>) 0"" } } ] },
      { ""Id"": 23, ""Description"": ""empty OID"", ""Enabled"": true, ""IP"": ""127.0.0.14"", ""Version"": ""V2"", ""Community"": ""public"", ""PlatformDeviceUid"": ""dev-23"",
        ""Monitors"": [ { ""Name"": ""nothing"", ""OID"": """", ""Rule"": { ""AlertIf"": ""(>) 0"" } } ] },
      { ""Id"": 24, ""Description"": ""no monitors"", ""Enabled"": true, ""IP"": ""127.0.0.15"", ""Version"": ""V2"", ""Community"": ""public"", ""PlatformDeviceUid"": ""dev-24"" },
      { ""Id"": 25, ""Description"": ""not on the platform"", ""Enabled"": true, ""IP"": ""127.0.0.16"", ""Version"": ""V2"", ""Community"": ""private"",
        ""Monitors"": [ { ""Name"": ""uptime"", ""OID"": ""1.3.6.1.2.1.1.3.0"", ""Rule"": { ""AlertIf"": ""(>) 0"" } } ] } ] }
  ]
}";

        /// <summary>
        /// Deserialize leaves every id at 0, so AssignID must run before anything that depends on
        /// ids.
        /// </summary>
        internal static FSharpList<Api.Request> Requests()
        {
            return Api.AssignID.Invoke(Api.Deserialize.Invoke(Configuration));
        }

        [Fact]
        public void Deserialize_GivesOneRequestPerMonitorInDocumentOrder()
        {
            // FSharpList implements IEnumerable, so LINQ's ToArray gives positional access.
            Api.Request[] requests = Api.Deserialize.Invoke(Configuration).ToArray();

            // Nine requests come from eight monitors plus one for device 24, which has no
            // monitors.
            Assert.Equal(9, requests.Length);
            Assert.All(requests, r => Assert.Equal(0, Api.GetRequestIdentity(r).id));
            Assert.Equal(new[] { 11, 11, 12, 13, 21, 22, 23, 24, 25 }, requests.Select(r => Api.GetRequestIdentity(r).deviceId));
            Assert.Equal(new[] { "Core", "Core", "Core", "Core", "Edge", "Edge", "Edge", "Edge", "Edge" }, requests.Select(r => Api.GetRequestIdentity(r).groupName));
            // Device 12's numeric Version 1 and device 13's "V3" both yield v3 requests.
            Assert.Equal(new[] { false, false, true, true, false, false, false, false, false }, requests.Select(Api.IsV3Request));

            // The cast selects the V2Request union case, and Item is its payload; it throws if the
            // first request were v3.
            Api.V2RequestData first = ((Api.Request.V2Request)requests[0]).Item;
            Assert.Equal("public", first.community.Value);
            Assert.Equal("mon-1", first.idInfo.platformMonitorUid.Value);
            Assert.Equal("dev-11", first.idInfo.platformDeviceUid.Value);
            Assert.True(first.idInfo.sendsEmail);
            // The arguments run oid, name, alert rule, description, and rule-enabled; the last is
            // true because the monitor has no DontEvaluate.
            Assert.Equal(new Api.MonitorData("1.3.6.1.2.1.1.6.0", "location", "(=) \"TestLab\"", "in the lab", true), first.monitorData.Value);
            Api.IdInfo second = Api.GetRequestIdentity(requests[1]);
            Assert.True(second.createsTicket);
            // A missing PlatformMonitorUid becomes None, which C# sees as null.
            Assert.Null(second.platformMonitorUid);
            // DontEvaluate true turns into ruleEnabled false.
            Assert.False(Api.GetRequestData(requests[1]).Value.ruleEnabled);

            Api.V3RequestData router = ((Api.Request.V3Request)requests[2]).Item;
            Assert.Equal("ctx", router.context.Value);
            // Privacy takes the username, password, authentication, encryption key and encryption,
            // in that order.
            Assert.Equal(Api.V3SecurityData.NewPrivacy(Api.V3Username.NewV3Username("privuser"), Api.V3Password.NewV3Password("authpass123"), SnmpAuth.SHA1, Api.V3EncryptionKey.NewV3EncryptionKey("privpass123"), SnmpEnc.AES128), router.security);
            Assert.Null(router.agentEngine);
            // Device 13 has a key but no password, which gives the Unknown level.
            Assert.True(((Api.Request.V3Request)requests[3]).Item.security.IsUnknown);

            // Index 7 is device 24, whose request carries no monitor data.
            Assert.Null(Api.GetRequestData(requests[7]));
            // Index 8 is device 25, which has no PlatformDeviceUid.
            Assert.Null(Api.GetRequestIdentity(requests[8]).platformDeviceUid);
        }

        [Fact]
        public void AssignID_NumbersTheRequestsFromOne()
        {
            FSharpList<Api.Request> requests = Requests();

            Assert.Equal(Enumerable.Range(1, 9), requests.Select(r => Api.GetRequestIdentity(r).id));
            // AssignID changes only the id and keeps the description and the V3 context.
            Assert.Equal("v3 router", Api.GetRequestIdentity(requests[2]).deviceDesc);
            Assert.Equal("ctx", ((Api.Request.V3Request)requests[2]).Item.context.Value);
        }

        [Fact]
        public void ValidateRequests_MarksEachFailedCheckBad()
        {
            FSharpList<Api.Request> requests = Requests();

            // ValidateRequests is curried: it takes the filter first and returns a function over
            // the list.
            FSharpList<Api.ValidatedRequest> all = Api.ValidateRequests(Api.ApiCallFilter.AllDevices).Invoke(requests);
            FSharpList<Api.ValidatedRequest> platform = Api.ValidateRequests(Api.ApiCallFilter.PlatformDevices).Invoke(requests);

            // Unknown security, disabled, host name, empty OID and no monitors are Bad.
            Assert.Equal(new[] { true, true, true, false, false, false, false, false, true }, all.Select(Api.IsValid));
            // The PlatformDevices filter also marks device 25 Bad, because it has no
            // PlatformDeviceUid; every other verdict matches AllDevices.
            Assert.Equal(new[] { true, true, true, false, false, false, false, false, false }, platform.Select(Api.IsValid));
            // Validation keeps the order and wraps each request unchanged.
            Assert.Equal(requests, all.Select(Api.UnwrapRequest));
            Assert.NotNull(Api.GetValidatedRequestData.Invoke(all[0]));
            // Index 3 has a monitor but is Bad, so no data is returned for it.
            Assert.Null(Api.GetValidatedRequestData.Invoke(all[3]));
        }

        [Fact]
        public void CreateV3SecurityData_PicksTheLevelTheFieldsAllow()
        {
            // MD5 and DES are fixed here, so only the three text fields decide the level.
            Api.V3SecurityData Security(string user, string password, string key) =>
                Api.createV3SecurityData(new SnmpDeviceStruct { V3User = user, V3Password = password, V3EncryptionKey = key, Authentication = SnmpAuth.MD5, Encryption = SnmpEnc.DES });

            Assert.True(Security("u", null, null).IsUsername);
            Assert.True(Security("u", "p", null).IsAuthorization);
            Assert.True(Security("u", "p", "k").IsPrivacy);
            // A key without a password gives Unknown, which keeps each field as an option;
            // Item1.Value.Item unwraps the option and then the single-case username.
            Api.V3SecurityData.Unknown unknown = (Api.V3SecurityData.Unknown)Security("u", null, "k");
            Assert.Equal("u", unknown.Item1.Value.Item);
            Assert.Null(unknown.Item2);
            Assert.Equal("k", unknown.Item3.Value.Item);
            // Without a username the result is Unknown, even though a password is present.
            Assert.True(Security(null, "p", null).IsUnknown);
        }

        [Fact]
        public void Records_CompareFieldByField()
        {
            Api.Request[] a = Requests().ToArray();
            Api.Request[] b = Requests().ToArray();
            // Only device 12's description changes, so renamed[2] differs from a[2] in deviceDesc
            // alone.
            Api.Request[] renamed = Api.AssignID.Invoke(Api.Deserialize.Invoke(Configuration.Replace("v3 router", "v3 core router"))).ToArray();

            for (int i = 0; i < a.Length; i++)
            {
                Assert.Equal(a[i], b[i]);
                // Lists built separately compare equal and hash alike, so equality is structural
                // and not by reference.
                Assert.Equal(a[i].GetHashCode(), b[i].GetHashCode());
            }
            Assert.NotEqual(a[2], renamed[2]);
            // Both requests come from device 11 but hold different monitors and ids.
            Assert.NotEqual(a[0], a[1]);

            Api.IdInfo id1 = Api.GetRequestIdentity(a[2]);
            Api.IdInfo id2 = Api.GetRequestIdentity(renamed[2]);
            Assert.False(id1.Equals((object)id2, LanguagePrimitives.GenericEqualityComparer));
            // The only difference is the description: "v3 router" against "v3 core router" first
            // differs at 'r' versus 'c', so id1 sorts higher.
            Assert.True(id1.CompareTo(id2) > 0);
            // a[3] has a higher id (4 against 3) and a different device, and it sorts after a[2].
            Assert.True(id1.CompareTo(Api.GetRequestIdentity(a[3])) < 0);
            Assert.Equal(0, id1.CompareTo((object)Api.GetRequestIdentity(b[2]), LanguagePrimitives.GenericComparer));

            Api.MonitorData m1 = Api.GetRequestData(a[0]).Value;
            Api.MonitorData m2 = Api.GetRequestData(a[1]).Value;
            // The OID is compared first: "1.3.6.1.2.1.1.6.0" against "1.3.6.1.2.1.2.1.0" first
            // differ at '1' versus '2', so m1 is lower even though its name would sort after
            // "interfaces".
            Assert.True(m1.CompareTo(m2) < 0);
            Assert.Equal(0, m1.CompareTo((object)Api.GetRequestData(b[0]).Value, LanguagePrimitives.GenericComparer));

            Api.V3SecurityData alice = Api.V3SecurityData.NewAuthorization(Api.V3Username.NewV3Username("alice"), Api.V3Password.NewV3Password("pw"), SnmpAuth.SHA1);
            Api.V3SecurityData bob = Api.V3SecurityData.NewAuthorization(Api.V3Username.NewV3Username("bob"), Api.V3Password.NewV3Password("pw"), SnmpAuth.SHA1);
            Api.V3SecurityData aliceMd5 = Api.V3SecurityData.NewAuthorization(Api.V3Username.NewV3Username("alice"), Api.V3Password.NewV3Password("pw"), SnmpAuth.MD5);
            // The usernames differ, so they decide the order.
            Assert.True(alice.CompareTo(bob) < 0);
            // The username and password are equal, so the SnmpAuth values decide, and SHA1 sorts
            // after MD5.
            Assert.True(alice.CompareTo((object)aliceMd5, LanguagePrimitives.GenericComparer) > 0);
            Assert.NotEqual(alice, aliceMd5);
            Assert.False(alice.Equals((object)aliceMd5, LanguagePrimitives.GenericEqualityComparer));
            Api.V3SecurityData unknown = Api.V3SecurityData.NewUnknown(null, null, null);
            // Unknown values with three None fields are equal and share a hash.
            Assert.Equal(unknown, Api.V3SecurityData.NewUnknown(null, null, null));
            Assert.Equal(unknown.GetHashCode(), Api.V3SecurityData.NewUnknown(null, null, null).GetHashCode());
            // Setting only the first option makes the values unequal.
            Assert.NotEqual(unknown, Api.V3SecurityData.NewUnknown(FSharpOption<Api.V3Username>.Some(Api.V3Username.NewV3Username("alice")), null, null));
        }
    }
}
