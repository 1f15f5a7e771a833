/*
 * Builds the vendor-side pieces for work-to-work calls and user function-block instances.
 * BuildCallHandshake resolves a call's target and observed work, picks a naming stem, and declares
 * six handshake globals through DeclareGlobalSymbol. It returns a deferred sequence produced by
 * CallGrantSequenceBuilder. Its parameters usedNames, globals, externalsUsed, the HMI index refs,
 * seenTargetCount, callStemBySite and incomingCallGrants are all mutated in place, so the order in
 * which calls are processed affects the generated names and suffixes. ParseAliasBoolTrees turns an
 * alias expression into distinct bool trees through a chain of parse attempts, and the two
 * remaining helpers classify action policies and call arbitration.
 */
using System;
using System.Collections.Generic;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Core.GuardExpressions;

namespace Melronor.Codegen
{
  public static partial class VendorUserFbIr
  {
    internal static IEnumerable<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>> BuildCallHandshake(
      VendorSymbolPolicy policy, 
      ControlProjectIr ir, 
      bool isXgiReadable, 
      HashSet<string> usedNames, 
      List<VendorGlobalSym> globals, 
      HashSet<string> externalsUsed, 
      Dictionary<string, string> workSid, 
      Dictionary<string, List<string>> incomingCallGrants, 
      Dictionary<Tuple<string, int>, string> callStemBySite, 
      IrWork w, 
      string csid, 
      Dictionary<string, int> targetOccurrenceCount, 
      Dictionary<string, int> seenTargetCount, 
      IrCallSpec cb, 
      FSharpOption<IrWork> targetCmdOpt, 
      FSharpRef<int> nextHmiBoolIdx, 
      FSharpRef<int> nextHmiWordIdx, 
      Unit unitVar)
    {
      // Precondition: targetCmdOpt must be Some. An F# None option is null, so reading Value on it
      // would throw.
      FSharpOption<IrWork> tryBc = targetCmdOpt;
      IrWork tc = tryBc.Value;
      string targetRb = tc.SourceName;
      FSharpOption<IrWork> tryCw = FSharpOption<IrWork>.None;
      // The observed work is picked in priority order: the work matching ObserveWorkIdOpt, then
      // the work matching ObserveExprOpt, then the target itself. If an id is given but no work
      // matches it, tryCw stays None and the expression path below is still tried.
      FSharpOption<string> tryB = cb.ObserveWorkIdOpt;
      if (tryB != null)
      {
        FSharpOption<string> tryBq = tryB;
        string obsId = tryBq.Value;
        tryCw = ListModule.TryFind<IrWork>(new MatchesObserveWorkId(obsId), ir.Works);
      }
      FSharpOption<IrWork> tryC = tryCw;
      IrWork oc;
      if (tryC != null)
      {
        FSharpOption<IrWork> cwOpt = tryC;
        oc = cwOpt.Value;
      }
      else
      {
        FSharpOption<string> tryBoe = cb.ObserveExprOpt;
        if (tryBoe != null)
        {
          FSharpOption<string> tryBq = tryBoe;
          string obsExpr = tryBq.Value;
          FSharpOption<IrWork> tryD = ListModule.TryFind<IrWork>(new MatchesObserveExpr(tc, obsExpr), ir.Works);
          oc = tryD == null
            ? tc
            : tryD.Value;
        }
        else
        {
          oc = tc;
        }
      }
      IrWork cw2 = oc;
      string targetSid;
      int tocv;
      int ts2;
      string csUniqueStem;
      FSharpFunc<string, FSharpFunc<int, string>> ks;
      string csStem;
      // Readable mode builds the stem from compactPairSlug of the caller csid and the target's
      // sid, capped at a 24-character budget. workSid must contain tc.Id, or the indexer throws
      // KeyNotFoundException.
      if (isXgiReadable)
      {
        targetSid = workSid[tc.Id];
        tocv = 0;
        int catchupIdx;
        // The expected occurrence count of the target defaults to 1 when it is absent, and with 1
        // no ordinal suffix is added.
        if (targetOccurrenceCount.TryGetValue(tc.Id, out tocv))
        {
          catchupIdx = tocv;
        }
        else
        {
          catchupIdx = 1;
        }
        int tcount = catchupIdx;
        ts2 = 0;
        // seenTargetCount is bumped on every call to this method, so suffix ordinals follow
        // processing order. For example, a target seen once before gets tord = 2.
        if (seenTargetCount.TryGetValue(tc.Id, out ts2))
        {
          tocv = ts2;
        }
        else
        {
          tocv = 0;
        }
        int tord = tocv + 1;
        seenTargetCount[tc.Id] = tord;
        string action;
        // For example, with tcount = 3 and tord = 2, cord is "_2" and the slug budget shrinks to
        // 22. The result is slug + "_2", and the whole stem still fits in 24 characters.
        if (tcount > 1)
        {
          string cord = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("_%d")).Invoke(tord);
          action = compactPairSlug(24 - cord.Length, csid, targetSid) + cord;
        }
        else
        {
          action = compactPairSlug(24, csid, targetSid);
        }
        csUniqueStem = action;
        // The stem is recorded per (caller work id, call index) site, and a repeated site
        // overwrites the earlier entry.
        callStemBySite[new Tuple<string, int>(w.Id, cb.CallIndex)] = csUniqueStem;
        csStem = "CALL_" + csUniqueStem;
      }
      else
      {
        // Non-readable mode formats "C_%s_%d" with csid and CallIndex, so csid "W3" with index 2
        // gives "C_W3_2". In this branch targetSid holds that stem rather than the target's sid,
        // and no "CALL_" prefix is added.
        ks = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("C_%s_%d"));
        targetSid = FSharpFunc<string, int>.InvokeFast<string>(new CallStemFormatter(ks), csid, cb.CallIndex);
        callStemBySite[new Tuple<string, int>(w.Id, cb.CallIndex)] = targetSid;
        csStem = targetSid;
      }
      string cs = csStem;
      VendorSymbolPolicy policy2 = policy;
      HashSet<string> usedNames2 = usedNames;
      List<VendorGlobalSym> globals2 = globals;
      HashSet<string> externalsUsed2 = externalsUsed;
      FSharpRef<int> nextHmiBoolIdx2 = nextHmiBoolIdx;
      FSharpRef<int> nextHmiWordIdx2 = nextHmiWordIdx;
      // The six handshake globals are declared in a fixed order: REQ, GRANT, ACTIVE, DONE, PHASE,
      // TGT_EXEC. Each declaration shares usedNames, globals, externalsUsed and the HMI index
      // refs, so earlier declarations can influence later ones. The strings returned by
      // DeclareGlobalSymbol, not the raw names, are the ones passed on to the grant sequence.
      string name = cs + "_REQ";
      string typ = "BOOL";
      string init = "FALSE";
      FSharpFunc<string, FSharpFunc<string, string>> fmt = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s->%s Call Req"));
      // The label passed to DeclareGlobalSymbol pairs the caller's SourceName with the target's
      // SourceName, giving for example "Press->Clamp Call Req".
      string noteReq = DeclareGlobalSymbol(policy2, usedNames2, globals2, externalsUsed2, nextHmiBoolIdx2, nextHmiWordIdx2, name, typ, init, null, FSharpFunc<string, string>.InvokeFast<string>(new CallRequestLabelFormatter(fmt), w.SourceName, targetRb), false, "RO", "CALL", false);
      VendorSymbolPolicy policy3 = policy;
      HashSet<string> usedNames3 = usedNames;
      List<VendorGlobalSym> globals3 = globals;
      HashSet<string> externalsUsed3 = externalsUsed;
      FSharpRef<int> nextHmiBoolIdx3 = nextHmiBoolIdx;
      FSharpRef<int> nextHmiWordIdx3 = nextHmiWordIdx;
      string name2 = cs + "_GRANT";
      string typ2 = "BOOL";
      string init2 = "FALSE";
      fmt = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s->%s Call Grant"));
      string noteGrant = DeclareGlobalSymbol(policy3, usedNames3, globals3, externalsUsed3, nextHmiBoolIdx3, nextHmiWordIdx3, name2, typ2, init2, null, FSharpFunc<string, string>.InvokeFast<string>(new CallGrantLabelFormatter(fmt), w.SourceName, targetRb), false, "RO", "CALL", false);
      VendorSymbolPolicy policy4 = policy;
      HashSet<string> usedNames4 = usedNames;
      List<VendorGlobalSym> globals4 = globals;
      HashSet<string> externalsUsed4 = externalsUsed;
      FSharpRef<int> nextHmiBoolIdx4 = nextHmiBoolIdx;
      FSharpRef<int> nextHmiWordIdx4 = nextHmiWordIdx;
      string name3 = cs + "_ACTIVE";
      string typ3 = "BOOL";
      string init3 = "FALSE";
      fmt = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s->%s Call Active"));
      string noteActive = DeclareGlobalSymbol(policy4, usedNames4, globals4, externalsUsed4, nextHmiBoolIdx4, nextHmiWordIdx4, name3, typ3, init3, null, FSharpFunc<string, string>.InvokeFast<string>(new CallActiveLabelFormatter(fmt), w.SourceName, targetRb), false, "RO", "CALL", false);
      VendorSymbolPolicy policy5 = policy;
      HashSet<string> usedNames5 = usedNames;
      List<VendorGlobalSym> globals5 = globals;
      HashSet<string> externalsUsed5 = externalsUsed;
      FSharpRef<int> nextHmiBoolIdx5 = nextHmiBoolIdx;
      FSharpRef<int> nextHmiWordIdx5 = nextHmiWordIdx;
      string name4 = cs + "_DONE";
      string typ4 = "BOOL";
      string init4 = "FALSE";
      fmt = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s->%s Call Done"));
      string noteDone = DeclareGlobalSymbol(policy5, usedNames5, globals5, externalsUsed5, nextHmiBoolIdx5, nextHmiWordIdx5, name4, typ4, init4, null, FSharpFunc<string, string>.InvokeFast<string>(new CallActiveLabelFormatter(fmt), w.SourceName, targetRb), false, "RO", "CALL", false);
      VendorSymbolPolicy policy6 = policy;
      HashSet<string> usedNames6 = usedNames;
      List<VendorGlobalSym> globals6 = globals;
      HashSet<string> externalsUsed6 = externalsUsed;
      FSharpRef<int> nextHmiBoolIdx6 = nextHmiBoolIdx;
      FSharpRef<int> nextHmiWordIdx6 = nextHmiWordIdx;
      string name5 = cs + "_PHASE";
      // PHASE and TGT_EXEC are DINT with initial value "0", while the other four globals are BOOL
      // initialised to "FALSE".
      string typ5 = "DINT";
      string init5 = "0";
      fmt = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s->%s Call HMI Phase"));
      // PHASE is the only declaration here passed true and the "HMI_STATE" category. The others
      // use false and "CALL".
      string notePhase = DeclareGlobalSymbol(policy6, usedNames6, globals6, externalsUsed6, nextHmiBoolIdx6, nextHmiWordIdx6, name5, typ5, init5, null, FSharpFunc<string, string>.InvokeFast<string>(new CallActiveLabelFormatter(fmt), w.SourceName, targetRb), true, "RO", "HMI_STATE", false);
      VendorSymbolPolicy policy7 = policy;
      HashSet<string> usedNames7 = usedNames;
      List<VendorGlobalSym> globals7 = globals;
      HashSet<string> externalsUsed7 = externalsUsed;
      FSharpRef<int> nextHmiBoolIdx7 = nextHmiBoolIdx;
      FSharpRef<int> nextHmiWordIdx7 = nextHmiWordIdx;
      string name6 = cs + "_TGT_EXEC";
      string typ6 = "DINT";
      string init6 = "0";
      fmt = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s->%s Target ExecId"));
      string noteTgtExec = DeclareGlobalSymbol(policy7, usedNames7, globals7, externalsUsed7, nextHmiBoolIdx7, nextHmiWordIdx7, name6, typ6, init6, null, FSharpFunc<string, string>.InvokeFast<string>(new CallActiveLabelFormatter(fmt), w.SourceName, targetRb), false, "RO", "CALL", false);
      IEnumerable<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>> prior;
      // Both branches yield an empty prior sequence. The only effect is that incomingCallGrants is
      // guaranteed an entry for the target before the builder runs.
      if (incomingCallGrants.ContainsKey(tc.Id))
      {
        prior = SeqModule.Empty<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>();
      }
      else
      {
        incomingCallGrants[tc.Id] = new List<string>();
        prior = SeqModule.Empty<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>();
      }
      // SeqModule.Delay defers CallGrantSequenceBuilder until the result is enumerated. The six
      // declarations above happen eagerly, but whatever the builder does happens only when the
      // caller iterates the result.
      return SeqModule.Append(prior, SeqModule.Delay<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>(new CallGrantSequenceBuilder(incomingCallGrants, w, cb, tc, cw2, noteReq, noteGrant, noteActive, noteDone, notePhase, noteTgtExec)));
    }

    /// <summary>
    /// Claims an instance symbol and registers the instance in fbInstances. It then records every
    /// bound external symbol and appends the user FB call statement to mainStmts.
    /// </summary>
    internal static void EmitUserFbInstance(
      VendorSymbolPolicy policy, 
      HashSet<string> usedNames, 
      HashSet<string> externalsUsed, 
      List<VendorFbInstance> fbInstances, 
      List<VendorNetStmt> mainStmts, 
      VendorUserFbSpec fbSpec, 
      string rawInstName, 
      string cmt, 
      FSharpList<Tuple<string, string>> inMap, 
      FSharpList<Tuple<string, FSharpOption<string>>> outMap)
    {
      // The second argument combines the raw instance name and the spec name with a "|" separator,
      // so claimVendorSymByPolicy receives the instance name together with its FB type.
      string instSym = claimVendorSymByPolicy(policy, usedNames, rawInstName, rawInstName + "|" + fbSpec.specName);
      fbInstances.Add(new VendorFbInstance(instSym, fbSpec.specName, cmt));
      FSharpList<Tuple<string, string>> tmp8 = inMap;
      FSharpList<Tuple<string, string>> tmp9 = tmp8.TailOrNull;
      // Each loop walks the cons cells until the empty node, whose TailOrNull is null, so every
      // element is visited and an empty map records nothing.
      while (tmp9 != null)
      {
        Tuple<string, string> o3 = tmp8.HeadOrDefault;
        RecordExternalSymbol(externalsUsed, o3.Item2);
        tmp8 = tmp9;
        tmp9 = tmp8.TailOrNull;
      }
      FSharpList<Tuple<string, FSharpOption<string>>> tmp10 = outMap;
      FSharpList<Tuple<string, FSharpOption<string>>> tmp11 = tmp10.TailOrNull;
      while (tmp11 != null)
      {
        Tuple<string, FSharpOption<string>> o4 = tmp10.HeadOrDefault;
        FSharpOption<string> tmp12 = o4.Item2;
        // Output bindings whose target is None are skipped, and only Some targets are recorded as
        // externals.
        if (tmp12 != null)
        {
          FSharpOption<string> push = tmp12;
          RecordExternalSymbol(externalsUsed, push.Value);
        }
        tmp10 = tmp11;
        tmp11 = tmp10.TailOrNull;
      }
      // The statement receives the original inMap and outMap lists unchanged.
      mainStmts.Add(VendorNetStmt.NewVUserFbCall(fbSpec.specName, instSym, cmt, inMap, outMap));
    }

    /// <summary>
    /// Tries three ways to read aliasExpr and returns the distinct bool trees from the first one
    /// that succeeds. The first attempt is a single-segment qualified reference whose token kind is
    /// "STR". The second is parsing with the flag implied by the language version, and the third is
    /// parsing with the opposite flag. If all three fail, the result is an empty list and the parse
    /// problem is discarded.
    /// </summary>
    internal static FSharpList<VendorBoolTree> ParseAliasBoolTrees(
      VendorSymbolPolicy policy,
      ControlProjectIr ir,
      bool isXgiReadable,
      HashSet<string> usedNames,
      List<VendorGlobalSym> globals,
      HashSet<string> externalsUsed,
      List<VendorNetStmt> mainStmts,
      Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName,
      Dictionary<string, string> tokMeasByName,
      HashSet<string> notApplicableOrUnmeasuredFields,
      Dictionary<string, string> tokValSymToMeasSym,
      Dictionary<string, string> wFinishSnap,
      Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym,
      FSharpList<SymRefEntry> allEntries,
      Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache,
      Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField,
      Dictionary<Tuple<string, string>, string> effTokByWorkField,
      FSharpRef<int> nextHmiBoolIdx,
      FSharpRef<int> nextHmiWordIdx,
      FSharpRef<int> scratchIdx,
      FSharpRef<bool> snap16Emitted,
      FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt,
      FSharpRef<bool> useCmdTokenView,
      string scope,
      string aliasExpr)
    {
      FSharpOption<Reference> _bq = tryParseQualifiedReference(aliasExpr);
      if (_bq != null)
      {
        FSharpOption<Reference> _br = _bq;
        Reference refQ = _br.Value;
        // Only a reference with exactly one segment takes this shortcut. Multi-segment references
        // fall through to the general parser.
        if (!(refQ.Segments.Length != 1))
        {
          Reference refQ2 = _br.Value;
          if (string.Equals(refQ2.Segments[0].Token.Kind, "STR", StringComparison.Ordinal))
          {
            Reference refQ3 = _br.Value;
            return ListModule.Distinct<VendorBoolTree>(
              CollectBoolTrees(
                policy,
                ir,
                isXgiReadable,
                usedNames,
                globals,
                externalsUsed,
                mainStmts,
                productFieldsByName,
                tokMeasByName,
                notApplicableOrUnmeasuredFields,
                tokValSymToMeasSym,
                wFinishSnap,
                obsValidTreeBySnapSym,
                allEntries,
                obsArrCache,
                cmdEffTokByWorkField,
                effTokByWorkField,
                nextHmiBoolIdx,
                nextHmiWordIdx,
                scratchIdx,
                snap16Emitted,
                currentTokenWorkIdOpt,
                useCmdTokenView,
                scope,
                Expr.NewRef(refQ3)));
          }
        }
      }
      // The flag is true only for an exact ordinal match of LanguageVersion with "ds2/v1". Any
      // other version, including a null one, yields false.
      bool v4Active = string.Equals(ir.LanguageVersion, "ds2/v1", StringComparison.Ordinal);
      FSharpResult<Parsed, Problem> tryEx = parse(v4Active, aliasExpr);
      if (!tryEx.IsError)
      {
        return ListModule.Distinct<VendorBoolTree>(
          CollectBoolTrees(
            policy,
            ir,
            isXgiReadable,
            usedNames,
            globals,
            externalsUsed,
            mainStmts,
            productFieldsByName,
            tokMeasByName,
            notApplicableOrUnmeasuredFields,
            tokValSymToMeasSym,
            wFinishSnap,
            obsValidTreeBySnapSym,
            allEntries,
            obsArrCache,
            cmdEffTokByWorkField,
            effTokByWorkField,
            nextHmiBoolIdx,
            nextHmiWordIdx,
            scratchIdx,
            snap16Emitted,
            currentTokenWorkIdOpt,
            useCmdTokenView,
            scope,
            tryEx.ResultValue.Expression));
      }
      // If the version-preferred parse fails, the same text is retried with the other flag, so
      // aliases written for either mode are still accepted.
      FSharpResult<Parsed, Problem> tryOther = parse(!v4Active, aliasExpr);
      if (!tryOther.IsError)
      {
        return ListModule.Distinct<VendorBoolTree>(
          CollectBoolTrees(
            policy,
            ir,
            isXgiReadable,
            usedNames,
            globals,
            externalsUsed,
            mainStmts,
            productFieldsByName,
            tokMeasByName,
            notApplicableOrUnmeasuredFields,
            tokValSymToMeasSym,
            wFinishSnap,
            obsValidTreeBySnapSym,
            allEntries,
            obsArrCache,
            cmdEffTokByWorkField,
            effTokByWorkField,
            nextHmiBoolIdx,
            nextHmiWordIdx,
            scratchIdx,
            snap16Emitted,
            currentTokenWorkIdOpt,
            useCmdTokenView,
            scope,
            tryOther.ResultValue.Expression));
      }
      return FSharpList<VendorBoolTree>.Empty;
    }

    /// <summary>
    /// Renders an action policy as a short tag. ActionPulse with 250 gives "PULSE:250".
    /// ActionNormal with Some 500 gives "TAIL:500". Any other policy case gives "LATCH". A pulse or
    /// tail duration of zero or less, or a normal policy with None, falls through to "NORMAL".
    /// </summary>
    internal static string DescribeActionPolicy(ActionPolicy pol)
    {
      ActionPolicy actionPolicy = pol;
      if (actionPolicy is ActionPolicy.ActionPulse)
      {
        int durationMs = ((ActionPolicy.ActionPulse)pol).durationMs;
        if (durationMs > 0)
        {
          return PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("PULSE:%d")).Invoke(durationMs);
        }
      }
      else if (actionPolicy is ActionPolicy.ActionNormal)
      {
        FSharpOption<int> tmp20 = ((ActionPolicy.ActionNormal)pol).durationMsOpt;
        if (tmp20 != null)
        {
          FSharpOption<int> s = tmp20;
          int tmp21 = s.Value;
          if (tmp21 > 0)
          {
            int durationMs = tmp21;
            return PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("TAIL:%d")).Invoke(durationMs);
          }
        }
      }
      else
      {
        return "LATCH";
      }
      return "NORMAL";
    }

    /// <summary>
    /// Returns true only when w has the default policy ActionNormal(None) and at least two distinct
    /// arbitration strings remain among the calls targeting w. Calls are first filtered by
    /// CanCallLiftToTargetFilter and then mapped by CallArbitrationStringSelector.
    /// </summary>
    internal static bool HasMultipleDistinctCallers(ControlProjectIr ir, FSharpMap<string, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>> callsByTargetAll, IrWork w)
    {
      ActionPolicy defPol = ActionPolicy.NewActionNormal(null);
      // Structural equality is used, so any duration or any other policy case returns false
      // immediately.
      if (!w.ActionPolicy.Equals(defPol, LanguagePrimitives.GenericEqualityComparer))
      {
        return false;
      }
      FSharpOption<FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>> tryE = MapModule.TryFind<string, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>(w.Id, callsByTargetAll);
      if (tryE != null)
      {
        FSharpOption<FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>> tmp25 = tryE;
        FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>> tmp26 = tmp25.Value;
        // A single entry, or no entry in the map, returns false without filtering. This check runs
        // on the unfiltered count, so the filtered list can still end up with only one distinct
        // string.
        if (tmp26.Length > 1)
        {
          FSharpList<string> tmp28 = ListModule.Distinct<string>(
            ListModule.Map<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>, string>(
              new CallArbitrationStringSelector(ir, w),
              ListModule.Filter<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>(new CanCallLiftToTargetFilter(ir, w), tmp25.Value)));
          // For example, three filtered calls mapping to "A", "A" and "B" give two distinct
          // strings and return true. If all three map to "A", the result is false.
          return tmp28.Length > 1;
        }
      }
      return false;
    }
  }
}
