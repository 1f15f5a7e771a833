/*
 * Defines the endpoint data as two types: an item that pairs a reference string with an
 * EndpointRole, and an endpoint value that is exactly one of three cases (a single item, a group
 * of items held in an F# list, or one shared exit value). Both types supply their own equality,
 * ordering and hashing, built on the same rule: compare the case first, then the stored data field
 * by field, with ordinal string comparison and the role's own comparer. Callers build endpoints
 * through the static NewSingleEndpoint, NewGroupEndpoint and ExitEndpoint members, test the case
 * with the Is properties or Tag, and read a uniform list of items through Items. The nested proxy
 * classes only change what a debugger shows for each case.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace Melronor.Core;

/// <summary>
/// Immutable record with two fields, Ref and Role. Equality, hashing and ordering all look at both
/// fields, with Ref checked first and Role second, so two items are equal only when the strings
/// match ordinally and the roles are equal.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class EndpointItem : IEquatable<EndpointItem>, global::System.Collections.IStructuralEquatable, global::System.IComparable<EndpointItem>, global::System.IComparable, global::System.Collections.IStructuralComparable
{
  /// <summary>
  /// Backing store for Ref; set once in the constructor and never reassigned in this file, and it
  /// may be null.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal string refValue;

  /// <summary>
  /// Backing store for Role; like refValue it is only written by the constructor.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal global::Melronor.Core.EndpointRole roleValue;

  /// <summary>
  /// The index in the mapping attribute gives this field's position in the record, 0 for Ref and 1
  /// for Role, for F# reflection and formatting.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
  public string Ref
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return refValue;
    }
  }

  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
  public global::Melronor.Core.EndpointRole Role
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return roleValue;
    }
  }

  /// <summary>
  /// The DynamicDependency attribute keeps this type's fields and properties from being trimmed, so
  /// reflection-based formatting such as ToString's %A can still find them.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(EndpointItem))]
  public EndpointItem(string @ref, global::Melronor.Core.EndpointRole role)
  {
    // No argument checks: a null reference string is stored as given, and the hashing, equality
    // and comparison below all allow for it.
    this.refValue = @ref;
    this.roleValue = role;
  }

  /// <summary>
  /// Uses F# structured printing (%+A), which reads the record's fields through reflection and
  /// prints them by name.
  /// </summary>
  public override string ToString()
  {
    return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Core.EndpointItem>("%+A")).Invoke(this);
  }

  /// <summary>
  /// Orders first by the reference string with ordinal comparison, then by role. For example, ("a",
  /// r1) sorts before ("b", r0) whatever the roles are, because the strings already differ. A null
  /// argument sorts before this instance (result 1), and the same instance compares equal at once.
  /// </summary>
  public int CompareTo(EndpointItem obj)
  {
    return ((object)this == (object)obj) ? 0 : ((object)this == null) ? -1 : ((object)obj == null) ? 1 : ((global::System.Func<int>)(() =>
    {
      int num = 0;
      global::System.Collections.IComparer comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      // Ordinal comparison goes by character code and ignores culture, so "B" sorts before "a". A
      // null string sorts before any non-null string, and two nulls are equal.
      num = string.CompareOrdinal(this.refValue, obj.refValue);
      int c = num;
      if (c != 0)
      {
        return c;
      }
      else
      {
        // The role is compared only when the strings tie, and F#'s generic comparer is passed on
        // to it, so this overload does not take a comparer from the caller.
        comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        global::Melronor.Core.EndpointRole role = this.roleValue;
        global::Melronor.Core.EndpointRole obj2 = obj.roleValue;
        return role.CompareTo(obj2, comparer);
      }
    }))();
  }

  /// <summary>
  /// The cast throws InvalidCastException when given an object that is not an EndpointItem. A null
  /// argument casts to null and so returns 1.
  /// </summary>
  public int CompareTo(object obj)
  {
    return CompareTo((global::Melronor.Core.EndpointItem)obj);
  }

  /// <summary>
  /// Structural overload: the steps are the same as CompareTo(EndpointItem), but the caller's
  /// comparer reaches the role comparison. The cast comes before the reference checks, so an object
  /// of the wrong type throws even before the other checks run.
  /// </summary>
  public int CompareTo(object obj, global::System.Collections.IComparer comp)
  {
    EndpointItem obj2 = (global::Melronor.Core.EndpointItem)obj;
    return ((object)this == (object)obj) ? 0 : ((object)this == null) ? -1 : ((object)obj == null) ? 1 : ((global::System.Func<int>)(() =>
    {
      int num = 0;
      num = string.CompareOrdinal(this.refValue, obj2.refValue);
      int c = num;
      if (c != 0)
      {
        return c;
      }
      else
      {
        global::Melronor.Core.EndpointRole role = this.roleValue;
        global::Melronor.Core.EndpointRole obj3 = obj2.roleValue;
        // Here the caller-supplied comparer is used instead of the generic one, which lets a Group
        // endpoint's list comparison pass its comparer down to each item's role.
        return role.CompareTo(obj3, comp);
      }
    }))();
  }

  /// <summary>
  /// Mixes the role hash first and the Ref hash second into one accumulator. Each step computes
  /// constant + fieldHash + ((acc &lt;&lt; 6) + (acc &gt;&gt; 2)). On the first step acc is 0, so
  /// the shift term is 0 and acc becomes constant + roleHash. The second step then adds the Ref
  /// hash plus the shifted value of that result.
  /// </summary>
  public int GetHashCode(global::System.Collections.IEqualityComparer comp)
  {
    return (((object)this != null) ? ((global::System.Func<int>)(() =>
    {
      int num = 0;
      num = -1640531527 + (this.roleValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      int num2 = -1640531527;
      string obj = this.refValue;
      // The Ref hash comes from string.GetHashCode and not from the supplied comparer. A null Ref
      // adds 0, which matches the equality methods, where two null Refs are equal.
      int hashValue = (obj == null) ? 0 : obj.GetHashCode();

      num = num2 + (hashValue + ((num << 6) + (num >> 2)));
      return num;
    }))() : 0);
  }

  /// <summary>
  /// Uses F#'s generic equality comparer, so the hash agrees with the comparer-less Equals below
  /// for role values.
  /// </summary>
  public override int GetHashCode()
  {
    return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// Structural equality: same instance, or a non-null item whose Ref matches by ordinal string
  /// equality and whose Role is equal under the supplied comparer. static string.Equals treats two
  /// nulls as equal and one null as unequal.
  /// </summary>
  public bool Equals(EndpointItem obj, global::System.Collections.IEqualityComparer comp)
  {
    return (((object)this != null) ? object.ReferenceEquals(this, obj) || ((!object.ReferenceEquals(obj, null)) && (string.Equals(this.refValue, obj.refValue) && this.roleValue.Equals(obj.roleValue, comp))) : (object)obj == null);
  }

  /// <summary>
  /// Any object that is not an EndpointItem, null included, gives false, and no exception is
  /// thrown.
  /// </summary>
  public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
  {
    EndpointItem a = this;
    EndpointItem obj2 = obj as global::Melronor.Core.EndpointItem;
    return obj2 != null ? a.Equals(obj2, comp) : false;
  }

  /// <summary>
  /// Same result as the structural overload for the Ref part: reference equality first, then both
  /// strings must be non-null and ordinally equal. The role is compared with its own Equals,
  /// without a comparer.
  /// </summary>
  public bool Equals(global::Melronor.Core.EndpointItem obj)
  {
    return (((object)this != null) ? object.ReferenceEquals(this, obj) || ((!object.ReferenceEquals(obj, null)) && ((object.ReferenceEquals(this.refValue, obj.refValue) || this.refValue != null && obj.refValue != null && global::System.String.Equals(this.refValue, obj.refValue)) && this.roleValue.Equals(obj.roleValue))) : (object)obj == null);
  }

  /// <summary>
  /// The override sends matching objects to the typed Equals above, so Dictionary and HashSet
  /// lookups use the same rules as GetHashCode().
  /// </summary>
  public override bool Equals(object obj)
  {
    EndpointItem obj2 = obj as global::Melronor.Core.EndpointItem;
    return obj2 != null ? Equals(obj2) : false;
  }
}

/// <summary>
/// Union-style base class with three cases, tagged 0 (SingleEndpoint), 1 (GroupEndpoint) and 2
/// (exit). Tag values decide the order between cases, so every single endpoint sorts before every
/// group, and every group before the exit endpoint.
/// </summary>
[Serializable]
[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
[global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
public abstract class Endpoint : IEquatable<Endpoint>, global::System.Collections.IStructuralEquatable, global::System.IComparable<Endpoint>, global::System.IComparable, global::System.Collections.IStructuralComparable
{
  /// <summary>
  /// The one shared exit instance, created when the type is first initialised. ExitEndpoint always
  /// returns it, so exit values usually compare equal by reference before any other check runs.
  /// </summary>
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly global::Melronor.Core.Endpoint _unique_ExitEndpoint = new _ExitEndpoint();

  /// <summary>
  /// The constructor is internal, so code outside this assembly cannot add new cases. The case
  /// checks all over this class rely on the three nested types being the only subclasses.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Endpoint))]
  [global::System.Diagnostics.DebuggerNonUserCode]
  internal Endpoint()
  {
  }

  /// <summary>
  /// The index in the mapping attribute (0 here, 1 for groups, 2 for exit) matches the value Tag
  /// returns for that case.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
  [global::System.Diagnostics.DebuggerNonUserCode]
  public static global::Melronor.Core.Endpoint NewSingleEndpoint(global::Melronor.Core.EndpointItem item)
  {
    return new SingleEndpoint(item);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  public bool IsSingleEndpoint
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return (object)this is global::Melronor.Core.Endpoint.SingleEndpoint;
    }
  }

  /// <summary>
  /// The list is stored as given. Nothing here rejects an empty list or duplicate items, and the
  /// order of the list affects both equality and ordering.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
  [global::System.Diagnostics.DebuggerNonUserCode]
  public static global::Melronor.Core.Endpoint NewGroupEndpoint(global::Microsoft.FSharp.Collections.FSharpList<EndpointItem> item)
  {
    return new GroupEndpoint(item);
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  public bool IsGroupEndpoint
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return (object)this is global::Melronor.Core.Endpoint.GroupEndpoint;
    }
  }

  /// <summary>
  /// Returns the shared instance, not a new object, so every call yields the same reference.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  public static global::Melronor.Core.Endpoint ExitEndpoint
  {
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return _unique_ExitEndpoint;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  public bool IsExitEndpoint
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return (object)this is global::Melronor.Core.Endpoint._ExitEndpoint;
    }
  }

  /// <summary>
  /// Numeric case index. It tests for the exit type first and the group type second; anything else,
  /// single endpoints included, gives 0.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCode]
  [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  public int Tag
  {
    [global::System.Diagnostics.DebuggerNonUserCode]
    get
    {
      return ((object)this is global::Melronor.Core.Endpoint._ExitEndpoint) ? 2 : ((object)this is global::Melronor.Core.Endpoint.GroupEndpoint) ? 1 : 0;
    }
  }

  /// <summary>
  /// Backs the DebuggerDisplay attribute on this class and its cases. It uses the same F#
  /// structured printing as ToString, with a different format specifier, and returns object to fit
  /// the attribute's expression.
  /// </summary>
  [global::System.Runtime.CompilerServices.SpecialName]
  [global::System.Diagnostics.DebuggerNonUserCode]
  internal object __DebugDisplay()
  {
    return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.Endpoint, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.Endpoint, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
  }

  public override string ToString()
  {
    return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.Endpoint, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.Endpoint, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Core.Endpoint>("%+A")).Invoke(this);
  }

  /// <summary>
  /// Compares the case tags first; when they differ, the result is their difference. For example,
  /// single (0) against exit (2) gives 0 − 2 = −2, and exit against group gives 2 − 1 = 1. Only
  /// equal tags lead to comparing the contents.
  /// </summary>
  public int CompareTo(Endpoint obj)
  {
    return ((object)this == (object)obj) ? 0 : ((object)this == null) ? -1 : ((object)obj == null) ? 1 : ((global::System.Func<int>)(() =>
    {
      int num = (((object)this is global::Melronor.Core.Endpoint._ExitEndpoint) ? 2 : ((object)this is global::Melronor.Core.Endpoint.GroupEndpoint) ? 1 : 0);
      int num2 = (((object)obj is global::Melronor.Core.Endpoint._ExitEndpoint) ? 2 : ((object)obj is global::Melronor.Core.Endpoint.GroupEndpoint) ? 1 : 0);
      // When the tags are equal, the cast of obj to the matching case type below cannot fail.
      return (num == num2) ? ((global::System.Func<int>)(() =>
      {
        global::Melronor.Core.Endpoint ep = this;
        global::Melronor.Core.Endpoint.SingleEndpoint x;
        global::Melronor.Core.Endpoint.GroupEndpoint x2;

        if ((object)(x = ep as global::Melronor.Core.Endpoint.SingleEndpoint) != null)
        {
          global::Melronor.Core.Endpoint.SingleEndpoint y3 = (global::Melronor.Core.Endpoint.SingleEndpoint)(object)obj;
          global::System.Collections.IComparer comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          EndpointItem arg00 = x.item;
          global::Melronor.Core.EndpointItem arg10 = y3.item;
          // Calls the item's structural CompareTo, so the ordering is Ref first, then Role under
          // F#'s generic comparer.
          return arg00.CompareTo(arg10, comparer);
        }
        else if ((object)(x2 = ep as global::Melronor.Core.Endpoint.GroupEndpoint) != null)
        {
          global::Melronor.Core.Endpoint.GroupEndpoint y4 = (global::Melronor.Core.Endpoint.GroupEndpoint)(object)obj;
          global::System.Collections.IComparer comparer2 = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
          global::Microsoft.FSharp.Collections.FSharpList<EndpointItem> arg0 = x2.item;
          global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.EndpointItem> arg1 = y4.item;
          // F# lists compare element by element, left to right, and the first difference decides.
          // When one list is a prefix of the other, the shorter list sorts first.
          return arg0.CompareTo(arg1, comparer2);
        }
        else
        {
          // Reached only by two exit values that are different instances, and those always compare
          // equal.
          return 0;
        }
      }))() : (num - num2);
    }))();
  }

  /// <summary>
  /// The cast throws for non-Endpoint objects. A null argument gives 1, because this instance sorts
  /// after null.
  /// </summary>
  public int CompareTo(object obj)
  {
    return CompareTo((global::Melronor.Core.Endpoint)obj);
  }

  /// <summary>
  /// Same ordering as CompareTo(Endpoint), but the caller's comparer is threaded down through the
  /// list and each item to the role comparison, with no fixed generic comparer.
  /// </summary>
  public int CompareTo(object obj, global::System.Collections.IComparer comp)
  {
    Endpoint obj2 = (global::Melronor.Core.Endpoint)obj;
    return ((object)this == (object)obj) ? 0 : ((object)this == null) ? -1 : ((object)obj == null) ? 1 : ((global::System.Func<int>)(() =>
    {
      int num = (((object)this is global::Melronor.Core.Endpoint._ExitEndpoint) ? 2 : ((object)this is global::Melronor.Core.Endpoint.GroupEndpoint) ? 1 : 0);
      int num2 = (((object)obj2 is global::Melronor.Core.Endpoint._ExitEndpoint) ? 2 : ((object)obj2 is global::Melronor.Core.Endpoint.GroupEndpoint) ? 1 : 0);
      return (num == num2) ? ((global::System.Func<int>)(() =>
      {
        global::Melronor.Core.Endpoint ep = this;
        global::Melronor.Core.Endpoint.SingleEndpoint x;
        global::Melronor.Core.Endpoint.GroupEndpoint x2;

        if ((object)(x = ep as global::Melronor.Core.Endpoint.SingleEndpoint) != null)
        {
          // The item is boxed so that the EndpointItem.CompareTo(object, IComparer) overload is
          // chosen, which keeps the caller's comparer.
          return x.item.CompareTo((object)((global::Melronor.Core.Endpoint.SingleEndpoint)(object)obj2).item, comp);
        }
        else if ((object)(x2 = ep as global::Melronor.Core.Endpoint.GroupEndpoint) != null)
        {
          return x2.item.CompareTo((object)((global::Melronor.Core.Endpoint.GroupEndpoint)(object)obj2).item, comp);
        }
        else
        {
          return 0;
        }
      }))() : (num - num2);
    }))();
  }

  /// <summary>
  /// Seeds the accumulator with the case tag and mixes in the payload hash once. A single endpoint
  /// starts from 0, so its shift term is 0 and its hash is constant + itemHash. A group starts from
  /// 1, so the term is (1 &lt;&lt; 6) + (1 &gt;&gt; 2) = 64 and its hash is constant + listHash +
  /// 64. This keeps a single item apart from a one-item group holding the same item.
  /// </summary>
  public int GetHashCode(global::System.Collections.IEqualityComparer comp)
  {
    return (((object)this != null) ? ((global::System.Func<int>)(() =>
    {
      int num = 0;
      global::Melronor.Core.Endpoint ep = this;
      global::Melronor.Core.Endpoint.SingleEndpoint x;
      global::Melronor.Core.Endpoint.GroupEndpoint x2;

      if ((object)(x = ep as global::Melronor.Core.Endpoint.SingleEndpoint) != null)
      {
        num = 0;
        num = -1640531527 + (x.item.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        return num;
      }
      else if ((object)(x2 = ep as global::Melronor.Core.Endpoint.GroupEndpoint) != null)
      {
        num = 1;
        num = -1640531527 + (x2.item.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        return num;
      }
      else
      {
        // The exit case carries no data, so its hash is just its tag, 2.
        return ((object)this is global::Melronor.Core.Endpoint._ExitEndpoint) ? 2 : ((object)this is global::Melronor.Core.Endpoint.GroupEndpoint) ? 1 : 0;
      }
    }))() : 0);
  }

  public override int GetHashCode()
  {
    return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
  }

  /// <summary>
  /// Structural equality: the tags must match and then the payloads, with the caller's comparer
  /// passed down. Two exit values are equal as soon as their tags match.
  /// </summary>
  public bool Equals(Endpoint obj, global::System.Collections.IEqualityComparer comp)
  {
    return (((object)this != null) ? object.ReferenceEquals(this, obj) || ((!object.ReferenceEquals(obj, null)) && (((((object)this is global::Melronor.Core.Endpoint._ExitEndpoint) ? 2 : ((object)this is global::Melronor.Core.Endpoint.GroupEndpoint) ? 1 : 0) == ((((object)obj is global::Melronor.Core.Endpoint._ExitEndpoint) ? 2 : ((object)obj is global::Melronor.Core.Endpoint.GroupEndpoint) ? 1 : 0)) && (((object)this is global::Melronor.Core.Endpoint.SingleEndpoint) ? ((global::System.Func<bool>)(() =>
    {
      global::Melronor.Core.Endpoint.SingleEndpoint ep = (global::Melronor.Core.Endpoint.SingleEndpoint)(object)this;
      global::Melronor.Core.Endpoint.SingleEndpoint ep2 = (global::Melronor.Core.Endpoint.SingleEndpoint)(object)obj;
      // Uses EndpointItem.Equals(EndpointItem, comp), so Ref is compared by ordinal string
      // equality and Role by the supplied comparer.
      return ep.item.Equals(ep2.item, comp);
    }))() : (((object)this is global::Melronor.Core.Endpoint.GroupEndpoint) ? ((global::System.Func<bool>)(() =>
    {
      global::Melronor.Core.Endpoint.GroupEndpoint ep3 = (global::Melronor.Core.Endpoint.GroupEndpoint)(object)this;
      global::Melronor.Core.Endpoint.GroupEndpoint ep4 = (global::Melronor.Core.Endpoint.GroupEndpoint)(object)obj;
      // The list is boxed so that the list's structural Equals is called; it compares lengths and
      // items in order, with the given comparer.
      return ep3.item.Equals((object)ep4.item, comp);
    }))() : true))))) : (object)obj == null);
  }

  /// <summary>
  /// Any object that is not an Endpoint, null included, gives false.
  /// </summary>
  public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
  {
    Endpoint a = this;
    Endpoint obj2 = obj as global::Melronor.Core.Endpoint;
    return obj2 != null ? a.Equals(obj2, comp) : false;
  }

  /// <summary>
  /// Gives every case the same shape as a list of items. A group returns its stored list as it is.
  /// A single endpoint returns a new one-element list. The exit case returns a new list holding one
  /// item built with the reference "exit" and EndpointRole.ExitRole. For the single and exit cases
  /// a new list is built on every read.
  /// </summary>
  public global::Microsoft.FSharp.Collections.FSharpList<EndpointItem> Items
  {
    get
    {
      global::Melronor.Core.Endpoint ep = this;
      global::Melronor.Core.Endpoint.GroupEndpoint x;
      // The group check must come first and the exit check second, because the last branch casts
      // to SingleEndpoint without testing and relies on only three cases existing.
      return ((object)(x = ep as global::Melronor.Core.Endpoint.GroupEndpoint) != null) ? x.item : ((ep is global::Melronor.Core.Endpoint._ExitEndpoint) ? ListModule.OfArray<global::Melronor.Core.EndpointItem>(new global::Melronor.Core.EndpointItem[1]
      {
        new global::Melronor.Core.EndpointItem("exit", global::Melronor.Core.EndpointRole.ExitRole)
      }) : ListModule.OfArray<global::Melronor.Core.EndpointItem>(new global::Melronor.Core.EndpointItem[1]
    {
      ((global::Melronor.Core.Endpoint.SingleEndpoint)(object)this).item
    }));
    }
  }

  /// <summary>
  /// Same case and tag checks as the structural overload, but without a comparer: single items use
  /// EndpointItem.Equals(EndpointItem), and group lists use F# generic equality.
  /// </summary>
  public bool Equals(Endpoint obj)
  {
    return (((object)this != null) ? object.ReferenceEquals(this, obj) || ((!object.ReferenceEquals(obj, null)) && (((((object)this is global::Melronor.Core.Endpoint._ExitEndpoint) ? 2 : ((object)this is global::Melronor.Core.Endpoint.GroupEndpoint) ? 1 : 0) == ((((object)obj is global::Melronor.Core.Endpoint._ExitEndpoint) ? 2 : ((object)obj is global::Melronor.Core.Endpoint.GroupEndpoint) ? 1 : 0)) && (((object)this is global::Melronor.Core.Endpoint.SingleEndpoint) ? ((global::System.Func<bool>)(() =>
    {
      global::Melronor.Core.Endpoint.SingleEndpoint ep = (global::Melronor.Core.Endpoint.SingleEndpoint)(object)this;
      global::Melronor.Core.Endpoint.SingleEndpoint ep2 = (global::Melronor.Core.Endpoint.SingleEndpoint)(object)obj;
      return ep.item.Equals(ep2.item);
    }))() : (((object)this is global::Melronor.Core.Endpoint.GroupEndpoint) ? ((global::System.Func<bool>)(() =>
    {
      global::Melronor.Core.Endpoint.GroupEndpoint ep3 = (global::Melronor.Core.Endpoint.GroupEndpoint)(object)this;
      global::Melronor.Core.Endpoint.GroupEndpoint ep4 = (global::Melronor.Core.Endpoint.GroupEndpoint)(object)obj;
      // F# generic equality compares the two lists element by element, using each EndpointItem's
      // Equals.
      return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<EndpointItem>>(ep3.item, ep4.item);
    }))() : true))))) : (object)obj == null);
  }

  /// <summary>
  /// The override that hashed collections call. It sends Endpoint arguments to Equals(Endpoint) and
  /// returns false for anything else.
  /// </summary>
  public override bool Equals(object obj)
  {
    Endpoint obj2 = obj as global::Melronor.Core.Endpoint;
    return obj2 != null ? Equals(obj2) : false;
  }

  /// <summary>
  /// Case holding exactly one EndpointItem. It is created only through Endpoint.NewSingleEndpoint,
  /// since its constructor is internal.
  /// </summary>
  [Serializable]
  [global::System.Runtime.CompilerServices.SpecialName]
  [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
  [global::System.Diagnostics.DebuggerTypeProxy(typeof(SingleEndpointDebugTypeProxy))]
  public class SingleEndpoint : Endpoint
  {
    /// <summary>
    /// The item is read directly by the comparison, hashing and Items code in the base class and by
    /// the debug proxy, and it is not changed after construction.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly global::Melronor.Core.EndpointItem item;

    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Endpoint))]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal SingleEndpoint(EndpointItem item)
    {
      this.item = item;
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public global::Melronor.Core.EndpointItem Item
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return item;
      }
    }
  }

  /// <summary>
  /// Case holding an F# list of items, created only through Endpoint.NewGroupEndpoint.
  /// </summary>
  [Serializable]
  [global::System.Runtime.CompilerServices.SpecialName]
  [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
  [global::System.Diagnostics.DebuggerTypeProxy(typeof(GroupEndpointDebugTypeProxy))]
  public class GroupEndpoint : Endpoint
  {
    /// <summary>
    /// The list is immutable, so sharing it through Items and the Item property cannot change this
    /// endpoint's equality or hash.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly global::Microsoft.FSharp.Collections.FSharpList<EndpointItem> item;

    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Endpoint))]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal GroupEndpoint(global::Microsoft.FSharp.Collections.FSharpList<EndpointItem> item)
    {
      this.item = item;
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public global::Microsoft.FSharp.Collections.FSharpList<EndpointItem> Item
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return item;
      }
    }
  }

  /// <summary>
  /// Data-less case for the exit endpoint. It is internal, so callers outside the assembly reach it
  /// only through Endpoint.ExitEndpoint and test for it with IsExitEndpoint or Tag.
  /// </summary>
  [Serializable]
  [global::System.Runtime.CompilerServices.SpecialName]
  [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
  [global::System.Diagnostics.DebuggerTypeProxy(typeof(ExitEndpointDebugTypeProxy))]
  internal class _ExitEndpoint : Endpoint
  {
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Endpoint))]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal _ExitEndpoint()
    {
    }
  }

  /// <summary>
  /// Debugger view for a single endpoint: shows only its Item and hides the raw field.
  /// </summary>
  [global::System.Runtime.CompilerServices.SpecialName]
  internal class SingleEndpointDebugTypeProxy
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal Endpoint.SingleEndpoint _obj;

    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Endpoint))]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public SingleEndpointDebugTypeProxy(Endpoint.SingleEndpoint obj)
    {
      _obj = obj;
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public EndpointItem Item
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return _obj.item;
      }
    }
  }

  /// <summary>
  /// Debugger view for a group endpoint: shows its list of items as Item.
  /// </summary>
  [global::System.Runtime.CompilerServices.SpecialName]
  internal class GroupEndpointDebugTypeProxy
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal Endpoint.GroupEndpoint _obj;

    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Endpoint))]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public GroupEndpointDebugTypeProxy(Endpoint.GroupEndpoint obj)
    {
      _obj = obj;
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public Microsoft.FSharp.Collections.FSharpList<EndpointItem> Item
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return _obj.item;
      }
    }
  }

  /// <summary>
  /// Debugger view for the exit case. It exposes no members, so the debugger shows no fields for
  /// it.
  /// </summary>
  [global::System.Runtime.CompilerServices.SpecialName]
  internal class ExitEndpointDebugTypeProxy
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal _ExitEndpoint _obj;

    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Endpoint))]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public ExitEndpointDebugTypeProxy(_ExitEndpoint obj)
    {
      _obj = obj;
    }
  }
}
