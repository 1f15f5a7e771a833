using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Runtime;

public static partial class RuntimeEngine {
    /// <summary>
    /// Static shadow diagnostics of the IR: one WorkShadowDiag per work from its declared timing
    /// (no observed durations, so every figure is the synthetic fallback), the per-system omega
    /// mean and the three conservation checks.
    /// </summary>
    public static ShadowDiagnosticsReport evaluateShadowDiagnostics(ControlProjectIr ir) {
        var observed = MapModule.Empty<string, FSharpList<int>>();
        FSharpMap<string, int> systemKmByName = MapModule.OfList(ListModule.Map(new MinimumDurationByName(observed),
            ListModule.GroupBy(SystemNameSelector.Instance, ir.Works)));
        var inEdgeCounts = new Dictionary<string, int>(StringComparer.Ordinal);
        var outEdgeCounts = new Dictionary<string, int>(StringComparer.Ordinal);
        // Reset edges carry no product, so only forward edges count as stations' in/out flow.
        foreach (var e in ir.Edges.Where(e => !e.IsReset)) {
            foreach (var s in e.Sources) { outEdgeCounts.TryGetValue(s.Ref, out int n); outEdgeCounts[s.Ref] = n + 1; }
            foreach (var t in e.Targets) { inEdgeCounts.TryGetValue(t.Ref, out int n); inEdgeCounts[t.Ref] = n + 1; }
        }
        FSharpList<Tuple<string, int, int, WorkShadowDiag>> entries = ListModule.MapIndexed(
            new ShadowDiagBuilder(observed, systemKmByName, inEdgeCounts, outEdgeCounts), ir.Works);
        FSharpList<WorkShadowDiag> works = ListModule.Map(DiagItemExtractor.Instance, entries);
        FSharpList<double> groupMeans = ListModule.Map(MeanDriftOverPeak.Instance, ListModule.GroupBy(SystemNameExtractor.Instance, entries));
        double omegaGroupMean = groupMeans.IsEmpty ? 1.0 : Math.Round(ListModule.Average(groupMeans), 6);
        double phiCirculationGlobal = works.IsEmpty ? 1.0 : Math.Round(works.Average(d => d.OmegaRawValue), 6);
        bool chargePass = ListModule.ForAll(ZeroFaultFilter.Instance, works);
        bool diagonalPass = ListModule.ForAll(UnitDriftFilter.Instance, works);
        bool dominancePass = ListModule.ForAll(StableHealthyFilter.Instance, works);
        FSharpList<IrWork> floored = ListModule.OfSeq(ir.Works.Zip(works, (w, d) => Tuple.Create(w, d))
            .Where(p => FlaggedDiagFilter.Instance.Invoke(p.Item2)).Select(p => p.Item1));
        bool floorApplied = !floored.IsEmpty;
        string floorNote = floorApplied
            ? "Declared durations of 100 ms or less were floored to 100 ms: " + string.Join(", ", floored.Select(w => w.Id))
            : "";
        string patch = string.Join("\n", ListModule.Map(WorkLabelFormatter.Instance, floored));
        string systemName = ir.ActiveSystems.IsEmpty ? ir.ProjectName : ir.ActiveSystems.Head;
        return new ShadowDiagnosticsReport(
            "EVDAZA Omega", "EVDAZA-SHADOW-DIAG-1", "IR_STATIC", "WORK_TIMING", "IR_DECLARED_DURATIONS",
            works.Length, true, floorApplied, floorNote, systemName,
            chargePass && diagonalPass && dominancePass,
            omegaGroupMean, phiCirculationGlobal, chargePass, diagonalPass, dominancePass, works, patch);
    }
}
