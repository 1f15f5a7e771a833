/*
 * Maps a tool name to the ToolSpec that describes it: an effect class, the rewritten description,
 * the argument keys that are required, an ordered list of (name, type, description) parameter
 * entries, the alias option and three trailing flags. getToolSpec first rewrites the description
 * and builds shared entries and tail lists for source, async, the revision guard and idempotency
 * keys. An exact-match switch then picks the case, and many cases append those tails after their
 * own entries. The local Params and Names helpers turn C# tuples and strings into the F# lists
 * ToolSpec takes, and unmatched names fall back to a source-only spec.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostMcpSpecs
    {
        /// <summary>
        /// Builds the canonical melronor.* compatibility ToolSpec descriptor.
        /// </summary>
        /// <param name="tName">The normalized melronor.* tool name.</param>
        /// <param name="eff">The MCP semantic effect class.</param>
        /// <param name="desc">The public capability description.</param>
        /// <param name="aliasOpt">Optional alias metadata.</param>
        public static ToolSpec getToolSpec(string tName, string eff, string desc, FSharpOption<string> aliasOpt)
        {
            // The description is replaced once, before the switch, by the result of
            // withRemoteOwnerDescription for this tool name. Every branch below, including the
            // calls to CreateProductionToolSpec and CreateDrawingToolSpec, receives this rewritten
            // text instead of the caller's original desc, so any per-tool wording change made
            // there shows up in every returned spec.
            desc = withRemoteOwnerDescription(tName, desc);
            // This is the source parameter for tools whose description does not call it optional.
            // It keeps the key "source" so that a Names("source") requirement, as in melronor.compile,
            // refers to it.
            var srcProp = ("source", "string", "DSL source with explicit ds2 v2; (ST) or ds2 v1; (legacy) header");
            // Uses the same key "source" as srcProp, so a parameter list carries one or the other
            // and never both. No Names list in this method pairs stSrcProp with a "source"
            // requirement, so every tool built with it leaves source out of its required keys.
            // Only the description text differs from srcProp.
            var stSrcProp = ("source", "string", "Optional DSL source with explicit ds2 v2; (ST) or ds2 v1; (legacy) header (omit to use active workspace on owner/local stdio; required on stateless zero-retention public HTTP)");
            // Shared "async" entry appended by the propose group, patch/model.propose,
            // scene.render, the two import names, plan.invoke, the simulation group, job.resume
            // and service.run. melronor.verify.run declares its own "async" entry with a different
            // description instead of this one, and melronor.model.adopt has no async entry at all.
            var asyncProp = ("async", "boolean", "Whether to enqueue background execution and return jobId / job_id with result.status='ACCEPTED'");
            // The three spellings of the expected-revision guard are kept together as one F# list,
            // so a spec appends all three or none. Only the snake_case key ever appears in a Names
            // requirement (propose, patch, adopt and commit groups); the aas group and plc.deploy
            // append these keys without requiring any of them.
            var reqProp = Params(
                ("expected_revision", "string", "Expected active workspace revision for atomic CAS check (e.g. rev-0001)"),
                ("expected_base_revision", "string", "Alias for expected_revision per HOST-INV-1"),
                ("expectedRevision", "string", "CamelCase alias for expected_revision"));
            // Both spellings of the idempotency key as one list, appended after a spec's own
            // entries. Requiring it is a separate choice: Names("idempotency_key") appears on
            // patch, adopt, commit, publish_link, revoke_link, plan.invoke, run.create,
            // run.command, job.cancel and job.resume, while compile, verify.run, export,
            // scene.render/inspect, the import group, job.status, scene.layout, the aas and
            // propose groups and plc.deploy advertise it without requiring it.
            var idemProp = Params(
                ("idempotency_key", "string", "Printable ASCII idempotency key (1..128 chars) per HOST-INV-1"),
                ("idempotencyKey", "string", "CamelCase alias for idempotency_key"));

            // A C# switch on a string matches each label exactly and case-sensitively, so a name
            // that differs only in letter case falls through to the default branch. Stacked labels
            // share one spec shape, but tName itself is passed to ToolSpec, so each alias is
            // returned under its own name.
            switch (tName)
            {
                // No source and no required keys; both entries are optional hints. The trailing
                // flags true, false, true are the pattern most cases in this switch use, and eff
                // passes through unchanged, unlike the few cases below that hard-code "query" or
                // "mutation".
                case "melronor.start":
                    return new ToolSpec(tName, eff, desc, Names(),
                        Params(
                            ("goal", "string", "Optional goal, at most 500 Unicode characters. Hint only; returns an official example."),
                            ("languageVersion", "string", "Starter profile: ds2/v2 (default ST expression example) or ds2/v1 (legacy example).")),
                        aliasOpt, true, false, true);

                // This is the largest read-only spec. Its parameters forward scans, initialTokens,
                // externalStimulus and inputSnapshot under the same names melronor.verify.run and
                // melronor.scene.render use, so the same argument object can be passed on.
                case "melronor.ai.probe":
                    // Names() is empty, so every entry listed is optional. Source here is a
                    // dedicated entry rather than stSrcProp, with wording that explains what
                    // omitting it returns. Aliases such as modelTier, guideLanguage and
                    // twin_binding are listed as separate keys next to their primary names rather
                    // than folded into them.
                    return new ToolSpec(tName, eff, desc, Names(),
                        Params(
                            ("source", "string", "Optional complete DSL source with an explicit ds2 v2; or legacy ds2 v1; header to check. Omit it to receive the authoring guide and examples only."),
                            ("goal", "string", "Optional goal hint (at most 500 Unicode characters). Echoed only; no process is generated from it."),
                            ("guidanceProfile", "string", "Optional model capability guidance profile: 'compact' (concise copy-ready syntax cards for fast/lightweight models) | 'standard' (default balanced checklist) | 'reasoning' (token-efficient summary trace & honesty invariants for deep-thinking models)"),
                            ("modelTier", "string", "Alias for guidanceProfile ('fast_lite' | 'standard' | 'flagship')"),
                            ("includeGuide", "boolean", "Include the full guide text (default: true when source is absent and guidanceProfile is not 'compact', false when source is present)"),
                            ("languageVersion", "string", "Authoring guide profile when source is omitted: 'ds2/v2' (default AI-ST-KIT) or 'ds2/v1' (legacy AI-KIT)"),
                            ("guideLanguage", "string", "Alias for languageVersion ('ds2/v2' | 'ds2/v1')"),
                            ("runVerify", "boolean", "Run melronor.verify.run (SCAN-1 + 8-mutant) after a successful compile (default: true)"),
                            ("scans", "integer", "Optional SCAN-1 cycle budget (1..100000) forwarded to melronor.verify.run / melronor.scene.render"),
                            ("initialTokens", "object", "Optional initial token root IDs mapped by Work ID forwarded to melronor.verify.run / melronor.scene.render"),
                            ("externalStimulus", "object", "Optional external start stimulus mapped by scan index string -> Work ID array. Omitting key \"0\" merges the default scan-0 entry auto-start (excluded from caller shortfall counts); pass \"0\": [] to suppress scan-0 auto-start."),
                            ("inputSnapshot", "object", "Optional fixed guard input values (variables \"System.Name\", observes \"System.observe.Name\", token fields \"token.Field\") forwarded to melronor.verify.run / melronor.scene.render; see melronor.verify.run inputSnapshot. A GUARD-E422 reply names the exact entry to pass."),
                            ("twinBinding", "object", "Optional declarative 3D twin binding contract ('melronor-twin-binding/1' or 'melronor-twin-binding/1.1') to cross-check physical Work/part/socket coverage"),
                            ("twin_binding", "object", "Alias for twinBinding"),
                            ("include3d", "boolean", "Include the 3D authoring contract and renderSdk in quickCard and the guide appendix (default: false; a twinBinding also includes them). DSL authoring never needs this."),
                            ("includeStudioViewsHtml", "boolean", "Include standalone offline-capable DS Studio Views HTML (ds_studio_views.html: Flow Diagram + 6 Studio Views + MILS simulation player) inline in studioViews.html (default: false; previewUrl and downloadUrl are always returned)"),
                            ("view", "string", "Result view mode: 'summary' | 'full' (default: 'summary')"),
                            ("intake", "array", "Input-format intake kit for image, drawing, chart, scan, GIF, video, PDF or table inputs. The connected AI does all perception; never send media bytes. Returns intake.kit sized by guidanceProfile. 1..4 kinds."),
                            ("intakeSheet", "object", "Observation sheet melronor-intake/1 written by the AI from the inputs (schema: docs_read contracts/intake.schema.json). Alone: sheet checks (evidence, coverage, timeline). With source: also audits the source against the sheet and returns intake.nextAction. Resend the whole sheet on every call."),
                            ("answer", "string", "With source: 'full' (default) or 'minimal'. Minimal keeps what a fix-and-resend loop needs (verdict, up to 3 fixes with quickFix, one syntax tip, next call, roundSummary, workNormalCompletions, autofix) within 4 KiB and drops quickCard, guide, check details and studio payloads; send the same source with 'full' for the whole answer."),
                            ("autofix", "boolean", "With source: when the verdict is COMPILE_FAILED, apply the server's own quickFix replacements {line, from, to} (up to 4 passes), check the repaired text again and answer for it; autofix.source is the repaired text and autofix.applied lists every replacement. A source that compiles is never changed.")),
                        aliasOpt, true, false, true);

                // The smallest spec in the switch: a single optional echo string, no required keys
                // and no guard or idempotency tails. Both names share it and keep their own tool
                // name through tName.
                case "melronor.ping":
                case "melronor.capabilities.get":
                    return new ToolSpec(tName, eff, desc, Names(),
                        Params(
                            ("echo", "string", "Optional echo probe string")),
                        aliasOpt, true, false, true);

                // Three names share one selector set for revisions, examples and result view. view
                // here accepts 'delta', which pairs with baseRevision, and resultView is listed as
                // its alias, so both key spellings are advertised to callers. Nothing is required,
                // so a call with no arguments is described as valid.
                case "melronor.project.get":
                case "melronor.project.inspect":
                case "melronor.model.get":
                    return new ToolSpec(tName, eff, desc, Names(),
                        Params(
                            ("revision", "string", "Optional revision selector (e.g. rev-0001 or latest_head)"),
                            ("modelRevision", "string", "Optional immutable model revision"),
                            ("sceneRevision", "string", "Optional scene revision"),
                            ("includeExamples", "boolean", "Whether to include preset .ds2 examples and minimalStarterExample"),
                            ("includeExampleSource", "boolean", "Whether to include full .ds2 source text for examples even in summary view"),
                            ("exampleId", "string", "Optional specific example filename or ID to retrieve with source"),
                            ("view", "string", "Result view mode: 'summary' | 'delta' | 'full' (default: 'full')"),
                            ("resultView", "string", "Alias for view ('summary' | 'delta' | 'full')"),
                            ("baseRevision", "string", "Base revision for delta computation")),
                        aliasOpt, true, false, true);

                // The only spec in this method whose Names list requires "source", which matches
                // its use of srcProp, the entry whose description does not call source optional.
                // idemProp is appended afterwards, so idempotency keys are accepted but not
                // required.
                case "melronor.compile":
                    // ListModule.Append keeps order: the seven compile entries (source, activate,
                    // scanPeriodMs, view, resultView, modelRevision, meta) come first, then
                    // idempotency_key and idempotencyKey, nine entries in all.
                    return new ToolSpec(tName, eff, desc, Names("source"),
                        ListModule.Append(
                            Params(
                                srcProp,
                                ("activate", "boolean", "[DEPRECATED compatibility flag; does not activate or persist a model. Use melronor.project.patch + melronor.project.commit for reviewed workspace changes.] Legacy compatibility flag (read-only)"),
                                ("scanPeriodMs", "integer", "PLC scan period in ms (default: 10)"),
                                ("view", "string", "Result view mode: 'summary' | 'delta' | 'full'"),
                                ("resultView", "string", "Alias for view"),
                                ("modelRevision", "string", "Optional immutable model revision"),
                                ("meta", "object", "Optional melronor-sdf-meta/1.0 sidecar to preserve element_uid across source edits and renames")),
                            idemProp),
                        aliasOpt, true, false, true);

                // Four entries only: optional source, view, includeSealedSdf and meta, with no
                // revision or idempotency tail. The lint group below has the same four keys; the
                // includeSealedSdf text is what differs, adding "when valid".
                case "melronor.format":
                    return new ToolSpec(tName, eff, desc, Names(),
                        Params(
                            stSrcProp,
                            ("view", "string", "Optional view mode ('summary' | 'full', default: 'full')"),
                            ("includeSealedSdf", "boolean", "Include Sealed Enriched SDF (melronor-sdf/1.1) in response (default: true in full view, false in summary view)"),
                            ("meta", "object", "Optional melronor-sdf-meta/1.0 sidecar to preserve element_uid across source edits and renames")),
                        aliasOpt, true, false, true);

                // Three names share the same four-entry shape as melronor.format, with source
                // optional through stSrcProp and nothing required. Keeping this case separate from
                // format means the two descriptions can be edited independently without affecting
                // each other.
                case "melronor.lint":
                case "melronor.validate":
                case "melronor.model.validate":
                    return new ToolSpec(tName, eff, desc, Names(),
                        Params(
                            stSrcProp,
                            ("view", "string", "Optional view mode ('summary' | 'full', default: 'full')"),
                            ("includeSealedSdf", "boolean", "Include Sealed Enriched SDF when valid (default: true in full view, false in summary view)"),
                            ("meta", "object", "Optional melronor-sdf-meta/1.0 sidecar to preserve element_uid across source edits and renames")),
                        aliasOpt, true, false, true);

                // Both migrate names share one list: optional source, an explicit target language
                // version, edge bindings typed as an array whose text embeds one sample mapping
                // object, and the meta sidecar. No revision guard or idempotency tail is attached.
                case "melronor.project.migrate":
                case "melronor.migrate":
                    return new ToolSpec(tName, eff, desc, Names(),
                        Params(
                            stSrcProp,
                            ("targetLanguageVersion", "string", "Explicit target: ds2/v1 (legacy) or ds2/v2 (ST expression subset). Omit to preserve the source profile."),
                            ("guardEdgeBindings", "array", "Explicit legacy edge mappings: [{scopePath: 'Project.System.Flow.Work/when', expression: 'rise(variable.start)', pulseReference: 'StartPulse'}]. Pulse targets must be declared BOOL observations; no implicit pulse is created."),
                            ("meta", "object", "Optional melronor-sdf-meta/1.0 sidecar to preserve element_uid across source edits and renames")),
                        aliasOpt, true, false, true);

                // Appends idemProp but not reqProp, so idempotency keys are offered while no
                // revision guard is advertised. It declares its own "async" entry rather than
                // asyncProp, and the deprecated activate flag sits last in its own entries, just
                // before the idempotency tail.
                case "melronor.verify.run":
                    // Per the scans text, each cycle is 10 ms: the synchronous ceiling of 100000
                    // scans covers 1000 s of simulated time and the async ceiling of 360000 scans
                    // covers 3600 s. rtScans is a separate count with its own range and default of
                    // 10000.
                    return new ToolSpec(tName, eff, desc, Names(),
                        ListModule.Append(
                            Params(
                                stSrcProp,
                                ("modelRevision", "string", "Optional immutable model revision"),
                                ("meta", "object", "Optional melronor-sdf-meta/1.0 sidecar to preserve element_uid across source edits and renames"),
                                ("scans", "integer", "Number of 10ms SCAN-1 cycles to execute (1..100000 sync; up to 360000 when async=true, default: one-round watchdog horizon (>=20) or adaptive 3-round horizon)"),
                                ("rtScans", "integer", "Number of Melronor.Rt 0-alloc benchmark scans (1..2000000, default: 10000)"),
                                ("initialTokens", "object", "Initial token root IDs mapped by Work ID (e.g. {\"차체로딩\": 101})"),
                                ("externalStimulus", "object", "External start stimulus mapped by scan index string -> Work ID array. If key \"0\" is omitted, default scan-0 entry auto-start merges alongside caller stimuli (and scan-0 default commands are excluded from caller shortfall counts); pass \"0\": [] to suppress scan-0 auto-start."),
                                ("inputSnapshot", "object", "Fixed closed-execution input values by name, held constant for every scan: variables as \"System.variable.Name\" or \"System.Name\", observes as \"System.observe.Name\" or \"System.Name\", product token fields as \"token.Field\" (e.g. {\"제어기.도어\": true, \"token.옵션\": false}). Each value must match the declared type (bool/int32/float32/string); otherwise the call is rejected with TYPED_INPUT_TYPE. Without it, writable variables evaluate to their declared initial value (listed in semanticVerification.assumedInputs), `observe X = Flow.Work;` reads that Work's Finish state each scan, product fields start at their declared initial value and `token.<field> = ...` writes apply at normal Work completion, while physical inputs stay unmeasured and GUARD-E422 names the exact inputSnapshot entry to pass. A snapshot value must lie inside a variable's declared min/max, each input may be named once, and an entry for an `observe X = Flow.Work;` alias replaces a value the model derives itself (reported as guardInputs.overriddenDerivedInputs; such a run is not a verification of the model). A time-varying input scenario is out of scope."),
                                ("targetCtMs", "integer", "Target cycle time (Takt) threshold in ms; sets evidenceStatus=VERIFIED_FAIL_CT if exceeded"),
                                ("taktMs", "integer", "Alias for targetCtMs (target Takt time in ms)"),
                                ("verbosity", "string", "Response detail level: 'summary' (default on MCP) | 'standard' | 'diagnostic' | 'full'"),
                                ("view", "string", "Result view mode: 'summary' | 'delta' | 'full'"),
                                ("resultView", "string", "Alias for view"),
                                ("async", "boolean", "Whether to enqueue background verification job and return jobId"),
                                ("jobId", "string", "Optional client-supplied jobId"),
                                ("fields", "array", "Optional projection list of result field names to include"),
                                ("fromScan", "integer", "Optional start scan index for trace pagination"),
                                ("toScan", "integer", "Optional end scan index (inclusive) for trace pagination"),
                                ("workIds", "array", "Optional Work ID filter for trace pagination"),
                                ("runMutationHarness", "boolean", "Whether to execute 8-Mutant Harness M1..M8 (default: true)"),
                                ("activate", "boolean", "[DEPRECATED compatibility flag; does not activate or persist a model. 시드 Work는 'work <Name> finished' 수식어로 선언하고 외부 진입 자극은 'externalStimulus'로 전달하세요. Use melronor.project.patch + melronor.project.commit for reviewed workspace changes.] Legacy compatibility flag (ignored; verify.run is side-effect free)")),
                            idemProp),
                        aliasOpt, true, false, true);

                // The effect is hard-coded to "query" whatever eff holds. The list mirrors
                // verify.run minus async, activate and the idempotency tail, and jobId here names
                // an existing job to inspect, while in verify.run it is an optional
                // client-supplied ID. Its scans text has no async ceiling.
                case "melronor.verify.status":
                    return new ToolSpec(tName, "query", desc, Names(),
                        Params(
                            stSrcProp,
                            ("modelRevision", "string", "Optional immutable model revision"),
                            ("meta", "object", "Optional melronor-sdf-meta/1.0 sidecar to preserve element_uid across source edits and renames"),
                            ("scans", "integer", "Number of 10ms SCAN-1 cycles to execute (1..100000 sync, default: one-round watchdog horizon (>=20) or adaptive 3-round horizon)"),
                            ("rtScans", "integer", "Number of Melronor.Rt 0-alloc benchmark scans (1..2000000, default: 10000)"),
                            ("initialTokens", "object", "Initial token root IDs mapped by Work ID (e.g. {\"차체로딩\": 101})"),
                            ("externalStimulus", "object", "External start stimulus mapped by scan index string -> Work ID array. If key \"0\" is omitted, default scan-0 entry auto-start merges alongside caller stimuli (and scan-0 default commands are excluded from caller shortfall counts); pass \"0\": [] to suppress scan-0 auto-start."),
                            ("inputSnapshot", "object", "Fixed closed-execution input values by name, held constant for every scan (see melronor.verify.run)"),
                            ("targetCtMs", "integer", "Target cycle time (Takt) threshold in ms; sets evidenceStatus=VERIFIED_FAIL_CT if exceeded"),
                            ("taktMs", "integer", "Alias for targetCtMs (target Takt time in ms)"),
                            ("verbosity", "string", "Response detail level: 'summary' (default on MCP) | 'standard' | 'diagnostic' | 'full'"),
                            ("view", "string", "Result view mode: 'summary' | 'delta' | 'full'"),
                            ("resultView", "string", "Alias for view"),
                            ("jobId", "string", "Existing background verification job ID to inspect read-only"),
                            ("fields", "array", "Optional projection list of result field names to include"),
                            ("fromScan", "integer", "Optional start scan index for trace pagination"),
                            ("toScan", "integer", "Optional end scan index (inclusive) for trace pagination"),
                            ("workIds", "array", "Optional Work ID filter for trace pagination"),
                            ("runMutationHarness", "boolean", "Whether to execute 8-Mutant Harness M1..M8 (default: true)")),
                        aliasOpt, true, false, true);

                // Requires expected_revision but not the idempotency key, although both reqProp
                // and idemProp are appended. The order is five own entries (source, targetCtMs,
                // taktMs, goal, async), then the three revision keys, then the two idempotency
                // keys: ten entries in total.
                case "melronor.propose":
                case "melronor.optimize.propose":
                case "melronor.agent.plan":
                    // The inner Append joins reqProp and idemProp into one five-key tail; the
                    // outer Append places that tail after the spec's own entries. The patch,
                    // adopt, commit and aas groups below repeat the same nesting.
                    return new ToolSpec(tName, eff, desc, Names("expected_revision"),
                        ListModule.Append(
                            Params(
                                stSrcProp,
                                ("targetCtMs", "integer", "Target cycle time (Takt) in ms to achieve via Healer optimization"),
                                ("taktMs", "integer", "Alias for targetCtMs"),
                                ("goal", "string", "Optional deterministic work duration-edit goal or cycle-time optimization goal; unsupported natural-language edits are rejected with HOST-E422_UNSUPPORTED_GOAL_INTENT"),
                                asyncProp),
                            ListModule.Append(reqProp, idemProp)),
                        aliasOpt, true, false, true);

                // Requires both expected_revision and idempotency_key and passes false as the
                // first trailing flag, the first case in this switch to do so. asyncProp closes
                // its own entries; model.adopt below is otherwise almost the same but has no async
                // entry.
                case "melronor.project.patch":
                case "melronor.model.propose":
                    // textEdits accepts two edit shapes, offset based and range based, described
                    // in one string, and candidateId plus adopt let a proposed candidate be taken
                    // into the workspace. twinBinding and twin_binding are both listed as separate
                    // keys.
                    return new ToolSpec(tName, eff, desc, Names("expected_revision", "idempotency_key"),
                        ListModule.Append(
                            Params(
                                stSrcProp,
                                ("textEdits", "array", "Optional array of partial text edits ([{start, deleteCount, text}] or LSP [{range: {start: {line, character}, end: {line, character}}, text}]) applied to base revision source"),
                                ("sealDigest", "string", "Optional platformSeal.sealDigest from melronor.verify.run / melronor.compile to verify before patching"),
                                ("evidence", "object", "Optional verification evidence object containing sealDigest"),
                                ("view", "string", "Result view mode: 'summary' | 'delta' | 'full'"),
                                ("resultView", "string", "Alias for view"),
                                ("sceneRevision", "string", "Optional display-only scene revision tag"),
                                ("modelRevision", "string", "Optional base model revision"),
                                ("candidateId", "string", "Optional candidate proposal ID from melronor.model.propose to adopt"),
                                ("adopt", "boolean", "Whether melronor.model.propose should immediately adopt into active workspace (default: false)"),
                                ("twinBinding", "object", "Optional declarative 3D twin binding contract ('melronor-twin-binding/1' or 'melronor-twin-binding/1.1') for 00_source/twin.binding.json"),
                                ("twin_binding", "object", "Alias for twinBinding"),
                                ("meta", "object", "Optional melronor-sdf-meta/1.0 sidecar to preserve element_uid across source edits and renames"),
                                asyncProp),
                            ListModule.Append(reqProp, idemProp)),
                        aliasOpt, false, false, true);

                // Same required keys, flags and almost the same entries as project.patch, but
                // without asyncProp, and the sealDigest and adopt texts speak of adopting instead
                // of patching. A change to the shared patch keys usually has to be made in both
                // cases.
                case "melronor.model.adopt":
                    return new ToolSpec(tName, eff, desc, Names("expected_revision", "idempotency_key"),
                        ListModule.Append(
                            Params(
                                stSrcProp,
                                ("textEdits", "array", "Optional array of partial text edits ([{start, deleteCount, text}] or LSP [{range: {start: {line, character}, end: {line, character}}, text}]) applied to base revision source"),
                                ("sealDigest", "string", "Optional platformSeal.sealDigest from melronor.verify.run / melronor.compile to verify before adopting"),
                                ("evidence", "object", "Optional verification evidence object containing sealDigest"),
                                ("view", "string", "Result view mode: 'summary' | 'delta' | 'full'"),
                                ("resultView", "string", "Alias for view"),
                                ("sceneRevision", "string", "Optional display-only scene revision tag"),
                                ("modelRevision", "string", "Optional base model revision"),
                                ("candidateId", "string", "Optional candidate proposal ID from melronor.model.propose to adopt"),
                                ("adopt", "boolean", "Whether to immediately adopt into active workspace"),
                                ("twinBinding", "object", "Optional declarative 3D twin binding contract ('melronor-twin-binding/1' or 'melronor-twin-binding/1.1') for 00_source/twin.binding.json"),
                                ("twin_binding", "object", "Alias for twinBinding"),
                                ("meta", "object", "Optional melronor-sdf-meta/1.0 sidecar to preserve element_uid across source edits and renames")),
                            ListModule.Append(reqProp, idemProp)),
                        aliasOpt, false, false, true);

                // Uses srcProp, yet source is not in Names; only expected_revision and
                // idempotency_key are required. message is listed first, ahead of source, and
                // twinBinding here is described as sealed into the workspace binding file.
                case "melronor.project.commit":
                case "melronor.model.accept":
                    return new ToolSpec(tName, eff, desc, Names("expected_revision", "idempotency_key"),
                        ListModule.Append(
                            Params(
                                ("message", "string", "Commit message for persistent workspace ledger"),
                                srcProp,
                                ("sealDigest", "string", "Optional sealDigest to verify on commit"),
                                ("twinBinding", "object", "Optional declarative 3D twin binding contract ('melronor-twin-binding/1' or 'melronor-twin-binding/1.1') to seal into 00_source/twin.binding.json"),
                                ("twin_binding", "object", "Alias for twinBinding"),
                                ("meta", "object", "Optional melronor-sdf-meta/1.0 sidecar to preserve element_uid across source edits and renames")),
                            ListModule.Append(reqProp, idemProp)),
                        aliasOpt, false, false, true);

                // Hard-codes the effect "mutation" instead of passing eff, and passes false, true,
                // true. The same flag pattern appears on revoke_link, plc.write, plc.deploy and
                // job.cancel, five cases in all. There are no required keys and no guard or
                // idempotency tail.
                case "melronor.project.reset":
                    return new ToolSpec(tName, "mutation", desc, Names(),
                        Params(
                            ("reason", "string", "Optional workspace reset reason")),
                        aliasOpt, false, true, true);

                // Appends idemProp but not reqProp, so no revision guard is offered. The accepted
                // target values live only inside the targets description string, not in a schema
                // enum, so adding a target means editing that text; engineeringOptions likewise
                // lists its scoped families inline.
                case "melronor.artifact.export":
                    return new ToolSpec(tName, eff, desc, Names(),
                        ListModule.Append(
                            Params(
                                srcProp,
                                ("revision", "string", "Optional committed revision to export"),
                                ("modelRevision", "string", "Optional immutable model revision or 'latest' alias"),
                                ("async", "boolean", "Whether to register an asynchronous export job and return jobId / job_id"),
                                ("targets", "array", "Target artifact families or PLC vendor bundles. Remote keyless use requires explicit source and explicit public targets; compiler AAS/SDF bundles and default targets require owner credentials: ['sdf', 'plc', 'xgi', 'tia', 'gxw3', 'l5x', 'sysmac', 'codesys', 'twincat', 'hmi', 'scene3d', 'aas', 'docs', 'showcase-html', 'digital_twin_showcase.html', 'scene3d-build-html', 'scene3d-build-zip']; detailed engineering & CAD drawing targets: engineering, scene3d-html, film, timing (timing-pdf, timing-svg, timing-report-html, timing-zip), optimizer (optimizer-pdf, optimizer-xlsx, optimizer-zip), io-bom (io-bom-xlsx, io-bom-zip), safety (fat-pdf, fat-xlsx, safety-pdf, safety-zip), shadow (shadow-pdf, shadow-xlsx, shadow-zip), cad-3d-pdf, cad-3d-dxf, cad-3d-dwg, cad-plc-pdf, cad-plc-dxf, cad-plc-dwg, sop-pdf, sop-xlsx, sop-html, scada-pdf, scada-html, grafcet (grafcet-zip, grafcet-json, grafcet-svg, grafcet-html, grafcet-pdf, grafcet-dxf, grafcet-agrafe; request separately from native bundles)."),
                                ("inlineContent", "boolean", "Whether to inline full XML/SCL/HTML blobs in response (default: false on MCP)"),
                                ("includeHtml", "boolean", "Whether to inline UTF-8 HTML content in scene3d-build-html artifacts (default: false; retrieve via resourceUri with resources/read)"),
                                ("options", "object", "Options object for scene3d-build-html / scene3d-build-zip (twinBinding, customAssets, packedAssets, preferGlbAssets, language: ko|en|de|ja, width, height, durationSeconds, bpm, aspectPreset, buildShow)"),
                                ("buildShowOptions", "object", "Optional melronor-build-show/1.0 options object for scene3d-build-html / scene3d-build-zip"),
                                ("engineeringOptions", "object", "Options scoped by titleBlock (shared KS B ISO 7200 paper_size, drawing_no, revision, owner, drawn_by, checked_by, approved_by, issue_date, language: ko|en|de|ja), cad-twin-media (twinBinding, language), electrical (vendor, sparePercent, useInterposingRelay, language), hmi-scada (enterprise, site, area, paper_size, language), scene3d-html, film, timing (layout_mode, paper_size, language), optimizer, io-bom, safety, shadow, dpp, aasx-bundle, or grafcet; provenance fields are engine-owned."),
                                ("grafcetOptions", "object", "Optional IEC 60848 GRAFCET options (language: ko|en|de|ja, paper_size: A4|A3|A1, include_gemma_notes, include_agrafe_xmi, ISO 7200 title-block metadata) for targets ['grafcet*']"),
                                ("dppOptions", "object", "Optional IDTA v3.0.1 Digital Product Passport (MELRONOR-AAS-DPP-1) & SPC/Quality causal traceability options for targets ['dpp-aasx'] / ['product.dpp.aasx']"),
                                ("targetProfile", "string", "PLC target profile (default: PLCOPEN_TC6_NUMERIC/1; pass LS_XG5000_XGI_COMPACT/1 for compact DS2_CONTROL profile)"),
                                ("sealDigest", "string", "Optional expected sealDigest to verify before export"),
                                ("twinBinding", "object", "Optional declarative 3D twin binding contract ('melronor-twin-binding/1' or 'melronor-twin-binding/1.1') for 00_source/twin.binding.json"),
                                ("twin_binding", "object", "Alias for twinBinding"),
                                ("language", "string", "Optional default output language ('ko' | 'en' | 'de' | 'ja') for engineering drawings, SOP, GRAFCET, and 3D Build Show"),
                                ("lang", "string", "Alias for language")),
                            idemProp),
                        aliasOpt, false, false, true);

                // The effect is forced to "query". name is required even though artifactId is
                // listed as its alias, so the requirement is stated only through the primary key;
                // kind lists accepted categories inline in its text.
                case "melronor.artifact.get":
                    return new ToolSpec(tName, "query", desc, Names("name"),
                        Params(
                            ("name", "string", "Artifact file name or PLC/GRAFCET alias ('xgi', 'tia', 'gxw3', 'l5x', 'sysmac', 'codesys', 'twincat', 'grafcet', 'grafcet-pdf', 'grafcet-dxf', 'grafcet-html', 'grafcet-svg', 'grafcet-json', 'grafcet-zip', 'grafcet-agrafe', 'program_5zone.st', 'sealed_sdf.json')"),
                            ("artifactId", "string", "Alias for name"),
                            ("kind", "string", "Artifact category ('sdf' | 'plc' | 'xgi' | 'tia' | 'gxw3' | 'l5x' | 'sysmac' | 'codesys' | 'twincat' | 'hmi' | 'scene3d' | 'aas' | 'docs' | 'grafcet')"),
                            ("revision", "string", "Optional revision tag"),
                            ("sourceSha256", "string", "Optional sourceSha256 digest of the exported model")),
                        aliasOpt, true, false, true);

                // The effect is forced to "mutation"; name and idempotency_key are required. The
                // ttlSeconds range ends at 2592000 s, which is 30 × 86400, thirty days, and its
                // default 86400 s is one day; expiresAt is bounded by the same window.
                case "melronor.artifact.publish_link":
                    return new ToolSpec(tName, "mutation", desc, Names("name", "idempotency_key"),
                        ListModule.Append(
                            Params(
                                ("name", "string", "Artifact file name from ArtifactManifest to publish"),
                                ("artifactId", "string", "Alias for name"),
                                ("linkId", "string", "Deprecated ignored argument; server always generates a CSPRNG token"),
                                ("kind", "string", "Artifact category"),
                                ("revision", "string", "Optional revision tag"),
                                ("sourceSha256", "string", "Optional sourceSha256 digest"),
                                ("ttlSeconds", "integer", "Link lifetime in seconds (1..2592000; default: 86400)"),
                                ("expiresAt", "string", "Optional ISO-8601 UTC expiration timestamp (within 1..2592000s from now)")),
                            idemProp),
                        aliasOpt, false, false, true);

                // Requires linkId, the key that publish_link marks as ignored, since this entry
                // names the published link to revoke; name and artifactId stay optional. The flags
                // false, true, true match project.reset, plc.write, plc.deploy and job.cancel.
                case "melronor.artifact.revoke_link":
                    return new ToolSpec(tName, "mutation", desc, Names("linkId", "idempotency_key"),
                        ListModule.Append(
                            Params(
                                ("linkId", "string", "Published artifact link ID to revoke"),
                                ("name", "string", "Artifact file name to revoke"),
                                ("artifactId", "string", "Alias for name"),
                                ("revision", "string", "Optional revision tag")),
                            idemProp),
                        aliasOpt, false, true, true);

                // The braces give this case pair its own scope for isRender. Both names share
                // every entry except async, and both keep eff and the flags true, false, true.
                case "melronor.scene.render":
                case "melronor.scene.inspect":
                {
                    // An ordinal comparison picks the tail: for melronor.scene.render the tail is
                    // asyncProp followed by the idempotency keys, while for melronor.scene.inspect
                    // it is an empty list followed by idemProp alone, so inspect never advertises
                    // async.
                    var isRender = String.Equals(tName, "melronor.scene.render", StringComparison.Ordinal);
                    // The scans text documents a zero-frame static result when execution inputs
                    // are missing, and frameStride describes decimation for large horizons;
                    // expectedSealDigest is tied to a named rejection code on mismatch.
                    return new ToolSpec(tName, eff, desc, Names(),
                        ListModule.Append(
                            Params(
                                stSrcProp,
                                ("modelRevision", "string", "Optional immutable model revision (e.g. rev-0001) to render without resending source"),
                                ("sceneRevision", "string", "Optional target scene revision"),
                                ("scans", "integer", "Requested MILS frames (default: 20). Missing execution inputs return static geometry, frameCount=0 and runtimeEvidence NOT_RUN_INPUTS_REQUIRED."),
                                ("initialTokens", "object", "Initial token root IDs mapped by Work ID"),
                                ("externalStimulus", "object", "External start stimulus mapped by scan index -> Work ID array. If key \"0\" is omitted, default scan-0 entry auto-start merges alongside caller stimuli (and scan-0 default commands are excluded from caller shortfall counts); pass \"0\": [] to suppress scan-0 auto-start."),
                                ("inputSnapshot", "object", "Optional fixed guard input values (variables \"System.Name\", observes \"System.observe.Name\", token fields \"token.Field\"), constant for every MILS frame; see melronor.verify.run inputSnapshot. Missing physical inputs keep frameCount=0 with runtimeEvidence.inputSnapshotHint naming the entry to pass."),
                                ("fromScan", "integer", "Optional start scan index"),
                                ("toScan", "integer", "Optional end scan index"),
                                ("view", "string", "Result view mode: 'summary' | 'delta' | 'full' (default: 'full')"),
                                ("resultView", "string", "Alias for view ('summary' | 'delta' | 'full')"),
                                ("baseRevision", "string", "Optional base revision or sceneRevision for incremental sceneDelta"),
                                ("expectedSealDigest", "string", "Optional expected platformSeal.sealDigest; rejects with SCENE-E409_PACKAGE_REVISION_MISMATCH on mismatch"),
                                ("packageBindings", "object", "Optional map of deviceId/systemName -> { packageId, packageSha256, instanceId, jointMapping, strokeMeters, assetId, unitId }"),
                                ("deviceTargets", "object", "Optional map of workId -> target joint value (0.0..1.0)"),
                                ("retainedDevicePoses", "object", "Optional map of deviceId -> retained q (0.0..1.0) on reconnect"),
                                ("twinBinding", "object", "Optional declarative 3D twin binding contract ('melronor-twin-binding/1' or 'melronor-twin-binding/1.1') for joint/socket/part/camera diagnostics and qualityReceipt"),
                                ("twin_binding", "object", "Alias for twinBinding"),
                                ("frameStride", "integer", "Optional MILS frame serialization stride (default: 1 for scans<=2000, auto-decimated keeping scan 0/phase transitions/final scan for large horizons)")),
                            ListModule.Append(isRender ? Params(asyncProp) : Params(), idemProp)),
                        aliasOpt, true, false, true);
                }

                // Three names share optional source, an AAS target version, the twin binding pair
                // and DPP options. reqProp and idemProp are both appended, but Names is empty, so
                // neither guard is required, and the first trailing flag is false.
                case "melronor.aas.sync":
                case "melronor.aas.promote":
                case "melronor.agent.apply":
                    return new ToolSpec(tName, eff, desc, Names(),
                        ListModule.Append(
                            Params(
                                stSrcProp,
                                ("targetVersion", "string", "Target AAS Sandbox promotion version (default: Ver03)"),
                                ("twinBinding", "object", "Optional declarative 3D twin binding contract ('melronor-twin-binding/1' or 'melronor-twin-binding/1.1') for Spatial3DAndKinematics"),
                                ("twin_binding", "object", "Alias for twinBinding"),
                                ("dppOptions", "object", "Optional IDTA v3.0.1 Digital Product Passport (MELRONOR-AAS-DPP-1) & SPC/Quality causal traceability options to overlay Product DPP Shells/Submodels onto the AAS Repository")),
                            ListModule.Append(reqProp, idemProp)),
                        aliasOpt, false, false, true);

                // Three names share the import parameters; tags and tagsJson are two forms of the
                // same tag input, one as an array and one as a JSON string, and coilRungs
                // describes its three-element rung triples inline. Only the async entry differs
                // between the names.
                case "melronor.evdaza.preselect":
                case "melronor.import.lift":
                case "melronor.model.import":
                {
                    // Both import names share the async flag, while melronor.evdaza.preselect gets an
                    // empty list. The comparison is ordinal, so different letter case does not
                    // match.
                    var isImportLift = String.Equals(tName, "melronor.import.lift", StringComparison.Ordinal) || String.Equals(tName, "melronor.model.import", StringComparison.Ordinal);
                    // The tail is async for the two import names, nothing for
                    // melronor.evdaza.preselect, then the idempotency keys in every case. Flags
                    // stay true, false, true for all three names, and nothing is required.
                    return new ToolSpec(tName, eff, desc, Names(),
                        ListModule.Append(
                            Params(
                                stSrcProp,
                                ("benchmarkFilter", "string", "Optional benchmark line filter"),
                                ("traceJson", "string", "Optional raw segment timeseries JSON for EVDAZA Omega=1 decoding"),
                                ("tags", "array", "Optional Brownfield PLC tag list [{name, address, dataType, role, symbol}] for Phase-0 4-Stage pre-selection"),
                                ("tagsJson", "string", "Optional JSON array string or {tags:[...]} payload for Phase-0 4-Stage pre-selection"),
                                ("coilRungs", "object", "Optional map of coil symbol -> [[pouName, condDict, commentOrNull], ...] 3-element rung triples (condDict is a condition AST object with type/op Var, NegVar, Rising, And, Or, etc.) for Filter 2b rescue, Filter 3b Kleene reachability, and Filter 3d double-coil (DS2-EVDAZA-W04) analysis")),
                            ListModule.Append(isImportLift ? Params(asyncProp) : Params(), idemProp)),
                        aliasOpt, true, false, true);
                }

                // Three production names are handed to CreateProductionToolSpec. Its argument
                // order differs from ToolSpec: aliasOpt comes before desc. srcProp is converted
                // with ToTuple to a System.Tuple because the shared value is a ValueTuple,
                // idemProp goes as an F# list, and null fills the F# unit parameter.
                case "melronor.production.manage":
                case "melronor.production.status":
                case "melronor.evdaza.production":
                    return CreateProductionToolSpec(tName, eff, aliasOpt, desc, srcProp.ToTuple(), idemProp, null);

                // Two entries with workId listed before source, unlike most specs that open with
                // source. Per its text, omitting workId inspects the first declared Work, so
                // nothing is required.
                case "melronor.work.inspect":
                case "melronor.model.inspect":
                    return new ToolSpec(tName, eff, desc, Names(),
                        Params(
                            ("workId", "string", "Optional target Work ID or qualified ID to inspect (omit to inspect the first declared Work)"),
                            stSrcProp),
                        aliasOpt, true, false, true);

                // Optional source plus a flow name filter; no requirements, no tails, flags true,
                // false, true.
                case "melronor.flow.layout":
                    return new ToolSpec(tName, eff, desc, Names(),
                        Params(
                            stSrcProp,
                            ("flowName", "string", "Optional flow name filter")),
                        aliasOpt, true, false, true);

                // The effect is forced to "query". The list describes stateless evaluation: a scan
                // budget, a single target scan defaulting to 0, a scan range, a Work filter, and
                // the three execution inputs, with no async or idempotency keys.
                case "melronor.run.get":
                case "melronor.trace.read":
                    return new ToolSpec(tName, "query", desc, Names(),
                        Params(
                            stSrcProp,
                            ("modelRevision", "string", "Optional immutable model revision (e.g. rev-0001)"),
                            ("scans", "integer", "Optional stateless simulation scan budget (1..100000)"),
                            ("scan", "integer", "Target scan index to inspect (default: 0)"),
                            ("fromScan", "integer", "Optional start scan index"),
                            ("toScan", "integer", "Optional end scan index"),
                            ("workIds", "array", "Optional Work ID filter"),
                            ("initialTokens", "object", "Initial token root IDs mapped by Work ID"),
                            ("externalStimulus", "object", "External start stimulus mapped by scan index -> Work ID array. If key \"0\" is omitted, default scan-0 entry auto-start merges alongside caller stimuli (and scan-0 default commands are excluded from caller shortfall counts); pass \"0\": [] to suppress scan-0 auto-start."),
                            ("inputSnapshot", "object", "Optional fixed scalar guard inputs for stateless run evaluation")),
                        aliasOpt, true, false, true);

                // Requires idempotency_key but carries no revision keys; async closes its own
                // entries before idemProp. Its inputSnapshot text names the evidence status
                // reported when an observe alias overrides a model-derived value, which the
                // run.get text does not mention.
                case "melronor.plan.invoke":
                    return new ToolSpec(tName, eff, desc, Names("idempotency_key"),
                        ListModule.Append(
                            Params(
                                stSrcProp,
                                ("modelRevision", "string", "Optional immutable model revision (e.g. rev-0001)"),
                                ("scans", "integer", "Simulation scan budget (1..100000, default: one-round watchdog horizon (>=20) or adaptive 3-round horizon)"),
                                ("scan", "integer", "Target scan index to inspect (default: 0)"),
                                ("command", "string", "Optional simulation plan command"),
                                ("initialTokens", "object", "Initial token root IDs mapped by Work ID"),
                                ("externalStimulus", "object", "External start stimulus mapped by scan index -> Work ID array. If key \"0\" is omitted, default scan-0 entry auto-start merges alongside caller stimuli (and scan-0 default commands are excluded from caller shortfall counts); pass \"0\": [] to suppress scan-0 auto-start."),
                                ("inputSnapshot", "object", "Optional fixed scalar guard inputs (an entry for an `observe X = Flow.Work;` alias replaces a model-derived value, reported in guardInputs.overriddenDerivedInputs with evidenceStatus=NOT_RUN_DERIVED_INPUT_OVERRIDDEN)"),
                                asyncProp),
                            idemProp),
                        aliasOpt, false, false, true);

                // The three names share one list ending in asyncProp and then idemProp. Compared
                // with plan.invoke there are no initialTokens, inputSnapshot or modelRevision
                // entries, while fromScan, toScan and workIds are offered.
                case "melronor.sim.step":
                case "melronor.run.create":
                case "melronor.run.command":
                    // Only melronor.sim.step drops the idempotency requirement; run.create and
                    // run.command require it. The string.Equals(string, string) overload used here
                    // compares ordinally.
                    return new ToolSpec(tName, eff, desc,
                        String.Equals(tName, "melronor.sim.step") ? Names() : Names("idempotency_key"),
                        ListModule.Append(
                            Params(
                                stSrcProp,
                                ("scans", "integer", "Optional stateless simulation scan budget (1..100000)"),
                                ("scan", "integer", "Target scan index to step or inspect (default: 0)"),
                                ("fromScan", "integer", "Optional start scan index"),
                                ("toScan", "integer", "Optional end scan index"),
                                ("workIds", "array", "Optional Work ID filter"),
                                ("command", "string", "Optional simulation command"),
                                ("externalStimulus", "object", "Optional external start stimulus mapped by scan index string -> Work ID array (omitting key \"0\" merges scan-0 default auto-start; pass \"0\": [] to suppress)"),
                                asyncProp),
                            idemProp),
                        aliasOpt, false, false, true);

                // One optional reason string. Unlike project.reset, eff passes through rather than
                // a hard-coded "mutation", and the flags are false, false, true rather than false,
                // true, true.
                case "melronor.sim.reset":
                    return new ToolSpec(tName, eff, desc, Names(),
                        Params(
                            ("reason", "string", "Optional simulation reset reason")),
                        aliasOpt, false, false, true);

                // endpoint is required and its text restricts it to the in-process sandbox;
                // timeoutMs is optional. The first trailing flag is false, as for other cases that
                // change state.
                case "melronor.plc.connect":
                    return new ToolSpec(tName, eff, desc, Names("endpoint"),
                        Params(
                            ("endpoint", "string", "In-process SILS sandbox only: sils://127.0.0.1:5020/XGI-CPUU. Physical PLC connections are unsupported."),
                            ("timeoutMs", "integer", "Connection timeout in ms")),
                        aliasOpt, false, false, true);

                // Takes srcProp, yet source is not required, and keeps the flags true, false,
                // true. addresses and workIds both act as optional filters.
                case "melronor.plc.read":
                    return new ToolSpec(tName, eff, desc, Names(),
                        Params(
                            srcProp,
                            ("workIds", "array", "Optional Work ID filter"),
                            ("addresses", "array", "Optional PLC %IX/%QX/%MW address list")),
                        aliasOpt, true, false, true);

                // Requires address and value; tag is listed as an alias of address, but only
                // address appears in the requirement. value is typed boolean, matching the
                // bit-address wording of address.
                case "melronor.plc.write":
                    return new ToolSpec(tName, eff, desc, Names("address", "value"),
                        Params(
                            ("address", "string", "Virtual boolean bit address (%IX/%QX/%MX). No physical output is written."),
                            ("tag", "string", "Alias for address"),
                            ("value", "boolean", "Signal value to write")),
                        aliasOpt, false, true, true);

                // Appends reqProp and idemProp after its four entries but requires none of them,
                // and passes false, true, true, the same flag pattern as project.reset and
                // plc.write.
                case "melronor.plc.deploy":
                    return new ToolSpec(tName, eff, desc, Names(),
                        ListModule.Append(
                            Params(
                                srcProp,
                                ("endpoint", "string", "Target PLC endpoint URI"),
                                ("targetProfile", "string", "Target PLC profile"),
                                ("sealDigest", "string", "Expected verification sealDigest")),
                            ListModule.Append(reqProp, idemProp)),
                        aliasOpt, false, true, true);

                // Declares its own camelCase expectedRevision rather than appending reqProp, so
                // expected_revision and expected_base_revision are not advertised here; idemProp
                // is still appended but not required.
                case "melronor.job.status":
                case "melronor.job.get":
                    return new ToolSpec(tName, eff, desc, Names(),
                        ListModule.Append(
                            Params(
                                ("jobId", "string", "Target background job ID (e.g. job-sync-0001)"),
                                ("expectedRevision", "string", "Optional revision guard")),
                            idemProp),
                        aliasOpt, true, false, true);

                // Same two entries and idempotency tail as job.status; it differs by requiring
                // idempotency_key and by the flags false, true, true.
                case "melronor.job.cancel":
                    return new ToolSpec(tName, eff, desc, Names("idempotency_key"),
                        ListModule.Append(
                            Params(
                                ("jobId", "string", "Target background job ID (e.g. job-sync-0001)"),
                                ("expectedRevision", "string", "Optional revision guard")),
                            idemProp),
                        aliasOpt, false, true, true);

                // Requires idempotency_key and adds optional source and asyncProp around the same
                // job and revision entries as job.status, with jobId listed first; flags are
                // false, false, true.
                case "melronor.job.resume":
                    return new ToolSpec(tName, eff, desc, Names("idempotency_key"),
                        ListModule.Append(
                            Params(
                                ("jobId", "string", "Target background job ID (e.g. job-sync-0001)"),
                                stSrcProp,
                                ("expectedRevision", "string", "Optional revision guard"),
                                asyncProp),
                            idemProp),
                        aliasOpt, false, false, true);

                // Two optional entries, an entry limit and an operation filter, with no
                // requirements or tails.
                case "melronor.audit.query":
                    return new ToolSpec(tName, eff, desc, Names(),
                        Params(
                            ("limit", "integer", "Max number of audit entries to return"),
                            ("operationFilter", "string", "Optional operation name filter")),
                        aliasOpt, true, false, true);

                // Unlike scene.render and the import group, the conditional async list is appended
                // straight after the own entries with no idemProp behind it, so neither name
                // advertises idempotency keys.
                case "melronor.report.generate":
                case "melronor.service.run":
                {
                    // The two-argument String.Equals overload compares ordinally, so only the
                    // exact name melronor.service.run gets the async entry;
                    // melronor.report.generate gets an empty tail.
                    var isServiceRun = String.Equals(tName, "melronor.service.run");
                    return new ToolSpec(tName, eff, desc, Names(),
                        ListModule.Append(
                            Params(
                                stSrcProp,
                                ("services", "array", "Supported report IDs: SVC-11 through SVC-19, SVC-21. Example: services=[\"SVC-16\"] for I/O-BOM. Exact SPEC-02 full IDs/options, existing package aliases and RT diagnostics are also accepted. Report categories SVC-10 and SVC-20 reject with CAPABILITY_UNSUPPORTED. Omit or use [] for the existing complete report."),
                                ("verbosity", "string", "Report detail level ('summary' | 'standard' | 'diagnostic' | 'full')"),
                                ("engineeringOptions", "object", "Family-scoped detailed report options; same contract as artifact.export. Use timing, optimizer, io-bom, safety, shadow, scene3d-html or film keys."),
                                ("targetCtMs", "integer", "Optional target cycle time in ms"),
                                ("taktMs", "integer", "Alias for targetCtMs")),
                            isServiceRun ? Params(asyncProp) : Params()),
                        aliasOpt, true, false, true);
                }

                // Both names share five optional filters; the query, providerId and category texts
                // point 3D library searches to melronor.scene.catalog instead of this catalog.
                case "melronor.catalog.lookup":
                case "melronor.catalog.list":
                    return new ToolSpec(tName, eff, desc, Names(),
                        Params(
                            ("filter", "string", "Optional asset name or capability filter"),
                            ("capability", "string", "Optional capability profile (e.g. DS2-3D-SYNC-1)"),
                            ("query", "string", "Optional minted Work/asset search query (use melronor.scene.catalog for 3D equipment library search)"),
                            ("providerId", "string", "Optional minted catalog provider ID ('melronor-core'; use melronor.scene.catalog for 3D library providers)"),
                            ("category", "string", "Optional minted catalog category filter ('minted-work-asset'; use melronor.scene.catalog for 3D device categories)")),
                        aliasOpt, true, false, true);

                // Six spellings of the keyword are listed as separate keys. Per the page text,
                // page=3 with limit=20 gives offset (3 - 1) * 20 = 40, used only when offset is
                // omitted; a limit of 500 is clamped to 200.
                case "melronor.library.search":
                case "lib3d.assets.search":
                    return new ToolSpec(tName, eff, desc, Names(),
                        Params(
                            ("q", "string", "Optional equipment keyword query (e.g. '로봇', '컨베이어', 'clamp', 'turntable'); omit or '' to count and list all approved 3D models"),
                            ("query", "string", "Alias for q"),
                            ("keyword", "string", "Alias for q"),
                            ("search", "string", "Alias for q"),
                            ("text", "string", "Alias for q"),
                            ("term", "string", "Alias for q"),
                            ("category", "string", "Optional industrial category filter (e.g. 'A 공통 자동화와 가공', 'B 이송 물류와 포장', 'E 자동차모빌리티', 'L 반도체'; call with {} first to view all categories and counts)"),
                            ("limit", "integer", "Maximum items to return in items[] (1..200, default: 20; values above 200 are clamped to 200; modelCount and total always report the full count)"),
                            ("offset", "integer", "Pagination offset into matching items (0..10000, default: 0)"),
                            ("page", "integer", "Optional 1-based page number shorthand for offset = (page - 1) * limit when offset is omitted")),
                        aliasOpt, true, false, true);

                // id is not in Names, since its text says an omitted id falls back to a starter
                // asset. Fourteen aliases for id are listed as separate keys, and includeDs2 is an
                // alias for includeDs2Source.
                case "melronor.library.get":
                case "lib3d.assets.get":
                    return new ToolSpec(tName, eff, desc, Names(),
                        Params(
                            ("id", "string", "Approved 3D library model ID (e.g. 'a01-01-six-axis-robot', 'b01-01-belt-conveyor'; optional: omitting returns starter asset 'b01-01-belt-conveyor' with fallback=true; call melronor.library.search to browse all approved IDs)"),
                            ("assetTypeId", "string", "Alias for id"),
                            ("asset_type_id", "string", "Snake_case alias for id (matches search result asset_type_id)"),
                            ("modelId", "string", "Alias for id"),
                            ("model_id", "string", "Snake_case alias for id"),
                            ("slug", "string", "Alias for id"),
                            ("name", "string", "Alias for id"),
                            ("assetId", "string", "Alias for id"),
                            ("asset_id", "string", "Snake_case alias for id"),
                            ("packageId", "string", "Alias for id"),
                            ("package_id", "string", "Snake_case alias for id"),
                            ("model", "string", "Alias for id"),
                            ("item", "string", "Alias for id"),
                            ("query", "string", "Alias for id (fuzzy keyword search)"),
                            ("q", "string", "Alias for id"),
                            ("view", "string", "Response detail level: 'summary' (compact <10KB bounds, joints, ports, links; recommended for multi-asset layout planning) | 'kinematics' (adds initialState & jointBindings) | 'full' (default on melronor.library.get; includes complete scene nodes & frames)"),
                            ("includeDs2Source", "boolean", "Whether to include verified .ds2 (DSLText) source inline in ds2Source (default: true for 'full', false for 'summary'/'kinematics')"),
                            ("includeDs2", "boolean", "Alias for includeDs2Source")),
                        aliasOpt, true, false, true);

                // Unlike library.get, id is required here and only four aliases are listed.
                // inlineText is described as limited to text formats and refused for the binary
                // formats.
                case "melronor.library.download":
                case "lib3d.assets.download_info":
                    return new ToolSpec(tName, eff, desc, Names("id"),
                        Params(
                            ("id", "string", "Approved 3D library model ID (e.g. 'a01-01-six-axis-robot')"),
                            ("assetTypeId", "string", "Alias for id"),
                            ("asset_type_id", "string", "Snake_case alias for id"),
                            ("modelId", "string", "Alias for id"),
                            ("model_id", "string", "Snake_case alias for id"),
                            ("format", "string", "Download representation: 'archive' (default ZIP with GLB, metadata, DS2, licenses) | 'glb' | 'ds2' | 'ds2-v2' | 'aasx' | 'source' | 'metadata'"),
                            ("inlineText", "boolean", "Include UTF-8 text content inline for text formats ('ds2', 'ds2-v2', 'source', 'metadata'; default true for 'ds2'/'ds2-v2', false otherwise; never allowed for binary 'glb'/'archive'/'aasx')")),
                        aliasOpt, true, false, true);

                // action decides which other keys matter: per its text, manifest and resolve need
                // providerId, assetTypeId and releaseVersion, yet Names is empty. Most identity
                // and digest keys have a snake_case twin so search output can be passed back
                // unchanged.
                case "melronor.scene.catalog":
                    return new ToolSpec(tName, eff, desc, Names(),
                        Params(
                            ("action", "string", "Catalog action: 'search' (default) | 'providers' | 'manifest' (requires providerId+assetTypeId+releaseVersion) | 'resolve' (requires providerId+assetTypeId+releaseVersion)"),
                            ("query", "string", "Search query by assetTypeId, label, or category (e.g. 'conveyor', '로봇', '검사기')"),
                            ("q", "string", "Alias for query"),
                            ("keyword", "string", "Alias for query"),
                            ("limit", "integer", "Maximum catalog search results (1..200; default 200; values above 200 are clamped to 200). Narrow query/provider to find other devices."),
                            ("providerId", "string", "Target library provider ID ('vallezo-public' | 'customer-private' | 'local-airgapped')"),
                            ("provider_id", "string", "Snake_case alias for providerId (matches catalog search output)"),
                            ("assetTypeId", "string", "Target device asset_type_id (e.g. 'b01-01-belt-conveyor')"),
                            ("asset_type_id", "string", "Snake_case alias for assetTypeId (matches catalog search output)"),
                            ("id", "string", "Alias for assetTypeId"),
                            ("packageId", "string", "Exact package identity from catalog resolve (sha256 digest)"),
                            ("package_id", "string", "Snake_case alias for packageId (matches catalog search output)"),
                            ("releaseVersion", "string", "Pinned release version (e.g. '2026.11.15' or '1.1.0')"),
                            ("release_version", "string", "Snake_case alias for releaseVersion (matches catalog search output)"),
                            ("category", "string", "Optional device category or role filter (exact/substring match against provider taxonomy such as 'A 공통 자동화와 가공', 'B 이송 물류와 포장', or role keyword 'Robot'/'Conveyor'/'Buffer'/'Inspector'/'Actuator')"),
                            ("expectedSourceSha256", "string", "Expected UTF-8 LF normalized source SHA-256 digest"),
                            ("expected_source_sha256", "string", "Snake_case alias for expectedSourceSha256"),
                            ("expectedDeliverySha256", "string", "Expected exact delivery byte SHA-256 digest"),
                            ("expected_delivery_sha256", "string", "Snake_case alias for expectedDeliverySha256"),
                            ("requiredSdkVersion", "string", "Required authoring SDK version (e.g. '1.1.0')"),
                            ("required_sdk_version", "string", "Snake_case alias for requiredSdkVersion")),
                        aliasOpt, true, false, true);

                // Declares its own integer expectedRevision and expected_revision and appends only
                // idemProp, so these revision keys appear once, typed integer, instead of the
                // string forms in reqProp. requestId and request_id are a separate duplicate
                // guard. The first trailing flag is false.
                case "melronor.scene.layout":
                    return new ToolSpec(tName, eff, desc, Names(),
                        ListModule.Append(
                            Params(
                                ("action", "string", "Layout action: 'get' | 'propose' | 'apply' | 'undo' | 'redo' (default: 'get' when no prompt/operations, or 'apply' when prompt/operations given)"),
                                ("projectId", "string", "Project UID (default: active Core project UID)"),
                                ("workspaceId", "string", "Project-scoped 3D layout workspace ID (default: default)"),
                                ("mode", "string", "Explicit demo mode for deterministic example prompts; production AI supplies operations or plan"),
                                ("plan", "object", "External AI structured plan with operation lib3d.workspace.apply/undo/redo and operations[]"),
                                ("prompt", "string", "Natural-language cell layout request (e.g. '버퍼, 컨베이어, 로봇, 검사기로 검사셀을 만들어 줘. 배치와 크기는 맞춰 줘.')"),
                                ("operations", "array", "Array of {op:add,instance:{instance_id,provider_id,asset_type_id,package_id,release_version,source_sha256,delivery_sha256,position,display_scale,params:{}}}, {op:update,instance_id,position/display_scale/rotation_deg}, {op:remove,instance_id}, {op:params,instance_id,params:{declared_parameter_id:number}}; params replaces overrides using only IDs/ranges/defaults in resolvedPackage.parameters when parameters_available=true (empty [] means none, null means unavailable). Parameter validity does not prove visible geometry change or physical accuracy; coordinates lib3d-world/1 (Y-up meters). Resolve immutable pins via melronor.scene.catalog first."),
                                ("expectedRevision", "integer", "Expected layout workspace revision for atomic CAS check"),
                                ("expected_revision", "integer", "Integer expected layout revision for CAS"),
                                ("requestId", "string", "Idempotency request ID for duplicate protection"),
                                ("request_id", "string", "Alias for requestId"),
                                ("providerId", "string", "Preferred library provider ID ('vallezo-public' | 'customer-private' | 'local-airgapped')"),
                                ("regexDemo", "boolean", "Explicit opt-in to deterministic regex DEMO; never represents external AI"),
                                ("validationProfile", "string", "Layout validation profile: 'display-only/v1' (default) | 'manufacturing-layout/v1'"),
                                ("alignToSceneCenter", "boolean", "Center union bounding box XZ around world origin (0, y, 0) while preserving relative geometry and Y=0 floor contact"),
                                ("works", "array", "Optional Core Work records for manufacturing causality verification (MFG-01..13)"),
                                ("source_works", "array", "Alias for works"),
                                ("product_flow", "array", "Optional product flow links [{from_instance_id, to_instance_id, outfeed_port_id, infeed_port_id, transfer_work_id}]"),
                                ("flows", "array", "Alias for product_flow"),
                                ("product_spec", "object", "Optional product specification {dimensions_m:[x,y,z], mass_kg, lot_conservation}"),
                                ("shared_resource_locks", "array", "Optional shared zone resource locks [{zone_id, lock_id, work_ids}]"),
                                ("lot_conservation", "boolean", "Optional lot conservation indicator for split/merge routes")),
                            idemProp),
                        aliasOpt, false, false, true);

                // A single optional topic prefix filter; no requirements or tails.
                case "melronor.telemetry.subscribe":
                    return new ToolSpec(tName, eff, desc, Names(),
                        Params(
                            ("topicFilter", "string", "Optional telemetry topic prefix filter")),
                        aliasOpt, true, false, true);

                // The unprefixed docs_search name and melronor.docs.search share this spec. Seven
                // spellings of the query key are listed, and an omitted, empty or '*' query is
                // described as returning the full catalog.
                case "docs_search":
                case "melronor.docs.search":
                    return new ToolSpec(tName, eff, desc, Names(),
                        Params(
                            ("query", "string", "Optional search query keyword or phrase across canonical repository docs, grammar, contracts, examples, and wiki (omit, empty, or '*' returns full Diataxis catalog)"),
                            ("q", "string", "Alias for query"),
                            ("keyword", "string", "Alias for query"),
                            ("search", "string", "Alias for query"),
                            ("text", "string", "Alias for query"),
                            ("term", "string", "Alias for query"),
                            ("queryStr", "string", "Alias for query"),
                            ("version", "string", "Target documentation/language version ('DS2-SPEC-V1.1' / 'ds2/v1' or 'DS2-SPEC-V2.0' / 'ds2/v2'; omit or 'latest' for V2-first search with explicitly labelled legacy references)"),
                            ("category", "string", "Optional Diataxis 5-menu filter: 'getting-started' | 'guides' | 'reference' | 'explanation' | 'verification'"),
                            ("limit", "integer", "Maximum number of matching sections to return (default: 15, max: 50)"),
                            ("view", "string", "Optional view mode ('summary' | 'full', default: 'full')"),
                            ("includeCategories", "boolean", "Include Diataxis category descriptors (default: false in summary view)")),
                        aliasOpt, true, false, true);

                // Requires document_id while listing nine other keys as its aliases, five aliases
                // for section and four for version. The docId text asks callers who combine
                // aliases to give the same identifier in each.
                case "docs_read":
                case "melronor.docs.read":
                    return new ToolSpec(tName, eff, desc, Names("document_id"),
                        Params(
                            ("document_id", "string", "Canonical document ID or relative path (e.g. 'SPEC-00', 'SPEC-04', 'ST-EXPR-SPEC', 'AI-ST-KIT', 'AI-KIT', 'AI-IMAGE-KIT', 'STUDIO-3D-KIT', 'DS2-LANG-SPEC', 'grammar/ds2-v1.ebnf', 'grammar/ds2-v2.ebnf', 'contracts/diagnostics.json', 'examples/01_chain.ds2', 'wiki/home')"),
                            ("documentId", "string", "CamelCase alias for document_id"),
                            ("docId", "string", "Short alias for document_id; provide the same identifier if combining aliases"),
                            ("name", "string", "Alias for document_id"),
                            ("id", "string", "Alias for document_id"),
                            ("document", "string", "Alias for document_id"),
                            ("doc_id", "string", "Alias for document_id"),
                            ("path", "string", "Alias for document_id"),
                            ("file", "string", "Alias for document_id"),
                            ("title", "string", "Alias for document_id"),
                            ("section", "string", "Optional section heading number, title, or anchor to read (omit or '' for full document)"),
                            ("sec", "string", "Alias for section"),
                            ("heading", "string", "Alias for section"),
                            ("anchor", "string", "Alias for section"),
                            ("section_id", "string", "Alias for section"),
                            ("sectionId", "string", "Alias for section"),
                            ("version", "string", "Target documentation/language version ('DS2-SPEC-V1.1' / 'ds2/v1' or 'DS2-SPEC-V2.0' / 'ds2/v2')"),
                            ("ver", "string", "Alias for version"),
                            ("targetVersion", "string", "Alias for version"),
                            ("specVersion", "string", "Alias for version"),
                            ("profile", "string", "Alias for version"),
                            ("view", "string", "Optional view mode ('summary' | 'full')"),
                            ("resultView", "string", "Alias for view"),
                            ("includeExamples", "boolean", "Whether to include starter and preset .ds2 examples"),
                            ("includeExampleSource", "boolean", "Whether to include full .ds2 source text for examples even in summary view"),
                            ("exampleId", "string", "Optional specific example filename or ID to retrieve with source")),
                        aliasOpt, true, false, true);

                // Optional vendor, substring and extension filters, each with aliases; nothing is
                // required.
                case "melronor.plc.formats":
                    return new ToolSpec(tName, eff, desc, Names(),
                        Params(
                            ("vendor", "string", "Optional PLC vendor filter (e.g. 'ls', 'siemens', 'mitsubishi', 'rockwell', 'omron', 'codesys', 'beckhoff')"),
                            ("vendorHint", "string", "Alias of vendor filter"),
                            ("filter", "string", "Substring filter on vendor or format name"),
                            ("query", "string", "Alias of filter"),
                            ("q", "string", "Alias of filter"),
                            ("extension", "string", "Optional file extension filter (e.g. '.xgwx', '.xml', '.l5x')"),
                            ("ext", "string", "Alias of extension filter")),
                        aliasOpt, true, false, true);

                // Optional language, language version, category and keyword filters; nothing is
                // required.
                case "melronor.examples.list":
                    return new ToolSpec(tName, eff, desc, Names(),
                        Params(
                            ("lang", "string", "Preferred localized language: 'ko' (default) | 'en' | 'de' | 'ja'"),
                            ("languageVersion", "string", "Optional filter: 'ds2/v2' | 'ds2/v1'"),
                            ("category", "string", "Optional example category filter: 'fixture' | 'st-expression' | 'legacy'"),
                            ("query", "string", "Optional keyword filter across id, alias, and title"),
                            ("q", "string", "Alias for query")),
                        aliasOpt, true, false, true);

                // Requires id. The Build Show entries, including the width, height, duration and
                // bpm ranges, are described as applying only when buildShow is true; here
                // buildShow is a boolean switch and buildShowOptions carries the object.
                case "melronor.examples.get":
                    return new ToolSpec(tName, eff, desc, Names("id"),
                        Params(
                            ("id", "string", "Official example id or filename, e.g. 'basic', 'tutorial-basic', 'intermediate', 'xg5000-demo-kit', 'advanced', 'library-advanced', 'carwash', 'carwash-continuous', 'st-conditions-v2', 'robot-assembly-cell-v2', 'status-indicator-cell-v2'"),
                            ("exampleId", "string", "Alias for id"),
                            ("key", "string", "Alias for id"),
                            ("filename", "string", "Alias for id (exact example filename)"),
                            ("example_id", "string", "Snake_case alias for id"),
                            ("name", "string", "Alias for id"),
                            ("example", "string", "Alias for id"),
                            ("example_name", "string", "Alias for id"),
                            ("path", "string", "Alias for id"),
                            ("target", "string", "Alias for id"),
                            ("file", "string", "Alias for id"),
                            ("query", "string", "Alias for id"),
                            ("q", "string", "Alias for id"),
                            ("lang", "string", "Preferred localized language: 'ko' (default) | 'en' | 'de' | 'ja'"),
                            ("buildShow", "boolean", "When true, generate a self-contained 3D Build Show + AAS offline viewer resourceUri for this official example"),
                            ("buildShowOptions", "object", "Optional melronor-build-show/1.0 configuration object when buildShow is true"),
                            ("cleanShortsMode", "boolean", "Hide all chrome in ?shorts=1 mode when buildShow is true (default: true)"),
                            ("subPartAssembly", "boolean", "Animate sub-part assembly sequence when buildShow is true (default: true)"),
                            ("aspectPreset", "string", "Optional 3D Build Show viewport preset when buildShow is true: 'landscape-16x9' | 'shorts-9x16' | 'square-1x1'"),
                            ("width", "integer", "Canvas width in pixels when buildShow is true (320..3840)"),
                            ("height", "integer", "Canvas height in pixels when buildShow is true (180..3840)"),
                            ("durationSeconds", "number", "Build Show timeline duration in seconds when buildShow is true (3..300, default: 32.0)"),
                            ("bpm", "number", "Timeline tempo BPM when buildShow is true (40..220, default: 140.0)"),
                            ("includeHtml", "boolean", "Whether to inline UTF-8 HTML text in artifacts when buildShow is true (default: false)")),
                        aliasOpt, true, false, true);

                // The effect is forced to "query". Here buildShow is an options object with
                // buildShowOptions as its alias, unlike examples.get where buildShow is a boolean
                // switch; id has a default so nothing is required.
                case "melronor.scene.build_show_demo":
                    return new ToolSpec(tName, "query", desc, Names(),
                        Params(
                            ("id", "string", "Built-in official demo example id (default: 'status-indicator-cell-v2'; e.g. 'robot-assembly-cell-v2', 'intermediate')"),
                            ("exampleId", "string", "Alias for id"),
                            ("language", "string", "UI language: 'ko' (default) | 'en'"),
                            ("lang", "string", "Alias for language"),
                            ("aspectPreset", "string", "Viewport preset: 'landscape-16x9' (default) | 'shorts-9x16' | 'square-1x1'"),
                            ("cleanShortsMode", "boolean", "Hide UI chrome in ?shorts=1 clean shorts mode (default: true)"),
                            ("subPartAssembly", "boolean", "Animate precision sub-part assembly sequence (default: true)"),
                            ("width", "integer", "Canvas width in pixels (320..3840)"),
                            ("height", "integer", "Canvas height in pixels (180..3840)"),
                            ("durationSeconds", "number", "Build Show timeline duration in seconds (3..300, default: 32.0)"),
                            ("bpm", "number", "Timeline tempo BPM (40..220, default: 140.0)"),
                            ("buildShow", "object", "Optional declarative melronor-build-show/1.0 options"),
                            ("buildShowOptions", "object", "Alias for buildShow"),
                            ("includeHtml", "boolean", "Whether to inline UTF-8 HTML text in artifacts (default: false; retrieve via resourceUri with resources/read)")),
                        aliasOpt, true, false, true);

                case "melronor.plc.analyze":
                case "melronor.plc.convert":
                {
                    // isConvert only changes description text: the includeAasxBase64 default reads
                    // "true" for melronor.plc.convert and "false" for melronor.plc.analyze. Every
                    // other entry, the flags and the empty requirements are the same for both
                    // names.
                    var isConvert = String.Equals(tName, "melronor.plc.convert", StringComparison.Ordinal);
                    return new ToolSpec(tName, eff, desc, Names(),
                        Params(
                            ("files", "array", "Single-item array holding the LS ELECTRIC .xgwx project file [{filename, contentText|contentBase64, encoding}] (recommended; >1 .xgwx rejected with PLC-E422_CAPABILITY_UNSUPPORTED)"),
                            ("archiveBase64", "string", "Optional single base64-encoded LS ELECTRIC .xgwx file"),
                            ("archiveFileName", "string", "Optional filename when passing archiveBase64 (defaults to 'plc_upload.xgwx'; must end with .xgwx, e.g. 'proj.xgwx')"),
                            ("contentText", "string", "Optional inline single .xgwx XML source text shorthand (paired with fileName ending in .xgwx)"),
                            ("fileName", "string", "Optional filename for single inline contentText/contentBase64 (defaults to 'plc_input.xgwx'; must end with .xgwx)"),
                            ("vendorHint", "string", "PLC vendor format hint: 'auto' (default) | 'ls-xgwx'"),
                            ("format", "string", "Alias for vendorHint"),
                            ("projectName", "string", "Optional output project name override"),
                            ("extractionMode", "string", "Causal graph extraction depth: 'minimal' | 'standard' (default) | 'full'"),
                            ("mapperConfigJson", "string", "Optional custom MapperConfig JSON rules overriding auto-discovered heuristics"),
                            ("splitDevices", "boolean", "Generate per-device AASX ZIP bundle alongside project AASX (default: true)"),
                            ("includeDetails", "boolean", "Include full tags, errorTags, csvRows, gapEntries, and sidecar JSONs (default: true)"),
                            ("includeSvg", "boolean", "Include interactive SVG ladder diagrams per POU (default: false)"),
                            ("includeAasxBase64", "boolean", $"Include base64-encoded .aasx bytes inline when <= 8MiB (default: {(isConvert ? "true" : "false")})"),
                            ("maxSvgPous", "integer", "Max POUs to render in SVG output (1..64, default: 16)"),
                            ("maxSvgRungsPerPou", "integer", "Max rungs per POU in SVG output (1..100, default: 25)"),
                            ("inputPath", "string", "Local stdio-only filesystem path to PLC file or folder (rejected on remote HTTP)")),
                        aliasOpt, true, false, true);
                }

                // The effect is forced to "query". Three image inputs (base64, data URI and local
                // path) each have aliases, and stations is an alias for detections; nothing is
                // required.
                case "melronor.scene.from_photo":
                    return new ToolSpec(tName, "query", desc, Names(),
                        Params(
                            ("mode", "string", "Execution mode: 'build' (default when detections/visionDraft provided) | 'guide'"),
                            ("projectName", "string", "Optional synthesized project name"),
                            ("name", "string", "Alias for projectName"),
                            ("imageBase64", "string", "Base64-encoded PNG/JPEG/WEBP field photo"),
                            ("photoBase64", "string", "Alias for imageBase64"),
                            ("imageDataUrl", "string", "Data URI data:image/{png|jpeg|webp};base64,..."),
                            ("imagePath", "string", "Local stdio-only path to field photo (rejected on remote HTTP)"),
                            ("photoPath", "string", "Alias for imagePath"),
                            ("inputPath", "string", "Alias for imagePath"),
                            ("detections", "array", "Detected equipment array [{id, tag, equipmentClass, assetTypeId?, toolAssetTypeId?, bboxNormalized?, bboxPx?, position?, rotationDeg?, durationMs?, finishProfile?}]"),
                            ("stations", "array", "Alias for detections"),
                            ("visionDraft", "object", "Structured vision draft containing stations/detections"),
                            ("cameraCalibration", "object", "Camera projection parameters {fovDeg?, pitchDeg?, cameraHeightM?, cellWidthM?, cellDepthM?}"),
                            ("safetyZones", "array", "Optional shared safety zones [{id, label, minXZ:[x1,z1], maxXZ:[x2,z2]}]"),
                            ("mcChart", "array", "Optional motion/cycle chart overrides [{work, system, durationMs, waitFor}]"),
                            ("language", "string", "UI language for 3D Build Show: 'ko' (default) | 'en'"),
                            ("lang", "string", "Alias for language"),
                            ("aspectPreset", "string", "Viewport preset: 'landscape-16x9' (default) | 'shorts-9x16' | 'square-1x1'"),
                            ("preferGlbAssets", "boolean", "Use external GLB library assets when available (default: false)"),
                            ("customAssets", "array", "Optional custom Lib3D procedural asset overrides"),
                            ("packedAssets", "object", "Optional packed custom GLB asset bundle"),
                            ("buildShow", "object", "Optional declarative melronor-build-show/1.0 options"),
                            ("buildShowOptions", "object", "Alias for buildShow"),
                            ("includeHtml", "boolean", "Inline UTF-8 HTML text in artifacts (default: false; retrieve via resourceUri)"),
                            ("inlineContent", "boolean", "Alias for includeHtml"),
                            ("includeIntakeSheet", "boolean", "Include melronor-intake/1 sheet JSON in result (default: true)"),
                            ("includeTwinBinding", "boolean", "Include analytical IK twinBinding JSON in result (default: true)"),
                            ("runVerify", "boolean", "Run SCAN-1/ST verification on synthesized ds2 v2; source (default: true)")),
                        aliasOpt, true, false, true);

                // Passes desc and aliasOpt but not eff, because CreateDrawingToolSpec fixes its
                // effect to "query"; null fills the F# unit parameter.
                case "melronor.scene.from_drawing":
                    return CreateDrawingToolSpec(tName, aliasOpt, desc, null);

                // Any name not matched above, including a listed name in other letter case, gets a
                // spec with only srcProp, no required keys and the flags true, false, true, so an
                // unknown name still yields a ToolSpec rather than an exception.
                default:
                    return new ToolSpec(tName, eff, desc, Names(),
                        Params(srcProp),
                        aliasOpt, true, false, true);
            }

            // Static local helper: each C# tuple argument becomes a Tuple<string, string, string>
            // through ToTuple, and ListModule.OfSeq keeps the argument order. Params() with no
            // arguments returns an empty F# list, which the conditional async tails rely on.
            static FSharpList<Tuple<string, string, string>> Params(params (string Name, string Type, string Description)[] items) =>
                ListModule.OfSeq(items.Select(item => item.ToTuple()));

            // Copies the required key names into an F# list in the given order; Names() yields the
            // empty list used by every case with no requirements.
            static FSharpList<string> Names(params string[] items) =>
                ListModule.OfArray(items);
        }

        /// <summary>
        /// Spec of melronor.scene.from_drawing: a read-only query like from_photo, taking the
        /// drawing payload keys that HostSceneFromMedia.tryLoadDrawingFromPayload and
        /// BuildShowOrGuide read, and the shared Build Show options.
        /// </summary>
        internal static ToolSpec CreateDrawingToolSpec(string tName, FSharpOption<string> aliasOpt, string desc, Unit unitVar)
        {
            // Builds its list with Tuple.Create directly, since the Params helper is local to
            // getToolSpec. unitVar is not read, nothing is required, and the flags true, false,
            // true match melronor.scene.from_photo.
            return new ToolSpec(tName, "query", desc, FSharpList<string>.Empty,
                ListModule.OfArray(new[]
                {
                    Tuple.Create("mode", "string", "Execution mode: 'build' (default when a drawing or stations are provided) | 'guide'"),
                    Tuple.Create("projectName", "string", "Optional synthesized project name"),
                    Tuple.Create("name", "string", "Alias for projectName"),
                    Tuple.Create("format", "string", "Drawing format: 'auto' (default) | 'dxf' | 'svg' | 'json'"),
                    Tuple.Create("unit", "string", "Drawing unit: 'auto' (default, DXF $INSUNITS) | 'mm' | 'cm' | 'm'"),
                    Tuple.Create("drawingText", "string", "Inline ASCII DXF or SVG drawing text"),
                    Tuple.Create("dxfText", "string", "Alias for drawingText (DXF)"),
                    Tuple.Create("svgText", "string", "Alias for drawingText (SVG)"),
                    Tuple.Create("drawingBase64", "string", "Base64-encoded DXF or SVG drawing"),
                    Tuple.Create("drawingPath", "string", "Local stdio-only path to a .dxf or .svg drawing (rejected on remote HTTP)"),
                    Tuple.Create("filePath", "string", "Alias for drawingPath"),
                    Tuple.Create("inputPath", "string", "Alias for drawingPath"),
                    Tuple.Create("layoutSpec", "object", "Layout JSON {stations:[...]} used when no top-level stations are given"),
                    Tuple.Create("stations", "array", "Station array [{id, tag, equipmentClass, position?, rotationDeg?, durationMs?}]"),
                    Tuple.Create("edges", "array", "Optional station flow edges"),
                    Tuple.Create("flows", "array", "Optional product flows"),
                    Tuple.Create("safetyZones", "array", "Optional shared safety zones [{id, label, minXZ:[x1,z1], maxXZ:[x2,z2]}]"),
                    Tuple.Create("mcChart", "array", "Optional motion/cycle chart overrides [{work, system, durationMs, waitFor}]"),
                    Tuple.Create("language", "string", "UI language for 3D Build Show: 'ko' (default) | 'en'"),
                    Tuple.Create("lang", "string", "Alias for language"),
                    Tuple.Create("aspectPreset", "string", "Viewport preset: 'landscape-16x9' (default) | 'shorts-9x16' | 'square-1x1'"),
                    Tuple.Create("preferGlbAssets", "boolean", "Use external GLB library assets when available (default: false)"),
                    Tuple.Create("customAssets", "array", "Optional custom Lib3D procedural asset overrides"),
                    Tuple.Create("packedAssets", "object", "Optional packed custom GLB asset bundle"),
                    Tuple.Create("buildShow", "object", "Optional declarative melronor-build-show/1.0 options"),
                    Tuple.Create("buildShowOptions", "object", "Alias for buildShow"),
                    Tuple.Create("includeHtml", "boolean", "Inline UTF-8 HTML text in artifacts (default: false; retrieve via resourceUri)"),
                    Tuple.Create("inlineContent", "boolean", "Alias for includeHtml"),
                    Tuple.Create("includeDxfVerification", "boolean", "Include the DXF layout verification drawing in the result"),
                    Tuple.Create("includeIntakeSheet", "boolean", "Include melronor-intake/1 sheet JSON in result (default: true)"),
                    Tuple.Create("includeTwinBinding", "boolean", "Include analytical IK twinBinding JSON in result (default: true)"),
                    Tuple.Create("runVerify", "boolean", "Run SCAN-1/ST verification on synthesized ds2 v2; source (default: true)")
                }),
                aliasOpt, true, false, true);
        }
    }
}
