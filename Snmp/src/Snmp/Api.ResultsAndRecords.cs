/*
 * Turns SNMP poll results into rule evaluations and a JSON document. evaluateResults maps each
 * pair of request and optional response packet through ResultEvaluator. EvaluateValue handles one
 * response: it converts the first variable binding to a number or string and tests it against the
 * parsed alert condition, giving an OK or error result. ConfigureDevice copies SNMPv3 credentials
 * onto a device struct, and BuildMonitorStruct fills a monitor struct with rule settings, the
 * current value and the outcome. serialize groups the evaluated triples by one integer key and
 * then by a second, and writes them as indented JSON; IdInfo and MonitorData are immutable records
 * with structural equality and ordering.
 */
namespace Snmp
{
  using Microsoft.FSharp.Core;
  using Microsoft.FSharp.Collections;
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Diagnostics;
  using AlveNix.Cag.Common.NetworkMonitoring;
  using Newtonsoft.Json;
  using SnmpSharpNet;
  
  public static partial class Api
  {
    /// <summary>
    /// Evaluates one response. The two items of i pass through unchanged as the first two tuple
    /// items, and a Some evaluation result is added as the third. An unparsable condition or an
    /// unsupported value type is reported inside the result, not thrown.
    /// </summary>
    internal static Tuple<Api.ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>> EvaluateValue(Tuple<Api.ValidatedRequest, FSharpOption<SnmpPacket>> i, Api.Request r, SnmpPacket p, Unit unitVar)
    {
      // Only the first variable binding of the response is evaluated; any further bindings in the
      // same packet are ignored. A response with no binding gives null, which ends as an error result.
      AsnType value = p.Pdu.VbCount > 0 ? p.Pdu.VbList[0].Value : null;
      // The Rule pairs the alert condition text with its description, so both error and OK results
      // carry it.
      Rule rule = new Rule(GetGoodRequestData(r).ruleAlertValue, GetGoodRequestData(r).ruleDescValue);
      // Parsing happens before the value type is checked, so a bad condition is reported as Parse
      // Error even when the value type is also unsupported. A None from Evaluation.parse shows up
      // here as null.
      FSharpOption<Tuple<Op, SnmpValue>> parsed = Evaluation.parse(rule.alertValue);
      if (parsed == null)
      {
        return new Tuple<Api.ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>>(i.Item1, i.Item2, FSharpOption<Evaluation.EvaluationResult>.Some(Evaluation.EvaluationResult.NewEvaluatedError(rule, "Parse Error")));
      }
      Tuple<Op, SnmpValue> condition = parsed.Value;
      // Integer32, UInteger32 and Counter64 are all compared as floats. That way one condition
      // applies whichever of these integer types the agent returned, and an OctetString is
      // compared as its text.
      SnmpValue actual;
      if (value is Integer32)
      {
        actual = SnmpValue.NewFloat(((Integer32)value).Value);
      }
      else if (value is UInteger32)
      {
        actual = SnmpValue.NewFloat(((UInteger32)value).Value);
      }
      else if (value is Counter64)
      {
        actual = SnmpValue.NewFloat(((Counter64)value).Value);
      }
      else if (value is OctetString)
      {
        actual = SnmpValue.NewString(((OctetString)value).ToString());
      }
      else
      {
        // Any type not matched above ends here, with safeToType supplying the type text for the
        // message.
        string message = "Unknown type - " + safeToType<AsnType>(value);
        return new Tuple<Api.ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>>(i.Item1, i.Item2, FSharpOption<Evaluation.EvaluationResult>.Some(Evaluation.EvaluationResult.NewEvaluatedError(rule, message)));
      }
      // Evaluation.test applies the parsed operator to the expected value and the actual one. Its
      // boolean is what BuildMonitorStruct later copies into InAlert.
      bool inAlert = Evaluation.test(condition.Item1, condition.Item2, actual);
      return new Tuple<Api.ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>>(i.Item1, i.Item2, FSharpOption<Evaluation.EvaluationResult>.Some(Evaluation.EvaluationResult.NewEvaluatedOK(rule, inAlert)));
    }
    
