/*
 * Resolves submodel identifiers and builds the shell and submodel JSON, each paired with a strong
 * ETag, for a repository. The repository keeps parsed documents in the `shells` and `submodels`
 * maps, next to the raw JSON text they came from in `rawShellJsonById` and `rawSubmodelJsonById`.
 * Key resolution tries, in order, the exact map key, a form with `:SM-0n:` segments removed,
 * suffix matching for system URNs, and finally short-name lookup. The JSON getters prefer the
 * stored raw text and regenerate JSON from the parsed document when that text is absent or
 * unparsable. The submodel getter can also overlay a live scan snapshot on selected submodels. A
 * separate immutable record with structural equality, hashing and ordering describes how to
 * connect to an external repository.
 */
namespace Melronor.Aas;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Runtime;
using AasRepositoryHelpers;

public partial class TriPlaneAasRepository
{
    /// <summary>
    /// Returns null (no key) for null, empty or whitespace input. The `normalized` form drops a
    /// `:SM-0` segment numbered 1 to 7: `urn:melronor:aas:sm:system:A1:SM-02:Seq` becomes
    /// `urn:melronor:aas:sm:system:A1:Seq`. An input with no such segment stays unchanged.
    /// </summary>
    internal FSharpOption<string> resolveSubmodelKeyUnsafe(string smIdOrShort)
    {
        if (string.IsNullOrWhiteSpace(smIdOrShort))
            return null;

        var normalized = System.Text.RegularExpressions.Regex.Replace(
            smIdOrShort, ":SM-0[1-7]:", ":"
        );

        // `canonical` is derived from the original input, not from `normalized`, and is used only
        // in the last short-name retry. Prefixed short names such as `SM_01_Nameplate` map to
        // `Nameplate`, and any other value passes through unchanged.
        var canonical = smIdOrShort switch
        {
            "SM_01_Nameplate" => "Nameplate",
            "SM_02_SequenceControl" or "SM_02_SequenceControlData" => "SequenceControlData",
            "SM_03_OpcUaAndIoBinding" => "OpcUaAndIoBinding",
            "SM_04_Spatial3DAndKinematics" or "KinematicsAndScene3D" => "Spatial3DAndKinematics",
            "SM_05_OperationalAndMaintenanceKPI" => "OperationalAndMaintenanceKPI",
            "SM_06_AutonomousType3Contract" => "AutonomousType3Contract",
            "SM_07_EngineeringDocuments" => "EngineeringDocuments",
            _ => smIdOrShort,
        };

        // The exact input is checked before the normalized form, so a key that really contains
        // `:SM-0n:` still resolves to itself.
        if (submodels.ContainsKey(smIdOrShort))
            return FSharpOption<string>.Some(smIdOrShort);
        if (submodels.ContainsKey(normalized))
            return FSharpOption<string>.Some(normalized);

        // Builds the candidate documents. When `latestSubmodelIds` is non-empty (an empty F# list
        // has a null tail), each id is looked up through `SubmodelByIdLookup`, and `Choose` drops
        // ids that find nothing. Otherwise every document in `submodels` is a candidate.
        var latestDocs = latestSubmodelIds.TailOrNull != null
            ? ListModule.Choose<string, AasSubmodelDoc>(
                new AasFunctions.SubmodelByIdLookup(this),
                latestSubmodelIds
            )
            : ListModule.Map<Tuple<string, AasSubmodelDoc>, AasSubmodelDoc>(
                AasFunctions.PairDocSelector.Instance,
                MapModule.ToList(submodels)
            );

        var latestDoc = latestDocs;
        // The system-URN path matches on the asset and semantic suffix, not on the whole id. This
        // lets an id spelled with a different asset-id form still find its document.
        if (normalized.StartsWith("urn:melronor:aas:sm:system:", StringComparison.Ordinal))
        {
            var body = normalized["urn:melronor:aas:sm:system:".Length..];
            // Requiring `lastColon > 0` skips bodies with no asset part. For body
            // `Press-7:Nameplate`, `assetId` is `Press-7` and `semanticId` is `:Nameplate`, which
            // keeps its leading colon.
            var lastColon = body.LastIndexOf(':');
            if (lastColon > 0)
            {
                var assetId = body[..lastColon];
                var semanticId = body[lastColon..];
                // `variants` holds the system prefix built from the asset id as written and from
                // its `makeUrnSegment` form. `Distinct` collapses the two when they are equal.
                var canonicalAssetId = AasType2Model.makeUrnSegment("System", assetId);
                var variants = ListModule.Distinct(
                    FSharpList<string>.Cons($"urn:melronor:aas:sm:system:{assetId}:",
                    FSharpList<string>.Cons($"urn:melronor:aas:sm:system:{canonicalAssetId}:",
                    FSharpList<string>.Empty))
                );

                FSharpOption<AasSubmodelDoc> match;
                // The candidate list is searched first, so among several matching documents one in
                // `latestSubmodelIds` is picked before any other.
                var doc = ListModule.TryFind<AasSubmodelDoc>(
                    new AasFunctions.SystemSuffixMatcher(semanticId, variants),
                    latestDoc
                );
                if (doc != null) match = doc;
                else
                {
                    // Fallback: search all submodels
                    match = SeqModule.TryFind<AasSubmodelDoc>(
                        new AasFunctions.SystemSuffixFilter(semanticId, variants),
                        SeqModule.Map<Tuple<string, AasSubmodelDoc>, AasSubmodelDoc>(
                            AasFunctions.PairDocExtractor.Instance,
                            MapModule.ToSeq(submodels)
                        )
                    );
                }

                // The result is the matched document's `idValue`, not the string the caller passed
                // in.
                if (match != null)
                {
                    var m = match;
                    var doc2 = m.Value;
                    return FSharpOption<string>.Some(doc2.idValue);
                }
            }
        }

        FSharpOption<AasSubmodelDoc> found;
        // Short-name lookup runs on the candidate list, first with the input as given, then with
        // `canonical`. So `SM_03_OpcUaAndIoBinding` can find a document whose short name is
        // `OpcUaAndIoBinding`.
        var matchedDoc = AasFunctions.FindSubmodelByShortName(this, latestDoc, smIdOrShort);
        if (matchedDoc != null)
            found = matchedDoc;
        else
        {
            var normDoc = AasFunctions.FindSubmodelByShortName(this, latestDoc, canonical);
            found = normDoc;
        }
        // Null means no step matched, including the URN path when its suffix search found nothing.
        if (found == null)
            return null;

        var matched = found;
        return FSharpOption<string>.Some(matched.Value.idValue);
    }

