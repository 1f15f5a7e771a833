/*
 * Immutable record types for a code generator. VendorGlobalSym holds one global tag: name, data
 * type, address binding, initial value, comment, HMI flag, HMI access and category, and a
 * physical-output flag. VendorPinDecl holds a pin's name, data type, initial value and comment.
 * Both types are marked as F# record types and have structural equality, hashing and ordering, so
 * instances can serve as set or dictionary keys and be sorted. Neither type holds shared or
 * mutable state; every value is fixed when the constructor runs.
 */
namespace Melronor.Codegen
{
    /// <summary>
    /// A global tag record with nine fields. Equality and hashing cover all nine fields. Ordering
    /// compares the first four fields here and hands any tie to PlcExportCache.VendorComparers.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class VendorGlobalSym : global::System.IEquatable<global::Melronor.Codegen.VendorGlobalSym>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Codegen.VendorGlobalSym>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Each field is readonly and assigned only in the constructor, and is hidden from the
        /// debugger so that only the public properties show there.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string tagName;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string tagDataType;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Melronor.Codegen.VendorAddressBinding tagBinding;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string tagInitValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string tagComment;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly bool tagIsHmi;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string tagHmiAccess;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string tagHmiCategory;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly bool tagIsPhysicalOutput;

        /// <summary>
        /// Stores the arguments as given, with no null or format checks. Null strings are tolerated
        /// by Equals and the hash, and CompareOrdinal sorts null before any string.
        /// DynamicDependency keeps these fields and properties from being trimmed, which the
        /// reflection-based %+A formatting in ToString depends on.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Codegen.VendorGlobalSym))]
        public VendorGlobalSym(string name, string dataType, global::Melronor.Codegen.VendorAddressBinding binding, string initValue, string comment, bool isHmiTag, string hmiAccess, string hmiCategory, bool isPhysicalOutput)
        {
            this.tagName = name;
            this.tagDataType = dataType;
            this.tagBinding = binding;
            this.tagInitValue = initValue;
            this.tagComment = comment;
            this.tagIsHmi = isHmiTag;
            this.tagHmiAccess = hmiAccess;
            this.tagHmiCategory = hmiCategory;
            this.tagIsPhysicalOutput = isPhysicalOutput;
        }

