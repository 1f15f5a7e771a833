/*
 * Builds the text of guard expressions over per-work state variables, plus the predicates and
 * lookups the codegen engine needs to test pairs of works for mutex conflicts. One group of
 * closures produces guard strings: a peer guard over a work's phase, tail, token and
 * admission-reservation flags; a zone guard bounding the ZM_<zone>_ACTIVE counter; and an
 * admission-pending guard combined with an eligibility comparison. Each F# printf format yields a
 * curried function. Chains of small wrapper closures adapt that function one string or int at a
 * time, and InvokeFast then supplies every argument in one call. The conflict closures take
 * indices into one UID-sorted work array, so both must be built from that same array. Component
 * predicates check whether a zone lists any id from a set of component member ids.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
    public static partial class CodegenEngine
    {
        internal sealed partial class MutexPeerMapper : FSharpFunc<string, string>
        {
            /// <summary>
            /// Produces one peer guard, with the sanitized peer id in all five %s slots. If
            /// safeStId returned "P", the result would be "(W_P_PHASE_SNAP &lt;&gt; 1 AND NOT
            /// W_P_TAIL_SNAP AND NOT (W_P_PHASE_SNAP = 2 AND W_P_TOKEN_ROOT &gt; 0) AND NOT
            /// W_P_ADMISSION_RESERVED)".
            /// </summary>
            public override string Invoke(string peer)
            {
                // The id is sanitized once and reused, so all five variable names refer to the
                // same peer spelling.
                string id = CodegenEngine.safeStId(peer);
                // The format's function type has five curried string parameters, and the tuple
                // type lists five strings, matching the five %s markers. Adding or removing a
                // marker means changing both type arguments and the wrapper passed at the next
                // step, or the cast fails.
                var format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>, Unit, string, string>)new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>, Unit, string, string, Tuple<string, string, string, string, string>>("(W_%s_PHASE_SNAP <> 1 AND NOT W_%s_TAIL_SNAP AND NOT (W_%s_PHASE_SNAP = 2 AND W_%s_TOKEN_ROOT > 0) AND NOT W_%s_ADMISSION_RESERVED)"));
                // InvokeFast applies all five identical ids in one call through the five-argument
                // wrapper around the format.
                return FSharpFunc<string, string>.InvokeFast<string, string, string, string>((FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>)new StringCurryFiveArg(format), id, id, id, id, id);
            }

            /// <summary>
            /// The class has no fields, so this single shared instance can serve any caller.
            /// </summary>
            internal static readonly MutexPeerMapper Instance = new MutexPeerMapper();
        }

        /// <summary>
        /// Last stage of the two-int chain: the wrapped function already has the first int bound,
        /// and this stage passes the second int through to get the string.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringForwarder2 : FSharpFunc<int, string>
        {
            /// <summary>
            /// The partially applied format function; the attribute hides it from debugger variable
            /// views.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerFunc;

            /// <summary>
            /// Marked as non-user code, so debuggers step over this constructor.
            /// </summary>
            [DebuggerNonUserCodeAttribute]
            internal IntToStringForwarder2(FSharpFunc<int, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(int value)
            {
                return InnerFunc.Invoke(value);
            }
        }

        /// <summary>
        /// First stage of the two-int chain: applies the first int, which is the zone index in
        /// ZoneCandidateSelector, and wraps the remaining one-int function in
        /// IntToStringForwarder2.
        /// </summary>
        [Serializable]
        internal sealed class IntPairCurriedFunc : FSharpFunc<int, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, string>> InnerFunc;

            [DebuggerNonUserCodeAttribute]
            internal IntPairCurriedFunc(FSharpFunc<int, FSharpFunc<int, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<int, string> Invoke(int value)
            {
                // next is the format with its first %d already filled.
                var next = InnerFunc.Invoke(value);
                return new IntToStringForwarder2(next);
            }
        }

        /// <summary>
        /// Turns a zone tuple (index, capacity, member ids) into a capacity guard when the captured
        /// candidate work is one of the zone's members, and into None otherwise. Zones that do not
        /// list the candidate therefore contribute no text.
        /// </summary>
        [Serializable]
        internal sealed class ZoneCandidateSelector : FSharpFunc<Tuple<int, int, FSharpList<string>>, FSharpOption<string>>
        {
            /// <summary>
            /// The work whose membership is tested; only its Id is read.
            /// </summary>
            public IrWork candidate;

            [DebuggerNonUserCodeAttribute]
            internal ZoneCandidateSelector(IrWork candidate)
            {
                this.candidate = candidate;
            }

            public override FSharpOption<string> Invoke(Tuple<int, int, FSharpList<string>> tupledArg)
            {
                // Item1 supplies the first %d and Item2 the second. Swapping them would put the
                // capacity into the variable name.
                int zoneIndex = tupledArg.Item1;
                int capacity = tupledArg.Item2;
                FSharpList<string> members = tupledArg.Item3;
                string id = candidate.Id;
                // ContainsTerm, given the candidate's id in both of its leading arguments, decides
                // membership in members. The zone's index and capacity play no part in this test.
                if (CodegenEngine.ContainsTerm<string>(id, id, members))
                {
                    var format = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>((PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string>)new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("(ZM_%d_ACTIVE < %d)"));
                    // Example: zoneIndex 3 and capacity 2 give Some "(ZM_3_ACTIVE < 2)". The
                    // candidate's id does not appear in the guard; only the zone's counter and
                    // limit do.
                    return FSharpOption<string>.Some(FSharpFunc<int, int>.InvokeFast<string>((FSharpFunc<int, FSharpFunc<int, string>>)new IntPairCurriedFunc(format), zoneIndex, capacity));
                }

                // Non-member zones return None rather than an empty string, so callers can drop
                // them without producing a dangling operator.
                return FSharpOption<string>.None;
            }
        }

        /// <summary>
        /// Two-argument conflict test over positions in worksUidSorted. Because it derives from the
        /// optimized two-argument closure base, callers can pass both indices at once. It captures
        /// everything IsMutexConflict needs, so the calling loop only supplies indices.
        /// </summary>
        [Serializable]
        internal sealed class WorkConflictPredicate : OptimizedClosures.FSharpFunc<int, int, bool>
        {
            /// <summary>
            /// Passed unchanged to IsMutexConflict on each call.
            /// </summary>
            public bool includePassiveResources;
            /// <summary>
            /// Indices i and j address this array; an index outside its bounds raises
            /// IndexOutOfRangeException before any conflict logic runs.
            /// </summary>
            public IrWork[] worksUidSorted;
            /// <summary>
            /// Mutex peer ids keyed by work id, forwarded as is.
            /// </summary>
            public FSharpMap<string, FSharpList<string>> mutexPeersById;
            /// <summary>
            /// Passive-resource peers keyed by work id, forwarded with includePassiveResources.
            /// </summary>
            public FSharpMap<string, FSharpList<IrWork>> passivePeersById;
            /// <summary>
            /// Zones as (index, capacity, member ids) tuples, the same shape ZoneCandidateSelector
            /// and ComponentMemberTuplePredicate read.
            /// </summary>
            public FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexed;

            [DebuggerNonUserCodeAttribute]
            internal WorkConflictPredicate(bool includePassiveResources, IrWork[] worksUidSorted, FSharpMap<string, FSharpList<string>> mutexPeersById, FSharpMap<string, FSharpList<IrWork>> passivePeersById, FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexed)
            {
                this.includePassiveResources = includePassiveResources;
                this.worksUidSorted = worksUidSorted;
                this.mutexPeersById = mutexPeersById;
                this.passivePeersById = passivePeersById;
                this.zonesIndexed = zonesIndexed;
            }

            public override bool Invoke(int i, int j)
            {
                // The work at i goes in the first work position and the work at j in the second.
                // Whether swapping i and j changes the answer depends on IsMutexConflict.
                return CodegenEngine.IsMutexConflict(includePassiveResources, mutexPeersById, passivePeersById, zonesIndexed, worksUidSorted[i], worksUidSorted[j]);
            }
        }

        /// <summary>
        /// Maps an index back to its work in the sorted array. Indices that a caller obtained with
        /// WorkConflictPredicate resolve to the same works only when both closures hold the same
        /// array.
        /// </summary>
        [Serializable]
        internal sealed class WorkByIndexFunc : FSharpFunc<int, IrWork>
        {
            public IrWork[] worksUidSorted;

            [DebuggerNonUserCodeAttribute]
            internal WorkByIndexFunc(IrWork[] worksUidSorted)
            {
                this.worksUidSorted = worksUidSorted;
            }

            public override IrWork Invoke(int idx)
            {
                // Out-of-range indices throw here as well; no bounds check or default applies.
                return worksUidSorted[idx];
            }
        }

        /// <summary>
        /// Final stage of the four-string chain CurriedStringMap4 → CurriedStringMap3 →
        /// CurriedStringMap2 → this class; it applies the last string.
        /// </summary>
        [Serializable]
        internal sealed class StringMapForwarder : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [DebuggerNonUserCodeAttribute]
            internal StringMapForwarder(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string value)
            {
                return InnerFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the third of four strings and wraps the rest in StringMapForwarder.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringMap2 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [DebuggerNonUserCodeAttribute]
            internal CurriedStringMap2(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                var next = InnerFunc.Invoke(value);
                return new StringMapForwarder(next);
            }
        }

        /// <summary>
        /// Applies the second of four strings and wraps the rest in CurriedStringMap2.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringMap3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

            [DebuggerNonUserCodeAttribute]
            internal CurriedStringMap3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                var next = InnerFunc.Invoke(value);
                return new CurriedStringMap2(next);
            }
        }

        /// <summary>
        /// Entry stage of the four-string chain; each stage binds one argument and returns the next
        /// wrapper, so the format's arity must equal the chain's length.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringMap4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunc;

            [DebuggerNonUserCodeAttribute]
            internal CurriedStringMap4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
            {
                var next = InnerFunc.Invoke(value);
                return new CurriedStringMap3(next);
            }
        }

        /// <summary>
        /// Final stage of a two-string chain started by CurriedStringMap2B.
        /// </summary>
        [Serializable]
        internal sealed class StringMapForwarderTwo : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [DebuggerNonUserCodeAttribute]
            internal StringMapForwarderTwo(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string value)
            {
                return InnerFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the first of two strings and hands the one-string remainder to
        /// StringMapForwarderTwo.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringMap2B : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [DebuggerNonUserCodeAttribute]
            internal CurriedStringMap2B(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                var next = InnerFunc.Invoke(value);
                return new StringMapForwarderTwo(next);
            }
        }

        /// <summary>
        /// Projects a work to its raw Id. Unlike the guard builders, it does not pass the id
        /// through safeStId.
        /// </summary>
        [Serializable]
        internal sealed class WorkIdSelector7 : FSharpFunc<IrWork, string>
        {
            [DebuggerNonUserCodeAttribute]
            internal WorkIdSelector7()
            {
            }

            public override string Invoke(IrWork w)
            {
                return w.Id;
            }

            /// <summary>
            /// Stateless, so one shared instance is kept.
            /// </summary>
            internal static readonly WorkIdSelector7 Instance = new WorkIdSelector7();
        }

        /// <summary>
        /// Membership test against a captured set of component member ids. F# set lookup on strings
        /// compares ordinally, so ids must match exactly, including case.
        /// </summary>
        [Serializable]
        internal sealed class MemberIdInSetPredicate : FSharpFunc<string, bool>
        {
            public FSharpSet<string> compMemberIds;

            [DebuggerNonUserCodeAttribute]
            internal MemberIdInSetPredicate(FSharpSet<string> compMemberIds)
            {
                this.compMemberIds = compMemberIds;
            }

            public override bool Invoke(string value)
            {
                // Set lookup cost grows logarithmically with the set's size.
                return compMemberIds.Contains(value);
            }
        }

        /// <summary>
        /// Accepts a zone tuple when at least one of its member ids is in compMemberIds. A zone
        /// with an empty member list gives false, and the index and capacity are ignored.
        /// </summary>
        [Serializable]
        internal sealed class ComponentMemberTuplePredicate : FSharpFunc<Tuple<int, int, FSharpList<string>>, bool>
        {
            public FSharpSet<string> compMemberIds;

            [DebuggerNonUserCodeAttribute]
            internal ComponentMemberTuplePredicate(FSharpSet<string> compMemberIds)
            {
                this.compMemberIds = compMemberIds;
            }

            public override bool Invoke(Tuple<int, int, FSharpList<string>> tupledArg)
            {
                FSharpList<string> members = tupledArg.Item3;
                // A fresh membership predicate is built for each zone, sharing the same captured
                // set. Exists stops at the first matching member.
                return ListModule.Exists<string>(new MemberIdInSetPredicate(compMemberIds), members);
            }
        }

        /// <summary>
        /// Final stage of the five-string chain CurriedStringMap6 → CurriedStringMap5 →
        /// CurriedStringMap4B → CurriedStringMap3B → this class.
        /// </summary>
        [Serializable]
        internal sealed class StringMapForwarderThree : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [DebuggerNonUserCodeAttribute]
            internal StringMapForwarderThree(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string value)
            {
                return InnerFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the fourth of five strings and wraps the rest in StringMapForwarderThree.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringMap3B : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [DebuggerNonUserCodeAttribute]
            internal CurriedStringMap3B(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                var next = InnerFunc.Invoke(value);
                return new StringMapForwarderThree(next);
            }
        }

        /// <summary>
        /// Applies the third of five strings and wraps the rest in CurriedStringMap3B.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringMap4B : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

            [DebuggerNonUserCodeAttribute]
            internal CurriedStringMap4B(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                var next = InnerFunc.Invoke(value);
                return new CurriedStringMap3B(next);
            }
        }

        /// <summary>
        /// Applies the second of five strings and wraps the rest in CurriedStringMap4B.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringMap5 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunc;

            [DebuggerNonUserCodeAttribute]
            internal CurriedStringMap5(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
            {
                var next = InnerFunc.Invoke(value);
                return new CurriedStringMap4B(next);
            }
        }

        /// <summary>
        /// Entry stage of the five-string chain. Its type has five string parameters, matching
        /// formats with five %s markers such as the peer guard's.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringMap6 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> InnerFunc;

            [DebuggerNonUserCodeAttribute]
            internal CurriedStringMap6(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string value)
            {
                var next = InnerFunc.Invoke(value);
                return new CurriedStringMap5(next);
            }
        }

        /// <summary>
        /// Final stage of the two-string chain started by CurriedStringMap2C.
        /// </summary>
        [Serializable]
        internal sealed class StringMapForwarderFour : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [DebuggerNonUserCodeAttribute]
            internal StringMapForwarderFour(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string value)
            {
                return InnerFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the first of two strings and wraps the remainder in StringMapForwarderFour.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringMap2C : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [DebuggerNonUserCodeAttribute]
            internal CurriedStringMap2C(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                var next = InnerFunc.Invoke(value);
                return new StringMapForwarderFour(next);
            }
        }

        /// <summary>
        /// Final stage of the two-string chain that WorkAdmissionPendingFormatter builds through
        /// CurriedStringMap2D.
        /// </summary>
        [Serializable]
        internal sealed class StringMapForwarderFive : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;

            [DebuggerNonUserCodeAttribute]
            internal StringMapForwarderFive(FSharpFunc<string, string> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override string Invoke(string value)
            {
                return InnerFunc.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the other work's sanitized id and wraps the remainder, which receives the
        /// eligibility text, in StringMapForwarderFive.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringMap2D : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

            [DebuggerNonUserCodeAttribute]
            internal CurriedStringMap2D(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
            {
                this.InnerFunc = innerFunc;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                var next = InnerFunc.Invoke(value);
                return new StringMapForwarderFive(next);
            }
        }

        /// <summary>
        /// For another work, builds a guard that it has an admission pending and satisfies an
        /// eligibility comparison against the captured Work. Mapped over a list of works, it yields
        /// one conjunct per work.
        /// </summary>
        [Serializable]
        internal sealed class WorkAdmissionPendingFormatter : FSharpFunc<IrWork, string>
        {
            /// <summary>
            /// The reference work; it is the second argument to CompareWorkEligibility.
            /// </summary>
            public IrWork Work;

            [DebuggerNonUserCodeAttribute]
            internal WorkAdmissionPendingFormatter(IrWork work)
            {
                this.Work = work;
            }

            public override string Invoke(IrWork other)
            {
                // Two %s slots: the first becomes part of a variable name, and the second is
                // embedded as a whole expression.
                var format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>)new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("(W_%s_ADM_PEND AND %s)"));
                // Argument order matters: other comes first and the captured Work second in
                // CompareWorkEligibility. Example: if safeStId(other.Id) gave "B" and the
                // comparison gave "E", the result is "(W_B_ADM_PEND AND E)".
                return FSharpFunc<string, string>.InvokeFast<string>((FSharpFunc<string, FSharpFunc<string, string>>)new CurriedStringMap2D(format), CodegenEngine.safeStId(other.Id), CodegenEngine.CompareWorkEligibility(other, Work));
            }
        }

        /// <summary>
        /// Filters out the captured work by id, so lists of peers can exclude the work itself.
        /// </summary>
        [Serializable]
        internal sealed class WorkIdDifferentPredicate : FSharpFunc<IrWork, bool>
        {
            public IrWork Work;

            [DebuggerNonUserCodeAttribute]
            internal WorkIdDifferentPredicate(IrWork work)
            {
                this.Work = work;
            }

            public override bool Invoke(IrWork other)
            {
                // The static string.Equals compares ordinally and accepts null. Two works with the
                // same Id therefore count as the same work and are both excluded.
                return !string.Equals(other.Id, Work.Id);
            }
        }

        [Serializable]
        internal sealed partial class StringClosureOne : FSharpFunc<string, string>
        {
            /// <summary>
            /// The wrapped string function this closure forwards to; like the other wrapped
            /// functions, it is hidden from debugger variable views.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerFunc;
        }
    }
}
