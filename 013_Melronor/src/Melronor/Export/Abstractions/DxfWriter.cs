using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Export.Abstractions
{

/// Module: DxfInternal
internal static partial class DxfInternal
{
  /// <summary>
  /// Immutable record for a named symbol: its name, its list of geometry entities, its list of
  /// anchors and a vertical stack offset. Equality, hashing and ordering all cover the four fields,
  /// so two separately built symbols with the same contents count as equal.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
  [global::System.Serializable]
  internal sealed class Symbol : global::System.IEquatable<global::Melronor.Export.Abstractions.DxfInternal.Symbol>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Export.Abstractions.DxfInternal.Symbol>, global::System.IComparable, global::System.Collections.IStructuralComparable
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string Key;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.DxfInternal.Entity> Shapes;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.DxfInternal.Anchor> Points;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal double Depth;
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, (int)0)]
    internal string SymbolName
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.Key;
      }
    }
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, (int)1)]
    internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.DxfInternal.Entity> Geometry
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.Shapes;
      }
    }
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, (int)2)]
    internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Export.Abstractions.DxfInternal.Anchor> Anchors
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.Points;
      }
    }
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, (int)3)]
    internal double StackY
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return this.Depth;
      }
    }

    /// <summary>
    /// Stores the arguments as given, with no checks, so null lists or a null name are kept as they
    /// are.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.DxfInternal.Symbol))]
    internal Symbol(string symbolName, FSharpList<global::Melronor.Export.Abstractions.DxfInternal.Entity> geometry, FSharpList<global::Melronor.Export.Abstractions.DxfInternal.Anchor> anchors, double stackY)
    {
      this.Key = symbolName;
      this.Shapes = geometry;
      this.Points = anchors;
      this.Depth = stackY;
    }

    /// <summary>
    /// The "%+A" format prints the record structurally, listing the field values, not the type
    /// name.
    /// </summary>
    public override string ToString()
    {
      PrintfFormat<FSharpFunc<global::Melronor.Export.Abstractions.DxfInternal.Symbol, string>, Unit, string, string, global::Melronor.Export.Abstractions.DxfInternal.Symbol> arg10_ = new PrintfFormat<FSharpFunc<global::Melronor.Export.Abstractions.DxfInternal.Symbol, string>, Unit, string, string, global::Melronor.Export.Abstractions.DxfInternal.Symbol>("%+A");
      return ExtraTopLevelOperators.PrintFormatToString(arg10_).Invoke(this);
    }

    /// <summary>
    /// A non-null instance sorts after null, which gives 1. Two nulls give 0. Ordering of two real
    /// symbols is handled entirely by CompareSymbol.
    /// </summary>
    public int CompareTo(global::Melronor.Export.Abstractions.DxfInternal.Symbol obj)
    {
      if (this != (object)null)
      {
        if (obj != (object)null)
        {
          return global::Melronor.Export.Abstractions.DxfInternal.CompareSymbol(this, obj, null);
        }
        return 1;
      }
      if (obj != (object)null)
      {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// The cast throws InvalidCastException when obj is not a Symbol. A null obj passes the cast
    /// and yields 1.
    /// </summary>
    public int CompareTo(object obj)
    {
      return this.CompareTo((global::Melronor.Export.Abstractions.DxfInternal.Symbol)obj);
    }

    /// <summary>
    /// Same null rules as the typed CompareTo, but the supplied comparer is passed on to
    /// CompareSymbolWithComparer.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      global::Melronor.Export.Abstractions.DxfInternal.Symbol symbol = (global::Melronor.Export.Abstractions.DxfInternal.Symbol)obj;
      if (this != (object)null)
      {
        if (symbol != null)
        {
          return global::Melronor.Export.Abstractions.DxfInternal.CompareSymbolWithComparer(comp, this, symbol, null);
        }
        return 1;
      }
      if (symbol != null)
      {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// Folds the fields in reverse declaration order (Depth, Points, Shapes, Key) into one int.
    /// Each step adds the field hash to the running value shifted left by 6 and right by 2, plus a
    /// fixed constant, so the same contents always hash the same.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != (object)null)
      {
        int num = 0;
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.Depth) + (num << 6) + (num >> 2));
        num = -1640531527 + (((global::System.Collections.IStructuralEquatable)this.Points).GetHashCode(comp) + (num << 6) + (num >> 2));
        num = -1640531527 + (((global::System.Collections.IStructuralEquatable)this.Shapes).GetHashCode(comp) + (num << 6) + (num >> 2));
        int num2 = -1640531527;
        // Key is hashed with string.GetHashCode rather than the comparer, and a null Key
        // contributes 0.
        string text = this.Key;
        int num3;
        if (text != null)
        {
          num3 = ((object)text).GetHashCode();
        }
        else
        {
          num3 = 0;
        }
        num = num2 + (num3 + (num << 6) + (num >> 2));
        return num;
      }
      return 0;
    }

    /// <summary>
    /// Uses the F# generic equality comparer, so the list fields hash by their elements, not by
    /// reference.
    /// </summary>
    public override int GetHashCode()
    {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Compares in the order Key, Shapes, Points, Depth and stops at the first mismatch. The lists
    /// are compared structurally through the given comparer.
    /// </summary>
    internal bool Equals(global::Melronor.Export.Abstractions.DxfInternal.Symbol obj, IEqualityComparer comp)
    {
      bool flag;
      if (this != (object)null)
      {
        if (obj != null)
        {
          if (string.Equals(this.Key, obj.Key))
          {
            FSharpList<global::Melronor.Export.Abstractions.DxfInternal.Entity> other = this.Shapes;
            FSharpList<global::Melronor.Export.Abstractions.DxfInternal.Entity> other2 = obj.Shapes;
            if (((global::System.Collections.IStructuralEquatable)other).Equals(other2, comp))
            {
              FSharpList<global::Melronor.Export.Abstractions.DxfInternal.Anchor> other3 = this.Points;
              FSharpList<global::Melronor.Export.Abstractions.DxfInternal.Anchor> other4 = obj.Points;
              if (((global::System.Collections.IStructuralEquatable)other3).Equals(other4, comp))
              {
                double num = this.Depth;
                double num2 = obj.Depth;
                // Plain == here means a NaN Depth never equals itself under the comparer-based
                // path.
                return num == num2;
              }
              return false;
            }
            return false;
          }
          return false;
        }
        // Reaching this point means obj is null while this is not, and the method then returns
        // false.
        flag = true;
      }
      else
      {
        flag = (obj != null);
      }
      return !flag;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      global::Melronor.Export.Abstractions.DxfInternal.Symbol arg0_2 = this;
      global::Melronor.Export.Abstractions.DxfInternal.Symbol symbol = obj as global::Melronor.Export.Abstractions.DxfInternal.Symbol;
      return symbol != null && arg0_2.Equals(symbol, comp);
    }

    /// <summary>
    /// Differs from the comparer overload in one way: a NaN Depth on both sides counts as equal.
    /// Code that relies on this overload (for example dictionary lookups through GetHashCode) and
    /// code that relies on the comparer overload can therefore disagree for NaN depths.
    /// </summary>
    public bool Equals(global::Melronor.Export.Abstractions.DxfInternal.Symbol obj)
    {
      bool flag;
      if (this != (object)null)
      {
        if (obj != null)
        {
          if (!string.Equals(this.Key, obj.Key))
          {
            return false;
          }
          if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.Shapes, obj.Shapes))
          {
            return false;
          }
          if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(this.Points, obj.Points))
          {
            return false;
          }
          double num = this.Depth;
          double num2 = obj.Depth;
          // num != num is true only for NaN, so two NaN depths compare equal here.
          return num == num2 || (num != num && num2 != num2);
        }
        flag = true;
      }
      else
      {
        flag = (obj != null);
      }
      return !flag;
    }

    public override bool Equals(object obj)
    {
      global::Melronor.Export.Abstractions.DxfInternal.Symbol symbol = obj as global::Melronor.Export.Abstractions.DxfInternal.Symbol;
      return symbol != null && this.Equals(symbol);
    }
  }

  internal sealed partial class Anchor : global::System.IEquatable<global::Melronor.Export.Abstractions.DxfInternal.Anchor>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Export.Abstractions.DxfInternal.Anchor>, global::System.IComparable, global::System.Collections.IStructuralComparable
  {
    /// <summary>
    /// Hashing is handled entirely by GetAnchorHashCode. Any change to the fields that Equals
    /// compares must be matched there.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != (object)null)
      {
        return global::Melronor.Export.Abstractions.DxfInternal.GetAnchorHashCode(comp, this, null);
      }
      return 0;
    }

    public override int GetHashCode()
    {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Checks Name, Layer and DefaultValue with ordinal, case-sensitive string equality, then PosX,
    /// PosY, Angle, Flags and Index. Anchors are equal only when all eight match.
    /// </summary>
    internal bool Equals(global::Melronor.Export.Abstractions.DxfInternal.Anchor obj, IEqualityComparer comp)
    {
      bool flag;
      if (this != (object)null)
      {
        if (obj != null)
        {
          if (string.Equals(this.Name, obj.Name))
          {
            if (string.Equals(this.Layer, obj.Layer))
            {
              if (string.Equals(this.DefaultValue, obj.DefaultValue))
              {
                // Doubles are compared with ==, so an anchor whose PosX, PosY or Angle is NaN
                // never equals any other anchor on this path.
                double num = this.PosX;
                double num2 = obj.PosX;
                bool flag2;
                if (num == num2)
                {
                  double num3 = this.PosY;
                  double num4 = obj.PosY;
                  if (num3 == num4)
                  {
                    double num5 = this.Angle;
                    double num6 = obj.Angle;
                    if (num5 == num6)
                    {
                      int num7 = this.Flags;
                      int num8 = obj.Flags;
                      if (num7 == num8)
                      {
                        int num9 = this.Index;
                        int num10 = obj.Index;
                        flag2 = (num9 == num10);
                        return flag2;
                      }
                    }
                  }
                }
                flag2 = false;
                return flag2;
              }
              return false;
            }
            return false;
          }
          return false;
        }
        flag = true;
      }
      else
      {
        flag = (obj != null);
      }
      return !flag;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      global::Melronor.Export.Abstractions.DxfInternal.Anchor arg0_2 = this;
      global::Melronor.Export.Abstractions.DxfInternal.Anchor anchor = obj as global::Melronor.Export.Abstractions.DxfInternal.Anchor;
      return anchor != null && arg0_2.Equals(anchor, comp);
    }

    /// <summary>
    /// The three string fields are checked here. AnchorEquals decides the remaining fields.
    /// </summary>
    public bool Equals(global::Melronor.Export.Abstractions.DxfInternal.Anchor obj)
    {
      bool flag;
      if (this != (object)null)
      {
        if (obj != null)
        {
          if (string.Equals(this.Name, obj.Name))
          {
            if (string.Equals(this.Layer, obj.Layer))
            {
              if (string.Equals(this.DefaultValue, obj.DefaultValue))
              {
                return global::Melronor.Export.Abstractions.DxfInternal.AnchorEquals(this, obj, null);
              }
              return false;
            }
            return false;
          }
          return false;
        }
        flag = true;
      }
      else
      {
        flag = (obj != null);
      }
      return !flag;
    }

    public override bool Equals(object obj)
    {
      global::Melronor.Export.Abstractions.DxfInternal.Anchor anchor = obj as global::Melronor.Export.Abstractions.DxfInternal.Anchor;
      return anchor != null && this.Equals(anchor);
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
  [global::System.Serializable]
  internal class Writer
  {
    /// <summary>
    /// Output buffer. Every write appends to it, so the file content appears in exactly the order
    /// the methods are called.
    /// </summary>
    internal StringBuilder sb;

    /// <summary>
    /// Next handle value. It only grows, so each handle is handed out once per Writer.
    /// </summary>
    internal int seed;

    /// <summary>
    /// Writes one group as two newline-terminated lines: the code, then the value. For example,
    /// Tag(8, "0") appends "8\n0\n".
    /// </summary>
    internal void Tag(int code, string value)
    {
      StringBuilder stringBuilder = this.sb.Append(code);
      char value2 = '\n';
      StringBuilder stringBuilder2 = stringBuilder.Append(value2);
      string value3 = value;
      stringBuilder = stringBuilder2.Append(value3);
      value2 = '\n';
      stringBuilder2 = stringBuilder.Append(value2);
    }

    /// <summary>
    /// The value text comes from fmt, so the way reals are formatted is decided there and not here.
    /// </summary>
    internal void Real(int code, double value)
    {
      Writer writer = this;
      writer.Tag(code, fmt(value));
    }

    /// <summary>
    /// Formats with the invariant culture, so the digits do not depend on the machine's locale.
    /// </summary>
    internal void Int(int code, int value)
    {
      Writer writer = this;
      writer.Tag(code, value.ToString(invariant));
    }

    /// <summary>
    /// Writes a 3D point from a base code: X uses codeX, Y uses codeX + 10, and Z is always written
    /// as 0 with codeX + 20. For example, codeX 10 gives groups 10, 20 and 30.
    /// </summary>
    internal void Point(int codeX, double x, double y)
    {
      Writer writer = this;
      writer.Tag(codeX, fmt(x));
      int num = codeX + 10;
      writer.Tag(num, fmt(y));
      num = codeX + 20;
      writer.Tag(num, fmt(0.0));
    }

    /// <summary>
    /// Returns the current seed as uppercase hex, then increments it. With seed 255 the call
    /// returns "FF" and leaves seed at 256.
    /// </summary>
    internal string NextHandle()
    {
      string result = this.seed.ToString("X", invariant);
      this.seed++;
      return result;
    }

    /// <summary>
    /// Gives the hex text of the next handle without using it up. Read after all NextHandle calls,
    /// it is one past the highest handle issued.
    /// </summary>
    internal string HandSeed
    {
      get
      {
        return this.seed.ToString("X", invariant);
      }
    }

    public override string ToString()
    {
      return this.sb.ToString();
    }
  }

  [global::System.Serializable]
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
  internal class Bounds
  {
    /// <summary>
    /// An empty box is shown by minX being positive infinity. Box and IsEmpty both test only this
    /// field.
    /// </summary>
    internal double minX;

    internal double minY;

    internal double maxX;

    internal double maxY;

    /// <summary>
    /// Grows the box to include the point. If x or y is NaN, Math.Min/Max carry NaN into the
    /// bounds, so minX is no longer infinity and IsEmpty reports false.
    /// </summary>
    internal void Add(double x, double y)
    {
      this.minX = Math.Min(this.minX, x);
      this.minY = Math.Min(this.minY, y);
      this.maxX = Math.Max(this.maxX, x);
      this.maxY = Math.Max(this.maxY, y);
    }

    /// <summary>
    /// Returns (minX, minY, maxX, maxY). For an empty box it returns all zeros instead of
    /// infinities, so callers always get finite numbers when no point was added.
    /// </summary>
    internal Tuple<double, double, double, double> Box
    {
      get
      {
        if (double.IsPositiveInfinity(this.minX))
        {
          return new Tuple<double, double, double, double>(0.0, 0.0, 0.0, 0.0);
        }
        return new Tuple<double, double, double, double>(this.minX, this.minY, this.maxX, this.maxY);
      }
    }

    internal bool IsEmpty
    {
      get
      {
        return double.IsPositiveInfinity(this.minX);
      }
    }
  }

  /// <summary>
  /// Predicate object that selects symbols by name, for use where an F# function value is expected.
  /// </summary>
  [global::System.Serializable]
  internal sealed class SymbolNameMatcher : FSharpFunc<global::Melronor.Export.Abstractions.DxfInternal.Symbol, bool>
  {
    public string name;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal SymbolNameMatcher(string name)
    {
      this.name = name;
    }

    /// <summary>
    /// Case-insensitive ordinal match, so "Abc" matches a Key of "ABC". A null name matches only a
    /// null Key.
    /// </summary>
    public override bool Invoke(global::Melronor.Export.Abstractions.DxfInternal.Symbol symbol)
    {
      return string.Equals(symbol.Key, this.name, StringComparison.OrdinalIgnoreCase);
    }
  }

  /// <summary>
  /// Predicate that tests whether an angle in degrees falls inside an arc that starts at startDeg
  /// and runs counter-clockwise for sweep degrees.
  /// </summary>
  [global::System.Serializable]
  internal sealed class AngleInSweepMatcher : FSharpFunc<double, bool>
  {
    public double startDeg;

    public double sweep;

    [global::System.Diagnostics.DebuggerNonUserCode]
    internal AngleInSweepMatcher(double startDeg, double sweep)
    {
      this.startDeg = startDeg;
      this.sweep = sweep;
    }

    /// <summary>
    /// The C# % keeps the sign of the dividend, so the first remainder lies in (-360, 360). Adding
    /// 360 and taking the remainder again brings the offset into [0, 360). Example: start 350,
    /// sweep 20, deg 5 gives -345, then 15, then 15 ≤ 20, so it returns true. deg 340 gives 350, so
    /// it returns false. The end of the sweep is inclusive, and a sweep of 360 or more accepts
    /// every finite angle.
    /// </summary>
    public override bool Invoke(double deg)
    {
      double num = (deg - this.startDeg) % 360.0 + 360.0;
      double num2 = num % 360.0;
      return num2 <= this.sweep;
    }
  }
}

/// Module: DxfR2018Writer
[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
public static class DxfR2018Writer
{
  /// <summary>
  /// Passes reads through to DxfWriterHelpers. Each get returns what that member holds at the time
  /// of the read.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  public static global::Microsoft.FSharp.Collections.FSharpList<string> lineTypeNames
  {
    get
    {
      return global::AddressParsing.DxfWriterHelpers.LinetypeNames;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  public static global::Microsoft.FSharp.Collections.FSharpList<string> symbolBlockNames
  {
    get
    {
      return global::AddressParsing.DxfWriterHelpers.SymbolNames;
    }
  }

  /// <summary>
  /// Layer definitions come from DxfWriterHelpers.StandardLayers on every read, and nothing is
  /// cached here.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  public static global::Microsoft.FSharp.Collections.FSharpList<DxfLayer> standardLayers
  {
    get
    {
      return global::AddressParsing.DxfWriterHelpers.StandardLayers;
    }
  }
}
}
