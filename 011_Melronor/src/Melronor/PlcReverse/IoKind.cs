/*
 * Represents one of three fixed I/O categories (Out, In and Memory) as a closed set of values
 * identified by an integer tag. Each case is built once in a static field and handed out by a
 * static property. The internal constructor stops code outside this assembly from making new tags.
 * Equality, hashing and ordering all reduce to the tag alone, so the cases order as Out < In <
 * Memory and can serve as keys in sorted or hashed collections.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse
{
    /// <summary>
    /// The FSharp.Core mapping attribute marks this class as a union type for F# consumers. The
    /// debugger display goes through __DebugDisplay, not ToString.
    /// </summary>
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    [SerializableAttribute]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public sealed class IoKind : IEquatable<IoKind>, IComparable<IoKind>, IComparable, IStructuralEquatable, IStructuralComparable
    {
        /// <summary>
        /// Case number fixed at construction: 0 for Out, 1 for In, 2 for Memory. Every comparison,
        /// equality test and hash below reads only this value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// One shared instance per case; the properties return these same objects, so two Out
        /// values read through the property are also reference-equal.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly IoKind _unique_Out = new IoKind(0);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly IoKind _unique_In = new IoKind(1);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly IoKind _unique_Memory = new IoKind(2);

        /// <summary>
        /// Internal, so new tags can only come from this assembly. DynamicDependency keeps the
        /// fields, properties and nested types of IoKind from being trimmed.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(IoKind))]
        [DebuggerNonUserCode]
        internal IoKind(int _tag)
        {
            this._tag = _tag;
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static IoKind Out
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            [DebuggerNonUserCode]
            get => _unique_Out;
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsOut => this._tag == 0;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static IoKind In
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            [DebuggerNonUserCode]
            get => _unique_In;
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsIn => this._tag == 1;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static IoKind Memory
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            [DebuggerNonUserCode]
            get => _unique_Memory;
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsMemory => this._tag == 2;

        /// <summary>
        /// Exposes the raw case number, so callers can switch on 0, 1 or 2 instead of testing
        /// IsOut, IsIn and IsMemory in turn.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag => this._tag;

        /// <summary>
        /// Feeds the DebuggerDisplay attribute, printing the case through F# structured formatting
        /// with a different format specifier than ToString.
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<IoKind, string>>(
                new PrintfFormat<FSharpFunc<IoKind, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);

        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<IoKind, string>>(
                new PrintfFormat<FSharpFunc<IoKind, string>, Unit, string, string, IoKind>("%+A")).Invoke(this);

        /// <summary>
        /// Orders by tag difference: Out against Memory gives 0 - 2 = -2, and In against Out gives
        /// 1 - 0 = 1. A null argument returns 1, so null sorts before any case.
        /// </summary>
        public int CompareTo(IoKind obj)
        {
            if (this == null)
            {
                return obj == null ? 0 : -1;
            }
            if (obj == null)
            {
                return 1;
            }
            int thisTag = this._tag;
            int otherTag = obj._tag;
            if (thisTag == otherTag)
            {
                return 0;
            }
            return thisTag - otherTag;
        }

        /// <summary>
        /// A cast, not an as-test: an argument of another type throws InvalidCastException, while
        /// null becomes a null IoKind and yields 1.
        /// </summary>
        public int CompareTo(object obj) => this.CompareTo((IoKind)obj);

        /// <summary>
        /// The supplied comparer is never consulted because tags are plain integers, so the result
        /// matches CompareTo(IoKind).
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            IoKind other = (IoKind)obj;
            if (this == null)
            {
                return other == null ? 0 : -1;
            }
            if (other == null)
            {
                return 1;
            }
            int tag = this._tag;
            int otherTag = other._tag;
            if (tag == otherTag)
            {
                return 0;
            }
            return tag - otherTag;
        }

        public override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// The hash is the tag itself (0, 1 or 2), consistent with Equals comparing tags only; comp
        /// is ignored.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this == null)
            {
                return 0;
            }
            return this._tag;
        }

        /// <summary>
        /// Uses as, so a null or non-IoKind argument reaches Equals(IoKind) as null and returns
        /// false.
        /// </summary>
        public override bool Equals(object obj) => this.Equals(obj as IoKind);

        public bool Equals(IoKind obj, IEqualityComparer comp)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj == null)
            {
                return false;
            }
            int tag = this._tag;
            int otherTag = obj._tag;
            return tag == otherTag;
        }

        public bool Equals(object obj, IEqualityComparer comp) => this.Equals(obj as IoKind, comp);

        public bool Equals(IoKind obj)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj == null)
            {
                return false;
            }
            int tag = this._tag;
            int otherTag = obj._tag;
            return tag == otherTag;
        }
    }
}
