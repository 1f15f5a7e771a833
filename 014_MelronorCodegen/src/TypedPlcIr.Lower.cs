using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using CallSiteRecord = System.Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, System.Tuple<string>>;

namespace Melronor.Codegen
{
  public static partial class TypedPlcIr
  {
    /// <summary>
    /// The commands that start work w: its entry command, and the command input of each api whose
    /// command work it is.
    /// </summary>
    internal static IEnumerable<string> StartCommands(ControlProjectIr ir, Dictionary<string, string> wCmd, Dictionary<Tuple<string, string>, string> apiCmdInByRound, IrWork w)
    {
      if (wCmd.TryGetValue(w.Id, out string entryCmd)) yield return entryCmd;
      foreach (IrApiRound ar in ir.ApiRounds)
      {
        if (string.Equals(ar.CommandWorkId, w.Id) && apiCmdInByRound.TryGetValue(Tuple.Create(ar.SystemName, ar.ApiName), out string apiCmd)) yield return apiCmd;
      }
    }

    /// <summary>
    /// A work has a positive-pulse caller when any incoming call policy passes isPosPulse.
    /// </summary>
    internal static bool HasPositivePulseCaller(FSharpFunc<ActionPolicy, bool> isPosPulse, FSharpMap<string, FSharpList<ActionPolicy>> incomingCallPolsByTarget, IrWork w)
    {
      FSharpOption<FSharpList<ActionPolicy>> pols = MapModule.TryFind(w.Id, incomingCallPolsByTarget);
      return pols != null && ListModule.Exists(isPosPulse, pols.Value);
    }

    /// <summary>
    /// Allocates a PLC identifier for name: the normalised name itself when it is free and not a
    /// reserved word, else a hashed unique name from MakeUniqueName.
    /// </summary>
    internal static string allocIdent(HashSet<string> usedNames, string name, string seed)
    {
      string cleaned = NormalizePlcIdentifier(name, seed);
      if (!reservedPlcWords.Contains(cleaned.ToUpperInvariant()) && usedNames.Add(cleaned))
      {
        return cleaned;
      }
      return MakeUniqueName(usedNames, seed, cleaned, null);
    }

    /// <summary>
    /// Auto works run under the auto permit; works that also serve the origin flow run under
    /// either permit.
    /// </summary>
    internal static ScalarExpression BuildExecPermitCondition(string hmiAutoExecPermit, string hmiOrgExecPermit, FSharpSet<string> originReachableHelperIds, IrWork w)
    {
      ScalarExpression auto = ScalarExpression.NewScalarBoundReference(hmiAutoExecPermit, ScalarKind.BooleanKind, "BOOL");
      if (originReachableHelperIds.Contains(w.Id))
      {
        return SimplifyOr(auto, ScalarExpression.NewScalarBoundReference(hmiOrgExecPermit, ScalarKind.BooleanKind, "BOOL"));
      }
      return auto;
    }

    /// <summary>
    /// Lowers a control project to the typed PLC program: global and per-work symbols, then the
    /// rungs by stage (B0 snapshots and gates, B1 when/while/interlock guards, B2 call requests,
    /// B3 completion, B4 starts, B5 finish and timers, B6 responses). Rungs run in list order, so
    /// the stages are emitted in that order.
    /// </summary>
    public static LoweredPlcBundle lowerProject(SdfDocument doc, ControlProjectIr ir)
    {
      IoBindingPlanV2 ioPlan = IoBindingBuilderV2.build(doc, ir);
      var usedNames = new HashSet<string>(StringComparer.Ordinal);
      var vars = new List<PlcVarSpec>();
      var rungs = new List<PlcRungSpec>();
      ScalarExpression B(string s) => ScalarExpression.NewScalarBoundReference(s, ScalarKind.BooleanKind, "BOOL");
      ScalarExpression D(string s) => ScalarExpression.NewScalarBoundReference(s, ScalarKind.IntegerKind, "DINT");
      ScalarExpression BL(bool v) => ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(v));
      ScalarExpression DL(int v) => ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(v));
      FSharpList<ScalarExpression> L(params ScalarExpression[] xs) => ListModule.OfArray(xs);
      string Sys(string name, string dt, string init, string dir, string label, string role) =>
        AddPlcVariable(usedNames, vars, name, dt, init, dir, "system." + name, label, role, null, "");

      // The I/O plan's channels, declared first so they keep the symbols the plan gave them; an
      // input is found by its plant channel or its upper-case address, as the sensing reads it.
      var inputChannelSyms = new Dictionary<string, string>(StringComparer.Ordinal);
      foreach (IoChannelBindingV2 ch in ioPlan.Channels)
      {
        bool isOut = ch.Direction.IsIoDirOutput;
        string sym = AddPlcVariable(usedNames, vars, ch.PlcSymbol, plcTypeOfKind(ch.DataType), formatInitial(ioPlan.StringTable, ch.DataType, null), isOut ? "output" : "input", ch.LogicalPath, ch.LogicalPath, isOut ? "PHYSICAL_OUTPUT" : "PHYSICAL_INPUT", ch.PlcAddressOpt, "");
        if (!isOut && ch.PlantChannel != null) inputChannelSyms[ch.PlantChannel.Value] = sym;
        if (!isOut && ch.PlcAddressOpt != null) inputChannelSyms[ch.PlcAddressOpt.Value.ToUpperInvariant()] = sym;
      }

      // Global symbols.
      string scanDtSym = Sys("SCAN_DT_MS", "DINT", "0", "local", "스캔 주기(ms)", "TIMER_MS");
      string errMathDiv0Sym = Sys("ERR_MATH_DIV0", "BOOL", "FALSE", "local", "산술 0 나눗셈", "FAULT_LATCH");
      string errMathOverflowSym = Sys("ERR_MATH_OVERFLOW", "BOOL", "FALSE", "local", "산술 오버플로", "FAULT_LATCH");
      string errMathNonFiniteSym = Sys("ERR_MATH_NONFINITE", "BOOL", "FALSE", "local", "산술 비유한", "FAULT_LATCH");
      string errMathFaultSym = Sys("ERR_MATH_FAULT", "BOOL", "FALSE", "local", "산술 오류 종합", "FAULT_LATCH");
      string hmiPbStop = Sys("HMI_PB_STOP", "BOOL", "FALSE", "input", "HMI 정지", "HMI_STATE");
      string hmiPbEstop = Sys("HMI_PB_ESTOP", "BOOL", "FALSE", "input", "HMI 비상정지", "HMI_STATE");
      string hmiPbHoming = Sys("HMI_PB_HOMING", "BOOL", "FALSE", "input", "HMI 원점복귀", "HMI_STATE");
      string hmiAutoExecPermit = Sys("HMI_AUTO_EXEC_PERMIT", "BOOL", "FALSE", "local", "자동 실행 허가", "HMI_INTERNAL");
      string hmiOrgExecPermit = Sys("HMI_ORG_EXEC_PERMIT", "BOOL", "FALSE", "local", "원점 실행 허가", "HMI_INTERNAL");
      string globalGateSym = Sys("GLOBAL_GATE_SNAP", "BOOL", "FALSE", "local", "전역 실행 게이트", "HMI_INTERNAL");
      string hmiCycleDonePulse = Sys("HMI_CYCLE_DONE_PULSE", "BOOL", "FALSE", "output", "사이클 완료 펄스", "HMI_STATE");
      string hmiCycleCount = Sys("HMI_CYCLE_COUNT", "DINT", "0", "output", "사이클 횟수", "HMI_STATE");
      string hmiAbortStop = Sys("HMI_ABORT_STOP", "BOOL", "FALSE", "input", "HMI 중단", "HMI_STATE");
      string hmiHomResetPulse = Sys("HMI_HOM_RESET_PULSE", "BOOL", "FALSE", "input", "HMI 원점 리셋", "HMI_STATE");

