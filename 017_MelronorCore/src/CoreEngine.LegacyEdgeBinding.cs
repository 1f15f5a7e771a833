/*
 * Resolves legacy edge expressions through guard edge bindings, and supplies small function
 * objects that other CoreEngine code hands to F# list and string operations. The bzh closure holds
 * the bindings, a shared source context, a shared set of applied binding indices, the expression
 * origin and a reference resolver. Each Invoke selects the bindings that fit the origin and the
 * edge, and requires them to agree on one reference. It then checks that reference against the
 * declared systems and their observes, and returns either a reference expression or the error
 * built by dtl. Only on success does it record the matched binding indices in the shared set. The
 * stateless helpers are kept as static singletons, and the rest capture the values they compare or
 * wrap.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using static Melronor.Core.GuardExpressions;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Unit = Microsoft.FSharp.Core.Unit;


namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        /// <summary>
        /// Function object that maps one legacy edge expression to a resolved reference expression
        /// or a Problem. All of its state is captured at construction, so one instance can be
        /// invoked for many edges in the same origin.
        /// </summary>
        [Serializable]
        internal sealed class bzh : FSharpFunc<Expr, FSharpResult<Expr, Problem>> {
            /// <summary>
            /// Candidate bindings. Each binding's zero-based position in this list is the index
            /// that Invoke stores in applied.
            /// </summary>
            public FSharpList<GuardEdgeBinding> edgeBindings;

            /// <summary>
            /// Read through the ref cell at call time, so Invoke sees whatever context the cell
            /// holds when the edge is resolved, not when the closure was built.
            /// </summary>
            public FSharpRef<SdfSourceContext> context;

            /// <summary>
            /// Holds the same set object as the caller, because the constructor assigns the
            /// reference. Invoke adds indices only on the success path, so a rejected edge leaves
            /// the set untouched.
            /// </summary>
            public HashSet<int> applied;

            /// <summary>
            /// Used three ways: to filter bindings, to pick the current system by SystemIndex, and
            /// to supply the ScopePath shown in the error text.
            /// </summary>
            public ExpressionOrigin origin;

            /// <summary>
            /// Called once per Invoke with the single chosen reference. Its Ok value is checked for
            /// union tag 0 before the edge is accepted.
            /// </summary>
            public FSharpFunc<Reference, FSharpResult<ScalarType, Problem>> resolve;

            [DebuggerNonUserCode]
            internal bzh(FSharpList<GuardEdgeBinding> edgeBindings, FSharpRef<SdfSourceContext> context, HashSet<int> applied, ExpressionOrigin origin, FSharpFunc<Reference, FSharpResult<ScalarType, Problem>> resolve)

            {
                this.edgeBindings = edgeBindings;
                this.context = context;
                this.applied = applied;
                this.origin = origin;
                this.resolve = resolve;
            }

            /// <summary>
            /// Steps, in order: collect the matching bindings, reduce them to one distinct
            /// reference, check the reference's path shape against the declared systems and
            /// observes, and resolve its type. Every step that fails ends in the same dtl error.
            /// </summary>
            public override FSharpResult<Expr, Problem> Invoke(Expr edge)
            {
                // The token is needed only to place the error, and the success path does not use
                // it.
                Token dummyToken = tokenOf(edge);
                // Read right to left. MapIndexed pairs each binding with its position, Filter
                // keeps the pairs accepted for this origin, and Choose keeps the pairs
                // MatchEdgeBinding returns Some for on this edge. For example, bindings [A, B, C]
                // where only B and C pass give [(1,B),(2,C)], and those indices are the ones later
                // added to applied.
                FSharpList<Tuple<int, GuardEdgeBinding>> directMatchBindings = ListModule.Choose<Tuple<int, GuardEdgeBinding>, Tuple<int, GuardEdgeBinding>>((FSharpFunc<Tuple<int, GuardEdgeBinding>, FSharpOption<Tuple<int, GuardEdgeBinding>>>)new MatchEdgeBinding(edge), Microsoft.FSharp.Collections.ListModule.Filter<Tuple<int, GuardEdgeBinding>>((FSharpFunc<Tuple<int, GuardEdgeBinding>, bool>)new BindingMatchesOrigin(origin), Microsoft.FSharp.Collections.ListModule.MapIndexed<GuardEdgeBinding, Tuple<int, GuardEdgeBinding>>((FSharpFunc<int, FSharpFunc<GuardEdgeBinding, Tuple<int, GuardEdgeBinding>>>)PairIndexWithBinding.Instance, edgeBindings)));
                // Bindings that ParseBindingReference returns None for are dropped here.
                // DistinctBy on the text keeps the first pair for each text, so B and C both
                // yielding text "x" leave one leaf.
                FSharpList<Tuple<string, Reference>> leafReferences = Microsoft.FSharp.Collections.ListModule.DistinctBy<Tuple<string, Reference>, string>((FSharpFunc<Tuple<string, Reference>, string>)ReferenceTextSelector.Instance, Microsoft.FSharp.Collections.ListModule.Choose<Tuple<int, GuardEdgeBinding>, Tuple<string, Reference>>((FSharpFunc<Tuple<int, GuardEdgeBinding>, FSharpOption<Tuple<string, Reference>>>)ParseBindingReference.Instance, directMatchBindings));
                // No match, or more than one distinct target among the matched bindings.
                if (directMatchBindings.TailOrNull == null || leafReferences.Length != 1 || leafReferences.Length != Microsoft.FSharp.Collections.ListModule.Distinct<string>(Microsoft.FSharp.Collections.ListModule.Map<Tuple<int, GuardEdgeBinding>, string>((FSharpFunc<Tuple<int, GuardEdgeBinding>, string>)TrimBindingValue.Instance, directMatchBindings)).Length)
                {
                    // The third test counts the distinct trimmed values of all matched bindings,
                    // including those whose reference did not parse. Two bindings that parse to
                    // the same text but trim to different values therefore still fail, because
                    // that count is 2 while the leaf count is 1.
                    return dtl(origin, dummyToken, null);
                }

                // The earlier check guarantees that leafReferences has exactly one element here.
                Tuple<string, Reference> leaf = leafReferences.Head;
                Reference leaf_header = leaf.Item2;
                // The path shape decides the lookup below. With FSharpList, a null TailOrNull
                // means the list is empty.
                FSharpList<Segment> segments = leaf_header.segments;
                bool directResult;
                // A path of exactly one segment is looked up in the current system. The segment
                // must have an empty index list, and it must match exactly one observation
                // there.
                if (segments.TailOrNull != null && segments.TailOrNull.TailOrNull == null)
                {
                    // Path has exactly one segment: non-empty, and its tail is empty.
                    Segment single = segments.HeadOrDefault;
                    // A non-empty index list rejects the path even if an observe with that name
                    // exists.
                    if (single.Indices.TailOrNull != null)
                    {
                        directResult = false;
                    }
                    else
                    {
                        // TryItem returns None when SystemIndex is outside the systems list, and
                        // the lookup then gives false rather than throwing.
                        FSharpOption<SystemDecl> singleContextOpt = Microsoft.FSharp.Collections.ListModule.TryItem<SystemDecl>(origin.SystemIndex, context.contents.DeclaredProject.Systems);
                        // The count must be exactly 1. No matching observe and two observes
                        // matching the alias are both rejected.
                        FSharpOption<bool> @bool = singleContextOpt != null ? FSharpOption<bool>.Some(Microsoft.FSharp.Collections.ListModule.Filter<ObserveDecl>((FSharpFunc<ObserveDecl, bool>)new ObserveMatchesAlias(single), singleContextOpt.Value.Observes).Length == 1) : null;
                        directResult = @bool != null ? @bool.Value : false;
                    }
                }
                else if (segments.TailOrNull != null && segments.TailOrNull.TailOrNull.TailOrNull == null && segments.TailOrNull.HeadOrDefault.Indices.TailOrNull == null)
                {
                    // Path has exactly two segments, system then variable. Only the second segment
                    // must have empty indices, and the first segment's indices are not checked.
                    Segment sysSeg = segments.HeadOrDefault;
                    Segment varSeg = segments.TailOrNull.HeadOrDefault;
                    // Searched across all declared systems, not only the origin's system, so a
                    // path may name any system.
                    FSharpList<SystemDecl> systemMatches = Microsoft.FSharp.Collections.ListModule.Filter<SystemDecl>((FSharpFunc<SystemDecl, bool>)new SystemMatchesOwner(sysSeg), context.contents.DeclaredProject.Systems);
                    // Exactly one system must carry that name. A duplicated name fails the same
                    // way as an unknown one.
                    if (systemMatches.TailOrNull != null && systemMatches.TailOrNull.TailOrNull == null)
                    {
                        SystemDecl m = systemMatches.HeadOrDefault;
                        // As in the one-segment case, the named system must contain exactly one
                        // matching observe.
                        directResult = Microsoft.FSharp.Collections.ListModule.Filter<ObserveDecl>((FSharpFunc<ObserveDecl, bool>)new ObserveMatchesAlias2(varSeg), m.Observes).Length == 1;
                    }
                    else
                    {
                        directResult = false;
                    }
                }
                else
                {
                    // Paths of three or more segments, and a two-segment path whose variable
                    // segment has indices, are never resolved.
                    directResult = false;
                }

                // The resolver runs whatever directResult is, so any effects it has happen even
                // for paths already rejected above. Its result only counts when directResult is
                // true.
                FSharpResult<ScalarType, Problem> resolved = this.resolve.Invoke(leaf_header);
                // Both the path check and the resolver must agree, and the resolved ScalarType
                // must be the union case with tag 0. An Error from the resolver is not passed
                // through; it becomes the generic dtl error.
                if (directResult && resolved.IsOk && resolved.ResultValue.Tag == 0)
                {
                    FSharpList<Tuple<int, GuardEdgeBinding>> directMatchBindings_0039_ = directMatchBindings;
                    // Every matched binding is recorded, not just the first one. Adding an index
                    // that is already in the HashSet has no effect, so repeated rvelteria is
                    // harmless.
                    while (directMatchBindings_0039_.TailOrNull != null)
                    {
                        Tuple<int, GuardEdgeBinding> _arg = directMatchBindings_0039_.HeadOrDefault;
                        // HashSet.Add returns false for a duplicate index. That value is discarded
                        // on purpose, because only membership matters.
                        _ = applied.Add(_arg.Item1);
                        directMatchBindings_0039_ = directMatchBindings_0039_.TailOrNull;
                    }

                    // The result wraps the parsed Reference, not the binding's raw text, so
                    // callers receive the same segments that were checked above.
                    return FSharpResult<Expr, Problem>.NewOk(Expr.NewRef(leaf_header));
                }

                // Reached when any check fails, including a resolver Error or a non-zero tag.
                // Every case gives the same message, so the token is the only thing that tells
                // failing edges apart.
                return dtl(origin, dummyToken, null);
            }
        }

        /// <summary>
        /// A legacy edge that no guard edge binding resolves: no binding for this scope and
        /// expression, several different pulse targets, or a target that is not exactly one
        /// declared BOOL observe.
        /// </summary>
        internal static FSharpResult<Expr, Problem> dtl(ExpressionOrigin origin, Token token, Unit unitVar)
        {
            // unitVar is never read, and callers pass null. The text names only the scope path, so
            // several failures in one scope produce identical messages that differ only by token.
            return FSharpResult<Expr, Problem>.NewError(new Problem(ProblemKind.Unresolved, token,
                "Legacy edge in '" + origin.ScopePath + "' needs exactly one guard edge binding for this scope and expression whose pulse reference names one declared BOOL observe; no implicit pulse is created."));
        }

        /// <summary>
        /// Generic function value. Each Specialize&lt;T&gt; call allocates a new bzj&lt;T&gt; that
        /// refers back to this instance.
        /// </summary>
        [Serializable]
        internal sealed class bzi : FSharpTypeFunc {
            [DebuggerNonUserCode]
            internal bzi() {
            }

            [DebuggerNonUserCode]
            public override object Specialize<T>() {
                return (object)new bzj<T>(this);
            }

            /// <summary>
            /// Shared instance. bzi has no fields, so a single object serves every caller.
            /// </summary>
            internal static readonly bzi elr = new bzi();
        }

        /// <summary>
        /// Typed view of bzi for one element type T. Invoke forwards the list to dtm&lt;T&gt;.
        /// </summary>
        [Serializable]
        internal sealed class bzj<T> : FSharpFunc<FSharpList<T>, FSharpOption<T>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public bzi els;

            [DebuggerNonUserCode]
            internal bzj(bzi b)

            {
                // Stored only for the debugger; Invoke never reads it.
                this.els = b;
            }

            public override FSharpOption<T> Invoke(FSharpList<T> _arg2)
            {
                return dtm<T>(_arg2);
            }
        }

        /// <summary>
        /// Closure over five captured values. Invoke passes all of them, unchanged and in
        /// constructor order, to dtn together with the expression.
        /// </summary>
        [Serializable]
        internal sealed class bzk : FSharpFunc<Expr, Expr>
        {
            public FSharpFunc<Reference, FSharpResult<ScalarType, Problem>> resolveLegacy;

            public FSharpFunc<Reference, FSharpResult<ScalarType, Problem>> resolve;

            public FSharpTypeFunc trySingle;

            public FSharpOption<SystemDecl> currentSysOpt;

            public FSharpRef<SdfSourceContext> context;

            [DebuggerNonUserCode]
            internal bzk(FSharpFunc<Reference, FSharpResult<ScalarType, Problem>> resolveLegacy, FSharpFunc<Reference, FSharpResult<ScalarType, Problem>> resolve, FSharpTypeFunc trySingle, FSharpOption<SystemDecl> currentSysOpt, FSharpRef<SdfSourceContext> context)

            {
                this.resolveLegacy = resolveLegacy;
                this.resolve = resolve;
                this.trySingle = trySingle;
                this.currentSysOpt = currentSysOpt;
                this.context = context;
            }

            /// <summary>
            /// Adds no logic of its own, so the behaviour lives entirely in dtn and the captured
            /// arguments.
            /// </summary>
            public override Expr Invoke(Expr expr)
            {
                return dtn(this.resolveLegacy, this.resolve, this.trySingle, this.currentSysOpt, this.context, expr);
            }
        }

        /// <summary>
        /// Predicate comparing a variable's name with the segment name. string.Equals is ordinal
        /// and case-sensitive, and the segment's indices are ignored.
        /// </summary>
        [Serializable]
        internal sealed class bzl : FSharpFunc<VariableDecl, bool> {
            public Segment single;

            [DebuggerNonUserCode]
            internal bzl(Segment single)

            {
                this.single = single;
            }

            public override bool Invoke(VariableDecl v)
            {
                return string.Equals(v.Name, this.single.Name);
            }
        }

        /// <summary>
        /// Selects systems whose name equals the segment name, using the same ordinal,
        /// case-sensitive comparison.
        /// </summary>
        [Serializable]
        internal sealed class bzm : FSharpFunc<SystemDecl, bool> {
            public Segment sysSeg;

            [DebuggerNonUserCode]
            internal bzm(Segment sysSeg)

            {
                this.sysSeg = sysSeg;
            }

            public override bool Invoke(SystemDecl s)
            {
                return string.Equals(s.Name, this.sysSeg.Name);
            }
        }

        /// <summary>
        /// Same test as bzl, captured under the name of the variable segment in a two-segment path.
        /// </summary>
        [Serializable]
        internal sealed class bzn : FSharpFunc<VariableDecl, bool> {
            public Segment varSeg;

            [DebuggerNonUserCode]
            internal bzn(Segment varSeg)

            {
                this.varSeg = varSeg;
            }

            public override bool Invoke(VariableDecl v)
            {
                return string.Equals(v.Name, this.varSeg.Name);
            }
        }

        /// <summary>
        /// Appends one newline, so "a" becomes "a\n" and an empty string becomes "\n".
        /// </summary>
        [Serializable]
        internal sealed class bzo : FSharpFunc<string, string> {
            [DebuggerNonUserCode]
            internal bzo() {
            }

            public override string Invoke(string comment)
            {
                return comment + "\n";
            }

            internal static readonly bzo elt = new bzo();
        }

        /// <summary>
        /// True only for a token whose Val is exactly "v1". Case matters, and a null Val gives
        /// false.
        /// </summary>
        [Serializable]
        internal sealed class bzp : FSharpFunc<Tok, bool> {
            [DebuggerNonUserCode]
            internal bzp() {
            }

            public override bool Invoke(Tok t)
            {
                return string.Equals(t.Val, "v1");
            }

            internal static readonly bzp elu = new bzp();
        }

        /// <summary>
        /// Adapts formatMigrationIdent to an F# function value so it can be passed to list maps.
        /// </summary>
        [Serializable]
        internal sealed class bzq : FSharpFunc<string, string> {
            [DebuggerNonUserCode]
            internal bzq() {
            }

            public override string Invoke(string name)
            {
                return formatMigrationIdent(name);
            }

            internal static readonly bzq elv = new bzq();
        }

        /// <summary>
        /// Range-overlap test on half-open ranges [ts, te) against each tuple's (start, end). For
        /// ts=5, te=10, the tuple (8,12) gives 5&lt;12 and 10&gt;8, so true, while (10,15) gives
        /// 10&gt;10 false, so ranges that only touch do not overlap.
        /// </summary>
        [Serializable]
        internal sealed class bzr : FSharpFunc<Tuple<int, int, string>, bool> {
            public int ts;

            public int te;

            [DebuggerNonUserCode]
            internal bzr(int ts, int te)

            {
                this.ts = ts;
                this.te = te;
            }

            public override bool Invoke(Tuple<int, int, string> tupledArg)
            {
                int os = tupledArg.Item1;
                int oe = tupledArg.Item2;
                // When ts is not below oe, the second comparison is skipped and the result is
                // false.
                return (this.ts < oe) ? (this.te > os) : false;
            }
        }

        /// <summary>
        /// Comparer on Item1 that sorts in descending order. For a.Item1=3 and b.Item1=7 it returns
        /// 1, so a sorts after b.
        /// </summary>
        [Serializable]
        internal sealed class bzs : OptimizedClosures.FSharpFunc<Tuple<int, int, string>, Tuple<int, int, string>, int>
        {
            [DebuggerNonUserCode]
            internal bzs() {
            }

            public override int Invoke(Tuple<int, int, string> a, Tuple<int, int, string> b)
            {
                int index = b.Item1;
                int index2 = a.Item1;
                // Builds the sign from two comparisons instead of subtracting, which cannot
                // overflow for extreme int values.
                return ((index > index2) ? 1 : 0) - ((index < index2) ? 1 : 0);
            }

            internal static readonly bzs elw = new bzs();
        }

        [Serializable]
        internal sealed class bzt : FSharpFunc<Minted4IdBundle, string> {
            [DebuggerNonUserCode]
            internal bzt() {
            }

            public override string Invoke(Minted4IdBundle item)
            {
                // Projects the LogicId field, for use as a key or a value in list operations.
                return item.LogicId;
            }

            internal static readonly bzt elx = new bzt();
        }

        /// <summary>
        /// Same LogicId projection as bzt, as a separate singleton.
        /// </summary>
        [Serializable]
        internal sealed class bzu : FSharpFunc<Minted4IdBundle, string> {
            [DebuggerNonUserCode]
            internal bzu() {
            }

            public override string Invoke(Minted4IdBundle t) {
                return t.LogicId;
            }

            internal static readonly bzu ely = new bzu();
        }

        /// <summary>
        /// Wraps a one-argument string function and forwards each call to it unchanged.
        /// </summary>
        [Serializable]
        internal sealed class bzv : FSharpFunc<string, string> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            [DebuggerNonUserCode]
            internal bzv(FSharpFunc<string, string> clo2)

            {
                this.clo2 = clo2;
            }

            public override string Invoke(string arg20)
            {
                return this.clo2.Invoke(arg20);
            }
        }

        /// <summary>
        /// Curried two-argument wrapper. Applying the first argument calls clo1, then wraps the
        /// returned function in bzv, so both arguments reach the captured function in order.
        /// </summary>
        [Serializable]
        internal sealed class bzw : FSharpFunc<string, FSharpFunc<string, string>> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo1;

            [DebuggerNonUserCode]
            internal bzw(FSharpFunc<string, FSharpFunc<string, string>> clo1)

            {
                this.clo1 = clo1;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
                return new bzv(clo2);
            }
        }

        /// <summary>
        /// int-argument counterpart of bzv, forwarding to the captured function.
        /// </summary>
        [Serializable]
        internal sealed class bzx : FSharpFunc<int, string> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> clo2;

            [DebuggerNonUserCode]
            internal bzx(FSharpFunc<int, string> clo2)

            {
                this.clo2 = clo2;
            }

            public override string Invoke(int arg20)
            {
                return this.clo2.Invoke(arg20);
            }
        }

        /// <summary>
        /// Curried wrapper for a function taking a string and then an int. The partial application
        /// is re-wrapped in bzx.
        /// </summary>
        [Serializable]
        internal sealed class bzy : FSharpFunc<string, FSharpFunc<int, string>> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> clo1;

            [DebuggerNonUserCode]
            internal bzy(FSharpFunc<string, FSharpFunc<int, string>> clo1)

            {
                this.clo1 = clo1;
            }

            public override FSharpFunc<int, string> Invoke(string arg10)
            {
                FSharpFunc<int, string> clo2 = this.clo1.Invoke(arg10);
                return new bzx(clo2);
            }
        }

        /// <summary>
        /// Forwarding wrapper produced by caa for the second argument.
        /// </summary>
        [Serializable]
        internal sealed class bzz : FSharpFunc<string, string> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            [DebuggerNonUserCode]
            internal bzz(FSharpFunc<string, string> clo2)

            {
                this.clo2 = clo2;
            }

            public override string Invoke(string arg20)
            {
                return this.clo2.Invoke(arg20);
            }
        }

        /// <summary>
        /// Same two-step currying as bzw, returning bzz for the second argument.
        /// </summary>
        [Serializable]
        internal sealed class caa : FSharpFunc<string, FSharpFunc<string, string>> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo1;

            [DebuggerNonUserCode]
            internal caa(FSharpFunc<string, FSharpFunc<string, string>> clo1)

            {
                this.clo1 = clo1;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
                return new bzz(clo2);
            }
        }

        /// <summary>
        /// Forwarding wrapper produced by cac.
        /// </summary>
        [Serializable]
        internal sealed class cab : FSharpFunc<string, string> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            [DebuggerNonUserCode]
            internal cab(FSharpFunc<string, string> clo2)

            {
                this.clo2 = clo2;
            }

            public override string Invoke(string arg20)
            {
                return this.clo2.Invoke(arg20);
            }
        }

        /// <summary>
        /// Same two-step currying as bzw, returning cab.
        /// </summary>
        [Serializable]
        internal sealed class cac : FSharpFunc<string, FSharpFunc<string, string>> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo1;

            [DebuggerNonUserCode]
            internal cac(FSharpFunc<string, FSharpFunc<string, string>> clo1)

            {
                this.clo1 = clo1;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
                return new cab(clo2);
            }
        }

        /// <summary>
        /// Forwarding wrapper produced by cae.
        /// </summary>
        [Serializable]
        internal sealed class cad : FSharpFunc<string, string> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            [DebuggerNonUserCode]
            internal cad(FSharpFunc<string, string> clo2)

            {
                this.clo2 = clo2;
            }

            public override string Invoke(string arg20)
            {
                return this.clo2.Invoke(arg20);
            }
        }

        /// <summary>
        /// Same two-step currying as bzw, returning cad.
        /// </summary>
        [Serializable]
        internal sealed class cae : FSharpFunc<string, FSharpFunc<string, string>> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo1;

            [DebuggerNonUserCode]
            internal cae(FSharpFunc<string, FSharpFunc<string, string>> clo1)

            {
                this.clo1 = clo1;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
                return new cad(clo2);
            }
        }

        /// <summary>
        /// Last stage of the three-argument chain started by cah.
        /// </summary>
        [Serializable]
        internal sealed class caf : FSharpFunc<string, string> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo3;

            [DebuggerNonUserCode]
            internal caf(FSharpFunc<string, string> clo3)

            {
                this.clo3 = clo3;
            }

            public override string Invoke(string arg30)
            {
                return this.clo3.Invoke(arg30);
            }
        }

        /// <summary>
        /// Middle stage of the three-argument chain. It applies the second argument and wraps the
        /// result in caf.
        /// </summary>
        [Serializable]
        internal sealed class cag : FSharpFunc<string, FSharpFunc<string, string>> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo2;

            [DebuggerNonUserCode]
            internal cag(FSharpFunc<string, FSharpFunc<string, string>> clo2)

            {
                this.clo2 = clo2;
            }

            public override FSharpFunc<string, string> Invoke(string arg20)
            {
                FSharpFunc<string, string> clo3 = this.clo2.Invoke(arg20);
                return new caf(clo3);
            }
        }

        /// <summary>
        /// Three-argument curried wrapper. Each application returns the next wrapper (cag, then
        /// caf) until the third argument produces the string.
        /// </summary>
        [Serializable]
        internal sealed class cah : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;

            [DebuggerNonUserCode]
            internal cah(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)

            {
                this.clo1 = clo1;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
            {
                FSharpFunc<string, FSharpFunc<string, string>> clo2 = this.clo1.Invoke(arg10);
                return new cag(clo2);
            }
        }

        /// <summary>
        /// Formats an int with the invariant culture, so the digits and sign do not depend on the
        /// thread's current culture.
        /// </summary>
        [Serializable]
        internal sealed class cai : FSharpFunc<int, string> {
            [DebuggerNonUserCode]
            internal cai() {
            }

            public override string Invoke(int x)
            {
                return x.ToString(null, System.Globalization.CultureInfo.InvariantCulture);
            }

            internal static readonly cai elz = new cai();
        }

        /// <summary>
        /// Forwarding wrapper produced by cak.
        /// </summary>
        [Serializable]
        internal sealed class caj : FSharpFunc<string, string> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            [DebuggerNonUserCode]
            internal caj(FSharpFunc<string, string> clo2)

            {
                this.clo2 = clo2;
            }

            public override string Invoke(string arg20)
            {
                return this.clo2.Invoke(arg20);
            }
        }

        [Serializable]
        internal sealed partial class cak : FSharpFunc<string, FSharpFunc<string, string>> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo1;

            /// <summary>
            /// Applies the first argument through clo1 and wraps the partial result in caj, in the
            /// same pattern as bzw.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
                return new caj(clo2);
            }
        }
    }
}
