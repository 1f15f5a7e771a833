/*
 * Builds the F# function objects that list pipelines use to gather a system's work entries, rank
 * them by span and tier, and phrase diagnostic messages. CollectWorkEntries produces the entries.
 * ShiftTier turns a tiered tuple into a ranked tuple whose second item is a derived start
 * position. PairSelector then gives each ranked entry its (start, end) span as a key, and
 * TierSummary reduces a span paired with its ranked entries to one TierGroup. RotateBounds gives
 * the sort key for those groups. The message classes wrap curried two-string formatters so each
 * argument is applied in turn.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Entry = System.Tuple<string, Microsoft.FSharp.Core.FSharpOption<string>, Melronor.Core.WorkDecl, string, string, string>;
using RankedEntry = System.Tuple<System.Tuple<string, Microsoft.FSharp.Core.FSharpOption<string>, Melronor.Core.WorkDecl, string, string, string>, int, int, int, int, string>;
using TieredEntry = System.Tuple<System.Tuple<string, Microsoft.FSharp.Core.FSharpOption<string>, Melronor.Core.WorkDecl, string, string, string>, int, int, int, string>;
using TierGroup = System.Tuple<int, int, int, int, string, Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Core.FSharpOption<string>, Melronor.Core.WorkDecl, string, string, string>>>;

namespace Melronor.Host
{
    public static partial class HostProposeEngine
    {
        /// Collects the work entries of a system: its own works followed by the works reached through its flows.
        internal sealed partial class CollectWorkEntries : FSharpFunc<SystemDecl, FSharpList<Entry>>
        {
            internal CollectWorkEntries(SdfDocument document)
            {
                this.Document = document;
            }

            /// <summary>
            /// Result order matters to callers that take the first match: every one of s.Works maps
            /// to exactly one entry, and those come first. Each flow then contributes a list of any
            /// length, concatenated in flow order after them.
            /// </summary>
            public override FSharpList<Entry> Invoke(SystemDecl s)
            {
                return ListModule.Append(
                    ListModule.Map(new WorkPathProjector(Document, s), s.Works),
                    ListModule.Collect(new FlowWorkListMapper(Document, s), s.Flows));
            }
        }

        internal sealed class ContainsGoalKeyword : FSharpFunc<string, bool>
        {
            public string lowered;

            internal ContainsGoalKeyword(string lowered)
            {
                this.lowered = lowered;
            }

            /// <summary>
            /// string.Contains(string) is ordinal and case-sensitive, and nothing here lowers kw or
            /// the captured text. A keyword matches only if it already has the same casing as
            /// lowered, and a null kw throws ArgumentNullException.
            /// </summary>
            public override bool Invoke(string kw)
            {
                return lowered.Contains(kw);
            }
        }

        internal sealed class ContainsExcludedKeyword : FSharpFunc<string, bool>
        {
            public string lowered;

            internal ContainsExcludedKeyword(string lowered)
            {
                this.lowered = lowered;
            }

            /// <summary>
            /// Same test as ContainsGoalKeyword: an ordinal, case-sensitive substring check against
            /// the captured text, throwing on a null kw.
            /// </summary>
            public override bool Invoke(string kw)
            {
                return lowered.Contains(kw);
            }
        }

        internal sealed class SecondItemSelector : FSharpFunc<Tuple<int, string>, string>
        {
            internal SecondItemSelector()
            {
            }

            /// <summary>
            /// Drops the integer of an (int, string) pair, for example to keep only the strings
            /// once pairs have been ordered by their integer.
            /// </summary>
            public override string Invoke(Tuple<int, string> pair)
            {
                return pair.Item2;
            }

            internal static readonly SecondItemSelector Instance = new SecondItemSelector();
        }

        internal sealed partial class LowerHolder : FSharpFunc<string, bool>
        {
            public string LowerCase;

            /// <summary>
            /// Stores the string exactly as passed; no lowering happens in this constructor.
            /// </summary>
            internal LowerHolder(string lowerCase)
            {
                this.LowerCase = lowerCase;
            }
        }

        /// Sort key for a tier group: best tier first, then widest span, then latest end, then earliest start.
        internal sealed class RotateBounds : FSharpFunc<TierGroup, Tuple<int, int, int, int>>
        {
            internal RotateBounds()
            {
            }

            public override Tuple<int, int, int, int> Invoke(TierGroup group)
            {
                // The tuple compares item by item, and the negated fields sort descending. In
                // effect, ascending start comes first, then larger length (Item3), then higher
                // tier (Item4), then ascending end. For example, (start 2, end 8, length 6, tier
                // 3) sorts before (start 2, end 6, length 4, tier 5): the starts tie, and -6 < -4
                // decides before the tiers are compared.
                return new Tuple<int, int, int, int>(group.Item1, -group.Item3, -group.Item4, group.Item2);
            }

            internal static readonly RotateBounds Instance = new RotateBounds();
        }

        internal sealed class TierSelector : FSharpFunc<RankedEntry, int>
        {
            internal TierSelector()
            {
            }

            public override int Invoke(RankedEntry entry)
            {
                // Item5 of a ranked entry is the tier carried over from the tiered tuple by
                // ShiftTier.
                return entry.Item5;
            }

            internal static readonly TierSelector Instance = new TierSelector();
        }

        internal sealed class TierEquals : FSharpFunc<RankedEntry, bool>
        {
            public int maxTier;

            internal TierEquals(int maxTier)
            {
                this.maxTier = maxTier;
            }

            public override bool Invoke(RankedEntry entry)
            {
                // Used with ListModule.Find, so the first entry in list order at the top tier
                // supplies the group's label.
                return entry.Item5 == maxTier;
            }
        }

        internal sealed class Item4Selector : FSharpFunc<Entry, string>
        {
            internal Item4Selector()
            {
            }

            public override string Invoke(Entry entry)
            {
                // Item4 of an entry is the key that TierSummary uses to drop duplicate works.
                return entry.Item4;
            }

            internal static readonly Item4Selector Instance = new Item4Selector();
        }

        internal sealed class FirstItemSelector : FSharpFunc<RankedEntry, Entry>
        {
            internal FirstItemSelector()
            {
            }

            public override Entry Invoke(RankedEntry entry)
            {
                return entry.Item1;
            }

            internal static readonly FirstItemSelector Instance = new FirstItemSelector();
        }

        internal sealed class TierEquals2 : FSharpFunc<RankedEntry, bool>
        {
            public int maxTier;

            internal TierEquals2(int maxTier)
            {
                this.maxTier = maxTier;
            }

            public override bool Invoke(RankedEntry entry)
            {
                // Behaves the same as TierEquals but is used as the Filter predicate, keeping
                // every entry at the top tier rather than just the first.
                return entry.Item5 == maxTier;
            }
        }

        /// Summarises a span group: bounds, length, highest tier, its label and the distinct works at that tier.
        internal sealed class TierSummary : FSharpFunc<Tuple<Tuple<int, int>, FSharpList<RankedEntry>>, TierGroup>
        {
            internal TierSummary()
            {
            }

            public override TierGroup Invoke(Tuple<Tuple<int, int>, FSharpList<RankedEntry>> group)
            {
                // The key's two ints are the span bounds produced by PairSelector: derived start
                // first, then end.
                int start = group.Item1.Item1;
                int end = group.Item1.Item2;
                FSharpList<RankedEntry> items = group.Item2;

                // ListModule.Max throws on an empty list, so each group passed in must contain at
                // least one ranked entry.
                int maxTier = ListModule.Max(ListModule.Map(TierSelector.Instance, items));
                // When several entries share the top tier, the label comes from the earliest of
                // them; later ones are ignored.
                string label = ListModule.Find(new TierEquals(maxTier), items).Item6;
                // DistinctBy keeps the first entry for each Item4 value and preserves order. Two
                // top-tier entries with the same Item4 therefore yield one work, and entries below
                // the top tier are excluded before deduplication.
                FSharpList<Entry> works =
                    ListModule.DistinctBy(
                        Item4Selector.Instance,
                        ListModule.Map(FirstItemSelector.Instance, ListModule.Filter(new TierEquals2(maxTier), items)));

                // Length is recomputed from the bounds, so it equals the tiered tuple's third
                // item. For example, key (7, 12) gives length 5, matching the ShiftTier example.
                return new TierGroup(start, end, end - start, maxTier, label, works);
            }

            internal static readonly TierSummary Instance = new TierSummary();
        }

        internal sealed class PairSelector : FSharpFunc<RankedEntry, Tuple<int, int>>
        {
            internal PairSelector()
            {
            }

            public override Tuple<int, int> Invoke(RankedEntry entry)
            {
                // The key pairs the derived start with the original end value, so entries group
                // together only when both bounds match.
                return new Tuple<int, int>(entry.Item2, entry.Item3);
            }

            internal static readonly PairSelector Instance = new PairSelector();
        }

        internal sealed class ShiftTier : FSharpFunc<TieredEntry, RankedEntry>
        {
            internal ShiftTier()
            {
            }

            public override RankedEntry Invoke(TieredEntry entry)
            {
                // Inserts start = Item2 - Item3 and shifts the remaining items one place right.
                // For example, a tiered entry (e, 12, 5, 3, "x") becomes (e, 7, 12, 5, 3, "x"), so
                // PairSelector later sees the span (7, 12). Nothing here checks for negative
                // results or int overflow.
                return new RankedEntry(entry.Item1, entry.Item2 - entry.Item3, entry.Item2, entry.Item3, entry.Item4, entry.Item5);
            }

            internal static readonly ShiftTier Instance = new ShiftTier();
        }

        internal sealed class StringFuncForward : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringFuncForward(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg)
            {
                // Adds no behaviour: the result is exactly what the wrapped function returns for
                // arg.
                return Inner.Invoke(arg);
            }
        }

        internal sealed class InvalidDurationMessage : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Outer;

            internal InvalidDurationMessage(FSharpFunc<string, FSharpFunc<string, string>> outer)
            {
                this.Outer = outer;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                // Applies only the first argument now. The returned wrapper passes the second
                // straight through, so calling it with a and then b equals
                // Outer.Invoke(a).Invoke(b).
                FSharpFunc<string, string> inner = Outer.Invoke(arg);
                return new StringFuncForward(inner);
            }
        }

        internal sealed class StringFuncForward2 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringFuncForward2(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg)
            {
                // Pure pass-through, used as the second stage returned by
                // MissingWorkTargetMessage.
                return Inner.Invoke(arg);
            }
        }

        internal sealed class MissingWorkTargetMessage : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Outer;

            internal MissingWorkTargetMessage(FSharpFunc<string, FSharpFunc<string, string>> outer)
            {
                this.Outer = outer;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                // Same two-stage application as InvalidDurationMessage: the first string goes to
                // Outer now, and the second is forwarded unchanged later.
                FSharpFunc<string, string> inner = Outer.Invoke(arg);
                return new StringFuncForward2(inner);
            }
        }

        internal sealed class StringFuncForward3 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringFuncForward3(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg)
            {
                // Pure pass-through, used as the second stage returned by
                // MissingWorkTargetFallbackMessage.
                return Inner.Invoke(arg);
            }
        }

        internal sealed class MissingWorkTargetFallbackMessage : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Outer;

            internal MissingWorkTargetFallbackMessage(FSharpFunc<string, FSharpFunc<string, string>> outer)
            {
                this.Outer = outer;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                // Same two-stage application as the other message wrappers: the first string is
                // bound now, and the second is forwarded later.
                FSharpFunc<string, string> inner = Outer.Invoke(arg);
                return new StringFuncForward3(inner);
            }
        }

        internal sealed class StringFuncForward4 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringFuncForward4(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg)
            {
                // Pure pass-through, used as the second stage returned by
                // NoDurationDirectiveMessage.
                return Inner.Invoke(arg);
            }
        }

        internal sealed class NoDurationDirectiveMessage : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Outer;

            internal NoDurationDirectiveMessage(FSharpFunc<string, FSharpFunc<string, string>> outer)
            {
                this.Outer = outer;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                // Binds the first string through Outer and returns a forwarder for the second.
                FSharpFunc<string, string> inner = Outer.Invoke(arg);
                return new StringFuncForward4(inner);
            }
        }

        internal sealed class BeforeMatchFilter : FSharpFunc<Entry, bool>
        {
            public string beforeMatch;

            internal BeforeMatchFilter(string beforeMatch)
            {
                this.beforeMatch = beforeMatch;
            }

            public override bool Invoke(Entry entry)
            {
                // True when the entry's first item appears anywhere inside beforeMatch, ignoring
                // case under ordinal rules. An empty first item always matches because IndexOf
                // returns 0 for an empty search string, and a null one throws.
                return beforeMatch.IndexOf(entry.Item1, StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }

        internal sealed class NameEqualityFilter : FSharpFunc<Entry, bool>
        {
            public WorkDecl Work;

            internal NameEqualityFilter(WorkDecl work)
            {
                this.Work = work;
            }

            public override bool Invoke(Entry entry)
            {
                // The static string.Equals accepts nulls: two null names compare equal, and a null
                // never equals a non-null name. Comparison is ordinal and ignores case, so "Build"
                // matches "build".
                return string.Equals(entry.Item3.Name, Work.Name, StringComparison.OrdinalIgnoreCase);
            }
        }

        internal sealed class QualifiedPathSelector : FSharpFunc<Entry, string>
        {
            internal QualifiedPathSelector()
            {
            }

            public override string Invoke(Entry entry)
            {
                // Returns the same Item4 that Item4Selector reads, here for selecting or ordering
                // entries by that value.
                return entry.Item4;
            }

            internal static readonly QualifiedPathSelector Instance = new QualifiedPathSelector();
        }

        internal sealed class StringFuncForward5 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringFuncForward5(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg)
            {
                // Pure pass-through of the wrapped one-argument string function.
                return Inner.Invoke(arg);
            }
        }

        internal sealed partial class CurriedStringAdapter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            /// <summary>
            /// Holds a curried two-string function; the one-argument stage is applied through
            /// Inner.
            /// </summary>
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;
        }
    }
}
