/*
 * Builds the report's group entries from result rows; each row is a validated request with its
 * optional reply and optional evaluation. Rows are keyed by group id through GroupIdSelector, and
 * DeviceGrouper then splits each group's rows by device. GroupStructBuilder turns one such nest
 * into a group entry, adding one monitor entry per row that has monitor data. The List<T> values
 * in the output are made through ListConverter, a type function that ConvertList specializes for
 * each element type.
 */
using AlveNix.Cag.Common.NetworkMonitoring;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using SnmpSharpNet;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Snmp
{
    public static partial class Api
    {
        /// <summary>
        /// A monitor entry for a row with monitor data; a row without any (a device with no
        /// monitors) adds none.
        /// </summary>
        internal static FSharpOption<SnmpMonitorStruct> createMonitorStruct(FSharpOption<MonitorData> req, FSharpOption<SnmpPacket> pack, FSharpOption<Evaluation.EvaluationResult> eval)
        {
            if (req == null)
            {
                return null;
            }
            return BuildMonitorStruct(req, pack, eval, null);
        }

        /// <summary>
        /// Generic seq-to-List conversion; Specialize&lt;T&gt; gives the function for one element
        /// type.
        /// </summary>
        [Serializable]
        internal class ListConverter : FSharpTypeFunc
        {
            internal ListConverter() { }
            public override object Specialize<T>()
            {
                // Each call builds a new List that holds every element of the sequence, in order.
                return FSharpFunc<IEnumerable<T>, List<T>>.FromConverter(source => new List<T>(source));
            }
        }

        internal static List<T> ConvertList<T>(FSharpTypeFunc listConverter, IEnumerable<T> source)
        {
            // Specialize returns an object, so the cast picks out the function for T.
            return ((FSharpFunc<IEnumerable<T>, List<T>>)listConverter.Specialize<T>()).Invoke(source);
        }

        [Serializable]
        internal class GroupIdSelector : FSharpFunc<Tuple<ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>>, int>
        {
            internal GroupIdSelector() { }
            public override int Invoke(Tuple<ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>> row)
            {
                // This is the key GroupBy uses to split the rows into groups.
                return row.Item1.GetRequestIdentity().groupIdValue;
            }
        }

        [Serializable]
        internal class DeviceIdSelector : FSharpFunc<Tuple<ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>>, int>
        {
            internal DeviceIdSelector() { }
            public override int Invoke(Tuple<ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>> row)
            {
                return row.Item1.GetRequestIdentity().deviceIdValue;
            }
        }

        /// <summary>
        /// Groups the rows of one group by device, in order of first appearance.
        /// </summary>
        [Serializable]
        internal class DeviceGrouper : FSharpFunc<Tuple<int, IEnumerable<Tuple<ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>>>>, Tuple<int, IEnumerable<Tuple<int, IEnumerable<Tuple<ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>>>>>>>
        {
            internal DeviceGrouper() { }
            public override Tuple<int, IEnumerable<Tuple<int, IEnumerable<Tuple<ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>>>>>> Invoke(Tuple<int, IEnumerable<Tuple<ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>>>> group)
            {
                // GroupBy keys on the device id, and the group id stays as the outer key.
                return Tuple.Create(group.Item1, SeqModule.GroupBy(new DeviceIdSelector(), group.Item2));
            }
        }

        /// <summary>
        /// Builds one group entry. Group and device fields come from each one's first row; every
        /// row adds its monitor, and a V3 row writes its settings onto the device through
        /// ConfigureDevice.
        /// </summary>
        [Serializable]
        internal class GroupStructBuilder : FSharpFunc<Tuple<int, IEnumerable<Tuple<int, IEnumerable<Tuple<ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>>>>>>, SnmpGroupStruct>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpTypeFunc listConverter;
            internal GroupStructBuilder(FSharpTypeFunc listConverter)
            {
                this.listConverter = listConverter;
            }
            public override SnmpGroupStruct Invoke(Tuple<int, IEnumerable<Tuple<int, IEnumerable<Tuple<ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>>>>>> group)
            {
                SnmpGroupStruct result = new SnmpGroupStruct();
                result.Id = group.Item1;
                List<SnmpDeviceStruct> devices = new List<SnmpDeviceStruct>();
                foreach (Tuple<int, IEnumerable<Tuple<ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>>>> rows in group.Item2)
                {
                    // GroupBy never yields an empty group, so Head always has a row to read. The
                    // device fields come from this first row's identity.
                    IdInfo id = SeqModule.Head(rows.Item2).Item1.GetRequestIdentity();
                    // This runs once per device. All of these rows share the group id, and the
                    // first row of the last device decides the name.
                    result.Name = id.groupNameValue;
                    SnmpDeviceStruct device = new SnmpDeviceStruct();
                    device.Id = id.deviceIdValue;
                    device.Description = id.deviceDescValue;
                    device.Enabled = id.deviceEnabledValue;
                    device.IP = id.ipValue;
                    device.Version = id.versionValue;
                    // A missing platform device uid is written to the report as null.
                    device.PlatformDeviceUid = id.platformDeviceUidValue == null ? null : id.platformDeviceUidValue.Value;
                    List<SnmpMonitorStruct> monitors = new List<SnmpMonitorStruct>();
                    foreach (Tuple<ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>> row in rows.Item2)
                    {
                        Request r = GetRequest(row.Item1);
                        FSharpOption<SnmpMonitorStruct> monitor;
                        if (r is Request.V3Request)
                        {
                            // For V3 rows, ConfigureDevice both writes the device settings and
                            // returns the monitor entry.
                            monitor = ConfigureDevice(device, row, r, null);
                        }
                        else
                        {
                            FSharpOption<string> community = ((Request.V2Request)r).item.communityValue;
                            // Each V2 row writes its community, so the device's last row decides
                            // the value; a missing community becomes null.
                            device.Community = community == null ? null : community.Value;
                            monitor = createMonitorStruct(GetRequestData(r), row.Item2, row.Item3);
                        }
                        // Rows with no monitor data add nothing to the list.
                        if (monitor != null)
                        {
                            monitors.Add(monitor.Value);
                        }
                    }
                    device.Monitors = ConvertList<SnmpMonitorStruct>(this.listConverter, monitors);
                    devices.Add(device);
                }
                result.Devices = ConvertList<SnmpDeviceStruct>(this.listConverter, devices);
                return result;
            }
        }
    }
}
