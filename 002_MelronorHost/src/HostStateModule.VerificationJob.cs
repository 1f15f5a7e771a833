/*
 * Runs a verification job and turns a token-driven cancellation into a rejected-job result, and
 * builds the option and profile values a verification or export request needs from its JSON
 * payload. The `FSharpOption` values here are null when they are None, and an `FSharpList` is
 * empty when `TailOrNull` is null; every branch below relies on these two tests.
 * RunVerificationJob delegates all of the real work to RunVerificationJobCore. The target-set
 * helpers read a target request from a `Result` produced elsewhere, where a None value means the
 * caller named no targets. AddLocalPlcAndAasHandoff only changes the result object it is given.
 */
namespace Melronor.Host
{
    using Core = global::Microsoft.FSharp.Core;
    using Operators = global::Microsoft.FSharp.Core.Operators;
    using FSharpChoice2 = global::Microsoft.FSharp.Core.FSharpChoice<global::System.Text.Json.Nodes.JsonObject, global::System.Tuple<string, string>>;
    using System.Runtime.CompilerServices;
    using global::System.Text.Json.Nodes;
    using global::System.Text.Json;
    using global::Melronor.Core;
    using global::Microsoft.FSharp.Core;
    using global::Microsoft.FSharp.Collections;
    using global::System.Text;
    using global::System.Security.Cryptography;
    using global::System.Text.RegularExpressions;
    using global::System.Threading;
    using global::System.IO;
    using global::System.Runtime.InteropServices;
    using global::System.Threading.Tasks;
    using global::Melronor.Ir;
    using global::Melronor.Runtime;
    using global::Melronor.Codegen;
    using global::Melronor.Aas;
    using global::Melronor.Export.Abstractions;
    using global::System;
    using global::Microsoft.FSharp.Core.CompilerServices;

