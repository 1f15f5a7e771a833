/*
 * Models an IEC 61131-3 run-time value as thirteen cases: one shared undefined instance and twelve
 * nested subclasses, each wrapping a single boolean, signed or unsigned integer, float or string.
 * Code outside this assembly can get instances only from the static UndefinedValue property and
 * the New* factories, because every constructor is internal. Callers then tell the cases apart
 * with the Is* properties or Tag, and read the payload through the subclass Item property. The
 * integer tag stored in the base class drives ordering and equality: values of different cases
 * differ by tag alone, and values of the same case go to a shared fieldwise helper. Debugger text
 * and ToString use F# printf formatting, and each case has a proxy class that exposes its payload
 * in the debugger.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.PlcCore
{
    /// <summary>
    /// Run-time value specification as per IEC 61131-3. Bit strings (BYTE, WORD, DWORD
    /// and LWORD) are not considered separate types here. They are simply unsigned integers.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public class ValueSpec : IEquatable<ValueSpec>, IStructuralEquatable, IComparable<ValueSpec>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Discriminant identifying the union case.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// Cached singleton instance for the <c>UndefinedValue</c> case.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly ValueSpec _unique_UndefinedValue = new ValueSpec(0);

        /// <summary>
        /// Every case comes through this constructor. Each nested case class passes its fixed
        /// number, and the undefined singleton is built with 0, so the tag alone decides what Is*,
        /// Tag, CompareTo and Equals see. The DynamicDependency attribute tells the .NET trimmer to
        /// keep ValueSpec's fields, nested types and properties.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                                                                            global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields |
                                                                            global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes |
                                                                            global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes |
                                                                            global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                                                                            global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
                                                                            typeof(ValueSpec))]
        [DebuggerNonUserCode]
        internal ValueSpec(int _tag) {
            // The field is readonly, so an instance never changes case after it is built. Tags 0
            // to 12 are the ones the Is* properties recognise.
            this._tag = _tag;
        }

        /// <summary>
        /// Represents an uninitialized or otherwise undefined value.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static ValueSpec UndefinedValue
        {
            // This case has no payload, so it has no factory. The single instance created in the
            // static field initializer is handed out instead.
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            [DebuggerNonUserCode]
            get
            {
                // Every read returns the same object, so two reads of UndefinedValue are equal
                // even by reference.
                return _unique_UndefinedValue;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is the <c>UndefinedValue</c> case.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsUndefinedValue
        {
            // Tag 0 is the lowest tag, so in CompareTo the undefined value sorts before every
            // other case. For example, against a BoolValue the result is 0 - 1 = -1.
            [DebuggerNonUserCode]
            get { return _tag == 0; }
        }

        /// <summary>
        /// Constructs a <c>BoolValue</c> by using <see cref="Melronor.PlcReverse.PlcCore.ValueSpec.NewBoolValue"/>.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        public static ValueSpec NewBoolValue(bool item)
        {
            // Each call allocates a new BoolValue carrying tag 1. Unlike the undefined case
            // nothing is cached, so two calls with true give two distinct objects, and whether
            // they count as equal is up to the structural Equals.
            return new ValueSpec.BoolValue(item);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is the <c>BoolValue</c> case.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsBoolValue
        {
            // Tag 1 places BOOL values right after the undefined value and before every numeric
            // case when sorting.
            [DebuggerNonUserCode]
            get { return _tag == 1; }
        }

        /// <summary>
        /// Constructs an <c>Int8Value</c> by using <see cref="Melronor.PlcReverse.PlcCore.ValueSpec.NewInt8Value"/>.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        [DebuggerNonUserCode]
        public static ValueSpec NewInt8Value(sbyte item)
        {
            // The sbyte parameter limits the payload to -128 through 127, the range of IEC SINT.
            // Any wider number must be narrowed by the caller before it reaches this point.
            return new ValueSpec.Int8Value(item);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is the <c>Int8Value</c> case.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsInt8Value
        {
            // The check compares the tag rather than testing the runtime type, so it always agrees
            // with Tag and with the order CompareTo uses.
            [DebuggerNonUserCode]
            get { return _tag == 2; }
        }

        /// <summary>
        /// Constructs an <c>Int16Value</c> by using <see cref="Melronor.PlcReverse.PlcCore.ValueSpec.NewInt16Value"/>.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        [DebuggerNonUserCode]
        public static ValueSpec NewInt16Value(short item)
        {
            // The payload is a short, holding -32768 through 32767, the range of IEC INT.
            return new ValueSpec.Int16Value(item);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is the <c>Int16Value</c> case.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsInt16Value
        {
            // Cases never compare by their numbers. Int16Value(-5) against Int8Value(100) has tags
            // 3 and 2, so CompareTo returns 3 - 2 = 1, and the 16-bit value sorts after the 8-bit
            // one.
            [DebuggerNonUserCode]
            get { return _tag == 3; }
        }

        /// <summary>
        /// Constructs an <c>Int32Value</c> by using <see cref="Melronor.PlcReverse.PlcCore.ValueSpec.NewInt32Value"/>.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
        [DebuggerNonUserCode]
        public static ValueSpec NewInt32Value(int item)
        {
            // The payload is an int, holding -2147483648 through 2147483647, the range of IEC
            // DINT.
            return new ValueSpec.Int32Value(item);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is the <c>Int32Value</c> case.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsInt32Value
        {
            // Tag 4. Comparing Int32Value(0) with Int64Value(0) returns 4 - 5 = -1, even though
            // both numbers are zero.
            [DebuggerNonUserCode]
            get { return _tag == 4; }
        }

        /// <summary>
        /// Constructs an <c>Int64Value</c> by using <see cref="Melronor.PlcReverse.PlcCore.ValueSpec.NewInt64Value"/>.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
        [DebuggerNonUserCode]
        public static ValueSpec NewInt64Value(long item)
        {
            // The payload is a long covering the full 64-bit signed range, as for IEC LINT.
            return new ValueSpec.Int64Value(item);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is the <c>Int64Value</c> case.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsInt64Value
        {
            // Tag 5 is the last of the signed integer cases, so every signed value sorts before
            // every unsigned one.
            [DebuggerNonUserCode]
            get { return _tag == 5; }
        }

        /// <summary>
        /// Constructs a <c>UInt8Value</c> by using <see cref="Melronor.PlcReverse.PlcCore.ValueSpec.NewUInt8Value"/>.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
        [DebuggerNonUserCode]
        public static ValueSpec NewUInt8Value(byte item)
        {
            // The payload is a byte, 0 through 255. Because bit strings are folded into the
            // unsigned cases, both an IEC BYTE and a USINT arrive here.
            return new ValueSpec.UInt8Value(item);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is the <c>UInt8Value</c> case.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsUInt8Value
        {
            // Tag 6. Int64Value(-1) against UInt8Value(0) returns 5 - 6 = -1, so ordering follows
            // case first and value second.
            [DebuggerNonUserCode]
            get { return _tag == 6; }
        }

        /// <summary>
        /// Constructs a <c>UInt16Value</c> by using <see cref="Melronor.PlcReverse.PlcCore.ValueSpec.NewUInt16Value"/>.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
        [DebuggerNonUserCode]
        public static ValueSpec NewUInt16Value(ushort item)
        {
            // The payload is a ushort, 0 through 65535. IEC WORD and UINT both map to this case.
            return new ValueSpec.UInt16Value(item);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is the <c>UInt16Value</c> case.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsUInt16Value
        {
            // Tag 7 sits between the 8-bit and 32-bit unsigned cases.
            [DebuggerNonUserCode]
            get { return _tag == 7; }
        }

        /// <summary>
        /// Constructs a <c>UInt32Value</c> by using <see cref="Melronor.PlcReverse.PlcCore.ValueSpec.NewUInt32Value"/>.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 8)]
        [DebuggerNonUserCode]
        public static ValueSpec NewUInt32Value(uint item)
        {
            // The payload is a uint, 0 through 4294967295. IEC DWORD and UDINT both map to this
            // case.
            return new ValueSpec.UInt32Value(item);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is the <c>UInt32Value</c> case.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsUInt32Value
        {
            // Tag 8. A UInt32Value never equals an Int32Value holding the same number, because
            // their tags 8 and 4 differ.
            [DebuggerNonUserCode]
            get { return _tag == 8; }
        }

        /// <summary>
        /// Constructs a <c>UInt64Value</c> by using <see cref="Melronor.PlcReverse.PlcCore.ValueSpec.NewUInt64Value"/>.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 9)]
        [DebuggerNonUserCode]
        public static ValueSpec NewUInt64Value(ulong item)
        {
            // The payload is a ulong, 0 through 18446744073709551615. IEC LWORD and ULINT both map
            // to this case.
            return new ValueSpec.UInt64Value(item);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is the <c>UInt64Value</c> case.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsUInt64Value
        {
            // Tag 9 is the last integer case. Both floating-point cases and the string case sort
            // after it.
            [DebuggerNonUserCode]
            get { return _tag == 9; }
        }

        /// <summary>
        /// Constructs a <c>Float32Value</c> by using <see cref="Melronor.PlcReverse.PlcCore.ValueSpec.NewFloat32Value"/>.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 10)]
        [DebuggerNonUserCode]
        public static ValueSpec NewFloat32Value(float item)
        {
            // The payload is a 32-bit float, as for IEC REAL, and may hold NaN or infinities
            // because nothing here checks the value.
            return new ValueSpec.Float32Value(item);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is the <c>Float32Value</c> case.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsFloat32Value
        {
            // Tag 10. Float32Value and Float64Value are separate cases, so Float32Value(1.5f) and
            // Float64Value(1.5) are never equal.
            [DebuggerNonUserCode]
            get { return _tag == 10; }
        }

        /// <summary>
        /// Constructs a <c>Float64Value</c> by using <see cref="Melronor.PlcReverse.PlcCore.ValueSpec.NewFloat64Value"/>.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 11)]
        [DebuggerNonUserCode]
        public static ValueSpec NewFloat64Value(double item)
        {
            // The payload is a 64-bit double, as for IEC LREAL. Like the 32-bit case, it accepts
            // any double without checks.
            return new ValueSpec.Float64Value(item);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is the <c>Float64Value</c> case.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsFloat64Value
        {
            // Tag 11. CompareTo puts every Float64Value before any StringValue, because 11 - 12 =
            // -1.
            [DebuggerNonUserCode]
            get { return _tag == 11; }
        }

        /// <summary>
        /// Constructs a <c>StringValue</c> by using <see cref="Melronor.PlcReverse.PlcCore.ValueSpec.NewStringValue"/>.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 12)]
        [DebuggerNonUserCode]
        public static ValueSpec NewStringValue(string item)
        {
            // The string reference is stored as given. Nothing here checks for null or limits the
            // length, so a null argument yields a StringValue whose Item is null.
            return new ValueSpec.StringValue(item);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is the <c>StringValue</c> case.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsStringValue
        {
            // Tag 12 is the highest tag, so strings sort after every other case.
            [DebuggerNonUserCode]
            get { return _tag == 12; }
        }

        /// <summary>
        /// Gets the tag value identifying the union case.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            // Returns the raw tag, 0 through 12. Switching on it is an alternative to the chain of
            // Is* checks. The numbers match the union case indices in the CompilationMapping
            // attributes on the factories.
            [DebuggerNonUserCode]
            get { return _tag; }
        }

        /// <summary>
        /// The DebuggerDisplay attribute on this class and on every case class calls this method.
        /// It builds an F# format from the structured %A specifier with extra flags, applies it to
        /// this instance, and returns the resulting text as an object.
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<ValueSpec, string>, Unit, string, string, string>(
                    "%+0.8A"))
                .Invoke(this);
        }

        /// <summary>
        /// Formats this instance as a string using the <c>%+A</c> format.
        /// </summary>
        public override string ToString()
        {
            // Uses the %+A specifier without the 0.8 flags that the debugger text adds. A new
            // format object is built on every call.
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<ValueSpec, string>, Unit, string, string, ValueSpec>(
                    "%+A"))
                .Invoke(this);
        }

        /// <summary>
        /// Compares two <c>ValueSpec</c> values using structural comparison.
        /// First compares tags, then compares field values if tags are equal.
        /// </summary>
        public int CompareTo(ValueSpec obj)
        {
            // Null sorts below any instance. A non-null receiver against a null argument gives 1,
            // a null receiver gives -1 against an instance, and two nulls give 0.
            if ((object)this != null)
            {
                if (obj != null)
                {
                    // The tags are read first so that different cases are ordered without looking
                    // at their payloads.
                    int thisTag = _tag;
                    int objTag = obj._tag;
                    if (thisTag == objTag)
                        return global::Patterns.ComparisonHelpers.FieldwiseCompare(null, this, obj);
                    // Subtracting gives the sign of the tag order. With tags 0 to 12 the
                    // difference stays between -12 and 12, so it cannot overflow. Example:
                    // Float64Value (11) against StringValue (12) yields -1.
                    return thisTag - objTag;
                }
                return 1;
            }
            if (obj != null) { return -1; }
            return 0;
        }

        /// <summary>
        /// Compares two <c>ValueSpec</c> values using structural comparison.
        /// First compares tags, then compares field values if tags are equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException when the object is non-null and of another
            // type. A null argument casts to null, and the typed overload then returns 1.
            return CompareTo((ValueSpec)obj);
        }

        /// <summary>
        /// Compares two <c>ValueSpec</c> values using the given comparer.
        /// First compares tags, then compares field values if tags are equal.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // Like the non-generic overload, this cast throws for a non-null object that is not a
            // ValueSpec, and treats null as sorting below this instance.
            ValueSpec other = (ValueSpec)obj;
            if ((object)this != null)
            {
                if (other != null)
                {
                    int thisTag = _tag;
                    int otherTag = other._tag;
                    // The comparer reaches the helper only when both values are the same case.
                    // Different cases return the tag difference, and the comparer is never
                    // consulted.
                    if (thisTag == otherTag)
                        return global::Patterns.ComparisonHelpers.FieldwiseCompare(comp, this, other);
                    return thisTag - otherTag;
                }
                return 1;
            }
            if (other != null) { return -1; }
            return 0;
        }

        /// <summary>
        /// Gets the hash code for this instance using structural hashing.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            // A null receiver hashes to 0. Otherwise the helper computes the hash from the
            // instance's fields using the comparer passed in.
            if ((object)this == null) { return 0; }
            return global::Patterns.ComparisonHelpers.FieldwiseHash(comp, this);
        }

        /// <summary>
        /// Gets the hash code using structural hashing with the default comparer.
        /// </summary>
        public sealed override int GetHashCode()
        {
            // The parameterless hash uses F#'s generic equality comparer. The method is sealed, so
            // no case class can replace it, and every case hashes through the same helper.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares two objects for structural equality using the given comparer.
        /// </summary>
        public bool Equals(ValueSpec obj, IEqualityComparer comp)
        {
            // Values with different tags are unequal before any field is looked at. Int32Value(1)
            // and UInt32Value(1) are therefore unequal even though both hold 1.
            if ((object)this != null)
            {
                if (obj != null)
                {
                    int thisTag = _tag;
                    int objTag = obj._tag;
                    if (thisTag == objTag)
                        return global::Patterns.ComparisonHelpers.FieldwiseEquals(null, this, obj);
                    return false;
                }
                return false;
            }
            // A null receiver equals only a null argument.
            return obj == null;
        }

        /// <summary>
        /// Compares two objects for structural equality using the given comparer.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            ValueSpec thisTypedRef = this;
            // The as cast gives null for anything that is not a ValueSpec, so unrelated objects
            // return false instead of throwing, unlike CompareTo(object).
            ValueSpec objTypedRef = obj as ValueSpec;
            return objTypedRef != null && thisTypedRef.Equals(objTypedRef, comp);
        }

        /// <summary>
        /// Checks whether this instance is equal to another <c>ValueSpec</c> using structural equality.
        /// </summary>
        public bool Equals(ValueSpec obj)
        {
            // This is the IEquatable overload that generic collections call. It applies the same
            // tag check as the comparer overload before any fields are examined.
            if ((object)this != null)
            {
                if (obj != null)
                {
                    int thisTag = _tag;
                    int objTag = obj._tag;
                    if (thisTag == objTag)
                        return global::Patterns.ComparisonHelpers.FieldwiseEquals(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityERComparer, this, obj);
                    return false;
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Determines whether this instance is structurally equal to an object.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            // The method is sealed and uses as rather than a cast, so every case shares this path
            // and a non-ValueSpec argument returns false.
            ValueSpec objTypedRef = obj as ValueSpec;
            return objTypedRef != null && Equals(objTypedRef);
        }

        /// <summary>
        /// Boolean value.
        /// </summary>
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(BoolValueDebugView))]
        [Serializable]
        public class BoolValue : ValueSpec
        {
            /// <summary>
            /// Passes tag 1 to the base, which is what makes IsBoolValue true and places the value
            /// in the order. The constructor is internal, so outside code must use NewBoolValue.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            internal BoolValue(bool item) : base(1)
            {
                // The readonly field is set once here, so a BoolValue cannot change after
                // construction.
                this.item = item;
            }

            /// <summary>
            /// Gets the underlying value of the <c>BoolValue</c> case.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public bool Item
            {
                // Returns the stored field. To reach it, callers first cast to BoolValue, usually
                // after checking IsBoolValue or Tag == 1.
                [DebuggerNonUserCode]
                get { return this.item; }
            }

            /// <summary>
            /// Internal storage for the underlying value.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal readonly bool item;
        }

        /// <summary>
        /// Signed 8-bit integer.
        /// </summary>
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(Int8ValueDebugView))]
        [Serializable]
        public class Int8Value : ValueSpec
        {
            /// <summary>
            /// Passes tag 2. The constructor is internal, so outside code creates this case with
            /// NewInt8Value.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            internal Int8Value(sbyte item) : base(2)
            {
                // Stored once, in a readonly field.
                this.item = item;
            }

            /// <summary>
            /// Gets the underlying value of the <c>Int8Value</c> case.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [DebuggerNonUserCode]
            public sbyte Item
            {
                // Returns the sbyte unchanged. Widening it for arithmetic is up to the caller.
                [DebuggerNonUserCode]
                get { return this.item; }
            }

            /// <summary>
            /// Internal storage for the underlying value.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal readonly sbyte item;
        }

        /// <summary>
        /// Signed 16-bit integer.
        /// </summary>
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(Int16ValueDebugView))]
        [Serializable]
        public class Int16Value : ValueSpec
        {
            /// <summary>
            /// Passes tag 3. Outside code reaches this constructor only through NewInt16Value.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            internal Int16Value(short item) : base(3)
            {
                // Stored once, in a readonly field.
                this.item = item;
            }

            /// <summary>
            /// Gets the underlying value of the <c>Int16Value</c> case.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
            [DebuggerNonUserCode]
            public short Item
            {
                // Returns the stored short. A cast to Int16Value is needed first, guarded by
                // IsInt16Value or Tag == 3.
                [DebuggerNonUserCode]
                get { return this.item; }
            }

            /// <summary>
            /// Internal storage for the underlying value.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal readonly short item;
        }

        /// <summary>
        /// Signed 32-bit integer.
        /// </summary>
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(Int32ValueDebugView))]
        [Serializable]
        public class Int32Value : ValueSpec
        {
            /// <summary>
            /// Passes tag 4. Outside code reaches this constructor only through NewInt32Value.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            internal Int32Value(int item) : base(4)
            {
                // Stored once, in a readonly field.
                this.item = item;
            }

            /// <summary>
            /// Gets the underlying value of the <c>Int32Value</c> case.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
            [DebuggerNonUserCode]
            public int Item
            {
                // Returns the stored int with no conversion.
                [DebuggerNonUserCode]
                get { return this.item; }
            }

            /// <summary>
            /// Internal storage for the underlying value.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal readonly int item;
        }

        /// <summary>
        /// Signed 64-bit integer.
        /// </summary>
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(Int64ValueDebugView))]
        [Serializable]
        public class Int64Value : ValueSpec
        {
            /// <summary>
            /// Passes tag 5. Outside code reaches this constructor only through NewInt64Value.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            internal Int64Value(long item) : base(5)
            {
                // Stored once, in a readonly field.
                this.item = item;
            }

            /// <summary>
            /// Gets the underlying value of the <c>Int64Value</c> case.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
            [DebuggerNonUserCode]
            public long Item
            {
                // Returns the stored long with no conversion.
                [DebuggerNonUserCode]
                get { return this.item; }
            }

            /// <summary>
            /// Internal storage for the underlying value.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal readonly long item;
        }

        /// <summary>
        /// Unsigned 8-bit integer.
        /// </summary>
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(UInt8ValueDebugView))]
        [Serializable]
        public class UInt8Value : ValueSpec
        {
            /// <summary>
            /// Passes tag 6. Outside code reaches this constructor only through NewUInt8Value.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            internal UInt8Value(byte item) : base(6)
            {
                // Stored once, in a readonly field.
                this.item = item;
            }

            /// <summary>
            /// Gets the underlying value of the <c>UInt8Value</c> case.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 6, 0)]
            [DebuggerNonUserCode]
            public byte Item
            {
                // Returns the stored byte. Whether it came from a BYTE or a USINT is not recorded.
                [DebuggerNonUserCode]
                get { return this.item; }
            }

            /// <summary>
            /// Internal storage for the underlying value.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal readonly byte item;
        }

        /// <summary>
        /// Unsigned 16-bit integer.
        /// </summary>
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(UInt16ValueDebugView))]
        [Serializable]
        public class UInt16Value : ValueSpec
        {
            /// <summary>
            /// Passes tag 7. Outside code reaches this constructor only through NewUInt16Value.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            internal UInt16Value(ushort item) : base(7)
            {
                // Stored once, in a readonly field.
                this.item = item;
            }

            /// <summary>
            /// Gets the underlying value of the <c>UInt16Value</c> case.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 7, 0)]
            [DebuggerNonUserCode]
            public ushort Item
            {
                // Returns the stored ushort. WORD and UINT values cannot be told apart here.
                [DebuggerNonUserCode]
                get { return this.item; }
            }

            /// <summary>
            /// Internal storage for the underlying value.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal readonly ushort item;
        }

        /// <summary>
        /// Unsigned 32-bit integer.
        /// </summary>
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(UInt32ValueDebugView))]
        [Serializable]
        public class UInt32Value : ValueSpec
        {
            /// <summary>
            /// Passes tag 8. Outside code reaches this constructor only through NewUInt32Value.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            internal UInt32Value(uint item) : base(8)
            {
                // Stored once, in a readonly field.
                this.item = item;
            }

            /// <summary>
            /// Gets the underlying value of the <c>UInt32Value</c> case.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 8, 0)]
            [DebuggerNonUserCode]
            public uint Item
            {
                // Returns the stored uint. DWORD and UDINT values cannot be told apart here.
                [DebuggerNonUserCode]
                get { return this.item; }
            }

            /// <summary>
            /// Internal storage for the underlying value.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal readonly uint item;
        }

        /// <summary>
        /// Unsigned 64-bit integer.
        /// </summary>
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(UInt64ValueDebugView))]
        [Serializable]
        public class UInt64Value : ValueSpec
        {
            /// <summary>
            /// Passes tag 9. Outside code reaches this constructor only through NewUInt64Value.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            internal UInt64Value(ulong item) : base(9)
            {
                // Stored once, in a readonly field.
                this.item = item;
            }

            /// <summary>
            /// Gets the underlying value of the <c>UInt64Value</c> case.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 9, 0)]
            [DebuggerNonUserCode]
            public ulong Item
            {
                // Returns the stored ulong. LWORD and ULINT values cannot be told apart here.
                [DebuggerNonUserCode]
                get { return this.item; }
            }

            /// <summary>
            /// Internal storage for the underlying value.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal readonly ulong item;
        }

        /// <summary>
        /// Single-precision floating point.
        /// </summary>
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(Float32ValueDebugView))]
        [Serializable]
        public class Float32Value : ValueSpec
        {
            /// <summary>
            /// Passes tag 10. Outside code reaches this constructor only through NewFloat32Value.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            internal Float32Value(float item) : base(10)
            {
                // Stored once, in a readonly field.
                this.item = item;
            }

            /// <summary>
            /// Gets the underlying value of the <c>Float32Value</c> case.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 10, 0)]
            [DebuggerNonUserCode]
            public float Item
            {
                // Returns the stored float unchanged, including NaN or infinity.
                [DebuggerNonUserCode]
                get { return this.item; }
            }

            /// <summary>
            /// Internal storage for the underlying value.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal readonly float item;
        }

        /// <summary>
        /// Double-precision floating point.
        /// </summary>
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(Float64ValueDebugView))]
        [Serializable]
        public class Float64Value : ValueSpec
        {
            /// <summary>
            /// Passes tag 11. Outside code reaches this constructor only through NewFloat64Value.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            internal Float64Value(double item) : base(11)
            {
                // Stored once, in a readonly field.
                this.item = item;
            }

            /// <summary>
            /// Gets the underlying value of the <c>Float64Value</c> case.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 11, 0)]
            [DebuggerNonUserCode]
            public double Item
            {
                // Returns the stored double unchanged, including NaN or infinity.
                [DebuggerNonUserCode]
                get { return this.item; }
            }

            /// <summary>
            /// Internal storage for the underlying value.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal readonly double item;
        }

        /// <summary>
        /// Character string.
        /// </summary>
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(StringValueDebugView))]
        [Serializable]
        public class StringValue : ValueSpec
        {
            /// <summary>
            /// Passes tag 12, the highest tag. Outside code reaches this constructor only through
            /// NewStringValue.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            internal StringValue(string item) : base(12)
            {
                // The field holds the caller's string reference, which may be null.
                this.item = item;
            }

            /// <summary>
            /// Gets the underlying value of the <c>StringValue</c> case.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 12, 0)]
            [DebuggerNonUserCode]
            public string Item
            {
                // Returns the stored reference, so callers must allow for null if NewStringValue
                // was given null.
                [DebuggerNonUserCode]
                get { return this.item; }
            }

            /// <summary>
            /// Internal storage for the underlying value.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal readonly string item;
        }

        /// <summary>
        /// Debugger proxy named by the DebuggerTypeProxy attribute on BoolValue. The debugger
        /// builds it around the instance being inspected and shows its public members instead of
        /// the raw fields.
        /// </summary>
        [SpecialName]
        internal class BoolValueDebugView
        {
            /// <summary>
            /// Hidden from the debugger, so only Item appears in the expanded view.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal ValueSpec.BoolValue _obj;

            /// <summary>
            /// The DynamicDependency attribute keeps ValueSpec members when trimming, just as on
            /// the case constructors.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            public BoolValueDebugView(ValueSpec.BoolValue obj)
            {
                // Holds a reference to the inspected instance, so the view reads the live object
                // rather than a snapshot.
                this._obj = obj;
            }

            /// <summary>
            /// Carries the same CompilationMapping field index as BoolValue.Item. Reading the
            /// internal field directly bypasses the property.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public bool Item
            {
                // A proxy built around null would throw NullReferenceException here. The debugger
                // passes the inspected instance.
                [DebuggerNonUserCode]
                get { return this._obj.item; }
            }
        }

        /// <summary>
        /// Debugger proxy for Int8Value, built by the debugger to show the sbyte payload as Item.
        /// </summary>
        [SpecialName]
        internal class Int8ValueDebugView
        {
            /// <summary>
            /// Hidden, so only Item is listed.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal ValueSpec.Int8Value _obj;

            /// <summary>
            /// Keeps ValueSpec members when trimming.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            public Int8ValueDebugView(ValueSpec.Int8Value obj)
            {
                // Holds a reference to the inspected instance, not a copy.
                this._obj = obj;
            }

            /// <summary>
            /// Mapped to case 2, field 0, matching Int8Value.Item.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [DebuggerNonUserCode]
            public sbyte Item
            {
                // Reads the internal sbyte field of the wrapped value.
                [DebuggerNonUserCode]
                get { return this._obj.item; }
            }
        }

        /// <summary>
        /// Debugger proxy for Int16Value, showing its short payload as Item.
        /// </summary>
        [SpecialName]
        internal class Int16ValueDebugView
        {
            /// <summary>
            /// Hidden, so only Item is listed.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal ValueSpec.Int16Value _obj;

            /// <summary>
            /// Keeps ValueSpec members when trimming.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            public Int16ValueDebugView(ValueSpec.Int16Value obj)
            {
                // Holds a reference to the inspected instance.
                this._obj = obj;
            }

            /// <summary>
            /// Mapped to case 3, field 0, matching Int16Value.Item.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
            [DebuggerNonUserCode]
            public short Item
            {
                // Reads the internal short field of the wrapped value.
                [DebuggerNonUserCode]
                get { return this._obj.item; }
            }
        }

        /// <summary>
        /// Debugger proxy for Int32Value, showing its int payload as Item.
        /// </summary>
        [SpecialName]
        internal class Int32ValueDebugView
        {
            /// <summary>
            /// Hidden, so only Item is listed.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal ValueSpec.Int32Value _obj;

            /// <summary>
            /// Keeps ValueSpec members when trimming.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            public Int32ValueDebugView(ValueSpec.Int32Value obj)
            {
                // Holds a reference to the inspected instance.
                this._obj = obj;
            }

            /// <summary>
            /// Mapped to case 4, field 0, matching Int32Value.Item.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
            [DebuggerNonUserCode]
            public int Item
            {
                // Reads the internal int field of the wrapped value.
                [DebuggerNonUserCode]
                get { return this._obj.item; }
            }
        }

        /// <summary>
        /// Debugger proxy for Int64Value, showing its long payload as Item.
        /// </summary>
        [SpecialName]
        internal class Int64ValueDebugView
        {
            /// <summary>
            /// Hidden, so only Item is listed.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal ValueSpec.Int64Value _obj;

            /// <summary>
            /// Keeps ValueSpec members when trimming.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            public Int64ValueDebugView(ValueSpec.Int64Value obj)
            {
                // Holds a reference to the inspected instance.
                this._obj = obj;
            }

            /// <summary>
            /// Mapped to case 5, field 0, matching Int64Value.Item.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
            [DebuggerNonUserCode]
            public long Item
            {
                // Reads the internal long field of the wrapped value.
                [DebuggerNonUserCode]
                get { return this._obj.item; }
            }
        }

        /// <summary>
        /// Debugger proxy for UInt8Value, showing its byte payload as Item.
        /// </summary>
        [SpecialName]
        internal class UInt8ValueDebugView
        {
            /// <summary>
            /// Hidden, so only Item is listed.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal ValueSpec.UInt8Value _obj;

            /// <summary>
            /// Keeps ValueSpec members when trimming.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            public UInt8ValueDebugView(ValueSpec.UInt8Value obj)
            {
                // Holds a reference to the inspected instance.
                this._obj = obj;
            }

            /// <summary>
            /// Mapped to case 6, field 0, matching UInt8Value.Item.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 6, 0)]
            [DebuggerNonUserCode]
            public byte Item
            {
                // Reads the internal byte field of the wrapped value.
                [DebuggerNonUserCode]
                get { return this._obj.item; }
            }
        }

        /// <summary>
        /// Debugger proxy for UInt16Value, showing its ushort payload as Item.
        /// </summary>
        [SpecialName]
        internal class UInt16ValueDebugView
        {
            /// <summary>
            /// Hidden, so only Item is listed.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal ValueSpec.UInt16Value _obj;

            /// <summary>
            /// Keeps ValueSpec members when trimming.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            public UInt16ValueDebugView(ValueSpec.UInt16Value obj)
            {
                // Holds a reference to the inspected instance.
                this._obj = obj;
            }

            /// <summary>
            /// Mapped to case 7, field 0, matching UInt16Value.Item.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 7, 0)]
            [DebuggerNonUserCode]
            public ushort Item
            {
                // Reads the internal ushort field of the wrapped value.
                [DebuggerNonUserCode]
                get { return this._obj.item; }
            }
        }

        /// <summary>
        /// Debugger proxy for UInt32Value, showing its uint payload as Item.
        /// </summary>
        [SpecialName]
        internal class UInt32ValueDebugView
        {
            /// <summary>
            /// Hidden, so only Item is listed.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal ValueSpec.UInt32Value _obj;

            /// <summary>
            /// Keeps ValueSpec members when trimming.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            public UInt32ValueDebugView(ValueSpec.UInt32Value obj)
            {
                // Holds a reference to the inspected instance.
                this._obj = obj;
            }

            /// <summary>
            /// Mapped to case 8, field 0, matching UInt32Value.Item.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 8, 0)]
            [DebuggerNonUserCode]
            public uint Item
            {
                // Reads the internal uint field of the wrapped value.
                [DebuggerNonUserCode]
                get { return this._obj.item; }
            }
        }

        /// <summary>
        /// Debugger proxy for UInt64Value, showing its ulong payload as Item.
        /// </summary>
        [SpecialName]
        internal class UInt64ValueDebugView
        {
            /// <summary>
            /// Hidden, so only Item is listed.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal ValueSpec.UInt64Value _obj;

            /// <summary>
            /// Keeps ValueSpec members when trimming.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            public UInt64ValueDebugView(ValueSpec.UInt64Value obj)
            {
                // Holds a reference to the inspected instance.
                this._obj = obj;
            }

            /// <summary>
            /// Mapped to case 9, field 0, matching UInt64Value.Item.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 9, 0)]
            [DebuggerNonUserCode]
            public ulong Item
            {
                // Reads the internal ulong field of the wrapped value.
                [DebuggerNonUserCode]
                get { return this._obj.item; }
            }
        }

        /// <summary>
        /// Debugger proxy for Float32Value, showing its float payload as Item.
        /// </summary>
        [SpecialName]
        internal class Float32ValueDebugView
        {
            /// <summary>
            /// Hidden, so only Item is listed.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal ValueSpec.Float32Value _obj;

            /// <summary>
            /// Keeps ValueSpec members when trimming.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            public Float32ValueDebugView(ValueSpec.Float32Value obj)
            {
                // Holds a reference to the inspected instance.
                this._obj = obj;
            }

            /// <summary>
            /// Mapped to case 10, field 0, matching Float32Value.Item.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 10, 0)]
            [DebuggerNonUserCode]
            public float Item
            {
                // Reads the internal float field of the wrapped value, NaN included.
                [DebuggerNonUserCode]
                get { return this._obj.item; }
            }
        }

        /// <summary>
        /// Debugger proxy for Float64Value, showing its double payload as Item.
        /// </summary>
        [SpecialName]
        internal class Float64ValueDebugView
        {
            /// <summary>
            /// Hidden, so only Item is listed.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal ValueSpec.Float64Value _obj;

            /// <summary>
            /// Keeps ValueSpec members when trimming.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            public Float64ValueDebugView(ValueSpec.Float64Value obj)
            {
                // Holds a reference to the inspected instance.
                this._obj = obj;
            }

            /// <summary>
            /// Mapped to case 11, field 0, matching Float64Value.Item.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 11, 0)]
            [DebuggerNonUserCode]
            public double Item
            {
                // Reads the internal double field of the wrapped value.
                [DebuggerNonUserCode]
                get { return this._obj.item; }
            }
        }

        /// <summary>
        /// Debugger proxy for StringValue, showing its string payload as Item.
        /// </summary>
        [SpecialName]
        internal class StringValueDebugView
        {
            /// <summary>
            /// Hidden, so only Item is listed.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            internal ValueSpec.StringValue _obj;

            /// <summary>
            /// Keeps ValueSpec members when trimming.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
                typeof(Melronor.PlcReverse.PlcCore.ValueSpec))]
            [DebuggerNonUserCode]
            public StringValueDebugView(ValueSpec.StringValue obj)
            {
                // Holds a reference to the inspected instance.
                this._obj = obj;
            }

            /// <summary>
            /// Mapped to case 12, field 0, matching StringValue.Item.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 12, 0)]
            [DebuggerNonUserCode]
            public string Item
            {
                // Reads the internal string field, which shows as null when the value was built
                // from a null string.
                [DebuggerNonUserCode]
                get { return this._obj.item; }
            }
        }

    }
}