    /// <summary>
    /// Maps every pair through ResultEvaluator, keeping list order and length, so there is one
    /// output triple per input pair. An empty list gives an empty list.
    /// </summary>
    public static FSharpList<Tuple<Api.ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>>> evaluateResults(FSharpList<Tuple<Api.ValidatedRequest, FSharpOption<SnmpPacket>>> results)
    {
      FSharpFunc<Tuple<Api.ValidatedRequest, FSharpOption<SnmpPacket>>, Tuple<Api.ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>>> evaluator = new Api.ResultEvaluator();
      return ListModule.Map(evaluator, results);
    }
    
    /// <summary>
    /// Assembles the output struct for one monitored OID. req must be Some, because its Value is
    /// read without a check. A missing packet or evaluation leaves Current, Error and InAlert at
    /// their defaults.
    /// </summary>
    internal static FSharpOption<SnmpMonitorStruct> BuildMonitorStruct(FSharpOption<Api.MonitorData> req, FSharpOption<SnmpPacket> pack, FSharpOption<Evaluation.EvaluationResult> eval, Unit unitVar)
    {
      Api.MonitorData monitor = req.Value;
      SnmpMonitorStruct result = new SnmpMonitorStruct();
      result.Name = monitor.oidDescriptionValue;
      result.OID = monitor.oidValue;
      SnmpRuleStruct rule = new SnmpRuleStruct();
      result.Rule = rule;
      rule.Description = monitor.ruleDescValue;
      rule.AlertIf = monitor.ruleAlertValue;
      // DontEvaluate is the inverse of the rule's enabled flag.
      rule.DontEvaluate = !monitor.ruleEnabledValue;
      if (pack != null)
      {
        SnmpPacket packet = pack.Value;
        // Current is the text of the first binding only, the same binding EvaluateValue tests; a
        // packet with no Pdu or no bindings leaves it unset.
        if (packet.Pdu != null && packet.Pdu.VbCount > 0)
        {
          rule.Current = packet.Pdu.VbList[0].Value.ToString();
        }
      }
      if (eval != null)
      {
        Evaluation.EvaluationResult evaluation = eval.Value;
        // An error result fills Error, and otherwise the result is read as EvaluatedOK and fills
        // InAlert, so only one of the two is set.
        Evaluation.EvaluationResult.EvaluatedError error = evaluation as Evaluation.EvaluationResult.EvaluatedError;
        if (error != null)
        {
          rule.Error = error.item2;
        }
        else
        {
          rule.InAlert = ((Evaluation.EvaluationResult.EvaluatedOK)evaluation).item2;
        }
      }
      return FSharpOption<SnmpMonitorStruct>.Some(result);
    }
    
    /// <summary>
    /// Copies SNMPv3 settings from matchValue onto device, which is changed in place. It then
    /// returns the monitor struct for the request's monitor data, using the packet and evaluation
    /// from i. matchValue must be a V3Request, or the cast fails.
    /// </summary>
    internal static FSharpOption<SnmpMonitorStruct> ConfigureDevice(SnmpDeviceStruct device, Tuple<Api.ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>> i, Api.Request matchValue, Unit unitVar)
    {
      Api.V3RequestData data = ((Api.Request.V3Request)matchValue).item;
      // Context is set only when the request has one; otherwise device keeps its existing value.
      if (data.contextValue != null)
      {
        device.Context = data.contextValue.Value;
      }
      Api.V3SecurityData security = data.securityValue;
      // Each security case sets its own set of fields: Authorization sets user, password and
      // authentication protocol, and Privacy adds the encryption key and encryption protocol.
      if (security is Api.V3SecurityData.Authorization)
      {
        Api.V3SecurityData.Authorization authorization = (Api.V3SecurityData.Authorization)security;
        device.V3User = authorization.item1.item;
        device.V3Password = authorization.item2.item;
        device.Authentication = authorization.item3;
      }
      else if (security is Api.V3SecurityData.Privacy)
      {
        Api.V3SecurityData.Privacy privacy = (Api.V3SecurityData.Privacy)security;
        device.V3User = privacy.item1.item;
        device.V3Password = privacy.item2.item;
        device.Authentication = privacy.item3;
        device.V3EncryptionKey = privacy.item4.item;
        device.Encryption = privacy.item5;
      }
      else if (security is Api.V3SecurityData.Unknown)
      {
        // Unknown copies only whichever of user, password and key are present, and sets no
        // protocol.
        Api.V3SecurityData.Unknown unknown = (Api.V3SecurityData.Unknown)security;
        if (unknown.item1 != null)
        {
          device.V3User = unknown.item1.Value.item;
        }
        if (unknown.item2 != null)
        {
          device.V3Password = unknown.item2.Value.item;
        }
        if (unknown.item3 != null)
        {
          device.V3EncryptionKey = unknown.item3.Value.item;
        }
      }
      else
      {
        // The remaining case, Username, sets the user only.
        device.V3User = ((Api.V3SecurityData.Username)security).item.item;
      }
      return createMonitorStruct(data.monitorDataValue, i.Item2, i.Item3);
    }
    
