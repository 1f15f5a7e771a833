/*
 * Holds one export bundle of 21 values as an F# record with structural equality, ordering and
 * hashing. The values are identity strings (target profile, vendor, PLC series, engineering tool,
 * program name) and timing settings (scan period, task schedule kind, task cycle). It also holds
 * the user FB name list and its counts, several rung counts with a reduction percentage, a direct
 * physical output write tag count, four generated text payloads and a sha256 string. The
 * constructor stores every argument unchanged and checks nothing, including whether the counts
 * agree with each other. This class compares only targetProfile for ordering, or the first four
 * identity strings for equality, before handing off to AddressValidation.BundleComparers. Hashing
 * goes to BundleComparers with no local work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.Export.PlcVendors.MitsubishiGxw3
{
    /// <summary>
    /// The Field indexes 0 to 20 on the properties match the constructor's parameter order. F#
    /// printing and structural code use that order.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Gxw3UserFbBundle : IEquatable<Gxw3UserFbBundle>, IStructuralEquatable, IComparable<Gxw3UserFbBundle>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// This backing field and all those below are internal and set only by the constructor in
        /// this file. No setter exists.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string targetProfile;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string vendor;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string plcSeries;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string engineeringTool;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string programName;

        /// <summary>
        /// An int stored as given. Zero or negative scan periods are not rejected here.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int scanPeriodMs;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string taskScheduleKind;

        /// <summary>
        /// An int stored as given, with no relation to scanPeriodMs or taskScheduleKind enforced in
        /// this class.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int taskCycleMs;

        /// <summary>
        /// An immutable F# list. The constructor does not check it against userFbCount, so the list
        /// length and the stored count can disagree.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<string> userFbNames;

        /// <summary>
        /// A separate count passed in by the caller, not derived from userFbNames.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int userFbCount;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int userFbBodyRungCount;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int flatRungCount;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int minimizedRungCount;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int mainLdRungCount;

        /// <summary>
        /// A double kept exactly as the caller computed it. This class does not recompute it from
        /// flatRungCount and minimizedRungCount or limit its range.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal double rungReductionPct;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int directPhysicalOutputWriteTags;

        /// <summary>
        /// The four generated payloads are held here as whole strings, so the bundle carries the
        /// full text of each one.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string gxw3PlcopenXml;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string gxw3UserFbSt;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string gxw3GlobalLabelsCsv;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string got2000HmiTagsCsv;

        /// <summary>
        /// Stored as passed. Nothing in this class computes this value or checks it against the
        /// payload strings.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string sha256;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string TargetProfile
        {
            [DebuggerNonUserCode]
            get
            {
                return targetProfile;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Vendor
        {
            [DebuggerNonUserCode]
            get
            {
                return vendor;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string PlcSeries
        {
            [DebuggerNonUserCode]
            get
            {
                return plcSeries;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string EngineeringTool
        {
            [DebuggerNonUserCode]
            get
            {
                return engineeringTool;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string ProgramName
        {
            [DebuggerNonUserCode]
            get
            {
                return programName;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public int ScanPeriodMs
        {
            [DebuggerNonUserCode]
            get
            {
                return scanPeriodMs;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public string TaskScheduleKind
        {
            [DebuggerNonUserCode]
            get
            {
                return taskScheduleKind;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public int TaskCycleMs
        {
            [DebuggerNonUserCode]
            get
            {
                return taskCycleMs;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public FSharpList<string> UserFbNames
        {
            [DebuggerNonUserCode]
            get
            {
                return userFbNames;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public int UserFbCount
        {
            [DebuggerNonUserCode]
            get
            {
                return userFbCount;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public int UserFbBodyRungCount
        {
            [DebuggerNonUserCode]
            get
            {
                return userFbBodyRungCount;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public int FlatRungCount
        {
            [DebuggerNonUserCode]
            get
            {
                return flatRungCount;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public int MinimizedRungCount
        {
            [DebuggerNonUserCode]
            get
            {
                return minimizedRungCount;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 13)]
        public int MainLdRungCount
        {
            [DebuggerNonUserCode]
            get
            {
                return mainLdRungCount;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 14)]
        public double RungReductionPct
        {
            [DebuggerNonUserCode]
            get
            {
                return rungReductionPct;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 15)]
        public int DirectPhysicalOutputWriteTags
        {
            [DebuggerNonUserCode]
            get
            {
                return directPhysicalOutputWriteTags;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 16)]
        public string Gxw3PlcopenXml
        {
            [DebuggerNonUserCode]
            get
            {
                return gxw3PlcopenXml;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 17)]
        public string Gxw3UserFbSt
        {
            [DebuggerNonUserCode]
            get
            {
                return gxw3UserFbSt;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 18)]
        public string Gxw3GlobalLabelsCsv
        {
            [DebuggerNonUserCode]
            get
            {
                return gxw3GlobalLabelsCsv;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 19)]
        public string Got2000HmiTagsCsv
        {
            [DebuggerNonUserCode]
            get
            {
                return got2000HmiTagsCsv;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 20)]
        public string Sha256
        {
            [DebuggerNonUserCode]
            get
            {
                return sha256;
            }
        }

        /// <summary>
        /// DynamicDependency keeps all fields and properties from being trimmed, because the
        /// reflection-based "%+A" formatting in ToString reads them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Gxw3UserFbBundle))]
        public Gxw3UserFbBundle(string targetProfile, string vendor, string plcSeries, string engineeringTool, string programName, int scanPeriodMs, string taskScheduleKind, int taskCycleMs, FSharpList<string> userFbNames, int userFbCount, int userFbBodyRungCount, int flatRungCount, int minimizedRungCount, int mainLdRungCount, double rungReductionPct, int directPhysicalOutputWriteTags, string gxw3PlcopenXml, string gxw3UserFbSt, string gxw3GlobalLabelsCsv, string got2000HmiTagsCsv, string sha256)
        {
            // Every argument is assigned without validation, so null strings, a null list or
            // inconsistent counts are all accepted.
            this.targetProfile = targetProfile;
            this.vendor = vendor;
            this.plcSeries = plcSeries;
            this.engineeringTool = engineeringTool;
            this.programName = programName;
            this.scanPeriodMs = scanPeriodMs;
            this.taskScheduleKind = taskScheduleKind;
            this.taskCycleMs = taskCycleMs;
            this.userFbNames = userFbNames;
            this.userFbCount = userFbCount;
            this.userFbBodyRungCount = userFbBodyRungCount;
            this.flatRungCount = flatRungCount;
            this.minimizedRungCount = minimizedRungCount;
            this.mainLdRungCount = mainLdRungCount;
            this.rungReductionPct = rungReductionPct;
            this.directPhysicalOutputWriteTags = directPhysicalOutputWriteTags;
            this.gxw3PlcopenXml = gxw3PlcopenXml;
            this.gxw3UserFbSt = gxw3UserFbSt;
            this.gxw3GlobalLabelsCsv = gxw3GlobalLabelsCsv;
            this.got2000HmiTagsCsv = got2000HmiTagsCsv;
            this.sha256 = sha256;
        }

        public override string ToString()
        {
            // "%+A" prints every record field by name, including the four payload strings.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Gxw3UserFbBundle, string>, Unit, string, string, Gxw3UserFbBundle>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders first by targetProfile with ordinal comparison, and only a negative result
        /// returns immediately. Zero and positive results both go to CompareBundles together with
        /// that value, so the helper decides the outcome. For profiles "A" against "B" the method
        /// returns a negative number here; for "B" against "A" the positive value is passed on as
        /// a.
        /// </summary>
        public int CompareTo(Gxw3UserFbBundle obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int a;
                    IComparer b = LanguagePrimitives.GenericComparer;
                    a = string.CompareOrdinal(targetProfile, obj.targetProfile);
                    if (a < 0)
                    {
                        return a;
                    }
                    // The third argument carries the targetProfile comparison result (zero or
                    // positive) so the helper can use it; the fourth is null.
                    return AddressValidation.BundleComparers.CompareBundles(this, obj, a, null);
                }
                // A null other bundle sorts first, so this bundle compares greater.
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        public int CompareTo(object obj)
        {
            // The cast has no type check. A non-null object of another type throws
            // InvalidCastException, and null reaches the null branch and yields 1.
            return CompareTo((Gxw3UserFbBundle) obj);
        }

        /// <summary>
        /// Follows the same targetProfile-first rule as the typed CompareTo. Here the caller's comp
        /// is forwarded to CompareBundlesWith along with the partial result.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // The cast runs before the is test. A non-null argument of another type throws at this
            // line, while null falls through and returns 1.
            Gxw3UserFbBundle other = (Gxw3UserFbBundle) obj;
            if (this != null)
            {
                if (obj is Gxw3UserFbBundle)
                {
                    int a = string.CompareOrdinal(targetProfile, other.targetProfile);
                    if (a < 0)
                    {
                        return a;
                    }
                    return AddressValidation.BundleComparers.CompareBundlesWith(comp, this, other, a, null);
                }
                return 1;
            }
            if (obj is Gxw3UserFbBundle)
            {
                return -1;
            }
            return 0;
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                // Unlike the label row, this hash passes comp through to GetBundleHash, so the
                // result may depend on the comparer supplied.
                return AddressValidation.BundleComparers.GetBundleHash(comp, this, null);
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            // F#'s generic equality comparer is the default, so a plain GetHashCode call is the
            // same as GetBundleHash with that comparer.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks targetProfile, vendor, plcSeries and engineeringTool with ordinal string.Equals,
        /// stopping at the first mismatch; two nulls count as equal. Only when all four match does
        /// EqualBundlesWith decide, receiving comp.
        /// </summary>
        public bool Equals(Gxw3UserFbBundle obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(targetProfile, obj.targetProfile))
                    {
                        if (string.Equals(vendor, obj.vendor))
                        {
                            if (string.Equals(plcSeries, obj.plcSeries))
                            {
                                if (string.Equals(engineeringTool, obj.engineeringTool))
                                {
                                    return AddressValidation.BundleComparers.EqualBundlesWith(this, obj, comp, null);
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
            return obj == null;
        }

        /// <summary>
        /// Any argument that is not a Gxw3UserFbBundle, including null, yields false without
        /// calling the typed comparison.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            Gxw3UserFbBundle r = this;
            if (obj is Gxw3UserFbBundle other)
            {
                return r.Equals(other, comp);
            }
            return false;
        }

        /// <summary>
        /// Uses the same four ordinal identity checks as the comparer overload, then calls
        /// EqualBundles, which takes no comparer. Values compared in BundleComparers may therefore
        /// follow different rules in the two overloads.
        /// </summary>
        public bool Equals(Gxw3UserFbBundle obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(targetProfile, obj.targetProfile))
                    {
                        if (string.Equals(vendor, obj.vendor))
                        {
                            if (string.Equals(plcSeries, obj.plcSeries))
                            {
                                if (string.Equals(engineeringTool, obj.engineeringTool))
                                {
                                    return AddressValidation.BundleComparers.EqualBundles(this, obj, null);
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
            return obj == null;
        }

        /// <summary>
        /// A null or differently typed object returns false, and a bundle is passed to the typed
        /// Equals.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (obj is Gxw3UserFbBundle right)
            {
                return Equals(right);
            }
            return false;
        }
    }
}
