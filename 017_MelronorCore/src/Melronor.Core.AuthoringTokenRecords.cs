/*
 * Defines four immutable record types that pair strings, string arrays and a flag, each with
 * built-in value equality, ordering and hashing so instances can be compared, sorted, deduplicated
 * or used as keys. Each constructor stores its arguments as given, and read-only properties expose
 * them. Ordering compares the fields in declaration order and stops at the first difference, with
 * strings compared ordinally. Hashing folds the fields in reverse order into one integer. Array
 * fields are compared and hashed element by element through FSharp.Core's generic helpers, so two
 * different arrays holding the same strings count as equal.
 */
namespace Melronor.Core {
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.FSharp.Core;

    /// <summary>
    /// Immutable pair of strings with value semantics: two instances are equal when both strings
    /// match ordinally, and they sort by field and then by value.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class AuthoringTokenWrite : IEquatable<AuthoringTokenWrite>, IComparable<AuthoringTokenWrite>, IComparable, IStructuralEquatable, IStructuralComparable {
        /// <summary>
        /// Either string may be null; the comparison, equality and hash members below all treat
        /// null as an ordinary value rather than throwing.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _field;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _value;

        /// <summary>
        /// Stores both arguments without validation, so null or empty strings are accepted. The
        /// DynamicDependency attribute keeps this type's fields and properties from being removed
        /// by trimming.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AuthoringTokenWrite))]
        public AuthoringTokenWrite(string @field, string value) {
            this._field = @field;
            this._value = value;
        }

