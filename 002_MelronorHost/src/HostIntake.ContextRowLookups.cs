/*
 * Supplies structural hashing and equality for the intake context Ctx, plus small serializable F#
 * function objects that the intake code hands to F# list and map functions. The mappers and
 * selectors turn a Row into a keyed pair, a normalized or folded text, or a token list. The
 * filters and matchers test rows, lines, tokens and positions. Several closures capture a Ctx and
 * read its per-line lookups (LineTexts, LineNormalizedTexts, LineTokens2, RowsById) by line id, so
 * the lines they are given should be ones the context holds. Each curry and wrapper pair forwards
 * a curried two-step function one call at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using HashCompare = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

namespace Melronor.Host;

public static partial class HostIntake
{
    internal sealed partial class Ctx : IEquatable<Ctx>, IStructuralEquatable
    {
        /// <summary>
        /// Combines a running hash with one field's hash by adding a fixed constant, the part, and
        /// shifted copies of the running value. The result depends on call order, so Mix(Mix(0, a),
        /// b) usually differs from Mix(Mix(0, b), a). Example: Mix(0, 5) gives -1640531527 + 5 + 0
        /// = -1640531522.
        /// </summary>
        private static int Mix(int hash, int part)
            => -1640531527 + (part + ((hash << 6) + (hash >> 2)));

        /// <summary>
        /// Folds eleven field hashes through Mix, starting from 0, in a fixed order from Lanes2 to
        /// Rules2. Every field that Equals(Ctx) compares is hashed here, so contexts that are equal
        /// under the same comparer get equal hashes. Reordering these lines changes every hash
        /// value.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = Mix(hash, Lanes2.GetHashCode(comp));
            hash = Mix(hash, HashCompare.GenericHashWithComparerIntrinsic(comp, TimeAxes));
            hash = Mix(hash, HashCompare.GenericHashWithComparerIntrinsic(comp, TargetIds));
            hash = Mix(hash, HashCompare.GenericHashWithComparerIntrinsic(comp, SourceIds));
            hash = Mix(hash, HashCompare.GenericHashWithComparerIntrinsic(comp, RowsByName));
            hash = Mix(hash, HashCompare.GenericHashWithComparerIntrinsic(comp, LineTokens2));
            hash = Mix(hash, HashCompare.GenericHashWithComparerIntrinsic(comp, LineNormalizedTexts));
            hash = Mix(hash, HashCompare.GenericHashWithComparerIntrinsic(comp, LineTexts));
            hash = Mix(hash, HashCompare.GenericHashWithComparerIntrinsic(comp, RowsById));
            hash = Mix(hash, Sheet2.GetHashCode(comp));
            hash = Mix(hash, Rules2.GetHashCode(comp));
            return hash;
        }

        /// <summary>
        /// Uses F#'s generic equality comparer, so hashes agree with the structural comparison in
        /// Equals(Ctx).
        /// </summary>
        public override int GetHashCode()
            => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Takes a comparer-driven path: it checks Rules2, Sheet2 and RowsById, then hands the rest
        /// of the comparison to EqualsIntakeContext with the same comparer and a null last
        /// argument. A null obj returns false before any field is touched.
        /// </summary>
        internal bool Equals(Ctx obj, IEqualityComparer comp)
        {
            if (obj == null) return false;
            // The && chain stops at the first mismatch, so later and costlier comparisons run only
            // when the earlier fields already agree.
            return Rules2.Equals(obj.Rules2, comp)
                && Sheet2.Equals(obj.Sheet2, comp)
                && HashCompare.GenericEqualityWithComparerIntrinsic(comp, RowsById, obj.RowsById)
                && EqualsIntakeContext(this, obj, comp, null);
        }

        /// <summary>
        /// The as-cast yields null for anything that is not a Ctx, so a wrong type returns false
        /// instead of throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as Ctx;
            return other != null && Equals(other, comp);
        }

        /// <summary>
        /// Compares all eleven fields directly with F#'s equivalence-relation generic equality, the
        /// same fields GetHashCode hashes, stopping at the first difference.
        /// </summary>
        public bool Equals(Ctx obj)
        {
            if (obj == null) return false;
            return Rules2.Equals(obj.Rules2)
                && Sheet2.Equals(obj.Sheet2)
                && HashCompare.GenericEqualityERIntrinsic(RowsById, obj.RowsById)
                && HashCompare.GenericEqualityERIntrinsic(LineTexts, obj.LineTexts)
                && HashCompare.GenericEqualityERIntrinsic(LineNormalizedTexts, obj.LineNormalizedTexts)
                && HashCompare.GenericEqualityERIntrinsic(LineTokens2, obj.LineTokens2)
                && HashCompare.GenericEqualityERIntrinsic(RowsByName, obj.RowsByName)
                && HashCompare.GenericEqualityERIntrinsic(SourceIds, obj.SourceIds)
                && HashCompare.GenericEqualityERIntrinsic(TargetIds, obj.TargetIds)
                && HashCompare.GenericEqualityERIntrinsic(TimeAxes, obj.TimeAxes)
                && HashCompare.GenericEqualityERIntrinsic(Lanes2, obj.Lanes2);
        }

        public override bool Equals(object obj)
        {
            var other = obj as Ctx;
            return other != null && Equals(other);
        }
    }

    /// <summary>
    /// Pairs a row with its "id" string, giving (id, row) tuples for building an id-keyed lookup.
    /// </summary>
    [Serializable]
    internal sealed class RowByIdMapper : FSharpFunc<Row, Tuple<string, Row>>
    {
        internal RowByIdMapper() { }

        public override Tuple<string, Row> Invoke(Row row)
            => new Tuple<string, Row>(ReadString(row, "id"), row);

        /// <summary>
        /// The mapper holds no state, so one shared instance serves every call; the other Instance
        /// fields below follow the same rule.
        /// </summary>
        internal static readonly RowByIdMapper Instance = new RowByIdMapper();
    }

    /// <summary>
    /// Ignores its first string argument and returns the row's "text" passed through nfc.
    /// </summary>
    [Serializable]
    internal sealed class NormalizedTextSelector : OptimizedClosures.FSharpFunc<string, Row, string>
    {
        internal NormalizedTextSelector() { }

        public override string Invoke(string _arg1, Row row)
            => nfc(ReadString(row, "text"));

        internal static readonly NormalizedTextSelector Instance = new NormalizedTextSelector();
    }

    /// <summary>
    /// Ignores its first argument and applies fold with the captured rules to the row's "text".
    /// </summary>
    [Serializable]
    internal sealed class RowAxisLangSelector : OptimizedClosures.FSharpFunc<string, Row, string>
    {
        public IntakeRules Rules;

        internal RowAxisLangSelector(IntakeRules rules) { Rules = rules; }

        public override string Invoke(string _arg2, Row row)
            => fold(Rules, ReadString(row, "text"));
    }

    /// <summary>
    /// Ignores its first argument and produces the row's token list by calling tokenize with the
    /// captured rules, the row's "role" and its "text".
    /// </summary>
    [Serializable]
    internal sealed class RowTokenListMapper : OptimizedClosures.FSharpFunc<string, Row, FSharpList<Token>>
    {
        public IntakeRules Rules;

        internal RowTokenListMapper(IntakeRules rules) { Rules = rules; }

        public override FSharpList<Token> Invoke(string _arg3, Row row)
            => tokenize(Rules, ReadString(row, "role"), ReadString(row, "text"));
    }

    /// <summary>
    /// Builds the same (id, row) pair as RowByIdMapper, reading the "id" field.
    /// </summary>
    [Serializable]
    internal sealed class RowByKeyMapper : FSharpFunc<Row, Tuple<string, Row>>
    {
        internal RowByKeyMapper() { }

        public override Tuple<string, Row> Invoke(Row row)
            => new Tuple<string, Row>(ReadString(row, "id"), row);

        internal static readonly RowByKeyMapper Instance = new RowByKeyMapper();
    }

    /// <summary>
    /// Returns the row's "of" field.
    /// </summary>
    [Serializable]
    internal sealed class RowKeyExtractor : FSharpFunc<Row, string>
    {
        internal RowKeyExtractor() { }

        public override string Invoke(Row row) => ReadString(row, "of");

        internal static readonly RowKeyExtractor Instance = new RowKeyExtractor();
    }

    /// <summary>
    /// Reads the same "of" field as RowKeyExtractor.
    /// </summary>
    [Serializable]
    internal sealed class RowLabelExtractor : FSharpFunc<Row, string>
    {
        internal RowLabelExtractor() { }

        public override string Invoke(Row row) => ReadString(row, "of");

        internal static readonly RowLabelExtractor Instance = new RowLabelExtractor();
    }

    /// <summary>
    /// Keeps a string only when it is a key of the captured context's RowsById.
    /// </summary>
    [Serializable]
    internal sealed class LineLangFilter : FSharpFunc<string, bool>
    {
        public Ctx ctx;

        internal LineLangFilter(Ctx ctx) { this.ctx = ctx; }

        public override bool Invoke(string ev) => ctx.RowsById.ContainsKey(ev);
    }

    /// <summary>
    /// Matches rows whose "name" equals the captured name with ordinal, case-sensitive
    /// string.Equals.
    /// </summary>
    [Serializable]
    internal sealed class RowNameMatcher : FSharpFunc<Row, bool>
    {
        public string name;

        internal RowNameMatcher(string name) { this.name = name; }

        public override bool Invoke(Row row) => string.Equals(ReadString(row, "name"), name);
    }

    /// <summary>
    /// Adapts stringOf so it can be passed where an F# function from JsonNode to an optional string
    /// is expected.
    /// </summary>
    [Serializable]
    internal sealed class JsonNodeStringSelector : FSharpFunc<JsonNode, FSharpOption<string>>
    {
        internal JsonNodeStringSelector() { }

        public override FSharpOption<string> Invoke(JsonNode node) => stringOf(node);

        internal static readonly JsonNodeStringSelector Instance = new JsonNodeStringSelector();
    }

    /// <summary>
    /// Keeps rows whose "sys" field equals the captured controller string exactly.
    /// </summary>
    [Serializable]
    internal sealed class ControllerRowFilter : FSharpFunc<Row, bool>
    {
        public string controller;

        internal ControllerRowFilter(string controller) { this.controller = controller; }

        public override bool Invoke(Row w) => string.Equals(ReadString(w, "sys"), controller);
    }

    [Serializable]
    internal sealed partial class OrderRowExpander : FSharpFunc<Row, FSharpList<Tuple<string, string>>>
    {
        /// <summary>
        /// Its Invoke, which expands one row into a list of string pairs, sits in another part of
        /// this partial class.
        /// </summary>
        internal OrderRowExpander() { }

        internal static readonly OrderRowExpander Instance = new OrderRowExpander();
    }

    /// <summary>
    /// Applies the same exact "sys" comparison as ControllerRowFilter.
    /// </summary>
    [Serializable]
    internal sealed class OrderControllerFilter : FSharpFunc<Row, bool>
    {
        public string controller;

        internal OrderControllerFilter(string controller) { this.controller = controller; }

        public override bool Invoke(Row o) => string.Equals(ReadString(o, "sys"), controller);
    }

    /// <summary>
    /// A row is ready when its "name" has an indegree of zero or less in the captured dictionary.
    /// Example: with {"a": 0, "b": 2}, row a passes and row b does not. A name missing from the
    /// dictionary makes the Dictionary indexer throw KeyNotFoundException.
    /// </summary>
    [Serializable]
    internal sealed class ReadyRowFinder : FSharpFunc<Row, bool>
    {
        public Dictionary<string, int> indegree;

        internal ReadyRowFinder(Dictionary<string, int> indegree) { this.indegree = indegree; }

        public override bool Invoke(Row w) => indegree[ReadString(w, "name")] <= 0;
    }

    /// <summary>
    /// Compares rowIndex values, not ids, so filtering a list with it drops only rows that share
    /// Target's rowIndex, including the target row itself.
    /// </summary>
    [Serializable]
    internal sealed class DifferentIdFilter : FSharpFunc<Row, bool>
    {
        public Row Target;

        internal DifferentIdFilter(Row target) { Target = target; }

        public override bool Invoke(Row x) => !(x.rowIndex == Target.rowIndex);
    }

    /// <summary>
    /// Captures a context, a source row and a search text, and selects the lines that belong to
    /// that source and contain the text.
    /// </summary>
    [Serializable]
    internal sealed class SourceLineMatcher : FSharpFunc<Row, bool>
    {
        public Ctx ctx;
        public Row source;
        public string text;

        internal SourceLineMatcher(Ctx ctx, Row source, string text)
        {
            this.ctx = ctx;
            this.source = source;
            this.text = text;
        }

        /// <summary>
        /// The "src" check runs first, so the LineTexts lookup and the ordinal Contains search only
        /// happen for lines of this source.
        /// </summary>
        public override bool Invoke(Row line)
            => string.Equals(ReadString(line, "src"), ReadString(source, "id"))
               && ctx.LineTexts[ReadString(line, "id")].Contains(text);
    }

    /// <summary>
    /// Forwards each call to the function returned by the curried outer function.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncWrapper2 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringFuncWrapper2(FSharpFunc<string, string> inner) { Inner = inner; }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    /// <summary>
    /// Applies the outer function to its first argument and wraps the returned function in
    /// StringFuncWrapper2.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Outer;

        internal StringFuncCurry(FSharpFunc<string, FSharpFunc<string, string>> outer) { Outer = outer; }

        public override FSharpFunc<string, string> Invoke(string arg)
            => new StringFuncWrapper2(Outer.Invoke(arg));
    }

    /// <summary>
    /// Turns a token into a (line, start offset) pair, taking the offset from Start3.
    /// </summary>
    [Serializable]
    internal sealed class TokenLinePosition : FSharpFunc<Token, Tuple<string, int>>
    {
        public string line;

        internal TokenLinePosition(string line) { this.line = line; }

        public override Tuple<string, int> Invoke(Token t) => new Tuple<string, int>(line, t.Start3);
    }

    /// <summary>
    /// Selects tokens of class "QTY" whose value matches the captured wanted string.
    /// </summary>
    [Serializable]
    internal sealed class QuantityTokenMatcher : FSharpFunc<Token, bool>
    {
        public string wanted;

        internal QuantityTokenMatcher(string wanted) { this.wanted = wanted; }

        /// <summary>
        /// The token value is passed through nfc and then stripped of every whitespace run, so "3
        /// kg" becomes "3kg". The wanted string is compared as given, so it only matches when it
        /// has no whitespace of its own.
        /// </summary>
        public override bool Invoke(Token t)
            => string.Equals(t.Class3, "QTY")
               && string.Equals(Regex.Replace(nfc(t.Value3), "\\s+", ""), wanted);
    }

    /// <summary>
    /// For one line, returns the positions of every QTY token in LineTokens2 whose value matches
    /// wanted, in token-list order.
    /// </summary>
    [Serializable]
    internal sealed class QuantityPositionFinder : FSharpFunc<string, FSharpList<Tuple<string, int>>>
    {
        public Ctx ctx;
        public string wanted;

        internal QuantityPositionFinder(Ctx ctx, string wanted)
        {
            this.ctx = ctx;
            this.wanted = wanted;
        }

        /// <summary>
        /// Filters before mapping, so only matching tokens become (line, Start3) pairs; a line with
        /// no match yields an empty list.
        /// </summary>
        public override FSharpList<Tuple<string, int>> Invoke(string line)
            => ListModule.Map(new TokenLinePosition(line),
                ListModule.Filter(new QuantityTokenMatcher(wanted), ctx.LineTokens2[line]));
    }

    /// <summary>
    /// True when the quote occurs exactly once in the line's text; zero or several occurrences
    /// fail.
    /// </summary>
    [Serializable]
    internal sealed class SingleQuoteCountMatcher : FSharpFunc<string, bool>
    {
        public Ctx ctx;
        public string quote;

        internal SingleQuoteCountMatcher(Ctx ctx, string quote)
        {
            this.ctx = ctx;
            this.quote = quote;
        }

        public override bool Invoke(string line) => CountOccurrences(quote, ctx.LineTexts[line]) == 1;
    }

    /// <summary>
    /// Counterpart of SingleQuoteCountMatcher: true only for two or more occurrences, so a count of
    /// 0 or 1 fails.
    /// </summary>
    [Serializable]
    internal sealed class MultiQuoteCountMatcher : FSharpFunc<string, bool>
    {
        public Ctx ctx;
        public string quote;

        internal MultiQuoteCountMatcher(Ctx ctx, string quote)
        {
            this.ctx = ctx;
            this.quote = quote;
        }

        public override bool Invoke(string line) => CountOccurrences(quote, ctx.LineTexts[line]) > 1;
    }

    /// <summary>
    /// Tests whether a (line, offset) position falls inside the quote span that starts at `at` in
    /// the captured line.
    /// </summary>
    [Serializable]
    internal sealed class QuoteSpanMatcher : FSharpFunc<Tuple<string, int>, bool>
    {
        public string quote;
        public string line;
        public int at;

        internal QuoteSpanMatcher(string quote, string line, int at)
        {
            this.quote = quote;
            this.line = line;
            this.at = at;
        }

        public override bool Invoke(Tuple<string, int> position)
        {
            string positionLine = position.Item1;
            int offset = position.Item2;
            // The span is half-open. Example: with at = 10 and a 4-character quote, offsets 10
            // through 13 match and offset 14 does not.
            return string.Equals(positionLine, line) && offset >= at && offset < at + quote.Length;
        }
    }

    /// <summary>
    /// Forwards each call to the inner line function, following the same pattern as
    /// StringFuncWrapper2.
    /// </summary>
    [Serializable]
    internal sealed class LineFuncWrapper : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal LineFuncWrapper(FSharpFunc<string, string> inner) { Inner = inner; }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    /// <summary>
    /// Partially applies the outer function and wraps the result in LineFuncWrapper.
    /// </summary>
    [Serializable]
    internal sealed class LineFuncCurry : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Outer;

        internal LineFuncCurry(FSharpFunc<string, FSharpFunc<string, string>> outer) { Outer = outer; }

        public override FSharpFunc<string, string> Invoke(string arg)
            => new LineFuncWrapper(Outer.Invoke(arg));
    }

    /// <summary>
    /// Forwards an int argument to the inner function; IndexFuncCurry produces it after applying
    /// the first string argument.
    /// </summary>
    [Serializable]
    internal sealed class IndexFuncWrapper : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal IndexFuncWrapper(FSharpFunc<int, string> inner) { Inner = inner; }

        public override string Invoke(int arg) => Inner.Invoke(arg);
    }

    [Serializable]
    internal sealed class IndexFuncCurry : FSharpFunc<string, FSharpFunc<int, string>>
    {
        public FSharpFunc<string, FSharpFunc<int, string>> Outer;

        internal IndexFuncCurry(FSharpFunc<string, FSharpFunc<int, string>> outer) { Outer = outer; }

        public override FSharpFunc<int, string> Invoke(string arg)
            => new IndexFuncWrapper(Outer.Invoke(arg));
    }

    /// <summary>
    /// Returns the third item of a (string, bool, string) tuple.
    /// </summary>
    [Serializable]
    internal sealed class TupleThirdSelector2 : FSharpFunc<Tuple<string, bool, string>, string>
    {
        internal TupleThirdSelector2() { }

        public override string Invoke(Tuple<string, bool, string> item) => item.Item3;

        internal static readonly TupleThirdSelector2 Instance = new TupleThirdSelector2();
    }

    /// <summary>
    /// Returns the flag from the same tuple shape, so it can serve as a filter predicate.
    /// </summary>
    [Serializable]
    internal sealed class TupleSecondSelector : FSharpFunc<Tuple<string, bool, string>, bool>
    {
        internal TupleSecondSelector() { }

        public override bool Invoke(Tuple<string, bool, string> item) => item.Item2;

        internal static readonly TupleSecondSelector Instance = new TupleSecondSelector();
    }

    /// <summary>
    /// Same forwarding shape as IndexFuncWrapper, created by OffsetFuncCurry.
    /// </summary>
    [Serializable]
    internal sealed class OffsetFuncWrapper : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Inner;

        internal OffsetFuncWrapper(FSharpFunc<int, string> inner) { Inner = inner; }

        public override string Invoke(int arg) => Inner.Invoke(arg);
    }

    [Serializable]
    internal sealed class OffsetFuncCurry : FSharpFunc<string, FSharpFunc<int, string>>
    {
        public FSharpFunc<string, FSharpFunc<int, string>> Outer;

        internal OffsetFuncCurry(FSharpFunc<string, FSharpFunc<int, string>> outer) { Outer = outer; }

        public override FSharpFunc<int, string> Invoke(string arg)
            => new OffsetFuncWrapper(Outer.Invoke(arg));
    }

    /// <summary>
    /// True when the line's NFC-independent entry in LineNormalizedTexts contains the captured key
    /// as an ordinal substring.
    /// </summary>
    [Serializable]
    internal sealed class EvidenceMatcher : FSharpFunc<string, bool>
    {
        public Ctx ctx;
        public string key;

        internal EvidenceMatcher(Ctx ctx, string key)
        {
            this.ctx = ctx;
            this.key = key;
        }

        public override bool Invoke(string line) => ctx.LineNormalizedTexts[line].Contains(key);
    }

    /// <summary>
    /// Forwards string calls to the inner function; KeyFuncCurry creates it after the first
    /// argument is applied.
    /// </summary>
    [Serializable]
    internal sealed class KeyFuncWrapper : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal KeyFuncWrapper(FSharpFunc<string, string> inner) { Inner = inner; }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    [Serializable]
    internal sealed class KeyFuncCurry : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Outer;

        internal KeyFuncCurry(FSharpFunc<string, FSharpFunc<string, string>> outer) { Outer = outer; }

        public override FSharpFunc<string, string> Invoke(string arg)
            => new KeyFuncWrapper(Outer.Invoke(arg));
    }
}
