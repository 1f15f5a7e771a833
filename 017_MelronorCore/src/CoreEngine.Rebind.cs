using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

// The closures and helpers that rebindSdfWithMeta (CoreEngine.MetaRebinding.cs) and its fingerprint helpers
// call and that no file held; written from their uses there.
public static partial class CoreEngine
{
    /// <summary>"sha256:" and the lowercase hex SHA-256 of the UTF-8 text, the form the seal stores.</summary>
    internal static string dtq(string text)
    {
        return "sha256:" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
    }

    /// <summary>The reference without its last dotted member ("A.rx" gives "A"); a plain name is returned as it is.</summary>
    internal static string dtx(string r)
    {
        int dot = r.LastIndexOf('.');
        return dot > 0 ? r.Substring(0, dot) : r;
    }

    /// <summary>Keeps the indexed entries whose index is not yet in the matched set.</summary>
    [Serializable]
    internal sealed class UnmatchedIndexedEntry : FSharpFunc<Tuple<int, ElementUidEntry>, bool>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public HashSet<int> matched;

        [DebuggerNonUserCode]
        internal UnmatchedIndexedEntry(HashSet<int> matched)
        {
            this.matched = matched;
        }

        public override bool Invoke(Tuple<int, ElementUidEntry> entry)
        {
            return !matched.Contains(entry.Item1);
        }
    }

    /// <summary>Second-pass key: kind, enclosing scope and arbitration key (an element renamed in place).</summary>
    [Serializable]
    internal sealed class ScopedArbitrationKey : FSharpFunc<Tuple<int, ElementUidEntry>, Tuple<string, string, string>>
    {
        internal static readonly ScopedArbitrationKey Instance = new ScopedArbitrationKey();

        public override Tuple<string, string, string> Invoke(Tuple<int, ElementUidEntry> entry)
        {
            ElementUidEntry el = entry.Item2;
            return new Tuple<string, string, string>(el.Kind, dtx(el.QualifiedName), el.ArbitrationKey);
        }
    }

    /// <summary>Third-pass key: kind and arbitration key only (an element renamed or moved).</summary>
    [Serializable]
    internal sealed class ArbitrationKeyOnly : FSharpFunc<Tuple<int, ElementUidEntry>, Tuple<string, string>>
    {
        internal static readonly ArbitrationKeyOnly Instance = new ArbitrationKeyOnly();

        public override Tuple<string, string> Invoke(Tuple<int, ElementUidEntry> entry)
        {
            return new Tuple<string, string>(entry.Item2.Kind, entry.Item2.ArbitrationKey);
        }
    }

    /// <summary>The UID of an incoming entry that no pass bound.</summary>
    [Serializable]
    internal sealed class OrphanedUid : FSharpFunc<Tuple<int, ElementUidEntry>, FSharpOption<string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public HashSet<int> matched;

        [DebuggerNonUserCode]
        internal OrphanedUid(HashSet<int> matched)
        {
            this.matched = matched;
        }

        public override FSharpOption<string> Invoke(Tuple<int, ElementUidEntry> entry)
        {
            return matched.Contains(entry.Item1) ? null : FSharpOption<string>.Some(entry.Item2.Uid);
        }
    }

    /// <summary>
    /// Gives a work the UID bound to its (work, qualified name) key, records the old-to-new UID in
    /// workUidRewrite, and moves the short-UID suffix of its minted ids along with it (dtt).
    /// </summary>
    [Serializable]
    internal sealed class ccc : FSharpFunc<WorkDecl, WorkDecl>
    {
        public Dictionary<Tuple<string, string>, string> reboundUidByCurKey;
        public Dictionary<string, string> workUidRewrite;
        public string scopeQn;

        [DebuggerNonUserCode]
        internal ccc(Dictionary<Tuple<string, string>, string> reboundUidByCurKey, Dictionary<string, string> workUidRewrite, string scopeQn)
        {
            this.reboundUidByCurKey = reboundUidByCurKey;
            this.workUidRewrite = workUidRewrite;
            this.scopeQn = scopeQn;
        }

        public override WorkDecl Invoke(WorkDecl w)
        {
            string qn = string.IsNullOrEmpty(w.MintedIds.QualifiedName) ? scopeQn + "." + w.Name : w.MintedIds.QualifiedName;
            string newUid = dts(reboundUidByCurKey, "work", qn, w.Uid);
            if (string.Equals(newUid, w.Uid))
            {
                return w;
            }
            if (!string.IsNullOrEmpty(w.Uid))
            {
                workUidRewrite[w.Uid] = newUid;
            }
            Minted4IdBundle m = w.MintedIds;
            string sh = newUid.Length >= 16 ? newUid.Substring(4, 12) : newUid;
            Minted4IdBundle minted = new Minted4IdBundle(m.QualifiedName, dtt(w, sh, m.AssetId), dtt(w, sh, m.LogicId), dtt(w, sh, m.SceneNodeId), dtt(w, sh, m.TelemetryTopic), dtt(w, sh, m.OpcNodeId), dtt(w, sh, m.PlcSymbol));
            return new WorkDecl(newUid, w.Name, w.DeclarationOrder, w.Dimensions, w.InitialFinished, w.DurationMs, w.DurationRaw, w.Action, w.Sensing, w.WhenExpr, w.SkipWhenExpr, w.WhileExpr, w.Interlocks, w.TokenOps, w.Calls, w.IoSpecs, w.CallSpecs, w.CallBindings, w.RequiredCapability, w.CandidatePool, minted);
        }
    }

    /// <summary>
    /// Rebuilds a system with the rebound UIDs of the system, its flows and its works, and fills
    /// refUidMap (qualified name to UID) for every work, which ccj then reads for the bundles.
    /// </summary>
    [Serializable]
    internal sealed class cci : FSharpFunc<SystemDecl, SystemDecl>
    {
        public Dictionary<Tuple<string, string>, string> uidRenameMap;
        public Dictionary<string, string> refUidMap;
        public ProjectDecl projOld;

        [DebuggerNonUserCode]
        internal cci(Dictionary<Tuple<string, string>, string> uidRenameMap, Dictionary<string, string> refUidMap, ProjectDecl projOld)
        {
            this.uidRenameMap = uidRenameMap;
            this.refUidMap = refUidMap;
            this.projOld = projOld;
        }

        private FSharpList<WorkDecl> rebindWorks(Dictionary<string, string> workUidRewrite, string scopeQn, FSharpList<WorkDecl> works)
        {
            FSharpList<WorkDecl> result = ListModule.Map(dtu(uidRenameMap, workUidRewrite, scopeQn), works);
            foreach (WorkDecl w in result)
            {
                refUidMap[string.IsNullOrEmpty(w.MintedIds.QualifiedName) ? scopeQn + "." + w.Name : w.MintedIds.QualifiedName] = w.Uid;
            }
            return result;
        }

        public override SystemDecl Invoke(SystemDecl s)
        {
            string systemQn = projOld.Name + "." + s.Name;
            string systemUid = dts(uidRenameMap, "system", systemQn, s.Uid);
            var workUidRewrite = new Dictionary<string, string>(StringComparer.Ordinal);
            FSharpList<WorkDecl> works = rebindWorks(workUidRewrite, systemQn, s.Works);
            FSharpList<WorkDecl> unrolled = rebindWorks(workUidRewrite, systemQn, s.UnrolledWorks);
            FSharpList<FlowDecl> flows = ListModule.Map(FSharpFunc<FlowDecl, FlowDecl>.FromConverter(f =>
            {
                string flowQn = systemQn + "." + f.Name;
                return new FlowDecl(dts(uidRenameMap, "flow", flowQn, f.Uid), f.Name, f.IsOrigin, rebindWorks(workUidRewrite, flowQn, f.Works), rebindWorks(workUidRewrite, flowQn, f.UnrolledWorks), f.Links, f.Mutexes, f.ZoneMutexes);
            }), s.Flows);
            return new SystemDecl(systemUid, s.Name, s.Kind, s.Dimensions, s.Variables, s.Observes, s.Apis, works, unrolled, flows, s.Links, s.Mutexes, s.ZoneMutexes);
        }
    }

    /// <summary>
    /// Moves the short-UID suffix of a registry bundle to the rebound UID of the work it names
    /// (dtv); a bundle whose work was not rebound is kept.
    /// </summary>
    [Serializable]
    internal sealed class ccj : FSharpFunc<Minted4IdBundle, Minted4IdBundle>
    {
        public Dictionary<string, string> refUidMap;

        [DebuggerNonUserCode]
        internal ccj(Dictionary<string, string> refUidMap)
        {
            this.refUidMap = refUidMap;
        }

        public override Minted4IdBundle Invoke(Minted4IdBundle b)
        {
            if (!refUidMap.TryGetValue(b.QualifiedName, out string uid) || uid.Length < 16)
            {
                return b;
            }
            string logic = b.LogicId ?? "";
            int cut = Math.Max(logic.LastIndexOf(':'), logic.LastIndexOf('_'));
            FSharpOption<string> oldSh = cut >= 0 && logic.Length - cut - 1 == 12 ? FSharpOption<string>.Some(logic.Substring(cut + 1)) : null;
            FSharpOption<string> sh = FSharpOption<string>.Some(uid.Substring(4, 12));
            return new Minted4IdBundle(b.QualifiedName, dtv(sh, oldSh, b.AssetId), dtv(sh, oldSh, b.LogicId), dtv(sh, oldSh, b.SceneNodeId), dtv(sh, oldSh, b.TelemetryTopic), dtv(sh, oldSh, b.OpcNodeId), dtv(sh, oldSh, b.PlcSymbol));
        }
    }

    /// <summary>Rewrites one identifier or dotted path of an expression through dtz.</summary>
    [Serializable]
    internal sealed class cdo
    {
        public SdfDocument sdf;
        public Dictionary<string, string> refUidMap;
        public Dictionary<string, string> varObsApiProdMap;

        internal cdo(SdfDocument sdf, Dictionary<string, string> refUidMap, Dictionary<string, string> varObsApiProdMap)
        {
            this.sdf = sdf;
            this.refUidMap = refUidMap;
            this.varObsApiProdMap = varObsApiProdMap;
        }

        public string Invoke(Match m)
        {
            return dtz(sdf, refUidMap, varObsApiProdMap, m.Value, null);
        }
    }
}
