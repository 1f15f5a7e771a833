/*
 * Builds summary-table rows for GRAFCET charts and the per-sheet title data, as F# function
 * objects that F# list and map functions can apply. For each partial chart, ChartRowsProjector
 * picks a system name and maps every step through StepRowProjector. That projector yields five
 * text cells: step label, function label, joined receptivities, joined action notes and timing.
 * Step, action and timing captions are chosen by exact match on the language code, with English
 * text for any other code. The curried wrapper classes take one argument at a time and wrap each
 * partial result, and SheetBuilder turns a zero-based sheet index plus its group and connector
 * data into a numbered sheet whose title block comes from shared options and model data.
 */
using System;
using System.Collections.Generic;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Operators = Microsoft.FSharp.Core.Operators;
using PrintfModule = Microsoft.FSharp.Core.PrintfModule;
using ListModule = Microsoft.FSharp.Collections.ListModule;
using StringModule = Microsoft.FSharp.Core.StringModule;
using MapModule = Microsoft.FSharp.Collections.MapModule;
using EqualityComparer = System.Collections.Generic.EqualityComparer<Melronor.Export.PlcOpen.GrafcetStepKind>;

namespace Melronor.Export.PlcOpen
{
    public static partial class GrafcetLayoutEngine
    {
        internal sealed partial class DistinctStringList : FSharpFunc<FSharpList<string>, FSharpList<string>>
        {
            /// <summary>
            /// Returns the list with later duplicates removed; F# List.distinct keeps the first
            /// occurrence of each string in its original order, so ["A"; "B"; "A"] becomes ["A";
            /// "B"].
            /// </summary>
            public override FSharpList<string> Invoke(FSharpList<string> list)
            {
                return ListModule.Distinct(list);
            }

            /// <summary>
            /// The function holds no state, so one shared instance can serve every call.
            /// </summary>
            internal static readonly DistinctStringList Instance = new DistinctStringList();
        }

        internal sealed class ActionLineFlattener : FSharpFunc<GrafcetAction, string>
        {
            internal ActionLineFlattener() { }
            public override string Invoke(GrafcetAction action)
            {
                // Joins a multi-line note into one table cell, so "Clamp\nHold" becomes "Clamp +
                // Hold"; only line-feed characters are replaced.
                return action.note.Replace("\n", " + ");
            }

            /// <summary>
            /// Stateless, so the single shared instance is what the action mapping in
            /// StepRowProjector passes to List.map.
            /// </summary>
            internal static readonly ActionLineFlattener Instance = new ActionLineFlattener();
        }

        internal sealed class IntStringPartial : FSharpFunc<int, string>
        {
            /// <summary>
            /// Hidden from debugger variable views; the wrapped function is reached only through
            /// Invoke.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;
            internal IntStringPartial(FSharpFunc<int, string> inner) { this.Inner = inner; }
            /// <summary>
            /// Hands the second integer to the printf continuation captured by IntPairFormatPartial
            /// and returns the finished text.
            /// </summary>
            public override string Invoke(int value) { return Inner.Invoke(value); }
        }

        internal sealed class IntPairFormatPartial : FSharpFunc<int, FSharpFunc<int, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;
            internal IntPairFormatPartial(FSharpFunc<int, FSharpFunc<int, string>> inner) { this.Inner = inner; }
            public override FSharpFunc<int, string> Invoke(int value)
            {
                // Partially applies the printf function to the first value; nothing is formatted
                // until the second value arrives.
                FSharpFunc<int, string> next = this.Inner.Invoke(value);
                return new IntStringPartial(next);
            }
        }