    public static partial class HostStateModule
    {
        /// <summary>
        /// Returns whatever RunVerificationJobCore returns; only a cancellation that the job's own
        /// token source asked for is turned into a rejection. The trailing `Unit` parameter is not
        /// used.
        /// </summary>
        internal static global::Microsoft.FSharp.Core.FSharpChoice<global::System.Text.Json.Nodes.JsonObject, global::System.Tuple<string, string, string>> RunVerificationJob(HostStateModule.HostState @this, bool isPublicMcp, bool isVerifyStatusOp, string src, global::Melronor.Core.SdfDocument sdf, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.Diagnostic> diags, global::Melronor.Ir.ControlProjectIr ir, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>> stimulusResolved, global::Microsoft.FSharp.Collections.FSharpList<string> initialTokensUnresolved, global::Microsoft.FSharp.Collections.FSharpMap<string, int> initToks, global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Collections.FSharpSet<string>> extStim, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrApiRound> repeatRound, int publicScanBudget, bool scansBudgetClamped, int scans, string verbosity, string viewMode, global::Melronor.Core.EnrichedSdfMetadata meta, global::Microsoft.FSharp.Core.FSharpOption<int> fromScanOpt, global::Microsoft.FSharp.Core.FSharpOption<int> toScanOpt, global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Collections.FSharpSet<string>> workFilterOpt, int rtScans, global::Microsoft.FSharp.Core.FSharpOption<int> targetCtOpt, bool runMut, string executionId, global::Microsoft.FSharp.Core.FSharpOption<HostStateModule.ProbeAdaptivePlanContext> probePlanCtxOpt, string runSpecHash, global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Collections.FSharpList<string>> keepPathsOpt, global::System.Threading.CancellationTokenSource cts, HostSerializers.BgJobEntry jobEntry, global::Microsoft.FSharp.Core.FSharpRef<bool> wallClockExpired, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject>> publicErrorDetail, global::Microsoft.FSharp.Core.Unit unitVar0)
        {
            global::Microsoft.FSharp.Core.FSharpChoice<global::System.Text.Json.Nodes.JsonObject, global::System.Tuple<string, string, string>> fSharpChoice2;
            try
            {
                // All arguments pass through unchanged, and null stands for the `Unit` argument.
                fSharpChoice2 = global::Melronor.Host.HostStateModule.RunVerificationJobCore(@this, isPublicMcp, isVerifyStatusOp, src, sdf, diags, ir, stimulusResolved, initialTokensUnresolved, initToks, extStim, repeatRound, publicScanBudget, scansBudgetClamped, scans, verbosity, viewMode, meta, fromScanOpt, toScanOpt, workFilterOpt, rtScans, targetCtOpt, runMut, executionId, probePlanCtxOpt, runSpecHash, keepPathsOpt, cts, jobEntry, wallClockExpired, publicErrorDetail, null);
            }
            catch (global::System.Exception e)
            {
                // A thrown object that does not derive from `Exception` reaches this handler
                // wrapped in `RuntimeWrappedException`; unwrapping it lets the type test below see
                // the real exception.
                var @_exn = (e is global::System.Runtime.CompilerServices.RuntimeWrappedException ? ((global::System.Runtime.CompilerServices.RuntimeWrappedException)e).WrappedException : e);
                global::System.Exception ex = (global::System.Exception)@_exn;
                // Both conditions must hold. An `OperationCanceledException` raised while `cts`
                // was not cancelled, such as one from another token, is rethrown as an ordinary
                // failure rather than reported as a cancelled job.
                if (ex is global::System.OperationCanceledException && cts.IsCancellationRequested)
                {
                    string eventCode = "HOST-E499_JOB_CANCELLED";
                    FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> format = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, int, int>>("Verification job '%s' was cancelled via CancellationToken after %d/%d scans."));
                    // Fills the job id, the scans already verified and the requested scan count.
                    // For example, job "j1" stopped after 40 of 100 scans gives "...after 40/100
                    // scans." `scansVerified` is read at catch time, so it holds the progress made
                    // before the cancellation.
                    string msg = FSharpFunc<string, int>.InvokeFast<int, string>(new HostStateModule.JobCancelledFormatter(format), jobEntry.jobId, jobEntry.scansVerified, scans);
                    // The rejection is built by RejectCancelledJob with the event code above, and
                    // that result becomes the job's result in place of an exception.
                    fSharpChoice2 = global::Melronor.Host.HostStateModule.RejectCancelledJob<global::System.Text.Json.Nodes.JsonObject>(@this, jobEntry, publicErrorDetail, eventCode, msg, false);
                }
                else
                {
                    // A bare `throw` keeps the original stack trace for any failure that is not a
                    // requested cancellation.
                    throw;
                }
            }
            return fSharpChoice2;
        }

        internal static global::Microsoft.FSharp.Core.FSharpOption<string> FindManifestResourceUri(global::System.Text.Json.Nodes.JsonArray manifest, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, bool> pred)
        {
            // `TryPick` walks the manifest in array order and stops at the first node for which
            // the selector yields Some. It returns None (null) for an empty manifest or when no
            // node matches.
            return global::Microsoft.FSharp.Collections.SeqModule.TryPick<global::System.Text.Json.Nodes.JsonNode, string>(new global::Melronor.Host.HostStateModule.ManifestUriSelector(pred), manifest);
        }

