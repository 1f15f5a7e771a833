/*
 * Builds a Digital Product Passport package. The public entry point normalises the DSL source
 * text, rejects empty input and passes the rest to eaj. BuildShellsAndSubmodels turns each
 * selected traced passport into one AAS shell document and either five or six submodel documents;
 * the governance options decide whether the sixth, carbon-footprint submodel is built.
 * BuiltDppAasxResult is an immutable record for a built package: package bytes, a hash string, the
 * correlation result and three counts. Its equality, hashing and ordering cover all six fields.
 * CarbonFootprintOptions is a record of carbon-footprint inputs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Nodes;
using Melronor.Codegen;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.Aas;

public static partial class DppTraceabilityEngine
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class CarbonFootprintOptions : IEquatable<CarbonFootprintOptions>, IStructuralEquatable, IComparable<CarbonFootprintOptions>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string CalculationMethod2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<string> LifeCyclePhases2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string ReferenceImpactUnit2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double QuantityOfMeasure2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string PublicationDateValue;

        /// <summary>
        /// Each ...OptValue field is an F# option in which null means absent, so a reader must test
        /// for null before reading .Value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<double> ExplicitPcfCo2eqOptValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<double> EnergyKwhOptValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<double> MachinePowerKwOptValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<double> GridEmissionFactorOptValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<double> MaterialCo2eqKgOptValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> ExplanatoryStatementOptValue;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string CalculationMethod { [DebuggerNonUserCode] get { return CalculationMethod2; } }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpList<string> LifeCyclePhases { [DebuggerNonUserCode] get { return LifeCyclePhases2; } }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string ReferenceImpactUnit { [DebuggerNonUserCode] get { return ReferenceImpactUnit2; } }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public double QuantityOfMeasure { [DebuggerNonUserCode] get { return QuantityOfMeasure2; } }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class BuiltDppAasxResult : IEquatable<BuiltDppAasxResult>, IStructuralEquatable, IComparable<BuiltDppAasxResult>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal byte[] aasxBytes;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string aasxSha256;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal QualityDppCorrelation.DppCorrelationResult correlation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int equipmentShellCount;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int productPassportShellCount;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int submodelCount;

        /// <summary>
        /// Stores each argument as given, and the byte array is kept by reference, so a caller that
        /// later changes that array also changes this record's contents and its hash.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BuiltDppAasxResult))]
        public BuiltDppAasxResult(byte[] aasxBytes, string aasxSha256, QualityDppCorrelation.DppCorrelationResult correlation, int equipmentShellCount, int productPassportShellCount, int submodelCount)
        {
            this.aasxBytes = aasxBytes;
            this.aasxSha256 = aasxSha256;
            this.correlation = correlation;
            this.equipmentShellCount = equipmentShellCount;
            this.productPassportShellCount = productPassportShellCount;
            this.submodelCount = submodelCount;
        }

        /// <summary>
        /// Uses the generic equality comparer so that the byte array is hashed by content, matching
        /// how the parameterless Equals treats it.
        /// </summary>
        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public override string ToString()
        {
            // Renders the record with F# structured "%+A" formatting, which prints field names
            // alongside values.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<BuiltDppAasxResult, string>>(new PrintfFormat<FSharpFunc<BuiltDppAasxResult, string>, Unit, string, string, BuiltDppAasxResult>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders records first by package bytes, then by the hash string with ordinal
        /// (culture-free) comparison, and only on a tie in both does it defer to dyy.
        /// </summary>
        public int CompareTo(BuiltDppAasxResult obj)
        {
            if (this == null)
            {
                if (obj == null)
                {
                    return 0;
                }
                return -1;
            }
            if (obj == null)
            {
                return 1;
            }
            // The byte arrays are compared with the structural generic comparer rather than by
            // reference.
            int n = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(LanguagePrimitives.GenericComparer, aasxBytes, obj.aasxBytes);
            if (n < 0) return n;
            if (n > 0) return n;
            int n15 = (string.CompareOrdinal(aasxSha256, obj.aasxSha256));
            if (n15 < 0) return n15;
            if (n15 > 0) return n15;
            // Reached only when both the bytes and the hash string are equal; the record pair is
            // handed to dyy with a trailing null argument.
            return dyy(this, obj, null);
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException when obj is neither null nor a
            // BuiltDppAasxResult.
            return CompareTo((BuiltDppAasxResult)obj);
        }

        /// <summary>
        /// Same ordering as CompareTo(BuiltDppAasxResult), except that the caller's comparer is
        /// used for the bytes and dyz receives it for the tie-break; the hash string is still
        /// compared ordinally whatever comparer is passed.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            var obj2 = (BuiltDppAasxResult)obj;
            if (this == null)
            {
                if (obj2 == null)
                {
                    return 0;
                }
                return -1;
            }
            if (obj2 == null)
            {
                return 1;
            }
            int n = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<byte[]>(comp, aasxBytes, obj2.aasxBytes);
            if (n < 0) return n;
            if (n > 0) return n;
            int n15 = (string.CompareOrdinal(aasxSha256, obj2.aasxSha256));
            if (n15 < 0) return n15;
            if (n15 > 0) return n15;
            return dyz(comp, this, obj2, null);
        }

        /// <summary>
        /// Folds the fields in reverse declaration order with hash = -1640531527 + (fieldHash +
        /// (hash &lt;&lt; 6) + (hash &gt;&gt; 2)); arithmetic is unchecked, so overflow wraps
        /// silently.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this == null)
            {
                return 0;
            }
            int hash = 0;
            // Worked example: starting from 0 with submodelCount 6 gives -1640531527 + 6 =
            // -1640531521, and that value is shifted and mixed in the next step.
            hash = -1640531527 + (submodelCount + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (productPassportShellCount + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (equipmentShellCount + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (correlation.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            // A null hash string contributes 0, and the string's own GetHashCode is used here
            // rather than comp.
            int shaHash = (aasxSha256 != null) ? aasxSha256.GetHashCode() : 0;
            hash = -1640531527 + (shaHash + ((hash << 6) + (hash >> 2)));
            // The package bytes are mixed in last and hashed through comp, by content.
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, aasxBytes) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public sealed override bool Equals(object obj)
        {
            // The as cast turns any object that is not a BuiltDppAasxResult into null, so such a
            // comparison returns false.
            return Equals(obj as BuiltDppAasxResult);
        }

        /// <summary>
        /// Two records are equal only when all six fields match: bytes and correlation through
        /// comp, the hash string by ordinal string equality, and the three counts by value.
        /// </summary>
        public bool Equals(BuiltDppAasxResult obj, IEqualityComparer comp)
        {
            if (this == null)
            {
                return obj == null;
            }
            var obj2 = (BuiltDppAasxResult)obj;
            return (obj2 != null)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<byte[]>(comp, aasxBytes, obj2.aasxBytes)
                && string.Equals((aasxSha256), (obj2.aasxSha256))
                && correlation.Equals((object)obj2.correlation, comp)
                && (equipmentShellCount == obj2.equipmentShellCount)
                && (productPassportShellCount == obj2.productPassportShellCount)
                && submodelCount == obj2.submodelCount;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            var tupledArg = this;
            // Returns false for anything that is not a BuiltDppAasxResult before the typed
            // overload is reached.
            return (obj is BuiltDppAasxResult objTyped) && tupledArg.Equals(objTyped, comp);
        }

        public bool Equals(BuiltDppAasxResult obj)
        {
            if (this == null)
            {
                return obj == null;
            }
            // Bytes are compared element by element rather than by reference, so two separately
            // built packages with identical content and metadata are equal.
            return (obj != null)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<byte[]>(aasxBytes, obj.aasxBytes)
                && string.Equals((aasxSha256), (obj.aasxSha256))
                && correlation.Equals(obj.correlation)
                && (equipmentShellCount == obj.equipmentShellCount)
                && (productPassportShellCount == obj.productPassportShellCount)
                && submodelCount == obj.submodelCount;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public byte[] AasxBytes { [DebuggerNonUserCode] get { return aasxBytes; } }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string AasxSha256 { [DebuggerNonUserCode] get { return aasxSha256; } }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public QualityDppCorrelation.DppCorrelationResult Correlation { [DebuggerNonUserCode] get { return correlation; } }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public int EquipmentShellCount { [DebuggerNonUserCode] get { return equipmentShellCount; } }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public int ProductPassportShellCount { [DebuggerNonUserCode] get { return productPassportShellCount; } }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public int SubmodelCount { [DebuggerNonUserCode] get { return submodelCount; } }
    }

    /// <summary>
    /// Walks selectedPassports in order. For each passport it adds the Nameplate, DppMetadata,
    /// HierarchicalStructures, ExecutedProcesses and TechnicalData submodels, then CarbonFootprint
    /// when governance supplies its options. It also adds one shell whose submodel id list follows
    /// that same order. Returns the shells in passport order and all submodels flattened, grouped
    /// per passport.
    /// </summary>
    internal static Tuple<FSharpList<AasShellDoc>, FSharpList<AasSubmodelDoc>> BuildShellsAndSubmodels(ControlProjectIr ir, string srcHash, DppGovernanceOptions gov, QualityDppCorrelation.DppCorrelationResult corr, FSharpList<QualityDppCorrelation.TracedProductPassport> selectedPassports, string projectSegment, string facilityAssetUri, FSharpMap<string, Tuple<string, string>> hsIdByToken, FSharpOption<QualityDppCorrelation.CulpritWorkRank> topCulpritOpt, FSharpOption<string> equipShellIdOpt, FSharpOption<string> equipSeqSmIdOpt)
    {
        var acc = new List<AasShellDoc>();
        var sms = new List<AasSubmodelDoc>();
        var idx = ListModule.Indexed(selectedPassports);
        // An F# list ends in an empty node whose tail is null, so the loop visits every real
        // element and stops without reading the empty node's head.
        for (FSharpList<Tuple<int, QualityDppCorrelation.TracedProductPassport>> tup = idx; tup.TailOrNull is not null; tup = tup.TailOrNull)
        {
            var ordIndex = tup.HeadOrDefault.Item1;
            var passport = tup.HeadOrDefault.Item2;
            var identSeg = encodeIdentitySegment(passport.ProductKey);
            var shellId = BuildShellId(projectSegment, passport.ProductKey);
            // refs is passed into the Nameplate, DppMetadata and HierarchicalStructures builders
            // and is also stored on the shell, so every one of them sees the same asset path.
            var refs = BuildAssetPath(gov, projectSegment, passport);
            // The id pattern is urn:melronor:aas:sm:dpp:{project}:{identity}:{kind}. For example,
            // project "p1" and identity "k7" give urn:melronor:aas:sm:dpp:p1:k7:Nameplate.
            var nameplateSmId = FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("urn:melronor:aas:sm:dpp:%s:%s:Nameplate")), projectSegment, identSeg);
            var dppMetadataSmId = FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("urn:melronor:aas:sm:dpp:%s:%s:DppMetadata")), projectSegment, identSeg);
            // The hierarchical-structures id comes from BuildHierarchicalStructuresId, not from
            // the urn:melronor:aas:sm:dpp pattern, and is built from the raw ProductKey rather
            // than identSeg.
            var hsPassportId = BuildHierarchicalStructuresId(projectSegment, passport.ProductKey);
            var execuSmId = FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("urn:melronor:aas:sm:dpp:%s:%s:ExecutedProcesses")), projectSegment, identSeg);
            var technicalDataSmId = FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("urn:melronor:aas:sm:dpp:%s:%s:TechnicalData")), projectSegment, identSeg);
            var nameplateSm = buildNameplateSubmodel(nameplateSmId, ir.ProjectName, gov, refs, passport);
            var dppMetadataSm = buildDppMetadataSubmodel(dppMetadataSmId, ir.ProjectName, gov, refs, passport);
            var hierarchicalStructuresSm = buildHierarchicalStructuresSubmodel(hsPassportId, refs, hsIdByToken, passport);
            var execuSm = buildExecutedProcessesSubmodel(execuSmId, ir.ProjectName, facilityAssetUri, srcHash, gov, equipShellIdOpt, equipSeqSmIdOpt, passport);
            // TechnicalData alone receives the correlation's evidence class and the optional top
            // culprit, so these are the same for every passport in the call.
            var technicalDataSm = buildTechnicalDataSubmodel(technicalDataSmId, ir.ProjectName, srcHash, corr.EvidenceClass, gov, topCulpritOpt, passport);
            sms.Add(nameplateSm);
            sms.Add(dppMetadataSm);
            sms.Add(hierarchicalStructuresSm);
            sms.Add(execuSm);
            sms.Add(technicalDataSm);
            FSharpOption<string> cfSmIdOpt;
            // A null option means no carbon-footprint options are configured; the passport then
            // gets exactly five submodels, and its shell lists exactly five ids.
            var source = gov.CarbonFootprintOptValue;
            if (source is not null)
            {
                var options = source;
                var cfUnwrap = options.Value;
                // Uses the same pattern as the other ids, for example project "p1" and identity
                // "k7" give urn:melronor:aas:sm:dpp:p1:k7:CarbonFootprint.
                var cfSmId = FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("urn:melronor:aas:sm:dpp:%s:%s:CarbonFootprint")), projectSegment, identSeg);
                var cfSm = buildCarbonFootprintSubmodel(cfSmId, srcHash, cfUnwrap, passport);
                sms.Add(cfSm);
                cfSmIdOpt = FSharpOption<string>.Some(cfSmId);
            }
            else
            {
                // Leaving this None keeps the shell's reference list in step with the submodels
                // actually added above.
                cfSmIdOpt = null;
            }
            // Despite its name, this value is the encoded Regime and feeds only the asset type
            // string, not the shell id.
            var ppPerProductShellId = encodeIdentitySegment(passport.Regime);
            // ModelTemplate joins give "Type:urn:melronor:aas:asset-type:ProductModel:" plus the
            // encoded regime, and every other join mode gives the ProductInstance form.
            var assetType = passport.JoinMode.Equals(QualityDppCorrelation.JoinMode.ModelTemplate, LanguagePrimitives.GenericEqualityComparer) ? "Type:urn:melronor:aas:asset-type:ProductModel:" + ppPerProductShellId : "urn:melronor:aas:asset-type:ProductInstance:" + ppPerProductShellId;
            // The position is 1-based and zero-padded to at least three digits. For example, index
            // 0 and sanitised key "ABC" give AAS_DPP_001_ABC, and index 999 gives
            // AAS_DPP_1000_ABC.
            var idShortPp = FSharpFunc<int, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<string, string>>, Unit, string, string, Tuple<int, string>>("AAS_DPP_%03d_%s")), ordIndex + 1, sanitizeIdShortPart(passport.ProductKey));
            var acc2 = acc;
            var shellId2 = shellId;
            var idShort = idShortPp;
            // The display name shows the token id and conformity status, for example token "T9"
            // with status "Pass" gives "DPP — T9 (Pass)".
            FSharpOption<string> displayName = FSharpOption<string>.Some(FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("DPP — %s (%s)")), passport.TokenId, passport.ConformityStatus));
            var assetType2 = assetType;
            var referenceToSubmodelIds = refs;
            // The ids are collected in the same order the submodels were added to sms, so shell
            // references and submodel documents line up one to one.
            var derivedListB = default(ListCollector<string>);
            derivedListB.Add(nameplateSmId);
            derivedListB.Add(dppMetadataSmId);
            derivedListB.Add(hsPassportId);
            derivedListB.Add(execuSmId);
            derivedListB.Add(technicalDataSmId);
            var source2 = cfSmIdOpt;
            if (source2 is not null)
            {
                // Appended last, matching the position of the carbon-footprint submodel in sms.
                derivedListB.Add(source2.Value);
            }
            var submodelRefsSubmodelIds = derivedListB.Close();
            acc2.Add(new AasShellDoc(shellId2, idShort, displayName, assetType2, referenceToSubmodelIds, submodelRefsSubmodelIds));
        }
        // Both lists are copied out of the mutable accumulators, so the caller receives F# lists
        // that later changes to acc or sms cannot affect.
        return new Tuple<FSharpList<AasShellDoc>, FSharpList<AasSubmodelDoc>>(SeqModule.ToList(acc), SeqModule.ToList(sms));
    }

    /// <summary>
    /// Resets the concept-spec counter to zero on first use of the engine, before any of its static
    /// members run.
    /// </summary>
    static DppTraceabilityEngine()
    {
        AasRepositoryHelpers.ConceptSpecCatalog.ConceptSpecCount = 0;
        int unused = AasRepositoryHelpers.ConceptSpecCatalog.ConceptSpecCount;
    }

    /// <summary>
    /// Returns Ok with the built package or Error with a (code, message) pair. The concept-spec
    /// registration step runs before the source is even checked, so it happens even when the call
    /// is rejected.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1, 1 })]
    public static FSharpResult<BuiltDppAasxResult, Tuple<string, string>> buildDppAasxPackageWithProvenance(string rawSource, FSharpOption<string> documentStemOpt, int scanPeriodMs, JsonObject dppOptions, FSharpOption<string> exactSourceHashOpt, string sourceCommitSha, string buildCommit)
    {
        ensureConceptSpecsRegistered();
        // A null source becomes an empty string, and CRLF line endings are folded to LF so that
        // later stages see one line-ending form.
        var source = (rawSource != null) ? rawSource.Replace("\r\n", "\n") : "";
        var src = source;
        // Whitespace-only input counts as empty too, so "  \n " is rejected with
        // DPP-E422_EMPTY_SOURCE instead of reaching package generation.
        if (string.IsNullOrWhiteSpace(src))
        {
            return FSharpResult<BuiltDppAasxResult, Tuple<string, string>>.NewError(new Tuple<string, string>("DPP-E422_EMPTY_SOURCE", "Cannot generate Digital Product Passport AASX from empty DSL source."));
        }
        // All remaining work goes to eaj with the normalised source and the caller's options
        // unchanged, plus a trailing null argument.
        return eaj(documentStemOpt, scanPeriodMs, dppOptions, exactSourceHashOpt, sourceCommitSha, buildCommit, src, null);
    }
}
