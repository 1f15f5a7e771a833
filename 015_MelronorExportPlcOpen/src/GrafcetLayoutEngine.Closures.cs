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
}
