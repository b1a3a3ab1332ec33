/*
 * Prepares SNMP requests, checks them and sends them over UDP. Request lists come from the shared
 * helpers and are wrapped as Good or Bad by a chain of validation steps, where a Bad result skips
 * every later step. V3 requests carry security data built from device credentials. That data sets
 * up an SnmpSharpNet packet, and MatchV3Response uses such a packet to decode a reply that matches
 * a request by message id. The async entry points only defer their work into workflow objects, so
 * nothing touches the network until the returned async is run.
 */
using AlveNix.Cag.Common.NetworkMonitoring;
using App.Snmp;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SnmpSharpNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Collections;
using Microsoft.FSharp.Reflection;

namespace Snmp
{
    public static partial class Api
    {
        [CompilationArgumentCounts(new int[] { 1, 2 })]
        public static FSharpAsync<int> SendBytesAsync(
              UdpClient @this
            , byte[] bytes
            , IPEndPoint toEndPoint
            )
        {
            // Adapts the UdpClient Begin/End send pair into an F# async whose result is the byte
            // count. The null option means no cancel action is registered.
            return FSharpAsync.FromBeginEnd<int>(
                new SendBeginFunc(@this, bytes, toEndPoint),
                new SendEndFunc(@this),
                (FSharpOption<FSharpFunc<Unit, Unit>>)null);
        }

        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static FSharpAsync<Tuple<byte[], IPEndPoint>> ReceiveBytesAsync(
              UdpClient @this
            , IPEndPoint fromEndPoint
            )
        {
            // Delay defers the receive until the async is started, and each start begins a new
            // receive.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Tuple<byte[], IPEndPoint>>(new ReceiveWorkflow(@this, fromEndPoint));
        }

        public static FSharpOption<a> stringOption<a>(
              a s
            )
        {
            // A reference null becomes None, which F# represents as null. For a value-type
            // argument the boxed value is never null, so the result is always Some.
            if (object.ReferenceEquals(s, null))
            {
                return null;
            }
            return FSharpOption<a>.Some(s);
        }

        /// <summary>
        /// Chooses the richest security level the supplied strings allow. With user, password and
        /// key it builds Privacy; with user and password it builds Authorization; with only a user
        /// it builds Username. Example: user "u", password null, key "k" matches none of these and
        /// falls through to Unknown.
        /// </summary>
        public static V3SecurityData createV3SecurityData(
              SnmpDeviceStruct s
            )
        {
            FSharpOption<string> user = stringOption<string>(s.V3User);
            FSharpOption<string> password = stringOption<string>(s.V3Password);
            FSharpOption<string> encryptionKey = stringOption<string>(s.V3EncryptionKey);
            if (user != null)
            {
                if (password != null)
                {
                    if (encryptionKey != null)
                    {
                        return V3SecurityData.NewPrivacy(V3Username.NewV3Username(s.V3User), V3Password.NewV3Password(s.V3Password), s.Authentication, V3EncryptionKey.NewV3EncryptionKey(s.V3EncryptionKey), s.Encryption);
                    }
                    return V3SecurityData.NewAuthorization(V3Username.NewV3Username(s.V3User), V3Password.NewV3Password(s.V3Password), s.Authentication);
                }
                if (encryptionKey == null)
                {
                    return V3SecurityData.NewUsername(V3Username.NewV3Username(s.V3User));
                }
            }
            // Unknown keeps each field that was present, mapped through its parser, so later steps
            // can see which parts were supplied.
            return V3SecurityData.NewUnknown(
                OptionModule.Bind<string, V3Username>(new UsernameParser(), stringOption<string>(s.V3User)),
                OptionModule.Bind<string, V3Password>(new PasswordParser(), stringOption<string>(s.V3Password)),
                OptionModule.Bind<string, V3EncryptionKey>(new EncryptionKeyParser(), stringOption<string>(s.V3EncryptionKey)));
        }

        /// <summary>
        /// Exposes the helper's parser as a function value from a string to a list of requests.
        /// </summary>
        static public FSharpFunc<string, FSharpList<Request>> Deserialize
        {
            get
            {
                return SnmpHelpers.ParseRequests;
            }
        }

