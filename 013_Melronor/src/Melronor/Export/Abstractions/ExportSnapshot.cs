/*
 * Bundles, in one record-shaped object with readonly fields, everything an export run keeps to
 * rebuild a sealed artifact set: the source text in three forms, the hash, commit and seal
 * strings, the SDF document and its enriched JSON, the IR, the I/O plan and channel lists, the
 * minted rows, naming and timing values, and two deferred builds. The constructor only stores what
 * it is handed, so any agreement between the sources and their hashes is up to the caller.
 * Equality checks leading string fields ordinally and hands the rest to
 * AddressParsing.ExportComparison, which also supplies the hash code.
 */
namespace Melronor.Export.Abstractions
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Text.Json.Nodes;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using Melronor.Codegen;
    using Melronor.Core;
    using Melronor.Ir;

    /// <summary>Exact inputs needed to reconstruct a sealed export artifact set.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ExportSnapshot : IEquatable<ExportSnapshot>, IStructuralEquatable
    {
        /// <summary>
        /// The three source forms are kept side by side; both Equals overloads compare rawSource
        /// first and normalizedSource second, so a difference in either ends the comparison before
        /// any helper runs.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string rawSource;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string normalizedSource;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string canonicalSource;
        /// <summary>
        /// Held exactly as passed in; nothing here computes or checks these hash and commit strings
        /// against the source fields. The typed Equals compares them ordinally, case included, so
        /// the same digest in upper and lower case counts as different.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string exactRequestSha256Value;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string normalizedSourceHashValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string sourceCommitShaValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string buildCommitValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string sealDigestValue;
        /// <summary>
        /// Stored by reference with no copy, and JsonObject is a mutable node, so a change made
        /// through EnrichedSdfJson by any holder is visible to every other holder of this snapshot.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly SdfDocument sdfDocument;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly JsonObject enrichedSdfJsonNode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly ControlProjectIr controlProjectIr;
        /// <summary>
        /// May be None, which FSharpOption represents as null, so read it through IsSome or IsNone
        /// rather than dereferencing IoPlanV2 directly.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpOption<IoBindingPlanV2> ioPlanV2Option;
        /// <summary>
        /// FSharpList values are immutable; an empty list is FSharpList.Empty rather than null when
        /// built through the F# list API.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpList<IoChannelBindingV2> typedChannelList;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpList<Minted4IdRow> minted4IdRowList;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string documentStemValue;
        /// <summary>
        /// Kept as any int; the constructor applies no range check, so zero or negative periods
        /// pass through unchanged.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int scanPeriodMsValue;
        /// <summary>
        /// The snapshot stores the Lazy wrappers themselves, so building a snapshot never runs
        /// their factories; the work happens on the first read of Value, and the result is cached
        /// inside that Lazy and shared by every holder of this snapshot.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly Lazy<VendorUserFbProgram> vendorUserFbProgramLazyValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly Lazy<JsonObject> canonicalPlcCompiledLazyValue;

        /// <summary>Original request source.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string RawSource => rawSource;

        /// <summary>Normalized source.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string NormalizedSource => normalizedSource;

        /// <summary>Canonical source.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string CanonicalSource => canonicalSource;

        /// <summary>SHA-256 of the exact uploaded source.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string ExactRequestSha256 => exactRequestSha256Value;

        /// <summary>Hash of the normalized source.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string NormalizedSourceHash => normalizedSourceHashValue;

        /// <summary>Source commit SHA.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public string SourceCommitSha => sourceCommitShaValue;

        /// <summary>Build commit.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public string BuildCommit => buildCommitValue;

        /// <summary>Export seal digest.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public string SealDigest => sealDigestValue;

        /// <summary>SDF document.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public SdfDocument Sdf => sdfDocument;

        /// <summary>Enriched SDF JSON.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public JsonObject EnrichedSdfJson => enrichedSdfJsonNode;

        /// <summary>Control-project IR.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public ControlProjectIr Ir => controlProjectIr;

        /// <summary>I/O binding plan, if present.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public FSharpOption<IoBindingPlanV2> IoPlanV2 => ioPlanV2Option;

        /// <summary>Typed channel bindings.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public FSharpList<IoChannelBindingV2> TypedChannels => typedChannelList;

        /// <summary>Minted 4ID rows.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 13)]
        public FSharpList<Minted4IdRow> Minted4Ids => minted4IdRowList;

        /// <summary>Document stem.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 14)]
        public string DocumentStem => documentStemValue;

        /// <summary>Scan period in milliseconds.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 15)]
        public int ScanPeriodMs => scanPeriodMsValue;

        /// <summary>Lazily built vendor user FB program.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 16)]
        public Lazy<VendorUserFbProgram> VendorUserFbProgramLazy => vendorUserFbProgramLazyValue;

        /// <summary>Lazily built canonical compiled PLC JSON.</summary>
        [CompilationMapping(SourceConstructFlags.Field, 17)]
        public Lazy<JsonObject> CanonicalPlcCompiledLazy => canonicalPlcCompiledLazyValue;

        /// <summary>Creates an export snapshot.</summary>
        [DynamicDependency(
            DynamicallyAccessedMemberTypes.PublicFields |
            DynamicallyAccessedMemberTypes.NonPublicFields |
            DynamicallyAccessedMemberTypes.PublicProperties |
            DynamicallyAccessedMemberTypes.NonPublicProperties,
            typeof(ExportSnapshot))]
        public ExportSnapshot(
            string rawSource,
            string normalizedSource,
            string canonicalSource,
            string exactRequestSha256,
            string normalizedSourceHash,
            string sourceCommitSha,
            string buildCommit,
            string sealDigest,
            SdfDocument sdf,
            JsonObject enrichedSdfJson,
            ControlProjectIr ir,
            FSharpOption<IoBindingPlanV2> ioPlanV2,
            FSharpList<IoChannelBindingV2> typedChannels,
            FSharpList<Minted4IdRow> minted4Ids,
            string documentStem,
            int scanPeriodMs,
            Lazy<VendorUserFbProgram> vendorUserFbProgramLazy,
            Lazy<JsonObject> canonicalPlcCompiledLazy)
        {
            // Each assignment copies the argument as is: no null checks, no validation and no
            // defensive copies of the JSON node, lists or Lazy values.
            this.rawSource = rawSource;
            this.normalizedSource = normalizedSource;
            this.canonicalSource = canonicalSource;
            this.exactRequestSha256Value = exactRequestSha256;
            this.normalizedSourceHashValue = normalizedSourceHash;
            this.sourceCommitShaValue = sourceCommitSha;
            this.buildCommitValue = buildCommit;
            this.sealDigestValue = sealDigest;
            this.sdfDocument = sdf;
            this.enrichedSdfJsonNode = enrichedSdfJson;
            this.controlProjectIr = ir;
            this.ioPlanV2Option = ioPlanV2;
            this.typedChannelList = typedChannels;
            this.minted4IdRowList = minted4Ids;
            this.documentStemValue = documentStem;
            this.scanPeriodMsValue = scanPeriodMs;
            this.vendorUserFbProgramLazyValue = vendorUserFbProgramLazy;
            this.canonicalPlcCompiledLazyValue = canonicalPlcCompiledLazy;
        }

        /// <inheritdoc/>
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ExportSnapshot, string>, Unit, string, string, ExportSnapshot>("%+A")).Invoke(this);

        /// <inheritdoc/>
        public int GetHashCode(IEqualityComparer comp)
        {
            // Hashing is computed entirely by the helper, which receives the caller's comparer so
            // structural collections can hash nested values their own way.
            if (this != null)
            {
                return AddressParsing.ExportComparison.HashExportSnapshot(comp, this, null);
            }
            return 0;
        }

        /// <inheritdoc/>
        public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <inheritdoc/>
        public bool Equals(ExportSnapshot obj, IEqualityComparer comp)
        {
            // Only the two leading source strings are compared here, ordinally via string.Equals;
            // every other field is left to ExportSnapshotFieldsEqual together with the supplied
            // comparer.
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.rawSource, obj.rawSource))
                    {
                        if (string.Equals(this.normalizedSource, obj.normalizedSource))
                        {
                            return AddressParsing.ExportComparison.ExportSnapshotFieldsEqual(this, obj, comp, null);
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            // Reached only when this is null, so the result is true just when obj is null too.
            return !(obj != null);
        }

        /// <inheritdoc/>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            // The as-cast turns both null and objects of other types into null, so such calls
            // return false without ever consulting comp.
            ExportSnapshot other;
            other = obj as ExportSnapshot;
            if (other != null)
            {
                return this.Equals(other, comp);
            }
            return false;
        }

        /// <inheritdoc/>
        public bool Equals(ExportSnapshot obj)
        {
            // Compares the eight string fields in declaration order, stopping at the first ordinal
            // mismatch. For example, two snapshots with identical sources, hashes and commits but
            // different SealDigest values fail at the seal check and never reach
            // ExportSnapshotEquals.
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.rawSource, obj.rawSource))
                    {
                        if (string.Equals(this.normalizedSource, obj.normalizedSource))
                        {
                            if (string.Equals(this.canonicalSource, obj.canonicalSource))
                            {
                                if (string.Equals(this.exactRequestSha256Value, obj.exactRequestSha256Value))
                                {
                                    if (string.Equals(this.normalizedSourceHashValue, obj.normalizedSourceHashValue))
                                    {
                                        if (string.Equals(this.sourceCommitShaValue, obj.sourceCommitShaValue))
                                        {
                                            if (string.Equals(this.buildCommitValue, obj.buildCommitValue))
                                            {
                                                if (string.Equals(this.sealDigestValue, obj.sealDigestValue))
                                                {
                                                    // The non-string fields are judged by this helper,
                                                    // which takes no comparer, unlike the path used by
                                                    // the IEqualityComparer overload.
                                                    return AddressParsing.ExportComparison.ExportSnapshotEquals(this, obj, null);
                                                }
                                                return false;
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return !(obj != null);
        }

        /// <inheritdoc/>
        public sealed override bool Equals(object obj)
        {
            // Routes through the typed Equals rather than the comparer overload, so object-based
            // equality uses the full eight-string check before the helper.
            ExportSnapshot other;
            other = obj as ExportSnapshot;
            if (other != null)
            {
                return this.Equals(other);
            }
            return false;
        }
    }
}