        /// <summary>
        /// Mutates `resultObj` in place, adding `resourceUri` when a manifest entry is found and
        /// always setting `localPlcAndAasHandoff`. The indexer overwrites any value already stored
        /// under either key.
        /// </summary>
        internal static void AddLocalPlcAndAasHandoff(global::System.Text.Json.Nodes.JsonObject resultObj, global::Microsoft.FSharp.Collections.FSharpList<string> targets, global::System.Text.Json.Nodes.JsonArray manifest, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            global::Microsoft.FSharp.Core.FSharpOption<string> fSharpOption;
            // The choice between the zip and HTML preference depends only on whether any target
            // string passes the zip-suffix predicate. An empty target list takes the HTML branch.
            if (global::Microsoft.FSharp.Collections.ListModule.Exists<string>(global::Melronor.Host.HostStateModule.EndsWithZipSuffixPredicate.Instance, targets))
            {
                var preferredUri = global::Melronor.Host.HostStateModule.FindManifestResourceUri(manifest, global::Melronor.Host.HostStateModule.CanonicalZipNamePredicate.Instance);
                // The fallback accepts any JSON object, so it yields the URI of the first manifest
                // entry the selector can read. It is evaluated even when the preferred lookup
                // already succeeded.
                var fallbackUri = global::Melronor.Host.HostStateModule.FindManifestResourceUri(manifest, global::Melronor.Host.HostStateModule.AcceptEveryJsonObject.Instance);
                // The preferred match wins. When neither lookup finds anything, the option stays
                // None and no `resourceUri` key is written.
                fSharpOption = ((preferredUri != null) ? preferredUri : fallbackUri);
            }
            else
            {
                // Same two-step lookup as the zip branch, but preferring the canonical HTML entry.
                var preferredUri = global::Melronor.Host.HostStateModule.FindManifestResourceUri(manifest, global::Melronor.Host.HostStateModule.CanonicalHtmlNamePredicate.Instance);
                var fallbackUri = global::Melronor.Host.HostStateModule.FindManifestResourceUri(manifest, global::Melronor.Host.HostStateModule.AcceptEveryJsonObject.Instance);
                fSharpOption = ((preferredUri != null) ? preferredUri : fallbackUri);
            }
            FSharpOption<string> optUri = fSharpOption;
            if (optUri != null)
            {
                var uri0 = optUri;
                string uri1;
                ((JsonNode)resultObj)["resourceUri"] = JsonValue.Create(uri1 = uri0.Value);
            }
            // Every value in the handoff object is a fixed string, so its content never depends on
            // the job's result. Only its presence in `resultObj` changes.
            var handoff = new JsonObject();
            ((JsonNode)handoff)["schema"] = JsonValue.Create("melronor-local-plc-aas-handoff/1");
            ((JsonNode)handoff)["executionBoundary"] = JsonValue.Create("CLIENT_LOCAL_ONLY");
            ((JsonNode)handoff)["zeroRetentionEndpoint"] = JsonValue.Create("https://vendor.example/mcp/zero-retention");
            ((JsonNode)handoff)["zeroRetentionQueryEndpoint"] = JsonValue.Create("https://vendor.example/mcp?opt_in=zero-retention");
            ((JsonNode)handoff)["zeroRetentionHeader"] = JsonValue.Create("X-Melronor-Remote-Opt-In: zero-retention");
            ((JsonNode)handoff)["playUrl"] = JsonValue.Create("https://vendor.example/play");
            ((JsonNode)handoff)["localMcpGuideUrl"] = JsonValue.Create("https://vendor.example/mcp-guide#product-download");
            ((JsonNode)handoff)["aasStandard"] = JsonValue.Create("IDTA 01005 v3.0.1 (SM_01..07)");
            var arr = new JsonArray();
            // Seven display names, each ending in the short target token used elsewhere for that
            // vendor. They are copied into the JSON array in this order.
            var list = new[]
            {
                "LS ELECTRIC XG5000 (xgi)",
                "Siemens TIA Portal (tia)",
                "Mitsubishi GX Works3 (gxw3)",
                "Rockwell Studio 5000 (l5x)",
                "Omron Sysmac Studio (sysmac)",
                "CODESYS V3 (codesys)",
                "Beckhoff TwinCAT 3 (twincat)"
            };
            FSharpList<string> source = global::Microsoft.FSharp.Collections.ListModule.OfArray<string>(list);
            FSharpList<string> tail;
            // The loop stops when it reaches the empty list, the only node whose `TailOrNull` is
            // null, so every element, including the last, is added once.
            for (; !object.ReferenceEquals((tail = source.TailOrNull), null); source = tail)
            {
                string vendorDisplayName = source.HeadOrDefault;
                arr.Add(JsonValue.Create(vendorDisplayName));
            }
            ((JsonNode)handoff)["supportedPlcVendors"] = arr;
            ((JsonNode)handoff)["notice"] = JsonValue.Create("Public /mcp never compiles customer PLC/AASX on the server (MELRONOR-ZERO-EXPOSURE-1). Paste this verified ds2 v2; source into /play (Browser WASM, 0 upload) or run Local stdio MCP (Melronor.Host --stdio) to export all 7 PLC vendor bundles and project.aasx locally.");
            ((JsonNode)resultObj)["localPlcAndAasHandoff"] = handoff;
        }

