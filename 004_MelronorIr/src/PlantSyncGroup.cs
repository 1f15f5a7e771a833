/*
 * Holds a sync group of an id, a solver reference and an ordered F# list of axis names. It gives
 * them structural equality, hashing and ordering that check Id, then Solver, then Axes, stopping
 * at the first difference. Axis order is significant throughout: the same names in another order
 * give a different value. The parameterless GetHashCode and Equals route to the same field checks
 * as the comparer-based ones. For the list they rely on F# list equality and comparison.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

/// <summary>
/// The RecordType mapping and the field indexes on the properties let F# reflection and %+A
/// printing treat the type as a record of three fields.
/// </summary>
[global::System.Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class PlantSyncGroup : IEquatable<PlantSyncGroup>, global::System.Collections.IStructuralEquatable, IComparable<PlantSyncGroup>, IComparable, global::System.Collections.IStructuralComparable
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string bpl;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal PlantSolverRef bpm;

    /// <summary>
    /// Axes is held as an immutable F# list. Duplicates and order are kept exactly as passed to the
    /// constructor.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal FSharpList<string> bpn;

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string Id
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return bpl; }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public PlantSolverRef Solver
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return bpm; }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public FSharpList<string> Axes
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return bpn; }
    }

    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Ir.PlantSyncGroup))]
    public PlantSyncGroup(string id, PlantSolverRef solver, FSharpList<string> axes)
    {
        bpl = id;
        bpm = solver;
        bpn = axes;
    }

    public override string ToString()
    {
        // Prints the group structurally through F# "%+A", including each axis name in list order.
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantSyncGroup, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<PlantSyncGroup, string>, Unit, string, string, PlantSyncGroup>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by Id with ordinal comparison, then by Solver, then by Axes. The Axes step compares
    /// element by element, and a list that is a prefix of another sorts first. For example, ["x"]
    /// comes before ["x"; "y"], and ["a"; "z"] comes before ["b"]. A null argument ranks below this
    /// instance, giving 1.
    /// </summary>
    public int CompareTo(PlantSyncGroup obj)
    {
        if ((object)this != null) {
            if ((object)obj != null) {
                int cmp_;
                global::System.Collections.IComparer comp_ = LanguagePrimitives.GenericComparer;
                cmp_ = global::System.String.CompareOrdinal(bpl, obj.bpl);
                if (cmp_ < 0) {
                    return cmp_;
                }
                else if (cmp_ > 0) {
                    return cmp_;
                }
                else {
                    comp_ = LanguagePrimitives.GenericComparer;
                    int cmp_1;
                    PlantSolverRef id_ = bpm;
                    PlantSolverRef id_1 = obj.bpm;
                    cmp_1 = id_.CompareTo(id_1, comp_);
                    if (cmp_1 < 0) {
                        return cmp_1;
                    }
                    else if (cmp_1 > 0) {
                        return cmp_1;
                    }
                    else {
                        comp_ = LanguagePrimitives.GenericComparer;
                        FSharpList<string> id_2 = bpn;
                        FSharpList<string> id_3 = obj.bpn;
                        return id_2.CompareTo(id_3, comp_);
                    }
                }
            }
            else {
                return 1;
            }
        }
        else if ((object)obj != null) {
            return -1;
        }
        else {
            return 0;
        }
    }

    public int CompareTo(object obj)
    {
        // Casts directly, so an argument of another type throws InvalidCastException. Null leads
        // to a result of 1.
        return CompareTo((PlantSyncGroup)obj);
    }

    /// <summary>
    /// Follows the same order as CompareTo(PlantSyncGroup) but hands the caller's comparer to
    /// Solver and to the axis list. The Id stays ordinal.
    /// </summary>
    public int CompareTo(object obj, global::System.Collections.IComparer comp)
    {
        PlantSyncGroup obj2 = (PlantSyncGroup)obj;
        if ((object)this != null) {
            if ((PlantSyncGroup)obj != null) {
                int cmp_ = global::System.String.CompareOrdinal(bpl, obj2.bpl);
                if (cmp_ < 0) {
                    return cmp_;
                }
                else if (cmp_ > 0) {
                    return cmp_;
                }
                else {
                    int cmp_1;
                    PlantSolverRef id_ = bpm;
                    PlantSolverRef id_1 = obj2.bpm;
                    cmp_1 = id_.CompareTo(id_1, comp);
                    if (cmp_1 < 0) {
                        return cmp_1;
                    }
                    else if (cmp_1 > 0) {
                        return cmp_1;
                    }
                    else {
                        FSharpList<string> id_2 = bpn;
                        FSharpList<string> id_3 = obj2.bpn;
                        return id_2.CompareTo(id_3, comp);
                    }
                }
            }
            else {
                return 1;
            }
        }
        else if ((PlantSyncGroup)obj != null) {
            return -1;
        }
        else {
            return 0;
        }
    }

    /// <summary>
    /// Folds Axes first, then Solver, then Id, each with num = C + (h + (num &lt;&lt; 6) + (num
    /// &gt;&gt; 2)), where C is the fixed constant. The list hash depends on element order, and a
    /// null Id contributes 0.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
        if ((object)this != null) {
            int num = 0;
            {
                num = (-1640531527 + (bpn.GetHashCode(comp) + ((num << 6) + (num >> 2))));
                num = (-1640531527 + (bpm.GetHashCode(comp) + ((num << 6) + (num >> 2))));
                int num2 = -1640531527;
                object obj = bpl;
                int hashCode;
                if (obj == null) {
                    hashCode = 0;
                }
                else {
                    obj = bpl;
                    hashCode = obj.GetHashCode();
                }
                num = (num2 + (hashCode + ((num << 6) + (num >> 2))));
                int result = num;
                return result;
            }
        }
        else {
            return 0;
        }
    }

    public sealed override int GetHashCode()
    {
        // Uses F# GenericEqualityComparer, so this hash agrees with the structural hash path.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Returns false at the first mismatch. The Id is compared ordinally, and Solver and Axes go
    /// through comp. The lists must match element by element in order, so ["x"; "y"] and ["y"; "x"]
    /// are unequal.
    /// </summary>
    public bool Equals(PlantSyncGroup obj, global::System.Collections.IEqualityComparer comp)
    {
        if ((object)this != null) {
            if ((object)obj != null) {
                if (string.Equals(bpl, obj.bpl)) {
                    PlantSolverRef id_ = bpm;
                    PlantSolverRef id_1 = obj.bpm;
                    if (id_.Equals(id_1, comp)) {
                        FSharpList<string> id_2 = bpn;
                        FSharpList<string> id_3 = obj.bpn;
                        return id_2.Equals(id_3, comp);
                    }
                    else {
                        return false;
                    }
                }
                else {
                    return false;
                }
            }
            else {
                return false;
            }
        }
        else {
            return (object)obj == null;
        }
    }

    /// <summary>
    /// Null or an object of another type yields false, not an exception.
    /// </summary>
    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
    {
        PlantSyncGroup id_ = this;
        PlantSyncGroup plantSyncGroup;
        if (((object)(plantSyncGroup = (obj as PlantSyncGroup)) != null)) {
            return id_.Equals(plantSyncGroup, comp);
        }
        return false;
    }

    /// <summary>
    /// Same checks as the comparer overload, but the Axes lists are compared with F#
    /// GenericEqualityERIntrinsic and Solver with its own Equals.
    /// </summary>
    public bool Equals(PlantSyncGroup obj)
    {
        if ((object)this != null) {
            if ((object)obj != null) {
                if (string.Equals(bpl, obj.bpl)) {
                    if (bpm.Equals(obj.bpm)) {
                        {
                            FSharpList<string> id_ = bpn;
                            FSharpList<string> id_1 = obj.bpn;
                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(id_, id_1);
                        }
                    }
                    else {
                        return false;
                    }
                }
                else {
                    return false;
                }
            }
            else {
                return false;
            }
        }
        else {
            return (object)obj == null;
        }
    }

    /// <summary>
    /// The as-cast maps null and foreign types to false before the typed Equals runs.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        PlantSyncGroup plantSyncGroup;
        if (((object)(plantSyncGroup = (obj as PlantSyncGroup)) != null)) {
            return Equals(plantSyncGroup);
        }
        return false;
    }
}
