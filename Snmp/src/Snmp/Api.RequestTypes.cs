/*
 * Carries protocol requests in two tagged unions and two value types. Request wraps either
 * V2RequestData or V3RequestData, and ValidatedRequest wraps a Request as Good or Bad. Each union
 * finds its case by a runtime type test and exposes it through Tag and Is* properties. Equality
 * and hashing check the case first and then defer to the wrapped payload, so two values match only
 * when both the case and the payload match. ValidatedRequest also reaches through both layers to
 * the request's identity and monitor data, whatever its case. V3AgentEngineData holds an engine id
 * and three integers, and V3EncryptionKey compares, orders and hashes by its single string with
 * ordinal semantics.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SnmpSharpNet;

namespace Snmp
{
    public static partial class Api
    {
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public abstract partial class ValidatedRequest : IEquatable<Api.ValidatedRequest>, IStructuralEquatable
        {
            /// <summary>
            /// Creates the Bad case, tag 1. The Request is stored as given, with no null or content
            /// check.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            public static Api.ValidatedRequest NewBad(Api.Request item)
            {
                return new Api.ValidatedRequest.Bad(item);
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool IsBad
            {
                [DebuggerNonUserCode]
                get
                {
                    return this is Api.ValidatedRequest.Bad;
                }
            }

            /// <summary>
            /// Creates the Good case, tag 0.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            public static Api.ValidatedRequest NewGood(Api.Request item)
            {
                return new Api.ValidatedRequest.Good(item);
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public bool IsGood
            {
                [DebuggerNonUserCode]
                get
                {
                    return this is Api.ValidatedRequest.Good;
                }
            }

            /// <summary>
            /// The constructor is internal, so only code in this assembly can derive from the type.
            /// The type tests below treat any instance that is not Good as Bad.
            /// </summary>
            [DebuggerNonUserCode]
            internal ValidatedRequest()
            {
            }

            /// <summary>
            /// Tag is 1 for Bad and 0 otherwise, matching the UnionCase indices on the factories.
            /// Equals compares tags before casting, so the casts only run on matching cases.
            /// </summary>
            [DebuggerNonUserCode]
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public int Tag
            {
                [DebuggerNonUserCode]
                get
                {
                    return this is Api.ValidatedRequest.Bad ? 1 : 0;
                }
            }

            /// <summary>
            /// Backs the DebuggerDisplay attribute by formatting the whole value, case and payload,
            /// with the F# %A structured printer.
            /// </summary>
            [SpecialName]
            [DebuggerNonUserCode]
            internal object __DebugDisplay()
            {
                return ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Api.ValidatedRequest, string>>(new PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Api.ValidatedRequest, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            /// <summary>
            /// Mixes the payload hash into a case seed: 0 for Good and 1 for Bad. With seed 0 the
            /// shift term (n&lt;&lt;6)+(n&gt;&gt;2) is 0, so the result is the constant plus the
            /// item hash. With seed 1 the term is 64+0 = 64, so a Bad value hashes 64 higher than a
            /// Good one holding the same item. The comparer is passed down to the Request's own
            /// hash.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this is Api.ValidatedRequest.Good)
                {
                    Api.ValidatedRequest.Good g = (Api.ValidatedRequest.Good)this;
                    int n = 0;
                    n = -1640531527 + (g.item.GetHashCode(comp) + ((n << 6) + (n >> 2)));
                    return n;
                }
                Api.ValidatedRequest.Bad b = (Api.ValidatedRequest.Bad)this;
                int n2 = 1;
                n2 = -1640531527 + (b.item.GetHashCode(comp) + ((n2 << 6) + (n2 >> 2)));
                return n2;
            }

            /// <summary>
            /// Uses the F# generic equality comparer so that plain hashing follows the same
            /// structural path as GetHashCode(comp).
            /// </summary>
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Returns false for null, for objects that are not ValidatedRequest, and for differing
            /// tags. When the tags match, it compares the wrapped Requests with the supplied
            /// comparer, which they pass on to their payload data.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                Api.ValidatedRequest g = obj as Api.ValidatedRequest;
                if (g != null)
                {
                    if (this.Tag == g.Tag)
                    {
                        if (this is Api.ValidatedRequest.Good)
                        {
                            Api.ValidatedRequest.Good good = (Api.ValidatedRequest.Good)this;
                            Api.ValidatedRequest.Good good2 = (Api.ValidatedRequest.Good)g;
                            return good.item.Equals(good2.item, comp);
                        }
                        Api.ValidatedRequest.Bad bad = (Api.ValidatedRequest.Bad)this;
                        Api.ValidatedRequest.Bad bad2 = (Api.ValidatedRequest.Bad)g;
                        return bad.item.Equals(bad2.item, comp);
                    }
                    return false;
                }
                return false;
            }

            /// <summary>
            /// Returns the idInfoValue of the wrapped request's V2 or V3 data. Good and Bad give
            /// the same answer, so a request can still be identified after validation rejected it.
            /// Every request that is not V2 is cast to V3, so the dispatch depends on those being
            /// the only Request cases.
            /// </summary>
            public IdInfo GetRequestIdentity()
            {
                // The Bad and Good branches differ only in the outer cast.
                if (this is Api.ValidatedRequest.Bad)
                {
                    Api.ValidatedRequest.Bad bad = (Api.ValidatedRequest.Bad)this;
                    Api.Request r = bad.item;
                    if (r is Api.Request.V2Request)
                    {
                        Api.Request.V2Request v = (Api.Request.V2Request)r;
                        return v.item.idInfoValue;
                    }
                    Api.Request.V3Request v2 = (Api.Request.V3Request)r;
                    return v2.item.idInfoValue;
                }
                else
                {
                    Api.ValidatedRequest.Good good = (Api.ValidatedRequest.Good)this;
                    Api.Request r = good.item;
                    if (r is Api.Request.V2Request)
                    {
                        Api.Request.V2Request v = (Api.Request.V2Request)r;
                        return v.item.idInfoValue;
                    }
                    Api.Request.V3Request v2 = (Api.Request.V3Request)r;
                    return v2.item.idInfoValue;
                }
            }

            /// <summary>
            /// Uses the same two-level dispatch as GetRequestIdentity but returns monitorDataValue.
            /// The result is an F# option, so callers must handle the case where no monitor data is
            /// present.
            /// </summary>
            public FSharpOption<MonitorData> GetRequestMonitor()
            {
                if (this is Api.ValidatedRequest.Bad)
                {
                    Api.ValidatedRequest.Bad bad = (Api.ValidatedRequest.Bad)this;
                    Api.Request r = bad.item;
                    if (r is Api.Request.V2Request)
                    {
                        Api.Request.V2Request v = (Api.Request.V2Request)r;
                        return v.item.monitorDataValue;
                    }
                    Api.Request.V3Request v2 = (Api.Request.V3Request)r;
                    return v2.item.monitorDataValue;
                }
                else
                {
                    Api.ValidatedRequest.Good good = (Api.ValidatedRequest.Good)this;
                    Api.Request r = good.item;
                    if (r is Api.Request.V2Request)
                    {
                        Api.Request.V2Request v = (Api.Request.V2Request)r;
                        return v.item.monitorDataValue;
                    }
                    Api.Request.V3Request v2 = (Api.Request.V3Request)r;
                    return v2.item.monitorDataValue;
                }
            }

            /// <summary>
            /// Typed equality is true only when both sides are the same case and their Requests are
            /// equal under Request.Equals(Request). A null argument fails both type tests and gives
            /// false. Unlike Equals(object, comp), this overload uses no caller-supplied comparer.
            /// </summary>
            public bool Equals(Api.ValidatedRequest obj)
            {
                if (this is Api.ValidatedRequest.Good)
                {
                    if (obj is Api.ValidatedRequest.Good)
                    {
                        Api.ValidatedRequest.Good good = (Api.ValidatedRequest.Good)this;
                        Api.ValidatedRequest.Good good2 = (Api.ValidatedRequest.Good)obj;
                        return good.item.Equals(good2.item);
                    }
                    return false;
                }
                else
                {
                    if (this is Api.ValidatedRequest.Bad)
                    {
                        if (obj is Api.ValidatedRequest.Bad)
                        {
                            Api.ValidatedRequest.Bad bad = (Api.ValidatedRequest.Bad)this;
                            Api.ValidatedRequest.Bad bad2 = (Api.ValidatedRequest.Bad)obj;
                            return bad.item.Equals(bad2.item);
                        }
                        return false;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// A union of the two payload kinds: V2Request (tag 0) carries V2RequestData, and V3Request
        /// (tag 1) carries V3RequestData.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public abstract class Request : IEquatable<Api.Request>, IStructuralEquatable
        {
            /// <summary>
            /// Factory for the V3 case. The nested case constructors are internal, so code outside
            /// the assembly can build cases only through these New* methods.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            public static Api.Request NewV3Request(Api.V3RequestData item)
            {
                return new Api.Request.V3Request(item);
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public bool IsV3Request
            {
                [DebuggerNonUserCode]
                get
                {
                    return this is Api.Request.V3Request;
                }
            }

            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            public static Api.Request NewV2Request(Api.V2RequestData item)
            {
                return new Api.Request.V2Request(item);
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public bool IsV2Request
            {
                [DebuggerNonUserCode]
                get
                {
                    return this is Api.Request.V2Request;
                }
            }

            [DebuggerNonUserCode]
            internal Request()
            {
            }

            /// <summary>
            /// Tag is 1 for V3Request and 0 for anything else, so dispatch below treats V2 as the
            /// fallback case.
            /// </summary>
            [DebuggerNonUserCode]
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public int Tag
            {
                [DebuggerNonUserCode]
                get
                {
                    return this is Api.Request.V3Request ? 1 : 0;
                }
            }

            [SpecialName]
            [DebuggerNonUserCode]
            internal object __DebugDisplay()
            {
                return ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Api.Request, string>>(new PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Api.Request, string>, Unit, string, string>("%+0.8A")).Invoke(this);
            }

            /// <summary>
            /// Uses the same seeding scheme as ValidatedRequest: seed 0 for V2 and 1 for V3. For
            /// payloads with the same hash, the V3 result is 64 higher than the V2 result.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this is Api.Request.V2Request)
                {
                    Api.Request.V2Request v = (Api.Request.V2Request)this;
                    int n = 0;
                    n = -1640531527 + (v.item.GetHashCode(comp) + ((n << 6) + (n >> 2)));
                    return n;
                }
                Api.Request.V3Request v2 = (Api.Request.V3Request)this;
                int n2 = 1;
                n2 = -1640531527 + (v2.item.GetHashCode(comp) + ((n2 << 6) + (n2 >> 2)));
                return n2;
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Compares tags first so that both casts below are of the same case. It then defers to
            /// the payload's comparer-aware Equals, handing the comparer through.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                Api.Request v = obj as Api.Request;
                if (v != null)
                {
                    if (this.Tag == v.Tag)
                    {
                        if (this is Api.Request.V2Request)
                        {
                            Api.Request.V2Request v2 = (Api.Request.V2Request)this;
                            Api.Request.V2Request v3 = (Api.Request.V2Request)v;
                            Api.V2RequestData v2Data = v2.item;
                            Api.V2RequestData otherV2Data = v3.item;
                            return v2Data.Equals(otherV2Data, comp);
                        }
                        Api.Request.V3Request v4 = (Api.Request.V3Request)this;
                        Api.Request.V3Request v5 = (Api.Request.V3Request)v;
                        Api.V3RequestData v3Data = v4.item;
                        Api.V3RequestData otherV3Data = v5.item;
                        return v3Data.Equals(otherV3Data, comp);
                    }
                    return false;
                }
                return false;
            }

            /// <summary>
            /// A null argument or a different tag is unequal before any cast is made. Otherwise the
            /// payloads' typed Equals decides.
            /// </summary>
            public bool Equals(Api.Request obj)
            {
                if (null == obj || this.Tag != obj.Tag)
                {
                    return false;
                }
                if (this is Api.Request.V2Request)
                {
                    Api.Request.V2Request left = (Api.Request.V2Request)this;
                    Api.Request.V2Request right = (Api.Request.V2Request)obj;
                    return left.item.Equals(right.item);
                }
                Api.Request.V3Request leftV3 = (Api.Request.V3Request)this;
                Api.Request.V3Request rightV3 = (Api.Request.V3Request)obj;
                return leftV3.item.Equals(rightV3.item);
            }

            /// <summary>
            /// Null and objects that are not Request are unequal. Any Request goes to the typed
            /// overload, not the comparer-based path.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                Api.Request other = obj as Api.Request;
                if (other != null)
                {
                    return this.Equals(other);
                }
                return false;
            }

            /// <summary>
            /// Case class holding the V2 payload. Its readonly field is set once in the
            /// constructor, and the debugger shows it through V2RequestProxy.
            /// </summary>
            [Serializable]
            [SpecialName]
            [DebuggerTypeProxy(typeof(Api.Request.V2RequestProxy))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class V2Request : Api.Request
            {
                /// <summary>
                /// Request's equality and hashing and ValidatedRequest's accessors read this field
                /// directly rather than going through the Item property.
                /// </summary>
                [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
                internal readonly Api.V2RequestData item;

                [DebuggerNonUserCode]
                [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
                public Api.V2RequestData Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return this.item;
                    }
                }

                /// <summary>
                /// Internal, so outside code builds this case with Request.NewV2Request.
                /// </summary>
                [DebuggerNonUserCode]
                internal V2Request(Api.V2RequestData item)
                    : base()
                {
                    this.item = item;
                }
            }

            /// <summary>
            /// Case class holding the V3 payload. It is set once in the constructor and shown in
            /// the debugger through V3RequestProxy.
            /// </summary>
            [Serializable]
            [SpecialName]
            [DebuggerTypeProxy(typeof(Api.Request.V3RequestProxy))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class V3Request : Api.Request
            {
                /// <summary>
                /// Read directly by Request's equality and hashing and by ValidatedRequest's
                /// accessors.
                /// </summary>
                [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
                internal readonly Api.V3RequestData item;

                [DebuggerNonUserCode]
                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                public Api.V3RequestData Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return this.item;
                    }
                }

                /// <summary>
                /// Internal, so outside code builds this case with Request.NewV3Request.
                /// </summary>
                [DebuggerNonUserCode]
                internal V3Request(Api.V3RequestData item)
                    : base()
                {
                    this.item = item;
                }
            }

            /// <summary>
            /// Debugger view for V2Request: the debugger lists this object's Item in place of the
            /// case's hidden field.
            /// </summary>
            [SpecialName]
            internal class V2RequestProxy
            {
                [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
                internal Api.Request.V2Request _obj;

                [DebuggerNonUserCode]
                public V2RequestProxy(Api.Request.V2Request obj)
                {
                    // Holds the inspected case so that Item can read its internal field.
                    this._obj = obj;
                }

                [DebuggerNonUserCode]
                [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
                public Api.V2RequestData Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return this._obj.item;
                    }
                }
            }

            /// <summary>
            /// Debugger view for V3Request that exposes its payload as Item.
            /// </summary>
            [SpecialName]
            internal class V3RequestProxy
            {
                [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
                internal Api.Request.V3Request _obj;

                [DebuggerNonUserCode]
                public V3RequestProxy(Api.Request.V3Request obj)
                {
                    this._obj = obj;
                }

                [DebuggerNonUserCode]
                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                public Api.V3RequestData Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return this._obj.item;
                    }
                }
            }
        }

        /// <summary>
        /// A record of an OctetString engine id and three integer counters. Equality and hashing
        /// cover all four fields, and the fields are set by the constructor.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class V3AgentEngineData : IEquatable<Api.V3AgentEngineData>, IStructuralEquatable
        {
            /// <summary>
            /// These fields are internal and not readonly, so code in this assembly can reassign
            /// them. Doing so changes the instance's hash and equality, which would break its place
            /// in any hash-based collection that already holds it.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal OctetString engineIdValue;

            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal int engineBootsValue;

            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal int engineTimeValue;

            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal int engineSizeValue;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public OctetString engineId
            {
                get
                {
                    return this.engineIdValue;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public int engineBoots
            {
                get
                {
                    return this.engineBootsValue;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public int engineTime
            {
                get
                {
                    return this.engineTimeValue;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public int engineSize
            {
                get
                {
                    return this.engineSizeValue;
                }
            }

            /// <summary>
            /// Stores the four arguments as given, with no null or range checks.
            /// </summary>
            public V3AgentEngineData(OctetString engineId, int engineBoots, int engineTime, int engineSize)
            {
                this.engineIdValue = engineId;
                this.engineBootsValue = engineBoots;
                this.engineTimeValue = engineTime;
                this.engineSizeValue = engineSize;
            }

            /// <summary>
            /// Folds the fields in reverse declaration order: size, time, boots, then id. Each step
            /// adds the field's hash and (n&lt;&lt;6)+(n&gt;&gt;2) of the running value to the
            /// constant. On the first step n is 0, so n becomes the constant plus engineSize. The
            /// integers contribute their raw values, while the id is hashed through the supplied
            /// comparer.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int n = 0;
                    n = -1640531527 + (this.engineSizeValue + ((n << 6) + (n >> 2)));
                    n = -1640531527 + (this.engineTimeValue + ((n << 6) + (n >> 2)));
                    n = -1640531527 + (this.engineBootsValue + ((n << 6) + (n >> 2)));
                    n = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, this.engineIdValue) + ((n << 6) + (n >> 2)));
                    return n;
                }
                return 0;
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Short-circuits field by field. The engine id is compared through the supplied
            /// comparer, then boots, time and size by integer equality. Null or an object that is
            /// not V3AgentEngineData gives false.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    Api.V3AgentEngineData other = obj as Api.V3AgentEngineData;
                    if (other != null)
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<OctetString>(comp, this.engineIdValue, other.engineIdValue))
                        {
                            if (this.engineBootsValue == other.engineBootsValue)
                            {
                                if (this.engineTimeValue == other.engineTimeValue)
                                {
                                    return this.engineSizeValue == other.engineSizeValue;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return obj == null;
            }

            /// <summary>
            /// Checks the fields in the same order as the comparer overload, but compares the
            /// engine id with F# ER generic equality instead of a caller-supplied comparer.
            /// </summary>
            public bool Equals(Api.V3AgentEngineData obj)
            {
                if (this != null)
                {
                    if (null != obj)
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<OctetString>(this.engineIdValue, obj.engineIdValue))
                        {
                            if (this.engineBootsValue == obj.engineBootsValue)
                            {
                                if (this.engineTimeValue == obj.engineTimeValue)
                                {
                                    return this.engineSizeValue == obj.engineSizeValue;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return obj == null;
            }

            /// <summary>
            /// Passes any V3AgentEngineData to the typed Equals; null and other types are unequal.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                Api.V3AgentEngineData other = obj as Api.V3AgentEngineData;
                if (other != null)
                {
                    return this.Equals(other);
                }
                return false;
            }
        }

        public partial class V3EncryptionKey : IEquatable<Api.V3EncryptionKey>, IStructuralEquatable, IComparable<Api.V3EncryptionKey>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Exposes the single string payload, which is all the comparison, hashing and equality
            /// below use.
            /// </summary>
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public string Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item;
                }
            }

            /// <summary>
            /// Always returns 0, since the key has exactly one case.
            /// </summary>
            [DebuggerNonUserCode]
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public int Tag
            {
                [DebuggerNonUserCode]
                get
                {
                    return 0;
                }
            }

            [SpecialName]
            [DebuggerNonUserCode]
            internal object __DebugDisplay()
            {
                return ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Api.V3EncryptionKey, string>>(new PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Api.V3EncryptionKey, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            /// <summary>
            /// Orders keys by ordinal string comparison. For example, CompareOrdinal("B", "a") is
            /// negative because 66 is below 97, so "B" sorts before "a". A null argument sorts
            /// before this key, giving 1.
            /// </summary>
            public int CompareTo(Api.V3EncryptionKey obj)
            {
                if (this != null)
                {
                    if (null != obj)
                    {
                        return string.CompareOrdinal(this.item, obj.item);
                    }
                    return 1;
                }
                if (null != obj)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// Casts directly, so an object of another type throws InvalidCastException. A null
            /// argument passes the cast and yields 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return this.CompareTo((Api.V3EncryptionKey)obj);
            }

            /// <summary>
            /// Ignores the comparer and applies the same ordinal comparison and null ordering as
            /// the typed overload. The cast throws for objects that are not keys.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                Api.V3EncryptionKey other = (Api.V3EncryptionKey)obj;
                if (this != null)
                {
                    if (other != null)
                    {
                        return string.CompareOrdinal(this.item, other.item);
                    }
                    return 1;
                }
                if (other != null)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// Hashes only the string, with 0 standing in for a null item, and adds the constant.
            /// The comparer is not consulted. The standard string hash is ordinal, which matches
            /// the ordinal string.Equals used by both Equals overloads.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int n = 0;
                    string text = this.item;
                    int n2 = -1640531527 + ((text != null ? text.GetHashCode() : 0) + ((n << 6) + (n >> 2)));
                    return n2;
                }
                return 0;
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Compares the items with ordinal string.Equals whatever comp is. Two keys whose items
            /// are both null are equal.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    Api.V3EncryptionKey other = obj as Api.V3EncryptionKey;
                    if (other != null)
                    {
                        return string.Equals(this.item, other.item);
                    }
                    return false;
                }
                return obj == null;
            }

            /// <summary>
            /// A null argument is unequal; otherwise the result is ordinal equality of the two
            /// strings.
            /// </summary>
            public bool Equals(Api.V3EncryptionKey obj)
            {
                if (this != null)
                {
                    if (null != obj)
                    {
                        return string.Equals(this.item, obj.item);
                    }
                    return false;
                }
                return obj == null;
            }

            /// <summary>
            /// Any V3EncryptionKey goes to the typed overload; every other object, and null, gives
            /// false.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                Api.V3EncryptionKey other = obj as Api.V3EncryptionKey;
                if (other != null)
                {
                    return this.Equals(other);
                }
                return false;
            }
        }
    }
}
