/*
 * Defines three record types that hold HMI unit, passive API and control-bar binding data, each
 * with structural equality, ordering and hashing. Every value is assigned once in the constructor
 * and read back through getter-only properties. Ordering compares string fields ordinally in
 * declaration order and stops at the first difference, with a null string sorting before any
 * non-null one. HmiControlBarBinding does all of its comparing and hashing inline. HmiUnit and
 * HmiPassiveApi compare only their leading fields inline and hand the remaining fields to
 * RecordSupport helpers, so changing their fields means keeping those helpers in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
  /// <summary>
  /// Record of ten strings and one flag. Inline ordering and equality key first on device and then
  /// on slotKind; RecordSupport handles the rest. Serializable lets formatters persist the internal
  /// fields directly.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class HmiUnit : IEquatable<HmiUnit>, IStructuralEquatable, IComparable<HmiUnit>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// Backing fields are internal and hidden from debugger windows, so the debugger shows the
    /// matching properties instead. Nothing here checks them for null, so any string may be null.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string device;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string slotKind;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string returnWork;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string returnApi;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string advanceWork;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string advanceApi;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string midWork;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string midApi;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string originWork;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string rearmWork;

    /// <summary>
    /// The only non-string field. The inline code never reads it, so its effect on equality,
    /// ordering and hashing comes only through the RecordSupport helpers.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool isAnalog;

    /// <summary>
    /// The index gives this field's position among the record fields. FSharp.Core reflection and
    /// %+A printing use these indexes to order fields, so they must keep matching the constructor's
    /// parameter order.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Device
    {
      [DebuggerNonUserCode]
      get
      {
        return device;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string SlotKind
    {
      [DebuggerNonUserCode]
      get
      {
        return slotKind;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string ReturnWork
    {
      [DebuggerNonUserCode]
      get
      {
        return returnWork;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string ReturnApi
    {
      [DebuggerNonUserCode]
      get
      {
        return returnApi;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string AdvanceWork
    {
      [DebuggerNonUserCode]
      get
      {
        return advanceWork;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public string AdvanceApi
    {
      [DebuggerNonUserCode]
      get
      {
        return advanceApi;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public string MidWork
    {
      [DebuggerNonUserCode]
      get
      {
        return midWork;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public string MidApi
    {
      [DebuggerNonUserCode]
      get
      {
        return midApi;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public string OriginWork
    {
      [DebuggerNonUserCode]
      get
      {
        return originWork;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public string RearmWork
    {
      [DebuggerNonUserCode]
      get
      {
        return rearmWork;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public bool IsAnalog
    {
      [DebuggerNonUserCode]
      get
      {
        return isAnalog;
      }
    }

    /// <summary>
    /// DynamicDependency keeps every field and property of the type when trimming, so
    /// reflection-based printing and comparison can still find them. Arguments are stored as given
    /// with no checks, so nulls are accepted.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HmiUnit))]
    public HmiUnit(string device, string slotKind, string returnWork, string returnApi, string advanceWork, string advanceApi, string midWork, string midApi, string originWork, string rearmWork, bool isAnalog)
    {
      this.device = device;
      this.slotKind = slotKind;
      this.returnWork = returnWork;
      this.returnApi = returnApi;
      this.advanceWork = advanceWork;
      this.advanceApi = advanceApi;
      this.midWork = midWork;
      this.midApi = midApi;
      this.originWork = originWork;
      this.rearmWork = rearmWork;
      this.isAnalog = isAnalog;
    }

    /// <summary>
    /// Formats the record with FSharp.Core's structured %+A pattern, which yields field-by-field
    /// text. It is built through printf on every call.
    /// </summary>
    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<HmiUnit, string>>(new PrintfFormat<FSharpFunc<HmiUnit, string>, Unit, string, string, HmiUnit>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by device first, then by slotKind, using ordinal comparison. A negative slotKind
    /// result returns at once. A zero or positive one is handed, together with num2, to
    /// RecordSupport.CompareUnitRest, which produces the final result.
    /// </summary>
    public int CompareTo(HmiUnit obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int num;
          IComparer genericComparer = LanguagePrimitives.GenericComparer;
          // Ordinal comparison uses UTF-16 code units and no culture, so "B" sorts before "a"
          // because 66 < 97. A null device sorts before any non-null device, and two nulls compare
          // equal.
          num = string.CompareOrdinal(this.device, obj.device);
          if (num < 0)
          {
            return num;
          }
          else if (num > 0)
          {
            return num;
          }
          else
          {
            genericComparer = LanguagePrimitives.GenericComparer;
            int num2 = string.CompareOrdinal(this.slotKind, obj.slotKind);
            if (num2 < 0)
            {
              return num2;
            }
            else
            {
              // Reached only when the devices are equal and the slotKind result is zero or
              // positive. That result is passed along, not returned directly.
              return RecordSupport.CompareUnitRest(this, obj, num2, null);
            }
          }
        }
        else
        {
          // A non-null record against null returns 1, so nulls sort first. The mirrored branches
          // below give -1 and 0.
          return 1;
        }
      }
      else if (obj != null)
      {
        return -1;
      }
      else
      {
        return 0;
      }
    }

    /// <summary>
    /// The cast throws InvalidCastException when obj is some other type. A null obj casts without
    /// error and then compares as greater, returning 1.
    /// </summary>
    public int CompareTo(object obj)
    {
      return this.CompareTo((HmiUnit)obj);
    }

    /// <summary>
    /// Structural ordering uses the same two inline keys as CompareTo(HmiUnit). The comp argument
    /// is not used here, and the rest of the comparison goes to
    /// RecordSupport.CompareUnitRestStructural.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      HmiUnit hmiUnit = (HmiUnit)obj;
      if (this != null)
      {
        if ((HmiUnit)obj != null)
        {
          int num = string.CompareOrdinal(this.device, hmiUnit.device);
          if (num < 0)
          {
            return num;
          }
          else if (num > 0)
          {
            return num;
          }
          else
          {
            int num2 = string.CompareOrdinal(this.slotKind, hmiUnit.slotKind);
            if (num2 < 0)
            {
              return num2;
            }
            else
            {
              return RecordSupport.CompareUnitRestStructural(this, hmiUnit, num2, null);
            }
          }
        }
        else
        {
          return 1;
        }
      }
      else if ((HmiUnit)obj != null)
      {
        return -1;
      }
      else
      {
        return 0;
      }
    }

    /// <summary>
    /// The hash comes entirely from RecordSupport.HashUnit, and comp is not passed on. Both
    /// GetHashCode overloads therefore return the same value for the same record.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        return RecordSupport.HashUnit(this, null);
      }
      else
      {
        return 0;
      }
    }

    public sealed override int GetHashCode()
    {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Compares device and then slotKind with string.Equals, which is ordinal and treats two nulls
    /// as equal. The first mismatch returns false, and equal keys leave the decision to
    /// RecordSupport.EqualsUnitRestStructural.
    /// </summary>
    public bool Equals(HmiUnit obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(this.device, obj.device))
          {
            if (string.Equals(this.slotKind, obj.slotKind))
            {
              return RecordSupport.EqualsUnitRestStructural(this, obj, null);
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return obj == null;
      }
    }

    /// <summary>
    /// An obj that is null or not an HmiUnit fails the as-cast and gives false without consulting
    /// comp.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      HmiUnit hmiUnit = this;
      HmiUnit hmiUnit2 = obj as HmiUnit;
      if (hmiUnit2 != null)
      {
        return hmiUnit.Equals(hmiUnit2, comp);
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Checks only device inline. Every other field is left to RecordSupport.EqualsUnitRest, so
    /// that helper decides the outcome once the devices match.
    /// </summary>
    public bool Equals(HmiUnit obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(this.device, obj.device))
          {
            return RecordSupport.EqualsUnitRest(this, obj, null);
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return obj == null;
      }
    }

    /// <summary>
    /// Anything that is not an HmiUnit, including null, is unequal. Otherwise the typed Equals
    /// decides.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      HmiUnit hmiUnit = obj as HmiUnit;
      if (hmiUnit != null)
      {
        return this.Equals(hmiUnit);
      }
      else
      {
        return false;
      }
    }
  }

  /// <summary>
  /// Record of seven strings and an immutable list of caller names. Ordering keys inline on apiId,
  /// then name, then ownerSystem, and RecordSupport orders the remaining fields. The typed Equals
  /// compares every field inline.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class HmiPassiveApi : IEquatable<HmiPassiveApi>, IStructuralEquatable, IComparable<HmiPassiveApi>, IComparable, IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string apiId;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string name;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string ownerSystem;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string work;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string exposure;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string unitSide;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string manualRow;

    /// <summary>
    /// FSharpList is an immutable linked list. Equality compares its elements pairwise in order, so
    /// the same callers in a different order make two records unequal. An empty list is an actual
    /// value, distinct from null.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> activeCallers;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string ApiId
    {
      [DebuggerNonUserCode]
      get
      {
        return apiId;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Name
    {
      [DebuggerNonUserCode]
      get
      {
        return name;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string OwnerSystem
    {
      [DebuggerNonUserCode]
      get
      {
        return ownerSystem;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string Work
    {
      [DebuggerNonUserCode]
      get
      {
        return work;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string Exposure
    {
      [DebuggerNonUserCode]
      get
      {
        return exposure;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public string UnitSide
    {
      [DebuggerNonUserCode]
      get
      {
        return unitSide;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public string ManualRow
    {
      [DebuggerNonUserCode]
      get
      {
        return manualRow;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public FSharpList<string> ActiveCallers
    {
      [DebuggerNonUserCode]
      get
      {
        return activeCallers;
      }
    }

    /// <summary>
    /// DynamicDependency keeps all fields and properties through trimming. The caller list is
    /// stored as given, so whatever list the caller supplies is the one the record holds.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HmiPassiveApi))]
    public HmiPassiveApi(string apiId, string name, string ownerSystem, string work, string exposure, string unitSide, string manualRow, FSharpList<string> activeCallers)
    {
      this.apiId = apiId;
      this.name = name;
      this.ownerSystem = ownerSystem;
      this.work = work;
      this.exposure = exposure;
      this.unitSide = unitSide;
      this.manualRow = manualRow;
      this.activeCallers = activeCallers;
    }

    /// <summary>
    /// Uses the same %+A structured formatting as HmiUnit, so the caller list is printed inside the
    /// record's text.
    /// </summary>
    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<HmiPassiveApi, string>>(new PrintfFormat<FSharpFunc<HmiPassiveApi, string>, Unit, string, string, HmiPassiveApi>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by apiId, then name, then ownerSystem, each ordinally, returning at the first
    /// non-zero result. For example, apiId "A1" against "A2" returns a negative value before name
    /// is ever read.
    /// </summary>
    public int CompareTo(HmiPassiveApi obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int num;
          IComparer genericComparer = LanguagePrimitives.GenericComparer;
          num = string.CompareOrdinal(this.apiId, obj.apiId);
          if (num < 0)
          {
            return num;
          }
          else if (num > 0)
          {
            return num;
          }
          else
          {
            genericComparer = LanguagePrimitives.GenericComparer;
            int num2 = string.CompareOrdinal(this.name, obj.name);
            if (num2 < 0)
            {
              return num2;
            }
            else if (num2 > 0)
            {
              return num2;
            }
            else
            {
              genericComparer = LanguagePrimitives.GenericComparer;
              int num3 = string.CompareOrdinal(this.ownerSystem, obj.ownerSystem);
              if (num3 < 0)
              {
                return num3;
              }
              else if (num3 > 0)
              {
                return num3;
              }
              else
              {
                // Reached only when all three leading keys are ordinally equal.
                // RecordSupport.ComparePassiveApiRest then orders the remaining fields, including
                // the caller list.
                return RecordSupport.ComparePassiveApiRest(this, obj, null);
              }
            }
          }
        }
        else
        {
          return 1;
        }
      }
      else if (obj != null)
      {
        return -1;
      }
      else
      {
        return 0;
      }
    }

    /// <summary>
    /// The cast throws for a non-HmiPassiveApi argument. A null argument returns 1.
    /// </summary>
    public int CompareTo(object obj)
    {
      return this.CompareTo((HmiPassiveApi)obj);
    }

    /// <summary>
    /// Uses the same three inline keys as the typed CompareTo. Unlike HmiUnit, this overload passes
    /// comp to RecordSupport for the remaining fields.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      HmiPassiveApi hmiPassiveApi = (HmiPassiveApi)obj;
      if (this != null)
      {
        if ((HmiPassiveApi)obj != null)
        {
          int num = string.CompareOrdinal(this.apiId, hmiPassiveApi.apiId);
          if (num < 0)
          {
            return num;
          }
          else if (num > 0)
          {
            return num;
          }
          else
          {
            int num2 = string.CompareOrdinal(this.name, hmiPassiveApi.name);
            if (num2 < 0)
            {
              return num2;
            }
            else if (num2 > 0)
            {
              return num2;
            }
            else
            {
              int num3 = string.CompareOrdinal(this.ownerSystem, hmiPassiveApi.ownerSystem);
              if (num3 < 0)
              {
                return num3;
              }
              else if (num3 > 0)
              {
                return num3;
              }
              else
              {
                return RecordSupport.ComparePassiveApiRestStructural(comp, this, hmiPassiveApi, null);
              }
            }
          }
        }
        else
        {
          return 1;
        }
      }
      else if ((HmiPassiveApi)obj != null)
      {
        return -1;
      }
      else
      {
        return 0;
      }
    }

    /// <summary>
    /// Hashing is delegated to RecordSupport.HashPassiveApi with comp passed through. GetHashCode()
    /// supplies the generic equality comparer, so both overloads agree.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        return RecordSupport.HashPassiveApi(comp, this, null);
      }
      else
      {
        return 0;
      }
    }

    public sealed override int GetHashCode()
    {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Every field check, including a null obj, is left to RecordSupport.EqualsPassiveApi with
    /// comp. Only the case of a null this is decided here.
    /// </summary>
    public bool Equals(HmiPassiveApi obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        return RecordSupport.EqualsPassiveApi(this, obj, comp, null);
      }
      else
      {
        return obj == null;
      }
    }

    /// <summary>
    /// A null obj or a different type gives false before comp is used.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      HmiPassiveApi hmiPassiveApi = this;
      HmiPassiveApi hmiPassiveApi2 = obj as HmiPassiveApi;
      if (hmiPassiveApi2 != null)
      {
        return hmiPassiveApi.Equals(hmiPassiveApi2, comp);
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Walks all seven strings in declaration order with ordinal string.Equals and returns false at
    /// the first mismatch. Only when all of them match are the caller lists compared.
    /// </summary>
    public bool Equals(HmiPassiveApi obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(this.apiId, obj.apiId))
          {
            if (string.Equals(this.name, obj.name))
            {
              if (string.Equals(this.ownerSystem, obj.ownerSystem))
              {
                if (string.Equals(this.work, obj.work))
                {
                  if (string.Equals(this.exposure, obj.exposure))
                  {
                    if (string.Equals(this.unitSide, obj.unitSide))
                    {
                      if (string.Equals(this.manualRow, obj.manualRow))
                      {
                        // Compares the caller lists element by element with FSharp.Core generic
                        // equality. For example, ["a"; "b"] equals ["a"; "b"] but not ["b"; "a"],
                        // and two empty lists are equal.
                        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(this.activeCallers, obj.activeCallers);
                      }
                      else
                      {
                        return false;
                      }
                    }
                    else
                    {
                      return false;
                    }
                  }
                  else
                  {
                    return false;
                  }
                }
                else
                {
                  return false;
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return obj == null;
      }
    }

    /// <summary>
    /// A non-HmiPassiveApi or null argument is unequal. Otherwise the typed field-by-field Equals
    /// decides.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      HmiPassiveApi hmiPassiveApi = obj as HmiPassiveApi;
      if (hmiPassiveApi != null)
      {
        return this.Equals(hmiPassiveApi);
      }
      else
      {
        return false;
      }
    }
  }

  /// <summary>
  /// Record of four strings whose ordering, equality and hashing are all written out inline.
  /// Ordering runs button, tag, binds, target, and equality checks the same four fields ordinally.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class HmiControlBarBinding : IEquatable<HmiControlBarBinding>, IStructuralEquatable, IComparable<HmiControlBarBinding>, IComparable, IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string button;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string tag;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string binds;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string target;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Button
    {
      [DebuggerNonUserCode]
      get
      {
        return button;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Tag
    {
      [DebuggerNonUserCode]
      get
      {
        return tag;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string Binds
    {
      [DebuggerNonUserCode]
      get
      {
        return binds;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string Target
    {
      [DebuggerNonUserCode]
      get
      {
        return target;
      }
    }

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HmiControlBarBinding))]
    public HmiControlBarBinding(string button, string tag, string binds, string target)
    {
      this.button = button;
      this.tag = tag;
      this.binds = binds;
      this.target = target;
    }

    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<HmiControlBarBinding, string>>(new PrintfFormat<FSharpFunc<HmiControlBarBinding, string>, Unit, string, string, HmiControlBarBinding>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Compares button, tag, binds and then target ordinally, returning the first non-zero result.
    /// The result for target is returned as-is. For example, ("F1", "x", "a", "t") against ("F1",
    /// "x", "b", "t") ties on button and tag, then returns a negative value from binds.
    /// </summary>
    public int CompareTo(HmiControlBarBinding obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          int num;
          IComparer genericComparer = LanguagePrimitives.GenericComparer;
          num = string.CompareOrdinal(this.button, obj.button);
          if (num < 0)
          {
            return num;
          }
          else if (num > 0)
          {
            return num;
          }
          else
          {
            genericComparer = LanguagePrimitives.GenericComparer;
            int num2 = string.CompareOrdinal(this.tag, obj.tag);
            if (num2 < 0)
            {
              return num2;
            }
            else if (num2 > 0)
            {
              return num2;
            }
            else
            {
              genericComparer = LanguagePrimitives.GenericComparer;
              int num3 = string.CompareOrdinal(this.binds, obj.binds);
              if (num3 < 0)
              {
                return num3;
              }
              else if (num3 > 0)
              {
                return num3;
              }
              else
              {
                genericComparer = LanguagePrimitives.GenericComparer;
                // Last key. Its raw CompareOrdinal value, which can be any sign or magnitude, is
                // the method's result.
                return string.CompareOrdinal(this.target, obj.target);
              }
            }
          }
        }
        else
        {
          return 1;
        }
      }
      else if (obj != null)
      {
        return -1;
      }
      else
      {
        return 0;
      }
    }

    /// <summary>
    /// Throws InvalidCastException for a different type. A null argument returns 1 because the
    /// record is non-null.
    /// </summary>
    public int CompareTo(object obj)
    {
      return this.CompareTo((HmiControlBarBinding)obj);
    }

    /// <summary>
    /// Gives the same ordering as the typed CompareTo. The comp argument is never consulted, so
    /// every comparer sees ordinal string order.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      HmiControlBarBinding hmiControlBarBinding = (HmiControlBarBinding)obj;
      if (this != null)
      {
        if ((HmiControlBarBinding)obj != null)
        {
          int num = string.CompareOrdinal(this.button, hmiControlBarBinding.button);
          if (num < 0)
          {
            return num;
          }
          else if (num > 0)
          {
            return num;
          }
          else
          {
            int num2 = string.CompareOrdinal(this.tag, hmiControlBarBinding.tag);
            if (num2 < 0)
            {
              return num2;
            }
            else if (num2 > 0)
            {
              return num2;
            }
            else
            {
              int num3 = string.CompareOrdinal(this.binds, hmiControlBarBinding.binds);
              if (num3 < 0)
              {
                return num3;
              }
              else if (num3 > 0)
              {
                return num3;
              }
              else
              {
                return string.CompareOrdinal(this.target, hmiControlBarBinding.target);
              }
            }
          }
        }
        else
        {
          return 1;
        }
      }
      else if ((HmiControlBarBinding)obj != null)
      {
        return -1;
      }
      else
      {
        return 0;
      }
    }

    /// <summary>
    /// Mixes the four string hashes in reverse field order: target, binds, tag, button. Each round
    /// sets num to the constant plus the field hash plus num shifted left 6 plus num shifted right
    /// 2. A null field contributes 0. Because each round folds in the previous num, swapping the
    /// values of two fields usually changes the hash.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        int num = 0;
        // The same constant is added in each of the four rounds. For example, a null target on the
        // first round, with num still 0, leaves num at -1640531527.
        int num2 = -1640531527;
        string text = this.target;
        int num3;
        if (text == null)
        {
          num3 = 0;
        }
        else
        {
          num3 = text.GetHashCode();
        }
        // Arithmetic is unchecked, so overflow wraps around. The right shift is arithmetic and
        // keeps the sign bit of a negative num.
        num = num2 + (num3 + ((num << 6) + (num >> 2)));
        int num4 = -1640531527;
        text = this.binds;
        int num5;
        if (text == null)
        {
          num5 = 0;
        }
        else
        {
          num5 = text.GetHashCode();
        }
        num = num4 + (num5 + ((num << 6) + (num >> 2)));
        int num6 = -1640531527;
        text = this.tag;
        int num7;
        if (text == null)
        {
          num7 = 0;
        }
        else
        {
          num7 = text.GetHashCode();
        }
        num = num6 + (num7 + ((num << 6) + (num >> 2)));
        int num8 = -1640531527;
        text = this.button;
        int num9;
        if (text == null)
        {
          num9 = 0;
        }
        else
        {
          num9 = text.GetHashCode();
        }
        num = num8 + (num9 + ((num << 6) + (num >> 2)));
        return num;
      }
      else
      {
        return 0;
      }
    }

    /// <summary>
    /// The comparer passed in is not used inside the structural overload, so this returns exactly
    /// the value GetHashCode(comp) gives for any comp.
    /// </summary>
    public sealed override int GetHashCode()
    {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Ordinal equality over button, tag, binds and target, ignoring comp. Records equal here hash
    /// alike, because both this method and the hash use only these four string values.
    /// </summary>
    public bool Equals(HmiControlBarBinding obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(this.button, obj.button))
          {
            if (string.Equals(this.tag, obj.tag))
            {
              if (string.Equals(this.binds, obj.binds))
              {
                return string.Equals(this.target, obj.target);
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return obj == null;
      }
    }

    /// <summary>
    /// A null obj or a different type returns false. Otherwise the typed comparison with comp
    /// decides.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      HmiControlBarBinding hmiControlBarBinding = this;
      HmiControlBarBinding hmiControlBarBinding2 = obj as HmiControlBarBinding;
      if (hmiControlBarBinding2 != null)
      {
        return hmiControlBarBinding.Equals(hmiControlBarBinding2, comp);
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Same four ordinal checks as the comparer overload, so the two Equals paths always agree for
    /// HmiControlBarBinding.
    /// </summary>
    public bool Equals(HmiControlBarBinding obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(this.button, obj.button))
          {
            if (string.Equals(this.tag, obj.tag))
            {
              if (string.Equals(this.binds, obj.binds))
              {
                return string.Equals(this.target, obj.target);
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return obj == null;
      }
    }

    /// <summary>
    /// A non-HmiControlBarBinding argument, including null, is unequal. Otherwise the four-field
    /// typed Equals decides.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      HmiControlBarBinding hmiControlBarBinding = obj as HmiControlBarBinding;
      if (hmiControlBarBinding != null)
      {
        return this.Equals(hmiControlBarBinding);
      }
      else
      {
        return false;
      }
    }
  }
}
