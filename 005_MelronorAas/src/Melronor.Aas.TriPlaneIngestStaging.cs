/*
 * Holds the state of an AAS repository in one object, including the committed shell and submodel
 * maps, staged transactions, stored package bytes and summaries, and two-slot hot buffers for
 * telemetry and HMI tags. Readers pick a hot slot through a Volatile.Read of the active index and
 * never lock. The public methods mostly validate or reshape their input and then hand off to
 * internal members such as MutateSubmodelElementInternal, StageAasxTransactionInternal and
 * IngestAasxWithPersistence. The fixed string sets list the AAS type names, key types, kinds and
 * XSD data types that other members check values against. The hashing helpers at the end turn
 * compact JSON into quoted "sha256:" strong ETags and strings into unpadded base64url.
 */
using System;
namespace Melronor.Aas {
    using System.Linq;
    using System.Text;
    using System.Text.Json;
    using System.Text.Json.Nodes;
    using System.Threading;
    using System.Security.Cryptography;
    using System.Collections.Generic;
    using Microsoft.FSharp.Core;
    using Microsoft.FSharp.Collections;
    using AasRepositoryHelpers;
    using Melronor.Ir;
    using Melronor.Runtime;

    /// <summary>
    /// Tri-plane transitional AAS repository.
    /// Owns shells/submodels and exposes typed semantic mutations.
    /// </summary>
    /// <param name="coldStoreDirOpt">
    /// Optional directory for Cold Store persistence.
    /// </param>
    public partial class TriPlaneAasRepository(FSharpOption<string> coldStoreDirOpt) {

        /// <summary>
        /// IngestAasx checks only whether this option is Some to decide whether to persist. Some
        /// means the Cold Store is used and None means it is not.
        /// </summary>
        internal readonly FSharpOption<string> coldStoreDirOpt = coldStoreDirOpt;

        internal readonly object repoGate = new object();

        internal readonly object hotWriteGate = new object();

        /// <summary>
        /// The false argument means this encoding supplies no byte-order mark, so the hashing and
        /// base64 helpers below work on exactly the UTF-8 bytes of the string.
        /// </summary>
        internal readonly UTF8Encoding utf8NoBom = new UTF8Encoding(false);

        /// <summary>
        /// With a null naming policy, property names are written as declared and are not
        /// camel-cased.
        /// </summary>
        internal readonly JsonSerializerOptions jsonOpts =
            new JsonSerializerOptions { WriteIndented = true, PropertyNamingPolicy = null };

        /// <summary>
        /// toCanonicalRawJson uses these unindented options, so ETags do not change with whitespace
        /// formatting.
        /// </summary>
        internal readonly JsonSerializerOptions compactJsonOpts =
            new JsonSerializerOptions { WriteIndented = false, PropertyNamingPolicy = null };

        internal int txCounter = 0;

        // ── Mutable store ───────────────────────────────────────────────────

        internal FSharpMap<string, Tuple<AasShellDoc, FSharpList<AasSubmodelDoc>>> stagingArea =
            MapModule.Empty<string, Tuple<AasShellDoc, FSharpList<AasSubmodelDoc>>>();

        /// <summary>
        /// The ordinal comparer makes transaction IDs case-sensitive, so "tx1" and "TX1" are
        /// separate entries.
        /// </summary>
        internal readonly Dictionary<string, StagedTxEntry> txHistory = new Dictionary<string, StagedTxEntry>(StringComparer.Ordinal);

        internal readonly List<string> txHistoryOrder = new List<string>();

        internal readonly Dictionary<string, string> shellDescriptors = new Dictionary<string, string>(StringComparer.Ordinal);

        internal readonly Dictionary<string, string> submodelDescriptors = new Dictionary<string, string>(StringComparer.Ordinal);

        /// <summary>Latest committed AAS shell docs keyed by shell ID.</summary>
        internal FSharpMap<string, AasShellDoc> shells =
            MapModule.Empty<string, AasShellDoc>();

        /// <summary>Latest committed AAS submodel docs keyed by submodel ID.</summary>
        internal FSharpMap<string, AasSubmodelDoc> submodels =
            MapModule.Empty<string, AasSubmodelDoc>();

        internal FSharpMap<string, string> rawShellJsonById =
            MapModule.Empty<string, string>();

        internal FSharpMap<string, string> rawSubmodelJsonById =
            MapModule.Empty<string, string>();