        public static IdInfo GetRequestIdentity(
              Request request
            )
        {
            // Any request that is not V3 is cast as V2. A null request passes the type test, and
            // reading .item then throws NullReferenceException.
            if (request is Request.V3Request)
            {
                return ((Request.V3Request)request).item.idInfoValue;
            }
            return ((Request.V2Request)request).item.idInfoValue;
        }

        public static FSharpOption<MonitorData> GetRequestData(
              Request request
            )
        {
            if (request is Request.V3Request)
            {
                return ((Request.V3Request)request).item.monitorDataValue;
            }
            return ((Request.V2Request)request).item.monitorDataValue;
        }

        /// <summary>
        /// The wrapped request is returned whether it was marked Good or Bad, so the validation
        /// verdict is dropped. UnwrapRequest below does the same.
        /// </summary>
        public static Request GetRequest(
              ValidatedRequest validatedRequest
            )
        {
            if (validatedRequest is ValidatedRequest.Bad)
            {
                return ((ValidatedRequest.Bad)validatedRequest).item;
            }
            return ((ValidatedRequest.Good)validatedRequest).item;
        }

        static public FSharpFunc<ValidatedRequest, FSharpOption<MonitorData>> GetValidatedRequestData
        {
            get
            {
                return SnmpHelpers.MonitorDataFilter;
            }
        }

        /// <summary>
        /// Two-track binding: once a request is Bad, later switch functions are skipped and it
        /// stays Bad. A Good request is unwrapped and the switch function's result replaces it.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1 })]
        public static ValidatedRequest bind(
              FSharpFunc<Request, ValidatedRequest> switchFunction
            , ValidatedRequest twoTrackInput
            )
        {
            if (twoTrackInput is ValidatedRequest.Bad)
            {
                return ValidatedRequest.NewBad(((ValidatedRequest.Bad)twoTrackInput).item);
            }
            return switchFunction.Invoke(((ValidatedRequest.Good)twoTrackInput).item);
        }

        /// <summary>
        /// Only literal IP addresses pass. IPAddress.TryParse accepts IPv4 and IPv6 text, while a
        /// host name or a null value returns false and gives Bad.
        /// </summary>
        public static ValidatedRequest ValidateIP(
              Request r
            )
        {
            IdInfo idInfo = GetRequestIdentity(r);
            IPAddress address;
            if (IPAddress.TryParse(idInfo.ipValue, out address))
            {
                return ValidatedRequest.NewGood(r);
            }
            return ValidatedRequest.NewBad(r);
        }

        /// <summary>
        /// A request fails this check when it has no monitor data, or when its OID is null or
        /// empty.
        /// </summary>
        public static ValidatedRequest ValidateOID(
              Request r
            )
        {
            FSharpOption<MonitorData> option = GetRequestData(r);
            if (option != null)
            {
                MonitorData data = option.Value;
                if (string.IsNullOrEmpty(data.oidValue))
                {
                    return ValidatedRequest.NewBad(r);
                }
                return ValidatedRequest.NewGood(r);
            }
            return ValidatedRequest.NewBad(r);
        }

        public static ValidatedRequest ValidateV3SecurityData(
              Request r
            )
        {
            if (r is Request.V3Request)
            {
                V3RequestData data = ((Request.V3Request)r).item;
                // A V3 request whose security union carries tag 3 is Bad; every other V3 request
                // is Good.
                if (data.securityValue.Tag == 3)
                {
                    return ValidatedRequest.NewBad(r);
                }
                return ValidatedRequest.NewGood(r);
            }
            // V2 requests have no V3 security data to check, so they always pass this step.
            return ValidatedRequest.NewGood(r);
        }