    /// <summary>
    /// Builds the JSON output in three passes over the evaluated triples. GroupBy splits them by
    /// the key GroupIdSelector extracts, and DeviceGrouper regroups each group's items under a
    /// second integer key. GroupStructBuilder then turns each nested grouping into an
    /// SnmpGroupStruct, using listConverter for its lists.
    /// </summary>
    public static string serialize(FSharpList<Tuple<Api.ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>>> data)
    {
      FSharpTypeFunc listConverter = new Api.ListConverter();
      FSharpFunc<Tuple<Api.ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>>, int> groupIdSelector = new Api.GroupIdSelector();
      FSharpFunc<Tuple<int, IEnumerable<Tuple<Api.ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>>>>, Tuple<int, IEnumerable<Tuple<int, IEnumerable<Tuple<Api.ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>>>>>>> deviceGrouper = new Api.DeviceGrouper();
      FSharpFunc<Tuple<int, IEnumerable<Tuple<int, IEnumerable<Tuple<Api.ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>>>>>>, SnmpGroupStruct> groupBuilder = new Api.GroupStructBuilder(listConverter);
      // The SeqModule functions are lazy, so nothing is grouped until ToList below enumerates the
      // sequence.
      IEnumerable<SnmpGroupStruct> groups = SeqModule.Map(groupBuilder, SeqModule.Map(deviceGrouper, SeqModule.GroupBy(groupIdSelector, data)));
      SnmpDocumentStruct document = new SnmpDocumentStruct();
      document.Groups = new List<SnmpGroupStruct>(SeqModule.ToList(groups));
      // The document carries a fixed format version of 1 alongside the groups, and Newtonsoft.Json
      // writes it indented.
      document.Version = "1";
      return JsonConvert.SerializeObject(document, Formatting.Indented);
    }
    
    /// <summary>
    /// Immutable record of the identifiers and settings for one request: its id, group and device
    /// ids, names, address, SNMP version, optional platform uids and notification flags. Equality
    /// and ordering go by field values rather than by reference.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class IdInfo : IEquatable<Api.IdInfo>, IComparable<Api.IdInfo>, IComparable, IStructuralEquatable, IStructuralComparable
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int idValue;
      
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int groupIdValue;
      
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int deviceIdValue;
      
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string groupNameValue;
      
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string deviceDescValue;
      
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool deviceEnabledValue;
      
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string ipValue;
      
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal AlveNix.Cag.Common.NetworkMonitoring.SnmpVersion versionValue;
      
      /// <summary>
      /// None when no platform device uid is attached.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpOption<string> platformDeviceUidValue;
      
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpOption<string> platformMonitorUidValue;
      
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool sendsEmailValue;
      
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool createsTicketValue;
      
      /// <summary>
      /// The CompilationMapping indices 0 to 11 give the field order, which matches the
      /// constructor's parameter order.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public int id
      {
        get
        {
          return this.idValue;
        }
      }
      
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public int groupId
      {
        get
        {
          return this.groupIdValue;
        }
      }
      
      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public int deviceId
      {
        get
        {
          return this.deviceIdValue;
        }
      }
      
      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public string groupName
      {
        get
        {
          return this.groupNameValue;
        }
      }
      
      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public string deviceDesc
      {
        get
        {
          return this.deviceDescValue;
        }
      }
      
