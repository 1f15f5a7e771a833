using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen {
  public static partial class TypedPlcIr {
    internal sealed partial class EmptyConditionFunction : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarExpression>> {
      /// <summary>
      /// Unpacks the tuple; the eighth value sits in Rest.Item1 because System.Tuple nests any
      /// element after the seventh. When ClosedInitialGuard.callHasSensorInput accepts callA, it
      /// returns Some of SimplifyOr applied to two BOOL references, sensorSym first and callEndId
      /// second. Otherwise it returns null, which is the runtime form of F# None, so the caller
      /// gets no condition for that call site.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarExpression> Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>> tupledArg) { global::Melronor.Ir.IrWork owner = tupledArg.Item1; global::Melronor.Ir.IrCallSpec callA = tupledArg.Item2; global::Melronor.Ir.IrWork callOwner = tupledArg.Item3; global::Melronor.Ir.IrWork target = tupledArg.Item4; string callEnId = tupledArg.Item5; string callEndId = tupledArg.Item6; string sensorSym = tupledArg.Item7; string ownEnSym = tupledArg.Rest.Item1; if (ClosedInitialGuard.callHasSensorInput(callA)) { return FSharpOption<ScalarExpression>.Some((SimplifyOr(ScalarExpression.NewScalarBoundReference(sensorSym, ScalarKind.BooleanKind, "BOOL"), ScalarExpression.NewScalarBoundReference(callEndId, ScalarKind.BooleanKind, "BOOL")))); }
        else { return null; }
      }
      /// <summary>
      /// A single shared instance serves every caller because the class holds no fields and so
      /// carries no per-use state.
      /// </summary>
      internal static readonly EmptyConditionFunction SensorOrSingleton = new global::Melronor.Codegen.TypedPlcIr.EmptyConditionFunction();
    }
    /// <summary>
    /// Maps a call-site tuple to a non-optional expression, so unlike the optional choosers it
    /// yields a value for every input.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CallSiteConditions : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>, global::Melronor.Ir.ScalarExpression> {
      internal CallSiteConditions() {
      }
      /// <summary>
      /// Reads only the eighth tuple element and returns a BooleanKind "BOOL" reference to it. For
      /// example, a tuple whose Rest.Item1 is "W1_EN" yields a reference to W1_EN whatever the call
      /// spec or sensor symbol are.
      /// </summary>
      public override global::Melronor.Ir.ScalarExpression Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>> tupledArg) { global::Melronor.Ir.IrWork owner = tupledArg.Item1; global::Melronor.Ir.IrCallSpec callA = tupledArg.Item2; global::Melronor.Ir.IrWork callOwner = tupledArg.Item3; global::Melronor.Ir.IrWork target = tupledArg.Item4; string callEnId = tupledArg.Item5; string callEndId = tupledArg.Item6; string sensorSym = tupledArg.Item7; string ownEnSym = tupledArg.Rest.Item1; return ScalarExpression.NewScalarBoundReference(ownEnSym, ScalarKind.BooleanKind, "BOOL"); }
      /// <summary>
      /// Shared instance; the class is stateless, so reusing it across call sites changes nothing.
      /// </summary>
      internal static readonly CallSiteConditions TailBoolSingleton = new global::Melronor.Codegen.TypedPlcIr.CallSiteConditions();
    }
    /// <summary>
    /// Predicate over the call-site tuple that keeps entries whose owner is the work given to the
    /// constructor.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CallSiteMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>, bool> {
      /// <summary>
      /// Work whose Id each tuple's owner is compared against; it is assigned once, in the
      /// constructor.
      /// </summary>
      public global::Melronor.Ir.IrWork TargetWork;
      internal CallSiteMatcher(global::Melronor.Ir.IrWork w) {
        this.TargetWork = w;
      }
      /// <summary>
      /// Uses static string.Equals, which compares ordinally and case-sensitively and treats two
      /// null ids as equal. Reading owner.Id throws when the tuple's owner is null, and reading
      /// TargetWork.Id throws when the captured work is null.
      /// </summary>
      public override bool Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>> tupledArg) { global::Melronor.Ir.IrWork owner = tupledArg.Item1; global::Melronor.Ir.IrCallSpec callA = tupledArg.Item2; global::Melronor.Ir.IrWork callOwner = tupledArg.Item3; global::Melronor.Ir.IrWork target = tupledArg.Item4; string callEnId = tupledArg.Item5; string callEndId = tupledArg.Item6; string sensorSym = tupledArg.Item7; string ownEnSym = tupledArg.Rest.Item1; return string.Equals(owner.Id, TargetWork.Id); }
    }
    /// <summary>
    /// Optional condition chooser: it resolves the call-site policy for the captured work and
    /// yields the call's policy symbol only when that policy passes HasPulseDuration.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CallPolicyChooser : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarExpression>> {
      /// <summary>
      /// Project IR passed as the first argument to ResolveCallSitePolicy on every Invoke.
      /// </summary>
      public global::Melronor.Ir.ControlProjectIr ProjectIr;
      /// <summary>
      /// Maps a call's CallId to the BOOL symbol for that call's policy. It is read with the
      /// indexer, so a CallId that is missing from the map throws KeyNotFoundException.
      /// </summary>
      public global::System.Collections.Generic.Dictionary<string, string> callPolOwnSym;
      /// <summary>
      /// Passed as the fourth argument to ResolveCallSitePolicy; the tuple's own target element is
      /// not used in its place.
      /// </summary>
      public global::Melronor.Ir.IrWork TargetWork;
      internal CallPolicyChooser(global::Melronor.Ir.ControlProjectIr ir, global::System.Collections.Generic.Dictionary<string, string> callPolOwnSym, global::Melronor.Ir.IrWork w) {
        this.ProjectIr = ir;
        this.callPolOwnSym = callPolOwnSym;
        this.TargetWork = w;
      }
      /// <summary>
      /// Resolves the policy from ProjectIr, owner, callA and TargetWork. Only when
      /// HasPulseDuration accepts that policy does it return Some BOOL reference to
      /// callPolOwnSym[callA.CallId]; otherwise it returns null (None). The dictionary lookup
      /// happens only on the accepting branch, so a map entry is required only for calls whose
      /// policy passes that test.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarExpression> Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>> tupledArg) { global::Melronor.Ir.IrWork owner = tupledArg.Item1; global::Melronor.Ir.IrCallSpec callA = tupledArg.Item2; global::Melronor.Ir.IrWork callOwner = tupledArg.Item3; global::Melronor.Ir.IrWork target = tupledArg.Item4; string callEnId = tupledArg.Item5; string callEndId = tupledArg.Item6; string sensorSym = tupledArg.Item7; string ownEnSym = tupledArg.Rest.Item1; if (HasPulseDuration(ResolveCallSitePolicy(ProjectIr, owner, callA, TargetWork))) { return FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(callPolOwnSym[callA.CallId], ScalarKind.BooleanKind, "BOOL")); }
        else { return null; }
      }
    }
    /// <summary>
    /// Predicate with the same test as CallSiteMatcher: true when the tuple's owner has the same Id
    /// as the work captured at construction.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CallSiteMatchFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>, bool> {
      public global::Melronor.Ir.IrWork TargetWork;
      internal CallSiteMatchFilter(global::Melronor.Ir.IrWork w) {
        this.TargetWork = w;
      }
      /// <summary>
      /// Ordinal comparison in which two null ids count as equal; a null owner or a null captured
      /// work throws when its Id is read.
      /// </summary>
      public override bool Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>> tupledArg) { global::Melronor.Ir.IrWork owner = tupledArg.Item1; global::Melronor.Ir.IrCallSpec callA = tupledArg.Item2; global::Melronor.Ir.IrWork callOwner = tupledArg.Item3; global::Melronor.Ir.IrWork target = tupledArg.Item4; string callEnId = tupledArg.Item5; string callEndId = tupledArg.Item6; string sensorSym = tupledArg.Item7; string ownEnSym = tupledArg.Rest.Item1; return string.Equals(owner.Id, TargetWork.Id); }
    }
    /// <summary>
    /// Second stage of a curried string-to-string-to-string function: it holds the inner function
    /// produced by the first argument and passes the second argument to it.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringInnerFirst : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
      /// <summary>
      /// DebuggerBrowsable(Never) hides this field from debugger variable windows; it has no effect
      /// at run time.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc;
      internal StringInnerFirst(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2) {
        this.InnerFunc = clo2;
      }
      /// <summary>
      /// Returns exactly what InnerFunc returns for arg20, including null, and adds no checks of
      /// its own.
      /// </summary>
      public override string Invoke(string arg20) {
        return this.InnerFunc.Invoke(arg20);
      }
    }
    /// <summary>
    /// Wraps a curried string -&gt; string -&gt; string function, so that Invoke(a).Invoke(b)
    /// returns the same string as OuterFunc.Invoke(a).Invoke(b).
    /// </summary>
    [global::System.Serializable]
    internal sealed class NotStartedResetLabel : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> OuterFunc;
      internal NotStartedResetLabel(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) {
        this.OuterFunc = clo1;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
        // Applies the first argument at once. The outer function runs again on every Invoke,
        // because nothing here caches its result between calls.
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunc = this.OuterFunc.Invoke(arg10);
        // The returned object forwards the second argument to innerFunc, so the final string is
        // decided only when that second call is made.
        return new global::Melronor.Codegen.TypedPlcIr.StringInnerFirst(innerFunc);
      }
    }
    /// <summary>
    /// Forwarding second stage paired with NotStartedDoneResetLabel; it passes the second string
    /// argument on unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringInnerSecond : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc;
      internal StringInnerSecond(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2) {
        this.InnerFunc = clo2;
      }
      public override string Invoke(string arg20) {
        return this.InnerFunc.Invoke(arg20);
      }
    }
    /// <summary>
    /// Curried string -&gt; string -&gt; string wrapper with the same two-stage shape as
    /// NotStartedResetLabel; its second stage is a StringInnerSecond.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NotStartedDoneResetLabel : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> OuterFunc;
      internal NotStartedDoneResetLabel(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) {
        this.OuterFunc = clo1;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
        // Evaluates the outer function with the first argument before wrapping, so any exception
        // from OuterFunc surfaces here and not at the second call.
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunc = this.OuterFunc.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringInnerSecond(innerFunc);
      }
    }
    /// <summary>
    /// Second stage for a string -&gt; int -&gt; string function; the int argument reaches
    /// InnerFunc without any range check or conversion.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntInner : global::Microsoft.FSharp.Core.FSharpFunc<int, string> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> InnerFunc;
      internal IntInner(global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo2) {
        this.InnerFunc = clo2;
      }
      public override string Invoke(int arg20) {
        return this.InnerFunc.Invoke(arg20);
      }
    }
    /// <summary>
    /// Curried wrapper that takes a string and then an int. For example, Invoke("S").Invoke(3)
    /// returns whatever OuterFunc.Invoke("S").Invoke(3) returns.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CaptureSymbolFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> OuterFunc;
      internal CaptureSymbolFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> clo1) {
        this.OuterFunc = clo1;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg10) {
        // The partially applied function is built once per string argument and then reused for
        // whatever int the caller supplies.
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunc = this.OuterFunc.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.IntInner(innerFunc);
      }
    }
    /// <summary>
    /// Forwarding second stage paired with CaptureObservedLabel.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringInnerThird : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc;
      internal StringInnerThird(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2) {
        this.InnerFunc = clo2;
      }
      public override string Invoke(string arg20) {
        return this.InnerFunc.Invoke(arg20);
      }
    }
    /// <summary>
    /// Curried string -&gt; string -&gt; string wrapper whose second stage is a StringInnerThird.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CaptureObservedLabel : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> OuterFunc;
      internal CaptureObservedLabel(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) {
        this.OuterFunc = clo1;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
        // Applies the first string, then hands the resulting function to the wrapper, which will
        // receive the second string.
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunc = this.OuterFunc.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringInnerThird(innerFunc);
      }
    }
    /// <summary>
    /// Forwarding second stage paired with StepOneDoneLabel.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringInnerFourth : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc;
      internal StringInnerFourth(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2) {
        this.InnerFunc = clo2;
      }
      public override string Invoke(string arg20) {
        return this.InnerFunc.Invoke(arg20);
      }
    }
    /// <summary>
    /// Curried string -&gt; string -&gt; string wrapper whose second stage is a StringInnerFourth.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StepOneDoneLabel : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> OuterFunc;
      internal StepOneDoneLabel(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) {
        this.OuterFunc = clo1;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
        // Applies the first string, then hands the resulting function to the wrapper, which will
        // receive the second string.
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunc = this.OuterFunc.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringInnerFourth(innerFunc);
      }
    }
    /// <summary>
    /// Forwarding second stage paired with CallsCompletedLabel.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringInnerFifth : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc;
      internal StringInnerFifth(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2) {
        this.InnerFunc = clo2;
      }
      public override string Invoke(string arg20) {
        return this.InnerFunc.Invoke(arg20);
      }
    }
    /// <summary>
    /// Curried string -&gt; string -&gt; string wrapper whose second stage is a StringInnerFifth.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CallsCompletedLabel : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> OuterFunc;
      internal CallsCompletedLabel(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) {
        this.OuterFunc = clo1;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
        // Applies the first string, then hands the resulting function to the wrapper, which will
        // receive the second string.
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunc = this.OuterFunc.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringInnerFifth(innerFunc);
      }
    }
    /// <summary>
    /// Forwarding second stage paired with CallProgressReleaseLabel.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringInnerSixth : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc;
      internal StringInnerSixth(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2) {
        this.InnerFunc = clo2;
      }
      public override string Invoke(string arg20) {
        return this.InnerFunc.Invoke(arg20);
      }
    }
    /// <summary>
    /// Curried string -&gt; string -&gt; string wrapper whose second stage is a StringInnerSixth.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CallProgressReleaseLabel : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> OuterFunc;
      internal CallProgressReleaseLabel(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) {
        this.OuterFunc = clo1;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
        // Applies the first string, then hands the resulting function to the wrapper, which will
        // receive the second string.
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunc = this.OuterFunc.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringInnerSixth(innerFunc);
      }
    }
    /// <summary>
    /// Forwarding second stage paired with CalleeStartedLabel.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringInnerSeventh : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc;
      internal StringInnerSeventh(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2) {
        this.InnerFunc = clo2;
      }
      public override string Invoke(string arg20) {
        return this.InnerFunc.Invoke(arg20);
      }
    }
    /// <summary>
    /// Curried string -&gt; string -&gt; string wrapper whose second stage is a StringInnerSeventh.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CalleeStartedLabel : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> OuterFunc;
      internal CalleeStartedLabel(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) {
        this.OuterFunc = clo1;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
        // Applies the first string, then hands the resulting function to the wrapper, which will
        // receive the second string.
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunc = this.OuterFunc.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringInnerSeventh(innerFunc);
      }
    }
    /// <summary>
    /// Has the same behaviour as CallSiteConditions: for any call-site tuple it returns a BOOL
    /// reference to the eighth element, ownEnSym.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CallEntryMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>, global::Melronor.Ir.ScalarExpression> {
      internal CallEntryMapper() {
      }
      public override global::Melronor.Ir.ScalarExpression Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>> tupledArg) { global::Melronor.Ir.IrWork owner = tupledArg.Item1; global::Melronor.Ir.IrCallSpec callA = tupledArg.Item2; global::Melronor.Ir.IrWork callOwner = tupledArg.Item3; global::Melronor.Ir.IrWork target = tupledArg.Item4; string callEnId = tupledArg.Item5; string callEndId = tupledArg.Item6; string sensorSym = tupledArg.Item7; string ownEnSym = tupledArg.Rest.Item1; return ScalarExpression.NewScalarBoundReference(ownEnSym, ScalarKind.BooleanKind, "BOOL"); }
      /// <summary>
      /// Shared stateless instance of this mapper.
      /// </summary>
      internal static readonly CallEntryMapper TailBoolSingletonAlt = new global::Melronor.Codegen.TypedPlcIr.CallEntryMapper();
    }
    /// <summary>
    /// Applies the same logic as CallPolicyChooser, using its own captured project IR, policy
    /// symbol map and target work.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CallPolicyChooser2 : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarExpression>> {
      /// <summary>
      /// Hidden from debugger windows by the attribute; the value is still passed to
      /// ResolveCallSitePolicy on each Invoke.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Melronor.Ir.ControlProjectIr ProjectIr;
      /// <summary>
      /// CallId to policy symbol map, read with the indexer; a missing CallId throws
      /// KeyNotFoundException, but only on the accepting branch.
      /// </summary>
      public global::System.Collections.Generic.Dictionary<string, string> callPolOwnSym;
      public global::Melronor.Ir.IrWork TargetWork;
      internal CallPolicyChooser2(global::Melronor.Ir.ControlProjectIr ir, global::System.Collections.Generic.Dictionary<string, string> callPolOwnSym, global::Melronor.Ir.IrWork w) {
        this.ProjectIr = ir;
        this.callPolOwnSym = callPolOwnSym;
        this.TargetWork = w;
      }
      /// <summary>
      /// Returns Some BOOL policy reference when HasPulseDuration accepts the policy resolved for
      /// owner, callA and TargetWork, and null (None) otherwise.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarExpression> Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>> tupledArg) { global::Melronor.Ir.IrWork owner = tupledArg.Item1; global::Melronor.Ir.IrCallSpec callA = tupledArg.Item2; global::Melronor.Ir.IrWork callOwner = tupledArg.Item3; global::Melronor.Ir.IrWork target = tupledArg.Item4; string callEnId = tupledArg.Item5; string callEndId = tupledArg.Item6; string sensorSym = tupledArg.Item7; string ownEnSym = tupledArg.Rest.Item1; if (HasPulseDuration(ResolveCallSitePolicy(ProjectIr, owner, callA, TargetWork))) { return FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(callPolOwnSym[callA.CallId], ScalarKind.BooleanKind, "BOOL")); }
        else { return null; }
      }
    }
    /// <summary>
    /// Builds an expression that tests whether a work's DINT token variable is greater than zero.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TokenPositiveTest : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, global::Melronor.Ir.ScalarExpression> {
      /// <summary>
      /// Maps a work Id to the name of its DINT token variable.
      /// </summary>
      public global::System.Collections.Generic.Dictionary<string, string> wTokenRoot;
      internal TokenPositiveTest(global::System.Collections.Generic.Dictionary<string, string> wTokenRoot) {
        this.wTokenRoot = wTokenRoot;
      }
      public override global::Melronor.Ir.ScalarExpression Invoke(global::Melronor.Ir.IrWork w) {
        // Looks up w.Id, which throws KeyNotFoundException when the id is absent, then builds
        // Binary(">", DINT reference, integer literal 0). For example, wTokenRoot["W3"] = "T3"
        // gives T3 > 0, which holds in the generated logic when T3 is 1 or more.
        return ScalarExpression.NewScalarBinary(">", ScalarExpression.NewScalarBoundReference(this.wTokenRoot[w.Id], ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0)));
      }
    }
    /// <summary>
    /// Predicate that keeps only works whose Id is in the captured token-bearing set.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TokenBearingFilter2 : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, bool> {
      public FSharpSet<string> tokenBearingWorkIds;
      internal TokenBearingFilter2(FSharpSet<string> tokenBearingWorkIds) {
        this.tokenBearingWorkIds = tokenBearingWorkIds;
      }
      public override bool Invoke(global::Melronor.Ir.IrWork w) {
        // SetModule.Contains on an F# set uses ordinal string comparison, so an id matches only
        // when it is exactly equal, case included.
        return SetModule.Contains<string>(w.Id, this.tokenBearingWorkIds);
      }
    }
    /// <summary>
    /// Builds the same DINT "token &gt; 0" test as TokenPositiveTest from its own captured map.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TokenPositiveCheck : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, global::Melronor.Ir.ScalarExpression> {
      /// <summary>
      /// Maps a work Id to the name of its DINT token variable; each queried work must have an
      /// entry.
      /// </summary>
      public global::System.Collections.Generic.Dictionary<string, string> wTokenRoot;
      internal TokenPositiveCheck(global::System.Collections.Generic.Dictionary<string, string> wTokenRoot) {
        this.wTokenRoot = wTokenRoot;
      }
      public override global::Melronor.Ir.ScalarExpression Invoke(global::Melronor.Ir.IrWork w) {
        // The comparison literal is the integer 0, so a token value of exactly 0 makes the test
        // false.
        return ScalarExpression.NewScalarBinary(">", ScalarExpression.NewScalarBoundReference(this.wTokenRoot[w.Id], ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0)));
      }
    }
    [global::System.Serializable]
    internal sealed partial class FlowTokenRungEmitter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<int, global::System.Tuple<global::System.Tuple<string, string>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrWork>>>, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<global::System.Tuple<string, string>, string>>> {
      /// <summary>
      /// Names already claimed in the generated program. The constructor stores the caller's set
      /// reference, so names added through either reference are seen by both.
      /// </summary>
      public global::System.Collections.Generic.HashSet<string> usedNames;
      /// <summary>
      /// Variable specs accumulated for the generated program; this is the caller's list, not a
      /// copy.
      /// </summary>
      public global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec> vars;
      /// <summary>
      /// Rung specs accumulated for the generated program; this is the caller's list, so anything
      /// appended to it is visible outside this object.
      /// </summary>
      public global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs;
      /// <summary>
      /// Maps a work Id to the name of its DINT token variable, as in the token test classes above.
      /// </summary>
      public global::System.Collections.Generic.Dictionary<string, string> wTokenRoot;
      /// <summary>
      /// Set of (string, string) pairs; F# sets compare tuples structurally, so membership needs
      /// both strings to be equal.
      /// </summary>
      public FSharpSet<global::System.Tuple<string, string>> productFlows;
      /// <summary>
      /// Keeps every collection by reference; the emitter does not own copies of them.
      /// </summary>
      internal FlowTokenRungEmitter(global::System.Collections.Generic.HashSet<string> usedNames, global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec> vars, global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs, global::System.Collections.Generic.Dictionary<string, string> wTokenRoot, FSharpSet<global::System.Tuple<string, string>> productFlows) {
        this.usedNames = usedNames;
        this.vars = vars;
        this.rungs = rungs;
        this.wTokenRoot = wTokenRoot;
        this.productFlows = productFlows;
      }
    }
  }
}