        internal FSharpMap<string, string> rawConceptDescJsonById =
            MapModule.Empty<string, string>();

        /// <summary>Non-core package entries per shell, keyed by path.</summary>
        internal FSharpMap<string, FSharpMap<string, Tuple<string, int, FSharpOption<byte[]>>>> studioForeignFiles =
            MapModule.Empty<string, FSharpMap<string, Tuple<string, int, FSharpOption<byte[]>>>>();

        /// <summary>
        /// Null is how F# None appears from C#, so this starts with no recorded load error.
        /// </summary>
        internal FSharpOption<string> studioForeignFilesLoadError = null;

        internal FSharpList<string> latestShellIds = FSharpList<string>.Empty;

        internal FSharpList<string> latestSubmodelIds = FSharpList<string>.Empty;

        /// <summary>
        /// Package byte arrays are keyed ordinally, so two keys that differ only in letter case
        /// stay separate entries.
        /// </summary>
        internal readonly Dictionary<string, byte[]> inMemoryPackages =
            new Dictionary<string, byte[]>(StringComparer.Ordinal);

        internal readonly List<string> inMemoryOrder = new List<string>();

        internal readonly Dictionary<string, AasxPackageSummary> packageSummaries =
            new Dictionary<string, AasxPackageSummary>(StringComparer.Ordinal);

        internal readonly List<string> packageOrder = new List<string>();

        /// <summary>
        /// Starts as None, which is null here. The same holds for the environment JSON option
        /// below.
        /// </summary>
        internal FSharpOption<string> latestPackageShaOpt = null;

        internal FSharpOption<string> latestEnvironmentV3JsonOpt = null;

        /// <summary>
        /// Hot telemetry double-buffer; read lock-free.
        /// </summary>
        internal readonly FSharpOption<ScanSnapshot>[] hotBuffers = new FSharpOption<ScanSnapshot>[2];
        /// <summary>
        /// This is always 0 or 1 and selects the hotBuffers slot that readers see. Both slots start
        /// as None, so ReadHotTelemetry returns None until a slot is filled.
        /// </summary>
        internal int activeHotIdx = 0;

        /// <summary>
        /// Optional HMI tags JSON (flat name→value); same double-buffer pattern.
        /// </summary>
        internal readonly FSharpOption<string>[] hotHmiBuffers = new FSharpOption<string>[2];
        /// <summary>
        /// This index selects the slot in hotHmiBuffers in the same way that activeHotIdx selects
        /// the slot in hotBuffers.
        /// </summary>
        internal int activeHotHmiIdx = 0;

        /// <summary>
        /// Project role definitions: (roleName, cardinality, semanticType, packageRole).
        /// </summary>
        internal FSharpList<Tuple<string, string, string, string>> canonicalProjectRoles =
            FSharpList<Tuple<string, string, string, string>>.Empty;

        /// <summary>
        /// A curried F# function that takes two optional strings and returns a bool. It has no
        /// initialiser, so it stays null until it is assigned.
        /// </summary>
        internal FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, bool>> checkIfMatch;

        /// <summary>
        /// This copies the reference to the set exposed by AasRepoEngine. It is not built here.
        /// </summary>
        internal FSharpSet<string> sealedControlArtifactChildren = AasRepoEngine.sealedControlArtifactChildNames;

        /// <summary>
        /// These are the valid submodel element type names, and they include the abstract names
        /// DataElement, EventElement and SubmodelElement.
        /// </summary>
        internal FSharpSet<string> validAasSubmodelElements = SetModule.OfArray(new[] { "AnnotatedRelationshipElement", "BasicEventElement", "Blob", "Capability", "DataElement", "Entity", "EventElement", "File", "MultiLanguageProperty", "Operation", "Property", "Range", "ReferenceElement", "RelationshipElement", "SubmodelElement", "SubmodelElementCollection", "SubmodelElementList" });

        /// <summary>
        /// This is the previous set minus the three abstract names DataElement, EventElement and
        /// SubmodelElement, which leaves 14 concrete types.
        /// </summary>
        internal FSharpSet<string> concreteSubmodelElementTypes = SetModule.OfArray(new[] { "AnnotatedRelationshipElement", "BasicEventElement", "Blob", "Capability", "Entity", "File", "MultiLanguageProperty", "Operation", "Property", "Range", "ReferenceElement", "RelationshipElement", "SubmodelElementCollection", "SubmodelElementList" });

