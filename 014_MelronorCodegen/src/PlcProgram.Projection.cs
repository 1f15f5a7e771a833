using System;
using System.Collections.Generic;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class PlcProgram
{
    /// <summary>
    /// The display LD network of one instruction, laid out like its executable network (see
    /// graph) but without the lowered numeric blocks: the guard and a BOOL condition become
    /// contacts and comparison blocks (LayoutBoolProjection), an unguarded BOOL assignment drives
    /// a coil, any other assignment is a MOVE block enabled by the guard (or the rail) whose IN
    /// reads the value expression and whose OUT writes the target. Every view node gets an origin
    /// that names the executable nodes it stands for.
    /// </summary>
    internal static Tuple<FSharpList<Node>, FSharpList<Wire>, FSharpMap<int, ViewOrigin>> ladderProjection(FSharpFunc<Unit, int> nextId, Instruction op, FSharpList<Node> actual, FSharpList<Wire> actualWires)
    {
        var nodes = new List<Node>();
        var wires = new List<Wire>();
        var origins = new Dictionary<int, ViewOrigin>();
        string root = op.targetName;

        int AddRail(string kind, int x, FSharpList<Port> inputs, FSharpList<int> sourceIds)
        {
            int id = nextId.Invoke(null);
            nodes.Add(new Node(id, kind, "", "", "", x, 0, 4, 0, inputs, FSharpList<Port>.Empty, id, false, null));
            origins[id] = new ViewOrigin(root, FSharpList<int>.Empty, null, sourceIds);
            return id;
        }

        int rail = AddRail("leftRail", 0, FSharpList<Port>.Empty, ListModule.Map(NodeIdKeySelector.Instance, ListModule.Filter(IsLeftRailNode.Instance, actual)));
        FSharpList<Tuple<int, string>> railPower = FSharpList<Tuple<int, string>>.Cons(Tuple.Create(rail, ""), FSharpList<Tuple<int, string>>.Empty);
        FSharpOption<ScalarExpression> guard = op.guardValue;
        ScalarExpression expr = op.expressionValue;
        bool isBool = expressionKind(expr).Equals(ScalarKind.BooleanKind, LanguagePrimitives.GenericEqualityComparer);

        int y = 40;
        FSharpList<Tuple<int, string>> power = railPower;
        int right = 80;
        int height = 160;
        if (guard != null)
        {
            Power guarded = LayoutBoolProjection(nextId, actual, actualWires, nodes, wires, origins, rail, root, FSharpList<int>.Cons(0, FSharpList<int>.Empty), guard.Value, false, railPower, 80, y);
            power = guarded.SourceItems;
            right = guarded.RightEdge;
            height = guarded.BoxHeight;
        }

        Tuple<int, string> tail;
        int tailY;
        if (isBool && guard == null)
        {
            Power condition = LayoutBoolProjection(nextId, actual, actualWires, nodes, wires, origins, rail, root, FSharpList<int>.Cons(1, FSharpList<int>.Empty), expr, false, railPower, 80, y);
            FSharpList<int> coilIds = ListModule.Map(NodeIdAccessor.Instance, ListModule.Filter(new CoilMatch(op), actual));
            int coil = AddNodeWithOrigin(nextId, nodes, origins, "coil", "", op.targetName, op.targetName, condition.RightEdge + 32, y, 160, FSharpList<Port>.Cons(new Port("IN", 0, 88), FSharpList<Port>.Empty), FSharpList<Port>.Cons(new Port("OUT", 168, 88), FSharpList<Port>.Empty), false, root, FSharpList<int>.Empty, FSharpOption<ScalarExpression>.Some(expr), coilIds);
            FSharpFunc<FSharpList<Tuple<int, string>>, int>.InvokeFast<string, Unit>(new WireSourceApplier(nodes, wires, rail), condition.SourceItems, coil, "IN");
            tail = Tuple.Create(coil, "OUT");
            tailY = y + 88;
        }
        else
        {
            int blockX = right + 32;
            FSharpList<int> outIds = ListModule.Map(NodeIdReader.Instance, ListModule.Filter(new OutputVariableMatch(op), actual));
            int move = AddNodeWithOrigin(nextId, nodes, origins, "block", "MOVE", "", op.targetName + " :=", blockX, y, 160, FSharpList<Port>.Cons(new Port("EN", 0, 42), FSharpList<Port>.Cons(new Port("IN", 0, 88), FSharpList<Port>.Empty)), FSharpList<Port>.Cons(new Port("ENO", 168, 42), FSharpList<Port>.Cons(new Port("OUT", 168, 88), FSharpList<Port>.Empty)), false, root, FSharpList<int>.Empty, FSharpOption<ScalarExpression>.Some(expr), outIds);
            FSharpFunc<FSharpList<Tuple<int, string>>, int>.InvokeFast<string, Unit>(new WireSourceConnector(nodes, wires, rail), power, move, "EN");
            // The value is shown as one input variable holding its expression text, one row below
            // the guard.
            string valueText = expressionText(expr);
            int valueVar = AddNodeWithOrigin(nextId, nodes, origins, "inVariable", "", valueText, valueText, 80, y + height + 36, 72, FSharpList<Port>.Empty, FSharpList<Port>.Cons(new Port("OUT", 168, 36), FSharpList<Port>.Empty), false, root, FSharpList<int>.Cons(1, FSharpList<int>.Empty), FSharpOption<ScalarExpression>.Some(expr), CollectWireIdsForExpression(actual, actualWires, expr));
            ConnectSourceWire(nodes, wires, rail, valueVar, "OUT", move, "IN");
            int outVar = AddNodeWithOrigin(nextId, nodes, origins, "outVariable", "", op.targetName, op.targetName, blockX + 168 + 32, y + 52, 72, FSharpList<Port>.Cons(new Port("IN", 0, 36), FSharpList<Port>.Empty), FSharpList<Port>.Empty, false, root, FSharpList<int>.Empty, FSharpOption<ScalarExpression>.Some(expr), outIds);
            ConnectSourceWire(nodes, wires, rail, move, "OUT", outVar, "IN");
            tail = Tuple.Create(move, "ENO");
            tailY = y + 42;
        }

        int railX = 0;
        int bottom = 0;
        foreach (Node n in nodes)
        {
            if (InteriorNodeTest.InteriorNodeSelector.Invoke(n))
            {
                railX = Math.Max(railX, n.nodeX + n.nodeWidth);
                bottom = Math.Max(bottom, n.nodeY + n.nodeHeight);
            }
        }
        FSharpList<int> rightRailIds = ListModule.Map(NodeIdSelector2.IdSelector, ListModule.Filter(RightRailTest.RightRailSelector, actual));
        int rightRail = AddRail("rightRail", railX + 32, FSharpList<Port>.Cons(new Port("IN", 0, tailY), FSharpList<Port>.Empty), rightRailIds);
        Node rightNode = FindNodeById(nodes, rightRail);
        ReplaceNode(nodes, new Node(rightNode.nodeId, rightNode.nodeKind, rightNode.nodeTypeName, rightNode.nodeVariable, rightNode.nodeLabel, rightNode.nodeX, rightNode.nodeY, rightNode.nodeWidth, bottom + 20, rightNode.nodeInputs, rightNode.nodeOutputs, rightNode.nodeOrder, rightNode.nodeNegated, rightNode.nodeExpression));
        ConnectSourceWire(nodes, wires, rail, tail.Item1, tail.Item2, rightRail, "IN");
        Node left = FindNodeById(nodes, rail);
        ReplaceNode(nodes, new Node(left.nodeId, left.nodeKind, left.nodeTypeName, left.nodeVariable, left.nodeLabel, left.nodeX, left.nodeY, left.nodeWidth, bottom + 20, left.nodeInputs, left.nodeOutputs, left.nodeOrder, left.nodeNegated, left.nodeExpression));
        if (nodes.Count + wires.Count > 4096)
        {
            return ThrowUnsupported<Tuple<FSharpList<Node>, FSharpList<Wire>, FSharpMap<int, ViewOrigin>>>("Native LADDER projection exceeds the 4,096 graphic objects per network budget");
        }
        FSharpMap<int, ViewOrigin> originMap = MapModule.OfSeq(SeqModule.Map(ViewOriginPairConverter.ViewOriginPairSelector, origins));
        return Tuple.Create(SeqModule.ToList(nodes), SeqModule.ToList(wires), originMap);
    }
}
