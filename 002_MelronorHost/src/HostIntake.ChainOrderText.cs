/*
 * Supports per-controller chain ordering and the text built from a sheet's facts. linearChain
 * gathers the controller's "works" names and "order" rows, expands the rows into distinct name
 * pairs, and checks them for a single unbranched chain. It then walks that chain with
 * FindChainPath, which uses ContainsNext to stop on repeats. The remaining helpers format that
 * data: joined groups, order and call-stage strings, numbered lines, assumption labels, JSON
 * number fields, system-qualified names and a 40-unit progress width.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using PF = Microsoft.FSharp.Core.PrintfFormat<
    Microsoft.FSharp.Core.FSharpFunc<int,Microsoft.FSharp.Core.FSharpFunc<string,string>>,
    Microsoft.FSharp.Core.Unit,string,string>;

namespace Melronor.Host
{
    public static partial class HostIntake
    {
        /// <summary>
        /// Scans the F# list from the head and compares with ordinal string.Equals, returning true
        /// at the first equal element. An empty list returns false at once, because its TailOrNull
        /// is null.
        /// </summary>
        internal static bool ContainsItem2<T>(string value, T state, FSharpList<string> items)
        {
            while (true)
            {
                if (items.TailOrNull != null)
                {
                    var tail = items.TailOrNull;
                    var head = items.HeadOrDefault;
                    if (string.Equals(value, head))
                    {
                        return true;
                    }
                    items = tail;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Same head-to-tail ordinal scan as ContainsItem2: true on the first equal element, false
        /// once the empty end node is reached.
        /// </summary>
        internal static bool ContainsEntry2<T>(string value, T state, FSharpList<string> items)
        {
            while (true)
            {
                if (items.TailOrNull != null)
                {
                    var tail = items.TailOrNull;
                    var head = items.HeadOrDefault;
                    if (string.Equals(value, head))
                    {
                        return true;
                    }
                    items = tail;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Same ordinal scan; FindChainPath uses it to reject a name already in the walked path.
        /// </summary>
        internal static bool ContainsNext<T>(string next, T state, FSharpList<string> items)
        {
            while (true)
            {
                if (items.TailOrNull != null)
                {
                    var tail = items.TailOrNull;
                    var head = items.HeadOrDefault;
                    if (string.Equals(next, head))
                    {
                        return true;
                    }
                    items = tail;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Walks pairs forward from current, appending each successor to path until no pair
        /// matches. It returns None when a name has two or more successors (a branch) or when the
        /// successor is already in path (a cycle).
        /// </summary>
        internal static FSharpOption<FSharpList<string>> FindChainPath(FSharpList<Tuple<string, string>> pairs, string current, FSharpList<string> path)
        {
            while (true)
            {
                var nxt = ListModule.Filter<Tuple<string, string>>(new NameMatchPredicate(current), pairs);
                if (nxt.TailOrNull != null)
                {
                    // Exactly one matching pair, so the step is unambiguous.
                    if (nxt.TailOrNull.TailOrNull == null)
                    {
                        var next = nxt.HeadOrDefault.Item2;
                        if (!(ContainsNext<string>(next, next, path)))
                        {
                            // Appending copies path each step, which keeps the walk's order
                            // root-first.
                            path = Operators.op_Append<string>(path, FSharpList<string>.Cons(next, FSharpList<string>.Empty));
                            current = next;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // No outgoing pair is left, so current is the chain's end and the path is
                    // complete.
                    return FSharpOption<FSharpList<string>>.Some(path);
                }
            }
        }

        /// <summary>
        /// Returns the controller's works in chain order only if the order pairs form one linear
        /// path over every work; any other shape yields None.
        /// </summary>
        internal static FSharpOption<FSharpList<string>> linearChain(Sheet sheet, string controller)
        {
            var works = ListModule.Map<Row, string>(NameSelector2.Shared, ListModule.Filter<Row>(new AutoControllerPredicate(controller), facts(sheet, "works")));
            var orderRows = ListModule.Filter<Row>(new SysControllerMatcher(controller), facts(sheet, "order"));
            // Only pairs that NamesMembershipPredicate accepts against works are kept, and
            // duplicates are dropped, so repeated order rows don't inflate the count checked
            // below.
            var pairs = ListModule.Distinct<Tuple<string,string>>(ListModule.Filter<Tuple<string, string>>(new NamesMembershipPredicate(works), ListModule.Collect<Row, Tuple<string, string>>(OrderRowExpander.Instance, orderRows)));
            if (works.TailOrNull == null)
            {
                return null;
            }
            // A lone work with no pairs is already a chain of one.
            if (works.TailOrNull.TailOrNull == null && pairs.TailOrNull == null)
            {
                var only = works.HeadOrDefault;
                return FSharpOption<FSharpList<string>>.Some(FSharpList<string>.Cons(only, FSharpList<string>.Empty));
            }
            var covered = ListModule.Filter<string>(new UnpairedSecondNameFilter(pairs), works);
            // Exactly one work must survive UnpairedSecondNameFilter; that name becomes the walk's
            // start.
            if (covered.TailOrNull != null && covered.TailOrNull.TailOrNull == null)
            {
                if (ListModule.ForAll<Row>(SeqKindFilter.Instance, orderRows))
                {
                    // A chain over n works has n − 1 links, e.g. three works need exactly two
                    // distinct pairs.
                    if (pairs.Length == works.Length - 1)
                    {
                        var root = covered.HeadOrDefault;
                        var path = FindChainPath(pairs, root, FSharpList<string>.Cons(root, FSharpList<string>.Empty));
                        if (path != null)
                        {
                            var built = path.Value;
                            // Covers a disconnected remainder: with works a, b, c, d and pairs
                            // (a,b), (b,c), (d,?), the walk from a could stop short, and its
                            // length then differs from works.
                            if (built.Length == works.Length)
                            {
                                return FSharpOption<FSharpList<string>>.Some(built);
                            }
                        }
                        return null;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A single name is echoed bare. Zero or several names are echoed and wrapped in
        /// parentheses, so an empty list gives "()".
        /// </summary>
        internal static string JoinGroup(IntakeRules r, FSharpList<string> names, string separator)
        {
            if (names.TailOrNull != null)
            {
                if (names.TailOrNull.TailOrNull == null)
                {
                    var only = names.HeadOrDefault;
                    return echo(r, only);
                }
            }
            return "(" + string.Join(separator, ListModule.Map<string, string>(new EchoRuleClosure(r), names)) + ")";
        }

        /// <summary>
        /// Formats each of the controller's "order" rows with the rules and joins them with "; ",
        /// giving an empty string when none match.
        /// </summary>
        internal static string orderText(IntakeRules r, Sheet sheet, string controller)
        {
            var rows = ListModule.Map<Row, string>(new FlowLabelFormatter(r), ListModule.Filter<Row>(new ControllerSysFilter(controller), facts(sheet, "order")));
            return string.Join("; ", rows);
        }

        /// <summary>
        /// Formats each stage list and joins the stages with " &gt; ", earliest first.
        /// </summary>
        internal static string callDag(FSharpList<FSharpList<string>> calls)
        {
            var text = ListModule.Map<FSharpList<string>, string>(StageListFormatter.Instance, calls);
            return string.Join(" > ", text);
        }

        /// <summary>
        /// The number is lines.Count + 1, so it follows from how many lines the list already holds:
        /// an empty list gets "1) text", and lines added by other means shift the count.
        /// </summary>
        internal static void AddNumberedLine(System.Collections.Generic.List<string> lines, string text)
        {
            var f = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, string>>>(new PF("%d) %s"));
            lines.Add(FSharpFunc<int, string>.InvokeFast(new CurriedIntStringFunc(f), lines.Count + 1, text));
        }

        /// <summary>
        /// Selects the sheet's assumption rows that OfPrefixMatcher accepts for prefix and reads
        /// one field from each through RuleFieldReader.
        /// </summary>
        internal static FSharpList<string> PrefixedNames(Ctx ctx, string prefix)
        {
            return ListModule.Map<Row, string>(RuleFieldReader.Instance, ListModule.Filter<Row>(new OfPrefixMatcher(prefix), ctx.Sheet2.Assumptions3));
        }

        /// <summary>
        /// Rows whose status is "assumed" get the first label with the rule text inside, or an
        /// empty slot when the rule is None. All other statuses get the fixed second label.
        /// </summary>
        internal static string AssumptionLabel(Row row)
        {
            if (string.Equals(row.stValue, "assumed"))
            {
                var f = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<
                    FSharpFunc<string,string>,Microsoft.FSharp.Core.Unit,string,string,string>("[추정 %s]"));
                var rule = row.ruleOption;
                string moved;
                if (rule != null)
                {
                    moved = rule.Value;
                }
                else
                {
                    moved = "";
                }
                return f.Invoke(moved);
            }
            else
            {
                return "[근거]";
            }
        }

        /// <summary>
        /// True only when path holds at least two steps, the row's "command" equals the first step
        /// and its "observe" equals the last step. A None or one-step path never matches.
        /// </summary>
        internal static bool MatchesObserveCommand(FSharpOption<FSharpList<string>> path, Row row)
        {
            if (path != null)
            {
                var steps = path.Value;
                if (steps.TailOrNull != null)
                {
                    if (steps.TailOrNull.TailOrNull != null)
                    {
                        var head = steps.HeadOrDefault;
                        if (string.Equals(ReadString(row, "command"), head))
                        {
                            return string.Equals(ReadString(row, "observe"), ListModule.Last<string>(steps));
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns None both when the key is absent and when its value is not a JSON number, so
        /// callers cannot tell the two apart.
        /// </summary>
        internal static FSharpOption<decimal> ReadNumberField(Row row, string key)
        {
            var node = row.jsonObj[key];
            if (node != null)
            {
                if (kindOf(node) == System.Text.Json.JsonValueKind.Number)
                {
                    return numberOf(node);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Splits the "of" value into two parts. If some system row matches the first part, only
        /// the second part is returned. Otherwise the whole value is kept, so names from unknown
        /// systems keep their full form.
        /// </summary>
        internal static string ResolveSystemName(FSharpList<Row> systems, Row t)
        {
            var target = ReadString(t, "of");
            var sp = splitKey(target);
            var sys = sp.Item1;
            var eq = sp.Item2;
            if (ListModule.Exists<Row>(new ControllerMatcher2(sys), systems))
            {
                return eq;
            }
            else
            {
                return target;
            }
        }

        /// <summary>
        /// Scales v against finish onto 0–40 with the given rounding, and caps the result at 40
        /// once v reaches finish. Example: finish 8, v 3 gives 3/8 × 40 = 15.
        /// </summary>
        internal static int ProgressBarWidth(decimal finish, decimal v, FSharpFunc<decimal, decimal> round)
        {
            if (v >= finish)
            {
                return 40;
            }
            else
            {
                return (int)round.Invoke(v / finish * new decimal(40, 0, 0, false, (byte)0));
            }
        }
    }
}
