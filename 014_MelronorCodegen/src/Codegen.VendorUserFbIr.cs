/*
 * Emits PLC statements for one binary arithmetic operation so that a zero divisor, and for DINT
 * the minimum-value-divided-by-minus-one case, writes 0 to the output and sets a trap flag instead
 * of running the op. EmitGuardedArithmetic emits a plain op when the right operand is a safe
 * literal. Otherwise it builds BOOL check symbols, combines them into a numbered MATH_ERR trap
 * flag, registers that flag, and writes outSym through guarded moves followed by a guarded op.
 * Measurement symbols tracked per operand in tokValSymToMeasSym are recorded as externals, gate
 * the trap and the op, and are propagated to outSym. The FSharpRef counters and shared collections
 * are mutated by every helper call, so call order fixes temp and trap numbering.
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
    /// An exact ordinal match of dt with "DINT" selects the integer path, and every other value,
    /// including "dint", takes the REAL path. lOp and rOp are operand texts that may be numeric
    /// literals or symbol names.
    /// </summary>
    internal static void EmitGuardedArithmetic(global::Melronor.Codegen.VendorSymbolPolicy policy, bool isXgiReadable, global::System.Collections.Generic.HashSet<string> usedNames, global::System.Collections.Generic.List<global::Melronor.Codegen.VendorGlobalSym> globals, global::System.Collections.Generic.HashSet<string> externalsUsed, global::System.Collections.Generic.List<global::Melronor.Codegen.VendorNetStmt> mainStmts, global::System.Collections.Generic.Dictionary<string, string> tokValSymToMeasSym, global::System.Collections.Generic.List<global::Melronor.Codegen.VendorBoolTree> b1ImmediateFaultTerms, global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx, global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx, global::Microsoft.FSharp.Core.FSharpRef<int> scratchIdx, global::Microsoft.FSharp.Core.FSharpRef<int> totalMathTrapCount, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::System.Collections.Generic.List<string>>> activeTrapBucketOpt, global::Melronor.Codegen.VendorSysOp2 op, string dt, string lOp, string rOp, string outSym)
    {
      global::Microsoft.FSharp.Core.CompilerServices.ListCollector<VendorBoolTree> overflowTerms = default;
      string sym;
      global::Microsoft.FSharp.Core.FSharpOption<string> rightMeasLookup;
      // A missing key yields null, which is how the F# None option is represented, so later null
      // checks mean "operand has no measurement symbol".
      if (tokValSymToMeasSym.TryGetValue(rOp, out sym))
        rightMeasLookup = global::Microsoft.FSharp.Core.FSharpOption<string>.Some((string)sym);
      else
        rightMeasLookup = null;
      FSharpOption<string> rightMeas =
          rightMeasLookup;
      sym = null;
      global::Microsoft.FSharp.Core.FSharpOption<string> leftMeasLookup;
      if (tokValSymToMeasSym.TryGetValue(lOp, out sym))
        leftMeasLookup = (global::Microsoft.FSharp.Core.FSharpOption<string>)global::Microsoft.FSharp.Core.FSharpOption<string>.Some((string)sym);
      else
        leftMeasLookup = null;
      FSharpOption<string> leftMeas = leftMeasLookup;
      FSharpOption<string> optSym;
      FSharpOption<string> present;
      // Both operands' measurement symbols are recorded as used externals before any gate that
      // references them is emitted.
      if (rightMeas != null)
      {
        optSym = rightMeas;
        RecordExternalSymbol(externalsUsed, optSym.Value);
      }
      if (leftMeas != null)
      {
        optSym = leftMeas;
        RecordExternalSymbol(externalsUsed, optSym.Value);
      }
      // If a combined gate comes back it is stored for outSym, so later operations that read
      // outSym inherit it as their measurement. If none comes back, any entry already held for
      // outSym stays unchanged.
      optSym = CombineMeasuredGate(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, leftMeas, rightMeas);
      if (optSym != null)
      {
        present = optSym;
        tokValSymToMeasSym[outSym] = present.Value;
      }
      if (string.Equals(dt, "DINT"))
      {
        int rightInt = 0;
        // NumberStyles.Integer with the invariant culture accepts text such as " -1" or "+7" but
        // not "1.0", so decimal text counts as a non-literal and gets the full runtime checks.
        bool rightIsInt = int.TryParse(rOp, global::System.Globalization.NumberStyles.Integer, (global::System.IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture, out rightInt);
        VendorSysOp2 modOp = VendorSysOp2.VMod;
        // MOD by a literal -1 is always 0, so a single unconditional move replaces the op and no
        // trap is created. Any other integer literal other than 0 or -1 cannot trap, so the op is
        // emitted unguarded.
        if (op.Equals(modOp, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer) && rightIsInt && rightInt == -1)
          EmitGuardedMove(externalsUsed, mainStmts, FSharpList<global::System.Tuple<bool, string>>.Empty, "DINT", "0", outSym);
        else if (rightIsInt && rightInt != 0 && rightInt != -1)
          EmitGuardedOp2(externalsUsed, mainStmts, FSharpList<global::System.Tuple<bool, string>>.Empty, op, dt, lOp, rOp, dt, outSym);
        else
        {
          // Reached when rOp is not an integer literal, is literal 0, or is literal -1 with a
          // non-MOD op.
          string checkSym;
          sym = CreateTempPlcSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "DIV_ZERO_CHK", "BOOL");
          // The zero check is emitted even for a literal divisor, for example comparing "-1" with
          // "0", so the trap tree always has an atom to test.
          EmitGuardedOp2(externalsUsed, mainStmts, FSharpList<global::System.Tuple<bool, string>>.Empty, VendorSysOp2.Equal, "DINT", rOp, "0", "BOOL", sym);
          VendorBoolTree zeroGate;
          // With a measurement symbol, the zero trap fires only while that symbol is true as well
          // as the divisor being 0.
          if (rightMeas != null)
          {
            optSym = rightMeas;
            checkSym = optSym.Value;
            zeroGate = vbAnd(VendorBoolTree.NewVBAtom(true, checkSym), VendorBoolTree.NewVBAtom(true, sym));
          }
          else
            zeroGate = (VendorBoolTree)VendorBoolTree.NewVBAtom(true, sym);
          VendorBoolTree trapTree = zeroGate;
          modOp = VendorSysOp2.VMod;
          FSharpOption<string> modNegOneLookup;
          // MOD by a runtime -1 gets its own check. It is kept out of the trap tree and is used
          // only to force 0 and skip the op, so it never raises MATH_ERR.
          if (op.Equals(modOp, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer) && !rightIsInt)
          {
            checkSym = CreateTempPlcSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "MOD_NEG1_CHK", "BOOL");
            EmitGuardedOp2(externalsUsed, mainStmts, FSharpList<global::System.Tuple<bool, string>>.Empty, VendorSysOp2.Equal, "DINT", rOp, "-1", "BOOL", checkSym);
            modNegOneLookup = (global::Microsoft.FSharp.Core.FSharpOption<string>)FSharpOption<string>.Some(checkSym);
          }
          else
            modNegOneLookup = null;
          optSym = modNegOneLookup;
          modOp = VendorSysOp2.VMod;
          // Non-MOD ops get an overflow check unless the divisor is literal 0, a case the zero
          // check alone already covers. Example: lOp "TOK_A" and rOp "TOK_B" with no measurements
          // give trap = DIV_ZERO_CHK OR (DIV_MIN_CHK AND DIV_NEG1_CHK).
          if (!op.Equals(modOp, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer) && !(rightIsInt && rightInt == 0))
          {
            checkSym = CreateTempPlcSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "DIV_MIN_CHK", "BOOL");
            string negOneSym = CreateTempPlcSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "DIV_NEG1_CHK", "BOOL");
            EmitGuardedOp2(externalsUsed, mainStmts, FSharpList<global::System.Tuple<bool, string>>.Empty, VendorSysOp2.Equal, "DINT", lOp, DintMinLiteral, "BOOL", checkSym);
            EmitGuardedOp2(externalsUsed, mainStmts, FSharpList<global::System.Tuple<bool, string>>.Empty, VendorSysOp2.Equal, "DINT", rOp, "-1", "BOOL", negOneSym);
            VendorBoolTree baseTree = trapTree;
            AndTreeReduce andReduce = AndTreeReduce.Instance;
            VendorBoolTree trueTree = VendorBoolTree.VBTrue;
            // Measurement atoms are added before the two checks, so the overflow condition also
            // requires every present measurement to be true.
            if (leftMeas != null)
            {
              present = leftMeas;
              string leftMeasSym = present.Value;
              overflowTerms.Add(VendorBoolTree.NewVBAtom(true, leftMeasSym));
            }
            if (rightMeas != null)
            {
              present = rightMeas;
              string rightMeasSym = present.Value;
              overflowTerms.Add(VendorBoolTree.NewVBAtom(true, rightMeasSym));
            }
            overflowTerms.Add(VendorBoolTree.NewVBAtom(true, checkSym));
            overflowTerms.Add(VendorBoolTree.NewVBAtom(true, negOneSym));
            // Folding from VBTrue ANDs the collected terms in order. With no measurements this is
            // true AND DIV_MIN_CHK AND DIV_NEG1_CHK.
            VendorBoolTree overflowTree = ListModule.Fold<VendorBoolTree, VendorBoolTree>((FSharpFunc<VendorBoolTree, FSharpFunc<VendorBoolTree, VendorBoolTree>>)andReduce, trueTree, overflowTerms.Close());
            trapTree = OrTrees(baseTree, overflowTree);
          }
          VendorBoolTree trapCondition = trapTree;
          // The counter is shared across calls, so the first trap emitted overall is named from
          // "MATH_ERR_1", the next from 2, and so on.
          totalMathTrapCount.contents = totalMathTrapCount.contents + 1;
          // The trap flag is a global BOOL with initial value FALSE, while the earlier check
          // symbols are temporaries.
          checkSym = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>((PrintfFormat<FSharpFunc<int, string>, Microsoft.FSharp.Core.Unit, string, string>)new PrintfFormat<FSharpFunc<int, string>, Microsoft.FSharp.Core.Unit, string, string, int>("MATH_ERR_%d")).Invoke(totalMathTrapCount.contents), "BOOL", "FALSE", null, "Hardware Math Trap Guard", false, "RO", "INTERNAL", false);
          EmitBoolTreeToTarget(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, trapCondition, checkSym);
          // Registration adds the flag to the immediate-fault terms and to whatever trap bucket is
          // currently active.
          RegisterMathTrap(b1ImmediateFaultTerms, activeTrapBucketOpt, checkSym);
          // Each zeroing move precedes the op. The op's guards exclude every condition that zeroed
          // outSym, so the op never runs in a state where a zeroing move ran.
          EmitGuardedMove(externalsUsed, mainStmts, FSharpList<global::System.Tuple<bool, string>>.Cons(new(true, checkSym), FSharpList<global::System.Tuple<bool, string>>.Empty), "DINT", "0", outSym);
          if (optSym != null)
          {
            present = optSym;
            string modSym = present.Value;
            EmitGuardedMove(externalsUsed, mainStmts, FSharpList<global::System.Tuple<bool, string>>.Cons(new(true, modSym), FSharpList<global::System.Tuple<bool, string>>.Empty), "DINT", "0", outSym);
          }
          FSharpList<global::System.Tuple<bool, string>> guardLookup;
          if (optSym != null)
          {
            present = optSym;
            string modSym = present.Value;
            // Guard tuples with false require the symbol to be off, so the op needs the trap flag
            // off and, for MOD, the runtime -1 check off.
            guardLookup = FSharpList<global::System.Tuple<bool, string>>.Cons(new(false, checkSym), FSharpList<global::System.Tuple<bool, string>>.Cons(new(false, modSym), FSharpList<global::System.Tuple<bool, string>>.Empty));
          }
          else
            guardLookup = FSharpList<global::System.Tuple<bool, string>>.Cons(new(false, checkSym), FSharpList<global::System.Tuple<bool, string>>.Empty);
          FSharpList<global::System.Tuple<bool, string>> guards = guardLookup;
          // A false measurement symbol forces 0 and blocks the op, because guards plus (true,
          // rightMeasSym) require it to be on.
          if (rightMeas != null)
          {
            present = rightMeas;
            string rightMeasSym = present.Value;
            EmitGuardedMove(externalsUsed, mainStmts, FSharpList<global::System.Tuple<bool, string>>.Cons(new(false, rightMeasSym), FSharpList<global::System.Tuple<bool, string>>.Empty), "DINT", "0", outSym);
            EmitGuardedOp2(externalsUsed, mainStmts, global::Microsoft.FSharp.Core.Operators.op_Append(guards, FSharpList<global::System.Tuple<bool, string>>.Cons(new(true, rightMeasSym), FSharpList<global::System.Tuple<bool, string>>.Empty)), op, "DINT", lOp, rOp, "DINT", outSym);
          }
          else
            EmitGuardedOp2(externalsUsed, mainStmts, guards, op, "DINT", lOp, rOp, "DINT", outSym);
        }
      }
      else
      {
        float rightReal = 0;
        // NumberStyles.Float accepts forms such as "1e3", "NaN" and "Infinity" under the invariant
        // culture.
        bool rightIsReal = float.TryParse(rOp, global::System.Globalization.NumberStyles.Float, (global::System.IFormatProvider)global::System.Globalization.CultureInfo.InvariantCulture, out rightReal);
        bool isNonZero;
        // Both comparisons are false for NaN, so NaN and 0.0 give isNonZero false, while
        // infinities count as non-zero.
        if (rightIsReal)
        {
          if (rightReal < 0)
            isNonZero = true;
          else
            isNonZero = rightReal > 0;
        }
        else
          isNonZero = false;
        // A finite or infinite non-zero literal divisor cannot hit the zero case, so the op is
        // emitted unguarded.
        if (rightIsReal && !float.IsNaN(rightReal) && isNonZero)
        {
          EmitGuardedOp2(externalsUsed, mainStmts, FSharpList<global::System.Tuple<bool, string>>.Empty, op, "REAL", lOp, rOp, "REAL", outSym);
        }
        else
        {
          sym = CreateTempPlcSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "DIV_LT0_CHK", "BOOL");
          string gtZeroSym = CreateTempPlcSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "DIV_GT0_CHK", "BOOL");
          EmitGuardedOp2(externalsUsed, mainStmts, FSharpList<global::System.Tuple<bool, string>>.Empty, VendorSysOp2.LessThan, "REAL", rOp, "0.0", "BOOL", sym);
          EmitGuardedOp2(externalsUsed, mainStmts, FSharpList<global::System.Tuple<bool, string>>.Empty, VendorSysOp2.GreaterThan, "REAL", rOp, "0.0", "BOOL", gtZeroSym);
          // The atoms carry the false flag, so the gate requires both comparisons to be off. That
          // holds when rOp is 0.0, -0.0 or NaN, since NaN compares false both ways.
          VendorBoolTree zeroGate = vbAnd(VendorBoolTree.NewVBAtom(false, sym), VendorBoolTree.NewVBAtom(false, gtZeroSym));
          VendorBoolTree trapLookup;
          string trapSym;
          // Unlike the DINT path, the REAL trap with a measurement fires only when that
          // measurement is true and the divisor is zero or NaN.
          if (rightMeas != null)
          {
            present = rightMeas;
            trapSym = present.Value;
            trapLookup = vbAnd(VendorBoolTree.NewVBAtom(true, trapSym), zeroGate);
          }
          else
            trapLookup = (VendorBoolTree)zeroGate;
          VendorBoolTree trapCondition = trapLookup;
          totalMathTrapCount.contents = totalMathTrapCount.contents + 1;
          trapSym = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>((PrintfFormat<FSharpFunc<int, string>, Microsoft.FSharp.Core.Unit, string, string>)new PrintfFormat<FSharpFunc<int, string>, Microsoft.FSharp.Core.Unit, string, string, int>("MATH_ERR_%d")).Invoke(totalMathTrapCount.contents), "BOOL", "FALSE", null, "Hardware REAL Div0/NaN Guard", false, "RO", "INTERNAL", false);
          EmitBoolTreeToTarget(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, trapCondition, trapSym);
          RegisterMathTrap(b1ImmediateFaultTerms, activeTrapBucketOpt, trapSym);
          // As on the DINT path, outSym is zeroed when the trap is set or the measurement is
          // false, and the op runs only when neither holds.
          EmitGuardedMove(externalsUsed, mainStmts, FSharpList<global::System.Tuple<bool, string>>.Cons(new(true, trapSym), FSharpList<global::System.Tuple<bool, string>>.Empty), "REAL", "0.0", outSym);
          if (rightMeas != null)
          {
            present = rightMeas;
            string rightMeasSym = present.Value;
            EmitGuardedMove(externalsUsed, mainStmts, FSharpList<global::System.Tuple<bool, string>>.Cons(new(false, rightMeasSym), FSharpList<global::System.Tuple<bool, string>>.Empty), "REAL", "0.0", outSym);
            EmitGuardedOp2(externalsUsed, mainStmts, FSharpList<global::System.Tuple<bool, string>>.Cons(new(false, trapSym), FSharpList<global::System.Tuple<bool, string>>.Cons(new(true, rightMeasSym), FSharpList<global::System.Tuple<bool, string>>.Empty)), op, "REAL", lOp, rOp, "REAL", outSym);
          }
          else
            EmitGuardedOp2(externalsUsed, mainStmts, FSharpList<global::System.Tuple<bool, string>>.Cons(new(false, trapSym), FSharpList<global::System.Tuple<bool, string>>.Empty), op, "REAL", lOp, rOp, "REAL", outSym);
        }
      }
    }

    internal static string ToSymbolSlug(string opnd)
      {
        // A leading "-" becomes "M", so "-3" gives "M3". Only the exact text "0.0" becomes "0", so
        // "-0.0" becomes "M0.0".
        string normalized = opnd.StartsWith("-", global::System.StringComparison.Ordinal) ? ("M" + opnd.Substring(1)) : (string.Equals(opnd, "0.0") ? "0" : opnd);
        string text;
        // At most one prefix is stripped, tested in this order. Because the minus sign was
        // rewritten first, "-TOK_X" becomes "MTOK_X" and keeps its prefix.
        if (((string)normalized).StartsWith("SNAP_", global::System.StringComparison.Ordinal))
          text = ((string)normalized).Substring(5);
        else if (((string)normalized).StartsWith("CONST_", global::System.StringComparison.Ordinal))
          text = ((string)normalized).Substring(6);
        else if (((string)normalized).StartsWith("INPUT_", global::System.StringComparison.Ordinal))
          text = ((string)normalized).Substring(6);
        else if (((string)normalized).StartsWith("TOK_", global::System.StringComparison.Ordinal))
          text = ((string)normalized).Substring(4);
        else
          text = normalized;
        string stripped = text;
        // The stripped text is cleaned first and then compacted with a limit argument of 12.
        return compactReadableSlug(12, cleanXgiReadableSlug(stripped));
      }

      /// <summary>
      /// Returns whether value occurs in the list, using ordinal string equality, so a null value
      /// matches a null element. context is passed along unchanged and never affects the result.
      /// </summary>
      internal static bool ContainsValue2<TContext>(string value, TContext context, FSharpList<string> xs1)
      {
        while (true)
        {
          // A node with a null tail is the empty-list terminator, so reaching it means no element
          // matched. An empty list returns false at once.
          if (xs1.TailOrNull == null)
            return false;
          FSharpList<string> current = xs1;
          FSharpList<string> tail = current.TailOrNull;
          string head = current.HeadOrDefault;
          if (string.Equals(value, head))
            break;
          // The loop rebinds the parameters in place of recursing, so long lists use no extra
          // stack.
          string sameValue = value;
          TContext sameContext = context;
          xs1 = tail;
          context = sameContext;
          value = sameValue;
        }
        return true;
      }
  }
}
