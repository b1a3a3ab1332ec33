/*
 * Checks how an evaluated SNMP reply becomes a result, how rule text is parsed and how parsed
 * values are compared. Good and Reply build one matching pair: a validated v2 request for a single
 * monitor, and a v2 packet that answers the monitor's OID. Evaluate runs that pair through
 * Api.evaluateResults, so the value tests take the same path as a full poll. The last test calls
 * Evaluation.test directly.
 */
using System;
using System.Linq;
using AlveNix.Cag.Common.NetworkMonitoring;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using SnmpSharpNet;
using Xunit;

namespace Snmp.Tests
{
    public class EvaluationTests
    {
        /// <summary>
        /// Only the rule text and the monitor's enabled flag vary; the device, community "public"
        /// and monitor OID are fixed, and Reply answers that same OID.
        /// </summary>
        internal static Api.ValidatedRequest Good(string rule, bool enabled = true)
        {
            Api.IdInfo id = new Api.IdInfo(1, 1, 1, "group", "device", true, "127.0.0.10", SnmpVersion.V2, null, null, false, false);
            Api.MonitorData monitor = new Api.MonitorData("1.3.6.1.2.1.1.6.0", "monitor", rule, "description", enabled);
            return Api.ValidatedRequest.NewGood(Api.Request.NewV2Request(new Api.V2RequestData(id, FSharpOption<Api.MonitorData>.Some(monitor), FSharpOption<string>.Some("public"))));
        }

        /// <summary>
        /// The packet's single varbind is set to the given value; wrapping it in Some makes the row
        /// stand for an answered request.
        /// </summary>
        internal static FSharpOption<SnmpPacket> Reply(AsnType value)
        {
            SnmpV2Packet packet = new SnmpV2Packet("public");
            packet.Pdu.VbList.Add("1.3.6.1.2.1.1.6.0");
            packet.Pdu.VbList[0].Value = value;
            return FSharpOption<SnmpPacket>.Some(packet);
        }

        /// <summary>
        /// Item3 of the only row is its evaluation; .Value on None, which F# represents as null,
        /// throws, so an unevaluated row fails the test here.
        /// </summary>
        private static Evaluation.EvaluationResult Evaluate(string rule, AsnType value)
        {
            return Api.evaluateResults(ListModule.OfSeq(new[] { Tuple.Create(Good(rule), Reply(value)) })).Head.Item3.Value;
        }

        /// <summary>
        /// A rule that yields EvaluatedError makes this cast throw, so only use this where the rule
        /// is expected to be read.
        /// </summary>
        private static bool InAlert(string rule, AsnType value)
        {
            return ((Evaluation.EvaluationResult.EvaluatedOK)Evaluate(rule, value)).item2;
        }

        /// <summary>
        /// In order, the rows are: a matched number rule, a matched text rule, a rule not written
        /// as "(op) value", a reply of a type that is not evaluated, a bad request, a request with
        /// no reply, and a disabled monitor.
        /// </summary>
        [Fact]
        public void EvaluateResults_DecidesEachReplyOrSaysWhyNot()
        {
            // Re-wrapping the good request as Bad leaves the bad flag as its only difference from
            // row 0.
            Api.ValidatedRequest bad = Api.ValidatedRequest.NewBad(Api.GetRequest(Good("(>) 3")));
            FSharpList<Tuple<Api.ValidatedRequest, FSharpOption<SnmpPacket>>> rows = ListModule.OfSeq(new[]
            {
                Tuple.Create(Good("(>) 3"), Reply(new Integer32(4))),
                Tuple.Create(Good("(=) \"TestLab\""), Reply(new OctetString("TestLab"))),
                Tuple.Create(Good("value > 3"), Reply(new Integer32(4))),
                Tuple.Create(Good("(>) 3"), Reply(new NoSuchObject())),
                Tuple.Create(bad, Reply(new Integer32(4))),
                Tuple.Create(Good("(>) 3"), (FSharpOption<SnmpPacket>)null),
                Tuple.Create(Good("(>) 3", false), Reply(new Integer32(4))),
            });

            var results = Api.evaluateResults(rows).ToArray();

            // Results keep the input order and carry each request and reply through unchanged, so
            // rows match by index.
            Assert.Equal(rows.Select(r => r.Item1), results.Select(r => r.Item1));
            Assert.Equal(rows.Select(r => r.Item2), results.Select(r => r.Item2));
            Assert.True(((Evaluation.EvaluationResult.EvaluatedOK)results[0].Item3.Value).item2);
            Assert.True(((Evaluation.EvaluationResult.EvaluatedOK)results[1].Item3.Value).item2);
            Assert.Equal("Parse Error", ((Evaluation.EvaluationResult.EvaluatedError)results[2].Item3.Value).item2);
            Assert.StartsWith("Unknown type - ", ((Evaluation.EvaluationResult.EvaluatedError)results[3].Item3.Value).item2);
            // The last three rows get no evaluation at all, rather than an error.
            Assert.Null(results[4].Item3);
            Assert.Null(results[5].Item3);
            Assert.Null(results[6].Item3);
        }

