/*
 * Builds the flow, work and call plans behind the DS#2 v2 text from the causal graph, then turns
 * arrows between coils into links or endpoint pairs inside each flow. EmitFlows walks stations,
 * then works, then calls. For each call it picks the device action, primary output address, input
 * address, debounce, label keys and tag comment, and it folds durations and coil set/reset
 * conditions into the work. It also records which flow and work own each coil bit, and the arrow
 * pass reads that map, so the two passes must keep this order. The other helpers classify readable
 * addresses, choose an operand for a guard signal, and test whether a signal completes a
 * predecessor work; emit calls emitWithRevIdea with empty extra inputs and default options.
 */
using System;
using Melronor.Core;
using Melronor.PlcReverse.Classifier;
using Melronor.PlcReverse.Graph;
using Melronor.PlcReverse.Ir;
using Melronor.PlcReverse.Logic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Melronor.PlcReverse.Exporters;

/// <summary>DS#2 v2 텍스트 생성기.
/// 흐름·Work·Call을 FlowPlan으로 모으고 같은 흐름 안의 Work 사이 Link를 생성한다.</summary>
public static partial class Ds2V2Emitter
{
    /// <summary>
    /// Tag numbers of the arrow kind union, compared against KindCode.Tag in the arrow pass of
    /// EmitFlows; any other tag becomes a plain "=&gt;" link.
    /// </summary>
    private const int ArrowTagAwaitSpBackward = 2;
    private const int ArrowTagAwaitSpOnceForward = 3;
    private const int ArrowTagBidirectional = 4;

