using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Newtonsoft.Json.Linq;
using SnmpSharpNet;
using Xunit;

namespace Snmp.Tests
{
    /// <summary>
    /// Tests in one xUnit collection do not run in parallel with each other.
    /// </summary>
    [Collection("snmpd")]
    public class NetworkTests
    {
        /// <summary>
        /// A configuration of one group whose devices are given as JSON objects; each device gets
        /// the monitors listed, or sysLocation alone.
        /// </summary>
        private static string Configuration(params string[] devices)
        {
            string[] withIds = devices.Select((d, i) => "{ \"Id\": " + (i + 1) + ", \"Enabled\": true, \"IP\": \"127.0.0.2\", " + d
                + (d.Contains("Monitors") ? "" : ", \"Monitors\": [ { \"Name\": \"location\", \"OID\": \"1.3.6.1.2.1.1.6.0\", \"Rule\": { \"AlertIf\": \"(=) \\\"TestLab\\\"\" } } ]")
                + " }").ToArray();
            return "{ \"Version\": \"1\", \"Groups\": [ { \"Id\": 1, \"Name\": \"Lab\", \"Devices\": [ " + string.Join(", ", withIds) + " ] } ] }";
        }

        private static FSharpList<Api.ValidatedRequest> Validated(string configuration)
        {
            // Each Api value here is an F# function, applied in turn with Invoke.
            return Api.ValidateRequests(Api.ApiCallFilter.AllDevices).Invoke(Api.AssignID.Invoke(Api.Deserialize.Invoke(configuration)));
        }

        private static JToken[] Poll(string configuration)
        {
            // The null timeout and cancellation token make RunSynchronously use its defaults.
            // DiscoverV3 adds the agent's engine data to V3 requests before NetworkResults sends
            // them.
            FSharpList<Api.ValidatedRequest> discovered = FSharpAsync.RunSynchronously(Api.DiscoverV3(Validated(configuration)), null, null);
            var results = FSharpAsync.RunSynchronously(Api.NetworkResults(discovered), null, null);
            JObject report = JObject.Parse(Api.serialize(Api.evaluateResults(results)));
            // Rules are flattened across all devices of the first group in order, so the tests
            // index monitors across devices.
            return report["Groups"][0]["Devices"].SelectMany(d => d["Monitors"]).Select(m => m["Rule"]).ToArray();
        }

        [Fact]
        public void DiscoverV3_LearnsTheAgentsEngineOrMarksTheRequestBad()
        {
            // The three devices are: a V3 user the answering agent knows, a V3 device at the
            // silent address, and a V2 device that discovery should pass through.
            FSharpList<Api.ValidatedRequest> validated = Validated(Configuration(
                "\"Version\": \"V3\", \"V3User\": \"privuser\", \"V3Password\": \"authpass123\", \"V3EncryptionKey\": \"privpass123\", \"Authentication\": \"SHA1\", \"Encryption\": \"AES128\"",
                "\"Version\": \"V3\", \"V3User\": \"nouser\", \"IP\": \"127.0.0.9\"",
                "\"Version\": \"V2\", \"Community\": \"public\""));
            Stopwatch timer = Stopwatch.StartNew();

            Api.ValidatedRequest[] discovered = FSharpAsync.RunSynchronously(Api.DiscoverV3(validated), null, null).ToArray();

            // Discovery of the silent device waits for a timeout, so the call takes at least 2.5
            // seconds but no more than 6.
            Assert.InRange(timer.ElapsedMilliseconds, 2500, 6000);
            Assert.Equal(new[] { true, false, true }, discovered.Select(Api.IsValid));
            Api.V3AgentEngineData engine = ((Api.Request.V3Request)Api.GetRequest(discovered[0])).Item.agentEngine.Value;
            Assert.NotEmpty(engine.engineId.ToArray());
            Assert.True(engine.engineBoots >= 1);
            // 484 is the smallest msgMaxSize SNMPv3 allows (RFC 3412).
            Assert.True(engine.engineSize >= 484);
            // The failed discovery keeps the request's identity but marks it bad, while the V2
            // request comes back as the very same object.
            Assert.Equal(validated[1].GetRequestIdentity(), discovered[1].GetRequestIdentity());
            Assert.Same(validated[2], discovered[2]);
        }

