/*
 * Lays out boolean projection expressions as ladder-diagram pieces and serialises the resulting
 * nodes to JSON and their ports to XML. LayoutBoolProjection and LayoutProjectionAtom call each
 * other: one places the items of a series in a chain with row wrapping, and the other turns a
 * single expression into a contact, a comparison box, a FALSE constant or stacked parallel
 * branches. Both add to the same mutable node list, wire list and origins dictionary. Each returns
 * a Power holding the outgoing source ports, right edge and height, and the caller passes those
 * ports on as the sources of the next element. ConnectSourceWire adds power-rail output ports on
 * demand when a wire starts at the rail.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Codegen;
public static partial class PlcProgram
{
	/// <summary>
	/// Wires a source port to a target pin. A source equal to the rail goes through a rail port
	/// named after the pin's vertical offset from the rail top. For example, a target at nodeY 300
	/// with pin portY 88 and a rail at nodeY 40 gives OUT_348. The target must have an input port
	/// named targetPort, because ListModule.Find throws when nothing matches.
	/// </summary>
	internal static void ConnectSourceWire(
		List<PlcProgram.Node> nodes,
		List<PlcProgram.Wire> wires,
		int rail,
		int source,
		string sourcePort,
		int target,
		string targetPort) {
		if (source == rail) {
			PlcProgram.Node target2 = FindNodeById(nodes, target);
			PlcProgram.Port strip = ListModule.Find<PlcProgram.Port>(new PlcProgram.PortNameMatcher3(targetPort), target2.nodeInputs);
			PlcProgram.Node rail2 = FindNodeById(nodes, rail);
			int height = ((target2.nodeY + strip.portY) - rail2.nodeY);
			// The invariant culture keeps the port name free of locale-specific digit formatting,
			// so names built here match on later lookups.
			string name = ("OUT_" + height.ToString(CultureInfo.InvariantCulture));
			bool hasExpectedPort = ListModule.Exists<PlcProgram.Port>(new PlcProgram.OutputPortNameMatcher(name), rail2.nodeOutputs);
			if (!hasExpectedPort) {
				// Node is rebuilt with the new port appended to its outputs and then replaced in
				// the list, so later rail lookups see the port.
				ReplaceNode(nodes, new PlcProgram.Node(rail2.nodeId, rail2.nodeKind, rail2.nodeTypeName, rail2.nodeVariable, rail2.nodeLabel, rail2.nodeX, rail2.nodeY, rail2.nodeWidth, rail2.nodeHeight, rail2.nodeInputs, Operators.op_Append(rail2.nodeOutputs, FSharpList<PlcProgram.Port>.Cons(new PlcProgram.Port(name, 4, height), FSharpList<PlcProgram.Port>.Empty)), rail2.nodeOrder, rail2.nodeNegated, rail2.nodeExpression));
			}
			// The rail port replaces the caller's port name, so both the duplicate check and the
			// new wire use it.
			sourcePort = name;
		}
		// A wire is skipped when one with the same source, target and both port names already
		// exists.
		if (!SeqModule.Exists<PlcProgram.Wire>(new PlcProgram.SameWireMatcher(source, target, targetPort, sourcePort), wires)) {
			wires.Add(new PlcProgram.Wire(source, target, sourcePort, targetPort, FSharpList<PlcProgram.Point>.Empty));
		}
	}

	/// <summary>
	/// Returns a function object that captures the shared node and wire lists, so each later call
	/// adds to them.
	/// </summary>
	internal static FSharpFunc<int, FSharpFunc<string, Unit>> CreateSourceConnector(
		List<PlcProgram.Node> nodes,
		List<PlcProgram.Wire> wires,
		int rail,
		IEnumerable<Tuple<int, string>> sources) {
		return new PlcProgram.SourceWireBuilder(nodes, wires, rail, sources);
	}

	/// <summary>
	/// Returns the logical negation of a comparison, not its mirror: "&lt;" becomes "&gt;=", and
	/// "&lt;=" becomes "&gt;". Any other operator string throws.
	/// </summary>
	internal static string InvertComparisonOperator2(
		string _arg1) {
		if (string.Equals(_arg1, "==")) {
			return "!=";
		} else {
		if (string.Equals(_arg1, "!=")) {
			return "==";
		} else {
		if (string.Equals(_arg1, "<")) {
			return ">=";
		} else {
		if (string.Equals(_arg1, "<=")) {
			return ">";
		} else {
		if (string.Equals(_arg1, ">")) {
			return "<=";
		} else {
		if (string.Equals(_arg1, ">=")) {
			return "<";
		} else {
			return ThrowUnsupported<string>("A projection comparison cannot be inverted");
		}
		}
		}
		}
		}
		}
	}

	/// <summary>
	/// When the series has exactly one item, that item is laid out directly at (x, y). Otherwise
	/// the items are chained so that each atom's outputs feed the next atom's inputs. Atoms run
	/// left to right and wrap to a new row past x 848.
	/// </summary>
	internal static PlcProgram.Power LayoutBoolProjection(
		FSharpFunc<Unit, int> nextId,
		FSharpList<PlcProgram.Node> actual,
		FSharpList<PlcProgram.Wire> actualWires,
		List<PlcProgram.Node> nodes,
		List<PlcProgram.Wire> wires,
		Dictionary<int, PlcProgram.ViewOrigin> origins,
		int rail,
		string root,
		FSharpList<int> path,
		ScalarExpression expr,
		bool invert,
		FSharpList<Tuple<int, string>> source,
		int x,
		int y) {
		FSharpList<Tuple<FSharpList<int>, ScalarExpression, bool>> series = collectSeriesBool(path, expr, invert);
		if (!series.IsEmpty && series.Tail.IsEmpty) {
			Tuple<FSharpList<int>, ScalarExpression, bool> single = series.Head;
			return LayoutProjectionAtom(nextId, actual, actualWires, nodes, wires, origins, rail, root, single.Item1, single.Item2, single.Item3, source, x, y);
		}
		FSharpList<Tuple<int, string>> current = source;
		int cursorX = x;
		int rowY = y;
		int right = x;
		// 160 is the minimum row height, and a row grows to the tallest atom in it.
		int rowHeight = 160;
		foreach (Tuple<FSharpList<int>, ScalarExpression, bool> item in series) {
			int estimatedRight = estimateProjectionUnwrappedAtomRight(cursorX, item.Item2, item.Item3);
			// A row wraps only when the atom would take up width, the cursor is past the row start
			// at 80, and the estimated right edge exceeds 848. The cursorX check keeps an
			// oversized first atom from leaving an empty row. With y 100 and a 160-high row, the
			// next row starts at 100 + 160 + 52 = 312.
			if (estimatedRight > cursorX && cursorX > 80 && estimatedRight > 848) {
				rowY = rowY + ((160 < rowHeight) ? rowHeight : 160) + 52;
				cursorX = 80;
				rowHeight = 160;
			}
			PlcProgram.Power atom = LayoutProjectionAtom(nextId, actual, actualWires, nodes, wires, origins, rail, root, item.Item1, item.Item2, item.Item3, current, cursorX, rowY);
			current = atom.SourceItems;
			right = (right < atom.RightEdge) ? atom.RightEdge : right;
			rowHeight = (rowHeight < atom.BoxHeight) ? atom.BoxHeight : rowHeight;
			// Atoms that add no width, such as an always-true literal returning x, leave the
			// cursor in place with no 32-pixel gap.
			if (atom.RightEdge > cursorX) {
				cursorX = atom.RightEdge + 32;
			}
		}
		// The height runs from the original y to the bottom of the last row. For example, rowY 312
		// from y 100 with a row height of 160 gives 372.
		return new PlcProgram.Power(current, right, (rowY - y) + ((160 < rowHeight) ? rowHeight : 160));
	}

	internal static PlcProgram.Power LayoutProjectionAtom(
		FSharpFunc<Unit, int> nextId,
		FSharpList<PlcProgram.Node> actual,
		FSharpList<PlcProgram.Wire> actualWires,
		List<PlcProgram.Node> nodes,
		List<PlcProgram.Wire> wires,
		Dictionary<int, PlcProgram.ViewOrigin> origins,
		int rail,
		string root,
		FSharpList<int> path,
		ScalarExpression expr,
		bool invert,
		FSharpList<Tuple<int, string>> source,
		int x,
		int y) {
		// "not" carries no node of its own. It flips invert and continues with the child, whose
		// path gets index 0.
		if (expr is ScalarExpression.ScalarUnary p && string.Equals(p.Item1, "not")) {
			ScalarExpression child = p.Item2;
			return LayoutBoolProjection(nextId, actual, actualWires, nodes, wires, origins, rail, root, Operators.op_Append(path, FSharpList<int>.Cons(0, FSharpList<int>.Empty)), child, (!invert), source, x, y);
		}
		if (expr is ScalarExpression.ScalarLiteral p_2 && p_2.Item is ScalarValue.BooleanValue p_3) {
			// A literal that equals the invert flag is always on, so it passes the sources through
			// unchanged and adds no node.
			if (p_3.Item != invert) {
				return new PlcProgram.Power(source, x, 160);
			}
			// The ids of FALSE inVariable nodes already in the actual node list are passed to
			// AddNodeWithOrigin.
			FSharpList<int> usedIds = ListModule.Map<PlcProgram.Node, int>(PlcProgram.NodeIdGetter.Instance, ListModule.Filter<PlcProgram.Node>(PlcProgram.FalseInVariableMatch.Instance, actual));
			// An always-off literal becomes a FALSE inVariable placed 52 below y. The incoming
			// sources are not wired to it, and its OUT port becomes the only source going on.
			int constId = AddNodeWithOrigin(nextId, nodes, origins, "inVariable", "", "FALSE", "FALSE", x, ((y + 52)), 72, FSharpList<PlcProgram.Port>.Empty, FSharpList<PlcProgram.Port>.Cons(new PlcProgram.Port("OUT", 168, 36), FSharpList<PlcProgram.Port>.Empty), false, root, path, FSharpOption<ScalarExpression>.Some(expr), usedIds);
			return new PlcProgram.Power(FSharpList<Tuple<int, string>>.Cons(new Tuple<int, string>(constId, "OUT"), FSharpList<Tuple<int, string>>.Empty), (x + 168), 160);
		}
		if (expr is ScalarExpression.ScalarBoundReference p_4 && p_4.Item2.Tag == 0) {
			string variableName = p_4.Item1;
			// Ids are passed from actual contact nodes matching this variable and invert flag.
			FSharpList<int> usedIds_2 = ListModule.Map<PlcProgram.Node, int>(PlcProgram.ContactNodeIdSelector.Instance, ListModule.Filter<PlcProgram.Node>(new PlcProgram.ContactMatch(invert, variableName), actual));
			// A bound reference with tag 0 becomes a contact whose negated flag is the current
			// invert value.
			int contactOrAssignId = AddNodeWithOrigin(nextId, nodes, origins, "contact", "", variableName, variableName, x, y, 160, FSharpList<PlcProgram.Port>.Cons(new PlcProgram.Port("IN", 0, 88), FSharpList<PlcProgram.Port>.Empty), FSharpList<PlcProgram.Port>.Cons(new PlcProgram.Port("OUT", 168, 88), FSharpList<PlcProgram.Port>.Empty), invert, root, path, FSharpOption<ScalarExpression>.Some(expr), usedIds_2);
			// The connector wires every incoming source to the contact's IN pin.
			FSharpFunc<FSharpList<Tuple<int, string>>, int>.InvokeFast<string, Unit>(new PlcProgram.ContactWireConnector(nodes, wires, rail), source, contactOrAssignId, "IN");
			return new PlcProgram.Power(FSharpList<Tuple<int, string>>.Cons(new Tuple<int, string>(contactOrAssignId, "OUT"), FSharpList<Tuple<int, string>>.Empty), (x + 168), 160);
		}
		if (expr is ScalarExpression.ScalarBinary p_5) {
			// An inverted "and" or a plain "or" becomes two parallel branches, following De
			// Morgan's laws. Both branches take the same sources.
			bool hasExpectedCase_5 = string.Equals(p_5.Item1, "and") ? invert : (string.Equals(p_5.Item1, "or") && !invert);
			if (hasExpectedCase_5) {
				ScalarExpression b = p_5.Item3;
				ScalarExpression a = p_5.Item2;
				PlcProgram.Power leftResult = LayoutBoolProjection(nextId, actual, actualWires, nodes, wires, origins, rail, root, Operators.op_Append(path, FSharpList<int>.Cons(0, FSharpList<int>.Empty)), a, invert, source, x, y);
				// The right branch sits below the left one. A left height of 160 places it at y +
				// 196, and the combined height is 160 + 36 + the right branch's height.
				PlcProgram.Power rightResult = LayoutBoolProjection(nextId, actual, actualWires, nodes, wires, origins, rail, root, Operators.op_Append(path, FSharpList<int>.Cons(1, FSharpList<int>.Empty)), b, invert, source, x, ((y + ((leftResult.BoxHeight + 36)))));
				// Both branches' outputs go on together, and duplicate ports are dropped.
				FSharpList<Tuple<int, string>> unique = ListModule.Distinct<Tuple<int, string>>(Operators.op_Append(leftResult.SourceItems, rightResult.SourceItems));
				int width = (((leftResult.RightEdge) < (rightResult.RightEdge)) ? (rightResult.RightEdge) : (leftResult.RightEdge));
				int bottom = ((leftResult.BoxHeight + 36) + rightResult.BoxHeight);
				return new PlcProgram.Power(unique, width, bottom);
			}
			// A plain "and" or an inverted "or" goes back to LayoutBoolProjection with the same
			// path, for series layout.
			if (string.Equals(p_5.Item1, "and") || string.Equals(p_5.Item1, "or")) {
				return LayoutBoolProjection(nextId, actual, actualWires, nodes, wires, origins, rail, root, path, expr, invert, source, x, y);
			}
			ScalarExpression right_2 = p_5.Item3;
			string op_3 = p_5.Item1;
			ScalarExpression left_2 = p_5.Item2;
			// Any other binary operator is treated as a comparison, and inversion is folded into
			// the operator. For example, an inverted a < b is labelled a >= b. The stored origin
			// keeps the original expression.
			string _operator = invert ? InvertComparisonOperator2(op_3) : op_3;
			ScalarExpression newExpr = ScalarExpression.NewScalarBinary(_operator, left_2, right_2);
			int comparisonId = AddNodeWithOrigin(nextId, nodes, origins, "comparison", "", "", expressionText(newExpr), x, y, 160, FSharpList<PlcProgram.Port>.Cons(new PlcProgram.Port("IN", 0, 88), FSharpList<PlcProgram.Port>.Empty), FSharpList<PlcProgram.Port>.Cons(new PlcProgram.Port("OUT", 168, 88), FSharpList<PlcProgram.Port>.Empty), invert, root, path, FSharpOption<ScalarExpression>.Some(expr), CollectWireIdsForExpression(actual, actualWires, newExpr));
			FSharpFunc<FSharpList<Tuple<int, string>>, int>.InvokeFast<string, Unit>(new PlcProgram.ComparisonWireConnector(nodes, wires, rail), source, comparisonId, "IN");
			return new PlcProgram.Power(FSharpList<Tuple<int, string>>.Cons(new Tuple<int, string>(comparisonId, "OUT"), FSharpList<Tuple<int, string>>.Empty), (x + 168), 160);
		}
		// Any expression not matched above throws.
		return ThrowUnsupported<PlcProgram.Power>("Unsupported native LADDER projection atom");
	}

	/// <summary>
	/// Returns the smallest Y among the sources that the resolver maps to a Y. It returns defaultY
	/// when none resolve, which includes an empty list.
	/// </summary>
	internal static int MinSourceY(
		List<PlcProgram.Node> nodes,
		int defaultY,
		FSharpList<Tuple<int, string>> srcs) {
		FSharpList<int> ys = ListModule.Choose<Tuple<int, string>, int>(new PlcProgram.SourceNodeYResolver(nodes), srcs);
		if (ys.IsEmpty) {
			return defaultY;
		}
		FSharpList<int> tail = ys.Tail;
		int head = ys.Head;
		int acc = head;
		foreach (int y in tail) {
			int min = (((y) < (acc)) ? y : acc);
			acc = min;
		}
		return acc;
	}

	internal static JsonNode PortsToJson(
		FSharpList<PlcProgram.Port> ps) {
		// Ports map one-to-one and in order into a JSON array.
		return JsonArrayFrom<JsonObject>(ListModule.Map<PlcProgram.Port, JsonObject>(PlcProgram.PortJsonConverter.PortJsonMapper, ps));
	}

	internal static JsonObject nodeJson(
		FSharpMap<string, string> labels,
		PlcProgram.Node node) {
		// A display label found for the variable wins. Otherwise the variable is used, or
		// nodeLabel when the variable is empty.
		FSharpOption<string> displayLabel = MapModule.TryFind<string, string>(node.nodeVariable, labels);
		string label = ((!string.Equals(node.nodeVariable, ""))) ? node.nodeVariable : node.nodeLabel;
		// An F# None option is null at run time, so a null check tests for a missing label.
		string actualDisplayLabel = (displayLabel != null) ? displayLabel.Value : label;
		JsonObject a_2;
		// Contacts and coils get a label area inset 4 pixels on each side. A 160-wide node gives a
		// width of 152 and a fixed height of 64.
		if (string.Equals(node.nodeKind, "contact") || string.Equals(node.nodeKind, "coil")) {
			a_2 = JsonObjectFromFields(ListModule.OfArray(new[] {
				new Tuple<string, JsonNode>("x", ToJsonNode<int>(4)),
				new Tuple<string, JsonNode>("y", ToJsonNode<int>(4)),
				new Tuple<string, JsonNode>("width", ToJsonNode<int>((node.nodeWidth - 8))),
				new Tuple<string, JsonNode>("height", ToJsonNode<int>(64)),
			}));
		} else {
			a_2 = null;
		}
		JsonNode labelArea = a_2;
		JsonObject base_ = JsonObjectFromFields(ListModule.OfArray(new[] {
			new Tuple<string, JsonNode>("id", ToJsonNode<string>(node.nodeId.ToString(CultureInfo.InvariantCulture))),
			new Tuple<string, JsonNode>("localId", ToJsonNode<int>(node.nodeId)),
			new Tuple<string, JsonNode>("kind", ToJsonNode<string>(node.nodeKind)),
			new Tuple<string, JsonNode>("typeName", ToJsonNode<string>(node.nodeTypeName)),
			new Tuple<string, JsonNode>("variable", ToJsonNode<string>(node.nodeVariable)),
			new Tuple<string, JsonNode>("label", ToJsonNode<string>(node.nodeLabel)),
			new Tuple<string, JsonNode>("displayLabel", ToJsonNode<string>(actualDisplayLabel)),
			new Tuple<string, JsonNode>("negated", ToJsonNode<bool>(node.nodeNegated)),
			new Tuple<string, JsonNode>("x", ToJsonNode<int>(node.nodeX)),
			new Tuple<string, JsonNode>("y", ToJsonNode<int>(node.nodeY)),
			new Tuple<string, JsonNode>("width", ToJsonNode<int>(node.nodeWidth)),
			new Tuple<string, JsonNode>("height", ToJsonNode<int>(node.nodeHeight)),
			new Tuple<string, JsonNode>("inputs", PortsToJson(node.nodeInputs)),
			new Tuple<string, JsonNode>("outputs", PortsToJson(node.nodeOutputs)),
		}));
		if ((labelArea != null)) {
			((JsonNode)base_)["labelArea"] = labelArea;
		}
		// Only TRUE or FALSE inVariables get a boolean constantValue. Other inVariables carry just
		// their variable name.
		if (string.Equals(node.nodeKind, "inVariable")) {
			bool hasExpectedCase = (string.Equals(node.nodeVariable, "TRUE") ? true : string.Equals(node.nodeVariable, "FALSE"));
			if (hasExpectedCase) {
				((JsonNode)base_)["constantValue"] = ToJsonNode<bool>(string.Equals(node.nodeVariable, "TRUE"));
			}
		}
		return base_;
	}

	internal static object BuildConnectionPointIn(
		XNamespace ns,
		FSharpList<PlcProgram.Wire> wires,
		FSharpMap<int, string> nodeKindById,
		PlcProgram.Node node,
		FSharpRef<int> baseY,
		PlcProgram.Port p) {
		// Keeps the wires that end at this node's pin and turns each into a connection element.
		// The ref cell baseY is shared with the builder.
		FSharpList<object> a = ListModule.Map<PlcProgram.Wire, object>(new PlcProgram.WireConnectionBuilder(ns, nodeKindById, baseY), ListModule.Filter<PlcProgram.Wire>(new PlcProgram.WireMatchesPin(node, p), wires));
		// The relPosition element comes first, followed by one connection per matching wire.
		return BuildXmlElement(ns, "connectionPointIn", FSharpList<object>.Cons(BuildXmlPosition<int, int>(ns, "relPosition", p.portX, p.portY), a));
	}

	internal static XElement BuildXmlElement(XNamespace ns, string name, FSharpList<object> content) {
		// The element name is qualified with the given namespace, and each list item becomes
		// content.
		return new XElement(ns + name, ListModule.ToArray(content));
	}

	internal static XElement BuildXmlPosition<X, Y>(XNamespace ns, string name, X x, Y y) {
		// The attribute names x and y are left unqualified, so they are not in the element's
		// namespace.
		return new XElement(ns + name, new XAttribute(XName.Get("x"), (object)x), new XAttribute(XName.Get("y"), (object)y));
	}

	/// <summary>
	/// Builds a connectionPointOut that holds only the port's relative position, with no
	/// connections.
	/// </summary>
	internal static XElement gpq(XNamespace ns, PlcProgram.Port p) {
		return BuildXmlElement(ns, "connectionPointOut", FSharpList<object>.Cons(BuildXmlPosition<int, int>(ns, "relPosition", p.portX, p.portY), FSharpList<object>.Empty));
	}
}
