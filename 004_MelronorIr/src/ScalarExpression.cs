/*
 * Defines an immutable expression tree for scalar values as a tagged class hierarchy. An abstract
 * ScalarExpression base has five nested case classes: literal, reference, bound reference, unary
 * and binary. Each case is built through a public NewXxx factory and identified by an integer tag
 * that its constructor passes to the base. Unary and binary nodes hold child ScalarExpression
 * instances, so equality, hashing and ordering all recurse down the tree. Each of them first
 * separates cases by tag, then compares the case's fields. ToString and the debugger display
 * render the whole tree with FSharp.Core's %A structured formatter, and per-case proxy classes
 * expose the hidden fields in the debugger.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract partial class ScalarExpression : IEquatable<ScalarExpression>, System.Collections.IStructuralEquatable, IComparable<ScalarExpression>, IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Case discriminator, fixed at construction and never changed afterwards. Its value must
        /// agree with the Tags constants, the Is* properties, the UnionCase index on each factory
        /// and the switch arms in CompareTo, GetHashCode and Equals; renumbering any one of them
        /// alone silently mismatches cases.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// Keeps the fields, properties and nested case types of ScalarExpression from being
        /// removed by trimming, because the formatter and comparers reach them by reflection. The
        /// constructor is internal, so outside code can only get instances through the factories.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScalarExpression))]
        [DebuggerNonUserCode]
        internal ScalarExpression(int _tag)
        {
            this._tag = _tag;
        }

        /// <summary>
        /// Public entry point for the literal case; the UnionCase attribute records index 0,
        /// matching the tag that ScalarLiteral passes to the base.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        public static ScalarExpression NewScalarLiteral(ScalarValue item) => new ScalarExpression.ScalarLiteral(item);

        /// <summary>
        /// A cheap tag check rather than a type test; it is true exactly for instances built by
        /// NewScalarLiteral.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsScalarLiteral => _tag == 0;

        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        public static ScalarExpression NewScalarReference(string item) => new ScalarExpression.ScalarReference(item);

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsScalarReference => _tag == 1;

        /// <summary>
        /// The arguments are stored in the same order they are compared, hashed for equality and
        /// exposed as Item1, Item2 and Item3.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        [DebuggerNonUserCode]
        public static ScalarExpression NewScalarBoundReference(string item1, ScalarKind item2, string item3) => new ScalarExpression.ScalarBoundReference(item1, item2, item3);

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsScalarBoundReference => _tag == 2;

        /// <summary>
        /// Wraps one child expression; the child is walked recursively by comparison, hashing and
        /// equality.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        [DebuggerNonUserCode]
        public static ScalarExpression NewScalarUnary(string item1, ScalarExpression item2) => new ScalarExpression.ScalarUnary(item1, item2);

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsScalarUnary => _tag == 3;

        /// <summary>
        /// Holds two child expressions, so a chain of binary nodes forms a tree whose depth sets
        /// the recursion depth of comparison and hashing.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
        [DebuggerNonUserCode]
        public static ScalarExpression NewScalarBinary(string item1, ScalarExpression item2, ScalarExpression item3) => new ScalarExpression.ScalarBinary(item1, item2, item3);

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsScalarBinary => _tag == 4;

        /// <summary>
        /// Named tag values for switching on Tag from outside; they mirror the numbers passed to
        /// base(...) in each case constructor.
        /// </summary>
        public static class Tags
        {
            public const int ScalarLiteral = 0;
            public const int ScalarReference = 1;
            public const int ScalarBoundReference = 2;
            public const int ScalarUnary = 3;
            public const int ScalarBinary = 4;
        }

        /// <summary>
        /// Public read of the discriminator. The switch statements in this class dispatch on it,
        /// and it also decides the ordering between different cases.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag => _tag;

        /// <summary>
        /// Used by the DebuggerDisplay attributes. It formats with the same %A structured printer
        /// as ToString but with extra width and precision flags, so deep trees can render
        /// differently from ToString.
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ScalarExpression, string>>(new PrintfFormat<FSharpFunc<ScalarExpression, string>, Unit, string, string>("%+0.8A")).Invoke(this);

        /// <summary>
        /// Builds a printf-style formatter from "%+A" and applies it to this instance; nested
        /// children are printed as part of the same structured output.
        /// </summary>
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ScalarExpression, string>>(new PrintfFormat<FSharpFunc<ScalarExpression, string>, Unit, string, string, ScalarExpression>("%+A")).Invoke(this);

        /// <summary>
        /// Orders first by case tag, then field by field in declaration order, returning the first
        /// nonzero result. Strings compare ordinally and nested values go through the FSharp.Core
        /// generic comparer, which recurses into child expressions.
        /// </summary>
        public int CompareTo(ScalarExpression obj)
        {
            // A null argument makes this instance the greater one, so nulls sort before every
            // expression.
            if (this == null && obj == null) return 0;
            else if (obj == null) return 1;
            else if (this == null && obj != null) return -1;
            else
            {
                // Different cases order by tag alone, and the raw difference is returned rather
                // than a unit sign. For example, a ScalarLiteral (tag 0) against a ScalarBinary
                // (tag 4) gives 0 - 4 = -4. Callers must test only the sign.
                if (_tag != obj._tag) return _tag - obj._tag;
                // Handed to the nested ScalarValue, ScalarKind and child-expression comparisons so
                // they order structurally.
                System.Collections.IComparer comp = LanguagePrimitives.GenericComparer;
                switch (Tag)
                {
                    case 0:
                        {
                            var x = (ScalarExpression.ScalarLiteral)this; var y = (ScalarExpression.ScalarLiteral)obj;
                            return x.item.CompareTo((object)y.item, comp);
                        }
                    case 1:
                        {
                            var x = (ScalarExpression.ScalarReference)this; var y = (ScalarExpression.ScalarReference)obj;
                            // Ordinal comparison uses character codes with no culture rules, so
                            // "B" (66) sorts before "a" (97). By string.CompareOrdinal's rules a
                            // null name sorts before any non-null name.
                            return string.CompareOrdinal(x.item, y.item);
                        }
                    case 2:
                        {
                            var x = (ScalarExpression.ScalarBoundReference)this; var y = (ScalarExpression.ScalarBoundReference)obj;
                            // Lexicographic over the three fields: the kind in item2 is consulted
                            // only when item1 ties, and item3 only when both earlier fields tie.
                            int c0 = string.CompareOrdinal(x.item1, y.item1);
                            if (c0 != 0) return c0;
                            int c1 = x.item2.CompareTo((object)y.item2, comp);
                            if (c1 != 0) return c1;
                            return string.CompareOrdinal(x.item3, y.item3);
                        }
                    case 3:
                        {
                            // The operator string is compared before the operand, so two unary
                            // nodes with different operators never reach the recursive call.
                            var x = (ScalarExpression.ScalarUnary)this; var y = (ScalarExpression.ScalarUnary)obj;
                            int c0 = string.CompareOrdinal(x.item1, y.item1);
                            if (c0 != 0) return c0;
                            // Recurses into the child expression; the depth of this recursion
                            // equals the depth of the operand chain.
                            return x.item2.CompareTo((object)y.item2, comp);
                        }
                    case 4:
                        {
                            var x = (ScalarExpression.ScalarBinary)this; var y = (ScalarExpression.ScalarBinary)obj;
                            int c0 = string.CompareOrdinal(x.item1, y.item1);
                            if (c0 != 0) return c0;
                            // The left operand decides before the right one; item3 is compared
                            // only when both the operator and the left subtree are equal.
                            int c1 = x.item2.CompareTo((object)y.item2, comp);
                            if (c1 != 0) return c1;
                            return x.item3.CompareTo((object)y.item3, comp);
                        }
                }
                // Reached only when the tag matches none of the five arms.
                return 0;
            }
        }

        /// <summary>
        /// Non-generic entry point; it casts the argument, so passing an object that is not a
        /// ScalarExpression throws InvalidCastException instead of returning a result.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((ScalarExpression)obj);

        /// <summary>
        /// Structural hash. It seeds with the tag, then folds each field in with h = -1640531527 +
        /// (fieldHash + (h &lt;&lt; 6) + (h &gt;&gt; 2)), visiting fields from last to first.
        /// Nested values and children take the comparer passed in, while strings use their own
        /// GetHashCode, and null strings add 0.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this == null)
            {
                return 0;
            }
            else
            {
                int tag = this.Tag;
                int hash = 0;

                switch (tag)
                {
                    case 0: // ScalarLiteral
                        {
                            // The seed is 0, so both shift terms vanish and the result is just
                            // -1640531527 plus the literal's hash.
                            hash = 0;
                            hash = -1640531527 + (((ScalarExpression.ScalarLiteral)this).item.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                            break;
                        }
                    case 1: // ScalarReference
                        {
                            hash = 1;
                            // With seed 1, the shift terms give (1 << 6) + (1 >> 2) = 64 + 0 = 64.
                            // A null name therefore hashes to -1640531527 + 64 = -1640531463.
                            hash = -1640531527 + ((((ScalarExpression.ScalarReference)this).item?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
                            break;
                        }
                    case 2: // ScalarBoundReference
                        {
                            hash = 2;
                            // With seed 2, the shift terms give 128 for the first fold. The fields
                            // fold in reverse order (item3, then item2, then item1), so swapping
                            // the two string fields changes the hash.
                            hash = -1640531527 + ((((ScalarExpression.ScalarBoundReference)this).item3?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
                            hash = -1640531527 + (((ScalarExpression.ScalarBoundReference)this).item2.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                            hash = -1640531527 + ((((ScalarExpression.ScalarBoundReference)this).item1?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
                            break;
                        }
                    case 3: // ScalarUnary
                        {
                            hash = 3;
                            // Seed 3 contributes 192 on the first fold. The child's hash is
                            // computed recursively before the operator string is mixed in.
                            hash = -1640531527 + (((ScalarExpression.ScalarUnary)this).item2.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                            hash = -1640531527 + ((((ScalarExpression.ScalarUnary)this).item1?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
                            break;
                        }
                    case 4: // ScalarBinary
                        {
                            hash = 4;
                            // Seed 4 gives (4 << 6) + (4 >> 2) = 256 + 1 = 257 on the first fold.
                            // The right operand is folded first, then the left, then the operator.
                            hash = -1640531527 + (((ScalarExpression.ScalarBinary)this).item3.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                            hash = -1640531527 + (((ScalarExpression.ScalarBinary)this).item2.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                            hash = -1640531527 + ((((ScalarExpression.ScalarBinary)this).item1?.GetHashCode() ?? 0) + ((hash << 6) + (hash >> 2)));
                            break;
                        }
                }

                // Additions wrap silently on overflow because the code is not in a checked
                // context, so large or negative intermediate values are expected.
                return hash;
            }
        }

        /// <summary>
        /// Uses the same FSharp.Core generic equality comparer as Equals(ScalarExpression). This
        /// keeps the rule that equal expressions produce equal hashes, for dictionary and set use.
        /// </summary>
        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Comparer-taking equality for arbitrary objects.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            var x = this;
            var y = obj as ScalarExpression;
            // Anything that is not a ScalarExpression, including null, is unequal rather than an
            // error.
            return y != null ? x.Equals(y, comp) : false;
        }

        /// <summary>
        /// Routes object equality through the typed overload, so collections and Equals(object)
        /// callers get the same structural result.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            var x = obj as ScalarExpression;
            return x != null ? Equals(x) : false;
        }

        /// <summary>
        /// The comparer-taking ordering; it follows the typed overload, which passes the generic
        /// comparer down to nested values and subexpressions.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp) => CompareTo((ScalarExpression)obj);

        /// <summary>
        /// Same case and equal fields, field by field in declaration order; nested values and
        /// subexpressions use the comparer passed in. A null argument is unequal.
        /// </summary>
        public bool Equals(ScalarExpression obj, System.Collections.IEqualityComparer comp)
        {
            // A null argument or a different case ends the test at once, so the casts in the arms
            // below always match the argument's class.
            if (obj == null || _tag != obj._tag) return false;
            switch (this)
            {
                case ScalarExpression.ScalarLiteral x:
                    // Literal values delegate to ScalarValue's own comparer-aware equality.
                    return x.item.Equals((object)((ScalarExpression.ScalarLiteral)obj).item, comp);
                case ScalarExpression.ScalarReference x:
                    // string.Equals is ordinal and case-sensitive; two null names count as equal.
                    return string.Equals(x.item, ((ScalarExpression.ScalarReference)obj).item);
                case ScalarExpression.ScalarBoundReference x:
                {
                    var y = (ScalarExpression.ScalarBoundReference)obj;
                    // The && chain short-circuits left to right, so the kind is checked only when
                    // the first names match, and the last name only when the kind matches too.
                    return string.Equals(x.item1, y.item1) && x.item2.Equals((object)y.item2, comp) && string.Equals(x.item3, y.item3);
                }
                case ScalarExpression.ScalarUnary x:
                {
                    var y = (ScalarExpression.ScalarUnary)obj;
                    // The recursive call into the child runs only after the operator strings
                    // match.
                    return string.Equals(x.item1, y.item1) && x.item2.Equals(y.item2, comp);
                }
                case ScalarExpression.ScalarBinary x:
                {
                    var y = (ScalarExpression.ScalarBinary)obj;
                    // Both subtrees must be equal. The right one is visited only when the operator
                    // and the left one match.
                    return string.Equals(x.item1, y.item1) && x.item2.Equals(y.item2, comp) && x.item3.Equals(y.item3, comp);
                }
            }
            // Fallback when this instance is none of the five case classes; the tags already
            // agreed at this point.
            return true;
        }

        public bool Equals(ScalarExpression obj) => Equals(obj, LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Leaf case holding a single ScalarValue. Its debugger view goes through
        /// ScalarLiteralDebugTypeProxy because the backing field is hidden from the debugger.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(ScalarExpression.ScalarLiteralDebugTypeProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class ScalarLiteral
            : ScalarExpression
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly ScalarValue item;

            /// <summary>
            /// Passes tag 0 to the base, which ties this class to IsScalarLiteral and to arm 0 of
            /// each switch.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScalarExpression))]
            [DebuggerNonUserCode]
            internal ScalarLiteral(ScalarValue item) : base(0) => this.item = item;
            /// <summary>
            /// Read-only view of the stored value; no setter exists, so a literal node cannot
            /// change after construction.
            /// </summary>
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public ScalarValue Item => item;
        }

        /// <summary>
        /// Leaf case naming something by a single string. It is compared, hashed and tested for
        /// equality purely by that string.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(ScalarExpression.ScalarReferenceDebugTypeProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class ScalarReference
            : ScalarExpression
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string item;

            /// <summary>
            /// Passes tag 1 to the base; the name is stored as given, with no null or empty check.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScalarExpression))]
            [DebuggerNonUserCode]
            internal ScalarReference(string item) : base(1) => this.item = item;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public string Item => item;
        }

        /// <summary>
        /// Leaf case carrying two strings around a ScalarKind. All three fields take part in
        /// equality, hashing and ordering.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(ScalarExpression.ScalarBoundReferenceDebugTypeProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class ScalarBoundReference
            : ScalarExpression
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string item1;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly ScalarKind item2;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string item3;

            /// <summary>
            /// Passes tag 2 and stores the fields positionally; argument order matters because
            /// Item1 and Item3 share a type.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScalarExpression))]
            [DebuggerNonUserCode]
            internal ScalarBoundReference(string item1, ScalarKind item2, string item3) : base(2) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            public string Item1 => item1;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
            public ScalarKind Item2 => item2;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 2, 2)]
            public string Item3 => item3;
        }

        /// <summary>
        /// Interior node with an operator string and one child expression.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(ScalarExpression.ScalarUnaryDebugTypeProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class ScalarUnary
            : ScalarExpression
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string item1;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly ScalarExpression item2;

            /// <summary>
            /// Passes tag 3. The child is stored as given, so building a node over an existing
            /// subtree shares that subtree instead of copying it.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScalarExpression))]
            [DebuggerNonUserCode]
            internal ScalarUnary(string item1, ScalarExpression item2) : base(3) { this.item1 = item1; this.item2 = item2; }
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
            public string Item1 => item1;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
            public ScalarExpression Item2 => item2;
        }

        /// <summary>
        /// Interior node with an operator string and left and right child expressions, compared
        /// left before right.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(ScalarExpression.ScalarBinaryDebugTypeProxy))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class ScalarBinary
            : ScalarExpression
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string item1;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly ScalarExpression item2;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly ScalarExpression item3;

            /// <summary>
            /// Passes tag 4 and stores both children as given. One subtree instance may appear
            /// under several parents.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScalarExpression))]
            [DebuggerNonUserCode]
            internal ScalarBinary(string item1, ScalarExpression item2, ScalarExpression item3) : base(4) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
            public string Item1 => item1;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 4, 1)]
            public ScalarExpression Item2 => item2;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 4, 2)]
            public ScalarExpression Item3 => item3;
        }

        /// <summary>
        /// Debugger-only view that presents the literal's hidden field as a browsable Item
        /// property.
        /// </summary>
        [SpecialName]
        internal class ScalarLiteralDebugTypeProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal ScalarLiteral _obj;

            /// <summary>
            /// Receives the case instance that the debugger is inspecting and reads its fields on
            /// demand.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScalarExpression))]
            [DebuggerNonUserCode]
            public ScalarLiteralDebugTypeProxy(ScalarExpression.ScalarLiteral obj) => _obj = obj;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public ScalarValue Item => _obj.item;
        }

        /// <summary>
        /// Debugger-only view exposing the reference's name.
        /// </summary>
        [SpecialName]
        internal class ScalarReferenceDebugTypeProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal ScalarReference _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScalarExpression))]
            [DebuggerNonUserCode]
            public ScalarReferenceDebugTypeProxy(ScalarExpression.ScalarReference obj) => _obj = obj;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public string Item => _obj.item;
        }

        /// <summary>
        /// Debugger-only view exposing all three bound-reference fields in declaration order.
        /// </summary>
        [SpecialName]
        internal class ScalarBoundReferenceDebugTypeProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal ScalarBoundReference _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScalarExpression))]
            [DebuggerNonUserCode]
            public ScalarBoundReferenceDebugTypeProxy(ScalarExpression.ScalarBoundReference obj) => _obj = obj;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            public string Item1 => _obj.item1;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
            public ScalarKind Item2 => _obj.item2;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 2, 2)]
            public string Item3 => _obj.item3;
        }

        /// <summary>
        /// Debugger-only view exposing the operator and the operand, which can itself be expanded
        /// in the debugger.
        /// </summary>
        [SpecialName]
        internal class ScalarUnaryDebugTypeProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal ScalarUnary _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScalarExpression))]
            [DebuggerNonUserCode]
            public ScalarUnaryDebugTypeProxy(ScalarExpression.ScalarUnary obj) => _obj = obj;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
            public string Item1 => _obj.item1;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
            public ScalarExpression Item2 => _obj.item2;
        }

        /// <summary>
        /// Debugger-only view exposing the operator and both operands; each child opens through its
        /// own case proxy.
        /// </summary>
        [SpecialName]
        internal class ScalarBinaryDebugTypeProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal ScalarBinary _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScalarExpression))]
            [DebuggerNonUserCode]
            public ScalarBinaryDebugTypeProxy(ScalarExpression.ScalarBinary obj) => _obj = obj;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
            public string Item1 => _obj.item1;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 4, 1)]
            public ScalarExpression Item2 => _obj.item2;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 4, 2)]
            public ScalarExpression Item3 => _obj.item3;
        }
    }
}
