/*
 * Models a closed set of ladder operations as a tagged union. Nine cases carry no data; each is
 * one shared instance held in a static readonly field, numbered 0 to 8 by an integer tag. A tenth
 * case, Unknown with tag 9, carries a symbol string and is created fresh by NewUnknown. Callers
 * read the case through Tag or the Is properties, and reach the symbol by casting to the nested
 * Unknown type. Equality, hashing and ordering all compare tags first and look at the symbol only
 * when both sides are Unknown, so the three stay consistent; text output comes from F# Core's
 * structured printf formatting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse
{
    /// <summary>
    /// Base class for every case. Its constructor is internal, so outside code gets values only
    /// from the static case properties and NewUnknown. Equality is structural rather than by
    /// reference, so two distinct Unknown objects with the same symbol are equal.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public class LadderOp : IEquatable<LadderOp>, IStructuralEquatable, IComparable<LadderOp>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The only case with data. Its instances are not shared, so code that tests for it must
        /// use IsUnknown, Tag or a type test rather than comparing references.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(UnknownDebugProxy))]
        public class Unknown : LadderOp
        {
            /// <summary>
            /// Set once in the constructor and never changed afterwards. It is read directly by the
            /// base class's CompareTo, Equals and GetHashCode and by the debug proxy. A null symbol
            /// is accepted, and each of those members handles it.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _symbol;

            /// <summary>
            /// Passes tag 9 to the base. Every member that sees tag 9 casts to Unknown, so this
            /// number must stay the one Unknown is built with.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(LadderOp))]
            [DebuggerNonUserCode]
            internal Unknown(string _symbol) : base(9)
            {
                this._symbol = _symbol;
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 0)]
            [DebuggerNonUserCode]
            public string symbol
            {
                [DebuggerNonUserCode]
                get
                {
                    return _symbol;
                }
            }
        }

        /// <summary>
        /// Stores the case number that every Is property and the comparison, equality and hash
        /// members read. Tags 0 to 8 are used only by the singletons below. A base instance built
        /// with 9 would make the casts to Unknown fail.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(LadderOp))]
        [DebuggerNonUserCode]
        internal LadderOp(int _tag)
        {
            this._tag = _tag;
        }

        /// <summary>
        /// Returns the same cached instance on every read, so reference equality also holds for
        /// this case. The other data-free case properties below work the same way.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static LadderOp Contact
        {
            [DebuggerNonUserCode]
            get
            {
                return LadderOp._unique_Contact;
            }
        }

        /// <summary>
        /// Each Is property is a plain tag test. This one is true only for the Contact singleton,
        /// since no other construction passes 0.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsContact
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 0;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static LadderOp NotContact
        {
            [DebuggerNonUserCode]
            get
            {
                return LadderOp._unique_NotContact;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsNotContact
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 1;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static LadderOp Coil
        {
            [DebuggerNonUserCode]
            get
            {
                return LadderOp._unique_Coil;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsCoil
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 2;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static LadderOp NegCoil
        {
            [DebuggerNonUserCode]
            get
            {
                return LadderOp._unique_NegCoil;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsNegCoil
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 3;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static LadderOp SetCoil
        {
            [DebuggerNonUserCode]
            get
            {
                return LadderOp._unique_SetCoil;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsSetCoil
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 4;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static LadderOp ResetCoil
        {
            [DebuggerNonUserCode]
            get
            {
                return LadderOp._unique_ResetCoil;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsResetCoil
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 5;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static LadderOp RisingContact
        {
            [DebuggerNonUserCode]
            get
            {
                return LadderOp._unique_RisingContact;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsRisingContact
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 6;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static LadderOp FallingContact
        {
            [DebuggerNonUserCode]
            get
            {
                return LadderOp._unique_FallingContact;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsFallingContact
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 7;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 8)]
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static LadderOp FbCall
        {
            [DebuggerNonUserCode]
            get
            {
                return LadderOp._unique_FbCall;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsFbCall
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 8;
            }
        }

        /// <summary>
        /// Allocates a new Unknown on each call. Two calls with the same symbol give distinct
        /// objects that still compare, equate and hash as equal. A null symbol is stored as given.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 9)]
        [DebuggerNonUserCode]
        public static LadderOp NewUnknown(string _symbol)
        {
            return new LadderOp.Unknown(_symbol);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsUnknown
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 9;
            }
        }

        /// <summary>
        /// The case number, from 0 to 9 in declaration order. It also decides the sort order
        /// between different cases, so renumbering a case would reorder sorted collections.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                return _tag;
            }
        }

        /// <summary>
        /// Builds the text the DebuggerDisplay attributes show, using F# Core's structured %A
        /// formatting with the flags in the format string.
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LadderOp, string>>(new PrintfFormat<FSharpFunc<LadderOp, string>, Unit, string, string>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// Formats with "%+A", which prints the case name and, for Unknown, also the symbol.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LadderOp, string>>(new PrintfFormat<FSharpFunc<LadderOp, string>, Unit, string, string, LadderOp>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders first by tag, then, for two Unknown values, by ordinal comparison of their
        /// symbols. Example: Contact (0) against Coil (2) returns 0 - 2 = -2, so callers should
        /// test only the sign. Unknown "A" against Unknown "B" is negative because 'A' has the
        /// lower code point, whatever the culture. CompareOrdinal ranks a null symbol below any
        /// string.
        /// </summary>
        public int CompareTo(LadderOp obj)
        {
            // A null value sorts before any non-null value, and two nulls compare as equal.
            if (this == null)
            {
                return (!(obj == null)) ? -1 : 0;
            }
            if (obj != null)
            {
                int num = _tag;
                int tag = obj._tag;
                if (num == tag)
                {
                    int tag2 = Tag;
                    // Only the Unknown case has data to compare. For any other tag, equal tags
                    // mean the same data-free case, so the result is 0.
                    if (tag2 == 9)
                    {
                        LadderOp.Unknown unknown = (LadderOp.Unknown)this;
                        LadderOp.Unknown unknown2 = (LadderOp.Unknown)(object)obj;
                        return string.CompareOrdinal(unknown._symbol, unknown2._symbol);
                    }
                    return 0;
                }
                // This subtraction cannot overflow, because both tags lie between 0 and 9.
                return num - tag;
            }
            // A null argument sorts after this non-null value.
            return 1;
        }

        /// <summary>
        /// Casts the argument, so a non-LadderOp object throws InvalidCastException. Null passes
        /// the cast and reaches the null branch, giving 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((LadderOp)obj);
        }

        /// <summary>
        /// Gives the same ordering as CompareTo(LadderOp). The comparer argument is not consulted;
        /// symbols are always compared ordinally, and a non-LadderOp argument fails the cast.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            LadderOp ladderOp = (LadderOp)obj;
            if (this == null)
            {
                return (!(ladderOp == null)) ? -1 : 0;
            }
            if (ladderOp != null)
            {
                int num = _tag;
                int tag = ladderOp._tag;
                if (num == tag)
                {
                    int tag2 = Tag;
                    if (tag2 == 9)
                    {
                        LadderOp.Unknown unknown = (LadderOp.Unknown)this;
                        LadderOp.Unknown unknown2 = (LadderOp.Unknown)(object)ladderOp;
                        return string.CompareOrdinal(unknown._symbol, unknown2._symbol);
                    }
                    return 0;
                }
                return num - tag;
            }
            return 1;
        }

        /// <summary>
        /// For the nine data-free cases the hash is the tag itself. For Unknown, the symbol's hash
        /// is mixed with 9: (9 &lt;&lt; 6) + (9 &gt;&gt; 2) = 576 + 2 = 578 is added to -1640531527
        /// and the string hash, wrapping on overflow in the default unchecked context. A null
        /// symbol contributes 0, giving -1640530949. Values that Equals treats as equal therefore
        /// hash equally.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                if (Tag == 9)
                {
                    LadderOp.Unknown unknown = (LadderOp.Unknown)this;
                    num = 9;
                    num = -1640531527 + ((unknown._symbol != null) ? ((object)unknown._symbol).GetHashCode() : 0) + ((num << 6) + (num >> 2));
                    return num;
                }
                return _tag;
            }
            return 0;
        }

        /// <summary>
        /// Delegates to the comparer overload using F# Core's generic equality comparer. It is
        /// sealed, so Unknown cannot make hashing diverge from Equals.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Two values are equal when their tags match and, for Unknown, when string.Equals finds
        /// the symbols equal ordinally; two null symbols count as equal. Values with different tags
        /// are never equal, so an Unknown whose symbol matches a case name still differs from that
        /// case.
        /// </summary>
        public bool Equals(LadderOp obj, IEqualityComparer comp)
        {
            if (this == null)
            {
                return !(obj != null);
            }
            if (obj != null)
            {
                int tag = Tag;
                int tag2 = obj.Tag;
                if (tag == tag2)
                {
                    int tag3 = Tag;
                    if (tag3 == 9)
                    {
                        LadderOp.Unknown unknown = (LadderOp.Unknown)this;
                        LadderOp.Unknown unknown2 = (LadderOp.Unknown)(object)obj;
                        return string.Equals(unknown._symbol, unknown2._symbol);
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Any object that is not a LadderOp, null included, returns false before the typed
        /// overload runs.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (!(obj is LadderOp ladderOp))
            {
                return false;
            }
            return Equals(ladderOp, comp);
        }

        /// <summary>
        /// Applies the same rules as the comparer overload above: tags first, then ordinal symbol
        /// equality for Unknown.
        /// </summary>
        public bool Equals(LadderOp obj)
        {
            if (this == null)
            {
                return !(obj != null);
            }
            if (obj != null)
            {
                int tag = Tag;
                int tag2 = obj.Tag;
                if (tag == tag2)
                {
                    int tag3 = Tag;
                    if (tag3 == 9)
                    {
                        LadderOp.Unknown unknown = (LadderOp.Unknown)this;
                        LadderOp.Unknown unknown2 = (LadderOp.Unknown)(object)obj;
                        return string.Equals(unknown._symbol, unknown2._symbol);
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Routes object equality through the typed Equals, keeping it in step with the sealed
        /// GetHashCode for hash-based collections.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            if (!(obj is LadderOp ladderOp))
            {
                return false;
            }
            return Equals(ladderOp);
        }

        /// <summary>
        /// The singleton handed out by Contact. The eight fields that follow do the same for tags 1
        /// to 8, each created once when the type is initialised.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly LadderOp _unique_Contact = new LadderOp(0);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly LadderOp _unique_NotContact = new LadderOp(1);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly LadderOp _unique_Coil = new LadderOp(2);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly LadderOp _unique_NegCoil = new LadderOp(3);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly LadderOp _unique_SetCoil = new LadderOp(4);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly LadderOp _unique_ResetCoil = new LadderOp(5);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly LadderOp _unique_RisingContact = new LadderOp(6);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly LadderOp _unique_FallingContact = new LadderOp(7);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly LadderOp _unique_FbCall = new LadderOp(8);

        /// <summary>
        /// Fixed at construction, so a value's case never changes during its lifetime, which
        /// hashing and sorted containers depend on.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// Gives the debugger a view of an Unknown value that shows only its symbol instead of the
        /// raw fields.
        /// </summary>
        [SpecialName]
        internal class UnknownDebugProxy
        {
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(LadderOp))]
            [DebuggerNonUserCode]
            public UnknownDebugProxy(LadderOp.Unknown obj)
            {
                _obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 0)]
            [DebuggerNonUserCode]
            public string symbol
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj._symbol;
                }
            }

            /// <summary>
            /// The value being displayed. The symbol property reads its field directly on each
            /// access.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal Unknown _obj;
        }
    }
}
