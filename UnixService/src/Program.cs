using System;
using System.Diagnostics;
using System.Threading;
using AlveNix.Cag.Core.Agent;
using Mono.Unix;
using Mono.Unix.Native;

namespace UnixService
{
    class Program
    {
        private static readonly AgentEngine _agent = new AgentEngine();
        private static void Main(string[] args)
        {
            // Handle these signals
            var signals = new[] {
        new UnixSignal(Signum.SIGINT),  // ^C
        new UnixSignal(Signum.SIGTERM), // kill or docker stop
      };

            // Start a thread to process the signals
            var thread = new Thread(() =>
            {
                // The loop keeps listening after a shutdown, so a repeated signal calls shutdown
                // again.
                while (true)
                {
                    // Blocks with no timeout until SIGINT or SIGTERM arrives; the returned index
                    // selects the signal from the array, so its order matters.
                    var index = UnixSignal.WaitAny(signals, -1);
                    var signal = signals[index].Signum;
                    Console.WriteLine("Caught signal {0}", signal);
                    shutdown();
                }
            });
            // A background thread, so it does not keep the process alive after Main returns.
            thread.IsBackground = true;
            thread.Start();

            Console.WriteLine("Starting...");
            // Clearing the listeners before adding the console one keeps trace output from going
            // anywhere but the console.
            Trace.Listeners.Clear();
            Trace.Listeners.Add(new ConsoleTraceListener());
            Console.WriteLine("Ctrl-C to quit");
            // Ctrl-C may reach both this handler and the signal thread, so shutdown can run twice.
            Console.CancelKeyPress += (sender, e) => shutdown();
            _agent.Start(true);
        }

        private static void shutdown()
        {
            Console.WriteLine("Stopping...");
            _agent.Stop();
        }
    }
}
