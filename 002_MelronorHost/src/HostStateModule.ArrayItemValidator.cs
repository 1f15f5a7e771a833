/*
 * Checks one JSON array element at a time against the item type declared in a schema, returning an
 * F# Result that is Ok unit on success or Error with a message naming the argument, element index
 * and operation. The per-element closure rejects null first, then switches on the expected type
 * string. For nested integer arrays and for object properties it hands the work to other closures
 * and keeps only the first error found through Seq.tryPick. ErrorMessageSelector turns a Result
 * into an optional error message, and StrictIntegerEntryCheck applies the strict integer test to
 * key/value entries.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        internal sealed partial class ArrayItemValidator : OptimizedClosures.FSharpFunc<int, JsonNode, FSharpResult<Unit, string>>
        {
            /// <summary>
            /// The index only feeds the error text: with argName "tags" and idx 3, a failure reads
            /// "Element 'tags[3]' ...".
            /// </summary>
            public override FSharpResult<Unit, string> Invoke(int idx, JsonNode elem)
            {
                // This runs before the switch, so null is refused for every expected type,
                // including unrecognised ones that would otherwise reach the accepting default
                // branch.
                if (elem == null)
                {
                    return FSharpResult<Unit, string>.NewError(
                        $"Element '{argName}[{idx}]' for '{opName}' must have JSON type '{expectedItemType}' (null is not allowed).");
                }

                switch (expectedItemType)
                {
                    case "string":
                        if (elem.GetValueKind() == JsonValueKind.String)
                        {
                            return FSharpResult<Unit, string>.NewOk(null);
                        }
                        return FSharpResult<Unit, string>.NewError(
                            $"Element '{argName}[{idx}]' for '{opName}' must have JSON type 'string'.");

                    case "integer":
                        // Checking the value kind is not enough here, since any number kind would
                        // match; the decision is handed to isStrictJsonInteger on @this.
                        if (@this.isStrictJsonInteger(elem))
                        {
                            return FSharpResult<Unit, string>.NewOk(null);
                        }
                        return FSharpResult<Unit, string>.NewError(
                            $"Element '{argName}[{idx}]' for '{opName}' must have strict JSON type 'integer'.");

                    case "number":
                        if (elem.GetValueKind() == JsonValueKind.Number)
                        {
                            return FSharpResult<Unit, string>.NewOk(null);
                        }
                        return FSharpResult<Unit, string>.NewError(
                            $"Element '{argName}[{idx}]' for '{opName}' must have JSON type 'number'.");

                    case "boolean":
                        // JSON booleans have two separate value kinds, True and False, so both
                        // must be accepted.
                        JsonValueKind kind = elem.GetValueKind();
                        if (kind == JsonValueKind.True || kind == JsonValueKind.False)
                        {
                            return FSharpResult<Unit, string>.NewOk(null);
                        }
                        return FSharpResult<Unit, string>.NewError(
                            $"Element '{argName}[{idx}]' for '{opName}' must have JSON type 'boolean'.");

                    case "array":
                        if (elem is JsonArray nestedArray)
                        {
                            string nestedItemType = null;
                            // The nested type comes from itemSchema's "items" object and its
                            // "type" value. If either is missing, or GetValue throws because the
                            // value is not a string, nestedItemType stays null.
                            if (itemSchema["items"] is JsonObject nestedSchema && nestedSchema["type"] is JsonValue typeValue)
                            {
                                try
                                {
                                    nestedItemType = typeValue.GetValue<string>();
                                }
                                catch (Exception)
                                {
                                    nestedItemType = null;
                                }
                            }

                            // Only a nested "integer" type is checked element by element; any
                            // other nested type, or none, accepts the array once it is a
                            // JsonArray.
                            if (nestedItemType == "integer")
                            {
                                // MapIndexed pairs each nested element with its position, and
                                // TryPick stops at the first Some, so only the first bad nested
                                // element is reported. The outer idx is passed along for the
                                // message.
                                FSharpOption<string> firstError = SeqModule.TryPick<FSharpResult<Unit, string>, string>(
                                    ErrorOptionMapper.Instance,
                                    SeqModule.MapIndexed<JsonNode, FSharpResult<Unit, string>>(
                                        new CheckStrictIntegerElement(@this, opName, argName, idx),
                                        nestedArray));
                                // An F# None option is null at runtime, so a non-null result means
                                // an error was found.
                                if (firstError != null)
                                {
                                    return FSharpResult<Unit, string>.NewError(firstError.Value);
                                }
                                return FSharpResult<Unit, string>.NewOk(null);
                            }

                            return FSharpResult<Unit, string>.NewOk(null);
                        }
                        return FSharpResult<Unit, string>.NewError(
                            $"Element '{argName}[{idx}]' for '{opName}' must have JSON type 'array'.");

                    case "object":
                        if (elem is JsonObject elemObject)
                        {
                            // Without a "properties" object in the item schema, any JSON object is
                            // accepted.
                            if (itemSchema["properties"] is JsonObject propertiesObj)
                            {
                                // Walks the schema's property entries and checks each one against
                                // elemObject; the first error message wins.
                                FSharpOption<string> firstError = SeqModule.TryPick<KeyValuePair<string, JsonNode>, string>(
                                    new CheckStringPropertyType(opName, argName, idx, elemObject),
                                    propertiesObj);
                                if (firstError != null)
                                {
                                    return FSharpResult<Unit, string>.NewError(firstError.Value);
                                }
                                return FSharpResult<Unit, string>.NewOk(null);
                            }

                            return FSharpResult<Unit, string>.NewOk(null);
                        }
                        return FSharpResult<Unit, string>.NewError(
                            $"Element '{argName}[{idx}]' for '{opName}' must have JSON type 'object'.");

                    // Unrecognised type names, and a null expectedItemType, accept any non-null
                    // element.
                    default:
                        return FSharpResult<Unit, string>.NewOk(null);
                }
            }
        }

        /// <summary>
        /// Maps Error to Some message and Ok to None (null), which is the shape TryPick needs as a
        /// chooser. It holds no state, so the single Instance can be shared.
        /// </summary>
        internal sealed class ErrorMessageSelector : FSharpFunc<FSharpResult<Unit, string>, FSharpOption<string>>
        {
            internal static readonly ErrorMessageSelector Instance = new ErrorMessageSelector();

            internal ErrorMessageSelector()
            {
            }

            public override FSharpOption<string> Invoke(FSharpResult<Unit, string> result)
            {
                if (result.IsError)
                {
                    return FSharpOption<string>.Some(result.ErrorValue);
                }
                return null;
            }
        }

        /// <summary>
        /// Checks one key/value entry for strict integer type. Null values are skipped and pass.
        /// Other values must pass isStrictJsonInteger, and a failure is reported with the dotted
        /// path, e.g. argName "limits" and key "max" give 'limits.max'.
        /// </summary>
        internal sealed class StrictIntegerEntryCheck : FSharpFunc<KeyValuePair<string, JsonNode>, FSharpOption<string>>
        {
            public HostState @this;
            public string opName;
            public string argName;

            public override FSharpOption<string> Invoke(KeyValuePair<string, JsonNode> kv)
            {
                if (kv.Value != null && !@this.isStrictJsonInteger(kv.Value))
                {
                    return FSharpOption<string>.Some(
                        $"Entry '{argName}.{kv.Key}' for '{opName}' must have strict JSON type 'integer'.");
                }
                return null;
            }
        }
    }
}
