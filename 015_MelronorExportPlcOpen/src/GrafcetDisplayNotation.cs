/*
 * Renders GRAFCET condition terms as compact display text and sorts out the terms that are
 * boilerplate for a chart category. renderCompactTerm walks a term tree and emits X-prefixed step
 * ids, NOT, edge arrows, time delays, bracketed comparisons, " · " for AND and " + " for OR, using
 * RenderOperand and normCompareOp for parts. The boilerplate checks match step ids and symbols
 * against fixed category names, and those gates also appear in the banner text. PruneKnownTerms
 * uses rendered text as the identity of a term, so it only matches terms that render identically.
 * cleanDesignSymbol and normalizeCrossChartStepId tidy symbols and step ids for display.
 */
using System;
using System.Globalization;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen
{
    public static partial class GrafcetDisplayNotation
    {
        internal static CultureInfo InvariantCulture => ExportConstants.GrafcetComparers2.InvariantCulture;

        /// <summary>
        /// Trims, then maps ASCII operators to math glyphs, e.g. " &lt;&gt; " gives "≠"; any other
        /// operator, such as "&lt;", comes back trimmed but otherwise unchanged.
        /// </summary>
        internal static string normCompareOp(string op)
        {
            var o = op.Trim();
            if (string.Equals(o, "==", StringComparison.Ordinal) || string.Equals(o, "=", StringComparison.Ordinal)) return "=";
            if (string.Equals(o, "!=", StringComparison.Ordinal) || string.Equals(o, "<>", StringComparison.Ordinal)) return "≠";
            if (string.Equals(o, "<=", StringComparison.Ordinal)) return "≤";
            if (string.Equals(o, ">=", StringComparison.Ordinal)) return "≥";
            return o;
        }

        /// <summary>
        /// Parenthesises an AND or OR of two or more members so an edge or delay covers the whole
        /// group, e.g. a rising edge over AND(a, b) renders "↑(a · b)"; single-member lists render
        /// bare.
        /// </summary>
        internal static string RenderOperand(GrafcetTerm operand) {
            if (operand is GrafcetTerm.GtAnd andT && andT.item.Length > 1) return "(" + renderCompactTerm(GrafcetTerm.NewGtAnd(andT.item)) + ")";
            if (operand is GrafcetTerm.GtOr orT && orT.item.Length > 1) return "(" + renderCompactTerm(GrafcetTerm.NewGtOr(orT.item)) + ")";
            return renderCompactTerm(operand); }

        public static string renderCompactTerm(GrafcetTerm term)
        {
            // The loop handles one-member AND/OR lists by reassigning term to the sole member and
            // restarting, instead of recursing.
            while (true) {
                if (term.IsGtConstTrue) return "= 1"; if (term.IsGtConstFalse) return "= 0";
                if (term is GrafcetTerm.GtStepVar sv) return "X" + sv._stepId;
                if (term is GrafcetTerm.GtBoolVar bv) return bv._symbol;
                if (term is GrafcetTerm.GtNot notT) {
                    var inner = notT.item;
                    // Negated plain variables render without parentheses; any other negated term
                    // is wrapped, e.g. "NOT (a · b)".
                    if (inner is GrafcetTerm.GtStepVar isv) return "NOT X" + isv._stepId;
                    if (inner is GrafcetTerm.GtBoolVar ibv) return "NOT " + ibv._symbol;
                    return "NOT (" + renderCompactTerm(inner) + ")";
                }
                if (term is GrafcetTerm.GtRisingEdge re) return "↑" + RenderOperand(re.item);
                if (term is GrafcetTerm.GtFallingEdge fe) return "↓" + RenderOperand(fe.item);
                if (term is GrafcetTerm.GtTimeDelay td) {
                    // With a reset delay, delay 500, condition a and reset 200 render
                    // "500ms/a/200ms".
                    if (td._resetDelayMsOpt != null) { var rd = td._resetDelayMsOpt.Value; return $"{td._delayMs}ms/{RenderOperand(td._condition)}/{rd}ms"; }
                    return $"{td._delayMs}ms/{RenderOperand(td._condition)}";
                }
                // For example lhs "T1", op ">=", rhs "5" render "[T1 ≥ 5]".
                if (term is GrafcetTerm.GtNumericCompare nc) return $"[{nc._lhsText} {normCompareOp(nc._op)} {nc._rhsText}]";
                // A null tail means an empty list, so an empty AND renders "= 1"; two or more
                // members are joined with " · ", parenthesising multi-member ORs.
                if (term is GrafcetTerm.GtAnd andT) { if (andT.item.TailOrNull == null) return "= 1"; if (andT.item.TailOrNull.TailOrNull != null) return string.Join(" · ", andT.item.Select(m => m is GrafcetTerm.GtOr mo && mo.item.Length > 1 ? "(" + renderCompactTerm(m) + ")" : renderCompactTerm(m))); term = andT.item.HeadOrDefault; continue; }
                // An empty OR renders "= 0"; OR members are joined without extra parentheses.
                if (term is GrafcetTerm.GtOr orT) { if (orT.item.TailOrNull == null) return "= 0"; if (orT.item.TailOrNull.TailOrNull != null) return string.Join(" + ", orT.item.Select(renderCompactTerm)); term = orT.item.HeadOrDefault; continue; }
                // Any term kind not handled above falls back to "= 1".
                return "= 1";
            }
        }

        /// <summary>
        /// Flattens nested ANDs into one list and drops constant-true members, e.g. AND(a, AND(b,
        /// TRUE)) gives [a; b]; a lone TRUE gives an empty list and a non-AND term gives a
        /// one-element list.
        /// </summary>
        internal static FSharpList<GrafcetTerm> flattenAnd(GrafcetTerm t) {
            if (t.IsGtConstTrue) return FSharpList<GrafcetTerm>.Empty;
            if (t is GrafcetTerm.GtAnd a) return ListModule.Collect(FSharpFunc<GrafcetTerm, FSharpList<GrafcetTerm>>.FromConverter(flattenAnd), a.item);
            return FSharpList<GrafcetTerm>.Cons(t, FSharpList<GrafcetTerm>.Empty);
        }

        /// <summary>
        /// Returns true when a term repeats the gate implied by its category: step 40 in
        /// ACTIVE_FLOW or MACRO_EXPANSION, step 20 in ORIGIN_FLOW, an OR of exactly steps 20 and 40
        /// in PASSIVE_FLOW, and NOT of step 50, step 99 or HMI_PB_ESTOP in any category.
        /// </summary>
        internal static bool IsCategoryBoilerplate(string category, GrafcetTerm term, Unit unitVar)
        {
            if (term is GrafcetTerm.GtStepVar sv) {
                if (string.Equals(sv._stepId, "40", StringComparison.Ordinal) && (string.Equals(category, "ACTIVE_FLOW", StringComparison.Ordinal) || string.Equals(category, "MACRO_EXPANSION", StringComparison.Ordinal))) return true;
                if (string.Equals(sv._stepId, "20", StringComparison.Ordinal) && string.Equals(category, "ORIGIN_FLOW", StringComparison.Ordinal)) return true;
            }
            // The tail checks require exactly two OR members, and both orders 20/40 and 40/20 are
            // accepted; a third member makes the OR count as real logic.
            if (term is GrafcetTerm.GtOr or2 && or2.item.TailOrNull != null) { var lst = or2.item; if (lst.HeadOrDefault is GrafcetTerm.GtStepVar hsv) { if (string.Equals(hsv._stepId, "20", StringComparison.Ordinal) && lst.TailOrNull.TailOrNull != null) { var rest = lst.TailOrNull; if (rest.HeadOrDefault is GrafcetTerm.GtStepVar rsv && string.Equals(rsv._stepId, "40", StringComparison.Ordinal) && rest.TailOrNull.TailOrNull == null && string.Equals(category, "PASSIVE_FLOW", StringComparison.Ordinal)) return true; } if (string.Equals(hsv._stepId, "40", StringComparison.Ordinal) && lst.TailOrNull.TailOrNull != null) { var rest = lst.TailOrNull; if (rest.HeadOrDefault is GrafcetTerm.GtStepVar rsv && string.Equals(rsv._stepId, "20", StringComparison.Ordinal) && rest.TailOrNull.TailOrNull == null && string.Equals(category, "PASSIVE_FLOW", StringComparison.Ordinal)) return true; } } }
            if (term is GrafcetTerm.GtNot notT) { var inner = notT.item; if (inner is GrafcetTerm.GtStepVar ish && (string.Equals(ish._stepId, "50", StringComparison.Ordinal) || string.Equals(ish._stepId, "99", StringComparison.Ordinal))) return true; if (inner is GrafcetTerm.GtBoolVar ibv && string.Equals(ibv._symbol, "HMI_PB_ESTOP", StringComparison.Ordinal)) return true; }
            return false;
        }

        /// <summary>
        /// OPERATING_MODES never counts as boilerplate here, so NOT X50 stays visible on the mode
        /// chart.
        /// </summary>
        [CompilationArgumentCounts(new[] { 1, 1 })]
        internal static bool isChartModeBoilerplate(string category, GrafcetTerm term) => !string.Equals(category, "OPERATING_MODES", StringComparison.Ordinal) && IsCategoryBoilerplate(category, term, null);

        /// <summary>
        /// Banner text per category; unknown categories get an empty string.
        /// </summary>
        public static string chartGovernanceBannerSuffix(GrafcetPartialChart chart) => chart.categoryValue switch { "OPERATING_MODES" => "Zone 1 Master Mode & Forcing Hierarchy", "ORIGIN_FLOW" => "Mode: X20(HOMING) · Gate: NOT(X50+X99+ESTOP)", "ACTIVE_FLOW" => "Mode: X40(AUTO) · Gate: NOT(X50+X99+ESTOP)", "PASSIVE_FLOW" => "Gate: (X20+X40) · NOT(X50+X99+ESTOP)", "MACRO_EXPANSION" => "Gate: X40 · NOT(X50+X99+ESTOP)", _ => "" };

        [CompilationArgumentCounts(new[] { 1, 1 })]
        internal static string cleanDesignSymbol(GrafcetPartialChart chart, string sym) {
            if (!sym.StartsWith("API_", StringComparison.Ordinal)) return sym;
            var rel = chart.systemNameOptValue != null && !string.IsNullOrWhiteSpace(chart.systemNameOptValue.Value) ? sym.StartsWith("API_" + chart.systemNameOptValue.Value.Replace(" ", "_").Replace(".", "_") + "_", StringComparison.Ordinal) ? sym[(4 + chart.systemNameOptValue.Value.Replace(" ", "_").Replace(".", "_").Length + 1) ..] : sym[4..] : sym[4..];
            if (rel.EndsWith("_CMD_IN", StringComparison.Ordinal)) return rel[..(rel.Length - 7)] + "_CMD";
            if (rel.EndsWith("_IN", StringComparison.Ordinal)) return rel[..(rel.Length - 3)];
            return rel;
        }

        [CompilationArgumentCounts(new[] { 1, 1 })]
        internal static FSharpOption<string> normalizeCrossChartStepId(FSharpSet<string> chartStepIds, string sid) {
            if (string.Equals(sid, "20", StringComparison.Ordinal) || string.Equals(sid, "40", StringComparison.Ordinal) || string.Equals(sid, "50", StringComparison.Ordinal) || string.Equals(sid, "99", StringComparison.Ordinal)) return null;
            if (sid.StartsWith("S", StringComparison.Ordinal) || sid.StartsWith("E", StringComparison.Ordinal)) return null;
            if (SetModule.Contains(sid, chartStepIds)) return null;
            // Non-numeric ids fail TryParse and skip the range check.
            if (int.TryParse(sid, NumberStyles.Integer, InvariantCulture, out var n) && n >= 9000) return null;
            return FSharpOption<string>.Some(sid);
        }

        [CompilationArgumentCounts(new[] { 1, 1 })]
        internal static bool isInternalBoilerplateOrPrioWallAst(string category, GrafcetTerm term)
        {
            while (true) {
                if (term is GrafcetTerm.GtStepVar) { if (!string.Equals(category, "OPERATING_MODES", StringComparison.Ordinal)) return true; return false; }
                // Symbols with an IO address, or with a "variable." or "token." prefix, are never
                // internal here.
                if (term is GrafcetTerm.GtBoolVar bv && bv._ioAddressOpt == null) { var s = bv._symbol; if (!s.StartsWith("variable.", StringComparison.Ordinal) && !s.StartsWith("token.", StringComparison.Ordinal) && (string.Equals(s, "HMI_PB_ESTOP", StringComparison.Ordinal) || string.Equals(s, "ANY_ACTIVE_TOKEN", StringComparison.Ordinal) || s.StartsWith("API_", StringComparison.Ordinal) || (s.StartsWith("C_M", StringComparison.Ordinal) && s.EndsWith("_req", StringComparison.Ordinal)) || (s.StartsWith("CALL_", StringComparison.Ordinal) && s.EndsWith("_DONE", StringComparison.Ordinal)) || s.StartsWith("U_e", StringComparison.Ordinal))) return true; return false; }
                if (term is GrafcetTerm.GtNumericCompare nc) { var tok = nc._lhsText; if (tok.StartsWith("tok_", StringComparison.Ordinal) || (tok.StartsWith("Z", StringComparison.Ordinal) && tok.EndsWith("_cnt", StringComparison.Ordinal))) return true; return false; }
                // The whole NOT is passed to isChartModeBoilerplate so negated gates match;
                // otherwise the NOT is unwrapped, so NOT of a step variable outside
                // OPERATING_MODES is still caught on the next pass.
                if (term is GrafcetTerm.GtNot notT) { var inner = notT.item; if (isChartModeBoilerplate(category, term)) return true; term = inner; continue; }
                if (term is GrafcetTerm.GtAnd a) return ListModule.Exists(FSharpFunc<GrafcetTerm, bool>.FromConverter(ti => isInternalBoilerplateOrPrioWallAst(category, ti)), a.item);
                return false;
            }
        }

        /// <summary>
        /// Treats any term whose rendering is in posKeys as already satisfied and returns None when
        /// nothing remains. ANDs drop such members and unwrap a single survivor, e.g. with {"X40"},
        /// AND(X40, a) gives Some a.
        /// </summary>
        internal static FSharpOption<GrafcetTerm> PruneKnownTerms(FSharpSet<string> posKeys, GrafcetTerm t) {
            FSharpFunc<GrafcetTerm, FSharpOption<GrafcetTerm>> simplChild = FSharpFunc<GrafcetTerm, FSharpOption<GrafcetTerm>>.FromConverter(ch => { if (SetModule.Contains(renderCompactTerm(ch), posKeys)) return null; return GrafcetDisplayNotation.PruneKnownTerms(posKeys, ch); });
            if (SetModule.Contains(renderCompactTerm(t), posKeys)) return null;
            if (t is GrafcetTerm.GtAnd a) { var parts = ListModule.Choose(simplChild, a.item); if (parts.TailOrNull == null) return null; if (parts.TailOrNull.TailOrNull == null) return FSharpOption<GrafcetTerm>.Some(parts.HeadOrDefault); return FSharpOption<GrafcetTerm>.Some(GrafcetTerm.NewGtAnd(parts)); }
            // An OR is satisfied once any member prunes to None, e.g. OR(X40, a) gives None;
            // otherwise members are de-duplicated by rendering and a single survivor is unwrapped.
            if (t is GrafcetTerm.GtOr o) { var sds = o.item; var mapped = ListModule.Map(simplChild, sds); if (ListModule.Exists(FSharpFunc<FSharpOption<GrafcetTerm>, bool>.FromConverter(x => x == null), mapped)) return null; var unique = ListModule.DistinctBy(FSharpFunc<GrafcetTerm, string>.FromConverter(x => renderCompactTerm(x)), ListModule.Choose(FSharpFunc<FSharpOption<GrafcetTerm>, FSharpOption<GrafcetTerm>>.FromConverter(x => x), mapped)); if (unique.TailOrNull == null) return null; if (unique.TailOrNull.TailOrNull == null) return FSharpOption<GrafcetTerm>.Some(unique.HeadOrDefault); return FSharpOption<GrafcetTerm>.Some(GrafcetTerm.NewGtOr(unique)); }
            return FSharpOption<GrafcetTerm>.Some(t);
        }
    }
}
