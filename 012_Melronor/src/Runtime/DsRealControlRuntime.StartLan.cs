using System;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.ArtifactScan;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static Melronor.Runtime.XgtFieldbus;

namespace Melronor.Runtime
{
    public static partial class DsRealControlRuntime
    {
        public partial class RealControlSession : IDisposable
        {
            /// <summary>
            /// LAN session: like StartVirtual, but the bundle is compiled in cfg's mode with cfg's
            /// overrides and runs over an XgtDualClient on cfg's primary/secondary endpoints. With
            /// preFlightContentionCheck, the bound output coils are probed before the first scan
            /// (active writes only with activeCoilProbePermit and safetyInterlockConfirmed);
            /// outputs contended by the PLC ladder fail the start unless allowContendedOutputs.
            /// </summary>
            public static FSharpResult<RealControlSession, Tuple<string, string, FSharpOption<JsonObject>>> StartLan(RealSessionStartConfig cfg)
            {
                FSharpResult<RealControlSession, Tuple<string, string, FSharpOption<JsonObject>>> Fail(string code, string msg, FSharpOption<JsonObject> payload) =>
                    FSharpResult<RealControlSession, Tuple<string, string, FSharpOption<JsonObject>>>.NewError(new Tuple<string, string, FSharpOption<JsonObject>>(code, msg, payload));

                FSharpResult<XgtEndpointConfig, string> primaryRes = parseEndpoint(cfg.primaryEndpoint, cfg.socketTimeoutMs);
                if (primaryRes.IsError) return Fail("HILS_INVALID_PRIMARY_ENDPOINT", primaryRes.ErrorValue, null);
                FSharpOption<XgtEndpointConfig> secondaryOpt = null;
                if (cfg.secondaryEndpointOpt != null)
                {
                    FSharpResult<XgtEndpointConfig, string> secRes = parseEndpoint(cfg.secondaryEndpointOpt.Value, cfg.socketTimeoutMs);
                    if (secRes.IsError) return Fail("HILS_INVALID_SECONDARY_ENDPOINT", secRes.ErrorValue, null);
                    secondaryOpt = FSharpOption<XgtEndpointConfig>.Some(secRes.ResultValue);
                }

                var compiledResult = compileRealControlBundleCached(cfg.ds2Source, cfg.scanPeriodMs, cfg.maxSampleAgeMsOpt, cfg.mode, cfg.addressOverrides2);
                if (compiledResult.IsError) return Fail(compiledResult.ErrorValue.Item1, compiledResult.ErrorValue.Item2, null);
                CompiledRealBundle bundle = compiledResult.ResultValue;

                // Same digest checks as StartVirtual: artifact first, then core plan.
                Tuple<string, string, string> mismatch = null;
                if (cfg.expectedArtifactSha256Opt != null && !string.IsNullOrWhiteSpace(cfg.expectedArtifactSha256Opt.Value))
                {
                    string normalized = XilsReceiptContract.normalizeSha256(cfg.expectedArtifactSha256Opt.Value);
                    if (!string.Equals(normalized, bundle.loadedArtifactSha256, StringComparison.OrdinalIgnoreCase))
                        mismatch = Tuple.Create("HILS_ARTIFACT_SHA256_MISMATCH", normalized, cfg.expectedArtifactSha256Opt.Value);
                }
                if (mismatch == null && cfg.expectedCorePlanSha256Opt != null && !string.IsNullOrWhiteSpace(cfg.expectedCorePlanSha256Opt.Value))
                {
                    string normalized = XilsReceiptContract.normalizeSha256(cfg.expectedCorePlanSha256Opt.Value);
                    if (!string.Equals(normalized, bundle.corePlanSha256, StringComparison.OrdinalIgnoreCase))
                        mismatch = Tuple.Create("HILS_CORE_PLAN_SHA256_MISMATCH", normalized, cfg.expectedCorePlanSha256Opt.Value);
                }
                if (mismatch != null)
                {
                    var digest = new JsonObject();
                    digest["expectedSha256"] = System.Text.Json.JsonSerializer.SerializeToNode(mismatch.Item2);
                    digest["loadedArtifactSha256"] = System.Text.Json.JsonSerializer.SerializeToNode(bundle.loadedArtifactSha256);
                    digest["corePlanSha256"] = System.Text.Json.JsonSerializer.SerializeToNode(bundle.corePlanSha256);
                    digest["sourceSha256"] = System.Text.Json.JsonSerializer.SerializeToNode(bundle.sourceSha256);
                    return Fail(mismatch.Item1, $"Compiled session digest (artifact='{bundle.loadedArtifactSha256}', corePlan='{bundle.corePlanSha256}', source='{bundle.sourceSha256}') does not match expected '{mismatch.Item2}'.", FSharpOption<JsonObject>.Some(digest));
                }

                string runId = cfg.runIdOpt != null && !string.IsNullOrWhiteSpace(cfg.runIdOpt.Value)
                    ? cfg.runIdOpt.Value.Trim()
                    : "hils-" + Guid.NewGuid().ToString("N").Substring(0, 12);

                var client = new XgtDualClient(primaryRes.ResultValue, secondaryOpt);
                FSharpList<XgtSlotContentionItem> contention = FSharpList<XgtSlotContentionItem>.Empty;
                if (cfg.preFlightContentionCheck && cfg.activeCoilProbePermit && cfg.safetyInterlockConfirmed)
                {
                    FSharpList<XgtResolvedAddress> addrs = ListModule.OfSeq(bundle.outputs.Select(o => o.AddressStore));
                    FSharpResult<FSharpList<XgtSlotContentionItem>, string> probe = checkOutputCoilContention(client, addrs, 50);
                    if (probe.IsError)
                    {
                        client.Dispose();
                        return Fail("HILS_PROBE_FAILED", probe.ErrorValue, null);
                    }
                    contention = probe.ResultValue;
                    FSharpList<XgtSlotContentionItem> contended = ListModule.Filter(ContendedSlotFilter.Instance, contention);
                    if (!contended.IsEmpty && !cfg.allowContendedOutputs)
                    {
                        client.Dispose();
                        return Fail("HILS_OUTPUTS_CONTENDED", "Outputs driven by the PLC ladder: " + string.Join(", ", ListModule.Map(ContendedSlotLabeler.Instance, contended)), null);
                    }
                }

                var sess = new RealControlSession(runId, cfg, bundle, client, contention);
                if (cfg.autoStartOnBoot)
                {
                    sess.EnqueueBootStart();
                }
                sess.StepManualScans(1);
                sess.StartBackgroundLoopIfNeeded();
                return FSharpResult<RealControlSession, Tuple<string, string, FSharpOption<JsonObject>>>.NewOk(sess);
            }
        }
    }
}
