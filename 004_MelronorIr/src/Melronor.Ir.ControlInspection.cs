/*
 * Serialises control-model values (state slots, operations, transactions, typed expressions,
 * errors, source ranges and a fixed stage table) into System.Text.Json nodes, and maps between
 * source offsets and 1-based line/column positions. The small builders s, strs, obj, optText and
 * scalar are shared by every *Json method, so null strings and absent options become JSON null in
 * one consistent way. flattenExpression numbers expression nodes through a shared counter and
 * collects them into a caller-owned list, which scalarNodes starts fresh for each expression.
 * findExpressionRange uses offsetAt and lineColumnAt together to narrow an owner range down to one
 * literal's text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System.Text.Json.Nodes;
using Melronor.Core;

namespace Melronor.Ir
{
public static partial class ControlInspection
{
    internal static FSharpList<JsonNode> arrayItems(JsonObject definition, string key)
    {
        // A missing key and an explicit JSON null both read back as a null node, so both give the
        // empty list.
        var matchValue = definition[key];
        if (object.ReferenceEquals(matchValue, null))
        {
          return FSharpList<JsonNode>.Empty;
        }
        else
        {
          JsonNode node = matchValue;
          // A present key holding an object or a scalar also gives the empty list, so callers
          // cannot tell a wrong type from an absent key.
          if (node is JsonArray)
          {
            JsonArray xs = (JsonArray)node;
            // The array's items are copied into an F# list in array order; the nodes themselves
            // are not cloned.
            return ((FSharpList<JsonNode>)SeqModule.ToList<JsonNode>((IEnumerable<JsonNode>)xs));
          }
          else
          {
            return FSharpList<JsonNode>.Empty;
          }
        }
    }

    /// <summary>
    /// Reads the definition's operations and expressions arrays and passes them, with the frame's
    /// decisions array, to bindDecisions; it returns the same frame instance it was given.
    /// </summary>
    public static JsonObject bindRecordedDecisions(JsonObject definition, JsonObject frame)
    {
        var operations = arrayItems(definition, "operations");
        var expressions = arrayItems(definition, "expressions");
        var matchValue = ((JsonNode)frame)["decisions"];
        // With no decisions array, or a non-array value, bindDecisions is skipped and the frame
        // comes back as it was passed in.
        if (object.ReferenceEquals(matchValue, null))
        {
        }
        else
        {
          JsonNode arg = matchValue;
          if (arg is JsonArray)
          {
            JsonArray xs = (JsonArray)arg;
            bindDecisions(operations, expressions, xs, null);
          }
        }
        return frame;
    }

    /// <summary>
    /// A null string maps to a JSON null node rather than a string node, which lets absent text
    /// fields appear as null in every object built here.
    /// </summary>
    internal static JsonNode s(string value)
    {
        if (value == null)
        {
          return null;
        }
        else
        {
          return JsonValue.Create(value, null);
        }
    }

    internal static JsonNode n(int value)
    {
        return JsonValue.Create(value, null);
    }

    internal static JsonNode b(bool value)
    {
        return JsonValue.Create(value, null);
    }

    /// <summary>
    /// Builds an object from ordered key/value pairs by walking the F# list head to tail; a
    /// repeated key overwrites the earlier value, and a null value stores a JSON null.
    /// </summary>
    internal static JsonObject obj(FSharpList<Tuple<string, JsonNode>> fields)
    {
        JsonObject result = new JsonObject();
        var xs = fields;
        while (!xs.IsEmpty)
        {
          var tupledArg = xs.HeadOrDefault;
          // System.Text.Json lets a node have only one parent, so a node that already belongs to
          // another object or array makes this assignment throw.
          result[tupledArg.Item1] = tupledArg.Item2;
          xs = xs.TailOrNull;
        }
        return result;
    }

    /// <summary>
    /// A string list as a JSON array, in list order; each item as s writes it.
    /// </summary>
    internal static JsonNode strs(FSharpList<string> values)
    {
        return new JsonArray(ListModule.ToArray(ListModule.Map(StringToNode.Instance, values)));
    }

    /// <summary>A typed-input error as JSON: code, message, reference and expression.</summary>
    internal static JsonNode error(TypedInputError value)
    {
        return obj(ListModule.OfArray(new[] {
            new Tuple<string, JsonNode>("code", s(value.Code)),
            new Tuple<string, JsonNode>("message", s(value.Message)),
            new Tuple<string, JsonNode>("reference", s(value.Reference)),
            new Tuple<string, JsonNode>("expression", s(value.Expression)) }));
    }

    /// <summary>
    /// The typed nodes of an expression, flattened under the expression id: the root node id and
    /// the nodes in the order flattenExpression visits them.
    /// </summary>
    internal static Tuple<string, FSharpList<ExpressionNode>> scalarNodes(string language, string id, ScalarExpression expression)
    {
        var result = new List<ExpressionNode>();
        // Each call gets its own counter starting at zero, so node ids restart at n0 for every
        // expression id.
        string root = new ExpressionCollector(language, id, result, new FSharpRef<int>(0)).Invoke(expression);
        return Tuple.Create(root, ListModule.OfSeq(result));
    }

    /// <summary>
    /// None becomes null; Some is passed through s, so Some of a null string also becomes null.
    /// </summary>
    internal static JsonNode optText(FSharpOption<string> value)
    {
        FSharpOption<JsonNode> matchValue = value != null ? FSharpOption<JsonNode>.Some(s(value.Value)) : null;
        if (matchValue == null)
        {
          return null;
        }
        else
        {
          return matchValue.Value;
        }
    }

    /// <summary>
    /// Tags 1 to 4 have explicit names, and every other tag, tag 0 included, falls to the default
    /// and reads as "bool".
    /// </summary>
    internal static string kind(ScalarKind _arg1)
    {
        switch (_arg1.Tag)
        {
          case 1:
            {
              return "int32";
            }

          case 2:
            {
              return "float32";
            }

          case 3:
            {
              return "float64";
            }

          case 4:
            {
              return "string";
            }

          default:
            {
              return "bool";
            }
        }
    }

    /// <summary>
    /// Integer, real, long-real, string and boolean values become JSON values; tags 5 and 6 produce
    /// JSON null, exactly like an absent value.
    /// </summary>
    internal static JsonNode scalar(ScalarValue _arg1)
    {
        switch (_arg1.Tag)
        {
          case 1:
            {
              var matchValue_2 = ((ScalarValue.IntegerValue)_arg1).item;
              var x = matchValue_2;
              return JsonValue.Create(x, null);
            }

          case 2:
            {
              var matchValue_3 = ((ScalarValue.RealValue)_arg1).item;
              var x_1 = matchValue_3;
              return JsonValue.Create(x_1, null);
            }

          case 3:
            {
              var matchValue_4 = ((ScalarValue.LRealValue)_arg1).item;
              var x_2 = matchValue_4;
              return JsonValue.Create(x_2, null);
            }

          case 4:
            {
              var matchValue_5 = ((ScalarValue.StringValue)_arg1).item;
              var x_3 = matchValue_5;
              return s(x_3);
            }

          case 5:
            {
              return null;
            }

          case 6:
            {
              return null;
            }

          // Every tag not listed above is cast to BooleanValue here.
          default:
            {
              var matchValue = ((ScalarValue.BooleanValue)_arg1).item;
              var x_4 = matchValue;
              return JsonValue.Create(x_4, null);
            }
        }
    }

    /// <summary>
    /// Writes the four coordinates in start-line, start-column, end-line, end-column order; the
    /// values are copied as stored, with no check that start precedes end.
    /// </summary>
    internal static JsonNode range(AuthoringRange value)
    {
        return obj(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("startLine", JsonValue.Create(value.startLine, null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("startColumn", JsonValue.Create(value.startColumn, null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("endLine", JsonValue.Create(value.endLine, null)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("endColumn", JsonValue.Create(value.endColumn, null)), ListModule.Empty<Tuple<string, JsonNode>>())))));
    }

    /// <summary>
    /// initialValueStatus is written separately from initialValue because a declared initial of tag
    /// 5 or 6 still serialises as null; the status keeps it distinct from a slot with no initial.
    /// mappingStatus is the same constant for every slot.
    /// </summary>
    internal static JsonNode slotJson(StateSlot x)
    {
        return obj(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("id", s(x.Id)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("ownerId", s(x.OwnerId)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("name", s(x.Name)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("kind", s(x.Kind)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("dataType", s(x.DataType)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("initialValue", x.Initial != null ? scalar(x.Initial.Value) : null), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("initialValueStatus", s(x.Initial != null ? "DECLARED" : "NOT_DECLARED")), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("writer", s(x.Writer)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("retentionPolicy", s(x.RetentionPolicy)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("mappingStatus", s("REFERENCE_KERNEL_FIELD")), FSharpList<Tuple<string, JsonNode>>.Empty)))))))))));
    }

    /// <summary>
    /// An operation as JSON; operationKey is "owner:role", the key bindRecordedDecisions matches.
    /// </summary>
    internal static JsonNode operationJson(Operation x)
    {
        return obj(ListModule.OfArray(new[] {
            new Tuple<string, JsonNode>("id", s(x.Id)),
            new Tuple<string, JsonNode>("ownerId", s(x.OwnerId)),
            new Tuple<string, JsonNode>("operationKey", s(x.Key)),
            new Tuple<string, JsonNode>("stageId", s(x.StageId)),
            new Tuple<string, JsonNode>("kind", s(x.Kind)),
            new Tuple<string, JsonNode>("reads", strs(x.Reads)),
            new Tuple<string, JsonNode>("writes", strs(x.Writes)),
            new Tuple<string, JsonNode>("expressionId", optText(x.ExpressionId)),
            new Tuple<string, JsonNode>("runtimeBinding", s(x.RuntimeBinding)),
            new Tuple<string, JsonNode>("dependsOn", strs(x.DependsOn)) }));
    }

    /// <summary>
    /// Transaction fields are written in declaration order; list fields go through strs and atomic
    /// is a plain boolean.
    /// </summary>
    internal static JsonNode transactionJson(Transaction x)
    {
        return obj(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("id", s(x.id)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("kind", s(x.kind)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("sources", strs(x.sources)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("targets", strs(x.targets)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("sourceRoles", strs(x.sourceRoles)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("targetRoles", strs(x.targetRoles)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("condition", s(x.condition)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("effects", strs(x.effects)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("operationIds", strs(x.operationIds)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("atomic", JsonValue.Create(x.atomic, null)), FSharpList<Tuple<string, JsonNode>>.Empty)))))))))));
    }

    /// <summary>
    /// Returns seven fixed tuples, B0 through B6, each holding an id, a label, a name, a one-item
    /// list and a mapping status, converted in order by BarrierToNode.Instance; the table takes no
    /// input.
    /// </summary>
    internal static FSharpList<JsonNode> stages()
    {
        return ListModule.Map<Tuple<string, string, string, FSharpList<string>, string>, JsonNode>(BarrierToNode.Instance, FSharpList<Tuple<string, string, string, FSharpList<string>, string>>.Cons(new Tuple<string, string, string, FSharpList<string>, string>("B0", "입력 스냅샷", "B0_InputSnapshot", FSharpList<string>.Cons("B0_ScanPrologue", FSharpList<string>.Empty), "EXACT_INPUT_BOUNDARY"), FSharpList<Tuple<string, string, string, FSharpList<string>, string>>.Cons(new Tuple<string, string, string, FSharpList<string>, string>("B1", "운전·복구·허가", "B1_Zone1_Zone2", FSharpList<string>.Cons("B1_Zone1And2_ModeRecoveryLamp", FSharpList<string>.Empty), "ROLE_MAPPING"), FSharpList<Tuple<string, string, string, FSharpList<string>, string>>.Cons(new Tuple<string, string, string, FSharpList<string>, string>("B2", "센싱·타이머·고장", "B2_Zone3_StateTimer", FSharpList<string>.Cons("B2_SensingTimersAndFaults", FSharpList<string>.Empty), "ROLE_MAPPING"), FSharpList<Tuple<string, string, string, FSharpList<string>, string>>.Cons(new Tuple<string, string, string, FSharpList<string>, string>("B3", "완료·콜 원장", "B3_Zone4_CausalToken", FSharpList<string>.Cons("B3_Zone3_CompletionAndCallLedger", FSharpList<string>.Empty), "ROLE_MAPPING_NOT_ENUM_EQUIVALENCE"), FSharpList<Tuple<string, string, string, FSharpList<string>, string>>.Cons(new Tuple<string, string, string, FSharpList<string>, string>("B4", "인과 중재·토큰", "B4_Zone5_OutputGate", FSharpList<string>.Cons("B4_Zone4_CausalArbitrationAndClear", FSharpList<string>.Empty), "ROLE_MAPPING_NOT_ENUM_EQUIVALENCE"), FSharpList<Tuple<string, string, string, FSharpList<string>, string>>.Cons(new Tuple<string, string, string, FSharpList<string>, string>("B5", "원자 상태·출력 커밋", "B5_StateCommit", FSharpList<string>.Cons("B5_AtomicStateAndZone5_OutputCommit", FSharpList<string>.Empty), "ROLE_MAPPING_NOT_ENUM_EQUIVALENCE"), FSharpList<Tuple<string, string, string, FSharpList<string>, string>>.Cons(new Tuple<string, string, string, FSharpList<string>, string>("B6", "HMI 램프·진단·트레이스", "B6_PhysicalOutputCommit", FSharpList<string>.Cons("B6_DiagnosticsAndTrace", FSharpList<string>.Empty), "ROLE_MAPPING_NOT_ENUM_EQUIVALENCE"), FSharpList<Tuple<string, string, string, FSharpList<string>, string>>.Empty))))))));
    }

    internal static string flattenExpression(string language, string id, List<ExpressionNode> result, FSharpRef<int> ordinal, ScalarExpression expression)
    {
        // The visitor gets the same language, id, result list and counter, so any child node it
        // records lands in the same list.
        FSharpFunc<ScalarExpression, string> visit = new ExpressionCollector(language, id, result, ordinal);
        // The id is taken and the counter bumped before any child is visited, so this node always
        // gets a lower ordinal than its children: with id "e1" and counter 0 it becomes "e1/n0"
        // and the counter moves to 1.
        var expressionId = id + "/n" + ordinal.contents.ToString(CultureInfo.InvariantCulture);
        ordinal.contents = ordinal.contents + 1;
        string op = null;
        FSharpOption<string> reference = null;
        FSharpOption<ScalarValue> literal = null;
        FSharpList<ScalarExpression> children = null;
        switch (expression.Tag)
        {
          // Bound and plain references both become a "reference" node with no children; the bound
          // form keeps only its first field as the reference id.
          case 2:
            {
              var reference_1 = ((ScalarExpression.ScalarBoundReference)expression).item1;
              var id_1 = reference_1;
              op = "reference";
              reference = FSharpOption<string>.Some(id_1);
              literal = null;
              children = FSharpList<ScalarExpression>.Empty;
              break;
            }

          case 3:
            {
              var operand = ((ScalarExpression.ScalarUnary)expression).item2;
              var @operator = ((ScalarExpression.ScalarUnary)expression).item1;
              var op_1 = @operator;
              op = op_1;
              reference = null;
              literal = null;
              children = FSharpList<ScalarExpression>.Cons(operand, FSharpList<ScalarExpression>.Empty);
              break;
            }

          // A binary node keeps its operator text as op and lists its children in left, right
          // order, which sets the order of childIds.
          case 4:
            {
              var right = ((ScalarExpression.ScalarBinary)expression).item3;
              var @operator = ((ScalarExpression.ScalarBinary)expression).item1;
              var left = ((ScalarExpression.ScalarBinary)expression).item2;
              var op_2 = @operator;
              op = op_2;
              reference = null;
              literal = null;
              children = FSharpList<ScalarExpression>.Cons(left, FSharpList<ScalarExpression>.Cons(right, FSharpList<ScalarExpression>.Empty));
              break;
            }

          case 1:
            {
              var reference_2 = ((ScalarExpression.ScalarReference)expression).item;
              var id_2 = reference_2;
              op = "reference";
              reference = FSharpOption<string>.Some(id_2);
              literal = null;
              children = FSharpList<ScalarExpression>.Empty;
              break;
            }

          default:
            {
              var value = ((ScalarExpression.ScalarLiteral)expression).item;
              op = "literal";
              reference = null;
              literal = FSharpOption<ScalarValue>.Some(value);
              children = FSharpList<ScalarExpression>.Empty;
              break;
            }
        }
        // Children are visited left to right, and this node is appended only after they return, so
        // any nodes they add come before their parent in the result list.
        FSharpList<string> childIds = ListModule.Map<ScalarExpression, string>(visit, children);
        string kind_1;
        var matchValue = TypedInput.inferExecutionKind(language, expression);
        // The F# Result has tag 1 for Error, so a failed kind inference stores "unknown" rather
        // than stopping the flattening.
        if (matchValue.Tag == 1)
        {
          kind_1 = "unknown";
        }
        else
        {
          ScalarKind value_1 = matchValue.ResultValue;
          kind_1 = kind(value_1);
        }
        result.Add(new ExpressionNode(expressionId, op, kind_1, reference, literal, childIds));
        return expressionId;
    }

    /// <summary>
    /// The node's DataType is written under the key "kind" and its children as a list of node ids.
    /// </summary>
    internal static JsonNode nodeJson(ExpressionNode value)
    {
        return obj(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("id", s(value.Id)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("op", s(value.Op)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("kind", s(value.DataType)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("reference", optText(value.Reference)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("literal", value.Literal != null ? scalar(value.Literal.Value) : null), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("children", strs(value.Children)), FSharpList<Tuple<string, JsonNode>>.Empty)))))));
    }

    /// <summary>
    /// starts holds the offset of each line's first character, and line and column are 1-based; a
    /// line outside 1..starts.Length gives the end of source.
    /// </summary>
    internal static int offsetAt(string source, int[] starts, int line, int column)
    {
        if (line >= 1 && line <= starts.Length)
        {
          int a = source.Length;
          int b = starts[line - 1];
          int c;
          int d = column - 1;
          if (0 < d)
          {
            c = d;
          }
          else
          {
            c = 0;
          }
          int at = b + c;
          // The offset is capped at source.Length, so in the example above a 12-character source
          // turns 14 into 12.
          if (a < at)
          {
            return a;
          }
          else
          {
            return at;
          }
        }
        else
        {
          return source.Length;
        }
    }

    /// <summary>
    /// Takes the last line index whose start passes the StartsAtOrBefore test and converts it to
    /// 1-based line and column; F# FindIndexBack throws if no index passes.
    /// </summary>
    internal static Tuple<int, int> lineColumnAt(int[] starts, int at)
    {
        int index = ArrayModule.FindIndexBack<int>(new StartsAtOrBefore(at), starts);
        return new Tuple<int, int>(index + 1, at - starts[index] + 1);
    }

    /// Return a literal's narrow source range, or nothing when the exact occurrence is unavailable.
    internal static FSharpOption<AuthoringRange> findExpressionRange(string source, int[] starts, FSharpOption<AuthoringRange> owner, string text)
    {
        // Without an owner range or with blank text there is nothing to search for, so the result
        // is None.
        if (owner == null || string.IsNullOrWhiteSpace(text))
        {
          return null;
        }
        AuthoringRange value_1 = owner.Value;
        int at = offsetAt(source, starts, value_1.startLine, value_1.startColumn);
        int stop = offsetAt(source, starts, value_1.endLine, value_1.endColumn);
        var source_1 = source;
        var text_1 = text;
        var startIndex = at;
        int start;
        // The search window runs from the owner's start offset up to its end offset; if the end
        // falls before the start, the count is clamped to zero and nothing can match.
        var count = stop - at;
        int index;
        if (0 < count)
        {
          index = count;
        }
        else
        {
          index = 0;
        }
        // An ordinal search that returns only the first occurrence inside the window; text that
        // does not fit wholly inside it is not found. Because both offsets are capped at
        // source.Length, startIndex + count never runs past the string.
        start = source_1.IndexOf(text_1, startIndex, index, StringComparison.Ordinal);
        if (start < 0)
        {
          return null;
        }
        else
        {
          Tuple<int, int> matchValue_1 = lineColumnAt(starts, start);
          var _start_line = matchValue_1.Item1;
          var _start_column = matchValue_1.Item2;
          // The end position is the offset just after the match, so the end column is exclusive:
          // "10" found at offset 14 on a line starting at 10 gives start (2, 5) and end (2, 7).
          Tuple<int, int> matchValue_2 = lineColumnAt(starts, start + text.Length);
          var _end_line = matchValue_2.Item1;
          var _end_column = matchValue_2.Item2;
          return FSharpOption<AuthoringRange>.Some(new AuthoringRange(_start_line, _start_column, _end_line, _end_column));
        }
    }
}
}
