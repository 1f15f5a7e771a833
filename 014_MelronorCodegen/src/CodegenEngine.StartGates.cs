/*
 * Produces the text pieces that control when a work may start. These are boolean start and rearm
 * expressions built from per-work signal names, a token guard that chooses between an
 * initial-token condition and a carried-token condition, and assignment lines that pass token
 * fields from the current work to a target and to an observer work when that differs. It also
 * computes each work's call height with a memoized depth-first walk over resolved calls, and tests
 * a list for a work id. Each string is built by filling an F# printf format through a curried
 * formatter object, one argument per Invoke. The height routine changes a memo and a visiting set
 * that the caller owns and must pass unchanged between calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class CodegenEngine
{
  /// <summary>
  /// The format has seven %s slots, and every one receives sid, so all signal names refer to one
  /// work. For sid "P1" the text begins "(((W_P1_PHASE_SNAP = 0 AND W_P1_START_SIG)". The
  /// expression holds when the work is at phase 0 and started, or self-rearmed and not reset, and
  /// the mutex, when, while and global gates all hold.
  /// </summary>
  internal static string BuildStartGate(string sid) {
    FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>>>>(new PrintfFormat<FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>>>,Unit,string,string,Tuple<string,string,string,string,string,string,string>>("(((W_%s_PHASE_SNAP = 0 AND W_%s_START_SIG) OR (W_%s_SELF_REARM AND NOT W_%s_RESET_SIG)) AND W_%s_MUTEX_OK AND W_%s_WHEN_OK AND W_%s_WHILE_OK AND GLOBAL_GATE_SNAP)"));
    FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>>> formatter = new SeptenaryStringFuncOuter(format);
    // Each Invoke consumes one slot in order, and the seventh call returns the finished string.
    return
    formatter.Invoke
    (
      sid
    ).Invoke
    (
      sid
    ).Invoke
    (
      sid
    ).Invoke
    (
      sid
    ).Invoke
    (
      sid
    ).Invoke
    (
      sid
    ).Invoke
    (
      sid
    );
  }

  /// <summary>
  /// Returns 0 for a work with no resolved call targets and otherwise one more than its tallest
  /// target. A chain where A calls B and B calls C gives C=0, B=1 and A=2. Results are stored in
  /// heightMemo, and heightVisiting holds the works on the current walk so that a call cycle ends.
  /// </summary>
  internal static int ComputeWorkHeight(FSharpMap<string,IrWork> worksById, FSharpMap<string,FSharpList<Tuple<IrCallSpec,string,FSharpList<int>>>> resolvedCallsByWork, Dictionary<string,int> heightMemo, HashSet<string> heightVisiting, string wid) {
    // Target heights are taken through this calculator, which is built over the same maps, memo
    // and visiting set, so the whole walk shares one cache.
    FSharpFunc<string,int> heightOf = new WorkHeightCalculator(worksById, resolvedCallsByWork, heightMemo, heightVisiting);
    int memoized = 0;
    // A memo hit returns the stored height without looking at the work's calls again.
    if (heightMemo.TryGetValue(wid, out memoized))
    {
      return memoized;
    }
    else
    {
      // Add fails when wid is already on the current walk, meaning a call cycle led back to it;
      // that case goes to the else branch.
      if (heightVisiting.Add(wid))
      {
        FSharpList<string> targets;
        {
          // A work missing from resolvedCallsByWork yields None, which is null here, and is
          // treated as having no targets.
          FSharpOption<FSharpList<Tuple<IrCallSpec,string,FSharpList<int>>>> calls = MapModule.TryFind<string,FSharpList<Tuple<IrCallSpec,string,FSharpList<int>>>>(wid, resolvedCallsByWork);
          if (calls != null) {
            // The selector over worksById maps each resolved call to zero or more target ids, and
            // Distinct drops repeats so that a work called twice is measured once.
            targets
            =
            ListModule.Distinct<string>(ListModule.Collect<Tuple<IrCallSpec,string,FSharpList<int>>,string>(new CallTargetSelector(worksById), calls.Value));
          }
          else
          {
            targets
            =
            FSharpList<string>.Empty;
          }
        }
        int height;
        if (targets.IsEmpty)
        {
          height
          =
          0;
        }
        else
        {
          // Max is only reached with a non-empty list, because the empty case is handled above.
          height
          =
          1
          +
          ListModule.Max<int>(ListModule.Map<string,int>(heightOf, targets));
        }
        // Removing wid before storing its height keeps heightVisiting limited to the works that
        // are still being expanded.
        heightVisiting.Remove(wid);
        heightMemo[wid]
        =
        height;
        return
        height;
      }
      else
      {
        // Cycle cut: a work met again on its own walk counts as height 0 and gets no memo entry
        // here. So if A calls B and B calls A, a walk entered at A gives B height 1 and A height
        // 2.
        return
        0;
      }
    }
  }

  /// <summary>
  /// Fills the same seven-slot expression as the start gate, with sid in every slot, but through a
  /// different formatter object.
  /// </summary>
  internal static string BuildRearmGate(string sid) {
    FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>>>>(new PrintfFormat<FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>>>,Unit,string,string,Tuple<string,string,string,string,string,string,string>>("(((W_%s_PHASE_SNAP = 0 AND W_%s_START_SIG) OR (W_%s_SELF_REARM AND NOT W_%s_RESET_SIG)) AND W_%s_MUTEX_OK AND W_%s_WHEN_OK AND W_%s_WHILE_OK AND GLOBAL_GATE_SNAP)"));
    FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>>> formatter = new PhaseAdvanceFormatter(format);
    return
    formatter.Invoke
    (
      sid
    ).Invoke
    (
      sid
    ).Invoke
    (
      sid
    ).Invoke
    (
      sid
    ).Invoke
    (
      sid
    ).Invoke
    (
      sid
    ).Invoke
    (
      sid
    );
  }

  /// <summary>
  /// Compares each element with ordinal string equality and returns true at the first match; an
  /// empty list returns false.
  /// </summary>
  internal static bool ContainsWorkId<TState>(string targetWid, TState state, FSharpList<string> xs1) {
    FSharpList<string> remaining = xs1;
    // An F# list node has a non-null tail only when it is not the empty list, so the loop stops at
    // the end sentinel.
    while (remaining.TailOrNull != null) {
      if (string.Equals(targetWid, remaining.HeadOrDefault))
      {
        return
        true;
      }
      remaining
      =
      remaining.TailOrNull;
    }
    return
    false;
  }

  /// <summary>
  /// Compiles the target work's condition through compileFn, which takes the work, a resolver from
  /// field name to value text and an optional fallback resolver. With both a token plan and a
  /// product, the result switches between two compiled guards based on the target's token
  /// registers. In every other case, one guard reads the current work's tokens.
  /// </summary>
  internal static string BuildTokenGuard(ControlProjectIr ir, FSharpOption<StTokenPlan> tokenPlan, string csid, string tsid, IrWork tw, FSharpOption<string> productOpt, FSharpFunc<IrWork,FSharpFunc<FSharpFunc<string,string>,FSharpFunc<FSharpOption<FSharpFunc<string,string>>,string>>> compileFn) {
    if (tokenPlan != null) {
      if (productOpt != null) {
        string product = productOpt.Value;
        StTokenPlan plan = tokenPlan.Value;
        // Each field entry is mapped, with its kind and value, to a key and a pair of texts, and
        // the list becomes a map; Map.ofList keeps the last entry for a repeated key.
        FSharpMap<string,Tuple<string,string>> initialTokens
        =
        MapModule.OfList<string,Tuple<string,string>>(ListModule.Map<Tuple<string,ScalarKind,ScalarValue>,Tuple<string,Tuple<string,string>>>(new ScalarLiteralTokenMapper(ir, product, plan), plan.FieldEntries));
        FSharpFunc<string,string> initialValue = new InitValueLookup(initialTokens);
        FSharpFunc<string,string> initialFlag = new InitFlagLookup(initialTokens);
        // This guard reads the plan's initial values and is chosen while the target holds no
        // token.
        string initialGuard = FSharpFunc<IrWork,FSharpFunc<string,string>>.InvokeFast<FSharpOption<FSharpFunc<string,string>>,string>(compileFn, tw, initialValue, FSharpOption<FSharpFunc<string,string>>.Some(initialFlag));
        FSharpFunc<string,string> targetToken = new StringIdFunction(tsid);
        FSharpFunc<string,string> targetFallback = new TargetTokenFallback(tsid);
        // This guard reads the target's own token registers, keyed by tsid, and is chosen once a
        // token is present.
        string targetGuard = FSharpFunc<IrWork,FSharpFunc<string,string>>.InvokeFast<FSharpOption<FSharpFunc<string,string>>,string>(compileFn, tw, targetToken, FSharpOption<FSharpFunc<string,string>>.Some(targetFallback));
        // The slots are filled as tsid, tsid, initial guard, tsid, tsid and target guard. The two
        // halves exclude each other, since the first needs both ROOT and NEXT at or below 0 and
        // the second needs either one above 0.
        FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>>>(new PrintfFormat<FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>>,Unit,string,string,Tuple<string,string,string,string,string,string>>("(((W_%s_TOKEN_ROOT <= 0) AND (W_%s_TOKEN_NEXT <= 0) AND (%s)) OR (((W_%s_TOKEN_ROOT > 0) OR (W_%s_TOKEN_NEXT > 0)) AND (%s)))"));
        FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>> guardFormatter = new TokenGuardFormatter(format);
        return
        guardFormatter.Invoke
        (
          tsid
        ).Invoke
        (
          tsid
        ).Invoke
        (
          initialGuard
        ).Invoke
        (
          tsid
        ).Invoke
        (
          tsid
        ).Invoke
        (
          targetGuard
        );
      }
      else
      {
        // A plan without a product is handled like no plan at all below: the guard compiles
        // against the current work's tokens, keyed by csid.
        FSharpFunc<string,string> currentToken = new CurrentTokenResolver(csid);
        FSharpFunc<string,string> currentFallback = new CurrentTokenFallback(csid);
        string guard = FSharpFunc<IrWork,FSharpFunc<string,string>>.InvokeFast<FSharpOption<FSharpFunc<string,string>>,string>(compileFn, tw, currentToken, FSharpOption<FSharpFunc<string,string>>.Some(currentFallback));
        return
        guard;
      }
    }
    else
    {
      FSharpFunc<string,string> currentToken = new CurrentTokenResolver(csid);
      FSharpFunc<string,string> currentFallback = new CurrentTokenFallback(csid);
      string guard = FSharpFunc<IrWork,FSharpFunc<string,string>>.InvokeFast<FSharpOption<FSharpFunc<string,string>>,string>(compileFn, tw, currentToken, FSharpOption<FSharpFunc<string,string>>.Some(currentFallback));
      return
      guard;
    }
  }

  /// <summary>
  /// For each field entry of the plan, appends lines that copy the current work's token register
  /// into the target's and clear the target's write mask. It also copies the own and meas registers
  /// when the plan sets OwnMeasFlag. When the observer work differs from the target, the same lines
  /// are written again for the observer's registers.
  /// </summary>
  internal static void AppendTokenAssignments(StringBuilder sb, string targetWid, string csid, string obsWid, string tsid, string osid, StTokenPlan plan, Unit unitVar) {
    // rest is always the tail of entries. An empty field list has a null tail, so the loop body
    // never runs, and otherwise each entry is visited once.
    FSharpList<Tuple<string,ScalarKind,ScalarValue>> entries = plan.FieldEntries, rest = entries.TailOrNull;
    while (rest != null) {
      Tuple<string,ScalarKind,ScalarValue> entry = entries.HeadOrDefault;
      string field = entry.Item1;
      FSharpFunc<string,FSharpFunc<string,string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string,FSharpFunc<string,string>>>(new PrintfFormat<FSharpFunc<string,FSharpFunc<string,string>>,Unit,string,string,Tuple<string,string>>("    %s := %s;"));
      FSharpFunc<string,FSharpFunc<string,string>> tokenCopy = new CurryStep01(format);
      string targetToken = stWorkTokenRegister(tsid, field);
      string currentToken = stWorkTokenRegister(csid, field);
      // The target register fills the first slot and the current register the second, which gives
      // an indented line of the form "    target := current;".
      string line = FSharpFunc<string,string>.InvokeFast<string>(tokenCopy, targetToken, currentToken);
      sb.AppendLine(line);
      // Every token copy is followed by clearing the matching write mask of the receiving work.
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string,string>>(new PrintfFormat<FSharpFunc<string,string>,Unit,string,string,string>("    %s := FALSE;")).Invoke(stWorkWriteMaskRegister(tsid, field)));
      if (plan.OwnMeasFlag)
      {
        format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string,FSharpFunc<string,string>>>(new PrintfFormat<FSharpFunc<string,FSharpFunc<string,string>>,Unit,string,string,Tuple<string,string>>("    %s := %s;"));
        sb.AppendLine(FSharpFunc<string,string>.InvokeFast<string>(new CurryStep02(format), stWorkOwnRegister(tsid, field), stWorkOwnRegister(csid, field)));
        format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string,FSharpFunc<string,string>>>(new PrintfFormat<FSharpFunc<string,FSharpFunc<string,string>>,Unit,string,string,Tuple<string,string>>("    %s := %s;"));
        sb.AppendLine(FSharpFunc<string,string>.InvokeFast<string>(new CurryStep03(format), stWorkMeasRegister(tsid, field), stWorkMeasRegister(csid, field)));
      }
      // An observer that is the same as the target is skipped, so its registers are not written
      // twice.
      if (!string.Equals(obsWid, targetWid))
      {
        format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string,FSharpFunc<string,string>>>(new PrintfFormat<FSharpFunc<string,FSharpFunc<string,string>>,Unit,string,string,Tuple<string,string>>("    %s := %s;"));
        sb.AppendLine(FSharpFunc<string,string>.InvokeFast<string>(new CurryStep04(format), stWorkTokenRegister(osid, field), stWorkTokenRegister(csid, field)));
        sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string,string>>(new PrintfFormat<FSharpFunc<string,string>,Unit,string,string,string>("    %s := FALSE;")).Invoke(stWorkWriteMaskRegister(osid, field)));
        if (plan.OwnMeasFlag)
        {
          format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string,FSharpFunc<string,string>>>(new PrintfFormat<FSharpFunc<string,FSharpFunc<string,string>>,Unit,string,string,Tuple<string,string>>("    %s := %s;"));
          sb.AppendLine(FSharpFunc<string,string>.InvokeFast<string>(new CurryStep10(format), stWorkOwnRegister(osid, field), stWorkOwnRegister(csid, field)));
          format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string,FSharpFunc<string,string>>>(new PrintfFormat<FSharpFunc<string,FSharpFunc<string,string>>,Unit,string,string,Tuple<string,string>>("    %s := %s;"));
          sb.AppendLine(FSharpFunc<string,string>.InvokeFast<string>(new CurryStep14(format), stWorkMeasRegister(osid, field), stWorkMeasRegister(csid, field)));
        }
      }
      // Both cursors move forward together. When entries reaches the empty list, its null tail
      // ends the loop.
      entries
      =
      rest;
      rest
      =
      entries.TailOrNull;
    }
  }
}
