/*
 * Turns the statement lists of user function blocks into ladder rungs on a grid, where each cell
 * is addressed by one integer, row * 1024 + column * 3 + 1. renderLdRoutine walks a routine's
 * statements in order and hands each one to a LdRoutineBuilder method. That method reads cursorY
 * as its first row, builds a list of XmlElem grid elements, passes it to renderRungTag, appends
 * the result to rungs, moves cursorY past the rows it used and increments logicRungs. Boolean coil
 * rungs come from layoutBoolTree, which places AND terms side by side and stacks OR terms
 * downward, then pads the top row out to CoilCol. The many small nested classes are function
 * objects (selectors, mappers, predicates, curried adapters, ordinal comparers) handed to F# list,
 * map and set functions, while the checkType* and xgiTypeBitSize helpers turn data type names into
 * fixed codes and bit widths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

using UnitZ = Microsoft.FSharp.Core.Unit;

using Melronor.Codegen;

namespace Melronor.Export.PlcVendors.LsXgi
{
public static partial class XgiUserFbEmitter
{
    /// <summary>
    /// Column every coil is placed in by EmitBoolTreeCoil. Trees are padded with empty cells up to
    /// column 30, so the coil element sits at offset 31 * 3 + 1 = 94 within its row.
    /// </summary>
    public const int CoilCol = 31;

    /// <summary>
    /// One element on the rung grid: an encoded cell position, an element-type number, optional
    /// attribute text and the text shown in the cell. Equality, hashing and ordering all use the
    /// four values in the order Coordinate, ElementType, ParamOpt, InnerText. So two elements in
    /// the same cell with different types or text stay distinct.
    /// </summary>
    internal sealed class XmlElem : IEquatable<XmlElem>, IStructuralEquatable, IComparable<XmlElem>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The backing fields are hidden from the debugger view; the read-only properties below
        /// expose the same values.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int coordinateValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int elementTypeValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<string> paramOptValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string innerTextValue;

        /// <summary>
        /// Every builder here encodes the cell as row * 1024 + column * 3 + 1; for example row 2,
        /// column 5 gives 2048 + 16 = 2064. The OR layout's type-0 elements use column * 3 + 3
        /// instead, which falls just below the next column's own offset. Because the row is the
        /// high part, ordering by Coordinate is row-major as long as column * 3 + 3 stays under
        /// 1024, that is, column 340 at most.
        /// </summary>
        internal int Coordinate => coordinateValue;

        /// <summary>
        /// Numbers used in this class: 1 for empty-text cells (padding, VBTrue), 6 and 7 for
        /// contacts (6 when the contact's flag is true), 0 at between-column offsets, 14 for the
        /// coil element, 70 for call pin values and 102 for function and function-block call
        /// elements.
        /// </summary>
        internal int ElementType => elementTypeValue;

        /// <summary>
        /// None (null) for every element except the type-102 call elements, which carry the
        /// newline-joined attribute block built by EmitSysFunc1, EmitSysFunc2 and EmitUserFbCall.
        /// </summary>
        internal FSharpOption<string> ParamOpt => paramOptValue;

        /// <summary>
        /// The symbol or value shown in the cell. It is empty for padding and between-column
        /// elements, "_ON" for some constant cases in LayoutAtom and layoutBoolTree, the coil
        /// symbol for coils, and the instance name on a user call element.
        /// </summary>
        internal string InnerText => innerTextValue;

        /// <summary>
        /// Keeps every public and non-public field and property of XmlElem when the assembly is
        /// trimmed, because the reflection-based %+A formatting in ToString reads them.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(
            System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
            | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
            | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
            | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
            typeof(XmlElem))]
        internal XmlElem(int coordinate, int elementType, FSharpOption<string> paramOpt, string innerText)
        {
            // Values are stored unchanged with no validation. A null innerText is allowed: the
            // hash treats it as 0, and ordinal comparison sorts it before any non-null text.
            coordinateValue = coordinate;
            elementTypeValue = elementType;
            paramOptValue = paramOpt;
            innerTextValue = innerText;
        }

        /// <summary>
        /// Formats with F#'s structured %+A printer; the + flag also prints non-public members, so
        /// all four stored values appear.
        /// </summary>
        public override string ToString() =>
            global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<XmlElem, string>>(
                new global::Microsoft.FSharp.Core.PrintfFormat<
                    global::Microsoft.FSharp.Core.FSharpFunc<XmlElem, string>,
                    global::Microsoft.FSharp.Core.Unit,
                    string,
                    string,
                    XmlElem>("%+A"))
            .Invoke(this);

        /// <summary>
        /// Lexicographic order: Coordinate, then ElementType, then ParamOpt by F# generic
        /// comparison, then InnerText by ordinal code units. A null argument compares as smaller
        /// than this instance, so the method returns 1.
        /// </summary>
        public int CompareTo(XmlElem obj)
        {
            if (this is XmlElem) {
                if (obj is XmlElem) {
                    // Coordinate decides first, so sorting a rung's elements orders them row by
                    // row and left to right. For example, 1028 (row 1, column 1) sorts after 94
                    // (row 0, coil column).
                    var c0 = Coordinate.CompareTo(obj.Coordinate);
                    if ((int)c0 != 0) return c0;
                    var c1 = ElementType.CompareTo(obj.ElementType);
                    if ((int)c1 != 0) return c1;
                    // F# generic comparison places None before any Some and compares Some payloads
                    // as strings.
                    var c2 =
                        LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                            LanguagePrimitives.GenericComparer, ParamOpt, obj.ParamOpt);
                    if ((int)c2 != 0) return c2;
                    return string.CompareOrdinal(InnerText, obj.InnerText);
                }
                return 1;
            }
            else {
                return obj is XmlElem ? -1 : 0;
            }
        }

        /// <summary>
        /// Casts first, so a non-XmlElem argument throws InvalidCastException, while null reaches
        /// the typed overload and yields 1.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((XmlElem)obj);

        /// <summary>
        /// Same ordering as the typed overload, except the ParamOpt step uses the supplied
        /// comparer. The upfront cast throws for any non-XmlElem before a field is read; null
        /// yields 1.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            var objTyped = (XmlElem)obj;
            if (this is XmlElem) {
                if (obj is XmlElem) {
                    var c0 = Coordinate.CompareTo(objTyped.Coordinate);
                    if ((int)c0 != 0) return c0;
                    var c1 = ElementType.CompareTo(objTyped.ElementType);
                    if ((int)c1 != 0) return c1;
                    var c2 =
                        LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(
                            comp, ParamOpt, objTyped.ParamOpt);
                    if ((int)c2 != 0) return c2;
                    return string.CompareOrdinal(InnerText, objTyped.InnerText);
                }
                return 1;
            }
            else {
                return obj is XmlElem ? -1 : 0;
            }
        }

        /// <summary>
        /// Folds the four fields in reverse order (InnerText first, Coordinate last). Each step
        /// computes n = -1640531527 + (field hash + (n &lt;&lt; 6) + (n &gt;&gt; 2)), so a change
        /// in any field changes the result. A null InnerText contributes 0. ParamOpt is hashed
        /// through the given comparer, so the hash agrees with Equals(object, IEqualityComparer).
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this is XmlElem) {
                // unchecked lets the additions and shifts wrap around instead of throwing if the
                // build enables overflow checking.
                unchecked {
                    int n = 0;
                    n = -1640531527 + (((InnerText == null) ? 0 : StringComparer.Ordinal.GetHashCode(InnerText)) + ((n << 6) + (n >> 2)));
                    n = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, ParamOpt) + ((n << 6) + (n >> 2)));
                    n = -1640531527 + (ElementType + ((n << 6) + (n >> 2)));
                    n = -1640531527 + (Coordinate + ((n << 6) + (n >> 2)));
                    return n;
                }
            }
            else return 0;
        }

        /// <summary>
        /// Uses F#'s generic equality comparer, which keeps this hash consistent with
        /// Equals(XmlElem): both look at all four fields and compare strings ordinally.
        /// </summary>
        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Structural equality: ParamOpt is compared through the supplied comparer and InnerText by
        /// ordinal string equality. A null argument gives false.
        /// </summary>
        internal bool Equals(XmlElem obj, IEqualityComparer comp)
        {
            if (this is XmlElem) {
                if (obj is XmlElem) {
                    if (Coordinate == obj.Coordinate) {
                        if (ElementType == obj.ElementType) {
                            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, ParamOpt, obj.ParamOpt)) {
                                return string.Equals(InnerText, obj.InnerText);
                            }
                            else return false;
                        }
                        else return false;
                    }
                    else return false;
                }
                else return false;
            }
            else return !(obj is XmlElem);
        }

        /// <summary>
        /// Returns false for null or any non-XmlElem instead of throwing, unlike the CompareTo
        /// overloads.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            var that = this;
            var otherTyped = obj as XmlElem;
            return otherTyped != null && that.Equals(otherTyped, comp);
        }

        /// <summary>
        /// Same field-by-field check as the comparer overload, using F#'s ER equality for the
        /// option; for string payloads that is ordinal equality too.
        /// </summary>
        public bool Equals(XmlElem obj)
        {
            if (this is XmlElem) {
                if (obj is XmlElem) {
                    if (Coordinate == obj.Coordinate) {
                        if (ElementType == obj.ElementType) {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(ParamOpt, obj.ParamOpt)) {
                                return string.Equals(InnerText, obj.InnerText);
                            }
                            else return false;
                        }
                        else return false;
                    }
                    else return false;
                }
                else return false;
            }
            else return !(obj is XmlElem);
        }

        /// <summary>
        /// Null and other types give false. This matches GetHashCode(), since both cover all four
        /// fields.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            var objTyped = obj as XmlElem;
            return objTyped != null && Equals(objTyped);
        }
    }

    /// <summary>
    /// Lays out one leaf as a 1-by-1 cell at (row, col) and returns (width, height, elements). The
    /// TRUE and FALSE symbols (exact, case-sensitive match) become fixed elements rather than
    /// contacts. TRUE with isNo set gives the same empty type-1 cell as VBTrue, and FALSE with isNo
    /// set gives the same type-7 "_ON" cell as VBFalse; with isNo cleared the two are swapped. Any
    /// other symbol becomes a contact carrying its text, type 6 when isNo is set and 7 otherwise.
    /// </summary>
    internal static Tuple<int, int, FSharpList<XmlElem>> LayoutAtom(int col, int row, VendorBoolTree tree, UnitZ unitVar)
    {
        // The cast throws InvalidCastException for any other case of VendorBoolTree.
        var vBAtom = (VendorBoolTree.VBAtom)tree;
        string sym = vBAtom.sym;
        bool isNo = vBAtom.isNo;
        if (string.Equals(sym, "TRUE")) {
            if (isNo) {
                return new Tuple<int, int, FSharpList<XmlElem>>(1, 1,
                    FSharpList<XmlElem>.Cons(new XmlElem(row * 1024 + ((col * 3) + 1), 1, null, ""),
                    FSharpList<XmlElem>.Empty));
            }
            else {
                return new Tuple<int, int, FSharpList<XmlElem>>(1, 1,
                    FSharpList<XmlElem>.Cons(new XmlElem(row * 1024 + ((col * 3) + 1), 7, null, "_ON"),
                        FSharpList<XmlElem>.Empty));
            }
        }
        else if (string.Equals(sym, "FALSE")) {
            if (isNo) {
                return new Tuple<int, int, FSharpList<XmlElem>>(1, 1,
                    FSharpList<XmlElem>.Cons(new XmlElem(row * 1024 + ((col * 3) + 1), 7, null, "_ON"),
                        FSharpList<XmlElem>.Empty));
            }
            else {
                return new Tuple<int, int, FSharpList<XmlElem>>(1, 1,
                    FSharpList<XmlElem>.Cons(new XmlElem(row * 1024 + ((col * 3) + 1), 1, null, ""),
                        FSharpList<XmlElem>.Empty));
            }
        }
        else {
            // A contact never spans more than one cell, so a caller laying out terms side by side
            // advances exactly one column for this leaf.
            int width = 1;
            int height = 1;
            int elementType = isNo ? 6 : 7;
            return new Tuple<int, int, FSharpList<XmlElem>>(width, height,
                FSharpList<XmlElem>.Cons(new XmlElem(row * 1024 + ((col * 3) + 1), elementType, null, sym),
                    FSharpList<XmlElem>.Empty));
        }
    }

    /// <summary>
    /// Places a boolean tree with its top-left cell at (col, row) and returns (width in columns,
    /// height in rows, elements). AND terms go left to right on the starting row, and OR terms are
    /// stacked downward from the same column. The while(true) loop reuses the current call when a
    /// case reduces to another tree: an empty AND or OR becomes VBTrue or VBFalse, and a
    /// single-term one becomes its lone term. Multi-term terms still recurse, one level per
    /// nesting.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1, 1 })]
    internal static Tuple<int, int, FSharpList<XmlElem>> layoutBoolTree(int col, int row, VendorBoolTree tree)
    {
        while (true) {
            // Every case either returns or replaces tree and continues, so the loop ends once a
            // leaf or a multi-term AND/OR is reached.
            switch (tree.Tag) {
                case VendorBoolTree.Tags.VBAtom:
                default:
                    return LayoutAtom(col, row, tree, null);
                // Constant true is one empty type-1 cell, identical to a TRUE atom with isNo set.
                case VendorBoolTree.Tags.VBTrue:
                    return new Tuple<int, int, FSharpList<XmlElem>>(1, 1,
                        FSharpList<XmlElem>.Cons(new XmlElem(row * 1024 + ((col * 3) + 1), 1, null, ""),
                            FSharpList<XmlElem>.Empty));
                // Constant false is one type-7 cell reading "_ON", identical to a FALSE atom with
                // isNo set.
                case VendorBoolTree.Tags.VBFalse:
                    return new Tuple<int, int, FSharpList<XmlElem>>(1, 1,
                        FSharpList<XmlElem>.Cons(new XmlElem(row * 1024 + ((col * 3) + 1), 7, null, "_ON"),
                            FSharpList<XmlElem>.Empty));
                // Example: A AND (B OR C) at column 0. A takes column 0 with width 1. The OR
                // starts at column 1 with width 1 and height 2. The AND therefore returns width 2
                // and height 2.
                case VendorBoolTree.Tags.VBAnd: {
                    var vBAnd = (VendorBoolTree.VBAnd)tree;
                    // List.collect runs VendorUserFbIr.flattenAnd on each direct term and
                    // concatenates the returned lists; the layout below treats the combined list
                    // as the series terms.
                    var gs0 = ListModule.Collect(AndTreeFlattener.Instance, vBAnd.Item);
                    // No terms: an empty AND is laid out as VBTrue.
                    if (gs0.TailOrNull is null)
                    {
                        tree = VendorBoolTree.VBTrue;
                        continue;
                    }
                    else {
                        FSharpList<VendorBoolTree> tail = (FSharpList<VendorBoolTree>)gs0.Tail;
                        // Exactly one term: that term is laid out directly and adds no width of
                        // its own.
                        if (tail.TailOrNull is null) {
                            tree = gs0.HeadOrDefault;
                            continue;
                        }
                        else {
                            // Each term starts where the previous one ended. Terms of widths 1, 2
                            // and 1 from column 0 start at columns 0, 1 and 3, giving width 4. The
                            // height is the tallest term, at least 1.
                            int currentCol = col;
                            int maxH = 1;
                            var children = new System.Collections.Generic.List<XmlElem>();
                            var gs1 = gs0;
                            while (gs1.TailOrNull is object) {
                                var h = gs1.HeadOrDefault;
                                // Every term uses the same starting row, so one OR term of height
                                // 3 makes the series 3 rows tall, while its neighbours fill only
                                // their top row.
                                var childLayout = layoutBoolTree(currentCol, row, h);
                                int w = childLayout.Item1;
                                int c = childLayout.Item2;
                                var pins = childLayout.Item3;
                                currentCol = currentCol + w;
                                if (c > maxH) {
                                    maxH = c;
                                }
                                children.AddRange((System.Collections.Generic.IEnumerable<XmlElem>)pins);
                                gs1 = (FSharpList<VendorBoolTree>)gs1.Tail;
                            }
                            // The width is measured from col, not from zero, so the caller gets a
                            // relative width it can add to its own column cursor.
                            return new Tuple<int, int, FSharpList<XmlElem>>(currentCol - col, maxH, SeqModule.ToList((System.Collections.Generic.IEnumerable<XmlElem>)children));
                        }
                    }
                }
                // Example at col 2, row 5 with terms A, (B AND C), D. A takes row 5 (width 1), B
                // AND C takes row 6 (width 2) and D takes row 7 (width 1), so maxW = 2, lastRow =
                // 7 and the height is 3. A and D each get one padding cell at column 3. Type-0
                // elements land at 5126 and 6150 (left of column 2, rows 5–6) and at 5132 and 6156
                // (right of column 3). The result is (2, 3, elements).
                case VendorBoolTree.Tags.VBOr: {
                    var vBOr = (VendorBoolTree.VBOr)tree;
                    // Same flattening as the AND case, using VendorUserFbIr.flattenOr. An empty
                    // list becomes VBFalse, and a single term is laid out directly.
                    var gs = ListModule.Collect(OrTreeFlattener.Instance, vBOr.Item);
                    if (gs.TailOrNull is null)
                    {
                        tree = VendorBoolTree.VBFalse;
                        continue;
                    }
                    else {
                        FSharpList<VendorBoolTree> tail = (FSharpList<VendorBoolTree>)gs.Tail;
                        if (tail.TailOrNull is null) {
                            tree = gs.HeadOrDefault;
                            continue;
                        }
                        else {
                            // Holds each branch's start row, width, height and elements, so the
                            // second pass can pad every branch once the widest width is known.
                            var layouts = new System.Collections.Generic.List<Tuple<int, int, int, FSharpList<XmlElem>>>();
                            // Branches stack downward from row, and each one takes max(height, 1)
                            // rows, so curR ends one past the last used row.
                            int curR = row;
                            int maxW = 1;
                            var gs2 = gs;
                            while (gs2.TailOrNull is object) {
                                var c = gs2.HeadOrDefault;
                                // All branches start at the same column; only the row differs.
                                var childLayout = layoutBoolTree(col, curR, c);
                                int w = childLayout.Item1;
                                int h = childLayout.Item2;
                                var pins = childLayout.Item3;
                                if (w > maxW) {
                                    maxW = w;
                                }
                                layouts.Add(new Tuple<int, int, int, FSharpList<XmlElem>>(curR, w, h, pins));
                                curR = curR + (1 < h ? h : 1);
                                gs2 = (FSharpList<VendorBoolTree>)gs2.Tail;
                            }
                            // lastRow is the start row of the final branch, and the connector runs
                            // below stop just above it. There are at least two branches here, so
                            // the list is never empty.
                            var lastLayout = layouts[layouts.Count - 1];
                            int lastRow = lastLayout.Item1;
                            var accumulatedPins = new System.Collections.Generic.List<XmlElem>();
                            System.Collections.Generic.List<Tuple<int, int, int, FSharpList<XmlElem>>>.Enumerator layouts2 = layouts.GetEnumerator();
                            try {
                                while (layouts2.MoveNext()) {
                                    var tupledArg = layouts2.Current;
                                    var pins = tupledArg.Item4;
                                    int w = tupledArg.Item2;
                                    int r = tupledArg.Item1;
                                    accumulatedPins.AddRange((System.Collections.Generic.IEnumerable<XmlElem>)pins);
                                    // Pads only the branch's start row with empty type-1 cells
                                    // from col + w through col + maxW - 1, so every branch reaches
                                    // the same right-hand column. The widest branch gets none, and
                                    // deeper rows of a taller branch get no padding.
                                    int pasCol = col + w;
                                    int freeCol = col + maxW - 1;
                                    while(freeCol >= pasCol)
                                    {
                                        accumulatedPins.Add(new XmlElem(r * 1024 + (pasCol * 3) + 1, 1, null, ""));
                                        pasCol = pasCol + 1;
                                    }
                                }
                            }
                            finally {
                                layouts2.Dispose();
                            }
                            // There is no column left of column 0. The left-side type-0 elements
                            // sit at (col - 1) * 3 + 3 = col * 3 on rows row through lastRow - 1,
                            // so they are written only for col > 0.
                            if (col > 0) {
                                int r = row;
                                int toR = lastRow - 1;
                                while(toR >= r)
                                {
                                    int c = col - 1;
                                    accumulatedPins.Add(new XmlElem(r * 1024 + (c * 3) + 1 + 2, 0, null, ""));
                                    r = r + 1;
                                }
                            }
                            // The right-side type-0 elements sit at (col + maxW - 1) * 3 + 3 on
                            // the same rows, just after the last column the padded branches reach.
                            int r2 = row;
                            int toR2 = lastRow - 1;
                            while(toR2 >= r2)
                            {
                                int finalC = col + maxW - 1;
                                accumulatedPins.Add(new XmlElem(r2 * 1024 + (finalC * 3) + 1 + 2, 0, null, ""));
                                r2 = r2 + 1;
                            }
                            // The height is the sum of branch heights (each at least 1); the width
                            // is the widest branch, at least 1.
                            return new Tuple<int, int, FSharpList<XmlElem>>(maxW, curR - row, SeqModule.ToList((System.Collections.Generic.IEnumerable<XmlElem>)accumulatedPins));
                        }
                    }
                }
            }
        }
    }

    internal partial class LdRoutineBuilder
    {
        /// <summary>
        /// Rendered rungs in emission order; each Emit method here appends exactly one string
        /// produced by renderRungTag.
        /// </summary>
        internal System.Collections.Generic.List<string> rungs;

        /// <summary>
        /// Next free grid row. Every Emit method uses it as its start row and then moves it past
        /// the rows it used, so successive rungs occupy separate rows as long as it only moves
        /// forward.
        /// </summary>
        internal int cursorY;

        /// <summary>
        /// Each Emit method here adds one to it, so it counts coil, system-function and user-call
        /// rungs.
        /// </summary>
        internal int logicRungs;

        /// <summary>
        /// Emits one rung with three parts: the tree laid out from column 0 at cursorY, empty
        /// type-1 cells filling the top row from column treeW through column 30, and a type-14
        /// element holding coilSym at CoilCol. For example, treeW = 3 gives 28 padding cells at
        /// columns 3 through 30. A tree 31 or more columns wide gets no padding. cursorY then moves
        /// down by the tree's height, at least 1.
        /// </summary>
        internal void EmitBoolTreeCoil(VendorBoolTree tree, string coilSym)
        {
            int startY = cursorY;
            var gs0 = layoutBoolTree(0, startY, tree);
            int treeW = gs0.Item1;
            int treeH = gs0.Item2;
            var treePins = gs0.Item3;
            // Padding count = 30 - treeW + 1, clamped at 0. It is computed as a long and looped
            // with an unsigned counter, so a wide tree simply runs zero iterations.
            long toC = (CoilCol - 1) < treeW ? 0L : (CoilCol - 1) - treeW + 1L;
            ulong u0 = (ulong)toC;
            var listCollector = default(global::Microsoft.FSharp.Core.CompilerServices.ListCollector<XmlElem>);
            ulong i = 0UL;
            int c = treeW;
            while (i < u0) {
                int c2 = c;
                listCollector.Add(new XmlElem(startY * 1024 + ((c2 * 3) + 1), 1, null, ""));
                int c3 = c2 + 1;
                c = c3;
                i++;
            }
            FSharpList<XmlElem> wirePins = listCollector.Close();
            var coilPin = new XmlElem(startY * 1024 + ((CoilCol * 3) + 1), 14, null, coilSym);
            // Element order in the list is tree, then padding, then coil; renderRungTag turns this
            // list into the stored rung text.
            rungs.Add(XgiUserFbEmitter.renderRungTag(ListModule.Append(treePins, ListModule.Append(wirePins, FSharpList<XmlElem>.Cons(coilPin, FSharpList<XmlElem>.Empty)))));
            cursorY = startY + (1 < treeH ? treeH : 1);
            logicRungs = logicRungs + 1;
        }

        /// <summary>
        /// Emits a one-input system function call rung. Enable contacts fill columns 0 to n-1 on
        /// the start row, one empty cell fills column n, and the call element sits at column
        /// maxCol. With no contacts, empty cells fill columns 0 and 1 instead. The input value goes
        /// one row down at maxCol - 1 and the output symbol one row down at maxCol + 1. For
        /// example, two contacts give maxCol = 3, call offset 10, IN offset 7 and OUT offset 13.
        /// </summary>
        internal void EmitSysFunc1(FSharpList<Tuple<bool, string>> enableContacts, string fnName, string inDt, string inVal, string outDt, string outSym)
        {
            int startY = cursorY;
            // maxCol is n + 1 but never below 2, so even with no enable contacts the call starts
            // at column 2.
            int maxCol = enableContacts.Length + 1 < 2 ? 2 : enableContacts.Length + 1;
            FSharpList<XmlElem> enPins;
            if (enableContacts.TailOrNull is null)
            {
                // No contacts: columns 0 through maxCol - 1, that is 0 and 1, get empty type-1
                // cells.
                long toA = (maxCol - 1) < 0 ? 0L : (maxCol - 1) - 0 + 1L;
                ulong uc0 = (ulong)toA;
                var listCollector = default(global::Microsoft.FSharp.Core.CompilerServices.ListCollector<XmlElem>);
                ulong ic0 = 0UL;
                int c = 0;
                while (ic0 < uc0) {
                    int a = c;
                    listCollector.Add(new XmlElem(startY * 1024 + ((a * 3) + 1), 1, null, ""));
                    int c2 = a + 1;
                    c = c2;
                    ic0++;
                }
                enPins = listCollector.Close();
            }
            else {
                // Contact i goes to column i on the start row, type 6 when its flag is true and 7
                // otherwise, the same rule LayoutAtom uses for contacts.
                FSharpList<XmlElem> leftPins = ListModule.MapIndexed(new ContactStartYMapper(startY), enableContacts);
                // Since maxCol = n + 1 whenever there is at least one contact, this pads exactly
                // one cell, at column n, just left of the call.
                long toB = (maxCol - 1) < enableContacts.Length ? 0L : (maxCol - 1) - enableContacts.Length + 1L;
                ulong uc1 = (ulong)toB;
                var listCollector = default(global::Microsoft.FSharp.Core.CompilerServices.ListCollector<XmlElem>);
                ulong ic1 = 0UL;
                int c = enableContacts.Length;
                while (ic1 < uc1) {
                    int a = c;
                    listCollector.Add(new XmlElem(startY * 1024 + ((a * 3) + 1), 1, null, ""));
                    int c2 = a + 1;
                    c = c2;
                    ic1++;
                }
                enPins = ListModule.Append(leftPins, listCollector.Close());
            }
            // The attribute lines are joined with newlines, and the trailing empty entry makes the
            // text end with one. Type codes come from checkTypeInHex and checkTypeOutHex, so an
            // inDt of "REAL" gives "VAR_IN: IN, 0x00202000, , 0".
            string attrs = string.Join("\n", FSharpList<string>.Cons(string.Concat("FNAME: ", fnName), FSharpList<string>.Cons("TYPE: function", FSharpList<string>.Cons("INSTANCE: ,", FSharpList<string>.Cons("COL_PROP: 1", FSharpList<string>.Cons("SAFETY: 0", FSharpList<string>.Cons("VAR_IN: EN, 0x00200001, , 0", FSharpList<string>.Cons(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, string>, UnitZ, string, string, string>("VAR_IN: IN, %s, , 0")).Invoke(XgiUserFbEmitter.checkTypeInHex(inDt)), FSharpList<string>.Cons("VAR_OUT: ENO, 0x00000001, ", FSharpList<string>.Cons(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, string>, UnitZ, string, string, string>("VAR_OUT: OUT, %s, ")).Invoke(XgiUserFbEmitter.checkTypeOutHex(outDt)), FSharpList<string>.Cons("", FSharpList<string>.Empty)))))))))));
            // The call element is type 102 and carries the attribute block in ParamOpt, with empty
            // InnerText.
            XmlElem fbCall = new XmlElem(startY * 1024 + ((maxCol * 3) + 1), 102, FSharpOption<string>.Some(attrs), "");
            // The input and output pins are type-70 elements on the row below the call, flanking
            // it at maxCol - 1 and maxCol + 1.
            XmlElem inPin = new XmlElem((startY + 1) * 1024 + (((maxCol - 1) * 3) + 1), 70, null, inVal);
            XmlElem outPin = new XmlElem((startY + 1) * 1024 + (((maxCol + 1) * 3) + 1), 70, null, outSym);
            rungs.Add(XgiUserFbEmitter.renderRungTag(ListModule.Append(enPins, FSharpList<XmlElem>.Cons(fbCall, FSharpList<XmlElem>.Cons(inPin, FSharpList<XmlElem>.Cons(outPin, FSharpList<XmlElem>.Empty))))));
            // The rung always takes three rows, whatever the number of contacts.
            cursorY = startY + 3;
            logicRungs = logicRungs + 1;
        }

        /// <summary>
        /// Same layout as EmitSysFunc1 with a second input. IN1 and IN2 both use inDt for their
        /// type code; IN1 sits one row below the call and IN2 two rows below, both at column maxCol
        /// - 1. OUT stays one row below at maxCol + 1, and the rung takes four rows. The function
        /// name comes from the caller; renderLdRoutine passes sysOp2Name of the operator.
        /// </summary>
        internal void EmitSysFunc2(FSharpList<Tuple<bool, string>> enableContacts, string fnName, string inDt, string in1, string in2, string outDt, string outSym)
        {
            int startY = cursorY;
            int maxCol = enableContacts.Length + 1 < 2 ? 2 : enableContacts.Length + 1;
            FSharpList<XmlElem> enPins;
            if (enableContacts.TailOrNull is null)
            {
                long toA = (maxCol - 1) < 0 ? 0L : (maxCol - 1) - 0 + 1L;
                ulong uc0 = (ulong)toA;
                var listCollector = default(global::Microsoft.FSharp.Core.CompilerServices.ListCollector<XmlElem>);
                ulong ic0 = 0UL;
                int c = 0;
                while (ic0 < uc0) {
                    int a = c;
                    listCollector.Add(new XmlElem(startY * 1024 + ((a * 3) + 1), 1, null, ""));
                    int c2 = a + 1;
                    c = c2;
                    ic0++;
                }
                enPins = listCollector.Close();
            }
            else {
                // ContactOffsetMapper applies the same column and type rule as
                // ContactStartYMapper.
                FSharpList<XmlElem> leftPins = ListModule.MapIndexed(new ContactOffsetMapper(startY), enableContacts);
                long toB = (maxCol - 1) < enableContacts.Length ? 0L : (maxCol - 1) - enableContacts.Length + 1L;
                ulong uc1 = (ulong)toB;
                var listCollector = default(global::Microsoft.FSharp.Core.CompilerServices.ListCollector<XmlElem>);
                ulong ic1 = 0UL;
                int c = enableContacts.Length;
                while (ic1 < uc1) {
                    int a = c;
                    listCollector.Add(new XmlElem(startY * 1024 + ((a * 3) + 1), 1, null, ""));
                    int c2 = a + 1;
                    c = c2;
                    ic1++;
                }
                enPins = ListModule.Append(leftPins, listCollector.Close());
            }
            // IN1 and IN2 share checkTypeInHex(inDt); the second input has no type of its own.
            string attrs = string.Join("\n", FSharpList<string>.Cons(string.Concat("FNAME: ", fnName), FSharpList<string>.Cons("TYPE: function", FSharpList<string>.Cons("INSTANCE: ,", FSharpList<string>.Cons("COL_PROP: 1", FSharpList<string>.Cons("SAFETY: 0", FSharpList<string>.Cons("VAR_IN: EN, 0x00200001, , 0", FSharpList<string>.Cons(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, string>, UnitZ, string, string, string>("VAR_IN: IN1, %s, , 0")).Invoke(XgiUserFbEmitter.checkTypeInHex(inDt)), FSharpList<string>.Cons(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, string>, UnitZ, string, string, string>("VAR_IN: IN2, %s, , 0")).Invoke(XgiUserFbEmitter.checkTypeInHex(inDt)), FSharpList<string>.Cons("VAR_OUT: ENO, 0x00000001, ", FSharpList<string>.Cons(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, string>, UnitZ, string, string, string>("VAR_OUT: OUT, %s, ")).Invoke(XgiUserFbEmitter.checkTypeOutHex(outDt)), FSharpList<string>.Cons("", FSharpList<string>.Empty))))))))))));
            XmlElem fbCall = new XmlElem(startY * 1024 + ((maxCol * 3) + 1), 102, FSharpOption<string>.Some(attrs), "");
            // The grouping differs from the other pins, but the value is the same: (startY + 1) *
            // 1024 + (maxCol - 1) * 3 + 1.
            XmlElem in1Pin = new XmlElem((startY + 1) * 1024 + ((maxCol - 1) * 3) + 1, 70, null, in1);
            XmlElem in2Pin = new XmlElem((startY + 2) * 1024 + (((maxCol - 1) * 3) + 1), 70, null, in2);
            XmlElem outPin = new XmlElem((startY + 1) * 1024 + (((maxCol + 1) * 3) + 1), 70, null, outSym);
            rungs.Add(XgiUserFbEmitter.renderRungTag(ListModule.Append(enPins, FSharpList<XmlElem>.Cons(fbCall, FSharpList<XmlElem>.Cons(in1Pin, FSharpList<XmlElem>.Cons(in2Pin, FSharpList<XmlElem>.Cons(outPin, FSharpList<XmlElem>.Empty)))))));
            // Pins occupy rows startY + 1 and startY + 2, and one further row is passed over
            // before the next rung starts.
            cursorY = startY + 4;
            logicRungs = logicRungs + 1;
        }

        /// <summary>
        /// Emits a user function-block call rung. Two empty cells fill columns 0 and 1, and the
        /// type-102 call at column 2 carries the attribute block and the instance name. Input pins
        /// go in column 1 and output pins in column 3, one row per pin below the call; an output
        /// gets a pin only when it has a binding. Unbound inputs show the pin's InitValue.
        /// </summary>
        internal void EmitUserFbCall(VendorUserFbSpec fbSpec, int fbIndex, string instName, FSharpList<Tuple<string, string>> inValues, FSharpList<Tuple<string, FSharpOption<string>>> outBindings)
        {
            int startY = cursorY;
            // Adds fbIndex to int.MinValue, which sets the sign bit for any fbIndex from 0 to
            // int.MaxValue; for example, fbIndex 3 is printed as INDEX: -2147483645.
            int fbIndexFlagged = int.MinValue + fbIndex;
            FSharpList<XmlElem> enPins;
            var listCollector = default(global::Microsoft.FSharp.Core.CompilerServices.ListCollector<XmlElem>);
            ulong u0 = 0UL;
            int c = 0;
            // Exactly two empty type-1 cells, at columns 0 and 1, whatever the block's inputs.
            while (u0 < 2UL) {
                int c2 = c;
                listCollector.Add(new XmlElem(startY * 1024 + ((c2 * 3) + 1), 1, null, ""));
                int c3 = c2 + 1;
                c = c3;
                u0++;
            }
            enPins = listCollector.Close();
            // Map.ofList keys the bindings by pin name; if a name appears twice, the later entry
            // wins.
            var inMap = MapModule.OfList(inValues);
            // The values are options, so an output explicitly bound to None is handled the same as
            // an unbound one.
            var outMap = MapModule.OfList(outBindings);
            var attrsLines = new System.Collections.Generic.List<string>();
            attrsLines.Add(string.Concat("FNAME: ", fbSpec.Name));
            attrsLines.Add("TYPE: function_block, user");
            // The INSTANCE line is the instance name followed by ",VAR".
            attrsLines.Add(string.Concat("INSTANCE: ", instName, ",VAR"));
            attrsLines.Add(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<int, string>>(
                new global::Microsoft.FSharp.Core.PrintfFormat<
                    global::Microsoft.FSharp.Core.FSharpFunc<int, string>,
                    global::Microsoft.FSharp.Core.Unit,
                    string,
                    string,
                    int>("INDEX: %d")).Invoke(fbIndexFlagged));
            attrsLines.Add(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<int, string>>(
                new global::Microsoft.FSharp.Core.PrintfFormat<
                    global::Microsoft.FSharp.Core.FSharpFunc<int, string>,
                    global::Microsoft.FSharp.Core.Unit,
                    string,
                    string,
                    int>("COL_PROP: %d")).Invoke(1));
            attrsLines.Add("SAFETY: 0");
            attrsLines.Add("VAR_IN: EN, 0x00200001, , 0");
            // Walks the list one step ahead: gs1 is the tail of gs0 and is null only once gs0 is
            // the empty list, so the body runs once per input, in declaration order.
            FSharpList<VendorPinDecl> gs0 = fbSpec.Inputs;
            FSharpList<VendorPinDecl> gs1 = gs0.TailOrNull;
            while (gs1 is object) {
                VendorPinDecl p = gs0.HeadOrDefault;
                FSharpFunc<string, FSharpFunc<string, string>> inFormat =
                    global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(
                        new global::Microsoft.FSharp.Core.PrintfFormat<
                            FSharpFunc<string, FSharpFunc<string, string>>,
                            UnitZ,
                            string,
                            string,
                            Tuple<string, string>>("VAR_IN: %s, %s, , 0"));
                // CurryStage02 applies the two-argument formatter to the pin name and then its
                // type code. A BOOL input named Start, for example, gives "VAR_IN: Start,
                // 0x00200001, , 0".
                attrsLines.Add(FSharpFunc<string, string>.InvokeFast<string>(new CurryStage02(inFormat), p.Name, XgiUserFbEmitter.checkTypeInHex(p.DataType)));
                gs0 = gs1;
                gs1 = gs1.TailOrNull;
            }
            attrsLines.Add("VAR_OUT: ENO, 0x00000001, ");
            // Outputs follow the ENO line: one VAR_OUT per declared output, whether or not this
            // call binds it.
            gs0 = fbSpec.Outputs;
            gs1 = gs0.TailOrNull;
            while (gs1 is object) {
                VendorPinDecl p = gs0.HeadOrDefault;
                FSharpFunc<string, FSharpFunc<string, string>> outFormat =
                    global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(
                        new global::Microsoft.FSharp.Core.PrintfFormat<
                            FSharpFunc<string, FSharpFunc<string, string>>,
                            UnitZ,
                            string,
                            string,
                            Tuple<string, string>>("VAR_OUT: %s, %s, "));
                attrsLines.Add(FSharpFunc<string, string>.InvokeFast<string>(new CurryStage04(outFormat), p.Name, XgiUserFbEmitter.checkTypeOutHex(p.DataType)));
                gs0 = gs1;
                gs1 = gs1.TailOrNull;
            }
            attrsLines.Add("");
            string attrs = string.Join("\n", attrsLines);
            // Unlike the system function calls, this call element's InnerText holds the instance
            // name.
            XmlElem fbCall = new XmlElem(startY * 1024 + ((2 * 3) + 1), 102, FSharpOption<string>.Some(attrs), instName);
            // Every declared input gets a pin, at row startY + 1 + idx, column 1.
            FSharpList<XmlElem> inPins = ListModule.MapIndexed(new InputPinMapper(startY, inMap), fbSpec.Inputs);
            // Pairs each declared output with its binding, then keeps only those with Some symbol.
            // Output idx lands at row startY + 1 + idx, so a skipped output leaves its row empty.
            FSharpList<XmlElem> outPins = ListModule.Choose(
                new OutputPinChooser(startY),
                ListModule.MapIndexed(new OutputBindingMapper(outMap), fbSpec.Outputs));
            // Rows used = call row + max(input rows, output rows) + 1, written as 1 + max(1 +
            // inputs, 1 + outputs). For example, 3 inputs and 2 outputs give 1 + max(4, 3) = 5.
            c = 1 + (1 + fbSpec.Inputs.Length < 1 + fbSpec.Outputs.Length ? 1 + fbSpec.Outputs.Length : 1 + fbSpec.Inputs.Length);
            // List order: enable cells, call, input pins, output pins.
            rungs.Add(XgiUserFbEmitter.renderRungTag(ListModule.Append(enPins, ListModule.Append(FSharpList<XmlElem>.Cons(fbCall, FSharpList<XmlElem>.Empty), ListModule.Append(inPins, outPins)))));
            cursorY = startY + c;
            logicRungs = logicRungs + 1;
        }
    }

    /// <summary>
    /// Builds one routine by visiting stmts in order with a fresh LdRoutineBuilder, so rung order
    /// and row positions follow statement order. Comments go to AddComment, boolean coils to
    /// EmitBoolTreeCoil, one-input functions to EmitSysFunc1 as "MOVE", two-input functions to
    /// EmitSysFunc2 under sysOp2Name(op), and user calls to EmitUserFbCall. A user call whose
    /// fbName is missing from fbSpecMap or fbIndexMap throws KeyNotFoundException from the map
    /// indexer.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1, 1 })]
    internal static LdRoutineBuilder renderLdRoutine(FSharpMap<string, VendorUserFbSpec> fbSpecMap, FSharpMap<string, int> fbIndexMap, FSharpList<VendorNetStmt> stmts)
    {
        var b = new LdRoutineBuilder();
        FSharpList<VendorNetStmt> gs0 = stmts;
        FSharpList<VendorNetStmt> gs1 = gs0.TailOrNull;
        while (gs1 is object) {
            VendorNetStmt s = gs0.HeadOrDefault;
            switch(s.Tag) {
                case VendorNetStmt.Tags.VComment:
                // Tags without a case of their own share this branch with VComment.
                default: {
                    var vComment = (VendorNetStmt.VComment)s;
                    b.AddComment(vComment.text);
                    break;
                }
                case VendorNetStmt.Tags.VBoolCoil: {
                    var vBoolCoil = (VendorNetStmt.VBoolCoil)s;
                    VendorBoolTree tree = vBoolCoil.tree;
                    string targetSym = vBoolCoil.targetSym;
                    b.EmitBoolTreeCoil(tree, targetSym);
                    break;
                }
                case VendorNetStmt.Tags.VSysFunc1: {
                    var vSysFunc = (VendorNetStmt.VSysFunc1)s;
                    string outSym = vSysFunc.outSym;
                    string outDt = vSysFunc.outDt;
                    string inVal = vSysFunc.inVal;
                    string inDt = vSysFunc.inDt;
                    FSharpList<Tuple<bool, string>> enableContacts = vSysFunc.enableContacts;
                    // Every one-input statement is emitted as a call to MOVE.
                    b.EmitSysFunc1(enableContacts, "MOVE", inDt, inVal, outDt, outSym);
                    break;
                }
                case VendorNetStmt.Tags.VSysFunc2: {
                    var vSysFunc = (VendorNetStmt.VSysFunc2)s;
                    string outSym = vSysFunc.outSym;
                    string outDt = vSysFunc.outDt;
                    VendorSysOp2 op = vSysFunc.op;
                    string inDt = vSysFunc.inDt;
                    string in2 = vSysFunc.in2;
                    string in1 = vSysFunc.in1;
                    FSharpList<Tuple<bool, string>> enableContacts = vSysFunc.enableContacts;
                    b.EmitSysFunc2(enableContacts, VendorUserFbIr.sysOp2Name(op), inDt, in1, in2, outDt, outSym);
                    break;
                }
                case VendorNetStmt.Tags.VUserFbCall: {
                    var vUserFbCall = (VendorNetStmt.VUserFbCall)s;
                    var outBindings = vUserFbCall.outBindings;
                    string inst = vUserFbCall.instName;
                    var inBindings = vUserFbCall.inBindings;
                    string fbName = vUserFbCall.fbName;
                    // The index found in fbIndexMap is written into the call's INDEX line with the
                    // sign bit set.
                    b.EmitUserFbCall(fbSpecMap[fbName], fbIndexMap[fbName], inst, inBindings, outBindings);
                    break;
                }
            }
            gs0 = gs1;
            gs1 = gs1.TailOrNull;
        }
        return b;
    }

    /// <summary>
    /// Returns the bit width for a type name after trimming and upper-casing, so " int " gives 16.
    /// BOOL is 1; BYTE, SINT and USINT are 8; INT, UINT and WORD are 16; LINT, ULINT, LWORD and
    /// LREAL are 64. Every other name, including DINT, REAL and unknown or empty strings, falls
    /// through to 32. A null dt throws on Trim.
    /// </summary>
    internal static int xgiTypeBitSize(string dt)
    {
        string dtTrim = dt.Trim().ToUpperInvariant();
        if (!string.Equals(dtTrim, "BOOL")) {
            if (string.Equals(dtTrim, "BYTE") || string.Equals(dtTrim, "SINT") || string.Equals(dtTrim, "USINT")) {
                return 8;
            }
            if (string.Equals(dtTrim, "INT") || string.Equals(dtTrim, "UINT") || string.Equals(dtTrim, "WORD")) {
                return 16;
            }
            if (string.Equals(dtTrim, "LINT") || string.Equals(dtTrim, "ULINT") || string.Equals(dtTrim, "LWORD") || string.Equals(dtTrim, "LREAL")) {
                return 64;
            }
            return 32;
        }
        return 1;
    }

    /// <summary>
    /// Decimal twin of checkTypeInHex: each branch returns the same number in base 10 (0x00200080 =
    /// 2097280, 0x00202000 = 2105344, 0x00200001 = 2097153). Matching is exact and case-sensitive,
    /// so any string other than BOOL and REAL, including "real", gets the DINT value.
    /// </summary>
    internal static string checkTypeInDec(string _arg1)
    {
        if (!string.Equals(_arg1, "BOOL")) {
            if (string.Equals(_arg1, "DINT")) {
                return "2097280";
            }
            if (string.Equals(_arg1, "REAL")) {
                return "2105344";
            }
            return "2097280";
        }
        return "2097153";
    }

    /// <summary>
    /// Input-pin type code for the VAR_IN attribute lines. BOOL, DINT and REAL have their own
    /// branches, and every other string shares the DINT code. The BOOL code is the same text
    /// written literally in the EN line of every call.
    /// </summary>
    internal static string checkTypeInHex(string _arg1)
    {
        if (!string.Equals(_arg1, "BOOL")) {
            if (string.Equals(_arg1, "DINT")) {
                return "0x00200080";
            }
            if (string.Equals(_arg1, "REAL")) {
                return "0x00202000";
            }
            return "0x00200080";
        }
        return "0x00200001";
    }

    /// <summary>
    /// Decimal twin of checkTypeOutHex: 128 = 0x80, 8192 = 0x2000 and 1 = 0x1, with the same
    /// exact-match fallback to the DINT value.
    /// </summary>
    internal static string checkTypeOutDec(string _arg1)
    {
        if (!string.Equals(_arg1, "BOOL")) {
            if (string.Equals(_arg1, "DINT")) {
                return "128";
            }
            if (string.Equals(_arg1, "REAL")) {
                return "8192";
            }
            return "128";
        }
        return "1";
    }

    /// <summary>
    /// Output-pin type code for the VAR_OUT lines. Each output code equals the matching input code
    /// minus 0x00200000; REAL, for example, is 0x00202000 as an input and 0x00002000 as an output.
    /// The ENO line uses the BOOL output code.
    /// </summary>
    internal static string checkTypeOutHex(string _arg1)
    {
        if (!string.Equals(_arg1, "BOOL")) {
            if (string.Equals(_arg1, "DINT")) {
                return "0x00000080";
            }
            if (string.Equals(_arg1, "REAL")) {
                return "0x00002000";
            }
            return "0x00000080";
        }
        return "0x00000001";
    }

    /// <summary>
    /// False only for values that, after trimming and upper-casing, equal "", FALSE, 0, 0.0,
    /// REAL#0.0 or LREAL#0.0. Everything else counts as truthy, including "0.00", "00" and
    /// "REAL#0". A null v throws on Trim.
    /// </summary>
    internal static bool IsTruthyConstant(string v)
    {
        string vTrim = v.Trim().ToUpperInvariant();
        return !string.Equals(vTrim, "") && !string.Equals(vTrim, "FALSE") && !string.Equals(vTrim, "0") && !string.Equals(vTrim, "0.0") && !string.Equals(vTrim, "REAL#0.0") && !string.Equals(vTrim, "LREAL#0.0");
    }

    /// <summary>
    /// Null or empty gives "". Otherwise a space is inserted to break each "*)" and then each "(*",
    /// and CR and LF become spaces so the text stays on one line. The order matters when they
    /// overlap: "(*)" first becomes "(* )" and then "( * )".
    /// </summary>
    internal static string SanitizeInlineText(string s)
    {
        return string.IsNullOrEmpty(s) ? "" : s.Replace("*)", "* )").Replace("(*", "( *").Replace("\r", " ").Replace("\n", " ");
    }

    /// <summary>
    /// Projects an element to (Coordinate, ElementType), a key that ignores ParamOpt and InnerText;
    /// two elements of the same type in the same cell give equal keys.
    /// </summary>
    internal sealed class XmlElemCoordTypeSelector : FSharpFunc<XmlElem, Tuple<int, int>>
    {
        private XmlElemCoordTypeSelector() { }

        public override Tuple<int, int> Invoke(XmlElem e) => new Tuple<int, int>(e.Coordinate, e.ElementType);

        internal static readonly XmlElemCoordTypeSelector Instance = new XmlElemCoordTypeSelector();
    }

    /// <summary>
    /// Same projection as XmlElemCoordTypeSelector, kept as a separate singleton.
    /// </summary>
    internal sealed class XmlElemCoordTypePairSelector : FSharpFunc<XmlElem, Tuple<int, int>>
    {
        private XmlElemCoordTypePairSelector() { }

        public override Tuple<int, int> Invoke(XmlElem e) => new Tuple<int, int>(e.Coordinate, e.ElementType);

        internal static readonly XmlElemCoordTypePairSelector Instance = new XmlElemCoordTypePairSelector();
    }

    /// <summary>
    /// Stateless singleton that wraps VendorUserFbIr.flattenAnd so it can be passed to List.collect
    /// in the AND case of layoutBoolTree.
    /// </summary>
    internal sealed class AndTreeFlattener : FSharpFunc<VendorBoolTree, FSharpList<VendorBoolTree>>
    {
        private AndTreeFlattener() { }

        public override FSharpList<VendorBoolTree> Invoke(VendorBoolTree t) => VendorUserFbIr.flattenAnd(t);

        internal static readonly AndTreeFlattener Instance = new AndTreeFlattener();
    }

    /// <summary>
    /// Stateless singleton that wraps VendorUserFbIr.flattenOr for the OR case of layoutBoolTree.
    /// </summary>
    internal sealed class OrTreeFlattener : FSharpFunc<VendorBoolTree, FSharpList<VendorBoolTree>>
    {
        private OrTreeFlattener() { }

        public override FSharpList<VendorBoolTree> Invoke(VendorBoolTree t) => VendorUserFbIr.flattenOr(t);

        internal static readonly OrTreeFlattener Instance = new OrTreeFlattener();
    }

    /// <summary>
    /// Index-aware mapper for List.mapi. Enable contact i becomes a cell at (startY, column i),
    /// type 6 when the tuple's flag is true and 7 otherwise, with the symbol as text. For example,
    /// startY 4 and index 2 give 4096 + 7 = 4103.
    /// </summary>
    internal sealed class ContactStartYMapper : OptimizedClosures.FSharpFunc<int, Tuple<bool, string>, XmlElem>
    {
        /// <summary>
        /// The row captured when EmitSysFunc1 builds the mapper; every contact shares it.
        /// </summary>
        public int startY;

        internal ContactStartYMapper(int startY)
        {
            this.startY = startY;
        }

        public override XmlElem Invoke(int i, Tuple<bool, string> tupledArg)
        {
            bool item = tupledArg.Item1;
            string sym = tupledArg.Item2;
            int col = i;
            int row = startY;
            int col2 = (col * 3) + 1;
            int row2 = (row * 1024) + col2;
            int elementType = item ? 6 : 7;
            return new XgiUserFbEmitter.XmlElem(row2, elementType, null, sym);
        }
    }

    /// <summary>
    /// Same mapping as ContactStartYMapper, built by EmitSysFunc2.
    /// </summary>
    internal sealed class ContactOffsetMapper : OptimizedClosures.FSharpFunc<int, Tuple<bool, string>, XmlElem>
    {
        public int startY;

        internal ContactOffsetMapper(int startY)
        {
            this.startY = startY;
        }

        public override XmlElem Invoke(int i, Tuple<bool, string> tupledArg)
        {
            bool item = tupledArg.Item1;
            string sym = tupledArg.Item2;
            int col = i;
            int row = startY;
            int col2 = (col * 3) + 1;
            int row2 = (row * 1024) + col2;
            int elementType = item ? 6 : 7;
            return new XgiUserFbEmitter.XmlElem(row2, elementType, null, sym);
        }
    }

    /// <summary>
    /// Final stage of the two-argument adapter started by CurryStage02: passes the last string to
    /// the partly applied formatter and returns its result unchanged.
    /// </summary>
    internal sealed class CurryStage01 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        internal CurryStage01(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    /// <summary>
    /// Wraps a curried two-string function: Invoke applies the first argument and wraps the partial
    /// result in CurryStage01. EmitUserFbCall calls it through FSharpFunc.InvokeFast with (pin
    /// name, type code), which gives the same result as calling the formatter with both in that
    /// order.
    /// </summary>
    internal sealed class CurryStage02 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurryStage02(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage01(next);
        }
    }

    /// <summary>
    /// Last step of the CurryStage04 chain; forwards to the inner function.
    /// </summary>
    internal sealed class CurryStage03 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        internal CurryStage03(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    /// <summary>
    /// Same two-string adapter as CurryStage02, used for the VAR_OUT lines with (output name,
    /// output type code).
    /// </summary>
    internal sealed class CurryStage04 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurryStage04(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage03(next);
        }
    }

    /// <summary>
    /// Index-aware mapper over declared inputs: input idx becomes a type-70 element at row startY +
    /// 1 + idx, offset 1 * 3 + 1 = 4 (column 1). Its text is the value bound in inMap when the name
    /// is present, otherwise the pin's InitValue; a present but empty binding stays empty. For
    /// example, startY 10 and idx 2 give 13 * 1024 + 4 = 13316.
    /// </summary>
    internal sealed class InputPinMapper : OptimizedClosures.FSharpFunc<int, VendorPinDecl, XmlElem>
    {
        public int startY;

        /// <summary>
        /// Input bindings keyed by pin name, captured from EmitUserFbCall.
        /// </summary>
        public FSharpMap<string, string> inMap;

        internal InputPinMapper(int startY, FSharpMap<string, string> inMap)
        {
            this.startY = startY;
            this.inMap = inMap;
        }

        public override XmlElem Invoke(int idx, VendorPinDecl p)
        {
            int wireRow = startY + 1 + idx;
            int inPinCol = 1 * 3 + 1;
            int inPinCoord = wireRow * 1024 + inPinCol;
            int elementType = 70;
            FSharpOption<string> paramOpt = null;
            FSharpOption<string> found = MapModule.TryFind(p.Name, inMap);
            string innerText;
            if (found is object) {
                innerText = found.Value;
            } else {
                innerText = p.InitValue;
            }
            return new XgiUserFbEmitter.XmlElem(inPinCoord, elementType, paramOpt, innerText);
        }
    }

    /// <summary>
    /// Chooser for List.choose. A None binding (null) drops the output; Some symbol becomes a
    /// type-70 element at row startY + 1 + index, column 3 (offset 10). For example, startY 10 and
    /// index 0 give 11 * 1024 + 10 = 11274.
    /// </summary>
    internal sealed class OutputPinChooser : FSharpFunc<Tuple<int, FSharpOption<string>>, FSharpOption<XmlElem>>
    {
        public int startY;

        internal OutputPinChooser(int startY)
        {
            this.startY = startY;
        }

        public override FSharpOption<XmlElem> Invoke(Tuple<int, FSharpOption<string>> tupledArg)
        {
            int item = tupledArg.Item1;
            FSharpOption<string> o = tupledArg.Item2;
            if (o is null) {
                return null;
            } else {
                string str = o.Value;
                int wireRow = startY + 1 + item;
                int outPinCol = 3;
                int outPinCoord = wireRow * 1024 + (outPinCol * 3 + 1);
                return FSharpOption<XmlElem>.Some(new XgiUserFbEmitter.XmlElem(outPinCoord, 70, null, str));
            }
        }
    }

    /// <summary>
    /// Pairs each declared output's index with its binding. The map lookup returns an option of an
    /// option, and both a missing name and a name bound to None yield None. OutputPinChooser then
    /// skips those outputs while the others keep their original index for row placement.
    /// </summary>
    internal sealed class OutputBindingMapper : OptimizedClosures.FSharpFunc<int, VendorPinDecl, Tuple<int, FSharpOption<string>>>
    {
        public FSharpMap<string, FSharpOption<string>> outMap;

        internal OutputBindingMapper(FSharpMap<string, FSharpOption<string>> outMap)
        {
            this.outMap = outMap;
        }

        public override Tuple<int, FSharpOption<string>> Invoke(int idx, VendorPinDecl p)
        {
            int item = idx;
            FSharpOption<string> binding;
            FSharpOption<FSharpOption<string>> o = MapModule.TryFind(p.Name, outMap);
            if (o is object) {
                binding = o.Value;
            } else {
                binding = null;
            }
            return new Tuple<int, FSharpOption<string>>(item, binding);
        }
    }

    /// <summary>
    /// Makes (name, spec) pairs, the key and value shape of the fbSpecMap that renderLdRoutine
    /// reads; specs with the same name give equal keys.
    /// </summary>
    internal sealed class FbNameSpecPairer : FSharpFunc<VendorUserFbSpec, Tuple<string, VendorUserFbSpec>>
    {
        private FbNameSpecPairer() { }

        public override Tuple<string, VendorUserFbSpec> Invoke(VendorUserFbSpec fb) => new Tuple<string, VendorUserFbSpec>(fb.Name, fb);

        internal static readonly FbNameSpecPairer Instance = new FbNameSpecPairer();
    }

    /// <summary>
    /// For List.mapi: pairs each spec's name with its position in the list, the shape of
    /// fbIndexMap. EmitUserFbCall writes that value, with the sign bit set, into the INDEX line;
    /// the third spec, for example, gets index 2.
    /// </summary>
    internal sealed class FbNameIndexPairer : OptimizedClosures.FSharpFunc<int, VendorUserFbSpec, Tuple<string, int>>
    {
        private FbNameIndexPairer() { }

        public override Tuple<string, int> Invoke(int idx, VendorUserFbSpec fb) => new Tuple<string, int>(fb.Name, idx);

        internal static readonly FbNameIndexPairer Instance = new FbNameIndexPairer();
    }

    /// <summary>
    /// Pairs a spec's name with the value computeUserFbBitSize returns for that spec.
    /// </summary>
    internal sealed class FbNameBitSizePairer : FSharpFunc<VendorUserFbSpec, Tuple<string, int>>
    {
        private FbNameBitSizePairer() { }

        public override Tuple<string, int> Invoke(VendorUserFbSpec fb) => new Tuple<string, int>(fb.Name, XgiUserFbEmitter.computeUserFbBitSize(fb));

        internal static readonly FbNameBitSizePairer Instance = new FbNameBitSizePairer();
    }

    /// <summary>
    /// Predicate over global symbols. It is true only when all of these hold: the name is not
    /// "_ON", baseAddrByName has a non-empty entry for it, InitValue is truthy per
    /// IsTruthyConstant, and the binding is eligible. ExplicitHardware and AutoTemplateIo bindings
    /// use their isOutput flag; every other kind is eligible. An eligible symbol passes if
    /// HmiAccess is "RW" or HmiCategory is PHYS_IN_VALID, WORK_STATE or PRODUCT, otherwise only if
    /// IsPhysicalOutput is set.
    /// </summary>
    internal sealed class OutputSymbolFilter : FSharpFunc<VendorGlobalSym, bool>
    {
        /// <summary>
        /// Lookup by symbol name. The F# map indexer throws KeyNotFoundException for a name that is
        /// not a key, so every symbol tested other than "_ON" must be present.
        /// </summary>
        public FSharpMap<string, string> baseAddrByName;

        internal OutputSymbolFilter(FSharpMap<string, string> baseAddrByName)
        {
            this.baseAddrByName = baseAddrByName;
        }

        public override bool Invoke(VendorGlobalSym g)
        {
            // The && chain short-circuits: "_ON" skips the map lookup, and IsTruthyConstant runs
            // only for symbols with a non-empty base address.
            if ((!string.Equals(g.Name, "_ON")) && (!string.IsNullOrEmpty(baseAddrByName[g.Name])) && XgiUserFbEmitter.IsTruthyConstant(g.InitValue)) {
                VendorAddressBinding binding = g.Binding;
                bool eligible;
                switch(binding.Tag) {
                    case VendorAddressBinding.Tags.ExplicitHardware: {
                        var explicitHardware = (VendorAddressBinding.ExplicitHardware)binding;
                        eligible = explicitHardware.isOutput;
                        break;
                    }
                    case VendorAddressBinding.Tags.AutoTemplateIo: {
                        var autoTemplateIo = (VendorAddressBinding.AutoTemplateIo)binding;
                        eligible = autoTemplateIo.isOutput;
                        break;
                    }
                    default:
                        eligible = true;
                        break;
                }
                if (eligible) {
                    // These string checks are exact and case-sensitive.
                    if (string.Equals(g.HmiAccess, "RW") || string.Equals(g.HmiCategory, "PHYS_IN_VALID") || string.Equals(g.HmiCategory, "WORK_STATE") || string.Equals(g.HmiCategory, "PRODUCT")) {
                        return true;
                    } else {
                        return g.IsPhysicalOutput;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Fold step that adds each symbol's name to an immutable set and returns the new set; repeated
    /// names collapse into one entry.
    /// </summary>
    internal sealed class SymbolNameAccumulator : OptimizedClosures.FSharpFunc<FSharpSet<string>, VendorGlobalSym, FSharpSet<string>>
    {
        private SymbolNameAccumulator() { }

        public override FSharpSet<string> Invoke(FSharpSet<string> acc, VendorGlobalSym g) => acc.Add(g.Name);

        internal static readonly SymbolNameAccumulator Instance = new SymbolNameAccumulator();
    }

    /// <summary>
    /// True for the "_ON" symbol and for any symbol whose name is in the set.
    /// </summary>
    internal sealed class BootExternalSymbolPredicate : FSharpFunc<VendorGlobalSym, bool>
    {
        /// <summary>
        /// Held in a ref cell and read on every call, so a set stored into contents after
        /// construction is seen by later checks.
        /// </summary>
        public FSharpRef<FSharpSet<string>> bootExternalsSet;

        internal BootExternalSymbolPredicate(FSharpRef<FSharpSet<string>> bootExternalsSet)
        {
            this.bootExternalsSet = bootExternalsSet;
        }

        public override bool Invoke(VendorGlobalSym g)
        {
            if (string.Equals(g.Name, "_ON")) {
                return true;
            } else {
                // An F# set of strings compares with ordinal ordering, so this match is exact and
                // case-sensitive.
                return SetModule.Contains(g.Name, bootExternalsSet.contents);
            }
        }
    }

    /// <summary>
    /// Maps one function-block spec to (its name, its rung strings) by running renderLdRoutine on
    /// the spec's statements with the shared spec and index maps; each spec gets its own fresh
    /// builder.
    /// </summary>
    internal sealed class LdRoutineRenderer : FSharpFunc<VendorUserFbSpec, Tuple<string, FSharpList<string>>>
    {
        public FSharpMap<string, VendorUserFbSpec> fbSpecMap;

        public FSharpMap<string, int> fbIndexMap;

        internal LdRoutineRenderer(FSharpMap<string, VendorUserFbSpec> fbSpecMap, FSharpMap<string, int> fbIndexMap)
        {
            this.fbSpecMap = fbSpecMap;
            this.fbIndexMap = fbIndexMap;
        }

        public override Tuple<string, FSharpList<string>> Invoke(VendorUserFbSpec fb)
        {
            string name = fb.Name;
            LdRoutineBuilder st = XgiUserFbEmitter.renderLdRoutine(fbSpecMap, fbIndexMap, fb.Stmts);
            // Copies the builder's rungs into an immutable F# list at this point; the builder
            // itself is not kept.
            return new Tuple<string, FSharpList<string>>(name, SeqModule.ToList(st.rungs));
        }
    }

    /// <summary>
    /// Returns its argument unchanged.
    /// </summary>
    internal sealed class IdentityStringFunc : FSharpFunc<string, string>
    {
        private IdentityStringFunc() { }

        public override string Invoke(string x) => x;

        internal static readonly IdentityStringFunc Instance = new IdentityStringFunc();
    }

    /// <summary>
    /// A second identity function that behaves exactly like IdentityStringFunc.
    /// </summary>
    internal sealed class IdentityStringFuncAlt : FSharpFunc<string, string>
    {
        private IdentityStringFuncAlt() { }

        public override string Invoke(string x) => x;

        internal static readonly IdentityStringFuncAlt Instance = new IdentityStringFuncAlt();
    }

    /// <summary>
    /// Orders symbols by Name with ordinal comparison, so the order is culture-independent and
    /// case-sensitive ("Z" sorts before "a"); the sign of the result follows String.CompareOrdinal.
    /// </summary>
    internal sealed class SymbolNameOrdinalComparer : OptimizedClosures.FSharpFunc<VendorGlobalSym, VendorGlobalSym, int>
    {
        private SymbolNameOrdinalComparer() { }

        public override int Invoke(VendorGlobalSym a, VendorGlobalSym b)
        {
            return StringComparer.Ordinal.Compare(a.Name, b.Name);
        }

        internal static readonly SymbolNameOrdinalComparer Instance = new SymbolNameOrdinalComparer();
    }

    /// <summary>
    /// Last link of the six-argument chain headed by CurryStage10; forwards the final string.
    /// </summary>
    internal sealed class CurryStage05 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        internal CurryStage05(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    /// <summary>
    /// In each CurryStage chain, a stage applies one argument to Inner and wraps the partial result
    /// in the next stage down, ending at a stage that returns the string. The wrappers never change
    /// arguments or results.
    /// </summary>
    internal sealed class CurryStage06 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurryStage06(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage05(next);
        }
    }

    /// <summary>
    /// The stage that takes the int argument, fourth in the CurryStage10 chain.
    /// </summary>
    internal sealed class CurryStage07 : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal CurryStage07(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(int arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage06(next);
        }
    }

    internal sealed class CurryStage08 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        internal CurryStage08(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
        {
            FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage07(next);
        }
    }

    internal sealed class CurryStage09 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

        internal CurryStage09(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage08(next);
        }
    }

    /// <summary>
    /// Head of a chain that takes string, string, string, int, string, string in that order (stages
    /// 10 down to 5) and produces a string.
    /// </summary>
    internal sealed class CurryStage10 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>>> Inner;

        internal CurryStage10(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage09(next);
        }
    }

    /// <summary>
    /// Last link of the CurryStage14 chain.
    /// </summary>
    internal sealed class CurryStage11 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        internal CurryStage11(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    /// <summary>
    /// Takes the int, the third argument of the CurryStage14 chain.
    /// </summary>
    internal sealed class CurryStage12 : FSharpFunc<int, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;

        internal CurryStage12(FSharpFunc<int, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(int arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage11(next);
        }
    }

    internal sealed class CurryStage13 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

        internal CurryStage13(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<int, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage12(next);
        }
    }

    /// <summary>
    /// Head of a chain that takes string, string, int, string (stages 14 down to 11) and produces a
    /// string.
    /// </summary>
    internal sealed class CurryStage14 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> Inner;

        internal CurryStage14(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage13(next);
        }
    }

    /// <summary>
    /// Last link of the CurryStage20 chain.
    /// </summary>
    internal sealed class CurryStage15 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        internal CurryStage15(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    internal sealed class CurryStage16 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurryStage16(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage15(next);
        }
    }

    internal sealed class CurryStage17 : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal CurryStage17(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(int arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage16(next);
        }
    }

    internal sealed class CurryStage18 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        internal CurryStage18(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
        {
            FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage17(next);
        }
    }

    internal sealed class CurryStage19 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

        internal CurryStage19(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage18(next);
        }
    }

    /// <summary>
    /// Head of a chain with the same argument shape as CurryStage10: string, string, string, int,
    /// string, string (stages 20 down to 15).
    /// </summary>
    internal sealed class CurryStage20 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>>> Inner;

        internal CurryStage20(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage19(next);
        }
    }

    /// <summary>
    /// Compares the captured Anchor with another pair's first item by ordinal comparison and
    /// ignores the second items. For example, anchor "A" against ("B", x) gives a negative number.
    /// </summary>
    internal sealed class OrdinalTupleComparer : FSharpFunc<Tuple<string, string>, int>
    {
        public string Anchor;

        internal OrdinalTupleComparer(string anchor)
        {
            Anchor = anchor;
        }

        public override int Invoke(Tuple<string, string> tupledArg) => StringComparer.Ordinal.Compare(Anchor, tupledArg.Item1);
    }

    /// <summary>
    /// Curried pair comparer: the first call captures the first pair's Item1 and returns an
    /// OrdinalTupleComparer for the second pair, so comparing (a, _) with (b, _) yields
    /// Ordinal.Compare(a, b).
    /// </summary>
    internal sealed class OrdinalTupleComparerFactory : FSharpFunc<Tuple<string, string>, FSharpFunc<Tuple<string, string>, int>>
    {
        private OrdinalTupleComparerFactory() { }

        public override FSharpFunc<Tuple<string, string>, int> Invoke(Tuple<string, string> tupledArg) {
            var a = tupledArg.Item1;
            return new XgiUserFbEmitter.OrdinalTupleComparer(a);
        }

        internal static readonly OrdinalTupleComparerFactory Instance = new OrdinalTupleComparerFactory();
    }

    internal sealed class CurryStage21 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        internal CurryStage21(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    internal sealed class CurryStage22 : FSharpFunc<int, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;

        internal CurryStage22(FSharpFunc<int, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(int arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage21(next);
        }
    }

    /// <summary>
    /// The only stage here that takes a uint argument; it is the fourth argument of the
    /// CurryStage26 chain.
    /// </summary>
    internal sealed class CurryStage23 : FSharpFunc<uint, FSharpFunc<int, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<uint, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

        internal CurryStage23(FSharpFunc<uint, FSharpFunc<int, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(uint arg)
        {
            FSharpFunc<int, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage22(next);
        }
    }

    internal sealed class CurryStage24 : FSharpFunc<int, FSharpFunc<uint, FSharpFunc<int, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<uint, FSharpFunc<int, FSharpFunc<string, string>>>> Inner;

        internal CurryStage24(FSharpFunc<int, FSharpFunc<uint, FSharpFunc<int, FSharpFunc<string, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<uint, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(int arg)
        {
            FSharpFunc<uint, FSharpFunc<int, FSharpFunc<string, string>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage23(next);
        }
    }

    internal sealed class CurryStage25 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<uint, FSharpFunc<int, FSharpFunc<string, string>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<uint, FSharpFunc<int, FSharpFunc<string, string>>>>> Inner;

        internal CurryStage25(FSharpFunc<string, FSharpFunc<int, FSharpFunc<uint, FSharpFunc<int, FSharpFunc<string, string>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<uint, FSharpFunc<int, FSharpFunc<string, string>>>> Invoke(string arg)
        {
            FSharpFunc<int, FSharpFunc<uint, FSharpFunc<int, FSharpFunc<string, string>>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage24(next);
        }
    }

    /// <summary>
    /// Head of a chain that takes string, string, int, uint, int, string (stages 26 down to 21) and
    /// produces a string.
    /// </summary>
    internal sealed class CurryStage26 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<uint, FSharpFunc<int, FSharpFunc<string, string>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<uint, FSharpFunc<int, FSharpFunc<string, string>>>>>> Inner;

        internal CurryStage26(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<uint, FSharpFunc<int, FSharpFunc<string, string>>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<uint, FSharpFunc<int, FSharpFunc<string, string>>>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<int, FSharpFunc<uint, FSharpFunc<int, FSharpFunc<string, string>>>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage25(next);
        }
    }

    internal sealed class CurryStage27 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        internal CurryStage27(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    /// <summary>
    /// Two-string adapter: applies the first string and wraps the result in CurryStage27, which
    /// applies the second.
    /// </summary>
    internal sealed class CurryStage28 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurryStage28(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage27(next);
        }
    }

    internal sealed class CurryStage29 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        internal CurryStage29(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    /// <summary>
    /// Two-string adapter: applies the first string and wraps the result in CurryStage29, which
    /// applies the second.
    /// </summary>
    internal sealed class CurryStage30 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurryStage30(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage29(next);
        }
    }

    internal sealed class CurryStage31 : FSharpFunc<int, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        internal CurryStage31(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(int arg) => Inner.Invoke(arg);
    }

    internal sealed class CurryStage32 : FSharpFunc<int, FSharpFunc<int, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, string>> Inner;

        internal CurryStage32(FSharpFunc<int, FSharpFunc<int, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(int arg)
        {
            FSharpFunc<int, string> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage31(next);
        }
    }

    /// <summary>
    /// Head of a chain of three int arguments (stages 33 down to 31) that produces a string.
    /// </summary>
    internal sealed class CurryStage33 : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

        internal CurryStage33(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg)
        {
            FSharpFunc<int, FSharpFunc<int, string>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage32(next);
        }
    }

    internal sealed class CurryStage34 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        internal CurryStage34(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    internal sealed class CurryStage35 : FSharpFunc<int, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;

        internal CurryStage35(FSharpFunc<int, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(int arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage34(next);
        }
    }

    internal sealed class CurryStage36 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

        internal CurryStage36(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<int, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage35(next);
        }
    }

    internal sealed class CurryStage37 : FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> Inner;

        internal CurryStage37(FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(int arg)
        {
            FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage36(next);
        }
    }

    internal sealed class CurryStage38 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>> Inner;

        internal CurryStage38(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> Invoke(string arg)
        {
            FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage37(next);
        }
    }

    /// <summary>
    /// Head of a chain that takes string, string, int, string, int, string (stages 39 down to 34).
    /// </summary>
    internal sealed class CurryStage39 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>> Inner;

        internal CurryStage39(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage38(next);
        }
    }

    internal sealed class CurryStage40 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        internal CurryStage40(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    internal sealed class CurryStage41 : FSharpFunc<int, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;

        internal CurryStage41(FSharpFunc<int, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(int arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage40(next);
        }
    }

    internal sealed class CurryStage42 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

        internal CurryStage42(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<int, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage41(next);
        }
    }

    internal sealed class CurryStage43 : FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> Inner;

        internal CurryStage43(FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(int arg)
        {
            FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage42(next);
        }
    }

    internal sealed class CurryStage44 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>> Inner;

        internal CurryStage44(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> Invoke(string arg)
        {
            FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage43(next);
        }
    }

    /// <summary>
    /// Head of a chain with the same shape as CurryStage39: string, string, int, string, int,
    /// string (stages 45 down to 40).
    /// </summary>
    internal sealed class CurryStage45 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>> Inner;

        internal CurryStage45(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage44(next);
        }
    }

    internal sealed class CurryStage46 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        internal CurryStage46(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    internal sealed class CurryStage47 : FSharpFunc<int, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;

        internal CurryStage47(FSharpFunc<int, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(int arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage46(next);
        }
    }

    internal sealed class CurryStage48 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

        internal CurryStage48(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<int, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage47(next);
        }
    }

    internal sealed class CurryStage49 : FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> Inner;

        internal CurryStage49(FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(int arg)
        {
            FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage48(next);
        }
    }

    internal sealed class CurryStage50 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>> Inner;

        internal CurryStage50(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> Invoke(string arg)
        {
            FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage49(next);
        }
    }

    /// <summary>
    /// Head of a third chain of that shape (stages 51 down to 46).
    /// </summary>
    internal sealed class CurryStage51 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>> Inner;

        internal CurryStage51(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage50(next);
        }
    }

    /// <summary>
    /// Same ordinal comparison on first items as OrdinalTupleComparer; instances come from
    /// OrdinalTupleComparerFactoryB.
    /// </summary>
    internal sealed class OrdinalTupleComparerB : FSharpFunc<Tuple<string, string>, int>
    {
        public string Anchor;

        internal OrdinalTupleComparerB(string anchor)
        {
            Anchor = anchor;
        }

        public override int Invoke(Tuple<string, string> tupledArg) => StringComparer.Ordinal.Compare(Anchor, tupledArg.Item1);
    }

    /// <summary>
    /// Same curried pair comparer as OrdinalTupleComparerFactory, kept as a separate singleton.
    /// </summary>
    internal sealed class OrdinalTupleComparerFactoryB : FSharpFunc<Tuple<string, string>, FSharpFunc<Tuple<string, string>, int>>
    {
        private OrdinalTupleComparerFactoryB() { }

        public override FSharpFunc<Tuple<string, string>, int> Invoke(Tuple<string, string> tupledArg) {
            var a = tupledArg.Item1;
            return new XgiUserFbEmitter.OrdinalTupleComparerB(a);
        }

        internal static readonly OrdinalTupleComparerFactoryB Instance = new OrdinalTupleComparerFactoryB();
    }

    internal sealed class CurryStage52 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        internal CurryStage52(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    internal sealed class CurryStage53 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurryStage53(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage52(next);
        }
    }

    internal sealed class CurryStage54 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal CurryStage54(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage53(next);
        }
    }

    internal sealed class CurryStage55 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        internal CurryStage55(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage54(next);
        }
    }

    /// <summary>
    /// Head of a chain of five string arguments (stages 56 down to 52) that produces a string.
    /// </summary>
    internal sealed class CurryStage56 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

        internal CurryStage56(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage55(next);
        }
    }

    internal sealed class CurryStage57 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        internal CurryStage57(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    internal sealed class CurryStage58 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurryStage58(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage57(next);
        }
    }

    /// <summary>
    /// Head of a chain of three string arguments (stages 59 down to 57).
    /// </summary>
    internal sealed class CurryStage59 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal CurryStage59(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage58(next);
        }
    }

    internal sealed class CurryStage60 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        internal CurryStage60(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    internal sealed class CurryStage61 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurryStage61(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage60(next);
        }
    }

    /// <summary>
    /// Head of a chain of three string arguments (stages 62 down to 60).
    /// </summary>
    internal sealed class CurryStage62 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal CurryStage62(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage61(next);
        }
    }

    internal sealed class CurryStage63 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        internal CurryStage63(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    internal sealed class CurryStage64 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurryStage64(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage63(next);
        }
    }

    /// <summary>
    /// Head of a chain of three string arguments (stages 65 down to 63).
    /// </summary>
    internal sealed class CurryStage65 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal CurryStage65(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage64(next);
        }
    }

    internal sealed class CurryStage66 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        internal CurryStage66(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    /// <summary>
    /// Two-string adapter ending in CurryStage66.
    /// </summary>
    internal sealed class CurryStage67 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurryStage67(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage66(next);
        }
    }

    internal sealed class CurryStage68 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        internal CurryStage68(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    /// <summary>
    /// Two-string adapter ending in CurryStage68.
    /// </summary>
    internal sealed class CurryStage69 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurryStage69(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage68(next);
        }
    }

    internal sealed class CurryStage70 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        internal CurryStage70(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    /// <summary>
    /// Two-string adapter ending in CurryStage70.
    /// </summary>
    internal sealed class CurryStage71 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurryStage71(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage70(next);
        }
    }

    internal sealed class CurryStage72 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        internal CurryStage72(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    internal sealed class CurryStage73 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurryStage73(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage72(next);
        }
    }

    internal sealed class CurryStage74 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal CurryStage74(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage73(next);
        }
    }

    /// <summary>
    /// Head of a chain of four string arguments (stages 75 down to 72).
    /// </summary>
    internal sealed class CurryStage75 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        internal CurryStage75(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage74(next);
        }
    }

    internal sealed class CurryStage76 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        internal CurryStage76(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    internal sealed class CurryStage77 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurryStage77(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage76(next);
        }
    }

    internal sealed class CurryStage78 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal CurryStage78(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage77(next);
        }
    }

    /// <summary>
    /// Head of a chain of four string arguments (stages 79 down to 76).
    /// </summary>
    internal sealed class CurryStage79 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        internal CurryStage79(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage78(next);
        }
    }

    internal sealed class CurryStage80 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        internal CurryStage80(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    internal sealed class CurryStage81 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurryStage81(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage80(next);
        }
    }

    internal sealed class CurryStage82 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal CurryStage82(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage81(next);
        }
    }

    internal sealed class CurryStage83 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        internal CurryStage83(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage82(next);
        }
    }

    internal sealed class CurryStage84 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

        internal CurryStage84(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage83(next);
        }
    }

    internal sealed class CurryStage85 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Inner;

        internal CurryStage85(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage84(next);
        }
    }

    /// <summary>
    /// Head of a chain of seven string arguments (stages 86 down to 80) that produces a string.
    /// </summary>
    internal sealed class CurryStage86 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Inner;

        internal CurryStage86(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> next = Inner.Invoke(arg);
            return new XgiUserFbEmitter.CurryStage85(next);
        }
    }

    /// <summary>
    /// Projects a function-block spec to its Name.
    /// </summary>
    internal sealed class FbNameSelector : FSharpFunc<VendorUserFbSpec, string>
    {
        private FbNameSelector() { }

        public override string Invoke(VendorUserFbSpec fb) => fb.Name;

        internal static readonly FbNameSelector Instance = new FbNameSelector();
    }
}
}
