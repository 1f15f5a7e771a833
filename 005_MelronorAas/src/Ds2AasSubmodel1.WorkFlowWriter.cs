/*
 * Renders a flow node and its works as indented text lines appended to a shared list.
 * WriteFlowNode opens a flow block and handles each declared child by its nodeKind: works go to
 * WriteWorkNode, entries become references, zone mutexes become capacity and member blocks, and
 * causal items become source, operator and target lines. WriteWorkNode hands works that have
 * declared children to AppendNodeLines one level deeper. Each depth level adds two spaces of
 * indent.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class Ds2AasSubmodel1
{
    internal static void WriteWorkNode(Dictionary<string, ModelNode> registry, Dictionary<string, ModelNode> ownerSystem, Dictionary<string, ModelNode> ownerFlow, FSharpFunc<TypedPropVal, string> propStr, List<string> lines, ModelNode graph, ModelNode system, ModelNode flow, int depth, FSharpOption<string> headerNameOpt, FSharpOption<FSharpMap<string, string>> callOverrideOpt)
    {
        var indent = StringModule.Replicate(depth, "  ");
        // An explicit header name, which array works pass, takes the place of the formatted
        // OriginalName.
        var displayName = Operators.DefaultArg(headerNameOpt, formatIdent(getStringField("OriginalName", graph)));
        var header = $"work {displayName}{(getBoolField("InitialFinished", graph) ? " finished" : "")}";
        // A work with no declared children is closed with a semicolon instead of an empty brace
        // block. Its children are rendered one level deeper, with the flow and the optional call
        // override map passed along.
        if (!CollectDeclaredNodes(graph).IsEmpty)
        {
            lines.Add($"{indent}{header} {{");
            AppendNodeLines(registry, ownerSystem, ownerFlow, propStr, lines, graph, system, FSharpOption<ModelNode>.Some(flow), depth + 1, callOverrideOpt);
            lines.Add($"{indent}}}");
        }
        else
            lines.Add($"{indent}{header};");
    }

    internal static void WriteFlowNode(Dictionary<string, ModelNode> registry, Dictionary<string, ModelNode> ownerSystem, Dictionary<string, ModelNode> ownerFlow, FSharpFunc<TypedPropVal, string> propStr, List<string> lines, ModelNode flow, ModelNode system, int depth)
    {
        var indent = StringModule.Replicate(depth, "  ");
        string originPrefix;
        var matchValue = tryGetField("IsOrigin", flow);
        // Only a present boolean true adds the prefix. A missing field, false or a non-boolean
        // value leaves it empty.
        if (matchValue is not null && matchValue.Value is ModelValue.MBool { item: true })
            originPrefix = "origin ";
        else
            originPrefix = "";
        lines.Add($"{indent}{originPrefix}flow {formatIdent(getStringField("OriginalName", flow))} {{");
        // Ordinal set of array base names already written in this flow, so works sharing one
        // ArrayBaseName produce a single header.
        var seenArrayBaseNames = new HashSet<string>(StringComparer.Ordinal);
        foreach (var item in CollectDeclaredNodes(flow))
            switch (item.nodeKind)
            {
                case "Work":
                {
                    var arrayBaseNameOpt = tryGetStringField("ArrayBaseName", item);
                    if (arrayBaseNameOpt is null)
                    {
                        // Singleton work.
                        WriteWorkNode(registry, ownerSystem, ownerFlow, propStr, lines, item, system, flow, depth + 1, null, null);
                        break;
                    }
                    var arrayBaseName = arrayBaseNameOpt.Value;
                    // Add returns false for a name already present, so every later work with that
                    // base name is skipped, calls included.
                    if (!seenArrayBaseNames.Add(arrayBaseName))
                        break; // silent dedupe — duplicate parallel work IR emission
                    var rawDims = getStringField("ArrayDimensions", item);
                    // For example, base name Press with dimensions i:3 gives Press[i:3] after
                    // formatIdent.
                    var headerName = formatIdent(arrayBaseName) + "[" + rawDims + "]";
                    // Build CallOverride map: for each member in this parallel work's call
                    // chain, map the member DS element UID to the qualified rendered name.
                    var overrideMap = MapModule.Empty<string, string>();
                    // A call gets an entry only when its API's owning system has an ArrayBaseName
                    // and the dimensions contain a colon. Other calls keep their default
                    // rendering. The ownerSystem indexer throws if the API's ElementUid is absent.
                    foreach (var memberCall in getNodeListField("Calls", item))
                    {
                        var memberApi = ResolveNode(registry, getRefField("ApiRef", memberCall));
                        var memberSys = ownerSystem[getStringField("ElementUid", memberApi)];
                        var memberArrayBaseNameOpt = tryGetStringField("ArrayBaseName", memberSys);
                        if (memberArrayBaseNameOpt is null)
                            continue;
                        var memberArrayBaseName = memberArrayBaseNameOpt.Value;
                        if (!rawDims.Contains(':'))
                            continue;
                        // The slice variable is the trimmed text before the first colon, so i : 3
                        // gives i and a name such as Robot[i].Pick.
                        var sliceVar = rawDims.Split(':', 2, StringSplitOptions.None)[0].Trim();
                        var qualifiedName = formatIdent(memberArrayBaseName) + "[" + sliceVar + "]." + formatIdent(getStringField("OriginalName", memberApi));
                        var memberDsUid = getStringField("ElementUid", memberCall);
                        overrideMap = overrideMap.Add(memberDsUid, qualifiedName);
                    }
                    WriteWorkNode(registry, ownerSystem, ownerFlow, propStr, lines, item, system, flow, depth + 1, FSharpOption<string>.Some(headerName), FSharpOption<FSharpMap<string, string>>.Some(overrideMap));
                    break;
                }
                case "Entry":
                {
                    var core = ResolveNode(registry, getRefField("WorkRef", item));
                    // The entry is written as a reference to the work it points to, resolved
                    // against the current system and flow, one indent level inside the flow.
                    lines.Add($"{indent}  {FormatReference(ownerSystem, ownerFlow, core, FSharpOption<ModelNode>.Some(system), FSharpOption<ModelNode>.Some(flow))};");
                    break;
                }
                case "ZoneMutex":
                {
                    var name = formatIdent(getStringField("OriginalName", item));
                    var capacity = getIntField("Capacity", item);
                    // Member references are mapped in list order and joined with a comma and
                    // space.
                    var members = ListModule.Map(new MemberNameMapper(registry, ownerSystem, ownerFlow, flow, system), getRefListField("Members", item));
                    var membersStr = String.Join<string>(", ", members);
                    lines.Add($"{indent}  zone_mutex {name} {{");
                    lines.Add($"{indent}    capacity = {capacity};");
                    lines.Add($"{indent}    members = [{membersStr}];");
                    lines.Add($"{indent}  }}");
                    break;
                }
                case "Causal":
                {
                    // Sources and targets are each joined as endpoint lists in this flow's
                    // context. The operator string is written exactly as stored.
                    var sources = JoinEndpointList(registry, ownerSystem, ownerFlow, getNodeListField("Sources", item), system, FSharpOption<ModelNode>.Some(flow), null);
                    var targets = JoinEndpointList(registry, ownerSystem, ownerFlow, getNodeListField("Targets", item), system, FSharpOption<ModelNode>.Some(flow), null);
                    lines.Add($"{indent}  {sources} {getStringField("Operator", item)} {targets};");
                    break;
                }
            }
        // Children with any other nodeKind produce no output before the flow's closing brace.
        lines.Add($"{indent}}}");
    }
}
