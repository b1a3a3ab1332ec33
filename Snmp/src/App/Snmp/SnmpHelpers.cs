/*
 * Holds F# function values for a request pipeline: a parser from a string to a list of requests, a
 * filter from a validated request to optional monitor data, and a list-to-list request transform,
 * all built once in the static constructor before first use.
 */
namespace App.Snmp
{
    internal static class SnmpHelpers
    {
        internal static readonly Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Collections.FSharpList<global::Snmp.Api.Request>> ParseRequests;
        internal static readonly Microsoft.FSharp.Core.FSharpFunc<global::Snmp.Api.ValidatedRequest, Microsoft.FSharp.Core.FSharpOption<global::Snmp.Api.MonitorData>> MonitorDataFilter;
        internal static readonly Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<global::Snmp.Api.Request>, Microsoft.FSharp.Collections.FSharpList<global::Snmp.Api.Request>> RequestTransform;
        /// <summary>
        /// Not assigned here, so it starts at zero.
        /// </summary>
        internal static int RequestCount;

        static SnmpHelpers()
        {
            ParseRequests = new global::Snmp.Api.RequestDeserializer();
            MonitorDataFilter = new global::Snmp.Api.GoodRequestMonitorData();
            // Curried function taking an int, then a request, and returning a request; the mapper
            // receives it as its only argument.
            Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<global::Snmp.Api.Request, global::Snmp.Api.Request>> incrementer = new global::Snmp.Api.RequestIdIncrementer();
            RequestTransform = new global::Snmp.Api.IndexedRequestMapper(incrementer);
        }
    }
}
