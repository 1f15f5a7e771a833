/*
 * Builds JSON payloads for a host that steers a tool-driven workflow, and supplies structural
 * hashing and equality for the background-job record BgJobEntry. buildNextActionsNode turns a
 * workflow stage plus the current source hash, seal digest and revision into an ordered array of
 * suggested tool calls. ComputeStructuralHash and the three equality helpers fold or compare every
 * BgJobEntry field and return at the first mismatch. ToJsonValueOrNull and mintedToJsonArray are
 * small converters that map strings and Minted4IdBundle lists into System.Text.Json nodes. The
 * members share no state; every node is created fresh per call.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Host
{
    public static partial class HostSerializers
    {
        /// <summary>
        /// Maps stage to a fixed set of next-action descriptors: "validate", "compile",
        /// "verify_failed" and "verify" each get their own branch, and any other value falls
        /// through to the final branch. source is embedded verbatim only in the validate and
        /// compile branches. srcSha, sealDigest and rev fill the hash, digest and revision
        /// arguments. The result is a new array on every call.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1, 1, 1, 1 })]
        public static JsonArray buildNextActionsNode(string stage, string source, string srcSha, string sealDigest, string rev)
        {
            // A null JsonNodeOptions leaves every node created below with the default options, so
            // all values share one configuration.
            System.Nullable<JsonNodeOptions> options = default;
            JsonArray acts = new JsonArray(options);
            // string.Equals(string, string) is an exact, case-sensitive ordinal match. A null or
            // misspelled stage matches none of the four names and reaches the final else branch.
            if (string.Equals(stage, "validate"))
            {
                // Argument pairs are consed in reading order, so the list is source then view.
                // This first entry carries the full source text that later entries point back to.
                BuildToolDescriptor(acts, "melronor.compile", "정적 검증을 통과한 이 원문(source)을 Sealed SDF 및 ControlProject IR로 컴파일합니다.", FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("source", JsonValue.Create(source, options)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("view", JsonValue.Create("summary", options)), FSharpList<Tuple<string, JsonNode>>.Empty)));
                // The placeholder string in the source argument stands in for the full text held
                // by the earlier compile entry. The returned JsonObject is kept so a field can be
                // added to it below.
                JsonObject verifyRun = BuildToolDescriptor(acts, "melronor.verify.run", "같은 원문(sourceSha256 참조, source에는 nextActions[0].arguments.source와 같은 원문을 넣음)에 대해 SCAN-1 참조 실행기 + 무-AST VerifyST 동치 검증 및 8-변이 하네스를 실행합니다. scans를 생략하면 반복 선언 원문은 3회차 적응 지평으로 검증됩니다.", FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("source", JsonValue.Create("<same as nextActions[0].arguments.source>", options)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("verbosity", JsonValue.Create("summary", options)), FSharpList<Tuple<string, JsonNode>>.Empty)));
                // Attaching srcSha beside the placeholder lets the consumer check that the source
                // it resubmits hashes to the value this call was given.
                verifyRun["sourceSha256"] = JsonValue.Create(srcSha, options);
            }
            else if (string.Equals(stage, "compile"))
            {
                // In the compile stage the verify entry is added first and carries the real
                // source. The export entry after it uses the placeholder that points back to this
                // source.
                BuildToolDescriptor(acts, "melronor.verify.run", "방금 컴파일한 이 원문(source)의 SCAN-1 + VerifyST 동치성 및 Melronor.Rt 0-Allocation 게이트를 검증합니다. scans를 생략하면 반복 선언 원문은 3회차 적응 지평으로 검증됩니다.", FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("source", JsonValue.Create(source, options)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("verbosity", JsonValue.Create("summary", options)), FSharpList<Tuple<string, JsonNode>>.Empty)));
                // AddArtifactExportTool receives srcSha, acts, a description and the placeholder
                // text to put in place of the source.
                AddArtifactExportTool(srcSha, acts, "같은 원문(sourceSha256 참조, source에는 nextActions[0].arguments.source와 같은 원문을 넣음)의 경량 매니페스트 및 브라우저 미리보기 URL(previewUrl)을 생성합니다.", "<same as nextActions[0].arguments.source>");
                // The idempotency key is "patch-" plus the first eight characters of srcSha once
                // every "sha256:" is removed. For example, "sha256:3fa9c0d1e2..." gives
                // "patch-3fa9c0d1". The same source therefore always yields the same key. A null
                // srcSha throws, and fewer than eight remaining characters makes Substring throw
                // ArgumentOutOfRangeException.
                BuildToolDescriptor(acts, "melronor.project.patch", "검증된 DSLText 소스를 워크스페이스 활성 리비전으로 원자적(CAS) 반영합니다.", FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("expected_revision", JsonValue.Create(rev, options)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("idempotency_key", JsonValue.Create("patch-" + srcSha.Replace("sha256:", "").Substring(0, 8), options)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("sealDigest", JsonValue.Create(sealDigest, options)), FSharpList<Tuple<string, JsonNode>>.Empty))));
            }
            else if (string.Equals(stage, "verify_failed"))
            {
                // On failure the probe entry carries only a placeholder source and includeGuide
                // false. sourceSha256 is set on the returned object so the real text can be
                // matched to the hash.
                JsonObject probe = BuildToolDescriptor(acts, "melronor.ai.probe", "검증이 실패하거나 미결입니다. 실패/교착 원인을 진단하고 수정 가이드를 확인합니다.", FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("source", JsonValue.Create("<the same complete source verified in this response>", options)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("includeGuide", JsonValue.Create(false, options)), FSharpList<Tuple<string, JsonNode>>.Empty)));
                probe["sourceSha256"] = JsonValue.Create(srcSha, options);
                // The second failure entry takes a single fixed document_id argument and no source
                // or hash.
                BuildToolDescriptor(acts, "docs_read", "정본 언어 및 검증 가이드를 확인합니다.", FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("document_id", JsonValue.Create("AI-ST-KIT", options)), FSharpList<Tuple<string, JsonNode>>.Empty));
            }
            else if (string.Equals(stage, "verify"))
            {
                // The verify stage puts no literal source into the array. The export entry uses a
                // placeholder that refers to the source already verified in the same response.
                AddArtifactExportTool(srcSha, acts, "검증한 같은 원문(sourceSha256 참조, source에는 방금 검증한 원문을 그대로 넣음)의 5-Zone ST, HMI, 타이밍 다이어그램 SVG 및 미리보기 URL을 내보냅니다.", "<the same complete source verified in this response>");
                // The patch entry's idempotency key is built the same way as in the compile
                // branch, with the same failure cases for a null or short srcSha.
                BuildToolDescriptor(acts, "melronor.project.patch", "검증 통과한 DSLText 소스를 워크스페이스에 반영한 뒤 melronor.project.commit으로 영속 저장합니다.", FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("expected_revision", JsonValue.Create(rev, options)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("idempotency_key", JsonValue.Create("patch-" + srcSha.Replace("sha256:", "").Substring(0, 8), options)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("sealDigest", JsonValue.Create(sealDigest, options)), FSharpList<Tuple<string, JsonNode>>.Empty))));
            }
            else
            {
                // The fallback covers unknown and null stages. It names one fixed artifact and
                // identifies the source only by srcSha, never by its text.
                BuildToolDescriptor(acts, "melronor.artifact.get", "매니페스트의 특정 산출물 원문(예: program_5zone.st, timing_iso7200.svg)을 개별 조회합니다.", FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("name", JsonValue.Create("program_5zone.st", options)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("sourceSha256", JsonValue.Create(srcSha, options)), FSharpList<Tuple<string, JsonNode>>.Empty)));
                BuildToolDescriptor(acts, "melronor.project.patch", "현재 모델을 워크스페이스에 패치하고 melronor.project.commit으로 영속화합니다.", FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("expected_revision", JsonValue.Create(rev, options)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("idempotency_key", JsonValue.Create("patch-" + srcSha.Replace("sha256:", "").Substring(0, 8), options)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("sealDigest", JsonValue.Create(sealDigest, options)), FSharpList<Tuple<string, JsonNode>>.Empty))));
            }
            // The entries are in the order their branch added them, which the placeholder texts
            // referring to nextActions[0] depend on.
            return acts;
        }
        /// <summary>
        /// Folds all eighteen BgJobEntry fields into one int. Strings use their own GetHashCode,
        /// with null contributing 0. Booleans contribute 1 or 0 and int fields are added directly.
        /// The remaining object fields are hashed through comp.
        /// </summary>
        internal static int ComputeStructuralHash(System.Collections.IEqualityComparer comp, HostSerializers.BgJobEntry @this, Microsoft.FSharp.Core.Unit unitVar)
        {
            var entry = @this;
            // The accumulator starts at 0. Each step adds the fixed constant to the field hash
            // plus (acc << 6) plus (acc >> 2), so earlier fields keep influencing later steps.
            int acc = 0;
            // Worked step: with a null principalId the hash term is 0 and acc is 0, so acc becomes
            // -1640531527. The next step shifts that value before adding ownerCreated. In the
            // default unchecked context the additions wrap on overflow.
            acc = -1640531527 + ((entry.principalId == null ? 0 : entry.principalId.GetHashCode()) + ((acc << 6) + (acc >> 2)));
            acc = -1640531527 + ((entry.ownerCreated ? 1 : 0) + ((acc << 6) + (acc >> 2)));
            // GenericHashWithComparerIntrinsic hashes the payload through the supplied comparer,
            // so a custom comp changes this term and the three object terms after it.
            acc = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, entry.requestPayload) + ((acc << 6) + (acc >> 2)));
            acc = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, entry.workerTask) + ((acc << 6) + (acc >> 2)));
            acc = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, entry.cts) + ((acc << 6) + (acc >> 2)));
            acc = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, entry.resultSummary) + ((acc << 6) + (acc >> 2)));
            acc = -1640531527 + ((entry.updatedAt == null ? 0 : entry.updatedAt.GetHashCode()) + ((acc << 6) + (acc >> 2)));
            acc = -1640531527 + ((entry.createdAt == null ? 0 : entry.createdAt.GetHashCode()) + ((acc << 6) + (acc >> 2)));
            acc = -1640531527 + ((entry.autoAdoptEligible ? 1 : 0) + ((acc << 6) + (acc >> 2)));
            // scansVerified and progressPct are added as raw ints, so two entries that differ only
            // in progress hash differently.
            acc = -1640531527 + (entry.scansVerified + ((acc << 6) + (acc >> 2)));
            acc = -1640531527 + (entry.progressPct + ((acc << 6) + (acc >> 2)));
            acc = -1640531527 + ((entry.cancelRequested ? 1 : 0) + ((acc << 6) + (acc >> 2)));
            acc = -1640531527 + ((entry.state == null ? 0 : entry.state.GetHashCode()) + ((acc << 6) + (acc >> 2)));
            acc = -1640531527 + ((entry.sourceSha256 == null ? 0 : entry.sourceSha256.GetHashCode()) + ((acc << 6) + (acc >> 2)));
            acc = -1640531527 + ((entry.workspaceBound ? 1 : 0) + ((acc << 6) + (acc >> 2)));
            acc = -1640531527 + ((entry.targetRevision == null ? 0 : entry.targetRevision.GetHashCode()) + ((acc << 6) + (acc >> 2)));
            acc = -1640531527 + ((entry.operation == null ? 0 : entry.operation.GetHashCode()) + ((acc << 6) + (acc >> 2)));
            acc = -1640531527 + ((entry.jobId == null ? 0 : entry.jobId.GetHashCode()) + ((acc << 6) + (acc >> 2)));
            // Two entries that are equal under StructurallyEqualsWithComparer have all eighteen
            // fields equal, so they produce the same value here.
            return acc;
        }
        /// <summary>
        /// Second half of the comparer-based equality. It checks the nine fields that
        /// StructurallyEqualsWithComparer leaves for last and returns false at the first mismatch.
        /// </summary>
        internal static bool StructurallyEqualsRemainingFields(HostSerializers.BgJobEntry @this, HostSerializers.BgJobEntry obj, System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar)
        {
            var left = @this;
            var right = obj;
            bool objTemp = left.autoAdoptEligible == right.autoAdoptEligible;
            if (objTemp)
            {
                // string.Equals treats two nulls as equal and a null against a non-null as
                // unequal, with no exception.
                bool objTemp_1 = string.Equals(left.createdAt, right.createdAt);
                if (objTemp_1)
                {
                    bool objTemp_2 = string.Equals(left.updatedAt, right.updatedAt);
                    if (objTemp_2)
                    {
                        // resultSummary, cts, workerTask and requestPayload are compared through
                        // comp, matching how ComputeStructuralHash hashes them.
                        bool objTemp_3 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, left.resultSummary, right.resultSummary);
                        if (objTemp_3)
                        {
                            bool objTemp_4 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, left.cts, right.cts);
                            if (objTemp_4)
                            {
                                bool objTemp_5 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, left.workerTask, right.workerTask);
                                if (objTemp_5)
                                {
                                    bool objTemp_6 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, left.requestPayload, right.requestPayload);
                                    if (objTemp_6)
                                    {
                                        bool objTemp_7 = left.ownerCreated == right.ownerCreated;
                                        if (objTemp_7)
                                        {
                                            // principalId is the last field checked, so it is
                                            // reached only when every other field already matches.
                                            bool objTemp_8 = string.Equals(left.principalId, right.principalId);
                                            if (objTemp_8)
                                            {
                                                return true;
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Comparer-based equality. It checks jobId, operation, targetRevision, workspaceBound,
        /// sourceSha256, state, cancelRequested, progressPct and scansVerified in that order, then
        /// hands the rest to StructurallyEqualsRemainingFields. Cheap string, bool and int tests
        /// run before any comp call.
        /// </summary>
        internal static bool StructurallyEqualsWithComparer(HostSerializers.BgJobEntry @this, HostSerializers.BgJobEntry obj, System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar)
        {
            var left = @this;
            var right = obj;
            bool objTemp = string.Equals(left.jobId, right.jobId);
            if (objTemp)
            {
                bool objTemp_1 = string.Equals(left.operation, right.operation);
                if (objTemp_1)
                {
                    bool objTemp_2 = string.Equals(left.targetRevision, right.targetRevision);
                    if (objTemp_2)
                    {
                        bool objTemp_3 = left.workspaceBound == right.workspaceBound;
                        if (objTemp_3)
                        {
                            bool objTemp_4 = string.Equals(left.sourceSha256, right.sourceSha256);
                            if (objTemp_4)
                            {
                                bool objTemp_5 = string.Equals(left.state, right.state);
                                if (objTemp_5)
                                {
                                    bool objTemp_6 = left.cancelRequested == right.cancelRequested;
                                    if (objTemp_6)
                                    {
                                        bool objTemp_7 = left.progressPct == right.progressPct;
                                        if (objTemp_7)
                                        {
                                            bool objTemp_8 = left.scansVerified == right.scansVerified;
                                            if (objTemp_8)
                                            {
                                                // The null passed in is the Unit value, and only
                                                // this call reaches the comp-based checks of the
                                                // other fields.
                                                bool objTemp_9 = StructurallyEqualsRemainingFields(left, right, comp, null);
                                                if (objTemp_9)
                                                {
                                                    return true;
                                                }
                                                else
                                                {
                                                    return false;
                                                }
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Comparer-free equality. It checks scansVerified and then the same nine fields as
        /// StructurallyEqualsRemainingFields, in the same order, but uses the ER intrinsic instead
        /// of a supplied comparer.
        /// </summary>
        internal static bool StructurallyEqualsDefault(HostSerializers.BgJobEntry @this, HostSerializers.BgJobEntry obj, Microsoft.FSharp.Core.Unit unitVar)
        {
            var left = @this;
            var right = obj;
            bool objTemp = left.scansVerified == right.scansVerified;
            if (objTemp)
            {
                bool objTemp_1 = left.autoAdoptEligible == right.autoAdoptEligible;
                if (objTemp_1)
                {
                    bool objTemp_2 = string.Equals(left.createdAt, right.createdAt);
                    if (objTemp_2)
                    {
                        bool objTemp_3 = string.Equals(left.updatedAt, right.updatedAt);
                        if (objTemp_3)
                        {
                            // GenericEqualityERIntrinsic applies F# equivalence-relation equality
                            // without a comparer argument, so its result does not depend on any
                            // comp.
                            bool objTemp_4 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(left.resultSummary, right.resultSummary);
                            if (objTemp_4)
                            {
                                bool objTemp_5 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(left.cts, right.cts);
                                if (objTemp_5)
                                {
                                    bool objTemp_6 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(left.workerTask, right.workerTask);
                                    if (objTemp_6)
                                    {
                                        bool objTemp_7 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(left.requestPayload, right.requestPayload);
                                        if (objTemp_7)
                                        {
                                            bool objTemp_8 = left.ownerCreated == right.ownerCreated;
                                            if (objTemp_8)
                                            {
                                                bool objTemp_9 = string.Equals(left.principalId, right.principalId);
                                                if (objTemp_9)
                                                {
                                                    return true;
                                                }
                                                else
                                                {
                                                    return false;
                                                }
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Null and "" both give a C# null node. Assigning that node to a JsonObject property
        /// yields a JSON null rather than an empty string.
        /// </summary>
        internal static JsonNode ToJsonValueOrNull(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return null;
            }
            else
            {
                var options = default(System.Nullable<JsonNodeOptions>);
                return JsonValue.Create(s, options);
            }
        }
        /// <summary>
        /// Walks the F# list from head to tail and emits one JsonObject per bundle. The array keeps
        /// list order, and an empty list gives an empty array.
        /// </summary>
        public static JsonArray mintedToJsonArray(FSharpList<Minted4IdBundle> reg)
        {
            System.Nullable<JsonNodeOptions> options = default;
            JsonArray arr = new JsonArray(options);
            FSharpList<Minted4IdBundle> current = reg;
            // On an F# list the empty node's TailOrNull is null. The loop therefore runs once per
            // element and stops when current reaches the empty node.
            FSharpList<Minted4IdBundle> tail = current.TailOrNull;
            // Trace for a one-item list: current is Cons(a, Empty) and tail is Empty, which is not
            // null, so a is emitted. current then becomes Empty, tail becomes null, and the loop
            // exits.
            while (tail != null)
            {
                Minted4IdBundle m_1 = current.HeadOrDefault;
                JsonObject o_1 = new JsonObject(options);
                // Each object is built with fixed key names copied from the bundle's properties,
                // so consumers see one flat record per minted bundle.
                o_1["qualifiedName"] = JsonValue.Create(m_1.QualifiedName, options);
                o_1["assetId"] = JsonValue.Create(m_1.AssetId, options);
                o_1["assetUri"] = JsonValue.Create(m_1.AssetId, options);
                o_1["aasId"] = JsonValue.Create(m_1.AssetId, options);
                o_1["logicId"] = JsonValue.Create(m_1.LogicId, options);
                o_1["sceneNodeId"] = JsonValue.Create(m_1.SceneNodeId, options);
                o_1["telemetryTopic"] = JsonValue.Create(m_1.TelemetryTopic, options);
                o_1["opcNodeId"] = JsonValue.Create(m_1.OpcNodeId, options);
                o_1["plcSymbol"] = JsonValue.Create(m_1.PlcSymbol, options);
                // The object is appended before the cursor moves, which keeps output order equal
                // to list order.
                arr.Add(o_1);
                current = tail;
                tail = current.TailOrNull;
            }
            return arr;
        }
    }
}
