/*
 * Holds one immutable result of the CODESYS V3 export: target-identifying strings, the generated
 * artifact texts, rung statistics and a digest string, all set once by the constructor and read
 * through getters. Ordering and equality follow F# record conventions. TargetProfile is checked
 * first, then Vendor for ordering, and the StructuralHelpers.StructuralOps calls settle the
 * remaining fields. Typed overloads and overloads that take an IComparer or IEqualityComparer both
 * exist, so the value works in generic .NET collections and under F# structural comparison.
 * ToString prints the whole record with the %+A format.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using AddressValidation;

namespace Melronor.Export.PlcVendors.CodesysV3
{
    /// <summary>
    /// Output bundle for the CODESYS V3 path.
    /// Carries the user-FB Structured Text plus the cooperating
    /// symbol-config XML and WebVisu tag CSV; also carries the
    /// PLCopen XML body together with the rung-count statistics.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class CodesysUserFbBundle : IEquatable<CodesysUserFbBundle>, IComparable<CodesysUserFbBundle>, IComparable, IStructuralEquatable, IStructuralComparable
    {
        /// <summary>
        /// Each backing field is readonly and hidden from the debugger's variable view. The
        /// matching public property below exposes it, so the debugger shows each value once instead
        /// of twice.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string TargetProfileValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string VendorValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string PlcSeriesValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string EngineeringToolValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string ProgramNameValue;
        /// <summary>
        /// The list of user-FB names is an F# immutable list. Its length is kept separately in
        /// UserFbCountValue, and nothing in this type checks that the two agree.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpList<string> UserFbNamesValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int UserFbCountValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int UserFbBodyRungCountValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int FlatRungCountValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int MinimizedRungCountValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int MainLdRungCountValue;
        /// <summary>
        /// Stored exactly as passed and never recomputed from the rung counts here, so callers must
        /// supply a value consistent with those counts.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double RungReductionPctValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int DirectPhysicalOutputWriteTagsValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string CodesysPlcopenXmlValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string CodesysUserFbStValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string CodesysSymbolConfigXmlValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string CodesysWebVisuTagsCsvValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string Sha256Value;

        /// <summary>
        /// The Field index on each property records its position in the record. F# reflection and
        /// %A printing read fields in this order, so indices must stay contiguous and match the
        /// constructor's argument order if fields are added or moved.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string TargetProfile
        {
            [DebuggerNonUserCode]
            get
            {
                return this.TargetProfileValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Vendor
        {
            [DebuggerNonUserCode]
            get
            {
                return this.VendorValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string PlcSeries
        {
            [DebuggerNonUserCode]
            get
            {
                return this.PlcSeriesValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string EngineeringTool
        {
            [DebuggerNonUserCode]
            get
            {
                return this.EngineeringToolValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string ProgramName
        {
            [DebuggerNonUserCode]
            get
            {
                return this.ProgramNameValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public FSharpList<string> UserFbNames
        {
            [DebuggerNonUserCode]
            get
            {
                return this.UserFbNamesValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public int UserFbCount
        {
            [DebuggerNonUserCode]
            get
            {
                return this.UserFbCountValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public int UserFbBodyRungCount
        {
            [DebuggerNonUserCode]
            get
            {
                return this.UserFbBodyRungCountValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public int FlatRungCount
        {
            [DebuggerNonUserCode]
            get
            {
                return this.FlatRungCountValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public int MinimizedRungCount
        {
            [DebuggerNonUserCode]
            get
            {
                return this.MinimizedRungCountValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public int MainLdRungCount
        {
            [DebuggerNonUserCode]
            get
            {
                return this.MainLdRungCountValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public double RungReductionPct
        {
            [DebuggerNonUserCode]
            get
            {
                return this.RungReductionPctValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public int DirectPhysicalOutputWriteTags
        {
            [DebuggerNonUserCode]
            get
            {
                return this.DirectPhysicalOutputWriteTagsValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 13)]
        public string CodesysPlcopenXml
        {
            [DebuggerNonUserCode]
            get
            {
                return this.CodesysPlcopenXmlValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 14)]
        public string CodesysUserFbSt
        {
            [DebuggerNonUserCode]
            get
            {
                return this.CodesysUserFbStValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 15)]
        public string CodesysSymbolConfigXml
        {
            [DebuggerNonUserCode]
            get
            {
                return this.CodesysSymbolConfigXmlValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 16)]
        public string CodesysWebVisuTagsCsv
        {
            [DebuggerNonUserCode]
            get
            {
                return this.CodesysWebVisuTagsCsvValue;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 17)]
        public string Sha256
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Sha256Value;
            }
        }

        /// <summary>
        /// Keeps every field and property of this type when the app is trimmed. Reflection-based
        /// code such as %A printing reads them by reflection, and trimming could otherwise remove
        /// them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CodesysUserFbBundle))]
        public CodesysUserFbBundle(string targetProfile, string vendor, string plcSeries, string engineeringTool, string programName, FSharpList<string> userFbNames, int userFbCount, int userFbBodyRungCount, int flatRungCount, int minimizedRungCount, int mainLdRungCount, double rungReductionPct, int directPhysicalOutputWriteTags, string codesysPlcopenXml, string codesysUserFbSt, string codesysSymbolConfigXml, string codesysWebVisuTagsCsv, string sha256)
        {
            // Every argument is stored as given. Null strings or a null list are accepted, and the
            // counts, the name list and the percentage are not validated against each other.
            this.TargetProfileValue = targetProfile;
            this.VendorValue = vendor;
            this.PlcSeriesValue = plcSeries;
            this.EngineeringToolValue = engineeringTool;
            this.ProgramNameValue = programName;
            this.UserFbNamesValue = userFbNames;
            this.UserFbCountValue = userFbCount;
            this.UserFbBodyRungCountValue = userFbBodyRungCount;
            this.FlatRungCountValue = flatRungCount;
            this.MinimizedRungCountValue = minimizedRungCount;
            this.MainLdRungCountValue = mainLdRungCount;
            this.RungReductionPctValue = rungReductionPct;
            this.DirectPhysicalOutputWriteTagsValue = directPhysicalOutputWriteTags;
            this.CodesysPlcopenXmlValue = codesysPlcopenXml;
            this.CodesysUserFbStValue = codesysUserFbSt;
            this.CodesysSymbolConfigXmlValue = codesysSymbolConfigXml;
            this.CodesysWebVisuTagsCsvValue = codesysWebVisuTagsCsv;
            this.Sha256Value = sha256;
        }

        public override string ToString()
        {
            // %+A walks the record's fields by reflection and prints each one with its name.
            // Because this includes the full PLCopen XML, Structured Text, symbol XML and CSV
            // texts, the output can be very long.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CodesysUserFbBundle, string>>((PrintfFormat<FSharpFunc<CodesysUserFbBundle, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<CodesysUserFbBundle, string>, Unit, string, string, CodesysUserFbBundle>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders ordinally by TargetProfile, then by Vendor, and asks the helper only when both
        /// tie. For example, target profiles "A" and "B" give a negative result before Vendor is
        /// read.
        /// </summary>
        public int CompareTo(CodesysUserFbBundle obj)
        {
            // A null argument sorts before any instance, so a non-null bundle compares greater and
            // returns 1.
            if ((object)obj == null)
            {
                return 1;
            }
            else
            {
                // string.CompareOrdinal compares UTF-16 code units without culture rules and
                // treats null as less than any non-null string. It returns a raw difference rather
                // than -1 or 1, so callers should rely only on the sign.
                int num = string.CompareOrdinal(this.TargetProfileValue, obj.TargetProfileValue);
                if (num < 0)
                {
                    return num;
                }
                else
                {
                    if (num > 0)
                    {
                        return num;
                    }
                    else
                    {
                        // Vendor is reached only when TargetProfile compares equal, and it uses
                        // the same ordinal, null-first rules.
                        int num2 = string.CompareOrdinal(this.VendorValue, obj.VendorValue);
                        if (num2 < 0)
                        {
                            return num2;
                        }
                        else
                        {
                            if (num2 > 0)
                            {
                                return num2;
                            }
                            else
                            {
                                // Both leading keys are equal here, and the helper's result for
                                // the two instances is returned unchanged.
                                return StructuralHelpers.StructuralOps.CompareRemainingFields(this, obj, null);
                            }
                        }
                    }
                }
            }
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for an object of another type. A null argument
            // casts to null and reaches the null branch of the typed overload, which returns 1.
            return CompareTo((CodesysUserFbBundle)(obj));
        }

        /// <summary>
        /// Used by structural comparison with a caller-supplied comparer. The two leading string
        /// fields still use ordinal comparison, and comp is passed only to the helper.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            CodesysUserFbBundle obj2 = (CodesysUserFbBundle)(obj);
            // As in the typed overload, a null argument (after the cast) makes this instance
            // compare greater.
            if ((object)obj2 == null)
            {
                return 1;
            }
            else
            {
                string targetProfile = this.TargetProfileValue;
                string otherTargetProfile = obj2.TargetProfileValue;
                int num = string.CompareOrdinal(targetProfile, otherTargetProfile);
                if (num < 0)
                {
                    return num;
                }
                else
                {
                    if (num > 0)
                    {
                        return num;
                    }
                    else
                    {
                        string vendor = this.VendorValue;
                        string otherVendor = obj2.VendorValue;
                        int num2 = string.CompareOrdinal(vendor, otherVendor);
                        // A negative Vendor result is returned at once. Otherwise the helper
                        // receives comp, both instances and num2, and its value is returned.
                        return ((num2 < 0) ? num2 : StructuralHelpers.StructuralOps.CompareRemainingFieldsWith(comp, this, obj2, num2, null));
                    }
                }
            }
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            // The hash comes entirely from the helper under the given comparer. It must stay
            // consistent with the Equals overloads so that equal bundles produce equal hashes.
            return StructuralHelpers.StructuralOps.HashFields(comp, this, null);
        }

        public sealed override int GetHashCode()
        {
            // The parameterless version uses F#'s generic equality comparer, so Dictionary and
            // HashSet keys agree with F# structural equality.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Comparer-aware equality. TargetProfile is checked first with ordinal string.Equals,
        /// which treats two nulls as equal, and a mismatch returns false without calling the
        /// helper.
        /// </summary>
        public bool Equals(CodesysUserFbBundle obj, IEqualityComparer comp)
        {
            if ((object)obj == null)
            {
                return false;
            }
            else
            {
                string targetProfile = this.TargetProfileValue;
                string otherTargetProfile = obj.TargetProfileValue;
                // The && short-circuits, so the remaining fields are compared only when
                // TargetProfile matches.
                return string.Equals(targetProfile, otherTargetProfile) && StructuralHelpers.StructuralOps.EqualsRemainingFieldsWith(this, obj, comp, null);
            }
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // The as operator yields null for both a null argument and an object of another type,
            // so both return false instead of throwing, unlike CompareTo(object).
            CodesysUserFbBundle obj2 = obj as CodesysUserFbBundle;
            if (obj2 != null)
            {
                return Equals(obj2, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Typed equality behind IEquatable. It makes the same ordinal TargetProfile check as the
        /// comparer overload but then calls the helper variant that takes no comparer.
        /// </summary>
        public bool Equals(CodesysUserFbBundle obj)
        {
            if ((object)obj == null)
            {
                return false;
            }
            else
            {
                string targetProfile = this.TargetProfileValue;
                string otherTargetProfile = obj.TargetProfileValue;
                return string.Equals(targetProfile, otherTargetProfile) && StructuralHelpers.StructuralOps.EqualsRemainingFields(this, obj, null);
            }
        }

        public sealed override bool Equals(object obj)
        {
            // Same pattern as the comparer overload: any non-bundle or null argument returns
            // false, and a bundle defers to the typed Equals.
            var obj2 = obj as CodesysUserFbBundle;
            if (obj2 != null)
            {
                return Equals(obj2);
            }
            else
            {
                return false;
            }
        }
    }
}
