/*
 * Describes one input binding for the monitor frame. Its value is read from a captured
 * environment; Session.frame passes the published input environment. The record also states
 * whether the binding may be edited, whether a usable value exists, and whether the value is an
 * explicit override or the declared initial value.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed partial class BindingToJson : global::Microsoft.FSharp.Core.FSharpFunc<ScalarBinding, JsonNode>
    {
      /// <summary>
      /// Session consulted for hasCalls, the editable rule and the set of override names.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Session @this;

      /// <summary>
      /// Environment the binding's value is read from, captured once so every binding in one frame
      /// sees the same map.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpMap<string, ScalarValue> env;

      internal BindingToJson(Session @this, global::Microsoft.FSharp.Collections.FSharpMap<string, ScalarValue> env) { this.@this = @this; this.env = env; }

      public override JsonNode Invoke(ScalarBinding binding)
      {
        FSharpOption<ScalarValue> val = MapModule.TryFind<string, ScalarValue>(binding.QualifiedName, env);
        ScalarValue unmeasuredValue = ScalarValue.UnmeasuredValue;
        // A binding absent from the environment is treated as UnmeasuredValue, so missing and
        // unmeasured inputs look alike in the frame.
        ScalarValue val2 = (val != null) ? val.Value : unmeasuredValue;
        // editable needs both a session without calls and Session.editable accepting the binding,
        // so a project with calls reports every input as read-only. available is true when
        // TypedInput.kindOf finds a kind for the value. value uses scalar, which gives JSON null
        // for cases it does not convert. authority is EXPLICIT_MODEL_INPUT only for names in
        // publishedOverrideNames, and physicalMeasurement is always false.
        return ControlMonitorRuntime.@record(
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("reference", (JsonNode)JsonValue.Create(binding.QualifiedName, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("kind", (JsonNode)JsonValue.Create(ControlMonitorRuntime.valueKind(binding.Kind), default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("editable", (JsonNode)JsonValue.Create(!this.@this.hasCalls && this.@this.editable(binding), default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("available", (JsonNode)JsonValue.Create(OptionModule.IsSome<ScalarKind>(TypedInput.kindOf(val2)), default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("value", ControlMonitorRuntime.scalar(val2)),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("authority", (JsonNode)JsonValue.Create(this.@this.publishedOverrideNames.Contains(binding.QualifiedName) ? "EXPLICIT_MODEL_INPUT" : "DECLARED_INITIAL_VALUE", default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("physicalMeasurement", (JsonNode)JsonValue.Create(false, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>))),
          FSharpList<Tuple<string, JsonNode>>.Empty))))))));
      }
    }
  }
}
