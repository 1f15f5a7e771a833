/*
 * Produces the timing chart as SVG markup. timingIso7200SvgOrInconclusive tries the full
 * engineering chart. If that throws an ArgumentException tagged as a CPM cycle or a call cycle, it
 * falls back to BuildInconclusiveSvg, which draws the error, the unresolved cycle Work ids and a
 * title block in place of a waveform. Both paths return the markup paired with a status string,
 * "READY" or "INCONCLUSIVE". AppendTimingRow writes one positioned row group into a caller-owned
 * StringBuilder. Segment is an immutable seven-field record with structural equality, hashing and
 * an ordering that first compares id and kind ordinally.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag
{
    public static partial class TimingAndHandshakeEmitter
    {
        /// <summary>
        /// Builds the fallback chart from the failing exception. Its ParamName and Message are
        /// HTML-encoded as text lines, and the status is fixed at "INCONCLUSIVE".
        /// </summary>
        internal static Tuple<string, string> BuildInconclusiveSvg(ControlProjectIr ir, JsonObject options, ArgumentException error)
        {
            // The full unresolved list is kept so the header count and the overflow line can
            // report the true total after truncation.
            FSharpList<string> unresolvedAll = CpmAndScanQuantizedTimingEngine.unresolvedCycleWorkIds(ir);
            // At most 200 ids are listed. With 250 unresolved, 200 rows are drawn and the overflow
            // line reads "... 50 more".
            FSharpList<string> unresolved = ListModule.Truncate(200, unresolvedAll);
            FSharpList<Tuple<string, string>> titleRows = titleBlock(ir, options, 1, 1);
            bool overflow = unresolvedAll.Length > unresolved.Length;
            // Height is a 140 header, 18 per listed id, 18 for the overflow line, 19 per title row
            // and a 40 margin. For 3 ids, no overflow and 5 title rows: 140+54+0+95+40 = 329.
            int height = 140 + unresolved.Length * 18 + (overflow ? 18 : 0) + titleRows.Length * 19 + 40;
            StringBuilder sb = new StringBuilder();
            // The width and height values are reused for the viewBox, so one user unit equals one
            // pixel. Doubled braces are needed because AppendFormat would otherwise read the CSS
            // block as a format item.
            sb.AppendFormat(CultureInfo.InvariantCulture,
                "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{0}\" height=\"{1}\" viewBox=\"0 0 {0} {1}\"><style>text{{font-family:Arial,sans-serif;fill:#183249}}</style>",
                1240, height);
            sb.Append("<text x=\"20\" y=\"30\" font-size=\"19\">Timing chart INCONCLUSIVE</text>");
            sb.Append("<text x=\"20\" y=\"55\" font-size=\"12\">" + WebUtility.HtmlEncode(error.ParamName) + ": no waveform is drawn; the start graph needs an explicit acyclic round.</text>");
            sb.Append("<text x=\"20\" y=\"78\" font-size=\"11\">" + WebUtility.HtmlEncode(error.Message) + "</text>");
            sb.Append(FormattableString.Invariant($"<text x=\"20\" y=\"104\" font-size=\"12\">Unresolved cycle Works ({unresolvedAll.Length}):</text>"));
            int idx = 0;
            foreach (string workId in unresolved)
            {
                // Ids start at y=126 and step by 18, so the third id sits at y=162.
                sb.Append(FormattableString.Invariant($"<text x=\"36\" y=\"{126 + idx * 18}\" font-size=\"11\">{WebUtility.HtmlEncode(workId)}</text>"));
                idx++;
            }
            if (overflow)
            {
                // The overflow line takes the slot right after the last listed id, which is why
                // the height above adds 18 for it.
                sb.Append(FormattableString.Invariant($"<text x=\"36\" y=\"{126 + unresolved.Length * 18}\" font-size=\"11\">... {unresolvedAll.Length - unresolved.Length} more</text>"));
            }
            // The title block starts 24 below where the id list would start, plus 18 more when the
            // overflow line is present.
            int firstTitleRow = 150 + unresolved.Length * 18 + (overflow ? 18 : 0);
            sb.Append("<g id=\"iso7200-title-block\" class=\"iso7200-title-block\">");
            idx = 0;
            foreach (Tuple<string, string> row in titleRows)
            {
                sb.Append(FormattableString.Invariant($"<text x=\"20\" y=\"{firstTitleRow + idx * 19}\" font-size=\"12\">{WebUtility.HtmlEncode(row.Item1)}: {WebUtility.HtmlEncode(row.Item2)}</text>"));
                idx++;
            }
            sb.Append("</g></svg>");
            return new Tuple<string, string>(sb.ToString(), "INCONCLUSIVE");
        }

        /// <summary>
        /// Only the two cycle-tagged ArgumentExceptions are turned into an inconclusive chart. Any
        /// other exception from the engineering renderer propagates to the caller. The when filter
        /// is checked before the catch is entered.
        /// </summary>
        public static Tuple<string, string> timingIso7200SvgOrInconclusive(ControlProjectIr ir, JsonObject options)
        {
            try
            {
                return new Tuple<string, string>(timingIso7200EngineeringSvg(ir, options), "READY");
            }
            catch (ArgumentException error)
                when (string.Equals(error.ParamName, "ENGINEERING_CPM_CYCLE") ||
                      string.Equals(error.ParamName, "ENGINEERING_CALL_CYCLE"))
            {
                return BuildInconclusiveSvg(ir, options, error);
            }
        }

        /// <summary>
        /// Appends one timing row. idx sets the vertical slot and the bar offset. durMs and wdMs
        /// set the bar and watchdog widths, and the addresses and ids are shown as labels.
        /// </summary>
        internal static void AppendTimingRow(StringBuilder svgRows, IrWork w, int idx, string wid, string snsAddr, string outAddr, int durMs, int wdMs)
        {
            // Ampersand is replaced first so the entities produced by the later replacements are
            // not escaped a second time.
            static string Escape(string text) =>
                text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");

            // Each row takes 46 units, so idx 3 is translated to y=218.
            int rowY = 80 + idx * 46;
            // Multiplication and modulo bind left to right, so this is 420 + ((idx*42) % 380). For
            // idx 10 that gives 420 % 380 = 40, so barX = 460.
            int barX = 420 + idx * 42 % 380;
            // The bar width is clamped to 24..140. durMs 50 gives 90, durMs 0 gives 24, and durMs
            // 100 is capped at 140.
            int barWidth = Math.Max(24, Math.Min(140, (int)(durMs * 1.8)));
            // Only an upper cap of 220 applies here. For example, wdMs 100 gives 120.
            int watchdogWidth = Math.Min(220, (int)(wdMs * 1.2));
            // The system name is cut to 10 characters and the id to 16 so the labels stay inside
            // their columns.
            string systemName = w.SystemName.Length > 10 ? w.SystemName.Substring(0, 10) : w.SystemName;
            string shortId = wid.Length > 16 ? wid.Substring(0, 16) : wid;

            svgRows.AppendLine(FormattableString.Invariant($"  <g class=\"timing-row\" transform=\"translate(0,{rowY})\">"));
            // The format "00" zero-pads the one-based index, so idx 0 shows as "01".
            svgRows.AppendLine(FormattableString.Invariant($"    <text x=\"14\" y=\"18\" fill=\"#cbd5e1\" font-size=\"10\" font-family=\"monospace\">{idx + 1:00}</text>"));
            svgRows.AppendLine($"    <text x=\"45\" y=\"18\" fill=\"#94a3b8\" font-size=\"10\" font-family=\"sans-serif\">{Escape(systemName)}</text>");
            svgRows.AppendLine($"    <text x=\"125\" y=\"18\" fill=\"#f8fafc\" font-size=\"10\" font-weight=\"bold\" font-family=\"sans-serif\">{Escape(shortId)}</text>");
            svgRows.AppendLine($"    <text x=\"255\" y=\"18\" fill=\"#38bdf8\" font-size=\"10\" font-family=\"monospace\">{Escape(outAddr)}/{Escape(snsAddr)}</text>");
            svgRows.AppendLine(FormattableString.Invariant($"    <text x=\"355\" y=\"18\" fill=\"#fbbf24\" font-size=\"10\" font-family=\"monospace\">{durMs}/{wdMs}ms</text>"));
            svgRows.AppendLine("    <line x1=\"410\" y1=\"24\" x2=\"1090\" y2=\"24\" stroke=\"#1e293b\" stroke-width=\"1\"/>");
            // The fill refers to the pattern id hatch-act. By SVG rules it renders hatched only if
            // the surrounding document defines that id.
            svgRows.AppendLine(FormattableString.Invariant($"    <rect x=\"{barX}\" y=\"6\" width=\"{barWidth}\" height=\"16\" fill=\"url(#hatch-act)\" stroke=\"#38bdf8\" stroke-width=\"1\"/>"));
            // A fixed 36-wide translucent box is placed directly after the duration bar.
            svgRows.AppendLine(FormattableString.Invariant($"    <rect x=\"{barX + barWidth}\" y=\"6\" width=\"36\" height=\"16\" fill=\"#0ea5e9\" fill-opacity=\"0.35\" stroke=\"#0ea5e9\" stroke-width=\"1\"/>"));
            // The dashed watchdog line starts at the bar's left edge, just below it at y=28, so a
            // watchdog longer than the bar extends past it.
            svgRows.AppendLine(FormattableString.Invariant($"    <line x1=\"{barX}\" y1=\"28\" x2=\"{barX + watchdogWidth}\" y2=\"28\" stroke=\"#f43f5e\" stroke-width=\"1.5\" stroke-dasharray=\"4 2\"/>"));
            svgRows.AppendLine(FormattableString.Invariant($"    <circle cx=\"{barX}\" cy=\"14\" r=\"7\" fill=\"#0f172a\" stroke=\"#f59e0b\" stroke-width=\"1.2\"/>"));
            // The badge number cycles 1 to 4 with idx, so idx 5 shows 2.
            svgRows.AppendLine(FormattableString.Invariant($"    <text x=\"{barX - 3}\" y=\"17\" fill=\"#f59e0b\" font-size=\"8\" font-family=\"monospace\">{idx % 4 + 1}</text>"));
            svgRows.AppendLine("  </g>");
        }

        /// <summary>
        /// Immutable record of a segment: an id, a kind, a title, the Works it covers, an optional
        /// call spec, an optional zone mutex and a description. Fields are set only in the
        /// constructor.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        internal sealed class Segment : IEquatable<Segment>, IStructuralEquatable, IComparable<Segment>, IComparable, IStructuralComparable
        {
            internal string id2;
            internal string kind;
            internal string title;
            internal FSharpList<IrWork> works;
            internal FSharpOption<IrCallSpec> call;
            internal FSharpOption<IrZoneMutex> zone;
            internal string description;

            internal string Id => id2;
            internal string Kind => kind;
            internal string Title => title;
            internal FSharpList<IrWork> Works => works;
            internal FSharpOption<IrCallSpec> Call => call;
            internal FSharpOption<IrZoneMutex> Zone => zone;
            internal string Description => description;

            internal Segment(string id, string kind, string title, FSharpList<IrWork> works, FSharpOption<IrCallSpec> call, FSharpOption<IrZoneMutex> zone, string description)
            {
                id2 = id;
                this.kind = kind;
                this.title = title;
                this.works = works;
                this.call = call;
                this.zone = zone;
                this.description = description;
            }

            /// <summary>
            /// Uses F# "%+A" structured formatting, which prints the record fields by name.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Segment, string>>(
                    new PrintfFormat<FSharpFunc<Segment, string>, Unit, string, string, Segment>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by id, then kind, both ordinal. Only when both match does it delegate to
            /// CompareSegments for the remaining fields. A null argument ranks this instance after
            /// it.
            /// </summary>
            public int CompareTo(Segment obj)
            {
                if (obj == null)
                {
                    return 1;
                }
                int byId = string.CompareOrdinal(id2, obj.id2);
                if (byId != 0)
                {
                    return byId;
                }
                int byKind = string.CompareOrdinal(kind, obj.kind);
                if (byKind != 0)
                {
                    return byKind;
                }
                return CompareSegments(this, obj, null);
            }

            public int CompareTo(object obj)
            {
                // A null object casts to null and yields 1. A non-Segment object throws
                // InvalidCastException from the cast.
                return CompareTo((Segment)obj);
            }

            /// <summary>
            /// Same id-then-kind ordering as the typed overload, but the remaining comparison is
            /// passed the supplied comparer.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                Segment other = (Segment)obj;
                if (other == null)
                {
                    return 1;
                }
                int byId = string.CompareOrdinal(id2, other.id2);
                if (byId != 0)
                {
                    return byId;
                }
                int byKind = string.CompareOrdinal(kind, other.kind);
                if (byKind != 0)
                {
                    return byKind;
                }
                return CompareSegmentsWith(comp, this, other, null);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                return HashSegment(comp, this, null);
            }

            public override int GetHashCode()
            {
                // Hashes with the F# generic equality comparer so the plain and comparer-based
                // overloads produce the same value.
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Compares all seven fields. works, call and zone are compared with the supplied
            /// comparer, while the string fields always use ordinal string equality.
            /// </summary>
            internal bool Equals(Segment obj, IEqualityComparer comp)
            {
                if (obj == null)
                {
                    return false;
                }
                return string.Equals(id2, obj.id2)
                    && string.Equals(kind, obj.kind)
                    && string.Equals(title, obj.title)
                    && works.Equals(obj.works, comp)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, call, obj.call)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, zone, obj.zone)
                    && string.Equals(description, obj.description);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                Segment other = obj as Segment;
                if (other != null)
                {
                    return Equals(other, comp);
                }
                return false;
            }

            /// <summary>
            /// Same field-by-field check as the comparer overload, but works, call and zone use F#
            /// structural equality without an external comparer.
            /// </summary>
            public bool Equals(Segment obj)
            {
                if (obj == null)
                {
                    return false;
                }
                return string.Equals(id2, obj.id2)
                    && string.Equals(kind, obj.kind)
                    && string.Equals(title, obj.title)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(works, obj.works)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(call, obj.call)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(zone, obj.zone)
                    && string.Equals(description, obj.description);
            }

            /// <summary>
            /// Any non-Segment object, including null, is unequal rather than an error.
            /// </summary>
            public override bool Equals(object obj)
            {
                Segment other = obj as Segment;
                if (other != null)
                {
                    return Equals(other);
                }
                return false;
            }
        }
    }
}
