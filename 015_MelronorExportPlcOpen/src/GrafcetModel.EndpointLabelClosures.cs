/*
 * Turns endpoint items, works, edge groups, call specs and mutexes into strings and GrafcetTerm
 * values, as small function objects that F# collection functions and printf formatting can call.
 * The endpoint closures capture lookup maps keyed by work id, holding work records and a pair of
 * step strings, and resolve the item's Ref through them on every call. Each formatted label runs
 * through a curried printf function that takes one string at a time, with a wrapper object around
 * each partial application. Selectors that hold no state are shared through a single static
 * Instance.
 */
using System;
using System.Diagnostics;
using System.Runtime;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Export.PlcOpen {
  public static partial class GrafcetModel {
    internal sealed partial class EndpointLabeler : FSharpFunc<EndpointItem,string> {
    /// <summary>
    /// Builds the label "QualifiedId (Xstep)" from the second string of the work's step pair; e.g.
    /// QualifiedId "Line.Press" with step pair ("3","4") gives "Line.Press (X4)". Both lookups
    /// index F# maps by s.Ref, and an F# map indexer throws KeyNotFoundException when the key is
    /// absent.
    /// </summary>
    public override string Invoke(EndpointItem s) {
    // The format has two %s holes, so the printer is a function that takes two strings one after
    // the other and returns the finished text.
    FSharpFunc<string,FSharpFunc<string,string>> arg00 =
    PrintfModule.PrintFormatToStringThen<FSharpFunc<string,FSharpFunc<string,string>>>(new PrintfFormat<FSharpFunc<string,FSharpFunc<string,string>>,Unit,string,string,Tuple<string,string>>("%s (X%s)"));
    // InvokeFast feeds both strings in one call, QualifiedId first and the step string second,
    // which is the order of the holes in the format.
    return
    FSharpFunc<string,string>.InvokeFast<string>(new CurriedStringPairB(arg00),workById[s.Ref].QualifiedId,stepPairByWorkId[s.Ref].Item2);
  }
    }

    /// <summary>
    /// Forwards a string to the one-argument function left once the first string of a two-string
    /// function has been applied, so the result comes unchanged from the inner printer.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncInvoker2 : FSharpFunc<string,string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string,string> Inner;

    [DebuggerNonUserCode]
    internal StringFuncInvoker2(FSharpFunc<string,string> inner) {
    this.Inner = inner;
  }


    public override string Invoke(string arg20) {
    return
    Inner.Invoke(arg20);
  }
    }

    /// <summary>
    /// Adapts a curried two-string function: applying the first string calls Inner and wraps the
    /// remaining one-argument function in StringFuncInvoker2, so the second string reaches the same
    /// printer.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringFunc2 : FSharpFunc<string,FSharpFunc<string,string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string,FSharpFunc<string,string>> Inner;

    [DebuggerNonUserCode]
    internal CurriedStringFunc2(FSharpFunc<string,FSharpFunc<string,string>> inner) {
    this.Inner = inner;
  }


    /// <summary>
    /// Inner is applied exactly once per first argument, so each call builds a fresh partial
    /// function and no state is kept between calls.
    /// </summary>
    public override FSharpFunc<string,string> Invoke(string arg10) {
    FSharpFunc<string,string> clo2 = Inner.Invoke(arg10);
    return new StringFuncInvoker2(clo2);
  }
    }

    /// <summary>
    /// Plays the same forwarding role as StringFuncInvoker2, as the second stage that
    /// CurriedStringFuncAlt2 returns.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncWrapper : FSharpFunc<string,string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string,string> Inner;

    [DebuggerNonUserCode]
    internal StringFuncWrapper(FSharpFunc<string,string> inner) {
    this.Inner = inner;
  }


    public override string Invoke(string arg20) {
    return
    Inner.Invoke(arg20);
  }
    }

    /// <summary>
    /// First stage of the two-string printer that EndpointFirstStepLabel uses; it wraps the partial
    /// result in StringFuncWrapper.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringFuncAlt2 : FSharpFunc<string,FSharpFunc<string,string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string,FSharpFunc<string,string>> Inner;

    [DebuggerNonUserCode]
    internal CurriedStringFuncAlt2(FSharpFunc<string,FSharpFunc<string,string>> inner) {
    this.Inner = inner;
  }


    public override FSharpFunc<string,string> Invoke(string arg10) {
    FSharpFunc<string,string> clo2 = Inner.Invoke(arg10);
    return new StringFuncWrapper(clo2);
  }
    }

    /// <summary>
    /// Labels an endpoint with its work's qualified id and the first string of its step pair, using
    /// maps captured at construction.
    /// </summary>
    [Serializable]
    internal sealed class EndpointFirstStepLabel : FSharpFunc<EndpointItem,string> {
    /// <summary>
    /// Maps a work id to a pair of step strings; this label reads Item1, while EndpointLabeler
    /// reads Item2.
    /// </summary>
    public FSharpMap<string,Tuple<string,string>> stepPairByWorkId;

    public FSharpMap<string,IrWork> workById;

    [DebuggerNonUserCode]
    internal EndpointFirstStepLabel(FSharpMap<string,Tuple<string,string>> stepPairByWorkId, FSharpMap<string,IrWork> workById) {
    this.stepPairByWorkId = stepPairByWorkId;
    this.workById = workById;
  }


    /// <summary>
    /// Uses the same "%s (X%s)" format as EndpointLabeler, with Item1 of the pair; e.g. QualifiedId
    /// "Line.Press" and pair ("3","4") give "Line.Press (X3)". Both lookups throw
    /// KeyNotFoundException if t.Ref is not a key.
    /// </summary>
    public override string Invoke(EndpointItem t) {
    FSharpFunc<string,FSharpFunc<string,string>> arg00 =
    PrintfModule.PrintFormatToStringThen<FSharpFunc<string,FSharpFunc<string,string>>>(new PrintfFormat<FSharpFunc<string,FSharpFunc<string,string>>,Unit,string,string,Tuple<string,string>>("%s (X%s)"));
    return
    FSharpFunc<string,string>.InvokeFast<string>(new CurriedStringFuncAlt2(arg00),workById[t.Ref].QualifiedId,stepPairByWorkId[t.Ref].Item1);
  }
    }

    /// <summary>
    /// Second stage of a curried two-string function: it passes the last string to the partial
    /// function built by CurriedStringFuncDelegate.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncDelegate : FSharpFunc<string,string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string,string> Inner;

    [DebuggerNonUserCode]
    internal StringFuncDelegate(FSharpFunc<string,string> inner) {
    this.Inner = inner;
  }


    public override string Invoke(string arg20) {
    return
    Inner.Invoke(arg20);
  }
    }

    /// <summary>
    /// Applies the first string to Inner and wraps the remaining function in StringFuncDelegate.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringFuncDelegate : FSharpFunc<string,FSharpFunc<string,string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string,FSharpFunc<string,string>> Inner;

    [DebuggerNonUserCode]
    internal CurriedStringFuncDelegate(FSharpFunc<string,FSharpFunc<string,string>> inner) {
    this.Inner = inner;
  }


    public override FSharpFunc<string,string> Invoke(string arg10) {
    FSharpFunc<string,string> clo2 = Inner.Invoke(arg10);
    return new StringFuncDelegate(clo2);
  }
    }

    /// <summary>
    /// Captures the control IR and the three lookup maps so that mapping over endpoint items yields
    /// one GrafcetTerm per item.
    /// </summary>
    [Serializable]
    internal sealed class EndpointToGrafcetTerm : FSharpFunc<EndpointItem,GrafcetTerm> {
    public ControlProjectIr ControlIr;

    /// <summary>
    /// Keyed by a triple of strings, in the same Tuple&lt;string,string,string&gt; form that
    /// TripleFirstItemSelector reads.
    /// </summary>
    public FSharpMap<Tuple<string,string,string>,WorkDecl> authoredWorks;

    public FSharpMap<string,Tuple<string,string>> stepPairByWorkId;

    public FSharpMap<string,IrWork> workById;

    [DebuggerNonUserCode]
    internal EndpointToGrafcetTerm(ControlProjectIr controlIr, FSharpMap<Tuple<string,string,string>,WorkDecl> authoredWorks, FSharpMap<string,Tuple<string,string>> stepPairByWorkId, FSharpMap<string,IrWork> workById) {
    this.ControlIr = controlIr;
    this.authoredWorks = authoredWorks;
    this.stepPairByWorkId = stepPairByWorkId;
    this.workById = workById;
  }


    /// <summary>
    /// Only the item's Ref is passed on and its other fields are ignored; GrafcetModel.endpointTerm
    /// builds the term from that Ref and the captured state.
    /// </summary>
    public override GrafcetTerm Invoke(EndpointItem s) {
    return
    GrafcetModel.endpointTerm(ControlIr, authoredWorks, stepPairByWorkId, workById, s.Ref);
  }
    }

    /// <summary>
    /// Forwards the second string to the partial function produced by CurriedStringFuncForwarder.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder2 : FSharpFunc<string,string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string,string> Inner;

    [DebuggerNonUserCode]
    internal StringFuncForwarder2(FSharpFunc<string,string> inner) {
    this.Inner = inner;
  }


    public override string Invoke(string arg20) {
    return
    Inner.Invoke(arg20);
  }
    }

    /// <summary>
    /// Applies the first string to Inner and wraps the remaining function in StringFuncForwarder2.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringFuncForwarder : FSharpFunc<string,FSharpFunc<string,string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string,FSharpFunc<string,string>> Inner;

    [DebuggerNonUserCode]
    internal CurriedStringFuncForwarder(FSharpFunc<string,FSharpFunc<string,string>> inner) {
    this.Inner = inner;
  }


    public override FSharpFunc<string,string> Invoke(string arg10) {
    FSharpFunc<string,string> clo2 = Inner.Invoke(arg10);
    return new StringFuncForwarder2(clo2);
  }
    }

    /// <summary>
    /// Maps an endpoint item to the SourceName of its work.
    /// </summary>
    [Serializable]
    internal sealed class EndpointSourceName : FSharpFunc<EndpointItem,string> {
    public FSharpMap<string,IrWork> workById;

    [DebuggerNonUserCode]
    internal EndpointSourceName(FSharpMap<string,IrWork> workById) {
    this.workById = workById;
  }


    /// <summary>
    /// Throws KeyNotFoundException when s.Ref is not a key in workById.
    /// </summary>
    public override string Invoke(EndpointItem s) {
    return
    workById[s.Ref].SourceName;
  }
    }

    /// <summary>
    /// Forwards the second string to the partial function built by CurriedStringFuncRelay.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncRelay : FSharpFunc<string,string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string,string> Inner;

    [DebuggerNonUserCode]
    internal StringFuncRelay(FSharpFunc<string,string> inner) {
    this.Inner = inner;
  }


    public override string Invoke(string arg20) {
    return
    Inner.Invoke(arg20);
  }
    }

    /// <summary>
    /// Applies the first string to Inner and wraps the remaining function in StringFuncRelay.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringFuncRelay : FSharpFunc<string,FSharpFunc<string,string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string,FSharpFunc<string,string>> Inner;

    [DebuggerNonUserCode]
    internal CurriedStringFuncRelay(FSharpFunc<string,FSharpFunc<string,string>> inner) {
    this.Inner = inner;
  }


    public override FSharpFunc<string,string> Invoke(string arg10) {
    FSharpFunc<string,string> clo2 = Inner.Invoke(arg10);
    return new StringFuncRelay(clo2);
  }
    }

    /// <summary>
    /// Same lookup as EndpointSourceName, but it takes the work id string itself instead of an
    /// endpoint item.
    /// </summary>
    [Serializable]
    internal sealed class WorkSourceNameLookup : FSharpFunc<string,string> {
    public FSharpMap<string,IrWork> workById;

    [DebuggerNonUserCode]
    internal WorkSourceNameLookup(FSharpMap<string,IrWork> workById) {
    this.workById = workById;
  }


    /// <summary>
    /// p must be a key in workById, or the indexer throws KeyNotFoundException.
    /// </summary>
    public override string Invoke(string p) {
    return
    workById[p].SourceName;
  }
    }

    /// <summary>
    /// Forwards the second string to the partial function built by CurriedStringFuncEcho.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncEcho : FSharpFunc<string,string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string,string> Inner;

    [DebuggerNonUserCode]
    internal StringFuncEcho(FSharpFunc<string,string> inner) {
    this.Inner = inner;
  }


    public override string Invoke(string arg20) {
    return
    Inner.Invoke(arg20);
  }
    }

    /// <summary>
    /// Applies the first string to Inner and wraps the remaining function in StringFuncEcho.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringFuncEcho : FSharpFunc<string,FSharpFunc<string,string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string,FSharpFunc<string,string>> Inner;

    [DebuggerNonUserCode]
    internal CurriedStringFuncEcho(FSharpFunc<string,FSharpFunc<string,string>> inner) {
    this.Inner = inner;
  }


    public override FSharpFunc<string,string> Invoke(string arg10) {
    FSharpFunc<string,string> clo2 = Inner.Invoke(arg10);
    return new StringFuncEcho(clo2);
  }
    }

    /// <summary>
    /// Projects a string triple to its first item; e.g. ("A","B","C") gives "A".
    /// </summary>
    [Serializable]
    internal sealed class TripleFirstItemSelector : FSharpFunc<Tuple<string,string,string>,string> {
    [DebuggerNonUserCode]
    internal TripleFirstItemSelector() {}


    public override string Invoke(Tuple<string,string,string> tupledArg) {
    return
    tupledArg.Item1;
  }

    /// <summary>
    /// The selector holds no fields, so one shared instance serves every caller.
    /// </summary>
    internal static readonly TripleFirstItemSelector Instance = new TripleFirstItemSelector();
    }

    /// <summary>
    /// Last stage of a four-string curried function; it passes the fourth string to the function
    /// left after three strings were applied.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncFourth : FSharpFunc<string,string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string,string> Inner;

    [DebuggerNonUserCode]
    internal StringFuncFourth(FSharpFunc<string,string> inner) {
    this.Inner = inner;
  }


    public override string Invoke(string arg40) {
    return
    Inner.Invoke(arg40);
  }
    }

    /// <summary>
    /// Third stage: applies the third string and wraps what remains in StringFuncFourth.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringFuncThird : FSharpFunc<string,FSharpFunc<string,string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string,FSharpFunc<string,string>> Inner;

    [DebuggerNonUserCode]
    internal CurriedStringFuncThird(FSharpFunc<string,FSharpFunc<string,string>> inner) {
    this.Inner = inner;
  }


    public override FSharpFunc<string,string> Invoke(string arg30) {
    FSharpFunc<string,string> clo4 = Inner.Invoke(arg30);
    return new StringFuncFourth(clo4);
  }
    }

    /// <summary>
    /// Second stage: applies the second string and wraps the three-string remainder in
    /// CurriedStringFuncThird.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringFuncPartialTwo : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> Inner;

    [DebuggerNonUserCode]
    internal CurriedStringFuncPartialTwo(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> inner) {
    this.Inner = inner;
  }


    public override FSharpFunc<string,FSharpFunc<string,string>> Invoke(string arg20) {
    FSharpFunc<string,FSharpFunc<string,string>> clo3 = Inner.Invoke(arg20);
    return new CurriedStringFuncThird(clo3);
  }
    }

    /// <summary>
    /// Entry point of a four-string chain. Each Invoke applies one string to Inner and wraps the
    /// result in the next stage (CurriedStringFuncPartialTwo, then CurriedStringFuncThird, then
    /// StringFuncFourth), so a four-hole formatter can be fed one argument at a time.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringFuncPartialOuter : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> Inner;

    [DebuggerNonUserCode]
    internal CurriedStringFuncPartialOuter(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>> inner) {
    this.Inner = inner;
  }


    public override FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> Invoke(string arg10) {
    FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> clo2 = Inner.Invoke(arg10);
    return new CurriedStringFuncPartialTwo(clo2);
  }
    }

    /// <summary>
    /// Stateless projection of a work to its Id, shared through Instance.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdSelector : FSharpFunc<IrWork,string> {
    [DebuggerNonUserCode]
    internal WorkIdSelector() {}


    public override string Invoke(IrWork w) {
    return
    w.Id;
  }

    internal static readonly WorkIdSelector Instance = new WorkIdSelector();
    }

    /// <summary>
    /// Stateless projection of an edge group to its Uid, shared through Instance.
    /// </summary>
    [Serializable]
    internal sealed class EdgeGroupUidSelector : FSharpFunc<IrEdgeGroup,string> {
    [DebuggerNonUserCode]
    internal EdgeGroupUidSelector() {}


    public override string Invoke(IrEdgeGroup e) {
    return
    e.Uid;
  }

    internal static readonly EdgeGroupUidSelector Instance = new EdgeGroupUidSelector();
    }

    /// <summary>
    /// Stateless projection of a call spec to its CallId; WorkCallIdsSelector reuses its Instance.
    /// </summary>
    [Serializable]
    internal sealed class CallSpecIdSelector : FSharpFunc<IrCallSpec,string> {
    [DebuggerNonUserCode]
    internal CallSpecIdSelector() {}


    public override string Invoke(IrCallSpec c) {
    return
    c.CallId;
  }

    internal static readonly CallSpecIdSelector Instance = new CallSpecIdSelector();
    }

    [Serializable]
    internal sealed class WorkCallIdsSelector : FSharpFunc<IrWork,FSharpList<string>> {
    [DebuggerNonUserCode]
    internal WorkCallIdsSelector() {}


    /// <summary>
    /// Keeps the order of CallBindings and yields one id per binding, so duplicate ids stay and an
    /// empty binding list gives an empty list.
    /// </summary>
    public override FSharpList<string> Invoke(IrWork w) {
    return
    ListModule.Map<IrCallSpec,string>(CallSpecIdSelector.Instance, w.CallBindings);
  }

    internal static readonly WorkCallIdsSelector Instance = new WorkCallIdsSelector();
    }

    /// <summary>
    /// Last stage of a three-string curried function; it forwards the third string.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncThirdStage : FSharpFunc<string,string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string,string> Inner;

    [DebuggerNonUserCode]
    internal StringFuncThirdStage(FSharpFunc<string,string> inner) {
    this.Inner = inner;
  }


    public override string Invoke(string arg30) {
    return
    Inner.Invoke(arg30);
  }
    }

    /// <summary>
    /// Middle stage: applies the second string and wraps the remaining function in
    /// StringFuncThirdStage.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringFuncFourth : FSharpFunc<string,FSharpFunc<string,string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string,FSharpFunc<string,string>> Inner;

    [DebuggerNonUserCode]
    internal CurriedStringFuncFourth(FSharpFunc<string,FSharpFunc<string,string>> inner) {
    this.Inner = inner;
  }


    public override FSharpFunc<string,string> Invoke(string arg20) {
    FSharpFunc<string,string> clo3 = Inner.Invoke(arg20);
    return new StringFuncThirdStage(clo3);
  }
    }

    /// <summary>
    /// First stage of the three-string printer for MutexKeyFormatter: applies the first string and
    /// wraps the rest in CurriedStringFuncFourth.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringFuncFifth : FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> Inner;

    [DebuggerNonUserCode]
    internal CurriedStringFuncFifth(FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> inner) {
    this.Inner = inner;
  }


    public override FSharpFunc<string,FSharpFunc<string,string>> Invoke(string arg10) {
    FSharpFunc<string,FSharpFunc<string,string>> clo2 = Inner.Invoke(arg10);
    return new CurriedStringFuncFourth(clo2);
  }
    }

    [Serializable]
    internal sealed class MutexKeyFormatter : FSharpFunc<IrMutex,string> {
    [DebuggerNonUserCode]
    internal MutexKeyFormatter() {}


    /// <summary>
    /// Builds a text key for a mutex in the form "Scope:Left&lt;|&gt;Right"; e.g. Scope "S1", Left
    /// "A", Right "B" give "S1:A&lt;|&gt;B". Left and Right are not sorted, so swapping them gives
    /// a different key.
    /// </summary>
    public override string Invoke(IrMutex m) {
    FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>> arg30 =
    PrintfModule.PrintFormatToStringThen<FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>(new PrintfFormat<FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>,Unit,string,string,Tuple<string,string,string>>("%s:%s<|>%s"));
    // InvokeFast with two type arguments applies all three strings in one call, in the order of
    // the %s holes: Scope, Left, Right.
    return
    FSharpFunc<string,string>.InvokeFast<string,string>(new CurriedStringFuncFifth(arg30),m.Scope,m.Left,m.Right);
  }

    /// <summary>
    /// The formatter keeps no state, because the printf function is built anew on each call, so one
    /// shared instance is enough.
    /// </summary>
    internal static readonly MutexKeyFormatter Instance = new MutexKeyFormatter();
    }

    /// <summary>
    /// Forwards an int argument to the inner one-argument function and returns its string
    /// unchanged.
    /// </summary>
    [Serializable]
    internal sealed class IntStringFuncWrapper : FSharpFunc<int,string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int,string> Inner;

    [DebuggerNonUserCode]
    internal IntStringFuncWrapper(FSharpFunc<int,string> inner) {
    this.Inner = inner;
  }


    public override string Invoke(int arg30) {
    return
    Inner.Invoke(arg30);
  }
    }
  }
}
