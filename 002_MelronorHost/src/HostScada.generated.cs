/*
 * Holds host-side device data and small function objects for use with F# collections. AssetKind is
 * a closed set of ten device categories, and each category is one shared instance. That instance's
 * integer tag alone drives its equality, ordering, hashing and lowercase Id. DeviceInst bundles a
 * device's identifier, system name, AssetKind, a rectangle given as position and size, its IrWork
 * list, optional left and right pair names and the names of its callers, and exposes them as
 * read-only properties. WorkIdLowercaser maps an IrWork to its lowercased Id, and NameMatcher and
 * WorkNameMatcher each capture one string for a string-to-bool predicate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Data.UnitSystems.SI.UnitNames;
using Microsoft.FSharp.Reflection;
using Operators = Microsoft.FSharp.Core.Operators;

namespace Melronor.Host {
public static partial class HostScada
  {
  public sealed partial class AssetKind : global::System.IEquatable<HostScada.AssetKind>, global::System.Collections.IStructuralEquatable, global::System.IComparable<HostScada.AssetKind>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
    /// <summary>
    /// The constructor is internal, so outside code can only get the ten cached _unique_ instances
    /// declared below. The DynamicDependency attribute keeps this type's fields, properties and
    /// nested types from being trimmed, which matters because F# %A formatting and
    /// FSharpType/FSharpValue reflection read them at run time.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HostScada.AssetKind))]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal AssetKind(int _tag)
      {
      // The tag is the only state. Two AssetKind objects with the same tag therefore behave the
      // same in Equals, CompareTo, GetHashCode and Id.
      this._tag = _tag;
      }
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static HostScada.AssetKind Clamp
      {
      // Union case index 0 here must match tag 0 in _unique_Clamp, or F# reflection and the Tag
      // property would disagree. The getter returns the cached field, so every read of Clamp
      // yields the same object.
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)][global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        return HostScada.AssetKind._unique_Clamp;
        }
      }
    /// <summary>Returns true if this is the Clamp tag.</summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool IsClamp
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        // All cases share this one class, so a plain tag test is enough and no type check is
        // needed.
        return _tag == 0;
        }
      }
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static HostScada.AssetKind Gate
      {
      // Case index 1 pairs with _unique_Gate, whose tag is also 1. Keep the two in step when
      // adding or reordering cases.
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)][global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        return HostScada.AssetKind._unique_Gate;
        }
      }
    /// <summary>Returns true if this is the Gate tag.</summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool IsGate
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        // Gate has tag 1, so CompareTo places it after Clamp and before every other case.
        return _tag == 1;
        }
      }
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static HostScada.AssetKind Cylinder
      {
      // Cylinder is case index 2 and tag 2, third in sort order.
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)][global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        return HostScada.AssetKind._unique_Cylinder;
        }
      }
    /// <summary>Returns true if this is the Cylinder tag.</summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool IsCylinder
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        // True only for the instance built with tag 2.
        return _tag == 2;
        }
      }
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static HostScada.AssetKind Robot
      {
      // Robot is case index 3 and is backed by _unique_Robot with tag 3.
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)][global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        return HostScada.AssetKind._unique_Robot;
        }
      }
    /// <summary>Returns true if this is the Robot tag.</summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool IsRobot
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        // Tag 3. For example, Robot compared with Gate yields 1 because 3 > 1.
        return _tag == 3;
        }
      }
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static HostScada.AssetKind Inspector
      {
      // Inspector is case index 4 and tag 4.
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 4)][global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        return HostScada.AssetKind._unique_Inspector;
        }
      }
    /// <summary>Returns true if this is the Inspector tag.</summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool IsInspector
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        // True only for tag 4, which is the shared Inspector instance.
        return _tag == 4;
        }
      }
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static HostScada.AssetKind Spindle
      {
      // Spindle is case index 5 and tag 5. Its hash code is therefore 5.
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 5)][global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        return HostScada.AssetKind._unique_Spindle;
        }
      }
    /// <summary>Returns true if this is the Spindle tag.</summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool IsSpindle
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        // True only for tag 5.
        return _tag == 5;
        }
      }
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static HostScada.AssetKind Buffer
      {
      // Buffer is case index 6 and tag 6.
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 6)][global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        return HostScada.AssetKind._unique_Buffer;
        }
      }
    /// <summary>Returns true if this is the Buffer tag.</summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool IsBuffer
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        // True only for tag 6.
        return _tag == 6;
        }
      }
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static HostScada.AssetKind Conveyor
      {
      // Conveyor is case index 7, and its Id is "conveyor".
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 7)][global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        return HostScada.AssetKind._unique_Conveyor;
        }
      }
    /// <summary>Returns true if this is the Conveyor tag.</summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool IsConveyor
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        // True only for tag 7.
        return _tag == 7;
        }
      }
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static HostScada.AssetKind Welder
      {
      // Welder is case index 8 and tag 8.
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 8)][global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        return HostScada.AssetKind._unique_Welder;
        }
      }
    /// <summary>Returns true if this is the Welder tag.</summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool IsWelder
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        // True only for tag 8.
        return _tag == 8;
        }
      }
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static HostScada.AssetKind Generic
      {
      // Generic is case index 9, the highest tag, so it sorts last among all cases.
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 9)][global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        return HostScada.AssetKind._unique_Generic;
        }
      }
    /// <summary>Returns true if this is the Generic tag.</summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool IsGeneric
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        // True only for tag 9.
        return _tag == 9;
        }
      }
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public int Tag
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        // Returns the raw tag, 0 to 9 for the shared instances. CompareTo sorts by this number and
        // GetHashCode returns it.
        return this._tag;
        }
      }
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.Runtime.CompilerServices.SpecialName]
    internal object __DebugDisplay()
      {
      // Formats the value with F#'s structured %A printer using the flags and precision in this
      // format string. For a case without fields, the text is the case name, such as "Welder".
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<HostScada.AssetKind, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<HostScada.AssetKind, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
      }
    public override string ToString()
      {
      // Uses "%+A", so Robot.ToString() gives the case name "Robot". Use Id instead for the stable
      // lowercase form "robot".
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<HostScada.AssetKind, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<HostScada.AssetKind, string>, global::Microsoft.FSharp.Core.Unit, string, string, HostScada.AssetKind>("%+A")).Invoke(this);
      }
    /// <summary>
    /// These cached instances are built once when the type is initialised. Each case property
    /// returns one of them, so each tag from 0 to 9 has exactly one shared object.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly HostScada.AssetKind _unique_Clamp = new HostScada.AssetKind(0);
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly HostScada.AssetKind _unique_Gate = new HostScada.AssetKind(1);
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly HostScada.AssetKind _unique_Cylinder = new HostScada.AssetKind(2);
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly HostScada.AssetKind _unique_Robot = new HostScada.AssetKind(3);
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly HostScada.AssetKind _unique_Inspector = new HostScada.AssetKind(4);
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly HostScada.AssetKind _unique_Spindle = new HostScada.AssetKind(5);
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly HostScada.AssetKind _unique_Buffer = new HostScada.AssetKind(6);
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly HostScada.AssetKind _unique_Conveyor = new HostScada.AssetKind(7);
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly HostScada.AssetKind _unique_Welder = new HostScada.AssetKind(8);
    /// <summary>
    /// Generic's tag of 9 is the largest, which is why it compares greater than every other case.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly HostScada.AssetKind _unique_Generic = new HostScada.AssetKind(9);
    public int CompareTo(HostScada.AssetKind obj)
      {
      HostScada.AssetKind __this = this;
      // Null is ordered before any case. A null receiver with a non-null argument gives -1, and
      // two nulls give 0.
      if ((object)__this != null)
        {
        if ((object)obj != null)
          {
          int tag1 = __this._tag;
          int tag2 = obj._tag;
          // Uses explicit comparisons rather than subtraction, so the result is always -1, 0 or 1.
          // Example: Robot (3) against Gate (1) returns 1, and Gate against Robot returns -1.
          return ((tag1 == tag2) ? 0 : ((tag1 > tag2) ? 1 : -1));
          }
        else
          return 1;
        }
      else
        return ((object)obj != null) ? -1 : 0;
      }
    public int CompareTo(object obj)
      {
      // The direct cast means an argument of another type throws InvalidCastException. A null
      // argument casts to null and returns 1.
      return this.CompareTo((HostScada.AssetKind)obj);
      }
    public int CompareTo(object obj, global::System.Collections.IComparer comp)
      {
      HostScada.AssetKind __this = this;
      if ((object)__this != null)
        {
        // Unlike CompareTo(object), this uses "as", so an argument of another type is treated like
        // null and returns 1 instead of throwing. The comparer comp is never consulted.
        if ((obj as HostScada.AssetKind) != null)
          {
          int tag1 = __this._tag;
          int tag2 = ((HostScada.AssetKind)obj)._tag;
          // Same tag ordering as the typed overload. For example, Buffer (6) against Conveyor (7)
          // returns -1.
          return ((tag1 == tag2) ? 0 : ((tag1 > tag2) ? 1 : -1));
          }
        else
          return 1;
        }
      else
        return ((obj as HostScada.AssetKind) != null) ? -1 : 0;
      }
    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
      {
      // The hash is the tag itself, so equal cases hash equally. For example, Spindle hashes to 5
      // and Clamp to 0.
      return ((this != null) ? this._tag : 0);
      }
    public sealed override int GetHashCode()
      {
      // Passes the F# generic equality comparer to the structural overload, which returns the tag
      // and does not use the comparer.
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
    public bool Equals(HostScada.AssetKind obj, global::System.Collections.IEqualityComparer comp)
      {
      HostScada.AssetKind __this = this;
      // A null receiver equals only a null argument.
      if ((object)__this != null)
        {
        if ((object)obj != null)
          {
          int tag1 = __this._tag;
          int tag2 = obj._tag;
          // Equality is decided by tag alone. The comp argument is not used.
          return tag1 == tag2;
          }
        else
          return false;
        }
      else
        return (object)obj == null;
      }
    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
      {
      // The type test comes first, so null or an object of another type gives false instead of an
      // exception.
      return obj is HostScada.AssetKind && this.Equals((HostScada.AssetKind)obj, comp);
      }
    /// <summary>Stable lowercase id.</summary>
    public string Id
      {
      get
        {
        // Maps the tag to a fixed lowercase string. Tag 0 has no case of its own and reaches the
        // default branch, which is what yields "clamp".
        switch (this._tag)
          {
          case 1:
          {
            return "gate";
          }
          case 2:
          {
            return "cylinder";
          }
          case 3:
          {
            return "robot";
          }
          case 4:
          {
            return "inspector";
          }
          case 5:
          {
            return "spindle";
          }
          case 6:
          {
            return "buffer";
          }
          case 7:
          {
            // Example: Conveyor has tag 7, so this branch returns "conveyor".
            return "conveyor";
          }
          case 8:
          {
            return "welder";
          }
          case 9:
          {
            return "generic";
          }
          default:
          {
            // Any tag not matched by cases 1 to 9 also reads "clamp", but the internal constructor
            // limits tags to those set within this assembly.
            return "clamp";
          }
          }
        }
      }
    /// <summary>IEquatable implementation.</summary>
    public bool Equals(HostScada.AssetKind obj)
      {
      // Same rule as the structural Equals: equal tags compare equal, and a null argument is equal
      // only to a null receiver.
      HostScada.AssetKind __this = this;
      if ((object)__this != null)
        {
        if ((object)obj != null)
          {
          int tag1 = __this._tag;
          int tag2 = obj._tag;
          // Comparing tags rather than references gives the same answer, because each tag has one
          // shared instance.
          return tag1 == tag2;
          }
        else
          return false;
        }
      else
        return (object)obj == null;
      }
    public sealed override bool Equals(object obj)
      {
      HostScada.AssetKind __this = this;
      // A null obj fails the "is" test and returns false.
      if (obj is HostScada.AssetKind)
        {
        return __this.Equals((HostScada.AssetKind)obj);
        }
      else
        return false;
      }
    }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  [global::System.Serializable]
  public sealed partial class DeviceInst : global::System.IEquatable<HostScada.DeviceInst>, global::System.Collections.IStructuralEquatable, global::System.IComparable<HostScada.DeviceInst>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
    /// <summary>
    /// Identifier of this device instance. It backs InstanceId and is stored as given, with no
    /// check.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string instanceId;
    /// <summary>
    /// Holds the constructor's system argument and is returned by the System property.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string name;
    /// <summary>
    /// Category of the device as one of the shared AssetKind instances. It could be null if a
    /// caller passes null.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal HostScada.AssetKind kind;
    /// <summary>
    /// The fields x2, y, w2 and h store the constructor's x, y, w and h arguments and back X, Y, W
    /// and H.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal double x2;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal double y;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal double w2;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal double h;
    /// <summary>
    /// IrWork list for this device, returned by Works. F# lists are immutable, so sharing it does
    /// not let callers change it.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrWork> works2;
    /// <summary>
    /// Holds the pairLeft argument and is what PairLeft returns. It is an F# option, where None is
    /// represented as null.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::Microsoft.FSharp.Core.FSharpOption<string> alias;
    /// <summary>
    /// Optional right-hand pair name. Like alias, None here is null at run time.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::Microsoft.FSharp.Core.FSharpOption<string> pairRight;
    /// <summary>
    /// Names of the callers of this device, kept in the order the caller supplied.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::Microsoft.FSharp.Collections.FSharpList<string> calledBy;
    /// <summary>
    /// Stores every argument as given, with no validation. Strings, lists and options are kept by
    /// reference, and the record is read-only from outside.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HostScada.DeviceInst))]
    public DeviceInst(string instanceId, string system, HostScada.AssetKind kind, double x, double y, double w, double h, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrWork> works, global::Microsoft.FSharp.Core.FSharpOption<string> pairLeft, global::Microsoft.FSharp.Core.FSharpOption<string> pairRight, global::Microsoft.FSharp.Collections.FSharpList<string> calledBy)
      {
      this.instanceId = instanceId;
      // The system argument goes into the field called name, and the System property reads it
      // back.
      this.name = system;
      this.kind = kind;
      // x and w are stored in x2 and w2, and y and h in fields of the same names.
      this.x2 = x;
      this.y = y;
      this.w2 = w;
      this.h = h;
      this.works2 = works;
      // pairLeft is stored in alias, which PairLeft returns.
      this.alias = pairLeft;
      this.pairRight = pairRight;
      this.calledBy = calledBy;
      }
    /// <summary>
    /// The Field indices 0 to 10 give the record's field order for F# reflection and %A printing.
    /// They must stay in constructor parameter order.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string InstanceId
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        return this.instanceId;
        }
      }
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public string System
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        // Returns name, which holds the constructor's system argument.
        return this.name;
        }
      }
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public HostScada.AssetKind Kind
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        // Returns the AssetKind given at construction. Use its Id for a lowercase string.
        return this.kind;
        }
      }
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public double X
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        // Returns x2, which holds the constructor's x argument.
        return this.x2;
        }
      }
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public double Y
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        return this.y;
        }
      }
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    public double W
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        // Returns w2, which holds the constructor's w argument.
        return this.w2;
        }
      }
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
    public double H
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        return this.h;
        }
      }
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
    public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrWork> Works
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        // Returns works2. An empty list is a valid value, meaning the device has no works.
        return this.works2;
        }
      }
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
    public global::Microsoft.FSharp.Core.FSharpOption<string> PairLeft
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        // Returns alias, which holds the constructor's pairLeft argument. Check the option before
        // reading its Value.
        return this.alias;
        }
      }
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
    public global::Microsoft.FSharp.Core.FSharpOption<string> PairRight
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        // Returns the optional right pair name. None is null, so call members on the option only
        // after checking it.
        return this.pairRight;
        }
      }
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
    public global::Microsoft.FSharp.Collections.FSharpList<string> CalledBy
      {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
        {
        // Returns the caller names. The list may be empty.
        return this.calledBy;
        }
      }
    public override string ToString()
      {
      // Prints the record in F#'s %A layout with field names in CompilationMapping order. Nested
      // values such as Kind and Works use their own %A form, so Kind appears as its case name.
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<HostScada.DeviceInst, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<HostScada.DeviceInst, string>, global::Microsoft.FSharp.Core.Unit, string, string, HostScada.DeviceInst>("%+A")).Invoke(this);
      }
    }
  /// <summary>
  /// A stateless function object for F# collection functions such as List.map or Set.ofList,
  /// equivalent to fun w -&gt; w.Id.ToLowerInvariant().
  /// </summary>
  [global::System.Serializable]
  internal sealed class WorkIdLowercaser : FSharpFunc<IrWork, string>
    {
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal WorkIdLowercaser()
      {
      }
    public override string Invoke(IrWork w)
      {
      // Lowercases with the invariant culture, so the result does not depend on the current
      // culture. For example, "PickPart" becomes "pickpart". A null w or a null Id throws
      // NullReferenceException.
      return w.Id.ToLowerInvariant();
      }
    /// <summary>
    /// One shared instance is enough because Invoke keeps no state between calls.
    /// </summary>
    internal static readonly HostScada.WorkIdLowercaser Instance = new HostScada.WorkIdLowercaser();
    }
  [global::System.Serializable]
  internal sealed partial class NameMatcher : FSharpFunc<string, bool>
    {
    /// <summary>
    /// The string captured when this string-to-bool predicate is created. It is a public field.
    /// </summary>
    public string Name;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal NameMatcher(string name)
      {
      // Stores the given name as is, with no null check or case change.
      this.Name = name;
      }
    }
  [global::System.Serializable]
  internal sealed partial class WorkNameMatcher : FSharpFunc<string, bool>
    {
    /// <summary>
    /// The work name captured for this string-to-bool predicate. Like Name above, it is a public
    /// field.
    /// </summary>
    public string WorkName;
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal WorkNameMatcher(string workName)
      {
      // Stores the given work name as is, with no null check or case change.
      this.WorkName = workName;
      }
    }
  }

}
