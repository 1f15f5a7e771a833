/*
 * Represents a Grafcet condition as an immutable tagged union in the F# style. The base
 * GrafcetTerm holds an integer tag from 0 to 10, and the two constants are shared singletons. Each
 * other case is a nested subclass that passes its tag to the base constructor and keeps its
 * payload in readonly fields. Callers build terms through the static New* factories or the
 * GtConstTrue/GtConstFalse properties, then test Tag or an Is* property before casting to the
 * nested class. Ordering compares tags first and hands same-tag pairs to
 * ExportConstants.GrafcetComparers.CompareTerms, while hashing walks each case's fields and
 * recurses into child terms and lists.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Export.PlcOpen
{
    /// Grafcet上の条件式を表す型
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public partial class GrafcetTerm : IEquatable<GrafcetTerm>, IStructuralEquatable, IComparable<GrafcetTerm>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Case discriminator, fixed at construction: 0 and 1 are the two constants, and 2 to 10
        /// are the nested case classes in the order of their factories below. Every Is* property,
        /// CompareTo and the hash switch branch on this number, so a new case must take an unused
        /// number and be added to each of them.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;
        /// <summary>
        /// The two cases without a payload are created once here and returned by GtConstTrue and
        /// GtConstFalse, so those properties never allocate.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly GrafcetTerm _unique_GtConstTrue = new GrafcetTerm(0);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly GrafcetTerm _unique_GtConstFalse = new GrafcetTerm(1);

        /// <summary>
        /// Internal, so code outside the assembly can get terms only through the factories and
        /// constants; each nested case constructor calls it with its own tag.
        /// </summary>
        internal GrafcetTerm(int _tag)
        {
            this._tag = _tag;
        }

        /// <summary>
        /// Returns the shared tag-0 instance. IsGtConstTrue and the other Is* properties test the
        /// tag, not the reference, so any object carrying tag 0 matches.
        /// </summary>
        public static GrafcetTerm GtConstTrue { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get => _unique_GtConstTrue; }
        public bool IsGtConstTrue => Tag == 0;
        public static GrafcetTerm GtConstFalse { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] get => _unique_GtConstFalse; }
        public bool IsGtConstFalse => Tag == 1;
        /// <summary>
        /// Each factory wraps its arguments in the matching nested class without checking them, so
        /// null strings or lists are stored as given.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        public static GrafcetTerm NewGtStepVar(string _stepId) => new GrafcetTerm.GtStepVar(_stepId);
        public bool IsGtStepVar => Tag == 2;
        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        public static GrafcetTerm NewGtBoolVar(string _symbol, FSharpOption<string> _ioAddressOpt) => new GrafcetTerm.GtBoolVar(_symbol, _ioAddressOpt);
        public bool IsGtBoolVar => Tag == 3;
        /// <summary>
        /// GtNot, GtRisingEdge and GtFallingEdge each take one child term, which makes the union
        /// recursive; GtAnd and GtOr take an F# list of children instead.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
        public static GrafcetTerm NewGtNot(GrafcetTerm item) => new GrafcetTerm.GtNot(item);
        public bool IsGtNot => Tag == 4;
        /// <summary>
        /// The list may hold any number of children, including none, and it is stored by reference
        /// without flattening.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
        public static GrafcetTerm NewGtAnd(FSharpList<GrafcetTerm> item) => new GrafcetTerm.GtAnd(item);
        public bool IsGtAnd => Tag == 5;
        [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
        public static GrafcetTerm NewGtOr(FSharpList<GrafcetTerm> item) => new GrafcetTerm.GtOr(item);
        public bool IsGtOr => Tag == 6;
        [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
        public static GrafcetTerm NewGtRisingEdge(GrafcetTerm item) => new GrafcetTerm.GtRisingEdge(item);
        public bool IsGtRisingEdge => Tag == 7;
        [CompilationMapping(SourceConstructFlags.UnionCase, 8)]
        public static GrafcetTerm NewGtFallingEdge(GrafcetTerm item) => new GrafcetTerm.GtFallingEdge(item);
        public bool IsGtFallingEdge => Tag == 8;
        /// <summary>
        /// Bundles an int delay, an optional reset delay, the guarded condition and an optional
        /// note; the delay is not range-checked, so zero or negative values pass through.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 9)]
        public static GrafcetTerm NewGtTimeDelay(int _delayMs, FSharpOption<int> _resetDelayMsOpt, GrafcetTerm _condition, FSharpOption<string> _noteOpt) => new GrafcetTerm.GtTimeDelay(_delayMs, _resetDelayMsOpt, _condition, _noteOpt);
        public bool IsGtTimeDelay => Tag == 9;
        /// <summary>
        /// Keeps the operator and both operands as raw text; nothing in this type parses or
        /// validates them.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 10)]
        public static GrafcetTerm NewGtNumericCompare(string _op, string _lhsText, string _rhsText) => new GrafcetTerm.GtNumericCompare(_op, _lhsText, _rhsText);
        public bool IsGtNumericCompare => Tag == 10;
        /// <summary>
        /// Backs every Is* property and returns the value the constructor stored.
        /// </summary>
        public int Tag => _tag;
        /// <summary>
        /// Builds the debugger text used by the DebuggerDisplay attributes on this class and on
        /// every case class, through F# structured printf formatting.
        /// </summary>
        internal object __DebugDisplay() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<GrafcetTerm, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        /// <summary>
        /// Uses the F# structured %+A format, which prints nested terms too, so the text grows with
        /// the depth and width of the tree.
        /// </summary>
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<GrafcetTerm, string>, Unit, string, string, GrafcetTerm>("%+A")).Invoke(this);
        /// <summary>
        /// Orders by case first, then by content. A null argument sorts this term after it,
        /// differing tags return the tag difference, and equal tags defer to
        /// ExportConstants.GrafcetComparers.CompareTerms with a null comparer. Example: GtConstTrue
        /// (tag 0) against a GtNot (tag 4) gives 0 - 4 = -4, so both constants sort before every
        /// other case.
        /// </summary>
        public int CompareTo(GrafcetTerm obj)
        {
            if (obj == null) return 1;
            int tag1 = this._tag;
            int tag2 = obj._tag;
            return tag1 == tag2 ? ExportConstants.GrafcetComparers.CompareTerms(this, obj, null) : tag1 - tag2;
        }
        /// <summary>
        /// The cast throws InvalidCastException for an object that is not a GrafcetTerm; a null
        /// argument casts to null and so yields 1.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((GrafcetTerm)obj);
        /// <summary>
        /// Hashes structurally with the given comparer. The seed is the tag, and each field is
        /// folded in through a shift-and-add mix with a fixed constant, last declared field first.
        /// C# int arithmetic is unchecked by default, so the sums wrap instead of throwing.
        /// </summary>
        public virtual int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            // Tags 0 and 1 carry no payload and fall to the default branch, so their hash is just
            // the tag: 0 for true, 1 for false.
            switch (this.Tag)
            {            case 2:
                {                var source = (GrafcetTerm.GtStepVar)this;
                    // Worked example for a null step id: 2 << 6 = 128, 2 >> 2 = 0, then 128 + 0 -
                    // 1640531527 = -1640531399, and adding 0 for the null string leaves
                    // -1640531399.
                    var hashStart = 2;
                    hashStart = ((hashStart << 6) + (hashStart >> 2) + -1640531527) + (source._stepId == null ? 0 : source._stepId.GetHashCode());
                    return hashStart;
                }
                case 3:
                {                var source = (GrafcetTerm.GtBoolVar)this;
                    var hashStart = 3;
                    // The optional I/O address is hashed through the comparer before the symbol,
                    // following the reverse field order used in every case.
                    hashStart = ((hashStart << 6) + (hashStart >> 2) + -1640531527) + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, source._ioAddressOpt);
                    hashStart = ((hashStart << 6) + (hashStart >> 2) + -1640531527) + (source._symbol == null ? 0 : source._symbol.GetHashCode());
                    return hashStart;
                }
                case 4:
                {                var source = (GrafcetTerm.GtNot)this;
                    var hashStart = 4;
                    // Recurses into the child with the same comparer, so hashing visits the whole
                    // subtree.
                    hashStart = ((hashStart << 6) + (hashStart >> 2) + -1640531527) + source.item.GetHashCode(comp);
                    return hashStart;
                }
                case 5:
                {                var source = (GrafcetTerm.GtAnd)this;
                    var hashStart = 5;
                    // The list is hashed through its own comparer-aware GetHashCode, with 5 as the
                    // seed.
                    hashStart = ((hashStart << 6) + (hashStart >> 2) + -1640531527) + source.item.GetHashCode(comp);
                    return hashStart;
                }
                case 6:
                {                var source = (GrafcetTerm.GtOr)this;
                    var hashStart = 6;
                    // Same mixing as GtAnd; only the seed 6 instead of 5 separates an Or from an
                    // And over the same list.
                    hashStart = ((hashStart << 6) + (hashStart >> 2) + -1640531527) + source.item.GetHashCode(comp);
                    return hashStart;
                }
                case 7:
                {                var source = (GrafcetTerm.GtRisingEdge)this;
                    var hashStart = 7;
                    // Rising and falling edges over the same child are told apart in the hash only
                    // by their seeds, 7 and 8.
                    hashStart = ((hashStart << 6) + (hashStart >> 2) + -1640531527) + source.item.GetHashCode(comp);
                    return hashStart;
                }
                case 8:
                {                var source = (GrafcetTerm.GtFallingEdge)this;
                    var hashStart = 8;
                    hashStart = ((hashStart << 6) + (hashStart >> 2) + -1640531527) + source.item.GetHashCode(comp);
                    return hashStart;
                }
                case 9:
                {                var source = (GrafcetTerm.GtTimeDelay)this;
                    var hashStart = 9;
                    // The note is mixed in as well, so it affects the hash just as the timing
                    // fields and the condition do.
                    hashStart = ((hashStart << 6) + (hashStart >> 2) + -1640531527) + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, source._noteOpt);
                    hashStart = ((hashStart << 6) + (hashStart >> 2) + -1640531527) + source._condition.GetHashCode(comp);
                    hashStart = ((hashStart << 6) + (hashStart >> 2) + -1640531527) + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, source._resetDelayMsOpt);
                    // The raw delay value is added last, directly, without a comparer call.
                    hashStart = ((hashStart << 6) + (hashStart >> 2) + -1640531527) + source._delayMs;
                    return hashStart;
                }
                case 10:
                {                var source = (GrafcetTerm.GtNumericCompare)this;
                    var hashStart = 10;
                    // A null operand or operator string adds 0 instead of throwing.
                    hashStart = ((hashStart << 6) + (hashStart >> 2) + -1640531527) + (source._rhsText == null ? 0 : source._rhsText.GetHashCode());
                    hashStart = ((hashStart << 6) + (hashStart >> 2) + -1640531527) + (source._lhsText == null ? 0 : source._lhsText.GetHashCode());
                    hashStart = ((hashStart << 6) + (hashStart >> 2) + -1640531527) + (source._op == null ? 0 : source._op.GetHashCode());
                    return hashStart;
                }
                default:
                    // Also taken for any tag outside 2 to 10.
                    return _tag;
            }
        }
        /// <summary>
        /// Passes the F# generic equality comparer, so the parameterless hash follows the same
        /// structural path as the comparer overload.
        /// </summary>
        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        /// <summary>
        /// Returns false for null or for any object that is not a GrafcetTerm, and otherwise
        /// delegates to the typed overload that takes a comparer.
        /// </summary>
        public virtual bool Equals(object obj, System.Collections.IEqualityComparer comp) => obj is GrafcetTerm val && Equals(val, comp);
        /// <summary>
        /// Same type check, then the typed Equals without a comparer; it is sealed, so the case
        /// classes cannot override it.
        /// </summary>
        public sealed override bool Equals(object obj) => obj is GrafcetTerm val && Equals(val);

        /// <summary>
        /// Each case class is public so callers can cast to it after checking Tag, but its
        /// constructor is internal, which leaves the New* factories as the public way to create it.
        /// </summary>
        [Serializable]
        [DebuggerTypeProxy(typeof(GrafcetTerm.GtStepVarProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class GtStepVar : GrafcetTerm
        {
            /// <summary>
            /// Hidden from the debugger's field view; GtStepVarProxy shows the value under a
            /// property name instead.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _stepId;
            internal GtStepVar(string _stepId) : base(2)
            {
                this._stepId = _stepId;
            }
            /// <summary>
            /// The mapping attribute records case 2, field 0, which F# reflection and structured
            /// printing use to locate this value.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            public string stepId => _stepId;
        }

        [Serializable]
        [DebuggerTypeProxy(typeof(GrafcetTerm.GtBoolVarProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class GtBoolVar : GrafcetTerm
        {
            /// <summary>
            /// The symbol is plain text, while the I/O address is an F# option, so a missing
            /// address is expressed as None.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _symbol;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<string> _ioAddressOpt;
            internal GtBoolVar(string _symbol, FSharpOption<string> _ioAddressOpt) : base(3)
            {
                this._symbol = _symbol;
                this._ioAddressOpt = _ioAddressOpt;
            }
            [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
            public string symbol => _symbol;
            [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
            public FSharpOption<string> ioAddressOpt => _ioAddressOpt;
        }

        [Serializable]
        [DebuggerTypeProxy(typeof(GrafcetTerm.GtNotProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class GtNot : GrafcetTerm
        {
            /// <summary>
            /// The single operand of the negation; it is readonly and cannot be replaced after
            /// construction.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly GrafcetTerm item;
            internal GtNot(GrafcetTerm item) : base(4)
            {
                this.item = item;
            }
            [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
            public GrafcetTerm Item => item;
        }

        [Serializable]
        [DebuggerTypeProxy(typeof(GrafcetTerm.GtAndProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class GtAnd : GrafcetTerm
        {
            /// <summary>
            /// The conjuncts are kept as an immutable F# list, so two terms sharing the list cannot
            /// change each other.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<GrafcetTerm> item;
            internal GtAnd(FSharpList<GrafcetTerm> item) : base(5)
            {
                this.item = item;
            }
            [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
            public FSharpList<GrafcetTerm> Item => item;
        }

        [Serializable]
        [DebuggerTypeProxy(typeof(GrafcetTerm.GtOrProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class GtOr : GrafcetTerm
        {
            /// <summary>
            /// Same shape as GtAnd; only tag 6 distinguishes it.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<GrafcetTerm> item;
            internal GtOr(FSharpList<GrafcetTerm> item) : base(6)
            {
                this.item = item;
            }
            [CompilationMapping(SourceConstructFlags.Field, 6, 0)]
            public FSharpList<GrafcetTerm> Item => item;
        }

        [Serializable]
        [DebuggerTypeProxy(typeof(GrafcetTerm.GtRisingEdgeProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class GtRisingEdge : GrafcetTerm
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly GrafcetTerm item;
            /// <summary>
            /// Passes tag 7, which is what IsGtRisingEdge and the hash switch look for.
            /// </summary>
            internal GtRisingEdge(GrafcetTerm item) : base(7)
            {
                this.item = item;
            }
            [CompilationMapping(SourceConstructFlags.Field, 7, 0)]
            public GrafcetTerm Item => item;
        }

        [Serializable]
        [DebuggerTypeProxy(typeof(GrafcetTerm.GtFallingEdgeProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class GtFallingEdge : GrafcetTerm
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly GrafcetTerm item;
            /// <summary>
            /// Passes tag 8, so a falling edge is never confused with a rising edge over the same
            /// child.
            /// </summary>
            internal GtFallingEdge(GrafcetTerm item) : base(8)
            {
                this.item = item;
            }
            [CompilationMapping(SourceConstructFlags.Field, 8, 0)]
            public GrafcetTerm Item => item;
        }

        [Serializable]
        [DebuggerTypeProxy(typeof(GrafcetTerm.GtTimeDelayProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class GtTimeDelay : GrafcetTerm
        {
            /// <summary>
            /// Stored without validation and added unmixed into the hash.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _delayMs;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<int> _resetDelayMsOpt;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly GrafcetTerm _condition;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<string> _noteOpt;
            /// <summary>
            /// Assigns all four fields in declaration order; the hash reads them in reverse order.
            /// </summary>
            internal GtTimeDelay(int _delayMs, FSharpOption<int> _resetDelayMsOpt, GrafcetTerm _condition, FSharpOption<string> _noteOpt) : base(9)
            {
                this._delayMs = _delayMs;
                this._resetDelayMsOpt = _resetDelayMsOpt;
                this._condition = _condition;
                this._noteOpt = _noteOpt;
            }
            [CompilationMapping(SourceConstructFlags.Field, 9, 0)]
            public int delayMs => _delayMs;
            [CompilationMapping(SourceConstructFlags.Field, 9, 1)]
            public FSharpOption<int> resetDelayMsOpt => _resetDelayMsOpt;
            /// <summary>
            /// The guarded term is itself a full GrafcetTerm, so delays can hold Not, And, Or or
            /// further delays.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 9, 2)]
            public GrafcetTerm condition => _condition;
            [CompilationMapping(SourceConstructFlags.Field, 9, 3)]
            public FSharpOption<string> noteOpt => _noteOpt;
        }

        [Serializable]
        [DebuggerTypeProxy(typeof(GrafcetTerm.GtNumericCompareProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class GtNumericCompare : GrafcetTerm
        {
            /// <summary>
            /// Stored as given, with no check against any set of known operators.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _op;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _lhsText;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _rhsText;
            /// <summary>
            /// Tag 10 is the highest number in use, so a new case would take 11.
            /// </summary>
            internal GtNumericCompare(string _op, string _lhsText, string _rhsText) : base(10)
            {
                this._op = _op;
                this._lhsText = _lhsText;
                this._rhsText = _rhsText;
            }
            [CompilationMapping(SourceConstructFlags.Field, 10, 0)]
            public string op => _op;
            [CompilationMapping(SourceConstructFlags.Field, 10, 1)]
            public string lhsText => _lhsText;
            [CompilationMapping(SourceConstructFlags.Field, 10, 2)]
            public string rhsText => _rhsText;
        }

        /// <summary>
        /// Debugger view: each proxy class wraps one case instance and exposes its hidden fields as
        /// plain properties, reading them live without copying or changing anything.
        /// </summary>
        internal class GtStepVarProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal GrafcetTerm.GtStepVar _obj;
            public GtStepVarProxy(GrafcetTerm.GtStepVar obj)
            {
                _obj = obj;
            }
            public string stepId => _obj._stepId;
        }

        /// <summary>
        /// Shows the symbol and the optional address side by side.
        /// </summary>
        internal class GtBoolVarProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal GrafcetTerm.GtBoolVar _obj;
            public GtBoolVarProxy(GrafcetTerm.GtBoolVar obj)
            {
                _obj = obj;
            }
            public string symbol => _obj._symbol;
            public FSharpOption<string> ioAddressOpt => _obj._ioAddressOpt;
        }

        internal class GtNotProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal GrafcetTerm.GtNot _obj;
            public GtNotProxy(GrafcetTerm.GtNot obj)
            {
                _obj = obj;
            }
            public GrafcetTerm Item => _obj.item;
        }

        /// <summary>
        /// Exposes the conjunct list, which the debugger can expand item by item.
        /// </summary>
        internal class GtAndProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal GrafcetTerm.GtAnd _obj;
            public GtAndProxy(GrafcetTerm.GtAnd obj)
            {
                _obj = obj;
            }
            public FSharpList<GrafcetTerm> Item => _obj.item;
        }

        internal class GtOrProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal GrafcetTerm.GtOr _obj;
            public GtOrProxy(GrafcetTerm.GtOr obj)
            {
                _obj = obj;
            }
            public FSharpList<GrafcetTerm> Item => _obj.item;
        }

        internal class GtRisingEdgeProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal GrafcetTerm.GtRisingEdge _obj;
            public GtRisingEdgeProxy(GrafcetTerm.GtRisingEdge obj)
            {
                _obj = obj;
            }
            public GrafcetTerm Item => _obj.item;
        }

        internal class GtFallingEdgeProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal GrafcetTerm.GtFallingEdge _obj;
            public GtFallingEdgeProxy(GrafcetTerm.GtFallingEdge obj)
            {
                _obj = obj;
            }
            public GrafcetTerm Item => _obj.item;
        }

        /// <summary>
        /// Shows all four timer fields, including the nested condition, which the debugger can
        /// expand in turn.
        /// </summary>
        internal class GtTimeDelayProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal GrafcetTerm.GtTimeDelay _obj;
            public GtTimeDelayProxy(GrafcetTerm.GtTimeDelay obj)
            {
                _obj = obj;
            }
            public int delayMs => _obj._delayMs;
            public FSharpOption<int> resetDelayMsOpt => _obj._resetDelayMsOpt;
            public GrafcetTerm condition => _obj._condition;
            public FSharpOption<string> noteOpt => _obj._noteOpt;
        }

        /// <summary>
        /// Exposes the three raw strings exactly as stored.
        /// </summary>
        internal class GtNumericCompareProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal GrafcetTerm.GtNumericCompare _obj;
            public GtNumericCompareProxy(GrafcetTerm.GtNumericCompare obj)
            {
                _obj = obj;
            }
            public string op => _obj._op;
            public string lhsText => _obj._lhsText;
            public string rhsText => _obj._rhsText;
        }
    }
}
