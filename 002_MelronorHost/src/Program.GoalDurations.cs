/*
 * Turns a free-text goal into a proposal that rewrites the durations of specific Works in an SDF
 * document, or into an error pair of code and message. ProposeForGoal screens the goal first. A
 * caller-supplied malformed flag, or a goal with no duration literal, ends the call there.
 * Otherwise every duration literal its regex finds is passed to ResolveGoalDurations. That method
 * walks the literals in order and attributes each one to the Work names mentioned since the
 * previous literal. It requires every other mentioned Work to be explicitly preserved and rejects
 * conflicting targets. Only when no error was recorded does it rebuild the document with the new
 * durations and return it with the target list.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;

namespace Melronor.Host;

public static partial class HostProposeEngine
{
    /// <summary>
    /// Processes durMatches in order and keeps only the first error; once error is set, every later
    /// step is skipped. Each target tuple is (work path, label, current DurationMs, requested ms).
    /// Returns Error(code, message) or Ok(Some(updated document, targets)).
    /// </summary>
    internal static FSharpResult<FSharpOption<Tuple<global::Melronor.Core.SdfDocument, FSharpList<Tuple<string, string, int, int>>>>, Tuple<string, string>> ResolveGoalDurations(global::Melronor.Core.SdfDocument sdf, string goalStr, FSharpList<Tuple<string, FSharpOption<string>, global::Melronor.Core.WorkDecl, string, string, string>> allWorkEntries, global::System.Text.RegularExpressions.MatchCollection durMatches, Unit unitVar)
    {
        // Stays None (null) until the first failure, and every later step tests it.
        FSharpOption<Tuple<string, string>> error = null;
        // Built with Cons, so it holds the newest target first; it is reversed before use below.
        var newTargets = FSharpList<Tuple<string, string, int, int>>.Empty;
        // Offset of the first goal character not yet consumed by a duration literal; each
        // literal's context runs from here up to the literal.
        var currentStart = 0;
        for (var d = 0; d <= durMatches.Count - 1; d++)
            if (error == null)
            {
                var m = durMatches[d];
                // Group 1 may carry a Unicode minus; swapping it for an ASCII hyphen lets
                // invariant-culture parsing read it as a negative number, which the range check
                // then rejects.
                var valStr = m.Groups[1].Value.Replace("−", "-");
                double doubleVal;
                var parsed = double.TryParse(valStr, global::System.Globalization.NumberStyles.Float, global::System.Globalization.CultureInfo.InvariantCulture, out doubleVal);
                var unit = m.Groups[2].Value.ToLowerInvariant();
                int durMs;
                // NaN and infinity get -1 so that the range check below rejects them.
                if (!parsed || double.IsNaN(doubleVal) || double.IsInfinity(doubleVal))
                {
                    durMs = -1;
                }
                else if (string.Equals(unit, "s") || string.Equals(unit, "sec") || string.Equals(unit, "초"))
                {
                    durMs = (int)global::System.Math.Round(doubleVal * 1000.0);
                }
                else
                {
                    durMs = (int)global::System.Math.Round(doubleVal);
                }
                // The accepted range is 1 to 3,600,000 ms, which is one hour.
                if (!parsed || doubleVal <= 0.0 || durMs <= 0 || durMs > 3600000)
                    error = FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>("HOST-E422_UNSUPPORTED_GOAL_INTENT", FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("Invalid or non-positive duration '%s' in goal '%s'. Active project source is preserved unchanged.")), m.Value, goalStr)));
                else
                {
                    // The context is the text between the previous literal's end and this literal;
                    // Max stops the length going negative. In "A 200ms B 300ms", the second
                    // literal's context is " B ".
                    var contextStr = goalStr.Substring(currentStart, global::System.Math.Max(0, m.Index - currentStart));
                    currentStart = m.Index + m.Length;
                    // Candidates are Work-name mentions in the context. Item1 and Item2 are their
                    // start and end offsets, Item5 is the mentioned name and Item6 the matching
                    // work entries.
                    var candidates = SelectNonOverlappingMatches(allWorkEntries, contextStr);
                    // TailOrNull is null only for the empty list.
                    if (candidates.TailOrNull == null)
                        error = FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>("HOST-E422_UNSUPPORTED_GOAL_INTENT", FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("Could not resolve target Work in current project for duration '%s' in goal '%s'.")), m.Value, goalStr)));
                    else
                    {
                        var candLen = candidates.Length;
                        // The mention nearest the literal anchors the duration.
                        var boundaryPair = candidates[candLen - 1];
                        var boundaryEnd = boundaryPair.Item2;
                        var phrase = contextStr.Substring(boundaryEnd);
                        // If the words between that mention and the literal preserve it, the
                        // literal has no Work to apply to.
                        if (HasPreservationDirective(phrase))
                            error = FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>("HOST-E422_UNSUPPORTED_GOAL_INTENT", FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("Could not resolve target Work in current project for duration '%s' in goal '%s'.")), m.Value, goalStr)));
                        else
                        {
                            // Walks backward while the gap between adjacent mentions passes
                            // IsWorkListText, so a listed run of Works shares one duration; j ends
                            // at the run's first mention.
                            var j = candLen - 1;
                            while (j > 0)
                            {
                                var prevPair = candidates[j - 1];
                                var prevEnd = prevPair.Item2;
                                var currPair = candidates[j];
                                var currStart = currPair.Item1;
                                if (!IsWorkListText(contextStr.Substring(prevEnd, global::System.Math.Max(0, currStart - prevEnd))))
                                    break;
                                j = j - 1;
                            }
                            // The slice is inclusive at both ends, covering candidates j through
                            // candLen-1.
                            var winning = candidates.GetSlice(FSharpOption<int>.Some(j), FSharpOption<int>.Some(candLen - 1));
                            var headPair = winning.Head;
                            var winStart = headPair.Item1;
                            // Mentions before the run get no duration, so each needs a
                            // preservation directive between its end and the run's start.
                            if (j > 0)
                                for (var i = 0; i <= j - 1; i++)
                                    if (error == null)
                                    {
                                        var candPair = candidates[i];
                                        var extStart = candPair.Item2;
                                        var nameStr = candPair.Item5;
                                        var extPhrase = contextStr.Substring(extStart, global::System.Math.Max(0, winStart - extStart));
                                        if (!HasPreservationDirective(extPhrase))
                                            error = FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>("HOST-E422_UNSUPPORTED_GOAL_INTENT", FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("Work '%s' in goal '%s' has no explicit duration or preservation directive. Active project source is preserved unchanged.")), nameStr, goalStr)));
                                    }
                            // Visits each element of winning, stopping when the remaining list is
                            // empty (TailOrNull null).
                            var loopL = winning;
                            var loopN = loopL.TailOrNull;
                            while (loopN != null)
                            {
                                var winningPair = loopL.HeadOrDefault;
                                var winData = winningPair.Item6;
                                var wStart = winningPair.Item1;
                                var aLine = winningPair.Item4;
                                var nameStr = winningPair.Item5;
                                if (error == null)
                                {
                                    FSharpList<Tuple<string, FSharpOption<string>, global::Melronor.Core.WorkDecl, string, string, string>> validCands;
                                    // Lists with zero or one entry are used as they are. Several
                                    // same-named entries are narrowed by the text before the
                                    // mention, and the narrowing counts only if exactly one entry
                                    // remains.
                                    if (winData.Length <= 1)
                                        validCands = winData;
                                    else
                                    {
                                        var prefix = contextStr.Substring(0, global::System.Math.Max(0, wStart));
                                        var narrowed = Microsoft.FSharp.Collections.ListModule.Filter(new BeforeMatchFilter(prefix), winData);
                                        validCands = narrowed.Length == 1 ? narrowed : winData;
                                    }
                                    // True only for a one-element list.
                                    if (validCands.TailOrNull != null && validCands.TailOrNull.TailOrNull == null)
                                    {
                                        var finalWork = validCands.HeadOrDefault.Item3;
                                        var finalStart = validCands.HeadOrDefault.Item4;
                                        // Counts project-wide entries that NameEqualityFilter
                                        // accepts for finalWork. The label is the bare Work name
                                        // only when that count is at most one and aLine is below
                                        // 3; otherwise it is the entry's Item4.
                                        var firstLabelCount = Microsoft.FSharp.Collections.ListModule.Filter(new NameEqualityFilter(finalWork), allWorkEntries).Length;
                                        var labelTarget = firstLabelCount <= 1 && aLine < 3 ? finalWork.Name : finalStart;
                                        // Records the path, label, old DurationMs and requested
                                        // ms.
                                        newTargets = FSharpList<Tuple<string, string, int, int>>.Cons(new Tuple<string, string, int, int>(finalStart, labelTarget, finalWork.DurationMs, durMs), newTargets);
                                    }
                                    else
                                    {
                                        // Empty or multi-entry lists end here; the message lists
                                        // each entry's path from QualifiedPathSelector.
                                        var namesStr = string.Join(", ", Microsoft.FSharp.Collections.ListModule.Map(QualifiedPathSelector.Instance, validCands));
                                        error = FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>("HOST-E422_AMBIGUOUS_WORK_TARGET", FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string>("Ambiguous Work reference '%s' in goal '%s' matches multiple Works (%s). Specify the qualified Work path.")), nameStr, goalStr, namesStr)));
                                    }
                                }
                                loopL = loopN;
                                loopN = loopL.TailOrNull;
                            }
                        }
                    }
                }
            }
        if (error == null)
        {
            // Reversing restores goal order.
            var orderedTargets = ListModule.Reverse(newTargets);
            // Compares every pair of targets. The same Work named twice with equal durations is
            // allowed and deduplicated later, but 200ms against 300ms for one path is an error.
            foreach (var outer in orderedTargets)
            {
                var outerDur = outer.Item4;
                var outerPath = outer.Item1;
                foreach (var inner in orderedTargets)
                {
                    var innerDur = inner.Item4;
                    var innerPath = inner.Item1;
                    if (string.Equals(outerPath, innerPath) && outerDur != innerDur && error == null)
                        error = FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>("HOST-E422_UNSUPPORTED_GOAL_INTENT", FSharpFunc<int, int>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string>("Conflicting duration targets (%dms vs %dms) for Work '%s' in goal '%s'.")), outerDur, innerDur, outerPath, goalStr)));
                }
            }
            // Paths of all Works that received a duration.
            var targetedPaths = new FSharpSet<string>(Microsoft.FSharp.Collections.ListModule.Map(FirstItemSelector2.Instance, orderedTargets));
            // Text after the last literal is checked separately, since no literal follows it.
            var restStr = goalStr.Substring(currentStart);
            var restCandidates = SelectNonOverlappingMatches(allWorkEntries, restStr);
            // Mentions there pass if the whole tail has a preservation directive or if every entry
            // they match already has a target.
            if (restCandidates.TailOrNull != null && !HasPreservationDirective(restStr))
            {
                foreach (var restPair in restCandidates)
                {
                    var restData = restPair.Item6;
                    var restName = restPair.Item5;
                    if (!Microsoft.FSharp.Collections.ListModule.ForAll(new AllWorksInSet(targetedPaths), restData) && error == null)
                        error = FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>("HOST-E422_UNSUPPORTED_GOAL_INTENT", FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("Work '%s' in goal '%s' has no explicit duration or preservation directive. Active project source is preserved unchanged.")), restName, goalStr)));
                }
            }
        }
        if (error == null)
        {
            var targetsAll = ListModule.Reverse(newTargets);
            // Keeps the first target per path. Conflicts were already rejected, so any dropped
            // duplicate carried the same duration.
            var targetsList = Microsoft.FSharp.Collections.ListModule.DistinctBy(FirstStringSelector.Instance, targetsAll);
            // The map is built from each kept target by NameDurationPairMapper and applied to
            // every System through ApplyDurationMap.
            var targetsMap = MapModule.OfList<string, int>(Microsoft.FSharp.Collections.ListModule.Map(NameDurationPairMapper.Instance, targetsList));
            // Only Project.Systems is replaced; the schema fields, other project fields and
            // registry come from sdf unchanged.
            return FSharpResult<FSharpOption<Tuple<global::Melronor.Core.SdfDocument, FSharpList<Tuple<string, string, int, int>>>>, Tuple<string, string>>.NewOk(FSharpOption<Tuple<global::Melronor.Core.SdfDocument, FSharpList<Tuple<string, string, int, int>>>>.Some(new Tuple<global::Melronor.Core.SdfDocument, FSharpList<Tuple<string, string, int, int>>>(new global::Melronor.Core.SdfDocument(sdf.Schema, sdf.SchemaVersion, sdf.LanguageVersion, new global::Melronor.Core.ProjectDecl(sdf.Project.Uid, sdf.Project.Name, sdf.Project.ActiveSystems, sdf.Project.Products, ListModule.Map(new ApplyDurationMap(targetsMap), sdf.Project.Systems)), sdf.Minted4IdRegistry), targetsList)));
        }
        else
        {
            // error is Some on this branch, so Value holds the first failure recorded.
            var errTuple = error;
            return FSharpResult<FSharpOption<Tuple<global::Melronor.Core.SdfDocument, FSharpList<Tuple<string, string, int, int>>>>, Tuple<string, string>>.NewError(new Tuple<string, string>(errTuple.Value.Item1, errTuple.Value.Item2));
        }
    }

    /// <summary>
    /// Screens the goal and delegates duration handling; its result shape matches
    /// ResolveGoalDurations.
    /// </summary>
    internal static FSharpResult<FSharpOption<Tuple<global::Melronor.Core.SdfDocument, FSharpList<Tuple<string, string, int, int>>>>, Tuple<string, string>> ProposeForGoal(global::Melronor.Core.SdfDocument sdf, string goalStr, bool hasNegativeOrMalformedDuration, Unit unitVar)
    {
        // The caller's flag rejects the goal before any parsing.
        if (hasNegativeOrMalformedDuration)
            return FSharpResult<FSharpOption<Tuple<global::Melronor.Core.SdfDocument, FSharpList<Tuple<string, string, int, int>>>>, Tuple<string, string>>.NewError(new Tuple<string, string>("HOST-E422_UNSUPPORTED_GOAL_INTENT", (PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Invalid negative or non-standard duration in goal '%s'. Active project source is preserved unchanged."))).Invoke(goalStr)));
        // Flattens every System's work entries through CollectWorkEntries into one list used by
        // all later lookups.
        var allWorkEntries = Microsoft.FSharp.Collections.ListModule.Collect(new CollectWorkEntries(sdf), sdf.Project.Systems);
        // Matches an optional sign (plus, ASCII minus or Unicode minus), an integer or decimal,
        // optional whitespace, then a unit. ms is tried before s, and the lookahead stops a bare
        // "s" from matching the start of a word, as in "5 steps".
        var durRx = new global::System.Text.RegularExpressions.Regex("([-−+]?\\d+(?:\\.\\d+)?)\\s*(ms|밀리초|sec|초|s(?![a-zA-Z]))", global::System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        var durMatches = durRx.Matches(goalStr);
        // Without a duration literal, only pure optimization goals are accepted.
        if (durMatches.Count == 0)
        {
            var goalLower = goalStr.ToLowerInvariant();
            // A plain substring test against the lowercased goal.
            var hasOpt = Microsoft.FSharp.Collections.ListModule.Exists(new ContainsGoalKeyword(goalLower), ListModule.OfArray(new[] { "최적화", "병목", "단축", "optimize", "bottleneck", "cycle time", "takt" }));
            var hasMod = hasOpt && Microsoft.FSharp.Collections.ListModule.Exists(new ContainsExcludedKeyword(goalLower), ListModule.OfArray(new[] { "추가", "삭제", "제거", "바꾸", "변경" }));
            // Ok(null) is Ok(None): the goal is accepted but no document change is proposed. A
            // goal with no optimization keyword, or one that also has an excluded keyword, is an
            // error.
            return hasOpt && !hasMod
                ? FSharpResult<FSharpOption<Tuple<global::Melronor.Core.SdfDocument, FSharpList<Tuple<string, string, int, int>>>>, Tuple<string, string>>.NewOk(null)
                : FSharpResult<FSharpOption<Tuple<global::Melronor.Core.SdfDocument, FSharpList<Tuple<string, string, int, int>>>>, Tuple<string, string>>.NewError(new Tuple<string, string>("HOST-E422_UNSUPPORTED_GOAL_INTENT", (PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Natural-language goal '%s' cannot be deterministically satisfied without an explicit work duration target. Active project source is preserved unchanged."))).Invoke(goalStr)));
        }
        return HostProposeEngine.ResolveGoalDurations(sdf, goalStr, allWorkEntries, durMatches, (Unit)null);
    }
}