        internal FSharpSet<string> dataElementSubtypes = SetModule.OfArray(new[] { "Blob", "File", "MultiLanguageProperty", "Property", "Range", "ReferenceElement" });

        /// <summary>
        /// F# string sets compare ordinally, so a data type matches only with the exact "xs:"
        /// prefix and casing, and "XS:int" or "int" does not match.
        /// </summary>
        internal FSharpSet<string> validDataTypeDefXsd = SetModule.OfArray(new[] { "xs:anyURI", "xs:base64Binary", "xs:boolean", "xs:byte", "xs:date", "xs:dateTime", "xs:decimal", "xs:double", "xs:duration", "xs:float", "xs:gDay", "xs:gMonth", "xs:gMonthDay", "xs:gYear", "xs:gYearMonth", "xs:hexBinary", "xs:int", "xs:integer", "xs:long", "xs:negativeInteger", "xs:nonNegativeInteger", "xs:nonPositiveInteger", "xs:positiveInteger", "xs:short", "xs:string", "xs:time", "xs:unsignedByte", "xs:unsignedInt", "xs:unsignedLong", "xs:unsignedShort" });

        internal FSharpSet<string> validKeyTypes = SetModule.OfArray(new[] { "AnnotatedRelationshipElement", "AssetAdministrationShell", "BasicEventElement", "Blob", "Capability", "ConceptDescription", "DataElement", "Entity", "EventElement", "File", "FragmentReference", "GlobalReference", "Identifiable", "MultiLanguageProperty", "Operation", "Property", "Range", "Referable", "ReferenceElement", "RelationshipElement", "Submodel", "SubmodelElement", "SubmodelElementCollection", "SubmodelElementList" });

        internal FSharpSet<string> validAssetKinds = SetModule.OfArray(new[] { "Type", "Instance", "NotApplicable" });

        internal FSharpSet<string> validModellingKinds = SetModule.OfArray(new[] { "Instance", "Template" });

        internal FSharpSet<string> validEntityTypes = SetModule.OfArray(new[] { "CoManagedEntity", "SelfManagedEntity" });

        /// <summary>
        /// These are the identifiable type names. GlobalReference is not among them.
        /// </summary>
        internal FSharpSet<string> aasIdentifiables = SetModule.OfArray(new[] { "AssetAdministrationShell", "ConceptDescription", "Identifiable", "Submodel" });

        internal FSharpSet<string> genericGloballyIdentifiables = SetModule.OfArray(new[] { "GlobalReference" });

        /// <summary>
        /// This set is the union of genericGloballyIdentifiables and aasIdentifiables, which gives
        /// five names.
        /// </summary>
        internal FSharpSet<string> globallyIdentifiables = SetModule.OfArray(new[] { "GlobalReference", "AssetAdministrationShell", "ConceptDescription", "Identifiable", "Submodel" });

        internal FSharpSet<string> genericFragmentKeys = SetModule.OfArray(new[] { "FragmentReference" });

        /// <summary>
        /// This set holds the 17 names from validAasSubmodelElements plus FragmentReference from
        /// genericFragmentKeys.
        /// </summary>
        internal FSharpSet<string> fragmentKeys = SetModule.OfArray(new[] { "AnnotatedRelationshipElement", "BasicEventElement", "Blob", "Capability", "DataElement", "Entity", "EventElement", "File", "FragmentReference", "MultiLanguageProperty", "Operation", "Property", "Range", "ReferenceElement", "RelationshipElement", "SubmodelElement", "SubmodelElementCollection", "SubmodelElementList" });

        /// <summary>Lock-free read of latest committed double-buffer slot.</summary>
        public FSharpOption<ScanSnapshot> ReadHotTelemetry() {
            // Volatile.Read gives acquire semantics on the index. A reader therefore sees the slot
            // that was published with the index, without taking any lock.
            return this.hotBuffers[Volatile.Read(ref this.activeHotIdx)];
        }

        /// <summary>Lock-free read of the HMI tag map slot; else null.</summary>
        public FSharpOption<string> ReadHotHmiTagsJson() {
            // Returns null (None) until an HMI tag slot has been written.
            return this.hotHmiBuffers[Volatile.Read(ref this.activeHotHmiIdx)];
        }