      FSharpMap<string, IrWork> byWorkId = MapModule.OfList(ListModule.Map(FSharpFunc<IrWork, Tuple<string, IrWork>>.FromConverter(w => Tuple.Create(w.Id, w)), ir.Works));
      FSharpSet<string> originReachableHelperIds = computeOriginReachableWorkIds(ir);
      FSharpSet<string> calledTargets = new FSharpSet<string>(ListModule.Collect(FSharpFunc<IrWork, FSharpList<string>>.FromConverter(w => ListModule.Map(FSharpFunc<IrCallSpec, string>.FromConverter(c => c.TargetWorkId), w.CallBindings)), ir.Works));
      FSharpSet<string> entrySet = new FSharpSet<string>(ir.EntryWorkIds);
      FSharpSet<string> autoEntrySet = computeAutoEntrySet(ir, entrySet, calledTargets);
      OriginPostureSummary originPosture = computeOriginPosture(ir);

      // Per-work symbols.
      var workSid = new Dictionary<string, string>();
      var wGoing = new Dictionary<string, string>();
      var wFinish = new Dictionary<string, string>();
      var wGoingSnap = new Dictionary<string, string>();
      var wFinishSnap = new Dictionary<string, string>();
      var wExecId = new Dictionary<string, string>();
      var wExecSnap = new Dictionary<string, string>();
      var wElapsed = new Dictionary<string, string>();
      var wDurSym = new Dictionary<string, string>();
      var wPhase = new Dictionary<string, string>();
      var wTokenRoot = new Dictionary<string, string>();
      var wFaultHs03 = new Dictionary<string, string>();
      var wWhileOk = new Dictionary<string, string>();
      var wIlkOk = new Dictionary<string, string>();
      var wStartedAcc = new Dictionary<string, string>();
      var wStartSig = new Dictionary<string, string>();
      var wCmd = new Dictionary<string, string>();
      var wOutputIntent = new Dictionary<string, string>();
      foreach (IrWork w in ir.Works)
      {
        string sid = CodegenEngine.safeStId(w.Id);
        workSid[w.Id] = sid;
        string initGoing = w.InitialPhase.IsGoing ? "TRUE" : "FALSE";
        string initFinish = w.InitialFinished ? "TRUE" : "FALSE";
        string initExec = w.InitialFinished ? "1" : "0";
        string initPhase = w.InitialFinished ? "2" : (w.InitialPhase.IsGoing ? "1" : "0");
        string V(string suffix, string dt, string init, string label, string role) =>
          AddPlcVariable(usedNames, vars, "W_" + sid + "_" + suffix, dt, init, "local", w.QualifiedId, w.SourceName + " · " + label, role, null, w.Id);
        wGoing[w.Id] = V("GOING", "BOOL", initGoing, "진행", "GOING");
        wFinish[w.Id] = V("FINISH", "BOOL", initFinish, "완료", "FINISH");
        wGoingSnap[w.Id] = V("GOING_SNAP", "BOOL", initGoing, "진행 스냅샷", "GOING_SNAP");
        wFinishSnap[w.Id] = V("FINISH_SNAP", "BOOL", initFinish, "완료 스냅샷", "FINISH_SNAP");
        wExecId[w.Id] = V("EXEC_ID", "DINT", initExec, "실행 회차", "EXEC_ID");
        wExecSnap[w.Id] = V("EXEC_SNAP", "DINT", initExec, "실행 회차 스냅샷", "EXEC_SNAP");
        wElapsed[w.Id] = V("ELAPSED_MS", "DINT", "0", "경과(ms)", "ELAPSED_MS");
        wDurSym[w.Id] = V("DURATION_MS", "DINT", ClosedInitialGuard.effectiveClosedDurationMs(w).ToString(System.Globalization.CultureInfo.InvariantCulture), "기준 시간(ms)", "DURATION_MS");
        wPhase[w.Id] = V("PHASE", "DINT", initPhase, "상태(0=Ready,1=Going,2=Finish)", "PHASE");
        wTokenRoot[w.Id] = V("TOKEN_ROOT", "DINT", "0", "토큰", "TOKEN_ROOT");
        wFaultHs03[w.Id] = V("FAULT_HS03", "BOOL", "FALSE", "감시시간 초과", "FAULT_HS03");
        wOutputIntent[w.Id] = V("OUTPUT_INTENT", "BOOL", "FALSE", "출력 의도", "OUTPUT_INTENT");
        wWhileOk[w.Id] = V("WHILE_OK", "BOOL", "TRUE", "유지조건", "WHILE_OK");
        wIlkOk[w.Id] = V("ILK_OK", "BOOL", "TRUE", "인터록", "INTERLOCK_OK");
        wStartedAcc[w.Id] = V("STARTED_ACCEPTED", "BOOL", "FALSE", "착수 수락", "STARTED_ACCEPTED");
        wStartSig[w.Id] = V("START_SIG", "BOOL", "FALSE", "착수 신호", "START_SIG");
        if (entrySet.Contains(w.Id))
        {
          wCmd[w.Id] = AddPlcVariable(usedNames, vars, "W_" + sid + "_CMD", "BOOL", "FALSE", "input", w.QualifiedId, w.SourceName + " · 시작 명령", "COMMAND_INPUT", null, w.Id);
        }
      }

