/*
 * Holds one immutable export result as an F# record type: five descriptive strings, a list of user
 * function block names, several rung and tag counts, a percentage, four generated text payloads
 * and a hash string, all set once by the constructor and exposed through read-only properties.
 * Ordering compares TargetProfile and then Vendor by ordinal string comparison and hands any tie
 * to StructuralHelpers. Equality checks TargetProfile directly before delegating the remaining
 * fields the same way. Hashing always goes through StructuralHelpers, and the overloads without a
 * comparer route through the same path as those that take one.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using AddressValidation;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcVendors.OmronSysmac
{
    /// <summary>
    /// The RecordType mapping lets F# reflection and printing treat this class as a record, with
    /// fields ordered by the Field indices on the properties below.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class OmronSysmacBundle : IEquatable<OmronSysmacBundle>, IStructuralEquatable, IComparable<OmronSysmacBundle>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Backing fields are hidden from the debugger so that only the matching property appears
        /// in watch windows, not the value twice.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string targetProfileValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string vendorValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string plcSeriesValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string engineeringToolValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string programNameValue;

        /// <summary>
        /// Stored by reference as an immutable F# list, and the constructor never checks its length
        /// against userFbCountValue, so the two can disagree.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> userFbNamesList;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int userFbCountValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int userFbBodyRungCountValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int flatRungCountValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int minimizedRungCountValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int mainLdRungCountValue;

        /// <summary>
        /// Kept as a double, unlike the integer counts, and never derived here from the rung
        /// counts; whatever the caller passes is stored unchanged.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double rungReductionPctValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int directPhysicalOutputWriteTagsValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string sysmacPlcopenXmlValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string sysmacUserFbStValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string sysmacEtherCatTagsTsvValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string omronNaHmiTagsCsvValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string sha256Value;

        /// <summary>
        /// Field indices 0 through 17 fix the record's field order, which F# reflection and the %+A
        /// output in ToString follow.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string TargetProfile
        {
            [DebuggerNonUserCode]
            get => targetProfileValue;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Vendor
        {
            [DebuggerNonUserCode]
            get => vendorValue;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string PlcSeries
        {
            [DebuggerNonUserCode]
            get => plcSeriesValue;
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string EngineeringTool
        {
            [DebuggerNonUserCode]
            get => engineeringToolValue;
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string ProgramName
        {
            [DebuggerNonUserCode]
            get => programNameValue;
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public FSharpList<string> UserFbNames
        {
            [DebuggerNonUserCode]
            get => userFbNamesList;
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public int UserFbCount
        {
            [DebuggerNonUserCode]
            get => userFbCountValue;
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public int UserFbBodyRungCount
        {
            [DebuggerNonUserCode]
            get => userFbBodyRungCountValue;
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public int FlatRungCount
        {
            [DebuggerNonUserCode]
            get => flatRungCountValue;
        }

        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public int MinimizedRungCount
        {
            [DebuggerNonUserCode]
            get => minimizedRungCountValue;
        }

        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public int MainLdRungCount
        {
            [DebuggerNonUserCode]
            get => mainLdRungCountValue;
        }

        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public double RungReductionPct
        {
            [DebuggerNonUserCode]
            get => rungReductionPctValue;
        }

        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public int DirectPhysicalOutputWriteTags
        {
            [DebuggerNonUserCode]
            get => directPhysicalOutputWriteTagsValue;
        }

        [CompilationMapping(SourceConstructFlags.Field, 13)]
        public string SysmacPlcopenXml
        {
            [DebuggerNonUserCode]
            get => sysmacPlcopenXmlValue;
        }

        [CompilationMapping(SourceConstructFlags.Field, 14)]
        public string SysmacUserFbSt
        {
            [DebuggerNonUserCode]
            get => sysmacUserFbStValue;
        }

        [CompilationMapping(SourceConstructFlags.Field, 15)]
        public string SysmacEtherCatTagsTsv
        {
            [DebuggerNonUserCode]
            get => sysmacEtherCatTagsTsvValue;
        }

        [CompilationMapping(SourceConstructFlags.Field, 16)]
        public string OmronNaHmiTagsCsv
        {
            [DebuggerNonUserCode]
            get => omronNaHmiTagsCsvValue;
        }

        [CompilationMapping(SourceConstructFlags.Field, 17)]
        public string Sha256
        {
            [DebuggerNonUserCode]
            get => sha256Value;
        }

        /// <summary>
        /// DynamicDependency keeps all public and non-public fields and properties through
        /// trimming, so reflection-based printing can still reach them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.NonPublicProperties | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields, typeof(OmronSysmacBundle))]
        public OmronSysmacBundle(string targetProfile, string vendor, string plcSeries, string engineeringTool, string programName, FSharpList<string> userFbNames, int userFbCount, int userFbBodyRungCount, int flatRungCount, int minimizedRungCount, int mainLdRungCount, double rungReductionPct, int directPhysicalOutputWriteTags, string sysmacPlcopenXml, string sysmacUserFbSt, string sysmacEtherCatTagsTsv, string omronNaHmiTagsCsv, string sha256)
        {
            // Each argument is copied straight into its field with no validation: null strings or
            // a null list are accepted, and counts may be negative.
            targetProfileValue = targetProfile;
            vendorValue = vendor;
            plcSeriesValue = plcSeries;
            engineeringToolValue = engineeringTool;
            programNameValue = programName;
            userFbNamesList = userFbNames;
            userFbCountValue = userFbCount;
            userFbBodyRungCountValue = userFbBodyRungCount;
            flatRungCountValue = flatRungCount;
            minimizedRungCountValue = minimizedRungCount;
            mainLdRungCountValue = mainLdRungCount;
            rungReductionPctValue = rungReductionPct;
            directPhysicalOutputWriteTagsValue = directPhysicalOutputWriteTags;
            sysmacPlcopenXmlValue = sysmacPlcopenXml;
            sysmacUserFbStValue = sysmacUserFbSt;
            sysmacEtherCatTagsTsvValue = sysmacEtherCatTagsTsv;
            omronNaHmiTagsCsvValue = omronNaHmiTagsCsv;
            sha256Value = sha256;
        }

        /// <summary>
        /// Formats with the F# %+A specifier, which prints the record's field names alongside their
        /// values in field-index order.
        /// </summary>
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<OmronSysmacBundle, string>>(new PrintfFormat<FSharpFunc<OmronSysmacBundle, string>, Unit, string, string, OmronSysmacBundle>("%+A")).Invoke(this);

        /// <summary>
        /// Returns the raw CompareOrdinal difference rather than -1, 0 or 1, so callers should test
        /// only the sign.
        /// </summary>
        public int CompareTo(OmronSysmacBundle obj)
        {
            // Orders a null record before any non-null one and treats two nulls as equal.
            if (this == null)
            {
                return ((obj == null) ? 0 : (-1));
            }
            if (obj == null)
            {
                return 1;
            }
            int num;
            // Ordinal comparison is by UTF-16 code unit and case-sensitive, so "B" sorts before
            // "a" because 66 is less than 97.
            num = string.CompareOrdinal(targetProfileValue, obj.targetProfileValue);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // Vendor is only consulted when the target profiles are ordinally identical.
            int num2 = string.CompareOrdinal(vendorValue, obj.vendorValue);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            // Both leading strings tie here, so the outcome rests on the rest of the fields as
            // compared by StructuralHelpers.CompareRemaining.
            return StructuralHelpers.CompareRemaining(this, obj, null);
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for a non-null object of another type, while a
            // null argument casts to null and falls into the branch that returns 1.
            return CompareTo((OmronSysmacBundle)obj);
        }

        /// <summary>
        /// Comparer-taking variant used for structural comparison; the two leading strings still
        /// use ordinal comparison regardless of comp.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            OmronSysmacBundle obj2 = (OmronSysmacBundle)obj;
            if (this == null)
            {
                return ((obj2 == null) ? 0 : (-1));
            }
            if (obj2 == null)
            {
                return 1;
            }
            // Same ordinal TargetProfile step as the typed CompareTo, returning any nonzero
            // difference at once.
            int num = string.CompareOrdinal(targetProfileValue, obj2.targetProfileValue);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            // Here only a negative vendor result returns early; zero or positive results are
            // passed on.
            int num2 = string.CompareOrdinal(vendorValue, obj2.vendorValue);
            if (num2 < 0)
            {
                return num2;
            }
            // The vendor result num2 is handed to StructuralHelpers.CompareRemainingWith together
            // with comp, and that helper decides the final value.
            return StructuralHelpers.CompareRemainingWith(comp, this, obj2, num2, null);
        }

        /// <summary>
        /// Structural hash using the supplied comparer; a null record hashes to 0.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this == null)
            {
                return 0;
            }
            return StructuralHelpers.HashFields(comp, this, null);
        }

        public sealed override int GetHashCode()
        {
            // Uses F#'s generic equality comparer, so the plain hash follows the same helper path
            // as the structural one.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// TargetProfile is compared with string.Equals, which is ordinal and case-sensitive
        /// whatever comp is, before the remaining fields go to
        /// StructuralHelpers.EqualsRemainingWith.
        /// </summary>
        public bool Equals(OmronSysmacBundle obj, IEqualityComparer comp)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj == null)
            {
                return false;
            }
            if (!string.Equals(targetProfileValue, obj.targetProfileValue))
            {
                return false;
            }
            return StructuralHelpers.EqualsRemainingWith(this, obj, comp, null);
        }

        /// <summary>
        /// Any object that is null or not an OmronSysmacBundle is unequal; otherwise the typed
        /// comparer overload decides.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            OmronSysmacBundle obj2 = this;
            OmronSysmacBundle omronSysmacBundle = obj as OmronSysmacBundle;
            if (omronSysmacBundle != null)
            {
                return obj2.Equals(omronSysmacBundle, comp);
            }
            return false;
        }

        /// <summary>
        /// Same shape as the comparer overload but finishes with StructuralHelpers.EqualsRemaining,
        /// which takes no comparer.
        /// </summary>
        public bool Equals(OmronSysmacBundle obj)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj == null)
            {
                return false;
            }
            // Two records with different target profiles return false here without examining any
            // other field.
            if (!string.Equals(targetProfileValue, obj.targetProfileValue))
            {
                return false;
            }
            return StructuralHelpers.EqualsRemaining(this, obj, null);
        }

        /// <summary>
        /// Overrides object equality so collections and dictionaries see field-based equality,
        /// matching the overridden GetHashCode.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            // A null or differently typed argument yields false, so a record is never equal to an
            // object of another type.
            OmronSysmacBundle omronSysmacBundle = obj as OmronSysmacBundle;
            if (omronSysmacBundle != null)
            {
                return Equals(omronSysmacBundle);
            }
            return false;
        }
    }
}
