/*
 * Gives a six-case cell type (Str, Num, Int, Bool, Formula, Blank), each case holding a style,
 * structural equality, hashing and ordering. Each case passes a fixed tag from 0 to 5 to the base
 * constructor, and every operation checks that tag first. Comparison orders by tag, then by the
 * case's value, then by style. Hashing seeds with the same tag number and folds each field in
 * through CombineHash. Equality comes in two forms: one takes a comparer, and the plain one treats
 * two NaN numbers as equal.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions;

public static partial class OoxmlWorkbookWriter
{
  public abstract partial class XlCell : IEquatable<XlCell>, IStructuralEquatable, IStructuralComparable
  {
    /// <summary>
    /// Mixes the running hash with the next field's hash: the accumulator shifted left 6 plus
    /// shifted right 2, plus the new hash, plus a fixed constant, with overflow wrapping silently.
    /// For example, acc 0 and hash 5 give -1640531522.
    /// </summary>
    private static int CombineHash(int acc, int hash)
    {
      return -1640531527 + (hash + ((acc << 6) + (acc >> 2)));
    }

    public int CompareTo(object obj, IComparer comp)
    {
      // An argument that is not an XlCell throws InvalidCastException here. A null argument casts
      // to null and returns 1, so a null sorts before any cell.
      var other = (XlCell)obj;
      if (other is null)
      {
        return 1;
      }
      if (_tag != other._tag)
      {
        // Cells of different cases order by tag, which is declaration order. Only the sign
        // matters: Str (0) against Blank (5) gives -5.
        return _tag - other._tag;
      }
      int result;
      switch (this)
      {
        case Str str:
        {
          var o = (Str)other;
          result = string.CompareOrdinal(str.Item1, o.Item1);
          if (result != 0)
          {
            return result;
          }
          return str.Item2.CompareTo((object)o.Item2, comp);
        }
        case Num num:
        {
          var o = (Num)other;
          double x = num.Item1;
          double y = o.Item1;
          // The three ordinary tests cover every pair that has no NaN. Only when x or y is NaN
          // does ordering fall through to the supplied comparer.
          if (x < y)
          {
            result = -1;
          }
          else if (x > y)
          {
            result = 1;
          }
          else if (x == y)
          {
            result = 0;
          }
          else
          {
            // The style then breaks ties.
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, x, y);
          }
          if (result != 0)
          {
            return result;
          }
          return num.Item2.CompareTo((object)o.Item2, comp);
        }
        case Int integer:
        {
          var o = (Int)other;
          long x = integer.Item1;
          long y = o.Item1;
          // Builds the result from two comparisons rather than x - y, which could overflow: x =
          // long.MinValue and y = 1 gives 0 - 1 = -1.
          result = (x > y ? 1 : 0) - (x < y ? 1 : 0);
          if (result != 0)
          {
            return result;
          }
          return integer.Item2.CompareTo((object)o.Item2, comp);
        }
        case Bool boolean:
        {
          var o = (Bool)other;
          // False sorts before true.
          result = (boolean.Item1 ? 1 : 0) - (o.Item1 ? 1 : 0);
          if (result != 0)
          {
            return result;
          }
          return boolean.Item2.CompareTo((object)o.Item2, comp);
        }
        case Formula formula:
        {
          var o = (Formula)other;
          result = string.CompareOrdinal(formula.Expr, o.Expr);
          if (result != 0)
          {
            return result;
          }
          // The optional cached value is ordered through the comparer, and only when the
          // expressions are ordinally equal.
          result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, formula.cachedValueOpt, o.cachedValueOpt);
          if (result != 0)
          {
            return result;
          }
          return formula.Item3.CompareTo((object)o.Item3, comp);
        }
        case Blank blank:
        {
          var o = (Blank)other;
          // Blank has no value of its own, so it orders by style alone.
          return blank.item.CompareTo((object)o.item, comp);
        }
        default:
          return 0;
      }
    }

    /// <summary>
    /// The hash starts from the case's tag number, so equal payloads in different cases usually
    /// hash apart. Strings use their own GetHashCode and ignore comp, and a null string adds 0.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      int hash;
      switch (this)
      {
        case Str str:
          hash = 0;
          hash = CombineHash(hash, str.Item2.GetHashCode(comp));
          hash = CombineHash(hash, str.Item1 == null ? 0 : str.Item1.GetHashCode());
          return hash;
        case Num num:
          hash = 1;
          hash = CombineHash(hash, num.Item2.GetHashCode(comp));
          hash = CombineHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, num.Item1));
          return hash;
        case Int integer:
        {
          hash = 2;
          hash = CombineHash(hash, integer.Item2.GetHashCode(comp));
          long value = integer.Item1;
          // Folds the 64-bit value into 32 bits by XOR-ing its low and high halves. For example,
          // 1L << 32 has low half 0 and high half 1, giving 1.
          hash = CombineHash(hash, (int)value ^ (int)(value >> 32));
          return hash;
        }
        case Bool boolean:
          hash = 3;
          hash = CombineHash(hash, boolean.Item2.GetHashCode(comp));
          hash = CombineHash(hash, boolean.Item1 ? 1 : 0);
          return hash;
        case Formula formula:
          hash = 4;
          hash = CombineHash(hash, formula.Item3.GetHashCode(comp));
          hash = CombineHash(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, formula.cachedValueOpt));
          hash = CombineHash(hash, formula.Expr == null ? 0 : formula.Expr.GetHashCode());
          return hash;
        case Blank blank:
          hash = 5;
          hash = CombineHash(hash, blank.item.GetHashCode(comp));
          return hash;
        default:
          return 0;
      }
    }

    /// <summary>
    /// Uses the F# generic equality comparer, so the plain hash follows the same path as the
    /// comparer-based one.
    /// </summary>
    public sealed override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Comparer-based equality: a different case or a null always gives false. For Num, == makes
    /// NaN unequal to NaN here, unlike the plain Equals below.
    /// </summary>
    public bool Equals(XlCell obj, IEqualityComparer comp)
    {
      if (obj is null || _tag != obj._tag)
      {
        return false;
      }
      switch (this)
      {
        case Str str:
        {
          var o = (Str)obj;
          // string.Equals compares ordinally, and two null strings are equal.
          return string.Equals(str.Item1, o.Item1) && str.Item2.Equals(o.Item2, comp);
        }
        case Num num:
        {
          var o = (Num)obj;
          return num.Item1 == o.Item1 && num.Item2.Equals(o.Item2, comp);
        }
        case Int integer:
        {
          var o = (Int)obj;
          return integer.Item1 == o.Item1 && integer.Item2.Equals(o.Item2, comp);
        }
        case Bool boolean:
        {
          var o = (Bool)obj;
          return boolean.Item1 == o.Item1 && boolean.Item2.Equals(o.Item2, comp);
        }
        case Formula formula:
        {
          var o = (Formula)obj;
          return string.Equals(formula.Expr, o.Expr)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, formula.cachedValueOpt, o.cachedValueOpt)
            && formula.Item3.Equals(o.Item3, comp);
        }
        case Blank blank:
        {
          var o = (Blank)obj;
          return blank.item.Equals(o.item, comp);
        }
        default:
          return false;
      }
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      // Any non-XlCell, including null, gives false.
      return obj is XlCell other && Equals(other, comp);
    }

    /// <summary>
    /// Plain equality follows the same case checks as the comparer form. The differences are in NaN
    /// handling and in how the Formula cached value is compared.
    /// </summary>
    public bool Equals(XlCell obj)
    {
      if (obj is null || _tag != obj._tag)
      {
        return false;
      }
      switch (this)
      {
        case Str str:
        {
          var o = (Str)obj;
          return string.Equals(str.Item1, o.Item1) && str.Item2.Equals(o.Item2);
        }
        case Num num:
        {
          var o = (Num)obj;
          double x = num.Item1;
          double y = o.Item1;
          // Two NaN values count as the same number, so a NaN cell equals itself and others
          // holding NaN.
          bool same = x == y || (double.IsNaN(x) && double.IsNaN(y));
          return same && num.Item2.Equals(o.Item2);
        }
        case Int integer:
        {
          var o = (Int)obj;
          return integer.Item1 == o.Item1 && integer.Item2.Equals(o.Item2);
        }
        case Bool boolean:
        {
          var o = (Bool)obj;
          return boolean.Item1 == o.Item1 && boolean.Item2.Equals(o.Item2);
        }
        case Formula formula:
        {
          var o = (Formula)obj;
          return string.Equals(formula.Expr, o.Expr)
            && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(formula.cachedValueOpt, o.cachedValueOpt)
            && formula.Item3.Equals(o.Item3);
        }
        case Blank blank:
        {
          var o = (Blank)obj;
          return blank.item.Equals(o.item);
        }
        default:
          return false;
      }
    }

    /// <summary>
    /// Routes through Equals(XlCell), so object-based equality also treats NaN numbers as equal.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      return obj is XlCell other && Equals(other);
    }

    public class Str : XlCell
    {
      /// <summary>
      /// Constructors are internal, so cases are built only inside this assembly. Each fixes its
      /// tag: Str is 0.
      /// </summary>
      internal Str(string Item1, XlStyle Item2) : base(0)
      {
        this.Item1 = Item1;
        this.Item2 = Item2;
      }

      public string Item1 { get; }
      public XlStyle Item2 { get; }
    }

    public class Num : XlCell
    {
      internal Num(double Item1, XlStyle Item2) : base(1)
      {
        this.Item1 = Item1;
        this.Item2 = Item2;
      }

      public double Item1 { get; }
      public XlStyle Item2 { get; }
    }

    public class Int : XlCell
    {
      internal Int(long Item1, XlStyle Item2) : base(2)
      {
        this.Item1 = Item1;
        this.Item2 = Item2;
      }

      public long Item1 { get; }
      public XlStyle Item2 { get; }
    }

    public class Bool : XlCell
    {
      internal Bool(bool Item1, XlStyle Item2) : base(3)
      {
        this.Item1 = Item1;
        this.Item2 = Item2;
      }

      public bool Item1 { get; }
      public XlStyle Item2 { get; }
    }

    public class Formula : XlCell
    {
      /// <summary>
      /// A formula carries its expression text, an optional cached value (possibly None) and a
      /// style. All three take part in equality, hashing and ordering.
      /// </summary>
      internal Formula(string expr, FSharpOption<string> cachedValueOpt, XlStyle item3) : base(4)
      {
        this.Expr = expr;
        this.cachedValueOpt = cachedValueOpt;
        Item3 = item3;
      }

      public string Expr { get; }
      public FSharpOption<string> cachedValueOpt { get; }
      public XlStyle Item3 { get; }
    }

    public partial class Blank : XlCell
    {
      /// <summary>
      /// Blank keeps only its style, in a field rather than a property, and all its comparisons
      /// read this field.
      /// </summary>
      internal readonly XlStyle item;

      internal Blank(XlStyle item) : base(5) => this.item = item;
    }
  }
}
