/*
 * Wraps curried string-producing functions and supplies predicates and selectors over endpoint
 * items. Each wrapper applies its inner function to one argument and hands back the next layer
 * wrapped in another adapter, so a four-string function such as OutputIntentAssignment passes
 * through StringCurryThreeAdapter, StringToStringCurryOuter and StringToStringForwarder before a
 * string comes out. The endpoint classes drop DropRole entries, read Ref, and keep non-exit
 * endpoints whose Ref is a key of a works map. They also look up exit specs, test edge groups and
 * works, and check whether a Ref appears in a chosen source list. Stateless predicates share one
 * static Instance; the others hold the map, edge group or list they capture.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
    public static partial class CodegenEngine
    {
        internal sealed partial class StringToIntCurry : FSharpFunc<string, FSharpFunc<int, string>>
        {
            /// <summary>
            /// The two-stage function being adapted: a string first, then an int, then a string
            /// result.
            /// </summary>
            public FSharpFunc<string, FSharpFunc<int, string>> InnerFunc;
            /// <summary>
            /// Stores the given function as is; a null argument is kept and only fails later, when
            /// Invoke is called.
            /// </summary>
            [DebuggerNonUserCode]
            internal StringToIntCurry(FSharpFunc<string, FSharpFunc<int, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            /// <summary>
            /// Unlike StringToIntCurryWrapper, this hands back the int-to-string stage exactly as
            /// the inner function returned it, without an adapter around it.
            /// </summary>
            public override FSharpFunc<int, string> Invoke(string arg)
            {
                FSharpFunc<int, string> inner = InnerFunc.Invoke(arg);
                return inner;
            }
        }

        /// <summary>
        /// Adapter for the last stage of a string-then-int chain; calling Invoke(n) yields whatever
        /// string the inner function gives for n.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringAdapter2 : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerFunc;

            [DebuggerNonUserCode]
            internal IntToStringAdapter2(FSharpFunc<int, string> innerFunc)
            {
                // Keeps the stage produced by StringToIntCurryWrapper.Invoke.
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(int arg)
            {
                // Calls the inner function exactly once per Invoke, so any side effect in it
                // happens once per call.
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Applies the string argument to the inner curried function and wraps the resulting
        /// int-to-string stage in IntToStringAdapter2. Example: Invoke("x") then Invoke(3) gives
        /// the same string as calling the inner function with "x" and then 3.
        /// </summary>
        [Serializable]
        internal sealed class StringToIntCurryWrapper : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> InnerFunc;

            [DebuggerNonUserCode]
            internal StringToIntCurryWrapper(FSharpFunc<string, FSharpFunc<int, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<int, string> Invoke(string arg)
            {
                FSharpFunc<int, string> inner = InnerFunc.Invoke(arg);
                // A fresh adapter is made per call, so partial applications with different strings
                // never share a stage.
                return new IntToStringAdapter2(inner);
            }
        }

        /// <summary>
        /// Final stage for StringToStringCurry; it forwards one string to the inner function and
        /// returns its result unchanged.
        /// </summary>
        [Serializable]
        internal sealed class StringToStringAdapter : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [DebuggerNonUserCode]
            internal StringToStringAdapter(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string arg)
            {
                // No caching: the same argument reaches the inner function again on every call.
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Two-string curried wrapper whose first application returns a StringToStringAdapter
        /// around the inner stage.
        /// </summary>
        [Serializable]
        internal sealed class StringToStringCurry : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [DebuggerNonUserCode]
            internal StringToStringCurry(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> inner = InnerFunc.Invoke(arg);
                // The first argument is already bound inside the inner stage here, so only the
                // second string is still open.
                return new StringToStringAdapter(inner);
            }
        }

        /// <summary>
        /// Last layer of the OutputIntentAssignment chain; it receives the fourth string and
        /// returns the string the inner function yields.
        /// </summary>
        [Serializable]
        internal sealed class StringToStringForwarder : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [DebuggerNonUserCode]
            internal StringToStringForwarder(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string arg)
            {
                // The whole four-string call finishes here, with the first three arguments already
                // fixed by the outer layers.
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Third layer of the OutputIntentAssignment chain; it applies the third string and wraps
        /// what is left in StringToStringForwarder.
        /// </summary>
        [Serializable]
        internal sealed class StringToStringCurryOuter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [DebuggerNonUserCode]
            internal StringToStringCurryOuter(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> inner = InnerFunc.Invoke(arg);
                // Wrapping again keeps each stage of the chain in this file, so the last call
                // still goes through an adapter.
                return new StringToStringForwarder(inner);
            }
        }

        /// <summary>
        /// Second layer of the OutputIntentAssignment chain: a three-string curried function whose
        /// Invoke binds the second string.
        /// </summary>
        [Serializable]
        internal sealed class StringCurryThreeAdapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

            [DebuggerNonUserCode]
            internal StringCurryThreeAdapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, string>> inner = InnerFunc.Invoke(arg);
                // Returns the third-layer wrapper. Two strings are now bound and two are still
                // open.
                return new StringToStringCurryOuter(inner);
            }
        }

        /// <summary>
        /// Outermost wrapper for a function of four strings to a string. Example: Invoke("a") gives
        /// StringCurryThreeAdapter, .Invoke("b") gives StringToStringCurryOuter, .Invoke("c") gives
        /// StringToStringForwarder, and .Invoke("d") returns the inner function's result for a, b,
        /// c, d. The inner function is called once per layer with that layer's argument.
        /// FSharpFunc.InvokeFast on this object falls back to these successive Invoke calls.
        /// </summary>
        [Serializable]
        internal sealed class OutputIntentAssignment : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunc;

            [DebuggerNonUserCode]
            internal OutputIntentAssignment(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            /// <summary>
            /// Binding the first string here is the only work done before the next wrapper is
            /// built; the remaining three strings are applied lazily by later calls.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner = InnerFunc.Invoke(arg);
                return new StringCurryThreeAdapter(inner);
            }
        }

        /// <summary>
        /// Stateless predicate, shared via Instance, that keeps every endpoint whose Role is not
        /// DropRole. An ExitRole endpoint gives true and a DropRole endpoint gives false.
        /// </summary>
        [Serializable]
        internal sealed class EndpointSelectors : FSharpFunc<EndpointItem, bool>
        {
            [DebuggerNonUserCode]
            internal EndpointSelectors()
            {
            }

            public override bool Invoke(EndpointItem s)
            {
                EndpointRole role = s.Role;
                EndpointRole dropped = EndpointRole.DropRole;
                // Roles are compared with the F# generic equality comparer, so the check is
                // structural and does not rely on reference identity.
                return !role.Equals(dropped, LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// One shared instance is enough because the predicate captures nothing.
            /// </summary>
            internal static readonly EndpointSelectors Instance = new EndpointSelectors();
        }

        /// <summary>
        /// Projects an endpoint to its Ref string, for example to turn an endpoint list into a list
        /// of ids.
        /// </summary>
        [Serializable]
        internal sealed class EndpointRefSelector : FSharpFunc<EndpointItem, string>
        {
            [DebuggerNonUserCode]
            internal EndpointRefSelector()
            {
            }

            /// <summary>
            /// Returns Ref unchanged, so a null Ref is passed through as null.
            /// </summary>
            public override string Invoke(EndpointItem s)
            {
                return s.Ref;
            }

            internal static readonly EndpointRefSelector Instance = new EndpointRefSelector();
        }

        /// <summary>
        /// Keeps endpoints that are not ExitRole and whose Ref is a key in the captured worksById
        /// map. For Role DropRole with Ref "w1" in the map the result is true; for any ExitRole
        /// endpoint, or a Ref missing from the map, it is false.
        /// </summary>
        [Serializable]
        internal sealed class ExitRoleWorkFilter : FSharpFunc<EndpointItem, bool>
        {
            /// <summary>
            /// Map from work id to IR work, captured when the filter is built; later lookups use
            /// this exact map.
            /// </summary>
            public FSharpMap<string, IrWork> worksById;

            [DebuggerNonUserCode]
            internal ExitRoleWorkFilter(FSharpMap<string, IrWork> worksById)
            {
                this.worksById = worksById;
            }

            public override bool Invoke(EndpointItem t)
            {
                EndpointRole role = t.Role;
                EndpointRole exit = EndpointRole.ExitRole;
                // The role test comes first, so ExitRole endpoints never cause a map lookup.
                if (!role.Equals(exit, LanguagePrimitives.GenericEqualityComparer))
                {
                    // ContainsKey only tests membership and never throws for a missing key.
                    return MapModule.ContainsKey(t.Ref, worksById);
                }
                return false;
            }
        }

        /// <summary>
        /// Looks up an endpoint's Ref in the captured flow exit spec map and returns Some(value)
        /// when found, or None otherwise. This form suits choose-style pipelines that drop misses.
        /// </summary>
        [Serializable]
        internal sealed class FlowExitSpecLookup : FSharpFunc<EndpointItem, FSharpOption<int>>
        {
            /// <summary>
            /// Exit spec numbers keyed by endpoint Ref; the values are returned as stored, without
            /// checks.
            /// </summary>
            public FSharpMap<string, int> flowExitSpecs;

            [DebuggerNonUserCode]
            internal FlowExitSpecLookup(FSharpMap<string, int> flowExitSpecs)
            {
                this.flowExitSpecs = flowExitSpecs;
            }

            /// <summary>
            /// TryFind returns None rather than throwing when Ref is absent.
            /// </summary>
            public override FSharpOption<int> Invoke(EndpointItem t) => MapModule.TryFind<string, int>(t.Ref, flowExitSpecs);
        }

        /// <summary>
        /// Stateless predicate over edge groups that defers wholly to CodegenEngine.EdgeHasReplica,
        /// so its behaviour changes whenever that method does.
        /// </summary>
        [Serializable]
        internal sealed class EdgeGroupFilter : FSharpFunc<IrEdgeGroup, bool>
        {
            [DebuggerNonUserCode]
            internal EdgeGroupFilter()
            {
            }

            public override bool Invoke(IrEdgeGroup ed)
            {
                return CodegenEngine.EdgeHasReplica(ed);
            }

            /// <summary>
            /// Shared instance, since no state is captured.
            /// </summary>
            internal static readonly EdgeGroupFilter Instance = new EdgeGroupFilter();
        }

        /// <summary>
        /// Tests an endpoint's work against one captured edge group through
        /// CodegenEngine.isWeightGateStrict, passing the edge group first and the work second.
        /// </summary>
        [Serializable]
        internal sealed class EdgeGroupWorkMatcher : FSharpFunc<EndpointItem, bool>
        {
            /// <summary>
            /// Map used to resolve the endpoint's Ref into an IrWork before the gate check.
            /// </summary>
            public FSharpMap<string, IrWork> worksById;
            /// <summary>
            /// The edge group each endpoint is checked against; it stays the same for every call on
            /// this instance.
            /// </summary>
            public IrEdgeGroup ed;

            [DebuggerNonUserCode]
            internal EdgeGroupWorkMatcher(FSharpMap<string, IrWork> worksById, IrEdgeGroup ed)
            {
                this.worksById = worksById;
                this.ed = ed;
            }

            public override bool Invoke(EndpointItem t)
            {
                // The map indexer throws KeyNotFoundException when Ref is not a key, so only
                // endpoints whose Ref is in worksById may reach this predicate. Filtering with
                // ExitRoleWorkFilter first would ensure that.
                return CodegenEngine.isWeightGateStrict(ed, worksById[t.Ref]);
            }
        }

        /// <summary>
        /// True when the tested endpoint has the same Ref as the captured one; Role and other
        /// fields are ignored.
        /// </summary>
        [Serializable]
        internal sealed class SameRefPredicate : FSharpFunc<EndpointItem, bool>
        {
            /// <summary>
            /// Reference endpoint whose Ref is compared against each candidate.
            /// </summary>
            public EndpointItem t;

            [DebuggerNonUserCode]
            internal SameRefPredicate(EndpointItem t)
            {
                this.t = t;
            }

            public override bool Invoke(EndpointItem s)
            {
                // string.Equals is an ordinal, case-sensitive comparison: "A" and "a" differ, and
                // two null Refs count as equal.
                return string.Equals(s.Ref, t.Ref);
            }
        }

        /// <summary>
        /// Membership test: true when some endpoint in chosenSrcs has the same Ref as the tested
        /// endpoint. An empty list always gives false.
        /// </summary>
        [Serializable]
        internal sealed class ChosenSourceMembership : FSharpFunc<EndpointItem, bool>
        {
            /// <summary>
            /// Chosen source endpoints searched on each call; the search is linear, so cost grows
            /// with list length times the number of endpoints tested.
            /// </summary>
            public FSharpList<EndpointItem> chosenSrcs;

            [DebuggerNonUserCode]
            internal ChosenSourceMembership(FSharpList<EndpointItem> chosenSrcs)
            {
                this.chosenSrcs = chosenSrcs;
            }

            public override bool Invoke(EndpointItem t)
            {
                // A new SameRefPredicate is built per call so it holds the endpoint under test,
                // and Exists stops at the first match.
                return ListModule.Exists(new SameRefPredicate(t), chosenSrcs);
            }
        }

        /// <summary>
        /// Final layer of the AssignLiteralFormatter chain; it takes the third string and returns
        /// the inner function's result.
        /// </summary>
        [Serializable]
        internal sealed class StringForwarderThree : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [DebuggerNonUserCode]
            internal StringForwarderThree(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Middle layer of the AssignLiteralFormatter chain; it binds the second string and wraps
        /// the last stage in StringForwarderThree.
        /// </summary>
        [Serializable]
        internal sealed class StringCurryTwoOuter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [DebuggerNonUserCode]
            internal StringCurryTwoOuter(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> inner = InnerFunc.Invoke(arg);
                return new StringForwarderThree(inner);
            }
        }

        /// <summary>
        /// Outer wrapper for a three-string formatting function.
        /// Invoke("a").Invoke("b").Invoke("c") passes through StringCurryTwoOuter and
        /// StringForwarderThree and returns the inner function's string for a, b, c.
        /// </summary>
        [Serializable]
        internal sealed class AssignLiteralFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

            [DebuggerNonUserCode]
            internal AssignLiteralFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, string>> inner = InnerFunc.Invoke(arg);
                // Only the first string is bound here; the next wrapper applies the second.
                return new StringCurryTwoOuter(inner);
            }
        }

        /// <summary>
        /// Last stage of the StringCurryOneOuter chain, forwarding a single string to the inner
        /// function.
        /// </summary>
        [Serializable]
        internal sealed class StringForwarderTwo : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [DebuggerNonUserCode]
            internal StringForwarderTwo(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Two-string curried wrapper: Invoke binds the first string and returns a
        /// StringForwarderTwo for the second.
        /// </summary>
        [Serializable]
        internal sealed class StringCurryOneOuter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [DebuggerNonUserCode]
            internal StringCurryOneOuter(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> inner = InnerFunc.Invoke(arg);
                return new StringForwarderTwo(inner);
            }
        }

        /// <summary>
        /// Final layer of the OwnRegisterFormatter chain; it returns the string for the third
        /// argument.
        /// </summary>
        [Serializable]
        internal sealed class StringForwarderFour : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [DebuggerNonUserCode]
            internal StringForwarderFour(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Middle layer of the OwnRegisterFormatter chain, binding the second string and wrapping
        /// the rest in StringForwarderFour.
        /// </summary>
        [Serializable]
        internal sealed class StringCurryTwoWrapper : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [DebuggerNonUserCode]
            internal StringCurryTwoWrapper(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> inner = InnerFunc.Invoke(arg);
                return new StringForwarderFour(inner);
            }
        }

        /// <summary>
        /// Outer wrapper for a three-string function, built the same way as AssignLiteralFormatter
        /// but ending in StringCurryTwoWrapper and StringForwarderFour.
        /// </summary>
        [Serializable]
        internal sealed class OwnRegisterFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

            [DebuggerNonUserCode]
            internal OwnRegisterFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, string>> inner = InnerFunc.Invoke(arg);
                return new StringCurryTwoWrapper(inner);
            }
        }

        /// <summary>
        /// Final layer of the MeasRegisterFormatter chain; it forwards the third string.
        /// </summary>
        [Serializable]
        internal sealed class StringForwarderFive : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [DebuggerNonUserCode]
            internal StringForwarderFive(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Middle layer of the MeasRegisterFormatter chain; it binds the second string and wraps
        /// the last stage in StringForwarderFive.
        /// </summary>
        [Serializable]
        internal sealed class StringCurryFiveWrapper : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [DebuggerNonUserCode]
            internal StringCurryFiveWrapper(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> inner = InnerFunc.Invoke(arg);
                return new StringForwarderFive(inner);
            }
        }

        /// <summary>
        /// Outer wrapper for another three-string function. Invoke applies the first string and
        /// passes the remaining two-stage function to StringCurryFiveWrapper.
        /// </summary>
        [Serializable]
        internal sealed class MeasRegisterFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

            [DebuggerNonUserCode]
            internal MeasRegisterFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, string>> inner = InnerFunc.Invoke(arg);
                return new StringCurryFiveWrapper(inner);
            }
        }

        /// <summary>
        /// Last layer of the StringCurryEightOuter chain, returning the inner function's string for
        /// the third argument.
        /// </summary>
        [Serializable]
        internal sealed class StringForwarderSix : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [DebuggerNonUserCode]
            internal StringForwarderSix(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string arg)
            {
                return InnerFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Middle layer of the StringCurryEightOuter chain; it binds the second string and wraps
        /// the rest in StringForwarderSix.
        /// </summary>
        [Serializable]
        internal sealed class StringCurrySevenOuter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [DebuggerNonUserCode]
            internal StringCurrySevenOuter(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> inner = InnerFunc.Invoke(arg);
                return new StringForwarderSix(inner);
            }
        }

        /// <summary>
        /// Three-string curried wrapper. Full application goes through StringCurrySevenOuter and
        /// then StringForwarderSix before the inner function's string is returned.
        /// </summary>
        [Serializable]
        internal sealed class StringCurryEightOuter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

            [DebuggerNonUserCode]
            internal StringCurryEightOuter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, string>> inner = InnerFunc.Invoke(arg);
                return new StringCurrySevenOuter(inner);
            }
        }

        [Serializable]
        internal sealed partial class AcceptedGuardFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            /// <summary>
            /// Four-string curried function to which this formatter delegates; it is held unchanged
            /// from construction.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerClosure1;

            /// <summary>
            /// Only stores the given function; no argument is applied until a later call.
            /// </summary>
            [DebuggerNonUserCode]
            internal AcceptedGuardFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerClosure1)
            {
                this.InnerClosure1 = innerClosure1;
            }
        }
    }
}
