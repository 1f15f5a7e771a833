// HostState.BuildScene3dBuildShowExports: the 3D Build Show export that the scene tools
// (melronor.scene.from_photo / from_drawing, build_show_demo) call with an already compiled
// project and that no file held (002-state).
using System;
using System.Text.Json.Nodes;
using Melronor.Aas;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Export.Registry;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        public partial class HostState
        {
            /// <summary>
            /// Exports each target for the compiled project with the payload's "engineeringOptions"
            /// as the engineering options and its "options" (the 3D Build Show options) as their
            /// scene3d-build-html section, and their twinBinding in the scene3d-html and film sections
            /// (EnsureTwinBindingDefaults). Every file is registered as a short-lived melronor://artifacts
            /// resource; its text is inlined only when the payload asks for includeHtml. The first
            /// failing target's (code, message) is returned.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> BuildScene3dBuildShowExports(string source, SdfDocument sdf, ControlProjectIr ir, JsonObject sdfObj, FSharpList<string> targets, FSharpOption<JsonObject> payloadOpt)
            {
                JsonObject p = payloadOpt == null ? null : payloadOpt.Value;
                JsonObject options = p != null && p["engineeringOptions"] is JsonObject eo ? eo.DeepClone().AsObject() : new JsonObject();
                if (p != null && p["options"] is JsonObject o) options["scene3d-build-html"] = o.DeepClone();
                JsonObject twin = p == null ? null : (p["twinBinding"] ?? (p["options"] as JsonObject)?["twinBinding"]) as JsonObject;
                bool includeHtml = p != null && p["includeHtml"] is JsonValue v && v.TryGetValue<bool>(out bool inc) && inc;
                string commit = Operators.DefaultArg(this.buildCommitOpt, "");
                var compiled = FSharpResult<Tuple<SdfDocument, ControlProjectIr>, Tuple<string, string>>.NewOk(new Tuple<SdfDocument, ControlProjectIr>(sdf, ir));
                string normSource = SnapshotBuilder.normalizeSource(source);

                var artifacts = new JsonArray();
                string firstUri = null;
                foreach (string target in targets)
                {
                    JsonObject targetOptions = options.DeepClone().AsObject();
                    if (twin != null) EnsureTwinBindingDefaults(FSharpList<string>.Cons(target, FSharpList<string>.Empty), targetOptions, FSharpOption<JsonObject>.Some(twin), null);
                    var exported = StudioArtifactExport.ExportStudioArtifact(null, commit, source, target, targetOptions, normSource, Math.Max(1, ir.ScanPeriodMs), compiled, null);
                    if (exported.IsError)
                    {
                        return FSharpResult<JsonObject, Tuple<string, string>>.NewError(exported.ErrorValue);
                    }
                    StudioArtifactExportResult file = exported.ResultValue;
                    artifacts.Add(this.artifactEntry(file.Format, file.FileName, file.MimeType, file.Sha256, file.Bytes, includeHtml, ref firstUri));
                }

                return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(artifactResult(new JsonObject(), HostSerializers.computeSha256Hex(source), sdfObj, commit, firstUri, artifacts));
            }

            /// <summary>
            /// One exported file of an answer, registered as a short-lived melronor://artifacts
            /// resource (the first one's URI kept in firstUri); its text inlined when includeHtml asks.
            /// </summary>
            internal JsonObject artifactEntry(string format, string fileName, string mimeType, string sha256, byte[] bytes, bool includeHtml, ref string firstUri)
            {
                string uri = this.registerEphemeralArtifactUri(fileName, mimeType, bytes);
                firstUri ??= uri;
                var entry = new JsonObject();
                entry["format"] = format;
                entry["fileName"] = fileName;
                entry["mimeType"] = mimeType;
                entry["sha256"] = sha256;
                entry["sizeBytes"] = bytes.Length;
                entry["resourceUri"] = uri;
                if (includeHtml && EngineeringCommon.isTextContentType(mimeType))
                {
                    entry["content"] = EngineeringCommon.utf8.GetString(bytes);
                }
                return entry;
            }

            /// <summary>The export answer: source sha256, seal digest, build commit, first resource URI and the files.</summary>
            internal static JsonObject artifactResult(JsonObject result, string sourceSha, JsonObject sdfObj, string commit, string firstUri, JsonArray artifacts)
            {
                result["sourceSha256"] = sourceSha;
                if (sdfObj != null && sdfObj["platformSeal"] is JsonObject seal && seal["sealDigest"] != null)
                {
                    result["sealDigest"] = seal["sealDigest"].DeepClone();
                }
                if (commit.Length > 0)
                {
                    result["buildCommit"] = commit;
                }
                if (firstUri != null)
                {
                    result["resourceUri"] = firstUri;
                }
                result["artifacts"] = artifacts;
                return result;
            }
        }
    }
}