    /// <summary>각 Station→Work→Call을 FlowPlan·WorkPlan·CallPlan으로 기록하고,
    /// 인과 그래프의 화살표로부터 같은 흐름 안의 Work 사이 Link와 쌍을 만든다.</summary>
    internal static void EmitFlows(Melronor.PlcReverse.Graph.CausalGraph graph, FSharpFunc<string, string> resolveName, HashSet<string> usedSystems, Dictionary<string, NormalizedTag> tagByKey, Dictionary<string, string> inPairByOut, Dictionary<string, string> tonSensorAlias, Dictionary<string, int> sensorDebounceMs, Dictionary<string, System.Tuple<string, string>> pairDevOverride, Dictionary<string, int> mergedDurations, Dictionary<string, string> discoveredInByCoil, Dictionary<string, RevIdeaCoilInfo> coilInfoByKey, List<DevicePlan> devices, Dictionary<string, DevicePlan> devMap, List<FlowPlan> flows, HashSet<string> usedCtrlMembers, Dictionary<string, RevIdeaCoilInfo> workRevByKey, Unit unitVar)
    {
        // Maps a coil bit text to the (flow name, work name) that first used it,
        // case-insensitively; the arrow pass uses it to place both ends of an arrow.
        var coilToWorkToken = new Dictionary<string, System.Tuple<string, string>>(StringComparer.OrdinalIgnoreCase);
        var stations = graph.activeSystem.systemStations;
        for (int sIdx = 0; sIdx < stations.Length; sIdx += 1)
        {
            var station = stations[sIdx];
            // Flow names are allocated against usedCtrlMembers, the same set the guard helpers
            // below use for Obs and Sig names.
            var flowName = allocUnique(usedCtrlMembers, safeIdent("Flow", station.stationName));
            var fp = new FlowPlan(flowName, new System.Collections.Generic.List<WorkPlan>(), new System.Collections.Generic.List<LinkPlan>(), new System.Collections.Generic.List<System.Tuple<string, string>>());
            // Work names are made distinct only within one flow, so two flows may hold works with
            // the same name; keys built later are therefore prefixed with the flow name.
            var usedWorkNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var works = station.stationWorks;
            for (int wIdx = 0; wIdx < works.Length; wIdx += 1)
            {
                var work = works[wIdx];
                // A work with no calls gets no name and no plan, and its coils never enter
                // coilToWorkToken, so arrows touching it are ignored.
                if (work.workCalls.Length > 0)
                {
                    var wName = allocUnique(usedWorkNames, safeIdent("Work", work.workName));
                    // The signal maximum and the when/while expressions start empty; the plan is
                    // rebuilt after the call loop once the duration maximum is known.
                    var wp = new WorkPlan(wName, work.workId, null, null, null, new System.Collections.Generic.List<CallPlan>());
                    // Holds the "devId.devInst" keys already added to this work, so each device
                    // action appears at most once in the call list.
                    var addedCtrlKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    FSharpOption<int> wSignalMax = default;
                    FSharpOption<CoilCondition> wRevSet = default;
                    FSharpOption<CoilCondition> wRevRst = default;
                    var calls = work.workCalls;
                    for (int cIdx = 0; cIdx < calls.Length; cIdx += 1)
                    {
                        var call = calls[cIdx];
                        // TryAdd keeps the first owner: if two works call the same coil bit,
                        // arrows on that bit are attributed to the earlier work.
                        coilToWorkToken.TryAdd(call.callBit.bitText, new System.Tuple<string, string>(flowName, wName));
                        var resolvedTargetName = resolveName.Invoke(call.callBit.bitText);
                        var devPair = new System.Tuple<string, string>("", "");
                        Tuple<string, string> devMapping;
                        // An override found under either the raw bit text or the resolved name
                        // replaces the normal device/API normalization for this call.
                        if (pairDevOverride.TryGetValue(call.callBit.bitText, out devPair) || pairDevOverride.TryGetValue(resolvedTargetName, out devPair))
                        {
                            devMapping = devPair;
                        }
                        else
                        {
                            devMapping = normalizeDeviceApiWithZentemex(call.callDevice, call.callApi);
                        }
                        var dev = devMapping;
                        var normalizedDeviceApi = dev.Item1;
                        var normalizedMnemonic = dev.Item2;
                        // The returned pair is (device id, instance); it reuses devPair, which
                        // held the chosen device/API mapping just before.
                        devPair = RegisterDeviceAction(usedSystems, devices, devMap, normalizedDeviceApi, normalizedMnemonic);
                        var devId = devPair.Item1;
                        var devInst = devPair.Item2;
                        FSharpOption<NormalizedTag> tg0 = resolveTagInfo(tagByKey, call.callBit.bitText);
                        // Tag lookup tries the raw bit text first and falls back to the resolved
                        // name.
                        FSharpOption<NormalizedTag> tg1 = tg0 != null ? tg0 : resolveTagInfo(tagByKey, resolvedTargetName);
                        FSharpOption<NormalizedTag> tgOpt = tg1;
                        FSharpOption<string> primPick = null;
                        // Without a tag, the primary address can come only from the call bit
                        // itself.
                        var useCallAddress = tgOpt == null;
                        if (tgOpt != null)
                        {
                            var tRaw = tgOpt.Value;
                            if (tRaw.ioKind.Equals(IoKind.In, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer) || tRaw.address.StartsWith("%I", StringComparison.OrdinalIgnoreCase))
                            {
                                primPick = null;
                            }
                            else if (tRaw.ioKind.Equals(IoKind.Out, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer) && (!string.IsNullOrWhiteSpace(tRaw.address)))
                            {
                                // An output tag with a non-blank address uses that address as the
                                // primary.
                                primPick = FSharpOption<string>.Some(tRaw.address);
                            }
                            else if ((!string.IsNullOrWhiteSpace(tRaw.address)) && call.callBit.addressMode.Equals(AddressKind.OUT, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
                            {
                                // A tag of another kind still supplies its address when the call
                                // bit itself is in OUT mode.
                                primPick = FSharpOption<string>.Some(tRaw.address);
                            }
                            else
                            {
                                // A tag that matches none of the cases above falls through to the
                                // call-address rule below.
                                useCallAddress = true;
                            }
                        }

                        if (useCallAddress)
                        {
                            if (call.callBit.addressMode.Equals(AddressKind.OUT, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer) && (!string.IsNullOrWhiteSpace(call.callBit.bitText)) && (!call.callBit.bitText.StartsWith("%I", StringComparison.OrdinalIgnoreCase)))
                            {
                                primPick = FSharpOption<string>.Some(call.callBit.bitText);
                            }
                            else
                            {
                                primPick = null;
                            }
                        }

                        FSharpOption<string> inferPrimQ = primPick;
                        // With a primary output, the input is found by the output-to-input pair
                        // first, then by coil discovery under the raw bit, then under the resolved
                        // name; a blank value counts as missing.
                        if (inferPrimQ != null)
                        {
                            var primaryAddress = inferPrimQ.Value;
                            var inRes = "";
                            if (inPairByOut.TryGetValue(primaryAddress, out inRes) && (!string.IsNullOrWhiteSpace(inRes)))
                            {
                                inferPrimQ = FSharpOption<string>.Some(inRes);
                            }
                            else if (discoveredInByCoil.TryGetValue(call.callBit.bitText, out inRes) && (!string.IsNullOrWhiteSpace(inRes)))
                            {
                                inferPrimQ = FSharpOption<string>.Some(inRes);
                            }
                            else if (discoveredInByCoil.TryGetValue(resolvedTargetName, out inRes) && (!string.IsNullOrWhiteSpace(inRes)))
                            {
                                inferPrimQ = FSharpOption<string>.Some(inRes);
                            }
                            else
                            {
                                inferPrimQ = null;
                            }
                        }
                        else
                        {
                            // Without a primary output, an IN-mode call bit is itself the input,
                            // and otherwise coil discovery is tried under the raw bit, then under
                            // the resolved name.
                            var inRes = "";
                            FSharpOption<string> inferInQ;
                            if (call.callBit.addressMode.Equals(AddressKind.IN, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer) && (!string.IsNullOrWhiteSpace(call.callBit.bitText)))
                            {
                                // A symbol bit is bound at its tag's address, as outputs are above.
                                inferInQ = FSharpOption<string>.Some(tgOpt != null && !string.IsNullOrWhiteSpace(tgOpt.Value.address) ? tgOpt.Value.address : call.callBit.bitText);
                            }
                            else if (discoveredInByCoil.TryGetValue(call.callBit.bitText, out inRes) && (!string.IsNullOrWhiteSpace(inRes)))
                            {
                                inferInQ = FSharpOption<string>.Some(inRes);
                            }
                            else if (discoveredInByCoil.TryGetValue(resolvedTargetName, out inRes) && (!string.IsNullOrWhiteSpace(inRes)))
                            {
                                inferInQ = FSharpOption<string>.Some(inRes);
                            }
                            else
                            {
                                inferInQ = null;
                            }

                            inferPrimQ = inferInQ;
                        }

                        // Debounce candidate keys in this order: inferred input address (if any),
                        // raw bit, resolved name, call label.
                        var debounceKeyList = new List<string>();
                        if (inferPrimQ != null)
                        {
                            debounceKeyList.Add(inferPrimQ.Value);
                        }
                        debounceKeyList.Add(call.callBit.bitText);
                        debounceKeyList.Add(resolvedTargetName);
                        debounceKeyList.Add(call.callLabel);
                        FSharpOption<int> dbMsV2 = FindFirstDebounce(resolveName, tonSensorAlias, sensorDebounceMs, ListModule.OfSeq(debounceKeyList));
                        // Label keys collect the bit, the resolved name and any chosen addresses;
                        // the Distinct below compares strings exactly, so entries differing only
                        // in case both stay.
                        var labelKeyList = new List<string> { call.callBit.bitText, resolvedTargetName };
                        if (primPick != null)
                        {
                            labelKeyList.Add(primPick.Value);
                        }
                        if (inferPrimQ != null)
                        {
                            labelKeyList.Add(inferPrimQ.Value);
                        }
                        var lbRaw = ListModule.Distinct(ListModule.OfSeq(labelKeyList));
                        // Duration keys run from most specific to most general: raw bit, resolved
                        // name, label, "device.api" as written in the call, then the registered
                        // "devId.devInst".
                        var durKeys = FSharpList<string>.Cons(call.callBit.bitText, FSharpList<string>.Cons(resolvedTargetName, FSharpList<string>.Cons(call.callLabel, FSharpList<string>.Cons($"{call.callDevice}.{call.callApi}", FSharpList<string>.Cons($"{devId}.{devInst}", FSharpList<string>.Empty)))));
                        FSharpOption<int> durV0 = FindFirstDuration(mergedDurations, durKeys);
                        if (durV0 != null)
                        {
                            var durValue = durV0.Value;
                            // The work keeps the largest duration seen across its calls; with
                            // durations 300 and then 500, the first sets Some 300 (against the
                            // default 0) and the second raises it to 500.
                            var currentMax = Operators.DefaultArg<int>(wSignalMax, 0);
                            var newWSignalMax = durValue >= currentMax ? durValue : currentMax;
                            wSignalMax = FSharpOption<int>.Some(newWSignalMax);
                        }

                        // Coil info is looked up by raw bit, resolved name, then label.
                        var coilAttrHint = FindCoilInfo(coilInfoByKey, FSharpList<string>.Cons(call.callBit.bitText, FSharpList<string>.Cons(resolvedTargetName, FSharpList<string>.Cons(call.callLabel, FSharpList<string>.Empty))));
                        if (coilAttrHint != null)
                        {
                            var coilInfo = coilAttrHint.Value;
                            // Only the first call that carries a when-condition sets the work's
                            // set condition, and likewise for the while-condition and the reset;
                            // later calls never replace them.
                            if (wRevSet == null && coilInfo.whenCondOpt != null)
                            {
                                wRevSet = coilInfo.whenCondOpt;
                            }
                            if (wRevRst == null && coilInfo.whileCondOpt != null)
                            {
                                wRevRst = coilInfo.whileCondOpt;
                            }
                        }
                        // A repeated device action adds no second CallPlan, but that call has
                        // already counted toward the duration maximum and the coil conditions
                        // above.
                        if (addedCtrlKeys.Add($"{devId}.{devInst}"))
                        {
                            var callList = wp.CallList;
                            var planDevice = devId;
                            var planApi = devInst;
                            var planPrimary = primPick;
                            var planIn = inferPrimQ;
                            var useDevice = false;
                            var planDebounceMs = dbMsV2;
                            var planKeys = lbRaw;
                            FSharpOption<string> planComment;
                            // The tag comment is looked up again with the same raw-then-resolved
                            // fallback used for tgOpt.
                            var commentTag0 = resolveTagInfo(tagByKey, call.callBit.bitText);
                            var commentTag = commentTag0 != null ? commentTag0 : resolveTagInfo(tagByKey, resolvedTargetName);
                            if (commentTag != null)
                            {
                                planComment = commentTag.Value.comment;
                            }
                            else
                            {
                                planComment = null;
                            }

                            // useDevice is always false for plans created here.
                            callList.Add(new CallPlan(planDevice, planApi, planPrimary, planIn, useDevice, planDebounceMs, planKeys, planComment));
                        }
                    }
                    // A work's coil info is stored under "Flow.Work" only when a set or reset
                    // condition was found; it carries the duration maximum with it.
                    if (wRevSet != null || wRevRst != null)
                    {
                        workRevByKey[$"{flowName}.{wName}"] = new RevIdeaCoilInfo(wRevSet, wRevRst, wSignalMax);
                    }
                    // The final plan copies the original plan's fields and call list, and adds the
                    // computed signal maximum.
                    fp.WorkPlanList.Add(new WorkPlan(wName, wp.RawIdValue, wp.WhenExpr, wp.WhileExpr, wSignalMax, wp.CallList));
                }
            }
            // Flows whose stations produced no work plan are left out of the output list.
            if (fp.WorkPlanList.Count > 0)
            {
                flows.Add(fp);
            }
        }
        // Indexes every plan in flows by name, including any the list already held, so the arrow
        // pass can find the flow that owns a link.
        var flowByStr = new Dictionary<string, FlowPlan>(StringComparer.OrdinalIgnoreCase);
        var allF2 = flows;
        foreach (var x1 in allF2)
        {
            flowByStr[x1.FlowName] = x1;
        }
        // Dedupes directed links by "flow:src->tgt:mode" and lets a "=>" be checked against its
        // reverse.
        var arrowSeqDone = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // Dedupes unordered endpoint pairs; it is shared by the bidirectional and "<|>" branches,
        // so both kinds between the same two works yield one pair.
        var normPairDone = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var arrows2 = graph.arrows;
        for (int aIdx = 0; aIdx < arrows2.Length; aIdx += 1)
        {
            var a1 = arrows2[aIdx];
            var srcPair = new System.Tuple<string, string>("", "");
            var tgtPair = new System.Tuple<string, string>("", "");
            // Both ends of the arrow must be coils owned by some work; other arrows are dropped.
            if (coilToWorkToken.TryGetValue(a1.SourceBit.bitText, out srcPair) && coilToWorkToken.TryGetValue(a1.TargetBit.bitText, out tgtPair))
            {
                var srcFlowWork = srcPair;
                var flowStrOne = srcFlowWork.Item2;
                var srcWorkA = srcFlowWork.Item1;
                var tgtFlowWork = tgtPair;
                var workB = tgtFlowWork.Item2;
                var trgFlowL = tgtFlowWork.Item1;
                // Here srcWorkA and trgFlowL hold flow names and flowStrOne and workB hold work
                // names; only arrows whose two ends share a flow go on.
                if (!(!string.Equals(srcWorkA, trgFlowL)))
                {
                    // An arrow between two coils of the same work produces nothing.
                    if (string.Equals(flowStrOne, workB))
                    {
                        continue;
                    }
                    // The owning flow exists because both works were planned with at least one
                    // call and so their flow was added to flows.
                    var owner2 = flowByStr[srcWorkA];
                    var mode2 = a1.KindCode;
                    if (mode2.Tag == ArrowTagBidirectional)
                    {
                        // The key orders the two work names ordinally, so A→B and B→A map to the
                        // same "Flow:A|B" entry; the pair itself keeps the arrow's direction.
                        var pairKey2 = string.CompareOrdinal(flowStrOne, workB) < 0 ? $"{srcWorkA}:{flowStrOne}|{workB}" : $"{srcWorkA}:{workB}|{flowStrOne}";
                        if (normPairDone.Add(pairKey2))
                        {
                            owner2.EndpointPairs.Add(new System.Tuple<string, string>(flowStrOne, workB));
                        }
                        continue;
                    }
                    // Tag 2 becomes "|>", tag 3 becomes "<|>", and any other tag except 4 (handled
                    // above) becomes "=>".
                    string linkMode2 = mode2.Tag switch
                    {
                        ArrowTagAwaitSpBackward => "|>",
                        ArrowTagAwaitSpOnceForward => "<|>",
                        _ => "=>",
                    };

                    // A "<|>" arrow is stored as an endpoint pair, the same as a bidirectional
                    // one, and never as a link.
                    if (string.Equals(linkMode2, "<|>"))
                    {
                        var pairKeyUnord = string.CompareOrdinal(flowStrOne, workB) < 0 ? $"{srcWorkA}:{flowStrOne}|{workB}" : $"{srcWorkA}:{workB}|{flowStrOne}";
                        if (normPairDone.Add(pairKeyUnord))
                        {
                            owner2.EndpointPairs.Add(new System.Tuple<string, string>(flowStrOne, workB));
                        }
                        continue;
                    }
                    var sigKeyF = $"{srcWorkA}:{flowStrOne}->{workB}:{linkMode2}";
                    var sigKeyB = $"{srcWorkA}:{workB}->{flowStrOne}:=>";
                    // A "=>" from B to A is skipped when "=>" from A to B was already added, so
                    // two plain opposite arrows leave only the first; "|>" links skip this check.
                    if (string.Equals(linkMode2, "=>") && arrowSeqDone.Contains(sigKeyB))
                    {
                        continue;
                    }
                    // An identical link with the same direction and mode is added only once per
                    // flow.
                    if (arrowSeqDone.Add(sigKeyF))
                    {
                        owner2.LinkPlanList.Add(new LinkPlan(flowStrOne, linkMode2, workB));
                    }
                }
            }
        }
    }

    /// <summary>태그 주소가 입력·메모리(%I, %MX, M, P 접두)로 읽을 수 있는 주소인지 판별한다.</summary>
    /// <returns>주소가 있고 입력이거나 그런 접두로 시작하면 <c>true</c>.</returns>
    internal static bool IsReadableTag(NormalizedTag t)
    {
        // A blank address is never readable, even for a tag of input kind.
        if (string.IsNullOrWhiteSpace(t.address))
        {
            return false;
        }
        // Examples: "%IX0.0", "%MX10" and "M100" are readable, and so is any address on an
        // input-kind tag; a "%Q..." address on an output tag is not unless the "P" check below
        // matches.
        if (t.ioKind.Equals(IoKind.In, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer) || t.address.StartsWith("%I", StringComparison.OrdinalIgnoreCase) || t.address.StartsWith("%MX", StringComparison.OrdinalIgnoreCase) || t.address.StartsWith("M", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        return t.address.StartsWith("P", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>가드 신호가 완료 Work의 신호이면 Observe 별칭을 만들고, 아니면 writable 내부 변수 <c>variable.*</c>를 할당한다.</summary>
    /// <returns>Observe 별칭 이름 또는 <c>variable.Name</c> 형태 식</returns>
    internal static string ResolveSignalOperand(List<string> warnings, HashSet<string> usedCtrlMembers, Dictionary<string, string> completionWorkBySensor, List<System.Tuple<string, string>> observeAliases, Dictionary<string, string> obsNameBySymbol, List<string> guardVars, Dictionary<string, string> guardVarBySymbol, string rawVar, string vUnaliased, string vSym, Unit unitVar)
    {
        // Each lookup below tries the raw name, the name with the timer alias removed, and the
        // symbol name, in that order.
        var cw = "";
        Dictionary<string, string> observeAliases2;
        if (completionWorkBySensor.TryGetValue(rawVar, out cw) || completionWorkBySensor.TryGetValue(vUnaliased, out cw) || completionWorkBySensor.TryGetValue(vSym, out cw))
        {
            // A signal that marks a work's completion gets a fresh Obs alias tied to that work,
            // and all three names map to it; TryAdd keeps any alias recorded earlier for a name.
            var aOb = allocUnique(usedCtrlMembers, safeIdent("Obs", vSym));
            observeAliases.Add(new System.Tuple<string, string>(aOb, cw));
            observeAliases2 = obsNameBySymbol;
            observeAliases2.TryAdd(rawVar, aOb);
            observeAliases2 = obsNameBySymbol;
            observeAliases2.TryAdd(vUnaliased, aOb);
            observeAliases2 = obsNameBySymbol;
            observeAliases2.TryAdd(vSym, aOb);
            return aOb;
        }
        var rv = "";
        if (guardVarBySymbol.TryGetValue(rawVar, out rv) || guardVarBySymbol.TryGetValue(vUnaliased, out rv) || guardVarBySymbol.TryGetValue(vSym, out rv))
        {
            // A signal that already has a guard variable reuses it, so later guards on the same
            // signal share one variable.
            return $"variable.{rv}";
        }
        // Otherwise a new Sig variable is allocated, all three names are mapped to it
        // (overwriting), it is added to guardVars, and a warning records the substitution.
        var rvNew = allocUnique(usedCtrlMembers, safeIdent("Sig", vSym));
        observeAliases2 = guardVarBySymbol;
        observeAliases2[rawVar] = rvNew;
        observeAliases2 = guardVarBySymbol;
        observeAliases2[vUnaliased] = rvNew;
        observeAliases2 = guardVarBySymbol;
        observeAliases2[vSym] = rvNew;
        guardVars.Add(rvNew);
        warnings.Add($"가드 신호 '{vSym}' 의 물리/메모리 주소를 확정할 수 없어 writable 내부 변수 'variable.{rvNew}' (초기값 false) 로 대체했습니다.");
        return $"variable.{rvNew}";
    }

    /// <summary>신호가 대상 Work로 들어오는 선행 Work의 완료 신호인지 판별한다.</summary>
    /// <returns>신호의 완료 Work가 대상 Work의 선행 Work 집합에 있으면 <c>true</c>.</returns>
    internal static bool IsCompletionInSequence(FSharpFunc<string, string> resolveName, Dictionary<string, string> tonSensorAlias, Dictionary<string, string> completionWorkBySensor, Dictionary<string, HashSet<string>> incomingSeqByWork, string tgtWorkKey, string v)
    {
        // The signal is looked up as given, with its timer alias removed, and as the resolved
        // symbol of that unaliased name.
        var vUnaliasedOb = ResolveTonSensorKey(resolveName, tonSensorAlias, v);
        var vSymOb = resolveName.Invoke(vUnaliasedOb);
        HashSet<string> prevWorks = null;
        // A target work with no incoming sequence entry never counts a signal as a predecessor
        // completion.
        if (incomingSeqByWork.TryGetValue(tgtWorkKey, out prevWorks))
        {
            var workOfOb = "";
            if (completionWorkBySensor.TryGetValue(v, out workOfOb) || completionWorkBySensor.TryGetValue(vUnaliasedOb, out workOfOb) || completionWorkBySensor.TryGetValue(vSymOb, out workOfOb))
            {
                // True only when the signal completes some work and that work is in the target's
                // incoming set.
                return prevWorks.Contains(workOfOb);
            }
            return false;
        }
        return false;
    }

    /// <summary>코일 조건에서 대상 Work의 선행 Work 완료 신호를 다루는 필터 함수를 만든다.</summary>
    internal static FSharpFunc<CoilCondition, FSharpOption<CoilCondition>> CreateSequenceGuard(FSharpFunc<string, string> resolveName, Dictionary<string, string> tonSensorAlias, Dictionary<string, string> completionWorkBySensor, Dictionary<string, HashSet<string>> incomingSeqByWork, string tgtWorkKey)
    {
        // Bundles the same lookups and target work key into a SequenceGuardFilter, which is
        // returned as an F# function from a coil condition to an optional condition.
        return new SequenceGuardFilter(resolveName, tonSensorAlias, completionWorkBySensor, incomingSeqByWork, tgtWorkKey);
    }

    /// <summary>DS#2 v2 생성 결과 — 텍스트, 이름, 개수, 진단 정보.</summary>
    [global::System.Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class Ds2V2EmitResult : global::System.IEquatable<Ds2V2Emitter.Ds2V2EmitResult>, global::System.Collections.IStructuralEquatable
    {
        /// <summary>
        /// The record's backing fields are hidden from the debugger; Ds2Text and ProjectName expose
        /// the first two, and the CompilationMapping indexes give the record field order.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string ds2Text;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string projectName;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string controllerName;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int deviceCount;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int flowCount;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int coilCount;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int callCount;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int arrowCount;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<Diagnostic> diagnostics;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<string> errors;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<string> unresolvedNames;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpOption<SdfDocument> parsedSdfOpt;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal global::System.Collections.Generic.Dictionary<string, string> nameMap;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Ds2Text
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return ds2Text;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string ProjectName
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return projectName;
            }
        }
    }
    /// <summary>기본 옵션으로 <c>emitWithRevIdea</c>를 호출해 DS#2 v2 결과를 생성한다.</summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1 })]
    public static Ds2V2EmitResult emit(string projectName, LsplcParseResult parseResult, CausalGraph graph, FSharpList<Ds2CsvEmitter.CsvRow> csvRows, IoTagSidecarEmitter.IoTagPair[] ioPairs, FSharpOption<Dictionary<string, int>> durationsOpt)
    {
        // Runs the full emitter with an empty rung sequence, EmitDefaults.Instance, an empty pair
        // array and an empty string list, and passes the durations option through unchanged.
        return emitWithRevIdea(projectName, parseResult, graph, csvRows, ioPairs, durationsOpt, Microsoft.FSharp.Collections.SeqModule.Empty<System.Tuple<string, FSharpList<Rung>>>(), EmitDefaults.Instance, System.Array.Empty<System.Tuple<string, string>>(), FSharpList<string>.Empty);
    }
}
