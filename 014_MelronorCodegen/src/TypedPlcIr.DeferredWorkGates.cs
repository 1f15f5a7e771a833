/*
 * Builds the function objects that the gate-generation code in TypedPlcIr passes around as F#
 * functions. GateTripleThunk holds everything needed to build one work's three gate expressions
 * and calls BuildWorkGateExpressions only when it is invoked, so it can serve as a deferred value,
 * such as the Lazy triple that the math gate closures carry. GlobalTokenRefPredicate filters
 * interlock and expression pairs by whether the expression references a global token symbol. The
 * curried wrapper chains (A to D, plus two two-stage chains) take a string, int and string, or a
 * string and int, one argument at a time, and wrap each partial result in the next stage.
 * MathGateClosureA and MathGateClosureB take an int and an interlock/expression pair and return an
 * expression. They share mutable state by reference with whoever built them: the step counter ref,
 * the global gate symbol ref, the rung and variable lists, and the symbol dictionaries.
 */
using System;
using System.Collections.Generic;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class TypedPlcIr
{
    internal sealed partial class GateTripleThunk : FSharpFunc<Unit, Tuple<ScalarExpression, ScalarExpression, ScalarExpression>>
    {
        /// <summary>
        /// Does no work; it only copies each argument into a field. Building one thunk per work is
        /// therefore cheap, and no gate expression exists until Invoke runs. The collections
        /// (usedNames, vars, the dictionaries) are stored by reference, so changes made to them
        /// before Invoke are seen when the gates are built.
        /// </summary>
        internal GateTripleThunk(ControlProjectIr ir, HashSet<string> usedNames, List<PlcVarSpec> vars, OriginPostureSummary originSummary, bool hasOriginFlow, string hmiCommOk, string hmiPbEstop, string hmiPbManual, string hmiPbStart, string hmiPbStop, string hmiPbHold, string hmiStHoming, string hmiStAutoReady, string hmiStAutoRun, string hmiStHold, string hmiModeManual, string hmiRunActive, string hmiAnyFault, Dictionary<string, string> workSid, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wExecId, Dictionary<string, string> wTokenRoot, Dictionary<string, string> wCmdStart, Dictionary<string, string> wJogReq, Dictionary<string, string> wTailSnap, FSharpSet<string> autoEntrySet, FSharpSet<Tuple<string, string>> productFlows, FSharpSet<string> tokenBearingWorkIds, FSharpMap<string, IrWork> byWorkId, Dictionary<Tuple<string, string>, string> apiCmdInByRound, string hmiAutoExecPermit, string hmiOrgExecPermit, ScalarExpression hmiHomReqExpr, Dictionary<string, string> wLatchMem, Dictionary<Tuple<int, int>, string> edgeConsumedSym, FSharpList<IrEdgeGroup> incomingEdgesForGuardGate, IrWork work)
        {
            this.ir = ir;
            this.usedNames = usedNames;
            this.vars = vars;
            this.originSummary = originSummary;
            this.hasOriginFlow = hasOriginFlow;
            this.hmiCommOk = hmiCommOk;
            this.hmiPbEstop = hmiPbEstop;
            this.hmiPbManual = hmiPbManual;
            this.hmiPbStart = hmiPbStart;
            this.hmiPbStop = hmiPbStop;
            this.hmiPbHold = hmiPbHold;
            this.hmiStHoming = hmiStHoming;
            this.hmiStAutoReady = hmiStAutoReady;
            this.hmiStAutoRun = hmiStAutoRun;
            this.hmiStHold = hmiStHold;
            this.hmiModeManual = hmiModeManual;
            this.hmiRunActive = hmiRunActive;
            this.hmiAnyFault = hmiAnyFault;
            this.workSid = workSid;
            this.wGoingSnap = wGoingSnap;
            this.wFinishSnap = wFinishSnap;
            this.wExecId = wExecId;
            this.wTokenRoot = wTokenRoot;
            this.wCmdStart = wCmdStart;
            this.wJogReq = wJogReq;
            this.wTailSnap = wTailSnap;
            this.autoEntrySet = autoEntrySet;
            this.productFlows = productFlows;
            this.tokenBearingWorkIds = tokenBearingWorkIds;
            this.byWorkId = byWorkId;
            this.apiCmdInByRound = apiCmdInByRound;
            this.hmiAutoExecPermit = hmiAutoExecPermit;
            this.hmiOrgExecPermit = hmiOrgExecPermit;
            this.hmiHomReqExpr = hmiHomReqExpr;
            this.wLatchMem = wLatchMem;
            this.edgeConsumedSym = edgeConsumedSym;
            this.incomingEdgesForGuardGate = incomingEdgesForGuardGate;
            // The work is the only argument stored under a capitalised name, Work. It becomes the
            // last argument of BuildWorkGateExpressions.
            this.Work = work;
        }

        /// <summary>
        /// Ignores the unit argument and passes the stored values to BuildWorkGateExpressions in
        /// constructor order, returning its triple unchanged. Nothing is cached here, so each call
        /// builds the expressions again; a caller that needs a single evaluation must wrap the
        /// thunk, as a Lazy does.
        /// </summary>
        public override Tuple<ScalarExpression, ScalarExpression, ScalarExpression> Invoke(Unit unitVar)
            => BuildWorkGateExpressions(ir, usedNames, vars, originSummary, hasOriginFlow, hmiCommOk, hmiPbEstop, hmiPbManual, hmiPbStart, hmiPbStop, hmiPbHold, hmiStHoming, hmiStAutoReady, hmiStAutoRun, hmiStHold, hmiModeManual, hmiRunActive, hmiAnyFault, workSid, wGoingSnap, wFinishSnap, wExecId, wTokenRoot, wCmdStart, wJogReq, wTailSnap, autoEntrySet, productFlows, tokenBearingWorkIds, byWorkId, apiCmdInByRound, hmiAutoExecPermit, hmiOrgExecPermit, hmiHomReqExpr, wLatchMem, edgeConsumedSym, incomingEdgesForGuardGate, Work);
    }

    /// <summary>
    /// Turns a set of global token symbols into a predicate over interlock and expression pairs,
    /// for use where an F# function value is expected.
    /// </summary>
    [Serializable]
    internal sealed class GlobalTokenRefPredicate : FSharpFunc<Tuple<IrInterlockSpec, ScalarExpression>, bool>
    {
        /// <summary>
        /// Captured once at construction and read on every Invoke.
        /// </summary>
        public FSharpSet<string> globalTokRefs;

        internal GlobalTokenRefPredicate(FSharpSet<string> globalTokRefs)
        {
            this.globalTokRefs = globalTokRefs;
        }

        /// <summary>
        /// Only Item2, the expression, is inspected; the interlock spec in Item1 plays no part. The
        /// result is whatever ReferencesAnyTarget reports for the captured set and that expression.
        /// </summary>
        public override bool Invoke(Tuple<IrInterlockSpec, ScalarExpression> tupledArg)
            => ReferencesAnyTarget(globalTokRefs, tupledArg.Item2);
    }

    /// <summary>
    /// Last stage of the A chain. It forwards the final string to ThirdStage and returns its result
    /// as is.
    /// </summary>
    [Serializable]
    internal sealed class StringResultWrapperA : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> ThirdStage;

        internal StringResultWrapperA(FSharpFunc<string, string> thirdStage)
        {
            ThirdStage = thirdStage;
        }

        /// <summary>
        /// Pure forwarding: for a given ThirdStage the output equals ThirdStage.Invoke(arg).
        /// </summary>
        public override string Invoke(string arg) => ThirdStage.Invoke(arg);
    }

    /// <summary>
    /// Middle stage of the A chain. It applies the int to SecondStage and wraps the resulting
    /// string-to-string function in StringResultWrapperA.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringCurryA : FSharpFunc<int, FSharpFunc<string, string>>
    {
        public FSharpFunc<int, FSharpFunc<string, string>> SecondStage;

        internal IntToStringCurryA(FSharpFunc<int, FSharpFunc<string, string>> secondStage)
        {
            SecondStage = secondStage;
        }

        public override FSharpFunc<string, string> Invoke(int arg)
            => new StringResultWrapperA(SecondStage.Invoke(arg));
    }

    /// <summary>
    /// Entry stage of the A chain. With f = new StringToIntCurryA(g), the call
    /// f.Invoke("x").Invoke(3).Invoke("y") gives the same string as
    /// g.Invoke("x").Invoke(3).Invoke("y"), but each partial result is one of the A wrapper types.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntCurryA : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> FirstStage;

        internal StringToIntCurryA(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> firstStage)
        {
            FirstStage = firstStage;
        }

        /// <summary>
        /// Applies only the first argument now; the int and the final string are supplied later
        /// through the returned IntToStringCurryA.
        /// </summary>
        public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg)
            => new IntToStringCurryA(FirstStage.Invoke(arg));
    }

    /// <summary>
    /// Last stage of the B chain. It behaves like StringResultWrapperA but is a separate type, so
    /// the two chains never share wrapper objects.
    /// </summary>
    [Serializable]
    internal sealed class StringResultWrapperB : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> ThirdStage;

        internal StringResultWrapperB(FSharpFunc<string, string> thirdStage)
        {
            ThirdStage = thirdStage;
        }

        public override string Invoke(string arg) => ThirdStage.Invoke(arg);
    }

    /// <summary>
    /// Middle stage of the B chain. It applies the int to SecondStage and wraps the result in
    /// StringResultWrapperB.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringCurryB : FSharpFunc<int, FSharpFunc<string, string>>
    {
        public FSharpFunc<int, FSharpFunc<string, string>> SecondStage;

        internal IntToStringCurryB(FSharpFunc<int, FSharpFunc<string, string>> secondStage)
        {
            SecondStage = secondStage;
        }

        public override FSharpFunc<string, string> Invoke(int arg)
            => new StringResultWrapperB(SecondStage.Invoke(arg));
    }

    /// <summary>
    /// Entry stage of the B chain, with the same string, int and string application order as
    /// StringToIntCurryA.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntCurryB : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> FirstStage;

        internal StringToIntCurryB(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> firstStage)
        {
            FirstStage = firstStage;
        }

        public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg)
            => new IntToStringCurryB(FirstStage.Invoke(arg));
    }

    /// <summary>
    /// Last stage of a two-argument chain. It forwards the int to SecondStage and returns its
    /// string.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringWrapperA : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> SecondStage;

        internal IntToStringWrapperA(FSharpFunc<int, string> secondStage)
        {
            SecondStage = secondStage;
        }

        public override string Invoke(int arg) => SecondStage.Invoke(arg);
    }

    /// <summary>
    /// Entry stage of the string and int chain. new
    /// StringIntToStringCurryA(g).Invoke("x").Invoke(3) equals g.Invoke("x").Invoke(3).
    /// </summary>
    [Serializable]
    internal sealed class StringIntToStringCurryA : FSharpFunc<string, FSharpFunc<int, string>>
    {
        public FSharpFunc<string, FSharpFunc<int, string>> FirstStage;

        internal StringIntToStringCurryA(FSharpFunc<string, FSharpFunc<int, string>> firstStage)
        {
            FirstStage = firstStage;
        }

        public override FSharpFunc<int, string> Invoke(string arg)
            => new IntToStringWrapperA(FirstStage.Invoke(arg));
    }

    [Serializable]
    internal sealed partial class MathGateClosureA : OptimizedClosures.FSharpFunc<int, Tuple<IrInterlockSpec, ScalarExpression>, ScalarExpression>
    {
        /// <summary>
        /// Read-only input to the closure; nothing in this type replaces it after construction.
        /// </summary>
        public IoBindingPlanV2 ioPlan;
        /// <summary>
        /// Shared by reference, so any name added through it is visible to other users of the same
        /// set.
        /// </summary>
        public HashSet<string> usedNames;
        public List<PlcVarSpec> vars;
        /// <summary>
        /// Rung list shared with the creator. Rungs appended through it land in the same list the
        /// caller holds, in call order.
        /// </summary>
        public List<PlcRungSpec> rungs;
        /// <summary>
        /// The four error symbols are kept as plain names, not expressions, so they can be
        /// referenced by name from generated rungs.
        /// </summary>
        public string errMathDiv0Sym;
        public string errMathOverflowSym;
        public string errMathNonFiniteSym;
        public string errMathFaultSym;
        /// <summary>
        /// Ref cell rather than an int, so a step number advanced through this closure is seen by
        /// the creator and by any other closure holding the same ref, such as MathGateClosureB's
        /// mathStepSeq.
        /// </summary>
        public FSharpRef<int> mathStepSeq;
        /// <summary>
        /// Holds None until some caller stores a symbol. Because it is a ref, a value set by one
        /// holder is seen by every holder.
        /// </summary>
        public FSharpRef<FSharpOption<string>> globalGateSymbolOpt;
        /// <summary>
        /// Both dictionaries are shared by reference, so lookups see entries added elsewhere before
        /// or during the closure's use.
        /// </summary>
        public Dictionary<string, string> tokSymToMeasSym;
        public Dictionary<string, ScalarExpression> mathResMeasGate;
        /// <summary>
        /// The four when/while dictionaries are keyed by string and shared with the creator; this
        /// type only stores them.
        /// </summary>
        public Dictionary<string, string> wWhenOk;
        public Dictionary<string, string> wWhileOk;
        public Dictionary<string, string> wCmdWhenOk;
        public Dictionary<string, string> wCmdWhileOk;
        /// <summary>
        /// Same kind of set as GlobalTokenRefPredicate captures, kept here as a separate reference.
        /// </summary>
        public FSharpSet<string> globalTokRefs;
        public IrWork Work;
        public string sid;
        public FSharpMap<string, string> workTokMap;
        /// <summary>
        /// May be None, unlike workTokMap, which is always present as a value.
        /// </summary>
        public FSharpOption<FSharpMap<string, string>> cmdTokMapOpt;
        /// <summary>
        /// A Lazy of the same triple type GateTripleThunk produces. Lazy&lt;T&gt; runs its factory
        /// at most once, so every read of Value after the first returns the same three expressions.
        /// </summary>
        public Lazy<Tuple<ScalarExpression, ScalarExpression, ScalarExpression>> gatesLazy;
        /// <summary>
        /// List shared with the creator, so strings appended to it are visible outside the closure.
        /// </summary>
        public List<string> cSymList;

        /// <summary>
        /// Copies each argument into the field of the same name (work into Work) and does nothing
        /// else.
        /// </summary>
        internal MathGateClosureA(IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, string errMathFaultSym, FSharpRef<int> mathStepSeq, FSharpRef<FSharpOption<string>> globalGateSymbolOpt, Dictionary<string, string> tokSymToMeasSym, Dictionary<string, ScalarExpression> mathResMeasGate, Dictionary<string, string> wWhenOk, Dictionary<string, string> wWhileOk, Dictionary<string, string> wCmdWhenOk, Dictionary<string, string> wCmdWhileOk, FSharpSet<string> globalTokRefs, IrWork work, string sid, FSharpMap<string, string> workTokMap, FSharpOption<FSharpMap<string, string>> cmdTokMapOpt, Lazy<Tuple<ScalarExpression, ScalarExpression, ScalarExpression>> gatesLazy, List<string> cSymList)
        {
            this.ioPlan = ioPlan;
            this.usedNames = usedNames;
            this.vars = vars;
            this.rungs = rungs;
            this.errMathDiv0Sym = errMathDiv0Sym;
            this.errMathOverflowSym = errMathOverflowSym;
            this.errMathNonFiniteSym = errMathNonFiniteSym;
            this.errMathFaultSym = errMathFaultSym;
            this.mathStepSeq = mathStepSeq;
            this.globalGateSymbolOpt = globalGateSymbolOpt;
            this.tokSymToMeasSym = tokSymToMeasSym;
            this.mathResMeasGate = mathResMeasGate;
            this.wWhenOk = wWhenOk;
            this.wWhileOk = wWhileOk;
            this.wCmdWhenOk = wCmdWhenOk;
            this.wCmdWhileOk = wCmdWhileOk;
            this.globalTokRefs = globalTokRefs;
            this.Work = work;
            this.sid = sid;
            this.workTokMap = workTokMap;
            this.cmdTokMapOpt = cmdTokMapOpt;
            this.gatesLazy = gatesLazy;
            this.cSymList = cSymList;
        }
    }

    /// <summary>
    /// Last stage of the C chain, forwarding the final string to ThirdStage.
    /// </summary>
    [Serializable]
    internal sealed class StringResultWrapperC : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> ThirdStage;

        internal StringResultWrapperC(FSharpFunc<string, string> thirdStage)
        {
            ThirdStage = thirdStage;
        }

        public override string Invoke(string arg) => ThirdStage.Invoke(arg);
    }

    /// <summary>
    /// Middle stage of the C chain. It applies the int and wraps the result in
    /// StringResultWrapperC.
    /// </summary>
    [Serializable]
    internal sealed class IntStringCurryC : FSharpFunc<int, FSharpFunc<string, string>>
    {
        public FSharpFunc<int, FSharpFunc<string, string>> SecondStage;

        internal IntStringCurryC(FSharpFunc<int, FSharpFunc<string, string>> secondStage)
        {
            SecondStage = secondStage;
        }

        public override FSharpFunc<string, string> Invoke(int arg)
            => new StringResultWrapperC(SecondStage.Invoke(arg));
    }

    /// <summary>
    /// Entry stage of the C chain. new StringIntCurryC(g).Invoke("x").Invoke(3).Invoke("y") equals
    /// g.Invoke("x").Invoke(3).Invoke("y").
    /// </summary>
    [Serializable]
    internal sealed class StringIntCurryC : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> FirstStage;

        internal StringIntCurryC(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> firstStage)
        {
            FirstStage = firstStage;
        }

        public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg)
            => new IntStringCurryC(FirstStage.Invoke(arg));
    }

    /// <summary>
    /// Last stage of the D chain, forwarding the final string to ThirdStage.
    /// </summary>
    [Serializable]
    internal sealed class StringResultWrapperD : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> ThirdStage;

        internal StringResultWrapperD(FSharpFunc<string, string> thirdStage)
        {
            ThirdStage = thirdStage;
        }

        public override string Invoke(string arg) => ThirdStage.Invoke(arg);
    }

    /// <summary>
    /// Middle stage of the D chain. It applies the int and wraps the result in
    /// StringResultWrapperD.
    /// </summary>
    [Serializable]
    internal sealed class IntStringCurryD : FSharpFunc<int, FSharpFunc<string, string>>
    {
        public FSharpFunc<int, FSharpFunc<string, string>> SecondStage;

        internal IntStringCurryD(FSharpFunc<int, FSharpFunc<string, string>> secondStage)
        {
            SecondStage = secondStage;
        }

        public override FSharpFunc<string, string> Invoke(int arg)
            => new StringResultWrapperD(SecondStage.Invoke(arg));
    }

    /// <summary>
    /// Entry stage of the D chain, with the same string, int and string order as the C chain.
    /// </summary>
    [Serializable]
    internal sealed class StringIntCurryD : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> FirstStage;

        internal StringIntCurryD(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> firstStage)
        {
            FirstStage = firstStage;
        }

        public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg)
            => new IntStringCurryD(FirstStage.Invoke(arg));
    }

    /// <summary>
    /// Last stage of the second two-argument chain. It forwards the int to SecondStage.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringWrapperB : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> SecondStage;

        internal IntToStringWrapperB(FSharpFunc<int, string> secondStage)
        {
            SecondStage = secondStage;
        }

        public override string Invoke(int arg) => SecondStage.Invoke(arg);
    }

    /// <summary>
    /// Entry stage of the second string and int chain, wrapping its partial result in
    /// IntToStringWrapperB.
    /// </summary>
    [Serializable]
    internal sealed class StringIntToStringCurryB : FSharpFunc<string, FSharpFunc<int, string>>
    {
        public FSharpFunc<string, FSharpFunc<int, string>> FirstStage;

        internal StringIntToStringCurryB(FSharpFunc<string, FSharpFunc<int, string>> firstStage)
        {
            FirstStage = firstStage;
        }

        public override FSharpFunc<int, string> Invoke(string arg)
            => new IntToStringWrapperB(FirstStage.Invoke(arg));
    }

    [Serializable]
    internal sealed partial class MathGateClosureB : OptimizedClosures.FSharpFunc<int, Tuple<IrInterlockSpec, ScalarExpression>, ScalarExpression>
    {
        /// <summary>
        /// Carries the same shared state as MathGateClosureA but without workTokMap and
        /// cmdTokMapOpt, and adds cmdMap and cmdSoFar.
        /// </summary>
        public IoBindingPlanV2 ioPlan;
        public HashSet<string> usedNames;
        public List<PlcVarSpec> vars;
        public List<PlcRungSpec> rungs;
        public string errMathDiv0Sym;
        public string errMathOverflowSym;
        public string errMathNonFiniteSym;
        public string errMathFaultSym;
        /// <summary>
        /// Ref cell, so its step count stays in step with any other holder of the same ref,
        /// including MathGateClosureA.
        /// </summary>
        public FSharpRef<int> mathStepSeq;
        public FSharpRef<FSharpOption<string>> globalGateSymbolOpt;
        public Dictionary<string, string> tokSymToMeasSym;
        public Dictionary<string, ScalarExpression> mathResMeasGate;
        public Dictionary<string, string> wWhenOk;
        public Dictionary<string, string> wWhileOk;
        public Dictionary<string, string> wCmdWhenOk;
        public Dictionary<string, string> wCmdWhileOk;
        public FSharpSet<string> globalTokRefs;
        public IrWork Work;
        public string sid;
        /// <summary>
        /// A Lazy, so the gate triple is built once at most, however many times the closure reads
        /// it.
        /// </summary>
        public Lazy<Tuple<ScalarExpression, ScalarExpression, ScalarExpression>> gatesLazy;
        public List<string> cSymList;
        /// <summary>
        /// A map that is always present as a value, where MathGateClosureA holds an optional
        /// command token map instead.
        /// </summary>
        public FSharpMap<string, string> cmdMap;
        /// <summary>
        /// Mutable list shared by reference; entries appended through it are seen by the holder
        /// that supplied it.
        /// </summary>
        public List<string> cmdSoFar;
    }
}
