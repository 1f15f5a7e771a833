/*
 * Defines the data that describes an exported workbook sheet: accessor views over each cell case,
 * a validation rule tying a range address to its allowed values, and a sheet record that holds
 * everything one worksheet carries. Each accessor view wraps one cell case instance and forwards
 * reads of its fields, and the CompilationMapping attributes tag every field with its case and
 * position. XlValidation and XlSheet are immutable once built and take their arguments without
 * checks. XlValidation gets its ordering, equality and hashing from its two fields, always looking
 * at the range first and the value list second. XlSheet orders by name, then title rows, and
 * passes any later tie to CompareSheetRows in the enclosing class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
namespace Melronor.Export.Abstractions{
public static partial class OoxmlWorkbookWriter{
public abstract partial class XlCell : global::System.IEquatable<global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell>, global::System.IComparable, global::System.Collections.IStructuralComparable {
  /// <summary>
  /// Read-only view of a Blank cell; its Item property returns the same style that Blank.Item
  /// returns.
  /// </summary>
  [global::System.Runtime.CompilerServices.SpecialName]
  internal sealed class BlankCellFields {
    /// <summary>
    /// The wrapped case instance; it is hidden from the debugger so only the forwarded property
    /// shows.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell.Blank _obj;
    /// <summary>
    /// Asks the trimmer to keep every field and property of XlCell, so the members these getters
    /// read still exist after trimming.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell))]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    public BlankCellFields(global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell.Blank obj) {
      // Keeps the reference as given, with no null check; a null here only fails later, when a
      // getter dereferences it.
      this._obj = obj;
    }
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 0)]
    public global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle Item {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      get {
        return this._obj.item;
      }
    }
  }
  /// <summary>
  /// View of a Str cell (case tag 0), whose fields are a string and then a style.
  /// </summary>
  [global::System.Runtime.CompilerServices.SpecialName]
  internal sealed class StrCellFields {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell.Str _obj;
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell))]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    public StrCellFields(global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell.Str obj) {
      this._obj = obj;
    }
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
    public string Item1 {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      get {
        // The string comes first in the case, at field index 0.
        return this._obj.Item1;
      }
    }
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 1)]
    public global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle Item2 {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      get {
        // The style is always the last field of a case; here that is index 1.
        return this._obj.Item2;
      }
    }
  }
  /// <summary>
  /// View of a Num cell (case tag 1): a double value and a style.
  /// </summary>
  [global::System.Runtime.CompilerServices.SpecialName]
  internal sealed class NumCellFields {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell.Num _obj;
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell))]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    public NumCellFields(global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell.Num obj) {
      this._obj = obj;
    }
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
    public double Item1 {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      get {
        return this._obj.Item1;
      }
    }
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 1)]
    public global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle Item2 {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      get {
        return this._obj.Item2;
      }
    }
  }
  /// <summary>
  /// View of an Int cell (case tag 2); its value is a 64-bit long, not an int.
  /// </summary>
  [global::System.Runtime.CompilerServices.SpecialName]
  internal sealed class IntCellFields {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell.Int _obj;
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell))]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    public IntCellFields(global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell.Int obj) {
      this._obj = obj;
    }
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 0)]
    public long Item1 {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      get {
        return this._obj.Item1;
      }
    }
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 1)]
    public global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle Item2 {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      get {
        return this._obj.Item2;
      }
    }
  }
  /// <summary>
  /// View of a Bool cell (case tag 3): a bool value and a style.
  /// </summary>
  [global::System.Runtime.CompilerServices.SpecialName]
  internal sealed class BoolCellFields {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell.Bool _obj;
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell))]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    public BoolCellFields(global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell.Bool obj) {
      this._obj = obj;
    }
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 0)]
    public bool Item1 {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      get {
        return this._obj.Item1;
      }
    }
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 1)]
    public global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle Item2 {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      get {
        return this._obj.Item2;
      }
    }
  }
  /// <summary>
  /// View of a Formula cell (case tag 4), the only case with three fields: expression, optional
  /// cached value, style.
  /// </summary>
  [global::System.Runtime.CompilerServices.SpecialName]
  internal sealed class FormulaCellFields {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell.Formula _obj;
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell))]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    public FormulaCellFields(global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell.Formula obj) {
      this._obj = obj;
    }
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 0)]
    public string expr {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      get {
        return this._obj.Expr;
      }
    }
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 1)]
    public FSharpOption<string> cachedValueOpt {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      get {
        return this._obj.cachedValueOpt;
      }
    }
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 2)]
    public global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle Item3 {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      get {
        return this._obj.Item3;
      }
    }
  }
  public partial class Blank : global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell {
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 0)]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    public global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle Item {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      get {
        return this.item;
      }
    }
  }
}
/// <summary>Data validation constraint for a cell range, with its allowed values.</summary>
[global::System.Serializable, global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class XlValidation : global::System.IEquatable<global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlValidation>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlValidation>, global::System.IComparable, global::System.Collections.IStructuralComparable {
  /// <summary>
  /// Address of the cell range the rule applies to, compared ordinally and before the value list.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly string rangeAddress;
  /// <summary>
  /// Values the rule permits; an empty F# list is a real object, but a null list would throw in
  /// comparison, equality and hashing.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly FSharpList<string> allowedValueList;
  /// <summary>
  /// Stores both arguments as given, with no check on the address format, for duplicates or for
  /// null.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlValidation))]
  public XlValidation(string range, FSharpList<string> allowedValues) {
    this.rangeAddress = range;
    this.allowedValueList = allowedValues;
  }
  /// <summary>
  /// Field index 0, matching the order in which comparison and equality consult it.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
  public string Range {
    [global::System.Diagnostics.DebuggerNonUserCode()]
    get {
      return this.rangeAddress;
    }
  }
  /// <summary>
  /// Field index 1, consulted only when two ranges tie.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
  public FSharpList<string> AllowedValues {
    [global::System.Diagnostics.DebuggerNonUserCode()]
    get {
      return this.allowedValueList;
    }
  }
  /// <summary>
  /// Uses F# "%+A" structured printing, which writes out the record's fields by name; meant for
  /// reading, not for parsing.
  /// </summary>
  public override string ToString() {
    return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlValidation, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlValidation, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlValidation>("%+A")).Invoke(this);
  }
  /// <summary>
  /// Orders by rangeAddress with ordinal rules and compares allowed values only when the ranges are
  /// equal; a non-null rule sorts after null.
  /// </summary>
  public int CompareTo(global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlValidation obj) {
    if (this == null) {
      return !(obj == null) ? -1 : 0;
    }
    else {
      if (obj == null) {
        return 1;
      }
      else {
        global::System.Collections.IComparer comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        // Ordinal comparison works char by char, not by number: "A10" sorts before "A9" because
        // '1' is less than '9', and "A1:A10" before "B1:B5".
        int num = string.CompareOrdinal(this.rangeAddress, obj.rangeAddress);
        if (num < 0) {
          return num;
        }
        else if (0 < num) {
          return num;
        }
        else {
          // Sets the same generic comparer again; the list comparison below uses it for each
          // element.
          comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          // F# lists compare element by element with the given comparer, so two lists only tie
          // when every element ties.
          return this.allowedValueList.CompareTo((object)obj.allowedValueList, comp);
        }
      }
    }
  }
  /// <summary>
  /// Casts without checking the type: a non-XlValidation argument throws InvalidCastException,
  /// while null casts and sorts as smaller.
  /// </summary>
  public int CompareTo(object obj) {
    return this.CompareTo((global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlValidation)obj);
  }
  /// <summary>
  /// Same order as the typed overload, but the caller's comparer is used for the value list, not
  /// the generic one.
  /// </summary>
  public int CompareTo(object obj, global::System.Collections.IComparer comp) {
    // Direct cast, so a wrong argument type throws before any comparison is made.
    global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlValidation other = (global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlValidation)obj;
    if (this == null) {
      return !((global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlValidation)obj == null) ? -1 : 0;
    }
    else {
      if ((global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlValidation)obj == null) {
        return 1;
      }
      else {
        int num = string.CompareOrdinal(this.rangeAddress, other.rangeAddress);
        if (num < 0) {
          return num;
        }
        else if (0 < num) {
          return num;
        }
        else {
          // Ranges tie here; the caller's comp decides how each allowed value compares.
          return this.allowedValueList.CompareTo((object)other.allowedValueList, comp);
        }
      }
    }
  }
  /// <summary>
  /// Hashes the value list first and then the range, each step folding the running hash in by shift
  /// and add.
  /// </summary>
  public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
    int h;
    if (this == null) {
      h = 0;
    }
    else {
      h = 0;
      // With h at 0 the shift term is 0, so this gives -1640531527 + L, where L is the list's hash
      // under comp.
      h = -1640531527 + (this.allowedValueList.GetHashCode(comp) + ((h << 6) + (h >> 2)));
      // A null range adds 0; otherwise h becomes -1640531527 + R + (h << 6) + (h >> 2) for range
      // hash R, wrapping on overflow unless checked arithmetic is on.
      h = -1640531527 + ((((object)this.rangeAddress == null) ? 0 : ((object)this.rangeAddress).GetHashCode()) + ((h << 6) + (h >> 2)));
    }
    return h;
  }
  /// <summary>
  /// Uses F# generic equality hashing, the same comparer family that the comp-based Equals takes.
  /// </summary>
  public sealed override int GetHashCode() {
    return ((global::System.Collections.IStructuralEquatable)this).GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
  }
  /// <summary>
  /// Equal only when the ranges match and the lists match under comp; when the ranges differ the
  /// lists are never read.
  /// </summary>
  public bool Equals(global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlValidation obj, global::System.Collections.IEqualityComparer comp) {
    if (this == null) {
      return obj == null;
    }
    else if (obj == null) {
      return false;
    }
    else {
      // string.Equals is ordinal and treats two null ranges as equal, which agrees with the
      // null-to-0 hash step above.
      if (string.Equals(this.rangeAddress, obj.rangeAddress)) {
        return this.allowedValueList.Equals((object)obj.allowedValueList, comp);
      }
      else {
        return false;
      }
    }
  }
  /// <summary>
  /// A null or a value of another type gives false rather than throwing.
  /// </summary>
  public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
    global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlValidation self = this;
    global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlValidation other = obj as global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlValidation;
    if (other != null) {
      return self.Equals(other, comp);
    }
    else {
      return false;
    }
  }
  /// <summary>
  /// Same check order as the comp overload, but the list is compared with its own Equals, with no
  /// outside comparer.
  /// </summary>
  public bool Equals(global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlValidation obj) {
    if (this == null) {
      return obj == null;
    }
    else if (obj == null) {
      return false;
    }
    else {
      if (string.Equals(this.rangeAddress, obj.rangeAddress)) {
        return this.allowedValueList.Equals((object)obj.allowedValueList);
      }
      else {
        return false;
      }
    }
  }
  /// <summary>
  /// Uses an "as" cast, so null or any other type returns false instead of throwing.
  /// </summary>
  public sealed override bool Equals(object obj) {
    global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlValidation other = obj as global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlValidation;
    if (other != null) {
      return this.Equals(other);
    }
    else {
      return false;
    }
  }
}
[global::System.Serializable, global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed partial class XlSheet : global::System.IEquatable<global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlSheet>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlSheet>, global::System.IComparable, global::System.Collections.IStructuralComparable {
  /// <summary>
  /// Sheet name, read through Name and compared first when sheets are ordered.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly string Name2;
  /// <summary>
  /// Holds the constructor's titleRows argument and backs TitleRows; it is not the data rows.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly FSharpList<FSharpList<global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell>> Rows2;
  /// <summary>
  /// Header texts, read through Headers.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly FSharpList<string> headerItems;
  /// <summary>
  /// Holds the constructor's rows argument and backs Rows; it is separate from the title rows in
  /// Rows2.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly FSharpList<FSharpList<global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell>> dataRows;
  /// <summary>
  /// Read through FreezeHeader.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly bool freezeHeaderEnabled;
  /// <summary>
  /// Read through AutoFilter.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly bool autoFilterEnabled;
  /// <summary>
  /// The sheet's validation rules in list order; the constructor does not check them for
  /// duplicates.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly FSharpList<global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlValidation> validationRules;
  /// <summary>
  /// Read through Landscape.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly bool landscapeEnabled;
  /// <summary>
  /// Integer code passed through unchanged; nothing here limits its range.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly int paperSizeCode;
  /// <summary>
  /// Column width overrides keyed by an int column number; a column missing from the map has no
  /// override here.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly FSharpMap<int, double> columnWidthMap;
  /// <summary>
  /// Stores all ten arguments in parameter order, with no checks or copies; titleRows goes to Rows2
  /// and rows goes to dataRows.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlSheet))]
  public XlSheet(string name, FSharpList<FSharpList<global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell>> titleRows, FSharpList<string> headers, FSharpList<FSharpList<global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell>> rows, bool freezeHeader, bool autoFilter, FSharpList<global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlValidation> validations, bool landscape, int paperSize, FSharpMap<int, double> columnWidthOverrides) {
    this.Name2 = name;
    this.Rows2 = titleRows;
    this.headerItems = headers;
    this.dataRows = rows;
    this.freezeHeaderEnabled = freezeHeader;
    this.autoFilterEnabled = autoFilter;
    this.validationRules = validations;
    this.landscapeEnabled = landscape;
    this.paperSizeCode = paperSize;
    this.columnWidthMap = columnWidthOverrides;
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
  public string Name {
    [global::System.Diagnostics.DebuggerNonUserCode()]
    get {
      return this.Name2;
    }
  }
  /// <summary>
  /// Returns Rows2, which holds the title rows given to the constructor.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
  public FSharpList<FSharpList<global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell>> TitleRows {
    [global::System.Diagnostics.DebuggerNonUserCode()]
    get {
      return this.Rows2;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
  public FSharpList<string> Headers {
    [global::System.Diagnostics.DebuggerNonUserCode()]
    get {
      return this.headerItems;
    }
  }
  /// <summary>
  /// Returns dataRows, the body rows, not the title rows.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
  public FSharpList<FSharpList<global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlCell>> Rows {
    [global::System.Diagnostics.DebuggerNonUserCode()]
    get {
      return this.dataRows;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
  public bool FreezeHeader {
    [global::System.Diagnostics.DebuggerNonUserCode()]
    get {
      return this.freezeHeaderEnabled;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
  public bool AutoFilter {
    [global::System.Diagnostics.DebuggerNonUserCode()]
    get {
      return this.autoFilterEnabled;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
  public FSharpList<global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlValidation> Validations {
    [global::System.Diagnostics.DebuggerNonUserCode()]
    get {
      return this.validationRules;
    }
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
  public bool Landscape {
    [global::System.Diagnostics.DebuggerNonUserCode()]
    get {
      return this.landscapeEnabled;
    }
  }
  /// <summary>
  /// Returns the stored code as given.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
  public int PaperSize {
    [global::System.Diagnostics.DebuggerNonUserCode()]
    get {
      return this.paperSizeCode;
    }
  }
  /// <summary>
  /// Returns the same map the constructor received.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
  public FSharpMap<int, double> ColumnWidthOverrides {
    [global::System.Diagnostics.DebuggerNonUserCode()]
    get {
      return this.columnWidthMap;
    }
  }
  /// <summary>
  /// Structured "%+A" print of every field, which for large sheets includes every row.
  /// </summary>
  public override string ToString() {
    return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlSheet, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlSheet, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlSheet>("%+A")).Invoke(this);
  }
  /// <summary>
  /// Orders by name, then by title rows, and passes a further tie to CompareSheetRows; a non-null
  /// sheet sorts after null.
  /// </summary>
  public int CompareTo(global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlSheet obj) {
    if (this == null) {
      return !(obj == null) ? -1 : 0;
    }
    else {
      if (obj == null) {
        return 1;
      }
      else {
        global::System.Collections.IComparer comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        // Ordinal comparison of names, so case counts ("Zeta" sorts before "alpha") and a null
        // name sorts first.
        int num = string.CompareOrdinal(this.Name2, obj.Name2);
        if (num < 0) {
          return num;
        }
        else if (0 < num) {
          return num;
        }
        else {
          comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          // Title rows are lists of cell lists, compared row by row and then cell by cell with the
          // generic comparer.
          int num1 = this.Rows2.CompareTo((object)obj.Rows2, comp);
          if (num1 < 0) {
            return num1;
          }
          else if (0 < num1) {
            return num1;
          }
          else {
            // Names and title rows tie, so the rest of the order comes from CompareSheetRows,
            // which gets both sheets and a null comparer.
            return global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.CompareSheetRows(this, obj, null);
          }
        }
      }
    }
  }
  /// <summary>
  /// Casts without a type check: another type throws InvalidCastException, and null reaches the
  /// typed overload and sorts as smaller.
  /// </summary>
  public int CompareTo(object obj) {
    return this.CompareTo((global::Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlSheet)obj);
  }
}
}
}
