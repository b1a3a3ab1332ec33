/*
 * Checks the JSON report that Api.serialize writes from evaluated rows. Rows validates the
 * requests from RequestTests.Requests, pairs them by position with canned replies and evaluates
 * them, giving every test the same mix of answered, unanswered and unreadable monitors. The tests
 * check the fields copied from each request, the value and verdict under each Rule, and the order
 * of groups, devices and monitors.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Newtonsoft.Json.Linq;
using SnmpSharpNet;
using Xunit;

namespace Snmp.Tests
{
    public class ReportTests
    {
        private static Tuple<Api.ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>>[] Rows()
        {
            Api.ValidatedRequest[] validated = Api.ValidateRequests(Api.ApiCallFilter.AllDevices).Invoke(RequestTests.Requests()).ToArray();
            // replies[i] belongs to the i-th validated request. A null entry becomes F# None,
            // meaning no reply. The array must have an entry for every request, or indexing
            // throws.
            AsnType[] replies = { new OctetString("TestLab"), new Integer32(4), new TimeTicks(500), null, null, null, null, null, new NoSuchObject() };
            return Api.evaluateResults(ListModule.OfSeq(validated.Select((v, i) => Tuple.Create(v, replies[i] == null ? null : EvaluationTests.Reply(replies[i]))))).ToArray();
        }

        private static JObject Report(params Tuple<Api.ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>>[] rows)
        {
            return JObject.Parse(Api.serialize(ListModule.OfSeq(rows)));
        }

        [Fact]
        public void Serialize_WritesGroupsDevicesAndMonitorsWithTheirResults()
        {
            string json = Api.serialize(ListModule.OfSeq(Rows()));
            JObject report = JObject.Parse(json);

            // The raw text shows the output is indented JSON with Version written as the string
            // "1".
            Assert.Contains("\n  \"Version\": \"1\"", json);
            Assert.Equal(new[] { "Core", "Edge" }, report["Groups"].Select(g => (string)g["Name"]));
            Assert.Equal(new[] { 1, 2 }, report["Groups"].Select(g => (int)g["Id"]));
            JToken switchDevice = report["Groups"][0]["Devices"][0];
            Assert.Equal(11, (int)switchDevice["Id"]);
            Assert.Equal("v2c switch", (string)switchDevice["Description"]);
            Assert.Equal("127.0.0.10", (string)switchDevice["IP"]);
            Assert.Equal("public", (string)switchDevice["Community"]);
            Assert.Equal("dev-11", (string)switchDevice["PlatformDeviceUid"]);
            Assert.True((bool)switchDevice["Enabled"]);

            JToken location = switchDevice["Monitors"][0];
            Assert.Equal("location", (string)location["Name"]);
            Assert.Equal("1.3.6.1.2.1.1.6.0", (string)location["OID"]);
            Assert.Equal("in the lab", (string)location["Rule"]["Description"]);
            Assert.Equal("(=) \"TestLab\"", (string)location["Rule"]["AlertIf"]);
            Assert.Equal("TestLab", (string)location["Rule"]["Current"]);
            Assert.True((bool)location["Rule"]["InAlert"]);
            JToken interfaces = switchDevice["Monitors"][1];
            // A monitor marked DontEvaluate still reports its Current value but is not in alert.
            Assert.True((bool)interfaces["Rule"]["DontEvaluate"]);
            Assert.Equal("4", (string)interfaces["Rule"]["Current"]);
            Assert.False((bool)interfaces["Rule"]["InAlert"]);

            JToken router = report["Groups"][0]["Devices"][1];
            // Version, Authentication and Encryption come out as numbers, not names, and the
            // credentials are written back as configured.
            Assert.Equal(1, (int)router["Version"]);
            Assert.Equal("ctx", (string)router["Context"]);
            Assert.Equal("privuser", (string)router["V3User"]);
            Assert.Equal("authpass123", (string)router["V3Password"]);
            Assert.Equal("privpass123", (string)router["V3EncryptionKey"]);
            Assert.Equal(2, (int)router["Authentication"]);
            Assert.Equal(2, (int)router["Encryption"]);
            Assert.Equal("500", (string)router["Monitors"][0]["Rule"]["Current"]);
        }

        [Fact]
        public void Serialize_CoversEachKindOfRow()
        {
            JObject report = Report(Rows());

            JToken unknown = report["Groups"][0]["Devices"][2];
            Assert.Equal("someone", (string)unknown["V3User"]);
            // A missing password is written as null, while the encryption key is kept.
            Assert.Null((string)unknown["V3Password"]);
            Assert.Equal("key", (string)unknown["V3EncryptionKey"]);

            JToken[] edge = report["Groups"][1]["Devices"].ToArray();
            Assert.Equal(new[] { 21, 22, 23, 24, 25 }, edge.Select(d => (int)d["Id"]));
            // Device 22's monitor had no reply, so it has no Current; device 24 has no monitors
            // but still appears.
            Assert.Null((string)edge[1]["Monitors"][0]["Rule"]["Current"]);
            Assert.Empty(edge[3]["Monitors"]);
            // A reply of a type that is not evaluated gives an Error starting "Unknown type - "
            // and no alert.
            Assert.StartsWith("Unknown type - ", (string)edge[4]["Monitors"][0]["Rule"]["Error"]);
            Assert.False((bool)edge[4]["Monitors"][0]["Rule"]["InAlert"]);

            // With no rows the report still has its Version and an empty Groups array.
            JObject empty = Report();
            Assert.Equal("1", (string)empty["Version"]);
            Assert.Empty(empty["Groups"]);
        }

        [Fact]
        public void Serialize_GroupsRowsByGroupThenDeviceInOrderOfFirstAppearance()
        {
            var rows = Rows();

            // Row 5 belongs to Edge and comes first, and device 12's row 2 sits between device
            // 11's rows 0 and 1.
            JObject report = Report(rows[5], rows[0], rows[2], rows[1]);

            // Groups follow the order of their first row, and a device's monitors are gathered
            // together even when another device's row lies between them.
            Assert.Equal(new[] { "Edge", "Core" }, report["Groups"].Select(g => (string)g["Name"]));
            Assert.Equal(new[] { 11, 12 }, report["Groups"][1]["Devices"].Select(d => (int)d["Id"]));
            Assert.Equal(new[] { "location", "interfaces" }, report["Groups"][1]["Devices"][0]["Monitors"].Select(m => (string)m["Name"]));
        }
    }
}