      // The symbol table guards resolve names in, as the vendor lowering builds it: a work reads as
      // its finish snapshot, and so does an observe that aliases a work; a variable is an input of
      // its own, an observe the input channel at its address or an input of its own.
      var entries = new List<SymEntry>();
      foreach (IrWork w in ir.Works)
      {
        entries.Add(new SymEntry(w.QualifiedId, IrInputBindings.workScope(w), w.SourceName, "work", ScalarKind.BooleanKind, wFinishSnap[w.Id]));
      }
      foreach (IrScopedVariable v in ir.Variables)
      {
        if (v.Field.Kind == null) continue;
        ScalarKind k = v.Field.Kind.Value;
        entries.Add(new SymEntry(v.QualifiedName, v.SystemName, v.Declaration.Name, "variable", k, AddPlcVariable(usedNames, vars, "VAR_" + v.QualifiedName, plcTypeOfKind(k), formatInitial(ioPlan.StringTable, k, v.Field.DefaultValue), "input", v.QualifiedName, v.QualifiedName + " · 변수", "변수 입력", null, "")));
      }
      foreach (IrScopedObserve o in ir.Observes)
      {
        FSharpOption<IrWork> alias = ClosedInitialGuard.aliasTarget(ir, o);
        string addr = HmiBinding.observeAddress(o.Declaration);
        if (alias != null)
        {
          entries.Add(new SymEntry(o.QualifiedName, o.SystemName, o.Declaration.Name, "observe", ScalarKind.BooleanKind, wFinishSnap[alias.Value.Id]));
        }
        else if (o.Field.Kind != null)
        {
          ScalarKind k = o.Field.Kind.Value;
          entries.Add(new SymEntry(o.QualifiedName, o.SystemName, o.Declaration.Name, "observe", k, inputChannelSyms.TryGetValue(addr.ToUpperInvariant(), out string inSym) ? inSym
            : AddPlcVariable(usedNames, vars, "OBS_" + o.QualifiedName, plcTypeOfKind(k), formatInitial(ioPlan.StringTable, k, null), "input", o.QualifiedName, o.QualifiedName + " · 관측", "관측 입력", addr.Length > 0 ? FSharpOption<string>.Some(addr) : null, "")));
        }
      }
      // Every declared product field gets its register and measured flag at its declared value
      // (the first commit's RegisterProductField), so the guards read and the token writes set it.
      var tokSymToMeasSym = new Dictionary<string, string>();
      var notApplicableOrUnmeasuredFields = new HashSet<string>();
      var productFieldsByName = new Dictionary<string, Tuple<ScalarKind, string>>();
      var productFieldIsTriBool = new HashSet<string>();
      var tokMeasByName = new Dictionary<string, string>();
      foreach (IrProductSchema p in ir.Products)
        foreach (IrScalarField f in p.Fields)
          if (!productFieldsByName.ContainsKey(f.Name))
            RegisterProductField(ioPlan, usedNames, vars, tokSymToMeasSym, entries, ir.Products, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, f, null);
      FSharpList<SymEntry> allEntries = ListModule.OfSeq(entries);

      // Call sites, in work order and call order.
      var incomingCallGrants = new Dictionary<string, List<Tuple<string, bool>>>();
      var callRecords = new List<CallSiteRecord>();
      var callTgtExecSym = new Dictionary<string, string>();
      var callExecLaunchedSym = new Dictionary<string, string>();
      var callPolOwnSym = new Dictionary<string, string>();
      foreach (IrWork w in ir.Works)
      {
        foreach (IrCallSpec cb in w.CallBindings)
        {
          FSharpOption<IrWork> targetOpt = MapModule.TryFind(cb.TargetWorkId, byWorkId);
          if (targetOpt == null)
          {
            continue;
          }
          foreach (CallSiteRecord r in GenerateCallSignals(ir, usedNames, vars, incomingCallGrants, w, workSid[w.Id], cb, targetOpt, null))
          {
            callRecords.Add(r);
            string prefix = "C_" + workSid[w.Id] + "_" + cb.CallIndex.ToString(System.Globalization.CultureInfo.InvariantCulture);
            callTgtExecSym[cb.CallId] = AddPlcVariable(usedNames, vars, prefix + "_TGT_EXEC", "DINT", "-1", "local", cb.CallId, w.SourceName + " → " + r.Item3.SourceName + " · 피호출 회차", "CALL_TGT_EXEC", null, w.Id);
            callExecLaunchedSym[cb.CallId] = AddPlcVariable(usedNames, vars, prefix + "_LAUNCHED", "BOOL", "FALSE", "local", cb.CallId, w.SourceName + " → " + r.Item3.SourceName + " · 피호출 착수", "CALL_LAUNCHED", null, w.Id);
            callPolOwnSym[cb.CallId] = r.Item7;
          }
        }
      }
      FSharpList<CallSiteRecord> callSiteRecords = ListModule.OfSeq(callRecords);
      var byTarget = new Dictionary<string, List<CallSiteRecord>>();
      var polsByTarget = new Dictionary<string, List<ActionPolicy>>();
      foreach (CallSiteRecord r in callRecords)
      {
        string tid = r.Item3.Id;
        if (!byTarget.ContainsKey(tid)) { byTarget[tid] = new List<CallSiteRecord>(); polsByTarget[tid] = new List<ActionPolicy>(); }
        byTarget[tid].Add(r);
        if (r.Item2.ActionOpt != null) { polsByTarget[tid].Add(r.Item2.ActionOpt.Value); }
      }
      FSharpMap<string, FSharpList<CallSiteRecord>> callsByTarget = MapModule.Empty<string, FSharpList<CallSiteRecord>>();
      FSharpMap<string, FSharpList<ActionPolicy>> incomingCallPolsByTarget = MapModule.Empty<string, FSharpList<ActionPolicy>>();
      foreach (var kv in byTarget)
      {
        callsByTarget = callsByTarget.Add(kv.Key, ListModule.OfSeq(kv.Value));
        incomingCallPolsByTarget = incomingCallPolsByTarget.Add(kv.Key, ListModule.OfSeq(polsByTarget[kv.Key]));
      }
      FSharpFunc<ActionPolicy, bool> isPosPulse = PolicyPredicateFirst.Instance;

