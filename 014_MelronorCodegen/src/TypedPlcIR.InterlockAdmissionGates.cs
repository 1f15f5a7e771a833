/*
 * Defines curried-function adapter classes and two closure classes used when generating PLC logic
 * for interlock gates. Each adapter wraps an F# function value. Its Invoke applies that function
 * to one argument and wraps the partially applied remainder in the next adapter, so a chain such
 * as string → int → string → string takes one argument per class. InterlockGateClosure takes an
 * interlock index and its (spec, expression) pair and returns a gate expression; on the way it may
 * declare a capture variable and emit a guarded assignment. CallAdmissionClosure stores the maps,
 * lists and flags it is built with as public fields. Both closures hold the caller's collections
 * by reference, so their calls add to the same name set, variable list and rung list the caller
 * sees.
 */
using System;
using System.Collections.Generic;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class TypedPlcIr
{
    [Serializable]
    internal sealed partial class CurriedStringFunc3Adapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        /// <summary>
        /// Applies Inner to the first string, then wraps the resulting two-stage function in
        /// StringPairMapAdapterB, which takes the remaining two string arguments.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string first)
        {
            FSharpFunc<string, FSharpFunc<string, string>> rest = Inner.Invoke(first);
            return new StringPairMapAdapterB(rest);
        }
    }

    /// <summary>
    /// Last stage of a curried string chain: a single string call is forwarded to the wrapped
    /// function and its result returned as is.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder2 : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> InnerFunc;

        internal StringFuncForwarder2(FSharpFunc<string, string> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        public override string Invoke(string value)
        {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// Middle stage of the string → int → string → string chain; it receives the int and hands back
    /// a StringFuncForwarder2 for the final string.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringFuncAdapter : FSharpFunc<int, FSharpFunc<string, string>>
    {
        public FSharpFunc<int, FSharpFunc<string, string>> InnerFunc;

        internal IntToStringFuncAdapter(FSharpFunc<int, FSharpFunc<string, string>> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        public override FSharpFunc<string, string> Invoke(int value)
        {
            FSharpFunc<string, string> rest = InnerFunc.Invoke(value);
            return new StringFuncForwarder2(rest);
        }
    }

    /// <summary>
    /// Entry stage of a string → int → string → string chain. Callers supply a string, then an int,
    /// then a string, and each step returns the next adapter.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntFuncAdapter2 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> InnerFunc;

        internal StringToIntFuncAdapter2(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string value)
        {
            FSharpFunc<int, FSharpFunc<string, string>> rest = InnerFunc.Invoke(value);
            return new IntToStringFuncAdapter(rest);
        }
    }

    /// <summary>
    /// Final stage of a string → int → string chain; the int call is forwarded unchanged.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringForwarder2 : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> InnerFunc;

        internal IntToStringForwarder2(FSharpFunc<int, string> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        public override string Invoke(int value)
        {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// Entry stage of a string → int → string chain; after the string is applied, the rest is
    /// wrapped in IntToStringForwarder2.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntStringAdapter2 : FSharpFunc<string, FSharpFunc<int, string>>
    {
        public FSharpFunc<string, FSharpFunc<int, string>> InnerFunc;

        internal StringToIntStringAdapter2(FSharpFunc<string, FSharpFunc<int, string>> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        public override FSharpFunc<int, string> Invoke(string value)
        {
            FSharpFunc<int, string> rest = InnerFunc.Invoke(value);
            return new IntToStringForwarder2(rest);
        }
    }

    /// <summary>
    /// Two-argument closure called with an interlock index and its (spec, compiled expression)
    /// pair; it returns the gate expression used for that interlock.
    /// </summary>
    [Serializable]
    internal sealed class InterlockGateClosure : OptimizedClosures.FSharpFunc<int, Tuple<IrInterlockSpec, ScalarExpression>, ScalarExpression>
    {
        public IoBindingPlanV2 ioPlan;
        /// <summary>
        /// usedNames, vars and rungs belong to the creator and are passed straight into
        /// AddPlcVariable and EmitGuardedAssign, so anything those calls add shows up in the
        /// creator's collections.
        /// </summary>
        public HashSet<string> usedNames;
        public List<PlcVarSpec> vars;
        public List<PlcRungSpec> rungs;
        public string errMathDiv0Sym;
        /// <summary>
        /// The four error symbols are only forwarded to EmitGuardedAssign, in this fixed order.
        /// </summary>
        public string errMathOverflowSym;
        public string errMathNonFiniteSym;
        public string errMathFaultSym;
        public Dictionary<string, string> tokSymToMeasSym;
        public Dictionary<string, ScalarExpression> mathResMeasGate;
        public FSharpSet<string> globalTokRefs;
        public Dictionary<string, FSharpList<string>> wIlkClauseSyms;
        /// <summary>
        /// Ref cells, so a value written through them by EmitGuardedAssign is shared with every
        /// other holder of the same cell.
        /// </summary>
        public FSharpRef<int> mathStepSeq;
        public FSharpRef<FSharpOption<string>> globalGateSymbolOpt;
        public string tid;
        public IrWork targetCmd;
        /// <summary>
        /// Used by RemapSymbols only on the branch where the interlock touches a global token or
        /// contains arithmetic.
        /// </summary>
        public FSharpMap<string, string> cTokMap;
        public string sibTag;
        /// <summary>
        /// Always the first term of a capture guard, ahead of every earlier gate.
        /// </summary>
        public ScalarExpression ilkGateBase;
        /// <summary>
        /// Grows by one entry per Invoke, so its contents depend on call order.
        /// </summary>
        public List<ScalarExpression> prevIlks;

        /// <summary>
        /// Stores each argument in the matching field without copying; the collections and ref
        /// cells stay shared with the caller.
        /// </summary>
        internal InterlockGateClosure(IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, string errMathFaultSym, Dictionary<string, string> tokSymToMeasSym, Dictionary<string, ScalarExpression> mathResMeasGate, FSharpSet<string> globalTokRefs, Dictionary<string, FSharpList<string>> wIlkClauseSyms, FSharpRef<int> mathStepSeq, FSharpRef<FSharpOption<string>> globalGateSymbolOpt, string tid, IrWork targetCmd, FSharpMap<string, string> cTokMap, string sibTag, ScalarExpression ilkGateBase, List<ScalarExpression> prevIlks)
        {
            this.ioPlan = ioPlan;
            this.usedNames = usedNames;
            this.vars = vars;
            this.rungs = rungs;
            this.errMathDiv0Sym = errMathDiv0Sym;
            this.errMathOverflowSym = errMathOverflowSym;
            this.errMathNonFiniteSym = errMathNonFiniteSym;
            this.errMathFaultSym = errMathFaultSym;
            this.tokSymToMeasSym = tokSymToMeasSym;
            this.mathResMeasGate = mathResMeasGate;
            this.globalTokRefs = globalTokRefs;
            this.wIlkClauseSyms = wIlkClauseSyms;
            this.mathStepSeq = mathStepSeq;
            this.globalGateSymbolOpt = globalGateSymbolOpt;
            this.tid = tid;
            this.targetCmd = targetCmd;
            this.cTokMap = cTokMap;
            this.sibTag = sibTag;
            this.ilkGateBase = ilkGateBase;
            this.prevIlks = prevIlks;
        }

        /// <summary>
        /// Picks the gate in one of three ways. An interlock that references a global token or has
        /// arithmetic is remapped through cTokMap; if arithmetic remains, it is captured into a
        /// BOOL variable. Otherwise a precompiled clause symbol for tid at this index is used when
        /// one exists, else the original expression.
        /// </summary>
        public override ScalarExpression Invoke(int idx, Tuple<IrInterlockSpec, ScalarExpression> tupledArg)
        {
            ScalarExpression ilkExpr = tupledArg.Item2;
            ScalarExpression gate;
            // Both tests run on the unremapped expression; either one sends the interlock through
            // remapping.
            if (ReferencesAnyTarget(globalTokRefs, ilkExpr) || HasArithmetic(ilkExpr))
            {
                ScalarExpression remapped = RemapSymbols(cTokMap, ilkExpr);
                // Arithmetic is checked again after remapping, and only an expression that still
                // has it gets a capture variable; the rest is used inline.
                if (HasArithmetic(remapped))
                {
                    // Requests a name such as C_S1_TILK_0 for sibTag "S1" and idx 0. The name
                    // actually returned is what the assignment and the gate reference below use.
                    string captureName = AddPlcVariable(
                        usedNames,
                        vars,
                        $"C_{sibTag}_TILK_{idx}",
                        "BOOL",
                        "TRUE",
                        "local",
                        tid,
                        string.Concat(targetCmd.SourceName, " · B2 호출대여 인터록"),
                        "BRANCH_CAPTURE",
                        null,
                        tid);
                    // Guard is the AND of ilkGateBase and the gates from earlier calls. For idx 2
                    // after gates g0 and g1, it is ilkGateBase AND g0 AND g1. The current gate is
                    // not yet in prevIlks.
                    ScalarExpression guard = sAndAll(FSharpList<ScalarExpression>.Cons(ilkGateBase, SeqModule.ToList(prevIlks)));
                    // Emits the assignment of the remapped expression into the capture variable
                    // under that guard, tagged "B2" and tied to targetCmd, with a description
                    // built from its SourceName.
                    EmitGuardedAssign(
                        ioPlan, usedNames, vars, rungs,
                        errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym,
                        tokSymToMeasSym, mathResMeasGate, mathStepSeq, globalGateSymbolOpt,
                        "B2", captureName, remapped, guard,
                        FSharpOption<IrWork>.Some(targetCmd),
                        string.Concat(targetCmd.SourceName, " B2 호출대여 인터록"));
                    // From here on the interlock is read as the captured BOOL, not as the
                    // arithmetic expression.
                    gate = ScalarExpression.NewScalarBoundReference(captureName, ScalarKind.BooleanKind, "BOOL");
                }
                else
                {
                    gate = remapped;
                }
            }
            else if (wIlkClauseSyms.TryGetValue(tid, out FSharpList<string> clauseSyms) && idx < clauseSyms.Length)
            {
                gate = ScalarExpression.NewScalarBoundReference(clauseSyms[idx], ScalarKind.BooleanKind, "BOOL");
            }
            else
            {
                gate = ilkExpr;
            }
            // Appending after the guard is built means each gate guards only later interlocks;
            // calling out of index order changes which gates end up in each guard.
            prevIlks.Add(gate);
            return gate;
        }
    }

    [Serializable]
    internal sealed partial class CallAdmissionClosure : OptimizedClosures.FSharpFunc<IrWork, IrCallSpec, string, bool, ScalarExpression>
    {
        /// <summary>
        /// CallAdmissionClosure is a four-argument closure over (IrWork, IrCallSpec, string, bool)
        /// that returns a ScalarExpression. Its fields keep the values and collections it was
        /// constructed with.
        /// </summary>
        public IoBindingPlanV2 ioPlan;
        public HashSet<string> usedNames;
        public List<PlcVarSpec> vars;
        public List<PlcRungSpec> rungs;
        public string errMathDiv0Sym;
        public string errMathOverflowSym;
        public string errMathNonFiniteSym;
        public string errMathFaultSym;
        public Dictionary<string, string> tokSymToMeasSym;
        public Dictionary<string, ScalarExpression> mathResMeasGate;
        /// <summary>
        /// A plain string, unlike globalGateSymbolOpt below, which is a shared ref cell holding an
        /// optional symbol.
        /// </summary>
        public string globalGateSym;
        /// <summary>
        /// These string-to-string tables are held by reference, so entries added elsewhere are
        /// visible here.
        /// </summary>
        public Dictionary<string, string> workSid;
        public Dictionary<string, string> tokMeasByName;
        public Dictionary<string, string> wGoingSnap;
        public Dictionary<string, string> wFinishSnap;
        public Dictionary<string, string> wWhenOk;
        public Dictionary<string, string> wWhileOk;
        public Dictionary<string, string> wIlkOk;
        public Dictionary<string, string> wCmdWhenOk;
        public Dictionary<string, string> wCmdWhileOk;
        public Dictionary<string, string> wCmdIlkOk;
        public Dictionary<string, string> wFaultHs03;
        public FSharpMap<string, string> productCommandWorks;
        public FSharpList<Tuple<string, ScalarKind, string>> declaredProductFieldList;
        public bool hasStaticTokenFields;
        /// <summary>
        /// Keyed by a pair of strings; lookups need a tuple with equal components in the same
        /// order.
        /// </summary>
        public Dictionary<Tuple<string, string>, string> wTokField;
        public Dictionary<Tuple<string, string>, string> wTokMeas;
        public Dictionary<string, ScalarExpression> compiledWhenMap;
        public Dictionary<string, ScalarExpression> compiledWhileMap;
        /// <summary>
        /// Its values are lists of (spec, expression) pairs, the same shape
        /// InterlockGateClosure.Invoke takes as its second argument.
        /// </summary>
        public Dictionary<string, FSharpList<Tuple<IrInterlockSpec, ScalarExpression>>> compiledEffWorkIlkMap;
        public Dictionary<string, ScalarExpression> compiledSkipMap;
        public string hmiAutoExecPermit;
        public string hmiOrgExecPermit;
        public FSharpSet<string> originReachableHelperIds;
        public FSharpSet<string> globalTokRefs;
        public Dictionary<string, FSharpMap<string, string>> workTokMapById;
        public Dictionary<string, FSharpList<string>> wIlkClauseSyms;
        public Dictionary<string, FSharpMap<string, string>> cmdWorkTokMapById;
        /// <summary>
        /// callReserved and reservedThisScan are mutable collections shared with the creator, so
        /// reservations made through one closure are seen by the others built with them.
        /// </summary>
        public Dictionary<string, string> callReserved;
        public HashSet<string> reservedThisScan;
        /// <summary>
        /// Same ref cells as in InterlockGateClosure when both closures are built from one pair.
        /// </summary>
        public FSharpRef<int> mathStepSeq;
        public FSharpRef<FSharpOption<string>> globalGateSymbolOpt;
        public string tid;
        public string rTag;
        public FSharpSet<string> ignorePeersInCc;
        public IrWork targetCmd;
        public string tSid;
        /// <summary>
        /// Immutable F# lists, fixed for this closure's lifetime.
        /// </summary>
        public FSharpList<ScalarExpression> peerHeldOrGoingTerms;
        public FSharpList<ScalarExpression> zoneFreeTerms;
        public bool tgtHasCheckedMath;
        public ScalarExpression anyReqExpr;
        /// <summary>
        /// Keyed by bool, so this cache never holds more than two entries, one for true and one for
        /// false.
        /// </summary>
        public Dictionary<bool, Tuple<string, string>> admCache;

        /// <summary>
        /// Copies each argument into its matching field one to one. Nothing is validated or
        /// duplicated, so null arguments are stored as null.
        /// </summary>
        internal CallAdmissionClosure(IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, string errMathFaultSym, Dictionary<string, string> tokSymToMeasSym, Dictionary<string, ScalarExpression> mathResMeasGate, string globalGateSym, Dictionary<string, string> workSid, Dictionary<string, string> tokMeasByName, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wWhenOk, Dictionary<string, string> wWhileOk, Dictionary<string, string> wIlkOk, Dictionary<string, string> wCmdWhenOk, Dictionary<string, string> wCmdWhileOk, Dictionary<string, string> wCmdIlkOk, Dictionary<string, string> wFaultHs03, FSharpMap<string, string> productCommandWorks, FSharpList<Tuple<string, ScalarKind, string>> declaredProductFieldList, bool hasStaticTokenFields, Dictionary<Tuple<string, string>, string> wTokField, Dictionary<Tuple<string, string>, string> wTokMeas, Dictionary<string, ScalarExpression> compiledWhenMap, Dictionary<string, ScalarExpression> compiledWhileMap, Dictionary<string, FSharpList<Tuple<IrInterlockSpec, ScalarExpression>>> compiledEffWorkIlkMap, Dictionary<string, ScalarExpression> compiledSkipMap, string hmiAutoExecPermit, string hmiOrgExecPermit, FSharpSet<string> originReachableHelperIds, FSharpSet<string> globalTokRefs, Dictionary<string, FSharpMap<string, string>> workTokMapById, Dictionary<string, FSharpList<string>> wIlkClauseSyms, Dictionary<string, FSharpMap<string, string>> cmdWorkTokMapById, Dictionary<string, string> callReserved, HashSet<string> reservedThisScan, FSharpRef<int> mathStepSeq, FSharpRef<FSharpOption<string>> globalGateSymbolOpt, string tid, string rTag, FSharpSet<string> ignorePeersInCc, IrWork targetCmd, string tSid, FSharpList<ScalarExpression> peerHeldOrGoingTerms, FSharpList<ScalarExpression> zoneFreeTerms, bool tgtHasCheckedMath, ScalarExpression anyReqExpr, Dictionary<bool, Tuple<string, string>> admCache)
        {
            this.ioPlan = ioPlan;
            this.usedNames = usedNames;
            this.vars = vars;
            this.rungs = rungs;
            this.errMathDiv0Sym = errMathDiv0Sym;
            this.errMathOverflowSym = errMathOverflowSym;
            this.errMathNonFiniteSym = errMathNonFiniteSym;
            this.errMathFaultSym = errMathFaultSym;
            this.tokSymToMeasSym = tokSymToMeasSym;
            this.mathResMeasGate = mathResMeasGate;
            this.globalGateSym = globalGateSym;
            this.workSid = workSid;
            this.tokMeasByName = tokMeasByName;
            this.wGoingSnap = wGoingSnap;
            this.wFinishSnap = wFinishSnap;
            this.wWhenOk = wWhenOk;
            this.wWhileOk = wWhileOk;
            this.wIlkOk = wIlkOk;
            this.wCmdWhenOk = wCmdWhenOk;
            this.wCmdWhileOk = wCmdWhileOk;
            this.wCmdIlkOk = wCmdIlkOk;
            this.wFaultHs03 = wFaultHs03;
            this.productCommandWorks = productCommandWorks;
            this.declaredProductFieldList = declaredProductFieldList;
            this.hasStaticTokenFields = hasStaticTokenFields;
            this.wTokField = wTokField;
            this.wTokMeas = wTokMeas;
            this.compiledWhenMap = compiledWhenMap;
            this.compiledWhileMap = compiledWhileMap;
            this.compiledEffWorkIlkMap = compiledEffWorkIlkMap;
            this.compiledSkipMap = compiledSkipMap;
            this.hmiAutoExecPermit = hmiAutoExecPermit;
            this.hmiOrgExecPermit = hmiOrgExecPermit;
            this.originReachableHelperIds = originReachableHelperIds;
            this.globalTokRefs = globalTokRefs;
            this.workTokMapById = workTokMapById;
            this.wIlkClauseSyms = wIlkClauseSyms;
            this.cmdWorkTokMapById = cmdWorkTokMapById;
            this.callReserved = callReserved;
            this.reservedThisScan = reservedThisScan;
            this.mathStepSeq = mathStepSeq;
            this.globalGateSymbolOpt = globalGateSymbolOpt;
            this.tid = tid;
            this.rTag = rTag;
            this.ignorePeersInCc = ignorePeersInCc;
            this.targetCmd = targetCmd;
            this.tSid = tSid;
            this.peerHeldOrGoingTerms = peerHeldOrGoingTerms;
            this.zoneFreeTerms = zoneFreeTerms;
            this.tgtHasCheckedMath = tgtHasCheckedMath;
            this.anyReqExpr = anyReqExpr;
            this.admCache = admCache;
        }
    }
}
