/*
 * Supplies the small F# function objects that the docs engine passes to list and sequence
 * functions. Predicates match catalog entries by id, path, file name or alias, either exactly or
 * by substring. Other predicates match section headings, and one comparator orders scored JSON
 * results. Wrapper classes take the arguments of curried string- and int-producing functions one
 * stage at a time and forward them to an inner function. Stateful objects capture their lowered
 * query strings in constructor fields, and stateless ones are shared through static singleton
 * instances.
 */
using System;
using Microsoft.FSharp.Core;
namespace Melronor.Host {
public static partial class HostDocsEngine {
  /// <summary>
  /// Keeps a catalog entry only when its id (Item1) is not in HostDocsEngine.internalOnlyDocIds.
  /// The other five tuple items are unpacked but play no part in the result.
  /// </summary>
  internal sealed class NotInternalOnlyFilter : FSharpFunc<System.Tuple<string, string, string, string, string, Microsoft.FSharp.Collections.FSharpList<string>>, bool> {
    /// <summary>
    /// The filter has no state, so one shared instance serves every call.
    /// </summary>
    internal static readonly NotInternalOnlyFilter NotInternalOnlyInstance = new NotInternalOnlyFilter();
    public override bool Invoke(System.Tuple<string, string, string, string, string, Microsoft.FSharp.Collections.FSharpList<string>> tupledArg) { string docId = tupledArg.Item1; string item2 = tupledArg.Item2; string item3 = tupledArg.Item3; string item4 = tupledArg.Item4; string docPathRaw = tupledArg.Item5; Microsoft.FSharp.Collections.FSharpList<string> aliases = tupledArg.Item6; return !(HostDocsEngine.internalOnlyDocIds).Contains(docId); }
  }
  /// <summary>
  /// Final stage of the three-argument chain that starts at BoolCurriedFunc: it passes the last
  /// string to the inner function and returns its result unchanged.
  /// </summary>
  internal sealed class WrappedStringFunc : FSharpFunc<string, string> {
    /// <summary>
    /// Hidden from debugger variable windows, so inspecting the wrapper does not expand the nested
    /// function chain.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;
    /// <summary>
    /// Marked as non-user code so that a debugger with Just My Code steps over the constructor.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal WrappedStringFunc(FSharpFunc<string, string> inner) { this.Inner = inner; }
    public override string Invoke(string arg30) { return this.Inner.Invoke(arg30); }
  }
  /// <summary>
  /// Middle stage of the bool, string, string -&gt; string chain. Each call applies one string and
  /// wraps the partial result, so every stage of every application allocates a new wrapper.
  /// </summary>
  internal sealed class CurriedStringFunc : FSharpFunc<string, FSharpFunc<string, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal CurriedStringFunc(FSharpFunc<string, FSharpFunc<string, string>> inner) { this.Inner = inner; }
    public override FSharpFunc<string, string> Invoke(string arg20) { FSharpFunc<string, string> next = this.Inner.Invoke(arg20); return new WrappedStringFunc(next); }
  }
  /// <summary>
  /// Entry stage of the chain that takes a bool, then two strings, then yields a string. Invoke
  /// applies the bool and hands the remaining two-string function to CurriedStringFunc.
  /// </summary>
  internal sealed class BoolCurriedFunc : FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, string>>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal BoolCurriedFunc(FSharpFunc<bool, FSharpFunc<string, FSharpFunc<string, string>>> inner) { this.Inner = inner; }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(bool arg10) { FSharpFunc<string, FSharpFunc<string, string>> next = this.Inner.Invoke(arg10); return new CurriedStringFunc(next); }
  }
  /// <summary>
  /// Final stage for BoolStringFunc: it forwards the single remaining string to the inner function.
  /// </summary>
  internal sealed class StringFuncAdapter : FSharpFunc<string, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringFuncAdapter(FSharpFunc<string, string> inner) { this.Inner = inner; }
    public override string Invoke(string arg20) { return this.Inner.Invoke(arg20); }
  }
  /// <summary>
  /// Two-stage chain of a bool and then a string to a string. Applying the bool returns a
  /// StringFuncAdapter that waits for the string.
  /// </summary>
  internal sealed class BoolStringFunc : FSharpFunc<bool, FSharpFunc<string, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<bool, FSharpFunc<string, string>> Inner;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal BoolStringFunc(FSharpFunc<bool, FSharpFunc<string, string>> inner) { this.Inner = inner; }
    public override FSharpFunc<string, string> Invoke(bool arg10) { FSharpFunc<string, string> next = this.Inner.Invoke(arg10); return new StringFuncAdapter(next); }
  }
  /// <summary>
  /// Final stage for IntCurriedStringFunc: it forwards the second int and returns the inner
  /// function's string.
  /// </summary>
  internal sealed class IntStringFuncAdapter : FSharpFunc<int, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> Inner;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal IntStringFuncAdapter(FSharpFunc<int, string> inner) { this.Inner = inner; }
    public override string Invoke(int arg20) { return this.Inner.Invoke(arg20); }
  }
  /// <summary>
  /// Two-stage chain of int and int to string. Applying the first int returns an
  /// IntStringFuncAdapter holding the partial result.
  /// </summary>
  internal sealed class IntCurriedStringFunc : FSharpFunc<int, FSharpFunc<int, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<int, string>> Inner;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal IntCurriedStringFunc(FSharpFunc<int, FSharpFunc<int, string>> inner) { this.Inner = inner; }
    public override FSharpFunc<int, string> Invoke(int arg10) { FSharpFunc<int, string> next = this.Inner.Invoke(arg10); return new IntStringFuncAdapter(next); }
  }
  /// <summary>
  /// Final stage for SourceUrlFormatter: it passes the second string straight through.
  /// </summary>
  internal sealed class StringFuncWrapper : FSharpFunc<string, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringFuncWrapper(FSharpFunc<string, string> inner) { this.Inner = inner; }
    public override string Invoke(string arg20) { return this.Inner.Invoke(arg20); }
  }
  /// <summary>
  /// Takes two strings one at a time for its inner function. Whatever text is built comes entirely
  /// from Inner, and this class only stages the arguments.
  /// </summary>
  internal sealed class SourceUrlFormatter : FSharpFunc<string, FSharpFunc<string, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal SourceUrlFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner) { this.Inner = inner; }
    public override FSharpFunc<string, string> Invoke(string arg10) { FSharpFunc<string, string> next = this.Inner.Invoke(arg10); return new StringFuncWrapper(next); }
  }
  /// <summary>
  /// Compares the candidate with ToLowerInvariant against qLower by ordinal equality. qLower must
  /// already be lowercase: "Intro" matches a qLower of "intro" but never a qLower of "Intro".
  /// </summary>
  internal sealed class LowerEqualsPredicate : FSharpFunc<string, bool> {
    public string qLower;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal LowerEqualsPredicate(string qLower) { this.qLower = qLower; }
    /// <summary>
    /// A null candidate throws on ToLowerInvariant, so callers must pass non-null strings.
    /// </summary>
    public override bool Invoke(string a) { return string.Equals(a.ToLowerInvariant(), this.qLower); }
  }
  /// <summary>
  /// Looks up a term inside a lowered section body and returns Some with the position of its first
  /// occurrence, or None when the term is absent.
  /// </summary>
  internal sealed class FindBodyIndexOption : FSharpFunc<string, FSharpOption<int>> {
    /// <summary>
    /// Lowered body text that is searched by ordinal comparison. The search is case-insensitive
    /// only if callers also lower each term.
    /// </summary>
    public string secBodyLower;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal FindBodyIndexOption(string secBodyLower) { this.secBodyLower = secBodyLower; }
    /// <summary>
    /// Example: with the body "alpha beta" and the term "beta", IndexOf returns 6, giving Some 6.
    /// An empty term gives Some 0, because an ordinal IndexOf of an empty string is 0. Returning
    /// null is how F# represents None.
    /// </summary>
    public override FSharpOption<int> Invoke(string t) { int i = this.secBodyLower.IndexOf(t, global::System.StringComparison.Ordinal); if (i >= 0) { return FSharpOption<int>.Some(i); } else { return null; } }
  }
  /// <summary>
  /// Final stage for IntCurriedStringWrapper: it forwards the second int.
  /// </summary>
  internal sealed class IntStringFuncWrapper : FSharpFunc<int, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> Inner;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal IntStringFuncWrapper(FSharpFunc<int, string> inner) { this.Inner = inner; }
    public override string Invoke(int arg20) { return this.Inner.Invoke(arg20); }
  }
  /// <summary>
  /// Another int, int -&gt; string staging wrapper. The first int is applied here, and the partial
  /// result waits in an IntStringFuncWrapper.
  /// </summary>
  internal sealed class IntCurriedStringWrapper : FSharpFunc<int, FSharpFunc<int, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<int, string>> Inner;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal IntCurriedStringWrapper(FSharpFunc<int, FSharpFunc<int, string>> inner) { this.Inner = inner; }
    public override FSharpFunc<int, string> Invoke(int arg10) { FSharpFunc<int, string> next = this.Inner.Invoke(arg10); return new IntStringFuncWrapper(next); }
  }
  /// <summary>
  /// Final stage for SourceUrlSectionFormatter: it forwards the second string.
  /// </summary>
  internal sealed class StringFuncHolder : FSharpFunc<string, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringFuncHolder(FSharpFunc<string, string> inner) { this.Inner = inner; }
    public override string Invoke(string arg20) { return this.Inner.Invoke(arg20); }
  }
  /// <summary>
  /// Stages two string arguments for its inner function, and all output comes from Inner.
  /// </summary>
  internal sealed class SourceUrlSectionFormatter : FSharpFunc<string, FSharpFunc<string, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal SourceUrlSectionFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner) { this.Inner = inner; }
    public override FSharpFunc<string, string> Invoke(string arg10) { FSharpFunc<string, string> next = this.Inner.Invoke(arg10); return new StringFuncHolder(next); }
  }
  /// <summary>
  /// Final stage for ApiReadUrlFormatter: it forwards the second string.
  /// </summary>
  internal sealed class StringFuncBridge : FSharpFunc<string, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringFuncBridge(FSharpFunc<string, string> inner) { this.Inner = inner; }
    public override string Invoke(string arg20) { return this.Inner.Invoke(arg20); }
  }
  /// <summary>
  /// Stages two string arguments, wrapping the partial result in a StringFuncBridge.
  /// </summary>
  internal sealed class ApiReadUrlFormatter : FSharpFunc<string, FSharpFunc<string, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ApiReadUrlFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner) { this.Inner = inner; }
    public override FSharpFunc<string, string> Invoke(string arg10) { FSharpFunc<string, string> next = this.Inner.Invoke(arg10); return new StringFuncBridge(next); }
  }
  /// <summary>
  /// Drops the integer key of a (key, object) pair and keeps the JsonObject, for example after the
  /// pairs have been sorted by key.
  /// </summary>
  internal sealed class MatchJsonSelector : FSharpFunc<Tuple<int, global::System.Text.Json.Nodes.JsonObject>, global::System.Text.Json.Nodes.JsonObject> {
    internal static readonly MatchJsonSelector SecondItemSelectorInstance = new MatchJsonSelector();
    public override global::System.Text.Json.Nodes.JsonObject Invoke(Tuple<int, global::System.Text.Json.Nodes.JsonObject> tupledArg) { return tupledArg.Item2; }
  }
  /// <summary>
  /// Behaves the same as MatchJsonSelector: it returns Item2 and ignores Item1.
  /// </summary>
  internal sealed class JsonObjectItemSelector : FSharpFunc<Tuple<int, global::System.Text.Json.Nodes.JsonObject>, global::System.Text.Json.Nodes.JsonObject> {
    internal static readonly JsonObjectItemSelector JsonItemSelectorInstance = new JsonObjectItemSelector();
    public override global::System.Text.Json.Nodes.JsonObject Invoke(Tuple<int, global::System.Text.Json.Nodes.JsonObject> tupledArg) { return tupledArg.Item2; }
  }
  /// <summary>
  /// Orders (int, JsonObject) pairs by their int alone and never looks at the JSON.
  /// </summary>
  internal sealed class IntKeyTupleComparer : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Tuple<int, global::System.Text.Json.Nodes.JsonObject>, Tuple<int, global::System.Text.Json.Nodes.JsonObject>, int> {
    internal static readonly IntKeyTupleComparer IntKeyComparerInstance = new IntKeyTupleComparer();
    /// <summary>
    /// Returns (b &gt; a) - (b &lt; a), which reverses the usual sign, so sorting with it puts
    /// larger keys first. Example: a = 3 and b = 7 give 1 - 0 = 1, so a sorts after b. Equal keys
    /// give 0, and the order of ties is then left to the sort.
    /// </summary>
    public override int Invoke(Tuple<int, global::System.Text.Json.Nodes.JsonObject> a, Tuple<int, global::System.Text.Json.Nodes.JsonObject> b) { int keyB = b.Item1; int keyA = a.Item1; return (keyB > keyA ? 1 : 0) - (keyB < keyA ? 1 : 0); }
  }
  /// <summary>
  /// Alias test used by DocMatchPredicate. It uses OrdinalIgnoreCase, so it matches whether or not
  /// reqLower was actually lowered.
  /// </summary>
  internal sealed class RequestedLowerEquals : FSharpFunc<string, bool> {
    public string reqLower;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal RequestedLowerEquals(string reqLower) { this.reqLower = reqLower; }
    public override bool Invoke(string a) { return a.Equals(this.reqLower, global::System.StringComparison.OrdinalIgnoreCase); }
  }
  /// <summary>
  /// Exact lookup of a requested document against one catalog entry. Only Item1 (id), Item5 (path)
  /// and Item6 (aliases) are used.
  /// </summary>
  internal sealed class DocMatchPredicate : FSharpFunc<Tuple<string, string, string, string, string, Microsoft.FSharp.Collections.FSharpList<string>>, bool> {
    public string reqDoc;
    public string reqLower;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal DocMatchPredicate(string reqDoc, string reqLower) { this.reqDoc = reqDoc; this.reqLower = reqLower; }
    /// <summary>
    /// Checks, in order: the id, the full path, the file name without extension, and the file name
    /// with extension, each case-insensitively against reqDoc. Only then are the aliases scanned.
    /// Example: path "docs/Guide.md" matches a reqDoc of "guide", "guide.md" or "docs/guide.md".
    /// Path.GetFileName uses the platform's directory separators.
    /// </summary>
    public override bool Invoke(Tuple<string, string, string, string, string, Microsoft.FSharp.Collections.FSharpList<string>> tupledArg) { string docId = tupledArg.Item1; string item2 = tupledArg.Item2; string item3 = tupledArg.Item3; string item4 = tupledArg.Item4; string docPathRaw = tupledArg.Item5; Microsoft.FSharp.Collections.FSharpList<string> aliases = tupledArg.Item6; if (docId.Equals(this.reqDoc, global::System.StringComparison.OrdinalIgnoreCase) || docPathRaw.Equals(this.reqDoc, global::System.StringComparison.OrdinalIgnoreCase) || global::System.IO.Path.GetFileNameWithoutExtension(docPathRaw).Equals(this.reqDoc, global::System.StringComparison.OrdinalIgnoreCase) || global::System.IO.Path.GetFileName(docPathRaw).Equals(this.reqDoc, global::System.StringComparison.OrdinalIgnoreCase)) { return true; } else { return Microsoft.FSharp.Collections.ListModule.Exists(new RequestedLowerEquals(this.reqLower), aliases); } }
  }
  /// <summary>
  /// Case-insensitive alias equality used by CleanDocMatchPredicate.
  /// </summary>
  internal sealed class CleanEqualsPredicate : FSharpFunc<string, bool> {
    public string cleanLower;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal CleanEqualsPredicate(string cleanLower) { this.cleanLower = cleanLower; }
    public override bool Invoke(string a) { return a.Equals(this.cleanLower, global::System.StringComparison.OrdinalIgnoreCase); }
  }
  /// <summary>
  /// Exact match of a cleaned query. It differs from DocMatchPredicate by omitting the
  /// file-name-with-extension check.
  /// </summary>
  internal sealed class CleanDocMatchPredicate : FSharpFunc<Tuple<string, string, string, string, string, Microsoft.FSharp.Collections.FSharpList<string>>, bool> {
    public string clean;
    public string cleanLower;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal CleanDocMatchPredicate(string clean, string cleanLower) { this.clean = clean; this.cleanLower = cleanLower; }
    /// <summary>
    /// Example: path "docs/Guide.md" with clean = "guide.md" fails both path checks, because the
    /// name without extension is "Guide". The entry then matches only if the id or an alias equals
    /// "guide.md". With clean = "guide", the entry does match.
    /// </summary>
    public override bool Invoke(Tuple<string, string, string, string, string, Microsoft.FSharp.Collections.FSharpList<string>> tupledArg) { string docId = tupledArg.Item1; string item2 = tupledArg.Item2; string item3 = tupledArg.Item3; string item4 = tupledArg.Item4; string docPathRaw = tupledArg.Item5; Microsoft.FSharp.Collections.FSharpList<string> aliases = tupledArg.Item6; if (docId.Equals(this.clean, global::System.StringComparison.OrdinalIgnoreCase) || docPathRaw.Equals(this.clean, global::System.StringComparison.OrdinalIgnoreCase) || global::System.IO.Path.GetFileNameWithoutExtension(docPathRaw).Equals(this.clean, global::System.StringComparison.OrdinalIgnoreCase)) { return true; } else { return Microsoft.FSharp.Collections.ListModule.Exists(new CleanEqualsPredicate(this.cleanLower), aliases); } }
  }
  /// <summary>
  /// Two-way fuzzy alias match. The alias matches if it contains the query, or, when the alias is
  /// at least 3 characters, if the query contains the alias.
  /// </summary>
  internal sealed class LowerContainsPredicate : FSharpFunc<string, bool> {
    public string cleanLower;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal LowerContainsPredicate(string cleanLower) { this.cleanLower = cleanLower; }
    /// <summary>
    /// Example: query "getting-started" with alias "start" has length 5 and is contained in the
    /// query, so it matches. Alias "go" with query "go-lang" fails both tests, because the
    /// 3-character minimum stops very short aliases matching many queries. An empty cleanLower
    /// matches every alias. string.Contains here is ordinal, so both sides rely on lowering.
    /// </summary>
    public override bool Invoke(string a) { string c = a.ToLowerInvariant(); if (c.Contains(this.cleanLower)) { return true; } if (c.Length >= 3) { return this.cleanLower.Contains(c); } else { return false; } }
  }
  /// <summary>
  /// Fuzzy lookup over a catalog entry. It applies the same two-way containment rule to the lowered
  /// id, then to each alias through LowerContainsPredicate. The path is not consulted.
  /// </summary>
  internal sealed class LowerContainsAnyPredicate : FSharpFunc<Tuple<string, string, string, string, string, Microsoft.FSharp.Collections.FSharpList<string>>, bool> {
    public string cleanLower;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal LowerContainsAnyPredicate(string cleanLower) { this.cleanLower = cleanLower; }
    public override bool Invoke(Tuple<string, string, string, string, string, Microsoft.FSharp.Collections.FSharpList<string>> tupledArg) { string docId = tupledArg.Item1; string item2 = tupledArg.Item2; string item3 = tupledArg.Item3; string item4 = tupledArg.Item4; string docPathRaw = tupledArg.Item5; Microsoft.FSharp.Collections.FSharpList<string> aliases = tupledArg.Item6; string n = docId.ToLowerInvariant(); if (n.Contains(this.cleanLower) || (n.Length >= 3 && this.cleanLower.Contains(n))) { return true; } return Microsoft.FSharp.Collections.ListModule.Exists(new LowerContainsPredicate(this.cleanLower), aliases); }
  }
  /// <summary>
  /// Projects a catalog entry to its id (Item1), discarding the other fields.
  /// </summary>
  internal sealed class CatalogDescriber : FSharpFunc<Tuple<string, string, string, string, string, Microsoft.FSharp.Collections.FSharpList<string>>, string> {
    /// <summary>
    /// Stateless, so it is shared as a single instance.
    /// </summary>
    internal static readonly CatalogDescriber FirstItemSelectorInstance = new CatalogDescriber();
    public override string Invoke(Tuple<string, string, string, string, string, Microsoft.FSharp.Collections.FSharpList<string>> tupledArg) { string docId = tupledArg.Item1; string item2 = tupledArg.Item2; string item3 = tupledArg.Item3; string item4 = tupledArg.Item4; string docPathRaw = tupledArg.Item5; Microsoft.FSharp.Collections.FSharpList<string> aliases = tupledArg.Item6; return docId; }
  }
  /// <summary>
  /// Final stage for NotFoundMessageFormatter: it forwards the second string.
  /// </summary>
  internal sealed class StringFuncShell : FSharpFunc<string, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal StringFuncShell(FSharpFunc<string, string> inner) { this.Inner = inner; }
    public override string Invoke(string arg20) { return this.Inner.Invoke(arg20); }
  }
  /// <summary>
  /// Stages two string arguments for its inner function, wrapping the partial result in a
  /// StringFuncShell.
  /// </summary>
  internal sealed class NotFoundMessageFormatter : FSharpFunc<string, FSharpFunc<string, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal NotFoundMessageFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner) { this.Inner = inner; }
    public override FSharpFunc<string, string> Invoke(string arg10) { FSharpFunc<string, string> next = this.Inner.Invoke(arg10); return new StringFuncShell(next); }
  }
  /// <summary>
  /// Precise section match against a six-item section tuple, using only the heading (Item2) and
  /// name (Item3). secLower must be lowercase, because every comparison is ordinal.
  /// </summary>
  internal sealed class SectionHeadingPredicate : FSharpFunc<Tuple<int, string, string, int, int, string>, bool> {
    public string secLower;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal SectionHeadingPredicate(string secLower) { this.secLower = secLower; }
    /// <summary>
    /// The heading is lowered, leading '§' characters are stripped, and whitespace is trimmed. It
    /// then matches when it equals secLower, when the lowered name equals it, or when the heading
    /// starts with secLower followed by a space, '.', or ':'. Example: secLower "3" matches "§3.
    /// Setup" but not "§31 Other". A heading " §3" keeps its '§', because TrimStart runs before
    /// Trim.
    /// </summary>
    public override bool Invoke(Tuple<int, string, string, int, int, string> tupledArg) { int item1 = tupledArg.Item1; string heading = tupledArg.Item2; string name = tupledArg.Item3; int item4 = tupledArg.Item4; int item5 = tupledArg.Item5; string item6 = tupledArg.Item6; string hdr = heading.ToLowerInvariant().TrimStart('§').Trim(); string nameLower = name.ToLowerInvariant(); if (string.Equals(hdr, this.secLower) || string.Equals(nameLower, this.secLower) || hdr.StartsWith(this.secLower + " ", global::System.StringComparison.Ordinal) || hdr.StartsWith(this.secLower + ".", global::System.StringComparison.Ordinal)) { return true; } else { return hdr.StartsWith(this.secLower + ":", global::System.StringComparison.Ordinal); } }
  }
  /// <summary>
  /// Looser section match: it accepts any heading or name that contains secLower as a substring.
  /// For example, "3" matches "§31 Other", which SectionHeadingPredicate rejects.
  /// </summary>
  internal sealed class SectionContainsPredicate : FSharpFunc<Tuple<int, string, string, int, int, string>, bool> {
    public string secLower;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal SectionContainsPredicate(string secLower) { this.secLower = secLower; }
    public override bool Invoke(Tuple<int, string, string, int, int, string> tupledArg) { int item1 = tupledArg.Item1; string heading = tupledArg.Item2; string name = tupledArg.Item3; int item4 = tupledArg.Item4; int item5 = tupledArg.Item5; string item6 = tupledArg.Item6; if (heading.ToLowerInvariant().Contains(this.secLower)) { return true; } else { return name.ToLowerInvariant().Contains(this.secLower); } }
  }
  /// <summary>
  /// Lowers each line and tests ordinal containment of secLower, so secLower must already be
  /// lowercase for the match to be case-insensitive.
  /// </summary>
  internal sealed class ContainsLowerPredicate : FSharpFunc<string, bool> {
    public string secLower;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal ContainsLowerPredicate(string secLower) { this.secLower = secLower; }
    public override bool Invoke(string l) { return l.ToLowerInvariant().Contains(this.secLower); }
  }
  /// <summary>
  /// Final stage of an int, int -&gt; string chain: it forwards the second int to the inner
  /// function.
  /// </summary>
  internal sealed class IntStringShell : FSharpFunc<int, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> Inner;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal IntStringShell(FSharpFunc<int, string> inner) { this.Inner = inner; }
    public override string Invoke(int arg30) { return this.Inner.Invoke(arg30); }
  }
  internal sealed partial class Int2ToStringAdapter : FSharpFunc<int, FSharpFunc<int, string>> {
    /// <summary>
    /// Holds the two-stage int, int -&gt; string function for Int2ToStringAdapter, hidden from the
    /// debugger like the other Inner fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<int, string>> Inner;
  }
}
}
