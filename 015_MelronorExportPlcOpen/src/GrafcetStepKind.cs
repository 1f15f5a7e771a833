/*
 * Represents the six kinds of GRAFCET step the export distinguishes, as a class hierarchy keyed by
 * an integer tag. The four kinds without data are shared singletons returned by static properties.
 * Enclosing and macro steps are subclasses built by NewEnclosingStep and NewMacroStep; they carry
 * a list of chart ids or a single chart id. Equality, hashing and ordering compare tags first and
 * look at the payload only when both tags match. Code turns the tag into the step type name
 * written to the output.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen
{
  /// <summary>
  /// GrafcetStepKind: a 6-case sum type, mirroring the F# type. The
  /// <c>Code</c> member gives the step type name used by this export.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [CompilationMapping(SourceConstructFlags.SumType)]
  public class GrafcetStepKind : IEquatable<GrafcetStepKind>, IStructuralEquatable, IComparable<GrafcetStepKind>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// Case discriminator: 0 normal, 1 initial, 2 enclosing, 3 macro, 4 macro entry, 5 macro exit.
    /// Every comparison, hash and the Code switch read it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    /// <summary>
    /// One shared instance per data-free case, so NormalStep returns the same object on each
    /// access. Tags 2 and 3 get no singleton because each of their values holds its own payload.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly GrafcetStepKind _unique_NormalStep = new GrafcetStepKind(0);
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly GrafcetStepKind _unique_InitialStep = new GrafcetStepKind(1);
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly GrafcetStepKind _unique_MacroEntryStep = new GrafcetStepKind(4);
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly GrafcetStepKind _unique_MacroExitStep = new GrafcetStepKind(5);

    /// <summary>
    /// Only stores the tag. The subclasses pass 2 or 3 through base(...), and the singletons above
    /// pass the other four values.
    /// </summary>
    [DebuggerNonUserCode]
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
      | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes
      | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetStepKind))]
    internal GrafcetStepKind(int _tag) { this._tag = _tag; }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static GrafcetStepKind NormalStep { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] [DebuggerNonUserCode] get { return _unique_NormalStep; } }

    /// <summary>
    /// Each IsX property only checks Tag, so it gives the same answer for the singleton and for any
    /// other instance built with that tag.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsNormalStep { [DebuggerNonUserCode] get { return this.Tag == 0; } }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static GrafcetStepKind InitialStep { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] [DebuggerNonUserCode] get { return _unique_InitialStep; } }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsInitialStep { [DebuggerNonUserCode] get { return this.Tag == 1; } }

    /// <summary>
    /// Allocates a new EnclosingStep on each call and stores the list as given, with no null check.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
    [DebuggerNonUserCode]
    public static GrafcetStepKind NewEnclosingStep(FSharpList<string> _enclosedChartIds) { return new GrafcetStepKind.EnclosingStep(_enclosedChartIds); }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsEnclosingStep { [DebuggerNonUserCode] get { return this.Tag == 2; } }

    /// <summary>
    /// Allocates a new MacroStep on each call, so two macro steps for the same chart are distinct
    /// objects that still compare equal.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
    [DebuggerNonUserCode]
    public static GrafcetStepKind NewMacroStep(string _expansionChartId) { return new GrafcetStepKind.MacroStep(_expansionChartId); }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsMacroStep { [DebuggerNonUserCode] get { return this.Tag == 3; } }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static GrafcetStepKind MacroEntryStep { [CompilationMapping(SourceConstructFlags.UnionCase, 4)] [DebuggerNonUserCode] get { return _unique_MacroEntryStep; } }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsMacroEntryStep { [DebuggerNonUserCode] get { return this.Tag == 4; } }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static GrafcetStepKind MacroExitStep { [CompilationMapping(SourceConstructFlags.UnionCase, 5)] [DebuggerNonUserCode] get { return _unique_MacroExitStep; } }

    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsMacroExitStep { [DebuggerNonUserCode] get { return this.Tag == 5; } }

    /// <summary>
    /// Public view of _tag, read by every IsX property and by Code.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag { [DebuggerNonUserCode] get { return _tag; } }

    [SpecialName]
    [DebuggerNonUserCode]
    internal object __DebugDisplay()
    {
      // Builds the text the debugger shows for this value through F# structured formatting, so
      // payload cases show their chart ids.
      return ExtraTopLevelOperators.PrintFormatToString(
        new PrintfFormat<FSharpFunc<GrafcetStepKind, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    public override string ToString()
    {
      // Formats the whole value with F#'s %+A printer, including the case name and any payload.
      return ExtraTopLevelOperators.PrintFormatToString(
        new PrintfFormat<FSharpFunc<GrafcetStepKind, string>, Unit, string, string, GrafcetStepKind>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by tag first, so kinds sort in tag order whatever their payload: InitialStep against
    /// MacroExitStep gives 1 - 5 = -4. Only when tags match is the payload compared. Chart id lists
    /// are compared element by element with F#'s generic comparer, macro chart ids are compared
    /// ordinally, and data-free kinds return 0.
    /// </summary>
    public int CompareTo(GrafcetStepKind obj)
    {
      if (this != null) {
        if (obj != null) {
          var tag = this._tag;
          var otherTag = obj._tag;
          return tag == otherTag ? this.Tag switch {
              2 => ((EnclosingStep)(object)this)._enclosedChartIds.CompareTo(((EnclosingStep)(object)obj)._enclosedChartIds,
                      LanguagePrimitives.GenericComparer),
              3 => StringComparer.Ordinal.Compare(((MacroStep)(object)this)._expansionChartId, ((MacroStep)(object)obj)._expansionChartId),
              _ => 0,
            } : tag - otherTag;
        }
        // A non-null value sorts after null.
        return 1;
      } else {
        return obj != null ? -1 : 0;
      }
    }

    /// <summary>
    /// The cast throws InvalidCastException when obj is another type, whereas Equals(object)
    /// returns false in that case.
    /// </summary>
    public int CompareTo(object obj) { return this.CompareTo(((GrafcetStepKind)obj)); }

    /// <summary>
    /// Same ordering as CompareTo(GrafcetStepKind), except that the supplied comparer is used for
    /// the list elements of enclosing steps. Macro chart ids are still compared ordinally, and comp
    /// is ignored for them.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      var target = ((GrafcetStepKind)(obj));
      if (this != null) {
        if ((GrafcetStepKind)(obj) != null) {
          var tag = this._tag;
          var otherTag = target._tag;
          return tag == otherTag ? this.Tag switch {
              2 => ((EnclosingStep)(object)this)._enclosedChartIds.CompareTo(((EnclosingStep)(object)target)._enclosedChartIds, comp),
              3 => StringComparer.Ordinal.Compare(((MacroStep)(object)this)._expansionChartId, ((MacroStep)(object)target)._expansionChartId),
              _ => 0,
            } : tag - otherTag;
        }
        return 1;
      } else {
        return (GrafcetStepKind)(obj) != null ? -1 : 0;
      }
    }

    /// <summary>
    /// Data-free cases hash to their tag, so InitialStep hashes to 1. For tag 2, the seed adds (2
    /// &lt;&lt; 6) + (2 &gt;&gt; 2) = 128 to the list hash plus the fixed constant. For tag 3, the
    /// seed contributes 192, and a null chart id counts as 0. The string hash does not use comp.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null) {
        int hash = 0;
        switch (this.Tag) {
          case 2:
            {
              var x = (EnclosingStep)(object)this;
              hash = 2;
              hash = -1640531527 + (x._enclosedChartIds.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            }
            break;
          case 3:
            {
              var x = (MacroStep)(object)this;
              hash = 3;
              hash = -1640531527 + ((((x._expansionChartId == null) ? 0 : x._expansionChartId.GetHashCode())) + ((hash << 6) + (hash >> 2)));
            }
            break;
          default:
            return this._tag;
        }
        return hash;
      }
      return 0;
    }

    /// <summary>
    /// Routes through the F# generic equality comparer so that the hash agrees with Equals(object)
    /// for list payloads.
    /// </summary>
    public sealed override int GetHashCode() { return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer); }

    /// <summary>
    /// Structural equality that applies a caller-supplied comparer to the list elements. In both
    /// overloads, the macro chart id is compared with string.Equals, which is ordinal.
    /// </summary>
    public bool Equals(GrafcetStepKind obj, IEqualityComparer comp)
    {
      if (this != null) {
        if (obj != null) {
          var tag = this._tag;
          var otherTag = obj._tag;
          return (tag == otherTag) && this.Tag switch {
            2 => ((EnclosingStep)(object)this)._enclosedChartIds.Equals(((EnclosingStep)(object)obj)._enclosedChartIds, comp),
            3 => string.Equals(((MacroStep)(object)this)._expansionChartId, ((MacroStep)(object)obj)._expansionChartId),
            _ => true,
          };
        }
        return false;
      } else {
        return obj == null;
      }
    }

    /// <summary>
    /// Any argument that is not a GrafcetStepKind, including null, compares unequal.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      var target = obj as GrafcetStepKind;
      return target != null ? this.Equals(target, comp) : false;
    }

    /// <summary>
    /// Mirror of the F# <c>code</c> member: returns the PLCopen step type
    /// name of this step kind.
    /// </summary>
    public string Code
    {
      get {
        // Tag 0, and any value not listed here, falls to the default NORMAL_STEP arm.
        return this.Tag switch {
          1 => "INITIAL_STEP",
          2 => "ENCLOSING_STEP",
          3 => "MACRO_STEP",
          4 => "MACRO_ENTRY_STEP",
          5 => "MACRO_EXIT_STEP",
          _ => "NORMAL_STEP",
        };
      }
    }

    /// <summary>
    /// Tags must match first. Enclosing steps then compare their chart id lists with F# structural
    /// equality, so two separately built lists holding the same ids in the same order are equal.
    /// </summary>
    public bool Equals(GrafcetStepKind obj)
    {
      if (this != null) {
        if (obj != null) {
          var tag = this._tag;
          var otherTag = obj._tag;
          return (tag == otherTag) && this.Tag switch {
            2 => LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(((EnclosingStep)(object)this)._enclosedChartIds,
              ((EnclosingStep)(object)obj)._enclosedChartIds),
            3 => string.Equals(((MacroStep)(object)this)._expansionChartId, ((MacroStep)(object)obj)._expansionChartId),
            _ => true,
          };
        }
        return false;
      } else {
        return obj == null;
      }
    }

    public sealed override bool Equals(object obj)
    {
      var target = obj as GrafcetStepKind;
      // Returns false for null or any other type instead of throwing, so this override can be used
      // with mixed collections.
      return target != null ? this.Equals(target) : false;
    }

    /// <summary>
    /// Enclosing step: carries the ids of the charts it encloses.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(GrafcetStepKind.EnclosingStepDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class EnclosingStep : GrafcetStepKind
    {
      /// <summary>
      /// Chart ids held by this enclosing step, in the order given to NewEnclosingStep. That order
      /// matters for both equality and ordering.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpList<string> _enclosedChartIds;

      /// <summary>
      /// Fixes the tag to 2, which tells the base class switches to cast to EnclosingStep.
      /// </summary>
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
        | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetStepKind))]
      internal EnclosingStep(FSharpList<string> _enclosedChartIds) : base(2) { this._enclosedChartIds = _enclosedChartIds; }

      /// <summary>
      /// Public read-only access to the chart id list. It returns the stored list itself.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
      [DebuggerNonUserCode]
      public FSharpList<string> enclosedChartIds { [DebuggerNonUserCode] get { return this._enclosedChartIds; } }
    }

    /// <summary>
    /// Macro step: carries the id of the single chart it expands to, under tag 3.
    /// </summary>
    [Serializable]
    [SpecialName]
    [DebuggerTypeProxy(typeof(GrafcetStepKind.MacroStepDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class MacroStep : GrafcetStepKind
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly string _expansionChartId;

      /// <summary>
      /// Fixes the tag to 3, which tells the base class switches to cast to MacroStep and compare
      /// _expansionChartId.
      /// </summary>
      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
        | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetStepKind))]
      internal MacroStep(string _expansionChartId) : base(3) { this._expansionChartId = _expansionChartId; }

      [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
      [DebuggerNonUserCode]
      public string expansionChartId { [DebuggerNonUserCode] get { return this._expansionChartId; } }
    }

    /// <summary>
    /// Debugger proxy named by EnclosingStep's DebuggerTypeProxy. It exposes the list held in the
    /// hidden field so that it appears in watch windows.
    /// </summary>
    [SpecialName]
    internal class EnclosingStepDebugView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal GrafcetStepKind.EnclosingStep _obj;

      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
        | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetStepKind))]
      public EnclosingStepDebugView(GrafcetStepKind.EnclosingStep obj) { _obj = obj; }

      [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
      [DebuggerNonUserCode]
      public FSharpList<string> enclosedChartIds { [DebuggerNonUserCode] get { return _obj._enclosedChartIds; } }
    }

    /// <summary>
    /// Debugger proxy for MacroStep. It shows the hidden _expansionChartId as a visible property
    /// while inspecting a value.
    /// </summary>
    [SpecialName]
    internal class MacroStepDebugView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal GrafcetStepKind.MacroStep _obj;

      [DebuggerNonUserCode]
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
        | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetStepKind))]
      public MacroStepDebugView(GrafcetStepKind.MacroStep obj) { _obj = obj; }

      [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
      [DebuggerNonUserCode]
      public string expansionChartId { [DebuggerNonUserCode] get { return _obj._expansionChartId; } }
    }
  }
}
