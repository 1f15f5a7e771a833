/*
 * Holds one finished export as an immutable F# record: descriptive target strings, the generated
 * ST program, symbol table CSV and XML texts, an I/O binding plan and a sha256 string. The
 * constructor sets every field once, and read-only properties expose them. Ordering, equality and
 * hashing are not worked out here but handed to AddressValidation.BundleComparers. Any change to
 * what makes two bundles equal or ordered therefore belongs in that helper, and its comparer and
 * non-comparer entry points must stay consistent with each other.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;

namespace Melronor.Export.PlcVendors.LsXgi;

[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class LsXg5000Bundle : IEquatable<LsXg5000Bundle>, IStructuralEquatable, IComparable<LsXg5000Bundle>, IComparable, IStructuralComparable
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
    internal readonly string stProgram;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string symbolTableCsv;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string xg5000Xml;

    /// <summary>
    /// An immutable F# list, so callers cannot change the plan through this bundle after it is
    /// built.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpList<IoBindingEntry> ioBindingPlan;

    /// <summary>
    /// Stored exactly as passed; nothing here computes it from the text fields or checks it against
    /// them.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string sha256;

    public string TargetProfile { [DebuggerNonUserCode] get => targetProfile; }

    public string Vendor { [DebuggerNonUserCode] get => vendor; }

    public string PlcSeries { [DebuggerNonUserCode] get => plcSeries; }

    public string EngineeringTool { [DebuggerNonUserCode] get => engineeringTool; }

    public string StProgram { [DebuggerNonUserCode] get => stProgram; }

    public string SymbolTableCsv { [DebuggerNonUserCode] get => symbolTableCsv; }

    public string Xg5000Xml { [DebuggerNonUserCode] get => xg5000Xml; }

    public FSharpList<IoBindingEntry> IoBindingPlan { [DebuggerNonUserCode] get => ioBindingPlan; }

    public string Sha256 { [DebuggerNonUserCode] get => sha256; }

    /// <summary>
    /// Keeps every field and property of the type from being trimmed away, because the %+A
    /// formatting in ToString reaches them through reflection.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(LsXg5000Bundle))]
    public LsXg5000Bundle(string targetProfile, string vendor, string plcSeries, string engineeringTool, string stProgram, string symbolTableCsv, string xg5000Xml, FSharpList<IoBindingEntry> ioBindingPlan, string sha256)
    {
        // Every argument is stored as is, with no null or format checks, so a bundle can hold null
        // strings or a null list.
        this.targetProfile = targetProfile;
        this.vendor = vendor;
        this.plcSeries = plcSeries;
        this.engineeringTool = engineeringTool;
        this.stProgram = stProgram;
        this.symbolTableCsv = symbolTableCsv;
        this.xg5000Xml = xg5000Xml;
        this.ioBindingPlan = ioBindingPlan;
        this.sha256 = sha256;
    }

    public override string ToString()
    {
        // %+A prints the record with each field name beside its value, so the output lists every
        // field, including the long generated texts.
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<LsXg5000Bundle, string>, Unit, string, string, LsXg5000Bundle>("%+A")).Invoke(this);
    }

    public int CompareTo(LsXg5000Bundle obj)
    {
        if (this != null)
        {
            // A null obj is not screened here but passed straight to CompareBundleNullable, whose
            // result decides where null sorts.
            return AddressValidation.BundleComparers.CompareBundleNullable(this, obj, null);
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
        return CompareTo((LsXg5000Bundle)obj);
    }

    public int CompareTo(object obj, System.Collections.IComparer comp)
    {
        LsXg5000Bundle lsXg5000Bundle = (LsXg5000Bundle)obj;
        if (this != null)
        {
            // The helper receives both the raw object and the cast bundle along with the caller's
            // comparer.
            return AddressValidation.BundleComparers.CompareBundleNullableWithComparer(comp, this, obj, lsXg5000Bundle, null);
        }

        if ((LsXg5000Bundle)obj != null)
        {
            return -1;
        }

        return 0;
    }

    public int GetHashCode(System.Collections.IEqualityComparer comp)
    {
        if (this != null)
        {
            return AddressValidation.BundleComparers.HashBundleWithComparer(comp, this, null);
        }

        return 0;
    }

    public sealed override int GetHashCode()
    {
        // Uses F#'s generic equality comparer, so the parameterless hash goes through the same
        // helper as the structural overload.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(LsXg5000Bundle obj, System.Collections.IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                return AddressValidation.BundleComparers.EqualBundlesWithComparer(this, obj, comp, null);
            }

            // A null obj is reported unequal without calling the helper.
            return false;
        }

        return obj == null;
    }

    public bool Equals(object obj, System.Collections.IEqualityComparer comp)
    {
        // as turns any non-bundle object into null, which the overload above reports as unequal.
        return Equals(obj as LsXg5000Bundle, comp);
    }

    public bool Equals(LsXg5000Bundle obj)
    {
        if (this != null)
        {
            // Unlike the comparer overload, a null obj is not screened here but is passed to
            // EqualBundles.
            return AddressValidation.BundleComparers.EqualBundles(this, obj, null);
        }

        return obj == null;
    }

    public sealed override bool Equals(object obj)
    {
        return Equals(obj as LsXg5000Bundle);
    }
}
