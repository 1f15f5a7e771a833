using System;
using System.Collections.Generic;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class PlcProgram
{
    /// <summary>
    /// Adds a node with the next free id; its execution order is its id.
    /// </summary>
    internal static int AddNode(FSharpFunc<Unit, int> nextId, List<Node> nodes, string kind, string typeName, string variable, string label, int x, int y, int width, int height, FSharpList<Port> inputs, FSharpList<Port> outputs, bool negated)
    {
        int id = nextId.Invoke(null);
        nodes.Add(new Node(id, kind, typeName, variable, label, x, y, width, height, inputs, outputs, id, negated, null));
        return id;
    }

    /// <summary>
    /// Adds a 168-wide view node that carries its source expression, and records where in the
    /// expression it came from and which executable nodes it stands for.
    /// </summary>
    internal static int AddNodeWithOrigin(FSharpFunc<Unit, int> nextId, List<Node> nodes, Dictionary<int, ViewOrigin> origins, string kind, string typeName, string variable, string label, int x, int y, int height, FSharpList<Port> inputs, FSharpList<Port> outputs, bool negated, string root, FSharpList<int> path, FSharpOption<ScalarExpression> expression, FSharpList<int> sourceIds)
    {
        int id = nextId.Invoke(null);
        nodes.Add(new Node(id, kind, typeName, variable, label, x, y, 168, height, inputs, outputs, id, negated, expression));
        origins[id] = new ViewOrigin(root, path, expression, sourceIds);
        return id;
    }

    /// <summary>Wires every source to one input pin; several sources on one pin form an OR.</summary>
    internal static void ConnectSources(List<Node> nodes, List<Wire> wires, int rail, IEnumerable<Tuple<int, string>> sources, int target, string pin)
    {
        foreach (Tuple<int, string> source in sources)
        {
            ConnectWire(nodes, wires, rail, source.Item1, source.Item2, target, pin);
        }
    }

    /// <summary>Absolute position of a node's port; sources look in the outputs, targets in the inputs.</summary>
    internal static Point endpoint(FSharpList<Node> nodes, bool isSource, int nodeId, string portName)
    {
        Node node = ListModule.Find(new NodeIdMatcher(nodeId), nodes);
        Port port = ListModule.Find(new PortNameMatcher2(portName), isSource ? node.nodeOutputs : node.nodeInputs);
        return new Point(node.nodeX + port.portX, node.nodeY + port.portY);
    }

    /// <summary>
    /// When the output column moves to outputX, the right rail moves with it, 32 past the
    /// 168-wide output element. Other nodes keep their place.
    /// </summary>
    internal static Node AdjustOutputNode(Instruction op, int outputX, Node node, Unit unitVar)
    {
        if (string.Equals(node.nodeKind, "rightRail"))
        {
            return new Node(node.nodeId, node.nodeKind, node.nodeTypeName, node.nodeVariable, node.nodeLabel, outputX + 168 + 32, node.nodeY, node.nodeWidth, node.nodeHeight, node.nodeInputs, node.nodeOutputs, node.nodeOrder, node.nodeNegated, node.nodeExpression);
        }
        return node;
    }

    /// <summary>
    /// Lays out a BOOL condition as executable LD from the power sources: references become
    /// contacts (negated under inversion), comparisons become comparison blocks on the lowered
    /// numeric operands, parallel terms share their source, series terms chain and wrap to a new
    /// row past x 848.
    /// </summary>
    internal static Power LayoutBool(FSharpFunc<Unit, int> nextId, List<Node> nodes, List<Wire> wires, int rail, Dictionary<ScalarExpression, Signal> numeric, FSharpRef<FSharpList<Tuple<int, string>>> eager, ScalarExpression expr, bool invert, FSharpList<Tuple<int, string>> source, int x, int y)
    {
        FSharpList<Tuple<FSharpList<int>, ScalarExpression, bool>> series = collectSeriesBool(FSharpList<int>.Empty, expr, invert);
        if (!series.IsEmpty && series.Tail.IsEmpty)
        {
            return LayoutBoolAtom(nextId, nodes, wires, rail, numeric, eager, series.Head.Item2, series.Head.Item3, source, x, y);
        }
        FSharpList<Tuple<int, string>> current = source;
        int cursorX = x;
        int rowY = y;
        int right = x;
        int rowHeight = 160;
        foreach (Tuple<FSharpList<int>, ScalarExpression, bool> item in series)
        {
            int estimatedRight = estimateProjectionUnwrappedAtomRight(cursorX, item.Item2, item.Item3);
            if (estimatedRight > cursorX && cursorX > 80 && estimatedRight > 848)
            {
                rowY = rowY + (160 < rowHeight ? rowHeight : 160) + 52;
                cursorX = 80;
                rowHeight = 160;
            }
            Power atom = LayoutBoolAtom(nextId, nodes, wires, rail, numeric, eager, item.Item2, item.Item3, current, cursorX, rowY);
            current = atom.SourceItems;
            right = right < atom.RightEdge ? atom.RightEdge : right;
            rowHeight = rowHeight < atom.BoxHeight ? atom.BoxHeight : rowHeight;
            if (atom.RightEdge > cursorX)
            {
                cursorX = atom.RightEdge + 32;
            }
        }
        return new Power(current, right, rowY - y + (160 < rowHeight ? rowHeight : 160));
    }

    internal static Power LayoutBoolAtom(FSharpFunc<Unit, int> nextId, List<Node> nodes, List<Wire> wires, int rail, Dictionary<ScalarExpression, Signal> numeric, FSharpRef<FSharpList<Tuple<int, string>>> eager, ScalarExpression expr, bool invert, FSharpList<Tuple<int, string>> source, int x, int y)
    {
        FSharpList<Port> inPin = FSharpList<Port>.Cons(new Port("IN", 0, 88), FSharpList<Port>.Empty);
        FSharpList<Port> outPin = FSharpList<Port>.Cons(new Port("OUT", 168, 88), FSharpList<Port>.Empty);
        if (expr is ScalarExpression.ScalarUnary unary && string.Equals(unary.Item1, "not"))
        {
            return LayoutBool(nextId, nodes, wires, rail, numeric, eager, unary.Item2, !invert, source, x, y);
        }
        if (expr is ScalarExpression.ScalarLiteral literal && literal.Item is ScalarValue.BooleanValue boolean)
        {
            // A constant that holds after inversion passes the power on; one that fails cuts it
            // with a FALSE input.
            if (boolean.Item != invert)
            {
                return new Power(source, x, 160);
            }
            int falseId = AddNode(nextId, nodes, "inVariable", "", "FALSE", "FALSE", x, y + 52, 168, 72, FSharpList<Port>.Empty, FSharpList<Port>.Cons(new Port("OUT", 168, 36), FSharpList<Port>.Empty), false);
            return new Power(FSharpList<Tuple<int, string>>.Cons(Tuple.Create(falseId, "OUT"), FSharpList<Tuple<int, string>>.Empty), x + 168, 160);
        }
        if (expr is ScalarExpression.ScalarBoundReference reference && reference.Item2.Tag == 0)
        {
            int contactId = AddNode(nextId, nodes, "contact", "", reference.Item1, reference.Item1, x, y, 168, 160, inPin, outPin, invert);
            ConnectSources(nodes, wires, rail, source, contactId, "IN");
            return new Power(FSharpList<Tuple<int, string>>.Cons(Tuple.Create(contactId, "OUT"), FSharpList<Tuple<int, string>>.Empty), x + 168, 160);
        }
        if (expr is ScalarExpression.ScalarBinary binary)
        {
            bool parallel = string.Equals(binary.Item1, "and") ? invert : (string.Equals(binary.Item1, "or") && !invert);
            if (parallel)
            {
                Power upper = LayoutBool(nextId, nodes, wires, rail, numeric, eager, binary.Item2, invert, source, x, y);
                Power lower = LayoutBool(nextId, nodes, wires, rail, numeric, eager, binary.Item3, invert, source, x, y + upper.BoxHeight + 36);
                FSharpList<Tuple<int, string>> merged = ListModule.Distinct(ListModule.Append(upper.SourceItems, lower.SourceItems));
                return new Power(merged, upper.RightEdge < lower.RightEdge ? lower.RightEdge : upper.RightEdge, upper.BoxHeight + 36 + lower.BoxHeight);
            }
            if (string.Equals(binary.Item1, "and") || string.Equals(binary.Item1, "or"))
            {
                return LayoutBool(nextId, nodes, wires, rail, numeric, eager, expr, invert, source, x, y);
            }
            // A comparison becomes a comparison block enabled by the incoming power; under
            // inversion the opposite comparison is used.
            string op = invert ? InvertComparisonOperator(binary.Item1) : binary.Item1;
            string blockType = ComparisonToAtomName(op);
            Signal left = LowerNumericExpression(nextId, nodes, wires, rail, numeric, eager, binary.Item2, 80, y);
            Signal right = LowerNumericExpression(nextId, nodes, wires, rail, numeric, eager, binary.Item3, 80, y);
            Signal block = CreateSignalFactory(nextId, nodes, wires, rail, source).Invoke(blockType).Invoke(FSharpList<Signal>.Cons(left, FSharpList<Signal>.Cons(right, FSharpList<Signal>.Empty))).Invoke(x).Invoke(y);
            return new Power(FSharpList<Tuple<int, string>>.Cons(block.SourceEndpoint, FSharpList<Tuple<int, string>>.Empty), block.RightEdge, 160 < block.BoxHeight ? block.BoxHeight : 160);
        }
        return ThrowUnsupported<Power>("Unsupported native LADDER atom");
    }

    /// <summary>
    /// The executable LD network of one instruction between a left and a right rail. Numeric
    /// subexpressions are lowered first, stacked at x 80 and chained EN/ENO from the rail. An
    /// unguarded BOOL assignment is its condition driving a coil; any other assignment is a MOVE
    /// block enabled by the guard (or the rail) whose OUT writes the target.
    /// </summary>
    internal static Tuple<FSharpList<Node>, FSharpList<Wire>> graph(FSharpFunc<Unit, int> nextId, Instruction op)
    {
        var nodes = new List<Node>();
        var wires = new List<Wire>();
        int rail = AddNode(nextId, nodes, "leftRail", "", "", "", 0, 0, 4, 0, FSharpList<Port>.Empty, FSharpList<Port>.Empty, false);
        FSharpList<Tuple<int, string>> railPower = FSharpList<Tuple<int, string>>.Cons(Tuple.Create(rail, ""), FSharpList<Tuple<int, string>>.Empty);
        var numeric = new Dictionary<ScalarExpression, Signal>();
        var eager = new FSharpRef<FSharpList<Tuple<int, string>>>(railPower);
        var cursor = new FSharpRef<int>(40);
        FSharpOption<ScalarExpression> guard = op.guardValue;
        ScalarExpression expr = op.expressionValue;
        bool isBool = expressionKind(expr).Equals(ScalarKind.BooleanKind, LanguagePrimitives.GenericEqualityComparer);
        if (guard != null)
        {
            LowerBooleanExpression(nextId, nodes, wires, rail, numeric, eager, cursor, guard.Value);
        }
        Signal value = null;
        if (isBool)
        {
            LowerBooleanExpression(nextId, nodes, wires, rail, numeric, eager, cursor, expr);
        }
        else
        {
            value = LowerNumericExpression(nextId, nodes, wires, rail, numeric, eager, expr, 80, cursor.contents);
            cursor.contents = cursor.contents + value.BoxHeight + 36;
        }

        int y = cursor.contents;
        FSharpList<Tuple<int, string>> power = railPower;
        int right = 80;
        int height = 160;
        if (guard != null)
        {
            Power guarded = LayoutBool(nextId, nodes, wires, rail, numeric, eager, guard.Value, false, railPower, 80, y);
            power = guarded.SourceItems;
            right = guarded.RightEdge;
            height = guarded.BoxHeight;
        }

        Tuple<int, string> tail;
        int tailY;
        if (isBool && guard == null)
        {
            Power condition = LayoutBool(nextId, nodes, wires, rail, numeric, eager, expr, false, railPower, 80, y);
            int coil = AddNode(nextId, nodes, "coil", "", op.targetName, op.targetName, condition.RightEdge + 32, y, 168, 160, FSharpList<Port>.Cons(new Port("IN", 0, 88), FSharpList<Port>.Empty), FSharpList<Port>.Cons(new Port("OUT", 168, 88), FSharpList<Port>.Empty), false);
            ConnectSources(nodes, wires, rail, condition.SourceItems, coil, "IN");
            tail = Tuple.Create(coil, "OUT");
            tailY = y + 88;
        }
        else
        {
            if (isBool)
            {
                // The guarded BOOL value is its own row of contacts below the guard; several
                // parallel ends are joined into one signal.
                int valueY = y + height + 36;
                Power condition = LayoutBool(nextId, nodes, wires, rail, numeric, eager, expr, false, railPower, 80, valueY);
                value = condition.SourceItems.Length == 1
                    ? new Signal(condition.SourceItems.Head, condition.RightEdge, condition.BoxHeight)
                    : AddPowerJoin(nextId, op, nodes, new SourceWiringInvoker(nodes, wires, rail), condition, valueY);
            }
            int blockX = (right < value.RightEdge ? value.RightEdge : right) + 32;
            Signal move = CreateSignalFactory(nextId, nodes, wires, rail, power).Invoke("MOVE").Invoke(FSharpList<Signal>.Cons(value, FSharpList<Signal>.Empty)).Invoke(blockX).Invoke(y);
            int moveId = move.SourceEndpoint.Item1;
            Node moveNode = FindNodeById(nodes, moveId);
            ReplaceNode(nodes, new Node(moveNode.nodeId, moveNode.nodeKind, moveNode.nodeTypeName, moveNode.nodeVariable, op.targetName + " :=", moveNode.nodeX, moveNode.nodeY, moveNode.nodeWidth, moveNode.nodeHeight, moveNode.nodeInputs, moveNode.nodeOutputs, moveNode.nodeOrder, moveNode.nodeNegated, moveNode.nodeExpression));
            int outVar = AddNode(nextId, nodes, "outVariable", "", op.targetName, op.targetName, move.RightEdge + 32, y + 32, 168, 72, FSharpList<Port>.Cons(new Port("IN", 0, 36), FSharpList<Port>.Empty), FSharpList<Port>.Empty, false);
            ConnectWire(nodes, wires, rail, moveId, "OUT", outVar, "IN");
            tail = Tuple.Create(moveId, "ENO");
            tailY = y + 42;
        }

        int railX = 0;
        int bottom = 0;
        foreach (Node n in nodes)
        {
            railX = Math.Max(railX, n.nodeX + n.nodeWidth);
            bottom = Math.Max(bottom, n.nodeY + n.nodeHeight);
        }
        int rightRail = AddNode(nextId, nodes, "rightRail", "", "", "", railX + 32, 0, 4, bottom + 20, FSharpList<Port>.Cons(new Port("IN", 0, tailY), FSharpList<Port>.Empty), FSharpList<Port>.Empty, false);
        ConnectWire(nodes, wires, rail, tail.Item1, tail.Item2, rightRail, "IN");
        Node left = FindNodeById(nodes, rail);
        ReplaceNode(nodes, new Node(left.nodeId, left.nodeKind, left.nodeTypeName, left.nodeVariable, left.nodeLabel, left.nodeX, left.nodeY, left.nodeWidth, bottom + 20, left.nodeInputs, left.nodeOutputs, left.nodeOrder, left.nodeNegated, left.nodeExpression));
        if (nodes.Count + wires.Count > 4096)
        {
            return ThrowUnsupported<Tuple<FSharpList<Node>, FSharpList<Wire>>>("Native LADDER expansion exceeds the 4,096 graphic objects per network budget");
        }
        return Tuple.Create(SeqModule.ToList(nodes), SeqModule.ToList(wires));
    }

    /// <summary>The fields of two nodes after the label and X, compared with the caller's comparer.</summary>
    internal static bool NodesEqualWithComparer(Node self, Node obj, System.Collections.IEqualityComparer comp, Unit unitVar)
    {
        return self.nodeY == obj.nodeY
            && self.nodeWidth == obj.nodeWidth
            && self.nodeHeight == obj.nodeHeight
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, self.nodeInputs, obj.nodeInputs)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, self.nodeOutputs, obj.nodeOutputs)
            && self.nodeOrder == obj.nodeOrder
            && self.nodeNegated == obj.nodeNegated
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, self.nodeExpression, obj.nodeExpression);
    }

    internal sealed partial class NodeIdPredicate
    {
        public override bool Invoke(Node n) => n.nodeId == id;
    }

    internal sealed partial class NodeIdFinder
    {
        public override bool Invoke(Node n) => n.nodeId == id;
    }
}
