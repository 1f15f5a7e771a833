/*
 * Renders CAD primitives as PDF page content, writes PDF page and content-stream objects into a
 * MemoryStream, and supplies sheet-layout constants plus comparison, hashing and equality routines
 * for title blocks, schedule rows, sheet primitives and layout models. BuildPageContent emits
 * color operators through AppendStrokeColor and AppendFillColor, which share a per-page cache of
 * the last color index and read ColorToCmyk, and it escapes text through EscapePdfText.
 * WriteContentStream writes those bytes, and WritePageObject writes the page dictionary that
 * points at them; both number objects through GetPageObjectId and GetContentObjectId and record
 * offsets. The comparers are layered: a per-case dispatcher checks the leading fields, then
 * per-case helpers compare the rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using Melronor.Export.Abstractions;
using Melronor.Export.CadTwinMedia;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace App.Lookup
{
	/// <summary>
	/// Every member is static and internal. The readonly fields are assigned once in the static
	/// constructor, and DebuggerBrowsable(Never) hides them from debugger variable windows.
	/// </summary>
	internal static class CadDrawingUtil
	{
		/// <summary>
		/// Every AppendFormat call in this class passes this culture, so numbers are always written
		/// with '.' as the decimal separator, which PDF content syntax requires whatever the
		/// machine locale is.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly CultureInfo Culture;

		/// <summary>
		/// Immutable F# list of code/label pairs whose order is kept from the static constructor,
		/// so "E1" is the head and "S1" the last element.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly FSharpList<global::System.Tuple<string, string>> SignalLegend;

		/// <summary>
		/// Seven DxfLayer entries, kept in the order they are listed in the static constructor;
		/// each integer argument falls within the 1–9 cases that ColorToCmyk maps explicitly.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly FSharpList<global::Melronor.Export.Abstractions.DxfLayer> DxfLayers;

		/// <summary>
		/// A literal 4-tuple of doubles that does not depend on any other field.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly global::System.Tuple<double, double, double, double> TitleBlockRect;

		/// <summary>
		/// The four EquipmentPanel values are copied from EquipmentLayoutCadEmitter.PlanBounds
		/// (Item1 is X, Item2 is Y, Item3 is Width, Item4 is Height), so they change only when that
		/// tuple does.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly double EquipmentPanelY;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly double EquipmentPanelX;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly double EquipmentPanelWidth;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly double EquipmentPanelHeight;

		/// <summary>
		/// A literal 4-tuple. It is independent of ScheduleX, ScheduleY, ScheduleWidth and
		/// ScheduleHeight below, which are read from a different source, so editing one does not
		/// move the other.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly global::System.Tuple<double, double, double, double> ScheduleRect;

		/// <summary>
		/// The four Schedule values are copied from EquipmentLayoutCadEmitter.ElevationBounds in
		/// the same Item1..Item4 order as the equipment panel values: X, Y, Width, Height.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly double ScheduleY;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly double ScheduleX;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly double ScheduleWidth;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly double ScheduleHeight;

		/// <summary>
		/// A literal (x, y) pair that is not derived from any emitter bounds.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly global::System.Tuple<double, double> NotePosition;

		/// <summary>
		/// BalloonX and BalloonY are Item1 and Item2 of EquipmentLayoutCadEmitter.ColumnExtent.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly double BalloonX;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly double BalloonY;

		/// <summary>
		/// Eleven column header strings, kept in list order. The last three are in Korean, and any
		/// writer that only emits ASCII will turn each of their characters into '?'.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static readonly FSharpList<string> ScheduleHeaders;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static int CurrentPageIndex;

		/// <summary>
		/// Runs once, before the first use of any member. Reading EquipmentLayoutCadEmitter's
		/// tuples here forces that type's static initialization first, so its bounds must not
		/// depend back on these fields.
		/// </summary>
		static CadDrawingUtil()
		{
			Culture = CultureInfo.InvariantCulture;
			// FSharpList.Cons prepends, so nesting the calls this way keeps the written order: the
			// outermost Cons gives the head element.
			SignalLegend = FSharpList<global::System.Tuple<string, string>>.Cons(new global::System.Tuple<string, string>("E1", "MAIN POWER"),
				FSharpList<global::System.Tuple<string, string>>.Cons(new global::System.Tuple<string, string>("A1", "PNEUMATIC AIR"),
				FSharpList<global::System.Tuple<string, string>>.Cons(new global::System.Tuple<string, string>("N1", "PLC NETWORK"),
				FSharpList<global::System.Tuple<string, string>>.Cons(new global::System.Tuple<string, string>("S1", "SAFETY CIRCUIT"),
				FSharpList<global::System.Tuple<string, string>>.Empty))));
			// Built with the same nested-Cons pattern, so CENTER_LINE is the head of the list and
			// NOTE_TEXT the tail element.
			DxfLayers = FSharpList<DxfLayer>.Cons(new DxfLayer("CENTER_LINE", 8, "CENTER", 0.18),
				FSharpList<DxfLayer>.Cons(new DxfLayer("LOGICAL_BLOCK", 5, "DASHED", 0.18),
				FSharpList<DxfLayer>.Cons(new DxfLayer("OP_PANEL", 4, "Continuous", 0.25),
				FSharpList<DxfLayer>.Cons(new DxfLayer("PROCESS_FLOW", 4, "Continuous", 0.25),
				FSharpList<DxfLayer>.Cons(new DxfLayer("WALKWAY_AISLE", 3, "DASHED", 0.18),
				FSharpList<DxfLayer>.Cons(new DxfLayer("INTERLOCK_ZONE", 1, "DASHED", 0.25),
				FSharpList<DxfLayer>.Cons(new DxfLayer("NOTE_TEXT", 7, "Continuous", 0.18),
				FSharpList<DxfLayer>.Empty)))))));
			TitleBlockRect = new global::System.Tuple<double, double, double, double>(23.0, 304.0, 558.0, 277.0);
			// Y is assigned before X, but each value still comes from the matching tuple item, so
			// the assignment order has no effect.
			EquipmentPanelY = EquipmentLayoutCadEmitter.PlanBounds.Item2;
			EquipmentPanelX = EquipmentLayoutCadEmitter.PlanBounds.Item1;
			EquipmentPanelWidth = EquipmentLayoutCadEmitter.PlanBounds.Item3;
			EquipmentPanelHeight = EquipmentLayoutCadEmitter.PlanBounds.Item4;
			ScheduleRect = new global::System.Tuple<double, double, double, double>(23.0, 70.0, 558.0, 228.0);
			// Same item mapping as the equipment panel: Item2→Y, Item1→X, Item3→Width,
			// Item4→Height.
			ScheduleY = EquipmentLayoutCadEmitter.ElevationBounds.Item2;
			ScheduleX = EquipmentLayoutCadEmitter.ElevationBounds.Item1;
			ScheduleWidth = EquipmentLayoutCadEmitter.ElevationBounds.Item3;
			ScheduleHeight = EquipmentLayoutCadEmitter.ElevationBounds.Item4;
			NotePosition = new global::System.Tuple<double, double>(585.0, 244.0);
			BalloonX = EquipmentLayoutCadEmitter.ColumnExtent.Item1;
			BalloonY = EquipmentLayoutCadEmitter.ColumnExtent.Item2;
			// Eleven headers in display order, built head-first like the other lists.
			ScheduleHeaders = FSharpList<string>.Cons("NO",
				FSharpList<string>.Cons("UnitID / SceneNode",
				FSharpList<string>.Cons("System.Flow.Work",
				FSharpList<string>.Cons("AssetID",
				FSharpList<string>.Cons("KIND",
				FSharpList<string>.Cons("X (mm)",
				FSharpList<string>.Cons("Y (mm)",
				FSharpList<string>.Cons("Z (mm)",
				FSharpList<string>.Cons("공정시간(ms)",
				FSharpList<string>.Cons("완료센서(%IX)",
				FSharpList<string>.Cons("구동출력(%QX)",
				FSharpList<string>.Empty)))))))))));
		}

		/// <summary>
		/// Looks up a fixed 4-tuple for a color index. Indexes 1 through 9 each have their own
		/// entry; 0, negative numbers and anything above 9 all fall to the default tuple. The
		/// callers read Item1–Item3 as three color operands, and AppendStrokeColor also uses Item4
		/// as the line width.
		/// </summary>
		internal static global::System.Tuple<double, double, double, double> ColorToCmyk(int color)
		{
			switch (color)
			{
				case 1:
					return new global::System.Tuple<double, double, double, double>(0.8, 0.08, 0.12, 0.34);
				case 2:
					return new global::System.Tuple<double, double, double, double>(0.68, 0.36, 0, 0.3);
				case 3:
					return new global::System.Tuple<double, double, double, double>(0.04, 0.44, 0.2, 0.32);
				case 4:
					return new global::System.Tuple<double, double, double, double>(0, 0.38, 0.62, 0.3);
				case 5:
					return new global::System.Tuple<double, double, double, double>(0.08, 0.26, 0.74, 0.32);
				case 6:
					return new global::System.Tuple<double, double, double, double>(0.54, 0.1, 0.68, 0.3);
				case 7:
					return new global::System.Tuple<double, double, double, double>(0.05, 0.08, 0.14, 0.38);
				case 8:
					return new global::System.Tuple<double, double, double, double>(0.24, 0.3, 0.38, 0.18);
				case 9:
					return new global::System.Tuple<double, double, double, double>(0.48, 0.54, 0.64, 0.14);
				// Shared fallback for every index outside 1–9, so an unknown color still draws
				// instead of failing.
				default:
					return new global::System.Tuple<double, double, double, double>(0.1, 0.14, 0.2, 0.26);
			}
		}

		/// <summary>
		/// Prepares a string for a PDF literal string written as "(...)". It first runs the CAD
		/// text sanitizer, then prefixes '(', ')' and '\' with a backslash so that they cannot end
		/// the literal or start an escape. Example: "A(1)\B" becomes "A\(1\)\\B". An empty
		/// sanitized string returns "".
		/// </summary>
		internal static string EscapePdfText(string raw)
		{
			// All escaping is applied to the sanitized text, not to raw, so any characters the
			// sanitizer removes or replaces never reach the escape step.
			string text = Ac1009DwgWriter.sanitizeCadText(raw);
			// The extra 8 characters of capacity cover a few escapes without regrowing the buffer;
			// longer outputs still work, because StringBuilder grows on demand.
			global::System.Text.StringBuilder stringBuilder = new global::System.Text.StringBuilder(text.Length + 8);
			// num is the last index. For an empty string it is -1, the guard below fails and the
			// loop body never runs.
			int num = text.Length - 1;
			int num2 = 0;
			if (num >= num2)
			{
				while (true)
				{
					char c = text[num2];
					// Only the three characters that are special inside a PDF literal string are
					// rewritten; every other character, including non-ASCII, is copied through
					// unchanged.
					switch (c)
					{
						case '(':
							stringBuilder.Append("\\(");
							break;
						case ')':
							stringBuilder.Append("\\)");
							break;
						default:
							if (c == '\\')
							{
								stringBuilder.Append("\\\\");
							}
							else
							{
								stringBuilder.Append(c);
							}
							break;
					}
					// The loop exits after the index equals the last position, so each character
					// is visited exactly once, with no separate length test inside the loop.
					if (num2 == num)
					{
						break;
					}
					num2++;
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Writes a stroke color and line width only when color index c differs from the cached one
		/// in curStrokeColor, then updates the cache. Because the width comes from the same tuple,
		/// the width can only change together with the color index. Example for c = 3: "0.040 0.440
		/// 0.200 RG 0.32 w".
		/// </summary>
		internal static void AppendStrokeColor(global::System.Text.StringBuilder cs, FSharpRef<int> curStrokeColor, int c)
		{
			if (c != curStrokeColor.contents)
			{
				global::System.Tuple<double, double, double, double> tuple = ColorToCmyk(c);
				double item = tuple.Item1;
				double item2 = tuple.Item4;
				double item3 = tuple.Item2;
				double item4 = tuple.Item3;
				// The order of the locals is shuffled, but the output is Item1, Item2, Item3 as
				// the three RG operands (three decimals each), then Item4 as the w operand (two
				// decimals).
				cs.AppendFormat(Culture, "{0:F3} {1:F3} {2:F3} RG {3:F2} w\n", new object[]
				{
					item,
					item3,
					item4,
					item2
				});
				// The cache is updated only after the operator has been written, so the next
				// primitive with the same index emits nothing.
				curStrokeColor.contents = c;
			}
		}

		/// <summary>
		/// Same caching as AppendStrokeColor, but it uses a separate cache and writes only
		/// Item1–Item3 with the lowercase "rg" fill operator. Item4 is ignored, so text fills never
		/// change the line width. Example for c = 1: "0.800 0.080 0.120 rg".
		/// </summary>
		internal static void AppendFillColor(global::System.Text.StringBuilder cs, FSharpRef<int> curFillColor, int c)
		{
			if (c != curFillColor.contents)
			{
				global::System.Tuple<double, double, double, double> tuple = ColorToCmyk(c);
				double item = tuple.Item1;
				double item2 = tuple.Item2;
				double item3 = tuple.Item3;
				// Passing three arguments directly selects the params overload; the result is the
				// same as passing the object array used in the stroke variant.
				cs.AppendFormat(Culture, "{0:F3} {1:F3} {2:F3} rg\n", item, item2, item3);
				curFillColor.contents = c;
			}
		}

		/// <summary>
		/// Builds one page's content stream. It paints the page white in points, then scales user
		/// space by ptPerMm so that every primitive coordinate is read in millimetres. If originX
		/// is nonzero, it shifts left by originX millimetres, and then it emits each primitive in
		/// list order. The returned bytes are ASCII and are framed by a q/Q pair, so the graphics
		/// state does not leak into other content.
		/// </summary>
		internal static byte[] BuildPageContent(double ptPerMm, double pageW, double pageH, global::System.Collections.Generic.List<Ac1009DwgWriter.CadPrimitive> primitives, double originX)
		{
			// Capacity guess of about 48 characters per primitive plus a fixed header allowance;
			// it only affects reallocation, not output.
			global::System.Text.StringBuilder stringBuilder = new global::System.Text.StringBuilder(primitives.Count * 48 + 256);
			// The white rectangle uses pageW and pageH in points, because it is drawn before the
			// cm scale. "1 J 1 j" sets round line caps and joins for every stroke that follows.
			// Example with ptPerMm 2.834646: the matrix is "2.834646 0 0 2.834646 0 0 cm".
			stringBuilder.AppendFormat(Culture, "q\n1 1 1 rg 0 0 {0:F2} {1:F2} re f\n{2:F6} 0 0 {2:F6} 0 0 cm\n1 J 1 j\n", pageW, pageH, ptPerMm);
			// The translation comes after the scale, so originX is in millimetres. Skipping it
			// when the value is zero keeps the stream free of an identity transform.
			if (originX != 0)
			{
				stringBuilder.AppendFormat(Culture, "1 0 0 1 {0:F2} 0 cm\n", -originX);
			}
			// Both caches start at -1 so that the first stroked and the first filled primitive
			// always emit a color. A primitive whose color index is itself -1 would match the
			// start value and emit nothing.
			FSharpRef<int> curStrokeColor = new global::Microsoft.FSharp.Core.FSharpRef<int>(-1);
			FSharpRef<int> curFillColor = new global::Microsoft.FSharp.Core.FSharpRef<int>(-1);
			global::System.Collections.Generic.List<Ac1009DwgWriter.CadPrimitive>.Enumerator enumerator = primitives.GetEnumerator();
			try
			{
				// Primitives are drawn in list order, so later entries paint over earlier ones.
				while (enumerator.MoveNext())
				{
					Ac1009DwgWriter.CadPrimitive current = enumerator.Current;
					Ac1009DwgWriter.CadPrimitive cadPrimitive = current;
					double num;
					double num2;
					double num3;
					double num4;
					int color;
					switch (cadPrimitive)
					{
						// A circle is stroked with its color, and its outline is drawn as four
						// cubic Bézier quarter arcs.
						case Ac1009DwgWriter.CadPrimitive.CadPrimCircle cadPrimCircle:
						{
							num = cadPrimCircle.r;
							num2 = cadPrimCircle.cy;
							num3 = cadPrimCircle.cx;
							color = cadPrimCircle.color;
							AppendStrokeColor(stringBuilder, curStrokeColor, color);
							// The control-point offset is r × 0.55228475, the usual factor for
							// approximating a quarter circle with one cubic Bézier. Example: r =
							// 10 gives an offset of about 5.52.
							num4 = num * 0.55228475;
							// The path starts at (cx+r, cy) and runs counter-clockwise through the
							// top (cx, cy+r), the left (cx−r, cy) and the bottom (cx, cy−r), then
							// back to the start, and S strokes it without filling.
							stringBuilder.AppendFormat(Culture, "{0:F2} {1:F2} m {0:F2} {2:F2} {3:F2} {4:F2} {5:F2} {4:F2} c {6:F2} {4:F2} {7:F2} {2:F2} {7:F2} {1:F2} c {7:F2} {8:F2} {6:F2} {9:F2} {5:F2} {9:F2} c {3:F2} {9:F2} {0:F2} {8:F2} {0:F2} {1:F2} c S\n", new object[]
							{
								num3 + num,
								num2,
								num2 + num4,
								num3 + num4,
								num2 + num,
								num3,
								num3 - num4,
								num3 - num,
								num2 - num4,
								num2 - num
							});
							break;
						}
						// Text uses the fill color, not the stroke color, because PDF paints
						// glyphs with the non-stroking color in the default text render mode.
						case Ac1009DwgWriter.CadPrimitive.CadPrimText cadPrimText:
						{
							num = cadPrimText.y;
							num2 = cadPrimText.x;
							string text = cadPrimText.text;
							num3 = cadPrimText.height;
							int color2 = cadPrimText.color;
							string text2 = EscapePdfText(text);
							// Text that escapes to an empty string is skipped completely,
							// including its color change, so the fill cache is left untouched.
							if (text2.Length > 0)
							{
								AppendFillColor(stringBuilder, curFillColor, color2);
								// The font size is the height scaled by 1.12 with a floor of 4
								// user units (mm here). Example: a height of 2.5 gives 2.8, which
								// is raised to 4.0, while a height of 5 gives 5.6.
								num4 = Math.Max(4.0, num3 * 1.12);
								// 74 Tz sets horizontal scaling to 74 percent. Font resource /F1
								// must be present in the page's resources, which WritePageObject
								// declares. Td places the text at (x, y) in millimetres.
								stringBuilder.AppendFormat(Culture, "BT 74 Tz /F1 {0:F2} Tf {1:F2} {2:F2} Td ({3}) Tj ET\n", new object[]
								{
									num4,
									num2,
									num,
									text2
								});
							}
							break;
						}
						// Any primitive that is neither a circle nor a text is cast to a line, so
						// a primitive of any other kind would throw InvalidCastException here.
						default:
						{
							Ac1009DwgWriter.CadPrimitive.CadPrimLine cadPrimLine = (Ac1009DwgWriter.CadPrimitive.CadPrimLine)current;
							num = cadPrimLine.y2;
							num2 = cadPrimLine.y1;
							num3 = cadPrimLine.x2;
							num4 = cadPrimLine.x1;
							color = cadPrimLine.color;
							AppendStrokeColor(stringBuilder, curStrokeColor, color);
							// A single segment from (x1, y1) to (x2, y2), stroked at once;
							// consecutive lines are not joined into one path.
							stringBuilder.AppendFormat(Culture, "{0:F2} {1:F2} m {2:F2} {3:F2} l S\n", new object[]
							{
								num4,
								num2,
								num3,
								num
							});
							break;
						}
					}
				}
			}
			finally
			{
				enumerator.Dispose();
			}
			// Restores the state saved by the initial q, which undoes the scale, the translation,
			// the colors and the line settings.
			stringBuilder.Append("Q\n");
			// Encoding.ASCII replaces every non-ASCII character with '?', so escaped text keeps
			// only ASCII glyphs in the final bytes.
			return global::System.Text.Encoding.ASCII.GetBytes(stringBuilder.ToString());
		}

		/// <summary>
		/// Maps a page index to its PDF object number: page 0 is object 3, and page k ≥ 1 is 8 +
		/// 2(k−1). Example: k = 1 → 8, k = 2 → 10. Together with GetContentObjectId this gives each
		/// page a pair of consecutive numbers from page 1 on.
		/// </summary>
		internal static int GetPageObjectId(int k)
		{
			if (k == 0)
			{
				return 3;
			}
			return 8 + 2 * (k - 1);
		}

		/// <summary>
		/// Maps a page index to its content-stream object number: page 0 is object 6, and page k ≥
		/// 1 is 9 + 2(k−1), always one above the page object. Example: k = 2 → 11.
		/// </summary>
		internal static int GetContentObjectId(int k)
		{
			if (k == 0)
			{
				return 6;
			}
			return 9 + 2 * (k - 1);
		}

		/// <summary>
		/// Writes the ASCII bytes of s at the stream's current position, which advances the
		/// Position that the offset bookkeeping reads.
		/// </summary>
		internal static void WriteAscii(global::System.IO.MemoryStream ms, string s)
		{
			byte[] bytes = global::System.Text.Encoding.ASCII.GetBytes(s);
			ms.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Writes the page dictionary for page k. It names object 2 as the parent, fonts 4 and 5 as
		/// /F1 and /F2, and the content stream from GetContentObjectId(k). The MediaBox uses pageW
		/// and pageH with two decimals.
		/// </summary>
		internal static void WritePageObject(double pageW, double pageH, global::System.IO.MemoryStream ms, int[] offsets, int k)
		{
			// The byte position is stored before anything is written, so offsets[id] points at the
			// start of "N 0 obj". offsets must have room for the largest object id used.
			offsets[GetPageObjectId(k)] = (int)ms.Position;
			global::System.IO.MemoryStream ms2 = ms;
			// The F# printf format takes the page id, width, height and content id, in that order;
			// InvokeFast applies all four arguments at once.
			FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, string>>>> plog_Inner = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, string>>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, string>>>>, Unit, string, string, global::System.Tuple<int, double, double, int>>("%d 0 obj\n<< /Type /Page /Parent 2 0 R /MediaBox [0 0 %.2f %.2f] /Resources << /Font << /F1 4 0 R /F2 5 0 R >> >> /Contents %d 0 R >>\nendobj\n"));
			WriteAscii(ms2, FSharpFunc<int, double>.InvokeFast<double, int, string>(plog_Inner, GetPageObjectId(k), pageW, pageH, GetContentObjectId(k)));
		}

		/// <summary>
		/// Writes content stream k as an object. It records its start offset, writes a header whose
		/// /Length is the exact byte count of streams[k], then the raw bytes, then the closing
		/// keywords. Example: a 120-byte stream for k = 0 starts with "6 0 obj\n&lt;&lt; /Length
		/// 120 &gt;&gt;\nstream\n".
		/// </summary>
		internal static void WriteContentStream(byte[][] streams, global::System.IO.MemoryStream ms, int[] offsets, int k)
		{
			offsets[GetContentObjectId(k)] = (int)ms.Position;
			global::System.IO.MemoryStream ms2 = ms;
			FSharpFunc<int, FSharpFunc<int, string>> plog_Inner = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, global::System.Tuple<int, int>>("%d 0 obj\n<< /Length %d >>\nstream\n"));
			// The length is taken from the byte array itself, so it always matches the bytes
			// written; the newline after "stream" and the one before "endstream" are not counted,
			// as PDF requires.
			WriteAscii(ms2, FSharpFunc<int, int>.InvokeFast<string>(plog_Inner, GetContentObjectId(k), streams[k].Length));
			ms.Write(streams[k], 0, streams[k].Length);
			// The closing keywords go after the data, so the stream bytes must not be changed
			// between measuring and writing.
			WriteAscii(ms, "\nendstream\nendobj\n");
		}

		/// <summary>
		/// Orders title blocks by owner, drawnBy, checkedBy, approvedBy, then issueDate, each
		/// compared with string.CompareOrdinal. It returns the first nonzero result unchanged, so
		/// the sign matters but the magnitude is whatever CompareOrdinal gives. A null string sorts
		/// before any non-null one.
		/// </summary>
		internal static int CompareTitleBlocksGeneric(LayoutTitleBlock _, LayoutTitleBlock obj, Unit unitVar)
		{
			int num = string.CompareOrdinal(_.owner, obj.owner);
			if (num < 0)
			{
				return num;
			}
			if (num > 0)
			{
				return num;
			}
			int num2 = string.CompareOrdinal(_.drawnBy, obj.drawnBy);
			if (num2 < 0)
			{
				return num2;
			}
			if (num2 > 0)
			{
				return num2;
			}
			int num3 = string.CompareOrdinal(_.checkedBy, obj.checkedBy);
			if (num3 < 0)
			{
				return num3;
			}
			if (num3 > 0)
			{
				return num3;
			}
			int num4 = string.CompareOrdinal(_.approvedBy, obj.approvedBy);
			if (num4 < 0)
			{
				return num4;
			}
			if (num4 > 0)
			{
				return num4;
			}
			// The last key decides the result once all earlier keys tie; two nulls compare as 0.
			return string.CompareOrdinal(_.issueDate, obj.issueDate);
		}

		/// <summary>
		/// Applies the same field order and ordinal rules as CompareTitleBlocksGeneric; the two
		/// bodies match line for line.
		/// </summary>
		internal static int CompareTitleBlocks(LayoutTitleBlock _, LayoutTitleBlock objTemp, Unit unitVar)
		{
			int num = string.CompareOrdinal(_.owner, objTemp.owner);
			if (num < 0)
			{
				return num;
			}
			if (num > 0)
			{
				return num;
			}
			int num2 = string.CompareOrdinal(_.drawnBy, objTemp.drawnBy);
			if (num2 < 0)
			{
				return num2;
			}
			if (num2 > 0)
			{
				return num2;
			}
			int num3 = string.CompareOrdinal(_.checkedBy, objTemp.checkedBy);
			if (num3 < 0)
			{
				return num3;
			}
			if (num3 > 0)
			{
				return num3;
			}
			int num4 = string.CompareOrdinal(_.approvedBy, objTemp.approvedBy);
			if (num4 < 0)
			{
				return num4;
			}
			if (num4 > 0)
			{
				return num4;
			}
			return string.CompareOrdinal(_.issueDate, objTemp.issueDate);
		}

		/// <summary>
		/// Folds seven string fields, from issueDate back to drawingNo, into one int. Each step
		/// sets num = -1640531527 + (fieldHash + (num &lt;&lt; 6) + (num &gt;&gt; 2)), with
		/// unchecked wrap-around, and a null field contributes 0. Example: if every field is null,
		/// the first step gives -1640531527.
		/// </summary>
		internal static int HashTitleBlock(LayoutTitleBlock _, Unit unitVar)
		{
			int num = 0;
			// Because each step mixes in the previous num, field order matters: swapping the
			// values of two fields normally changes the hash.
			num = -1640531527 + ((_.issueDate != null ? _.issueDate.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
			num = -1640531527 + ((_.approvedBy != null ? _.approvedBy.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
			num = -1640531527 + ((_.checkedBy != null ? _.checkedBy.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
			num = -1640531527 + ((_.drawnBy != null ? _.drawnBy.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
			num = -1640531527 + ((_.owner != null ? _.owner.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
			num = -1640531527 + ((_.revision != null ? _.revision.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
			num = -1640531527 + ((_.drawingNo != null ? _.drawingNo.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
			// The hash rests on string.GetHashCode, so it is only as stable as that method is, for
			// example across processes.
			return num;
		}

		/// <summary>
		/// Compares the schedule-row fields that follow assetId: kind, then positionMm, then
		/// durationMs, sensorInput and actuatorOutput. It is the tail step of CompareScheduleRows
		/// and does not look at rowNo, unitId, workPath or assetId itself.
		/// </summary>
		internal static int CompareScheduleRowsGeneric(LayoutScheduleRow _, LayoutScheduleRow obj, Unit unitVar)
		{
			int num = string.CompareOrdinal(_.kind, obj.kind);
			if (num < 0)
			{
				return num;
			}
			if (num > 0)
			{
				return num;
			}
			// positionMm is an F# option of an (x, y, z) tuple, compared through the generic
			// comparer. Under F# structural comparison None sorts before Some, and tuples compare
			// element by element.
			int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<global::System.Tuple<double, double, double>>>(LanguagePrimitives.GenericComparer, _.positionMm, obj.positionMm);
			if (num2 < 0)
			{
				return num2;
			}
			if (num2 > 0)
			{
				return num2;
			}
			// (a > b) − (a < b) yields only -1, 0 or 1 and cannot overflow the way a − b could.
			// Example: 5 vs 9 gives 0 − 1 = -1.
			int num3 = (_.durationMs > obj.durationMs ? 1 : 0) - (_.durationMs < obj.durationMs ? 1 : 0);
			if (num3 < 0)
			{
				return num3;
			}
			if (num3 > 0)
			{
				return num3;
			}
			num = string.CompareOrdinal(_.sensorInput, obj.sensorInput);
			if (num < 0)
			{
				return num;
			}
			if (num > 0)
			{
				return num;
			}
			return string.CompareOrdinal(_.actuatorOutput, obj.actuatorOutput);
		}

		/// <summary>
		/// Full ordering of schedule rows: rowNo, unitId, workPath and assetId here, then
		/// CompareScheduleRowsGeneric for kind, positionMm, durationMs, sensorInput and
		/// actuatorOutput. This sequence covers the same nine fields that HashScheduleRow mixes.
		/// </summary>
		internal static int CompareScheduleRows(LayoutScheduleRow _, LayoutScheduleRow obj, Unit unitVar)
		{
			int num = (_.rowNo > obj.rowNo ? 1 : 0) - (_.rowNo < obj.rowNo ? 1 : 0);
			if (num < 0)
			{
				return num;
			}
			if (num > 0)
			{
				return num;
			}
			num = string.CompareOrdinal(_.unitId, obj.unitId);
			if (num < 0)
			{
				return num;
			}
			if (num > 0)
			{
				return num;
			}
			num = string.CompareOrdinal(_.workPath, obj.workPath);
			if (num < 0)
			{
				return num;
			}
			if (num > 0)
			{
				return num;
			}
			int num2 = string.CompareOrdinal(_.assetId, obj.assetId);
			if (num2 < 0)
			{
				return num2;
			}
			if (num2 > 0)
			{
				return num2;
			}
			// Delegates only after all four leading keys tie, so the remaining fields act purely
			// as tie-breakers.
			return CompareScheduleRowsGeneric(_, obj, null);
		}

		/// <summary>
		/// Same field order as CompareScheduleRowsGeneric, except that positionMm is compared with
		/// the caller's comparer instead of the default generic comparer.
		/// </summary>
		internal static int CompareScheduleRowsWithComparer(IComparer comp, LayoutScheduleRow _, LayoutScheduleRow objTemp, Unit unitVar)
		{
			int num = string.CompareOrdinal(_.kind, objTemp.kind);
			if (num < 0)
			{
				return num;
			}
			if (num > 0)
			{
				return num;
			}
			int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<global::System.Tuple<double, double, double>>>(comp, _.positionMm, objTemp.positionMm);
			if (num2 < 0)
			{
				return num2;
			}
			if (num2 > 0)
			{
				return num2;
			}
			int num3 = (_.durationMs > objTemp.durationMs ? 1 : 0) - (_.durationMs < objTemp.durationMs ? 1 : 0);
			if (num3 < 0)
			{
				return num3;
			}
			if (num3 > 0)
			{
				return num3;
			}
			num = string.CompareOrdinal(_.sensorInput, objTemp.sensorInput);
			if (num < 0)
			{
				return num;
			}
			if (num > 0)
			{
				return num;
			}
			return string.CompareOrdinal(_.actuatorOutput, objTemp.actuatorOutput);
		}

		/// <summary>
		/// Boxed entry point for schedule-row comparison. It checks the runtime type of obj, but
		/// reads the fields from objTemp, so callers must pass the same instance in both
		/// parameters. The keys are rowNo, unitId, workPath, assetId, then
		/// CompareScheduleRowsWithComparer.
		/// </summary>
		internal static int CompareScheduleRowsBoxed(IComparer comp, LayoutScheduleRow _, object obj, LayoutScheduleRow objTemp, Unit unitVar)
		{
			// A null obj or one of another type fails this test.
			if (obj is LayoutScheduleRow)
			{
				int num = (_.rowNo > objTemp.rowNo ? 1 : 0) - (_.rowNo < objTemp.rowNo ? 1 : 0);
				if (num < 0)
				{
					return num;
				}
				if (num > 0)
				{
					return num;
				}
				num = string.CompareOrdinal(_.unitId, objTemp.unitId);
				if (num < 0)
				{
					return num;
				}
				if (num > 0)
				{
					return num;
				}
				num = string.CompareOrdinal(_.workPath, objTemp.workPath);
				if (num < 0)
				{
					return num;
				}
				if (num > 0)
				{
					return num;
				}
				int num2 = string.CompareOrdinal(_.assetId, objTemp.assetId);
				if (num2 < 0)
				{
					return num2;
				}
				if (num2 > 0)
				{
					return num2;
				}
				return CompareScheduleRowsWithComparer(comp, _, objTemp, null);
			}
			// Anything that is not a LayoutScheduleRow, including null, makes this row compare as
			// greater.
			return 1;
		}

		/// <summary>
		/// Folds all nine row fields, from actuatorOutput back to rowNo, with the same mixing step
		/// as HashTitleBlock. Null strings contribute 0, and positionMm is hashed through comp so
		/// that it agrees with comp's equality.
		/// </summary>
		internal static int HashScheduleRow(IEqualityComparer comp, LayoutScheduleRow _, Unit unitVar)
		{
			int num = 0;
			num = -1640531527 + ((_.actuatorOutput != null ? _.actuatorOutput.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
			num = -1640531527 + ((_.sensorInput != null ? _.sensorInput.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
			// Integer fields are added directly, not hashed. Example: because rowNo is mixed in
			// last, two rows differing only by rowNo 1 vs 2 get hashes exactly 1 apart.
			num = -1640531527 + (_.durationMs + ((num << 6) + (num >> 2)));
			num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<global::System.Tuple<double, double, double>>>(comp, _.positionMm) + ((num << 6) + (num >> 2)));
			num = -1640531527 + ((_.kind != null ? _.kind.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
			num = -1640531527 + ((_.assetId != null ? _.assetId.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
			num = -1640531527 + ((_.workPath != null ? _.workPath.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
			num = -1640531527 + ((_.unitId != null ? _.unitId.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
			num = -1640531527 + (_.rowNo + ((num << 6) + (num >> 2)));
			return num;
		}

		/// <summary>
		/// Field-by-field equality in the order rowNo, unitId, workPath, assetId, kind, positionMm,
		/// durationMs, sensorInput, actuatorOutput, stopping at the first mismatch. Static
		/// string.Equals treats two nulls as equal. obj is dereferenced without a null check.
		/// </summary>
		internal static bool EqualScheduleRowsWithComparer(LayoutScheduleRow _, LayoutScheduleRow obj, IEqualityComparer comp, Unit unitVar)
		{
			if (_.rowNo == obj.rowNo)
			{
				if (string.Equals(_.unitId, obj.unitId))
				{
					if (string.Equals(_.workPath, obj.workPath))
					{
						if (string.Equals(_.assetId, obj.assetId))
						{
							if (string.Equals(_.kind, obj.kind))
							{
								if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<global::System.Tuple<double, double, double>>>(comp, _.positionMm, obj.positionMm))
								{
									if (_.durationMs == obj.durationMs)
									{
										if (string.Equals(_.sensorInput, obj.sensorInput))
										{
											return string.Equals(_.actuatorOutput, obj.actuatorOutput);
										}
										return false;
									}
									return false;
								}
								return false;
							}
							return false;
						}
						return false;
					}
					return false;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Same field sequence as EqualScheduleRowsWithComparer, but it returns false for a null
		/// obj, and positionMm uses F# ER equality, under which NaN coordinates compare equal to
		/// each other.
		/// </summary>
		internal static bool EqualScheduleRows(LayoutScheduleRow _, LayoutScheduleRow obj, Unit unitVar)
		{
			// This guard is the only null handling in the schedule-row equality pair.
			if (obj != null)
			{
				if (_.rowNo == obj.rowNo)
				{
					if (string.Equals(_.unitId, obj.unitId))
					{
						if (string.Equals(_.workPath, obj.workPath))
						{
							if (string.Equals(_.assetId, obj.assetId))
							{
								if (string.Equals(_.kind, obj.kind))
								{
									if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<global::System.Tuple<double, double, double>>>(_.positionMm, obj.positionMm))
									{
										if (_.durationMs == obj.durationMs)
										{
											if (string.Equals(_.sensorInput, obj.sensorInput))
											{
												return string.Equals(_.actuatorOutput, obj.actuatorOutput);
											}
											return false;
										}
										return false;
									}
									return false;
								}
								return false;
							}
							return false;
						}
						return false;
					}
					return false;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Finishes a line comparison after the caller has compared the layer and x1: it checks y1,
		/// then x2, then y2. Each coordinate uses direct &lt;, &gt; and ==, and only when a NaN
		/// makes all three false does it ask the generic comparer.
		/// </summary>
		internal static int CompareLines(SheetPrimitive.SLine thisCast, SheetPrimitive.SLine objCast, Unit unitVar)
		{
			IComparer genericComparer = LanguagePrimitives.GenericComparer;
			double num = thisCast._y1;
			double num2 = objCast._y1;
			// Nested ternary: a < b → -1, a > b → 1, a == b → 0; otherwise (a NaN is involved) the
			// generic comparer decides.
			int num3 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num, num2) : 0) : 1) : -1;
			int num4 = num3;
			if (num4 < 0)
			{
				return num4;
			}
			if (num4 > 0)
			{
				return num4;
			}
			num = thisCast._x2;
			num2 = objCast._x2;
			int num5 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num, num2) : 0) : 1) : -1;
			int num6 = num5;
			if (num6 < 0)
			{
				return num6;
			}
			if (num6 > 0)
			{
				return num6;
			}
			num = thisCast._y2;
			num2 = objCast._y2;
			return (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num, num2) : 0) : 1) : (-1);
		}

		/// <summary>
		/// Finishes a rectangle comparison after the caller has compared the layer and x: it checks
		/// y, then w, then h, with the same NaN fallback as CompareLines.
		/// </summary>
		internal static int CompareRects(SheetPrimitive.SRect thisCast, SheetPrimitive.SRect objCast, Unit unitVar)
		{
			IComparer genericComparer = LanguagePrimitives.GenericComparer;
			double num = thisCast._y;
			double num2 = objCast._y;
			int num3 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num, num2) : 0) : 1) : -1;
			int num4 = num3;
			if (num4 < 0)
			{
				return num4;
			}
			if (num4 > 0)
			{
				return num4;
			}
			num = thisCast._w;
			num2 = objCast._w;
			int num5 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num, num2) : 0) : 1) : -1;
			int num6 = num5;
			if (num6 < 0)
			{
				return num6;
			}
			if (num6 > 0)
			{
				return num6;
			}
			num = thisCast._h;
			num2 = objCast._h;
			return (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num, num2) : 0) : 1) : (-1);
		}

		/// <summary>
		/// Compares circles by cx, cy, then r. The caller has only compared the layer, so the full
		/// circle order is layer, cx, cy, r.
		/// </summary>
		internal static int CompareCircles(SheetPrimitive.SCircle thisCast, SheetPrimitive.SCircle objCast, Unit unitVar)
		{
			IComparer genericComparer = LanguagePrimitives.GenericComparer;
			double num = thisCast._cx;
			double num2 = objCast._cx;
			int num3 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num, num2) : 0) : 1) : -1;
			int num4 = num3;
			if (num4 < 0)
			{
				return num4;
			}
			if (num4 > 0)
			{
				return num4;
			}
			num = thisCast._cy;
			num2 = objCast._cy;
			int num5 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num, num2) : 0) : 1) : -1;
			int num6 = num5;
			if (num6 < 0)
			{
				return num6;
			}
			if (num6 > 0)
			{
				return num6;
			}
			num = thisCast._r;
			num2 = objCast._r;
			return (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num, num2) : 0) : 1) : (-1);
		}

		/// <summary>
		/// Finishes a text comparison after the caller has compared the layer and x: it checks y,
		/// then height, then the text ordinally.
		/// </summary>
		internal static int CompareTexts(SheetPrimitive.SText thisCast, SheetPrimitive.SText objCast, Unit unitVar)
		{
			IComparer genericComparer = LanguagePrimitives.GenericComparer;
			double num = thisCast._y;
			double num2 = objCast._y;
			int num3 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num, num2) : 0) : 1) : -1;
			int num4 = num3;
			if (num4 < 0)
			{
				return num4;
			}
			if (num4 > 0)
			{
				return num4;
			}
			num = thisCast._height;
			num2 = objCast._height;
			int num5 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num, num2) : 0) : 1) : -1;
			int num6 = num5;
			if (num6 < 0)
			{
				return num6;
			}
			if (num6 > 0)
			{
				return num6;
			}
			return string.CompareOrdinal(thisCast._text, objCast._text);
		}

		/// <summary>
		/// The last three keys of a dimension: y2, offset, then the label compared ordinally. It
		/// runs after CompareDimensionsOrdered has checked y1 and x2.
		/// </summary>
		internal static int CompareDimensions(SheetPrimitive.SDimension thisCast, SheetPrimitive.SDimension objCast, Unit unitVar)
		{
			IComparer genericComparer = LanguagePrimitives.GenericComparer;
			double num = thisCast._y2;
			double num2 = objCast._y2;
			int num3 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num, num2) : 0) : 1) : -1;
			int num4 = num3;
			if (num4 < 0)
			{
				return num4;
			}
			if (num4 > 0)
			{
				return num4;
			}
			num = thisCast._offset;
			num2 = objCast._offset;
			int num5 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num, num2) : 0) : 1) : -1;
			int num6 = num5;
			if (num6 < 0)
			{
				return num6;
			}
			if (num6 > 0)
			{
				return num6;
			}
			return string.CompareOrdinal(thisCast._label, objCast._label);
		}

		/// <summary>
		/// Middle stage of the dimension comparison: x1's result arrives as n. A positive n is
		/// returned at once; the caller has already returned any negative value, so otherwise it
		/// checks y1 and x2 and then CompareDimensions. Full order: layer, x1, y1, x2, y2, offset,
		/// label.
		/// </summary>
		internal static int CompareDimensionsOrdered(SheetPrimitive.SDimension thisCast, SheetPrimitive.SDimension objCast, int n, Unit unitVar)
		{
			if (n > 0)
			{
				return n;
			}
			IComparer genericComparer = LanguagePrimitives.GenericComparer;
			double num = thisCast._y1;
			double num2 = objCast._y1;
			int num3 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num, num2) : 0) : 1) : -1;
			int num4 = num3;
			if (num4 < 0)
			{
				return num4;
			}
			if (num4 > 0)
			{
				return num4;
			}
			num = thisCast._x2;
			num2 = objCast._x2;
			int num5 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num, num2) : 0) : 1) : -1;
			int num6 = num5;
			if (num6 < 0)
			{
				return num6;
			}
			if (num6 > 0)
			{
				return num6;
			}
			return CompareDimensions(thisCast, objCast, null);
		}

		/// <summary>
		/// Compares balloons by x, then y, then tag ordinally, after the caller has compared the
		/// layer.
		/// </summary>
		internal static int CompareBalloons(SheetPrimitive.SBalloon thisCast, SheetPrimitive.SBalloon objCast, Unit unitVar)
		{
			IComparer genericComparer = LanguagePrimitives.GenericComparer;
			double num = thisCast._x;
			double num2 = objCast._x;
			int num3 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num, num2) : 0) : 1) : -1;
			int num4 = num3;
			if (num4 < 0)
			{
				return num4;
			}
			if (num4 > 0)
			{
				return num4;
			}
			num = thisCast._y;
			num2 = objCast._y;
			int num5 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num, num2) : 0) : 1) : -1;
			int num6 = num5;
			if (num6 < 0)
			{
				return num6;
			}
			if (num6 > 0)
			{
				return num6;
			}
			return string.CompareOrdinal(thisCast._tag, objCast._tag);
		}

		/// <summary>
		/// Orders two sheet primitives of the same case. It dispatches on _.Tag, casts obj to that
		/// case, compares the layer first and then the case's fields. Tags 0–5 are line, rect,
		/// poly, circle, text and dimension, and any other tag is treated as a balloon. If obj
		/// holds a different case, the cast throws InvalidCastException, so callers must match tags
		/// first.
		/// </summary>
		internal static int CompareSheetPrimitives(SheetPrimitive _, SheetPrimitive obj, Unit unitVar)
		{
			switch (_.Tag)
			{
				case 0:
				{
					SheetPrimitive.SLine sLine = (SheetPrimitive.SLine)_;
					// The cast of obj assumes its tag equals _.Tag; it is not checked here.
					SheetPrimitive.SLine cast = (SheetPrimitive.SLine)obj;
					int num;
					IComparer genericComparer = LanguagePrimitives.GenericComparer;
					num = string.CompareOrdinal(sLine._layer, cast._layer);
					int num2 = num;
					if (num2 < 0)
					{
						return num2;
					}
					if (num2 > 0)
					{
						return num2;
					}
					double num3 = sLine._x1;
					double num4 = cast._x1;
					num2 = ((!(num3 < num4)) ? ((!(num3 > num4)) ? ((!(num3 == num4)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num3, num4) : 0) : 1) : (-1));
					int num5 = num2;
					if (num5 < 0)
					{
						return num5;
					}
					if (num5 > 0)
					{
						return num5;
					}
					return CompareLines(sLine, cast, null);
				}
				case 1:
				{
					SheetPrimitive.SRect sRect = (SheetPrimitive.SRect)_;
					SheetPrimitive.SRect objCast = (SheetPrimitive.SRect)obj;
					int num;
					IComparer genericComparer = LanguagePrimitives.GenericComparer;
					num = string.CompareOrdinal(sRect._layer, objCast._layer);
					int num2 = num;
					if (num2 < 0)
					{
						return num2;
					}
					if (num2 > 0)
					{
						return num2;
					}
					double num3 = sRect._x;
					double num4 = objCast._x;
					num2 = ((!(num3 < num4)) ? ((!(num3 > num4)) ? ((!(num3 == num4)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num3, num4) : 0) : 1) : (-1));
					int num5 = num2;
					if (num5 < 0)
					{
						return num5;
					}
					if (num5 > 0)
					{
						return num5;
					}
					return CompareRects(sRect, objCast, null);
				}
				case 2:
				{
					SheetPrimitive.SPoly sPoly = (SheetPrimitive.SPoly)_;
					SheetPrimitive.SPoly cast2 = (SheetPrimitive.SPoly)obj;
					int num;
					IComparer genericComparer = LanguagePrimitives.GenericComparer;
					num = string.CompareOrdinal(sPoly._layer, cast2._layer);
					int num2 = num;
					if (num2 < 0)
					{
						return num2;
					}
					if (num2 > 0)
					{
						return num2;
					}
					// F# lists compare lexicographically: point pairs are compared in order, and a
					// list that is a prefix of the other sorts first.
					FSharpList<global::System.Tuple<double, double>> points = sPoly._points;
					FSharpList<global::System.Tuple<double, double>> value = cast2._points;
					num2 = points.CompareTo((object)value, genericComparer);
					int num3 = num2;
					if (num3 < 0)
					{
						return num3;
					}
					if (num3 > 0)
					{
						return num3;
					}
					bool value2 = sPoly._closed;
					bool value3 = cast2._closed;
					// Open sorts before closed: (false, true) gives -1, (true, false) gives 1, and
					// equal flags give 0.
					return (!value2) ? ((!value3) ? (0) : (-1)) : ((!value3) ? 1 : 0);
				}
				case 3:
				{
					SheetPrimitive.SCircle sCircle = (SheetPrimitive.SCircle)_;
					SheetPrimitive.SCircle objCast2 = (SheetPrimitive.SCircle)obj;
					int num;
					num = string.CompareOrdinal(sCircle._layer, objCast2._layer);
					int num2 = num;
					if (num2 < 0)
					{
						return num2;
					}
					if (num2 > 0)
					{
						return num2;
					}
					return CompareCircles(sCircle, objCast2, null);
				}
				case 4:
				{
					SheetPrimitive.SText sText = (SheetPrimitive.SText)_;
					SheetPrimitive.SText cast3 = (SheetPrimitive.SText)obj;
					int num;
					IComparer genericComparer = LanguagePrimitives.GenericComparer;
					num = string.CompareOrdinal(sText._layer, cast3._layer);
					int num2 = num;
					if (num2 < 0)
					{
						return num2;
					}
					if (num2 > 0)
					{
						return num2;
					}
					double num3 = sText._x;
					double num4 = cast3._x;
					num2 = ((!(num3 < num4)) ? ((!(num3 > num4)) ? ((!(num3 == num4)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num3, num4) : 0) : 1) : (-1));
					int num5 = num2;
					if (num5 < 0)
					{
						return num5;
					}
					if (num5 > 0)
					{
						return num5;
					}
					return CompareTexts(sText, cast3, null);
				}
				case 5:
				{
					SheetPrimitive.SDimension sDimension = (SheetPrimitive.SDimension)_;
					SheetPrimitive.SDimension objCast3 = (SheetPrimitive.SDimension)obj;
					int num;
					IComparer genericComparer = LanguagePrimitives.GenericComparer;
					num = string.CompareOrdinal(sDimension._layer, objCast3._layer);
					int num2 = num;
					if (num2 < 0)
					{
						return num2;
					}
					if (num2 > 0)
					{
						return num2;
					}
					double num3 = sDimension._x1;
					double num4 = objCast3._x1;
					num2 = ((!(num3 < num4)) ? ((!(num3 > num4)) ? ((!(num3 == num4)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num3, num4) : 0) : 1) : (-1));
					// A negative x1 result returns here; zero or positive goes on to
					// CompareDimensionsOrdered, which returns a positive n unchanged.
					int n = num2;
					if (n < 0)
					{
						return n;
					}
					return CompareDimensionsOrdered(sDimension, objCast3, n, null);
				}
				default:
				{
					SheetPrimitive.SBalloon sBalloon = (SheetPrimitive.SBalloon)_;
					SheetPrimitive.SBalloon objCast4 = (SheetPrimitive.SBalloon)obj;
					int num;
					num = string.CompareOrdinal(sBalloon._layer, objCast4._layer);
					int num2 = num;
					if (num2 < 0)
					{
						return num2;
					}
					if (num2 > 0)
					{
						return num2;
					}
					return CompareBalloons(sBalloon, objCast4, null);
				}
			}
		}

		/// <summary>
		/// The comparer-taking version of CompareLines: y1, x2, y2, with comp used only for the NaN
		/// fallback.
		/// </summary>
		internal static int CompareLinesWithComparer(IComparer comp, SheetPrimitive.SLine thisCastu, SheetPrimitive.SLine thatCastu, Unit unitVar)
		{
			double num = thisCastu._y1;
			double num2 = thatCastu._y1;
			int num3 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num, num2) : 0) : 1) : -1;
			int num4 = num3;
			if (num4 < 0)
			{
				return num4;
			}
			if (num4 > 0)
			{
				return num4;
			}
			num = thisCastu._x2;
			num2 = thatCastu._x2;
			int num5 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num, num2) : 0) : 1) : -1;
			int num6 = num5;
			if (num6 < 0)
			{
				return num6;
			}
			if (num6 > 0)
			{
				return num6;
			}
			num = thisCastu._y2;
			num2 = thatCastu._y2;
			return (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num, num2) : 0) : 1) : (-1);
		}

		/// <summary>
		/// The comparer-taking version of CompareRects: y, w, h, with comp used only when a NaN is
		/// involved.
		/// </summary>
		internal static int CompareRectsWithComparer(IComparer comp, SheetPrimitive.SRect thisCastu, SheetPrimitive.SRect thatCastu, Unit unitVar)
		{
			double num = thisCastu._y;
			double num2 = thatCastu._y;
			int num3 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num, num2) : 0) : 1) : -1;
			int num4 = num3;
			if (num4 < 0)
			{
				return num4;
			}
			if (num4 > 0)
			{
				return num4;
			}
			num = thisCastu._w;
			num2 = thatCastu._w;
			int num5 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num, num2) : 0) : 1) : -1;
			int num6 = num5;
			if (num6 < 0)
			{
				return num6;
			}
			if (num6 > 0)
			{
				return num6;
			}
			num = thisCastu._h;
			num2 = thatCastu._h;
			return (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num, num2) : 0) : 1) : (-1);
		}

		/// <summary>
		/// The comparer-taking version of CompareCircles: cx, cy, r.
		/// </summary>
		internal static int CompareCirclesWithComparer(IComparer comp, SheetPrimitive.SCircle thisCastu, SheetPrimitive.SCircle thatCastu, Unit unitVar)
		{
			double num = thisCastu._cx;
			double num2 = thatCastu._cx;
			int num3 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num, num2) : 0) : 1) : -1;
			int num4 = num3;
			if (num4 < 0)
			{
				return num4;
			}
			if (num4 > 0)
			{
				return num4;
			}
			num = thisCastu._cy;
			num2 = thatCastu._cy;
			int num5 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num, num2) : 0) : 1) : -1;
			int num6 = num5;
			if (num6 < 0)
			{
				return num6;
			}
			if (num6 > 0)
			{
				return num6;
			}
			num = thisCastu._r;
			num2 = thatCastu._r;
			return (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num, num2) : 0) : 1) : (-1);
		}

		/// <summary>
		/// The comparer-taking version of CompareTexts: y, height, then the text ordinally; the
		/// strings ignore comp.
		/// </summary>
		internal static int CompareTextsWithComparer(IComparer comp, SheetPrimitive.SText thisCastu, SheetPrimitive.SText thatCastu, Unit unitVar)
		{
			double num = thisCastu._y;
			double num2 = thatCastu._y;
			int num3 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num, num2) : 0) : 1) : -1;
			int num4 = num3;
			if (num4 < 0)
			{
				return num4;
			}
			if (num4 > 0)
			{
				return num4;
			}
			num = thisCastu._height;
			num2 = thatCastu._height;
			int num5 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num, num2) : 0) : 1) : -1;
			int num6 = num5;
			if (num6 < 0)
			{
				return num6;
			}
			if (num6 > 0)
			{
				return num6;
			}
			return string.CompareOrdinal(thisCastu._text, thatCastu._text);
		}

		/// <summary>
		/// The comparer-taking version of CompareDimensions: y2, offset, then the label ordinally.
		/// </summary>
		internal static int CompareDimensionsWithComparer(IComparer comp, SheetPrimitive.SDimension thisCastu, SheetPrimitive.SDimension thatCastu, Unit unitVar)
		{
			double num = thisCastu._y2;
			double num2 = thatCastu._y2;
			int num3 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num, num2) : 0) : 1) : -1;
			int num4 = num3;
			if (num4 < 0)
			{
				return num4;
			}
			if (num4 > 0)
			{
				return num4;
			}
			num = thisCastu._offset;
			num2 = thatCastu._offset;
			int num5 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num, num2) : 0) : 1) : -1;
			int num6 = num5;
			if (num6 < 0)
			{
				return num6;
			}
			if (num6 > 0)
			{
				return num6;
			}
			return string.CompareOrdinal(thisCastu._label, thatCastu._label);
		}

		/// <summary>
		/// The comparer-taking version of CompareDimensionsOrdered: a positive n is returned,
		/// otherwise y1 and x2 are checked before the final stage.
		/// </summary>
		internal static int CompareDimensionsOrderedWithComparer(IComparer comp, SheetPrimitive.SDimension thisCastu, SheetPrimitive.SDimension thatCastu, int n, Unit unitVar)
		{
			if (n > 0)
			{
				return n;
			}
			double num = thisCastu._y1;
			double num2 = thatCastu._y1;
			int num3 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num, num2) : 0) : 1) : -1;
			int num4 = num3;
			if (num4 < 0)
			{
				return num4;
			}
			if (num4 > 0)
			{
				return num4;
			}
			num = thisCastu._x2;
			num2 = thatCastu._x2;
			int num5 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num, num2) : 0) : 1) : -1;
			int num6 = num5;
			if (num6 < 0)
			{
				return num6;
			}
			if (num6 > 0)
			{
				return num6;
			}
			return CompareDimensionsWithComparer(comp, thisCastu, thatCastu, null);
		}

		/// <summary>
		/// The comparer-taking version of CompareBalloons: x, y, then the tag ordinally.
		/// </summary>
		internal static int CompareBalloonsWithComparer(IComparer comp, SheetPrimitive.SBalloon thisCastu, SheetPrimitive.SBalloon thatCastu, Unit unitVar)
		{
			double num = thisCastu._x;
			double num2 = thatCastu._x;
			int num3 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num, num2) : 0) : 1) : -1;
			int num4 = num3;
			if (num4 < 0)
			{
				return num4;
			}
			if (num4 > 0)
			{
				return num4;
			}
			num = thisCastu._y;
			num2 = thatCastu._y;
			int num5 = (!(num < num2)) ? ((!(num > num2)) ? ((!(num == num2)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num, num2) : 0) : 1) : -1;
			int num6 = num5;
			if (num6 < 0)
			{
				return num6;
			}
			if (num6 > 0)
			{
				return num6;
			}
			return string.CompareOrdinal(thisCastu._tag, thatCastu._tag);
		}

		/// <summary>
		/// Same dispatch, key order and same-case precondition as CompareSheetPrimitives, but the
		/// caller's comparer is used for NaN fallbacks and for the polyline point lists; layer
		/// strings are still compared ordinally.
		/// </summary>
		internal static int CompareSheetPrimitivesWithComparer(IComparer comp, SheetPrimitive _, SheetPrimitive objTemp, Unit unitVar)
		{
			switch (_.Tag)
			{
				case 0:
				{
					SheetPrimitive.SLine sLine = (SheetPrimitive.SLine)_;
					SheetPrimitive.SLine cast = (SheetPrimitive.SLine)objTemp;
					int num;
					num = string.CompareOrdinal(sLine._layer, cast._layer);
					int num2 = num;
					if (num2 < 0)
					{
						return num2;
					}
					if (num2 > 0)
					{
						return num2;
					}
					double num3 = sLine._x1;
					double num4 = cast._x1;
					num2 = ((!(num3 < num4)) ? ((!(num3 > num4)) ? ((!(num3 == num4)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num3, num4) : 0) : 1) : (-1));
					int num5 = num2;
					if (num5 < 0)
					{
						return num5;
					}
					if (num5 > 0)
					{
						return num5;
					}
					return CompareLinesWithComparer(comp, sLine, cast, null);
				}
				case 1:
				{
					SheetPrimitive.SRect sRect = (SheetPrimitive.SRect)_;
					SheetPrimitive.SRect objCast = (SheetPrimitive.SRect)objTemp;
					int num;
					num = string.CompareOrdinal(sRect._layer, objCast._layer);
					int num2 = num;
					if (num2 < 0)
					{
						return num2;
					}
					if (num2 > 0)
					{
						return num2;
					}
					double num3 = sRect._x;
					double num4 = objCast._x;
					num2 = ((!(num3 < num4)) ? ((!(num3 > num4)) ? ((!(num3 == num4)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num3, num4) : 0) : 1) : (-1));
					int num5 = num2;
					if (num5 < 0)
					{
						return num5;
					}
					if (num5 > 0)
					{
						return num5;
					}
					return CompareRectsWithComparer(comp, sRect, objCast, null);
				}
				case 2:
				{
					SheetPrimitive.SPoly sPoly = (SheetPrimitive.SPoly)_;
					SheetPrimitive.SPoly cast2 = (SheetPrimitive.SPoly)objTemp;
					int num;
					num = string.CompareOrdinal(sPoly._layer, cast2._layer);
					int num2 = num;
					if (num2 < 0)
					{
						return num2;
					}
					if (num2 > 0)
					{
						return num2;
					}
					FSharpList<global::System.Tuple<double, double>> points = sPoly._points;
					FSharpList<global::System.Tuple<double, double>> value = cast2._points;
					// The point lists are compared element-wise through comp, so a custom comparer
					// affects the order of coordinate pairs.
					num2 = points.CompareTo((object)value, comp);
					int num3 = num2;
					if (num3 < 0)
					{
						return num3;
					}
					if (num3 > 0)
					{
						return num3;
					}
					bool value2 = sPoly._closed;
					bool value3 = cast2._closed;
					return (!value2) ? ((!value3) ? (0) : (-1)) : ((!value3) ? 1 : 0);
				}
				case 3:
				{
					SheetPrimitive.SCircle sCircle = (SheetPrimitive.SCircle)_;
					SheetPrimitive.SCircle objCast2 = (SheetPrimitive.SCircle)objTemp;
					int num;
					num = string.CompareOrdinal(sCircle._layer, objCast2._layer);
					int num2 = num;
					if (num2 < 0)
					{
						return num2;
					}
					if (num2 > 0)
					{
						return num2;
					}
					return CompareCirclesWithComparer(comp, sCircle, objCast2, null);
				}
				case 4:
				{
					SheetPrimitive.SText sText = (SheetPrimitive.SText)_;
					SheetPrimitive.SText cast3 = (SheetPrimitive.SText)objTemp;
					int num;
					num = string.CompareOrdinal(sText._layer, cast3._layer);
					int num2 = num;
					if (num2 < 0)
					{
						return num2;
					}
					if (num2 > 0)
					{
						return num2;
					}
					double num3 = sText._x;
					double num4 = cast3._x;
					num2 = ((!(num3 < num4)) ? ((!(num3 > num4)) ? ((!(num3 == num4)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num3, num4) : 0) : 1) : (-1));
					int num5 = num2;
					if (num5 < 0)
					{
						return num5;
					}
					if (num5 > 0)
					{
						return num5;
					}
					return CompareTextsWithComparer(comp, sText, cast3, null);
				}
				case 5:
				{
					SheetPrimitive.SDimension sDimension = (SheetPrimitive.SDimension)_;
					SheetPrimitive.SDimension objCast3 = (SheetPrimitive.SDimension)objTemp;
					int num;
					num = string.CompareOrdinal(sDimension._layer, objCast3._layer);
					int num2 = num;
					if (num2 < 0)
					{
						return num2;
					}
					if (num2 > 0)
					{
						return num2;
					}
					double num3 = sDimension._x1;
					double num4 = objCast3._x1;
					num2 = ((!(num3 < num4)) ? ((!(num3 > num4)) ? ((!(num3 == num4)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num3, num4) : 0) : 1) : (-1));
					int n = num2;
					if (n < 0)
					{
						return n;
					}
					return CompareDimensionsOrderedWithComparer(comp, sDimension, objCast3, n, null);
				}
				default:
				{
					SheetPrimitive.SBalloon sBalloon = (SheetPrimitive.SBalloon)_;
					SheetPrimitive.SBalloon objCast4 = (SheetPrimitive.SBalloon)objTemp;
					int num;
					num = string.CompareOrdinal(sBalloon._layer, objCast4._layer);
					int num2 = num;
					if (num2 < 0)
					{
						return num2;
					}
					if (num2 > 0)
					{
						return num2;
					}
					return CompareBalloonsWithComparer(comp, sBalloon, objCast4, null);
				}
			}
		}

		/// <summary>
		/// Hashes a sheet primitive by seeding num with a case number (0 for line through 6 for
		/// balloon). It then folds the fields from last to first, ending with the layer. Doubles
		/// are hashed through comp and a null string contributes 0. The seed makes two cases with
		/// equal field values hash differently.
		/// </summary>
		internal static int HashSheetPrimitive(IEqualityComparer comp, SheetPrimitive _, Unit unitVar)
		{
			int num = 0;
			switch (_.Tag)
			{
				case 0:
				{
					SheetPrimitive.SLine sLine = (SheetPrimitive.SLine)_;
					// Each case seeds with its own number; tags outside 0–5 use the balloon branch
					// and seed 6.
					num = 0;
					num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sLine._y2) + ((num << 6) + (num >> 2)));
					num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sLine._x2) + ((num << 6) + (num >> 2)));
					num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sLine._y1) + ((num << 6) + (num >> 2)));
					num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sLine._x1) + ((num << 6) + (num >> 2)));
					num = -1640531527 + ((sLine._layer != null ? sLine._layer.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
					return num;
				}
				case 1:
				{
					SheetPrimitive.SRect sRect = (SheetPrimitive.SRect)_;
					num = 1;
					num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sRect._h) + ((num << 6) + (num >> 2)));
					num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sRect._w) + ((num << 6) + (num >> 2)));
					num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sRect._y) + ((num << 6) + (num >> 2)));
					num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sRect._x) + ((num << 6) + (num >> 2)));
					num = -1640531527 + ((sRect._layer != null ? sRect._layer.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
					return num;
				}
				case 2:
				{
					SheetPrimitive.SPoly sPoly = (SheetPrimitive.SPoly)_;
					num = 2;
					num = -1640531527 + ((sPoly._closed ? 1 : 0) + ((num << 6) + (num >> 2)));
					// The whole point list is hashed through comp, so its hash agrees with the
					// list equality used in EqualSheetPrimitivesWithComparer.
					num = -1640531527 + (sPoly._points.GetHashCode(comp) + ((num << 6) + (num >> 2)));
					num = -1640531527 + ((sPoly._layer != null ? sPoly._layer.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
					return num;
				}
				case 3:
				{
					SheetPrimitive.SCircle sCircle = (SheetPrimitive.SCircle)_;
					num = 3;
					num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sCircle._r) + ((num << 6) + (num >> 2)));
					num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sCircle._cy) + ((num << 6) + (num >> 2)));
					num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sCircle._cx) + ((num << 6) + (num >> 2)));
					num = -1640531527 + ((sCircle._layer != null ? sCircle._layer.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
					return num;
				}
				case 4:
				{
					SheetPrimitive.SText sText = (SheetPrimitive.SText)_;
					num = 4;
					num = -1640531527 + ((sText._text != null ? sText._text.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
					num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sText._height) + ((num << 6) + (num >> 2)));
					num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sText._y) + ((num << 6) + (num >> 2)));
					num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sText._x) + ((num << 6) + (num >> 2)));
					num = -1640531527 + ((sText._layer != null ? sText._layer.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
					return num;
				}
				case 5:
				{
					SheetPrimitive.SDimension sDimension = (SheetPrimitive.SDimension)_;
					num = 5;
					num = -1640531527 + ((sDimension._label != null ? sDimension._label.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
					num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sDimension._offset) + ((num << 6) + (num >> 2)));
					num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sDimension._y2) + ((num << 6) + (num >> 2)));
					num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sDimension._x2) + ((num << 6) + (num >> 2)));
					num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sDimension._y1) + ((num << 6) + (num >> 2)));
					num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sDimension._x1) + ((num << 6) + (num >> 2)));
					num = -1640531527 + ((sDimension._layer != null ? sDimension._layer.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
					return num;
				}
				default:
				{
					SheetPrimitive.SBalloon sBalloon = (SheetPrimitive.SBalloon)_;
					num = 6;
					num = -1640531527 + ((sBalloon._tag != null ? sBalloon._tag.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
					num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sBalloon._y) + ((num << 6) + (num >> 2)));
					num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, sBalloon._x) + ((num << 6) + (num >> 2)));
					num = -1640531527 + ((sBalloon._layer != null ? sBalloon._layer.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
					return num;
				}
			}
		}

		/// <summary>
		/// Equality for two primitives of the same case: the layer first, then each field in
		/// declaration order, stopping at the first mismatch. Doubles use plain ==, so a NaN
		/// coordinate makes the primitives unequal even to themselves, unlike EqualSheetPrimitives.
		/// obj is cast to _'s case without a check.
		/// </summary>
		internal static bool EqualSheetPrimitivesWithComparer(SheetPrimitive _, SheetPrimitive obj, IEqualityComparer comp, Unit unitVar)
		{
			switch (_.Tag)
			{
				case 0:
				{
					SheetPrimitive.SLine sLine = (SheetPrimitive.SLine)_;
					SheetPrimitive.SLine sLine2 = (SheetPrimitive.SLine)obj;
					if (string.Equals(sLine._layer, sLine2._layer))
					{
						// IEEE ==: NaN never equals NaN, and 0.0 equals -0.0.
						if (sLine._x1 == sLine2._x1)
						{
							if (sLine._y1 == sLine2._y1)
							{
								if (sLine._x2 == sLine2._x2)
								{
									return sLine._y2 == sLine2._y2;
								}
								return false;
							}
							return false;
						}
						return false;
					}
					return false;
				}
				case 1:
				{
					SheetPrimitive.SRect sRect = (SheetPrimitive.SRect)_;
					SheetPrimitive.SRect sRect2 = (SheetPrimitive.SRect)obj;
					if (string.Equals(sRect._layer, sRect2._layer))
					{
						if (sRect._x == sRect2._x)
						{
							if (sRect._y == sRect2._y)
							{
								if (sRect._w == sRect2._w)
								{
									return sRect._h == sRect2._h;
								}
								return false;
							}
							return false;
						}
						return false;
					}
					return false;
				}
				case 2:
				{
					SheetPrimitive.SPoly sPoly = (SheetPrimitive.SPoly)_;
					SheetPrimitive.SPoly sPoly2 = (SheetPrimitive.SPoly)obj;
					if (string.Equals(sPoly._layer, sPoly2._layer))
					{
						FSharpList<global::System.Tuple<double, double>> points = sPoly._points;
						FSharpList<global::System.Tuple<double, double>> value = sPoly2._points;
						// Only the point lists go through comp; every other field uses direct
						// comparison.
						if (points.Equals((object)value, comp))
						{
							return sPoly._closed == sPoly2._closed;
						}
						return false;
					}
					return false;
				}
				case 3:
				{
					SheetPrimitive.SCircle sCircle = (SheetPrimitive.SCircle)_;
					SheetPrimitive.SCircle sCircle2 = (SheetPrimitive.SCircle)obj;
					if (string.Equals(sCircle._layer, sCircle2._layer))
					{
						if (sCircle._cx == sCircle2._cx)
						{
							if (sCircle._cy == sCircle2._cy)
							{
								return sCircle._r == sCircle2._r;
							}
							return false;
						}
						return false;
					}
					return false;
				}
				case 4:
				{
					SheetPrimitive.SText sText = (SheetPrimitive.SText)_;
					SheetPrimitive.SText sText2 = (SheetPrimitive.SText)obj;
					if (string.Equals(sText._layer, sText2._layer))
					{
						if (sText._x == sText2._x)
						{
							if (sText._y == sText2._y)
							{
								if (sText._height == sText2._height)
								{
									return string.Equals(sText._text, sText2._text);
								}
								return false;
							}
							return false;
						}
						return false;
					}
					return false;
				}
				case 5:
				{
					SheetPrimitive.SDimension sDimension = (SheetPrimitive.SDimension)_;
					SheetPrimitive.SDimension sDimension2 = (SheetPrimitive.SDimension)obj;
					if (string.Equals(sDimension._layer, sDimension2._layer))
					{
						if (sDimension._x1 == sDimension2._x1)
						{
							if (sDimension._y1 == sDimension2._y1)
							{
								if (sDimension._x2 == sDimension2._x2)
								{
									if (sDimension._y2 == sDimension2._y2)
									{
										if (sDimension._offset == sDimension2._offset)
										{
											return string.Equals(sDimension._label, sDimension2._label);
										}
										return false;
									}
									return false;
								}
								return false;
							}
							return false;
						}
						return false;
					}
					return false;
				}
				default:
				{
					SheetPrimitive.SBalloon sBalloon = (SheetPrimitive.SBalloon)_;
					SheetPrimitive.SBalloon sBalloon2 = (SheetPrimitive.SBalloon)obj;
					if (string.Equals(sBalloon._layer, sBalloon2._layer))
					{
						if (sBalloon._x == sBalloon2._x)
						{
							if (sBalloon._y == sBalloon2._y)
							{
								return string.Equals(sBalloon._tag, sBalloon2._tag);
							}
							return false;
						}
						return false;
					}
					return false;
				}
			}
		}

		/// <summary>
		/// Line equality on x1, y1, x2, y2, used after EqualSheetPrimitives has matched the layers.
		/// Each test also holds when both values are NaN, because x != x is true only for NaN.
		/// </summary>
		internal static bool EqualLines(SheetPrimitive.SLine thisCast, SheetPrimitive.SLine objCast, Unit unitVar)
		{
			double num = thisCast._x1;
			double num2 = objCast._x1;
			// True when the values are equal or when both are NaN, so NaN matches NaN; a NaN
			// against a number is still false.
			bool flag = (num == num2) || (num != num && num2 != num2);
			if (flag)
			{
				num = thisCast._y1;
				num2 = objCast._y1;
				bool flag2 = num == num2 || (num != num && num2 != num2);
				if (flag2)
				{
					num = thisCast._x2;
					num2 = objCast._x2;
					bool flag3 = num == num2 || (num != num && num2 != num2);
					if (flag3)
					{
						num = thisCast._y2;
						num2 = objCast._y2;
						return num == num2 || (num != num && num2 != num2);
					}
					return false;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Rectangle equality on x, y, w, h, with the same NaN-matches-NaN rule; the layer is
		/// checked by the caller.
		/// </summary>
		internal static bool EqualRects(SheetPrimitive.SRect thisCast, SheetPrimitive.SRect objCast, Unit unitVar)
		{
			double num = thisCast._x;
			double num2 = objCast._x;
			bool flag = (num == num2) || (num != num && num2 != num2);
			if (flag)
			{
				num = thisCast._y;
				num2 = objCast._y;
				bool flag2 = num == num2 || (num != num && num2 != num2);
				if (flag2)
				{
					num = thisCast._w;
					num2 = objCast._w;
					bool flag3 = num == num2 || (num != num && num2 != num2);
					if (flag3)
					{
						num = thisCast._h;
						num2 = objCast._h;
						return num == num2 || (num != num && num2 != num2);
					}
					return false;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Unlike the other helpers, this one takes the base type, casts both arguments to text
		/// itself and checks the layer here. It then compares x, y and height with NaN matching
		/// NaN, and the text with string.Equals.
		/// </summary>
		internal static bool EqualTexts(SheetPrimitive _, SheetPrimitive obj, Unit unitVar)
		{
			SheetPrimitive.SText sText = (SheetPrimitive.SText)_;
			SheetPrimitive.SText sText2 = (SheetPrimitive.SText)obj;
			if (string.Equals(sText._layer, sText2._layer))
			{
				double num = sText._x;
				double value = sText2._x;
				bool flag = (num == value) || (num != num && value != value);
				if (flag)
				{
					num = sText._y;
					value = sText2._y;
					bool flag2 = num == value || (num != num && value != value);
					if (flag2)
					{
						num = sText._height;
						value = sText2._height;
						bool flag3 = num == value || (num != num && value != value);
						if (flag3)
						{
							return string.Equals(sText._text, sText2._text);
						}
						return false;
					}
					return false;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Dimension equality for everything after the layer and x1, which the caller has checked:
		/// y1, x2, y2 and offset with NaN matching NaN, then the label.
		/// </summary>
		internal static bool EqualDimensions(SheetPrimitive.SDimension thisCast, SheetPrimitive.SDimension objCast, Unit unitVar)
		{
			double num = thisCast._y1;
			double num2 = objCast._y1;
			bool flag = (num == num2) || (num != num && num2 != num2);
			if (flag)
			{
				num = thisCast._x2;
				num2 = objCast._x2;
				bool flag2 = num == num2 || (num != num && num2 != num2);
				if (flag2)
				{
					num = thisCast._y2;
					num2 = objCast._y2;
					bool flag3 = num == num2 || (num != num && num2 != num2);
					if (flag3)
					{
						num = thisCast._offset;
						num2 = objCast._offset;
						bool flag4 = num == num2 || (num != num && num2 != num2);
						return flag4 && string.Equals(thisCast._label, objCast._label);
					}
					return false;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Structural equality of two same-case primitives, in which a NaN coordinate equals a NaN
		/// coordinate. Lines, rects, texts and dimensions finish in helpers, while polylines,
		/// circles and balloons are checked inline. obj is cast without checking its tag.
		/// </summary>
		internal static bool EqualSheetPrimitives(SheetPrimitive _, SheetPrimitive obj, Unit unitVar)
		{
			switch (_.Tag)
			{
				case 0:
				{
					SheetPrimitive.SLine sLine = (SheetPrimitive.SLine)_;
					SheetPrimitive.SLine cast = (SheetPrimitive.SLine)obj;
					if (string.Equals(sLine._layer, cast._layer))
					{
						return EqualLines(sLine, cast, null);
					}
					return false;
				}
				case 1:
				{
					SheetPrimitive.SRect sRect = (SheetPrimitive.SRect)_;
					SheetPrimitive.SRect objCast = (SheetPrimitive.SRect)obj;
					if (string.Equals(sRect._layer, objCast._layer))
					{
						return EqualRects(sRect, objCast, null);
					}
					return false;
				}
				case 2:
				{
					SheetPrimitive.SPoly sPoly = (SheetPrimitive.SPoly)_;
					SheetPrimitive.SPoly sPoly2 = (SheetPrimitive.SPoly)obj;
					if (string.Equals(sPoly._layer, sPoly2._layer))
					{
						// The point lists use F# ER equality, which follows the same
						// NaN-matches-NaN rule as the scalar fields.
						if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<global::System.Tuple<double, double>>>(sPoly._points, sPoly2._points))
						{
							return sPoly._closed == sPoly2._closed;
						}
						return false;
					}
					return false;
				}
				case 3:
				{
					SheetPrimitive.SCircle sCircle = (SheetPrimitive.SCircle)_;
					SheetPrimitive.SCircle cast2 = (SheetPrimitive.SCircle)obj;
					if (string.Equals(sCircle._layer, cast2._layer))
					{
						double num = sCircle._cx;
						double num2 = cast2._cx;
						bool flag = num == num2 || (num != num && num2 != num2);
						if (flag)
						{
							num = sCircle._cy;
							num2 = cast2._cy;
							bool flag2 = num == num2 || (num != num && num2 != num2);
							if (flag2)
							{
								num = sCircle._r;
								num2 = cast2._r;
								return num == num2 || (num != num && num2 != num2);
							}
							return false;
						}
						return false;
					}
					return false;
				}
				// Texts go straight to EqualTexts, which does its own layer check.
				case 4:
					return EqualTexts(_, obj, null);
				case 5:
				{
					SheetPrimitive.SDimension sDimension = (SheetPrimitive.SDimension)_;
					SheetPrimitive.SDimension objCast3 = (SheetPrimitive.SDimension)obj;
					if (string.Equals(sDimension._layer, objCast3._layer))
					{
						double num = sDimension._x1;
						double num2 = objCast3._x1;
						bool flag = num == num2 || (num != num && num2 != num2);
						if (flag)
						{
							return EqualDimensions(sDimension, objCast3, null);
						}
						return false;
					}
					return false;
				}
				default:
				{
					SheetPrimitive.SBalloon sBalloon = (SheetPrimitive.SBalloon)_;
					SheetPrimitive.SBalloon sBalloon2 = (SheetPrimitive.SBalloon)obj;
					if (string.Equals(sBalloon._layer, sBalloon2._layer))
					{
						double num = sBalloon._x;
						double num2 = sBalloon2._x;
						bool flag = num == num2 || (num != num && num2 != num2);
						if (flag)
						{
							num = sBalloon._y;
							num2 = sBalloon2._y;
							bool flag2 = num == num2 || (num != num && num2 != num2);
							if (flag2)
							{
								return string.Equals(sBalloon._tag, sBalloon2._tag);
							}
							return false;
						}
						return false;
					}
					return false;
				}
			}
		}

		/// <summary>
		/// Continues a layout-model comparison from a first result n. A positive n is returned
		/// unchanged, and any other n lets the comparison go on. The remaining keys are
		/// SealDigestStore ordinally, then ModelSpaceTrueScaleStore (false before true), then the
		/// sheet primitive list and the diagnostics list.
		/// </summary>
		internal static int CompareLayoutModels(LayoutModel _, LayoutModel obj, int n, Unit unitVar)
		{
			if (n > 0)
			{
				return n;
			}
			IComparer genericComparer = LanguagePrimitives.GenericComparer;
			int num = string.CompareOrdinal(_.SealDigestStore, obj.SealDigestStore);
			if (num < 0)
			{
				return num;
			}
			if (num > 0)
			{
				return num;
			}
			bool modelSpaceTrueScale = _.ModelSpaceTrueScaleStore;
			bool modelSpaceTrueScale2 = obj.ModelSpaceTrueScaleStore;
			// Subtracting the two flags as 0/1 gives -1, 0 or 1, so false sorts before true.
			int num2 = (modelSpaceTrueScale ? 1 : 0) - (modelSpaceTrueScale2 ? 1 : 0);
			if (num2 < 0)
			{
				return num2;
			}
			if (num2 > 0)
			{
				return num2;
			}
			FSharpList<SheetPrimitive> sheetOne = _.SheetOneStore;
			FSharpList<SheetPrimitive> value = obj.SheetOneStore;
			// The primitive list is compared lexicographically. Each element pair goes through
			// SheetPrimitive's own comparison, which expects matching cases at the same position.
			num2 = sheetOne.CompareTo((object)value, genericComparer);
			int num3 = num2;
			if (num3 < 0)
			{
				return num3;
			}
			if (num3 > 0)
			{
				return num3;
			}
			FSharpList<string> diagnostics = _.DiagnosticsStore;
			FSharpList<string> value2 = obj.DiagnosticsStore;
			return diagnostics.CompareTo((object)value2, genericComparer);
		}

		/// <summary>
		/// Full layout-model ordering with the caller's comparer: SourceHashStore and
		/// SealDigestStore ordinally, then the scale flag, then the primitive list and diagnostics
		/// through comp. Each key is used only when all earlier keys tie.
		/// </summary>
		internal static int CompareLayoutModelsWithComparer(IComparer comp, LayoutModel _, LayoutModel objTemp, Unit unitVar)
		{
			int num = string.CompareOrdinal(_.SourceHashStore, objTemp.SourceHashStore);
			if (num < 0)
			{
				return num;
			}
			if (num > 0)
			{
				return num;
			}
			int num2 = string.CompareOrdinal(_.SealDigestStore, objTemp.SealDigestStore);
			if (num2 < 0)
			{
				return num2;
			}
			if (num2 > 0)
			{
				return num2;
			}
			bool modelSpaceTrueScale = _.ModelSpaceTrueScaleStore;
			bool modelSpaceTrueScale2 = objTemp.ModelSpaceTrueScaleStore;
			int num3 = (modelSpaceTrueScale ? 1 : 0) - (modelSpaceTrueScale2 ? 1 : 0);
			if (num3 < 0)
			{
				return num3;
			}
			if (num3 > 0)
			{
				return num3;
			}
			FSharpList<SheetPrimitive> sheetOne = _.SheetOneStore;
			FSharpList<SheetPrimitive> value = objTemp.SheetOneStore;
			// comp is passed down into the element comparisons, so it affects every primitive's
			// coordinate comparisons as well as the list order.
			int num4 = sheetOne.CompareTo((object)value, comp);
			if (num4 < 0)
			{
				return num4;
			}
			if (num4 > 0)
			{
				return num4;
			}
			FSharpList<string> diagnostics = _.DiagnosticsStore;
			FSharpList<string> value2 = objTemp.DiagnosticsStore;
			return diagnostics.CompareTo((object)value2, comp);
		}
	}
}
