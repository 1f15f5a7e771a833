/*
 * Decides whether a work's compiled conditions refer to global tokens, re-emits the work's skip,
 * while and interlock assignments as PLC rungs with token symbols remapped, and resolves the
 * action policy a work runs under from its own setting and its callers. Work ids key the condition
 * dictionaries, and call ids key the per-call symbol dictionaries. The shared collections
 * usedNames, vars and rungs, and the refs mathStepSeq and globalGateSymbolOpt, are passed through
 * unchanged to the rung emitters. FormatActionPolicy reduces policies to text so
 * HasConflictingCallerActions can compare them. HasLatchingCaller and ResolveActionPolicy read
 * callers from callsByTarget, keyed by target work id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen;

public static partial class TypedPlcIr
{
    /// <summary>
    /// Returns false at once when there are no static token fields. Otherwise it checks the
    /// compiled when, while and skip expressions for wid in that order, and the first one that
    /// exists and references a global token gives true. If none of the three qualifies, the
    /// interlock list decides. For example, a wid with no when entry but a while expression naming
    /// a global token returns true without looking at skip or interlocks.
    /// </summary>
    internal static Boolean
      HasGlobalTokenGate(Boolean hasStaticTokenFields, Dictionary<String, ScalarExpression> compiledWhenMap, Dictionary<String, ScalarExpression> compiledWhileMap, Dictionary<String, FSharpList<Tuple<IrInterlockSpec, ScalarExpression>>> compiledEffWorkIlkMap, Dictionary<String, ScalarExpression> compiledSkipMap, FSharpSet<String> globalTokRefs, String wid)
    {
        if (!(hasStaticTokenFields == true))
        {
            return false;
        }
        else
        {
            ScalarExpression arg;
            if (!compiledWhenMap.TryGetValue(wid, out arg) || !ReferencesAnyTarget(globalTokRefs, arg))
            {
                arg = null;
                if (!compiledWhileMap.TryGetValue(wid, out arg) || !ReferencesAnyTarget(globalTokRefs, arg))
                {
                    arg = null;
                    if (!compiledSkipMap.TryGetValue(wid, out arg) || !ReferencesAnyTarget(globalTokRefs, arg))
                    {
                        FSharpList<Tuple<IrInterlockSpec, ScalarExpression>> arg2;
                        // A work with no compiled interlock entry has no remaining place for a
                        // global token, so the answer is false.
                        if (!compiledEffWorkIlkMap.TryGetValue(wid, out arg2))
                        {
                            return false;
                        }
                        else
                        {
                            // ListModule.Exists is false on an empty list, so a present but empty
                            // interlock list also yields false.
                            return ListModule.Exists((FSharpFunc<Tuple<IrInterlockSpec, ScalarExpression>, Boolean>)(new InterlockTokenPredicate(globalTokRefs)), arg2);
                        }
                    }
                }
            }
            return true;
        }
    }
    /// <summary>
    /// Does nothing unless static token fields exist and the override map is non-empty. After that
    /// it makes up to three independent emissions: skip, while and the combined interlock permit.
    /// Each emission needs both the compiled expression and its destination symbol for w.Id, and
    /// the expression must reference a global token. Every emitted expression is rewritten through
    /// tokPrefix and guarded by condSym as a BOOL reference.
    /// </summary>
    internal static void EmitWorkInterlocks(IoBindingPlanV2 ioPlan, HashSet<String> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, String errMathDiv0Sym, String errMathOverflowSym, String errMathNonFiniteSym, String errMathFaultSym, Dictionary<String, String> tokSymToMeasSym, Dictionary<String, ScalarExpression> mathResMeasGate, Dictionary<String, String> tokMeasByName, Dictionary<String, String> wWhileOk, Dictionary<String, String> wIlkOk, Dictionary<String, String> wSkipWhen, FSharpList<Tuple<String, ScalarKind, String>> declaredProductFieldList, Boolean hasStaticTokenFields, Dictionary<Tuple<String, String>, String> wTokField, Dictionary<Tuple<String, String>, String> wTokMeas, Dictionary<String, ScalarExpression> compiledWhileMap, Dictionary<String, FSharpList<Tuple<IrInterlockSpec, ScalarExpression>>> compiledEffWorkIlkMap, Dictionary<String, ScalarExpression> compiledSkipMap, FSharpSet<String> globalTokRefs, Dictionary<String, FSharpList<String>> wIlkClauseSyms, FSharpRef<Int32> mathStepSeq, FSharpRef<FSharpOption<String>> globalGateSymbolOpt, String stage, String condSym, IrWork w, String tokSourceWid)
    {
        if (!(hasStaticTokenFields == true))
        {
            return;
        }
        else
        {
            // tokSourceWid, not w.Id, selects the token fields, so the overrides can come from a
            // different work than the one whose rungs are emitted.
            FSharpMap<String, String> tokPrefix = BuildTokenFieldOverrides(tokMeasByName, declaredProductFieldList, hasStaticTokenFields, wTokField, wTokMeas, tokSourceWid);
            // With no overrides, RemapSymbols would have nothing to rewrite, so no rung is
            // emitted.
            if (tokPrefix.IsEmpty)
            {
                return;
            }
            else
            {
                ScalarExpression arg00_00;
                var matchValue_0 = compiledSkipMap.TryGetValue(w.Id, out arg00_00);

                String arg00_01;
                Boolean matchValue_1 = wSkipWhen.TryGetValue(w.Id, out arg00_01);

                // Both lookups must succeed: arg00_00 is the compiled skip expression and arg00_01
                // is the symbol it is assigned to. The && ordering makes sure ReferencesAnyTarget
                // is reached only when arg00_00 was found.
                if (matchValue_0 && matchValue_1 == true && ReferencesAnyTarget(globalTokRefs, arg00_00))
                {
                    EmitConditionalAssign(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, globalGateSymbolOpt, stage, arg00_01, RemapSymbols(tokPrefix, arg00_00), FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(condSym, ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<IrWork>.Some(w), String.Concat(w.SourceName, " 품종 생략 조건 갱신"), true);
                }
                // The same locals are reused for the while step. They are reset first, and
                // TryGetValue then overwrites them either way.
                arg00_00 = null;
                matchValue_0 = compiledWhileMap.TryGetValue(w.Id, out arg00_00);

                arg00_01 = null;
                matchValue_1 = wWhileOk.TryGetValue(w.Id, out arg00_01);

                // Same pattern as the skip step, with wWhileOk supplying the destination symbol.
                if (matchValue_0 && matchValue_1 == true && ReferencesAnyTarget(globalTokRefs, arg00_00))
                {
                    EmitConditionalAssign(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, globalGateSymbolOpt, stage, arg00_01, RemapSymbols(tokPrefix, arg00_00), FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(condSym, ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<IrWork>.Some(w), String.Concat(w.SourceName, " 유지 안전 인터록 갱신"), true);
                }
                FSharpList<Tuple<IrInterlockSpec, ScalarExpression>> arg00_02;
                matchValue_0 = compiledEffWorkIlkMap.TryGetValue(w.Id, out arg00_02);

                arg00_01 = null;
                matchValue_1 = wIlkOk.TryGetValue(w.Id, out arg00_01);

                FSharpList<String> arg01;
                Boolean ilkOk2 = wIlkClauseSyms.TryGetValue(w.Id, out arg01);
                // The interlock step needs three entries for w.Id: the compiled clause list, the
                // combined permit symbol from wIlkOk, and one symbol per clause from
                // wIlkClauseSyms.
                if (matchValue_0 == true && matchValue_1 == true && ilkOk2 == true)
                {
                    Boolean matchValue_2;
                    // TailOrNull is null only for the empty F# list, so a work with zero clauses
                    // emits nothing.
                    if (arg00_02.TailOrNull == null)
                    {
                        matchValue_2 = false;
                    }
                    else if (arg00_02.Length == arg01.Length)
                    {
                        matchValue_2 = ListModule.Exists((FSharpFunc<Tuple<IrInterlockSpec, ScalarExpression>, Boolean>)(new InterlockRefPredicate(globalTokRefs)), arg00_02);
                    }
                    else
                    {
                        matchValue_2 = false;
                    }
                    if (matchValue_2)
                    {
                        // Each clause is zipped with its own symbol and passed to
                        // InterlockAssignRungBuilder, which returns one expression per pair. For
                        // example, two clauses and two symbols give two expressions, which sAndAll
                        // then joins into the single permit rung below.
                        FSharpList<ScalarExpression> clauseExprs = ListModule.Map<Tuple<Tuple<IrInterlockSpec, ScalarExpression>, String>, ScalarExpression>((FSharpFunc<Tuple<Tuple<IrInterlockSpec, ScalarExpression>, String>, ScalarExpression>)(new InterlockAssignRungBuilder(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, globalTokRefs, mathStepSeq, globalGateSymbolOpt, stage, condSym, w, tokPrefix)), ListModule.Zip<Tuple<IrInterlockSpec, ScalarExpression>, String>(arg00_02, arg01));
                        // The combined rung assigns the wIlkOk symbol for the work under the same
                        // condSym guard used by the skip and while steps.
                        AddPlcRung(rungs, stage, arg00_01, sAndAll(clauseExprs), FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(condSym, ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<IrWork>.Some(w), String.Concat(w.SourceName, " 안전 인터록 종합 허가 갱신"));
                    }
                }
            }
        }
    }
    /// <summary>
    /// Maps a policy to a comparison string. A pulse with a duration above 0 gives "PULSE:n", a
    /// normal policy with a duration above 0 gives "TAIL:n", and any other case gives "LATCH". For
    /// example, a pulse of 0 and a normal policy with no duration both give "NORMAL", so they
    /// compare as equal, while a normal policy with Some 250 gives "TAIL:250".
    /// </summary>
    internal static String
      FormatActionPolicy(ActionPolicy pol)
    {
        if (pol is ActionPolicy.ActionPulse pulse)
        {
            if (pulse.durationMs > 0)
            {
                return String.Concat("PULSE:", pulse.durationMs.ToString());
            }
            return "NORMAL";
        }
        else if (pol is ActionPolicy.ActionNormal normal)
        {
            if (normal.durationMsOpt != null && normal.durationMsOpt.Value > 0)
            {
                return String.Concat("TAIL:", normal.durationMsOpt.Value.ToString());
            }
            return "NORMAL";
        }
        else
        {
            return "LATCH";
        }
    }
    /// <summary>
    /// Only a work whose own policy is exactly normal with no duration can report a conflict. The
    /// method collects the policy text of each caller that passes CallerPolicyFilter and returns
    /// true when more than one distinct text remains. For example, caller texts "PULSE:100" and
    /// "NORMAL" give two distinct values and return true.
    /// </summary>
    internal static Boolean
      HasConflictingCallerActions(ControlProjectIr ir, FSharpSet<String> entrySet, FSharpMap<String, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>>> callsByTarget, IrWork w)
    {
        // The equality check is structural, so a normal policy that carries Some duration does not
        // match and returns false here.
        if (!(w.ActionPolicy.Equals(ActionPolicy.NewActionNormal((FSharpOption<Int32>)null), LanguagePrimitives.GenericEqualityComparer) == true))
        {
            return false;
        }
        else
        {
            FSharpOption<FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>>> matchValue = MapModule.TryFind<String, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>>>(w.Id, callsByTarget);
            // A missing or empty caller list cannot conflict.
            if (matchValue != null && matchValue.Value.TailOrNull != null)
            {
                FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>> invs = matchValue.Value;
                FSharpList<String> allPols = ListModule.Map<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>, String>((FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>, String>)(new CallSiteTextFunction(ir, w)), ListModule.Filter<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>>((FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>, Boolean>)(new CallerPolicyFilter(ir, w)), invs));
                FSharpList<String> allPols2;
                // For an entry work, the work's own policy text is added to the list. Because the
                // policy is known to be normal with no duration, that text is "NORMAL", so a
                // single caller with "LATCH" is enough to make a conflict.
                if (SetModule.Contains<String>(w.Id, entrySet))
                {
                    allPols2 = FSharpList<String>.Cons(FormatActionPolicy(w.ActionPolicy), allPols);
                }
                else
                {
                    allPols2 = allPols;
                }
                FSharpList<String> matchValue_0 = allPols2;
                // Two or more distinct values mean a conflict. If every caller was filtered out
                // and the work is not an entry, the list is empty and the result is false.
                FSharpList<String> distinctPols = ListModule.Distinct<String>(matchValue_0);
                if (distinctPols.Length > 1)
                {
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>
    /// True when the work's own policy is a latch. Otherwise the result is true when any caller
    /// listed for it satisfies LatchCallerPredicate. Unlike the conflict and resolve paths, callers
    /// are not first passed through CallerPolicyFilter here.
    /// </summary>
    internal static Boolean
      HasLatchingCaller(ControlProjectIr ir, FSharpMap<String, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>>> callsByTarget, IrWork w)
    {
        if (w.ActionPolicy.IsActionLatch)
        {
            return true;
        }
        else
        {
            FSharpOption<FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>>> matchValue = MapModule.TryFind<String, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>>>(w.Id, callsByTarget);
            if (matchValue == null)
            {
                return false;
            }
            else
            {
                return ListModule.Exists((FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>, Boolean>)(new LatchCallerPredicate(ir, w)), matchValue.Value);
            }
        }
    }
    /// <summary>
    /// An explicit non-default policy on the work always wins. For the default, the lookup runs in
    /// this order: the first chosen caller policy that satisfies ActionPolicyPredicate, then the
    /// policy resolved from the first filtered caller, and finally the work's own default. Because
    /// caller order decides ties, earlier entries in callsByTarget take priority.
    /// </summary>
    internal static ActionPolicy
      ResolveActionPolicy(ControlProjectIr ir, FSharpMap<String, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>>> callsByTarget, IrWork w)
    {
        if (!(w.ActionPolicy.Equals(ActionPolicy.NewActionNormal((FSharpOption<Int32>)null), LanguagePrimitives.GenericEqualityComparer) == true))
        {
            return w.ActionPolicy;
        }
        else
        {
            FSharpOption<FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>>> matchValue = MapModule.TryFind<String, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>>>(w.Id, callsByTarget);
            if (matchValue == null)
            {
                return w.ActionPolicy;
            }
            else
            {
                FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>> invs = matchValue.Value;
                FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>> symInvs = ListModule.Filter<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>>((FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>, Boolean>)(new CallerPolicyFilter(ir, w)), invs);
                // ActionOptionSelector may drop callers, so valid can be shorter than symInvs.
                FSharpList<ActionPolicy> valid = ListModule.Choose<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>, ActionPolicy>((FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>, FSharpOption<ActionPolicy>>)ActionOptionSelector.Instance, symInvs);
                FSharpOption<ActionPolicy> matchValue_0 = ListModule.TryFind<ActionPolicy>((FSharpFunc<ActionPolicy, Boolean>)CodegenEngine.ActionPolicyPredicate.Instance, valid);
                if (matchValue_0 != null)
                {
                    return matchValue_0.Value;
                }
                FSharpOption<ActionPolicy> matchValue_1;
                // Only the first filtered caller is used. Item1 and Item2 of its tuple are the
                // caller work and call spec passed to ResolveCallSitePolicy.
                FSharpOption<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>> matchValue_2 = ListModule.TryHead<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>>(symInvs);
                if (matchValue_2 != null)
                {
                    Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>> sampleInv = matchValue_2.Value;
                    matchValue_1 = FSharpOption<ActionPolicy>.Some(ResolveCallSitePolicy(ir, sampleInv.Item1, sampleInv.Item2, w));
                }
                else
                {
                    matchValue_1 = null;
                }
                FSharpOption<ActionPolicy> matchValue_3 = matchValue_1;
                if (matchValue_3 != null)
                {
                    return matchValue_3.Value;
                }
                else
                {
                    // This is reached only when no caller passed the filter, and it returns the
                    // work's default normal policy.
                    return w.ActionPolicy;
                }
            }
        }
    }
    /// <summary>
    /// Starts from the work's while condition combined with its interlock-ok symbol. When a
    /// call-level while-ok symbol is registered for wid, that symbol is ANDed on as a BOOL
    /// reference. Otherwise the base expression is returned as it is.
    /// </summary>
    internal static ScalarExpression
      BuildWhileOkCondition(Dictionary<String, String> wWhileOk, Dictionary<String, String> wIlkOk, Dictionary<String, String> callWhileOkByTarget, String wid)
    {
        ScalarExpression baseExpr = AndInterlockOk(wIlkOk, GetWhileCondition(wWhileOk, wid), wid);
        String whileOkCallSym;
        if (callWhileOkByTarget.TryGetValue(wid, out whileOkCallSym))
        {
            return sAnd(baseExpr, ScalarExpression.NewScalarBoundReference(whileOkCallSym, ScalarKind.BooleanKind, "BOOL"));
        }
        else
        {
            return baseExpr;
        }
    }
    /// <summary>
    /// Returns an empty list when tid has no latch memory bit; otherwise it returns exactly one
    /// expression. With at most one sibling call, the bare latch bit is enough. With several
    /// siblings, the call's inline policy symbol is checked first, then its latch-site symbol, and
    /// the first one found is ANDed with the bit. For example, three siblings and an entry for
    /// cb.CallId in callPolOwnSym give [latchBit AND inlinePol].
    /// </summary>
    internal static FSharpList<ScalarExpression>
      BuildLatchConditions(Dictionary<String, String> wLatchMem, Dictionary<String, String> callPolOwnSym, Dictionary<String, String> callLatchSiteOwnSym, String tid, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String>>> siblings, IrCallSpec cb, Unit unitVar)
    {
        String latchBitSym;
        if (!wLatchMem.TryGetValue(tid, out latchBitSym))
        {
            return FSharpList<ScalarExpression>.Empty;
        }
        if (siblings.Length <= 1)
        {
            return FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(latchBitSym, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Empty);
        }
        String inlinePol;
        if (callPolOwnSym.TryGetValue(cb.CallId, out inlinePol))
        {
            return FSharpList<ScalarExpression>.Cons(sAnd(ScalarExpression.NewScalarBoundReference(latchBitSym, ScalarKind.BooleanKind, "BOOL"), ScalarExpression.NewScalarBoundReference(inlinePol, ScalarKind.BooleanKind, "BOOL")), FSharpList<ScalarExpression>.Empty);
        }
        String latchSite;
        if (callLatchSiteOwnSym.TryGetValue(cb.CallId, out latchSite))
        {
            return FSharpList<ScalarExpression>.Cons(sAnd(ScalarExpression.NewScalarBoundReference(latchBitSym, ScalarKind.BooleanKind, "BOOL"), ScalarExpression.NewScalarBoundReference(latchSite, ScalarKind.BooleanKind, "BOOL")), FSharpList<ScalarExpression>.Empty);
        }
        // Several siblings but no per-call symbol for this call fall back to the bare latch bit,
        // the same as the single-sibling case.
        return FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(latchBitSym, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Empty);
    }
}
