using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Melronor.PlcReverse.Classifier;
using Melronor.PlcReverse.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ingestion
{
    public static partial class XgwxDirectParser
    {
        /// <summary>A contact on the constant-on operand the decoders write themselves ("ALWAYS_ON", ST TRUE).</summary>
        internal static bool isAlwaysTrueFlag(string sym)
        {
            string s = (sym ?? "").Trim();
            return s.Equals("ALWAYS_ON", StringComparison.OrdinalIgnoreCase) || s.Equals("TRUE", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A contact on the constant-off operand ("ALWAYS_OFF", ST FALSE).</summary>
        internal static bool isAlwaysFalseFlag(string sym)
        {
            string s = (sym ?? "").Trim();
            return s.Equals("ALWAYS_OFF", StringComparison.OrdinalIgnoreCase) || s.Equals("FALSE", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Adds a distinct leaf while fewer than maxLeaves are kept.</summary>
        internal static void AddBoundedLeaf(int maxLeaves, List<CoilCondition> list, HashSet<CoilCondition> seen, CoilCondition c)
        {
            if (list.Count < maxLeaves && seen.Add(c))
                list.Add(c);
        }

        /// <summary>
        /// OR of the incoming branch conditions with constant short-cuts: any true branch gives
        /// true, false branches drop out, none left gives false, one left is returned bare.
        /// </summary>
        internal static CoilCondition combineOr(List<CoilCondition> items)
        {
            var kept = new List<CoilCondition>();
            var seen = new HashSet<CoilCondition>();
            foreach (CoilCondition c in items)
            {
                if (c.IsAlwaysTrue)
                    return CoilCondition.AlwaysTrue;
                if (c.IsAlwaysFalse)
                    continue;
                if (seen.Add(c))
                    kept.Add(c);
            }
            if (kept.Count == 0)
                return CoilCondition.AlwaysFalse;
            if (kept.Count == 1)
                return kept[0];
            return Melronor.PlcReverse.Adapter.LsIlToIrRung.capConditionAst(true, CoilConditionModule.simplify(CoilCondition.NewOr(kept.ToArray())));
        }

        /// <summary>A text box of the LD ver11 layout: its end column, row, full text and tokens.</summary>
        internal sealed class Box22Info
        {
            internal int endCol;
            internal int rowIdx;
            internal string textFull;
            internal FSharpList<Tuple<int, int, string>> tokenItems;

            internal Box22Info(int endCol, int rowIdx, string textFull, FSharpList<Tuple<int, int, string>> tokenItems)
            {
                this.endCol = endCol;
                this.rowIdx = rowIdx;
                this.textFull = textFull;
                this.tokenItems = tokenItems;
            }
        }

        /// <summary>
        /// LD ver11 binary ProgramData. Only its header (isLdVer11Binary) is known here; the cell
        /// records are not decoded, so the POU is reported as unsupported. tryDecodePous turns the
        /// exception into a warning and keeps the POU.
        /// </summary>
        internal static Tuple<FSharpList<Rung>, FSharpList<IlInstruction>> decodeLdVer11Pou(byte[] raw, string pouName, Dictionary<string, NormalizedTag> tagBySymbol, HashSet<string> boolVarNames, bool emitIl, List<string> warnings)
        {
            throw new NotSupportedException($"CAPABILITY_UNSUPPORTED: LD ver11 binary ProgramData of POU '{pouName}' ({raw.Length} bytes) is not decoded.");
        }

        /// <summary>
        /// XML LDRoutine elements of a POU, lowered column by column: a wire (1) or contact passes
        /// the power flow of its cell's left edge on to the next column, a vertical link (0) joins
        /// the rows it spans there, a coil (14) becomes a coil rung, and an FB box (102) becomes an
        /// FB call rung with the pins (70) left and right of it paired to its VAR_IN/VAR_OUT lines.
        /// </summary>
        internal static FSharpList<Rung> tryDecodeXmlLdRoutines(string pouName, XElement pouElement, Dictionary<string, string> fbInstanceTypes, List<string> warnings)
        {
            // (elementType, row, col, subCol, param, text) of each element, in column order.
            var cells = pouElement.Descendants().Where(e => IsElementNode.Instance.Invoke(e)).Select(e => ParseDirectElement.Instance.Invoke(e)).Where(o => o != null).Select(o => o.Value).OrderBy(t => t.Item3).ToList();
            var parent = new Dictionary<(int, int), (int, int)>();
            var incoming = new Dictionary<(int, int), List<CoilCondition>>();
            var evaluated = new Dictionary<(int, int), FSharpOption<CoilCondition>>();
            foreach (var t in cells.Where(t => t.Item1 == 0))
                UnionCells(parent, (t.Item3 + 1, t.Item2), (t.Item3 + 1, t.Item2 + 1));
            var rungs = new List<Rung>();
            var none = new FSharpRef<FSharpOption<string>>(null);
            foreach (var t in cells)
            {
                FSharpOption<CoilCondition> inC = EvaluateCellCondition(parent, incoming, evaluated, t.Item3, t.Item2);
                if (inC == null) continue;
                FSharpOption<Tuple<int, int, CoilCondition>> contact = TryCreateContactCondition(t.Item6, t.Item2, t.Item1, t.Item3, null);
                if (contact != null || t.Item1 == 1)
                    AddIncomingCondition(parent, incoming, evaluated, t.Item3 + 1, t.Item2, contact == null ? inC.Value : combineAnd(inC.Value, contact.Value.Item3));
                else if (t.Item1 == 14)
                    EmitCoilRung(false, rungs, null, null, new FSharpRef<int>(0), none, new FSharpRef<bool>(false), new FSharpRef<int>(0), t.Item6, inC.Value, null, "OUT");
                else if (IsType102Element.Instance.Invoke(t))
                {
                    string[] lines = (t.Item5 == null ? "" : t.Item5.Value).Split('\n');
                    string fname = FirstLineWithPrefix(lines, "FNAME:"), inst = FirstLineWithPrefix(lines, "INSTANCE:").Split(',')[0].Trim();
                    int.TryParse(FirstLineWithPrefix(lines, "COL_PROP:"), out int colProp);
                    var ins = ListModule.MapIndexed(new PairInputPins(t.Item2, MapModule.OfSeq(cells.Select(c => new LeftOfBoxColumn(t.Item3).Invoke(c)).Where(o => o != null).Select(o => o.Value))), ListModule.Choose(VarInputName.Instance, ListModule.OfArray(lines)));
                    var outs = ListModule.MapIndexed(new PairOutputPins(t.Item2, MapModule.OfSeq(cells.Select(c => new ColumnAtOffset(t.Item3, colProp).Invoke(c)).Where(o => o != null).Select(o => o.Value))), ListModule.Choose(VarOutputName.Instance, ListModule.OfArray(lines)));
                    rungs.Add(Rung.NewFbCallRung(new FbCall(inst == "" ? fname : inst, fname, ListModule.Filter(HasPinValue.Instance, ins), MapModule.OfSeq(new[] { Tuple.Create("EN", inC.Value) }), ListModule.Filter(IsPairedPin.Instance, outs), null, SetModule.Empty<string>(), null)));
                }
            }
            return SeqModule.ToList(rungs);
        }

        /// <summary>
        /// DirectVarCommentV2 blocks. Their record layout is not known here: their presence is
        /// reported as unsupported and no tag is taken from them.
        /// </summary>
        internal static FSharpList<NormalizedTag> tryDecodeDirectCommentV2(XDocument doc, bool isXgi, FSharpList<XgkSlotConfig.Slot> slots, List<string> warnings)
        {
            int count = doc.Descendants().Where(e => IsDirectVarCommentElement.Instance.Invoke(e)).Count();
            if (count > 0)
                warnings.Add($"CAPABILITY_UNSUPPORTED: DirectVarCommentV2 블록 {count}개는 해석되지 않았습니다 (직접 변수 코멘트 제외).");
            return FSharpList<NormalizedTag>.Empty;
        }

        /// <summary>
        /// Symbol archives stored as serialized blobs (marker strings, see readCArchiveTokens).
        /// Neither the element that carries them nor the record layout behind the tokens is
        /// known here, so this source adds no tag, FB instance or BOOL name.
        /// </summary>
        internal static FSharpList<NormalizedTag> tryDecodeCArchiveSymbols(XDocument doc, bool isXgi, FSharpList<XgkSlotConfig.Slot> slots, Dictionary<string, string> fbInstanceTypes, HashSet<string> boolVarNames, List<string> warnings)
        {
            return FSharpList<NormalizedTag>.Empty;
        }

        public sealed partial class XgwxDetailedResult
        {
            public bool Equals(XgwxDetailedResult obj, IEqualityComparer comp)
            {
                if (ReferenceEquals(this, obj))
                    return true;
                if (obj == null)
                    return false;
                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, ParseResult2, obj.ParseResult2)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, ProgramRungs, obj.ProgramRungs)
                    && ReferenceEquals(ModuleMap, obj.ModuleMap)
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, SlotList, obj.SlotList)
                    && Revision == obj.Revision;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                return obj is XgwxDetailedResult other && Equals(other, comp);
            }

            public bool Equals(XgwxDetailedResult obj)
            {
                return Equals(obj, LanguagePrimitives.GenericEqualityComparer);
            }

            public override bool Equals(object obj)
            {
                return obj is XgwxDetailedResult other && Equals(other);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                int num = Revision;
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, SlotList) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, ProgramRungs) + ((num << 6) + (num >> 2)));
                return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, ParseResult2) + ((num << 6) + (num >> 2)));
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
        }
    }
}
