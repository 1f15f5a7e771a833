/*
 * Holds small function objects and one lazy sequence used when rewriting and walking a tree of
 * ModelNode values. The curried formatters pass their first argument to an inner function and wrap
 * the function it returns in a forwarding adapter. UidMappingResolver, NodeUidRebinder and
 * ModelEntryRebinder carry a string-to-string map into RemapUid and rebindUids, so that
 * identifiers, references and nested nodes are rewritten one field at a time. ModelNodeEnumerator
 * yields a node and then its nested nodes, driven by an integer State. The other closures capture
 * lookup dictionaries, or nothing, and pass each call to one formatting or field-reading helper.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;

namespace Melronor.Aas;

public static partial class Ds2AasSubmodel1
{
    internal sealed partial class CurriedComposedStringFuncH :
      FSharpFunc<string, FSharpFunc<string, string>>
    {
      /// <summary>
      /// Applies the first argument to Inner, then wraps the resulting one-argument function in
      /// ComposedStringFuncH, so the second argument goes through that wrapper rather than straight
      /// to Inner's result.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> func1 = this.Inner.Invoke(value);
        return (FSharpFunc<string, string>) new Ds2AasSubmodel1.ComposedStringFuncH(func1);
      }
    }

    /// <summary>
    /// Forwarding adapter: Invoke returns exactly what Inner returns for the same string, so it
    /// adds no behaviour of its own.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncAdapter : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringFuncAdapter(FSharpFunc<string, string> inner) => this.Inner = inner;

      public override string Invoke(string value) => this.Inner.Invoke(value);
    }

    /// <summary>
    /// Two-argument string formatter in curried form. Calling Invoke(a).Invoke(b) gives the same
    /// string as Inner.Invoke(a).Invoke(b).
    /// </summary>
    [Serializable]
    internal sealed class FlowZoneMutexPathFormatter : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal FlowZoneMutexPathFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Only the first argument is consumed here, and the partial result is wrapped in
      /// StringFuncAdapter. Inner is therefore called once for each first argument, not once for
      /// each full call.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> func1 = this.Inner.Invoke(value);
        return (FSharpFunc<string, string>) new Ds2AasSubmodel1.StringFuncAdapter(func1);
      }
    }

    /// <summary>
    /// Forwards an int to Inner. It is the second stage that CallPathFormatter hands back.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringAdapter : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> Inner;

      [DebuggerNonUserCode]
      internal IntToStringAdapter(FSharpFunc<int, string> inner) => this.Inner = inner;

      public override string Invoke(int value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Curried string-then-int formatter. Invoke(s) captures the function Inner returns for s, and
    /// the int supplied later is forwarded to it through IntToStringAdapter.
    /// </summary>
    [Serializable]
    internal sealed class CallPathFormatter : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> Inner;

      [DebuggerNonUserCode]
      internal CallPathFormatter(FSharpFunc<string, FSharpFunc<int, string>> inner) => this.Inner = inner;

      public override FSharpFunc<int, string> Invoke(string value)
      {
        FSharpFunc<int, string> func1 = this.Inner.Invoke(value);
        return (FSharpFunc<int, string>) new Ds2AasSubmodel1.IntToStringAdapter(func1);
      }
    }

    /// <summary>
    /// Captures a UID map so that RemapUid can be passed where a one-argument function is expected,
    /// for example to ListModule.Map.
    /// </summary>
    [Serializable]
    internal sealed class UidMappingResolver : FSharpFunc<string, string>
    {
      public FSharpMap<string, string> mapping;

      [DebuggerNonUserCode]
      internal UidMappingResolver(FSharpMap<string, string> mapping) => this.mapping = mapping;

      public override string Invoke(string u) => Ds2AasSubmodel1.RemapUid(this.mapping, u);
    }

    /// <summary>
    /// Rebinds one node against the captured map. The MNodeList case below maps it over every
    /// element of the list.
    /// </summary>
    [Serializable]
    internal sealed class NodeUidRebinder : FSharpFunc<Ds2AasSubmodel1.ModelNode, Ds2AasSubmodel1.ModelNode>
    {
      public FSharpMap<string, string> mapping;

      [DebuggerNonUserCode]
      internal NodeUidRebinder(FSharpMap<string, string> mapping) => this.mapping = mapping;

      public override Ds2AasSubmodel1.ModelNode Invoke(Ds2AasSubmodel1.ModelNode node)
      {
        return Ds2AasSubmodel1.rebindUids(this.mapping, node);
      }
    }

    /// <summary>
    /// Rewrites one (key, value) field of a node. The key is always kept unchanged, and only the
    /// value is remapped.
    /// </summary>
    [Serializable]
    internal sealed class ModelEntryRebinder :
      FSharpFunc<System.Tuple<string, Ds2AasSubmodel1.ModelValue>, System.Tuple<string, Ds2AasSubmodel1.ModelValue>>
    {
      public FSharpMap<string, string> mapping;
      public FSharpFunc<string, string> mapUid;

      [DebuggerNonUserCode]
      internal ModelEntryRebinder(FSharpMap<string, string> mapping, FSharpFunc<string, string> mapUid)
      {
        this.mapping = mapping;
        this.mapUid = mapUid;
      }

      /// <summary>
      /// Example: ("ElementUid", MString "u1") becomes ("ElementUid", MString RemapUid(mapping,
      /// "u1")), while ("Name", MString "u1") is returned unchanged because plain strings under
      /// other keys fall through to the default case.
      /// </summary>
      public override Tuple<string, Ds2AasSubmodel1.ModelValue> Invoke(Tuple<string, Ds2AasSubmodel1.ModelValue> tupledArg)
      {
        string key = tupledArg.Item1;
        Ds2AasSubmodel1.ModelValue value = tupledArg.Item2;
        Ds2AasSubmodel1.ModelValue result;
        // A string is treated as a UID only when its key is exactly "ElementUid" under ordinal
        // comparison. An ElementUid key holding any other kind of value is handled by the switch
        // instead.
        if (string.Equals(key, "ElementUid") && value is Ds2AasSubmodel1.ModelValue.MString textValue)
        {
          result = Ds2AasSubmodel1.ModelValue.NewMString(Ds2AasSubmodel1.RemapUid(this.mapping, textValue.item));
        }
        else
        {
          // Single references go through RemapUid with the captured map. Reference lists go
          // through mapUid element by element. Nested nodes and node lists recurse through
          // rebindUids, so the rewrite reaches every depth of the tree.
          switch (value)
          {
            case Ds2AasSubmodel1.ModelValue.MRef refValue:
              result = Ds2AasSubmodel1.ModelValue.NewMRef(Ds2AasSubmodel1.RemapUid(this.mapping, refValue.item));
              break;
            case Ds2AasSubmodel1.ModelValue.MRefList refListValue:
              result = Ds2AasSubmodel1.ModelValue.NewMRefList(ListModule.Map<string, string>(this.mapUid, refListValue.item));
              break;
            case Ds2AasSubmodel1.ModelValue.MNode nodeValue:
              result = Ds2AasSubmodel1.ModelValue.NewMNode(Ds2AasSubmodel1.rebindUids(this.mapping, nodeValue.item));
              break;
            case Ds2AasSubmodel1.ModelValue.MNodeList nodeListValue:
              result = Ds2AasSubmodel1.ModelValue.NewMNodeList(ListModule.Map<Ds2AasSubmodel1.ModelNode, Ds2AasSubmodel1.ModelNode>((FSharpFunc<Ds2AasSubmodel1.ModelNode, Ds2AasSubmodel1.ModelNode>) new Ds2AasSubmodel1.NodeUidRebinder(this.mapping), nodeListValue.item));
              break;
            // Values of any other kind carry no UID and are returned as the same instance.
            default:
              result = value;
              break;
          }
        }
        return new Tuple<string, Ds2AasSubmodel1.ModelValue>(key, result);
      }
    }

    /// <summary>
    /// Lazy sequence that yields the root node first. It then goes through nodeFields in order: an
    /// MNode field contributes everything walkModel yields for that child, and an MNodeList
    /// contributes walkModel's output for each element in list order. Fields of any other kind are
    /// skipped. Each nested walk is drained completely before the next field is read.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    internal sealed class ModelNodeEnumerator : GeneratedSequenceBase<Ds2AasSubmodel1.ModelNode>
    {
      /// <summary>
      /// Root of this walk. It is shared with GetFreshEnumerator, so every fresh enumeration starts
      /// again from the same node.
      /// </summary>
      public Ds2AasSubmodel1.ModelNode node;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<System.Tuple<string, Ds2AasSubmodel1.ModelValue>> @enum;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<Ds2AasSubmodel1.ModelNode> enum0;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<Ds2AasSubmodel1.ModelNode> enum1;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<Ds2AasSubmodel1.ModelNode> enum2;
      /// <summary>
      /// 0 means not started, 1 means the root has been yielded, 2 means the field enumerator is
      /// open, 3 and 4 mean a nested-node walk is open, 5 to 7 mean a list walk is open, and 8
      /// means finished. enum0 is open only in states 3 and 4, enum1 only in states 5 to 7, and
      /// enum2 only in states 6 and 7.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public int State;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Ds2AasSubmodel1.ModelNode current;

      public ModelNodeEnumerator(
        Ds2AasSubmodel1.ModelNode node,
        IEnumerator<System.Tuple<string, Ds2AasSubmodel1.ModelValue>> @enum,
        IEnumerator<Ds2AasSubmodel1.ModelNode> enum0,
        IEnumerator<Ds2AasSubmodel1.ModelNode> enum1,
        IEnumerator<Ds2AasSubmodel1.ModelNode> enum2,
        int state,
        Ds2AasSubmodel1.ModelNode current)
      {
        this.node = node;
        this.@enum = @enum;
        this.enum0 = enum0;
        this.enum1 = enum1;
        this.enum2 = enum2;
        this.State = state;
        this.current = current;
      }

      /// <summary>
      /// Returns 1 after setting current and 0 when the sequence is exhausted. next is never
      /// assigned, so nested walks are driven here through enum0 and enum2 rather than handed off.
      /// </summary>
      public override int GenerateNext(ref IEnumerable<Ds2AasSubmodel1.ModelNode> next)
      {
        switch (this.State)
        {
          // The second call opens the field enumerator. The first call only yields the root, so no
          // resources are held if enumeration stops after the root.
          case 1:
            this.@enum = ((IEnumerable<System.Tuple<string, Ds2AasSubmodel1.ModelValue>>) this.node.nodeFields).GetEnumerator();
            this.State = 2;
            break;
          // Entering in state 2 means nothing is open apart from the fields, so the walk ends.
          case 2:
            return this.Finish();
          // A nested-node walk that has not yet yielded is closed, and field scanning resumes at
          // the next field.
          case 3:
            this.ReleaseNodeWalk();
            break;
          // The previous element came from enum0. Pull the next one, or fall back to scanning the
          // remaining fields.
          case 4:
            if (this.YieldFromNodeWalk())
              return 1;
            break;
          // A list walk that has not yet yielded is closed, and field scanning resumes.
          case 5:
            this.ReleaseListWalk();
            break;
          // The current list element's walk is closed, and the walk moves on to the next element
          // of the same list.
          case 6:
            this.ReleaseListItemWalk();
            if (this.YieldFromList())
              return 1;
            break;
          // Continue the current element's walk first, then move to later list elements. Only when
          // both are exhausted does control fall through to the remaining fields.
          case 7:
            if (this.YieldFromListItem() || this.YieldFromList())
              return 1;
            break;
          // Already finished: later calls keep returning 0 with current cleared.
          case 8:
            this.current = (Ds2AasSubmodel1.ModelNode) null;
            return 0;
          // First call, in state 0: yield the root node itself before any field is read.
          default:
            this.State = 1;
            this.current = this.node;
            return 1;
        }
        // Every branch that reaches this line has left its nested enumerators released, so
        // resuming the field scan is valid. When no fields are left, Finish ends the sequence.
        return this.YieldFromFields() ? 1 : this.Finish();
      }

      /// <summary>
      /// Scans forward through the remaining fields until one produces an element. A child node or
      /// list that turns out to be empty is released inside the helper, and the loop continues.
      /// </summary>
      private bool YieldFromFields()
      {
        while (this.@enum.MoveNext())
        {
          Ds2AasSubmodel1.ModelValue modelValue = this.@enum.Current.Item2;
          // Example: fields [("a", MNode B), ("k", MString "x"), ("b", MNodeList [C; D])] produce
          // walkModel(B), then walkModel(C), then walkModel(D). "k" contributes nothing.
          switch (modelValue)
          {
            case Ds2AasSubmodel1.ModelValue.MNode nodeValue:
              this.enum0 = Ds2AasSubmodel1.walkModel(nodeValue.item).GetEnumerator();
              this.State = 3;
              if (this.YieldFromNodeWalk())
                return true;
              break;
            case Ds2AasSubmodel1.ModelValue.MNodeList nodeListValue:
              this.enum1 = ((IEnumerable<Ds2AasSubmodel1.ModelNode>) nodeListValue.item).GetEnumerator();
              this.State = 5;
              if (this.YieldFromList())
                return true;
              break;
          }
        }
        return false;
      }

      /// <summary>
      /// State 4 marks that current came from enum0, so the next GenerateNext resumes this walk. On
      /// exhaustion, ReleaseNodeWalk drops back to state 2.
      /// </summary>
      private bool YieldFromNodeWalk()
      {
        if (this.enum0.MoveNext())
        {
          this.State = 4;
          this.current = this.enum0.Current;
          return true;
        }
        this.ReleaseNodeWalk();
        return false;
      }

      /// <summary>
      /// Starts a fresh walkModel enumerator for each list element and returns at its first yielded
      /// node. Elements whose walk is empty are skipped, and the list enumerator is released once
      /// it runs out.
      /// </summary>
      private bool YieldFromList()
      {
        while (this.enum1.MoveNext())
        {
          this.enum2 = Ds2AasSubmodel1.walkModel(this.enum1.Current).GetEnumerator();
          this.State = 6;
          if (this.YieldFromListItem())
            return true;
        }
        this.ReleaseListWalk();
        return false;
      }

      /// <summary>
      /// State 7 marks that current came from enum2. On exhaustion, ReleaseListItemWalk drops back
      /// to state 5 so that YieldFromList can take the next element.
      /// </summary>
      private bool YieldFromListItem()
      {
        if (this.enum2.MoveNext())
        {
          this.State = 7;
          this.current = this.enum2.Current;
          return true;
        }
        this.ReleaseListItemWalk();
        return false;
      }

      /// <summary>
      /// State is set before Dispose, so Close would not dispose enum0 a second time if the
      /// disposal throws.
      /// </summary>
      private void ReleaseNodeWalk()
      {
        this.State = 2;
        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<Ds2AasSubmodel1.ModelNode>>(this.enum0);
        this.enum0 = (IEnumerator<Ds2AasSubmodel1.ModelNode>) null;
      }

      private void ReleaseListWalk()
      {
        this.State = 2;
        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<Ds2AasSubmodel1.ModelNode>>(this.enum1);
        this.enum1 = (IEnumerator<Ds2AasSubmodel1.ModelNode>) null;
      }

      /// <summary>
      /// Only the inner enumerator is released here. The state returns to 5 because enum1 is still
      /// open.
      /// </summary>
      private void ReleaseListItemWalk()
      {
        this.State = 5;
        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<Ds2AasSubmodel1.ModelNode>>(this.enum2);
        this.enum2 = (IEnumerator<Ds2AasSubmodel1.ModelNode>) null;
      }

      /// <summary>
      /// Disposes the field enumerator and marks the sequence finished. Returning 0 tells the
      /// caller that no element was produced.
      /// </summary>
      private int Finish()
      {
        this.State = 8;
        LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<Tuple<string, Ds2AasSubmodel1.ModelValue>>>(this.@enum);
        this.@enum = (IEnumerator<Tuple<string, Ds2AasSubmodel1.ModelValue>>) null;
        this.State = 8;
        this.current = (Ds2AasSubmodel1.ModelNode) null;
        return 0;
      }

      /// <summary>
      /// Unwinds from the current state, disposing open enumerators innermost first. State is
      /// stepped down before each Dispose, so when one disposal throws, the loop retries from the
      /// next outer level rather than repeating it. Only the last exception caught is rethrown,
      /// after the loop reaches state 8.
      /// </summary>
      public override void Close()
      {
        Exception exception = (Exception) null;
        while (this.State != 8)
        {
          try
          {
            // States 0 and 1 have opened nothing yet, so there is nothing to dispose.
            switch (this.State)
            {
              case 0:
              case 1:
              case 8:
                break;
              case 2:
                this.State = 8;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<System.Tuple<string, Ds2AasSubmodel1.ModelValue>>>(this.@enum);
                break;
              case 5:
                this.State = 2;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<Ds2AasSubmodel1.ModelNode>>(this.enum1);
                this.State = 8;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<System.Tuple<string, Ds2AasSubmodel1.ModelValue>>>(this.@enum);
                break;
              // While an element's walk is open, all three levels are live: enum2, then enum1,
              // then the field enumerator.
              case 6:
              case 7:
                this.State = 5;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<Ds2AasSubmodel1.ModelNode>>(this.enum2);
                this.State = 2;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<Ds2AasSubmodel1.ModelNode>>(this.enum1);
                this.State = 8;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<System.Tuple<string, Ds2AasSubmodel1.ModelValue>>>(this.@enum);
                break;
              default:
                this.State = 2;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<Ds2AasSubmodel1.ModelNode>>(this.enum0);
                this.State = 8;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<System.Tuple<string, Ds2AasSubmodel1.ModelValue>>>(this.@enum);
                break;
            }
            this.State = 8;
            this.current = (Ds2AasSubmodel1.ModelNode) null;
          }
          catch (Exception ex)
          {
            // Non-Exception objects thrown from other languages are unwrapped so that the original
            // object is rethrown.
            exception = (Exception) (ex is RuntimeWrappedException wrapped ? wrapped.WrappedException : ex);
          }
        }
        // Raised only after every enumerator has been given a chance to dispose.
        if (!(exception is null))
          throw exception;
      }

      /// <summary>
      /// True only in states 2 to 7, where the field enumerator or a nested enumerator may still be
      /// open and Close has work to do.
      /// </summary>
      public override bool CheckClose
      {
        get
        {
          if (this.State == 0 || this.State == 1)
            return false;
          return this.State != 8;
        }
      }

      public override Ds2AasSubmodel1.ModelNode LastGenerated
      {
        [DebuggerNonUserCode]
        get => this.current;
      }

      /// <summary>
      /// Returns a new instance in state 0 with all enumerators null. Each GetEnumerator call
      /// therefore walks independently from the root instead of sharing position with this one.
      /// </summary>
      [DebuggerNonUserCode]
      public override IEnumerator<Ds2AasSubmodel1.ModelNode> GetFreshEnumerator()
      {
        return (IEnumerator<Ds2AasSubmodel1.ModelNode>) new Ds2AasSubmodel1.ModelNodeEnumerator(this.node, (IEnumerator<System.Tuple<string, Ds2AasSubmodel1.ModelValue>>) null, (IEnumerator<Ds2AasSubmodel1.ModelNode>) null, (IEnumerator<Ds2AasSubmodel1.ModelNode>) null, (IEnumerator<Ds2AasSubmodel1.ModelNode>) null, 0, (Ds2AasSubmodel1.ModelNode) null);
      }
    }

    /// <summary>
    /// Pairs each node with its "ElementUid" string field, for example to build a UID-to-node
    /// lookup. It captures nothing, so one shared Instance is enough.
    /// </summary>
    [Serializable]
    internal sealed class ElementUidKeyer :
      FSharpFunc<Ds2AasSubmodel1.ModelNode, System.Tuple<string, Ds2AasSubmodel1.ModelNode>>
    {
      internal static readonly Ds2AasSubmodel1.ElementUidKeyer Instance = new Ds2AasSubmodel1.ElementUidKeyer();

      [DebuggerNonUserCode]
      internal ElementUidKeyer()
      {
      }

      public override Tuple<string, Ds2AasSubmodel1.ModelNode> Invoke(Ds2AasSubmodel1.ModelNode s)
      {
        return new Tuple<string, Ds2AasSubmodel1.ModelNode>(Ds2AasSubmodel1.getStringField("ElementUid", s), s);
      }
    }

    /// <summary>
    /// Stateless adapter that passes each typed property value to FormatTypedValue.
    /// </summary>
    [Serializable]
    internal sealed class TypedPropValRenderer : FSharpFunc<Ds2AasSubmodel1.TypedPropVal, string>
    {
      internal static readonly Ds2AasSubmodel1.TypedPropValRenderer Instance = new Ds2AasSubmodel1.TypedPropValRenderer();

      [DebuggerNonUserCode]
      internal TypedPropValRenderer()
      {
      }

      public override string Invoke(Ds2AasSubmodel1.TypedPropVal p) => Ds2AasSubmodel1.FormatTypedValue(p);
    }

    /// <summary>
    /// Captures the three lookup dictionaries and the optional current system, then formats a node
    /// with FormatExpression. The dictionaries are held by reference, so later changes to them are
    /// visible at call time.
    /// </summary>
    [Serializable]
    internal sealed class NodeIdResolver : FSharpFunc<Ds2AasSubmodel1.ModelNode, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, Ds2AasSubmodel1.ModelNode> registry;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, Ds2AasSubmodel1.ModelNode> ownerSystem;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, Ds2AasSubmodel1.ModelNode> ownerFlow;
      public FSharpOption<Ds2AasSubmodel1.ModelNode> curSysOpt;

      [DebuggerNonUserCode]
      internal NodeIdResolver(
        Dictionary<string, Ds2AasSubmodel1.ModelNode> registry,
        Dictionary<string, Ds2AasSubmodel1.ModelNode> ownerSystem,
        Dictionary<string, Ds2AasSubmodel1.ModelNode> ownerFlow,
        FSharpOption<Ds2AasSubmodel1.ModelNode> curSysOpt)
      {
        this.registry = registry;
        this.ownerSystem = ownerSystem;
        this.ownerFlow = ownerFlow;
        this.curSysOpt = curSysOpt;
      }

      public override string Invoke(Ds2AasSubmodel1.ModelNode x)
      {
        return Ds2AasSubmodel1.FormatExpression(this.registry, this.ownerSystem, this.ownerFlow, x, this.curSysOpt);
      }
    }

    /// <summary>
    /// Same captured context and the same FormatExpression call as NodeIdResolver, so both give the
    /// same string for the same node.
    /// </summary>
    [Serializable]
    internal sealed class BinaryOperandFormatter : FSharpFunc<Ds2AasSubmodel1.ModelNode, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, Ds2AasSubmodel1.ModelNode> registry;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, Ds2AasSubmodel1.ModelNode> ownerSystem;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, Ds2AasSubmodel1.ModelNode> ownerFlow;
      public FSharpOption<Ds2AasSubmodel1.ModelNode> curSysOpt;

      [DebuggerNonUserCode]
      internal BinaryOperandFormatter(
        Dictionary<string, Ds2AasSubmodel1.ModelNode> registry,
        Dictionary<string, Ds2AasSubmodel1.ModelNode> ownerSystem,
        Dictionary<string, Ds2AasSubmodel1.ModelNode> ownerFlow,
        FSharpOption<Ds2AasSubmodel1.ModelNode> curSysOpt)
      {
        this.registry = registry;
        this.ownerSystem = ownerSystem;
        this.ownerFlow = ownerFlow;
        this.curSysOpt = curSysOpt;
      }

      public override string Invoke(Ds2AasSubmodel1.ModelNode x)
      {
        return Ds2AasSubmodel1.FormatExpression(this.registry, this.ownerSystem, this.ownerFlow, x, this.curSysOpt);
      }
    }

    /// <summary>
    /// Sort key that reads the node's integer "DeclarationOrder" field through getIntField.
    /// </summary>
    [Serializable]
    internal sealed class DeclarationOrderSelector : FSharpFunc<Ds2AasSubmodel1.ModelNode, int>
    {
      internal static readonly Ds2AasSubmodel1.DeclarationOrderSelector Instance = new Ds2AasSubmodel1.DeclarationOrderSelector();

      [DebuggerNonUserCode]
      internal DeclarationOrderSelector()
      {
      }

      public override int Invoke(Ds2AasSubmodel1.ModelNode n)
      {
        return Ds2AasSubmodel1.getIntField("DeclarationOrder", n);
      }
    }

    /// <summary>
    /// Binds the current system, the optional flow and the optional call override map, so that
    /// DescribeEndpoint can be applied to each node on its own.
    /// </summary>
    [Serializable]
    internal sealed class NodeFlowResolver : FSharpFunc<Ds2AasSubmodel1.ModelNode, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, Ds2AasSubmodel1.ModelNode> registry;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, Ds2AasSubmodel1.ModelNode> ownerSystem;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, Ds2AasSubmodel1.ModelNode> ownerFlow;
      public Ds2AasSubmodel1.ModelNode curSys;
      public FSharpOption<Ds2AasSubmodel1.ModelNode> curFlowOpt;
      public FSharpOption<FSharpMap<string, string>> callOverrideOpt;

      [DebuggerNonUserCode]
      internal NodeFlowResolver(
        Dictionary<string, Ds2AasSubmodel1.ModelNode> registry,
        Dictionary<string, Ds2AasSubmodel1.ModelNode> ownerSystem,
        Dictionary<string, Ds2AasSubmodel1.ModelNode> ownerFlow,
        Ds2AasSubmodel1.ModelNode curSys,
        FSharpOption<Ds2AasSubmodel1.ModelNode> curFlowOpt,
        FSharpOption<FSharpMap<string, string>> callOverrideOpt)
      {
        this.registry = registry;
        this.ownerSystem = ownerSystem;
        this.ownerFlow = ownerFlow;
        this.curSys = curSys;
        this.curFlowOpt = curFlowOpt;
        this.callOverrideOpt = callOverrideOpt;
      }

      public override string Invoke(Ds2AasSubmodel1.ModelNode x)
      {
        return Ds2AasSubmodel1.DescribeEndpoint(this.registry, this.ownerSystem, this.ownerFlow, x, this.curSys, this.curFlowOpt, this.callOverrideOpt);
      }
    }

    /// <summary>
    /// Forwards each string unchanged to Inner. It is the second stage returned by
    /// CurriedStringWrapper.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncWrapper : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringFuncWrapper(FSharpFunc<string, string> inner) => this.Inner = inner;

      public override string Invoke(string value) => this.Inner.Invoke(value);
    }

    /// <summary>
    /// Curried two-string function. The first argument goes to Inner, and the function Inner
    /// returns is wrapped in StringFuncWrapper for the second argument.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringWrapper : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal CurriedStringWrapper(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> func1 = this.Inner.Invoke(value);
        return (FSharpFunc<string, string>) new Ds2AasSubmodel1.StringFuncWrapper(func1);
      }
    }

    [Serializable]
    internal sealed partial class CurriedStringTripleApplier : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
        /// <summary>
        /// Unlike the other curried wrappers, the function Inner returns is passed back unwrapped,
        /// so the last two arguments reach it directly.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            return this.Inner.Invoke(arg);
        }
    }
}
