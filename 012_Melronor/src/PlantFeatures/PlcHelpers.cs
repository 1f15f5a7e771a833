/*
 * Supplies ordering, hashing and equality for PlcStepDirective values, converts parsed input
 * conditions into scalar values, and queues coerced values into a PlcInstructionObserver's input
 * and override buffers. It also defines small FSharpFunc closures for FSharpList, Seq and Map
 * functions. Comparison runs as a chain: a mode-and-flag stage passes its last result to a primary
 * stage (origin flag and step sets), which ends in a stage over the finished-work set, the
 * virtual-IO flag and the three scalar maps. Closures holding an observer call its
 * resolveInputSlot, whose optional (slot, type name, valid slot) triple matches
 * EnqueueInputValue's parameters. Closures without captured state share a static Instance;
 * capturing ones store constructor arguments in public fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.ArtifactScan;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;
using PlcVarSpec = Melronor.Codegen.TypedPlcIr.PlcVarSpec;

namespace PlantFeatures
{
  internal static partial class PlcHelpers
  {
    /// <summary>
    /// Last stage of the comparer-free ordering chain, reached through ComparePrimaryDirectives.
    /// Fields are compared in a fixed order: finishedWorkSteps, useModelVirtualIoFlag,
    /// observationMap, variableMap, channelInputMap. The first non-zero result is returned, and 0
    /// is returned only when all five match. The F# generic comparer is used for the set and maps,
    /// so the order depends on their elements.
    /// </summary>
    internal static int CompareStepDirectiveFull(PlcStepDirective @this, PlcStepDirective obj, Unit unitVar)
    {
      // An FSharpSet<string> compares structurally by its contents, so two separately built sets
      // holding the same names give 0 here.
      int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(LanguagePrimitives.GenericComparer, @this.finishedWorkSteps, obj.finishedWorkSteps);
      if (num != 0)
        return num;
      // Subtracting 0/1 integers orders false before true: false versus true gives 0 - 1 = -1, and
      // true versus false gives 1.
      int num1 = (@this.useModelVirtualIoFlag ? 1 : 0) - (obj.useModelVirtualIoFlag ? 1 : 0);
      if (num1 != 0)
        return num1;
      // The three maps compare through the same generic comparer. A difference in observationMap
      // decides the order before variableMap or channelInputMap are looked at.
      int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, ScalarValue>>(LanguagePrimitives.GenericComparer, @this.observationMap, obj.observationMap);
      if (num2 != 0)
        return num2;
      int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, ScalarValue>>(LanguagePrimitives.GenericComparer, @this.variableMap, obj.variableMap);
      if (num3 != 0)
        return num3;
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, ScalarValue>>(LanguagePrimitives.GenericComparer, @this.channelInputMap, obj.channelInputMap);
    }

    /// <summary>
    /// Middle stage of the comparer-free chain. n carries the holdPermitGranted result from
    /// CompareDirectiveOrdinal. After that, atOriginFlag and the start, abort and reset step sets
    /// are compared, and ties fall through to CompareStepDirectiveFull.
    /// </summary>
    internal static int ComparePrimaryDirectives(PlcStepDirective @this, PlcStepDirective obj, int n, Unit unitVar)
    {
      // Only a positive n ends the comparison here. CompareDirectiveOrdinal has already returned
      // any negative value itself, so n is 0 or 1 when it arrives from there.
      if (n > 0)
        return n;
      int num1 = (@this.atOriginFlag ? 1 : 0) - (obj.atOriginFlag ? 1 : 0);
      if (num1 != 0)
        return num1;
      // The step sets are checked in the order start, abort, reset. The first set that differs
      // decides the sign.
      int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(LanguagePrimitives.GenericComparer, @this.startSteps, obj.startSteps);
      if (num2 != 0)
        return num2;
      int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(LanguagePrimitives.GenericComparer, @this.abortSteps, obj.abortSteps);
      if (num3 != 0)
        return num3;
      int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(LanguagePrimitives.GenericComparer, @this.resetSteps, obj.resetSteps);
      if (num4 != 0)
        return num4;
      // All primary fields are equal, so the remaining fields decide the order.
      return PlcHelpers.CompareStepDirectiveFull(@this, obj, (Unit) null);
    }

    /// <summary>
    /// Entry of the comparer-free ordering chain. Only a positive n short-circuits. A zero or
    /// negative n is not returned, and comparison continues with modeName, estopSwitchOn,
    /// estopLatchedOn and holdPermitGranted before the primary and full stages. scanValue is not
    /// compared on this path.
    /// </summary>
    internal static int CompareDirectiveOrdinal(PlcStepDirective @this, PlcStepDirective obj, int n, Unit unitVar)
    {
      if (n > 0)
        return n;
      // Ordinal comparison uses UTF-16 code units and ignores culture, so "B" sorts before "a"
      // because 'B' (66) is below 'a' (97).
      int num1 = string.CompareOrdinal(@this.modeName, obj.modeName);
      if (num1 != 0)
        return num1;
      int num2 = (@this.estopSwitchOn ? 1 : 0) - (obj.estopSwitchOn ? 1 : 0);
      if (num2 != 0)
        return num2;
      int num3 = (@this.estopLatchedOn ? 1 : 0) - (obj.estopLatchedOn ? 1 : 0);
      if (num3 != 0)
        return num3;
      int num4 = (@this.holdPermitGranted ? 1 : 0) - (obj.holdPermitGranted ? 1 : 0);
      // Only a negative flag difference returns here. A difference of 1 (true versus false) goes
      // into ComparePrimaryDirectives as n, and its n > 0 check returns it unchanged, so the
      // result still equals the flag difference. A difference of 0 lets the later fields decide.
      if (num4 < 0)
        return num4;
      return PlcHelpers.ComparePrimaryDirectives(@this, obj, num4, (Unit) null);
    }

    /// <summary>
    /// Comparer-taking twin of CompareStepDirectiveFull. Same field order, but the set and map
    /// comparisons use the supplied IComparer. A caller's custom comparer therefore also reaches
    /// the ScalarValue entries inside the maps.
    /// </summary>
    internal static int CompareStepDirectiveWith(
      IComparer comp,
      PlcStepDirective @this,
      PlcStepDirective objTemp,
      Unit unitVar)
    {
      // comp is passed into the generic comparison, so elements are ordered by it and not by the
      // default generic comparer.
      int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(comp, @this.finishedWorkSteps, objTemp.finishedWorkSteps);
      if (num != 0)
        return num;
      int num1 = (@this.useModelVirtualIoFlag ? 1 : 0) - (objTemp.useModelVirtualIoFlag ? 1 : 0);
      if (num1 != 0)
        return num1;
      int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, ScalarValue>>(comp, @this.observationMap, objTemp.observationMap);
      if (num2 != 0)
        return num2;
      int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, ScalarValue>>(comp, @this.variableMap, objTemp.variableMap);
      if (num3 != 0)
        return num3;
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, ScalarValue>>(comp, @this.channelInputMap, objTemp.channelInputMap);
    }

    /// <summary>
    /// Comparer-taking twin of ComparePrimaryDirectives. n is the holdPermitGranted difference from
    /// CompareDirectiveOrdinalWith. Step sets are compared with comp, and ties continue into
    /// CompareStepDirectiveWith.
    /// </summary>
    internal static int ComparePrimaryDirectivesWith(
      IComparer comp,
      PlcStepDirective @this,
      PlcStepDirective objTemp,
      int n,
      Unit unitVar)
    {
      // Same short-circuit as the comparer-free version: only a positive n is returned directly.
      // Zero continues the comparison.
      if (n > 0)
        return n;
      int num1 = (@this.atOriginFlag ? 1 : 0) - (objTemp.atOriginFlag ? 1 : 0);
      if (num1 != 0)
        return num1;
      int num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(comp, @this.startSteps, objTemp.startSteps);
      if (num2 != 0)
        return num2;
      int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(comp, @this.abortSteps, objTemp.abortSteps);
      if (num3 != 0)
        return num3;
      int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(comp, @this.resetSteps, objTemp.resetSteps);
      if (num4 != 0)
        return num4;
      // Everything in the primary stage matched, so the finished-work set, virtual-IO flag and
      // maps decide.
      return PlcHelpers.CompareStepDirectiveWith(comp, @this, objTemp, (Unit) null);
    }

    /// <summary>
    /// Entry of the comparer-taking ordering chain. Unlike CompareDirectiveOrdinal it has no
    /// incoming n and compares scanValue first, then modeName, the two e-stop flags and
    /// holdPermitGranted. After that it continues through ComparePrimaryDirectivesWith and
    /// CompareStepDirectiveWith.
    /// </summary>
    internal static int CompareDirectiveOrdinalWith(
      IComparer comp,
      PlcStepDirective @this,
      PlcStepDirective objTemp,
      Unit unitVar)
    {
      // Two comparisons yield -1, 0 or 1 without subtracting, which could overflow for far-apart
      // values. For example, scanValue 7 against 3 gives 1 - 0 = 1, and 3 against 7 gives 0 - 1 =
      // -1.
      int num1 = (@this.scanValue > objTemp.scanValue ? 1 : 0) - (@this.scanValue < objTemp.scanValue ? 1 : 0);
      if (num1 != 0)
        return num1;
      int num2 = string.CompareOrdinal(@this.modeName, objTemp.modeName);
      if (num2 != 0)
        return num2;
      int num3 = (@this.estopSwitchOn ? 1 : 0) - (objTemp.estopSwitchOn ? 1 : 0);
      if (num3 != 0)
        return num3;
      int num4 = (@this.estopLatchedOn ? 1 : 0) - (objTemp.estopLatchedOn ? 1 : 0);
      if (num4 != 0)
        return num4;
      int num5 = (@this.holdPermitGranted ? 1 : 0) - (objTemp.holdPermitGranted ? 1 : 0);
      // As in the comparer-free chain, a negative difference returns at once. A positive one
      // reaches the next stage as n and is returned by its n > 0 check.
      if (num5 < 0)
        return num5;
      return PlcHelpers.ComparePrimaryDirectivesWith(comp, @this, objTemp, num5, (Unit) null);
    }

    /// <summary>
    /// Folds every field into one int through a repeated mix step: next = constant + (fieldHash +
    /// (prev &lt;&lt; 6) + (prev &gt;&gt; 2)). Each step depends on the one before, so the order
    /// matters. The maps come first, then virtual-IO flag, step sets, boolean flags and modeName,
    /// with scanValue mixed in last. Map and set hashes use comp, while modeName uses
    /// string.GetHashCode.
    /// </summary>
    internal static int HashStepDirective(
      IEqualityComparer comp,
      PlcStepDirective @this,
      Unit unitVar)
    {
      // The fold starts from 0, so the first step reduces to the constant plus the channelInputMap
      // hash.
      int num1 = 0;
      // Each field's contribution is shifted and mixed by later steps. Swapping two fields
      // therefore generally changes the result.
      int num2 = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, ScalarValue>>(comp, @this.channelInputMap) + ((num1 << 6) + (num1 >> 2)));
      int num3 = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, ScalarValue>>(comp, @this.variableMap) + ((num2 << 6) + (num2 >> 2)));
      int num4 = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, ScalarValue>>(comp, @this.observationMap) + ((num3 << 6) + (num3 >> 2)));
      // Booleans add 0 or 1 before mixing, so a flipped flag changes every later step of the fold.
      int num5 = -1640531527 + ((@this.useModelVirtualIoFlag ? 1 : 0) + ((num4 << 6) + (num4 >> 2)));
      int num6 = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, @this.finishedWorkSteps) + ((num5 << 6) + (num5 >> 2)));
      int num7 = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, @this.resetSteps) + ((num6 << 6) + (num6 >> 2)));
      int num8 = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, @this.abortSteps) + ((num7 << 6) + (num7 >> 2)));
      int num9 = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, @this.startSteps) + ((num8 << 6) + (num8 >> 2)));
      int num10 = -1640531527 + ((@this.atOriginFlag ? 1 : 0) + ((num9 << 6) + (num9 >> 2)));
      int num11 = -1640531527 + ((@this.holdPermitGranted ? 1 : 0) + ((num10 << 6) + (num10 >> 2)));
      int num12 = -1640531527 + ((@this.estopLatchedOn ? 1 : 0) + ((num11 << 6) + (num11 >> 2)));
      int num13 = -1640531527 + ((@this.estopSwitchOn ? 1 : 0) + ((num12 << 6) + (num12 >> 2)));
      int num14 = -1640531527;
      string modeName = @this.modeName;
      int num15;
      // A null modeName contributes 0 rather than throwing, so a directive without a mode name can
      // still be hashed.
      if (modeName == null)
        num15 = 0;
      else
        num15 = modeName.GetHashCode();
      int num16 = num14 + (num15 + ((num13 << 6) + (num13 >> 2)));
      // scanValue is added as its raw integer value, then mixed with everything before it, and the
      // result is returned.
      int num17 = -1640531527 + (@this.scanValue + ((num16 << 6) + (num16 >> 2)));
      return num17;
    }

    /// <summary>
    /// Equality through the supplied IEqualityComparer over atOriginFlag, the four step sets,
    /// useModelVirtualIoFlag and the three maps. It returns false at the first mismatch, checking
    /// cheap booleans before the sets and maps. modeName, the e-stop flags, holdPermitGranted and
    /// scanValue are not examined here.
    /// </summary>
    internal static bool EqualsStepDirective(PlcStepDirective @this, PlcStepDirective obj, IEqualityComparer comp, Unit unitVar)
    {
      // Checking the boolean first avoids the set and map comparisons when the flags already
      // differ.
      if (@this.atOriginFlag == obj.atOriginFlag)
      {
        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpSet<string>>(comp, @this.startSteps, obj.startSteps))
        {
          if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpSet<string>>(comp, @this.abortSteps, obj.abortSteps))
          {
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpSet<string>>(comp, @this.resetSteps, obj.resetSteps))
            {
              if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpSet<string>>(comp, @this.finishedWorkSteps, obj.finishedWorkSteps))
              {
                if (@this.useModelVirtualIoFlag == obj.useModelVirtualIoFlag)
                {
                  if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, ScalarValue>>(comp, @this.observationMap, obj.observationMap))
                  {
                    // All earlier fields matched, so the result is just whether channelInputMap
                    // matches.
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, ScalarValue>>(comp, @this.variableMap, obj.variableMap))
                      return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, ScalarValue>>(comp, @this.channelInputMap, obj.channelInputMap);
                    return false;
                  }
                  return false;
                }
                return false;
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return false;
    }

    /// <summary>
    /// Comparer-free equality using FSharp.Core's ER (equivalence-relation) generic equality. Under
    /// ER a floating NaN compares equal to itself inside the sets and maps. It checks
    /// holdPermitGranted and atOriginFlag, then the four step sets, useModelVirtualIoFlag and the
    /// three maps. It stops at the first mismatch.
    /// </summary>
    internal static bool EqualsStepDirectiveStructural(PlcStepDirective @this, PlcStepDirective obj, Unit unitVar)
    {
      // holdPermitGranted is part of this check but not of EqualsStepDirective, so the two can
      // disagree for directives that differ only in that flag.
      if (@this.holdPermitGranted == obj.holdPermitGranted)
      {
        if (@this.atOriginFlag == obj.atOriginFlag)
        {
          // ER equality on the sets compares their string contents, not object identity.
          if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpSet<string>>(@this.startSteps, obj.startSteps))
          {
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpSet<string>>(@this.abortSteps, obj.abortSteps))
            {
              if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpSet<string>>(@this.resetSteps, obj.resetSteps))
              {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpSet<string>>(@this.finishedWorkSteps, obj.finishedWorkSteps))
                {
                  if (@this.useModelVirtualIoFlag == obj.useModelVirtualIoFlag)
                  {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, ScalarValue>>(@this.observationMap, obj.observationMap))
                    {
                      if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, ScalarValue>>(@this.variableMap, obj.variableMap))
                        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, ScalarValue>>(@this.channelInputMap, obj.channelInputMap);
                      return false;
                    }
                    return false;
                  }
                  return false;
                }
                return false;
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return false;
    }

    /// <summary>
    /// Derives one representative scalar for an input condition, parsed against the input's
    /// ScalarKind. A null result (F# None) means no value could be chosen. Parsing goes through
    /// IoBindingBuilderV2.tryParseScalarLiteral, so what counts as a literal is decided there. A
    /// range uses its lower bound, a set its first item, and a comparison its right-hand side,
    /// adjusted per operator.
    /// </summary>
    internal static FSharpOption<ScalarValue> ScalarFromCondition(ScalarKind iKind, AstInputCondition cond)
    {
      // For a range only lo is parsed, so the chosen value sits at the low end of the range.
      if (cond is AstInputCondition.InputRange inputRange)
        return IoBindingBuilderV2.tryParseScalarLiteral(iKind, inputRange.lo);
      if (cond is AstInputCondition.InputSet inputSet)
      {
        // TailOrNull is null only for the empty F# list, so this branch runs for any set with at
        // least one item and parses its head. An empty set yields None.
        if (inputSet.items.TailOrNull != null)
          return IoBindingBuilderV2.tryParseScalarLiteral(iKind, inputSet.items.HeadOrDefault);
        return null;
      }
      // Any condition that is neither a range nor a set is treated as a comparison. A condition of
      // some other case would make this cast throw.
      AstInputCondition.InputCompare inputCompare = (AstInputCondition.InputCompare) cond;
      string op = inputCompare.op;
      // "==" and "=" are both accepted as equality spellings.
      if (op == "==" || op == "=")
      {
        FSharpOption<ScalarValue> scalarValue = IoBindingBuilderV2.tryParseScalarLiteral(iKind, inputCompare.rhs);
        if (scalarValue != null)
          return FSharpOption<ScalarValue>.Some(scalarValue.Value);
        // When the right side does not parse but the input is boolean, equality falls back to
        // true. An unparsable comparison on a boolean input therefore still produces a value.
        if (iKind.Equals(ScalarKind.BooleanKind, LanguagePrimitives.GenericEqualityComparer))
          return FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(true));
        return null;
      }
      // For inequality the code picks a value that differs from the right side: a parsed boolean
      // is negated, and a parsed integer gets 1 added (right side 5 yields 6). A parse failure or
      // any other value kind yields None.
      if (op == "!=" || op == "<>")
      {
        FSharpOption<ScalarValue> scalarValue = IoBindingBuilderV2.tryParseScalarLiteral(iKind, inputCompare.rhs);
        if (scalarValue == null)
          return null;
        if (scalarValue.Value is ScalarValue.BooleanValue booleanValue)
          return FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(!booleanValue.Item));
        if (scalarValue.Value is ScalarValue.IntegerValue integerValue)
          return FSharpOption<ScalarValue>.Some(ScalarValue.NewIntegerValue(integerValue.Item + 1));
        return null;
      }
      // Any other operator, such as an ordering comparison, falls back to the right-hand literal
      // itself.
      return IoBindingBuilderV2.tryParseScalarLiteral(iKind, inputCompare.rhs);
    }

    /// <summary>
    /// Finds the input symbols for an input spec. If the spec names a channel, the channel is
    /// looked up in inputSymsByChannel, first as written and then upper-cased with the invariant
    /// culture. A non-empty list found there wins outright. Otherwise fallbackNames is filtered
    /// down to names that are keys of byName.
    /// </summary>
    internal static FSharpList<string> ResolveInputSymbols(
      FSharpMap<string, FSharpList<string>> inputSymsByChannel,
      FSharpMap<string, PlcVarSpec> byName,
      AstInputSpec inp,
      FSharpList<string> fallbackNames)
    {
      FSharpList<string> fallbackNames1;
      FSharpOption<string> fsharpOption1 = inp.ChannelOpt;
      if (fsharpOption1 != null)
      {
        // The ?? operator works because F# None is null. The upper-case lookup runs only when the
        // exact-case key is missing, so "conv1" can match a key "CONV1".
        FSharpOption<FSharpList<string>> fsharpOption2 = MapModule.TryFind<string, FSharpList<string>>(fsharpOption1.Value, inputSymsByChannel) ?? MapModule.TryFind<string, FSharpList<string>>(fsharpOption1.Value.ToUpperInvariant(), inputSymsByChannel);
        fallbackNames1 = fsharpOption2 != null ? fsharpOption2.Value : FSharpList<string>.Empty;
      }
      else
        fallbackNames1 = FSharpList<string>.Empty;
      // A channel that maps to an empty list is treated like a missing channel and uses the
      // filtered fallback. Filtering keeps fallbackNames' order and drops names that are not in
      // byName.
      return fallbackNames1.TailOrNull != null ? fallbackNames1 : ListModule.Filter<string>(new PlcHelpers.KeyExistsFilter(byName), fallbackNames);
    }

    /// <summary>
    /// Queues one value for an input slot. The value is first coerced to the PLC data type named by
    /// dt through the observer's coerceForPlcType. A value that cannot be coerced is dropped
    /// silently, and nothing is queued.
    /// </summary>
    internal static void EnqueueInputValue(
      PlcInstructionObserver @this,
      int slot,
      string dt,
      int validSlot,
      ScalarValue value)
    {
      PlcInstructionObserver instructionObserver = @this;
      // Coercion happens before buffering, so inputBuf only ever receives values already shaped
      // for the slot's PLC type.
      FSharpOption<ScalarValue> scalarValue = instructionObserver.coerceForPlcType(dt, value);
      if (scalarValue == null)
        return;
      ScalarValue valOpt = scalarValue.Value;
      // The entry keeps slot, coerced value and validSlot together, so the valid slot travels with
      // the value it belongs to.
      instructionObserver.inputBuf.Add(new Tuple<int, ScalarValue, int>(slot, valOpt, validSlot));
    }

    /// <summary>
    /// Adapter for the optional (slot, type name, valid slot) triple that resolveInputSlot
    /// produces. Item1, Item2 and Item3 map to slot, dt and validSlot of EnqueueInputValue.
    /// </summary>
    internal static void EnqueueInputValueBySlot(
      PlcInstructionObserver @this,
      FSharpOption<Tuple<int, string, int>> slotOpt,
      ScalarValue value)
    {
      // An unresolved symbol (None) is ignored, so callers can pass resolveInputSlot's result
      // straight through.
      if (slotOpt == null)
        return;
      FSharpOption<Tuple<int, string, int>> fsharpOption = slotOpt;
      Tuple<int, string, int> tpl = fsharpOption.Value;
      PlcHelpers.EnqueueInputValue(@this, tpl.Item1, tpl.Item2, tpl.Item3, value);
    }

    /// <summary>
    /// Queues a coerced value into overrideBuf for an optional (slot, type name) pair. This is the
    /// same pattern as EnqueueInputValue, but without a valid slot, and the result goes to a
    /// separate buffer.
    /// </summary>
    internal static void EnqueueOverrideValue(
      PlcInstructionObserver @this,
      FSharpOption<Tuple<int, string>> ovOpt,
      ScalarValue value)
    {
      PlcInstructionObserver instructionObserver = @this;
      // A missing override target means nothing is queued.
      if (ovOpt == null)
        return;
      FSharpOption<Tuple<int, string>> fsharpOption = ovOpt;
      int slot = fsharpOption.Value.Item1;
      string dt = fsharpOption.Value.Item2;
      FSharpOption<ScalarValue> scalarValue = instructionObserver.coerceForPlcType(dt, value);
      if (scalarValue == null)
        return;
      ScalarValue valOpt = scalarValue.Value;
      // Only values that coerceForPlcType accepted reach overrideBuf. A rejected coercion returns
      // above without adding anything.
      instructionObserver.overrideBuf.Add(new Tuple<int, ScalarValue>(slot, valOpt));
    }

    /// <summary>
    /// Chooser over PLC variable specs: returns (OwnerWorkId, Name) for command inputs whose name
    /// starts with "CMD_START_". Any other spec gives None, so a Choose call skips it.
    /// </summary>
    [Serializable]
    internal sealed class CommandStartSelector : 
      FSharpFunc<PlcVarSpec, FSharpOption<Tuple<string, string>>>
    {
      [DebuggerNonUserCode]
      internal CommandStartSelector()
      {
      }

      public override FSharpOption<Tuple<string, string>> Invoke(PlcVarSpec v)
      {
        // All three tests must hold: role "COMMAND_INPUT", the ordinal prefix "CMD_START_", and an
        // owner id other than "". A command input with an empty owner is skipped.
        return string.Equals(v.Role, "COMMAND_INPUT") && v.Name.StartsWith("CMD_START_", StringComparison.Ordinal) && !string.Equals(v.OwnerWorkId, "") ? FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(v.OwnerWorkId, v.Name)) : null;
      }

      /// <summary>
      /// The closure captures nothing, so one shared instance serves every call.
      /// </summary>
      internal static readonly PlcHelpers.CommandStartSelector Instance = new PlcHelpers.CommandStartSelector();
    }

    /// <summary>
    /// Projection from a variable spec to its Name, used by GroupedDistinctVarNames.
    /// </summary>
    [Serializable]
    internal sealed class VarNameSelector : 
      FSharpFunc<PlcVarSpec, string>
    {
      [DebuggerNonUserCode]
      internal VarNameSelector()
      {
      }

      public override string Invoke(PlcVarSpec v)
      {
        return v.Name;
      }

      internal static readonly PlcHelpers.VarNameSelector Instance = new PlcHelpers.VarNameSelector();
    }

    /// <summary>
    /// Turns one (work id, specs) group into (work id, distinct variable names). Names keep the
    /// order of their first appearance in the group.
    /// </summary>
    [Serializable]
    internal sealed class GroupedDistinctVarNames : 
      FSharpFunc<Tuple<string, FSharpList<PlcVarSpec>>, Tuple<string, FSharpList<string>>>
    {
      [DebuggerNonUserCode]
      internal GroupedDistinctVarNames()
      {
      }

      public override Tuple<string, FSharpList<string>> Invoke(
        Tuple<string, FSharpList<PlcVarSpec>> tupledArg)
      {
        string wid = tupledArg.Item1;
        FSharpList<PlcVarSpec> source = tupledArg.Item2;
        // List.distinct keeps the first occurrence, so names [A; B; A] become [A; B].
        return new Tuple<string, FSharpList<string>>(wid, ListModule.Distinct<string>(ListModule.Map<PlcVarSpec, string>(PlcHelpers.VarNameSelector.Instance, source)));
      }

      internal static readonly PlcHelpers.GroupedDistinctVarNames Instance = new PlcHelpers.GroupedDistinctVarNames();
    }

    /// <summary>
    /// Projection from a variable spec to its OwnerWorkId, suitable as a grouping key.
    /// </summary>
    [Serializable]
    internal sealed class OwnerWorkIdSelector : 
      FSharpFunc<PlcVarSpec, string>
    {
      [DebuggerNonUserCode]
      internal OwnerWorkIdSelector()
      {
      }

      public override string Invoke(PlcVarSpec v)
      {
        return v.OwnerWorkId;
      }

      internal static readonly PlcHelpers.OwnerWorkIdSelector Instance = new PlcHelpers.OwnerWorkIdSelector();
    }

    /// <summary>
    /// Filter that keeps command inputs whose name starts with "API_" (ordinal) and whose owner id
    /// is not "".
    /// </summary>
    [Serializable]
    internal sealed class ApiCommandInputFilter : 
      FSharpFunc<PlcVarSpec, bool>
    {
      [DebuggerNonUserCode]
      internal ApiCommandInputFilter()
      {
      }

      public override bool Invoke(PlcVarSpec v)
      {
        return string.Equals(v.Role, "COMMAND_INPUT") && v.Name.StartsWith("API_", StringComparison.Ordinal) && !string.Equals(v.OwnerWorkId, "");
      }

      internal static readonly PlcHelpers.ApiCommandInputFilter Instance = new PlcHelpers.ApiCommandInputFilter();
    }

    /// <summary>
    /// Chooser that returns (OwnerWorkId, Name) for specs with role "HMI_JOG_REQ" and an owner id
    /// other than "". The name is not tested.
    /// </summary>
    [Serializable]
    internal sealed class JogRequestSelector : 
      FSharpFunc<PlcVarSpec, FSharpOption<Tuple<string, string>>>
    {
      [DebuggerNonUserCode]
      internal JogRequestSelector()
      {
      }

      public override FSharpOption<Tuple<string, string>> Invoke(PlcVarSpec v)
      {
        return string.Equals(v.Role, "HMI_JOG_REQ") && !string.Equals(v.OwnerWorkId, "") ? FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(v.OwnerWorkId, v.Name)) : null;
      }

      internal static readonly PlcHelpers.JogRequestSelector Instance = new PlcHelpers.JogRequestSelector();
    }

    /// <summary>
    /// Projection from a variable spec to its Name, used by GroupedDistinctVarNameLists.
    /// </summary>
    [Serializable]
    internal sealed class VarNameProjection : 
      FSharpFunc<PlcVarSpec, string>
    {
      [DebuggerNonUserCode]
      internal VarNameProjection()
      {
      }

      public override string Invoke(PlcVarSpec v)
      {
        return v.Name;
      }

      internal static readonly PlcHelpers.VarNameProjection Instance = new PlcHelpers.VarNameProjection();
    }

    /// <summary>
    /// Same shape as GroupedDistinctVarNames: maps a (work id, specs) group to (work id, distinct
    /// names in first-seen order), using VarNameProjection.
    /// </summary>
    [Serializable]
    internal sealed class GroupedDistinctVarNameLists : 
      FSharpFunc<Tuple<string, FSharpList<PlcVarSpec>>, Tuple<string, FSharpList<string>>>
    {
      [DebuggerNonUserCode]
      internal GroupedDistinctVarNameLists()
      {
      }

      public override Tuple<string, FSharpList<string>> Invoke(
        Tuple<string, FSharpList<PlcVarSpec>> tupledArg)
      {
        string wid = tupledArg.Item1;
        FSharpList<PlcVarSpec> source = tupledArg.Item2;
        return new Tuple<string, FSharpList<string>>(wid, ListModule.Distinct<string>(ListModule.Map<PlcVarSpec, string>(PlcHelpers.VarNameProjection.Instance, source)));
      }

      internal static readonly PlcHelpers.GroupedDistinctVarNameLists Instance = new PlcHelpers.GroupedDistinctVarNameLists();
    }

    /// <summary>
    /// Projection from a variable spec to its SourceName.
    /// </summary>
    [Serializable]
    internal sealed class SourceNameSelector : 
      FSharpFunc<PlcVarSpec, string>
    {
      [DebuggerNonUserCode]
      internal SourceNameSelector()
      {
      }

      public override string Invoke(PlcVarSpec v)
      {
        return v.SourceName;
      }

      internal static readonly PlcHelpers.SourceNameSelector Instance = new PlcHelpers.SourceNameSelector();
    }

    /// <summary>
    /// Filter for specs whose Direction is "input", whose Role is "관측 입력", and whose SourceName is
    /// not "".
    /// </summary>
    [Serializable]
    internal sealed class ObservedInputFilter : 
      FSharpFunc<PlcVarSpec, bool>
    {
      [DebuggerNonUserCode]
      internal ObservedInputFilter()
      {
      }

      public override bool Invoke(PlcVarSpec v)
      {
        // Role and direction are matched with exact, case-sensitive string equality.
        return string.Equals(v.Direction, "input") && string.Equals(v.Role, "관측 입력") && !string.Equals(v.SourceName, "");
      }

      internal static readonly PlcHelpers.ObservedInputFilter Instance = new PlcHelpers.ObservedInputFilter();
    }

    /// <summary>
    /// Chooser for specs with Direction "input" and Role "변수 입력" and a SourceName other than "". It
    /// yields (SourceName, Name), so the source name comes first in the pair.
    /// </summary>
    [Serializable]
    internal sealed class VariableInputPairSelector : 
      FSharpFunc<PlcVarSpec, FSharpOption<Tuple<string, string>>>
    {
      [DebuggerNonUserCode]
      internal VariableInputPairSelector()
      {
      }

      public override FSharpOption<Tuple<string, string>> Invoke(PlcVarSpec v)
      {
        return string.Equals(v.Direction, "input") && string.Equals(v.Role, "변수 입력") && !string.Equals(v.SourceName, "") ? FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(v.SourceName, v.Name)) : null;
      }

      internal static readonly PlcHelpers.VariableInputPairSelector Instance = new PlcHelpers.VariableInputPairSelector();
    }

    /// <summary>
    /// Keys an HMI writable-parameter binding by its QualifiedName, producing pairs suitable for
    /// building a map.
    /// </summary>
    [Serializable]
    internal sealed class WritableParamByQualifiedName : 
      FSharpFunc<HmiWritableParamBinding, Tuple<string, HmiWritableParamBinding>>
    {
      [DebuggerNonUserCode]
      internal WritableParamByQualifiedName()
      {
      }

      public override Tuple<string, HmiWritableParamBinding> Invoke(HmiWritableParamBinding wp)
      {
        return new Tuple<string, HmiWritableParamBinding>(wp.QualifiedName, wp);
      }

      internal static readonly PlcHelpers.WritableParamByQualifiedName Instance = new PlcHelpers.WritableParamByQualifiedName();
    }

    /// <summary>
    /// Keys a variable spec by Name. When a map is built from these pairs, later specs with a
    /// repeated name replace earlier ones.
    /// </summary>
    [Serializable]
    internal sealed class SpecByName : 
      FSharpFunc<PlcVarSpec, Tuple<string, PlcVarSpec>>
    {
      [DebuggerNonUserCode]
      internal SpecByName()
      {
      }

      public override Tuple<string, PlcVarSpec> Invoke(PlcVarSpec v)
      {
        return new Tuple<string, PlcVarSpec>(v.Name, v);
      }

      internal static readonly PlcHelpers.SpecByName Instance = new PlcHelpers.SpecByName();
    }

    /// <summary>
    /// Projection to the second string of a pair, used by GroupedSecondItems.
    /// </summary>
    [Serializable]
    internal sealed class SecondItemSelector : 
      FSharpFunc<Tuple<string, string>, string>
    {
      [DebuggerNonUserCode]
      internal SecondItemSelector()
      {
      }

      public override string Invoke(Tuple<string, string> tupledArg)
      {
        return tupledArg.Item2;
      }

      internal static readonly PlcHelpers.SecondItemSelector Instance = new PlcHelpers.SecondItemSelector();
    }

    /// <summary>
    /// Maps a (work id, pairs) group to (work id, distinct second items) in first-seen order. For
    /// example, [(W, a); (W, b); (W, a)] gives (W, [a; b]).
    /// </summary>
    [Serializable]
    internal sealed class GroupedSecondItems : 
      FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>>
    {
      [DebuggerNonUserCode]
      internal GroupedSecondItems()
      {
      }

      public override Tuple<string, FSharpList<string>> Invoke(
        Tuple<string, FSharpList<Tuple<string, string>>> tupledArg)
      {
        string wid = tupledArg.Item1;
        FSharpList<Tuple<string, string>> source = tupledArg.Item2;
        return new Tuple<string, FSharpList<string>>(wid, ListModule.Distinct<string>(ListModule.Map<Tuple<string, string>, string>(PlcHelpers.SecondItemSelector.Instance, source)));
      }

      internal static readonly PlcHelpers.GroupedSecondItems Instance = new PlcHelpers.GroupedSecondItems();
    }

    /// <summary>
    /// Projection to the first string of a pair.
    /// </summary>
    [Serializable]
    internal sealed class FirstItemSelector : 
      FSharpFunc<Tuple<string, string>, string>
    {
      [DebuggerNonUserCode]
      internal FirstItemSelector()
      {
      }

      public override string Invoke(Tuple<string, string> tupledArg)
      {
        return tupledArg.Item1;
      }

      internal static readonly PlcHelpers.FirstItemSelector Instance = new PlcHelpers.FirstItemSelector();
    }

    /// <summary>
    /// Keys a variable spec by Name, the same as SpecByName.
    /// </summary>
    [Serializable]
    internal sealed class SpecByNameAlt : 
      FSharpFunc<PlcVarSpec, Tuple<string, PlcVarSpec>>
    {
      [DebuggerNonUserCode]
      internal SpecByNameAlt()
      {
      }

      public override Tuple<string, PlcVarSpec> Invoke(PlcVarSpec v)
      {
        return new Tuple<string, PlcVarSpec>(v.Name, v);
      }

      internal static readonly PlcHelpers.SpecByNameAlt Instance = new PlcHelpers.SpecByNameAlt();
    }

    /// <summary>
    /// Filter that keeps only keys present in the captured byName map. ResolveInputSymbols builds
    /// one per call to filter its fallback names.
    /// </summary>
    [Serializable]
    internal sealed class KeyExistsFilter : FSharpFunc<string, bool>
    {
      /// <summary>
      /// The map is captured at construction and read on each Invoke.
      /// </summary>
      public FSharpMap<string, PlcVarSpec> byName;

      [DebuggerNonUserCode]
      internal KeyExistsFilter(FSharpMap<string, PlcVarSpec> byName)
      {
        this.byName = byName;
      }

      public override bool Invoke(string key)
      {
        return this.byName.ContainsKey(key);
      }
    }

    /// <summary>
    /// Chooser for GOING-role specs that have an owner id other than "" and a name of the form "W_"
    /// + middle + "_GOING". It yields (OwnerWorkId, middle).
    /// </summary>
    [Serializable]
    internal sealed class GoingSignalSelector : 
      FSharpFunc<PlcVarSpec, FSharpOption<Tuple<string, string>>>
    {
      [DebuggerNonUserCode]
      internal GoingSignalSelector()
      {
      }

      public override FSharpOption<Tuple<string, string>> Invoke(PlcVarSpec v)
      {
        if (string.Equals(v.Role, "GOING") && !string.Equals(v.OwnerWorkId, "") && v.Name.StartsWith("W_", StringComparison.Ordinal) && v.Name.EndsWith("_GOING", StringComparison.Ordinal))
        {
          int length = v.Name.Length;
          // Substring(2, length - 8) drops the 2-character "W_" prefix and the 6-character
          // "_GOING" suffix. For example, "W_PUMP1_GOING" (13 characters) gives Substring(2, 5) =
          // "PUMP1", and "W__GOING" gives "".
          string str = v.Name.Substring(2, length - 8);
          return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(v.OwnerWorkId, str));
        }
        return null;
      }

      internal static readonly PlcHelpers.GoingSignalSelector Instance = new PlcHelpers.GoingSignalSelector();
    }

    /// <summary>
    /// Forwarding closure: Invoke passes its int straight to the wrapped InnerFunc. It is the
    /// second stage returned by SlotFormatterCurried.
    /// </summary>
    [Serializable]
    internal sealed class SlotFormatterInner : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> InnerFunc;

      [DebuggerNonUserCode]
      internal SlotFormatterInner(FSharpFunc<int, string> clo2)
      {
        this.InnerFunc = clo2;
      }

      public override string Invoke(int arg20)
      {
        return this.InnerFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-stage curried wrapper. Applying a string calls FirstStage and wraps the int-to-string
    /// function it returns in a SlotFormatterInner. The formatting itself happens in FirstStage.
    /// </summary>
    [Serializable]
    internal sealed class SlotFormatterCurried : 
      FSharpFunc<string, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> FirstStage;

      [DebuggerNonUserCode]
      internal SlotFormatterCurried(FSharpFunc<string, FSharpFunc<int, string>> clo1)
      {
        this.FirstStage = clo1;
      }

      public override FSharpFunc<int, string> Invoke(string arg10)
      {
        // FirstStage runs once per string argument, and its result is kept by the inner wrapper
        // for the int step.
        FSharpFunc<int, string> clo2 = this.FirstStage.Invoke(arg10);
        return new PlcHelpers.SlotFormatterInner(clo2);
      }
    }

    /// <summary>
    /// Predicate telling whether an IR work is the target of the captured call spec.
    /// </summary>
    [Serializable]
    internal sealed class WorkMatchesCallTarget : FSharpFunc<IrWork, bool>
    {
      public IrCallSpec CallSpec;

      [DebuggerNonUserCode]
      internal WorkMatchesCallTarget(IrCallSpec cb)
      {
        this.CallSpec = cb;
      }

      public override bool Invoke(IrWork tw)
      {
        // A direct match happens when the work's Id or QualifiedId equals the call's TargetWorkId.
        if (string.Equals(tw.Id, this.CallSpec.TargetWorkId) || string.Equals(tw.QualifiedId, this.CallSpec.TargetWorkId))
          return true;
        // Otherwise the system names must match and the work's SourceName must equal TargetWorkId.
        // The target id is therefore read as a work name inside the named system.
        return string.Equals(tw.SystemName, this.CallSpec.TargetSystemName) && string.Equals(tw.SourceName, this.CallSpec.TargetWorkId);
      }
    }

    /// <summary>
    /// Forwarding closure for the last int step of SlotFormatterCurried3's chain. It passes its
    /// argument to InnerFunc.
    /// </summary>
    [Serializable]
    internal sealed class SlotFormatterInner2 : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> InnerFunc;

      [DebuggerNonUserCode]
      internal SlotFormatterInner2(FSharpFunc<int, string> clo3)
      {
        this.InnerFunc = clo3;
      }

      public override string Invoke(int arg30)
      {
        return this.InnerFunc.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle stage: applying the first int gets the next function from InnerFunc and wraps it in a
    /// SlotFormatterInner2.
    /// </summary>
    [Serializable]
    internal sealed class SlotFormatterCurried2 : FSharpFunc<int, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, string>> InnerFunc;

      [DebuggerNonUserCode]
      internal SlotFormatterCurried2(FSharpFunc<int, FSharpFunc<int, string>> clo2)
      {
        this.InnerFunc = clo2;
      }

      public override FSharpFunc<int, string> Invoke(int arg20)
      {
        FSharpFunc<int, string> clo3 = this.InnerFunc.Invoke(arg20);
        return new PlcHelpers.SlotFormatterInner2(clo3);
      }
    }

    /// <summary>
    /// Three-argument curried wrapper (string, int, int). Each stage applies the wrapped function
    /// and returns the next wrapper. The string is given to FirstStage once, and the first int once
    /// per call of the middle stage.
    /// </summary>
    [Serializable]
    internal sealed class SlotFormatterCurried3 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> FirstStage;

      [DebuggerNonUserCode]
      internal SlotFormatterCurried3(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> clo1)
      {
        this.FirstStage = clo1;
      }

      public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg10)
      {
        FSharpFunc<int, FSharpFunc<int, string>> clo2 = this.FirstStage.Invoke(arg10);
        return new PlcHelpers.SlotFormatterCurried2(clo2);
      }
    }

    /// <summary>
    /// Key selector returning the symbol of a (symbol, value) pair, used for DistinctBy in
    /// GroupedDistinctValues.
    /// </summary>
    [Serializable]
    internal sealed class SymbolSelector : 
      FSharpFunc<Tuple<string, ScalarValue>, string>
    {
      [DebuggerNonUserCode]
      internal SymbolSelector()
      {
      }

      public override string Invoke(Tuple<string, ScalarValue> tupledArg)
      {
        return tupledArg.Item1;
      }

      internal static readonly PlcHelpers.SymbolSelector Instance = new PlcHelpers.SymbolSelector();
    }

    /// <summary>
    /// Reduces a (key, symbol, value) triple to (symbol, value). The first item is read but not
    /// kept.
    /// </summary>
    [Serializable]
    internal sealed class PairWithValue : 
      FSharpFunc<Tuple<string, string, ScalarValue>, Tuple<string, ScalarValue>>
    {
      [DebuggerNonUserCode]
      internal PairWithValue()
      {
      }

      public override Tuple<string, ScalarValue> Invoke(Tuple<string, string, ScalarValue> tupledArg)
      {
        string item1 = tupledArg.Item1;
        string symbol = tupledArg.Item2;
        ScalarValue valOpt = tupledArg.Item3;
        return new Tuple<string, ScalarValue>(symbol, valOpt);
      }

      internal static readonly PlcHelpers.PairWithValue Instance = new PlcHelpers.PairWithValue();
    }

    /// <summary>
    /// Maps a (key, triples) group to (key, list of (symbol, value)) with one entry per symbol. The
    /// first value seen for a symbol wins.
    /// </summary>
    [Serializable]
    internal sealed class GroupedDistinctValues : FSharpFunc<Tuple<string, IEnumerable<Tuple<string, string, ScalarValue>>>, Tuple<string, FSharpList<Tuple<string, ScalarValue>>>>
    {
      [DebuggerNonUserCode]
      internal GroupedDistinctValues()
      {
      }

      public override Tuple<string, FSharpList<Tuple<string, ScalarValue>>> Invoke(Tuple<string, IEnumerable<Tuple<string, string, ScalarValue>>> tupledArg)
      {
        string item1 = tupledArg.Item1;
        IEnumerable<Tuple<string, string, ScalarValue>> source = tupledArg.Item2;
        // The pipeline maps triples to pairs, runs DistinctBy on the symbol, then builds a list.
        // For example, (A, true) then (A, false) leaves only (A, true), and order follows first
        // appearance.
        return new Tuple<string, FSharpList<Tuple<string, ScalarValue>>>(item1, SeqModule.ToList<Tuple<string, ScalarValue>>(SeqModule.DistinctBy<Tuple<string, ScalarValue>, string>(PlcHelpers.SymbolSelector.Instance, SeqModule.Map<Tuple<string, string, ScalarValue>, Tuple<string, ScalarValue>>(PlcHelpers.PairWithValue.Instance, source))));
      }

      internal static readonly PlcHelpers.GroupedDistinctValues Instance = new PlcHelpers.GroupedDistinctValues();
    }

    /// <summary>
    /// Projection to the first item of a (key, symbol, value) triple, suitable as a grouping key.
    /// </summary>
    [Serializable]
    internal sealed class FirstItemOfTriple : 
      FSharpFunc<Tuple<string, string, ScalarValue>, string>
    {
      [DebuggerNonUserCode]
      internal FirstItemOfTriple()
      {
      }

      public override string Invoke(Tuple<string, string, ScalarValue> tupledArg)
      {
        return tupledArg.Item1;
      }

      internal static readonly PlcHelpers.FirstItemOfTriple Instance = new PlcHelpers.FirstItemOfTriple();
    }

    /// <summary>
    /// Chooser that returns the symbol only when the triple's value is a BooleanValue. Triples with
    /// any other value kind are dropped.
    /// </summary>
    [Serializable]
    internal sealed class LiteralStringSelector : 
      FSharpFunc<Tuple<string, string, ScalarValue>, FSharpOption<string>>
    {
      [DebuggerNonUserCode]
      internal LiteralStringSelector()
      {
      }

      public override FSharpOption<string> Invoke(Tuple<string, string, ScalarValue> tupledArg)
      {
        string symbol = tupledArg.Item2;
        return tupledArg.Item3 is ScalarValue.BooleanValue ? FSharpOption<string>.Some(symbol) : null;
      }

      internal static readonly PlcHelpers.LiteralStringSelector Instance = new PlcHelpers.LiteralStringSelector();
    }

    /// <summary>
    /// Chooser that resolves the symbol of a (key, symbol) pair through the observer. It yields
    /// (key, slot triple), and pairs whose symbol does not resolve are dropped.
    /// </summary>
    [Serializable]
    internal sealed class ResolveSlotPair : 
      FSharpFunc<Tuple<string, string>, FSharpOption<Tuple<string, Tuple<int, string, int>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public PlcInstructionObserver @this;
      internal ResolveSlotPair(PlcInstructionObserver @this) { this.@this = @this; }

      public override FSharpOption<Tuple<string, Tuple<int, string, int>>> Invoke(
        Tuple<string, string> tupledArg)
      {
        string item1 = tupledArg.Item1;
        string sym = tupledArg.Item2;
        // resolveInputSlot returns the (slot, type name, valid slot) triple or None. The key
        // travels alongside so results stay tied to their owner.
        FSharpOption<Tuple<int, string, int>> instructionObserver = this.@this.resolveInputSlot(sym);
        if (instructionObserver == null)
          return null;
        return FSharpOption<Tuple<string, Tuple<int, string, int>>>.Some(new Tuple<string, Tuple<int, string, int>>(item1, instructionObserver.Value));
      }
    }

    [Serializable]
    internal sealed partial class ResolveSlotFunc : FSharpFunc<string, FSharpOption<Tuple<int, string, int>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public PlcInstructionObserver @this;
      internal ResolveSlotFunc(PlcInstructionObserver @this) { this.@this = @this; }

      /// <summary>
      /// Resolves one symbol through the captured observer. Used by ResolveSlotArrayBuilder with
      /// List.choose, where None entries vanish.
      /// </summary>
      public override FSharpOption<Tuple<int, string, int>> Invoke(string sym)
      {
        return this.@this.resolveInputSlot(sym);
      }
    }

    /// <summary>
    /// Turns (key, symbol list) into (key, array of resolved slot triples). Symbols that fail to
    /// resolve are left out, so the array can be shorter than the list or empty.
    /// </summary>
    [Serializable]
    internal sealed class ResolveSlotArrayBuilder : 
      FSharpFunc<Tuple<string, FSharpList<string>>, Tuple<string, Tuple<int, string, int>[]>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public PlcInstructionObserver @this;
      internal ResolveSlotArrayBuilder(PlcInstructionObserver @this) { this.@this = @this; }

      public override Tuple<string, Tuple<int, string, int>[]> Invoke(
        Tuple<string, FSharpList<string>> tupledArg)
      {
        string item1 = tupledArg.Item1;
        FSharpList<string> collection = tupledArg.Item2;
        // List.choose keeps the surviving triples in the same order as their symbols, and ToArray
        // then copies them out.
        return new Tuple<string, Tuple<int, string, int>[]>(item1, ListModule.ToArray<Tuple<int, string, int>>(ListModule.Choose<string, Tuple<int, string, int>>(new PlcHelpers.ResolveSlotFunc(this.@this), collection)));
      }
    }

    /// <summary>
    /// Chooser mapping a GOING-role spec with an owner id other than "" to (OwnerWorkId, slot),
    /// using the runner's slot table.
    /// </summary>
    [Serializable]
    internal sealed class GoingSlotLookup : 
      FSharpFunc<PlcVarSpec, FSharpOption<Tuple<string, int>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public PlcInstructionObserver @this;
      internal GoingSlotLookup(PlcInstructionObserver @this) { this.@this = @this; }

      public override FSharpOption<Tuple<string, int>> Invoke(PlcVarSpec v)
      {
        if (!string.Equals(v.Role, "GOING") || string.Equals(v.OwnerWorkId, ""))
          return null;
        // Names the runner does not know return None, so specs without a slot are skipped.
        FSharpOption<int> slot = this.@this.runner.TryGetSlot(v.Name);
        if (slot == null)
          return null;
        return FSharpOption<Tuple<string, int>>.Some(new Tuple<string, int>(v.OwnerWorkId, slot.Value));
      }
    }

    /// <summary>
    /// Chooser that resolves a (work id, symbol) pair and attaches the work's GOING slot, if one
    /// exists. The result is (work id, slot triple, optional going slot).
    /// </summary>
    [Serializable]
    internal sealed class ResolveSlotWithGoing : 
      FSharpFunc<Tuple<string, string>, FSharpOption<Tuple<string, Tuple<int, string, int>, FSharpOption<int>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public PlcInstructionObserver @this;
      /// <summary>
      /// The GOING slot map is captured once. It is passed in by the caller and not built here.
      /// </summary>
      internal ResolveSlotWithGoing(PlcInstructionObserver @this, FSharpMap<string, int> goingSlotByWorkId) { this.@this = @this; this.goingSlotByWorkId = goingSlotByWorkId; }
      public FSharpMap<string, int> goingSlotByWorkId;

      public override FSharpOption<Tuple<string, Tuple<int, string, int>, FSharpOption<int>>> Invoke(
        Tuple<string, string> tupledArg)
      {
        string item1 = tupledArg.Item1;
        string sym = tupledArg.Item2;
        FSharpOption<Tuple<int, string, int>> instructionObserver = this.@this.resolveInputSlot(sym);
        if (instructionObserver == null)
          return null;
        // A missing GOING slot does not drop the pair. Only an unresolved symbol makes the whole
        // result None.
        FSharpOption<int> goingSlot = MapModule.TryFind<string, int>(item1, this.goingSlotByWorkId);
        return FSharpOption<Tuple<string, Tuple<int, string, int>, FSharpOption<int>>>.Some(new Tuple<string, Tuple<int, string, int>, FSharpOption<int>>(item1, instructionObserver.Value, goingSlot));
      }
    }

    [Serializable]
    internal sealed partial class ResolveSlotFunction : FSharpFunc<string, FSharpOption<Tuple<int, string, int>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public PlcInstructionObserver @this;
      internal ResolveSlotFunction(PlcInstructionObserver @this) { this.@this = @this; }

      /// <summary>
      /// Resolves one symbol through the captured observer, for ResolveSlotArrayByName.
      /// </summary>
      public override FSharpOption<Tuple<int, string, int>> Invoke(string sym)
      {
        return this.@this.resolveInputSlot(sym);
      }
    }

    /// <summary>
    /// Same as ResolveSlotArrayBuilder: (key, symbols) becomes (key, array of resolved slot
    /// triples), with unresolved symbols left out and order kept.
    /// </summary>
    [Serializable]
    internal sealed class ResolveSlotArrayByName : 
      FSharpFunc<Tuple<string, FSharpList<string>>, Tuple<string, Tuple<int, string, int>[]>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public PlcInstructionObserver @this;
      internal ResolveSlotArrayByName(PlcInstructionObserver @this) { this.@this = @this; }

      public override Tuple<string, Tuple<int, string, int>[]> Invoke(
        Tuple<string, FSharpList<string>> tupledArg)
      {
        string item1 = tupledArg.Item1;
        FSharpList<string> collection = tupledArg.Item2;
        return new Tuple<string, Tuple<int, string, int>[]>(item1, ListModule.ToArray<Tuple<int, string, int>>(ListModule.Choose<string, Tuple<int, string, int>>(new PlcHelpers.ResolveSlotFunction(this.@this), collection)));
      }
    }

    /// <summary>
    /// Same as ResolveSlotPair: resolves the symbol of a (key, symbol) pair and drops pairs that do
    /// not resolve.
    /// </summary>
    [Serializable]
    internal sealed class ResolveSlotPairByName : 
      FSharpFunc<Tuple<string, string>, FSharpOption<Tuple<string, Tuple<int, string, int>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public PlcInstructionObserver @this;
      internal ResolveSlotPairByName(PlcInstructionObserver @this) { this.@this = @this; }

      public override FSharpOption<Tuple<string, Tuple<int, string, int>>> Invoke(
        Tuple<string, string> tupledArg)
      {
        string item1 = tupledArg.Item1;
        string sym = tupledArg.Item2;
        FSharpOption<Tuple<int, string, int>> instructionObserver = this.@this.resolveInputSlot(sym);
        if (instructionObserver == null)
          return null;
        return FSharpOption<Tuple<string, Tuple<int, string, int>>>.Some(new Tuple<string, Tuple<int, string, int>>(item1, instructionObserver.Value));
      }
    }

    /// <summary>
    /// Resolves both the write-request symbol and the write-value symbol of an HMI writable
    /// parameter, keyed by the pair's string.
    /// </summary>
    [Serializable]
    internal sealed class ResolveWriteSlots : 
      FSharpFunc<Tuple<string, HmiWritableParamBinding>, Tuple<string, FSharpOption<Tuple<int, string, int>>, FSharpOption<Tuple<int, string, int>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public PlcInstructionObserver @this;
      internal ResolveWriteSlots(PlcInstructionObserver @this) { this.@this = @this; }

      public override Tuple<string, FSharpOption<Tuple<int, string, int>>, FSharpOption<Tuple<int, string, int>>> Invoke(
        Tuple<string, HmiWritableParamBinding> tupledArg)
      {
        string item1 = tupledArg.Item1;
        HmiWritableParamBinding wp = tupledArg.Item2;
        // The two lookups are independent and each stays optional, so the tuple is returned even
        // when one or both symbols fail to resolve.
        return new Tuple<string, FSharpOption<Tuple<int, string, int>>, FSharpOption<Tuple<int, string, int>>>(item1, this.@this.resolveInputSlot(wp.WriteReqSymbol), this.@this.resolveInputSlot(wp.WriteValSymbol));
      }
    }

    [Serializable]
    internal sealed partial class ResolveSymbolSlot : FSharpFunc<string, FSharpOption<Tuple<int, string, int>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public PlcInstructionObserver @this;
      internal ResolveSymbolSlot(PlcInstructionObserver @this) { this.@this = @this; }

      /// <summary>
      /// Resolves one symbol through the captured observer, for ResolveSlotArrayFor.
      /// </summary>
      public override FSharpOption<Tuple<int, string, int>> Invoke(string sym)
      {
        return this.@this.resolveInputSlot(sym);
      }
    }

    /// <summary>
    /// (key, symbols) becomes (key, array of resolved slot triples). Unresolved symbols are skipped
    /// and order is kept.
    /// </summary>
    [Serializable]
    internal sealed class ResolveSlotArrayFor : 
      FSharpFunc<Tuple<string, FSharpList<string>>, Tuple<string, Tuple<int, string, int>[]>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public PlcInstructionObserver @this;
      internal ResolveSlotArrayFor(PlcInstructionObserver @this) { this.@this = @this; }

      public override Tuple<string, Tuple<int, string, int>[]> Invoke(
        Tuple<string, FSharpList<string>> tupledArg)
      {
        string item1 = tupledArg.Item1;
        FSharpList<string> collection = tupledArg.Item2;
        return new Tuple<string, Tuple<int, string, int>[]>(item1, ListModule.ToArray<Tuple<int, string, int>>(ListModule.Choose<string, Tuple<int, string, int>>(new PlcHelpers.ResolveSymbolSlot(this.@this), collection)));
      }
    }

    /// <summary>
    /// Resolves a single symbol to its optional slot triple through the captured observer.
    /// </summary>
    [Serializable]
    internal sealed class ResolveSlotBySymbol : FSharpFunc<string, FSharpOption<Tuple<int, string, int>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public PlcInstructionObserver @this;
      internal ResolveSlotBySymbol(PlcInstructionObserver @this) { this.@this = @this; }

      public override FSharpOption<Tuple<int, string, int>> Invoke(string sym)
      {
        return this.@this.resolveInputSlot(sym);
      }
    }

    [Serializable]
    internal sealed partial class ResolveScalarSlot : 
      FSharpFunc<Tuple<string, ScalarValue>, FSharpOption<Tuple<Tuple<int, string, int>, ScalarValue>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public PlcInstructionObserver @this;
      internal ResolveScalarSlot(PlcInstructionObserver @this) { this.@this = @this; }

      /// <summary>
      /// Resolves the symbol of a (symbol, value) pair and keeps the value next to the resolved
      /// slot triple. An unresolved symbol yields None.
      /// </summary>
      public override FSharpOption<Tuple<Tuple<int, string, int>, ScalarValue>> Invoke(
        Tuple<string, ScalarValue> tupledArg)
      {
        string sym = tupledArg.Item1;
        ScalarValue valOpt = tupledArg.Item2;
        FSharpOption<Tuple<int, string, int>> instructionObserver = this.@this.resolveInputSlot(sym);
        if (instructionObserver == null)
          return null;
        return FSharpOption<Tuple<Tuple<int, string, int>, ScalarValue>>.Some(new Tuple<Tuple<int, string, int>, ScalarValue>(instructionObserver.Value, valOpt));
      }
    }

    /// <summary>
    /// Turns (key, list of (symbol, value)) into (key, array of (slot triple, value)). Entries
    /// whose symbol does not resolve are left out and order is kept.
    /// </summary>
    [Serializable]
    internal sealed class ResolveScalarSlotsByWorkId : 
      FSharpFunc<Tuple<string, FSharpList<Tuple<string, ScalarValue>>>, Tuple<string, Tuple<Tuple<int, string, int>, ScalarValue>[]>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public PlcInstructionObserver @this;
      internal ResolveScalarSlotsByWorkId(PlcInstructionObserver @this) { this.@this = @this; }

      public override Tuple<string, Tuple<Tuple<int, string, int>, ScalarValue>[]> Invoke(
        Tuple<string, FSharpList<Tuple<string, ScalarValue>>> tupledArg)
      {
        string item1 = tupledArg.Item1;
        FSharpList<Tuple<string, ScalarValue>> collection = tupledArg.Item2;
        // Each surviving entry pairs a slot triple with its value, which is the shape
        // EnqueueInputValueBySlot consumes once the triple is wrapped as an option.
        return new Tuple<string, Tuple<Tuple<int, string, int>, ScalarValue>[]>(item1, ListModule.ToArray<Tuple<Tuple<int, string, int>, ScalarValue>>(ListModule.Choose<Tuple<string, ScalarValue>, Tuple<Tuple<int, string, int>, ScalarValue>>(new PlcHelpers.ResolveScalarSlot(this.@this), collection)));
      }
    }

    /// <summary>
    /// Forwarding closure for the int step of SlotFormatterCurried4. It passes its argument to
    /// InnerFunc.
    /// </summary>
    [Serializable]
    internal sealed class SlotFormatterInner3 : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> InnerFunc;

      [DebuggerNonUserCode]
      internal SlotFormatterInner3(FSharpFunc<int, string> clo2)
      {
        this.InnerFunc = clo2;
      }

      public override string Invoke(int arg20)
      {
        return this.InnerFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-stage curried wrapper like SlotFormatterCurried: applying a string calls FirstStage and
    /// wraps the result in a SlotFormatterInner3.
    /// </summary>
    [Serializable]
    internal sealed class SlotFormatterCurried4 : 
      FSharpFunc<string, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> FirstStage;

      [DebuggerNonUserCode]
      internal SlotFormatterCurried4(FSharpFunc<string, FSharpFunc<int, string>> clo1)
      {
        this.FirstStage = clo1;
      }

      public override FSharpFunc<int, string> Invoke(string arg10)
      {
        FSharpFunc<int, string> clo2 = this.FirstStage.Invoke(arg10);
        return new PlcHelpers.SlotFormatterInner3(clo2);
      }
    }

    /// <summary>
    /// Predicate for a network number within the observer's loaded artifact.
    /// </summary>
    [Serializable]
    internal sealed class IsValidNetworkNumber : FSharpFunc<int, bool>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public PlcInstructionObserver @this;
      internal IsValidNetworkNumber(PlcInstructionObserver @this) { this.@this = @this; }

      public override bool Invoke(int n)
      {
        // The range is 1-based and inclusive. With NetworkCount 3, the values 1, 2 and 3 pass
        // while 0 and 4 fail. With NetworkCount 0 nothing passes.
        return n >= 1 && n <= this.@this.artifact.NetworkCount;
      }
    }

    /// <summary>
    /// Rewrites an observation record with the captured count in the last position.
    /// </summary>
    [Serializable]
    internal sealed class WithEffDroppedCount : 
      FSharpFunc<CanonicalInstructionObservationRecord, CanonicalInstructionObservationRecord>
    {
      public int effDropped;

      [DebuggerNonUserCode]
      internal WithEffDroppedCount(int effDropped)
      {
        this.effDropped = effDropped;
      }

      public override CanonicalInstructionObservationRecord Invoke(
        CanonicalInstructionObservationRecord r)
      {
        // The fields from SchemaValue through OperandValuesBeforeValue, and TraceWatermarkValue,
        // are copied. The positional arguments between them are replaced with null, "NO_RECORD",
        // "", null, null and false, and effDropped goes in last.
        return new CanonicalInstructionObservationRecord(r.SchemaValue, r.RunIdValue, r.AttemptIdValue, r.ManifestSha256Value, r.LoadedArtifactSha256Value, r.SourceMapSha256Value, r.SubscriptionIdentityValue, r.StateScanValue, r.LogicalTimeNsValue, r.InstructionIdValue, r.InstructionIndexValue, r.ObservationSequenceValue, r.SourceSpanValue, r.ExpressionPathValue, r.OperandValuesBeforeValue, null, "NO_RECORD", null, "", null, null, false, r.TraceWatermarkValue, effDropped);
      }
    }

    /// <summary>
    /// Predicate: true when the work id is in the observer's originEntrySet.
    /// </summary>
    [Serializable]
    internal sealed class IsOriginEntryWork : FSharpFunc<string, bool>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public PlcInstructionObserver @this;
      internal IsOriginEntryWork(PlcInstructionObserver @this) { this.@this = @this; }

      public override bool Invoke(string wid)
      {
        return this.@this.originEntrySet.Contains(wid);
      }
    }

    /// <summary>
    /// Predicate for work ids not in originEntrySet, applied only when not in manual mode.
    /// </summary>
    [Serializable]
    internal sealed class IsPendingOriginWork : FSharpFunc<string, bool>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public PlcInstructionObserver @this;
      /// <summary>
      /// Fixed at construction, so one instance answers for a single manual or non-manual setting.
      /// </summary>
      public bool isManual;
      internal IsPendingOriginWork(PlcInstructionObserver @this, bool isManual) { this.@this = @this; this.isManual = isManual; }

      public override bool Invoke(string wid)
      {
        // When isManual is true this returns false for every id. Otherwise it is the negation of
        // IsOriginEntryWork for the same observer.
        return !this.@this.originEntrySet.Contains(wid) && !this.isManual;
      }
    }
  }
}
