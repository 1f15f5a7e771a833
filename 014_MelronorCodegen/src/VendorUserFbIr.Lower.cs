using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using CallRecord = System.Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, System.Tuple<string, string, string>>;

namespace Melronor.Codegen
{
  public static partial class VendorUserFbIr
  {
    /// <summary>
    /// Claims a vendor symbol under the policy: readable (Hangul-capable) names for
    /// LsXgiHumanReadable, ASCII names with a seed digest otherwise.
    /// </summary>
    internal static string claimVendorSymByPolicy(VendorSymbolPolicy policy, HashSet<string> usedNames, string preferred, string seed)
    {
      if (policy.Equals(VendorSymbolPolicy.LsXgiHumanReadable, LanguagePrimitives.GenericEqualityComparer))
      {
        return ClaimPolicySymbol(policy, usedNames, preferred, null);
      }
      return claimVendorSym(usedNames, preferred, seed);
    }

    /// <summary>
    /// Slugs raw text the way the policy names symbols.
    /// </summary>
    internal static string cleanSlugByPolicy(VendorSymbolPolicy policy, string raw)
    {
      if (policy.Equals(VendorSymbolPolicy.LsXgiHumanReadable, LanguagePrimitives.GenericEqualityComparer))
      {
        return cleanXgiReadableSlug(raw);
      }
      return cleanVendorSlug(raw);
    }

    /// <summary>
    /// Emits one coil driving target from tree, recording every symbol it reads or writes.
    /// </summary>
    internal static void EmitSubTree(HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, VendorBoolTree tree, string target)
    {
      RecordExternalSymbol(externalsUsed, target);
      CollectExternalSymbols(externalsUsed, tree);
      mainStmts.Add(VendorNetStmt.NewVBoolCoil(tree, target));
    }

    /// <summary>
    /// Delayed step of BuildCallHandshake: records the grant symbol against the called target and
    /// yields the call record (caller, spec, target, observed work, request, grant, active, and
    /// done/phase/target-exec in Rest).
    /// </summary>
    [Serializable]
    internal sealed class CallGrantSequenceBuilder : FSharpFunc<Unit, IEnumerable<CallRecord>>
    {
      public Dictionary<string, List<string>> incomingCallGrants;
      public IrWork Work;
      public IrCallSpec CallSpec;
      public IrWork targetCmd;
      public IrWork obsWork;
      public string reqSym;
      public string grantSym;
      public string actSym;
      public string doneSym;
      public string phaseSym;
      public string tgtExecSym;

      internal CallGrantSequenceBuilder(Dictionary<string, List<string>> incomingCallGrants, IrWork w, IrCallSpec cb, IrWork targetCmd, IrWork obsWork, string reqSym, string grantSym, string actSym, string doneSym, string phaseSym, string tgtExecSym)
      {
        this.incomingCallGrants = incomingCallGrants;
        this.Work = w;
        this.CallSpec = cb;
        this.targetCmd = targetCmd;
        this.obsWork = obsWork;
        this.reqSym = reqSym;
        this.grantSym = grantSym;
        this.actSym = actSym;
        this.doneSym = doneSym;
        this.phaseSym = phaseSym;
        this.tgtExecSym = tgtExecSym;
      }

      public override IEnumerable<CallRecord> Invoke(Unit unitVar)
      {
        incomingCallGrants[targetCmd.Id].Add(grantSym);
        return SeqModule.Singleton(new CallRecord(Work, CallSpec, targetCmd, obsWork, reqSym, grantSym, actSym, Tuple.Create(doneSym, phaseSym, tgtExecSym)));
      }
    }

    /// <summary>Lowers the project to the vendor user-FB program with ASCII symbol names.</summary>
    public static VendorUserFbProgram lower(FSharpOption<SdfDocument> sdfOpt, ControlProjectIr ir)
    {
      return LowerCore(VendorSymbolPolicy.AsciiUniversal, true, sdfOpt, ir);
    }

    /// <summary>Lowers the project with the given symbol policy.</summary>
    public static VendorUserFbProgram lowerWithPolicy(VendorSymbolPolicy policy, FSharpOption<SdfDocument> sdfOpt, ControlProjectIr ir)
    {
      return LowerCore(policy, true, sdfOpt, ir);
    }

    /// <summary>
    /// Lowers only to learn the global symbol table and its addresses: the vendor numeric profile
    /// is not enforced, so a project the profile refuses still has its addresses checked.
    /// </summary>
    public static VendorUserFbProgram lowerForAddressValidation(FSharpOption<SdfDocument> sdfOpt, ControlProjectIr ir)
    {
      return LowerCore(VendorSymbolPolicy.AsciiUniversal, false, sdfOpt, ir);
    }

