/*
 * Converts host feed records into System.Text.Json JsonObject values: API descriptions, receipts,
 * rounds, and api/round and api/origin pairs. Each converter derives from FSharpFunc so it can be
 * passed straight to F# list functions such as ListModule.Map. Invoke builds an F# list of
 * key/node pairs and hands it to ToJsonObject to produce the object. The converters with no state
 * expose one shared Instance. The API mapper instead reads displayedId to turn work ids into
 * display ids.
 */
using System;
using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Runtime;

namespace Melronor.Host;

public static partial class HostMils
{
    internal sealed partial class ApiTupleJsonMapper : FSharpFunc<Tuple<MilsFeedApi, bool, bool>, JsonObject>
    {
        /// <summary>
        /// Item1 supplies the API fields, and the two flags come from outside the API record: Item2
        /// becomes "repeatDeclared" and Item3 becomes "implicit". For example, (api, true, false)
        /// yields repeatDeclared true and implicit false. The command work id goes through
        /// DisplayIdOf, and each observe id goes through DisplayIdJsonMapper, both using
        /// displayedId. The JSON therefore carries display ids rather than raw ids.
        /// </summary>
        public override JsonObject Invoke(Tuple<MilsFeedApi, bool, bool> tupledArg)
        {
            MilsFeedApi a = tupledArg.Item1;
            bool b = tupledArg.Item2;
            bool c = tupledArg.Item3;
            return ToJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("name", (JsonNode)JsonValue.Create(a.ApiName, new Nullable<JsonNodeOptions>())), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("commandWorkId", (JsonNode)JsonValue.Create(DisplayIdOf(displayedId, a.CommandWorkId), new Nullable<JsonNodeOptions>())), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("observeWorkIds", (JsonNode)new JsonArray(ListModule.ToArray<JsonNode>(ListModule.Map<string, JsonNode>(new DisplayIdJsonMapper(displayedId), a.ObserveWorkIds)))), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("selfLooping", (JsonNode)JsonValue.Create(a.SelfLooping, new Nullable<JsonNodeOptions>())), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("repeatDeclared", (JsonNode)JsonValue.Create(b, new Nullable<JsonNodeOptions>())), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("implicit", (JsonNode)JsonValue.Create(c, new Nullable<JsonNodeOptions>())), FSharpList<Tuple<string, JsonNode>>.Empty)))))));
        }
    }

    /// <summary>
    /// Maps one receipt to an object with scan, api, origin, status, reason and round keys.
    /// </summary>
    [Serializable]
    internal sealed class ReceiptToJson : FSharpFunc<MilsFeedReceipt, JsonObject>
    {
        [DebuggerNonUserCode]
        internal ReceiptToJson()
        {
        }

        public override JsonObject Invoke(MilsFeedReceipt item)
        {
            return ToJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("scan", (JsonNode)JsonValue.Create(item.Scan, new Nullable<JsonNodeOptions>())), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("api", (JsonNode)JsonValue.Create(item.ApiName, new Nullable<JsonNodeOptions>())), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("origin", (JsonNode)JsonValue.Create(item.Origin, new Nullable<JsonNodeOptions>())), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("status", (JsonNode)JsonValue.Create(item.Status, new Nullable<JsonNodeOptions>())), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("reason", (JsonNode)JsonValue.Create(item.Reason, new Nullable<JsonNodeOptions>())), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("round", (JsonNode)JsonValue.Create(item.Round, new Nullable<JsonNodeOptions>())), FSharpList<Tuple<string, JsonNode>>.Empty)))))));
        }

        /// <summary>
        /// The converter holds no fields, so a single shared instance can serve every call.
        /// </summary>
        internal static readonly ReceiptToJson Instance = new ReceiptToJson();
    }

    [Serializable]
    internal sealed class RoundToJson : FSharpFunc<MilsFeedRound, JsonObject>
    {
        [DebuggerNonUserCode]
        internal RoundToJson()
        {
        }

        /// <summary>
        /// Produces api, round, origin, acceptedScan and completedScan. Only completedScan can hold
        /// a JSON null.
        /// </summary>
        public override JsonObject Invoke(MilsFeedRound item)
        {
            JsonValue objectValue;
            // F# represents an empty FSharpOption as null, so this null test is the None case. The
            // key is still written, with a null value, rather than left out.
            if (item.CompletedScan == null)
            {
                objectValue = null;
            }
            else
            {
                // This branch is reached only when the option is non-null. Reading Value here
                // therefore cannot hit the empty case.
                FSharpOption<int> fSharpOption = item.CompletedScan;
                objectValue = JsonValue.Create(fSharpOption.Value, new Nullable<JsonNodeOptions>());
            }
            return ToJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("api", (JsonNode)JsonValue.Create(item.ApiName, new Nullable<JsonNodeOptions>())), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("round", (JsonNode)JsonValue.Create(item.Round, new Nullable<JsonNodeOptions>())), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("origin", (JsonNode)JsonValue.Create(item.Origin, new Nullable<JsonNodeOptions>())), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("acceptedScan", (JsonNode)JsonValue.Create(item.AcceptedScan, new Nullable<JsonNodeOptions>())), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("completedScan", (JsonNode)objectValue), FSharpList<Tuple<string, JsonNode>>.Empty))))));
        }

        internal static readonly RoundToJson Instance = new RoundToJson();
    }

    [Serializable]
    internal sealed class ApiRoundToJson : FSharpFunc<Tuple<string, int>, JsonObject>
    {
        [DebuggerNonUserCode]
        internal ApiRoundToJson()
        {
        }

        /// <summary>
        /// Turns a (name, round) pair into an object with api and round keys. For example, ("x", 3)
        /// becomes api "x" and round 3.
        /// </summary>
        public override JsonObject Invoke(Tuple<string, int> tupledArg)
        {
            string a = tupledArg.Item1;
            int b = tupledArg.Item2;
            return ToJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("api", (JsonNode)JsonValue.Create(a, new Nullable<JsonNodeOptions>())), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("round", (JsonNode)JsonValue.Create(b, new Nullable<JsonNodeOptions>())), FSharpList<Tuple<string, JsonNode>>.Empty)));
        }

        internal static readonly ApiRoundToJson Instance = new ApiRoundToJson();
    }

    [Serializable]
    internal sealed class ApiOriginToJson : FSharpFunc<Tuple<string, string>, JsonObject>
    {
        [DebuggerNonUserCode]
        internal ApiOriginToJson()
        {
        }

        /// <summary>
        /// Turns an (api, origin) pair of strings into an object with api and origin keys.
        /// </summary>
        public override JsonObject Invoke(Tuple<string, string> tupledArg)
        {
            string a = tupledArg.Item1;
            string b = tupledArg.Item2;
            return ToJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("api", (JsonNode)JsonValue.Create(a, new Nullable<JsonNodeOptions>())), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("origin", (JsonNode)JsonValue.Create(b, new Nullable<JsonNodeOptions>())), FSharpList<Tuple<string, JsonNode>>.Empty)));
        }

        internal static readonly ApiOriginToJson Instance = new ApiOriginToJson();
    }

    [Serializable]
    internal sealed class ApiOriginTupleToJson : FSharpFunc<Tuple<string, string>, JsonObject>
    {
        [DebuggerNonUserCode]
        internal ApiOriginTupleToJson()
        {
        }

        /// <summary>
        /// Builds the same api/origin object shape as ApiOriginToJson from an (api, origin) tuple.
        /// </summary>
        public override JsonObject Invoke(Tuple<string, string> tupledArg)
        {
            string a = tupledArg.Item1;
            string b = tupledArg.Item2;
            return ToJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("api", (JsonNode)JsonValue.Create(a, new Nullable<JsonNodeOptions>())), FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("origin", (JsonNode)JsonValue.Create(b, new Nullable<JsonNodeOptions>())), FSharpList<Tuple<string, JsonNode>>.Empty)));
        }

        internal static readonly ApiOriginTupleToJson Instance = new ApiOriginTupleToJson();
    }
}
