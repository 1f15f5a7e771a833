using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen;

public static partial class GrafcetDisplayNotation
{
    /// <summary>Choose step of GetGoingStepActions: each action goes through AdjustQualifiedAction with the step stem.</summary>
    [Serializable]
    internal sealed class StepActionFilter : FSharpFunc<GrafcetAction, FSharpOption<GrafcetAction>>
    {
        public string stem;

        [DebuggerNonUserCode]
        internal StepActionFilter(string stem)
        {
            this.stem = stem;
        }

        public override FSharpOption<GrafcetAction> Invoke(GrafcetAction act)
        {
            return AdjustQualifiedAction(stem, act, null);
        }
    }

    /// <summary>Maps a step reference to the work whose finish step it is; anything else gives None.</summary>
    [Serializable]
    internal sealed class FinishStepWorkIdLookup : FSharpFunc<GrafcetTerm, FSharpOption<string>>
    {
        public Dictionary<string, string> finishStepToWorkId;

        [DebuggerNonUserCode]
        internal FinishStepWorkIdLookup(Dictionary<string, string> finishStepToWorkId)
        {
            this.finishStepToWorkId = finishStepToWorkId;
        }

        public override FSharpOption<string> Invoke(GrafcetTerm t)
        {
            if (t is GrafcetTerm.GtStepVar sv && finishStepToWorkId.TryGetValue(sv._stepId, out string workId))
            {
                return FSharpOption<string>.Some(workId);
            }
            return null;
        }
    }

    /// <summary>The recursive call of ComputeStepLevel with the visiting set bound first.</summary>
    [Serializable]
    internal sealed class LevelClosure : FSharpFunc<FSharpSet<string>, FSharpFunc<string, int>>
    {
        public Dictionary<string, HashSet<string>> forwardPreds;
        public Dictionary<string, int> topoLevel;

        [DebuggerNonUserCode]
        internal LevelClosure(Dictionary<string, HashSet<string>> forwardPreds, Dictionary<string, int> topoLevel)
        {
            this.forwardPreds = forwardPreds;
            this.topoLevel = topoLevel;
        }

        public override FSharpFunc<string, int> Invoke(FSharpSet<string> visiting)
        {
            Dictionary<string, HashSet<string>> preds = forwardPreds;
            Dictionary<string, int> levels = topoLevel;
            return FSharpFunc<string, int>.FromConverter(wid => ComputeStepLevel(preds, levels, visiting, wid));
        }
    }

    /// <summary>The recursive call of ComputeMacroLevel with the visited set bound first.</summary>
    [Serializable]
    internal sealed class MacroLevelClosure : FSharpFunc<FSharpSet<string>, FSharpFunc<string, int>>
    {
        public Dictionary<string, FSharpList<string>> mPreds;
        public Dictionary<string, int> mLevel;

        [DebuggerNonUserCode]
        internal MacroLevelClosure(Dictionary<string, FSharpList<string>> mPreds, Dictionary<string, int> mLevel)
        {
            this.mPreds = mPreds;
            this.mLevel = mLevel;
        }

        public override FSharpFunc<string, int> Invoke(FSharpSet<string> vis)
        {
            Dictionary<string, FSharpList<string>> preds = mPreds;
            Dictionary<string, int> levels = mLevel;
            return FSharpFunc<string, int>.FromConverter(mid => ComputeMacroLevel(preds, levels, vis, mid));
        }
    }

    /// <summary>Transition comment that is just "start" (any case, surrounding blanks ignored).</summary>
    [Serializable]
    internal sealed class PureStartCommentPredicate : FSharpFunc<string, bool>
    {
        internal static readonly PureStartCommentPredicate Instance = new PureStartCommentPredicate();

        public override bool Invoke(string c) => string.Equals(c.Trim(), "start", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Transition comment that asks for an automatic start ("AUTO_START" or "auto start", any case).</summary>
    [Serializable]
    internal sealed class AutoStartCommentTests : FSharpFunc<string, bool>
    {
        internal static readonly AutoStartCommentTests Instance = new AutoStartCommentTests();

        public override bool Invoke(string c) => c.Replace('_', ' ').Contains("auto start", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Transition comment that names an API.</summary>
    [Serializable]
    internal sealed class ApiCommentPredicate : FSharpFunc<string, bool>
    {
        internal static readonly ApiCommentPredicate Instance = new ApiCommentPredicate();

        public override bool Invoke(string c) => c.Contains("API", StringComparison.Ordinal);
    }

    /// <summary>Transition comment that speaks of homing (any case).</summary>
    [Serializable]
    internal sealed class HomingCommentTests : FSharpFunc<string, bool>
    {
        internal static readonly HomingCommentTests Instance = new HomingCommentTests();

        public override bool Invoke(string c) => c.Contains("homing", StringComparison.OrdinalIgnoreCase);
    }
}
