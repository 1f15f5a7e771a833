/*
 * Builds a per-system index over a control project IR, plus helpers for stable system UIDs and
 * physical I/O checks. buildIrSystemIndex first indexes works by id and records which systems own
 * each work id or source name. Later passes use those tables to assign API declarations, edge
 * groups and I/O binding entries to systems. Entries without a direct system name are placed by
 * scope or qualified-id prefix through tryExtractOwnerPrefix, and I/O entries fall back to a
 * default owner. Mutable List buckets are collected during the walk and copied into F# lists by
 * freezeBucketDict before the IrSystemIndex is returned.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Aas;

public static partial class AasType2Model
{
    /// <summary>プロジェクト UID とシステム名から SHA-256 による安定したシステム UID を導出する。</summary>
    internal static string computeStableSystemUid(string projectUid, string sName)
    {
        // Blank or whitespace inputs fall back to "default" and "Main", and surrounding whitespace
        // is trimmed, so " P1 " and "P1" yield the same UID.
        var basePart = string.IsNullOrWhiteSpace(projectUid) ? "default" : projectUid.Trim();
        var sPart = string.IsNullOrWhiteSpace(sName) ? "Main" : sName.Trim();
        // The versioned prefix is part of the hashed text, so changing it changes every derived
        // UID.
        string payload = $"melronor-system-uid/2.0:{basePart}:{sPart}";
        var hash = SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(payload));
        var hex = Convert.ToHexString(hash).ToLowerInvariant();
        // Only the first 12 hex characters (48 bits of the digest) are kept, so the result is
        // always "sys_" followed by 12 lowercase hex digits.
        return "sys_" + hex.Substring(0, 12);
    }

    /// <summary>物理アドレスの判定: 存在 + 非空 + non-"writable" literal。</summary>
    internal static bool isRealPhysicalAddressOpt(FSharpOption<string> addrOpt)
    {
        // An F# None option is null at runtime, so this is the absent-address case.
        if (addrOpt == null) return false;
        var trimmed = addrOpt.Value.Trim();
        if (string.IsNullOrEmpty(trimmed)) return false;
        // Example: "  Writable " trims to a literal that matches case-insensitively and is
        // rejected, while "%IX0.0" counts as a real address.
        return !string.Equals(trimmed, "writable", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Work が I/O 仕様を持つか、物理 I/O を持つ call binding を持つかを判定する。</summary>
    internal static bool hasRealIoOnWork(IrWork iw) =>
        !SeqModule.IsEmpty(iw.IoSpecs) ||
        ListModule.Exists(CallSpecPhysicalChecker.SharedPhysicalCheck, iw.CallBindings);

    /// <summary>スコープ名または修飾 ID から所有システム名を取り出す。</summary>
    internal static FSharpOption<string> tryExtractOwnerPrefix(HashSet<string> allSysSet, FSharpList<string> allSysNames, string qualifiedOrScope)
    {
        // Null or empty input yields None.
        if (string.IsNullOrEmpty(qualifiedOrScope)) return null;
        // An exact system name is tried before any dot splitting, so a system whose name itself
        // contains a dot still matches as a whole.
        if (allSysSet.Contains(qualifiedOrScope)) return FSharpOption<string>.Some(qualifiedOrScope);
        int dot = qualifiedOrScope.IndexOf('.');
        if (dot > 0)
        {
            // Only the text before the first dot is tried; for example, "Line1.Conveyor.Motor"
            // gives "Line1" when Line1 is a known system.
            var prefix = qualifiedOrScope.Substring(0, dot);
            if (allSysSet.Contains(prefix)) return FSharpOption<string>.Some(prefix);
            // When the first segment is not a system, the name list is searched in order with
            // ScopePrefixMatcher and its first hit is returned.
            return ListModule.TryFind(new ScopePrefixMatcher(qualifiedOrScope), allSysNames);
        }
        // No dot, or a dot at position 0, yields None.
        return null;
    }

    /// <summary>バケット辞書の値 List を F# list に固定する。</summary>
    internal static Dictionary<string, FSharpList<T>> freezeBucketDict<T>(Dictionary<string, List<T>> d)
    {
        // The copy always uses ordinal key comparison, whatever comparer the source dictionary
        // had.
        var frozen = new Dictionary<string, FSharpList<T>>(d.Count, StringComparer.Ordinal);
        foreach (var kv in d)
        {
            frozen[kv.Key] = SeqModule.ToList(kv.Value);
        }
        return frozen;
    }

    /// <summary>
    /// Records that system sn owns key k. Each key maps to a set, so a key shared by works in
    /// several systems collects all of them and repeats collapse. Null or empty keys are ignored.
    /// </summary>
    internal static void AddSystemUnderKey(Dictionary<string, HashSet<string>> workSystemsByIdOrName, string k, string sn)
    {
        if (string.IsNullOrEmpty(k)) return;
        HashSet<string> set;
        if (!workSystemsByIdOrName.TryGetValue(k, out set))
        {
            set = new HashSet<string>(StringComparer.Ordinal);
            workSystemsByIdOrName[k] = set;
        }
        set.Add(sn);
    }

    /// <summary>
    /// Adds to owners every system registered under the referenced id or name; a None ref or an
    /// unknown key adds nothing.
    /// </summary>
    internal static void CollectOwnersByRef(Dictionary<string, HashSet<string>> workSystemsByIdOrName, HashSet<string> owners, FSharpOption<string> refOpt)
    {
        if (refOpt == null) return;
        HashSet<string> systems;
        if (workSystemsByIdOrName.TryGetValue(refOpt.Value, out systems))
        {
            foreach (var s in systems) owners.Add(s);
        }
    }

    /// <summary>
    /// IR を 1 回走査し、システム別の索引 (Work / 変数 / Observe / API / エッジ / I/O バインディング / Mutex) を構築する。
    /// バケット辞書の値 List は F# list に固定して返す。
    /// </summary>
    [CompilationArgumentCounts(new[] { 1, 1 })]
    internal static IrSystemIndex buildIrSystemIndex(FSharpList<string> allSysNames, ControlProjectIr ir)
    {
        var allSysSet = new HashSet<string>(allSysNames, StringComparer.Ordinal);

        // Works must be indexed first because workById and workSystemsByIdOrName feed the API,
        // edge and I/O passes below. The id-to-system table's capacity is doubled because each
        // work registers under both its Id and its SourceName.
        var workById = new Dictionary<string, IrWork>(ir.Works.Length, StringComparer.Ordinal);
        var workIds = new HashSet<string>(ir.Works.Length, StringComparer.Ordinal);
        var worksRaw = new Dictionary<string, List<IrWork>>(allSysNames.Length, StringComparer.Ordinal);
        var workSystemsByIdOrName = new Dictionary<string, HashSet<string>>(ir.Works.Length * 2, StringComparer.Ordinal);
        {
            var theWorks = ir.Works;
            var tw = theWorks.TailOrNull;
            // F# lists are walked by hand: the empty list is the only node whose TailOrNull is
            // null, so the body runs once per element, reading HeadOrDefault before advancing.
            while (tw != null)
            {
                var iw = theWorks.HeadOrDefault;
                // A later work with a duplicate Id replaces the earlier one in this map, while
                // both still go into their system bucket.
                workById[iw.Id] = iw;
                workIds.Add(iw.Id);
                List<IrWork> bucket;
                if (!worksRaw.TryGetValue(iw.SystemName, out bucket)) { bucket = new(); worksRaw[iw.SystemName] = bucket; }
                bucket.Add(iw);
                AddSystemUnderKey(workSystemsByIdOrName, iw.Id, iw.SystemName);
                // Registering the source name as well lets API command and shortcut refs resolve
                // by either form.
                AddSystemUnderKey(workSystemsByIdOrName, iw.SourceName, iw.SystemName);
                theWorks = tw; tw = theWorks.TailOrNull;
            }
        }

        var varsRaw = new Dictionary<string, List<VariableDecl>>(allSysNames.Length, StringComparer.Ordinal);
        {
            var theVars = ir.Variables;
            var tv = theVars.TailOrNull;
            while (tv != null)
            {
                var scoped = theVars.HeadOrDefault;
                List<VariableDecl> bucket;
                // Variables and observes are bucketed by their own SystemName without checking it
                // against allSysNames.
                if (!varsRaw.TryGetValue(scoped.SystemName, out bucket)) { bucket = new(); varsRaw[scoped.SystemName] = bucket; }
                bucket.Add(scoped.Declaration);
                theVars = tv; tv = theVars.TailOrNull;
            }
        }

        var observesRaw = new Dictionary<string, List<ObserveDecl>>(allSysNames.Length, StringComparer.Ordinal);
        {
            var theObs = ir.Observes;
            var to = theObs.TailOrNull;
            while (to != null)
            {
                var scoped = theObs.HeadOrDefault;
                List<ObserveDecl> bucket;
                if (!observesRaw.TryGetValue(scoped.SystemName, out bucket)) { bucket = new(); observesRaw[scoped.SystemName] = bucket; }
                bucket.Add(scoped.Declaration);
                theObs = to; to = theObs.TailOrNull;
            }
        }

        // API rounds only map each API name to the systems that run it. These sets are merged into
        // declaration ownership next, so this pass must come before the declaration pass.
        var apiBindingsRaw = new Dictionary<string, HashSet<string>>(StringComparer.Ordinal);
        {
            var theApis = ir.ApiRounds;
            var ta = theApis.TailOrNull;
            while (ta != null)
            {
                var round = theApis.HeadOrDefault;
                HashSet<string> theSet;
                if (!apiBindingsRaw.TryGetValue(round.ApiName, out theSet)) { theSet = new HashSet<string>(StringComparer.Ordinal); apiBindingsRaw[round.ApiName] = theSet; }
                theSet.Add(round.SystemName);
                theApis = ta; ta = theApis.TailOrNull;
            }
        }

        var apiDeclsRaw = new Dictionary<string, List<ApiDecl>>(allSysNames.Length, StringComparer.Ordinal);
        {
            var theApis = ir.Apis;
            var ta = theApis.TailOrNull;
            while (ta != null)
            {
                var decl = theApis.HeadOrDefault;
                // An API declaration is owned by every system that has a round for it or owns a
                // work named by its command or shortcut ref. A declaration with no owner is placed
                // in no bucket.
                var owners = new HashSet<string>(StringComparer.Ordinal);
                HashSet<string> bound;
                if (apiBindingsRaw.TryGetValue(decl.Name, out bound)) { foreach (var o in bound) owners.Add(o); }
                CollectOwnersByRef(workSystemsByIdOrName, owners, decl.CommandRef);
                CollectOwnersByRef(workSystemsByIdOrName, owners, decl.ShortcutRef);
                foreach (var o in owners)
                {
                    List<ApiDecl> bucket;
                    if (!apiDeclsRaw.TryGetValue(o, out bucket)) { bucket = new(); apiDeclsRaw[o] = bucket; }
                    bucket.Add(decl);
                }
                theApis = ta; ta = theApis.TailOrNull;
            }
        }

        var crossRaw = new Dictionary<string, List<Tuple<int, IrEdgeGroup>>>(allSysNames.Length, StringComparer.Ordinal);
        var owned = new List<Tuple<int, IrEdgeGroup>>();
        {
            var theEdges = ir.Edges;
            var te = theEdges.TailOrNull;
            // ei is the edge group's position in ir.Edges and travels with it in each tuple, so
            // consumers can keep the original order.
            int ei = 0;
            while (te != null)
            {
                var eg = theEdges.HeadOrDefault;
                var touched = new HashSet<string>(StringComparer.Ordinal);
                bool anyResolved = false;
                FSharpList<EndpointItem> theSrc, theTgt;
                {
                    theSrc = eg.Sources;
                    var ts = theSrc.TailOrNull;
                    while (ts != null)
                    {
                        var ep = theSrc.HeadOrDefault;
                        // Endpoints with ExitRole are skipped and never decide ownership.
                        if (!ep.Role.Equals(EndpointRole.ExitRole))
                        {
                            IrWork iw;
                            // An unknown ref is ignored; only refs naming an indexed work mark the
                            // group as resolved and add that work's system.
                            if (workById.TryGetValue(ep.Ref, out iw)) { anyResolved = true; touched.Add(iw.SystemName); }
                        }
                        theSrc = ts; ts = theSrc.TailOrNull;
                    }
                    theTgt = eg.Targets;
                    ts = theTgt.TailOrNull;
                    while (ts != null)
                    {
                        var ep = theTgt.HeadOrDefault;
                        if (!ep.Role.Equals(EndpointRole.ExitRole))
                        {
                            IrWork iw;
                            if (workById.TryGetValue(ep.Ref, out iw)) { anyResolved = true; touched.Add(iw.SystemName); }
                        }
                        theTgt = ts; ts = theTgt.TailOrNull;
                    }
                }
                // A group touching works of two systems is placed in both buckets. A group with no
                // resolvable work endpoint goes to the unowned list instead.
                if (anyResolved)
                {
                    foreach (var name in touched)
                    {
                        List<Tuple<int, IrEdgeGroup>> bucket;
                        if (!crossRaw.TryGetValue(name, out bucket)) { bucket = new(); crossRaw[name] = bucket; }
                        bucket.Add(Tuple.Create(ei, eg));
                    }
                }
                else
                {
                    owned.Add(Tuple.Create(ei, eg));
                }
                ei += 1;
                theEdges = te; te = theEdges.TailOrNull;
            }
        }

        string defaultOwner;
        {
            // The default owner is the first active system accepted by AllSystemSetMatcher over
            // the known set, else the first known system name, else the project name, else "Main".
            // It is used only for I/O entries below, so it must be set before that pass.
            var selected = ListModule.TryFind(new AllSystemSetMatcher(allSysSet), ir.ActiveSystems);
            var firstAny = ListModule.TryHead(allSysNames);
            string chosen;
            if (selected != null) chosen = selected.Value;
            else if (firstAny != null) chosen = firstAny.Value;
            else chosen = string.IsNullOrWhiteSpace(ir.ProjectName) ? "Main" : ir.ProjectName;
            defaultOwner = chosen;
        }

        var workIoById = new Dictionary<string, IoBindingEntry>(ir.IoBindingPlan.Length, StringComparer.Ordinal);
        var ioBindingsRaw = new Dictionary<string, List<IoBindingEntry>>(allSysNames.Length, StringComparer.Ordinal);
        {
            var theIos = ir.IoBindingPlan;
            var ti = theIos.TailOrNull;
            while (ti != null)
            {
                var entry = theIos.HeadOrDefault;
                // For repeated WorkIds the last entry wins in this map, while every entry still
                // lands in a system bucket.
                workIoById[entry.WorkId] = entry;
                string owner;
                IrWork iw;
                // Owner resolution tries the work's own system when it is a known system, then the
                // prefix of the qualified id, then the default owner, so every I/O entry is placed
                // in some bucket.
                if (workById.TryGetValue(entry.WorkId, out iw) && allSysSet.Contains(iw.SystemName))
                {
                    owner = iw.SystemName;
                }
                else
                {
                    var pref = tryExtractOwnerPrefix(allSysSet, allSysNames, entry.QualifiedId);
                    if (pref != null) owner = pref.Value; else owner = defaultOwner;
                }
                List<IoBindingEntry> bucket;
                if (!ioBindingsRaw.TryGetValue(owner, out bucket)) { bucket = new(); ioBindingsRaw[owner] = bucket; }
                bucket.Add(entry);
                theIos = ti; ti = theIos.TailOrNull;
            }
        }
        // The id-keyed entries are turned into key/value tuples and built into an F# Map.
        var workIoFrozen = MapModule.OfSeq(
            SeqModule.Map(KeyValueToTupleMapper.SharedKvToTuple, workIoById));

        var mutexesRaw = new Dictionary<string, List<IrMutex>>(allSysNames.Length, StringComparer.Ordinal);
        {
            var theMs = ir.Mutexes;
            var tm = theMs.TailOrNull;
            while (tm != null)
            {
                var m = theMs.HeadOrDefault;
                // Mutexes, and zone mutexes below, whose scope resolves to no known system are
                // dropped from the index.
                var owner = tryExtractOwnerPrefix(allSysSet, allSysNames, m.Scope);
                if (owner != null)
                {
                    List<IrMutex> bucket;
                    if (!mutexesRaw.TryGetValue(owner.Value, out bucket)) { bucket = new(); mutexesRaw[owner.Value] = bucket; }
                    bucket.Add(m);
                }
                theMs = tm; tm = theMs.TailOrNull;
            }
        }

        var zonesRaw = new Dictionary<string, List<IrZoneMutex>>(allSysNames.Length, StringComparer.Ordinal);
        {
            var theZs = ir.ZoneMutexes;
            var tz = theZs.TailOrNull;
            while (tz != null)
            {
                var z = theZs.HeadOrDefault;
                var owner = tryExtractOwnerPrefix(allSysSet, allSysNames, z.Scope);
                if (owner != null)
                {
                    List<IrZoneMutex> bucket;
                    if (!zonesRaw.TryGetValue(owner.Value, out bucket)) { bucket = new(); zonesRaw[owner.Value] = bucket; }
                    bucket.Add(z);
                }
                theZs = tz; tz = theZs.TailOrNull;
            }
        }

        // Arguments must follow the IrSystemIndex constructor order. Every bucket dictionary is
        // frozen here, while workById and workIds are passed as built.
        return new IrSystemIndex(
            workById,
            freezeBucketDict(worksRaw),
            freezeBucketDict(varsRaw),
            freezeBucketDict(observesRaw),
            freezeBucketDict(apiDeclsRaw),
            workIds,
            freezeBucketDict(crossRaw),
            SeqModule.ToList(owned),
            workIoFrozen,
            freezeBucketDict(ioBindingsRaw),
            new FSharpSet<string>(ir.OriginEntryWorkIds),
            new FSharpSet<string>(ir.OriginSinkWorkIds),
            freezeBucketDict(mutexesRaw),
            freezeBucketDict(zonesRaw));
    }
}