        /// <summary>
        /// Returns the options object the caller should use. A non-null `dppOptions` key takes
        /// precedence over `engineeringOptions`, and an absent payload or absent keys give an empty
        /// object.
        /// </summary>
        internal static global::Microsoft.FSharp.Core.FSharpResult<global::System.Text.Json.Nodes.JsonObject, global::System.Tuple<string, string>> ResolveEngineeringOptions2(global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> payloadOpt, global::Microsoft.FSharp.Core.Unit unitVar0)
        {
            if (payloadOpt != null)
            {
                var _top = payloadOpt;
                var payload = _top.Value;
                // A key that is present but holds JSON null counts as absent, so `{"dppOptions":
                // null, "engineeringOptions": {...}}` falls through to the engineering options.
                if (payload.ContainsKey("dppOptions") && !object.ReferenceEquals(((JsonNode)payload)["dppOptions"], null))
                {
                    JsonObject _dppObj;
                    if ((_dppObj = (((JsonNode)payload)["dppOptions"] as JsonObject)) != null)
                    {
                        // A JSON node can belong to only one parent. The deep clone gives the
                        // caller a detached copy it can attach or change without touching the
                        // request payload.
                        return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(((JsonNode)_dppObj).DeepClone().AsObject());
                    }
                    // Strings, numbers and arrays under `dppOptions` are rejected rather than
                    // ignored, so the engineering options are never consulted in that case.
                    return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("DPP-E400_INVALID_OPTIONS", "dppOptions must be a JSON object."));
                }
                if (payload.ContainsKey("engineeringOptions") && !object.ReferenceEquals(((JsonNode)payload)["engineeringOptions"], null))
                {
                    var targetEo = ((JsonNode)payload)["engineeringOptions"];
                    JsonObject _eoObj;
                    if ((_eoObj = (targetEo as JsonObject)) != null)
                    {
                        // Unlike `dppOptions`, this object is not cloned here; its validation and
                        // result are left to ValidateEngineeringOptions.
                        return global::Melronor.Host.HostStateModule.ValidateEngineeringOptions(_eoObj, null);
                    }
                    return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("DPP-E400_INVALID_OPTIONS", "engineeringOptions must be a JSON object."));
                }
            }
            return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(new JsonObject());
        }

        /// <summary>
        /// Yields the profile string to use. An absent or JSON-null `targetProfile` gives the
        /// default `PLCOPEN_TC6_NUMERIC/1`, which is returned without checking it against
        /// `allCanons`.
        /// </summary>
        internal static global::Microsoft.FSharp.Core.FSharpResult<string, string> ResolveTargetProfile(global::Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> payloadOpt, global::Microsoft.FSharp.Core.FSharpResult<global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Collections.FSharpSet<string>>, string> targetValidationResult, global::Microsoft.FSharp.Collections.FSharpSet<string> xgiTargetSet, global::Microsoft.FSharp.Collections.FSharpSet<string> tiaTargetSet, global::Microsoft.FSharp.Collections.FSharpSet<string> gxw3TargetSet, global::Microsoft.FSharp.Collections.FSharpSet<string> l5xTargetSet, global::Microsoft.FSharp.Collections.FSharpSet<string> sysmacTargetSet, global::Microsoft.FSharp.Collections.FSharpSet<string> codesysTargetSet, global::Microsoft.FSharp.Collections.FSharpSet<string> twincatTargetSet, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            FSharpOption<FSharpSet<string>> targetRequestOpt = targetValidationResult.ResultValue;
            FSharpSet<string> defaultCanonicalProfileSet = new FSharpSet<string>(new[] { "LS_XG5000_XGI_COMPACT/1", "PLCOPEN_TC6_NUMERIC/1", "PLCOPEN_TC6_NUMERIC_INDEXED/1" });
            FSharpSet<string> peers;
            // With no explicit target request, the allowed set is the 3 default profiles joined
            // with the 9 peer profiles, 12 in all. With a request, the allowed set is whatever
            // ResolveRequestedCanonicalProfiles derives from the per-vendor target sets and the
            // defaults.
            FSharpSet<string> allCanons = ((targetRequestOpt != null) ? global::Melronor.Host.HostStateModule.ResolveRequestedCanonicalProfiles(xgiTargetSet, tiaTargetSet, gxw3TargetSet, l5xTargetSet, sysmacTargetSet, codesysTargetSet, twincatTargetSet, targetRequestOpt, defaultCanonicalProfileSet, null) : SetModule.Union(defaultCanonicalProfileSet, peers = new FSharpSet<string>(new[] { "LS_XGI_USERFB_MINRUNG/1", "LS_XG5000_XGI_USERFB/1", "SIEMENS_TIA_USERFB_MINRUNG/1", "SIEMENS_S7_1500_OPENNESS/1", "MITSUBISHI_GXW3_USERFB_MINRUNG/1", "ROCKWELL_L5X_AOI_MINRUNG/1", "OMRON_SYSMAC_USERFB_MINRUNG/1", "CODESYS_V3_USERFB_MINRUNG/1", "BECKHOFF_TWINCAT3_USERFB_MINRUNG/1" })));
            if (payloadOpt != null)
            {
                var _top = payloadOpt;
                var payload = _top.Value;
                if (payload.ContainsKey("targetProfile") && !object.ReferenceEquals(((JsonNode)payload)["targetProfile"], null))
                {
                    JsonValue _tpJT;
                    // Objects and arrays are not `JsonValue`, so they skip to the type error at
                    // the end of this block.
                    if ((_tpJT = (((JsonNode)payload)["targetProfile"] as JsonValue)) != null)
                    {
                        var jv = _tpJT;

                        // `TryGetValue<string>` fails for JSON numbers and booleans, which get the
                        // same "must be a string" error as objects.
                        if (jv.TryGetValue<string>(out string v))
                        {
                            // Surrounding whitespace is ignored: `" PLCOPEN_TC6_NUMERIC/1 "`
                            // becomes `"PLCOPEN_TC6_NUMERIC/1"`. Matching against the set after
                            // trimming is exact, so any difference in case fails.
                            var t = v.Trim();
                            if (string.IsNullOrEmpty(t) || !allCanons.Contains(t))
                            {
                                // A blank or whitespace-only value reaches this branch with an
                                // empty `t`, so the message shows `''`.
                                return FSharpResult<string, string>.NewError(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Unsupported targetProfile '%s' for requested targets. Supported canonical profiles: PLCOPEN_TC6_NUMERIC/1, LS_XG5000_XGI_COMPACT/1.")).Invoke(t));
                            }
                            return FSharpResult<string, string>.NewOk(t);
                        }
                        return FSharpResult<string, string>.NewError("targetProfile must be a string.");
                    }
                    return FSharpResult<string, string>.NewError("targetProfile must be a string.");
                }
            }
            return FSharpResult<string, string>.NewOk("PLCOPEN_TC6_NUMERIC/1");
        }

        /// <summary>
        /// Chooses which vendor programs need an address-collision check from the requested
        /// targets, runs the check on each, and returns `Ok` when nothing collides. Otherwise it
        /// returns `Error` holding the first diagnostic together with the full list.
        /// </summary>
        internal static global::Microsoft.FSharp.Core.FSharpResult<global::Microsoft.FSharp.Core.Unit, global::System.Tuple<global::Melronor.Export.Abstractions.ExportDiagnostic, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.ExportDiagnostic>>> CollectAddressCollisionDiagnostics(global::Microsoft.FSharp.Core.FSharpResult<global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Collections.FSharpSet<string>>, string> targetValidationResult, global::Microsoft.FSharp.Collections.FSharpSet<string> xgiTargetSet, global::Microsoft.FSharp.Collections.FSharpSet<string> tiaTargetSet, global::Microsoft.FSharp.Collections.FSharpSet<string> gxw3TargetSet, global::Microsoft.FSharp.Collections.FSharpSet<string> l5xTargetSet, global::Microsoft.FSharp.Collections.FSharpSet<string> sysmacTargetSet, global::Microsoft.FSharp.Collections.FSharpSet<string> codesysTargetSet, global::Microsoft.FSharp.Collections.FSharpSet<string> twincatTargetSet, global::Microsoft.FSharp.Collections.FSharpSet<string> canonicalPlcTargetSet, global::System.Lazy<global::Melronor.Codegen.VendorUserFbProgram> vendorProg, global::System.Lazy<global::Melronor.Codegen.VendorUserFbProgram> xgiProgPre, global::System.Lazy<global::Melronor.Codegen.VendorUserFbProgram> addrValidationProg, global::Microsoft.FSharp.Core.Unit unitVar)
        {
            FSharpOption<FSharpSet<string>> targetRequestOpt = targetValidationResult.ResultValue;

            bool xgiFileRequested;
            // With no target request, both the `xgi` and `tia` entries are added below whatever
            // IsTargetRequested returns. A request of just `{"siemens_s7_1500.scl"}` turns on
            // `tia` and leaves `xgi` off.
            if (targetRequestOpt == null)
            {
                xgiFileRequested = true;
            }
            else
            {
                FSharpSet<string> requested = targetRequestOpt.Value;
                // The generic `plc` token counts as a request for this vendor's files, as it does
                // for `tia` below.
                xgiFileRequested = requested.Contains("plc") || requested.Contains("ls_xg5000_symbols.csv") || requested.Contains("ls_xg5000_project.xml");
            }

            bool tiaFileRequested;
            if (targetRequestOpt == null)
            {
                tiaFileRequested = true;
            }
            else
            {
                FSharpSet<string> requested = targetRequestOpt.Value;
                tiaFileRequested = requested.Contains("plc") || requested.Contains("siemens_s7_1500.scl") || requested.Contains("siemens_flgnet_lad.xml");
            }

            bool canonicalPlcOnly = false;
            if (targetRequestOpt != null)
            {
                FSharpSet<string> requested = targetRequestOpt.Value;
                // True only for a non-empty request whose every entry belongs to the canonical PLC
                // target set. An empty request, or any entry outside that set, leaves it false.
                canonicalPlcOnly = !requested.IsEmpty && SetModule.IsSubset<string>(requested, canonicalPlcTargetSet);
            }

            bool aasRequested = false;
            if (targetRequestOpt != null)
            {
                FSharpSet<string> requested = targetRequestOpt.Value;
                // AAS output is only detected from an explicit request, so a run with no target
                // request never adds the `plc` entry on this account.
                aasRequested = requested.Contains("aasx") || requested.Contains("project.aasx") || requested.Contains("project_melronor_aas_1_0.aasx") || requested.Contains("melronor-aas/1.0") || requested.Contains("aas_environment_v3.json") || requested.Contains("aas_submodel_v1.json");
            }

            // Entries are added in a fixed order (xgi, tia, gxw3, l5x, sysmac, codesys, twincat,
            // plc), and the diagnostics are concatenated in this same order. Each entry pairs a
            // vendor key with an address convention and a lazy program.
            var programListBuilder = new ListCollector<Tuple<string, string, Lazy<VendorUserFbProgram>>>();
            if (global::Melronor.Host.HostStateModule.IsTargetRequested(targetRequestOpt, xgiTargetSet) || xgiFileRequested)
            {
                // `xgi` is checked against `xgiProgPre`, while the other vendor entries share
                // `vendorProg`. A `Lazy` computes its value once, so the shared program is built
                // at most once however many vendors use it.
                programListBuilder.Add(new Tuple<string, string, Lazy<VendorUserFbProgram>>("xgi", global::Melronor.Export.PlcVendors.AddressCollisionValidator.conventionIecIndexed, xgiProgPre));
            }
            if (global::Melronor.Host.HostStateModule.IsTargetRequested(targetRequestOpt, tiaTargetSet) || tiaFileRequested)
            {
                programListBuilder.Add(new Tuple<string, string, Lazy<VendorUserFbProgram>>("tia", global::Melronor.Export.PlcVendors.AddressCollisionValidator.conventionS7ByteOffset, vendorProg));
            }
            if (global::Melronor.Host.HostStateModule.IsTargetRequested(targetRequestOpt, gxw3TargetSet))
            {
                programListBuilder.Add(new Tuple<string, string, Lazy<VendorUserFbProgram>>("gxw3", global::Melronor.Export.PlcVendors.AddressCollisionValidator.conventionMelsecDevice, vendorProg));
            }
            if (global::Melronor.Host.HostStateModule.IsTargetRequested(targetRequestOpt, l5xTargetSet))
            {
                programListBuilder.Add(new Tuple<string, string, Lazy<VendorUserFbProgram>>("l5x", global::Melronor.Export.PlcVendors.AddressCollisionValidator.conventionIecIndexed, vendorProg));
            }
            if (global::Melronor.Host.HostStateModule.IsTargetRequested(targetRequestOpt, sysmacTargetSet))
            {
                programListBuilder.Add(new Tuple<string, string, Lazy<VendorUserFbProgram>>("sysmac", global::Melronor.Export.PlcVendors.AddressCollisionValidator.conventionIecIndexed, vendorProg));
            }
            if (global::Melronor.Host.HostStateModule.IsTargetRequested(targetRequestOpt, codesysTargetSet))
            {
                programListBuilder.Add(new Tuple<string, string, Lazy<VendorUserFbProgram>>("codesys", global::Melronor.Export.PlcVendors.AddressCollisionValidator.conventionIecIndexed, vendorProg));
            }
            if (global::Melronor.Host.HostStateModule.IsTargetRequested(targetRequestOpt, twincatTargetSet))
            {
                programListBuilder.Add(new Tuple<string, string, Lazy<VendorUserFbProgram>>("twincat", global::Melronor.Export.PlcVendors.AddressCollisionValidator.conventionIecIndexed, vendorProg));
            }
            if (canonicalPlcOnly || aasRequested)
            {
                // The canonical `plc` entry uses its own `addrValidationProg`, so that program is
                // only built when this branch is taken and the check forces it.
                programListBuilder.Add(new Tuple<string, string, Lazy<VendorUserFbProgram>>("plc", global::Melronor.Export.PlcVendors.AddressCollisionValidator.conventionIecIndexed, addrValidationProg));
            }
            FSharpList<Tuple<string, string, Lazy<VendorUserFbProgram>>> programs = programListBuilder.Close();
            // No selected program means nothing to validate, and the lazy programs are never
            // forced.
            if (object.ReferenceEquals(programs.TailOrNull, null))
            {
                return FSharpResult<Unit, Tuple<ExportDiagnostic, FSharpList<ExportDiagnostic>>>.NewOk(null);
            }
            // `Collect` runs the check on each program and joins all resulting diagnostics into
            // one list.
            FSharpList<ExportDiagnostic> allDiag = ListModule.Collect<Tuple<string, string, Lazy<VendorUserFbProgram>>, ExportDiagnostic>(global::Melronor.Host.HostStateModule.VendorAddressCollisionCheck.Instance, programs);
            if (object.ReferenceEquals(allDiag.TailOrNull, null))
            {
                return FSharpResult<Unit, Tuple<ExportDiagnostic, FSharpList<ExportDiagnostic>>>.NewOk(null);
            }
            ExportDiagnostic c = allDiag.HeadOrDefault;
            // The first diagnostic is returned separately for a headline error, and it also stays
            // at the head of `allDiag`. For example, with two collisions the result holds the
            // first one plus a list of both.
            return FSharpResult<Unit, Tuple<ExportDiagnostic, FSharpList<ExportDiagnostic>>>.NewError(new Tuple<ExportDiagnostic, FSharpList<ExportDiagnostic>>(c, allDiag));
        }
    }
}