        /// <summary>
        /// Builds one request-to-ValidatedRequest function from four stages. Each stage is wrapped
        /// in a binder before it is chained onto the composed function so far, so a Bad result from
        /// an earlier stage is carried through unchanged. Only the last stage captures
        /// apiCallFilter.
        /// </summary>
        public static FSharpFunc<Request, ValidatedRequest> Validate(
              ApiCallFilter apiCallFilter
            )
        {
            FSharpFunc<Request, ValidatedRequest> withGoodTrack = new ValidationSeed();
            FSharpFunc<ValidatedRequest, ValidatedRequest> partialArg0 = new SwitchBinderA(withGoodTrack);
            FSharpFunc<Request, ValidatedRequest> composedSwitch = new IpValidationStep(partialArg0);
            FSharpFunc<Request, ValidatedRequest> withV3Track = new V3SecurityValidator();
            FSharpFunc<ValidatedRequest, ValidatedRequest> partialArg0_1 = new SwitchBinderA(withV3Track);
            FSharpFunc<Request, ValidatedRequest> composedSwitch_1 = new RequestPipelineA(composedSwitch, partialArg0_1);
            FSharpFunc<Request, ValidatedRequest> withEnabledTrack = new EnabledValidator();
            FSharpFunc<ValidatedRequest, ValidatedRequest> partialArg0_2 = new SwitchBinderB(withEnabledTrack);
            FSharpFunc<Request, ValidatedRequest> composedSwitch_2 = new RequestPipelineB(composedSwitch_1, partialArg0_2);
            FSharpFunc<Request, ValidatedRequest> withApiFilter = new PlatformUidValidator(apiCallFilter);
            FSharpFunc<ValidatedRequest, ValidatedRequest> partialArg0_3 = new SwitchBinderC(withApiFilter);
            return new RequestPipelineC(composedSwitch_2, partialArg0_3);
        }

        public static bool IsV3Request(
              Request request
            )
        {
            // The test is "not V2", so any value that is not a V2Request reports true.
            return !(request is Request.V2Request);
        }

        public static bool IsValid(
              ValidatedRequest validatedRequest
            )
        {
            // Anything that is not Bad counts as valid.
            return !(validatedRequest is ValidatedRequest.Bad);
        }

        public static Request UnwrapRequest(
              ValidatedRequest validatedRequest
            )
        {
            if (validatedRequest is ValidatedRequest.Bad)
            {
                return ((ValidatedRequest.Bad)validatedRequest).item;
            }
            return ((ValidatedRequest.Good)validatedRequest).item;
        }

        /// <summary>
        /// For each element of seq1, searches seq2 with a predicate built from f1, f2 and that
        /// element. The element is paired with the first match, or with None when nothing matches.
        /// Pairs are consed onto res, so the output is reversed. Example: seq1 [x; y] with res
        /// empty gives [(y, …); (x, …)]. seq2 is enumerated again for every element of seq1.
        /// </summary>
        [CompilationArgumentCounts(new int[]
        {
              1
            , 1
            , 1
            , 1
            , 1
        })]
        public static FSharpList<Tuple<a, FSharpOption<c>>> marryUp<a, b, c>(
              FSharpList<a> seq1
            , FSharpFunc<a, b> f1
            , IEnumerable<c> seq2
            , FSharpFunc<c, b> f2
            , FSharpList<Tuple<a, FSharpOption<c>>> res
            )
        {
            // TailOrNull is null only on the empty list, so the loop ends after the last element.
            while ((seq1.TailOrNull != null))
            {
                FSharpList<a> tail = seq1.TailOrNull;
                a h = seq1.HeadOrDefault;
                FSharpOption<c> v = SeqModule.TryFind<c>(new ProjectionEquality<c, a, b>(f1, f2, h), seq2);
                if (v == null)
                {
                    res = FSharpList<Tuple<a, FSharpOption<c>>>.Cons(Tuple.Create<a, FSharpOption<c>>(h, null), res);
                }
                else
                {
                    c b_value = v.Value;
                    res = FSharpList<Tuple<a, FSharpOption<c>>>.Cons(Tuple.Create<a, FSharpOption<c>>(h, FSharpOption<c>.Some(b_value)), res);
                }
                seq1 = tail;
            }
            return res;
        }

        /// <summary>
        /// Exposes the helper's list transform that is applied to whole request lists.
        /// </summary>
        static public FSharpFunc<FSharpList<Request>, FSharpList<Request>> AssignID
        {
            get
            {
                return SnmpHelpers.RequestTransform;
            }
        }

