using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;

namespace Melronor.Host
{
    // The verify.run field projection allow-list and copier and the public execution error's
    // category that Program.16 reads and no file held (002-start).
    public static partial class HostStateModule
    {
        public partial class HostState
        {
            /// <summary>
            /// The top-level fields of a verification result (PopulateVerificationResult,
            /// WriteIrTraceSummary, the interlock evidence, the verify.run options) plus the two
            /// dynamic-key objects.
            /// </summary>
            internal static readonly FSharpSet<string> allowedVerifyTopFields = SetModule.OfArray(new[]
            {
                "planStatus", "executionScope", "physicalExecution", "projectName", "projectUid", "verdict",
                "evidenceStatus", "guardInputs", "scansVerified", "traceSummary", "apiAdmission", "roundSummary",
                "interlocks", "effectiveInterlocks", "irTrace", "irTraceScans", "io", "externalBinaryHashes",
                "cycleTime", "runtimeMeasurement", "rtZeroAllocGate", "verbosity", "diagnosticSummary"
            });

            /// <summary>The objects whose keys are data (io channel ids, SHA digests): any key below them is valid.</summary>
            internal static readonly FSharpSet<string> allowedVerifyDynamicObjectPrefixes = SetModule.OfArray(new[] { "io", "externalBinaryHashes" });

            /// <summary>The listed nested children of the fixed result objects, by dotted parent path.</summary>
            internal static readonly FSharpMap<string, FSharpList<string>> allowedVerifyNestedChildren = MapModule.OfArray(new[]
            {
                new System.Tuple<string, FSharpList<string>>("traceSummary", ListModule.OfArray(new[] { "scans", "workGoingEntries", "workFinishEntries", "workNormalCompletions", "workFinishScans" }))
            });

            /// <summary>
            /// Copies the value at the dotted path of src into dst under the same path, creating the
            /// intermediate objects; a path that does not resolve copies nothing.
            /// </summary>
            internal static void copyDotPathInto(JsonObject src, FSharpList<string> segments, JsonObject dst)
            {
                if (segments.IsEmpty || src == null) return;
                string head = segments.Head;
                if (!src.ContainsKey(head)) return;
                JsonNode value = src[head];
                if (segments.Tail.IsEmpty)
                {
                    dst[head] = value?.DeepClone();
                    return;
                }
                if (value is not JsonObject child) return;
                if (dst[head] is not JsonObject target)
                {
                    target = new JsonObject();
                    dst[head] = target;
                }
                copyDotPathInto(child, segments.Tail, target);
            }

            /// <summary>Adds the error's category, inferred from its stable code, to an error object.</summary>
            internal static void attachCatalogMetadata(JsonObject error)
            {
                string code = error["code"]?.GetValue<string>() ?? "";
                error["category"] = JsonValue.Create(HostProgram.ClassifyErrorCategory(code, "", null));
            }
        }
    }
}