        [Fact]
        public void EvaluateValue_ReadsEveryNumberTypeAsANumber()
        {
            Assert.False(InAlert("(>) 3", new Integer32(2)));
            Assert.True(InAlert("(<>) 0", new Counter32(7)));
            // The largest Counter64 shows that values above the Int64 range are still read as
            // numbers.
            Assert.True(InAlert("(<=) 18446744073709551615", new Counter64(ulong.MaxValue)));
            Assert.True(InAlert("(>=) 100", new TimeTicks(100)));
            Assert.True(InAlert("(!=) 5", new Gauge32(6)));
            // A text reply is not read as a number even when its text is numeric, so this gives an
            // OK result that is not in alert.
            Assert.False(InAlert("(>) 3", new OctetString("4")));
            Assert.Equal("Parse Error", ((Evaluation.EvaluationResult.EvaluatedError)Evaluate("", new Integer32(4))).item2);
        }

        /// <summary>
        /// Tag is the index of the Op case, so "(&lt;&gt;)" and "(!=)" both give case 1. Spaces
        /// inside the parentheses and trailing text are accepted, and every number parses as a
        /// Float.
        /// </summary>
        [Theory]
        [InlineData("(=) 1.5", 0, 1.5)]
        [InlineData("(<>) 0", 1, 0.0)]
        [InlineData("(<) -2", 2, -2.0)]
        [InlineData("( <= ) 3", 3, 3.0)]
        [InlineData("(>) 90", 4, 90.0)]
        [InlineData("(>=) 2.5", 5, 2.5)]
        [InlineData("(!=) 7", 1, 7.0)]
        [InlineData("(~) 12", 6, 12.0)]
        [InlineData("(!~) 12 and then anything", 7, 12.0)]
        public void Parse_ReadsEveryNumberRule(string rule, int op, double value)
        {
            Tuple<Op, SnmpValue> parsed = Evaluation.parse(rule).Value;

            Assert.Equal(op, parsed.Item1.Tag);
            Assert.Equal(value, ((SnmpValue.Float)parsed.Item2).item);
        }

        /// <summary>
        /// Text values sit in double quotes; they may be empty and need no space after the
        /// operator.
        /// </summary>
        [Theory]
        [InlineData("(=) \"up\"", 0, "up")]
        [InlineData("(!=) \"down\"", 1, "down")]
        [InlineData("(~) \"Linux\"", 6, "Linux")]
        [InlineData("(!~)\"\"", 7, "")]
        public void Parse_ReadsEveryTextRule(string rule, int op, string value)
        {
            Tuple<Op, SnmpValue> parsed = Evaluation.parse(rule).Value;

            Assert.Equal(op, parsed.Item1.Tag);
            Assert.Equal(value, ((SnmpValue.String)parsed.Item2).item);
        }

        /// <summary>
        /// Each of these gives None: nothing, blanks, no parentheses, no value, an unclosed
        /// operator, an ordering operator with text, an unknown operator, and an unclosed quote.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("   ")]
        [InlineData("value > 3")]
        [InlineData("(>)")]
        [InlineData("(> 3")]
        [InlineData("(<) \"text\"")]
        [InlineData("(!) 3")]
        [InlineData("(=) \"open")]
        public void Parse_GivesNoneForTextThatIsNotARule(string rule)
        {
            Assert.Null(Evaluation.parse(rule));
        }

        /// <summary>
        /// The expected value comes before the actual one: test(LessThan, 4, 3) is true because the
        /// actual 3 is below the expected 4.
        /// </summary>
        [Fact]
        public void Test_ComparesActualAgainstExpected()
        {
            SnmpValue three = SnmpValue.NewFloat(3);
            SnmpValue four = SnmpValue.NewFloat(4);
            Assert.True(Evaluation.test(Op.LessThan, four, three));
            Assert.False(Evaluation.test(Op.LessThan, three, three));
            Assert.True(Evaluation.test(Op.LessOrEqual, three, three));
            Assert.True(Evaluation.test(Op.GreaterThan, three, four));
            Assert.False(Evaluation.test(Op.GreaterOrEqual, four, three));
            Assert.True(Evaluation.test(Op.Equal, three, SnmpValue.NewFloat(3.0)));
            // Contains also works on numbers: 2 is found in 123, and 5 is not.
            Assert.True(Evaluation.test(Op.Contains, SnmpValue.NewFloat(2), SnmpValue.NewFloat(123)));
            Assert.True(Evaluation.test(Op.NotContains, SnmpValue.NewFloat(5), SnmpValue.NewFloat(123)));

            // Text comparison is case-sensitive.
            Assert.False(Evaluation.test(Op.Equal, SnmpValue.NewString("lab"), SnmpValue.NewString("Lab")));
            Assert.True(Evaluation.test(Op.NotEqual, SnmpValue.NewString("lab"), SnmpValue.NewString("Lab")));
            Assert.True(Evaluation.test(Op.Contains, SnmpValue.NewString("Lab"), SnmpValue.NewString("TestLab")));
            Assert.False(Evaluation.test(Op.NotContains, SnmpValue.NewString("Lab"), SnmpValue.NewString("TestLab")));

            // A number and a string never match, so even NotEqual is false, whichever side holds
            // the text.
            Assert.False(Evaluation.test(Op.NotEqual, three, SnmpValue.NewString("3")));
            Assert.False(Evaluation.test(Op.NotEqual, SnmpValue.NewString("3"), three));
        }
    }
}
