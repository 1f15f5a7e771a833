/*
 * Wraps curried F# functions that take two strings and an int, or one string and an int, and
 * return a string, so that each partial application passes through a small forwarding class. The
 * classes also include string predicates over tokens and over (int, string) pairs, and folders
 * that combine expressions into a conjunction of negations. For a three-step chain such as
 * ComparisonOperandError, applying s1 returns a CurryStringToIntTransform that holds Inner s1.
 * Applying s2 then returns an IntToStringTransform that holds that result applied to s2, and
 * applying n returns the string the inner function gives for s1, s2 and n. No wrapper changes an
 * argument or a result; each one only forwards. The token matchers compare text
 * case-insensitively, and CurrentTokenMatcher reads the token at a shared, mutable position each
 * time it runs.
 */
using System;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.ArtifactScan
{
    public static partial class ArtifactScanSt
    {
        /// <summary>
        /// Head of a three-step chain: given the first string, it runs Inner on it at once and
        /// hands the partial result to CurryStringToIntTransform, so the final string equals Inner
        /// applied to both strings and the int.
        /// </summary>
        internal sealed class ComparisonOperandError : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
        {
            /// <summary>
            /// Curried function that produces the actual text; the constructor sets it, and nothing
            /// in these classes reassigns it.
            /// </summary>
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Inner;

            internal ComparisonOperandError(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> inner)
            {
                Inner = inner;
            }

            /// <summary>
            /// Any work or exception in Inner's first step happens here, when the first string is
            /// supplied, not later when the int arrives.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string arg)
            {
                return new CurryStringToIntTransform(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Last link of the ArithmeticOperandError chain; returns exactly what the wrapped function
        /// returns for the int.
        /// </summary>
        internal sealed class IntToStringForwarder : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringForwarder(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Middle link for ArithmeticOperandError: applies the second string to Inner and wraps the
        /// int-taking result in IntToStringForwarder.
        /// </summary>
        internal sealed class CurryStringToIntForwarder : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal CurryStringToIntForwarder(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string arg)
            {
                return new IntToStringForwarder(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Same shape as ComparisonOperandError but routed through the Forwarder pair; applied to
        /// a, then b, then n, it yields Inner a b n unchanged.
        /// </summary>
        internal sealed class ArithmeticOperandError : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Inner;

            internal ArithmeticOperandError(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string arg)
            {
                return new CurryStringToIntForwarder(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Last link of the ModOperandError chain; passes the int through and returns the inner
        /// result as is.
        /// </summary>
        internal sealed class IntToStringWrapper : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringWrapper(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Two-step chain: one string, then an int, unlike the three-step wrappers that take two
        /// strings before the int.
        /// </summary>
        internal sealed class ModOperandError : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal ModOperandError(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            /// <summary>
            /// Inner's partial result for the string is computed now and stored in the returned
            /// wrapper, so repeated int calls on that object reuse it instead of applying the
            /// string again.
            /// </summary>
            public override FSharpFunc<int, string> Invoke(string arg)
            {
                return new IntToStringWrapper(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Last link of the UnsupportedOperatorError chain; forwards the int unchanged.
        /// </summary>
        internal sealed class IntToStringCaller : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringCaller(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Two-step chain like ModOperandError: for s and then n it returns Inner s n through
        /// IntToStringCaller.
        /// </summary>
        internal sealed class UnsupportedOperatorError : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal UnsupportedOperatorError(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string arg)
            {
                return new IntToStringCaller(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Predicate bound to one token: true when the candidate equals the token's Text3, ignoring
        /// case. For example, Text3 "Mod" matches both "MOD" and "mod", and a null candidate gives
        /// false.
        /// </summary>
        internal sealed class TokenTextMatcher : FSharpFunc<string, bool>
        {
            /// <summary>
            /// Fixed at construction, unlike CurrentTokenMatcher, which looks its token up again on
            /// every call.
            /// </summary>
            public StToken term;

            internal TokenTextMatcher(StToken term)
            {
                this.term = term;
            }

            public override bool Invoke(string s)
            {
                // Ordinal comparison does not use culture rules, so the result does not depend on
                // the current thread's culture.
                return term.Text3.Equals(s, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Last link of the chain headed by CurryStringStringToIntLink; returns the wrapped
        /// function's string for the int.
        /// </summary>
        internal sealed class IntToStringLink : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringLink(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Middle link: applies the second string to Inner and returns an IntToStringLink around
        /// the result.
        /// </summary>
        internal sealed class CurryStringToIntLink : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal CurryStringToIntLink(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string arg)
            {
                return new IntToStringLink(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Head of the Link chain, three-step like ComparisonOperandError; given a, b and n, it
        /// ends in IntToStringLink and returns Inner a b n.
        /// </summary>
        internal sealed class CurryStringStringToIntLink : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Inner;

            internal CurryStringStringToIntLink(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string arg)
            {
                return new CurryStringToIntLink(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Final step of the Bridge pair; a pure pass-through of the int.
        /// </summary>
        internal sealed class IntToStringBridge : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringBridge(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Two-step string-then-int wrapper: applies Inner to the string and returns an
        /// IntToStringBridge that finishes the call with the int.
        /// </summary>
        internal sealed class CurryStringToIntBridge : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal CurryStringToIntBridge(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string arg)
            {
                return new IntToStringBridge(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Final step of the Router pair; returns the inner function's string unchanged.
        /// </summary>
        internal sealed class IntToStringRouter : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringRouter(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Applies the string to Inner right away and defers only the int step to
        /// IntToStringRouter.
        /// </summary>
        internal sealed class CurryStringToIntRouter : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal CurryStringToIntRouter(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string arg)
            {
                return new IntToStringRouter(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Final step of the Adapter pair; forwards the int and returns the inner result.
        /// </summary>
        internal sealed class IntToStringAdapter : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringAdapter(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Same two-step shape as the Bridge and Router pairs; the string step runs here, and the
        /// int step runs in IntToStringAdapter.
        /// </summary>
        internal sealed class CurryStringToIntAdapter : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal CurryStringToIntAdapter(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string arg)
            {
                return new IntToStringAdapter(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Final step of the Delegate pair; pass-through of the int to Inner.
        /// </summary>
        internal sealed class IntToStringDelegate : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringDelegate(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Wraps a string-then-int function so that applying the string yields an
        /// IntToStringDelegate holding the partial result.
        /// </summary>
        internal sealed class CurryStringToIntDelegate : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal CurryStringToIntDelegate(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string arg)
            {
                return new IntToStringDelegate(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Final step of the RelayB pair; forwards the int unchanged.
        /// </summary>
        internal sealed class IntToStringRelayB : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringRelayB(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Applies the string to Inner, then relays the int step through IntToStringRelayB.
        /// </summary>
        internal sealed class CurryStringToIntRelayB : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal CurryStringToIntRelayB(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string arg)
            {
                return new IntToStringRelayB(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Final step of the Handler pair; returns exactly Inner's string for the int.
        /// </summary>
        internal sealed class IntToStringHandler : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringHandler(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// String step of the Handler pair; the partial result is kept in IntToStringHandler for
        /// the int step.
        /// </summary>
        internal sealed class CurryStringToIntHandler : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal CurryStringToIntHandler(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string arg)
            {
                return new IntToStringHandler(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Final step of the Invoker pair; pass-through of the int.
        /// </summary>
        internal sealed class IntToStringInvoker : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringInvoker(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// String step of the Invoker pair; applying s then n returns Inner s n.
        /// </summary>
        internal sealed class CurryStringToIntInvoker : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal CurryStringToIntInvoker(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string arg)
            {
                return new IntToStringInvoker(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Predicate over the token at a moving position, not over a fixed token.
        /// </summary>
        internal sealed class CurrentTokenMatcher : FSharpFunc<string, bool>
        {
            public StToken[] tokens;
            /// <summary>
            /// Ref cell shared with whoever built the matcher; changing pos.contents elsewhere
            /// changes which token the next Invoke inspects, without a new matcher being built.
            /// </summary>
            public FSharpRef<int> pos;

            internal CurrentTokenMatcher(StToken[] tokens, FSharpRef<int> pos)
            {
                this.tokens = tokens;
                this.pos = pos;
            }

            /// <summary>
            /// pos.contents must be a valid index into tokens at call time, or the array access
            /// throws IndexOutOfRangeException. Example: with tokens whose Text3 values are "and"
            /// and "or" and pos.contents at 1, Invoke("Or") is true and Invoke("and") is false.
            /// </summary>
            public override bool Invoke(string s)
            {
                return tokens[pos.contents].Text3.ToUpperInvariant().Equals(s, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Last link of the ComparisonOperandError chain; returns Inner's string for the int.
        /// </summary>
        internal sealed class IntToStringTransform : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringTransform(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Middle link of the ComparisonOperandError chain: applies the second string and wraps the
        /// result in IntToStringTransform.
        /// </summary>
        internal sealed class CurryStringToIntTransform : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal CurryStringToIntTransform(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string arg)
            {
                return new IntToStringTransform(Inner.Invoke(arg));
            }
        }

        /// <summary>
        /// Predicate on (int, string) pairs that checks only the int against an inclusive bound.
        /// With at set to 10, the pair (10, "x") passes, (11, "y") fails, and the string plays no
        /// part.
        /// </summary>
        internal sealed class OffsetAtOrBeforeMatcher : FSharpFunc<Tuple<int, string>, bool>
        {
            public int at;

            internal OffsetAtOrBeforeMatcher(int at)
            {
                this.at = at;
            }

            public override bool Invoke(Tuple<int, string> tupledArg)
            {
                return tupledArg.Item1 <= at;
            }
        }

        /// <summary>
        /// Two-argument folder that negates each expression and joins it to the running result with
        /// "and".
        /// </summary>
        internal sealed class NegatedConjunctionFold : OptimizedClosures.FSharpFunc<FSharpOption<ScalarExpression>, ScalarExpression, FSharpOption<ScalarExpression>>
        {
            /// <summary>
            /// Holds no state, so one shared instance serves every use.
            /// </summary>
            internal static readonly NegatedConjunctionFold Instance = new NegatedConjunctionFold();

            internal NegatedConjunctionFold()
            {
            }

            public override FSharpOption<ScalarExpression> Invoke(FSharpOption<ScalarExpression> acc, ScalarExpression prev)
            {
                var negated = ScalarExpression.NewScalarUnary("not", prev);
                // F# represents None as null, so a null acc means nothing has been folded yet, and
                // the first negation becomes the result alone. Tracing a, b, c from None gives
                // Some(not a), then Some(and(not a, not b)), then Some(and(and(not a, not b), not
                // c)); the tree nests to the left.
                if ((object)acc == null)
                {
                    return FSharpOption<ScalarExpression>.Some(negated);
                }
                // Every call returns Some, so a null acc can come only from the starting state the
                // caller passes in.
                return FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBinary("and", acc.Value, negated));
            }
        }

        /// <summary>
        /// Body identical to NegatedConjunctionFold; for the same accumulator and input, both build
        /// the same expression tree.
        /// </summary>
        internal sealed class NegatedConjunctionFoldAlt : OptimizedClosures.FSharpFunc<FSharpOption<ScalarExpression>, ScalarExpression, FSharpOption<ScalarExpression>>
        {
            internal static readonly NegatedConjunctionFoldAlt Instance = new NegatedConjunctionFoldAlt();

            internal NegatedConjunctionFoldAlt()
            {
            }

            public override FSharpOption<ScalarExpression> Invoke(FSharpOption<ScalarExpression> acc, ScalarExpression prev)
            {
                // Each incoming expression is wrapped in a unary "not" before any joining, so no
                // input enters the conjunction un-negated.
                var negated = ScalarExpression.NewScalarUnary("not", prev);
                if ((object)acc == null)
                {
                    return FSharpOption<ScalarExpression>.Some(negated);
                }
                return FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBinary("and", acc.Value, negated));
            }
        }
    }
}
