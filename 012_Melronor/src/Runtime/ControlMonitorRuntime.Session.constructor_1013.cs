/*
 * Predicate over scalar bindings that is true when a binding's qualified name equals the key of a
 * captured JSON name/value pair. The comparison is ordinal, so names that differ only in case or
 * culture never match.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class MatchesPairKey : global::Microsoft.FSharp.Core.FSharpFunc<ScalarBinding, bool>
    {
      public KeyValuePair<string, JsonNode> pair;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal MatchesPairKey(KeyValuePair<string, JsonNode> pair)
      {
        this.pair = pair;
      }

      public override bool Invoke(ScalarBinding b)
      {
        return string.Equals(b.QualifiedName, pair.Key, StringComparison.Ordinal);
      }
    }
  }
}
