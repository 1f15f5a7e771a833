/*
 * Turns a tool request's payload into source text, a parsed and analyzed document, diagnostics and
 * a lowered IR, and holds the helpers that tool handlers use around that step.
 * resolveRequestSourceAndAnalyze checks a compile cache first. The cache key is built from the
 * line-ending-normalized source hash and two spec versions. The cache is skipped whenever the
 * payload carries SDF meta or zero-retention privacy is active. On a miss the method parses,
 * rejects error diagnostics, optionally rebinds meta, lowers to IR and derives a revision id.
 * Along the way it records cache, parse and lower timings in shared fields that buildTimingsObj
 * later reads, so timings describe the most recent resolution. The remaining helpers read view
 * options, judge background verification jobs, decode IDTA identifiers and map artifact aliases to
 * file names.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Melronor.Aas;
using Melronor.Core;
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
            /// Return the (sourceCode, sdf, analysisDiags, generateBlockingDiags, ir) tuple for a request.
            /// </summary>
            internal global::System.Tuple<string, SdfDocument, FSharpList<Diagnostic>, FSharpList<Diagnostic>, ControlProjectIr> resolveRequestSourceAndAnalyze(FSharpOption<JsonObject> payloadOpt, bool mutateActive)
            {
                HostStateModule.HostState _cx = this;
                // The meta tuple is (present flag, prior revision, element UIDs, raw meta object),
                // and its items are unpacked out of order.
                global::System.Tuple<bool, FSharpOption<string>, FSharpList<ElementUidEntry>, FSharpOption<JsonObject>> _metaPair = this.parseIncomingSdfMeta(payloadOpt);
                FSharpOption<string> priorRevision = _metaPair.Item2;
                FSharpOption<JsonObject> incomingMeta = _metaPair.Item4;
                FSharpList<ElementUidEntry> incomingUids = _metaPair.Item3;
                bool hasIncomingMeta = _metaPair.Item1;
                global::System.Tuple<string, int> _reqPair = this.resolveRequestSourceInput(payloadOpt);
                int targetSpecVersion = _reqPair.Item2;
                string sourceCode = _reqPair.Item1;
                // Only the hash uses the normalized text, so the same program saved with CRLF or
                // LF line endings shares one cache key; parsing and the returned source still use
                // the original sourceCode.
                string normalizedSource = sourceCode.Replace("\r\n", "\n");
                bool privacyMode = HostPrivacy.isZeroRetentionActive();

                // The key has the form "<sha256 hex>|<target spec version>|<spec version implied
                // by the DSL's language version>". For example, a target of 3 and a language
                // mapping to spec 2 give "...|3|2", so either version change misses the cache.
                string key = FSharpFunc<string, int>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>, Unit, string, string, global::System.Tuple<string, int, string>>("%s|%d|%s")
                ), HostSerializers.computeSha256Hex(normalizedSource), targetSpecVersion, HostStateModule.specVersionOfLanguage(HostStateModule.languageVersionOfDslSource(sourceCode)));

                Stopwatch queueSw = Stopwatch.StartNew();
                // Rebinding depends on the prior revision and UIDs, which are not part of the key,
                // so requests with meta never read the cache. Privacy mode also bypasses it, and a
                // null option means no entry.
                FSharpOption<global::System.Tuple<SdfDocument, FSharpList<Diagnostic>, FSharpList<Diagnostic>, ControlProjectIr, string>> cached =
                    (hasIncomingMeta || privacyMode) ? null : _cx.compileCache.TryGet(key);

                if (cached != null)
                {
                    var hit = cached.Value;
                    string cachedRevision = hit.Item5;
                    SdfDocument cachedSdf = hit.Item1;
                    ControlProjectIr cachedIr = hit.Item4;
                    FSharpList<Diagnostic> cachedBlocking = hit.Item3;
                    FSharpList<Diagnostic> cachedDiags = hit.Item2;
                    queueSw.Stop();
                    lastCacheHit.Value = true;
                    // On a hit, parse and lower times are all set to the lookup time, so
                    // buildTimingsObj does not report figures left over from an earlier compile.
                    lastCacheLookupMs.Value = Math.Round(queueSw.Elapsed.TotalMilliseconds, 4);
                    lastParseMs.Value = Math.Round(queueSw.Elapsed.TotalMilliseconds, 4);
                    lastLowerMs.Value = Math.Round(queueSw.Elapsed.TotalMilliseconds, 4);
                    // A hit only happens without incoming meta, so the rebind state is reset to
                    // the same "NO_PRIOR_META" sentinel that the miss path uses in that case.
                    lastMetaRebindState.Value = new global::System.Tuple<bool, string, FSharpList<string>, FSharpOption<JsonObject>>(false, "NO_PRIOR_META", FSharpList<string>.Empty, null);
                    _cx.setRevisionSource(cachedRevision, sourceCode);
                    // TailOrNull is null only for the empty F# list. The active source, document,
                    // IR and revision are replaced only when the caller asks, privacy is off and
                    // there are no blocking diagnostics.
                    if (mutateActive && !privacyMode && cachedBlocking.TailOrNull == null)
                    {
                        activeSource = sourceCode;
                        activeSdf = cachedSdf;
                        activeIr = cachedIr;
                        revision = cachedRevision;
                    }
                    return new global::System.Tuple<string, SdfDocument, FSharpList<Diagnostic>, FSharpList<Diagnostic>, ControlProjectIr>(sourceCode, cachedSdf, cachedDiags, cachedBlocking, cachedIr);
                }

                // Cache miss: the stopwatch still measures the time spent deciding and looking up,
                // and that time is reported as cacheLookupMs.
                queueSw.Stop();
                lastCacheHit.Value = false;
                lastCacheLookupMs.Value = Math.Round(queueSw.Elapsed.TotalMilliseconds, 4);

                Stopwatch parseSw = Stopwatch.StartNew();
                // The original, unnormalized source is parsed, so positions in diagnostics refer
                // to the text the caller sent.
                global::System.Tuple<SdfDocument, FSharpList<Diagnostic>> parsed = CoreEngine.parseAndAnalyzeDs2(sourceCode);
                SdfDocument sdf = parsed.Item1;
                FSharpList<Diagnostic> diags = parsed.Item2;
                parseSw.Stop();
                lastParseMs.Value = Math.Round(parseSw.Elapsed.TotalMilliseconds, 3);

                // Blocking diagnostics are the error-severity subset, but the exception carries
                // the full list so warnings are reported with the errors.
                FSharpList<Diagnostic> blocking = ListModule.Filter<Diagnostic>(HostStateModule.ErrorDiagnosticPredicate2.Instance, diags);
                if (blocking.TailOrNull != null)
                {
                    throw new HostMcpSpecs.HostStaticValidationException(diags);
                }

                Stopwatch lowerSw = Stopwatch.StartNew();
                // Without meta there is nothing to rebind. The unchanged document is used with
                // status "NO_PRIOR_META" and no notes, and no rebind diagnostics are added below.
                global::System.Tuple<SdfDocument, string, FSharpList<string>> rebound = hasIncomingMeta
                    ? CoreEngine.rebindSdfWithMeta(sourceCode, sdf, priorRevision, incomingUids)
                    : new global::System.Tuple<SdfDocument, string, FSharpList<string>>(sdf, "NO_PRIOR_META", FSharpList<string>.Empty);
                SdfDocument reboundSdf = rebound.Item1;
                string rebindStatus = rebound.Item2;
                FSharpList<string> rebindNotes = rebound.Item3;
                FSharpList<Diagnostic> allDiags = hasIncomingMeta
                    ? ListModule.Append<Diagnostic>(diags, CoreEngine.metaReboundDiagnostics(rebindStatus, rebindNotes))
                    : diags;
                // The rebind outcome and the raw incoming meta are kept for later inspection; the
                // meta slot is null when none was sent.
                lastMetaRebindState.Value = new global::System.Tuple<bool, string, FSharpList<string>, FSharpOption<JsonObject>>(hasIncomingMeta, rebindStatus, rebindNotes, incomingMeta);

                // Lowering uses the rebound document, so any UIDs restored from meta carry into
                // the IR and into the cached entry.
                ControlProjectIr ir = IrLowering.lowerSdfToIr(reboundSdf, targetSpecVersion);
                EnrichedSdfMetadata enriched = CoreEngine.buildEnrichedSdfMetadata(sourceCode, reboundSdf, ir.ScanPeriodMs);
                // The revision id uses the first eight hex digits of the canonical hash. For
                // example, "sha256:3f9a0c12ab..." becomes "rev-3f9a0c12". Substring throws if
                // fewer than eight characters remain after the prefix is removed.
                string revisionId = string.Concat("rev-", enriched.Seal.CanonicalDs2Sha256.Replace("sha256:", "").Substring(0, 8));
                lowerSw.Stop();
                lastLowerMs.Value = Math.Round(lowerSw.Elapsed.TotalMilliseconds, 3);
                // The revision-to-source mapping is recorded on every successful compile, even
                // when mutateActive is false or privacy mode is on.
                _cx.setRevisionSource(revisionId, sourceCode);

                // Only meta-free, non-private results of bounded size are cached: at most 32768
                // source characters and 128 works. Larger programs are recompiled on every
                // request.
                if (!hasIncomingMeta && !privacyMode && sourceCode.Length <= 32768 && ir.Works.Length <= 128)
                {
                    compileCache.Set(key, new global::System.Tuple<SdfDocument, FSharpList<Diagnostic>, FSharpList<Diagnostic>, ControlProjectIr, string>(reboundSdf, allDiags, blocking, ir, revisionId));
                }

                // Same guard as the cache-hit path, so a hit and a miss leave the active state
                // identical for the same input.
                if (mutateActive && !privacyMode && blocking.TailOrNull == null)
                {
                    activeSource = sourceCode;
                    activeSdf = reboundSdf;
                    activeIr = ir;
                    revision = revisionId;
                }

                // The diagnostics returned include any meta-rebind diagnostics, while the blocking
                // list holds only the parse errors found above.
                return new global::System.Tuple<string, SdfDocument, FSharpList<Diagnostic>, FSharpList<Diagnostic>, ControlProjectIr>(sourceCode, reboundSdf, allDiags, blocking, ir);
            }

            /// <summary>Returns (source, sdf, ir) for a tool request; throws when generate-blocking diagnostics exist.</summary>
            internal global::System.Tuple<string, SdfDocument, ControlProjectIr> resolveRequestIr(FSharpOption<JsonObject> payloadOpt, bool mutateActive)
            {
                HostStateModule.HostState _cx = this;
                // The analysis step may already throw on parse errors. This check additionally
                // covers cache hits, whose stored blocking list is returned without rethrowing.
                global::System.Tuple<string, SdfDocument, FSharpList<Diagnostic>, FSharpList<Diagnostic>, ControlProjectIr> analyzed = _cx.resolveRequestSourceAndAnalyze(payloadOpt, mutateActive);
                ControlProjectIr ir = analyzed.Item5;
                FSharpList<Diagnostic> blockingDiags = analyzed.Item4;
                FSharpList<Diagnostic> allDiags = analyzed.Item3;
                SdfDocument sdf = analyzed.Item2;
                string source = analyzed.Item1;
                if (blockingDiags.TailOrNull == null)
                {
                    return new global::System.Tuple<string, SdfDocument, ControlProjectIr>(source, sdf, ir);
                }
                // The exception receives all diagnostics, not just the blocking ones, matching the
                // analysis step.
                throw new HostMcpSpecs.HostStaticValidationException(allDiags);
            }

            internal string getViewMode(FSharpOption<JsonObject> payloadOpt, string defaultView)
            {
                FSharpOption<string> v;
                // "view" takes priority; "resultView" is read only when "view" is absent, and
                // defaultView is used when neither is present.
                FSharpOption<string> _v = HostStateModule.ReadPayloadLowerString(payloadOpt, "view");
                v = _v;
                if (_v == null)
                {
                    FSharpOption<string> _v1 = HostStateModule.ReadPayloadLowerString(payloadOpt, "resultView");
                    v = _v1;
                }
                return OptionModule.DefaultValue<string>(defaultView, v);
            }

            /// <summary>
            /// parseMs, lowerMs, cacheLookupMs and cacheHit come from the fields set by the last
            /// request resolution, so call this after resolving. Caller-supplied durations are
            /// rounded to 3 decimals and queueMs to 4.
            /// </summary>
            internal JsonObject buildTimingsObj(double layoutMs, double simulationMs, double serializeMs, int affectedWorkCount, int payloadBytes)
            {
                var o = new JsonObject();
                o["parseMs"] = global::System.Text.Json.Nodes.JsonValue.Create(lastParseMs.Value);
                o["lowerMs"] = global::System.Text.Json.Nodes.JsonValue.Create(lastLowerMs.Value);
                o["layoutMs"] = global::System.Text.Json.Nodes.JsonValue.Create(Math.Round(layoutMs, 3));
                o["simulationMs"] = global::System.Text.Json.Nodes.JsonValue.Create(Math.Round(simulationMs, 3));
                o["serializeMs"] = global::System.Text.Json.Nodes.JsonValue.Create(Math.Round(serializeMs, 3));
                o["cacheLookupMs"] = global::System.Text.Json.Nodes.JsonValue.Create(lastCacheLookupMs.Value);
                o["queueMs"] = global::System.Text.Json.Nodes.JsonValue.Create(Math.Round(lastQueueMs.Value, 4));
                o["cacheHit"] = global::System.Text.Json.Nodes.JsonValue.Create(lastCacheHit.Value);
                o["affectedWorkCount"] = global::System.Text.Json.Nodes.JsonValue.Create(affectedWorkCount);
                o["payloadBytes"] = global::System.Text.Json.Nodes.JsonValue.Create(payloadBytes);
                return o;
            }

            internal void finishJobState(HostSerializers.BgJobEntry entry, bool completed)
            {
                HostStateModule.HostState _cx = this;
                // Delegates with false as the third argument, the only variation this wrapper
                // adds.
                _cx.finishVerifyJobState(entry, completed, false);
            }

            internal bool entryHasCompletedVerification(HostSerializers.BgJobEntry entry)
            {
                // A job counts as verified when it completed. A failed job also counts if its
                // summary shows that verification actually produced evidence.
                if (string.Equals(entry.state, "COMPLETED"))
                    return true;
                if (string.Equals(entry.state, "FAILED"))
                {
                    var resOpt = entry.resultSummary;
                    if (resOpt is not null)
                    {
                        var res = resOpt.Value;
                        // A failed job qualifies only when evidenceStatus is present and non-null
                        // and there is no "error" key. For example, a FAILED job with
                        // evidenceStatus "FAIL" and no error returns true.
                        if (res.ContainsKey("evidenceStatus") && res["evidenceStatus"] is not null && !res.ContainsKey("error"))
                        {
                            string evStatus = "";
                            // A non-string evidenceStatus makes GetValue throw; it is treated as
                            // empty and therefore not verified.
                            try { evStatus = res["evidenceStatus"].GetValue<string>(); } catch (Exception) { evStatus = ""; }
                            return !string.IsNullOrWhiteSpace(evStatus) && !string.Equals(evStatus, "NOT_RUN") && !string.Equals(evStatus, "CANCELLED");
                        }
                    }
                    return false;
                }
                return false;
            }

            internal FSharpOption<string> tryDecodeBase64UrlUtf8(string rawId)
            {
                // Blank input yields None before decoding is attempted.
                if (string.IsNullOrWhiteSpace(rawId))
                    return null;

                return HostStateModule.DecodeBase64UrlId(rawId, null);
            }

            internal string prepareIdtaIdentifier(string rawId)
            {
                string text = rawId.Trim();
                // URN and URL forms are only trimmed, so percent sequences inside them are kept.
                // Any other text is percent-unescaped, so "abc%3D%3D" becomes "abc==" before
                // Base64URL decoding.
                if (text.StartsWith("urn:", StringComparison.OrdinalIgnoreCase) ||
                    text.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
                    text.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    return text;
                }

                return Uri.UnescapeDataString(text);
            }

            internal string decodeIdtaIdentifier(string rawId)
            {
                HostStateModule.HostState _cx = this;
                if (string.IsNullOrWhiteSpace(rawId))
                    return "";

                string text = _cx.prepareIdtaIdentifier(rawId);
                // A colon after unescaping is taken to mean the text is already a plain
                // identifier, so no Base64URL decoding is tried.
                if (text.Contains(":"))
                    return text;

                FSharpOption<string> ext = _cx.tryDecodeBase64UrlUtf8(text);
                if (ext is FSharpOption<string> os)
                {
                    string text2 = os.Value;
                    // Decoded text containing a colon is accepted as the identifier without any
                    // repository check.
                    if (text2.Contains(":"))
                        return text2;

                    string decoded = text2;

                    // Decoded text without a colon is ambiguous. This checks whether the raw text
                    // itself names a shell or submodel, by id or idShort, in the repository or in
                    // the last registration.
                    bool repoHasStandalone =
                        (_cx.aasRepo.TryGetShell(text) is not null) ||
                        (_cx.aasRepo.TryGetSubmodel(text) is not null) ||
                        ListModule.Exists<AasShellDoc>(new HostStateModule.ShellByIdShortPredicate(text), _cx.aasRepo.GetShells()) ||
                        ListModule.Exists<AasSubmodelDoc>(new HostStateModule.SubmodelByIdShortPredicate(text), _cx.aasRepo.GetSubmodels()) ||
                        _cx.lastAasReg.Shell.IdShort.Equals(text, StringComparison.OrdinalIgnoreCase) ||
                        ListModule.Exists<AasSubmodelDoc>(new HostStateModule.SubmodelIdShortMatchPredicate(text), _cx.lastAasReg.Submodels);

                    // This checks whether the decoded value exists as a shell, submodel or concept
                    // description in the IDTA-facing store.
                    bool storeHasDecoded =
                        (_cx.aasRepo.TryGetShellIdtaWithEtag(decoded) is not null) ||
                        (_cx.aasRepo.TryGetSubmodelIdtaWithEtag(decoded, false) is not null) ||
                        (_cx.aasRepo.TryGetConceptDescriptionIdtaWithEtag(decoded) is not null);

                    // The raw text wins only when it matches an existing item and the decoded
                    // value matches nothing. Otherwise the decoded value is returned, even if
                    // neither was found.
                    if (repoHasStandalone && !storeHasDecoded)
                        return text;

                    return decoded;
                }
                // Text that is not valid Base64URL UTF-8 is returned as it is, not rejected.
                return text;
            }

            internal FSharpResult<string, string> tryDecodeIdtaIdentifierStrict(string rawId)
            {
                HostStateModule.HostState _cx = this;
                if (string.IsNullOrWhiteSpace(rawId))
                    return FSharpResult<string, string>.NewError("Identifier must not be empty.");

                string text = _cx.prepareIdtaIdentifier(rawId);
                // Unlike decodeIdtaIdentifier, only the URN and URL prefixes bypass decoding. Text
                // such as "a:b" must decode as Base64URL or it is an error, and no repository
                // lookup decides between forms.
                if (text.StartsWith("urn:", StringComparison.OrdinalIgnoreCase) ||
                    text.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
                    text.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    return FSharpResult<string, string>.NewOk(text);

                FSharpOption<string> ext = _cx.tryDecodeBase64UrlUtf8(text);
                if (ext is FSharpOption<string> os)
                {
                    string text2 = os.Value;
                    // The decoded value is accepted whatever it contains, including text without a
                    // colon.
                    return FSharpResult<string, string>.NewOk(text2);
                }

                return FSharpResult<string, string>.NewError(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
                        "Identifier '%s' is not valid Base64URL-encoded UTF-8.")).Invoke(rawId));
            }

            internal FSharpOption<string> tryExtractTwinBindingJson(FSharpOption<JsonObject> pOpt)
            {
                if (!(pOpt is FSharpOption<JsonObject> os))
                    return null;

                var p = os.Value;
                // "twinBinding" takes priority over "twin_binding"; ?? works because an F# None is
                // null at runtime.
                return HostStateModule.ReadNodeAsString(p, "twinBinding") ?? HostStateModule.ReadNodeAsString(p, "twin_binding");
            }

            /// <summary>Resolve alias names to reserved demo file names only.</summary>
            internal string resolveArtifactAlias(string reqName)
            {
                // Matching is case-insensitive through lowercasing. Names with no alias fall
                // through and return reqName unchanged, with its original casing, and a null name
                // throws here.
                string text = reqName.ToLowerInvariant();
                if (string.Equals(text, "plc"))
                {
                    return "program_5zone.st";
                }
                if (string.Equals(text, "xgi"))
                {
                    return "ls_xgi_userfb_project.xgwx";
                }
                if (string.Equals(text, "tia"))
                {
                    return "siemens_tia_blocks_lad.xml";
                }
                if (string.Equals(text, "gxw3") || string.Equals(text, "mitsubishi"))
                {
                    return "mitsubishi_gxw3_userfb.xml";
                }
                if (string.Equals(text, "l5x") || string.Equals(text, "rockwell") || string.Equals(text, "rockwell_studio5000_aoi.l5x"))
                {
                    // The lowercase spelling of the file name is accepted as an alias and mapped
                    // to the stored name with its uppercase extension.
                    return "rockwell_studio5000_aoi.L5X";
                }
                if (string.Equals(text, "sysmac") || string.Equals(text, "omron"))
                {
                    return "omron_sysmac_userfb.xml";
                }
                if (string.Equals(text, "codesys") || string.Equals(text, "codesys3"))
                {
                    return "codesys_v3_userfb.xml";
                }
                if (string.Equals(text, "twincat") || string.Equals(text, "beckhoff"))
                {
                    return "beckhoff_twincat3_userfb.xml";
                }
                if (string.Equals(text, "docs"))
                {
                    return "timing_iso7200.svg";
                }
                if (string.Equals(text, "hmi"))
                {
                    return "hmi_panel.html";
                }
                if (string.Equals(text, "views") || string.Equals(text, "studio_views") ||
                    string.Equals(text, "ds_studio_views") || string.Equals(text, "ds_studio_views.html") ||
                    string.Equals(text, "studio-views"))
                {
                    // Five spellings, including the file name itself, all resolve to the same
                    // views page.
                    return "ds_studio_views.html";
                }
                if (string.Equals(text, "scene3d"))
                {
                    return "digital_twin_scene.usda";
                }
                if (string.Equals(text, "aas"))
                {
                    return "aas_submodels_sm01_07.json";
                }
                if (string.Equals(text, "aasx"))
                {
                    return "project.aasx";
                }
                if (string.Equals(text, "dpp-aasx"))
                {
                    return "product.dpp.aasx";
                }
                if (string.Equals(text, "grafcet-html"))
                    return "grafcet.html";
                if (string.Equals(text, "grafcet-json"))
                    return "grafcet.json";
                if (string.Equals(text, "grafcet-svg"))
                    return "grafcet.svg";
                if (string.Equals(text, "grafcet-pdf"))
                    return "grafcet.pdf";
                if (string.Equals(text, "grafcet-dxf"))
                    return "grafcet.dxf";
                // The target "grafcet" exports the GRAFCET zip (StudioArtifactExport), so its alias names that file.
                if (string.Equals(text, "grafcet") || string.Equals(text, "grafcet-zip"))
                    return "grafcet.zip";
                if (string.Equals(text, "grafcet-agrafe"))
                    return "grafcet.agrafe.xmi";
                // Several spellings, including the versioned "melronor-aas/1.0", map to one file
                // name, so each new spelling must be added here.
                if (string.Equals(text, "melronor-aas/1.0") || string.Equals(text, "aas-submodel-v1") || string.Equals(text, "melronor-aas-json"))
                    return "aas_submodel_v1.json";
                if (string.Equals(text, "melronor-aas-aasx") || string.Equals(text, "aas-submodel-v1-aasx") || string.Equals(text, "melronor-aas-1.0.aasx"))
                    return "project_melronor_aas_1_0.aasx";
                if (string.Equals(text, "melronor-aas-sdf") || string.Equals(text, "aas-submodel-v1-sdf") || string.Equals(text, "melronor-aas-1.0.sdf"))
                    return "project_melronor_aas_1_0.sdf";
                // Both spellings map to one file name, the same pattern as the melronor-aas
                // aliases above.
                if (string.Equals(text, "reconstructed-ds2") || string.Equals(text, "aas-reconstructed-ds2"))
                    return "reconstructed.ds2";
                if (string.Equals(text, "sdf"))
                    return "sealed_sdf.json";
                // Unknown names pass through, so a request for a literal file name works without
                // any alias entry.
                return reqName;
            }

        internal string sha256BytesHexPrefixed(byte[] bytes)
        {
            // Gives "sha256:" followed by 64 lowercase hex digits. Convert.ToHexString returns
            // uppercase, hence the ToLowerInvariant.
            return "sha256:" + Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();
        }
        }
    }
}
