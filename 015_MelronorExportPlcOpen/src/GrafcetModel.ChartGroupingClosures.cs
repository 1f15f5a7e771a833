/*
 * Supplies the F# function objects used to group IR works into charts, plus helpers for mutexes,
 * zones and work expressions. WorkSystemTupleSelector produces the same (system kind, system name,
 * flow name) key that SystemGroupMinimumOrderMapper and ChartIdAssigner receive, each paired with
 * that key's list of works. SystemGroupMinimumOrderMapper builds a rank tuple for each group.
 * ChartIdAssigner turns each group into a chart with a unique id and records which chart each work
 * id belongs to in a dictionary it shares with its caller. Its output depends on the order of its
 * calls. The curried string closures apply a two-argument string function one argument at a time,
 * passing the second step through a forwarding object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen
{
    public static partial class GrafcetModel
    {
        internal sealed partial class CurriedStringPairClosure : FSharpFunc<string, FSharpFunc<string, string>>
        {
            /// <summary>
            /// Two-step function whose first step is applied in Invoke; it is set only by the
            /// constructor.
            /// </summary>
            public FSharpFunc<string, FSharpFunc<string, string>> Outer;

            internal CurriedStringPairClosure(FSharpFunc<string, FSharpFunc<string, string>> outer)
            {
                Outer = outer;
            }

            /// <summary>
            /// Applies the first string argument and wraps the function that results in
            /// StringForwardClosure.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string text)
            {
                // Applies only the first argument; the second is given later to the wrapper, which
                // passes it to this result unchanged.
                FSharpFunc<string, string> inner = Outer.Invoke(text);
                return new StringForwardClosure(inner);
            }
        }

        /// <summary>
        /// Forwards one string to the wrapped function and returns its result as is, so calling
        /// this is the same as calling innerFunction directly.
        /// </summary>
        [Serializable]
        internal sealed class StringForwardClosure : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> innerFunction;

            internal StringForwardClosure(FSharpFunc<string, string> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            public override string Invoke(string text)
            {
                return innerFunction.Invoke(text);
            }
        }

        /// <summary>
        /// Same scheme as CurriedStringPairClosure: each first argument gives a fresh
        /// StringForwardClosure around the partially applied inner function.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringWrapClosure : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> innerFunction;

            internal CurriedStringWrapClosure(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            public override FSharpFunc<string, string> Invoke(string text)
            {
                // A new wrapper is allocated on every call, so results from earlier calls are
                // never shared or reused.
                FSharpFunc<string, string> inner = innerFunction.Invoke(text);
                return new StringForwardClosure(inner);
            }
        }

        /// <summary>
        /// Single-step forwarder used by CurriedStringChainClosure; it adds nothing to the result
        /// of innerFunction.
        /// </summary>
        [Serializable]
        internal sealed class StringPassThroughClosure : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> innerFunction;

            internal StringPassThroughClosure(FSharpFunc<string, string> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            public override string Invoke(string text)
            {
                return innerFunction.Invoke(text);
            }
        }

        /// <summary>
        /// Curries a two-string function, wrapping each partial application in
        /// StringPassThroughClosure instead of StringForwardClosure.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringChainClosure : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> innerFunction;

            internal CurriedStringChainClosure(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            public override FSharpFunc<string, string> Invoke(string text)
            {
                FSharpFunc<string, string> inner = innerFunction.Invoke(text);
                return new StringPassThroughClosure(inner);
            }
        }

        /// <summary>
        /// Single-step forwarder returned by CurriedStringMapClosure; its output equals the output
        /// of innerFunction for the same input.
        /// </summary>
        [Serializable]
        internal sealed class StringIdentityClosure : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> innerFunction;

            internal StringIdentityClosure(FSharpFunc<string, string> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            public override string Invoke(string text)
            {
                return innerFunction.Invoke(text);
            }
        }

        /// <summary>
        /// Curries a two-string function, wrapping each partial result in StringIdentityClosure.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringMapClosure : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> innerFunction;

            internal CurriedStringMapClosure(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            public override FSharpFunc<string, string> Invoke(string text)
            {
                FSharpFunc<string, string> inner = innerFunction.Invoke(text);
                return new StringIdentityClosure(inner);
            }
        }

        /// <summary>
        /// Projects a work to (declaration order, uid, id) in that order, so comparing these tuples
        /// orders works by declaration order before uid or id.
        /// </summary>
        [Serializable]
        internal sealed class WorkToIdTupleMapper : FSharpFunc<IrWork, Tuple<int, string, string>>
        {
            internal static readonly WorkToIdTupleMapper Instance = new WorkToIdTupleMapper();

            internal WorkToIdTupleMapper()
            {
            }

            public override Tuple<int, string, string> Invoke(IrWork w)
            {
                return new Tuple<int, string, string>(w.DeclarationOrder, w.Uid, w.Id);
            }
        }

        /// <summary>
        /// Two-argument index mapper whose Invoke takes the position and the work together, so it
        /// can be given straight to an indexed map.
        /// </summary>
        [Serializable]
        internal sealed class WorkIndexedPrefixMapper : OptimizedClosures.FSharpFunc<int, IrWork, Tuple<string, Tuple<string, string>>>
        {
            internal static readonly WorkIndexedPrefixMapper Instance = new WorkIndexedPrefixMapper();

            internal WorkIndexedPrefixMapper()
            {
            }

            public override Tuple<string, Tuple<string, string>> Invoke(int idx, IrWork w)
            {
                // Gives each index a block of ten numbers starting at 110. For example, idx 0
                // gives "110" and "111", and idx 2 gives "130" and "131". Invariant culture keeps
                // the digits free of locale formatting.
                string first = (110 + idx * 10).ToString(CultureInfo.InvariantCulture);
                string second = (110 + idx * 10 + 1).ToString(CultureInfo.InvariantCulture);
                // Keyed by work id, so a caller can look up the pair of numbers for a work.
                return new Tuple<string, Tuple<string, string>>(w.Id, new Tuple<string, string>(first, second));
            }
        }

        /// <summary>
        /// Pairs each work with its id; a list of these pairs is the input F# needs to build a map
        /// from id to work.
        /// </summary>
        [Serializable]
        internal sealed class WorkIdPairer : FSharpFunc<IrWork, Tuple<string, IrWork>>
        {
            internal static readonly WorkIdPairer Instance = new WorkIdPairer();

            internal WorkIdPairer()
            {
            }

            public override Tuple<string, IrWork> Invoke(IrWork w)
            {
                return new Tuple<string, IrWork>(w.Id, w);
            }
        }

        /// <summary>
        /// Selects works flagged as origin works; NonOriginWorkPredicate below is its exact
        /// complement, so together they split a list into two parts with no work in both.
        /// </summary>
        [Serializable]
        internal sealed class OriginWorkPredicate : FSharpFunc<IrWork, bool>
        {
            internal static readonly OriginWorkPredicate Instance = new OriginWorkPredicate();

            internal OriginWorkPredicate()
            {
            }

            public override bool Invoke(IrWork w)
            {
                return w.IsOriginWork;
            }
        }

        [Serializable]
        internal sealed class NonOriginWorkPredicate : FSharpFunc<IrWork, bool>
        {
            internal static readonly NonOriginWorkPredicate Instance = new NonOriginWorkPredicate();

            internal NonOriginWorkPredicate()
            {
            }

            public override bool Invoke(IrWork w)
            {
                return !w.IsOriginWork;
            }
        }

        /// <summary>
        /// Key selector used by SystemGroupMinimumOrderMapper to read declaration orders before
        /// taking their minimum.
        /// </summary>
        [Serializable]
        internal sealed class WorkDeclarationOrderSelector : FSharpFunc<IrWork, int>
        {
            internal static readonly WorkDeclarationOrderSelector Instance = new WorkDeclarationOrderSelector();

            internal WorkDeclarationOrderSelector()
            {
            }

            public override int Invoke(IrWork x)
            {
                return x.DeclarationOrder;
            }
        }

        /// <summary>
        /// Builds a rank tuple for one group of works that share a system key.
        /// </summary>
        [Serializable]
        internal sealed class SystemGroupMinimumOrderMapper : FSharpFunc<Tuple<Tuple<SystemKind, string, string>, FSharpList<IrWork>>, Tuple<int, int, string, string>>
        {
            internal static readonly SystemGroupMinimumOrderMapper Instance = new SystemGroupMinimumOrderMapper();

            internal SystemGroupMinimumOrderMapper()
            {
            }

            public override Tuple<int, int, string, string> Invoke(Tuple<Tuple<SystemKind, string, string>, FSharpList<IrWork>> group)
            {
                Tuple<SystemKind, string, string> key = group.Item1;
                FSharpList<IrWork> works = group.Item2;
                SystemKind kind = key.Item1;
                string systemName = key.Item2;
                string flowName = key.Item3;
                // Rank 0 for ActiveSystem and 1 for any other kind, so when these tuples are
                // compared, active-system groups come before all others.
                int systemRank = kind.Equals(SystemKind.ActiveSystem) ? 0 : 1;
                FSharpList<int> orders = ListModule.Map(WorkDeclarationOrderSelector.Instance, works);
                // ListModule.Min throws on an empty list, so every group passed in must hold at
                // least one work. Example: works with orders 7, 3 and 9 give 3, so the group ranks
                // by its earliest-declared work.
                int minOrder = ListModule.Min(orders);
                // Name and flow follow rank and minimum order, so they only break ties between
                // groups with equal rank and equal earliest order.
                return new Tuple<int, int, string, string>(systemRank, minOrder, systemName, flowName);
            }
        }

        /// <summary>
        /// Builds the grouping key for a work; works with equal kind, system name and flow name
        /// fall into one group.
        /// </summary>
        [Serializable]
        internal sealed class WorkSystemTupleSelector : FSharpFunc<IrWork, Tuple<SystemKind, string, string>>
        {
            internal static readonly WorkSystemTupleSelector Instance = new WorkSystemTupleSelector();

            internal WorkSystemTupleSelector()
            {
            }

            public override Tuple<SystemKind, string, string> Invoke(IrWork w)
            {
                return new Tuple<SystemKind, string, string>(w.SystemKind, w.SystemName, w.FlowName);
            }
        }

        /// <summary>
        /// Turns one group into a chart tuple (id, kind, system, flow, works). Both fields are
        /// shared with the caller and change on every call, so the ids it produces depend on how
        /// many groups were processed before, and in what order.
        /// </summary>
        [Serializable]
        internal sealed class ChartIdAssigner : FSharpFunc<Tuple<Tuple<SystemKind, string, string>, FSharpList<IrWork>>, Tuple<string, SystemKind, string, string, FSharpList<IrWork>>>
        {
            /// <summary>
            /// Filled here: maps each work id to the id of the chart that holds it.
            /// </summary>
            public Dictionary<string, string> chartIdOfWork;
            /// <summary>
            /// Every chart id already given out, including numbered ones; it is how repeated base
            /// ids are detected.
            /// </summary>
            public HashSet<string> usedChartIds;

            internal ChartIdAssigner(Dictionary<string, string> chartIdOfWork, HashSet<string> usedChartIds)
            {
                this.chartIdOfWork = chartIdOfWork;
                this.usedChartIds = usedChartIds;
            }

            public override Tuple<string, SystemKind, string, string, FSharpList<IrWork>> Invoke(Tuple<Tuple<SystemKind, string, string>, FSharpList<IrWork>> group)
            {
                Tuple<SystemKind, string, string> key = group.Item1;
                FSharpList<IrWork> works = group.Item2;
                string systemName = key.Item2;
                SystemKind kind = key.Item1;
                string flowName = key.Item3;

                string baseChartId;
                // A null, empty or whitespace-only flow name leaves out the flow segment, so the
                // id is built from the system name alone.
                if (string.IsNullOrWhiteSpace(flowName))
                {
                    baseChartId = string.Concat("G_", cleanChartToken(systemName));
                }
                else
                {
                    baseChartId = string.Concat("G_", cleanChartToken(systemName), "_", cleanChartToken(flowName));
                }

                string chartId;
                // HashSet.Add returns false when the id is already present, so this one call both
                // checks the id and claims it.
                if (usedChartIds.Add(baseChartId))
                {
                    chartId = baseChartId;
                }
                else
                {
                    // Numbering starts at 2, so the first group keeps the plain id. For example,
                    // three groups that all give "G_A_B" get "G_A_B", "G_A_B_2" and "G_A_B_3". A
                    // suffix already claimed by another id is skipped and the loop tries the next
                    // number.
                    int idx = 2;
                    while (!usedChartIds.Add($"{baseChartId}_{idx}"))
                    {
                        idx = idx + 1;
                    }
                    chartId = $"{baseChartId}_{idx}";
                }

                // Each work id in the group is pointed at this chart. If a work id appears in a
                // later group too, the later assignment replaces this one.
                foreach (IrWork work in works)
                {
                    chartIdOfWork[work.Id] = chartId;
                }

                return new Tuple<string, SystemKind, string, string, FSharpList<IrWork>>(chartId, kind, systemName, flowName, works);
            }
        }

        /// <summary>
        /// Reads the chart id, the first item of the tuple that ChartIdAssigner returns.
        /// </summary>
        [Serializable]
        internal sealed class ChartIdSelector : FSharpFunc<Tuple<string, SystemKind, string, string, FSharpList<IrWork>>, string>
        {
            internal static readonly ChartIdSelector Instance = new ChartIdSelector();

            internal ChartIdSelector()
            {
            }

            public override string Invoke(Tuple<string, SystemKind, string, string, FSharpList<IrWork>> chart)
            {
                return chart.Item1;
            }
        }

        /// <summary>
        /// For one work id, returns the other side of a mutex: an empty list when the work is not
        /// in it, and a one-item list when it is. The list return lets a collect over all mutexes
        /// flatten the partners into one list.
        /// </summary>
        [Serializable]
        internal sealed class MutexPartnerLookup : FSharpFunc<IrMutex, FSharpList<string>>
        {
            public string workId;

            internal MutexPartnerLookup(string workId)
            {
                this.workId = workId;
            }

            public override FSharpList<string> Invoke(IrMutex m)
            {
                // Left is checked first, so a mutex whose two sides are both workId returns Right.
                if (string.Equals(m.Left, workId))
                {
                    return FSharpList<string>.Cons(m.Right, FSharpList<string>.Empty);
                }
                if (string.Equals(m.Right, workId))
                {
                    return FSharpList<string>.Cons(m.Left, FSharpList<string>.Empty);
                }
                return FSharpList<string>.Empty;
            }
        }

        [Serializable]
        internal sealed class WorkIdSelector2 : FSharpFunc<IrWork, string>
        {
            internal static readonly WorkIdSelector2 Instance = new WorkIdSelector2();

            internal WorkIdSelector2()
            {
            }

            public override string Invoke(IrWork pw)
            {
                return pw.Id;
            }
        }

        /// <summary>
        /// Holds the id-to-work map captured when the predicate was built, and tests whether an id
        /// is a key in it. It can filter ids down to those naming a known work.
        /// </summary>
        [Serializable]
        internal sealed class WorkExistsPredicate : FSharpFunc<string, bool>
        {
            public FSharpMap<string, IrWork> workById;

            internal WorkExistsPredicate(FSharpMap<string, IrWork> workById)
            {
                this.workById = workById;
            }

            public override bool Invoke(string key)
            {
                return workById.ContainsKey(key);
            }
        }

        /// <summary>
        /// Tests whether an id is among the members of the captured zone mutex.
        /// </summary>
        [Serializable]
        internal sealed class ZoneMemberPredicate : FSharpFunc<string, bool>
        {
            public IrZoneMutex zoneMutex;

            internal ZoneMemberPredicate(IrZoneMutex zoneMutex)
            {
                this.zoneMutex = zoneMutex;
            }

            public override bool Invoke(string t)
            {
                FSharpList<string> members = zoneMutex.Members;
                return ListHasValue<string>(t, t, members);
            }
        }

        [Serializable]
        internal sealed class StringForwardClosureAlt : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> innerFunction;

            internal StringForwardClosureAlt(FSharpFunc<string, string> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            public override string Invoke(string text)
            {
                return innerFunction.Invoke(text);
            }
        }

        /// <summary>
        /// Curries a function of an int and a string; each int gives a StringForwardClosureAlt
        /// around the partially applied function.
        /// </summary>
        [Serializable]
        internal sealed class IntCurryClosure : FSharpFunc<int, FSharpFunc<string, string>>
        {
            public FSharpFunc<int, FSharpFunc<string, string>> innerFunction;

            internal IntCurryClosure(FSharpFunc<int, FSharpFunc<string, string>> innerFunction)
            {
                this.innerFunction = innerFunction;
            }

            public override FSharpFunc<string, string> Invoke(int value)
            {
                FSharpFunc<string, string> inner = innerFunction.Invoke(value);
                return new StringForwardClosureAlt(inner);
            }
        }

        [Serializable]
        internal sealed partial class ZoneTargetTermMapper : FSharpFunc<Tuple<int, IrZoneMutex>, FSharpOption<GrafcetTerm>>
        {
            /// <summary>
            /// Target list captured when the mapper is built and shared by every call made on this
            /// instance.
            /// </summary>
            public FSharpList<string> targets;

            internal ZoneTargetTermMapper(FSharpList<string> targets)
            {
                this.targets = targets;
            }
        }

        /// <summary>
        /// Tags each zone mutex with its position, giving the (index, zone) tuple that
        /// ZoneTargetTermMapper takes as input.
        /// </summary>
        [Serializable]
        internal sealed class ZoneIndexTupler : OptimizedClosures.FSharpFunc<int, IrZoneMutex, Tuple<int, IrZoneMutex>>
        {
            internal static readonly ZoneIndexTupler Instance = new ZoneIndexTupler();

            internal ZoneIndexTupler()
            {
            }

            public override Tuple<int, IrZoneMutex> Invoke(int zi, IrZoneMutex zm)
            {
                return new Tuple<int, IrZoneMutex>(zi, zm);
            }
        }

        /// <summary>
        /// Returns the optional when-expression of a work declaration unchanged; a declaration
        /// without one yields None.
        /// </summary>
        [Serializable]
        internal sealed class WorkWhenExpressionSelector : FSharpFunc<WorkDecl, FSharpOption<string>>
        {
            internal static readonly WorkWhenExpressionSelector Instance = new WorkWhenExpressionSelector();

            internal WorkWhenExpressionSelector()
            {
            }

            public override FSharpOption<string> Invoke(WorkDecl wd)
            {
                return wd.WhenExpr;
            }
        }

        /// <summary>
        /// Returns the optional while-expression of a work declaration unchanged, for the same kind
        /// of use as the when-expression selector.
        /// </summary>
        [Serializable]
        internal sealed class WorkWhileExpressionSelector : FSharpFunc<WorkDecl, FSharpOption<string>>
        {
            internal static readonly WorkWhileExpressionSelector Instance = new WorkWhileExpressionSelector();

            internal WorkWhileExpressionSelector()
            {
            }

            public override FSharpOption<string> Invoke(WorkDecl wd)
            {
                return wd.WhileExpr;
            }
        }
    }
}
