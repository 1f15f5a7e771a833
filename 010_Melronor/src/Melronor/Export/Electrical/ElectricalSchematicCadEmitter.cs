/*
 * Estimates the printed width of text in millimetres from per-character factors, and shortens
 * labels until they fit a given width. It then uses that to draw sheet headers and tables on a
 * Canvas. textWidthMm is the width measure that every fitting routine calls. fitMm trims text and
 * shortens it only when it is too wide, passing it to FitDottedPath, which tries fixed dotted
 * candidates before cutting characters or inserting a middle "..". fitLogicalWithOwners adds owner
 * names after " <- " and falls back to FitOwnerChain, which tries more and more compact owner
 * lists and base labels. The remaining helpers look up kind sizing counts and format millimetre
 * values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Electrical
{
    public static partial class ElectricalSchematicCadEmitter
    {
        /// <summary>
        /// Formatting uses the same culture as the reporting helpers, so numbers and percentages
        /// look the same everywhere in the output.
        /// </summary>
        internal static CultureInfo InvariantCulture => App.Reporting.ComparisonHelpers.InvariantCulture;

        internal static double LatinCharWidthFactor(char ch, Unit unitVar)
        {
            // Wide glyphs count as 0.78 of the text height, narrow glyphs and space as 0.44, and
            // everything else as 0.65; for example "Wi" measures 0.78 + 0.44 = 1.22 heights.
            return ch is 'W' or 'M' or '@' or '%' ? 0.78 : ch is 'i' or 'l' or 'I' or '.' or ':' or ';' or '!' or '|' or ' ' or '-' or '/' ? 0.44 : 0.65;
        }

        internal static double charWidthFactor(char ch)
        {
            int num = ch;
            // Characters whose code falls in any of these numeric ranges count as 1.05 heights;
            // all other characters use the Latin factors.
            return num >= 4352 && num <= 55295 || num >= 11904 && num <= 40959 || num >= 63744 && num <= 64255 || num >= 65281 && num <= 65376 ? 1.05 : ElectricalSchematicCadEmitter.LatinCharWidthFactor(ch, null);
        }

        internal static double textWidthMm(double heightMm, string value)
        {
            // Empty text or a non-positive height measures 0, so callers can compare the result
            // against a limit without special cases.
            if (string.IsNullOrEmpty(value) || heightMm <= 0.0)
            {
                return 0.0;
            }

            double num = 0.0;
            foreach (char ch in value)
            {
                num += ElectricalSchematicCadEmitter.charWidthFactor(ch);
            }

            // The factors are summed and then scaled once; for example "AB" at height 2.5 gives
            // (0.65 + 0.65) × 2.5 = 3.25 mm.
            return num * heightMm;
        }

        internal static string EllipsizeMiddle(double maxWidthMm, double heightMm, string v, double dotsW, Unit unitVar)
        {
            double num1 = maxWidthMm - dotsW;
            // The budget left after the dots is split 42% for the head and 58% for the tail. For
            // example, max 10, height 2.5 and dots 2.2 leave 7.8, which splits into 3.276 and
            // 4.524; with 1.625 mm letters, "ABCDEFGH" becomes "AB..GH".
            double num2 = num1 * 0.42;
            double num3 = num1 - num2;
            var stringBuilder = new StringBuilder();
            double num4 = 0.0;
            int index1 = 0;
            // Head characters are taken greedily from the start and stop at the first one that
            // would exceed the head budget.
            while (index1 < v.Length && (num4 + ElectricalSchematicCadEmitter.charWidthFactor(v[index1]) * heightMm) <= num2)
            {
                stringBuilder.Append(v[index1]);
                num4 += ElectricalSchematicCadEmitter.charWidthFactor(v[index1]) * heightMm;
                ++index1;
            }

            List<char> source = new List<char>();
            double num5 = 0.0;
            int index2 = v.Length - 1;
            // The condition index2 > index1 keeps the tail from reusing characters already taken
            // by the head. The tail is collected backwards, so it is reversed below.
            while (index2 > index1 && (num5 + ElectricalSchematicCadEmitter.charWidthFactor(v[index2]) * heightMm) <= num3)
            {
                source.Add(v[index2]);
                num5 += ElectricalSchematicCadEmitter.charWidthFactor(v[index2]) * heightMm;
                --index2;
            }

            List<char> list = source;
            list.Reverse();
            string str = new string(list.ToArray());
            // When no head character fits, the result starts with the dots; when nothing fits on
            // either side, only ".." is returned.
            return stringBuilder.Length == 0 && str.Length == 0 ? ".." : stringBuilder.Length == 0 ? ".." + str : stringBuilder.ToString() + ".." + str;
        }

        internal static string FitDottedPath(double maxWidthMm, double heightMm, string v, Unit unitVar)
        {
            string[] strArray = v.Split('.');
            FSharpOption<string> fitted;
            if (strArray.Length >= 3)
            {
                string last = strArray[strArray.Length - 1];
                string lastTwo = strArray[strArray.Length - 2] + "." + last;
                string first = strArray[0];
                // Candidates are tried from longest to shortest; "A.B.C.D" yields "A..C.D",
                // "A..D", "..C.D", "C.D", "D", and the first one the predicate accepts is used.
                fitted = ListModule.TryFind<string>(new FitsWidthPredicate(maxWidthMm, heightMm), ListModule.OfArray(new[] { first + ".." + lastTwo, first + ".." + last, ".." + lastTwo, lastTwo, last }));
            }
            else if (strArray.Length == 2)
            {
                string last = strArray[1];
                fitted = ListModule.TryFind<string>(new FitsShortWidthPredicate(maxWidthMm, heightMm), ListModule.OfArray(new[] { ".." + last, last }));
            }
            else
            {
                // An F# option of None is represented as null, so the null checks below mean that
                // no candidate matched.
                fitted = null;
            }

            if (fitted != null)
            {
                return fitted.Value;
            }

            double dotsW = ElectricalSchematicCadEmitter.textWidthMm(heightMm, "..");
            // When even ".." is too wide, characters are kept one by one while the running width
            // allows. A character that does not fit is skipped, but later narrower characters can
            // still be appended.
            if (dotsW >= maxWidthMm)
            {
                var stringBuilder = new StringBuilder();
                double width = 0.0;
                foreach (char ch in v)
                {
                    double charW = ElectricalSchematicCadEmitter.charWidthFactor(ch) * heightMm;
                    if (width + charW <= maxWidthMm)
                    {
                        stringBuilder.Append(ch);
                        width += charW;
                    }
                }

                return stringBuilder.ToString();
            }

            return ElectricalSchematicCadEmitter.EllipsizeMiddle(maxWidthMm, heightMm, v, dotsW, null);
        }

        internal static string fitMm(double maxWidthMm, double heightMm, string value)
        {
            string trimmed = value == null ? "" : value.Trim();
            // Null becomes empty, and surrounding spaces are trimmed. Empty text or a non-positive
            // width or height gives "". Text that already fits is returned unchanged, and only
            // wider text is shortened.
            string str = string.Equals(trimmed, "") || maxWidthMm <= 0.0 || heightMm <= 0.0 ? "" : (ElectricalSchematicCadEmitter.textWidthMm(heightMm, trimmed) > maxWidthMm ? ElectricalSchematicCadEmitter.FitDottedPath(maxWidthMm, heightMm, trimmed, null) : trimmed);
            return str;
        }

        internal static string compactTag(double maxWidthMm, double heightMm, string logicalPath)
        {
            string trimmed = logicalPath == null ? "" : logicalPath.Trim();
            if (string.Equals(trimmed, ""))
            {
                return "";
            }

            // With a zero height every width measures 0, so the trimmed text is returned as is.
            if (ElectricalSchematicCadEmitter.textWidthMm(heightMm, trimmed) <= maxWidthMm)
            {
                return trimmed;
            }

            // Segments are filtered before rebuilding. If none remain, the whole trimmed text is
            // fitted directly.
            string[] segments = ArrayModule.Filter<string>(NonEmptyStringFilter.Instance, trimmed.Split('.'));
            if (segments.Length == 0)
            {
                return ElectricalSchematicCadEmitter.fitMm(maxWidthMm, heightMm, trimmed);
            }

            // The tag is grown leftwards from the last segment. For "Plant.Line1.Pump" it tries
            // "Line1.Pump" and then "Plant.Line1.Pump", and it stops at the first that is too
            // wide.
            string tail = segments[segments.Length - 1];
            int index = segments.Length - 2;
            while (index >= 0)
            {
                string candidate = segments[index] + "." + tail;
                if (ElectricalSchematicCadEmitter.textWidthMm(heightMm, candidate) <= maxWidthMm)
                {
                    tail = candidate;
                    --index;
                }
                else
                {
                    index = -1;
                }
            }

            // fitMm still shortens the result when even the last segment alone is too wide.
            return ElectricalSchematicCadEmitter.fitMm(maxWidthMm, heightMm, tail);
        }

        internal static string compactOwnerName(bool twoSegs, string id)
        {
            string trimmed = id == null ? "" : id.Trim();
            string[] strArray = ArrayModule.Filter<string>(NonEmptyTextFilter.Instance, trimmed.Split('.'));
            // Returns the last segment, or the last two when twoSegs is set and at least two
            // exist; for example "A.B.C" gives "B.C" or "C". If no segments pass the filter, the
            // trimmed id is returned.
            return strArray.Length == 0 ? trimmed : (twoSegs && strArray.Length >= 2 ? strArray[strArray.Length - 2] + "." + strArray[strArray.Length - 1] : strArray[strArray.Length - 1]);
        }

        internal static FSharpList<string> OwnerSegments(FSharpList<string> cleanOwners, bool twoSegs)
        {
            FSharpList<string> list = ListModule.Distinct<string>(ListModule.Map<string, string>(new CompactOwnerNameFlagged(twoSegs), cleanOwners));
            int num = list.Length;
            // At most three variants are built, starting with min(3, n) names and dropping one
            // name per step.
            num = 3 < num ? 3 : num;
            int countArg = num;
            var variants = new List<string>();
            int count1 = countArg;
            for (int key = 0; key < countArg; ++key)
            {
                int index = count1;
                int count2 = list.Length - index;
                string str1 = StringModule.Concat(";", ListModule.Take<string>(index, list));
                // The number of omitted names is appended; with five names the variants are "a;b;c
                // (+2)", "a;b (+3)" and "a (+4)".
                string str2 = count2 > 0 ? string.Format(ElectricalSchematicCadEmitter.InvariantCulture, "{0} (+{1})", str1, count2) : str1;
                variants.Add(str2);
                count1 = count1 + -1;
            }

            return ListModule.OfSeq<string>(variants);
        }

        internal static string FitOwnerChain(double maxWidthMm, double heightMm, string b, FSharpList<string> cleanOwners, Unit unitVar)
        {
            FSharpList<FSharpList<string>> allOwners = ListModule.OfArray(new[]
            {
                cleanOwners,
                ListModule.Distinct<string>(ListModule.Map<string, string>(CompactOwnerNameEnabled.Instance, cleanOwners)),
                ListModule.Distinct<string>(ListModule.Map<string, string>(CompactOwnerNameDisabled.Instance, cleanOwners))
            });
            // Distinct keeps the first occurrence, so the candidates stay ordered from fullest to
            // most compact: the three mapped owner lists first, then the two-segment and
            // one-segment count variants.
            FSharpList<string> candidateOwners = ListModule.Distinct<string>(ListModule.Append<string>(ListModule.Map<FSharpList<string>, string>(OwnerChainMapper.Instance, allOwners), ListModule.Append<string>(ElectricalSchematicCadEmitter.OwnerSegments(cleanOwners, true), ElectricalSchematicCadEmitter.OwnerSegments(cleanOwners, false))));
            // Each candidate is joined with the full base label, and the first that the predicate
            // accepts wins.
            FSharpOption<string> fitted = ListModule.TryFind<string>(new FitsWidthPredicateFactory(maxWidthMm, heightMm), ListModule.Map<string, string>(new ArrowLabelJoiner(b), candidateOwners));
            if (fitted != null)
            {
                return fitted.Value;
            }

            // The next stage shortens the base to 65% of the width as a tag or 58% as fitted text,
            // and pairs each with every owner candidate.
            FSharpList<string> compactBases = ListModule.Distinct<string>(ListModule.OfArray(new[] { ElectricalSchematicCadEmitter.compactTag(maxWidthMm * 0.65, heightMm, b), ElectricalSchematicCadEmitter.fitMm(maxWidthMm * 0.58, heightMm, b) }));
            FSharpOption<string> chained = ListModule.TryFind<string>(new FitsChainPredicate(maxWidthMm, heightMm), ListModule.Collect<string, string>(new OwnerCandidateCollector(candidateOwners), compactBases));
            if (chained != null)
            {
                return chained.Value;
            }

            // The last resort gives the base 56% of the width and fits one owner candidate into
            // what is left.
            string prefix = ElectricalSchematicCadEmitter.fitMm(maxWidthMm * 0.56, heightMm, b) + " <- ";
            double remaining = maxWidthMm - ElectricalSchematicCadEmitter.textWidthMm(heightMm, prefix);
            // Owners are dropped if the rest cannot hold ".." plus two heights; at height 2.5 that
            // is 2.2 + 5 = 7.2 mm.
            if (remaining <= ElectricalSchematicCadEmitter.textWidthMm(heightMm, "..") + heightMm * 2.0)
            {
                return ElectricalSchematicCadEmitter.fitMm(maxWidthMm, heightMm, b);
            }

            // candidateOwners always holds the three entries mapped from allOwners, so Last has an
            // element.
            return prefix + ElectricalSchematicCadEmitter.fitMm(remaining, heightMm, ListModule.Last<string>(candidateOwners));
        }

        internal static string fitLogicalWithOwners(double maxWidthMm, double heightMm, string baseText, FSharpList<string> owners)
        {
            string baseLabel = baseText == null ? "" : baseText.Trim();
            // Owners are mapped, filtered and de-duplicated before use. If none remain, only the
            // base label is fitted.
            FSharpList<string> cleanOwners = ListModule.Distinct<string>(ListModule.Filter<string>(NonEmptyLabelFilter.Instance, ListModule.Map<string, string>(OwnerMappers.Instance, owners)));
            if (cleanOwners.IsEmpty)
            {
                return ElectricalSchematicCadEmitter.fitMm(maxWidthMm, heightMm, baseLabel);
            }

            string a = baseLabel + " <- " + StringModule.Concat(";", cleanOwners);
            // The full "base <- o1;o2" text is used whenever it fits, and compacting starts only
            // when it does not.
            return ElectricalSchematicCadEmitter.textWidthMm(heightMm, a) <= maxWidthMm ? a : ElectricalSchematicCadEmitter.FitOwnerChain(maxWidthMm, heightMm, baseLabel, cleanOwners, null);
        }

        internal static void sheetHeader(Canvas canvas, ElectricalPlan plan, string title)
        {
            // The frame spans x 25 to 815 with its top at 575, and the title band is the top 13
            // mm.
            canvas.Rect(SchematicLayer.LFrame, 25.0, 575.0 - 13.0, 815.0 - 25.0, 13.0);
            canvas.Line(SchematicLayer.LFrame, 25.0, 575.0 - 11.8, 815.0, 575.0 - 11.8);
            canvas.Text(SchematicLayer.LTitle, 29.5, 566.0, 3.5, ElectricalSchematicCadEmitter.fitMm(540.0, 3.5, title));
            string outputMode = plan.UseInterposingRelay ? "RELAY -RY" : "DIRECT DO";
            // The header is marked UNCONFIRMED whenever the allocation lists any diagnostics.
            string str2 = plan.Allocation.diagnosticList.IsEmpty ? "" : "  |  UNCONFIRMED";
            string text = string.Format(ElectricalSchematicCadEmitter.InvariantCulture, "VENDOR: {0}  |  SPARE: {1}%  |  {2}{3}", plan.Vendor.ToUpperInvariant(), plan.SparePercent.ToString("0.#", ElectricalSchematicCadEmitter.InvariantCulture), outputMode, str2);
            // The right-hand note block is sized from its own text at height 2.5 plus 8 mm. For a
            // 100 mm text the block starts at 704, the separator is drawn at 701, and the text
            // starts at 705.
            double num2 = ElectricalSchematicCadEmitter.textWidthMm(2.5, text) + 8.0;
            double num3 = 815.0 - num2 - 3.0;
            canvas.Line(SchematicLayer.LFrame, num3 - 3.0, 575.0 - 13.0, num3 - 3.0, 575.0);
            canvas.Text(SchematicLayer.LNote, num3 + 1.0, 575.0 - 8.5, 2.5, text);
        }

        internal static void drawTableWithHeights(Canvas canvas, double x, double yTop, FSharpList<Tuple<string, double>> columns, FSharpList<FSharpList<string>> rows, double rowPitch, double headerH, double cellH)
        {
            double a = 0.0;
            foreach (Tuple<string, double> column in columns)
            {
                a += column.Item2;
            }

            // The header row runs from yTop - rowPitch to yTop, and data rows stack downward below
            // it.
            canvas.Rect(SchematicLayer.LEquipment, x, yTop - rowPitch, a, rowPitch);
            canvas.Line(SchematicLayer.LTitle, x, yTop - rowPitch + 0.9, x + a, yTop - rowPitch + 0.9);
            double headerX = x;
            foreach (Tuple<string, double> f in columns)
            {
                // Text keeps 1.8 mm of left padding and is fitted to the column width minus 3.4
                // mm.
                canvas.Text(SchematicLayer.LTitle, headerX + 1.8, yTop - rowPitch + (rowPitch - headerH) * 0.42, headerH, ElectricalSchematicCadEmitter.fitMm(f.Item2 - 3.4, headerH, f.Item1));
                headerX += f.Item2;
            }

            int index = 0;
            using (var rowIterator = ((System.Collections.Generic.IEnumerable<FSharpList<string>>)rows).GetEnumerator())
            {
                while (rowIterator.MoveNext())
                {
                    FSharpList<string> current = rowIterator.Current;
                    int num1 = index;
                    // Row i has its bottom rule at yTop - rowPitch × (i + 2). With yTop 100, pitch
                    // 6 and three rows, the rules fall at 88, 82 and 76.
                    double num2 = yTop - rowPitch * (num1 + 2);
                    canvas.Line(SchematicLayer.LFrame, x, num2, x + a, num2);
                    double c = x;
                    int loopVar2 = 0;
                    using (var columnIterator = ((System.Collections.Generic.IEnumerable<Tuple<string, double>>)columns).GetEnumerator())
                    {
                        while (columnIterator.MoveNext())
                        {
                            Tuple<string, double> current1 = columnIterator.Current;
                            int num3 = loopVar2;
                            double num4 = current1.Item2;
                            // Rows shorter than the column list get empty cells, and extra row
                            // values are not drawn.
                            string text = num3 < current.Length ? current[num3] : "";
                            // The placeholders "SPARE" and "-" go to the preview layer,
                            // "LOGICAL_UNBOUND" and "UNSUPPORTED_TEXT" go to the safety layer, and
                            // all other text is drawn as notes.
                            SchematicLayer textClass1 = !string.Equals(text, "SPARE") && !string.Equals(text, "-") ? (!string.Equals(text, "LOGICAL_UNBOUND") && !string.Equals(text, "UNSUPPORTED_TEXT") ? SchematicLayer.LNote : SchematicLayer.LSafety) : SchematicLayer.LPreview;
                            canvas.Text(textClass1, c + 1.8, num2 + (rowPitch - cellH) * 0.38, cellH, ElectricalSchematicCadEmitter.fitMm(num4 - 3.4, cellH, text));
                            c += num4;
                            ++loopVar2;
                        }
                    }
                    ++index;
                }
            }

            // The table's bottom edge sits one pitch below the last row, counting the header row.
            double num5 = yTop - rowPitch * (rows.Length + 1);
            double num6 = x;
            using (var fEnumerator = ((System.Collections.Generic.IEnumerable<Tuple<string, double>>)columns).GetEnumerator())
            {
                while (fEnumerator.MoveNext())
                {
                    Tuple<string, double> current = fEnumerator.Current;
                    double num1 = current.Item2;
                    // A vertical rule is drawn at each column's left edge, and the right edge of
                    // the table is drawn after the loop.
                    canvas.Line(SchematicLayer.LFrame, num6, yTop, num6, num5);
                    num6 += num1;
                }
            }

            canvas.Line(SchematicLayer.LFrame, x + a, yTop, x + a, num5);
            canvas.Line(SchematicLayer.LFrame, x, num5, x + a, num5);
        }

        internal static int boundCount(ElectricalPlan plan, string kind)
        {
            // Returns the used count of the first sizing entry the predicate matches for this
            // kind, or 0 when there is none.
            FSharpOption<KindSizing> fsharpOption = ListModule.TryFind<KindSizing>(new BoundSizingPredicate(kind), plan.Allocation.kindSizingList);
            if (fsharpOption == null)
            {
                return 0;
            }

            KindSizing kindSizing = fsharpOption.Value;
            return kindSizing.usedCount;
        }

        internal static int moduleCount(ElectricalPlan plan, string kind)
        {
            // Uses the same lookup as boundCount but returns the entry's count value, with 0 when
            // no entry matches.
            FSharpOption<KindSizing> fsharpOption = ListModule.TryFind<KindSizing>(new BoundSizingPredicate(kind), plan.Allocation.kindSizingList);
            if (fsharpOption == null)
            {
                return 0;
            }

            KindSizing kindSizing = fsharpOption.Value;
            return kindSizing.countValue;
        }

        internal static string FormatMm(double value)
        {
            // Shows at most one decimal place, so 12.34 gives "12.3" and 5.0 gives "5".
            return value.ToString("0.#", ElectricalSchematicCadEmitter.InvariantCulture);
        }
    }
}
