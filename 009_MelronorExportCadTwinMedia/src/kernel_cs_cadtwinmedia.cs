/*
 * Defines four record types used in scene export: an axis-aligned box built from two SceneVector3
 * corners, a per-scene ledger, a sheet scale, and a set of six work I/O strings. Each type keeps
 * its data in internal fields, exposes them through get-only properties, and implements value
 * equality, hashing and ordering. The object-typed overloads cast or type-test their argument and
 * then forward to the typed ones, while the comparer-taking overloads back F# structural
 * comparison. SceneAabb and SheetScale compare their fields in order themselves. SceneLedger and
 * WorkIoFacts hand most of that work to App.Lookup.SceneOrdering, so their results depend on that
 * helper.
 */
#pragma warning disable CS8981
#pragma warning disable CS1199
#pragma warning disable CS0042
#pragma warning disable FS3370

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using App.Lookup;

namespace Melronor.Export.CadTwinMedia
{
  /// <summary>
  /// The constructor stores the corners exactly as passed and neither reorders nor checks them, so
  /// callers must supply Min and Max in the order they mean; ordering, equality and hashing all use
  /// the corners as given.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.RecordType)]
  [Serializable]
  public sealed class SceneAabb : IEquatable<SceneAabb>, IStructuralEquatable, IComparable<SceneAabb>, System.IComparable, IStructuralComparable
  {
    /// <summary>
    /// The comparison, hashing and equality methods read these backing fields directly on both
    /// instances, not through the Min and Max properties.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal SceneVector3 MinCorner;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal SceneVector3 MaxCorner;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public SceneVector3 Min
    {
      [DebuggerNonUserCode]
      get
      {
        return MinCorner;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public SceneVector3 Max
    {
      [DebuggerNonUserCode]
      get
      {
        return MaxCorner;
      }
    }

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SceneAabb))]
    public SceneAabb(SceneVector3 min, SceneVector3 max)
    {
      MinCorner = min;
      MaxCorner = max;
    }