        [Fact]
        public void NetworkResults_GetsEachValueOverV2cAndV3()
        {
            // The rule indexes that follow are: 0 to 4 for the first device's monitors; 5 to 9 for
            // the location monitor of the V3 users with no auth, SHA1, MD5 with DES, SHA1 with
            // AES128 and SHA1 with AES256; and 10 for the disabled device.
            string configuration = Configuration(
                "\"Version\": \"V2\", \"Community\": \"public\", \"Monitors\": [ "
                    + "{ \"Name\": \"text\", \"OID\": \"1.3.6.1.2.1.1.6.0\", \"Rule\": { \"AlertIf\": \"(=) \\\"TestLab\\\"\" } }, "
                    + "{ \"Name\": \"integer\", \"OID\": \"1.3.6.1.2.1.2.1.0\", \"Rule\": { \"AlertIf\": \"(>) 0\" } }, "
                    + "{ \"Name\": \"counter32\", \"OID\": \"1.3.6.1.2.1.2.2.1.10.1\", \"Rule\": { \"AlertIf\": \"(<) 0\" } }, "
                    + "{ \"Name\": \"counter64\", \"OID\": \"1.3.6.1.2.1.31.1.1.1.6.1\", \"Rule\": { \"AlertIf\": \"(>=) 0\" } }, "
                    + "{ \"Name\": \"timeticks\", \"OID\": \"1.3.6.1.2.1.1.3.0\", \"Rule\": { \"AlertIf\": \"(>) 0\" } } ]",
                "\"Version\": \"V3\", \"V3User\": \"nouser\"",
                "\"Version\": \"V3\", \"V3User\": \"authuser\", \"V3Password\": \"authpass123\", \"Authentication\": \"SHA1\"",
                "\"Version\": \"V3\", \"V3User\": \"desuser\", \"V3Password\": \"authpass123\", \"V3EncryptionKey\": \"privpass123\", \"Authentication\": \"MD5\", \"Encryption\": \"DES\"",
                "\"Version\": \"V3\", \"V3User\": \"privuser\", \"V3Password\": \"authpass123\", \"V3EncryptionKey\": \"privpass123\", \"Authentication\": \"SHA1\", \"Encryption\": \"AES128\"",
                "\"Version\": \"V3\", \"V3User\": \"aes256user\", \"V3Password\": \"authpass123\", \"V3EncryptionKey\": \"privpass123\", \"Authentication\": \"SHA1\", \"Encryption\": \"AES256\"",
                "\"Version\": \"V2\", \"Community\": \"public\", \"Enabled\": false");
            Stopwatch timer = Stopwatch.StartNew();

            JToken[] rules = Poll(configuration);

            // Every enabled device here answers, so staying under 2.5 seconds shows no request
            // waited for the timeout.
            Assert.True(timer.ElapsedMilliseconds < 2500, "all good requests are answered before the timeout");
            Assert.Equal("TestLab", (string)rules[0]["Current"]);
            Assert.True((bool)rules[0]["InAlert"]);
            Assert.True(int.Parse((string)rules[1]["Current"]) >= 1);
            Assert.True(uint.Parse((string)rules[2]["Current"]) > 0);
            Assert.False((bool)rules[2]["InAlert"]);
            Assert.True(ulong.Parse((string)rules[3]["Current"]) > 0);
            Assert.True(uint.Parse((string)rules[4]["Current"]) > 0);
            Assert.All(rules.Skip(1), r => Assert.Null((string)r["Error"]));
            Assert.All(rules.Skip(5).Take(5), r => Assert.Equal("TestLab", (string)r["Current"]));
            // The disabled device gets no Current, even though the same agent and community give
            // the first device its values.
            Assert.Null((string)rules[10]["Current"]);
        }

        [Fact]
        public void NetworkResults_GivesNoValueForWrongCredentials()
        {
            // The first three devices have a wrong community, a wrong auth password and a wrong
            // privacy password. The fourth is correct and shares the poll, showing that failures
            // don't keep other devices from their values.
            string configuration = Configuration(
                "\"Version\": \"V2\", \"Community\": \"wrong\"",
                "\"Version\": \"V3\", \"V3User\": \"authuser\", \"V3Password\": \"wrongpass123\", \"Authentication\": \"SHA1\"",
                "\"Version\": \"V3\", \"V3User\": \"privuser\", \"V3Password\": \"authpass123\", \"V3EncryptionKey\": \"wrongpriv123\", \"Authentication\": \"SHA1\", \"Encryption\": \"AES128\"",
                "\"Version\": \"V3\", \"V3User\": \"authuser\", \"V3Password\": \"authpass123\", \"Authentication\": \"SHA1\"");

            JToken[] rules = Poll(configuration);

            Assert.All(rules.Take(3), r => Assert.Null((string)r["Current"]));
            // A failed request has no value and is never in alert.
            Assert.All(rules.Take(3), r => Assert.False((bool)r["InAlert"]));
            Assert.Equal("TestLab", (string)rules[3]["Current"]);
        }

        [Fact]
        public void NetworkResults_StopsWaitingWhenNothingAnswers()
        {
            // The only device is V2 at the silent address, so NetworkResults is called without
            // DiscoverV3.
            FSharpList<Api.ValidatedRequest> validated = Validated(Configuration("\"Version\": \"V2\", \"Community\": \"public\", \"IP\": \"127.0.0.9\""));
            Stopwatch timer = Stopwatch.StartNew();

            var results = FSharpAsync.RunSynchronously(Api.NetworkResults(validated), null, null);

            Assert.InRange(timer.ElapsedMilliseconds, 2500, 6000);
            // A null Item2 is F# None: no reply packet for that request.
            Assert.Null(results.Single().Item2);
        }
    }
}
