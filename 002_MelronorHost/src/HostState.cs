/*
 * Helper methods for the host state, working from its shared fields: budgets, epochs, revision,
 * the active source, SDF and IR, and the ephemeral resource store. The public budget node and the
 * public budget message both take their scan limit from publicScansFor, so the two always report
 * the same number. Workspace verification runs a fixed 20-scan equivalence check and turns two
 * known not-runnable failures into an empty report. Receipt freshness works in two steps:
 * epochForFreshSourceReceipt gives the current identity and isStaleSourceReceipt compares a stored
 * one against it. The remaining helpers read limits from environment variables, build
 * digest-qualified file names, collect SMT naming issues, register short-lived artifact URIs and
 * match CAS revisions.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Runtime;
using Melronor.Ir;

namespace Melronor.Host;

public static partial class HostStateModule
{
    public partial class HostState
    {
        // The budget the public path charges: scans x Works x (Works + 20), reported with
        // the scans this source may run and, if given, the scans that were requested.
        internal JsonObject publicBudgetNode(int works, FSharpOption<int> requested)
        {
            var self = this;
            var budgetNode = new JsonObject();
            budgetNode["workScans"] = JsonValue.Create(self.publicWorkScanBudget);
            budgetNode["costUnits"] = JsonValue.Create(self.publicCostBudget);
            budgetNode["costFormula"] = JsonValue.Create("scans x Works x (Works + 20)");
            budgetNode["works"] = JsonValue.Create(works);
            // This is the same publicScansFor value that publicBudgetMessage reports, so the node
            // and the message never disagree about the limit.
            budgetNode["scansAllowed"] = JsonValue.Create(self.publicScansFor(works));
            // The scansRequested key is written only when a request count was given; with no
            // request it is left out of the node entirely rather than stored as null.
            if (requested != null)
            {
                var req = (FSharpOption<int>)requested;
                budgetNode["scansRequested"] = JsonValue.Create(req.Value);
            }
            return budgetNode;
        }

        internal string publicBudgetMessage(int works, FSharpOption<int> requested)
        {
            var self = this;
            var scans = self.publicScansFor(works);
            // The message states that a larger model costs more per scan.
            var baseMessage = FSharpFunc<int, long>.InvokeFast(PrintfModule.PrintFormatToStringThen(
                new PrintfFormat<FSharpFunc<int, FSharpFunc<long, string>>, Unit, string, string, Tuple<int, long>>("A public request runs at most %d work-scans (scans x Works, counting at least 8 Works) and %d cost units (scans x Works x (Works + 20): a larger model costs more per scan).")), self.publicWorkScanBudget, self.publicCostBudget);
            // When no scans fit, the message does not compare against the requested count and
            // gives no hint, because no request could succeed.
            if (scans == 0)
            {
                return FSharpFunc<string, int>.InvokeFast(PrintfModule.PrintFormatToStringThen(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s This source has %d Works, so not even 20 scans fit. This is not a source defect: keep the source unchanged and verify it with the owner token, or verify a smaller part of it.")), baseMessage, works);
            }
            // This is the limit from the work-scan budget alone, with Works counted as at least 8.
            // For example, a budget of 16000 with 5 Works divides by 8 and gives 2000.
            var budgetScansAllowed = self.publicWorkScanBudget / Math.Max(8, works);
            // The hint is added only when the reported scan limit is below the work-scan-only
            // figure, which shows that the other budget is the tighter one. Otherwise the hint is
            // an empty string and the text reads cleanly.
            var scanHint = scans < budgetScansAllowed
                ? PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("; work-scans alone would allow %d")).Invoke(budgetScansAllowed)
                : "";
            if (requested != null)
            {
                var req = (FSharpOption<int>)requested;
                // The format takes six values. InvokeFast supplies the first five, and the
                // trailing Invoke passes scans again for the "Send scans %d or less" slot.
                return FSharpFunc<string, int>.InvokeFast(PrintfModule.PrintFormatToStringThen(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, string>>>>>>, Unit, string, string, Tuple<string, int, int, int, string, int>>("%s This source has %d Works, so scans may be at most %d (requested %d%s). Send scans %d or less (split a long scenario into shorter runs), or verify with the owner token. This is not a source defect.")), baseMessage, works, scans, req.Value, scanHint).Invoke(scans);
            }
            return FSharpFunc<string, int>.InvokeFast(PrintfModule.PrintFormatToStringThen(
                new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, int, int>>("%s This source has %d Works, so scans may be at most %d.")), baseMessage, works, scans);
        }
        internal VerificationReport verifyForWorkspace(ControlProjectIr ir)
        {
            try
            {
                // The run always uses 20 scans and the IR's default initial tokens, whatever the
                // public budget would allow.
                var scans = 20;
                var inputs = RuntimeEngine.defaultInitialTokens(ir);
                return RuntimeEngine.verifyIrAndStEquivalence(ir, scans, inputs, true);
            }
            catch (Exception e) when (e is GuardInputUnavailableException
                || ((e is CallBindingUnsupportedException || e is InvalidOperationException) && e.Message.StartsWith("CALL-E422_UNSUPPORTED:", StringComparison.Ordinal)))
            {
                // Only these exceptions become reports. A missing guard input maps to
                // NOT_RUN_INPUTS_REQUIRED. Call-binding or invalid-operation errors count only
                // when their message starts with the CALL-E422_UNSUPPORTED: prefix; any other
                // exception propagates to the caller.
                var reason = e is GuardInputUnavailableException ? "NOT_RUN_INPUTS_REQUIRED" : "NOT_RUN_CALL_EXECUTION_UNSUPPORTED";
                // The not-run report carries the reason and the IR's scan period, with zeros and
                // empty mutant and snapshot lists, so callers get a report in every handled case.
                return new VerificationReport(reason, null, 0, ir.ScanPeriodMs, 0, 0, 0.0,
                    ListModule.OfSeq(Array.Empty<MutantResult>()), ListModule.OfSeq(Array.Empty<ScanSnapshot>()), ListModule.OfSeq(Array.Empty<ScanSnapshot>()));
            }
        }
        internal bool isSilsEndpoint(string endpoint)
        {
            Uri endpointUri = null;
            if (Uri.TryCreate(endpoint, UriKind.Absolute, out endpointUri))
            {
                // A URI is accepted only when all three checks pass: the scheme is sils, the host
                // is loopback, and no user info is present. Relative or unparsable strings fall
                // through to false.
                return endpointUri.Scheme.Equals("sils") && endpointUri.IsLoopback && string.IsNullOrEmpty(endpointUri.UserInfo);
            }
            return false;
        }
        // Maps a source-sensitive operation to its current freshness identity: the artifact
        // export carries the artifact-export identity, the source-dependent operations carry the
        // source identity, every other operation carries no identity.
        internal FSharpOption<string> epochForFreshSourceReceipt(string operation)
        {
            var self = this;
            // The artifact export is checked first, so it gets the artifact-export identity even
            // if it also appears in the dependent-operation set.
            if (operation.Equals("melronor.artifact.export"))
            {
                return FSharpOption<string>.Some(self.artifactExportEpoch);
            }
            if (self.sourceValidationDependentOperations.Contains(operation))
            {
                return FSharpOption<string>.Some(self.sourceValidationEpoch);
            }
            return null;
        }
        // A stored receipt of a source-dependent operation is stale once its identity differs
        // from the current one.
        internal bool isStaleSourceReceipt(string operation, FSharpOption<string> savedEpoch, string responseJson)
        {
            var self = this;
            // A blank stored response, or an operation outside the dependent set, is never treated
            // as stale.
            if (!(string.IsNullOrWhiteSpace(responseJson)) && self.sourceValidationDependentOperations.Contains(operation))
            {
                var currentEpoch = self.epochForFreshSourceReceipt(operation);
                // For dependent operations the current identity is always Some. A saved None, such
                // as a row without an identity, therefore always counts as stale.
                return !LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(savedEpoch, currentEpoch);
            }
            return false;
        }
        // The entry may carry no identity at all (older rows).
        internal FSharpOption<string> readSourceReceiptEpoch(JsonObject entry)
        {
            // A present but non-string or whitespace value is treated the same as an absent key
            // and yields None.
            if (entry.ContainsKey("sourceValidationEpoch"))
            {
                var node = entry["sourceValidationEpoch"];
                if (node is JsonValue v && v.TryGetValue<string>(out var epoch) && !(string.IsNullOrWhiteSpace(epoch)))
                {
                    return FSharpOption<string>.Some(epoch);
                }
            }
            return null;
        }
        // An absent or malformed value keeps the default.
        internal int idempotencyTtlSeconds()
        {
            // The variable is read on every call with no caching, so a change takes effect
            // immediately.
            var raw = Environment.GetEnvironmentVariable("MELRONOR_IDEMPOTENCY_TTL_SECONDS");
            if (string.IsNullOrWhiteSpace(raw))
            {
                return 604800;
            }
            var parsed = 0;
            // For example, " 3600 " gives 3600, while "0", "-5" or "abc" fall back to 604800,
            // which is seven days.
            return int.TryParse(raw.Trim(), out parsed) && parsed > 0 ? parsed : 604800;
        }
        internal int maxConcurrentJobsPerPrincipal()
        {
            var raw = Environment.GetEnvironmentVariable("MELRONOR_MAX_CONCURRENT_JOBS_PER_PRINCIPAL");
            if (string.IsNullOrWhiteSpace(raw))
            {
                return 8;
            }
            var parsed = 0;
            // As with the TTL, a non-positive or unparsable value falls back to the default of 8.
            return int.TryParse(raw.Trim(), out parsed) && parsed > 0 ? parsed : 8;
        }
        internal int syncResponseBudgetMs()
        {
            var raw = Environment.GetEnvironmentVariable("MELRONOR_SYNC_RESPONSE_BUDGET_MS");
            if (string.IsNullOrWhiteSpace(raw))
            {
                return 2000;
            }
            var parsed = 0;
            // An invalid value gives the 2000 ms default, the same as an unset one.
            return int.TryParse(raw.Trim(), out parsed) && parsed > 0 ? parsed : 2000;
        }
        internal FSharpOption<int> queryBudgetMs()
        {
            var raw = Environment.GetEnvironmentVariable("MELRONOR_QUERY_BUDGET_MS");
            if (string.IsNullOrWhiteSpace(raw))
            {
                return null;
            }
            var parsed = 0;
            // Unlike the other limits, this one has no default: an unset or invalid value yields
            // None.
            return int.TryParse(raw.Trim(), out parsed) && parsed > 0 ? FSharpOption<int>.Some(parsed) : null;
        }
        internal string digest12Hex(string shaOrHex)
        {
            // The sha256: prefix is stripped case-insensitively before trimming and lowercasing,
            // and a blank input becomes twelve zeros. The characters are not checked to be hex.
            var hex = string.IsNullOrWhiteSpace(shaOrHex) ? "000000000000" : (shaOrHex.StartsWith("sha256:", StringComparison.OrdinalIgnoreCase) ? shaOrHex.Substring(7).Trim().ToLowerInvariant() : shaOrHex.Trim().ToLowerInvariant());
            // The result always has exactly 12 characters: longer values are cut and shorter ones
            // are right-padded with '0'. For example, "sha256:ABC" becomes "abc000000000".
            return hex.Length >= 12 ? hex.Substring(0, 12) : hex.PadRight(12, '0');
        }
        internal string digestQualifiedBinaryName(string baseFileName, string shaOrHex)
        {
            var self = this;
            var prefix = self.digest12Hex(shaOrHex);
            // Only four fixed names, matched case-insensitively, get the digest inserted before
            // their extension. For example, "project.aasx" with "sha256:0123456789abcdef" becomes
            // "project.0123456789ab.aasx". Any other name is returned unchanged.
            if (baseFileName.Equals("project.aasx", StringComparison.OrdinalIgnoreCase))
            {
                return PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("project.%s.aasx")).Invoke(prefix);
            }
            if (baseFileName.Equals("product.dpp.aasx", StringComparison.OrdinalIgnoreCase))
            {
                return PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("product.dpp.%s.aasx")).Invoke(prefix);
            }
            if (baseFileName.Equals("project_melronor_aas_1_0.aasx", StringComparison.OrdinalIgnoreCase))
            {
                return PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("project_melronor_aas_1_0.%s.aasx")).Invoke(prefix);
            }
            if (baseFileName.Equals("project_melronor_aas_1_0.sdf", StringComparison.OrdinalIgnoreCase))
            {
                return PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("project_melronor_aas_1_0.%s.sdf")).Invoke(prefix);
            }
            return baseFileName;
        }
        internal bool isSmtGovernedArtifactName(string rawName)
        {
            if (string.IsNullOrWhiteSpace(rawName))
            {
                return false;
            }
            // Directory parts are dropped and the name is lowercased, so "out/Project.AASX"
            // matches as "project.aasx".
            var name = Path.GetFileName(rawName.Trim()).ToLowerInvariant();
            // The project.*.aasx rule also matches the digest-qualified names that
            // digestQualifiedBinaryName produces.
            return name.Equals("aas") || name.Equals("aasx") || name.Equals("project.aasx") || name.Equals("aas_environment_v3.json") || name.Equals("aas_submodels_sm01_07.json") || (name.StartsWith("project.", StringComparison.Ordinal) && name.EndsWith(".aasx", StringComparison.Ordinal));
        }
        internal FSharpList<Tuple<string, string, string, string>> computeSmtNamingViolations(SdfDocument sdf, FSharpOption<string> envV3JsonOpt)
        {
            var tuples = new List<Tuple<string, string, string, string>>();
            var addedIssueKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var addedPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // The issue tuples leaving this boundary carry the engine hint's fix text.
            foreach (var issue in ListModule.OfSeq(CoreEngine.validateSmtNamingProfile(sdf)))
            {
                // The key joins code, path and message, so an issue the profile reports twice is
                // kept once; the comparison ignores case.
                var issueKey = string.Concat(issue.Code, "|", issue.Path, "|", issue.Message);
                if (!(addedIssueKeys.Add(issueKey)))
                {
                    continue;
                }
                // Each violation path maps to one or more pointer paths, which are recorded
                // (deduped) without altering issue.Path.
                foreach (var freshPath in ListModule.OfSeq(BuildValidationDiagnostics(sdf, issue.Code, issue.Path, issue.Message)))
                {
                    // addedPaths is not returned, but it is shared with
                    // CollectSequenceNamingIssues below.
                    addedPaths.Add(freshPath);
                }
                // The tuple order is code, path, message, fix hint.
                tuples.Add(new Tuple<string, string, string, string>(issue.Code, issue.Path, issue.Message, issue.FixHint));
            }
            if (envV3JsonOpt != null)
            {
                var envV3Json = envV3JsonOpt.Value;
                if (!(string.IsNullOrWhiteSpace(envV3Json)))
                {
                    try
                    {
                        // Parse failures are swallowed, and a root that is not a JSON object is
                        // skipped. In both cases the profile issues already collected are still
                        // returned.
                        JsonNode node = JsonNode.Parse(envV3Json);
                        if (node is JsonObject envObj)
                        {
                            // The same list and both dedup sets are passed in, so
                            // environment-derived issues are checked against the profile issues
                            // already recorded.
                            CollectSequenceNamingIssues(sdf, tuples, addedIssueKeys, addedPaths, (JsonObject)envObj, null);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // The list keeps insertion order: profile issues first, then any environment issues.
            return SeqModule.ToList<Tuple<string, string, string, string>>(tuples);
        }
        internal string registerEphemeralArtifactUri(string fileName, string mimeType, byte[] bytes)
        {
            var self = this;
            // The token is "bs-" followed by the first 24 hex characters of a new GUID, so each
            // call yields a distinct URI even for the same file name.
            var token = "bs-" + System.Guid.NewGuid().ToString("N").Substring(0, 24);
            // Path.GetFileName strips directory parts from the caller's name, and a blank name
            // becomes artifact.bin.
            var resourceFileName = String.IsNullOrWhiteSpace(fileName) ? "artifact.bin" : Path.GetFileName(fileName);
            var uri = FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("melronor://artifacts/%s/%s")), token, resourceFileName);
            // The entry stores an expiry 900 seconds (15 minutes) from now, together with the MIME
            // type and the bytes, under the URI.
            self.ephemeralBuildShowResources.Set(uri, new Tuple<DateTimeOffset, string, byte[]>(DateTimeOffset.UtcNow.AddSeconds((double)900), mimeType, bytes));
            return uri;
        }
        // semantics: every cache write marks its key most-recently-used.
        internal void touchOrderKey(List<string> order, StringComparison comparer, string key)
        {
            // The loop walks backward so that RemoveAt does not skip the element after each
            // removal. Every earlier copy of the key is removed, then the key is appended, so the
            // last element is always the most recently used. An empty list simply gains the key.
            for (var i = order.Count - 1; i >= 0; i--)
            {
                if (String.Equals(order[i], key, comparer))
                {
                    order.RemoveAt(i);
                }
            }
            order.Add(key);
        }

        internal bool isMatchingActiveCasRevision(string expRev)
        {
            var self = this;
            // An exact ordinal match with the stored revision succeeds before any hashing is done.
            if (String.Equals(expRev, self.revision))
            {
                return true;
            }
            var expected = ((expRev == null ? "" : expRev.Trim()).ToLowerInvariant() ?? "");
            // Only sha256:-prefixed values go on to the hash comparisons; any other mismatch is
            // rejected.
            if (!(expected.StartsWith("sha256:", StringComparison.Ordinal)))
            {
                return false;
            }
            // The hash of the active source is compared against the whole expected string, prefix
            // included.
            var source = HostSerializers.computeSha256Hex(self.activeSource).ToLowerInvariant();
            if (String.Equals(expected, source))
            {
                return true;
            }
            // This last fallback rebuilds the enriched metadata and compares its canonical DS2
            // hash. It is the most expensive check and runs only when the cheaper ones fail.
            var sealed_ = CoreEngine.buildEnrichedSdfMetadata(self.activeSource, self.activeSdf, self.activeIr.ScanPeriodMs);
            return String.Equals(expected, sealed_.Seal.CanonicalDs2Sha256.ToLowerInvariant());
        }
    }
}
