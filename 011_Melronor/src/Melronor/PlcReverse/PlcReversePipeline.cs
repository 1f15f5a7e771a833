/*
 * Converts a PLC project, from uploaded files or a local path, into a set of reverse-engineered
 * artifacts: classified bits, a capped causal graph, CSV rows, I/O tag pairs, error tags, quality
 * and gap reports, the mapper config in force, DS#2 text, an asset package and SVG ladder
 * drawings. convertUploadedFiles and convertLocalPath ingest through UnifiedPlcIngestor and pass
 * the ingested project to runPipelineCore. runPipelineCore calls BuildPipelineArtifacts for the
 * middle stages, then builds the package and drawings and packs everything into a
 * PlcReverseResult. toSummaryJsonNode reads that result back into a JSON object. Most
 * serialization goes through the process-wide JsonOptionsOverride, so changing it affects every
 * later call. The three record types carry structural equality and hashing over all of their
 * fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.PlcReverse.Classifier;
using Melronor.PlcReverse.Exporters;
using Melronor.PlcReverse.Graph;
using Melronor.PlcReverse.Ingestion;
using Melronor.PlcReverse.Ir;
using Melronor.PlcReverse.Logic;
using Melronor.PlcReverse.Mapper;
using Melronor.PlcReverse.Quality;
using Melronor.PlcReverse.Svg;
using static Melronor.PlcReverse.Exporters.Ds2CsvEmitter;
using static Melronor.PlcReverse.Exporters.Ds2V2Emitter;
using static Melronor.PlcReverse.Exporters.IoTagSidecarEmitter;
using static Melronor.PlcReverse.Exporters.PlcToAasxEngine;
using static Melronor.PlcReverse.Ingestion.UnifiedPlcIngestor;
using static Melronor.PlcReverse.Quality.GapReport;

namespace Melronor.PlcReverse
{
    [RequireQualifiedAccess]
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class PlcReversePipeline
    {
        /// <summary>
        /// Immutable option set for one conversion, read at several stages. vendorHint goes to the
        /// ingestor, projectName and extractionMode shape the graph, mapperConfigJson selects the
        /// config, splitDevices goes to the package builder, and the two max values bound the
        /// ladder drawings. Default gives the usual starting point. Equality, hashing and ordering
        /// cover all seven fields.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class PlcReverseOptions : IEquatable<PlcReverseOptions>, IStructuralEquatable, IComparable<PlcReverseOptions>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Passed unchanged to the ingestor as its vendor hint; Default uses "auto".
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal string vendorHint;
            /// <summary>
            /// F# option, so null means None. runPipelineCore uses the value only when it is Some
            /// and not blank, and trims it first.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal FSharpOption<string> projectName;
            /// <summary>
            /// Chooses the arrow and node caps through ExtractionModeModule.limits, names the mode
            /// in the cap warning and is stored inside the built CausalGraph.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal ExtractionMode extractionMode;
            /// <summary>
            /// When Some, this JSON is parsed and used instead of any sidecar config. When None, or
            /// when parsing yields None, the sidecar beside the first detected file is loaded.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal FSharpOption<string> mapperConfigJson;
            /// <summary>
            /// Read only by PlcToAasxEngine.buildWithSdf in runPipelineCore.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal bool splitDevices;
            /// <summary>
            /// Zero or less turns the ladder drawings off. Otherwise the first N units in ingestion
            /// order are drawn, including units that have no rungs.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal int maxSvgPous;
            /// <summary>
            /// SvgPouBuilder raises values below 1 to 1, so every drawn unit shows at least one
            /// rung when it has any.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal int maxSvgRungsPerPou;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public string VendorHint
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.vendorHint;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public FSharpOption<string> ProjectName
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.projectName;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public ExtractionMode ExtractionMode
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.extractionMode;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public FSharpOption<string> MapperConfigJson
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.mapperConfigJson;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4)]
            public bool SplitDevices
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.splitDevices;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5)]
            public int MaxSvgPous
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.maxSvgPous;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 6)]
            public int MaxSvgRungsPerPou
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.maxSvgRungsPerPou;
                }
            }

            /// <summary>
            /// Stores the values exactly as given, with no checks. Negative or zero limits are
            /// accepted here and handled downstream, as the field comments describe.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlcReverseOptions))]
            public PlcReverseOptions(string vendorHint, FSharpOption<string> projectName, ExtractionMode extractionMode, FSharpOption<string> mapperConfigJson, bool splitDevices, int maxSvgPous, int maxSvgRungsPerPou)
            {
                this.vendorHint = vendorHint;
                this.projectName = projectName;
                this.extractionMode = extractionMode;
                this.mapperConfigJson = mapperConfigJson;
                this.splitDevices = splitDevices;
                this.maxSvgPous = maxSvgPous;
                this.maxSvgRungsPerPou = maxSvgRungsPerPou;
            }

            /// <summary>
            /// "%+A" is F#'s structured format, which prints the record with its field names and
            /// values.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlcReverseOptions, string>>(new PrintfFormat<FSharpFunc<PlcReverseOptions, string>, Unit, string, string, PlcReverseOptions>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by vendor hint (ordinal), then project name, then extraction mode. Only a
            /// negative mode result returns here. A zero or positive result goes to
            /// CompareOptionsTail, which compares the mode again and then the remaining fields.
            /// </summary>
            public int CompareTo(PlcReverseOptions obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        // Ordinal comparison of UTF-16 code units, so "Auto" sorts before "auto"
                        // because 'A' (65) is below 'a' (97).
                        int num = string.CompareOrdinal(this.vendorHint, obj.vendorHint);
                        if (num != 0) return num;
                        // F# generic comparison on options orders None (null) before any Some, and
                        // two Some values by their strings.
                        int num1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, this.projectName, obj.projectName);
                        if (num1 != 0) return num1;
                        int num2 = this.extractionMode.CompareTo((object)obj.extractionMode, LanguagePrimitives.GenericComparer);
                        if (num2 < 0) return num2;
                        return PlcReversePipeline.CompareOptionsTail(LanguagePrimitives.GenericComparer, this, obj, null);
                    }
                    // Any instance sorts after a null argument.
                    return 1;
                }
                return obj != null ? -1 : 0;
            }

            /// <summary>
            /// The cast throws InvalidCastException for a non-null object of another type; a null
            /// argument is cast to null and yields 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return this.CompareTo((PlcReverseOptions)obj);
            }

            /// <summary>
            /// Comparer-based overload used by F# structural comparison. Unlike
            /// CompareTo(PlcReverseOptions), it compares the extraction mode only once, inside
            /// CompareOptionsTail, with the supplied comparer. The field order is the same, so both
            /// overloads agree on which fields decide.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                PlcReverseOptions obj1 = (PlcReverseOptions)obj;
                if (this != null)
                {
                    if (obj1 != null)
                    {
                        int num = string.CompareOrdinal(this.vendorHint, obj1.vendorHint);
                        if (num != 0) return num;
                        int num1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, this.projectName, obj1.projectName);
                        if (num1 != 0) return num1;
                        return PlcReversePipeline.CompareOptionsTail(comp, this, obj1, null);
                    }
                    return 1;
                }
                return obj1 != null ? -1 : 0;
            }

            /// <summary>
            /// Delegates to HashPlcReverseOptions, which folds all seven fields with the supplied
            /// comparer.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                    return PlcReversePipeline.HashPlcReverseOptions(comp, this, null);
                return 0;
            }

            /// <summary>
            /// Uses the F# generic equality comparer, so the hash agrees with
            /// Equals(PlcReverseOptions) over the same seven fields.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Field-by-field equality: the vendor hint by ordinal string equality, the two options
            /// and the mode through the supplied comparer, and the bool and ints by value. The
            /// first mismatch stops the chain.
            /// </summary>
            public bool Equals(PlcReverseOptions obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null && string.Equals(this.vendorHint, obj.vendorHint) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.projectName, obj.projectName) && this.extractionMode.Equals(obj.extractionMode, comp) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.mapperConfigJson, obj.mapperConfigJson) && this.splitDevices == obj.splitDevices && this.maxSvgPous == obj.maxSvgPous && this.maxSvgRungsPerPou == obj.maxSvgRungsPerPou)
                        return true;
                    return false;
                }
                return obj == null;
            }

            /// <summary>
            /// Returns false for null or for an object of any other type without throwing, unlike
            /// CompareTo(object).
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                PlcReverseOptions obj1 = this;
                PlcReverseOptions plcReverseOptions = obj as PlcReverseOptions;
                return plcReverseOptions != null && obj1.Equals(plcReverseOptions, comp);
            }

            /// <summary>
            /// Builds a new instance on each read, so callers may not rely on reference identity;
            /// Equals treats any two Default values as equal. The values are: hint "auto", no
            /// project name, Standard mode, no mapper JSON, device splitting on, 32 units and 40
            /// rungs per unit.
            /// </summary>
            public static PlcReverseOptions Default
            {
                get
                {
                    return new PlcReverseOptions("auto", null, ExtractionMode.Standard, null, true, 32, 40);
                }
            }

            /// <summary>
            /// Same seven fields as the comparer overload, but the options use F# ER equality and
            /// the mode uses its own Equals.
            /// </summary>
            public bool Equals(PlcReverseOptions obj)
            {
                if (this != null)
                {
                    if (obj != null && string.Equals(this.vendorHint, obj.vendorHint) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.projectName, obj.projectName) && this.extractionMode.Equals(obj.extractionMode) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.mapperConfigJson, obj.mapperConfigJson) && this.splitDevices == obj.splitDevices && this.maxSvgPous == obj.maxSvgPous && this.maxSvgRungsPerPou == obj.maxSvgRungsPerPou)
                        return true;
                    return false;
                }
                return obj == null;
            }

            /// <summary>
            /// Type-tested wrapper: null or another type gives false.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                PlcReverseOptions plcReverseOptions = obj as PlcReverseOptions;
                return plcReverseOptions != null && this.Equals(plcReverseOptions);
            }
        }

        /// <summary>
        /// Ladder drawings for one program unit, made by SvgPouBuilder. It holds the unit name, the
        /// full rung count, the number of rungs left out and three SVG texts that label contacts by
        /// symbol name, by address and by comment.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class SvgPouOutput : IEquatable<SvgPouOutput>, IStructuralEquatable, IComparable<SvgPouOutput>, IComparable, IStructuralComparable
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal string pouName;
            /// <summary>
            /// Count of all rungs in the unit, not just the drawn ones.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal int rungCount;
            /// <summary>
            /// Rungs left out of the drawings: rungCount minus the drawn count, never below zero.
            /// For 55 rungs and a limit of 40 this is 15.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal int truncatedRungs;
            /// <summary>
            /// SVG labelled through the address-to-symbol map, or a plain drawing when that map is
            /// empty.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal string svgByName;
            /// <summary>
            /// SVG built from the map that runPipelineCore passes as the address map, or a plain
            /// drawing when that map is empty.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal string svgByAddress;
            /// <summary>
            /// SVG labelled with tag comments. It is built even when the comment map is empty.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal string svgByComment;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public string PouName
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.pouName;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public int RungCount
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.rungCount;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public int TruncatedRungs
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.truncatedRungs;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public string SvgByName
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.svgByName;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4)]
            public string SvgByAddress
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.svgByAddress;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5)]
            public string SvgByComment
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.svgByComment;
                }
            }

            /// <summary>
            /// Stores values as given; SvgPouBuilder guarantees truncatedRungs is not negative.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SvgPouOutput))]
            public SvgPouOutput(string pouName, int rungCount, int truncatedRungs, string svgByName, string svgByAddress, string svgByComment)
            {
                this.pouName = pouName;
                this.rungCount = rungCount;
                this.truncatedRungs = truncatedRungs;
                this.svgByName = svgByName;
                this.svgByAddress = svgByAddress;
                this.svgByComment = svgByComment;
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SvgPouOutput, string>>(new PrintfFormat<FSharpFunc<SvgPouOutput, string>, Unit, string, string, SvgPouOutput>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by unit name (ordinal) first, then hands the remaining fields to
            /// CompareSvgPouOutputGeneric: rung count, truncated count, then the three SVG texts.
            /// </summary>
            public int CompareTo(SvgPouOutput obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int num = string.CompareOrdinal(this.pouName, obj.pouName);
                        if (num != 0) return num;
                        return PlcReversePipeline.CompareSvgPouOutputGeneric(this, obj, null);
                    }
                    return 1;
                }
                return obj != null ? -1 : 0;
            }

            public int CompareTo(object obj)
            {
                return this.CompareTo((SvgPouOutput)obj);
            }

            /// <summary>
            /// The comparer argument is not consulted. All fields are ints or strings compared
            /// ordinally, so this gives the same order as CompareTo(SvgPouOutput).
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                SvgPouOutput obj1 = (SvgPouOutput)obj;
                if (this != null)
                {
                    if (obj1 != null)
                    {
                        int num = string.CompareOrdinal(this.pouName, obj1.pouName);
                        if (num != 0) return num;
                        return PlcReversePipeline.CompareSvgPouOutputOrdinal(this, obj1, null);
                    }
                    return 1;
                }
                return obj1 != null ? -1 : 0;
            }

            /// <summary>
            /// The comparer is not passed on; HashSvgPouOutput hashes the strings and ints
            /// directly.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                    return PlcReversePipeline.HashSvgPouOutput(this, null);
                return 0;
            }

            public sealed override int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// The comparer is unused here too. Strings are compared with ordinal string.Equals, so
            /// two outputs match only when all six fields are identical.
            /// </summary>
            public bool Equals(SvgPouOutput obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null && string.Equals(this.pouName, obj.pouName) && this.rungCount == obj.rungCount && this.truncatedRungs == obj.truncatedRungs && string.Equals(this.svgByName, obj.svgByName) && string.Equals(this.svgByAddress, obj.svgByAddress) && string.Equals(this.svgByComment, obj.svgByComment))
                        return true;
                    return false;
                }
                return obj == null;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                SvgPouOutput obj1 = this;
                SvgPouOutput svgPouOutput = obj as SvgPouOutput;
                return svgPouOutput != null && obj1.Equals(svgPouOutput, comp);
            }

            public bool Equals(SvgPouOutput obj)
            {
                if (this != null)
                {
                    if (obj != null && string.Equals(this.pouName, obj.pouName) && this.rungCount == obj.rungCount && this.truncatedRungs == obj.truncatedRungs && string.Equals(this.svgByName, obj.svgByName) && string.Equals(this.svgByAddress, obj.svgByAddress) && string.Equals(this.svgByComment, obj.svgByComment))
                        return true;
                    return false;
                }
                return obj == null;
            }

            public sealed override bool Equals(object obj)
            {
                SvgPouOutput svgPouOutput = obj as SvgPouOutput;
                return svgPouOutput != null && this.Equals(svgPouOutput);
            }
        }

        /// <summary>
        /// Full outcome of one conversion, built only by runPipelineCore. It supports equality and
        /// hashing but no ordering. Two results count as equal only if all thirty fields match,
        /// elapsed time included, so two runs on the same input are equal only when their timings
        /// also match.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType)]
        public sealed class PlcReverseResult : IEquatable<PlcReverseResult>, IStructuralEquatable
        {
            /// <summary>
            /// Taken from the DS#2 emit result rather than from the name runPipelineCore chose, so
            /// it reflects whatever name the emitter settled on.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal string projectName;
            /// <summary>
            /// Format key reported by ingestion, copied unchanged.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal string formatKey;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal string vendor;
            /// <summary>
            /// Vendor family from ingestion, distinct from the vendor name in the parse result.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal string vendorFamily;
            /// <summary>
            /// Panel name from the parse result exactly as parsed; it may be blank, unlike
            /// projectName.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal string panelName;
            /// <summary>
            /// Files found by ingestion. The first one is also where the mapper sidecar is looked
            /// up.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal FSharpList<string> detectedFiles;
            /// <summary>
            /// A reduced copy of the ingested project. Its program units, global tags, Fuji rungs
            /// and per-unit rungs are empty lists, while counts and tags are kept elsewhere in this
            /// record.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal IngestedPlcProject ingested2;
            /// <summary>
            /// The full global tag list as an array, used by the summary counts.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal NormalizedTag[] tags;
            /// <summary>
            /// runPipelineCore stores an empty array here.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal ClassifiedBit[] classifiedBits;
            /// <summary>
            /// The graph built by BuildPipelineArtifacts, with the mode's caps already applied.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal CausalGraph causalGraph;
            /// <summary>
            /// runPipelineCore stores the same graph instance here as in causalGraph.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal CausalGraph reducedGraph;
            /// <summary>
            /// I/O pairs after IoTagSidecarEmitter.dedupePairs.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal IoTagPair[] ioPairs;
            /// <summary>
            /// CSV rows after the address substitution, the tag fallback and the OUT/IN enrichment.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal FSharpList<CsvRow> csvRows;
            /// <summary>
            /// Error tags extracted from the global tag list for this vendor.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal FSharpList<ErrorUserTag> errorTags;
            /// <summary>
            /// Gate outcome of GraphQuality.run on the capped graph and nodes.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal QualityResult qualityResult;
            /// <summary>
            /// JSON with passed, failedGates (gate tags) and metrics, written with
            /// JsonOptionsOverride.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal string qualityJson;
            /// <summary>
            /// Gap entries sorted by GapEntryKindComparer.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal GapEntry[] gapEntries;
            /// <summary>
            /// Gap JSON with total, used and unused counts plus the entries, written with
            /// GapReport.jsonOpts.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal string gapJson;
            /// <summary>
            /// I/O sidecar JSON produced by IoTagSidecarEmitter.toJson.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal string ioTagJson;
            /// <summary>
            /// CSV text: one header line and one line per row, each ending in "\n".
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal string csvText;
            /// <summary>
            /// Error tags serialized as records with JsonOptionsOverride.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal string errorTagsJson;
            /// <summary>
            /// The mapper config that was actually used, either from the given JSON or from the
            /// sidecar load.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal MapperConfig suggestedMapperConfig;
            /// <summary>
            /// suggestedMapperConfig serialized with JsonOptionsOverride.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal string suggestedMapperJson;
            /// <summary>
            /// DS#2 emit result with its parsed SDF value cleared; the package builder already
            /// consumed the original.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal Ds2V2EmitResult ds2V2;
            /// <summary>
            /// Asset package result; its warnings are already merged into warnings.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal PlcAasxResult aasx;
            /// <summary>
            /// Empty when maxSvgPous is zero or less.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal FSharpList<SvgPouOutput> svgLadders;
            /// <summary>
            /// Count of all units from ingestion, including units with no rungs.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal int totalPouCount;
            /// <summary>
            /// Sum of the rung counts over all units, before any drawing limit.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal int totalRungCount;
            /// <summary>
            /// Ingestion warnings, then pipeline warnings, then package warnings, with duplicates
            /// removed and first occurrences kept in order.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal FSharpList<string> warnings;
            /// <summary>
            /// Milliseconds from the start of runPipelineCore until the drawings are done.
            /// Ingestion time is not included.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            internal long elapsedMs;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public string ProjectName
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.projectName;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public string FormatKey
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.formatKey;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public string Vendor
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.vendor;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public string VendorFamily
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.vendorFamily;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4)]
            public string PanelName
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.panelName;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5)]
            public FSharpList<string> DetectedFiles
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.detectedFiles;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 6)]
            public IngestedPlcProject Ingested
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.ingested2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 7)]
            public NormalizedTag[] Tags
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.tags;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8)]
            public ClassifiedBit[] ClassifiedBits
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.classifiedBits;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 9)]
            public CausalGraph CausalGraph
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.causalGraph;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 10)]
            public CausalGraph ReducedGraph
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.reducedGraph;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 11)]
            public IoTagPair[] IoPairs
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.ioPairs;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 12)]
            public FSharpList<CsvRow> CsvRows
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.csvRows;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 13)]
            public FSharpList<ErrorUserTag> ErrorTags
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.errorTags;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 14)]
            public QualityResult QualityResult
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.qualityResult;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 15)]
            public string QualityJson
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.qualityJson;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 16)]
            public GapEntry[] GapEntries
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.gapEntries;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 17)]
            public string GapJson
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.gapJson;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 18)]
            public string IoTagJson
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.ioTagJson;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 19)]
            public string CsvText
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.csvText;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 20)]
            public string ErrorTagsJson
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.errorTagsJson;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 21)]
            public MapperConfig SuggestedMapperConfig
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.suggestedMapperConfig;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 22)]
            public string SuggestedMapperJson
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.suggestedMapperJson;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 23)]
            public Ds2V2EmitResult Ds2V2
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.ds2V2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 24)]
            public PlcAasxResult Aasx
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.aasx;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 25)]
            public FSharpList<SvgPouOutput> SvgLadders
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.svgLadders;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 26)]
            public int TotalPouCount
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.totalPouCount;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 27)]
            public int TotalRungCount
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.totalRungCount;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 28)]
            public FSharpList<string> Warnings
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.warnings;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 29)]
            public long ElapsedMs
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.elapsedMs;
                }
            }

            /// <summary>
            /// Stores every value as given; runPipelineCore is responsible for the contents.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlcReverseResult))]
            public PlcReverseResult(string projectName, string formatKey, string vendor, string vendorFamily, string panelName, FSharpList<string> detectedFiles, IngestedPlcProject ingested, NormalizedTag[] tags, ClassifiedBit[] classifiedBits, CausalGraph causalGraph, CausalGraph reducedGraph, IoTagPair[] ioPairs, FSharpList<CsvRow> csvRows, FSharpList<ErrorUserTag> errorTags, QualityResult qualityResult, string qualityJson, GapEntry[] gapEntries, string gapJson, string ioTagJson, string csvText, string errorTagsJson, MapperConfig suggestedMapperConfig, string suggestedMapperJson, Ds2V2EmitResult ds2V2, PlcAasxResult aasx, FSharpList<SvgPouOutput> svgLadders, int totalPouCount, int totalRungCount, FSharpList<string> warnings, long elapsedMs)
            {
                this.projectName = projectName;
                this.formatKey = formatKey;
                this.vendor = vendor;
                this.vendorFamily = vendorFamily;
                this.panelName = panelName;
                this.detectedFiles = detectedFiles;
                this.ingested2 = ingested;
                this.tags = tags;
                this.classifiedBits = classifiedBits;
                this.causalGraph = causalGraph;
                this.reducedGraph = reducedGraph;
                this.ioPairs = ioPairs;
                this.csvRows = csvRows;
                this.errorTags = errorTags;
                this.qualityResult = qualityResult;
                this.qualityJson = qualityJson;
                this.gapEntries = gapEntries;
                this.gapJson = gapJson;
                this.ioTagJson = ioTagJson;
                this.csvText = csvText;
                this.errorTagsJson = errorTagsJson;
                this.suggestedMapperConfig = suggestedMapperConfig;
                this.suggestedMapperJson = suggestedMapperJson;
                this.ds2V2 = ds2V2;
                this.aasx = aasx;
                this.svgLadders = svgLadders;
                this.totalPouCount = totalPouCount;
                this.totalRungCount = totalRungCount;
                this.warnings = warnings;
                this.elapsedMs = elapsedMs;
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlcReverseResult, string>>(new PrintfFormat<FSharpFunc<PlcReverseResult, string>, Unit, string, string, PlcReverseResult>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Delegates to HashPlcReverseResult, which folds all thirty fields.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                    return PlcReversePipeline.HashPlcReverseResult(comp, this, null);
                return 0;
            }

            public sealed override int GetHashCode()
            {
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Comparer-based equality. EqualsResultProjectAndPanel starts a chain that continues
            /// through EqualsResultTagsAndGraphs, EqualsResultQualityAndConfig and
            /// EqualsResultAasxAndSvg, and each step returns false at the first mismatch.
            /// </summary>
            public bool Equals(PlcReverseResult obj, IEqualityComparer comp)
            {
                if (this != null)
                    return PlcReversePipeline.EqualsResultProjectAndPanel(this, obj, comp, null);
                return obj == null;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                PlcReverseResult obj1 = this;
                PlcReverseResult plcReverseResult = obj as PlcReverseResult;
                return plcReverseResult != null && obj1.Equals(plcReverseResult, comp);
            }

            /// <summary>
            /// Plain equality. The project name and format key are checked here, then
            /// EqualsResultVendorAndTags, EqualsResultCsvAndQuality and EqualsResultIoAndWarnings
            /// cover the remaining fields with F# ER equality.
            /// </summary>
            public bool Equals(PlcReverseResult obj)
            {
                if (this != null)
                    return obj != null && string.Equals(this.projectName, obj.projectName) && string.Equals(this.formatKey, obj.formatKey) && PlcReversePipeline.EqualsResultVendorAndTags(this, obj, null);
                return obj == null;
            }

            public sealed override bool Equals(object obj)
            {
                PlcReverseResult plcReverseResult = obj as PlcReverseResult;
                return plcReverseResult != null && this.Equals(plcReverseResult);
            }
        }

        /// <summary>
        /// Second half of the options ordering: extraction mode, mapper JSON option, split flag,
        /// then the two drawing limits. Each step uses a three-way test instead of subtraction, so
        /// large or negative ints cannot overflow.
        /// </summary>
        internal static int CompareOptionsTail(IComparer comp, PlcReverseOptions _this, PlcReverseOptions objTemp, Unit unitVar)
        {
            int num1 = _this.extractionMode.CompareTo((object)objTemp.extractionMode, comp);
            if (num1 != 0) return num1;
            int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, _this.mapperConfigJson, objTemp.mapperConfigJson);
            if (num2 != 0) return num2;
            bool splitDevices1 = _this.splitDevices;
            bool splitDevices2 = objTemp.splitDevices;
            // false counts as 0 and true as 1, so false sorts first: false against true gives 0 -
            // 1 = -1.
            int num3 = (splitDevices1 ? 1 : 0) - (splitDevices2 ? 1 : 0);
            if (num3 != 0) return num3;
            int maxSvgPous1 = _this.maxSvgPous;
            int maxSvgPous2 = objTemp.maxSvgPous;
            // (a > b) - (a < b) yields -1, 0 or 1. For 32 against 16 it gives 1 - 0 = 1;
            // subtracting int.MinValue could overflow, but this cannot.
            if ((maxSvgPous1 > maxSvgPous2 ? 1 : 0) - (maxSvgPous1 < maxSvgPous2 ? 1 : 0) is var num4 && num4 != 0)
                return num4;
            int maxSvgRungsPerPou1 = _this.maxSvgRungsPerPou;
            int maxSvgRungsPerPou2 = objTemp.maxSvgRungsPerPou;
            return (maxSvgRungsPerPou1 > maxSvgRungsPerPou2 ? 1 : 0) - (maxSvgRungsPerPou1 < maxSvgRungsPerPou2 ? 1 : 0);
        }

        /// <summary>
        /// Folds the fields from last to first into one int: each step computes h' = C + (fieldHash
        /// + (h &lt;&lt; 6) + (h &gt;&gt; 2)), starting from h = 0. Starting from zero, 40 rungs
        /// gives -1640531527 + 40 = -1640531487. Arithmetic wraps silently, and a null vendor hint
        /// contributes 0.
        /// </summary>
        internal static int HashPlcReverseOptions(IEqualityComparer comp, PlcReverseOptions _this, Unit unitVar)
        {
            int num1 = 0;
            int maxSvgRungsPerPou = _this.maxSvgRungsPerPou;
            int num2 = -1640531527 + (maxSvgRungsPerPou + ((num1 << 6) + (num1 >> 2)));
            int maxSvgPous = _this.maxSvgPous;
            int num3 = -1640531527 + (maxSvgPous + ((num2 << 6) + (num2 >> 2)));
            int num4 = -1640531527 + ((_this.splitDevices ? 1 : 0) + ((num3 << 6) + (num3 >> 2)));
            int num5 = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, _this.mapperConfigJson) + ((num4 << 6) + (num4 >> 2)));
            // The mode and the two options are hashed through the supplied comparer, which matches
            // Equals(PlcReverseOptions, IEqualityComparer).
            int num6 = -1640531527 + (_this.extractionMode.GetHashCode(comp) + ((num5 << 6) + (num5 >> 2)));
            int num7 = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, _this.projectName) + ((num6 << 6) + (num6 >> 2)));
            int num8 = -1640531527;
            string str = _this.vendorHint;
            // string.GetHashCode is randomized per process on .NET Core, so these hashes may
            // differ between runs and should not be stored.
            int num9 = (object)str == null ? 0 : str.GetHashCode();
            return num8 + (num9 + ((num7 << 6) + (num7 >> 2)));
        }

        /// <summary>
        /// Tail of CompareTo(SvgPouOutput): rung count, truncated count (both three-way, no
        /// overflow), then the SVG texts by name, address and comment, compared ordinally.
        /// </summary>
        internal static int CompareSvgPouOutputGeneric(SvgPouOutput _this, SvgPouOutput obj, Unit unitVar)
        {
            int rungCount1 = _this.rungCount;
            int rungCount2 = obj.rungCount;
            if ((rungCount1 > rungCount2 ? 1 : 0) - (rungCount1 < rungCount2 ? 1 : 0) is var num1 && num1 != 0)
                return num1;
            int truncatedRungs1 = _this.truncatedRungs;
            int truncatedRungs2 = obj.truncatedRungs;
            if ((truncatedRungs1 > truncatedRungs2 ? 1 : 0) - (truncatedRungs1 < truncatedRungs2 ? 1 : 0) is var num2 && num2 != 0)
                return num2;
            int num3 = string.CompareOrdinal(_this.svgByName, obj.svgByName);
            if (num3 != 0) return num3;
            int num4 = string.CompareOrdinal(_this.svgByAddress, obj.svgByAddress);
            if (num4 != 0) return num4;
            return string.CompareOrdinal(_this.svgByComment, obj.svgByComment);
        }

        /// <summary>
        /// Tail of the comparer overload, with the same field order and results as
        /// CompareSvgPouOutputGeneric, so both CompareTo overloads agree.
        /// </summary>
        internal static int CompareSvgPouOutputOrdinal(SvgPouOutput _this, SvgPouOutput objTemp, Unit unitVar)
        {
            int rungCount1 = _this.rungCount;
            int rungCount2 = objTemp.rungCount;
            if ((rungCount1 > rungCount2 ? 1 : 0) - (rungCount1 < rungCount2 ? 1 : 0) is var num1 && num1 != 0)
                return num1;
            int truncatedRungs1 = _this.truncatedRungs;
            int truncatedRungs2 = objTemp.truncatedRungs;
            if ((truncatedRungs1 > truncatedRungs2 ? 1 : 0) - (truncatedRungs1 < truncatedRungs2 ? 1 : 0) is var num2 && num2 != 0)
                return num2;
            int num3 = string.CompareOrdinal(_this.svgByName, objTemp.svgByName);
            if (num3 != 0) return num3;
            int num4 = string.CompareOrdinal(_this.svgByAddress, objTemp.svgByAddress);
            return num4 != 0 ? num4 : string.CompareOrdinal(_this.svgByComment, objTemp.svgByComment);
        }

        /// <summary>
        /// Same fold as the options hash, running from svgByComment back to pouName. Null strings
        /// count as 0, and the ints enter as their own values.
        /// </summary>
        internal static int HashSvgPouOutput(SvgPouOutput _this, Unit unitVar)
        {
            int num1 = 0;
            int num2 = -1640531527;
            string str1 = _this.svgByComment;
            int num3 = (object)str1 == null ? 0 : str1.GetHashCode();
            int num4 = num2 + (num3 + ((num1 << 6) + (num1 >> 2)));
            int num5 = -1640531527;
            string str2 = _this.svgByAddress;
            int num6 = (object)str2 == null ? 0 : str2.GetHashCode();
            int num7 = num5 + (num6 + ((num4 << 6) + (num4 >> 2)));
            int num8 = -1640531527;
            string str3 = _this.svgByName;
            int num9 = (object)str3 == null ? 0 : str3.GetHashCode();
            int num10 = num8 + (num9 + ((num7 << 6) + (num7 >> 2)));
            int truncatedRungs = _this.truncatedRungs;
            int num11 = -1640531527 + (truncatedRungs + ((num10 << 6) + (num10 >> 2)));
            int rungCount = _this.rungCount;
            int num12 = -1640531527 + (rungCount + ((num11 << 6) + (num11 >> 2)));
            int num13 = -1640531527;
            string str4 = _this.pouName;
            int num14 = (object)str4 == null ? 0 : str4.GetHashCode();
            return num13 + (num14 + ((num12 << 6) + (num12 >> 2)));
        }

        /// <summary>
        /// Folds all thirty result fields, from elapsedMs back to projectName. Nested records and
        /// lists use GetHashCode(comp), arrays go through F# generic hashing with the comparer, and
        /// strings use string.GetHashCode.
        /// </summary>
        internal static int HashPlcReverseResult(IEqualityComparer comp, PlcReverseResult _this, Unit unitVar)
        {
            int num1 = 0;
            int num2 = -1640531527;
            long elapsedMs = _this.elapsedMs;
            // Folds the long into an int by XOR of its low and high halves. For 4294967298 (2^32 +
            // 2) this gives 2 ^ 1 = 3.
            int c1 = (int)elapsedMs ^ (int)(elapsedMs >> 32);
            int num3 = num2 + (c1 + ((num1 << 6) + (num1 >> 2)));
            int c2 = -1640531527 + (_this.warnings.GetHashCode(comp) + ((num3 << 6) + (num3 >> 2)));
            int c3 = -1640531527 + (_this.totalRungCount + ((c2 << 6) + (c2 >> 2)));
            int c4 = -1640531527 + (_this.totalPouCount + ((c3 << 6) + (c3 >> 2)));
            int c5 = -1640531527 + (_this.svgLadders.GetHashCode(comp) + ((c4 << 6) + (c4 >> 2)));
            int c6 = -1640531527 + (_this.aasx.GetHashCode(comp) + ((c5 << 6) + (c5 >> 2)));
            int c7 = -1640531527 + (_this.ds2V2.GetHashCode(comp) + ((c6 << 6) + (c6 >> 2)));
            int num4 = -1640531527;
            string str1 = _this.suggestedMapperJson;
            int num5 = (object)str1 == null ? 0 : str1.GetHashCode();
            int num6 = num4 + (num5 + ((c7 << 6) + (c7 >> 2)));
            int c8 = -1640531527 + (_this.suggestedMapperConfig.GetHashCode(comp) + ((num6 << 6) + (num6 >> 2)));
            int num7 = -1640531527;
            string str2 = _this.errorTagsJson;
            int num8 = (object)str2 == null ? 0 : str2.GetHashCode();
            int num9 = num7 + (num8 + ((c8 << 6) + (c8 >> 2)));
            int num10 = -1640531527;
            string str3 = _this.csvText;
            int num11 = (object)str3 == null ? 0 : str3.GetHashCode();
            int num12 = num10 + (num11 + ((num9 << 6) + (num9 >> 2)));
            int num13 = -1640531527;
            string str4 = _this.ioTagJson;
            int num14 = (object)str4 == null ? 0 : str4.GetHashCode();
            int num15 = num13 + (num14 + ((num12 << 6) + (num12 >> 2)));
            int num16 = -1640531527;
            string str5 = _this.gapJson;
            int num17 = (object)str5 == null ? 0 : str5.GetHashCode();
            int num18 = num16 + (num17 + ((num15 << 6) + (num15 >> 2)));
            int c9 = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<GapEntry[]>(comp, _this.gapEntries) + ((num18 << 6) + (num18 >> 2)));
            int num19 = -1640531527;
            string str6 = _this.qualityJson;
            int num20 = (object)str6 == null ? 0 : str6.GetHashCode();
            int num21 = num19 + (num20 + ((c9 << 6) + (c9 >> 2)));
            int c10 = -1640531527 + (_this.qualityResult.GetHashCode(comp) + ((num21 << 6) + (num21 >> 2)));
            int c11 = -1640531527 + (_this.errorTags.GetHashCode(comp) + ((c10 << 6) + (c10 >> 2)));
            int c12 = -1640531527 + (_this.csvRows.GetHashCode(comp) + ((c11 << 6) + (c11 >> 2)));
            int c13 = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<IoTagPair[]>(comp, _this.ioPairs) + ((c12 << 6) + (c12 >> 2)));
            int c14 = -1640531527 + (_this.reducedGraph.GetHashCode(comp) + ((c13 << 6) + (c13 >> 2)));
            int c15 = -1640531527 + (_this.causalGraph.GetHashCode(comp) + ((c14 << 6) + (c14 >> 2)));
            int c16 = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<ClassifiedBit[]>(comp, _this.classifiedBits) + ((c15 << 6) + (c15 >> 2)));
            int c17 = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<NormalizedTag[]>(comp, _this.tags) + ((c16 << 6) + (c16 >> 2)));
            int c18 = -1640531527 + (_this.ingested2.GetHashCode(comp) + ((c17 << 6) + (c17 >> 2)));
            int num22 = -1640531527 + (_this.detectedFiles.GetHashCode(comp) + ((c18 << 6) + (c18 >> 2)));
            int num23 = -1640531527;
            string str7 = _this.panelName;
            int num24 = (object)str7 == null ? 0 : str7.GetHashCode();
            int num25 = num23 + (num24 + ((num22 << 6) + (num22 >> 2)));
            int num26 = -1640531527;
            string str8 = _this.vendorFamily;
            int num27 = (object)str8 == null ? 0 : str8.GetHashCode();
            int num28 = num26 + (num27 + ((num25 << 6) + (num25 >> 2)));
            int num29 = -1640531527;
            string str9 = _this.vendor;
            int num30 = (object)str9 == null ? 0 : str9.GetHashCode();
            int num31 = num29 + (num30 + ((num28 << 6) + (num28 >> 2)));
            int num32 = -1640531527;
            string str10 = _this.formatKey;
            int num33 = (object)str10 == null ? 0 : str10.GetHashCode();
            int num34 = num32 + (num33 + ((num31 << 6) + (num31 >> 2)));
            int num35 = -1640531527;
            string str11 = _this.projectName;
            int num36 = (object)str11 == null ? 0 : str11.GetHashCode();
            return num35 + (num36 + ((num34 << 6) + (num34 >> 2)));
        }

        /// <summary>
        /// Last link of the comparer chain: suggested mapper JSON, DS#2 result, package result,
        /// drawings, totals, warnings and elapsed time, each under the given comparer.
        /// </summary>
        internal static bool EqualsResultAasxAndSvg(PlcReverseResult _this, PlcReverseResult obj, IEqualityComparer comp, Unit unitVar)
        {
            if (string.Equals(_this.suggestedMapperJson, obj.suggestedMapperJson))
            {
                Ds2V2EmitResult ds2V2_1 = _this.ds2V2;
                Ds2V2EmitResult ds2V2_2 = obj.ds2V2;
                if (ds2V2_1.Equals(ds2V2_2, comp))
                {
                    PlcAasxResult aasx_1 = _this.aasx;
                    PlcAasxResult aasx_2 = obj.aasx;
                    if (aasx_1.Equals(aasx_2, comp))
                    {
                        FSharpList<SvgPouOutput> svgLadders1 = _this.svgLadders;
                        FSharpList<SvgPouOutput> svgLadders2 = obj.svgLadders;
                        if (svgLadders1.Equals((object)svgLadders2, comp) && _this.totalPouCount == obj.totalPouCount && _this.totalRungCount == obj.totalRungCount)
                        {
                            FSharpList<string> warnings1 = _this.warnings;
                            FSharpList<string> warnings2 = obj.warnings;
                            return warnings1.Equals((object)warnings2, comp) && _this.elapsedMs == obj.elapsedMs;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Middle link of the comparer chain: quality result and JSON, gap entries and JSON, I/O
        /// JSON, CSV text, error JSON and mapper config. It hands over to EqualsResultAasxAndSvg
        /// only when all of these match.
        /// </summary>
        internal static bool EqualsResultQualityAndConfig(PlcReverseResult _this, PlcReverseResult obj, IEqualityComparer comp, Unit unitVar)
        {
            QualityResult qualityResult1 = _this.qualityResult;
            QualityResult qualityResult2 = obj.qualityResult;
            if (qualityResult1.Equals(qualityResult2, comp) && string.Equals(_this.qualityJson, obj.qualityJson))
            {
                GapEntry[] gapEntries1 = _this.gapEntries;
                GapEntry[] gapEntries2 = obj.gapEntries;
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<GapEntry[]>(comp, gapEntries1, gapEntries2) && string.Equals(_this.gapJson, obj.gapJson) && string.Equals(_this.ioTagJson, obj.ioTagJson) && string.Equals(_this.csvText, obj.csvText))
                {
                    if (string.Equals(_this.errorTagsJson, obj.errorTagsJson))
                    {
                        MapperConfig mapperConfig1 = _this.suggestedMapperConfig;
                        MapperConfig mapperConfig2 = obj.suggestedMapperConfig;
                        if (mapperConfig1.Equals(mapperConfig2, comp))
                            return EqualsResultAasxAndSvg(_this, obj, comp, null);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Head of the comparer chain. A null argument is false; the cheap string fields come
        /// first, then the file list and the ingested copy, before the large arrays further down.
        /// </summary>
        internal static bool EqualsResultProjectAndPanel(PlcReverseResult _this, PlcReverseResult obj, IEqualityComparer comp, Unit unitVar)
        {
            if (obj != null && string.Equals(_this.projectName, obj.projectName) && string.Equals(_this.formatKey, obj.formatKey) && string.Equals(_this.vendor, obj.vendor) && string.Equals(_this.vendorFamily, obj.vendorFamily) && string.Equals(_this.panelName, obj.panelName))
            {
                FSharpList<string> detectedFiles1 = _this.detectedFiles;
                FSharpList<string> detectedFiles2 = obj.detectedFiles;
                if (detectedFiles1.Equals((object)detectedFiles2, comp))
                {
                    IngestedPlcProject ingested1 = _this.ingested2;
                    IngestedPlcProject ingested2 = obj.ingested2;
                    if (ingested1.Equals(ingested2, comp))
                        return EqualsResultTagsAndGraphs(_this, obj, comp, null);
                }
            }
            return false;
        }

        /// <summary>
        /// Tags, classified bits, both graphs, I/O pairs, CSV rows and error tags under the given
        /// comparer, then hands over to EqualsResultQualityAndConfig.
        /// </summary>
        internal static bool EqualsResultTagsAndGraphs(PlcReverseResult _this, PlcReverseResult obj, IEqualityComparer comp, Unit unitVar)
        {
            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<NormalizedTag[]>(comp, _this.tags, obj.tags) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<ClassifiedBit[]>(comp, _this.classifiedBits, obj.classifiedBits) && _this.causalGraph.Equals(obj.causalGraph, comp) && _this.reducedGraph.Equals(obj.reducedGraph, comp) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<IoTagPair[]>(comp, _this.ioPairs, obj.ioPairs) && _this.csvRows.Equals((object)obj.csvRows, comp) && _this.errorTags.Equals((object)obj.errorTags, comp) && EqualsResultQualityAndConfig(_this, obj, comp, null);
        }

        /// <summary>
        /// Last link of the plain chain, from errorTagsJson to elapsedMs, using each type's own
        /// Equals or F# ER equality.
        /// </summary>
        internal static bool EqualsResultIoAndWarnings(PlcReverseResult _this, PlcReverseResult obj, Unit unitVar)
        {
            return string.Equals(_this.errorTagsJson, obj.errorTagsJson) && _this.suggestedMapperConfig.Equals(obj.suggestedMapperConfig) && string.Equals(_this.suggestedMapperJson, obj.suggestedMapperJson) && _this.ds2V2.Equals(obj.ds2V2) && _this.aasx.Equals(obj.aasx) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<SvgPouOutput>>(_this.svgLadders, obj.svgLadders) && _this.totalPouCount == obj.totalPouCount && _this.totalRungCount == obj.totalRungCount && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(_this.warnings, obj.warnings) && _this.elapsedMs == obj.elapsedMs;
        }

        /// <summary>
        /// Middle link of the plain chain: I/O pairs, CSV rows, error tags, quality, gaps, I/O JSON
        /// and CSV text.
        /// </summary>
        internal static bool EqualsResultCsvAndQuality(PlcReverseResult _this, PlcReverseResult obj, Unit unitVar)
        {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<IoTagPair[]>(_this.ioPairs, obj.ioPairs) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<CsvRow>>(_this.csvRows, obj.csvRows) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<ErrorUserTag>>(_this.errorTags, obj.errorTags))
            {
                QualityResult qualityResult1 = _this.qualityResult;
                QualityResult qualityResult2 = obj.qualityResult;
                if (qualityResult1.Equals(qualityResult2) && string.Equals(_this.qualityJson, obj.qualityJson) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<GapEntry[]>(_this.gapEntries, obj.gapEntries) && string.Equals(_this.gapJson, obj.gapJson) && string.Equals(_this.ioTagJson, obj.ioTagJson) && string.Equals(_this.csvText, obj.csvText))
                    return EqualsResultIoAndWarnings(_this, obj, null);
            }
            return false;
        }

        /// <summary>
        /// Head of the plain chain after projectName and formatKey: vendor fields, file list,
        /// ingested copy, tags, classified bits and both graphs.
        /// </summary>
        internal static bool EqualsResultVendorAndTags(PlcReverseResult _this, PlcReverseResult obj, Unit unitVar)
        {
            if (string.Equals(_this.vendor, obj.vendor) && string.Equals(_this.vendorFamily, obj.vendorFamily) && string.Equals(_this.panelName, obj.panelName))
            {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(_this.detectedFiles, obj.detectedFiles))
                {
                    IngestedPlcProject ingested1 = _this.ingested2;
                    IngestedPlcProject ingested2 = obj.ingested2;
                    if (ingested1.Equals(ingested2) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<NormalizedTag[]>(_this.tags, obj.tags) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<ClassifiedBit[]>(_this.classifiedBits, obj.classifiedBits))
                    {
                        CausalGraph causalGraph1 = _this.causalGraph;
                        CausalGraph causalGraph2 = obj.causalGraph;
                        if (causalGraph1.Equals(causalGraph2))
                        {
                            CausalGraph reducedGraph1 = _this.reducedGraph;
                            CausalGraph reducedGraph2 = obj.reducedGraph;
                            if (reducedGraph1.Equals(reducedGraph2))
                                return EqualsResultCsvAndQuality(_this, obj, null);
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Pipeline JSON options held in Patterns.JsonOptionsHolder; separate from
        /// JsonOptionsOverride, which the serialization in this file uses.
        /// </summary>
        internal static JsonSerializerOptions jsonOpts
        {
            [CompilationMapping(SourceConstructFlags.Value)]
            get
            {
                return Patterns.JsonOptionsHolder.PipelineJsonOptions;
            }
        }

        /// <summary>
        /// Process-wide, settable options shared by every caller. Setting them changes the
        /// error-tag, quality and mapper JSON and every JSON summary node produced afterwards, on
        /// any thread. Gap JSON does not use them; it uses GapReport.jsonOpts.
        /// </summary>
        internal static JsonSerializerOptions JsonOptionsOverride
        {
            [CompilationMapping(SourceConstructFlags.Value)]
            get
            {
                return Patterns.JsonOptionsHolder.DefaultJsonOptions;
            }
            [CompilationMapping(SourceConstructFlags.Value)]
            set
            {
                Patterns.JsonOptionsHolder.DefaultJsonOptions = value;
            }
        }

        /// <summary>
        /// Collects the names of every leaf in a coil condition, ignoring polarity: Var, NegVar,
        /// Rising and Falling all count. An explicit stack replaces recursion, so deep nesting
        /// cannot overflow the call stack. For And(Var "X0", Not(NegVar "M1")) the set gains X0 and
        /// M1. Duplicates are settled by the comparer of the set passed in.
        /// </summary>
        [CompilationArgumentCounts(new int[] {1, 1})]
        internal static void collectLeafVars(HashSet<string> acc, CoilCondition cond)
        {
            // Eight is only a starting capacity; the stack grows as needed.
            Stack<CoilCondition> coilConditionStack = new Stack<CoilCondition>(8);
            coilConditionStack.Push(cond);
            while (coilConditionStack.Count > 0)
            {
                CoilCondition coilCondition = coilConditionStack.Pop();
                string name;
                switch (coilCondition.Tag)
                {
                    case CoilCondition.Tags.Var:
                        name = ((CoilCondition.Var)coilCondition)._name;
                        break;
                    case CoilCondition.Tags.NegVar:
                        name = ((CoilCondition.NegVar)coilCondition)._name;
                        break;
                    case CoilCondition.Tags.Rising:
                        name = ((CoilCondition.Rising)coilCondition)._name;
                        break;
                    case CoilCondition.Tags.Falling:
                        name = ((CoilCondition.Falling)coilCondition)._name;
                        break;
                    // Composite nodes add no name of their own; they push every operand, and the
                    // loop handles each one later.
                    case CoilCondition.Tags.And:
                        CoilCondition[] operands1 = ((CoilCondition.And)coilCondition)._operands;
                        for (int index = 0; index < operands1.Length; ++index)
                            coilConditionStack.Push(operands1[index]);
                        continue;
                    case CoilCondition.Tags.Or:
                        CoilCondition[] operands2 = ((CoilCondition.Or)coilCondition)._operands;
                        for (int index = 0; index < operands2.Length; ++index)
                            coilConditionStack.Push(operands2[index]);
                        continue;
                    // Not is transparent here, so negated leaves are collected like any other;
                    // CollectConditionLeafNames is the variant that tracks polarity.
                    case CoilCondition.Tags.Not:
                        coilConditionStack.Push(((CoilCondition.Not)coilCondition)._operand);
                        continue;
                    // Any other condition kind adds nothing and has no children to visit.
                    default:
                        continue;
                }
                // Blank names are skipped so that empty entries never reach the coil or condition
                // sets.
                if (!string.IsNullOrWhiteSpace(name))
                    acc.Add(name);
            }
        }

        /// <summary>
        /// Adds each global tag to the bit sets under one key: its address when that is not blank,
        /// otherwise its symbol. A tag with address "%MX10" and symbol "Start" keys as "%MX10";
        /// with no address it keys as "Start"; with both blank it is skipped. Out tags join the
        /// coil set, In tags join the condition set, and every keyed tag joins allBits.
        /// </summary>
        internal static void CollectTagSymbolSets(
          NormalizedTag[] tags,
          HashSet<string> coilSet,
          HashSet<string> condSet,
          HashSet<string> allBits,
          Dictionary<string, string> pouOfBit,
          Unit unitVar)
        {
            for (int index = 0; index < tags.Length; ++index)
            {
                NormalizedTag normalizedTag = tags[index];
                string str1 = string.IsNullOrWhiteSpace(normalizedTag.originalSymbol) ? normalizedTag.address : normalizedTag.originalSymbol;
                string str2 = !string.IsNullOrWhiteSpace(normalizedTag.address) ? normalizedTag.address : str1;
                if (!string.IsNullOrWhiteSpace(str2))
                {
                    allBits.Add(str2);
                    if (normalizedTag.ioKind.Equals((object)IoKind.Out, LanguagePrimitives.GenericEqualityComparer))
                        coilSet.Add(str2);
                    else if (normalizedTag.ioKind.Equals((object)IoKind.In, LanguagePrimitives.GenericEqualityComparer))
                        condSet.Add(str2);
                    // TryAdd keeps an existing unit. BuildPipelineArtifacts calls this after the
                    // rung pass, so a unit found in the rungs wins and "Tags" only marks bits that
                    // no rung mentions.
                    pouOfBit.TryAdd(str2, "Tags");
                }
            }
        }

        /// <summary>
        /// Maps a bit to its symbol name through the case-insensitive address-to-symbol map. For LS
        /// vendors, a "%"-prefixed bit that misses is normalized with
        /// LsClassifier.normalizeLsAddress and looked up again. When nothing matches, the bit comes
        /// back unchanged, so callers always get a usable label.
        /// </summary>
        internal static string ResolveBitName(IngestedPlcProject ingested, Dictionary<string, string> nameByBit, string bit)
        {
            string str;
            if (nameByBit.TryGetValue(bit, out str) && !string.IsNullOrWhiteSpace(str))
                return str;
            if (ingested.isLsVendor && !string.IsNullOrWhiteSpace(bit) && bit.StartsWith("%", StringComparison.Ordinal))
            {
                string stdAddress = LsClassifier.normalizeLsAddress(bit);
                if (!string.IsNullOrWhiteSpace(stdAddress) && nameByBit.TryGetValue(stdAddress, out str) && !string.IsNullOrWhiteSpace(str))
                    return str;
                return bit;
            }
            return bit;
        }

        /// <summary>
        /// Collects leaf names that make the condition true in their plain form. Var and Rising
        /// count in a positive context, while NegVar and Falling count under an odd number of Nots.
        /// Var "B" yields B, Not(NegVar "A") yields A, and Not(Var "C") yields nothing. Two Nots
        /// restore the positive context.
        /// </summary>
        internal static string[] CollectConditionLeafNames(CoilCondition cond)
        {
            // Case-insensitive, so "x0" and "X0" give a single entry. The returned array follows
            // the set's enumeration order, not the order in the condition.
            HashSet<string> varList = new HashSet<string>((IEqualityComparer<string>)StringComparer.OrdinalIgnoreCase);
            Stack<(CoilCondition, bool)> tupleStack = new Stack<(CoilCondition, bool)>(8);
            tupleStack.Push((cond, true));
            while (tupleStack.Count > 0)
            {
                (CoilCondition condition, bool pos) = tupleStack.Pop();
                switch (condition.Tag)
                {
                    case CoilCondition.Tags.Var:
                        if (!pos) continue;
                        varList.Add(((CoilCondition.Var)condition)._name);
                        continue;
                    case CoilCondition.Tags.Rising:
                        if (!pos) continue;
                        varList.Add(((CoilCondition.Rising)condition)._name);
                        continue;
                    case CoilCondition.Tags.NegVar:
                        if (pos) continue;
                        varList.Add(((CoilCondition.NegVar)condition)._name);
                        continue;
                    case CoilCondition.Tags.Falling:
                        if (pos) continue;
                        varList.Add(((CoilCondition.Falling)condition)._name);
                        continue;
                    case CoilCondition.Tags.Not:
                        // Only Not flips polarity; And and Or pass the current polarity down to
                        // every operand unchanged.
                        tupleStack.Push((((CoilCondition.Not)condition)._operand, !pos));
                        continue;
                    case CoilCondition.Tags.And:
                        CoilCondition[] operands1 = ((CoilCondition.And)condition)._operands;
                        for (int index = 0; index < operands1.Length; ++index)
                            tupleStack.Push((operands1[index], pos));
                        continue;
                    case CoilCondition.Tags.Or:
                        CoilCondition[] operands2 = ((CoilCondition.Or)condition)._operands;
                        for (int index = 0; index < operands2.Length; ++index)
                            tupleStack.Push((operands2[index], pos));
                        continue;
                    default:
                        continue;
                }
            }
            return SeqModule.ToArray<string>((IEnumerable<string>)varList);
        }

        /// <summary>
        /// The pipeline middle: name maps for the ladder drawings, the classified bits and the
        /// causal graph, I/O pairs, CSV rows, error tags, quality, gaps, the mapper config in
        /// force and the lifted DS#2 model. Read positionally by runPipelineCore.
        /// </summary>
        internal static Tuple<Dictionary<string, string>, Dictionary<string, string>, Dictionary<string, string>, CausalGraph, IoTagPair[], FSharpList<CsvRow>, string, Tuple<FSharpList<ErrorUserTag>, string, QualityResult, string, GapEntry[], string, string, Tuple<MapperConfig, string, Ds2V2EmitResult>>> BuildPipelineArtifacts(
          IngestedPlcProject ingested,
          PlcReverseOptions opts,
          List<string> warnings,
          LsplcParseResult parseResult,
          NormalizedTag[] tags,
          string projectName,
          Unit unitVar)
        {
            // The vendor name from the parse result steers classification, sidecar lookup,
            // error-tag extraction, gap rows, the I/O JSON and DS#2 emission.
            string vendor = parseResult.VendorName;
            // Name maps: address -> symbol, symbol -> address, address -> comment.
            Dictionary<string, string> nameByBit = new Dictionary<string, string>((IEqualityComparer<string>)StringComparer.OrdinalIgnoreCase);
            Dictionary<string, string> addrBySymbol = new Dictionary<string, string>((IEqualityComparer<string>)StringComparer.OrdinalIgnoreCase);
            Dictionary<string, string> commentByBit = new Dictionary<string, string>((IEqualityComparer<string>)StringComparer.OrdinalIgnoreCase);
            // The two name maps take only tags that have both an address and a symbol. TryAdd
            // keeps the first tag for a key, matched case-insensitively, so later duplicates are
            // ignored.
            foreach (NormalizedTag t in tags)
            {
                bool hasAddr = TagHasAddress.Instance.Invoke(t);
                bool hasSym = TagHasSymbol.Instance.Invoke(t);
                if (hasAddr && hasSym)
                {
                    nameByBit.TryAdd(t.address, t.originalSymbol);
                    addrBySymbol.TryAdd(t.originalSymbol, t.address);
                }
                if (TagHasOptionalValue.Instance.Invoke(t))
                {
                    // comment.Value is read only after TagHasOptionalValue has confirmed it is
                    // Some and not blank. For address "P0001", symbol "Start" and comment "start
                    // button", both "P0001" and "Start" map to that comment.
                    commentByBit.TryAdd(hasAddr ? t.address : t.originalSymbol, t.comment.Value);
                    if (hasAddr && hasSym)
                        commentByBit.TryAdd(t.originalSymbol, t.comment.Value);
                }
            }

            // Bits as the rungs use them: coils, contacts, and the unit each coil sits in.
            HashSet<string> coilSet = new HashSet<string>((IEqualityComparer<string>)StringComparer.Ordinal);
            HashSet<string> condSet = new HashSet<string>((IEqualityComparer<string>)StringComparer.Ordinal);
            HashSet<string> allBits = new HashSet<string>((IEqualityComparer<string>)StringComparer.Ordinal);
            Dictionary<string, string> pouOfBit = new Dictionary<string, string>((IEqualityComparer<string>)StringComparer.Ordinal);
            // Units whose rung list is empty are dropped before the rung pass and the arrow
            // extraction.
            FSharpList<Tuple<string, FSharpList<Rung>>> pous = ListModule.Filter<Tuple<string, FSharpList<Rung>>>(NonEmptyRungListFilter.Instance, ingested.rungsPerPou);
            foreach (Tuple<string, FSharpList<Rung>> pou in pous)
            {
                foreach (Rung rung in pou.Item2)
                {
                    // Only coil rungs feed the sets; any other rung kind is skipped here.
                    if (rung is Rung.CoilRung coil)
                    {
                        if (!string.IsNullOrWhiteSpace(coil._bit))
                        {
                            coilSet.Add(coil._bit);
                            allBits.Add(coil._bit);
                            // The first unit that writes or reads a bit owns it in pouOfBit; later
                            // units do not replace it.
                            pouOfBit.TryAdd(coil._bit, pou.Item1);
                        }
                        // Leaves are collected without regard to polarity, so negated contacts
                        // also count as conditions.
                        HashSet<string> leaves = new HashSet<string>((IEqualityComparer<string>)StringComparer.Ordinal);
                        PlcReversePipeline.collectLeafVars(leaves, coil._cond);
                        foreach (string leaf in leaves)
                        {
                            condSet.Add(leaf);
                            allBits.Add(leaf);
                            pouOfBit.TryAdd(leaf, pou.Item1);
                        }
                    }
                }
            }
            // Snapshot of the bits that rungs reference, taken before the tags are added. The gap
            // report uses it to mark tags Used or Unused; without the copy, every tag would count
            // as used.
            HashSet<string> rungBits = new HashSet<string>((IEnumerable<string>)allBits, (IEqualityComparer<string>)StringComparer.Ordinal);
            PlcReversePipeline.CollectTagSymbolSets(tags, coilSet, condSet, allBits, pouOfBit, null);

            // Classification of every bit.
            FSharpSet<string> coilFs = new FSharpSet<string>((IEnumerable<string>)coilSet);
            FSharpSet<string> condFs = new FSharpSet<string>((IEnumerable<string>)condSet);
            // Precomputed LS lookup passed to every classifyHybrid call below, so it is built once
            // per run.
            Dictionary<string, BitKind> lsCards = BitClassifier.buildLsCards(vendor, coilFs, condFs);
            Dictionary<string, ClassifiedBit> classified = new Dictionary<string, ClassifiedBit>((IEqualityComparer<string>)StringComparer.Ordinal);
            // Every bit, whether from a rung or a tag, gets exactly one classification, keyed
            // ordinally.
            foreach (string bit in allBits)
                classified[bit] = BitClassifier.classifyHybrid(vendor, coilFs, condFs, lsCards, ingested.slotMapByKey, ingested.xgkSlotList, nameByBit, bit);

            // Causal graph: arrows per unit, then the mode's caps.
            List<Arrow> arrowList = new List<Arrow>();
            // The three extractors run in this order for each unit, and the mutex arrows are
            // appended last. Because the cap keeps the first arrows, the mutex arrows and the last
            // units' arrows are the first to be dropped.
            foreach (Tuple<string, IEnumerable<Rung>> pou in ListModule.Map<Tuple<string, FSharpList<Rung>>, Tuple<string, IEnumerable<Rung>>>(RungListAsEnumerable.Instance, pous))
            {
                arrowList.AddRange(RungCausalExtractor.extractPou(pou.Item1, pou.Item2, classified));
                arrowList.AddRange(StartResetDetector.extractPou(pou.Item1, pou.Item2, classified));
                arrowList.AddRange(ResetDetector.extractPou(pou.Item1, pou.Item2, classified));
            }
            arrowList.AddRange(MutexDetector.detect(classified));
            // Item1 is the arrow cap and Item2 the node cap for the chosen mode.
            Tuple<int, int> limits = ExtractionModeModule.limits(opts.extractionMode);
            // With 1200 arrows and a cap of 1000, 200 are dropped and the first 1000 are kept.
            int truncatedArrows = arrowList.Count > limits.Item1 ? arrowList.Count - limits.Item1 : 0;
            Arrow[] arrows = truncatedArrows > 0 ? arrowList.GetRange(0, limits.Item1).ToArray() : arrowList.ToArray();
            ClassifiedBit[] bits = SeqModule.ToArray<ClassifiedBit>((IEnumerable<ClassifiedBit>)classified.Values);
            int truncatedNodes = bits.Length > limits.Item2 ? bits.Length - limits.Item2 : 0;
            // Nodes beyond the cap are cut from the end of the bit array; the passive extraction
            // below still sees every bit.
            if (truncatedNodes > 0)
                bits = ArrayModule.Truncate<ClassifiedBit>(limits.Item2, bits);
            // One warning covers both caps, e.g. "[Graph] <mode> mode cap: 200 arrows, 0 nodes
            // dropped".
            if (truncatedArrows > 0 || truncatedNodes > 0)
                warnings.Add(string.Format("[Graph] {0} mode cap: {1} arrows, {2} nodes dropped", ExtractionModeModule.toTag(opts.extractionMode), truncatedArrows, truncatedNodes));

            // The mapper config in force: given JSON first, else the sidecar beside the program.
            FSharpOption<MapperConfig> givenCfg = opts.mapperConfigJson == null ? null : MapperConfigModule.tryFromJsonWithWarnings(opts.mapperConfigJson.Value, warnings);
            // With no detected files the sidecar lookup gets an empty path.
            string firstFile = ingested.detectedFileList.IsEmpty ? "" : ingested.detectedFileList.Head;
            // When the given JSON does not parse, givenCfg is None and the sidecar is loaded
            // instead; the warning lists explain which source applied.
            MapperConfig cfg = givenCfg != null ? givenCfg.Value : MapperConfigModule.tryLoadSidecarWithWarnings(firstFile, vendor, warnings);

            // The PouAssigner gets a new, empty split-coil set here, so each bit lands in its unit
            // from pouOfBit, or "Main" when it has none.
            ActiveSystem active = ActiveHierarchy.buildEx(nameByBit, arrows, cfg.maxMergeWorksPerComp, projectName, (IEnumerable<ClassifiedBit>)bits, new PouAssigner(ingested, nameByBit, pouOfBit, new HashSet<string>((IEqualityComparer<string>)StringComparer.Ordinal)));
            // Passive devices come from the full classification, not from the capped bit array.
            PassiveDevice[] passive = PassiveExtractor.extract(classified);
            // The graph keeps the mode and both drop counts, so consumers can see that it was
            // capped.
            CausalGraph graph = new CausalGraph(active, passive, arrows, opts.extractionMode, truncatedArrows, truncatedNodes);

            // CSV rows from the calls (a coil is an "Output", any other bit an "Input", as
            // buildRowsFromActiveCalls reads them), enriched with the OUT/IN suffix pairs.
            Dictionary<string, string> dirByBit = new Dictionary<string, string>((IEqualityComparer<string>)StringComparer.Ordinal);
            // Direction is set for every classified bit: coils are "Output" and everything else,
            // including tag-only bits, is "Input".
            foreach (KeyValuePair<string, ClassifiedBit> kv in classified)
                dirByBit[kv.Key] = coilSet.Contains(kv.Key) ? "Output" : "Input";
            FSharpList<CsvRow> csvRows = Ds2CsvEmitter.buildRowsFromActiveCalls(active, dirByBit, projectName);
            // A call bit that is a tag symbol (as in ST programs) stands in the row at its address.
            csvRows = ListModule.Map<CsvRow, CsvRow>(FuncConvert.FromFunc<CsvRow, CsvRow>(r =>
                addrBySymbol.TryGetValue(r.rowOutAddress ?? "", out string outAddr)
                    ? new CsvRow(r.rowFlow, r.rowWork, r.rowDevice, r.rowSystem, r.rowApi, r.rowInName, r.rowInAddress, r.rowOutName, outAddr)
                    : r), csvRows);
            // When the active calls give no rows, the rows are built from the tags using the
            // config's API keywords and OUT/IN pairs.
            if (csvRows.IsEmpty)
                csvRows = Ds2ModelBuilder.buildFromTags(tags, (IEnumerable<string>)cfg.apiKeywords, (IEnumerable<Tuple<string, string>>)MapperConfigModule.getOutInPairs(cfg));
            // The OUT/IN enrichment runs on both paths, so fallback rows get it as well.
            csvRows = Ds2CsvEmitter.applyOutInPairsEnrichment(csvRows, tags, (IEnumerable<Tuple<string, string>>)MapperConfigModule.getOutInPairs(cfg));
            System.Text.StringBuilder csv = new System.Text.StringBuilder();
            // The nine header columns follow the same order as the fields written per row below.
            csv.Append("Flow,Work,Device,System,Api,InName,InAddress,OutName,OutAddress\n");
            // Every field passes through csvEsc, so commas or quotes inside names cannot shift the
            // columns.
            foreach (CsvRow r in csvRows)
                csv.Append(string.Join(",", Ds2CsvEmitter.csvEsc(r.rowFlow), Ds2CsvEmitter.csvEsc(r.rowWork), Ds2CsvEmitter.csvEsc(r.rowDevice), Ds2CsvEmitter.csvEsc(r.rowSystem), Ds2CsvEmitter.csvEsc(r.rowApi), Ds2CsvEmitter.csvEsc(r.rowInName), Ds2CsvEmitter.csvEsc(r.rowInAddress), Ds2CsvEmitter.csvEsc(r.rowOutName), Ds2CsvEmitter.csvEsc(r.rowOutAddress))).Append('\n');
            string csvText = csv.ToString();

            // I/O pairs: one per addressed side of a row whose api is not "-".
            List<IoTagPair> pairList = new List<IoTagPair>();
            // Rows whose api is exactly "-" produce no pairs.
            foreach (CsvRow r in ListModule.Filter<CsvRow>(RowCapNotDash.Instance, csvRows))
            {
                // A row with flow "F1", work "W", device "CYL1" and api "ADV" gets the call path
                // "F1.W.CYL1.ADV".
                string callPath = r.rowFlow + "." + r.rowWork + "." + r.rowDevice + "." + r.rowApi;
                // An OUT pair needs a non-blank out address. Its comment comes from the
                // case-insensitive comment map, or "" if absent, and its data type comes from the
                // XGK helper for LS vendors and the AB helper otherwise.
                if (!string.IsNullOrWhiteSpace(r.rowOutAddress))
                    pairList.Add(new IoTagPair(callPath, r.rowOutAddress, r.rowOutName, commentByBit.TryGetValue(r.rowOutAddress, out string oc) ? oc : "", ingested.isLsVendor ? IoTagSidecarEmitter.xgkAddressDataType(r.rowOutAddress) : IoTagSidecarEmitter.abAddressDataType(r.rowOutAddress), "OUT", r.rowDevice, r.rowApi));
                // An IN pair is added when the in address is not blank, independently of the OUT
                // pair, so one row can give two pairs.
                if (RowHasCarValue.Instance.Invoke(r))
                    pairList.Add(new IoTagPair(callPath, r.rowInAddress, r.rowInName, commentByBit.TryGetValue(r.rowInAddress, out string ic) ? ic : "", ingested.isLsVendor ? IoTagSidecarEmitter.xgkAddressDataType(r.rowInAddress) : IoTagSidecarEmitter.abAddressDataType(r.rowInAddress), "IN", r.rowDevice, r.rowApi));
            }
            IoTagPair[] ioPairs = IoTagSidecarEmitter.dedupePairs((IEnumerable<IoTagPair>)pairList);
            // The sidecar names its target as the project name plus ".mmd" and records the first
            // detected file as its source.
            string ioTagJson = IoTagSidecarEmitter.toJson(projectName + ".mmd", firstFile, vendor, (IEnumerable<IoTagPair>)ioPairs);

            FSharpList<ErrorUserTag> errorTags = ErrorTagExtractor.runExtract(vendor, parseResult.GlobalTagList);
            // Error tags become flat records before serialization, so the JSON shows plain
            // strings.
            string errorTagsJson = JsonSerializer.Serialize(ListModule.ToArray(ListModule.Map(ErrorTagToRecord.Instance, errorTags)), PlcReversePipeline.JsonOptionsOverride);

            // The last argument tells the quality gates whether any I/O pair exists.
            QualityResult quality = GraphQuality.run(graph, (IEnumerable<ClassifiedBit>)bits, ioPairs.Length > 0);
            // Anonymous object; its property names pass through the naming policy of
            // JsonOptionsOverride.
            string qualityJson = JsonSerializer.Serialize(new
            {
                passed = quality.passed,
                failedGates = ArrayModule.Map<Gate, string>(FSharpFunc<Gate, string>.FromConverter(GateModule.toTag), quality.failedGates),
                metrics = MapModule.ToArray<string, double>(quality.metrics)
            }, PlcReversePipeline.JsonOptionsOverride);

            // Gaps: tags missing a name or an address, and tags no rung uses.
            List<GapEntry> gapList = new List<GapEntry>();
            // Each tag yields at most one entry, from the first branch that matches. A tag with
            // address "%MX5" and no symbol that no rung uses becomes kind "Unnamed", usage
            // "Unused".
            foreach (NormalizedTag t in tags)
            {
                if (GapReport.IsMissingFirstPart(t))
                    gapList.Add(new GapEntry(t.address, vendor, "Unnamed", rungBits.Contains(t.address) ? "Used" : "Unused", "Give the address a symbol name"));
                else if (GapReport.IsMissingSecondPart(t))
                    gapList.Add(new GapEntry(t.originalSymbol, vendor, "NoAddress", rungBits.Contains(t.originalSymbol) ? "Used" : "Unused", "Assign an address to the symbol"));
                else if (!rungBits.Contains(t.address) && !rungBits.Contains(t.originalSymbol))
                    gapList.Add(new GapEntry(string.IsNullOrWhiteSpace(t.address) ? t.originalSymbol : t.address, vendor, "Unused", "Unused", "Remove the tag or wire it into a rung"));
            }
            // Sorted by GapEntryKindComparer, so the JSON lists the entries grouped in that order.
            GapEntry[] gapEntries = ArrayModule.SortWith<GapEntry>(GapEntryKindComparer.Instance, gapList.ToArray());
            // The used and unused counts come from filters over the sorted entries, and total is
            // their full length.
            string gapJson = JsonSerializer.Serialize(new
            {
                total = gapEntries.Length,
                used = ArrayModule.Filter<GapEntry>(UsedGapPredicate.Instance, gapEntries).Length,
                unused = ArrayModule.Filter<GapEntry>(UnusedGapPredicate.Instance, gapEntries).Length,
                entries = ArrayModule.Map<GapEntry, object>(FSharpFunc<GapEntry, object>.FromConverter(e => new { bit = e.bitText, vendor = e.vendorText, kind = e.kindText, usage = e.usageText, suggestion = e.suggestionText }), gapEntries)
            }, GapReport.jsonOpts);

            // This is the config in force, whether it came from the given JSON or the sidecar, so
            // it can be saved and passed back as mapperConfigJson.
            string suggestedMapperJson = JsonSerializer.Serialize(cfg, PlcReversePipeline.JsonOptionsOverride);
            // Durations are passed as Some only when the map exists and has entries; otherwise the
            // emitter gets None.
            Ds2V2EmitResult ds2V2 = Ds2V2Emitter.emit(projectName, parseResult, graph, csvRows, ioPairs, cfg.durations == null || cfg.durations.Count == 0 ? null : FSharpOption<Dictionary<string, int>>.Some(cfg.durations));

            // The first seven values sit in Item1 to Item7, the next seven in Rest, and the last
            // three in Rest.Rest. runPipelineCore unpacks them by position, so any change in order
            // must be made in both places.
            return new Tuple<Dictionary<string, string>, Dictionary<string, string>, Dictionary<string, string>, CausalGraph, IoTagPair[], FSharpList<CsvRow>, string, Tuple<FSharpList<ErrorUserTag>, string, QualityResult, string, GapEntry[], string, string, Tuple<MapperConfig, string, Ds2V2EmitResult>>>(
                nameByBit, addrBySymbol, commentByBit, graph, ioPairs, csvRows, csvText,
                new Tuple<FSharpList<ErrorUserTag>, string, QualityResult, string, GapEntry[], string, string, Tuple<MapperConfig, string, Ds2V2EmitResult>>(
                    errorTags, errorTagsJson, quality, qualityJson, gapEntries, gapJson, ioTagJson,
                    new Tuple<MapperConfig, string, Ds2V2EmitResult>(cfg, suggestedMapperJson, ds2V2)));
        }

        /// <summary>
        /// Runs every stage after ingestion. It picks the project name, builds the artifacts,
        /// builds the asset package, counts units and rungs, draws the ladders, then assembles the
        /// result with reduced copies of the ingested data. Exceptions from any stage propagate to
        /// the caller.
        /// </summary>
        [CompilationArgumentCounts(new int[] {1, 1})]
        internal static PlcReverseResult runPipelineCore(IngestedPlcProject ingested, PlcReverseOptions opts)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            // A copy, so warnings added during the run leave the ingested warning list untouched.
            List<string> warnings = new List<string>((IEnumerable<string>)ingested.warningList);
            LsplcParseResult parseResult = ingested.parseResult;
            NormalizedTag[] tags = ListModule.ToArray<NormalizedTag>(parseResult.GlobalTagList);
            FSharpOption<string> requestedName = opts.projectName;
            string projectName;
            // Requested "  Line A " becomes "Line A"; with no request and panel "PNL1" the name is
            // "PNL1"; with neither it is "PlcReverseProject".
            if (requestedName != null && !string.IsNullOrWhiteSpace(requestedName.Value))
                projectName = requestedName.Value.Trim();
            else if (!string.IsNullOrWhiteSpace(parseResult.PanelNameText))
                projectName = parseResult.PanelNameText;
            else
                projectName = "PlcReverseProject";

            var artifacts = PlcReversePipeline.BuildPipelineArtifacts(ingested, opts, warnings, parseResult, tags, projectName, null);
            // Address-to-symbol map, used to label the drawings by name.
            Dictionary<string, string> svgNameMap = artifacts.Item1;
            // Symbol-to-address map, handed to SvgPouBuilder as its address map.
            Dictionary<string, string> svgAddrMap = artifacts.Item2;
            // Comment map keyed by both address and symbol.
            Dictionary<string, string> svgCommentMap = artifacts.Item3;
            CausalGraph causalGraph = artifacts.Item4;
            IoTagPair[] ioPairs = artifacts.Item5;
            FSharpList<CsvRow> csvRows = artifacts.Item6;
            string csvText = artifacts.Item7;
            FSharpList<ErrorUserTag> errorTags = artifacts.Rest.Item1;
            string errorTagsJson = artifacts.Rest.Item2;
            QualityResult qualityResult = artifacts.Rest.Item3;
            string qualityJson = artifacts.Rest.Item4;
            GapEntry[] gapEntries = artifacts.Rest.Item5;
            string gapJson = artifacts.Rest.Item6;
            string ioTagJson = artifacts.Rest.Item7;
            MapperConfig suggestedMapperConfig = artifacts.Rest.Rest.Item1;
            string suggestedMapperJson = artifacts.Rest.Rest.Item2;
            Ds2V2EmitResult ds2V2 = artifacts.Rest.Rest.Item3;

            // The package is built from the DS#2 text and every sidecar text. It needs the
            // original DS#2 result with its parsed SDF, which the stored copy below no longer
            // holds.
            PlcAasxResult aasx = PlcToAasxEngine.buildWithSdf(ds2V2.projectName, ds2V2.ds2Text, csvText, ioTagJson, errorTagsJson, qualityJson, gapJson, csvRows, tags, opts.splitDevices, ds2V2.parsedSdfOpt);
            // Package warnings are appended after the pipeline warnings, which keeps their order
            // in the final list.
            foreach (string warning in aasx.warningList)
                warnings.Add(warning);

            // Counts are taken from the full ingested project, including empty units, before the
            // reduced copy below drops the rungs.
            int totalRungCount = 0;
            foreach (Tuple<string, FSharpList<Rung>> pou in ingested.rungsPerPou)
                totalRungCount += pou.Item2.Length;
            int totalPouCount = ingested.rungsPerPou.Length;

            // When drawings are on, units are taken from the unfiltered list, so empty units get
            // drawings too.
            FSharpList<SvgPouOutput> svgLadders = opts.maxSvgPous <= 0
                ? FSharpList<SvgPouOutput>.Empty
                : ListModule.Map<Tuple<string, FSharpList<Rung>>, SvgPouOutput>(new SvgPouBuilder(ingested, opts, svgNameMap, svgCommentMap, svgAddrMap), ListModule.Truncate<Tuple<string, FSharpList<Rung>>>(opts.maxSvgPous, ingested.rungsPerPou));
            // The timer stops before the reduced copies are made, so elapsedMs leaves that work
            // out.
            stopwatch.Stop();

            // The copy keeps the vendor, panel name, FB type map, errors, undetermined count and
            // annotations, and empties the program units, tags and Fuji rungs; the tags remain in
            // the result's Tags array.
            LsplcParseResult strippedParse = new LsplcParseResult(parseResult.VendorName, parseResult.PanelNameText, FSharpList<ProgramUnitDef>.Empty, FSharpList<NormalizedTag>.Empty, FSharpList<FujiRung>.Empty, parseResult.FbTypeMap, parseResult.ErrorList, parseResult.UndeterminedCount, parseResult.AnnotationMap);
            // The per-unit rungs are emptied here; this is why the totals and drawings must be
            // computed before this point.
            IngestedPlcProject strippedIngested = new IngestedPlcProject(ingested.formatKey, ingested.vendorFamily, ingested.isLsVendor, strippedParse, FSharpList<Tuple<string, FSharpList<Rung>>>.Empty, ingested.detectedFileList, ingested.warningList, ingested.slotMapByKey, ingested.xgkSlotList, ingested.xgkSlotMissTotal);
            // Same DS#2 values, but the twelfth argument, the parsed SDF, is cleared to None.
            Ds2V2EmitResult ds2V2Result = new Ds2V2EmitResult(ds2V2.ds2Text, ds2V2.projectName, ds2V2.controllerName, ds2V2.deviceCount, ds2V2.flowCount, ds2V2.coilCount, ds2V2.callCount, ds2V2.arrowCount, ds2V2.diagnostics, ds2V2.errors, ds2V2.unresolvedNames, null, ds2V2.nameMap);

            // Classified bits are passed as an empty array and the one graph fills both graph
            // fields. Warnings are de-duplicated with the first occurrence order kept.
            return new PlcReverseResult(ds2V2.projectName, ingested.formatKey, parseResult.VendorName, ingested.vendorFamily, parseResult.PanelNameText, ingested.detectedFileList, strippedIngested, tags, Array.Empty<ClassifiedBit>(), causalGraph, causalGraph, ioPairs, csvRows, errorTags, qualityResult, qualityJson, gapEntries, gapJson, ioTagJson, csvText, errorTagsJson, suggestedMapperConfig, suggestedMapperJson, ds2V2Result, aasx, svgLadders, totalPouCount, totalRungCount, SeqModule.ToList<string>(SeqModule.Distinct<string>((IEnumerable<string>)warnings)), stopwatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// The summary of one conversion as a JSON object: identity, counts, quality, the DS#2 and
        /// asset-package figures and warnings; row and tag details only when asked for, the
        /// ladder drawings only with includeSvg.
        /// </summary>
        public static System.Text.Json.Nodes.JsonObject toSummaryJsonNode(FSharpOption<string> artifactIdOpt, PlcReverseResult res, bool includeDetails, bool includeSvg)
        {
            // Every nested value is serialized with the shared override options, so changing them
            // changes the summary too.
            JsonSerializerOptions o = PlcReversePipeline.JsonOptionsOverride;
            System.Text.Json.Nodes.JsonObject node = new System.Text.Json.Nodes.JsonObject();
            // The artifact id appears only when it is Some and not blank; otherwise the key is
            // left out.
            if (artifactIdOpt != null && !string.IsNullOrWhiteSpace(artifactIdOpt.Value))
                node["artifactId"] = artifactIdOpt.Value;
            node["projectName"] = res.projectName;
            node["formatKey"] = res.formatKey;
            node["vendor"] = res.vendor;
            node["vendorFamily"] = res.vendorFamily;
            node["panelName"] = res.panelName;
            node["detectedFiles"] = JsonSerializer.SerializeToNode(ListModule.ToArray<string>(res.detectedFiles), o);
            node["elapsedMs"] = res.elapsedMs;
            node["tagCount"] = res.tags.Length;
            // Tags count by I/O kind; a tag of any other kind is in none of the three counts.
            node["inputTagCount"] = ArrayModule.Filter<NormalizedTag>(IsInputTag.Instance, res.tags).Length;
            node["outputTagCount"] = ArrayModule.Filter<NormalizedTag>(IsOutputTag.Instance, res.tags).Length;
            node["memoryTagCount"] = ArrayModule.Filter<NormalizedTag>(IsMemoryTag.Instance, res.tags).Length;
            node["pouCount"] = res.totalPouCount;
            node["rungCount"] = res.totalRungCount;
            // Counted from the capped graph, so it never exceeds the mode's arrow cap.
            node["arrowCount"] = res.causalGraph.Edges.Length;
            node["ioPairCount"] = res.ioPairs.Length;
            node["csvRowCount"] = res.csvRows.Length;
            // Same rule as the I/O pairs: rows whose api is not exactly "-".
            node["mappedRowCount"] = ListModule.Filter<CsvRow>(RowCapNotDashFilter.Instance, res.csvRows).Length;
            // Exact, case-sensitive match on "DO".
            node["digitalOutputRowCount"] = ListModule.Filter<CsvRow>(IsDigitalOutputRow.Instance, res.csvRows).Length;
            // Distinct flow names by default string equality: flows A, A, B give 2.
            node["flowCount"] = SeqModule.Length<string>(SeqModule.Distinct<string>(ListModule.Map<CsvRow, string>(RowCalSelector.Instance, res.csvRows)));
            node["errorTagCount"] = res.errorTags.Length;
            node["gapCount"] = res.gapEntries.Length;
            node["qualityPassed"] = res.qualityResult.passed;
            // Parsed back from the stored text so that quality appears as nested JSON;
            // JsonNode.Parse throws if the text is not valid JSON.
            node["quality"] = System.Text.Json.Nodes.JsonNode.Parse(res.qualityJson);
            System.Text.Json.Nodes.JsonObject ds2 = new System.Text.Json.Nodes.JsonObject();
            ds2["controllerName"] = res.ds2V2.ControllerName;
            ds2["deviceCount"] = res.ds2V2.DeviceCount;
            ds2["flowCount"] = res.ds2V2.FlowCount;
            ds2["workCount"] = res.ds2V2.WorkCount;
            ds2["callCount"] = res.ds2V2.CallCount;
            ds2["diagnostics"] = JsonSerializer.SerializeToNode(ListModule.ToArray(ListModule.Map(DiagnosticToRecord.Instance, res.ds2V2.Diagnostics)), o);
            ds2["errors"] = JsonSerializer.SerializeToNode(ListModule.ToArray<string>(res.ds2V2.Errors), o);
            node["ds2"] = ds2;
            System.Text.Json.Nodes.JsonObject aasx = new System.Text.Json.Nodes.JsonObject();
            aasx["sha256"] = res.aasx.AasxSha256;
            aasx["packageProfile"] = res.aasx.PackageProfile;
            aasx["submodelCount"] = res.aasx.SubmodelCount;
            aasx["entryCount"] = res.aasx.EntryCount;
            aasx["deviceBundleCount"] = res.aasx.DeviceBundleCount;
            node["aasx"] = aasx;
            node["warnings"] = JsonSerializer.SerializeToNode(ListModule.ToArray<string>(res.warnings), o);
            // The large texts and the row and tag lists are left out unless details are requested.
            if (includeDetails)
            {
                node["ds2Text"] = res.ds2V2.Ds2Text;
                node["csvText"] = res.csvText;
                node["csvRows"] = JsonSerializer.SerializeToNode(ListModule.ToArray(ListModule.Map(CsvRowToRecord.Instance, res.csvRows)), o);
                node["errorTags"] = JsonSerializer.SerializeToNode(ListModule.ToArray(ListModule.Map(ErrorTagToRecord.Instance, res.errorTags)), o);
                node["suggestedMapperJson"] = res.suggestedMapperJson;
            }
            // SVG texts are often the largest part, so they are added only on request.
            if (includeSvg)
                node["svgLadders"] = JsonSerializer.SerializeToNode(ListModule.ToArray(ListModule.Map(SvgPouToRecord.Instance, res.svgLadders)), o);
            return node;
        }

        /// <summary>
        /// An ingestion error is returned as Error with the ingestor's message. A successful ingest
        /// goes straight to runPipelineCore, whose exceptions are not caught here.
        /// </summary>
        [CompilationArgumentCounts(new int[] {1, 1})]
        public static FSharpResult<PlcReverseResult, string> convertUploadedFiles(FSharpList<UploadedPlcFile> files, PlcReverseOptions opts)
        {
            FSharpResult<IngestedPlcProject, string> ingestResult = UnifiedPlcIngestor.ingestUploadedFiles(files, opts.vendorHint);
            if (ingestResult.IsError)
                return FSharpResult<PlcReverseResult, string>.NewError(ingestResult.ErrorValue);
            IngestedPlcProject resultValue = ingestResult.ResultValue;
            return FSharpResult<PlcReverseResult, string>.NewOk(PlcReversePipeline.runPipelineCore(resultValue, opts));
        }

        /// <summary>
        /// Same flow as convertUploadedFiles, for a path on disk; the vendor hint goes to the
        /// ingestor unchanged.
        /// </summary>
        [CompilationArgumentCounts(new int[] {1, 1})]
        public static FSharpResult<PlcReverseResult, string> convertLocalPath(string inputPath, PlcReverseOptions opts)
        {
            FSharpResult<IngestedPlcProject, string> ingestResult = UnifiedPlcIngestor.ingestLocalPath(inputPath, opts.vendorHint);
            if (ingestResult.IsError)
                return FSharpResult<PlcReverseResult, string>.NewError(ingestResult.ErrorValue);
            IngestedPlcProject resultValue = ingestResult.ResultValue;
            return FSharpResult<PlcReverseResult, string>.NewOk(PlcReversePipeline.runPipelineCore(resultValue, opts));
        }

        [Serializable]
        internal sealed class NonEmptyRungListFilter : FSharpFunc<Tuple<string, FSharpList<Rung>>, bool>
        {
            [DebuggerNonUserCode]
            internal NonEmptyRungListFilter()
            {
            }

            /// <summary>
            /// TailOrNull is null only for the empty F# list, so this keeps the units that have at
            /// least one rung.
            /// </summary>
            public override bool Invoke(Tuple<string, FSharpList<Rung>> tupledArg)
            {
                string name = tupledArg.Item1;
                FSharpList<Rung> rungs = tupledArg.Item2;
                return rungs.TailOrNull != null;
            }

            internal static readonly NonEmptyRungListFilter Instance = new NonEmptyRungListFilter();
        }

        [Serializable]
        internal sealed class RungListAsEnumerable : FSharpFunc<Tuple<string, FSharpList<Rung>>, Tuple<string, IEnumerable<Rung>>>
        {
            [DebuggerNonUserCode]
            internal RungListAsEnumerable()
            {
            }

            /// <summary>
            /// FSharpList already implements IEnumerable, so this is a cast; the list is not walked
            /// or rebuilt.
            /// </summary>
            public override Tuple<string, IEnumerable<Rung>> Invoke(Tuple<string, FSharpList<Rung>> tupledArg)
            {
                string name = tupledArg.Item1;
                FSharpList<Rung> rungs = tupledArg.Item2;
                return new Tuple<string, IEnumerable<Rung>>(name, (IEnumerable<Rung>)rungs);
            }

            internal static readonly RungListAsEnumerable Instance = new RungListAsEnumerable();
        }

        /// <summary>
        /// Wraps ResolveBitName for callers that need an F# function from bit to name.
        /// </summary>
        [Serializable]
        internal sealed class BitNameResolver : FSharpFunc<string, string>
        {
            public IngestedPlcProject ingested;
            public Dictionary<string, string> nameByBit;

            [DebuggerNonUserCode]
            internal BitNameResolver(IngestedPlcProject ingested, Dictionary<string, string> nameByBit)
            {
                this.ingested = ingested;
                this.nameByBit = nameByBit;
            }

            public override string Invoke(string bit)
            {
                return PlcReversePipeline.ResolveBitName(this.ingested, this.nameByBit, bit);
            }
        }

        [Serializable]
        internal sealed class InputTagSelector : FSharpFunc<Tuple<string, string>, FSharpOption<string>>
        {
            [DebuggerNonUserCode]
            internal InputTagSelector()
            {
            }

            /// <summary>
            /// Accepts pairs whose key is "IN" in any case and returns the value even when it is
            /// blank; any other key gives None.
            /// </summary>
            public override FSharpOption<string> Invoke(Tuple<string, string> tupledArg)
            {
                string key = tupledArg.Item1;
                string val = tupledArg.Item2;
                return key.Equals("IN", StringComparison.OrdinalIgnoreCase) ? FSharpOption<string>.Some(val) : (FSharpOption<string>)null;
            }

            internal static readonly InputTagSelector Instance = new InputTagSelector();
        }

        [Serializable]
        internal sealed class QualifierValueSelector : FSharpFunc<Tuple<string, string>, FSharpOption<string>>
        {
            [DebuggerNonUserCode]
            internal QualifierValueSelector()
            {
            }

            /// <summary>
            /// Accepts a "Q" key in any case or a blank key, but only with a non-blank value.
            /// ("q","Y20") and ("","Y20") give Some "Y20", while ("Q"," ") gives None.
            /// </summary>
            public override FSharpOption<string> Invoke(Tuple<string, string> tupledArg)
            {
                string key = tupledArg.Item1;
                string val = tupledArg.Item2;
                return (key.Equals("Q", StringComparison.OrdinalIgnoreCase) || string.IsNullOrWhiteSpace(key)) && !string.IsNullOrWhiteSpace(val) ? FSharpOption<string>.Some(val) : (FSharpOption<string>)null;
            }

            internal static readonly QualifierValueSelector Instance = new QualifierValueSelector();
        }

        [Serializable]
        internal sealed class IsExternalInputBit : FSharpFunc<string, bool>
        {
            public IngestedPlcProject ingested;
            public Dictionary<string, string> nameByBit;
            public FSharpSet<string> coilSet;

            [DebuggerNonUserCode]
            internal IsExternalInputBit(IngestedPlcProject ingested, Dictionary<string, string> nameByBit, FSharpSet<string> coilSet)
            {
                this.ingested = ingested;
                this.nameByBit = nameByBit;
                this.coilSet = coilSet;
            }

            /// <summary>
            /// A bit counts only if it is not a coil and either starts with "%I" or its resolved
            /// name ends in _I, _IN, _FB, _LS, _RET, _SENS, _SNS or _MON, ignoring case. A non-coil
            /// "M100" that resolves to "Door_LS" passes; "Pump_ON" does not.
            /// </summary>
            public override bool Invoke(string v)
            {
                return !this.coilSet.Contains(v) && (v.StartsWith("%I", StringComparison.OrdinalIgnoreCase) || Regex.IsMatch(PlcReversePipeline.ResolveBitName(this.ingested, this.nameByBit, v), "_(?:I|IN|FB|LS|RET|SENS|SNS|MON)$", RegexOptions.IgnoreCase));
            }
        }

        [Serializable]
        internal sealed class PouAssigner : FSharpFunc<ClassifiedBit, string>
        {
            public IngestedPlcProject ingested;
            public Dictionary<string, string> nameByBit;
            public Dictionary<string, string> pouOfBit;
            public HashSet<string> splitCoils;

            [DebuggerNonUserCode]
            internal PouAssigner(IngestedPlcProject ingested, Dictionary<string, string> nameByBit, Dictionary<string, string> pouOfBit, HashSet<string> splitCoils)
            {
                this.ingested = ingested;
                this.nameByBit = nameByBit;
                this.pouOfBit = pouOfBit;
                this.splitCoils = splitCoils;
            }

            /// <summary>
            /// A bit in the split set, by raw text or resolved name, forms its own group under the
            /// resolved name. Otherwise it goes to the unit that first used it, or "Main" when it
            /// has none.
            /// </summary>
            public override string Invoke(ClassifiedBit cb)
            {
                string key = PlcReversePipeline.ResolveBitName(this.ingested, this.nameByBit, cb.bitText);
                if (this.splitCoils.Contains(cb.bitText) || this.splitCoils.Contains(key))
                    return key;
                string str;
                return !this.pouOfBit.TryGetValue(cb.bitText, out str) ? "Main" : str;
            }
        }

        [Serializable]
        internal sealed class KeyValueToTuple : FSharpFunc<KeyValuePair<string, string>, Tuple<string, string>>
        {
            [DebuggerNonUserCode]
            internal KeyValueToTuple()
            {
            }

            /// <summary>
            /// Turns a dictionary entry into the tuple form that F# helpers take.
            /// </summary>
            public override Tuple<string, string> Invoke(KeyValuePair<string, string> kv)
            {
                return new Tuple<string, string>(kv.Key, kv.Value);
            }

            internal static readonly KeyValueToTuple Instance = new KeyValueToTuple();
        }

        [Serializable]
        internal sealed class RowCapNotDash : FSharpFunc<CsvRow, bool>
        {
            [DebuggerNonUserCode]
            internal RowCapNotDash()
            {
            }

            /// <summary>
            /// Exact match on "-"; any other api, including empty or null, passes.
            /// </summary>
            public override bool Invoke(CsvRow r)
            {
                return !string.Equals(r.rowApi, "-");
            }

            internal static readonly RowCapNotDash Instance = new RowCapNotDash();
        }

        [Serializable]
        internal sealed class RowHasCarValue : FSharpFunc<CsvRow, bool>
        {
            [DebuggerNonUserCode]
            internal RowHasCarValue()
            {
            }

            /// <summary>
            /// True when the row has a non-blank in address, i.e. when an IN pair can be built.
            /// </summary>
            public override bool Invoke(CsvRow r)
            {
                return !string.IsNullOrWhiteSpace(r.rowInAddress);
            }

            internal static readonly RowHasCarValue Instance = new RowHasCarValue();
        }

        [Serializable]
        internal sealed class IsDigitalOutputRow : FSharpFunc<CsvRow, bool>
        {
            [DebuggerNonUserCode]
            internal IsDigitalOutputRow()
            {
            }

            public override bool Invoke(CsvRow r)
            {
                return string.Equals(r.rowApi, "DO");
            }

            internal static readonly IsDigitalOutputRow Instance = new IsDigitalOutputRow();
        }

        [Serializable]
        internal sealed class RowCalSelector : FSharpFunc<CsvRow, string>
        {
            [DebuggerNonUserCode]
            internal RowCalSelector()
            {
            }

            /// <summary>
            /// Selects the flow name, which the summary uses to count distinct flows.
            /// </summary>
            public override string Invoke(CsvRow r)
            {
                return r.rowFlow;
            }

            internal static readonly RowCalSelector Instance = new RowCalSelector();
        }

        [Serializable]
        internal sealed class RowCapNotDashFilter : FSharpFunc<CsvRow, bool>
        {
            [DebuggerNonUserCode]
            internal RowCapNotDashFilter()
            {
            }

            /// <summary>
            /// Same predicate as RowCapNotDash, used by the summary's mapped-row count.
            /// </summary>
            public override bool Invoke(CsvRow r)
            {
                return !string.Equals(r.rowApi, "-");
            }

            internal static readonly RowCapNotDashFilter Instance = new RowCapNotDashFilter();
        }

        [Serializable]
        internal sealed class TagHasAddress : FSharpFunc<NormalizedTag, bool>
        {
            [DebuggerNonUserCode]
            internal TagHasAddress()
            {
            }

            /// <summary>
            /// Blank or whitespace addresses count as missing.
            /// </summary>
            public override bool Invoke(NormalizedTag t)
            {
                return !string.IsNullOrWhiteSpace(t.address);
            }

            internal static readonly TagHasAddress Instance = new TagHasAddress();
        }

        [Serializable]
        internal sealed class TagHasSymbol : FSharpFunc<NormalizedTag, bool>
        {
            [DebuggerNonUserCode]
            internal TagHasSymbol()
            {
            }

            /// <summary>
            /// Blank or whitespace symbols count as missing.
            /// </summary>
            public override bool Invoke(NormalizedTag t)
            {
                return !string.IsNullOrWhiteSpace(t.originalSymbol);
            }

            internal static readonly TagHasSymbol Instance = new TagHasSymbol();
        }

        [Serializable]
        internal sealed class TagHasOptionalValue : FSharpFunc<NormalizedTag, bool>
        {
            [DebuggerNonUserCode]
            internal TagHasOptionalValue()
            {
            }

            /// <summary>
            /// True only when the comment is Some and has visible text, so callers may read its
            /// Value.
            /// </summary>
            public override bool Invoke(NormalizedTag t)
            {
                FSharpOption<string> comment = t.comment;
                if (comment == null)
                    return false;
                string content = comment.Value;
                return !string.IsNullOrWhiteSpace(content);
            }

            internal static readonly TagHasOptionalValue Instance = new TagHasOptionalValue();
        }

        [Serializable]
        internal sealed class SvgPouBuilder : FSharpFunc<Tuple<string, FSharpList<Rung>>, SvgPouOutput>
        {
            public IngestedPlcProject ingested;
            public PlcReverseOptions opts;
            public Dictionary<string, string> svgNameMap;
            public Dictionary<string, string> svgCommentMap;
            public Dictionary<string, string> svgAddrMap;

            [DebuggerNonUserCode]
            internal SvgPouBuilder(IngestedPlcProject ingested, PlcReverseOptions opts, Dictionary<string, string> svgNameMap, Dictionary<string, string> svgCommentMap, Dictionary<string, string> svgAddrMap)
            {
                this.ingested = ingested;
                this.opts = opts;
                this.svgNameMap = svgNameMap;
                this.svgCommentMap = svgCommentMap;
                this.svgAddrMap = svgAddrMap;
            }

            /// <summary>
            /// Draws one unit three ways over the same truncated rung list. With 55 rungs and a
            /// limit of 40, 40 are drawn and truncatedRungs is 15; a limit of 0 still draws one
            /// rung.
            /// </summary>
            public override SvgPouOutput Invoke(Tuple<string, FSharpList<Rung>> tupledArg)
            {
                string pouName = tupledArg.Item1;
                FSharpList<Rung> rungs = tupledArg.Item2;
                int maxSvgRungsPerPou = this.opts.maxSvgRungsPerPou;
                FSharpList<Rung> plcRungs = ListModule.Truncate<Rung>(1 < maxSvgRungsPerPou ? maxSvgRungsPerPou : 1, rungs);
                int num1 = rungs.Length - plcRungs.Length;
                int num2 = 0 < num1 ? num1 : 0;
                // With an empty name map, a plain drawing stands in for the symbol view.
                string bySym = this.svgNameMap.Count <= 0 ? SvgLadderBuilder.buildSimple(plcRungs, 16) : SvgLadderBuilder.buildWithSymbols(plcRungs, 16, this.svgNameMap, this.ingested.isLsVendor);
                // With an empty address map, a plain drawing stands in for the address view.
                string byAddr = this.svgAddrMap.Count <= 0 ? SvgLadderBuilder.buildSimple(plcRungs, 16) : SvgLadderBuilder.buildWithAddresses(plcRungs, 16, this.svgAddrMap);
                // The comment view is always built, even from an empty map.
                string byComment = SvgLadderBuilder.buildWithComments(plcRungs, 16, this.svgCommentMap, this.ingested.isLsVendor);
                return new SvgPouOutput(pouName, rungs.Length, num2, bySym, byAddr, byComment);
            }
        }

        [Serializable]
        internal sealed class IsInputTag : FSharpFunc<NormalizedTag, bool>
        {
            [DebuggerNonUserCode]
            internal IsInputTag()
            {
            }

            /// <summary>
            /// Tags whose I/O kind is In.
            /// </summary>
            public override bool Invoke(NormalizedTag t)
            {
                return t.ioKind.Equals((object)IoKind.In, LanguagePrimitives.GenericEqualityComparer);
            }

            internal static readonly IsInputTag Instance = new IsInputTag();
        }

        [Serializable]
        internal sealed class IsOutputTag : FSharpFunc<NormalizedTag, bool>
        {
            [DebuggerNonUserCode]
            internal IsOutputTag()
            {
            }

            /// <summary>
            /// Tags whose I/O kind is Out.
            /// </summary>
            public override bool Invoke(NormalizedTag t)
            {
                return t.ioKind.Equals((object)IoKind.Out, LanguagePrimitives.GenericEqualityComparer);
            }

            internal static readonly IsOutputTag Instance = new IsOutputTag();
        }

        [Serializable]
        internal sealed class IsMemoryTag : FSharpFunc<NormalizedTag, bool>
        {
            [DebuggerNonUserCode]
            internal IsMemoryTag()
            {
            }

            /// <summary>
            /// Tags whose I/O kind is Memory.
            /// </summary>
            public override bool Invoke(NormalizedTag t)
            {
                return t.ioKind.Equals((object)IoKind.Memory, LanguagePrimitives.GenericEqualityComparer);
            }

            internal static readonly IsMemoryTag Instance = new IsMemoryTag();
        }

        [Serializable]
        internal sealed class DiagnosticToRecord : FSharpFunc<Melronor.Core.Diagnostic, DiagnosticRecord<string, string, int, string, string, string>>
        {
            [DebuggerNonUserCode]
            internal DiagnosticToRecord()
            {
            }

            /// <summary>
            /// Fields go in by position (code, fix hint, line, message, path, severity), so
            /// reordering the record's parameters would change which JSON key gets which value.
            /// </summary>
            public override DiagnosticRecord<string, string, int, string, string, string> Invoke(Melronor.Core.Diagnostic d)
            {
                return new DiagnosticRecord<string, string, int, string, string, string>(d.Code, d.FixHint, d.Line, d.Message, d.Path, d.Severity);
            }

            internal static readonly DiagnosticToRecord Instance = new DiagnosticToRecord();
        }

        [Serializable]
        internal sealed partial class ErrorTagToRecord : FSharpFunc<ErrorUserTag, ErrorTagRecord<string, string, string, string, string>>
        {
            [DebuggerNonUserCode]
            internal ErrorTagToRecord()
            {
            }

            /// <summary>
            /// Category and source are written as their ToString text, so the JSON holds names
            /// rather than numbers.
            /// </summary>
            public override ErrorTagRecord<string, string, string, string, string> Invoke(ErrorUserTag t)
            {
                return new ErrorTagRecord<string, string, string, string, string>(t.tagAddress, t.tagCategory.ToString(), t.tagComment, t.tagName, t.tagSource.ToString());
            }

            internal static readonly ErrorTagToRecord Instance = new ErrorTagToRecord();
        }

        [Serializable]
        internal sealed class CsvRowToRecord : FSharpFunc<CsvRow, CsvRowRecord<string, string, string, string, string, string, string, string, string>>
        {
            [DebuggerNonUserCode]
            internal CsvRowToRecord()
            {
            }

            /// <summary>
            /// Positional order: api, device, flow, in address, in name, out address, out name,
            /// system, work; this differs from the CSV column order.
            /// </summary>
            public override CsvRowRecord<string, string, string, string, string, string, string, string, string> Invoke(CsvRow r)
            {
                return new CsvRowRecord<string, string, string, string, string, string, string, string, string>(r.rowApi, r.rowDevice, r.rowFlow, r.rowInAddress, r.rowInName, r.rowOutAddress, r.rowOutName, r.rowSystem, r.rowWork);
            }

            internal static readonly CsvRowToRecord Instance = new CsvRowToRecord();
        }

        [Serializable]
        internal sealed class SvgPouToRecord : FSharpFunc<SvgPouOutput, SvgPouRecord<string, int, string, string, string, int>>
        {
            [DebuggerNonUserCode]
            internal SvgPouToRecord()
            {
            }

            /// <summary>
            /// Positional order: unit name, rung count, address SVG, comment SVG, name SVG,
            /// truncated count.
            /// </summary>
            public override SvgPouRecord<string, int, string, string, string, int> Invoke(SvgPouOutput s)
            {
                return new SvgPouRecord<string, int, string, string, string, int>(s.pouName, s.rungCount, s.svgByAddress, s.svgByComment, s.svgByName, s.truncatedRungs);
            }

            internal static readonly SvgPouToRecord Instance = new SvgPouToRecord();
        }
    }
}
