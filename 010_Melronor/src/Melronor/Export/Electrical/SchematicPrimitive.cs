/*
 * Models schematic drawing primitives as a closed set of five cases: line, rectangle, circle, arc
 * and text, each carrying a SchematicLayer plus numeric fields (and a string for text). Callers
 * build values through the static New* factories, which pick the nested case class, and each case
 * constructor stamps a fixed integer tag on the shared base. Formatting, ordering, hashing and
 * equality all switch on the concrete case and walk its fields in declaration order. Ordering,
 * hashing and comparer-based equality take F# comparers from FSharp.Core. Values are immutable
 * once built, so they can serve as keys and be sorted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Globalization;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Electrical;

/// <summary>
/// The base constructor is internal, so no type outside this assembly can derive from it, and the
/// cases below are the only ones shown; members fall back to neutral results for any other
/// subclass.
/// </summary>
[Serializable]
public abstract class SchematicPrimitive : IEquatable<SchematicPrimitive>, IStructuralEquatable, IComparable<SchematicPrimitive>, IComparable, IStructuralComparable
{
  /// <summary>
  /// Case discriminator fixed at construction: 0 line, 1 rect, 2 circle, 3 arc, 4 text; CompareTo
  /// and both Equals overloads read it first to reject or order mismatched cases before casting.
  /// </summary>
  internal readonly int _tag;

  /// <summary>
  /// Only the nested case constructors call this, each passing its own constant tag.
  /// </summary>
  internal SchematicPrimitive(int tag)
  {
    _tag = tag;
  }

  public int Tag
  {
    get { return _tag; }
  }

  /// <summary>
  /// Tag tests that mirror the constants passed by the case constructors; changing a constructor's
  /// base(n) value changes these answers and the sort order together.
  /// </summary>
  public bool IsSLine
  {
    get { return Tag == 0; }
  }

  public bool IsSRect
  {
    get { return Tag == 1; }
  }

  public bool IsSCircle
  {
    get { return Tag == 2; }
  }

  public bool IsSArc
  {
    get { return Tag == 3; }
  }

  public bool IsSText
  {
    get { return Tag == 4; }
  }

  /// <summary>
  /// Factories are the public way to build cases, since the case constructors are internal;
  /// arguments are stored unchanged with no range or null checks.
  /// </summary>
  public static SchematicPrimitive NewSLine(SchematicLayer item1, double item2, double item3, double item4, double item5)
  {
    return new SLine(item1, item2, item3, item4, item5);
  }

  public static SchematicPrimitive NewSRect(SchematicLayer item1, double item2, double item3, double item4, double item5)
  {
    return new SRect(item1, item2, item3, item4, item5);
  }

  public static SchematicPrimitive NewSCircle(SchematicLayer item1, double item2, double item3, double item4)
  {
    return new SCircle(item1, item2, item3, item4);
  }

  public static SchematicPrimitive NewSArc(SchematicLayer item1, double item2, double item3, double item4, double item5, double item6)
  {
    return new SArc(item1, item2, item3, item4, item5, item6);
  }

  public static SchematicPrimitive NewSText(SchematicLayer item1, double item2, double item3, double item4, string item5)
  {
    return new SText(item1, item2, item3, item4, item5);
  }

  /// <summary>
  /// Renders the case name and fields in order, e.g. NewSCircle(layer, 1.5, 2, 0.25) gives "SCircle
  /// (" + layer text + ", 1.5, 2, 0.25)".
  /// </summary>
  public override string ToString()
  {
    switch (this)
    {
      case SLine line:
        return FormatCase("SLine", line.Item1, line.Item2, line.Item3, line.Item4, line.Item5);
      case SRect rect:
        return FormatCase("SRect", rect.Item1, rect.Item2, rect.Item3, rect.Item4, rect.Item5);
      case SCircle circle:
        return FormatCase("SCircle", circle.Item1, circle.Item2, circle.Item3, circle.Item4);
      case SArc arc:
        return FormatCase("SArc", arc.Item1, arc.Item2, arc.Item3, arc.Item4, arc.Item5, arc.Item6);
      case SText text:
        // Text is quoted so an empty string shows as a pair of quotes and stays distinct from a
        // null, which prints bare null.
        return FormatCase("SText", text.Item1, text.Item2, text.Item3, text.Item4, text.Item5 == null ? "null" : "\"" + text.Item5 + "\"");
    }
    // Reached only by a subclass other than the five cases.
    return base.ToString();
  }

  /// <summary>
  /// Invariant culture keeps decimal points as "." whatever the current culture, so 2.5 never
  /// prints as "2,5".
  /// </summary>
  private static string FormatCase(string caseName, params object[] fields)
  {
    return caseName + " (" + string.Join(", ", fields.Select(field => Convert.ToString(field, CultureInfo.InvariantCulture))) + ")";
  }

  /// <summary>
  /// Uses the F# generic comparer, which is only consulted by CompareDoubles for unordered (NaN)
  /// values and passed to the layer's own comparison.
  /// </summary>
  public int CompareTo(SchematicPrimitive obj)
  {
    return CompareTo(obj, LanguagePrimitives.GenericComparer);
  }

  public int CompareTo(object obj)
  {
    // A non-null argument of another type throws InvalidCastException from the cast rather than
    // returning a result.
    return CompareTo((SchematicPrimitive)obj);
  }

  public int CompareTo(object obj, IComparer comp)
  {
    SchematicPrimitive other = (SchematicPrimitive)obj;
    // A null other sorts before every primitive, so this instance compares greater.
    if (other is null)
    {
      return 1;
    }
    // Cases order by tag before any field: an SLine (0) against an SArc (3) returns 0 - 3 = -3, so
    // lines sort first regardless of coordinates.
    if (_tag != other._tag)
    {
      return _tag - other._tag;
    }

    int result;
    switch (this)
    {
      case SLine line:
        // The cast cannot fail here because equal tags mean the same case class.
        SLine otherLine = (SLine)other;
        result = line.Item1.CompareTo(otherLine.Item1, comp);
        if (result != 0) return result;
        result = CompareDoubles(line.Item2, otherLine.Item2, comp);
        if (result != 0) return result;
        result = CompareDoubles(line.Item3, otherLine.Item3, comp);
        if (result != 0) return result;
        result = CompareDoubles(line.Item4, otherLine.Item4, comp);
        if (result != 0) return result;
        return CompareDoubles(line.Item5, otherLine.Item5, comp);

      case SRect rect:
        SRect otherRect = (SRect)other;
        result = rect.Item1.CompareTo(otherRect.Item1, comp);
        if (result != 0) return result;
        result = CompareDoubles(rect.Item2, otherRect.Item2, comp);
        if (result != 0) return result;
        result = CompareDoubles(rect.Item3, otherRect.Item3, comp);
        if (result != 0) return result;
        result = CompareDoubles(rect.Item4, otherRect.Item4, comp);
        if (result != 0) return result;
        return CompareDoubles(rect.Item5, otherRect.Item5, comp);

      case SCircle circle:
        SCircle otherCircle = (SCircle)other;
        result = circle.Item1.CompareTo(otherCircle.Item1, comp);
        if (result != 0) return result;
        result = CompareDoubles(circle.Item2, otherCircle.Item2, comp);
        if (result != 0) return result;
        result = CompareDoubles(circle.Item3, otherCircle.Item3, comp);
        if (result != 0) return result;
        return CompareDoubles(circle.Item4, otherCircle.Item4, comp);

      case SArc arc:
        SArc otherArc = (SArc)other;
        result = arc.Item1.CompareTo(otherArc.Item1, comp);
        if (result != 0) return result;
        result = CompareDoubles(arc.Item2, otherArc.Item2, comp);
        if (result != 0) return result;
        result = CompareDoubles(arc.Item3, otherArc.Item3, comp);
        if (result != 0) return result;
        result = CompareDoubles(arc.Item4, otherArc.Item4, comp);
        if (result != 0) return result;
        result = CompareDoubles(arc.Item5, otherArc.Item5, comp);
        if (result != 0) return result;
        return CompareDoubles(arc.Item6, otherArc.Item6, comp);

      case SText text:
        SText otherText = (SText)other;
        result = text.Item1.CompareTo(otherText.Item1, comp);
        if (result != 0) return result;
        result = CompareDoubles(text.Item2, otherText.Item2, comp);
        if (result != 0) return result;
        result = CompareDoubles(text.Item3, otherText.Item3, comp);
        if (result != 0) return result;
        result = CompareDoubles(text.Item4, otherText.Item4, comp);
        if (result != 0) return result;
        // Text ignores the supplied comparer and compares ordinally by character code; a null
        // string sorts before any non-null one.
        return string.CompareOrdinal(text.Item5, otherText.Item5);
    }
    // Reached only by a subclass other than the five cases, which then compares equal to any
    // same-tag instance.
    return 0;
  }

  /// <summary>
  /// The three operator tests cover every ordered pair; only when either value is NaN do all three
  /// fail and the decision passes to the comparer.
  /// </summary>
  private static int CompareDoubles(double x, double y, IComparer comp)
  {
    if (x < y) return -1;
    if (x > y) return 1;
    if (x == y) return 0;
    return comp.Compare(x, y);
  }

  /// <summary>
  /// Seeds the hash with the case tag, then folds in the fields from last to first and the layer
  /// last, so two cases with identical fields still hash differently.
  /// </summary>
  public int GetHashCode(IEqualityComparer comp)
  {
    int hash;
    switch (this)
    {
      case SLine line:
        hash = 0;
        hash = CombineHash(hash, comp.GetHashCode(line.Item5));
        hash = CombineHash(hash, comp.GetHashCode(line.Item4));
        hash = CombineHash(hash, comp.GetHashCode(line.Item3));
        hash = CombineHash(hash, comp.GetHashCode(line.Item2));
        hash = CombineHash(hash, line.Item1.GetHashCode(comp));
        return hash;

      case SRect rect:
        hash = 1;
        hash = CombineHash(hash, comp.GetHashCode(rect.Item5));
        hash = CombineHash(hash, comp.GetHashCode(rect.Item4));
        hash = CombineHash(hash, comp.GetHashCode(rect.Item3));
        hash = CombineHash(hash, comp.GetHashCode(rect.Item2));
        hash = CombineHash(hash, rect.Item1.GetHashCode(comp));
        return hash;

      case SCircle circle:
        hash = 2;
        hash = CombineHash(hash, comp.GetHashCode(circle.Item4));
        hash = CombineHash(hash, comp.GetHashCode(circle.Item3));
        hash = CombineHash(hash, comp.GetHashCode(circle.Item2));
        hash = CombineHash(hash, circle.Item1.GetHashCode(comp));
        return hash;

      case SArc arc:
        hash = 3;
        hash = CombineHash(hash, comp.GetHashCode(arc.Item6));
        hash = CombineHash(hash, comp.GetHashCode(arc.Item5));
        hash = CombineHash(hash, comp.GetHashCode(arc.Item4));
        hash = CombineHash(hash, comp.GetHashCode(arc.Item3));
        hash = CombineHash(hash, comp.GetHashCode(arc.Item2));
        hash = CombineHash(hash, arc.Item1.GetHashCode(comp));
        return hash;

      case SText text:
        hash = 4;
        // The text hash uses the string's own GetHashCode rather than the comparer, with null
        // mapped to 0.
        hash = CombineHash(hash, text.Item5 == null ? 0 : text.Item5.GetHashCode());
        hash = CombineHash(hash, comp.GetHashCode(text.Item4));
        hash = CombineHash(hash, comp.GetHashCode(text.Item3));
        hash = CombineHash(hash, comp.GetHashCode(text.Item2));
        hash = CombineHash(hash, text.Item1.GetHashCode(comp));
        return hash;
    }
    return 0;
  }

  /// <summary>
  /// Mixes a field into the running hash: with accumulator 4 and field hash 0, (4 &lt;&lt; 6) + (4
  /// &gt;&gt; 2) = 257, giving -1640531527 + 257 = -1640531270.
  /// </summary>
  private static int CombineHash(int accumulator, int fieldHash)
  {
    return -1640531527 + (fieldHash + ((accumulator << 6) + (accumulator >> 2)));
  }

  /// <summary>
  /// Sealed so subclasses cannot break the pairing with the sealed Equals override below.
  /// </summary>
  public sealed override int GetHashCode()
  {
    return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// Doubles are compared with ==, so a NaN field makes two otherwise identical primitives unequal
  /// here; the comparer is applied only to the layer.
  /// </summary>
  public bool Equals(SchematicPrimitive obj, IEqualityComparer comp)
  {
    if (obj is null || _tag != obj._tag)
    {
      return false;
    }

    switch (this)
    {
      case SLine line:
        SLine otherLine = (SLine)obj;
        return line.Item1.Equals(otherLine.Item1, comp)
          && line.Item2 == otherLine.Item2
          && line.Item3 == otherLine.Item3
          && line.Item4 == otherLine.Item4
          && line.Item5 == otherLine.Item5;

      case SRect rect:
        SRect otherRect = (SRect)obj;
        return rect.Item1.Equals(otherRect.Item1, comp)
          && rect.Item2 == otherRect.Item2
          && rect.Item3 == otherRect.Item3
          && rect.Item4 == otherRect.Item4
          && rect.Item5 == otherRect.Item5;

      case SCircle circle:
        SCircle otherCircle = (SCircle)obj;
        return circle.Item1.Equals(otherCircle.Item1, comp)
          && circle.Item2 == otherCircle.Item2
          && circle.Item3 == otherCircle.Item3
          && circle.Item4 == otherCircle.Item4;

      case SArc arc:
        SArc otherArc = (SArc)obj;
        return arc.Item1.Equals(otherArc.Item1, comp)
          && arc.Item2 == otherArc.Item2
          && arc.Item3 == otherArc.Item3
          && arc.Item4 == otherArc.Item4
          && arc.Item5 == otherArc.Item5
          && arc.Item6 == otherArc.Item6;

      case SText text:
        SText otherText = (SText)obj;
        return text.Item1.Equals(otherText.Item1, comp)
          && text.Item2 == otherText.Item2
          && text.Item3 == otherText.Item3
          && text.Item4 == otherText.Item4
          && string.Equals(text.Item5, otherText.Item5);
    }
    // Reached only by a subclass other than the five cases.
    return false;
  }

  /// <summary>
  /// Any argument that is not a SchematicPrimitive, including null, is unequal.
  /// </summary>
  public bool Equals(object obj, IEqualityComparer comp)
  {
    SchematicPrimitive other = obj as SchematicPrimitive;
    if (other != null)
    {
      return Equals(other, comp);
    }
    return false;
  }

  /// <summary>
  /// Uses double.Equals, under which NaN equals NaN, unlike the == checks in the comparer overload;
  /// layers use their own Equals.
  /// </summary>
  public bool Equals(SchematicPrimitive obj)
  {
    if (obj is null || _tag != obj._tag)
    {
      return false;
    }

    switch (this)
    {
      case SLine line:
        SLine otherLine = (SLine)obj;
        return line.Item1.Equals(otherLine.Item1)
          && line.Item2.Equals(otherLine.Item2)
          && line.Item3.Equals(otherLine.Item3)
          && line.Item4.Equals(otherLine.Item4)
          && line.Item5.Equals(otherLine.Item5);

      case SRect rect:
        SRect otherRect = (SRect)obj;
        return rect.Item1.Equals(otherRect.Item1)
          && rect.Item2.Equals(otherRect.Item2)
          && rect.Item3.Equals(otherRect.Item3)
          && rect.Item4.Equals(otherRect.Item4)
          && rect.Item5.Equals(otherRect.Item5);

      case SCircle circle:
        SCircle otherCircle = (SCircle)obj;
        return circle.Item1.Equals(otherCircle.Item1)
          && circle.Item2.Equals(otherCircle.Item2)
          && circle.Item3.Equals(otherCircle.Item3)
          && circle.Item4.Equals(otherCircle.Item4);

      case SArc arc:
        SArc otherArc = (SArc)obj;
        return arc.Item1.Equals(otherArc.Item1)
          && arc.Item2.Equals(otherArc.Item2)
          && arc.Item3.Equals(otherArc.Item3)
          && arc.Item4.Equals(otherArc.Item4)
          && arc.Item5.Equals(otherArc.Item5)
          && arc.Item6.Equals(otherArc.Item6);

      case SText text:
        SText otherText = (SText)obj;
        return text.Item1.Equals(otherText.Item1)
          && text.Item2.Equals(otherText.Item2)
          && text.Item3.Equals(otherText.Item3)
          && text.Item4.Equals(otherText.Item4)
          && string.Equals(text.Item5, otherText.Item5);
    }
    return false;
  }

  /// <summary>
  /// Non-primitive or null arguments return false instead of throwing, unlike CompareTo(object).
  /// </summary>
  public sealed override bool Equals(object obj)
  {
    SchematicPrimitive other = obj as SchematicPrimitive;
    if (other != null)
    {
      return Equals(other);
    }
    return false;
  }

  [Serializable]
  public class SLine : SchematicPrimitive
  {
    /// <summary>
    /// Each case passes its fixed tag to the base; the tag decides IsSLine and the rest, and the
    /// order across cases in CompareTo.
    /// </summary>
    internal SLine(SchematicLayer item1, double item2, double item3, double item4, double item5) : base(0)
    {
      Item1 = item1;
      Item2 = item2;
      Item3 = item3;
      Item4 = item4;
      Item5 = item5;
    }

    /// <summary>
    /// Field order here is the order used by ToString, CompareTo, Equals and, reversed,
    /// GetHashCode.
    /// </summary>
    public SchematicLayer Item1 { get; }
    public double Item2 { get; }
    public double Item3 { get; }
    public double Item4 { get; }
    public double Item5 { get; }
  }

  [Serializable]
  public class SRect : SchematicPrimitive
  {
    internal SRect(SchematicLayer item1, double item2, double item3, double item4, double item5) : base(1)
    {
      Item1 = item1;
      Item2 = item2;
      Item3 = item3;
      Item4 = item4;
      Item5 = item5;
    }

    public SchematicLayer Item1 { get; }
    public double Item2 { get; }
    public double Item3 { get; }
    public double Item4 { get; }
    public double Item5 { get; }
  }

  [Serializable]
  public class SCircle : SchematicPrimitive
  {
    internal SCircle(SchematicLayer item1, double item2, double item3, double item4) : base(2)
    {
      Item1 = item1;
      Item2 = item2;
      Item3 = item3;
      Item4 = item4;
    }

    public SchematicLayer Item1 { get; }
    public double Item2 { get; }
    public double Item3 { get; }
    public double Item4 { get; }
  }

  [Serializable]
  public class SArc : SchematicPrimitive
  {
    internal SArc(SchematicLayer item1, double item2, double item3, double item4, double item5, double item6) : base(3)
    {
      Item1 = item1;
      Item2 = item2;
      Item3 = item3;
      Item4 = item4;
      Item5 = item5;
      Item6 = item6;
    }

    public SchematicLayer Item1 { get; }
    public double Item2 { get; }
    public double Item3 { get; }
    public double Item4 { get; }
    public double Item5 { get; }
    public double Item6 { get; }
  }

  [Serializable]
  public class SText : SchematicPrimitive
  {
    /// <summary>
    /// The string is stored as given, null included; ToString, CompareTo, Equals and GetHashCode
    /// each handle a null text.
    /// </summary>
    internal SText(SchematicLayer item1, double item2, double item3, double item4, string item5) : base(4)
    {
      Item1 = item1;
      Item2 = item2;
      Item3 = item3;
      Item4 = item4;
      Item5 = item5;
    }

    public SchematicLayer Item1 { get; }
    public double Item2 { get; }
    public double Item3 { get; }
    public double Item4 { get; }
    public string Item5 { get; }
  }
}
