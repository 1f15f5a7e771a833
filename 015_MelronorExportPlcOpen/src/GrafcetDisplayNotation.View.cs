using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen;

public static partial class GrafcetDisplayNotation
{
    /// <summary>
    /// The term as the view shows it: a reference to another chart's step stays, internal wiring
    /// (isInternalBoilerplateOrPrioWallAst) is left out, AND/OR keep the members that are left, and
    /// API symbols are shortened by cleanDesignSymbol. None when nothing is left.
    /// </summary>
    internal static FSharpOption<GrafcetTerm> cleanDesignTerm(GrafcetPartialChart chart, FSharpSet<string> chartStepIds, GrafcetTerm term)
    {
        if (term is GrafcetTerm.GtStepVar sv && normalizeCrossChartStepId(chartStepIds, sv._stepId) != null) return FSharpOption<GrafcetTerm>.Some(term);
        if (term is GrafcetTerm.GtAnd || term is GrafcetTerm.GtOr)
        {
            bool isAnd = term is GrafcetTerm.GtAnd;
            FSharpList<GrafcetTerm> parts = ListModule.Choose(new TermCleaner(chart, chartStepIds), isAnd ? ((GrafcetTerm.GtAnd)term).item : ((GrafcetTerm.GtOr)term).item);
            if (parts.IsEmpty) return null;
            if (parts.Tail.IsEmpty) return FSharpOption<GrafcetTerm>.Some(parts.Head);
            return FSharpOption<GrafcetTerm>.Some(isAnd ? GrafcetTerm.NewGtAnd(parts) : GrafcetTerm.NewGtOr(parts));
        }
        if (isInternalBoilerplateOrPrioWallAst(chart.categoryValue, term)) return null;
        if (term is GrafcetTerm.GtBoolVar bv) return FSharpOption<GrafcetTerm>.Some(GrafcetTerm.NewGtBoolVar(cleanDesignSymbol(chart, bv._symbol), bv._ioAddressOpt));
        if (term is GrafcetTerm.GtNot n)
        {
            FSharpOption<GrafcetTerm> inner = cleanDesignTerm(chart, chartStepIds, n.item);
            return inner == null ? null : FSharpOption<GrafcetTerm>.Some(GrafcetTerm.NewGtNot(inner.Value));
        }
        return FSharpOption<GrafcetTerm>.Some(term);
    }

    internal static FSharpSet<string> chartStepIdSet(GrafcetPartialChart chart) =>
        SetModule.OfList(ListModule.Map(FSharpFunc<GrafcetStep, string>.FromConverter(s => s.stepId), chart.stepsValue));

    /// <summary>The transition's receptivity, cleaned for the chart; "= 1" when nothing is left.</summary>
    internal static string formatReceptivityForView(GrafcetPartialChart chart, GrafcetTransition tr)
    {
        FSharpOption<GrafcetTerm> cleaned = cleanDesignTerm(chart, chartStepIdSet(chart), tr.receptivityValue);
        return renderCompactTerm(cleaned == null ? GrafcetTerm.GtConstTrue : cleaned.Value);
    }

    /// <summary>
    /// The qualifier shown over an action box: the assignation condition of a continuous action
    /// (None when it is always true), ↑X/↓X of the step for a stored action on activation or
    /// deactivation, the event of a stored action on event; a forcing order has none.
    /// </summary>
    internal static FSharpOption<string> formatActionHeaderForView(GrafcetPartialChart chart, string stepId, GrafcetActionKind kind)
    {
        switch (kind)
        {
            case GrafcetActionKind.ContinuousAction c:
                FSharpOption<GrafcetTerm> cond = cleanDesignTerm(chart, chartStepIdSet(chart), c.assignationCondition);
                return cond == null || cond.Value.IsGtConstTrue ? null : FSharpOption<string>.Some(renderCompactTerm(cond.Value));
            case GrafcetActionKind.StoredOnActivation:
                return FSharpOption<string>.Some("↑X" + stepId);
            case GrafcetActionKind.StoredOnDeactivation:
                return FSharpOption<string>.Some("↓X" + stepId);
            case GrafcetActionKind.StoredOnEvent e:
                return FSharpOption<string>.Some(renderCompactTerm(e.eventTerm));
            default:
                return null;
        }
    }

    /// <summary>
    /// A chart as the design view shows it: macro steps are labelled with their target
    /// (formatMacroTargetWithAddr) and each receptivity goes through ResolveSourceTransitionTerm.
    /// </summary>
    internal static GrafcetPartialChart RenderChartWithMacroTargets(string normLang, Dictionary<string, Tuple<FSharpOption<string>, string>> finishStepInfoById, Dictionary<string, Tuple<FSharpOption<string>, FSharpOption<int>, GrafcetTerm>> macroInfoByStepId, FSharpFunc<GrafcetStep, string> formatMacroTargetWithAddr, GrafcetPartialChart chart)
    {
        FSharpSet<string> localIds = chartStepIdSet(chart);
        FSharpList<GrafcetStep> steps = ListModule.Map(FSharpFunc<GrafcetStep, GrafcetStep>.FromConverter(s => !macroInfoByStepId.ContainsKey(s.stepId) ? s
            : new GrafcetStep(s.stepId, s.chartId, s.kind, s.role, s.ownerWorkIdOpt, s.ownerWorkUidOpt, s.ownerCallIdOpt, formatMacroTargetWithAddr.Invoke(s), s.quotedComments, s.actions, s.hmiStateCodeOpt, s.gemmaCodeOpt, s.sourceLineOpt, s.plcStLineSpanOpt, s.aasScdPath, s.internalElementId, s.plcopenSfc)), chart.stepsValue);
        FSharpList<GrafcetTransition> transitions = ListModule.Map(FSharpFunc<GrafcetTransition, GrafcetTransition>.FromConverter(t =>
            new GrafcetTransition(t.transitionIdValue, t.chartIdValue, t.topologyValue, t.fromStepsValue, t.toStepsValue, ResolveSourceTransitionTerm(normLang, finishStepInfoById, chart, localIds, t.topologyValue, t.notes, t.receptivityValue), t.actionsValue, t.isLoopBackValue, t.priorityOptValue, t.edgeUidOptValue, t.edgeIndexOptValue, t.workUidOptValue, t.notes, t.aasScdPath, t.internalElementId, t.plcopenSfc)), chart.transitionsValue);
        return new GrafcetPartialChart(chart.chartIdValue, chart.titleValue, chart.categoryValue, chart.systemNameOptValue, chart.systemKindOptValue, chart.flowNameOptValue, chart.enclosedByStepIdOptValue, steps, transitions, chart.bookkeepingVarsValue);
    }
}
