/*
 * Generates PLC statements that detect 32-bit DINT overflow for an add, subtract or multiply, and
 * routes the result through a trap guard. EmitDintMathOp is the entry point: it resolves
 * measured-signal symbols for each operand, folds operations on two integer literals at compile
 * time, and otherwise picks one of the Build*Tree helpers to build a boolean tree of overflow
 * conditions. Every helper appends statements to the shared mainStmts list in call order and
 * threads the same name sets, global list and FSharpRef index counters through symbol creation. As
 * a result, the flags and temporaries a tree refers to are emitted before the tree is returned.
 */
using System;
using System.Collections.Generic;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
  public static partial class VendorUserFbIr
  {
    /// <summary>
    /// Returns a tree that holds when lOp + rOp leaves the DINT range. With one literal operand it
    /// needs a single comparison against a precomputed bound. With none, it emits sign flags and
    /// clamped temporaries so that each bound is computed without itself overflowing at run time.
    /// The constant options arrive right operand first.
    /// </summary>
    internal static VendorBoolTree BuildDintAddTree(VendorSymbolPolicy policy, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, string lOp, string rOp, FSharpOption<int> rConstOpt, FSharpOption<int> lConstOpt, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, Unit unitVar)
    {
      // Exactly one operand is a literal, and the other one, text, is compared against a bound
      // derived from the literal at compile time.
      if ((lConstOpt != null) != (rConstOpt != null))
      {
        int value = (lConstOpt != null) ? lConstOpt.Value : rConstOpt.Value;
        string text = ((lConstOpt != null) ? rOp : lOp);
        if (value == 0)
        {
          return VendorBoolTree.VBFalse;
        }
        // A positive literal can only overflow upward, when text > MaxValue - value; for value 5
        // the bound is 2147483642.
        if (value > 0)
        {
          return VendorBoolTree.NewVBAtom(true, EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.GreaterThan, "ADD_OVF", text, (int.MaxValue - value).ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }
        // A negative literal can only overflow downward, when text < MinValue - value, computed in
        // long; for value -5 the bound is -2147483643.
        return VendorBoolTree.NewVBAtom(true, EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.LessThan, "ADD_OVF", text, (-2147483648L - value).ToString(System.Globalization.CultureInfo.InvariantCulture)));
      }
      // Both operands are dynamic. These flags record the sign of rOp; zero sets neither, and
      // adding zero cannot overflow.
      string text2 = EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.GreaterThan, "ADD_RPOS", rOp, "0");
      string text3 = EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.LessThan, "ADD_RNEG", rOp, "0");
      // ADD_SPR holds rOp when it is positive and 0 otherwise, and ADD_SNR holds rOp when it is
      // negative and 0 otherwise. Writing 0 unguarded first and then moving rOp under the sign
      // flag yields the clamped value in both cases; swapping the two moves would leave the
      // temporary always 0.
      string symName = CreateTempPlcSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "ADD_SPR", "DINT");
      string symName2 = CreateTempPlcSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "ADD_SNR", "DINT");
      FSharpList<Tuple<bool, string>> empty = FSharpList<Tuple<bool, string>>.Empty;
      EmitGuardedMove(externalsUsed, mainStmts, empty, "DINT", "0", symName);
      Tuple<bool, string> head = new Tuple<bool, string>(true, text2);
      FSharpList<Tuple<bool, string>> tail = FSharpList<Tuple<bool, string>>.Empty;
      EmitGuardedMove(externalsUsed, mainStmts, FSharpList<Tuple<bool, string>>.Cons(head, tail), "DINT", rOp, symName);
      FSharpList<Tuple<bool, string>> empty2 = FSharpList<Tuple<bool, string>>.Empty;
      EmitGuardedMove(externalsUsed, mainStmts, empty2, "DINT", "0", symName2);
      Tuple<bool, string> head2 = new Tuple<bool, string>(true, text3);
      FSharpList<Tuple<bool, string>> tail2 = FSharpList<Tuple<bool, string>>.Empty;
      EmitGuardedMove(externalsUsed, mainStmts, FSharpList<Tuple<bool, string>>.Cons(head2, tail2), "DINT", rOp, symName2);
      string symName3 = CreateTempPlcSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "ADD_MAX", "DINT");
      string symName4 = CreateTempPlcSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "ADD_MIN", "DINT");
      FSharpList<Tuple<bool, string>> empty3 = FSharpList<Tuple<bool, string>>.Empty;
      // MaxValue - ADD_SPR and MinValue - ADD_SNR stay in range because each clamped operand has
      // the safe sign. Subtracting the raw rOp could itself overflow, e.g. MaxValue - (-1).
      EmitGuardedOp2(externalsUsed, mainStmts, empty3, VendorSysOp2.VSub, "DINT", "2147483647", symName, "DINT", symName3);
      FSharpList<Tuple<bool, string>> empty4 = FSharpList<Tuple<bool, string>>.Empty;
      EmitGuardedOp2(externalsUsed, mainStmts, empty4, VendorSysOp2.VSub, "DINT", "-2147483648", symName2, "DINT", symName4);
      // lOp above ADD_MAX or below ADD_MIN is the overflow test; rOp 10 gives ADD_MAX 2147483637,
      // so lOp 2147483640 trips it.
      string text4 = EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.GreaterThan, "ADD_GT", lOp, symName3);
      string text5 = EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.LessThan, "ADD_LT", lOp, symName4);
      // Each comparison is paired with the sign flag that makes its bound meaningful: upward
      // overflow needs rOp > 0, downward overflow needs rOp < 0.
      return OrTrees(vbAnd(VendorBoolTree.NewVBAtom(true, text2), VendorBoolTree.NewVBAtom(true, text4)), vbAnd(VendorBoolTree.NewVBAtom(true, text3), VendorBoolTree.NewVBAtom(true, text5)));
    }

    /// <summary>
    /// Returns a tree that holds when lOp - rOp leaves the DINT range. It uses the same literal and
    /// dynamic split as the add builder, with the bounds mirrored because subtracting a positive
    /// value moves toward MinValue.
    /// </summary>
    internal static VendorBoolTree BuildDintSubTree(VendorSymbolPolicy policy, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, string lOp, string rOp, FSharpOption<int> rConstOpt, FSharpOption<int> lConstOpt, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, Unit unitVar)
    {
      if (lConstOpt != null && rConstOpt == null)
      {
        int num = lConstOpt.Value;
        // lOp - rOp > MaxValue rearranges to rOp < l - MaxValue, and lOp - rOp < MinValue
        // rearranges to rOp > l - MinValue. Both bounds are computed in long because they can fall
        // outside int.
        long num2 = num - 2147483647L;
        long num4 = num - -2147483648L;
        VendorBoolTree pvbOpPos;
        // When a bound lies outside int, no rOp can satisfy it, so that direction is VBFalse. For
        // l = 0 the upward bound is -2147483647, which catches only rOp = MinValue, while the
        // downward bound 2147483648 exceeds MaxValue and is dropped.
        if (num2 >= -2147483648L)
          pvbOpPos = VendorBoolTree.NewVBAtom(true, EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.LessThan, "SUB_UP", rOp, ((int)num2).ToString(System.Globalization.CultureInfo.InvariantCulture)));
        else
          pvbOpPos = VendorBoolTree.VBFalse;
        VendorBoolTree vendorBoolTree;
        if (num4 <= 2147483647L)
          vendorBoolTree = VendorBoolTree.NewVBAtom(true, EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.GreaterThan, "SUB_DN", rOp, ((int)num4).ToString(System.Globalization.CultureInfo.InvariantCulture)));
        else
          vendorBoolTree = VendorBoolTree.VBFalse;
        VendorBoolTree pvbOpNeg = vendorBoolTree;
        return OrTrees(pvbOpPos, pvbOpNeg);
      }
      // Only the right operand is a literal, so overflow is checked on lOp alone.
      if (lConstOpt == null && rConstOpt != null)
      {
        int num3 = rConstOpt.Value;
        if (num3 == 0)
        {
          return VendorBoolTree.VBFalse;
        }
        // Subtracting a positive literal can only underflow, when lOp < MinValue + r; for r = 1
        // the bound is -2147483647.
        if (num3 > 0)
        {
          return VendorBoolTree.NewVBAtom(true, EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.LessThan, "SUB_OVF", lOp, ((int)(-2147483648L + num3)).ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }
        // Subtracting a negative literal can only overflow upward, when lOp > MaxValue + r; for r
        // = -1 the bound is 2147483646.
        return VendorBoolTree.NewVBAtom(true, EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.GreaterThan, "SUB_OVF", lOp, ((int)(2147483647L + num3)).ToString(System.Globalization.CultureInfo.InvariantCulture)));
      }
      // Both operands are dynamic. pvbGtPos holds the rOp > 0 flag, and symName below holds the
      // rOp < 0 flag despite its name.
      string pvbGtPos = EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.GreaterThan, "SUB_RPOS", rOp, "0");
      string symName = EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.LessThan, "SUB_RNEG", rOp, "0");
      // This uses the same reset-then-guarded-move clamping as the add builder: SUB_SPR keeps a
      // positive rOp, SUB_SNR keeps a negative one, and each is otherwise 0.
      string symName2 = CreateTempPlcSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "SUB_SPR", "DINT");
      string symName3 = CreateTempPlcSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "SUB_SNR", "DINT");
      FSharpList<Tuple<bool, string>> empty = FSharpList<Tuple<bool, string>>.Empty;
      EmitGuardedMove(externalsUsed, mainStmts, empty, "DINT", "0", symName2);
      Tuple<bool, string> head = new Tuple<bool, string>(true, pvbGtPos);
      FSharpList<Tuple<bool, string>> tail = FSharpList<Tuple<bool, string>>.Empty;
      EmitGuardedMove(externalsUsed, mainStmts, FSharpList<Tuple<bool, string>>.Cons(head, tail), "DINT", rOp, symName2);
      FSharpList<Tuple<bool, string>> empty2 = FSharpList<Tuple<bool, string>>.Empty;
      EmitGuardedMove(externalsUsed, mainStmts, empty2, "DINT", "0", symName3);
      Tuple<bool, string> head2 = new Tuple<bool, string>(true, symName);
      FSharpList<Tuple<bool, string>> tail2 = FSharpList<Tuple<bool, string>>.Empty;
      EmitGuardedMove(externalsUsed, mainStmts, FSharpList<Tuple<bool, string>>.Cons(head2, tail2), "DINT", rOp, symName3);
      string symName4 = CreateTempPlcSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "SUB_MAX", "DINT");
      string symName5 = CreateTempPlcSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "SUB_MIN", "DINT");
      FSharpList<Tuple<bool, string>> empty3 = FSharpList<Tuple<bool, string>>.Empty;
      // The bounds use addition here: SUB_MAX = MaxValue + SUB_SNR and SUB_MIN = MinValue +
      // SUB_SPR. Both stay in range because each added term has the opposite sign of its constant.
      EmitGuardedOp2(externalsUsed, mainStmts, empty3, VendorSysOp2.VAdd, "DINT", "2147483647", symName3, "DINT", symName4);
      FSharpList<Tuple<bool, string>> empty4 = FSharpList<Tuple<bool, string>>.Empty;
      EmitGuardedOp2(externalsUsed, mainStmts, empty4, VendorSysOp2.VAdd, "DINT", "-2147483648", symName2, "DINT", symName5);
      string text = EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.GreaterThan, "SUB_GT", lOp, symName4);
      string text2 = EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.LessThan, "SUB_LT", lOp, symName5);
      // A negative rOp can push lOp - rOp above MaxValue, so it pairs with the SUB_GT test, while
      // a positive rOp pairs with SUB_LT. For rOp = -5, SUB_MAX is 2147483642, so lOp 2147483643
      // overflows.
      return OrTrees(vbAnd(VendorBoolTree.NewVBAtom(true, symName), VendorBoolTree.NewVBAtom(true, text)), vbAnd(VendorBoolTree.NewVBAtom(true, pvbGtPos), VendorBoolTree.NewVBAtom(true, text2)));
    }

    /// <summary>
    /// Returns a tree that holds when c * dynOp leaves the DINT range. c must not be 0, which would
    /// divide by zero below; EmitDintMathOp passes only values other than 0 and 1.
    /// </summary>
    internal static VendorBoolTree BuildDintMulByConstTree(VendorSymbolPolicy policy, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, int c, string dynOp, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, Unit unitVar)
    {
      // Multiplying by -1 fails only for MinValue, whose negation has no DINT value.
      if (c == -1)
      {
        return VendorBoolTree.NewVBAtom(true, EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.Equal, "MUL_MIN", dynOp, "-2147483648"));
      }
      string text;
      string text2;
      // A product with MinValue fits only when dynOp is 0 or 1, so the tree requires dynOp to
      // differ from both.
      if (c == int.MinValue)
      {
        text = EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.NotEqual, "MUL_NE0", dynOp, "0");
        text2 = EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.NotEqual, "MUL_NE1", dynOp, "1");
        return vbAnd(VendorBoolTree.NewVBAtom(true, text), VendorBoolTree.NewVBAtom(true, text2));
      }
      // For negative c other than -1 and MinValue the sign flips, so a large positive dynOp
      // overflows downward and a large negative one overflows upward. The division runs in long
      // and truncates toward zero; for c = -2 the bounds are dynOp > 1073741824 and dynOp <
      // -1073741823.
      if (c <= 1)
      {
        text = EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.GreaterThan, "MUL_HI", dynOp, ((int)(-2147483648L / (long)c)).ToString(System.Globalization.CultureInfo.InvariantCulture));
        text2 = EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.LessThan, "MUL_LO", dynOp, ((int)(2147483647L / (long)c)).ToString(System.Globalization.CultureInfo.InvariantCulture));
        return OrTrees(VendorBoolTree.NewVBAtom(true, text), VendorBoolTree.NewVBAtom(true, text2));
      }
      // For positive c, overflow occurs when dynOp > MaxValue / c or dynOp < MinValue / c. For c =
      // 3 the bounds are 715827882 and -715827882, so 715827883 * 3 = 2147483649 trips the first.
      text = EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.GreaterThan, "MUL_HI", dynOp, (int.MaxValue / c).ToString(System.Globalization.CultureInfo.InvariantCulture));
      text2 = EmitComparisonCheck(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, VendorSysOp2.LessThan, "MUL_LO", dynOp, (int.MinValue / c).ToString(System.Globalization.CultureInfo.InvariantCulture));
      return OrTrees(VendorBoolTree.NewVBAtom(true, text), VendorBoolTree.NewVBAtom(true, text2));
    }

    /// <summary>
    /// Emits the overflow check and the guarded result for one DINT operation that writes outSym.
    /// Any op that is neither VAdd nor VSub is treated as multiplication. The chosen overflow tree,
    /// the combined measured gate and a closure for the result are handed to EmitMathTrapGuard
    /// together with the trap counters and bucket.
    /// </summary>
    internal static void EmitDintMathOp(VendorSymbolPolicy policy, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, string> tokValSymToMeasSym, List<VendorBoolTree> b1ImmediateFaultTerms, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, VendorSysOp2 op, string lOp, string rOp, string outSym)
    {
      FSharpOption<string> fSharpOption;
      string value;
      FSharpOption<string> some;
      // An operand found in tokValSymToMeasSym maps to a measured symbol. Each symbol found is
      // recorded as an external, and both options are merged into one gate.
      if (tokValSymToMeasSym.TryGetValue(lOp, out value))
      {
        some = FSharpOption<string>.Some(value);
        FSharpOption<string> fSharpOption2 = some;
        fSharpOption = fSharpOption2;
      }
      else
      {
        fSharpOption = null;
      }
      value = null;
      FSharpOption<string> fSharpOption3;
      string value2;
      FSharpOption<string> some2;
      if (tokValSymToMeasSym.TryGetValue(rOp, out value2))
      {
        some2 = FSharpOption<string>.Some(value2);
        fSharpOption3 = some2;
      }
      else
      {
        fSharpOption3 = null;
      }
      FSharpOption<string> fSharpOption4 = fSharpOption3;
      if (fSharpOption != null)
      {
        FSharpOption<string> fSharpOption5 = fSharpOption;
        RecordExternalSymbol(externalsUsed, fSharpOption5.Value);
      }
      if (fSharpOption4 != null)
      {
        FSharpOption<string> fSharpOption5 = fSharpOption4;
        RecordExternalSymbol(externalsUsed, fSharpOption5.Value);
      }
      FSharpOption<string> fSharpOption6 = CombineMeasuredGate(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, fSharpOption, fSharpOption4);
      // Literal parsing decides between compile-time folding, a single bound check and a fully
      // dynamic check.
      FSharpOption<int> fSharpOption7 = TryParseIntLiteral(lOp);
      FSharpOption<int> fSharpOption8 = TryParseIntLiteral(rOp);
      if (fSharpOption7 != null)
      {
        FSharpOption<int> fSharpOption9 = fSharpOption7;
        if (fSharpOption8 != null)
        {
          FSharpOption<int> fSharpOption10 = fSharpOption8;
          int value3 = fSharpOption10.Value;
          int value4 = fSharpOption9.Value;
          long num;
          // With two literals, the result is computed in long so the range test sees the true
          // value; 2147483647 + 1 gives 2147483648.
          if (op.IsVAdd)
            num = (long)value4 + (long)value3;
          else if (op.IsVSub)
            num = (long)value4 - (long)value3;
          else
            num = (long)value4 * (long)value3;
          long num2 = num;
          // When the value is in range, the overflow condition is VBFalse and the closure assigns
          // the folded value. When it is out of range, the condition is VBTrue and the overflow
          // closure is used instead.
          if (num2 >= -2147483648L && num2 <= 2147483647L)
          {
            EmitMathTrapGuard(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, tokValSymToMeasSym, b1ImmediateFaultTerms, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, totalMathTrapCount, activeTrapBucketOpt, VendorBoolTree.VBFalse, fSharpOption6, outSym, new Int64LiteralAssignClosure(externalsUsed, mainStmts, outSym, num2));
            return;
          }
          EmitMathTrapGuard(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, tokValSymToMeasSym, b1ImmediateFaultTerms, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, totalMathTrapCount, activeTrapBucketOpt, VendorBoolTree.VBTrue, fSharpOption6, outSym, new OverflowTrapClosure(externalsUsed, mainStmts, outSym));
          return;
        }
      }
      // The constant options are passed right operand first to match the builder parameters.
      FSharpOption<int> fSharpOption13 = fSharpOption8;
      FSharpOption<int> fSharpOption14 = fSharpOption7;
      VendorBoolTree pvbTerm;
      if (op.IsVAdd)
      {
        pvbTerm = BuildDintAddTree(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, lOp, rOp, fSharpOption13, fSharpOption14, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, null);
      }
      else if (op.IsVSub)
      {
        pvbTerm = BuildDintSubTree(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, lOp, rOp, fSharpOption13, fSharpOption14, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, null);
      }
      else if ((fSharpOption14 != null) != (fSharpOption13 != null))
      {
        // Exactly one multiplication operand is a literal, and symName is the other, dynamic
        // operand.
        int value3 = (fSharpOption14 != null) ? fSharpOption14.Value : fSharpOption13.Value;
        string symName = (fSharpOption14 == null) ? lOp : rOp;
        // Multiplying by 0 or 1 cannot overflow, and keeping these values here also keeps them out
        // of the division-based bounds in BuildDintMulByConstTree.
        if (value3 == 0 || value3 == 1)
        {
          pvbTerm = VendorBoolTree.VBFalse;
        }
        else
        {
          pvbTerm = BuildDintMulByConstTree(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, value3, symName, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, null);
        }
      }
      else
      {
        // Neither multiplication operand is a literal.
        pvbTerm = BuildDintGenericOverflowTree(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, lOp, rOp, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, null);
      }
      // ArithmeticTrapClosure receives op and both operands along with outSym, unlike the literal
      // paths, whose closures carry only the folded value or the output symbol.
      EmitMathTrapGuard(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, tokValSymToMeasSym, b1ImmediateFaultTerms, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, totalMathTrapCount, activeTrapBucketOpt, pvbTerm, fSharpOption6, outSym, new ArithmeticTrapClosure(externalsUsed, mainStmts, op, lOp, rOp, outSym));
    }
  }
}
