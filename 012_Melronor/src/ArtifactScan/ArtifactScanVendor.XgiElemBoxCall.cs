/*
 * Defines two immutable F# record types and a set of small F# function objects that belong to the
 * ArtifactScanVendor class. XgiElem holds one element's position, type, optional parameter and
 * text. XgiBoxCall holds one box call's position, name and pin type lists. Both compare field by
 * field in declaration order and hash over all fields. The function objects either read one part
 * of a (name, (inputs, statements)) program tuple, look a program name up in a shared map and fall
 * back to an empty list, or project an XElement to its text or its "Declaration" children.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan;

public static partial class ArtifactScanVendor
{
  /// <summary>
  /// An immutable record with structural equality, hashing and ordering over its seven fields. Two
  /// instances with equal field values are equal even when they are different objects.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
  internal sealed class XgiElem : IEquatable<ArtifactScanVendor.XgiElem>,
    IStructuralEquatable,
    IComparable<ArtifactScanVendor.XgiElem>,
    IComparable,
    IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int CoordValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int ColValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int RowValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int SubValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int ElementTypeValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpOption<string> ParamOptValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string TextValue;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    [DebuggerNonUserCode]
    internal int Coord => this.CoordValue;

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    [DebuggerNonUserCode]
    internal int Col => this.ColValue;

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    [DebuggerNonUserCode]
    internal int Row => this.RowValue;

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    [DebuggerNonUserCode]
    internal int Sub => this.SubValue;

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    [DebuggerNonUserCode]
    internal int ElementType => this.ElementTypeValue;

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    [DebuggerNonUserCode]
    internal FSharpOption<string> ParamOpt => this.ParamOptValue;

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    [DebuggerNonUserCode]
    internal string Text => this.TextValue;

    /// <summary>
    /// Stores the arguments as given, with no validation, so null text or out-of-range coordinates
    /// pass through unchanged.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (ArtifactScanVendor.XgiElem))]
    internal XgiElem(
      int coord,
      int col,
      int row,
      int sub,
      int elementType,
      FSharpOption<string> paramOpt,
      string text)
    {
      this.CoordValue = coord;
      this.ColValue = col;
      this.RowValue = row;
      this.SubValue = sub;
      this.ElementTypeValue = elementType;
      this.ParamOptValue = paramOpt;
      this.TextValue = text;
    }

    /// <summary>
    /// Formats the record with F# "%+A" structured printing, which lists each field name with its
    /// value.
    /// </summary>
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ArtifactScanVendor.XgiElem, string>>(new PrintfFormat<FSharpFunc<ArtifactScanVendor.XgiElem, string>, Unit, string, string, ArtifactScanVendor.XgiElem>("%+A")).Invoke(this);

    /// <summary>
    /// Orders by Coord, then Col, then Row, so an element with Coord 1 sorts before one with Coord
    /// 2 whatever its other fields hold. Any non-null instance sorts after null.
    /// </summary>
    public int CompareTo(ArtifactScanVendor.XgiElem obj)
    {
      if (obj == null)
        return 1;
      int result = this.CoordValue.CompareTo(obj.CoordValue);
      if (result != 0)
        return result;
      result = this.ColValue.CompareTo(obj.ColValue);
      if (result != 0)
        return result;
      result = this.RowValue.CompareTo(obj.RowValue);
      // A negative Row result returns at once. A zero or positive Row result is passed on to
      // CompareXgiElem together with both records.
      if (result < 0)
        return result;
      return ArtifactScanVendor.CompareXgiElem(this, obj, result, null);
    }

    /// <summary>
    /// A casting overload: an argument that is not an XgiElem throws InvalidCastException, while
    /// null reaches the typed overload and yields 1.
    /// </summary>
    public int CompareTo(object obj)
    {
      return this.CompareTo((ArtifactScanVendor.XgiElem) obj);
    }

    /// <summary>
    /// The structural form used by F# generic comparison. It checks Coord and Col itself and leaves
    /// every later field, and the use of comp, to CompareXgiElemWith.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      ArtifactScanVendor.XgiElem other = (ArtifactScanVendor.XgiElem) obj;
      if (other == null)
        return 1;
      int result = this.CoordValue.CompareTo(other.CoordValue);
      if (result != 0)
        return result;
      result = this.ColValue.CompareTo(other.ColValue);
      if (result != 0)
        return result;
      return ArtifactScanVendor.CompareXgiElemWith(comp, this, other, null);
    }

    /// <summary>
    /// Combines all seven fields in reverse declaration order, from Text back to Coord. Each step
    /// adds the field's hash and shifted copies of the running value to a fixed constant.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this == null)
        return 0;
      int hashCode = 0;
      string textValue = this.TextValue;
      // A null Text adds 0 instead of throwing.
      int num = textValue == null ? 0 : textValue.GetHashCode();
      hashCode = -1640531527 + (num + (hashCode << 6) + (hashCode >> 2));
      // The option is hashed through comp, so None and Some hash consistently with the equality
      // that the same comparer applies.
      int hierarchical = LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, this.ParamOptValue);
      hashCode = -1640531527 + (hierarchical + (hashCode << 6) + (hashCode >> 2));
      hashCode = -1640531527 + (this.ElementTypeValue + (hashCode << 6) + (hashCode >> 2));
      hashCode = -1640531527 + (this.SubValue + (hashCode << 6) + (hashCode >> 2));
      hashCode = -1640531527 + (this.RowValue + (hashCode << 6) + (hashCode >> 2));
      hashCode = -1640531527 + (this.ColValue + (hashCode << 6) + (hashCode >> 2));
      hashCode = -1640531527 + (this.CoordValue + (hashCode << 6) + (hashCode >> 2));
      return hashCode;
    }

    /// <summary>
    /// Uses F#'s generic equality comparer so that this hash agrees with Equals(object) and with
    /// hashing done inside F# collections.
    /// </summary>
    public sealed override int GetHashCode()
    {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Compares the five integer fields first, then ParamOpt through comp, then Text with ordinal
    /// case-sensitive string equality. It stops at the first mismatch.
    /// </summary>
    internal bool Equals(ArtifactScanVendor.XgiElem obj, IEqualityComparer comp)
    {
      if (this != null)
        return (ArtifactScanVendor.XgiElem) obj != null && this.CoordValue == obj.CoordValue && this.ColValue == obj.ColValue && this.RowValue == obj.RowValue && this.SubValue == obj.SubValue && this.ElementTypeValue == obj.ElementTypeValue && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, this.ParamOptValue, obj.ParamOptValue) && this.TextValue == obj.TextValue;
      return (ArtifactScanVendor.XgiElem) obj == null;
    }

    /// <summary>
    /// Returns false when obj is null or not an XgiElem, before any field comparison runs.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      ArtifactScanVendor.XgiElem xgiElem = this;
      ArtifactScanVendor.XgiElem y = obj as ArtifactScanVendor.XgiElem;
      return y != null && xgiElem.Equals(y, comp);
    }

    /// <summary>
    /// Same field order as the comparer overload, but ParamOpt goes through FSharp.Core's default
    /// generic equality instead of a supplied comparer.
    /// </summary>
    public bool Equals(ArtifactScanVendor.XgiElem obj)
    {
      if (this != null)
        return (ArtifactScanVendor.XgiElem) obj != null && this.CoordValue == obj.CoordValue && this.ColValue == obj.ColValue && this.RowValue == obj.RowValue && this.SubValue == obj.SubValue && this.ElementTypeValue == obj.ElementTypeValue && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(this.ParamOptValue, obj.ParamOptValue) && this.TextValue == obj.TextValue;
      return (ArtifactScanVendor.XgiElem) obj == null;
    }

    /// <summary>
    /// A type-test pattern, so a foreign type or null gives false instead of throwing.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      return obj is ArtifactScanVendor.XgiElem y && this.Equals(y);
    }
  }

  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
  internal sealed partial class XgiBoxCall : IEquatable<ArtifactScanVendor.XgiBoxCall>,
    IStructuralEquatable,
    IComparable<ArtifactScanVendor.XgiBoxCall>,
    IComparable,
    IStructuralComparable
  {
    /// <summary>
    /// The fields are named differently from the properties that expose them: IsUserFb reads
    /// IsNegated, FuncOrFbName reads BoxType, InstanceName reads Argument and Row reads Row2. Check
    /// both names when tracing a use.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int ColValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int Row2;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int ColPropValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly bool IsNegated;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string BoxType;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string Argument;
    /// <summary>
    /// Each pin entry is a pair of strings. The list keeps the order given to the constructor, and
    /// that order takes part in equality and ordering.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpList<Tuple<string, string>> InPinTypesValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpList<Tuple<string, string>> OutPinTypesValue;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    [DebuggerNonUserCode]
    internal int Col => this.ColValue;

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    [DebuggerNonUserCode]
    internal int Row => this.Row2;

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    [DebuggerNonUserCode]
    internal int ColProp => this.ColPropValue;

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    [DebuggerNonUserCode]
    internal bool IsUserFb => this.IsNegated;

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    [DebuggerNonUserCode]
    internal string FuncOrFbName => this.BoxType;

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    [DebuggerNonUserCode]
    internal string InstanceName => this.Argument;

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    [DebuggerNonUserCode]
    internal FSharpList<Tuple<string, string>> InPinTypes => this.InPinTypesValue;

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    [DebuggerNonUserCode]
    internal FSharpList<Tuple<string, string>> OutPinTypes => this.OutPinTypesValue;

    /// <summary>
    /// Assigns every argument directly. The pin lists are stored as the given immutable F# lists.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof (ArtifactScanVendor.XgiBoxCall))]
    internal XgiBoxCall(
      int col,
      int row,
      int colProp,
      bool isUserFb,
      string funcOrFbName,
      string instanceName,
      FSharpList<Tuple<string, string>> inPinTypes,
      FSharpList<Tuple<string, string>> outPinTypes)
    {
      this.ColValue = col;
      this.Row2 = row;
      this.ColPropValue = colProp;
      this.IsNegated = isUserFb;
      this.BoxType = funcOrFbName;
      this.Argument = instanceName;
      this.InPinTypesValue = inPinTypes;
      this.OutPinTypesValue = outPinTypes;
    }

    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ArtifactScanVendor.XgiBoxCall, string>>(new PrintfFormat<FSharpFunc<ArtifactScanVendor.XgiBoxCall, string>, Unit, string, string, ArtifactScanVendor.XgiBoxCall>("%+A")).Invoke(this);

    /// <summary>
    /// Orders by Col, then Row, then ColProp. When all three are equal, CompareXgiBoxCall decides
    /// using the remaining fields. A non-null instance sorts after null.
    /// </summary>
    public int CompareTo(ArtifactScanVendor.XgiBoxCall obj)
    {
      if (obj == null)
        return 1;
      int result = this.ColValue.CompareTo(obj.ColValue);
      if (result != 0)
        return result;
      result = this.Row2.CompareTo(obj.Row2);
      if (result != 0)
        return result;
      result = this.ColPropValue.CompareTo(obj.ColPropValue);
      if (result != 0)
        return result;
      return ArtifactScanVendor.CompareXgiBoxCall(this, obj, null);
    }

    /// <summary>
    /// Casts first, so passing a different type throws InvalidCastException rather than returning a
    /// result.
    /// </summary>
    public int CompareTo(object obj)
    {
      return this.CompareTo((ArtifactScanVendor.XgiBoxCall) obj);
    }

    /// <summary>
    /// Repeats the three integer comparisons and hands any tie to CompareXgiBoxCallWith together
    /// with the supplied comparer.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      ArtifactScanVendor.XgiBoxCall other = (ArtifactScanVendor.XgiBoxCall) obj;
      if (other == null)
        return 1;
      int result = this.ColValue.CompareTo(other.ColValue);
      if (result != 0)
        return result;
      result = this.Row2.CompareTo(other.Row2);
      if (result != 0)
        return result;
      result = this.ColPropValue.CompareTo(other.ColPropValue);
      if (result != 0)
        return result;
      return ArtifactScanVendor.CompareXgiBoxCallWith(comp, this, other, null);
    }

    /// <summary>
    /// The whole hash calculation is delegated to HashXgiBoxCall with the given comparer.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      return this != null ? ArtifactScanVendor.HashXgiBoxCall(comp, this, null) : 0;
    }

    /// <summary>
    /// Routes through F#'s generic equality comparer to keep hashing consistent with F# structural
    /// equality.
    /// </summary>
    public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// The null checks come first, so EqualsXgiBoxCall only ever receives two non-null records.
    /// </summary>
    internal bool Equals(ArtifactScanVendor.XgiBoxCall obj, IEqualityComparer comp)
    {
      if (this != null)
        return (ArtifactScanVendor.XgiBoxCall) obj != null && ArtifactScanVendor.EqualsXgiBoxCall(this, obj, comp, null);
      return (ArtifactScanVendor.XgiBoxCall) obj == null;
    }

    /// <summary>
    /// A non-XgiBoxCall or null argument returns false without calling EqualsXgiBoxCall.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      ArtifactScanVendor.XgiBoxCall xgiBoxCall = this;
      return obj is ArtifactScanVendor.XgiBoxCall y && xgiBoxCall.Equals(y, comp);
    }
  }

  internal sealed partial class ProgramNameSelector : FSharpFunc<Tuple<string, Tuple<FSharpList<Tuple<string, string>>, FSharpList<StructuredTextStatement>>>, string>
  {
    /// <summary>
    /// Holds no state, so one shared instance serves every call.
    /// </summary>
    internal static readonly ArtifactScanVendor.ProgramNameSelector Instance = new ArtifactScanVendor.ProgramNameSelector();

    /// <summary>
    /// Returns the program name from a (name, (inputs, statements)) pair and ignores the other
    /// parts.
    /// </summary>
    public override string Invoke(Tuple<string, Tuple<FSharpList<Tuple<string, string>>, FSharpList<StructuredTextStatement>>> tupledArg) => tupledArg.Item1;
  }

  /// <summary>
  /// Captures the program map so that a name can later be turned into that program's input pairs.
  /// </summary>
  [Serializable]
  internal sealed class ProgramInputsLookup : FSharpFunc<string, FSharpList<Tuple<string, string>>>
  {
    public FSharpMap<string, Tuple<FSharpList<Tuple<string, string>>, FSharpList<StructuredTextStatement>>> progMap;

    [DebuggerNonUserCode]
    internal ProgramInputsLookup(
      FSharpMap<string, Tuple<FSharpList<Tuple<string, string>>, FSharpList<StructuredTextStatement>>> progMap)
    {
      this.progMap = progMap;
    }

    /// <summary>
    /// Looks pn up in progMap and returns the first part of the stored tuple. A missing name gives
    /// an empty list, so an unknown program looks the same to callers as one with no inputs.
    /// </summary>
    public override FSharpList<Tuple<string, string>> Invoke(string pn)
    {
      FSharpOption<Tuple<FSharpList<Tuple<string, string>>, FSharpList<StructuredTextStatement>>> fsharpOption1 = MapModule.TryFind<string, Tuple<FSharpList<Tuple<string, string>>, FSharpList<StructuredTextStatement>>>(pn, this.progMap);
      // An F# None is null here, so a failed TryFind passes straight through as null instead of
      // creating an option.
      FSharpOption<FSharpList<Tuple<string, string>>> fsharpOption2 = fsharpOption1 != null ? FSharpOption<FSharpList<Tuple<string, string>>>.Some(fsharpOption1.Value.Item1) : (FSharpOption<FSharpList<Tuple<string, string>>>) null;
      FSharpList<Tuple<string, string>> fsharpList1 = FSharpList<Tuple<string, string>>.Empty;
      return fsharpOption2 == null ? fsharpList1 : fsharpOption2.Value;
    }
  }

  /// <summary>
  /// Works like ProgramInputsLookup over the same kind of map, but returns the second part of the
  /// tuple, the statement list.
  /// </summary>
  [Serializable]
  internal sealed class ProgramStatementsLookup : FSharpFunc<string, FSharpList<StructuredTextStatement>>
  {
    public FSharpMap<string, Tuple<FSharpList<Tuple<string, string>>, FSharpList<StructuredTextStatement>>> progMap;

    [DebuggerNonUserCode]
    internal ProgramStatementsLookup(
      FSharpMap<string, Tuple<FSharpList<Tuple<string, string>>, FSharpList<StructuredTextStatement>>> progMap)
    {
      this.progMap = progMap;
    }

    /// <summary>
    /// For example, a name that is absent from progMap yields the empty statement list instead of
    /// throwing KeyNotFoundException.
    /// </summary>
    public override FSharpList<StructuredTextStatement> Invoke(string pn)
    {
      FSharpOption<Tuple<FSharpList<Tuple<string, string>>, FSharpList<StructuredTextStatement>>> fsharpOption1 = MapModule.TryFind<string, Tuple<FSharpList<Tuple<string, string>>, FSharpList<StructuredTextStatement>>>(pn, this.progMap);
      FSharpOption<FSharpList<StructuredTextStatement>> fsharpOption2 = fsharpOption1 != null ? FSharpOption<FSharpList<StructuredTextStatement>>.Some(fsharpOption1.Value.Item2) : (FSharpOption<FSharpList<StructuredTextStatement>>) null;
      FSharpList<StructuredTextStatement> vstStmts = FSharpList<StructuredTextStatement>.Empty;
      return fsharpOption2 == null ? vstStmts : fsharpOption2.Value;
    }
  }

  /// <summary>
  /// Maps an XML element to its string value. It has no state and is reached through Instance.
  /// </summary>
  [Serializable]
  internal sealed class DutNameMapper : FSharpFunc<XElement, string>
  {
    internal static readonly ArtifactScanVendor.DutNameMapper Instance = new ArtifactScanVendor.DutNameMapper();

    [DebuggerNonUserCode]
    internal DutNameMapper()
    {
    }

    /// <summary>
    /// XElement.Value joins the text of all descendant text nodes, so nested markup is flattened
    /// into one string.
    /// </summary>
    public override string Invoke(XElement x) => x.Value;
  }

  /// <summary>
  /// Selects an element's "Declaration" children as an F# list. It has no state and is shared
  /// through Instance.
  /// </summary>
  [Serializable]
  internal sealed class DeclarationChildrenSelector : FSharpFunc<XElement, FSharpList<XElement>>
  {
    internal static readonly ArtifactScanVendor.DeclarationChildrenSelector Instance = new ArtifactScanVendor.DeclarationChildrenSelector();

    [DebuggerNonUserCode]
    internal DeclarationChildrenSelector()
    {
    }

    /// <summary>
    /// Passes the element and the fixed name "Declaration" to xChildren and returns that result
    /// unchanged.
    /// </summary>
    public override FSharpList<XElement> Invoke(XElement d) => ArtifactScanVendor.xChildren(d, "Declaration");
  }
}
