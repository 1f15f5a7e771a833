/*
 * Checks a simulated PLC run request against pinned SHA-256 values and either rejects it with HTTP
 * 409 or runs the closed-loop simulation and returns HTTP 200. ValidateBundleRequest is the entry
 * point for sealed bundles: it checks the request source's hash, merges the top-level and nested
 * expected artifact hashes into one, then calls CompileAndVerifyBundle. CompileAndVerifyBundle
 * compiles the bundle only when some hash is pinned and compares the compiled hashes. It then
 * either returns BuildArtifactMismatchResponse or runs the simulation through
 * BuildClosedLoopResponse. Each response is a status code paired with a JsonObject, built from an
 * ordered list of key/node pairs passed to @record.
 */
using global::System;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.Collections.Concurrent;
using global::System.Diagnostics;
using global::System.Linq;
using global::System.Text;
using global::System.Text.RegularExpressions;
using global::System.Text.Json;
using global::System.Text.Json.Nodes;
using global::System.Threading;
using global::System.Threading.Channels;
using global::System.IO;
using global::System.IO.Compression;
using global::System.Reflection;
using global::System.Net;
using global::System.Net.Http;
using global::System.Xml.Linq;
using global::Microsoft.FSharp.Core;
using global::Microsoft.FSharp.Collections;
using global::Microsoft.FSharp.Control;

namespace Melronor.Host
{
    public static partial class HostSils
    {
        /// <summary>
        /// Builds the 409 rejection for a hash mismatch. The expected hash goes under the
        /// caller-chosen key, and the actual hash goes under a key derived from that name. A
        /// missing bundle reference becomes a null "bundleRef" field rather than an absent one.
        /// </summary>
        internal static global::System.Tuple<int, global::System.Text.Json.Nodes.JsonObject> BuildArtifactMismatchResponse(global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonNode> bundleRefOpt, string fieldName, string expectedSha, string actualSha)
        {
            int code = 409;
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> status1 = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("status", global::System.Text.Json.JsonSerializer.SerializeToNode<string>("REJECTED"));
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> code1 = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("code", global::System.Text.Json.JsonSerializer.SerializeToNode<string>("SILS_ARTIFACT_SHA256_MISMATCH"));
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> expectedField = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>(fieldName, global::System.Text.Json.JsonSerializer.SerializeToNode<string>(expectedSha));
            // Only the exact, case-sensitive name "expectedCorePlanSha256" pairs with
            // "corePlanSha256". Any other fieldName, including "expectedArtifactSha256", pairs
            // with "loadedArtifactSha256".
            string actualKey = string.Equals(fieldName, "expectedCorePlanSha256", global::System.StringComparison.Ordinal) ? "corePlanSha256" : "loadedArtifactSha256";
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> actualField = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>(actualKey, global::System.Text.Json.JsonSerializer.SerializeToNode<string>(actualSha));
            string bundleRefKey = "bundleRef";
            JsonNode clone;
            // An F# None option is null at runtime, so a null test is how absence is detected. The
            // node is deep-cloned because a JsonNode that already belongs to another tree, such as
            // the request body, cannot be added to the response object.
            if (((object)(bundleRefOpt)) != null)
            {
                clone = bundleRefOpt.Value.DeepClone();
            }
            else
            {
                clone = null;
            }
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> bundleRefField = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>(bundleRefKey, clone);
            string messageKey = "message";
            // Curried three-string format. For example, fieldName "expectedArtifactSha256",
            // expected "sha256:aa", actual "sha256:bb" gives "SILS_ARTIFACT_SHA256_MISMATCH:
            // expected expectedArtifactSha256 'sha256:aa' but compiled SHA-256 is 'sha256:bb'."
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> messageFormat = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, string>>("SILS_ARTIFACT_SHA256_MISMATCH: expected %s '%s' but compiled SHA-256 is '%s'."));
            string message = messageFormat.Invoke(fieldName).Invoke(expectedSha).Invoke(actualSha);
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> messageField = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>(messageKey, global::System.Text.Json.JsonSerializer.SerializeToNode<string>(message));
            // The fields are passed to @record in this order: status, code, expected, actual,
            // bundleRef, message.
            FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>> fields = FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(status1, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(code1, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(expectedField, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(actualField, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(bundleRefField, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(messageField, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Empty))))));
            return new global::System.Tuple<int, global::System.Text.Json.Nodes.JsonObject>(code, @record(fields));
        }