    /// <summary>
    /// Shared state first (symbol table, counters, expression-compile caches), then globals (HMI
    /// and gate, per-work state, I/O channels, API handshakes, call handshakes), then the rungs by
    /// stage: B0 permits and the 16-work snapshot FB, B2 call requests and grants, B3 call done,
    /// B4 entry and edge starts and resets, B5 timed completion, B6 API and output drives, then the
    /// scan-end updates.
    /// </summary>
    internal static VendorUserFbProgram LowerCore(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, FSharpOption<SdfDocument> sdfOpt, ControlProjectIr ir)
    {
      bool isXgiReadable = policy.Equals(VendorSymbolPolicy.LsXgiHumanReadable, LanguagePrimitives.GenericEqualityComparer);
      SdfDocument sdf = sdfOpt != null ? sdfOpt.Value : synthesizeSdfFromIr(ir);
      IoBindingPlanV2 ioPlan = IoBindingBuilderV2.build(sdf, ir);
      var usedNames = new HashSet<string>(StringComparer.Ordinal);
      var globals = new List<VendorGlobalSym>();
      var externalsUsed = new HashSet<string>(StringComparer.Ordinal);
      var fbInstances = new List<VendorFbInstance>();
      var mainStmts = new List<VendorNetStmt>();
      var userFbs = new List<VendorUserFbSpec>();
      var nextHmiBoolIdx = new FSharpRef<int>(0);
      var nextHmiWordIdx = new FSharpRef<int>(0);
      var nextAutoInBoolIdx = new FSharpRef<int>(0);
      var nextAutoInWordIdx = new FSharpRef<int>(0);
      var nextAutoOutBoolIdx = new FSharpRef<int>(0);
      var nextAutoOutWordIdx = new FSharpRef<int>(0);
      var scratchIdx = new FSharpRef<int>(0);
      var snap16Emitted = new FSharpRef<bool>(false);
      var currentTokenWorkIdOpt = new FSharpRef<FSharpOption<string>>(null);
      var useCmdTokenView = new FSharpRef<bool>(false);
      var totalMathTrapCount = new FSharpRef<int>(0);
      var activeTrapBucketOpt = new FSharpRef<FSharpOption<List<string>>>(null);
      var productFieldsByName = new Dictionary<string, Tuple<ScalarKind, string>>();
      var tokMeasByName = new Dictionary<string, string>();
      var notApplicableOrUnmeasuredFields = new HashSet<string>();
      var tokValSymToMeasSym = new Dictionary<string, string>();
      var obsValidTreeBySnapSym = new Dictionary<string, VendorBoolTree>();
      FSharpList<SymRefEntry> allEntries = FSharpList<SymRefEntry>.Empty;
      var obsArrCache = new Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>>();
      var cmdEffTokByWorkField = new Dictionary<Tuple<string, string>, string>();
      var effTokByWorkField = new Dictionary<Tuple<string, string>, string>();
      var effMeasByWorkField = new Dictionary<Tuple<string, string>, string>();
      var b1ImmediateFaultTerms = new List<VendorBoolTree>();
      var edgeMemMap = new Dictionary<string, string>();
      var inputChannelSyms = new Dictionary<string, string>();
      var deferredScanEndUpdates = new List<FSharpFunc<Unit, Unit>>();
      var sampleValidByInSym = new Dictionary<string, string>();
      var sampleValidDeferredInit = new List<Tuple<string, string>>();
      var precompiledWorkInChecks = new Dictionary<string, Tuple<VendorBoolTree, VendorBoolTree, FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpList<string>>>();
      var precompiledCallInChecks = new Dictionary<string, Tuple<VendorBoolTree, VendorBoolTree, FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpList<string>>>();
      // A token read is measured when its measurement flag is set; tokens without one are always
      // measured.
      FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom = FSharpFunc<string, VendorBoolTree>.FromConverter(
        tok => tokMeasByName.TryGetValue(tok, out string meas) ? VendorBoolTree.NewVBAtom(true, meas) : VendorBoolTree.VBTrue);
      string G(string preferred, string dt, string init, string comment, bool isHmi, string access, string cat) =>
        DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, preferred, dt, init, null, comment, isHmi, access, cat, false);
      VendorBoolTree A(string sym) => VendorBoolTree.NewVBAtom(true, sym);
      VendorBoolTree N(string sym) => VendorBoolTree.NewVBAtom(false, sym);
      FSharpList<VendorBoolTree> L(params VendorBoolTree[] xs) => ListModule.OfArray(xs);
      void Coil(VendorBoolTree tree, string target) =>
        EmitBoolTreeToTarget(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, tree, target);
      FSharpList<Tuple<bool, string>> L1(string enable) => FSharpList<Tuple<bool, string>>.Cons(Tuple.Create(true, enable), FSharpList<Tuple<bool, string>>.Empty);
      void Move(string enable, string value, string target) => EmitGuardedMove(externalsUsed, mainStmts, L1(enable), "BOOL", value, target);

      // Panel commands, permits and the global gate.
      string hmiPbStop = G("HMI_PB_STOP", "BOOL", "FALSE", "HMI Stop", true, "RW", "HMI_CMD");
      string hmiPbEstop = G("HMI_PB_ESTOP", "BOOL", "FALSE", "HMI Emergency Stop", true, "RW", "HMI_CMD");
      string hmiPbHoming = G("HMI_PB_HOMING", "BOOL", "FALSE", "HMI Homing", true, "RW", "HMI_CMD");
      string hmiAutoExecPermit = G("HMI_AUTO_EXEC_PERMIT", "BOOL", "FALSE", "Auto Execution Permit", false, "RO", "INTERNAL");
      string hmiOrgExecPermit = G("HMI_ORG_EXEC_PERMIT", "BOOL", "FALSE", "Origin Execution Permit", false, "RO", "INTERNAL");
      string globalGateSym = G("GLOBAL_GATE_SNAP", "BOOL", "FALSE", "Global Execution Gate", true, "RO", "HMI_STATE");
      string hmiAnyFault = G("HMI_ANY_FAULT", "BOOL", "FALSE", "Any Fault", true, "RO", "HMI_STATE");