        internal static FSharpAsync<b> CollectResponses<b>(
              FSharpMailboxProcessor<CollectorMsg> inbox
            , FSharpList<byte[]> responseFragments
            )
        {
            // Defers waiting on the collector mailbox; responseFragments holds the fragments
            // gathered so far.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<b>(new CollectorReceiveStep<b>(inbox, responseFragments));
        }

        internal static FSharpAsync<Unit> SendDatagramAsync(
              UdpClient udp
            , byte[] bytes
            , IPEndPoint endPoint
            )
        {
            // Wraps a single datagram send so it can be started alongside others.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new SendDatagramWorkflow(udp, bytes, endPoint));
        }

        internal static FSharpAsync<Unit> RunAllAsync(
              IEnumerable<FSharpAsync<Unit>> sends
            )
        {
            // Defers running the given send workflows until the returned async is started.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<Unit>(new RunAllWorkflow(sends));
        }

        /// <summary>
        /// Defers the listen loop. The pending map is keyed by int, and results is the list built
        /// up while responses arrive.
        /// </summary>
        internal static FSharpAsync<FSharpList<a>> ListenForResponsesAsync<a>(
              FSharpFunc<byte[], FSharpOption<Tuple<int, a>>> dec
            , UdpClient udp
            , FSharpMailboxProcessor<CollectorMsg> collector
            , CancellationTokenSource listenCancel
            , Stopwatch timer
            , FSharpMap<int, FSharpAsync<Unit>> pending
            , FSharpList<a> results
            )
        {
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<FSharpList<a>>(new ListenWorkflow<a>(dec, udp, collector, listenCancel, timer, pending, results));
        }

        [CompilationArgumentCounts(new int[]
        {
              1
            , 1
            , 1
        })]
        public static FSharpAsync<FSharpList<a>> Send<a>(
              FSharpList<Request> requests
            , FSharpFunc<Request, byte[]> enc
            , FSharpFunc<byte[], FSharpOption<Tuple<int, a>>> dec
            )
        {
            // Defers the whole exchange. Requests are turned into bytes with enc, and replies are
            // turned back into values with dec, which may return None for bytes it cannot use.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<FSharpList<a>>(new SendWorkflow<a>(requests, enc, dec));
        }

        public static AuthenticationDigests mapAuthenticationType(
              SnmpAuth auth
            )
        {
            // Converts the app's auth enum to the SnmpSharpNet digest enum.
            switch (auth)
            {
                case SnmpAuth.MD5:
                    return AuthenticationDigests.MD5;
                case SnmpAuth.SHA1:
                    return AuthenticationDigests.SHA1;
                case SnmpAuth.None:
                    return AuthenticationDigests.None;
                default:
                    // Any auth value not listed above maps to MD5.
                    return AuthenticationDigests.MD5;
            }
        }

        public static PrivacyProtocols mapEncryptionType(
              SnmpEnc encryption
            )
        {
            // Converts the app's encryption enum to the SnmpSharpNet privacy enum.
            switch (encryption)
            {
                case SnmpEnc.DES:
                    return PrivacyProtocols.DES;
                case SnmpEnc.AES128:
                    return PrivacyProtocols.AES128;
                case SnmpEnc.AES192:
                    return PrivacyProtocols.AES192;
                case SnmpEnc.AES256:
                    return PrivacyProtocols.AES256;
                case SnmpEnc.TripleDES:
                    return PrivacyProtocols.TripleDES;
                case SnmpEnc.None:
                    return PrivacyProtocols.None;
                default:
                    // Any encryption value not listed above maps to DES.
                    return PrivacyProtocols.DES;
            }
        }

