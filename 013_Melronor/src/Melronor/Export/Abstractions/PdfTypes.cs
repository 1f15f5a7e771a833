/*
 * Defines two closed sets of export options, paper size and orientation (PdfPaper) and font policy
 * (PdfFontPolicy), as sealed classes built on F# union conventions and F# core printing. Each case
 * is a shared static instance carrying only an integer tag, and callers reach it through a static
 * property. Tag, the Is… properties, equality, hashing and ordering all read that one tag, so two
 * instances with the same tag behave as the same value. Neither type has mutable state, and
 * neither needs its members called in any order.
 */
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions;

/// <summary>
/// A paper choice with four cases. Each case has a fixed tag and a static property that returns its
/// shared instance.
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
[global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
[global::System.Serializable]
public sealed class PdfPaper : global::System.IEquatable<PdfPaper>, global::System.Collections.IStructuralEquatable, global::System.IComparable<PdfPaper>, global::System.IComparable, global::System.Collections.IStructuralComparable
{
  /// <summary>
  /// The only state an instance holds. Tag 0 is A4Landscape, 1 is A4Portrait, 2 is A3Landscape and
  /// 3 is A1Landscape. Equals compares this number, and GetHashCode returns it unchanged, so equal
  /// values always hash alike.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly int _tag;

  /// <summary>
  /// Internal, so code outside this assembly cannot make new instances and can only use the static
  /// properties. The DynamicDependency attribute keeps this type's fields, properties and nested
  /// types from being trimmed away whenever this constructor is kept.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.PdfPaper))]
  internal PdfPaper(int _tag) : base() => this._tag = _tag;

  /// <summary>
  /// Returns the instance stored in the static readonly field at the end of the class, so every
  /// read gives the same object.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  public static global::Melronor.Export.Abstractions.PdfPaper A4Landscape
  {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
    get => _unique_A4Landscape;
  }
  /// <summary>
  /// Tests the tag rather than the reference, so any instance whose tag is 0 counts as this case.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  public bool IsA4Landscape
  {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    get => Tag == 0;
  }
  /// <summary>
  /// Returns the shared instance whose tag is 1.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  public static global::Melronor.Export.Abstractions.PdfPaper A4Portrait
  {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
    get => _unique_A4Portrait;
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  public bool IsA4Portrait
  {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    get => Tag == 1;
  }
  /// <summary>
  /// Returns the shared instance whose tag is 2.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  public static global::Melronor.Export.Abstractions.PdfPaper A3Landscape
  {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
    get => _unique_A3Landscape;
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  public bool IsA3Landscape
  {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    get => Tag == 2;
  }
  /// <summary>
  /// Returns the shared instance whose tag is 3.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  public static global::Melronor.Export.Abstractions.PdfPaper A1Landscape
  {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)]
    get => _unique_A1Landscape;
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  public bool IsA1Landscape
  {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    get => Tag == 3;
  }

  /// <summary>
  /// Public view of _tag, for code that switches on the case number instead of testing the Is…
  /// properties one by one.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  public int Tag
  {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    get => _tag;
  }

  /// <summary>
  /// The DebuggerDisplay attribute on the class calls this method, and nq shows its result without
  /// quotes. The method and ToString below both format the value with F# structured printing, which
  /// renders a union value by its case name.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.SpecialName]
  internal object __DebugDisplay() => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.Abstractions.PdfPaper, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.Abstractions.PdfPaper, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
  /// <internalonly />
  public override string ToString() => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.Abstractions.PdfPaper, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.Abstractions.PdfPaper, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Export.Abstractions.PdfPaper>("%+A")).Invoke(this);
  /// <internalonly />
  public int CompareTo(PdfPaper obj)
  {
    // Orders values by tag, so the order follows the case numbers. A null argument gives 1, which
    // places null before any value.
    if (this is not null)
    {
      // The result is the difference of the tags, so only its sign matters. For example,
      // A4Portrait (1) against A1Landscape (3) gives 1 - 3 = -2, so A4Portrait sorts first.
      return obj is not null
        ? (_tag == obj._tag ? 0 : _tag - obj._tag)
        : 1;
    }
    else
    {
      // Returns 0 when both sides are null and -1 when only this side is, which matches the null
      // rule above.
      return obj is not null ? -1 : 0;
    }
  }

  /// <internalonly />
  public int CompareTo(object obj) => CompareTo((PdfPaper)obj);
  /// <internalonly />
  public int CompareTo(
    object obj,
    global::System.Collections.IComparer comp)
  {
    // The cast throws InvalidCastException when obj is not a PdfPaper. The comparer passed in is
    // never used, so the result matches CompareTo(PdfPaper).
    PdfPaper pdfPaper = (PdfPaper)obj;
    if (this is not null)
    {
      // Uses the same tag-difference rule as the typed overload. For example, A3Landscape (2)
      // against A4Landscape (0) gives 2.
      return (PdfPaper)obj is not null
        ? (_tag == pdfPaper._tag ? 0 : _tag - pdfPaper._tag)
        : 1;
    }
    else
    {
      return (PdfPaper)obj is not null ? -1 : 0;
    }
  }

  /// <internalonly />
  public int GetHashCode(global::System.Collections.IEqualityComparer comp) => this is not null ? _tag : 0;
  /// <internalonly />
  public sealed override int GetHashCode() => GetHashCode(comp: global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
  /// <internalonly />
  public bool Equals(PdfPaper obj, global::System.Collections.IEqualityComparer comp) => this is not null ? obj is not null && _tag == obj._tag : obj is null;
  /// <internalonly />
  public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) => obj is PdfPaper pdfPaper && Equals(pdfPaper, comp);
  /// <internalonly />
  public bool Equals(PdfPaper obj) => this is not null ? obj is not null && _tag == obj._tag : obj is null;
  /// <internalonly />
  public sealed override bool Equals(object obj) => obj is PdfPaper pdfPaper && Equals(pdfPaper);

  /// <summary>
  /// The four static fields are set when the type is initialised, and the case properties return
  /// them. Equals(object) gives false for null and for any object that is not a PdfPaper.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly global::Melronor.Export.Abstractions.PdfPaper _unique_A4Landscape = new global::Melronor.Export.Abstractions.PdfPaper(_tag: 0);
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly global::Melronor.Export.Abstractions.PdfPaper _unique_A4Portrait = new global::Melronor.Export.Abstractions.PdfPaper(_tag: 1);
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly global::Melronor.Export.Abstractions.PdfPaper _unique_A3Landscape = new global::Melronor.Export.Abstractions.PdfPaper(_tag: 2);
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly global::Melronor.Export.Abstractions.PdfPaper _unique_A1Landscape = new global::Melronor.Export.Abstractions.PdfPaper(_tag: 3);
}

/// <summary>
/// A font choice with two cases. It has the same shape as PdfPaper: a tag, a shared instance for
/// each case, and equality and ordering by tag.
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
[global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
[global::System.Serializable]
public sealed class PdfFontPolicy : global::System.IEquatable<PdfFontPolicy>, global::System.Collections.IStructuralEquatable, global::System.IComparable<PdfFontPolicy>, global::System.IComparable, global::System.Collections.IStructuralComparable
{
  /// <summary>
  /// The only state an instance holds. Tag 0 is SystemThenEmbedded and 1 is EmbeddedOnly.
  /// GetHashCode returns this value, and Equals compares it.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal readonly int _tag;

  /// <summary>
  /// Internal, so outside this assembly the two static properties are the only way to get an
  /// instance. The DynamicDependency attribute keeps the type's fields, properties and nested types
  /// when trimming.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.PdfFontPolicy))]
  internal PdfFontPolicy(int _tag) : base() => this._tag = _tag;

  /// <summary>
  /// Returns the shared tag-0 instance stored in the static field below.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  public static global::Melronor.Export.Abstractions.PdfFontPolicy SystemThenEmbedded
  {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
    get => _unique_SystemThenEmbedded;
  }
  /// <summary>
  /// True for any instance whose tag is 0, whichever object it is.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  public bool IsSystemThenEmbedded
  {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    get => Tag == 0;
  }
  /// <summary>
  /// Returns the shared tag-1 instance.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  public static global::Melronor.Export.Abstractions.PdfFontPolicy EmbeddedOnly
  {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
    get => _unique_EmbeddedOnly;
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  public bool IsEmbeddedOnly
  {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    get => Tag == 1;
  }

  /// <summary>
  /// Public view of _tag, with values 0 and 1 as listed above.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  public int Tag
  {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    get => _tag;
  }

  /// <summary>
  /// Used by the class's DebuggerDisplay attribute. This method and ToString both print the case
  /// name through F# structured formatting.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.SpecialName]
  internal object __DebugDisplay() => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.Abstractions.PdfFontPolicy, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.Abstractions.PdfFontPolicy, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
  /// <internalonly />
  public override string ToString() => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.Abstractions.PdfFontPolicy, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.Abstractions.PdfFontPolicy, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Export.Abstractions.PdfFontPolicy>("%+A")).Invoke(this);
  /// <internalonly />
  public int CompareTo(PdfFontPolicy obj)
  {
    // Orders by tag difference. For example, EmbeddedOnly (1) against SystemThenEmbedded (0) gives
    // 1 - 0 = 1, and a null argument gives 1.
    if (this is not null)
    {
      return obj is not null
        ? (_tag == obj._tag ? 0 : _tag - obj._tag)
        : 1;
    }
    else
    {
      // Returns 0 when both sides are null and -1 otherwise, so null sorts first.
      return obj is not null ? -1 : 0;
    }
  }

  /// <internalonly />
  public int CompareTo(object obj) => CompareTo((PdfFontPolicy)obj);
  /// <internalonly />
  public int CompareTo(
    object obj,
    global::System.Collections.IComparer comp)
  {
    // The cast throws InvalidCastException when obj is another type. The comparer argument plays
    // no part in the result.
    PdfFontPolicy pdfFontPolicy = (PdfFontPolicy)obj;
    if (this is not null)
    {
      // Uses the same tag-difference rule as CompareTo(PdfFontPolicy).
      return (PdfFontPolicy)obj is not null
        ? (_tag == pdfFontPolicy._tag ? 0 : _tag - pdfFontPolicy._tag)
        : 1;
    }
    else
    {
      return (PdfFontPolicy)obj is not null ? -1 : 0;
    }
  }

  /// <internalonly />
  public int GetHashCode(global::System.Collections.IEqualityComparer comp) => this is not null ? _tag : 0;
  /// <internalonly />
  public sealed override int GetHashCode() => GetHashCode(comp: global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
  /// <internalonly />
  public bool Equals(PdfFontPolicy obj, global::System.Collections.IEqualityComparer comp) => this is not null ? obj is not null && _tag == obj._tag : obj is null;
  /// <internalonly />
  public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) => obj is PdfFontPolicy pdfFontPolicy && Equals(pdfFontPolicy, comp);
  /// <internalonly />
  public bool Equals(PdfFontPolicy obj) => this is not null ? obj is not null && _tag == obj._tag : obj is null;
  /// <internalonly />
  public sealed override bool Equals(object obj) => obj is PdfFontPolicy pdfFontPolicy && Equals(pdfFontPolicy);

  /// <summary>
  /// The two shared instances are created when the type is initialised. Equals(object) returns
  /// false for null and for objects of other types.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly global::Melronor.Export.Abstractions.PdfFontPolicy _unique_SystemThenEmbedded = new global::Melronor.Export.Abstractions.PdfFontPolicy(_tag: 0);
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly global::Melronor.Export.Abstractions.PdfFontPolicy _unique_EmbeddedOnly = new global::Melronor.Export.Abstractions.PdfFontPolicy(_tag: 1);
}
