// HostState members that its request helpers call and no file held (002-state): revision
// lookup, incoming SDF meta parsing and the end state of a verification job.
using System;
using System.Text.Json.Nodes;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        public partial class HostState
        {
            /// <summary>
            /// The source a revision id was compiled from: (revision, source, is the active
            /// revision, source equals the active source); None for an unknown id.
            /// </summary>
            internal FSharpOption<Tuple<string, string, bool, bool>> tryResolveRevisionSource(string revisionId)
            {
                if (string.IsNullOrEmpty(revisionId) || !revisionSources.TryGetValue(revisionId, out var source))
                {
                    return null;
                }
                return FSharpOption<Tuple<string, string, bool, bool>>.Some(new Tuple<string, string, bool, bool>(
                    revisionId, source, string.Equals(revisionId, revision, StringComparison.Ordinal), string.Equals(source, activeSource, StringComparison.Ordinal)));
            }

            /// <summary>
            /// Reads an SDF meta sidecar (the enriched document sdfToEnrichedJsonNode writes):
            /// (present, platformSeal.sourceSha256, the L1 element UID table, the meta object).
            /// A node that is no JSON object counts as no meta.
            /// </summary>
            internal Tuple<bool, FSharpOption<string>, FSharpList<ElementUidEntry>, FSharpOption<JsonObject>> parseSdfMetaJson(FSharpOption<JsonNode> metaNodeOpt, Unit unitVar)
            {
                if (metaNodeOpt == null || metaNodeOpt.Value is not JsonObject meta)
                {
                    return new Tuple<bool, FSharpOption<string>, FSharpList<ElementUidEntry>, FSharpOption<JsonObject>>(false, null, FSharpList<ElementUidEntry>.Empty, null);
                }
                static string str(JsonNode n, string key) =>
                    n is JsonObject o && o[key] is JsonValue v && v.TryGetValue<string>(out var s) ? s : null;
                string sha = str(meta["platformSeal"], "sourceSha256");
                JsonNode layers = meta["enrichmentLayers"];
                JsonArray table = (layers?["L1_IdentityAndIoMinting"]?["elementUidTable"] ?? layers?["L1_IdentityAndLineage"]?["elementUidTable"] ?? meta["elementUidTable"]) as JsonArray;
                var uids = new System.Collections.Generic.List<ElementUidEntry>();
                if (table != null)
                {
                    foreach (JsonNode e in table)
                    {
                        string kind = str(e, "kind"), qualifiedName = str(e, "qualifiedName"), uid = str(e, "uid");
                        if (kind != null && qualifiedName != null && uid != null)
                        {
                            uids.Add(new ElementUidEntry(kind, qualifiedName, uid, str(e, "arbitrationKey") ?? ""));
                        }
                    }
                }
                return new Tuple<bool, FSharpOption<string>, FSharpList<ElementUidEntry>, FSharpOption<JsonObject>>(
                    true, string.IsNullOrWhiteSpace(sha) ? null : FSharpOption<string>.Some(sha), ListModule.OfSeq(uids), FSharpOption<JsonObject>.Some(meta));
            }

            /// <summary>
            /// Ends a verification job: COMPLETED, or PARTIAL when some scans were verified and
            /// partial results are allowed, else FAILED; a cancelled or obsolete job keeps its
            /// state. Progress is 100 for a completed job.
            /// </summary>
            internal void finishVerifyJobState(HostSerializers.BgJobEntry entry, bool completed, bool allowPartial)
            {
                if (string.Equals(entry.state, "CANCELLED") || string.Equals(entry.state, "OBSOLETE"))
                {
                    return;
                }
                entry.state = completed ? "COMPLETED" : (allowPartial && entry.scansVerified > 0 ? "PARTIAL" : "FAILED");
                if (completed)
                {
                    entry.progressPct = 100;
                }
                entry.updatedAt = DateTime.UtcNow.ToString("o");
            }
        }
    }
}