    /// <summary>
    /// Returns null when `shId` is not a key in `shells`. Otherwise it returns the shell JSON and
    /// an ETag made from the exact text that JSON was read from or serialized to.
    /// </summary>
    internal FSharpOption<Tuple<JsonObject, string>> getShellJsonAndEtagUnsafe(string shId)
    {
        var shellDoc = MapModule.TryFind<string, AasShellDoc>(shId, shells);
        if (shellDoc == null)
            return null;

        var doc = shellDoc.Value;
        var rawShellJson = MapModule.TryFind<string, string>(shId, rawShellJsonById);
        Tuple<JsonObject, string> tuple;
        // With no stored raw text, the JSON is built from the parsed shell, and its canonical
        // serialization is the text the ETag is made from.
        if (rawShellJson == null)
        {
            var jsonObj = AasType2Model.shellToIdtaJson(doc);
            tuple = new Tuple<JsonObject, string>(jsonObj, toCanonicalRawJson(jsonObj));
        }
        else
        {
            var rawJson = rawShellJson.Value;
            try
            {
                // The stored text itself, not a re-serialization, feeds the ETag, so the tag stays
                // stable for unchanged stored bytes. If parsing throws, or the text is not an
                // object, the code falls back to regenerating from the document.
                tuple = new Tuple<JsonObject, string>(JsonNode.Parse(rawJson)!.AsObject(), rawJson);
            }
            catch (Exception)
            {
                var jsonObj2 = AasType2Model.shellToIdtaJson(doc);
                tuple = new Tuple<JsonObject, string>(jsonObj2, toCanonicalRawJson(jsonObj2));
            }
        }

        var json = tuple.Item1;
        var rawJson2 = tuple.Item2;
        return FSharpOption<Tuple<JsonObject, string>>.Some(
            new Tuple<JsonObject, string>(json, makeStrongEtag(rawJson2))
        );
    }

    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal FSharpOption<Tuple<JsonObject, string>> getSubmodelJsonAndEtagUnsafe(string smId, FSharpOption<ScanSnapshot> hotSnapOpt)
    {
        var submodelDoc = MapModule.TryFind<string, AasSubmodelDoc>(smId, submodels);
        if (submodelDoc == null)
            return null;

        var doc = submodelDoc.Value;
        // `etagFallback` is computed once, from the stored raw text or else from the canonical
        // serialization of the document. Every return of this method carries it, including
        // overlaid responses.
        string canonFallback;
        var rawJson = MapModule.TryFind<string, string>(smId, rawSubmodelJsonById);
        if (rawJson == null)
            canonFallback = toCanonicalRawJson(AasType2Model.submodelToIdtaJson(doc));
        else
            canonFallback = rawJson.Value;
        var etagFallback = makeStrongEtag(canonFallback);

        if (hotSnapOpt != null)
        {
            // Only a sealed sequence-control document, `OperationalAndMaintenanceKPI` or
            // `AssetInterfacesMappingConfiguration` gets the snapshot overlay. Other submodels
            // take the plain path below even when a snapshot is given.
            if (isSealedSequenceControlDoc(doc)
                || string.Equals(doc.idShortValue, "OperationalAndMaintenanceKPI")
                || string.Equals(doc.idShortValue, "AssetInterfacesMappingConfiguration"))
            {
                var hotSnapshot = hotSnapOpt.Value;
                // The overlay works on the parsed document, and the result is then turned into new
                // IDTA JSON, so the live values appear in `idtaJson`.
                var overlaidDoc = AasType2Model.overlayHotSnapshotOnSubmodel(
                    FSharpOption<ScanSnapshot>.Some(hotSnapshot), doc
                );
                var idtaJson = AasType2Model.submodelToIdtaJson(overlaidDoc);
                var rawOriginalOpt = MapModule.TryFind<string, string>(smId, rawSubmodelJsonById);
                // When stored raw JSON exists and has a non-null `submodelElements`, its elements
                // are merged into the overlaid JSON. Any exception during parsing or merging is
                // swallowed, and the overlaid JSON is returned without the merge.
                if (rawOriginalOpt != null)
                {
                    var rawOriginal = rawOriginalOpt.Value;
                    try
                    {
                        var originalNode = JsonNode.Parse(rawOriginal)!.AsObject();
                        if (originalNode.ContainsKey("submodelElements") &&
                            originalNode["submodelElements"] != null)
                        {
                            AasRepoEngine.MergeSubmodelElements(idtaJson, originalNode, null);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                return FSharpOption<Tuple<JsonObject, string>>.Some(
                    new Tuple<JsonObject, string>(idtaJson, etagFallback)
                );
            }
        }

        // Plain path: the stored raw text is parsed as is, or the document is serialized when the
        // text is missing or fails to parse as an object.
        var rawJsonOpt = MapModule.TryFind<string, string>(smId, rawSubmodelJsonById);
        JsonObject json;
        if (rawJsonOpt != null)
        {
            var rawOriginal = rawJsonOpt.Value;
            try
            {
                json = JsonNode.Parse(rawOriginal)!.AsObject();
            }
            catch (Exception)
            {
                json = AasType2Model.submodelToIdtaJson(doc);
            }
        }
        else
        {
            json = AasType2Model.submodelToIdtaJson(doc);
        }
        return FSharpOption<Tuple<JsonObject, string>>.Some(
            new Tuple<JsonObject, string>(json, etagFallback)
        );
    }

    /// <summary>
    /// Delegates to `AasType2Model.tryParseStrictIdShortPath`. Each element of the resulting list
    /// is a choice between a string and an int.
    /// </summary>
    internal FSharpOption<FSharpList<FSharpChoice<string, int>>> trySplitIdShortPath(string rawPath)
    {
        return AasType2Model.tryParseStrictIdShortPath(rawPath);
    }
}

/// <summary>
/// Immutable connection settings with value semantics over all six fields, covering equality,
/// hashing and ordering.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class AasRepoConnectionConfig : IEquatable<AasRepoConnectionConfig>, IStructuralEquatable, IComparable<AasRepoConnectionConfig>, IComparable, IStructuralComparable
{
    /// <summary>
    /// `mode` is the first field compared when ordering, using ordinal string comparison.
    /// </summary>
    internal string mode;
    internal FSharpOption<string> aasRepoUrl;
    internal FSharpOption<string> submodelRepoUrl;
    internal FSharpOption<string> authHeaderName;
    internal FSharpOption<string> authHeaderValue;
    /// <summary>
    /// Part of equality and hashing like the other fields.
    /// </summary>
    internal bool allowPrivateNetwork;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Mode
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get => mode;
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public FSharpOption<string> AasRepoUrl
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get => aasRepoUrl;
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public FSharpOption<string> SubmodelRepoUrl
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get => submodelRepoUrl;
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public FSharpOption<string> AuthHeaderName
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get => authHeaderName;
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FSharpOption<string> AuthHeaderValue
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get => authHeaderValue;
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public bool AllowPrivateNetwork
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get => allowPrivateNetwork;
    }

    [System.Diagnostics.CodeAnalysis.DynamicDependency(
        System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
        | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
        | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
        | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
        typeof(AasRepoConnectionConfig))]
    public AasRepoConnectionConfig(string mode, FSharpOption<string> aasRepoUrl, FSharpOption<string> submodelRepoUrl, FSharpOption<string> authHeaderName, FSharpOption<string> authHeaderValue, bool allowPrivateNetwork)
    {
        this.mode = mode;
        this.aasRepoUrl = aasRepoUrl;
        this.submodelRepoUrl = submodelRepoUrl;
        this.authHeaderName = authHeaderName;
        this.authHeaderValue = authHeaderValue;
        this.allowPrivateNetwork = allowPrivateNetwork;
    }

    public override string ToString()
    {
        // Formats with `%+A`, which prints the record structurally with its field names and
        // values.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AasRepoConnectionConfig, string>>(
            new PrintfFormat<FSharpFunc<AasRepoConnectionConfig, string>, Unit, string, string, AasRepoConnectionConfig>("%+A")).Invoke(this);
    }

    /// <summary>
    /// A null argument returns 1, so any instance sorts after null. Differing modes decide the
    /// order directly, and equal modes defer to `RepoSharedState.CompareConfigs` for the remaining
    /// fields.
    /// </summary>
    public int CompareTo(AasRepoConnectionConfig obj)
    {
        if (obj == null)
            return 1;
        int n;
        n = string.CompareOrdinal(this.mode, obj.mode);
        if (n < 0) return n;
        if (n > 0) return n;
        return RepoSharedState.CompareConfigs(this, obj, null);
    }

    public int CompareTo(object obj)
    {
        return this.CompareTo((AasRepoConnectionConfig)obj);
    }

    /// <summary>
    /// This overload passes `comp` on to `CompareConfigsWithComparer`, so the comparer given by the
    /// caller governs the fields after `mode`.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        var other = (AasRepoConnectionConfig)obj;
        if (obj == null)
            return 1;
        int n;
        n = string.CompareOrdinal(this.mode, other.mode);
        if (n < 0) return n;
        if (n > 0) return n;
        return RepoSharedState.CompareConfigsWithComparer(comp, this, other, null);
    }