        /// <summary>
        /// Projects one step of one chart into a five-cell row (step, function, transitions,
        /// actions, timing); one instance is made per chart, so the chart, its system name, the
        /// language and the IO lookup stay fixed for all of that chart's steps.
        /// </summary>
        internal sealed class StepRowProjector : FSharpFunc<GrafcetStep, Tuple<string, string, string, string, string>>
        {
            /// <summary>
            /// Compared by exact, case-sensitive match against "ko", "de" and "ja"; any other value
            /// selects the fallback texts.
            /// </summary>
            public string lang;
            /// <summary>
            /// IO rows keyed by step id; only the first row for a step is read, and only for its
            /// timings.
            /// </summary>
            public FSharpMap<string, FSharpList<GrafcetIoRow>> ioByStepId;
            public GrafcetPartialChart Chart;
            /// <summary>
            /// Prefix stripped from step display labels and shown in front of the function cell's
            /// separator.
            /// </summary>
            public string sysName;
            internal StepRowProjector(string lang, FSharpMap<string, FSharpList<GrafcetIoRow>> ioByStepId, GrafcetPartialChart chart, string sysName)
            {
                this.lang = lang;
                this.ioByStepId = ioByStepId;
                this.Chart = chart;
                this.sysName = sysName;
            }
            public override Tuple<string, string, string, string, string> Invoke(GrafcetStep st)
            {
                string stepLabel;
                // Only initial steps get a language-specific suffix; every other kind shows the
                // bare step id.
                if (EqualityComparer.Default.Equals(st.kind, GrafcetStepKind.InitialStep))
                {
                    string id = st.stepId;
                    string suffix;
                    // Unknown codes fall back to the same " (Init)" text as German, so step id
                    // "S0" with lang "fr" gives "S0 (Init)".
                    if (string.Equals(lang, "ko")) suffix = " (초기)";
                    else if (string.Equals(lang, "de")) suffix = " (Init)";
                    else if (string.Equals(lang, "ja")) suffix = " (初期)";
                    else suffix = " (Init)";
                    stepLabel = id + suffix;
                }
                else stepLabel = st.stepId;

                // Removes a leading "<system>." so the name is not shown twice: with sysName
                // "Press", "Press.Clamp" becomes "Clamp" and the cell reads "Press · Clamp"; a
                // label without that exact, case-sensitive prefix is kept whole.
                string rawFb = st.displayLabel.StartsWith(sysName + ".", StringComparison.Ordinal) ? st.displayLabel.Substring(sysName.Length + 1) : st.displayLabel;
                string fb = string.Concat(sysName, " · ", rawFb);

                // Keeps the chart transitions that the StepTransitionFilter2 predicate accepts for
                // this step; a new filter is built per step because it captures the step.
                FSharpList<GrafcetTransition> transs = ListModule.Filter<GrafcetTransition>(new StepTransitionFilter2(st), Chart.transitionsValue);
                string transStr;
                // An F# empty list has a null tail, so this test means no transition was selected,
                // and the cell shows "-".
                if (transs.TailOrNull == null)
                {
                    transStr = "-";
                }
                else
                {
                    // Each transition is rendered by ReceptivityFormatter with the chart, then
                    // repeated conditions are dropped before joining, so receptivities "X", "Y",
                    // "X" give "X + Y".
                    var receptivities = ListModule.Map<GrafcetTransition, string>(new ReceptivityFormatter(Chart), transs);
                    var distinctCond = ListModule.Distinct(receptivities);
                    transStr = StringModule.Concat(" + ", distinctCond);
                }

                string actStr;
                // A step without actions gets a localized wait/condition caption instead of an
                // empty cell.
                if (st.actions.TailOrNull == null)
                {
                    if (string.Equals(lang, "ko")) actStr = "대기 / 조건 판정";
                    else if (string.Equals(lang, "de")) actStr = "Warten / Bedingung";
                    else if (string.Equals(lang, "ja")) actStr = "待機 / 条件判定";
                    else actStr = "Wait / Condition";
                }
                else
                {
                    // Each note is flattened to one line first, so notes "A\nB" and "C" give "A +
                    // B, C"; the " + " from flattening and the ", " between actions stay apart.
                    FSharpList<string> actLines = ListModule.Map<GrafcetAction, string>(ActionLineFlattener.Instance, st.actions);
                    actStr = StringModule.Concat(", ", actLines);
                }

                // TryFind yields null for None, so a step missing from the map and a step mapped
                // to an empty list both end with zero timings.
                FSharpOption<FSharpList<GrafcetIoRow>> ioOpt = MapModule.TryFind(st.stepId, ioByStepId);
                int to, td;
                if (ioOpt != null && ioOpt.Value.TailOrNull != null)
                {
                    // Only the head row supplies the nominal duration and watchdog; further rows
                    // for the step are ignored here.
                    var rows = ioOpt.Value.HeadOrDefault;
                    to = rows.nominalDurationMsValue; td = rows.nominalWatchdogMsValue;
                }
                else { to = 0; td = 0; }

                string tim;
                // A positive duration is printed with its watchdog, e.g. 500 and 2000 give "500ms
                // / WD 2000ms", and the watchdog is printed even when it is 0; a zero or negative
                // duration falls through to the localized event-driven caption.
                if (to > 0)
                    tim = FSharpFunc<int, int>.InvokeFast<string>(new IntPairFormatPartial(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("%dms / WD %dms"))), to, td);
                else if (string.Equals(lang, "ko")) tim = "이벤트 즉시 전이";
                else if (string.Equals(lang, "de")) tim = "Ereignisgesteuert";
                else if (string.Equals(lang, "ja")) tim = "イベント即時遷移";
                else tim = "Event-driven";

