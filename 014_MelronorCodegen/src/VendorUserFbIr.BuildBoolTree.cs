/*
 * Translates a guard expression tree into a VendorBoolTree by recursing over its cases, lowering
 * numeric operands to code strings through LowerExpression and turning comparisons into trees
 * through LowerComparison. The many collections and FSharpRef counters passed in are shared
 * context: declared globals, statements appended to mainStmts and the edge cache in edgeMemMap all
 * accumulate across the whole recursion, so every nested call has to receive the same instances.
 * Edge expressions are the case here that declares globals and emits statements directly.
 * ResolveTokenAtom separately maps a token field name to a measurement symbol atom, preferring a
 * per-work override when one is active.
 */
#pragma warning disable 1182

namespace Melronor.Codegen {
  using System;
  using Microsoft.FSharp.Core;

  public static partial class VendorUserFbIr {
    /// <summary>
    /// Only boolean-valued expressions produce a tree. A non-boolean literal, a unary operator
    /// other than the three NOT spellings, or any expression case not listed in the switch reaches
    /// the INVALID_BOOL_EXPR throw at the end.
    /// </summary>
    internal static global::Melronor.Codegen.VendorBoolTree BuildBoolTree(global::Melronor.Codegen.VendorSymbolPolicy policy, bool enforceVendorNumericProfile, global::Melronor.Ir.ControlProjectIr ir, bool isXgiReadable, global::Melronor.Ir.IoBindingPlanV2 ioPlan, global::System.Collections.Generic.HashSet<string> usedNames, global::System.Collections.Generic.List<global::Melronor.Codegen.VendorGlobalSym> globals, global::System.Collections.Generic.HashSet<string> externalsUsed, global::System.Collections.Generic.List<global::Melronor.Codegen.VendorNetStmt> mainStmts, global::System.Collections.Generic.Dictionary<string, global::System.Tuple<global::Melronor.Ir.ScalarKind, string>> productFieldsByName, global::System.Collections.Generic.Dictionary<string, string> tokMeasByName, global::System.Collections.Generic.HashSet<string> notApplicableOrUnmeasuredFields, global::System.Collections.Generic.Dictionary<string, string> tokValSymToMeasSym, global::System.Collections.Generic.Dictionary<string, string> wFinishSnap, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.VendorUserFbIr.SymRefEntry> allEntries, global::System.Collections.Generic.Dictionary<global::System.Tuple<bool, string>, global::System.Tuple<string, global::Melronor.Ir.ScalarKind>> obsArrCache, global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, string> cmdEffTokByWorkField, global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, string> effTokByWorkField, global::System.Collections.Generic.List<global::Melronor.Codegen.VendorBoolTree> b1ImmediateFaultTerms, global::System.Collections.Generic.Dictionary<string, string> edgeMemMap, global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx, global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx, global::Microsoft.FSharp.Core.FSharpRef<int> scratchIdx, global::Microsoft.FSharp.Core.FSharpRef<bool> snap16Emitted, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<string>> currentTokenWorkIdOpt, global::Microsoft.FSharp.Core.FSharpRef<bool> useCmdTokenView, global::Microsoft.FSharp.Core.FSharpRef<int> totalMathTrapCount, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<global::System.Collections.Generic.List<string>>> activeTrapBucketOpt, string scope, global::Melronor.Core.GuardExpressions.Expr expr) {
      // Recurses with identical context, so nested edges share one cache and all counters keep
      // advancing across sub-expressions.
      global::Melronor.Codegen.VendorBoolTree Sub(global::Melronor.Core.GuardExpressions.Expr operand) =>
        BuildBoolTree(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, operand);

      // Returns the operand's code string together with its scalar kind; callers use the kind to
      // choose the PLC type for a comparison.
      global::System.Tuple<string, global::Melronor.Ir.ScalarKind> Lower(global::Melronor.Core.GuardExpressions.Expr operand) =>
        LowerExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, operand);

