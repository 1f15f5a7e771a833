/*
 * Analyses guard expressions on works and calls, and answers the scheduling questions the intake
 * checks ask about rounds, execution modes and work lookups. Guard text is parsed into an
 * expression, split at top-level AND nodes, and each part becomes a conjunct keyed by a resolved
 * reference. guardTruth then evaluates those conjuncts against request values and run-assumed
 * values, using three-valued logic. The remaining helpers resolve work ids, walk reachability,
 * count expected calls, pick a system's execution mode and format bounded lists for messages.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Runtime;
using static Melronor.Core.GuardExpressions;

namespace Melronor.Host;

public static partial class HostIntake
{
    internal static FSharpOption<string> guardKeyOf(string system, Melronor.Core.GuardExpressions.Reference reference)
    {
        // Rvelteria rules: one segment "x" gives "system.x"; "token.x" keeps its token prefix;
        // "variable.x" becomes "system.x"; any other pair "a.b" stays "a.b"; three segments need
        // "variable" or "observe" in the middle and give "first.third".
        var segments = ListModule.ToArray(ListModule.Map(SegmentNameSelector.Instance, reference.Segments));
        // A result of null is the F# None, so a reference that cannot be resolved yields no key.
        // For example, segments [line1; observe; speed] resolve to "line1.speed".
        switch (segments.Length)
        {
            case 1:
                return FSharpOption<string>.Some(system + "." + segments[0]);

            case 2:
                if (segments[0] == "token")
                {
                    return FSharpOption<string>.Some("token." + segments[1]);
                }
                if (segments[0] == "variable")
                {
                    return FSharpOption<string>.Some(system + "." + segments[1]);
                }
                return FSharpOption<string>.Some(segments[0] + "." + segments[1]);

            case 3:
                if (segments[1] == "variable" || segments[1] == "observe")
                {
                    return FSharpOption<string>.Some(segments[0] + "." + segments[2]);
                }
                return null;

            // Zero segments, or four or more segments, have no key.
            default:
                return null;
        }
    }

    internal static JsonNode literalNode(Melronor.Core.GuardExpressions.Value value)
    {
        // A Real becomes decimal before it is stored as JSON. Any other Value case produces a null
        // node.
        switch (value)
        {
            case Melronor.Core.GuardExpressions.Value.Boolean b1:
                return JsonValue.Create(b1.Item);

            case Melronor.Core.GuardExpressions.Value.Integer n1:
                return JsonValue.Create(n1.Item);

            case Melronor.Core.GuardExpressions.Value.Real r1:
                return JsonValue.Create(Convert.ToDecimal(r1.Item));

            case Melronor.Core.GuardExpressions.Value.Text text1:
                return JsonValue.Create(text1.Item);

            default:
                return null;
        }
    }

    /// <summary>
    /// Only Binary nodes whose operator is exactly "AND" are split, comparing case-sensitively, and
    /// both sides are split recursively with left before right. So "A AND (B AND C)" gives [A; B;
    /// C], while an OR node stays one element. The result always holds at least one expression.
    /// </summary>
    internal static FSharpList<Melronor.Core.GuardExpressions.Expr> FlattenConjunction(Melronor.Core.GuardExpressions.Expr expr)
    {
        if (expr is Melronor.Core.GuardExpressions.Expr.Binary binary)
        {
            if (string.Equals(binary.Item2, "AND"))
            {
                return Operators.op_Append(
                    FlattenConjunction(binary.Item3),
                    FlattenConjunction(binary.Item4)
                );
            }
            else
            {
                return ListModule.OfArray(new[] { expr });
            }
        }
        else
        {
            return ListModule.OfArray(new[] { expr });
        }
    }

    /// <summary>
    /// If the key cannot be resolved, the reference becomes Opaque rather than failing, so the
    /// guard still counts it as a conjunct.
    /// </summary>
    internal static Conjunct ConjunctFromReference(string system, Melronor.Core.GuardExpressions.Reference reference, JsonNode value)
    {
        var key = guardKeyOf(system, reference);
        if (key != null)
        {
            return Conjunct.NewNeeds(key.Value, value);
        }
        return Conjunct.Opaque;
    }

    internal static FSharpOption<FSharpList<Conjunct>> guardConjuncts(string system, string text)
    {
        FSharpOption<Parsed> parsed;
        // Parsing with the true flag is tried first, and parsing with false is tried only when
        // that fails. If both fail, the guard is unparseable and None is returned.
        var result1 = parse(true, text);
        if (result1.IsOk)
        {
            parsed = FSharpOption<Parsed>.Some(result1.ResultValue);
        }
        else
        {
            var result2 = parse(false, text);
            if (result2.IsOk)
            {
                parsed = FSharpOption<Parsed>.Some(result2.ResultValue);
            }
            else
            {
                parsed = null;
            }
        }

        if (parsed == null)
        {
            return null;
        }

        var parsedValue = parsed.Value;
        // Each top-level conjunct is converted with the system name, so single-segment and
        // "variable." references resolve against this system.
        var conjuncts = ListModule.Map(
            new ExprToConjunct(system),
            FlattenConjunction(parsedValue.Expression)
        );

        return FSharpOption<FSharpList<Conjunct>>.Some(conjuncts);
    }

    internal static FSharpList<string> holdingGuards(IrWork w)
    {
        // The resulting order is the when guard, then the while guard, then each interlock
        // expression. Choose drops any when or while entry for which GuardTextOption gives None.
        return Operators.op_Append(
            ListModule.Choose(
                GuardTextOption.Instance,
                ListModule.OfArray(new[] { w.WhenExpr, w.WhileExpr })
            ),
            ListModule.Map(
                InterlockExprSelector.Instance,
                w.Interlocks
            )
        );
    }

    /// <summary>
    /// A value in the request takes precedence. Otherwise the first matching pair in the run's
    /// assumed values is used, and None means neither source has the key.
    /// </summary>
    internal static FSharpOption<JsonNode> RequestOrRunValue(FSharpOption<JsonObject> request, RunView run, string key)
    {
        var requestValueResult = requestValue(request, key);
        if (requestValueResult != null)
        {
            return FSharpOption<JsonNode>.Some(requestValueResult.Value);
        }

        var found = ListModule.TryFind(
            new MatchesKeyPair(key),
            run.AssumedValues2
        );

        return found == null
            ? null
            : FSharpOption<JsonNode>.Some(found.Value.Item2);
    }

    internal static bool OptionBoolEquals(FSharpOption<bool> value, FSharpOption<bool> listElement)
    {
        // Options are compared with object.Equals, and None is null, so two None values are equal.
        return object.Equals(value, listElement);
    }

    internal static bool ListHasOptionBool<a>(FSharpOption<bool> value, a e, FSharpList<FSharpOption<bool>> xs1)
    {
        // An F# list node is empty exactly when its tail is null, so the loop walks the nodes
        // until it reaches the empty list.
        while (true)
        {
            if (xs1.TailOrNull != null)
            {
                var xs = xs1;
                var xsTail = xs.TailOrNull;
                var xsHead = xs.HeadOrDefault;

                if (OptionBoolEquals(value, xsHead))
                {
                    return true;
                }
                else
                {
                    xs1 = xsTail;
                    continue;
                }
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// The guard is judged with three-valued logic. Any conjunct that is Some false makes the whole
    /// guard Some false. Only when every conjunct is Some true is the result Some true. Any other
    /// mix, such as [Some true; None], returns None, meaning unknown. An unparseable guard also
    /// returns None.
    /// </summary>
    internal static FSharpOption<bool> guardTruth(FSharpOption<JsonObject> request, RunView run, string system, string text)
    {
        var conjunctsResult = guardConjuncts(system, text);

        if (conjunctsResult == null)
        {
            return null;
        }

        var conjuncts = conjunctsResult.Value;

        var truths = ListModule.Map(
            new ConjunctEvaluator(request, run),
            conjuncts
        );

        var anyFalse = ListHasOptionBool(
            FSharpOption<bool>.Some(false),
            FSharpOption<bool>.Some(false),
            truths
        );

        if (anyFalse)
        {
            return FSharpOption<bool>.Some(false);
        }

        // The conjunct list is never empty, because flattening always returns at least one
        // expression. So ForAll cannot succeed vacuously here.
        var allTrue = ListModule.ForAll(
            IsSomeTrue.Instance,
            truths
        );

        if (allTrue)
        {
            return FSharpOption<bool>.Some(true);
        }

        return null;
    }

    internal static bool OptionBoolMatches(FSharpOption<bool> value, FSharpOption<bool> listElement)
    {
        return object.Equals(value, listElement);
    }

    /// <summary>
    /// This scan uses the same loop and the same equality test as ListHasOptionBool.
    /// </summary>
    internal static bool ListHasOptionBoolMatch<a>(FSharpOption<bool> value, a e, FSharpList<FSharpOption<bool>> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull != null)
            {
                var xs = xs1;
                var xsTail = xs.TailOrNull;
                var xsHead = xs.HeadOrDefault;

                if (OptionBoolMatches(value, xsHead))
                {
                    return true;
                }
                else
                {
                    xs1 = xsTail;
                    continue;
                }
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// A key counts if its signal row has stValue "assumed", or if an assumptions row matches it.
    /// Only when neither holds are the unknowns rows consulted.
    /// </summary>
    internal static bool IsAssumedOrListed(Sheet sheet, FSharpMap<string, Row> signalRows, string key)
    {
        var maybeSignal = MapModule.TryFind(key, signalRows);
        var isAssumed = maybeSignal != null
            ? string.Equals(maybeSignal.Value.stValue, "assumed")
            : false;

        var assumptionsHasKey = ListModule.Exists(
            new InitRowMatcher(key),
            sheet.Assumptions3
        );

        if (isAssumed || assumptionsHasKey)
        {
            return true;
        }

        var unknownsHasKey = ListModule.Exists(
            new InitOrAddrRowMatcher(key),
            sheet.Unknowns2
        );

        return unknownsHasKey;
    }

    internal static bool noRound(RunView run)
    {
        var intakeComplete = run.RoundEvidence2;

        if (intakeComplete != null)
        {
            // Some false -> true, Some true -> false
            return !intakeComplete.Value;
        }

        // The verdict string is checked only when the run carries no round evidence.
        return run.Verdict2 == "INCONCLUSIVE_NO_ROUND";
    }

    internal static int roundsDone(ApiRound row)
    {
        // For product-bound rows, completed observations count as done rounds. For all other rows,
        // the plain round count is used.
        return row.productBoundFlag ? row.observeCompletionCount : row.roundCount;
    }

    internal static int roundsPlanned(RunView run, ApiRound row)
    {
        // A planned count for the row's API name overrides the run's default number of rounds.
        var maxRoundsWork = MapModule.TryFind(row.apiName, run.PlannedCommands2);
        return maxRoundsWork != null
            ? maxRoundsWork.Value
            : run.DefaultRounds2;
    }

    internal static void AddFinding(IntakeRules r, List<Finding> found, string code, string path, string msg, string fix)
    {
        found.Add(finding(r, code, path, msg, FSharpOption<string>.Some(fix)));
    }

    /// <summary>
    /// A rearm work counts as unsheeted when its (system, source) pair is absent from sheetWorks.
    /// Works that are not rearm works are never reported.
    /// </summary>
    internal static bool IsUnsheetedRearm(ControlProjectIr ir, FSharpSet<Tuple<string, string>> sheetWorks, IrWork w)
    {
        if (isRearmWork(ir, w))
        {
            return !sheetWorks.Contains(Tuple.Create(w.SystemName, w.SourceName));
        }
        return false;
    }

    internal static FSharpOption<IrWork> FindWorkById(ControlProjectIr ir, Dictionary<string, IrWork> byId, string id)
    {
        if (byId.TryGetValue(id, out var work))
        {
            return FSharpOption<IrWork>.Some(work);
        }
        // When there is no exact id match, works are filtered by IdSuffixMatcher, and a match is
        // used only if exactly one candidate exists. Zero candidates, or two or more, give None,
        // so an ambiguous suffix never resolves.
        var cands = ListModule.Filter(
            new IdSuffixMatcher(id),
            ir.Works
        );

        if (cands.TailOrNull != null &&
            cands.TailOrNull.TailOrNull == null)
        {
            return FSharpOption<IrWork>.Some(cands.HeadOrDefault);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// This is a breadth-first walk, and the result includes start. The seen set stops cycles from
    /// looping. For example, a→[b] and b→[a; c] gives {a, b, c}.
    /// </summary>
    internal static FSharpSet<string> ReachableFrom(string start, FSharpFunc<string, FSharpList<string>> step)
    {
        var seen = new HashSet<string>(ListModule.OfArray(new[] { start }));
        var queue = new Queue<string>(ListModule.OfArray(new[] { start }));

        while (queue.Count > 0)
        {
            var node = queue.Dequeue();
            var l = step.Invoke(node);
            var tail = l.TailOrNull;
            while (tail != null)
            {
                var i = l.HeadOrDefault;
                if (seen.Add(i))
                {
                    queue.Enqueue(i);
                }
                l = tail;
                tail = l.TailOrNull;
            }
        }

        return new FSharpSet<string>(seen);
    }

    /// <summary>
    /// Unlike for calls, a work's skip-when expression also counts as holding.
    /// </summary>
    internal static bool HasHoldingGuard(IrWork w)
    {
        return holdingGuards(w).TailOrNull != null ||
               w.SkipWhenExpr != null;
    }

    internal static bool IsGuardedCall(IrCallSpec b)
    {
        return b.WhenExpr != null ||
               b.WhileExpr != null ||
               b.Interlocks.TailOrNull != null;
    }

    /// <summary>
    /// A missing id starts from 0, so adding 2 and then 3 for the same id stores 5.
    /// </summary>
    internal static void AddExpectedCount(Dictionary<string, int> expected, string id, int n)
    {
        int prev;
        if (expected.TryGetValue(id, out var existing))
        {
            prev = existing;
        }
        else
        {
            prev = 0;
        }
        expected[id] = prev + n;
    }

    /// <summary>
    /// The first "cycle" fact matching the system supplies its "mode". When no such fact exists,
    /// the mode defaults to "per_command".
    /// </summary>
    internal static string SystemExecutionMode(Sheet sheet, string system)
    {
        var row = ListModule.TryFind(
            new CycleForName(system),
            facts(sheet, "cycle")
        );

        return row != null
            ? ReadString(row.Value, "mode")
            : "per_command";
    }

    internal static bool IsPerCommandRound(Sheet sheet, ControlProjectIr ir, Dictionary<string, IrWork> byId, ApiRound row)
    {
        // A row whose work cannot be resolved is treated as per-command.
        var w = FindWorkById(ir, byId, row.commandWorkKey);
        if (w == null)
        {
            return true;
        }

        return string.Equals(SystemExecutionMode(sheet, w.Value.SystemName), "per_command");
    }

    internal static bool ContainsStringItem<a>(string value, a e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull != null)
            {
                var xs = xs1;
                var xsTail = xs.TailOrNull;
                var xsHead = xs.HeadOrDefault;

                if (string.Equals(value, xsHead))
                {
                    return true;
                }
                else
                {
                    xs1 = xsTail;
                    continue;
                }
            }
            return false;
        }
    }

    internal static string WorkPathById(Sheet sheet, Dictionary<string, IrWork> byId, string id)
    {
        // Action facts are searched before work facts, and the first row matching the work
        // supplies the path. An unknown id, or a work with no matching row, gives an empty string.
        if (byId.TryGetValue(id, out var found))
        {
            var work = new FSharpRef<IrWork>(found);
            var actionsAndWorks = Operators.op_Append(
                facts(sheet, "actions"),
                facts(sheet, "works")
            );

            var matchingRow = ListModule.TryFind(
                new RowForWork(work),
                actionsAndWorks
            );

            return matchingRow != null
                ? rowPath(matchingRow.Value)
                : "";
        }

        return "";
    }

    internal static string JoinTruncated(FSharpFunc<string, string> e, FSharpList<string> items)
    {
        // At most six items are formatted and joined with ", ". With nine items, six are shown and
        // the suffix carries the count 3. With six or fewer items, no suffix is added.
        var shown = string.Join(", ", ListModule.Map(e, ListModule.Truncate(6, items)));

        var more = items.Length > 6
            ? PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(
                new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>(" 외 %d개")
              ).Invoke(
                items.Length - 6
              )
            : "";

        return shown + more;
    }

    /// <summary>
    /// This is an ordinal string membership scan, with the same behaviour as ContainsStringItem.
    /// </summary>
    internal static bool ContainsStringValue<a>(string value, a e, FSharpList<string> xs1)
    {
        while (true)
        {
            if (xs1.TailOrNull != null)
            {
                var xs = xs1;
                var xsTail = xs.TailOrNull;
                var xsHead = xs.HeadOrDefault;

                if (string.Equals(value, xsHead))
                {
                    return true;
                }
                else
                {
                    xs1 = xsTail;
                    continue;
                }
            }
            return false;
        }
    }
}
