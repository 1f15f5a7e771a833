/*
 * Function values for the HostIntake intake code, each a subclass of FSharpFunc so it can be
 * handed to F# List and Set functions such as ListModule.Exists, ListModule.Map and
 * ListModule.Concat. They fall into three groups. Predicates test rows, tokens or strings against
 * values captured in public fields set by the constructor. Selectors read one named field of a Row
 * through ReadString. String wrappers forward calls to an inner function, with curried variants
 * that apply one argument and wrap the function they get back. Some compose others: LineAnyKeyTest
 * builds a LineKeyContainsTest per line, and TokenSetGrouper maps rows through RowTokenSelector;
 * the field-less classes each expose a shared static Instance.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text.Json;
using System.Security.Cryptography;
using Melronor.Rt;
namespace Melronor.Host
{
  public static partial class HostIntake {

  /// <summary>
  /// Wraps a one-argument string function and forwards each call to it unchanged;
  /// ChainedStringFuncCurried returns these as the result of its first application.
  /// </summary>
  [Serializable]
  internal sealed class ChainedStringFunc : FSharpFunc<string, string> { [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc; [DebuggerNonUserCode]
    internal ChainedStringFunc(FSharpFunc<string, string> clo2) {
      this.InnerFunc = clo2;
    }

    public override string Invoke(string arg20) {
      return InnerFunc.Invoke(arg20);
    }
  }

  [Serializable]
  internal sealed class ChainedStringFuncCurried : FSharpFunc<string, FSharpFunc<string, string>> { [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
    [DebuggerNonUserCode]
    internal ChainedStringFuncCurried(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
      this.OuterFunc = clo1;
    }

    /// <summary>
    /// Applies the two-argument function to the first string and wraps what comes back, so
    /// f.Invoke(a).Invoke(b) returns exactly what OuterFunc.Invoke(a).Invoke(b) would.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string arg10) {
      FSharpFunc<string, string> arg20 = OuterFunc.Invoke(arg10);
      return new ChainedStringFunc(arg20);
    }
  }

  /// <summary>
  /// Fixes one IntakeRules value so fold can be mapped over a sequence of strings; each call passes
  /// the captured rules and the incoming value to fold and returns its result.
  /// </summary>
  [Serializable]
  internal sealed class FoldRulesFunc : FSharpFunc<string, string> { public IntakeRules Rules;
    [DebuggerNonUserCode]
    internal FoldRulesFunc(IntakeRules r) {
      this.Rules = r;
    }

    public override string Invoke(string value) {
      return fold(Rules, value);
    }
  }

  /// <summary>
  /// Tests one key against the normalized text stored for a fixed line in ctx.LineNormalizedTexts;
  /// the line is captured so that ListModule.Exists varies only the key.
  /// </summary>
  [Serializable]
  internal sealed class LineKeyContainsTest : FSharpFunc<string, bool> { public Ctx ctx; public string line;
    [DebuggerNonUserCode]
    internal LineKeyContainsTest(Ctx ctx, string line) {
      this.ctx = ctx;
      this.line = line;
    }

    public override bool Invoke(string k) {
      // The text is looked up again for every key tested, not once per line.
      return ctx.LineNormalizedTexts[line].Contains(k);
    }
  }

  /// <summary>
  /// Line predicate: true when at least one captured key occurs in that line's normalized text.
  /// </summary>
  [Serializable]
  internal sealed class LineAnyKeyTest : FSharpFunc<string, bool> { public Ctx ctx; public FSharpList<string> keys;
    [DebuggerNonUserCode]
    internal LineAnyKeyTest(Ctx ctx, FSharpList<string> keys) {
      this.ctx = ctx;
      this.keys = keys;
    }

    public override bool Invoke(string line) {
      // ListModule.Exists stops at the first key that matches and returns false for an empty key
      // list, so with no keys no line is selected. Example: with keys ["kg"; "box"] and a line
      // whose text contains "box" but not "kg", "kg" is tested first (false), then "box" (true),
      // and the result is true.
      return ListModule.Exists(new LineKeyContainsTest(ctx, line), keys);
    }
  }

  [Serializable]
  internal sealed class NonEmptyStringTest : FSharpFunc<string, bool> {
    [DebuggerNonUserCode]
    internal NonEmptyStringTest() {}

    /// <summary>
    /// Ordinal comparison with "": a null string also passes, since string.Equals(null, "") is
    /// false, and whitespace-only strings pass as well.
    /// </summary>
    public override bool Invoke(string n) {
      return !string.Equals(n, "");
    }

    /// <summary>
    /// Holds no state, so one shared instance serves every caller.
    /// </summary>
    internal static readonly NonEmptyStringTest Instance = new NonEmptyStringTest();
  }

  /// <summary>
  /// Behaves like FoldRulesFunc: captures the rules and returns fold(Rules, value) for each string
  /// it receives.
  /// </summary>
  [Serializable]
  internal sealed class FoldRulesValueFunc : FSharpFunc<string, string> { public IntakeRules Rules;
    [DebuggerNonUserCode]
    internal FoldRulesValueFunc(IntakeRules r) {
      this.Rules = r;
    }

    public override string Invoke(string value) {
      return fold(Rules, value);
    }
  }

  /// <summary>
  /// Same test as LineKeyContainsTest, with the line id fixed at construction and each call
  /// supplying the key n to look for in that line's normalized text.
  /// </summary>
  [Serializable]
  internal sealed class IdKeyContainsTest : FSharpFunc<string, bool> { public Ctx ctx; public string Id;

    [DebuggerNonUserCode]
    internal IdKeyContainsTest(Ctx ctx, string id) {
      this.ctx = ctx;
      this.Id = id;
    }

    public override bool Invoke(string n) {
      return ctx.LineNormalizedTexts[Id].Contains(n);
    }
  }

  /// <summary>
  /// Selects quantity tokens on one line that are not yet bound. boundKeys holds (line id, start
  /// offset) pairs, so a token is identified by where it starts on its line, not by its text.
  /// </summary>
  [Serializable]
  internal sealed class UnboundQtyTokenTest : FSharpFunc<Token, bool> { public FSharpSet<Tuple<string, int>> boundKeys; public string Id;
    [DebuggerNonUserCode]
    internal UnboundQtyTokenTest(FSharpSet<Tuple<string, int>> boundKeys, string id) {
      this.boundKeys = boundKeys;
      this.Id = id;
    }

    public override bool Invoke(Token t) {
      // The class match is exact, ordinal and case-sensitive; any other class returns false
      // without touching the set.
      if (string.Equals(t.Class3, "QTY")) {
        // A new tuple is built on each call; Tuple compares by its items, so set membership works
        // by value. Example: with boundKeys {("L1", 4)} and Id "L1", a QTY token starting at 4
        // gives false, one starting at 9 gives true, and a token of another class gives false.
        if (boundKeys.Contains(new Tuple<string, int>(Id, t.Start3))) return false;
        return true;
      }

      return false;
    }
  }

  /// <summary>
  /// Forwarding wrapper handed out by PipedStringFuncCurried; it adds nothing to the inner call.
  /// </summary>
  [Serializable]
  internal sealed class PipedStringFunc : FSharpFunc<string, string> { [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc; [DebuggerNonUserCode]
    internal PipedStringFunc(FSharpFunc<string, string> clo2) {
      this.InnerFunc = clo2;
    }

    public override string Invoke(string arg20) {
      return InnerFunc.Invoke(arg20);
    }
  }

  [Serializable]
  internal sealed class PipedStringFuncCurried : FSharpFunc<string, FSharpFunc<string, string>> { [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
    [DebuggerNonUserCode]
    internal PipedStringFuncCurried(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
      this.OuterFunc = clo1;
    }

    /// <summary>
    /// Same two-step application as ChainedStringFuncCurried, wrapping the partial result in
    /// PipedStringFunc.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string arg10) {
      FSharpFunc<string, string> arg20 = OuterFunc.Invoke(arg10);
      return new PipedStringFunc(arg20);
    }
  }

  /// <summary>
  /// Projects a row to its "token" field; TokenSetGrouper maps each row of a group through this.
  /// </summary>
  [Serializable]
  internal sealed class RowTokenSelector : FSharpFunc<Row, string> {
    [DebuggerNonUserCode]
    internal RowTokenSelector() {}

    public override string Invoke(Row row) {
      return ReadString(row, "token");
    }

    internal static readonly RowTokenSelector Instance = new RowTokenSelector();
  }

  /// <summary>
  /// Turns one (key, rows) pair, the shape a group-by produces, into (key, set of the rows' token
  /// strings).
  /// </summary>
  [Serializable]
  internal sealed class TokenSetGrouper : FSharpFunc<Tuple<string, FSharpList<Row>>, Tuple<string, FSharpSet<string>>> {
    [DebuggerNonUserCode]
    internal TokenSetGrouper() {}

    public override Tuple<string, FSharpSet<string>> Invoke(Tuple<string, FSharpList<Row>> tupledArg) {
      string item = tupledArg.Item1;
      FSharpList<Row> rows = tupledArg.Item2;
      string item2 = item;
      FSharpList<string> source = ListModule.Map(RowTokenSelector.Instance, rows);
      // Building an FSharpSet drops duplicate tokens and orders them by ordinal string comparison.
      // Example: ("a", rows with tokens "y", "x", "y") gives ("a", {"x"; "y"}); an empty row list
      // gives an empty set.
      var props = new FSharpSet<string>(source);
      return new Tuple<string, FSharpSet<string>>(item2, props);
    }

    internal static readonly TokenSetGrouper Instance = new TokenSetGrouper();
  }

  /// <summary>
  /// Projects a row to its "line" field.
  /// </summary>
  [Serializable]
  internal sealed class RowLineSelector : FSharpFunc<Row, string> {
    [DebuggerNonUserCode]
    internal RowLineSelector() {}

    public override string Invoke(Row row) {
      return ReadString(row, "line");
    }

    internal static readonly RowLineSelector Instance = new RowLineSelector();
  }

  /// <summary>
  /// Matches a string against the captured token's Value3 text, ignoring all whitespace.
  /// </summary>
  [Serializable]
  internal sealed class TokenTextMatcher : FSharpFunc<string, bool> { public Token token;
    [DebuggerNonUserCode]
    internal TokenTextMatcher(Token token) {
      this.token = token;
    }

    /// <summary>
    /// Both sides pass through nfc, then every whitespace run (\s+) is deleted before an ordinal
    /// comparison. Example: "12 kg" matches a token value "12kg", while "12 KG" does not, because
    /// case is kept. The token side is recomputed on every call.
    /// </summary>
    public override bool Invoke(string m) {
      string a = Regex.Replace(nfc(m), "\\s+", "");
      string str = token.Value3;
      string b = Regex.Replace(nfc(str), "\\s+", "");
      return string.Equals(a, b);
    }
  }

  /// <summary>
  /// Forwarding wrapper returned by WrappedStringFuncCurried.
  /// </summary>
  [Serializable]
  internal sealed class WrappedStringFunc : FSharpFunc<string, string> { [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc; [DebuggerNonUserCode]
    internal WrappedStringFunc(FSharpFunc<string, string> clo2) {
      this.InnerFunc = clo2;
    }

    public override string Invoke(string arg20) {
      return InnerFunc.Invoke(arg20);
    }
  }

  [Serializable]
  internal sealed class WrappedStringFuncCurried : FSharpFunc<string, FSharpFunc<string, string>> { [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
    [DebuggerNonUserCode]
    internal WrappedStringFuncCurried(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
      this.OuterFunc = clo1;
    }

    /// <summary>
    /// Applies the first argument and wraps the resulting function in WrappedStringFunc.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string arg10) {
      FSharpFunc<string, string> arg20 = OuterFunc.Invoke(arg10);
      return new WrappedStringFunc(arg20);
    }
  }

  /// <summary>
  /// Forwarding wrapper returned by ForwardedStringFuncCurried.
  /// </summary>
  [Serializable]
  internal sealed class ForwardedStringFunc : FSharpFunc<string, string> { [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc; [DebuggerNonUserCode]
    internal ForwardedStringFunc(FSharpFunc<string, string> clo2) {
      this.InnerFunc = clo2;
    }

    public override string Invoke(string arg20) {
      return InnerFunc.Invoke(arg20);
    }
  }

  [Serializable]
  internal sealed class ForwardedStringFuncCurried : FSharpFunc<string, FSharpFunc<string, string>> { [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
    [DebuggerNonUserCode]
    internal ForwardedStringFuncCurried(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
      this.OuterFunc = clo1;
    }

    /// <summary>
    /// Applies the first argument and wraps the resulting function in ForwardedStringFunc.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string arg10) {
      FSharpFunc<string, string> arg20 = OuterFunc.Invoke(arg10);
      return new ForwardedStringFunc(arg20);
    }
  }

  /// <summary>
  /// Forwarding wrapper returned by DelegatedStringFuncCurried.
  /// </summary>
  [Serializable]
  internal sealed class DelegatedStringFunc : FSharpFunc<string, string> { [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc; [DebuggerNonUserCode]
    internal DelegatedStringFunc(FSharpFunc<string, string> clo2) {
      this.InnerFunc = clo2;
    }

    public override string Invoke(string arg20) {
      return InnerFunc.Invoke(arg20);
    }
  }

  [Serializable]
  internal sealed class DelegatedStringFuncCurried : FSharpFunc<string, FSharpFunc<string, string>> { [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
    [DebuggerNonUserCode]
    internal DelegatedStringFuncCurried(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
      this.OuterFunc = clo1;
    }

    /// <summary>
    /// Applies the first argument and wraps the resulting function in DelegatedStringFunc.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string arg10) {
      FSharpFunc<string, string> arg20 = OuterFunc.Invoke(arg10);
      return new DelegatedStringFunc(arg20);
    }
  }

  /// <summary>
  /// Forwarding wrapper returned by BoundStringFuncCurried.
  /// </summary>
  [Serializable]
  internal sealed class BoundStringFunc : FSharpFunc<string, string> { [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc; [DebuggerNonUserCode]
    internal BoundStringFunc(FSharpFunc<string, string> clo2) {
      this.InnerFunc = clo2;
    }

    public override string Invoke(string arg20) {
      return InnerFunc.Invoke(arg20);
    }
  }

  [Serializable]
  internal sealed class BoundStringFuncCurried : FSharpFunc<string, FSharpFunc<string, string>> { [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
    [DebuggerNonUserCode]
    internal BoundStringFuncCurried(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
      this.OuterFunc = clo1;
    }

    /// <summary>
    /// Applies the first argument and wraps the resulting function in BoundStringFunc.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string arg10) {
      FSharpFunc<string, string> arg20 = OuterFunc.Invoke(arg10);
      return new BoundStringFunc(arg20);
    }
  }

  /// <summary>
  /// Last stage of the three-argument chain: forwards the third string to the function left after
  /// two applications.
  /// </summary>
  [Serializable]
  internal sealed class InnerStringFunc : FSharpFunc<string, string> { [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> DeepestFunc; [DebuggerNonUserCode]
    internal InnerStringFunc(FSharpFunc<string, string> clo3) {
      this.DeepestFunc = clo3;
    }

    public override string Invoke(string arg30) {
      return DeepestFunc.Invoke(arg30);
    }
  }

  [Serializable]
  internal sealed class NestedStringFuncCurried : FSharpFunc<string, FSharpFunc<string, string>> { [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc; [DebuggerNonUserCode]
    internal NestedStringFuncCurried(FSharpFunc<string, FSharpFunc<string, string>> clo2) {
      this.InnerFunc = clo2;
    }

    /// <summary>
    /// Middle stage: applies the second argument and wraps the remaining one-argument function in
    /// InnerStringFunc.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string arg20) {
      FSharpFunc<string, string> arg30 = InnerFunc.Invoke(arg20);
      return new InnerStringFunc(arg30);
    }
  }

  [Serializable]
  internal sealed class TripleStringFuncCurried : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> { [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> OuterFunc;
    [DebuggerNonUserCode]
    internal TripleStringFuncCurried(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1) {
      this.OuterFunc = clo1;
    }

    /// <summary>
    /// Applies the first of three string arguments and wraps the two-argument remainder, so
    /// f.Invoke(a).Invoke(b).Invoke(c) yields OuterFunc.Invoke(a).Invoke(b).Invoke(c).
    /// </summary>
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
      FSharpFunc<string, FSharpFunc<string, string>> arg20 = OuterFunc.Invoke(arg10);
      return new NestedStringFuncCurried(arg20);
    }
  }

  /// <summary>
  /// Returns the row's evList field directly rather than reading a named field through ReadString.
  /// </summary>
  [Serializable]
  internal sealed class RowLinesSelector : FSharpFunc<Row, FSharpList<string>> {
    [DebuggerNonUserCode]
    internal RowLinesSelector() {}

    public override FSharpList<string> Invoke(Row row) {
      return row.evList;
    }

    internal static readonly RowLinesSelector Instance = new RowLinesSelector();
  }

  /// <summary>
  /// Takes the key from a (key, token set) pair of the shape TokenSetGrouper returns and discards
  /// the set.
  /// </summary>
  [Serializable]
  internal sealed class TupleFirstSelector : FSharpFunc<Tuple<string, FSharpSet<string>>, string> {
    [DebuggerNonUserCode]
    internal TupleFirstSelector() {}

    public override string Invoke(Tuple<string, FSharpSet<string>> tupledArg) {
      return tupledArg.Item1;
    }

    internal static readonly TupleFirstSelector Instance = new TupleFirstSelector();
  }

  /// <summary>
  /// Forwarding wrapper returned by ReducedStringFuncCurried.
  /// </summary>
  [Serializable]
  internal sealed class ReducedStringFunc : FSharpFunc<string, string> { [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc; [DebuggerNonUserCode]
    internal ReducedStringFunc(FSharpFunc<string, string> clo2) {
      this.InnerFunc = clo2;
    }

    public override string Invoke(string arg20) {
      return InnerFunc.Invoke(arg20);
    }
  }

  [Serializable]
  internal sealed class ReducedStringFuncCurried : FSharpFunc<string, FSharpFunc<string, string>> { [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
    [DebuggerNonUserCode]
    internal ReducedStringFuncCurried(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
      this.OuterFunc = clo1;
    }

    /// <summary>
    /// Applies the first argument and wraps the resulting function in ReducedStringFunc.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string arg10) {
      FSharpFunc<string, string> arg20 = OuterFunc.Invoke(arg10);
      return new ReducedStringFunc(arg20);
    }
  }

  [Serializable]
  internal sealed class CallsFlattener : FSharpFunc<Row, FSharpList<string>> {
    [DebuggerNonUserCode]
    internal CallsFlattener() {}

    public override FSharpList<string> Invoke(Row w) {
      // callsOf yields a list of lists; ListModule.Concat joins them in order and keeps
      // duplicates. Example: [["a"; "b"]; []; ["c"]] becomes ["a"; "b"; "c"], and an empty outer
      // list gives an empty list.
      FSharpList<FSharpList<string>> lists = callsOf(w);
      return ListModule.Concat(lists);
    }

    internal static readonly CallsFlattener Instance = new CallsFlattener();
  }

  /// <summary>
  /// Matches rows whose "sys" field equals the captured system row's "name" field.
  /// </summary>
  [Serializable]
  internal sealed class SameSystemRowTest : FSharpFunc<Row, bool> { public Row system;
    [DebuggerNonUserCode]
    internal SameSystemRowTest(Row system) {
      this.system = system;
    }

    public override bool Invoke(Row a) {
      // The name is read again on every call. Static string.Equals is ordinal and accepts nulls,
      // so two null reads count as equal.
      return string.Equals(ReadString(a, "sys"), ReadString(system, "name"));
    }
  }

  /// <summary>
  /// Projects a row to its "role" field.
  /// </summary>
  [Serializable]
  internal sealed class RowRoleSelector : FSharpFunc<Row, string> {
    [DebuggerNonUserCode]
    internal RowRoleSelector() {}

    public override string Invoke(Row line) {
      return ReadString(line, "role");
    }

    internal static readonly RowRoleSelector Instance = new RowRoleSelector();
  }

  /// <summary>
  /// Matches rows whose "src" field equals the captured source row's "id", the same cross-field
  /// pattern as SameSystemRowTest.
  /// </summary>
  [Serializable]
  internal sealed class SameSourceRowTest : FSharpFunc<Row, bool> { public Row source;
    [DebuggerNonUserCode]
    internal SameSourceRowTest(Row source) {
      this.source = source;
    }

    public override bool Invoke(Row line) {
      return string.Equals(ReadString(line, "src"), ReadString(source, "id"));
    }
  }

  /// <summary>
  /// Exact membership in the captured set, which compares strings ordinally, so case differences do
  /// not match.
  /// </summary>
  [Serializable]
  internal sealed class RoleSetMembershipTest : FSharpFunc<string, bool> { public FSharpSet<string> roles;
    [DebuggerNonUserCode]
    internal RoleSetMembershipTest(FSharpSet<string> roles) {
      this.roles = roles;
    }

    public override bool Invoke(string value) {
      return roles.Contains(value);
    }
  }

  /// <summary>
  /// Forwarding wrapper returned by ScopedStringFuncCurried.
  /// </summary>
  [Serializable]
  internal sealed class ScopedStringFunc : FSharpFunc<string, string> { [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc; [DebuggerNonUserCode]
    internal ScopedStringFunc(FSharpFunc<string, string> clo2) {
      this.InnerFunc = clo2;
    }

    public override string Invoke(string arg20) {
      return InnerFunc.Invoke(arg20);
    }
  }

  [Serializable]
  internal sealed class ScopedStringFuncCurried : FSharpFunc<string, FSharpFunc<string, string>> { [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
    [DebuggerNonUserCode]
    internal ScopedStringFuncCurried(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
      this.OuterFunc = clo1;
    }

    /// <summary>
    /// Applies the first argument and wraps the resulting function in ScopedStringFunc.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string arg10) {
      FSharpFunc<string, string> arg20 = OuterFunc.Invoke(arg10);
      return new ScopedStringFunc(arg20);
    }
  }

  [Serializable]
  internal sealed class ActiveRowSelector : FSharpFunc<Row, bool> {
    [DebuggerNonUserCode]
    internal ActiveRowSelector() {}

    public override bool Invoke(Row row) {
      // Keeps rows whose stValue is anything other than exactly "assumed"; case matters, so
      // "Assumed" passes, and a null stValue passes too.
      return !string.Equals(row.stValue, "assumed");
    }

    internal static readonly ActiveRowSelector Instance = new ActiveRowSelector();
  }

  /// <summary>
  /// Matches rows whose "src" field equals a captured id string, rather than a field of another row
  /// as in SameSourceRowTest.
  /// </summary>
  [Serializable]
  internal sealed class SourceIdRowTest : FSharpFunc<Row, bool> { public string sourceId;
    [DebuggerNonUserCode]
    internal SourceIdRowTest(string sourceId) {
      this.sourceId = sourceId;
    }

    public override bool Invoke(Row t) {
      return string.Equals(ReadString(t, "src"), sourceId);
    }
  }

  [Serializable]
  internal sealed class SourceRoleRowFilter : FSharpFunc<Row, bool> { public string sourceId; public string role;
    [DebuggerNonUserCode]
    internal SourceRoleRowFilter(string sourceId, string role) {
      this.sourceId = sourceId;
      this.role = role;
    }

    public override bool Invoke(Row l) {
      // Both fields must match; "role" is read only once "src" already matches. Example: with
      // sourceId "S1" and role "buyer", a row (S1, buyer) passes, while rows (S1, seller) and (S2,
      // buyer) fail.
      if (string.Equals(ReadString(l, "src"), sourceId)) return string.Equals(ReadString(l, "role"), role);
      return false;
    }
  }

  /// <summary>
  /// Projects a row to its "of" field.
  /// </summary>
  [Serializable]
  internal sealed class RowOfSelector : FSharpFunc<Row, string> {
    [DebuggerNonUserCode]
    internal RowOfSelector() {}

    public override string Invoke(Row t) {
      return ReadString(t, "of");
    }

    internal static readonly RowOfSelector Instance = new RowOfSelector();
  }
  }
}