                // Cell order here is the column order every caller receives.
                return new Tuple<string, string, string, string, string>(stepLabel, fb, transStr, actStr, tim);
            }
        }

        /// <summary>
        /// Expands one partial chart into rows for its steps in list order, taking the system name
        /// when the option is Some and the chart id otherwise; a chart with id "C1" and no system
        /// name labels its functions "C1 · …".
        /// </summary>
        internal sealed class ChartRowsProjector : FSharpFunc<GrafcetPartialChart, FSharpList<Tuple<string, string, string, string, string>>>
        {
            public string lang;
            public FSharpMap<string, FSharpList<GrafcetIoRow>> ioByStepId;
            internal ChartRowsProjector(string lang, FSharpMap<string, FSharpList<GrafcetIoRow>> ioByStepId) { this.lang = lang; this.ioByStepId = ioByStepId; }
            public override FSharpList<Tuple<string, string, string, string, string>> Invoke(GrafcetPartialChart ch)
            {
                string sysName = Operators.DefaultArg(ch.systemNameOptValue, ch.chartIdValue);
                // A fresh StepRowProjector per chart binds that chart's transitions and system
                // name to its own steps.
                return ListModule.Map(new StepRowProjector(lang, ioByStepId, ch, sysName), ch.stepsValue);
            }
        }

        /// <summary>
        /// Last stage of the two-integer chain: hands the final integer to Inner and returns its
        /// string unchanged.
        /// </summary>
        internal sealed class IntStringWrapper : FSharpFunc<int, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;
            internal IntStringWrapper(FSharpFunc<int, string> inner) { this.Inner = inner; }
            public override string Invoke(int value) { return Inner.Invoke(value); }
        }

        /// <summary>
        /// First stage of an int → int → string chain: applies Inner to the first integer and wraps
        /// the partial result in IntStringWrapper.
        /// </summary>
        internal sealed class IntCurriedWrapper : FSharpFunc<int, FSharpFunc<int, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;
            internal IntCurriedWrapper(FSharpFunc<int, FSharpFunc<int, string>> inner) { this.Inner = inner; }
            public override FSharpFunc<int, string> Invoke(int value)
            {
                FSharpFunc<int, string> next = this.Inner.Invoke(value);
                return new IntStringWrapper(next);
            }
        }

        /// <summary>
        /// Entry of a string → int → int → string chain; each stage forwards its argument to Inner
        /// and wraps what comes back, ending in IntStringWrapper.
        /// </summary>
        internal sealed class StringIntCurriedWrapper : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;
            internal StringIntCurriedWrapper(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner) { this.Inner = inner; }
            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string value)
            {
                FSharpFunc<int, FSharpFunc<int, string>> next = this.Inner.Invoke(value);
                return new IntCurriedWrapper(next);
            }
        }

        /// <summary>
        /// Last stage of the string → int → string chain: forwards the final string and returns
        /// Inner's result unchanged.
        /// </summary>
        internal sealed class StringWrapper : FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;
            internal StringWrapper(FSharpFunc<string, string> inner) { this.Inner = inner; }
            public override string Invoke(string value) { return Inner.Invoke(value); }
        }

        /// <summary>
        /// Middle stage: applies Inner to the integer and wraps the remaining string → string
        /// function in StringWrapper.
        /// </summary>
        internal sealed class IntStringCurriedWrapper : FSharpFunc<int, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, string>> Inner;
            internal IntStringCurriedWrapper(FSharpFunc<int, FSharpFunc<string, string>> inner) { this.Inner = inner; }
            public override FSharpFunc<string, string> Invoke(int value)
            {
                FSharpFunc<string, string> next = this.Inner.Invoke(value);
                return new StringWrapper(next);
            }
        }

        /// <summary>
        /// Entry of the string → int → string chain; the string goes to Inner and the rest is
        /// handled by IntStringCurriedWrapper.
        /// </summary>
        internal sealed class StringIntCurriedFunction : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner;
            internal StringIntCurriedFunction(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> inner) { this.Inner = inner; }
            public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string value)
            {
                FSharpFunc<int, FSharpFunc<string, string>> next = this.Inner.Invoke(value);
                return new IntStringCurriedWrapper(next);
            }
        }

        /// <summary>
        /// Last stage of the four-argument chain, returning Inner's result for the final string.
        /// </summary>
        internal sealed class StringCaptureWrapper : FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;
            internal StringCaptureWrapper(FSharpFunc<string, string> inner) { this.Inner = inner; }
            public override string Invoke(string value) { return Inner.Invoke(value); }
        }

        /// <summary>
        /// Third stage: applies the string and wraps the last string → string step in
        /// StringCaptureWrapper.
        /// </summary>
        internal sealed class StringPairWrapper : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;
            internal StringPairWrapper(FSharpFunc<string, FSharpFunc<string, string>> inner) { this.Inner = inner; }
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = this.Inner.Invoke(value);
                return new StringCaptureWrapper(next);
            }
        }

        /// <summary>
        /// Second stage: applies the integer and hands the remaining two strings to
        /// StringPairWrapper.
        /// </summary>
        internal sealed class IntStringPairWrapper : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
            internal IntStringPairWrapper(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> inner) { this.Inner = inner; }
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(int value)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = this.Inner.Invoke(value);
                return new StringPairWrapper(next);
            }
        }

        /// <summary>
        /// Entry of a string → int → string → string → string chain, passing through
        /// IntStringPairWrapper, StringPairWrapper and StringCaptureWrapper in turn.
        /// </summary>
        internal sealed class StringIntPairWrapper : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;
            internal StringIntPairWrapper(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> inner) { this.Inner = inner; }
            public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
            {
                FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> next = this.Inner.Invoke(value);
                return new IntStringPairWrapper(next);
            }
        }

        /// <summary>
        /// Last stage of the three-string chain, returning Inner's result for the final string.
        /// </summary>
        internal sealed class StringTailWrapper : FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;
            internal StringTailWrapper(FSharpFunc<string, string> inner) { this.Inner = inner; }
            public override string Invoke(string value) { return Inner.Invoke(value); }
        }

        /// <summary>
        /// Middle stage: applies the second string and wraps the last step in StringTailWrapper.
        /// </summary>
        internal sealed class StringCurriedWrapper : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;
            internal StringCurriedWrapper(FSharpFunc<string, FSharpFunc<string, string>> inner) { this.Inner = inner; }
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = this.Inner.Invoke(value);
                return new StringTailWrapper(next);
            }
        }

        /// <summary>
        /// Entry of a string → string → string → string chain; each application forwards to Inner
        /// and wraps the partial result.
        /// </summary>
        internal sealed class StringCurriedThreeWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
            internal StringCurriedThreeWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) { this.Inner = inner; }
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = this.Inner.Invoke(value);
                return new StringCurriedWrapper(next);
            }
        }

        /// <summary>
        /// Two-argument closure on the F# optimized-closure base, taking a zero-based sheet index
        /// and a tuple (strings, sheet name, top-level placed groups, connector ends); every sheet
        /// built by one instance shares its model, options, paper size, language, captions and
        /// footnotes.
        /// </summary>
        internal sealed class SheetBuilder : OptimizedClosures.FSharpFunc<int, Tuple<List<string>, string, List<GrafcetPlacedGroup>, List<GrafcetConnectorEnd>>, GrafcetSheet>
        {
            public GrafcetSemanticModel model;
            public GrafcetLayoutOptions opts;
            public double widthMm;
            public string paperCode;
            public double heightMm;
            public string lang;
            public Iso7200LocalizedCaptions cap;
            /// <summary>
            /// Passed unchanged into the title spec of every sheet this builder makes.
            /// </summary>
            public FSharpList<string> commonFootnotes;
            internal SheetBuilder(GrafcetSemanticModel model, GrafcetLayoutOptions opts, double widthMm, string paperCode, double heightMm, string lang, Iso7200LocalizedCaptions cap, FSharpList<string> commonFootnotes)
            {
                this.model = model; this.opts = opts; this.widthMm = widthMm; this.paperCode = paperCode; this.heightMm = heightMm; this.lang = lang; this.cap = cap; this.commonFootnotes = commonFootnotes;
            }
            /// <summary>
            /// The tuple is unpacked by position, so its fields must come in the order strings,
            /// name, groups, connector ends.
            /// </summary>
            public override GrafcetSheet Invoke(int idx, Tuple<List<string>, string, List<GrafcetPlacedGroup>, List<GrafcetConnectorEnd>> tupledArg)
            {
                List<string> others = tupledArg.Item1;
                string name = tupledArg.Item2;
                List<GrafcetPlacedGroup> topGroups = tupledArg.Item3;
                List<GrafcetConnectorEnd> connPts = tupledArg.Item4;

                // Sheets are numbered from one: index 0 gives sheet 1 with id "S01" and index 11
                // gives "S12"; %02d only pads, so sheet 100 gets "S100".
                int sheetNum = idx + 1;
                string sheetIdLocal = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("S%02d")).Invoke(sheetNum);

                // Seq.toList copies the current contents, so later changes to the mutable List do
                // not reach the sheet.
                FSharpList<string> others2 = SeqModule.ToList<string>(others);

                // The requested document type goes through Iso7200Metadata.clampDocumentType, with
                // the caption set's default document type as the second argument.
                string docType = Iso7200Metadata.clampDocumentType(opts.documentType, cap.DefaultDocumentType);

                string docId;
                // A null, empty or whitespace drawing number falls back to "GF-" plus the project
                // name, so project "Line3" gives "GF-Line3"; otherwise the drawing number is used
                // as given.
                if (string.IsNullOrWhiteSpace(opts.drawingNo))
                    docId = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("GF-%s")).Invoke(model.projectName);
                else
                    docId = opts.drawingNo;

                // The sheet name fills both the sheet's own name and the title field after the
                // project name, "NTS" is passed as a fixed literal, and the groups and connector
                // ends are copied to F# lists like the strings above.
                return new GrafcetSheet(
                    sheetNum,
                    sheetIdLocal,
                    others2,
                    name,
                    new Iso7200TitleSpec(
                        paperCode,
                        widthMm,
                        heightMm,
                        opts.owner,
                        model.projectName,
                        name,
                        docType,
                        docId,
                        opts.revision,
                        lang,
                        opts.drawnBy,
                        opts.checkedBy,
                        opts.approvedBy,
                        opts.issueDate,
                        "NTS",
                        model.semanticSource,
                        cap.NormativeCitation,
                        opts.sourceHashShort,
                        opts.sealDigestShort,
                        commonFootnotes),
                    SeqModule.ToList<GrafcetPlacedGroup>(topGroups),
                    SeqModule.ToList<GrafcetConnectorEnd>(connPts)
                );
            }
        }

        internal sealed partial class ForwardingStringFunction : FSharpFunc<string, string>
        {
            /// <summary>
            /// Passes each string straight to Inner and returns its result unchanged.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;
            internal ForwardingStringFunction(FSharpFunc<string, string> inner) { this.Inner = inner; }
            public override string Invoke(string value) => this.Inner.Invoke(value);
        }
    }
}
