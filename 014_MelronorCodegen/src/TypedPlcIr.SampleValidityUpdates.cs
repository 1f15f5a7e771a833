/*
 * Holds the small F# function objects that TypedPlcIr hands to F# list and option code while it
 * builds PLC rungs from a ControlProjectIr. AndInstance and OrExpressionInstance combine two
 * scalar expressions through sAnd and SimplifyOr, and OrBinaryInstance builds a plain "or" node.
 * The name-to-BOOL lookups read tokMeasByName. The Unit-to-Unit actions each call AddPlcRung with
 * one "ASSIGN" rung only when invoked, so building one has no effect until it is run.
 * InputSetItemMapper and InterlockPairMapper carry the rung list, variable list, used-name set and
 * symbol dictionaries they were built with, so every object built from the same collections reads
 * and passes on the same instances.
 */
using System;
using System.Collections.Generic;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
  public static partial class TypedPlcIr
  {

    /// <summary>
    /// Combines two scalar expressions by always delegating to TypedPlcIr.sAnd. Because it derives
    /// from OptimizedClosures.FSharpFunc, F# code can pass both operands in one Invoke(a, b) call
    /// instead of building a partial application first. It has no fields, so the single AndInstance
    /// can be reused for every call.
    /// </summary>
    [Serializable]
    internal sealed class AndExpressionFunc : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<ScalarExpression, ScalarExpression, ScalarExpression>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal AndExpressionFunc()
      {
      }

      public override  ScalarExpression Invoke(ScalarExpression a, ScalarExpression b)
      {
        return TypedPlcIr.sAnd(a, b);
      }

      internal static readonly AndExpressionFunc AndInstance = new AndExpressionFunc();
    }

    /// <summary>
    /// Builds a raw ScalarBinary "or" node from both operands without going through SimplifyOr. For
    /// operands x and y the result is always or(x, y) in that order, even in cases
    /// OrExpressionInstance might reshape. It is stateless and shared through OrBinaryInstance.
    /// </summary>
    [Serializable]
    internal sealed class ExactAtomOrOps : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<ScalarExpression, ScalarExpression, ScalarExpression>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ExactAtomOrOps()
      {
      }

      public override  ScalarExpression Invoke(ScalarExpression a, ScalarExpression b)
      {
        return ScalarExpression.NewScalarBinary("or", a, b);
      }

      internal static readonly ExactAtomOrOps OrBinaryInstance = new ExactAtomOrOps();
    }

    /// <summary>
    /// Two-argument OR combiner that hands both operands to TypedPlcIr.SimplifyOr, unlike
    /// OrBinaryInstance, which never does. Whatever reshaping SimplifyOr does to the pair is what
    /// callers get back.
    /// </summary>
    [Serializable]
    internal sealed class OrExpressionFunc : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<ScalarExpression, ScalarExpression, ScalarExpression>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal OrExpressionFunc()
      {
      }

      public override  ScalarExpression Invoke(ScalarExpression a, ScalarExpression b)
      {
        return TypedPlcIr.SimplifyOr(a, b);
      }

      internal static readonly OrExpressionFunc OrExpressionInstance = new OrExpressionFunc();
    }

    /// <summary>
    /// Maps a name to a BOOL bound reference to the symbol that tokMeasByName stores for it. The
    /// dictionary is held by reference, so entries added to it after construction are visible to
    /// later Invoke calls.
    /// </summary>
    [Serializable]
    internal sealed class TokenBoolReference : FSharpFunc<string, ScalarExpression>
    {
      public Dictionary<string, string> tokMeasByName;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TokenBoolReference(Dictionary<string, string> tokMeasByName)
      {
        this.tokMeasByName = tokMeasByName;
      }

      public override  ScalarExpression Invoke(string fn)
      {
        // The Dictionary indexer throws KeyNotFoundException when fn has no entry and
        // ArgumentNullException when fn is null, so callers must only pass names already
        // registered in tokMeasByName. The result is always typed as ScalarKind.BooleanKind with
        // type text "BOOL", whatever the mapped symbol actually holds.
        return ScalarExpression.NewScalarBoundReference(tokMeasByName[fn], ScalarKind.BooleanKind, "BOOL");
      }
    }

    /// <summary>
    /// Has the same body as TokenBoolReference: it looks fn up in tokMeasByName and returns a BOOL
    /// bound reference to the mapped symbol, throwing on a missing key.
    /// </summary>
    [Serializable]
    internal sealed class MeasBoolReference : FSharpFunc<string, ScalarExpression>
    {
      public Dictionary<string, string> tokMeasByName;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal MeasBoolReference(Dictionary<string, string> tokMeasByName)
      {
        this.tokMeasByName = tokMeasByName;
      }

      public override  ScalarExpression Invoke(string fn)
      {
        return ScalarExpression.NewScalarBoundReference(tokMeasByName[fn], ScalarKind.BooleanKind, "BOOL");
      }
    }

    /// <summary>
    /// Forwards a single string argument to InnerFunc and returns its result unchanged.
    /// NestedGuardErrorFormatter uses it to wrap the partly applied function it produces.
    /// </summary>
    [Serializable]
    internal sealed class StringInvokeWrapper : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringInvokeWrapper(FSharpFunc<string, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override  string Invoke(string arg20)
      {
        return InnerFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried two-string function that applies OuterFunc one argument at a time. Invoke(a)
    /// evaluates OuterFunc.Invoke(a) right away, and the returned wrapper supplies the second
    /// string later. Any work OuterFunc does on its first argument therefore happens once, when
    /// Invoke(a) runs, and not again for each second argument.
    /// </summary>
    [Serializable]
    internal sealed class NestedGuardErrorFormatter : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal NestedGuardErrorFormatter(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
      {
        this.OuterFunc = outerFunc;
      }

      public override  FSharpFunc<string, string> Invoke(string arg10)
      {
        // The first argument is bound here. The StringInvokeWrapper below only adds a layer that
        // forwards each call, so f(a)(b) gives the same result as OuterFunc(a)(b).
        FSharpFunc<string, string> clo2 = OuterFunc.Invoke(arg10);
        return new StringInvokeWrapper(clo2);
      }
    }

    [Serializable]
    internal sealed class StringInvokeWrapperB : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringInvokeWrapperB(FSharpFunc<string, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override  string Invoke(string arg20)
      {
        return InnerFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// Same two-step application as NestedGuardErrorFormatter, but it wraps the partial result in
    /// StringInvokeWrapperB. With first argument a and second b, the result equals
    /// OuterFunc.Invoke(a).Invoke(b).
    /// </summary>
    [Serializable]
    internal sealed class GuardErrorFormatter : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal GuardErrorFormatter(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
      {
        this.OuterFunc = outerFunc;
      }

      public override  FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> clo2 = OuterFunc.Invoke(arg10);
        return new StringInvokeWrapperB(clo2);
      }
    }

    /// <summary>
    /// Deferred action that, when invoked, gives AddPlcRung an "ASSIGN" rung on stage "B0". The
    /// rung copies the BOOL symbol svSym into pvSym. Building the object adds nothing, and each
    /// Invoke call passes another such rung to AddPlcRung with the same rung list.
    /// </summary>
    [Serializable]
    internal sealed class PlcSampleValidityUpdate : FSharpFunc<Unit, Unit>
    {
      public List<PlcRungSpec> rungs;
      public string svSym;
      public string pvSym;
      public string inSym;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal PlcSampleValidityUpdate(List<PlcRungSpec> rungs, string svSym, string pvSym, string inSym)
      {
        this.rungs = rungs;
        this.svSym = svSym;
        this.pvSym = pvSym;
        this.inSym = inSym;
      }

      public override Unit Invoke(Unit unitVar0)
      {
        // The owner argument is null, which F# treats as None, so this rung has no owning work.
        // The description is a fixed Korean label followed by inSym. The stage is hard-coded to
        // "B0", unlike InputValidRefreshAction, which takes both stage and owner from its fields.
        TypedPlcIr.AddPlcRung(rungs, "B0", pvSym, ScalarExpression.NewScalarBoundReference(svSym, ScalarKind.BooleanKind, "BOOL"), null, "ASSIGN", null, "직전 샘플유효성 갱신 · " + inSym);
        return null;
      }
    }

    /// <summary>
    /// Stateless projection from an HmiWritableParamBinding to its QualifiedName. It has no fields,
    /// so the shared WritableParamNameInstance serves every caller.
    /// </summary>
    [Serializable]
    internal sealed class WritableParamQualifiedName : FSharpFunc<HmiWritableParamBinding, string>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WritableParamQualifiedName()
      {
      }

      public override  string Invoke(HmiWritableParamBinding wp)
      {
        return wp.QualifiedName;
      }

      internal static readonly WritableParamQualifiedName WritableParamNameInstance = new WritableParamQualifiedName();
    }

    /// <summary>
    /// Forwards an int argument to InnerFunc. FallbackInputNameFormatter uses it as the second
    /// stage of a string-then-int function.
    /// </summary>
    [Serializable]
    internal sealed class IntNameWrapper : FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntNameWrapper(FSharpFunc<int, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override  string Invoke(int arg20)
      {
        return InnerFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried string-then-int function. Invoke(s) evaluates OuterFunc.Invoke(s) at once and
    /// returns a wrapper that takes the int later, so f(s)(n) equals OuterFunc(s)(n).
    /// </summary>
    [Serializable]
    internal sealed class FallbackInputNameFormatter : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> OuterFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FallbackInputNameFormatter(FSharpFunc<string, FSharpFunc<int, string>> outerFunc)
      {
        this.OuterFunc = outerFunc;
      }

      public override  FSharpFunc<int, string> Invoke(string arg10)
      {
        FSharpFunc<int, string> clo2 = OuterFunc.Invoke(arg10);
        return new IntNameWrapper(clo2);
      }
    }

    /// <summary>
    /// Deferred action like PlcSampleValidityUpdate: it passes AddPlcRung an "ASSIGN" rung that
    /// copies the BOOL symbol svSym into pvSym. The difference is that stage and owner come from
    /// its fields instead of "B0" and None. The description suffix is created.
    /// </summary>
    [Serializable]
    internal sealed class InputValidRefreshAction : FSharpFunc<Unit, Unit>
    {
      public List<PlcRungSpec> rungs;
      public string stage;
      public FSharpOption<IrWork> ownerOpt;
      public string created;
      public string svSym;
      public string pvSym;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal InputValidRefreshAction(List<PlcRungSpec> rungs, string stage, FSharpOption<IrWork> ownerOpt, string created, string svSym, string pvSym)
      {
        this.rungs = rungs;
        this.stage = stage;
        this.ownerOpt = ownerOpt;
        this.created = created;
        this.svSym = svSym;
        this.pvSym = pvSym;
      }

      public override Unit Invoke(Unit unitVar0)
      {
        // ownerOpt is passed through unchanged, so a None owner gives the same call as the "B0"
        // variant when stage is "B0".
        TypedPlcIr.AddPlcRung(rungs, stage, pvSym, ScalarExpression.NewScalarBoundReference(svSym, ScalarKind.BooleanKind, "BOOL"), null, "ASSIGN", ownerOpt, "직전 샘플유효성 갱신 · " + created);
        return null;
      }
    }

    /// <summary>
    /// Turns each set item into an equality test against the input. Invoke(text) compiles text with
    /// CompileScalarOrGuardText, rewrites the result's symbols through tokSymMap, and returns inRef
    /// == rewritten. The many fields are the compile context, stored by reference and passed on
    /// unchanged to CompileScalarOrGuardText on every call.
    /// </summary>
    [Serializable]
    internal sealed class InputSetItemMapper : FSharpFunc<string, ScalarExpression>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public ControlProjectIr ir;

      public IoBindingPlanV2 ioPlan;

      public HashSet<string> usedNames;

      public List<PlcVarSpec> vars;

      public List<PlcRungSpec> rungs;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Dictionary<string, string> tokSymToMeasSym;

      /// <summary>
      /// Curried rewriter: it first takes a symbol map, then the expression to rewrite. It is
      /// applied only to the compiled right-hand side, never to inRef.
      /// </summary>
      public FSharpFunc<global::Microsoft.FSharp.Collections.FSharpMap<string, string>, FSharpFunc<ScalarExpression, ScalarExpression>> rewriteScalarSyms;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public HashSet<string> notApplicableOrUnmeasuredFields;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public HashSet<string> productFieldIsTriBool;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Dictionary<string, string> tokMeasByName;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Dictionary<string, string> wFinishSnap;

      public Dictionary<string, ScalarExpression> obsValidExprBySnapSym;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpList<SymEntry> allEntries;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpList<IrWork> orderedWorksForRef;

      public List<FSharpFunc<Unit, Unit>> edgePulseB0Rungs;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Dictionary<string, string> edgePulseMap;

      public string scope;

      public FSharpMap<string, string> tokSymMap;

      /// <summary>
      /// Passed to CompileScalarOrGuardText as the kind the set item text is compiled against.
      /// </summary>
      public ScalarKind iKind;

      /// <summary>
      /// The left operand of every equality this mapper produces, so all items are compared with
      /// the same input expression.
      /// </summary>
      public ScalarExpression inRef;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal InputSetItemMapper(ControlProjectIr ir, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, Dictionary<string, string> tokSymToMeasSym, FSharpFunc<global::Microsoft.FSharp.Collections.FSharpMap<string, string>, FSharpFunc<ScalarExpression, ScalarExpression>> rewriteScalarSyms, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, Dictionary<string, string> wFinishSnap, Dictionary<string, ScalarExpression> obsValidExprBySnapSym, FSharpList<SymEntry> allEntries, FSharpList<IrWork> orderedWorksForRef, List<FSharpFunc<Unit, Unit>> edgePulseB0Rungs, Dictionary<string, string> edgePulseMap, string scope, FSharpMap<string, string> tokSymMap, ScalarKind iKind, ScalarExpression inRef)
      {
        this.ir = ir;
        this.ioPlan = ioPlan;
        this.usedNames = usedNames;
        this.vars = vars;
        this.rungs = rungs;
        this.tokSymToMeasSym = tokSymToMeasSym;
        this.rewriteScalarSyms = rewriteScalarSyms;
        this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
        this.productFieldsByName = productFieldsByName;
        this.productFieldIsTriBool = productFieldIsTriBool;
        this.tokMeasByName = tokMeasByName;
        this.wFinishSnap = wFinishSnap;
        this.obsValidExprBySnapSym = obsValidExprBySnapSym;
        this.allEntries = allEntries;
        this.orderedWorksForRef = orderedWorksForRef;
        this.edgePulseB0Rungs = edgePulseB0Rungs;
        this.edgePulseMap = edgePulseMap;
        this.scope = scope;
        this.tokSymMap = tokSymMap;
        this.iKind = iKind;
        this.inRef = inRef;
      }

      /// <summary>
      /// For item text "3", say, the result is ScalarBinary("==", inRef,
      /// rewrite(tokSymMap)(compile("3"))). Operand order stays fixed, with the input always on the
      /// left.
      /// </summary>
      public override ScalarExpression Invoke(string it)
      {
        string binOp = "==";
        ScalarExpression lhs = this.inRef;
        // Compilation sees scope and iKind but not tokSymMap. Symbol renaming happens only in the
        // next step, on the finished expression.
        ScalarExpression rhs = TypedPlcIr.CompileScalarOrGuardText(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, iKind, it);
        // rewriteScalarSyms.Invoke(tokSymMap) is evaluated again for every item instead of once.
        // The rewrite must come after compilation, because the compiled expression is what holds
        // the symbols being renamed.
        return ScalarExpression.NewScalarBinary(binOp, lhs, rewriteScalarSyms.Invoke(tokSymMap).Invoke(rhs));
      }
    }

    /// <summary>
    /// Forwards an int to InnerFunc. It serves as the second stage returned by
    /// MatchResultNameFormatter.
    /// </summary>
    [Serializable]
    internal sealed class IntNameWrapperB : FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntNameWrapperB(FSharpFunc<int, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override  string Invoke(int arg20)
      {
        return InnerFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried string-then-int function built the same way as FallbackInputNameFormatter. Invoke(s)
    /// applies OuterFunc to s right away and returns a wrapper awaiting the int.
    /// </summary>
    [Serializable]
    internal sealed class MatchResultNameFormatter : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> OuterFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal MatchResultNameFormatter(FSharpFunc<string, FSharpFunc<int, string>> outerFunc)
      {
        this.OuterFunc = outerFunc;
      }

      public override  FSharpFunc<int, string> Invoke(string arg10)
      {
        FSharpFunc<int, string> clo2 = OuterFunc.Invoke(arg10);
        return new IntNameWrapperB(clo2);
      }
    }

    /// <summary>
    /// Forwards an int to InnerFunc. It serves as the second stage returned by
    /// PreviousValueNameFormatter.
    /// </summary>
    [Serializable]
    internal sealed class IntNameWrapperC : FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IntNameWrapperC(FSharpFunc<int, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override  string Invoke(int arg20)
      {
        return InnerFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried string-then-int function. f(s)(n) equals OuterFunc(s)(n), with the string applied as
    /// soon as Invoke(s) runs.
    /// </summary>
    [Serializable]
    internal sealed class PreviousValueNameFormatter : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> OuterFunc;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal PreviousValueNameFormatter(FSharpFunc<string, FSharpFunc<int, string>> outerFunc)
      {
        this.OuterFunc = outerFunc;
      }

      public override  FSharpFunc<int, string> Invoke(string arg10)
      {
        FSharpFunc<int, string> clo2 = OuterFunc.Invoke(arg10);
        return new IntNameWrapperC(clo2);
      }
    }

    /// <summary>
    /// Deferred action that, when invoked, gives AddPlcRung an "ASSIGN" rung storing the current
    /// input expression inRef into prevValSym on the given stage.
    /// </summary>
    [Serializable]
    internal sealed class PlcPreviousInputUpdate : FSharpFunc<Unit, Unit>
    {
      public List<PlcRungSpec> rungs;
      public string stage;
      public string displayPrefix;
      public FSharpOption<IrWork> ownerOpt;
      public ScalarExpression inRef;
      public string prevValSym;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal PlcPreviousInputUpdate(List<PlcRungSpec> rungs, string stage, string displayPrefix, FSharpOption<IrWork> ownerOpt, ScalarExpression inRef, string prevValSym)
      {
        this.rungs = rungs;
        this.stage = stage;
        this.displayPrefix = displayPrefix;
        this.ownerOpt = ownerOpt;
        this.inRef = inRef;
        this.prevValSym = prevValSym;
      }

      public override Unit Invoke(Unit unitVar0)
      {
        // The source is the whole inRef expression, not a symbol name. The description is
        // displayPrefix followed by a fixed Korean suffix.
        TypedPlcIr.AddPlcRung(rungs, stage, prevValSym, inRef, null, "ASSIGN", ownerOpt, displayPrefix + " 직전 원시입력 갱신");
        return null;
      }
    }

    /// <summary>
    /// Deferred action that, when invoked, gives AddPlcRung an "ASSIGN" rung on stage "B0" writing
    /// combinedRaw into PulseEdgeSym. Its Unit-to-Unit type matches the element type of
    /// edgePulseB0Rungs, so it can be stored in that list and run later.
    /// </summary>
    [Serializable]
    internal sealed class PlcEdgeMemoryUpdate : FSharpFunc<Unit, Unit>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public List<PlcRungSpec> rungs;

      public string displayPrefix;

      public FSharpOption<IrWork> ownerOpt;

      public ScalarExpression combinedRaw;

      public string PulseEdgeSym;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal PlcEdgeMemoryUpdate(List<PlcRungSpec> rungs, string displayPrefix, FSharpOption<IrWork> ownerOpt, ScalarExpression combinedRaw, string pulseEdgeSym)
      {
        this.rungs = rungs;
        this.displayPrefix = displayPrefix;
        this.ownerOpt = ownerOpt;
        this.combinedRaw = combinedRaw;
        this.PulseEdgeSym = pulseEdgeSym;
      }

      public override Unit Invoke(Unit unitVar0)
      {
        TypedPlcIr.AddPlcRung(rungs, "B0", PulseEdgeSym, combinedRaw, null, "ASSIGN", ownerOpt, displayPrefix + " 센서 에지 기억");
        return null;
      }
    }

    /// <summary>
    /// Has the same body as PlcEdgeMemoryUpdate. It also sends combinedRaw to PulseEdgeSym on stage
    /// "B0" with the same Korean description suffix, so either class yields the same AddPlcRung
    /// call for the same fields.
    /// </summary>
    [Serializable]
    internal sealed class FallingEdgePulse : FSharpFunc<Unit, Unit>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public List<PlcRungSpec> rungs;

      public string displayPrefix;

      public FSharpOption<IrWork> ownerOpt;

      public ScalarExpression combinedRaw;

      public string PulseEdgeSym;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FallingEdgePulse(List<PlcRungSpec> rungs, string displayPrefix, FSharpOption<IrWork> ownerOpt, ScalarExpression combinedRaw, string pulseEdgeSym)
      {
        this.rungs = rungs;
        this.displayPrefix = displayPrefix;
        this.ownerOpt = ownerOpt;
        this.combinedRaw = combinedRaw;
        this.PulseEdgeSym = pulseEdgeSym;
      }

      public override Unit Invoke(Unit unitVar0)
      {
        // The stage is fixed at "B0" whatever stage the caller works in, so all rungs built this
        // way sit in that one stage.
        TypedPlcIr.AddPlcRung(rungs, "B0", PulseEdgeSym, combinedRaw, null, "ASSIGN", ownerOpt, displayPrefix + " 센서 에지 기억");
        return null;
      }
    }

    [Serializable]
    internal sealed partial class InterlockPairMapper : FSharpFunc<Tuple<IrWork, IrInterlockSpec>, Tuple<IrInterlockSpec, ScalarExpression>>
    {
      /// <summary>
      /// Context for mapping each (IrWork, IrInterlockSpec) pair to the spec and a
      /// ScalarExpression. The fields mirror the compile context of InputSetItemMapper but leave
      /// out scope, iKind, inRef, tokSymMap and the rewriter.
      /// </summary>
      public ControlProjectIr ir;

      public IoBindingPlanV2 ioPlan;

      public HashSet<string> usedNames;

      public List<PlcVarSpec> vars;

      public List<PlcRungSpec> rungs;

      public Dictionary<string, string> tokSymToMeasSym;

      public HashSet<string> notApplicableOrUnmeasuredFields;

      public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;

      public HashSet<string> productFieldIsTriBool;

      public Dictionary<string, string> tokMeasByName;

      public Dictionary<string, string> wFinishSnap;

      public Dictionary<string, ScalarExpression> obsValidExprBySnapSym;

      public FSharpList<SymEntry> allEntries;

      public FSharpList<IrWork> orderedWorksForRef;

      /// <summary>
      /// The same list instance given by the builder. Actions added to it through this mapper's
      /// context are visible to every other holder of the list.
      /// </summary>
      public List<FSharpFunc<Unit, Unit>> edgePulseB0Rungs;

      /// <summary>
      /// Held by reference, like the other dictionaries here, so changes made during one mapping
      /// are visible to later mappings that share it.
      /// </summary>
      public Dictionary<string, string> edgePulseMap;
    }

  }
}