        /// <summary>
        /// The mapping index 0 marks this as the first record field, which is also the first key in
        /// CompareTo.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string @field {
            [DebuggerNonUserCode]
            get {
                return this._field;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string value {
            [DebuggerNonUserCode]
            get {
                return this._value;
            }
        }

        /// <summary>
        /// Builds the text with the "%+A" structured format, which prints the record with its field
        /// names and values rather than the type name alone.
        /// </summary>
        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AuthoringTokenWrite, string>>(new PrintfFormat<FSharpFunc<AuthoringTokenWrite, string>, Unit, string, string, AuthoringTokenWrite>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders first by field and only looks at value when the fields are equal, so ("a","z")
        /// sorts before ("b","a").
        /// </summary>
        public int CompareTo(AuthoringTokenWrite obj) {
            AuthoringTokenWrite authoringTokenWrite = this;
            int num;
            if (authoringTokenWrite != null) {
                AuthoringTokenWrite authoringTokenWrite2 = obj;
                if (authoringTokenWrite2 != null) {
                    // Ordinal comparison uses the raw character codes and ignores culture, so "B"
                    // sorts before "a"; a null string sorts before any non-null string.
                    num = string.CompareOrdinal(authoringTokenWrite._field, authoringTokenWrite2._field);
                    if (num != 0) {
                        return num;
                    }
                    return string.CompareOrdinal(authoringTokenWrite._value, authoringTokenWrite2._value);
                }
                // A non-null record sorts after a null one.
                return 1;
            }
            // Reached only when this is null, which an ordinary instance call never produces; two
            // nulls compare equal and null sorts first.
            if (obj != null) {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The cast throws InvalidCastException when obj is some other type; a null obj casts to
        /// null and then yields 1.
        /// </summary>
        public int CompareTo(object obj) {
            return this.CompareTo((AuthoringTokenWrite)obj);
        }

        /// <summary>
        /// Gives the same result as the typed CompareTo: the comparer is never consulted because
        /// both fields are strings compared ordinally.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            AuthoringTokenWrite authoringTokenWrite = (AuthoringTokenWrite)obj;
            AuthoringTokenWrite authoringTokenWrite2 = this;
            int num;
            if (authoringTokenWrite2 != null) {
                AuthoringTokenWrite authoringTokenWrite3 = authoringTokenWrite;
                if (authoringTokenWrite3 != null) {
                    num = string.CompareOrdinal(authoringTokenWrite2._field, authoringTokenWrite3._field);
                    if (num < 0) {
                        return num;
                    }
                    if (num > 0) {
                        return num;
                    }
                    return string.CompareOrdinal(authoringTokenWrite2._value, authoringTokenWrite3._value);
                }
                return 1;
            }
            if (authoringTokenWrite != null) {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Folds the fields from last to first: each step adds the fixed constant, the field's
        /// string hash (0 for null) and a shifted mix of the running total. With a running total of
        /// 4, the mix is (4 &lt;&lt; 6) + (4 &gt;&gt; 2) = 256 + 1 = 257. The comparer argument is
        /// not used here.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            AuthoringTokenWrite authoringTokenWrite = this;
            if (authoringTokenWrite != null) {
                int num = 0;
                // At this step num is still 0, so the mix term is 0 and the result is just the
                // constant plus the hash of value.
                num = -1640531527 + ((authoringTokenWrite._value != null) ? authoringTokenWrite._value.GetHashCode() : 0) + ((num << 6) + (num >> 2));
                num = -1640531527 + ((authoringTokenWrite._field != null) ? authoringTokenWrite._field.GetHashCode() : 0) + ((num << 6) + (num >> 2));
                return num;
            }
            return 0;
        }

        /// <summary>
        /// Uses the same hash as the structural version, so equal records hash equally within one
        /// process; string hashes may differ between runs, so these values should not be stored.
        /// </summary>
        public sealed override int GetHashCode() {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// String == compares contents ordinally, so records built from distinct but identical
        /// strings are equal; the comparer is not consulted.
        /// </summary>
        public bool Equals(AuthoringTokenWrite obj, IEqualityComparer comp) {
            AuthoringTokenWrite authoringTokenWrite = this;
            if (authoringTokenWrite != null) {
                if (obj != null) {
                    return (((authoringTokenWrite._field == obj._field) ? true : false) && ((authoringTokenWrite._value == obj._value) ? true : false)) ? true : false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Returns false for null or for any object that is not an AuthoringTokenWrite, before the
        /// field check runs.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) {
            AuthoringTokenWrite authoringTokenWrite = this;
            AuthoringTokenWrite authoringTokenWrite2 = obj as AuthoringTokenWrite;
            return authoringTokenWrite2 != null && authoringTokenWrite.Equals(authoringTokenWrite2, comp);
        }

        /// <summary>
        /// Both fields must match; two null fields count as matching.
        /// </summary>
        public bool Equals(AuthoringTokenWrite obj) {
            AuthoringTokenWrite authoringTokenWrite = this;
            if (authoringTokenWrite != null) {
                if (obj != null) {
                    return (((authoringTokenWrite._field == obj._field) ? true : false) && ((authoringTokenWrite._value == obj._value) ? true : false)) ? true : false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Routes through the typed Equals after a type test, so a non-record or null argument
        /// gives false without throwing.
        /// </summary>
        public sealed override bool Equals(object obj) {
            AuthoringTokenWrite authoringTokenWrite = obj as AuthoringTokenWrite;
            return authoringTokenWrite != null && this.Equals(authoringTokenWrite);
        }
    }

    /// <summary>
    /// Immutable record pairing a work string with an array of product strings. Equality, ordering
    /// and hashing look at the array's contents, not its reference.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class AuthoringDroppedInput : IEquatable<AuthoringDroppedInput>, IComparable<AuthoringDroppedInput>, IComparable, IStructuralEquatable, IStructuralComparable {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _work;

        /// <summary>
        /// The array reference is kept exactly as given; changing its elements later changes this
        /// record's equality, ordering and hash, which matters if the record is already a key in a
        /// set or dictionary.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string[] _products;

        /// <summary>
        /// Accepts a null work string or a null array without checking; the structural helpers used
        /// below deal with null arrays themselves.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AuthoringDroppedInput))]
        public AuthoringDroppedInput(string work, string[] products) {
            this._work = work;
            this._products = products;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string work {
            [DebuggerNonUserCode]
            get {
                return this._work;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string[] products {
            [DebuggerNonUserCode]
            get {
                return this._products;
            }
        }

        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AuthoringDroppedInput, string>>(new PrintfFormat<FSharpFunc<AuthoringDroppedInput, string>, Unit, string, string, AuthoringDroppedInput>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by work first; only when the work strings are ordinally equal do the product
        /// arrays decide the order.
        /// </summary>
        public int CompareTo(AuthoringDroppedInput obj) {
            AuthoringDroppedInput authoringDroppedInput = this;
            int num;
            if (authoringDroppedInput != null) {
                AuthoringDroppedInput authoringDroppedInput2 = obj;
                if (authoringDroppedInput2 != null) {
                    num = string.CompareOrdinal(authoringDroppedInput._work, authoringDroppedInput2._work);
                    if (num != 0) {
                        return num;
                    }
                    // The arrays are compared structurally with the default generic comparer,
                    // element by element, instead of by reference.
                    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, authoringDroppedInput._products, authoringDroppedInput2._products);
                }
                return 1;
            }
            if (obj != null) {
                return -1;
            }
            return 0;
        }

        public int CompareTo(object obj) {
            return this.CompareTo((AuthoringDroppedInput)obj);
        }

        /// <summary>
        /// Unlike the typed overload, this passes the caller's comparer into the array comparison,
        /// so a custom comparer can change the order of records that share the same work string.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            AuthoringDroppedInput authoringDroppedInput = (AuthoringDroppedInput)obj;
            AuthoringDroppedInput authoringDroppedInput2 = this;
            int num;
            if (authoringDroppedInput2 != null) {
                AuthoringDroppedInput authoringDroppedInput3 = authoringDroppedInput;
                if (authoringDroppedInput3 != null) {
                    num = string.CompareOrdinal(authoringDroppedInput2._work, authoringDroppedInput3._work);
                    if (num < 0) {
                        return num;
                    }
                    if (num > 0) {
                        return num;
                    }
                    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(comp, authoringDroppedInput2._products, authoringDroppedInput3._products);
                }
                return 1;
            }
            if (authoringDroppedInput != null) {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Hashes the product array first and the work string second, mixing each into the running
        /// total; the array hash is computed from its elements through the given comparer.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            AuthoringDroppedInput authoringDroppedInput = this;
            if (authoringDroppedInput != null) {
                int num = 0;
                // The array hash goes through the comparer, so two arrays holding the same strings
                // in the same order give the same contribution even when they are different
                // instances.
                num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<string[]>(comp, authoringDroppedInput._products) + ((num << 6) + (num >> 2)));
                num = -1640531527 + ((authoringDroppedInput._work != null) ? authoringDroppedInput._work.GetHashCode() : 0) + ((num << 6) + (num >> 2));
                return num;
            }
            return 0;
        }

        public sealed override int GetHashCode() {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Work strings must match ordinally and the product arrays must match element by element
        /// under the given comparer.
        /// </summary>
        public bool Equals(AuthoringDroppedInput obj, IEqualityComparer comp) {
            AuthoringDroppedInput authoringDroppedInput = this;
            if (authoringDroppedInput != null) {
                if (obj != null) {
                    return (((authoringDroppedInput._work == obj._work) ? true : false) && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<string[]>(comp, authoringDroppedInput._products, obj._products)) ? true : false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// A null or wrongly typed argument gives false without reaching the field checks.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) {
            AuthoringDroppedInput authoringDroppedInput = obj as AuthoringDroppedInput;
            return authoringDroppedInput != null && this.Equals(authoringDroppedInput, comp);
        }

        public bool Equals(AuthoringDroppedInput obj) {
            AuthoringDroppedInput authoringDroppedInput = this;
            if (authoringDroppedInput != null) {
                if (obj != null) {
                    // The typed overload compares the arrays with FSharp.Core's structural
                    // equality and does not need a comparer argument.
                    return (((authoringDroppedInput._work == obj._work) ? true : false) && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<string[]>(authoringDroppedInput._products, obj._products)) ? true : false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Overrides object equality so that collections and dictionaries use the same
        /// content-based rule as the typed Equals.
        /// </summary>
        public sealed override bool Equals(object obj) {
            AuthoringDroppedInput authoringDroppedInput = (obj as AuthoringDroppedInput);
            return authoringDroppedInput != null && this.Equals(authoringDroppedInput);
        }
    }

    /// <summary>
    /// Immutable record describing a named field with its scalar type and two product lists. All
    /// four fields take part in equality, ordering and hashing.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class AuthoringTokenField : IEquatable<AuthoringTokenField>, IComparable<AuthoringTokenField>, IComparable, IStructuralEquatable, IStructuralComparable {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _scalarType;

        /// <summary>
        /// Like the other array field below, this reference is stored as given, so mutating the
        /// array afterwards changes this record's comparisons and hash.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string[] _declaredInProducts;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string[] _excludedInProducts;

        /// <summary>
        /// Stores all four arguments unchanged; no check links the two product lists to each other.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AuthoringTokenField))]
        public AuthoringTokenField(string name, string scalarType, string[] declaredInProducts, string[] excludedInProducts) {
            this._name = name;
            this._scalarType = scalarType;
            this._declaredInProducts = declaredInProducts;
            this._excludedInProducts = excludedInProducts;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string name {
            [DebuggerNonUserCode]
            get {
                return this._name;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string scalarType {
            [DebuggerNonUserCode]
            get {
                return this._scalarType;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string[] declaredInProducts {
            [DebuggerNonUserCode]
            get {
                return this._declaredInProducts;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string[] excludedInProducts {
            [DebuggerNonUserCode]
            get {
                return this._excludedInProducts;
            }
        }

        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AuthoringTokenField, string>>(new PrintfFormat<FSharpFunc<AuthoringTokenField, string>, Unit, string, string, AuthoringTokenField>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Compares name, then scalarType, then declaredInProducts, then excludedInProducts,
        /// returning at the first nonzero result. For example, two fields with the same name but
        /// scalarType "int" and "long" are ordered by "int" versus "long", and the arrays are never
        /// looked at.
        /// </summary>
        public int CompareTo(AuthoringTokenField obj) {
            AuthoringTokenField authoringTokenField = this;
            int num;
            if (authoringTokenField != null) {
                AuthoringTokenField authoringTokenField2 = obj;
                if (authoringTokenField2 != null) {
                    num = string.CompareOrdinal(authoringTokenField._name, authoringTokenField2._name);
                    if (num != 0) {
                        return num;
                    }
                    num = string.CompareOrdinal(authoringTokenField._scalarType, authoringTokenField2._scalarType);
                    if (num != 0) {
                        return num;
                    }
                    // The arrays are only compared when both strings are equal, and the comparison
                    // runs element by element with the default generic comparer.
                    num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(LanguagePrimitives.GenericComparer, authoringTokenField._declaredInProducts, authoringTokenField2._declaredInProducts);
                    if (num != 0) {
                        return num;
                    }
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(LanguagePrimitives.GenericComparer, authoringTokenField._excludedInProducts, authoringTokenField2._excludedInProducts);
                }
                return 1;
            }
            if (obj != null) {
                return -1;
            }
            return 0;
        }

        public int CompareTo(object obj) {
            return this.CompareTo((AuthoringTokenField)obj);
        }

        /// <summary>
        /// Same key order as the typed overload, but the supplied comparer is used for both array
        /// comparisons while the two strings are still compared ordinally.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            AuthoringTokenField authoringTokenField = (AuthoringTokenField)obj;
            AuthoringTokenField authoringTokenField2 = this;
            int num;
            if (authoringTokenField2 != null) {
                AuthoringTokenField authoringTokenField3 = authoringTokenField;
                if (authoringTokenField3 != null) {
                    num = string.CompareOrdinal(authoringTokenField2._name, authoringTokenField3._name);
                    if (num != 0) {
                        return num;
                    }
                    num = string.CompareOrdinal(authoringTokenField2._scalarType, authoringTokenField3._scalarType);
                    if (num != 0) {
                        return num;
                    }
                    num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(comp, authoringTokenField2._declaredInProducts, authoringTokenField3._declaredInProducts);
                    if (num != 0) {
                        return num;
                    }
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(comp, authoringTokenField2._excludedInProducts, authoringTokenField3._excludedInProducts);
                }
                return 1;
            }
            if (authoringTokenField != null) {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Folds in the order excludedInProducts, declaredInProducts, scalarType, name, the reverse
        /// of the ordering keys, so name has the last mixing step. Each array contributes an
        /// element-based hash computed through the given comparer; a null string contributes 0.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            AuthoringTokenField authoringTokenField = this;
            if (authoringTokenField != null) {
                int num = 0;
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<string[]>(comp, authoringTokenField._excludedInProducts) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<string[]>(comp, authoringTokenField._declaredInProducts) + ((num << 6) + (num >> 2)));
                num = -1640531527 + ((authoringTokenField._scalarType != null) ? authoringTokenField._scalarType.GetHashCode() : 0) + ((num << 6) + (num >> 2));
                num = -1640531527 + ((authoringTokenField._name != null) ? authoringTokenField._name.GetHashCode() : 0) + ((num << 6) + (num >> 2));
                return num;
            }
            return 0;
        }

        public sealed override int GetHashCode() {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// All four parts must match: the strings ordinally and both arrays element by element
        /// under the comparer. The &amp;&amp; chain stops at the first mismatch, so array
        /// comparison only runs when both strings agree.
        /// </summary>
        public bool Equals(AuthoringTokenField obj, IEqualityComparer comp) {
            AuthoringTokenField authoringTokenField = this;
            if (authoringTokenField != null) {
                if (obj != null) {
                    return (((authoringTokenField._name == obj._name) ? true : false) && ((authoringTokenField._scalarType == obj._scalarType) ? true : false) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<string[]>(comp, authoringTokenField._declaredInProducts, obj._declaredInProducts) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<string[]>(comp, authoringTokenField._excludedInProducts, obj._excludedInProducts)) ? true : false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Does a type test first, so null or a different type gives false.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) {
            AuthoringTokenField authoringTokenField = (obj as AuthoringTokenField);
            return authoringTokenField != null && this.Equals(authoringTokenField, comp);
        }

        /// <summary>
        /// Same four checks as the comparer overload, with FSharp.Core's structural equality used
        /// for the arrays.
        /// </summary>
        public bool Equals(AuthoringTokenField obj) {
            AuthoringTokenField authoringTokenField = this;
            if (authoringTokenField != null) {
                if (obj != null) {
                    return (((authoringTokenField._name == obj._name) ? true : false) && ((authoringTokenField._scalarType == obj._scalarType) ? true : false) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<string[]>(authoringTokenField._declaredInProducts, obj._declaredInProducts) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<string[]>(authoringTokenField._excludedInProducts, obj._excludedInProducts)) ? true : false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Makes dictionaries and sets treat two AuthoringTokenField records with the same contents
        /// as one key.
        /// </summary>
        public sealed override bool Equals(object obj) {
            AuthoringTokenField authoringTokenField = (obj as AuthoringTokenField);
            return authoringTokenField != null && this.Equals(authoringTokenField);
        }
    }

    /// <summary>
    /// Immutable record describing a field by name, scalar type, an exclude flag and an initializer
    /// string, compared and hashed on all four values.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class AuthoringProductField : IEquatable<AuthoringProductField>, IComparable<AuthoringProductField>, IComparable, IStructuralEquatable, IStructuralComparable {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _scalarType;

        /// <summary>
        /// In ordering, false counts as 0 and true as 1, so records with exclude false sort before
        /// otherwise equal records with exclude true.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool _exclude;

        /// <summary>
        /// May be null; ordinal comparison places a null initializer before any non-null one, and
        /// the hash counts it as 0.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _initializer;

        /// <summary>
        /// Stores the arguments unchanged; any string, including null or empty, is accepted for
        /// name, scalarType and initializer.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AuthoringProductField))]
        public AuthoringProductField(string name, string scalarType, bool exclude, string initializer) {
            this._name = name;
            this._scalarType = scalarType;
            this._exclude = exclude;
            this._initializer = initializer;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string name {
            [DebuggerNonUserCode]
            get {
                return this._name;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string scalarType {
            [DebuggerNonUserCode]
            get {
                return this._scalarType;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public bool exclude {
            [DebuggerNonUserCode]
            get {
                return this._exclude;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string initializer {
            [DebuggerNonUserCode]
            get {
                return this._initializer;
            }
        }

        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AuthoringProductField, string>>(new PrintfFormat<FSharpFunc<AuthoringProductField, string>, Unit, string, string, AuthoringProductField>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Keys are name, scalarType, exclude, then initializer, each consulted only when all
        /// earlier keys are equal.
        /// </summary>
        public int CompareTo(AuthoringProductField obj) {
            AuthoringProductField authoringProductField = this;
            int num;
            if (authoringProductField != null) {
                AuthoringProductField authoringProductField2 = obj;
                if (authoringProductField2 != null) {
                    num = string.CompareOrdinal(authoringProductField._name, authoringProductField2._name);
                    if (num != 0) {
                        return num;
                    }
                    num = string.CompareOrdinal(authoringProductField._scalarType, authoringProductField2._scalarType);
                    if (num != 0) {
                        return num;
                    }
                    // Turns the flags into 0 or 1 and subtracts: exclude false against true gives
                    // 0 - 1 = -1, true against false gives 1, and equal flags give 0, so the
                    // comparison moves on to initializer.
                    num = (authoringProductField._exclude ? 1 : 0) - (authoringProductField2._exclude ? 1 : 0);
                    if (num != 0) {
                        return num;
                    }
                    return string.CompareOrdinal(authoringProductField._initializer, authoringProductField2._initializer);
                }
                return 1;
            }
            if (obj != null) {
                return -1;
            }
            return 0;
        }

        public int CompareTo(object obj) {
            return this.CompareTo((AuthoringProductField)obj);
        }

        /// <summary>
        /// Gives the same result as the typed overload; the comparer is never used because none of
        /// the fields is an array.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            AuthoringProductField authoringProductField = (AuthoringProductField)obj;
            AuthoringProductField authoringProductField2 = this;
            int num;
            if (authoringProductField2 != null) {
                AuthoringProductField authoringProductField3 = authoringProductField;
                if (authoringProductField3 != null) {
                    num = string.CompareOrdinal(authoringProductField2._name, authoringProductField3._name);
                    if (num != 0) {
                        return num;
                    }
                    num = string.CompareOrdinal(authoringProductField2._scalarType, authoringProductField3._scalarType);
                    if (num != 0) {
                        return num;
                    }
                    num = (authoringProductField2._exclude ? 1 : 0) - (authoringProductField3._exclude ? 1 : 0);
                    if (num != 0) {
                        return num;
                    }
                    return string.CompareOrdinal(authoringProductField2._initializer, authoringProductField3._initializer);
                }
                return 1;
            }
            if (authoringProductField != null) {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Folds initializer, exclude, scalarType and name in that order. The flag adds 1 when set
        /// and 0 otherwise, so two records that differ only in exclude get hashes that differ at
        /// that step and are then mixed further.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            AuthoringProductField authoringProductField = this;
            if (authoringProductField != null) {
                int num = 0;
                num = -1640531527 + ((authoringProductField._initializer != null) ? authoringProductField._initializer.GetHashCode() : 0) + ((num << 6) + (num >> 2));
                // The flag is added as an integer, 1 for true and 0 for false, together with the
                // constant and the mix of the hash built from initializer.
                num = -1640531527 + ((authoringProductField._exclude ? 1 : 0) + ((num << 6) + (num >> 2)));
                num = -1640531527 + ((authoringProductField._scalarType != null) ? authoringProductField._scalarType.GetHashCode() : 0) + ((num << 6) + (num >> 2));
                num = -1640531527 + ((authoringProductField._name != null) ? authoringProductField._name.GetHashCode() : 0) + ((num << 6) + (num >> 2));
                return num;
            }
            return 0;
        }

        public sealed override int GetHashCode() {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// All four values must match, with the strings compared ordinally and the flag compared
        /// directly; the comparer argument is not used.
        /// </summary>
        public bool Equals(AuthoringProductField obj, IEqualityComparer comp) {
            AuthoringProductField authoringProductField = this;
            if (authoringProductField != null) {
                if (obj != null) {
                    // The conditional operator binds more loosely than &&, so the first three
                    // tests are grouped together before the initializer test, and the result is
                    // still true only when all four values are equal.
                    return (((authoringProductField._name == obj._name) ? true : false) && ((authoringProductField._scalarType == obj._scalarType) ? true : false) && (authoringProductField._exclude == obj._exclude) ? true : false) && ((authoringProductField._initializer == obj._initializer) ? true : false);
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Returns false for null or for an object of another type, before any field is compared.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) {
            AuthoringProductField authoringProductField = this;
            AuthoringProductField authoringProductField2 = obj as AuthoringProductField;
            return authoringProductField2 != null && authoringProductField.Equals(authoringProductField2, comp);
        }

        /// <summary>
        /// Uses the same four-way check as the comparer overload.
        /// </summary>
        public bool Equals(AuthoringProductField obj) {
            AuthoringProductField authoringProductField = this;
            if (authoringProductField != null) {
                if (obj != null) {
                    return (((authoringProductField._name == obj._name) ? true : false) && ((authoringProductField._scalarType == obj._scalarType) ? true : false) && (authoringProductField._exclude == obj._exclude) ? true : false) && ((authoringProductField._initializer == obj._initializer) ? true : false);
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Gives object equality the same content-based meaning, which matches GetHashCode so the
        /// type works correctly as a dictionary key.
        /// </summary>
        public sealed override bool Equals(object obj) {
            AuthoringProductField authoringProductField = obj as AuthoringProductField;
            return authoringProductField != null && this.Equals(authoringProductField);
        }
    }
}
