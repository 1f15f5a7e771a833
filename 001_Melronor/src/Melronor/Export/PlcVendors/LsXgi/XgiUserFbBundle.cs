/*
 * Holds the result of a user function block export as an immutable F# record: descriptive target
 * strings, program name and task timing values, the user FB names with counts, several rung counts
 * and a reduction percentage, the generated XML, ST, TSV and CSV texts, and a sha256 string.
 * Comparison and equality check the leading string fields inline, with targetProfile always first,
 * and hand the rest to AddressValidation.XgiUserFbOps. Hashing is delegated entirely. The
 * constructor stores values without checks, so agreement between related fields such as the FB
 * count and the name list is not enforced here.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Export.PlcVendors.LsXgi;

[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class XgiUserFbBundle : IEquatable<XgiUserFbBundle>, IStructuralEquatable, IComparable<XgiUserFbBundle>, IComparable, IStructuralComparable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string targetProfile;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string vendor;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string plcSeries;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string engineeringTool;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string programName;

    /// <summary>
    /// scanPeriodMs and taskCycleMs are independent ints; nothing in this type requires them to
    /// match each other or to be positive.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int scanPeriodMs;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string taskScheduleKind;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int taskCycleMs;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpList<string> userFbNames;

    /// <summary>
    /// Stored separately from userFbNames and never derived from the list's length, so a count of 3
    /// can sit beside a list of 2 names.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int userFbCount;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int userFbBodyRungCount;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int flatRungCount;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int minimizedRungCount;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int mainXmlRungTagCount;

    /// <summary>
    /// Taken as given; it is not recomputed from flatRungCount and minimizedRungCount, so a value
    /// that disagrees with those counts is kept.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly double rungReductionPct;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int directPhysicalOutputWriteTags;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string xgiNativeXml;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string xgiUserFbSt;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string localVariablesTsv;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string xpBuilderTagsCsv;

    /// <summary>
    /// Stored exactly as passed; nothing here hashes the text fields to produce or verify it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string sha256;

    public string TargetProfile { [DebuggerNonUserCode] get => targetProfile; }

    public string Vendor { [DebuggerNonUserCode] get => vendor; }

    public string PlcSeries { [DebuggerNonUserCode] get => plcSeries; }

    public string EngineeringTool { [DebuggerNonUserCode] get => engineeringTool; }

    public string ProgramName { [DebuggerNonUserCode] get => programName; }

    public int ScanPeriodMs { [DebuggerNonUserCode] get => scanPeriodMs; }

    public string TaskScheduleKind { [DebuggerNonUserCode] get => taskScheduleKind; }

    public int TaskCycleMs { [DebuggerNonUserCode] get => taskCycleMs; }

    public FSharpList<string> UserFbNames { [DebuggerNonUserCode] get => userFbNames; }

    public int UserFbCount { [DebuggerNonUserCode] get => userFbCount; }

    public int UserFbBodyRungCount { [DebuggerNonUserCode] get => userFbBodyRungCount; }

    public int FlatRungCount { [DebuggerNonUserCode] get => flatRungCount; }

    public int MinimizedRungCount { [DebuggerNonUserCode] get => minimizedRungCount; }

    public int MainXmlRungTagCount { [DebuggerNonUserCode] get => mainXmlRungTagCount; }

    public double RungReductionPct { [DebuggerNonUserCode] get => rungReductionPct; }

    public int DirectPhysicalOutputWriteTags { [DebuggerNonUserCode] get => directPhysicalOutputWriteTags; }

    public string XgiNativeXml { [DebuggerNonUserCode] get => xgiNativeXml; }

    public string XgiUserFbSt { [DebuggerNonUserCode] get => xgiUserFbSt; }

    public string LocalVariablesTsv { [DebuggerNonUserCode] get => localVariablesTsv; }

    public string XpBuilderTagsCsv { [DebuggerNonUserCode] get => xpBuilderTagsCsv; }

    public string Sha256 { [DebuggerNonUserCode] get => sha256; }

    /// <summary>
    /// Keeps every field and property of the type from being trimmed away, because the %+A
    /// formatting in ToString reaches them through reflection.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(XgiUserFbBundle))]
    public XgiUserFbBundle(string targetProfile, string vendor, string plcSeries, string engineeringTool, string programName, int scanPeriodMs, string taskScheduleKind, int taskCycleMs, FSharpList<string> userFbNames, int userFbCount, int userFbBodyRungCount, int flatRungCount, int minimizedRungCount, int mainXmlRungTagCount, double rungReductionPct, int directPhysicalOutputWriteTags, string xgiNativeXml, string xgiUserFbSt, string localVariablesTsv, string xpBuilderTagsCsv, string sha256)
    {
        // All twenty-one arguments are stored as is, with no null, range or consistency checks.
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
        this.mainXmlRungTagCount = mainXmlRungTagCount;
        this.rungReductionPct = rungReductionPct;
        this.directPhysicalOutputWriteTags = directPhysicalOutputWriteTags;
        this.xgiNativeXml = xgiNativeXml;
        this.xgiUserFbSt = xgiUserFbSt;
        this.localVariablesTsv = localVariablesTsv;
        this.xpBuilderTagsCsv = xpBuilderTagsCsv;
        this.sha256 = sha256;
    }

    public override string ToString()
    {
        // %+A prints each field name beside its value, so the output lists every field, including
        // the long generated texts.
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<XgiUserFbBundle, string>, Unit, string, string, XgiUserFbBundle>("%+A")).Invoke(this);
    }

    public int CompareTo(XgiUserFbBundle obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                // Ordering starts with an ordinal comparison of targetProfile, which is
                // case-sensitive and culture-independent. For example, "A" against "B" yields a
                // negative number, which is returned at once without looking at other fields.
                int num = string.CompareOrdinal(targetProfile, obj.targetProfile);
                if (num < 0)
                {
                    return num;
                }

                // Here num is zero or positive; CompareRemainingFields receives it with both
                // bundles and decides what is returned in each case.
                return AddressValidation.XgiUserFbOps.CompareRemainingFields(this, obj, num, null);
            }

            // A non-null bundle sorts after a null one.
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
        // The explicit cast throws InvalidCastException for a non-bundle argument, while null
        // passes through as a null bundle.
        return CompareTo((XgiUserFbBundle)obj);
    }

    public int CompareTo(object obj, System.Collections.IComparer comp)
    {
        XgiUserFbBundle xgiUserFbBundle = (XgiUserFbBundle)obj;
        if (this != null)
        {
            if ((XgiUserFbBundle)obj != null)
            {
                // targetProfile is compared ordinally even in this overload; comp only reaches the
                // helper that handles the remaining fields.
                int num = string.CompareOrdinal(targetProfile, xgiUserFbBundle.targetProfile);
                if (num < 0)
                {
                    return num;
                }

                return AddressValidation.XgiUserFbOps.CompareRemainingFieldsWithComparer(comp, this, xgiUserFbBundle, num, null);
            }

            // A null argument sorts before this bundle.
            return 1;
        }

        if ((XgiUserFbBundle)obj != null)
        {
            return -1;
        }

        return 0;
    }

    public int GetHashCode(System.Collections.IEqualityComparer comp)
    {
        if (this != null)
        {
            // Every field's contribution to the hash is decided by the helper; nothing is hashed
            // inline here.
            return AddressValidation.XgiUserFbOps.HashWithComparer(comp, this, null);
        }

        return 0;
    }

    public sealed override int GetHashCode()
    {
        // Uses F#'s generic equality comparer, so the parameterless hash goes through the same
        // helper as the structural overload.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(XgiUserFbBundle obj, System.Collections.IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                // The four descriptive strings are compared ordinally in this fixed order and the
                // check stops at the first mismatch. comp is not applied to them.
                if (string.Equals(targetProfile, obj.targetProfile))
                {
                    if (string.Equals(vendor, obj.vendor))
                    {
                        if (string.Equals(plcSeries, obj.plcSeries))
                        {
                            if (string.Equals(engineeringTool, obj.engineeringTool))
                            {
                                // Reached only when all four strings match; the comparer is then
                                // passed on for the remaining fields.
                                return AddressValidation.XgiUserFbOps.EqualRemainingFieldsWithComparer(this, obj, comp, null);
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            // A null obj is reported unequal.
            return false;
        }

        return obj == null;
    }

    public bool Equals(object obj, System.Collections.IEqualityComparer comp)
    {
        // as turns any non-bundle object into null, which the overload above reports as unequal.
        return Equals(obj as XgiUserFbBundle, comp);
    }

    public bool Equals(XgiUserFbBundle obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                // Same ordinal string checks as the comparer overload, in the same order, so both
                // overloads reject the same descriptive mismatches.
                if (string.Equals(targetProfile, obj.targetProfile))
                {
                    if (string.Equals(vendor, obj.vendor))
                    {
                        if (string.Equals(plcSeries, obj.plcSeries))
                        {
                            if (string.Equals(engineeringTool, obj.engineeringTool))
                            {
                                // Only the fields beyond the four strings are left to the helper,
                                // which is called without a comparer.
                                return AddressValidation.XgiUserFbOps.EqualRemainingFields(this, obj, null);
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            // A null obj is reported unequal.
            return false;
        }

        return obj == null;
    }

    public sealed override bool Equals(object obj)
    {
        // A null or non-bundle argument becomes null and is therefore reported unequal.
        return Equals(obj as XgiUserFbBundle);
    }
}
