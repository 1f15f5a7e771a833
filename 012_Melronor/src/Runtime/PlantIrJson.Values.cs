using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    public static partial class PlantIrJson
    {
        /// <summary>
        /// A JSON object with one member per map entry, written by the given converter, in key
        /// order.
        /// </summary>
        internal static JsonObject objectMap<T>(FSharpFunc<T, JsonObject> convert, FSharpMap<string, T> values)
        {
            var value = new JsonObject();
            foreach (var pair in values)
                value[pair.Key] = convert.Invoke(pair.Value);
            return value;
        }

        /// <summary>
        /// Reads a typed scalar object {"type": "bool"|"int32"|"float32", "value": ...}, the form
        /// valueToJson writes; any other type, a mistyped value or a nonfinite float32 is refused.
        /// </summary>
        internal static PlantValue scalarFromNode(JsonObject scalarObject, Unit unitVar)
        {
            fields("Typed scalar", ListModule.OfArray(new[] { "type", "value" }), scalarObject);
            string type = text("Typed scalar type", scalarObject["type"]);
            if (scalarObject["value"] is JsonValue raw)
            {
                if (type == "bool" && raw.TryGetValue(out bool flag))
                    return PlantValue.NewPlantBool(flag);
                if (type == "int32" && raw.TryGetValue(out int integer))
                    return PlantValue.NewPlantInt32(integer);
                if (type == "float32" && raw.TryGetValue(out float real) && float.IsFinite(real))
                    return PlantValue.NewPlantFloat32(real);
            }
            return invalid<PlantValue>("Typed scalar " + type + " has an invalid value");
        }
    }
}