      // Per-work state.
      var usedWorkSids = new HashSet<string>(StringComparer.Ordinal);
      var srcCounts = new Dictionary<string, int>();
      var sysSrcCounts = new Dictionary<Tuple<string, string>, int>();
      foreach (IrWork w in ir.Works)
      {
        string srcC = cleanXgiReadableSlug(w.SourceName);
        var sysKey = Tuple.Create(cleanXgiReadableSlug(w.SystemName), srcC);
        srcCounts[srcC] = srcCounts.TryGetValue(srcC, out int n) ? n + 1 : 1;
        sysSrcCounts[sysKey] = sysSrcCounts.TryGetValue(sysKey, out int m) ? m + 1 : 1;
      }
      FSharpMap<string, IrWork> workById = MapModule.OfList(ListModule.Map(FSharpFunc<IrWork, Tuple<string, IrWork>>.FromConverter(w => Tuple.Create(w.Id, w)), ir.Works));
      FSharpSet<string> entrySet = new FSharpSet<string>(ir.EntryWorkIds);
      var workSid = new Dictionary<string, string>();
      var wGoing = new Dictionary<string, string>();
      var wFinish = new Dictionary<string, string>();
      var wGoingSnap = new Dictionary<string, string>();
      var wFinishSnap = new Dictionary<string, string>();
      var wCmd = new Dictionary<string, string>();
      var wStart = new Dictionary<string, string>();
      var wComplete = new Dictionary<string, string>();
      foreach (IrWork w in ir.Works)
      {
        string sid = isXgiReadable ? makeWorkSidForXgi(srcCounts, sysSrcCounts, usedWorkSids, w) : makeWorkSid(usedWorkSids, w);
        workSid[w.Id] = sid;
        string initGoing = w.InitialPhase.IsGoing ? "TRUE" : "FALSE";
        string initFinish = w.InitialFinished ? "TRUE" : "FALSE";
        string W(string suffix, string init, string label, bool isHmi, string cat) =>
          G(ComposeWorkSymbolName(isXgiReadable, sid, suffix), "BOOL", init, w.SourceName + " " + label, isHmi, "RO", cat);
        wGoing[w.Id] = W("GOING", initGoing, "Going", true, "WORK_STATE");
        wFinish[w.Id] = W("FINISH", initFinish, "Finish", true, "WORK_STATE");
        wGoingSnap[w.Id] = W("GOING_SNAP", initGoing, "Going Snapshot", false, "WORK_INTERNAL");
        wFinishSnap[w.Id] = W("FINISH_SNAP", initFinish, "Finish Snapshot", false, "WORK_INTERNAL");
        wStart[w.Id] = W("START", "FALSE", "Start", false, "WORK_INTERNAL");
        wComplete[w.Id] = W("COMPLETE", "FALSE", "Complete", false, "WORK_INTERNAL");
        if (entrySet.Contains(w.Id))
        {
          wCmd[w.Id] = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, ComposeWorkSymbolName(isXgiReadable, sid, "CMD"), "BOOL", "FALSE", null, w.SourceName + " Start Command", true, "RW", "HMI_CMD", false);
        }
      }

