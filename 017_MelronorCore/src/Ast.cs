/*
 * Defines three F# record types that hold parsed declarations. ParsedIoSummary groups lists of
 * output and input specs with an optional contact string and an optional sensing policy. ApiDecl
 * holds a name, optional type, shortcut, command and status strings, and a reset flag.
 * InterlockDecl pairs an expression with an optional reason. Each type sets its fields in the
 * constructor, exposes them through getter-only properties, and gives value equality, hashing and
 * ordering over its fields in declared order. That lets instances act as dictionary keys, set
 * members and sort keys, with comparison stopping at the first field that differs.
 */
namespace Melronor.Core
{
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Record of the inputs and outputs found by parsing. The CompilationMapping attribute marks it
    /// as an F# record, so F# code sees it as one and gets structural equality and comparison over
    /// its four fields.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ParsedIoSummary : IEquatable<ParsedIoSummary>, IStructuralEquatable, IComparable<ParsedIoSummary>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Backing fields are internal, so code in the same assembly can reach them directly.
        /// Everything in this file reads them only through the methods below.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<AstOutputSpec> outputs;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<AstInputSpec> inputs;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> contactOpt;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<SensingPolicy> sensingOpt;

        /// <summary>
        /// The Field index gives this property's position among the record fields. Comparison,
        /// equality and formatting visit the fields in this index order, so reordering fields
        /// changes how instances sort.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public FSharpList<AstOutputSpec> Outputs
        {
            [DebuggerNonUserCode]
            get
            {
                return this.outputs;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpList<AstInputSpec> Inputs
        {
            [DebuggerNonUserCode]
            get
            {
                return this.inputs;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpOption<string> ContactOpt
        {
            [DebuggerNonUserCode]
            get
            {
                return this.contactOpt;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpOption<SensingPolicy> SensingOpt
        {
            [DebuggerNonUserCode]
            get
            {
                return this.sensingOpt;
            }
        }

        /// <summary>
        /// DynamicDependency tells the trimmer to keep every field and property of the type, so
        /// reflection-based printing and serialization still find them in a trimmed build.
        /// Arguments are stored as given, with no copying and no checks; a null list reaches
        /// CompareTo, Equals and GetHashCode unchanged.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ParsedIoSummary))]
        public ParsedIoSummary(FSharpList<AstOutputSpec> outputs, FSharpList<AstInputSpec> inputs, FSharpOption<string> contactOpt, FSharpOption<SensingPolicy> sensingOpt)
        {
            this.outputs = outputs;
            this.inputs = inputs;
            this.contactOpt = contactOpt;
            this.sensingOpt = sensingOpt;
        }

        /// <summary>
        /// Builds the text with F# structured "%+A" formatting, which lists the record's fields by
        /// name. Runs the F# printf machinery on every call.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ParsedIoSummary, string>>(new PrintfFormat<FSharpFunc<ParsedIoSummary, string>, Unit, string, string, ParsedIoSummary>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by outputs, then inputs, then contactOpt, then sensingOpt, and stops at the first
        /// field that gives a nonzero result. A null argument sorts before any instance: when obj
        /// is null the method returns 1.
        /// </summary>
        public int CompareTo(ParsedIoSummary obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // The F# list's structural CompareTo walks both lists element by element using
                    // the generic comparer. A shorter list that is a prefix of the longer one
                    // sorts first.
                    int a; IComparer b = LanguagePrimitives.GenericComparer;
                    FSharpList<AstOutputSpec> c = this.outputs;
                    FSharpList<AstOutputSpec> d = obj.outputs;
                    a = c.CompareTo((object)d, b);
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
                    }

                    // The same generic comparer is fetched again for the inputs. The result only
                    // needs the right sign, so callers should test for below or above zero rather
                    // than for -1 or 1.
                    b = LanguagePrimitives.GenericComparer;
                    int e;
                    FSharpList<AstInputSpec> f = this.inputs;
                    FSharpList<AstInputSpec> h = obj.inputs;
                    e = f.CompareTo((object)h, b);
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
                    }

                    // Option values are compared through F# generic comparison, which puts None
                    // before any Some value. Two Some values are then ordered by the strings they
                    // hold.
                    int i = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, this.contactOpt, obj.contactOpt);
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
                    }

                    // Last tie-breaker: the sensing policies are compared with the same generic
                    // rule, and that result is returned directly.
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<SensingPolicy>>(LanguagePrimitives.GenericComparer, this.sensingOpt, obj.sensingOpt);
                }
                else
                {
                    // A non-null instance sorts after a null argument.
                    return 1;
                }
            }
            else
            {
                // This branch only handles the case where this is null. It returns 0 when both
                // sides are null and -1 otherwise.
                if (obj != null)
                {
                    return -1;
                }
                return 0;
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException when obj is some other type. A null obj casts to
        /// null and gets 1 from the typed overload.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((ParsedIoSummary)obj);
        }

        /// <summary>
        /// The structural variant used by IStructuralComparable. It walks the same fields in the
        /// same order as CompareTo(ParsedIoSummary), but passes the caller's comparer down into the
        /// lists and options in place of the generic comparer.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // This cast also throws for a non-null argument of another type, before any field is
            // looked at.
            ParsedIoSummary a = (ParsedIoSummary)obj;
            if (this != null)
            {
                if ((ParsedIoSummary)obj != null)
                {
                    int b;
                    FSharpList<AstOutputSpec> c = this.outputs;
                    FSharpList<AstOutputSpec> d = a.outputs;
                    b = c.CompareTo((object)d, comp);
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
                    }

                    int e;
                    FSharpList<AstInputSpec> f = this.inputs;
                    FSharpList<AstInputSpec> h = a.inputs;
                    e = f.CompareTo((object)h, comp);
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
                    }

                    int i = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, this.contactOpt, a.contactOpt);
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
                    }

                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<SensingPolicy>>(comp, this.sensingOpt, a.sensingOpt);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if ((ParsedIoSummary)obj != null)
                {
                    return -1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Combines the field hashes from the last field to the first. Each step computes constant
        /// + fieldHash + (a &lt;&lt; 6) + (a &gt;&gt; 2), so the result depends on both the field
        /// values and their order. For example, if a is 4 before a step, the shift term adds 256 +
        /// 1 = 257 to that field's hash.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int a = 0;
                // Mixing starts from 0, so the first step is simply the constant plus the sensing
                // policy's hash.
                a = -1640531527 + ((LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<SensingPolicy>>(comp, this.sensingOpt) + ((a << 6) + (a >> 2))));
                a = -1640531527 + ((LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, this.contactOpt) + ((a << 6) + (a >> 2))));
                a = -1640531527 + ((this.inputs.GetHashCode(comp) + ((a << 6) + (a >> 2))));
                // Outputs are mixed in last. Lists hash their elements through the same comparer,
                // which keeps the hash in line with Equals(obj, comp) for that comparer.
                a = -1640531527 + ((this.outputs.GetHashCode(comp) + ((a << 6) + (a >> 2))));
                return a;
            }
            return 0;
        }

        /// <summary>
        /// Uses F#'s generic equality comparer, so two records that are equal under
        /// Equals(ParsedIoSummary) give the same hash.
        /// </summary>
        public override sealed int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks outputs, inputs, contactOpt and then sensingOpt using the given comparer, and
        /// returns false at the first mismatch. A null argument gives false; two nulls count as
        /// equal.
        /// </summary>
        public bool Equals(ParsedIoSummary obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    FSharpList<AstOutputSpec> a = this.outputs;
                    FSharpList<AstOutputSpec> b = obj.outputs;
                    if (a.Equals((object)b, comp))
                    {
                        FSharpList<AstInputSpec> c = this.inputs;
                        FSharpList<AstInputSpec> d = obj.inputs;
                        if (c.Equals((object)d, comp))
                        {
                            // Option equality treats None only as equal to None. Two Some values
                            // are equal when their contents are equal under comp.
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.contactOpt, obj.contactOpt))
                            {
                                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<SensingPolicy>>(comp, this.sensingOpt, obj.sensingOpt);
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
        /// Uses "as", not a cast, so an object of another type gives false instead of throwing,
        /// unlike CompareTo(object, IComparer).
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            ParsedIoSummary a = obj as ParsedIoSummary;
            if (a != null)
            {
                return this.Equals(a, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same field order as the comparer-taking overload, but it uses F# ER equality, under
        /// which a value always equals itself, so the record can safely be a key in hashed
        /// collections.
        /// </summary>
        public bool Equals(ParsedIoSummary obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Compares the two output lists element by element. Lists of different lengths
                    // are unequal.
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<AstOutputSpec>>(this.outputs, obj.outputs))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<AstInputSpec>>(this.inputs, obj.inputs))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.contactOpt, obj.contactOpt))
                            {
                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<SensingPolicy>>(this.sensingOpt, obj.sensingOpt);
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
        /// Overrides Object.Equals so that .NET collections use value equality. A null or an object
        /// of another type gives false.
        /// </summary>
        public override sealed bool Equals(object obj)
        {
            ParsedIoSummary a = obj as ParsedIoSummary;
            if (a != null)
            {
                return this.Equals(a);
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Record for one declared API entry: a required name, optional type name, shortcut reference,
    /// command reference and status expression, and a reset flag. Ordering compares the name here
    /// and leaves the other fields to AstComparison.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ApiDecl : IEquatable<ApiDecl>, IStructuralEquatable, IComparable<ApiDecl>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> typeNameOpt;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> shortcutRef;

        /// <summary>
        /// The only non-optional value field besides the name. Equality and hashing compare it
        /// directly, as 1 or 0.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool isReset;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> commandRef;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> statusExprOpt;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Name
        {
            [DebuggerNonUserCode]
            get
            {
                return this.name;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpOption<string> TypeNameOpt
        {
            [DebuggerNonUserCode]
            get
            {
                return this.typeNameOpt;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpOption<string> ShortcutRef
        {
            [DebuggerNonUserCode]
            get
            {
                return this.shortcutRef;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public bool IsReset
        {
            [DebuggerNonUserCode]
            get
            {
                return this.isReset;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public FSharpOption<string> CommandRef
        {
            [DebuggerNonUserCode]
            get
            {
                return this.commandRef;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public FSharpOption<string> StatusExprOpt
        {
            [DebuggerNonUserCode]
            get
            {
                return this.statusExprOpt;
            }
        }

        /// <summary>
        /// Stores all six arguments as given. A null name is allowed through and is handled by the
        /// ordinal string methods used below.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ApiDecl))]
        public ApiDecl(string name, FSharpOption<string> typeNameOpt, FSharpOption<string> shortcutRef, bool isReset, FSharpOption<string> commandRef, FSharpOption<string> statusExprOpt)
        {
            this.name = name;
            this.typeNameOpt = typeNameOpt;
            this.shortcutRef = shortcutRef;
            this.isReset = isReset;
            this.commandRef = commandRef;
            this.statusExprOpt = statusExprOpt;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ApiDecl, string>>(new PrintfFormat<FSharpFunc<ApiDecl, string>, Unit, string, string, ApiDecl>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Compares names with string.CompareOrdinal. When the names are equal, it passes the
        /// remaining fields to AstComparison.CompareApiDeclRest with null as the third argument. A
        /// null argument sorts before any instance.
        /// </summary>
        public int CompareTo(ApiDecl obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int a; IComparer b = LanguagePrimitives.GenericComparer;
                    // Ordinal comparison uses UTF-16 code values and ignores culture, so "Zeta"
                    // sorts before "alpha" because 'Z' is 90 and 'a' is 97. A null name sorts
                    // before any non-null name. The result can be any magnitude, not only -1 or 1.
                    a = string.CompareOrdinal(this.name, obj.name);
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
                    }

                    // Reached only when the names are equal. The sign of the returned value
                    // decides the order.
                    return AstComparison.CompareApiDeclRest(this, obj, null);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (obj != null)
                {
                    return -1;
                }
                return 0;
            }
        }

        public int CompareTo(object obj)
        {
            return this.CompareTo((ApiDecl)obj);
        }

        /// <summary>
        /// Structural variant. It orders by name the same way, then hands the caller's comparer to
        /// AstComparison.CompareApiDeclRestWithComparer for the other fields.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            ApiDecl a = (ApiDecl)obj;
            if (this != null)
            {
                if ((ApiDecl)obj != null)
                {
                    // Names are still compared ordinally here, whatever comparer was passed in.
                    // The comparer only affects the fields handled after this point.
                    int b = string.CompareOrdinal(this.name, a.name);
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
                    }

                    // The comparer is passed first, followed by both records and null.
                    return AstComparison.CompareApiDeclRestWithComparer(comp, this, a, null);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if ((ApiDecl)obj != null)
                {
                    return -1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Mixes fields from statusExprOpt back to name with the same shift-and-add step as the
        /// other records. Reordering these lines changes every hash value.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int a = 0;
                a = -1640531527 + ((LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, this.statusExprOpt) + ((a << 6) + (a >> 2))));
                a = -1640531527 + ((LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, this.commandRef) + ((a << 6) + (a >> 2))));
                // The reset flag is added as 1 or 0. For example, with a = 0 before the step, true
                // gives the constant plus 1.
                a = -1640531527 + (((this.isReset ? 1 : 0) + ((a << 6) + (a >> 2))));
                a = -1640531527 + ((LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, this.shortcutRef) + ((a << 6) + (a >> 2))));
                a = -1640531527 + ((LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, this.typeNameOpt) + ((a << 6) + (a >> 2))));
                // The name uses string.GetHashCode, which matches the ordinal string.Equals used
                // for equality. A null name hashes as 0.
                a = -1640531527 + (((this.name == null ? 0 : this.name.GetHashCode()) + ((a << 6) + (a >> 2))));
                return a;
            }
            return 0;
        }

        /// <summary>
        /// Hash that matches Equals(ApiDecl), built through F#'s generic equality comparer.
        /// </summary>
        public override sealed int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks the name ordinally first, then typeNameOpt, shortcutRef, isReset, commandRef and
        /// statusExprOpt, and stops at the first difference. The comparer is applied to the option
        /// fields only.
        /// </summary>
        public bool Equals(ApiDecl obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Static string.Equals is ordinal and case-sensitive. Two null names count as
                    // equal.
                    if (string.Equals(this.name, obj.name))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.typeNameOpt, obj.typeNameOpt))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.shortcutRef, obj.shortcutRef))
                            {
                                // The flag is compared directly, after the two options before it
                                // and before the two that follow.
                                if (this.isReset == obj.isReset)
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.commandRef, obj.commandRef))
                                    {
                                        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.statusExprOpt, obj.statusExprOpt);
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
        /// Returns false for null or for an object of another type, since it uses "as" instead of a
        /// cast.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            ApiDecl a = obj as ApiDecl;
            if (a != null)
            {
                return this.Equals(a, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same field order as the comparer overload, with F# ER equality on the option fields.
        /// </summary>
        public bool Equals(ApiDecl obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.name, obj.name))
                    {
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.typeNameOpt, obj.typeNameOpt))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.shortcutRef, obj.shortcutRef))
                            {
                                if (this.isReset == obj.isReset)
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.commandRef, obj.commandRef))
                                    {
                                        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.statusExprOpt, obj.statusExprOpt);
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
        /// Object-level equality that .NET collections use. It sends matching instances to the
        /// typed Equals.
        /// </summary>
        public override sealed bool Equals(object obj)
        {
            ApiDecl a = obj as ApiDecl;
            if (a != null)
            {
                return this.Equals(a);
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Record for one interlock rule: a required expression string and an optional reason.
    /// Ordering, equality and hashing all look at the expression first and the reason second.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class InterlockDecl : IEquatable<InterlockDecl>, IStructuralEquatable, IComparable<InterlockDecl>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string expr;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> reasonOpt;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Expr
        {
            [DebuggerNonUserCode]
            get
            {
                return this.expr;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpOption<string> ReasonOpt
        {
            [DebuggerNonUserCode]
            get
            {
                return this.reasonOpt;
            }
        }

        /// <summary>
        /// Stores both values as given. A null expression is accepted and treated as the lowest
        /// value by ordinal comparison.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(InterlockDecl))]
        public InterlockDecl(string expr, FSharpOption<string> reasonOpt)
        {
            this.expr = expr;
            this.reasonOpt = reasonOpt;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<InterlockDecl, string>>(new PrintfFormat<FSharpFunc<InterlockDecl, string>, Unit, string, string, InterlockDecl>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by expression ordinally. When the expressions match, it orders by reason, with
        /// None before Some. A null argument sorts first, giving 1 here.
        /// </summary>
        public int CompareTo(InterlockDecl obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int a; IComparer b = LanguagePrimitives.GenericComparer;
                    // Case counts: "Door" and "door" differ, and "Door" sorts first because 'D' is
                    // 68 and 'd' is 100.
                    a = string.CompareOrdinal(this.expr, obj.expr);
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
                    }

                    // The reason only decides the order when the expressions are equal. Its result
                    // is returned as is.
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, this.reasonOpt, obj.reasonOpt);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (obj != null)
                {
                    return -1;
                }
                return 0;
            }
        }

        public int CompareTo(object obj)
        {
            return this.CompareTo((InterlockDecl)obj);
        }

        /// <summary>
        /// Structural variant. The expression is always compared ordinally, and only the reason
        /// goes through the given comparer.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            InterlockDecl a = (InterlockDecl)obj;
            if (this != null)
            {
                if ((InterlockDecl)obj != null)
                {
                    int b = string.CompareOrdinal(this.expr, a.expr);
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
                    }

                    // Option comparison through the caller's comparer, used to break ties between
                    // equal expressions.
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, this.reasonOpt, a.reasonOpt);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if ((InterlockDecl)obj != null)
                {
                    return -1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Two mixing steps, reason first and then expression. With a = 0, the first step gives the
        /// constant plus the reason's hash.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int a = 0;
                a = -1640531527 + ((LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, this.reasonOpt) + ((a << 6) + (a >> 2))));
                // A null expression adds 0 to the hash, matching string.Equals, which treats two
                // nulls as equal.
                a = -1640531527 + (((this.expr == null ? 0 : this.expr.GetHashCode()) + ((a << 6) + (a >> 2))));
                return a;
            }
            return 0;
        }

        public override sealed int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Equal when the expressions match ordinally and the reasons match under comp. A null
        /// argument gives false.
        /// </summary>
        public bool Equals(InterlockDecl obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.expr, obj.expr))
                    {
                        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.reasonOpt, obj.reasonOpt);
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
        /// Safe type test: returns false for null or a non-InterlockDecl object instead of
        /// throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            InterlockDecl a = obj as InterlockDecl;
            if (a != null)
            {
                return this.Equals(a, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks the expression with ordinal string.Equals, then the reason with F# ER equality.
        /// This is consistent with GetHashCode().
        /// </summary>
        public bool Equals(InterlockDecl obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.expr, obj.expr))
                    {
                        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.reasonOpt, obj.reasonOpt);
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
        /// Object-level override used by dictionaries and sets. It sends InterlockDecl arguments to
        /// the typed Equals and returns false for anything else.
        /// </summary>
        public override sealed bool Equals(object obj)
        {
            InterlockDecl a = obj as InterlockDecl;
            if (a != null)
            {
                return this.Equals(a);
            }
            else
            {
                return false;
            }
        }
    }
}
