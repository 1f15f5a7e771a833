/*
 * Module-level helpers shared by Session and its F# function objects. JSON builders turn strings,
 * numbers, flags and scalar values into System.Text.Json nodes, and record assembles ordered
 * name/node lists into objects; decisionJson uses both to render runtime decisions. Guard
 * evaluation relies on require to turn typed-input errors into exceptions and on CollectReferences
 * to name the variables an expression reads. Tolerant property readers and a symbol-wrapping step
 * handle PLC-style JSON objects. ComputeReachable and IsEdgeConsumed answer questions about IR
 * edges using kernel state.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static partial class ControlMonitorRuntime
  {
    /// <summary>
    /// Thin JSON value builders; each wraps its argument in a JsonValue with default node options.
    /// </summary>
    internal static global::System.Text.Json.Nodes.JsonNode JsonString(string v)
    {
      return global::System.Text.Json.Nodes.JsonValue.Create(v, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
    }

    internal static global::System.Text.Json.Nodes.JsonNode JsonInt(int v)
    {
      return global::System.Text.Json.Nodes.JsonValue.Create(v, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
    }

    internal static global::System.Text.Json.Nodes.JsonNode jbool(bool v)
    {
      return global::System.Text.Json.Nodes.JsonValue.Create(v, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
    }

    internal static global::System.Text.Json.Nodes.JsonNode jreal(double v)
    {
      return global::System.Text.Json.Nodes.JsonValue.Create(v, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
    }

    /// <summary>
    /// A JSON array of the nodes in sequence order.
    /// </summary>
    internal static global::System.Text.Json.Nodes.JsonArray array(global::System.Collections.Generic.IEnumerable<JsonNode> items) =>
      new global::System.Text.Json.Nodes.JsonArray(global::System.Linq.Enumerable.ToArray(items));

    /// <summary>
    /// Fills a new JSON object from the pairs in list order. A later pair with a name already
    /// present overwrites the earlier value, and an empty list gives {}. Each node must not already
    /// belong to another parent, since System.Text.Json throws on reparenting.
    /// </summary>
    internal static global::System.Text.Json.Nodes.JsonObject @record(FSharpList<Tuple<string, JsonNode>> fields)
    {
      global::System.Text.Json.Nodes.JsonObject jsonObject = new global::System.Text.Json.Nodes.JsonObject(default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
      FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>> fSharpList = fields;
      FSharpList<global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode>> tailOrNull = fSharpList.TailOrNull;
      // The loop runs while the current cell has a tail, that is, while it is not the empty-list
      // cell, so the empty cell's head is never read.
      while (tailOrNull != null)
      {
        global::System.Tuple<string, global::System.Text.Json.Nodes.JsonNode> headOrDefault = fSharpList.HeadOrDefault;
        jsonObject[headOrDefault.Item1] = headOrDefault.Item2;
        fSharpList = tailOrNull;
        tailOrNull = fSharpList.TailOrNull;
      }
      return jsonObject;
    }

    /// <summary>
    /// Converts a scalar to a JSON node by case. Boolean, Integer and String map directly; Real, a
    /// float, and LReal, a double, both become JSON numbers held as double. Any other case returns
    /// null, which callers render as JSON null or as UNMEASURED.
    /// </summary>
    internal static global::System.Text.Json.Nodes.JsonNode scalar(global::Melronor.Ir.ScalarValue value)
    {
      if (value.IsBooleanValue)
      {
        bool item = ((global::Melronor.Ir.ScalarValue.BooleanValue)value).Item;
        return global::System.Text.Json.Nodes.JsonValue.Create(item, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
      }
      if (value.IsIntegerValue)
      {
        int item2 = ((global::Melronor.Ir.ScalarValue.IntegerValue)value).Item;
        int item3 = item2;
        return global::System.Text.Json.Nodes.JsonValue.Create(item3, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
      }
      if (value.IsRealValue)
      {
        float item4 = ((global::Melronor.Ir.ScalarValue.RealValue)value).Item;
        // Widening float to double can expose binary digits: 0.1f is written as
        // 0.10000000149011612.
        double item5 = item4;
        double item6 = item5;
        return global::System.Text.Json.Nodes.JsonValue.Create(item6, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
      }
      if (value.IsLRealValue)
      {
        double item7 = ((global::Melronor.Ir.ScalarValue.LRealValue)value).Item;
        double item8 = item7;
        return global::System.Text.Json.Nodes.JsonValue.Create(item8, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
      }
      if (value.IsStringValue)
      {
        string item9 = ((global::Melronor.Ir.ScalarValue.StringValue)value).Item;
        string item10 = item9;
        return global::System.Text.Json.Nodes.JsonValue.Create(item10, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
      }
      return null;
    }

    /// <summary>
    /// Maps a scalar kind to its frame type name: Boolean gives bool, Integer int32, Real float32,
    /// LReal float64, and every other kind string.
    /// </summary>
    internal static string valueKind(global::Melronor.Ir.ScalarKind kind)
    {
      if (kind.IsBooleanKind)
      {
        return "bool";
      }
      if (kind.IsIntegerKind)
      {
        return "int32";
      }
      if (kind.IsRealKind)
      {
        return "float32";
      }
      if (kind.IsLRealKind)
      {
        return "float64";
      }
      return "string";
    }

    /// <summary>
    /// Unwraps an Ok result or throws InvalidOperationException built from code, reference and
    /// message: code E1, reference x and message unknown give "E1: x unknown".
    /// </summary>
    internal static T require<T>(FSharpResult<T, TypedInputError> result)
    {
      if (result.IsError)
      {
        TypedInputError errorValue = result.ErrorValue;
        string text = errorValue.Code + ": " + errorValue.Reference + " " + errorValue.Message;
        throw new global::System.InvalidOperationException(text);
      }
      return result.ResultValue;
    }

    /// <summary>
    /// Renders a decision as a JSON object with a fixed key order: id, scan, ownerId, stageId,
    /// kind, result, reasonCode, expressionText, values.
    /// </summary>
    public static JsonObject decisionJson(ControlRuntimeDecision d)
    {
      List<Tuple<string, JsonNode>> list = new List<Tuple<string, JsonNode>>();
      list.Add(new Tuple<string, JsonNode>("id", (JsonNode)JsonValue.Create(d.IdText, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))));
      list.Add(new Tuple<string, JsonNode>("scan", (JsonNode)JsonValue.Create(d.ScanNumber, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))));
      // A missing owner, stage, reason, result or expression becomes a JSON null property rather
      // than an absent key, so every decision object has the same keys.
      list.Add(new Tuple<string, JsonNode>("ownerId", d.OwnerIdentifier == null ? null : (JsonNode)JsonValue.Create(d.OwnerIdentifier, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))));
      list.Add(new Tuple<string, JsonNode>("stageId", d.StageIdentifier == null ? null : (JsonNode)JsonValue.Create(d.StageIdentifier, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))));
      list.Add(new Tuple<string, JsonNode>("kind", (JsonNode)JsonValue.Create(d.KindName, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))));
      list.Add(new Tuple<string, JsonNode>("result", (d.ResultFlag == null) ? null : ((JsonNode)JsonValue.Create(d.ResultFlag.Value, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>)))));
      list.Add(new Tuple<string, JsonNode>("reasonCode", d.ReasonText == null ? null : (JsonNode)JsonValue.Create(d.ReasonText, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))));
      list.Add(new Tuple<string, JsonNode>("expressionText", (d.ExpressionOpt == null) ? null : ((JsonNode)JsonValue.Create(d.ExpressionOpt.Value, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>)))));
      // values holds the decision's string map as an object of JSON strings, in the map's key
      // order, since F# maps enumerate sorted by key.
      list.Add(new Tuple<string, JsonNode>("values", (JsonNode)@record(ListModule.Map(StringPairToJson.Instance, MapModule.ToList(d.ValueMap)))));
      // Entries are copied from the list into an F# list so that record writes them in the order
      // they were added above.
      return @record(FSharpList<Tuple<string, JsonNode>>.Cons(list[0], FSharpList<Tuple<string, JsonNode>>.Cons(list[1], FSharpList<Tuple<string, JsonNode>>.Cons(list[2], FSharpList<Tuple<string, JsonNode>>.Cons(list[3], FSharpList<Tuple<string, JsonNode>>.Cons(list[4], FSharpList<Tuple<string, JsonNode>>.Cons(list[5], FSharpList<Tuple<string, JsonNode>>.Cons(list[6], FSharpList<Tuple<string, JsonNode>>.Cons(list[7], FSharpList<Tuple<string, JsonNode>>.Cons(list[8], FSharpList<Tuple<string, JsonNode>>.Empty))))))))));
    }

    /// <summary>
    /// Normalizes a digest to sha256: followed by lowercase text. Null or whitespace gives empty
    /// text, and a prefix in any casing is replaced: both SHA256:AB12 and AB12 become sha256:ab12.
    /// </summary>
    internal static string normSha(string raw)
    {
      if (string.IsNullOrWhiteSpace(raw))
      {
        return "";
      }
      if (!raw.StartsWith("sha256:", StringComparison.OrdinalIgnoreCase))
      {
        return "sha256:" + raw.ToLowerInvariant();
      }
      return "sha256:" + raw.Substring(7).ToLowerInvariant();
    }

    /// <summary>
    /// Infers a PLC scalar type name for a JSON node. A null node gives BOOL, and any object or
    /// array gives STRING.
    /// </summary>
    internal static string inferPlcScalarType(JsonNode n)
    {
      if (n != null)
      {
        JsonValue val = n as JsonValue;
        if (val != null)
        {
          JsonValue val2 = val;
          JsonElement value;
          // Values built from CLR values rather than parsed text take this branch: numbers
          // readable as int or long give DINT, and other numbers give REAL.
          if (!val2.TryGetValue<JsonElement>(out value))
          {
            switch (val2.GetValueKind())
            {
              case JsonValueKind.String:
                return "STRING";
              case JsonValueKind.Number:
                {
                  int value2;
                  if (!val2.TryGetValue<int>(out value2))
                  {
                    long num;
                    if (!val2.TryGetValue<long>(out num))
                    {
                      return "REAL";
                    }
                  }
                  return "DINT";
                }
              case JsonValueKind.True:
              case JsonValueKind.False:
                return "BOOL";
              default:
                return "STRING";
            }
          }
          switch (value.ValueKind)
          {
            case JsonValueKind.String:
              return "STRING";
            case JsonValueKind.Number:
              {
                string rawText = value.GetRawText();
                // Parsed numbers are classed by their source text: 42 gives DINT, and 4.2 or 1e3
                // gives REAL. So 2.0 is REAL even though its value is integral, and an integer too
                // large for a long still gives DINT.
                if (rawText.Contains('.') || rawText.Contains('e') || rawText.Contains('E'))
                {
                  return "REAL";
                }
                return "DINT";
              }
            case JsonValueKind.True:
            case JsonValueKind.False:
              return "BOOL";
            default:
              return "STRING";
          }
        }
        return "STRING";
      }
      return "BOOL";
    }

    /// <summary>
    /// Reads a string property. It returns fallback when the property is missing, holds JSON null,
    /// or holds another JSON type that GetValue rejects, such as a number.
    /// </summary>
    internal static string strProp(JsonObject o, string name, string fallback)
    {
      JsonNode value;
      if (o.TryGetPropertyValue(name, out value))
      {
        JsonNode val = value;
        if (val != null)
        {
          try
          {
            return value.GetValue<string>();
          }
          catch (Exception)
          {
            return fallback;
          }
        }
      }
      return fallback;
    }

    /// <summary>
    /// Reads a 64-bit integer property with the same fallback rules; a string such as "5" or a
    /// fractional number yields fallback.
    /// </summary>
    internal static long int64Prop(JsonObject o, string name, long fallback)
    {
      JsonNode value;
      if (o.TryGetPropertyValue(name, out value))
      {
        JsonNode val = value;
        if (val != null)
        {
          try
          {
            return value.GetValue<long>();
          }
          catch (Exception)
          {
            return fallback;
          }
        }
      }
      return fallback;
    }

    /// <summary>
    /// Reads a 32-bit integer property. Besides missing, null and mistyped values, a number outside
    /// int range, such as 3000000000, also returns fallback.
    /// </summary>
    internal static int intProp(JsonObject o, string name, int fallback)
    {
      JsonNode value;
      if (o.TryGetPropertyValue(name, out value))
      {
        JsonNode val = value;
        if (val != null)
        {
          try
          {
            return value.GetValue<int>();
          }
          catch (Exception)
          {
            return fallback;
          }
        }
      }
      return fallback;
    }

    /// <summary>
    /// Replaces a plain value under fieldName with an object holding an optional symbol, an
    /// inferred PLC type and a copy of the value. A missing property, a JSON null, or a value that
    /// is already an object is left alone, so a second call changes nothing.
    /// </summary>
    internal static void AddSymbolEntry(JsonObject ro, string fieldName, FSharpOption<string> symOpt)
    {
      JsonNode value = null;
      if (ro.TryGetPropertyValue(fieldName, out value))
      {
        JsonNode val = value;
        if (val != null)
        {
          val = value;
          if (val is JsonObject)
          {
            return;
          }
          // inner is still attached to ro until the property is replaced, so its value is
          // deep-cloned below, because a JSON node cannot have two parents.
          JsonNode inner = val;
          JsonObject jsonObject = new JsonObject(default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
          if (symOpt != null)
          {
            FSharpOption<string> fSharpOption = symOpt;
            string value2 = fSharpOption.Value;
            JsonObject jsonObject2 = jsonObject;
            string text = "symbol";
            string text2 = value2;
            JsonNodeOptions? val2 = default;
            ((JsonNode)jsonObject2)[text] = JsonValue.Create(text2, val2);
          }
          JsonObject jsonObject3 = jsonObject;
          string text3 = "type";
          // The value true with symbol Start becomes
          // {"symbol":"Start","type":"BOOL","value":true}; with no symbol, the symbol key is left
          // out.
          string text4 = inferPlcScalarType(inner);
          JsonNodeOptions? val3 = default;
          ((JsonNode)jsonObject3)[text3] = JsonValue.Create(text4, val3);
          ((JsonNode)jsonObject)["value"] = inner.DeepClone();
          ((JsonNode)ro)[fieldName] = jsonObject;
          return;
        }
      }
    }

    /// <summary>
    /// Walks the IR edge graph from the pending work ids and returns every id seen: the seeds plus
    /// all known works reached through non-reset edges. Each step takes the head, skips it if
    /// already seen, and otherwise puts its known targets ahead of the rest, so the walk is
    /// depth-first and ends because each id is expanded at most once.
    /// </summary>
    internal static FSharpSet<string> ComputeReachable(Session @this, FSharpMap<string, IrWork> byId, FSharpSet<string> seen, FSharpList<string> pending)
    {
      while (pending.TailOrNull != null)
      {
        string headOrDefault = pending.HeadOrDefault;
        FSharpList<string> tailOrNull = pending.TailOrNull;
        if (SetModule.Contains(headOrDefault, seen))
        {
          pending = tailOrNull;
          continue;
        }
        // Targets not in byId are dropped, but pending seed ids are added to seen even when
        // unknown. Edges A to B and B to C, plus a reset from C to A, with pending [A] give {A, B,
        // C}.
        FSharpList<string> next = ListModule.Filter<string>(new HasWork(byId), ListModule.Collect(EdgeTargetRefs.Instance, ListModule.Filter(new HasSourceRef(headOrDefault), @this.ir.Edges)));
        seen = seen.Add(headOrDefault);
        pending = ListModule.Append(next, tailOrNull);
      }
      return seen;
    }

    /// <summary>
    /// An edge is consumed when RuntimeEngine.isEdgeUnconsumed says it is not. It receives the
    /// kernel's consumption record, the edge index and the current exec ids of the sources in
    /// source order; a source missing from kernel.works makes this throw.
    /// </summary>
    internal static bool IsEdgeConsumed(Session session, IrEdgeGroup edge)
    {
      return !RuntimeEngine.isEdgeUnconsumed(session.kernel.edgeConsumed, edge.EdgeIndex, ListModule.Map<EndpointItem, int>(new EndpointExecId(session), edge.Sources));
    }

    /// <summary>
    /// Lists the variable names an expression reads, left operand before right, keeping duplicates;
    /// other node kinds add nothing. A binary over x and another binary over y and x gives [x; y;
    /// x], which evaluateFrozen reduces with Distinct.
    /// </summary>
    internal static FSharpList<string> CollectReferences(ScalarExpression expression)
    {
      while (true)
      {
        if (expression.IsScalarReference)
        {
          string item = ((ScalarExpression.ScalarReference)expression).Item;
          return FSharpList<string>.Cons(item, FSharpList<string>.Empty);
        }
        if (expression.IsScalarBoundReference)
        {
          // A bound reference contributes only its name, its first item.
          string item = ((ScalarExpression.ScalarBoundReference)expression).Item1;
          return FSharpList<string>.Cons(item, FSharpList<string>.Empty);
        }
        // Unary nodes are followed through their operand by looping instead of recursing.
        if (expression.IsScalarUnary)
        {
          expression = ((ScalarExpression.ScalarUnary)expression).Item2;
          continue;
        }
        if (expression.IsScalarBinary)
        {
          ScalarExpression.ScalarBinary scalarBinary = (ScalarExpression.ScalarBinary)expression;
          ScalarExpression item3 = scalarBinary.Item3;
          ScalarExpression item2 = scalarBinary.Item2;
          return ListModule.Append(CollectReferences(item2), CollectReferences(item3));
        }
        return FSharpList<string>.Empty;
      }
    }

    /// <summary>
    /// Turns a (name, text) pair into a (name, JSON string) pair so decisionJson can build the
    /// values object; a null text gives a null node.
    /// </summary>
    [Serializable]
    internal sealed class StringPairToJson : global::Microsoft.FSharp.Core.FSharpFunc<Tuple<string, string>, Tuple<string, JsonNode>>
    {
      internal static readonly StringPairToJson Instance = new StringPairToJson();

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringPairToJson()
      {
      }

      public override Tuple<string, JsonNode> Invoke(Tuple<string, string> tupledArg)
      {
        string name = tupledArg.Item1;
        string text = tupledArg.Item2;
        return new Tuple<string, JsonNode>(name, (JsonNode)JsonValue.Create(text, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>)));
      }
    }
  }
}