      // Pulse state for works driven by a pulse caller; their completion waits on it.
      var wPulseOn = new Dictionary<string, string>();
      var wPulseOnSnap = new Dictionary<string, string>();
      var wPulseEt = new Dictionary<string, string>();
      var wPulseEtSnap = new Dictionary<string, string>();
      var wPulseLock = new Dictionary<string, string>();
      var wPulseLockSnap = new Dictionary<string, string>();
      var wPulseExp = new Dictionary<string, string>();
      var wPulseExpSnap = new Dictionary<string, string>();
      foreach (IrWork w in ir.Works)
      {
        if (!HasPositivePulseCaller(isPosPulse, incomingCallPolsByTarget, w))
        {
          continue;
        }
        string sid = workSid[w.Id];
        string V(string suffix, string dt, string init, string label) =>
          AddPlcVariable(usedNames, vars, "W_" + sid + "_" + suffix, dt, init, "local", w.QualifiedId, w.SourceName + " · " + label, "PULSE_STATE", null, w.Id);
        wPulseOn[w.Id] = V("PULSE_ON", "BOOL", "FALSE", "펄스 점화");
        wPulseOnSnap[w.Id] = V("PULSE_ON_SNAP", "BOOL", "FALSE", "펄스 점화 스냅샷");
        wPulseEt[w.Id] = V("PULSE_ELAPSED_MS", "DINT", "0", "펄스 경과(ms)");
        wPulseEtSnap[w.Id] = V("PULSE_ELAPSED_SNAP", "DINT", "0", "펄스 경과 스냅샷");
        wPulseLock[w.Id] = V("PULSE_LOCKED", "BOOL", "FALSE", "펄스 잠금");
        wPulseLockSnap[w.Id] = V("PULSE_LOCKED_SNAP", "BOOL", "FALSE", "펄스 잠금 스냅샷");
        wPulseExp[w.Id] = V("PULSE_EXP", "BOOL", "FALSE", "펄스 만료");
        wPulseExpSnap[w.Id] = V("PULSE_EXP_SNAP", "BOOL", "FALSE", "펄스 만료 스냅샷");
      }

      var apiCmdInByRound = new Dictionary<Tuple<string, string>, string>();
      var apiBusyOutByRound = new Dictionary<Tuple<string, string>, string>();
      var apiDoneOutByRound = new Dictionary<Tuple<string, string>, string>();
      DeclareApiRoundVars(ir, usedNames, vars, apiCmdInByRound, apiBusyOutByRound, apiDoneOutByRound, null);

      // B0: permits, global gate and the scan-start snapshots.
      AddPlcRung(rungs, "B0", hmiAutoExecPermit, sAnd(sNot(B(hmiPbStop)), sNot(B(hmiPbEstop))), null, "ASSIGN", null, "자동 실행 허가");
      AddPlcRung(rungs, "B0", hmiOrgExecPermit, sAnd(B(hmiPbHoming), sNot(B(hmiPbEstop))), null, "ASSIGN", null, "원점 실행 허가");
      AddPlcRung(rungs, "B0", globalGateSym, sAnd(sNot(B(hmiPbEstop)), sNot(B(errMathFaultSym))), null, "ASSIGN", null, "전역 실행 게이트");
      foreach (IrWork w in ir.Works)
      {
        var owner = FSharpOption<IrWork>.Some(w);
        AddPlcRung(rungs, "B0", wGoingSnap[w.Id], B(wGoing[w.Id]), null, "ASSIGN", owner, w.SourceName + " 진행 스냅샷");
        AddPlcRung(rungs, "B0", wFinishSnap[w.Id], B(wFinish[w.Id]), null, "ASSIGN", owner, w.SourceName + " 완료 스냅샷");
        AddPlcRung(rungs, "B0", wExecSnap[w.Id], D(wExecId[w.Id]), null, "ASSIGN", owner, w.SourceName + " 실행 회차 스냅샷");
        if (wPulseOn.ContainsKey(w.Id))
        {
          AddPlcRung(rungs, "B0", wPulseOnSnap[w.Id], B(wPulseOn[w.Id]), null, "ASSIGN", owner, w.SourceName + " 펄스 점화 스냅샷");
          AddPlcRung(rungs, "B0", wPulseEtSnap[w.Id], D(wPulseEt[w.Id]), null, "ASSIGN", owner, w.SourceName + " 펄스 경과 스냅샷");
          AddPlcRung(rungs, "B0", wPulseLockSnap[w.Id], B(wPulseLock[w.Id]), null, "ASSIGN", owner, w.SourceName + " 펄스 잠금 스냅샷");
          AddPlcRung(rungs, "B0", wPulseExpSnap[w.Id], B(wPulseExp[w.Id]), null, "ASSIGN", owner, w.SourceName + " 펄스 만료 스냅샷");
        }
      }

      // B1: each work's when, while and interlocks, compiled against this scan's snapshots.
      var wWhenOk = new Dictionary<string, string>();
      var edgePulses = new List<FSharpFunc<Unit, Unit>>();
      var edgePulseMap = new Dictionary<string, string>();
      foreach (IrWork w in ir.Works)
      {
        var owner = FSharpOption<IrWork>.Some(w);
        ScalarExpression Guard(string text) => CompileGuardExpression(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName,
          wFinishSnap, new Dictionary<string, ScalarExpression>(), allEntries, ir.Works, edgePulses, edgePulseMap, IrInputBindings.workScope(w), false, text);
        if (w.WhenExpr != null)
        {
          wWhenOk[w.Id] = AddPlcVariable(usedNames, vars, "W_" + workSid[w.Id] + "_WHEN_OK", "BOOL", "FALSE", "local", w.QualifiedId, w.SourceName + " · 착수조건", "WHEN_OK", null, w.Id);
          AddPlcRung(rungs, "B1", wWhenOk[w.Id], Guard(w.WhenExpr.Value), null, "ASSIGN", owner, w.SourceName + " 착수조건");
        }
        if (w.WhileExpr != null) AddPlcRung(rungs, "B1", wWhileOk[w.Id], Guard(w.WhileExpr.Value), null, "ASSIGN", owner, w.SourceName + " 유지조건");
        FSharpList<Tuple<IrWork, IrInterlockSpec>> ilks = IrSafetyInterlock.effectiveWorkInterlocks(ir, w);
        if (!ilks.IsEmpty)
        {
          var ilkMapper = new InterlockPairMapper(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, new Dictionary<string, ScalarExpression>(), allEntries, ir.Works, edgePulses, edgePulseMap);
          AddPlcRung(rungs, "B1", wIlkOk[w.Id], sAndAll(ListModule.Map(FSharpFunc<Tuple<IrWork, IrInterlockSpec>, ScalarExpression>.FromConverter(p => ilkMapper.Invoke(p).Item2), ilks)), null, "ASSIGN", owner, w.SourceName + " 인터록");
        }
      }
      // An edge in a guard keeps its memory after the guards have read it.
      foreach (FSharpFunc<Unit, Unit> f in edgePulses) f.Invoke(null);

