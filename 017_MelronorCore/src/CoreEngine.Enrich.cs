using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

// buildEnrichedSdfMetadata: called by the AAS packager (005), the snapshot builder (013) and the
// host (002) and held by no file; written from the EnrichedSdfMetadata / SdfPlatformSeal records
// and what those callers read from them (seal hashes, layer values, element UID table).
public static partial class CoreEngine
{
    /// <summary>
    /// The platform seal and the enrichment layers (L1 counts, L2 runtime budgets, L3 baselines,
    /// L4 twin/AAS specs, element UIDs, L5 slots) of a compiled document. All hashes are
    /// "sha256:" + lowercase hex (dtq); the source hash is taken over the text with CRLF as LF,
    /// the same form rebindSdfWithMeta compares a sidecar against.
    /// </summary>
    public static EnrichedSdfMetadata buildEnrichedSdfMetadata(string rawSource, SdfDocument sdf, int scanPeriodMs)
    {
        string source = rawSource ?? "";
        int scan = Math.Max(1, scanPeriodMs);
        ProjectDecl project = sdf.Project;

        int flows = 0, works = 0, links = 0, mutexes = 0, zoneMutexes = 0;
        // The cycle time is the critical path over the causal links (all but ExplicitReset), as
        // the timing report's CPM takes it; each Work on the path is one scan hop (the entry
        // commit, then one per link) and completes on a scan boundary.
        var durations = new Dictionary<string, long>();
        var scopedLinks = new List<Tuple<string, string, CausalLink>>();
        void countWorks(string scope, string systemScope, FSharpList<WorkDecl> declared, FSharpList<WorkDecl> unrolled, FSharpList<CausalLink> scopeLinks)
        {
            foreach (WorkDecl w in unrolled.TailOrNull == null ? declared : unrolled)
            {
                works++;
                durations[scope + w.Name] = Math.Max(0, (long)w.DurationMs);
            }
            foreach (CausalLink l in scopeLinks) if (!l.Op.IsExplicitReset) scopedLinks.Add(Tuple.Create(scope, systemScope, l));
        }
        foreach (SystemDecl s in project.Systems)
        {
            countWorks(s.Name + ".", s.Name + ".", s.Works, s.UnrolledWorks, s.Links);
            links += s.Links.Length;
            mutexes += s.Mutexes.Length;
            zoneMutexes += s.ZoneMutexes.Length;
            foreach (FlowDecl f in s.Flows)
            {
                flows++;
                countWorks(s.Name + "." + f.Name + ".", s.Name + ".", f.Works, f.UnrolledWorks, f.Links);
                links += f.Links.Length;
                mutexes += f.Mutexes.Length;
                zoneMutexes += f.ZoneMutexes.Length;
            }
        }
        var preds = new Dictionary<string, List<string>>();
        string resolve(Tuple<string, string, CausalLink> sl, EndpointItem e) =>
            durations.ContainsKey(sl.Item1 + e.Ref) ? sl.Item1 + e.Ref : durations.ContainsKey(sl.Item2 + e.Ref) ? sl.Item2 + e.Ref : null;
        foreach (var sl in scopedLinks)
            foreach (EndpointItem a in sl.Item3.Source.Items)
                foreach (EndpointItem b in sl.Item3.Target.Items)
                    if (resolve(sl, a) is string from && resolve(sl, b) is string to)
                    {
                        if (!preds.ContainsKey(to)) preds[to] = new List<string>();
                        preds[to].Add(from);
                    }
        // (nominal, scan-quantized) finish of each Work along its latest-finishing predecessor; a
        // link back into the path being walked is left out, as the CPM's acyclic fallback does.
        var finish = new Dictionary<string, Tuple<long, long>>();
        var onPath = new HashSet<string>();
        Tuple<long, long> finishOf(string id)
        {
            if (finish.TryGetValue(id, out var known)) return known;
            onPath.Add(id);
            var best = Tuple.Create(0L, 0L);
            if (preds.TryGetValue(id, out var ps))
                foreach (string p in ps)
                    if (!onPath.Contains(p) && finishOf(p) is var f && (f.Item1 > best.Item1 || (f.Item1 == best.Item1 && f.Item2 > best.Item2))) best = f;
            onPath.Remove(id);
            long d = durations[id];
            return finish[id] = Tuple.Create(best.Item1 + d, best.Item2 + (d + scan - 1) / scan * scan + scan);
        }
        var critical = durations.Keys.Select(finishOf).DefaultIfEmpty(Tuple.Create(0L, 0L)).OrderByDescending(t => t.Item1).ThenByDescending(t => t.Item2).First();
        int nominal = (int)Math.Min(int.MaxValue, critical.Item1);
        int quantized = (int)Math.Min(int.MaxValue, critical.Item2);

        // Lock-free runtime budgets: one pinned slot per Work and per causal edge, command ring
        // sized for every Work twice, event ring for every Work and edge twice (powers of two).
        int pow2(int n) { int p = 16; while (p < n && p < (1 << 30)) { p <<= 1; } return p; }
        int cmdRing = pow2(2 * works);
        int eventRing = pow2(2 * (works + links));
        int heapBytes = (int)Math.Min(int.MaxValue, 64L * works + 32L * links + 16L * (cmdRing + eventRing));

        FSharpList<ElementUidEntry> elements = collectElementEntries(sdf);
        string canonical = dtq(sdfToDs2Text(sdf));
        string semanticHash = dtq(string.Join("\n", elements.Select(e => e.Kind + "|" + e.QualifiedName + "|" + e.Uid + "|" + e.ArbitrationKey)));
        string modelRevision = "rev-" + canonical.Replace("sha256:", "").Substring(0, 8);

        bool isV2 = string.Equals(sdf.LanguageVersion, "ds2/v2");
        string specId = "MELRONOR-SDF-SEAL-1";
        string specVersion = isV2 ? "DS2-SPEC-V2.0" : "DS2-SPEC-V1.1";
        string sourceSha = dtq(source.Replace("\r\n", "\n"));
        string sourceDs2Sha = dtq(source);
        string normalizedSha = dtq(source.TrimStart('\uFEFF').Replace("\r\n", "\n"));
        string sealDigest = dtq(string.Join("|", specId, specVersion, sourceSha, canonical, semanticHash, scan.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        string sealHash = dtq(string.Join("|", specId, "model.ds2", "DS2_TO_SDF", "true", "REGENERATE_FROM_DS2", "Melronor.Core", specVersion, sourceSha, sourceDs2Sha, normalizedSha, canonical, sealDigest));
        var seal = new SdfPlatformSeal(specId, "model.ds2", "DS2_TO_SDF", true, "REGENERATE_FROM_DS2", "Melronor.Core", specVersion, sourceSha, sourceDs2Sha, normalizedSha, canonical, sealDigest, sealHash);

        string uid = project.Uid ?? "";
        FSharpList<string> submodels = ListModule.OfSeq(new[]
        {
            "urn:melronor:sm:SequenceControlData:" + uid,
            "urn:melronor:sm:RuntimeBudget:" + uid,
            "urn:melronor:sm:DigitalTwinBinding:" + uid,
        });
        FSharpList<string> slots = ListModule.OfSeq(new[] { "L5.slot.0", "L5.slot.1", "L5.slot.2", "L5.slot.3" });

        return new EnrichedSdfMetadata(seal, semanticHash, modelRevision, project.Systems.Length, flows, works, links, mutexes, zoneMutexes,
            sdf.Minted4IdRegistry.Length, nominal, quantized, Math.Max(0, quantized - nominal), works, links, cmdRing, eventRing, heapBytes,
            1.0, 1.0, "watchdogMs = max(3 * scanPeriodMs, 2 * durationMs)", "scan-synchronous; one twin frame per PLC scan",
            "AAS V3 repository; submodels keyed by project UID", "linear", submodels, elements, "additive-only; fields are never removed or renamed", slots);
    }
}
