/*
 * Turns a compiled program's canonical manifest text into a mutable JSON object, then adds the
 * program's stored SHA-256 digest as one more property.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Ir;

public static partial class SilsIrCompiler
{
    public static JsonObject manifestToJson(SilsProgram program)
    {
        validateCompiled(program);
        var obj = JsonNode.Parse(program.ManifestCanonicalJson)!.AsObject();
        // Only the parsed object gets this property; the canonical string stays unchanged, and any
        // existing key of this name is overwritten.
        obj["manifestSha256"] = JsonSerializer.SerializeToNode(program.ManifestSha256);
        return obj;
    }
}
