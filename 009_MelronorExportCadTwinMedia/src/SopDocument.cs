/*
 * Holds one SOP record of twenty fields and gives it value semantics. The fields cover project
 * identity, source and build digests, scan and cycle-time figures, product specs, flow sheets,
 * origin sequence, coverage rows, completeness status, title block, declared utilities and
 * language. The constructor stores every argument as is, and the properties only read the fields
 * back. Ordering, equality and hashing check a few leading fields inline with ordinal string
 * operations, then hand the rest to App.Lookup.StructuralOperations, passing this instance and the
 * other one. The overloads that take a comparer follow a separate path from the plain ones and
 * check different leading fields before delegating.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using App.Lookup;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Export.CadTwinMedia
{
    /// <summary>
    /// The SOP typed record: project identity, scan timing, cycle-time
    /// figures, product specs, flow sheets, coverage rows, title block and
    /// declared utilities. Carries value Equals/CompareTo/GetHashCode via
    /// structural equality, not reference identity.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class SopDocument : IEquatable<SopDocument>, global::System.Collections.IStructuralEquatable, IComparable<SopDocument>, IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Primary sort key in both CompareTo overloads. It is also the only field the plain Equals
        /// checks inline before it delegates to EqualsFields.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string projectName;

        /// <summary>
        /// Second sort key, compared ordinally, with null ordering before any non-null value.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string projectUid;

        /// <summary>
        /// Third sort key. In the comparer overload of CompareTo a negative difference here ends
        /// the comparison, while zero or a positive difference is passed on to CompareFieldsWith.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string languageVersion;

        /// <summary>
        /// Compared by value only in the comparer overload of Equals; no range check is applied, so
        /// zero or negative values are stored as given.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int scanPeriodMs;

        /// <summary>
        /// Checked with ordinal equality in the comparer overload of Equals, after scanPeriodMs and
        /// before the remaining fields go to EqualsFieldsWith.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string sourceHash;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string sourceSha;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string buildCommit;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string sealDigest;

        /// <summary>
        /// The three cycle-time integers are stored as supplied; this type neither derives one from
        /// another nor checks them against scanPeriodMs.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int nominalPhysicalCtMs;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int scanQuantizedCtMs;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int scanOverheadMs;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string ctBasis;

        /// <summary>
        /// F# lists are immutable, so holding the caller's list reference does not let the caller
        /// add or remove specs later.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<string> productSpecs;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<SopFlowSheet> flows;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<string> originSequence;

        /// <summary>
        /// Each element is a SopCoverageRow, which carries its own ordinal value equality and
        /// ordering over kind, item and mapped steps.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<SopCoverageRow> coverage;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string completenessStatus;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal LayoutTitleBlock titleBlock;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<Tuple<string, string>> declaredUtilities;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string language;
        /// <summary>
        /// Assigns all twenty arguments without validation, so null strings or null lists are
        /// stored unchanged and surface only when a consumer reads them. DynamicDependency keeps
        /// this type's fields and properties for trimming tools.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields, typeof(SopDocument))]
        public SopDocument(string projectName, string projectUid, string languageVersion, int scanPeriodMs, string sourceHash, string sourceSha, string buildCommit, string sealDigest, int nominalPhysicalCtMs, int scanQuantizedCtMs, int scanOverheadMs, string ctBasis, FSharpList<string> productSpecs, FSharpList<SopFlowSheet> flows, FSharpList<string> originSequence, FSharpList<SopCoverageRow> coverage, string completenessStatus, LayoutTitleBlock titleBlock, FSharpList<Tuple<string, string>> declaredUtilities, string language)
        {
            this.projectName = projectName;
            this.projectUid = projectUid;
            this.languageVersion = languageVersion;
            this.scanPeriodMs = scanPeriodMs;
            this.sourceHash = sourceHash;
            this.sourceSha = sourceSha;
            this.buildCommit = buildCommit;
            this.sealDigest = sealDigest;
            this.nominalPhysicalCtMs = nominalPhysicalCtMs;
            this.scanQuantizedCtMs = scanQuantizedCtMs;
            this.scanOverheadMs = scanOverheadMs;
            this.ctBasis = ctBasis;
            this.productSpecs = productSpecs;
            this.flows = flows;
            this.originSequence = originSequence;
            this.coverage = coverage;
            this.completenessStatus = completenessStatus;
            this.titleBlock = titleBlock;
            this.declaredUtilities = declaredUtilities;
            this.language = language;
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string ProjectName
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return projectName; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string ProjectUid
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return projectUid; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public string LanguageVersion
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return languageVersion; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public int ScanPeriodMs
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return scanPeriodMs; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public string SourceHash
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return sourceHash; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public string SourceSha
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return sourceSha; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
        public string BuildCommit
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return buildCommit; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
        public string SealDigest
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return sealDigest; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
        public int NominalPhysicalCtMs
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return nominalPhysicalCtMs; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
        public int ScanQuantizedCtMs
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return scanQuantizedCtMs; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
        public int ScanOverheadMs
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return scanOverheadMs; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
        public string CtBasis
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return ctBasis; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
        public FSharpList<string> ProductSpecs
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return productSpecs; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
        public FSharpList<SopFlowSheet> Flows
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return flows; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 14)]
        public FSharpList<string> OriginSequence
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return originSequence; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 15)]
        public FSharpList<SopCoverageRow> Coverage
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return coverage; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 16)]
        public string CompletenessStatus
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return completenessStatus; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 17)]
        public LayoutTitleBlock TitleBlock
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return titleBlock; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 18)]
        public FSharpList<Tuple<string, string>> DeclaredUtilities
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return declaredUtilities; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 19)]
        public string Language
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return language; }
        }

        public override string ToString()
        {
            // %+A prints every field by name, nested lists included, so the output grows with the
            // number of flows, specs and coverage rows.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SopDocument, string>>(
                new PrintfFormat<FSharpFunc<SopDocument, string>, Unit, string, string, SopDocument>("%+A")).Invoke(this);
        }

        public int CompareTo(SopDocument obj)
        {
            // A non-null document always sorts after null.
            if (obj == null)
            {
                return 1;
            }
            // Name, then uid, then language version are compared ordinally; only a tie on all
            // three reaches CompareFields, which gets both instances and decides the result from
            // there.
            int result = string.CompareOrdinal(projectName, obj.projectName);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(projectUid, obj.projectUid);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(languageVersion, obj.languageVersion);
            if (result != 0)
            {
                return result;
            }
            return App.Lookup.StructuralOperations.CompareFields(this, obj, null);
        }

        public int CompareTo(object obj)
        {
            // A null argument casts to null and returns 1, while a non-SopDocument argument makes
            // the cast throw InvalidCastException.
            return CompareTo((SopDocument)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            // Same cast rule as the object overload: null sorts first and other types throw.
            SopDocument other = (SopDocument)obj;
            if (other == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(projectName, other.projectName);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(projectUid, other.projectUid);
            if (result != 0)
            {
                return result;
            }
            // A negative version difference returns at once. Zero or a positive value is handed to
            // CompareFieldsWith together with the comparer, which produces the final result.
            // Example: version "1.0" against "1.1" gives a negative value and returns here, while
            // "1.1" against "1.0" goes on to CompareFieldsWith.
            int versionResult = string.CompareOrdinal(languageVersion, other.languageVersion);
            if (versionResult < 0)
            {
                return versionResult;
            }
            return App.Lookup.StructuralOperations.CompareFieldsWith(comp, this, other, versionResult, null);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            // Hashing is left entirely to HashFields with the given comparer; equal documents must
            // hash alike, so any field Equals checks inline has to stay covered by what HashFields
            // combines.
            return App.Lookup.StructuralOperations.HashFields(comp, this, null);
        }

        public override int GetHashCode()
        {
            // Routes through the comparer overload with F#'s generic equality comparer, so both
            // calls give the same value for that comparer.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(SopDocument obj, IEqualityComparer comp)
        {
            // A null document is never equal to this one.
            if (obj == null)
            {
                return false;
            }
            // The checks short-circuit on the first mismatch, so EqualsFieldsWith is reached only
            // when name, uid, language version, scan period and source hash all match.
            return string.Equals(projectName, obj.projectName)
                && string.Equals(projectUid, obj.projectUid)
                && string.Equals(languageVersion, obj.languageVersion)
                && scanPeriodMs == obj.scanPeriodMs
                && string.Equals(sourceHash, obj.sourceHash)
                && App.Lookup.StructuralOperations.EqualsFieldsWith(this, obj, comp, null);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // The as-cast turns a null or non-SopDocument argument into false instead of throwing.
            SopDocument other = obj as SopDocument;
            if (other != null)
            {
                return Equals(other, comp);
            }
            return false;
        }

        public bool Equals(SopDocument obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Only projectName is checked inline here and every other field is left to
            // EqualsFields, so this overload and the comparer one reach StructuralOperations after
            // different inline checks.
            return string.Equals(projectName, obj.projectName)
                && App.Lookup.StructuralOperations.EqualsFields(this, obj, null);
        }

        public override bool Equals(object obj)
        {
            // Same as-cast rule: null or another type yields false.
            SopDocument other = obj as SopDocument;
            if (other != null)
            {
                return Equals(other);
            }
            return false;
        }
    }
}
