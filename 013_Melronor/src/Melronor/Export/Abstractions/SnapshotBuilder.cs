/*
 * Turns DSL source text into an export snapshot. build rejects a BOM or a blank source,
 * BuildFromSource parses, validates and lowers the text to IR, and buildFromCompiled gathers the
 * hashes, seal digest, enriched JSON, I/O binding plan, per-ID address rows and two lazily built
 * programs into one ExportSnapshot. Parse, validation and compile failures come back as an F#
 * Result error holding 422 ExportDiagnostic values. The later helpers read a finished snapshot to
 * derive a model revision, a plan reference and projection header pairs. The nested function
 * classes are the predicates, selectors and mappers handed to the F# list and map functions.
 */
using System;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions;

public static partial class SnapshotBuilder
{
    /// <summary>
    /// Read on each use. Encoding.GetBytes writes no preamble, so sha256Text hashes only the text's
    /// own bytes.
    /// </summary>
    internal static System.Text.UTF8Encoding utf8 => AddressParsing.Utf8Support.Utf8NoBom;

    /// <summary>
    /// Backs SnapshotInput.GetHashCode by folding six fields into one int, in this order: enriched
    /// JSON, build commit, source commit, scan period, document stem, raw source. Each step adds
    /// the field hash and shifted copies of the running value to a fixed constant. The arithmetic
    /// wraps on overflow under C#'s default unchecked context, and a null string adds 0. These are
    /// the same six fields that Equals compares, so equal inputs get equal hashes.
    /// </summary>
    internal static int ComputeInputHash(System.Collections.IEqualityComparer comp, SnapshotInput @this, Microsoft.FSharp.Core.Unit unitVar)
    {
        var num = 0;
        num = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.enrichedJsonOption) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.buildCommitSha != null ? @this.buildCommitSha.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((@this.sourceCommit != null ? @this.sourceCommit.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (@this.scanPeriod + ((num << 6) + (num >> 2)));
        num = -1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.documentStemOption) + ((num << 6) + (num >> 2)));
        return -1640531527 + ((@this.rawSourceText != null ? @this.rawSourceText.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
    }

    /// <summary>
    /// A null input is hashed as the empty string. The result is "sha256:" followed by 64 lowercase
    /// hex digits.
    /// </summary>
    public static string sha256Text(string text)
    {
        var hash = SHA256.HashData(utf8.GetBytes(text != null ? text : ""));
        return "sha256:" + Convert.ToHexString(hash).ToLowerInvariant();
    }

    /// <summary>
    /// Makes a file-name-safe stem. One trailing known extension is removed case-insensitively, and
    /// each run of control or path-reserved characters becomes a single underscore. The result is
    /// then trimmed and capped at 120 characters. Trace: "a//b:c.JSON" loses ".JSON", then "//" and
    /// ":" each become "_", giving "a_b_c". Only the last extension goes, so "x.xml.zip" gives
    /// "x.xml". Null input, blank input, or text left blank after cleaning yields "flow".
    /// </summary>
    public static string cleanStem(string raw)
    {
        var t = Regex.Replace(raw != null ? raw : "", "\\.(?:aasx|melronor|ds2|st|xml|zip|html|svg|usda|dwg|dxf|pdf|xlsx|csv|json|md)$", "", RegexOptions.IgnoreCase).Trim();
        t = Regex.Replace(t, "[\\x00-\\x1f\\\\/:*?\"<>|]+", "_").Trim();
        return string.IsNullOrWhiteSpace(t) ? "flow" : t.Substring(0, Math.Min(120, t.Length));
    }

    /// <summary>
    /// Copies the thirteen seal fields into a JSON object under fixed camelCase keys.
    /// buildFromCompiled later reads "sealDigest" back from this object, so that key name decides
    /// which digest a snapshot carries.
    /// </summary>
    internal static JsonObject sealJson(EnrichedSdfMetadata meta)
    {
        var o = new JsonObject();
        o["specId"] = JsonValue.Create(meta.Seal.SpecId);
        o["authoringSsot"] = JsonValue.Create(meta.Seal.AuthoringSsot);
        o["direction"] = JsonValue.Create(meta.Seal.Direction);
        o["readOnly"] = JsonValue.Create(meta.Seal.ReadOnly);
        o["directEditPolicy"] = JsonValue.Create(meta.Seal.DirectEditPolicy);
        o["generator"] = JsonValue.Create(meta.Seal.Generator);
        o["specVersion"] = JsonValue.Create(meta.Seal.SpecVersion);
        o["sourceSha256"] = JsonValue.Create(meta.Seal.SourceSha256);
        o["sourceDs2Sha256"] = JsonValue.Create(meta.Seal.SourceDs2Sha256);
        o["normalizedSourceSha256"] = JsonValue.Create(meta.Seal.NormalizedSourceSha256);
        o["canonicalDs2Sha256"] = JsonValue.Create(meta.Seal.CanonicalDs2Sha256);
        o["sealDigest"] = JsonValue.Create(meta.Seal.SealDigest);
        o["sealHash"] = JsonValue.Create(meta.Seal.SealHash);
        return o;
    }

    /// <summary>
    /// Fallback enriched document for when the caller supplies none. It holds the project identity,
    /// the system and work counts, the metadata's semantic hash and model revision, and the seal
    /// under "platformSeal". modelRevisionOf reads "model_revision" and buildFromCompiled reads
    /// "platformSeal", so both keys must stay as spelled.
    /// </summary>
    internal static JsonObject minimalEnrichedJson(SdfDocument sdf, ControlProjectIr ir, EnrichedSdfMetadata meta)
    {
        var o = new JsonObject();
        o["$schema"] = JsonValue.Create(sdf.Schema);
        o["schemaVersion"] = JsonValue.Create("melronor-sdf/1.1");
        o["specId"] = JsonValue.Create("MELRONOR-SDF-ENRICHED-1");
        o["languageVersion"] = JsonValue.Create(sdf.LanguageVersion);
        o["projectName"] = JsonValue.Create(sdf.Project.Name);
        o["projectUid"] = JsonValue.Create(sdf.Project.Uid);
        o["semantic_hash"] = JsonValue.Create(meta.SemanticHash);
        o["model_revision"] = JsonValue.Create(meta.ModelRevision);
        o["systemCount"] = JsonValue.Create(sdf.Project.Systems.Length);
        o["workCount"] = JsonValue.Create(ir.Works.Length);
        o["platformSeal"] = sealJson(meta);
        return o;
    }

    /// <summary>
    /// Ordinal test on the first character: "%I0.0" passes, "Line.Sensor" does not, and null or
    /// whitespace is false.
    /// </summary>
    internal static bool isPhysicalAddress(string address)
    {
        return !string.IsNullOrWhiteSpace(address) && address.StartsWith("%", StringComparison.Ordinal);
    }

    /// <summary>
    /// A channel matches in three ways, tried in turn. Its logical path may equal the qualified
    /// name or sit beneath it as a dotted child. Failing that, the same test is made against the
    /// work's qualified id. Failing both, any writer's work uid may equal the logic id. For
    /// qualified "Cell.Cyl", the paths "Cell.Cyl" and "Cell.Cyl.Out" match but "Cell.Cyl2" does
    /// not, because the prefix check appends the dot. An empty string switches its test off rather
    /// than matching everything.
    /// </summary>
    internal static bool ChannelMatchesPath(string logicId, string qualified, string workQualified, IoChannelBindingV2 channel)
    {
        var flag = !string.Equals(qualified, "", StringComparison.Ordinal) && (string.Equals(channel.LogicalPath, qualified, StringComparison.Ordinal) || channel.LogicalPath.StartsWith(qualified + ".", StringComparison.Ordinal));
        var flag2 = flag;
        if (!flag2)
        {
            if (!string.Equals(workQualified, "", StringComparison.Ordinal))
            {
                flag = string.Equals(channel.LogicalPath, workQualified, StringComparison.Ordinal) || channel.LogicalPath.StartsWith(workQualified + ".", StringComparison.Ordinal);
            }
            else
            {
                flag = false;
            }
            flag2 = flag;
        }
        if (flag2)
        {
            return true;
        }

        return !string.Equals(logicId, "", StringComparison.Ordinal) && ListModule.Exists(new WriterLogicIdMatcher(logicId), channel.Writers);
    }

    /// <summary>
    /// Keeps channels whose direction and path match. From each it takes the PLC address or,
    /// failing that, the plant channel, dropping channels with neither, and then removes blank
    /// addresses. List order is kept, and duplicates are not removed here.
    /// </summary>
    internal static FSharpList<string> CollectChannelAddresses(FSharpList<IoChannelBindingV2> channels, string logicId, string qualified, string workQualified, IoDirectionV2 direction)
    {
        return ListModule.Filter(NonBlankAddressFilter.NonBlankAddressFilterInstance, ListModule.Choose(PlcOrPlantAddressSelector.PlcOrPlantAddressSelectorInstance, ListModule.Filter(new ChannelDirectionMatcher(logicId, qualified, workQualified, direction), channels)));
    }

    /// <summary>
    /// Builds one Minted4IdRow per registry entry, in registry order. workIo supplies the inputs
    /// and outputs already bound to each work. workByLogicId maps logic ids to works and skips
    /// works with a blank logic id. If two works share a logic id, the later one wins, because F#
    /// Map.ofList keeps the last binding.
    /// </summary>
    internal static FSharpList<Minted4IdRow> minted4Ids(ControlProjectIr ir, FSharpList<IoChannelBindingV2> channels)
    {
        var workIo = IoChannelPlan.resolveWorkBoundIo(ir);
        var workByLogicId = MapModule.OfList(ListModule.Choose(WorkLogicIdSelector.WorkLogicIdSelectorInstance, ir.Works));

        return ListModule.Map(new Minted4IdRowMapper(channels, workIo, workByLogicId), ir.Minted4IdRegistry);
    }

    /// <summary>
    /// Returns None when building the typed plan throws for any reason, so a snapshot can still be
    /// built. That snapshot then has no plan and an empty channel list, and ioBindingPlanRef falls
    /// back to the normalized source hash.
    /// </summary>
    internal static FSharpOption<IoBindingPlanV2> typedPlan(SdfDocument sdf, ControlProjectIr ir)
    {
        try
        {
            return FSharpOption<IoBindingPlanV2>.Some(IoBindingBuilderV2.build(sdf, ir));
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Precedence runs from a non-blank explicit stem, to the IR project name, to "flow", and every
    /// choice passes through cleanStem. An explicit stem that is Some of whitespace is skipped in
    /// favour of the project name.
    /// </summary>
    public static string documentStem(SnapshotInput input, ControlProjectIr ir)
    {
        var explicitStem = input.DocumentStemOpt;
        if (explicitStem != null)
        {
            var exp = explicitStem.Value;
            if (!string.IsNullOrWhiteSpace(exp))
            {
                exp = explicitStem.Value;
                return cleanStem(exp);
            }
        }
        return cleanStem(string.IsNullOrWhiteSpace(ir.ProjectName) ? "flow" : ir.ProjectName);
    }

    /// <summary>
    /// Line endings become LF (CRLF and a lone CR alike), so the same source hashes the same on
    /// every platform; nothing else is changed.
    /// </summary>
    public static string normalizeSource(string source)
    {
        // CRLF is replaced before lone CR; the reverse order would turn each CRLF into two LFs.
        // Trace: "a\r\nb\rc" becomes "a\nb\nc".
        return (source ?? "").Replace("\r\n", "\n").Replace('\r', '\n');
    }

    /// <summary>
    /// Assembles the snapshot from an already compiled document and IR. Metadata is computed from
    /// the raw source as given, and the raw and LF-normalized texts are kept and hashed separately.
    /// The vendor function-block program and the PLC program JSON are wrapped in lazy values. Their
    /// lowering and compilation run only when first forced, and any exception they raise surfaces
    /// there rather than here.
    /// </summary>
    public static ExportSnapshot buildFromCompiled(SnapshotInput input, SdfDocument sdf, ControlProjectIr ir)
    {
        var rawSource = input.RawSource != null ? input.RawSource : "";
        var normalized = SnapshotBuilder.normalizeSource(rawSource);
        var meta = CoreEngine.buildEnrichedSdfMetadata(rawSource, sdf, ir.ScanPeriodMs);
        JsonObject enriched = input.EnrichedSdfJsonOpt != null ? input.EnrichedSdfJsonOpt.Value : minimalEnrichedJson(sdf, ir, meta);
        string sealDigest;
        // When the enriched JSON holds platformSeal.sealDigest, a caller-supplied document's
        // digest wins over the one just computed. GetValue<string> throws if that node is not a
        // string.
        if (enriched["platformSeal"] is JsonObject seal && seal["sealDigest"] != null)
        {
            sealDigest = seal["sealDigest"].GetValue<string>();
        }
        else
        {
            sealDigest = meta.Seal.SealDigest;
        }

        // With no plan the channel list is empty, so minted4Ids then sees only work-bound
        // addresses.
        var plan = typedPlan(sdf, ir);
        var channels = plan != null ? plan.Value.Channels : FSharpList<IoChannelBindingV2>.Empty;
        return new ExportSnapshot(rawSource, normalized, CoreEngine.sdfToDs2Text(sdf), sha256Text(rawSource), sha256Text(normalized), input.SourceCommitSha != null ? input.SourceCommitSha : "", input.BuildCommit != null ? input.BuildCommit : "", sealDigest, sdf, enriched, ir, plan, channels, minted4Ids(ir, channels), documentStem(input, ir), ir.ScanPeriodMs, LazyExtensions.Create<VendorUserFbProgram>(new VendorUserFbProgramFactory(sdf, ir)), LazyExtensions.Create<JsonObject>(new PlcProgramJsonFactory(ir, normalized))
        );
    }

    /// <summary>
    /// The plan's own binding hash is preferred. With no plan, or a blank hash, the normalized
    /// source hash is used instead.
    /// </summary>
    public static string ioBindingPlanRef(ExportSnapshot snapshot)
    {
        return snapshot.ioPlanV2Option != null && !string.IsNullOrWhiteSpace(snapshot.ioPlanV2Option.Value.IoBindingSha256) ? snapshot.ioPlanV2Option.Value.IoBindingSha256 : snapshot.normalizedSourceHashValue;
    }

    /// <summary>
    /// Fallback chain: a non-blank string "model_revision" in the enriched JSON, then the source
    /// commit sha, then the revision from metadata rebuilt from the stored raw source, then the
    /// normalized source hash. A non-string "model_revision", such as a number, counts as missing.
    /// </summary>
    public static string modelRevisionOf(ExportSnapshot snapshot)
    {
        var modelRevision = snapshot.enrichedSdfJsonNode["model_revision"] is JsonValue v ? TryToString(v) : "";
        if (!string.IsNullOrWhiteSpace(modelRevision))
        {
            return modelRevision;
        }
        if (!string.IsNullOrWhiteSpace(snapshot.sourceCommitShaValue))
        {
            return snapshot.sourceCommitShaValue;
        }
        var calculatedMetadata = CoreEngine.buildEnrichedSdfMetadata(snapshot.RawSource, snapshot.sdfDocument, snapshot.scanPeriodMsValue);
        return !string.IsNullOrWhiteSpace(calculatedMetadata.ModelRevision) ? calculatedMetadata.ModelRevision : snapshot.normalizedSourceHashValue;
    }

    /// <summary>
    /// GetValue&lt;string&gt; throws when the value holds another type, such as a number or
    /// boolean. That case becomes "", which modelRevisionOf treats as absent.
    /// </summary>
    static string TryToString(JsonValue v)
    {
        try { return v.GetValue<string>(); } catch { return ""; }
    }

    /// <summary>
    /// Returns four pairs in a fixed order: model_revision, io_binding_plan_ref, target_profile,
    /// evidence_revision. The evidence value joins the build commit and the request hash with a
    /// colon, so build commit "abc1" gives "abc1:" followed by the hash. Without a build commit it
    /// is the hash alone. A blank target profile gets the fixed default.
    /// </summary>
    public static FSharpList<Tuple<string, string>> projectionHeaderPairs(ExportSnapshot snapshot, string targetProfile)
    {
        var mr = modelRevisionOf(snapshot);
        var evidence = !string.IsNullOrWhiteSpace(snapshot.buildCommitValue) ? snapshot.buildCommitValue + ":" + snapshot.exactRequestSha256Value : snapshot.exactRequestSha256Value;
        var profile = string.IsNullOrWhiteSpace(targetProfile) ? "MELRONOR-EXPORT/1" : targetProfile;
        return FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("model_revision", mr), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("io_binding_plan_ref", ioBindingPlanRef(snapshot)), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("target_profile", profile), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("evidence_revision", evidence), FSharpList<Tuple<string, string>>.Empty))));
    }

    public static FSharpResult<ExportSnapshot, FSharpList<ExportDiagnostic>> build(SnapshotInput input)
    {
        var rawSource = input.RawSource != null ? input.RawSource : "";
        // Any U+FEFF is rejected, not only a leading one, and the check runs on the raw text
        // before normalization.
        if (rawSource.Contains('\uFEFF'))
        {
            return FSharpResult<ExportSnapshot, FSharpList<ExportDiagnostic>>.NewError(FSharpList<ExportDiagnostic>.Cons(new ExportDiagnostic("DS2-E001", 422, "snapshot", "source", "UTF-8 BOM is not allowed in DSL source."), FSharpList<ExportDiagnostic>.Empty));
        }
        var normalized = SnapshotBuilder.normalizeSource(rawSource);
        // Checked after normalization, so a source made only of spaces and line breaks fails here.
        if (string.IsNullOrWhiteSpace(normalized))
        {
            return FSharpResult<ExportSnapshot, FSharpList<ExportDiagnostic>>.NewError(FSharpList<ExportDiagnostic>.Cons(new ExportDiagnostic("EXPORT-E422_EMPTY_SOURCE", 422, "snapshot", "source", "내보낼 DSL 원문이 비어 있습니다."), FSharpList<ExportDiagnostic>.Empty));
        }
        // Parsing uses the normalized text, while buildFromCompiled reads the raw source from the
        // input again.
        return BuildFromSource(input, normalized, null);
    }

    /// <summary>
    /// Parses, treats any diagnostic of severity "error" as fatal, lowers to IR and builds the
    /// snapshot. Every exception thrown in these steps becomes an error result. Warnings do not
    /// block the build.
    /// </summary>
    internal static FSharpResult<ExportSnapshot, FSharpList<ExportDiagnostic>> BuildFromSource(SnapshotInput input, string normalized, Microsoft.FSharp.Core.Unit unitVar)
    {
        // Clamped so that a scan period of 0 or -5 lowers with 1.
        var scanMs = Math.Max(1, input.ScanPeriodMs);
        try
        {
            var parsed = CoreEngine.parseAndAnalyzeDs2(normalized);
            var sdf = parsed.Item1;
            var diags = parsed.Item2;
            var errors = ListModule.Filter(ErrorSeverityFilter.ErrorSeverityFilterInstance, diags);
            // A non-null tail means the filtered list is non-empty.
            if (errors.TailOrNull != null)
            {
                return FSharpResult<ExportSnapshot, FSharpList<ExportDiagnostic>>.NewError(ListModule.Map(StaticDiagnosticMapper.StaticDiagnosticMapperInstance, errors));
            }
            var ir = IrLowering.lowerSdfToIr(sdf, scanMs);
            var snap = buildFromCompiled(input, sdf, ir);
            return FSharpResult<ExportSnapshot, FSharpList<ExportDiagnostic>>.NewOk(snap);
        }
        catch (Exception ex)
        {
            // Syntax errors keep their own code and message. A validation exception with an empty
            // diagnostic list falls through to the generic compile-failed diagnostic, as does any
            // other exception.
            if (ex is Ds2SyntaxException s)
            {
                var m = s.message;
                var c = s.code;
                return FSharpResult<ExportSnapshot, FSharpList<ExportDiagnostic>>.NewError(FSharpList<ExportDiagnostic>.Cons(new ExportDiagnostic(c, 422, "snapshot", "source", m), FSharpList<ExportDiagnostic>.Empty));
            }
            if (ex is Ds2StaticValidationException v && v.diagnostics.TailOrNull != null)
            {
                var diags = v.diagnostics;
                return FSharpResult<ExportSnapshot, FSharpList<ExportDiagnostic>>.NewError(ListModule.Map(StaticValidationExceptionMapper.StaticValidationExceptionMapperInstance, diags));
            }
            return FSharpResult<ExportSnapshot, FSharpList<ExportDiagnostic>>.NewError(FSharpList<ExportDiagnostic>.Cons(new ExportDiagnostic("EXPORT-E422_COMPILE_FAILED", 422, "snapshot", "source", ex.Message), FSharpList<ExportDiagnostic>.Empty));
        }
    }

    /// <summary>
    /// Request record with structural equality and hashing over all six fields. String fields may
    /// be null, and build and buildFromCompiled turn the null raw source and commit strings into
    /// "".
    /// </summary>
    [Serializable]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SnapshotInput : IEquatable<SnapshotInput>, System.Collections.IStructuralEquatable
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string rawSourceText;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string RawSource
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return rawSourceText;
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal Microsoft.FSharp.Core.FSharpOption<string> documentStemOption;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public Microsoft.FSharp.Core.FSharpOption<string> DocumentStemOpt
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return documentStemOption;
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int scanPeriod;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public int ScanPeriodMs
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return scanPeriod;
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string sourceCommit;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public string SourceCommitSha
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return sourceCommit;
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string buildCommitSha;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public string BuildCommit
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return buildCommitSha;
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal Microsoft.FSharp.Core.FSharpOption<JsonObject> enrichedJsonOption;

        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public Microsoft.FSharp.Core.FSharpOption<JsonObject> EnrichedSdfJsonOpt
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return enrichedJsonOption;
            }
        }

        [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SnapshotInput))]
        public SnapshotInput(string rawSource, Microsoft.FSharp.Core.FSharpOption<string> documentStemOpt, int scanPeriodMs, string sourceCommitSha, string buildCommit, Microsoft.FSharp.Core.FSharpOption<JsonObject> enrichedSdfJsonOpt)
        {
            rawSourceText = rawSource;
            documentStemOption = documentStemOpt;
            scanPeriod = scanPeriodMs;
            sourceCommit = sourceCommitSha;
            buildCommitSha = buildCommit;
            enrichedJsonOption = enrichedSdfJsonOpt;
        }

        public override string ToString()
        {
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<SnapshotInput, string>, Microsoft.FSharp.Core.Unit, string, string, SnapshotInput>("%+A")).Invoke(this);
        }

        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            return this != null ? ComputeInputHash(comp, this, null) : 0;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Stops at the first differing field. The supplied comparer is used only for the two
        /// option fields; strings use plain equality.
        /// </summary>
        public bool Equals(SnapshotInput obj, System.Collections.IEqualityComparer comp)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj != null && string.Equals(rawSourceText, obj.rawSourceText) && Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, documentStemOption, obj.documentStemOption) && (scanPeriod == obj.scanPeriod) && string.Equals(sourceCommit, obj.sourceCommit) && string.Equals(buildCommitSha, obj.buildCommitSha))
            {
                return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, enrichedJsonOption, obj.enrichedJsonOption);
            }
            return false;
        }

        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            return obj is SnapshotInput && Equals((SnapshotInput)obj, comp);
        }

        /// <summary>
        /// Same field checks as the comparer overload, but the options use F# generic equality
        /// instead of a supplied comparer.
        /// </summary>
        public bool Equals(SnapshotInput obj)
        {
            if (this == null)
            {
                return obj == null;
            }
            return obj != null && string.Equals(rawSourceText, obj.rawSourceText) && Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(documentStemOption, obj.documentStemOption) && (scanPeriod == obj.scanPeriod) && string.Equals(sourceCommit, obj.sourceCommit) && string.Equals(buildCommitSha, obj.buildCommitSha) && Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(enrichedJsonOption, obj.enrichedJsonOption);
        }

        public sealed override bool Equals(object obj)
        {
            return obj is SnapshotInput && Equals((SnapshotInput)obj);
        }
    }

    /// <summary>
    /// Pairs each work with its logic id for Map.ofList, dropping works whose logic id is null or
    /// whitespace.
    /// </summary>
    [Serializable]
    internal sealed class WorkLogicIdSelector : Microsoft.FSharp.Core.FSharpFunc<IrWork, Microsoft.FSharp.Core.FSharpOption<Tuple<string, IrWork>>>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal WorkLogicIdSelector()
        {
        }

        public override Microsoft.FSharp.Core.FSharpOption<Tuple<string, IrWork>> Invoke(IrWork w)
        {
            if (string.IsNullOrWhiteSpace(w.MintedIds.LogicId))
            {
                return null;
            }
            return Microsoft.FSharp.Core.FSharpOption<Tuple<string, IrWork>>.Some(new Tuple<string, IrWork>(w.MintedIds.LogicId, w));
        }

        internal static readonly WorkLogicIdSelector WorkLogicIdSelectorInstance = new WorkLogicIdSelector();
    }

    /// <summary>
    /// A writer matches when its work uid equals the captured logic id, compared ordinally and
    /// case-sensitively.
    /// </summary>
    [Serializable]
    internal sealed class WriterLogicIdMatcher : Microsoft.FSharp.Core.FSharpFunc<IoChannelWriterSpecV2, bool>
    {
        public string logicId;

        [System.Diagnostics.DebuggerNonUserCode]
        internal WriterLogicIdMatcher(string logicId)
        {
            this.logicId = logicId;
        }

        public override bool Invoke(IoChannelWriterSpecV2 writer)
        {
            return string.Equals(writer.WriterWorkUid, logicId);
        }
    }

    [Serializable]
    internal sealed class NonBlankAddressFilter : Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal NonBlankAddressFilter()
        {
        }

        public override bool Invoke(string addr)
        {
            return !string.IsNullOrWhiteSpace(addr);
        }

        internal static readonly NonBlankAddressFilter NonBlankAddressFilterInstance = new NonBlankAddressFilter();
    }

    /// <summary>
    /// The PLC address wins. The plant channel is used only when the PLC address is None, and if
    /// both are None, ListModule.Choose drops the channel.
    /// </summary>
    [Serializable]
    internal sealed class PlcOrPlantAddressSelector : Microsoft.FSharp.Core.FSharpFunc<IoChannelBindingV2, Microsoft.FSharp.Core.FSharpOption<string>>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal PlcOrPlantAddressSelector()
        {
        }

        public override Microsoft.FSharp.Core.FSharpOption<string> Invoke(IoChannelBindingV2 channel)
        {
            var plc = channel.PlcAddressOpt;
            var plant = channel.PlantChannel;
            if (plc != null)
            {
                return plc;
            }
            return plant;
        }

        internal static readonly PlcOrPlantAddressSelector PlcOrPlantAddressSelectorInstance = new PlcOrPlantAddressSelector();
    }

    /// <summary>
    /// The direction check runs first, so the path and writer tests run only on channels of the
    /// captured direction.
    /// </summary>
    [Serializable]
    internal sealed class ChannelDirectionMatcher : Microsoft.FSharp.Core.FSharpFunc<IoChannelBindingV2, bool>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string logicId;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string qualified;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string workQualified;

        public IoDirectionV2 direction;

        [System.Diagnostics.DebuggerNonUserCode]
        internal ChannelDirectionMatcher(string logicId, string qualified, string workQualified, IoDirectionV2 direction)
        {
            this.logicId = logicId;
            this.qualified = qualified;
            this.workQualified = workQualified;
            this.direction = direction;
        }

        public override bool Invoke(IoChannelBindingV2 channel)
        {
            return channel.Direction.Equals(direction, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer) && ChannelMatchesPath(logicId, qualified, workQualified, channel);
        }
    }

    /// <summary>
    /// Keeps merged input addresses starting with "%". The output filter below applies the same
    /// test to outputs.
    /// </summary>
    [Serializable]
    internal sealed class PhysicalInputAddressFilter : Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal PhysicalInputAddressFilter()
        {
        }

        public override bool Invoke(string address)
        {
            return isPhysicalAddress(address);
        }

        internal static readonly PhysicalInputAddressFilter PhysicalInputAddressFilterInstance = new PhysicalInputAddressFilter();
    }

    [Serializable]
    internal sealed class PhysicalOutputAddressFilter : Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal PhysicalOutputAddressFilter()
        {
        }

        public override bool Invoke(string address)
        {
            return isPhysicalAddress(address);
        }

        internal static readonly PhysicalOutputAddressFilter PhysicalOutputAddressFilterInstance = new PhysicalOutputAddressFilter();
    }

    [Serializable]
    internal sealed class Minted4IdRowMapper : Microsoft.FSharp.Core.FSharpFunc<Minted4IdBundle, Minted4IdRow>
    {
        public Microsoft.FSharp.Collections.FSharpList<IoChannelBindingV2> channels;

        public Microsoft.FSharp.Collections.FSharpMap<string, Tuple<Microsoft.FSharp.Collections.FSharpList<string>, Microsoft.FSharp.Collections.FSharpList<string>>> workIo;

        public Microsoft.FSharp.Collections.FSharpMap<string, IrWork> workByLogicId;

        [System.Diagnostics.DebuggerNonUserCode]
        internal Minted4IdRowMapper(Microsoft.FSharp.Collections.FSharpList<IoChannelBindingV2> channels, Microsoft.FSharp.Collections.FSharpMap<string, Tuple<Microsoft.FSharp.Collections.FSharpList<string>, Microsoft.FSharp.Collections.FSharpList<string>>> workIo, Microsoft.FSharp.Collections.FSharpMap<string, IrWork> workByLogicId)
        {
            this.channels = channels;
            this.workIo = workIo;
            this.workByLogicId = workByLogicId;
        }

        /// <summary>
        /// MapModule.Find throws when a logic id present in workIo has no entry in workByLogicId,
        /// so the two maps must agree on keys. Addresses from matching channels come first, then
        /// the work-bound ones. Duplicates are removed, keeping the first occurrence.
        /// </summary>
        public override Minted4IdRow Invoke(Minted4IdBundle bundle)
        {
            var logicId = bundle.LogicId != null ? bundle.LogicId : "";
            var logicalAddr = bundle.QualifiedName != null ? bundle.QualifiedName : "";
            var opt = MapModule.TryFind(logicId, workIo);
            Microsoft.FSharp.Core.FSharpOption<Tuple<IrWork, Tuple<FSharpList<string>, FSharpList<string>>>> result;
            if (opt != null)
            {
                result = Microsoft.FSharp.Core.FSharpOption<Tuple<IrWork, Tuple<FSharpList<string>, FSharpList<string>>>>.Some(new Tuple<IrWork, Tuple<FSharpList<string>, FSharpList<string>>>(MapModule.Find(logicId, workByLogicId), opt.Value));
            }
            else
            {
                result = null;
            }

            string workQualified;
            if (result != null)
            {
                workQualified = result.Value.Item1.QualifiedId;
            }
            else
            {
                workQualified = "";
            }

            FSharpList<string> inputArray;
            FSharpList<string> outputArray;
            if (result != null)
            {
                inputArray = result.Value.Item2.Item1;
                outputArray = result.Value.Item2.Item2;
            }
            else
            {
                inputArray = FSharpList<string>.Empty;
                outputArray = FSharpList<string>.Empty;
            }

            var inputList = CollectChannelAddresses(channels, logicId, logicalAddr, workQualified, IoDirectionV2.IoDirInput);
            var outputList = CollectChannelAddresses(channels, logicId, logicalAddr, workQualified, IoDirectionV2.IoDirOutput);
            var mergedInputs = ListModule.Distinct(ListModule.Append(inputList, inputArray));
            var mergedOutputs = ListModule.Distinct(ListModule.Append(outputList, outputArray));
            // The stage looks at every merged address, but the row lists only those starting with
            // "%". With merged inputs ["Plant.A"] and no outputs, the stage is PHYSICAL and both
            // lists are empty.
            var stage = mergedInputs.IsEmpty && mergedOutputs.IsEmpty ? "LOGICAL" : "PHYSICAL";
            return new Minted4IdRow(logicId, logicalAddr, string.IsNullOrWhiteSpace(bundle.AssetId) ? null : Microsoft.FSharp.Core.FSharpOption<string>.Some(bundle.AssetId), stage, ListModule.Filter(PhysicalInputAddressFilter.PhysicalInputAddressFilterInstance, mergedInputs), ListModule.Filter(PhysicalOutputAddressFilter.PhysicalOutputAddressFilterInstance, mergedOutputs));
        }
    }

    /// <summary>
    /// Thunk behind the snapshot's lazy vendor program. It lowers the captured document and IR when
    /// the lazy value is first forced.
    /// </summary>
    [Serializable]
    internal sealed class VendorUserFbProgramFactory : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, VendorUserFbProgram>
    {
        public SdfDocument sdf;

        public ControlProjectIr ir;

        [System.Diagnostics.DebuggerNonUserCode]
        internal VendorUserFbProgramFactory(SdfDocument sdf, ControlProjectIr ir)
        {
            this.sdf = sdf;
            this.ir = ir;
        }

        public override VendorUserFbProgram Invoke(Microsoft.FSharp.Core.Unit unitVar)
        {
            return VendorUserFbIr.lower(FSharpOption<SdfDocument>.Some(sdf), ir);
        }
    }

    /// <summary>
    /// Compiles from the normalized text, not the raw one, using the IR's scan period.
    /// </summary>
    [Serializable]
    internal sealed class PlcProgramJsonFactory : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, JsonObject>
    {
        public ControlProjectIr ir;

        public string normalized;

        [System.Diagnostics.DebuggerNonUserCode]
        internal PlcProgramJsonFactory(ControlProjectIr ir, string normalized)
        {
            this.ir = ir;
            this.normalized = normalized;
        }

        public override JsonObject Invoke(Microsoft.FSharp.Core.Unit unitVar)
        {
            return PlcProgram.compile(normalized, ir.ScanPeriodMs);
        }
    }

    /// <summary>
    /// Case-insensitive, so "Error" and "ERROR" also block the build.
    /// </summary>
    [Serializable]
    internal sealed class ErrorSeverityFilter : Microsoft.FSharp.Core.FSharpFunc<Diagnostic, bool>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal ErrorSeverityFilter()
        {
        }

        public override bool Invoke(Diagnostic d)
        {
            return d.Severity.Equals("error", StringComparison.OrdinalIgnoreCase);
        }

        internal static readonly ErrorSeverityFilter ErrorSeverityFilterInstance = new ErrorSeverityFilter();
    }

    /// <summary>
    /// Keeps the original code only as a message prefix: code "X1" with message "bad" gives "X1:
    /// bad".
    /// </summary>
    [Serializable]
    internal sealed class StaticDiagnosticMapper : Microsoft.FSharp.Core.FSharpFunc<Diagnostic, ExportDiagnostic>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal StaticDiagnosticMapper()
        {
        }

        public override ExportDiagnostic Invoke(Diagnostic d)
        {
            return new ExportDiagnostic("EXPORT-E422_STATIC_VALIDATION", 422, "snapshot", "source", d.Code + ": " + d.Message);
        }

        internal static readonly StaticDiagnosticMapper StaticDiagnosticMapperInstance = new StaticDiagnosticMapper();
    }

    /// <summary>
    /// Gives thrown validation diagnostics the same shape as StaticDiagnosticMapper, so both routes
    /// report the same code.
    /// </summary>
    [Serializable]
    internal sealed class StaticValidationExceptionMapper : Microsoft.FSharp.Core.FSharpFunc<Diagnostic, ExportDiagnostic>
    {
        [System.Diagnostics.DebuggerNonUserCode]
        internal StaticValidationExceptionMapper()
        {
        }

        public override ExportDiagnostic Invoke(Diagnostic d)
        {
            return new ExportDiagnostic("EXPORT-E422_STATIC_VALIDATION", 422, "snapshot", "source", d.Code + ": " + d.Message);
        }

        internal static readonly StaticValidationExceptionMapper StaticValidationExceptionMapperInstance = new StaticValidationExceptionMapper();
    }
}