    public override string ToString()
    {
      // The F# "%+A" structured format prints the record with its field names and nested values,
      // so the text follows the field layout rather than any custom wording.
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SceneAabb, string>>(new PrintfFormat<FSharpFunc<SceneAabb, string>, Unit, string, string, SceneAabb>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders lexicographically, with Min deciding first and Max consulted only when the Min
    /// corners tie. A null argument sorts before any instance, so a non-null box compared with null
    /// returns 1.
    /// </summary>
    public int CompareTo(SceneAabb? obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int num;
          // The F# generic comparer makes the corner comparison follow F# structural rules for the
          // vector's fields.
          IComparer genericComparer = LanguagePrimitives.GenericComparer;
          SceneVector3 sceneVector = MinCorner;
          SceneVector3 other = obj.MinCorner;
          num = sceneVector.CompareTo(other, genericComparer);
          // Any non-zero result from the Min corners is final, so the Max corners are compared
          // only on a tie.
          if (num < 0)
          {
            return num;
          }
          if (num > 0)
          {
            return num;
          }
          genericComparer = LanguagePrimitives.GenericComparer;
          sceneVector = MaxCorner;
          other = obj.MaxCorner;
          return sceneVector.CompareTo(other, genericComparer);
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
    /// This is a hard cast, so an argument of another type throws InvalidCastException instead of
    /// returning a result; a null argument passes the cast and yields 1.
    /// </summary>
    public int CompareTo(object? obj)
    {
      return CompareTo((SceneAabb)obj);
    }

    /// <summary>
    /// Follows the same Min-then-Max order as the typed overload but passes the caller's comparer
    /// to both corner comparisons, so a custom comparer governs how the vectors are ordered.
    /// </summary>
    public int CompareTo(object? obj, IComparer comp)
    {
      SceneAabb other = (SceneAabb)obj;
      if (this != null)
      {
        if ((SceneAabb)obj != null)
        {
          int num;
          SceneVector3 sceneVector = MinCorner;
          SceneVector3 other2 = other.MinCorner;
          num = sceneVector.CompareTo(other2, comp);
          if (num < 0)
          {
            return num;
          }
          if (num > 0)
          {
            return num;
          }
          sceneVector = MaxCorner;
          other2 = other.MaxCorner;
          return sceneVector.CompareTo(other2, comp);
        }
        return 1;
      }
      if ((SceneAabb)obj != null)
      {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// Folds Max first and then Min into one value, with the caller's comparer passed to each
    /// vector hash. Each step computes the constant plus the field hash plus (num &lt;&lt; 6) plus
    /// (num &gt;&gt; 2). Starting from num = 0, the first step reduces to the constant plus the
    /// hash of Max, because both shifts of 0 are 0. Swapping the two corners usually changes the
    /// result, and arithmetic wraps on overflow under C#'s default unchecked context.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        int num = 0;
        num = -1640531527 + (MaxCorner.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        return -1640531527 + (MinCorner.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      }
      return 0;
    }

    public sealed override int GetHashCode()
    {
      // Uses the F# generic equality comparer, which keeps the parameterless hash consistent with
      // the structural Equals path.
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Short-circuits: the Max corners are tested only if the Min corners are equal under the given
    /// comparer.
    /// </summary>
    public bool Equals(SceneAabb? obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          SceneVector3 sceneVector = MinCorner;
          SceneVector3 other = obj.MinCorner;
          if (sceneVector.Equals(other, comp))
          {
            sceneVector = MaxCorner;
            other = obj.MaxCorner;
            return sceneVector.Equals(other, comp);
          }
          return false;
        }
        return false;
      }
      return !(obj != null);
    }

    /// <summary>
    /// The "as" test makes null or any other type return false rather than throw, unlike
    /// CompareTo(object).
    /// </summary>
    public bool Equals(object? obj, IEqualityComparer comp)
    {
      SceneAabb sceneAabb = this;
      SceneAabb sceneAabb2 = obj as SceneAabb;
      if (sceneAabb2 != null)
      {
        return sceneAabb.Equals(sceneAabb2, comp);
      }
      return false;
    }

    /// <summary>
    /// Compares the corners with each vector's own typed Equals, without an external comparer, in
    /// the order Min then Max.
    /// </summary>
    public bool Equals(SceneAabb? obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (MinCorner.Equals(obj.MinCorner))
          {
            return MaxCorner.Equals(obj.MaxCorner);
          }
          return false;
        }
        return false;
      }
      return !(obj != null);
    }

    /// <summary>
    /// A non-SceneAabb argument or null returns false; otherwise the call goes to the typed Equals.
    /// </summary>
    public sealed override bool Equals(object? obj)
    {
      SceneAabb sceneAabb = obj as SceneAabb;
      if (sceneAabb != null)
      {
        return Equals(sceneAabb);
      }
      return false;
    }
  }

  /// <summary>
  /// Record for one exported scene. Option-typed fields stay None when a value was not produced,
  /// and ordering, hashing and equality are delegated to SceneOrdering, so changes
  /// to field sets must be mirrored there.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.RecordType)]
  [Serializable]
  public sealed class SceneLedger : IEquatable<SceneLedger>, IStructuralEquatable, IComparable<SceneLedger>, System.IComparable, IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string SceneIdValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string CoordinateProfileValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string ModeValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<SceneInstance> InstancesValue;

    /// <summary>
    /// In .NET terms an F# None option is the null reference, so code reading the option-typed
    /// properties should test IsSome or use pattern matching before taking Value.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<SceneAabb> PlacedAabbValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> PhysicalAssetIdsValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<double> PhysicalMassKgValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<int> PhysicalAnchorBoltsValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> DiagnosticsValue;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string SceneId
    {
      [DebuggerNonUserCode]
      get
      {
        return SceneIdValue;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string CoordinateProfile
    {
      [DebuggerNonUserCode]
      get
      {
        return CoordinateProfileValue;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string Mode
    {
      [DebuggerNonUserCode]
      get
      {
        return ModeValue;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public FSharpList<SceneInstance> Instances
    {
      [DebuggerNonUserCode]
      get
      {
        return InstancesValue;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FSharpOption<SceneAabb> PlacedAabbOpt
    {
      [DebuggerNonUserCode]
      get
      {
        return PlacedAabbValue;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public FSharpList<string> PhysicalAssetIds
    {
      [DebuggerNonUserCode]
      get
      {
        return PhysicalAssetIdsValue;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public FSharpOption<double> PhysicalMassKgOpt
    {
      [DebuggerNonUserCode]
      get
      {
        return PhysicalMassKgValue;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public FSharpOption<int> PhysicalAnchorBoltsOpt
    {
      [DebuggerNonUserCode]
      get
      {
        return PhysicalAnchorBoltsValue;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public FSharpList<string> Diagnostics
    {
      [DebuggerNonUserCode]
      get
      {
        return DiagnosticsValue;
      }
    }

    /// <summary>
    /// Stores every argument reference as passed, with no validation. The lists and options are
    /// shared with the caller, and F# lists and options cannot be changed after creation.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SceneLedger))]
    public SceneLedger(string sceneId, string coordinateProfile, string mode, FSharpList<SceneInstance> instances, FSharpOption<SceneAabb> placedAabbOpt, FSharpList<string> physicalAssetIds, FSharpOption<double> physicalMassKgOpt, FSharpOption<int> physicalAnchorBoltsOpt, FSharpList<string> diagnostics)
    {
      SceneIdValue = sceneId;
      CoordinateProfileValue = coordinateProfile;
      ModeValue = mode;
      InstancesValue = instances;
      PlacedAabbValue = placedAabbOpt;
      PhysicalAssetIdsValue = physicalAssetIds;
      PhysicalMassKgValue = physicalMassKgOpt;
      PhysicalAnchorBoltsValue = physicalAnchorBoltsOpt;
      DiagnosticsValue = diagnostics;
    }

    public override string ToString()
    {
      // Prints with the F# "%+A" structured format, so all nine fields, including the lists and
      // options, appear in the text.
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SceneLedger, string>>(new PrintfFormat<FSharpFunc<SceneLedger, string>, Unit, string, string, SceneLedger>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Handles null here, so a non-null ledger sorts after null. A pair of non-null ledgers is
    /// ordered by whatever SceneOrdering.CompareLedgerByStrings returns.
    /// </summary>
    public int CompareTo(SceneLedger? obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          return App.Lookup.SceneOrdering.CompareLedgerByStrings(this, obj, null);
        }
        return 1;
      }
      if (obj != null)
      {
        return -1;
      }
      return 0;
    }

    public int CompareTo(object? obj)
    {
      return CompareTo((SceneLedger)obj);
    }

    /// <summary>
    /// The cast runs first, so an argument of another type throws before any comparison. When this
    /// instance is non-null, both the raw obj and the cast value go to CompareLedgerBoxed, even
    /// when obj is null, so that helper decides how the null case is handled.
    /// </summary>
    public int CompareTo(object? obj, IComparer comp)
    {
      SceneLedger other = (SceneLedger)obj;
      if (this != null)
      {
        return App.Lookup.SceneOrdering.CompareLedgerBoxed(comp, this, obj, other, null);
      }
      if ((SceneLedger)obj != null)
      {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// Hands the caller's comparer to SceneOrdering.HashLedgerWith, so the hash depends on that
    /// helper and on the comparer passed in.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        return App.Lookup.SceneOrdering.HashLedgerWith(comp, this, null);
      }
      return 0;
    }

    public sealed override int GetHashCode()
    {
      // Uses the F# generic equality comparer, matching the path that structural equality takes.
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Compares SceneId first with static string.Equals, which is ordinal and treats two nulls as
    /// equal. Ledgers with different ids return false without calling the helper; matching ids go
    /// to EqualsLedgerWith together with the comparer.
    /// </summary>
    public bool Equals(SceneLedger? obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(SceneIdValue, obj.SceneIdValue))
          {
            return App.Lookup.SceneOrdering.EqualsLedgerWith(this, obj, comp, null);
          }
          return false;
        }
        return false;
      }
      return !(obj != null);
    }

    public bool Equals(object? obj, IEqualityComparer comp)
    {
      SceneLedger sceneLedger = this;
      SceneLedger sceneLedger2 = obj as SceneLedger;
      if (sceneLedger2 != null)
      {
        return sceneLedger.Equals(sceneLedger2, comp);
      }
      return false;
    }

    public bool Equals(SceneLedger? obj)
    {
      if (this != null)
      {
        // Passes obj straight to SceneOrdering.EqualsLedger, even when it is null, so that helper
        // decides the result for a null argument.
        return App.Lookup.SceneOrdering.EqualsLedger(this, obj, null);
      }
      return !(obj != null);
    }

    public sealed override bool Equals(object? obj)
    {
      // The "as" test returns false for null or for another type; only a SceneLedger reaches the
      // typed Equals.
      SceneLedger sceneLedger = obj as SceneLedger;
      if (sceneLedger != null)
      {
        return Equals(sceneLedger);
      }
      return false;
    }
  }

  /// <summary>
  /// Pairs an integer denominator with a label. Ordering, equality and hashing all use the
  /// denominator first and then the label.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.RecordType)]
  [Serializable]
  public sealed class SheetScale : IEquatable<SheetScale>, IStructuralEquatable, IComparable<SheetScale>, System.IComparable, IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int DenominatorValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string LabelText;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public int Denominator
    {
      [DebuggerNonUserCode]
      get
      {
        return DenominatorValue;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Label
    {
      [DebuggerNonUserCode]
      get
      {
        return LabelText;
      }
    }

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SheetScale))]
    public SheetScale(int denominator, string label)
    {
      DenominatorValue = denominator;
      LabelText = label;
    }

    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SheetScale, string>>(new PrintfFormat<FSharpFunc<SheetScale, string>, Unit, string, string, SheetScale>("%+A")).Invoke(this);
    }

    public int CompareTo(SheetScale? obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int num;
          int num2 = DenominatorValue;
          int num3 = obj.DenominatorValue;
          // Subtracting the two comparison flags yields only -1, 0 or 1, which avoids the overflow
          // that num2 - num3 could hit, for example with int.MaxValue - (-1). Comparing 50 with
          // 100 gives 0 - 1 = -1, and comparing 100 with 50 gives 1 - 0 = 1.
          num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
          if (num < 0)
          {
            return num;
          }
          if (num > 0)
          {
            return num;
          }
          // The labels decide only on a denominator tie. Ordinal comparison works by UTF-16 code
          // unit, so "A" (65) sorts before "a" (97), and a null label sorts before any non-null
          // label.
          return string.CompareOrdinal(LabelText, obj.LabelText);
        }
        return 1;
      }
      if (obj != null)
      {
        return -1;
      }
      return 0;
    }

    public int CompareTo(object? obj)
    {
      // The hard cast throws InvalidCastException for another type; null passes through and yields
      // 1.
      return CompareTo((SheetScale)obj);
    }

    /// <summary>
    /// Uses the same denominator-then-ordinal-label order as the typed overload.
    /// </summary>
    public int CompareTo(object? obj, IComparer comp)
    {
      SheetScale sheetScale = (SheetScale)obj;
      if (this != null)
      {
        if ((SheetScale)obj != null)
        {
          int num;
          int num2 = DenominatorValue;
          int num3 = sheetScale.DenominatorValue;
          num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
          if (num < 0)
          {
            return num;
          }
          if (num > 0)
          {
            return num;
          }
          return string.CompareOrdinal(LabelText, sheetScale.LabelText);
        }
        return 1;
      }
      if ((SheetScale)obj != null)
      {
        return -1;
      }
      return 0;
    }

    /// <summary>
    /// Folds Label first and then Denominator. A null label contributes 0. Tracing from num = 0,
    /// the first step gives num = the constant + hash(label), because both shifts are 0. The second
    /// step returns the constant + Denominator + (num &lt;&lt; 6) + (num &gt;&gt; 2), and
    /// arithmetic wraps on overflow.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        int num = 0;
        int num2 = -1640531527;
        string text = LabelText;
        int hashCode;
        if (text == null)
        {
          hashCode = 0;
        }
        else
        {
          object obj = text;
          // The label's hash comes from string's own GetHashCode.
          hashCode = ((object)obj).GetHashCode();
        }
        num = num2 + (hashCode + ((num << 6) + (num >> 2)));
        return -1640531527 + (DenominatorValue + ((num << 6) + (num >> 2)));
      }
      return 0;
    }

    public sealed override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(SheetScale? obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          // Tests the integer denominator before the label. Labels compare with ordinal
          // string.Equals, so two null labels count as equal but differing case does not.
          if (DenominatorValue == obj.DenominatorValue)
          {
            return string.Equals(LabelText, obj.LabelText);
          }
          return false;
        }
        return false;
      }
      return !(obj != null);
    }

    public bool Equals(object? obj, IEqualityComparer comp)
    {
      // The "as" test returns false for null or for another type instead of throwing.
      SheetScale sheetScale = this;
      SheetScale sheetScale2 = obj as SheetScale;
      if (sheetScale2 != null)
      {
        return sheetScale.Equals(sheetScale2, comp);
      }
      return false;
    }

    /// <summary>
    /// Uses the same denominator-then-label test as the comparer overload, which makes both
    /// equality paths agree.
    /// </summary>
    public bool Equals(SheetScale? obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (DenominatorValue == obj.DenominatorValue)
          {
            return string.Equals(LabelText, obj.LabelText);
          }
          return false;
        }
        return false;
      }
      return !(obj != null);
    }

    public sealed override bool Equals(object? obj)
    {
      // Forwards only SheetScale arguments; anything else returns false.
      SheetScale sheetScale = obj as SheetScale;
      if (sheetScale != null)
      {
        return Equals(sheetScale);
      }
      return false;
    }
  }

  /// <summary>
  /// Holds six strings describing a sensor input and an actuator output, the basis for each, and a
  /// core symbol for each. Every field takes part in equality.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.RecordType)]
  [Serializable]
  public sealed class WorkIoFacts : IEquatable<WorkIoFacts>, IStructuralEquatable, IComparable<WorkIoFacts>, System.IComparable, IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string SensorInputValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string ActuatorOutputValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string SensorBasisValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string ActuatorBasisValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string CoreSensorSymbolValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string CoreActuatorSymbolValue;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string SensorInput
    {
      [DebuggerNonUserCode]
      get
      {
        return SensorInputValue;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string ActuatorOutput
    {
      [DebuggerNonUserCode]
      get
      {
        return ActuatorOutputValue;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string SensorBasis
    {
      [DebuggerNonUserCode]
      get
      {
        return SensorBasisValue;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string ActuatorBasis
    {
      [DebuggerNonUserCode]
      get
      {
        return ActuatorBasisValue;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string CoreSensorSymbol
    {
      [DebuggerNonUserCode]
      get
      {
        return CoreSensorSymbolValue;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public string CoreActuatorSymbol
    {
      [DebuggerNonUserCode]
      get
      {
        return CoreActuatorSymbolValue;
      }
    }

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(WorkIoFacts))]
    public WorkIoFacts(string sensorInput, string actuatorOutput, string sensorBasis, string actuatorBasis, string coreSensorSymbol, string coreActuatorSymbol)
    {
      SensorInputValue = sensorInput;
      ActuatorOutputValue = actuatorOutput;
      SensorBasisValue = sensorBasis;
      ActuatorBasisValue = actuatorBasis;
      CoreSensorSymbolValue = coreSensorSymbol;
      CoreActuatorSymbolValue = coreActuatorSymbol;
    }

    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<WorkIoFacts, string>>(new PrintfFormat<FSharpFunc<WorkIoFacts, string>, Unit, string, string, WorkIoFacts>("%+A")).Invoke(this);
    }

    public int CompareTo(WorkIoFacts? obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int num;
          // SensorInput is compared ordinally here first. Only when it ties are the remaining
          // fields handed to SceneOrdering.
          num = string.CompareOrdinal(SensorInputValue, obj.SensorInputValue);
          if (num < 0)
          {
            return num;
          }
          if (num > 0)
          {
            return num;
          }
          // The tie on SensorInput is settled by SceneOrdering.CompareWorkIoFacts; a non-null pair
          // gets its ordering from that helper.
          return App.Lookup.SceneOrdering.CompareWorkIoFacts(this, obj, null);
        }
        return 1;
      }
      if (obj != null)
      {
        return -1;
      }
      return 0;
    }

    public int CompareTo(object? obj)
    {
      // The hard cast throws for another type; a null argument gives 1.
      return CompareTo((WorkIoFacts)obj);
    }

    public int CompareTo(object? obj, IComparer comp)
    {
      WorkIoFacts workIoFacts = (WorkIoFacts)obj;
      if (this != null)
      {
        if ((WorkIoFacts)obj != null)
        {
          // Uses the same ordinal test on SensorInput first as the typed overload.
          int num = string.CompareOrdinal(SensorInputValue, workIoFacts.SensorInputValue);
          if (num < 0)
          {
            return num;
          }
          if (num > 0)
          {
            return num;
          }
          // A tie goes to CompareWorkIoFactsOrdinal, not to the helper the typed overload uses;
          // the comparer passed in is not forwarded.
          return App.Lookup.SceneOrdering.CompareWorkIoFactsOrdinal(this, workIoFacts, null);
        }
        return 1;
      }
      if ((WorkIoFacts)obj != null)
      {
        return -1;
      }
      return 0;
    }

    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        // The hash is delegated to SceneOrdering.HashWorkIoFacts, which receives only this
        // instance and no comparer.
        return App.Lookup.SceneOrdering.HashWorkIoFacts(this, null);
      }
      return 0;
    }

    public sealed override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Checks the six fields in declaration order and stops at the first mismatch. Static
    /// string.Equals is ordinal and treats two nulls as equal, so two records whose fields are all
    /// null are equal.
    /// </summary>
    public bool Equals(WorkIoFacts? obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(SensorInputValue, obj.SensorInputValue))
          {
            if (string.Equals(ActuatorOutputValue, obj.ActuatorOutputValue))
            {
              if (string.Equals(SensorBasisValue, obj.SensorBasisValue))
              {
                if (string.Equals(ActuatorBasisValue, obj.ActuatorBasisValue))
                {
                  if (string.Equals(CoreSensorSymbolValue, obj.CoreSensorSymbolValue))
                  {
                    return string.Equals(CoreActuatorSymbolValue, obj.CoreActuatorSymbolValue);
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
      return !(obj != null);
    }

    public bool Equals(object? obj, IEqualityComparer comp)
    {
      WorkIoFacts workIoFacts = this;
      // The "as" test returns false for null or for another type.
      WorkIoFacts workIoFacts2 = obj as WorkIoFacts;
      if (workIoFacts2 != null)
      {
        return workIoFacts.Equals(workIoFacts2, comp);
      }
      return false;
    }

    /// <summary>
    /// Runs the same six ordinal checks, in the same order, as the comparer overload, so both
    /// equality paths give the same answer.
    /// </summary>
    public bool Equals(WorkIoFacts? obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(SensorInputValue, obj.SensorInputValue))
          {
            if (string.Equals(ActuatorOutputValue, obj.ActuatorOutputValue))
            {
              if (string.Equals(SensorBasisValue, obj.SensorBasisValue))
              {
                if (string.Equals(ActuatorBasisValue, obj.ActuatorBasisValue))
                {
                  if (string.Equals(CoreSensorSymbolValue, obj.CoreSensorSymbolValue))
                  {
                    return string.Equals(CoreActuatorSymbolValue, obj.CoreActuatorSymbolValue);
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
      return !(obj != null);
    }

    public sealed override bool Equals(object? obj)
    {
      // Only a WorkIoFacts argument reaches the typed Equals; null and other types return false.
      WorkIoFacts workIoFacts = obj as WorkIoFacts;
      if (workIoFacts != null)
      {
        return Equals(workIoFacts);
      }
      return false;
    }
  }
}
