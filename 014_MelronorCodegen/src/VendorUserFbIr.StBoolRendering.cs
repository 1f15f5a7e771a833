/*
 * Builds boolean condition trees, splits them to fit column and branch limits, and prints them and
 * network statements as Structured Text lines. OrTrees and vbNot simplify and negate trees, and
 * vbAndAll and vbOrAll fold lists through combiners seeded with true and false. splitWideBoolTree
 * and SplitBranches move overflow into scratch booleans: allocBoolScratch supplies a name,
 * emitSubCoil writes the moved part to it, and an atom reading that scratch takes the part's
 * place, always after the sub-coil is emitted. stBoolExprWith renders a tree as text with the
 * caller's fmtSym rewriting symbol names, and renderStLines uses it and the other helpers to
 * produce lines per statement in input order. No state is kept between calls; any side effects
 * come from the callbacks the caller passes in.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
  public static partial class VendorUserFbIr
  {
    /// <summary>
    /// Returns the OR of two trees with constants folded: VBTrue on either side gives VBTrue,
    /// VBFalse on one side gives the other side, and two structurally equal trees give a. Otherwise
    /// the result is a new two-item VBOr, and nested VBOr arguments are not merged into it here.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new[]
    {
      1, 
      1
    })]
    public static VendorBoolTree OrTrees(VendorBoolTree a, VendorBoolTree b)
    {
      // Checks run on a before b, so a constant pair resolves predictably: OrTrees(VBTrue,
      // VBFalse) is VBTrue, and OrTrees(VBFalse, VBFalse) returns the second argument.
      if (a.IsVBTrue)
        return VendorBoolTree.VBTrue;
      if (a.IsVBFalse)
        return b;
      if (b.IsVBTrue)
        return VendorBoolTree.VBTrue;
      if (b.IsVBFalse)
        return a;
      // Uses F# structural equality, so two separately built atoms with the same flag and symbol
      // count as equal and are not duplicated in an OR.
      if (a.Equals(b, LanguagePrimitives.GenericEqualityComparer))
        return a;
      FSharpList<VendorBoolTree> fsharpList = ListModule.OfArray<VendorBoolTree>(new VendorBoolTree[2]
      {
        a,
        b
      });
      return VendorBoolTree.NewVBOr(fsharpList);
    }

    /// <summary>
    /// Folds left to right through AndCombiner from a VBTrue seed, so an empty list yields VBTrue.
    /// </summary>
    public static VendorBoolTree vbAndAll(FSharpList<VendorBoolTree> xs)
    {
      FSharpFunc<VendorBoolTree, FSharpFunc<VendorBoolTree, VendorBoolTree>> fsharpFunc = global::Melronor.Codegen.VendorUserFbIr.AndCombiner.Instance;
      VendorBoolTree arg00 = VendorBoolTree.VBTrue;
      return ListModule.Fold<VendorBoolTree, VendorBoolTree>(fsharpFunc, arg00, xs);
    }

    /// <summary>
    /// Same fold through OrCombiner from a VBFalse seed, so an empty list yields VBFalse.
    /// </summary>
    public static VendorBoolTree vbOrAll(FSharpList<VendorBoolTree> xs)
    {
      FSharpFunc<VendorBoolTree, FSharpFunc<VendorBoolTree, VendorBoolTree>> fsharpFunc = global::Melronor.Codegen.VendorUserFbIr.OrCombiner.Instance;
      VendorBoolTree arg00 = VendorBoolTree.VBFalse;
      return ListModule.Fold<VendorBoolTree, VendorBoolTree>(fsharpFunc, arg00, xs);
    }

    /// <summary>
    /// An atom keeps its symbol and flips its flag, which stBoolExprWith renders as the bare symbol
    /// versus (NOT symbol). Constants swap. AND and OR swap connective as in De Morgan's laws, with
    /// each item mapped through NegateAndTerm or NegateOrTerm, e.g. VBAnd [X; Y] becomes a VBOr of
    /// the two mapped items.
    /// </summary>
    public static VendorBoolTree vbNot(VendorBoolTree tree)
    {
      if (tree is VendorBoolTree.VBAtom vbAtom)
        return VendorBoolTree.NewVBAtom(!vbAtom._isNo, vbAtom._sym);
      if (tree.IsVBTrue)
        return VendorBoolTree.VBFalse;
      if (tree.IsVBFalse)
        return VendorBoolTree.VBTrue;
      if (tree is VendorBoolTree.VBAnd vbAnd)
        return VendorBoolTree.NewVBOr(ListModule.Map<VendorBoolTree, VendorBoolTree>(global::Melronor.Codegen.VendorUserFbIr.NegateAndTerm.Instance, vbAnd.item));
      // Any case not handled above is cast to VBOr. Any other tree shape throws
      // InvalidCastException here.
      VendorBoolTree.VBOr vbOr = (VendorBoolTree.VBOr) tree;
      return VendorBoolTree.NewVBAnd(ListModule.Map<VendorBoolTree, VendorBoolTree>(global::Melronor.Codegen.VendorUserFbIr.NegateOrTerm.Instance, vbOr.item));
    }

    /// <summary>
    /// Reduces OR branches until they fit both limits. Each pass groups the list by maxBranches and
    /// collapses each group to one tree with BranchChunkReducer, which gets the scratch callbacks.
    /// For example, 10 branches with maxBranches 4 form groups of 4, 4 and 2, giving 3 trees, so
    /// the loop ends. The count shrinks per pass only when maxBranches is at least 2.
    /// </summary>
    internal static VendorBoolTree SplitBranches(int maxCols, int maxBranches, FSharpFunc<Unit, string> allocBoolScratch, FSharpFunc<VendorBoolTree, FSharpFunc<string, Unit>> emitSubCoil, FSharpList<VendorBoolTree> brs)
    {
      while (brs.Length > maxBranches)
      {
        FSharpList<FSharpList<VendorBoolTree>> fsharpList = ListModule.ChunkBySize<VendorBoolTree>(maxBranches, brs);
        global::Melronor.Codegen.VendorUserFbIr.BranchChunkReducer reducer = new global::Melronor.Codegen.VendorUserFbIr.BranchChunkReducer(allocBoolScratch, emitSubCoil);
        brs = ListModule.Map<FSharpList<VendorBoolTree>, VendorBoolTree>(reducer, fsharpList);
      }
      // One survivor is returned as it is, not wrapped in a one-item VBOr; an empty list becomes
      // an empty VBOr.
      VendorBoolTree vendorBoolTree = brs.Length == 1 ? brs.HeadOrDefault : VendorBoolTree.NewVBOr(brs);
      // If the result is still wider than maxCols, the whole tree is emitted to a fresh scratch
      // and replaced by a flag-true atom, which renders as the bare scratch name.
      if (global::Melronor.Codegen.VendorUserFbIr.treeWidth(vendorBoolTree) <= maxCols)
        return vendorBoolTree;
      string scratch = allocBoolScratch.Invoke((Unit) null);
      FSharpFunc<VendorBoolTree, string>.InvokeFast<Unit>(emitSubCoil, vendorBoolTree, scratch);
      return VendorBoolTree.NewVBAtom(true, scratch);
    }

    /// <summary>
    /// Rewrites a tree to fit maxCols columns and maxBranches parallel branches, moving overflow
    /// into scratch booleans through allocBoolScratch and emitSubCoil. OR and AND nodes have their
    /// items expanded and each item mapped through SplitWideTreeFunc or SplitWideTreeFuncAlt, both
    /// built with the same limits and callbacks.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new[]
    {
      1, 
      1, 
      1, 
      1, 
      1
    })]
    public static VendorBoolTree splitWideBoolTree(int maxCols, int maxBranches, FSharpFunc<Unit, string> allocBoolScratch, FSharpFunc<VendorBoolTree, FSharpFunc<string, Unit>> emitSubCoil, VendorBoolTree tree)
    {
      if (tree is VendorBoolTree.VBOr vbOr)
      {
        global::Melronor.Codegen.VendorUserFbIr.SplitWideTreeFunc splitOr = new global::Melronor.Codegen.VendorUserFbIr.SplitWideTreeFunc(maxCols, maxBranches, allocBoolScratch, emitSubCoil);
        FSharpFunc<VendorBoolTree, FSharpList<VendorBoolTree>> flattenOr = global::Melronor.Codegen.VendorUserFbIr.FlattenOrSelectorAlt.Instance;
        // Each OR item is expanded to a list by FlattenOrSelectorAlt, and the lists are joined
        // before splitting, so the branch count is taken over the joined list rather than per
        // nesting level.
        FSharpList<VendorBoolTree> xs = ListModule.Map<VendorBoolTree, VendorBoolTree>(splitOr, ListModule.Collect<VendorBoolTree, VendorBoolTree>(flattenOr, vbOr.item));
        FSharpList<VendorBoolTree> fsharpList2;
        // Up to maxBranches items pass through unchanged; more are grouped by maxBranches, with
        // each group handed to ChunkSubCoilEmitter. SplitBranches then regroups if the group count
        // still exceeds maxBranches and applies the width check.
        if (xs.Length <= maxBranches)
        {
          fsharpList2 = xs;
        }
        else
        {
          FSharpList<FSharpList<VendorBoolTree>> fsharpList3 = ListModule.ChunkBySize<VendorBoolTree>(maxBranches, xs);
          fsharpList2 = ListModule.Map<FSharpList<VendorBoolTree>, VendorBoolTree>(new global::Melronor.Codegen.VendorUserFbIr.ChunkSubCoilEmitter(allocBoolScratch, emitSubCoil), fsharpList3);
        }
        return global::Melronor.Codegen.VendorUserFbIr.SplitBranches(maxCols, maxBranches, allocBoolScratch, emitSubCoil, fsharpList2);
      }
      // Nodes that are neither OR nor AND, such as atoms and constants, need no splitting and
      // return unchanged.
      if (!(tree is VendorBoolTree.VBAnd vbAnd))
        return tree;
      global::Melronor.Codegen.VendorUserFbIr.SplitWideTreeFuncAlt splitAnd = new global::Melronor.Codegen.VendorUserFbIr.SplitWideTreeFuncAlt(maxCols, maxBranches, allocBoolScratch, emitSubCoil);
      FSharpFunc<VendorBoolTree, FSharpList<VendorBoolTree>> flattenAnd = global::Melronor.Codegen.VendorUserFbIr.AndItemsFlattener.Instance;
      FSharpList<VendorBoolTree> xs1 = ListModule.Map<VendorBoolTree, VendorBoolTree>(splitAnd, ListModule.Collect<VendorBoolTree, VendorBoolTree>(flattenAnd, vbAnd.item));
      // Greedy packing of AND items into runs no wider than maxCols: list holds the current run
      // and num12 its width.
      List<VendorBoolTree> list = new List<VendorBoolTree>();
      int num12 = 0;
      FSharpList<VendorBoolTree> fsharpList4;
      // Walking until TailOrNull is null visits every element, since only the empty list node has
      // a null tail.
      for (fsharpList4 = xs1; fsharpList4.TailOrNull != null; fsharpList4 = fsharpList4.TailOrNull)
      {
        VendorBoolTree headOrDefault = fsharpList4.HeadOrDefault;
        int num13 = global::Melronor.Codegen.VendorUserFbIr.treeWidth(headOrDefault);
        // When the next item would overflow a non-empty run, the run goes to a scratch as an AND
        // sub-coil and is replaced by one atom of width 1. With maxCols 4 and widths 2, 2 and 3:
        // after the first two items the width is 4. Adding 3 would exceed it, so those two go to
        // scratch s and the width restarts at 1. Adding 3 then gives 4, and the result is VBAnd
        // [s; third].
        if (num12 + num13 > maxCols && list.Count > 0)
        {
          string scratch = allocBoolScratch.Invoke((Unit) null);
          FSharpFunc<VendorBoolTree, string>.InvokeFast<Unit>(emitSubCoil, VendorBoolTree.NewVBAnd(SeqModule.ToList<VendorBoolTree>((IEnumerable<VendorBoolTree>) list)), scratch);
          list = new List<VendorBoolTree>();
          list.Add(VendorBoolTree.NewVBAtom(true, scratch));
          num12 = 1;
        }
        // The item is added after any flush, so an item wider than maxCols on its own stays in the
        // result unchanged.
        list.Add(headOrDefault);
        num12 += num13;
      }
      // A single remaining item is returned without an AND wrapper; an empty flattened list yields
      // an empty VBAnd.
      if (list.Count == 1)
        return list[0];
      return VendorBoolTree.NewVBAnd(SeqModule.ToList<VendorBoolTree>((IEnumerable<VendorBoolTree>) list));
    }

    /// <summary>
    /// Renders a tree as Structured Text, passing non-literal symbols through fmtSym. A one-item
    /// AND or OR is replaced by its sole flattened item and rendered again by the loop, adding no
    /// parentheses; larger nodes render each item through the formatter closures and join them.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new[]
    {
      1, 
      1
    })]
    public static string stBoolExprWith(FSharpFunc<string, string> fmtSym, VendorBoolTree tree)
    {
      while (true)
      {
        if (tree is VendorBoolTree.VBAtom vbAtom)
        {
          string str = vbAtom._sym;
          // A flag-true atom renders as the symbol alone, and a flag-false atom is wrapped as (NOT
          // x). Tokens accepted by isLiteralToken bypass fmtSym in both cases, so they appear
          // exactly as stored.
          if (vbAtom._isNo)
          {
            if (global::Melronor.Codegen.VendorUserFbIr.isLiteralToken(str))
              return str;
            return fmtSym.Invoke(str);
          }
          FSharpFunc<string, string> fsharpFunc = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>((PrintfFormat<FSharpFunc<string, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("(NOT %s)"));
          string str1;
          if (global::Melronor.Codegen.VendorUserFbIr.isLiteralToken(str))
          {
            str1 = str;
          }
          else
          {
            str1 = fmtSym.Invoke(str);
          }
          return fsharpFunc.Invoke(str1);
        }
        // Only VBFalse is matched here; VBTrue falls through to the final return.
        if (tree.IsVBFalse)
          return "FALSE";
        if (tree is VendorBoolTree.VBAnd vbAnd)
        {
          FSharpFunc<VendorBoolTree, FSharpList<VendorBoolTree>> flattenAnd = global::Melronor.Codegen.VendorUserFbIr.AndTermFlattener.Instance;
          // An empty AND renders as TRUE, matching the vbAndAll seed; two or more items are joined
          // with AND inside one pair of parentheses.
          FSharpList<VendorBoolTree> fsharpList = ListModule.Collect<VendorBoolTree, VendorBoolTree>(flattenAnd, vbAnd.item);
          if (fsharpList.TailOrNull == null)
            return "TRUE";
          // A non-null second tail means at least two items.
          if (fsharpList.TailOrNull.TailOrNull != null)
          {
            global::Melronor.Codegen.VendorUserFbIr.AndTermFormatter formatter = new global::Melronor.Codegen.VendorUserFbIr.AndTermFormatter(fmtSym);
            FSharpList<string> fsharpList4 = ListModule.Map<VendorBoolTree, string>(formatter, fsharpList);
            return "(" + string.Join(" AND ", (IEnumerable<string>) fsharpList4) + ")";
          }
          tree = fsharpList.HeadOrDefault;
          continue;
        }
        if (tree is VendorBoolTree.VBOr vbOr)
        {
          // OR mirrors AND, except that an empty OR renders as FALSE, matching the vbOrAll seed.
          FSharpFunc<VendorBoolTree, FSharpList<VendorBoolTree>> flattenOr = global::Melronor.Codegen.VendorUserFbIr.FlattenOrSelectorSecond.Instance;
          FSharpList<VendorBoolTree> fsharpList2 = ListModule.Collect<VendorBoolTree, VendorBoolTree>(flattenOr, vbOr.item);
          if (fsharpList2.TailOrNull == null)
            return "FALSE";
          if (fsharpList2.TailOrNull.TailOrNull != null)
          {
            global::Melronor.Codegen.VendorUserFbIr.BoolExprFormatterAlt formatter = new global::Melronor.Codegen.VendorUserFbIr.BoolExprFormatterAlt(fmtSym);
            FSharpList<string> fsharpList5 = ListModule.Map<VendorBoolTree, string>(formatter, fsharpList2);
            return "(" + string.Join(" OR ", (IEnumerable<string>) fsharpList5) + ")";
          }
          tree = fsharpList2.HeadOrDefault;
          continue;
        }
        // VBTrue, and any case not matched above, renders as TRUE.
        return "TRUE";
      }
    }

    /// <summary>
    /// Uses IdentityStringFunc.Instance as the symbol formatter instead of a caller-supplied one.
    /// </summary>
    public static string stBoolExpr(VendorBoolTree tree)
    {
      FSharpFunc<string, string> fmtSym = global::Melronor.Codegen.VendorUserFbIr.IdentityStringFunc.Instance;
      return global::Melronor.Codegen.VendorUserFbIr.stBoolExprWith(fmtSym, tree);
    }

    /// <summary>
    /// Joins enable contacts with AND, each (bool, symbol) pair rendered by ConditionFormatter with
    /// fmtSym. An empty list gives an empty string, which is why renderStLines calls this only
    /// after checking the contacts are non-empty.
    /// </summary>
    internal static string FormatConditions(FSharpFunc<string, string> fmtSym, FSharpList<Tuple<bool, string>> cs)
    {
      global::Melronor.Codegen.VendorUserFbIr.ConditionFormatter formatter = new global::Melronor.Codegen.VendorUserFbIr.ConditionFormatter(fmtSym);
      FSharpList<string> xs = ListModule.Map<Tuple<bool, string>, string>(formatter, cs);
      return string.Join(" AND ", (IEnumerable<string>) xs);
    }

    /// <summary>
    /// Emits one line per coil or system-function statement. A function-block call emits a call
    /// line plus one line per bound output. fmtSym rewrites variable symbols and fmtInst rewrites
    /// instance names, and statement kinds other than the four handled add no line.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new[]
    {
      1, 
      1, 
      1, 
      1
    })]
    public static FSharpList<string> renderStLines(FSharpMap<string, VendorUserFbSpec> fbMap, FSharpFunc<string, string> fmtSym, FSharpFunc<string, string> fmtInst, FSharpList<VendorNetStmt> stmts)
    {
      List<string> lines = new List<string>();
      for (FSharpList<VendorNetStmt> rest = stmts; rest.TailOrNull != null; rest = rest.TailOrNull)
      {
        VendorNetStmt stmt = rest.HeadOrDefault;
        // The target and the expression's symbols both go through fmtSym, so an assignment's two
        // sides use the same naming.
        if (stmt is VendorNetStmt.VBoolCoil vbBoolCoil)
        {
          VendorBoolTree tree1 = vbBoolCoil._tree;
          string os1 = vbBoolCoil._targetSym;
          FSharpFunc<string, FSharpFunc<string, string>> format2 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s := %s;"));
          lines.Add(FSharpFunc<string, string>.InvokeFast<string>((FSharpFunc<string, FSharpFunc<string, string>>) new global::Melronor.Codegen.VendorUserFbIr.CoilAssignFormatter(format2), fmtSym.Invoke(os1), global::Melronor.Codegen.VendorUserFbIr.stBoolExprWith(fmtSym, tree1)));
        }
        else if (stmt is VendorNetStmt.VSysFunc1 vsysFunc1)
        {
          string os2 = vsysFunc1._outSym;
          string str1 = vsysFunc1._inVal;
          FSharpList<Tuple<bool, string>> enableContacts1 = vsysFunc1._enableContacts;
          // Without enable contacts the move is unconditional. With contacts c1 and c2 it becomes
          // IF <c1> AND <c2> THEN out := in; END_IF;. The input goes through formatSymbol, not
          // fmtSym directly.
          if (enableContacts1.TailOrNull == null)
          {
            FSharpFunc<string, FSharpFunc<string, string>> format3 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s := %s;"));
            lines.Add(FSharpFunc<string, string>.InvokeFast<string>((FSharpFunc<string, FSharpFunc<string, string>>) new global::Melronor.Codegen.VendorUserFbIr.SimpleAssignFormatter(format3), fmtSym.Invoke(os2), global::Melronor.Codegen.VendorUserFbIr.formatSymbol(fmtSym, str1)));
          }
          else
          {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> format4 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("IF %s THEN %s := %s; END_IF;"));
            lines.Add(FSharpFunc<string, string>.InvokeFast<string, string>((FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>) new global::Melronor.Codegen.VendorUserFbIr.CoilConditionalFormatter(format4), global::Melronor.Codegen.VendorUserFbIr.FormatConditions(fmtSym, enableContacts1), fmtSym.Invoke(os2), global::Melronor.Codegen.VendorUserFbIr.formatSymbol(fmtSym, str1)));
          }
        }
        else if (stmt is VendorNetStmt.VSysFunc2 vsysFunc2)
        {
          string os = vsysFunc2._outSym;
          VendorSysOp2 op2Op2 = vsysFunc2._op;
          string in2 = vsysFunc2._in2;
          string in1 = vsysFunc2._in1;
          FSharpList<Tuple<bool, string>> enableContacts = vsysFunc2._enableContacts;
          // Comparison operators get parentheses and other operators do not: with inputs A and B
          // and token t, a comparison gives (A t B) and anything else gives A t B. The expression
          // is then assigned under the same enable-contact rule as the one-input case.
          string op2 = global::Melronor.Codegen.VendorUserFbIr.stOp2Token(op2Op2);
          string opToken;
          if (global::Melronor.Codegen.VendorUserFbIr.isCompareOp2(op2Op2))
          {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> format5 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("(%s %s %s)"));
            opToken = FSharpFunc<string, string>.InvokeFast<string, string>((FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>) new global::Melronor.Codegen.VendorUserFbIr.CompareOpFormatter(format5), global::Melronor.Codegen.VendorUserFbIr.formatSymbol(fmtSym, in1), op2, global::Melronor.Codegen.VendorUserFbIr.formatSymbol(fmtSym, in2));
          }
          else
          {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> format6 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s %s %s"));
            opToken = FSharpFunc<string, string>.InvokeFast<string, string>((FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>) new global::Melronor.Codegen.VendorUserFbIr.ArithOpFormatter(format6), global::Melronor.Codegen.VendorUserFbIr.formatSymbol(fmtSym, in1), op2, global::Melronor.Codegen.VendorUserFbIr.formatSymbol(fmtSym, in2));
          }
          string op2Expr = opToken;
          if (enableContacts.TailOrNull == null)
          {
            FSharpFunc<string, FSharpFunc<string, string>> format7 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s := %s;"));
            lines.Add(FSharpFunc<string, string>.InvokeFast<string>((FSharpFunc<string, FSharpFunc<string, string>>) new global::Melronor.Codegen.VendorUserFbIr.CurriedStringStageOuter(format7), fmtSym.Invoke(os), op2Expr));
          }
          else
          {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> format8 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("IF %s THEN %s := %s; END_IF;"));
            lines.Add(FSharpFunc<string, string>.InvokeFast<string, string>((FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>) new global::Melronor.Codegen.VendorUserFbIr.CurriedStringRoot(format8), global::Melronor.Codegen.VendorUserFbIr.FormatConditions(fmtSym, enableContacts), fmtSym.Invoke(os), op2Expr));
          }
        }
        else if (stmt is VendorNetStmt.VUserFbCall call)
        {
          FSharpList<Tuple<string, FSharpOption<string>>> outBindings = call._outBindings;
          string inst = call._instName;
          FSharpList<Tuple<string, string>> inBindings = call._inBindings;
          string fbName = call._fbName;
          // The spec must exist in fbMap, since the FSharpMap indexer throws KeyNotFoundException
          // for an unknown name.
          VendorUserFbSpec fb = fbMap[fbName];
          // Input bindings become a pin-to-value map, so a repeated pin keeps its last binding.
          // Call arguments follow the order of fb.specInputs, not inBindings, with each pin
          // rendered by PinBindingFormatter against this map.
          FSharpMap<string, string> subst = MapModule.OfList<string, string>(inBindings);
          FSharpFunc<VendorPinDecl, string> fsharpFunc = new global::Melronor.Codegen.VendorUserFbIr.PinBindingFormatter(fmtSym, subst);
          FSharpList<string> xs = ListModule.Map<VendorPinDecl, string>(fsharpFunc, fb.specInputs);
          // The rewritten instance name is computed once and used both for the call and for every
          // output read that follows it.
          string os = fmtInst.Invoke(inst);
          FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s(%s);"));
          lines.Add(FSharpFunc<string, string>.InvokeFast<string>((FSharpFunc<string, FSharpFunc<string, string>>) new global::Melronor.Codegen.VendorUserFbIr.CallStatementFormatter(format), os, string.Join(", ", (IEnumerable<string>) xs)));
          for (FSharpList<Tuple<string, FSharpOption<string>>> @as = outBindings; @as.TailOrNull != null; @as = @as.TailOrNull)
          {
            Tuple<string, FSharpOption<string>> headOrDefault = @as.HeadOrDefault;
            FSharpOption<string> arg11 = headOrDefault.Item2;
            string arg10 = headOrDefault.Item1;
            // Outputs bound to None emit nothing. A bound target S on pin P yields S' := I'.P;,
            // where S' and the instance name I' are rewritten and the pin name is used as stored.
            if (arg11 != null)
            {
              string s = arg11.Value;
              FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> format1 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string>) new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s := %s.%s;"));
              lines.Add(FSharpFunc<string, string>.InvokeFast<string, string>((FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>) new global::Melronor.Codegen.VendorUserFbIr.CurriedStringHead(format1), fmtSym.Invoke(s), os, arg10));
            }
          }
        }
      }
      return SeqModule.ToList<string>((IEnumerable<string>) lines);
    }
  }
}
