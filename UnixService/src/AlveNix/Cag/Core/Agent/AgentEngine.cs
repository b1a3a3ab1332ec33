using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using SnmpSharpNet;
using Snmp;

namespace AlveNix.Cag.Core.Agent
{
    /// <summary>
    /// Runs the Snmp pipeline on snmp.json from the working directory at once and then every 60
    /// seconds, writing each report with Trace.WriteLine, until Stop is called.
    /// </summary>
    public class AgentEngine
    {
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private Task _loop;

        public void Start(bool wait)
        {
            _loop = Task.Run(() =>
            {
                do
                {
                    Poll();
                }
                while (!_stop.Token.WaitHandle.WaitOne(TimeSpan.FromSeconds(60)));
            });
            if (wait)
            {
                _loop.Wait();
            }
        }

        public void Stop()
        {
            _stop.Cancel();
        }

        /// <summary>
        /// One round. A missing or unreadable snmp.json is said in one trace line and read again
        /// next round.
        /// </summary>
        private static void Poll()
        {
            try
            {
                string json = File.ReadAllText("snmp.json");
                FSharpList<Api.Request> requests = Api.AssignID.Invoke(Api.Deserialize.Invoke(json));
                FSharpList<Api.ValidatedRequest> validated = Api.ValidateRequests(Api.ApiCallFilter.AllDevices).Invoke(requests);
                FSharpList<Api.ValidatedRequest> discovered = FSharpAsync.RunSynchronously(Api.DiscoverV3(validated), null, null);
                FSharpList<Tuple<Api.ValidatedRequest, FSharpOption<SnmpPacket>>> results = FSharpAsync.RunSynchronously(Api.NetworkResults(discovered), null, null);
                Trace.WriteLine(Api.serialize(Api.evaluateResults(results)));
            }
            catch (Exception e)
            {
                Trace.WriteLine("snmp.json could not be polled, trying again next round: " + e.Message);
            }
        }
    }
}
