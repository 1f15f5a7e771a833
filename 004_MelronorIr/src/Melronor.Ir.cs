/*
 * Holds one binding record of 27 values: identifiers, owner, command and observe works with their
 * qualified ids, flow, product, call lists, device fields, jog mode, when/while text, interlocks,
 * and panel and manual-row display values with three flags. The constructor stores every value and
 * the read-only properties return them unchanged. Equality, ordering and hashing are value-based:
 * Equals and CompareTo check apiId (and Equals a few more strings) themselves, then pass the
 * remaining fields to HmiApiBindingStructure. ToString renders the whole record with FSharp.Core's
 * structured "%+A" formatter.
 */
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
  /// <summary>
  /// Serializable lets runtime serializers write every field, including the two string lists and
  /// the interlock list. The RecordType mapping makes F# reflection, such as FSharpType.IsRecord,
  /// treat this class as a record.
  /// </summary>
  [global::System.Serializable]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  public sealed class HmiApiBinding : global::System.IEquatable<global::Melronor.Ir.HmiApiBinding>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Ir.HmiApiBinding>, global::System.IComparable, global::System.Collections.IStructuralComparable
  {
    /// <summary>
    /// Tells the trimmer to keep all fields and properties whenever this constructor is kept, so
    /// reflection-based code such as the "%+A" formatter in ToString still finds them in a trimmed
    /// build.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Ir.HmiApiBinding))]
    public HmiApiBinding(string apiId, string name, string ownerSystem, string ownerKind, string pattern, string role, string commandWork, string observeWork, string commandQualifiedId, string observeQualifiedId, string flow, string product, global::Microsoft.FSharp.Collections.FSharpList<string> calls, global::Microsoft.FSharp.Collections.FSharpList<string> callWorks, string device, string deviceApi, string deviceWork, string jogMode, string @when, string @while, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.AuthoringInterlock> interlocks, string declaration, string controlBar, bool opPanelChip, string manualRow, bool inApiCommandWorkIds, bool repeatable)
    {
      this.apiId = apiId;
      this.name = name;
      this.ownerSystem = ownerSystem;
      this.ownerKind = ownerKind;
      this.pattern = pattern;
      this.role = role;
      this.commandWork = commandWork;
      this.observeWork = observeWork;
      this.commandQualifiedId = commandQualifiedId;
      this.observeQualifiedId = observeQualifiedId;
      this.flow = flow;
      this.product = product;
      this.calls = calls;
      this.callWorks = callWorks;
      this.device = device;
      this.deviceApi = deviceApi;
      this.deviceWork = deviceWork;
      this.jogMode = jogMode;
      // The @ prefix is needed because when and while are C# keywords; the public properties for
      // these two values are named When and While.
      this.@when = @when;
      this.@while = @while;
      this.interlocks = interlocks;
      this.declaration = declaration;
      this.controlBar = controlBar;
      // The three bool values (opPanelChip, inApiCommandWorkIds, repeatable) are stored directly,
      // so they can take part in equality and ordering only through the HmiApiBindingStructure
      // helpers, never in the typed Equals itself.
      this.opPanelChip = opPanelChip;
      this.manualRow = manualRow;
      this.inApiCommandWorkIds = inApiCommandWorkIds;
      this.repeatable = repeatable;
    }

    /// <summary>
    /// Hiding each backing field from the debugger leaves only the public properties visible, so
    /// every value appears once in watch windows.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string apiId;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string name;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string ownerSystem;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string ownerKind;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string pattern;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string role;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string commandWork;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string observeWork;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string commandQualifiedId;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string observeQualifiedId;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string flow;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string product;

    /// <summary>
    /// calls and callWorks are two independent lists. Nothing here checks that they have the same
    /// length or that their items line up position by position.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::Microsoft.FSharp.Collections.FSharpList<string> calls;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::Microsoft.FSharp.Collections.FSharpList<string> callWorks;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string device;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string deviceApi;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string deviceWork;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string jogMode;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string @when;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string @while;

    /// <summary>
    /// Interlock entries are Melronor.Core.AuthoringInterlock values. Because they sit in an
    /// FSharpList, the stored list itself cannot be changed after construction.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.AuthoringInterlock> interlocks;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string declaration;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string controlBar;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal bool opPanelChip;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string manualRow;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal bool inApiCommandWorkIds;

    [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal bool repeatable;

    /// <summary>
    /// The index ties ApiId to record field 0. Indices run 0 to 26 in constructor order, and F#
    /// reflection uses them to read and build the record, so a field added or moved must keep the
    /// indices and the constructor order in step.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string ApiId
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.apiId;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public string Name
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.name;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public string OwnerSystem
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.ownerSystem;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public string OwnerKind
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.ownerKind;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public string Pattern
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.pattern;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    public string Role
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.role;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
    public string CommandWork
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.commandWork;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
    public string ObserveWork
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.observeWork;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
    public string CommandQualifiedId
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.commandQualifiedId;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
    public string ObserveQualifiedId
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.observeQualifiedId;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
    public string Flow
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.flow;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
    public string Product
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.product;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
    public global::Microsoft.FSharp.Collections.FSharpList<string> Calls
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.calls;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
    public global::Microsoft.FSharp.Collections.FSharpList<string> CallWorks
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.callWorks;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 14)]
    public string Device
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.device;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 15)]
    public string DeviceApi
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.deviceApi;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 16)]
    public string DeviceWork
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.deviceWork;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 17)]
    public string JogMode
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.jogMode;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 18)]
    public string When
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.@when;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 19)]
    public string While
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.@while;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 20)]
    public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.AuthoringInterlock> Interlocks
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.interlocks;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 21)]
    public string Declaration
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.declaration;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 22)]
    public string ControlBar
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.controlBar;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 23)]
    public bool OpPanelChip
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.opPanelChip;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 24)]
    public string ManualRow
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.manualRow;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 25)]
    public bool InApiCommandWorkIds
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.inApiCommandWorkIds;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 26)]
    public bool Repeatable
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      get
      {
        return this.repeatable;
      }
    }

    /// <summary>
    /// Each call formats anew through "%+A", which walks every field by reflection and prints
    /// nested lists in full. The cost therefore grows with the sizes of calls, callWorks and
    /// interlocks.
    /// </summary>
    public override string ToString()
    {
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.HmiApiBinding, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.HmiApiBinding, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Ir.HmiApiBinding>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Null sorts first: when this is null, the result is 0 if obj is null and -1 otherwise; a
    /// non-null instance compared with null returns 1. For two instances, apiId decides first and
    /// any remaining tie goes to the helper.
    /// </summary>
    public int CompareTo(global::Melronor.Ir.HmiApiBinding obj)
    {
      global::Melronor.Ir.HmiApiBinding current = this;
      if (current != null)
      {
        global::Melronor.Ir.HmiApiBinding other = obj;
        if (other != null)
        {
          int result;
          // CompareOrdinal compares UTF-16 code units with no culture or case folding. For
          // example, "B" (66) sorts before "a" (97), and a null apiId sorts before any non-null
          // one. The result may be any negative or positive int, so callers should test only its
          // sign.
          result = string.CompareOrdinal(this.apiId, other.apiId);
          if (result < 0)
          {
            return result;
          }
          else
          {
            if (result > 0)
            {
              return result;
            }
            // Only an exact apiId tie reaches this call. A null comparer is passed, so the helper
            // alone decides how the other fields are ordered.
            return HmiApiBindingStructure.CompareRemaining(this, obj, (global::System.Collections.IComparer)null);
          }
        }
        else
        {
          return 1;
        }
      }
      else
      {
        global::Melronor.Ir.HmiApiBinding other = obj;
        if (other != null)
        {
          return -1;
        }
        else
        {
          return 0;
        }
      }
    }

    /// <summary>
    /// The cast throws InvalidCastException for any non-null object that is not an HmiApiBinding. A
    /// null obj casts to a null reference, so a live instance returns 1.
    /// </summary>
    public int CompareTo(object obj)
    {
      return this.CompareTo((global::Melronor.Ir.HmiApiBinding)obj);
    }

    /// <summary>
    /// The cast also throws for other types. Unlike CompareTo(HmiApiBinding), this overload does no
    /// apiId check of its own: for a non-null this, it hands comp, both instances and the original
    /// object straight to CompareRemainingWith.
    /// </summary>
    public int CompareTo(object obj, global::System.Collections.IComparer comp)
    {
      global::Melronor.Ir.HmiApiBinding other = (global::Melronor.Ir.HmiApiBinding)obj;
      global::Melronor.Ir.HmiApiBinding current = this;
      if (current != null)
      {
        return HmiApiBindingStructure.CompareRemainingWith(comp, this, obj, other, (global::System.Collections.IComparer)null);
      }
      else
      {
        // Reached only when this is null; the result is then -1 for a non-null other and 0 when
        // both are null.
        global::Melronor.Ir.HmiApiBinding otherBinding = (global::Melronor.Ir.HmiApiBinding)obj;
        if (otherBinding != null)
        {
          return -1;
        }
        else
        {
          return 0;
        }
      }
    }

    /// <summary>
    /// The hash comes from HmiApiBindingStructure.HashWith using the supplied comparer, so two
    /// calls with different comparers may give different hashes for the same instance.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
      if (this != null)
      {
        return HmiApiBindingStructure.HashWith(comp, this, (global::System.Collections.IEqualityComparer)null);
      }
      else
      {
        return 0;
      }
    }

    /// <summary>
    /// Uses F#'s GenericEqualityComparer as the default. Whenever the set of fields compared by
    /// Equals changes, this hash must change with it, or equal bindings could land in different
    /// Dictionary or HashSet buckets.
    /// </summary>
    public sealed override int GetHashCode()
    {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Nulls behave as in Equals(HmiApiBinding). The apiId check uses ordinal string.Equals and
    /// ignores comp, so a mismatch returns false before the comparer is used at all. On a match,
    /// comp goes to EqualsRemainingWith for the other fields.
    /// </summary>
    public bool Equals(global::Melronor.Ir.HmiApiBinding obj, global::System.Collections.IEqualityComparer comp)
    {
      global::Melronor.Ir.HmiApiBinding current = this;
      if (current != null)
      {
        global::Melronor.Ir.HmiApiBinding other = obj;
        if (other != null)
        {
          if (string.Equals(this.apiId, other.apiId))
          {
            return HmiApiBindingStructure.EqualsRemainingWith(this, obj, comp, (global::System.Collections.IEqualityComparer)null);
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
        global::Melronor.Ir.HmiApiBinding other = obj;
        // Reached only when this is null, and returns true just when obj is null too.
        return !(other != null);
      }
    }

    /// <summary>
    /// The as cast turns null or any other type into false, so unlike CompareTo(object) this
    /// overload never throws for a wrong type.
    /// </summary>
    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
    {
      global::Melronor.Ir.HmiApiBinding current = this;
      global::Melronor.Ir.HmiApiBinding other = obj as global::Melronor.Ir.HmiApiBinding;
      if (other != null)
      {
        return current.Equals(other, comp);
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Checks apiId, name, ownerSystem, ownerKind, pattern, role, commandWork and observeWork in
    /// that order, and returns false at the first mismatch. Static string.Equals is ordinal and
    /// case-sensitive and treats two nulls as equal. For example, names "Pump" and "pump" fail at
    /// the name step, before role is looked at.
    /// </summary>
    public bool Equals(global::Melronor.Ir.HmiApiBinding obj)
    {
      global::Melronor.Ir.HmiApiBinding current = this;
      if (current != null)
      {
        global::Melronor.Ir.HmiApiBinding other = obj;
        if (other != null)
        {
          if (string.Equals(this.apiId, other.apiId))
          {
            if (string.Equals(this.name, other.name))
            {
              if (string.Equals(this.ownerSystem, other.ownerSystem))
              {
                if (string.Equals(this.ownerKind, other.ownerKind))
                {
                  if (string.Equals(this.pattern, other.pattern))
                  {
                    if (string.Equals(this.role, other.role))
                    {
                      if (string.Equals(this.commandWork, other.commandWork))
                      {
                        if (string.Equals(this.observeWork, other.observeWork))
                        {
                          // All eight leading strings matched. Fields from commandQualifiedId
                          // onward are left to EqualsRemaining, which receives a null comparer.
                          return HmiApiBindingStructure.EqualsRemaining(this, obj, (global::System.Collections.IEqualityComparer)null);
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
          return false;
        }
      }
      else
      {
        global::Melronor.Ir.HmiApiBinding other = obj;
        return !(other != null);
      }
    }

    /// <summary>
    /// Routes through the typed Equals after an as cast, so null and other types give false.
    /// Overriding this together with GetHashCode keeps hashed collections consistent with value
    /// equality.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      global::Melronor.Ir.HmiApiBinding other = obj as global::Melronor.Ir.HmiApiBinding;
      if (other != null)
      {
        return this.Equals(other);
      }
      else
      {
        return false;
      }
    }
  }
}
