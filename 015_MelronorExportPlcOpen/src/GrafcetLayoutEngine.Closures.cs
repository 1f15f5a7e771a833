using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen;

public static partial class GrafcetLayoutEngine
{
    /// <summary>
    /// Flushes the pending line of wrapParagraph: a non-empty builder becomes one line and is
    /// cleared; an empty one adds nothing.
    /// </summary>
    internal static void Commit(List<string> lines, StringBuilder current, Unit unitVar0)
    {
        if (current.Length > 0)
        {
            lines.Add(current.ToString());
            current.Clear();
        }
    }

    /// <summary>Wraps one paragraph of wrapTextNoTruncate at the given font size and width.</summary>
    [Serializable]
    internal sealed class LineWrapper : FSharpFunc<string, FSharpList<string>>
    {
        public double fontSizeMm;
        public double safe;

        [DebuggerNonUserCode]
        internal LineWrapper(double fontSizeMm, double safe)
        {
            this.fontSizeMm = fontSizeMm;
            this.safe = safe;
        }

        public override FSharpList<string> Invoke(string para)
        {
            return wrapParagraph(fontSizeMm, safe, para, null);
        }
    }

    /// <summary>Ordinal equality with the chart id a sheet is checked for.</summary>
    [Serializable]
    internal sealed class ChartIdMatcher : FSharpFunc<string, bool>
    {
        public string chartId;

        [DebuggerNonUserCode]
        internal ChartIdMatcher(string chartId)
        {
            this.chartId = chartId;
        }

        public override bool Invoke(string id)
        {
            return string.Equals(chartId, id);
        }
    }

    /// <summary>True for a step id that is a key of parallelMacroStepToGoing (a step inside a parallel macro region).</summary>
    [Serializable]
    internal sealed class MacroStepGoingKeyTest : FSharpFunc<string, bool>
    {
        public Dictionary<string, string> parallelMacroStepToGoing;

        [DebuggerNonUserCode]
        internal MacroStepGoingKeyTest(Dictionary<string, string> parallelMacroStepToGoing)
        {
            this.parallelMacroStepToGoing = parallelMacroStepToGoing;
        }

        public override bool Invoke(string sid)
        {
            return parallelMacroStepToGoing.ContainsKey(sid);
        }
    }

    /// <summary>True for a going step that opens a parallel macro span.</summary>
    [Serializable]
    internal sealed class GoingHasParallelSpan : FSharpFunc<string, bool>
    {
        public Dictionary<string, Tuple<string, string, string>> parallelMacroSpanByGoing;

        [DebuggerNonUserCode]
        internal GoingHasParallelSpan(Dictionary<string, Tuple<string, string, string>> parallelMacroSpanByGoing)
        {
            this.parallelMacroSpanByGoing = parallelMacroSpanByGoing;
        }

        public override bool Invoke(string sid)
        {
            return parallelMacroSpanByGoing.ContainsKey(sid);
        }
    }

    /// <summary>Keeps the I/O rows whose direction (DI, AI, DO, AO) is in the chosen set.</summary>
    [Serializable]
    internal sealed class DirectionSetFilter : FSharpFunc<GrafcetIoRow, bool>
    {
        public FSharpSet<string> directions;

        [DebuggerNonUserCode]
        internal DirectionSetFilter(FSharpSet<string> directions)
        {
            this.directions = directions;
        }

        public override bool Invoke(GrafcetIoRow r)
        {
            return SetModule.Contains(r.directionValue, directions);
        }
    }

    /// <summary>
    /// True when sid is the lowest-indexed (by stepIndexMap) of the transition's target steps;
    /// targets missing from the map are skipped.
    /// </summary>
    [Serializable]
    internal sealed class LowestIndexedTargetMatcher : FSharpFunc<GrafcetTransition, bool>
    {
        public FSharpMap<string, int> stepIndexMap;
        public string sid;

        [DebuggerNonUserCode]
        internal LowestIndexedTargetMatcher(FSharpMap<string, int> stepIndexMap, string sid)
        {
            this.stepIndexMap = stepIndexMap;
            this.sid = sid;
        }

        public override bool Invoke(GrafcetTransition t)
        {
            string best = null;
            int bestIdx = int.MaxValue;
            foreach (string s in t.toStepsValue)
            {
                if (stepIndexMap.TryGetValue(s, out int i) && i < bestIdx) { best = s; bestIdx = i; }
            }
            return string.Equals(best, sid);
        }
    }

    /// <summary>
    /// True when sid is the highest-indexed (by stepIndexMap) of the transition's source steps;
    /// sources missing from the map are skipped.
    /// </summary>
    [Serializable]
    internal sealed class HighestIndexedSourceMatcher : FSharpFunc<GrafcetTransition, bool>
    {
        public FSharpMap<string, int> stepIndexMap;
        public string sid;

        [DebuggerNonUserCode]
        internal HighestIndexedSourceMatcher(FSharpMap<string, int> stepIndexMap, string sid)
        {
            this.stepIndexMap = stepIndexMap;
            this.sid = sid;
        }

        public override bool Invoke(GrafcetTransition t)
        {
            string best = null;
            int bestIdx = int.MinValue;
            foreach (string s in t.fromStepsValue)
            {
                if (stepIndexMap.TryGetValue(s, out int i) && i > bestIdx) { best = s; bestIdx = i; }
            }
            return string.Equals(best, sid);
        }
    }

    /// <summary>True for a transition that names no step on either side.</summary>
    [Serializable]
    internal sealed class TransitionRangeValidator : FSharpFunc<GrafcetTransition, bool>
    {
        internal static readonly TransitionRangeValidator UnconnectedTransitionTestInstance = new TransitionRangeValidator();

        public override bool Invoke(GrafcetTransition t)
        {
            return t.fromStepsValue.IsEmpty && t.toStepsValue.IsEmpty;
        }
    }

    /// <summary>True for an action that references nothing (no text naming its target).</summary>
    [Serializable]
    internal sealed class ActionValidator : FSharpFunc<GrafcetAction, bool>
    {
        internal static readonly ActionValidator ActionWithoutReferenceTestInstance = new ActionValidator();

        public override bool Invoke(GrafcetAction a)
        {
            return a.text == null || string.IsNullOrWhiteSpace(a.text.Value);
        }
    }

    /// <summary>True for a transition that leaves the step and leads back to it.</summary>
    [Serializable]
    internal sealed class StepLoopTransitionMatcher : FSharpFunc<GrafcetTransition, bool>
    {
        public GrafcetStep st;

        [DebuggerNonUserCode]
        internal StepLoopTransitionMatcher(GrafcetStep st)
        {
            this.st = st;
        }

        public override bool Invoke(GrafcetTransition t)
        {
            return listContainsString(st.stepId, st.stepId, t.fromStepsValue) && listContainsString(st.stepId, st.stepId, t.toStepsValue);
        }
    }

    /// <summary>
    /// False only for a transition that leaves the step for somewhere else; a transition that does
    /// not leave the step, or loops back to it, passes (isTrivialLoopStep takes ForAll of it).
    /// </summary>
    [Serializable]
    internal sealed class StepExitTransitionMatcher : FSharpFunc<GrafcetTransition, bool>
    {
        public GrafcetStep st;

        [DebuggerNonUserCode]
        internal StepExitTransitionMatcher(GrafcetStep st)
        {
            this.st = st;
        }

        public override bool Invoke(GrafcetTransition t)
        {
            return !listContainsString(st.stepId, st.stepId, t.fromStepsValue) || listContainsString(st.stepId, st.stepId, t.toStepsValue);
        }
    }
}