      [CompilationMapping(SourceConstructFlags.Field, 5)]
      public bool deviceEnabled
      {
        get
        {
          return this.deviceEnabledValue;
        }
      }
      
      [CompilationMapping(SourceConstructFlags.Field, 6)]
      public string ip
      {
        get
        {
          return this.ipValue;
        }
      }
      
      [CompilationMapping(SourceConstructFlags.Field, 7)]
      public AlveNix.Cag.Common.NetworkMonitoring.SnmpVersion version
      {
        get
        {
          return this.versionValue;
        }
      }
      
      [CompilationMapping(SourceConstructFlags.Field, 8)]
      public FSharpOption<string> platformDeviceUid
      {
        get
        {
          return this.platformDeviceUidValue;
        }
      }
      
      [CompilationMapping(SourceConstructFlags.Field, 9)]
      public FSharpOption<string> platformMonitorUid
      {
        get
        {
          return this.platformMonitorUidValue;
        }
      }
      
      [CompilationMapping(SourceConstructFlags.Field, 10)]
      public bool sendsEmail
      {
        get
        {
          return this.sendsEmailValue;
        }
      }
      
      [CompilationMapping(SourceConstructFlags.Field, 11)]
      public bool createsTicket
      {
        get
        {
          return this.createsTicketValue;
        }
      }
      
      public IdInfo(int id, int groupId, int deviceId, string groupName, string deviceDesc, bool deviceEnabled, string ip, AlveNix.Cag.Common.NetworkMonitoring.SnmpVersion version, FSharpOption<string> platformDeviceUid, FSharpOption<string> platformMonitorUid, bool sendsEmail, bool createsTicket)
      {
        this.idValue = id;
        this.groupIdValue = groupId;
        this.deviceIdValue = deviceId;
        this.groupNameValue = groupName;
        this.deviceDescValue = deviceDesc;
        this.deviceEnabledValue = deviceEnabled;
        this.ipValue = ip;
        this.versionValue = version;
        this.platformDeviceUidValue = platformDeviceUid;
        this.platformMonitorUidValue = platformMonitorUid;
        this.sendsEmailValue = sendsEmail;
        this.createsTicketValue = createsTicket;
      }
      
      /// <summary>
      /// Null sorts before any instance, so a non-null record compared with null gives 1. Two
      /// non-null records are ordered by CompareIdInfo.
      /// </summary>
      public int CompareTo(Api.IdInfo obj)
      {
        if (this == null)
        {
          if (obj != null)
          {
            return -1;
          }
          else
          {
            return 0;
          }
        }
        else
        {
          if (obj != null)
          {
            return Api.CompareIdInfo(this, obj, null);
          }
          else
          {
            return 1;
          }
        }
      }
      
      /// <summary>
      /// Because of the cast, a non-IdInfo argument throws InvalidCastException, while null takes
      /// the null branch and yields 1.
      /// </summary>
      public int CompareTo(object obj)
      {
        return CompareTo((Api.IdInfo)obj);
      }
      
