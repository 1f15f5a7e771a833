/*
 * Builds the admission condition that lets a caller Work's call site start a target Work, as a
 * single ScalarExpression, and supplies small function objects used around that step.
 * CallAdmissionClosure.Invoke picks one of three paths: token-field overrides with per-call-site
 * captures, compiled admission rungs when checked math is present, or plain lookups of precomputed
 * when, while and interlock conditions. Every path ends in the same list of terms: idle state,
 * when, hold, global gate, exec permit, fault, peer activity and zone terms. Along the way it
 * hands the shared usedNames, vars and rungs collections to AddPlcVariable, EmitGuardedAssign,
 * CompileAdmissionRungs and InterlockGateClosure. The remaining classes are curried string
 * formatters that forward to an inner function, plus three functions over eight-item call-site
 * tuples.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
  public static partial class TypedPlcIr
  {
    internal sealed partial class CallAdmissionClosure : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, string, bool, global::Melronor.Ir.ScalarExpression>
    {
      /// <summary>
      /// Returns the admission expression for one call from callerW through cbSite toward the
      /// target held in tid and targetCmd. callerW and reqSym are read only on the token-override
      /// path, and reuseComp is only passed on to CompileAdmissionRungs. whenExpr and holdExpr are
      /// set on every branch, and the shared tail at the end combines them with the fixed gating
      /// terms.
      /// </summary>
      public override global::Melronor.Ir.ScalarExpression Invoke(global::Melronor.Ir.IrWork callerW, global::Melronor.Ir.IrCallSpec cbSite, string reqSym, bool reuseComp)
      {
        global::Melronor.Ir.ScalarExpression notGoing;
        // A target whose FlowName is exactly "__api_boundary__" only has to be not going. Any
        // other target must be neither going nor finished, so a set finish snapshot blocks
        // admission until it clears.
        if (string.Equals(targetCmd.FlowName, "__api_boundary__"))
        {
          notGoing = TypedPlcIr.sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(wGoingSnap[tid], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"));
        }
        else
        {
          notGoing = TypedPlcIr.sAnd(TypedPlcIr.sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(wGoingSnap[tid], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), TypedPlcIr.sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(wFinishSnap[tid], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")));
        }
        // The same idle term starts the entry gate on the token path and is also the first term of
        // the final list.
        global::Melronor.Ir.ScalarExpression idleGate = notGoing;
        global::Melronor.Ir.ScalarExpression whenExpr;
        global::Melronor.Ir.ScalarExpression holdExpr;
        global::Microsoft.FSharp.Collections.FSharpMap<string, string> tokenMap;
        global::System.Tuple<string, string> admission;
        string symKey;
        string boundSym;
        // The token path is taken only when all three hold: tid is not a product command work,
        // static token fields exist, and HasGlobalTokenGate reports a gate. Because of
        // short-circuiting, HasGlobalTokenGate is never called when tid is in productCommandWorks
        // or hasStaticTokenFields is false. Product command works always use one of the two later
        // branches.
        if (!global::Microsoft.FSharp.Collections.MapModule.ContainsKey<string, string>(tid, productCommandWorks) && hasStaticTokenFields && TypedPlcIr.HasGlobalTokenGate(hasStaticTokenFields, compiledWhenMap, compiledWhileMap, compiledEffWorkIlkMap, compiledSkipMap, globalTokRefs, tid))
        {
          // Overrides are built for the caller's Id, so the remapping below is specific to the
          // calling Work and not to the target.
          tokenMap = TypedPlcIr.BuildTokenFieldOverrides(tokMeasByName, declaredProductFieldList, hasStaticTokenFields, wTokField, wTokMeas, callerW.Id);
          // With no overrides there is nothing to remap, so this case uses the same two choices as
          // the non-token branches. The command variants are not needed here because tid is known
          // not to be a product command work.
          if (tokenMap.IsEmpty)
          {
            if (tgtHasCheckedMath)
            {
              // The returned pair is used with Item1 as the when symbol and Item2 as the hold
              // symbol. Both become BOOL bound references below, so the rungs that drive these
              // symbols come from CompileAdmissionRungs and not from this method.
              admission = TypedPlcIr.CompileAdmissionRungs(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, globalGateSym, wGoingSnap, wFinishSnap, wWhenOk, wWhileOk, wIlkOk, wCmdWhenOk, wCmdWhileOk, wCmdIlkOk, wFaultHs03, productCommandWorks, compiledWhenMap, compiledWhileMap, compiledEffWorkIlkMap, hmiAutoExecPermit, hmiOrgExecPermit, originReachableHelperIds, workTokMapById, wIlkClauseSyms, cmdWorkTokMapById, tid, rTag, targetCmd, tSid, tgtHasCheckedMath, anyReqExpr, admCache, mathStepSeq, globalGateSymbolOpt, reuseComp);
              symKey = admission.Item2;
              boundSym = admission.Item1;
              whenExpr = global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(boundSym, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL");
              holdExpr = global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(symKey, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL");
            }
            else
            {
              // Without checked math the precomputed per-target conditions are used directly, and
              // hold is the while condition passed through AndInterlockOk.
              whenExpr = TypedPlcIr.GetWhenCondition(wWhenOk, tid);
              holdExpr = TypedPlcIr.AndInterlockOk(wIlkOk, TypedPlcIr.GetWhileCondition(wWhileOk, tid), tid);
            }
          }
          else
          {
            // Format "%s_%d_%s" takes a string, an int and a string, in that order.
            global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> format = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, int, string>>("%s_%d_%s"));
            // The key is the caller's workSid entry, the call index and rTag. For example, workSid
            // "W3", CallIndex 1 and rTag "A" give "W3_1_A". Capture variables below are named from
            // this key, as in "C_W3_1_A_TWHEN", so each call site asks for its own names. The same
            // key also goes to InterlockGateClosure.
            symKey = global::Microsoft.FSharp.Core.FSharpFunc<string, int>.InvokeFast<string, string>(new StringToIntFuncAdapter2(format), workSid[callerW.Id], cbSite.CallIndex, rTag);
            // This gate guards the guarded assignments below. It starts with idle state, this
            // call's request symbol, the global gate, the exec permit and the not-fault term. It
            // deliberately has no when or while term yet; those are added one at a time further
            // down.
            global::Melronor.Ir.ScalarExpression entryGate = TypedPlcIr.sAndAll(global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(idleGate, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(reqSym, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(globalGateSym, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(TypedPlcIr.BuildExecPermitCondition(hmiAutoExecPermit, hmiOrgExecPermit, originReachableHelperIds, targetCmd), global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(TypedPlcIr.sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(wFaultHs03[tid], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Empty))))));
            global::Melronor.Ir.ScalarExpression picked;
            global::Melronor.Ir.ScalarExpression remapped;
            // A compiled when expression is remapped only if it refers to a global token target or
            // contains arithmetic. Otherwise, or when tid has no compiled entry, the precomputed
            // wWhenOk condition is used.
            if (compiledWhenMap.TryGetValue(tid, out var whenRaw))
            {
              bool needsRemap;
              if (TypedPlcIr.ReferencesAnyTarget(globalTokRefs, whenRaw))
              {
                needsRemap = true;
              }
              else
              {
                needsRemap = TypedPlcIr.HasArithmetic(whenRaw);
              }
              if (needsRemap)
              {
                picked = whenRaw;
                // Token symbols are replaced with the caller's overrides, so the condition reads
                // the caller's token fields.
                remapped = TypedPlcIr.RemapSymbols(tokenMap, picked);
                // If arithmetic is still present after remapping, the expression is not placed
                // inline. It is evaluated by a guarded "B2" assignment into a new BOOL local whose
                // initial value is "TRUE", with the math error symbols passed along. The admission
                // then reads only that local.
                if (TypedPlcIr.HasArithmetic(remapped))
                {
                  boundSym = TypedPlcIr.AddPlcVariable(usedNames, vars, "C_" + symKey + "_TWHEN", "BOOL", "TRUE", "local", tid, targetCmd.SourceName + " · B2 호출대여 입장", "BRANCH_CAPTURE", null, tid);
                  TypedPlcIr.EmitGuardedAssign(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, globalGateSymbolOpt, "B2", boundSym, remapped, entryGate, FSharpOption<IrWork>.Some(targetCmd), targetCmd.SourceName + " B2 호출대여 입장 조건");
                  global::Melronor.Ir.ScalarExpression captured = global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(boundSym, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL");
                  picked = captured;
                }
                else
                {
                  // A remapped expression without arithmetic is used inline, with no new variable
                  // or rung.
                  picked = remapped;
                }
              }
              else
              {
                picked = TypedPlcIr.GetWhenCondition(wWhenOk, tid);
              }
            }
            else
            {
              picked = TypedPlcIr.GetWhenCondition(wWhenOk, tid);
            }
            global::Melronor.Ir.ScalarExpression whenCond = picked;
            // The when condition is added to the gate before the while capture is emitted. As a
            // result the while assignment and every interlock clause are guarded by when as well,
            // so moving this line below the while block would change what those rungs depend on.
            entryGate = TypedPlcIr.sAnd(entryGate, whenCond);
            // Mirrors the when handling with the compiled while expression, the wWhileOk fallback
            // and the "_TWH" suffix. Its capture is guarded by the gate that now includes when.
            if (compiledWhileMap.TryGetValue(tid, out var whileRaw))
            {
              bool needsRemap2;
              if (TypedPlcIr.ReferencesAnyTarget(globalTokRefs, whileRaw))
              {
                needsRemap2 = true;
              }
              else
              {
                needsRemap2 = TypedPlcIr.HasArithmetic(whileRaw);
              }
              if (needsRemap2)
              {
                picked = whileRaw;
                remapped = TypedPlcIr.RemapSymbols(tokenMap, picked);
                if (TypedPlcIr.HasArithmetic(remapped))
                {
                  boundSym = TypedPlcIr.AddPlcVariable(usedNames, vars, "C_" + symKey + "_TWH", "BOOL", "TRUE", "local", tid, targetCmd.SourceName + " · B2 호출대여 유지", "BRANCH_CAPTURE", null, tid);
                  TypedPlcIr.EmitGuardedAssign(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, globalGateSymbolOpt, "B2", boundSym, remapped, entryGate, FSharpOption<IrWork>.Some(targetCmd), targetCmd.SourceName + " B2 호출대여 유지 조건");
                  global::Melronor.Ir.ScalarExpression captured = global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(boundSym, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL");
                  picked = captured;
                }
                else
                {
                  picked = remapped;
                }
              }
              else
              {
                picked = TypedPlcIr.GetWhileCondition(wWhileOk, tid);
              }
            }
            else
            {
              picked = TypedPlcIr.GetWhileCondition(wWhileOk, tid);
            }
            global::Melronor.Ir.ScalarExpression whileCond = picked;
            // The gate now holds idle, request, global gate, permit, fault, when and while.
            // InterlockGateClosure receives it in this form.
            entryGate = TypedPlcIr.sAnd(entryGate, whileCond);
            global::Melronor.Ir.ScalarExpression ilkCond;
            // TailOrNull is non-null only for a non-empty F# list. An empty or missing interlock
            // list therefore falls back to AndInterlockOk over the while condition.
            if (compiledEffWorkIlkMap.TryGetValue(tid, out var ilkList) && ilkList.TailOrNull != null)
            {
              global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrInterlockSpec, global::Melronor.Ir.ScalarExpression>> interlocks = ilkList;
              // stmts is handed to the closure and is not read again in this method.
              List<global::Melronor.Ir.ScalarExpression> stmts = new List<global::Melronor.Ir.ScalarExpression>();
              // MapIndexed calls the closure with each position and its (interlock spec,
              // expression) pair. It yields one clause expression per interlock, in list order, so
              // a list of three interlocks gives three clauses.
              global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression> clauseExprs = global::Microsoft.FSharp.Collections.ListModule.MapIndexed<global::System.Tuple<global::Melronor.Ir.IrInterlockSpec, global::Melronor.Ir.ScalarExpression>, global::Melronor.Ir.ScalarExpression>(new InterlockGateClosure(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, globalTokRefs, wIlkClauseSyms, mathStepSeq, globalGateSymbolOpt, tid, targetCmd, tokenMap, symKey, entryGate, stmts), interlocks);
              // The while condition is placed first, then all interlock clauses, and the hold term
              // is these combined by sAndAll.
              ilkCond = TypedPlcIr.sAndAll(global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(whileCond, clauseExprs));
            }
            else
            {
              ilkCond = TypedPlcIr.AndInterlockOk(wIlkOk, whileCond, tid);
            }
            global::Melronor.Ir.ScalarExpression holdCond = ilkCond;
            whenExpr = whenCond;
            holdExpr = holdCond;
          }
        }
        else if (tgtHasCheckedMath)
        {
          // Reached when tid is a product command work, or when no token gate applies, and the
          // target has checked math. It uses the same compiled-rung call and the same Item1/Item2
          // mapping as the empty-override case above.
          admission = TypedPlcIr.CompileAdmissionRungs(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, globalGateSym, wGoingSnap, wFinishSnap, wWhenOk, wWhileOk, wIlkOk, wCmdWhenOk, wCmdWhileOk, wCmdIlkOk, wFaultHs03, productCommandWorks, compiledWhenMap, compiledWhileMap, compiledEffWorkIlkMap, hmiAutoExecPermit, hmiOrgExecPermit, originReachableHelperIds, workTokMapById, wIlkClauseSyms, cmdWorkTokMapById, tid, rTag, targetCmd, tSid, tgtHasCheckedMath, anyReqExpr, admCache, mathStepSeq, globalGateSymbolOpt, reuseComp);
          symKey = admission.Item2;
          boundSym = admission.Item1;
          whenExpr = global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(boundSym, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL");
          holdExpr = global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(symKey, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL");
        }
        else
        {
          global::Melronor.Ir.ScalarExpression cmdWhen;
          // Product command works use the variants that also take the command-side maps
          // (wCmdWhenOk, wCmdWhileOk, wCmdIlkOk). Every other target uses the plain per-work
          // lookups.
          if (global::Microsoft.FSharp.Collections.MapModule.ContainsKey<string, string>(tid, productCommandWorks))
          {
            cmdWhen = TypedPlcIr.GetWhenOrCommandCondition(wWhenOk, wCmdWhenOk, tid);
          }
          else
          {
            cmdWhen = TypedPlcIr.GetWhenCondition(wWhenOk, tid);
          }
          whenExpr = cmdWhen;
          global::Melronor.Ir.ScalarExpression cmdHold;
          if (global::Microsoft.FSharp.Collections.MapModule.ContainsKey<string, string>(tid, productCommandWorks))
          {
            cmdHold = TypedPlcIr.AndInterlockOrCommandOk(wIlkOk, wCmdIlkOk, TypedPlcIr.GetWhileOrCommandCondition(wWhileOk, wCmdWhileOk, tid), tid);
          }
          else
          {
            cmdHold = TypedPlcIr.AndInterlockOk(wIlkOk, TypedPlcIr.GetWhileCondition(wWhileOk, tid), tid);
          }
          holdExpr = cmdHold;
        }
        // The final list combines idle, when, hold, the global gate, the exec permit, not-fault,
        // and the negation of an OR over peer activity, then appends zoneFreeTerms. The OR always
        // contains BuildPeerGoingOrReservedExpr, followed by any entries in peerHeldOrGoingTerms.
        // With an empty peerHeldOrGoingTerms it is that single expression. With empty
        // zoneFreeTerms the list ends at the peer term.
        return TypedPlcIr.sAndAll(global::Microsoft.FSharp.Core.Operators.op_Append<global::Melronor.Ir.ScalarExpression>(global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(idleGate, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(whenExpr, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(holdExpr, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(globalGateSym, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(TypedPlcIr.BuildExecPermitCondition(hmiAutoExecPermit, hmiOrgExecPermit, originReachableHelperIds, targetCmd), global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(TypedPlcIr.sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(wFaultHs03[tid], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(TypedPlcIr.sNot(TypedPlcIr.sOrAll(global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(TypedPlcIr.BuildPeerGoingOrReservedExpr(wGoingSnap, callReserved, reservedThisScan, ignorePeersInCc, tid), peerHeldOrGoingTerms))), global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.ScalarExpression>.Empty))))))), zoneFreeTerms));
      }
    }

    /// <summary>
    /// Innermost stage of the PreBranchSymbolFormatter chain: it takes the int argument and returns
    /// the Inner function's string unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PrintfIndexFunction : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal PrintfIndexFunction(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(int arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried two-stage formatter over string, then int. Applying it to a string calls Inner once
    /// and wraps the resulting function in PrintfIndexFunction, and applying that to an int
    /// produces the text.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PreBranchSymbolFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal PreBranchSymbolFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> arg20 = this.Inner.Invoke(arg10);
        // The wrapper only forwards, so the text is exactly what Inner produces.
        return new PrintfIndexFunction(arg20);
      }
    }

    /// <summary>
    /// Second stage of PreArbitrationCaptionFormatter; it passes the string to Inner and returns
    /// its result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringSuffixFunction : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringSuffixFunction(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Takes two strings one at a time. The first is applied to Inner right away, and the partially
    /// applied result is returned inside StringSuffixFunction.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PreArbitrationCaptionFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal PreArbitrationCaptionFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> arg20 = this.Inner.Invoke(arg10);
        return new StringSuffixFunction(arg20);
      }
    }

    /// <summary>
    /// Second stage of PreArbitrationRungFormatter; it forwards its string to Inner.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPrefixFunction : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringPrefixFunction(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Same two-string pattern, with the second stage wrapped in StringPrefixFunction.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PreArbitrationRungFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal PreArbitrationRungFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> arg20 = this.Inner.Invoke(arg10);
        return new StringPrefixFunction(arg20);
      }
    }

    /// <summary>
    /// Second stage of ArbitrationFormatter; it forwards its string to Inner.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringWrapFunction : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringWrapFunction(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Same two-string pattern, with the second stage wrapped in StringWrapFunction.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ArbitrationFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ArbitrationFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> arg20 = this.Inner.Invoke(arg10);
        return new StringWrapFunction(arg20);
      }
    }

    /// <summary>
    /// Second stage of SnapshotFormatter; it forwards its string to Inner.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringTrailFunction : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringTrailFunction(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Same two-string pattern, with the second stage wrapped in StringTrailFunction.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SnapshotFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SnapshotFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> arg20 = this.Inner.Invoke(arg10);
        return new StringTrailFunction(arg20);
      }
    }

    /// <summary>
    /// Second stage of SelfHoldFormatter; it forwards its string to Inner.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringEchoFunction : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StringEchoFunction(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Same two-string pattern, with the second stage wrapped in StringEchoFunction.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SelfHoldFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SelfHoldFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> arg20 = this.Inner.Invoke(arg10);
        return new StringEchoFunction(arg20);
      }
    }

    /// <summary>
    /// Maps an eight-item call-site tuple to the negation of a BOOL reference named by its fifth
    /// item. In a System.Tuple with eight items, the eighth item sits in the nested
    /// Tuple&lt;string&gt;. The class holds no state, so one shared Instance serves every use.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NotFirstArgumentSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>, global::Melronor.Ir.ScalarExpression>
    {
      internal static readonly NotFirstArgumentSelector Instance = new NotFirstArgumentSelector();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal NotFirstArgumentSelector()
      {
      }

      public override global::Melronor.Ir.ScalarExpression Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>> tupledArg)
      {
        // Despite the class name, the symbol is taken from Item5.
        string realSym = tupledArg.Item5;
        return TypedPlcIr.sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(realSym, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"));
      }
    }

    /// <summary>
    /// Compares a call-site tuple's fifth item with the reqSym captured when the predicate was
    /// built. It returns true for sites whose symbol differs.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ReqSymbolMismatchPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>, bool>
    {
      public string reqSym;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ReqSymbolMismatchPredicate(string reqSym)
      {
        this.reqSym = reqSym;
      }

      public override bool Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>> tupledArg)
      {
        string siteReqSym = tupledArg.Item5;
        // string.Equals on two strings compares ordinally and treats two nulls as equal, so a site
        // symbol differing only in letter case counts as a mismatch.
        return !string.Equals(siteReqSym, reqSym);
      }
    }

    /// <summary>
    /// Maps a call-site tuple to the negation of the launched symbol recorded for that site's call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CallExecLaunchedNegation : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>, global::Melronor.Ir.ScalarExpression>
    {
      public global::System.Collections.Generic.Dictionary<string, string> callExecLaunchedSym;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CallExecLaunchedNegation(global::System.Collections.Generic.Dictionary<string, string> callExecLaunchedSym)
      {
        this.callExecLaunchedSym = callExecLaunchedSym;
      }

      public override global::Melronor.Ir.ScalarExpression Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>> tupledArg)
      {
        global::Melronor.Ir.IrCallSpec callSpec = tupledArg.Item2;
        // The symbol is looked up by the CallId of the tuple's second item. The Dictionary indexer
        // throws KeyNotFoundException if that call has no entry, so every call passed here must
        // already be in callExecLaunchedSym.
        return TypedPlcIr.sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(callExecLaunchedSym[callSpec.CallId], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"));
      }
    }
  }
}
