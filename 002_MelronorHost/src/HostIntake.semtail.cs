/*
 * Runs the semantic pass over an intake sheet and returns the collected findings as an F# list, in
 * the order the checks ran. It first checks id shape and uniqueness in the sources, transcript and
 * visuals tables. It then builds name and id sets from the fact tables and checks them for
 * duplicate keys, name syntax, cross-references, required keys, evidence status and unknowns. All
 * checks append to one shared list, either directly through AddFinding or through helpers and the
 * dmg report closure. The dmg closure shares the vevIndex counter with CallChecker. A failing row
 * adds a finding and its loop moves on to the next row.
 */
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostIntake
    {
        /// <summary>
        /// withSource is read only by the partial-sheet check near the end. Every other check runs
        /// the same whether it is true or false.
        /// </summary>
        internal static FSharpList<Finding> semanticFindings(IntakeRules r, Sheet sheet, bool withSource)
        {
            // a collects findings in the order the blocks below run, and the return converts it as
            // is. Moving a block therefore moves its findings in the output.
            var a = new System.Collections.Generic.List<Finding>();
            // echoRule wraps r as an F# function value. This lets helpers such as
            // ReportInvalidIdentifier, FieldChecker, CallChecker and the report closure take it as
            // an argument.
            FSharpFunc<string, string> echoRule = new EchoRuleClosure(r);

            // mapSeen is shared by all three tables, so an id counts as a duplicate even when its
            // first use was in another table. Only ids that passed the shape check are ever added
            // to it.
            var mapSeen = new System.Collections.Generic.Dictionary<string, string>();
            // The kind names here are also the keys used to look up idShape. A table added to this
            // list needs a matching idShape entry.
            var mapSheets = Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Row>>>.Cons(
                new System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Row>>("sources", sheet.Sources3), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Row>>>.Cons(new System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Row>>("transcript", sheet.Lines2), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Row>>>.Cons(new System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Row>>("visuals", sheet.Visuals3), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Row>>>.Empty)));
            // An F# list ends in an empty node whose TailOrNull is null. This condition therefore
            // visits each real element and stops at the terminator; every loop in this method
            // follows the same pattern.
            for (var mp = mapSheets; mp.TailOrNull != null; mp = mp.TailOrNull)
            {
                var mt = mp.HeadOrDefault; var mape = mt.Item1; var mrows = mt.Item2;
                for (var mrr = mrows; mrr.TailOrNull != null; mrr = mrr.TailOrNull)
                {
                    var mrow = mrr.HeadOrDefault;
                    var mid = ReadString(mrow, "id");
                    // A badly shaped id is reported and skipped with continue. It never reaches
                    // the duplicate check, so it cannot raise a second finding or block a later
                    // well-shaped id.
                    if (!idShape[mape].IsMatch(mid))
                    {
                        // The range text appears only in the message; the actual test is the
                        // idShape pattern. Any kind other than sources or transcript gets the
                        // visuals text.
                        var range = mape is "sources" ? "S1..S16" : mape is "transcript" ? "T1..T1000" : "V1..V300";
                        AddFinding(r, a, "S102", rowPath(mrow) + "/id", $"id '{echo(r, mid)}' 는 {range} 형식이 아니다", Microsoft.FSharp.Core.FSharpOption<string>.Some("번호를 형식대로 다시 매긴다"));
                        continue;
                    }
                    // The first row with an id is the one recorded, and each later row with the
                    // same id gets its own S102 finding. Example: T3 on two transcript rows gives
                    // one finding, on the second row.
                    if (mapSeen.ContainsKey(mid))
                    {
                        AddFinding(r, a, "S102", rowPath(mrow) + "/id", $"id '{echo(r, mid)}' 가 중복이다", Microsoft.FSharp.Core.FSharpOption<string>.Some("id 를 하나씩만 쓴다"));
                    }
                    else
                    {
                        mapSeen.Add(mid, mape);
                    }
                }
            }

            // These reference sets are built once and used for membership tests by the later
            // checks. Building a set drops repeated names, so a name written twice is still simply
            // known.
            var systems = facts(sheet, "systems");
            var sysIds = new Microsoft.FSharp.Collections.FSharpSet<string>(Microsoft.FSharp.Collections.ListModule.Map(RowNameSelector.Instance, systems));
            // actions and works are appended into one list. A single name set can then answer
            // references that may point at either table.
            var actionWorkRows = Microsoft.FSharp.Core.Operators.op_Append(facts(sheet, "actions"), facts(sheet, "works"));
            var actWork = Microsoft.FSharp.Collections.ListModule.Map(ActionKeySelector.Instance, actionWorkRows);
            var actionWorkNames = new Microsoft.FSharp.Collections.FSharpSet<string>(actWork);
            var apiNames = new Microsoft.FSharp.Collections.FSharpSet<string>(Microsoft.FSharp.Collections.ListModule.Map(ApiKeySelector.Instance, facts(sheet, "apis")));
            var signalIds = new Microsoft.FSharp.Collections.FSharpSet<string>(Microsoft.FSharp.Collections.ListModule.Map(EntityKeyMapper.Instance, facts(sheet, "signals")));
            var zoneIds = new Microsoft.FSharp.Collections.FSharpSet<string>(Microsoft.FSharp.Collections.ListModule.Map(EntityKeyExtractor.Instance, facts(sheet, "zones")));
            var productIds = new Microsoft.FSharp.Collections.FSharpSet<string>(Microsoft.FSharp.Collections.ListModule.Map(NameFieldSelector.Instance, facts(sheet, "products")));
            var sourceIds = new Microsoft.FSharp.Collections.FSharpSet<string>(Microsoft.FSharp.Collections.ListModule.Map(IdFieldSelector.Instance, sheet.Sources3));
            var transLines = new Microsoft.FSharp.Collections.FSharpSet<string>(Microsoft.FSharp.Collections.ListModule.Map(IdFieldReader.Instance, sheet.Lines2));
            var visIds = new Microsoft.FSharp.Collections.FSharpSet<string>(Microsoft.FSharp.Collections.ListModule.Map(IdFieldProjector.Instance, sheet.Visuals3));
            // Maps each transcript line id to the pair's second value for EvidenceSources below.
            // If two lines share an id, MapModule.OfList keeps the later pair.
            var transLineSrc = Microsoft.FSharp.Collections.MapModule.OfList(Microsoft.FSharp.Collections.ListModule.Map(IdSourcePairSelector.Instance, sheet.Lines2));
            // These are the tables checked for repeated entity keys. actions and works are one
            // group here, so an action and a work with the same key collide with each other.
            var sourceSheets = Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Row>>>.Cons(
                new System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Row>>("systems", systems), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Row>>>.Cons(new System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Row>>("actions+works", actionWorkRows), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Row>>>.Cons(new System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Row>>("signals", facts(sheet, "signals")), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Row>>>.Cons(new System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Row>>("apis", facts(sheet, "apis")), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Row>>>.Cons(new System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Row>>("zones", facts(sheet, "zones")), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Row>>>.Cons(new System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Row>>("products", facts(sheet, "products")), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Row>>>.Cons(new System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Row>>("cycle", facts(sheet, "cycle")), Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<Row>>>.Empty)))))));
            for (var scp = sourceSheets; scp.TailOrNull != null; scp = scp.TailOrNull)
            {
                var sct = scp.HeadOrDefault; var scape = sct.Item1; var scrows = sct.Item2;
                // GroupBy yields each key once, with all rows carrying that key in their original
                // order.
                var scgroups = Microsoft.FSharp.Collections.ListModule.GroupBy(EntityKeyReader.Instance, scrows);
                for (var scg = scgroups; scg.TailOrNull != null; scg = scg.TailOrNull)
                {
                    var scgt = scg.HeadOrDefault; var scid = scgt.Item1; var scsame = scgt.Item2;
                    // A group with a single row has nothing to compare with and is skipped.
                    if (scsame.TailOrNull is null || scsame.TailOrNull.TailOrNull is null)
                    {
                        continue;
                    }
                    // Each later row is compared only with the first row of its group, not with
                    // every other row. A key used three times therefore yields two findings, both
                    // naming the first row.
                    var sfirst = scsame.HeadOrDefault;
                    for (var scpairs = scsame.TailOrNull; scpairs.TailOrNull != null; scpairs = scpairs.TailOrNull)
                    {
                        var scother = scpairs.HeadOrDefault;
                        // A clash becomes C416 only when both rows have non-empty EvidenceSources
                        // sets, those sets share no element, and KeyFields differ. Example: first
                        // row from S1 and second from S2 with different values gives C416. If both
                        // come from S1, either has no sources, or the values match, the clash
                        // falls through to S102.
                        var scsa = EvidenceSources(transLineSrc, sfirst); var scsb = EvidenceSources(transLineSrc, scother);
                        if (!scsa.IsEmpty && !scsb.IsEmpty && Microsoft.FSharp.Collections.SetModule.Intersect(scsa, scsb).IsEmpty
                            && !KeyFields(sfirst).Equals(KeyFields(scother), Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
                        {
                            AddFinding(r, a, "C416", rowPath(scother), $"'{echo(r, scid)}' 의 값이 출처마다 다르다({rowPath(sfirst)} 과 {rowPath(scother)})", Microsoft.FSharp.Core.FSharpOption<string>.Some("사용자에게 어느 값이 맞는지 묻는다"));
                            // continue stops a pair already reported as a source conflict from
                            // also being reported as a plain duplicate.
                            continue;
                        }
                        // The '+' in the actions+works label is shown as '·' in the message.
                        AddFinding(r, a, "S102", rowPath(scother), $"{scape.Replace("+", "·")} 키 '{echo(r, scid)}' 가 {rowPath(sfirst)} 과 중복이다", Microsoft.FSharp.Core.FSharpOption<string>.Some("이름을 나눈다(예: 좌측클램프·우측클램프)"));
                    }
                }
            }

            // Each mutex row is mapped to a pair value. CountBy then collapses equal pairs into
            // one entry with a count, so each distinct pair yields at most one finding however
            // often it repeats.
            var mutexPairs9 = Microsoft.FSharp.Collections.ListModule.Map(MutexSetSelector.Instance, facts(sheet, "mutex"));
            var mutexDups = Microsoft.FSharp.Collections.ListModule.Filter(RepeatedPairFilter.Instance, Microsoft.FSharp.Collections.ListModule.CountBy(IdentitySetFunc.Instance, mutexPairs9));
            for (var i3 = mutexDups; i3.TailOrNull != null; i3 = i3.TailOrNull)
            {
                var gx2 = i3.HeadOrDefault; var pair = gx2.Item1;
                AddFinding(r, a, "S102", "/mutex", $"상호배타 쌍 {echo(r, string.Join("<|>", pair))} 가 중복이다", Microsoft.FSharp.Core.FSharpOption<string>.Some("한 쌍은 한 행으로"));
            }

            // Name syntax is checked on the name column of these seven fact tables. Each report
            // points at that row's /name path.
            var refSheets = Microsoft.FSharp.Collections.FSharpList<string>.Cons("systems", Microsoft.FSharp.Collections.FSharpList<string>.Cons("actions", Microsoft.FSharp.Collections.FSharpList<string>.Cons("works", Microsoft.FSharp.Collections.FSharpList<string>.Cons("signals", Microsoft.FSharp.Collections.FSharpList<string>.Cons("apis", Microsoft.FSharp.Collections.FSharpList<string>.Cons("products", Microsoft.FSharp.Collections.FSharpList<string>.Cons("zones", Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))));
            for (var s = refSheets; s.TailOrNull != null; s = s.TailOrNull)
            {
                var kind = s.HeadOrDefault;
                var rows1 = facts(sheet, kind);
                for (var xs = rows1; xs.TailOrNull != null; xs = xs.TailOrNull)
                {
                    var m = xs.HeadOrDefault;
                    ReportInvalidIdentifier(r, a, echoRule, rowPath(m) + "/name", ReadString(m, "name"));
                }
            }

            var prods = facts(sheet, "products");
            for (var xs = prods; xs.TailOrNull != null; xs = xs.TailOrNull)
            {
                var p = xs.HeadOrDefault;
                // fields is walked only when it is present and its kind is Array, because AsArray
                // throws for any other node type. A missing or non-array fields value is passed
                // over silently by this check.
                if (p.jsonObj.ContainsKey("fields") && kindOf(p.jsonObj["fields"]) == System.Text.Json.JsonValueKind.Array)
                {
                    var fl = p.jsonObj["fields"].AsArray();
                    // IterateIndexed hands FieldChecker each element together with its index, so a
                    // report can point at one entry inside fields.
                    Microsoft.FSharp.Collections.SeqModule.IterateIndexed(new FieldChecker(r, a, echoRule, p), fl);
                }
            }

            // vevIndex is a mutable ref cell starting at 0. It is passed to both the dmg closure
            // and CallChecker, so both work with the same counter for the rest of the pass.
            var vevIndex = new FSharpRef<int>(0);
            // dmg is curried over path, label, offending value and candidate names. InvokeFast
            // supplies all four arguments in one call.
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>>>> dmg = new ReportClosure(r, a, echoRule, vevIndex);
            // The union of source, transcript and visual ids serves only as the candidate list
            // when an evidence entry is reported.
            var srcOk = Microsoft.FSharp.Collections.SeqModule.ToList(Microsoft.FSharp.Collections.SeqModule.Concat<Microsoft.FSharp.Collections.FSharpSet<string>, string>(Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpSet<string>>.Cons(sourceIds, Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpSet<string>>.Cons(transLines, Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpSet<string>>.Cons(visIds, Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpSet<string>>.Empty)))));
            for (var xs = allFacts(sheet); xs.TailOrNull != null; xs = xs.TailOrNull)
            {
                var m = xs.HeadOrDefault;
                var ev = m.evList;
                var i = 0;
                for (var es = ev; es.TailOrNull != null; es = es.TailOrNull)
                {
                    var e = es.HeadOrDefault;
                    // ei copies the current position for the path. i is counted for every entry,
                    // accepted or not, so the index in /ev/{ei} equals the entry's place in
                    // evList.
                    var ei = i;
                    // An evidence entry is accepted only when its prefix matches the set it is
                    // found in: T ids must be transcript lines, V ids visuals and S ids sources.
                    // Example: T12 passes if a transcript row has id T12. S99 with no such source,
                    // or any entry with another prefix, is reported.
                    if (!(e.StartsWith("T", System.StringComparison.Ordinal) && transLines.Contains(e)))
                    {
                        if (e.StartsWith("V", System.StringComparison.Ordinal) && visIds.Contains(e))
                        {
                        }
                        else
                        {
                            if (e.StartsWith("S", System.StringComparison.Ordinal) && sourceIds.Contains(e))
                            {
                            }
                            else
                            {
                                FSharpFunc<string, string>.InvokeFast(dmg, $"{rowPath(m)}/ev/{ei}", "근거", e, srcOk);
                            }
                        }
                    }

                    i += 1;
                }
            }

            // Transcript lines and visual rows must each name an existing source id in src. A
            // missing src reads through ReadString and is reported like any unknown id.
            var smaps = Microsoft.FSharp.Core.Operators.op_Append(sheet.Lines2, sheet.Visuals3);
            for (var xs = smaps; xs.TailOrNull != null; xs = xs.TailOrNull)
            {
                var m = xs.HeadOrDefault;
                var s = ReadString(m, "src");
                if (!sourceIds.Contains(s))
                {
                    FSharpFunc<string, string>.InvokeFast(dmg, rowPath(m) + "/src", "출처", s, sourceIds);
                }
            }

            var sysChecked = Microsoft.FSharp.Collections.FSharpList<string>.Cons("actions", Microsoft.FSharp.Collections.FSharpList<string>.Cons("works", Microsoft.FSharp.Collections.FSharpList<string>.Cons("order", Microsoft.FSharp.Collections.FSharpList<string>.Cons("cycle", Microsoft.FSharp.Collections.FSharpList<string>.Cons("signals", Microsoft.FSharp.Collections.FSharpList<string>.Cons("apis", Microsoft.FSharp.Collections.FSharpList<string>.Cons("zones", Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))));
            // In each of these seven tables, the row's sys must be in sysIds. The systems table
            // itself is not in the list.
            for (var ss = sysChecked; ss.TailOrNull != null; ss = ss.TailOrNull)
            {
                var kind = ss.HeadOrDefault;
                var rows1 = facts(sheet, kind);
                for (var xs = rows1; xs.TailOrNull != null; xs = xs.TailOrNull)
                {
                    var m = xs.HeadOrDefault;
                    var sys = ReadString(m, "sys");
                    if (sysIds.Contains(sys))
                    {
                        continue;
                    }
                    FSharpFunc<string, string>.InvokeFast(dmg, rowPath(m) + "/sys", "시스템", sys, sysIds);
                }
            }

            {
                var works = facts(sheet, "works");
                for (var i = works; i.TailOrNull != null; i = i.TailOrNull)
                {
                    var m = i.HeadOrDefault;
                    // A calls value that is not a JsonArray leaves wcs null, and that work row is
                    // skipped by this check.
                    var wf = m.jsonObj["calls"]; var wcs = wf as JsonArray;
                    if (!(wcs is null))
                    {
                        var wsys = wcs;
                        // CallChecker receives both the actions/works names and the api names for
                        // resolving call entries. It also receives vevIndex, the same counter the
                        // dmg closure holds.
                        Microsoft.FSharp.Collections.SeqModule.IterateIndexed(new CallChecker(r, a, echoRule, actionWorkNames, apiNames, vevIndex, m), wsys);
                    }
                }
            }

            {
                var orders = facts(sheet, "order");
                for (var i = orders; i.TailOrNull != null; i = i.TailOrNull)
                {
                    var m = i.HeadOrDefault;
                    // Names in an order row resolve only against the names GetSystemWorkNames
                    // returns for that row's own sys. The list is fetched again for each row.
                    var anyNames = GetSystemWorkNames(sheet, ReadString(m, "sys"));
                    var step = Microsoft.FSharp.Collections.FSharpList<string>.Cons("from", Microsoft.FSharp.Collections.FSharpList<string>.Cons("to", Microsoft.FSharp.Collections.FSharpList<string>.Empty));
                    for (var j = step; j.TailOrNull != null; j = j.TailOrNull)
                    {
                        var field = j.HeadOrDefault;
                        // from and to are lists, and each entry is checked separately. A bad entry
                        // is reported with its index, for example /from/1 for the second name.
                        var ns = stringList(m.jsonObj, field);
                        var x = 0;
                        for (var js = ns; js.TailOrNull != null; js = js.TailOrNull)
                        {
                            var nm = js.HeadOrDefault;
                            var xi = x;
                            if (!ContainsName(nm, nm, anyNames))
                            {
                                FSharpFunc<string, string>.InvokeFast(dmg, $"{rowPath(m)}/{field}/{xi}", "작업", nm, anyNames);
                            }
                            x += 1;
                        }
                    }
                }
            }

            {
                var apis = facts(sheet, "apis");
                for (var i = apis; i.TailOrNull != null; i = i.TailOrNull)
                {
                    var m = i.HeadOrDefault;
                    var anyNames = GetSystemWorkNames(sheet, ReadString(m, "sys"));
                    var step = Microsoft.FSharp.Collections.FSharpList<string>.Cons("command", Microsoft.FSharp.Collections.FSharpList<string>.Cons("observe", Microsoft.FSharp.Collections.FSharpList<string>.Empty));
                    for (var js = step; js.TailOrNull != null; js = js.TailOrNull)
                    {
                        var field = js.HeadOrDefault;
                        var an = ReadString(m, field);
                        // command and observe are both required to resolve to a work of the same
                        // system. A missing field reads through ReadString and is reported like any
                        // unknown name.
                        if (ContainsValue(an, an, anyNames))
                        {
                            continue;
                        }
                        FSharpFunc<string, string>.InvokeFast(dmg, $"{rowPath(m)}/{field}", "작업", an, anyNames);
                    }

                    // product is optional. When it is absent the row ends here; when it is present
                    // it must be in productIds.
                    var optProduct = optString(m.jsonObj, "product"); var pNa = optProduct;
                    if (pNa is null)
                    {
                        continue;
                    }
                    var pName = pNa.Value;
                    if (productIds.Contains(pName))
                    {
                        continue;
                    }
                    FSharpFunc<string, string>.InvokeFast(dmg, rowPath(m) + "/product", "제품", pName, productIds);
                }
            }

            {
                var zones = facts(sheet, "zones");
                for (var i = zones; i.TailOrNull != null; i = i.TailOrNull)
                {
                    var m = i.HeadOrDefault;
                    // Zone members resolve against the names GetSystemDoerNames draws from the
                    // merged actions and works rows for the zone's own sys.
                    var anyNames = GetSystemDoerNames(actionWorkRows, ReadString(m, "sys"));
                    var mem = stringList(m.jsonObj, "members");
                    var x = 0;
                    for (var js = mem; js.TailOrNull != null; js = js.TailOrNull)
                    {
                        var nm = js.HeadOrDefault;
                        var xi = x;
                        if (!ContainsEntry(nm, nm, anyNames))
                        {
                            FSharpFunc<string, string>.InvokeFast(dmg, $"{rowPath(m)}/members/{xi}", "작업", nm, anyNames);
                        }
                        x += 1;
                    }
                }
            }

            {
                var mutex = facts(sheet, "mutex");
                for (var i = mutex; i.TailOrNull != null; i = i.TailOrNull)
                {
                    var m = i.HeadOrDefault;
                    // Both ends of a mutex pair must be in actionWorkNames. A missing end is
                    // reported on its own path, so a pair with both ends unknown gives two
                    // findings.
                    var step = Microsoft.FSharp.Collections.FSharpList<string>.Cons("a", Microsoft.FSharp.Collections.FSharpList<string>.Cons("b", Microsoft.FSharp.Collections.FSharpList<string>.Empty));
                    for (var s = step; s.TailOrNull != null; s = s.TailOrNull)
                    {
                        var field = s.HeadOrDefault;
                        var nm = ReadString(m, field);
                        if (actionWorkNames.Contains(nm))
                        {
                            continue;
                        }
                        FSharpFunc<string, string>.InvokeFast(dmg, $"{rowPath(m)}/{field}", "동작", nm, actionWorkNames);
                    }
                }
            }

            // guards and io rows are checked together. Their on column must name an action or a
            // work.
            var guardAndIo = Microsoft.FSharp.Core.Operators.op_Append(facts(sheet, "guards"), facts(sheet, "io"));
            for (var i = guardAndIo; i.TailOrNull != null; i = i.TailOrNull)
            {
                var m = i.HeadOrDefault;
                var nm = ReadString(m, "on");
                if (actionWorkNames.Contains(nm))
                {
                    continue;
                }
                FSharpFunc<string, string>.InvokeFast(dmg, rowPath(m) + "/on", "동작·작업", nm, actionWorkNames);
            }

            {
                var timeline = facts(sheet, "timeline");
                for (var i = timeline; i.TailOrNull != null; i = i.TailOrNull)
                {
                    var m = i.HeadOrDefault;
                    // The of and src checks are independent. An unknown of is reported, and the
                    // row still goes on to its src check.
                    var of = ReadString(m, "of");
                    if (!actionWorkNames.Contains(of))
                    {
                        FSharpFunc<string, string>.InvokeFast(dmg, rowPath(m) + "/of", "동작·작업", of, actionWorkNames);
                    }

                    var s = ReadString(m, "src");
                    if (sourceIds.Contains(s))
                    {
                        continue;
                    }
                    FSharpFunc<string, string>.InvokeFast(dmg, rowPath(m) + "/src", "출처", s, sourceIds);
                }
            }

            {
                var signals = facts(sheet, "signals");
                for (var i = signals; i.TailOrNull != null; i = i.TailOrNull)
                {
                    var m = i.HeadOrDefault;
                    Microsoft.FSharp.Core.FSharpOption<string> optOf = optString(m.jsonObj, "of"); var oofs = optOf;
                    if (oofs is null)
                    {
                        continue;
                    }
                    var oofv = oofs.Value;
                    // An of without a dot is prefixed with the row's sys before lookup; one with a
                    // dot is used as written. Example: sys Press with of Clamp looks up
                    // Press.Clamp, while of Feeder.Clamp is looked up unchanged. The message shows
                    // the value as written.
                    var nma = oofv.Contains(".") ? oofv : ReadString(m, "sys") + "." + oofv; var nm = nma;
                    if (actionWorkNames.Contains(nm))
                    {
                        continue;
                    }
                    FSharpFunc<string, string>.InvokeFast(dmg, rowPath(m) + "/of", "동작", oofv, actionWorkNames);
                }
            }

            // dWork holds only names from works, so a product's entry and exit cannot be satisfied
            // by an action name.
            var dWork = Microsoft.FSharp.Collections.ListModule.Map(NameFieldReader.Instance, facts(sheet, "works"));
            {
                var products = facts(sheet, "products");
                for (var i = products; i.TailOrNull != null; i = i.TailOrNull)
                {
                    var m = i.HeadOrDefault;
                    var step = Microsoft.FSharp.Collections.FSharpList<string>.Cons("entry", Microsoft.FSharp.Collections.FSharpList<string>.Cons("exit", Microsoft.FSharp.Collections.FSharpList<string>.Empty));
                    for (var s = step; s.TailOrNull != null; s = s.TailOrNull)
                    {
                        var field = s.HeadOrDefault;
                        Microsoft.FSharp.Core.FSharpOption<string> oiO = optString(m.jsonObj, field); var oos = oiO;
                        if ((oos is not null))
                        {
                            var oosv = oos.Value;
                            if (!ContainsKeyword(oosv, oosv, dWork))
                            {
                                FSharpFunc<string, string>.InvokeFast(dmg, $"{rowPath(m)}/{field}", "작업", oosv, dWork);
                            }
                        }
                    }
                }
            }

            // knownNames merges system, action/work, signal, api, zone and product names for the
            // assumption and unknown checks. Source, transcript and visual ids are not part of it.
            var knownNames = new Microsoft.FSharp.Collections.FSharpSet<string>(Microsoft.FSharp.Collections.SeqModule.Concat<Microsoft.FSharp.Collections.FSharpSet<string>, string>(Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpSet<string>>.Cons(sysIds, Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpSet<string>>.Cons(actionWorkNames, Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpSet<string>>.Cons(signalIds, Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpSet<string>>.Cons(apiNames, Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpSet<string>>.Cons(zoneIds, Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpSet<string>>.Cons(productIds, Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpSet<string>>.Empty))))))));
            for (var ks = sheet.Assumptions3; ks.TailOrNull != null; ks = ks.TailOrNull)
            {
                var kt = ks.HeadOrDefault;
                // Assumptions and unknowns go through the same validator. They differ only in the
                // list of allowed attribute names passed as the last argument.
                ValidateEntityProperty(r, a, echoRule, dmg, knownNames, kt, attributeNames);
            }

            for (var uks = sheet.Unknowns2; uks.TailOrNull != null; uks = uks.TailOrNull)
            {
                var ukt = uks.HeadOrDefault;
                ValidateEntityProperty(r, a, echoRule, dmg, knownNames, ukt, unknownAttributeNames);
            }

            for (var ts = sheet.Ignored3; ts.TailOrNull != null; ts = ts.TailOrNull)
            {
                var t = ts.HeadOrDefault;
                // An ignored row's line must be the id of an existing transcript row.
                var line = ReadString(t, "line");
                if (transLines.Contains(line))
                {
                    continue;
                }
                FSharpFunc<string, string>.InvokeFast(dmg, rowPath(t) + "/line", "전사 줄", line, transLines);
            }

            for (var i = systems; i.TailOrNull != null; i = i.TailOrNull)
            {
                var m = i.HeadOrDefault;
                // Only a system whose role is exactly device (ordinal compare) and which lacks
                // kind gets S101. Any other role, or a present kind, skips the row.
                if (!string.Equals(ReadString(m, "role"), "device") || optString(m.jsonObj, "kind") is not null)
                {
                    continue;
                }
                AddFinding(r, a, "S101", rowPath(m) + "/kind", $"장치 {echo(r, ReadString(m, "name"))} 에 필수 키 'kind' 가 없다", Microsoft.FSharp.Core.FSharpOption<string>.Some("kind 에 double(복동)·single(단동)·multi(다동작) 중 하나를 적는다"));
            }

            // Only sources cited by at least one timeline row must carry timeBasis. A source that
            // no timeline row names is not asked for it.
            var spolls = Microsoft.FSharp.Collections.ListModule.Map(SourceSelector.Default, facts(sheet, "timeline"));
            var sourcesWithTimeline = new Microsoft.FSharp.Collections.FSharpSet<string>(spolls);
            var sheetSrc = sheet.Sources3;
            for (var i = sheetSrc; i.TailOrNull != null; i = i.TailOrNull)
            {
                var m = i.HeadOrDefault;
                if (!sourcesWithTimeline.Contains(ReadString(m, "id")) || optString(m.jsonObj, "timeBasis") is not null)
                {
                    continue;
                }
                AddFinding(r, a, "S101", rowPath(m) + "/timeBasis", $"timeline 행이 가리키는 출처 {echo(r, ReadString(m, "id"))} 에 필수 키 'timeBasis' 가 없다", Microsoft.FSharp.Core.FSharpOption<string>.Some("timeBasis 를 적는다: 단위 있는 축·막대 글자 PRINTED, 실시간 영상 REAL_TIME, 설명용 애니메이션 ANIMATION_TIME, 단위 없는 눈금 UNSPECIFIED_TICKS, 단계 번호만 STEP_ONLY"));
            }

            for (var xs = allFacts(sheet); xs.TailOrNull != null; xs = xs.TailOrNull)
            {
                var m = xs.HeadOrDefault;
                // A row with st assumed needs a rule and is exempt from the ev check. A row with
                // any other st and an empty ev list gets S107, with that status shown in the
                // message.
                if (string.Equals(m.stValue, "assumed"))
                {
                    if (m.ruleOption is null)
                    {
                        AddFinding(r, a, "S107", rowPath(m), "st:assumed 행에 rule(R-*)이 없다", Microsoft.FSharp.Core.FSharpOption<string>.Some("rule 에 근거 규칙을 적는다"));
                    }

                    continue;
                }
                if (m.evList.TailOrNull is null)
                {
                    AddFinding(r, a, "S107", rowPath(m), $"st:{m.stValue} 행에 ev 가 없다", Microsoft.FSharp.Core.FSharpOption<string>.Some("근거 줄(T#)·시각 근거(V#)·출처(S#)를 ev 에 적거나 st:assumed + rule"));
                }
            }

            // declByName groups only non-assumed facts by entity key. A value present only in an
            // assumed row therefore does not count as present in the unknowns check below.
            var declByName = Microsoft.FSharp.Collections.MapModule.OfList(Microsoft.FSharp.Collections.ListModule.GroupBy(EntityKeySelector3.Instance, Microsoft.FSharp.Collections.ListModule.Filter(RowNotAssumed.Instance, allFacts(sheet))));
            for (var ts = sheet.Unknowns2; ts.TailOrNull != null; ts = ts.TailOrNull)
            {
                var t = ts.HeadOrDefault;
                var of = ReadString(t, "of");
                // of is split at its last dot into owner and field. Example: Press.Clamp.addr
                // gives owner Press.Clamp and field addr. No dot (-1) or a dot in first place (0)
                // leaves no owner, and the row is skipped.
                var dot = of.LastIndexOf('.');
                if (dot <= 0)
                {
                    continue;
                }
                var own = of.Substring(0, dot);
                var own2 = of.Substring(dot + 1);
                bool hasOwnerField;
                // order and cycle are searched in their own tables, and calls and other fields in
                // the owner's declared rows. addr is searched in the declared rows first, then in
                // io rows.
                if (own2.Equals("order"))
                {
                    hasOwnerField = Microsoft.FSharp.Collections.ListModule.Exists(new ControllerSysFilter(own), facts(sheet, "order"));
                }
                else if (own2.Equals("cycle"))
                {
                    hasOwnerField = Microsoft.FSharp.Collections.ListModule.Exists(new CycleForName(own), facts(sheet, "cycle"));
                }
                else if (own2.Equals("calls"))
                {
                    var opb = Microsoft.FSharp.Collections.MapModule.TryFind(own, declByName);
                    // An owner with no declared rows gets an empty list, so Exists returns false
                    // and this unknown raises no finding.
                    Microsoft.FSharp.Collections.FSharpList<Row> ope = Microsoft.FSharp.Collections.FSharpList<Row>.Empty;
                    Microsoft.FSharp.Collections.FSharpList<Row> opf;
                    if (opb is null)
                    {
                        opf = ope;
                    }
                    else
                    {
                        var opc = opb.Value;
                        opf = opc;
                    }

                    hasOwnerField = Microsoft.FSharp.Collections.ListModule.Exists(CallsMatcher.Default, opf);
                }
                else if (own2.Equals("addr"))
                {
                    var opc = Microsoft.FSharp.Collections.MapModule.TryFind(own, declByName);
                    Microsoft.FSharp.Collections.FSharpList<Row> opd = Microsoft.FSharp.Collections.FSharpList<Row>.Empty;
                    Microsoft.FSharp.Collections.FSharpList<Row> ope;
                    if (opc is null)
                    {
                        ope = opd;
                    }
                    else
                    {
                        var opd2 = opc.Value;
                        ope = opd2;
                    }

                    if (Microsoft.FSharp.Collections.ListModule.Exists(AddressMatcher.Default, ope))
                    {
                        hasOwnerField = true;
                    }
                    else
                    {
                        hasOwnerField = Microsoft.FSharp.Collections.ListModule.Exists(new IoAddressPredicate(own), facts(sheet, "io"));
                    }
                }
                else
                {
                    var own3 = Microsoft.FSharp.Collections.MapModule.TryFind(own, declByName);
                    Microsoft.FSharp.Collections.FSharpList<Row> opf = Microsoft.FSharp.Collections.FSharpList<Row>.Empty;
                    Microsoft.FSharp.Collections.FSharpList<Row> opg;
                    if (own3 is null)
                    {
                        opg = opf;
                    }
                    else
                    {
                        var oph = own3.Value;
                        opg = oph;
                    }

                    hasOwnerField = Microsoft.FSharp.Collections.ListModule.Exists(new AttributePresentPredicate(own2), opg);
                }

                // A name unknown is never judged by hasOwnerField. It is reported instead when the
                // owner itself is a key of declByName.
                if (hasOwnerField && !own2.Equals("name"))
                {
                    AddFinding(r, a, "S107", rowPath(t), $"미상으로 적은 {echo(r, own)} 의 {own2} 가 표에 값으로 있다", Microsoft.FSharp.Core.FSharpOption<string>.Some("본 값이면 unknowns 에서 빼고, 못 봤으면 표의 칸을 비운다"));
                    continue;
                }
                if (own2.Equals("name") && Microsoft.FSharp.Collections.MapModule.ContainsKey(own, declByName))
                {
                    AddFinding(r, a, "S107", rowPath(t), $"이름을 미상으로 적은 {echo(r, own)} 가 표에 이름으로 있다", Microsoft.FSharp.Core.FSharpOption<string>.Some("관례 이름을 썼으면 assumptions(R-NAME-DEFAULT)로 옮긴다"));
                }
            }

            // The partial check runs only when withSource is true and the partial flag read from
            // the sheet node is true.
            if (withSource && optBool(sheet.Node2, "partial"))
            {
                AddFinding(r, a, "S108", "/partial", "partial:true 관찰표는 원문 감사에 쓰지 않는다", Microsoft.FSharp.Core.FSharpOption<string>.Some("출처별 관찰표를 합친 뒤 partial 없이 보낸다"));
            }

            // S109 has an empty path because it concerns the whole sheet rather than a row.
            if (sheet.AsString3)
            {
                AddFinding(r, a, "S109", string.Empty, "관찰표가 JSON 문자열로 왔다(받아들였다)", Microsoft.FSharp.Core.FSharpOption<string>.Some("intakeSheet 에 객체를 그대로 보낸다"));
            }

            // Converts the findings to an F# list, keeping the order in which they were added.
            return Microsoft.FSharp.Collections.SeqModule.ToList(a);
        }
    }
}
