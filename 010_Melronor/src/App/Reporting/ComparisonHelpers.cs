/*
 * Provides ordering, equality and hashing for schematic primitives (lines, rectangles, circles,
 * arcs, text), for sheets and for whole schematic models. Each Compare method checks fields one at
 * a time and returns the first non-zero result, so the field order sets the sort order. Doubles
 * use plain relational tests and fall back to an F# comparer only when none of <, > or == holds,
 * which happens when a NaN is involved. Strings are compared ordinally, and nested F# lists of
 * sheets or primitives are compared or tested structurally through the comparer passed to their
 * CompareTo or Equals. Most operations come in two forms: one fetches
 * LanguagePrimitives.GenericComparer itself, and a Using variant takes the comparer from the
 * caller.
 */
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using Melronor.Export.Electrical;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace App.Reporting
{
  internal static class ComparisonHelpers
  {
    /// <summary>
    /// Hidden from debugger variable windows. It holds CultureInfo.InvariantCulture and is assigned
    /// once by the static constructor, before any member of the class is first used.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly CultureInfo InvariantCulture;

    /// <summary>
    /// Also hidden from the debugger. As a static int with no initializer it starts at 0, and there
    /// is one value for the whole process.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int SharedCounter;

    /// <summary>
    /// Because the class has an explicit static constructor, it is not marked beforefieldinit, so
    /// InvariantCulture is set exactly when the class is first touched.
    /// </summary>
    static ComparisonHelpers()
    {
      InvariantCulture = CultureInfo.InvariantCulture;
    }

    /// <summary>
    /// Orders two lines by Item3, then Item4, then Item5, and returns at the first difference.
    /// Item1 and Item2 take no part. Example: Item3 values 2.0 and 5.0 give -1 at once; if both are
    /// 2.0 and the Item4 values are 7.0 and 3.0, the result is 1. The Unit argument is not read.
    /// </summary>
    internal static int CompareLines(SchematicPrimitive.SLine thisCast, SchematicPrimitive.SLine objCast, Unit unitVar)
    {
      int num2;
      IComparer comp = LanguagePrimitives.GenericComparer;
      double item = thisCast.Item3;
      double item2 = objCast.Item3;
      // Sign test giving -1, 0 or 1 from the plain operators. When all three tests are false, as
      // with 1.0 against NaN, the generic F# comparer decides instead.
      int num = item < item2 ? -1 : ((item == item2) ? 0 : (item > item2 ? 1 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item, item2)));
      // Assigns and tests in one step. Any non-zero result ends the comparison, so later fields
      // only break ties.
      if ((num2 = (num)) != 0)
      {
        return num2;
      }
      // The comparer is fetched again before each field, but it is only consulted on the NaN path.
      comp = LanguagePrimitives.GenericComparer;
      double item3 = thisCast.Item4;
      double item4 = objCast.Item4;
      int num3 = (item3 < item4) ? -1 : ((item3 == item4) ? 0 : (item3 > item4) ? 1 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item3, item4));
      if ((num2 = (num3)) != 0)
      {
        return num2;
      }
      comp = LanguagePrimitives.GenericComparer;
      double item5 = thisCast.Item5;
      double item6 = objCast.Item5;
      return (item5 < item6) ? -1 : ((item5 == item6) ? 0 : (item5 > item6) ? 1 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item5, item6));
    }

    /// <summary>
    /// Uses the same scheme as CompareLines over a rectangle's Item3, Item4 and Item5. Here &gt; is
    /// tested before ==, which gives the same result for ordinary numbers because the tests cannot
    /// both be true.
    /// </summary>
    internal static int CompareRects(SchematicPrimitive.SRect thisCast, SchematicPrimitive.SRect objCast, Unit unitVar)
    {
      int num2;
      IComparer comp = LanguagePrimitives.GenericComparer;
      double item = thisCast.Item3;
      double item2 = objCast.Item3;
      int num = (item < item2) ? -1 : ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item, item2)));
      if ((num2 = (num)) != 0)
      {
        return num2;
      }
      comp = LanguagePrimitives.GenericComparer;
      double item3 = thisCast.Item4;
      double item4 = objCast.Item4;
      int num3 = (item3 < item4) ? -1 : ((item3 > item4) ? 1 : ((item3 == item4) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item3, item4)));
      if ((num2 = (num3)) != 0)
      {
        return num2;
      }
      comp = LanguagePrimitives.GenericComparer;
      double item5 = thisCast.Item5;
      double item6 = objCast.Item5;
      return (item5 < item6) ? -1 : ((item5 > item6) ? 1 : ((item5 == item6) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item5, item6)));
    }

    /// <summary>
    /// Orders circles by Item2, then Item3, then Item4, so the first field compared is Item2 rather
    /// than Item3.
    /// </summary>
    internal static int CompareCircles(SchematicPrimitive.SCircle thisCast, SchematicPrimitive.SCircle objCast, Unit unitVar)
    {
      int num2;
      IComparer comp = LanguagePrimitives.GenericComparer;
      double item = thisCast.Item2;
      double item2 = objCast.Item2;
      int num = (item < item2) ? -1 : ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item, item2)));
      if ((num2 = (num)) != 0)
      {
        return num2;
      }
      comp = LanguagePrimitives.GenericComparer;
      double item3 = thisCast.Item3;
      double item4 = objCast.Item3;
      int num3 = (item3 < item4) ? -1 : ((item3 > item4) ? 1 : ((item3 == item4) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item3, item4)));
      if ((num2 = (num3)) != 0)
      {
        return num2;
      }
      comp = LanguagePrimitives.GenericComparer;
      double item5 = thisCast.Item4;
      double item6 = objCast.Item4;
      return (item5 < item6) ? -1 : ((item5 > item6) ? 1 : ((item5 == item6) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item5, item6)));
    }

    /// <summary>
    /// Orders arcs by Item4, Item5 and Item6 only. CompareArcsWithRank checks Item2 and Item3 first
    /// and calls this method as its final tie-break.
    /// </summary>
    internal static int CompareArcs(SchematicPrimitive.SArc thisCast, SchematicPrimitive.SArc objCast, Unit unitVar)
    {
      int num2;
      IComparer comp = LanguagePrimitives.GenericComparer;
      double item = thisCast.Item4;
      double item2 = objCast.Item4;
      int num = (item < item2) ? -1 : ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item, item2)));
      if ((num2 = (num)) != 0)
      {
        return num2;
      }
      comp = LanguagePrimitives.GenericComparer;
      double item3 = thisCast.Item5;
      double item4 = objCast.Item5;
      int num3 = (item3 < item4) ? -1 : ((item3 > item4) ? 1 : ((item3 == item4) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item3, item4)));
      if ((num2 = (num3)) != 0)
      {
        return num2;
      }
      comp = LanguagePrimitives.GenericComparer;
      double item5 = thisCast.Item6;
      double item6 = objCast.Item6;
      return (item5 < item6) ? -1 : ((item5 > item6) ? 1 : ((item5 == item6) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item5, item6)));
    }

    /// <summary>
    /// Returns any positive n unchanged without looking at the arcs. For zero or negative n, arcs
    /// are ordered by Item2, then Item3, then the Item4 to Item6 sequence of CompareArcs. Example:
    /// n = 3 returns 3. With n = 0, equal Item2 values of 1.0, and Item3 values of 4.0 and 2.0, the
    /// result is 1.
    /// </summary>
    internal static int CompareArcsWithRank(SchematicPrimitive.SArc thisCast, SchematicPrimitive.SArc objCast, int n, Unit unitVar)
    {
      if (n > 0)
      {
        return n;
      }
      int num2;
      IComparer comp = LanguagePrimitives.GenericComparer;
      double item = thisCast.Item2;
      double item2 = objCast.Item2;
      int num = (item < item2) ? -1 : ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item, item2)));
      if ((num2 = (num)) != 0)
      {
        return num2;
      }
      comp = LanguagePrimitives.GenericComparer;
      double item3 = thisCast.Item3;
      double item4 = objCast.Item3;
      int num3 = (item3 < item4) ? -1 : ((item3 > item4) ? 1 : ((item3 == item4) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item3, item4)));
      if ((num2 = (num3)) != 0)
      {
        return num2;
      }
      // Ties on Item2 and Item3 fall through to the remaining three fields. Passing null for the
      // Unit argument is enough, because it is not read.
      return CompareArcs(thisCast, objCast, null);
    }

    /// <summary>
    /// Orders text items by Item3 and then Item4 as doubles, then by Item5 as a string. The string
    /// comparison is ordinal, so it compares UTF-16 code units: "B" (66) sorts before "a" (97)
    /// whatever the current culture is.
    /// </summary>
    internal static int CompareTexts(SchematicPrimitive.SText thisCast, SchematicPrimitive.SText objCast, Unit unitVar)
    {
      int num2;
      IComparer comp = LanguagePrimitives.GenericComparer;
      double item = thisCast.Item3;
      double item2 = objCast.Item3;
      int num = (item < item2) ? -1 : ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item, item2)));
      if ((num2 = (num)) != 0)
      {
        return num2;
      }
      comp = LanguagePrimitives.GenericComparer;
      double item3 = thisCast.Item4;
      double item4 = objCast.Item4;
      int num3 = (item3 < item4) ? -1 : ((item3 > item4) ? 1 : ((item3 == item4) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item3, item4)));
      if ((num2 = (num3)) != 0)
      {
        return num2;
      }
      // CompareOrdinal can return any negative or positive value, not only -1 or 1, so callers
      // should test the sign. A null string sorts before any non-null string, and two nulls are
      // equal.
      return string.CompareOrdinal(thisCast.Item5, objCast.Item5);
    }

    /// <summary>
    /// Uses the same field order as CompareLines, but the fallback comparer for NaN cases is the
    /// one the caller passes, so the caller chooses how NaN ranks. comp is used only on that path.
    /// </summary>
    internal static int CompareLinesUsing(IComparer comp, SchematicPrimitive.SLine thisCastu, SchematicPrimitive.SLine thatCastu, Unit unitVar)
    {
      int num2;
      double item = thisCastu.Item3;
      double item2 = thatCastu.Item3;
      int num = (item < item2) ? -1 : ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item, item2)));
      if ((num2 = (num)) != 0)
      {
        return num2;
      }
      double item3 = thisCastu.Item4;
      double item4 = thatCastu.Item4;
      int num3 = (item3 < item4) ? -1 : ((item3 > item4) ? 1 : ((item3 == item4) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item3, item4)));
      if ((num2 = (num3)) != 0)
      {
        return num2;
      }
      double item5 = thisCastu.Item5;
      double item6 = thatCastu.Item5;
      return (item5 < item6) ? -1 : ((item5 > item6) ? 1 : ((item5 == item6) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item5, item6)));
    }

    /// <summary>
    /// Caller-comparer version of CompareRects, with the same Item3, Item4, Item5 order.
    /// </summary>
    internal static int CompareRectsUsing(IComparer comp, SchematicPrimitive.SRect thisCastu, SchematicPrimitive.SRect thatCastu, Unit unitVar)
    {
      int num2;
      double item = thisCastu.Item3;
      double item2 = thatCastu.Item3;
      int num = (item < item2) ? -1 : ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item, item2)));
      if ((num2 = (num)) != 0)
      {
        return num2;
      }
      double item3 = thisCastu.Item4;
      double item4 = thatCastu.Item4;
      int num3 = (item3 < item4) ? -1 : ((item3 > item4) ? 1 : ((item3 == item4) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item3, item4)));
      if ((num2 = (num3)) != 0)
      {
        return num2;
      }
      double item5 = thisCastu.Item5;
      double item6 = thatCastu.Item5;
      return (item5 < item6) ? -1 : ((item5 > item6) ? 1 : ((item5 == item6) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item5, item6)));
    }

    /// <summary>
    /// Caller-comparer version of CompareCircles, starting at Item2 and ending at Item4.
    /// </summary>
    internal static int CompareCirclesUsing(IComparer comp, SchematicPrimitive.SCircle thisCastu, SchematicPrimitive.SCircle thatCastu, Unit unitVar)
    {
      int num2;
      double item = thisCastu.Item2;
      double item2 = thatCastu.Item2;
      int num = (item < item2) ? -1 : ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item, item2)));
      if ((num2 = (num)) != 0)
      {
        return num2;
      }
      double item3 = thisCastu.Item3;
      double item4 = thatCastu.Item3;
      int num3 = (item3 < item4) ? -1 : ((item3 > item4) ? 1 : ((item3 == item4) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item3, item4)));
      if ((num2 = (num3)) != 0)
      {
        return num2;
      }
      double item5 = thisCastu.Item4;
      double item6 = thatCastu.Item4;
      return (item5 < item6) ? -1 : ((item5 > item6) ? 1 : ((item5 == item6) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item5, item6)));
    }

    /// <summary>
    /// Caller-comparer version of CompareArcs, over Item4, Item5 and Item6.
    /// </summary>
    internal static int CompareArcsUsing(IComparer comp, SchematicPrimitive.SArc thisCastu, SchematicPrimitive.SArc thatCastu, Unit unitVar)
    {
      int num2;
      double item = thisCastu.Item4;
      double item2 = thatCastu.Item4;
      int num = (item < item2) ? -1 : ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item, item2)));
      if ((num2 = (num)) != 0)
      {
        return num2;
      }
      double item3 = thisCastu.Item5;
      double item4 = thatCastu.Item5;
      int num3 = (item3 < item4) ? -1 : ((item3 > item4) ? 1 : ((item3 == item4) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item3, item4)));
      if ((num2 = (num3)) != 0)
      {
        return num2;
      }
      double item5 = thisCastu.Item6;
      double item6 = thatCastu.Item6;
      return (item5 < item6) ? -1 : ((item5 > item6) ? 1 : ((item5 == item6) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item5, item6)));
    }

    /// <summary>
    /// Caller-comparer version of CompareArcsWithRank. A positive n short-circuits; otherwise Item2
    /// and Item3 decide before CompareArcsUsing settles the rest with the same comp.
    /// </summary>
    internal static int CompareArcsUsingWithRank(IComparer comp, SchematicPrimitive.SArc thisCastu, SchematicPrimitive.SArc thatCastu, int n, Unit unitVar)
    {
      if (n > 0)
      {
        return n;
      }
      int num2;
      double item = thisCastu.Item2;
      double item2 = thatCastu.Item2;
      int num = (item < item2) ? -1 : ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item, item2)));
      if ((num2 = (num)) != 0)
      {
        return num2;
      }
      double item3 = thisCastu.Item3;
      double item4 = thatCastu.Item3;
      int num3 = (item3 < item4) ? -1 : ((item3 > item4) ? 1 : ((item3 == item4) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item3, item4)));
      if ((num2 = (num3)) != 0)
      {
        return num2;
      }
      return CompareArcsUsing(comp, thisCastu, thatCastu, null);
    }

    /// <summary>
    /// Caller-comparer version of CompareTexts. comp only affects the two double fields, because
    /// the final string step is always ordinal.
    /// </summary>
    internal static int CompareTextsUsing(IComparer comp, SchematicPrimitive.SText thisCastu, SchematicPrimitive.SText thatCastu, Unit unitVar)
    {
      int num2;
      double item = thisCastu.Item3;
      double item2 = thatCastu.Item3;
      int num = (item < item2) ? -1 : ((item > item2) ? 1 : ((item == item2) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item, item2)));
      if ((num2 = (num)) != 0)
      {
        return num2;
      }
      double item3 = thisCastu.Item4;
      double item4 = thatCastu.Item4;
      int num3 = (item3 < item4) ? -1 : ((item3 > item4) ? 1 : ((item3 == item4) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, item3, item4)));
      if ((num2 = (num3)) != 0)
      {
        return num2;
      }
      return string.CompareOrdinal(thisCastu.Item5, thatCastu.Item5);
    }

    /// <summary>
    /// Tests Item2 through Item5 for equality and stops at the first mismatch. Two NaNs count as
    /// equal, since x != x is true only for NaN, so a line holding NaN still equals itself. NaN
    /// against 1.0 is unequal.
    /// </summary>
    internal static bool EqualLines(SchematicPrimitive.SLine thisCast, SchematicPrimitive.SLine objCast, Unit unitVar)
    {
      double num = thisCast.Item2;
      double num2 = objCast.Item2;
      // Passes when the values match, or when both are NaN.
      if (!(num == num2 || (num != num && num2 != num2)))
      {
        return false;
      }
      num = thisCast.Item3;
      num2 = objCast.Item3;
      if (!(num == num2 || (num != num && num2 != num2)))
      {
        return false;
      }
      num = thisCast.Item4;
      num2 = objCast.Item4;
      if (!(num == num2 || (num != num && num2 != num2)))
      {
        return false;
      }
      num = thisCast.Item5;
      num2 = objCast.Item5;
      return num == num2 || (num != num && num2 != num2);
    }

    /// <summary>
    /// Applies the same NaN-tolerant test to a rectangle's Item2 through Item5.
    /// </summary>
    internal static bool EqualRects(SchematicPrimitive.SRect thisCast, SchematicPrimitive.SRect objCast, Unit unitVar)
    {
      double num = thisCast.Item2;
      double num2 = objCast.Item2;
      if (!(num == num2 || (num != num && num2 != num2)))
      {
        return false;
      }
      num = thisCast.Item3;
      num2 = objCast.Item3;
      if (!(num == num2 || (num != num && num2 != num2)))
      {
        return false;
      }
      num = thisCast.Item4;
      num2 = objCast.Item4;
      if (!(num == num2 || (num != num && num2 != num2)))
      {
        return false;
      }
      num = thisCast.Item5;
      num2 = objCast.Item5;
      return num == num2 || (num != num && num2 != num2);
    }

    /// <summary>
    /// Checks Item3 through Item6, so Item2 takes no part in this arc equality.
    /// </summary>
    internal static bool EqualArcs(SchematicPrimitive.SArc thisCast, SchematicPrimitive.SArc objCast, Unit unitVar)
    {
      double num = thisCast.Item3;
      double num2 = objCast.Item3;
      if (!(num == num2 || (num != num && num2 != num2)))
      {
        return false;
      }
      num = thisCast.Item4;
      num2 = objCast.Item4;
      if (!(num == num2 || (num != num && num2 != num2)))
      {
        return false;
      }
      num = thisCast.Item5;
      num2 = objCast.Item5;
      if (!(num == num2 || (num != num && num2 != num2)))
      {
        return false;
      }
      num = thisCast.Item6;
      num2 = objCast.Item6;
      return num == num2 || (num != num && num2 != num2);
    }

    /// <summary>
    /// Orders sheets by index, then kind, title and drawingNo compared ordinally, and last by the
    /// primitives list. Example: index 2 against index 1 returns 1 without reading any string.
    /// Equal indexes with kinds "A" and "B" return a negative number.
    /// </summary>
    internal static int CompareSheets(SchematicSheet @this, SchematicSheet obj, Unit unitVar)
    {
      int num2;
      int num = @this.index;
      int num3 = obj.index;
      // Compares the ints instead of subtracting them, so an extreme index such as int.MinValue
      // against a positive one cannot overflow into the wrong sign.
      int num4 = (num > num3) ? 1 : ((num < num3) ? -1 : 0);
      if ((num2 = (num4)) != 0)
      {
        return num2;
      }
      int num5 = string.CompareOrdinal(@this.kind, obj.kind);
      if ((num2 = (num5)) != 0)
      {
        return num2;
      }
      int num6 = string.CompareOrdinal(@this.title, obj.title);
      if ((num2 = (num6)) != 0)
      {
        return num2;
      }
      int num7 = string.CompareOrdinal(@this.drawingNo, obj.drawingNo);
      if ((num2 = (num7)) != 0)
      {
        return num2;
      }
      IComparer comp = LanguagePrimitives.GenericComparer;
      FSharpList<SchematicPrimitive> item = @this.primitives;
      FSharpList<SchematicPrimitive> item2 = obj.primitives;
      // The F# list compares element by element through comp. When one list is a prefix of the
      // other, the shorter list comes first.
      return item.CompareTo(item2, comp);
    }

    /// <summary>
    /// Uses the same order as CompareSheets. The caller's comp reaches only the primitives list
    /// comparison.
    /// </summary>
    internal static int CompareSheetsUsing(IComparer comp, SchematicSheet @this, SchematicSheet objTemp, Unit unitVar)
    {
      int num2;
      int num = @this.index;
      int num3 = objTemp.index;
      int num4 = (num > num3) ? 1 : ((num < num3) ? -1 : 0);
      if ((num2 = (num4)) != 0)
      {
        return num2;
      }
      int num5 = string.CompareOrdinal(@this.kind, objTemp.kind);
      if ((num2 = (num5)) != 0)
      {
        return num2;
      }
      int num6 = string.CompareOrdinal(@this.title, objTemp.title);
      if ((num2 = (num6)) != 0)
      {
        return num2;
      }
      int num7 = string.CompareOrdinal(@this.drawingNo, objTemp.drawingNo);
      if ((num2 = (num7)) != 0)
      {
        return num2;
      }
      FSharpList<SchematicPrimitive> item = @this.primitives;
      FSharpList<SchematicPrimitive> item2 = objTemp.primitives;
      return item.CompareTo(item2, comp);
    }

    /// <summary>
    /// Ordinal tie-break over five header strings: owner, drawnBy, checkedBy, approvedBy, then
    /// issueDate. issueDate is compared as text, so the order of dates depends on how they are
    /// written.
    /// </summary>
    internal static int CompareModelHeaders(SchematicModel @this, SchematicModel obj, Unit unitVar)
    {
      int num2;
      if ((num2 = string.CompareOrdinal(@this.owner, obj.owner)) != 0)
      {
        return num2;
      }
      if ((num2 = string.CompareOrdinal(@this.drawnBy, obj.drawnBy)) != 0)
      {
        return num2;
      }
      if ((num2 = string.CompareOrdinal(@this.checkedBy, obj.checkedBy)) != 0)
      {
        return num2;
      }
      if ((num2 = string.CompareOrdinal(@this.approvedBy, obj.approvedBy)) != 0)
      {
        return num2;
      }
      return string.CompareOrdinal(@this.issueDate, obj.issueDate);
    }

    /// <summary>
    /// Orders models by sealDigest, then the sheets list, language and revision, and finally the
    /// header strings through CompareModelHeaders. sourceHash, vendor and project take no part in
    /// the ordering.
    /// </summary>
    internal static int CompareModels(SchematicModel @this, SchematicModel obj, Unit unitVar)
    {
      int num2;
      if ((num2 = string.CompareOrdinal(@this.sealDigest, obj.sealDigest)) != 0)
      {
        return num2;
      }
      IComparer comp = LanguagePrimitives.GenericComparer;
      FSharpList<SchematicSheet> item = @this.sheets;
      FSharpList<SchematicSheet> item2 = obj.sheets;
      // The sheets lists are compared element by element with the generic comparer, and a shorter
      // prefix list sorts first.
      if ((num2 = item.CompareTo(item2, comp)) != 0)
      {
        return num2;
      }
      if ((num2 = string.CompareOrdinal(@this.language, obj.language)) != 0)
      {
        return num2;
      }
      if ((num2 = string.CompareOrdinal(@this.revision, obj.revision)) != 0)
      {
        return num2;
      }
      return CompareModelHeaders(@this, obj, null);
    }

    /// <summary>
    /// Applies the same five-field ordinal order as CompareModelHeaders. CompareModelsUsing calls
    /// it as its last step.
    /// </summary>
    internal static int CompareModelHeadersOrdinal(SchematicModel @this, SchematicModel objTemp, Unit unitVar)
    {
      int num2;
      if ((num2 = string.CompareOrdinal(@this.owner, objTemp.owner)) != 0)
      {
        return num2;
      }
      if ((num2 = string.CompareOrdinal(@this.drawnBy, objTemp.drawnBy)) != 0)
      {
        return num2;
      }
      if ((num2 = string.CompareOrdinal(@this.checkedBy, objTemp.checkedBy)) != 0)
      {
        return num2;
      }
      if ((num2 = string.CompareOrdinal(@this.approvedBy, objTemp.approvedBy)) != 0)
      {
        return num2;
      }
      return string.CompareOrdinal(@this.issueDate, objTemp.issueDate);
    }

    /// <summary>
    /// Returns a positive n as is. Otherwise it uses the same field order as CompareModels, with
    /// the caller's comp used only for the sheets list.
    /// </summary>
    internal static int CompareModelsUsing(IComparer comp, SchematicModel @this, SchematicModel objTemp, int n, Unit unitVar)
    {
      if (n > 0)
      {
        return n;
      }
      int num2;
      if ((num2 = string.CompareOrdinal(@this.sealDigest, objTemp.sealDigest)) != 0)
      {
        return num2;
      }
      FSharpList<SchematicSheet> item = @this.sheets;
      FSharpList<SchematicSheet> item2 = objTemp.sheets;
      if ((num2 = item.CompareTo(item2, comp)) != 0)
      {
        return num2;
      }
      if ((num2 = string.CompareOrdinal(@this.language, objTemp.language)) != 0)
      {
        return num2;
      }
      if ((num2 = string.CompareOrdinal(@this.revision, objTemp.revision)) != 0)
      {
        return num2;
      }
      return CompareModelHeadersOrdinal(@this, objTemp, null);
    }

    /// <summary>
    /// Folds twelve fields into one int, starting from 0 and going from issueDate through project.
    /// Each step adds the field's hash to (num &lt;&lt; 6) + (num &gt;&gt; 2) of the running value,
    /// plus a fixed constant, so the order of the fields changes the result. Null strings add 0,
    /// and the sheets list is hashed through comp.
    /// </summary>
    internal static int GetModelHashCode(IEqualityComparer comp, SchematicModel @this, Unit unitVar)
    {
      int num = 0;
      string text = @this.issueDate;
      // Example: num starts at 0, so with a null issueDate this step gives -1640531527 + (0 + 0) =
      // -1640531527. The next step shifts that value; >> 2 on a negative int keeps the sign bit.
      num = -1640531527 + ((text == null ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
      text = @this.approvedBy;
      num = -1640531527 + ((text == null ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
      text = @this.checkedBy;
      num = -1640531527 + ((text == null ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
      text = @this.drawnBy;
      num = -1640531527 + ((text == null ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
      text = @this.owner;
      num = -1640531527 + ((text == null ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
      text = @this.revision;
      num = -1640531527 + ((text == null ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
      text = @this.language;
      num = -1640531527 + ((text == null ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
      // Only the sheets list uses comp. Strings use their own GetHashCode, so comp cannot change
      // how they hash.
      num = -1640531527 + (@this.sheets.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      text = @this.sealDigest;
      num = -1640531527 + ((text == null ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
      text = @this.sourceHash;
      num = -1640531527 + ((text == null ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
      text = @this.vendor;
      num = -1640531527 + ((text == null ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
      text = @this.project;
      num = -1640531527 + ((text == null ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
      return num;
    }

    /// <summary>
    /// Tests equality of sealDigest, the sheets (through comp), language, revision and the five
    /// header strings. Static string.Equals is ordinal, and two nulls match. sealDigest is checked
    /// first, so models with different digests return false before the sheets are walked.
    /// </summary>
    internal static bool EqualModelsUsing(SchematicModel @this, SchematicModel obj, IEqualityComparer comp, Unit unitVar)
    {
      if (!string.Equals(@this.sealDigest, obj.sealDigest))
      {
        return false;
      }
      FSharpList<SchematicSheet> item = @this.sheets;
      FSharpList<SchematicSheet> item2 = obj.sheets;
      if (!item.Equals(item2, comp))
      {
        return false;
      }
      // && stops at the first unequal field, with the header strings checked in the same order as
      // the comparisons.
      return string.Equals(@this.language, obj.language)
        && string.Equals(@this.revision, obj.revision)
        && string.Equals(@this.owner, obj.owner)
        && string.Equals(@this.drawnBy, obj.drawnBy)
        && string.Equals(@this.checkedBy, obj.checkedBy)
        && string.Equals(@this.approvedBy, obj.approvedBy)
        && string.Equals(@this.issueDate, obj.issueDate);
    }

    /// <summary>
    /// Works like EqualModelsUsing, but it checks sourceHash first. It compares the sheets with F#
    /// generic equality in ER mode, in which NaN equals NaN inside nested values.
    /// </summary>
    internal static bool EqualModels(SchematicModel @this, SchematicModel obj, Unit unitVar)
    {
      if (!string.Equals(@this.sourceHash, obj.sourceHash))
      {
        return false;
      }
      if (!string.Equals(@this.sealDigest, obj.sealDigest))
      {
        return false;
      }
      // ER mode matches the NaN-equals-NaN rule of EqualLines, EqualRects and EqualArcs, so a
      // sheet holding NaN coordinates still equals itself.
      if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<SchematicSheet>>(@this.sheets, obj.sheets))
      {
        return false;
      }
      return string.Equals(@this.language, obj.language)
        && string.Equals(@this.revision, obj.revision)
        && string.Equals(@this.owner, obj.owner)
        && string.Equals(@this.drawnBy, obj.drawnBy)
        && string.Equals(@this.checkedBy, obj.checkedBy)
        && string.Equals(@this.approvedBy, obj.approvedBy)
        && string.Equals(@this.issueDate, obj.issueDate);
    }
  }
}
