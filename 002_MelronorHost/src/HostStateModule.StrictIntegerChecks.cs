/*
 * Provides F# closure objects that check the elements of a JSON argument for a named operation and
 * report each failure as a message naming the offending path. The per-element checks return either
 * a Result or an option. ErrorOptionMapper turns a Result into an option holding only the error
 * text, so results of both kinds can be gathered as optional messages. Each checking closure
 * captures the operation name, argument name and outer index when it is constructed, and these
 * values make up its messages.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        internal sealed class ErrorOptionMapper : FSharpFunc<FSharpResult<Unit, string>, FSharpOption<string>>
        {
            internal ErrorOptionMapper()
            {
            }

            /// <summary>
            /// Ok maps to None and Error maps to Some of its message, so a caller that keeps only
            /// Some values collects just the failures.
            /// </summary>
            public override FSharpOption<string> Invoke(FSharpResult<Unit, string> result)
            {
                if (result.IsOk)
                {
                    return FSharpOption<string>.None;
                }

                return FSharpOption<string>.Some(result.ErrorValue);
            }

            /// <summary>
            /// A single shared instance is enough because the mapper holds no state.
            /// </summary>
            internal static readonly ErrorOptionMapper Instance = new ErrorOptionMapper();
        }

        internal sealed class CheckStrictIntegerElement : OptimizedClosures.FSharpFunc<int, JsonNode, FSharpResult<Unit, string>>
        {
            public HostState @this;
            public string opName;
            public string argName;
            public int idx;

            internal CheckStrictIntegerElement(HostState @this, string opName, string argName, int idx)
            {
                this.@this = @this;
                this.opName = opName;
                this.argName = argName;
                this.idx = idx;
            }

            /// <summary>
            /// j is the inner index. For example, argName "m", idx 2 and j 0 produce the path
            /// 'm[2][0]'. A null element fails the check rather than passing it.
            /// </summary>
            public override FSharpResult<Unit, string> Invoke(int j, JsonNode innerElem)
            {
                if (innerElem != null && @this.isStrictJsonInteger(innerElem))
                {
                    return FSharpResult<Unit, string>.NewOk(null);
                }

                return FSharpResult<Unit, string>.NewError(
                    $"Element '{argName}[{idx}][{j}]' for '{opName}' must have strict JSON type 'integer'.");
            }
        }

        internal sealed class CheckStringPropertyType : FSharpFunc<KeyValuePair<string, JsonNode>, FSharpOption<string>>
        {
            public string opName;
            public string argName;
            public int idx;
            public JsonObject elemObj;

            internal CheckStringPropertyType(string opName, string argName, int idx, JsonObject elemObj)
            {
                this.opName = opName;
                this.argName = argName;
                this.idx = idx;
                this.elemObj = elemObj;
            }

            public override FSharpOption<string> Invoke(KeyValuePair<string, JsonNode> pkv)
            {
                // Properties that the schema declares but the element lacks, or holds as JSON
                // null, are not checked here.
                if (!elemObj.ContainsKey(pkv.Key) || elemObj[pkv.Key] == null)
                {
                    return FSharpOption<string>.None;
                }

                string schemaType = "";
                if (pkv.Value is JsonObject schema && schema["type"] is JsonValue typeValue)
                {
                    // GetValue<string> throws when the schema's type value is not a string. That
                    // case falls back to an empty type, which skips the check.
                    try
                    {
                        schemaType = typeValue.GetValue<string>();
                    }
                    catch (Exception)
                    {
                        schemaType = "";
                    }
                }

                // Only a schema type of "string" is enforced here; any other declared type passes.
                if (string.Equals(schemaType, "string") && elemObj[pkv.Key].GetValueKind() != JsonValueKind.String)
                {
                    return FSharpOption<string>.Some(
                        $"Property '{argName}[{idx}].{pkv.Key}' for '{opName}' must have JSON type 'string'.");
                }

                return FSharpOption<string>.None;
            }
        }

        [Serializable]
        internal sealed partial class ArrayItemValidator : OptimizedClosures.FSharpFunc<int, JsonNode, FSharpResult<Unit, string>>
        {
            /// <summary>
            /// These fields hold the captured state for item validation: the host state, the names
            /// used in messages, the item schema and the expected item type.
            /// </summary>
            public HostState @this;
            public string opName;
            public string argName;
            public JsonObject itemSchema;
            public string expectedItemType;
        }
    }
}
