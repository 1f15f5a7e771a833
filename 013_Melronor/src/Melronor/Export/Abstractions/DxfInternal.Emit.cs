using System;
using System.Collections;
using System.Text;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Export.Abstractions
{
  /// <summary>
  /// DxfInternal members the document, the DXF text writer and the DWG writer call: document
  /// defaults, symbol lookup, record counting, the table-record and block emitters, the entity
  /// emitter and the structural equality/ordering helpers of the records.
  /// </summary>
  internal static partial class DxfInternal
  {
    /// <summary>Linear dimension scale of a new document (1 = 2.5 mm dimension text).</summary>
    internal const double defaultDimensionScale = 1.0;

    /// <summary>Language of a new document; the Language setter falls back to the same code.</summary>
    internal const string defaultLanguage = "ko";

    /// <summary>Name of the text style every TEXT, MTEXT and ATTRIB refers to.</summary>
    internal const string textStyleName = "MELRONOR_KO";

    /// <summary>Looks a symbol block up by name, ignoring case; None when it is not defined.</summary>
    internal static FSharpOption<Symbol> findSymbol(string name)
    {
      return ListModule.TryFind(new SymbolNameMatcher(name), global::AddressParsing.DxfWriterHelpers.SymbolLibrary);
    }

    /// <summary>
    /// Number of DXF records one entity writes: an INSERT with attributes writes itself, one
    /// ATTRIB per attribute and a SEQEND; every other entity writes one record.
    /// </summary>
    internal static int entityRecordCount(Entity entity)
    {
      if (entity is Entity.EInsert insert && !insert.item.AttribList.IsEmpty)
      {
        return 2 + insert.item.AttribList.Length;
      }
      return 1;
    }

    [Serializable]
    internal sealed class ControlCharPredicate : FSharpFunc<char, bool>
    {
      internal static readonly ControlCharPredicate Instance = new ControlCharPredicate();

      public override bool Invoke(char ch)
      {
        return char.IsControl(ch);
      }
    }

    /// <summary>
    /// Opens a symbol-table record: type, handle (under handleCode: 5, or 105 for DIMSTYLE), owner
    /// table and the two subclass markers. Returns the handle it took.
    /// </summary>
    internal static string recordBegin(Writer w, string type, int handleCode, string ownerTable, string subclass)
    {
      string handle = w.NextHandle();
      w.Tag(0, type);
      w.Tag(handleCode, handle);
      w.Tag(330, ownerTable);
      w.Tag(100, "AcDbSymbolTableRecord");
      w.Tag(100, subclass);
      return handle;
    }

    /// <summary>Writes one BLOCK ... ENDBLK definition owned by the block record blockRecord.</summary>
    internal static void writeBlock(Writer w, string blockRecord, string name, int flags, bool paperSpace, FSharpList<Entity> items)
    {
      w.Tag(0, "BLOCK");
      w.Tag(5, w.NextHandle());
      w.Tag(330, blockRecord);
      w.Tag(100, "AcDbEntity");
      if (paperSpace) w.Int(67, 1);
      w.Tag(8, "0");
      w.Tag(100, "AcDbBlockBegin");
      w.Tag(2, name);
      w.Int(70, flags);
      w.Point(10, 0.0, 0.0);
      w.Tag(3, name);
      w.Tag(1, "");
      for (FSharpList<Entity> rest = items; !rest.IsEmpty; rest = rest.TailOrNull)
      {
        writeEntity(w, blockRecord, paperSpace, rest.HeadOrDefault);
      }
      w.Tag(0, "ENDBLK");
      w.Tag(5, w.NextHandle());
      w.Tag(330, blockRecord);
      w.Tag(100, "AcDbEntity");
      if (paperSpace) w.Int(67, 1);
      w.Tag(8, "0");
      w.Tag(100, "AcDbBlockEnd");
    }

    internal static string entityHead(Writer w, string type, string owner, bool paperSpace, string layer)
    {
      string handle = w.NextHandle();
      w.Tag(0, type);
      w.Tag(5, handle);
      w.Tag(330, owner);
      w.Tag(100, "AcDbEntity");
      if (paperSpace) w.Int(67, 1);
      w.Tag(8, layer);
      return handle;
    }

    /// <summary>Text body shared by TEXT, ATTDEF and ATTRIB: position, height, value, style and justification.</summary>
    internal static void writeTextBody(Writer w, double x, double y, double height, double rotationDeg, string text, int hJust, int vJust)
    {
      w.Tag(100, "AcDbText");
      w.Point(10, x, y);
      w.Real(40, height);
      w.Tag(1, text);
      w.Real(50, rotationDeg);
      w.Tag(7, textStyleName);
      w.Int(72, hJust);
      // The alignment point carries the position once any justification other than
      // baseline-left is set.
      if (hJust != 0 || vJust != 0) w.Point(11, x, y);
    }

    /// <summary>Writes one entity (and, for an INSERT with attributes, its ATTRIBs and SEQEND).</summary>
    internal static void writeEntity(Writer w, string owner, bool paperSpace, Entity entity)
    {
      switch (entity.Tag)
      {
        case Entity.Tags.ELine:
        {
          var e = (Entity.ELine)entity;
          entityHead(w, "LINE", owner, paperSpace, e._layer);
          w.Tag(100, "AcDbLine");
          w.Point(10, e._x1, e._y1);
          w.Point(11, e._x2, e._y2);
          break;
        }
        case Entity.Tags.EPolyline:
        {
          var e = (Entity.EPolyline)entity;
          entityHead(w, "LWPOLYLINE", owner, paperSpace, e._layer);
          w.Tag(100, "AcDbPolyline");
          w.Int(90, e._points.Length);
          w.Int(70, e._closed ? 1 : 0);
          w.Real(43, 0.0);
          for (var ps = e._points; !ps.IsEmpty; ps = ps.TailOrNull)
          {
            w.Real(10, ps.HeadOrDefault.Item1);
            w.Real(20, ps.HeadOrDefault.Item2);
          }
          break;
        }
        case Entity.Tags.ECircle:
        {
          var e = (Entity.ECircle)entity;
          entityHead(w, "CIRCLE", owner, paperSpace, e._layer);
          w.Tag(100, "AcDbCircle");
          w.Point(10, e._cx, e._cy);
          w.Real(40, e._radius);
          break;
        }
        case Entity.Tags.EArc:
        {
          var e = (Entity.ArcEntity)entity;
          entityHead(w, "ARC", owner, paperSpace, e._layer);
          w.Tag(100, "AcDbCircle");
          w.Point(10, e._cx, e._cy);
          w.Real(40, e._radius);
          w.Tag(100, "AcDbArc");
          w.Real(50, e._startDeg);
          w.Real(51, e._endDeg);
          break;
        }
        case Entity.Tags.EText:
        {
          var e = (Entity.EText)entity;
          entityHead(w, "TEXT", owner, paperSpace, e._layer);
          writeTextBody(w, e._x, e._y, e._height, e._rotationDeg, e._text, e._hJust, e._vJust);
          w.Tag(100, "AcDbText");
          w.Int(73, e._vJust);
          break;
        }
        case Entity.Tags.EMText:
        {
          var e = (Entity.EMText)entity;
          entityHead(w, "MTEXT", owner, paperSpace, e._layer);
          w.Tag(100, "AcDbMText");
          w.Point(10, e._x, e._y);
          w.Real(40, e._height);
          w.Real(41, e._width);
          w.Int(71, 1);
          w.Int(72, 5);
          // Every chunk but the last goes out under group 3; the last one under group 1.
          FSharpList<string> chunks = mtextChunks(e._text);
          for (var cs = chunks; !cs.IsEmpty; cs = cs.TailOrNull)
          {
            w.Tag(cs.TailOrNull.IsEmpty ? 1 : 3, cs.HeadOrDefault);
          }
          w.Tag(7, textStyleName);
          break;
        }
        case Entity.Tags.ESolid:
        {
          var e = (Entity.ESolid)entity;
          entityHead(w, "SOLID", owner, paperSpace, e._layer);
          w.Tag(100, "AcDbTrace");
          w.Point(10, e._p1.Item1, e._p1.Item2);
          w.Point(11, e._p2.Item1, e._p2.Item2);
          w.Point(12, e._p3.Item1, e._p3.Item2);
          w.Point(13, e._p3.Item1, e._p3.Item2);
          break;
        }
        case Entity.Tags.EAttDef:
        {
          var e = (Entity.AttDefEntity)entity;
          entityHead(w, "ATTDEF", owner, paperSpace, "0");
          writeTextBody(w, e._x, e._y, e._height, 0.0, e._value, e._hJust, e._vJust);
          w.Tag(100, "AcDbAttributeDefinition");
          w.Int(280, 0);
          w.Tag(3, e._prompt);
          w.Tag(2, e._tag);
          w.Int(70, 0);
          w.Int(74, e._vJust);
          w.Int(280, 1);
          break;
        }
        case Entity.Tags.EDimension:
        {
          DimensionData d = ((Entity.EDimension)entity).item;
          entityHead(w, "DIMENSION", owner, paperSpace, d.dimLayer);
          w.Tag(100, "AcDbDimension");
          w.Int(280, 0);
          w.Tag(2, d.dimBlock);
          w.Point(10, d.defPoint.Item1, d.defPoint.Item2);
          w.Point(11, d.textMid.Item1, d.textMid.Item2);
          // Rotated linear dimension (0) whose block is referenced by this dimension only (32).
          w.Int(70, 32);
          if (d.overrideText != null) w.Tag(1, textValue(d.overrideText.Value));
          w.Int(71, 5);
          w.Real(42, d.measurement);
          w.Tag(3, "STANDARD");
          w.Tag(100, "AcDbAlignedDimension");
          w.Point(13, d.startPoint.Item1, d.startPoint.Item2);
          w.Point(14, d.endPoint.Item1, d.endPoint.Item2);
          w.Real(50, d.angleDeg);
          w.Tag(100, "AcDbRotatedDimension");
          break;
        }
        default:
        {
          InsertData d = ((Entity.EInsert)entity).item;
          string insertHandle = entityHead(w, "INSERT", owner, paperSpace, d.LayerName);
          w.Tag(100, "AcDbBlockReference");
          bool hasAttribs = !d.AttribList.IsEmpty;
          if (hasAttribs) w.Int(66, 1);
          w.Tag(2, d.BlockName);
          w.Point(10, d.PosX, d.PosY);
          w.Real(41, d.Scale);
          w.Real(42, d.Scale);
          w.Real(43, d.Scale);
          w.Real(50, d.RotationDeg);
          if (hasAttribs)
          {
            for (var ats = d.AttribList; !ats.IsEmpty; ats = ats.TailOrNull)
            {
              AttribData a = ats.HeadOrDefault;
              entityHead(w, "ATTRIB", insertHandle, paperSpace, d.LayerName);
              writeTextBody(w, a.PosX, a.PosY, a.Height, a.RotationDeg, a.ValueText, a.HorizJustify, a.VertJustify);
              w.Tag(100, "AcDbAttribute");
              w.Int(280, 0);
              w.Tag(2, a.TagName);
              w.Int(70, 0);
              w.Int(74, a.VertJustify);
              w.Int(280, 1);
            }
            entityHead(w, "SEQEND", insertHandle, paperSpace, d.LayerName);
          }
          break;
        }
      }
    }

    // ---- structural equality and ordering of the records ----

    /// <summary>Equality where two NaN values count as equal, as in the Equals(T) overloads.</summary>
    private static bool EqER(double x, double y)
    {
      return x == y || (x != x && y != y);
    }

    private static bool EqER(Tuple<double, double> p, Tuple<double, double> q)
    {
      return EqER(p.Item1, q.Item1) && EqER(p.Item2, q.Item2);
    }

    private static int CompareDouble(IComparer comp, double x, double y)
    {
      if (x < y) return -1;
      if (x > y) return 1;
      if (x == y) return 0;
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, x, y);
    }

    /// <summary>Entity equality once both tags are known to match.</summary>
    internal static bool EntityEquals(Entity @this, Entity obj, Unit unitVar)
    {
      switch (@this.Tag)
      {
        case Entity.Tags.EPolyline:
        {
          var a = (Entity.EPolyline)@this;
          var b = (Entity.EPolyline)obj;
          return string.Equals(a._layer, b._layer) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(a._points, b._points) && a._closed == b._closed;
        }
        case Entity.Tags.ECircle:
        {
          var a = (Entity.ECircle)@this;
          var b = (Entity.ECircle)obj;
          return string.Equals(a._layer, b._layer) && EqER(a._cx, b._cx) && EqER(a._cy, b._cy) && EqER(a._radius, b._radius);
        }
        case Entity.Tags.EArc:
        {
          var a = (Entity.ArcEntity)@this;
          var b = (Entity.ArcEntity)obj;
          return string.Equals(a._layer, b._layer) && EqER(a._cx, b._cx) && ArcEntityEquals(a, b, null);
        }
        case Entity.Tags.EText:
        {
          var a = (Entity.EText)@this;
          var b = (Entity.EText)obj;
          return string.Equals(a._layer, b._layer) && EqER(a._x, b._x) && TextEntityEquals(a, b, null);
        }
        case Entity.Tags.EMText:
        {
          var a = (Entity.EMText)@this;
          var b = (Entity.EMText)obj;
          return string.Equals(a._layer, b._layer) && MTextEntityEquals(a, b, null);
        }
        case Entity.Tags.ESolid:
        {
          var a = (Entity.ESolid)@this;
          var b = (Entity.ESolid)obj;
          return string.Equals(a._layer, b._layer) && EqER(a._p1, b._p1) && EqER(a._p2, b._p2) && EqER(a._p3, b._p3);
        }
        case Entity.Tags.EAttDef:
        {
          var a = (Entity.AttDefEntity)@this;
          var b = (Entity.AttDefEntity)obj;
          return string.Equals(a._tag, b._tag) && string.Equals(a._prompt, b._prompt) && string.Equals(a._value, b._value) && AttDefEntityEquals(a, b, null);
        }
        case Entity.Tags.EDimension:
          return ((Entity.EDimension)@this).item.Equals(((Entity.EDimension)obj).item);
        case Entity.Tags.EInsert:
          return ((Entity.EInsert)@this).item.Equals(((Entity.EInsert)obj).item);
        default:
        {
          var a = (Entity.ELine)@this;
          var b = (Entity.ELine)obj;
          return string.Equals(a._layer, b._layer) && LineEntityEquals(a, b, null);
        }
      }
    }

    /// <summary>The fields after dimLayer and dimBlock, NaN equal to NaN.</summary>
    internal static bool DimensionDataEquals(DimensionData @this, DimensionData obj, Unit unitVar)
    {
      return EqER(@this.defPoint, obj.defPoint) && EqER(@this.textMid, obj.textMid)
        && EqER(@this.startPoint, obj.startPoint) && EqER(@this.endPoint, obj.endPoint)
        && EqER(@this.angleDeg, obj.angleDeg) && EqER(@this.measurement, obj.measurement)
        && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.overrideText, obj.overrideText);
    }

    /// <summary>The fields after LayerName and BlockName, NaN equal to NaN.</summary>
    internal static bool InsertDataEquals(InsertData @this, InsertData obj, Unit unitVar)
    {
      return EqER(@this.PosX, obj.PosX) && EqER(@this.PosY, obj.PosY) && EqER(@this.Scale, obj.Scale)
        && EqER(@this.RotationDeg, obj.RotationDeg)
        && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(@this.AttribList, obj.AttribList);
    }

    /// <summary>The fields after TagName, ValueText and PosX, NaN equal to NaN.</summary>
    internal static bool AttribDataEquals(AttribData @this, AttribData obj, Unit unitVar)
    {
      return EqER(@this.PosY, obj.PosY) && EqER(@this.Height, obj.Height) && EqER(@this.RotationDeg, obj.RotationDeg)
        && @this.HorizJustify == obj.HorizJustify && @this.VertJustify == obj.VertJustify;
    }

    /// <summary>The anchor fields after Name, Layer and DefaultValue, NaN equal to NaN.</summary>
    internal static bool AnchorEquals(Anchor @this, Anchor obj, Unit unitVar)
    {
      return EqER(@this.PosX, obj.PosX) && EqER(@this.PosY, obj.PosY) && EqER(@this.Angle, obj.Angle)
        && @this.Flags == obj.Flags && @this.Index == obj.Index;
    }

    private static int CompareAnchorRest(IComparer comp, Anchor @this, Anchor obj)
    {
      int c = string.CompareOrdinal(@this.DefaultValue, obj.DefaultValue);
      if (c != 0) return c;
      c = CompareDouble(comp, @this.PosX, obj.PosX);
      if (c != 0) return c;
      c = CompareDouble(comp, @this.PosY, obj.PosY);
      if (c != 0) return c;
      c = CompareDouble(comp, @this.Angle, obj.Angle);
      if (c != 0) return c;
      c = @this.Flags.CompareTo(obj.Flags);
      if (c != 0) return c;
      return @this.Index.CompareTo(obj.Index);
    }

    /// <summary>Orders anchors whose Name and Layer are equal by the remaining fields.</summary>
    internal static int CompareAnchorByTag(Anchor @this, Anchor obj, Unit unitVar)
    {
      return CompareAnchorRest(LanguagePrimitives.GenericComparer, @this, obj);
    }

    /// <summary>A positive Name result n is returned as is; otherwise Layer, then the rest, decide.</summary>
    internal static int CompareAnchorByTagWithComparer(IComparer comp, Anchor @this, Anchor obj, int n, Unit unitVar)
    {
      if (n > 0) return n;
      int c = string.CompareOrdinal(@this.Layer, obj.Layer);
      if (c != 0) return c;
      return CompareAnchorRest(comp, @this, obj);
    }

    internal static int GetAnchorHashCode(IEqualityComparer comp, Anchor @this, Unit unitVar)
    {
      int num = 0;
      num = -1640531527 + (@this.Index + ((num << 6) + (num >> 2)));
      num = -1640531527 + (@this.Flags + ((num << 6) + (num >> 2)));
      num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.Angle) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.PosY) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.PosX) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((@this.DefaultValue == null ? 0 : @this.DefaultValue.GetHashCode()) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((@this.Layer == null ? 0 : @this.Layer.GetHashCode()) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((@this.Name == null ? 0 : @this.Name.GetHashCode()) + ((num << 6) + (num >> 2)));
      return num;
    }

    internal static int CompareSymbol(Symbol @this, Symbol obj, Unit unitVar)
    {
      return CompareSymbolWithComparer(LanguagePrimitives.GenericComparer, @this, obj, unitVar);
    }

    /// <summary>Orders symbols by name, geometry, anchors and stacking depth.</summary>
    internal static int CompareSymbolWithComparer(IComparer comp, Symbol @this, Symbol obj, Unit unitVar)
    {
      int c = string.CompareOrdinal(@this.Key, obj.Key);
      if (c != 0) return c;
      c = ((IStructuralComparable)@this.Shapes).CompareTo(obj.Shapes, comp);
      if (c != 0) return c;
      c = ((IStructuralComparable)@this.Points).CompareTo(obj.Points, comp);
      if (c != 0) return c;
      return CompareDouble(comp, @this.Depth, obj.Depth);
    }
  }
}
