/*
 * Function objects that the Api class uses to build request validation pipelines and to gather UDP
 * replies. Single validation steps turn a Request into a ValidatedRequest. SwitchBinder objects
 * use Api.bind so a step can take a ValidatedRequest, and RequestPipeline objects run a first step
 * and then a second, so the steps can be chained. RequestIdIncrementer and IndexedRequestMapper
 * renumber a request list by position. CollectorMsg messages drive a mailbox: CollectorStartStep
 * starts Api.CollectResponses with an empty list, CollectorReceiveStep waits for a message, and
 * CollectorMailboxLoop replies or adds a datagram before looping. DatagramCollector feeds that
 * mailbox with received datagrams.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Snmp
{
    public static partial class Api
    {
        /// <summary>
        /// Entry step of a chain: it runs Api.ValidateIP on the raw Request and passes the result
        /// to Next. Binding is not needed here because the input is a plain Request, not a
        /// ValidatedRequest.
        /// </summary>
        [Serializable]
        internal class IpValidationStep : FSharpFunc<Request, ValidatedRequest>
        {
            /// <summary>
            /// Rest of the chain, which receives only the ValidatedRequest that ValidateIP
            /// produced.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<ValidatedRequest, ValidatedRequest> Next;
            internal IpValidationStep(FSharpFunc<ValidatedRequest, ValidatedRequest> next)
            {
                this.Next = next;
            }
            public override ValidatedRequest Invoke(Request x)
            {
                // ValidateIP must run first because Next accepts only a ValidatedRequest, never a
                // raw Request.
                return this.Next.Invoke(Api.ValidateIP(x));
            }
        }
        /// <summary>
        /// Wraps Api.ValidateV3SecurityData as a function value with no captured state, so it can
        /// be passed to a SwitchBinder or a pipeline.
        /// </summary>
        [Serializable]
        internal class V3SecurityValidator : FSharpFunc<Request, ValidatedRequest>
        {
            internal V3SecurityValidator() { }
            public override ValidatedRequest Invoke(Request r)
            {
                return Api.ValidateV3SecurityData(r);
            }
        }
        /// <summary>
        /// Adapts a step from Request to ValidatedRequest so it accepts a ValidatedRequest, by
        /// handing both to Api.bind. How an earlier result flows into the step is decided entirely
        /// by Api.bind.
        /// </summary>
        [Serializable]
        internal class SwitchBinderA : FSharpFunc<ValidatedRequest, ValidatedRequest>
        {
            /// <summary>
            /// Step that Api.bind applies to the incoming ValidatedRequest.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Request, ValidatedRequest> switchFunction;
            internal SwitchBinderA(FSharpFunc<Request, ValidatedRequest> switchFunction)
            {
                this.switchFunction = switchFunction;
            }
            public override ValidatedRequest Invoke(ValidatedRequest twoTrackInput)
            {
                return Api.bind(this.switchFunction, twoTrackInput);
            }
        }
        /// <summary>
        /// Composes two stages: First receives the raw Request, and its ValidatedRequest goes
        /// straight into Second. Changing the order changes which check sees the raw input.
        /// </summary>
        [Serializable]
        internal class RequestPipelineA : FSharpFunc<Request, ValidatedRequest>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Request, ValidatedRequest> First;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<ValidatedRequest, ValidatedRequest> Second;
            internal RequestPipelineA(FSharpFunc<Request, ValidatedRequest> first, FSharpFunc<ValidatedRequest, ValidatedRequest> second)
            {
                this.First = first;
                this.Second = second;
            }
            public override ValidatedRequest Invoke(Request x)
            {
                // Second runs after First returns, on First's result and never on the original x.
                return this.Second.Invoke(this.First.Invoke(x));
            }
        }
        /// <summary>
        /// Wraps Api.ValidateEnabled as a stateless function value, ready to be chained through a
        /// SwitchBinder.
        /// </summary>
        [Serializable]
        internal class EnabledValidator : FSharpFunc<Request, ValidatedRequest>
        {
            internal EnabledValidator() { }
            public override ValidatedRequest Invoke(Request r)
            {
                return Api.ValidateEnabled(r);
            }
        }
        /// <summary>
        /// Works like SwitchBinderA: it lifts a Request step through Api.bind so it can follow
        /// another step in a chain.
        /// </summary>
        [Serializable]
        internal class SwitchBinderB : FSharpFunc<ValidatedRequest, ValidatedRequest>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Request, ValidatedRequest> switchFunction;
            internal SwitchBinderB(FSharpFunc<Request, ValidatedRequest> switchFunction)
            {
                this.switchFunction = switchFunction;
            }
            public override ValidatedRequest Invoke(ValidatedRequest twoTrackInput)
            {
                return Api.bind(this.switchFunction, twoTrackInput);
            }
        }
        /// <summary>
        /// Works like RequestPipelineA: it runs First on the Request and feeds its result to
        /// Second.
        /// </summary>
        [Serializable]
        internal class RequestPipelineB : FSharpFunc<Request, ValidatedRequest>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Request, ValidatedRequest> First;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<ValidatedRequest, ValidatedRequest> Second;
            internal RequestPipelineB(FSharpFunc<Request, ValidatedRequest> first, FSharpFunc<ValidatedRequest, ValidatedRequest> second)
            {
                this.First = first;
                this.Second = second;
            }
            public override ValidatedRequest Invoke(Request x)
            {
                return this.Second.Invoke(this.First.Invoke(x));
            }
        }
        /// <summary>
        /// Captures an ApiCallFilter so that Api.ValidatePlatformDeviceUID, which takes the filter
        /// and the request, can be used as a function of the request alone.
        /// </summary>
        [Serializable]
        internal class PlatformUidValidator : FSharpFunc<Request, ValidatedRequest>
        {
            /// <summary>
            /// Filter fixed at construction and passed on every Invoke; all requests validated by
            /// this instance share it.
            /// </summary>
            public ApiCallFilter apiCallFilter;
            internal PlatformUidValidator(ApiCallFilter apiCallFilter)
            {
                this.apiCallFilter = apiCallFilter;
            }
            public override ValidatedRequest Invoke(Request r)
            {
                return Api.ValidatePlatformDeviceUID(this.apiCallFilter, r);
            }
        }
        /// <summary>
        /// Works like SwitchBinderA: it lifts a Request step through Api.bind so it can follow
        /// another step in a chain.
        /// </summary>
        [Serializable]
        internal class SwitchBinderC : FSharpFunc<ValidatedRequest, ValidatedRequest>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Request, ValidatedRequest> switchFunction;
            internal SwitchBinderC(FSharpFunc<Request, ValidatedRequest> switchFunction)
            {
                this.switchFunction = switchFunction;
            }
            public override ValidatedRequest Invoke(ValidatedRequest twoTrackInput)
            {
                return Api.bind(this.switchFunction, twoTrackInput);
            }
        }
        /// <summary>
        /// Works like RequestPipelineA: it runs First on the Request and feeds its result to
        /// Second.
        /// </summary>
        [Serializable]
        internal class RequestPipelineC : FSharpFunc<Request, ValidatedRequest>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Request, ValidatedRequest> First;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<ValidatedRequest, ValidatedRequest> Second;
            internal RequestPipelineC(FSharpFunc<Request, ValidatedRequest> first, FSharpFunc<ValidatedRequest, ValidatedRequest> second)
            {
                this.First = first;
                this.Second = second;
            }
            public override ValidatedRequest Invoke(Request x)
            {
                return this.Second.Invoke(this.First.Invoke(x));
            }
        }
        [Serializable]
        internal partial class ApiCallFilterHolder : FSharpFunc<Request, ValidatedRequest>
        {
            /// <summary>
            /// Filter captured when the object is built, for use when a Request is handled.
            /// </summary>
            public ApiCallFilter apiCallFilter;
            internal ApiCallFilterHolder(ApiCallFilter apiCallFilter)
            {
                this.apiCallFilter = apiCallFilter;
            }
        }
        [Serializable]
        internal partial class RequestListMapper : FSharpFunc<FSharpList<Request>, FSharpList<ValidatedRequest>>
        {
            /// <summary>
            /// Function from Request to ValidatedRequest, held for mapping over a list of requests.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Request, ValidatedRequest> mapping;
            internal RequestListMapper(FSharpFunc<Request, ValidatedRequest> mapping)
            {
                this.mapping = mapping;
            }
        }
        /// <summary>
        /// Predicate that projects a fixed value and the input to keys and tests the keys for
        /// equality. For example, if SelectLeft gives 5 for FixedValue and SelectRight gives 5 for
        /// i, Invoke returns true. If SelectRight gives 6, it returns false.
        /// </summary>
        [Serializable]
        internal class ProjectionEquality<TInput, TFixed, TKey> : FSharpFunc<TInput, bool>
        {
            public FSharpFunc<TFixed, TKey> SelectLeft;
            public FSharpFunc<TInput, TKey> SelectRight;
            public TFixed FixedValue;
            internal ProjectionEquality(FSharpFunc<TFixed, TKey> selectLeft, FSharpFunc<TInput, TKey> selectRight, TFixed fixedValue)
            {
                this.SelectLeft = selectLeft;
                this.SelectRight = selectRight;
                this.FixedValue = fixedValue;
            }
            public override bool Invoke(TInput i)
            {
                // SelectLeft is applied to FixedValue again on every call, not cached, so a
                // predicate used over a long list recomputes the same key each time.
                TKey left = this.SelectLeft.Invoke(this.FixedValue);
                TKey right = this.SelectRight.Invoke(i);
                // Compares with F# generic equality, so structural types such as arrays, tuples
                // and records are compared by content.
                return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<TKey>(left, right);
            }
        }
        /// <summary>
        /// Two-argument mapper for ListModule.MapIndexed. It rebuilds the request with i + 1 as the
        /// first IdInfo argument and copies every other IdInfo field and request field unchanged.
        /// For example, index 0 becomes 1 and index 2 becomes 3, so ids start at one.
        /// </summary>
        [Serializable]
        internal class RequestIdIncrementer : OptimizedClosures.FSharpFunc<int, Request, Request>
        {
            internal RequestIdIncrementer() { }
            public override Request Invoke(int i, Request t)
            {
                IdInfo id;
                // V3 branch: context, security data and agent engine are carried over along with
                // the monitor data.
                if (t is Request.V3Request)
                {
                    Request.V3Request v3Request = (Request.V3Request)t;
                    V3RequestData v3Data = v3Request.item;
                    id = v3Data.idInfoValue;
                    // A new IdInfo and request are built instead of changing the old ones, so the
                    // input list's requests keep their previous values.
                    return Request.NewV3Request(new V3RequestData(new IdInfo(i + 1, id.groupIdValue, id.deviceIdValue, id.groupNameValue, id.deviceDescValue, id.deviceEnabledValue, id.ipValue, id.versionValue, id.platformDeviceUidValue, id.platformMonitorUidValue, id.sendsEmailValue, id.createsTicketValue), v3Data.monitorDataValue, v3Data.contextValue, v3Data.securityValue, v3Data.agentEngineValue));
                }
                // Any request that is not V3 is cast to V2. The cast throws InvalidCastException
                // for any other case.
                Request.V2Request v2Request = (Request.V2Request)t;
                V2RequestData v2Data = v2Request.item;
                id = v2Data.idInfoValue;
                return Request.NewV2Request(new V2RequestData(new IdInfo(i + 1, id.groupIdValue, id.deviceIdValue, id.groupNameValue, id.deviceDescValue, id.deviceEnabledValue, id.ipValue, id.versionValue, id.platformDeviceUidValue, id.platformMonitorUidValue, id.sendsEmailValue, id.createsTicketValue), v2Data.monitorDataValue, v2Data.communityValue));
            }
        }
        /// <summary>
        /// Maps a list of requests through ListModule.MapIndexed, giving the mapping each element's
        /// zero-based index. With RequestIdIncrementer, which fits this curried shape, [a; b; c]
        /// comes back with first IdInfo values 1, 2 and 3.
        /// </summary>
        [Serializable]
        internal class IndexedRequestMapper : FSharpFunc<FSharpList<Request>, FSharpList<Request>>
        {
            /// <summary>
            /// Curried mapping, first by index and then by request, that produces the replacement
            /// element.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<Request, Request>> mapping;
            internal IndexedRequestMapper(FSharpFunc<int, FSharpFunc<Request, Request>> mapping)
            {
                this.mapping = mapping;
            }
            public override FSharpList<Request> Invoke(FSharpList<Request> list)
            {
                // The result is a new list of the same length and order as the input.
                return ListModule.MapIndexed<Request, Request>(this.mapping, list);
            }
        }
        /// <summary>
        /// Two-case union of messages for the response-collecting mailbox. Add (tag 0) carries one
        /// datagram's bytes. Get (tag 1) carries a reply channel that receives the list collected
        /// so far. Equality and hashing compare the case first and then the payload.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public abstract class CollectorMsg : IEquatable<CollectorMsg>, IStructuralEquatable
        {
            /// <summary>
            /// Internal constructor: only the nested Add and Get cases derive from this type.
            /// </summary>
            [DebuggerNonUserCode]
            internal CollectorMsg() { }
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            public static CollectorMsg NewGet(FSharpAsyncReplyChannel<FSharpList<byte[]>> item)
            {
                return new CollectorMsg.Get(item);
            }
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool IsGet
            {
                [DebuggerNonUserCode]
                get
                {
                    return this is CollectorMsg.Get;
                }
            }
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            public static CollectorMsg NewAdd(byte[] item)
            {
                return new CollectorMsg.Add(item);
            }
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bool IsAdd
            {
                [DebuggerNonUserCode]
                get
                {
                    return this is CollectorMsg.Add;
                }
            }
            /// <summary>
            /// Get maps to 1 and every other instance to 0, which matches the UnionCase numbers on
            /// NewAdd (0) and NewGet (1).
            /// </summary>
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int Tag
            {
                [DebuggerNonUserCode]
                get
                {
                    CollectorMsg collectorMsg = this;
                    int result;
                    if (collectorMsg is CollectorMsg.Get)
                    {
                        result = 1;
                    }
                    else
                    {
                        result = 0;
                    }
                    return result;
                }
            }
            /// <summary>
            /// Case that carries the bytes of one received datagram.
            /// </summary>
            [Serializable]
            [SpecialName]
            [DebuggerTypeProxy(typeof(CollectorMsg.AddMsgDebugProxy))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class Add : CollectorMsg
            {
                [DebuggerNonUserCode]
                internal Add(byte[] item)
                {
                    this.item = item;
                }
                [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
                [DebuggerNonUserCode]
                public byte[] Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return this.item;
                    }
                }
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly byte[] item;
            }
            /// <summary>
            /// Case that asks the mailbox for its collected datagrams; the mailbox answers through
            /// Item.
            /// </summary>
            [Serializable]
            [SpecialName]
            [DebuggerTypeProxy(typeof(CollectorMsg.GetMsgDebugProxy))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class Get : CollectorMsg
            {
                [DebuggerNonUserCode]
                internal Get(FSharpAsyncReplyChannel<FSharpList<byte[]>> item)
                {
                    this.item = item;
                }
                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                [DebuggerNonUserCode]
                public FSharpAsyncReplyChannel<FSharpList<byte[]>> Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return this.item;
                    }
                }
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly FSharpAsyncReplyChannel<FSharpList<byte[]>> item;
            }
            /// <summary>
            /// Debugger view of an Add that shows only its payload.
            /// </summary>
            [SpecialName]
            internal class AddMsgDebugProxy
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal CollectorMsg.Add _obj;
                [DebuggerNonUserCode]
                public AddMsgDebugProxy(CollectorMsg.Add obj)
                {
                    this._obj = obj;
                }
                [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
                [DebuggerNonUserCode]
                public byte[] Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return this._obj.item;
                    }
                }
            }
            /// <summary>
            /// Debugger view of a Get that shows only its reply channel.
            /// </summary>
            [SpecialName]
            internal class GetMsgDebugProxy
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal CollectorMsg.Get _obj;
                [DebuggerNonUserCode]
                public GetMsgDebugProxy(CollectorMsg.Get obj)
                {
                    this._obj = obj;
                }
                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                [DebuggerNonUserCode]
                public FSharpAsyncReplyChannel<FSharpList<byte[]>> Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return this._obj.item;
                    }
                }
            }
            /// <summary>
            /// Debugger text built with the F# %+0.8A format.
            /// </summary>
            [SpecialName]
            [DebuggerNonUserCode]
            internal object __DebugDisplay()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CollectorMsg, string>>(new PrintfFormat<FSharpFunc<CollectorMsg, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }
            /// <summary>
            /// Delegates to the comparer overload with F# generic equality, so the plain hash
            /// agrees with structural Equals.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
            /// <summary>
            /// Returns false when the other object is not a CollectorMsg or has a different tag.
            /// For matching cases it compares the payloads with the supplied comparer, which under
            /// F# generic equality compares byte arrays element by element.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    CollectorMsg a = obj as CollectorMsg;
                    if (a != null)
                    {
                        // The tags are compared first, so the casts below succeed only when both
                        // values are the same case.
                        int n = this is CollectorMsg.Get ? 1 : 0;
                        int n2 = a is CollectorMsg.Get ? 1 : 0;
                        if (n == n2)
                        {
                            if (this is CollectorMsg.Add)
                            {
                                CollectorMsg.Add obj2 = (CollectorMsg.Add)this;
                                CollectorMsg.Add other2 = (CollectorMsg.Add)a;
                                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<byte[]>(comp, obj2.item, other2.item);
                            }
                            CollectorMsg.Get obj3 = (CollectorMsg.Get)this;
                            CollectorMsg.Get other3 = (CollectorMsg.Get)a;
                            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpAsyncReplyChannel<FSharpList<byte[]>>>(comp, obj3.item, other3.item);
                        }
                        return false;
                    }
                    return false;
                }
                return !(obj != null);
            }
            /// <summary>
            /// Typed equality uses the ER intrinsic instead of a supplied comparer. Two Add
            /// messages with equal byte contents are equal even if they are different arrays.
            /// </summary>
            public bool Equals(CollectorMsg obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int n = this is CollectorMsg.Get ? 1 : 0;
                        int n2 = obj is CollectorMsg.Get ? 1 : 0;
                        if (n == n2)
                        {
                            if (this is CollectorMsg.Add)
                            {
                                CollectorMsg.Add obj2 = (CollectorMsg.Add)this;
                                CollectorMsg.Add other2 = (CollectorMsg.Add)obj;
                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<byte[]>(obj2.item, other2.item);
                            }
                            CollectorMsg.Get obj3 = (CollectorMsg.Get)this;
                            CollectorMsg.Get other3 = (CollectorMsg.Get)obj;
                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpAsyncReplyChannel<FSharpList<byte[]>>>(obj3.item, other3.item);
                        }
                        return false;
                    }
                    return false;
                }
                return !(obj != null);
            }
            /// <summary>
            /// Null and values that are not CollectorMsg give false; everything else goes to the
            /// typed Equals.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                CollectorMsg collectorMsg = obj as CollectorMsg;
                return collectorMsg != null && this.Equals(collectorMsg);
            }
            /// <summary>
            /// Seeds num with the case tag and mixes in the payload hash as -1640531527 + (h + (num
            /// &lt;&lt; 6) + (num &gt;&gt; 2)). For Add, num = 0, so the result is -1640531527 + h.
            /// For Get, num = 1, which adds 64 + 0 = 64. Sums wrap on overflow in unchecked
            /// arithmetic.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    if (this is CollectorMsg.Add)
                    {
                        CollectorMsg.Add obj = (CollectorMsg.Add)this;
                        num = 0;
                        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, obj.item) + ((num <<6) + (num >>2)));
                    }
                    else
                    {
                        CollectorMsg.Get obj2 = (CollectorMsg.Get)this;
                        num = 1;
                        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpAsyncReplyChannel<FSharpList<byte[]>>>(comp, obj2.item) + ((num <<6) + (num >>2)));
                    }
                    return num;
                }
                return 0;
            }
        }
        /// <summary>
        /// Handles one mailbox message and hands the updated state to CollectResponses. The list of received
        /// datagrams lives only in the Received field of this closure, never in shared mutable
        /// state, so only the mailbox's own processing loop reads or changes it.
        /// </summary>
        internal class CollectorMailboxLoop<TResult> : FSharpFunc<CollectorMsg, FSharpAsync<TResult>>
        {
            /// <summary>
            /// Mailbox whose messages this loop consumes; it is passed on so the next iteration
            /// reads from the same inbox.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpMailboxProcessor<CollectorMsg> inbox;
            /// <summary>
            /// Datagrams collected so far, newest first, because each Add prepends.
            /// </summary>
            public FSharpList<byte[]> Received;
            internal CollectorMailboxLoop(FSharpMailboxProcessor<CollectorMsg> inbox, FSharpList<byte[]> received)
            {
                this.inbox = inbox;
                this.Received = received;
            }
            /// <summary>
            /// Handles one message and returns the next iteration of Api.CollectResponses. Get
            /// replies and keeps the list unchanged. Add continues with the datagram prepended. For
            /// example, with Received = [b1], an Add of b2 continues with [b2; b1].
            /// </summary>
            public override FSharpAsync<TResult> Invoke(CollectorMsg msg)
            {
                if (msg is CollectorMsg.Get)
                {
                    CollectorMsg.Get get = (CollectorMsg.Get)msg;
                    FSharpAsyncReplyChannel<FSharpList<byte[]>> replyChannel = get.item;
                    // The reply is sent before looping so the caller waiting on Get resumes. The
                    // list is not cleared, so a later Get returns all datagrams gathered,
                    // including those already returned.
                    replyChannel.Reply(this.Received);
                    return Api.CollectResponses<TResult>(this.inbox, this.Received);
                }
                CollectorMsg.Add add = (CollectorMsg.Add)msg;
                byte[] datagram = add.item;
                return Api.CollectResponses<TResult>(this.inbox, FSharpList<byte[]>.Cons(datagram, this.Received));
            }
        }
        /// <summary>
        /// Delayed step of the mailbox loop: when run, it waits for the next message and binds it
        /// to a CollectorMailboxLoop that carries the same Received list.
        /// </summary>
        internal class CollectorReceiveStep<TResult> : FSharpFunc<Unit, FSharpAsync<TResult>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpMailboxProcessor<CollectorMsg> inbox;
            public FSharpList<byte[]> Received;
            internal CollectorReceiveStep(FSharpMailboxProcessor<CollectorMsg> inbox, FSharpList<byte[]> received)
            {
                this.inbox = inbox;
                this.Received = received;
            }
            public override FSharpAsync<TResult> Invoke(Unit unitVar)
            {
                // Receive is called with no explicit timeout. The list passes only through closure
                // fields, so each iteration sees the state that the previous one produced.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Bind<CollectorMsg, TResult>(this.inbox.Receive(null), new CollectorMailboxLoop<TResult>(this.inbox, this.Received));
            }
        }
        /// <summary>
        /// Mailbox body: it starts Api.CollectResponses on the inbox with an empty list, so the
        /// first Get before any Add gets an empty list.
        /// </summary>
        [Serializable]
        internal class CollectorStartStep : FSharpFunc<FSharpMailboxProcessor<CollectorMsg>, FSharpAsync<Unit>>
        {
            internal CollectorStartStep() { }
            public override FSharpAsync<Unit> Invoke(FSharpMailboxProcessor<CollectorMsg> inbox)
            {
                return Api.CollectResponses<Unit>(inbox, FSharpList<byte[]>.Empty);
            }
        }
        /// <summary>
        /// Constant predicate that ignores its unit input and always returns true.
        /// </summary>
        [Serializable]
        internal class AlwaysTrueFilter : FSharpFunc<Unit, bool>
        {
            internal AlwaysTrueFilter() { }
            public override bool Invoke(Unit unitVar)
            {
                return true;
            }
        }
        /// <summary>
        /// Handler for one received UDP result: it posts the payload bytes to the collector mailbox
        /// and ignores the sender endpoint.
        /// </summary>
        internal class DatagramCollector : FSharpFunc<Tuple<byte[], IPEndPoint>, FSharpAsync<Unit>>
        {
            public FSharpMailboxProcessor<CollectorMsg> collector;
            internal DatagramCollector(FSharpMailboxProcessor<CollectorMsg> collector)
            {
                this.collector = collector;
            }
            public override FSharpAsync<Unit> Invoke(Tuple<byte[], IPEndPoint> received)
            {
                // Zero-length datagrams are dropped, so the collected list never holds an empty
                // array.
                if (received.Item1.Length > 0)
                {
                    // Post queues the message and returns at once, so the handler does not wait
                    // for the mailbox to process it.
                    this.collector.Post(CollectorMsg.NewAdd(received.Item1));
                    return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                }
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
            }
        }
        internal partial class UdpReceiveLoop : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            /// <summary>
            /// Endpoint captured together with the UDP client for the receive loop.
            /// </summary>
            public IPEndPoint endpoint;
            public UdpClient udp;
            /// <summary>
            /// Mailbox that gathers the datagrams the loop receives.
            /// </summary>
            public FSharpMailboxProcessor<CollectorMsg> collector;
            internal UdpReceiveLoop(IPEndPoint endpoint, UdpClient udp, FSharpMailboxProcessor<CollectorMsg> collector)
            {
                this.endpoint = endpoint;
                this.udp = udp;
                this.collector = collector;
            }
        }
    }
}
