/*
 * Holds immutable records for flat drawing entities: block inserts, point lists with a closed
 * flag, circles, and line segments, each led by a layer or name string. Each record gives value
 * equality, ordering and hashing field by field in declaration order. Strings compare ordinally,
 * doubles compare numerically with NaN handed to a comparer, and point lists compare element by
 * element. Several methods settle only the leading fields and pass the rest to static helpers on
 * HostSceneFromMedia, so one record's ordering or equality is split between the method here and
 * its helper. The hashes shown fold fields from last to first into one running value.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Host {
public static partial class HostSceneFromMedia
{
  internal sealed partial class DxfBlockInsert : IEquatable<DxfBlockInsert>, IStructuralEquatable, IComparable<DxfBlockInsert>, IComparable, IStructuralComparable {
    /// <summary>
    /// Orders inserts by BlockNameValue, then BlockName2, then InsertX, and leaves the remaining
    /// fields to CompareBlockInsertTail. The comparer is used only where a double comparison
    /// involves NaN.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      // The cast comes before any null check. A null obj passes through, but an object of another
      // type throws InvalidCastException here.
      HostSceneFromMedia.DxfBlockInsert obj2 = (HostSceneFromMedia.DxfBlockInsert)obj;
      // A null receiver equals a null argument and sorts below any instance. Further down, a null
      // argument sorts above any instance.
      if (this == (object)null) {
        return ((HostSceneFromMedia.DxfBlockInsert)obj == (object)null) ? 0 : -1;
      }
      if (((HostSceneFromMedia.DxfBlockInsert)obj == (object)null)) {
        return 1;
      }
      // Ordinal comparison goes by UTF-16 code units, not culture. For example, "A" (65) sorts
      // before "a" (97), and a null name sorts before any non-null one.
      int num = (int)string.CompareOrdinal(this.BlockNameValue, obj2.BlockNameValue);
      if (num < 0) {
        return num;
      }
      if (num > 0) {
        return num;
      }
      num = (int)string.CompareOrdinal(this.BlockName2, obj2.BlockName2);
      if (num < 0) {
        return num;
      }
      if (num > 0) {
        return num;
      }
      double num2 = this.InsertX;
      double num3 = obj2.InsertX;
      int num4;
      if (num2 < num3) {
        num4 = -1;
      } else if (num2 > num3) {
        num4 = 1;
      } else if (num2 == num3) {
        num4 = 0;
      } else {
        // This branch is reached only when InsertX or the other InsertX is NaN, because <, > and
        // == all return false then. The passed comparer decides where NaN falls.
        num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num2, num3);
      }
      int num5 = (int)num4;
      if (num5 < 0) {
        return num5;
      }
      // Only a negative X result returns directly. Zero and positive results go, with both records
      // and comp, to CompareBlockInsertTail, which produces the final value.
      return HostSceneFromMedia.CompareBlockInsertTail(comp, (HostSceneFromMedia.DxfBlockInsert)this, (HostSceneFromMedia.DxfBlockInsert)obj2, num5, (Unit)null);
    }
    /// <summary>
    /// A null receiver hashes to 0. Otherwise the whole hash comes from HashBlockInsert using the
    /// given comparer.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this == null) {
        return 0;
      }
      return (HostSceneFromMedia.HashBlockInsert(comp, (HostSceneFromMedia.DxfBlockInsert)this, (Unit)null));
    }
    [CompilerGenerated]
    [DebuggerHidden]
    public override sealed int GetHashCode()
    {
      // Uses F#'s generic equality comparer, so plain hashing goes through the same
      // comparer-driven path as structural hashing.
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// Compares all eight fields in order and stops at the first mismatch. The doubles use ==, so
    /// an insert holding NaN in any coordinate, scale or rotation is unequal even to itself on this
    /// path.
    /// </summary>
    [CompilerGenerated]
    [DebuggerHidden]
    internal bool Equals(HostSceneFromMedia.DxfBlockInsert obj, IEqualityComparer comp)
    {
      if (this == (object)null) {
        if (obj == (object)null) {
          return true;
        }
        return false;
      }
      if (obj == (object)null) {
        return false;
      }
      if (!(string.Equals(this.BlockNameValue, obj.BlockNameValue))) {
        return false;
      }
      if (!(string.Equals(this.BlockName2, obj.BlockName2))) {
        return false;
      }
      if (!(this.InsertX == obj.InsertX)) {
        return false;
      }
      if (!(this.InsertY == obj.InsertY)) {
        return false;
      }
      if (!(this.ScaleX2 == obj.ScaleX2)) {
        return false;
      }
      if (!(this.ScaleY2 == obj.ScaleY2)) {
        return false;
      }
      if (!(this.RotDegValue == obj.RotDegValue)) {
        return false;
      }
      // Handle is compared last, so two inserts with identical geometry but different handles are
      // unequal.
      if (!(string.Equals(this.Handle, obj.Handle))) {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Because of the as-cast, a null or a different type gives false instead of throwing, unlike
    /// CompareTo.
    /// </summary>
    [CompilerGenerated]
    [DebuggerHidden]
    public bool Equals(object obj, IEqualityComparer comp)
    {
      HostSceneFromMedia.DxfBlockInsert DxfBlockInsert2 = (HostSceneFromMedia.DxfBlockInsert)this;
      HostSceneFromMedia.DxfBlockInsert DxfBlockInsert3 = obj as HostSceneFromMedia.DxfBlockInsert;
      if (!((HostSceneFromMedia.DxfBlockInsert)DxfBlockInsert3 == (object)null)) {
        return DxfBlockInsert2.Equals((HostSceneFromMedia.DxfBlockInsert)DxfBlockInsert3, comp);
      }
      return false;
    }
    /// <summary>
    /// The typed equality checks the two names and InsertX itself, then delegates the remaining
    /// fields to EqualsBlockInsert.
    /// </summary>
    [CompilerGenerated]
    [DebuggerHidden]
    public bool Equals(HostSceneFromMedia.DxfBlockInsert obj)
    {
      if (this == (object)null) {
        if (obj == (object)null) {
          return true;
        }
        return false;
      }
      if (obj == (object)null) {
        return false;
      }
      if (!(string.Equals(this.BlockNameValue, obj.BlockNameValue))) {
        return false;
      }
      if (!(string.Equals(this.BlockName2, obj.BlockName2))) {
        return false;
      }
      double a = this.InsertX;
      double b = obj.InsertX;
      bool flag;
      // Unlike ==, this treats two NaN values as equal. If a is NaN (a != a), the flag is true
      // only when b is also NaN. For example, a = NaN and b = NaN gives true, while a = NaN and b
      // = 1.0 gives false.
      if (a == b)
        flag = true;
      else if (a != a)
        flag = !(b == b);
      else
        flag = false;
      if (!(flag)) {
        return false;
      }
      return HostSceneFromMedia.EqualsBlockInsert(this, obj, (Unit)null);
    }
    /// <summary>
    /// Routes to the typed Equals, so the object overload shares its NaN-equal treatment of
    /// InsertX.
    /// </summary>
    [CompilerGenerated]
    [DebuggerHidden]
    public override sealed bool Equals(object obj)
    {
      HostSceneFromMedia.DxfBlockInsert DxfBlockInsert2 = (HostSceneFromMedia.DxfBlockInsert)this;
      HostSceneFromMedia.DxfBlockInsert DxfBlockInsert3 = obj as HostSceneFromMedia.DxfBlockInsert;
      if (!((HostSceneFromMedia.DxfBlockInsert)DxfBlockInsert3 == (object)null)) {
        return DxfBlockInsert2.Equals((HostSceneFromMedia.DxfBlockInsert)DxfBlockInsert3);
      }
      return false;
    }
  }

  /// <summary>
  /// A layer name with an ordered list of (x, y) pairs and a flag saying whether the shape is
  /// closed. Equality, ordering and hashing cover all three fields.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
  internal sealed class DxfRectOrPoly : IEquatable<DxfRectOrPoly>, IStructuralEquatable, IComparable<DxfRectOrPoly>, IComparable, IStructuralComparable {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string LayerName;

    /// <summary>
    /// An immutable F# list, ordered from the first vertex. List order matters to both equality and
    /// comparison.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpList<Tuple<double, double>> Points;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly bool IsClosed;
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    internal string Layer
    {
      [CompilerGenerated][DebuggerNonUserCode]
      get
      {
        return this.LayerName;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    internal FSharpList<Tuple<double, double>> Pts
    {
      [CompilerGenerated][DebuggerNonUserCode]
      get
      {
        return this.Points;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    internal bool Closed
    {
      [CompilerGenerated][DebuggerNonUserCode]
      get
      {
        return this.IsClosed;
      }
    }


    /// <summary>
    /// Stores the arguments as given with no checks, so a null layer or an empty point list is
    /// accepted. The DynamicDependency attribute keeps the type's fields and properties from being
    /// trimmed.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HostSceneFromMedia.DxfRectOrPoly))]
    internal DxfRectOrPoly(string layer, FSharpList<Tuple<double, double>> pts, bool closed)
    {
      this.LayerName = layer;
      this.Points = pts;
      this.IsClosed = closed;
    }
    /// <summary>
    /// Formats the record with F# structured printing. The + flag lets its non-public fields appear
    /// in the text.
    /// </summary>
    [CompilerGenerated][DebuggerHidden]
    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<HostSceneFromMedia.DxfRectOrPoly, string>>(new PrintfFormat<FSharpFunc<HostSceneFromMedia.DxfRectOrPoly, string>, Unit, string, string, HostSceneFromMedia.DxfRectOrPoly>("%+A")).Invoke((HostSceneFromMedia.DxfRectOrPoly)this);
    }
    /// <summary>
    /// Orders by layer ordinally, then by the point lists, then by IsClosed. Point lists compare
    /// element by element, each tuple by x then y, and a list that is a prefix of the other sorts
    /// first.
    /// </summary>
    [CompilerGenerated][DebuggerHidden]
    public int CompareTo(HostSceneFromMedia.DxfRectOrPoly obj)
    {
      if (this == (object)null)
        return obj == (object)null ? 0 : -1;
      if (obj == (object)null)
        return 1;
      int i = string.CompareOrdinal(this.LayerName, obj.LayerName);
      if (i < 0)
        return i;
      if (i > 0)
        return i;
      IComparer genericComparer = LanguagePrimitives.GenericComparer;
      FSharpList<Tuple<double, double>> fSharpList = this.Points;
      FSharpList<Tuple<double, double>> that = obj.Points;
      int j;
      // For example, [(0,0);(1,0)] against [(0,0);(1,1)] ties on the first tuple and x, then 0 < 1
      // on y gives a negative result.
      j = fSharpList.CompareTo(that, genericComparer);
      if (j < 0)
        return j;
      if (j > 0)
        return j;
      genericComparer = LanguagePrimitives.GenericComparer;
      bool flag1 = this.IsClosed;
      bool flag2 = obj.IsClosed;
      // Maps the flags to 0 or 1 and subtracts. An open shape against a closed one gives 0 − 1 =
      // −1, so with equal layers and points, open shapes sort first.
      return (flag1 ? 1 : 0) - (flag2 ? 1 : 0);
    }

    /// <summary>
    /// The direct cast throws InvalidCastException for a non-DxfRectOrPoly argument. A null
    /// argument reaches the typed CompareTo and sorts below this instance.
    /// </summary>
    [CompilerGenerated][DebuggerHidden]
    public int CompareTo(object obj)
    {
      return this.CompareTo((HostSceneFromMedia.DxfRectOrPoly)obj);
    }
    /// <summary>
    /// Follows the same field order as the typed CompareTo, but passes the caller's comparer into
    /// the point-list comparison instead of the generic one.
    /// </summary>
    [CompilerGenerated][DebuggerHidden]
    public int CompareTo(object obj, IComparer comp)
    {
      HostSceneFromMedia.DxfRectOrPoly DxfRectOrPoly = (HostSceneFromMedia.DxfRectOrPoly)obj;
      if (this == (object)null)
        return (HostSceneFromMedia.DxfRectOrPoly)obj == (object)null ? 0 : -1;
      if ((HostSceneFromMedia.DxfRectOrPoly)obj != (object)null)
      {
        int i = string.CompareOrdinal(this.LayerName, DxfRectOrPoly.LayerName);
        if (i < 0)
          return i;
        if (i > 0)
          return i;
        FSharpList<Tuple<double, double>> fSharpList = this.Points;
        FSharpList<Tuple<double, double>> that = DxfRectOrPoly.Points;
        int j;
        j = fSharpList.CompareTo(that, comp);
        if (j < 0)
          return j;
        if (j > 0)
          return j;
        bool flag = this.IsClosed;
        bool flag2 = DxfRectOrPoly.IsClosed;
        return (flag ? 1 : 0) - (flag2 ? 1 : 0);
      }
      return 1;
    }

    /// <summary>
    /// Folds IsClosed, then Points, then LayerName into num. Each step adds the field hash to num
    /// shifted left 6 plus num shifted right 2, plus a fixed constant.
    /// </summary>
    [CompilerGenerated][DebuggerHidden]
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != (object)null)
      {
        int num = 0;
        int hash = this.IsClosed ? 1 : 0;
        // With IsClosed true, the first step gives -1640531527 + (1 + (0 + 0)) = -1640531526. The
        // next two steps fold in the list and layer hashes the same way.
        num = -1640531527 + (hash + ((num << 6) + (num >> 2)));
        int hash2 = this.Points.GetHashCode(comp);
        num = -1640531527 + (hash2 + ((num << 6) + (num >> 2)));
        string text = this.LayerName;
        int hash3;
        // A null layer contributes 0 rather than calling the comparer.
        hash3 = ((text != null) ? comp.GetHashCode(text) : 0);
        num = -1640531527 + (hash3 + ((num << 6) + (num >> 2)));
        return num;
      }
      return 0;
    }
    [CompilerGenerated][DebuggerHidden]
    public override sealed int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// The list equality here uses the given comparer, so how NaN coordinates match depends on that
    /// comparer.
    /// </summary>
    [CompilerGenerated][DebuggerHidden]
    internal bool Equals(HostSceneFromMedia.DxfRectOrPoly obj, IEqualityComparer comp)
    {
      if (this == (object)null)
      {
        if (obj == (object)null)
          return true;
        return false;
      }
      if (obj == (object)null)
        return false;
      if (!string.Equals(this.LayerName, obj.LayerName))
        return false;
      if (!this.Points.Equals(obj.Points, comp))
        return false;
      return this.IsClosed == obj.IsClosed;
    }
    [CompilerGenerated][DebuggerHidden]
    public bool Equals(object obj, IEqualityComparer comp)
    {
      HostSceneFromMedia.DxfRectOrPoly DxfRectOrPoly = (HostSceneFromMedia.DxfRectOrPoly)this;
      HostSceneFromMedia.DxfRectOrPoly DxfRectOrPoly2 = obj as HostSceneFromMedia.DxfRectOrPoly;
      if (DxfRectOrPoly2 != null)
        return DxfRectOrPoly.Equals(DxfRectOrPoly2, comp);
      return false;
    }
    [CompilerGenerated][DebuggerHidden]
    public bool Equals(HostSceneFromMedia.DxfRectOrPoly obj)
    {
      if (this == (object)null)
      {
        if (obj == (object)null)
          return true;
        return false;
      }
      if (obj == (object)null)
        return false;
      if (!string.Equals(this.LayerName, obj.LayerName))
        return false;
      // Uses F#'s equivalence-relation equality on the list, under which NaN coordinates in
      // matching positions count as equal, so a record equals itself even with NaN points.
      if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<double, double>>>(this.Points, obj.Points))
        return false;
      return this.IsClosed == obj.IsClosed;
    }

    [CompilerGenerated][DebuggerHidden]
    public override sealed bool Equals(object obj)
    {
      HostSceneFromMedia.DxfRectOrPoly DxfRectOrPoly = (HostSceneFromMedia.DxfRectOrPoly)this;
      HostSceneFromMedia.DxfRectOrPoly DxfRectOrPoly2 = obj as HostSceneFromMedia.DxfRectOrPoly;
      if (DxfRectOrPoly2 != null)
        return DxfRectOrPoly.Equals(DxfRectOrPoly2);
      return false;
    }
  }
  /// <summary>
  /// A circle given by a layer, a centre (CenterX, CenterY) and a radius. No range is enforced, so
  /// a zero or negative radius is stored as given.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
  internal sealed class DxfCircleEnt : IEquatable<DxfCircleEnt>, IStructuralEquatable, IComparable<DxfCircleEnt>, IComparable, IStructuralComparable {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string LayerName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly double CenterX;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly double CenterY;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly double RadiusValue;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    internal string Layer
    {
      [CompilerGenerated][DebuggerNonUserCode]get
      {
        return this.LayerName;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    internal double X
    {
      [CompilerGenerated][DebuggerNonUserCode]get
      {
        return this.CenterX;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    internal double Y
    {
      [CompilerGenerated][DebuggerNonUserCode]get
      {
        return this.CenterY;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    internal double Radius
    {
      [CompilerGenerated][DebuggerNonUserCode]get
      {
        return this.RadiusValue;
      }
    }


    /// <summary>
    /// Stores the values unchecked, including null layers and NaN coordinates.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HostSceneFromMedia.DxfCircleEnt))]
    internal DxfCircleEnt(string layer, double x, double y, double radius) {
      this.LayerName = layer;
      this.CenterX = x;
      this.CenterY = y;
      this.RadiusValue = radius;
    }
    [CompilerGenerated][DebuggerHidden]
    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<HostSceneFromMedia.DxfCircleEnt, string>>(new PrintfFormat<FSharpFunc<HostSceneFromMedia.DxfCircleEnt, string>, Unit, string, string, HostSceneFromMedia.DxfCircleEnt>("%+A")).Invoke((HostSceneFromMedia.DxfCircleEnt)this);
    }
    /// <summary>
    /// Settles the layer ordinally here. Ties on layer are passed to CompareCircleEntTail, which
    /// orders by the numeric fields.
    /// </summary>
    [CompilerGenerated][DebuggerHidden]
    public int CompareTo(HostSceneFromMedia.DxfCircleEnt obj)
    {
      if (this == (object)null)
        return obj == (object)null ? 0 : -1;
      if (obj == (object)null)
        return 1;
      int i = string.CompareOrdinal(this.LayerName, obj.LayerName);
      if (i < 0)
        return i;
      if (i > 0)
        return i;
      return HostSceneFromMedia.CompareCircleEntTail(this, obj, (Unit)null);
    }

    [CompilerGenerated][DebuggerHidden]
    public int CompareTo(object obj)
    {
      // The direct cast throws InvalidCastException for any other type.
      return this.CompareTo((HostSceneFromMedia.DxfCircleEnt)obj);
    }
    /// <summary>
    /// Same layer-first order as the typed CompareTo. Ties go to CompareCircleEntTailWithComparer
    /// together with the caller's comparer.
    /// </summary>
    [CompilerGenerated][DebuggerHidden]
    public int CompareTo(object obj, IComparer comp)
    {
      HostSceneFromMedia.DxfCircleEnt DxfCircleEnt = (HostSceneFromMedia.DxfCircleEnt)obj;
      if (this == (object)null)
        return (HostSceneFromMedia.DxfCircleEnt)obj == (object)null ? 0 : -1;
      if ((HostSceneFromMedia.DxfCircleEnt)obj != (object)null)
      {
        int i = string.CompareOrdinal(this.LayerName, DxfCircleEnt.LayerName);
        if (i < 0)
          return i;
        if (i > 0)
          return i;
        return HostSceneFromMedia.CompareCircleEntTailWithComparer(comp, this, DxfCircleEnt, (Unit)null);
      }
      return 1;
    }

    /// <summary>
    /// Folds RadiusValue, CenterY, CenterX and then LayerName, in that order, using the same
    /// shift-and-add step as the other records. Swapping fields therefore changes the hash.
    /// </summary>
    [CompilerGenerated][DebuggerHidden]
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != (object)null)
      {
        int num = 0;
        double obj = this.RadiusValue;
        // Each double is hashed through the given comparer, so the caller decides how values such
        // as NaN hash.
        int hash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, obj);
        num = -1640531527 + (hash + ((num << 6) + (num >> 2)));
        double obj2 = this.CenterY;
        int hash2 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, obj2);
        num = -1640531527 + (hash2 + ((num << 6) + (num >> 2)));
        double obj3 = this.CenterX;
        int hash3 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, obj3);
        num = -1640531527 + (hash3 + ((num << 6) + (num >> 2)));
        string text = this.LayerName;
        int hash4;
        hash4 = ((text != null) ? comp.GetHashCode(text) : 0);
        num = -1640531527 + (hash4 + ((num << 6) + (num >> 2)));
        return num;
      }
      return 0;
    }
    [CompilerGenerated][DebuggerHidden]
    public override sealed int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// Field-by-field check with != on doubles, so a circle with a NaN coordinate or radius is
    /// unequal to any circle on this path, itself included.
    /// </summary>
    [CompilerGenerated][DebuggerHidden]
    internal bool Equals(HostSceneFromMedia.DxfCircleEnt obj, IEqualityComparer comp)
    {
      if (this == (object)null)
      {
        if (obj == (object)null)
          return true;
        return false;
      }
      if (obj == (object)null)
        return false;
      if (!string.Equals(this.LayerName, obj.LayerName))
        return false;
      if (this.CenterX != obj.CenterX)
        return false;
      if (this.CenterY != obj.CenterY)
        return false;
      if (this.RadiusValue != obj.RadiusValue)
        return false;
      return true;
    }
    [CompilerGenerated][DebuggerHidden]
    public bool Equals(object obj, IEqualityComparer comp)
    {
      HostSceneFromMedia.DxfCircleEnt DxfCircleEnt = (HostSceneFromMedia.DxfCircleEnt)this;
      HostSceneFromMedia.DxfCircleEnt DxfCircleEnt2 = obj as HostSceneFromMedia.DxfCircleEnt;
      if (DxfCircleEnt2 != null)
        return DxfCircleEnt.Equals(DxfCircleEnt2, comp);
      return false;
    }
    /// <summary>
    /// A null receiver equals only a null argument. Otherwise the whole comparison, null argument
    /// included, is left to CircleEntEquals.
    /// </summary>
    [CompilerGenerated][DebuggerHidden]
    public bool Equals(HostSceneFromMedia.DxfCircleEnt obj)
    {
      if (this == (object)null)
        return obj == (object)null;
      return HostSceneFromMedia.CircleEntEquals(this, obj, (Unit)null);
    }

    /// <summary>
    /// The as-cast makes any non-circle argument compare unequal instead of throwing.
    /// </summary>
    [CompilerGenerated][DebuggerHidden]
    public override sealed bool Equals(object obj)
    {
      HostSceneFromMedia.DxfCircleEnt DxfCircleEnt = (HostSceneFromMedia.DxfCircleEnt)this;
      HostSceneFromMedia.DxfCircleEnt DxfCircleEnt2 = obj as HostSceneFromMedia.DxfCircleEnt;
      if (DxfCircleEnt2 != null)
        return DxfCircleEnt.Equals(DxfCircleEnt2);
      return false;
    }
  }
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
  internal sealed partial class DxfLineEnt : IEquatable<DxfLineEnt>, IStructuralEquatable, IComparable<DxfLineEnt>, IComparable, IStructuralComparable {
    /// <summary>
    /// Holds the layer string passed to the constructor and exposed through the Layer property,
    /// despite its name.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string Handle;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly double StartX;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly double StartY;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly double EndX;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly double EndY;

    /// <summary>
    /// Returns the Handle field, which the constructor fills from its layer argument.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    internal string Layer
    {
      [CompilerGenerated][DebuggerNonUserCode]get
      {
        return this.Handle;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    internal double X1
    {
      [CompilerGenerated][DebuggerNonUserCode]get
      {
        return this.StartX;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    internal double Y1
    {
      [CompilerGenerated][DebuggerNonUserCode]get
      {
        return this.StartY;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    internal double X2
    {
      [CompilerGenerated][DebuggerNonUserCode]get
      {
        return this.EndX;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    internal double Y2
    {
      [CompilerGenerated][DebuggerNonUserCode]get
      {
        return this.EndY;
      }
    }


    /// <summary>
    /// Stores the two endpoints in the order given. A segment from (0,0) to (1,1) and one from
    /// (1,1) to (0,0) are therefore different records for equality and ordering.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HostSceneFromMedia.DxfLineEnt))]
    internal DxfLineEnt(string layer, double x1, double y1, double x2, double y2) {
      this.Handle = layer;
      this.StartX = x1;
      this.StartY = y1;
      this.EndX = x2;
      this.EndY = y2;
    }
    [CompilerGenerated][DebuggerHidden]
    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<HostSceneFromMedia.DxfLineEnt, string>>(new PrintfFormat<FSharpFunc<HostSceneFromMedia.DxfLineEnt, string>, Unit, string, string, HostSceneFromMedia.DxfLineEnt>("%+A")).Invoke((HostSceneFromMedia.DxfLineEnt)this);
    }
    /// <summary>
    /// Orders by the layer string in Handle, then by StartX here. The remaining coordinates go to
    /// CompareLineEntTail.
    /// </summary>
    [CompilerGenerated][DebuggerHidden]
    public int CompareTo(HostSceneFromMedia.DxfLineEnt obj)
    {
      if (this == (object)null)
        return obj == (object)null ? 0 : -1;
      if (obj == (object)null)
        return 1;
      int i = string.CompareOrdinal(this.Handle, obj.Handle);
      if (i < 0)
        return i;
      if (i > 0)
        return i;
      IComparer genericComparer = LanguagePrimitives.GenericComparer;
      double num = this.StartX;
      double num2 = obj.StartX;
      int j;
      if (num < num2)
      {
        j = -1;
      }
      else if (num > num2)
      {
        j = 1;
      }
      else if (num == num2)
      {
        j = 0;
      }
      else
      {
        // Reached only when StartX on either side is NaN. F#'s generic comparer then decides the
        // order.
        j = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, num, num2);
      }
      if (j < 0)
        return j;
      if (j > 0)
        return j;
      // Only ties on both layer and StartX reach the tail helper.
      return HostSceneFromMedia.CompareLineEntTail(this, obj, (Unit)null);
    }

    [CompilerGenerated][DebuggerHidden]
    public int CompareTo(object obj)
    {
      // The direct cast throws InvalidCastException for an argument of another type.
      return this.CompareTo((HostSceneFromMedia.DxfLineEnt)obj);
    }
    /// <summary>
    /// Mirrors the typed CompareTo but uses the caller's comparer for a NaN StartX and passes it on
    /// to CompareLineEntTailWithComparer.
    /// </summary>
    [CompilerGenerated][DebuggerHidden]
    public int CompareTo(object obj, IComparer comp)
    {
      HostSceneFromMedia.DxfLineEnt DxfLineEnt = (HostSceneFromMedia.DxfLineEnt)obj;
      if (this == (object)null)
        return (HostSceneFromMedia.DxfLineEnt)obj == (object)null ? 0 : -1;
      if ((HostSceneFromMedia.DxfLineEnt)obj != (object)null)
      {
        int i = string.CompareOrdinal(this.Handle, DxfLineEnt.Handle);
        if (i < 0)
          return i;
        if (i > 0)
          return i;
        double num = this.StartX;
        double num2 = DxfLineEnt.StartX;
        int j;
        if (num < num2)
        {
          j = -1;
        }
        else if (num > num2)
        {
          j = 1;
        }
        else if (num == num2)
        {
          j = 0;
        }
        else
        {
          j = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, num, num2);
        }
        if (j < 0)
          return j;
        if (j > 0)
          return j;
        return HostSceneFromMedia.CompareLineEntTailWithComparer(comp, this, DxfLineEnt, (Unit)null);
      }
      return 1;
    }

    /// <summary>
    /// Folds EndY, EndX, StartY, StartX and then the layer in Handle, last field first, with the
    /// same shift-and-add step as the other records.
    /// </summary>
    [CompilerGenerated][DebuggerHidden]
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != (object)null)
      {
        int num = 0;
        double obj = this.EndY;
        int hash = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, obj);
        num = -1640531527 + (hash + ((num << 6) + (num >> 2)));
        double obj2 = this.EndX;
        int hash2 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, obj2);
        num = -1640531527 + (hash2 + ((num << 6) + (num >> 2)));
        double obj3 = this.StartY;
        int hash3 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, obj3);
        num = -1640531527 + (hash3 + ((num << 6) + (num >> 2)));
        double obj4 = this.StartX;
        int hash4 = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, obj4);
        num = -1640531527 + (hash4 + ((num << 6) + (num >> 2)));
        string text = this.Handle;
        int hash5;
        // A null layer contributes 0 to the hash.
        hash5 = ((text != null) ? comp.GetHashCode(text) : 0);
        num = -1640531527 + (hash5 + ((num << 6) + (num >> 2)));
        return num;
      }
      return 0;
    }
    [CompilerGenerated][DebuggerHidden]
    public override sealed int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// Checks the layer, then each coordinate with !=, and stops at the first mismatch. A NaN
    /// coordinate makes the lines unequal on this path.
    /// </summary>
    [CompilerGenerated][DebuggerHidden]
    internal bool Equals(HostSceneFromMedia.DxfLineEnt obj, IEqualityComparer comp)
    {
      if (this == (object)null)
      {
        if (obj == (object)null)
          return true;
        return false;
      }
      if (obj == (object)null)
        return false;
      if (!string.Equals(this.Handle, obj.Handle))
        return false;
      if (this.StartX != obj.StartX)
        return false;
      if (this.StartY != obj.StartY)
        return false;
      if (this.EndX != obj.EndX)
        return false;
      if (this.EndY != obj.EndY)
        return false;
      return true;
    }
  }
}
}
