/*
 * Renders a program as Structured Text and records which output lines each instruction occupies.
 * It also orders, compares and hashes nodes, wires and signals field by field, and estimates how
 * far right a boolean expression reaches when drawn as cells. emitSt writes the declaration
 * blocks, then one commented network per instruction, and returns the text together with a map
 * from instruction index to that network's first and last line. The comparers walk their fields in
 * a fixed order and stop at the first nonzero result. The width estimate splits an expression into
 * terms that must all hold and lays them out left to right, while branches that hold in parallel
 * share one start and the widest one counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Collections.Concurrent;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;

namespace Melronor.Codegen {
public static partial class PlcProgram {

  // Program
  internal static Tuple<string, Dictionary<int, Tuple<int, int>>> emitSt(Program program) {
    List<string> lines = new List<string>();
    lines.Add($"PROGRAM {program.ProgramName}");
    // Declaration blocks come in this order: inputs, then outputs, then locals, each paired with
    // the direction string its variables are filtered on.
    FSharpList<Tuple<string, string>> sections = FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("input", "VAR_INPUT"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("output", "VAR_OUTPUT"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("local", "VAR"), FSharpList<Tuple<string, string>>.Empty)));
    // Walks the F# list by holding the current cell and its tail: the empty list has a null tail,
    // so the loop ends only after the last real element is processed and all three sections are
    // visited.
    FSharpList<Tuple<string, string>> remainingSections = sections.TailOrNull;
    while (remainingSections != null) {
      Tuple<string, string> section = sections.HeadOrDefault;
      string header = section.Item2;
      string direction = section.Item1;
      // Keeps only the program's variables whose direction matches this section, in their original
      // order.
      FSharpList<Variable> active = ListModule.Filter(new VariableDirectionMatcher(direction), program.VariableList);
      // A non-null tail means the filtered list is non-empty; a section with no variables emits
      // neither its header nor END_VAR.
      if (active.TailOrNull != null) {
        lines.Add(header);
        FSharpList<Variable> matchValue = active;
        FSharpList<Variable> rest = matchValue.TailOrNull;
        while (rest != null) {
          Variable variable = matchValue.HeadOrDefault;
          FSharpOption<string> matchValue_1 = variable.addressOption;
          string comment;
          // The AT comment is added only when an address is present and non-empty; a missing or
          // empty address gives an empty suffix.
          if (matchValue_1 != null) {
            FSharpOption<string> value_2 = matchValue_1;
            if (!string.Equals(value_2.Value, "")) {
              string location = value_2.Value;
              comment = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(" (* AT %s *)")).Invoke(location);
            }
            else {
              comment = "";
            }
          }
          else {
            comment = "";
          }
          string suffix = comment;
          // Each declaration is indented four spaces, e.g. name start, type BOOL, initial value
          // FALSE and address %IX0.0 give "    start : BOOL := FALSE; (* AT %IX0.0 *)".
          FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> declarationFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("    %s : %s := %s;%s"));
          lines.Add(FSharpFunc<string, string>.InvokeFast(declarationFormat, variable.variableName, variable.variableDataType, variable.initialValue, suffix));
          matchValue = rest;
          rest = matchValue.TailOrNull;
        }
        lines.Add("END_VAR");
      }
      sections = remainingSections;
      remainingSections = sections.TailOrNull;
    }
    // Maps each instruction's index to the inclusive 1-based range of lines its network occupies;
    // Dictionary.Add throws ArgumentException if two instructions share an index.
    Dictionary<int, Tuple<int, int>> networkMap = new Dictionary<int, Tuple<int, int>>();
    FSharpList<Instruction> instructions = program.InstructionList;
    for (FSharpList<Instruction> remainingInstructions = instructions.TailOrNull; remainingInstructions != null; instructions = remainingInstructions, remainingInstructions = instructions.TailOrNull) {
      Instruction node = instructions.HeadOrDefault;
      int lineLow = lines.Count + 1;
      FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> headerFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, int, string>>("(* %s / network %d / %s *)"));
      // Each network opens with a comment naming the stage, the instruction index and the kind.
      lines.Add(FSharpFunc<string, int>.InvokeFast(headerFormat, node.stageName, node.instructionIndex, node.kindName));
      FSharpOption<ScalarExpression> matchValue = node.guardValue;
      // Without a guard the network is one assignment after its header, so with the example above
      // the range is (8, 9).
      if (matchValue == null) {
        FSharpFunc<string, FSharpFunc<string, string>> assignmentFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s := %s;"));
        lines.Add(FSharpFunc<string, string>.InvokeFast(new StringStringClosure(assignmentFormat), node.targetName, expressionText(node.expressionValue)));
      }
      else {
        // A guard wraps the indented assignment in IF ... THEN and END_IF;, so the network spans
        // four lines, e.g. (8, 11).
        ScalarExpression expr = matchValue.Value;
        lines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("IF %s THEN")).Invoke(expressionText(expr)));
        FSharpFunc<string, FSharpFunc<string, string>> guardedFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("    %s := %s;"));
        lines.Add(FSharpFunc<string, string>.InvokeFast(new CurriedStringClosure(guardedFormat), node.targetName, expressionText(node.expressionValue)));
        lines.Add("END_IF;");
      }
      // lines.Count now equals the number of this network's last line, which closes the inclusive
      // range.
      networkMap.Add(node.instructionIndex, new Tuple<int, int>(lineLow, lines.Count));
    }
    lines.Add("END_PROGRAM");
    // Lines are joined with a newline and one more is added at the end, so the numbers in
    // networkMap match the lines of the returned text.
    string text = $"{StringModule.Concat("\n", lines)}\n";
    Tuple<string, Dictionary<int, Tuple<int, int>>> tupledArg = new Tuple<string, Dictionary<int, Tuple<int, int>>>(text, networkMap);
    return tupledArg;
  }

  // Node
  internal static int CompareNodes(Node _, Node obj, Unit unitVar) {
    // Orders nodes by nodeTypeName, nodeVariable and nodeLabel using ordinal, culture-independent
    // string comparison, then by nodeX, and passes ties on all four to CompareNodesRest; the first
    // nonzero result is returned as is.
    int res;
    IComparer comp = LanguagePrimitives.GenericComparer;
    res = String.CompareOrdinal(_.nodeTypeName, obj.nodeTypeName);
    if (res < 0) {
      return res;
    }
    else if (res > 0) {
      return res;
    }
    comp = LanguagePrimitives.GenericComparer;
    res = String.CompareOrdinal(_.nodeVariable, obj.nodeVariable);
    if (res < 0) {
      return res;
    }
    else if (res > 0) {
      return res;
    }
    comp = LanguagePrimitives.GenericComparer;
    res = String.CompareOrdinal(_.nodeLabel, obj.nodeLabel);
    if (res < 0) {
      return res;
    }
    else if (res > 0) {
      return res;
    }
    comp = LanguagePrimitives.GenericComparer;
    int n = _.nodeX;
    int n_1 = obj.nodeX;
    // Takes the sign of the difference as -1, 0 or 1 from two comparisons instead of subtracting,
    // so extremes such as int.MinValue against int.MaxValue cannot overflow into the wrong sign.
    res = (n > n_1 ? 1 : 0) - (n < n_1 ? 1 : 0);
    if (res < 0) {
      return res;
    }
    else if (res > 0) {
      return res;
    }
    return CompareNodesRest(_, obj, null);
  }

  // Node
  internal static int CompareNodesWithComparer(IComparer comp, Node _, Node objTemp, int n, Unit unitVar) {
    // A positive n is returned unchanged without reading the nodes; zero or a negative n falls
    // through to the field comparisons.
    if (n > 0) {
      return n;
    }
    // This order starts with nodeKind, then nodeTypeName, nodeVariable and nodeLabel, all ordinal;
    // ties go to CompareNodesWithComparerRest with the same comparer.
    int res = string.CompareOrdinal(_.nodeKind, objTemp.nodeKind);
    if (res < 0) {
      return res;
    }
    else if (res > 0) {
      return res;
    }
    res = String.CompareOrdinal(_.nodeTypeName, objTemp.nodeTypeName);
    if (res < 0) {
      return res;
    }
    else if (res > 0) {
      return res;
    }
    res = String.CompareOrdinal(_.nodeVariable, objTemp.nodeVariable);
    if (res < 0) {
      return res;
    }
    else if (res > 0) {
      return res;
    }
    res = String.CompareOrdinal(_.nodeLabel, objTemp.nodeLabel);
    if (res < 0) {
      return res;
    }
    else if (res > 0) {
      return res;
    }
    return CompareNodesWithComparerRest(comp, _, objTemp, null);
  }

  // Node
  internal static int GetNodeHash(IEqualityComparer comp, Node _, Unit unitVar) {
    // Folds the fields into one value, starting from 0 and ending with nodeId. Each step adds the
    // field's hash to the running value shifted left 6 plus the value shifted right 2, then adds a
    // fixed constant. Overflow wraps in C#'s default unchecked context, and the same field values
    // in another order give a different hash.
    int hashValue = 0;
    // The optional expression and the two port lists hash through the supplied comparer, so their
    // structural hash follows the comparer the caller passes.
    hashValue = -1640531527 + (GenericHashWithComparerIntrinsic<FSharpOption<ScalarExpression>>(comp, _.nodeExpression) + ((hashValue << 6) + (hashValue >> 2)));
    hashValue = -1640531527 + ((_.nodeNegated ? 1 : 0) + ((hashValue << 6) + (hashValue >> 2)));
    hashValue = -1640531527 + (_.nodeOrder + ((hashValue << 6) + (hashValue >> 2)));
    hashValue = -1640531527 + (_.nodeOutputs.GetHashCode(comp) + ((hashValue << 6) + (hashValue >> 2)));
    hashValue = -1640531527 + (_.nodeInputs.GetHashCode(comp) + ((hashValue << 6) + (hashValue >> 2)));
    hashValue = -1640531527 + (_.nodeHeight + ((hashValue << 6) + (hashValue >> 2)));
    hashValue = -1640531527 + (_.nodeWidth + ((hashValue << 6) + (hashValue >> 2)));
    hashValue = -1640531527 + (_.nodeY + ((hashValue << 6) + (hashValue >> 2)));
    hashValue = -1640531527 + (_.nodeX + ((hashValue << 6) + (hashValue >> 2)));
    string text = _.nodeLabel;
    // A null string contributes 0 instead of throwing.
    hashValue = -1640531527 + (((text != null) ? ((object)text).GetHashCode() : 0) + ((hashValue << 6) + (hashValue >> 2)));
    string text_1 = _.nodeVariable;
    hashValue = -1640531527 + (((text_1 != null) ? ((object)text_1).GetHashCode() : 0) + ((hashValue << 6) + (hashValue >> 2)));
    string text_2 = _.nodeTypeName;
    hashValue = -1640531527 + (((text_2 != null) ? ((object)text_2).GetHashCode() : 0) + ((hashValue << 6) + (hashValue >> 2)));
    string text_3 = _.nodeKind;
    hashValue = -1640531527 + (((text_3 != null) ? ((object)text_3).GetHashCode() : 0) + ((hashValue << 6) + (hashValue >> 2)));
    hashValue = -1640531527 + (_.nodeId + ((hashValue << 6) + (hashValue >> 2)));
    return hashValue;
  }

  // Node
  internal static bool NodesEqual(Node _, Node obj, Unit unitVar) {
    // Checks nodeLabel with ordinal string equality, then the position and size fields, the input
    // and output port lists, nodeOrder, nodeNegated and finally nodeExpression, and returns false
    // at the first mismatch. nodeId, nodeKind, nodeTypeName and nodeVariable are not compared
    // here.
    if (string.Equals(_.nodeLabel, obj.nodeLabel)) {
      if (_.nodeX == obj.nodeX) {
        if (_.nodeY == obj.nodeY) {
          if (_.nodeWidth == obj.nodeWidth) {
            if (_.nodeHeight == obj.nodeHeight) {
              // Port lists and the optional expression are compared structurally, element by
              // element, through F#'s generic equality.
              if (GenericEqualityERIntrinsic<FSharpList<Port>>(_.nodeInputs, obj.nodeInputs)) {
                if (GenericEqualityERIntrinsic<FSharpList<Port>>(_.nodeOutputs, obj.nodeOutputs)) {
                  if (_.nodeOrder == obj.nodeOrder) {
                    if (_.nodeNegated == obj.nodeNegated) {
                      return GenericEqualityERIntrinsic<FSharpOption<ScalarExpression>>(_.nodeExpression, obj.nodeExpression);
                    }
                    else {
                      return false;
                    }
                  }
                  else {
                    return false;
                  }
                }
                else {
                  return false;
                }
              }
              else {
                return false;
              }
            }
            else {
              return false;
            }
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
    else {
      return false;
    }
  }

  // Wire
  internal static int CompareWires(Wire _, Wire objTemp, Unit unitVar) {
    // Orders wires by source node, then target node, then source and target port names compared
    // ordinally, and finally by route; the first nonzero step decides.
    int res;
    IComparer comp = LanguagePrimitives.GenericComparer;
    int n = _.FromNode;
    int n_1 = objTemp.FromNode;
    res = (n > n_1 ? 1 : 0) - (n < n_1 ? 1 : 0);
    if (res < 0) {
      return res;
    }
    else if (res > 0) {
      return res;
    }
    comp = LanguagePrimitives.GenericComparer;
    n_1 = _.ToNode;
    int n_2 = objTemp.ToNode;
    res = (n_1 > n_2 ? 1 : 0) - (n_1 < n_2 ? 1 : 0);
    if (res < 0) {
      return res;
    }
    else if (res > 0) {
      return res;
    }
    comp = LanguagePrimitives.GenericComparer;
    n_1 = String.CompareOrdinal(_.FromPortName, objTemp.FromPortName);
    if (n_1 < 0) {
      return n_1;
    }
    else if (n_1 > 0) {
      return n_1;
    }
    comp = LanguagePrimitives.GenericComparer;
    n_2 = String.CompareOrdinal(_.ToPortName, objTemp.ToPortName);
    if (n_2 < 0) {
      return n_2;
    }
    else if (n_2 > 0) {
      return n_2;
    }
    comp = LanguagePrimitives.GenericComparer;
    FSharpList<Point> o = _.Route;
    FSharpList<Point> o_1 = objTemp.Route;
    // The F# list comparison goes point by point, and a route that is a prefix of the other sorts
    // first.
    return o.CompareTo(o_1, comp);
  }

  // Wire
  internal static int CompareWiresWithComparer(IComparer comp, Wire _, Wire obj, Unit unitVar) {
    // Uses the same keys as CompareWires, but the route points are compared with the caller's
    // comparer, so a custom comparer affects only that last step.
    int res;
    int n = _.FromNode;
    int n_1 = obj.FromNode;
    res = (n > n_1 ? 1 : 0) - (n < n_1 ? 1 : 0);
    if (res < 0) {
      return res;
    }
    else if (res > 0) {
      return res;
    }
    n_1 = _.ToNode;
    int n_2 = obj.ToNode;
    res = (n_1 > n_2 ? 1 : 0) - (n_1 < n_2 ? 1 : 0);
    if (res < 0) {
      return res;
    }
    else if (res > 0) {
      return res;
    }
    n_1 = String.CompareOrdinal(_.FromPortName, obj.FromPortName);
    if (n_1 < 0) {
      return n_1;
    }
    else if (n_1 > 0) {
      return n_1;
    }
    n_2 = string.CompareOrdinal(_.ToPortName, obj.ToPortName);
    if (n_2 < 0) {
      return n_2;
    }
    else if (n_2 > 0) {
      return n_2;
    }
    FSharpList<Point> o = _.Route;
    FSharpList<Point> o_1 = obj.Route;
    return o.CompareTo(o_1, comp);
  }

  // Signal
  internal static int CompareSignals(Signal _, Signal objTemp, Unit unitVar) {
    // Orders signals by source endpoint, then RightEdge, then BoxHeight.
    int res;
    IComparer comp = LanguagePrimitives.GenericComparer;
    Tuple<int, string> endpoint = _.SourceEndpoint;
    Tuple<int, string> endpoint_1 = objTemp.SourceEndpoint;
    int item = endpoint.Item1;
    string item_1 = endpoint.Item2;
    int item_2 = endpoint_1.Item1;
    string item_3 = endpoint_1.Item2;
    // The endpoint compares its node number first and falls back to an ordinal compare of the port
    // name only on a tie; e.g. (3, "b") sorts before (4, "a") even though "b" is greater than "a".
    int i = item > item_2 ? 1 : (item < item_2 ? -1 : 0);
    int res_1;
    if (i != 0) {
      res_1 = i;
    }
    else {
      res_1 = String.CompareOrdinal(item_1, item_3);
    }
    res = res_1;
    if (res < 0) {
      return res;
    }
    else if (res > 0) {
      return res;
    }
    comp = LanguagePrimitives.GenericComparer;
    item_2 = _.RightEdge;
    int n_1 = objTemp.RightEdge;
    int n = (item_2 > n_1 ? 1 : 0) - (item_2 < n_1 ? 1 : 0);
    if (n < 0) {
      return n;
    }
    else if (n > 0) {
      return n;
    }
    comp = LanguagePrimitives.GenericComparer;
    item_2 = _.BoxHeight;
    n = objTemp.BoxHeight;
    // BoxHeight is the last key, so its sign is the result even when it is zero.
    return (item_2 > n ? 1 : 0) - (item_2 < n ? 1 : 0);
  }

  // Signal
  internal static int CompareSignalToObject(Signal _, object obj, Signal objTemp, Unit unitVar) {
    // A null obj compares as greater, so a signal sorts after null; otherwise only objTemp's
    // fields are read, and obj itself is not inspected beyond the null check.
    if (obj != null) {
      int res;
      Tuple<int, string> endpoint = _.SourceEndpoint;
      Tuple<int, string> endpoint_1 = objTemp.SourceEndpoint;
      int item = endpoint.Item1;
      string item_1 = endpoint.Item2;
      int item_2 = endpoint_1.Item1;
      string item_3 = endpoint_1.Item2;
      // Uses the same keys as CompareSignals, with each int comparison written as a nested
      // conditional that yields -1, 0 or 1.
      int i = item > item_2 ? 1 : (item < item_2 ? -1 : 0);
      int res_1;
      if (i != 0) {
        res_1 = i;
      }
      else {
        res_1 = String.CompareOrdinal(item_1, item_3);
      }
      res = res_1;
      if (res < 0) {
        return res;
      }
      else if (res > 0) {
        return res;
      }
      item_2 = _.RightEdge;
      int n_1 = objTemp.RightEdge;
      int n = item_2 > n_1 ? 1 : (item_2 < n_1 ? -1 : 0);
      if (n < 0) {
        return n;
      }
      else if (n > 0) {
        return n;
      }
      item_2 = _.BoxHeight;
      n = objTemp.BoxHeight;
      return item_2 > n ? 1 : (item_2 < n ? -1 : 0);
    }
    else {
      return 1;
    }
  }

  // collectSeriesBool
  [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
  internal static FSharpList<Tuple<FSharpList<int>, ScalarExpression, bool>> collectSeriesBool(FSharpList<int> path, ScalarExpression expr, bool invert) {
    // Splits a boolean expression into the terms that must all hold, each paired with the path of
    // child indices leading to it and whether it is inverted. The loop strips a "not" in place by
    // appending 0 to the path and flipping invert; only a split recurses.
    while (true)
      if (expr.Tag == 3) {
        ScalarExpression.ScalarUnary unary = (ScalarExpression.ScalarUnary)expr;
        if (string.Equals(unary.Item1, "not")) {
          ScalarExpression operand = unary.Item2;
          FSharpList<int> newPath = Operators.op_Append(path, FSharpList<int>.Cons(0, FSharpList<int>.Empty));
          ScalarExpression newExpr = operand;
          invert = !invert;
          expr = newExpr;
          path = newPath;
        }
        else break;
      }
      else if (expr.Tag == 4) {
        ScalarExpression.ScalarBinary binary = (ScalarExpression.ScalarBinary)expr;
        string matchValue;
        ScalarExpression right;
        ScalarExpression left;
        if (!string.Equals(binary.Item1, "and")) {
          if (!string.Equals(binary.Item1, "or")) {
            break;
          }
          matchValue = binary.Item1;
          // A split happens for "and" when not inverted and for "or" when inverted, since not (a
          // or b) is (not a) and (not b); "and" under an inversion, or "or" without one, stays a
          // single term.
          if (string.Equals(matchValue, "and") == invert) {
            break;
          }
          ScalarExpression orRight = binary.Item3;
          string orOperator = binary.Item1;
          ScalarExpression orLeft = binary.Item2;
          matchValue = orOperator;
          right = orRight;
          left = orLeft;
        }
        else {
          matchValue = binary.Item1;
          if (string.Equals(matchValue, "and") == invert) {
            break;
          }
          right = binary.Item3;
          matchValue = binary.Item1;
          left = binary.Item2;
        }
        // The left operand gets child index 0 and the right gets 1, and their terms are joined
        // left first. Example: not (a or b) from path [] gives ([0,0], a, inverted) and ([0,1], b,
        // inverted).
        return Operators.op_Append(collectSeriesBool(Operators.op_Append(path, FSharpList<int>.Cons(0, FSharpList<int>.Empty)), left, invert), collectSeriesBool(Operators.op_Append(path, FSharpList<int>.Cons(1, FSharpList<int>.Empty)), right, invert));
      }
      else break;
    // Any other expression ends the walk as one term, so the result is never empty.
    return FSharpList<Tuple<FSharpList<int>, ScalarExpression, bool>>.Cons(new Tuple<FSharpList<int>, ScalarExpression, bool>(path, expr, invert), FSharpList<Tuple<FSharpList<int>, ScalarExpression, bool>>.Empty);
  }

  // estimateProjectionUnwrappedRight
  [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
  internal static int estimateProjectionUnwrappedRight(int x, ScalarExpression expr, bool invert) {
    // Estimates the rightmost x reached when the expression's terms are placed one after another
    // from x.
    FSharpList<Tuple<FSharpList<int>, ScalarExpression, bool>> collectedExpr = collectSeriesBool(FSharpList<int>.Empty, expr, invert);
    // Matches a list of exactly one element: its tail is the empty list, whose own tail is null. A
    // single term is measured directly at x.
    if (collectedExpr.TailOrNull is { TailOrNull: null }) {
      bool invert_1 = collectedExpr.HeadOrDefault.Item3;
      ScalarExpression expr_1 = collectedExpr.HeadOrDefault.Item2;
      return estimateProjectionUnwrappedAtomRight(x, expr_1, invert_1);
    }
    // position is where the next term starts; cost is the furthest right edge seen so far, and it
    // stays x if no term takes room.
    int position = x;
    int cost = x;
    FSharpList<Tuple<FSharpList<int>, ScalarExpression, bool>> remaining = collectedExpr;
    for (FSharpList<Tuple<FSharpList<int>, ScalarExpression, bool>> next = remaining.TailOrNull; next != null; remaining = next, next = remaining.TailOrNull) {
      Tuple<FSharpList<int>, ScalarExpression, bool> entry = remaining.HeadOrDefault;
      bool entryInvert = entry.Item3;
      ScalarExpression entryExpr = entry.Item2;
      int entryRight = estimateProjectionUnwrappedAtomRight(position, entryExpr, entryInvert);
      // A term whose edge does not pass position, such as a literal that already holds after
      // inversion, takes no room and adds no 32 gap. From x = 0 with two references: the first
      // edge is 168 and the next start 200; the second edge is 368, which is returned.
      if (entryRight > position) {
        int objA = cost;
        position = entryRight + 32;
        cost = objA < entryRight ? entryRight : objA;
      }
    }
    return cost;
  }

  // estimateProjectionUnwrappedAtomRight
  [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
  internal static int estimateProjectionUnwrappedAtomRight(int x, ScalarExpression expr, bool invert) {
    // Measures one term from x: a leaf is 168 wide, and parallel branches share the same start, so
    // the result is the wider branch's edge.
    switch (expr.Tag) {
      case 3: {
        ScalarExpression.ScalarUnary unopPat = (ScalarExpression.ScalarUnary)expr;
        if (!string.Equals(unopPat.Item1, "not")) {
          break;
        }
        ScalarExpression operand = unopPat.Item2;
        // A "not" is measured as its operand with invert flipped, which may split the operand into
        // terms again.
        return estimateProjectionUnwrappedRight(x, operand, !invert);
      }
      case 0: {
        ScalarExpression.ScalarLiteral scalarPat = (ScalarExpression.ScalarLiteral)expr;
        if (scalarPat.Item.Tag != 0) {
          break;
        }
        ScalarValue.BooleanValue booleanPat = (ScalarValue.BooleanValue)scalarPat.Item;
        // A boolean literal that holds after inversion, e.g. true with invert false, takes no
        // width and returns x; one that does not hold takes a 168 cell. Non-boolean literals fall
        // through to the 168 default.
        if (booleanPat.Item != invert) {
          return x;
        }
        return x + 168;
      }
      case 2: {
        ScalarExpression.ScalarBoundReference scalarPat_1 = (ScalarExpression.ScalarBoundReference)expr;
        // A reference takes 168 whatever the case of Item2, because the fallback also returns x +
        // 168.
        if (scalarPat_1.Item2.Tag != 0) {
          break;
        }
        return x + 168;
      }
      case 4: {
        ScalarExpression.ScalarBinary binopPat = (ScalarExpression.ScalarBinary)expr;
        string matchValue;
        ScalarExpression right;
        ScalarExpression left;
        if (!string.Equals(binopPat.Item1, "and")) {
          if (!string.Equals(binopPat.Item1, "or")) {
            break;
          }
          else {
            matchValue = binopPat.Item1;
            // Reaching the branch measurement means the binary acts as an alternative: "or" when
            // not inverted, "and" when inverted, since not (a and b) is (not a) or (not b); the
            // opposite cases break to the fallback.
            if (!(string.Equals(matchValue, "and") == invert)) {
              break;
            }
            ScalarExpression orRight = binopPat.Item3;
            string orOperator = binopPat.Item1;
            ScalarExpression orLeft = binopPat.Item2;
            matchValue = orOperator;
            right = orRight;
            left = orLeft;
          }
        }
        else {
          matchValue = binopPat.Item1;
          if (!(string.Equals(matchValue, "and") != invert)) {
            right = binopPat.Item3;
            matchValue = binopPat.Item1;
            left = binopPat.Item2;
          }
          else {
            break;
          }
        }
        // Both branches start at the same x and the wider one wins; e.g. a or b at x = 0 gives
        // max(168, 168) = 168.
        int leftEdge = estimateProjectionUnwrappedRight(x, left, invert);
        int rightEdge = estimateProjectionUnwrappedRight(x, right, invert);
        return leftEdge >= rightEdge ? leftEdge : rightEdge;
      }
    }
    // An "and" or "or" that acts as a conjunction is measured as a row of terms by
    // estimateProjectionUnwrappedRight; any other binary operator, and any other expression kind,
    // is one 168 cell.
    if (expr.Tag == 4) {
      ScalarExpression.ScalarBinary fallbackBinary = (ScalarExpression.ScalarBinary)expr;
      if (string.Equals(fallbackBinary.Item1, "and") || string.Equals(fallbackBinary.Item1, "or")) {
        return estimateProjectionUnwrappedRight(x, expr, invert);
      }
      return x + 168;
    }
    else {
      return x + 168;
    }
  }
}

}
