/*
 * Defines three immutable record types whose instances carry string fields, and gives each one
 * value equality, ordinal ordering and structural hashing over all its fields. Each record takes
 * every field in its constructor and exposes it only through a read-only property, so callers
 * outside the assembly cannot change an instance after creation. Ordering walks the fields in
 * constructor order and stops at the first difference. Hashing folds the same fields in reverse
 * order through MelronorStructuralHash.Combine, so the first field is mixed in last. HmiButton
 * also holds an F# string list, which it compares, hashes and equates through a comparer or the
 * list's own equality rather than by ordinal string rules.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

// Structural hash combine for record fields:
// ((GetHashCode(field_i) + ((acc <<< 6) + (acc >>> 2))) + 0x9E3779B9)
internal static class MelronorStructuralHash
{
    /// <summary>
    /// Folds one field into the running accumulator acc. A null field adds 0; any other string adds
    /// its default hash, which is ordinal. For example, with acc = 4 the mixing term is (4 &lt;&lt;
    /// 6) + (4 &gt;&gt; 2) = 256 + 1 = 257, and the field hash and the constant are added to that.
    /// Callers start at 0 and feed fields one after another, so changing the call order changes the
    /// result.
    /// </summary>
    internal static int Combine(string value, int acc)
    {
        // Mapping null to 0 lets records with null fields hash without throwing, and gives two
        // nulls the same hash, just as string.Equals treats two nulls as equal. On modern .NET,
        // string hash codes can differ between process runs, so these values should not be stored
        // or compared across processes.
        var h = value == null ? 0 : EqualityComparer<string>.Default.GetHashCode(value);
        // The unchecked cast lets the constant, which is above int.MaxValue, be used as a negative
        // int. In C#'s default unchecked context the additions wrap on overflow instead of
        // throwing.
        return h + ((acc << 6) + (acc >> 2)) + unchecked((int)0x9E3779B9);
    }
}

/// <summary>
/// Record of four strings. Two lamps are equal exactly when all four fields are ordinal-equal, with
/// null equal to null. Lamps sort by Id, then Kind, Source and Expr. [Serializable] lets runtime
/// serialization copy the backing fields.
/// </summary>
[SerializableAttribute]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class HmiLamp : IEquatable<HmiLamp>, System.Collections.IStructuralEquatable, IComparable<HmiLamp>, IComparable, System.Collections.IStructuralComparable
{
    /// <summary>
    /// Backing fields are hidden from the debugger, so only the matching properties are shown. They
    /// are internal, so the equality and ordering code reads the other instance's fields directly.
    /// Instances act as values: reassigning a field after the instance is put in a hashed or sorted
    /// collection changes its hash and its position.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string id;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string kind;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string source;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string expr;

    /// <summary>
    /// DynamicDependency keeps every field and property of the type from being trimmed away,
    /// because the reflection-based '%+A' printing in ToString reads them. The constructor stores
    /// its arguments without null checks, so any field may be null, and equality, ordering and
    /// hashing all accept null.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HmiLamp))]
    public HmiLamp(string id, string kind, string source, string expr)
    {
        this.id = id;
        this.kind = kind;
        this.source = source;
        this.expr = expr;
    }

    /// <summary>
    /// The index in CompilationMapping gives each property's position for F# reflection. It must
    /// follow the constructor parameter order 0..3, or building the record through F# reflection
    /// would put values in the wrong fields.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Id
    {
        [DebuggerNonUserCode]
        get { return id; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Kind
    {
        [DebuggerNonUserCode]
        get { return kind; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string Source
    {
        [DebuggerNonUserCode]
        get { return source; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string Expr
    {
        [DebuggerNonUserCode]
        get { return expr; }
    }

    public override string ToString()
    {
        // Formats the record with F#'s '%+A' structured printing, which shows each field name with
        // its value. A new format object is built on every call.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<HmiLamp, string>>(new PrintfFormat<FSharpFunc<HmiLamp, string>, Unit, string, string, HmiLamp>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Compares ordinally, field by field (Id, Kind, Source, Expr), and returns the first non-zero
    /// result. Only the sign of the result matters. A null field sorts before any non-null string.
    /// For example, Id "A2" against "A10": '2' is greater than '1', so the first lamp sorts after
    /// the second even though 2 &lt; 10 numerically.
    /// </summary>
    public int CompareTo(HmiLamp obj)
    {
        // The same reference compares as equal without reading any field. A null argument sorts
        // below this instance.
        if ((object)this == (object)obj) { return 0; }
        if ((object)obj == null) { return 1; }

        int num;
        var comparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(id, obj.id);
        if (num < 0) return num;
        if (num > 0) return num;

        comparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(kind, obj.kind);
        if (num < 0) return num;
        if (num > 0) return num;

        comparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(source, obj.source);
        if (num < 0) return num;
        if (num > 0) return num;

        comparer = LanguagePrimitives.GenericComparer;
        return string.CompareOrdinal(expr, obj.expr);
    }

    /// <summary>
    /// Casts the argument, so a value of another type throws InvalidCastException. Null casts
    /// without error and returns 1 through the typed overload.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((HmiLamp)obj);
    }

    /// <summary>
    /// Uses the same order as CompareTo(HmiLamp). String fields compare ordinally whatever comparer
    /// is passed. Null passes the cast and returns 1; any other type throws at the cast.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp)
    {
        var obj2 = (HmiLamp)obj;
        if ((object)this == (object)obj) { return 0; }
        if ((object)obj == null) { return 1; }

        int num = string.CompareOrdinal(id, obj2.id);
        if (num < 0) return num;
        if (num > 0) return num;

        num = string.CompareOrdinal(kind, obj2.kind);
        if (num < 0) return num;
        if (num > 0) return num;

        num = string.CompareOrdinal(source, obj2.source);
        if (num < 0) return num;
        if (num > 0) return num;

        return string.CompareOrdinal(expr, obj2.expr);
    }

    /// <summary>
    /// Hashes Expr first and Id last. If all four fields are null, Combine runs four times from 0
    /// and each null adds 0 before the mixing. Equals uses string.Equals, which is ordinal like the
    /// string hash, so equal lamps always hash alike.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp)
    {
        int num = 0;
        num = MelronorStructuralHash.Combine(expr, num);
        num = MelronorStructuralHash.Combine(source, num);
        num = MelronorStructuralHash.Combine(kind, num);
        return MelronorStructuralHash.Combine(id, num);
    }

    /// <summary>
    /// Passes F#'s generic equality comparer to the structural overload, so both hash entry points
    /// return the same number.
    /// </summary>
    public override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Field equality is ordinal and case-sensitive through string.Equals. The comparer makes no
    /// difference to these string fields, so this overload always agrees with Equals(HmiLamp).
    /// </summary>
    public bool Equals(HmiLamp obj, System.Collections.IEqualityComparer comp)
    {
        if ((object)this == (object)obj) { return true; }
        if ((object)obj == null) { return false; }

        if (!string.Equals(id, obj.id)) return false;
        if (!string.Equals(kind, obj.kind)) return false;
        if (!string.Equals(source, obj.source)) return false;
        return string.Equals(expr, obj.expr);
    }

    /// <summary>
    /// Uses 'as', so null or another type returns false instead of throwing, unlike
    /// CompareTo(object).
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp)
    {
        var other = obj as HmiLamp;
        return other != null && Equals(other, comp);
    }

    /// <summary>
    /// Stops at the first field that differs. Two distinct instances holding identical strings are
    /// equal.
    /// </summary>
    public bool Equals(HmiLamp obj)
    {
        if ((object)this == (object)obj) { return true; }
        if ((object)obj == null) { return false; }

        if (!string.Equals(id, obj.id)) return false;
        if (!string.Equals(kind, obj.kind)) return false;
        if (!string.Equals(source, obj.source)) return false;
        return string.Equals(expr, obj.expr);
    }

    public override bool Equals(object obj)
    {
        var other = obj as HmiLamp;
        return other != null && Equals(other);
    }
}

/// <summary>
/// Record of ten strings. Equality, ordering and hashing all cover every field: Row decides the
/// order first and Reason last.
/// </summary>
[SerializableAttribute]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class HmiManualRow : IEquatable<HmiManualRow>, System.Collections.IStructuralEquatable, IComparable<HmiManualRow>, IComparable, System.Collections.IStructuralComparable
{
    /// <summary>
    /// Hidden, internal backing fields, read directly by the equality and ordering code on both
    /// instances.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string row;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string device;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string side;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string label;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string deviceApi;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string deviceWork;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string activeApi;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string jogMode;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string status;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string reason;

    /// <summary>
    /// Each argument goes to the field of the same position, in the order of the Field indexes 0..9
    /// on the properties. No argument is validated, so nulls are stored as they are.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HmiManualRow))]
    public HmiManualRow(string row, string device, string side, string label, string deviceApi, string deviceWork, string activeApi, string jogMode, string status, string reason)
    {
        this.row = row;
        this.device = device;
        this.side = side;
        this.label = label;
        this.deviceApi = deviceApi;
        this.deviceWork = deviceWork;
        this.activeApi = activeApi;
        this.jogMode = jogMode;
        this.status = status;
        this.reason = reason;
    }

    /// <summary>
    /// The Field indexes must stay in step with the constructor parameter order for F# reflection
    /// to build and read the record correctly.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Row
    {
        [DebuggerNonUserCode]
        get { return row; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Device
    {
        [DebuggerNonUserCode]
        get { return device; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string Side
    {
        [DebuggerNonUserCode]
        get { return side; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string Label
    {
        [DebuggerNonUserCode]
        get { return label; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string DeviceApi
    {
        [DebuggerNonUserCode]
        get { return deviceApi; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public string DeviceWork
    {
        [DebuggerNonUserCode]
        get { return deviceWork; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public string ActiveApi
    {
        [DebuggerNonUserCode]
        get { return activeApi; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public string JogMode
    {
        [DebuggerNonUserCode]
        get { return jogMode; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public string Status
    {
        [DebuggerNonUserCode]
        get { return status; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public string Reason
    {
        [DebuggerNonUserCode]
        get { return reason; }
    }

    public override string ToString()
    {
        // Prints all ten fields by name through F# '%+A' formatting.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<HmiManualRow, string>>(new PrintfFormat<FSharpFunc<HmiManualRow, string>, Unit, string, string, HmiManualRow>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Lexicographic over the ten fields. For example, two rows with the same Row and Device but
    /// Side "L" against "R" return a negative value at the third step, and Label through Reason are
    /// never read. Null sorts before any string.
    /// </summary>
    public int CompareTo(HmiManualRow obj)
    {
        if ((object)this == (object)obj) { return 0; }
        if ((object)obj == null) { return 1; }

        int num;
        var comparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(row, obj.row);
        if (num < 0) return num;
        if (num > 0) return num;

        comparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(device, obj.device);
        if (num < 0) return num;
        if (num > 0) return num;

        comparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(side, obj.side);
        if (num < 0) return num;
        if (num > 0) return num;

        comparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(label, obj.label);
        if (num < 0) return num;
        if (num > 0) return num;

        comparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(deviceApi, obj.deviceApi);
        if (num < 0) return num;
        if (num > 0) return num;

        comparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(deviceWork, obj.deviceWork);
        if (num < 0) return num;
        if (num > 0) return num;

        comparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(activeApi, obj.activeApi);
        if (num < 0) return num;
        if (num > 0) return num;

        comparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(jogMode, obj.jogMode);
        if (num < 0) return num;
        if (num > 0) return num;

        comparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(status, obj.status);
        if (num < 0) return num;
        if (num > 0) return num;

        comparer = LanguagePrimitives.GenericComparer;
        return string.CompareOrdinal(reason, obj.reason);
    }

    /// <summary>
    /// Casts the argument: null gives 1, and a value of another type throws InvalidCastException.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((HmiManualRow)obj);
    }

    /// <summary>
    /// Same field order and ordinal rules as the typed overload. The string comparisons do not
    /// depend on the comparer passed in.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp)
    {
        var obj2 = (HmiManualRow)obj;
        if ((object)this == (object)obj) { return 0; }
        if ((object)obj == null) { return 1; }

        int num = string.CompareOrdinal(row, obj2.row);
        if (num < 0) return num;
        if (num > 0) return num;

        num = string.CompareOrdinal(device, obj2.device);
        if (num < 0) return num;
        if (num > 0) return num;

        num = string.CompareOrdinal(side, obj2.side);
        if (num < 0) return num;
        if (num > 0) return num;

        num = string.CompareOrdinal(label, obj2.label);
        if (num < 0) return num;
        if (num > 0) return num;

        num = string.CompareOrdinal(deviceApi, obj2.deviceApi);
        if (num < 0) return num;
        if (num > 0) return num;

        num = string.CompareOrdinal(deviceWork, obj2.deviceWork);
        if (num < 0) return num;
        if (num > 0) return num;

        num = string.CompareOrdinal(activeApi, obj2.activeApi);
        if (num < 0) return num;
        if (num > 0) return num;

        num = string.CompareOrdinal(jogMode, obj2.jogMode);
        if (num < 0) return num;
        if (num > 0) return num;

        num = string.CompareOrdinal(status, obj2.status);
        if (num < 0) return num;
        if (num > 0) return num;

        return string.CompareOrdinal(reason, obj2.reason);
    }

    /// <summary>
    /// Folds Reason first and Row last. Swapping the values of two fields, for example Side and
    /// Label, usually changes the hash, because each field enters at a different depth of the
    /// mixing.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp)
    {
        int num = 0;
        num = MelronorStructuralHash.Combine(reason, num);
        num = MelronorStructuralHash.Combine(status, num);
        num = MelronorStructuralHash.Combine(jogMode, num);
        num = MelronorStructuralHash.Combine(activeApi, num);
        num = MelronorStructuralHash.Combine(deviceWork, num);
        num = MelronorStructuralHash.Combine(deviceApi, num);
        num = MelronorStructuralHash.Combine(label, num);
        num = MelronorStructuralHash.Combine(side, num);
        num = MelronorStructuralHash.Combine(device, num);
        return MelronorStructuralHash.Combine(row, num);
    }

    /// <summary>
    /// Both hash entry points give the same value, so equal rows land in the same bucket whichever
    /// one a collection calls.
    /// </summary>
    public override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Checks all ten fields ordinally and stops at the first mismatch. It agrees with
    /// Equals(HmiManualRow) for any comparer.
    /// </summary>
    public bool Equals(HmiManualRow obj, System.Collections.IEqualityComparer comp)
    {
        if ((object)this == (object)obj) { return true; }
        if ((object)obj == null) { return false; }

        if (!string.Equals(row, obj.row)) return false;
        if (!string.Equals(device, obj.device)) return false;
        if (!string.Equals(side, obj.side)) return false;
        if (!string.Equals(label, obj.label)) return false;
        if (!string.Equals(deviceApi, obj.deviceApi)) return false;
        if (!string.Equals(deviceWork, obj.deviceWork)) return false;
        if (!string.Equals(activeApi, obj.activeApi)) return false;
        if (!string.Equals(jogMode, obj.jogMode)) return false;
        if (!string.Equals(status, obj.status)) return false;
        return string.Equals(reason, obj.reason);
    }

    /// <summary>
    /// Null or a value of another type gives false rather than an exception.
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp)
    {
        var other = obj as HmiManualRow;
        return other != null && Equals(other, comp);
    }

    /// <summary>
    /// Two rows are equal only when every one of the ten strings matches ordinally, with null equal
    /// to null.
    /// </summary>
    public bool Equals(HmiManualRow obj)
    {
        if ((object)this == (object)obj) { return true; }
        if ((object)obj == null) { return false; }

        if (!string.Equals(row, obj.row)) return false;
        if (!string.Equals(device, obj.device)) return false;
        if (!string.Equals(side, obj.side)) return false;
        if (!string.Equals(label, obj.label)) return false;
        if (!string.Equals(deviceApi, obj.deviceApi)) return false;
        if (!string.Equals(deviceWork, obj.deviceWork)) return false;
        if (!string.Equals(activeApi, obj.activeApi)) return false;
        if (!string.Equals(jogMode, obj.jogMode)) return false;
        if (!string.Equals(status, obj.status)) return false;
        return string.Equals(reason, obj.reason);
    }

    /// <summary>
    /// Same result as the typed overload for an HmiManualRow argument, and false for anything else.
    /// </summary>
    public override bool Equals(object obj)
    {
        var other = obj as HmiManualRow;
        return other != null && Equals(other);
    }
}

/// <summary>
/// Record of eleven strings plus an F# list of strings. The list is the only field whose
/// comparison, hashing and equality go through a comparer instead of ordinal string rules.
/// </summary>
[SerializableAttribute]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class HmiButton : IEquatable<HmiButton>, System.Collections.IStructuralEquatable, IComparable<HmiButton>, IComparable, System.Collections.IStructuralComparable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string id;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string kind;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string target;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string role;

    /// <summary>
    /// Must be a list, never null: CompareTo and GetHashCode read its IsEmpty property directly. An
    /// empty list is represented by FSharpList&lt;string&gt;.Empty.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> admission;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string lifetime;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string input;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string observe;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string command;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string variable;

    /// <summary>
    /// Min and Max are kept as text, so ordering compares them as strings, not numbers: "9" sorts
    /// after "10".
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string min;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string max;

    /// <summary>
    /// Stores all twelve arguments without checks, in the same order as the Field indexes 0..11 on
    /// the properties.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HmiButton))]
    public HmiButton(string id, string kind, string target, string role, FSharpList<string> admission, string lifetime, string input, string observe, string command, string variable, string min, string max)
    {
        this.id = id;
        this.kind = kind;
        this.target = target;
        this.role = role;
        this.admission = admission;
        this.lifetime = lifetime;
        this.input = input;
        this.observe = observe;
        this.command = command;
        this.variable = variable;
        this.min = min;
        this.max = max;
    }

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Id
    {
        [DebuggerNonUserCode]
        get { return id; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Kind
    {
        [DebuggerNonUserCode]
        get { return kind; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string Target
    {
        [DebuggerNonUserCode]
        get { return target; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string Role
    {
        [DebuggerNonUserCode]
        get { return role; }
    }

    /// <summary>
    /// Returns the list instance given to the constructor. F# lists are immutable, so sharing it
    /// exposes no mutable state.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FSharpList<string> Admission
    {
        [DebuggerNonUserCode]
        get { return admission; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public string Lifetime
    {
        [DebuggerNonUserCode]
        get { return lifetime; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public string Input
    {
        [DebuggerNonUserCode]
        get { return input; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public string Observe
    {
        [DebuggerNonUserCode]
        get { return observe; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public string Command
    {
        [DebuggerNonUserCode]
        get { return command; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public string Variable
    {
        [DebuggerNonUserCode]
        get { return variable; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public string Min
    {
        [DebuggerNonUserCode]
        get { return min; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 11)]
    public string Max
    {
        [DebuggerNonUserCode]
        get { return max; }
    }

    public override string ToString()
    {
        // '%+A' prints the admission list in F# list syntax next to the string fields.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<HmiButton, string>>(new PrintfFormat<FSharpFunc<HmiButton, string>, Unit, string, string, HmiButton>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Same ordinal walk through the fields as the other records, with the admission list fifth,
    /// between Role and Lifetime. Null strings sort before non-null ones.
    /// </summary>
    public int CompareTo(HmiButton obj)
    {
        if ((object)this == (object)obj) { return 0; }
        if ((object)obj == null) { return 1; }

        int num;
        var comparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(id, obj.id);
        if (num < 0) return num;
        if (num > 0) return num;

        comparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(kind, obj.kind);
        if (num < 0) return num;
        if (num > 0) return num;

        comparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(target, obj.target);
        if (num < 0) return num;
        if (num > 0) return num;

        comparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(role, obj.role);
        if (num < 0) return num;
        if (num > 0) return num;

        comparer = LanguagePrimitives.GenericComparer;
        // Empty lists are decided without the comparer: an empty list sorts before a non-empty
        // one, and two empty lists tie. Otherwise F#'s generic comparer orders the lists element
        // by element, so ["a"] < ["a"; "b"] < ["b"].
        int num2 = (!admission.IsEmpty) ? (!obj.admission.IsEmpty ? comparer.Compare(admission, obj.admission) : 1) : ((!obj.admission.IsEmpty) ? (-1) : 0);
        if (num2 < 0) return num2;
        if (num2 > 0) return num2;

        comparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(lifetime, obj.lifetime);
        if (num < 0) return num;
        if (num > 0) return num;

        comparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(input, obj.input);
        if (num < 0) return num;
        if (num > 0) return num;

        comparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(observe, obj.observe);
        if (num < 0) return num;
        if (num > 0) return num;

        comparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(command, obj.command);
        if (num < 0) return num;
        if (num > 0) return num;

        comparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(variable, obj.variable);
        if (num < 0) return num;
        if (num > 0) return num;

        comparer = LanguagePrimitives.GenericComparer;
        num = string.CompareOrdinal(min, obj.min);
        if (num < 0) return num;
        if (num > 0) return num;

        comparer = LanguagePrimitives.GenericComparer;
        return string.CompareOrdinal(max, obj.max);
    }

    /// <summary>
    /// Casts the argument: null gives 1, and a value of another type throws InvalidCastException.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((HmiButton)obj);
    }

    /// <summary>
    /// Same order as CompareTo(HmiButton), but the comparer passed in decides the admission-list
    /// step. String fields stay ordinal.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp)
    {
        var obj2 = (HmiButton)obj;
        if ((object)this == (object)obj) { return 0; }
        if ((object)obj == null) { return 1; }

        int num;
        num = string.CompareOrdinal(id, obj2.id);
        if (num < 0) return num;
        if (num > 0) return num;

        num = string.CompareOrdinal(kind, obj2.kind);
        if (num < 0) return num;
        if (num > 0) return num;

        num = string.CompareOrdinal(target, obj2.target);
        if (num < 0) return num;
        if (num > 0) return num;

        num = string.CompareOrdinal(role, obj2.role);
        if (num < 0) return num;
        if (num > 0) return num;

        // Uses the same empty-list shortcuts as the typed overload, so the comparer is consulted
        // only when both lists have elements.
        int num2 = (!admission.IsEmpty) ? (!obj2.admission.IsEmpty ? comp.Compare(admission, obj2.admission) : 1) : ((!obj2.admission.IsEmpty) ? (-1) : 0);
        if (num2 < 0) return num2;
        if (num2 > 0) return num2;

        num = string.CompareOrdinal(lifetime, obj2.lifetime);
        if (num < 0) return num;
        if (num > 0) return num;

        num = string.CompareOrdinal(input, obj2.input);
        if (num < 0) return num;
        if (num > 0) return num;

        num = string.CompareOrdinal(observe, obj2.observe);
        if (num < 0) return num;
        if (num > 0) return num;

        num = string.CompareOrdinal(command, obj2.command);
        if (num < 0) return num;
        if (num > 0) return num;

        num = string.CompareOrdinal(variable, obj2.variable);
        if (num < 0) return num;
        if (num > 0) return num;

        num = string.CompareOrdinal(min, obj2.min);
        if (num < 0) return num;
        if (num > 0) return num;

        return string.CompareOrdinal(max, obj2.max);
    }

    /// <summary>
    /// Folds the fields from Max back to Id, with the admission list mixed in at its own position
    /// between Lifetime and Role.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp)
    {
        int num = 0;
        num = MelronorStructuralHash.Combine(max, num);
        num = MelronorStructuralHash.Combine(min, num);
        num = MelronorStructuralHash.Combine(variable, num);
        num = MelronorStructuralHash.Combine(command, num);
        num = MelronorStructuralHash.Combine(observe, num);
        num = MelronorStructuralHash.Combine(input, num);
        num = MelronorStructuralHash.Combine(lifetime, num);
        // Same mixing as Combine, written out here because the field is a list. An empty list adds
        // 0, like a null string; otherwise the comparer's hash of the list is added. With the
        // generic equality comparer that hash is structural, so lists with the same elements in
        // the same order hash alike.
        num = ((!admission.IsEmpty) ? comp.GetHashCode(admission) : 0) + ((num << 6) + (num >> 2)) + unchecked((int)0x9E3779B9);
        num = MelronorStructuralHash.Combine(role, num);
        num = MelronorStructuralHash.Combine(target, num);
        num = MelronorStructuralHash.Combine(kind, num);
        return MelronorStructuralHash.Combine(id, num);
    }

    /// <summary>
    /// Uses F#'s generic equality comparer, which hashes the admission list structurally to match
    /// Equals(HmiButton).
    /// </summary>
    public override int GetHashCode()
    {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// comp.Equals decides whether the lists are equal, so this overload agrees with
    /// GetHashCode(comp) only when the same comparer is used for both.
    /// </summary>
    public bool Equals(HmiButton obj, System.Collections.IEqualityComparer comp)
    {
        if ((object)this == (object)obj) { return true; }
        if ((object)obj == null) { return false; }

        if (!string.Equals(id, obj.id)) return false;
        if (!string.Equals(kind, obj.kind)) return false;
        if (!string.Equals(target, obj.target)) return false;
        if (!string.Equals(role, obj.role)) return false;
        if (!comp.Equals(admission, obj.admission)) return false;
        if (!string.Equals(lifetime, obj.lifetime)) return false;
        if (!string.Equals(input, obj.input)) return false;
        if (!string.Equals(observe, obj.observe)) return false;
        if (!string.Equals(command, obj.command)) return false;
        if (!string.Equals(variable, obj.variable)) return false;
        if (!string.Equals(min, obj.min)) return false;
        return string.Equals(max, obj.max);
    }

    public bool Equals(object obj, System.Collections.IEqualityComparer comp)
    {
        var other = obj as HmiButton;
        return other != null && Equals(other, comp);
    }

    /// <summary>
    /// object.Equals handles the reference-equal and null cases, then calls the list's own Equals.
    /// F# lists compare structurally there, so two separately built lists holding the same strings
    /// in the same order count as equal.
    /// </summary>
    public bool Equals(HmiButton obj)
    {
        if ((object)this == (object)obj) { return true; }
        if ((object)obj == null) { return false; }

        if (!string.Equals(id, obj.id)) return false;
        if (!string.Equals(kind, obj.kind)) return false;
        if (!string.Equals(target, obj.target)) return false;
        if (!string.Equals(role, obj.role)) return false;
        if (!object.Equals(admission, obj.admission)) return false;
        if (!string.Equals(lifetime, obj.lifetime)) return false;
        if (!string.Equals(input, obj.input)) return false;
        if (!string.Equals(observe, obj.observe)) return false;
        if (!string.Equals(command, obj.command)) return false;
        if (!string.Equals(variable, obj.variable)) return false;
        if (!string.Equals(min, obj.min)) return false;
        return string.Equals(max, obj.max);
    }

    /// <summary>
    /// Null or another type gives false. An HmiButton goes through the typed overload, so the lists
    /// compare by content.
    /// </summary>
    public override bool Equals(object obj)
    {
        var other = obj as HmiButton;
        return other != null && Equals(other);
    }
}
