/*
 * Builds and reshapes model nodes for a submodel. ordered files member nodes into an owner, and
 * assignExprUids stamps Expression nodes with an ElementUid derived from a path.
 * CollectExpressionNodes flattens a nested Expression tree into ExpressionNode entries whose
 * Operands become reference lists. inflateExpressions and ResolveExpressionNode rebuild that tree
 * from an ExpressionGraph by looking up each reference by ElementUid, and reject cycles, shared
 * nodes, missing or duplicate uids, and unreachable entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Melronor.Ir;

namespace Melronor.Aas
{
  using AasSm = Melronor.Aas.Ds2AasSubmodel1;
  public static partial class Ds2AasSubmodel1
  {
    /// <summary>
    /// Each member gets its zero-based position as DeclarationOrder and is then routed by its
    /// nodeKind. Kinds found in lists are appended, in member order, to the list field that lists
    /// names. Any other kind becomes a singleton field named after the kind. For example, two
    /// members of a kind mapped to "Items" are added to Items after any existing entries, with
    /// DeclarationOrder 0 and 1.
    /// </summary>
    public static AasSm.ModelNode ordered(AasSm.ModelNode owner, FSharpList<AasSm.ModelNode> members, FSharpMap<string, string> lists)
    {
      AasSm.ModelNode o = owner;
      FSharpList<Tuple<int, AasSm.ModelNode>> loop = ListModule.Indexed(members);
      // An empty F# list has a null tail, so the loop stops after the last element.
      while (loop.TailOrNull is not null)
      {
        var t = loop.HeadOrDefault; int i = t.Item1; AasSm.ModelNode m = t.Item2;
        AasSm.ModelNode m2 = setField("DeclarationOrder", AasSm.ModelValue.NewMInt(i), m);
        string tyId = m2.nodeKind;
        var aaslis = MapModule.TryFind(tyId, lists);
        if (aaslis is not null)
        {
          string aasLisKind = aaslis.Value; FSharpList<AasSm.ModelNode> o2 = getNodeListField(aasLisKind, o);
          o = setField(aasLisKind, AasSm.ModelValue.NewMNodeList(ListModule.Append(o2, ListModule.Singleton(m2))), o); loop = loop.TailOrNull; continue;
        }
        // A second member of a non-list kind throws through the F# failwithf path, naming the kind
        // and the owner's kind, instead of overwriting the first.
        if (tryGetField(tyId, o) is not null) FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, FSharpFunc<string, Unit>>, Unit>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, Unit>>, Unit, string, Unit, Tuple<string, string>>("Duplicate singleton '%s' on '%s'")), tyId, o.nodeKind);
        o = setField(tyId, AasSm.ModelValue.NewMNode(m2), o);
        loop = loop.TailOrNull;
      }
      return o;
    }
    public static AasSm.ModelNode assignExprUids(string path, AasSm.ModelNode node)
    {
      // Only Expression nodes get a default ElementUid through setDefaultField: "expr_" plus the
      // first 16 hex characters of the SHA-256 of the UTF-8 path, so equal paths give equal uids.
      AasSm.ModelNode m = string.Equals(node.nodeKind, "Expression")
        ? setDefaultField("ElementUid", AasSm.ModelValue.NewMString("expr_" + EquipmentLifecycleSubmodels.sha256HexBytes(Encoding.UTF8.GetBytes(path)).Substring(0, 16)), node)
        : node;
      // Every node, Expression or not, has its fields rebuilt through a PathFieldMapper built from
      // the same path.
      return new AasSm.ModelNode(m.nodeKind, ListModule.Map(new AasSm.PathFieldMapper(path), m.nodeFields));
    }
    /// <summary>
    /// Adds current and then each operand subtree to nodes, depth-first, so a parent always comes
    /// before its operands. Each entry is an ExpressionNode that keeps the non-operand fields. When
    /// Operands is a node list, it is replaced by a reference list built with ElementUidSelector
    /// and placed last.
    /// </summary>
    internal static void CollectExpressionNodes(List<AasSm.ModelNode> nodes, AasSm.ModelNode current)
    {
      var fields = ListModule.Filter(AasSm.NonOperandFieldFilter.Instance, current.nodeFields);
      FSharpList<Tuple<string, AasSm.ModelValue>> wrapper;
      if (tryGetField("Operands", current) is FSharpOption<AasSm.ModelValue> c
          && c.Value is AasSm.ModelValue.MNodeList nodeList)
      {
        var operands = ListModule.Map(AasSm.ElementUidSelector.Instance, nodeList.item);
        wrapper = ListModule.Append(fields, ListModule.Singleton(new Tuple<string, AasSm.ModelValue>("Operands", AasSm.ModelValue.NewMRefList(operands))));
      }
      else
      {
        wrapper = fields;
      }
      nodes.Add(new AasSm.ModelNode("ExpressionNode", wrapper));
      // Recursion walks the original operand nodes, not the references just built.
      if (tryGetField("Operands", current) is FSharpOption<AasSm.ModelValue> d
      && d.Value is AasSm.ModelValue.MNodeList operandNodes)
      {
        var loop = operandNodes.item;
        while (loop.TailOrNull is not null)
        {
          AasSm.ModelNode node = loop.HeadOrDefault;
          CollectExpressionNodes(nodes, node);
          loop = loop.TailOrNull;
        }
      }
    }

    /// <summary>
    /// Does the opposite of <see cref="CollectExpressionNodes"/>: demands that the AST can be represented as a tree
    /// (i.e. no node aliasing), then produces a nested expression tree.
    /// </summary>
    internal static AasSm.ModelNode ResolveExpressionNode(Dictionary<string, AasSm.ModelNode> nodeMap, HashSet<string> visiting,
        HashSet<string> visited, string uid)
    {
      // visiting holds uids on the current resolution path and visited holds finished ones. Both
      // sets and nodeMap are handed to NodeResolver, so operand conversion shares this state.
      FSharpFunc<string, AasSm.ModelNode> convert = new AasSm.NodeResolver(nodeMap, visiting, visited);
      if (visiting.Contains(uid)) throw new InvalidOperationException("Expression cycle");
      if (visited.Contains(uid)) throw new InvalidOperationException("Shared expression node: expected AST tree");
      AasSm.ModelNode node = null;
      if (!nodeMap.TryGetValue(uid, out node)) throw new InvalidOperationException("Foreign or missing expression node: " + uid);
      if (!string.Equals(node.nodeKind, "ExpressionNode")) throw new InvalidOperationException("Wrong expression node kind");
      // The uid must be on the path before its operands are converted, so an operand leading back
      // to it fails the cycle check.
      var alreadyVisiting = visiting.Add(uid);
      var wrapper = ListModule.Choose(AasSm.NonOperandFieldChooser.Instance, node.nodeFields);
      FSharpList<Tuple<string, AasSm.ModelValue>> fields;
      if (tryGetField("Operands", node) is FSharpOption<AasSm.ModelValue> c
          && c.Value is AasSm.ModelValue.MRefList uids)
      {
        var nodes = ListModule.Map(convert, uids.item);
        fields = ListModule.Append(wrapper, ListModule.Singleton(new Tuple<string, AasSm.ModelValue>("Operands", AasSm.ModelValue.NewMNodeList(nodes))));
      }
      else
      {
        fields = wrapper;
      }
      // The uid moves to visited only after all its operands are converted, so a later reference
      // to it counts as a shared node.
      alreadyVisiting = visiting.Remove(uid);
      alreadyVisiting = visited.Add(uid);
      return new AasSm.ModelNode("Expression", fields);
    }
    public static AasSm.ModelNode inflateExpressions(AasSm.ModelNode node)
    {
      if (string.Equals(node.nodeKind, "ExpressionGraph"))
      {
        var fieldsP = new FSharpSet<string>(ListModule.Map(AasSm.FieldNameSelector.Instance, node.nodeFields));
        var fieldsQ = new FSharpSet<string>(ListModule.OfArray(new[] { "RootRef", "Nodes" }));
        // Field names are compared as sets, so the graph must carry exactly RootRef and Nodes; any
        // extra or missing field throws with the name set printed.
        if (!fieldsP.Equals(fieldsQ)) throw new InvalidOperationException(PrintfModule.PrintFormatToStringThen<FSharpFunc<FSharpSet<string>, string>>(new PrintfFormat<FSharpFunc<FSharpSet<string>, string>, Unit, string, string, FSharpSet<string>>("Unknown ExpressionGraph fields: %A")).Invoke(fieldsP));
        FSharpList<AasSm.ModelNode> nodes = getNodeListField("Nodes", node);
        Dictionary<string, AasSm.ModelNode> nodeMap = new(StringComparer.Ordinal);
        var loop = nodes;
        while (loop.TailOrNull is not null)
        {
          var n = loop.HeadOrDefault;
          var uid = getStringField("ElementUid", n);
          // Uids are compared ordinally, and a repeated ElementUid throws instead of replacing the
          // earlier node.
          if (nodeMap.ContainsKey(uid)) throw new InvalidOperationException("Duplicate expression node: " + uid);
          nodeMap[uid] = n;
          loop = loop.TailOrNull;
        }

        var visiting = new HashSet<string>(StringComparer.Ordinal);
        var visited = new HashSet<string>(StringComparer.Ordinal);
        var rootUid = getRefField("RootRef", node);
        var output = ResolveExpressionNode(nodeMap, visiting, visited, rootUid);
        // visited only receives keys found in nodeMap, each at most once, so a smaller count means
        // some node was never reached from RootRef.
        if (visited.Count != nodeMap.Count) throw new InvalidOperationException("Unreachable expression node");
        return output;
      }
      // A node of any other kind is returned as a new node of the same kind, with each field
      // passed through FieldTupleCopier.
      return new AasSm.ModelNode(node.nodeKind, ListModule.Map(AasSm.FieldTupleCopier.Instance, node.nodeFields));
    }
  }
}
