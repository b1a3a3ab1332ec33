/*
 * Gives the SNMP request description types value semantics: equality, hashing and, where offered,
 * ordering. MonitorData, V2RequestData and V3RequestData each compare field by field, and
 * V3SecurityData picks between credential cases with an integer tag. The object Equals overloads
 * cast with `as` and forward to the typed Equals. Hash codes fold the same fields that Equals
 * checks into one int using a shift-and-add mix, so equal values hash alike. V3SecurityData
 * compares tags itself and hands same-case field work to Api helper methods.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
using AlveNix.Cag.Common.NetworkMonitoring;

namespace Snmp
{
  public static partial class Api
  {
    public sealed partial class MonitorData : IEquatable<MonitorData>, IStructuralEquatable, IComparable<MonitorData>, IComparable, IStructuralComparable
    {
      /// <summary>
      /// Folds the five fields into one hash, starting from 0. For each field it adds the field's
      /// hash, the fixed constant, and the running value shifted left 6 and right 2. The comp
      /// argument is never read: strings use their own GetHashCode, and a null string adds 0. Every
      /// field that Equals tests is folded in, so equal instances hash equal.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          int num = 0;
          // Worked example: num is 0, so both shifts give 0. When ruleEnabledValue is true, num
          // becomes -1640531527 + 1 = -1640531526; when false it is -1640531527.
          num = -1640531527 + ((!this.ruleEnabledValue ? 0 : 1) + ((num << 6) + (num >> 2)));
          string str = this.ruleDescValue;
          int num2 = str == null ? 0 : str.GetHashCode();
          // Each later step mixes in the previous result, so the same strings held in different
          // fields give different hashes.
          num = -1640531527 + (num2 + ((num << 6) + (num >> 2)));
          str = this.ruleAlertValue;
          int num4 = str == null ? 0 : str.GetHashCode();
          num = -1640531527 + (num4 + ((num << 6) + (num >> 2)));
          str = this.oidDescriptionValue;
          int num6 = str == null ? 0 : str.GetHashCode();
          num = -1640531527 + (num6 + ((num << 6) + (num >> 2)));
          str = this.oidValue;
          int num8 = str == null ? 0 : str.GetHashCode();
          num = -1640531527 + (num8 + ((num << 6) + (num >> 2)));
          return num;
        }
        return 0;
      }

      public sealed override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Ignores comp and applies the same five-field test as the typed overload, so both overloads
      /// agree. A null obj, or one that is not a MonitorData, gives false.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          Snmp.Api.MonitorData monitorData = obj as Snmp.Api.MonitorData;
          // string.Equals(string, string) is an ordinal, case-sensitive compare that treats two
          // nulls as equal. The && chain stops at the first field that differs.
          if (monitorData != null)
            return ((string.Equals(this.oidValue, monitorData.oidValue) && string.Equals(this.oidDescriptionValue, monitorData.oidDescriptionValue)) && (string.Equals(this.ruleAlertValue, monitorData.ruleAlertValue) && string.Equals(this.ruleDescValue, monitorData.ruleDescValue))) && (this.ruleEnabledValue == monitorData.ruleEnabledValue);
          else
            return false;
        }
        else
          return obj == null;
      }

      /// <summary>
      /// Same five-field ordinal test as the comparer overload. A null argument gives false.
      /// </summary>
      public bool Equals(Snmp.Api.MonitorData obj)
      {
        if (this != null)
        {
          if (obj != null)
            return ((string.Equals(this.oidValue, obj.oidValue) && string.Equals(this.oidDescriptionValue, obj.oidDescriptionValue)) && (string.Equals(this.ruleAlertValue, obj.ruleAlertValue) && string.Equals(this.ruleDescValue, obj.ruleDescValue))) && (this.ruleEnabledValue == obj.ruleEnabledValue);
          else
            return false;
        }
        else
          return obj == null;
      }

      /// <summary>
      /// The `as` cast turns null and other types into false. Anything else goes to the typed
      /// Equals, which keeps it consistent with GetHashCode.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        Snmp.Api.MonitorData monitorData = obj as Snmp.Api.MonitorData;
        if (monitorData != null)
          return this.Equals(monitorData);
        else
          return false;
      }
    }

    /// <summary>
    /// Record of an id, optional monitor data and an optional community string. Its fields are set
    /// only by the constructor and exposed through get-only properties. Equality, hashing and
    /// ordering all use all three fields.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class V2RequestData : IEquatable<V2RequestData>, IStructuralEquatable, IComparable<V2RequestData>, IComparable, IStructuralComparable
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal Snmp.Api.IdInfo idInfoValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpOption<Snmp.Api.MonitorData> monitorDataValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpOption<string> communityValue;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public Snmp.Api.IdInfo idInfo
      {
        get
        {
          return this.idInfoValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public FSharpOption<Snmp.Api.MonitorData> monitorData
      {
        get
        {
          return this.monitorDataValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public FSharpOption<string> community
      {
        get
        {
          return this.communityValue;
        }
      }

      /// <summary>
      /// Stores the arguments as given, with no validation or copying.
      /// </summary>
      public V2RequestData(Snmp.Api.IdInfo idInfo, FSharpOption<Snmp.Api.MonitorData> monitorData, FSharpOption<string> community)
      {
        this.idInfoValue = idInfo;
        this.monitorDataValue = monitorData;
        this.communityValue = community;
      }

      /// <summary>
      /// Orders lexicographically: idInfo first, then the monitor data option, then the community
      /// option, and the first nonzero result decides. A null argument returns 1, so any instance
      /// sorts after null. If idInfo and monitor data tie, the community strings alone decide the
      /// order.
      /// </summary>
      public int CompareTo(Snmp.Api.V2RequestData obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            int num;
            // Any nonzero idInfo result is returned at once, and the later fields are not looked
            // at.
            num = this.idInfoValue.CompareTo(obj.idInfoValue, LanguagePrimitives.GenericComparer);
            if (num < 0)
              return num;
            else if (num > 0)
              return num;
            // The options are compared with F# generic comparison, so an option holding
            // MonitorData falls back on MonitorData's own comparison.
            int num1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<Snmp.Api.MonitorData>>(LanguagePrimitives.GenericComparer, this.monitorDataValue, obj.monitorDataValue);
            if (num1 < 0)
              return num1;
            else if (num1 > 0)
              return num1;
            else
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, this.communityValue, obj.communityValue);
          }
          else
            return 1;
        }
        else if (obj != null)
          return -1;
        else
          return 0;
      }

      /// <summary>
      /// The direct cast throws InvalidCastException for any object that is not a V2RequestData.
      /// Null passes the cast and then compares as 1.
      /// </summary>
      public int CompareTo(object obj)
      {
        Snmp.Api.V2RequestData v2RequestData = (Snmp.Api.V2RequestData) obj;
        return this.CompareTo(v2RequestData);
      }

      /// <summary>
      /// Same lexicographic order as the typed overload, but the caller's comparer is passed to
      /// idInfo and to both option comparisons instead of the default generic comparer.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        Snmp.Api.V2RequestData v2RequestData = (Snmp.Api.V2RequestData) obj;
        if (this != null)
        {
          if (v2RequestData != null)
          {
            int num;
            Snmp.Api.IdInfo idInfo = this.idInfoValue;
            Snmp.Api.IdInfo other = v2RequestData.idInfoValue;
            num = idInfo.CompareTo(other, comp);
            if (num < 0)
              return num;
            else if (num > 0)
              return num;
            int num1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<Snmp.Api.MonitorData>>(comp, this.monitorDataValue, v2RequestData.monitorDataValue);
            if (num1 < 0)
              return num1;
            else if (num1 > 0)
              return num1;
            else
              return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, this.communityValue, v2RequestData.communityValue);
          }
          else
            return 1;
        }
        else if (v2RequestData != null)
          return -1;
        else
          return 0;
      }

      /// <summary>
      /// Folds community, then monitor data, then idInfo (the reverse of the order Equals tests
      /// them), passing comp to each. It uses the same mix as MonitorData, so only the three fields
      /// Equals uses affect the result.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          int num = 0;
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, this.communityValue) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<Snmp.Api.MonitorData>>(comp, this.monitorDataValue) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (this.idInfoValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          return num;
        }
        return 0;
      }

      /// <summary>
      /// Uses the F# generic equality comparer, so this matches the comparer-based Equals under
      /// default settings.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Tests idInfo with comp first, then the monitor data and community options with comp, and
      /// returns false at the first mismatch. A non-V2RequestData obj, including null, gives false.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          Snmp.Api.V2RequestData v2RequestData = obj as Snmp.Api.V2RequestData;
          if (v2RequestData != null)
          {
            Snmp.Api.IdInfo idInfo = this.idInfoValue;
            Snmp.Api.IdInfo other = v2RequestData.idInfoValue;
            if (idInfo.Equals(other, comp))
            {
              if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<Snmp.Api.MonitorData>>(comp, this.monitorDataValue, v2RequestData.monitorDataValue))
                return false;
              else
                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.communityValue, v2RequestData.communityValue);
            }
            else
              return false;
          }
          else
            return false;
        }
        else
          return obj == null;
      }

      /// <summary>
      /// Uses idInfo's own Equals and F#'s ER generic equality for the two options, with no
      /// comparer passed in. The field order is the same as in the comparer overload.
      /// </summary>
      public bool Equals(Snmp.Api.V2RequestData obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (!this.idInfoValue.Equals(obj.idInfoValue))
              return false;
            else if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<Snmp.Api.MonitorData>>(this.monitorDataValue, obj.monitorDataValue))
              return false;
            else
              return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.communityValue, obj.communityValue);
          }
          else
            return false;
        }
        else
          return obj == null;
      }

      /// <summary>
      /// Forwards to the typed Equals after the `as` cast. Null and other types give false.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        Snmp.Api.V2RequestData v2RequestData = obj as Snmp.Api.V2RequestData;
        if (v2RequestData != null)
          return this.Equals(v2RequestData);
        else
          return false;
      }
    }

    /// <summary>
    /// Record of an id, optional monitor data, optional context, required security data and
    /// optional agent engine data. It implements equality and hashing but no comparison interfaces,
    /// so code that needs IComparable cannot order it.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class V3RequestData : IEquatable<V3RequestData>, IStructuralEquatable
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal Snmp.Api.IdInfo idInfoValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpOption<Snmp.Api.MonitorData> monitorDataValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpOption<string> contextValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal Snmp.Api.V3SecurityData securityValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpOption<Snmp.Api.V3AgentEngineData> agentEngineValue;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public Snmp.Api.IdInfo idInfo
      {
        get
        {
          return this.idInfoValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public FSharpOption<Snmp.Api.MonitorData> monitorData
      {
        get
        {
          return this.monitorDataValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public FSharpOption<string> context
      {
        get
        {
          return this.contextValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public Snmp.Api.V3SecurityData security
      {
        get
        {
          return this.securityValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public FSharpOption<Snmp.Api.V3AgentEngineData> agentEngine
      {
        get
        {
          return this.agentEngineValue;
        }
      }

      /// <summary>
      /// Stores all five arguments unchanged. security is not wrapped in an option, unlike the
      /// three optional fields.
      /// </summary>
      public V3RequestData(Snmp.Api.IdInfo idInfo, FSharpOption<Snmp.Api.MonitorData> monitorData, FSharpOption<string> context, Snmp.Api.V3SecurityData security, FSharpOption<Snmp.Api.V3AgentEngineData> agentEngine)
      {
        this.idInfoValue = idInfo;
        this.monitorDataValue = monitorData;
        this.contextValue = context;
        this.securityValue = security;
        this.agentEngineValue = agentEngine;
      }

      /// <summary>
      /// Folds the fields from last to first: agent engine, security, context, monitor data,
      /// idInfo. securityValue has its GetHashCode called directly, so it must be non-null when
      /// hashing.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          int num = 0;
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<Snmp.Api.V3AgentEngineData>>(comp, this.agentEngineValue) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (this.securityValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, this.contextValue) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<Snmp.Api.MonitorData>>(comp, this.monitorDataValue) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (this.idInfoValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          return num;
        }
        return 0;
      }

      public sealed override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Checks fields in declaration order (idInfo, monitor data, context, security, agent engine)
      /// with comp and stops at the first mismatch.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          Snmp.Api.V3RequestData v3RequestData = obj as Snmp.Api.V3RequestData;
          if (v3RequestData != null)
          {
            Snmp.Api.IdInfo idInfo = this.idInfoValue;
            Snmp.Api.IdInfo other = v3RequestData.idInfoValue;
            if (idInfo.Equals(other, comp))
            {
              if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<Snmp.Api.MonitorData>>(comp, this.monitorDataValue, v3RequestData.monitorDataValue))
                return false;
              else if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.contextValue, v3RequestData.contextValue))
                return false;
              else
              {
                // Security data is compared through its own comparer-based Equals. That returns
                // false when the cases differ and otherwise compares the fields of the matching
                // case.
                Snmp.Api.V3SecurityData v3SecurityData = this.securityValue;
                Snmp.Api.V3SecurityData other1 = v3RequestData.securityValue;
                if (v3SecurityData.Equals(other1, comp))
                  return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<Snmp.Api.V3AgentEngineData>>(comp, this.agentEngineValue, v3RequestData.agentEngineValue);
                else
                  return false;
              }
            }
            else
              return false;
          }
          else
            return false;
        }
        else
          return obj == null;
      }

      /// <summary>
      /// Same five-field order as the comparer overload, but uses each field's default Equals or ER
      /// generic equality. securityValue must be non-null because its Equals is called on it.
      /// </summary>
      public bool Equals(Snmp.Api.V3RequestData obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (!this.idInfoValue.Equals(obj.idInfoValue))
              return false;
            else if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<Snmp.Api.MonitorData>>(this.monitorDataValue, obj.monitorDataValue))
              return false;
            else if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.contextValue, obj.contextValue))
              return false;
            else if (!this.securityValue.Equals(obj.securityValue))
              return false;
            else
              return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<Snmp.Api.V3AgentEngineData>>(this.agentEngineValue, obj.agentEngineValue);
          }
          else
            return false;
        }
        else
          return obj == null;
      }

      /// <summary>
      /// Forwards to the typed Equals after the `as` cast. Null and other types give false.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        Snmp.Api.V3RequestData v3RequestData = obj as Snmp.Api.V3RequestData;
        if (v3RequestData != null)
          return this.Equals(v3RequestData);
        else
          return false;
      }
    }

    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract partial class V3SecurityData : IEquatable<V3SecurityData>, IStructuralEquatable, IComparable<V3SecurityData>, IComparable, IStructuralComparable
    {
      /// <summary>
      /// Case discriminator: 0 is Username, 1 Authorization, 2 Privacy, 3 Unknown. Each case's
      /// constructor sets it through base(n), and the Is properties, CompareTo and Equals read it.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly int _tag;

      /// <summary>
      /// The constructor is internal, so the case classes in this assembly are the only code that
      /// can create instances.
      /// </summary>
      [DebuggerNonUserCode]
      internal V3SecurityData(int _tag)
      {
        this._tag = _tag;
      }

      /// <summary>
      /// Builds the Unknown case (tag 3), in which username, password and encryption key are each
      /// optional.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
      public static Snmp.Api.V3SecurityData NewUnknown(FSharpOption<Snmp.Api.V3Username> item1, FSharpOption<Snmp.Api.V3Password> item2, FSharpOption<Snmp.Api.V3EncryptionKey> item3)
      {
        return (Snmp.Api.V3SecurityData) new Snmp.Api.V3SecurityData.Unknown(item1, item2, item3);
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsUnknown
      {
        [DebuggerNonUserCode] get
        {
          return this.Tag == 3;
        }
      }

      /// <summary>
      /// Builds the Privacy case (tag 2). It needs a username, password, SnmpAuth setting,
      /// encryption key and SnmpEnc setting.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
      public static Snmp.Api.V3SecurityData NewPrivacy(Snmp.Api.V3Username item1, Snmp.Api.V3Password item2, SnmpAuth item3, Snmp.Api.V3EncryptionKey item4, SnmpEnc item5)
      {
        return (Snmp.Api.V3SecurityData) new Snmp.Api.V3SecurityData.Privacy(item1, item2, item3, item4, item5);
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsPrivacy
      {
        [DebuggerNonUserCode] get
        {
          return this.Tag == 2;
        }
      }

      /// <summary>
      /// Builds the Authorization case (tag 1): username, password and SnmpAuth setting, with no
      /// encryption key.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      public static Snmp.Api.V3SecurityData NewAuthorization(Snmp.Api.V3Username item1, Snmp.Api.V3Password item2, SnmpAuth item3)
      {
        return (Snmp.Api.V3SecurityData) new Snmp.Api.V3SecurityData.Authorization(item1, item2, item3);
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsAuthorization
      {
        [DebuggerNonUserCode] get
        {
          return this.Tag == 1;
        }
      }

      /// <summary>
      /// Builds the Username case (tag 0), which carries only a username.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      public static Snmp.Api.V3SecurityData NewUsername(Snmp.Api.V3Username item)
      {
        return (Snmp.Api.V3SecurityData) new Snmp.Api.V3SecurityData.Username(item);
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsUsername
      {
        [DebuggerNonUserCode] get
        {
          return this.Tag == 0;
        }
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int Tag
      {
        [DebuggerNonUserCode] get
        {
          return this._tag;
        }
      }

      [SpecialName]
      [DebuggerNonUserCode]
      internal object __DebugDisplay()
      {
        // Formats the value with the F# %A structural printer, using the format shown. The
        // DebuggerDisplay attribute calls this to show the value in the debugger.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Snmp.Api.V3SecurityData, string>>((PrintfFormat<FSharpFunc<Snmp.Api.V3SecurityData, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<Snmp.Api.V3SecurityData, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
      }

      /// <summary>
      /// When the cases differ, returns the tag difference, which orders Username &lt;
      /// Authorization &lt; Privacy &lt; Unknown. For example, Privacy against Username returns 2 -
      /// 0 = 2. Callers should read only the sign of the result. When the cases match,
      /// Api.CompareV3SecurityData compares their fields. A null argument returns 1.
      /// </summary>
      public int CompareTo(Snmp.Api.V3SecurityData obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            int num1;
            int num2;
            if ((num1 = this._tag) != (num2 = obj._tag))
              return num1 - num2;
            else
              return Api.CompareV3SecurityData(this, obj, null);
          }
          else
            return 1;
        }
        else if (obj != null)
          return -1;
        else
          return 0;
      }

      /// <summary>
      /// The direct cast throws InvalidCastException for any object that is not a V3SecurityData.
      /// Null passes through and compares as 1.
      /// </summary>
      public int CompareTo(object obj)
      {
        Snmp.Api.V3SecurityData v3SecurityData = (Snmp.Api.V3SecurityData) obj;
        return this.CompareTo(v3SecurityData);
      }

      /// <summary>
      /// Same tag-first order as the typed overload, but same-case fields go to
      /// Api.CompareV3SecurityDataUsing with the caller's comparer.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        Snmp.Api.V3SecurityData v3SecurityData = (Snmp.Api.V3SecurityData) obj;
        if (this != null)
        {
          if (v3SecurityData != null)
          {
            int num1;
            int num2;
            if ((num1 = this._tag) != (num2 = v3SecurityData._tag))
              return num1 - num2;
            else
              return Api.CompareV3SecurityDataUsing(comp, this, v3SecurityData, null);
          }
          else
            return 1;
        }
        else if (v3SecurityData != null)
          return -1;
        else
          return 0;
      }

      /// <summary>
      /// Hashing is handed entirely to Api.HashV3SecurityData, with comp passed on.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
          return Api.HashV3SecurityData(comp, this, null);
        else
          return 0;
      }

      public sealed override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Returns false as soon as the tags differ, without reading any case fields. When they
      /// match, Api.EqualV3SecurityDataUsing compares the fields with comp.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          Snmp.Api.V3SecurityData v3SecurityData = obj as Snmp.Api.V3SecurityData;
          if (v3SecurityData != null)
          {
            int num;
            if ((num = this._tag) == (num = v3SecurityData._tag))
              return Api.EqualV3SecurityDataUsing(this, v3SecurityData, comp, null);
            else
              return false;
          }
          else
            return false;
        }
        else
          return obj == null;
      }

      /// <summary>
      /// Same tag check as the comparer overload. Matching cases go to Api.EqualV3SecurityData,
      /// which takes no comparer.
      /// </summary>
      public bool Equals(Snmp.Api.V3SecurityData obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            int num;
            if ((num = this._tag) == (num = obj._tag))
              return Api.EqualV3SecurityData(this, obj, null);
            else
              return false;
          }
          else
            return false;
        }
        else
          return obj == null;
      }

      /// <summary>
      /// Forwards to the typed Equals after the `as` cast. Null and other types give false.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        Snmp.Api.V3SecurityData v3SecurityData = obj as Snmp.Api.V3SecurityData;
        if (v3SecurityData != null)
          return this.Equals(v3SecurityData);
        else
          return false;
      }

      /// <summary>
      /// Username case: it passes tag 0 to the base and holds only the username, read through Item.
      /// </summary>
      [Serializable]
      [SpecialName]
      [DebuggerTypeProxy(typeof (Snmp.Api.V3SecurityData.UsernameDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      public class Username : Snmp.Api.V3SecurityData
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly Snmp.Api.V3Username item;

        [DebuggerNonUserCode]
        internal Username(Snmp.Api.V3Username item)
          : base(0)
        {
          this.item = item;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public Snmp.Api.V3Username Item
        {
          [DebuggerNonUserCode] get
          {
            return this.item;
          }
        }
      }

      /// <summary>
      /// Authorization case: it passes tag 1 to the base and holds the username, password and
      /// SnmpAuth setting as Item1 to Item3.
      /// </summary>
      [Serializable]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      [DebuggerTypeProxy(typeof (Snmp.Api.V3SecurityData.AuthorizationDebugView))]
      [SpecialName]
      public class Authorization : Snmp.Api.V3SecurityData
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly Snmp.Api.V3Username item1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly Snmp.Api.V3Password item2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly SnmpAuth item3;

        [DebuggerNonUserCode]
        internal Authorization(Snmp.Api.V3Username item1, Snmp.Api.V3Password item2, SnmpAuth item3)
          : base(1)
        {
          this.item1 = item1;
          this.item2 = item2;
          this.item3 = item3;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public Snmp.Api.V3Username Item1
        {
          [DebuggerNonUserCode] get
          {
            return this.item1;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
        [DebuggerNonUserCode]
        public Snmp.Api.V3Password Item2
        {
          [DebuggerNonUserCode] get
          {
            return this.item2;
          }
        }

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
        public SnmpAuth Item3
        {
          [DebuggerNonUserCode] get
          {
            return this.item3;
          }
        }
      }
    }
  }
}