        /// <summary>
        /// Returns the submodel with the current hot-slot scan snapshot overlaid.
        /// </summary>
        public FSharpOption<AasSubmodelDoc> TryGetSubmodelWithHotOverlay(string smIdOrShort) {
            // The slot is read once, so the overlay uses a single consistent snapshot. The
            // snapshot may be None and is still passed to the overlay.
            var snap = this.hotBuffers[Volatile.Read(ref this.activeHotIdx)];
            var tail = this.TryGetSubmodel(smIdOrShort);
            // None from TryGetSubmodel means the ID or idShort was not found, and the caller gets
            // None instead of an overlay.
            if (tail == null) {
                return null;
            } else {
                return FSharpOption<AasSubmodelDoc>.Some(AasType2Model.overlayHotSnapshotOnSubmodel(snap, tail.Value));
            }
        }

        /// <summary>
        /// Patch the submodel element at an idShort path.
        /// </summary>
        public FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>> PatchSubmodelElementJson(string smIdOrShort, string idShortPath, JsonNode patchNode, bool valueOnlyPatch, FSharpOption<string> ifMatchOpt) {
            // The final false marks this call as a patch of an existing element.
            // PostSubmodelElementJson passes true for a create.
            return this.MutateSubmodelElementInternal(smIdOrShort, idShortPath, patchNode, valueOnlyPatch, ifMatchOpt, false);
        }

        /// <summary>
        /// Append a new submodel element under an optional parent path.
        /// </summary>
        public FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>> PostSubmodelElementJson(string smIdOrShort, FSharpOption<string> parentPathOpt, JsonNode elemNode, FSharpOption<string> ifMatchOpt) {
            // Any body that is not a JSON object, including an array or a primitive, skips this
            // branch and gets the INVALID_PATCH_PAYLOAD error at the end.
            if (elemNode is JsonObject elemObj) {
                string newIdShort;
                // idShort counts only when it is a JSON string. A missing key, a null value or a
                // number all produce an empty idShort, which is rejected below.
                if (elemObj.ContainsKey("idShort") && elemObj["idShort"] != null && elemObj["idShort"] is JsonValue idVal && idVal.TryGetValue(out string? idStr)) {
                    newIdShort = idStr!.Trim();
                } else {
                    newIdShort = "";
                }

                // A None, empty or whitespace parent path means the element is added at the top
                // level of the submodel.
                var parentPfx = parentPathOpt != null && !string.IsNullOrWhiteSpace(parentPathOpt.Value) ? parentPathOpt.Value.Trim() : "";

                // For example, parent "Motors" and idShort "M1" give "Motors.M1", and no parent
                // gives "M1". A blank idShort gives "" whatever the parent is.
                var childPath = string.IsNullOrWhiteSpace(newIdShort)
                    ? ""
                    : (string.IsNullOrWhiteSpace(parentPfx) ? newIdShort : $"{parentPfx}.{newIdShort}");

                if (string.IsNullOrWhiteSpace(childPath)) {
                    return FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(400, "AAS-E400_INVALID_ELEMENT_PATH", "SubmodelElement idShort is required for POST /submodel-elements."));
                }

                // valueOnlyPatch is false because a create takes the full element object. True
                // marks the call as an insert at childPath.
                return this.MutateSubmodelElementInternal(smIdOrShort, childPath, elemObj, false, ifMatchOpt, true);
            }