    /// <summary>
    /// Folds the fields in reverse declaration order, starting from `allowPrivateNetwork`, with
    /// `num = -1640531527 + (h + (num &lt;&lt; 6) + (num &gt;&gt; 2))`. Starting from 0 with
    /// `allowPrivateNetwork` true, the first step gives `-1640531526`. Option fields are hashed
    /// through `comp`, and a null `mode` contributes 0.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        int num = 0;
        num = -1640531527 + ((allowPrivateNetwork ? 1 : 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, authHeaderValue) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, authHeaderName) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, submodelRepoUrl) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, aasRepoUrl) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((mode == null ? 0 : mode.GetHashCode()) + ((num << 6) + (num >> 2)));
        return num;
    }

    public sealed override int GetHashCode()
    {
        // Hashing through `GenericEqualityComparer` keeps this hash consistent with the
        // parameterless `Equals`.
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Null gives false. `mode` uses ordinal string equality and the option fields use `comp`, with
    /// `&amp;&amp;` stopping at the first mismatch.
    /// </summary>
    public bool Equals(AasRepoConnectionConfig obj, IEqualityComparer comp)
    {
        if (obj == null)
            return false;
        return string.Equals(this.mode, obj.mode)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.aasRepoUrl, obj.aasRepoUrl)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.submodelRepoUrl, obj.submodelRepoUrl)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.authHeaderName, obj.authHeaderName)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.authHeaderValue, obj.authHeaderValue)
            && this.allowPrivateNetwork == obj.allowPrivateNetwork;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        var value = this;
        var value2 = obj as AasRepoConnectionConfig;
        // An object of any other type, or null, yields false.
        return value2 != null && value.Equals(value2, comp);
    }

    /// <summary>
    /// Same field-by-field rule as above, but the option fields use the default structural equality
    /// instead of a supplied comparer.
    /// </summary>
    public bool Equals(AasRepoConnectionConfig obj)
    {
        if (obj == null)
            return false;
        return string.Equals(this.mode, obj.mode)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.aasRepoUrl, obj.aasRepoUrl)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.submodelRepoUrl, obj.submodelRepoUrl)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.authHeaderName, obj.authHeaderName)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.authHeaderValue, obj.authHeaderValue)
            && this.allowPrivateNetwork == obj.allowPrivateNetwork;
    }

    public sealed override bool Equals(object obj)
    {
        // The `as` cast turns a non-matching type into null, which the typed `Equals` treats as
        // unequal.
        return this.Equals(obj as AasRepoConnectionConfig);
    }
}
