/*
 * Supports a direct ladder parser with ordering helpers and grid-to-condition logic. Three record
 * kinds are compared lexicographically, field by field, each in a form that uses the F# generic
 * comparer and a form that takes the caller's comparer for its list field. Grid cells are grouped
 * in a union-find map keyed by (column, row). Conditions arriving at a cell are collected under
 * the group's root and evaluated lazily through a per-root cache, which AddIncomingCondition
 * clears. Condition trees are counted, flattened and AND-combined with limits, and EmitCoilRung
 * turns a target and a condition into a coil rung, plus optional IL, with the rung comment merged
 * through shared ref cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Melronor.PlcReverse.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ingestion {
    public static partial class XgwxDirectParser {
        /// <summary>
        /// Orders two Box22Info values by endCol, then rowIdx, then textFull with ordinal string
        /// comparison, then tokenItems compared structurally with the F# generic comparer. The
        /// first field that differs decides the result. A positive n is returned as is and no field
        /// is read. Zero or a negative n lets the field chain run. For example, with n = 0, endCol
        /// 4 against 4 and rowIdx 2 against 5, the result is negative before the text is examined.
        /// </summary>
        internal static int CompareBoxSortInfoGeneric(XgwxDirectParser.Box22Info box22Info, XgwxDirectParser.Box22Info other, int n, Unit unitVar) {
            int cCol;
            IComparer comparer;
            int num;
            if (n > 0) {
                cCol = n;
            } else {
                // The comparer variable is assigned at each level but is read only in the final
                // list comparison.
                comparer = LanguagePrimitives.GenericComparer;
                num = box22Info.endCol.CompareTo(other.endCol);
                if (num < 0) {
                    cCol = num;
                } else if (num > 0) {
                    cCol = num;
                } else {
                    comparer = LanguagePrimitives.GenericComparer;
                    num = box22Info.rowIdx.CompareTo(other.rowIdx);
                    if (num < 0) {
                        cCol = num;
                    } else if (num > 0) {
                        cCol = num;
                    } else {
                        comparer = LanguagePrimitives.GenericComparer;
                        num = StringComparer.Ordinal.Compare(box22Info.textFull, other.textFull);
                        if (num < 0) {
                            cCol = num;
                        } else if (num > 0) {
                            cCol = num;
                        } else {
                            comparer = LanguagePrimitives.GenericComparer;
                            // This is reached only when the columns, rows and full texts are all
                            // equal, so the token lists are the last tiebreak.
                            FSharpList<Tuple<int, int, string>> tokenItems = box22Info.tokenItems;
                            FSharpList<Tuple<int, int, string>> other2 = other.tokenItems;
                            cCol = tokenItems.CompareTo(other2, comparer);
                        }
                    }
                }
            }
            return cCol;
        }

        /// <summary>
        /// Applies the same key order as CompareBoxSortInfoGeneric: endCol, rowIdx, ordinal
        /// textFull, then tokenItems. Here the token lists are compared with the comparer the
        /// caller passes in, so element comparison follows that comparer. A positive n again
        /// short-circuits the comparison.
        /// </summary>
        internal static int CompareBoxSortInfoWithComparer(IComparer comp, XgwxDirectParser.Box22Info @this, XgwxDirectParser.Box22Info objTemp, int n, Unit unitVar) {
            int cCol;
            int num;
            if (n > 0) {
                cCol = n;
            } else {
                num = @this.endCol.CompareTo(objTemp.endCol);
                if (num < 0) {
                    cCol = num;
                } else if (num > 0) {
                    cCol = num;
                } else {
                    num = @this.rowIdx.CompareTo(objTemp.rowIdx);
                    if (num < 0) {
                        cCol = num;
                    } else if (num > 0) {
                        cCol = num;
                    } else {
                        num = StringComparer.Ordinal.Compare(@this.textFull, objTemp.textFull);
                        if (num < 0) {
                            cCol = num;
                        } else if (num > 0) {
                            cCol = num;
                        } else {
                            FSharpList<Tuple<int, int, string>> tokenItems = @this.tokenItems;
                            FSharpList<Tuple<int, int, string>> other = objTemp.tokenItems;
                            cCol = tokenItems.CompareTo(other, comp);
                        }
                    }
                }
            }
            return cCol;
        }

        /// <summary>
        /// Orders Fb67Cell values by CellRow, then CellHasName, then CellPins compared structurally
        /// with the F# generic comparer, then CellFbType and CellInstName with ordinal comparison.
        /// Each later key is only consulted when every earlier key ties.
        /// </summary>
        internal static int CompareFbCellGeneric(XgwxDirectParser.Fb67Cell fb67Cell, XgwxDirectParser.Fb67Cell other, Unit unitVar) {
            int cCol;
            IComparer comparer;
            int num;
            comparer = LanguagePrimitives.GenericComparer;
            num = fb67Cell.CellRow.CompareTo(other.CellRow);
            if (num < 0) {
                cCol = num;
            } else if (num > 0) {
                cCol = num;
            } else {
                comparer = LanguagePrimitives.GenericComparer;
                // The flag is mapped to 0 or 1, so within a row a cell without a name sorts before
                // a cell with one.
                num = (fb67Cell.CellHasName ? 1 : 0).CompareTo(other.CellHasName ? 1 : 0);
                if (num < 0) {
                    cCol = num;
                } else if (num > 0) {
                    cCol = num;
                } else {
                    comparer = LanguagePrimitives.GenericComparer;
                    FSharpList<FbPinDesc> cellPins = fb67Cell.CellPins;
                    FSharpList<FbPinDesc> other2 = other.CellPins;
                    // The pin lists are compared element by element, and when one list is a prefix
                    // of the other, the shorter list comes first.
                    num = cellPins.CompareTo(other2, comparer);
                    if (num < 0) {
                        cCol = num;
                    } else if (num > 0) {
                        cCol = num;
                    } else {
                        comparer = LanguagePrimitives.GenericComparer;
                        num = StringComparer.Ordinal.Compare(fb67Cell.CellFbType, other.CellFbType);
                        if (num < 0) {
                            cCol = num;
                        } else if (num > 0) {
                            cCol = num;
                        } else {
                            comparer = LanguagePrimitives.GenericComparer;
                            cCol = StringComparer.Ordinal.Compare(fb67Cell.CellInstName, other.CellInstName);
                        }
                    }
                }
            }
            return cCol;
        }

        /// <summary>
        /// Uses the same key order as CompareFbCellGeneric, but the pin lists are compared with the
        /// comparer the caller passes in. The two string keys stay ordinal either way.
        /// </summary>
        internal static int CompareFbCellWithComparer(IComparer comp, XgwxDirectParser.Fb67Cell @this, XgwxDirectParser.Fb67Cell objTemp, Unit unitVar) {
            int cCol;
            int num;
            num = @this.CellRow.CompareTo(objTemp.CellRow);
            if (num < 0) {
                cCol = num;
            } else if (num > 0) {
                cCol = num;
            } else {
                num = (@this.CellHasName ? 1 : 0).CompareTo(objTemp.CellHasName ? 1 : 0);
                if (num < 0) {
                    cCol = num;
                } else if (num > 0) {
                    cCol = num;
                } else {
                    FSharpList<FbPinDesc> cellPins = @this.CellPins;
                    FSharpList<FbPinDesc> other = objTemp.CellPins;
                    num = cellPins.CompareTo(other, comp);
                    if (num < 0) {
                        cCol = num;
                    } else if (num > 0) {
                        cCol = num;
                    } else {
                        num = StringComparer.Ordinal.Compare(@this.CellFbType, objTemp.CellFbType);
                        if (num < 0) {
                            cCol = num;
                        } else if (num > 0) {
                            cCol = num;
                        } else {
                            cCol = StringComparer.Ordinal.Compare(@this.CellInstName, objTemp.CellInstName);
                        }
                    }
                }
            }
            return cCol;
        }

        /// <summary>
        /// Orders Fb67Box values by BoxColEnd, then BoxEnRow, then ordinal BoxFbType and
        /// BoxInstName, and finally BoxCells compared structurally with the F# generic comparer.
        /// For example, two boxes that end in the same column and row and share a type are told
        /// apart by instance name before their cells are compared.
        /// </summary>
        internal static int CompareFbBoxGeneric(XgwxDirectParser.Fb67Box fb67Box, XgwxDirectParser.Fb67Box other, Unit unitVar) {
            int cCol;
            IComparer comparer;
            int num;
            comparer = LanguagePrimitives.GenericComparer;
            num = fb67Box.BoxColEnd.CompareTo(other.BoxColEnd);
            if (num < 0) {
                cCol = num;
            } else if (num > 0) {
                cCol = num;
            } else {
                comparer = LanguagePrimitives.GenericComparer;
                num = fb67Box.BoxEnRow.CompareTo(other.BoxEnRow);
                if (num < 0) {
                    cCol = num;
                } else if (num > 0) {
                    cCol = num;
                } else {
                    comparer = LanguagePrimitives.GenericComparer;
                    num = StringComparer.Ordinal.Compare(fb67Box.BoxFbType, other.BoxFbType);
                    if (num < 0) {
                        cCol = num;
                    } else if (num > 0) {
                        cCol = num;
                    } else {
                        comparer = LanguagePrimitives.GenericComparer;
                        num = StringComparer.Ordinal.Compare(fb67Box.BoxInstName, other.BoxInstName);
                        if (num < 0) {
                            cCol = num;
                        } else if (num > 0) {
                            cCol = num;
                        } else {
                            comparer = LanguagePrimitives.GenericComparer;
                            FSharpList<Fb67Cell> boxCells = fb67Box.BoxCells;
                            FSharpList<Fb67Cell> other2 = other.BoxCells;
                            cCol = boxCells.CompareTo(other2, comparer);
                        }
                    }
                }
            }
            return cCol;
        }

        /// <summary>
        /// Same key order as CompareFbBoxGeneric, with the cell lists compared through the caller's
        /// comparer instead of the generic one.
        /// </summary>
        internal static int CompareFbBoxWithComparer(IComparer comp, XgwxDirectParser.Fb67Box @this, XgwxDirectParser.Fb67Box objTemp, Unit unitVar) {
            int cCol;
            int num;
            num = @this.BoxColEnd.CompareTo(objTemp.BoxColEnd);
            if (num < 0) {
                cCol = num;
            } else if (num > 0) {
                cCol = num;
            } else {
                num = @this.BoxEnRow.CompareTo(objTemp.BoxEnRow);
                if (num < 0) {
                    cCol = num;
                } else if (num > 0) {
                    cCol = num;
                } else {
                    num = StringComparer.Ordinal.Compare(@this.BoxFbType, objTemp.BoxFbType);
                    if (num < 0) {
                        cCol = num;
                    } else if (num > 0) {
                        cCol = num;
                    } else {
                        num = StringComparer.Ordinal.Compare(@this.BoxInstName, objTemp.BoxInstName);
                        if (num < 0) {
                            cCol = num;
                        } else if (num > 0) {
                            cCol = num;
                        } else {
                            FSharpList<Fb67Cell> boxCells = @this.BoxCells;
                            FSharpList<Fb67Cell> other = objTemp.BoxCells;
                            cCol = boxCells.CompareTo(other, comp);
                        }
                    }
                }
            }
            return cCol;
        }

        /// <summary>
        /// Recognises a binary layout by fixed bytes. The first four bytes must be zero, bytes 22
        /// to 25 must match set values, and byte 26 must be zero. Buffers shorter than 27 bytes
        /// return false before any index is read, so a short array never throws here.
        /// </summary>
        internal static bool isLdVer11Binary(byte[] raw) {
            if (raw.Length >= 27
                && raw[0] == 0 && raw[1] == 0 && raw[2] == 0 && raw[3] == 0
                && raw[22] == 255 && raw[23] == 67
                && raw[24] == 0 && raw[25] == 0) {
                return raw[26] == 0;
            }
            return false;
        }

        /// <summary>
        /// Decides whether an operand reads as a constant and not a variable name. Null, empty or
        /// blank input counts as a literal. The other tests run on the trimmed text. For example,
        /// "12", "t#5s", "K10", "HA", "16#FF", "#x", "true" and "False" return true, while "K"
        /// alone, "KX" and "M0" return false.
        /// </summary>
        internal static bool isNumericOrTimeLiteral(string s) {
            if (string.IsNullOrWhiteSpace(s)) {
                return true;
            }
            string s2 = s.Trim();
            if (char.IsDigit(s2[0]) || s2.StartsWith("T#", StringComparison.OrdinalIgnoreCase)) {
                return true;
            }
            // A K prefix counts only when a digit follows it, so a single "K" or a name such as
            // "KEY" is not treated as a constant.
            bool isK = s2.StartsWith("K", StringComparison.OrdinalIgnoreCase) && s2.Length > 1 && char.IsDigit(s2[1]);
            if (isK) {
                return true;
            }
            // An H prefix counts only when a hex digit follows it. "H" on its own falls through to
            // the remaining checks.
            bool isH = s2.StartsWith("H", StringComparison.OrdinalIgnoreCase) && s2.Length > 1 && Uri.IsHexDigit(s2[1]);
            if (isH
                || s2.StartsWith("16#", StringComparison.OrdinalIgnoreCase)
                || s2.StartsWith("#", StringComparison.Ordinal)
                || s2.Equals("TRUE", StringComparison.OrdinalIgnoreCase)) {
                return true;
            }
            return s2.Equals("FALSE", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Counts the nodes of a condition tree in pre-order using an explicit stack, so deep trees
        /// do not recurse. Counting stops once the count passes limit, so the result is the smaller
        /// of the real node count and limit + 1. For example, with limit 8, a 20-node tree returns
        /// 9 and a 5-node tree returns 5. Callers can test "&lt;= limit" without walking a large
        /// tree in full.
        /// </summary>
        internal static int condNodeCountBounded(int limit, CoilCondition c) {
            int cCol = 0;
            Stack<CoilCondition> stack = new Stack<CoilCondition>();
            stack.Push(c);
            while (stack.Count > 0 && cCol <= limit) {
                CoilCondition obj = stack.Pop();
                cCol++;
                CoilCondition[] array;
                switch (obj.Tag) {
                    case CoilCondition.Tags.And:
                        array = ((CoilCondition.And)obj)._operands;
                        // Operands are pushed in reverse so that they are popped in their original
                        // left-to-right order.
                        for (int i = array.Length - 1; i >= 0; i--) {
                            stack.Push(array[i]);
                        }
                        break;
                    case CoilCondition.Tags.Or:
                        array = ((CoilCondition.Or)obj)._operands;
                        for (int i = array.Length - 1; i >= 0; i--) {
                            stack.Push(array[i]);
                        }
                        break;
                    case CoilCondition.Tags.Not:
                        stack.Push(((CoilCondition.Not)obj)._operand);
                        break;
                    // Var, NegVar and constant nodes each count as one node and have no children
                    // to push.
                    default:
                        break;
                }
            }
            return cCol;
        }

        /// <summary>
        /// Walks a condition tree and collects its leaves into one flat And or Or. isOr chooses
        /// only the wrapper and the empty-case constant, because And and Or children are both
        /// descended into either way. The walk stops when maxLeaves leaves are gathered, the stack
        /// empties, or 512 nodes have been popped, which bounds the work on very large trees.
        /// Leaves go through AddBoundedLeaf along with the shared list, the seen set and the cap.
        /// </summary>
        internal static CoilCondition flattenConditionLeaves(int maxLeaves, bool isOr, CoilCondition root) {
            // The initial list capacity is maxLeaves, capped at 32. This only sizes the buffer and
            // does not limit how many leaves are kept.
            int num = ((maxLeaves < 32) ? maxLeaves : 32);
            List<CoilCondition> list = new List<CoilCondition>(num);
            HashSet<CoilCondition> seen = new HashSet<CoilCondition>();
            Stack<CoilCondition> stack = new Stack<CoilCondition>();
            stack.Push(root);
            int num2 = 0;
            while (stack.Count > 0 && list.Count < maxLeaves && num2 < 512) {
                num2++;
                CoilCondition obj = stack.Pop();
                CoilCondition[] array;
                switch (obj.Tag) {
                    case CoilCondition.Tags.And:
                        array = ((CoilCondition.And)obj)._operands;
                        for (int i = array.Length - 1; i >= 0; i--) {
                            stack.Push(array[i]);
                        }
                        break;
                    case CoilCondition.Tags.Or:
                        array = ((CoilCondition.Or)obj)._operands;
                        for (int i = array.Length - 1; i >= 0; i--) {
                            stack.Push(array[i]);
                        }
                        break;
                    case CoilCondition.Tags.Not: {
                            CoilCondition.Not obj2 = (CoilCondition.Not)obj;
                            // A negated variable is turned into its opposite literal, so Not(Var
                            // x) becomes NegVar x and Not(NegVar x) becomes Var x.
                            switch (obj2._operand.Tag) {
                                case CoilCondition.Tags.Var:
                                    AddBoundedLeaf(maxLeaves, list, seen, CoilCondition.NewNegVar(((CoilCondition.Var)obj2._operand)._name));
                                    break;
                                case CoilCondition.Tags.NegVar:
                                    AddBoundedLeaf(maxLeaves, list, seen, CoilCondition.NewVar(((CoilCondition.NegVar)obj2._operand)._name));
                                    break;
                                default: {
                                        CoilCondition coilCondition = obj2._operand;
                                        // When the negated subtree has at most 8 nodes, it is kept
                                        // whole as a single Not leaf. Otherwise its operand is
                                        // pushed and flattened like any other subtree, and the Not
                                        // wrapper is not carried over.
                                        if (condNodeCountBounded(8, coilCondition) <= 8) {
                                            AddBoundedLeaf(maxLeaves, list, seen, CoilCondition.NewNot(coilCondition));
                                        } else {
                                            stack.Push(coilCondition);
                                        }
                                        break;
                                    }
                            }
                            break;
                        }
                    // Constant nodes are dropped and add no leaf.
                    case CoilCondition.Tags.AlwaysTrue:
                    case CoilCondition.Tags.AlwaysFalse:
                        break;
                    default:
                        AddBoundedLeaf(maxLeaves, list, seen, obj);
                        break;
                }
            }
            // With no leaves left, the result is the neutral constant: AlwaysFalse for an Or and
            // AlwaysTrue for an And. A single leaf is returned without a wrapper.
            if (list.Count == 0) {
                return isOr ? CoilCondition.AlwaysFalse : CoilCondition.AlwaysTrue;
            }
            if (list.Count == 1) {
                return list[0];
            }
            if (isOr) {
                return CoilCondition.NewOr(list.ToArray());
            }
            return CoilCondition.NewAnd(list.ToArray());
        }

        /// <summary>
        /// Adds the operands of c to flat, but flattens only one level and only for And. Other
        /// kinds of node, Or included, are added whole. The seen set removes duplicates across
        /// calls. AlwaysTrue adds nothing, and AlwaysFalse sets hasFalse, either as c itself or as
        /// a direct operand. For example, And[x, And[y], AlwaysTrue, x] adds x and And[y] once
        /// each.
        /// </summary>
        internal static void AddFlattenedLeaves(List<CoilCondition> flat, HashSet<CoilCondition> seen, FSharpRef<bool> hasFalse, CoilCondition c) {
            CoilCondition[] array;
            switch (c.Tag) {
                default:
                    if (seen.Add(c)) {
                        flat.Add(c);
                    }
                    return;
                case CoilCondition.Tags.AlwaysTrue:
                    return;
                case CoilCondition.Tags.AlwaysFalse:
                    hasFalse.contents = true;
                    return;
                case CoilCondition.Tags.And:
                    array = ((CoilCondition.And)c)._operands;
                    break;
            }
            int i = 0;
            CoilCondition coilCondition;
            // Nested And operands go through the default branch, so they are stored as single
            // entries and are not expanded further.
            while (i < array.Length) {
                coilCondition = array[i];
                switch (coilCondition.Tag) {
                    case CoilCondition.Tags.AlwaysTrue:
                        break;
                    case CoilCondition.Tags.AlwaysFalse:
                        hasFalse.contents = true;
                        break;
                    default:
                        if (seen.Add(coilCondition)) {
                            flat.Add(coilCondition);
                        }
                        break;
                }
                i++;
            }
        }

        /// <summary>
        /// ANDs two conditions. A constant on either side is resolved first: AlwaysFalse on either
        /// side wins, and AlwaysTrue returns the other side passed through capConditionAst.
        /// Otherwise both sides are flattened into one deduplicated operand list. For example,
        /// And[x, y] with And[y, z] gives operands [x, y, z], which are wrapped in And, simplified
        /// and capped.
        /// </summary>
        internal static CoilCondition combineAnd(CoilCondition a, CoilCondition b) {
            switch (a.Tag) {
                case CoilCondition.Tags.AlwaysFalse:
                    return CoilCondition.AlwaysFalse;
                case CoilCondition.Tags.AlwaysTrue:
                    if (b.Tag == CoilCondition.Tags.AlwaysFalse) {
                        return CoilCondition.AlwaysFalse;
                    }
                    return Melronor.PlcReverse.Adapter.LsIlToIrRung.capConditionAst(false, b);
            }
            switch (b.Tag) {
                case CoilCondition.Tags.AlwaysFalse:
                    return CoilCondition.AlwaysFalse;
                case CoilCondition.Tags.AlwaysTrue:
                    return Melronor.PlcReverse.Adapter.LsIlToIrRung.capConditionAst(false, a);
            }
            List<CoilCondition> list = new List<CoilCondition>();
            HashSet<CoilCondition> seen = new HashSet<CoilCondition>();
            FSharpRef<bool> fSharpRef = new FSharpRef<bool>(false);
            AddFlattenedLeaves(list, seen, fSharpRef, a);
            // The check runs after each side so that an AlwaysFalse operand inside a ends the work
            // before b is flattened.
            if (fSharpRef.contents) {
                return CoilCondition.AlwaysFalse;
            }
            AddFlattenedLeaves(list, seen, fSharpRef, b);
            if (fSharpRef.contents) {
                return CoilCondition.AlwaysFalse;
            }
            // The list can be empty when every operand was AlwaysTrue, and the result is then
            // AlwaysTrue.
            if (list.Count == 0) {
                return CoilCondition.AlwaysTrue;
            }
            if (list.Count == 1) {
                return Melronor.PlcReverse.Adapter.LsIlToIrRung.capConditionAst(false, CoilConditionModule.simplify(list[0]));
            }
            CoilCondition[] operands = list.ToArray();
            return Melronor.PlcReverse.Adapter.LsIlToIrRung.capConditionAst(false, CoilConditionModule.simplify(CoilCondition.NewAnd(operands)));
        }

        /// <summary>
        /// Maps an operand to the symbol recorded for it. The trimmed text is looked up, and
        /// originalSymbol is returned only when it is present and not blank. In every other case
        /// the trimmed operand itself is returned, so the result never carries outer whitespace.
        /// </summary>
        internal static string ResolveTagSymbol(Dictionary<string, NormalizedTag> tagBySymbol, string op) {
            string modopt = op.Trim();
            bool num = tagBySymbol.TryGetValue(modopt, out NormalizedTag value);
            if (num && !string.IsNullOrWhiteSpace(value.originalSymbol)) {
                return value.originalSymbol;
            }
            return modopt;
        }

        /// <summary>
        /// Finds the union-find root of a cell. A cell missing from the map, or one that maps to
        /// itself, is its own root. On the way back from the recursion each visited cell is pointed
        /// straight at the root, so later lookups are shorter. For example, with (3,1)→(2,1)→(1,1),
        /// looking up (3,1) returns (1,1) and rewrites (3,1)→(1,1).
        /// </summary>
        internal static (int, int) FindCellRoot(Dictionary<(int, int), (int, int)> parent, (int, int) k) {
            bool num = parent.TryGetValue(k, out (int, int) value);
            if (!num) {
                return k;
            }
            if (value.Equals(k)) {
                return k;
            }
            value = FindCellRoot(parent, value);
            parent[k] = value;
            return value;
        }

        /// <summary>
        /// Joins the groups of two cells by pointing b's root at a's root, so a's root stays the
        /// representative. When both cells already share a root, nothing changes. Cells are added
        /// to the map only when they take part in a union or are compressed.
        /// </summary>
        internal static void UnionCells(Dictionary<(int, int), (int, int)> parent, (int, int) a, (int, int) b) {
            (int, int) tuple = FindCellRoot(parent, a);
            (int, int) tuple2 = FindCellRoot(parent, b);
            if (!tuple.Equals(tuple2)) {
                parent[tuple2] = tuple;
            }
        }

        /// <summary>
        /// Records that cond reaches a cell, storing it under the cell's group root. Any cached
        /// evaluation for that root is dropped first, so the next EvaluateCellCondition call
        /// combines the new input and does not return a stale result.
        /// </summary>
        internal static void AddIncomingCondition(Dictionary<(int, int), (int, int)> parent,
        Dictionary<(int, int), List<CoilCondition>> incomingByRoot, Dictionary<(int, int), FSharpOption<CoilCondition>> evaluatedByRoot, int col, int row, CoilCondition cond) {
            (int, int) key = FindCellRoot(parent, (col, row));
            bool num = evaluatedByRoot.Remove(key);
            bool num2 = incomingByRoot.TryGetValue(key, out List<CoilCondition> value);
            if (!num2) {
                value = new List<CoilCondition>();
                incomingByRoot[key] = value;
            }
            // Duplicates are found by equality on CoilCondition, so the same condition arriving
            // twice is stored once.
            bool num3 = value.Contains(cond);
            if (!num3) {
                value.Add(cond);
            }
        }

        /// <summary>
        /// Returns the condition that powers a cell, or None when nothing reaches its group. Column
        /// 0 is always powered and is never cached. For other cells the group root is looked up in
        /// the cache. On a miss, the incoming conditions are OR-combined, a root in column 0 counts
        /// as powered, and any other root gives None. Every result, None included, is cached until
        /// AddIncomingCondition clears it.
        /// </summary>
        internal static FSharpOption<CoilCondition> EvaluateCellCondition(Dictionary<(int, int), (int, int)> parent,
        Dictionary<(int, int), List<CoilCondition>> incomingByRoot, Dictionary<(int, int), FSharpOption<CoilCondition>> evaluatedByRoot, int col, int row) {
            int num = col;
            FSharpOption<CoilCondition> fSharpOption;
            if (num == 0) {
                fSharpOption = FSharpOption<CoilCondition>.Some(CoilCondition.AlwaysTrue);
            } else {
                (int, int) key = FindCellRoot(parent, (col, row));
                bool num2 = evaluatedByRoot.TryGetValue(key, out FSharpOption<CoilCondition> value);
                if (!num2) {
                    bool num3 = incomingByRoot.TryGetValue(key, out List<CoilCondition> value2) && value2.Count > 0;
                    FSharpOption<CoilCondition> fSharpOption2;
                    if (num3) {
                        CoilCondition coilCondition = combineOr(value2);
                        fSharpOption2 = FSharpOption<CoilCondition>.Some(coilCondition);
                    } else {
                        int num4 = key.Item1;
                        if (num4 != 0) {
                            // null is the F# representation of None. Storing it still adds a cache
                            // entry, so an unreachable group is not computed again until new input
                            // arrives.
                            fSharpOption2 = null;
                        } else {
                            FSharpOption<CoilCondition> fSharpOption3 = FSharpOption<CoilCondition>.Some(CoilCondition.AlwaysTrue);
                            fSharpOption2 = fSharpOption3;
                        }
                    }
                    fSharpOption = (evaluatedByRoot[key] = fSharpOption2);
                } else {
                    fSharpOption = value;
                }
            }
            return fSharpOption;
        }

        /// <summary>
        /// Builds the comment for one emitted rung. rungNote is used only once, by the first rung
        /// that sees it while the attached flag is still false. That rung sets the flag and clears
        /// the pending section comment. An extra tag is placed before the note with a space: for
        /// example, tag "T1" and note "start" give "T1 start". A tag with no note gives just the
        /// tag.
        /// </summary>
        internal static FSharpOption<string> MergeRungComment(FSharpOption<string> rungNote, FSharpRef<FSharpOption<string>> pendingSectionComment, FSharpRef<bool> firstRungCommentAttached, FSharpOption<string> extraTagOpt) {
            FSharpOption<string> fSharpOption;
            if (!firstRungCommentAttached.contents && rungNote != null) {
                firstRungCommentAttached.contents = true;
                pendingSectionComment.contents = null;
                fSharpOption = rungNote;
            } else {
                fSharpOption = null;
            }
            if (extraTagOpt == null) {
                return fSharpOption;
            }
            if (fSharpOption != null) {
                string text3 = fSharpOption.Value;
                string value2 = extraTagOpt.Value;
                return FSharpOption<string>.Some(string.Concat(value2, " ", text3));
            }
            string text4 = extraTagOpt.Value;
            return FSharpOption<string>.Some(text4);
        }

        /// <summary>
        /// Emits a coil rung for a non-blank target. A blank target returns before the counter or
        /// the comment state is touched. Otherwise emittedCoilCount goes up, the merged comment is
        /// attached, and when emitIl is set one load instruction and one ilMnem instruction on the
        /// target are added at the current rungIdx. rungIdx is only read here.
        /// </summary>
        internal static void EmitCoilRung(bool emitIl, List<Rung> outRungs, List<IlInstruction> outIl, FSharpOption<string> rungNote, FSharpRef<int> rungIdx, FSharpRef<FSharpOption<string>> pendingSectionComment, FSharpRef<bool> firstRungCommentAttached, FSharpRef<int> emittedCoilCount, string target, CoilCondition cond, FSharpOption<string> extraTagOpt, string ilMnem) {
            if (string.IsNullOrWhiteSpace(target)) {
                return;
            }
            emittedCoilCount.contents = emittedCoilCount.contents + 1;
            FSharpOption<string> fSharpOption = MergeRungComment(rungNote, pendingSectionComment, firstRungCommentAttached, extraTagOpt);
            outRungs.Add(Rung.NewCoilRung(target, cond, fSharpOption));
            if (!emitIl) {
                return;
            }
            // Var loads its name and NegVar uses "LOAD NOT" on its name. AlwaysTrue loads the
            // fixed operand "ALWAYS_ON". Any other condition shape falls to a load of the target's
            // own name.
            switch (cond.Tag) {
                default:
                    outIl.Add(new IlInstruction(rungIdx.contents, "LOAD", FSharpList<string>.Cons(target, FSharpList<string>.Empty)));
                    break;
                case CoilCondition.Tags.Var: {
                        string name = ((CoilCondition.Var)cond)._name;
                        outIl.Add(new IlInstruction(rungIdx.contents, "LOAD", FSharpList<string>.Cons(name, FSharpList<string>.Empty)));
                        break;
                    }
                case CoilCondition.Tags.NegVar: {
                        string name = ((CoilCondition.NegVar)cond)._name;
                        outIl.Add(new IlInstruction(rungIdx.contents, "LOAD NOT", FSharpList<string>.Cons(name, FSharpList<string>.Empty)));
                        break;
                    }
                case CoilCondition.Tags.AlwaysTrue:
                    outIl.Add(new IlInstruction(rungIdx.contents, "LOAD", FSharpList<string>.Cons("ALWAYS_ON", FSharpList<string>.Empty)));
                    break;
            }
            outIl.Add(new IlInstruction(rungIdx.contents, ilMnem, FSharpList<string>.Cons(target, FSharpList<string>.Empty)));
        }

        /// <summary>
        /// Looks up the argument text stored for the pin at (cCol, pRow). It returns Some with the
        /// text when found and None when the position has no entry.
        /// </summary>
        internal static FSharpOption<string> TryGetPinArgument(Dictionary<(int, int), string> pinArgs, int cCol, int pRow) {
            string value;
            bool flag = pinArgs.TryGetValue((cCol, pRow), out value);
            return (!flag) ? null : FSharpOption<string>.Some(value);
        }
    }
}
