/*
 * Defines three record types, AuthoringFlow, AuthoringSystem and AuthoringEdge, that hold
 * authoring data and give it value semantics for equality, ordering, hashing and printing. An
 * AuthoringSystem holds an array of AuthoringFlow records and an integer dimensions array. An
 * AuthoringEdge links a source id to a target id. Each type has a plain and a comparer-taking form
 * of Equals, CompareTo and GetHashCode; the plain forms pass F# default comparers, and fields are
 * checked in declaration order so that the first difference decides. Several AuthoringSystem and
 * AuthoringEdge members hand work to AuthoringRecordHelpers, so a change to a record's fields must
 * also be checked against those helper calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using static Microsoft.FSharp.Core.LanguagePrimitives;
using static Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions;

#nullable enable

namespace Melronor.Core
{
    /// <summary>
    /// Record of an id, a name, an origin flag and a list of work ids. Equality, hashing and
    /// ordering all use the four fields, so two flows with the same id but different names are
    /// distinct, and they sort by name.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class AuthoringFlow :
        IEquatable<AuthoringFlow>,
        IStructuralEquatable,
        IComparable<AuthoringFlow>,
        IComparable,
        IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool _isOrigin;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string[] _workIds;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string id
        {
            [DebuggerNonUserCode]
            get { return this._id; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string name
        {
            [DebuggerNonUserCode]
            get { return this._name; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public bool isOrigin
        {
            [DebuggerNonUserCode]
            get { return this._isOrigin; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string[] workIds
        {
            [DebuggerNonUserCode]
            get { return this._workIds; }
        }

        /// <summary>
        /// Assigns the fields with no checks, so null strings or a null array are accepted; the
        /// null-aware comparisons below handle them. DynamicDependency keeps these fields and
        /// properties from being trimmed away.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AuthoringFlow))]
        public AuthoringFlow(string id, string name, bool isOrigin, string[] workIds)
        {
            this._id = id;
            this._name = name;
            this._isOrigin = isOrigin;
            this._workIds = workIds;
        }

        public override string ToString()
        {
            // Formats with the F# %+A pattern, which prints the record's field names and their
            // values.
            return PrintFormatToString(new PrintfFormat<FSharpFunc<AuthoringFlow, string>, Unit, string, string, AuthoringFlow>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by id, then name, then isOrigin, then workIds, and returns the first nonzero
        /// result unchanged. Callers should rely only on the sign of the result, not its size.
        /// </summary>
        public int CompareTo(AuthoringFlow? obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num;
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    // Ordinal comparison compares character codes without culture rules, so "B"
                    // sorts before "a". A null id sorts before any non-null id.
                    num = string.CompareOrdinal(this._id, obj._id);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    genericComparer = LanguagePrimitives.GenericComparer;
                    int num2 = string.CompareOrdinal(this._name, obj._name);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    genericComparer = LanguagePrimitives.GenericComparer;
                    int num3;
                    bool chM = this._isOrigin;
                    bool chL = obj._isOrigin;
                    // Maps false to 0 and true to 1, so a non-origin flow sorts before an origin
                    // flow. For example, false against true gives 0 - 1 = -1.
                    num3 = (chM ? 1 : 0) - (chL ? 1 : 0);
                    if (num3 < 0)
                    {
                        return num3;
                    }
                    if (num3 > 0)
                    {
                        return num3;
                    }
                    // Reached only when id, name and isOrigin all tie. The work id arrays are then
                    // compared through the F# generic comparer.
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(LanguagePrimitives.GenericComparer, this._workIds, obj._workIds);
                }
                // A non-null flow sorts after a null one.
                return 1;
            }
            // Mirrors the cases above: null against null gives 0, and null sorts before a flow
            // with -1.
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The direct cast throws InvalidCastException when obj is some other type. A null obj
        /// becomes a null flow, so the result is 1.
        /// </summary>
        public int CompareTo(object? obj)
        {
            return this.CompareTo((AuthoringFlow?)obj);
        }
        /// <summary>
        /// Uses the same field order as CompareTo(AuthoringFlow). comp affects only the workIds
        /// step; the strings are always compared ordinally and the flag numerically.
        /// </summary>
        public int CompareTo(object? obj, IComparer comp)
        {
            AuthoringFlow? AuthoringFlow = (AuthoringFlow?)obj;
            {
                if (this != null)
                {
                    if (AuthoringFlow != null)
                    {
                        int num = string.CompareOrdinal(this._id, AuthoringFlow._id);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        int num2 = string.CompareOrdinal(this._name, AuthoringFlow._name);
                        if (num2 < 0)
                        {
                            return num2;
                        }
                        if (num2 > 0)
                        {
                            return num2;
                        }
                        int num3;
                        bool chI = this._isOrigin;
                        bool chH = AuthoringFlow._isOrigin;
                        num3 = (chI ? 1 : 0) - (chH ? 1 : 0);
                        if (num3 < 0)
                        {
                            return num3;
                        }
                        if (num3 > 0)
                        {
                            return num3;
                        }
                        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(comp, this._workIds, AuthoringFlow._workIds);
                    }
                    return 1;
                }
                if (obj != null)
                {
                    return -1;
                }
                return 0;
            }
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                // Mixes the fields in reverse order, workIds first and id last. Each step adds the
                // field's hash to num shifted left by 6 and right by 2, plus the constant
                // -1640531527; the arithmetic wraps on overflow unless the build enables checked
                // arithmetic. On this first step num is 0, so the result is -1640531527 +
                // h(workIds).
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<string[]>(comp, this._workIds) + ((num << 6) + (num >> 2)));
                // Adds 1 for an origin flow and 0 otherwise, so flows that differ only in the flag
                // usually hash apart.
                num = -1640531527 + (((this._isOrigin ? 1 : 0)) + ((num << 6) + (num >> 2)));
                // Strings are hashed with string.GetHashCode, not with comp, and a null string
                // hashes as 0. On .NET Core, string hashes differ between process runs, so these
                // values should not be stored outside the process.
                num = -1640531527 + ((((this._name == null) ? 0 : (this._name.GetHashCode())) + ((num << 6) + (num >> 2))));
                num = -1640531527 + ((((this._id == null) ? 0 : (this._id.GetHashCode())) + ((num << 6) + (num >> 2))));
                return num;
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            // Passes the F# generic equality comparer, so the array field is hashed element by
            // element, in line with the element-wise Equals.
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks id, name, isOrigin and then workIds, stopping at the first mismatch.
        /// string.Equals is ordinal and treats two nulls as equal. comp is used only for the array
        /// step.
        /// </summary>
        public bool Equals(AuthoringFlow? obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this._id, obj._id))
                    {
                        if (string.Equals(this._name, obj._name))
                        {
                            if (this._isOrigin == obj._isOrigin)
                            {
                                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<string[]>(comp, this._workIds, obj._workIds);
                            }
                            return false;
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
            if (obj != null)
            {
                return false;
            }
            // Both references null counts as equal.
            return true;
        }

        /// <summary>
        /// Returns false for null or for any other type rather than throwing, unlike
        /// CompareTo(object).
        /// </summary>
        public bool Equals(object? obj, IEqualityComparer comp)
        {
            AuthoringFlow? y;
            if ((y = (obj as AuthoringFlow)) != null)
            {
                return this.Equals(y, comp);
            }
            return false;
        }
        
        /// <summary>
        /// Same field checks as the comparer form, but the arrays go through F# ER equality, which
        /// compares them element by element without a comparer argument.
        /// </summary>
        public bool Equals(AuthoringFlow? obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this._id, obj._id))
                    {
                        if (string.Equals(this._name, obj._name))
                        {
                            if (this._isOrigin == obj._isOrigin)
                            {
                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<string[]>(this._workIds, obj._workIds);
                            }
                            return false;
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
            if (obj != null)
            {
                return false;
            }
            // Two nulls are equal here as well, matching the comparer form.
            return true;
        }

        /// <summary>
        /// Overrides object equality so that flows match by value in sets and dictionaries, in
        /// agreement with GetHashCode().
        /// </summary>
        public sealed override bool Equals(object? obj)
        {
            AuthoringFlow? y;
            if ((y = (obj as AuthoringFlow)) != null)
            {
                return this.Equals(y);
            }
            return false;
        }
    }
    /// <summary>
    /// Record for a system with an id, a name, a kind, nested flows and integer dimensions.
    /// Ordering is delegated to AuthoringRecordHelpers after the null cases are handled. Equality
    /// and hashing are written out here and cover all five fields.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class AuthoringSystem :
        IEquatable<AuthoringSystem>,
        IStructuralEquatable,
        IComparable<AuthoringSystem>,
        IComparable,
        IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _kind;
        /// <summary>
        /// Holds nested flow records. Equality and hashing of this array go element by element
        /// through each AuthoringFlow's own members, so changing any flow's fields changes whether
        /// two systems are equal.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal AuthoringFlow[] _flows;
        /// <summary>
        /// Stored by reference, like flows. Two systems match here only when both arrays have the
        /// same length and the same elements in the same order.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int[] _dimensions;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string id
        {
            [DebuggerNonUserCode]
            get { return this._id; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string name
        {
            [DebuggerNonUserCode]
            get { return this._name; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string kind
        {
            [DebuggerNonUserCode]
            get { return this._kind; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public AuthoringFlow[] flows
        {
            [DebuggerNonUserCode]
            get { return this._flows; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public int[] dimensions
        {
            [DebuggerNonUserCode]
            get { return this._dimensions; }
        }

        /// <summary>
        /// Stores each argument as given, without validation or copying of the two arrays.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AuthoringSystem))]
        public AuthoringSystem(string id, string name, string kind, AuthoringFlow[] flows, int[] dimensions)
        {
            this._id = id;
            this._name = name;
            this._kind = kind;
            this._flows = flows;
            this._dimensions = dimensions;
        }

        public override string ToString()
        {
            return PrintFormatToString(new PrintfFormat<FSharpFunc<AuthoringSystem, string>, Unit, string, string, AuthoringSystem>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Handles the null cases here. Two non-null systems are passed to
        /// AuthoringRecordHelpers.CompareSystems with null as the third argument.
        /// </summary>
        public int CompareTo(AuthoringSystem? obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return AuthoringRecordHelpers.CompareSystems(this, obj, null);
                }
                return 1;
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        public int CompareTo(object? obj)
        {
            return this.CompareTo((AuthoringSystem?)obj);
        }
        /// <summary>
        /// The direct cast throws for objects that are not systems. A null obj yields 1 from a
        /// non-null instance.
        /// </summary>
        public int CompareTo(object? obj, IComparer comp)
        {
            AuthoringSystem? authoringSystem = (AuthoringSystem?)obj;
            {
                if (this != null)
                {
                    if (authoringSystem != null)
                    {
                        // Forwards comp together with both systems to CompareSystemsWithComparer.
                        return AuthoringRecordHelpers.CompareSystemsWithComparer(comp, this, authoringSystem, null);
                    }
                    return 1;
                }

                if (obj != null)
                {
                    return -1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Uses the same mixing scheme as AuthoringFlow, starting from dimensions and ending with
        /// id. Each flow's hash enters through comp, so editing a nested flow changes this hash.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<int[]>(comp, this._dimensions) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<AuthoringFlow[]>(comp, this._flows) + ((num << 6) + (num >> 2)));
                // A null kind, name or id adds 0 in place of a string hash.
                num = -1640531527 + ((((this._kind == null) ? 0 : ((this._kind).GetHashCode())) + ((num << 6) + (num >> 2))));
                num = -1640531527 + ((((this._name == null) ? 0 : ((this._name).GetHashCode())) + ((num << 6) + (num >> 2))));
                num = -1640531527 + ((((this._id == null) ? 0 : ((this._id).GetHashCode())) + ((num << 6) + (num >> 2))));
                return num;
            }
            return 0;
        }

        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares id, name and kind ordinally, then flows and dimensions through comp. Any
        /// mismatch returns false at once, so the array checks run only when all three strings
        /// match.
        /// </summary>
        public bool Equals(AuthoringSystem? obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this._id, obj._id))
                    {
                        if (string.Equals(this._name, obj._name))
                        {
                            if (string.Equals(this._kind, obj._kind))
                            {
                                // Compares flows pairwise in order, so two systems holding the
                                // same flows in a different order are unequal.
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<AuthoringFlow[]>(comp, this._flows, obj._flows))
                                {
                                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<int[]>(comp, this._dimensions, obj._dimensions);
                                }
                                return false;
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
            if (obj != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false for null or for objects that are not systems.
        /// </summary>
        public bool Equals(object? obj, IEqualityComparer comp)
        {
            AuthoringSystem? y;
            if ((y = (obj as AuthoringSystem)) != null)
            {
                return this.Equals(y, comp);
            }
            return false;
        }
        /// <summary>
        /// Same order as the comparer form, but the arrays are compared with F# ER equality.
        /// </summary>
        public bool Equals(AuthoringSystem? obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this._id, obj._id))
                    {
                        if (string.Equals(this._name, obj._name))
                        {
                            if (string.Equals(this._kind, obj._kind))
                            {
                                // Each AuthoringFlow pair is checked through its structural
                                // equality before dimensions is reached.
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<AuthoringFlow[]>(this._flows, obj._flows))
                                {
                                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<int[]>(this._dimensions, obj._dimensions);
                                }
                                return false;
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
            if (obj != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Matches GetHashCode(), so equal systems collide as they should in hashed collections.
        /// </summary>
        public sealed override bool Equals(object? obj)
        {
            AuthoringSystem? y;
            if ((y = (obj as AuthoringSystem)) != null)
            {
                return this.Equals(y);
            }
            return false;
        }
    }
    /// <summary>
    /// Record linking a source id to a target id, with an operator, a group id, source and target
    /// counts and a drop flag. Equality is written out here over all eight fields. Ordering and
    /// hashing hand part or all of their work to AuthoringRecordHelpers.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class AuthoringEdge :
        IEquatable<AuthoringEdge>,
        IStructuralEquatable,
        IComparable<AuthoringEdge>,
        IComparable,
        IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _source;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _target;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _operator;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _groupId;
        /// <summary>
        /// Plain integers compared with ==. The constructor accepts any value, including zero or
        /// negative counts.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int _sourceCount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int _targetCount;
        /// <summary>
        /// Compared last in Equals, so it decides only when the other seven fields match.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool _isDrop;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string id
        {
            [DebuggerNonUserCode]
            get { return this._id; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string source
        {
            [DebuggerNonUserCode]
            get { return this._source; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string target
        {
            [DebuggerNonUserCode]
            get { return this._target; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string @operator
        {
            [DebuggerNonUserCode]
            get { return this._operator; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public string groupId
        {
            [DebuggerNonUserCode]
            get { return this._groupId; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public int sourceCount
        {
            [DebuggerNonUserCode]
            get { return this._sourceCount; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public int targetCount
        {
            [DebuggerNonUserCode]
            get { return this._targetCount; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public bool isDrop
        {
            [DebuggerNonUserCode]
            get { return this._isDrop; }
        }

        /// <summary>
        /// Assigns the eight arguments unchanged. The null-aware string comparisons allow any of
        /// the strings to be null.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AuthoringEdge))]
        public AuthoringEdge(string id, string source, string target, string @operator, string groupId, int sourceCount, int targetCount, bool isDrop)
        {
            this._id = id;
            this._source = source;
            this._target = target;
            this._operator = @operator;
            this._groupId = groupId;
            this._sourceCount = sourceCount;
            this._targetCount = targetCount;
            this._isDrop = isDrop;
        }

        public override string ToString()
        {
            return PrintFormatToString(new PrintfFormat<FSharpFunc<AuthoringEdge, string>, Unit, string, string, AuthoringEdge>("%+A")).Invoke(this);
        }
        /// <summary>
        /// Orders by id, source, target and operator in this body. When the operator result is zero
        /// or positive, it goes to CompareEdgesFromOperator together with both edges. groupId, the
        /// counts and isDrop are not compared directly here.
        /// </summary>
        public int CompareTo(AuthoringEdge? obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num;
                    IComparer genericComparer=LanguagePrimitives.GenericComparer;
                    num=string.CompareOrdinal(this._id,obj._id);
                    if(num<0)
                    {
                        return num;
                    }
                    if(num>0)
                    {
                        return num;
                    }
                    genericComparer=LanguagePrimitives.GenericComparer;
                    int num2=string.CompareOrdinal(this._source,obj._source);
                    if(num2<0)
                    {
                        return num2;
                    }
                    if(num2>0)
                    {
                        return num2;
                    }
                    genericComparer=LanguagePrimitives.GenericComparer;
                    int num3=string.CompareOrdinal(this._target,obj._target);
                    if(num3<0)
                    {
                        return num3;
                    }
                    if(num3>0)
                    {
                        return num3;
                    }
                    genericComparer=LanguagePrimitives.GenericComparer;
                    int num4=string.CompareOrdinal(this._operator,obj._operator);
                    if(num4<0)
                    {
                        // A negative operator result returns at once and ends the comparison.
                        return num4;
                    }
                    return AuthoringRecordHelpers.CompareEdgesFromOperator(this,obj,num4,null);
                }
                return 1;
            }
            if(obj!=null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The direct cast throws InvalidCastException for objects that are not edges.
        /// </summary>
        public int CompareTo(object? obj)
        {
            return this.CompareTo((AuthoringEdge?)obj);
        }
        /// <summary>
        /// Compares id, source and target ordinally, then hands both edges to
        /// CompareEdgesFromOperatorStructural for the remaining fields.
        /// </summary>
        public int CompareTo(object? obj, IComparer comp)
        {
            AuthoringEdge? authoringEdge = (AuthoringEdge?)obj;
            {
                if (this != null)
                {
                    if (authoringEdge != null)
                    {
                        int num=string.CompareOrdinal(this._id,authoringEdge._id);
                        if(num<0)
                        {
                            return num;
                        }
                        if(num>0)
                        {
                            return num;
                        }
                        int num2=string.CompareOrdinal(this._source,authoringEdge._source);
                        if(num2<0)
                        {
                            return num2;
                        }
                        if(num2>0)
                        {
                            return num2;
                        }
                        int num3=string.CompareOrdinal(this._target,authoringEdge._target);
                        if(num3<0)
                        {
                            return num3;
                        }
                        if(num3>0)
                        {
                            return num3;
                        }
                        return AuthoringRecordHelpers.CompareEdgesFromOperatorStructural(this,authoringEdge,null);
                    }
                    
                    return 1;
                }
                if (obj != null)
                {
                    return -1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Delegates hashing to AuthoringRecordHelpers.HashEdge. Equals checks all eight fields, so
        /// edges that are equal must get equal hashes from it for dictionaries and sets to work.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            return this != null ? AuthoringRecordHelpers.HashEdge(this, null) : 0;
        }

        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks the fields in declaration order: strings ordinally, counts and isDrop by value.
        /// No field is an array, so comp never needs to be consulted.
        /// </summary>
        public bool Equals(AuthoringEdge? obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this._id, obj._id))
                    {
                        if (string.Equals(this._source, obj._source))
                        {
                            if (string.Equals(this._target, obj._target))
                            {
                                if (string.Equals(this._operator, obj._operator))
                                {
                                    if (string.Equals(this._groupId, obj._groupId))
                                    {
                                        if (this._sourceCount == obj._sourceCount)
                                        {
                                            if (this._targetCount == obj._targetCount)
                                            {
                                                // Reached only when all seven earlier fields match;
                                                // the drop flag alone then decides the result.
                                                return this._isDrop == obj._isDrop;
                                            }
                                            return false;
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
            if (obj != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The type pattern gives false for null or for any object that is not an edge.
        /// </summary>
        public bool Equals(object? obj, IEqualityComparer comp)
        {
            return obj is AuthoringEdge authoringEdge && this.Equals(authoringEdge, comp);
        }

        /// <summary>
        /// Same checks as the comparer form, so both forms agree for every input.
        /// </summary>
        public bool Equals(AuthoringEdge? obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this._id, obj._id))
                    {
                        if (string.Equals(this._source, obj._source))
                        {
                            if (string.Equals(this._target, obj._target))
                            {
                                if (string.Equals(this._operator, obj._operator))
                                {
                                    if (string.Equals(this._groupId, obj._groupId))
                                    {
                                        if (this._sourceCount == obj._sourceCount)
                                        {
                                            if (this._targetCount == obj._targetCount)
                                            {
                                                return this._isDrop == obj._isDrop;
                                            }
                                            return false;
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
            if (obj != null)
            {
                return false;
            }
            return true;
        }

        public sealed override bool Equals(object? obj)
        {
            // Matches GetHashCode(), which reaches the same HashEdge call with the default
            // comparer.
            return obj is AuthoringEdge authoringEdge && this.Equals(authoringEdge);
        }
    }
}
