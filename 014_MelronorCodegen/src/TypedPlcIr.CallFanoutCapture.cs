/*
 * Turns each call-site record into the list of PLC guard conditions that keep a call alive, and
 * holds the small curried function objects that this step and its neighbours pass to F# list and
 * printf helpers. CallFanoutCollector is built once per target work with the caller's shared
 * symbol tables and output lists, then invoked per record, typically through a list map. Its
 * result joins an optional kernel while-ok condition with an optional hold-while check, and in
 * stage "B4" it may declare a capture variable and emit a guarded assignment rung through the
 * shared lists. The remaining classes either look up call-site flags and latch negations or wrap
 * one level of a curried formatter.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Melronor.Core;
using CallSiteRecord = System.Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, System.Tuple<string>>;
#nullable enable

namespace Melronor.Codegen {
  public static partial class TypedPlcIr {

    internal sealed partial class CallFanoutCollector : FSharpFunc<CallSiteRecord, FSharpList<ScalarExpression>> {
      public Melronor.Ir.ControlProjectIr ProjectIr;
      public Melronor.Ir.IoBindingPlanV2 ioPlan;
      /// <summary>
      /// usedNames, vars and rungs are the caller's own instances; each invocation passes them to
      /// AddPlcVariable and EmitGuardedAssign, so whatever those helpers record is visible to the
      /// caller and to later invocations.
      /// </summary>
      public HashSet<string> usedNames;
      public List<PlcVarSpec> vars;
      public List<PlcRungSpec> rungs;
      public string errMathDiv0Sym;
      public string errMathOverflowSym;
      public string errMathNonFiniteSym;
      public string errMathFaultSym;
      public Dictionary<string, string> tokSymToMeasSym;
      public Dictionary<string, Melronor.Ir.ScalarExpression> mathResMeasGate;
      public Dictionary<string, string> workSid;
      public Dictionary<string, string> tokMeasByName;
      public Dictionary<string, string> wGoingSnap;
      public Dictionary<string, string> wMidGoing;
      public Dictionary<string, string> wWhileOk;
      public Dictionary<string, string> IlkOkMap;
      public FSharpList<Tuple<string, ScalarKind, string>> declaredProductFieldList;
      public bool hasStaticTokenFields;
      public Dictionary<Tuple<string, string>, string> wTokField;
      public Dictionary<Tuple<string, string>, string> wTokMeas;
      /// <summary>
      /// Keyed by call id; a hit here is what makes a call eligible for the stage-"B4" token or
      /// arithmetic rewrite in Invoke.
      /// </summary>
      public Dictionary<string, Melronor.Ir.ScalarExpression> compiledCallWhileMap;
      public Dictionary<string, string> wLatchMem;
      public FSharpSet<string> globalTokRefs;
      public bool isV2FractalCallKernel;
      public Dictionary<string, string> callPolOwnSym;
      public Dictionary<string, string> callLatchSiteOwnSym;
      /// <summary>
      /// Fallback while check per call id, used whenever the "B4" rewrite does not resolve the
      /// call.
      /// </summary>
      public Dictionary<string, Melronor.Ir.ScalarExpression> callWhileCheckedExpr;
      public Dictionary<string, string> callWhileOkByTarget;
      /// <summary>
      /// Shared mutable counter and option cell passed through to EmitGuardedAssign, so every
      /// collector built over the same cells draws from one sequence.
      /// </summary>
      public FSharpRef<int> mathStepSeq;
      public FSharpRef<FSharpOption<string>> globalGateSymbolOpt;
      public string stage;
      public string TaskId;
      /// <summary>
      /// The full record list for the same task, handed to BuildLatchConditions so latch conditions
      /// can account for the other call sites.
      /// </summary>
      public FSharpList<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>> siblings;
      public Melronor.Ir.IrWork targetCmd;
      public string TargetSymbol;

      internal CallFanoutCollector(Melronor.Ir.ControlProjectIr ir, Melronor.Ir.IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, string errMathFaultSym, Dictionary<string, string> tokSymToMeasSym, Dictionary<string, Melronor.Ir.ScalarExpression> mathResMeasGate, Dictionary<string, string> workSid, Dictionary<string, string> tokMeasByName, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wMidGoing, Dictionary<string, string> wWhileOk, Dictionary<string, string> wIlkOk, FSharpList<Tuple<string, ScalarKind, string>> declaredProductFieldList, bool hasStaticTokenFields, Dictionary<Tuple<string, string>, string> wTokField, Dictionary<Tuple<string, string>, string> wTokMeas, Dictionary<string, Melronor.Ir.ScalarExpression> compiledCallWhileMap, Dictionary<string, string> wLatchMem, FSharpSet<string> globalTokRefs, bool isV2FractalCallKernel, Dictionary<string, string> callPolOwnSym, Dictionary<string, string> callLatchSiteOwnSym, Dictionary<string, Melronor.Ir.ScalarExpression> callWhileCheckedExpr, Dictionary<string, string> callWhileOkByTarget, FSharpRef<int> mathStepSeq, FSharpRef<FSharpOption<string>> globalGateSymbolOpt, string stage, string tid, FSharpList<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>> siblings, Melronor.Ir.IrWork w, string wSidT)
      {
        this.ProjectIr = ir;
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
        this.workSid = workSid;
        this.tokMeasByName = tokMeasByName;
        this.wGoingSnap = wGoingSnap;
        this.wMidGoing = wMidGoing;
        this.wWhileOk = wWhileOk;
        this.IlkOkMap = wIlkOk;
        this.declaredProductFieldList = declaredProductFieldList;
        this.hasStaticTokenFields = hasStaticTokenFields;
        this.wTokField = wTokField;
        this.wTokMeas = wTokMeas;
        this.compiledCallWhileMap = compiledCallWhileMap;
        this.wLatchMem = wLatchMem;
        this.globalTokRefs = globalTokRefs;
        this.isV2FractalCallKernel = isV2FractalCallKernel;
        this.callPolOwnSym = callPolOwnSym;
        this.callLatchSiteOwnSym = callLatchSiteOwnSym;
        this.callWhileCheckedExpr = callWhileCheckedExpr;
        this.callWhileOkByTarget = callWhileOkByTarget;
        this.mathStepSeq = mathStepSeq;
        this.globalGateSymbolOpt = globalGateSymbolOpt;
        this.stage = stage;
        this.TaskId = tid;
        this.siblings = siblings;
        this.targetCmd = w;
        this.TargetSymbol = wSidT;
      }

      /// <summary>
      /// Only record items 1, 2, 6 and 7 are read; item 6 is treated as the secondary site flag and
      /// item 7 as the primary one.
      /// </summary>
      public override FSharpList<ScalarExpression> Invoke(CallSiteRecord tupledArg) {
        IrWork work = tupledArg.Item1;
        IrCallSpec callSpec = tupledArg.Item2;
        string secondarySym = tupledArg.Item6;
        string primarySym = tupledArg.Item7;

        // The site counts as active when either of its two flags is set.
        ScalarExpression siteActive = TypedPlcIr.SimplifyOr(
          ScalarExpression.NewScalarBoundReference(primarySym, ScalarKind.BooleanKind, "BOOL"),
          ScalarExpression.NewScalarBoundReference(secondarySym, ScalarKind.BooleanKind, "BOOL"));

        // Latch conditions are built only for call sites whose resolved policy is ActionLatch;
        // every other policy leaves the list empty, which removes latch terms from both the kernel
        // and the hold expression.
        bool isLatch = TypedPlcIr.ResolveCallSitePolicy(ProjectIr, work, callSpec, targetCmd) is ActionPolicy.ActionLatch;
        FSharpList<ScalarExpression> latchConditions = isLatch
          ? TypedPlcIr.BuildLatchConditions(wLatchMem, callPolOwnSym, callLatchSiteOwnSym, TaskId, siblings, callSpec, null)
          : FSharpList<ScalarExpression>.Empty;

        // A work has a while guard if it carries its own while expression, has at least one
        // effective interlock, or is the target of a call-level while-ok entry.
        bool hasWhileGuard = work.WhileExpr != null
          || !IrSafetyInterlock.effectiveWorkInterlocks(ProjectIr, work).IsEmpty
          || callWhileOkByTarget.ContainsKey(work.Id);

        // The kernel condition is produced only when the fractal-call kernel flag is on and the
        // work has some while guard; otherwise kernelConditions stays empty.
        bool useKernelGuard = isV2FractalCallKernel && hasWhileGuard;

        FSharpList<ScalarExpression> goingLatchConditions;
        if (useKernelGuard) {
          // Stage "B4" reads the mid-going symbol, any other stage the going snapshot; both use
          // the dictionary indexer, so a work id missing from the chosen map throws
          // KeyNotFoundException.
          string goingSym = string.Equals(stage, "B4") ? wMidGoing[work.Id] : wGoingSnap[work.Id];
          // Each latch condition is paired with the going symbol, so a latch only keeps the kernel
          // active while the work is going.
          goingLatchConditions = ListModule.Map<ScalarExpression, ScalarExpression>(new TypedPlcIr.AndWithGoingSymbol(goingSym), latchConditions);
        } else {
          goingLatchConditions = FSharpList<ScalarExpression>.Empty;
        }

        // Kernel activity is the site flags plus every going-gated latch condition; with no
        // latches it reduces to siteActive.
        ScalarExpression kernelActive = TypedPlcIr.sOrAll(FSharpList<ScalarExpression>.Cons(siteActive, goingLatchConditions));
        // The single kernel condition is SimplifyOr over the negated kernel activity and the
        // work's while-ok condition, so the while-ok requirement only bites while the kernel is
        // active.
        FSharpList<ScalarExpression> kernelConditions = useKernelGuard
          ? FSharpList<ScalarExpression>.Cons(
              TypedPlcIr.SimplifyOr(TypedPlcIr.sNot(kernelActive), TypedPlcIr.BuildWhileOkCondition(wWhileOk, IlkOkMap, callWhileOkByTarget, work.Id)),
              FSharpList<ScalarExpression>.Empty)
          : FSharpList<ScalarExpression>.Empty;

        ScalarExpression? compiledForTokens;
        // This token test is not limited to stage "B4", unlike usesTokens below; when it holds,
        // latch conditions are dropped from the hold expression in every stage.
        bool whileUsesTokens = hasStaticTokenFields
          && compiledCallWhileMap.TryGetValue(callSpec.CallId, out compiledForTokens)
          && TypedPlcIr.ReferencesAnyTarget(globalTokRefs, compiledForTokens);
        FSharpList<ScalarExpression> holdLatchConditions = whileUsesTokens ? FSharpList<ScalarExpression>.Empty : latchConditions;

        // holdExpr is the primary flag, the secondary flag, then any kept latch conditions, folded
        // with sOrAll; it is reused both as the assignment gate for the capture and inside the
        // final while condition.
        ScalarExpression holdExpr = TypedPlcIr.sOrAll(Operators.op_Append<ScalarExpression>(
          FSharpList<ScalarExpression>.Cons(
            ScalarExpression.NewScalarBoundReference(primarySym, ScalarKind.BooleanKind, "BOOL"),
            FSharpList<ScalarExpression>.Cons(
              ScalarExpression.NewScalarBoundReference(secondarySym, ScalarKind.BooleanKind, "BOOL"),
              FSharpList<ScalarExpression>.Empty)),
          holdLatchConditions));

        FSharpOption<ScalarExpression>? whileCheck = null;
        bool resolved = false;
        ScalarExpression? compiledWhile;
        // The rewrite path runs only for a call with a compiled while, in stage "B4", whose
        // expression references global token targets under static token fields or contains
        // arithmetic; every other case falls through to the checked-expression lookup below.
        if (compiledCallWhileMap.TryGetValue(callSpec.CallId, out compiledWhile)) {
          bool isB4 = string.Equals(stage, "B4");
          bool usesTokens = isB4 && hasStaticTokenFields && TypedPlcIr.ReferencesAnyTarget(globalTokRefs, compiledWhile);
          if (isB4 && (usesTokens || TypedPlcIr.HasArithmetic(compiledWhile))) {
            resolved = true;
            // Token-field overrides are built only when tokens are referenced; an arithmetic-only
            // while gets an empty map and is used unchanged.
            FSharpMap<string, string> symbolMap = usesTokens
              ? TypedPlcIr.BuildTokenFieldOverrides(tokMeasByName, declaredProductFieldList, hasStaticTokenFields, wTokField, wTokMeas, work.Id)
              : MapModule.Empty<string, string>();

            // Tokens referenced but no override available: the rewrite cannot proceed, so the
            // stored checked expression is used, or no while check at all if none exists.
            if (usesTokens && symbolMap.IsEmpty) {
              ScalarExpression? checkedWhile;
              whileCheck = callWhileCheckedExpr.TryGetValue(callSpec.CallId, out checkedWhile)
                ? FSharpOption<ScalarExpression>.Some(checkedWhile)
                : null;
            } else {
              // With a non-empty map, symbols in the compiled while are remapped to the work's
              // token fields before the arithmetic test, so the test applies to the rewritten
              // form.
              ScalarExpression rewritten = symbolMap.IsEmpty ? compiledWhile : TypedPlcIr.RemapSymbols(symbolMap, compiledWhile);
              // Arithmetic is evaluated into a BOOL capture through EmitGuardedAssign, which is
              // handed the four math error symbols, instead of being embedded directly in the
              // guard; a remapped expression without arithmetic is used as is.
              if (TypedPlcIr.HasArithmetic(rewritten)) {
                FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> nameFormat =
                  PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, int, string>>("C_%s_%d_CW_%s"));
                // The requested capture name is C_<work sid>_<call index>_CW_<target symbol>; for
                // example sid "W3", index 2 and target "T1" give "C_W3_2_CW_T1". workSid is read
                // by indexer, so a missing work id throws.
                string captureName = FSharpFunc<string, int>.InvokeFast<string, string>(
                  new TypedPlcIr.CallCaptureNameFormatter(nameFormat), workSid[work.Id], callSpec.CallIndex, TargetSymbol);

                FSharpFunc<string, FSharpFunc<string, string>> evalFormat =
                  PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s → %s 호출유지 토큰평가"));
                // Declared as a local BOOL with initial value TRUE, tagged BRANCH_CAPTURE and tied
                // to the call id and work id; the returned symbol is used from here on rather than
                // the requested name.
                string captureSym = TypedPlcIr.AddPlcVariable(usedNames, vars, captureName, "BOOL", "TRUE", "local", callSpec.CallId,
                  FSharpFunc<string, string>.InvokeFast<string>(new TypedPlcIr.LabelCurryThunk(evalFormat), work.SourceName, targetCmd.SourceName),
                  "BRANCH_CAPTURE", null, work.Id);

                FSharpFunc<string, FSharpFunc<string, string>> conditionFormat =
                  PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s → %s 호출유지 토큰조건"));
                // The rewritten expression is assigned into the capture with holdExpr as the gate,
                // and the rung is labelled with the calling and target works' source names.
                TypedPlcIr.EmitGuardedAssign(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym,
                  tokSymToMeasSym, mathResMeasGate, mathStepSeq, globalGateSymbolOpt, stage, captureSym, rewritten, holdExpr,
                  FSharpOption<IrWork>.Some(work),
                  FSharpFunc<string, string>.InvokeFast<string>(new TypedPlcIr.TokenCurryThunk(conditionFormat), work.SourceName, targetCmd.SourceName));

                whileCheck = FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(captureSym, ScalarKind.BooleanKind, "BOOL"));
              } else {
                whileCheck = FSharpOption<ScalarExpression>.Some(rewritten);
              }
            }
          }
        }
        // Any call not handled above, including every call outside stage "B4", takes its while
        // check from callWhileCheckedExpr by call id; no entry means no while condition.
        if (!resolved) {
          ScalarExpression? checkedWhile;
          whileCheck = callWhileCheckedExpr.TryGetValue(callSpec.CallId, out checkedWhile)
            ? FSharpOption<ScalarExpression>.Some(checkedWhile)
            : null;
        }

        // The while condition is SimplifyOr over the negated hold expression and the check, so the
        // check only matters while the call is held.
        FSharpList<ScalarExpression> whileConditions = whileCheck == null
          ? FSharpList<ScalarExpression>.Empty
          : FSharpList<ScalarExpression>.Cons(TypedPlcIr.SimplifyOr(TypedPlcIr.sNot(holdExpr), whileCheck.Value), FSharpList<ScalarExpression>.Empty);

        // Result sizes: empty when neither guard applies, one element when only one does, two with
        // the kernel condition first.
        return Operators.op_Append<ScalarExpression>(kernelConditions, whileConditions);
      }
    }

    [Serializable]
    internal sealed class MatchCallSiteByIndex : FSharpFunc<CallSiteRecord, bool> {
      public IrWork TargetWork;
      public int pIdx;

      internal MatchCallSiteByIndex(IrWork targetWork, int pIdx) {
        this.TargetWork = targetWork;
        this.pIdx = pIdx;
      }

      public override bool Invoke(CallSiteRecord tupledArg) {
        IrWork work = tupledArg.Item1;
        IrCallSpec callSpec = tupledArg.Item2;
        return string.Equals(work.Id, TargetWork.Id) && callSpec.CallIndex == pIdx;
      }
    }

    [Serializable]
    internal sealed class FindCallSiteFlag : FSharpFunc<int, FSharpOption<ScalarExpression>> {
      public FSharpList<CallSiteRecord> callSiteRecords;
      public IrWork TargetWork;

      internal FindCallSiteFlag(FSharpList<CallSiteRecord> callSiteRecords, IrWork targetWork) {
        this.callSiteRecords = callSiteRecords;
        this.TargetWork = targetWork;
      }

      public override FSharpOption<ScalarExpression> Invoke(int pIdx) {
        FSharpOption<CallSiteRecord> found = ListModule.TryFind<CallSiteRecord>(new TypedPlcIr.MatchCallSiteByIndex(TargetWork, pIdx), callSiteRecords);
        if (found == null) {
          // A null FSharpOption is F#'s None, so callers see a missing call site as None rather
          // than an exception.
          return null!;
        }
        // The flag is the first element of the record's eighth item, exposed as a BOOL bound
        // reference.
        return FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(found.Value.Rest.Item1, ScalarKind.BooleanKind, "BOOL"));
      }
    }

    [Serializable]
    internal sealed class StringThunk : FSharpFunc<string, string> {
      public FSharpFunc<string, string> Inner;

      internal StringThunk(FSharpFunc<string, string> inner) {
        this.Inner = inner;
      }

      public override string Invoke(string text) {
        return Inner.Invoke(text);
      }
    }

    [Serializable]
    internal sealed class IntToStringThunk : FSharpFunc<int, FSharpFunc<string, string>> {
      public FSharpFunc<int, FSharpFunc<string, string>> Inner;

      internal IntToStringThunk(FSharpFunc<int, FSharpFunc<string, string>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(int index) {
        FSharpFunc<string, string> next = Inner.Invoke(index);
        return new TypedPlcIr.StringThunk(next);
      }
    }

    [Serializable]
    internal sealed class CallCaptureNameFormatter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> {
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

      internal CallCaptureNameFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string text) {
        FSharpFunc<int, FSharpFunc<string, string>> next = Inner.Invoke(text);
        return new TypedPlcIr.IntToStringThunk(next);
      }
    }

    [Serializable]
    internal sealed class LabelStringThunk : FSharpFunc<string, string> {
      public FSharpFunc<string, string> Inner;

      internal LabelStringThunk(FSharpFunc<string, string> inner) {
        this.Inner = inner;
      }

      public override string Invoke(string text) {
        return Inner.Invoke(text);
      }
    }

    [Serializable]
    internal sealed class LabelCurryThunk : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      internal LabelCurryThunk(FSharpFunc<string, FSharpFunc<string, string>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string text) {
        FSharpFunc<string, string> next = Inner.Invoke(text);
        return new TypedPlcIr.LabelStringThunk(next);
      }
    }

    [Serializable]
    internal sealed class TokenStringThunk : FSharpFunc<string, string> {
      public FSharpFunc<string, string> Inner;

      internal TokenStringThunk(FSharpFunc<string, string> inner) {
        this.Inner = inner;
      }

      public override string Invoke(string text) {
        return Inner.Invoke(text);
      }
    }

    [Serializable]
    internal sealed class TokenCurryThunk : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      internal TokenCurryThunk(FSharpFunc<string, FSharpFunc<string, string>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string text) {
        FSharpFunc<string, string> next = Inner.Invoke(text);
        return new TypedPlcIr.TokenStringThunk(next);
      }
    }

    [Serializable]
    internal sealed class ScopeStringThunk : FSharpFunc<string, string> {
      public FSharpFunc<string, string> Inner;

      internal ScopeStringThunk(FSharpFunc<string, string> inner) {
        this.Inner = inner;
      }

      public override string Invoke(string text) {
        return Inner.Invoke(text);
      }
    }

    [Serializable]
    internal sealed class ScopeCurryThunk : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      internal ScopeCurryThunk(FSharpFunc<string, FSharpFunc<string, string>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string text) {
        FSharpFunc<string, string> next = Inner.Invoke(text);
        return new TypedPlcIr.ScopeStringThunk(next);
      }
    }

    [Serializable]
    internal sealed class NameStringThunk : FSharpFunc<string, string> {
      public FSharpFunc<string, string> Inner;

      internal NameStringThunk(FSharpFunc<string, string> inner) {
        this.Inner = inner;
      }

      public override string Invoke(string text) {
        return Inner.Invoke(text);
      }
    }

    [Serializable]
    internal sealed class NameCurryThunk : FSharpFunc<string, FSharpFunc<string, string>> {
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      internal NameCurryThunk(FSharpFunc<string, FSharpFunc<string, string>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string text) {
        FSharpFunc<string, string> next = Inner.Invoke(text);
        return new TypedPlcIr.NameStringThunk(next);
      }
    }

    [Serializable]
    internal sealed class LatchNegationLookup : FSharpFunc<string, FSharpOption<ScalarExpression>> {
      public Dictionary<string, string> wLatchMem;

      internal LatchNegationLookup(Dictionary<string, string> wLatchMem) {
        this.wLatchMem = wLatchMem;
      }

      public override FSharpOption<ScalarExpression> Invoke(string pid) {
        string? latchSym;
        if (wLatchMem.TryGetValue(pid, out latchSym)) {
          return FSharpOption<ScalarExpression>.Some(TypedPlcIr.sNot(ScalarExpression.NewScalarBoundReference(latchSym, ScalarKind.BooleanKind, "BOOL")));
        }
        return null!;
      }
    }
  }
}
