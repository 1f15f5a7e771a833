/*
 * Defines three immutable record types used in a plant description: a coupling between joints with
 * a gain, an offset and optional bounds; a sensor that watches a joint within a minimum/maximum
 * window and has an optional output port; and a reference to a solver by id and version string.
 * Each type's constructor sets readonly fields, and get-only properties expose them. Each type
 * also implements equality, hashing and ordering with F# core helpers, so instances can serve as
 * keys in .NET and F# collections. Equality and ordering walk the fields in declaration order and
 * stop at the first difference. Hashing folds the same fields in reverse order.
 */
namespace Melronor.Ir;

using Microsoft.FSharp.Core;

/// <summary>
/// Coupling between plant joints.
/// </summary>
[global::System.Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class PlantCoupling : global::System.IEquatable<PlantCoupling>, global::System.Collections.IStructuralEquatable, global::System.IComparable<PlantCoupling>, global::System.IComparable, global::System.Collections.IStructuralComparable
{
    /// <summary>
    /// First key for ordering and equality. It is compared ordinally and may be null; the hash
    /// treats a null value as 0.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly string id;

    /// <summary>
    /// Joint name stored as a plain string. It is the second key, compared ordinally once the ids
    /// tie.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly string sourceJoint;

    /// <summary>
    /// Compared, hashed and tested for equality through PlantJointKind's own structural methods, so
    /// its ordering rules come from that type.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly PlantJointKind kind;

    /// <summary>
    /// Fourth key, compared and hashed through PlantUnit's own structural methods.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly PlantUnit unit;

    /// <summary>
    /// Stored exactly as given with no range check. A NaN gain is equal to itself under the typed
    /// Equals but not under the comparer-based Equals.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly double gain;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly double offset;

    /// <summary>
    /// An F# option whose None is represented by null. A null here therefore means no lower bound,
    /// and it sorts before any Some value.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly FSharpOption<double> minimum;

    /// <summary>
    /// Optional upper bound with the same None-as-null representation as minimum. Nothing checks
    /// that it is at least minimum.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly FSharpOption<double> maximum;

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string Id
    {
        get
        {
            return this.id;
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public string SourceJoint
    {
        get
        {
            return this.sourceJoint;
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public PlantJointKind Kind
    {
        get
        {
            return this.kind;
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public PlantUnit Unit
    {
        get
        {
            return this.unit;
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public double Gain
    {
        get
        {
            return this.gain;
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    public double Offset
    {
        get
        {
            return this.offset;
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
    public FSharpOption<double> Minimum
    {
        get
        {
            return this.minimum;
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
    public FSharpOption<double> Maximum
    {
        get
        {
            return this.maximum;
        }
    }

    /// <summary>
    /// DynamicDependency keeps all fields and properties of this type when the app is trimmed. The
    /// reflection-based "%A" printing in ToString relies on them.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantCoupling))]
    public PlantCoupling(string id, string sourceJoint, PlantJointKind kind, PlantUnit unit, double gain, double offset, FSharpOption<double> minimum, FSharpOption<double> maximum)
    {
        this.id = id;
        this.sourceJoint = sourceJoint;
        this.kind = kind;
        this.unit = unit;
        this.gain = gain;
        this.offset = offset;
        this.minimum = minimum;
        this.maximum = maximum;
    }

    /// <summary>
    /// F#'s "%+A" format prints each record field by name using reflection. The text is meant for
    /// display and diagnostics, not as a parseable format.
    /// </summary>
    public override string ToString()
    {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<PlantCoupling, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<PlantCoupling, string>, global::Microsoft.FSharp.Core.Unit, string, string, PlantCoupling>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders couplings lexicographically: id, then sourceJoint (both ordinal), then kind, then
    /// unit, then CompareMeasures for the numeric fields. Callers should test only the sign,
    /// because CompareOrdinal can return any negative or positive number. For example, ids "a" and
    /// "c" give a negative result at once, and gain is never examined.
    /// </summary>
    public int CompareTo(PlantCoupling obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                int num;
                // F#'s default generic comparer. It is handed to the kind, unit and numeric
                // comparisons so they follow F# comparison rules rather than a caller-supplied
                // comparer.
                global::System.Collections.IComparer genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                // Ordinal comparison uses character codes, so "B" sorts before "a", and a null id
                // sorts before any non-null id.
                num = global::System.String.CompareOrdinal(this.id, obj.id);
                if (num < 0)
                {
                    return num;
                }
                else if (num > 0)
                {
                    return num;
                }
                else
                {
                    genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    int num2 = global::System.String.CompareOrdinal(this.sourceJoint, obj.sourceJoint);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    else if (num2 > 0)
                    {
                        return num2;
                    }
                    else
                    {
                        genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                        int num3;
                        PlantJointKind left = this.kind;
                        PlantJointKind right = obj.kind;
                        // A tie on id and sourceJoint defers to PlantJointKind's structural
                        // comparison with the generic comparer.
                        num3 = left.CompareTo(right, genericComparer);
                        if (num3 < 0)
                        {
                            return num3;
                        }
                        else if (num3 > 0)
                        {
                            return num3;
                        }
                        else
                        {
                            genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                            int num4;
                            PlantUnit left2 = this.unit;
                            PlantUnit right2 = obj.unit;
                            num4 = left2.CompareTo(right2, genericComparer);
                            if (num4 < 0)
                            {
                                return num4;
                            }
                            else if (num4 > 0)
                            {
                                return num4;
                            }
                            else
                            {
                                // Reached only when id, sourceJoint, kind and unit all tie; the
                                // numeric fields decide the order from here.
                                return this.CompareMeasures(obj, genericComparer);
                            }
                        }
                    }
                }
            }
            else
            {
                // A non-null instance sorts after a null argument.
                return 1;
            }
        }
        else if (obj != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Non-generic IComparable entry point. A null argument reaches the typed overload and yields
    /// 1, while an argument of another type throws InvalidCastException at the cast.
    /// </summary>
    public int CompareTo(object obj)
    {
        return this.CompareTo((PlantCoupling)obj);
    }

    /// <summary>
    /// Same field order as the typed overload, but the caller's comparer is passed down to kind,
    /// unit and the numeric fields. F# structural comparison of enclosing values therefore
    /// propagates into this record.
    /// </summary>
    public int CompareTo(object obj, global::System.Collections.IComparer comp)
    {
        // The cast runs before any field is read, so a non-PlantCoupling argument throws instead
        // of comparing.
        PlantCoupling objTyped = (PlantCoupling)obj;
        if (this != null)
        {
            if ((PlantCoupling)obj != null)
            {
                int num;
                num = global::System.String.CompareOrdinal(this.id, objTyped.id);
                if (num < 0)
                {
                    return num;
                }
                else if (num > 0)
                {
                    return num;
                }
                else
                {
                    int num2;
                    num2 = global::System.String.CompareOrdinal(this.sourceJoint, objTyped.sourceJoint);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    else if (num2 > 0)
                    {
                        return num2;
                    }
                    else
                    {
                        int num3;
                        PlantJointKind left = this.kind;
                        PlantJointKind right = objTyped.kind;
                        num3 = left.CompareTo(right, comp);
                        if (num3 < 0)
                        {
                            return num3;
                        }
                        else if (num3 > 0)
                        {
                            return num3;
                        }
                        else
                        {
                            int num4;
                            PlantUnit left2 = this.unit;
                            PlantUnit right2 = objTyped.unit;
                            num4 = left2.CompareTo(right2, comp);
                            if (num4 < 0)
                            {
                                return num4;
                            }
                            else if (num4 > 0)
                            {
                                return num4;
                            }
                            else
                            {
                                return this.CompareMeasures(objTyped, comp);
                            }
                        }
                    }
                }
            }
            else
            {
                return 1;
            }
        }
        else if ((PlantCoupling)obj != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Shared tail of both CompareTo overloads. It compares gain, then offset, then minimum, then
    /// maximum with F# generic comparison under comp. For example, when the earlier fields tie,
    /// gains 1.0 and 2.0 give a negative result and offset is not examined. A coupling whose
    /// minimum is None sorts before one whose minimum is Some 0.0.
    /// </summary>
    private int CompareMeasures(PlantCoupling obj, global::System.Collections.IComparer comp)
    {
        int num = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, this.gain, obj.gain);
        if (num != 0)
        {
            return num;
        }
        num = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, this.offset, obj.offset);
        if (num != 0)
        {
            return num;
        }
        num = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, this.minimum, obj.minimum);
        if (num != 0)
        {
            return num;
        }
        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, this.maximum, obj.maximum);
    }

    /// <summary>
    /// Folds the field hashes from maximum back to id. Each step computes num = constant +
    /// fieldHash + (num &lt;&lt; 6) + (num &gt;&gt; 2), and in C#'s default unchecked context
    /// overflow wraps. Couplings that are equal under the matching Equals get the same hash when
    /// comp hashes the doubles and options consistently. String hashes on .NET Core vary between
    /// processes, so these values must not be persisted.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
        if (this != null)
        {
            int num = 0;
            // num is still 0 here, so the shifts add nothing, and the first value is just the
            // constant plus the hash of maximum.
            num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, this.maximum) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, this.minimum) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.offset) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.gain) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (this.unit.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (this.kind.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            // A null string contributes 0 instead of throwing.
            num = -1640531527 + ((this.sourceJoint == null ? 0 : this.sourceJoint.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((this.id == null ? 0 : this.id.GetHashCode()) + ((num << 6) + (num >> 2)));
            return num;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Routes through F#'s GenericEqualityComparer, which calls GetHashCode(IEqualityComparer) on
    /// this record. Plain .NET hashing and F# structural hashing therefore agree.
    /// </summary>
    public sealed override int GetHashCode()
    {
        return global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer.GetHashCode(this);
    }

    /// <summary>
    /// Checks the fields in declaration order and returns false at the first mismatch. Strings use
    /// string.Equals, which is ordinal, with null equal to null. Kind, unit and the options use
    /// comp, and the doubles use plain ==.
    /// </summary>
    public bool Equals(PlantCoupling obj, global::System.Collections.IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (string.Equals(this.id, obj.id))
                {
                    if (string.Equals(this.sourceJoint, obj.sourceJoint))
                    {
                        PlantJointKind left = this.kind;
                        PlantJointKind right = obj.kind;
                        if (left.Equals(right, comp))
                        {
                            PlantUnit left2 = this.unit;
                            PlantUnit right2 = obj.unit;
                            if (left2.Equals(right2, comp))
                            {
                                // Plain == makes a NaN gain unequal to itself and treats 0.0 and
                                // -0.0 as equal. This differs from the typed Equals overload.
                                if (this.gain == obj.gain)
                                {
                                    if (this.offset == obj.offset)
                                    {
                                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, this.minimum, obj.minimum))
                                        {
                                            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, this.maximum, obj.maximum);
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return obj == null;
        }
    }

    /// <summary>
    /// A null or non-PlantCoupling argument yields false instead of throwing.
    /// </summary>
    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
    {
        PlantCoupling pThat = obj as PlantCoupling;
        if (pThat != null)
        {
            return this.Equals(pThat, comp);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// IEquatable implementation used by Dictionary, HashSet and Equals(object). Unlike the
    /// comparer overload, it treats a field that is NaN on both sides as equal, so a key with a NaN
    /// gain still finds itself. Options use F#'s ER equality, which also treats NaN inside Some as
    /// equal. Kind and unit use their own Equals.
    /// </summary>
    public bool Equals(PlantCoupling obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (string.Equals(this.id, obj.id))
                {
                    if (string.Equals(this.sourceJoint, obj.sourceJoint))
                    {
                        if (this.kind.Equals(obj.kind))
                        {
                            if (this.unit.Equals(obj.unit))
                            {
                                double left = this.gain;
                                double right = obj.gain;
                                // Example: left = NaN and right = NaN gives left == right false,
                                // but both self-inequalities are true, so the fields count as
                                // equal. With left = 1.0 and right = NaN, the test fails and the
                                // method returns false.
                                if (left == right ? true : (left != left && right != right))
                                {
                                    left = this.offset;
                                    right = obj.offset;
                                    if (left == right ? true : (left != left && right != right))
                                    {
                                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(this.minimum, obj.minimum))
                                        {
                                            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(this.maximum, obj.maximum);
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return obj == null;
        }
    }

    /// <summary>
    /// Delegates to the IEquatable overload, so object-based equality gets the NaN-reflexive rules.
    /// A null or differently typed argument returns false.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        PlantCoupling that = obj as PlantCoupling;
        if (that != null)
        {
            return ((global::System.IEquatable<PlantCoupling>)this).Equals(that);
        }
        else
        {
            return false;
        }
    }
}

/// <summary>
/// Sensor that watches a named joint within a value window.
/// </summary>
[global::System.Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class PlantWindowSensor : global::System.IEquatable<PlantWindowSensor>, global::System.Collections.IStructuralEquatable, global::System.IComparable<PlantWindowSensor>, global::System.IComparable, global::System.Collections.IStructuralComparable
{
    /// <summary>
    /// First key for ordering and equality, compared ordinally; a null value hashes as 0.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly string id;

    /// <summary>
    /// Name of the watched joint held as a plain string; it is the second key after id.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly string joint;

    /// <summary>
    /// Lower edge of the window. Nothing enforces minimum &lt;= maximum, and NaN is accepted.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly double minimum;

    /// <summary>
    /// Upper edge of the window. It is compared after minimum and hashed just before it.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly double maximum;

    /// <summary>
    /// Optional port name, with None represented by null. Inside Some, F# generic comparison orders
    /// strings ordinally.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly FSharpOption<string> outputPort;

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string Id
    {
        get
        {
            return this.id;
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public string Joint
    {
        get
        {
            return this.joint;
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public double Minimum
    {
        get
        {
            return this.minimum;
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public double Maximum
    {
        get
        {
            return this.maximum;
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public FSharpOption<string> OutputPort
    {
        get
        {
            return this.outputPort;
        }
    }

    /// <summary>
    /// DynamicDependency keeps all fields and properties when trimming, for the reflection-based
    /// "%A" printing in ToString.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantWindowSensor))]
    public PlantWindowSensor(string id, string joint, double minimum, double maximum, FSharpOption<string> outputPort)
    {
        this.id = id;
        this.joint = joint;
        this.minimum = minimum;
        this.maximum = maximum;
        this.outputPort = outputPort;
    }

    /// <summary>
    /// Uses F#'s "%+A" to print each field by name; the output is for display only.
    /// </summary>
    public override string ToString()
    {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<PlantWindowSensor, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<PlantWindowSensor, string>, global::Microsoft.FSharp.Core.Unit, string, string, PlantWindowSensor>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders sensors by id, then joint (both ordinal), then CompareWindow. Only the sign is
    /// meaningful. For example, joints "arm" and "base" with equal ids compare negative because 'a'
    /// precedes 'b', and the window is not examined.
    /// </summary>
    public int CompareTo(PlantWindowSensor obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                int num;
                // F#'s default generic comparer, passed into CompareWindow for the numeric and
                // option fields.
                global::System.Collections.IComparer genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                num = global::System.String.CompareOrdinal(this.id, obj.id);
                if (num < 0)
                {
                    return num;
                }
                else if (num > 0)
                {
                    return num;
                }
                else
                {
                    genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    int num2 = global::System.String.CompareOrdinal(this.joint, obj.joint);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    else if (num2 > 0)
                    {
                        return num2;
                    }
                    else
                    {
                        return this.CompareWindow(obj, genericComparer);
                    }
                }
            }
            else
            {
                // A non-null instance sorts after a null argument.
                return 1;
            }
        }
        else if (obj != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// A null argument yields 1 via the typed overload. A non-PlantWindowSensor argument throws
    /// InvalidCastException at the cast.
    /// </summary>
    public int CompareTo(object obj)
    {
        return this.CompareTo((PlantWindowSensor)obj);
    }

    /// <summary>
    /// Same order as the typed overload, but the caller's comparer reaches the window fields, so
    /// structural comparison from enclosing F# values propagates.
    /// </summary>
    public int CompareTo(object obj, global::System.Collections.IComparer comp)
    {
        PlantWindowSensor objTyped = (PlantWindowSensor)obj;
        if (this != null)
        {
            if ((PlantWindowSensor)obj != null)
            {
                int num;
                num = global::System.String.CompareOrdinal(this.id, objTyped.id);
                if (num < 0)
                {
                    return num;
                }
                else if (num > 0)
                {
                    return num;
                }
                else
                {
                    int num2;
                    num2 = global::System.String.CompareOrdinal(this.joint, objTyped.joint);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    else if (num2 > 0)
                    {
                        return num2;
                    }
                    else
                    {
                        return this.CompareWindow(objTyped, comp);
                    }
                }
            }
            else
            {
                return 1;
            }
        }
        else if ((PlantWindowSensor)obj != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Shared tail of both CompareTo overloads: minimum, then maximum, then outputPort. For
    /// example, windows [0, 5] and [0, 10] tie on minimum and compare negative on maximum. When the
    /// bounds tie, None for outputPort sorts before any Some port.
    /// </summary>
    private int CompareWindow(PlantWindowSensor obj, global::System.Collections.IComparer comp)
    {
        int num = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, this.minimum, obj.minimum);
        if (num != 0)
        {
            return num;
        }
        num = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, this.maximum, obj.maximum);
        if (num != 0)
        {
            return num;
        }
        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, this.outputPort, obj.outputPort);
    }

    /// <summary>
    /// Folds outputPort, maximum, minimum, joint and id in that order. Each step adds a constant,
    /// the field hash and the shifted running value; overflow wraps in C#'s default unchecked
    /// context. Null strings contribute 0. String hashes on .NET Core change between processes, so
    /// these values are not stable across runs.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
        if (this != null)
        {
            int num = 0;
            num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, this.outputPort) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.maximum) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.minimum) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((this.joint == null ? 0 : this.joint.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((this.id == null ? 0 : this.id.GetHashCode()) + ((num << 6) + (num >> 2)));
            return num;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Routes through F#'s GenericEqualityComparer into GetHashCode(IEqualityComparer), keeping it
    /// consistent with Equals.
    /// </summary>
    public sealed override int GetHashCode()
    {
        return global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer.GetHashCode(this);
    }

    /// <summary>
    /// Strings use ordinal string.Equals, the bounds use plain ==, and outputPort uses comp. The
    /// first mismatch returns false.
    /// </summary>
    public bool Equals(PlantWindowSensor obj, global::System.Collections.IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (string.Equals(this.id, obj.id))
                {
                    if (string.Equals(this.joint, obj.joint))
                    {
                        // With ==, a NaN bound is never equal to itself here, while the typed
                        // Equals treats NaN on both sides as equal.
                        if (this.minimum == obj.minimum)
                        {
                            if (this.maximum == obj.maximum)
                            {
                                return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.outputPort, obj.outputPort);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return obj == null;
        }
    }

    /// <summary>
    /// A null or other-typed argument returns false rather than throwing.
    /// </summary>
    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
    {
        PlantWindowSensor pThat = obj as PlantWindowSensor;
        if (pThat != null)
        {
            return this.Equals(pThat, comp);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// IEquatable overload used by hashed collections. A bound that is NaN on both sides counts as
    /// equal, and outputPort uses F#'s ER equality.
    /// </summary>
    public bool Equals(PlantWindowSensor obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (string.Equals(this.id, obj.id))
                {
                    if (string.Equals(this.joint, obj.joint))
                    {
                        double left = this.minimum;
                        double right = obj.minimum;
                        // Example: minimum NaN on both sides passes through the self-inequality
                        // branch, whereas NaN against 0.0 fails and returns false.
                        if (left == right ? true : (left != left && right != right))
                        {
                            left = this.maximum;
                            right = obj.maximum;
                            if (left == right ? true : (left != left && right != right))
                            {
                                return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.outputPort, obj.outputPort);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return obj == null;
        }
    }

    /// <summary>
    /// Delegates to the IEquatable overload, so object-based equality shares its NaN rules. Null or
    /// another type returns false.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        PlantWindowSensor that = obj as PlantWindowSensor;
        if (that != null)
        {
            return ((global::System.IEquatable<PlantWindowSensor>)this).Equals(that);
        }
        else
        {
            return false;
        }
    }
}

/// <summary>
/// Reference to a solver by id and version.
/// </summary>
[global::System.Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class PlantSolverRef : global::System.IEquatable<PlantSolverRef>, global::System.Collections.IStructuralEquatable, global::System.IComparable<PlantSolverRef>, global::System.IComparable, global::System.Collections.IStructuralComparable
{
    /// <summary>
    /// Solver identifier and first sort key, compared ordinally; a null value sorts first and
    /// hashes as 0.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly string id;

    /// <summary>
    /// Version held as an opaque string and never parsed. Ordinal ordering puts "10" before "9",
    /// because '1' has a lower character code than '9'.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly string version;

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string Id
    {
        get
        {
            return this.id;
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public string Version
    {
        get
        {
            return this.version;
        }
    }

    /// <summary>
    /// DynamicDependency keeps this type's fields and properties when trimming, for the "%A"
    /// printing in ToString.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantSolverRef))]
    public PlantSolverRef(string id, string version)
    {
        this.id = id;
        this.version = version;
    }

    /// <summary>
    /// Prints both fields by name through F#'s "%+A"; the output is for display only.
    /// </summary>
    public override string ToString()
    {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<PlantSolverRef, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<PlantSolverRef, string>, global::Microsoft.FSharp.Core.Unit, string, string, PlantSolverRef>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by id, then version, both ordinal. For example, ("solver", "2") against ("solver",
    /// "10") ties on id and then compares '2' with '1', giving a positive result. The result's sign
    /// matters, not its size.
    /// </summary>
    public int CompareTo(PlantSolverRef obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                int num;
                global::System.Collections.IComparer genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                num = global::System.String.CompareOrdinal(this.id, obj.id);
                if (num < 0)
                {
                    return num;
                }
                else if (num > 0)
                {
                    return num;
                }
                else
                {
                    genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    // Returns CompareOrdinal's raw result, which can be any negative or positive
                    // number, not just -1 or 1.
                    return global::System.String.CompareOrdinal(this.version, obj.version);
                }
            }
            else
            {
                // A non-null instance sorts after a null argument.
                return 1;
            }
        }
        else if (obj != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// A null argument yields 1 via the typed overload. An argument of another type throws
    /// InvalidCastException at the cast.
    /// </summary>
    public int CompareTo(object obj)
    {
        return this.CompareTo((PlantSolverRef)obj);
    }

    /// <summary>
    /// The comparer is not consulted because both fields are strings compared ordinally. The result
    /// matches the typed overload.
    /// </summary>
    public int CompareTo(object obj, global::System.Collections.IComparer comp)
    {
        PlantSolverRef objTyped = (PlantSolverRef)obj;
        if (this != null)
        {
            if ((PlantSolverRef)obj != null)
            {
                int num;
                num = global::System.String.CompareOrdinal(this.id, objTyped.id);
                if (num < 0)
                {
                    return num;
                }
                else if (num > 0)
                {
                    return num;
                }
                else
                {
                    return global::System.String.CompareOrdinal(this.version, objTyped.version);
                }
            }
            else
            {
                return 1;
            }
        }
        else if ((PlantSolverRef)obj != null)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Hashes version first and then id, using the same constant-plus-shift fold as the other
    /// records. A null field contributes 0. String hashes on .NET Core vary per process, so the
    /// result must not be stored.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
        if (this != null)
        {
            int num = 0;
            num = -1640531527 + ((this.version == null ? 0 : this.version.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((this.id == null ? 0 : this.id.GetHashCode()) + ((num << 6) + (num >> 2)));
            return num;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Routes through F#'s GenericEqualityComparer into GetHashCode(IEqualityComparer), so plain
    /// .NET hashing matches the structural hash.
    /// </summary>
    public sealed override int GetHashCode()
    {
        return global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer.GetHashCode(this);
    }

    /// <summary>
    /// The comparer is not consulted. Both fields are compared with ordinal string.Equals, so the
    /// result matches the typed Equals overload, and two null ids count as equal.
    /// </summary>
    public bool Equals(PlantSolverRef obj, global::System.Collections.IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (string.Equals(this.id, obj.id))
                {
                    return string.Equals(this.version, obj.version);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return obj == null;
        }
    }

    /// <summary>
    /// A null or non-PlantSolverRef argument returns false instead of throwing.
    /// </summary>
    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
    {
        PlantSolverRef x = this;
        PlantSolverRef pThat = obj as PlantSolverRef;
        if (pThat != null)
        {
            return x.Equals(pThat, comp);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// IEquatable overload: two references are equal exactly when id and version match ordinally,
    /// with null equal to null.
    /// </summary>
    public bool Equals(PlantSolverRef obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (string.Equals(this.id, obj.id))
                {
                    return string.Equals(this.version, obj.version);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return obj == null;
        }
    }

    /// <summary>
    /// Delegates to the IEquatable overload; a null or differently typed argument returns false.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        PlantSolverRef that = obj as PlantSolverRef;
        if (that != null)
        {
            return ((global::System.IEquatable<PlantSolverRef>)this).Equals(that);
        }
        else
        {
            return false;
        }
    }
}