      // B2: a going caller requests each call once its predecessor calls are done; the grant
      // starts the callee when it is idle (not going nor finished, its guards open, no mutex peer
      // going: the first commit's CompileCallAdmission, once per target over its callers), and the
      // call stays active until B3 releases it.
      var admissionByTarget = new Dictionary<string, FSharpFunc<IrWork, FSharpFunc<IrCallSpec, FSharpFunc<string, FSharpFunc<bool, ScalarExpression>>>>>();
      foreach (CallSiteRecord r in callRecords)
      {
        IrWork caller = r.Item1;
        IrCallSpec cb = r.Item2;
        IrWork callee = r.Item3;
        var owner = FSharpOption<IrWork>.Some(caller);
        FSharpList<ScalarExpression> predDone = ListModule.Map(FSharpFunc<CallSiteRecord, ScalarExpression>.FromConverter(p => B(p.Rest.Item1)),
          ListModule.Filter(FSharpFunc<CallSiteRecord, bool>.FromConverter(p => string.Equals(p.Item1.Id, caller.Id) && ListModule.Contains(p.Item2.CallId, cb.PredecessorCallIds)), callSiteRecords));
        AddPlcRung(rungs, "B2", r.Item5, sAndAll(L(B(wGoingSnap[caller.Id]), sNot(B(r.Rest.Item1)), sNot(B(r.Item7)), sAndAll(predDone))), null, "ASSIGN", owner, caller.SourceName + " → " + callee.SourceName + " 호출 요청");
        if (!admissionByTarget.TryGetValue(callee.Id, out var admission))
        {
          admission = admissionByTarget[callee.Id] = CompileCallAdmission(ir, ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, new Dictionary<string, string>(), new Dictionary<string, ScalarExpression>(), globalGateSym, workSid, new Dictionary<string, string>(),
            wGoingSnap, wFinishSnap, wTokenRoot, wWhenOk, wWhileOk, wIlkOk, new Dictionary<string, string>(), new Dictionary<string, string>(), new Dictionary<string, string>(), wFaultHs03, new Dictionary<string, string>(), MapModule.Empty<string, string>(), FSharpList<Tuple<string, ScalarKind, string>>.Empty, false,
            new Dictionary<Tuple<string, string>, string>(), new Dictionary<Tuple<string, string>, string>(), byWorkId, new Dictionary<string, ScalarExpression>(), new Dictionary<string, ScalarExpression>(), new Dictionary<string, FSharpList<Tuple<IrInterlockSpec, ScalarExpression>>>(), new Dictionary<string, ScalarExpression>(),
            hmiAutoExecPermit, hmiOrgExecPermit, originReachableHelperIds, SetModule.Empty<string>(), new Dictionary<string, FSharpMap<string, string>>(), new Dictionary<string, FSharpList<string>>(), new Dictionary<string, FSharpMap<string, string>>(),
            new Dictionary<string, string>(), new HashSet<string>(), new FSharpRef<int>(0), new FSharpRef<FSharpOption<string>>(null), callee.Id, ListModule.OfSeq(byTarget[callee.Id]), "ADM", SetModule.Empty<string>());
        }
        // A callee granted earlier in this scan is already going, so a second caller waits. The
        // grant, and the call held active while its callee runs that execution, are the first
        // commit's EmitCallWithWinGate; the callee's execution is counted at the grant, so the
        // call records it again once counted.
        EmitCallWithWinGate(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, new Dictionary<string, string>(), new Dictionary<string, ScalarExpression>(), new HashSet<string>(), new Dictionary<string, string>(),
          wGoingSnap, wExecId, wWhenOk, wWhileOk, wIlkOk, new Dictionary<string, string>(), MapModule.Empty<string, string>(), FSharpList<Tuple<string, ScalarKind, string>>.Empty, false,
          new Dictionary<Tuple<string, string>, string>(), new Dictionary<Tuple<string, string>, string>(), new Dictionary<Tuple<string, string>, string>(), new Dictionary<Tuple<string, string>, string>(),
          new Dictionary<string, ScalarExpression>(), new Dictionary<string, ScalarExpression>(), new Dictionary<string, FSharpList<Tuple<IrInterlockSpec, ScalarExpression>>>(), new Dictionary<string, ScalarExpression>(), SetModule.Empty<string>(), new Dictionary<string, FSharpList<string>>(),
          callTgtExecSym, callExecLaunchedSym, null, workSid[callee.Id], new FSharpRef<int>(0), new FSharpRef<FSharpOption<string>>(null), 0, caller, cb, callee, r.Item4, r.Item6, r.Item7, r.Rest.Item1,
          sAndAll(L(B(r.Item5), sNot(B(wGoing[callee.Id])), FSharpFunc<IrWork, IrCallSpec>.InvokeFast(admission, caller, cb, r.Item5, cb.ReuseCompleted))));
        AddPlcRung(rungs, "B2", wExecId[callee.Id], ScalarExpression.NewScalarBinary("+", D(wExecId[callee.Id]), DL(1)), FSharpOption<ScalarExpression>.Some(B(r.Item6)), "ASSIGN", owner, callee.SourceName + " 실행 회차 증가");
        AddPlcRung(rungs, "B2", callTgtExecSym[cb.CallId], D(wExecId[callee.Id]), FSharpOption<ScalarExpression>.Some(B(r.Item6)), "ASSIGN", owner, caller.SourceName + " → " + callee.SourceName + " 피호출 회차 기록");
        AddPlcRung(rungs, "B2", wGoing[callee.Id], BL(true), FSharpOption<ScalarExpression>.Some(B(r.Item6)), "ASSIGN", owner, callee.SourceName + " 호출 착수");
        AddPlcRung(rungs, "B2", wFinish[callee.Id], BL(false), FSharpOption<ScalarExpression>.Some(B(r.Item6)), "ASSIGN", owner, callee.SourceName + " 완료 해제");
      }