      /// <summary>
      /// Same null ordering as the typed CompareTo, but fields are compared through
      /// CompareIdInfoUsing with the supplied comparer.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        Api.IdInfo objTyped = (Api.IdInfo)obj;
        if (this == null)
        {
          if (objTyped != null)
          {
            return -1;
          }
          else
          {
            return 0;
          }
        }
        else
        {
          if (objTyped != null)
          {
            return Api.CompareIdInfoUsing(comp, this, objTyped, null);
          }
          else
          {
            return 1;
          }
        }
      }
      
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this == null)
        {
          return 0;
        }
        else
        {
          return Api.HashIdInfo(comp, this, null);
        }
      }
      
      /// <summary>
      /// Uses the F# generic equality comparer, the same route IStructuralEquatable callers take
      /// when they pass that comparer.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
      
      /// <summary>
      /// Checks the three integer ids first, so records differing in id, groupId or deviceId are
      /// rejected before the string and option fields are touched. EqualIdInfoAfterDeviceId
      /// compares the rest using comp, and a null or non-IdInfo argument gives false.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        if (this == null)
        {
          return obj == null;
        }
        else
        {
          Api.IdInfo objTyped = obj as Api.IdInfo;
          if (objTyped != null)
          {
            if (this.idValue == objTyped.idValue)
            {
              if (this.groupIdValue == objTyped.groupIdValue)
              {
                if (this.deviceIdValue == objTyped.deviceIdValue)
                {
                  return Api.EqualIdInfoAfterDeviceId(this, objTyped, comp, null);
                }
                else
                {
                  return false;
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
      }
      
      /// <summary>
      /// Typed equality checks id and groupId inline and leaves the remaining fields, from deviceId
      /// on, to EqualIdInfoAfterGroupId.
      /// </summary>
      public bool Equals(Api.IdInfo obj)
      {
        if (this == null)
        {
          return obj == null;
        }
        else
        {
          if (obj != null)
          {
            if (this.idValue == obj.idValue)
            {
              if (this.groupIdValue == obj.groupIdValue)
              {
                return Api.EqualIdInfoAfterGroupId(this, obj, null);
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
      }
      
      /// <summary>
      /// Any argument that is null or not an IdInfo counts as unequal; all others go to the typed
      /// Equals.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        Api.IdInfo objTyped = obj as Api.IdInfo;
        if (object.ReferenceEquals(null, objTyped))
        {
          return false;
        }
        else
        {
          return this.Equals(objTyped);
        }
      }
    }
    
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed partial class MonitorData : IEquatable<Api.MonitorData>, IComparable<Api.MonitorData>, IComparable, IStructuralEquatable, IStructuralComparable
    {
      /// <summary>
      /// The OID text for this monitor. BuildMonitorStruct copies it to the struct's OID, with
      /// oidDescription becoming Name.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string oidValue;
      
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string oidDescriptionValue;
      
      /// <summary>
      /// Alert condition text, which BuildMonitorStruct copies to AlertIf as given, without
      /// parsing.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string ruleAlertValue;
      
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string ruleDescValue;
      
      /// <summary>
      /// When false, BuildMonitorStruct marks the rule DontEvaluate.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool ruleEnabledValue;
      
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string oid
      {
        get
        {
          return this.oidValue;
        }
      }
      
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public string oidDescription
      {
        get
        {
          return this.oidDescriptionValue;
        }
      }
      
      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public string ruleAlert
      {
        get
        {
          return this.ruleAlertValue;
        }
      }
      
      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public string ruleDesc
      {
        get
        {
          return this.ruleDescValue;
        }
      }
      
      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public bool ruleEnabled
      {
        get
        {
          return this.ruleEnabledValue;
        }
      }
      
      /// <summary>
      /// Fields are stored as given.
      /// </summary>
      public MonitorData(string oid, string oidDescription, string ruleAlert, string ruleDesc, bool ruleEnabled)
      {
        this.oidValue = oid;
        this.oidDescriptionValue = oidDescription;
        this.ruleAlertValue = ruleAlert;
        this.ruleDescValue = ruleDesc;
        this.ruleEnabledValue = ruleEnabled;
      }
      
      /// <summary>
      /// Null sorts first, as in IdInfo; two instances are ordered by CompareMonitorData.
      /// </summary>
      public int CompareTo(Api.MonitorData obj)
      {
        if (this == null)
        {
          if (obj != null)
          {
            return -1;
          }
          else
          {
            return 0;
          }
        }
        else
        {
          if (obj != null)
          {
            return Api.CompareMonitorData(this, obj, null);
          }
          else
          {
            return 1;
          }
        }
      }
      
      public int CompareTo(object obj)
      {
        return CompareTo((Api.MonitorData)obj);
      }
      
      /// <summary>
      /// Same null ordering; two instances are ordered by CompareMonitorDataStructural.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        Api.MonitorData objTyped = (Api.MonitorData)obj;
        if (this == null)
        {
          if (objTyped != null)
          {
            return -1;
          }
          else
          {
            return 0;
          }
        }
        else
        {
          if (objTyped != null)
          {
            return Api.CompareMonitorDataStructural(this, objTyped, null);
          }
          else
          {
            return 1;
          }
        }
      }
    }
  }
}
