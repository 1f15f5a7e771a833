using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Melronor.Core;
using Melronor.PlcReverse.Graph;
using Melronor.PlcReverse.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Exporters;

public static partial class Ds2V2Emitter
{
    /// <summary>Reserves a member name in the set; a taken name gets "_2", "_3", ... appended.</summary>
    internal static string allocUnique(HashSet<string> used, string name)
    {
        if (used.Add(name))
            return name;
        int n = 2;
        while (!used.Add($"{name}_{n}"))
            n++;
        return $"{name}_{n}";
    }

    /// <summary>A negated contact names a mutex partner of the coil (as written or resolved).</summary>
    internal static bool IsMutexPartner(FSharpFunc<string, string> resolveName, HashSet<string> mutexSet, string w)
    {
        return mutexSet.Contains(w) || mutexSet.Contains(resolveName.Invoke(w));
    }

    /// <summary>Sort score of a device: the number of calls it got.</summary>
    internal static int DeviceSortScore(Dictionary<string, int> devCallCount, DevicePlan d)
    {
        return devCallCount.TryGetValue(d.name, out int n) ? n : 0;
    }

    /// <summary>
    /// A contact is the paired feedback of a coil when it is not the coil itself and its tag is
    /// the input the coil's output is paired with, or an input of the same device.
    /// </summary>
    internal static bool IsPairedCandidate(FSharpFunc<string, string> resolveName, Dictionary<string, string> inPairByOut, Dictionary<string, NormalizedTag> tagByKey, Dictionary<string, string> tonSensorAlias, string coilRaw, string cand)
    {
        string alias = ResolveTonSensorAlias(resolveName, tonSensorAlias, cand);
        string key = resolveName.Invoke(alias);
        if (cand.Equals(coilRaw, StringComparison.OrdinalIgnoreCase) || key.Equals(resolveName.Invoke(coilRaw), StringComparison.OrdinalIgnoreCase))
            return false;
        FSharpOption<NormalizedTag> candTag = resolveTagInfo(tagByKey, key) ?? resolveTagInfo(tagByKey, alias);
        if (candTag == null)
            return false;
        NormalizedTag ct = candTag.Value;
        FSharpOption<NormalizedTag> coilTag = resolveTagInfo(tagByKey, coilRaw);
        string paired;
        if ((inPairByOut.TryGetValue(coilRaw, out paired) || (coilTag != null && inPairByOut.TryGetValue(coilTag.Value.address, out paired)))
            && (paired.Equals(ct.address, StringComparison.OrdinalIgnoreCase) || paired.Equals(ct.originalSymbol, StringComparison.OrdinalIgnoreCase)))
            return true;
        return coilTag != null && !string.IsNullOrWhiteSpace(coilTag.Value.deviceAlias)
            && ct.ioKind.Equals(IoKind.In, LanguagePrimitives.GenericEqualityComparer)
            && coilTag.Value.deviceAlias.Equals(ct.deviceAlias, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>CallPlan order after DevName, ApiName and OutAddr: InAddr, contact, sensing, keys, comment.</summary>
    internal static int CompareCallPlanRest(CallPlan @this, CallPlan obj, Unit unitVar)
    {
        return CompareCallPlanRestWithComparer(LanguagePrimitives.GenericComparer, @this, obj, unitVar);
    }

    internal static int CompareCallPlanRestWithComparer(IComparer comp, CallPlan @this, CallPlan obj, Unit unitVar)
    {
        int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.InAddr2, obj.InAddr2);
        if (c != 0) return c;
        c = @this.ContactNcFlag.CompareTo(obj.ContactNcFlag);
        if (c != 0) return c;
        c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.SensingMsValue, obj.SensingMsValue);
        if (c != 0) return c;
        c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.RawKeyList, obj.RawKeyList);
        if (c != 0) return c;
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.CommentText, obj.CommentText);
    }

    private static string Ds2Str(string s) => "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

    /// <summary>
    /// DS#2 v2 text of the lifted model: one active controller system whose flows hold the
    /// station works (calls to device APIs with their output/input addresses, when-guards from
    /// the coil conditions, durations) and the arrow links and pairs, plus one passive system per
    /// device with a work and an api per action. The text is parsed back and analysed; its
    /// diagnostics and errors, and CAPABILITY_UNSUPPORTED warnings, go into the result.
    /// </summary>
    public static Ds2V2EmitResult emitWithRevIdea(string projectName, LsplcParseResult parseResult, CausalGraph graph, FSharpList<Ds2CsvEmitter.CsvRow> csvRows, IoTagSidecarEmitter.IoTagPair[] ioPairs, FSharpOption<Dictionary<string, int>> durationsOpt, IEnumerable<Tuple<string, FSharpList<Rung>>> rungsByPou, FSharpFunc<string, string> resolveName, Tuple<string, string>[] tonSensorPairs, FSharpList<string> extraWarnings)
    {
        var warnings = new List<string>(extraWarnings);
        var tagByKey = new Dictionary<string, NormalizedTag>(StringComparer.OrdinalIgnoreCase);
        foreach (NormalizedTag t in parseResult.GlobalTagList)
        {
            if (!string.IsNullOrWhiteSpace(t.originalSymbol)) tagByKey.TryAdd(t.originalSymbol, t);
            if (!string.IsNullOrWhiteSpace(t.address)) tagByKey.TryAdd(t.address, t);
        }
        var tonSensorAlias = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (Tuple<string, string> p in tonSensorPairs)
            tonSensorAlias.TryAdd(p.Item1, p.Item2);
        var inPairByOut = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (Ds2CsvEmitter.CsvRow r in csvRows)
            if (!string.IsNullOrWhiteSpace(r.rowOutAddress) && !string.IsNullOrWhiteSpace(r.rowInAddress))
                inPairByOut.TryAdd(r.rowOutAddress, r.rowInAddress);
        foreach (IGrouping<string, IoTagSidecarEmitter.IoTagPair> g in ioPairs.GroupBy(p => p.pairCallPath))
        {
            var outP = g.FirstOrDefault(p => p.pairDirection.StartsWith("O", StringComparison.OrdinalIgnoreCase));
            var inP = g.FirstOrDefault(p => p.pairDirection.StartsWith("I", StringComparison.OrdinalIgnoreCase));
            if (outP != null && inP != null && !string.IsNullOrWhiteSpace(outP.pairAddress) && !string.IsNullOrWhiteSpace(inP.pairAddress))
                inPairByOut.TryAdd(outP.pairAddress, inP.pairAddress);
        }
        var mergedDurations = durationsOpt == null ? new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase) : new Dictionary<string, int>(durationsOpt.Value, StringComparer.OrdinalIgnoreCase);
        var sensorDebounceMs = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        var discoveredInByCoil = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        var coilInfoByKey = new Dictionary<string, RevIdeaCoilInfo>(StringComparer.OrdinalIgnoreCase);
        foreach (Tuple<string, FSharpList<Rung>> pou in rungsByPou)
            foreach (Rung.CoilRung coil in pou.Item2.OfType<Rung.CoilRung>())
            {
                string coilSym = resolveName.Invoke(coil._bit);
                CollectSensorDebounce(resolveName, inPairByOut, tagByKey, discoveredInByCoil, sensorDebounceMs, tonSensorAlias, coil._bit, coilSym, coil._cond);
                if (!CoilConditionModule.isAlwaysTrue(coil._cond))
                    coilInfoByKey.TryAdd(coil._bit, new RevIdeaCoilInfo(FSharpOption<CoilCondition>.Some(coil._cond), null, null));
            }

        var usedSystems = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        string projName = safeIdent("Project", projectName);
        string controllerName = allocUnique(usedSystems, safeIdent("Ctrl", projectName + "_Ctrl"));
        var devices = new List<DevicePlan>();
        var devMap = new Dictionary<string, DevicePlan>(StringComparer.OrdinalIgnoreCase);
        var flows = new List<FlowPlan>();
        var usedCtrlMembers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var workRevByKey = new Dictionary<string, RevIdeaCoilInfo>(StringComparer.OrdinalIgnoreCase);
        EmitFlows(graph, resolveName, usedSystems, tagByKey, inPairByOut, tonSensorAlias, sensorDebounceMs, new Dictionary<string, Tuple<string, string>>(StringComparer.OrdinalIgnoreCase), mergedDurations, discoveredInByCoil, coilInfoByKey, devices, devMap, flows, usedCtrlMembers, workRevByKey, null);

        // Guards: the coil condition without its own hold contacts, its operands as observes of
        // readable tags or as writable variables.
        var observes = new List<Tuple<string, string, bool, FSharpOption<int>>>();
        var observeAliases = new List<Tuple<string, string>>();
        var obsNameBySymbol = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        var guardVars = new List<string>();
        var guardVarBySymbol = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        var resolveRef = new ObservedNameResolver(resolveName, warnings, tagByKey, tonSensorAlias, sensorDebounceMs, usedCtrlMembers, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase), observes, observeAliases, new HashSet<string>(StringComparer.OrdinalIgnoreCase), obsNameBySymbol, guardVars, guardVarBySymbol);
        var noOwnFb = FSharpFunc<string, bool>.FromConverter(_ => false);
        var remapped = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        var body = new StringBuilder();
        int workCount = 0, callCount = 0;
        foreach (FlowPlan flow in flows)
        {
            body.Append("    flow ").Append(flow.FlowName).Append(" {\n");
            foreach (WorkPlan work in flow.WorkPlanList)
            {
                workCount++;
                var lines = new List<string>();
                if (work.DurationMsValue != null && work.DurationMsValue.Value > 0)
                    lines.Add("duration " + work.DurationMsValue.Value.ToString(CultureInfo.InvariantCulture) + "ms;");
                if (workRevByKey.TryGetValue($"{flow.FlowName}.{work.WorkName}", out RevIdeaCoilInfo rev) && rev.whenCondOpt != null)
                {
                    string coilRaw = work.CallList.Count > 0 && !work.CallList[0].RawKeyList.IsEmpty ? work.CallList[0].RawKeyList.Head : work.WorkName;
                    FSharpOption<CoilCondition> stripped = stripHoldCond(resolveName, new HashSet<string>(StringComparer.OrdinalIgnoreCase), noOwnFb, coilRaw, resolveName.Invoke(coilRaw), rev.whenCondOpt.Value);
                    FSharpOption<string> when = stripped == null ? null : formatCoilCondition(resolveRef, stripped.Value);
                    if (when != null && !string.IsNullOrWhiteSpace(when.Value))
                        lines.Add("when " + when.Value + ";");
                }
                foreach (CallPlan call in work.CallList)
                {
                    callCount++;
                    var io = new List<string>();
                    if (call.OutAddr2 != null)
                        io.Add("output bool at " + Ds2Str(call.OutAddr2.Value) + " = true;");
                    if (call.InAddr2 != null)
                        io.Add("input bool at " + Ds2Str(call.InAddr2.Value) + " == true;");
                    lines.Add(io.Count == 0 ? $"{call.DevName2}.{call.ApiName2};" : $"{call.DevName2}.{call.ApiName2} {{ {string.Join(" ", io)} }};");
                    foreach (string key in call.RawKeyList)
                        remapped.TryAdd(key, $"{flow.FlowName}.{work.WorkName}.{call.DevName2}.{call.ApiName2}");
                }
                body.Append("      work ").Append(work.WorkName);
                if (lines.Count == 0)
                    body.Append(";\n");
                else
                    body.Append(" {\n").Append(string.Concat(lines.Select(l => "        " + l + "\n"))).Append("      }\n");
            }
            foreach (LinkPlan link in flow.LinkPlanList)
                body.Append("      ").Append(link.SrcWorkName).Append(' ').Append(link.OpTextValue).Append(' ').Append(link.TgtWorkName).Append(";\n");
            foreach (Tuple<string, string> pair in flow.EndpointPairs)
                body.Append("      ").Append(pair.Item1).Append(" <|> ").Append(pair.Item2).Append(";\n");
            body.Append("    }\n");
        }

        var sb = new StringBuilder();
        sb.Append("ds2 v2;\n");
        sb.Append("project ").Append(projName).Append(" {\n");
        sb.Append("  active ").Append(controllerName).Append(";\n");
        sb.Append("  system ").Append(controllerName).Append(" {\n");
        foreach (string v in guardVars)
            sb.Append("    variable bool ").Append(v).Append(" = false;\n");
        foreach (Tuple<string, string, bool, FSharpOption<int>> o in observes)
            sb.Append("    observe ").Append(o.Item1).Append(": bool at ").Append(Ds2Str(o.Item2)).Append(";\n");
        sb.Append(body);
        sb.Append("  }\n");
        foreach (DevicePlan dev in devices)
        {
            FSharpOption<Tuple<string, string>> pair = findOppositePair(dev.apis);
            sb.Append("  system ").Append(dev.name).Append(" {\n    flow Main {\n");
            foreach (string api in dev.apis)
                sb.Append("      work ").Append(api).Append(";\n");
            if (pair != null)
                sb.Append("      ").Append(pair.Value.Item1).Append(" <|> ").Append(pair.Value.Item2).Append(";\n");
            sb.Append("    }\n");
            foreach (string api in dev.apis)
                sb.Append("    api ").Append(api).Append(" = Main.").Append(api).Append(";\n");
            sb.Append("  }\n");
        }
        sb.Append("}\n");
        string ds2Text = sb.ToString();

        Tuple<SdfDocument, FSharpList<Diagnostic>> analysed = CoreEngine.parseAndAnalyzeDs2(ds2Text);
        FSharpList<Diagnostic> diagnostics = ListModule.Append(analysed.Item2, ListModule.Map(new UnsupportedCapabilityDiagnostic(projName), ListModule.Filter(UnsupportedCapabilityMatcher.Instance, SeqModule.ToList(warnings))));
        FSharpList<string> errors = ListModule.Map(DiagnosticLineFormatter.Instance, ListModule.Filter(ErrorSeverityFilter.Instance, analysed.Item2));
        FSharpOption<SdfDocument> parsedSdfOpt = analysed.Item1 != null && errors.IsEmpty ? FSharpOption<SdfDocument>.Some(analysed.Item1) : null;
        return new Ds2V2EmitResult(ds2Text, projName, controllerName, devices.Count, flows.Count, workCount, callCount, observes.Count, diagnostics, errors, SeqModule.ToList(warnings.Distinct()), parsedSdfOpt, remapped);
    }
}
