/*
 * Builds a numbered, readable summary of an intake sheet as a list of text lines. readBackLines
 * reads fact rows from ctx.Sheet2 by category and appends sections in a fixed order: a line per
 * device, a line per controller, a repeat line per controller that has cycle or api facts, a
 * guards/signals line, an I/O line, a multi-line timeline block per source, and a closing count of
 * unknown and ignored entries. Most lines go through cut120 and AddNumberedLine. conversionRules
 * exposes a shared table of string pairs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Host;

public static partial class HostIntake
{
    /// <summary>
    /// Numbering follows the order in which sections are appended, so moving a section renumbers
    /// every line after it.
    /// </summary>
    internal static FSharpList<string> readBackLines(Ctx ctx)
    {
        IntakeRules rules = ctx.Rules2;
        List<string> lines = new List<string>();
        // The systems rows are reused by the device, controller and timeline sections; the actions
        // rows are filtered again for each device.
        FSharpList<Row> systems = facts(ctx.Sheet2, "systems");
        FSharpList<Row> actions = facts(ctx.Sheet2, "actions");
        // ── 장치 ──
        FSharpList<Row> devices = ListModule.Filter(DeviceRoleFilter2.Instance, systems);
        foreach (Row dev in devices)
        {
            string name = ReadString(dev, "name");
            string str0 = ReadString(dev, "kind");
            string kind;
            // string.Equals here is ordinal and case-sensitive, so a kind such as "Double" falls
            // through to the fallback label.
            if (string.Equals(str0, "double"))
            {
                kind = "복동";
            }
            else if (string.Equals(str0, "single"))
            {
                kind = "단동";
            }
            else if (string.Equals(str0, "multi"))
            {
                kind = "다동작";
            }
            else
            {
                kind = "종류 미상";
            }
            FSharpOption<string> fOption = optString(dev.jsonObj, "tag");
            // With a tag present the label is the echoed tag, a comma, then the kind label;
            // without one it is the kind label alone.
            string label = (fOption == null) ? kind : $"{echo(rules, fOption.Value)}, {kind}";
            // Actions are matched to the device by name, and the device's init value goes to
            // InitRowFormatter along with each action.
            FSharpList<Row> devActions = ListModule.Filter(new ActionNameFilter(name), actions);
            FSharpOption<string> init = optString(dev.jsonObj, "init");
            FSharpList<string> acts = ListModule.Map(new InitRowFormatter(ctx, rules, init), devActions);
            FSharpList<Row> mutex = ListModule.Filter(new EndpointNameMatcher(name), facts(ctx.Sheet2, "mutex"));
            FSharpList<string> ownRule;
            // The device's own rule becomes a note only when its status is exactly "assumed" and a
            // rule value exists.
            if (string.Equals(dev.stValue, "assumed") && dev.ruleOption != null)
            {
                ownRule = FSharpList<string>.Cons(dev.ruleOption.Value, FSharpList<string>.Empty);
            }
            else
            {
                ownRule = FSharpList<string>.Empty;
            }
            // Note order is the device rule, then keys of assumed actions, then keys of assumed
            // mutex rows, then PrefixedNames; ruleTag renders the combined list.
            FSharpList<string> notes = ListModule.Append(ownRule,
                ListModule.Append(ListModule.Choose(KeyOptionSelector.Instance, ListModule.Filter(AssumedRowFilter.Instance, devActions)),
                    ListModule.Append(ListModule.Choose(KeyOptionSelector.Instance, ListModule.Filter(AssumedRowFilter.Instance, mutex)),
                        PrefixedNames(ctx, name))));
            string item = echo(rules, name);
            string right = label;
            string right2 = string.Join(" / ", acts);
            // The mutex marker appears whenever any mutex row names this device, whether or not
            // that row is assumed.
            string right3 = (mutex.IsEmpty ? "" : " · 상호배타");
            AddNumberedLine(lines, cut120($"장치 {item}({right}): {right2}{right3}{ruleTag(notes)}"));
        }
        // ── 제어기 ──
        FSharpList<Row> controllers = ListModule.Filter(ControllerRoleFilter2.Instance, systems);
        foreach (Row act in controllers)
        {
            string name = ReadString(act, "name");
            FSharpList<Row> chain = chainOrder(ctx.Sheet2, name);
            FSharpFunc<Row, string> step = new ChainStepFormatter(ctx, rules);
            // The chain is split into the groups bound to sensors and manual by two filters, both
            // formatted by the same step formatter.
            FSharpList<string> sensors = ListModule.Map(step, ListModule.Filter(ChainPrimaryFilter.Instance, chain));
            FSharpList<string> manual = ListModule.Map(step, ListModule.Filter(ChainSecondaryFilter.Instance, chain));
            FSharpOption<FSharpList<string>> linear = linearChain(ctx.Sheet2, name);
            string chainText;
            // An empty sensors group gives empty chain text; a linear chain joins with arrows;
            // otherwise the steps join with middle dots plus an order suffix, or a no-order label
            // when orderText returns "".
            if (sensors.IsEmpty)
            {
                chainText = "";
            }
            else if (linear != null)
            {
                chainText = string.Join(" → ", sensors);
            }
            else
            {
                string order = orderText(ctx.Rules2, ctx.Sheet2, name);
                chainText = (string.Equals(order, "") ? (string.Join(" · ", sensors) + " — 순서 없음(작업마다 따로)") : (string.Join(" · ", sensors) + " — 순서 " + order));
            }
            string manualText = manual.IsEmpty ? "" : "수동 " + string.Join(" / ", manual);
            // Empty parts are dropped so a lone part carries no stray separator; when both are
            // empty, joined is "" and the no-work label is used.
            FSharpList<string> fParts = ListModule.Filter(NonEmptyFilter.Instance, FSharpList<string>.Cons(chainText, FSharpList<string>.Cons(manualText, FSharpList<string>.Empty)));
            string joined = string.Join(" · ", fParts);
            string name2 = echo(rules, name);
            string extra;
            // For an assumed controller with no rule, ruleTag receives an empty list.
            if (string.Equals(act.stValue, "assumed"))
            {
                FSharpOption<string> fOption2 = act.ruleOption;
                FSharpList<string> rule = (fOption2 == null) ? FSharpList<string>.Empty : FSharpList<string>.Cons(fOption2.Value, FSharpList<string>.Empty);
                extra = ruleTag(rule);
            }
            else
            {
                extra = "";
            }
            string item2 = (string.Equals(joined, "") ? "작업 없음" : joined);
            AddNumberedLine(lines, cut120($"제어기 {name2}{extra}: {item2}"));
        }
        // ── 반복 ──
        foreach (Row bf in controllers)
        {
            string name = ReadString(bf, "name");
            FSharpOption<Row> lk = ListModule.TryFind(new CycleForName(name), facts(ctx.Sheet2, "cycle"));
            FSharpList<Row> cyc = ListModule.Filter(new ApiForName(name), facts(ctx.Sheet2, "apis"));
            // A controller is skipped only when it has neither a cycle row nor any api rows.
            if (lk == null && cyc.IsEmpty)
            {
                continue;
            }
            string mode;
            // "per_command" and "auto" get their own labels and any other mode gets the third;
            // with no cycle row the mode is the unmarked label.
            if (lk != null)
            {
                string mval = ReadString(lk.Value, "mode");
                string modeName;
                if (string.Equals(mval, "per_command"))
                {
                    modeName = "명령마다 1사이클";
                }
                else if (string.Equals(mval, "auto"))
                {
                    modeName = "자동 반복";
                }
                else
                {
                    modeName = "한 번";
                }
                mode = $"{modeName} {AssumptionLabel(lk.Value)}";
            }
            else
            {
                mode = "미표기";
            }
            FSharpOption<FSharpList<string>> linear = linearChain(ctx.Sheet2, name);
            string kinds = (cyc.IsEmpty ? "없음" : string.Join(", ", ListModule.Map(new ArrowLabelFormatter(rules, linear), cyc)));
            // The controller name is added only when more than one controller exists.
            string item5 = ((controllers.Length > 1) ? " " + echo(rules, name) : "");
            AddNumberedLine(lines, cut120($"반복{item5}: {mode}; 외부 명령 {kinds}"));
        }
        // ── 검사 + 신호 + I/O ──
        FSharpList<string> guards = ListModule.Map(new EntryLineFormatter(rules), facts(ctx.Sheet2, "guards"));
        FSharpList<string> signals = ListModule.Map(new InitEntryFormatter(ctx, rules), facts(ctx.Sheet2, "signals"));
        // Guards and signals share one line, guards first, written only if either list has
        // entries.
        if (!guards.IsEmpty || !signals.IsEmpty)
        {
            AddNumberedLine(lines, cut120(string.Join(" / ", ListModule.Append(guards, signals))));
        }
        FSharpList<string> ios = ListModule.Map(new DirectionLineFormatter(rules), facts(ctx.Sheet2, "io"));
        if (!ios.IsEmpty)
        {
            AddNumberedLine(lines, cut120("I/O " + string.Join(" / ", ios)));
        }
        // ── 시간축 ──
        foreach (Row a in ctx.Sheet2.Sources3)
        {
            FSharpList<Row> rows = ListModule.Filter(new SourceMatcher(a), facts(ctx.Sheet2, "timeline"));
            FSharpList<decimal> marks = ListModule.Choose(FirstAvailableDecimal.Instance, rows);
            // A source is skipped when it has no timeline rows or no row yields a decimal mark.
            if (rows.IsEmpty || marks.IsEmpty)
            {
                continue;
            }
            decimal maxMark = ListModule.Max(marks);
            // Skipping here means the bar formatter is only given a positive maxMark.
            if (maxMark <= 0m)
            {
                continue;
            }
            // At most the first 8 rows are drawn, and width is the largest over those rows only;
            // with 12 rows, the last 4 are neither drawn nor measured.
            FSharpList<Row> shown = ListModule.Truncate(8, rows);
            int width = ListModule.Max(ListModule.Map(new RowWidthCounter(rules, systems), shown));
            FSharpList<string> ticks = ListModule.Map(new TimelineBarFormatter(rules, systems, maxMark, width), shown);
            FSharpOption<TimeAxis> axis = MapModule.TryFind(ReadString(a, "id"), ctx.TimeAxes);
            string originText;
            // The time-axis entry is shown as basis←claimed only when the two differ; otherwise
            // the source's timeBasis or "NONE" is shown.
            if (axis != null && !string.Equals(axis.Value.basis, axis.Value.claimed))
            {
                TimeAxis ax = axis.Value;
                originText = $"{ax.basis}←{ax.claimed}";
            }
            else
            {
                FSharpOption<string> fOption3 = optString(a.jsonObj, "timeBasis");
                originText = ((fOption3 != null) ? fOption3.Value : "NONE");
            }
            FSharpOption<string> unitOption = optString(a.jsonObj, "timeUnit");
            string timeUnit = ((unitOption != null) ? unitOption.Value : "ms");
            string lt = ReadString(a, "id");
            // Invariant culture keeps the decimal point a period whatever the locale, e.g. 2.5
            // rather than 2,5.
            string bodyBuffer = maxMark.ToString(CultureInfo.InvariantCulture);
            string line = $"시간축 {lt}({originText}, {timeUnit}, 끝 {bodyBuffer}):";
            // This block bypasses cut120 and AddNumberedLine: the header and bars are joined with
            // newlines and numbered from lines.Count + 1, so after five lines it starts with "6)
            // ".
            lines.Add($"{lines.Count + 1}) {line}\n{string.Join("\n", ticks)}");
        }
        // ── 미상 + 무시 ──
        FSharpList<string> unknown = ListModule.Map(new ActionLabelFormatter(rules), ctx.Sheet2.Unknowns2);
        // Ignored entries are counted by distinct LineFieldReader value, so repeated values count
        // once.
        int distinctIgnored = ListModule.Distinct(ListModule.Map(LineFieldReader.Instance, ctx.Sheet2.Ignored3)).Length;
        string unknownText = unknown.IsEmpty ? "" : ": " + string.Join(", ", unknown);
        // The unknown count is always written, even as 0; the names follow a colon only when there
        // are any.
        AddNumberedLine(lines, cut120($"미상 {unknown.Length}개{unknownText}; 무시 {distinctIgnored}줄"));
        return SeqModule.ToList(lines);
    }

    /// <summary>
    /// Each read returns the IntakeConstants.ConversionExamples table.
    /// </summary>
    internal static FSharpList<Tuple<string, string>> conversionRules
    {
        get
        {
            return global::Serialization.IntakeConstants.ConversionExamples;
        }
    }
}
