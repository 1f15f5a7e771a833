/*
 * Turns a referenced variable name into a (name, text) pair describing its value in a captured
 * environment; these pairs form the value map recorded with a guard decision. Known values become
 * compact JSON text.
 */
using System;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class NameWithScalarText : global::Microsoft.FSharp.Core.FSharpFunc<string, Tuple<string, string>>
    {
      public global::Microsoft.FSharp.Collections.FSharpMap<string, ScalarValue> env;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal NameWithScalarText(global::Microsoft.FSharp.Collections.FSharpMap<string, ScalarValue> env)
      {
        this.env = env;
      }

      public override Tuple<string, string> Invoke(string name)
      {
        FSharpOption<string> val;
        // TryFind returns None when the name is absent from the environment, and that case ends as
        // the text MISSING.
        FSharpOption<ScalarValue> val2 = MapModule.TryFind<string, ScalarValue>(name, env);
        if (val2 == null)
        {
          val = null;
        }
        else
        {
          ScalarValue value = val2.Value;
          JsonNode node = ControlMonitorRuntime.scalar(value);
          string text;
          // scalar returns null for any value case it does not convert, and such values are
          // reported as UNMEASURED instead of JSON.
          if (node != null)
          {
            // ToJsonString with no options gives compact text: an integer 5 becomes 5, and a
            // string abc becomes "abc" with its quotes.
            text = node.ToJsonString((JsonSerializerOptions)null);
          }
          else
          {
            text = "UNMEASURED";
          }
          val = FSharpOption<string>.Some(text);
        }
        return new Tuple<string, string>(name, (val != null) ? val.Value : "MISSING");
      }
    }
  }
}