      // B3: call completion capture and each work's completion pulse.
      var wSenseQual = new Dictionary<string, string>();
      var wCallsDone = new Dictionary<string, string>();
      var wCompletePulse = new Dictionary<string, string>();
      var callWhileOkByTarget = new Dictionary<string, string>();
      var wTokAppliedInB3 = new HashSet<string>();
      var heightMemo = new Dictionary<string, int>();
      var heightVisiting = new HashSet<string>();
      // A work's own sensor inputs, read from their channels, qualify its completion.
      foreach (IrWork w in ir.Works)
      {
        ParsedIoSummary io = StructuredIoSpec.parseSpecs(w.IoSpecs);
        if (io.Inputs.IsEmpty) continue;
        string sid = workSid[w.Id];
        wSenseQual[w.Id] = AddPlcVariable(usedNames, vars, "W_" + sid + "_SENSE_QUAL", "BOOL", "FALSE", "local", w.QualifiedId, w.SourceName + " · 센서 확인", "SENSE_QUAL", null, w.Id);
        EmitInputSensing(ir, ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, new Dictionary<string, string>(), new Dictionary<string, ScalarExpression>(),
          FSharpFunc<FSharpMap<string, string>, FSharpFunc<ScalarExpression, ScalarExpression>>.FromConverter(_ => FSharpFunc<ScalarExpression, ScalarExpression>.FromConverter(e => e)),
          scanDtSym, new HashSet<string>(), new Dictionary<string, Tuple<ScalarKind, string>>(), new HashSet<string>(), new Dictionary<string, string>(), wFinishSnap, inputChannelSyms,
          new Dictionary<string, Tuple<string, string, string, string, ScalarKind>>(), new List<Tuple<string, string, string, string, string, string, ScalarKind>>(), new Dictionary<string, ScalarExpression>(), new HashSet<string>(),
          allEntries, ir.Works, new List<FSharpFunc<Unit, Unit>>(), new Dictionary<string, string>(), new FSharpRef<int>(0), new FSharpRef<FSharpOption<string>>(null), new FSharpRef<int>(0),
          "B3", "W_" + sid + "_SNS", "W_" + sid + "_SNS_TON_MS", wSenseQual[w.Id], "INPUT_" + sid, w.QualifiedId, w.SourceName, FSharpOption<IrWork>.Some(w), w.Id, io.Inputs, w.QualifiedId, io.ContactOpt, w.SensingPolicy,
          B(wGoingSnap[w.Id]), D(wExecSnap[w.Id]), B(wGoingSnap[w.Id]), B(wFaultHs03[w.Id]), false, null);
      }
      // A call's own sensor inputs, read the same way under the call's progress, qualify the
      // completion of the work it drives (EmitCallSenseAndWhileChecks joins them per target).
      var callSenseQual = new Dictionary<string, string>();
      foreach (CallSiteRecord r in callRecords)
      {
        ParsedIoSummary io = StructuredIoSpec.parseSpecs(r.Item2.IoSpecs);
        if (io.Inputs.IsEmpty) continue;
        string cid = "C_" + workSid[r.Item1.Id] + "_" + r.Item2.CallIndex.ToString(System.Globalization.CultureInfo.InvariantCulture);
        string label = r.Item1.SourceName + " → " + r.Item3.SourceName;
        callSenseQual[r.Item2.CallId] = AddPlcVariable(usedNames, vars, cid + "_SENSE_QUAL", "BOOL", "FALSE", "local", r.Item2.CallId, label + " · 센서 확인", "SENSE_QUAL", null, r.Item1.Id);
        EmitInputSensing(ir, ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, new Dictionary<string, string>(), new Dictionary<string, ScalarExpression>(),
          FSharpFunc<FSharpMap<string, string>, FSharpFunc<ScalarExpression, ScalarExpression>>.FromConverter(_ => FSharpFunc<ScalarExpression, ScalarExpression>.FromConverter(e => e)),
          scanDtSym, new HashSet<string>(), new Dictionary<string, Tuple<ScalarKind, string>>(), new HashSet<string>(), new Dictionary<string, string>(), wFinishSnap, inputChannelSyms,
          new Dictionary<string, Tuple<string, string, string, string, ScalarKind>>(), new List<Tuple<string, string, string, string, string, string, ScalarKind>>(), new Dictionary<string, ScalarExpression>(), new HashSet<string>(),
          allEntries, ir.Works, new List<FSharpFunc<Unit, Unit>>(), new Dictionary<string, string>(), new FSharpRef<int>(0), new FSharpRef<FSharpOption<string>>(null), new FSharpRef<int>(0),
          "B3", cid + "_SNS", cid + "_SNS_TON_MS", callSenseQual[r.Item2.CallId], "INPUT_" + cid, r.Item2.CallId, label, FSharpOption<IrWork>.Some(r.Item1), r.Item1.Id, io.Inputs, IrInputBindings.workScope(r.Item1),
          r.Item2.ContactOpt ?? io.ContactOpt, (r.Item2.SensingOpt ?? io.SensingOpt)?.Value ?? r.Item3.SensingPolicy,
          B(r.Item7), D(callTgtExecSym[r.Item2.CallId]), B(r.Item7), B(wFaultHs03[r.Item3.Id]), false, null);
      }
      foreach (var kv in callsByTarget)
      {
        EmitCallSenseAndWhileChecks(ir, ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, new Dictionary<string, string>(), new Dictionary<string, ScalarExpression>(),
          workSid, new Dictionary<string, string>(), wGoingSnap, wGoingSnap, wWhileOk, wIlkOk, wSenseQual, FSharpList<Tuple<string, ScalarKind, string>>.Empty, false,
          new Dictionary<Tuple<string, string>, string>(), new Dictionary<Tuple<string, string>, string>(), byWorkId, new Dictionary<string, ScalarExpression>(), new Dictionary<string, string>(), SetModule.Empty<string>(),
          callSenseQual, false, callPolOwnSym, new Dictionary<string, string>(), new Dictionary<string, ScalarExpression>(), callWhileOkByTarget, new FSharpRef<int>(0), new FSharpRef<FSharpOption<string>>(null), "B3", kv.Key, kv.Value);
      }
      FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> rCalls = MapModule.OfList(ListModule.Map(new WorkCallSpecsMapper(ir), ir.Works));
      foreach (IrWork w in ir.Works)
      {
        ComputeHeight(byWorkId, rCalls, heightMemo, heightVisiting, w.Id);
      }
      FSharpList<IrWork> bottomUpWorks = ListModule.SortBy(new HeightKeySelector(heightMemo), ir.Works);
      EmitCallSiteRungs(ir, ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym,
        tokSymToMeasSym, new Dictionary<string, ScalarExpression>(), globalGateSym, workSid,
        notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName,
        wGoingSnap, wFinishSnap, wElapsed, wDurSym, wExecId, wWhileOk, wIlkOk, wSenseQual, wCallsDone, wCompletePulse, wFaultHs03,
        wPulseLockSnap, wPulseExpSnap, isPosPulse, incomingCallPolsByTarget, entrySet, MapModule.Empty<string, string>(),
        FSharpList<Tuple<string, ScalarKind, string>>.Empty, false,
        new Dictionary<Tuple<string, string>, string>(), new Dictionary<Tuple<string, string>, string>(), new Dictionary<Tuple<string, string>, string>(), new Dictionary<Tuple<string, string>, string>(),
        new Dictionary<string, ScalarExpression>(), allEntries, ir.Works, new List<FSharpFunc<Unit, Unit>>(), new Dictionary<string, string>(),
        hmiAutoExecPermit, hmiOrgExecPermit, originReachableHelperIds, callSiteRecords, callTgtExecSym, callExecLaunchedSym, callsByTarget, bottomUpWorks,
        callPolOwnSym, callWhileOkByTarget, wTokAppliedInB3, new FSharpRef<int>(0), new FSharpRef<FSharpOption<string>>(null), null);

