/*
 * Maps SOP coverage rows to JSON objects holding their kind, item and mappedSteps values, wrapped
 * as F# function objects so F# list and pipeline code can call them; each mapper is reached
 * through one static Instance.
 */
using System;
using Melronor.Codegen;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System.Text.Json.Nodes;

namespace Melronor.Export.CadTwinMedia
{
    public static partial class AssemblySopEmitter
    {
        [Serializable]
        internal sealed partial class OriginSequenceJsonMapper : FSharpFunc<string, JsonNode>
        {
            internal static readonly OriginSequenceJsonMapper Instance = new OriginSequenceJsonMapper();
        }

        [Serializable]
        internal sealed class CoverageJsonMapper : FSharpFunc<SopCoverageRow, JsonNode>
        {
            /// <summary>
            /// A single shared instance with no state, which callers pass instead of constructing
            /// new mappers.
            /// </summary>
            internal static readonly CoverageJsonMapper Instance = new CoverageJsonMapper();

            internal CoverageJsonMapper()
            {
            }

            public override JsonNode Invoke(SopCoverageRow row)
            {
                // The F# list keeps the array's order: kind, then item, then mappedSteps.
                var fields = ListModule.OfArray(new[]
                {
                    Tuple.Create<string, JsonNode>("kind", JsonValue.Create(row.kind)),
                    Tuple.Create<string, JsonNode>("item", JsonValue.Create(row.item)),
                    Tuple.Create<string, JsonNode>("mappedSteps", JsonValue.Create(row.mappedSteps)),
                });
                return EngineeringCommon.CreateJsonObject(fields);
            }
        }
    }
}