        /// <summary>
        /// The Field index (0 to 8) gives each property's position in the record and matches the
        /// constructor parameter order; F# reflection and %+A printing list the fields in this
        /// order.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string Name
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.tagName;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string DataType
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.tagDataType;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public global::Melronor.Codegen.VendorAddressBinding Binding
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.tagBinding;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public string InitValue
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.tagInitValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public string Comment
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.tagComment;
            }
        }

        /// <summary>
        /// True when the tag is flagged for HMI use; compared by Equals and hashed, but not in the
        /// ordering done in this class.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public bool IsHmiTag
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.tagIsHmi;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
        public string HmiAccess
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.tagHmiAccess;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
        public string HmiCategory
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.tagHmiCategory;
            }
        }

        /// <summary>
        /// The last field in record order, and therefore the first value folded into the hash.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
        public bool IsPhysicalOutput
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.tagIsPhysicalOutput;
            }
        }

        /// <summary>
        /// %+A prints the record through F# reflection with field names, in the form { Name = ...;
        /// DataType = ...; ... }. That is far slower than the getters, so it suits diagnostics
        /// rather than hot paths.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.VendorGlobalSym, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.VendorGlobalSym, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Codegen.VendorGlobalSym>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by Name, then DataType, then Binding, then InitValue, and returns the first
        /// nonzero result. For example, Name "A" against "B" gives a negative result and no later
        /// field is read. A full tie is settled by CompareGlobalSyms. A null argument gives 1, so
        /// any instance sorts after null.
        /// </summary>
        public int CompareTo(global::Melronor.Codegen.VendorGlobalSym obj)
        {
            if (this == null)
                return (obj == null) ? 0 : -1;
            if (obj != null)
            {
                int num;
                // The F# generic comparer is fetched up front and used only for the Binding
                // comparison.
                var valOpt = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                // CompareOrdinal compares UTF-16 code units, not culture order, so "Z" (90) sorts
                // before "a" (97) and "Tag10" before "Tag2".
                num = string.CompareOrdinal(this.tagName, obj.tagName);
                if (num != 0)
                    return num;
                int num2 = string.CompareOrdinal(this.tagDataType, obj.tagDataType);
                if (num2 != 0)
                    return num2;
                // Binding is compared through its structural CompareTo with the generic comparer,
                // boxed to object to fit that signature.
                int num3 = this.tagBinding.CompareTo((object)obj.tagBinding, valOpt);
                if (num3 != 0)
                    return num3;
                int num4 = string.CompareOrdinal(this.tagInitValue, obj.tagInitValue);
                if (num4 != 0)
                    return num4;
                // Comment, IsHmiTag, HmiAccess, HmiCategory and IsPhysicalOutput are not compared
                // in this method; this call's result is returned unchanged as the final answer.
                return global::PlcExportCache.VendorComparers.CompareGlobalSyms(this, obj, null);
            }
            return 1;
        }

        /// <summary>
        /// The cast throws InvalidCastException for any object that is not a VendorGlobalSym. A
        /// null argument casts to null and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((global::Melronor.Codegen.VendorGlobalSym)obj);
        }

        /// <summary>
        /// Structural comparison: the caller's comparer goes to the Binding comparison, and a tie
        /// after the first four fields goes to CompareGlobalSymsOrdinal, not to the
        /// CompareGlobalSyms used by the typed overload.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            // The cast runs before any null test, so a wrongly typed argument throws at once.
            global::Melronor.Codegen.VendorGlobalSym rhs = (global::Melronor.Codegen.VendorGlobalSym)obj;
            if (this == null)
                return ((object)((global::Melronor.Codegen.VendorGlobalSym)obj) == null) ? 0 : -1;
            if ((global::Melronor.Codegen.VendorGlobalSym)obj != null)
            {
                int num = string.CompareOrdinal(this.tagName, rhs.tagName);
                if (num != 0)
                    return num;
                int num2 = string.CompareOrdinal(this.tagDataType, rhs.tagDataType);
                if (num2 != 0)
                    return num2;
                int num3 = this.tagBinding.CompareTo((object)rhs.tagBinding, comp);
                if (num3 != 0)
                    return num3;
                int num4 = string.CompareOrdinal(this.tagInitValue, rhs.tagInitValue);
                if (num4 != 0)
                    return num4;
                return global::PlcExportCache.VendorComparers.CompareGlobalSymsOrdinal(this, rhs, null);
            }
            return 1;
        }

        /// <summary>
        /// Folds all nine fields into one int in reverse declaration order, starting from 0. Each
        /// step adds the field hash to (num &lt;&lt; 6) + (num &gt;&gt; 2) and then adds
        /// -1640531527. For example, IsPhysicalOutput true gives -1640531527 + (1 + 0 + 0) =
        /// -1640531526 after the first step. Every field that Equals compares is included, so
        /// records equal under Equals give equal hashes.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                // Booleans contribute 1 or 0; >> on int is an arithmetic shift, so a negative
                // running value keeps its sign bit.
                num = -1640531527 + ((this.tagIsPhysicalOutput ? 1 : 0) + ((num << 6) + (num >> 2)));
                string str = this.tagHmiCategory;
                // A null string contributes 0. Strings use their own GetHashCode and ignore comp,
                // and in .NET Core that value differs between process runs, so a hash from this
                // method should not be stored across runs.
                num = -1640531527 + ((object.ReferenceEquals(str, null) ? 0 : str.GetHashCode()) + ((num << 6) + (num >> 2)));
                str = this.tagHmiAccess;
                num = -1640531527 + ((object.ReferenceEquals(str, null) ? 0 : str.GetHashCode()) + ((num << 6) + (num >> 2)));
                num = -1640531527 + ((this.tagIsHmi ? 1 : 0) + ((num << 6) + (num >> 2)));
                str = this.tagComment;
                num = -1640531527 + ((object.ReferenceEquals(str, null) ? 0 : str.GetHashCode()) + ((num << 6) + (num >> 2)));
                str = this.tagInitValue;
                num = -1640531527 + ((object.ReferenceEquals(str, null) ? 0 : str.GetHashCode()) + ((num << 6) + (num >> 2)));
                // Only the Binding field receives the caller's comparer.
                num = -1640531527 + (this.tagBinding.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                str = this.tagDataType;
                num = -1640531527 + ((object.ReferenceEquals(str, null) ? 0 : str.GetHashCode()) + ((num << 6) + (num >> 2)));
                str = this.tagName;
                num = -1640531527 + ((object.ReferenceEquals(str, null) ? 0 : str.GetHashCode()) + ((num << 6) + (num >> 2)));
                return num;
            }
            return 0;
        }

        /// <summary>
        /// Uses the F# generic equality comparer, so it agrees with the structural overload used by
        /// F# collections.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks the fields in declaration order and stops at the first mismatch. Strings use
        /// string.Equals, which is ordinal and case-sensitive, so "Out1" and "out1" differ. comp is
        /// passed only to the Binding comparison. A null argument gives false.
        /// </summary>
        public bool Equals(global::Melronor.Codegen.VendorGlobalSym obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.tagName, obj.tagName))
                    {
                        if (string.Equals(this.tagDataType, obj.tagDataType))
                        {
                            if (this.tagBinding.Equals(obj.tagBinding, comp))
                            {
                                if (string.Equals(this.tagInitValue, obj.tagInitValue))
                                {
                                    if (string.Equals(this.tagComment, obj.tagComment))
                                    {
                                        if (this.tagIsHmi == obj.tagIsHmi)
                                        {
                                            if (string.Equals(this.tagHmiAccess, obj.tagHmiAccess))
                                            {
                                                if (string.Equals(this.tagHmiCategory, obj.tagHmiCategory))
                                                {
                                                    return this.tagIsPhysicalOutput == obj.tagIsPhysicalOutput;
                                                }
                                                return false;
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            else
            {
                return obj == null;
            }
        }

        /// <summary>
        /// Any argument that is null or not a VendorGlobalSym gives false instead of throwing,
        /// unlike the CompareTo overloads.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            global::Melronor.Codegen.VendorGlobalSym higherPriority = this;
            global::Melronor.Codegen.VendorGlobalSym vendorGlobalSym = obj as global::Melronor.Codegen.VendorGlobalSym;
            if (vendorGlobalSym != null)
            {
                return higherPriority.Equals(vendorGlobalSym, comp);
            }
            return false;
        }

        /// <summary>
        /// Same field-by-field check as the structural overload, except that Binding is compared
        /// with its own parameterless Equals.
        /// </summary>
        public bool Equals(global::Melronor.Codegen.VendorGlobalSym obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.tagName, obj.tagName))
                    {
                        if (string.Equals(this.tagDataType, obj.tagDataType))
                        {
                            if (this.tagBinding.Equals(obj.tagBinding))
                            {
                                if (string.Equals(this.tagInitValue, obj.tagInitValue))
                                {
                                    if (string.Equals(this.tagComment, obj.tagComment))
                                    {
                                        if (this.tagIsHmi == obj.tagIsHmi)
                                        {
                                            if (string.Equals(this.tagHmiAccess, obj.tagHmiAccess))
                                            {
                                                if (string.Equals(this.tagHmiCategory, obj.tagHmiCategory))
                                                {
                                                    return this.tagIsPhysicalOutput == obj.tagIsPhysicalOutput;
                                                }
                                                return false;
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            else
            {
                return obj == null;
            }
        }

        /// <summary>
        /// Null or another type gives false; otherwise the typed Equals decides.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            global::Melronor.Codegen.VendorGlobalSym right = obj as global::Melronor.Codegen.VendorGlobalSym;
            if (right != null)
            {
                return this.Equals(right);
            }
            return false;
        }
    }

    /// <summary>
    /// A pin record of four strings. Unlike VendorGlobalSym, all four fields take part in ordering,
    /// equality and hashing here, with no outside comparer involved.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class VendorPinDecl : global::System.IEquatable<global::Melronor.Codegen.VendorPinDecl>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Codegen.VendorPinDecl>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Readonly fields set once by the constructor and exposed only through the getters below.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string pinName;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string pinDataType;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string pinInitValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string pinComment;

        /// <summary>
        /// Stores the four strings without checks. DynamicDependency keeps the members the %+A
        /// formatter reads by reflection.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Codegen.VendorPinDecl))]
        public VendorPinDecl(string name, string dataType, string initValue, string comment)
        {
            this.pinName = name;
            this.pinDataType = dataType;
            this.pinInitValue = initValue;
            this.pinComment = comment;
        }

        /// <summary>
        /// Field indices 0 to 3 fix the record order that F# reflection and printing use.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string Name
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.pinName;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string DataType
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.pinDataType;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public string InitValue
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.pinInitValue;
            }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public string Comment
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.pinComment;
            }
        }

        /// <summary>
        /// Prints the record with field names through %+A; this is reflection-based and suited to
        /// diagnostics.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.VendorPinDecl, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.VendorPinDecl, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Codegen.VendorPinDecl>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders ordinally by Name, then DataType, then InitValue, then Comment. For example, pins
        /// ("X1","BOOL",null,"a") and ("X1","BOOL","FALSE","a") tie on the first two fields, and
        /// the null InitValue sorts first, giving a negative result. A null argument gives 1.
        /// </summary>
        public int CompareTo(global::Melronor.Codegen.VendorPinDecl obj)
        {
            if (this == null)
                return (obj == null) ? 0 : -1;
            if (obj != null)
            {
                int num;
                num = string.CompareOrdinal(this.pinName, obj.pinName);
                if (num != 0)
                    return num;
                int num2 = string.CompareOrdinal(this.pinDataType, obj.pinDataType);
                if (num2 != 0)
                    return num2;
                int num3 = string.CompareOrdinal(this.pinInitValue, obj.pinInitValue);
                if (num3 != 0)
                    return num3;
                return string.CompareOrdinal(this.pinComment, obj.pinComment);
            }
            return 1;
        }

        /// <summary>
        /// Casts and delegates. A non-VendorPinDecl argument throws InvalidCastException.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((global::Melronor.Codegen.VendorPinDecl)obj);
        }

        /// <summary>
        /// comp is never consulted, because every field is a string compared ordinally, so this
        /// gives the same result as the typed CompareTo.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            // The cast runs before the null checks, so a wrong type throws here.
            global::Melronor.Codegen.VendorPinDecl rhs = (global::Melronor.Codegen.VendorPinDecl)obj;
            if (this == null)
                return ((object)((global::Melronor.Codegen.VendorPinDecl)obj) == null) ? 0 : -1;
            if ((global::Melronor.Codegen.VendorPinDecl)obj != null)
            {
                int num = string.CompareOrdinal(this.pinName, rhs.pinName);
                if (num != 0)
                    return num;
                int num2 = string.CompareOrdinal(this.pinDataType, rhs.pinDataType);
                if (num2 != 0)
                    return num2;
                int num3 = string.CompareOrdinal(this.pinInitValue, rhs.pinInitValue);
                if (num3 != 0)
                    return num3;
                return string.CompareOrdinal(this.pinComment, rhs.pinComment);
            }
            return 1;
        }

        /// <summary>
        /// Folds Comment, InitValue, DataType and Name, in that order, using the same step as
        /// VendorGlobalSym. Null strings contribute 0, so a pin with all four fields null still
        /// gets a nonzero hash, -1640531527 after the first step. comp is ignored.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                string str = this.pinComment;
                num = -1640531527 + ((object.ReferenceEquals(str, null) ? 0 : str.GetHashCode()) + ((num << 6) + (num >> 2)));
                str = this.pinInitValue;
                num = -1640531527 + ((object.ReferenceEquals(str, null) ? 0 : str.GetHashCode()) + ((num << 6) + (num >> 2)));
                str = this.pinDataType;
                num = -1640531527 + ((object.ReferenceEquals(str, null) ? 0 : str.GetHashCode()) + ((num << 6) + (num >> 2)));
                str = this.pinName;
                num = -1640531527 + ((object.ReferenceEquals(str, null) ? 0 : str.GetHashCode()) + ((num << 6) + (num >> 2)));
                return num;
            }
            return 0;
        }

        /// <summary>
        /// Routes through the structural overload with the F# generic equality comparer.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison of all four fields, stopping at the first difference;
        /// comp is unused because there are no nested structural fields.
        /// </summary>
        public bool Equals(global::Melronor.Codegen.VendorPinDecl obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.pinName, obj.pinName))
                    {
                        if (string.Equals(this.pinDataType, obj.pinDataType))
                        {
                            if (string.Equals(this.pinInitValue, obj.pinInitValue))
                            {
                                return string.Equals(this.pinComment, obj.pinComment);
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            else
            {
                return obj == null;
            }
        }

        /// <summary>
        /// A null or differently typed argument gives false.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            global::Melronor.Codegen.VendorPinDecl higherPriority = this;
            global::Melronor.Codegen.VendorPinDecl vendorPinDecl = obj as global::Melronor.Codegen.VendorPinDecl;
            if (vendorPinDecl != null)
            {
                return higherPriority.Equals(vendorPinDecl, comp);
            }
            return false;
        }

        /// <summary>
        /// Same check as the structural overload; two pins are equal only when all four strings
        /// match exactly or are both null.
        /// </summary>
        public bool Equals(global::Melronor.Codegen.VendorPinDecl obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(this.pinName, obj.pinName))
                    {
                        if (string.Equals(this.pinDataType, obj.pinDataType))
                        {
                            if (string.Equals(this.pinInitValue, obj.pinInitValue))
                            {
                                return string.Equals(this.pinComment, obj.pinComment);
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            else
            {
                return obj == null;
            }
        }

        /// <summary>
        /// Null or another type gives false; otherwise the typed Equals decides.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            global::Melronor.Codegen.VendorPinDecl right = obj as global::Melronor.Codegen.VendorPinDecl;
            if (right != null)
            {
                return this.Equals(right);
            }
            return false;
        }
    }
}