            return FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(400, "AAS-E400_INVALID_PATCH_PAYLOAD", "POST /submodel-elements body must be a SubmodelElement JSON object."));
        }

        /// <summary>
        /// Read non-core package files preserved at ingest for one shell.
        /// </summary>
        public FSharpResult<FSharpList<Tuple<string, byte[]>>, Tuple<int, string, string>> ReadStudioForeignFiles(string shellId, FSharpList<string> paths) {
            // Wraps the single shell ID in a one-element list so that one code path serves both
            // the single-shell and multi-shell reads.
            return this.ReadStudioForeignFilesAcrossShells(FSharpList<string>.Cons(shellId, FSharpList<string>.Empty), paths);
        }

        /// <summary>
        /// Serialize the current AAS store as an environment package.
        /// </summary>
        public FSharpOption<Tuple<string, byte[]>> TrySerializeEnvironmentAasx(FSharpList<string> aasIdsFilter, FSharpList<string> submodelIdsFilter) {
            return this.TrySerializeEnvironmentAasxWithOptions(aasIdsFilter, submodelIdsFilter, true);
        }

        /// <summary>
        /// Read one embedded file from a stored .aasx package.
        /// Returns raw bytes and the entry's content type.
        /// </summary>
        public FSharpOption<Tuple<byte[], string>> TryReadEmbeddedFile(FSharpOption<string> shaOrLatestOpt, string internalPath) {
            // Separators are normalised before lookup. For example, "\word\doc.xml" becomes
            // "word/doc.xml", and a null path becomes "".
            var path = (internalPath ?? "").Replace('\\', '/').TrimStart('/');
            // Any ".." substring is rejected, which includes harmless names such as "a..b". Empty
            // paths are rejected as well.
            if (string.IsNullOrEmpty(path) || path.Contains("..", StringComparison.Ordinal)) {
                return null;
            }

            // If no stored package matches the option, the result is None.
            var pkgOpt = this.TryGetPackageBytes(shaOrLatestOpt);
            if (pkgOpt == null) {
                return null;
            }

            var bytes = pkgOpt.Value.Item2;
            // The package is inspected and verified again on every read. A failed verification
            // gives None, not an error value.
            var verified = AasxPackageEngine.inspectAndVerify(bytes);
            if (verified.IsError) {
                return null;
            }

            var files = verified.ResultValue.fileContents;
            // The lookup needs an exact key match against the normalised path, so letter case must
            // match the entry name.
            var foundOpt = MapModule.TryFind(path, files);
            if (foundOpt == null) {
                return null;
            }

            var data = foundOpt.Value;
            // The content type comes from the entry digest whose normalised path matches. If no
            // digest matches, application/octet-stream is returned below.
            var digestOpt = ListModule.TryFind<AasxEntryDigest>(new AasFunctions.MatchesNormalizedPath(path), verified.ResultValue.entryDigests);
            FSharpOption<string> mimeOpt;
            if (digestOpt != null) {
                var digest = digestOpt.Value;
                mimeOpt = FSharpOption<string>.Some(digest.contentType);
            } else {
                mimeOpt = null;
            }

            return FSharpOption<Tuple<byte[], string>>.Some(new Tuple<byte[], string>(data, OptionModule.DefaultValue("application/octet-stream", mimeOpt)));
        }

        /// <summary>
        /// Ingest an .aasx package. When <see cref="coldStoreDirOpt"/> is set,
        /// the package is also persisted to the Cold Store.
        /// </summary>
        public FSharpResult<AasxIngestResult, Tuple<string, string>> IngestAasx(byte[] aasxBytes) {
            // Persistence is requested only when coldStoreDirOpt is Some. None means the package
            // is ingested without persisting it.
            return this.IngestAasxWithPersistence(aasxBytes, !OptionModule.IsNone(this.coldStoreDirOpt));
        }

        // ── Register from verification result ───────────────────────────────

        public AasRegistrationResult RegisterFromIr(ControlProjectIr ir, VerificationReport report) {
            // The null first argument is F# None in the first position.
            return this.RegisterType2Model(null, ir, report);
        }

        // ── Type 3 sandbox contract bridge ────────────────────────────────

        public SandboxPromotionResult EvaluateType3SandboxPromotion(ControlProjectIr ir, VerificationReport report) {
            var result = SandboxPolicy.computeSandboxPromotion(ir, report);
            // The outcome of applying the promotion is discarded. Callers always get the computed
            // policy result, whether or not applying it succeeded.
            var _ = this.ApplyPromotion(ir.ProjectName, result);
            return result;
        }

        /// <summary>
        /// The output keys are fixed camelCase literals and do not depend on either
        /// JsonSerializerOptions instance.
        /// </summary>
        public JsonObject StagingEntryToJson(AasStagingTransactionSummary entry) {
            var obj = new JsonObject{
                ["txId"] = entry.txId,
                ["shellId"] = entry.shellId,
                ["stagingKind"] = entry.stagingKind,
                ["stagingPath"] = entry.stagingPath,
                ["status"] = entry.status,
                ["createdAtUtc"] = entry.createdAtUtc
            };

            var shaOpt = entry.aasxSha256Opt;
            // When there is no SHA, the aasxSha256 key is left out entirely rather than written as
            // null.
            if (!OptionModule.IsNone(shaOpt)) {
                obj["aasxSha256"] = shaOpt.Value;
            }

            // aasRepoRegistrationValid and valid both carry the same Valid flag.
            obj["validation"] = new JsonObject {
                ["aasRepoRegistrationValid"] = entry.validation.Valid,
                ["valid"] = entry.validation.Valid,
                ["conceptDescsRegistered"] = entry.validation.ConceptDescsRegistered,
                ["projectSubmodelsRegistered"] = entry.validation.ProjectSubmodelsRegistered,
                ["projectShellRegistered"] = entry.validation.ProjectShellRegistered,
                ["systemShellsValid"] = entry.validation.SystemShellsValid,
                ["topologicalOrderPreserved"] = entry.validation.TopologicalOrderPreserved,
                ["descriptorsIndexed"] = entry.validation.DescriptorsIndexed,
                ["failureReasons"] = new JsonArray((
                    from r in entry.validation.FailureReasons
                    select (JsonNode?)JsonValue.Create(r)).ToArray())
            };

            // Shell and submodel IDs come out in the order of the summary's lists.
            obj["shellIds"] = new JsonArray((from i in entry.shellIds select (JsonNode?)JsonValue.Create(i)).ToArray());
            obj["submodelIds"] = new JsonArray((from i in entry.submodelIds select (JsonNode?)JsonValue.Create(i)).ToArray());

            return obj;
        }

        /// <summary>
        /// Copies the staged entry field by field and reduces the full shell and submodel documents
        /// to their ID lists through the ID extractors.
        /// </summary>
        internal AasStagingTransactionSummary SummarizeEntryUnsafe(StagedTxEntry e) {
            return new AasStagingTransactionSummary(
                e.TxId,
                e.ShellId,
                e.StagingKind,
                e.StagingPath,
                e.Status,
                e.CreatedAtUtc,
                e.Validation,
                ListModule.Map<AasShellDoc, string>(AasFunctions.ShellIdExtractor.Instance, e.AllShells),
                ListModule.Map<AasSubmodelDoc, string>(AasFunctions.SubmodelIdExtractor.Instance, e.Submodels),
                e.AasxSha256Opt
            );
        }

        public FSharpResult<JsonObject, Tuple<int, string, string>> StageAasxTransaction(byte[] aasxBytes, FSharpOption<string> explicitTxIdOpt) {
            // Staging and preview call the same internal routine and differ only in the status
            // string written to the row.
            return this.StageAasxTransactionInternal(aasxBytes, explicitTxIdOpt, "STAGED");
        }

        /// <summary>
        /// Decode a package into a transaction row for operator preview
        /// (<c>PREVIEW_NOT_COMMITTED</c>) without committing it.
        /// </summary>
        public FSharpResult<JsonObject, Tuple<int, string, string>> StageAasxPreviewTransaction(byte[] aasxBytes, FSharpOption<string> explicitTxIdOpt) {
            return this.StageAasxTransactionInternal(aasxBytes, explicitTxIdOpt, "PREVIEW_NOT_COMMITTED");
        }

        /// <summary>
        /// Returns 64 lowercase hex characters, because SHA-256 yields 32 bytes and each byte
        /// becomes two characters.
        /// </summary>
        internal string fileSha(byte[] bytes) {
            var hash = SHA256.HashData(bytes);
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        /// <summary>Lowercase hex SHA-256 of UTF-8 bytes (strong ETag material).</summary>
        internal string sha256HexUtf8(string? s) {
            // A null string is hashed as "", so null and the empty string give the same digest.
            var bytes = this.utf8NoBom.GetBytes(s ?? "");
            var h = SHA256.HashData(bytes);
            return Convert.ToHexString(h).ToLowerInvariant();
        }

        /// <summary>Compact JSON text used for strong ETag derivation.</summary>
        internal string toCanonicalRawJson(JsonNode node) {
            // CRLF is turned into LF so that texts differing only in line endings get the same
            // ETag.
            return node.ToJsonString(this.compactJsonOpts).Replace("\r\n", "\n", StringComparison.Ordinal);
        }

        internal string makeStrongEtag(string canonicalJson) {
            // The double quotes are part of the value, as strong ETags require, so the result
            // looks like "sha256:" followed by 64 hex characters inside quotes.
            var rawSha = this.sha256HexUtf8(canonicalJson);
            return $"\"sha256:{rawSha}\"";
        }

        internal string encodeB64Url(string value) {
            // This is base64url without padding. For example, "a" encodes to "YQ==" and is trimmed
            // to "YQ", while '+' becomes '-' and '/' becomes '_'. A null value encodes to "".
            var bytes = this.utf8NoBom.GetBytes(value ?? "");
            return Convert.ToBase64String(bytes)
                .TrimEnd('=')
                .Replace('+', '-')
                .Replace('/', '_');
        }
    }
}
