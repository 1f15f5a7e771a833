// HostStateModule helpers that the module's pieces call and no file held (002-state).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using FixtureFile = System.Tuple<string, string, string, Microsoft.FSharp.Collections.FSharpList<string>>;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        /// <summary>
        /// A probe's verification record proves the compiled source: it reports VERIFIED_PASS for
        /// the same source hash as the compile record and the source itself, and the same seal
        /// digest when both records carry one.
        /// </summary>
        internal static bool validateAiProbeVerificationProof(string source, JsonObject compiled, JsonObject verified)
        {
            try
            {
                string sourceSha = HostSerializers.computeSha256Hex(source);
                if (!string.Equals(verified["evidenceStatus"]?.GetValue<string>(), "VERIFIED_PASS", StringComparison.Ordinal))
                    return false;
                if (!string.Equals(verified["sourceSha256"]?.GetValue<string>(), sourceSha, StringComparison.Ordinal)
                    || !string.Equals(compiled["sourceSha256"]?.GetValue<string>(), sourceSha, StringComparison.Ordinal))
                    return false;
                string compiledSeal = compiled["sealDigest"]?.GetValue<string>();
                string verifiedSeal = verified["sealDigest"]?.GetValue<string>();
                return compiledSeal == null || verifiedSeal == null || string.Equals(compiledSeal, verifiedSeal, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>One fixGuidance entry: the guidance code and its message.</summary>
        internal static JsonObject CreateErrorObject(string code, string message)
        {
            var o = new JsonObject();
            o["code"] = JsonValue.Create(code);
            o["message"] = JsonValue.Create(message);
            return o;
        }

        /// <summary>
        /// The status of the named API's command receipt in the admission's "receipts" array, or
        /// "" when the API has none.
        /// </summary>
        internal static string ReadReceiptStatus(JsonObject receipts, string api)
        {
            if (receipts != null && receipts["receipts"] is JsonArray arr)
            {
                FSharpOption<string> status = SeqModule.TryPick<JsonNode, string>(new ApiStatusLookup(api), arr);
                if (status != null)
                    return status.Value;
            }
            return "";
        }

        /// <summary>
        /// The twin binding shipped beside an example: "&lt;example&gt;.twin.binding.&lt;lang&gt;.json"
        /// before "&lt;example&gt;.twin.binding.json", searched under examples/. None when there is
        /// none or it is no JSON object.
        /// </summary>
        internal static FSharpOption<JsonObject> LoadExampleBinding(HostState @this, string lang, string exId)
        {
            if (string.IsNullOrWhiteSpace(exId))
                return null;
            string stem = Path.GetFileName(exId.Trim());
            if (stem.EndsWith(".ds2", StringComparison.OrdinalIgnoreCase))
                stem = stem.Substring(0, stem.Length - 4);
            string examplesDir = @this.resolveRepoAssetPath("examples");
            if (!Directory.Exists(examplesDir))
                return null;
            foreach (string fileName in new[] { stem + ".twin.binding." + lang + ".json", stem + ".twin.binding.json" })
            {
                string path = Directory.EnumerateFiles(examplesDir, fileName, SearchOption.AllDirectories).FirstOrDefault();
                if (path == null)
                    continue;
                try
                {
                    if (JsonNode.Parse(File.ReadAllText(path, Encoding.UTF8)) is JsonObject binding)
                        return FSharpOption<JsonObject>.Some(binding);
                }
                catch (Exception)
                {
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// The fixture of an example in the first directory that holds it: the language-suffixed
        /// file "&lt;name&gt;.&lt;lang&gt;.ds2", or for Korean the plain "&lt;name&gt;.ds2". The languages
        /// listed are those any directory has a file for.
        /// </summary>
        internal static FSharpOption<FixtureFile> TryLoadFixture(string lang, FSharpList<string> fixtureDirCandidates, string name)
        {
            var available = new List<string>();
            foreach (string l in new[] { "ko", "en" })
            {
                if (ListModule.Exists<string>(new LocaleFileExistsCheck(l, name + "." + l + ".ds2", name + ".ds2"), fixtureDirCandidates))
                    available.Add(l);
            }
            var candidates = new List<Tuple<string, string>> { Tuple.Create(name + "." + lang + ".ds2", lang) };
            if (string.Equals(lang, "ko"))
                candidates.Add(Tuple.Create(name + ".ds2", "ko"));
            return ListModule.TryPick<string, FixtureFile>(new CandidateFileSearch(ListModule.OfSeq(available), ListModule.OfSeq(candidates)), fixtureDirCandidates);
        }

        /// <summary>
        /// A (system, api) round's scan budget and whether it is declared to repeat; repeating rounds
        /// get the repeat budget.
        /// </summary>
        internal static Tuple<int, bool> isg(ControlProjectIr ir, IrApiRound r)
        {
            int scans = defaultVerificationScanBudget(ir, r.RepeatDeclared ? FSharpOption<IrApiRound>.Some(r) : null);
            return new Tuple<int, bool>(scans, r.RepeatDeclared);
        }

        /// <summary>The id of a round group: its distinct command work ids joined with '+'.</summary>
        internal static string isj(FSharpList<Tuple<IrApiRound, int, bool>> grp)
        {
            return string.Join("+", grp.Select(t => t.Item1.CommandWorkId).Distinct());
        }

        internal static string TargetNodeText(JsonNode node)
        {
            if (node is JsonValue v && v.TryGetValue<string>(out string s))
                return s.Trim().ToLowerInvariant();
            if (node is JsonObject o)
            {
                foreach (string key in new[] { "target", "format", "name" })
                {
                    if (o[key] is JsonValue kv && kv.TryGetValue<string>(out string t))
                        return t.Trim().ToLowerInvariant();
                }
            }
            return "";
        }

        /// <summary>An engineering export target (a family, its "-zip" form or "engineering-zip").</summary>
        internal static bool isEngineeringTargetNode(JsonNode node)
        {
            string t = TargetNodeText(node);
            return t.Length > 0 && global::Melronor.Export.Registry.StudioArtifactExport.isEngineeringFormat(t);
        }

        internal static bool isGrafcetTargetNode(JsonNode node) =>
            TargetNodeText(node).StartsWith("grafcet", StringComparison.Ordinal);

        internal static bool isBuildShowTargetNode(JsonNode node) =>
            TargetNodeText(node).StartsWith("scene3d-build", StringComparison.Ordinal);

        /// <summary>A drawing file target: an SVG, DXF or PDF sheet.</summary>
        internal static bool isStudioDrawingTargetNode(JsonNode node)
        {
            string t = TargetNodeText(node);
            return t.EndsWith("-svg", StringComparison.Ordinal) || t.EndsWith("-dxf", StringComparison.Ordinal) || t.EndsWith("-pdf", StringComparison.Ordinal);
        }

        /// <summary>A work of an active system that no reset edge targets.</summary>
        internal static bool IsActiveWork(FSharpSet<string> resetTargetWorkIds, FSharpSet<string> activeSysSet, IrWork w) =>
            activeSysSet.Contains(w.SystemName) && !resetTargetWorkIds.Contains(w.Id);

        /// <summary>A work nothing starts: no call binding and no start condition.</summary>
        internal static bool IsUnmatchedWork(IrWork w) =>
            w.CallBindings.IsEmpty && w.WhenExpr == null;

        /// <summary>Bound explicitly, through its system, or through the twin binding read now.</summary>
        internal static bool IsBoundWork(FSharpSet<string> explicitBoundWorkIds, FSharpSet<string> boundSystems, FSharpRef<FSharpSet<string>> twinBoundWorkIds, IrWork w) =>
            explicitBoundWorkIds.Contains(w.Id) || boundSystems.Contains(w.SystemName) || twinBoundWorkIds.contents.Contains(w.Id);

        /// <summary>The numbers of a pose's "position" and "quaternion" arrays; None when any is no number.</summary>
        internal static FSharpOption<Tuple<FSharpList<double>, FSharpList<double>>> iww(JsonObject obj, Unit unitVar)
        {
            static List<double> Numbers(JsonArray arr)
            {
                var xs = new List<double>();
                foreach (JsonNode n in arr)
                {
                    if (n is JsonValue v && v.TryGetValue<double>(out double d))
                        xs.Add(d);
                    else
                        return null;
                }
                return xs;
            }
            var position = Numbers(obj["position"].AsArray());
            var quaternion = Numbers(obj["quaternion"].AsArray());
            if (position == null || quaternion == null)
                return null;
            return FSharpOption<Tuple<FSharpList<double>, FSharpList<double>>>.Some(new Tuple<FSharpList<double>, FSharpList<double>>(ListModule.OfSeq(position), ListModule.OfSeq(quaternion)));
        }

        /// <summary>The LS XG5000 emitter's refusal for a project that declares no MCU hardware.</summary>
        internal static bool IsMcuHardwareAbsent(InvalidOperationException ex) =>
            ex.Message.IndexOf("MCU", StringComparison.OrdinalIgnoreCase) >= 0
            && (ex.Message.IndexOf("hardware", StringComparison.OrdinalIgnoreCase) >= 0 || ex.Message.IndexOf("HW", StringComparison.Ordinal) >= 0);

        /// <summary>
        /// The base text with the payload's textEdits applied: each edit is {start, deleteCount,
        /// text} (character offset) or LSP-style {range: {start: {line, character}, end: {line,
        /// character}}, text}, all offsets taken on the base text. Edits are applied from the last
        /// to the first, so earlier offsets stay valid.
        /// </summary>
        internal static string BaseTextWithReplacements(string baseText, JsonObject payloadObj, Unit unitVar)
        {
            static int Num(JsonNode n) => n is JsonValue v && v.TryGetValue<int>(out int i) ? i : 0;
            var edits = new List<Tuple<int, int, string>>();
            if (payloadObj["textEdits"] is JsonArray arr)
            {
                foreach (JsonObject e in arr.OfType<JsonObject>())
                {
                    string text = e["text"] is JsonValue t && t.TryGetValue<string>(out string tv) ? tv : "";
                    int from, to;
                    if (e["range"] is JsonObject range)
                    {
                        from = ResolveCharOffset(baseText, Num(range["start"]?["line"]), Num(range["start"]?["character"]));
                        to = ResolveCharOffset(baseText, Num(range["end"]?["line"]), Num(range["end"]?["character"]));
                    }
                    else
                    {
                        from = Math.Max(0, Math.Min(baseText.Length, Num(e["start"])));
                        to = Math.Max(from, Math.Min(baseText.Length, from + Math.Max(0, Num(e["deleteCount"]))));
                    }
                    edits.Add(Tuple.Create(Math.Min(from, to), Math.Max(from, to), text));
                }
            }
            var sb = new StringBuilder(baseText);
            foreach (var edit in edits.OrderByDescending(x => x.Item1))
            {
                sb.Remove(edit.Item1, edit.Item2 - edit.Item1);
                sb.Insert(edit.Item1, edit.Item3);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Adds the AAS environment's sequence-control naming violations (the SMT rules over its
        /// submodels) that the engine's own pass did not report.
        /// </summary>
        internal static void CollectSequenceNamingIssues(SdfDocument sdf, List<Tuple<string, string, string, string>> tuples, HashSet<string> addedIssueKeys, HashSet<string> addedPaths, JsonObject envObj, Unit unitVar)
        {
            FSharpResult<Unit, FSharpList<Tuple<string, string>>> checkedEnv = global::Melronor.Aas.AasxPackageEngine.validateSequenceControlDataNaming(envObj);
            if (checkedEnv.IsOk)
                return;
            foreach (Tuple<string, string> err in checkedEnv.ErrorValue)
            {
                string code = err.Item1;
                string msg = err.Item2;
                Match m = Regex.Match(msg, "^\\[([^\\]]+)\\]");
                string path = m.Success ? m.Groups[1].Value.Trim() : "";
                bool fresh = false;
                foreach (string p in MapDiagnosticMessage(sdf, code, msg))
                {
                    if (addedPaths.Add(p))
                        fresh = true;
                }
                if (!fresh || !addedIssueKeys.Add(string.Concat(code, "|", path, "|", msg)))
                    continue;
                string hint = code switch
                {
                    "SMT-E001" => "Use an unquoted identifier starting with a letter (ASCII/Hangul) or '_'.",
                    "SMT-E002" => "Rename the identifier to avoid reserved keywords.",
                    "SMT-E003" => "Rename one of the colliding elements so all siblings in the same scope are unique.",
                    _ => "",
                };
                tuples.Add(new Tuple<string, string, string, string>(code, path, msg, hint));
            }
        }

        internal static object[] RoundEvidenceFields(RoundEvidenceSummary s) => new object[]
        {
            s.roundsCompletedValue, s.commandRoundsCompletedValue, s.defaultRoundsValue, s.defaultApiShortfallsValue,
            s.unreachedWorksValue, s.rowsValue, s.productBoundApisValue, s.productBoundApiKeysValue, s.executionStartsValue,
            s.normalCompletionsValue, s.anyWorkCompletedValue, s.productRoundsCompletedValue, s.commandRoundsInFlightValue,
            s.selfRestartedRoundsValue, s.overlappedRoundsValue, s.noApiValue, s.unresolvableApisValue,
            s.conflictingProductApisValue, s.evidenceValue,
        };

        internal static int CompareRoundEvidenceFrom(IComparer comp, RoundEvidenceSummary a, RoundEvidenceSummary b, int from)
        {
            object[] xs = RoundEvidenceFields(a), ys = RoundEvidenceFields(b);
            for (int i = from; i < xs.Length; i++)
            {
                int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<object>(comp, xs[i], ys[i]);
                if (c != 0)
                    return c;
            }
            return 0;
        }

        /// <summary>Field order comparison of the fields after the three counters.</summary>
        internal static int CompareRoundEvidenceTail(RoundEvidenceSummary a, RoundEvidenceSummary b, Unit unitVar) =>
            CompareRoundEvidenceFrom(LanguagePrimitives.GenericComparer, a, b, 3);

        /// <summary>Field order comparison of the fields after the first two counters.</summary>
        internal static int CompareRoundEvidenceTailWith(IComparer comp, RoundEvidenceSummary a, RoundEvidenceSummary b, Unit unitVar) =>
            CompareRoundEvidenceFrom(comp, a, b, 2);

        internal static bool EqualsRoundEvidenceTailWith(RoundEvidenceSummary a, RoundEvidenceSummary b, IEqualityComparer comp, Unit unitVar)
        {
            object[] xs = RoundEvidenceFields(a), ys = RoundEvidenceFields(b);
            for (int i = 3; i < xs.Length; i++)
            {
                if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<object>(comp, xs[i], ys[i]))
                    return false;
            }
            return true;
        }

        internal static bool EqualsRoundEvidenceTail(RoundEvidenceSummary a, RoundEvidenceSummary b, Unit unitVar)
        {
            object[] xs = RoundEvidenceFields(a), ys = RoundEvidenceFields(b);
            for (int i = 0; i < xs.Length; i++)
            {
                if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<object>(xs[i], ys[i]))
                    return false;
            }
            return true;
        }

        /// <summary>Keeps a (round, scans) pair whose scans fit the budget.</summary>
        internal sealed class RoundBudgetPredicate : FSharpFunc<Tuple<IrApiRound, int>, bool>
        {
            public int budgetScans;

            internal RoundBudgetPredicate(int budgetScans)
            {
                this.budgetScans = budgetScans;
            }

            public override bool Invoke(Tuple<IrApiRound, int> pair) => pair.Item2 <= budgetScans;
        }

        /// <summary>Pairs a round with its scan budget (isg).</summary>
        internal sealed class RoundWithScanCount : FSharpFunc<IrApiRound, Tuple<IrApiRound, int>>
        {
            public ControlProjectIr ir;

            internal RoundWithScanCount(ControlProjectIr ir)
            {
                this.ir = ir;
            }

            public override Tuple<IrApiRound, int> Invoke(IrApiRound r) => new Tuple<IrApiRound, int>(r, isg(ir, r).Item1);
        }

        /// <summary>Keeps rounds whose API is externally commanded.</summary>
        internal sealed class CommandedApiFilter : FSharpFunc<IrApiRound, bool>
        {
            public FSharpSet<string> commandedApis;

            internal CommandedApiFilter(FSharpSet<string> commandedApis)
            {
                this.commandedApis = commandedApis;
            }

            public override bool Invoke(IrApiRound r) => commandedApis.Contains(r.ApiName);
        }

        /// <summary>The (system, api) key of a round.</summary>
        internal sealed class RoundKeyProjector : FSharpFunc<IrApiRound, Tuple<string, string>>
        {
            internal static readonly RoundKeyProjector Instance = new RoundKeyProjector();

            public override Tuple<string, string> Invoke(IrApiRound r) => new Tuple<string, string>(r.SystemName, r.ApiName);
        }

        /// <summary>A planned command entry (an api name or an object with "api") for the API.</summary>
        internal sealed class ApiCommandMatcher : FSharpFunc<JsonNode, bool>
        {
            public string api;

            internal ApiCommandMatcher(string api)
            {
                this.api = api;
            }

            public override bool Invoke(JsonNode n)
            {
                if (n is JsonValue v && v.TryGetValue<string>(out string s))
                    return string.Equals(s, api);
                return n is JsonObject o && o["api"] is JsonValue a && a.TryGetValue<string>(out string t) && string.Equals(t, api);
            }
        }

        /// <summary>A ready item (kind, target) for the requested target.</summary>
        internal sealed class ReadyItemMatcher : FSharpFunc<Tuple<string, string>, bool>
        {
            public string reqT;

            internal ReadyItemMatcher(string reqT)
            {
                this.reqT = reqT;
            }

            public override bool Invoke(Tuple<string, string> item) => string.Equals(item.Item2, reqT);
        }

        internal sealed partial class ProbeAdaptivePlanContext
        {
            public int CompareTo(object obj, IComparer comp)
            {
                var other = (ProbeAdaptivePlanContext)obj;
                int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, PlannedWorkIds, other.PlannedWorkIds);
                return c != 0 ? c : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, StimulusMap, other.StimulusMap);
            }

            public int CompareTo(ProbeAdaptivePlanContext obj) =>
                obj == null ? 1 : CompareTo(obj, LanguagePrimitives.GenericComparer);

            public int CompareTo(object obj) => CompareTo((ProbeAdaptivePlanContext)obj);

            public int GetHashCode(IEqualityComparer comp) =>
                -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, StimulusMap)
                    + ((LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, PlannedWorkIds) << 6)
                        + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, PlannedWorkIds) >> 2)));

            public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            public bool Equals(object obj, IEqualityComparer comp) =>
                obj is ProbeAdaptivePlanContext other
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, PlannedWorkIds, other.PlannedWorkIds)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, StimulusMap, other.StimulusMap);

            public bool Equals(ProbeAdaptivePlanContext obj) =>
                obj != null
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(PlannedWorkIds, obj.PlannedWorkIds)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(StimulusMap, obj.StimulusMap);

            public override bool Equals(object obj) => obj is ProbeAdaptivePlanContext other && Equals(other);
        }
    }
}
