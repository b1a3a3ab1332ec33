/*
 * Polls SNMP agents over UDP. SendWorkflow encodes every request and sends it from one shared
 * socket. A receive loop hands each incoming datagram to a collector mailbox, and ListenWorkflow
 * polls that collector to pick out answers by id. ListenWorkflow also resends the unanswered
 * requests near each second boundary and stops when all are answered or time runs out.
 * DiscoverV3Workflow and NetworkResultsWorkflow each give Api.Send an encoder and a decoder. The
 * first fetches every V3 agent's engine data and folds it back into the rows through
 * ApplyDiscovery; the second sends the GETs and pairs each row with its reply.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using SnmpSharpNet;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Snmp
{
    public static partial class Api
    {
        /// <summary>
        /// The begin half of a Begin/End send pair: it starts an asynchronous send of the whole
        /// buffer to toEndPoint and passes on the callback and state it is given.
        /// </summary>
        internal class SendBeginFunc : FSharpFunc<Tuple<AsyncCallback, object>, IAsyncResult>
        {
            public UdpClient udp;
            public byte[] bytes;
            public IPEndPoint toEndPoint;
            internal SendBeginFunc(UdpClient udp, byte[] bytes, IPEndPoint toEndPoint)
            {
                this.udp = udp;
                this.bytes = bytes;
                this.toEndPoint = toEndPoint;
            }
            public override IAsyncResult Invoke(Tuple<AsyncCallback, object> tupledArg)
            {
                return this.udp.BeginSend(this.bytes, this.bytes.Length, this.toEndPoint, tupledArg.Item1, tupledArg.Item2);
            }
        }

        /// <summary>
        /// The end half: it completes the send and gives the number of bytes that went out.
        /// </summary>
        internal class SendEndFunc : FSharpFunc<IAsyncResult, int>
        {
            public UdpClient udp;
            internal SendEndFunc(UdpClient udp)
            {
                this.udp = udp;
            }
            public override int Invoke(IAsyncResult result)
            {
                return this.udp.EndSend(result);
            }
        }

        /// <summary>
        /// Waits for one datagram. The receive is bound to the workflow's cancellation token, so
        /// cancelling the receive loop ends it quietly before the socket is closed.
        /// </summary>
        internal class ReceiveWorkflow : FSharpFunc<Unit, FSharpAsync<Tuple<byte[], IPEndPoint>>>
        {
            public UdpClient udp;
            public IPEndPoint fromEndPoint;
            internal ReceiveWorkflow(UdpClient udp, IPEndPoint fromEndPoint)
            {
                this.udp = udp;
                this.fromEndPoint = fromEndPoint;
            }
            public override FSharpAsync<Tuple<byte[], IPEndPoint>> Invoke(Unit unitVar)
            {
                UdpClient udp = this.udp;
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Bind<CancellationToken, Tuple<byte[], IPEndPoint>>(FSharpAsync.CancellationToken, FSharpFunc<CancellationToken, FSharpAsync<Tuple<byte[], IPEndPoint>>>.FromConverter(token => FSharpAsync.AwaitTask<Tuple<byte[], IPEndPoint>>(ReceiveTask(udp, token))));
            }
        }

        /// <summary>
        /// Awaits the next datagram on the socket and gives its payload with the sender's address
        /// and port. Cancelling token ends the wait with an OperationCanceledException instead of a
        /// result.
        /// </summary>
        internal static async Task<Tuple<byte[], IPEndPoint>> ReceiveTask(UdpClient udp, CancellationToken token)
        {
            UdpReceiveResult received = await udp.ReceiveAsync(token);
            return Tuple.Create<byte[], IPEndPoint>(received.Buffer, received.RemoteEndPoint);
        }

        internal partial class UdpReceiveLoop
        {
            /// <summary>
            /// Hands every datagram to the collector until the loop is cancelled.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                // The loop condition never turns false, so only cancelling the token it runs under
                // stops it. ListenWorkflow does that once it is done. Each pass receives one
                // datagram and passes it to DatagramCollector.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.While(new AlwaysTrueFilter(), ExtraTopLevelOperators.DefaultAsyncBuilder.Bind<Tuple<byte[], IPEndPoint>, Unit>(Api.ReceiveBytesAsync(this.udp, this.endpoint), new DatagramCollector(this.collector)));
            }
        }

        internal class SendDatagramWorkflow : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public UdpClient udp;
            public byte[] bytes;
            public IPEndPoint endPoint;
            internal SendDatagramWorkflow(UdpClient udp, byte[] bytes, IPEndPoint endPoint)
            {
                this.udp = udp;
                this.bytes = bytes;
                this.endPoint = endPoint;
            }
            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                // The byte count from the send is dropped; each send is run only for its effect.
                return FSharpAsync.Ignore<int>(Api.SendBytesAsync(this.udp, this.bytes, this.endPoint));
            }
        }

        internal class RunAllWorkflow : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public IEnumerable<FSharpAsync<Unit>> sends;
            internal RunAllWorkflow(IEnumerable<FSharpAsync<Unit>> sends)
            {
                this.sends = sends;
            }
            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                // Every send runs at the same time, and the workflow completes once all of them
                // have; their unit results are thrown away.
                return FSharpAsync.Ignore<Unit[]>(FSharpAsync.Parallel<Unit>(this.sends));
            }
        }

        /// <summary>
        /// One poll of the collector. pending holds the sends of the requests still unanswered, by
        /// id; results the answers so far. Ends when pending is empty or about 3 seconds have
        /// passed, and sends pending again at each second boundary.
        /// </summary>
        internal class ListenWorkflow<a> : FSharpFunc<Unit, FSharpAsync<FSharpList<a>>>
        {
            public FSharpFunc<byte[], FSharpOption<Tuple<int, a>>> dec;
            public UdpClient udp;
            public FSharpMailboxProcessor<CollectorMsg> collector;
            public CancellationTokenSource listenCancel;
            public Stopwatch timer;
            public FSharpMap<int, FSharpAsync<Unit>> pending;
            public FSharpList<a> results;
            internal ListenWorkflow(FSharpFunc<byte[], FSharpOption<Tuple<int, a>>> dec, UdpClient udp, FSharpMailboxProcessor<CollectorMsg> collector, CancellationTokenSource listenCancel, Stopwatch timer, FSharpMap<int, FSharpAsync<Unit>> pending, FSharpList<a> results)
            {
                this.dec = dec;
                this.udp = udp;
                this.collector = collector;
                this.listenCancel = listenCancel;
                this.timer = timer;
                this.pending = pending;
                this.results = results;
            }
            public override FSharpAsync<FSharpList<a>> Invoke(Unit unitVar)
            {
                // These locals are narrowed and passed to the next pass, while the fields keep
                // what this pass began with.
                FSharpMap<int, FSharpAsync<Unit>> pending = this.pending;
                FSharpList<a> results = this.results;
                // Asks the collector for every datagram received so far and blocks, with no
                // timeout, until it replies.
                FSharpList<byte[]> received = this.collector.PostAndReply<FSharpList<byte[]>>(FSharpFunc<FSharpAsyncReplyChannel<FSharpList<byte[]>>, CollectorMsg>.FromConverter(CollectorMsg.NewGet), null);
                foreach (byte[] datagram in received)
                {
                    // The collector keeps every datagram, so answers already taken are met again
                    // and dropped here.
                    FSharpOption<Tuple<int, a>> answer = this.dec.Invoke(datagram);
                    // A datagram is skipped if it fails to decode or if its id is no longer
                    // pending, whether already answered or never sent. A repeated reply therefore
                    // adds only one result.
                    if (answer != null && pending.ContainsKey(answer.Value.Item1))
                    {
                        pending = pending.Remove(answer.Value.Item1);
                        // Cons puts each new answer at the front, so results come out newest
                        // first.
                        results = FSharpList<a>.Cons(answer.Value.Item2, results);
                    }
                }
                if (pending.IsEmpty || this.timer.ElapsedMilliseconds >= 3000)
                {
                    // Cancelling first stops the receive loop and the collector, which both run on
                    // this token, before the socket they share is closed.
                    this.listenCancel.Cancel();
                    this.udp.Close();
                    return ExtraTopLevelOperators.DefaultAsyncBuilder.Return<FSharpList<a>>(results);
                }
                // Example: at 1930 ms elapsed untilNextSecond is 70, so this pass sleeps 70 ms to
                // land on 2000 and then resends what is still pending. At 1500 ms it is 500, so
                // the pass sleeps 50 ms and just polls again.
                long untilNextSecond = 1000 - this.timer.ElapsedMilliseconds % 1000;
                bool resend = untilNextSecond <= 100;
                FSharpAsync<Unit> wait = FSharpAsync.Sleep(resend ? (int)untilNextSecond : 50);
                FSharpAsync<Unit> again = resend ? SendAll(pending) : ExtraTopLevelOperators.DefaultAsyncBuilder.Zero();
                // First the sleep, then the optional resend, then a fresh pass with the narrowed
                // pending map and the results so far. Only the check above ends this recursion.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Combine<FSharpList<a>>(wait, ExtraTopLevelOperators.DefaultAsyncBuilder.Combine<FSharpList<a>>(again, Api.ListenForResponsesAsync<a>(this.dec, this.udp, this.collector, listenCancel, this.timer, pending, results)));
            }
        }

        /// <summary>
        /// Sends each request once from one socket on an ephemeral port, to UDP port 161 of its IP,
        /// and listens for the answers.
        /// </summary>
        internal class SendWorkflow<a> : FSharpFunc<Unit, FSharpAsync<FSharpList<a>>>
        {
            public FSharpList<Request> requests;
            public FSharpFunc<Request, byte[]> enc;
            public FSharpFunc<byte[], FSharpOption<Tuple<int, a>>> dec;
            internal SendWorkflow(FSharpList<Request> requests, FSharpFunc<Request, byte[]> enc, FSharpFunc<byte[], FSharpOption<Tuple<int, a>>> dec)
            {
                this.requests = requests;
                this.enc = enc;
                this.dec = dec;
            }
            public override FSharpAsync<FSharpList<a>> Invoke(Unit unitVar)
            {
                // Port 0 lets the system choose the local port, and replies come back to that
                // port.
                UdpClient udp = new UdpClient(0);
                CancellationTokenSource listenCancel = new CancellationTokenSource();
                // The collector and the receive loop both run under listenCancel and are started
                // before any send is run.
                FSharpMailboxProcessor<CollectorMsg> collector = FSharpMailboxProcessor<CollectorMsg>.Start(new CollectorStartStep(), FSharpOption<CancellationToken>.Some(listenCancel.Token));
                FSharpAsync.Start(new UdpReceiveLoop(new IPEndPoint(IPAddress.Any, 0), udp, collector).Invoke(null), FSharpOption<CancellationToken>.Some(listenCancel.Token));
                FSharpMap<int, FSharpAsync<Unit>> pending = MapModule.Empty<int, FSharpAsync<Unit>>();
                foreach (Request r in this.requests)
                {
                    IdInfo id = GetRequestIdentity(r);
                    // This only builds each send; nothing goes out until SendAll runs it. A later
                    // request with the same id replaces the earlier one in the map, so only the
                    // last is sent and awaited. IPAddress.Parse throws on an IP it cannot read.
                    pending = pending.Add(id.idValue, Api.SendDatagramAsync(udp, this.enc.Invoke(r), new IPEndPoint(IPAddress.Parse(id.ipValue), 161)));
                }
                // The 3 second limit and the resend boundaries are counted from here, just before
                // the first send.
                Stopwatch timer = Stopwatch.StartNew();
                // With no requests, pending is empty, so the first listen pass closes everything
                // and returns an empty list.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Combine<FSharpList<a>>(SendAll(pending), Api.ListenForResponsesAsync<a>(this.dec, udp, collector, listenCancel, timer, pending, FSharpList<a>.Empty));
            }
        }

        /// <summary>
        /// Runs every send of the map, keyed by request id.
        /// </summary>
        internal static FSharpAsync<Unit> SendAll(FSharpMap<int, FSharpAsync<Unit>> sends)
        {
            // Only the sends are taken and the ids play no part here; an empty map gives an empty
            // parallel run.
            return Api.RunAllAsync(MapModule.ToList<int, FSharpAsync<Unit>>(sends).Select(kv => kv.Item2));
        }

        [Serializable]
        internal class MatchMessageId : FSharpFunc<Request, bool>
        {
            public int messageId;
            internal MatchMessageId(int messageId)
            {
                this.messageId = messageId;
            }
            /// <summary>
            /// True for the request whose id equals the message id given at construction.
            /// </summary>
            public override bool Invoke(Request r)
            {
                return GetRequestIdentity(r).idValue == this.messageId;
            }
        }

        /// <summary>
        /// Keeps the Good requests in input order, and with onlyV3 only the V3 ones among them. Bad
        /// requests are left out, so they are never sent.
        /// </summary>
        internal static FSharpList<Request> GoodRequests(FSharpList<ValidatedRequest> validatedRequests, bool onlyV3)
        {
            List<Request> good = new List<Request>();
            foreach (ValidatedRequest v in validatedRequests)
            {
                if (IsValid(v) && (!onlyV3 || IsV3Request(GetRequest(v))))
                {
                    good.Add(GetRequest(v));
                }
            }
            return ListModule.OfSeq<Request>(good);
        }

        /// <summary>
        /// An engine-id discovery: empty user, no authentication, reportable, msgID = the id.
        /// </summary>
        internal static byte[] EncodeDiscovery(Request r)
        {
            SnmpV3Packet packet = new SnmpV3Packet();
            // Uses an empty user name with no authentication and no privacy.
            packet.NoAuthNoPriv(new byte[0]);
            packet.MessageId = GetRequestIdentity(r).idValue;
            // Setting the PDU request-id to the msgID lets either id match the agent's Report.
            packet.Pdu.RequestId = packet.MessageId;
            return packet.encode();
        }

        /// <summary>
        /// The agent's Report carries its engine id, boots, time and max message size.
        /// </summary>
        internal static FSharpOption<Tuple<int, Tuple<int, V3AgentEngineData>>> DecodeDiscovery(byte[] b)
        {
            try
            {
                SnmpV3Packet packet = new SnmpV3Packet();
                // Any failure to decode, including a datagram that is not v3, gives None, and the
                // listener then skips that datagram.
                packet.decode(b, b.Length);
                V3AgentEngineData engine = new V3AgentEngineData(new OctetString(packet.USM.EngineId.ToArray()), packet.USM.EngineBoots, packet.USM.EngineTime, packet.MaxMessageSize);
                // The message id appears twice. The outer copy is matched against pending; the
                // inner copy stays in the result so ApplyDiscovery can find the engine by request
                // id.
                return FSharpOption<Tuple<int, Tuple<int, V3AgentEngineData>>>.Some(Tuple.Create(packet.MessageId, Tuple.Create(packet.MessageId, engine)));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A GET of the request's OID: SNMPv2c with the community, or SNMPv3 with the request's
        /// security and the discovered engine. The id is the request-id (and the v3 msgID).
        /// </summary>
        internal static byte[] EncodeGet(Request r)
        {
            IdInfo id = GetRequestIdentity(r);
            SnmpPacket packet;
            if (r is Request.V3Request)
            {
                V3RequestData data = ((Request.V3Request)r).item;
                // Needs the engine data that ApplyDiscovery attaches; every V3 request still Good
                // after ApplyDiscovery has it.
                V3AgentEngineData engine = data.agentEngineValue.Value;
                SnmpV3Packet v3Packet = createV3Packet(data);
                // Boots, time, maximum size and engine id all come from the agent's discovery
                // Report. The engine id serves as both the USM engine id and the context engine
                // id.
                v3Packet.SetEngineTime(engine.engineBootsValue, engine.engineTimeValue);
                v3Packet.MaxMessageSize = engine.engineSizeValue;
                v3Packet.USM.EngineId.Set(engine.engineIdValue.ToArray());
                v3Packet.ScopedPdu.ContextEngineId.Set(engine.engineIdValue.ToArray());
                // The context name is set only when the device has one.
                if (data.contextValue != null)
                {
                    v3Packet.ScopedPdu.ContextName.Set(Encoding.UTF8.GetBytes(data.contextValue.Value));
                }
                v3Packet.MessageId = id.idValue;
                packet = v3Packet;
            }
            else
            {
                FSharpOption<string> community = ((Request.V2Request)r).item.communityValue;
                // A missing community is sent as an empty one.
                packet = new SnmpV2Packet(community == null ? "" : community.Value);
            }
            packet.Pdu.Type = PduType.Get;
            // For v3 this request-id equals the msgID set above, so PacketId finds the same id
            // either way.
            packet.Pdu.RequestId = id.idValue;
            // One variable binding, the OID read from the request's monitor data.
            packet.Pdu.VbList.Add(GetRequestData(r).Value.oidValue);
            return packet.encode();
        }

        /// <summary>
        /// A v2c reply is matched by its request-id; anything else is read as a v3 reply.
        /// </summary>
        internal static FSharpOption<Tuple<int, SnmpPacket>> DecodeResponse(FSharpList<Request> valid, byte[] b)
        {
            SnmpV2Packet packet = new SnmpV2Packet();
            try
            {
                // A successful v2c decode is taken as the reply whatever its request-id;
                // ListenWorkflow drops ids that are not pending.
                packet.decode(b, b.Length);
            }
            catch (Exception)
            {
                // Datagrams that fail the v2c decode go to MatchV3Response, together with the
                // requests that were sent.
                return MatchV3Response(valid, b, null);
            }
            return FSharpOption<Tuple<int, SnmpPacket>>.Some(Tuple.Create<int, SnmpPacket>(packet.Pdu.RequestId, packet));
        }

        /// <summary>
        /// PacketId and RowId are the two keys that marryUp pairs on: the reply's request-id and
        /// the row's request id.
        /// </summary>
        internal static int PacketId(SnmpPacket packet)
        {
            return packet.Pdu.RequestId;
        }

        internal static int RowId(ValidatedRequest v)
        {
            return v.GetRequestIdentity().idValue;
        }

        /// <summary>
        /// Every Good V3 request gets a discovery; one that gets no answer becomes Bad, one that
        /// does gets the agent's engine data. Everything else is kept as it was, in order.
        /// </summary>
        internal class DiscoverV3Workflow : FSharpFunc<Unit, FSharpAsync<FSharpList<ValidatedRequest>>>
        {
            public FSharpList<ValidatedRequest> validatedRequests;
            internal DiscoverV3Workflow(FSharpList<ValidatedRequest> validatedRequests)
            {
                this.validatedRequests = validatedRequests;
            }
            public override FSharpAsync<FSharpList<ValidatedRequest>> Invoke(Unit unitVar)
            {
                FSharpList<ValidatedRequest> validatedRequests = this.validatedRequests;
                // Discovery runs only for Good V3 requests; V2 rows and Bad rows send nothing
                // here.
                FSharpAsync<FSharpList<Tuple<int, V3AgentEngineData>>> discovered = Api.Send<Tuple<int, V3AgentEngineData>>(GoodRequests(validatedRequests, true), FSharpFunc<Request, byte[]>.FromConverter(EncodeDiscovery), FSharpFunc<byte[], FSharpOption<Tuple<int, Tuple<int, V3AgentEngineData>>>>.FromConverter(DecodeDiscovery));
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Bind<FSharpList<Tuple<int, V3AgentEngineData>>, FSharpList<ValidatedRequest>>(discovered, FSharpFunc<FSharpList<Tuple<int, V3AgentEngineData>>, FSharpAsync<FSharpList<ValidatedRequest>>>.FromConverter(engines => ExtraTopLevelOperators.DefaultAsyncBuilder.Return<FSharpList<ValidatedRequest>>(ApplyDiscovery(validatedRequests, engines))));
            }
        }

        internal static FSharpList<ValidatedRequest> ApplyDiscovery(FSharpList<ValidatedRequest> validatedRequests, FSharpList<Tuple<int, V3AgentEngineData>> engines)
        {
            List<ValidatedRequest> result = new List<ValidatedRequest>();
            foreach (ValidatedRequest v in validatedRequests)
            {
                Request r = GetRequest(v);
                if (IsValid(v) && IsV3Request(r))
                {
                    V3RequestData data = ((Request.V3Request)r).item;
                    // TryFind takes the first engine entry whose id matches the row's request id.
                    FSharpOption<Tuple<int, V3AgentEngineData>> engine = ListModule.TryFind<Tuple<int, V3AgentEngineData>>(FSharpFunc<Tuple<int, V3AgentEngineData>, bool>.FromConverter(e => e.Item1 == data.idInfoValue.idValue), engines);
                    // Example: the rows Good V2 id 1, Good V3 id 2 (answered) and Good V3 id 3
                    // (unanswered) become Good V2 id 1, Good V3 id 2 with engine data, and Bad V3
                    // id 3. The rebuilt request keeps every other field.
                    result.Add(engine == null ? ValidatedRequest.NewBad(r) : ValidatedRequest.NewGood(Request.NewV3Request(new V3RequestData(data.idInfoValue, data.monitorDataValue, data.contextValue, data.securityValue, FSharpOption<V3AgentEngineData>.Some(engine.Value.Item2)))));
                }
                else
                {
                    result.Add(v);
                }
            }
            return ListModule.OfSeq<ValidatedRequest>(result);
        }

        /// <summary>
        /// Sends every Good request's GET and pairs each input row with its reply or None, in the
        /// input order.
        /// </summary>
        internal class NetworkResultsWorkflow : FSharpFunc<Unit, FSharpAsync<FSharpList<Tuple<ValidatedRequest, FSharpOption<SnmpPacket>>>>>
        {
            public FSharpList<ValidatedRequest> validatedRequests;
            internal NetworkResultsWorkflow(FSharpList<ValidatedRequest> validatedRequests)
            {
                this.validatedRequests = validatedRequests;
            }
            public override FSharpAsync<FSharpList<Tuple<ValidatedRequest, FSharpOption<SnmpPacket>>>> Invoke(Unit unitVar)
            {
                FSharpList<ValidatedRequest> validatedRequests = this.validatedRequests;
                // Only Good requests are sent. Bad rows still go to marryUp, so they appear in the
                // output, with the ids linking rows to packets.
                FSharpList<Request> good = GoodRequests(validatedRequests, false);
                // The decoder gets the same good list, which it passes on for matching v3 replies.
                FSharpAsync<FSharpList<SnmpPacket>> answers = Api.Send<SnmpPacket>(good, FSharpFunc<Request, byte[]>.FromConverter(EncodeGet), FSharpFunc<byte[], FSharpOption<Tuple<int, SnmpPacket>>>.FromConverter(b => DecodeResponse(good, b)));
                // marryUp starts from an empty accumulator, and its result is reversed before
                // being returned.
                return ExtraTopLevelOperators.DefaultAsyncBuilder.Bind<FSharpList<SnmpPacket>, FSharpList<Tuple<ValidatedRequest, FSharpOption<SnmpPacket>>>>(answers, FSharpFunc<FSharpList<SnmpPacket>, FSharpAsync<FSharpList<Tuple<ValidatedRequest, FSharpOption<SnmpPacket>>>>>.FromConverter(packets => ExtraTopLevelOperators.DefaultAsyncBuilder.Return<FSharpList<Tuple<ValidatedRequest, FSharpOption<SnmpPacket>>>>(ListModule.Reverse<Tuple<ValidatedRequest, FSharpOption<SnmpPacket>>>(Api.marryUp<ValidatedRequest, int, SnmpPacket>(validatedRequests, FSharpFunc<ValidatedRequest, int>.FromConverter(RowId), packets, FSharpFunc<SnmpPacket, int>.FromConverter(PacketId), FSharpList<Tuple<ValidatedRequest, FSharpOption<SnmpPacket>>>.Empty)))));
            }
        }
    }
}
