/*
 * Renders a complete 2-D scene as one self-contained SVG string by appending to a single
 * StringBuilder in painting order. The order is header with shared defs and CSS, background and
 * titles, step-to-step edges, step-to-device call lines, step chips, then device groups, so later
 * elements draw over earlier ones. Geometry comes from the scene's step and device instances, the
 * step label bounds, stepLayout and deviceLayout. Runtime state is left to CSS rules keyed on
 * data-phase, data-token, data-alarm, the sel class and --q, which steps and devices are emitted
 * with at neutral values. Project, step, device and call names are XML-escaped with
 * SecurityElement.Escape before insertion.
 */
using System;
using Melronor.Codegen;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostScada
{
    /// <summary>
    /// Every DeviceUse whose workId resolves to a step must name an instanceId present in
    /// DeviceList, because the device lookup for call lines uses the Map indexer, which throws
    /// KeyNotFoundException on a missing key.
    /// </summary>
    public static string renderSvg(HostScada.Scene2d scene)
    {
        var a = new System.Text.StringBuilder();
        // Width and height appear in the viewBox, as attributes and as inline pixel CSS, so the
        // drawing renders at 1:1 with its user units; the escaped project name is repeated in
        // aria-label.
        a.AppendFormat(
            "<svg xmlns=\"http://www.w3.org/2000/svg\" class=\"scada-root\" viewBox=\"0 0 {0} {1}\" width=\"{0}\" height=\"{1}\" style=\"width:{0}px;height:{1}px\" role=\"img\" aria-label=\"SCADA mimic {2}\">\n",
            scene.WidthValue,
            scene.HeightValue,
            System.Security.SecurityElement.Escape(scene.ProjectName)
        );
        // The arrow marker is what .edge paths reference through marker-end; auto-start-reverse
        // orientation makes it follow the path direction at the end point.
        a.Append("  <defs><marker id=\"arrow\" viewBox=\"0 0 10 10\" refX=\"9\" refY=\"5\" markerWidth=\"7\" markerHeight=\"7\" orient=\"auto-start-reverse\"><path d=\"M0,0 L10,5 L0,10 z\" fill=\"#9aa5b1\"/></marker>");
        // symbolDefs goes inside the same defs so each device's use href="#sym-kind" can resolve.
        // The .step and .dev rules match attributes emitted below, so restyling a live element
        // only requires changing data-phase, data-token, data-alarm, the sel class or --q.
        _ = a.Append(symbolDefs)
            .Append("  </defs>\n")
            .Append(
                "\n  <style>\n    :root, svg { --ink:#1f2933; --muted:#7b8794; --line:#9aa5b1; --panel:#f5f7fa; --ready:#cbd2d9; --going:#f0b429; --finish:#2f9e6c; --alarm:#d64545; --sel:#2b7fd9; --q:0; }\n    .scada-root { font-family: \"Malgun Gothic\",\"Apple SD Gothic Neo\",\"Noto Sans KR\",sans-serif; }\n    .title { font-size: 16px; font-weight: 700; fill: var(--ink); }\n    .lane-label { font-size: 11px; fill: var(--muted); letter-spacing: .06em; }\n    .step rect.chip { fill: var(--panel); stroke: var(--line); stroke-width: 1.5; }\n    .step text { font-size: 12.5px; fill: var(--ink); }\n    .step text.work-name { font-size: 14px; white-space: pre; }\n    .step text.work-call { font-size: 12.5px; white-space: pre; }\n    .step text.state, .step text.call-heading { font-size: 12.5px; fill: var(--muted); }\n    .step[data-phase=\"Going\"] rect.chip { stroke: var(--going); stroke-width: 3; }\n    .step[data-phase=\"Finish\"] rect.chip { stroke: var(--finish); stroke-width: 2.5; }\n    .step.sel rect.chip { stroke: var(--sel); stroke-width: 3; }\n    .edge { stroke: var(--line); stroke-width: 1.5; fill: none; marker-end: url(#arrow); }\n    .edge.reset { stroke-dasharray: 5 4; }\n    .call { stroke: var(--line); stroke-width: 1; stroke-dasharray: 2 4; fill: none; }\n    .frame { fill: #ffffff; stroke: var(--frame-line, var(--line)); stroke-width: var(--frame-width, 1.5); }\n    /* state → custom properties; the symbol parts read them through the use-element boundary */\n    .dev { --body: #e4e7eb; --rod: var(--ready); --part: 0;\n           --s0: color-mix(in srgb, var(--finish) calc((1 - var(--q)) * 100%), #ffffff);\n           --s1: color-mix(in srgb, var(--finish) calc(var(--q) * 100%), #ffffff); }\n    .dev[data-phase=\"Going\"] { --rod: var(--going); }\n    .dev[data-phase=\"Finish\"] { --rod: var(--finish); }\n    .dev[data-token=\"1\"] { --part: 1; }\n    .dev[data-alarm=\"1\"] { --frame-line: var(--alarm); --frame-width: 3; }\n    .dev.sel { --frame-line: var(--sel); --frame-width: 3; }\n    text.name { font-size: 12.5px; font-weight: 600; fill: var(--ink); }\n    text.state { font-size: 10.5px; fill: var(--muted); }\n    text.kind { font-size: 9px; fill: var(--muted); letter-spacing: .02em; }\n    .dev, .step { cursor: pointer; }\n  </style>\n"
            );
        a.AppendFormat(
            "  <rect x=\"0\" y=\"0\" width=\"{0}\" height=\"{1}\" fill=\"#fbfcfd\"/>\n",
            scene.WidthValue,
            scene.HeightValue
        );
        a.AppendFormat(
            "  <text class=\"title\" x=\"40\" y=\"40\">{0}</text>\n",
            System.Security.SecurityElement.Escape(scene.ProjectName)
        );
        // The lane label sits 14 px above laneStepY; controllers ["A","B"] produce "SEQUENCE · A /
        // B".
        a.AppendFormat(
            "  <text class=\"lane-label\" x=\"40\" y=\"{0}\">SEQUENCE · {1}</text>\n",
            laneStepY - 14.0,
            System.Security.SecurityElement.Escape(string.Join(" / ", scene.ControllerList))
        );
        // a2 maps each step's key to its (x, y, width, height) bounds and is used only for routing
        // edges; with F# Map.ofList, a duplicate key keeps the later step in StepList.
        FSharpMap<string, Tuple<double, double, double, double>> a2 = MapModule.OfList(
            ListModule.Map<HostScada.StepInst, Tuple<string, Tuple<double, double, double, double>>>(
                StepLayoutLabelBounds.Default,
                scene.StepList
            )
        );
        // a3 is the smallest step y, seeded with the scene height so an empty StepList yields
        // HeightValue; edges that cannot use a short elbow are routed in lanes above this line.
        double a3 = ListModule.Fold<double, double>(
            MinOfDoubles.Default,
            scene.HeightValue,
            ListModule.Map<HostScada.StepInst, double>(StepYSelector.Default, scene.StepList)
        );
        // a4 counts backward edges drawn so far; each one raises the lane of the next detour by 8
        // px.
        int a4 = 0;
        // Walks the F# list node by node and stops at the empty terminal node, whose TailOrNull is
        // null, so each element is visited once and an empty list emits nothing; the later list
        // loops use the same pattern.
        for (
            FSharpList<Tuple<string, string, string>> a5 = scene.StepEdgeList, a6 = a5.TailOrNull;
            a6 != null;
            a5 = a6, a6 = a5.TailOrNull
        )
        {
            // Edge tuples are read as (source key, target key, operator).
            Tuple<string, string, string> a7 = a5.HeadOrDefault;
            string item = a7.Item3;
            string item2 = a7.Item2;
            string item3 = a7.Item1;
            FSharpOption<Tuple<double, double, double, double>> a8 = MapModule.TryFind(item3, a2);
            FSharpOption<Tuple<double, double, double, double>> a9 = MapModule.TryFind(item2, a2);
            // An edge is drawn only when both endpoints are found in a2; otherwise it is dropped
            // without output.
            if (a8 is FSharpOption<Tuple<double, double, double, double>> value)
            {
                if (a9 is FSharpOption<Tuple<double, double, double, double>> value2)
                {
                    // Bounds are read as x = Item1, y = Item2, width = Item3, height = Item4; the
                    // target's width is not needed because every path ends at the target's left
                    // edge.
                    double item4 = value2.Value.Item2;
                    double item5 = value2.Value.Item1;
                    double item6 = value2.Value.Item4;
                    double item7 = value.Value.Item2;
                    double item8 = value.Value.Item1;
                    double item9 = value.Value.Item3;
                    double item10 = value.Value.Item4;
                    // The "|>" operator marks a reset edge, which the CSS draws dashed.
                    string text = ((!string.Equals(item, "|>")) ? "edge" : "edge reset");
                    // The path leaves the source and enters the target at their vertical centers.
                    double num = item7 + item10 / 2.0;
                    double num2 = item4 + item6 / 2.0;
                    string a10;
                    // Short elbow case: the target starts at or right of the source's right edge,
                    // and the gap is no wider than stepGap, with 0.1 of slack so a gap a hair
                    // above stepGap still counts.
                    if (
                        item5 >= item8 + item9
                        && item5 - item8 - item9 <= stepGap + 0.1
                    )
                    {
                        // Bends halfway across the gap: with source x 100 and width 120 and target
                        // x 260, the path starts at 220, turns at 240 and ends at 260, provided
                        // stepGap is at least 40.
                        double num3 = (item8 + item9 + item5) / 2.0;
                        a10 = PrintfModule
                            .PrintFormatToStringThen(
                                new PrintfFormat<
                                    FSharpFunc<
                                        double,
                                        FSharpFunc<
                                            double,
                                            FSharpFunc<
                                                double,
                                                FSharpFunc<double, FSharpFunc<double, string>>
                                            >
                                        >
                                    >,
                                    Unit,
                                    string,
                                    string,
                                    Tuple<double, double, double, double, double>
                                >(
                                    "M%g,%g H%g V%g H%g"
                                )
                            )
                            .Invoke(item8 + item9)
                            .Invoke(num)
                            .Invoke(num3)
                            .Invoke(num2)
                            .Invoke(item5);
                    }
                    else
                    {
                        // Detour lane above the topmost step: with a3 = 200, the first backward
                        // edge runs at y 184 and the second at 176. Forward edges too far apart
                        // use the current lane without advancing the counter.
                        double num4 = a3 - 16.0 - a4 * 8.0;
                        // Only edges whose target starts at or left of the source's x advance the
                        // counter, and the lane for this edge was computed before the increment.
                        if (item5 <= item8)
                        {
                            a4++;
                        }
                        // Goes 20 px right out of the source, up to the lane, across to 20 px
                        // before the target, down to the target's center, then into its left edge;
                        // source right edge 220 and target x 100 give M220,cy H240 Vlane H80 Vcy2
                        // H100.
                        a10 = PrintfModule
                            .PrintFormatToStringThen(
                                new PrintfFormat<
                                    FSharpFunc<
                                        double,
                                        FSharpFunc<
                                            double,
                                            FSharpFunc<
                                                double,
                                                FSharpFunc<
                                                    double,
                                                    FSharpFunc<
                                                        double,
                                                        FSharpFunc<
                                                            double,
                                                            FSharpFunc<double, string>
                                                        >
                                                    >
                                                >
                                            >
                                        >
                                    >,
                                    Unit,
                                    string,
                                    string,
                                    Tuple<
                                        double,
                                        double,
                                        double,
                                        double,
                                        double,
                                        double,
                                        double
                                    >
                                >(
                                    "M%g,%g H%g V%g H%g V%g H%g"
                                )
                            )
                            .Invoke(item8 + item9)
                            .Invoke(num)
                            .Invoke(item8 + item9 + 20.0)
                            .Invoke(num4)
                            .Invoke(item5 - 20.0)
                            .Invoke(num2)
                            .Invoke(item5);
                    }
                    // Source, target and operator are exposed as data attributes, and a tooltip
                    // reads "source op target".
                    _ = a.AppendFormat(
                        "  <path class=\"{0}\" data-from=\"{1}\" data-to=\"{2}\" data-op=\"{3}\" d=\"{4}\"><title>{1} {3} {2}</title></path>\n",
                        text,
                        System.Security.SecurityElement.Escape(item3),
                        System.Security.SecurityElement.Escape(item2),
                        System.Security.SecurityElement.Escape(item),
                        a10
                    );
                }
            }
        }
        // a11 is searched with each DeviceUse.workId, and a12 supplies the device width for the
        // end of each call line.
        FSharpMap<string, HostScada.StepInst> a11 = MapModule.OfList(
            ListModule.Map<HostScada.StepInst, Tuple<string, HostScada.StepInst>>(
                StepKeyedByQualifiedId.Default,
                scene.StepList
            )
        );
        FSharpMap<string, HostScada.DeviceInst> a12 = MapModule.OfList(
            ListModule.Map<HostScada.DeviceInst, Tuple<string, HostScada.DeviceInst>>(
                DeviceKeyedById.Default,
                scene.DeviceList
            )
        );
        // Call lines: a use without workId, or whose workId matches no step in a11, draws nothing.
        for (
            FSharpList<HostScada.DeviceUse> a13 = scene.DeviceUseList, a14 = a13.TailOrNull;
            a14 != null;
            a13 = a14, a14 = a13.TailOrNull
        )
        {
            HostScada.DeviceUse headOrDefault = a13.HeadOrDefault;
            if (headOrDefault.workId is FSharpOption<string> value3)
            {
                if (
                    MapModule.TryFind(value3.Value, a11) is FSharpOption<HostScada.StepInst> value4
                )
                {
                    HostScada.StepInst value5 = value4.Value;
                    // Only the chip width (Item1) and height (Item2) are used here; the chip loop
                    // below calls stepLayout again with the same arguments.
                    Tuple<double, double, FSharpList<string>, double, FSharpList<
                        Tuple<string, FSharpList<string>, double>
                    >> tuple = stepLayout(value5.work.Id, value5.calls);
                    double item11 = tuple.Item1;
                    double item12 = tuple.Item2;
                    HostScada.DeviceInst deviceInst = a12[headOrDefault.instanceId];
                    // Runs from the bottom center of the chip to the top center of the use: step
                    // at (100,80) with a 160×90 chip gives (180,170), and a use at (300,400) on a
                    // 120-wide device gives (360,400). Chips and devices are painted later,
                    // covering the line ends.
                    _ = a.AppendFormat(
                        "  <path class=\"call\" data-work=\"{0}\" data-instance=\"{1}\" d=\"M{2},{3} L{4},{5}\"/>\n",
                        System.Security.SecurityElement.Escape(value5.work.QualifiedId),
                        System.Security.SecurityElement.Escape(headOrDefault.instanceId),
                        value5.x4 + item11 / 2.0,
                        value5.y + item12,
                        headOrDefault.x3 + deviceInst.w2 / 2.0,
                        headOrDefault.y
                    );
                }
            }
        }
        // Step chips, each in its own group, drawn above edges and call lines.
        for (
            FSharpList<HostScada.StepInst> a15 = scene.StepList, a16 = a15.TailOrNull;
            a16 != null;
            a15 = a16, a16 = a15.TailOrNull
        )
        {
            HostScada.StepInst headOrDefault2 = a15.HeadOrDefault;
            Tuple<double, double, FSharpList<string>, double, FSharpList<
                Tuple<string, FSharpList<string>, double>
            >> tuple2 = stepLayout(headOrDefault2.work.Id, headOrDefault2.calls);
            double item13 = tuple2.Item1;
            FSharpList<string> item14 = tuple2.Item3;
            double item15 = tuple2.Item2;
            double item16 = tuple2.Item4;
            FSharpList<Tuple<string, FSharpList<string>, double>> item17 = tuple2.Item5;
            // The group is translated to the step origin so every child uses local coordinates.
            // The id "wk-" plus the qualified id and the Ready phase give scripts a stable target
            // and CSS a neutral start.
            _ = a.AppendFormat(
                "  <g class=\"step\" id=\"wk-{0}\" data-work=\"{1}\" data-qid=\"{0}\" data-phase=\"Ready\" transform=\"translate({2},{3})\">",
                System.Security.SecurityElement.Escape(headOrDefault2.work.QualifiedId),
                System.Security.SecurityElement.Escape(headOrDefault2.work.Id),
                headOrDefault2.x4,
                headOrDefault2.y
            );
            _ = a.AppendFormat(
                "<title>{0}</title><rect class=\"chip\" x=\"0\" y=\"0\" width=\"{1}\" height=\"{2}\" rx=\"8\"/>",
                System.Security.SecurityElement.Escape(headOrDefault2.work.Id),
                item13,
                item15
            );
            // Work-name lines are placed at y 22, 41, 60 and so on, a 19 px pitch, all at x 10.
            _ = a.Append("<text class=\"work-name\" font-size=\"14\" xml:space=\"preserve\">");
            for (
                FSharpList<Tuple<int, string>> a17 = ListModule.Indexed<string>(item14),
                    a18 = a17.TailOrNull;
                a18 != null;
                a17 = a18, a18 = a17.TailOrNull
            )
            {
                Tuple<int, string> headOrDefault3 = a17.HeadOrDefault;
                string item18 = headOrDefault3.Item2;
                int item19 = headOrDefault3.Item1;
                _ = a.AppendFormat(
                    "<tspan x=\"10\" y=\"{0}\">{1}</tspan>",
                    22.0 + item19 * 19.0,
                    System.Security.SecurityElement.Escape(item18)
                );
            }
            _ = a.Append("</text>");
            // The state line sits at the layout's state y. A positive duration shows as, for
            // example, "250ms"; zero or negative shows "call" when the step has calls, otherwise
            // "0ms".
            _ = a.AppendFormat(
                "<text class=\"state\" x=\"10\" y=\"{0}\" font-size=\"12.5\">{1}</text>",
                item16,
                (headOrDefault2.work.DurationMs <= 0)
                    ? ((headOrDefault2.calls.TailOrNull != null) ? "call" : "0ms")
                    : PrintfModule
                        .PrintFormatToStringThen(
                            new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>(
                                "%dms"
                            )
                        )
                        .Invoke(headOrDefault2.work.DurationMs)
            );
            // The heading appears only when the layout returned call blocks, 22 px below the state
            // line.
            if (item17.TailOrNull != null)
            {
                _ = a.AppendFormat(
                    "<text class=\"call-heading\" x=\"10\" y=\"{0}\" font-size=\"12.5\">호출</text>",
                    item16 + 22.0
                );
            }
            // Each call block is (call id, wrapped lines, first-line y); its lines are 18 px
            // apart, so a block starting at 120 puts lines at 120 and 138.
            for (
                FSharpList<Tuple<string, FSharpList<string>, double>> a19 = item17,
                    a20 = a19.TailOrNull;
                a20 != null;
                a19 = a20, a20 = a19.TailOrNull
            )
            {
                Tuple<string, FSharpList<string>, double> headOrDefault4 = a19.HeadOrDefault;
                double item20 = headOrDefault4.Item3;
                FSharpList<string> item21 = headOrDefault4.Item2;
                _ = a.AppendFormat(
                    "<text class=\"work-call\" data-call=\"{0}\" font-size=\"12.5\" xml:space=\"preserve\">",
                    System.Security.SecurityElement.Escape(headOrDefault4.Item1)
                );
                for (
                    FSharpList<Tuple<int, string>> a21 = ListModule.Indexed<string>(item21),
                        a22 = a21.TailOrNull;
                    a22 != null;
                    a21 = a22, a22 = a21.TailOrNull
                )
                {
                    Tuple<int, string> headOrDefault5 = a21.HeadOrDefault;
                    string item22 = headOrDefault5.Item2;
                    int item23 = headOrDefault5.Item1;
                    _ = a.AppendFormat(
                        "<tspan x=\"10\" y=\"{0}\">{1}</tspan>",
                        item20 + item23 * 18.0,
                        System.Security.SecurityElement.Escape(item22)
                    );
                }
                _ = a.Append("</text>");
            }
            _ = a.Append("</g>\n");
        }
        // Device groups are drawn last so they paint over call-line ends.
        for (
            FSharpList<HostScada.DeviceInst> a23 = scene.DeviceList, a24 = a23.TailOrNull;
            a24 != null;
            a23 = a24, a24 = a23.TailOrNull
        )
        {
            HostScada.DeviceInst headOrDefault6 = a23.HeadOrDefault;
            // data-works lists the ids taken from the device's works, comma-joined, for example
            // "w1,w2".
            string item24 = StringModule.Concat(
                ",",
                ListModule.Map<IrWork, string>(
                    WorkIdSelector2.Default,
                    headOrDefault6.works2
                )
            );
            // a25 holds this device's uses in DeviceUseList order. The first is drawn in place as
            // the face, and each later one becomes a clone of that face.
            FSharpList<HostScada.DeviceUse> a25 = ListModule.Filter<HostScada.DeviceUse>(
                new DeviceUseMatcher(headOrDefault6),
                scene.DeviceUseList
            );
            // deviceLayout returns (frame height, name lines, state lines, state y).
            Tuple<double, FSharpList<string>, FSharpList<string>, double> tuple3 = deviceLayout(
                headOrDefault6
            );
            FSharpList<string> item25 = tuple3.Item3;
            double item26 = tuple3.Item4;
            FSharpList<string> item27 = tuple3.Item2;
            double item28 = tuple3.Item1;
            // The outer group sits at the device's x2,y. data-left and data-right fall back to an
            // empty string when alias or pairRight is absent, and data-token, data-alarm and --q
            // start at 0.
            _ = a.AppendFormat(
                "  <g class=\"dev\" id=\"{0}\" data-system=\"{1}\" data-kind=\"{2}\" data-works=\"{3}\" data-left=\"{4}\" data-right=\"{5}\" data-phase=\"Ready\" data-token=\"0\" data-alarm=\"0\" style=\"--q:0\" transform=\"translate({6},{7})\">",
                System.Security.SecurityElement.Escape(headOrDefault6.instanceId),
                System.Security.SecurityElement.Escape(headOrDefault6.name),
                headOrDefault6.kind.Id,
                System.Security.SecurityElement.Escape(item24),
                System.Security.SecurityElement.Escape(
                    Operators.DefaultArg<string>(headOrDefault6.alias, "")
                ),
                System.Security.SecurityElement.Escape(
                    Operators.DefaultArg<string>(headOrDefault6.pairRight, "")
                ),
                headOrDefault6.x2,
                headOrDefault6.y
            );
            // The face's data-work comes from the first use's workId and is empty when the device
            // has no uses or that use has no work.
            FSharpOption<HostScada.DeviceUse> firstUse = ListModule.TryHead<HostScada.DeviceUse>(a25);
            FSharpOption<string> firstWork = (firstUse == null) ? null : firstUse.Value.workId;
            string coreValue = (firstWork == null) ? "" : firstWork.Value;
            // The inner face group gets its own id so the clones below can reference it; its
            // tooltip adds a shared-device suffix when more than one use exists.
            _ = a.AppendFormat(
                "<g id=\"face-{0}\" class=\"device-use\" data-work=\"{1}\" data-instance=\"{0}\"><title>{2}{3}</title>",
                System.Security.SecurityElement.Escape(headOrDefault6.instanceId),
                System.Security.SecurityElement.Escape(coreValue),
                System.Security.SecurityElement.Escape(headOrDefault6.name),
                (a25.Length > 1) ? " · 공유 장치" : ""
            );
            // The frame height comes from the layout (item28), while the symbol below is sized to
            // the device's own h, leaving room for the text beneath it.
            _ = a.AppendFormat(
                "<rect class=\"frame\" x=\"0\" y=\"0\" width=\"{0}\" height=\"{1}\" rx=\"10\"/>",
                headOrDefault6.w2,
                item28
            );
            _ = a.AppendFormat(
                "<use href=\"#sym-{0}\" x=\"0\" y=\"0\" width=\"{1}\" height=\"{2}\"/>",
                headOrDefault6.kind.Id,
                headOrDefault6.w2,
                headOrDefault6.h
            );
            _ = a.Append("<text class=\"name\" xml:space=\"preserve\">");
            for (
                FSharpList<Tuple<int, string>> a26 = ListModule.Indexed<string>(item27),
                    a27 = a26.TailOrNull;
                a27 != null;
                a26 = a27, a27 = a26.TailOrNull
            )
            {
                Tuple<int, string> headOrDefault7 = a26.HeadOrDefault;
                string item29 = headOrDefault7.Item2;
                int item30 = headOrDefault7.Item1;
                // Name lines start 14 px below the symbol and are 16 px apart: h = 60 puts them at
                // 74, 90, 106.
                _ = a.AppendFormat(
                    "<tspan x=\"10\" y=\"{0}\">{1}</tspan>",
                    headOrDefault6.h + 14.0 + item30 * 16.0,
                    System.Security.SecurityElement.Escape(item29)
                );
            }
            _ = a.AppendFormat(
                "</text><text class=\"state\" x=\"10\" y=\"{0}\" xml:space=\"preserve\">",
                item26
            );
            for (
                FSharpList<Tuple<int, string>> a28 = ListModule.Indexed<string>(item25),
                    a29 = a28.TailOrNull;
                a29 != null;
                a28 = a29, a29 = a28.TailOrNull
            )
            {
                Tuple<int, string> headOrDefault8 = a28.HeadOrDefault;
                string item31 = headOrDefault8.Item2;
                int item32 = headOrDefault8.Item1;
                // State lines start at the layout's state y and are 14 px apart.
                _ = a.AppendFormat(
                    "<tspan x=\"10\" y=\"{0}\">{1}</tspan>",
                    item26 + item32 * 14.0,
                    System.Security.SecurityElement.Escape(item31)
                );
            }
            _ = a.Append("</text>");
            // The kind label is right-aligned 8 px inside the frame: the upper-cased kind id, plus
            // " · 공유 3곳" when three uses share the device. This write also closes the face group,
            // so clones copy frame, symbol and all texts.
            _ = a.AppendFormat(
                "<text class=\"kind\" x=\"{0}\" y=\"14\" text-anchor=\"end\">{1}</text></g>",
                headOrDefault6.w2 - 8.0,
                System.Security.SecurityElement.Escape(
                    headOrDefault6.kind.Id.ToUpperInvariant()
                        + ((a25.Length > 1)
                            ? PrintfModule
                                .PrintFormatToStringThen(
                                    new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>(
                                        " · 공유 %d곳"
                                    )
                                )
                                .Invoke(a25.Length)
                            : "")
                )
            );
            // Skips the first use, which is the face itself. The count is clamped to the list
            // length because List.skip throws when asked to skip more than it has, so a device
            // with no uses emits no clones.
            for (
                FSharpList<HostScada.DeviceUse> a30 = ListModule.Skip(
                        (0 + 1 >= a25.Length) ? a25.Length : (0 + 1),
                        a25
                    ),
                    a31 = a30.TailOrNull;
                a31 != null;
                a30 = a31, a31 = a30.TailOrNull
            )
            {
                HostScada.DeviceUse headOrDefault9 = a30.HeadOrDefault;
                // Clones sit inside the translated device group, so their offset is the use
                // position minus the device origin: a use at (500,300) on a device at (300,300)
                // gives x 200, y 0.
                _ = a.AppendFormat(
                    "<use class=\"device-use\" href=\"#face-{0}\" data-instance=\"{0}\" data-work=\"{1}\" x=\"{2}\" y=\"{3}\"/>",
                    System.Security.SecurityElement.Escape(headOrDefault6.instanceId),
                    System.Security.SecurityElement.Escape(
                        Operators.DefaultArg<string>(headOrDefault9.workId, "")
                    ),
                    headOrDefault9.x3 - headOrDefault6.x2,
                    headOrDefault9.y - headOrDefault6.y
                );
            }
            // Closes the outer device group opened with the device's translate.
            _ = a.Append("</g>\n");
        }
        _ = a.Append("</svg>\n");
        // The root svg is closed before the builder is turned into the returned string.
        return a.ToString();
    }
}
