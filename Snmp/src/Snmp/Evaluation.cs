using Microsoft.FSharp.Core;
using SnmpSharpNet;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Snmp
{
    /// <summary>
    /// A monitor's alert rule: the alert text (for example "(>) 90") and its description.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Rule
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string alertValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string descriptionValue;

        public Rule(string alert, string description)
        {
            this.alertValue = alert;
            this.descriptionValue = description;
        }
    }

    /// <summary>
    /// The comparison of a rule, read as "actual OP expected".
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class Op
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;
        public static readonly Op Equal = new Op(0);
        public static readonly Op NotEqual = new Op(1);
        public static readonly Op LessThan = new Op(2);
        public static readonly Op LessOrEqual = new Op(3);
        public static readonly Op GreaterThan = new Op(4);
        public static readonly Op GreaterOrEqual = new Op(5);
        public static readonly Op Contains = new Op(6);
        public static readonly Op NotContains = new Op(7);

        internal Op(int _tag)
        {
            this._tag = _tag;
        }

        public int Tag
        {
            get
            {
                return this._tag;
            }
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class SnmpValue
    {
        internal SnmpValue() { }

        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static SnmpValue NewFloat(double item)
        {
            return new SnmpValue.Float(item);
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static SnmpValue NewString(string item)
        {
            return new SnmpValue.String(item);
        }

        public int Tag
        {
            get
            {
                return this is SnmpValue.String ? 1 : 0;
            }
        }

        [Serializable]
        public class Float : SnmpValue
        {
            internal readonly double item;
            internal Float(double item)
            {
                this.item = item;
            }
        }

        [Serializable]
        public class String : SnmpValue
        {
            internal readonly string item;
            internal String(string item)
            {
                this.item = item;
            }
        }
    }

    public static class Evaluation
    {
        [Serializable]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public abstract class EvaluationResult
        {
            internal EvaluationResult() { }

            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            public static EvaluationResult NewEvaluatedOK(Rule item1, bool item2)
            {
                return new EvaluationResult.EvaluatedOK(item1, item2);
            }

            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            public static EvaluationResult NewEvaluatedError(Rule item1, string item2)
            {
                return new EvaluationResult.EvaluatedError(item1, item2);
            }

            /// <summary>
            /// item2 tells whether the rule is in alert.
            /// </summary>
            [Serializable]
            public class EvaluatedOK : EvaluationResult
            {
                internal readonly Rule item1;
                internal readonly bool item2;
                internal EvaluatedOK(Rule item1, bool item2)
                {
                    this.item1 = item1;
                    this.item2 = item2;
                }
            }

            /// <summary>
            /// item2 tells why the rule could not be evaluated.
            /// </summary>
            [Serializable]
            public class EvaluatedError : EvaluationResult
            {
                internal readonly Rule item1;
                internal readonly string item2;
                internal EvaluatedError(Rule item1, string item2)
                {
                    this.item1 = item1;
                    this.item2 = item2;
                }
            }
        }

        /// <summary>
        /// The operator of each production of start, by production number (see Parser).
        /// </summary>
        internal static readonly Op[] ProductionOps = new Op[] { null, Op.Equal, Op.NotEqual, Op.LessThan, Op.LessOrEqual, Op.GreaterThan, Op.GreaterOrEqual, Op.Equal, Op.NotEqual, Op.Contains, Op.NotContains, Op.NotEqual, Op.Contains, Op.NotContains };

        internal static readonly Regex NumberToken = new Regex(@"\G-?\d+(\.\d+)?");

        /// <summary>
        /// Reads the next token from position: its terminal number and value, or null at the end
        /// of the text or at a character that starts no token.
        /// </summary>
        internal static Tuple<int, object> NextToken(string text, ref int position)
        {
            while (position < text.Length && char.IsWhiteSpace(text[position]))
            {
                position++;
            }
            if (position >= text.Length)
            {
                return null;
            }
            char c = text[position];
            char next = position + 1 < text.Length ? text[position + 1] : '\0';
            int terminal;
            int length = 1;
            switch (c)
            {
                case '(': terminal = 3; break;
                case ')': terminal = 4; break;
                case '<': terminal = next == '=' ? 6 : 5; break;
                case '>': terminal = next == '=' ? 8 : 7; break;
                case '=': terminal = 9; break;
                case '~': terminal = 12; break;
                case '!':
                    if (next != '=' && next != '~')
                    {
                        return null;
                    }
                    terminal = next == '=' ? 11 : 13;
                    break;
                case '"':
                    int close = text.IndexOf('"', position + 1);
                    if (close < 0)
                    {
                        return null;
                    }
                    string s = text.Substring(position + 1, close - position - 1);
                    position = close + 1;
                    return Tuple.Create<int, object>(2, s);
                default:
                    Match number = NumberToken.Match(text, position);
                    if (!number.Success)
                    {
                        return null;
                    }
                    position += number.Length;
                    return Tuple.Create<int, object>(0, double.Parse(number.Value, CultureInfo.InvariantCulture));
            }
            if (terminal == 6 || terminal == 8 || terminal == 11 || terminal == 13)
            {
                length = 2;
            }
            position += length;
            return Tuple.Create<int, object>(terminal, null);
        }

        /// <summary>
        /// Finds key in the row at pairOffset of a table whose rows are: count n, default, then n
        /// (key, value) pairs.
        /// </summary>
        internal static int LookupRow(ushort[] table, ushort pairOffset, int key)
        {
            int row = pairOffset * 2;
            for (int i = 0; i < table[row]; i++)
            {
                if (table[row + 2 + 2 * i] == key)
                {
                    return table[row + 3 + 2 * i];
                }
            }
            return table[row + 1];
        }

        /// <summary>
        /// Parses a rule such as "(>) 90" or "(=) \"up\"" with the LALR tables of Parser.
        /// Text after the literal is not read. An empty text, a character that starts no token or
        /// a syntax error gives None.
        /// </summary>
        public static FSharpOption<Tuple<Op, SnmpValue>> parse(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            int position = 0;
            Stack<int> states = new Stack<int>();
            Stack<object> values = new Stack<object>();
            states.Push(0);
            Tuple<int, object> lookahead = null;
            while (true)
            {
                int state = states.Peek();
                int action = Parser.ImmediateActions[state];
                if (action == ushort.MaxValue)
                {
                    if (lookahead == null)
                    {
                        lookahead = NextToken(text, ref position);
                        if (lookahead == null)
                        {
                            return null;
                        }
                    }
                    action = LookupRow(Parser.ActionEntries, Parser.ActionOffsets[state], lookahead.Item1);
                }
                switch (action & 0xC000)
                {
                    case 0x0000:
                        states.Push(action & 0x3FFF);
                        values.Push(lookahead.Item2);
                        lookahead = null;
                        break;
                    case 0x4000:
                        int production = action & 0x3FFF;
                        object[] symbols = new object[Parser.ReductionSymbolCounts[production]];
                        for (int i = symbols.Length - 1; i >= 0; i--)
                        {
                            states.Pop();
                            symbols[i] = values.Pop();
                        }
                        object value;
                        if (production == 14)
                        {
                            value = SnmpValue.NewString((string)symbols[0]);
                        }
                        else if (production == 15)
                        {
                            value = SnmpValue.NewFloat((double)symbols[0]);
                        }
                        else
                        {
                            value = Tuple.Create<Op, SnmpValue>(ProductionOps[production], (SnmpValue)symbols[symbols.Length - 1]);
                        }
                        int nonterminal = Parser.ProductionNonterminals[production];
                        states.Push(LookupRow(Parser.StateTransitions, Parser.GotoOffsets[nonterminal], states.Peek()));
                        values.Push(value);
                        break;
                    case 0xC000:
                        return FSharpOption<Tuple<Op, SnmpValue>>.Some((Tuple<Op, SnmpValue>)values.Peek());
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Whether "actual OP expected" holds. Numbers compare as doubles and strings ordinally;
        /// Contains on numbers looks at their text. A number against a string is never in alert.
        /// </summary>
        public static bool test(Op op, SnmpValue expected, SnmpValue actual)
        {
            if (expected.Tag != actual.Tag)
            {
                return false;
            }
            int compared;
            string actualText;
            string expectedText;
            if (expected is SnmpValue.Float)
            {
                double a = ((SnmpValue.Float)actual).item;
                double e = ((SnmpValue.Float)expected).item;
                compared = a.CompareTo(e);
                actualText = a.ToString(CultureInfo.InvariantCulture);
                expectedText = e.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                actualText = ((SnmpValue.String)actual).item;
                expectedText = ((SnmpValue.String)expected).item;
                compared = string.CompareOrdinal(actualText, expectedText);
            }
            switch (op.Tag)
            {
                case 0: return compared == 0;
                case 1: return compared != 0;
                case 2: return compared < 0;
                case 3: return compared <= 0;
                case 4: return compared > 0;
                case 5: return compared >= 0;
                case 6: return actualText.Contains(expectedText, StringComparison.Ordinal);
                default: return !actualText.Contains(expectedText, StringComparison.Ordinal);
            }
        }
    }

    public static partial class Api
    {
        /// <summary>
        /// The monitor data of a request that passed validation, which always has some.
        /// </summary>
        internal static MonitorData GetGoodRequestData(Request r)
        {
            return GetRequestData(r).Value;
        }

        /// <summary>
        /// Evaluates a Good request that got a packet and whose rule is enabled. Every other row
        /// keeps its packet and gets no evaluation.
        /// </summary>
        [Serializable]
        internal class ResultEvaluator : FSharpFunc<Tuple<ValidatedRequest, FSharpOption<SnmpPacket>>, Tuple<ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>>>
        {
            internal ResultEvaluator() { }
            public override Tuple<ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>> Invoke(Tuple<ValidatedRequest, FSharpOption<SnmpPacket>> i)
            {
                if (i.Item1 is ValidatedRequest.Good && i.Item2 != null)
                {
                    Request r = ((ValidatedRequest.Good)i.Item1).item;
                    if (GetGoodRequestData(r).ruleEnabledValue)
                    {
                        return Api.EvaluateValue(i, r, i.Item2.Value, null);
                    }
                }
                return Tuple.Create<ValidatedRequest, FSharpOption<SnmpPacket>, FSharpOption<Evaluation.EvaluationResult>>(i.Item1, i.Item2, null);
            }
        }
    }
}
