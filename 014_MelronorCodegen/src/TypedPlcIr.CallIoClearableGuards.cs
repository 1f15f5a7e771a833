/*
 * Defines small F# function objects that the TypedPlcIr code generator passes to list functions.
 * They do dictionary key tests, select and filter IO channel writers, transfer edges and mutex
 * partners, and build boolean ScalarExpression guards. Classes that need context hold it in public
 * fields set by their constructor. Stateless classes expose one shared static Instance. The
 * 8-tuple functions read only a few items: Item2 is the call spec, and Item6 and Item7 are names
 * turned into BOOL references. Each curried string function wraps the function returned by its
 * outer function in a forwarder that delegates unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.Codegen{
public static partial class TypedPlcIr{
  internal sealed partial class TokenRootContains : FSharpFunc<string, bool>{
    /// <summary>
    /// Keeps the given dictionary as is; Invoke consults only its keys, never the stored values.
    /// </summary>
    [DebuggerNonUserCode]
    internal TokenRootContains(Dictionary<string, string> wTokenRoot){
      this.wTokenRoot = wTokenRoot;
    }
    /// <summary>
    /// True only when key is present in wTokenRoot; a null key makes Dictionary.ContainsKey throw
    /// ArgumentNullException rather than return false.
    /// </summary>
    public override bool Invoke(string key) {
      return wTokenRoot.ContainsKey(key);
    }
  }

  /// <summary>
  /// Wraps a string-to-string function and passes every argument straight through, so its result is
  /// exactly InnerFunc's; CurriedStringFuncA uses it to wrap its second stage.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncForwarderA : FSharpFunc<string, string>{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc;
    [DebuggerNonUserCode]
    internal StringFuncForwarderA(FSharpFunc<string, string> innerFunc){
      this.InnerFunc = innerFunc;
    }
    public override string Invoke(string value) {
      return InnerFunc.Invoke(value);
    }
  }

  [Serializable]
  internal sealed class CurriedStringFuncA : FSharpFunc<string, FSharpFunc<string, string>>{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
    [DebuggerNonUserCode]
    internal CurriedStringFuncA(FSharpFunc<string, FSharpFunc<string, string>> outerFunc){
      this.OuterFunc = outerFunc;
    }
    /// <summary>
    /// Applies the outer function to the first argument and wraps the resulting function, so
    /// f.Invoke(a).Invoke(b) yields the same string as calling OuterFunc directly.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string value) {
      var inner = this.OuterFunc.Invoke(value);
      return new StringFuncForwarderA(inner);
    }
  }

  /// <summary>
  /// Same pass-through as StringFuncForwarderA, paired with CurriedStringFuncB2.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncForwarderB2 : FSharpFunc<string, string>{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc;
    [DebuggerNonUserCode]
    internal StringFuncForwarderB2(FSharpFunc<string, string> innerFunc){
      this.InnerFunc = innerFunc;
    }
    public override string Invoke(string value) {
      return InnerFunc.Invoke(value);
    }
  }

  [Serializable]
  internal sealed class CurriedStringFuncB2 : FSharpFunc<string, FSharpFunc<string, string>>{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
    [DebuggerNonUserCode]
    internal CurriedStringFuncB2(FSharpFunc<string, FSharpFunc<string, string>> outerFunc){
      this.OuterFunc = outerFunc;
    }
    /// <summary>
    /// Two-step application; the second stage is wrapped in StringFuncForwarderB2 but behaves like
    /// OuterFunc's own result.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string value) {
      var inner = this.OuterFunc.Invoke(value);
      return new StringFuncForwarderB2(inner);
    }
  }

  /// <summary>
  /// Pass-through wrapper paired with CurriedStringFuncC2.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncForwarderC2 : FSharpFunc<string, string>{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc;
    [DebuggerNonUserCode]
    internal StringFuncForwarderC2(FSharpFunc<string, string> innerFunc){
      this.InnerFunc = innerFunc;
    }
    public override string Invoke(string value) {
      return InnerFunc.Invoke(value);
    }
  }

  [Serializable]
  internal sealed class CurriedStringFuncC2 : FSharpFunc<string, FSharpFunc<string, string>>{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
    [DebuggerNonUserCode]
    internal CurriedStringFuncC2(FSharpFunc<string, FSharpFunc<string, string>> outerFunc){
      this.OuterFunc = outerFunc;
    }
    /// <summary>
    /// Same two-step scheme as the A and B2 variants, wrapping the second stage in
    /// StringFuncForwarderC2.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string value) {
      var inner = this.OuterFunc.Invoke(value);
      return new StringFuncForwarderC2(inner);
    }
  }

  [Serializable]
  internal sealed class WriterWorkIdSelector : FSharpFunc<IoChannelWriterSpecV2, string>{
    [DebuggerNonUserCode]
    internal WriterWorkIdSelector(){
    }
    /// <summary>
    /// Projects a writer spec to its WriterWorkId; the shared Instance is reused because the class
    /// has no state.
    /// </summary>
    public override string Invoke(IoChannelWriterSpecV2 wr) {
      return wr.WriterWorkId;
    }
    internal static readonly WriterWorkIdSelector Instance = new WriterWorkIdSelector();
  }

  [Serializable]
  internal sealed class WriterWorkIdsSelector : FSharpFunc<IoChannelBindingV2, FSharpList<string>>{
    [DebuggerNonUserCode]
    internal WriterWorkIdsSelector(){
    }
    /// <summary>
    /// Maps every writer of the channel to its work id in list order; duplicates are kept and a
    /// channel with no writers yields an empty list.
    /// </summary>
    public override FSharpList<string> Invoke(IoChannelBindingV2 ch) {
      return ListModule.Map<IoChannelWriterSpecV2, string>(WriterWorkIdSelector.Instance, ch.Writers);
    }
    internal static readonly WriterWorkIdsSelector Instance = new WriterWorkIdsSelector();
  }

  [Serializable]
  internal sealed class IsOutputDirection : FSharpFunc<IoChannelBindingV2, bool>{
    [DebuggerNonUserCode]
    internal IsOutputDirection(){
    }
    /// <summary>
    /// True only when the channel's Direction equals IoDirOutput under F# generic structural
    /// equality; every other direction returns false.
    /// </summary>
    public override bool Invoke(IoChannelBindingV2 ch) {
      var direction = ch.Direction;
      var outputDirection = IoDirectionV2.IoDirOutput;
      return direction.Equals(outputDirection, LanguagePrimitives.GenericEqualityComparer);
    }
    internal static readonly IsOutputDirection Instance = new IsOutputDirection();
  }

  [Serializable]
  internal sealed class EndpointMatchesSource : FSharpFunc<EndpointItem, bool>{
    /// <summary>
    /// Work whose Id is compared against each endpoint's Ref.
    /// </summary>
    public IrWork Work;
    [DebuggerNonUserCode]
    internal EndpointMatchesSource(IrWork work){
      this.Work = work;
    }
    /// <summary>
    /// Ordinal string comparison of the endpoint Ref with the captured work's Id; two nulls compare
    /// equal.
    /// </summary>
    public override bool Invoke(EndpointItem s) {
      return string.Equals(s.Ref, Work.Id);
    }
  }

  [Serializable]
  internal sealed class EndpointMatchesTarget : FSharpFunc<EndpointItem, bool>{
    /// <summary>
    /// Work whose Id is compared against each target endpoint's Ref.
    /// </summary>
    public IrWork Work;
    [DebuggerNonUserCode]
    internal EndpointMatchesTarget(IrWork work){
      this.Work = work;
    }
    /// <summary>
    /// Same test as EndpointMatchesSource but applied to edge targets.
    /// </summary>
    public override bool Invoke(EndpointItem t) {
      return string.Equals(t.Ref, Work.Id);
    }
  }

  [Serializable]
  internal sealed class IsTransferEdgeForWork : FSharpFunc<IrEdgeGroup, bool>{
    public IrWork Work;
    [DebuggerNonUserCode]
    internal IsTransferEdgeForWork(IrWork work){
      this.Work = work;
    }
    /// <summary>
    /// Keeps an edge only if it is a transfer, not an explicit reset, and names the work among its
    /// sources or targets. The &amp;&amp; operators short-circuit, so endpoint lists are scanned
    /// only for non-reset transfers, and Exists stops at the first hit. Example: a transfer with
    /// Sources [W1] and Targets [W2] passes for W2 via the target check.
    /// </summary>
    public override bool Invoke(IrEdgeGroup ed) {
      return ed.IsTransfer && !ed.IsExplicitReset && (ListModule.Exists<EndpointItem>(new EndpointMatchesSource(Work), ed.Sources) || ListModule.Exists<EndpointItem>(new EndpointMatchesTarget(Work), ed.Targets));
    }
  }

  [Serializable]
  internal sealed class ParseCallIoSummary : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, Tuple<IrCallSpec, ParsedIoSummary>>{
    [DebuggerNonUserCode]
    internal ParseCallIoSummary(){
    }
    /// <summary>
    /// Ignores every tuple item except Item2, the call spec, and returns it together with the parse
    /// of its IoSpecs so later filters see both.
    /// </summary>
    public override Tuple<IrCallSpec, ParsedIoSummary> Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>> tupledArg) {
      var cb = tupledArg.Item2;
      var parsed = StructuredIoSpec.parseSpecs(cb.IoSpecs);
      return new Tuple<IrCallSpec, ParsedIoSummary>(cb, parsed);
    }
    internal static readonly ParseCallIoSummary Instance = new ParseCallIoSummary();
  }

  [Serializable]
  internal sealed class HasNoInputs : FSharpFunc<Tuple<IrCallSpec, ParsedIoSummary>, bool>{
    [DebuggerNonUserCode]
    internal HasNoInputs(){
    }
    /// <summary>
    /// True when the parsed summary has no inputs at all.
    /// </summary>
    public override bool Invoke(Tuple<IrCallSpec, ParsedIoSummary> tupledArg) {
      var parsed = tupledArg.Item2;
      return parsed.Inputs.IsEmpty;
    }
    internal static readonly HasNoInputs Instance = new HasNoInputs();
  }

  [Serializable]
  internal sealed class HasLevelSenseQualifier : FSharpFunc<Tuple<IrCallSpec, ParsedIoSummary>, bool>{
    /// <summary>
    /// Keyed by call id; only key presence matters here.
    /// </summary>
    public Dictionary<string, string> callLevelSenseQual;
    [DebuggerNonUserCode]
    internal HasLevelSenseQualifier(Dictionary<string, string> callLevelSenseQual){
      this.callLevelSenseQual = callLevelSenseQual;
    }
    /// <summary>
    /// Requires at least one parsed input and an entry for the call's id. Because of
    /// short-circuiting, the dictionary is not consulted for calls without inputs, so this never
    /// overlaps HasNoInputs.
    /// </summary>
    public override bool Invoke(Tuple<IrCallSpec, ParsedIoSummary> tupledArg) {
      var cb = tupledArg.Item1;
      var parsed = tupledArg.Item2;
      return !parsed.Inputs.IsEmpty && callLevelSenseQual.ContainsKey(cb.CallId);
    }
  }

  [Serializable]
  internal sealed class ContactAndInputs : FSharpFunc<Tuple<IrCallSpec, ParsedIoSummary>, Tuple<string, FSharpList<AstInputSpec>>>{
    [DebuggerNonUserCode]
    internal ContactAndInputs(){
    }
    /// <summary>
    /// Contact precedence is the call's own ContactOpt, then the parsed summary's, then the literal
    /// "no". F# represents None as null, hence the null checks. Example: call None and parsed Some
    /// "nc" give ("nc", inputs).
    /// </summary>
    public override Tuple<string, FSharpList<AstInputSpec>> Invoke(Tuple<IrCallSpec, ParsedIoSummary> tupledArg) {
      var cb = tupledArg.Item1;
      var parsed = tupledArg.Item2;
      var callContact = cb.ContactOpt;
      var ca = parsed.ContactOpt;
      FSharpOption<string> chosenContact;
      if (callContact != null)
      {
        chosenContact = callContact;
      }
      else
      {
        chosenContact = ca;
      }
      var ch = chosenContact;
      string contact;
      if (ch != null)
      {
        contact = ch.Value;
      }
      else
      {
        contact = "no";
      }
      return new Tuple<string, FSharpList<AstInputSpec>>(contact, parsed.Inputs);
    }
    internal static readonly ContactAndInputs Instance = new ContactAndInputs();
  }

  [Serializable]
  internal sealed class ClearableGuards : FSharpFunc<string, FSharpList<ScalarExpression>>{
    /// <summary>
    /// Per-id symbol tables for the going, started-accumulator and jog-grant signals, plus one
    /// shared expression ANDed into every guard.
    /// </summary>
    public Dictionary<string, string> wGoing;
    public Dictionary<string, string> wStartedAcc;
    public Dictionary<string, string> wJogGrant;
    public ScalarExpression clearableNow;
    [DebuggerNonUserCode]
    internal ClearableGuards(Dictionary<string, string> wGoing, Dictionary<string, string> wStartedAcc, Dictionary<string, string> wJogGrant, ScalarExpression clearableNow){
      this.wGoing = wGoing;
      this.wStartedAcc = wStartedAcc;
      this.wJogGrant = wJogGrant;
      this.clearableNow = clearableNow;
    }
    /// <summary>
    /// Builds the list in this order: going AND clearableNow, started-accumulator AND clearableNow,
    /// and optionally jog grant AND clearableNow. The result therefore has two or three elements.
    /// pid must be a key of wGoing and wStartedAcc, or the indexers throw KeyNotFoundException.
    /// </summary>
    public override FSharpList<ScalarExpression> Invoke(string pid) {
      // ListCollector appends in insertion order; Close turns the collected items into the
      // immutable F# list.
      var sa = new ListCollector<ScalarExpression>();
      sa.Add(sAnd(ScalarExpression.NewScalarBoundReference(this.wGoing[pid], ScalarKind.BooleanKind, "BOOL"), this.clearableNow));
      sa.Add(sAnd(ScalarExpression.NewScalarBoundReference(this.wStartedAcc[pid], ScalarKind.BooleanKind, "BOOL"), this.clearableNow));
      string jg = null;
      // TryGetValue instead of the indexer because a jog grant is optional; a pid without one
      // simply gets no third guard.
      if (this.wJogGrant.TryGetValue(pid, out jg))
      {
        sa.Add(sAnd(ScalarExpression.NewScalarBoundReference(jg, ScalarKind.BooleanKind, "BOOL"), this.clearableNow));
      }
      return sa.Close();
    }
  }

  [Serializable]
  internal sealed class MutexPartners : FSharpFunc<IrMutex, FSharpList<string>>{
    /// <summary>
    /// Work whose mutex partners are sought.
    /// </summary>
    public IrWork Work;
    [DebuggerNonUserCode]
    internal MutexPartners(IrWork work){
      this.Work = work;
    }
    /// <summary>
    /// Returns the opposite side of the pair when the work is on either side, else an empty list,
    /// so a collect over all mutexes yields a flat partner list. Left is checked first, so a pair
    /// with both sides equal to the work yields the work's own id once.
    /// </summary>
    public override FSharpList<string> Invoke(IrMutex m) {
      if (string.Equals(m.Left, this.Work.Id))
      {
        return FSharpList<string>.Cons(m.Right, FSharpList<string>.Empty);
      }
      if (string.Equals(m.Right, this.Work.Id))
      {
        return FSharpList<string>.Cons(m.Left, FSharpList<string>.Empty);
      }
      return FSharpList<string>.Empty;
    }
  }

  [Serializable]
  internal sealed class NegateScalar : FSharpFunc<ScalarExpression, ScalarExpression>{
    [DebuggerNonUserCode]
    internal NegateScalar(){
    }
    /// <summary>
    /// Negates the expression via sNot; the shared Instance serves list maps.
    /// </summary>
    public override ScalarExpression Invoke(ScalarExpression expr) {
      return sNot(expr);
    }
    internal static readonly NegateScalar Instance = new NegateScalar();
  }

  [Serializable]
  internal sealed class HasLatchSiteOwnSym : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, bool>{
    /// <summary>
    /// Keyed by call id; only key presence is checked.
    /// </summary>
    public Dictionary<string, string> callLatchSiteOwnSym;
    [DebuggerNonUserCode]
    internal HasLatchSiteOwnSym(Dictionary<string, string> callLatchSiteOwnSym){
      this.callLatchSiteOwnSym = callLatchSiteOwnSym;
    }
    /// <summary>
    /// True when the call id in Item2 has an entry in callLatchSiteOwnSym; the other tuple items
    /// are ignored.
    /// </summary>
    public override bool Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>> tupledArg) {
      var cb = tupledArg.Item2;
      return this.callLatchSiteOwnSym.ContainsKey(cb.CallId);
    }
  }

  [Serializable]
  internal sealed class BoolGuardPairA : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, FSharpList<ScalarExpression>>{
    [DebuggerNonUserCode]
    internal BoolGuardPairA(){
    }
    /// <summary>
    /// Returns a two-element list of BOOL references, Item6 first and Item7 second. The order
    /// follows the cons chain, not the order of the two local reads.
    /// </summary>
    public override FSharpList<ScalarExpression> Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>> tupledArg) {
      var recCo = tupledArg.Item7;
      var extCo = tupledArg.Item6;
      return FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(extCo, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(recCo, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Empty));
    }
    internal static readonly BoolGuardPairA Instance = new BoolGuardPairA();
  }

  [Serializable]
  internal sealed class DiffersFromCall : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, bool>{
    /// <summary>
    /// Call spec whose CallId is excluded by the filter.
    /// </summary>
    public IrCallSpec CallSpec9;
    [DebuggerNonUserCode]
    internal DiffersFromCall(IrCallSpec callSpec){
      this.CallSpec9 = callSpec;
    }
    /// <summary>
    /// Keeps tuples whose Item2 call id differs from the captured one by ordinal comparison, so the
    /// captured call itself is filtered out.
    /// </summary>
    public override bool Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>> tupledArg) {
      var g = tupledArg.Item2;
      return !string.Equals(g.CallId, this.CallSpec9.CallId);
    }
  }

  /// <summary>
  /// Pass-through wrapper paired with CurriedStringFuncD2.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncForwarderD2 : FSharpFunc<string, string>{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc;
    [DebuggerNonUserCode]
    internal StringFuncForwarderD2(FSharpFunc<string, string> innerFunc){
      this.InnerFunc = innerFunc;
    }
    public override string Invoke(string value) {
      return InnerFunc.Invoke(value);
    }
  }

  [Serializable]
  internal sealed class CurriedStringFuncD2 : FSharpFunc<string, FSharpFunc<string, string>>{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
    [DebuggerNonUserCode]
    internal CurriedStringFuncD2(FSharpFunc<string, FSharpFunc<string, string>> outerFunc){
      this.OuterFunc = outerFunc;
    }
    /// <summary>
    /// Two-step application wrapping the second stage in StringFuncForwarderD2; the results equal
    /// OuterFunc's own.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string value) {
      var inner = this.OuterFunc.Invoke(value);
      return new StringFuncForwarderD2(inner);
    }
  }

  [Serializable]
  internal sealed class BoolGuardPairB : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, FSharpList<ScalarExpression>>{
    [DebuggerNonUserCode]
    internal BoolGuardPairB(){
    }
    /// <summary>
    /// Same output as BoolGuardPairA: [Item6, Item7] as BOOL bound references.
    /// </summary>
    public override FSharpList<ScalarExpression> Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>> tupledArg) {
      var recCo = tupledArg.Item7;
      var extCo = tupledArg.Item6;
      return FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(extCo, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(recCo, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Empty));
    }
    internal static readonly BoolGuardPairB Instance = new BoolGuardPairB();
  }

  [Serializable]
  internal sealed class BoolGuardPairC : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, FSharpList<ScalarExpression>>{
    [DebuggerNonUserCode]
    internal BoolGuardPairC(){
    }
    /// <summary>
    /// Same output as BoolGuardPairA and BoolGuardPairB, as a separate class with its own shared
    /// Instance.
    /// </summary>
    public override FSharpList<ScalarExpression> Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>> tupledArg) {
      var recCo = tupledArg.Item7;
      var extCo = tupledArg.Item6;
      return FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(extCo, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(recCo, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Empty));
    }
    internal static readonly BoolGuardPairC Instance = new BoolGuardPairC();
  }

  [Serializable]
  internal sealed partial class CallIdMismatchFilter : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, bool>{
    public IrCallSpec CallSpec10;
  }
}
}
