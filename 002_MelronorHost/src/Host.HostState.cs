/*
 * Checks verification evidence, computes round-summary hashes and JSON, resolves work and API
 * references, and reads optional JSON fields with fallback defaults for a control project. The
 * JSON readers return "" or 0 in place of missing or unreadable values, so a malformed record
 * becomes a neutral default rather than an exception. ResolveObservationCount picks one
 * observation count per API round from several sources in a fixed order, and roundSummaryNode
 * turns a RoundEvidenceSummary into a JSON object. The remaining helpers work from the SDF
 * document and the IR: they list API names that cannot be resolved, size a scan budget from work
 * watchdog times, and check whether a work's guards start out false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        internal static bool validateAiProbeSemanticProof(string source, JsonObject compiled, JsonObject verified)
        {
            // Any exception in the checks below, such as a missing key or a value of the wrong
            // JSON type, lands in the catch and yields false. The proof therefore fails closed on
            // malformed input.
            bool zpass;
            try
            {
                JsonObject semantic = verified["semanticVerification"].AsObject();
                // Every condition must hold: the schema and all status strings must match exactly,
                // and the scan counts must agree. The rtZeroAllocGate check passes when the gate
                // is absent or null, and otherwise needs its shadowEquivalencePass to be true. The
                // three digest fields are checked through DigestFieldCheck.
                if (string.Equals(semantic["schema"].GetValue<string>(), "melronor-semantic-verification/1")
                    && string.Equals(semantic["status"].GetValue<string>(), "PASS")
                    && string.Equals(semantic["evidenceStatus"].GetValue<string>(), "VERIFIED_PASS")
                    && string.Equals(semantic["referenceEvidenceStatus"].GetValue<string>(), "VERIFIED_PASS")
                    && string.Equals(semantic["rtShadowStatus"].GetValue<string>(), "PASS")
                    && semantic["measurementIndependent"].GetValue<bool>()
                    && semantic["scansVerified"].GetValue<int>() == verified["scansVerified"].GetValue<int>()
                    && (!verified.ContainsKey("rtZeroAllocGate")
                        || verified["rtZeroAllocGate"] == null
                        || verified["rtZeroAllocGate"]["shadowEquivalencePass"].GetValue<bool>())
                    && ListModule.ForAll<string>(
                        new DigestFieldCheck(verified, semantic),
                        ListModule.OfArray(new[] { "sourceSha256", "canonicalDs2Sha256", "sealDigest" })))
                {
                    // The clone keeps the caller's verified object unchanged. Only the copy gets
                    // evidenceStatus set to VERIFIED_PASS before the full verification proof runs
                    // on it.
                    JsonObject forged = verified.DeepClone().AsObject();
                    forged["evidenceStatus"] = JsonValue.Create("VERIFIED_PASS");
                    zpass = validateAiProbeVerificationProof(source, compiled, forged);
                }
                else
                {
                    zpass = false;
                }
            }
            catch (Exception)
            {
                zpass = false;
            }
            return zpass;
        }

        internal static int ComputeRoundEvidenceHash(IEqualityComparer comp, RoundEvidenceSummary @this, Unit unitVar)
        {
            // Folds one hash into the accumulator by adding a fixed constant, the hash, and
            // shifted copies of the accumulator. For acc = 0 and hash = 1 the result is
            // -1640531527 + 1 = -1640531526.
            static int Mix(int acc, int hash) => -1640531527 + (hash + ((acc << 6) + (acc >> 2)));

            // The fields are mixed in a fixed order. Changing the order or adding a field changes
            // every hash value, so any equality that relies on this hash must be kept in step.
            int acc = 0;
            acc = Mix(acc, @this.evidenceValue ? 1 : 0);
            acc = Mix(acc, @this.conflictingProductApisValue.GetHashCode(comp));
            acc = Mix(acc, @this.unresolvableApisValue.GetHashCode(comp));
            acc = Mix(acc, @this.noApiValue ? 1 : 0);
            acc = Mix(acc, @this.overlappedRoundsValue.GetHashCode(comp));
            acc = Mix(acc, @this.selfRestartedRoundsValue);
            acc = Mix(acc, @this.commandRoundsInFlightValue);
            acc = Mix(acc, @this.productRoundsCompletedValue);
            acc = Mix(acc, @this.anyWorkCompletedValue ? 1 : 0);
            acc = Mix(acc, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, int>>(comp, @this.normalCompletionsValue));
            acc = Mix(acc, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, int>>(comp, @this.executionStartsValue));
            acc = Mix(acc, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<Tuple<string, string>>>(comp, @this.productBoundApiKeysValue));
            acc = Mix(acc, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, @this.productBoundApisValue));
            acc = Mix(acc, @this.rowsValue.GetHashCode(comp));
            acc = Mix(acc, @this.unreachedWorksValue.GetHashCode(comp));
            acc = Mix(acc, @this.defaultApiShortfallsValue.GetHashCode(comp));
            acc = Mix(acc, @this.defaultRoundsValue);
            acc = Mix(acc, @this.commandRoundsCompletedValue);
            acc = Mix(acc, @this.roundsCompletedValue);
            return acc;
        }

        internal static FSharpOption<string> ResolveSingleWorkId(SdfDocument sdf, ControlProjectIr ir, FSharpSet<string> activeSet, string ownerName, string reference)
        {
            FSharpResult<Tuple<SystemDecl, FSharpOption<FlowDecl>, WorkDecl, FSharpOption<string>, FSharpOption<string>, FSharpList<string>>, Tuple<string, string, bool>> resolved =
                CoreEngine.resolveCallReference(sdf, ownerName, null, true, reference);
            // Tag 0 is the Ok case of the F# result. An Error result falls through to None.
            if (resolved.Tag == 0)
            {
                Tuple<SystemDecl, FSharpOption<FlowDecl>, WorkDecl, FSharpOption<string>, FSharpOption<string>, FSharpList<string>> rvelteria = resolved.ResultValue;
                SystemDecl t = rvelteria.Item1;
                FSharpList<string> qpath = rvelteria.Item6;
                // The resolved system must be the owner itself and must be active. Every segment
                // of the qualified path must also pass SystemNameCheck.
                if (string.Equals(t.Name, ownerName)
                    && activeSet.Contains(t.Name)
                    && ListModule.ForAll<string>(SystemNameCheck.Instance, qpath))
                {
                    WorkDecl wd = rvelteria.Item3;
                    FSharpOption<FlowDecl> fl = rvelteria.Item2;
                    FSharpList<IrWork> matches = ListModule.Filter<IrWork>(new WorkMatchPredicate(wd, t, fl), ir.Works);
                    // This test is true only when the list holds exactly one element. If no IR
                    // work matches, or more than one does, the reference counts as ambiguous and
                    // None is returned.
                    if (matches.TailOrNull != null && matches.TailOrNull.TailOrNull == null)
                    {
                        IrWork only = matches.HeadOrDefault;
                        return FSharpOption<string>.Some(only.Id);
                    }
                    return null;
                }
            }
            return null;
        }

        internal static FSharpList<string> unresolvableActiveApis(SdfDocument sdf, ControlProjectIr ir)
        {
            FSharpList<string> activeList = ir.ActiveSystems;
            FSharpSet<string> activeSet = new FSharpSet<string>(activeList);
            // activeList is reused here: from this point it holds the API names collected from
            // every IR work, not the active systems.
            activeList = ListModule.Collect<IrWork, string>(WorkApiNames.Instance, ir.Works);
            FSharpSet<string> productIds = new FSharpSet<string>(activeList);
            FSharpFunc<string, FSharpFunc<string, FSharpOption<string>>> resolvePath = new ApiTargetResolver(sdf, ir, activeSet);
            // The unresolved API names from each declared system are joined into one list, in the
            // same order as sdf.Project.Systems.
            return ListModule.Collect<SystemDecl, string>(new SystemUnresolvedApis(sdf, ir, activeSet, productIds, resolvePath), sdf.Project.Systems);
        }

        internal static IEnumerable<Tuple<Tuple<string, string, string>, int>> ParseApiObservations(JsonNode item, Unit unitVar)
        {
            static string ReadString(JsonNode node, string key)
            {
                // A missing key, a null value, or a value that is not a string all become "",
                // which the caller treats as absent.
                if (node[key] == null)
                {
                    return "";
                }
                try
                {
                    return node[key].GetValue<string>();
                }
                catch (Exception)
                {
                    return "";
                }
            }

            string api = ReadString(item, "api");
            string cmdWork = ReadString(item, "commandWorkId");
            string observeWork = ReadString(item, "observeWorkId");
            // observeNormalCompletions defaults to 0 when the key is missing or the value cannot
            // be read as an int.
            int observeNormal;
            if (item["observeNormalCompletions"] != null)
            {
                try
                {
                    observeNormal = item["observeNormalCompletions"].GetValue<int>();
                }
                catch (Exception)
                {
                    observeNormal = 0;
                }
            }
            else
            {
                observeNormal = 0;
            }

            // A record yields one ((api, commandWorkId, observeWorkId), count) entry only when all
            // three strings are non-empty. Otherwise it contributes nothing.
            if (!string.Equals(api, "") && !string.Equals(cmdWork, "") && !string.Equals(observeWork, ""))
            {
                return SeqModule.Singleton(new Tuple<Tuple<string, string, string>, int>(new Tuple<string, string, string>(api, cmdWork, observeWork), observeNormal));
            }
            return SeqModule.Empty<Tuple<Tuple<string, string, string>, int>>();
        }

        internal static int ReadOptionalIntProperty(FSharpOption<JsonObject> admissionObj, string key)
        {
            // Returns 0 when the option is None, the key is missing, the value is JSON null, or
            // the value cannot be read as an int. A missing value and a real zero therefore look
            // the same to the caller.
            if (admissionObj != null)
            {
                JsonObject admission = admissionObj.Value;
                if (admission.ContainsKey(key) && admission[key] != null)
                {
                    int n;
                    try
                    {
                        n = admission[key].GetValue<int>();
                    }
                    catch (Exception)
                    {
                        n = 0;
                    }
                    return n;
                }
            }
            return 0;
        }

        internal static string ReadOptionalStringProperty(JsonNode r, string key)
        {
            // The type pattern fails for a null, an object or an array, so each of these returns
            // "". A JsonValue that does not hold a string also returns "".
            if (r[key] is JsonValue v)
            {
                string s;
                try
                {
                    s = v.GetValue<string>();
                }
                catch (Exception)
                {
                    s = "";
                }
                return s;
            }
            return "";
        }

        internal static int ResolveObservationCount(FSharpList<IrApiRound> productRounds, FSharpOption<FSharpMap<Tuple<string, string>, int>> attributedObsOpt, FSharpOption<FSharpMap<Tuple<string, string, FSharpOption<string>>, int>> attributedObsBySpecOpt, FSharpMap<string, int> executionStarts, FSharpMap<Tuple<string, string, string>, int> vrApiRoundObsMap, IrApiRound r, int cmdStarts, int rawObs, FSharpOption<string> declaredProdOpt, Unit unitVar)
        {
            // The sources are tried in strict order. When a per-producer map is present together
            // with a declared producer, a missing key returns 0 and does not fall back to the
            // later sources. The same holds for the attributed map.
            if (attributedObsBySpecOpt != null && declaredProdOpt != null)
            {
                FSharpOption<int> bySpec = MapModule.TryFind(
                    new Tuple<string, string, FSharpOption<string>>(r.CommandWorkId, r.ObserveWorkId, FSharpOption<string>.Some(declaredProdOpt.Value)),
                    attributedObsBySpecOpt.Value);
                return bySpec != null ? bySpec.Value : 0;
            }
            if (attributedObsOpt != null)
            {
                FSharpOption<int> attributed = MapModule.TryFind(new Tuple<string, string>(r.CommandWorkId, r.ObserveWorkId), attributedObsOpt.Value);
                return attributed != null ? attributed.Value : 0;
            }
            // Without attribution maps, an exact (api, commandWorkId, observeWorkId) observation
            // is used if one exists.
            FSharpOption<int> unprovenanced = MapModule.TryFind(new Tuple<string, string, string>(r.ApiName, r.CommandWorkId, r.ObserveWorkId), vrApiRoundObsMap);
            if (unprovenanced != null)
            {
                return unprovenanced.Value;
            }
            int multiProducer = ListModule.Filter<IrApiRound>(new SameObserveWorkId(r), productRounds).Length;
            // When more than one product round shares this observe work, the raw observations
            // cannot be split between them, so none are credited.
            if (multiProducer > 1)
            {
                return 0;
            }
            // The raw count is capped by the command's starts once any execution starts were
            // recorded. For example, cmdStarts 3 and rawObs 5 give 3, while an empty
            // executionStarts map gives 5.
            return executionStarts.IsEmpty ? rawObs : Math.Min(cmdStarts, rawObs);
        }

        internal static JsonObject roundSummaryNode(RoundEvidenceSummary summary, bool evidence)
        {
            JsonObject n = new JsonObject();
            // roundsCompleted, defaultRounds, unreachedWorks, apiRounds, productRoundsCompleted,
            // commandRoundsInFlight, selfRestartedRounds and roundEvidence are always written.
            n["roundsCompleted"] = JsonValue.Create(summary.roundsCompletedValue);
            n["defaultRounds"] = JsonValue.Create(summary.defaultRoundsValue);
            n["unreachedWorks"] = new JsonArray(ListModule.ToArray(ListModule.Map<string, JsonNode>(CreateJsonString.CreateJsonStringInstance, summary.unreachedWorksValue)));
            n["apiRounds"] = new JsonArray(ListModule.ToArray(ListModule.Map<Tuple<IrApiRound, int, int, bool, bool>, JsonNode>(new ApiRoundJson(summary), summary.rowsValue)));
            n["productRoundsCompleted"] = JsonValue.Create(summary.productRoundsCompletedValue);
            n["commandRoundsInFlight"] = JsonValue.Create(summary.commandRoundsInFlightValue);
            n["selfRestartedRounds"] = JsonValue.Create(summary.selfRestartedRoundsValue);
            // Each of the following keys is written only when its list is non-empty or its flag is
            // true. Readers must therefore treat a missing key as empty or false.
            if (summary.overlappedRoundsValue.TailOrNull != null)
            {
                n["overlappedRounds"] = new JsonArray(ListModule.ToArray(ListModule.Map<Tuple<string, string, int, int>, JsonNode>(OverlappedRoundJson.SerializeWorkCompletionsInstance, summary.overlappedRoundsValue)));
            }
            if (summary.noApiValue)
            {
                n["noApi"] = JsonValue.Create(true);
            }
            if (summary.unresolvableApisValue.TailOrNull != null)
            {
                n["unresolvableApis"] = new JsonArray(ListModule.ToArray(ListModule.Map<string, JsonNode>(UnresolvableApiJson.WrapStringAsJsonInstance, summary.unresolvableApisValue)));
            }
            if (summary.conflictingProductApisValue.TailOrNull != null)
            {
                n["conflictingProductCommandApis"] = new JsonArray(ListModule.ToArray(ListModule.Map<Tuple<string, string, string, string, FSharpList<string>>, JsonNode>(ConflictWorkJsonBuilder.Instance, summary.conflictingProductApisValue)));
            }
            n["roundEvidence"] = JsonValue.Create(evidence);
            return n;
        }

        internal static int defaultVerificationScanBudget(ControlProjectIr ir, FSharpOption<IrApiRound> repeatRound)
        {
            // The cycle length is at least 1 ms, so the division below cannot divide by zero.
            int cycleMs = Math.Max(1, ir.ScanPeriodMs);
            int per = 0;
            foreach (IrWork work in ir.Works)
            {
                // The checked sum throws OverflowException if the total watchdog time exceeds the
                // int range, instead of wrapping around.
                per = checked(per + CodegenEngine.getWorkWatchdogMs(work));
            }
            // The budget is the number of scan cycles that cover all watchdog time, plus 50,
            // clamped to between 20 and 100000. For example, 2000 ms of watchdogs with a 10 ms
            // scan gives 2000/10 + 50 = 250.
            int limit = Math.Max(20, Math.Min(100000, per / cycleMs + 50));
            // With a repeat round the budget is tripled and then clamped to between 3000 and
            // 100000. The 250 from the example becomes max(3000, 750) = 3000.
            return repeatRound != null ? Math.Max(3000, Math.Min(100000, limit * 3)) : limit;
        }

        internal static bool IsWorkInitiallyGuarded(ControlProjectIr ir, IrWork w)
        {
            // A guard counts only when its first element is Some false. A None guard or a None
            // first element does not count.
            static bool IsInitiallyFalse(FSharpOption<Tuple<FSharpOption<bool>, FSharpOption<bool>, FSharpList<Tuple<string, string, string>>>> guard) =>
                guard != null && guard.Value.Item1 != null && !guard.Value.Item1.Value;

            FSharpOption<Tuple<FSharpOption<bool>, FSharpOption<bool>, FSharpList<Tuple<string, string, string>>>> whenGuard;
            // If describing a guard throws, that guard is treated as not described, so it can
            // never mark the work as initially guarded.
            try
            {
                whenGuard = ClosedInitialGuard.describeWorkGuard(ir, w, w.WhenExpr);
            }
            catch (Exception)
            {
                whenGuard = null;
            }
            bool whenZ = IsInitiallyFalse(whenGuard);

            FSharpOption<Tuple<FSharpOption<bool>, FSharpOption<bool>, FSharpList<Tuple<string, string, string>>>> whileGuard;
            try
            {
                whileGuard = ClosedInitialGuard.describeWorkGuard(ir, w, w.WhileExpr);
            }
            catch (Exception)
            {
                whileGuard = null;
            }
            bool whileZ = IsInitiallyFalse(whileGuard);

            // The work is initially guarded when either its when guard or its while guard starts
            // out false.
            return whenZ || whileZ;
        }
    }
}
