/*
 * Estimates how far right boolean expressions reach when drawn, and lowers numeric expressions
 * into nodes and wires appended to shared mutable lists. The estimators recurse into each other:
 * estimateProjectionRight splits an expression into series items laid left to right, while
 * estimateProjectionAtomRight sizes one item and takes the widest of parallel branches. The
 * lowering methods share the nodes list, the wires list, a cache of lowered numeric expressions
 * and an eager endpoint list that each new function-block call replaces. Node records are rebuilt
 * through their constructor, then put back with ReplaceNode.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
namespace Melronor.Codegen;
public static partial class PlcProgram
{
  /// <summary>
  /// Returns the right edge reached when the series items from collectSeriesBool are placed from x
  /// with 32 units between them; an empty item list returns x unchanged.
  /// </summary>
  internal static int estimateProjectionRight(int x,
    ScalarExpression expr,
    bool invert)
  {
    FSharpList<Tuple<FSharpList<int>, ScalarExpression, bool>> parameterConditions =
      collectSeriesBool(FSharpList<int>.Empty, expr, invert);
    bool negated;
    ScalarExpression expression;
    // Exactly one item: the list is non-empty and its tail is the empty list, whose own TailOrNull
    // is null.
    if (parameterConditions.TailOrNull is not null &&
        parameterConditions.TailOrNull.TailOrNull is null)
    {
      negated = parameterConditions.HeadOrDefault.Item3;
      expression = parameterConditions.HeadOrDefault.Item2;
      return estimateProjectionAtomRight(x, expression, negated);
    }

    // rightEdge is where the next item starts; callRight keeps the widest edge reached so far.
    int rightEdge = x;
    int callRight = x;
    for (FSharpList<Tuple<FSharpList<int>, ScalarExpression, bool>> list = parameterConditions;
         list.TailOrNull is not null; list = list.TailOrNull)
    {
      negated = list.HeadOrDefault.Item3;
      expression = list.HeadOrDefault.Item2;
      int value = estimateProjectionUnwrappedAtomRight(rightEdge, expression,
        negated);
      // Items whose unwrapped estimate does not pass rightEdge are skipped, so they neither move
      // the edge nor widen the result.
      if (value > rightEdge)
      {
        // An item starting beyond 80 and ending beyond 848 restarts at 80, and the following items
        // are measured on from there. E.g. rightEdge 600 with value 900 restarts at 80; if the
        // atom estimate there is 248, callRight keeps its earlier maximum if larger and the next
        // item starts at 280.
        if (rightEdge > 80 && value > 848) rightEdge = 80;
        int projectionRight = estimateProjectionAtomRight(rightEdge,
          expression, negated);
        int y = callRight < projectionRight ? projectionRight : callRight;
        callRight = y;
        rightEdge = projectionRight + 32;
      }
    }

    return callRight;
  }

  /// <summary>
  /// Sizes one item; any case not handled below is a single box adding 168 to x.
  /// </summary>
  internal static int estimateProjectionAtomRight(int x,
    ScalarExpression expr,
    bool invert)
  {
    if (expr.IsScalarUnary is true)
    {
      ScalarExpression.ScalarUnary unary = (ScalarExpression.ScalarUnary)expr;
      // A not is absorbed by flipping invert and measuring its operand as a full expression.
      if (unary.Item1 == "not")
        return estimateProjectionRight(x, unary.Item2, !invert);
      return x + 168;
    }

    if (expr.IsScalarLiteral is true)
    {
      ScalarValue literal = ((ScalarExpression.ScalarLiteral)expr).Item;
      // A boolean literal that differs from invert (TRUE uninverted, FALSE inverted) adds no width
      // and returns x.
      if (literal.IsBooleanValue is true &&
          ((ScalarValue.BooleanValue)literal).Item != invert)
        return x;
      return x + 168;
    }

    if (expr.IsScalarBinary is true)
    {
      ScalarExpression.ScalarBinary binary =
        (ScalarExpression.ScalarBinary)expr;
      bool isAnd = binary.Item1 == "and";
      bool isOr = binary.Item1 == "or";

      // Plain or, or an and under inversion, measures both operands from the same x and returns
      // the larger, as parallel branches.
      if ((isAnd || isOr) && isAnd == invert)
      {
        ScalarExpression firstArg = binary.Item2;
        ScalarExpression secondArg = binary.Item3;
        int firstRight = estimateProjectionRight(x, firstArg, invert);
        int secondRight = estimateProjectionRight(x, secondArg, invert);
        if (firstRight < secondRight) return secondRight;
        return firstRight;
      }

      // Plain and, or an or under inversion, goes back to estimateProjectionRight for series
      // measurement.
      if (isAnd || isOr)
        return estimateProjectionRight(x, expr, invert);
      // Any other binary operator, such as a comparison, is one 168-wide box.
      return x + 168;
    }

    return x + 168;
  }

  /// <summary>
  /// Returns the x for an instruction's output: 32 past the wider of the guard's estimated edge
  /// and, for a boolean expression, the expression's edge, both measured from 80. E.g. no guard and
  /// a non-boolean expression give 80 + 32 = 112.
  /// </summary>
  internal static int measureViewOutputX(PlcProgram.Instruction op)
  {
    int area;

    if (op.guardValue is { } guard) { area = estimateProjectionRight(80, guard.Value, false); }
    else { area = 80; }

    bool flag;
    {
      ScalarKind scalarKind = expressionKind(op.expressionValue);
      ScalarKind booleanKind = ScalarKind.BooleanKind;
      flag = scalarKind.Equals(booleanKind, LanguagePrimitives.GenericEqualityComparer);
    }

    // With no guard, only the boolean expression's extent counts.
    if (op.guardValue is null && flag) return estimateProjectionRight(80, op.expressionValue, false) + 32;
    int left;
    if (flag) { left = estimateProjectionRight(80, op.expressionValue, false); }
    else { left = 80; }

    int right_1 = left;
    int widest;
    if (area < right_1) { widest = right_1; }
    else { widest = area; }

    return widest + 32;
  }

  /// <summary>
  /// Uses Seq.find, which throws KeyNotFoundException when no node matches.
  /// </summary>
  internal static PlcProgram.Node FindNodeById(List<PlcProgram.Node> nodes, int id)
  {
    return SeqModule.Find(new NodeIdPredicate(id), nodes);
  }

  /// <summary>
  /// Writes node into the slot of the first entry NodeEqualityPredicate accepts; Seq.findIndex
  /// throws when none does.
  /// </summary>
  internal static void ReplaceNode(List<PlcProgram.Node> nodes, PlcProgram.Node node)
  {
    nodes[SeqModule.FindIndex(new NodeEqualityPredicate(node), nodes)] = node;
  }

  /// <summary>
  /// Adds a wire from source to the target's input port unless a matching wire already exists. When
  /// the source is the rail, a rail output named for the target port's height is created on demand.
  /// </summary>
  internal static void ConnectWire(List<PlcProgram.Node> nodes,
    List<PlcProgram.Wire> wires,
    int rail,
    int source,
    string sourcePort,
    int target,
    string targetPort)
  {
    string port;
    if (source == rail)
    {
      PlcProgram.Node targetNode = FindNodeById(nodes, target);
      PlcProgram.Port port_0 =
        ListModule.Find(new TargetPortMatcher(targetPort), targetNode.nodeInputs);
      PlcProgram.Node sourceNode = FindNodeById(nodes, source);
      // y is the target port's vertical offset from the rail's top: target nodeY 200 with portY 36
      // and rail nodeY 0 give "OUT_236"; invariant culture keeps the digits stable.
      int y = targetNode.nodeY + port_0.portY - sourceNode.nodeY;
      string text =
        "OUT_" + ((IFormattable)y).ToString(null, CultureInfo.InvariantCulture);
      // The rail node is rebuilt with the new port on its right edge (x = nodeWidth); later wires
      // at the same height reuse that port.
      if (!ListModule.Exists(new PortNameMatcher(text), sourceNode.nodeOutputs))
      {
        ReplaceNode(nodes,
          new PlcProgram.Node(sourceNode.nodeId, sourceNode.nodeKind, sourceNode.nodeTypeName,
            sourceNode.nodeVariable, sourceNode.nodeLabel, sourceNode.nodeX, sourceNode.nodeY,
            sourceNode.nodeWidth, sourceNode.nodeHeight, sourceNode.nodeInputs,
            Operators.op_Append(sourceNode.nodeOutputs,
              FSharpList<PlcProgram.Port>.Cons(new PlcProgram.Port(text,
                sourceNode.nodeWidth, y), FSharpList<PlcProgram.Port>.Empty)),
            sourceNode.nodeOrder, sourceNode.nodeNegated, sourceNode.nodeExpression));
      }

      port = text;
    }
    else
    {
      port = sourcePort;
    }

    // Matching wires are skipped, so connecting twice with the same arguments leaves one wire.
    if (!SeqModule.Exists(new WireMatcher(source, target, targetPort, port), wires))
    {
      wires.Add(new PlcProgram.Wire(source, target, port, targetPort,
        FSharpList<PlcProgram.Point>.Empty));
    }
  }

  /// <summary>
  /// Wraps the shared lists, rail and enable endpoints in a SignalBlockBuilder, exposed as a
  /// curried function taking a string, a signal list and two ints.
  /// </summary>
  internal static FSharpFunc<string,
      FSharpFunc<FSharpList<PlcProgram.Signal>,
        FSharpFunc<int, FSharpFunc<int, PlcProgram.Signal>>>>
    CreateSignalFactory(FSharpFunc<Unit, int> nextId,
      List<PlcProgram.Node> nodes,
      List<PlcProgram.Wire> wires,
      int rail,
      IEnumerable<Tuple<int, string>> enable)
  {
    return new SignalBlockBuilder(nextId, nodes, wires, rail, enable);
  }

  /// <summary>
  /// Joins the power sources of result into a named connector and a continuation of the same name,
  /// returning the continuation's OUT as the new signal.
  /// </summary>
  internal static PlcProgram.Signal AddPowerJoin(FSharpFunc<Unit, int> nextId,
    PlcProgram.Instruction op,
    List<PlcProgram.Node> nodes,
    FSharpFunc<IEnumerable<Tuple<int, string>>,
      FSharpFunc<int, FSharpFunc<string, Unit>>> connectPower,
    PlcProgram.Power result,
    int y)
  {
    int num_1 = result.RightEdge;
    // ListModule.Max throws on an empty list, so result.SourceItems must not be empty.
    int right = ListModule.Max(
      ListModule.Map(new PinCoordinateSum(nodes), result.SourceItems));
    int num_2;

    if (num_1 < right) { num_2 = right; }
    else { num_2 = num_1; }

    // The connector sits 32 past the larger of RightEdge and the widest source; it is 20 high at y
    // + 78 with its port at 10, so its centre line is y + 88. E.g. RightEdge 400 and widest source
    // 420 put the connector at 452, the continuation at 504 and the returned edge at 524.
    int num_3 = num_2 + 32;
    num_1 = AddNode(nextId, nodes, "connector", "", "", "", num_3, y + 88 - 10, 20,
      20, FSharpList<PlcProgram.Port>.Cons(new PlcProgram.Port("IN", 0, 10),
        FSharpList<PlcProgram.Port>.Empty), FSharpList<PlcProgram.Port>.Empty, false);
    // The name joins the instruction index with the connector's id, so two joins in one
    // instruction get different names.
    string text =
      "LD_JOIN_" + ((IFormattable)op.instructionIndex).ToString(null,
        CultureInfo.InvariantCulture) + "_" +
      ((IFormattable)num_1).ToString(null, CultureInfo.InvariantCulture);
    List<PlcProgram.Node> list_ = nodes;
    PlcProgram.Node node_0 = FindNodeById(nodes, num_1);
    // The connector is added unnamed and renamed here because its id is only known once AddNode
    // returns.
    ReplaceNode(list_,
      new PlcProgram.Node(node_0.nodeId, node_0.nodeKind, node_0.nodeTypeName, text, text,
        node_0.nodeX, node_0.nodeY, node_0.nodeWidth, node_0.nodeHeight, node_0.nodeInputs,
        node_0.nodeOutputs, node_0.nodeOrder, node_0.nodeNegated, node_0.nodeExpression));
    // Power sources are wired into the connector's IN through the supplied connectPower.
    FSharpFunc<FSharpList<Tuple<int, string>>, int>.InvokeFast(
      new ConnectPowerCurried(connectPower), result.SourceItems, num_1, "IN");
    right = AddNode(nextId, nodes, "continuation", "", text, text,
      num_3 + 52, y + 88 - 10, 20, 20,
      FSharpList<PlcProgram.Port>.Empty,
      FSharpList<PlcProgram.Port>.Cons(new PlcProgram.Port("OUT", 20, 10),
        FSharpList<PlcProgram.Port>.Empty), false);
    return new PlcProgram.Signal(new Tuple<int, string>(right, "OUT"),
      num_3 + 72, result.BoxHeight);
  }

  /// <summary>
  /// Lowers a numeric expression to a signal, reusing the cached signal when the same expression
  /// was lowered before. Each result's source node gets expr recorded as its expression, and the
  /// signal is cached under expr.
  /// </summary>
  internal static PlcProgram.Signal LowerNumericExpression(FSharpFunc<Unit, int> nextId,
    List<PlcProgram.Node> nodes,
    List<PlcProgram.Wire> wires,
    int rail,
    Dictionary<ScalarExpression, PlcProgram.Signal> numeric,
    FSharpRef<FSharpList<Tuple<int, string>>> eager,
    ScalarExpression expr,
    int x,
    int y)
  {
    PlcProgram.Signal cached;
    if (numeric.TryGetValue(expr, out cached)) return cached;
    PlcProgram.Signal res;
    if (expr.IsScalarUnary is true)
    {
      ScalarExpression.ScalarUnary unary_0 = (ScalarExpression.ScalarUnary)expr;
      // Unary plus lowers the operand; its node is then restamped with this outer expression and
      // the signal cached under both keys.
      if (unary_0.Item1 == "+")
      {
        ScalarExpression operand_0 = unary_0.Item2;
        res = LowerNumericExpression(nextId, nodes, wires, rail, numeric, eager, operand_0,
          x, y);
      }
      else if (unary_0.Item1 == "-")
      {
        ScalarExpression item = unary_0.Item2;
        ScalarKind itemKind = expressionKind(item);
        ScalarExpression sub;
        // Negation becomes SUB(0, operand), the zero literal's kind matching the operand: real,
        // lreal, or integer otherwise.
        if (itemKind.IsRealKind)
          sub = ScalarExpression.NewScalarLiteral(ScalarValue.NewRealValue(0));
        else if (itemKind.IsLRealKind)
          sub = ScalarExpression.NewScalarLiteral(ScalarValue.NewLRealValue(0));
        else
          sub = ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0));

        res = AddFunctionBlockCall(nextId, nodes, wires, rail, numeric, eager, "SUB",
          FSharpList<ScalarExpression>.Cons(sub,
            FSharpList<ScalarExpression>.Cons(item,
              FSharpList<ScalarExpression>.Empty)), x, y);
      }
      else if (unary_0.Item1 == "REAL_TO_LREAL" || unary_0.Item1 == "ABS")
      {
        ScalarExpression operand = unary_0.Item2;
        string opName = unary_0.Item1;
        res = AddFunctionBlockCall(nextId, nodes, wires, rail, numeric, eager, opName,
          FSharpList<ScalarExpression>.Cons(operand,
            FSharpList<ScalarExpression>.Empty), x, y);
      }
      else
      {
        // Any other unary operator goes to ThrowUnsupported.
        res = ThrowUnsupported<PlcProgram.Signal>("A numeric island must have a numeric result");
      }
    }
    else if (expr.IsScalarBinary is true)
    {
      ScalarExpression.ScalarBinary binary =
        (ScalarExpression.ScalarBinary)expr;
      ScalarExpression left = binary.Item2;
      ScalarExpression right = binary.Item3;
      string opName;
      // Arithmetic operators map to the ADD, SUB, MUL, DIV and MOD blocks with left and right as
      // the two arguments; others reach ThrowUnsupported.
      if (binary.Item1 == "+")
      {
        opName = "ADD";
      }
      else if (binary.Item1 == "-")
      {
        opName = "SUB";
      }
      else if (binary.Item1 == "*")
      {
        opName = "MUL";
      }
      else if (binary.Item1 == "/")
      {
        opName = "DIV";
      }
      else if (binary.Item1 == "%")
      {
        opName = "MOD";
      }
      else
      {
        opName = ThrowUnsupported<string>("A numeric island contains an unsupported operator");
      }

      res = AddFunctionBlockCall(nextId, nodes, wires, rail, numeric, eager, opName,
        FSharpList<ScalarExpression>.Cons(left,
          FSharpList<ScalarExpression>.Cons(right,
            FSharpList<ScalarExpression>.Empty)), x, y);
    }
    else
    {
      // A leaf such as a literal or variable becomes a 168 by 72 input-variable node with its OUT
      // port at mid-height on the right edge.
      int node_0 = AddNode(nextId, nodes, "inVariable", "",
        expressionText(expr), expressionText(expr), x, y, 168, 72,
        FSharpList<PlcProgram.Port>.Empty,
        FSharpList<PlcProgram.Port>.Cons(new PlcProgram.Port("OUT", 168, 36),
          FSharpList<PlcProgram.Port>.Empty), false);
      res = new PlcProgram.Signal(new Tuple<int, string>(node_0, "OUT"),
        x + 168, 72);
    }

    PlcProgram.Signal signal1 = res;
    List<PlcProgram.Node> list_ = nodes;
    PlcProgram.Node node_1 = FindNodeById(nodes, signal1.SourceEndpoint.Item1);
    ReplaceNode(list_,
      new PlcProgram.Node(node_1.nodeId, node_1.nodeKind, node_1.nodeTypeName, node_1.nodeVariable,
        node_1.nodeLabel, node_1.nodeX, node_1.nodeY, node_1.nodeWidth, node_1.nodeHeight, node_1.nodeInputs,
        node_1.nodeOutputs, node_1.nodeOrder, node_1.nodeNegated,
        FSharpOption<ScalarExpression>.Some(expr)));
    numeric[expr] = signal1;
    return signal1;
  }

  internal static PlcProgram.Signal AddFunctionBlockCall(FSharpFunc<Unit, int> nextId,
    List<PlcProgram.Node> nodes,
    List<PlcProgram.Wire> wires,
    int rail,
    Dictionary<ScalarExpression, PlcProgram.Signal> numeric,
    FSharpRef<FSharpList<Tuple<int, string>>> eager,
    string ty,
    FSharpList<ScalarExpression> args,
    int x,
    int y)
  {
    // Despite its name, markerX tracks the y at which the next argument is placed.
    FSharpRef<int> markerX = new FSharpRef<int>(y);
    ListCollector<PlcProgram.Signal> block;
    FSharpList<PlcProgram.Signal> signals;
    block = default(ListCollector<PlcProgram.Signal>);
    FSharpList<ScalarExpression> list = args;
    while (list.TailOrNull is not null)
    {
      ScalarExpression head = list.HeadOrDefault;
      PlcProgram.Signal signal =
        LowerNumericExpression(nextId, nodes, wires, rail, numeric, eager, head, x, markerX.contents);
      // Arguments stack downward with 36 units between them; two 72-high arguments from y leave
      // markerX at y + 216.
      markerX.contents = markerX.contents + signal.BoxHeight + 36;
      block.Add(signal);
      list = list.TailOrNull;
    }

    signals = block.Close();
    // The call box goes 32 past the maximum value SignalIdSelector gives for the argument signals.
    int right = ListModule.Max(
      ListModule.Map<PlcProgram.Signal, int>(SignalIdSelector.Instance, signals));
    PlcProgram.Signal num1 =
      FSharpFunc<FSharpList<Tuple<int, string>>, string>.InvokeFast(
        new WireRouterCurried(nextId, nodes, wires, rail), eager.contents, ty, signals, right + 32, y);
    // The eager endpoints passed to the router are then replaced by this call's ENO alone, so the
    // next call lowered receives it.
    eager.contents =
      FSharpList<Tuple<int, string>>.Cons(new Tuple<int, string>(num1.SourceEndpoint.Item1, "ENO"),
        FSharpList<Tuple<int, string>>.Empty);
    Tuple<int, string> right_1 = num1.SourceEndpoint;
    int y_4 = num1.RightEdge;
    int left = num1.BoxHeight;
    // Height is the larger of the call box and the stacked arguments without the trailing gap; two
    // 72-high arguments give 216 - 36 = 180.
    int right_2 = markerX.contents - y - 36;
    int right_3;
    if (left < right_2) { right_3 = right_2; }
    else { right_3 = left; }

    return new PlcProgram.Signal(right_1, y_4, right_3);
  }

  /// <summary>
  /// Walks a boolean expression and lowers each non-boolean subexpression as a numeric island at x
  /// = 80, stacked downward from cursor. Unary operands and right operands continue in the loop;
  /// left operands recurse.
  /// </summary>
  internal static void LowerBooleanExpression(FSharpFunc<Unit, int> nextId,
    List<PlcProgram.Node> nodes,
    List<PlcProgram.Wire> wires,
    int rail,
    Dictionary<ScalarExpression, PlcProgram.Signal> numeric,
    FSharpRef<FSharpList<Tuple<int, string>>> eager,
    FSharpRef<int> cursor,
    ScalarExpression expression)
  {
    while (true)
    {
      ScalarKind scalarKind = expressionKind(expression);
      ScalarKind booleanKind = ScalarKind.BooleanKind;
      PlcProgram.Signal signal;
      if (!scalarKind.Equals(booleanKind, LanguagePrimitives.GenericEqualityComparer))
      {
        // Cached islands return before lowering, so a repeated subexpression does not advance
        // cursor a second time.
        if (numeric.ContainsKey(expression)) return;
        signal = LowerNumericExpression(nextId, nodes, wires, rail, numeric, eager, expression,
          80, cursor.contents);
        cursor.contents = cursor.contents + signal.BoxHeight + 36;
        return;
      }

      if (expression.IsScalarUnary is true)
      {
        ScalarExpression operand = ((ScalarExpression.ScalarUnary)expression)
          .Item2;
        expression = operand;
      }
      else
      {
        // Leaves that are neither unary nor binary, such as boolean variables and literals, need
        // no island.
        if (expression.IsScalarBinary is false) return;
        ScalarExpression.ScalarBinary binary =
          (ScalarExpression.ScalarBinary)expression;
        ScalarExpression right = binary.Item3;
        ScalarExpression left = binary.Item2;
        LowerBooleanExpression(nextId, nodes, wires, rail, numeric, eager, cursor, left);
        expression = right;
      }
    }
  }

  /// <summary>
  /// Returns the operator of the logical negation, e.g. not (a &lt; b) becomes a &gt;= b; anything
  /// else goes to ThrowUnsupported.
  /// </summary>
  internal static string InvertComparisonOperator(string _arg1)
  {
    if (_arg1 == "==") return "!=";
    if (_arg1 == "!=") return "==";
    if (_arg1 == "<") return ">=";
    if (_arg1 == "<=") return ">";
    if (_arg1 == ">") return "<=";
    if (_arg1 == ">=") return "<";
    return ThrowUnsupported<string>("A comparison cannot be inverted");
  }

  /// <summary>
  /// Maps a comparison operator to its function-block name; other operators go to ThrowUnsupported.
  /// </summary>
  internal static string ComparisonToAtomName(string _arg2)
  {
    if (_arg2 == "==") return "EQ";
    if (_arg2 == "!=") return "NE";
    if (_arg2 == ">") return "GT";
    if (_arg2 == ">=") return "GE";
    if (_arg2 == "<") return "LT";
    if (_arg2 == "<=") return "LE";
    return ThrowUnsupported<string>("An unsupported BOOL atom cannot be lowered to a comparison");
  }
}