      // B4: entry works start on their command; an edge fires once all its sources have finished an
      // execution it has not consumed and every target may start (idle, a self cycle not going, its
      // guards open), starting its targets and consuming the sources' executions; a started work
      // leaves Ready.
      ScalarExpression StartGuards(IrWork w) => sAndAll(L(B(globalGateSym), BuildExecPermitCondition(hmiAutoExecPermit, hmiOrgExecPermit, originReachableHelperIds, w), GetWhenCondition(wWhenOk, w.Id), B(wWhileOk[w.Id]), B(wIlkOk[w.Id])));
      var edgeConsumedSym = new Dictionary<Tuple<int, int>, string>();
      var wEdgeFires = new Dictionary<string, List<ScalarExpression>>();
      var edgeFireSym = new Dictionary<int, string>();
      foreach (IrEdgeGroup ed in ir.Edges)
      {
        var targets = new List<IrWork>();
        var terms = new List<ScalarExpression>();
        foreach (EndpointItem t in ed.Targets)
        {
          FSharpOption<IrWork> tw = MapModule.TryFind(t.Ref, byWorkId);
          FSharpOption<ScalarExpression> term = tw == null || ed.IsExplicitReset || ed.Sources.IsEmpty ? null : new IncomingEdgeGuardSelector(ir, usedNames, vars, wGoingSnap, wFinishSnap, wExecId, wTokenRoot, SetModule.Empty<Tuple<string, string>>(), SetModule.Empty<string>(), byWorkId, edgeConsumedSym, tw.Value, sAnd(sNot(B(wGoingSnap[tw.Value.Id])), sNot(B(wFinishSnap[tw.Value.Id])))).Invoke(ed);
          if (term != null) { targets.Add(tw.Value); terms.Add(sAnd(term.Value, StartGuards(tw.Value))); }
        }
        // An edge into exit alone fires once its sources have finished an unconsumed execution, as in
        // the IR and the ST, so a transfer edge's source is re-armed also there.
        FSharpList<string> srcIds = ListModule.Map<EndpointItem, string>(EndpointRefSelector3.Instance, ed.Sources);
        if (targets.Count == 0 && !ed.IsExplicitReset && !ed.Sources.IsEmpty && ListModule.ForAll<string>(new WorkIdExistsPredicate(byWorkId), srcIds) && !ed.Targets.IsEmpty && !ListModule.Exists<EndpointItem>(new CodegenEngine.IsNotExitRole(), ed.Targets))
          terms.Add(sAnd(sAndAll(ListModule.Map<string, ScalarExpression>(new SourceFinishGate(ir, wFinishSnap, wTokenRoot, SetModule.Empty<Tuple<string, string>>(), SetModule.Empty<string>(), byWorkId, ed), srcIds)), sAndAll(ListModule.MapIndexed<string, ScalarExpression>(new ExecIdOrderComparer(usedNames, vars, wExecId, edgeConsumedSym, ed), srcIds))));
        if (terms.Count == 0) continue;
        string label = "전이#" + ed.EdgeIndex.ToString(System.Globalization.CultureInfo.InvariantCulture);
        string fire = AddPlcVariable(usedNames, vars, "E_" + ed.EdgeIndex.ToString(System.Globalization.CultureInfo.InvariantCulture) + "_FIRE", "BOOL", "FALSE", "local", ed.Uid, label + " 착수", "EDGE_FIRE", null, "");
        edgeFireSym[ed.EdgeIndex] = fire;
        AddPlcRung(rungs, "B4", fire, sAndAll(ListModule.OfSeq(terms)), null, "ASSIGN", null, label + " 착수");
        int i = 0;
        foreach (EndpointItem src in ed.Sources)
        {
          AddPlcRung(rungs, "B4", edgeConsumedSym[Tuple.Create(ed.EdgeIndex, i++)], D(wExecId[src.Ref]), FSharpOption<ScalarExpression>.Some(B(fire)), "ASSIGN", null, label + " 선행 회차 소비");
        }
        foreach (IrWork t in targets)
        {
          if (!wEdgeFires.ContainsKey(t.Id)) wEdgeFires[t.Id] = new List<ScalarExpression>();
          wEdgeFires[t.Id].Add(B(fire));
        }
      }
      foreach (IrWork w in ir.Works)
      {
        var owner = FSharpOption<IrWork>.Some(w);
        var starts = wEdgeFires.TryGetValue(w.Id, out List<ScalarExpression> fires) ? fires : new List<ScalarExpression>();
        foreach (string cmd in StartCommands(ir, wCmd, apiCmdInByRound, w))
        {
          starts.Insert(0, sAndAll(L(B(cmd), sNot(B(wGoingSnap[w.Id])), B(globalGateSym), BuildExecPermitCondition(hmiAutoExecPermit, hmiOrgExecPermit, originReachableHelperIds, w), GetWhenCondition(wWhenOk, w.Id), B(wWhileOk[w.Id]), B(wIlkOk[w.Id]))));
        }
        if (starts.Count > 0)
        {
          ScalarExpression start = sOrAll(ListModule.OfSeq(starts));
          AddPlcRung(rungs, "B4", wStartSig[w.Id], start, null, "ASSIGN", owner, w.SourceName + " 착수 신호");
          AddPlcRung(rungs, "B4", wExecId[w.Id], ScalarExpression.NewScalarBinary("+", D(wExecId[w.Id]), DL(1)), FSharpOption<ScalarExpression>.Some(B(wStartSig[w.Id])), "ASSIGN", owner, w.SourceName + " 실행 회차 증가");
          AddPlcRung(rungs, "B4", wGoing[w.Id], BL(true), FSharpOption<ScalarExpression>.Some(B(wStartSig[w.Id])), "ASSIGN", owner, w.SourceName + " 착수");
          AddPlcRung(rungs, "B4", wFinish[w.Id], BL(false), FSharpOption<ScalarExpression>.Some(B(wStartSig[w.Id])), "ASSIGN", owner, w.SourceName + " 완료 해제");
          ResetSubCallProgress(rungs, wCallsDone, callSiteRecords, callTgtExecSym, w, wStartSig[w.Id], w.Id, null);
        }
        AddPlcRung(rungs, "B4", wStartedAcc[w.Id], sAnd(B(wGoing[w.Id]), sNot(B(wGoingSnap[w.Id]))), null, "ASSIGN", owner, w.SourceName + " 착수 수락");
      }

