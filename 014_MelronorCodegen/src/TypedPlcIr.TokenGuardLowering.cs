/*
 * Lowers pieces of guard expressions into typed PLC scalar expressions. ResolveSymbolicReference
 * resolves a textual reference, seen from a scope, into a bound reference. It tries symbol entries
 * first, then one work's finish snapshot, then a group of works whose snapshots are combined. The
 * equality and inequality lowerers fold comparisons with boolean literals, expand
 * boolean-to-boolean comparisons into AND/OR/NOT form, send any real operand to lowerRealEquality,
 * and emit a plain binary operator otherwise. The token lowerers handle a "token." reference
 * compared with a boolean literal when the named product field is tri-bool, and
 * LowerTokenBooleanComparison falls back to LowerInequalityExpression when that shape does not
 * match.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Codegen {
  public static partial class TypedPlcIr {
    /// <summary>
    /// Rvelteria order matters: symbol table entries win over a work's finish flag, and a single
    /// work wins over a work group. Only when all three miss does this fail.
    /// </summary>
    internal static Tuple<Melronor.Ir.ScalarExpression, Melronor.Ir.ScalarKind> ResolveSymbolicReference(Melronor.Ir.ControlProjectIr ir, Dictionary<string, string> wFinishSnap, FSharpList<SymEntry> allEntries, FSharpList<Melronor.Ir.IrWork> orderedWorksForRef, string scope, string rawRef, Unit unitVar) {
      // Strips every bracketed segment, so "Line[2].Press" becomes "Line.Press". Contexts from
      // both forms are searched only when the two differ.
      var normalizedScope = Regex.Replace(scope, @"\[[^\]]+\]", "");
      var scopeContexts = !string.Equals(normalizedScope, scope)
        ? Operators.op_Append<string>(VendorUserFbIr.contexts(scope), VendorUserFbIr.contexts(normalizedScope))
        : VendorUserFbIr.contexts(scope);
      // RefCandidateBuilder expands each context into candidate names for rawRef. Collect
      // concatenates the per-context lists in context order, so contexts of the original scope
      // come before those of the stripped scope.
      var scopedCandidates = ListModule.Collect<string, string>(new RefCandidateBuilder(rawRef), scopeContexts);
      var unscoped = NormalizeReference(rawRef);
      // Direct candidates come first: the raw text, then its NormalizeReference form only when
      // that form differs.
      var directCandidates = !string.Equals(unscoped, rawRef)
        ? FSharpList<string>.Cons(rawRef, FSharpList<string>.Cons(unscoped, FSharpList<string>.Empty))
        : FSharpList<string>.Cons(rawRef, FSharpList<string>.Empty);
      // Distinct keeps the first occurrence of each name, so the order raw, normalized, then
      // scoped sets the priority of every TryPick below; the first candidate that yields a hit
      // wins.
      var candidates = ListModule.Distinct<string>(Operators.op_Append<string>(directCandidates, scopedCandidates));

      FSharpOption<SymEntry> found;
      if (!rawRef.Contains('.')) {
        // For a bare name, the scope head is the text before the first dot, e.g. "Press.Step1"
        // gives "Press". With no dot, or a dot at index 0, the whole scope is the head.
        var dot = scope.IndexOf('.');
        var scopeHead = dot > 0 ? scope.Substring(0, dot) : scope;
        var normalizedHead = Regex.Replace(scopeHead, @"\[[^\]]+\]", "");
        // Both head tiers are kept even when they are equal; the stripped head differs only when
        // the first segment carries brackets.
        var headTiers = FSharpList<string>.Cons(scopeHead, FSharpList<string>.Cons(normalizedHead, FSharpList<string>.Empty));
        // Observe entries are tried before work entries. Work entries are matched against the full
        // scope and its stripped form rather than the head.
        var observedOrWork = FindSymEntry(allEntries, rawRef, unscoped, "observe", headTiers)
          ?? FindSymEntry(allEntries, rawRef, unscoped, "work", FSharpList<string>.Cons(scope, FSharpList<string>.Cons(normalizedScope, FSharpList<string>.Empty)));
        if (observedOrWork != null) {
          found = observedOrWork;
        } else if (!string.Equals(ir.LanguageVersion, "ds2/v2")) {
          // Outside ds2/v2 a bare name may also resolve to a variable at the scope head, tried
          // only after the observe and work lookups both miss.
          found = FindSymEntry(allEntries, rawRef, unscoped, "variable", headTiers);
        } else {
          // Under ds2/v2 a bare name finds a variable only by its qualified name among the scope
          // candidates ("Press.Auto" for "Auto"), as the first pass of the dotted branch below.
          found = ListModule.TryPick<string, SymEntry>(new EntryLookup(allEntries), candidates);
        }
      } else {
        // A dotted reference searches the symbol entries by candidate name, in priority order.
        var entry = ListModule.TryPick<string, SymEntry>(new EntryLookup(allEntries), candidates);
        if (entry != null) {
          found = entry;
        } else if (!string.Equals(ir.LanguageVersion, "ds2/v2")) {
          // Outside ds2/v2 a fallback lookup over the same candidates is tried next. Under ds2/v2
          // a dotted reference that misses here goes straight on to the work lookups.
          found = ListModule.TryPick<string, SymEntry>(new FallbackEntryLookup(allEntries), candidates);
        } else {
          found = null;
        }
      }

      if (found != null) {
        var symEntry = found.Value;
        // The expression carries the PLC kind and type derived from the entry's original kind, but
        // the tuple returns the original kind itself.
        var plcKind = plcScalarKind(symEntry.originalKind);
        return Tuple.Create<ScalarExpression, ScalarKind>(ScalarExpression.NewScalarBoundReference(symEntry.plcSnapSymbol, plcKind, plcTypeOfKind(symEntry.originalKind)), symEntry.originalKind);
      }

      // A work hit reads that work's finish snapshot as a BOOL. The indexer needs wFinishSnap to
      // hold the id of every work WorkForRefLookup can return, or it throws KeyNotFoundException.
      var work = ListModule.TryPick<string, IrWork>(new WorkForRefLookup(ir, orderedWorksForRef), candidates);
      if (work != null) {
        return Tuple.Create<ScalarExpression, ScalarKind>(ScalarExpression.NewScalarBoundReference(wFinishSnap[work.Value.Id], Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), Melronor.Ir.ScalarKind.BooleanKind);
      }

      // A candidate that names several works maps each work to its finish snapshot reference and
      // joins them with sOrAll; the result is typed boolean.
      var workGroup = ListModule.TryPick<string, FSharpList<IrWork>>(new WorkListLookup(orderedWorksForRef), candidates);
      if (workGroup != null) {
        return Tuple.Create<ScalarExpression, ScalarKind>(sOrAll(ListModule.Map<IrWork, ScalarExpression>(new FinishSnapshotReference(wFinishSnap), workGroup.Value)), Melronor.Ir.ScalarKind.BooleanKind);
      }

      // The message quotes the raw reference and the unnormalized scope.
      return fail<Tuple<ScalarExpression, ScalarKind>>(string.Concat(new[] { "Unresolved symbolic reference '", rawRef, "' in scope '", scope, "'" }));
    }

    /// <summary>
    /// Returns None unless one side is a reference and the other a boolean literal, in either
    /// order. Two literals, or a reference compared with a non-boolean literal, are left to other
    /// lowering.
    /// </summary>
    internal static FSharpOption<Melronor.Ir.ScalarExpression> LowerTriBoolTokenGuard(Dictionary<string, Tuple<Melronor.Ir.ScalarKind, string>> productFieldsByName, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, Melronor.Core.GuardExpressions.Expr a, Melronor.Core.GuardExpressions.Expr b, bool isEq) {
      Melronor.Core.GuardExpressions.Reference reference;
      bool literalValue;
      if (a is Melronor.Core.GuardExpressions.Expr.Ref leftRef
          && b is Melronor.Core.GuardExpressions.Expr.Literal rightLiteral
          && rightLiteral.Item2 is Melronor.Core.GuardExpressions.Value.Boolean rightBool) {
        reference = leftRef.Item;
        literalValue = rightBool.Item;
      } else if (a is Melronor.Core.GuardExpressions.Expr.Literal leftLiteral
          && leftLiteral.Item2 is Melronor.Core.GuardExpressions.Value.Boolean leftBool
          && b is Melronor.Core.GuardExpressions.Expr.Ref rightRef) {
        reference = rightRef.Item;
        literalValue = leftBool.Item;
      } else {
        return FSharpOption<ScalarExpression>.None;
      }

      var refText = Melronor.Core.GuardExpressions.referenceText(reference);
      if (refText.StartsWith("token.", StringComparison.Ordinal)) {
        // Substring(6) drops the "token." prefix, so "token.Sealed" looks up the field "Sealed".
        var measName = refText.Substring(6);
        if (productFieldIsTriBool.Contains(measName)) {
          // Both dictionaries are indexed directly, so every name in productFieldIsTriBool must
          // also be a key of productFieldsByName and tokMeasByName.
          var fieldInfo = productFieldsByName[measName];
          var codeName = fieldInfo.Item2;
          var tokMeas = tokMeasByName[measName];
          var relOp = isEq ? "==" : "!=";
          // The guard holds only when the token's measurement flag is set and the field's integer
          // code compares with the literal taken as 0 or 1. For example, token.Sealed == true
          // gives tokMeas AND code == 1, and isEq false turns that into code != 1.
          return FSharpOption<ScalarExpression>.Some(sAnd(ScalarExpression.NewScalarBoundReference(tokMeas, Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), ScalarExpression.NewScalarBinary(relOp, ScalarExpression.NewScalarBoundReference(codeName, Melronor.Ir.ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue((literalValue ? 1 : 0))))));
        } else {
          return FSharpOption<ScalarExpression>.None;
        }
      } else {
        return FSharpOption<ScalarExpression>.None;
      }
    }

    /// <summary>
    /// Every branch returns BooleanKind. A boolean compared with a boolean literal folds away: x ==
    /// true gives x and x == false gives NOT x. A literal on the right is checked before one on the
    /// left.
    /// </summary>
    internal static Tuple<Melronor.Ir.ScalarExpression, Melronor.Ir.ScalarKind> LowerEqualityExpression(Melronor.Ir.ScalarKind lk, Melronor.Ir.ScalarExpression le, Melronor.Ir.ScalarKind rk, Melronor.Ir.ScalarExpression re, Unit unitVar) {
      if (lk.Equals(Melronor.Ir.ScalarKind.BooleanKind, LanguagePrimitives.GenericEqualityComparer)) {
        if (rk.Equals(Melronor.Ir.ScalarKind.BooleanKind, LanguagePrimitives.GenericEqualityComparer)) {
          if (re is ScalarExpression.ScalarLiteral rightLiteral && rightLiteral.Item is ScalarValue.BooleanValue rightBool) {
            if (rightBool.Item) {
              return Tuple.Create<ScalarExpression, ScalarKind>(le, Melronor.Ir.ScalarKind.BooleanKind);
            } else
              return Tuple.Create<ScalarExpression, ScalarKind>(sNot(le), Melronor.Ir.ScalarKind.BooleanKind);
          } else if (le is ScalarExpression.ScalarLiteral leftLiteral && leftLiteral.Item is ScalarValue.BooleanValue leftBool) {
            if (leftBool.Item) {
              return Tuple.Create<ScalarExpression, ScalarKind>(re, Melronor.Ir.ScalarKind.BooleanKind);
            } else
              return Tuple.Create<ScalarExpression, ScalarKind>(sNot(re), Melronor.Ir.ScalarKind.BooleanKind);
          } else
            return Tuple.Create<ScalarExpression, ScalarKind>(SimplifyOr(sAnd(le, re), sAnd(sNot(le), sNot(re))), Melronor.Ir.ScalarKind.BooleanKind);
        } else if (lk.Equals(Melronor.Ir.ScalarKind.RealKind, LanguagePrimitives.GenericEqualityComparer) || rk.Equals(Melronor.Ir.ScalarKind.RealKind, LanguagePrimitives.GenericEqualityComparer)) {
          // A boolean compared with a real goes through lowerRealEquality with true.
          return Tuple.Create<ScalarExpression, ScalarKind>(lowerRealEquality(true, le, re), Melronor.Ir.ScalarKind.BooleanKind);
        } else
          return Tuple.Create<ScalarExpression, ScalarKind>(ScalarExpression.NewScalarBinary("==", le, re), Melronor.Ir.ScalarKind.BooleanKind);
      } else if (lk.Equals(Melronor.Ir.ScalarKind.RealKind, LanguagePrimitives.GenericEqualityComparer) || rk.Equals(Melronor.Ir.ScalarKind.RealKind, LanguagePrimitives.GenericEqualityComparer)) {
        // Any other pair with a real operand, e.g. integer against real, uses the same real
        // comparison. All remaining pairs, including boolean against integer, become a plain ==
        // binary.
        return Tuple.Create<ScalarExpression, ScalarKind>(lowerRealEquality(true, le, re), Melronor.Ir.ScalarKind.BooleanKind);
      } else
        return Tuple.Create<ScalarExpression, ScalarKind>(ScalarExpression.NewScalarBinary("==", le, re), Melronor.Ir.ScalarKind.BooleanKind);
    }

    /// <summary>
    /// Mirrors LowerEqualityExpression with the boolean results negated: x != true gives NOT x and
    /// x != false gives x. Two non-literal booleans become (le AND NOT re) OR (NOT le AND re). Real
    /// operands pass false to lowerRealEquality where equality passes true.
    /// </summary>
    internal static Tuple<Melronor.Ir.ScalarExpression, Melronor.Ir.ScalarKind> LowerInequalityExpression(Melronor.Ir.ScalarKind lk, Melronor.Ir.ScalarExpression le, Melronor.Ir.ScalarKind rk, Melronor.Ir.ScalarExpression re, Unit unitVar) {
      if (lk.Equals(Melronor.Ir.ScalarKind.BooleanKind, LanguagePrimitives.GenericEqualityComparer)) {
        if (rk.Equals(Melronor.Ir.ScalarKind.BooleanKind, LanguagePrimitives.GenericEqualityComparer)) {
          if (re is ScalarExpression.ScalarLiteral rightLiteral && rightLiteral.Item is ScalarValue.BooleanValue rightBool) {
            if (rightBool.Item) {
              return Tuple.Create<ScalarExpression, ScalarKind>(sNot(le), Melronor.Ir.ScalarKind.BooleanKind);
            } else
              return Tuple.Create<ScalarExpression, ScalarKind>(le, Melronor.Ir.ScalarKind.BooleanKind);
          } else if (le is ScalarExpression.ScalarLiteral leftLiteral && leftLiteral.Item is ScalarValue.BooleanValue leftBool) {
            if (leftBool.Item) {
              return Tuple.Create<ScalarExpression, ScalarKind>(sNot(re), Melronor.Ir.ScalarKind.BooleanKind);
            } else
              return Tuple.Create<ScalarExpression, ScalarKind>(re, Melronor.Ir.ScalarKind.BooleanKind);
          } else
            return Tuple.Create<ScalarExpression, ScalarKind>(SimplifyOr(sAnd(le, sNot(re)), sAnd(sNot(le), re)), Melronor.Ir.ScalarKind.BooleanKind);
        } else if (lk.Equals(Melronor.Ir.ScalarKind.RealKind, LanguagePrimitives.GenericEqualityComparer) || rk.Equals(Melronor.Ir.ScalarKind.RealKind, LanguagePrimitives.GenericEqualityComparer)) {
          return Tuple.Create<ScalarExpression, ScalarKind>(lowerRealEquality(false, le, re), Melronor.Ir.ScalarKind.BooleanKind);
        } else
          return Tuple.Create<ScalarExpression, ScalarKind>(ScalarExpression.NewScalarBinary("!=", le, re), Melronor.Ir.ScalarKind.BooleanKind);
      } else if (lk.Equals(Melronor.Ir.ScalarKind.RealKind, LanguagePrimitives.GenericEqualityComparer) || rk.Equals(Melronor.Ir.ScalarKind.RealKind, LanguagePrimitives.GenericEqualityComparer)) {
        return Tuple.Create<ScalarExpression, ScalarKind>(lowerRealEquality(false, le, re), Melronor.Ir.ScalarKind.BooleanKind);
      } else
        return Tuple.Create<ScalarExpression, ScalarKind>(ScalarExpression.NewScalarBinary("!=", le, re), Melronor.Ir.ScalarKind.BooleanKind);
    }

    /// <summary>
    /// Takes rhs before lhs, plus operands already lowered to le and re. The token case always
    /// builds code != literal, the same expression LowerTriBoolTokenGuard gives with isEq false.
    /// Any other shape, or a token field that is not tri-bool, is lowered by
    /// LowerInequalityExpression from the typed operands.
    /// </summary>
    internal static Tuple<Melronor.Ir.ScalarExpression, Melronor.Ir.ScalarKind> LowerTokenBooleanComparison(Dictionary<string, Tuple<Melronor.Ir.ScalarKind, string>> productFieldsByName, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, Melronor.Core.GuardExpressions.Expr rhs, Melronor.Core.GuardExpressions.Expr lhs, Melronor.Ir.ScalarKind lk, Melronor.Ir.ScalarExpression le, Melronor.Ir.ScalarKind rk, Melronor.Ir.ScalarExpression re, Unit unitVar) {
      FSharpOption<Melronor.Ir.ScalarExpression> tryResult;
      // reference and literalValue are read only when matched is true; these initial values exist
      // for definite assignment.
      Melronor.Core.GuardExpressions.Reference reference = null;
      bool literalValue = false;
      bool matched;
      if (lhs is Melronor.Core.GuardExpressions.Expr.Ref leftRef
          && rhs is Melronor.Core.GuardExpressions.Expr.Literal rightLiteral
          && rightLiteral.Item2 is Melronor.Core.GuardExpressions.Value.Boolean rightBool) {
        reference = leftRef.Item;
        literalValue = rightBool.Item;
        matched = true;
      } else if (lhs is Melronor.Core.GuardExpressions.Expr.Literal leftLiteral
          && leftLiteral.Item2 is Melronor.Core.GuardExpressions.Value.Boolean leftBool
          && rhs is Melronor.Core.GuardExpressions.Expr.Ref rightRef) {
        reference = rightRef.Item;
        literalValue = leftBool.Item;
        matched = true;
      } else {
        matched = false;
      }

      if (matched) {
        var refText = Melronor.Core.GuardExpressions.referenceText(reference);
        // The prefix test is ordinal, so the case of "token." must match exactly.
        if (refText.StartsWith("token.", StringComparison.Ordinal)) {
          var measName = refText.Substring(6);
          if (productFieldIsTriBool.Contains(measName)) {
            var fieldInfo = productFieldsByName[measName];
            var codeName = fieldInfo.Item2;
            // These are the same direct lookups as in LowerTriBoolTokenGuard, with the same
            // requirement that the key exist in every dictionary.
            var tokMeas = tokMeasByName[measName];
            tryResult = FSharpOption<ScalarExpression>.Some(sAnd(ScalarExpression.NewScalarBoundReference(tokMeas, Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), ScalarExpression.NewScalarBinary("!=", ScalarExpression.NewScalarBoundReference(codeName, Melronor.Ir.ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue((literalValue ? 1 : 0))))));
          } else {
            tryResult = FSharpOption<ScalarExpression>.None;
          }
        } else {
          tryResult = FSharpOption<ScalarExpression>.None;
        }
      } else {
        tryResult = FSharpOption<ScalarExpression>.None;
      }

      // An F# None option is null at runtime, so this test separates a built token guard from the
      // fallback.
      if (tryResult != null) {
        return Tuple.Create<ScalarExpression, ScalarKind>(tryResult.Value, Melronor.Ir.ScalarKind.BooleanKind);
      } else {
        // The fallback also returns BooleanKind, so every path through this method yields a
        // boolean.
        return TypedPlcIr.LowerInequalityExpression(lk, le, rk, re, null);
      }
    }
  }
}
