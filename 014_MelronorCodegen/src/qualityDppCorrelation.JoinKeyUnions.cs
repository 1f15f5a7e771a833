/*
 * Defines a join key as a family of nested case classes, each of which passes a fixed integer tag
 * to the shared base through its constructor. The factory methods and Is- tests read that tag.
 * Ordering and equality check the tags first, so keys of different cases always differ and sort by
 * tag. Only same-case pairs reach the shared comparison, equality and hashing helpers. Nested
 * debugger proxy classes show each case's fields while the raw fields stay hidden. Text rendering
 * goes through F#'s %A structured formatter.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
    public static partial class QualityDppCorrelation
    {
        // ============================================================================
        // [STATE_SCHEMA.Instantiation.Join_Architecture]: ProductJoinKey
        // ============================================================================
        //
        // [SPEC COMPLIANCE]: ProductJoinKey is a closed DU representing all join
        //   key granularity levels from Domain_Process_Pairing (DPP).
        //
        // [DU CUSTOM COMPARISON]: Keys of different cases never compare equal:
        //   - Lot_Arrival_Stabilization and Carrier_Arrival_Stabilization have
        //     distinct key spaces (Lot(string) ≠ Carrier(string))
        //
        // ============================================================================
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
        internal abstract partial class ProductJoinKey :
            IEquatable<ProductJoinKey>,
            IStructuralEquatable,
            IComparable<ProductJoinKey>,
            IComparable,
            IStructuralComparable
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsCarrierKey
            {
                // True only for CarrierKey, whose constructor passes tag 4 to the base; this
                // number must stay in step with that constructor.
                get { return Tag == 4; }
            }

            /// <summary>
            /// Returns the case typed as the base class, so callers hold a ProductJoinKey and
            /// branch on Tag or the Is- tests rather than on the concrete subclass.
            /// </summary>
            internal static ProductJoinKey NewLotKey(string item)
            {
                return new LotKey(item);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsLotKey
            {
                // Matches the 5 that the LotKey constructor passes to the base.
                get { return Tag == 5; }
            }

            internal static ProductJoinKey NewBucketKey(string item)
            {
                // Stores the string as given; no check or normalization happens here, so key
                // equality depends entirely on the exact string passed in.
                return new BucketKey(item);
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsBucketKey
            {
                // Matches the 6 that the BucketKey constructor passes to the base.
                get { return Tag == 6; }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int Tag
            {
                // Equality, ordering and every Is- test branch on this value, so each case's tag
                // must be distinct.
                get { return _tag; }
            }

            /// <summary>
            /// The DebuggerDisplay attribute on each case calls this; the nq specifier there drops
            /// the surrounding quotes from the returned string.
            /// </summary>
            internal object __DebugDisplay()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ProductJoinKey, string>>(
                    new PrintfFormat<FSharpFunc<ProductJoinKey, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            public override string ToString()
            {
                // The %A specifier prints the case name with its fields, and the + flag asks for a
                // fuller rendering of the value's contents.
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ProductJoinKey, string>>(
                    new PrintfFormat<FSharpFunc<ProductJoinKey, string>, Unit, string, string, ProductJoinKey>("%+A")).Invoke(this);
            }

            public int CompareTo(ProductJoinKey obj)
            {
                // A null argument sorts before any key, so a non-null key compares greater.
                if (obj == null)
                {
                    return 1;
                }
                int thisTag = _tag;
                int otherTag = obj._tag;
                // Only same-case pairs reach the field-level helper, which can therefore assume
                // both sides have the same fields.
                if (thisTag == otherTag)
                {
                    return CompareProductJoinKeys(this, obj, null);
                }
                // Different cases order by tag alone. For example, a CycleKey (tag 3) against a
                // LotKey (tag 5) gives 3 - 5 = -2, so the cycle key sorts first. The tags are
                // small, so the subtraction cannot overflow.
                return thisTag - otherTag;
            }

            public int CompareTo(object obj)
            {
                // The cast throws InvalidCastException for an object that is not a ProductJoinKey,
                // while a null object becomes a null key and yields 1.
                return CompareTo((ProductJoinKey)obj);
            }

            public int CompareTo(object obj, IComparer comp)
            {
                // Same tag-first scheme as the typed overload, but same-case pairs go to the
                // ordinal comparison helper instead.
                ProductJoinKey other = (ProductJoinKey)obj;
                if (other == null)
                {
                    return 1;
                }
                int thisTag = _tag;
                int otherTag = other._tag;
                if (thisTag == otherTag)
                {
                    return CompareProductJoinKeysOrdinal(this, other, null);
                }
                return thisTag - otherTag;
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                // The hash comes wholly from the helper. To keep dictionary and join lookups
                // correct, it must give equal hashes to keys that the equality helpers call equal.
                return GetProductJoinKeyHashCode(this, null);
            }

            /// <summary>
            /// Sealed so that no case subclass can override hashing apart from equality; it routes
            /// through F#'s generic equality comparer into the overload above.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            internal bool Equals(ProductJoinKey obj, IEqualityComparer comp)
            {
                if (obj == null)
                {
                    return false;
                }
                // Keys of different cases return false without calling the helper.
                if (_tag == obj._tag)
                {
                    return ProductJoinKeysEqual(this, obj, null);
                }
                return false;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                // The as-cast turns both null and a non-key object into null, which yields false
                // instead of throwing.
                ProductJoinKey other = obj as ProductJoinKey;
                if (other != null)
                {
                    return Equals(other, comp);
                }
                return false;
            }

            /// <summary>
            /// This IEquatable path uses the structural equality helper, while the comparer
            /// overload above uses a different one.
            /// </summary>
            public bool Equals(ProductJoinKey obj)
            {
                if (obj == null)
                {
                    return false;
                }
                if (_tag == obj._tag)
                {
                    return ProductJoinKeysEqualStructural(this, obj, null);
                }
                return false;
            }

            public sealed override bool Equals(object obj)
            {
                // Same null-safe as-cast as the comparer overload, then delegates to the typed
                // Equals.
                ProductJoinKey other = obj as ProductJoinKey;
                if (other != null)
                {
                    return Equals(other);
                }
                return false;
            }

            /// <summary>
            /// Tag 0 case holding a single string.
            /// </summary>
            [Serializable]
            [DebuggerTypeProxy(typeof(TokenKeyDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class TokenKey : ProductJoinKey
            {
                /// <summary>
                /// Hidden from the debugger's field list so that only the proxy's Item property
                /// appears. The field is readonly, so the key cannot change after construction and
                /// its hash stays stable.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly string item;

                internal TokenKey(string item) : base(0)
                {
                    this.item = item;
                }

                internal string Item
                {
                    get { return item; }
                }
            }

            /// <summary>
            /// Tag 1 case pairing a string with an int; both fields take part in comparison through
            /// the shared helpers.
            /// </summary>
            [Serializable]
            [DebuggerTypeProxy(typeof(CarrierCycleKeyDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class CarrierCycleKey : ProductJoinKey
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly string item1;
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int item2;

                /// <summary>
                /// The argument order matters: item1 is the string and item2 is the int, as the
                /// Item1 and Item2 accessors and the debug view expose them.
                /// </summary>
                internal CarrierCycleKey(string item1, int item2) : base(1)
                {
                    this.item1 = item1;
                    this.item2 = item2;
                }

                internal string Item1
                {
                    get { return item1; }
                }

                internal int Item2
                {
                    get { return item2; }
                }
            }

            /// <summary>
            /// Tag 2 case holding two strings, exposed as Item1 and Item2.
            /// </summary>
            [Serializable]
            [DebuggerTypeProxy(typeof(LotBucketKeyDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class LotBucketKey : ProductJoinKey
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly string item1;
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly string item2;

                internal LotBucketKey(string item1, string item2) : base(2)
                {
                    this.item1 = item1;
                    this.item2 = item2;
                }

                internal string Item1
                {
                    get { return item1; }
                }

                internal string Item2
                {
                    get { return item2; }
                }
            }

            /// <summary>
            /// Tag 3 case holding a single int.
            /// </summary>
            [Serializable]
            [DebuggerTypeProxy(typeof(CycleKeyDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class CycleKey : ProductJoinKey
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int item;

                internal CycleKey(int item) : base(3)
                {
                    this.item = item;
                }

                internal int Item
                {
                    get { return item; }
                }
            }

            /// <summary>
            /// Tag 4 case holding a single string; IsCarrierKey tests for this tag.
            /// </summary>
            [Serializable]
            [DebuggerTypeProxy(typeof(CarrierKeyDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class CarrierKey : ProductJoinKey
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly string item;

                internal CarrierKey(string item) : base(4)
                {
                    this.item = item;
                }

                internal string Item
                {
                    get { return item; }
                }
            }

            /// <summary>
            /// Tag 5 case holding a single string, built through NewLotKey.
            /// </summary>
            [Serializable]
            [DebuggerTypeProxy(typeof(LotKeyDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class LotKey : ProductJoinKey
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly string item;

                internal LotKey(string item) : base(5)
                {
                    this.item = item;
                }

                internal string Item
                {
                    get { return item; }
                }
            }

            /// <summary>
            /// Tag 6 case holding a single string, built through NewBucketKey.
            /// </summary>
            [Serializable]
            [DebuggerTypeProxy(typeof(BucketKeyDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class BucketKey : ProductJoinKey
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly string item;

                internal BucketKey(string item) : base(6)
                {
                    this.item = item;
                }

                internal string Item
                {
                    get { return item; }
                }
            }

            /// <summary>
            /// The debugger shows this proxy's public properties in place of a TokenKey's hidden
            /// fields.
            /// </summary>
            internal class TokenKeyDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal TokenKey _obj;

                /// <summary>
                /// The debugger constructs this proxy with the instance being inspected; the proxy
                /// reads the field directly and keeps no copy of it.
                /// </summary>
                public TokenKeyDebugView(TokenKey obj)
                {
                    _obj = obj;
                }

                public string Item
                {
                    get { return _obj.item; }
                }
            }

            /// <summary>
            /// Exposes both fields of a CarrierCycleKey under their positional names.
            /// </summary>
            internal class CarrierCycleKeyDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal CarrierCycleKey _obj;

                public CarrierCycleKeyDebugView(CarrierCycleKey obj)
                {
                    _obj = obj;
                }

                public string Item1
                {
                    get { return _obj.item1; }
                }

                public int Item2
                {
                    get { return _obj.item2; }
                }
            }

            /// <summary>
            /// Exposes both string fields of a LotBucketKey in the debugger.
            /// </summary>
            internal class LotBucketKeyDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal LotBucketKey _obj;

                public LotBucketKeyDebugView(LotBucketKey obj)
                {
                    _obj = obj;
                }

                public string Item1
                {
                    get { return _obj.item1; }
                }

                public string Item2
                {
                    get { return _obj.item2; }
                }
            }

            /// <summary>
            /// Debugger view for CycleKey, showing its single int.
            /// </summary>
            internal class CycleKeyDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal CycleKey _obj;

                public CycleKeyDebugView(CycleKey obj)
                {
                    _obj = obj;
                }

                public int Item
                {
                    get { return _obj.item; }
                }
            }

            /// <summary>
            /// Debugger view for CarrierKey.
            /// </summary>
            internal class CarrierKeyDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal CarrierKey _obj;

                public CarrierKeyDebugView(CarrierKey obj)
                {
                    _obj = obj;
                }

                public string Item
                {
                    get { return _obj.item; }
                }
            }

            /// <summary>
            /// Debugger view for LotKey.
            /// </summary>
            internal class LotKeyDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal LotKey _obj;

                public LotKeyDebugView(LotKey obj)
                {
                    _obj = obj;
                }

                public string Item
                {
                    get { return _obj.item; }
                }
            }

            internal partial class BucketKeyDebugView
            {
                /// <summary>
                /// Holds the BucketKey being inspected; the field is hidden so that it does not
                /// itself appear in the debugger's view.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal BucketKey _obj;

                /// <summary>
                /// The debugger passes in the BucketKey that the proxy attribute on that case
                /// names.
                /// </summary>
                public BucketKeyDebugView(BucketKey obj)
                {
                    _obj = obj;
                }
            }
        }
    }
}
