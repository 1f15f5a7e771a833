/*
 * Provides field-by-field ordering, equality and hashing for the runtime types
 * ControlRuntimeDecision and WorkRuntimeState. Every comparison walks the fields in a fixed order
 * and returns the first nonzero result, so an earlier field always outranks a later one. Long
 * orderings are split into chained helpers: each checks a few fields, then calls the next helper
 * with the remaining tie. Most helpers come in pairs. One uses F#'s default GenericComparer or ER
 * equality. The other takes a caller-supplied IComparer or IEqualityComparer, which it applies
 * only to fields that are not strings, ints, bytes or bools. Strings are compared ordinally, and
 * ints, bytes and bools by a -1/0/1 sign expression; the one double field uses the comparer only
 * when neither <, > nor == holds.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace PlantFeatures {
  internal static partial class ComparisonHelpers {
    internal static int LookupCount;

    /// <summary>
    /// Orders two decisions by KindName, ResultFlag, ReasonText, ExpressionOpt and ValueMap,
    /// stopping at the first field that differs. The two string fields use ordinal comparison, so
    /// case and culture are not folded ("B" sorts before "a"). The other three fields go through
    /// F#'s default GenericComparer. These are the trailing fields of the full decision order, and
    /// this method serves as the last stage of CompareDecisionsOrdered.
    /// </summary>
    internal static int CompareDecisions(
      Melronor.Runtime.ControlRuntimeDecision @this
      , Melronor.Runtime.ControlRuntimeDecision obj
      , Unit unitVar
      ) {
      int result;
      System.Collections.IComparer comparer =
                  LanguagePrimitives.GenericComparer;
      // Under CompareOrdinal a null string sorts before any non-null string, and two nulls compare
      // equal.
      result = string.CompareOrdinal(@this.KindName, obj.KindName);
      // Any difference returns at once; only an exact tie falls through to the next field, which
      // is what gives earlier fields priority.
      if (result < 0) {return result;} if (result > 0) {return result;}
      int num =
                      LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer,
                      @this.ResultFlag, obj.ResultFlag);
      if (num < 0) {return num;} if (num > 0) {return num;}
      comparer = LanguagePrimitives.GenericComparer;
      num = string.CompareOrdinal(@this.ReasonText, obj.ReasonText);
      if (num < 0) {return num;} if (num > 0) {return num;}
      int num2 =
                      LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer,
                      @this.ExpressionOpt, obj.ExpressionOpt);
      if (num2 < 0) {return num2;} if (num2 > 0) {return num2;}
      return
                      LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(
                      LanguagePrimitives.GenericComparer, @this.ValueMap, obj.ValueMap);
    }

    /// <summary>
    /// Full decision ordering: IdText, then ScanNumber, OwnerIdentifier and StageIdentifier, then
    /// the five fields handled by CompareDecisions. Two decisions with the same IdText and
    /// ScanNumber but different owners are therefore ordered by OwnerIdentifier before their kind
    /// or result is examined.
    /// </summary>
    internal static int CompareDecisionsOrdered(
      Melronor.Runtime.ControlRuntimeDecision @this
      , Melronor.Runtime.ControlRuntimeDecision obj
      , Unit unitVar
      ) {
      int num;
      System.Collections.IComparer comparer =
                  LanguagePrimitives.GenericComparer;
      num = string.CompareOrdinal(@this.IdText, obj.IdText);
      if (num < 0) {return num;} if (num > 0) {return num;}
      comparer = LanguagePrimitives.GenericComparer;
      int num2;
      int leftValue = @this.ScanNumber;
                  int rightValue = obj.ScanNumber;
                  // The sign expression is used instead of leftValue - rightValue because it
                  // yields only -1, 0 or 1 and cannot overflow. For example, 5 vs 9 gives 0 - 1 =
                  // -1. With plain subtraction, int.MinValue vs 1 would overflow.
                  num2 = ((leftValue > rightValue) ? 1 : 0) - ((leftValue < rightValue) ? 1 : 0);
      if (num2 < 0) {return num2;} if (num2 > 0) {return num2;}
      comparer = LanguagePrimitives.GenericComparer;
      leftValue = string.CompareOrdinal(@this.OwnerIdentifier, obj.OwnerIdentifier);
      if (leftValue < 0) {return leftValue;} if (leftValue > 0) {return leftValue;}
      comparer = LanguagePrimitives.GenericComparer;
      rightValue = string.CompareOrdinal(@this.StageIdentifier, obj.StageIdentifier);
      if (rightValue < 0) {return rightValue;} if (rightValue > 0) {return rightValue;}
      // All four leading fields tie here, so the result is whatever the trailing-field comparison
      // returns, including 0 when the decisions match on every field.
      return CompareDecisions(@this, obj, null);
    }

    /// <summary>
    /// Uses the same trailing-field order as CompareDecisions, but ResultFlag, ExpressionOpt and
    /// ValueMap are compared with the caller's comp instead of GenericComparer. The string fields
    /// stay ordinal whatever comp is, so a custom comparer cannot change how KindName or ReasonText
    /// sort.
    /// </summary>
    internal static int CompareDecisionsWith(
      System.Collections.IComparer comp
      , Melronor.Runtime.ControlRuntimeDecision @this
      , Melronor.Runtime.ControlRuntimeDecision objTemp
      , Unit unitVar
      ) {
      int num = string.CompareOrdinal(@this.KindName, objTemp.KindName);
      if (num < 0) {return num;} if (num > 0) {return num;}
      int num2 =
                    LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.ResultFlag, objTemp.ResultFlag);
      if (num2 < 0) {return num2;} if (num2 > 0) {return num2;}
      num = string.CompareOrdinal(@this.ReasonText, objTemp.ReasonText);
      if (num < 0) {return num;} if (num > 0) {return num;}
      num2 =
                    LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.ExpressionOpt,
                      objTemp.ExpressionOpt);
      if (num2 < 0) {return num2;} if (num2 > 0) {return num2;}
      return
                    LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.ValueMap, objTemp.ValueMap);
    }

    /// <summary>
    /// Comparer-driven counterpart of CompareDecisionsOrdered. obj is used only for the null test,
    /// and every field is read from objTemp. When obj is null the method returns 1, which places
    /// this instance after null. The four leading fields follow the same rules as in
    /// CompareDecisionsOrdered, and the rest are delegated to CompareDecisionsWith with comp.
    /// </summary>
    internal static int CompareDecisionsNullable(
      System.Collections.IComparer comp
      , Melronor.Runtime.ControlRuntimeDecision @this
      , object obj
      , Melronor.Runtime.ControlRuntimeDecision objTemp
      , Unit unitVar
      ) {
      // Because of the cast, a non-null obj of a different type raises InvalidCastException rather
      // than reaching the field comparisons.
      if ((Melronor.Runtime.ControlRuntimeDecision)obj != null) {
        int num = string.CompareOrdinal(@this.IdText, objTemp.IdText);
        if (num < 0) {return num;} if (num > 0) {return num;}
        int num2;
        int leftValue = @this.ScanNumber;
                  int rightValue = objTemp.ScanNumber;
                  num2 = ((leftValue > rightValue) ? 1 : 0) - ((leftValue < rightValue) ? 1 : 0);
        if (num2 < 0) {return num2;} if (num2 > 0) {return num2;}
        num = string.CompareOrdinal(@this.OwnerIdentifier, objTemp.OwnerIdentifier);
        if (num < 0) {return num;} if (num > 0) {return num;}
        leftValue = string.CompareOrdinal(@this.StageIdentifier, objTemp.StageIdentifier);
        if (leftValue < 0) {return leftValue;} if (leftValue > 0) {return leftValue;}
        return CompareDecisionsWith(comp, @this, objTemp, null);
      }
      // Reached only when obj is null, so any instance compares greater than null.
      return 1;
    }

    /// <summary>
    /// Folds the hashes of all nine fields into one int, in the reverse of the comparison order.
    /// Each step adds the constant -1640531527, the field's hash, and the previous accumulator
    /// shifted left by 6 and right by 2. Null strings contribute 0. It covers the same fields that
    /// DecisionsEqualWith tests, so decisions that are equal under comp also hash equal when comp
    /// hashes consistently with its equality.
    /// </summary>
    internal static int HashDecision(
      System.Collections.IEqualityComparer comp
      , Melronor.Runtime.ControlRuntimeDecision @this
      , Unit unitVar
      ) {
      int num = 0;
      // num is still 0 here, so both shift terms vanish and this first step gives just -1640531527
      // plus the hash of ValueMap.
      num =
                    -1640531527 +
                    (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.ValueMap) +
                     ((num << 6) + (num >> 2)));
      num =
                    -1640531527 +
                    (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.ExpressionOpt) +
                     ((num << 6) + (num >> 2)));
      // ReasonText is hashed with string.GetHashCode directly, not through comp, so comp has no
      // effect on how string fields hash.
      num =
                    -1640531527 +
                    (!(@this.ReasonText is null) ? @this.ReasonText.GetHashCode() : 0) +
                    ((num << 6) + (num >> 2));
      num =
                    -1640531527 +
                    (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.ResultFlag) +
                     ((num << 6) + (num >> 2)));
      num =
                    -1640531527 +
                    (!(@this.KindName is null) ? @this.KindName.GetHashCode() : 0) +
                    ((num << 6) + (num >> 2));
      num =
                    -1640531527 +
                    (!(@this.StageIdentifier is null) ? @this.StageIdentifier.GetHashCode() : 0) +
                    ((num << 6) + (num >> 2));
      num =
                    -1640531527 +
                    (!(@this.OwnerIdentifier is null) ? @this.OwnerIdentifier.GetHashCode() : 0) +
                    ((num << 6) + (num >> 2));
      // ScanNumber is an int and is added as its own hash value.
      num = -1640531527 + (@this.ScanNumber + ((num << 6) + (num >> 2)));
      // On an int, >> is an arithmetic shift, so a negative accumulator stays negative in the
      // right-shifted term.
      return -1640531527 +
             (!(@this.IdText is null) ? @this.IdText.GetHashCode() : 0) +
             ((num << 6) + (num >> 2));
    }

    /// <summary>
    /// Tests equality field by field in the full comparison order, IdText first, and stops at the
    /// first mismatch. The three fields that are not strings or ints use comp. The strings use
    /// static string.Equals, under which two nulls are equal. obj must be non-null, because its
    /// fields are read without a test.
    /// </summary>
    internal static bool DecisionsEqualWith(
      Melronor.Runtime.ControlRuntimeDecision @this
      , Melronor.Runtime.ControlRuntimeDecision obj
      , System.Collections.IEqualityComparer comp
      , Unit unitVar
      ) {
      return (string.Equals(@this.IdText, obj.IdText) &&
              @this.ScanNumber == obj.ScanNumber) &&
             string.Equals(@this.OwnerIdentifier, obj.OwnerIdentifier) &&
             string.Equals(@this.StageIdentifier, obj.StageIdentifier) &&
             string.Equals(@this.KindName, obj.KindName) &&
             LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp,
             @this.ResultFlag, obj.ResultFlag) &&
             string.Equals(@this.ReasonText, obj.ReasonText) &&
             LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp,
             @this.ExpressionOpt, obj.ExpressionOpt) &&
             LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp,
             @this.ValueMap, obj.ValueMap);
    }

    /// <summary>
    /// Counterpart of DecisionsEqualWith without a comparer argument. It returns false for a null
    /// obj. Otherwise it checks the same nine fields in the same order, using F#'s ER generic
    /// equality for ResultFlag, ExpressionOpt and ValueMap instead of a supplied comparer.
    /// </summary>
    internal static bool DecisionsEqual(
      Melronor.Runtime.ControlRuntimeDecision @this
      , Melronor.Runtime.ControlRuntimeDecision obj
      , Unit unitVar
      ) {
      if (obj != null) {
        return (string.Equals(@this.IdText, obj.IdText) &&
                @this.ScanNumber == obj.ScanNumber) &&
               string.Equals(@this.OwnerIdentifier, obj.OwnerIdentifier) &&
               string.Equals(@this.StageIdentifier, obj.StageIdentifier) &&
               string.Equals(@this.KindName, obj.KindName) &&
               LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(
               @this.ResultFlag, obj.ResultFlag) &&
               string.Equals(@this.ReasonText, obj.ReasonText) &&
               LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(
               @this.ExpressionOpt, obj.ExpressionOpt) &&
               LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(
               @this.ValueMap, obj.ValueMap);
      }
      // A null obj is never equal to an instance.
      return false;
    }
    
    /// <summary>
    /// Final stage of the default WorkRuntimeState ordering: pulseExpiredFlag,
    /// normalEverDrivenFlag, tailActiveFlag, then tailElapsedMsValue, whose result is returned even
    /// when it is 0. n carries the previous stage's result, and a positive n is returned unchanged.
    /// CompareStateIndexes passes n only after confirming it is zero.
    /// </summary>
    internal static int CompareStateFlags(
      Melronor.Runtime.WorkRuntimeState @this
      , Melronor.Runtime.WorkRuntimeState obj
      , int n
      , Unit unitVar
      ) {
      if (n > 0) return n;
      int num;
      System.Collections.IComparer comparer =
                  LanguagePrimitives.GenericComparer;
      bool left = @this.pulseExpiredFlag;
                  bool right = obj.pulseExpiredFlag;
                  // In boolean order false sorts before true: true vs false gives 1 - 0 = 1.
                  num = (left ? 1 : 0) - (right ? 1 : 0);
      if (num < 0) {return num;} if (num > 0) {return num;}
      comparer = LanguagePrimitives.GenericComparer;
      left = @this.normalEverDrivenFlag;
                  right = obj.normalEverDrivenFlag;
                  int num2 = (left ? 1 : 0) - (right ? 1 : 0);
      if (num2 < 0) {return num2;} if (num2 > 0) {return num2;}
      comparer = LanguagePrimitives.GenericComparer;
      left = @this.tailActiveFlag;
                  right = obj.tailActiveFlag;
                  int num3 = (left ? 1 : 0) - (right ? 1 : 0);
      if (num3 < 0) {return num3;} if (num3 > 0) {return num3;}
      comparer = LanguagePrimitives.GenericComparer;
      int leftValue = @this.tailElapsedMsValue;
                  int rightValue = obj.tailElapsedMsValue;
                  // This is the last field of the chain, so 0 here means the two states tie on
                  // every field the chain has checked.
                  return ((leftValue > rightValue) ? 1 : 0) - ((leftValue < rightValue) ? 1 : 0);
    }

    /// <summary>
    /// Compares callSenseExecPrevValues through GenericComparer, then pulseEverOnFlag,
    /// pulseElapsedMsValue and pulseLockedOutFlag, then hands off to CompareStateFlags.
    /// </summary>
    internal static int CompareStateIndexes(
      Melronor.Runtime.WorkRuntimeState @this
      , Melronor.Runtime.WorkRuntimeState obj
      , Unit unitVar
      ) {
      int num =
                    LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer,
                      @this.callSenseExecPrevValues, obj.callSenseExecPrevValues);
      if (num < 0) {return num;} if (num > 0) {return num;}
      int num2;
      System.Collections.IComparer comparer =
                  LanguagePrimitives.GenericComparer;
      bool left = @this.pulseEverOnFlag;
                  bool right = obj.pulseEverOnFlag;
                  num2 = (left ? 1 : 0) - (right ? 1 : 0);
      if (num2 < 0) {return num2;} if (num2 > 0) {return num2;}
      comparer = LanguagePrimitives.GenericComparer;
      int leftValue = @this.pulseElapsedMsValue;
                  int rightValue = obj.pulseElapsedMsValue;
                  int num3 =
                      ((leftValue > rightValue) ? 1 : 0) - ((leftValue < rightValue) ? 1 : 0);
      if (num3 < 0) {return num3;} if (num3 > 0) {return num3;}
      comparer = LanguagePrimitives.GenericComparer;
      left = @this.pulseLockedOutFlag;
                  right = obj.pulseLockedOutFlag;
                  leftValue = (left ? 1 : 0) - (right ? 1 : 0);
      if (leftValue < 0) {return leftValue;} if (leftValue > 0) {return leftValue;}
      // leftValue is 0 at this point, so the guard in CompareStateFlags does not fire and its
      // field checks run.
      return CompareStateFlags(@this, obj, leftValue, null);
    }

    /// <summary>
    /// Compares callTargetExecIdValues, callCommandExecIdValues, callSenseFlagValues and
    /// callSenseTonMsValues through F#'s generic comparison, then continues with
    /// CompareStateIndexes.
    /// </summary>
    internal static int CompareStateArrays(
      Melronor.Runtime.WorkRuntimeState @this
      , Melronor.Runtime.WorkRuntimeState obj
      , int n
      , Unit unitVar
      ) {
      // Only a positive n short-circuits. A zero n, which is what CompareStateBytes passes, lets
      // the comparisons below run.
      if (n > 0) return n;
      int num =
                    LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer,
                      @this.callTargetExecIdValues, obj.callTargetExecIdValues);
      if (num < 0) {return num;} if (num > 0) {return num;}
      int num2 =
                    LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer,
                      @this.callCommandExecIdValues, obj.callCommandExecIdValues);
      if (num2 < 0) {return num2;} if (num2 > 0) {return num2;}
      int num3 =
                    LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(
                      LanguagePrimitives.GenericComparer, @this.callSenseFlagValues, obj.callSenseFlagValues);
      if (num3 < 0) {return num3;} if (num3 > 0) {return num3;}
      int num4 =
                    LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer,
                      @this.callSenseTonMsValues, obj.callSenseTonMsValues);
      if (num4 < 0) {return num4;} if (num4 > 0) {return num4;}
      return CompareStateIndexes(@this, obj, null);
    }

    /// <summary>
    /// Compares senseFlagsValue as a byte, then senseTonMsValue, senseExecPrevValue and
    /// callPhasesValues, then passes the zero result on to CompareStateArrays.
    /// </summary>
    internal static int CompareStateBytes(
      Melronor.Runtime.WorkRuntimeState @this
      , Melronor.Runtime.WorkRuntimeState obj
      , Unit unitVar
      ) {
      int result;
      System.Collections.IComparer comparer =
                  LanguagePrimitives.GenericComparer;
      byte leftFlags = @this.senseFlagsValue;
                  byte rightFlags = obj.senseFlagsValue;
                  // Bytes are unsigned, so values from 0 to 255 compare as plain numbers: 200 vs 3
                  // gives 1 - 0 = 1.
                  result = ((leftFlags > rightFlags) ? 1 : 0) - ((leftFlags < rightFlags) ? 1 : 0);
      if (result < 0) {return result;} if (result > 0) {return result;}
      comparer = LanguagePrimitives.GenericComparer;
      int num;
      int leftValue = @this.senseTonMsValue;
                  int rightValue = obj.senseTonMsValue;
                  num = ((leftValue > rightValue) ? 1 : 0) - ((leftValue < rightValue) ? 1 : 0);
      if (num < 0) {return num;} if (num > 0) {return num;}
      comparer = LanguagePrimitives.GenericComparer;
      leftValue = @this.senseExecPrevValue;
                  rightValue = obj.senseExecPrevValue;
                  leftValue = ((leftValue > rightValue) ? 1 : 0) - ((leftValue < rightValue) ? 1 : 0);
      if (leftValue < 0) {return leftValue;} if (leftValue > 0) {return leftValue;}
      rightValue =
                    LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer,
                      @this.callPhasesValues, obj.callPhasesValues);
      if (rightValue < 0) {return rightValue;} if (rightValue > 0) {return rightValue;}
      // rightValue is 0 here, because every nonzero result has already returned.
      return CompareStateArrays(@this, obj, rightValue, null);
    }

    /// <summary>
    /// Compares eligibleSinceScanValue, outputIntentFlag and the double qCommittedValue, then moves
    /// on to CompareStateBytes.
    /// </summary>
    internal static int CompareStateTimings(
      Melronor.Runtime.WorkRuntimeState @this
      , Melronor.Runtime.WorkRuntimeState obj
      , Unit unitVar
      ) {
      int num;
      System.Collections.IComparer comparer =
                  LanguagePrimitives.GenericComparer;
      int leftValue = @this.eligibleSinceScanValue;
                  int rightValue = obj.eligibleSinceScanValue;
                  num = ((leftValue > rightValue) ? 1 : 0) - ((leftValue < rightValue) ? 1 : 0);
      if (num < 0) {return num;} if (num > 0) {return num;}
      comparer = LanguagePrimitives.GenericComparer;
      bool left = @this.outputIntentFlag;
                  bool right = obj.outputIntentFlag;
                  num = (left ? 1 : 0) - (right ? 1 : 0);
      if (num < 0) {return num;} if (num > 0) {return num;}
      comparer = LanguagePrimitives.GenericComparer;
      double leftCommitted = @this.qCommittedValue;
                  double rightCommitted = obj.qCommittedValue;
                  // The three relational tests cover every pair of ordinary doubles: 1.5 vs 2.0
                  // gives -1, and 2.0 vs 2.0 gives 0. All three are false only when at least one
                  // side is NaN, and only then is GenericComparer asked for the result.
                  int num2 =
                      (leftCommitted < rightCommitted  ? -1 :
                      leftCommitted > rightCommitted  ? 1 :
                      leftCommitted == rightCommitted  ? 0 :
                      LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, leftCommitted,
                      rightCommitted));
      if (num2 < 0) {return num2;} if (num2 > 0) {return num2;}
      return CompareStateBytes(@this, obj, null);
    }

    /// <summary>
    /// Compares everDrivenFlag, prevLatchPermitFlag, latchResumeRequiredFlag and blockGenValue,
    /// then continues with CompareStateTimings.
    /// </summary>
    internal static int CompareStateCounters(
      Melronor.Runtime.WorkRuntimeState @this
      , Melronor.Runtime.WorkRuntimeState obj
      , Unit unitVar
      ) {
      int num;
      System.Collections.IComparer comparer =
                  LanguagePrimitives.GenericComparer;
      bool left = @this.everDrivenFlag;
                  bool right = obj.everDrivenFlag;
                  num = (left ? 1 : 0) - (right ? 1 : 0);
      if (num < 0) {return num;} if (num > 0) {return num;}
      comparer = LanguagePrimitives.GenericComparer;
      left = @this.prevLatchPermitFlag;
                  right = obj.prevLatchPermitFlag;
                  int num2 = (left ? 1 : 0) - (right ? 1 : 0);
      if (num2 < 0) {return num2;} if (num2 > 0) {return num2;}
      comparer = LanguagePrimitives.GenericComparer;
      left = @this.latchResumeRequiredFlag;
                  right = obj.latchResumeRequiredFlag;
                  num2 = (left ? 1 : 0) - (right ? 1 : 0);
      if (num2 < 0) {return num2;} if (num2 > 0) {return num2;}
      comparer = LanguagePrimitives.GenericComparer;
      int leftValue = @this.blockGenValue;
                  int rightValue = obj.blockGenValue;
                  num2 = ((leftValue > rightValue) ? 1 : 0) - ((leftValue < rightValue) ? 1 : 0);
      if (num2 < 0) {return num2;} if (num2 > 0) {return num2;}
      return CompareStateTimings(@this, obj, null);
    }

    /// <summary>
    /// Compares prevPermitFlag, tokenRootIdValue, tokenSpecIdValue and latchMemFlag, then continues
    /// with CompareStateCounters.
    /// </summary>
    internal static int CompareStateLinks(
      Melronor.Runtime.WorkRuntimeState @this
      , Melronor.Runtime.WorkRuntimeState obj
      , Unit unitVar
      ) {
      int num;
      System.Collections.IComparer comparer =
                  LanguagePrimitives.GenericComparer;
      bool left = @this.prevPermitFlag;
                  bool right = obj.prevPermitFlag;
                  num = (left ? 1 : 0) - (right ? 1 : 0);
      if (num < 0) {return num;} if (num > 0) {return num;}
      comparer = LanguagePrimitives.GenericComparer;
      int leftValue = @this.tokenRootIdValue;
                  int rightValue = obj.tokenRootIdValue;
                  int num2 =
                      ((leftValue > rightValue) ? 1 : 0) - ((leftValue < rightValue) ? 1 : 0);
      if (num2 < 0) {return num2;} if (num2 > 0) {return num2;}
      comparer = LanguagePrimitives.GenericComparer;
      leftValue = @this.tokenSpecIdValue;
                  rightValue = obj.tokenSpecIdValue;
                  leftValue = ((leftValue > rightValue) ? 1 : 0) - ((leftValue < rightValue) ? 1 : 0);
      if (leftValue < 0) {return leftValue;} if (leftValue > 0) {return leftValue;}
      comparer = LanguagePrimitives.GenericComparer;
      left = @this.latchMemFlag;
                  right = obj.latchMemFlag;
                  leftValue = (left ? 1 : 0) - (right ? 1 : 0);
      if (leftValue < 0) {return leftValue;} if (leftValue > 0) {return leftValue;}
      return CompareStateCounters(@this, obj, null);
    }

    /// <summary>
    /// First stage of the default WorkRuntimeState ordering. initialFinishedFlag, elapsedMsValue,
    /// execIdValue and prevExecIdValue decide first. Only a tie on all four leads through the
    /// Links, Counters, Timings, Bytes, Arrays, Indexes and Flags stages, in that order. For
    /// example, two states that differ only in tailElapsedMsValue pass through every stage before
    /// CompareStateFlags returns the sign of that difference.
    /// </summary>
    internal static int CompareStateSlots(
      Melronor.Runtime.WorkRuntimeState @this
      , Melronor.Runtime.WorkRuntimeState obj
      , Unit unitVar
      ) {
      int num;
      System.Collections.IComparer comparer =
                  LanguagePrimitives.GenericComparer;
      bool left = @this.initialFinishedFlag;
                  bool right = obj.initialFinishedFlag;
                  num = (left ? 1 : 0) - (right ? 1 : 0);
      if (num < 0) {return num;} if (num > 0) {return num;}
      comparer = LanguagePrimitives.GenericComparer;
      int leftValue = @this.elapsedMsValue;
                  int rightValue = obj.elapsedMsValue;
                  int num2 =
                      ((leftValue > rightValue) ? 1 : 0) - ((leftValue < rightValue) ? 1 : 0);
      if (num2 < 0) {return num2;} if (num2 > 0) {return num2;}
      comparer = LanguagePrimitives.GenericComparer;
      leftValue = @this.execIdValue;
                  rightValue = obj.execIdValue;
                  leftValue = ((leftValue > rightValue) ? 1 : 0) - ((leftValue < rightValue) ? 1 : 0);
      if (leftValue < 0) {return leftValue;} if (leftValue > 0) {return leftValue;}
      comparer = LanguagePrimitives.GenericComparer;
      leftValue = @this.prevExecIdValue;
                  rightValue = obj.prevExecIdValue;
                  leftValue =
                      ((leftValue > rightValue) ? 1 : 0) - ((leftValue < rightValue) ? 1 : 0);
      if (leftValue < 0) {return leftValue;} if (leftValue > 0) {return leftValue;}
      return CompareStateLinks(@this, obj, null);
    }

    /// <summary>
    /// Last stage of the comparer-taking chain. It checks pulseLockedOutFlag first, then the same
    /// four fields as CompareStateFlags. The combined order therefore matches the default chain,
    /// where pulseLockedOutFlag is the last field checked in CompareStateIndexes. All fields here
    /// are bools or ints, so no comparer is needed.
    /// </summary>
    internal static int CompareStateFlagsTail(
      Melronor.Runtime.WorkRuntimeState @this
      , Melronor.Runtime.WorkRuntimeState objTemp
      , Unit unitVar
      ) {
      int result;
      bool left = @this.pulseLockedOutFlag;
                  bool right = objTemp.pulseLockedOutFlag;
                  result = (left ? 1 : 0) - (right ? 1 : 0);
      if (result < 0) {return result;} if (result > 0) {return result;}
      left = @this.pulseExpiredFlag;
                  right = objTemp.pulseExpiredFlag;
                  int num = (left ? 1 : 0) - (right ? 1 : 0);
      if (num < 0) {return num;} if (num > 0) {return num;}
      left = @this.normalEverDrivenFlag;
                  right = objTemp.normalEverDrivenFlag;
                  int num2 = (left ? 1 : 0) - (right ? 1 : 0);
      if (num2 < 0) {return num2;} if (num2 > 0) {return num2;}
      left = @this.tailActiveFlag;
                  right = objTemp.tailActiveFlag;
                  num2 = (left ? 1 : 0) - (right ? 1 : 0);
      if (num2 < 0) {return num2;} if (num2 > 0) {return num2;}
      int leftValue = @this.tailElapsedMsValue;
                  int rightValue = objTemp.tailElapsedMsValue;
                  return ((leftValue > rightValue) ? 1 : 0) - ((leftValue < rightValue) ? 1 : 0);
    }

    /// <summary>
    /// Compares callSenseTonMsValues and callSenseExecPrevValues with comp, then pulseEverOnFlag
    /// and pulseElapsedMsValue, then hands off to CompareStateFlagsTail. The stage boundaries
    /// differ from CompareStateIndexes, but the overall field sequence is the same.
    /// </summary>
    internal static int CompareStateIndexesWith(
      System.Collections.IComparer comp
      , Melronor.Runtime.WorkRuntimeState @this
      , Melronor.Runtime.WorkRuntimeState objTemp
      , Unit unitVar
      ) {
      int num =
                    LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.callSenseTonMsValues,
                      objTemp.callSenseTonMsValues);
      if (num < 0) {return num;} if (num > 0) {return num;}
      int num2 =
                    LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.callSenseExecPrevValues,
                      objTemp.callSenseExecPrevValues);
      if (num2 < 0) {return num2;} if (num2 > 0) {return num2;}
      bool left = @this.pulseEverOnFlag;
                  bool right = objTemp.pulseEverOnFlag;
                  int num3 = (left ? 1 : 0) - (right ? 1 : 0);
      if (num3 < 0) {return num3;} if (num3 > 0) {return num3;}
      int leftValue = @this.pulseElapsedMsValue;
                  int rightValue = objTemp.pulseElapsedMsValue;
                  int num4 =
                      ((leftValue > rightValue) ? 1 : 0) - ((leftValue < rightValue) ? 1 : 0);
      if (num4 < 0) {return num4;} if (num4 > 0) {return num4;}
      return CompareStateFlagsTail(@this, objTemp, null);
    }

    /// <summary>
    /// Compares callPhasesValues, callTargetExecIdValues, callCommandExecIdValues and
    /// callSenseFlagValues through comp, then continues with CompareStateIndexesWith. A positive n
    /// returns immediately, and CompareStateTimingsWith always passes 0.
    /// </summary>
    internal static int CompareStateArraysWith(
      System.Collections.IComparer comp
      , Melronor.Runtime.WorkRuntimeState @this
      , Melronor.Runtime.WorkRuntimeState objTemp
      , int n
      , Unit unitVar
      ) {
      if (n > 0) return n;
      int num =
                    LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.callPhasesValues,
                      objTemp.callPhasesValues);
      if (num < 0) {return num;} if (num > 0) {return num;}
      int num2 =
                    LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.callTargetExecIdValues,
                      objTemp.callTargetExecIdValues);
      if (num2 < 0) {return num2;} if (num2 > 0) {return num2;}
      int num3 =
                    LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.callCommandExecIdValues,
                      objTemp.callCommandExecIdValues);
      if (num3 < 0) {return num3;} if (num3 > 0) {return num3;}
      int num4 =
                    LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.callSenseFlagValues,
                      objTemp.callSenseFlagValues);
      if (num4 < 0) {return num4;} if (num4 > 0) {return num4;}
      return CompareStateIndexesWith(comp, @this, objTemp, null);
    }

    /// <summary>
    /// Compares qCommittedValue, senseFlagsValue, senseTonMsValue and senseExecPrevValue, then
    /// continues with CompareStateArraysWith. The double follows the same rule as in
    /// CompareStateTimings, except that its NaN fallback uses comp instead of GenericComparer.
    /// </summary>
    internal static int CompareStateTimingsWith(
      System.Collections.IComparer comp
      , Melronor.Runtime.WorkRuntimeState @this
      , Melronor.Runtime.WorkRuntimeState objTemp
      , Unit unitVar
      ) {
      int result;
      double leftCommitted = @this.qCommittedValue;
                  double rightCommitted = objTemp.qCommittedValue;
                  result =
                      (leftCommitted < rightCommitted  ? -1 :
                      leftCommitted > rightCommitted  ? 1 :
                      leftCommitted == rightCommitted  ? 0 :
                      LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, leftCommitted,
                      rightCommitted));
      if (result < 0) {return result;} if (result > 0) {return result;}
      int num;
      byte leftFlags = @this.senseFlagsValue;
                  byte rightFlags = objTemp.senseFlagsValue;
                  num = ((leftFlags > rightFlags) ? 1 : 0) - ((leftFlags < rightFlags) ? 1 : 0);
      if (num < 0) {return num;} if (num > 0) {return num;}
      int num2;
      int leftValue = @this.senseTonMsValue;
                  int rightValue = objTemp.senseTonMsValue;
                  num2 =
                      ((leftValue > rightValue) ? 1 : 0) - ((leftValue < rightValue) ? 1 : 0);
      if (num2 < 0) {return num2;} if (num2 > 0) {return num2;}
      leftValue = @this.senseExecPrevValue;
                  rightValue = objTemp.senseExecPrevValue;
                  num2 =
                      ((leftValue > rightValue) ? 1 : 0) - ((leftValue < rightValue) ? 1 : 0);
      if (num2 < 0) {return num2;} if (num2 > 0) {return num2;}
      // num2 is 0 here, so CompareStateArraysWith goes on to compare its own fields.
      return CompareStateArraysWith(comp, @this, objTemp, num2, null);
    }

    /// <summary>
    /// First stage of the comparer-taking WorkRuntimeState chain, starting at
    /// latchResumeRequiredFlag. From there the field order is the same as the default chain from
    /// that field onward. comp is used only for the NaN case of qCommittedValue and for the
    /// call*Values fields. Fields that come earlier in the default order, such as
    /// initialFinishedFlag or everDrivenFlag, are not examined by this chain.
    /// </summary>
    internal static int CompareStateCountersWith(
      System.Collections.IComparer comp
      , Melronor.Runtime.WorkRuntimeState @this
      , Melronor.Runtime.WorkRuntimeState objTemp
      , Unit unitVar
      ) {
      int result;
      bool left = @this.latchResumeRequiredFlag;
                  bool right = objTemp.latchResumeRequiredFlag;
                  result = (left ? 1 : 0) - (right ? 1 : 0);
      if (result < 0) {return result;} if (result > 0) {return result;}
      int num;
      int leftValue = @this.blockGenValue;
                  int rightValue = objTemp.blockGenValue;
                  num = ((leftValue > rightValue) ? 1 : 0) - ((leftValue < rightValue) ? 1 : 0);
      if (num < 0) {return num;} if (num > 0) {return num;}
      leftValue = @this.eligibleSinceScanValue;
                  rightValue = objTemp.eligibleSinceScanValue;
                  num =
                      ((leftValue > rightValue) ? 1 : 0) - ((leftValue < rightValue) ? 1 : 0);
      if (num < 0) {return num;} if (num > 0) {return num;}
      left = @this.outputIntentFlag;
                  right = objTemp.outputIntentFlag;
                  // leftValue is reused to hold the outputIntentFlag result, since its integer
                  // comparison above has already finished.
                  leftValue = (left ? 1 : 0) - (right ? 1 : 0);
      if (leftValue < 0) {return leftValue;} if (leftValue > 0) {return leftValue;}
      return CompareStateTimingsWith(comp, @this, objTemp, null);
    }
  }
}
