/*
 * Supplies small function objects that rewrite text through substituteV1Text, plus two comparers
 * and a four-case mode type that selects how that rewriting behaves. Each text-rewriting class
 * captures a map from string to int at construction, and most also capture a V1SubstMode. Every
 * Invoke call is forwarded to substituteV1Text with those captured values, so one instance can be
 * passed to any code that maps strings, optional strings or declarations. OptionMapping wraps any
 * such string mapping so it can be applied to an optional value. The InterlockDecl and
 * TokenAssignOp rewriters rebuild their record with only the expression text substituted in V1Expr
 * mode, and the two comparers order (int, int, string) tuples by their first item, largest first.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        /// <summary>
        /// Compares two (int, int, string) tuples by their first item only, largest first. The
        /// second and third items are ignored, so tuples with equal first items compare as equal,
        /// and their relative order is left to whatever sort uses this comparer.
        /// </summary>
        [global::System.Serializable]
        internal sealed class DescendingIndexOrder : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::System.Tuple<int, int, string>, global::System.Tuple<int, int, string>, int>
        {
            /// <summary>
            /// Takes no arguments and sets no state, so callers can use the shared Instance instead
            /// of creating a new one.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal DescendingIndexOrder()
            {
            }

            /// <summary>
            /// Returns 1 when b's first item is larger, -1 when it is smaller and 0 when they are
            /// equal. Example: a.Item1 = 3 and b.Item1 = 7 give 1 - 0 = 1, so a sorts after b and 7
            /// comes before 3.
            /// </summary>
            public override int Invoke(global::System.Tuple<int, int, string> a, global::System.Tuple<int, int, string> b)
            {
                int indexB = b.Item1;
                int indexA = a.Item1;
                // The result is built from two 0/1 flags instead of by subtracting the indexes, so
                // it stays within -1..1 and cannot overflow, even for int.MinValue against
                // int.MaxValue.
                return ((indexB > indexA) ? 1 : 0) - ((indexB < indexA) ? 1 : 0);
            }

            /// <summary>
            /// The class holds no state, so this one shared object serves every caller.
            /// </summary>
            internal static readonly global::Melronor.Core.CoreEngine.DescendingIndexOrder Instance = new global::Melronor.Core.CoreEngine.DescendingIndexOrder();

        }
        /// <summary>
        /// Uses the same ordering rule as DescendingIndexOrder: first items are compared largest
        /// first and the other items are ignored.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ReverseIndexOrder : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::System.Tuple<int, int, string>, global::System.Tuple<int, int, string>, int>
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ReverseIndexOrder()
            {
            }

            /// <summary>
            /// Reads only Item1 from each tuple, so the int and string that follow never affect the
            /// result.
            /// </summary>
            public override int Invoke(global::System.Tuple<int, int, string> a, global::System.Tuple<int, int, string> b)
            {
                int indexB = b.Item1;
                int indexA = a.Item1;
                // Example: a.Item1 = 10 and b.Item1 = 2 give 0 - 1 = -1, so a sorts before b.
                return ((indexB > indexA) ? 1 : 0) - ((indexB < indexA) ? 1 : 0);
            }

            /// <summary>
            /// A single stateless instance that all callers reuse.
            /// </summary>
            internal static readonly global::Melronor.Core.CoreEngine.ReverseIndexOrder Instance = new global::Melronor.Core.CoreEngine.ReverseIndexOrder();

        }
        /// <summary>
        /// A closed set of four modes passed to substituteV1Text. Each case is a single shared
        /// object identified by an integer tag from 0 to 3. Equality, hashing and ordering depend
        /// only on that tag, so two references with the same tag behave alike even when they are
        /// not the same object.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
        internal sealed class V1SubstMode : global::System.IEquatable<global::Melronor.Core.CoreEngine.V1SubstMode>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Core.CoreEngine.V1SubstMode>, global::System.IComparable, global::System.Collections.IStructuralComparable
        {
            /// <summary>
            /// The case number, fixed at construction: 0 is V1Expr, 1 is V1IoSpec, 2 is V1CallSpec
            /// and 3 is V1BracketOnly.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly int _tag;

            /// <summary>
            /// One object per case is created once here and returned by the matching static
            /// property, so callers share these four instances.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal static readonly global::Melronor.Core.CoreEngine.V1SubstMode _unique_V1Expr = new global::Melronor.Core.CoreEngine.V1SubstMode(0);

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal static readonly global::Melronor.Core.CoreEngine.V1SubstMode _unique_V1IoSpec = new global::Melronor.Core.CoreEngine.V1SubstMode(1);

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal static readonly global::Melronor.Core.CoreEngine.V1SubstMode _unique_V1CallSpec = new global::Melronor.Core.CoreEngine.V1SubstMode(2);

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal static readonly global::Melronor.Core.CoreEngine.V1SubstMode _unique_V1BracketOnly = new global::Melronor.Core.CoreEngine.V1SubstMode(3);

            [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Core.CoreEngine.V1SubstMode))]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal V1SubstMode(int _tag)
            {
                // Stores the case number that every Is property, comparison and hash reads.
                this._tag = _tag;
            }

            /// <summary>
            /// Returns the shared tag-0 instance. The matching IsV1Expr tests the tag, not
            /// reference identity.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal static global::Melronor.Core.CoreEngine.V1SubstMode V1Expr
            {
                [global::Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.UnionCase, 0)]
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get
                {
                    return _unique_V1Expr;
                }
            }

            /// <summary>
            /// True only for tag 0. The other three Is properties follow the same pattern with tags
            /// 1, 2 and 3.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal bool IsV1Expr
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get
                {
                    return Tag == 0;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal static global::Melronor.Core.CoreEngine.V1SubstMode V1IoSpec
            {
                [global::Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.UnionCase, 1)]
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get
                {
                    return _unique_V1IoSpec;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal bool IsV1IoSpec
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get
                {
                    return Tag == 1;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal static global::Melronor.Core.CoreEngine.V1SubstMode V1CallSpec
            {
                [global::Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.UnionCase, 2)]
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get
                {
                    return _unique_V1CallSpec;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal bool IsV1CallSpec
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get
                {
                    return Tag == 2;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal static global::Melronor.Core.CoreEngine.V1SubstMode V1BracketOnly
            {
                [global::Microsoft.FSharp.Core.CompilationMapping(SourceConstructFlags.UnionCase, 3)]
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get
                {
                    return _unique_V1BracketOnly;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal bool IsV1BracketOnly
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get
                {
                    return Tag == 3;
                }
            }

            /// <summary>
            /// Exposes the case number read by the Is properties. Comparison and hashing read _tag
            /// directly.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal int Tag
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get
                {
                    return _tag;
                }
            }

            /// <summary>
            /// Produces the debugger display text using the structured "%+0.8A" printf format.
            /// </summary>
            [global::System.Runtime.CompilerServices.SpecialName]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal object __DebugDisplay()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::Melronor.Core.CoreEngine.V1SubstMode, string>>(new PrintfFormat<FSharpFunc<global::Melronor.Core.CoreEngine.V1SubstMode, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            /// <summary>
            /// Formats the case with the structured "%+A" printf format.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::Melronor.Core.CoreEngine.V1SubstMode, string>>(new PrintfFormat<FSharpFunc<global::Melronor.Core.CoreEngine.V1SubstMode, string>, Unit, string, string, global::Melronor.Core.CoreEngine.V1SubstMode>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders modes by case number, so V1Expr &lt; V1IoSpec &lt; V1CallSpec &lt;
            /// V1BracketOnly. Any instance sorts after null, which returns 1.
            /// </summary>
            public int CompareTo(global::Melronor.Core.CoreEngine.V1SubstMode obj)
            {
                if (obj is null)
                {
                    return 1;
                }
                int tag = _tag;
                int tag2 = obj._tag;
                if (tag == tag2)
                {
                    return 0;
                }
                // With tags in 0..3 the difference stays in -3..3. Example: V1Expr against
                // V1BracketOnly gives 0 - 3 = -3, so V1Expr sorts first.
                return tag - tag2;
            }

            public int CompareTo(object obj)
            {
                // The cast throws InvalidCastException when obj is of another type. A null obj
                // passes the cast and reaches the null branch, which returns 1.
                return CompareTo((global::Melronor.Core.CoreEngine.V1SubstMode)obj);
            }

            /// <summary>
            /// Structural comparison variant. The comparer argument is never consulted, so the
            /// result always matches CompareTo(V1SubstMode).
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                // Same cast rule as above: a value of another type throws here, while null falls
                // through to the check that returns 1.
                global::Melronor.Core.CoreEngine.V1SubstMode v1SubstMode = (global::Melronor.Core.CoreEngine.V1SubstMode)obj;
                if (v1SubstMode is null)
                {
                    return 1;
                }
                int tag = _tag;
                int tag2 = v1SubstMode._tag;
                if (tag == tag2)
                {
                    return 0;
                }
                return tag - tag2;
            }

            /// <summary>
            /// The hash is the tag itself, so equal cases hash equal and the four cases hash to 0
            /// through 3. The comparer is unused.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                return _tag;
            }

            /// <summary>
            /// Delegates to the structural hash with the generic equality comparer, which yields
            /// the same tag value.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Null and objects of any other type yield false instead of throwing, unlike
            /// CompareTo(object).
            /// </summary>
            public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
            {
                global::Melronor.Core.CoreEngine.V1SubstMode other = obj as global::Melronor.Core.CoreEngine.V1SubstMode;
                if (other is null)
                {
                    return false;
                }
                return Equals(other, comp);
            }

            /// <summary>
            /// Compares tags only and ignores the comparer; null gives false.
            /// </summary>
            internal bool Equals(global::Melronor.Core.CoreEngine.V1SubstMode obj, IEqualityComparer comp)
            {
                if (obj is null)
                {
                    return false;
                }
                int tag = _tag;
                int tag2 = obj._tag;
                return tag == tag2;
            }

            /// <summary>
            /// Two modes are equal exactly when their tags match; null is never equal.
            /// </summary>
            public bool Equals(global::Melronor.Core.CoreEngine.V1SubstMode obj)
            {
                if (obj is null)
                {
                    return false;
                }
                int tag = _tag;
                int tag2 = obj._tag;
                return tag == tag2;
            }

            /// <summary>
            /// Uses an "as" type test first, so objects that are not modes compare unequal, then
            /// defers to the typed Equals.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                global::Melronor.Core.CoreEngine.V1SubstMode other = obj as global::Melronor.Core.CoreEngine.V1SubstMode;
                if (other is null)
                {
                    return false;
                }
                return Equals(other);
            }
        }
        /// <summary>
        /// A string-to-string function that applies substituteV1Text with the map and mode captured
        /// when it was built. This lets a fixed substitution be passed wherever a string mapping is
        /// expected.
        /// </summary>
        [global::System.Serializable]
        internal sealed class V1TextMapping : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            /// <summary>
            /// Map from string keys to int values, handed unchanged to substituteV1Text on every
            /// call. The field is public, so assigning it changes later results of this instance.
            /// </summary>
            public global::Microsoft.FSharp.Collections.FSharpMap<string, int> bmap;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Melronor.Core.CoreEngine.V1SubstMode mode;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal V1TextMapping(global::Microsoft.FSharp.Collections.FSharpMap<string, int> bmap, global::Melronor.Core.CoreEngine.V1SubstMode mode)
            {
                this.bmap = bmap;
                this.mode = mode;
            }

            /// <summary>
            /// Returns whatever substituteV1Text gives for the captured map, the captured mode and
            /// the given text.
            /// </summary>
            public override string Invoke(string text)
            {
                return global::Melronor.Core.CoreEngine.substituteV1Text(bmap, mode, text);
            }
        }
        /// <summary>
        /// Lifts a string mapping to optional strings. An absent value stays absent; a present one
        /// is passed through the wrapped mapping and wrapped again.
        /// </summary>
        [global::System.Serializable]
        internal sealed class OptionMapping : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpOption<string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> mapping;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal OptionMapping(global::Microsoft.FSharp.Core.FSharpFunc<string, string> mapping)
            {
                this.mapping = mapping;
            }

            public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(global::Microsoft.FSharp.Core.FSharpOption<string> option)
            {
                // The absent option is represented by null, so null in gives null out without
                // calling the mapping.
                if (option == null)
                {
                    return null;
                }
                // Example: Some "x" with a mapping that returns "y" yields a new Some "y". A null
                // string held inside Some is still passed to the mapping.
                return global::Microsoft.FSharp.Core.FSharpOption<string>.Some(mapping.Invoke(option.Value));
            }
        }
        /// <summary>
        /// Rewrites an InterlockDecl by substituting its expression text in V1Expr mode with the
        /// captured map. There is no mode field because the mode is fixed.
        /// </summary>
        [global::System.Serializable]
        internal sealed class V1InterlockSubstitution : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.InterlockDecl, global::Melronor.Core.InterlockDecl>
        {
            public global::Microsoft.FSharp.Collections.FSharpMap<string, int> bmap;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal V1InterlockSubstitution(global::Microsoft.FSharp.Collections.FSharpMap<string, int> bmap)
            {
                this.bmap = bmap;
            }

            public override global::Melronor.Core.InterlockDecl Invoke(global::Melronor.Core.InterlockDecl ilk)
            {
                // Builds a new declaration instead of changing ilk. ReasonOpt is carried over
                // untouched, so only Expr is ever substituted.
                return new global::Melronor.Core.InterlockDecl(global::Melronor.Core.CoreEngine.substituteV1Text(bmap, global::Melronor.Core.CoreEngine.V1SubstMode.V1Expr, ilk.Expr), ilk.ReasonOpt);
            }
        }
        /// <summary>
        /// Rewrites a TokenAssignOp's expression text in V1Expr mode with the captured map.
        /// </summary>
        [global::System.Serializable]
        internal sealed class V1AssignOpSubstitution : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.TokenAssignOp, global::Melronor.Core.TokenAssignOp>
        {
            public global::Microsoft.FSharp.Collections.FSharpMap<string, int> bmap;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal V1AssignOpSubstitution(global::Microsoft.FSharp.Collections.FSharpMap<string, int> bmap)
            {
                this.bmap = bmap;
            }

            public override global::Melronor.Core.TokenAssignOp Invoke(global::Melronor.Core.TokenAssignOp top)
            {
                // Copies Field as is and passes only ExprText through substitution, returning a
                // new TokenAssignOp.
                return new global::Melronor.Core.TokenAssignOp(top.Field, global::Melronor.Core.CoreEngine.substituteV1Text(bmap, global::Melronor.Core.CoreEngine.V1SubstMode.V1Expr, top.ExprText));
            }
        }
        /// <summary>
        /// Forwards the same way as V1TextMapping: the captured map and mode are applied to each
        /// string given to Invoke.
        /// </summary>
        [global::System.Serializable]
        internal sealed class V1FieldMapping : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            public global::Microsoft.FSharp.Collections.FSharpMap<string, int> bmap;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Melronor.Core.CoreEngine.V1SubstMode mode;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal V1FieldMapping(global::Microsoft.FSharp.Collections.FSharpMap<string, int> bmap, global::Melronor.Core.CoreEngine.V1SubstMode mode)
            {
                this.bmap = bmap;
                this.mode = mode;
            }

            public override string Invoke(string text)
            {
                return global::Melronor.Core.CoreEngine.substituteV1Text(bmap, mode, text);
            }
        }
        /// <summary>
        /// Behaves exactly like V1TextMapping, forwarding each string to substituteV1Text with its
        /// own captured map and mode.
        /// </summary>
        [global::System.Serializable]
        internal sealed class V1ListMapping : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            public global::Microsoft.FSharp.Collections.FSharpMap<string, int> bmap;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Melronor.Core.CoreEngine.V1SubstMode mode;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal V1ListMapping(global::Microsoft.FSharp.Collections.FSharpMap<string, int> bmap, global::Melronor.Core.CoreEngine.V1SubstMode mode)
            {
                this.bmap = bmap;
                this.mode = mode;
            }

            public override string Invoke(string text)
            {
                return global::Melronor.Core.CoreEngine.substituteV1Text(bmap, mode, text);
            }
        }
        /// <summary>
        /// Another string mapping with the same forwarding; its result depends only on the captured
        /// map, the mode and the input text.
        /// </summary>
        [global::System.Serializable]
        internal sealed class V1ItemMapping : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            public global::Microsoft.FSharp.Collections.FSharpMap<string, int> bmap;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Melronor.Core.CoreEngine.V1SubstMode mode;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal V1ItemMapping(global::Microsoft.FSharp.Collections.FSharpMap<string, int> bmap, global::Melronor.Core.CoreEngine.V1SubstMode mode)
            {
                this.bmap = bmap;
                this.mode = mode;
            }

            public override string Invoke(string text)
            {
                return global::Melronor.Core.CoreEngine.substituteV1Text(bmap, mode, text);
            }
        }
        /// <summary>
        /// Same forwarding as the other string mappings: each Invoke call passes the stored map and
        /// mode together with the text to substituteV1Text.
        /// </summary>
        [global::System.Serializable]
        internal sealed class V1EntryMapping : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            public global::Microsoft.FSharp.Collections.FSharpMap<string, int> bmap;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Melronor.Core.CoreEngine.V1SubstMode mode;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal V1EntryMapping(global::Microsoft.FSharp.Collections.FSharpMap<string, int> bmap, global::Melronor.Core.CoreEngine.V1SubstMode mode)
            {
                this.bmap = bmap;
                this.mode = mode;
            }

            public override string Invoke(string text)
            {
                return global::Melronor.Core.CoreEngine.substituteV1Text(bmap, mode, text);
            }
        }
        /// <summary>
        /// Performs the same rewrite as V1InterlockSubstitution: Expr is substituted in V1Expr
        /// mode, ReasonOpt is kept, and a new InterlockDecl is returned.
        /// </summary>
        [global::System.Serializable]
        internal sealed class V1InlineInterlockSubstitution : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.InterlockDecl, global::Melronor.Core.InterlockDecl>
        {
            public global::Microsoft.FSharp.Collections.FSharpMap<string, int> bmap;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal V1InlineInterlockSubstitution(global::Microsoft.FSharp.Collections.FSharpMap<string, int> bmap)
            {
                this.bmap = bmap;
            }

            public override global::Melronor.Core.InterlockDecl Invoke(global::Melronor.Core.InterlockDecl ilk)
            {
                // The original declaration is left unchanged; only the new object carries the
                // substituted expression.
                return new global::Melronor.Core.InterlockDecl(global::Melronor.Core.CoreEngine.substituteV1Text(bmap, global::Melronor.Core.CoreEngine.V1SubstMode.V1Expr, ilk.Expr), ilk.ReasonOpt);
            }
        }
    }
}
