using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class PlcProgram
{
    /// <summary>
    /// Compiles DS2 source to the typed PLC program and returns it as one JSON result: "status"
    /// ("OK" or "ERROR"), "st" and "plcopen" (each with "text" and "sha256"), "programHash",
    /// "sourceMapSha256", "networks", "sourceMap" and "diagnostics". A failure of any stage gives
    /// status "ERROR" with the failure as the only diagnostic.
    /// </summary>
    public static JsonObject compile(string source, int period) => compileChecked(source, period, false);

    /// <summary>
    /// As compile, but a PLC address collision in the source fails the compile, as it fails the
    /// st and xml exports.
    /// </summary>
    public static JsonObject compileForArtifactExport(string source, int period) => compileChecked(source, period, true);

    internal static JsonObject compileChecked(string source, int period, bool rejectAddressCollisions)
    {
        try
        {
            SharedPlcCompilation c = getOrComputeSharedCompilation(source, period);
            if (rejectAddressCollisions)
            {
                FSharpResult<Unit, FSharpList<Tuple<string, string, string, string>>> collisions = validateAddressCollisions(FSharpOption<SdfDocument>.Some(c.sdf2), c.projectedIr);
                if (collisions.IsError && collisions.ErrorValue.TailOrNull != null)
                {
                    Tuple<string, string, string, string> collision = collisions.ErrorValue.HeadOrDefault;
                    throw new AddressCollisionException("st", collision.Item1, collision.Item2, collision.Item3, collision.Item4);
                }
            }
            Program program = c.program2;
            var rungOwnerMap = new Dictionary<int, FSharpOption<IrWork>>();
            foreach (TypedPlcIr.PlcRungSpec r in c.bundle.Rungs)
            {
                rungOwnerMap[r.index] = r.ownerWorkOpt;
            }
            var channelsBySymbol = new Dictionary<string, IoChannelBindingV2>(StringComparer.Ordinal);
            foreach (IoChannelBindingV2 ch in c.bundle.IoPlan.Channels)
            {
                channelsBySymbol[ch.PlcSymbol] = ch;
            }
            FSharpFunc<Instruction, FSharpOption<IrWork>> owner = new InstructionWorkLookup(rungOwnerMap);
            FSharpFunc<Instruction, Tuple<string, string, string, string>> rungMeta = new InstructionSymbolResolver(rungOwnerMap, channelsBySymbol);
            var ranges = new Dictionary<string, JsonNode>(StringComparer.Ordinal);

            FSharpRef<int> budget = new FSharpRef<int>(0);
            var graphs = new List<Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>>>();
            var networks = new List<JsonObject>();
            var sourceMap = new List<JsonObject>();
            foreach (Instruction instruction in program.InstructionList)
            {
                graphs.Add(BuildInstructionGraph("XML_OBJECT_BUDGET", 4194304L, budget, instruction).Item1);
                bounded("XML_OBJECT_BUDGET", 4194304L, budget.contents, "PLC XML exceeds 4,194,304 executable graphic objects");
                networks.Add(ToLadderNodeJson(owner, c.spans2, instruction));
                sourceMap.Add(ToNetworkRungJson(owner, rungMeta, ranges, c.spans2, instruction, FSharpList<int>.Empty));
            }
            string xml = emitXml(program, ListModule.OfSeq(graphs));
            bounded("XML_BYTES_BUDGET", 536870912L, Encoding.UTF8.GetByteCount(xml), "PLC XML exceeds 512 MiB");
            string xmlSha256 = "sha256:" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(xml))).ToLowerInvariant();

            JsonObject result = JsonObjectFromFields(ListModule.OfArray(new[]
            {
                Tuple.Create<string, JsonNode>("status", ToJsonNode("OK")),
                Tuple.Create<string, JsonNode>("programName", ToJsonNode(program.ProgramName)),
                Tuple.Create<string, JsonNode>("period", ToJsonNode(period)),
                Tuple.Create<string, JsonNode>("sourceHash", ToJsonNode("sha256:" + c.sourceHash2)),
                Tuple.Create<string, JsonNode>("programHash", ToJsonNode(c.stSha256)),
                Tuple.Create<string, JsonNode>("st", JsonObjectFromFields(ListModule.OfArray(new[]
                {
                    Tuple.Create<string, JsonNode>("text", ToJsonNode(c.stText)),
                    Tuple.Create<string, JsonNode>("sha256", ToJsonNode(c.stSha256)),
                }))),
                Tuple.Create<string, JsonNode>("plcopen", JsonObjectFromFields(ListModule.OfArray(new[]
                {
                    Tuple.Create<string, JsonNode>("text", ToJsonNode(xml)),
                    Tuple.Create<string, JsonNode>("sha256", ToJsonNode(xmlSha256)),
                }))),
                Tuple.Create<string, JsonNode>("sourceMapSha256", ToJsonNode(c.sourceMapSha256)),
                Tuple.Create<string, JsonNode>("networks", JsonArrayFrom(ListModule.OfSeq(networks))),
                Tuple.Create<string, JsonNode>("sourceMap", JsonArrayFrom(ListModule.OfSeq(sourceMap))),
                Tuple.Create<string, JsonNode>("diagnostics", new JsonArray()),
            }));
            return result;
        }
        catch (Exception error)
        {
            return JsonObjectFromFields(ListModule.OfArray(new[]
            {
                Tuple.Create<string, JsonNode>("status", ToJsonNode("ERROR")),
                Tuple.Create<string, JsonNode>("period", ToJsonNode(period)),
                Tuple.Create<string, JsonNode>("diagnostics", new JsonArray(indexedDiagnostic(error))),
            }));
        }
    }
}