      // Builds a comparison tree from code strings that are already lowered, passing null in the
      // slot just before op.
      global::Melronor.Codegen.VendorBoolTree Compare(string op, string plcType, string leftCode, string rightCode) =>
        LowerComparison(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, null, op, plcType, leftCode, rightCode);

      // Resolves a reference through its text form and returns the symbol name with its scalar
      // kind.
      global::System.Tuple<string, global::Melronor.Ir.ScalarKind> Resolve(global::Melronor.Core.GuardExpressions.Reference reference) =>
        ResolveSymbolRef(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, scope, global::Melronor.Core.GuardExpressions.referenceText(reference));

      switch (expr) {
        case global::Melronor.Core.GuardExpressions.Expr.Literal literal: {
            if (literal.Item2 is global::Melronor.Core.GuardExpressions.Value.Boolean boolean) {
              if (boolean.Item) {
                return global::Melronor.Codegen.VendorBoolTree.VBTrue;
              }
              else {
                return global::Melronor.Codegen.VendorBoolTree.VBFalse;
              }
            }
            // Leaves the switch, so a numeric or other non-boolean literal ends in the
            // INVALID_BOOL_EXPR throw.
            break;
          }
        case global::Melronor.Core.GuardExpressions.Expr.Ref reference: {
            // Only the resolved symbol name is used here; its kind is ignored, so a non-boolean
            // reference still becomes a plain atom.
            var symbol = Resolve(reference.Item).Item1;
            RecordExternalSymbol(externalsUsed, symbol);
            return global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, symbol);
          }
        case global::Melronor.Core.GuardExpressions.Expr.Unary unary: {
            // The spellings are matched case-sensitively, so any other unary operator breaks out
            // to the final throw.
            if (global::System.String.Equals(unary.Item2, "not") || global::System.String.Equals(unary.Item2, "!") || global::System.String.Equals(unary.Item2, "NOT")) {
              return vbNot(Sub(unary.Item3));
            }
            break;
          }
        case global::Melronor.Core.GuardExpressions.Expr.Edge edge: {
            var edgeKind = edge.Item2;
            var boundaryTree = Sub(edge.Item3);
            // The kind is lowercased, so "Rise" and "rise" over the same boundary text share one
            // key, for example "rise:" followed by the rendered boundary tree.
            var edgeKey = edgeKind.ToLowerInvariant() + ":" + stBoolExprWith(global::Melronor.Codegen.VendorUserFbIr.AtomRenderers.Instance, boundaryTree);
            string existingPulse;
            // A repeated edge over the same boundary reuses the existing pulse and declares
            // nothing new.
            if (edgeMemMap.TryGetValue(edgeKey, out existingPulse)) {
              return global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, existingPulse);
            }
            // The map only grows at the end of this branch, so indices run consecutively; with two
            // edges already cached, this one asks for EDGE_PREV_3 and EDGE_PULSE_3.
            var index = edgeMemMap.Count + 1;
            // From here on the name DeclareGlobalSymbol returns is used, not the formatted
            // request.
            var prevVar = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<int, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<int, string>, global::Microsoft.FSharp.Core.Unit, string, string, int>("EDGE_PREV_%d")).Invoke(index), "BOOL", "FALSE", null, "Edge Previous Memory", false, "RO", "INTERNAL", false);
            var prevPulse = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<int, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<int, string>, global::Microsoft.FSharp.Core.Unit, string, string, int>("EDGE_PULSE_%d")).Invoke(index), "BOOL", "FALSE", null, "Edge Pulse", false, "RO", "INTERNAL", false);
            global::Melronor.Codegen.VendorBoolTree target;
            // Only "rise" (any case) takes this branch; every other edge kind is built as the
            // falling form.
            if (edgeKind.Equals("rise", global::System.StringComparison.OrdinalIgnoreCase)) {
              // The rising form pairs the current value with the previous-memory atom flagged
              // false, while the falling form pairs the negated current value with the atom
              // flagged true.
              target = vbAnd(boundaryTree, global::Melronor.Codegen.VendorBoolTree.NewVBAtom(false, prevVar));
            }
            else {
              target = vbAnd(vbNot(boundaryTree), global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, prevVar));
            }
            // The pulse is written before the previous memory is updated, so it still compares
            // against the last stored value; writing prevVar first would make both sides equal and
            // the pulse could never fire.
            EmitBoolTreeToTarget(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, target, prevPulse);
            EmitBoolTreeToTarget(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, boundaryTree, prevVar);
            // Caching only after both statements are emitted keeps the index of the next new edge
            // one past this one.
            edgeMemMap[edgeKey] = prevPulse;
            return global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, prevPulse);
          }
        case global::Melronor.Core.GuardExpressions.Expr.Range range: {
            // The tested value is lowered once and its code is reused in both bounds checks; for x
            // with bounds 10 and 20 the result is (x >= 10) AND (x <= 20), typed by x's kind.
            var valueLowered = Lower(range.Item2);
            var valueCode = valueLowered.Item1;
            var lowerCode = Lower(range.Item3).Item1;
            var upperCode = Lower(range.Item4).Item1;
            var plcType = global::Melronor.Codegen.TypedPlcIr.plcTypeOfKind(valueLowered.Item2);
            return vbAnd(Compare(">=", plcType, valueCode, lowerCode), Compare("<=", plcType, valueCode, upperCode));
          }
        case global::Melronor.Core.GuardExpressions.Expr.Set set: {
            var valueLowered = Lower(set.Item2);
            var valueCode = valueLowered.Item1;
            var valueType = global::Melronor.Codegen.TypedPlcIr.plcTypeOfKind(valueLowered.Item2);
            // Each set member is mapped against the same lowered value and type, then folded with
            // BoolTreeCombiner starting from VBFalse, so an empty set yields VBFalse.
            return global::Microsoft.FSharp.Collections.ListModule.Fold<global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree>(global::Melronor.Codegen.VendorUserFbIr.BoolTreeCombiner.Instance, global::Melronor.Codegen.VendorBoolTree.VBFalse, global::Microsoft.FSharp.Collections.ListModule.Map<global::Melronor.Core.GuardExpressions.Expr, global::Melronor.Codegen.VendorBoolTree>(new global::Melronor.Codegen.VendorUserFbIr.ExprBoolMapper(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, valueCode, valueType), set.Item3));
          }
        case global::Melronor.Core.GuardExpressions.Expr.Binary binary: {
            var op = binary.Item2;
            var left = binary.Item3;
            var right = binary.Item4;
            // Matching uses the lowercased operator, so "AND" or "Or" are accepted, while the
            // unsupported-operator message below keeps the original spelling.
            var text = op.ToLowerInvariant();
            if (global::System.String.Equals(text, "and") || global::System.String.Equals(text, "&") || global::System.String.Equals(text, "&&")) {
              return vbAnd(Sub(left), Sub(right));
            }
            if (global::System.String.Equals(text, "or") || global::System.String.Equals(text, "||")) {
              return OrTrees(Sub(left), Sub(right));
            }
            if (global::System.String.Equals(text, "xor")) {
              // Each side is built once and the trees reused, so any edge inside an operand is
              // declared only once for the XOR expansion.
              var leftTree = Sub(left);
              var rightTree = Sub(right);
              return OrTrees(vbAnd(leftTree, vbNot(rightTree)), vbAnd(vbNot(leftTree), rightTree));
            }
            if (global::System.String.Equals(text, "=") || global::System.String.Equals(text, "==") || global::System.String.Equals(text, "<>") || global::System.String.Equals(text, "!=")) {
              // Both "=" and "==" mean equality here; "<>" and "!=" mean inequality.
              var isEquality = global::System.String.Equals(text, "=") || global::System.String.Equals(text, "==");
              global::System.Tuple<string, global::Melronor.Ir.ScalarKind> probe;
              // The left operand's kind decides between boolean equality and a typed comparison.
              // Only a boolean literal or a reference that resolves to a boolean counts as
              // boolean; any other left side, or a failed rvelteria, falls back to integer
              // comparison.
              try {
                switch (left) {
                  case global::Melronor.Core.GuardExpressions.Expr.Literal leftLiteral when leftLiteral.Item2.IsBoolean:
                    probe = new global::System.Tuple<string, global::Melronor.Ir.ScalarKind>("", global::Melronor.Ir.ScalarKind.BooleanKind);
                    break;
                  case global::Melronor.Core.GuardExpressions.Expr.Ref leftRef:
                    probe = Resolve(leftRef.Item);
                    break;
                  default:
                    probe = new global::System.Tuple<string, global::Melronor.Ir.ScalarKind>("", global::Melronor.Ir.ScalarKind.IntegerKind);
                    break;
                }
              }
              catch (global::System.Exception) {
                probe = new global::System.Tuple<string, global::Melronor.Ir.ScalarKind>("", global::Melronor.Ir.ScalarKind.IntegerKind);
              }
              // For boolean operands, equality expands to (L AND R) OR (NOT L AND NOT R), and
              // inequality to the same expansion as XOR.
              if (probe.Item2.Equals(global::Melronor.Ir.ScalarKind.BooleanKind, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer)) {
                var leftTree = Sub(left);
                var rightTree = Sub(right);
                if (isEquality) {
                  return OrTrees(vbAnd(leftTree, rightTree), vbAnd(vbNot(leftTree), vbNot(rightTree)));
                }
                else {
                  return OrTrees(vbAnd(leftTree, vbNot(rightTree)), vbAnd(vbNot(leftTree), rightTree));
                }
              }
              // The operator reaches Compare in lowercased form exactly as written, and the PLC
              // type comes from the left operand's kind alone.
              var leftLowered = Lower(left);
              var rightCode = Lower(right).Item1;
              return Compare(text, global::Melronor.Codegen.TypedPlcIr.plcTypeOfKind(leftLowered.Item2), leftLowered.Item1, rightCode);
            }
            // Ordering comparisons skip the boolean probe and always go through typed comparison
            // on the left operand's kind.
            if (global::System.String.Equals(text, "<") || global::System.String.Equals(text, "<=") || global::System.String.Equals(text, ">") || global::System.String.Equals(text, ">=")) {
              var leftLowered = Lower(left);
              var rightCode = Lower(right).Item1;
              return Compare(text, global::Melronor.Codegen.TypedPlcIr.plcTypeOfKind(leftLowered.Item2), leftLowered.Item1, rightCode);
            }
            // Any other binary operator, such as arithmetic, is rejected with the operator's
            // original spelling in the message.
            throw new global::Melronor.Codegen.VendorUserFbUnsupportedException("VENDOR_USERFB_UNSUPPORTED_BOOL_OP: " + op);
          }
      }
      // Reached by every break above and by expression cases the switch does not list.
      throw new global::Melronor.Codegen.VendorUserFbUnsupportedException("VENDOR_USERFB_INVALID_BOOL_EXPR");
    }

    /// <summary>
    /// Produces a positive atom for a token field, taking the measurement symbol from the active
    /// work's override map when present and otherwise from the general token map.
    /// </summary>
    internal static global::Melronor.Codegen.VendorBoolTree ResolveTokenAtom(global::System.Collections.Generic.HashSet<string> externalsUsed, global::System.Collections.Generic.Dictionary<string, string> tokMeasByName, global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, string> effMeasByWorkField, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<string>> currentTokenWorkIdOpt, string fname) {
      string variableName = null;
      var workIdOpt = currentTokenWorkIdOpt.contents;
      // An F# None option is null here, so without a current work id the override map is not
      // consulted; with one, the lookup key is the pair of work id and field name.
      if (workIdOpt == null || !effMeasByWorkField.TryGetValue(new global::System.Tuple<string, string>(workIdOpt.Value, fname), out variableName)) {
        // The indexer throws KeyNotFoundException when the field has no general measurement entry
        // either.
        variableName = tokMeasByName[fname];
      }
      // The chosen symbol is recorded as external before the atom is returned, so callers can
      // declare it.
      RecordExternalSymbol(externalsUsed, variableName);
      return global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, variableName);
    }
  }
}
