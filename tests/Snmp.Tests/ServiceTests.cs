/*
 * These tests start the built service as a separate process in an empty temporary folder, with or
 * without the sample snmp.json. They read its standard output line by line until a test's
 * condition holds or 30 seconds pass, then stop it with SIGTERM and require exit code 0 and the
 * stop message. One test parses the JSON report the service prints, and the other checks the
 * message shown when snmp.json is absent.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Snmp.Tests
{
    /// <summary>
    /// The "snmpd" collection shares the Snmpd fixture, so the agent is running for these tests,
    /// and xUnit does not run them in parallel with the collection's other classes.
    /// </summary>
    [Collection("snmpd")]
    public class ServiceTests
    {
        /// <summary>
        /// Runs the built service in a new folder, holding the sample snmp.json when asked, until
        /// waitFor sees its output; then sends SIGTERM and returns the whole output.
        /// </summary>
        private static string RunUntil(bool withConfiguration, Func<string[], bool> waitFor)
        {
            string folder = Directory.CreateTempSubdirectory("service").FullName;
            if (withConfiguration)
            {
                File.Copy(Path.Combine(AppContext.BaseDirectory, "snmp.json"), Path.Combine(folder, "snmp.json"));
            }
            ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "UnixService.dll"))
            {
                WorkingDirectory = folder,
                RedirectStandardOutput = true,
            };
            // The output handler runs on another thread while the loop reads snapshots, hence a
            // concurrent queue.
            ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            using (Process service = Process.Start(start))
            {
                // Null Data marks the end of the stream, so it is not stored.
                service.OutputDataReceived += (sender, e) => { if (e.Data != null) lines.Enqueue(e.Data); };
                service.BeginOutputReadLine();
                Stopwatch timer = Stopwatch.StartNew();
                // Running out of time does not fail by itself; the assertions that follow do.
                while (!waitFor(lines.ToArray()) && timer.Elapsed < TimeSpan.FromSeconds(30))
                {
                    Thread.Sleep(100);
                }
                Assert.False(service.HasExited, "the service keeps running");
                // The external kill sends SIGTERM, which lets the service shut down; Process.Kill
                // would end it without that.
                Process.Start("kill", "-TERM " + service.Id).WaitForExit();
                Assert.True(service.WaitForExit(10000), "the service exits after SIGTERM");
                // WaitForExit without a timeout also waits for the redirected output to finish, so
                // the final lines are in the queue.
                service.WaitForExit();
                Assert.Equal(0, service.ExitCode);
            }
            Directory.Delete(folder, true);
            // Joining with "\n" lets the checks match sequences that span several lines.
            string output = string.Join("\n", lines);
            Assert.Contains("Caught signal SIGTERM\nStopping...", output);
            return output;
        }

        [Fact]
        public void Service_PrintsTheReportUntilSigterm()
        {
            string output = RunUntil(true, lines => lines.Contains("}"));

            Assert.StartsWith("Starting...\nCtrl-C to quit\n{", output);
            // The report runs from the first '{' through the first line that starts with '}';
            // IndexOf("\n}") + 2 includes that brace.
            JObject report = JObject.Parse(output.Substring(output.IndexOf('{'), output.IndexOf("\n}") + 2 - output.IndexOf('{')));
            JToken[] rules = report["Groups"][0]["Devices"].SelectMany(d => d["Monitors"]).Select(m => m["Rule"]).ToArray();
            // Only the rules with a quoted value in AlertIf compare strings, and both report
            // TestLab as current.
            Assert.Equal(new[] { "TestLab", "TestLab" }, rules.Where(r => ((string)r["AlertIf"]).Contains('"')).Select(r => (string)r["Current"]));
            Assert.Equal(new bool[] { true, false, true, true, true }, rules.Select(r => (bool)r["InAlert"]));
        }

        [Fact]
        public void Service_SaysWhenSnmpJsonIsMissingAndKeepsRunning()
        {
            string output = RunUntil(false, lines => lines.Any(l => l.Contains("snmp.json")));

            Assert.Contains("snmp.json could not be polled, trying again next round", output);
        }
    }
}
