/*
 * Turns a list of decoded rungs into one standalone SVG ladder diagram. build walks the rungs top
 * to bottom with a single row cursor. Each rung may take a comment bar row, gets an "L" number,
 * and is then drawn as a coil rung through the element renderer or as an FB box through SvgFbBox,
 * which also reports the rows it used. The column count is fixed by computeColsTest before
 * drawing; the rails and the outer svg element are written last, once the total row count is
 * known. The public build variants differ only in the label mode and name map handed to the
 * renderer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Melronor.PlcReverse.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Patterns
{
/// <summary>
/// Shared static tables for tag-name handling: reserved words, pairs of opposite action words, and
/// regular expressions for signal, suffix and timer text.
/// </summary>
internal static class TagNormalizer {
    /// <summary>
    /// Set matched ignoring case, so "Reset" and "RESET" are both members; it mixes keywords, type
    /// names, boolean and logic words, and short time units such as "ms", "s" and "h".
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly global::System.Collections.Generic.HashSet<string> ReservedWords = new global::System.Collections.Generic.HashSet<string>(global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("project", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("system", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("active", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("passive", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("flow", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("work", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("api", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("observe", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("variable", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("product", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("input", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("output", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("when", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("while", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("skip", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("interlock", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("contact", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("action", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("sensing", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("normal", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("pulse", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("latch", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("virtual", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("no", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("nc", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("finished", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("command", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("reset", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("reuse", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("completed", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("drop", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("clone", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("exit", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("true", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("false", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("bool", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("int32", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("float32", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("string", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("and", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("or", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("not", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("xor", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("mod", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("in", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("at", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("on", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("off", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("ms", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("s", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("m", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("h", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("using", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("import", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("namespace", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("origin", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("writable", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("min", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("max", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("rearm", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("token", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("release", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("safe", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("rise", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("fall", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty))))))))))))))))))))))))))))))))))))))))))))))))))))))))))))))))), global::System.StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Matches any run of one or more underscores, such as the "___" in "A___B".
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly global::System.Text.RegularExpressions.Regex UnderscoreRun = new global::System.Text.RegularExpressions.Regex("_+", global::System.Text.RegularExpressions.RegexOptions.Compiled);
    /// <summary>
    /// Case-insensitive whole-string match with four groups: the shortest possible prefix, SOL or
    /// WRS, a position token (an ordinal such as 1ST, or the shortest run of letters, digits,
    /// Hangul syllables or underscores) and an optional direction or state suffix. For
    /// "CYL1_SOL_1ST_ADV" the groups are "CYL1", "SOL", "1ST" and "ADV".
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly global::System.Text.RegularExpressions.Regex SignalTagPattern = new global::System.Text.RegularExpressions.Regex("^(.+?)_(SOL|WRS)_(1ST|2ND|3RD|4TH|[A-Za-z0-9가-힣_]+?)(?:_(ADV|RET|FWD|BWD|OPEN|CLOSE|UP|DN|DOWN|CLP|UNCLP|CLAMP|UNCLAMP|ON|OFF|START|STOP|LS|OK))?$", (global::System.Text.RegularExpressions.RegexOptions)(global::System.Text.RegularExpressions.RegexOptions.Compiled | global::System.Text.RegularExpressions.RegexOptions.IgnoreCase));
    /// <summary>
    /// Pairs of opposite words in English and Korean. Some words occur in more than one pair: UP
    /// pairs with both DOWN and DN, and STOP with START, RUN and DRV, so an opposite looked up from
    /// those words is not unique.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly global::System.Tuple<string, string>[] TagTranslationPairs = new global::System.Tuple<string, string>[] { new global::System.Tuple<string, string>("ADV", "RET"), new global::System.Tuple<string, string>("FWD", "BWD"), new global::System.Tuple<string, string>("EXT", "RTR"), new global::System.Tuple<string, string>("OPEN", "CLOSE"), new global::System.Tuple<string, string>("UP", "DOWN"), new global::System.Tuple<string, string>("UP", "DN"), new global::System.Tuple<string, string>("RISE", "FALL"), new global::System.Tuple<string, string>("CLP", "UNCLP"), new global::System.Tuple<string, string>("CLAMP", "UNCLAMP"), new global::System.Tuple<string, string>("PUSH", "PULL"), new global::System.Tuple<string, string>("INSERT", "EJECT"), new global::System.Tuple<string, string>("LOCK", "UNLOCK"), new global::System.Tuple<string, string>("ON", "OFF"), new global::System.Tuple<string, string>("START", "STOP"), new global::System.Tuple<string, string>("RUN", "STOP"), new global::System.Tuple<string, string>("DRV", "STOP"), new global::System.Tuple<string, string>("1ST", "2ND"), new global::System.Tuple<string, string>("전진", "후진"), new global::System.Tuple<string, string>("상승", "하강"), new global::System.Tuple<string, string>("상하_상승", "상하_하강"), new global::System.Tuple<string, string>("열림", "닫힘"), new global::System.Tuple<string, string>("클램프", "언클램프"), new global::System.Tuple<string, string>("잠김", "풀림"), new global::System.Tuple<string, string>("기동", "정지"), new global::System.Tuple<string, string>("투입", "배출"), new global::System.Tuple<string, string>("로딩", "취출") };
    /// <summary>
    /// Case-insensitive suffix that must end the name, such as "_OUT" in "PUMP_OUT"; the underscore
    /// is part of the match.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly global::System.Text.RegularExpressions.Regex OutputSuffixPattern = new global::System.Text.RegularExpressions.Regex("_(?:O|OUT|Q|CMD|SOL|COIL)$", (global::System.Text.RegularExpressions.RegexOptions)(global::System.Text.RegularExpressions.RegexOptions.Compiled | global::System.Text.RegularExpressions.RegexOptions.IgnoreCase));
    /// <summary>
    /// Input-side counterpart: "_LS" in "DOOR_LS" matches, but "DOOR_LSX" does not because the
    /// suffix must end the name.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly global::System.Text.RegularExpressions.Regex InputSuffixPattern = new global::System.Text.RegularExpressions.Regex("_(?:I|IN|FB|LS|RET|OK|SENS|SNS|MON)$", (global::System.Text.RegularExpressions.RegexOptions)(global::System.Text.RegularExpressions.RegexOptions.Compiled | global::System.Text.RegularExpressions.RegexOptions.IgnoreCase));
    /// <summary>
    /// Captures the preset digits from "[TIMER:PT=500]" or "[TIMER:TON:PT=500]", both giving "500".
    /// Any other word between "TIMER:" and "PT=" fails the match.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly global::System.Text.RegularExpressions.Regex TimerPresetPattern = new global::System.Text.RegularExpressions.Regex("\\[TIMER:(?:TON:)?PT=(\\d+)\\]", (global::System.Text.RegularExpressions.RegexOptions)(global::System.Text.RegularExpressions.RegexOptions.Compiled | global::System.Text.RegularExpressions.RegexOptions.IgnoreCase));
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static int PendingTagCount = 0;
}
}

namespace Melronor.PlcReverse.Svg
{
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static class SvgLadderBuilder
    {
        /// <summary>
        /// Formats coordinates with at most two decimals and no trailing zeros, using "." whatever
        /// the current culture: 12.345 gives "12.35" and 5.0 gives "5".
        /// </summary>
        internal static string FormatNumber(double v)
        {
            return v.ToString("0.##", CultureInfo.InvariantCulture);
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static char[] xmlEscChars
        {
            // The escape set comes from a shared table; escapeXml uses it only to decide whether
            // any rewriting is needed.
            get { return global::Patterns.SvgMetricsThemeComparers.XmlEscapeChars; }
        }

        internal static string escapeXml(string s)
        {
            // Fast path: a string with none of those characters is returned as the same instance
            // without allocating.
            if (s.IndexOfAny(xmlEscChars) < 0)
            {
                return s;
            }

            // Extra capacity leaves room for a few entity expansions before the builder grows.
            var sb = new StringBuilder(s.Length + 10);
            foreach (var ch in s)
            {
                switch (ch)
                {
                    // The '&' case is inside the same single pass as the others, so an existing
                    // "&lt;" in the input becomes "&amp;lt;" rather than being kept.
                    case '&':
                        sb.Append("&amp;");
                        break;
                    case '<':
                        sb.Append("&lt;");
                        break;
                    case '>':
                        sb.Append("&gt;");
                        break;
                    default:
                        sb.Append(ch);
                        break;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes a comment bar at row rowOffset: a 56 px label box at the far left, then a 24 px
        /// high bar running to the right edge of column 12 but never narrower than 200 px. The
        /// caller advances its row cursor by one for it.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
        internal static void drawComment(StringBuilder sb, SvgMetrics m, SvgTheme t, string text, int rowOffset)
        {
            // The bar's top sits 4 px below the row boundary; both text baselines are 16 px below
            // that.
            double y = m.topMarginSize + rowOffset * m.cellHeight + 4.0;
            double right = m.gridStartPosX + 12 * m.cellWidth;
            double labelWidth = 56.0;
            double barHeight = 24.0;
            sb.Append("<rect x=\"0\" y=\"").Append(FormatNumber(y))
              .Append("\" width=\"").Append(FormatNumber(labelWidth))
              .Append("\" height=\"").Append(FormatNumber(barHeight))
              .Append("\" fill=\"").Append(t.commentLabelBackColor).Append("\"/>");
            // Bar width example: if gridStartPosX were 40 and cellWidth 60, right would be 760 and
            // the width 704; very small metrics fall back to 200.
            sb.Append("<rect x=\"").Append(FormatNumber(labelWidth))
              .Append("\" y=\"").Append(FormatNumber(y))
              .Append("\" width=\"").Append(FormatNumber(Math.Max(200.0, right - labelWidth)))
              .Append("\" height=\"").Append(FormatNumber(barHeight))
              .Append("\" fill=\"").Append(t.commentBackColor).Append("\"/>");
            // Fixed label text, centred in the label box.
            sb.Append("<text x=\"").Append(FormatNumber(labelWidth / 2.0))
              .Append("\" y=\"").Append(FormatNumber(y + 16.0))
              .Append("\" font-size=\"11\" font-weight=\"600\" text-anchor=\"middle\" fill=\"#333\">설명문</text>");
            // Only the comment text comes from the program, so only it is escaped; theme colours
            // are written as they are.
            sb.Append("<text x=\"").Append(FormatNumber(labelWidth + 8.0))
              .Append("\" y=\"").Append(FormatNumber(y + 16.0))
              .Append("\" font-size=\"11\" fill=\"").Append(t.commentForeColor).Append("\">")
              .Append(escapeXml(text)).Append("</text>");
        }

        /// <summary>
        /// Writes the rung number as "L" plus rungNo at the left margin, 3 px below the row centre,
        /// so rung 3 gives "L3".
        /// </summary>
        [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
        internal static void drawRungLabel(StringBuilder sb, SvgMetrics m, SvgTheme t, int rungNo, int rowOffset)
        {
            sb.Append("<text x=\"2\" y=\"").Append(FormatNumber(m.RowYCenter(rowOffset) + 3.0))
              .Append("\" font-size=\"9\" font-weight=\"bold\" fill=\"").Append(t.labelTextColor)
              .Append("\">L").Append(rungNo).Append("</text>");
        }

        /// <summary>
        /// Returns the grid width in columns: the widest rung's end column plus three, or gridCols
        /// if larger. A coil rung ending at column 7 with gridCols 8 gives max(8, 10) = 10. Any FB
        /// rung counts as column 9, so with one present the result is at least 12; an empty array
        /// gives max(gridCols, 3).
        /// </summary>
        [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
        public static int computeColsTest(Rung[] rungs, int gridCols)
        {
            int maxCol = ArrayModule.Fold<Rung, int>(RungColumnFolder.Instance, 0, rungs);
            int needed = maxCol + 3;
            return gridCols < needed ? needed : gridCols;
        }

        /// <summary>
        /// Builds the same kind of name map as toLabelMap, but from (name, first, second) triples
        /// with a separate text for each slot, then applies one label mode to one name. No triples
        /// means no map at all.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        public static string labelTransformApplyTest(LabelMode mode, Tuple<string, string, string>[] entries, string name)
        {
            FSharpOption<Dictionary<string, Tuple<string, string>>> nameMap;
            if (entries.Length == 0)
            {
                nameMap = null;
            }
            else
            {
                var map = new Dictionary<string, Tuple<string, string>>(entries.Length);
                foreach (var entry in entries)
                {
                    // Keys are stored in NFC, so composed and decomposed spellings of one key
                    // collapse to a single entry, and TryAdd keeps the first triple.
                    var key = entry.Item1.Normalize(NormalizationForm.FormC);
                    map.TryAdd(key, new Tuple<string, string>(entry.Item2, entry.Item3));
                }

                nameMap = FSharpOption<Dictionary<string, Tuple<string, string>>>.Some(map);
            }

            return LabelTransform.apply(mode, nameMap, name);
        }

        /// <summary>
        /// Closure that applies one fixed label mode and name map to each name it is given.
        /// </summary>
        /// <summary>
        /// Label map for the views: each key carries the same text in both slots, so the
        /// address and the comment modes both show it. LS keys are also stored in their
        /// normalized address form.
        /// </summary>
        internal static FSharpOption<Dictionary<string, Tuple<string, string>>> toLabelMap(Dictionary<string, string> m, bool isLsVendor)
        {
            // Empty keys or values are dropped, which also keeps key[0] below from reading an
            // empty string.
            var map = new Dictionary<string, Tuple<string, string>>(m.Count);
            foreach (var kv in m)
            {
                if (string.IsNullOrEmpty(kv.Key) || string.IsNullOrEmpty(kv.Value))
                    continue;
                var key = kv.Key.Normalize(NormalizationForm.FormC);
                // TryAdd keeps the first value when two keys become equal after normalisation; the
                // default comparer is case-sensitive, so keys differing only in case stay
                // separate.
                map.TryAdd(key, new Tuple<string, string>(kv.Value, kv.Value));
                // For LS maps, direct addresses starting with '%' are also stored under the key
                // LsClassifier.normalizeLsAddress returns for them; an empty result is not stored.
                if (isLsVendor && key[0] == '%')
                {
                    var norm = Melronor.PlcReverse.Classifier.LsClassifier.normalizeLsAddress(key);
                    if (!string.IsNullOrEmpty(norm))
                        map.TryAdd(norm, new Tuple<string, string>(kv.Value, kv.Value));
                }
            }
            // Always Some, even when every entry was dropped.
            return FSharpOption<Dictionary<string, Tuple<string, string>>>.Some(map);
        }

        /// <summary>
        /// Draws the rungs one under another: an optional comment bar, the rung number, then the
        /// coil rung or the FB box; the rails span every row used.
        /// </summary>
        internal static string build(FSharpList<Rung> rungs, int gridCols, LabelMode mode, FSharpOption<Dictionary<string, Tuple<string, string>>> nameMap)
        {
            // The array gives indexed access and is what computeColsTest folds over.
            Rung[] arr = ListModule.ToArray<Rung>(rungs);
            // The column count is fixed before drawing so every coil rung and the rails use the
            // same width.
            int cols = computeColsTest(arr, gridCols);
            SvgMetrics m = SvgMetrics.Default;
            SvgTheme t = SvgTheme.Light;
            var body = new StringBuilder();
            // The renderer writes into body and passes each name through LabelMapFunc with the
            // chosen mode and map.
            var er = new SvgElementRenderer(new LabelMapFunc(mode, nameMap), t, body, m);
            // Running row cursor for all rungs; after the loop it holds the total height in rows.
            int row = 0;
            for (int i = 0; i < arr.Length; i++)
            {
                // The comment is an option: null (None) or blank text draws no bar. Any rung that
                // is not a CoilRung is cast to FbCallRung.
                FSharpOption<string> comment = arr[i] is Rung.CoilRung cr ? cr._comment : ((Rung.FbCallRung)arr[i]).item.comment;
                if (comment != null && !string.IsNullOrWhiteSpace(comment.Value))
                {
                    // A comment bar takes a row of its own above the rung.
                    drawComment(body, m, t, comment.Value, row);
                    row++;
                }
                // Numbering follows rung position from 1, not rows, so comment rows do not shift
                // it; the label shares the rung's first row.
                drawRungLabel(body, m, t, i + 1, row);
                if (arr[i] is Rung.CoilRung coil)
                {
                    // The coil rung is laid out from column 0; a layout reporting zero rows still
                    // takes one row.
                    LdLayoutResult layout = CoilLayout.layoutAt(0, coil._cond, 0, 0);
                    er.DrawCoilRung(layout, row, cols, coil._bit);
                    row += layout.rows < 1 ? 1 : layout.rows;
                }
                else
                {
                    FbCall call = ((Rung.FbCallRung)arr[i]).item;
                    // totalRows gives the same height the box used for its border, so the next
                    // rung starts just below it.
                    SvgFbBox.draw(er, call, row, cols);
                    row += SvgFbBox.totalRows(call);
                }
            }
            // Rails are drawn after all rungs because their length depends on the final row count.
            er.DrawRails(cols, row);
            // The grid start offset serves as both the left and right margin; the height adds the
            // top margin above and below the rows.
            double width = m.gridStartPosX + cols * m.cellWidth + m.gridStartPosX;
            double height = m.topMarginSize * 2.0 + row * m.cellHeight;
            // The header needs the final width and height, so the body is built first and copied
            // in afterwards; the extra 256 characters cover the header, background and closing
            // tag.
            var sb = new StringBuilder(body.Length + 256);
            sb.Append("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"").Append(FormatNumber(width))
              .Append("\" height=\"").Append(FormatNumber(height))
              .Append("\" viewBox=\"0 0 ").Append(FormatNumber(width)).Append(' ').Append(FormatNumber(height)).Append("\">");
            // The background rect comes first so every later element paints over it.
            sb.Append("<rect width=\"100%\" height=\"100%\" fill=\"").Append(t.backgroundColor).Append("\"/>");
            sb.Append(body.ToString());
            sb.Append("</svg>");
            return sb.ToString();
        }

        /// <summary>The rungs with their names as read.</summary>
        public static string buildSimple(FSharpList<Rung> rungs, int gridCols)
        {
            // NameLabel with no map shows names as read.
            return build(rungs, gridCols, LabelMode.NameLabel, null);
        }

        /// <summary>Names replaced by their symbols (address -> symbol map).</summary>
        public static string buildWithSymbols(FSharpList<Rung> rungs, int gridCols, Dictionary<string, string> nameMap, bool isLsVendor)
        {
            return build(rungs, gridCols, LabelMode.AddressLabel, toLabelMap(nameMap, isLsVendor));
        }

        /// <summary>Names replaced by their addresses (symbol -> address map).</summary>
        public static string buildWithAddresses(FSharpList<Rung> rungs, int gridCols, Dictionary<string, string> addrMap)
        {
            // LS address forms are not added here, since isLsVendor is fixed to false.
            return build(rungs, gridCols, LabelMode.AddressLabel, toLabelMap(addrMap, false));
        }

        /// <summary>Names replaced by their comments where one is known.</summary>
        public static string buildWithComments(FSharpList<Rung> rungs, int gridCols, Dictionary<string, string> commentMap, bool isLsVendor)
        {
            return build(rungs, gridCols, LabelMode.CommentLabel, toLabelMap(commentMap, isLsVendor));
        }

        /// <summary>
        /// Function object handed to the renderer; it holds the mode and map, so every label drawn
        /// in one build follows the same rules.
        /// </summary>
        [Serializable]
        internal sealed class LabelMapFunc : FSharpFunc<string, string>
        {
            public LabelMode labelMode;
            public FSharpOption<Dictionary<string, Tuple<string, string>>> nameMap;

            internal LabelMapFunc(LabelMode labelMode, FSharpOption<Dictionary<string, Tuple<string, string>>> nameMap)
            {
                this.labelMode = labelMode;
                this.nameMap = nameMap;
            }

            public override string Invoke(string name)
            {
                return LabelTransform.apply(labelMode, nameMap, name);
            }
        }

        /// <summary>
        /// Fold step for computeColsTest that keeps the largest end column seen. FB rungs count as
        /// column 9, the right edge of the box SvgFbBox.draw places between columns 5 and 9; coil
        /// rungs count their layout's endCol, so acc 6 with a rung ending at column 8 gives 8.
        /// </summary>
        [Serializable]
        internal sealed class RungColumnFolder : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, Rung, int>
        {
            internal RungColumnFolder()
            {
            }

            public override int Invoke(int acc, Rung r)
            {
                if (r is Rung.FbCallRung)
                {
                    return acc < 9 ? 9 : acc;
                }

                var coilRung = (Rung.CoilRung)r;
                // Each coil rung is laid out here and again in build, with the same arguments.
                int endCol = CoilLayout.layoutAt(0, coilRung._cond, 0, 0).endCol;
                return acc < endCol ? endCol : acc;
            }

            internal static readonly RungColumnFolder Instance = new RungColumnFolder();
        }
    }
}
