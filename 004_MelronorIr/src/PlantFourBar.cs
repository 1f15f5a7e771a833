/*
 * Holds the ten values of a four-bar linkage entry: an id, a solver reference, three joint names,
 * four lengths and a branch number. The constructor sets them and read-only properties expose
 * them. The type supplies structural equality, hashing and ordering, and all of them walk the
 * fields in one fixed sequence: Id, Solver, InputJoint, CouplerJoint, RockerJoint, Ground, Crank,
 * Coupler, Rocker, Branch. Each check stops at the first field that differs. Two equality paths
 * exist, one taking an IEqualityComparer and one without. They treat NaN lengths differently, and
 * hashing folds the fields in reverse order.
 */
using System;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

/// <summary>
/// Serializable lets .NET serializers accept the type. The RecordType mapping lets F# reflection
/// and printing see it as a record, with its fields ordered by the indexes on the properties below.
/// </summary>
[global::System.Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class PlantFourBar : IEquatable<PlantFourBar>, global::System.Collections.IStructuralEquatable, IComparable<PlantFourBar>, IComparable, global::System.Collections.IStructuralComparable
{
    /// <summary>
    /// The ten backing fields are internal and hidden from the debugger. In the code shown only the
    /// constructor writes them. Comparison, hashing and equality read these fields directly, not
    /// through the properties.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string bpo;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal PlantSolverRef bpp;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string bpq;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string bpr;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string bps;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal double bpt;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal double bpu;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal double bpv;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal double bpw;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int bpx;

    /// <summary>
    /// The Field indexes run from 0 to 9 and set the order in which F# reflection and %+A printing
    /// list the fields. CompareTo and Equals check the fields in this same order.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string Id
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return bpo; }
    }

    /// <summary>
    /// Solver is a PlantSolverRef. Its ordering, hashing and equality are delegated to that type's
    /// own members, so any change there changes how two PlantFourBar values compare.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public PlantSolverRef Solver
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return bpp; }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public string InputJoint
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return bpq; }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public string CouplerJoint
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return bpr; }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public string RockerJoint
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return bps; }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    public double Ground
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return bpt; }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
    public double Crank
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return bpu; }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
    public double Coupler
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return bpv; }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
    public double Rocker
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return bpw; }
    }

    /// <summary>
    /// Branch is the final tiebreaker in ordering and the first value folded into the hash.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
    public int Branch
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return bpx; }
    }

    /// <summary>
    /// DynamicDependency keeps every public and non-public field and property of this type when the
    /// app is trimmed, so reflection-based users such as %+A formatting still find them.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Ir.PlantFourBar))]
    public PlantFourBar(string id, PlantSolverRef solver, string inputJoint, string couplerJoint, string rockerJoint, double ground, double crank, double coupler, double rocker, int branch)
    {
        bpo = id;
        bpp = solver;
        bpq = inputJoint;
        bpr = couplerJoint;
        bps = rockerJoint;
        bpt = ground;
        bpu = crank;
        bpv = coupler;
        bpw = rocker;
        bpx = branch;
    }

    public override string ToString()
    {
        // Formats through F# printf with "%+A", which prints the record structurally with its
        // field names. The exact text comes from the F# core formatter.
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlantFourBar, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<PlantFourBar, string>, Unit, string, string, PlantFourBar>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders two values lexicographically over the ten fields and returns the first non-zero
    /// result. The five leading fields are compared here, and the numeric tail goes to
    /// CompareNumbers. A null argument ranks below this instance, so the method returns 1.
    /// </summary>
    public int CompareTo(PlantFourBar obj)
    {
        if ((object)this != null) {
            if ((object)obj != null) {
                int cmp_;
                global::System.Collections.IComparer comp_ = LanguagePrimitives.GenericComparer;
                // CompareOrdinal compares UTF-16 code units, ranks null before any non-null string
                // and may return any negative or positive number, not only -1 or 1. Callers must
                // test only the sign. For example, Id "A1" against "A3" gives a negative value,
                // and the other fields are never read.
                cmp_ = global::System.String.CompareOrdinal(bpo, obj.bpo);
                if (cmp_ < 0) {
                    return cmp_;
                }
                else if (cmp_ > 0) {
                    return cmp_;
                }
                else {
                    // The comparer is reset to the same F# GenericComparer before each field, so
                    // every field is compared under identical settings.
                    comp_ = LanguagePrimitives.GenericComparer;
                    int cmp_1;
                    PlantSolverRef id_ = bpp;
                    PlantSolverRef id_1 = obj.bpp;
                    // When the Ids tie, the Solver values decide, using PlantSolverRef's own
                    // structural comparison with the comparer.
                    cmp_1 = id_.CompareTo(id_1, comp_);
                    if (cmp_1 < 0) {
                        return cmp_1;
                    }
                    else if (cmp_1 > 0) {
                        return cmp_1;
                    }
                    else {
                        comp_ = LanguagePrimitives.GenericComparer;
                        int cmp_2;
                        string id_2 = bpq;
                        string id_3 = obj.bpq;
                        // The three joint names are compared ordinally, so case matters: "Crank"
                        // and "crank" are not tied.
                        cmp_2 = global::System.String.CompareOrdinal(id_2, id_3);
                        if (cmp_2 < 0) {
                            return cmp_2;
                        }
                        else if (cmp_2 > 0) {
                            return cmp_2;
                        }
                        else {
                            comp_ = LanguagePrimitives.GenericComparer;
                            int cmp_3;
                            string id_4 = bpr;
                            string id_5 = obj.bpr;
                            cmp_3 = global::System.String.CompareOrdinal(id_4, id_5);
                            if (cmp_3 < 0) {
                                return cmp_3;
                            }
                            else if (cmp_3 > 0) {
                                return cmp_3;
                            }
                            else {
                                comp_ = LanguagePrimitives.GenericComparer;
                                int cmp_4;
                                string id_6 = bps;
                                string id_7 = obj.bps;
                                cmp_4 = global::System.String.CompareOrdinal(id_6, id_7);
                                if (cmp_4 < 0) {
                                    return cmp_4;
                                }
                                else if (cmp_4 > 0) {
                                    return cmp_4;
                                }
                                else {
                                    comp_ = LanguagePrimitives.GenericComparer;
                                    // Only when all five string and solver fields tie do the four
                                    // lengths and the branch decide the order.
                                    return CompareNumbers(comp_, obj);
                                }
                            }
                        }
                    }
                }
            }
            else {
                // This instance is non-null and the argument is null, so this instance ranks after
                // it.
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
        // The direct cast throws InvalidCastException for an object of another type. A null
        // argument passes the cast and leads to a result of 1.
        return CompareTo((PlantFourBar)obj);
    }

    /// <summary>
    /// Follows the same field order as CompareTo(PlantFourBar), but the caller's comparer is used
    /// for Solver and the four doubles. The string fields stay ordinal whatever comparer is passed.
    /// </summary>
    public int CompareTo(object obj, global::System.Collections.IComparer comp)
    {
        // As in CompareTo(object), a non-PlantFourBar argument makes this cast throw before any
        // field is read.
        PlantFourBar obj2 = (PlantFourBar)obj;
        if ((object)this != null) {
            if ((PlantFourBar)obj != null) {
                int cmp_ = global::System.String.CompareOrdinal(bpo, obj2.bpo);
                if (cmp_ < 0) {
                    return cmp_;
                }
                else if (cmp_ > 0) {
                    return cmp_;
                }
                else {
                    int cmp_1;
                    PlantSolverRef id_ = bpp;
                    PlantSolverRef id_1 = obj2.bpp;
                    cmp_1 = id_.CompareTo(id_1, comp);
                    if (cmp_1 < 0) {
                        return cmp_1;
                    }
                    else if (cmp_1 > 0) {
                        return cmp_1;
                    }
                    else {
                        int cmp_2;
                        string id_2 = bpq;
                        string id_3 = obj2.bpq;
                        cmp_2 = global::System.String.CompareOrdinal(id_2, id_3);
                        if (cmp_2 < 0) {
                            return cmp_2;
                        }
                        else if (cmp_2 > 0) {
                            return cmp_2;
                        }
                        else {
                            int cmp_3;
                            string id_4 = bpr;
                            string id_5 = obj2.bpr;
                            cmp_3 = global::System.String.CompareOrdinal(id_4, id_5);
                            if (cmp_3 < 0) {
                                return cmp_3;
                            }
                            else if (cmp_3 > 0) {
                                return cmp_3;
                            }
                            else {
                                int cmp_4;
                                string id_6 = bps;
                                string id_7 = obj2.bps;
                                cmp_4 = global::System.String.CompareOrdinal(id_6, id_7);
                                if (cmp_4 < 0) {
                                    return cmp_4;
                                }
                                else if (cmp_4 > 0) {
                                    return cmp_4;
                                }
                                else {
                                    // The caller's comparer is passed on, so the numeric fields
                                    // follow its rules rather than GenericComparer.
                                    return CompareNumbers(comp, obj2);
                                }
                            }
                        }
                    }
                }
            }
            else {
                return 1;
            }
        }
        else if ((PlantFourBar)obj != null) {
            return -1;
        }
        else {
            return 0;
        }
    }

    /// <summary>
    /// Finishes the ordering after the five leading fields tie. It compares Ground, Crank, Coupler
    /// and Rocker in turn through comp, then Branch with int.CompareTo, which yields -1, 0 or 1.
    /// For example, if two entries differ only in Crank, 2.0 against 3.0, the method returns a
    /// negative value at the Crank step and never reads Coupler, Rocker or Branch.
    /// </summary>
    private int CompareNumbers(global::System.Collections.IComparer comp, PlantFourBar obj)
    {
        int cmp_ = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, bpt, obj.bpt);
        if (cmp_ != 0) {
            return cmp_;
        }
        cmp_ = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, bpu, obj.bpu);
        if (cmp_ != 0) {
            return cmp_;
        }
        cmp_ = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, bpv, obj.bpv);
        if (cmp_ != 0) {
            return cmp_;
        }
        cmp_ = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, bpw, obj.bpw);
        if (cmp_ != 0) {
            return cmp_;
        }
        return bpx.CompareTo(obj.bpx);
    }

    /// <summary>
    /// Folds each field hash into a running total with num = C + (h + (num &lt;&lt; 6) + (num
    /// &gt;&gt; 2)), where C is the fixed constant. The fields go in reverse of the comparison
    /// order, Branch first and Id last. Starting from 0 with Branch 1, the first step gives
    /// -1640531527 + 1 = -1640531526. Strings use their own GetHashCode, which on .NET can differ
    /// between process runs, so these hashes should not be stored.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
        if ((object)this != null) {
            int num = 0;
            {
                num = (-1640531527 + (bpx + ((num << 6) + (num >> 2))));
                // The four doubles are hashed through comp, the same comparer the caller uses for
                // equality, so equal values under that comparer hash alike.
                num = (-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, bpw) + ((num << 6) + (num >> 2))));
                num = (-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, bpv) + ((num << 6) + (num >> 2))));
                num = (-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, bpu) + ((num << 6) + (num >> 2))));
                num = (-1640531527 + (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, bpt) + ((num << 6) + (num >> 2))));
                int num2 = -1640531527;
                object obj = bps;
                int hashCode;
                // A null joint name contributes 0 to the hash instead of throwing, matching the
                // null-tolerant string.Equals in the equality methods.
                if (obj == null) {
                    hashCode = 0;
                }
                else {
                    obj = bps;
                    hashCode = obj.GetHashCode();
                }
                num = (num2 + (hashCode + ((num << 6) + (num >> 2))));
                num2 = -1640531527;
                obj = bpr;
                int hashCode_;
                if (obj == null) {
                    hashCode_ = 0;
                }
                else {
                    obj = bpr;
                    hashCode_ = obj.GetHashCode();
                }
                num = (num2 + (hashCode_ + ((num << 6) + (num >> 2))));
                num2 = -1640531527;
                obj = bpq;
                int hashCode_1;
                if (obj == null) {
                    hashCode_1 = 0;
                }
                else {
                    obj = bpq;
                    hashCode_1 = obj.GetHashCode();
                }
                num = (num2 + (hashCode_1 + ((num << 6) + (num >> 2))));
                // Solver contributes its own comparer-aware hash, computed by PlantSolverRef.
                num = (-1640531527 + (bpp.GetHashCode(comp) + ((num << 6) + (num >> 2))));
                num2 = -1640531527;
                obj = bpo;
                int hashCode_2;
                if (obj == null) {
                    hashCode_2 = 0;
                }
                else {
                    obj = bpo;
                    hashCode_2 = obj.GetHashCode();
                }
                num = (num2 + (hashCode_2 + ((num << 6) + (num >> 2))));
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
        // Passes F# GenericEqualityComparer, so a plain GetHashCode call takes the same path as
        // structural hashing.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Checks fields in order and returns false at the first mismatch. Strings use ordinal
    /// string.Equals, where two nulls are equal. Solver goes through comp, and the doubles use ==.
    /// Under ==, a NaN length is never equal, even to itself, so a value holding NaN is not Equal
    /// to itself through this overload.
    /// </summary>
    public bool Equals(PlantFourBar obj, global::System.Collections.IEqualityComparer comp)
    {
        if ((object)this != null) {
            if ((object)obj != null) {
                if (string.Equals(bpo, obj.bpo)) {
                    PlantSolverRef id_ = bpp;
                    PlantSolverRef id_1 = obj.bpp;
                    if (id_.Equals(id_1, comp)) {
                        if (string.Equals(bpq, obj.bpq)) {
                            if (string.Equals(bpr, obj.bpr)) {
                                if (string.Equals(bps, obj.bps)) {
                                    if (bpt == obj.bpt) {
                                        if (bpu == obj.bpu) {
                                            if (bpv == obj.bpv) {
                                                if (bpw == obj.bpw) {
                                                    // Branch is compared last. Equal lengths with
                                                    // different branch numbers still make the values
                                                    // unequal.
                                                    return bpx == obj.bpx;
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
                return false;
            }
        }
        else {
            return (object)obj == null;
        }
    }

    /// <summary>
    /// Returns false for null or for an object of any other type, without throwing, unlike
    /// CompareTo(object).
    /// </summary>
    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
    {
        PlantFourBar id_ = this;
        PlantFourBar plantFourBar;
        if (((object)(plantFourBar = (obj as PlantFourBar)) != null)) {
            return id_.Equals(plantFourBar, comp);
        }
        return false;
    }

    /// <summary>
    /// Uses the same field chain as the comparer overload, but the doubles go through
    /// GenericEqualityERIntrinsic, under which NaN equals NaN. As a result, x.Equals(x) holds even
    /// when a length is NaN. The value 0.0 still equals -0.0 under both overloads.
    /// </summary>
    public bool Equals(PlantFourBar obj)
    {
        if ((object)this != null) {
            if ((object)obj != null) {
                if (string.Equals(bpo, obj.bpo)) {
                    // Solver equality here uses PlantSolverRef's own Equals without a comparer.
                    if (bpp.Equals(obj.bpp)) {
                        if (string.Equals(bpq, obj.bpq)) {
                            if (string.Equals(bpr, obj.bpr)) {
                                if (string.Equals(bps, obj.bps)) {
                                    {
                                        double id_ = bpt;
                                        double id_1 = obj.bpt;
                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<double>(id_, id_1)) {
                                            double id_2 = bpu;
                                            double id_3 = obj.bpu;
                                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<double>(id_2, id_3)) {
                                                double id_4 = bpv;
                                                double id_5 = obj.bpv;
                                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<double>(id_4, id_5)) {
                                                    double id_6 = bpw;
                                                    double id_7 = obj.bpw;
                                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<double>(id_6, id_7)) {
                                                        int id_8 = bpx;
                                                        int id_9 = obj.bpx;
                                                        return id_8 == id_9;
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
                                            return false;
                                        }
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
    /// The as-cast turns null and foreign types into a plain false, so this never throws.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        PlantFourBar plantFourBar;
        if (((object)(plantFourBar = (obj as PlantFourBar)) != null)) {
            return Equals(plantFourBar);
        }
        return false;
    }
}
