/*
 * Builds JSON fragments for host results and turns evidence strings into report labels.
 * AddDeltaSection compares a base revision and source with the effective ones and writes a "delta"
 * object. BuildVerificationReport turns IR works, sealed metadata and evidence strings into a
 * verification attestation. The helpers resolve which source text applies to a request, turn a
 * line and column into a text offset, read required binding fields, and match strings in lists.
 * The rejection paths read the shared HostState. They mutate the background job entry and publish
 * the public error through a ref cell. RejectTimedOutJob only formats a message and then calls
 * RejectCancelledJob.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Melronor.Core;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        /// <summary>
        /// Adds a "delta" object to resultObj and replaces any existing one. basePairOpt carries
        /// the requested base revision (Item1) and an optional resolved pair. In that pair, Item1
        /// becomes the base revision and Item2 the base source that is compared with effSrc.
        /// </summary>
        internal static void AddDeltaSection( JsonObject resultObj,  string effSrc,  string effRev,  FSharpOption<Tuple<string, FSharpOption<Tuple<string, string, bool, bool>>>> basePairOpt,  ControlProjectIr effIr,  Unit unitVar)
        {
            string matchValue = null;
            FSharpOption<string> matchValue_1 = null;
            FSharpOption<string> matchValue_2 = null;
            FSharpOption<Tuple<string, FSharpOption<Tuple<string, string, bool, bool>>>> matchValue_3;
            FSharpOption<Tuple<string, string, bool, bool>> matchValue_3_1;
            string matchValue_4;
            string matchValue_5;
            string matchValue_6;
            // If there is no resolved pair, the base falls back to the effective revision and
            // source. The comparison then reports no change, and no requestedBaseRevision is
            // written, even when basePairOpt itself is Some.
            if (basePairOpt != null && basePairOpt.Value.Item2 != null)
            {
                matchValue_3 = basePairOpt;
                matchValue_3_1 = matchValue_3.Value.Item2;
                matchValue_4 = matchValue_3.Value.Item1;
                matchValue_5 = matchValue_3_1.Value.Item2;
                matchValue_6 = matchValue_3_1.Value.Item1;
                matchValue = matchValue_6;
                matchValue_1 = FSharpOption<string>.Some(matchValue_5);
                matchValue_2 = FSharpOption<string>.Some(matchValue_4);
            }
            else
            {
                matchValue = effRev;
                matchValue_1 = FSharpOption<string>.Some(effSrc);
                matchValue_2 = null;
            }
            JsonObject deltaObj = new JsonObject(null);
            if (matchValue_2 != null)
            {
                FSharpOption<string> bindArg11 = matchValue_2;
                // requestedBaseRevision is written only when it differs from the resolved base
                // revision. For example, requested "main" resolved to "r5" writes it, while
                // requested "r5" resolved to "r5" does not.
                if (!StringModule.Equals(!(bindArg11 == null) ? bindArg11.Value : null, matchValue))
                {
                    matchValue_4 = !(bindArg11 == null) ? bindArg11.Value : null;
                    JsonObject this_1 = deltaObj;
                    string key_1 = "requestedBaseRevision";
                    string value_1 = matchValue_4;
                    this_1[key_1] = JsonValue.Create<string>(value_1, null);
                }
            }
            JsonObject this_2 = deltaObj;
            string key_2 = "baseRevision";
            string value_2 = matchValue;
            this_2[key_2] = JsonValue.Create<string>(value_2, null);
            JsonObject this_3 = deltaObj;
            string key_3 = "targetRevision";
            string value_3 = effRev;
            this_3[key_3] = JsonValue.Create<string>(value_3, null);
            bool anyChanges;
            // If the revisions differ, this counts as a change without comparing the text. If they
            // match, only a source difference counts. For example, "r5" against "r5" with
            // identical text gives false, and "r4" against "r5" gives true.
            if (matchValue_1 != null)
            {
                FSharpOption<string> bindArg11_1 = matchValue_1;
                matchValue_4 = !(bindArg11_1 == null) ? bindArg11_1.Value : null;
                if (StringModule.Equals(matchValue, effRev))
                {
                    anyChanges = !StringModule.Equals(matchValue_4, effSrc);
                }
                else
                {
                    anyChanges = true;
                }
            }
            else
            {
                anyChanges = !StringModule.Equals(matchValue, effRev);
            }
            bool deltaChanged = anyChanges;
            JsonObject this_4 = deltaObj;
            string key_4 = "changed";
            bool value_4 = deltaChanged;
            this_4[key_4] = JsonValue.Create<bool>(value_4, null);
            JsonObject this_5 = deltaObj;
            string key_5 = "workCount";
            // workCount is the number of works in the effective IR and is written whether or not
            // anything changed.
            long value_5 = ListModule.Length<IrWork>(effIr.Works);
            this_5[key_5] = JsonValue.Create<long>(value_5, null);
            resultObj["delta"] = deltaObj;
        }

        /// <summary>
        /// Turns a zero-based line and column into an absolute offset by walking the text and
        /// counting '\n' until lineIdx newlines have been passed. Only '\n' ends a line, so the
        /// '\r' of a "\r\n" pair counts as a column. A column past the end of its line runs on into
        /// the following lines instead of stopping at the line end.
        /// </summary>
        internal static int ResolveCharOffset( string text,  int lineIdx,  int charIdx)
        {
            int currentLine = 0;
            int i = 0;
            while (true)
            {
                if (i < text.Length && currentLine < lineIdx)
                {
                    if (text[i] == '\n')
                    {
                        currentLine += 1;
                    }
                    i += 1;
                    continue;
                }
                break;
            }
            return Operators.Max(0, Operators.Min(text.Length, i + Operators.Max(0, charIdx)));
        }

        /// <summary>
        /// Order of precedence: an explicit "source" field, then a stored candidate proposal, then
        /// text edits applied to baseText, and otherwise baseText unchanged. If the candidate id is
        /// not found, the lookup falls through to the edit and base cases. Without a payload,
        /// baseText is always returned.
        /// </summary>
        internal static string ResolveSourceText(HostStateModule.HostState @this, FSharpOption<JsonObject> payloadOpt,  FSharpOption<string> candidateIdOpt,  bool hasExplicitSource,  bool hasTextEdits,  string baseText)
        {
            if (payloadOpt != null)
            {
                FSharpOption<JsonObject> matchValue = payloadOpt;
                if (hasExplicitSource)
                {
                    JsonObject payloadObj = matchValue.Value;
                    // When hasExplicitSource is true, "source" must be present and hold a JSON
                    // string. A missing key gives a null node, and a non-string value makes
                    // GetValue throw.
                    return payloadObj["source"].GetValue<string>();
                }
                else if (candidateIdOpt != null && @this.candidateProposals.ContainsKey(candidateIdOpt.Value))
                {
                    string cId = candidateIdOpt.Value;
                    return @this.candidateProposals[cId].Item1;
                }
                else if (hasTextEdits)
                {
                    JsonObject payloadObj = matchValue.Value;
                    return BaseTextWithReplacements(baseText, payloadObj, null);
                }
                else
                {
                    return baseText;
                }
            }
            else
            {
                return baseText;
            }
        }

        /// <summary>
        /// Both a missing key and an explicit JSON null raise ArgumentException with the key as the
        /// parameter name. A value that is empty or only whitespace raises a second, distinct
        /// ArgumentException. A non-string value makes GetValue throw before that check.
        /// </summary>
        internal static string GetRequiredBindingField( JsonObject binding,  string key)
        {
            if (!binding.ContainsKey(key) || LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<JsonNode>(binding[key], null))
            {
                throw new ArgumentException("Missing edge binding field.", key);
            }
            string value = binding[key].GetValue<string>();
            return !string.IsNullOrWhiteSpace(value) ? value : throw new ArgumentException("Edge binding fields must be nonempty.", key);
        }

        /// <summary>
        /// Scans the list from the head and returns true at the first element equal to l, and false
        /// for an empty list or no match.
        /// </summary>
        internal static bool ListContainsLabel<T>(string l, T e, FSharpList<string> xs1)
        {
            while (!xs1.IsEmpty)
            {
                FSharpList<string> tl = xs1.TailOrNull;
                string expr02 = xs1.HeadOrDefault;
                if (StringModule.Equals(l, expr02))
                {
                    return true;
                }
                xs1 = tl;
            }
            return false;
        }

        /// <summary>
        /// Same scan as ListContainsLabel, applied to tag lists: returns true at the first element
        /// equal to l, otherwise false.
        /// </summary>
        internal static bool ListContainsTag<T>(string l, T e, FSharpList<string> xs1)
        {
            while (!xs1.IsEmpty)
            {
                FSharpList<string> tl = xs1.TailOrNull;
                string expr02 = xs1.HeadOrDefault;
                if (StringModule.Equals(l, expr02))
                {
                    return true;
                }
                xs1 = tl;
            }
            return false;
        }

        /// <summary>
        /// Collapses detailed evidence statuses into five report statuses. The order of the checks
        /// matters: only the exact "VERIFIED_PASS" maps to PASS, so "VERIFIED_PASS_X" falls through
        /// to INCONCLUSIVE. Any unrecognised value, including "NOT_VERIFIED_AT_RVELTERIA", also
        /// ends as INCONCLUSIVE. The input must be non-null because the prefix checks call
        /// StartsWith on it.
        /// </summary>
        internal static string MapEvidenceStatus( string evidenceStatusStr)
        {
            if (StringModule.Equals(evidenceStatusStr, "VERIFIED_PASS"))
            {
                return "PASS";
            }
            if (evidenceStatusStr.StartsWith("VERIFIED_FAIL", StringComparison.Ordinal))
            {
                return "FAIL";
            }
            if (evidenceStatusStr.StartsWith("NOT_RUN", StringComparison.Ordinal) || StringModule.Equals(evidenceStatusStr, "PENDING") || StringModule.Equals(evidenceStatusStr, "CANCELLED"))
            {
                return "NOT_RUN";
            }
            return evidenceStatusStr.StartsWith("UNSUPPORTED", StringComparison.Ordinal) ? "UNSUPPORTED" : "INCONCLUSIVE";
        }

        /// <summary>
        /// Only the exact NOT_VERIFIED_AT_RVELTERIA status is passed through. Every other evidence
        /// status, including an empty one, is labelled VERIFIABLE.
        /// </summary>
        internal static string ResolveRvelteriaLabel( string evidenceStatusStr)
        {
            if (StringModule.Equals(evidenceStatusStr, "NOT_VERIFIED_AT_RVELTERIA"))
            {
                return "NOT_VERIFIED_AT_RVELTERIA";
            }
            return "VERIFIABLE";
        }

        /// <summary>
        /// Assembles a verification attestation. The fixed fields are kind, contract version, proof
        /// kind and applicability. The rest come from the mapped evidence status, digests
        /// normalised through ensureSha256Digest, IR works and the scan period, and the
        /// verification and execution ids. It always ends with an empty diagnostics array.
        /// </summary>
        internal static JsonObject BuildVerificationReport(HostStateModule.HostState @this, ControlProjectIr ir, EnrichedSdfMetadata meta,  string executionId,  string runSpecHash,  string verifIdStr,  string evidenceStatusStr,  string rvelteriaStatusStr)
        {
            string status = MapEvidenceStatus(evidenceStatusStr);
            string rvelteriaStatus;
            // An explicit NOT_VERIFIED_AT_RVELTERIA or NOT_APPLICABLE from the caller wins. Every
            // other value is derived from the evidence status instead.
            rvelteriaStatus = (StringModule.Equals(rvelteriaStatusStr, "NOT_VERIFIED_AT_RVELTERIA") || StringModule.Equals(rvelteriaStatusStr, "NOT_APPLICABLE")) ? rvelteriaStatusStr : ResolveRvelteriaLabel(evidenceStatusStr);
            JsonObject attObj = new JsonObject(null);
            JsonObject this_1 = attObj;
            string key_1 = "kind";
            string value_1 = "verification";
            this_1[key_1] = JsonValue.Create<string>(value_1, null);
            JsonObject this_2 = attObj;
            string key_2 = "contract_version";
            string value_2 = "MELRONOR-MCP/1.0";
            this_2[key_2] = JsonValue.Create<string>(value_2, null);
            JsonObject this_3 = attObj;
            string key_3 = "verification_id";
            string value_3 = verifIdStr;
            this_3[key_3] = JsonValue.Create<string>(value_3, null);
            JsonObject this_4 = attObj;
            string key_4 = "proof_kind";
            string value_4 = "semantic_equivalence";
            this_4[key_4] = JsonValue.Create<string>(value_4, null);
            JsonObject this_5 = attObj;
            string key_5 = "status";
            string value_5 = status;
            this_5[key_5] = JsonValue.Create<string>(value_5, null);
            JsonObject this_6 = attObj;
            string key_6 = "applicability";
            string value_6 = "applicable";
            this_6[key_6] = JsonValue.Create<string>(value_6, null);
            JsonObject this_7 = attObj;
            string key_7 = "reason";
            string expr_37;
            JsonValue value_7;
            // reason is JSON null on PASS. Otherwise it carries the raw evidence status, for
            // example "VERIFIED_FAIL_MISMATCH", or a fixed sentence when that status is blank.
            if (StringModule.Equals(status, "PASS"))
            {
                value_7 = null;
            }
            else
            {
                string expr_35;
                if (string.IsNullOrWhiteSpace(evidenceStatusStr))
                {
                    expr_35 = "Verification did not complete with PASS.";
                }
                else
                {
                    expr_35 = evidenceStatusStr;
                }
                expr_37 = expr_35;
                string value_8 = expr_37;
                value_7 = JsonValue.Create<string>(value_8, null);
            }
            this_7[key_7] = value_7;
            JsonObject this_8 = attObj;
            string key_8 = "model_revision";
            // model_revision is derived from the seal's source hash and artifact_digest from its
            // canonical DS2 hash. All digest fields go through ensureSha256Digest, so they share
            // one format.
            string value_9 = @this.ensureSha256Digest(meta.Seal.SourceSha256);
            this_8[key_8] = JsonValue.Create<string>(value_9, null);
            JsonObject this_9 = attObj;
            string key_9 = "semantic_hash";
            string value_10 = @this.ensureSha256Digest(meta.SemanticHash);
            this_9[key_9] = JsonValue.Create<string>(value_10, null);
            JsonObject this_10 = attObj;
            string key_10 = "artifact_digest";
            string value_11 = @this.ensureSha256Digest(meta.Seal.CanonicalDs2Sha256);
            this_10[key_10] = JsonValue.Create<string>(value_11, null);
            JsonObject this_11 = attObj;
            string key_11 = "run_spec_hash";
            string value_12 = @this.ensureSha256Digest(runSpecHash);
            this_11[key_11] = JsonValue.Create<string>(value_12, null);
            // Two execution ids are recorded, the run itself and its verify-st step. For example,
            // "ex-7" gives ["ex-7", "ex-7:verify-st"].
            JsonArray executionIdsArr = new JsonArray();
            JsonArray this_12 = executionIdsArr;
            string value_13 = executionId;
            this_12.Add(JsonValue.Create<string>(value_13, null));
            JsonArray this_13 = executionIdsArr;
            string value_14 = executionId + ":verify-st";
            this_13.Add(JsonValue.Create<string>(value_14, null));
            attObj["execution_ids"] = executionIdsArr;
            // Adds one case id per work, in IR order. When the IR has no works, the project uid is
            // used instead, so case_ids is never empty.
            JsonArray caseIdsArr = new JsonArray();
            FSharpList<IrWork> works = ir.Works;
            while (!works.IsEmpty)
            {
                FSharpList<IrWork> tl = works.TailOrNull;
                IrWork w = works.HeadOrDefault;
                JsonArray this_14 = caseIdsArr;
                string value_15 = w.QualifiedId;
                this_14.Add(JsonValue.Create<string>(value_15, null));
                works = tl;
            }
            if (ListModule.IsEmpty<IrWork>(ir.Works))
            {
                JsonArray this_15 = caseIdsArr;
                string value_16 = ir.ProjectUid;
                this_15.Add(JsonValue.Create<string>(value_16, null));
            }
            attObj["case_ids"] = caseIdsArr;
            JsonObject this_16 = attObj;
            string key_12 = "engine_version";
            // engine_version and compiler_version are both filled from the seal's Generator
            // string.
            string value_17 = meta.Seal.Generator;
            this_16[key_12] = JsonValue.Create<string>(value_17, null);
            JsonObject this_17 = attObj;
            string key_13 = "compiler_version";
            string value_18 = meta.Seal.Generator;
            this_17[key_13] = JsonValue.Create<string>(value_18, null);
            JsonObject this_18 = attObj;
            string key_14 = "backend_version";
            string value_19 = "SCAN-1/MELRONOR-RT-1.0";
            this_18[key_14] = JsonValue.Create<string>(value_19, null);
            JsonObject this_19 = attObj;
            string key_15 = "target_profile";
            string value_20 = "SCAN-1/ST-EQUIV";
            this_19[key_15] = JsonValue.Create<string>(value_20, null);
            JsonObject this_20 = attObj;
            string key_16 = "rvelteria_status";
            string value_21 = rvelteriaStatus;
            this_20[key_16] = JsonValue.Create<string>(value_21, null);
            // The scan period is floored at 1 ms and then converted to nanoseconds. For example,
            // 10 ms gives 10,000,000 ns, and a period of 0 gives 1,000,000 ns.
            long c = ir.ScanPeriodMs;
            long verifyStepNs = ((c > 1) ? c : 1) * 1000000L;
            // Collects an int from each work for which DurationOrNoneSelector returns Some,
            // keeping list order.
            FSharpList<int> chooseTuple = ListModule.Choose<IrWork, int>(HostStateModule.DurationOrNoneSelector.Instance, ir.Works);
            long requiredDeadlineMs;
            // The deadline is the smallest collected value, or the scan period when none were
            // collected, floored at 1 ms either way. For example, values [50, 20, 0] give a
            // minimum of 0, which becomes 1 ms and then 1,000,000 ns.
            if (ListModule.IsEmpty<int>(chooseTuple))
            {
                long c2 = ir.ScanPeriodMs;
                requiredDeadlineMs = (c2 > 1) ? c2 : 1;
            }
            else
            {
                FSharpList<int> midTuple = chooseTuple;
                FSharpList<int> mTail0Tuple = midTuple.TailOrNull;
                int minTupled = midTuple.HeadOrDefault;
                FSharpList<int> tmpXs0Tuple = mTail0Tuple;
                while (!tmpXs0Tuple.IsEmpty)
                {
                    FSharpList<int> tail = tmpXs0Tuple.TailOrNull;
                    int x00 = tmpXs0Tuple.HeadOrDefault;
                    if (x00 < minTupled)
                    {
                        minTupled = x00;
                    }
                    tmpXs0Tuple = tail;
                }
                long c3 = minTupled;
                requiredDeadlineMs = (c3 > 1) ? c3 : 1;
            }
            attObj["verify_step_ns"] = verifyStepNs;
            attObj["required_deadline_ns"] = requiredDeadlineMs * 1000000L;
            JsonArray evidenceRefsArr = new JsonArray();
            JsonArray this_21 = evidenceRefsArr;
            // Evidence references point at the verification job and at the run spec. The run-spec
            // URN uses the same normalised digest as run_spec_hash.
            string value_22 = $"urn:melronor:verify:job:{verifIdStr}";
            this_21.Add(JsonValue.Create<string>(value_22, null));
            JsonArray this_22 = evidenceRefsArr;
            string value_24 = $"urn:melronor:verify:run-spec:{@this.ensureSha256Digest(runSpecHash)}";
            this_22.Add(JsonValue.Create<string>(value_24, null));
            attObj["evidence_refs"] = evidenceRefsArr;
            JsonObject this_23 = attObj;
            string key_17 = "diagnostics";
            this_23[key_17] = new JsonArray();
            return attObj;
        }

        /// <summary>
        /// Marks a background job as cancelled and returns the rejection triple ("REJECTED", code,
        /// message) as Choice2Of2. The job entry gets a CANCELLED result summary, state and
        /// evidence status, has auto-adoption turned off, and its updatedAt is stamped in UTC
        /// round-trip format. The public error is also handed back to the caller through
        /// publicErrorDetail.
        /// </summary>
        internal static FSharpChoice<T, Tuple<string, string, string>> RejectCancelledJob<T>(HostStateModule.HostState @this, HostSerializers.BgJobEntry jobEntry, FSharpRef<FSharpOption<JsonObject>> publicErrorDetail,  string code,  string message,  bool retryable)
        {
            JsonObject publicError = @this.publicExecutionError(code, message, retryable);
            JsonObject resultObj = new JsonObject(null);
            JsonObject this_1 = resultObj;
            string key_1 = "jobId";
            string value_1 = jobEntry.jobId;
            this_1[key_1] = JsonValue.Create<string>(value_1, null);
            JsonObject this_2 = resultObj;
            string key_2 = "jobState";
            string value_2 = "CANCELLED";
            this_2[key_2] = JsonValue.Create<string>(value_2, null);
            JsonObject this_3 = resultObj;
            string key_3 = "scansVerified";
            long value_3 = jobEntry.scansVerified;
            this_3[key_3] = JsonValue.Create<long>(value_3, null);
            JsonObject this_4 = resultObj;
            string key_4 = "evidenceStatus";
            string value_4 = "CANCELLED";
            this_4[key_4] = JsonValue.Create<string>(value_4, null);
            // A deep clone is stored because a JsonNode can have only one parent. The original
            // publicError is still placed in publicErrorDetail, and attaching that same node here
            // would stop it from being added to another JSON tree later.
            resultObj["error"] = publicError.DeepClone();
            jobEntry.resultSummary = FSharpOption<JsonObject>.Some(resultObj);
            jobEntry.state = "CANCELLED";
            jobEntry.autoAdoptEligible = false;
            HostSerializers.BgJobEntry bgJobEntry = jobEntry;
            bgJobEntry.updatedAt = DateTime.UtcNow.ToString("o");
            publicErrorDetail.contents = FSharpOption<JsonObject>.Some(publicError);
            return FSharpChoice<T, Tuple<string, string, string>>.NewChoice2Of2(new Tuple<string, string, string>("REJECTED", code, message));
        }

        /// <summary>
        /// Rejects a job that hit the public verification wall clock. The message reports the limit
        /// with no decimals, followed by scansVerified and the requested scan count. For example,
        /// 30.0, 3 and 10 read "its 30-second wall clock after 3 of 10 scans".
        /// </summary>
        internal static FSharpChoice<T, Tuple<string, string, string>> RejectTimedOutJob<T>(HostStateModule.HostState @this, int scans, HostSerializers.BgJobEntry jobEntry, FSharpRef<FSharpOption<JsonObject>> publicErrorDetail, Unit unitVar0)
        {
            string code = "HOST-E408_EXECUTION_TIMEOUT";
            FSharpFunc<double, FSharpFunc<int, FSharpFunc<int, string>>> messageFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<double, FSharpFunc<int, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<double, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<double, int, int>>("The public verification reached its %.0f-second wall clock after %d of %d scans and was stopped. This is not a source defect: keep the source unchanged and send fewer scans (one api at a time) or verify with the owner token."));
            string message = messageFormat.Invoke(@this.publicVerifyWallClockSeconds).Invoke(jobEntry.scansVerified).Invoke(scans);
            // The work is delegated to RejectCancelledJob with retryable set to false. The job
            // therefore ends in state CANCELLED with evidence status CANCELLED, and only the error
            // code and message show that a timeout caused it.
            return HostStateModule.RejectCancelledJob<T>(@this, jobEntry, publicErrorDetail, code, message, false);
        }
    }
}