      // B5: pulse timing, finish on the completion pulse, elapsed time and phase.
      foreach (IrWork w in ir.Works)
      {
        var owner = FSharpOption<IrWork>.Some(w);
        if (wPulseOn.ContainsKey(w.Id))
        {
          BuildPulseRungs(usedNames, vars, rungs, scanDtSym, globalGateSym, workSid, wGoing, wFinish, wExecId, wWhileOk, wIlkOk, wFaultHs03, wExecSnap,
            wPulseOn, wPulseOnSnap, wPulseEt, wPulseEtSnap, wPulseLock, wPulseLockSnap, wPulseExp, wPulseExpSnap, callWhileOkByTarget, w,
            BL(true), B(wGoingSnap[w.Id]), D(wDurSym[w.Id]));
        }
        AddPlcRung(rungs, "B5", wElapsed[w.Id], ScalarExpression.NewScalarBinary("+", D(wElapsed[w.Id]), D(scanDtSym)), FSharpOption<ScalarExpression>.Some(B(wGoingSnap[w.Id])), "ASSIGN", owner, w.SourceName + " 경과 시간 가산");
        AddPlcRung(rungs, "B5", wFinish[w.Id], BL(true), FSharpOption<ScalarExpression>.Some(B(wCompletePulse[w.Id])), "ASSIGN", owner, w.SourceName + " 완료");
        AddPlcRung(rungs, "B5", wGoing[w.Id], BL(false), FSharpOption<ScalarExpression>.Some(B(wCompletePulse[w.Id])), "ASSIGN", owner, w.SourceName + " 진행 종료");
        AddPlcRung(rungs, "B5", wElapsed[w.Id], DL(0), FSharpOption<ScalarExpression>.Some(B(wStartedAcc[w.Id])), "ASSIGN", owner, w.SourceName + " 경과 시간 초기화");
        // A finished work goes back to Ready when a reset edge's sources or a mutex peer start
        // (their STARTED_ACCEPTED), when a transfer edge leaving it fires (its E_n_FIRE), or on
        // the HMI abort or home reset.
        FSharpOption<ScalarExpression> reset = FSharpOption<ScalarExpression>.Some(sAnd(B(wFinish[w.Id]), BuildWorkEnableExpression(ir, originPosture, globalGateSym, null, BL(false), wGoingSnap, wFinishSnap, wTokenRoot, new Dictionary<string, string>(), SetModule.Empty<string>(), SetModule.Empty<string>(), hmiAbortStop, hmiAutoExecPermit, hmiOrgExecPermit, originReachableHelperIds, SetModule.Empty<string>(), hmiHomResetPulse, new Dictionary<string, string>(), edgeFireSym, wStartedAcc, false, w)));
        AddPlcRung(rungs, "B5", wPhase[w.Id], DL(0), reset, "ASSIGN", owner, w.SourceName + " 상태 리셋");
        AddPlcRung(rungs, "B5", wFinish[w.Id], BL(false), reset, "ASSIGN", owner, w.SourceName + " 완료 리셋");
        AddPlcRung(rungs, "B5", wPhase[w.Id], DL(2), FSharpOption<ScalarExpression>.Some(B(wFinish[w.Id])), "ASSIGN", owner, w.SourceName + " 상태 완료");
        AddPlcRung(rungs, "B5", wPhase[w.Id], DL(1), FSharpOption<ScalarExpression>.Some(B(wGoing[w.Id])), "ASSIGN", owner, w.SourceName + " 상태 진행");
        AddPlcRung(rungs, "B5", wOutputIntent[w.Id], sAndAll(L(B(wGoing[w.Id]), B(wWhileOk[w.Id]), B(globalGateSym), sNot(B(wFaultHs03[w.Id])))), null, "ASSIGN", owner, w.SourceName + " 출력 의도");
      }

      // B6: API responses and the cycle counter on the last work of the flow.
      EmitApiRoundResponses(ir, rungs, wGoing, wFinish, apiBusyOutByRound, apiDoneOutByRound, null);
      // A BOOL output is driven while any work that writes it holds its output intent, a call's
      // output only while the call holds its callee (the first commit's ChannelOutputExprBuilder,
      // a hold per call: its grant or activity, then the callee's output intent).
      var callRecordById = MapModule.Empty<string, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, CallSiteRecord>>();
      foreach (CallSiteRecord r in callRecords) callRecordById = callRecordById.Add(r.Item2.CallId, Tuple.Create(r.Item1, r.Item2, r.Item3, r.Item4, r.Item6, r.Item7, r));
      var callOwnerHoldSyms = new Dictionary<string, string>();
      foreach (IoChannelBindingV2 ch in ioPlan.Channels)
      {
        if (ch.Direction.IsIoDirOutput && string.Equals(plcTypeOfKind(ch.DataType), "BOOL") && !ch.Writers.IsEmpty)
        {
          var writerExpr = new ChannelOutputExprBuilder(ir, ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, new FSharpRef<int>(0), new FSharpRef<FSharpOption<string>>(null),
            new Dictionary<string, string>(), new Dictionary<string, ScalarExpression>(), hmiPbEstop, workSid, new HashSet<string>(), new Dictionary<string, Tuple<ScalarKind, string>>(), new HashSet<string>(), new Dictionary<string, string>(),
            wGoing, wFinishSnap, wStartedAcc, wOutputIntent, new Dictionary<string, ScalarExpression>(), allEntries, ir.Works, new List<FSharpFunc<Unit, Unit>>(), new Dictionary<string, string>(), new Dictionary<string, string>(),
            callsByTarget, callRecordById, callOwnerHoldSyms, ch);
          AddPlcRung(rungs, "B6", ch.PlcSymbol, sOrAll(ListModule.Choose(AndSimplifier.Instance, ListModule.Map(FSharpFunc<IoChannelWriterSpecV2, Tuple<ScalarExpression, ScalarExpression>>.FromConverter(wr => writerExpr.Invoke(Tuple.Create(wr, false))), ch.Writers))), null, "ASSIGN", null, ch.LogicalPath + " 출력");
        }
      }
      FSharpList<IrWork> leafCandidates = ListModule.Filter(FSharpFunc<IrWork, bool>.FromConverter(w => !calledTargets.Contains(w.Id) && !ListModule.Exists(FSharpFunc<IrEdgeGroup, bool>.FromConverter(e => ListModule.Exists(FSharpFunc<EndpointItem, bool>.FromConverter(s => string.Equals(s.Ref, w.Id)), e.Sources)), ir.Edges)), ir.Works);
      if (!leafCandidates.IsEmpty)
      {
        EmitCycleCompletion(ir, rungs, hmiCycleDonePulse, hmiCycleCount, wGoing, new Dictionary<string, string>(), wSenseQual, wCallsDone, wCompletePulse, wStartedAcc, callsByTarget, false, wStartSig, leafCandidates, null);
      }

      return new LoweredPlcBundle(CodegenEngine.safeAsciiPouName(ir.ProjectName), ioPlan, ListModule.OfSeq(vars), ListModule.OfSeq(rungs));
    }
  }
}
