/*
 * Defines the immutable record types for a lowered PLC program: variable specs, rung specs, and
 * the bundle that groups them with an I/O binding plan. It also builds per-work HMI symbol rows
 * from a bundle. Each record copies its constructor arguments into internal fields and exposes
 * them through read-only properties. Equality, hashing and ordering are structural: they either
 * compare fields inline or hand off to TypedPlcIr helpers. TryBuildWorkHmiSymbolRow looks up six
 * role variables for a work through the byOwnerRole map. Only when all six resolve does it call
 * BuildWorkHmiSymbolRow, which adds the optional interlock, while and jog symbols and returns the
 * row.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Codegen;

public static partial class TypedPlcIr
{
    /// <summary>
    /// Describes one PLC variable as nine values fixed at construction: name, data type, initial
    /// value, direction, source name, display label, role, optional address and owning work id. It
    /// is marked as an F# record, so two specs with equal fields are equal and ordering is
    /// structural rather than by reference.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class PlcVarSpec : IEquatable<PlcVarSpec>, IStructuralEquatable, IComparable<PlcVarSpec>, IComparable, IStructuralComparable
    {
            /// <summary>
            /// Backing value for Name. Every field in this type is assigned once in the constructor
            /// and not reassigned anywhere in the type.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string name;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string dataType;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string initial;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string direction;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string sourceName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string displayLabel;

            /// <summary>
            /// Backing field for the Role property; the constructor parameter is named role, so
            /// field, parameter and property names differ.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string role2;

            /// <summary>
            /// F# option for the address: null means None (no address), otherwise Value holds the
            /// address string.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpOption<string> addressOpt;

            /// <summary>
            /// Owning work kept as an id string, unlike PlcRungSpec, which holds the IrWork object
            /// itself in OwnerWorkOpt.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string ownerWorkId;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public string Name
            {
                [DebuggerNonUserCode]
                get
                {
                    return name;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public string DataType
            {
                [DebuggerNonUserCode]
                get
                {
                    return dataType;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public string Initial
            {
                [DebuggerNonUserCode]
                get
                {
                    return initial;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public string Direction
            {
                [DebuggerNonUserCode]
                get
                {
                    return direction;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4)]
            public string SourceName
            {
                [DebuggerNonUserCode]
                get
                {
                    return sourceName;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5)]
            public string DisplayLabel
            {
                [DebuggerNonUserCode]
                get
                {
                    return displayLabel;
                }
            }

            /// <summary>
            /// Exposes role2. Field position 6 in the mapping matches the constructor parameter
            /// order, which F# tooling relies on when reading the record's fields by index.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 6)]
            public string Role
            {
                [DebuggerNonUserCode]
                get
                {
                    return role2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 7)]
            public FSharpOption<string> AddressOpt
            {
                [DebuggerNonUserCode]
                get
                {
                    return addressOpt;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8)]
            public string OwnerWorkId
            {
                [DebuggerNonUserCode]
                get
                {
                    return ownerWorkId;
                }
            }

            /// <summary>
            /// Copies the nine arguments straight into fields without validation, so null strings
            /// or a null addressOpt (None) are stored as given. DynamicDependency keeps all fields
            /// and properties of the type from being removed by trimming.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlcVarSpec))]
            public PlcVarSpec(string name, string dataType, string initial, string direction, string sourceName, string displayLabel, string role, FSharpOption<string> addressOpt, string ownerWorkId)
            {
                this.name = name;
                this.dataType = dataType;
                this.initial = initial;
                this.direction = direction;
                this.sourceName = sourceName;
                this.displayLabel = displayLabel;
                role2 = role;
                this.addressOpt = addressOpt;
                this.ownerWorkId = ownerWorkId;
            }

            /// <summary>
            /// Formats with the F# %+A specifier, which prints the record with field names and
            /// nested option contents; output length grows with every string stored.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlcVarSpec, string>>(new PrintfFormat<FSharpFunc<PlcVarSpec, string>, Unit, string, string, PlcVarSpec>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Ordering is delegated entirely to CompareVarSpecs. A null obj is passed through to
            /// it as is, not handled here.
            /// </summary>
            public int CompareTo(PlcVarSpec obj)
            {
                if (this != null)
                {
                    return CompareVarSpecs(this, obj, null);
                }
                if (obj != null)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// The cast throws InvalidCastException for an object that is not a PlcVarSpec; null
            /// passes through as a null PlcVarSpec.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((PlcVarSpec)obj);
            }

            /// <summary>
            /// Structural comparison: hands the caller's comparer, the raw object and its cast form
            /// to CompareVarSpecBoxed. The cast throws for foreign types before any comparison
            /// starts.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                PlcVarSpec plcVarSpec = (PlcVarSpec)obj;
                if (this != null)
                {
                    return CompareVarSpecBoxed(comp, this, obj, plcVarSpec, null);
                }
                if (plcVarSpec != null)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// Hash under a caller-supplied comparer comes from GetVarSpecHashCode. It has to agree
            /// with Equals for specs to work as keys in F# sets and maps.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    return GetVarSpecHashCode(comp, this, null);
                }
                return 0;
            }

            /// <summary>
            /// Uses F#'s generic equality comparer so the plain hash matches the structural
            /// equality used by Equals.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// A null obj is unequal to this instance; otherwise field comparison is left to
            /// VarSpecEquals with the given comparer.
            /// </summary>
            public bool Equals(PlcVarSpec obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        return VarSpecEquals(this, obj, comp, null);
                    }
                    return false;
                }
                if (obj != null)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Any object that is not a PlcVarSpec, including null, yields false before the
            /// comparer is consulted.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (obj is PlcVarSpec obj2)
                {
                    return Equals(obj2, comp);
                }
                return false;
            }

            /// <summary>
            /// Default equality goes through VarSpecEqualsDefault, which receives obj even when it
            /// is null.
            /// </summary>
            public bool Equals(PlcVarSpec obj)
            {
                if (this != null)
                {
                    return VarSpecEqualsDefault(this, obj, null);
                }
                if (obj != null)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Objects of other types, and null, compare unequal; a PlcVarSpec goes to the typed
            /// overload.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                if (obj is PlcVarSpec obj2)
                {
                    return Equals(obj2);
                }
                return false;
            }
        }

    /// <summary>
    /// Describes one rung: its index, a stage, a target, the scalar expression it computes, an
    /// optional guard expression, a kind string, an optional owning work and a titleKo string.
    /// Sorting puts index first, then stage and target in ordinal order, before the remaining
    /// fields decide ties.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class PlcRungSpec : IEquatable<PlcRungSpec>, IStructuralEquatable, IComparable<PlcRungSpec>, IComparable, IStructuralComparable
    {
            /// <summary>
            /// Primary sort key in both CompareTo overloads; it is compared numerically before any
            /// string field.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int index;

            /// <summary>
            /// Backing field for Stage and the second sort key. It is compared with CompareOrdinal,
            /// so order depends on character codes, not culture.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string stage2;

            /// <summary>
            /// Backing field for Target and the third sort key, also compared ordinally.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string target3;

            /// <summary>
            /// Equals calls expression.Equals directly, so this is expected to be non-null whenever
            /// two rung specs are compared for equality.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal ScalarExpression expression;

            /// <summary>
            /// F# option, where null means no guard. Equals compares it with F# ER equality, so two
            /// None values are equal.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpOption<ScalarExpression> guard;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string kind;

            /// <summary>
            /// Holds the owning IrWork itself, or null for None. Equality on this field therefore
            /// depends on IrWork's own equality.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpOption<IrWork> ownerWorkOpt;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string titleKo;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public int Index
            {
                [DebuggerNonUserCode]
                get
                {
                    return index;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public string Stage
            {
                [DebuggerNonUserCode]
                get
                {
                    return stage2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public string Target
            {
                [DebuggerNonUserCode]
                get
                {
                    return target3;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public ScalarExpression Expression
            {
                [DebuggerNonUserCode]
                get
                {
                    return expression;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4)]
            public FSharpOption<ScalarExpression> Guard
            {
                [DebuggerNonUserCode]
                get
                {
                    return guard;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5)]
            public string Kind
            {
                [DebuggerNonUserCode]
                get
                {
                    return kind;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 6)]
            public FSharpOption<IrWork> OwnerWorkOpt
            {
                [DebuggerNonUserCode]
                get
                {
                    return ownerWorkOpt;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 7)]
            public string TitleKo
            {
                [DebuggerNonUserCode]
                get
                {
                    return titleKo;
                }
            }

            /// <summary>
            /// Stores the eight arguments verbatim; stage and target land in stage2 and target3,
            /// which the properties Stage and Target return.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlcRungSpec))]
            public PlcRungSpec(int index, string stage, string target, ScalarExpression expression, FSharpOption<ScalarExpression> guard, string kind, FSharpOption<IrWork> ownerWorkOpt, string titleKo)
            {
                this.index = index;
                stage2 = stage;
                target3 = target;
                this.expression = expression;
                this.guard = guard;
                this.kind = kind;
                this.ownerWorkOpt = ownerWorkOpt;
                this.titleKo = titleKo;
            }

            /// <summary>
            /// Same %+A record formatting as PlcVarSpec, printing field names and nested
            /// expressions.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PlcRungSpec, string>>(new PrintfFormat<FSharpFunc<PlcRungSpec, string>, Unit, string, string, PlcRungSpec>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Lexicographic comparison. The index difference is reduced to -1, 0 or 1 by
            /// subtracting two boolean tests, which cannot overflow the way index - obj.index
            /// could. For example, index 2 against 5 gives 0 - 1 = -1 and returns at once. Equal
            /// indexes fall through to CompareOrdinal on stage, then target. Only a tie on all
            /// three reaches ComparePlcRungSpecs for the remaining fields. A null obj sorts below
            /// this instance (returns 1).
            /// </summary>
            public int CompareTo(PlcRungSpec obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int num = (index > obj.index ? 1 : 0) - (index < obj.index ? 1 : 0);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        num = string.CompareOrdinal(stage2, obj.stage2);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        num = string.CompareOrdinal(target3, obj.target3);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        return ComparePlcRungSpecs(this, obj, null);
                    }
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
                return CompareTo((PlcRungSpec)obj);
            }

            /// <summary>
            /// Same three-key order as CompareTo(PlcRungSpec), but a tie on index, stage and target
            /// is resolved by ComparePlcRungSpecsWithComparer using the supplied comparer. The cast
            /// throws for objects that are not PlcRungSpec.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                PlcRungSpec plcRungSpec = (PlcRungSpec)obj;
                if (this != null)
                {
                    if (plcRungSpec != null)
                    {
                        int num = (index > plcRungSpec.index ? 1 : 0) - (index < plcRungSpec.index ? 1 : 0);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        num = string.CompareOrdinal(stage2, plcRungSpec.stage2);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        num = string.CompareOrdinal(target3, plcRungSpec.target3);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        return ComparePlcRungSpecsWithComparer(comp, this, plcRungSpec, null);
                    }
                    return 1;
                }
                if (plcRungSpec != null)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// Hash under a structural comparer comes from GetRungSpecHashCode, which must agree
            /// with RungSpecEquals.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    return GetRungSpecHashCode(comp, this, null);
                }
                return 0;
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Null only equals null; two non-null specs are compared field by field by
            /// RungSpecEquals with the given comparer.
            /// </summary>
            public bool Equals(PlcRungSpec obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        return RungSpecEquals(this, obj, comp, null);
                    }
                    return false;
                }
                if (obj != null)
                {
                    return false;
                }
                return true;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (obj is PlcRungSpec obj2)
                {
                    return Equals(obj2, comp);
                }
                return false;
            }

            /// <summary>
            /// Checks all eight fields with short-circuiting. Index and the stage and target
            /// strings go first as cheap tests, then expression via its own Equals, then guard and
            /// ownerWorkOpt via F# ER equality where null (None) equals null. titleKo is checked
            /// last. A mismatch at any step returns false without evaluating the rest.
            /// </summary>
            public bool Equals(PlcRungSpec obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (index == obj.index && string.Equals(stage2, obj.stage2) && string.Equals(target3, obj.target3) && expression.Equals(obj.expression) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<ScalarExpression>>(guard, obj.guard) && string.Equals(kind, obj.kind) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<IrWork>>(ownerWorkOpt, obj.ownerWorkOpt))
                        {
                            return string.Equals(titleKo, obj.titleKo);
                        }
                        return false;
                    }
                    return false;
                }
                if (obj != null)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Non-PlcRungSpec objects, and null, give false; a PlcRungSpec uses the typed
            /// field-by-field comparison.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                if (obj is PlcRungSpec obj2)
                {
                    return Equals(obj2);
                }
                return false;
            }
        }

    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed partial class LoweredPlcBundle : IEquatable<LoweredPlcBundle>, IStructuralEquatable, IComparable<LoweredPlcBundle>, IComparable, IStructuralComparable
    {
            /// <summary>
            /// Program name of the bundle; it is exposed as ProgramName. Together with IoPlan2,
            /// VarSpecs and RungSpecs it forms the four-field LoweredPlcBundle record that callers
            /// pass to BuildWorkHmiSymbolRow.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string BundleName;

            /// <summary>
            /// I/O binding plan; BuildWorkHmiSymbolRow reads HmiPlan.JogBindings from it when no
            /// jog request variable is found by role.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal IoBindingPlanV2 IoPlan2;

            /// <summary>
            /// Immutable F# list of variables, kept in the order given. Lists compare element by
            /// element, so reordering the same specs changes equality and the hash.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<PlcVarSpec> VarSpecs;

            /// <summary>
            /// Immutable F# list of rungs, also order-sensitive for equality and hashing.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpList<PlcRungSpec> RungSpecs;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public string ProgramName
            {
                [DebuggerNonUserCode]
                get
                {
                    return BundleName;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public IoBindingPlanV2 IoPlan
            {
                [DebuggerNonUserCode]
                get
                {
                    return IoPlan2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public FSharpList<PlcVarSpec> Variables
            {
                [DebuggerNonUserCode]
                get
                {
                    return VarSpecs;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            public FSharpList<PlcRungSpec> Rungs
            {
                [DebuggerNonUserCode]
                get
                {
                    return RungSpecs;
                }
            }

            /// <summary>
            /// Stores the four arguments without checks; null lists or a null plan are kept as
            /// given.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(LoweredPlcBundle))]
            public LoweredPlcBundle(string programName, IoBindingPlanV2 ioPlan, FSharpList<PlcVarSpec> variables, FSharpList<PlcRungSpec> rungs)
            {
                BundleName = programName;
                IoPlan2 = ioPlan;
                VarSpecs = variables;
                RungSpecs = rungs;
            }

            /// <summary>
            /// All ordering between bundles is delegated to CompareLoweredBundles.
            /// </summary>
            public int CompareTo(LoweredPlcBundle obj)
            {
                return CompareLoweredBundles(this, obj, null);
            }

            public int CompareTo(object obj)
            {
                return CompareTo((LoweredPlcBundle)obj);
            }

            /// <summary>
            /// The comparer argument is not forwarded: this overload casts and orders exactly like
            /// CompareTo(LoweredPlcBundle).
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                return CompareTo((LoweredPlcBundle)obj);
            }

            /// <summary>
            /// Mixes field hashes in reverse declaration order, Rungs first and ProgramName last.
            /// Each step computes C + (fieldHash + (hash &lt;&lt; 6) + (hash &gt;&gt; 2)), where C
            /// is the constant shown. Starting from 0, the first step is just C + hash(Rungs); each
            /// later step folds the previous value in through the two shifts. A null ProgramName
            /// contributes 0. Additions wrap silently on overflow in C#'s default unchecked
            /// context.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int hash = 0;
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpList<PlcRungSpec>>(comp, RungSpecs) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpList<PlcVarSpec>>(comp, VarSpecs) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<IoBindingPlanV2>(comp, IoPlan2) + ((hash << 6) + (hash >> 2)));
                return -1640531527 + ((BundleName?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
            }

            /// <summary>
            /// Uses F#'s generic equality comparer, matching the comparer that structural equality
            /// uses.
            /// </summary>
            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// True only for another LoweredPlcBundle whose name matches ordinally and whose plan,
            /// variable list and rung list are equal under comp. Checks run in field order and stop
            /// at the first mismatch; null or another type fails the type test.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                return obj is LoweredPlcBundle other
                    && string.Equals(BundleName, other.BundleName)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<IoBindingPlanV2>(comp, IoPlan2, other.IoPlan2)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpList<PlcVarSpec>>(comp, VarSpecs, other.VarSpecs)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpList<PlcRungSpec>>(comp, RungSpecs, other.RungSpecs);
            }

            /// <summary>
            /// Uses F#'s equivalence-relation comparer, under which floating-point NaN values equal
            /// themselves, so a bundle always equals itself.
            /// </summary>
            public bool Equals(LoweredPlcBundle obj)
            {
                return Equals(obj, LanguagePrimitives.GenericEqualityERComparer);
            }

            /// <summary>
            /// The as cast yields null for other types, which then fails the type test in
            /// Equals(object, IEqualityComparer) and returns false.
            /// </summary>
            public override bool Equals(object obj)
            {
                return Equals(obj as LoweredPlcBundle);
            }
        }

    /// <summary>
    /// Completes an HMI symbol row for work pw once the six mandatory names are known. As
    /// TryBuildWorkHmiSymbolRow passes them, t is the token root, p the phase, g going, flt the
    /// fault, f finish and e elapsed. The optional interlock, while and jog symbols are resolved
    /// here, each left None when not found, so the result is always Some.
    /// </summary>
    internal static FSharpOption<CanonicalWorkHmiSymbolRow> BuildWorkHmiSymbolRow(LoweredPlcBundle bundle, FSharpSet<string> declared, FSharpMap<string, FSharpList<PlcVarSpec>> byOwnerRole, IrWork pw, string t, string p, string g, string flt, string f, string e, Unit unitVar)
    {
        // Looks up role INTERLOCK_OK with a _ILK_OK argument. A found name containing _CMD_ILK
        // (ordinal match) is rejected and the slot stays None.
        FSharpOption<string> interlockOk = null;
        FSharpOption<string> interlockLookup = FindRoleVarName(byOwnerRole, pw.Id, "INTERLOCK_OK", FSharpOption<string>.Some("_ILK_OK"));
        if (interlockLookup != null && !interlockLookup.Value.Contains("_CMD_ILK", StringComparison.Ordinal))
        {
            interlockOk = FSharpOption<string>.Some(interlockLookup.Value);
        }

        // Same rule for WHILE_OK: a found name containing _CMD_WHILE_OK is discarded. For example,
        // a name ending in _CMD_WHILE_OK gives None, while one ending in _WHILE_OK is kept.
        FSharpOption<string> whileOk = null;
        FSharpOption<string> whileLookup = FindRoleVarName(byOwnerRole, pw.Id, "WHILE_OK", FSharpOption<string>.Some("_WHILE_OK"));
        if (whileLookup != null && !whileLookup.Value.Contains("_CMD_WHILE_OK", StringComparison.Ordinal))
        {
            whileOk = FSharpOption<string>.Some(whileLookup.Value);
        }

        // The jog request comes from a HMI_JOG_REQ role variable when one exists; only when that
        // lookup fails is the bundle's jog binding list searched.
        FSharpOption<string> jogReq;
        FSharpOption<string> jogLookup = FindRoleVarName(byOwnerRole, pw.Id, "HMI_JOG_REQ", null);
        if (jogLookup != null)
        {
            jogReq = FSharpOption<string>.Some(jogLookup.Value);
        }
        else
        {
            // ListModule.TryFind returns the first binding accepted by a JogBindingMatcher built
            // from declared and pw. It returns None when nothing matches or the list is empty, and
            // then jogReq stays None.
            FSharpOption<HmiJogTagBinding> binding = ListModule.TryFind<HmiJogTagBinding>(new JogBindingMatcher(declared, pw), bundle.IoPlan2.HmiPlan.JogBindings);
            if (binding != null)
            {
                jogReq = FSharpOption<string>.Some(binding.Value.JogReqSymbol);
            }
            else
            {
                jogReq = null;
            }
        }
        // Constructor argument order differs from the parameter order: going, finish, elapsed,
        // phase, token root and fault come first, then while, interlock and jog.
        return FSharpOption<CanonicalWorkHmiSymbolRow>.Some(new CanonicalWorkHmiSymbolRow(g, f, e, p, t, flt, whileOk, interlockOk, jogReq));
    }

    /// <summary>
    /// Looks up six role variables for pw.Id: GOING, FINISH, ELAPSED_MS, PHASE, TOKEN_ROOT and
    /// FAULT_HS03. All six lookups run before any result is checked, and none is given a fallback
    /// argument.
    /// </summary>
    internal static FSharpOption<CanonicalWorkHmiSymbolRow> TryBuildWorkHmiSymbolRow(LoweredPlcBundle bundle, FSharpSet<string> declared, FSharpMap<string, FSharpList<PlcVarSpec>> byOwnerRole, IrWork pw)
    {
        FSharpOption<string> fSharpOption = FindRoleVarName(byOwnerRole, pw.Id, "GOING", null);
        FSharpOption<string> fSharpOption2 = FindRoleVarName(byOwnerRole, pw.Id, "FINISH", null);
        FSharpOption<string> fSharpOption3 = FindRoleVarName(byOwnerRole, pw.Id, "ELAPSED_MS", null);
        FSharpOption<string> dataTypeOpt = FindRoleVarName(byOwnerRole, pw.Id, "PHASE", null);
        FSharpOption<string> fSharpOption4 = FindRoleVarName(byOwnerRole, pw.Id, "TOKEN_ROOT", null);
        FSharpOption<string> dataTypeOpt2 = FindRoleVarName(byOwnerRole, pw.Id, "FAULT_HS03", null);
        // Nested checks: any missing role returns None. A work lacking FAULT_HS03, for instance,
        // gets no row even when the other five roles exist.
        if (fSharpOption != null)
        {
            FSharpOption<string> fSharpOption5 = fSharpOption;
            if (fSharpOption2 != null)
            {
                FSharpOption<string> fSharpOption6 = fSharpOption2;
                if (fSharpOption3 != null)
                {
                    FSharpOption<string> fSharpOption7 = fSharpOption3;
                    if (dataTypeOpt != null)
                    {
                        FSharpOption<string> fSharpOption8 = dataTypeOpt;
                        if (fSharpOption4 != null)
                        {
                            FSharpOption<string> fSharpOption9 = fSharpOption4;
                            if (dataTypeOpt2 != null)
                            {
                                FSharpOption<string> fSharpOption10 = dataTypeOpt2;
                                // Values are unwrapped and passed positionally as
                                // BuildWorkHmiSymbolRow's t, p, g, flt, f and e. TOKEN_ROOT
                                // becomes t, PHASE p, GOING g, FAULT_HS03 flt, FINISH f and
                                // ELAPSED_MS e.
                                string value = fSharpOption9.Value;
                                string value2 = fSharpOption8.Value;
                                string value3 = fSharpOption5.Value;
                                string value4 = fSharpOption10.Value;
                                string value5 = fSharpOption6.Value;
                                string value6 = fSharpOption7.Value;
                                return BuildWorkHmiSymbolRow(bundle, declared, byOwnerRole, pw, value, value2, value3, value4, value5, value6, null);
                            }
                        }
                    }
                }
            }
        }
        // Reached when at least one of the six role lookups came back None.
        return null;
    }
}
