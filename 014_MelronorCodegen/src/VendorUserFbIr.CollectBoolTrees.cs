/*
 * Walks guard-expression trees in three ways for the code generator: it collects the token fields
 * that appear in the not-applicable-or-unmeasured set, it collects the observation-validity bool
 * trees tied to the symbols an expression reads, and it infers a scalar kind for an expression.
 * All three switch on the same Expr tags and follow the same children: Unary and Edge by Item3,
 * Range by Item2 to Item4, Set by Item2 and then its element list, and Binary by Item3 and then
 * Item4. The bool-tree and kind passes resolve references through ResolveSymbolRef and pass it the
 * full generator state, so the order in which they visit references fixes the order of those calls
 * on the shared dictionaries, lists and counters. In the bool-tree pass, references that begin
 * with "token." never reach symbol resolution; the token pass reports them instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
public static partial class VendorUserFbIr
{
    /// <summary>
    /// Returns the field names, without the "token." prefix, of every token reference in e whose
    /// field is in notApplicableOrUnmeasuredFields, in first-seen order and with no repeats.
    /// Example: a Binary whose Item3 and Item4 both read token.Depth, with Depth in the set, gets
    /// [Depth] from each side, the append gives [Depth; Depth], and Distinct reduces that to
    /// [Depth]. References with any other root add nothing.
    /// </summary>
    internal static global::Microsoft.FSharp.Collections.FSharpList<string> CollectNotApplicableTokenRefs(global::System.Collections.Generic.HashSet<string> notApplicableOrUnmeasuredFields, global::Melronor.Core.GuardExpressions.Expr e)
    {
        // Function object built from the same set and used only by the Set case, where
        // List.collect applies it to each element and joins the resulting lists in element order.
        FSharpFunc<Melronor.Core.GuardExpressions.Expr, FSharpList<string>> a = new VendorUserFbIr.NotApplicableFieldFinder(notApplicableOrUnmeasuredFields);
        global::Microsoft.FSharp.Collections.FSharpList<string> res;
        switch (e.Tag)
        {
            case global::Melronor.Core.GuardExpressions.Expr.Tags.Ref:
                {
                    global::Melronor.Core.GuardExpressions.Expr.Ref edgeExpr = (global::Melronor.Core.GuardExpressions.Expr.Ref)e;
                    FSharpList<string> reports;
                    Melronor.Core.GuardExpressions.Reference r = edgeExpr.Item;
                    string refText = Melronor.Core.GuardExpressions.referenceText(r);
                    // The comparison is ordinal, so only the exact lowercase prefix counts; a
                    // reference such as Token.Depth is not treated as a token field.
                    bool flag = refText.StartsWith("token.", global::System.StringComparison.Ordinal);
                    if (flag)
                    {
                        string text;
                        // Removes the six characters of "token." and keeps the rest as the field
                        // name; a nested path such as token.a.b keeps "a.b" and is looked up under
                        // that whole string.
                        text = refText.Substring(6);
                        bool flag2 = notApplicableOrUnmeasuredFields.Contains(text);
                        if (flag2)
                        {
                            // Each matching reference yields one name, so repeats can only come
                            // from different subtrees, and the Distinct at the end removes them.
                            reports = FSharpList<string>.Cons(text, FSharpList<string>.Empty);
                        }
                        else
                        {
                            reports = FSharpList<string>.Empty;
                        }
                    }
                    else
                    {
                        reports = FSharpList<string>.Empty;
                    }
                    res = reports;
                    break;
                }
            case global::Melronor.Core.GuardExpressions.Expr.Tags.Unary:
                {
                    global::Melronor.Core.GuardExpressions.Expr.Unary fieldExpr = (global::Melronor.Core.GuardExpressions.Expr.Unary)e;
                    // Only the operand in Item3 is searched, because Item2 holds the operator text
                    // that InferScalarKind reads.
                    global::Melronor.Core.GuardExpressions.Expr edgeExpr = fieldExpr.Item3;
                    res = CollectNotApplicableTokenRefs(notApplicableOrUnmeasuredFields, edgeExpr);
                    break;
                }
            case global::Melronor.Core.GuardExpressions.Expr.Tags.Edge:
                {
                    global::Melronor.Core.GuardExpressions.Expr.Edge fieldExpr2 = (global::Melronor.Core.GuardExpressions.Expr.Edge)e;
                    // Edge is searched only through its Item3 child.
                    global::Melronor.Core.GuardExpressions.Expr edgeExpr = fieldExpr2.Item3;
                    res = CollectNotApplicableTokenRefs(notApplicableOrUnmeasuredFields, edgeExpr);
                    break;
                }
            case global::Melronor.Core.GuardExpressions.Expr.Tags.Range:
                {
                    global::Melronor.Core.GuardExpressions.Expr.Range fieldExpr3 = (global::Melronor.Core.GuardExpressions.Expr.Range)e;
                    global::Melronor.Core.GuardExpressions.Expr edgeExpr = fieldExpr3.Item2;
                    global::Melronor.Core.GuardExpressions.Expr item = fieldExpr3.Item3;
                    global::Melronor.Core.GuardExpressions.Expr item2 = fieldExpr3.Item4;
                    // Searches Item2, Item3 and Item4 in that order. The inner append joins the
                    // last two before the first is put in front, so the names keep left-to-right
                    // order.
                    FSharpList<string> candidate = Operators.op_Append<string>(CollectNotApplicableTokenRefs(notApplicableOrUnmeasuredFields, edgeExpr), Operators.op_Append<string>(CollectNotApplicableTokenRefs(notApplicableOrUnmeasuredFields, item), CollectNotApplicableTokenRefs(notApplicableOrUnmeasuredFields, item2)));
                    res = candidate;
                    break;
                }
            case global::Melronor.Core.GuardExpressions.Expr.Tags.Set:
                {
                    global::Melronor.Core.GuardExpressions.Expr.Set index = (global::Melronor.Core.GuardExpressions.Expr.Set)e;
                    global::Melronor.Core.GuardExpressions.Expr edgeExpr = index.Item2;
                    FSharpList<global::Melronor.Core.GuardExpressions.Expr> value = index.Item3;
                    // Item2 is searched first, then each element of the Item3 list in list order;
                    // an empty element list adds nothing after Item2's names.
                    res = Operators.op_Append<string>(CollectNotApplicableTokenRefs(notApplicableOrUnmeasuredFields, edgeExpr), ListModule.Collect<global::Melronor.Core.GuardExpressions.Expr, string>(a, value));
                    break;
                }
            case global::Melronor.Core.GuardExpressions.Expr.Tags.Binary:
                {
                    global::Melronor.Core.GuardExpressions.Expr.Binary reports = (global::Melronor.Core.GuardExpressions.Expr.Binary)e;
                    global::Melronor.Core.GuardExpressions.Expr edgeExpr = reports.Item4;
                    global::Melronor.Core.GuardExpressions.Expr item = reports.Item3;
                    // Item3 is searched before Item4, so its names come first in the joined list.
                    res = Operators.op_Append<string>(CollectNotApplicableTokenRefs(notApplicableOrUnmeasuredFields, item), CollectNotApplicableTokenRefs(notApplicableOrUnmeasuredFields, edgeExpr));
                    break;
                }
            default:
                {
                    // Literals and any other tags hold no references here and give an empty list.
                    res = FSharpList<string>.Empty;
                    break;
                }
        }
        // Distinct runs at every level of the recursion, so each returned list has no repeats and
        // keeps each name where it first occurred.
        return ListModule.Distinct<string>(res);
    }

    /// <summary>
    /// Returns the observation-validity trees for the symbols e reads, looked up in
    /// obsValidTreeBySnapSym by resolved symbol name. Unlike CollectNotApplicableTokenRefs, the
    /// result is not de-duplicated, so a symbol read twice adds its tree twice. Example: for a
    /// Binary over references x and y where only y's resolved symbol has an entry, the x branch
    /// gives empty, the y branch gives [tree], and the result is [tree].
    /// </summary>
    internal static global::Microsoft.FSharp.Collections.FSharpList<VendorBoolTree> CollectBoolTrees(global::Melronor.Codegen.VendorSymbolPolicy policy, global::Melronor.Ir.ControlProjectIr ir, bool isXgiReadable, global::System.Collections.Generic.HashSet<string> usedNames, global::System.Collections.Generic.List<VendorGlobalSym> globals, global::System.Collections.Generic.HashSet<string> externalsUsed, global::System.Collections.Generic.List<VendorNetStmt> mainStmts, global::System.Collections.Generic.Dictionary<string, global::System.Tuple<global::Melronor.Ir.ScalarKind, string>> productFieldsByName, global::System.Collections.Generic.Dictionary<string, string> tokMeasByName, global::System.Collections.Generic.HashSet<string> notApplicableOrUnmeasuredFields, global::System.Collections.Generic.Dictionary<string, string> tokValSymToMeasSym, global::System.Collections.Generic.Dictionary<string, string> wFinishSnap, global::System.Collections.Generic.Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym, global::Microsoft.FSharp.Collections.FSharpList<VendorUserFbIr.SymRefEntry> allEntries, global::System.Collections.Generic.Dictionary<global::System.Tuple<bool, string>, global::System.Tuple<string, global::Melronor.Ir.ScalarKind>> obsArrCache, global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, string> cmdEffTokByWorkField, global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, string> effTokByWorkField, global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx, global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx, global::Microsoft.FSharp.Core.FSharpRef<int> scratchIdx, global::Microsoft.FSharp.Core.FSharpRef<bool> snap16Emitted, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<string>> currentTokenWorkIdOpt, global::Microsoft.FSharp.Core.FSharpRef<bool> useCmdTokenView, string scope, global::Melronor.Core.GuardExpressions.Expr e)
    {
        FSharpFunc<string, FSharpFunc<Melronor.Core.GuardExpressions.Expr, FSharpList<VendorBoolTree>>> a;
        // The loop replaces recursion for single-child nodes: Unary and Edge swap e for their
        // child and continue, so a long chain of them adds no stack depth, and every other case
        // returns from inside the loop.
        while (true)
        {
            // Curried builder over the same state. The Set case applies it first to scope and then
            // to each element. It is rebuilt on each pass from arguments that stay the same
            // between passes.
            a = new VendorUserFbIr.BoolTreeBuilder(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView);
            switch (e.Tag)
            {
                case global::Melronor.Core.GuardExpressions.Expr.Tags.Ref:
                    {
                        global::Melronor.Core.GuardExpressions.Expr.Ref edgeExpr = (global::Melronor.Core.GuardExpressions.Expr.Ref)e;
                        Melronor.Core.GuardExpressions.Reference r = edgeExpr.Item;
                        string refText = Melronor.Core.GuardExpressions.referenceText(r);
                        // Token fields come from the token itself, not from an observation
                        // snapshot. They are skipped before any symbol rvelteria, so no symbol is
                        // created for them here; their applicability is handled by
                        // CollectNotApplicableTokenRefs.
                        bool flag = refText.StartsWith("token.", global::System.StringComparison.Ordinal);
                        FSharpList<VendorBoolTree> result;
                        if (flag)
                        {
                            result = FSharpList<VendorBoolTree>.Empty;
                            return result;
                        }
                        FSharpList<VendorBoolTree> result2;
                        // Resolution runs for every non-token reference, even one with no validity
                        // tree, so any state it changes is changed either way; this method uses
                        // only the symbol name in Item1.
                        Tuple<string, global::Melronor.Ir.ScalarKind> sym = ResolveSymbolRef(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, scope, refText);
                        string symRaw = sym.Item1;
                        VendorBoolTree t = null;
                        // A symbol with no registered validity tree adds nothing, and one with a
                        // tree adds exactly that tree.
                        bool flag2 = obsValidTreeBySnapSym.TryGetValue(symRaw, out t);
                        if (flag2)
                        {
                            result = FSharpList<VendorBoolTree>.Cons(t, FSharpList<VendorBoolTree>.Empty);
                        }
                        else
                        {
                            result = FSharpList<VendorBoolTree>.Empty;
                        }
                        result2 = result;
                        return result2;
                    }
                case global::Melronor.Core.GuardExpressions.Expr.Tags.Unary:
                    {
                        global::Melronor.Core.GuardExpressions.Expr.Unary fieldExpr = (global::Melronor.Core.GuardExpressions.Expr.Unary)e;
                        global::Melronor.Core.GuardExpressions.Expr edgeExpr = fieldExpr.Item3;
                        // Only the operand is followed, because the operator does not change which
                        // symbols are read.
                        e = edgeExpr;
                        continue;
                    }
                case global::Melronor.Core.GuardExpressions.Expr.Tags.Edge:
                    {
                        global::Melronor.Core.GuardExpressions.Expr.Edge fieldExpr2 = (global::Melronor.Core.GuardExpressions.Expr.Edge)e;
                        global::Melronor.Core.GuardExpressions.Expr edgeExpr = fieldExpr2.Item3;
                        // Edge likewise continues with its Item3 child alone.
                        e = edgeExpr;
                        continue;
                    }
                case global::Melronor.Core.GuardExpressions.Expr.Tags.Range:
                    {
                        global::Melronor.Core.GuardExpressions.Expr.Range fieldExpr3 = (global::Melronor.Core.GuardExpressions.Expr.Range)e;
                        global::Melronor.Core.GuardExpressions.Expr edgeExpr = fieldExpr3.Item2;
                        global::Melronor.Core.GuardExpressions.Expr item = fieldExpr3.Item3;
                        global::Melronor.Core.GuardExpressions.Expr item2 = fieldExpr3.Item4;
                        // C# evaluates arguments left to right, so the subtrees are visited, and
                        // their references resolved, in the order Item2, Item3, Item4. The trees
                        // are appended in that same order.
                        return Operators.op_Append<VendorBoolTree>(CollectBoolTrees(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, scope, edgeExpr), Operators.op_Append<VendorBoolTree>(CollectBoolTrees(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, scope, item), CollectBoolTrees(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, scope, item2)));
                    }
                case global::Melronor.Core.GuardExpressions.Expr.Tags.Set:
                    {
                        global::Melronor.Core.GuardExpressions.Expr.Set index = (global::Melronor.Core.GuardExpressions.Expr.Set)e;
                        global::Melronor.Core.GuardExpressions.Expr edgeExpr = index.Item2;
                        FSharpList<global::Melronor.Core.GuardExpressions.Expr> value = index.Item3;
                        // Item2 is resolved first, then the elements of Item3 in list order
                        // through the builder applied to this scope. An empty element list adds
                        // nothing after Item2's trees.
                        return Operators.op_Append<VendorBoolTree>(CollectBoolTrees(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, scope, edgeExpr), ListModule.Collect<global::Melronor.Core.GuardExpressions.Expr, VendorBoolTree>(a.Invoke(scope), value));
                    }
                case global::Melronor.Core.GuardExpressions.Expr.Tags.Binary:
                    {
                        global::Melronor.Core.GuardExpressions.Expr.Binary reports = (global::Melronor.Core.GuardExpressions.Expr.Binary)e;
                        global::Melronor.Core.GuardExpressions.Expr edgeExpr = reports.Item4;
                        global::Melronor.Core.GuardExpressions.Expr item = reports.Item3;
                        // Item3 is visited and resolved before Item4, and their trees are appended
                        // in that order.
                        return Operators.op_Append<VendorBoolTree>(CollectBoolTrees(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, scope, item), CollectBoolTrees(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, scope, edgeExpr));
                    }
                default:
                    {
                        // Literals and other tags read no symbols, so they give an empty list
                        // without touching the generator state.
                        FSharpList<VendorBoolTree> result = FSharpList<VendorBoolTree>.Empty;
                        return result;
                    }
            }
        }
    }

    /// <summary>
    /// Reports whether the F# list xs1 holds a string equal to value, stopping at the first match;
    /// an empty list gives false. InferScalarKind passes the operator already lowercased, so case
    /// handling happens there.
    /// </summary>
    internal static bool ListContainsString<T>(string value, T e, FSharpList<string> xs1)
    {
        FSharpList<string> tailOrNull;
        for (; ; )
        {
            tailOrNull = xs1.TailOrNull;
            // An F# list node with a null tail is the empty end node, so this is the end-of-list
            // test.
            bool flag = tailOrNull != null;
            if (!flag)
            {
                break;
            }
            FSharpList<string> fSharpList = xs1;
            FSharpList<string> tailOrNull2 = fSharpList.TailOrNull;
            string headOrDefault = fSharpList.HeadOrDefault;
            // string.Equals on two strings is ordinal and case-sensitive, so "AND" does not match
            // "and".
            bool flag2 = string.Equals(value, headOrDefault);
            if (flag2)
            {
                return true;
            }
            string text = value;
            T arg = e;
            // Moves on to the tail and loops, so the scan runs without recursion.
            xs1 = tailOrNull2;
            e = arg;
            value = text;
        }
        return false;
    }

    /// <summary>
    /// Infers the scalar kind of e from the shape of the node. Only a reference takes its kind from
    /// the symbol it resolves to. Operands are never examined, so a unary minus over a real
    /// reference still gives IntegerKind. An exception thrown during inference, including one from
    /// ResolveSymbolRef, becomes IntegerKind, except where the catch below rethrows it.
    /// </summary>
    internal static global::Melronor.Ir.ScalarKind InferScalarKind(global::Melronor.Codegen.VendorSymbolPolicy policy, global::Melronor.Ir.ControlProjectIr ir, bool isXgiReadable, global::System.Collections.Generic.HashSet<string> usedNames, global::System.Collections.Generic.List<VendorGlobalSym> globals, global::System.Collections.Generic.HashSet<string> externalsUsed, global::System.Collections.Generic.List<VendorNetStmt> mainStmts, global::System.Collections.Generic.Dictionary<string, global::System.Tuple<global::Melronor.Ir.ScalarKind, string>> productFieldsByName, global::System.Collections.Generic.Dictionary<string, string> tokMeasByName, global::System.Collections.Generic.HashSet<string> notApplicableOrUnmeasuredFields, global::System.Collections.Generic.Dictionary<string, string> tokValSymToMeasSym, global::System.Collections.Generic.Dictionary<string, string> wFinishSnap, global::Microsoft.FSharp.Collections.FSharpList<VendorUserFbIr.SymRefEntry> allEntries, global::System.Collections.Generic.Dictionary<global::System.Tuple<bool, string>, global::System.Tuple<string, global::Melronor.Ir.ScalarKind>> obsArrCache, global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, string> cmdEffTokByWorkField, global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, string> effTokByWorkField, string scope, global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx, global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx, global::Microsoft.FSharp.Core.FSharpRef<int> scratchIdx, global::Microsoft.FSharp.Core.FSharpRef<bool> snap16Emitted, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<string>> currentTokenWorkIdOpt, global::Microsoft.FSharp.Core.FSharpRef<bool> useCmdTokenView, global::Melronor.Core.GuardExpressions.Expr e)
    {
        global::Melronor.Ir.ScalarKind res;
        try
        {
            switch (e.Tag)
            {
                case global::Melronor.Core.GuardExpressions.Expr.Tags.Ref:
                    {
                        global::Melronor.Core.GuardExpressions.Expr.Ref edgeExpr = (global::Melronor.Core.GuardExpressions.Expr.Ref)e;
                        Melronor.Core.GuardExpressions.Reference r = edgeExpr.Item;
                        string refText = Melronor.Core.GuardExpressions.referenceText(r);
                        // The kind of a reference comes from the symbol it resolves to. Rvelteria
                        // runs with the full generator state, so asking only for a type can still
                        // allocate names, globals or statements as a side effect.
                        Tuple<string, global::Melronor.Ir.ScalarKind> tuple = ResolveSymbolRef(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, scope, refText);
                        Tuple<string, global::Melronor.Ir.ScalarKind> item = tuple;
                        // Only the kind in Item2 is used; the resolved symbol name is discarded.
                        res = item.Item2;
                        break;
                    }
                case global::Melronor.Core.GuardExpressions.Expr.Tags.Unary:
                    {
                        global::Melronor.Core.GuardExpressions.Expr.Unary op = (global::Melronor.Core.GuardExpressions.Expr.Unary)e;
                        // Only these three exact spellings count as logical negation. The test is
                        // case-sensitive, so "Not" falls through to IntegerKind along with every
                        // arithmetic operator.
                        bool flag = string.Equals(op.Item2, "not");
                        if (flag)
                        {
                            res = global::Melronor.Ir.ScalarKind.BooleanKind;
                        }
                        else
                        {
                            bool flag2 = string.Equals(op.Item2, "!");
                            if (flag2)
                            {
                                res = global::Melronor.Ir.ScalarKind.BooleanKind;
                            }
                            else
                            {
                                bool flag3 = string.Equals(op.Item2, "NOT");
                                if (flag3)
                                {
                                    res = global::Melronor.Ir.ScalarKind.BooleanKind;
                                }
                                else
                                {
                                    // Any other unary operator, such as a minus sign, is taken as
                                    // integer without looking at the operand.
                                    res = global::Melronor.Ir.ScalarKind.IntegerKind;
                                }
                            }
                        }
                        break;
                    }
                case global::Melronor.Core.GuardExpressions.Expr.Tags.Binary:
                    {
                        global::Melronor.Core.GuardExpressions.Expr.Binary fieldExpr = (global::Melronor.Core.GuardExpressions.Expr.Binary)e;
                        string op = fieldExpr.Item2;
                        string text = op;
                        // Lowercasing first lets word operators match in any case: "AND" and "Xor"
                        // become "and" and "xor" and are found in the list. Symbolic operators are
                        // not changed by it.
                        string lowerInvariant = text.ToLowerInvariant();
                        // Fourteen logical and comparison operators, each of which gives
                        // BooleanKind whatever its operands; "<" between two reals still gives
                        // BooleanKind.
                        FSharpList<string> nameGroup_ = FSharpList<string>.Cons("and", FSharpList<string>.Cons("&", FSharpList<string>.Cons("&&", FSharpList<string>.Cons("or", FSharpList<string>.Cons("||", FSharpList<string>.Cons("xor", FSharpList<string>.Cons("=", FSharpList<string>.Cons("==", FSharpList<string>.Cons("<>", FSharpList<string>.Cons("!=", FSharpList<string>.Cons("<", FSharpList<string>.Cons("<=", FSharpList<string>.Cons(">", FSharpList<string>.Cons(">=", FSharpList<string>.Empty))))))))))))));
                        string value = lowerInvariant;
                        bool flag4 = VendorUserFbIr.ListContainsString<string>(lowerInvariant, lowerInvariant, nameGroup_);
                        if (flag4)
                        {
                            string text2 = op;
                            res = global::Melronor.Ir.ScalarKind.BooleanKind;
                        }
                        else
                        {
                            // Every other operator, including "+", "*" and "/", gives IntegerKind,
                            // even when an operand is real.
                            res = global::Melronor.Ir.ScalarKind.IntegerKind;
                        }
                        break;
                    }
                case global::Melronor.Core.GuardExpressions.Expr.Tags.Literal:
                    {
                        global::Melronor.Core.GuardExpressions.Expr.Literal l = (global::Melronor.Core.GuardExpressions.Expr.Literal)e;
                        // A literal takes its kind straight from its value's tag, and any tag
                        // other than the four listed falls back to BooleanKind.
                        switch (l.Item2.Tag)
                        {
                            case global::Melronor.Core.GuardExpressions.Value.Tags.Boolean:
                                {
                                    res = global::Melronor.Ir.ScalarKind.BooleanKind;
                                    break;
                                }
                            case global::Melronor.Core.GuardExpressions.Value.Tags.Integer:
                                {
                                    res = global::Melronor.Ir.ScalarKind.IntegerKind;
                                    break;
                                }
                            case global::Melronor.Core.GuardExpressions.Value.Tags.Real:
                                {
                                    res = global::Melronor.Ir.ScalarKind.RealKind;
                                    break;
                                }
                            case global::Melronor.Core.GuardExpressions.Value.Tags.Text:
                                {
                                    res = global::Melronor.Ir.ScalarKind.StringKind;
                                    break;
                                }
                            default:
                                {
                                    res = global::Melronor.Ir.ScalarKind.BooleanKind;
                                    break;
                                }
                        }
                        break;
                    }
                default:
                    {
                        // Edge, Range, Set and any other tag count as boolean conditions, and
                        // their parts are not examined.
                        res = global::Melronor.Ir.ScalarKind.BooleanKind;
                        break;
                    }
            }
        }
        catch (Exception ex)
        {
            object obj = ex;
            Exception builtInExceptionValue;
            // A RuntimeWrappedException whose wrapped object is not an Exception is rethrown with
            // its original stack; any other exception goes on to the fallback below.
            bool flag5 = obj is RuntimeWrappedException;
            if (flag5)
            {
                RuntimeWrappedException ex2 = (RuntimeWrappedException)ex;
                object wrappedException = ex2.WrappedException;
                bool flag6 = !(wrappedException is Exception);
                if (flag6)
                {
                    throw;
                }
                builtInExceptionValue = (Exception)wrappedException;
            }
            else
            {
                builtInExceptionValue = ex;
            }
            Exception ex3 = builtInExceptionValue;
            // Whatever failed, inference settles on IntegerKind, so callers get a kind back
            // instead of an exception.
            res = global::Melronor.Ir.ScalarKind.IntegerKind;
        }
        return res;
    }
}

}
