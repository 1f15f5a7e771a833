// HostSerializers helpers that its builders call and no file held (002-state).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostSerializers
    {
        /// <summary>The error a static-validation reply leads with: the first grammar error, else the first error.</summary>
        internal static Diagnostic primaryError(FSharpList<Diagnostic> errors)
        {
            var grammar = ListModule.TryFind(GrammarDiagnosticFilter.Instance, errors);
            return grammar != null ? grammar.Value : ListModule.Head(errors);
        }

        /// <summary>
        /// The revision of an enriched document: "rev-" and the first 8 hex digits of the SHA-256
        /// of the payload without its model_revision key (the same form as the host revision).
        /// </summary>
        internal static string computeCanonicalModelRevision(JsonObject payload)
        {
            var copy = (JsonObject)payload.DeepClone();
            copy.Remove("model_revision");
            return "rev-" + computeSha256Hex(copy.ToJsonString()).Substring("sha256:".Length, 8);
        }

        private static readonly JsonSerializerOptions irJsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            ReferenceHandler = ReferenceHandler.IgnoreCycles,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            Converters = { new UnionCaseConverter() },
        };

        /// <summary>Writes an F# union value (System.Text.Json has none): a field-less case as its name, else { case, fields }.</summary>
        private sealed class UnionCaseConverter : JsonConverterFactory
        {
            public override bool CanConvert(Type t) => Microsoft.FSharp.Reflection.FSharpType.IsUnion(t, null)
                && !(t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(FSharpOption<>) || t.GetGenericTypeDefinition() == typeof(FSharpList<>) || t.GetGenericTypeDefinition() == typeof(FSharpValueOption<>)));
            public override JsonConverter CreateConverter(Type t, JsonSerializerOptions o) => (JsonConverter)Activator.CreateInstance(typeof(Conv<>).MakeGenericType(t));
            private sealed class Conv<T> : JsonConverter<T>
            {
                public override T Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) => throw new NotSupportedException();
                public override void Write(Utf8JsonWriter w, T value, JsonSerializerOptions o)
                {
                    var fields = Microsoft.FSharp.Reflection.FSharpValue.GetUnionFields(value, typeof(T), null);
                    if (fields.Item2.Length == 0) { w.WriteStringValue(fields.Item1.Name); return; }
                    w.WriteStartObject();
                    w.WriteString("case", fields.Item1.Name);
                    w.WritePropertyName("fields");
                    JsonSerializer.Serialize(w, fields.Item2, o);
                    w.WriteEndObject();
                }
            }
        }

        /// <summary>The compiled model's lists as JSON (camelCase names): works, edges, mutexes, zoneMutexes, ioBindingPlan.</summary>
        internal static JsonObject irToJsonNode(ControlProjectIr ir) => new JsonObject
        {
            ["projectName"] = JsonValue.Create(ir.ProjectName),
            ["projectUid"] = JsonValue.Create(ir.ProjectUid),
            ["scanPeriodMs"] = JsonValue.Create(ir.ScanPeriodMs),
            ["works"] = JsonSerializer.SerializeToNode(ir.Works, irJsonOptions),
            ["edges"] = JsonSerializer.SerializeToNode(ir.Edges, irJsonOptions),
            ["mutexes"] = JsonSerializer.SerializeToNode(ir.Mutexes, irJsonOptions),
            ["zoneMutexes"] = JsonSerializer.SerializeToNode(ir.ZoneMutexes, irJsonOptions),
            ["ioBindingPlan"] = JsonSerializer.SerializeToNode(ir.IoBindingPlan, irJsonOptions),
        };

        /// <summary>
        /// One entry per example of the map, by key: id (the key), name (its file name) and
        /// language version, with the source text when includeSource is set. An example id keeps
        /// only the example whose key or file name equals it.
        /// </summary>
        public static JsonArray buildExampleDetailsArray(Dictionary<string, string> examplesMap, bool includeSource, FSharpOption<string> exampleIdOpt)
        {
            var arr = new JsonArray();
            foreach (var kv in examplesMap.OrderBy(kv => kv.Key, StringComparer.Ordinal))
            {
                string name = Path.GetFileName(kv.Key);
                if (exampleIdOpt != null && kv.Key != exampleIdOpt.Value && name != exampleIdOpt.Value)
                {
                    continue;
                }
                var entry = new JsonObject();
                entry["id"] = kv.Key;
                entry["name"] = name;
                entry["languageVersion"] = HostStateModule.languageVersionOfDslSource(kv.Value);
                if (includeSource)
                {
                    entry["source"] = kv.Value;
                }
                arr.Add(entry);
            }
            return arr;
        }
    }
}
