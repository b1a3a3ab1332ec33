/*
 * Reads the configuration JSON into a flat list of requests, sorts them into Good and Bad, and
 * gives field-by-field comparison, equality and hash helpers for the request records.
 * RequestDeserializer walks groups, devices and monitors, and BuildRequest makes one V2 or V3
 * request for each monitor. ValidateRequests maps Validate over the list and keeps its order and
 * length, so Bad requests still come through for the report. The record helpers each flatten a
 * value into a field array and walk it in one fixed order.
 */
using AlveNix.Cag.Common.NetworkMonitoring;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Snmp
{
    public static partial class Api
    {
        public abstract partial class ValidatedRequest
        {
            /// <summary>
            /// Wraps a request that passed validation; only these are sent.
            /// </summary>
            [Serializable]
            [SpecialName]
            public class Good : Api.ValidatedRequest
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly Api.Request item;

                [DebuggerNonUserCode]
                [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
                public Api.Request Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return this.item;
                    }
                }

                [DebuggerNonUserCode]
                internal Good(Api.Request item)
                {
                    this.item = item;
                }
            }

            /// <summary>
            /// A request that failed validation keeps its request, so its group, device and monitor
            /// can still be reported.
            /// </summary>
            [Serializable]
            [SpecialName]
            public class Bad : Api.ValidatedRequest
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly Api.Request item;

                [DebuggerNonUserCode]
                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                public Api.Request Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return this.item;
                    }
                }

                [DebuggerNonUserCode]
                internal Bad(Api.Request item)
                {
                    this.item = item;
                }
            }
        }

        /// <summary>
        /// Which requests the last validation step lets through: AllDevices passes every request,
        /// PlatformDevices only those whose device has a platform device uid.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public sealed class ApiCallFilter
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _tag;
            /// <summary>
            /// Each case is one shared instance, and Tag tells the cases apart.
            /// </summary>
            internal static readonly ApiCallFilter _unique_AllDevices = new ApiCallFilter(0);
            internal static readonly ApiCallFilter _unique_PlatformDevices = new ApiCallFilter(1);

            internal ApiCallFilter(int _tag)
            {
                this._tag = _tag;
            }

            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            public static ApiCallFilter AllDevices
            {
                get
                {
                    return _unique_AllDevices;
                }
            }

            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            public static ApiCallFilter PlatformDevices
            {
                get
                {
                    return _unique_PlatformDevices;
                }
            }

            /// <summary>
            /// 0 is AllDevices and 1 is PlatformDevices.
            /// </summary>
            public int Tag
            {
                get
                {
                    return this._tag;
                }
            }
        }

        /// <summary>
        /// Reads a configuration document. Each monitor of each device of each group becomes one
        /// request, in document order; a device with no monitors still gives one request, with
        /// monitor data None, so it shows in the report.
        /// </summary>
        [Serializable]
        internal class RequestDeserializer : FSharpFunc<string, FSharpList<Request>>
        {
            internal RequestDeserializer() { }
            public override FSharpList<Request> Invoke(string json)
            {
                // Groups or Devices missing from the JSON come through as null and are read as
                // empty lists below.
                SnmpDocumentStruct document = JsonConvert.DeserializeObject<SnmpDocumentStruct>(json);
                List<Request> requests = new List<Request>();
                // Example: a group with one two-monitor device and one device with no monitors
                // gives three requests, in that order.
                foreach (SnmpGroupStruct group in document.Groups ?? new List<SnmpGroupStruct>())
                {
                    foreach (SnmpDeviceStruct device in group.Devices ?? new List<SnmpDeviceStruct>())
                    {
                        if (device.Monitors == null || device.Monitors.Count == 0)
                        {
                            requests.Add(Api.BuildRequest(group, device, null));
                        }
                        else
                        {
                            foreach (SnmpMonitorStruct monitor in device.Monitors)
                            {
                                requests.Add(Api.BuildRequest(group, device, monitor));
                            }
                        }
                    }
                }
                return ListModule.OfSeq<Request>(requests);
            }
        }

        internal static Request BuildRequest(SnmpGroupStruct group, SnmpDeviceStruct device, SnmpMonitorStruct monitor)
        {
            // The id stays 0 until AssignID numbers the whole list.
            IdInfo idInfo = new IdInfo(0, group.Id, device.Id, group.Name, device.Description, device.Enabled, device.IP, device.Version, stringOption<string>(device.PlatformDeviceUid), monitor == null ? null : stringOption<string>(monitor.PlatformMonitorUid), monitor != null && monitor.SendsEmail, monitor != null && monitor.CreatesTicket);
            // Reads each monitor's Rule, so every monitor entry needs one. The rule counts as
            // enabled unless DontEvaluate is set.
            FSharpOption<MonitorData> monitorData = monitor == null ? null : FSharpOption<MonitorData>.Some(new MonitorData(monitor.OID, monitor.Name, monitor.Rule.AlertIf, monitor.Rule.Description, !monitor.Rule.DontEvaluate));
            if (device.Version == SnmpVersion.V3)
            {
                // V3 requests start with no engine data, which discovery fills in later; the
                // community is not carried.
                return Request.NewV3Request(new V3RequestData(idInfo, monitorData, stringOption<string>(device.Context), createV3SecurityData(device), null));
            }
            // Any version other than V3 is built as a V2 request, with the community and no
            // context.
            return Request.NewV2Request(new V2RequestData(idInfo, monitorData, stringOption<string>(device.Community)));
        }

        /// <summary>
        /// A Good request gives its monitor data; a Bad one gives None.
        /// </summary>
        [Serializable]
        internal class GoodRequestMonitorData : FSharpFunc<ValidatedRequest, FSharpOption<MonitorData>>
        {
            internal GoodRequestMonitorData() { }
            public override FSharpOption<MonitorData> Invoke(ValidatedRequest v)
            {
                if (v is ValidatedRequest.Good)
                {
                    return Api.GetRequestData(((ValidatedRequest.Good)v).item);
                }
                return null;
            }
        }

        [Serializable]
        internal class UsernameParser : FSharpFunc<string, FSharpOption<V3Username>>
        {
            internal UsernameParser() { }
            /// <summary>
            /// Wraps any string, null and empty included; this parser and the two below never give
            /// None.
            /// </summary>
            public override FSharpOption<V3Username> Invoke(string s)
            {
                return FSharpOption<V3Username>.Some(V3Username.NewV3Username(s));
            }
        }

        [Serializable]
        internal class PasswordParser : FSharpFunc<string, FSharpOption<V3Password>>
        {
            internal PasswordParser() { }
            public override FSharpOption<V3Password> Invoke(string s)
            {
                return FSharpOption<V3Password>.Some(V3Password.NewV3Password(s));
            }
        }

        [Serializable]
        internal class EncryptionKeyParser : FSharpFunc<string, FSharpOption<V3EncryptionKey>>
        {
            internal EncryptionKeyParser() { }
            public override FSharpOption<V3EncryptionKey> Invoke(string s)
            {
                return FSharpOption<V3EncryptionKey>.Some(V3EncryptionKey.NewV3EncryptionKey(s));
            }
        }

        /// <summary>
        /// The OID check, the seed of the chain that the IP check feeds.
        /// </summary>
        [Serializable]
        internal class ValidationSeed : FSharpFunc<Request, ValidatedRequest>
        {
            internal ValidationSeed() { }
            public override ValidatedRequest Invoke(Request r)
            {
                return Api.ValidateOID(r);
            }
        }

        public static ValidatedRequest ValidateEnabled(
              Request r
            )
        {
            // A disabled device's requests are Bad, so they are neither discovered nor sent, but
            // they are still listed.
            if (GetRequestIdentity(r).deviceEnabledValue)
            {
                return ValidatedRequest.NewGood(r);
            }
            return ValidatedRequest.NewBad(r);
        }

        public static ValidatedRequest ValidatePlatformDeviceUID(
              ApiCallFilter apiCallFilter
            , Request r
            )
        {
            // With AllDevices every request passes this check; with PlatformDevices a request
            // fails when its device has no platform uid.
            if (apiCallFilter.Tag == 1 && GetRequestIdentity(r).platformDeviceUidValue == null)
            {
                return ValidatedRequest.NewBad(r);
            }
            return ValidatedRequest.NewGood(r);
        }

        internal partial class ApiCallFilterHolder
        {
            public override ValidatedRequest Invoke(Request r)
            {
                // Validate builds a fresh validator for the filter each time a request is checked.
                return Api.Validate(this.apiCallFilter).Invoke(r);
            }
        }

        internal partial class RequestListMapper
        {
            public override FSharpList<ValidatedRequest> Invoke(FSharpList<Request> list)
            {
                // Map gives one validated request per request, keeping the list's length and
                // order.
                return ListModule.Map<Request, ValidatedRequest>(this.mapping, list);
            }
        }

        /// <summary>
        /// Validates every request of a list with Validate(apiCallFilter), keeping the order.
        /// </summary>
        public static FSharpFunc<FSharpList<Request>, FSharpList<ValidatedRequest>> ValidateRequests(
              ApiCallFilter apiCallFilter
            )
        {
            return new RequestListMapper(new ApiCallFilterHolder(apiCallFilter));
        }

        internal static object[] IdInfoFields(IdInfo x)
        {
            // This order must match the record's declaration order. Comparison, equality and hash
            // all walk this array, and the Equals helpers skip its first fields by position.
            return new object[] { x.idValue, x.groupIdValue, x.deviceIdValue, x.groupNameValue, x.deviceDescValue, x.deviceEnabledValue, x.ipValue, x.versionValue, x.platformDeviceUidValue, x.platformMonitorUidValue, x.sendsEmailValue, x.createsTicketValue };
        }

        internal static object[] MonitorDataFields(MonitorData x)
        {
            // The same rule applies to MonitorData's five fields.
            return new object[] { x.oidValue, x.oidDescriptionValue, x.ruleAlertValue, x.ruleDescValue, x.ruleEnabledValue };
        }

        internal static object[] V3SecurityDataFields(V3SecurityData x)
        {
            // Tag 0 is Username with one field, 1 is Authorization with three, 2 is Privacy with
            // five, and any other tag is Unknown with three.
            switch (x.Tag)
            {
                case 0:
                    return new object[] { ((V3SecurityData.Username)x).item };
                case 1:
                    V3SecurityData.Authorization a = (V3SecurityData.Authorization)x;
                    return new object[] { a.item1, a.item2, a.item3 };
                case 2:
                    V3SecurityData.Privacy p = (V3SecurityData.Privacy)x;
                    return new object[] { p.item1, p.item2, p.item3, p.item4, p.item5 };
                default:
                    V3SecurityData.Unknown u = (V3SecurityData.Unknown)x;
                    return new object[] { u.item1, u.item2, u.item3 };
            }
        }

        /// <summary>
        /// F# record order: fields from the given one on, in declaration order, stopping at the
        /// first difference.
        /// </summary>
        internal static int CompareFields(IComparer comp, object[] x, object[] y, int from)
        {
            // Expects y to have at least as many fields as x, which holds for two values of the
            // same record or case. Example: two IdInfo values with equal ids but group ids 3 and 5
            // return the comparer's result for 3 against 5 at index 1, and no later field is
            // looked at.
            for (int i = from; i < x.Length; i++)
            {
                int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<object>(comp, x[i], y[i]);
                if (c != 0)
                {
                    return c;
                }
            }
            return 0;
        }

        internal static bool EqualFields(IEqualityComparer comp, object[] x, object[] y, int from)
        {
            // Stops at the first unequal field; a range with no fields counts as equal.
            for (int i = from; i < x.Length; i++)
            {
                if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<object>(comp, x[i], y[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Mixes the fields in reverse order onto the seed, as the records in this file do.
        /// </summary>
        internal static int HashFields(IEqualityComparer comp, int seed, object[] x)
        {
            int num = seed;
            for (int i = x.Length - 1; i >= 0; i--)
            {
                // Each step adds the field's hash and the shifted running value to a fixed
                // constant. With seed 0 and one field of hash h, the result is that constant plus
                // h.
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<object>(comp, x[i]) + ((num << 6) + (num >> 2)));
            }
            return num;
        }

        internal static int CompareIdInfo(IdInfo x, IdInfo y, Unit unitVar)
        {
            // Uses the generic comparer, whatever the caller's context.
            return CompareFields(LanguagePrimitives.GenericComparer, IdInfoFields(x), IdInfoFields(y), 0);
        }

        internal static int CompareIdInfoUsing(IComparer comp, IdInfo x, IdInfo y, Unit unitVar)
        {
            return CompareFields(comp, IdInfoFields(x), IdInfoFields(y), 0);
        }

        internal static int HashIdInfo(IEqualityComparer comp, IdInfo x, Unit unitVar)
        {
            // The seed is 0, because IdInfo has a single shape and needs no case number mixed in.
            return HashFields(comp, 0, IdInfoFields(x));
        }

        /// <summary>
        /// The fields after id, group id and device id, which Equals(object, comp) has checked.
        /// </summary>
        internal static bool EqualIdInfoAfterDeviceId(IdInfo x, IdInfo y, IEqualityComparer comp, Unit unitVar)
        {
            return EqualFields(comp, IdInfoFields(x), IdInfoFields(y), 3);
        }

        /// <summary>
        /// The fields after id and group id, which Equals(IdInfo) has checked.
        /// </summary>
        internal static bool EqualIdInfoAfterGroupId(IdInfo x, IdInfo y, Unit unitVar)
        {
            return EqualFields(LanguagePrimitives.GenericEqualityERComparer, IdInfoFields(x), IdInfoFields(y), 2);
        }

        internal static int CompareMonitorData(MonitorData x, MonitorData y, Unit unitVar)
        {
            return CompareFields(LanguagePrimitives.GenericComparer, MonitorDataFields(x), MonitorDataFields(y), 0);
        }

        internal static int CompareMonitorDataStructural(MonitorData x, MonitorData y, Unit unitVar)
        {
            // Takes no comparer and gives the same order as CompareMonitorData.
            return CompareMonitorData(x, y, unitVar);
        }

        /// <summary>
        /// The callers have checked that both values are the same case.
        /// </summary>
        internal static int CompareV3SecurityData(V3SecurityData x, V3SecurityData y, Unit unitVar)
        {
            return CompareFields(LanguagePrimitives.GenericComparer, V3SecurityDataFields(x), V3SecurityDataFields(y), 0);
        }

        internal static int CompareV3SecurityDataUsing(IComparer comp, V3SecurityData x, V3SecurityData y, Unit unitVar)
        {
            return CompareFields(comp, V3SecurityDataFields(x), V3SecurityDataFields(y), 0);
        }

        /// <summary>
        /// The case number seeds the hash, so cases with equal fields still hash apart.
        /// </summary>
        internal static int HashV3SecurityData(IEqualityComparer comp, V3SecurityData x, Unit unitVar)
        {
            return HashFields(comp, x.Tag, V3SecurityDataFields(x));
        }

        internal static bool EqualV3SecurityData(V3SecurityData x, V3SecurityData y, Unit unitVar)
        {
            // Uses ER equality, the F# rule for Equals; EqualV3SecurityDataUsing below uses the
            // caller's comparer instead.
            return EqualFields(LanguagePrimitives.GenericEqualityERComparer, V3SecurityDataFields(x), V3SecurityDataFields(y), 0);
        }

        internal static bool EqualV3SecurityDataUsing(V3SecurityData x, V3SecurityData y, IEqualityComparer comp, Unit unitVar)
        {
            return EqualFields(comp, V3SecurityDataFields(x), V3SecurityDataFields(y), 0);
        }
    }
}