      // Physical I/O: an address given in the plan binds the symbol to that hardware address;
      // otherwise it takes the next template slot.
      var outputChannelSyms = new List<Tuple<IoChannelBindingV2, string>>();
      foreach (IoChannelBindingV2 ch in ioPlan.Channels)
      {
        bool isOut = ch.Direction.IsIoDirOutput;
        string dt = TypedPlcIr.plcTypeOfKind(ch.DataType);
        VendorAddressBinding binding = ch.PlcAddressOpt != null && !string.IsNullOrWhiteSpace(ch.PlcAddressOpt.Value)
          ? VendorAddressBinding.NewExplicitHardware(ch.PlcAddressOpt.Value, isOut, dt)
          : AllocateAutoIoBinding(nextAutoInBoolIdx, nextAutoInWordIdx, nextAutoOutBoolIdx, nextAutoOutWordIdx, isOut, dt);
        string chName = ResolveChannelName(ir, workSid, isOut ? "OUT" : "IN", ch, null);
        string sym = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, chName, dt, string.Equals(dt, "BOOL") ? "FALSE" : "0", FSharpOption<VendorAddressBinding>.Some(binding), ch.LogicalPath, false, "RO", isOut ? "PHYS_OUT" : "PHYS_IN", isOut);
        if (isOut)
        {
          outputChannelSyms.Add(Tuple.Create(ch, sym));
        }
        else
        {
          inputChannelSyms[ch.LogicalPath] = sym;
          if (ch.PlantChannel != null && !string.IsNullOrWhiteSpace(ch.PlantChannel.Value))
          {
            inputChannelSyms[ch.PlantChannel.Value] = sym;
          }
          if (ch.PlcAddressOpt != null && !string.IsNullOrWhiteSpace(ch.PlcAddressOpt.Value))
          {
            inputChannelSyms[ch.PlcAddressOpt.Value.ToUpperInvariant()] = sym;
          }
        }
      }

      // API handshakes, then the six handshake symbols of every call site.
      var apiCmdInByRound = new Dictionary<Tuple<string, string>, string>();
      var apiBusyOutByRound = new Dictionary<Tuple<string, string>, string>();
      var apiDoneOutByRound = new Dictionary<Tuple<string, string>, string>();
      CreateApiHandshakeSymbols(policy, ir, usedNames, globals, externalsUsed, apiCmdInByRound, apiBusyOutByRound, apiDoneOutByRound, nextHmiBoolIdx, nextHmiWordIdx, null);
      var targetOccurrenceCount = new Dictionary<string, int>();
      foreach (IrWork w in ir.Works)
      {
        foreach (IrCallSpec cb in w.CallBindings)
        {
          targetOccurrenceCount[cb.TargetWorkId] = targetOccurrenceCount.TryGetValue(cb.TargetWorkId, out int n) ? n + 1 : 1;
        }
      }
      var seenTargetCount = new Dictionary<string, int>();
      var incomingCallGrants = new Dictionary<string, List<string>>();
      var callStemBySite = new Dictionary<Tuple<string, int>, string>();
      var callRecords = new List<CallRecord>();
      foreach (IrWork w in ir.Works)
      {
        foreach (IrCallSpec cb in w.CallBindings)
        {
          FSharpOption<IrWork> targetOpt = MapModule.TryFind(cb.TargetWorkId, workById);
          if (targetOpt == null)
          {
            continue;
          }
          callRecords.AddRange(BuildCallHandshake(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, workSid, incomingCallGrants, callStemBySite, w, workSid[w.Id], targetOccurrenceCount, seenTargetCount, cb, targetOpt, nextHmiBoolIdx, nextHmiWordIdx, null));
        }
      }

      // The call sites by callee, and by call id as the first commit's call-output hold reads them
      // (caller, call, callee, grant, activity, site): a waiting caller's request holds nothing.
      FSharpMap<string, FSharpList<CallRecord>> callsByTargetAll = MapModule.Empty<string, FSharpList<CallRecord>>();
      var callRecordById = MapModule.Empty<string, Tuple<IrWork, IrCallSpec, IrWork, string, string, CallRecord>>();
      foreach (CallRecord r in callRecords)
      {
        FSharpOption<FSharpList<CallRecord>> prior = MapModule.TryFind(r.Item3.Id, callsByTargetAll);
        callsByTargetAll = callsByTargetAll.Add(r.Item3.Id, ListModule.Append(prior != null ? prior.Value : FSharpList<CallRecord>.Empty, FSharpList<CallRecord>.Cons(r, FSharpList<CallRecord>.Empty)));
        callRecordById = callRecordById.Add(r.Item2.CallId, Tuple.Create(r.Item1, r.Item2, r.Item3, r.Item6, r.Item7, r));
      }

      // The symbol table the expression readers resolve names in: a work reads as its finish
      // snapshot, and so does an observe that aliases a work; any other variable or observe of a
      // known kind is the input channel or hardware input at its address, else a panel symbol.
      var entries = new List<SymRefEntry>();
      foreach (IrWork w in ir.Works)
      {
        entries.Add(new SymRefEntry(w.QualifiedId, IrInputBindings.workScope(w), w.SourceName, "work", ScalarKind.BooleanKind, wFinishSnap[w.Id]));
      }
      foreach (IrScopedVariable v in ir.Variables)
      {
        if (v.Field.Kind != null)
        {
          entries.Add(new SymRefEntry(v.QualifiedName, v.SystemName, v.Declaration.Name, "variable", v.Field.Kind.Value, G("VAR_" + cleanSlugByPolicy(policy, v.QualifiedName), TypedPlcIr.plcTypeOfKind(v.Field.Kind.Value), TypedPlcIr.formatInitial(ioPlan.StringTable, v.Field.Kind.Value, v.Field.DefaultValue), "Variable " + v.QualifiedName, true, "RW", "HMI_CMD")));
        }
      }
      foreach (IrScopedObserve o in ir.Observes)
      {
        FSharpOption<IrWork> alias = ClosedInitialGuard.aliasTarget(ir, o);
        if (alias != null)
        {
          entries.Add(new SymRefEntry(o.QualifiedName, o.SystemName, o.Declaration.Name, "observe", ScalarKind.BooleanKind, wFinishSnap[alias.Value.Id]));
        }
        else if (o.Field.Kind != null)
        {
          string addr = HmiBinding.observeAddress(o.Declaration);
          string dt = TypedPlcIr.plcTypeOfKind(o.Field.Kind.Value);
          string init = TypedPlcIr.formatInitial(ioPlan.StringTable, o.Field.Kind.Value, null);
          entries.Add(new SymRefEntry(o.QualifiedName, o.SystemName, o.Declaration.Name, "observe", o.Field.Kind.Value, inputChannelSyms.TryGetValue(addr.ToUpperInvariant(), out string inSym) ? inSym
            : addr.Length > 0 ? DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, "OBS_" + cleanSlugByPolicy(policy, o.QualifiedName), dt, init, FSharpOption<VendorAddressBinding>.Some(VendorAddressBinding.NewExplicitHardware(addr, false, dt)), "Observe " + o.QualifiedName, false, "RO", "PHYS_IN", false)
            : G("OBS_" + cleanSlugByPolicy(policy, o.QualifiedName), dt, init, "Observe " + o.QualifiedName, true, "RW", "HMI_CMD")));
        }
      }
      allEntries = ListModule.OfSeq(entries);
      // Every declared product field is a symbol at its declared value with its measured flag, as
      // the ST's RegisterProductField declares it, before a guard or a token write reads it.
      foreach (IrProductSchema p in ir.Products)
      {
        foreach (IrScalarField f in p.Fields)
        {
          if (productFieldsByName.ContainsKey(f.Name)) continue;
          ScalarKind k = f.Kind != null ? f.Kind.Value : ScalarKind.IntegerKind;
          string tok = G("TOK_" + cleanSlugByPolicy(policy, f.Name), TypedPlcIr.plcTypeOfKind(k), TypedPlcIr.formatInitial(ioPlan.StringTable, k, f.DefaultValue), "Product Field " + f.Name, true, "RO", "PRODUCT");
          tokMeasByName[f.Name] = G(isXgiReadable ? "TKM_" + compactReadableSlug(24, cleanXgiReadableSlug(f.Name)) : "TKM_" + cleanSlugByPolicy(policy, f.Name), "BOOL", f.DefaultValue != null ? "TRUE" : "FALSE", "Product Field Measured " + f.Name, false, "RO", "PRODUCT");
          productFieldsByName[f.Name] = Tuple.Create(k, tok);
          if (f.DefaultValue == null && notApplicableOrUnmeasuredFields.Add(f.Name)) tokValSymToMeasSym[tok] = tokMeasByName[f.Name];
        }
      }

      // Start, hold and skip trees of every work.
      var whenTreeByWork = new Dictionary<string, VendorBoolTree>();
      var whileTreeByWork = new Dictionary<string, VendorBoolTree>();
      var ownWhileAndIlkTreeByWork = new Dictionary<string, VendorBoolTree>();
      var effIlkReasonsByWork = new Dictionary<string, FSharpList<string>>();
      var skipTreeByWork = new Dictionary<string, VendorBoolTree>();
      var workWhenTraps = new Dictionary<string, FSharpList<string>>();
      var workWhileClauseTraps = new Dictionary<string, FSharpList<Tuple<VendorBoolTree, FSharpList<string>>>>();
      var workSkipTraps = new Dictionary<string, FSharpList<string>>();
      FSharpSet<string> staticTokenFlowWorkIds = SetModule.Empty<string>();
      foreach (IrWork w in ir.Works)
      {
        new WorkTreeBuilder(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx,
          productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, staticTokenFlowWorkIds, wFinishSnap, obsValidTreeBySnapSym, allEntries, snap16Emitted,
          obsArrCache, currentTokenWorkIdOpt, useCmdTokenView, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, totalMathTrapCount, activeTrapBucketOpt, b1ImmediateFaultTerms,
          edgeMemMap, resolveTokenMeasAtom, whenTreeByWork, whileTreeByWork, ownWhileAndIlkTreeByWork, effIlkReasonsByWork, skipTreeByWork, workWhenTraps, workWhileClauseTraps, workSkipTraps,
          w, IrInputBindings.workScope(w)).Invoke(null);
      }

      // B0: permits, the gate, and the scan-start snapshot of every work through the 16-work
      // snapshot FB.
      mainStmts.Add(VendorNetStmt.NewVComment("[B0] Permits, Global Gate and Work Snapshots"));
      int b0SampleValidAt = mainStmts.Count;
      Coil(vbAndAll(L(N(hmiPbStop), N(hmiPbEstop))), hmiAutoExecPermit);
      Coil(vbAndAll(L(A(hmiPbHoming), N(hmiPbEstop))), hmiOrgExecPermit);
      Coil(N(hmiPbEstop), globalGateSym);
      IrWork[] works = ListModule.ToArray(ir.Works);
      if (works.Length > 0)
      {
        VendorUserFbSpec snap16 = buildFbSnap16();
        userFbs.Add(snap16);
        snap16Emitted.contents = true;
        for (int chunk = 0; chunk * 16 < works.Length; chunk++)
        {
          var inMap = new List<Tuple<string, string>>();
          var outMap = new List<Tuple<string, FSharpOption<string>>>();
          for (int k = 1; k <= 16; k++)
          {
            int idx = chunk * 16 + k - 1;
            string pin = k.ToString("00", System.Globalization.CultureInfo.InvariantCulture);
            IrWork w = idx < works.Length ? works[idx] : null;
            inMap.Add(Tuple.Create("GIN_" + pin, w != null ? wGoing[w.Id] : "FALSE"));
            inMap.Add(Tuple.Create("FIN_" + pin, w != null ? wFinish[w.Id] : "FALSE"));
            outMap.Add(Tuple.Create("GSNAP_" + pin, w != null ? FSharpOption<string>.Some(wGoingSnap[w.Id]) : null));
            outMap.Add(Tuple.Create("FSNAP_" + pin, w != null ? FSharpOption<string>.Some(wFinishSnap[w.Id]) : null));
          }
          EmitUserFbInstance(policy, usedNames, externalsUsed, fbInstances, mainStmts, snap16, "SNAP16_" + (chunk + 1).ToString(System.Globalization.CultureInfo.InvariantCulture), "B0 Work Snapshot", ListModule.OfSeq(inMap), ListModule.OfSeq(outMap));
        }
      }

      // A work may start only while none of its mutex or passive-resource peers goes or was
      // started earlier in this scan, and no zone it shares is full; a start is recorded against
      // its work for the rungs after it.
      var noSyms = new Dictionary<string, string>();
      var noTrees = new Dictionary<string, VendorBoolTree>();
      var noIds = new HashSet<string>();
      var startedThisScan = new Dictionary<string, List<string>>();
      VendorBoolTree PeersFree(string tid) => vbNot(vbOrAll(ListModule.Append(
        BuildPeerBoolTrees(ir, wGoingSnap, wFinishSnap, wGoingSnap, noSyms, noSyms, false, workById, noSyms, noTrees, noIds, noSyms, noIds, startedThisScan, noSyms, SetModule.Empty<string>(), SetModule.Empty<string>(), tid, FSharpFunc<string, bool>.FromConverter(p => true)),
        BuildZoneTrees(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, workSid, wGoingSnap, noSyms, false, noTrees, noIds, noSyms, noIds, startedThisScan, noSyms, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx,
          SetModule.Empty<string>(), SetModule.Empty<string>(), "Z_" + workSid[tid], tid, FSharpFunc<string, bool>.FromConverter(m => !string.Equals(m, tid))))));
      void Started(string tid, string sym)
      {
        if (!startedThisScan.ContainsKey(tid)) startedThisScan[tid] = new List<string>();
        startedThisScan[tid].Add(sym);
      }

      // B2: a going caller requests each call once its predecessor calls are done; the grant
      // starts a Ready callee (not going nor finished) whose peers are free, one caller a scan.
      mainStmts.Add(VendorNetStmt.NewVComment("[B2] Call Requests and Grants"));
      foreach (CallRecord r in callRecords)
      {
        IrWork caller = r.Item1;
        IrCallSpec cb = r.Item2;
        IrWork callee = r.Item3;
        var terms = new List<VendorBoolTree> { A(wGoingSnap[caller.Id]), N(r.Rest.Item1), N(r.Item7) };
        foreach (CallRecord p in callRecords)
        {
          if (string.Equals(p.Item1.Id, caller.Id) && ListModule.Contains(p.Item2.CallId, cb.PredecessorCallIds))
          {
            terms.Add(A(p.Rest.Item1));
          }
        }
        Coil(vbAndAll(ListModule.OfSeq(terms)), r.Item5);
        var earlier = startedThisScan.TryGetValue(callee.Id, out List<string> grants) ? ListModule.OfSeq(grants.ConvertAll(g => N(g))) : FSharpList<VendorBoolTree>.Empty;
        Coil(vbAndAll(ListModule.Append(earlier, L(A(r.Item5), N(wGoingSnap[callee.Id]), N(wFinishSnap[callee.Id]), A(globalGateSym), A(hmiAutoExecPermit), whenTreeByWork[callee.Id], BuildWhileDispatchTree(new Dictionary<string, string>(), false, whileTreeByWork, new Dictionary<string, VendorBoolTree>(), null, callee), PeersFree(callee.Id)))), r.Item6);
        Started(callee.Id, r.Item6);
        Move(r.Item6, "TRUE", wGoing[callee.Id]);
        Move(r.Item6, "FALSE", wFinish[callee.Id]);
        Move(r.Item6, "TRUE", r.Item7);
      }

      // B3: a call is done when its observed work has finished after a grant of an earlier scan;
      // it stays done while its caller goes.
      mainStmts.Add(VendorNetStmt.NewVComment("[B3] Call Completion"));
      foreach (CallRecord r in callRecords)
      {
        var terms = new List<VendorBoolTree> { A(r.Item7), N(r.Item6) };
        terms.AddRange(BuildFinishTerms(wFinishSnap, false, null, r.Item4));
        Coil(OrTrees(vbAnd(A(r.Rest.Item1), A(wGoingSnap[r.Item1.Id])), vbAndAll(ListModule.OfSeq(terms))), r.Rest.Item1);
        Move(r.Rest.Item1, "FALSE", r.Item7);
      }

      // B4: entry works start on their command, an api's command work on its inbound command. An
      // edge fires once all its sources have finished an execution it has not consumed and the edge
      // group may start its targets (their guards, not started this scan, mutex peers clear),
      // starting them and consuming the sources' executions; a new execution of a source re-arms
      // the edge.
      mainStmts.Add(VendorNetStmt.NewVComment("[B4] Entry and Edge Starts"));
      TypedPlcIr.OriginPostureSummary originSummary = TypedPlcIr.computeOriginPosture(ir);
      var mutexPeersByWork = new Dictionary<string, FSharpList<string>>();
      var explicitPeersByWork = new Dictionary<string, FSharpSet<string>>();
      foreach (IrWork w in ir.Works)
      {
        Tuple<FSharpSet<string>, FSharpList<string>> peers = GetMutexAndPeerNames(ir, w.Id);
        explicitPeersByWork[w.Id] = peers.Item1;
        mutexPeersByWork[w.Id] = peers.Item2;
      }
      var hmiOrgExecPermitOpt = new FSharpRef<FSharpOption<string>>(FSharpOption<string>.Some(hmiOrgExecPermit));
      FSharpSet<string> originReachableHelperIds = TypedPlcIr.computeOriginReachableWorkIds(ir);
      var wEdgeFires = new Dictionary<string, List<VendorBoolTree>>();
      foreach (IrEdgeGroup ed in ir.Edges)
      {
        FSharpList<IrWork> targets = ListModule.Choose(new NonExitRoleWork(workById), ed.Targets);
        if (ed.IsExplicitReset || ed.Sources.IsEmpty || targets.IsEmpty || !ListModule.ForAll(FSharpFunc<EndpointItem, bool>.FromConverter(s => wFinishSnap.ContainsKey(s.Ref)), ed.Sources))
        {
          continue;
        }
        string idx = ed.EdgeIndex.ToString(System.Globalization.CultureInfo.InvariantCulture);
        string fire = G("E_" + idx + "_FIRE", "BOOL", "FALSE", "Edge #" + idx + " Fire", false, "RO", "INTERNAL");
        var terms = new List<VendorBoolTree>();
        var consumed = new List<string>();
        foreach (EndpointItem src in ed.Sources)
        {
          string c = G("E_" + idx + "_CONSUMED_" + consumed.Count.ToString(System.Globalization.CultureInfo.InvariantCulture), "BOOL", "FALSE", "Edge #" + idx + " Source Execution Consumed", false, "RO", "INTERNAL");
          Move(wGoingSnap[src.Ref], "FALSE", c);
          consumed.Add(c);
          terms.Add(A(wFinishSnap[src.Ref]));
          terms.Add(N(c));
        }
        terms.Add(BuildEdgeGroupTerm(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, originSummary, originSummary.HasOriginFlow2, SetModule.Empty<string>(),
          globalGateSym, hmiPbHoming, hmiAutoExecPermit, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wGoingSnap, wFinishSnap, wGoingSnap, noSyms, noSyms, noSyms,
          allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, workById, noSyms, originReachableHelperIds, mutexPeersByWork, explicitPeersByWork,
          new Dictionary<int, Tuple<string, int, FSharpList<string>>>(), whenTreeByWork, whileTreeByWork, wGoing, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView,
          totalMathTrapCount, activeTrapBucketOpt, hmiOrgExecPermitOpt, new FSharpRef<FSharpOption<string>>(null), null, ed));
        foreach (IrWork t in targets)
        {
          terms.Add(PeersFree(t.Id));
        }
        Coil(vbAndAll(ListModule.OfSeq(terms)), fire);
        foreach (string c in consumed)
        {
          Move(fire, "TRUE", c);
        }
        foreach (IrWork t in targets)
        {
          if (!wEdgeFires.ContainsKey(t.Id)) wEdgeFires[t.Id] = new List<VendorBoolTree>();
          wEdgeFires[t.Id].Add(A(fire));
          Started(t.Id, fire);
        }
      }
      foreach (IrWork w in ir.Works)
      {
        var starts = wEdgeFires.TryGetValue(w.Id, out List<VendorBoolTree> fires) ? fires : new List<VendorBoolTree>();
        foreach (string cmd in TypedPlcIr.StartCommands(ir, wCmd, apiCmdInByRound, w))
        {
          starts.Insert(0, vbAndAll(L(A(cmd), N(wGoingSnap[w.Id]), A(globalGateSym), A(hmiAutoExecPermit), whenTreeByWork[w.Id], whileTreeByWork[w.Id], PeersFree(w.Id))));
        }
        if (starts.Count == 0)
        {
          continue;
        }
        Coil(vbOrAll(ListModule.OfSeq(starts)), wStart[w.Id]);
        Started(w.Id, wStart[w.Id]);
        Move(wStart[w.Id], "TRUE", wGoing[w.Id]);
        Move(wStart[w.Id], "FALSE", wFinish[w.Id]);
      }
      // A reset edge puts its finished targets back to Ready while its sources go (any one source
      // for a ds2/v2 token reset, else all of them).
      foreach (IrEdgeGroup ed in ir.Edges)
      {
        FSharpOption<VendorBoolTree> reset = ed.IsReset || ed.IsExplicitReset ? new EdgeGroupGuardBuilder(ir, wGoing).Invoke(ed) : null;
        if (reset == null)
        {
          continue;
        }
        string idx = ed.EdgeIndex.ToString(System.Globalization.CultureInfo.InvariantCulture);
        string resetSym = G("E_" + idx + "_RESET", "BOOL", "FALSE", "Edge #" + idx + " Reset", false, "RO", "INTERNAL");
        Coil(reset.Value, resetSym);
        foreach (IrWork t in ListModule.Choose(new NonExitRoleWork(workById), ed.Targets))
        {
          Move(resetSym, "FALSE", wFinish[t.Id]);
        }
      }
      // A work started this scan, by a start or a call grant, puts its finished mutex peers back to
      // Ready, so A <|> B re-arm each other.
      foreach (IrWork w in ir.Works)
      {
        if (!startedThisScan.TryGetValue(w.Id, out List<string> startSyms))
        {
          continue;
        }
        foreach (string peer in explicitPeersByWork[w.Id])
        {
          foreach (string startSym in startSyms)
          {
            Move(startSym, "FALSE", wFinish[peer]);
          }
        }
      }

      // B5: a going work completes when its duration has run out (the elapsed time adds the scan
      // period every scan it goes), all of its calls are done and its hold holds, or when its skip
      // condition holds.
      mainStmts.Add(VendorNetStmt.NewVComment("[B5] Work Completion"));
      foreach (IrWork w in ir.Works)
      {
        var terms = new List<VendorBoolTree> { A(wGoingSnap[w.Id]), whileTreeByWork[w.Id] };
        int durationMs = ClosedInitialGuard.effectiveClosedDurationMs(w);
        string elapsed = durationMs > 0 ? G(ComposeWorkSymbolName(isXgiReadable, workSid[w.Id], "ELAPSED_MS"), "DINT", "0", w.SourceName + " Elapsed (ms)", false, "RO", "WORK_INTERNAL") : null;
        if (elapsed != null)
        {
          string timeUp = G(ComposeWorkSymbolName(isXgiReadable, workSid[w.Id], "TIME_UP"), "BOOL", "FALSE", w.SourceName + " Duration Elapsed", false, "RO", "WORK_INTERNAL");
          EmitGuardedOp2(externalsUsed, mainStmts, L1(wGoingSnap[w.Id]), VendorSysOp2.VAdd, "DINT", elapsed, ir.ScanPeriodMs.ToString(System.Globalization.CultureInfo.InvariantCulture), "DINT", elapsed);
          EmitGuardedOp2(externalsUsed, mainStmts, FSharpList<Tuple<bool, string>>.Empty, VendorSysOp2.GreaterOrEqual, "DINT", elapsed, durationMs.ToString(System.Globalization.CultureInfo.InvariantCulture), "BOOL", timeUp);
          terms.Add(A(timeUp));
        }
        foreach (CallRecord r in callRecords)
        {
          if (string.Equals(r.Item1.Id, w.Id))
          {
            terms.Add(A(r.Rest.Item1));
          }
        }
        // A called work completes once the call that runs it reads its sensor: the call's own
        // inputs, else the work's (the first commit's BuildCallFaultTree).
        var sensed = new List<VendorBoolTree>();
        bool anySensor = false;
        foreach (CallRecord r in callRecords)
        {
          if (!string.Equals(r.Item3.Id, w.Id))
          {
            continue;
          }
          FSharpOption<VendorBoolTree> sensor = BuildCallFaultTree(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, workSid, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym,
            wFinishSnap, inputChannelSyms, sampleValidByInSym, new Dictionary<string, string>(), sampleValidDeferredInit, new Dictionary<string, string>(), new Dictionary<string, string>(), deferredScanEndUpdates, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField,
            b1ImmediateFaultTerms, edgeMemMap, callStemBySite, callsByTargetAll, precompiledWorkInChecks, precompiledCallInChecks, nextHmiBoolIdx, nextHmiWordIdx, nextAutoInBoolIdx, nextAutoInWordIdx, nextAutoOutBoolIdx, nextAutoOutWordIdx, scratchIdx, snap16Emitted,
            currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, r.Item1, r.Item2, r.Item3, r.Item4);
          anySensor |= sensor != null;
          sensed.Add(sensor != null ? vbAnd(A(r.Item7), sensor.Value) : A(r.Item7));
        }
        if (anySensor)
        {
          terms.Add(vbOrAll(ListModule.OfSeq(sensed)));
        }
        // A work no call runs completes once its own inputs read (the first commit's
        // BuildContactCondition).
        FSharpOption<VendorBoolTree> own = sensed.Count == 0 ? BuildContactCondition(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, workSid, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym,
          wFinishSnap, inputChannelSyms, sampleValidByInSym, new Dictionary<string, string>(), sampleValidDeferredInit, new Dictionary<string, string>(), new Dictionary<string, string>(), deferredScanEndUpdates, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField,
          b1ImmediateFaultTerms, edgeMemMap, precompiledWorkInChecks, nextHmiBoolIdx, nextHmiWordIdx, nextAutoInBoolIdx, nextAutoInWordIdx, nextAutoOutBoolIdx, nextAutoOutWordIdx, scratchIdx, snap16Emitted,
          currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, w) : null;
        if (own != null)
        {
          terms.Add(own.Value);
        }
        Coil(OrTrees(vbAndAll(ListModule.OfSeq(terms)), vbAndAll(L(A(wGoingSnap[w.Id]), skipTreeByWork[w.Id]))), wComplete[w.Id]);
        Move(wComplete[w.Id], "TRUE", wFinish[w.Id]);
        Move(wComplete[w.Id], "FALSE", wGoing[w.Id]);
        // Its token writes take effect as it completes, compiled in its scope and its token view
        // by the first commit's EmitContextCapture (each reads the ones before it); each marks its
        // field measured.
        var writes = RunWithPlainTokenView(currentTokenWorkIdOpt, useCmdTokenView, FSharpOption<string>.Some(w.Id), new EmitContextCapture(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym,
          wFinishSnap, obsValidTreeBySnapSym, allEntries, snap16Emitted, obsArrCache, currentTokenWorkIdOpt, useCmdTokenView, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, totalMathTrapCount, activeTrapBucketOpt, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, w, IrInputBindings.workScope(w)));
        foreach (var c in writes)
        {
          if (c is FSharpChoice<Tuple<string, string, VendorBoolTree, FSharpList<string>>, Tuple<string, string, string, string, FSharpList<string>>>.Choice1Of2 b)
          {
            Move(wComplete[w.Id], ResolveBoolTreeToSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "TOK_VAL", "Token Write " + b.Item.Item1, b.Item.Item3), b.Item.Item2);
            Move(wComplete[w.Id], "TRUE", tokMeasByName[b.Item.Item1]);
          }
          else if (c is FSharpChoice<Tuple<string, string, VendorBoolTree, FSharpList<string>>, Tuple<string, string, string, string, FSharpList<string>>>.Choice2Of2 v)
          {
            EmitGuardedMove(externalsUsed, mainStmts, L1(wComplete[w.Id]), v.Item.Item4, v.Item.Item3, v.Item.Item2);
            Move(wComplete[w.Id], "TRUE", tokMeasByName[v.Item.Item1]);
          }
        }
        if (elapsed != null)
        {
          EmitGuardedMove(externalsUsed, mainStmts, L1(wComplete[w.Id]), "DINT", "0", elapsed);
        }
      }

      // The sensors read above take their sample-valid snapshots at the start of B0.
      var b0SampleValidStmts = new List<VendorNetStmt>();
      EmitSampleValidInits(externalsUsed, sampleValidDeferredInit, b0SampleValidStmts, null);
      mainStmts.InsertRange(b0SampleValidAt, b0SampleValidStmts);

      // B6: API responses, physical outputs driven while a writer work is going, faults, and the
      // deferred scan-end updates.
      mainStmts.Add(VendorNetStmt.NewVComment("[B6] Outputs and Responses"));
      EmitApiRoundHolds(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, wGoing, wFinish, apiBusyOutByRound, apiDoneOutByRound, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, null);
      // A call's output is driven while its caller goes and the call holds its callee, each writer
      // by its compiled value: a FALSE writer drives nothing (the first commit's
      // OptionalWriterTreeFunc over its ChannelWriterThunk).
      var callOwnerHoldSyms = new Dictionary<string, string>();
      var compiledWriterVals = new Dictionary<Tuple<string, string, string, string>, Tuple<string, FSharpList<string>>>();
      foreach (Tuple<IoChannelBindingV2, string> o in outputChannelSyms)
      {
        if (!string.Equals(TypedPlcIr.plcTypeOfKind(o.Item1.DataType), "BOOL"))
        {
          continue;
        }
        var writerTree = new OptionalWriterTreeFunc(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, hmiPbEstop, wGoing, wStart, wGoing,
          callStemBySite, callsByTargetAll, callRecordById, new Dictionary<string, string>(), compiledWriterVals, callOwnerHoldSyms, o.Item2);
        var writers = new List<VendorBoolTree>();
        foreach (IoChannelWriterSpecV2 wr in o.Item1.Writers)
        {
          if (wGoing.ContainsKey(wr.WriterWorkId))
          {
            compiledWriterVals[Tuple.Create(o.Item2, wr.WriterWorkId, Operators.DefaultArg(wr.CallIdOpt, ""), wr.ValueExprText)] = new ChannelWriterThunk(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts,
              nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, snap16Emitted, obsArrCache, currentTokenWorkIdOpt, useCmdTokenView,
              cmdEffTokByWorkField, effTokByWorkField, totalMathTrapCount, activeTrapBucketOpt, b1ImmediateFaultTerms, edgeMemMap, o.Item1, wr, new FSharpRef<string>(IrInputBindings.workScope(workById[wr.WriterWorkId]))).Invoke(null);
            FSharpOption<VendorBoolTree> writer = writerTree.Invoke(Tuple.Create(wr, false));
            if (writer != null)
            {
              writers.Add(writer.Value);
            }
          }
        }
        if (writers.Count > 0)
        {
          Coil(vbAndAll(L(vbOrAll(ListModule.OfSeq(writers)), N(hmiPbEstop))), o.Item2);
        }
      }
      Coil(vbOrAll(ListModule.OfSeq(b1ImmediateFaultTerms)), hmiAnyFault);
      foreach (FSharpFunc<Unit, Unit> update in deferredScanEndUpdates)
      {
        update.Invoke(null);
      }

      // Rung counts: the main body as emitted (FB calls count one rung each) against the same
      // body with every FB call inlined.
      FSharpList<VendorNetStmt> main = ListModule.OfSeq(mainStmts);
      FSharpList<VendorUserFbSpec> fbs = ListModule.OfSeq(userFbs);
      int minimized = countLogicRungs(main);
      int bodyRungs = 0;
      foreach (VendorUserFbSpec spec in userFbs)
      {
        bodyRungs += spec.LogicRungCount;
      }
      int flat = minimized;
      foreach (VendorNetStmt s in mainStmts)
      {
        if (s.IsVUserFbCall)
        {
          string fbName = ((VendorNetStmt.VUserFbCall)s).fbName;
          foreach (VendorUserFbSpec spec in userFbs)
          {
            if (string.Equals(spec.Name, fbName))
            {
              flat += spec.LogicRungCount - 1;
            }
          }
        }
      }
      double pct = flat > 0 ? 100.0 * (flat - minimized) / flat : 0.0;
      return new VendorUserFbProgram(ir.ProjectName, ir.ScanPeriodMs, ListModule.OfSeq(globals), new FSharpSet<string>(externalsUsed), fbs, ListModule.OfSeq(fbInstances), main, flat, minimized, bodyRungs, pct);
    }
  }
}
