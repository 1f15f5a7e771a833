/*
 * Builds the F# function objects and the record that AasType2Model uses when it produces AAS
 * output. One group of closures rewrites submodel references, changing the old submodel id to a
 * new one. Another group keeps IR works, scoped variables, observes and API rounds that match a
 * system name. Selectors pull out declarations, names, ids and flow names. A mapper turns each IO
 * binding entry into a port collection. Each closure stores its captured values in fields set by
 * its constructor and does its work in Invoke, so it can be passed to F# list, set, map and seq
 * functions. SystemSeqRefIndex groups a submodel id with lookup maps and compares, hashes and
 * equates them structurally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
  public static partial class AasType2Model
  {
    /// <summary>
    /// Curried two-step function from string, then int, to string. Invoke applies only the string
    /// argument to PartialFunc and wraps the partial result in IntStringFunc, so the int step is
    /// also reached through a wrapper object.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringIntClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      /// <summary>
      /// Curried function this closure forwards to. It is set once by the constructor and hidden
      /// from the debugger view.
      /// </summary>
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> PartialFunc;

      [DebuggerNonUserCode]
      internal CurriedStringIntClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> partialFunc)
      {
        this.PartialFunc = partialFunc;
      }

      /// <summary>
      /// Calls PartialFunc with the first argument right away, so any work the inner function does
      /// on that argument happens now and not when the int is supplied.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> arg20 = this.PartialFunc.Invoke(arg10);
        return new global::Melronor.Aas.AasType2Model.IntStringFunc(arg20);
      }
    }

    /// <summary>
    /// Record grouping one submodel id with five lookup maps. Its comparison, equality and hashing
    /// are all structural: two instances with equal ids and equal map contents compare as 0, are
    /// Equals and hash the same.
    /// </summary>
    [Serializable]
    [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class SystemSeqRefIndex : global::System.IEquatable<global::Melronor.Aas.AasType2Model.SystemSeqRefIndex>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Aas.AasType2Model.SystemSeqRefIndex>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
      /// <summary>
      /// Submodel id. Comparison and equality check it first, and hashing mixes it in last.
      /// </summary>
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string submodelId;

      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Collections.FSharpMap<string, int> flowIndexByName;

      /// <summary>
      /// Map from a string key to an (int, int, bool) triple. The WorkCoordsByRef property exposes
      /// it under that name, even though the field name ends in 2.
      /// </summary>
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Collections.FSharpMap<string, global::System.Tuple<int, int, bool>> workCoordsByRef2;

      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Collections.FSharpMap<string, int> apiIndexByName;

      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Collections.FSharpMap<string, int> varIndexByName;

      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Collections.FSharpMap<string, int> obsIndexByName;

      /// <summary>
      /// The CompilationMapping indices 0 to 5 give the record's field order, and the constructor
      /// parameters follow the same order.
      /// </summary>
      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      internal string SubmodelId
      {
        [DebuggerNonUserCode]
        get
        {
          return this.submodelId;
        }
      }

      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      internal global::Microsoft.FSharp.Collections.FSharpMap<string, int> FlowIndexByName
      {
        [DebuggerNonUserCode]
        get
        {
          return this.flowIndexByName;
        }
      }

      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      internal global::Microsoft.FSharp.Collections.FSharpMap<string, global::System.Tuple<int, int, bool>> WorkCoordsByRef
      {
        [DebuggerNonUserCode]
        get
        {
          return this.workCoordsByRef2;
        }
      }

      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      internal global::Microsoft.FSharp.Collections.FSharpMap<string, int> ApiIndexByName
      {
        [DebuggerNonUserCode]
        get
        {
          return this.apiIndexByName;
        }
      }

      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
      internal global::Microsoft.FSharp.Collections.FSharpMap<string, int> VarIndexByName
      {
        [DebuggerNonUserCode]
        get
        {
          return this.varIndexByName;
        }
      }

      [CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
      internal global::Microsoft.FSharp.Collections.FSharpMap<string, int> ObsIndexByName
      {
        [DebuggerNonUserCode]
        get
        {
          return this.obsIndexByName;
        }
      }

      /// <summary>
      /// Stores each argument as given, with no null checks and no copying. FSharpMap values are
      /// immutable, so sharing the maps with the caller does not expose this record to changes
      /// through them.
      /// </summary>
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Aas.AasType2Model.SystemSeqRefIndex))]
      internal SystemSeqRefIndex(string submodelId, global::Microsoft.FSharp.Collections.FSharpMap<string, int> flowIndexByName, global::Microsoft.FSharp.Collections.FSharpMap<string, global::System.Tuple<int, int, bool>> workCoordsByRef, global::Microsoft.FSharp.Collections.FSharpMap<string, int> apiIndexByName, global::Microsoft.FSharp.Collections.FSharpMap<string, int> varIndexByName, global::Microsoft.FSharp.Collections.FSharpMap<string, int> obsIndexByName)
      {
        this.submodelId = submodelId;
        this.flowIndexByName = flowIndexByName;
        this.workCoordsByRef2 = workCoordsByRef;
        this.apiIndexByName = apiIndexByName;
        this.varIndexByName = varIndexByName;
        this.obsIndexByName = obsIndexByName;
      }

      /// <summary>
      /// F# "%+A" structured formatting prints the record with its field names and map contents. It
      /// walks every map, so the output grows with the map sizes.
      /// </summary>
      public override string ToString()
      {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Aas.AasType2Model.SystemSeqRefIndex, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Aas.AasType2Model.SystemSeqRefIndex, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Aas.AasType2Model.SystemSeqRefIndex>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Orders records by submodelId first, using an ordinal string comparison. Only when the ids
      /// are equal does it hand the remaining fields to esp. A null argument sorts before any
      /// non-null instance, so a non-null record compared with null returns 1.
      /// </summary>
      public int CompareTo(global::Melronor.Aas.AasType2Model.SystemSeqRefIndex obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            int result;
            // CompareOrdinal compares UTF-16 code units, so the result ignores culture and case
            // rules. For example, "B" (0x42) sorts before "a" (0x61), and "Sm1" against "Sm2" is
            // negative without any map being examined.
            result = string.CompareOrdinal(this.submodelId, obj.submodelId);
            if (result < 0)
              return result;
            else
            {
              // Any non-zero id result is returned as is, so callers must test only its sign, not
              // its size.
              if (result > 0)
                return result;
              else
                return global::Melronor.Aas.AasType2Model.esp(this, obj, null);
            }
          }
          else
            return 1;
        }
        else
        {
          if (obj != null)
            return -1;
          else
            return 0;
        }
      }

      /// <summary>
      /// Non-generic entry point. The cast throws InvalidCastException for an object of another
      /// type, while null casts to null and gives 1.
      /// </summary>
      public int CompareTo(object obj)
      {
        return this.CompareTo((global::Melronor.Aas.AasType2Model.SystemSeqRefIndex)obj);
      }

      /// <summary>
      /// Same ordering as the typed CompareTo, but the comparer is passed to esq for the fields
      /// after the id. The submodel id itself is always compared ordinally, whatever comparer is
      /// given.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp)
      {
        global::Melronor.Aas.AasType2Model.SystemSeqRefIndex obj2 = (global::Melronor.Aas.AasType2Model.SystemSeqRefIndex)obj;
        if (this != null)
        {
          // The argument is cast again here, and obj2 holds the same reference, so both null tests
          // agree.
          if ((global::Melronor.Aas.AasType2Model.SystemSeqRefIndex)obj != null)
          {
            int num = string.CompareOrdinal(this.submodelId, obj2.submodelId);
            if (num < 0)
              return num;
            else
            {
              if (num > 0)
                return num;
              else
                return global::Melronor.Aas.AasType2Model.esq(comp, this, obj2, null);
            }
          }
          else
            return 1;
        }
        else
        {
          if ((global::Melronor.Aas.AasType2Model.SystemSeqRefIndex)obj != null)
            return -1;
          else
            return 0;
        }
      }

      /// <summary>
      /// Folds the field hashes in reverse declaration order, obsIndexByName first and submodelId
      /// last. Each step computes num = -1640531527 + (h + (num &lt;&lt; 6) + (num &gt;&gt; 2)).
      /// Starting from 0, the first step gives -1640531527 + h(obsIndexByName). Because the shifts
      /// mix in the running value, swapping the contents of two maps usually changes the hash.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          int num = 0;
          // The map hashes go through the supplied comparer, so the result depends on that
          // comparer as well as on the keys and values.
          num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, int>>(comp, this.obsIndexByName) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, int>>(comp, this.varIndexByName) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, int>>(comp, this.apiIndexByName) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, global::System.Tuple<int, int, bool>>>(comp, this.workCoordsByRef2) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, int>>(comp, this.flowIndexByName) + ((num << 6) + (num >> 2)));
          int num2 = -1640531527;
          string text = this.submodelId;
          int num3;
          // A null submodel id contributes 0 rather than throwing, so records with a null id can
          // still be hashed.
          if (text == null)
            num3 = 0;
          else
            num3 = ((object)text).GetHashCode();
          num = num2 + (num3 + ((num << 6) + (num >> 2)));
          return num;
        }
        return 0;
      }

      /// <summary>
      /// Uses F#'s generic structural equality comparer, so the parameterless hash agrees with the
      /// structural Equals overloads.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Checks the submodel id with ordinal string.Equals, then the maps in declaration order
      /// (flow, work coordinates, api, var, obs) using the given comparer. It stops at the first
      /// mismatch, so later maps are not examined once an earlier field differs.
      /// </summary>
      internal bool Equals(global::Melronor.Aas.AasType2Model.SystemSeqRefIndex obj, global::System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (string.Equals(this.submodelId, obj.submodelId))
            {
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, int>>(comp, this.flowIndexByName, obj.flowIndexByName))
              {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, global::System.Tuple<int, int, bool>>>(comp, this.workCoordsByRef2, obj.workCoordsByRef2))
                {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, int>>(comp, this.apiIndexByName, obj.apiIndexByName))
                  {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, int>>(comp, this.varIndexByName, obj.varIndexByName))
                    {
                      return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, int>>(comp, this.obsIndexByName, obj.obsIndexByName);
                    }
                    else
                      return false;
                  }
                  else
                    return false;
                }
                else
                  return false;
              }
              else
                return false;
            }
            else
              return false;
          }
          else
            return false;
        }
        else
          return obj == null;
      }

      /// <summary>
      /// Arguments of another type, and null, give false without reaching the field checks.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
      {
        global::Melronor.Aas.AasType2Model.SystemSeqRefIndex obj2 = obj as global::Melronor.Aas.AasType2Model.SystemSeqRefIndex;
        if (obj2 != null)
          return this.Equals(obj2, comp);
        else
          return false;
      }

      /// <summary>
      /// Same field order as the comparer overload, but it uses F# ER equality, under which NaN
      /// equals itself. The maps hold only string keys and int, int-int-bool values, so for these
      /// fields the result matches plain structural equality.
      /// </summary>
      public bool Equals(global::Melronor.Aas.AasType2Model.SystemSeqRefIndex obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (string.Equals(this.submodelId, obj.submodelId))
            {
              if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, int>>(this.flowIndexByName, obj.flowIndexByName))
              {
                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, global::System.Tuple<int, int, bool>>>(this.workCoordsByRef2, obj.workCoordsByRef2))
                {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, int>>(this.apiIndexByName, obj.apiIndexByName))
                  {
                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, int>>(this.varIndexByName, obj.varIndexByName))
                    {
                      return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, int>>(this.obsIndexByName, obj.obsIndexByName);
                    }
                    else
                      return false;
                  }
                  else
                    return false;
                }
                else
                  return false;
              }
              else
                return false;
            }
            else
              return false;
          }
          else
            return false;
        }
        else
          return obj == null;
      }

      /// <summary>
      /// Returns false for null or for an object of another type, and otherwise uses the typed
      /// Equals above.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        global::Melronor.Aas.AasType2Model.SystemSeqRefIndex obj2 = obj as global::Melronor.Aas.AasType2Model.SystemSeqRefIndex;
        if (obj2 != null)
          return this.Equals(obj2);
        else
          return false;
      }
    }

    /// <summary>
    /// Rewrites one (type, value) key pair. Only a pair whose type is exactly "Submodel" and whose
    /// value equals oldSmId gets newSmId as its value. Every other pair comes back as a new tuple
    /// with the same values.
    /// </summary>
    [Serializable]
    internal sealed class SubmodelKeyRewriter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string>, global::System.Tuple<string, string>>
    {
      /// <summary>
      /// Submodel id to replace. The match is ordinal and case-sensitive, so "sm-A" does not match
      /// "sm-a".
      /// </summary>
      public string oldSmId;

      /// <summary>
      /// Id written in place of oldSmId in matching keys.
      /// </summary>
      public string newSmId;

      [DebuggerNonUserCode]
      internal SubmodelKeyRewriter(string oldSmId, string newSmId)
      {
        this.oldSmId = oldSmId;
        this.newSmId = newSmId;
      }

      public override global::System.Tuple<string, string> Invoke(global::System.Tuple<string, string> tupledArg)
      {
        string item = tupledArg.Item1;
        string item2 = tupledArg.Item2;
        // Example: with oldSmId "sm-old" and newSmId "sm-new", ("Submodel", "sm-old") becomes
        // ("Submodel", "sm-new"). ("Property", "sm-old") and ("submodel", "sm-old") stay as they
        // are, because the type must match "Submodel" exactly.
        if (string.Equals(item, "Submodel") && string.Equals(item2, this.oldSmId))
          return new global::System.Tuple<string, string>(item, this.newSmId);
        else
          return new global::System.Tuple<string, string>(item, item2);
      }
    }

    /// <summary>
    /// Element-level rewriter that passes both captured ids and each element to
    /// rewriteElementSubmodelRef, so it can be mapped over a list of elements.
    /// </summary>
    [Serializable]
    internal sealed class ElementSubmodelRefRewriter : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Aas.AasElementNode, Melronor.Aas.AasElementNode>
    {
      public string oldSmId;

      public string newSmId;

      [DebuggerNonUserCode]
      internal ElementSubmodelRefRewriter(string oldSmId, string newSmId)
      {
        this.oldSmId = oldSmId;
        this.newSmId = newSmId;
      }

      public override Melronor.Aas.AasElementNode Invoke(Melronor.Aas.AasElementNode el)
      {
        // Any recursion into child elements is up to rewriteElementSubmodelRef. This closure only
        // supplies the ids.
        return global::Melronor.Aas.AasType2Model.rewriteElementSubmodelRef(this.oldSmId, this.newSmId, el);
      }
    }

    /// <summary>
    /// Behaves the same as ElementSubmodelRefRewriter and forwards to rewriteElementSubmodelRef
    /// with the same two captured ids.
    /// </summary>
    [Serializable]
    internal sealed class ElementSubmodelRefRewriterAlt : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Aas.AasElementNode, Melronor.Aas.AasElementNode>
    {
      public string oldSmId;

      public string newSmId;

      [DebuggerNonUserCode]
      internal ElementSubmodelRefRewriterAlt(string oldSmId, string newSmId)
      {
        this.oldSmId = oldSmId;
        this.newSmId = newSmId;
      }

      public override Melronor.Aas.AasElementNode Invoke(Melronor.Aas.AasElementNode el)
      {
        return global::Melronor.Aas.AasType2Model.rewriteElementSubmodelRef(this.oldSmId, this.newSmId, el);
      }
    }

    /// <summary>
    /// Also identical in behaviour to ElementSubmodelRefRewriter. It forwards the captured ids and
    /// the element unchanged.
    /// </summary>
    [Serializable]
    internal sealed class ElementSubmodelRefRewriterSecond : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Aas.AasElementNode, Melronor.Aas.AasElementNode>
    {
      public string oldSmId;

      public string newSmId;

      [DebuggerNonUserCode]
      internal ElementSubmodelRefRewriterSecond(string oldSmId, string newSmId)
      {
        this.oldSmId = oldSmId;
        this.newSmId = newSmId;
      }

      public override Melronor.Aas.AasElementNode Invoke(Melronor.Aas.AasElementNode el)
      {
        return global::Melronor.Aas.AasType2Model.rewriteElementSubmodelRef(this.oldSmId, this.newSmId, el);
      }
    }

    [Serializable]
    internal sealed partial class IoBindingElementMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IoBindingEntry, Melronor.Aas.AasElementNode>
    {
      /// <summary>
      /// Submodel id passed to workCoordKeys when a TargetWork reference is built.
      /// </summary>
      public string targetSeqSmId;

      /// <summary>
      /// Lookup from a work key to an (int, int, bool) triple. Entries are looked up first by work
      /// id, then by qualified id.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpMap<string, global::System.Tuple<int, int, bool>> workCoordsByRef;

      [DebuggerNonUserCode]
      internal IoBindingElementMapper(string targetSeqSmId, global::Microsoft.FSharp.Collections.FSharpMap<string, global::System.Tuple<int, int, bool>> workCoordsByRef)
      {
        this.targetSeqSmId = targetSeqSmId;
        this.workCoordsByRef = workCoordsByRef;
      }

      /// <summary>
      /// One port: its name, a reference to the bound work when the work resolves in the
      /// coordinates (by work id first, then by qualified id), and the signal value.
      /// </summary>
      public override AasElementNode Invoke(global::Melronor.Ir.IoBindingEntry b)
      {
        // Children are added in a fixed order: PortName first, then TargetWork if found, then
        // SignalValue last.
        var children = new global::System.Collections.Generic.List<AasElementNode>();
        children.Add(propStr("PortName", null, b.QualifiedId));
        // F# None is null at runtime, so the ?? operator tries the QualifiedId key only when the
        // WorkId lookup finds nothing. A null id is looked up as "". For example, if WorkId is
        // null and QualifiedId is "Sys.W1", the key "" is tried first, then "Sys.W1".
        FSharpOption<global::System.Tuple<int, int, bool>> coord = MapModule.TryFind(b.WorkId ?? "", workCoordsByRef) ?? MapModule.TryFind(b.QualifiedId ?? "", workCoordsByRef);
        if (coord != null)
        {
          // Only a work that resolves gets a TargetWork reference, so ports whose work is missing
          // from the map have no TargetWork child.
          children.Add(makeModelRefWithConcept("TargetWork", "TargetWork", null, workCoordKeys(targetSeqSmId, coord.Value)));
        }
        // SignalValue is always created as false, whatever the binding holds.
        children.Add(propBool("SignalValue", null, false));
        // Children go through ensureUniqueSiblings before the collection is built, and
        // b.QualifiedId is used both for the scoped idShort and as the optional second argument.
        return AasElementNode.NewAasSmc(makeScopedIdShort("Port", b.QualifiedId), FSharpOption<string>.Some(b.QualifiedId), ensureUniqueSiblings(ListModule.OfSeq(children)));
      }
    }

    /// <summary>
    /// Predicate that keeps works whose SystemName equals sysName exactly, using an ordinal,
    /// case-sensitive comparison.
    /// </summary>
    [Serializable]
    internal sealed class WorkSystemNameFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, bool>
    {
      public string sysName;

      [DebuggerNonUserCode]
      internal WorkSystemNameFilter(string sysName)
      {
        this.sysName = sysName;
      }

      public override bool Invoke(global::Melronor.Ir.IrWork w)
      {
        // string.Equals is static, so a null SystemName does not throw, and it matches only a null
        // sysName.
        return string.Equals(w.SystemName, this.sysName);
      }
    }

    /// <summary>
    /// Projection from a scoped variable to its declaration. It has no captured state, so one
    /// shared Instance is enough.
    /// </summary>
    [Serializable]
    internal sealed class ScopedVariableDeclSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrScopedVariable, global::Melronor.Core.VariableDecl>
    {
      [DebuggerNonUserCode]
      internal ScopedVariableDeclSelector()
      {
      }

      public override global::Melronor.Core.VariableDecl Invoke(global::Melronor.Ir.IrScopedVariable v)
      {
        return v.Declaration;
      }

      internal static readonly global::Melronor.Aas.AasType2Model.ScopedVariableDeclSelector Instance = new global::Melronor.Aas.AasType2Model.ScopedVariableDeclSelector();
    }

    /// <summary>
    /// Keeps scoped variables whose SystemName equals sysName exactly. Two nulls match.
    /// </summary>
    [Serializable]
    internal sealed class ScopedVariableSystemFilter2 : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrScopedVariable, bool>
    {
      public string sysName;

      [DebuggerNonUserCode]
      internal ScopedVariableSystemFilter2(string sysName)
      {
        this.sysName = sysName;
      }

      public override bool Invoke(global::Melronor.Ir.IrScopedVariable v)
      {
        return string.Equals(v.SystemName, this.sysName);
      }
    }

    /// <summary>
    /// Projection from a scoped observe to its declaration, shared through Instance.
    /// </summary>
    [Serializable]
    internal sealed class ScopedObserveDeclSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrScopedObserve, global::Melronor.Core.ObserveDecl>
    {
      [DebuggerNonUserCode]
      internal ScopedObserveDeclSelector()
      {
      }

      public override global::Melronor.Core.ObserveDecl Invoke(global::Melronor.Ir.IrScopedObserve o)
      {
        return o.Declaration;
      }

      internal static readonly global::Melronor.Aas.AasType2Model.ScopedObserveDeclSelector Instance = new global::Melronor.Aas.AasType2Model.ScopedObserveDeclSelector();
    }

    /// <summary>
    /// Keeps scoped observes whose SystemName equals sysName exactly, using the same ordinal rule
    /// as the other system filters.
    /// </summary>
    [Serializable]
    internal sealed class ScopedObserveSystemFilter2 : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrScopedObserve, bool>
    {
      public string sysName;

      [DebuggerNonUserCode]
      internal ScopedObserveSystemFilter2(string sysName)
      {
        this.sysName = sysName;
      }

      public override bool Invoke(global::Melronor.Ir.IrScopedObserve o)
      {
        return string.Equals(o.SystemName, this.sysName);
      }
    }

    /// <summary>
    /// Maps a work to the two-element list [Id; SourceName]. The list always has two entries, even
    /// when the values are equal or null, so anything that collects them should expect duplicates.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdAndSourceNameList : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, FSharpList<string>>
    {
      [DebuggerNonUserCode]
      internal WorkIdAndSourceNameList()
      {
      }

      public override FSharpList<string> Invoke(global::Melronor.Ir.IrWork w)
      {
        return FSharpList<string>.Cons(w.Id, FSharpList<string>.Cons(w.SourceName, FSharpList<string>.Empty));
      }

      internal static readonly global::Melronor.Aas.AasType2Model.WorkIdAndSourceNameList Instance = new global::Melronor.Aas.AasType2Model.WorkIdAndSourceNameList();
    }

    /// <summary>
    /// Projects an API round to its ApiName, shared through Instance.
    /// </summary>
    [Serializable]
    internal sealed class ApiRoundNameSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrApiRound, string>
    {
      [DebuggerNonUserCode]
      internal ApiRoundNameSelector()
      {
      }

      public override string Invoke(global::Melronor.Ir.IrApiRound r)
      {
        return r.ApiName;
      }

      internal static readonly global::Melronor.Aas.AasType2Model.ApiRoundNameSelector Instance = new global::Melronor.Aas.AasType2Model.ApiRoundNameSelector();
    }

    /// <summary>
    /// Keeps API rounds whose SystemName equals sysName exactly.
    /// </summary>
    [Serializable]
    internal sealed class ApiRoundSystemFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrApiRound, bool>
    {
      public string sysName;

      [DebuggerNonUserCode]
      internal ApiRoundSystemFilter(string sysName)
      {
        this.sysName = sysName;
      }

      public override bool Invoke(global::Melronor.Ir.IrApiRound r)
      {
        return string.Equals(r.SystemName, this.sysName);
      }
    }

    /// <summary>
    /// Keeps an API declaration if its name is in roundApiNames, or if its CommandRef or
    /// ShortcutRef names an entry of sysWorkNamesSet.
    /// </summary>
    [Serializable]
    internal sealed class ApiDeclSystemFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.ApiDecl, bool>
    {
      public FSharpSet<string> sysWorkNamesSet;

      public FSharpSet<string> roundApiNames;

      [DebuggerNonUserCode]
      internal ApiDeclSystemFilter(FSharpSet<string> sysWorkNamesSet, FSharpSet<string> roundApiNames)
      {
        this.sysWorkNamesSet = sysWorkNamesSet;
        this.roundApiNames = roundApiNames;
      }

      public override bool Invoke(global::Melronor.Core.ApiDecl a)
      {
        // The round-name check comes first, so a declaration listed in roundApiNames is kept even
        // when it has no references.
        if (this.roundApiNames.Contains(a.Name))
          return true;

        FSharpOption<string> commandRef = a.CommandRef;
        // A missing CommandRef (None is null) counts as no match, and the ShortcutRef is then
        // tried.
        if (commandRef != null && this.sysWorkNamesSet.Contains(commandRef.Value))
          return true;

        FSharpOption<string> shortcutRef = a.ShortcutRef;
        if (shortcutRef == null)
          return false;
        // Example: with sysWorkNamesSet {"W1"}, a declaration with no CommandRef and ShortcutRef
        // "W1" is kept, while one with both refs missing and a name outside roundApiNames is
        // dropped.
        return this.sysWorkNamesSet.Contains(shortcutRef.Value);
      }
    }

    /// <summary>
    /// Projects a flow declaration to its Name, shared through Instance.
    /// </summary>
    [Serializable]
    internal sealed class FlowDeclNameSelector : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.FlowDecl, string>
    {
      [DebuggerNonUserCode]
      internal FlowDeclNameSelector()
      {
      }

      public override string Invoke(global::Melronor.Core.FlowDecl fl)
      {
        return fl.Name;
      }

      internal static readonly global::Melronor.Aas.AasType2Model.FlowDeclNameSelector Instance = new global::Melronor.Aas.AasType2Model.FlowDeclNameSelector();
    }

    /// <summary>
    /// Gives a work's flow name as an option. Null, empty and "root" flow names all become None.
    /// </summary>
    [Serializable]
    internal sealed class WorkFlowNameOption : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, FSharpOption<string>>
    {
      [DebuggerNonUserCode]
      internal WorkFlowNameOption()
      {
      }

      public override FSharpOption<string> Invoke(global::Melronor.Ir.IrWork w)
      {
        // The check for "root" is ordinal, so "root" gives None while "Root" gives Some("Root").
        if (string.IsNullOrEmpty(w.FlowName) || string.Equals(w.FlowName, "root"))
          return null;
        else
          return FSharpOption<string>.Some(w.FlowName);
      }

      internal static readonly global::Melronor.Aas.AasType2Model.WorkFlowNameOption Instance = new global::Melronor.Aas.AasType2Model.WorkFlowNameOption();
    }

    /// <summary>
    /// Projects a work declaration to its Uid, shared through Instance.
    /// </summary>
    [Serializable]
    internal sealed class WorkDeclUidSelector : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.WorkDecl, string>
    {
      [DebuggerNonUserCode]
      internal WorkDeclUidSelector()
      {
      }

      public override string Invoke(global::Melronor.Core.WorkDecl dw)
      {
        return dw.Uid;
      }

      internal static readonly global::Melronor.Aas.AasType2Model.WorkDeclUidSelector Instance = new global::Melronor.Aas.AasType2Model.WorkDeclUidSelector();
    }

    /// <summary>
    /// Predicate over IR works that returns whatever IsExcludedWork decides for the captured
    /// declared-flow names and direct work uids.
    /// </summary>
    [Serializable]
    internal sealed class WorkDeclaredFlowFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, bool>
    {
      public FSharpSet<string> declaredFlowNameSet;

      public FSharpSet<string> sysDirectWorkUids;

      [DebuggerNonUserCode]
      internal WorkDeclaredFlowFilter(FSharpSet<string> declaredFlowNameSet, FSharpSet<string> sysDirectWorkUids)
      {
        this.declaredFlowNameSet = declaredFlowNameSet;
        this.sysDirectWorkUids = sysDirectWorkUids;
      }

      public override bool Invoke(global::Melronor.Ir.IrWork w)
      {
        // The two captured sets are passed in the order IsExcludedWork expects:
        // declaredFlowNameSet, then sysDirectWorkUids, then the work.
        return global::Melronor.Aas.AasType2Model.IsExcludedWork(this.declaredFlowNameSet, this.sysDirectWorkUids, w);
      }
    }

    /// <summary>
    /// Pairs each work with its Id as (Id, work), so a sequence of works can be keyed by id.
    /// </summary>
    [Serializable]
    internal sealed class WorkByIdPair : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, global::System.Tuple<string, global::Melronor.Ir.IrWork>>
    {
      [DebuggerNonUserCode]
      internal WorkByIdPair()
      {
      }

      public override global::System.Tuple<string, global::Melronor.Ir.IrWork> Invoke(global::Melronor.Ir.IrWork w)
      {
        return new global::System.Tuple<string, global::Melronor.Ir.IrWork>(w.Id, w);
      }

      internal static readonly global::Melronor.Aas.AasType2Model.WorkByIdPair Instance = new global::Melronor.Aas.AasType2Model.WorkByIdPair();
    }

    /// <summary>
    /// One-argument wrapper that forwards each string to Inner and returns its result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncWrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringFuncWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Curried string, then string, to string function. Applying the first string calls Inner and
    /// wraps the result in StringFuncWrapper, like CurriedStringIntClosure does for the int form.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringPairClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal CurriedStringPairClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> arg20 = this.Inner.Invoke(arg10);
        return new global::Melronor.Aas.AasType2Model.StringFuncWrapper(arg20);
      }
    }

    /// <summary>
    /// Prefixes a name with the captured system name and a dot. For example, sysName "Line1" and fn
    /// "Flow" give "Line1.Flow".
    /// </summary>
    [Serializable]
    internal sealed class SystemQualifiedNameFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      public string sysName;

      [DebuggerNonUserCode]
      internal SystemQualifiedNameFormatter(string sysName)
      {
        this.sysName = sysName;
      }

      public override string Invoke(string fn)
      {
        // The "%s.%s" format is built again on every call, and its two holes take sysName and then
        // fn in that order.
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> func = global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>, global::Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string>>("%s.%s"));
        // InvokeFast supplies both arguments to the curried closure in one call, sysName first, so
        // the order of the dotted result is fixed.
        return global::Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<string>(new global::Melronor.Aas.AasType2Model.CurriedStringPairClosure(func), this.sysName, fn);
      }
    }

    [Serializable]
    internal sealed partial class WorkIdSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, string>
    {
      [DebuggerNonUserCode]
      internal WorkIdSelector()
      {
      }

      /// <summary>
      /// Projects a work to its Id. It captures nothing, so any instance gives the same result.
      /// </summary>
      public override string Invoke(global::Melronor.Ir.IrWork w)
      {
        return w.Id;
      }
    }
  }
}
