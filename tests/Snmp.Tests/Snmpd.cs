/*
 * A fixture that starts snmpd in the foreground with tests/snmpd.conf, keeps its persistent state
 * and pid file in a temporary folder, and waits up to 15 seconds for the version banner before any
 * test runs. Dispose kills the agent and deletes the folder. The "snmpd" collection ties the
 * fixture to the classes that need it, so one agent serves them all.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Snmp.Tests
{
    /// <summary>
    /// Runs Debian's snmpd on 127.0.0.2 with tests/snmpd.conf for the tests that talk to an agent.
    /// </summary>
    public sealed class Snmpd : IDisposable
    {
        private readonly Process _process;
        private readonly string _folder = Directory.CreateTempSubdirectory("snmpd").FullName;

        /// <summary>
        /// Walks up from the test binaries' folder until it finds tests/snmpd.conf.
        /// </summary>
        public static string TestsFolder
        {
            get
            {
                DirectoryInfo folder = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(folder.FullName, "tests", "snmpd.conf")))
                {
                    folder = folder.Parent;
                }
                return Path.Combine(folder.FullName, "tests");
            }
        }

        public Snmpd()
        {
            // -f keeps snmpd in the foreground, -Lo logs to stdout, -C skips the default
            // configuration files, -c names the one to use, and -p sets the pid file.
            ProcessStartInfo start = new ProcessStartInfo("snmpd", $"-f -Lo -C -c {Path.Combine(TestsFolder, "snmpd.conf")} -p {Path.Combine(_folder, "pid")}")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["SNMP_PERSISTENT_DIR"] = _folder;
            // An empty MIBS loads no MIB modules.
            start.Environment["MIBS"] = "";
            _process = Process.Start(start);
            ManualResetEventSlim ready = new ManualResetEventSlim();
            // The banner can arrive on either stream, so both streams are watched.
            DataReceivedEventHandler watch = (sender, e) => { if (e.Data != null && e.Data.StartsWith("NET-SNMP version")) ready.Set(); };
            _process.OutputDataReceived += watch;
            _process.ErrorDataReceived += watch;
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            Assert.True(ready.Wait(TimeSpan.FromSeconds(15)), "snmpd did not start");
        }

        public void Dispose()
        {
            _process.Kill();
            _process.WaitForExit();
            Directory.Delete(_folder, true);
        }
    }

    [CollectionDefinition("snmpd")]
    public class SnmpdCollection : ICollectionFixture<Snmpd>
    {
    }
}