        /// <summary>
        /// Runs the closed-loop simulation once with no injection, then flattens its summary into a
        /// 200 response. Optional summary values become explicit null fields, so the response
        /// always has the same set of keys. unitVar is not read.
        /// </summary>
        internal static global::System.Tuple<int, global::System.Text.Json.Nodes.JsonObject> BuildClosedLoopResponse(global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.PlantProgram> plants, int maxScans, int maxSampledFrames, string runId, string docKey, string entryRef, string termRef, string effSource, int effPeriodMs, global::Microsoft.FSharp.Core.FSharpOption<string> resolvedBundleIdOpt, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            JsonNodeOptions? nodeOptions = default;
            // The run is limited by maxScans, and maxSampledFrames is passed through for sampling.
            // This call does its own work from effSource and plants and does not reuse any bundle
            // compiled by the caller.
            global::Melronor.Runtime.DsRtSilsRuntime.DsRtSilsRunSummary summary = global::Melronor.Runtime.DsRtSilsRuntime.runClosedLoopCustom(runId, docKey, effSource, plants, entryRef, termRef, effPeriodMs, maxScans, global::Melronor.Runtime.DsRtSilsRuntime.emptyInjection, maxSampledFrames);
            JsonArray logArr = new JsonArray(nodeOptions);
            FSharpList<string> logs = summary.LogLines;
            // Build logs JSON array.
            FSharpList<string> logsTail = logs.TailOrNull;
            // In an F# list, the empty list is the only node whose TailOrNull is null, so the loop
            // runs once per element. For logs ["a","b"], it adds "a" (tail ["b"]), then "b" (tail
            // []), then stops when [] gives a null tail.
            while (((object)(logsTail)) != null)
            {
                // Takes the head of the current list before advancing to its tail, so the log
                // order is kept.
                string logLine = logs.HeadOrDefault;
                logArr.Add(global::System.Text.Json.JsonSerializer.SerializeToNode<string>(logLine));
                logs = logsTail;
                logsTail = logs.TailOrNull;
            }
            JsonNode verdictNode;
            {
                global::System.Text.Json.Nodes.JsonObject receipt = summary.ReceiptJson;
                JsonNode receiptVerdictLeading;
                // The receipt's own verdict takes precedence over summary.Verdict. The fallback
                // string is used when the receipt is null, lacks the key, or holds a JSON null
                // there.
                if ((!((object)(receipt) == null)) && summary.ReceiptJson.ContainsKey("verdict"))
                {
                    JsonNode receiptVerdict = ((JsonNode)summary.ReceiptJson)["verdict"];
                    if (!((object)(receiptVerdict) == null))
                    {
                        // The receipt object itself is also put in the response under "receipt". A
                        // node cannot have two parents, so the verdict is copied rather than
                        // moved.
                        receiptVerdictLeading = ((JsonNode)summary.ReceiptJson)["verdict"].DeepClone();
                    }
                    else
                    {
                        // The key exists but maps to a JSON null, which the indexer returns as a
                        // C# null. That case is treated the same as a missing key.
                        receiptVerdictLeading = global::System.Text.Json.JsonSerializer.SerializeToNode<string>(summary.Verdict);
                    }
                }
                else
                {
                    receiptVerdictLeading = global::System.Text.Json.JsonSerializer.SerializeToNode<string>(summary.Verdict);
                }
                verdictNode = receiptVerdictLeading;
            }
            int code = 200;
            // These five fields are constants, identical in every successful response, regardless
            // of the plants or source.
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> status2 = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("status", global::System.Text.Json.JsonSerializer.SerializeToNode<string>("OK"));
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> executionConfig = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("executionConfig", global::System.Text.Json.JsonSerializer.SerializeToNode<string>("PLC_SILS"));
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> controllerKind = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("controllerKind", global::System.Text.Json.JsonSerializer.SerializeToNode<string>("DS_RT_PC"));
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> targetLayer = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("targetLayer", global::System.Text.Json.JsonSerializer.SerializeToNode<string>("IR"));
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> evidenceTier = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("evidenceTier", global::System.Text.Json.JsonSerializer.SerializeToNode<string>("DS_ENGINE_SILS"));
            string bundleId = "bundleId";
            JsonNode bundleIdNode;
            // A null resolvedBundleIdOpt yields "bundleId": null. ValidateBundleRequest always
            // supplies the sealed bundle's id.
            if (((object)(resolvedBundleIdOpt)) != null)
            {
                bundleIdNode = global::System.Text.Json.JsonSerializer.SerializeToNode<string>(resolvedBundleIdOpt.Value);
            }
            else
            {
                bundleIdNode = null;
            }
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> bundleIdField = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>(bundleId, bundleIdNode);
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> runId1 = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("runId", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(summary.RunId));
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> verdictField = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("verdict", verdictNode);
            string reasonCode = "reasonCode";
            // reasonCode and fault use the same None-to-null mapping as bundleId.
            global::Microsoft.FSharp.Core.FSharpOption<string> reasonCodeOpt = summary.ReasonCodeOpt;
            JsonNode reasonCodeNode;
            if (((object)(reasonCodeOpt)) != null)
            {
                reasonCodeNode = global::System.Text.Json.JsonSerializer.SerializeToNode<string>(reasonCodeOpt.Value);
            }
            else
            {
                reasonCodeNode = null;
            }
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> reasonCodeField = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>(reasonCode, reasonCodeNode);
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> programName = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("programName", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(summary.ProgramName));
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> corePlanSha256 = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("corePlanSha256", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(summary.CorePlanSha256));
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> loadedArtifactSha256 = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("loadedArtifactSha256", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(summary.LoadedArtifactSha256));
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> ioBindingSha256 = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("ioBindingSha256", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(summary.IoBindingSha256));
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> usesModelStep = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("usesModelStep", global::System.Text.Json.JsonSerializer.SerializeToNode<int>(summary.UsesModelStep));
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> totalScans = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("totalScans", global::System.Text.Json.JsonSerializer.SerializeToNode<long>(summary.TotalScans));
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> completed = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("completed", global::System.Text.Json.JsonSerializer.SerializeToNode<bool>(summary.Completed));
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> terminalWorkId = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("terminalWorkId", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(summary.TerminalWorkId));
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> safeCutoff = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("safeCutoffVerified", global::System.Text.Json.JsonSerializer.SerializeToNode<bool>(summary.SafeCutoffVerified));
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> virtualSafeOutput = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("virtualSafeOutputObserved", global::System.Text.Json.JsonSerializer.SerializeToNode<bool>(summary.VirtualSafeOutputObserved));
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> mathFault = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("mathFaultActive", global::System.Text.Json.JsonSerializer.SerializeToNode<bool>(summary.MathFaultActive));
            string faultKey = "fault";
            global::Microsoft.FSharp.Core.FSharpOption<string> faultOpt = summary.FaultOpt;
            JsonNode faultNode;
            if (((object)(faultOpt)) != null)
            {
                faultNode = global::System.Text.Json.JsonSerializer.SerializeToNode<string>(faultOpt.Value);
            }
            else
            {
                faultNode = null;
            }
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> faultField = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>(faultKey, faultNode);
            // Unlike the verdict, the receipt, final frames and sampled frames are inserted
            // without cloning, so these summary nodes become children of the response object.
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> receiptField = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("receipt", (System.Text.Json.Nodes.JsonNode)summary.ReceiptJson);
            string finalSilsFrameKey = "finalSilsFrame";
            JsonNode finalSilsFrame;
            {
                // A None frame becomes a null field. A present frame is used as-is.
                global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> finalSilsFrameOpt = summary.FinalSilsFrameJson;
                if (!((object)(finalSilsFrameOpt) == null))
                {
                    finalSilsFrame = finalSilsFrameOpt.Value;
                }
                else
                {
                    finalSilsFrame = null;
                }
            }
            global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> finalSilsFrameField = new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>(finalSilsFrameKey, finalSilsFrame);
            string finalMonitorFrameKey = "finalMonitorFrame";
            JsonNode finalMonitorFrame;
            {
                global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> finalMonitorFrameOpt = summary.FinalMonitorFrameJson;
                if (!((object)(finalMonitorFrameOpt) == null))
                {
                    finalMonitorFrame = finalMonitorFrameOpt.Value;
                }
                else
                {
                    finalMonitorFrame = null;
                }
            }
            // There are 26 fields, in this order. "logs" is always an array, empty when the run
            // produced no log lines.
            FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>> resultFields = FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(status2, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(executionConfig, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(controllerKind, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(targetLayer, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(evidenceTier, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(bundleIdField, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(runId1, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(verdictField, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(reasonCodeField, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(programName, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(corePlanSha256, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(loadedArtifactSha256, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(ioBindingSha256, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(usesModelStep, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(totalScans, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(completed, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(terminalWorkId, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(safeCutoff, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(virtualSafeOutput, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(mathFault, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(faultField, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(receiptField, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(finalSilsFrameField, FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>(finalMonitorFrameKey, finalMonitorFrame), FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("sampledFrames", (System.Text.Json.Nodes.JsonNode)summary.SampledFramesJson), FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("logs", logArr), FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Empty))))))))))))))))))))))))));
            return new global::System.Tuple<int, global::System.Text.Json.Nodes.JsonObject>(code, @record(resultFields));
        }

        /// <summary>
        /// Runs the hash checks and only simulates when they pass. Compilation happens only when at
        /// least one expected hash is pinned; otherwise it goes straight to the simulation.
        /// </summary>
        internal static global::System.Tuple<int, global::System.Text.Json.Nodes.JsonObject> CompileAndVerifyBundle(global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonNode> bundleRefOpt, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.PlantProgram> plants, int maxScans, int maxSampledFrames, string runId, string docKey, string entryRef, string termRef, global::Microsoft.FSharp.Core.FSharpOption<string> topExpectedCorePlanShaOpt, string effSource, int effPeriodMs, global::Microsoft.FSharp.Core.FSharpOption<string> effExpectedArtifactOpt, global::Microsoft.FSharp.Core.FSharpOption<string> resolvedBundleIdOpt)
        {
            // Runs before any compile or run, so the scan period check applies to every path
            // through this method.
            ValidateScanPeriod(effPeriodMs, plants);
            bool hasExpectedArtifactSha = ((object)(effExpectedArtifactOpt)) != null;
            bool hasTopExpectedCorePlanSha = ((object)(topExpectedCorePlanShaOpt)) != null;
            global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<int, global::System.Text.Json.Nodes.JsonObject>> pinnedMaybe = null;
            // With neither expected hash given, pinnedMaybe stays None and the request is
            // simulated without a compile-time comparison.
            if (hasExpectedArtifactSha || hasTopExpectedCorePlanSha)
            {
                global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Runtime.DsRtSilsRuntime.CompiledSilsRtBundle, global::System.Tuple<string, string>> bundleResult = global::Melronor.Runtime.DsRtSilsRuntime.compileSilsBundleForPlants(effSource, effPeriodMs, plants);
                // Tag 0 is the Ok case of FSharpResult. On a compile error, pinnedMaybe stays
                // None, no rejection is produced here, and the simulation below still runs.
                if (bundleResult.Tag == 0)
                {
                    global::Melronor.Runtime.DsRtSilsRuntime.CompiledSilsRtBundle bundle = bundleResult.ResultValue;
                    // Only the compiled side goes through normalizeSha256. The expected value is
                    // compared as given, ignoring case only, so an expected hash must already be
                    // in the normalized spelling to match.
                    if (hasExpectedArtifactSha && !string.Equals(effExpectedArtifactOpt.Value, global::Melronor.ArtifactScan.XilsReceiptContract.normalizeSha256(bundle.LoadedArtifactSha256), global::System.StringComparison.OrdinalIgnoreCase))
                    {
                        pinnedMaybe = global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<int, global::System.Text.Json.Nodes.JsonObject>>.Some(global::Melronor.Host.HostSils.BuildArtifactMismatchResponse(bundleRefOpt, "expectedArtifactSha256", effExpectedArtifactOpt.Value, bundle.LoadedArtifactSha256));
                    }
                    else if (hasTopExpectedCorePlanSha && !string.Equals(topExpectedCorePlanShaOpt.Value, global::Melronor.ArtifactScan.XilsReceiptContract.normalizeSha256(bundle.CorePlanSha256), global::System.StringComparison.OrdinalIgnoreCase))
                    {
                        // This branch is reached only when the artifact hash was absent or
                        // matched. When both hashes differ, only the artifact mismatch is
                        // reported.
                        pinnedMaybe = global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<int, global::System.Text.Json.Nodes.JsonObject>>.Some(global::Melronor.Host.HostSils.BuildArtifactMismatchResponse(bundleRefOpt, "expectedCorePlanSha256", topExpectedCorePlanShaOpt.Value, bundle.CorePlanSha256));
                    }
                }
            }
            // A recorded mismatch short-circuits the run, and its 409 pair is returned unchanged.
            if (!((object)(pinnedMaybe) == null))
            {
                return pinnedMaybe.Value;
            }
            else
            {
                // null stands for the F# unit argument.
                return global::Melronor.Host.HostSils.BuildClosedLoopResponse(plants, maxScans, maxSampledFrames, runId, docKey, entryRef, termRef, effSource, effPeriodMs, resolvedBundleIdOpt, null);
            }
        }

        /// <summary>
        /// Handles a request tied to a sealed bundle. The simulation runs on the sealed bundle's
        /// ds2Source and period, with its bundleId, not on the request's source. The request source
        /// is used only for the hash check below.
        /// </summary>
        internal static global::System.Tuple<int, global::System.Text.Json.Nodes.JsonObject> ValidateBundleRequest(global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonNode> bundleRefOpt, global::Microsoft.FSharp.Core.FSharpOption<string> reqSourceOpt, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.PlantProgram> plants, int maxScans, int maxSampledFrames, string runId, string docKey, string entryRef, string termRef, global::Microsoft.FSharp.Core.FSharpOption<string> topExpectedArtifactShaOpt, global::Microsoft.FSharp.Core.FSharpOption<string> topExpectedCorePlanShaOpt, global::System.Text.Json.Nodes.JsonNode bn, global::Melronor.Host.HostStateModule.SealedPlcBundle sealedBundle, global::Microsoft.FSharp.Core.FSharpOption<string> nestedExpectedShaOpt, int effPeriodMs, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            bool sourceMismatch;
            // When no source is sent, the check is skipped and treated as a match. When one is
            // sent, its prefixed UTF-8 SHA-256 must equal sealedBundle.sourceSha256, ignoring
            // case.
            if (((object)(reqSourceOpt)) != null)
            {
                sourceMismatch = !string.Equals(global::Melronor.ArtifactScan.XilsReceiptContract.sha256Utf8Prefixed(reqSourceOpt.Value), sealedBundle.sourceSha256, global::System.StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                sourceMismatch = false;
            }
            if (sourceMismatch)
            {
                string messageK = "message";
                // The rejection copies bn, not bundleRefOpt, into "bundleRef", and carries no
                // expected or actual hash fields.
                return new global::System.Tuple<int, global::System.Text.Json.Nodes.JsonObject>(409, @record(FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("status", global::System.Text.Json.JsonSerializer.SerializeToNode<string>("REJECTED")), FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("code", global::System.Text.Json.JsonSerializer.SerializeToNode<string>("SILS_BUNDLE_SOURCE_MISMATCH")), FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>("bundleRef", bn.DeepClone()), FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Cons(new global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>(messageK, global::System.Text.Json.JsonSerializer.SerializeToNode<string>("SILS_BUNDLE_SOURCE_MISMATCH: request source SHA-256 does not match sealed bundle sourceSha256.")), FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>>.Empty))))));
            }
            {
                FSharpOption<string> topArtifactSha = topExpectedArtifactShaOpt;
                FSharpOption<string> nestedSha = nestedExpectedShaOpt;
                FSharpResult<FSharpOption<string>, global::System.Tuple<string, string>> resolved;
                // Merges the two optional expected artifact hashes. Both present and equal gives
                // the top one. Both present and different is an error. One present gives that one.
                // Neither gives None, which later skips the artifact check.
                if (((object)(topArtifactSha)) != null)
                {
                    if (((object)(nestedSha)) != null)
                    {
                        // The values match ignoring case. For example, top "sha256:AB" and nested
                        // "sha256:ab" agree, and the top spelling "sha256:AB" is the one kept.
                        if (string.Equals(topArtifactSha.Value, nestedSha.Value, global::System.StringComparison.OrdinalIgnoreCase))
                        {
                            string topShaVal = topArtifactSha.Value;
                            resolved = FSharpResult<FSharpOption<string>, global::System.Tuple<string, string>>.NewOk(FSharpOption<string>.Some(topShaVal));
                        }
                        else
                        {
                            string topShaVal = topArtifactSha.Value;
                            string nestShaVal = nestedSha.Value;
                            // The error carries (top, nested) in that order. That order decides
                            // which value is reported as expected and which as actual.
                            resolved = FSharpResult<FSharpOption<string>, global::System.Tuple<string, string>>.NewError(new global::System.Tuple<string, string>(topShaVal, nestShaVal));
                        }
                    }
                    else
                    {
                        string topShaVal = topArtifactSha.Value;
                        resolved = FSharpResult<FSharpOption<string>, global::System.Tuple<string, string>>.NewOk(FSharpOption<string>.Some(topShaVal));
                    }
                }
                else
                {
                    if (((object)(nestedSha)) != null)
                    {
                        string nestShaVal = nestedSha.Value;
                        resolved = FSharpResult<FSharpOption<string>, global::System.Tuple<string, string>>.NewOk(FSharpOption<string>.Some(nestShaVal));
                    }
                    else
                    {
                        // None here means no artifact hash is pinned. The core-plan hash can still
                        // trigger compilation in CompileAndVerifyBundle.
                        resolved = FSharpResult<FSharpOption<string>, global::System.Tuple<string, string>>.NewOk(((FSharpOption<string>)(null)));
                    }
                }
                FSharpResult<FSharpOption<string>, global::System.Tuple<string, string>> m = resolved;
                // A conflict is rejected before anything is compiled or run.
                if (!(m.Tag == 0))
                {
                    global::System.Tuple<string, string> topSha = m.ErrorValue;
                    // Because the field name is "expectedArtifactSha256", the nested hash is
                    // reported under "loadedArtifactSha256" and shown in the message as the
                    // compiled SHA-256. It is not a compiled value.
                    return global::Melronor.Host.HostSils.BuildArtifactMismatchResponse(bundleRefOpt, "expectedArtifactSha256", topSha.Item1, topSha.Item2);
                }
                else
                {
                    // The merged artifact hash becomes effExpectedArtifactOpt, while the core-plan
                    // hash is passed through unchanged. The sealed source and bundle id replace
                    // anything in the request, so a sealed bundle's run never depends on the
                    // request source text.
                    return global::Melronor.Host.HostSils.CompileAndVerifyBundle(bundleRefOpt: bundleRefOpt, plants: plants, maxScans: maxScans, maxSampledFrames: maxSampledFrames, runId: runId, docKey: docKey, entryRef: entryRef, termRef: termRef, topExpectedCorePlanShaOpt: topExpectedCorePlanShaOpt, effSource: sealedBundle.ds2Source, effPeriodMs: effPeriodMs, effExpectedArtifactOpt: m.ResultValue, resolvedBundleIdOpt: global::Microsoft.FSharp.Core.FSharpOption<string>.Some(sealedBundle.bundleId));
                }
            }
        }
    }
}
