/*
 * Converts parsed Fuji ladder rungs into IR rung items. foldPou sorts a POU's rungs by line number
 * and splits each rung's cells into coil cells, FB-call cells and the remaining condition cells.
 * It emits an FbCallRung per FB cell through toFbCall, and a CoilRung per coil whose condition
 * comes from buildRungCond. Rows holding only condition cells wait as pending branches and are
 * merged into the condition of the next row that has a coil; any left over at the end produce a
 * warning. colKey and colRange turn column letters into numbers, the nested classes are F# closure
 * objects used by folds and sorts, and the *Test methods build cells from tuples to drive these
 * functions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.PlcReverse.Ir;

namespace Melronor.PlcReverse.Adapter;

/// Fuji 셀/rung → Ir 변환.
[global::Microsoft.FSharp.Core.CompilationMapping(
    global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
public static partial class FujiToIrRung
{
    /// FB 인스턴스명 "{FBType}_{N}" — FBType 추출 (#1260 USER_FB cfbMap 미매칭 방지)
    internal static Regex rxFbInstType { get; } =
        new Regex(@"^(.+?)_\d+$", RegexOptions.Compiled);

    /// 단일 셀 → CoilCondition Option (참조용)
    internal static FSharpOption<CoilCondition> toCond(FujiLadderCell cell)
    {
        // Maps the contact opcodes to Var, NegVar, Rising or Falling on the cell's operand text;
        // any other opcode falls through to the final null, which is F#'s representation of None
        // for an option.
        string operand = cell.OperandText;
        if (cell.OpValue.IsContact)
            return FSharpOption<CoilCondition>.Some(
                CoilCondition.NewVar(operand));
        else if (cell.OpValue.IsNotContact)
            return FSharpOption<CoilCondition>.Some(
                CoilCondition.NewNegVar(operand));
        else if (cell.OpValue.IsRisingContact)
            return FSharpOption<CoilCondition>.Some(
                CoilCondition.NewRising(operand));
        else if (cell.OpValue.IsFallingContact)
            return FSharpOption<CoilCondition>.Some(
                CoilCondition.NewFalling(operand));
        else if (cell.OpValue.IsContact)
        {
            if (string.IsNullOrWhiteSpace(operand))
                return null;
            return FSharpOption<CoilCondition>.Some(
                CoilCondition.NewVar(operand));
        }
        return null;
    }

    /// Fuji 코일 opcode 판정 — Op variant 또는 label 폴백 (#1493)
    internal static bool isCoilCell(FujiLadderCell c)
    {
        // Coil, negated, set and reset coil opcodes count as coils; for any other opcode the cell
        // is still treated as a coil when its direction text is "OUT" in any letter case.
        bool isCoilOp = c.OpValue.IsCoil
            || c.OpValue.IsNegCoil
            || c.OpValue.IsSetCoil
            || c.OpValue.IsResetCoil;
        // fallback: opcode variant 미매칭 시 label "OUT" 확인
        if (!isCoilOp)
            return c.DirectionText.Equals(
                "OUT", StringComparison.OrdinalIgnoreCase);
        return isCoilOp;
    }

    /// <summary>
    /// Suffix appended to a coil rung's description in foldPou; a plain coil gets an empty suffix,
    /// so "P1 (rung 12)" stays as is while a set coil gives "P1 (rung 12) [SET]".
    /// </summary>
    internal static string coilTag(FujiLadderCell c)
    {
        if (c.OpValue.IsNegCoil) return " [/]";
        if (c.OpValue.IsSetCoil) return " [SET]";
        if (c.OpValue.IsResetCoil) return " [RST]";
        return "";
    }

    /// <summary>
    /// Reads the column label as a base-26 number with letters A..Z worth 1..26, case-insensitive;
    /// characters other than ASCII letters are skipped and an empty label gives 0. Example: "AB"
    /// gives (0*26+1)*26+2 = 28, and "c" gives 3.
    /// </summary>
    internal static int colKey(string col)
    {
        int result = 0;
        for (int i = 0; i <= col.Length - 1; i++)
        {
            char ch = col[i];
            if (ch >= 'A' && ch <= 'Z')
                result = result * 26 + ((int)ch - 65) + 1;
            else if (ch >= 'a' && ch <= 'z')
                result = result * 26 + ((int)ch - 97) + 1;
        }
        return result;
    }

    /// <summary>
    /// Returns the smallest and largest column key among the cells, or (0, 0) for an empty array.
    /// The fold starts from the first cell's key and visits that cell again, which cannot change
    /// the range. Example: columns "C", "A", "AB" give keys 3, 1, 28 and the result (1, 28).
    /// </summary>
    internal static Tuple<int, int> colRange(FujiLadderCell[] cells)
    {
        if (cells.Length == 0)
            return new Tuple<int, int>(0, 0);
        int first = colKey(cells[0].ColumnText);
        // ColumnRangeStarter is the curried folder: for each cell it wraps the running tuple in a
        // ColumnRangeFolder and applies that to the cell.
        return ArrayModule.Fold<FujiLadderCell, Tuple<int, int>>(
            ColumnRangeStarter.Instance,
            new Tuple<int, int>(first, first), cells);
    }

    /// <summary>
    /// Called by foldPou with a coil row's condition cells as mainCells and the pending
    /// condition-only rows as branches, in line order.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(
        new int[] { 1, 1 })]
    internal static CoilCondition buildRungCond(
        FujiLadderCell[] mainCells, FujiLadderCell[][] branches)
    {
        // Three cases: no branches uses the main row alone, an empty main row uses the branch rows
        // alone, and a main row with branches goes to BuildBranchedCond.
        int branchN = branches.Length;
        if (branchN == 0)
            return rowToCond(mainCells);
        else if (mainCells.Length == 0)
        {
            // A single branch row becomes the whole condition, with no Or around it.
            if (branchN == 1)
                return rowToCond(branches[0]);
            // 다수 브랜치 → Or
            FujiLadderCell[][] arr = branches;
            // Example: an empty main row with branch rows [A] and [B] gives Or of rowToCond [A]
            // and rowToCond [B], keeping the branch order.
            CoilCondition[] br = new CoilCondition[arr.Length];
            for (int i = 0; i <= br.Length - 1; i++)
                br[i] = rowToCond(arr[i]);
            return CoilCondition.NewOr(br);
        }
        else
        {
            return BuildBranchedCond(mainCells, branches, branchN, null);
        }
    }

    /// <summary>
    /// Resolves an FB instance cell to an FbCall. The instance name is the cell's operand; its type
    /// comes from cfbMap when the name is a key, otherwise from the name pattern, otherwise
    /// "UnknownFB" with a warning. Both results get empty argument lists, map and set, and the
    /// source text "{pou} (rung {line})".
    /// </summary>
    internal static FbCall toFbCall(
        Dictionary<string, string> cfbMap,
        string pou, int line,
        FujiLadderCell cell, List<string> warnings)
    {
        string instName = cell.OperandText;
        string fbType;
        if (cfbMap.TryGetValue(instName, out fbType))
            return new FbCall(
                instName, fbType,
                ListModule.Empty<Tuple<string, string>>(),
                MapModule.Empty<string, CoilCondition>(),
                ListModule.Empty<Tuple<string, string>>(),
                null,
                SetModule.Empty<string>(),
                FSharpOption<string>.Some(
                    $"{pou} (rung {line})"));
        // cfbMap 미매칭 → FBType 패턴 "{FBType}_{N}" 시도
        Match m = rxFbInstType.Match(instName);
        string typ;
        // The lazy group takes the shortest prefix whose remainder is "_" plus digits up to the
        // end: "TON_3" gives "TON" and "MY_FB_12" gives "MY_FB", while "Timer" does not match. No
        // warning is added when the pattern matches.
        if (m.Success)
        {
            typ = m.Groups[1].Value;
        }
        else
        {
            warnings.Add(
                $"[FujiToIrRung] FB 인스턴스 "
                + $"'{instName}' cfbMap 미매칭 "
                + $"→ UnknownFB (pou={pou}, line={line})");
            typ = "UnknownFB";
        }
        return new FbCall(
            instName, typ,
            ListModule.Empty<Tuple<string, string>>(),
            MapModule.Empty<string, CoilCondition>(),
            ListModule.Empty<Tuple<string, string>>(),
            null,
            SetModule.Empty<string>(),
            FSharpOption<string>.Some(
                $"{pou} (rung {line})"));
    }

    /// <summary>
    /// Converts one POU's rungs into IR items in line-number order. Per rung, FB-call cells become
    /// FbCallRung items first; then, if the rung has coils, each coil gets a CoilRung sharing one
    /// condition built from the rung's other cells plus the pending rows. A rung with neither coils
    /// nor FB cells but with other cells is kept as a pending branch row; a rung with FB cells but
    /// no coils contributes no condition and leaves the pending rows in place.
    /// </summary>
    internal static Rung[] foldPou(
        Dictionary<string, string> cfbMap,
        string pou,
        IEnumerable<FujiRung> rows,
        List<string> warnings)
    {
        FujiRung[] arr = rows.ToArray();
        // Sorting by LineNumber puts branch rows ahead of the coil row that closes them, which the
        // pending-branch handling below depends on.
        ArrayModule.SortInPlaceWith<FujiRung>(
            RungOrderComparer.Instance, arr);
        // The total cell count sizes the output array; checked makes an overflowing sum throw
        // OverflowException instead of wrapping.
        int totalCount = 0;
        {
            FujiRung[] snapArr = arr;
            for (int i = 0; i < snapArr.Length; i++)
            {
                FujiRung apply = snapArr[i];
                totalCount = checked(
                    totalCount + apply.CellList.Length);
            }
        }
        Rung[] items = ArrayModule.ZeroCreate<Rung>(totalCount);
        int nextItem = 0;
        // At most one pending row is added per rung, so arr.Length slots are enough.
        FujiLadderCell[][] pendingBranches =
            ArrayModule.ZeroCreate<FujiLadderCell[]>(arr.Length);
        // Number of condition-only rows waiting for the next coil row; reset to 0 once a coil row
        // takes them.
        int pendingN = 0;
        foreach (FujiRung apply in arr)
        {
            // Three scratch buffers sized to the row and trimmed afterwards with GetSubArray:
            // contacts collects the coil cells, fbs the FB-call cells and coils the cells that are
            // neither, which are the row's condition cells.
            FujiLadderCell[] src = apply.CellList.ToArray();
            int srcLen = src.Length;
            FujiLadderCell[] contacts =
                ArrayModule.ZeroCreate<FujiLadderCell>(srcLen);
            FujiLadderCell[] fbs =
                ArrayModule.ZeroCreate<FujiLadderCell>(srcLen);
            FujiLadderCell[] coils =
                ArrayModule.ZeroCreate<FujiLadderCell>(srcLen);
            int li = 0, fi = 0, ci = 0;
            for (int i = 0; i <= src.Length - 1; i++)
            {
                FujiLadderCell s = src[i];
                bool isCoil = isCoilCell(s);
                bool isFbCall = s.OpValue.Equals(
                    LadderOp.FbCall);
                if (isCoil) { contacts[li] = s; li++; }
                if (isFbCall) { fbs[fi] = s; fi++; }
                if (!isCoil && !isFbCall)
                { coils[ci] = s; ci++; }
            }
            // curRow thus holds the coils, brRow the FB calls and everyRow the condition cells.
            FujiLadderCell[] curRow =
                ArrayModule.GetSubArray(contacts, 0, li);
            FujiLadderCell[] brRow =
                ArrayModule.GetSubArray(fbs, 0, fi);
            FujiLadderCell[] everyRow =
                ArrayModule.GetSubArray(coils, 0, ci);

            // FB calls are emitted before this rung's coil items and take no part in the rung
            // condition.
            foreach (FujiLadderCell fb in brRow)
            {
                FbCall fbCall = toFbCall(
                    cfbMap, pou, apply.LineNumber, fb, warnings);
                items[nextItem] = Rung.NewFbCallRung(fbCall);
                nextItem = nextItem + 1;
            }

            if (curRow.Length == 0)
            {
                if (brRow.Length == 0)
                {
                    // A row with no condition cells is not kept as a branch.
                    if (everyRow.Length > 0)
                    {
                        pendingBranches[pendingN] = everyRow;
                        pendingN = pendingN + 1;
                    }
                }
            }
            else
            {
                FujiLadderCell[][] branches =
                    ArrayModule.GetSubArray(pendingBranches, 0, pendingN);
                CoilCondition rungCond =
                    buildRungCond(everyRow, branches);
                // Reset so the consumed rows are not merged into a later coil row as well.
                pendingN = 0;
                // Several coils on one row share the same condition object.
                foreach (FujiLadderCell apply2 in curRow)
                {
                    string desc =
                        $"{pou} (rung {apply.LineNumber})"
                        + $"{coilTag(apply2)}";
                    items[nextItem] = Rung.NewCoilRung(
                        apply2.OperandText, rungCond,
                        FSharpOption<string>.Some(desc));
                    nextItem = nextItem + 1;
                }
            }
        }
        // Condition-only rows after the last coil row produce no items; they are only reported.
        if (pendingN > 0)
            warnings.Add(
                $"[FujiToIrRung] {pou}: {pendingN} "
                + "pending branch row(s) dropped "
                + "(no trailing coil)");
        // Trims to the items actually written; nextItem - 1 - 0 + 1 equals nextItem.
        return ArrayModule.GetSubArray(
            items, 0, nextItem - 1 - 0 + 1);
    }

    /// <summary>
    /// Public entry for tests: builds cells from tuples, passing Item3 as the first constructor
    /// argument, Item2 as the opcode and Item1 third, with empty strings for the last two, then
    /// returns colRange of those cells.
    /// </summary>
    public static Tuple<int, int> colRangeTest(
        Tuple<string, LadderOp, string>[] cells)
    {
        Tuple<string, LadderOp, string>[] arr = cells;
        FujiLadderCell[] fcells =
            new FujiLadderCell[arr.Length];
        for (int i = 0; i <= fcells.Length - 1; i++)
        {
            Tuple<string, LadderOp, string> c = arr[i];
            string col = c.Item3;
            LadderOp op = c.Item2;
            string operand = c.Item1;
            fcells[i] = new FujiLadderCell(
                col, op, operand, "", "");
        }
        return colRange(fcells);
    }

    /// <summary>
    /// Same tuple-to-cell conversion as colRangeTest, then returns rowToCond for the row.
    /// </summary>
    public static CoilCondition rowToCondTest(
        Tuple<string, LadderOp, string>[] cells)
    {
        Tuple<string, LadderOp, string>[] arr = cells;
        FujiLadderCell[] fcells =
            new FujiLadderCell[arr.Length];
        for (int i = 0; i <= fcells.Length - 1; i++)
        {
            Tuple<string, LadderOp, string> c = arr[i];
            string col = c.Item3;
            LadderOp op = c.Item2;
            string operand = c.Item1;
            fcells[i] = new FujiLadderCell(
                col, op, operand, "", "");
        }
        return rowToCond(fcells);
    }

    /// <summary>
    /// Used by buildRungCondTest for the main row and for each branch row.
    /// </summary>
    internal static FujiLadderCell[] ToLadderCells(
        Tuple<string, LadderOp, string>[] arr)
    {
        Tuple<string, LadderOp, string>[] arr_loc = arr;
        {
            FujiLadderCell[] fcells =
                new FujiLadderCell[arr_loc.Length];
            for (int i = 0; i <= fcells.Length - 1; i++)
            {
                Tuple<string, LadderOp, string> c =
                    arr_loc[i];
                string col = c.Item3;
                LadderOp op = c.Item2;
                string operand = c.Item1;
                fcells[i] = new FujiLadderCell(
                    operand, op, col, "", "");
            }
            return fcells;
        }
    }

    /// <summary>
    /// Test entry that converts the main row and each branch row with ToLadderCells and passes them
    /// to buildRungCond, so all three of its cases can be exercised from tuple data.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(
        new int[] { 1, 1 })]
    public static CoilCondition buildRungCondTest(
        Tuple<string, LadderOp, string>[] mainCells,
        Tuple<string, LadderOp, string>[][] branches)
    {
        FujiLadderCell[] main = ToLadderCells(mainCells);
        Tuple<string, LadderOp, string>[][] arr = branches;
        FujiLadderCell[][] br =
            new FujiLadderCell[arr.Length][];
        for (int i = 0; i <= br.Length - 1; i++)
        {
            Tuple<string, LadderOp, string>[] c =
                arr[i];
            br[i] = ToLadderCells(c);
        }
        return buildRungCond(main, br);
    }

    /// <summary>
    /// Second stage of the curried column-range fold: holds the running (min, max) and returns a
    /// new tuple widened by one cell's key without changing its own fields.
    /// </summary>
    [Serializable]
    internal sealed class ColumnRangeFolder
        : FSharpFunc<FujiLadderCell, Tuple<int, int>>
    {
        public int Min;
        public int Max;

        internal ColumnRangeFolder(int min, int max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>
        /// Example: with Min 3 and Max 5, a cell in column "A" (key 1) gives (1, 5) and one in "H"
        /// (key 8) gives (3, 8).
        /// </summary>
        public override Tuple<int, int> Invoke(FujiLadderCell c)
        {
            int k = colKey(c.ColumnText);
            int nmn = Min < k ? Min : k;
            int nmx = Max < k ? k : Max;
            return new Tuple<int, int>(nmn, nmx);
        }
    }

    /// <summary>
    /// Stateless first stage of the fold; the shared Instance serves every call to colRange.
    /// </summary>
    [Serializable]
    internal sealed class ColumnRangeStarter
        : FSharpFunc<Tuple<int, int>, FSharpFunc<FujiLadderCell, Tuple<int, int>>>
    {
        internal static readonly ColumnRangeStarter Instance =
            new ColumnRangeStarter();

        internal ColumnRangeStarter()
        {
        }

        public override FSharpFunc<FujiLadderCell, Tuple<int, int>> Invoke(
            Tuple<int, int> acc)
        {
            return new ColumnRangeFolder(acc.Item1, acc.Item2);
        }
    }

    /// <summary>
    /// Orders cells by numeric column key rather than by label text, so "C" (3) sorts before "AB"
    /// (28), where an ordinal string comparison would put "AB" first.
    /// </summary>
    [Serializable]
    internal sealed class ColumnKeyComparer
        : OptimizedClosures.FSharpFunc<FujiLadderCell, FujiLadderCell, int>
    {
        internal static readonly ColumnKeyComparer Instance =
            new ColumnKeyComparer();

        internal ColumnKeyComparer()
        {
        }

        public override int Invoke(FujiLadderCell a, FujiLadderCell b)
        {
            int ka = colKey(a.ColumnText);
            return ka.CompareTo(colKey(b.ColumnText));
        }
    }

    /// <summary>
    /// Orders rows by the column key of their first cell, with an empty row counting as 0, then
    /// breaks ties with an ordinal comparison of the first cells' operand text, with an empty row
    /// using "".
    /// </summary>
    [Serializable]
    internal sealed class RowOrderComparer
        : OptimizedClosures.FSharpFunc<FujiLadderCell[], FujiLadderCell[], int>
    {
        internal static readonly RowOrderComparer Instance =
            new RowOrderComparer();

        internal RowOrderComparer()
        {
        }

        public override int Invoke(FujiLadderCell[] a, FujiLadderCell[] b)
        {
            int ka = a.Length > 0 ? colKey(a[0].ColumnText) : 0;
            int kb = b.Length > 0 ? colKey(b[0].ColumnText) : 0;
            int cmp = ka.CompareTo(kb);
            if (cmp != 0)
                return cmp;
            string oa = a.Length > 0 ? a[0].OperandText : "";
            string ob = b.Length > 0 ? b[0].OperandText : "";
            return string.CompareOrdinal(oa, ob);
        }
    }

    /// <summary>
    /// Curried comparison of (min, max, rows) tuples: the fields hold the first tuple's min and
    /// max, and Invoke compares them with the other tuple's, min first and max on a tie; the row
    /// arrays are ignored.
    /// </summary>
    [Serializable]
    internal sealed class RangeTupleComparer
        : FSharpFunc<Tuple<int, int, FujiLadderCell[][]>, int>
    {
        public int MinKey;
        public int MaxKey;

        internal RangeTupleComparer(int minKey, int maxKey)
        {
            MinKey = minKey;
            MaxKey = maxKey;
        }

        /// <summary>
        /// Example: (2, 5) against (2, 7) finds equal mins, then compares 5 to 7 and returns a
        /// negative result.
        /// </summary>
        public override int Invoke(Tuple<int, int, FujiLadderCell[][]> other)
        {
            int cmp = MinKey.CompareTo(other.Item1);
            if (cmp != 0)
                return cmp;
            return MaxKey.CompareTo(other.Item2);
        }
    }

    /// <summary>
    /// First stage of the curried comparison, capturing the first tuple's bounds in a
    /// RangeTupleComparer.
    /// </summary>
    [Serializable]
    internal sealed class RangeTupleComparerFactory
        : FSharpFunc<Tuple<int, int, FujiLadderCell[][]>,
            FSharpFunc<Tuple<int, int, FujiLadderCell[][]>, int>>
    {
        internal static readonly RangeTupleComparerFactory Instance =
            new RangeTupleComparerFactory();

        internal RangeTupleComparerFactory()
        {
        }

        public override FSharpFunc<Tuple<int, int, FujiLadderCell[][]>, int> Invoke(
            Tuple<int, int, FujiLadderCell[][]> first)
        {
            return new RangeTupleComparer(first.Item1, first.Item2);
        }
    }

    /// <summary>
    /// Sorts rungs by ascending LineNumber; foldPou relies on this to pair pending branch rows with
    /// the coil row that follows them.
    /// </summary>
    [Serializable]
    internal sealed class RungOrderComparer
        : OptimizedClosures.FSharpFunc<FujiRung, FujiRung, int>
    {
        internal static readonly RungOrderComparer Instance =
            new RungOrderComparer();

        internal RungOrderComparer()
        {
        }

        public override int Invoke(FujiRung a, FujiRung b)
        {
            return a.LineNumber.CompareTo(b.LineNumber);
        }
    }
}
