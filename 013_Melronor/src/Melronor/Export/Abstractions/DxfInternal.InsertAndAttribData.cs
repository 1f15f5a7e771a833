/*
 * Holds record types for block insertions (layer, block, X/Y position, scale, rotation and a list
 * of attributes), single attribute texts and anchor entries, plus the equality, hashing and
 * ordering members of DimensionData. Each type compares its first one or two string fields inline
 * with ordinal comparison and hands the remaining fields to static helpers on DxfInternal, so
 * ordering and equality are split between these members and those helpers. The parameterless
 * GetHashCode overrides route through the comparer overload, so both share one helper. An
 * InsertData carries its attributes as an immutable F# list of AttribData. In every CompareTo
 * here, null sorts before any instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions;

internal static partial class DxfInternal
{
  internal sealed partial class DimensionData : IEquatable<DimensionData>, IStructuralEquatable, IComparable<DimensionData>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// Ordering used when F# compares with a custom comparer: ordinal on dimLayer, then dimBlock,
    /// then the helper for the rest, with comp passed through to it.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      // The cast throws InvalidCastException when obj is another type; a null obj casts without
      // error and is handled by the null branches below.
      DimensionData dimensionData = (DimensionData)obj;
      if (this != null)
      {
        if ((DimensionData)obj != null)
        {
          // CompareOrdinal compares UTF-16 code units, so case matters and uppercase sorts first:
          // "Dim" against "dim" is negative because 'D' (68) is below 'd' (100).
          int num = string.CompareOrdinal(dimLayer, dimensionData.dimLayer);
          if (num < 0)
          {
            return num;
          }
          if (num > 0)
          {
            return num;
          }
          int num2 = string.CompareOrdinal(dimBlock, dimensionData.dimBlock);
          if (num2 < 0)
          {
            return num2;
          }
          // Only a negative dimBlock result returns early. A zero or positive num2 goes to the
          // helper, which must return it when non-zero, or records would be ordered by later
          // fields despite differing block names.
          return DxfInternal.CompareDimensionByExtPoint1WithComparer(comp, this, dimensionData, num2, null);
        }
        // A non-null record ranks above a null one, and two nulls tie at 0 below.
        return 1;
      }
      if ((DimensionData)obj != null)
      {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// Delegates to DimensionHashCode with the supplied comparer; records that DimensionEquals
    /// finds equal have to hash alike for dictionaries to work.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        return DxfInternal.DimensionHashCode(comp, this, null);
      }
      return 0;
    }

    /// <summary>
    /// Uses F#'s generic equality comparer, so the plain hash matches the structural hash that F#
    /// collections request.
    /// </summary>
    public sealed override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Comparer-aware equality hands every field to DimensionEquals, whereas Equals(DimensionData)
    /// below checks the two names itself first.
    /// </summary>
    internal bool Equals(DimensionData obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        return DxfInternal.DimensionEquals(this, obj, comp, null);
      }
      return obj == null;
    }

    /// <summary>
    /// Returns false for null or a non-DimensionData obj, because the type pattern does not match
    /// null.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      if (obj is DimensionData obj2)
      {
        return Equals(obj2, comp);
      }
      return false;
    }

    public bool Equals(DimensionData obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          // Ordinal string equality compares dimLayer and dimBlock first as a cheap early exit. The
          // remaining fields are left to the helper.
          if (string.Equals(dimLayer, obj.dimLayer))
          {
            if (string.Equals(dimBlock, obj.dimBlock))
            {
              return DxfInternal.DimensionDataEquals(this, obj, null);
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return obj == null;
    }

    /// <summary>
    /// Routes through the IEquatable overload, so Dictionary and HashSet lookups use the inline
    /// name checks plus DimensionDataEquals.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      if (obj is DimensionData obj2)
      {
        return Equals(obj2);
      }
      return false;
    }
  }

  /// <summary>
  /// Immutable record for a block insertion: layer and block names, insertion point, scale,
  /// RotationDeg and the attributes attached to it. Fields are set only by the constructor and read
  /// through the mapped properties, whose Field indices 0 to 6 fix the record's field order.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
  internal sealed class InsertData : IEquatable<InsertData>, IStructuralEquatable, IComparable<InsertData>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// Backing fields are internal, so other code in DxfInternal can read them directly without the
    /// properties.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string LayerName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string BlockName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double PosX;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double PosY;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double Scale;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double RotationDeg;

    /// <summary>
    /// Immutable F# list; an empty list means the insertion carries no attributes.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<AttribData> AttribList;

    /// <summary>
    /// The CompilationMapping index is this property's position in the record; F# reflection and %A
    /// printing read fields in index order, which matches constructor order.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    internal string InsLayer
    {
      [DebuggerNonUserCode]
      get
      {
        return LayerName;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    internal string InsBlock
    {
      [DebuggerNonUserCode]
      get
      {
        return BlockName;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    internal double InsX
    {
      [DebuggerNonUserCode]
      get
      {
        return PosX;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    internal double InsY
    {
      [DebuggerNonUserCode]
      get
      {
        return PosY;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    internal double InsScale
    {
      [DebuggerNonUserCode]
      get
      {
        return Scale;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    internal double InsRotationDeg
    {
      [DebuggerNonUserCode]
      get
      {
        return RotationDeg;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    internal FSharpList<AttribData> Attributes
    {
      [DebuggerNonUserCode]
      get
      {
        return AttribList;
      }
    }

    /// <summary>
    /// DynamicDependency keeps all fields and properties of InsertData under trimming, since %A
    /// printing reaches them by reflection. Arguments are stored as given, with no null or range
    /// checks.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(DxfInternal.InsertData))]
    internal InsertData(string insLayer, string insBlock, double insX, double insY, double insScale, double insRotationDeg, FSharpList<AttribData> attributes)
    {
      LayerName = insLayer;
      BlockName = insBlock;
      PosX = insX;
      PosY = insY;
      Scale = insScale;
      RotationDeg = insRotationDeg;
      AttribList = attributes;
    }

    /// <summary>
    /// %+A prints the record with F# structured formatting, field names included; a new format
    /// object is built and parsed on every call.
    /// </summary>
    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString((PrintfFormat<FSharpFunc<InsertData, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<InsertData, string>, Unit, string, string, InsertData>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders inserts ordinally by LayerName, then BlockName, then CompareInsertsThenOrder.
    /// Example: layers "A" and "B" give a negative num, which returns before block names are read.
    /// </summary>
    public int CompareTo(InsertData obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int num = string.CompareOrdinal(LayerName, obj.LayerName);
          if (num < 0)
          {
            return num;
          }
          if (num > 0)
          {
            return num;
          }
          int num2 = string.CompareOrdinal(BlockName, obj.BlockName);
          if (num2 < 0)
          {
            return num2;
          }
          // Two inserts with equal layer and block names arrive here with num2 = 0, so only the
          // helper decides their order.
          return DxfInternal.CompareInsertsThenOrder(this, obj, num2, null);
        }
        return 1;
      }
      if (obj != null)
      {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// Throws InvalidCastException for a non-InsertData; a null obj reaches CompareTo(InsertData)
    /// and yields 1.
    /// </summary>
    public int CompareTo(object obj)
    {
      return CompareTo((InsertData)obj);
    }

    /// <summary>
    /// Same key order as CompareTo(InsertData), but comp is passed on so the helper can compare the
    /// remaining fields through the caller's comparer.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      InsertData insertData = (InsertData)obj;
      if (this != null)
      {
        if ((InsertData)obj != null)
        {
          int num = string.CompareOrdinal(LayerName, insertData.LayerName);
          if (num < 0)
          {
            return num;
          }
          if (num > 0)
          {
            return num;
          }
          int num2 = string.CompareOrdinal(BlockName, insertData.BlockName);
          if (num2 < 0)
          {
            return num2;
          }
          return DxfInternal.CompareInsertsWithComparerThenOrder(comp, this, insertData, num2, null);
        }
        return 1;
      }
      if ((InsertData)obj != null)
      {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// A null this yields 0; otherwise InsertHashCode combines the fields using comp.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        return DxfInternal.InsertHashCode(comp, this, null);
      }
      return 0;
    }

    public sealed override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Field-by-field equality in record order, stopping at the first mismatch. Doubles use ==, so
    /// a NaN coordinate makes two otherwise identical inserts unequal, and 0.0 equals -0.0.
    /// </summary>
    internal bool Equals(InsertData obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(LayerName, obj.LayerName))
          {
            if (string.Equals(BlockName, obj.BlockName))
            {
              if (PosX == obj.PosX)
              {
                if (PosY == obj.PosY)
                {
                  if (Scale == obj.Scale)
                  {
                    if (RotationDeg == obj.RotationDeg)
                    {
                      FSharpList<AttribData> left = AttribList;
                      FSharpList<AttribData> right = obj.AttribList;
                      // The F# list's structural Equals walks both lists with comp: lists of
                      // different lengths are unequal and order matters, so [a; b] and [b; a]
                      // differ.
                      return left.Equals(right, comp);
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
      return obj == null;
    }

    /// <summary>
    /// A null or foreign obj fails the pattern match and returns false.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      InsertData insertData = this;
      if (obj is InsertData obj2)
      {
        return insertData.Equals(obj2, comp);
      }
      return false;
    }

    /// <summary>
    /// IEquatable path: checks both names inline, then leaves the remaining fields to
    /// InsertDataEquals.
    /// </summary>
    public bool Equals(InsertData obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(LayerName, obj.LayerName))
          {
            if (string.Equals(BlockName, obj.BlockName))
            {
              return DxfInternal.InsertDataEquals(this, obj, null);
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return obj == null;
    }

    public sealed override bool Equals(object obj)
    {
      if (obj is InsertData obj2)
      {
        return Equals(obj2);
      }
      return false;
    }
  }

  /// <summary>
  /// Immutable record for one attribute text: tag and value strings, position, height, rotation and
  /// two integer justification codes. Its eight fields carry mapping indices 0 to 7 and are ordered
  /// by Tag, then Value, then helpers.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
  internal sealed class AttribData : IEquatable<AttribData>, IStructuralEquatable, IComparable<AttribData>, IComparable, IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string TagName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string ValueText;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double PosX;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double PosY;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double Height;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double RotationDeg;

    /// <summary>
    /// Stored as a raw int; no range is enforced by this type.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int HorizJustify;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int VertJustify;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    internal string Tag
    {
      [DebuggerNonUserCode]
      get
      {
        return TagName;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    internal string Value
    {
      [DebuggerNonUserCode]
      get
      {
        return ValueText;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    internal double AX
    {
      [DebuggerNonUserCode]
      get
      {
        return PosX;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    internal double AY
    {
      [DebuggerNonUserCode]
      get
      {
        return PosY;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    internal double AHeight
    {
      [DebuggerNonUserCode]
      get
      {
        return Height;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    internal double ARotationDeg
    {
      [DebuggerNonUserCode]
      get
      {
        return RotationDeg;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    internal int AHJust
    {
      [DebuggerNonUserCode]
      get
      {
        return HorizJustify;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    internal int AVJust
    {
      [DebuggerNonUserCode]
      get
      {
        return VertJustify;
      }
    }

    /// <summary>
    /// Stores every argument unchanged; null strings and any double or int values are accepted.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(DxfInternal.AttribData))]
    internal AttribData(string tag, string value, double aX, double aY, double aHeight, double aRotationDeg, int aHJust, int aVJust)
    {
      TagName = tag;
      ValueText = value;
      PosX = aX;
      PosY = aY;
      Height = aHeight;
      RotationDeg = aRotationDeg;
      HorizJustify = aHJust;
      VertJustify = aVJust;
    }

    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString((PrintfFormat<FSharpFunc<AttribData, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<AttribData, string>, Unit, string, string, AttribData>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Both strings decide fully before the helper: a positive ValueText result also returns here,
    /// so CompareAttribs only sees records with equal Tag and Value.
    /// </summary>
    public int CompareTo(AttribData obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int num = string.CompareOrdinal(TagName, obj.TagName);
          if (num < 0)
          {
            return num;
          }
          if (num > 0)
          {
            return num;
          }
          int num2 = string.CompareOrdinal(ValueText, obj.ValueText);
          if (num2 < 0)
          {
            return num2;
          }
          if (num2 > 0)
          {
            return num2;
          }
          // Reached only when TagName and ValueText both compare equal.
          return DxfInternal.CompareAttribs(this, obj, null);
        }
        return 1;
      }
      if (obj != null)
      {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// Throws InvalidCastException for a non-AttribData; a null obj yields 1.
    /// </summary>
    public int CompareTo(object obj)
    {
      return CompareTo((AttribData)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
      AttribData attribData = (AttribData)obj;
      if (this != null)
      {
        if ((AttribData)obj != null)
        {
          int num = string.CompareOrdinal(TagName, attribData.TagName);
          if (num < 0)
          {
            return num;
          }
          if (num > 0)
          {
            return num;
          }
          int num2 = string.CompareOrdinal(ValueText, attribData.ValueText);
          if (num2 < 0)
          {
            return num2;
          }
          // num2 is zero or positive here and is passed to the helper together with comp.
          return DxfInternal.CompareAttribsWithComparerThenOrder(comp, this, attribData, num2, null);
        }
        return 1;
      }
      if ((AttribData)obj != null)
      {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// A null this yields 0; otherwise AttribHashCode computes the hash using comp.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        return DxfInternal.AttribHashCode(comp, this, null);
      }
      return 0;
    }

    public sealed override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Compares all eight fields in record order with == and string.Equals; comp is not consulted,
    /// as every field is a string, double or int.
    /// </summary>
    internal bool Equals(AttribData obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(TagName, obj.TagName))
          {
            if (string.Equals(ValueText, obj.ValueText))
            {
              if (PosX == obj.PosX)
              {
                if (PosY == obj.PosY)
                {
                  if (Height == obj.Height)
                  {
                    if (RotationDeg == obj.RotationDeg)
                    {
                      // Justification codes are compared last, so two attributes at the same place
                      // with different alignment are unequal.
                      if (HorizJustify == obj.HorizJustify)
                      {
                        return VertJustify == obj.VertJustify;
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
      return obj == null;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      AttribData attribData = this;
      if (obj is AttribData obj2)
      {
        return attribData.Equals(obj2, comp);
      }
      return false;
    }

    /// <summary>
    /// Checks Tag, Value and PosX inline, then defers the remaining fields to AttribDataEquals.
    /// </summary>
    public bool Equals(AttribData obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(TagName, obj.TagName))
          {
            if (string.Equals(ValueText, obj.ValueText))
            {
              double num = PosX;
              double num2 = obj.PosX;
              // num != num is true only for NaN, so PosX values that are both NaN count as equal
              // on this path, while the comparer overload above uses plain == and treats them as
              // unequal. Example: NaN and NaN give flag = true; 1.0 and 2.0 give false.
              bool flag = num == num2 || (num != num && num2 != num2);
              if (flag)
              {
                return DxfInternal.AttribDataEquals(this, obj, null);
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return obj == null;
    }

    /// <summary>
    /// Object override routes through the IEquatable overload and its NaN-tolerant PosX check.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      if (obj is AttribData obj2)
      {
        return Equals(obj2);
      }
      return false;
    }
  }

  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
  internal sealed partial class Anchor : IEquatable<Anchor>, IStructuralEquatable, IComparable<Anchor>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// Eight-field record with strings Name, Layer and DefaultValue, two coordinates, a double
    /// Angle and two ints Flags and Index. Its properties expose these as ATag, Prompt, Default,
    /// LX, LY, LHeight, LHJust and LVJust, in mapping order 0 to 7.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string Name;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string Layer;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string DefaultValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double PosX;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double PosY;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double Angle;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int Flags;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int Index;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    internal string ATag
    {
      [DebuggerNonUserCode]
      get
      {
        return Name;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    internal string Prompt
    {
      [DebuggerNonUserCode]
      get
      {
        return Layer;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    internal string Default
    {
      [DebuggerNonUserCode]
      get
      {
        return DefaultValue;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    internal double LX
    {
      [DebuggerNonUserCode]
      get
      {
        return PosX;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    internal double LY
    {
      [DebuggerNonUserCode]
      get
      {
        return PosY;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    internal double LHeight
    {
      [DebuggerNonUserCode]
      get
      {
        return Angle;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    internal int LHJust
    {
      [DebuggerNonUserCode]
      get
      {
        return Flags;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    internal int LVJust
    {
      [DebuggerNonUserCode]
      get
      {
        return Index;
      }
    }

    /// <summary>
    /// Each argument goes to the field at the same position: prompt to Layer, lHeight to Angle,
    /// lHJust to Flags and lVJust to Index.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(DxfInternal.Anchor))]
    internal Anchor(string aTag, string prompt, string @default, double lX, double lY, double lHeight, int lHJust, int lVJust)
    {
      Name = aTag;
      Layer = prompt;
      DefaultValue = @default;
      PosX = lX;
      PosY = lY;
      Angle = lHeight;
      Flags = lHJust;
      Index = lVJust;
    }

    /// <summary>
    /// Prints with F# structured formatting, building the format object on each call.
    /// </summary>
    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString((PrintfFormat<FSharpFunc<Anchor, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<Anchor, string>, Unit, string, string, Anchor>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Ordinal order on Name, then Layer, then CompareAnchorByTag for the rest; a positive Layer
    /// result also returns here.
    /// </summary>
    public int CompareTo(Anchor obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int num = string.CompareOrdinal(Name, obj.Name);
          if (num < 0)
          {
            return num;
          }
          if (num > 0)
          {
            return num;
          }
          int num2 = string.CompareOrdinal(Layer, obj.Layer);
          if (num2 < 0)
          {
            return num2;
          }
          if (num2 > 0)
          {
            return num2;
          }
          return DxfInternal.CompareAnchorByTag(this, obj, null);
        }
        return 1;
      }
      if (obj != null)
      {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// Throws InvalidCastException for a non-Anchor; a null obj yields 1.
    /// </summary>
    public int CompareTo(object obj)
    {
      return CompareTo((Anchor)obj);
    }

    /// <summary>
    /// Only Name is compared inline here; a zero or positive num is passed with comp to
    /// CompareAnchorByTagWithComparer, so Layer and every later field are left to that helper.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      Anchor anchor = (Anchor)obj;
      if (this != null)
      {
        if ((Anchor)obj != null)
        {
          int num = string.CompareOrdinal(Name, anchor.Name);
          if (num < 0)
          {
            return num;
          }
          return DxfInternal.CompareAnchorByTagWithComparer(comp, this, anchor, num, null);
        }
        return 1;
      }
      if ((Anchor)obj != null)
      {
        return -1;
      }
      return 0;
    }
  }
}
