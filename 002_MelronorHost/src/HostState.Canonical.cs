// HostState.canonicalizeJsonNode: the canonical form the payload hashes use; its entry
// closures (SkipKeyFilter, KeyOfEntry, SortedObjectEntryWriter) stand in HostStateModule.43 (002-state).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        public partial class HostState
        {
            /// <summary>
            /// Objects lose the skipped top-level keys and get their keys in ordinal order, arrays
            /// keep their order, values are copied; null stays null.
            /// </summary>
            internal JsonNode canonicalizeJsonNode(JsonNode node, FSharpSet<string> skipKeys)
            {
                switch (node)
                {
                    case JsonObject obj:
                        var writer = new SortedObjectEntryWriter { @this = this, sortedObj = new JsonObject() };
                        var skip = new SkipKeyFilter(skipKeys);
                        foreach (var kv in obj.Where(skip.Invoke).OrderBy(KeyOfEntry.Instance.Invoke, StringComparer.Ordinal))
                        {
                            writer.Invoke(kv);
                        }
                        return writer.sortedObj;
                    case JsonArray arr:
                        var outArr = new JsonArray();
                        foreach (var item in arr)
                        {
                            outArr.Add(canonicalizeJsonNode(item, SetModule.Empty<string>()));
                        }
                        return outArr;
                    case null:
                        return null;
                    default:
                        return node.DeepClone();
                }
            }
        }
    }
}
