/*
 * Defines the F# function objects that the Ds2AasSubmodel1 helpers pass to F# list functions when
 * they rewrite model trees. PathFieldMapper and ChildPathMapper walk a node's fields and call
 * assignExprUids with slash-joined paths built from field names and list positions.
 * NonOperandFieldChooser, FieldTupleCopier and the two inflater singletons carry
 * inflateExpressions down through nested nodes and node lists, and the chooser also drops the
 * "Operands" field. NodeResolver holds one node map and two sets and hands the same ones to
 * ResolveExpressionNode on every call. The curried wrappers apply an inner two-argument string
 * function one argument at a time.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Aas
{
  public static partial class Ds2AasSubmodel1
  {
    internal sealed partial class FieldReplacer : FSharpFunc<Tuple<string, ModelValue>, Tuple<string, ModelValue>>
    {
      /// <summary>
      /// Fixes the field name to match and the value to put in its place, so one instance can be
      /// mapped over a whole field list.
      /// </summary>
      internal FieldReplacer(string key, ModelValue value)
      {
        this.key = key;
        this.value = value;
      }
      public override Tuple<string, ModelValue> Invoke(Tuple<string, ModelValue> pair)
      {
        string k = pair.Item1;
        ModelValue v = pair.Item2;
        // string.Equals on two strings compares ordinally and case-sensitively, so "Value" does
        // not match "value". Only a pair with an equal name gets the new value; its name is kept.
        // Every other pair is rebuilt with its own name and value.
        if (string.Equals(k, key))
          return Tuple.Create(k, value);
        else
          return Tuple.Create(k, v);
      }
    }

    [Serializable]
    internal sealed class FieldAbsentPredicate : FSharpFunc<Tuple<string, ModelValue>, bool>
    {
      /// <summary>
      /// Field name that Invoke compares against; a public field, so it can be changed after
      /// construction.
      /// </summary>
      public string key;
      internal FieldAbsentPredicate(string key)
      {
        this.key = key;
      }
      /// <summary>
      /// Returns true for a pair whose name equals key, so in a filter it keeps exactly the fields
      /// with that name.
      /// </summary>
      public override bool Invoke(Tuple<string, ModelValue> pair) =>
        string.Equals(pair.Item1, key);
    }

    [Serializable]
    internal sealed partial class TypedPropMapper : FSharpFunc<string, TypedPropVal>
    {
      /// <summary>
      /// DS2 type name passed to mkTypedProp with every lexical value this function receives.
      /// </summary>
      public string ds2Type;
      internal TypedPropMapper(string ds2Type)
      {
        this.ds2Type = ds2Type;
      }
        /// <summary>
        /// Holds the type fixed so the function can be mapped over a list of lexical strings,
        /// giving one typed value per string.
        /// </summary>
        public override TypedPropVal Invoke(string lexical)
        {
            return mkTypedProp(lexical, this.ds2Type);
        }
    }

    [Serializable]
    internal sealed class DelegatingStringFunc : FSharpFunc<string, Unit>
    {
      public FSharpFunc<string, Unit> Inner;
      internal DelegatingStringFunc(FSharpFunc<string, Unit> inner)
      {
        Inner = inner;
      }
      /// <summary>
      /// Forwards the argument unchanged, so calling this object gives the same result as calling
      /// Inner directly.
      /// </summary>
      public override Unit Invoke(string arg) => Inner.Invoke(arg);
    }

    [Serializable]
    internal sealed class CurriedStringFunc : FSharpFunc<string, FSharpFunc<string, Unit>>
    {
      public FSharpFunc<string, FSharpFunc<string, Unit>> Inner;
      internal CurriedStringFunc(FSharpFunc<string, FSharpFunc<string, Unit>> inner)
      {
        Inner = inner;
      }
      /// <summary>
      /// Applies Inner to the first argument and wraps the returned function, so
      /// f.Invoke(a).Invoke(b) ends up calling Inner.Invoke(a).Invoke(b).
      /// </summary>
      public override FSharpFunc<string, Unit> Invoke(string arg) =>
        new DelegatingStringFunc(Inner.Invoke(arg));
    }

    [Serializable]
    internal sealed partial class ChildPathMapper : OptimizedClosures.FSharpFunc<int, ModelNode, ModelNode>
    {
      /// <summary>
      /// Path of the list-valued field; each element's index is appended to it.
      /// </summary>
      public string childPath;
      internal ChildPathMapper(string childPath)
      {
        this.childPath = childPath;
      }
        /// <summary>Siblings under one field get the field path with their position appended.</summary>
        public override ModelNode Invoke(int i, ModelNode n)
        {
            // Invariant culture keeps the index in plain ASCII digits whatever the thread culture.
            // Example: childPath "root/Args" and i = 2 give "root/Args/2".
            return assignExprUids(this.childPath + "/" + i.ToString(System.Globalization.CultureInfo.InvariantCulture), n);
        }
    }

    [Serializable]
    internal sealed class PathFieldMapper : FSharpFunc<Tuple<string, ModelValue>, Tuple<string, ModelValue>>
    {
      /// <summary>
      /// Path of the node whose fields this mapper visits; each field's name is appended to it.
      /// </summary>
      public string path;
      internal PathFieldMapper(string path)
      {
        this.path = path;
      }
      public override Tuple<string, ModelValue> Invoke(Tuple<string, ModelValue> pair)
      {
        var key = pair.Item1;
        var value = pair.Item2;
        // Example: path "root" and key "Left" give "root/Left".
        var currentPath = path + "/" + key;

        switch (value.Tag)
        {
          case ModelValue.Tags.MNode:
            ModelValue.MNode c = (ModelValue.MNode)value;
            ModelNode n = c.Item;
            // A single child node takes the field path itself, with no index.
            var newNode = ModelValue.NewMNode(assignExprUids(currentPath, n));
            return new Tuple<string, ModelValue>(key, newNode);

          case ModelValue.Tags.MNodeList:
            ModelValue.MNodeList ns = (ModelValue.MNodeList)value;
            FSharpList<ModelNode> ls = ns.Item;
            // MapIndexed passes a zero-based position, so two nodes under "root/Args" get
            // "root/Args/0" and "root/Args/1".
            var newNodeList = ModelValue.NewMNodeList(ListModule.MapIndexed(
              new ChildPathMapper(currentPath),
              ls));
            return new Tuple<string, ModelValue>(key, newNodeList);

          // Values that are neither a node nor a node list carry no expression to number and are
          // returned with the same key and value.
          default:
            return new Tuple<string, ModelValue>(key, value);
        }
      }
    }

    [Serializable]
    internal sealed class NonOperandFieldFilter : FSharpFunc<Tuple<string, ModelValue>, bool>
    {
      internal NonOperandFieldFilter()
      {
      }
      /// <summary>
      /// Keeps every field except one named exactly "Operands"; the comparison is ordinal and
      /// case-sensitive.
      /// </summary>
      public override bool Invoke(Tuple<string, ModelValue> pair) =>
        !string.Equals(pair.Item1, "Operands");
      /// <summary>
      /// The filter holds no state, so one shared instance serves every caller.
      /// </summary>
      internal static readonly NonOperandFieldFilter Instance = new NonOperandFieldFilter();
    }

    [Serializable]
    internal sealed class ElementUidSelector : FSharpFunc<ModelNode, string>
    {
      internal ElementUidSelector()
      {
      }
      /// <summary>
      /// Maps a node to its "ElementUid" string field through getStringField; what happens when the
      /// field is absent depends on getStringField.
      /// </summary>
      public override string Invoke(ModelNode o) => getStringField("ElementUid", o);
      internal static readonly ElementUidSelector Instance = new ElementUidSelector();
    }

    [Serializable]
    internal sealed class FieldNameSelector : FSharpFunc<Tuple<string, ModelValue>, string>
    {
      internal FieldNameSelector()
      {
      }
      /// <summary>
      /// Projects a field pair to its name, discarding the value.
      /// </summary>
      public override string Invoke(Tuple<string, ModelValue> pair) => pair.Item1;
      internal static readonly FieldNameSelector Instance = new FieldNameSelector();
    }

    [Serializable]
    internal sealed class NodeResolver : FSharpFunc<string, ModelNode>
    {
      /// <summary>
      /// Lookup of nodes by uid, handed unchanged to ResolveExpressionNode on each call.
      /// </summary>
      public Dictionary<string, ModelNode> nodeMap;
      /// <summary>
      /// The visiting and visited sets are held by reference, so every call through this closure
      /// passes the same two set objects and sees whatever earlier calls left in them.
      /// </summary>
      public HashSet<string> visiting;
      public HashSet<string> visited;
      internal NodeResolver(Dictionary<string, ModelNode> nodeMap, HashSet<string> visiting, HashSet<string> visited)
      {
        this.nodeMap = nodeMap;
        this.visiting = visiting;
        this.visited = visited;
      }
      /// <summary>
      /// Adapts ResolveExpressionNode to a one-argument function of the uid, so it can be mapped
      /// over a list of uids.
      /// </summary>
      public override ModelNode Invoke(string uid) =>
        ResolveExpressionNode(nodeMap, visiting, visited, uid);
    }

    [Serializable]
    internal sealed class ExpressionInflater : FSharpFunc<ModelNode, ModelNode>
    {
      internal ExpressionInflater()
      {
      }
      /// <summary>
      /// Applies inflateExpressions to a single node, so it can be passed to ListModule.Map over
      /// node lists.
      /// </summary>
      public override ModelNode Invoke(ModelNode node) => inflateExpressions(node);
      internal static readonly ExpressionInflater Instance = new ExpressionInflater();
    }

    [Serializable]
    internal sealed class NonOperandFieldChooser : FSharpFunc<Tuple<string, ModelValue>, FSharpOption<Tuple<string, ModelValue>>>
    {
      internal NonOperandFieldChooser()
      {
      }
      /// <summary>
      /// Filters and maps in one pass: None for the "Operands" field drops it from a choose-style
      /// traversal, and Some carries every other field on after inflating it.
      /// </summary>
      public override FSharpOption<Tuple<string, ModelValue>> Invoke(Tuple<string, ModelValue> pair)
      {
        string key = pair.Item1;
        ModelValue value = pair.Item2;
        if (string.Equals(key, "Operands"))
          return FSharpOption<Tuple<string, ModelValue>>.None;

        ModelValue inflated;
        switch (value.Tag)
        {
          case ModelValue.Tags.MNode:
            ModelValue.MNode ex = (ModelValue.MNode)value;
            // A nested node is inflated recursively through inflateExpressions.
            inflated = ModelValue.NewMNode(inflateExpressions(ex.Item));
            break;

          case ModelValue.Tags.MNodeList:
            ModelValue.MNodeList ls = (ModelValue.MNodeList)value;
            FSharpList<ModelNode> nodes = ls.Item;
            // Each node in a list is inflated on its own; the order and count of the list stay the
            // same.
            inflated = ModelValue.NewMNodeList(ListModule.Map(ExpressionInflater.Instance, nodes));
            break;

          default:
            // Values that are neither a node nor a node list pass through unchanged.
            inflated = value;
            break;
        }
        return FSharpOption<Tuple<string, ModelValue>>.Some(Tuple.Create(key, inflated));
      }
      internal static readonly NonOperandFieldChooser Instance = new NonOperandFieldChooser();
    }

    [Serializable]
    internal sealed class NodeInflater : FSharpFunc<ModelNode, ModelNode>
    {
      internal NodeInflater()
      {
      }
      /// <summary>
      /// Does the same as ExpressionInflater: one node goes through inflateExpressions.
      /// </summary>
      public override ModelNode Invoke(ModelNode node) => inflateExpressions(node);
      internal static readonly NodeInflater Instance = new NodeInflater();
    }

    [Serializable]
    internal sealed class FieldTupleCopier : FSharpFunc<Tuple<string, ModelValue>, Tuple<string, ModelValue>>
    {
      internal FieldTupleCopier()
      {
      }
      /// <summary>
      /// Keeps every field, "Operands" included, unlike NonOperandFieldChooser, and inflates any
      /// node or node-list value in the same way.
      /// </summary>
      public override Tuple<string, ModelValue> Invoke(Tuple<string, ModelValue> pair)
      {
        string key = pair.Item1;
        ModelValue value = pair.Item2;
        ModelValue inflated;
        switch (value.Tag)
        {
          case ModelValue.Tags.MNode:
            ModelValue.MNode c = (ModelValue.MNode)value;
            inflated = ModelValue.NewMNode(inflateExpressions(c.Item));
            break;

          case ModelValue.Tags.MNodeList:
            ModelValue.MNodeList ns = (ModelValue.MNodeList)value;
            FSharpList<ModelNode> nodes = ns.Item;
            // A field holding an empty list gives back an empty list, because Map calls
            // NodeInflater once per element.
            inflated = ModelValue.NewMNodeList(ListModule.Map(NodeInflater.Instance, nodes));
            break;

          default:
            inflated = value;
            break;
        }
        return Tuple.Create(key, inflated);
      }
      internal static readonly FieldTupleCopier Instance = new FieldTupleCopier();
    }

    [Serializable]
    internal sealed class ComposedStringFunc : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> Inner;
      internal ComposedStringFunc(FSharpFunc<string, string> inner)
      {
        Inner = inner;
      }
      /// <summary>
      /// Plain forwarder: the result is Inner applied to the same argument.
      /// </summary>
      public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    [Serializable]
    internal sealed class CurriedComposedStringFunc : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      internal CurriedComposedStringFunc(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        Inner = inner;
      }
      /// <summary>
      /// Splits a two-argument string function into two calls: the first argument goes to Inner,
      /// and the second goes through ComposedStringFunc to the function Inner returns.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg) =>
        new ComposedStringFunc(Inner.Invoke(arg));
    }

    [Serializable]
    internal sealed class ComposedStringFuncB : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> Inner;
      internal ComposedStringFuncB(FSharpFunc<string, string> inner)
      {
        Inner = inner;
      }
      /// <summary>
      /// Same forwarding as ComposedStringFunc; the lettered variants up to H differ only in type.
      /// </summary>
      public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    [Serializable]
    internal sealed class CurriedComposedStringFuncB : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      internal CurriedComposedStringFuncB(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        Inner = inner;
      }
      /// <summary>
      /// Same currying as CurriedComposedStringFunc, but the result is wrapped in
      /// ComposedStringFuncB.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg) =>
        new ComposedStringFuncB(Inner.Invoke(arg));
    }

    [Serializable]
    internal sealed class ComposedStringFuncC : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> Inner;
      internal ComposedStringFuncC(FSharpFunc<string, string> inner)
      {
        Inner = inner;
      }
      public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    [Serializable]
    internal sealed class CurriedComposedStringFuncC : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      internal CurriedComposedStringFuncC(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        Inner = inner;
      }
      /// <summary>
      /// Applies Inner to the first argument and wraps the function it returns in
      /// ComposedStringFuncC.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg) =>
        new ComposedStringFuncC(Inner.Invoke(arg));
    }

    [Serializable]
    internal sealed class ComposedStringFuncD : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> Inner;
      internal ComposedStringFuncD(FSharpFunc<string, string> inner)
      {
        Inner = inner;
      }
      public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    [Serializable]
    internal sealed class CurriedComposedStringFuncD : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      internal CurriedComposedStringFuncD(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        Inner = inner;
      }
      /// <summary>
      /// Applies Inner to the first argument and wraps the function it returns in
      /// ComposedStringFuncD.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg) =>
        new ComposedStringFuncD(Inner.Invoke(arg));
    }

    [Serializable]
    internal sealed class ComposedStringFuncE : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> Inner;
      internal ComposedStringFuncE(FSharpFunc<string, string> inner)
      {
        Inner = inner;
      }
      public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    [Serializable]
    internal sealed class CurriedComposedStringFuncE : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      internal CurriedComposedStringFuncE(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        Inner = inner;
      }
      /// <summary>
      /// Applies Inner to the first argument and wraps the function it returns in
      /// ComposedStringFuncE.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg) =>
        new ComposedStringFuncE(Inner.Invoke(arg));
    }

    [Serializable]
    internal sealed class ComposedStringFuncF : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> Inner;
      internal ComposedStringFuncF(FSharpFunc<string, string> inner)
      {
        Inner = inner;
      }
      public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    [Serializable]
    internal sealed class ApiPathFormatter : FSharpFunc<string, FSharpFunc<string, string>>
    {
      /// <summary>
      /// Two-step string function; Invoke gives the first argument to it and wraps the function it
      /// returns in ComposedStringFuncF.
      /// </summary>
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      internal ApiPathFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        Inner = inner;
      }
      /// <summary>
      /// The returned function still needs the second argument; the final string comes only after
      /// both calls, as in f.Invoke(a).Invoke(b).
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg) =>
        new ComposedStringFuncF(Inner.Invoke(arg));
    }

    [Serializable]
    internal sealed class ComposedStringFuncG : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> Inner;
      internal ComposedStringFuncG(FSharpFunc<string, string> inner)
      {
        Inner = inner;
      }
      public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    [Serializable]
    internal sealed class CurriedComposedStringFuncG : FSharpFunc<string, FSharpFunc<string, string>>
    {
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      internal CurriedComposedStringFuncG(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        Inner = inner;
      }
      /// <summary>
      /// Applies Inner to the first argument and wraps the function it returns in
      /// ComposedStringFuncG.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg) =>
        new ComposedStringFuncG(Inner.Invoke(arg));
    }

    [Serializable]
    internal sealed class ComposedStringFuncH : FSharpFunc<string, string>
    {
      public FSharpFunc<string, string> Inner;
      internal ComposedStringFuncH(FSharpFunc<string, string> inner)
      {
        Inner = inner;
      }
      /// <summary>
      /// Forwards to Inner with the same argument and returns its string.
      /// </summary>
      public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    [Serializable]
    internal sealed partial class CurriedComposedStringFuncH : FSharpFunc<string, FSharpFunc<string, string>>
    {
      /// <summary>
      /// Two-step string function stored for later calls; the constructor keeps the reference it is
      /// given.
      /// </summary>
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      internal CurriedComposedStringFuncH(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        Inner = inner;
      }
    }
  }
}
