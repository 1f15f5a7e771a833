/*
 * Turns a CoilCondition tree into ladder-diagram elements placed on a grid of rows and columns.
 * layoutAt recurses over the tree. A leaf condition becomes one contact, and Not adds an inverter
 * after its operand. And places its operands left to right on one row, while Or stacks its
 * branches on consecutive rows, pads short branches with horizontal fills and joins the rows with
 * vertical links. Every call returns an LdLayoutResult holding the elements, the first free column
 * to the right and the row count, and callers chain parts by starting the next one at that
 * returned column. LayoutRawText splits raw text into a series of contacts, and
 * ElementIndexLookup, reached through LookupFactory, finds the leftmost occupied column on a row
 * for Or's padding.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Melronor.PlcReverse.Ir;
using static Melronor.PlcReverse.Ir.LdLayoutElement;

namespace Melronor.PlcReverse.Ir;

[CompilationMapping(SourceConstructFlags.Module)]
[RequireQualifiedAccess]
public static partial class CoilLayout
{
    /// <summary>
    /// Separator characters that LayoutRawText splits raw condition text on; the set comes from
    /// Patterns.CoilConditionSupport each time the property is read.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static char[] rawSepChars
    {
        get
        {
            return Patterns.CoilConditionSupport.Separators;
        }
    }

    /// <summary>
    /// A raw expression that this pattern matches is kept whole as one contact instead of being
    /// split on rawSepChars.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex rxCompareContact
    {
        get
        {
            return Patterns.CoilConditionSupport.ComparisonPattern;
        }
    }

    /// <summary>
    /// Builds a function from row to leftmost occupied column over the given elements; the sequence
    /// is kept as passed and enumerated again on every call of the function.
    /// </summary>
    internal static FSharpFunc<int, FSharpOption<int>> CreateIndexLookup(
        IEnumerable<LdLayoutElement> elems)
    {
        return new ElementIndexLookup(elems);
    }

    /// <summary>
    /// Lays out raw text as normally open contacts in series on mainRow, one per non-blank token,
    /// in consecutive columns from startCol; unitVar is not read. Example: startCol 3 with tokens
    /// A, a blank token and B puts A at column 3 and B at column 4, and returns end column 5 and
    /// one row. Text with no tokens gives an empty element array, end column startCol and one row.
    /// </summary>
    internal static LdLayoutResult LayoutRawText(int startCol, int mainRow, string s,
        Unit unitVar)
    {
        // RemoveEmptyEntries drops empty pieces, but pieces made only of whitespace survive the
        // split and are filtered out by the check below.
        string[] parts = s.Split(rawSepChars, StringSplitOptions.RemoveEmptyEntries);
        // Sized for the case where every part becomes a contact; count tracks how many slots are
        // actually filled.
        LdLayoutElement[] buffer = ArrayModule.ZeroCreate<LdLayoutElement>(parts.Length);
        int count = 0;
        int col = startCol;
        int i;
        for (i = 0; i < parts.Length; i++)
        {
            string part = parts[i];
            if (!string.IsNullOrWhiteSpace(part))
            {
                buffer[count] = NewContact(mainRow, col, LdContactKind.NoContact, part);
                count++;
                col++;
            }
        }

        // Trims the buffer to its first count entries. The last index count-1 is clamped to the
        // buffer's last index, and a negative size (count 0) becomes 0, so no tokens gives an
        // empty array.
        i = count - 1;
        int length = buffer.Length;
        int clampedLast;
        if (i < 0 + length)
        {
            clampedLast = i;
        }
        else
        {
            clampedLast = 0 + length - 1;
        }
        int last = clampedLast;
        int size = last - 0 + 1;
        int nonNegativeSize;
        if (size < 0)
        {
            nonNegativeSize = 0;
        }
        else
        {
            nonNegativeSize = size;
        }
        int resultLength = nonNegativeSize;
        LdLayoutElement[] arr = new LdLayoutElement[resultLength];
        for (int j = 0; j <= resultLength - 1; j++)
        {
            arr[j] = buffer[0 + j];
        }
        // col has advanced once per contact, so it is the first free column after the series.
        return new LdLayoutResult(arr, col, 1);
    }

    /// <summary>
    /// Lays out cond with its left column at startCol and its top row at mainRow, and returns the
    /// elements, the first column to its right and the number of rows it spans. depth counts
    /// nesting, and every recursive call passes depth + 1.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    internal static LdLayoutResult layoutAt(int depth, CoilCondition cond,
        int startCol, int mainRow)
    {
        // Past 200 nested levels the subtree is not laid out. A single inverter contact labelled ?
        // takes its place, one column wide and one row tall, which bounds the recursion.
        if (depth > 200)
        {
            return new LdLayoutResult(new LdLayoutElement[1]
            {
                NewContact(mainRow, startCol, LdContactKind.Inverter, "?")
            }, startCol + 1, 1);
        }
        switch (cond)
        {
            // Each leaf case becomes one contact of width 1 on mainRow and differs only in contact
            // kind: Var is normally open, NegVar normally closed, Rising and Falling are pulse
            // contacts.
            case CoilCondition.Var varCond:
                return new LdLayoutResult(new LdLayoutElement[1]
                {
                    NewContact(mainRow, startCol, LdContactKind.NoContact, varCond._name)
                }, startCol + 1, 1);

            case CoilCondition.NegVar negVar:
                return new LdLayoutResult(new LdLayoutElement[1]
                {
                    NewContact(mainRow, startCol, LdContactKind.NcContact, negVar._name)
                }, startCol + 1, 1);

            case CoilCondition.Rising rising:
                return new LdLayoutResult(new LdLayoutElement[1]
                {
                    NewContact(mainRow, startCol, LdContactKind.RisingPulse, rising._name)
                }, startCol + 1, 1);

            case CoilCondition.Falling falling:
                return new LdLayoutResult(new LdLayoutElement[1]
                {
                    NewContact(mainRow, startCol, LdContactKind.FallingPulse, falling._name)
                }, startCol + 1, 1);

            case CoilCondition.Not notCond:
            {
                // Negating a plain variable collapses to one normally closed contact rather than a
                // contact followed by an inverter.
                if (notCond._operand is CoilCondition.Var innerVar)
                {
                    return new LdLayoutResult(new LdLayoutElement[1]
                    {
                        NewContact(mainRow, startCol, LdContactKind.NcContact, innerVar._name)
                    }, startCol + 1, 1);
                }
                CoilCondition operand = notCond._operand;
                // Any other operand is laid out first. An inverter then goes on mainRow in the
                // column right after it, so the result is one column wider and keeps the operand's
                // row count.
                LdLayoutResult operandLayout = layoutAt(depth + 1, operand, startCol, mainRow);
                int colAfter = operandLayout.endCol;
                ArrayCollector<LdLayoutElement> arrayCollector = default(ArrayCollector<LdLayoutElement>);
                arrayCollector.AddMany(operandLayout.elements);
                arrayCollector.Add(NewContact(mainRow, colAfter, LdContactKind.Inverter, ""));
                return new LdLayoutResult(arrayCollector.Close(), colAfter + 1, operandLayout.rows);
            }

            // Operands are placed in series, each starting at the column where the previous one
            // ended, all on mainRow, and the row count is the tallest operand's. An empty operand
            // list yields no elements, end column startCol and one row.
            case CoilCondition.And andCond:
            {
                CoilCondition[] operands = andCond._operands;
                int col = startCol;
                int rows = 1;
                List<LdLayoutElement> list = new List<LdLayoutElement>();
                for (int i = 0; i < operands.Length; i++)
                {
                    CoilCondition coilCondition = operands[i];
                    LdLayoutResult part = layoutAt(depth + 1, coilCondition, col, mainRow);
                    list.AddRange(part.elements);
                    col = part.endCol;
                    if (part.rows > rows)
                    {
                        rows = part.rows;
                    }
                }
                return new LdLayoutResult(list.ToArray(), col, rows);
            }

            // Operands become parallel branches that all start at startCol. Example at startCol 2,
            // mainRow 0 with branches A and (B and C): A takes row 0 and ends at column 3, while B
            // and C take row 1 and end at 4. A's row then gets a fill over column 3, vertical
            // links at columns 1 and 3 join rows 0 and 1, and the result ends at column 4 and
            // spans two rows.
            case CoilCondition.Or orCond:
            {
                CoilCondition[] operands = orCond._operands;
                if (ArrayModule.IsEmpty(operands))
                {
                    return new LdLayoutResult(Array.Empty<LdLayoutElement>(), startCol, 1);
                }
                // Branches are stacked, each starting on the row after the previous branch's last
                // row, so a multi-row branch pushes every later branch down.
                int nextRow = mainRow;
                Tuple<int, LdLayoutResult>[] branches =
                    ArrayModule.ZeroCreate<Tuple<int, LdLayoutResult>>(operands.Length);
                int filled = 0;
                for (int i = 0; i < operands.Length; i++)
                {
                    CoilCondition coilCondition = operands[i];
                    int branchRow = nextRow;
                    LdLayoutResult branch = layoutAt(depth + 1, coilCondition, startCol, branchRow);
                    nextRow += branch.rows;
                    branches[filled] = new Tuple<int, LdLayoutResult>(branchRow, branch);
                    filled++;
                }
                // The widest branch fixes the end column that all branches share.
                int maxCol = int.MinValue;
                for (int j = 0; j < branches.Length; j++)
                {
                    LdLayoutResult branch = branches[j].Item2;
                    if (branch.endCol > maxCol)
                    {
                        maxCol = branch.endCol;
                    }
                }
                int endCol = maxCol;
                List<LdLayoutElement> list = new List<LdLayoutElement>();
                for (int k = 0; k < branches.Length; k++)
                {
                    Tuple<int, LdLayoutResult> tuple = branches[k];
                    int branchRow = tuple.Item1;
                    LdLayoutResult branch = tuple.Item2;
                    list.AddRange(branch.elements);
                    // A shorter branch is padded on its first row from its own end column up to
                    // the column before the shared end.
                    if (branch.endCol < endCol)
                    {
                        list.Add(NewHorzFill(branchRow, branch.endCol, endCol - 1));
                    }
                    int rows = branch.rows;
                    // A branch's lower rows are padded only when the branch is taller than one row
                    // and startCol is above 0.
                    if (rows <= 1 || startCol <= 0)
                    {
                        continue;
                    }
                    // For each lower row of the branch, a fill covers the gap from startCol up to
                    // the first element on that row when that element starts right of startCol. A
                    // row with no elements gets no fill.
                    for (int l = 1; l <= rows - 1; l++)
                    {
                        int row = branchRow + l;
                        // InvokeFast applies LookupFactory to the branch's elements and then to
                        // the row in one step, giving that row's leftmost occupied column or None.
                        FSharpOption<int> rowStart =
                            FSharpFunc<LdLayoutElement[], int>.InvokeFast<FSharpOption<int>>(
                                LookupFactory.Instance, branch.elements, row);
                        if (rowStart == null)
                        {
                            continue;
                        }
                        if (rowStart.Value > startCol)
                        {
                            list.Add(NewHorzFill(row, startCol, rowStart.Value - 1));
                        }
                    }
                }
                // lastRow is the bottom row of the lowest branch, and the block covers mainRow
                // through lastRow inclusive.
                int maxRow = int.MinValue;
                for (int m = 0; m < branches.Length; m++)
                {
                    Tuple<int, LdLayoutResult> tuple = branches[m];
                    int lastBranchRow = tuple.Item1 + tuple.Item2.rows - 1;
                    if (lastBranchRow > maxRow)
                    {
                        maxRow = lastBranchRow;
                    }
                }
                int lastRow = maxRow;
                // Vertical links sit on each row from mainRow to the row above lastRow. Left links
                // use column startCol-1 and are skipped when startCol is 0 or less; right links
                // use the block's last column, endCol-1.
                if (startCol > 0)
                {
                    for (int row = mainRow; row <= lastRow - 1; row++)
                    {
                        list.Add(NewVertLink(row, startCol - 1));
                    }
                }
                for (int row = mainRow; row <= lastRow - 1; row++)
                {
                    list.Add(NewVertLink(row, endCol - 1));
                }
                return new LdLayoutResult(list.ToArray(), endCol, lastRow - mainRow + 1);
            }

            // A raw expression that matches the comparison pattern stays whole as one contact; any
            // other raw text is split into a series by LayoutRawText.
            case CoilCondition.Raw raw:
            {
                string expr = raw._expr;
                if (rxCompareContact.IsMatch(expr))
                {
                    return new LdLayoutResult(new LdLayoutElement[1]
                    {
                        NewContact(mainRow, startCol, LdContactKind.NoContact, expr)
                    }, startCol + 1, 1);
                }
                return LayoutRawText(startCol, mainRow, expr, null);
            }

            // Any condition case not matched above lays out to nothing, one row tall, and the
            // column does not advance.
            default:
                return new LdLayoutResult(Array.Empty<LdLayoutElement>(), startCol, 1);
        }
    }

    [Serializable]
    internal sealed partial class ElementIndexLookup : FSharpFunc<int, FSharpOption<int>>
    {
        /// <summary>
        /// The elements to search, held as given rather than copied.
        /// </summary>
        public IEnumerable<LdLayoutElement> elems;

        [DebuggerNonUserCode]
        internal ElementIndexLookup(IEnumerable<LdLayoutElement> elems)
        {
            this.elems = elems;
        }

        /// <summary>The leftmost column any element occupies on the row; None for an empty row.</summary>
        public override FSharpOption<int> Invoke(int row)
        {
            // best stays None until an element on the requested row is seen, and afterwards keeps
            // the smallest column found.
            FSharpOption<int> best = null;
            foreach (LdLayoutElement e in elems)
            {
                int col;
                // A contact or a vertical link counts at its own column, and a horizontal fill at
                // its starting column. Elements on other rows, or of any kind other than these
                // three, are skipped.
                if (e is LdLayoutElement.Contact c && c._row == row) col = c._col;
                else if (e is LdLayoutElement.HorzFill h && h._row == row) col = h._fromCol;
                else if (e is LdLayoutElement.VertLink v && v._row == row) col = v._col;
                else continue;
                if (best == null || col < best.Value)
                    best = FSharpOption<int>.Some(col);
            }
            return best;
        }
    }

    /// <summary>
    /// Passes each row query to the wrapped lookup unchanged; LookupFactory returns this wrapper
    /// around an ElementIndexLookup.
    /// </summary>
    [Serializable]
    internal sealed class LookupWrapper : FSharpFunc<int, FSharpOption<int>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpOption<int>> innerLookup;

        [DebuggerNonUserCode]
        internal LookupWrapper(FSharpFunc<int, FSharpOption<int>> innerLookup)
        {
            this.innerLookup = innerLookup;
        }

        public override FSharpOption<int> Invoke(int row)
        {
            return innerLookup.Invoke(row);
        }
    }

    /// <summary>
    /// A curried two-step function: given an element array, it returns a row lookup over that
    /// array. The Or layout supplies the elements and the row together through InvokeFast on
    /// Instance.
    /// </summary>
    [Serializable]
    internal sealed class LookupFactory
        : FSharpFunc<LdLayoutElement[], FSharpFunc<int, FSharpOption<int>>>
    {
        [DebuggerNonUserCode]
        internal LookupFactory()
        {
        }

        public override FSharpFunc<int, FSharpOption<int>> Invoke(LdLayoutElement[] elems)
        {
            FSharpFunc<int, FSharpOption<int>> lookup = CreateIndexLookup(elems);
            return new LookupWrapper(lookup);
        }

        /// <summary>
        /// The factory holds no state, so one shared instance serves every caller.
        /// </summary>
        internal static readonly LookupFactory Instance = new LookupFactory();
    }
}
