/*
 * Turns the text of an ASCII DXF drawing into scene data: placed stations, safety zones, flow
 * links between stations and document notes. Group-code/value pairs are read first, then walked
 * section by section, gathering block inserts, polylines, circles, lines and texts from ENTITIES
 * along with the $INSUNITS header value. A meters-per-unit scale is then chosen, and every shape
 * is classified by layer and size. All positions are re-centred on the mean of the station-like
 * shapes through ToSceneCoords. One set of used text indices is shared by every TakeNearestText
 * call, so the order zones, inserts, footprints, circles decides which shape gets a given label.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Aas;
using Melronor.Export.Abstractions;
using Melronor.Export.Registry;
using Melronor.Ir;
using Melronor.Runtime;

namespace Melronor.Host
{
	public static partial class HostSceneFromMedia
	{
		/// <summary>
		/// Returns, in order: a note on how the unit scale was chosen; station tuples (id, name,
		/// description, scene X, scene Y, rotation in degrees, layer or kind); safety zones; flow
		/// links as index pairs into the station list; meta texts tagged "doc_meta"; and the number
		/// of text entities read. A unitOverride of "mm", "cm" or "m" wins over the file's own
		/// units.
		/// </summary>
		internal static Tuple<string, FSharpList<Tuple<string, string, string, double, double, double, string>>, FSharpList<SafetyZoneSpec>, FSharpList<Tuple<int, int>>, FSharpList<Tuple<string, string>>, int> parseDxfDocument(string text, string unitOverride)
		{
			// Normalises CRLF and lone CR to LF, so files from any platform split into the same
			// lines.
			string[] array = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
			List<Tuple<int, string>> list = new List<Tuple<int, string>>();
			int i = 0;
			// A DXF record is two lines, the group code then its value. A pair whose code line is
			// not an integer is dropped, and a trailing odd line is never read.
			while (i + 1 < array.Length)
			{
				FSharpOption<int> fSharpOption = parseIntInv(array[i]);
				if (fSharpOption != null)
				{
					FSharpOption<int> fSharpOption2 = fSharpOption;
					int value = fSharpOption2.Value;
					list.Add(Tuple.Create(value, array[i + 1].Trim()));
				}
				i += 2;
			}
			// Holds the $INSUNITS code from the HEADER section, or stays None when the header
			// gives none.
			FSharpOption<int> fSharpOption3 = null;
			List<DxfBlockInsert> list2 = new List<DxfBlockInsert>();
			List<DxfRectOrPoly> list3 = new List<DxfRectOrPoly>();
			List<DxfCircleEnt> list4 = new List<DxfCircleEnt>();
			List<DxfLineEnt> list5 = new List<DxfLineEnt>();
			List<DxfTextEnt> list6 = new List<DxfTextEnt>();
			Dictionary<string, Tuple<double, double>> dictionary = new Dictionary<string, Tuple<double, double>>(StringComparer.OrdinalIgnoreCase);
			// text2 is the current section name in upper case and is empty between sections; text3
			// is the last header variable name seen.
			string text2 = "";
			string text3 = "";
			FSharpOption<string> fSharpOption4 = null;
			double num = double.PositiveInfinity;
			double num2 = double.PositiveInfinity;
			double num3 = double.NegativeInfinity;
			double num4 = double.NegativeInfinity;
			i = 0;
			while (i < list.Count)
			{
				Tuple<int, string> tuple = list[i];
				string item = tuple.Item2;
				int item2 = tuple.Item1;
				// A SECTION marker takes its name from the following group-2 pair, so both pairs
				// are consumed together.
				if (item2 == 0 && string.Equals(item, "SECTION") && i + 1 < list.Count && list[i + 1].Item1 == 2)
				{
					text2 = list[i + 1].Item2.ToUpperInvariant();
					i += 2;
					continue;
				}
				// Clearing the section here keeps the pairs between sections from being read as
				// header, block or entity data.
				if (item2 == 0 && string.Equals(item, "ENDSEC"))
				{
					text2 = "";
					fSharpOption4 = null;
					i++;
					continue;
				}
				if (string.Equals(text2, "HEADER"))
				{
					// Group 9 names a header variable, and its value pairs follow. A group 70
					// counts as the unit code only while the last named variable is $INSUNITS, and
					// a later one overwrites an earlier one.
					if (item2 == 9)
					{
						text3 = item.ToUpperInvariant();
					}
					else if (string.Equals(text3, "$INSUNITS") && item2 == 70)
					{
						fSharpOption3 = parseIntInv(item);
					}
					i++;
					continue;
				}
				if (string.Equals(text2, "BLOCKS"))
				{
					if (item2 == 0 && string.Equals(item, "BLOCK"))
					{
						fSharpOption4 = null;
						num = double.PositiveInfinity;
						num4 = double.NegativeInfinity;
						num2 = double.PositiveInfinity;
						num3 = double.NegativeInfinity;
						i++;
					}
					else
					{
						if (item2 == 0 && string.Equals(item, "ENDBLK"))
						{
							FSharpOption<string> fSharpOption5 = fSharpOption4;
							if (fSharpOption5 != null)
							{
								FSharpOption<string> fSharpOption6 = fSharpOption5;
								if (double.IsFinite(num) && double.IsFinite(num4))
								{
									string value2 = fSharpOption6.Value;
									dictionary[value2] = Tuple.Create(Math.Max(0.2, num4 - num), Math.Max(0.2, num3 - num2));
								}
							}
							fSharpOption4 = null;
							i++;
							continue;
						}
						if (fSharpOption4 == null && (item2 == 2 || item2 == 3) && !string.Equals(item, ""))
						{
							fSharpOption4 = FSharpOption<string>.Some(item);
						}
						if (item2 == 10 || item2 == 11)
						{
							FSharpOption<double> fSharpOption7 = parseFloatInv(item);
							if (fSharpOption7 != null)
							{
								FSharpOption<double> fSharpOption8 = fSharpOption7;
								double value3 = fSharpOption8.Value;
								num = Math.Min(num, value3);
								num4 = Math.Max(num4, value3);
							}
						}
						else if (item2 == 20 || item2 == 21)
						{
							FSharpOption<double> fSharpOption9 = parseFloatInv(item);
							if (fSharpOption9 != null)
							{
								FSharpOption<double> fSharpOption10 = fSharpOption9;
								double value4 = fSharpOption10.Value;
								num2 = Math.Min(num2, value4);
								num3 = Math.Max(num3, value4);
							}
						}
						i++;
					}
				}
				else
				{
					// Outside ENTITIES, or on a pair that does not start an entity, the loop moves
					// on one pair at a time.
					if (!(string.Equals(text2, "ENTITIES") && item2 == 0))
					{
						i++;
						continue;
					}
					string ts = item.ToUpperInvariant();
					// Gathers the entity's own properties up to the next group-0 pair. num5 ends
					// on the start of the next entity, and the types that own trailing records
					// move it further on.
					List<Tuple<int, string>> list7 = new List<Tuple<int, string>>();
					int num5 = i + 1;
					while (num5 < list.Count && list[num5].Item1 != 0)
					{
						list7.Add(list[num5]);
						num5++;
					}
					Tuple<int, string> tuple2;
					if (string.Equals(ts, "INSERT"))
					{
						// Missing INSERT fields fall back to block name "STATION", origin (0,0),
						// scale 1 and rotation 0.
						string blockName = Operators.DefaultArg(FindProperty(list7, 2), "STATION");
						double insertX = Operators.DefaultArg(FindFloatProperty(list7, 10), 0.0);
						double insertY = Operators.DefaultArg(FindFloatProperty(list7, 20), 0.0);
						double scaleX = Operators.DefaultArg(FindFloatProperty(list7, 41), 1.0);
						double scaleY = Operators.DefaultArg(FindFloatProperty(list7, 42), 1.0);
						double rotation = Operators.DefaultArg(FindFloatProperty(list7, 50), 0.0);
						FSharpOption<string> fSharpOption11 = FindProperty(list7, 66);
						FSharpOption<int> fSharpOption12;
						if (fSharpOption11 != null)
						{
							FSharpOption<string> fSharpOption13 = fSharpOption11;
							fSharpOption12 = parseIntInv(fSharpOption13.Value);
						}
						else
						{
							fSharpOption12 = null;
						}
						FSharpOption<int> fSharpOption14 = fSharpOption12;
						int num6;
						if (fSharpOption14 != null)
						{
							FSharpOption<int> fSharpOption15 = fSharpOption14;
							num6 = fSharpOption15.Value;
						}
						else
						{
							num6 = 0;
						}
						int num7 = num6;
						// Group 66 equal to 1 means ATTRIB records follow the insert. Their
						// group-1 texts are cleaned, and the empty ones dropped, up to SEQEND, and
						// then SEQEND itself is skipped.
						bool flag = num7 == 1;
						List<string> list8 = new List<string>();
						if (flag)
						{
							while (num5 < list.Count && (list[num5].Item1 != 0 || !string.Equals(list[num5].Item2.ToUpperInvariant(), "SEQEND")))
							{
								if (list[num5].Item1 == 1)
								{
									string text4 = cleanDxfText(list[num5].Item2);
									if (!string.Equals(text4, ""))
									{
										list8.Add(text4);
									}
								}
								num5++;
							}
							if (num5 < list.Count)
							{
								num5++;
							}
						}
						// Attribute texts are joined with single spaces. For example, "A1" and
						// "Press" give "A1 Press".
						string attributeText = ((list8.Count > 0) ? string.Join(" ", list8) : "");
						// Layer (group 8) defaults to "0", as it does for every entity type below.
						list2.Add(new DxfBlockInsert(blockName, Operators.DefaultArg(FindProperty(list7, 8), "0"), insertX, insertY, scaleX, scaleY, rotation, attributeText));
					}
					else if (string.Equals(ts, "LWPOLYLINE"))
					{
						// LWPOLYLINE holds its vertices inline. A group 10 sets a pending X, and
						// the next group 20 that parses completes the point and clears X. A 20
						// with no pending X is ignored, and a second 10 replaces the first.
						List<Tuple<double, double>> list9 = new List<Tuple<double, double>>();
						FSharpOption<double> fSharpOption22 = null;
						foreach (Tuple<int, string> item3 in list7)
						{
							tuple2 = item3;
							string item4 = tuple2.Item2;
							int item5 = tuple2.Item1;
							if (item5 != 10)
							{
								if (item5 == 20)
								{
									FSharpOption<double> fSharpOption16 = fSharpOption22;
									FSharpOption<double> fSharpOption17 = parseFloatInv(item4);
									if (fSharpOption16 != null)
									{
										FSharpOption<double> fSharpOption18 = fSharpOption16;
										if (fSharpOption17 != null)
										{
											FSharpOption<double> fSharpOption19 = fSharpOption17;
											double value5 = fSharpOption19.Value;
											double value6 = fSharpOption18.Value;
											list9.Add(Tuple.Create(value6, value5));
											fSharpOption22 = null;
										}
									}
								}
							}
							else
							{
								fSharpOption22 = parseFloatInv(item4);
							}
						}
						FSharpOption<string> fSharpOption20 = FindProperty(list7, 70);
						FSharpOption<int> fSharpOption21;
						if (fSharpOption20 != null)
						{
							FSharpOption<string> fSharpOption23 = fSharpOption20;
							fSharpOption21 = parseIntInv(fSharpOption23.Value);
						}
						else
						{
							fSharpOption21 = null;
						}
						FSharpOption<int> fSharpOption24 = fSharpOption21;
						int num8;
						if (fSharpOption24 != null)
						{
							FSharpOption<int> fSharpOption25 = fSharpOption24;
							num8 = fSharpOption25.Value;
						}
						else
						{
							num8 = 0;
						}
						int num9 = num8;
						// Bit 1 of group 70 marks a closed polyline. For example, flags 129 give
						// closed.
						bool closed = (num9 & 1) == 1;
						// Fewer than two points cannot form a segment, so such polylines are
						// dropped.
						if (list9.Count >= 2)
						{
							list3.Add(new DxfRectOrPoly(Operators.DefaultArg(FindProperty(list7, 8), "0"), SeqModule.ToList(list9), closed));
						}
					}
					else if (string.Equals(ts, "POLYLINE"))
					{
						List<Tuple<double, double>> list10 = new List<Tuple<double, double>>();
						FSharpOption<string> fSharpOption26 = FindProperty(list7, 70);
						FSharpOption<int> fSharpOption27;
						if (fSharpOption26 != null)
						{
							FSharpOption<string> fSharpOption28 = fSharpOption26;
							fSharpOption27 = parseIntInv(fSharpOption28.Value);
						}
						else
						{
							fSharpOption27 = null;
						}
						FSharpOption<int> fSharpOption29 = fSharpOption27;
						int num10;
						if (fSharpOption29 != null)
						{
							FSharpOption<int> fSharpOption30 = fSharpOption29;
							num10 = fSharpOption30.Value;
						}
						else
						{
							num10 = 0;
						}
						int num11 = num10;
						bool closed = (num11 & 1) == 1;
						string layerName = Operators.DefaultArg(FindProperty(list7, 8), "0");
						// Old-style POLYLINE vertices come as separate VERTEX entities up to
						// SEQEND. Each vertex keeps the last 10 and 20 values in its own
						// properties and is added only when both parse.
						while (num5 < list.Count && (list[num5].Item1 != 0 || !string.Equals(list[num5].Item2.ToUpperInvariant(), "SEQEND")))
						{
							if (list[num5].Item1 == 0 && string.Equals(list[num5].Item2.ToUpperInvariant(), "VERTEX"))
							{
								int num12 = num5 + 1;
								FSharpOption<double> fSharpOption31 = null;
								FSharpOption<double> fSharpOption32 = null;
								while (num12 < list.Count && list[num12].Item1 != 0)
								{
									if (list[num12].Item1 == 10)
									{
										fSharpOption31 = parseFloatInv(list[num12].Item2);
									}
									else if (list[num12].Item1 == 20)
									{
										fSharpOption32 = parseFloatInv(list[num12].Item2);
									}
									num12++;
								}
								Tuple<FSharpOption<double>, FSharpOption<double>> tuple3 = Tuple.Create(fSharpOption31, fSharpOption32);
								if (tuple3.Item1 != null)
								{
									FSharpOption<double> item6 = tuple3.Item1;
									if (tuple3.Item2 != null)
									{
										FSharpOption<double> item7 = tuple3.Item2;
										double value7 = item7.Value;
										double value8 = item6.Value;
										list10.Add(Tuple.Create(value8, value7));
									}
								}
								// Jumping to num12 lands on the next group-0 pair, whether that is
								// another VERTEX or SEQEND.
								num5 = num12;
							}
							else
							{
								num5++;
							}
						}
						// Steps past SEQEND so that the outer loop resumes at the next real
						// entity.
						if (num5 < list.Count)
						{
							num5++;
						}
						if (list10.Count >= 2)
						{
							list3.Add(new DxfRectOrPoly(layerName, SeqModule.ToList(list10), closed));
						}
					}
					else if (string.Equals(ts, "CIRCLE"))
					{
						// CIRCLE uses centre 10/20 and radius 40, and the radius defaults to 0.3
						// drawing units when missing.
						list4.Add(new DxfCircleEnt(Operators.DefaultArg(FindProperty(list7, 8), "0"), Operators.DefaultArg(FindFloatProperty(list7, 10), 0.0), Operators.DefaultArg(FindFloatProperty(list7, 20), 0.0), Operators.DefaultArg(FindFloatProperty(list7, 40), 0.3)));
					}
					else if (string.Equals(ts, "LINE"))
					{
						// LINE takes its start point from 10/20 and its end point from 11/21, each
						// defaulting to 0.
						list5.Add(new DxfLineEnt(Operators.DefaultArg(FindProperty(list7, 8), "0"), Operators.DefaultArg(FindFloatProperty(list7, 10), 0.0), Operators.DefaultArg(FindFloatProperty(list7, 20), 0.0), Operators.DefaultArg(FindFloatProperty(list7, 11), 0.0), Operators.DefaultArg(FindFloatProperty(list7, 21), 0.0)));
					}
					else if (string.Equals(ts, "TEXT") || string.Equals(ts, "MTEXT"))
					{
						// The fragments that DxfTextFragmentSelector picks from the properties are
						// concatenated before cleaning, and texts that come out empty are not
						// kept.
						string text5 = cleanDxfText(string.Concat(SeqModule.Choose<Tuple<int, string>, string>(DxfTextFragmentSelector.Instance, list7)));
						if (!string.Equals(text5, ""))
						{
							list6.Add(new DxfTextEnt(Operators.DefaultArg(FindProperty(list7, 8), "0"), Operators.DefaultArg(FindFloatProperty(list7, 10), 0.0), Operators.DefaultArg(FindFloatProperty(list7, 20), 0.0), text5));
						}
					}
					// Resumes after everything this entity consumed, including the entity types
					// that are not recognised, which are simply skipped.
					i = num5;
				}
			}
			// Collects raw drawing coordinates of inserts, polyline points, circle centres and
			// both line ends, for the span used in unit inference. Texts are left out.
			List<double> list11 = new List<double>();
			List<double> list12 = new List<double>();
			foreach (DxfBlockInsert item8 in list2)
			{
				list11.Add(item8.InsertX);
				list12.Add(item8.InsertY);
			}
			foreach (DxfRectOrPoly item9 in list3)
			{
				// An F# list ends at the empty node whose TailOrNull is null, so this visits each
				// point once.
				for (FSharpList<Tuple<double, double>> fSharpList = item9.Points; fSharpList.TailOrNull != null; fSharpList = fSharpList.TailOrNull)
				{
					Tuple<double, double> headOrDefault = fSharpList.HeadOrDefault;
					double item10 = headOrDefault.Item2;
					double item11 = headOrDefault.Item1;
					list11.Add(item11);
					list12.Add(item10);
				}
			}
			foreach (DxfCircleEnt item12 in list4)
			{
				list11.Add(item12.CenterX);
				list12.Add(item12.CenterY);
			}
			foreach (DxfLineEnt item13 in list5)
			{
				list11.Add(item13.StartX);
				list11.Add(item13.EndX);
				list12.Add(item13.StartY);
				list12.Add(item13.EndY);
			}
			// With no geometry at all the span is taken as 1.0, which later infers meters.
			double num13 = ((list11.Count != 0) ? ComputeSpan(list11, list12, null) : 1.0);
			FSharpRef<double> fSharpRef = new FSharpRef<double>(0.0);
			string item14;
			// Order of precedence: explicit override, then the $INSUNITS code, then a guess from
			// the span. For example, a drawing spanning 12000 units with no unit code is read as
			// millimetres, scale 0.001, about 12 m.
			switch (unitOverride.Trim().ToLowerInvariant())
			{
			case "mm":
				fSharpRef.contents = 0.001;
				item14 = "explicit:mm";
				break;
			case "cm":
				fSharpRef.contents = 0.01;
				item14 = "explicit:cm";
				break;
			case "m":
				fSharpRef.contents = 1.0;
				item14 = "explicit:m";
				break;
			default:
			{
				// Unit codes other than 1, 2, 4, 5 and 6, including a missing header value read as
				// 0, fall through to the span guess.
				int insUnits = (fSharpOption3 != null) ? fSharpOption3.Value : 0;
				switch (insUnits)
				{
				case 1:
					fSharpRef.contents = 0.0254;
					item14 = "INSUNITS=1(in)";
					break;
				case 2:
					fSharpRef.contents = 0.3048;
					item14 = "INSUNITS=2(ft)";
					break;
				case 4:
					fSharpRef.contents = 0.001;
					item14 = "INSUNITS=4(mm)";
					break;
				case 5:
					fSharpRef.contents = 0.01;
					item14 = "INSUNITS=5(cm)";
					break;
				case 6:
					fSharpRef.contents = 1.0;
					item14 = "INSUNITS=6(m)";
					break;
				default:
					if (num13 > 80.0)
					{
						fSharpRef.contents = 0.001;
						item14 = "inferred:mm(span>80)";
					}
					else
					{
						fSharpRef.contents = 1.0;
						item14 = "inferred:m";
					}
					break;
				}
				break;
			}
			}
			List<Tuple<string, double, double, double, double>> list13 = new List<Tuple<string, double, double, double, double>>();
			List<Tuple<string, double, double, double, double>> list14 = new List<Tuple<string, double, double, double, double>>();
			List<Tuple<string, string>> list15 = new List<Tuple<string, string>>();
			// Text on meta layers is passed through as document notes. It still stays in list6 for
			// the label lookups below.
			foreach (DxfTextEnt item15 in list6)
			{
				if (IsMetaLayer(item15.LayerName))
				{
					list15.Add(Tuple.Create(item15.TextValue, "doc_meta"));
				}
			}
			foreach (DxfRectOrPoly item16 in list3)
			{
				// Shapes need at least three points to bound an area, so two-point polylines count
				// only toward the span.
				if (item16.Points.Length < 3)
				{
					continue;
				}
				// Each of the four extents is a min or max over one coordinate projection of the
				// points, then scaled to meters.
				FSharpList<double> list16 = ListModule.Map<Tuple<double, double>, double>(FirstItemSelector.Instance, item16.Points);
				if (list16.TailOrNull == null)
				{
					throw new ArgumentException(global::Microsoft.FSharp.Core.LanguagePrimitives.ErrorStrings.InputSequenceEmptyString, "list");
				}
				double minX = list16.HeadOrDefault;
				for (FSharpList<double> fSharpList = list16.TailOrNull; fSharpList.TailOrNull != null; fSharpList = fSharpList.TailOrNull)
				{
					double headOrDefault2 = fSharpList.HeadOrDefault;
					if (headOrDefault2 < minX)
					{
						minX = headOrDefault2;
					}
				}
				minX *= fSharpRef.contents;
				FSharpList<double> list17 = ListModule.Map<Tuple<double, double>, double>(FirstValueSelector.Instance, item16.Points);
				if (list17.TailOrNull == null)
				{
					throw new ArgumentException(global::Microsoft.FSharp.Core.LanguagePrimitives.ErrorStrings.InputSequenceEmptyString, "list");
				}
				double maxX = list17.HeadOrDefault;
				for (FSharpList<double> fSharpList = list17.TailOrNull; fSharpList.TailOrNull != null; fSharpList = fSharpList.TailOrNull)
				{
					double headOrDefault3 = fSharpList.HeadOrDefault;
					if (headOrDefault3 > maxX)
					{
						maxX = headOrDefault3;
					}
				}
				maxX *= fSharpRef.contents;
				FSharpList<double> list18 = ListModule.Map<Tuple<double, double>, double>(PointYSelector.Instance, item16.Points);
				if (list18.TailOrNull == null)
				{
					throw new ArgumentException(global::Microsoft.FSharp.Core.LanguagePrimitives.ErrorStrings.InputSequenceEmptyString, "list");
				}
				double minY = list18.HeadOrDefault;
				for (FSharpList<double> fSharpList = list18.TailOrNull; fSharpList.TailOrNull != null; fSharpList = fSharpList.TailOrNull)
				{
					double headOrDefault4 = fSharpList.HeadOrDefault;
					if (headOrDefault4 < minY)
					{
						minY = headOrDefault4;
					}
				}
				minY *= fSharpRef.contents;
				FSharpList<double> list19 = ListModule.Map<Tuple<double, double>, double>(PointYMaxSelector.Instance, item16.Points);
				if (list19.TailOrNull == null)
				{
					throw new ArgumentException(global::Microsoft.FSharp.Core.LanguagePrimitives.ErrorStrings.InputSequenceEmptyString, "list");
				}
				double maxY = list19.HeadOrDefault;
				for (FSharpList<double> fSharpList = list19.TailOrNull; fSharpList.TailOrNull != null; fSharpList = fSharpList.TailOrNull)
				{
					double headOrDefault5 = fSharpList.HeadOrDefault;
					if (headOrDefault5 > maxY)
					{
						maxY = headOrDefault5;
					}
				}
				maxY *= fSharpRef.contents;
				double width = maxX - minX;
				double height = maxY - minY;
				// The zone test runs before the ignored and meta tests. A zone-layer shape with a
				// side under 0.3 m is not a zone and goes on to the footprint checks.
				if (IsZoneLayer(item16.LayerName) && width >= 0.3 && height >= 0.3)
				{
					list13.Add(Tuple.Create(item16.LayerName, minX, maxX, minY, maxY));
					continue;
				}
				if (IsIgnoredLayer(item16.LayerName) || IsMetaLayer(item16.LayerName))
				{
					continue;
				}
				// Equipment footprints must be closed or have four or more points, with each side
				// from 0.15 m to 15 m. For example, a closed 2 m by 1 m rectangle is stored as its
				// centre plus width 2 and height 1.
				bool flag2 = (item16.IsClosed || item16.Points.Length >= 4) && width >= 0.15;
				if (flag2 && height >= 0.15 && width <= 15.0 && height <= 15.0)
				{
					list14.Add(Tuple.Create(item16.LayerName, (minX + maxX) * 0.5, (minY + maxY) * 0.5, width, height));
				}
			}
			// Averages the meter positions of non-meta inserts and all footprints. This mean
			// becomes the origin passed to every ToSceneCoords call, and it is (0,0) when there
			// are none.
			double num19 = 0.0;
			double num20 = 0.0;
			int num21 = 0;
			foreach (DxfBlockInsert item17 in list2)
			{
				if (!IsMetaLayer(item17.BlockName2))
				{
					num20 += item17.InsertX * fSharpRef.contents;
					num19 += item17.InsertY * fSharpRef.contents;
					num21++;
				}
			}
			foreach (Tuple<string, double, double, double, double> item18 in list14)
			{
				double item19 = item18.Item3;
				double item20 = item18.Item2;
				num20 += item20;
				num19 += item19;
				num21++;
			}
			double num22 = ((num21 > 0) ? (num20 / ((double)num21)) : 0.0);
			double num23 = ((num21 > 0) ? (num19 / ((double)num21)) : 0.0);
			List<SafetyZoneSpec> list20 = new List<SafetyZoneSpec>();
			HashSet<int> usedEntities = new HashSet<int>();
			int num24 = 0;
			int num25 = list13.Count - 1;
			if (num25 >= num24)
			{
				do
				{
					// The tuple holds (layer, minX, maxX, minY, maxY). Opposite corners are
					// converted, and min and max are taken again, so the zone stays well ordered
					// whatever axis direction ToSceneCoords uses.
					Tuple<string, double, double, double, double> tuple4 = list13[num24];
					double item21 = tuple4.Item5;
					double item22 = tuple4.Item4;
					double item23 = tuple4.Item3;
					double item24 = tuple4.Item2;
					string item25 = tuple4.Item1;
					Tuple<double, double> tuple5 = ToSceneCoords(num22, num23, item24, item21);
					double item26 = tuple5.Item2;
					double item27 = tuple5.Item1;
					Tuple<double, double> tuple6 = ToSceneCoords(num22, num23, item23, item22);
					double item28 = tuple6.Item2;
					double item29 = tuple6.Item1;
					// The label search uses the zone centre in drawing-meter coordinates with a
					// 3.5 m radius. When no label is found, the layer name serves as the zone id
					// and name.
					string label = TakeNearestText(list6, usedEntities, fSharpRef, (item24 + item23) * 0.5, (item22 + item21) * 0.5, 3.5);
					list20.Add(new SafetyZoneSpec(sanitizeIdent("ZONE", (!string.Equals(label, "")) ? label : item25), (!string.Equals(label, "")) ? label : item25, Math.Min(item27, item29), Math.Min(item26, item28), Math.Max(item27, item29), Math.Max(item26, item28)));
					num24++;
				}
				while (num24 != num25 + 1);
			}
			List<Tuple<string, string, string, double, double, double, string>> list21 = new List<Tuple<string, string, string, double, double, double, string>>();
			List<Tuple<double, double>> list22 = new List<Tuple<double, double>>();
			// Inserts whose BlockName2 names a meta, zone or ignored layer are not stations.
			foreach (DxfBlockInsert insert in list2)
			{
				if (!IsMetaLayer(insert.BlockName2) && !IsZoneLayer(insert.BlockName2) && !IsIgnoredLayer(insert.BlockName2))
				{
					double item30 = insert.InsertX * fSharpRef.contents;
					double item31 = insert.InsertY * fSharpRef.contents;
					Tuple<double, double> tuple4 = ToSceneCoords(num22, num23, item30, item31);
					double item32 = tuple4.Item2;
					double item33 = tuple4.Item1;
					// The id prefers Handle, then a text within 1.6 m, then BlockNameValue. The id
					// doubles as the station name.
					string label = TakeNearestText(list6, usedEntities, fSharpRef, item30, item31, 1.6);
					string item34;
					if (!string.Equals(insert.Handle, ""))
					{
						item34 = insert.Handle;
					}
					else if (!string.Equals(label, ""))
					{
						item34 = label;
					}
					else
					{
						item34 = insert.BlockNameValue;
					}
					string item35 = item34;
					// list22 records every placed centre in scene coordinates, so that later
					// footprints and circles at the same spot, as judged by IsCenterSeen, are not
					// added twice.
					list22.Add(Tuple.Create(item33, item32));
					list21.Add(Tuple.Create(item35, item35, insert.BlockNameValue + " " + insert.BlockName2 + " " + label, item33, item32, insert.RotDegValue, insert.BlockName2));
				}
			}
			foreach (Tuple<string, double, double, double, double> item36 in list14)
			{
				double item37 = item36.Item4;
				string item38 = item36.Item1;
				double item39 = item36.Item5;
				double item40 = item36.Item3;
				double item41 = item36.Item2;
				Tuple<double, double> tuple4 = ToSceneCoords(num22, num23, item41, item40);
				double item42 = tuple4.Item2;
				double item43 = tuple4.Item1;
				if (IsCenterSeen(list22, item43, item42))
				{
					continue;
				}
				// The label radius grows with the footprint: at least 1.2 m, or 0.8 of the longer
				// side. For example, a 4 m by 1.5 m box searches 3.2 m.
				string label = TakeNearestText(list6, usedEntities, fSharpRef, item41, item40, Math.Max(1.2, Math.Max(item37, item39) * 0.8));
				string text6 = (item38 + " " + label).ToUpperInvariant();
				bool isConveyor = ((text6.Contains("CONV") || text6.Contains("CV") || text6.Contains("BELT") || text6.Contains("ROLLER") || text6.Contains("EXIT")) ? true : false);
				// A conveyor-like footprint more than 15% taller than wide is turned 90 degrees.
				// For example, width 1 and height 3 on layer "CONVEYOR" gives 90, and height 1.1
				// gives 0.
				double item44 = ((item39 > item37 * 1.15 && isConveyor) ? 90.0 : 0.0);
				string item45 = ((!string.Equals(label, "")) ? label : item38);
				string text7 = item45;
				list22.Add(Tuple.Create(item43, item42));
				list21.Add(Tuple.Create(text7, text7, item38 + " " + label, item43, item42, item44, item38));
			}
			int num26 = 0;
			int num27 = list4.Count - 1;
			if (num27 >= num26)
			{
				do
				{
					// Circles become robot stations only when the radius is at least 0.12 m, the
					// centre is not yet taken and a text lies within 1.2 m.
					DxfCircleEnt dxfCircleEnt = list4[num26];
					if (!IsMetaLayer(dxfCircleEnt.LayerName) && !IsZoneLayer(dxfCircleEnt.LayerName))
					{
						double item46 = dxfCircleEnt.CenterX * fSharpRef.contents;
						double item47 = dxfCircleEnt.CenterY * fSharpRef.contents;
						Tuple<double, double> tuple4 = ToSceneCoords(num22, num23, item46, item47);
						double item48 = tuple4.Item2;
						double item49 = tuple4.Item1;
						double item50 = dxfCircleEnt.RadiusValue * fSharpRef.contents;
						if (!IsCenterSeen(list22, item49, item48) && item50 >= 0.12)
						{
							string label = TakeNearestText(list6, usedEntities, fSharpRef, item46, item47, 1.2);
							if (string.Equals(label, ""))
							{
								// In a do-while loop, continue jumps to the while test, so the
								// index must be advanced here or the same circle would repeat.
								num26++;
								continue;
							}
							list22.Add(Tuple.Create(item49, item48));
							list21.Add(Tuple.Create(label, label, dxfCircleEnt.LayerName + " robot " + label, item49, item48, 0.0, dxfCircleEnt.LayerName));
						}
					}
					num26++;
				}
				while (num26 != num27 + 1);
			}
			List<Tuple<int, int>> list23 = new List<Tuple<int, int>>();
			// Linking needs at least two stations. Only lines on layers that name flow, path,
			// route or arrow are used.
			if (list21.Count >= 2)
			{
				foreach (DxfLineEnt item51 in list5)
				{
					if (!IsMetaLayer(item51.Handle) && !IsIgnoredLayer(item51.Handle) && !IsZoneLayer(item51.Handle))
					{
						string text8 = item51.Handle.ToUpperInvariant();
						if (text8.Contains("FLOW") || text8.Contains("PATH") || text8.Contains("ROUTE") || text8.Contains("ARROW"))
						{
							// Each line end snaps to the nearest station found by
							// FindNearestCandidate. Links that fail to match at either end, or
							// that snap both ends to the same station, are dropped, and repeated
							// pairs are kept.
							int startIndex = FindNearestCandidate(num22, num23, list21, item51.StartX * fSharpRef.contents, item51.StartY * fSharpRef.contents);
							int endIndex = FindNearestCandidate(num22, num23, list21, item51.EndX * fSharpRef.contents, item51.EndY * fSharpRef.contents);
							if (startIndex >= 0 && endIndex >= 0 && startIndex != endIndex)
							{
								list23.Add(Tuple.Create(startIndex, endIndex));
							}
						}
					}
				}
			}
			// Index pairs in the links refer to positions in the station list returned alongside
			// them, so the two lists must stay in this order.
			return Tuple.Create(item14, SeqModule.ToList(list21), SeqModule.ToList(list20), SeqModule.ToList(list23), SeqModule.ToList(list15), list6.Count);
		}
	}
}
