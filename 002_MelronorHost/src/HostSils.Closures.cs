using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostSils
{
    [Serializable]
    internal sealed class MissingKeyFilter : FSharpFunc<string, bool>
    {
        public JsonObject o;
        internal MissingKeyFilter(JsonObject o) { this.o = o; }
        public override bool Invoke(string key) => !o.ContainsKey(key);
    }

    [Serializable]
    internal sealed class UnknownKeyFilter : FSharpFunc<KeyValuePair<string, JsonNode>, bool>
    {
        public FSharpList<string> required;
        public FSharpList<string> optional;
        internal UnknownKeyFilter(FSharpList<string> required, FSharpList<string> optional) { this.required = required; this.optional = optional; }
        public override bool Invoke(KeyValuePair<string, JsonNode> kv) => !ListModule.Contains(kv.Key, required) && !ListModule.Contains(kv.Key, optional);
    }

    /// <summary>An F# task-returning handler seen as a plain request handler.</summary>
    [Serializable]
    internal sealed class ActionHandler<TTask> : FSharpFunc<HttpContext, Task> where TTask : Task<Unit>
    {
        public FSharpFunc<HttpContext, TTask> action;
        internal ActionHandler(FSharpFunc<HttpContext, TTask> action) { this.action = action; }
        public override Task Invoke(HttpContext ctx) => action.Invoke(ctx);
    }
}
