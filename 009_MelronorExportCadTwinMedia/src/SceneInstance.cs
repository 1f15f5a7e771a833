/*
 * Holds one placed scene item as an F# record of seventeen values, which the constructor sets and
 * get-only properties read back. Equality checks all seventeen values in declaration order and
 * stops at the first mismatch. Hashing folds the same values in reverse order into one integer.
 * Ordering compares the first twelve values in declaration order and passes any remaining tie to
 * SceneOrdering in App.Lookup. The overloads that take a comparer pass it down to the option and
 * nested scene values, while the plain overloads use F#'s default generic comparer or
 * equivalence-relation equality.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace Melronor.Export.CadTwinMedia {

/// <summary>
/// Serializable lets formatters that work on fields persist the seventeen backing fields directly.
/// CompilationMapping with RecordType marks the class as an F# record, so F# reflection and the %A
/// printer used by ToString treat it as a record.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class SceneInstance : IEquatable<SceneInstance>, IStructuralEquatable, IComparable<SceneInstance>, IComparable, IStructuralComparable
{
    /// <summary>
    /// The backing fields are internal, and only the constructor assigns them in the code shown
    /// here. DebuggerBrowsable Never hides them in the debugger, so each value appears once,
    /// through its property.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string instanceIdValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string unitIdValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string workIdValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string workQualifiedIdValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string systemNameValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string flowNameValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string assetTypeIdValue;
    /// <summary>
    /// An F# option, where None is represented by null and Some wraps a string. Equality, hashing
    /// and comparison therefore go through F# generic helpers rather than string methods, so a None
    /// value is handled without a null dereference.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> assetIdOptValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal SceneAssetGrade gradeValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal SceneVector3 positionValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal SceneQuaternion orientationValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal SceneVector3 scaleValue;
    /// <summary>
    /// Optional extents. Like every option field, None is null here, so readers must test for None
    /// before reading Value. The comparison chain in this class never reaches this field directly;
    /// any ordering by it depends on SceneOrdering.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<SceneVector3> halfExtentsOptValue;
    /// <summary>
    /// Optional double. In Equals(SceneInstance) it goes through equivalence-relation equality, so
    /// two Some NaN values count as equal there. The comparer-taking Equals leaves that decision to
    /// the comparer passed in.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<double> massKgOptValue;
    /// <summary>
    /// Optional integer. None is null, which GenericHashWithComparerIntrinsic hashes without
    /// throwing.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<int> anchorBoltsOptValue;
    /// <summary>
    /// A plain bool. In the hash it contributes 1 when true and 0 when false before mixing.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool sourceBindingVerifiedValue;
    /// <summary>
    /// The last record field. Equality tests it last, and hashing mixes it in first, because the
    /// hash folds the fields in reverse order.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string placementBasisValue;
    /// <summary>
    /// The index argument of CompilationMapping gives each property's position in the record, from
    /// 0 to 16. F# reflection and structured printing list the fields in that order, so changing an
    /// index reorders printed output and reflected field lists.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string InstanceId
    {
        [DebuggerNonUserCode]
        get
        {
            return instanceIdValue;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string UnitId
    {
        [DebuggerNonUserCode]
        get
        {
            return unitIdValue;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string WorkId
    {
        [DebuggerNonUserCode]
        get
        {
            return workIdValue;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string WorkQualifiedId
    {
        [DebuggerNonUserCode]
        get
        {
            return workQualifiedIdValue;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string SystemName
    {
        [DebuggerNonUserCode]
        get
        {
            return systemNameValue;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public string FlowName
    {
        [DebuggerNonUserCode]
        get
        {
            return flowNameValue;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public string AssetTypeId
    {
        [DebuggerNonUserCode]
        get
        {
            return assetTypeIdValue;
        }
    }
    /// <summary>
    /// Returns the stored option as it is, so a None value arrives as null. Callers working from C#
    /// should use FSharpOption.get_IsSome or an explicit null check instead of reading Value.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public FSharpOption<string> AssetIdOpt
    {
        [DebuggerNonUserCode]
        get
        {
            return assetIdOptValue;
        }
    }
    /// <summary>
    /// Returns the stored grade value. Its own CompareTo and Equals decide how it ranks and matches
    /// inside this record's comparison and equality.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public SceneAssetGrade Grade
    {
        [DebuggerNonUserCode]
        get
        {
            return gradeValue;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public SceneVector3 Position
    {
        [DebuggerNonUserCode]
        get
        {
            return positionValue;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public SceneQuaternion Orientation
    {
        [DebuggerNonUserCode]
        get
        {
            return orientationValue;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 11)]
    public SceneVector3 Scale
    {
        [DebuggerNonUserCode]
        get
        {
            return scaleValue;
        }
    }
    /// <summary>
    /// Returns the optional extents. Callers must handle null for None before reading Value.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 12)]
    public FSharpOption<SceneVector3> HalfExtentsOpt
    {
        [DebuggerNonUserCode]
        get
        {
            return halfExtentsOptValue;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 13)]
    public FSharpOption<double> MassKgOpt
    {
        [DebuggerNonUserCode]
        get
        {
            return massKgOptValue;
        }
    }
    [CompilationMapping(SourceConstructFlags.Field, 14)]
    public FSharpOption<int> AnchorBoltsOpt
    {
        [DebuggerNonUserCode]
        get
        {
            return anchorBoltsOptValue;
        }
    }
    /// <summary>
    /// Returns the bool as stored. No step in the shown code derives or checks it; the
    /// constructor's argument is the only source.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 15)]
    public bool SourceBindingVerified
    {
        [DebuggerNonUserCode]
        get
        {
            return sourceBindingVerifiedValue;
        }
    }
    /// <summary>
    /// Returns the stored string unchanged, which may be null if the constructor was given null.
    /// Equality treats two null values as equal, and hashing maps null to 0.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 16)]
    public string PlacementBasis
    {
        [DebuggerNonUserCode]
        get
        {
            return placementBasisValue;
        }
    }
    /// <summary>
    /// DynamicDependency keeps this type's public and non-public fields and properties whenever the
    /// constructor survives trimming. Reflection-based readers, such as F# record reflection and
    /// the %A printer, still find them in trimmed builds.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.NonPublicFields|DynamicallyAccessedMemberTypes.NonPublicProperties|DynamicallyAccessedMemberTypes.PublicFields|DynamicallyAccessedMemberTypes.PublicProperties, typeof(SceneInstance))]
    public SceneInstance(string instanceId, string unitId, string workId, string workQualifiedId, string systemName, string flowName, string assetTypeId, FSharpOption<string> assetIdOpt, SceneAssetGrade grade, SceneVector3 position, SceneQuaternion orientation, SceneVector3 scale, FSharpOption<SceneVector3> halfExtentsOpt, FSharpOption<double> massKgOpt, FSharpOption<int> anchorBoltsOpt, bool sourceBindingVerified, string placementBasis)
    {
        instanceIdValue = instanceId;
        unitIdValue = unitId;
        workIdValue = workId;
        workQualifiedIdValue = workQualifiedId;
        systemNameValue = systemName;
        flowNameValue = flowName;
        assetTypeIdValue = assetTypeId;
        // A None argument arrives here as null and is kept as null. Every later use goes through
        // F# generic helpers that accept null.
        assetIdOptValue = assetIdOpt;
        gradeValue = grade;
        positionValue = position;
        orientationValue = orientation;
        scaleValue = scale;
        // The mass option is stored unchanged, so a Some NaN is kept. Whether two such records are
        // equal then depends on which Equals overload is used.
        halfExtentsOptValue = halfExtentsOpt;
        massKgOptValue = massKgOpt;
        anchorBoltsOptValue = anchorBoltsOpt;
        // Stored unchanged, like every field. The record offers no copy-and-update method in this
        // file, so any other value needs a new SceneInstance.
        sourceBindingVerifiedValue = sourceBindingVerified;
        placementBasisValue = placementBasis;
    }
    /// <summary>
    /// Produces a readable dump of the record for logs and debugging.
    /// </summary>
    public override string ToString()
    {
        // Formats this instance with F#'s structured %+A printer, which lists the record's fields
        // by name in the order given by their CompilationMapping indexes. The format object is
        // built on each call, so this is not meant for hot paths.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SceneInstance, string>>(new PrintfFormat<FSharpFunc<SceneInstance, string>, Unit, string, string, SceneInstance>("%+A")).Invoke(this);
    }
    /// <summary>
    /// Orders two instances by instanceId, unitId, workId, workQualifiedId, systemName, flowName
    /// and assetTypeId, then assetIdOpt, grade, position, orientation and scale. The first non-zero
    /// result is returned as it is, so callers should rely only on its sign. A null instance sorts
    /// before any non-null one, and two nulls tie. If all twelve values tie,
    /// SceneOrdering.CompareInstance decides.
    /// </summary>
    public int CompareTo(SceneInstance obj)
    {
        // When the receiver is null, the outer else branch ranks it below a non-null argument (-1)
        // or equal to a null argument (0).
        if (this is not null)
        {
            // A null argument against a non-null receiver falls through to the else branch and
            // returns 1, so nulls come first in an ascending sort.
            if (obj is not null)
            {
                // Holds the first field's result. Each later field gets its own local and is
                // reached only when every earlier field returned 0.
                var a = default(int);
                // b holds the comparer handed to the nested scene values from the grade step on.
                // The string steps compare ordinally and never consult it.
                var b = LanguagePrimitives.GenericComparer;
                // Ordinal comparison orders by UTF-16 code units, not by culture. For example,
                // "Zeta" sorts before "alpha" because 'Z' (0x5A) is below 'a' (0x61). Null sorts
                // before any non-null string, and the result can be any negative or positive
                // integer rather than -1 or 1.
                a = string.CompareOrdinal(instanceIdValue, obj.instanceIdValue);
                if (a < 0)
                {
                    // An early return on the first differing field makes the later fields
                    // irrelevant. Two instances with instanceId "A1" and "A2" are ordered by that
                    // field alone, whatever their positions or grades.
                    return a;
                }
                else
                {
                    if (a > 0)
                    {
                        return a;
                    }
                    else
                    {
                        b = LanguagePrimitives.GenericComparer;
                        // unitId matters only when instanceIds are ordinally identical. The same
                        // ordinal rule applies, so "U1" sorts before "u1".
                        var c = string.CompareOrdinal(unitIdValue, obj.unitIdValue);
                        if (c < 0)
                        {
                            return c;
                        }
                        else
                        {
                            if (c > 0)
                            {
                                return c;
                            }
                            else
                            {
                                b = LanguagePrimitives.GenericComparer;
                                var d = string.CompareOrdinal(workIdValue, obj.workIdValue);
                                if (d < 0)
                                {
                                    return d;
                                }
                                else
                                {
                                    if (d > 0)
                                    {
                                        return d;
                                    }
                                    else
                                    {
                                        b = LanguagePrimitives.GenericComparer;
                                        // workQualifiedId is compared after workId. Two records
                                        // with equal workIds but different qualified ids are still
                                        // separated at this step.
                                        var e = string.CompareOrdinal(workQualifiedIdValue, obj.workQualifiedIdValue);
                                        if (e < 0)
                                        {
                                            return e;
                                        }
                                        else
                                        {
                                            if (e > 0)
                                            {
                                                return e;
                                            }
                                            else
                                            {
                                                b = LanguagePrimitives.GenericComparer;
                                                var f = string.CompareOrdinal(systemNameValue, obj.systemNameValue);
                                                if (f < 0)
                                                {
                                                    return f;
                                                }
                                                else
                                                {
                                                    if (f > 0)
                                                    {
                                                        return f;
                                                    }
                                                    else
                                                    {
                                                        b = LanguagePrimitives.GenericComparer;
                                                        var h = string.CompareOrdinal(flowNameValue, obj.flowNameValue);
                                                        if (h < 0)
                                                        {
                                                            return h;
                                                        }
                                                        else
                                                        {
                                                            if (h > 0)
                                                            {
                                                                return h;
                                                            }
                                                            else
                                                            {
                                                                b = LanguagePrimitives.GenericComparer;
                                                                // assetTypeId is the last plain string in the chain.
                                                                // After it, comparisons go through F# generic or
                                                                // component comparers rather than CompareOrdinal.
                                                                var i = string.CompareOrdinal(assetTypeIdValue, obj.assetTypeIdValue);
                                                                if (i < 0)
                                                                {
                                                                    return i;
                                                                }
                                                                else
                                                                {
                                                                    if (i > 0)
                                                                    {
                                                                        return i;
                                                                    }
                                                                    else
                                                                    {
                                                                        // Compares the optional asset id with F#'s default
                                                                        // generic comparer. None (null) sorts before any
                                                                        // Some, and two Some values are ordered by their
                                                                        // strings, which F# generic comparison orders
                                                                        // ordinally.
                                                                        var k = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, assetIdOptValue, obj.assetIdOptValue);
                                                                        if (k < 0)
                                                                        {
                                                                            return k;
                                                                        }
                                                                        else
                                                                        {
                                                                            if (k > 0)
                                                                            {
                                                                                return k;
                                                                            }
                                                                            else
                                                                            {
                                                                                b = LanguagePrimitives.GenericComparer;
                                                                                // The grade ranks itself through its comparer-aware
                                                                                // CompareTo, with b as the comparer, so its nested
                                                                                // values follow F# generic rules. The argument is
                                                                                // boxed because that overload takes an object.
                                                                                var m = gradeValue.CompareTo((object)obj.gradeValue, b);
                                                                                if (m < 0)
                                                                                {
                                                                                    return m;
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (m > 0)
                                                                                    {
                                                                                        return m;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        b = LanguagePrimitives.GenericComparer;
                                                                                        // Position is compared through its own
                                                                                        // comparer-aware CompareTo. How its components rank
                                                                                        // is decided inside SceneVector3, not here.
                                                                                        var o = positionValue.CompareTo((object)obj.positionValue, b);
                                                                                        if (o < 0)
                                                                                        {
                                                                                            return o;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            if (o > 0)
                                                                                            {
                                                                                                return o;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                b = LanguagePrimitives.GenericComparer;
                                                                                                var q = orientationValue.CompareTo((object)obj.orientationValue, b);
                                                                                                if (q < 0)
                                                                                                {
                                                                                                    return q;
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    if (q > 0)
                                                                                                    {
                                                                                                        return q;
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        b = LanguagePrimitives.GenericComparer;
                                                                                                        // Scale is the last value this class compares by
                                                                                                        // itself. A tie here means the first twelve values
                                                                                                        // all matched.
                                                                                                        var s = scaleValue.CompareTo((object)obj.scaleValue, b);
                                                                                                        if (s < 0)
                                                                                                        {
                                                                                                            return s;
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            if (s > 0)
                                                                                                            {
                                                                                                                return s;
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                // Passes the full tie to
                                                                                                                // SceneOrdering.CompareInstance with this, obj and
                                                                                                                // null. Its result is returned unchanged, so the
                                                                                                                // order among instances that match in the first
                                                                                                                // twelve values is whatever that method gives.
                                                                                                                return App.Lookup.SceneOrdering.CompareInstance(this, obj, null);
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // A non-null receiver against a null argument ranks higher. This matches the F#
                // rule that null sorts before any value.
                return 1;
            }
        }
        else
        {
            // Reached only when the receiver is null. It mirrors the non-null branch, so ordering
            // stays antisymmetric for nulls.
            if (obj is not null)
            {
                return -1;
            }
            else
            {
                // Two nulls tie, so sorting a list that contains several nulls keeps them together
                // at the front.
                return 0;
            }
        }
    }
    /// <summary>
    /// Non-generic IComparable entry point.
    /// </summary>
    public int CompareTo(object obj)
    {
        // The cast throws InvalidCastException when obj is not a SceneInstance. A null obj casts
        // to null and returns 1 through the typed overload.
        return CompareTo((SceneInstance)obj);
    }
    /// <summary>
    /// Structural comparison used when this record sits inside another F# structure. It follows the
    /// same field order as CompareTo(SceneInstance) but passes comp down to the option and nested
    /// values, so an outer comparer's rules reach them.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        // The cast runs before any null test, so an argument of another type throws
        // InvalidCastException here, while null passes and is handled by the null branches below.
        var obj_ = (SceneInstance)obj;
        if (this is not null)
        {
            // Tests the cast argument for null. When it is null against a non-null receiver, the
            // else branch returns 1, the same as in the typed overload.
            if ((SceneInstance)obj is not null)
            {
                var a = default(int);
                // String fields are still compared ordinally and ignore comp. For example,
                // comparing "Pump" with "pump" returns a negative value whatever comparer the
                // caller passed.
                a = string.CompareOrdinal(instanceIdValue, obj_.instanceIdValue);
                if (a < 0)
                {
                    return a;
                }
                else
                {
                    if (a > 0)
                    {
                        return a;
                    }
                    else
                    {
                        var b = default(int);
                        b = string.CompareOrdinal(unitIdValue, obj_.unitIdValue);
                        if (b < 0)
                        {
                            return b;
                        }
                        else
                        {
                            if (b > 0)
                            {
                                return b;
                            }
                            else
                            {
                                var c = default(int);
                                c = string.CompareOrdinal(workIdValue, obj_.workIdValue);
                                if (c < 0)
                                {
                                    return c;
                                }
                                else
                                {
                                    if (c > 0)
                                    {
                                        return c;
                                    }
                                    else
                                    {
                                        var d = default(int);
                                        d = string.CompareOrdinal(workQualifiedIdValue, obj_.workQualifiedIdValue);
                                        if (d < 0)
                                        {
                                            return d;
                                        }
                                        else
                                        {
                                            if (d > 0)
                                            {
                                                return d;
                                            }
                                            else
                                            {
                                                var e = default(int);
                                                e = string.CompareOrdinal(systemNameValue, obj_.systemNameValue);
                                                if (e < 0)
                                                {
                                                    return e;
                                                }
                                                else
                                                {
                                                    if (e > 0)
                                                    {
                                                        return e;
                                                    }
                                                    else
                                                    {
                                                        var f = default(int);
                                                        f = string.CompareOrdinal(flowNameValue, obj_.flowNameValue);
                                                        if (f < 0)
                                                        {
                                                            return f;
                                                        }
                                                        else
                                                        {
                                                            if (f > 0)
                                                            {
                                                                return f;
                                                            }
                                                            else
                                                            {
                                                                var h = default(int);
                                                                h = string.CompareOrdinal(assetTypeIdValue, obj_.assetTypeIdValue);
                                                                if (h < 0)
                                                                {
                                                                    return h;
                                                                }
                                                                else
                                                                {
                                                                    if (h > 0)
                                                                    {
                                                                        return h;
                                                                    }
                                                                    else
                                                                    {
                                                                        // Unlike the typed overload, this step uses the
                                                                        // caller's comp for the optional asset id, so a
                                                                        // custom comparer can change how two Some values
                                                                        // rank.
                                                                        var j = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, assetIdOptValue, obj_.assetIdOptValue);
                                                                        if (j < 0)
                                                                        {
                                                                            return j;
                                                                        }
                                                                        else
                                                                        {
                                                                            if (j > 0)
                                                                            {
                                                                                return j;
                                                                            }
                                                                            else
                                                                            {
                                                                                // Passes comp straight to the grade's comparer-aware
                                                                                // CompareTo, so nested values follow the caller's
                                                                                // comparison rules.
                                                                                var l = gradeValue.CompareTo((object)obj_.gradeValue, comp);
                                                                                if (l < 0)
                                                                                {
                                                                                    return l;
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (l > 0)
                                                                                    {
                                                                                        return l;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        var n = positionValue.CompareTo((object)obj_.positionValue, comp);
                                                                                        if (n < 0)
                                                                                        {
                                                                                            return n;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            if (n > 0)
                                                                                            {
                                                                                                return n;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                var p = orientationValue.CompareTo((object)obj_.orientationValue, comp);
                                                                                                if (p < 0)
                                                                                                {
                                                                                                    return p;
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    if (p > 0)
                                                                                                    {
                                                                                                        return p;
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        var r = scaleValue.CompareTo((object)obj_.scaleValue, comp);
                                                                                                        if (r < 0)
                                                                                                        {
                                                                                                            return r;
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            if (r > 0)
                                                                                                            {
                                                                                                                return r;
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                // Remaining ties go to
                                                                                                                // SceneOrdering.CompareInstanceWith along with the
                                                                                                                // caller's comparer, and its result is returned
                                                                                                                // unchanged.
                                                                                                                return App.Lookup.SceneOrdering.CompareInstanceWith(comp, this, obj_, null);
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // A null argument ranks below a non-null receiver, the same as in
                // CompareTo(SceneInstance).
                return 1;
            }
        }
        else
        {
            // Receiver-is-null branch. It gives -1 against a non-null argument and 0 against null.
            if ((SceneInstance)obj is not null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }
    /// <summary>
    /// Builds a hash from all seventeen fields, starting at 0 and folding from placementBasis back
    /// to instanceId. Each step computes num = -1640531527 + (fieldHash + (num &lt;&lt; 6) + (num
    /// &gt;&gt; 2)), so every earlier value spreads into the bits of later steps and field order
    /// affects the result. Strings use their own GetHashCode, which is randomized per process on
    /// .NET, so these hashes should not be persisted.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        // A null receiver hashes to 0. The non-null path can also produce 0, so 0 alone does not
        // show that the receiver was null.
        if (this is not null)
        {
            // num is the running hash. Starting it at 0 means the first step adds nothing from the
            // shifts.
            var num = 0;
            // The constant is added after every field. In this first step it is read from num2,
            // and in later steps it is written inline.
            var num2 = -1640531527;
            var str = placementBasisValue;
            // With num = 0 and a null placementBasis, the string hash is 0 and both shifts are 0,
            // so num becomes -1640531527. A non-null string adds its own hash on top. Later steps
            // overflow the int range and wrap.
            num = num2 + ((((object)str is null) ? 0 : ((object)str).GetHashCode()) + (((num << 6) + (num >> 2))));
            // The bool contributes 1 for true and 0 for false. The shifts then spread the
            // placementBasis result before the constant is added.
            num = -1640531527 + (((sourceBindingVerifiedValue ? 1 : 0) + (((num << 6) + (num >> 2)))));
            // Optional values are hashed with the caller's comp. None (null) is accepted by
            // GenericHashWithComparerIntrinsic, so missing values still give a defined hash.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, anchorBoltsOptValue) + (((num << 6) + (num >> 2))));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, massKgOptValue) + (((num << 6) + (num >> 2))));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<SceneVector3>>(comp, halfExtentsOptValue) + (((num << 6) + (num >> 2))));
            // The nested scene values hash through their comparer-aware GetHashCode, so the
            // caller's comp also reaches their components.
            num = -1640531527 + (scaleValue.GetHashCode(comp) + (((num << 6) + (num >> 2))));
            num = -1640531527 + (orientationValue.GetHashCode(comp) + (((num << 6) + (num >> 2))));
            num = -1640531527 + (positionValue.GetHashCode(comp) + (((num << 6) + (num >> 2))));
            num = -1640531527 + (gradeValue.GetHashCode(comp) + (((num << 6) + (num >> 2))));
            // The asset id option is hashed with comp. Its plain-string neighbours below use
            // string.GetHashCode directly and ignore comp.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, assetIdOptValue) + (((num << 6) + (num >> 2))));
            var str2 = assetTypeIdValue;
            // A null string maps to 0 instead of throwing. This matches string.Equals, which
            // treats two nulls as equal.
            num = -1640531527 + ((((object)str2 is null) ? 0 : ((object)str2).GetHashCode()) + (((num << 6) + (num >> 2))));
            var str3 = flowNameValue;
            num = -1640531527 + ((((object)str3 is null) ? 0 : ((object)str3).GetHashCode()) + (((num << 6) + (num >> 2))));
            var str4 = systemNameValue;
            num = -1640531527 + ((((object)str4 is null) ? 0 : ((object)str4).GetHashCode()) + (((num << 6) + (num >> 2))));
            var str5 = workQualifiedIdValue;
            num = -1640531527 + ((((object)str5 is null) ? 0 : ((object)str5).GetHashCode()) + (((num << 6) + (num >> 2))));
            var str6 = workIdValue;
            num = -1640531527 + ((((object)str6 is null) ? 0 : ((object)str6).GetHashCode()) + (((num << 6) + (num >> 2))));
            var str7 = unitIdValue;
            num = -1640531527 + ((((object)str7 is null) ? 0 : ((object)str7).GetHashCode()) + (((num << 6) + (num >> 2))));
            var str8 = instanceIdValue;
            // instanceId is folded in last, so it passes through the fewest shift-and-add rounds
            // of any field.
            num = -1640531527 + ((((object)str8 is null) ? 0 : ((object)str8).GetHashCode()) + (((num << 6) + (num >> 2))));
            // The result is used as it is, with no final mixing step. It may be any int, including
            // a negative one.
            return num;
        }
        else
        {
            // Returned only when the receiver is null.
            return 0;
        }
    }
    /// <summary>
    /// Sealed, so subclasses cannot change hashing away from the structural rules above.
    /// </summary>
    public sealed override int GetHashCode()
    {
        // Uses F#'s GenericEqualityComparer as comp, so the nested and option values hash by
        // value. A dictionary keyed by SceneInstance therefore finds a separately built instance
        // with the same content.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// Structural equality that checks fields in declaration order and returns false at the first
    /// mismatch. The cheap string checks run before the nested vectors and options. Two null
    /// references count as equal, and a null against non-null does not.
    /// </summary>
    public bool Equals(SceneInstance obj, IEqualityComparer comp)
    {
        // A null receiver equals only a null argument, as the final else branch shows.
        if (this is not null)
        {
            if (obj is not null)
            {
                // string.Equals is ordinal and case-sensitive, and it treats two nulls as equal.
                // So "A1" and "a1" differ, while two null ids match.
                if (string.Equals(instanceIdValue, obj.instanceIdValue))
                {
                    if (string.Equals(unitIdValue, obj.unitIdValue))
                    {
                        if (string.Equals(workIdValue, obj.workIdValue))
                        {
                            if (string.Equals(workQualifiedIdValue, obj.workQualifiedIdValue))
                            {
                                if (string.Equals(systemNameValue, obj.systemNameValue))
                                {
                                    if (string.Equals(flowNameValue, obj.flowNameValue))
                                    {
                                        if (string.Equals(assetTypeIdValue, obj.assetTypeIdValue))
                                        {
                                            // Option values are compared with the caller's comp,
                                            // so whether Some values match follows that comparer's
                                            // rules. Two Nones (both null) are equal.
                                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, assetIdOptValue, obj.assetIdOptValue))
                                            {
                                                // The grade tests equality with comp through its own
                                                // comparer-aware Equals.
                                                if (gradeValue.Equals(obj.gradeValue, comp))
                                                {
                                                    if (positionValue.Equals(obj.positionValue, comp))
                                                    {
                                                        if (orientationValue.Equals(obj.orientationValue, comp))
                                                        {
                                                            if (scaleValue.Equals(obj.scaleValue, comp))
                                                            {
                                                                // Optional extents: None matches only None, and two
                                                                // Some values are compared through comp down to
                                                                // their components.
                                                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<SceneVector3>>(comp, halfExtentsOptValue, obj.halfExtentsOptValue))
                                                                {
                                                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<double>>(comp, massKgOptValue, obj.massKgOptValue))
                                                                    {
                                                                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, anchorBoltsOptValue, obj.anchorBoltsOptValue))
                                                                        {
                                                                            // Booleans are compared directly. A record with true
                                                                            // here never equals one with false, even when every
                                                                            // other value matches.
                                                                            if (sourceBindingVerifiedValue == obj.sourceBindingVerifiedValue)
                                                                            {
                                                                                // placementBasis is the last field checked. When
                                                                                // every earlier field matched, this ordinal string
                                                                                // comparison decides the result.
                                                                                return string.Equals(placementBasisValue, obj.placementBasisValue);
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
                return false;
            }
        }
        else
        {
            // A null receiver equals only a null argument. Two nulls therefore match, which keeps
            // equality symmetric for nulls.
            return obj is null;
        }
    }
    /// <summary>
    /// Non-generic structural equality. An argument of any other type gives false instead of
    /// throwing.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
        var a = this;
        // The as-cast turns both null and a foreign type into null, and the null arm returns false
        // for both. A null argument never matches here.
        return (obj as SceneInstance) switch
        {
            null => false,
            var obj_ => a.Equals(obj_, comp)
        };
    }
    /// <summary>
    /// IEquatable equality. It checks the same fields in the same order as the comparer overload,
    /// but uses F#'s equivalence-relation equality for options and the nested values' plain Equals
    /// instead of a supplied comparer.
    /// </summary>
    public bool Equals(SceneInstance obj)
    {
        if (this is not null)
        {
            if (obj is not null)
            {
                if (string.Equals(instanceIdValue, obj.instanceIdValue))
                {
                    if (string.Equals(unitIdValue, obj.unitIdValue))
                    {
                        if (string.Equals(workIdValue, obj.workIdValue))
                        {
                            if (string.Equals(workQualifiedIdValue, obj.workQualifiedIdValue))
                            {
                                if (string.Equals(systemNameValue, obj.systemNameValue))
                                {
                                    if (string.Equals(flowNameValue, obj.flowNameValue))
                                    {
                                        if (string.Equals(assetTypeIdValue, obj.assetTypeIdValue))
                                        {
                                            // Equivalence-relation equality treats None as equal
                                            // to None and compares Some values by content.
                                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(assetIdOptValue, obj.assetIdOptValue))
                                            {
                                                if (gradeValue.Equals(obj.gradeValue))
                                                {
                                                    if (positionValue.Equals(obj.positionValue))
                                                    {
                                                        if (orientationValue.Equals(obj.orientationValue))
                                                        {
                                                            if (scaleValue.Equals(obj.scaleValue))
                                                            {
                                                                // The extents option also uses equivalence-relation
                                                                // equality, so Some values match when their vectors
                                                                // are equal by value.
                                                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<SceneVector3>>(halfExtentsOptValue, obj.halfExtentsOptValue))
                                                                {
                                                                    // Under equivalence-relation equality, Some NaN
                                                                    // equals Some NaN, so a record holding a NaN mass
                                                                    // still equals itself. This keeps the record usable
                                                                    // as a dictionary key.
                                                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<double>>(massKgOptValue, obj.massKgOptValue))
                                                                    {
                                                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(anchorBoltsOptValue, obj.anchorBoltsOptValue))
                                                                        {
                                                                            if (sourceBindingVerifiedValue == obj.sourceBindingVerifiedValue)
                                                                            {
                                                                                // With all earlier checks passed, the result depends
                                                                                // only on an ordinal match of placementBasis.
                                                                                return string.Equals(placementBasisValue, obj.placementBasisValue);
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
                return false;
            }
        }
        else
        {
            // Null-receiver branch: true only when the argument is also null.
            return obj is null;
        }
    }
    /// <summary>
    /// Sealed, so subclasses keep the structural rules that GetHashCode relies on.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
        // Casts with as. A null or a non-SceneInstance argument returns false, and any other
        // argument goes to the typed Equals.
        return (obj as SceneInstance) switch
        {
            null => false,
            var obj_ => Equals(obj_)
        };
    }
}

}
