/*
 * Wraps GuardExpressions helper logic as F# function objects so it can be passed to FSharp list,
 * map and string module functions. Stateless closures expose one shared static Instance, while
 * capturing closures keep their captured values in public fields set by the constructor and
 * forward each call, with those values, to static functions such as substituteBindings, format,
 * translateLegacy and esn. The closures cover rendering segment text, blanking regex matches,
 * whitespace tests, collecting references, substituting bound indices, translating legacy
 * expressions into equality and OR forms, and type checking at a depth. The closures that take a
 * result return an option holding the Problem for errors and null (None) for Ok, so callers can
 * pick the failures out.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Reflection;
using Unit = Microsoft.FSharp.Core.Unit;
using OptimizedClosures = Microsoft.FSharp.Core.OptimizedClosures;

namespace Melronor.Core
{
    public static partial class GuardExpressions
    {
        internal partial class ParseFailure : Exception, IStructuralEquatable
        {
            /// <summary>
            /// Equality accepts only exceptions; null or any non-Exception object compares unequal.
            /// </summary>
            public override bool Equals(object obj)
            {
                Exception other = obj as Exception;
                if (other != null)
                {
                    // Delegates to the Exception overload so that overload holds the equality
                    // rules.
                    return Equals(other);
                }
                return false;
            }
        }

        [Serializable]
        internal sealed class SegmentDisplayText : FSharpFunc<Segment, string>
        {
            /// <summary>
            /// A single shared instance is enough because the closure holds no state.
            /// </summary>
            internal static readonly SegmentDisplayText Instance = new SegmentDisplayText();

            [DebuggerNonUserCode]
            internal SegmentDisplayText()
            {
            }

            public override string Invoke(Segment s)
            {
                // Indices are joined with commas inside brackets, e.g. Name "a" with Indices ["i";
                // "2"] renders as "a[i,2]", and empty Indices render as just "a".
                string indices = s.Indices.IsEmpty
                    ? ""
                    : string.Concat("[", StringModule.Concat(",", s.Indices), "]");
                return string.Concat(s.Name, indices);
            }
        }

        [Serializable]
        internal sealed class SegmentCanonical : FSharpFunc<Segment, string>
        {
            internal static readonly SegmentCanonical Instance = new SegmentCanonical();

            [DebuggerNonUserCode]
            internal SegmentCanonical()
            {
            }

            public override string Invoke(Segment s)
            {
                // Forwards to segmentCanonicalText so the canonical form can be mapped over lists
                // of segments.
                return segmentCanonicalText(s);
            }
        }

        [Serializable]
        internal sealed class BlankExceptNewline : FSharpFunc<char, char>
        {
            internal static readonly BlankExceptNewline Instance = new BlankExceptNewline();

            [DebuggerNonUserCode]
            internal BlankExceptNewline()
            {
            }

            public override char Invoke(char c)
            {
                // The output has the same length as the input and keeps every newline, so offsets
                // and line positions of the surrounding text do not move.
                return c == '\n' ? '\n' : ' ';
            }
        }

        internal static class BlankMatch
        {
            /// <summary>
            /// Used as a regex match evaluator: each match is replaced by text of equal length.
            /// </summary>
            internal static string Invoke(Match m)
            {
                // A match that opens with a double quote is returned verbatim.
                if (m.Value.StartsWith("\"", StringComparison.Ordinal))
                {
                    return m.Value;
                }
                // Any other match becomes spaces with its newlines kept, e.g. "ab\ncd" becomes "
                // \n  ".
                return StringModule.Map(BlankExceptNewline.Instance, m.Value);
            }
        }

        [Serializable]
        internal sealed class NotWhiteSpace : FSharpFunc<char, bool>
        {
            internal static readonly NotWhiteSpace Instance = new NotWhiteSpace();

            [DebuggerNonUserCode]
            internal NotWhiteSpace()
            {
            }

            public override bool Invoke(char x)
            {
                // Returns true for any character that is not Unicode whitespace, for use with
                // filter and exists style functions.
                return !char.IsWhiteSpace(x);
            }
        }

        [Serializable]
        internal sealed class NotWhiteSpace2 : FSharpFunc<char, bool>
        {
            internal static readonly NotWhiteSpace2 Instance = new NotWhiteSpace2();

            [DebuggerNonUserCode]
            internal NotWhiteSpace2()
            {
            }

            public override bool Invoke(char x)
            {
                // Applies the same test as NotWhiteSpace.
                return !char.IsWhiteSpace(x);
            }
        }

        [Serializable]
        internal sealed class NotWhiteSpace3 : FSharpFunc<char, bool>
        {
            internal static readonly NotWhiteSpace3 Instance = new NotWhiteSpace3();

            [DebuggerNonUserCode]
            internal NotWhiteSpace3()
            {
            }

            public override bool Invoke(char x)
            {
                // Applies the same test as NotWhiteSpace.
                return !char.IsWhiteSpace(x);
            }
        }

        [Serializable]
        internal sealed class NotWhiteSpace4 : FSharpFunc<char, bool>
        {
            internal static readonly NotWhiteSpace4 Instance = new NotWhiteSpace4();

            [DebuggerNonUserCode]
            internal NotWhiteSpace4()
            {
            }

            public override bool Invoke(char x)
            {
                // Applies the same test as NotWhiteSpace.
                return !char.IsWhiteSpace(x);
            }
        }

        [Serializable]
        internal sealed class ReferencesOf : FSharpFunc<Expr, FSharpList<Reference>>
        {
            internal static readonly ReferencesOf Instance = new ReferencesOf();

            [DebuggerNonUserCode]
            internal ReferencesOf()
            {
            }

            public override FSharpList<Reference> Invoke(Expr expr)
            {
                // Forwards to references so it can be collected across a list of expressions.
                return references(expr);
            }
        }

        [Serializable]
        internal sealed class SubstituteBindings : FSharpFunc<Expr, Expr>
        {
            /// <summary>
            /// Maps a name to the integer that replaces it in the expression.
            /// </summary>
            public FSharpMap<string, int> bindings;

            [DebuggerNonUserCode]
            internal SubstituteBindings(FSharpMap<string, int> bindings)
            {
                this.bindings = bindings;
            }

            public override Expr Invoke(Expr expression)
            {
                // The captured map is passed along with each expression, so one closure applies
                // the same bindings to every element it is mapped over.
                return substituteBindings(bindings, expression);
            }
        }

        [Serializable]
        internal sealed class SubstituteIndex : FSharpFunc<string, string>
        {
            public FSharpMap<string, int> bindings;

            [DebuggerNonUserCode]
            internal SubstituteIndex(FSharpMap<string, int> bindings)
            {
                this.bindings = bindings;
            }

            public override string Invoke(string name)
            {
                // TryFind yields null (None) when the name is not bound.
                FSharpOption<int> bound = MapModule.TryFind(name, bindings);
                if (bound == null)
                {
                    // An unbound name is kept as it is, e.g. with bindings {i -> 3}, "j" stays
                    // "j".
                    return name;
                }
                // A bound name becomes its number in invariant culture, so "i" with i -> 3 gives
                // "3" whatever the current culture is.
                return bound.Value.ToString(null, CultureInfo.InvariantCulture);
            }
        }

        [Serializable]
        internal sealed class SubstituteSegment : FSharpFunc<Segment, Segment>
        {
            /// <summary>
            /// Per-index mapping, in practice a SubstituteIndex over the same bindings.
            /// </summary>
            public FSharpFunc<string, string> substituteIndex;

            [DebuggerNonUserCode]
            internal SubstituteSegment(FSharpFunc<string, string> substituteIndex)
            {
                this.substituteIndex = substituteIndex;
            }

            public override Segment Invoke(Segment segment)
            {
                // A new Segment is built: Name, RawName and Token are copied and only the indices
                // are mapped, so a[i] with i -> 3 gets indices ["3"].
                return new Segment(segment.Name, segment.RawName, ListModule.Map(substituteIndex, segment.Indices), segment.Token);
            }
        }

        [Serializable]
        internal sealed class FormatExpr : FSharpFunc<Expr, string>
        {
            /// <summary>
            /// Passed unchanged to format for every expression this closure renders.
            /// </summary>
            public bool execution;

            [DebuggerNonUserCode]
            internal FormatExpr(bool execution)
            {
                this.execution = execution;
            }

            public override string Invoke(Expr expr)
            {
                return format(execution, expr);
            }
        }

        [Serializable]
        internal sealed class TranslateLegacy : FSharpFunc<Expr, FSharpResult<Expr, Problem>>
        {
            /// <summary>
            /// Handed through to translateLegacy on each call.
            /// </summary>
            public FSharpFunc<Expr, FSharpResult<Expr, Problem>> bindEdge;

            [DebuggerNonUserCode]
            internal TranslateLegacy(FSharpFunc<Expr, FSharpResult<Expr, Problem>> bindEdge)
            {
                this.bindEdge = bindEdge;
            }

            public override FSharpResult<Expr, Problem> Invoke(Expr expr)
            {
                return translateLegacy(bindEdge, expr);
            }
        }

        [Serializable]
        internal sealed class TranslationError : FSharpFunc<FSharpResult<Expr, Problem>, FSharpOption<Problem>>
        {
            internal static readonly TranslationError Instance = new TranslationError();

            [DebuggerNonUserCode]
            internal TranslationError()
            {
            }

            public override FSharpOption<Problem> Invoke(FSharpResult<Expr, Problem> result)
            {
                if (result.IsError)
                {
                    // An error result yields its Problem, and an Ok result yields None, so choose
                    // or tryPick sees only failures.
                    return FSharpOption<Problem>.Some(result.ErrorValue);
                }
                return null;
            }
        }

        [Serializable]
        internal sealed class TranslateEquality : FSharpFunc<Expr, Expr>
        {
            /// <summary>
            /// bindEdge drives translation of each value, t is the token for the new node, and x is
            /// the left-hand side shared by every generated equality.
            /// </summary>
            public FSharpFunc<Expr, FSharpResult<Expr, Problem>> bindEdge;
            public Token t;
            public Expr x;

            [DebuggerNonUserCode]
            internal TranslateEquality(FSharpFunc<Expr, FSharpResult<Expr, Problem>> bindEdge, Token t, Expr x)
            {
                this.bindEdge = bindEdge;
                this.t = t;
                this.x = x;
            }

            public override Expr Invoke(Expr v)
            {
                // Unlike TranslateLegacy this throws instead of returning a Problem, so it must
                // only be mapped over values whose translation is already known to succeed.
                FSharpResult<Expr, Problem> translated = translateLegacy(bindEdge, v);
                if (translated.IsError)
                {
                    throw new Exception("Checked translation");
                }
                // Builds x = v' with the captured token, e.g. values [1; 2] give x = 1' and x =
                // 2'.
                return Expr.NewBinary(t, "=", x, translated.ResultValue);
            }
        }

        [Serializable]
        internal sealed class CombineOr : OptimizedClosures.FSharpFunc<Expr, Expr, Expr>
        {
            public Token t;

            [DebuggerNonUserCode]
            internal CombineOr(Token t)
            {
                this.t = t;
            }

            public override Expr Invoke(Expr a, Expr b)
            {
                // A binary combiner for reduce or fold, e.g. a left reduce over [e1; e2; e3]
                // yields (e1 OR e2) OR e3, with every node carrying token t.
                return Expr.NewBinary(t, "OR", a, b);
            }
        }

        [Serializable]
        internal sealed class CheckAtDepth : OptimizedClosures.FSharpFunc<int, Expr, FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem>>
        {
            /// <summary>
            /// maxDepth and resolve stay the same for every call, while depth and expression come
            /// from each invocation.
            /// </summary>
            public int maxDepth;
            public FSharpFunc<Reference, FSharpResult<ScalarType, Problem>> resolve;

            [DebuggerNonUserCode]
            internal CheckAtDepth(int maxDepth, FSharpFunc<Reference, FSharpResult<ScalarType, Problem>> resolve)
            {
                this.maxDepth = maxDepth;
                this.resolve = resolve;
            }

            public override FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem> Invoke(int depth, Expr expression)
            {
                // The Ok value pairs the ScalarType with an optional Value.
                return esn(maxDepth, resolve, depth, expression);
            }
        }

        [Serializable]
        internal sealed class CheckError : FSharpFunc<FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem>, FSharpOption<Problem>>
        {
            internal static readonly CheckError Instance = new CheckError();

            [DebuggerNonUserCode]
            internal CheckError()
            {
            }

            public override FSharpOption<Problem> Invoke(FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem> result)
            {
                if (result.IsError)
                {
                    // The Problem is lifted into Some, and Ok results give None.
                    return FSharpOption<Problem>.Some(result.ErrorValue);
                }
                return null;
            }
        }

        [Serializable]
        internal sealed class HasOtherType : FSharpFunc<FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem>, bool>
        {
            /// <summary>
            /// The type every successful result is compared against.
            /// </summary>
            public ScalarType et;

            [DebuggerNonUserCode]
            internal HasOtherType(ScalarType et)
            {
                this.et = et;
            }

            public override bool Invoke(FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem> result)
            {
                if (result.IsOk)
                {
                    ScalarType actual = result.ResultValue.Item1;
                    // Uses F# generic equality, so structurally equal ScalarType values count as
                    // the same type.
                    return !actual.Equals(et, LanguagePrimitives.GenericEqualityComparer);
                }
                // Error results are never counted as type mismatches, so this predicate only flags
                // Ok results whose type differs from et.
                return false;
            }
        }
    }
}
