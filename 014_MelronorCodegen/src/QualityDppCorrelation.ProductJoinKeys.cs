/*
 * Provides static helpers that resolve a work from user-typed text, spell mode and component
 * values as fixed strings, and handle product join keys. productJoinKey reduces a product
 * identity's optional token, carrier, lot, bucket and cycle fields to one join key case by a fixed
 * precedence. The comparison, equality and hash helpers dispatch on that key's Tag, and
 * productJoinRank and productJoinText score and spell it. None of the methods keep state between
 * calls.
 */
using System;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace Melronor.Codegen{
public static partial class QualityDppCorrelation
{
  /// <summary>
  /// Looks for a work in two stages: first the first work accepted by a WorkIdFilter built from the
  /// trimmed input, then the stricter qualified or suffix resolution. A null input counts as empty
  /// and is rejected before any lookup.
  /// </summary>
  public static IrWork resolveWorkFlexible(ControlProjectIr ir, string inputRaw)
  {
    string trimmed;
    if (inputRaw == null)
    {
      trimmed = "";
    }
    else
    {
      trimmed = inputRaw.Trim();
    }
    string inputTrimmed = trimmed;
    if (object.Equals(inputTrimmed, ""))
    {
      throw new ArgumentException("workId cannot be empty", "workId");
    }
    // TryFind stops at the first match in ir.Works, so when several works pass the filter the
    // earliest one in list order wins without any ambiguity check.
    FSharpOption<IrWork> exact = ListModule.TryFind<IrWork>(new WorkIdFilter(inputTrimmed), ir.Works);
    if (exact != null)
      return exact.Value;
    // Only reached when the filter finds nothing; unknown or ambiguous input surfaces as the
    // ArgumentException thrown there.
    return ResolveWorkStrict(ir, inputTrimmed, null);
  }
  /// <summary>
  /// The option spelling of a rvelteria mode, as the rvelteriaMode export option names it.
  /// </summary>
  public static string rvelteriaModeText(RvelteriaMode mode)
  {
    // Every mode that is not four-phase edges, whatever its case, is spelled DURATION_ONLY.
    return mode.IsFourPhaseEdges ? "FOUR_PHASE_EDGES" : "DURATION_ONLY";
  }
  /// <summary>
  /// Maps the union tag to its option spelling; tags 0 to 3 are named explicitly and any other tag
  /// falls through to MODEL_TEMPLATE.
  /// </summary>
  public static string joinModeText(JoinMode mode)
  {
    switch (mode.Tag)
    {
      case 0:
        return "SERIAL_TOKEN";
      case 1:
        return "CARRIER_CYCLE";
      case 2:
        return "LOT_TIME_BUCKET";
      case 3:
        return "CYCLE_INDEX";
      default:
        return "MODEL_TEMPLATE";
    }
  }
  /// <summary>
  /// Matching is exact and case-sensitive on the whole string, so "h_off_valve", a padded name or
  /// null all get the nominal-envelope guidance in the final branch.
  /// </summary>
  public static string maintenanceGuidanceForComponent(string comp)
  {
    if (object.Equals(comp, "H_OFF_VALVE"))
    {
      return "Inspect solenoid valve spool stiction, pilot air pressure, or servo brake release delay.";
    }
    else
    {
      if (object.Equals(comp, "H_MOVE_SEAL"))
      {
        return "Inspect cylinder piston seal leakage, exhaust speed controller restriction, or LM guide lubrication.";
      }
      else
      {
        if (object.Equals(comp, "H_SKEW_ALIGNMENT"))
        {
          return "Inspect multi-clamp fixture frame twist, left/right pneumatic balance, or locating pin wear.";
        }
        else
        {
          if (object.Equals(comp, "H_MICRO_CHATTER"))
          {
            return "Inspect reed/proximity switch bracket bolt loosening or sensor contact bounce.";
          }
          else
          {
            if (object.Equals(comp, "MANUAL_JOG_RETRY"))
            {
              return "Investigate part feeding jam or operator manual JOG intervention (Micro-Stop Omega < 1).";
            }
            else
            {
              if (object.Equals(comp, "HARD_FAULT"))
              {
                return "Resolve PLC Zone-1 hard fault (watchdog timeout or sensor short/open interlock).";
              }
              else
              {
                return "Within nominal physical operating envelope; maintain standard preventive inspection.";
              }
            }
          }
        }
      }
    }
  }
  /// <summary>
  /// Tries three rules in order and returns only when exactly one work matches. The rules are a
  /// single qualified match, a single match ending in "." + input, and among several suffix matches
  /// a single one that passes ActiveSystemFilter. Zero matches or a tie throws.
  /// </summary>
  internal static IrWork ResolveWorkStrict(ControlProjectIr ir, string input, Unit unitVar)
  {
    FSharpList<IrWork> qualified = ListModule.Filter<IrWork>(new QualifiedIdFilter(input), ir.Works);
    if (!qualified.IsEmpty && qualified.Tail.IsEmpty)
      return qualified.Head;
    // The leading dot makes the suffix test look for the input as a whole last segment: input
    // "Clamp" is tested as ".Clamp".
    string suffix = ("." + input);
    FSharpList<IrWork> dotMatches = ListModule.Filter<IrWork>(new IdSuffixFilter(suffix), ir.Works);
    if (!dotMatches.IsEmpty && dotMatches.Tail.IsEmpty)
      return dotMatches.Head;
    // Reached with either no suffix matches or several. With none, this block is skipped and the
    // method throws. With several, for example "A.Clamp" and "B.Clamp", exactly one must pass
    // ActiveSystemFilter.
    if (dotMatches.Length > 1)
    {
      FSharpList<IrWork> active = ListModule.Filter<IrWork>(new ActiveSystemFilter(ir), dotMatches);
      if (!active.IsEmpty && active.Tail.IsEmpty)
        return active.Head;
    }
    throw new ArgumentException(("Unknown or ambiguous workId: " + input), "workId");
  }
  /// <summary>
  /// Delegates to the ordinal comparison, so both entry points order keys identically.
  /// </summary>
  internal static int CompareProductJoinKeys(ProductJoinKey @this, ProductJoinKey obj, Unit unitVar)
  {
    return CompareProductJoinKeysOrdinal(@this, obj, unitVar);
  }
  internal static int CompareProductJoinKeysOrdinal(ProductJoinKey @this, ProductJoinKey objTemp, Unit unitVar)
  {
    switch (@this.Tag)
    {
      case 0:
        return string.CompareOrdinal(((ProductJoinKey.TokenKey)@this).item, ((ProductJoinKey.TokenKey)objTemp).item);
      case 1:
      {
        ProductJoinKey.CarrierCycleKey left = (ProductJoinKey.CarrierCycleKey)@this;
        ProductJoinKey.CarrierCycleKey right = (ProductJoinKey.CarrierCycleKey)objTemp;
        // Carrier text decides first; the cycle only breaks ties. ("A", 5) against ("A", 12) has
        // equal carriers and returns 5.CompareTo(12), a negative value.
        int carrierOrder = string.CompareOrdinal(left.item1, right.item1);
        if (carrierOrder != 0)
          return carrierOrder;
        return left.item2.CompareTo(right.item2);
      }
      case 2:
      {
        ProductJoinKey.LotBucketKey left = (ProductJoinKey.LotBucketKey)@this;
        ProductJoinKey.LotBucketKey right = (ProductJoinKey.LotBucketKey)objTemp;
        int lotOrder = string.CompareOrdinal(left.item1, right.item1);
        if (lotOrder != 0)
          return lotOrder;
        return string.CompareOrdinal(left.item2, right.item2);
      }
      case 3:
        return ((ProductJoinKey.CycleKey)@this).item.CompareTo(((ProductJoinKey.CycleKey)objTemp).item);
      case 4:
        return string.CompareOrdinal(((ProductJoinKey.CarrierKey)@this).item, ((ProductJoinKey.CarrierKey)objTemp).item);
      case 5:
        return string.CompareOrdinal(((ProductJoinKey.LotKey)@this).item, ((ProductJoinKey.LotKey)objTemp).item);
      default:
        return string.CompareOrdinal(((ProductJoinKey.BucketKey)@this).item, ((ProductJoinKey.BucketKey)objTemp).item);
    }
  }
  /// <summary>
  /// Hashes the same fields that ProductJoinKeysEqual compares, so equal keys get equal hashes.
  /// Each case seeds with its own tag number, so two cases with the same text usually hash
  /// differently.
  /// </summary>
  internal static int GetProductJoinKeyHashCode(ProductJoinKey @this, Unit unitVar)
  {
    // Adds value and the shifted seed to a fixed constant. Combine(3, 7) is -1640531527 + (7 +
    // (192 + 0)) = -1640531328.
    int Combine(int seed, int value) => -1640531527 + (value + ((seed << 6) + (seed >> 2)));
    int HashText(string text) => text == null ? 0 : text.GetHashCode();
    switch (@this.Tag)
    {
      case 0:
        return Combine(0, HashText(((ProductJoinKey.TokenKey)@this).item));
      case 1:
      {
        ProductJoinKey.CarrierCycleKey key = (ProductJoinKey.CarrierCycleKey)@this;
        // The cycle is folded in first and the carrier text second, matching no particular field
        // order of the comparison.
        return Combine(Combine(1, key.item2), HashText(key.item1));
      }
      case 2:
      {
        ProductJoinKey.LotBucketKey key = (ProductJoinKey.LotBucketKey)@this;
        return Combine(Combine(2, HashText(key.item2)), HashText(key.item1));
      }
      case 3:
        return Combine(3, ((ProductJoinKey.CycleKey)@this).item);
      case 4:
        return Combine(4, HashText(((ProductJoinKey.CarrierKey)@this).item));
      case 5:
        return Combine(5, HashText(((ProductJoinKey.LotKey)@this).item));
      default:
        return Combine(6, HashText(((ProductJoinKey.BucketKey)@this).item));
    }
  }
  internal static bool ProductJoinKeysEqual(ProductJoinKey @this, ProductJoinKey obj, Unit unitVar)
  {
    switch (@this.Tag)
    {
      case 0:
        return string.Equals(((ProductJoinKey.TokenKey)@this).item, ((ProductJoinKey.TokenKey)obj).item);
      case 1:
      {
        ProductJoinKey.CarrierCycleKey left = (ProductJoinKey.CarrierCycleKey)@this;
        ProductJoinKey.CarrierCycleKey right = (ProductJoinKey.CarrierCycleKey)obj;
        return string.Equals(left.item1, right.item1) && left.item2 == right.item2;
      }
      case 2:
      {
        ProductJoinKey.LotBucketKey left = (ProductJoinKey.LotBucketKey)@this;
        ProductJoinKey.LotBucketKey right = (ProductJoinKey.LotBucketKey)obj;
        return string.Equals(left.item1, right.item1) && string.Equals(left.item2, right.item2);
      }
      case 3:
        return ((ProductJoinKey.CycleKey)@this).item == ((ProductJoinKey.CycleKey)obj).item;
      case 4:
        return string.Equals(((ProductJoinKey.CarrierKey)@this).item, ((ProductJoinKey.CarrierKey)obj).item);
      case 5:
        return string.Equals(((ProductJoinKey.LotKey)@this).item, ((ProductJoinKey.LotKey)obj).item);
      default:
        return string.Equals(((ProductJoinKey.BucketKey)@this).item, ((ProductJoinKey.BucketKey)obj).item);
    }
  }
  /// <summary>
  /// Structural equality is the same field-by-field check; no separate path exists.
  /// </summary>
  internal static bool ProductJoinKeysEqualStructural(ProductJoinKey @this, ProductJoinKey obj, Unit unitVar)
  {
    return ProductJoinKeysEqual(@this, obj, unitVar);
  }
  /// <summary>
  /// Validates every supplied identifier, then picks exactly one key case from the fields present.
  /// A field that is present but blank throws rather than being skipped.
  /// </summary>
  internal static ProductJoinKey productJoinKey(ProductJoinIdentity identity)
  {
    // Puts the four string options into a list so one loop can validate them; cycle is an int and
    // is checked separately below.
    FSharpList<FSharpOption<string>> rows = FSharpList<FSharpOption<string>>.Cons(identity.token, FSharpList<FSharpOption<string>>.Cons(identity.carrier, FSharpList<FSharpOption<string>>.Cons(identity.lot, FSharpList<FSharpOption<string>>.Cons(identity.bucket, FSharpList<FSharpOption<string>>.Empty))));
    // Walks rows one node behind its tail: for [token, carrier, lot, bucket] it checks each head
    // in turn. The loop stops on the empty list, whose tail is null, so all four entries are
    // checked.
    FSharpList<FSharpOption<string>> forLoopVar = rows.TailOrNull;
    while (forLoopVar != null)
    {
      FSharpOption<string> matchValue = rows.HeadOrDefault;
      if (matchValue != null)
      {
        if (string.IsNullOrWhiteSpace(matchValue.Value))
        {
          throw new ArgumentException("Product identifiers must not be empty or whitespace.", "qualityOutcomes");
        }
      }
      rows = forLoopVar;
      forLoopVar = rows.TailOrNull;
    }
    // Only a supplied cycle is checked; cycle 0 is accepted.
    if (identity.cycle != null)
    {
      if (identity.cycle.Value < 0)
      {
        throw new ArgumentException("cycle must be non-negative", "cycle");
      }
    }
    var fields = new System.Tuple<FSharpOption<string>, FSharpOption<string>, FSharpOption<string>, FSharpOption<string>, FSharpOption<int>>(identity.token, identity.carrier, identity.lot, identity.bucket, identity.cycle);
    // Precedence: a token wins over everything else, even when carrier, lot, bucket and cycle are
    // also present.
    if (fields.Item1 != null)
    {
      return ProductJoinKey.NewTokenKey(fields.Item1.Value);
    }
    else
    {
      // A carrier combines with a cycle first. Without a cycle, a full lot and bucket pair
      // outranks the carrier: carrier "C7", lot "L1", bucket "B2" yields LotBucketKey("L1", "B2").
      if (fields.Item2 != null)
      {
        if (fields.Item5 != null)
        {
          return ProductJoinKey.NewCarrierCycleKey(fields.Item2.Value, fields.Item5.Value);
        }
        else
        {
          // A lot without a bucket does not beat the carrier here, so the result falls back to
          // CarrierKey.
          if (fields.Item3 != null)
          {
            if (fields.Item4 != null)
            {
              return ProductJoinKey.NewLotBucketKey(fields.Item3.Value, fields.Item4.Value);
            }
            else
            {
              return ProductJoinKey.NewCarrierKey(fields.Item2.Value);
            }
          }
          else
          {
            return ProductJoinKey.NewCarrierKey(fields.Item2.Value);
          }
        }
      }
      else
      {
        // Without token or carrier the order is lot with bucket, lot alone, bucket alone, then
        // cycle alone.
        if (fields.Item3 != null)
        {
          if (fields.Item4 != null)
          {
            return ProductJoinKey.NewLotBucketKey(fields.Item3.Value, fields.Item4.Value);
          }
          else
          {
            return ProductJoinKey.NewLotKey(fields.Item3.Value);
          }
        }
        else
        {
          if (fields.Item4 != null)
          {
            return ProductJoinKey.NewBucketKey(fields.Item4.Value);
          }
          else
          {
            if (fields.Item5 != null)
            {
              return ProductJoinKey.NewCycleKey(fields.Item5.Value);
            }
            else
            {
              // Only reached when all five fields are absent.
              throw new ArgumentException("A product row requires a join identifier.", "qualityOutcomes");
            }
          }
        }
      }
    }
  }
  /// <summary>
  /// Scores key cases on a 0 to 4 scale: token 4, carrier with cycle 3, lot with bucket 2, and
  /// single carrier, lot or bucket 1.
  /// </summary>
  internal static int productJoinRank(ProductJoinKey key)
  {
    switch (key.Tag)
    {
      case 0:
        return 4;
      case 1:
        return 3;
      case 2:
        return 2;
      case 4:
        return 1;
      case 5:
        return 1;
      case 6:
        return 1;
      // Tag 3, the cycle-only key, lands here with rank 0, along with any unlisted tag.
      default:
        return 0;
    }
  }
  /// <summary>
  /// Builds the display text for a key. Token, carrier and lot keys return their text unchanged,
  /// and the other cases add fixed markers.
  /// </summary>
  internal static string productJoinText(ProductJoinKey key)
  {
    switch (key.Tag)
    {
      case 0:
        return ((ProductJoinKey.TokenKey)key).item;
      case 1:
        ProductJoinKey.CarrierCycleKey carrierCycleKey = (ProductJoinKey.CarrierCycleKey)key;
        int item2 = carrierCycleKey.item2;
        string item1 = carrierCycleKey.item1;
        // Pads the cycle to at least four digits: carrier "CAR1" with cycle 7 becomes
        // "CAR1#C0007". Cycle 12345 keeps all five digits, because the width is a minimum.
        return PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s#C%04d")).Invoke(item1).Invoke(item2);
      case 2:
        ProductJoinKey.LotBucketKey lotBucketKey = (ProductJoinKey.LotBucketKey)key;
        // Lot "L1" with bucket "B2" becomes "L1@B2".
        return (lotBucketKey.item1 + ("@" + lotBucketKey.item2));
      case 3:
        ProductJoinKey.CycleKey cycleKey = (ProductJoinKey.CycleKey)key;
        int item = cycleKey.item;
        // Cycle 42 becomes "CYCLE-0042".
        return PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("CYCLE-%04d")).Invoke(item);
      case 4:
        return ((ProductJoinKey.CarrierKey)key).item;
      case 5:
        return ((ProductJoinKey.LotKey)key).item;
      default:
        ProductJoinKey.BucketKey bucketKey = (ProductJoinKey.BucketKey)key;
        // A bucket-only key is spelled with the fixed prefix "LOT-DEFAULT@", for example
        // "LOT-DEFAULT@B2".
        return ("LOT-DEFAULT@" + bucketKey.item);
    }
  }
}
}
