/*
 * Runs a series of cross-row consistency checks over the intake sheet and reports each problem
 * through a curried callback as a code, a JSON-style path, a message and an optional hint. The
 * checks share the action rows, the mutex sets and the list of controller names. A per-work pass
 * covers mutex conflicts and repeated calls. A cycle pass checks each device's return to its init
 * action, and separate passes cover guard slots, shared output addresses, init names and missing
 * controller or cycle rows.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostIntake
    {
        /// <summary>
        /// The add callback is applied argument by argument: finding code, path, message, then
        /// Some(hint). The checks run in a fixed order, so findings are emitted grouped by code
        /// rather than by row.
        /// </summary>
        internal static void consistencyFindings(HostIntake.Ctx ctx, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpOption<string>, Unit>>>> add)
        {
            HostIntake.IntakeRules rules = ctx.Rules2;
            // Wraps the rules so the address check can echo every writer name with one map call.
            FSharpFunc<string, string> echoName = new HostIntake.EchoRuleClosure(rules);
            FSharpList<Row> actions = facts(ctx.Sheet2, "actions");
            // Each mutex row becomes a set of keys, and those sets are collected into a set, so
            // identical mutex rows count once.
            FSharpList<FSharpSet<string>> mutexList = ListModule.Map<Row, FSharpSet<string>>(HostIntake.MutexSetSelector.Instance, facts(ctx.Sheet2, "mutex"));
            FSharpSet<FSharpSet<string>> mutexes = new FSharpSet<FSharpSet<string>>(mutexList);

            foreach (Row work in facts(ctx.Sheet2, "works"))
            {
                // Each element of calls is one step of the work, holding the action keys called
                // together in that step.
                FSharpList<FSharpList<string>> calls = callsOf(work);

                int index = 0;
                foreach (FSharpList<string> keys in calls)
                {
                    // Only keys accepted by ActionFilter take part in the mutex pair check.
                    FSharpList<string> devs = ListModule.Filter<string>(new HostIntake.ActionFilter(ctx), keys);
                    foreach (string d1 in devs)
                    {
                        foreach (string d2 in devs)
                        {
                            // The ordinal less-than test visits each unordered pair once and skips
                            // a key paired with itself. Two equal keys in one step are therefore
                            // never reported as a conflict.
                            if (string.CompareOrdinal(d1, d2) < 0 && ConflictsWithMutex(ctx, mutexes, d1, d2))
                            {
                                // The path names the step's position, so a step with several
                                // conflicting pairs yields one finding per pair on the same path.
                                string path = $"{rowPath(work)}/calls/{index}";
                                string message = $"상호배타 {echo(rules, d1)} 와 {echo(rules, d2)} 가 한 단계에 함께 있다";
                                add.Invoke("C401").Invoke(path).Invoke(message).Invoke(FSharpOption<string>.Some("단계를 나눠 순서로 적는다"));
                            }
                        }
                    }
                    index += 1;
                }

                // The map starts empty for every work, so repeats are tracked only within one work
                // and across its steps in order.
                Dictionary<string, string> lastAction = new Dictionary<string, string>();
                index = 0;
                foreach (FSharpList<string> keys in calls)
                {
                    foreach (string key in keys)
                    {
                        Tuple<string, string> split = splitKey(key);
                        string dev = split.Item1;
                        string action = split.Item2;
                        if (isDevice(ctx, dev))
                        {
                            string previous = null;
                            // A finding needs the same device to have been called last with the
                            // same action. For example, steps [a.fwd], [a.fwd] report step 1,
                            // while [a.fwd], [a.back], [a.fwd] report nothing.
                            if (lastAction.TryGetValue(dev, out previous) && string.Equals(previous, action))
                            {
                                string path = $"{rowPath(work)}/calls/{index}";
                                string message = $"{echo(rules, key)} 가 반대 동작 없이 한 작업에서 두 번 불린다";
                                add.Invoke("C402").Invoke(path).Invoke(message).Invoke(FSharpOption<string>.Some("작업을 나눈다(R-SPLIT-REPEAT)"));
                            }
                            // This is updated after the check, so the next call of this device
                            // compares against this action.
                            lastAction[dev] = action;
                        }
                    }
                    index += 1;
                }
            }

            // These are the sys values of the cycle rows that pass the mode filter.
            FSharpSet<string> cycleIds = new FSharpSet<string>(ListModule.Map<Row, string>(HostIntake.SysRowSelector.Shared, ListModule.Filter<Row>(HostIntake.ModeIsPerCommandOrAuto.Instance, facts(ctx.Sheet2, "cycle"))));
            FSharpList<string> controllers = ListModule.Map<Row, string>(HostIntake.NameFieldReader.Instance, ListModule.Filter<Row>(HostIntake.ControllerRoleFilter2.Instance, facts(ctx.Sheet2, "systems")));
            HostIntake.Sheet sheet = ctx.Sheet2;
            // ChainOrderFunc expands each controller that has such a cycle row into its works, and
            // the results are concatenated in controller order.
            FSharpList<Row> chainWorks = ListModule.Collect<string, Row>(new HostIntake.ChainOrderFunc(sheet), ListModule.Filter<string>(new HostIntake.CycleMemberFilter(cycleIds), controllers));

            foreach (Row ctrl in facts(ctx.Sheet2, "systems"))
            {
                string cname = ReadString(ctrl, "name");
                FSharpOption<string> init = optString(ctrl.jsonObj, "init");
                // A None option is null in C#, so systems rows without an init field are skipped.
                if (init != null)
                {
                    string ini = init.Value;
                    // The return check runs only when all three conditions hold: the device passes
                    // IsDoubleDeviceRole, no target id named "<name>.init" exists, and
                    // ContainsInit accepts the init against the device's action names.
                    bool check = IsDoubleDeviceRole(ctx, cname)
                        && !ctx.TargetIds.Contains(cname + ".init")
                        && ContainsInit(ini, ini, DeviceActionNames(actions, cname));
                    if (check)
                    {
                        string last = ini;
                        bool seenInit = false;
                        // Scans every call of every chained work in order and keeps the device's
                        // last action. seenInit becomes true once the device appears in any call,
                        // not only when its init action appears.
                        foreach (Row chained in chainWorks)
                        {
                            foreach (FSharpList<string> keys in callsOf(chained))
                            {
                                foreach (string key in keys)
                                {
                                    Tuple<string, string> split = splitKey(key);
                                    if (string.Equals(split.Item1, cname))
                                    {
                                        last = split.Item2;
                                        seenInit = true;
                                    }
                                }
                            }
                        }
                        // Nothing is reported if the device never appears in the chain. Otherwise
                        // a finding is raised when its final action differs from init, for example
                        // init "home" with a last action of "work".
                        if (seenInit && !string.Equals(last, ini))
                        {
                            string message = $"{echo(rules, cname)} 가 사이클 끝에 '{echo(rules, last)}' — 초기 '{echo(rules, ini)}' 로 돌아오지 않는다";
                            string hint = $"'{echo(rules, ini)}' 호출을 더한다(타이밍 차트면 R-RETURN-AT-BAR-END) 또는 반복 방식을 다시 본다";
                            add.Invoke("C403").Invoke(rowPath(ctrl)).Invoke(message).Invoke(FSharpOption<string>.Some(hint));
                        }
                    }
                }
            }

            foreach (string cand in controllers)
            {
                // Checks whether any api row names this controller and whether any cycle row does.
                bool inApis = ListModule.Exists<Row>(new HostIntake.ApiForName(cand), facts(ctx.Sheet2, "apis"));
                bool inCycle = ListModule.Exists<Row>(new HostIntake.CycleForName(cand), facts(ctx.Sheet2, "cycle"));
                // A controller with external commands, no cycle row and works that
                // AllWorksSatisfied does not accept is reported. Every such controller reports to
                // the same "/cycle" path.
                if (inApis && !inCycle && !AllWorksSatisfied(ctx, cand))
                {
                    string message = $"외부 명령이 있는 제어기 {echo(rules, cand)} 에 cycle 행이 없다";
                    add.Invoke("C404").Invoke("/cycle").Invoke(message).Invoke(FSharpOption<string>.Some("cycle 에 {sys, mode:\"per_command\", st:\"assumed\", rule:\"R-LOOP-DEFAULT\"}"));
                }
            }

            foreach (Row g in facts(ctx.Sheet2, "guards"))
            {
                string gex = ReadString(g, "expr");
                // This is a plain substring test, so "token." anywhere in the expression counts as
                // reading the token.
                bool readsToken = gex.Contains("token.");
                string gsl = ReadString(g, "slot");
                // The while and interlock slots must not read token fields, while skip must read
                // them. Rows with any other slot value are never reported.
                if ((string.Equals(gsl, "while") || string.Equals(gsl, "interlock")) && readsToken)
                {
                    string message = $"{ReadString(g, "slot")} 가 token. 을 읽는다";
                    add.Invoke("C412").Invoke(rowPath(g)).Invoke(message).Invoke(FSharpOption<string>.Some("제품 필드 조건은 skip when 으로(DS2-E019)"));
                }
                else if (string.Equals(gsl, "skip") && !readsToken)
                {
                    add.Invoke("C412").Invoke(rowPath(g)).Invoke("skip 이 token. 아닌 것을 읽는다").Invoke(FSharpOption<string>.Some("skip 은 제품 필드(token.f)만, 그 밖은 when"));
                }
            }

            // Only io rows kept by IoRowFilter for which AddrTupleSelector returns Some are
            // grouped. Rows yielding None drop out.
            FSharpList<Tuple<string, Row>> addressed = ListModule.Choose<Row, Tuple<string, Row>>(new HostIntake.AddrTupleSelector(rules), ListModule.Filter<Row>(HostIntake.IoRowFilter.Singleton, facts(ctx.Sheet2, "io")));
            FSharpList<Tuple<string, FSharpList<Tuple<string, Row>>>> groups = ListModule.GroupBy<Tuple<string, Row>, string>(HostIntake.IoGroupKeySelector.Singleton, addressed);
            foreach (Tuple<string, FSharpList<Tuple<string, Row>>> grouped in groups)
            {
                FSharpList<Tuple<string, Row>> group = grouped.Item2;
                // These are the distinct writer keys in the group. A group flags only when at
                // least two different writers share one address.
                FSharpList<string> writers = ListModule.Distinct<string>(ListModule.Map<Tuple<string, Row>, string>(HostIntake.ProcessKeySelector.Singleton, group));
                if (writers.Length > 1)
                {
                    // The first row in a flagged group is not reported, and every later row is.
                    // For example, writers A, A, B on one address report the second and third
                    // rows, and each message lists both A and B.
                    foreach (Tuple<string, Row> entry in ListModule.Skip<Tuple<string, Row>>(1, group))
                    {
                        Row x0 = entry.Item2;
                        string path = $"{rowPath(x0)}/addr";
                        string address = echo(rules, ReadString(x0, "addr"));
                        string writerNames = string.Join(", ", ListModule.Map<string, string>(echoName, writers));
                        string message = $"출력 주소 '{address}' 를 두 동작이 쓴다({writerNames})";
                        add.Invoke("C413").Invoke(path).Invoke(message).Invoke(FSharpOption<string>.Some("주소를 다시 읽는다"));
                    }
                }
            }

            foreach (Row sdecl in facts(ctx.Sheet2, "systems"))
            {
                FSharpOption<string> init = optString(sdecl.jsonObj, "init");
                if (init != null)
                {
                    string ini = init.Value;
                    // Only rows with role "device" are checked, and the init must pass HasInit
                    // against that device's action names.
                    if (string.Equals(ReadString(sdecl, "role"), "device") && !HasInit(ini, ini, DeviceActionNames(actions, ReadString(sdecl, "name"))))
                    {
                        string path = rowPath(sdecl) + "/init";
                        string message = $"init '{echo(rules, ini)}' 는 {echo(rules, ReadString(sdecl, "name"))} 의 동작이 아니다";
                        add.Invoke("C414").Invoke(path).Invoke(message).Invoke(FSharpOption<string>.Some("init 은 그 장치 동작 이름 하나"));
                    }
                }
            }

            FSharpList<Row> systems2 = facts(ctx.Sheet2, "systems");
            // The finding is raised when at least one device row exists and no row passes the
            // controller filter.
            if (ListModule.Exists<Row>(HostIntake.DeviceRoleFilter2.Instance, systems2) && !ListModule.Exists<Row>(HostIntake.ControllerRoleFilter2.Instance, systems2))
            {
                add.Invoke("C415").Invoke("/systems").Invoke("장치는 있는데 제어기 행이 없다").Invoke(FSharpOption<string>.Some("{role:\"controller\", st:\"assumed\", rule:\"R-CTRL-DEFAULT\"}"));
            }

            // An F# empty list has a null tail, so this fires only when both the actions and the
            // works lists are empty. It reports with an empty path.
            if (actions.TailOrNull == null && facts(ctx.Sheet2, "works").TailOrNull == null)
            {
                add.Invoke("C417").Invoke("").Invoke("모델링할 동작·작업이 없다(연속 공정·치수도·장식 그림)").Invoke(FSharpOption<string>.Some("이산 동작이 없으면 원문을 쓰지 않고 그대로 보고한다"));
                return;
            }
        }
    }
}
