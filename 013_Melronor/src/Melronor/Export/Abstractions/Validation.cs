/*
 * Defines three immutable records: an address finding made of five strings, a validation report
 * holding a status, a convention, three integer counts and an F# list of findings, and a DXF layer
 * made of a name, color index, line type and line weight in millimetres. Each record receives all
 * values in its constructor, keeps them in internal fields and exposes them through get-only
 * properties, so an instance never changes after it is built. Equality checks every field in
 * declaration order and stops at the first mismatch. Ordering handles nulls first, then hands the
 * field comparison to helpers in AddressParsing, with the report comparing Status and Convention
 * itself before delegating.
 */
namespace Melronor.Export.Abstractions;

#nullable enable

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

/// <summary>
/// Immutable finding record whose five string values are set once by the constructor; the
/// CompilationMapping attribute marks it as an F# record so F# code treats the properties as record
/// fields.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class VendorAddressFinding : global::System.IEquatable<VendorAddressFinding>, global::System.Collections.IStructuralEquatable, global::System.IComparable<VendorAddressFinding>, global::System.IComparable, global::System.Collections.IStructuralComparable
{
    /// <summary>
    /// The DynamicDependency attribute keeps every field and property of this type when the app is
    /// trimmed, so reflection-based printing and serialization can still reach them. Arguments are
    /// stored as given, and null strings are accepted.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.VendorAddressFinding))]
    public VendorAddressFinding(string code, string severity, string symbol, string address, string message)
    {
        findingCode = code;
        findingSeverity = severity;
        findingSymbol = symbol;
        findingAddress = address;
        findingMessage = message;
    }

    /// <summary>
    /// The index in CompilationMapping gives this property's position among the record fields. Code
    /// is 0 and Message is 4, matching the constructor's parameter order.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Code
    {
        // DebuggerNonUserCode lets the debugger step over this plain getter.
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.findingCode;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Severity
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.findingSeverity;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string Symbol
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.findingSymbol;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string Address
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.findingAddress;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string Message
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.findingMessage;
        }
    }

    /// <summary>
    /// Formats the record with F#'s "%+A" structured printing, which lists each field by name, so
    /// the text follows the record's field layout instead of a hand-written format.
    /// </summary>
    public override string ToString()
    {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<VendorAddressFinding, string>>(new PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<VendorAddressFinding, string>, global::Microsoft.FSharp.Core.Unit, string, string, VendorAddressFinding>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Typed ordering: a null argument sorts before this instance (the result is 1). Otherwise the
    /// field-by-field result comes entirely from AddressPatterns.CompareFindingsGeneric.
    /// </summary>
    public int CompareTo(VendorAddressFinding obj)
    {
        if (this == null)
        {
            return ((VendorAddressFinding)null == obj) ? 0 : (-1);
        }
        else
        {
            if (obj == null)
            {
                return 1;
            }
            else
            {
                return global::AddressParsing.AddressPatterns.CompareFindingsGeneric(this, obj, null);
            }
        }
    }

    /// <summary>
    /// Non-generic ordering. The cast throws InvalidCastException when obj is a different type, and
    /// null is passed through to the typed overload, which returns 1.
    /// </summary>
    public int CompareTo(object obj)
    {
        return this.CompareTo(((VendorAddressFinding)obj));
    }

    /// <summary>
    /// Structural ordering used when a comparer is supplied. The comparer is not passed on: the
    /// result comes from AddressPatterns.CompareFindingsOrdinal, so a custom comparer cannot change
    /// how two findings order.
    /// </summary>
    public int CompareTo(object obj, global::System.Collections.IComparer comp)
    {
        // Same cast rule as the non-generic overload: a foreign type throws, and null continues
        // into the null checks below.
        global::Melronor.Export.Abstractions.VendorAddressFinding thatObj = ((VendorAddressFinding)obj);
        if (this == null)
        {
            return (thatObj == null) ? 0 : (-1);
        }
        else
        {
            if (thatObj == null)
            {
                return 1;
            }
            else
            {
                return global::AddressParsing.AddressPatterns.CompareFindingsOrdinal(this, thatObj, null);
            }
        }
    }

    /// <summary>
    /// The structural hash is computed by AddressPatterns.GetFindingHashCode. The supplied comparer
    /// is not forwarded, so any equality comparer gets the same hash for the same values.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
        if (this == null)
        {
            return 0;
        }
        else
        {
            return global::AddressParsing.AddressPatterns.GetFindingHashCode(this, null);
        }
    }

    /// <summary>
    /// Sealed so a caller cannot change the hash away from the structural one, which Equals relies
    /// on; it routes through the structural overload with F#'s generic equality comparer.
    /// </summary>
    public sealed override int GetHashCode()
    {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Structural equality compares the five strings with ordinal, case-sensitive string equality.
    /// Two nulls in the same field count as equal, and a null never equals a non-null string. The
    /// comparer argument is not consulted because every field is a string.
    /// </summary>
    public bool Equals(VendorAddressFinding obj, global::System.Collections.IEqualityComparer comp)
    {
        if (this == null)
        {
            return (obj == null);
        }
        else
        {
            if (obj == null)
            {
                return false;
            }
            else
            {
                // The order is Code, Severity, Symbol, Address, Message. The first differing field
                // returns false without looking at the rest, so two findings that differ only in
                // Message pass all four earlier checks.
                if (!(global::System.String.Equals(findingCode, obj.findingCode)))
                {
                    return false;
                }
                else
                {
                    if (!(global::System.String.Equals(findingSeverity, obj.findingSeverity)))
                    {
                        return false;
                    }
                    else
                    {
                        if (!(global::System.String.Equals(findingSymbol, obj.findingSymbol)))
                        {
                            return false;
                        }
                        else
                        {
                            if (!(global::System.String.Equals(findingAddress, obj.findingAddress)))
                            {
                                return false;
                            }
                            else
                            {
                                if (!(global::System.String.Equals(findingMessage, obj.findingMessage)))
                                {
                                    return false;
                                }
                                else
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns false, and does not throw, when obj is null or not a finding, because the "as" cast
    /// produces null in both cases.
    /// </summary>
    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
    {
        global::Melronor.Export.Abstractions.VendorAddressFinding objTemp = (obj as VendorAddressFinding);
        if (objTemp == null)
        {
            return false;
        }
        else
        {
            return this.Equals(objTemp, comp);
        }
    }

    /// <summary>
    /// IEquatable equality with the same field order and string rules as the structural overload,
    /// so both overloads agree for every pair of findings.
    /// </summary>
    public bool Equals(VendorAddressFinding obj)
    {
        if (this == null)
        {
            return (obj == null);
        }
        else
        {
            if (obj == null)
            {
                return false;
            }
            else
            {
                if (!(global::System.String.Equals(findingCode, obj.findingCode)))
                {
                    return false;
                }
                else
                {
                    if (!(global::System.String.Equals(findingSeverity, obj.findingSeverity)))
                    {
                        return false;
                    }
                    else
                    {
                        if (!(global::System.String.Equals(findingSymbol, obj.findingSymbol)))
                        {
                            return false;
                        }
                        else
                        {
                            if (!(global::System.String.Equals(findingAddress, obj.findingAddress)))
                            {
                                return false;
                            }
                            else
                            {
                                if (!(global::System.String.Equals(findingMessage, obj.findingMessage)))
                                {
                                    return false;
                                }
                                else
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Object equality; a null or foreign-typed argument gives false through the "as" cast before
    /// any field is read.
    /// </summary>
    public override bool Equals(object obj)
    {
        global::Melronor.Export.Abstractions.VendorAddressFinding objTemp = (obj as VendorAddressFinding);
        if (objTemp == null)
        {
            return false;
        }
        else
        {
            return this.Equals(objTemp);
        }
    }

    /// <summary>
    /// Backing fields are internal, not private, so code elsewhere in this assembly can read them
    /// directly. DebuggerBrowsable Never hides them in debugger windows, leaving only the
    /// properties visible there.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string findingCode;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string findingSeverity;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string findingSymbol;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string findingAddress;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string findingMessage;
}

/// <summary>
/// Immutable report record. It pairs a status and a convention string with physical input and
/// output counts, a logical-unbound count and the list of findings, and every value is fixed at
/// construction.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class VendorAddressValidationReport : global::System.IEquatable<VendorAddressValidationReport>, global::System.Collections.IStructuralEquatable, global::System.IComparable<VendorAddressValidationReport>, global::System.IComparable, global::System.Collections.IStructuralComparable
{
    /// <summary>
    /// Stores the findings list reference as passed. Since F# lists are immutable, sharing the same
    /// list between reports cannot let one report change another.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.VendorAddressValidationReport))]
    public VendorAddressValidationReport(string status, string convention, int physicalInputs, int physicalOutputs, int logicalUnbound, global::Microsoft.FSharp.Collections.FSharpList<VendorAddressFinding> findings)
    {
        reportStatus = status;
        reportConvention = convention;
        reportPhysicalInputs = physicalInputs;
        reportPhysicalOutputs = physicalOutputs;
        reportLogicalUnbound = logicalUnbound;
        reportFindings = findings;
    }

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Status
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.reportStatus;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Convention
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.reportConvention;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public int PhysicalInputs
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.reportPhysicalInputs;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public int PhysicalOutputs
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.reportPhysicalOutputs;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public int LogicalUnbound
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.reportLogicalUnbound;
        }
    }

    /// <summary>
    /// Field index 5: findings come last in the record, after the three counts.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public FSharpList<VendorAddressFinding> Findings
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.reportFindings;
        }
    }

    public override string ToString()
    {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<VendorAddressValidationReport, string>>(new PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<VendorAddressValidationReport, string>, global::Microsoft.FSharp.Core.Unit, string, string, VendorAddressValidationReport>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Ordering checks Status and then Convention with String.CompareOrdinal, which compares UTF-16
    /// code units and sorts a null string before any non-null one. For example, "Fail" sorts before
    /// "Pass" because 'F' is less than 'P'. Only when both strings match does
    /// AddressPatterns.CompareValidationReportsGeneric decide the result from the remaining fields.
    /// </summary>
    public int CompareTo(VendorAddressValidationReport obj)
    {
        if (this == null)
        {
            return ((VendorAddressValidationReport)null == obj) ? 0 : (-1);
        }
        else
        {
            if (obj == null)
            {
                return 1;
            }
            else
            {
                int res0 = 0;
                res0 = System.String.CompareOrdinal(reportStatus, obj.reportStatus);
                // Any non-zero ordinal result is returned unchanged, so its sign carries the
                // ordering and its size is not normalised to -1 or 1.
                if (res0 != 0)
                {
                    return res0;
                }
                else
                {
                    res0 = System.String.CompareOrdinal(reportConvention, obj.reportConvention);
                    if (res0 != 0)
                    {
                        return res0;
                    }
                    else
                    {
                        return global::AddressParsing.AddressPatterns.CompareValidationReportsGeneric(this, obj, null);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The cast throws for a different type. A null argument reaches the typed overload, where it
    /// sorts before this instance.
    /// </summary>
    public int CompareTo(object obj)
    {
        return this.CompareTo(((VendorAddressValidationReport)obj));
    }

    /// <summary>
    /// Structural ordering keeps the same Status-then-Convention ordinal prefix as the typed
    /// overload, whatever comparer is supplied. Only the comparison after that prefix receives the
    /// comparer.
    /// </summary>
    public int CompareTo(object obj, global::System.Collections.IComparer comp)
    {
        global::Melronor.Export.Abstractions.VendorAddressValidationReport thatObj = ((VendorAddressValidationReport)obj);
        if (this == null)
        {
            return (thatObj == null) ? 0 : (-1);
        }
        else
        {
            if (thatObj == null)
            {
                return 1;
            }
            else
            {
                int res00 = 0;
                res00 = global::System.String.CompareOrdinal(reportStatus, thatObj.reportStatus);
                if (res00 != 0)
                {
                    return res00;
                }
                else
                {
                    int res01 = 0;
                    res01 = global::System.String.CompareOrdinal(reportConvention, thatObj.reportConvention);
                    if (res01 != 0)
                    {
                        return res01;
                    }
                    else
                    {
                        // Unlike the typed overload, this passes the supplied comparer to
                        // AddressPatterns.CompareValidationReports for the fields after
                        // Convention.
                        return global::AddressParsing.AddressPatterns.CompareValidationReports(comp, this, thatObj, null);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Folds the six fields into one hash, starting from 0 and going from last field to first. Each
    /// step computes tmp = -1640531527 + (fieldHash + (tmp &lt;&lt; 6) + (tmp &gt;&gt; 2)). For
    /// example, the first step, with tmp = 0, gives tmp = -1640531527 + findingsHash. Each later
    /// step shifts the running value both left and right so that earlier fields still affect the
    /// result.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
        if (this == null)
        {
            return 0;
        }
        else
        {
            int tmp = 0;
            // The findings list is hashed with the supplied comparer, so the list's hash follows
            // the same comparer as the rest of structural hashing. A list that is equal element by
            // element gives the same contribution.
            tmp = -1640531527 + (reportFindings.GetHashCode(comp) + ((tmp << 6) + (tmp >> 2)));
            // The integer counts add their values directly, so changing a count by 1 changes the
            // input to that step by exactly 1 before the remaining mixing.
            tmp = -1640531527 + (reportLogicalUnbound + ((tmp << 6) + (tmp >> 2)));
            tmp = -1640531527 + (reportPhysicalOutputs + ((tmp << 6) + (tmp >> 2)));
            tmp = -1640531527 + (reportPhysicalInputs + ((tmp << 6) + (tmp >> 2)));
            // Null strings contribute 0 instead of throwing. Status is folded in last, so it gets
            // the least mixing of all the fields.
            tmp = -1640531527 + ((((!object.ReferenceEquals(null, reportConvention))) ? reportConvention.GetHashCode() : 0) +
                ((tmp << 6) + (tmp >> 2)));
            tmp = -1640531527 + ((((!object.ReferenceEquals(null, reportStatus))) ? reportStatus.GetHashCode() : 0) +
                ((tmp << 6) + (tmp >> 2)));
            return tmp;
        }
    }

    /// <summary>
    /// Sealed; delegates to the structural hash with F#'s generic equality comparer, so a
    /// hash-based collection sees the same value the structural path computes.
    /// </summary>
    public sealed override int GetHashCode()
    {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Compares the fields in declaration order: the two strings ordinally, the three counts with
    /// integer ==, then the findings list through its own structural Equals using the supplied
    /// comparer, so each finding is compared element by element.
    /// </summary>
    public bool Equals(VendorAddressValidationReport obj, global::System.Collections.IEqualityComparer comp)
    {
        if (this == null)
        {
            return (obj == null);
        }
        else
        {
            if (obj == null)
            {
                return false;
            }
            else
            {
                if (!(global::System.String.Equals(reportStatus, obj.reportStatus)))
                {
                    return false;
                }
                else
                {
                    if (!(global::System.String.Equals(reportConvention, obj.reportConvention)))
                    {
                        return false;
                    }
                    else
                    {
                        if (!((reportPhysicalInputs == obj.reportPhysicalInputs)))
                        {
                            return false;
                        }
                        else
                        {
                            if (!((reportPhysicalOutputs == obj.reportPhysicalOutputs)))
                            {
                                return false;
                            }
                            else
                            {
                                if (!((reportLogicalUnbound == obj.reportLogicalUnbound)))
                                {
                                    return false;
                                }
                                else
                                {
                                    // Runs only when the strings and all three counts already
                                    // match, so the list walk is reached last and only for
                                    // otherwise-equal reports.
                                    if (!(reportFindings.Equals(((object)obj.reportFindings), comp)))
                                    {
                                        return false;
                                    }
                                    else
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The "as" cast turns a null or foreign-typed argument into false before any field is read.
    /// </summary>
    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
    {
        global::Melronor.Export.Abstractions.VendorAddressValidationReport objTemp = (obj as VendorAddressValidationReport);
        if (objTemp == null)
        {
            return false;
        }
        else
        {
            return this.Equals(objTemp, comp);
        }
    }

    /// <summary>
    /// Same order as the structural overload, but the findings list is compared with F#'s
    /// GenericEqualityERIntrinsic. That is F#'s equivalence-relation equality, under which NaN
    /// equals NaN; for lists of these string-only findings it gives the same result as
    /// element-by-element equality.
    /// </summary>
    public bool Equals(VendorAddressValidationReport obj)
    {
        if (this == null)
        {
            return (obj == null);
        }
        else
        {
            if (obj == null)
            {
                return false;
            }
            else
            {
                if (!(global::System.String.Equals(reportStatus, obj.reportStatus)))
                {
                    return false;
                }
                else
                {
                    if (!(global::System.String.Equals(reportConvention, obj.reportConvention)))
                    {
                        return false;
                    }
                    else
                    {
                        if (!((reportPhysicalInputs == obj.reportPhysicalInputs)))
                        {
                            return false;
                        }
                        else
                        {
                            if (!((reportPhysicalOutputs == obj.reportPhysicalOutputs)))
                            {
                                return false;
                            }
                            else
                            {
                                if (!((reportLogicalUnbound == obj.reportLogicalUnbound)))
                                {
                                    return false;
                                }
                                else
                                {
                                    if (!(global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<VendorAddressFinding>>(reportFindings, obj.reportFindings)))
                                    {
                                        return false;
                                    }
                                    else
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Object equality; returns false for null or any other type, then uses the typed overload.
    /// </summary>
    public override bool Equals(object obj)
    {
        global::Melronor.Export.Abstractions.VendorAddressValidationReport objTemp = (obj as VendorAddressValidationReport);
        if (objTemp == null)
        {
            return false;
        }
        else
        {
            return this.Equals(objTemp);
        }
    }

    /// <summary>
    /// Internal backing fields, hidden from the debugger; the public read-only properties are the
    /// intended way in.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string reportStatus;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string reportConvention;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int reportPhysicalInputs;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int reportPhysicalOutputs;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int reportLogicalUnbound;
    /// <summary>
    /// Holds the F# list exactly as given to the constructor. The empty list is a valid value and
    /// means the report has no findings.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::Microsoft.FSharp.Collections.FSharpList<VendorAddressFinding> reportFindings;
}

/// <summary>
/// Immutable DXF layer description: a layer name, an integer color index, a line type name and a
/// line weight in millimetres stored as a double.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class DxfLayer : global::System.IEquatable<DxfLayer>, global::System.Collections.IStructuralEquatable, global::System.IComparable<DxfLayer>, global::System.IComparable, global::System.Collections.IStructuralComparable
{
    /// <summary>
    /// Values are stored unchecked. The constructor places no range on the color index or the
    /// weight, and accepts null strings.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.DxfLayer))]
    public DxfLayer(string name, int colorIndex, string lineType, double lineWeightMm)
    {
        layerName = name;
        layerColorIndex = colorIndex;
        layerLineType = lineType;
        layerLineWeightMm = lineWeightMm;
    }

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Name
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.layerName;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public int ColorIndex
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.layerColorIndex;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string LineType
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.layerLineType;
        }
    }

    /// <summary>
    /// Field index 3. The weight is a double, which is why equality below has a separate NaN rule
    /// for this field.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public double LineWeightMm
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
            return this.layerLineWeightMm;
        }
    }

    /// <summary>
    /// Structured "%+A" printing shows all four fields with their names.
    /// </summary>
    public override string ToString()
    {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<DxfLayer, string>>(new PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<DxfLayer, string>, global::Microsoft.FSharp.Core.Unit, string, string, DxfLayer>("%+A")).Invoke(this);
    }

    /// <summary>
    /// A null argument sorts before this layer. Otherwise DxfWriterHelpers.CompareLayers produces
    /// the ordering.
    /// </summary>
    public int CompareTo(DxfLayer obj)
    {
        if (this == null)
        {
            return ((DxfLayer)null == obj) ? 0 : (-1);
        }
        else
        {
            if (obj == null)
            {
                return 1;
            }
            else
            {
                return global::AddressParsing.DxfWriterHelpers.CompareLayers(this, obj, null);
            }
        }
    }

    public int CompareTo(object obj)
    {
        return this.CompareTo(((DxfLayer)obj));
    }

    /// <summary>
    /// A foreign type throws on the cast. The supplied comparer is forwarded to
    /// DxfWriterHelpers.CompareLayersWithComparer.
    /// </summary>
    public int CompareTo(object obj, global::System.Collections.IComparer comp)
    {
        global::Melronor.Export.Abstractions.DxfLayer thatObj = ((DxfLayer)obj);
        if (this == null)
        {
            return (thatObj == null) ? 0 : (-1);
        }
        else
        {
            if (thatObj == null)
            {
                return 1;
            }
            else
            {
                return global::AddressParsing.DxfWriterHelpers.CompareLayersWithComparer(comp, this, thatObj, null);
            }
        }
    }

    /// <summary>
    /// Uses the same fold as the report hash, over LineWeightMm, LineType, ColorIndex and Name in
    /// that order. The first step gives tmp = -1640531527 + weightHash, and Name is mixed in last.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
        if (this == null)
        {
            return 0;
        }
        else
        {
            int tmp = 0;
            // The double is hashed through F#'s comparer-aware hash, so how the weight is hashed
            // follows the comparer passed in.
            tmp = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, layerLineWeightMm) +
                ((tmp << 6) + (tmp >> 2)));
            // A null line type or name contributes 0, so hashing a layer with null strings does
            // not throw.
            tmp = -1640531527 + ((((!object.ReferenceEquals(null, layerLineType))) ? (layerLineType).GetHashCode() : 0) +
                ((tmp << 6) + (tmp >> 2)));
            tmp = -1640531527 + (layerColorIndex + ((tmp << 6) + (tmp >> 2)));
            tmp = -1640531527 + ((((!object.ReferenceEquals(null, layerName))) ? (layerName).GetHashCode() : 0) +
                ((tmp << 6) + (tmp >> 2)));
            return tmp;
        }
    }

    /// <summary>
    /// Sealed; uses F#'s generic equality comparer for the structural hash, keeping it consistent
    /// with Equals.
    /// </summary>
    public sealed override int GetHashCode()
    {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Structural equality compares Name ordinally, ColorIndex with ==, LineType ordinally, and
    /// finally the weight with plain double ==. Under that last rule a NaN weight never equals
    /// anything, including another NaN, so a layer with a NaN weight is unequal to itself here.
    /// </summary>
    public bool Equals(DxfLayer obj, global::System.Collections.IEqualityComparer comp)
    {
        if (this == null)
        {
            return (obj == null);
        }
        else
        {
            if (obj == null)
            {
                return false;
            }
            else
            {
                if (!(global::System.String.Equals(layerName, obj.layerName)))
                {
                    return false;
                }
                else
                {
                    if (!((layerColorIndex == obj.layerColorIndex)))
                    {
                        return false;
                    }
                    else
                    {
                        if (!(global::System.String.Equals(layerLineType, obj.layerLineType)))
                        {
                            return false;
                        }
                        else
                        {
                            if (!((layerLineWeightMm == obj.layerLineWeightMm)))
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns false for a null or non-layer argument; otherwise uses the comparer-taking typed
    /// overload.
    /// </summary>
    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
    {
        global::Melronor.Export.Abstractions.DxfLayer objTemp = (obj as DxfLayer);
        if (objTemp == null)
        {
            return false;
        }
        else
        {
            return this.Equals(objTemp, comp);
        }
    }

    /// <summary>
    /// IEquatable equality checks the same fields in the same order as the structural overload, but
    /// uses a different rule for the weight, shown below.
    /// </summary>
    public bool Equals(DxfLayer obj)
    {
        if (this == null)
        {
            return (obj == null);
        }
        else
        {
            if (obj == null)
            {
                return false;
            }
            else
            {
                if (!(global::System.String.Equals(layerName, obj.layerName)))
                {
                    return false;
                }
                else
                {
                    if (!((layerColorIndex == obj.layerColorIndex)))
                    {
                        return false;
                    }
                    else
                    {
                        if (!(global::System.String.Equals(layerLineType, obj.layerLineType)))
                        {
                            return false;
                        }
                        else
                        {
                            // Local copies let the weight be tested twice without reading the
                            // fields again.
                            double thisWeight = layerLineWeightMm;
                            double thatWeight = obj.layerLineWeightMm;
                            // Ordinary values return here; 0.0 and -0.0 also match, because ==
                            // treats them as equal.
                            if (thisWeight == thatWeight)
                            {
                                return true;
                            }
                            else
                            {
                                // Two NaN weights count as equal here, which keeps a layer equal
                                // to itself when used as a dictionary key. For example, NaN
                                // against NaN returns true, while NaN against 0.35 returns false.
                                if (double.IsNaN(thisWeight))
                                {
                                    return double.IsNaN(thatWeight);
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Object equality uses the IEquatable path, so the NaN-equals-NaN rule also applies to
    /// Equals(object).
    /// </summary>
    public override bool Equals(object obj)
    {
        global::Melronor.Export.Abstractions.DxfLayer objTemp = (obj as DxfLayer);
        if (objTemp == null)
        {
            return false;
        }
        else
        {
            return this.Equals(objTemp);
        }
    }

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string layerName;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int layerColorIndex;
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string layerLineType;
    /// <summary>
    /// Line weight in millimetres; the record places no unit conversion or range check on it.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal double layerLineWeightMm;
}
