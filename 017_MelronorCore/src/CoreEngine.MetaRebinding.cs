/*
 * Rebinds element UIDs from an incoming sidecar list onto the elements freshly collected from a
 * document, builds a new document that carries those UIDs, and reports a status plus every
 * incoming UID left unbound. Matching runs in three passes of decreasing strictness. Each pass
 * binds only one-to-one pairs and records the bound indices, so later passes skip them.
 * metaReboundDiagnostics turns the status into at most one diagnostic. The other helpers rewrite
 * references through a shared ordinal map: dty for single refs, dtz for one identifier, dua for
 * every identifier in an expression, dub for link endpoints, and duc for a bracketed text form of
 * works, links, mutexes and zones written into a StringBuilder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Linq;

namespace Melronor.Core;

public static partial class CoreEngine
{
    /// <summary>
    /// Returns the rebuilt document, a status string and the sorted, distinct orphaned UIDs.
    /// rawSource is used only to compute the drift value; the elements to bind come from sdf.
    /// </summary>
    internal static global::System.Tuple<global::Melronor.Core.SdfDocument, string, global::Microsoft.FSharp.Collections.FSharpList<string>> rebindSdfWithMeta(string rawSource, global::Melronor.Core.SdfDocument sdf, global::Microsoft.FSharp.Core.FSharpOption<string> incomingSourceSha256Opt, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.ElementUidEntry> incomingElements)
    {
        // CRLF is turned into LF first, so the same text saved with Windows line endings gives the
        // same dtq value and does not count as drift.
        string newSha256 = global::Melronor.Core.CoreEngine.dtq(rawSource.Replace("\r\n", "\n"));
        bool sourceDrifted;
        // A missing incoming value counts as drift. Only a present value equal to the new one,
        // ignoring letter case, clears it. The flag matters only when choosing the status with no
        // orphans.
        if (incomingSourceSha256Opt != null)
        {
            if (string.Equals(incomingSourceSha256Opt.Value, newSha256, global::System.StringComparison.OrdinalIgnoreCase))
            {
                sourceDrifted = false;
            }
            else
            {
                sourceDrifted = true;
            }
        }
        else
        {
            sourceDrifted = true;
        }
        // Despite their names, oldByDomainCtx and matchedOldIndices hold indices into this list,
        // while matchedNewIndices holds indices into incomingElements.
        global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.ElementUidEntry> newElements = global::Melronor.Core.CoreEngine.collectElementEntries(sdf);
        var uidRenameMap = new Dictionary<global::System.Tuple<string, string>, string>();
        var matchedNewIndices = new HashSet<int>();
        var matchedOldIndices = new HashSet<int>();
        // Maps (Kind, QualifiedName) to the newElements indices that carry it, latest index first
        // because each one is consed on the front. For example, with elements A, B, A2 where A and
        // A2 share a key, that key maps to [2; 0].
        var oldByDomainCtx = new Dictionary<global::System.Tuple<string, string>, FSharpList<int>>();
        global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, global::Melronor.Core.ElementUidEntry>> matchLoopKindAux;
        global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, global::Melronor.Core.ElementUidEntry>> matchLoopKindAuxTail;
        matchLoopKindAux = ListModule.Indexed<global::Melronor.Core.ElementUidEntry>(newElements);
        matchLoopKindAuxTail = matchLoopKindAux.TailOrNull;
        // TailOrNull is null only for the empty list, so this loop visits every head before it
        // stops. The same idiom drives every list loop below.
        while (matchLoopKindAuxTail != null)
        {
            global::System.Tuple<int, global::Melronor.Core.ElementUidEntry> matchLoopKindAuxBinding;
            int i;
            global::Melronor.Core.ElementUidEntry el;
            string cpj;
            string cpk;
            global::System.Tuple<string, string> domainCtxKey;
            global::Microsoft.FSharp.Collections.FSharpList<int> existing;
            matchLoopKindAuxBinding = matchLoopKindAux.HeadOrDefault;
            i = matchLoopKindAuxBinding.Item1;
            el = matchLoopKindAuxBinding.Item2;
            cpj = el.Kind;
            cpk = el.QualifiedName;
            domainCtxKey = new global::System.Tuple<string, string>(cpj, cpk);
            FSharpList<int> tmp_4 = null;
            if (oldByDomainCtx.TryGetValue(domainCtxKey, out tmp_4))
            {
                existing = tmp_4;
            }
            else
            {
                existing = global::Microsoft.FSharp.Collections.FSharpList<int>.Empty;
            }
            oldByDomainCtx[domainCtxKey] = global::Microsoft.FSharp.Collections.FSharpList<int>.Cons(i, existing);
            matchLoopKindAux = matchLoopKindAuxTail;
            matchLoopKindAuxTail = matchLoopKindAux.TailOrNull;
        }
        // Becomes true only when the second or third pass binds a pair, which then forces the
        // drift status even when the hashes match.
        bool orphanedUidsList = false;
        matchLoopKindAux = ListModule.Indexed<global::Melronor.Core.ElementUidEntry>(incomingElements);
        matchLoopKindAuxTail = matchLoopKindAux.TailOrNull;
        while (matchLoopKindAuxTail != null)
        {
            global::System.Tuple<int, global::Melronor.Core.ElementUidEntry> matchLoopKindAuxBinding;
            int j;
            global::Melronor.Core.ElementUidEntry el;
            global::System.Tuple<string, string> domainCtxKey;
            global::Microsoft.FSharp.Collections.FSharpList<int> newIndicesOpt;
            global::Microsoft.FSharp.Collections.FSharpList<int> items;
            int oldIdx;
            bool flag;
            global::System.Tuple<string, string> tmp_3;
            global::Melronor.Core.ElementUidEntry element;
            matchLoopKindAuxBinding = matchLoopKindAux.HeadOrDefault;
            j = matchLoopKindAuxBinding.Item1;
            el = matchLoopKindAuxBinding.Item2;
            domainCtxKey = new global::System.Tuple<string, string>(el.Kind, el.QualifiedName);
            items = null;
            if (!oldByDomainCtx.TryGetValue(domainCtxKey, out items))
            {
                newIndicesOpt = null;
            }
            else
            {
                newIndicesOpt = items;
            }
            // First pass: incoming entry j binds only when its exact key occurs once among the new
            // elements. A non-null tail means the list is non-empty, and a null tail-of-tail means
            // it has exactly one item. Keys shared by two or more new elements bind nothing here.
            if (newIndicesOpt != null)
            {
                if (newIndicesOpt.TailOrNull != null)
                {
                    items = newIndicesOpt;
                    if (items.TailOrNull.TailOrNull == null)
                    {
                        oldIdx = items.HeadOrDefault;
                        // When several incoming entries share a key, the first one in list order
                        // takes the new element, and the later ones are left for the following
                        // passes.
                        if (!matchedOldIndices.Contains(oldIdx))
                        {
                            oldIdx = items.HeadOrDefault;
                            // The Add results are discarded. Both sets must be updated together,
                            // or the filters of the later passes would offer the same element
                            // again.
                            flag = matchedNewIndices.Add(j) != false;
                            flag = matchedOldIndices.Add(oldIdx) != false;
                            element = newElements[oldIdx];
                            tmp_3 = new global::System.Tuple<string, string>(element.Kind, element.QualifiedName);
                            // The rename map is keyed by the new element's Kind and QualifiedName.
                            // In this pass that key equals the incoming key, but in the later
                            // passes it can differ, which is how a renamed element keeps its old
                            // UID.
                            uidRenameMap[tmp_3] = el.Uid;
                        }
                    }
                }
            }
            matchLoopKindAux = matchLoopKindAuxTail;
            matchLoopKindAuxTail = matchLoopKindAux.TailOrNull;
        }
        // Second pass: incoming entries not yet matched are grouped under a three-part key from
        // ScopedArbitrationKey, and these groups are what the loop below walks.
        var tmp_2 =
            ListModule.GroupBy<global::System.Tuple<int, ElementUidEntry>, global::System.Tuple<string, string, string>>(global::Melronor.Core.CoreEngine.ScopedArbitrationKey.Instance, ListModule.Filter<global::System.Tuple<int, ElementUidEntry>>(new global::Melronor.Core.CoreEngine.UnmatchedIndexedEntry(matchedNewIndices), ListModule.Indexed<global::Melronor.Core.ElementUidEntry>(incomingElements)));
        // Only new elements not yet bound take part, grouped under the matching three-part key
        // from ScopedArbitrationKey, so a pair bound earlier can never be bound again.
        var newByDomainKindCtx = MapModule.OfList(ListModule.GroupBy<global::System.Tuple<int, ElementUidEntry>, global::System.Tuple<string, string, string>>(global::Melronor.Core.CoreEngine.ScopedArbitrationKey.Instance, ListModule.Filter<global::System.Tuple<int, ElementUidEntry>>(new global::Melronor.Core.CoreEngine.UnmatchedIndexedEntry(matchedOldIndices), ListModule.Indexed<global::Melronor.Core.ElementUidEntry>(newElements))));
        var tmp_1 =
            tmp_2;
        var tmp_1TailLoopKind = tmp_1.TailOrNull;
        // Binds only when a group holds exactly one incoming entry and the table holds exactly one
        // unbound new entry under the same key. A group with two or more entries on either side
        // stays unbound.
        while (tmp_1TailLoopKind != null)
        {
            var bindingTailLoopKind = tmp_1.HeadOrDefault;
            var tupleKeyTailLoopKind = bindingTailLoopKind.Item1;
            var glTailLoopKind = bindingTailLoopKind.Item2;
            var newEntryOpt = MapModule.TryFind(tupleKeyTailLoopKind, newByDomainKindCtx);
            if (glTailLoopKind.TailOrNull != null)
            {
                if (glTailLoopKind.TailOrNull.TailOrNull == null)
                {
                    if (newEntryOpt != null)
                    {
                        var candidates = newEntryOpt.Value;
                        if (candidates.TailOrNull != null)
                        {
                            if (candidates.TailOrNull.TailOrNull == null)
                            {
                                int oldIdxTail = candidates.HeadOrDefault.Item1;
                                if (!matchedOldIndices.Contains(oldIdxTail))
                                {
                                    int oldIdx = glTailLoopKind.HeadOrDefault.Item1;
                                    ElementUidEntry el = glTailLoopKind.HeadOrDefault.Item2;
                                    int matchIdx = candidates.HeadOrDefault.Item1;
                                    ElementUidEntry matchEntry = candidates.HeadOrDefault.Item2;
                                    // Here oldIdx is the incoming index, so it goes into
                                    // matchedNewIndices, and matchIdx indexes newElements.
                                    bool flag = matchedNewIndices.Add(oldIdx) != false;
                                    flag = matchedOldIndices.Add(matchIdx) != false;
                                    uidRenameMap[new System.Tuple<string, string>(matchEntry.Kind, matchEntry.QualifiedName)] = el.Uid;
                                    // Marks that a non-exact match was made.
                                    orphanedUidsList = true;
                                }
                            }
                        }
                    }
                }
            }
            tmp_1 = tmp_1TailLoopKind;
            tmp_1TailLoopKind = tmp_1.TailOrNull;
        }
        // Third pass uses a two-part key from ArbitrationKeyOnly. Its lookup table is built here,
        // after the second pass, so pairs bound there are already left out.
        var tmp_11 =
            ListModule.GroupBy<global::System.Tuple<int, ElementUidEntry>, global::System.Tuple<string, string>>(global::Melronor.Core.CoreEngine.ArbitrationKeyOnly.Instance, ListModule.Filter<global::System.Tuple<int, ElementUidEntry>>(new global::Melronor.Core.CoreEngine.UnmatchedIndexedEntry(matchedNewIndices), ListModule.Indexed<global::Melronor.Core.ElementUidEntry>(incomingElements)));
        var newByDomainCtx = MapModule.OfList(ListModule.GroupBy<global::System.Tuple<int, ElementUidEntry>, global::System.Tuple<string, string>>(global::Melronor.Core.CoreEngine.ArbitrationKeyOnly.Instance, ListModule.Filter<global::System.Tuple<int, ElementUidEntry>>(new global::Melronor.Core.CoreEngine.UnmatchedIndexedEntry(matchedOldIndices), ListModule.Indexed<global::Melronor.Core.ElementUidEntry>(newElements))));
        var tmp_10 =
            tmp_11;
        var tmp_10TailLoopKind = tmp_10.TailOrNull;
        // Follows the same one-to-one rule as the second pass, using the two-part key. A pair
        // whose three-part keys differ can still bind when it is unique under the two-part key.
        while (tmp_10TailLoopKind != null)
        {
            var bindingTailLoopKind = tmp_10.HeadOrDefault;
            var tupleKeyTailLoopKind = bindingTailLoopKind.Item1;
            var glTailLoopKind = bindingTailLoopKind.Item2;
            var newEntryOpt = MapModule.TryFind(tupleKeyTailLoopKind, newByDomainCtx);
            if (glTailLoopKind.TailOrNull != null)
            {
                if (glTailLoopKind.TailOrNull.TailOrNull == null)
                {
                    if (newEntryOpt != null)
                    {
                        var candidates = newEntryOpt.Value;
                        if (candidates.TailOrNull != null)
                        {
                            if (candidates.TailOrNull.TailOrNull == null)
                            {
                                int oldIdxTail = candidates.HeadOrDefault.Item1;
                                if (!matchedOldIndices.Contains(oldIdxTail))
                                {
                                    int oldIdx = glTailLoopKind.HeadOrDefault.Item1;
                                    ElementUidEntry el = glTailLoopKind.HeadOrDefault.Item2;
                                    int matchIdx = candidates.HeadOrDefault.Item1;
                                    ElementUidEntry matchEntry = candidates.HeadOrDefault.Item2;
                                    bool flag = matchedNewIndices.Add(oldIdx) != false;
                                    flag = matchedOldIndices.Add(matchIdx) != false;
                                    uidRenameMap[new System.Tuple<string, string>(matchEntry.Kind, matchEntry.QualifiedName)] = el.Uid;
                                    orphanedUidsList = true;
                                }
                            }
                        }
                    }
                }
            }
            tmp_10 = tmp_10TailLoopKind;
            tmp_10TailLoopKind = tmp_10.TailOrNull;
        }
        // OrphanedUid picks values from incoming entries, given the matched incoming indices.
        // Distinct then Sort means a UID repeated across several entries is reported once, and the
        // order does not depend on input order.
        FSharpList<string> orphanedUids = ListModule.Sort<string>(ListModule.Distinct<string>(ListModule.Choose<global::System.Tuple<int, global::Melronor.Core.ElementUidEntry>, string>(new global::Melronor.Core.CoreEngine.OrphanedUid(matchedNewIndices), ListModule.Indexed<global::Melronor.Core.ElementUidEntry>(incomingElements))));
        // Starts empty and uses ordinal comparison. The systems are mapped before the registry,
        // and ListModule.Map is eager, so any entries the cci pass leaves in this map are already
        // present when ccj runs.
        var refUidMap = new Dictionary<string, string>(StringComparer.Ordinal);
        ProjectDecl projOld = sdf.Project;
        string pjaId;
        // The project UID is derived by dts from the rename map, the "project" tag, the project
        // name and the old UID.
        pjaId = global::Melronor.Core.CoreEngine.dts(uidRenameMap, "project", projOld.Name, projOld.Uid);
        var newSystems = ListModule.Map(new global::Melronor.Core.CoreEngine.cci(uidRenameMap, refUidMap, projOld), projOld.Systems);
        var newBundles = ListModule.Map(new global::Melronor.Core.CoreEngine.ccj(refUidMap), sdf.Minted4IdRegistry);
        // Only the project UID, the systems and the registry are replaced. Schema, schema version,
        // language version, project name, active systems and products are copied unchanged.
        SdfDocument sdfNew = new global::Melronor.Core.SdfDocument(sdf.Schema, sdf.SchemaVersion, sdf.LanguageVersion, new global::Melronor.Core.ProjectDecl(pjaId, projOld.Name, projOld.ActiveSystems, projOld.Products, newSystems), newBundles);
        var sdfNewOut = sdfContextTable;
        SdfSourceContext val = null;
        // Copies the source context registered for the old document onto the new one. When the old
        // document has none, nothing is added.
        if (sdfNewOut.TryGetValue(sdf, out val) != false)
        {
            sdfNewOut.AddOrUpdate(sdfNew, val);
        }
        string status;
        // Any orphan gives META_PARTIAL_REBOUND_WITH_ORPHANS, whatever the drift. With no orphans,
        // drift or a second- or third-pass match gives META_HASH_DRIFT_REBOUND. Only equal hashes
        // with exact matches alone give UID_PRESERVED_100PCT.
        if (orphanedUids.TailOrNull == null)
        {
            if (!(!(orphanedUidsList) && !(sourceDrifted)))
            {
                status = "META_HASH_DRIFT_REBOUND";
            }
            else
            {
                status = "UID_PRESERVED_100PCT";
            }
        }
        else
        {
            status = "META_PARTIAL_REBOUND_WITH_ORPHANS";
        }
        return new System.Tuple<global::Melronor.Core.SdfDocument, string, global::Microsoft.FSharp.Collections.FSharpList<string>>(sdfNew, status, orphanedUids);
    }

    /// <summary>
    /// Makes at most one diagnostic from a status returned by rebindSdfWithMeta. The status is compared by exact
    /// ordinal match, and an unknown status or UID_PRESERVED_100PCT gives an empty list.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.Diagnostic> metaReboundDiagnostics(string reboundStatus, global::Microsoft.FSharp.Collections.FSharpList<string> orphanedUids)
    {
        // string.Equals is ordinal and case-sensitive here, so a status that differs only in
        // letter case falls through to the empty list.
        if (string.Equals(reboundStatus, "META_HASH_DRIFT_REBOUND"))
        {
            // Severity "info" and category "meta". The code string fills both of the first two
            // arguments, and the four numeric arguments are fixed at 1.
            return global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.Diagnostic>.Cons(new global::Melronor.Core.Diagnostic("META_HASH_DRIFT_REBOUND", "META_HASH_DRIFT_REBOUND", "info", "meta", 1, 1, 1, 1, "Sidecar meta UID bindings were rebound across source drift (META_HASH_DRIFT_REBOUND).", "Persist the updated meta sidecar to synchronize source hashes with current element names."), global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.Diagnostic>.Empty);
        }
        if (string.Equals(reboundStatus, "META_PARTIAL_REBOUND_WITH_ORPHANS"))
        {
            FSharpFunc<int, FSharpFunc<string, string>> arg;
            // For orphans ["a"; "b"] the message reads "Sidecar meta rebound with 2 orphaned
            // UID(s): a, b". An empty list would give a count of 0 and nothing after the colon.
            arg = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<int, FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<int, string>>("Sidecar meta rebound with %d orphaned UID(s): %s"));
            return global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.Diagnostic>.Cons(new global::Melronor.Core.Diagnostic("META_PARTIAL_REBOUND_WITH_ORPHANS", "META_PARTIAL_REBOUND_WITH_ORPHANS", "warning", "meta", 1, 1, 1, 1, FSharpFunc<int, string>.InvokeFast(new global::Melronor.Core.CoreEngine.IntStringCurry(arg), orphanedUids.Length, StringModule.Concat(", ", orphanedUids)), "Verify removed or replaced elements and update the meta sidecar."), global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.Diagnostic>.Empty);
        }
        return global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.Diagnostic>.@Empty;
    }

    /// <summary>
    /// Resolves one reference: first by an exact lookup, then through the base form from dtx, and
    /// otherwise returns r unchanged.
    /// </summary>
    internal static string dty(Dictionary<string, string> refUidMap, string r)
    {
        string newU;
        if (refUidMap.TryGetValue(r, out newU)) { return newU; }
        string baseR = global::Melronor.Core.CoreEngine.dtx(r);
        if (refUidMap.TryGetValue(baseR, out string mBase))
        {
            // Keeps the characters of r beyond baseR's length and appends them to the mapped base.
            // For example, with r "p.q.1", a base of "p.q" and "p.q" mapped to "u7", the result is
            // "u7.1". When the base is not shorter than r, nothing is appended.
            string suffix = r.Length > baseR.Length ? r.Substring(baseR.Length) : "";
            return mBase + suffix;
        }
        return r;
    }

    /// <summary>
    /// Resolves one identifier. A dotted name tries refUidMap, then the "obs:" key, then the "var:"
    /// key. An undotted name tries "obs:" first, then refUidMap, then "var:". An unresolved name
    /// comes back as it was.
    /// </summary>
    internal static string dtz(SdfDocument sdf, Dictionary<string, string> refUidMap, Dictionary<string, string> varObsApiProdMap, string raw, Unit unitVar)
    {
        if (raw.Contains("."))
        {
            string newU;
            if (refUidMap.TryGetValue(raw, out newU) != false)
            {
                return newU;
            }
            else
            {
                string newU2;
                if (varObsApiProdMap.TryGetValue("obs:" + raw, out newU2) != false)
                {
                    return newU2;
                }
                else
                {
                    string newU3;
                    if (varObsApiProdMap.TryGetValue("var:" + raw, out newU3) != false)
                    {
                        return newU3;
                    }
                    else
                    {
                        return raw;
                    }
                }
            }
        }
        else
        {
            string newU;
            if (varObsApiProdMap.TryGetValue("obs:" + raw, out newU) != false)
            {
                return newU;
            }
            else
            {
                string newU2;
                if (refUidMap.TryGetValue(raw, out newU2) != false)
                {
                    return newU2;
                }
                else if (!string.Equals(sdf.LanguageVersion, "ds2/v2"))
                {
                    string newU3;
                    if (varObsApiProdMap.TryGetValue("var:" + raw, out newU3) != false)
                    {
                        return newU3;
                    }
                    else
                    {
                        return raw;
                    }
                }
                else
                {
                    return raw;
                }
            }
        }
    }

    /// <summary>
    /// An absent expression becomes the empty string, so the text built by duc still has a field
    /// between its colons.
    /// </summary>
    internal static string dua(SdfDocument sdf, Dictionary<string, string> refUidMap, Dictionary<string, string> varObsApiProdMap, FSharpOption<string> exprOpt)
    {
        if (exprOpt == null) { return ""; }
        string expr = exprOpt.Value;
        // Each maximal identifier, optionally dotted, is replaced by the evaluator's result. A
        // token must start with a letter or underscore, so in "a.b > 3" only "a.b" is passed on
        // and "3" stays as written.
        return Regex.Replace(expr, @"\b([A-Za-z_][A-Za-z0-9_]*(?:\.[A-Za-z_][A-Za-z0-9_]*)*)\b", new MatchEvaluator(new global::Melronor.Core.CoreEngine.cdo(sdf, refUidMap, varObsApiProdMap).Invoke));
    }

    /// <summary>
    /// Gives a text key for a link endpoint: "G(" plus the comma-joined item keys plus ")" for a
    /// group, or "role:ref" for a single endpoint, where the role is %A-formatted and the ref goes
    /// through dty. Any other case gives "EXIT".
    /// </summary>
    internal static string dub(Dictionary<string, string> refUidMap, Endpoint ep)
    {
        switch (ep)
        {
            case Endpoint.GroupEndpoint endpoint:
                var items = endpoint.item;
                return "G(" + string.Join(",", ListModule.Map(new global::Melronor.Core.CoreEngine.EndpointKeyOfItem(refUidMap), items)) + ")";
            case Endpoint.SingleEndpoint endpoint2:
                {
                    var item = endpoint2.item;
                    FSharpFunc<EndpointRole, FSharpFunc<string, string>> arg;
                    arg = PrintfModule.PrintFormatToStringThen<FSharpFunc<EndpointRole, FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<EndpointRole, FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<EndpointRole, string>>("%A:%s"));
                    return FSharpFunc<EndpointRole, string>.InvokeFast(new global::Melronor.Core.CoreEngine.EndpointFormat(arg), item.Role, global::Melronor.Core.CoreEngine.dty(refUidMap, item.Ref));
                }
            default:
                return "EXIT";
        }
    }

    /// <summary>
    /// Appends to sb rather than returning text. The layout is
    /// tag{W=[works]L=[links]M=[mutexes]Z=[zones]}, with each entry ending in ";".
    /// </summary>
    internal static void duc(SdfDocument sdf, Dictionary<string, string> refUidMap, Dictionary<string, string> varObsApiProdMap, FSharpFunc<string, string> resolveWorkRef, StringBuilder sb, string tag, FSharpList<WorkDecl> works, FSharpList<CausalLink> links, FSharpList<MutexPair> mutexes, FSharpList<ZoneMutexDecl> zms)
    {
        var tmp_2 = sb.Append(tag).Append("{W=[");
        var tmp_1 =
            works;
        var tmp_1TailLoopKind = tmp_1.TailOrNull;
        while (tmp_1TailLoopKind != null)
        {
            var wTailLoopKind = tmp_1.HeadOrDefault;
            // Each work writes UID:dimensions:InitialFinished:DurationMs: and then the policy
            // fields. The dimensions are comma-joined through DimensionFormatter.
            var tmp_3 = tmp_2.Append(wTailLoopKind.Uid).Append(":").Append(string.Join(",", ListModule.Map(global::Melronor.Core.CoreEngine.DimensionFormatter.Instance, wTailLoopKind.Dimensions))).Append(":").Append(wTailLoopKind.InitialFinished).Append(":").Append(wTailLoopKind.DurationMs).Append(":");
            ActionPolicy actionPolicy;
            actionPolicy = wTailLoopKind.Action;
            string policyName;
            // ActionPulse gives "pulse" and ActionLatch gives "latch". Every other action case
            // gives "normal".
            if (actionPolicy is ActionPolicy.ActionPulse)
            {
                policyName = "pulse";
            }
            else if (actionPolicy is ActionPolicy.ActionLatch)
            {
                policyName = "latch";
            }
            else
            {
                policyName = "normal";
            }
            // The policy name and its duration are written with no separator, as in "pulse250",
            // and the sensing policy is written the same way. The three expressions go through
            // dua, so absent ones leave empty fields.
            tmp_2 = tmp_3.Append(policyName).Append(wTailLoopKind.Action.DurationMs).Append(":").Append(wTailLoopKind.Sensing.PolicyName).Append(wTailLoopKind.Sensing.DurationMs).Append(":")
                .Append(global::Melronor.Core.CoreEngine.dua(sdf, refUidMap, varObsApiProdMap, wTailLoopKind.WhenExpr)).Append(":").Append(global::Melronor.Core.CoreEngine.dua(sdf, refUidMap, varObsApiProdMap, wTailLoopKind.SkipWhenExpr)).Append(":").Append(global::Melronor.Core.CoreEngine.dua(sdf, refUidMap, varObsApiProdMap, wTailLoopKind.WhileExpr)).Append(":")
                .Append(string.Join(",", ListModule.Map(new global::Melronor.Core.CoreEngine.InterlockKeyOfDecl(sdf, refUidMap, varObsApiProdMap), wTailLoopKind.Interlocks))).Append(":")
                .Append(string.Join(",", wTailLoopKind.IoSpecs)).Append(":")
                .Append(string.Join(",", ListModule.Map(resolveWorkRef, wTailLoopKind.Calls))).Append(";");
            tmp_1 = tmp_1.TailOrNull;
            tmp_1TailLoopKind = tmp_1.TailOrNull;
        }
        var tmp_5 = tmp_2.Append("]L=[");
        var tmp_4 =
            links;
        var tmp_4TailLoopKind = tmp_4.TailOrNull;
        while (tmp_4TailLoopKind != null)
        {
            var lTailLoopKind = tmp_4.HeadOrDefault;
            // A link is written as source, then the operator formatted with %A and padded by
            // spaces, then target. Both endpoints are keyed by dub.
            var tmp_6 = tmp_5.Append(global::Melronor.Core.CoreEngine.dub(refUidMap, lTailLoopKind.Source)).Append(PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<CausalOp, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<CausalOp, string>, Microsoft.FSharp.Core.Unit, string, string, CausalOp>(" %A ")).Invoke(lTailLoopKind.Op)).Append(global::Melronor.Core.CoreEngine.dub(refUidMap, lTailLoopKind.Target))
                .Append(";");
            tmp_5 = tmp_6;
            tmp_4 = tmp_4.TailOrNull;
            tmp_4TailLoopKind = tmp_4.TailOrNull;
        }
        var tmp_9 = tmp_5.Append("]M=[");
        var tmp_7 =
            mutexes;
        var tmp_7TailLoopKind = tmp_7.TailOrNull;
        while (tmp_7TailLoopKind != null)
        {
            var mmTailLoopKind = tmp_7.HeadOrDefault;
            var aTailLoopKind = global::Melronor.Core.CoreEngine.dty(refUidMap, mmTailLoopKind.Left);
            var bTailLoopKind = global::Melronor.Core.CoreEngine.dty(refUidMap, mmTailLoopKind.Right);
            string pAryTailLoopKind = null;
            string pBryTailLoopKind = null;
            // The two resolved refs are ordered ordinally, so a pair gives the same text whichever
            // side it was declared on. For example, Left "m2" and Right "m1" both give "m1<|>m2;".
            if (string.CompareOrdinal(aTailLoopKind, bTailLoopKind) <= 0)
            {
                pAryTailLoopKind = aTailLoopKind;
                pBryTailLoopKind = bTailLoopKind;
            }
            else
            {
                pAryTailLoopKind = bTailLoopKind;
                pBryTailLoopKind = aTailLoopKind;
            }
            var tmp_10 = tmp_9.Append(pAryTailLoopKind).Append("<|>").Append(pBryTailLoopKind).Append(";");
            tmp_9 = tmp_10;
            tmp_7 = tmp_7.TailOrNull;
            tmp_7TailLoopKind = tmp_7.TailOrNull;
        }
        var tmp_12 = tmp_9.Append("]Z=[");
        var tmp_11 =
            zms;
        var tmp_11TailLoopKind = tmp_11.TailOrNull;
        while (tmp_11TailLoopKind != null)
        {
            var zmTailLoopKind = tmp_11.HeadOrDefault;
            // A zone is written as capacity, a colon, then its members resolved through
            // resolveWorkRef and comma-joined.
            var tmp_13 = tmp_12.Append(zmTailLoopKind.Capacity).Append(":").Append(string.Join(",", ListModule.Map(resolveWorkRef, zmTailLoopKind.Members))).Append(";");
            tmp_12 = tmp_13;
            tmp_11 = tmp_11.TailOrNull;
            tmp_11TailLoopKind = tmp_11.TailOrNull;
        }
        // Closes both the zone list and the outer brace that the tag opened.
        var tmp_14 = tmp_12.Append("]}");
    }
}