        /// <summary>
        /// Sets the packet's security level from the request's security case, passing strings as
        /// UTF-8 bytes. Username gives no auth and no privacy, Authorization gives auth only, and
        /// Privacy gives auth and privacy. Any other case returns the packet as constructed.
        /// </summary>
        public static SnmpV3Packet createV3Packet(
              V3RequestData v3RequestData
            )
        {
            SnmpV3Packet packet = new SnmpV3Packet();
            V3SecurityData security = v3RequestData.securityValue;
            if (security is V3SecurityData.Username)
            {
                V3SecurityData.Username username = (V3SecurityData.Username)security;
                packet.NoAuthNoPriv(Encoding.UTF8.GetBytes(username.item.item));
            }
            else if (security is V3SecurityData.Authorization)
            {
                V3SecurityData.Authorization authorization = (V3SecurityData.Authorization)security;
                packet.authNoPriv(
                    Encoding.UTF8.GetBytes(authorization.item1.item),
                    Encoding.UTF8.GetBytes(authorization.item2.item),
                    mapAuthenticationType(authorization.item3));
            }
            else if (security is V3SecurityData.Privacy)
            {
                V3SecurityData.Privacy privacy = (V3SecurityData.Privacy)security;
                packet.authPriv(
                    Encoding.UTF8.GetBytes(privacy.item1.item),
                    Encoding.UTF8.GetBytes(privacy.item2.item),
                    mapAuthenticationType(privacy.item3),
                    Encoding.UTF8.GetBytes(privacy.item4.item),
                    mapEncryptionType(privacy.item5));
            }
            return packet;
        }

        internal static FSharpOption<Tuple<int, SnmpPacket>> MatchV3Response(
              FSharpList<Request> valid
            , byte[] bytes
            , Unit unitVar
            )
        {
            // Reads only the header first, so the message id is available before the full decode,
            // which needs the matching request's credentials.
            SnmpV3Packet sp = new SnmpV3Packet();
            sp.GetUSM(bytes, bytes.Length);
            int messageId = sp.MessageId;
            // Looks up a request in valid with a predicate built from the reply's message id. When
            // no request is found, or the match is not a V3 request, the result is None.
            FSharpOption<Request> v = ListModule.TryFind<Request>(new MatchMessageId(messageId), valid);
            if (v == null)
            {
                return null;
            }
            Request r = v.Value;
            if (!(r is Request.V3Request))
            {
                return null;
            }
            V3RequestData v3Request = ((Request.V3Request)r).item;
            SnmpV3Packet v3Packet = createV3Packet(v3Request);
            // The agent engine values must be present on the request. If agentEngineValue is None,
            // .Value throws here, outside the try, and the exception reaches the caller.
            v3Packet.SetEngineTime(v3Request.agentEngineValue.Value.engineBootsValue, v3Request.agentEngineValue.Value.engineTimeValue);
            v3Packet.MaxMessageSize = v3Request.agentEngineValue.Value.engineSizeValue;
            v3Packet.USM.EngineId.Set(v3Request.agentEngineValue.Value.engineIdValue.ToArray());
            // The context engine id is set to the same bytes as the USM engine id.
            v3Packet.ScopedPdu.ContextEngineId.Set(v3Packet.USM.EngineId.ToArray());
            // Any decode failure becomes None instead of an exception, so the caller cannot tell a
            // bad reply from one that did not match.
            try
            {
                v3Packet.decode(bytes, bytes.Length);
                return FSharpOption<Tuple<int, SnmpPacket>>.Some(Tuple.Create<int, SnmpPacket>(v3Packet.MessageId, v3Packet));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static FSharpAsync<FSharpList<Tuple<ValidatedRequest, FSharpOption<SnmpPacket>>>> NetworkResults(
              FSharpList<ValidatedRequest> validatedRequests
            )
        {
            // Defers the network work for the validated list until the async is started. The
            // result pairs each validated request with a packet, or with None when there is no
            // packet.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<FSharpList<Tuple<ValidatedRequest, FSharpOption<SnmpPacket>>>>(new NetworkResultsWorkflow(validatedRequests));
        }

        public static FSharpAsync<FSharpList<ValidatedRequest>> DiscoverV3(
              FSharpList<ValidatedRequest> validatedRequests
            )
        {
            // Defers the V3 discovery step over the validated list, which returns a list of the
            // same type.
            return ExtraTopLevelOperators.DefaultAsyncBuilder.Delay<FSharpList<ValidatedRequest>>(new DiscoverV3Workflow(validatedRequests));
        }

        /// <summary>
        /// Gives a printable runtime type name for diagnostics. GetType reports the actual object's
        /// type rather than the static type, and null gives the text "null".
        /// </summary>
        public static string safeToType<a>(
              a o
            )
            where a : class
        {
            if (o != null)
            {
                return o.GetType().ToString();
            }
            return "null";
        }
    }
}
