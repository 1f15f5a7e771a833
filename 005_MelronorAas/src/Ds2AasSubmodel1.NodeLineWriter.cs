/*
 * Writes the statement body of a model node as DS2 source text, appending one line per statement
 * to a shared list and indenting two spaces per depth level. AppendNodeLines walks the node's
 * declared children in order and switches on each child's nodeKind to write the matching
 * statement. A call that has its own body recurses one level deeper, and each nested level gets no
 * call-override map. Causal links keep state across loop iterations, so one link can extend the
 * line written by the link before it. Kinds the switch does not list write nothing.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class Ds2AasSubmodel1
{
    /// <summary>
    /// Appends w's body to lines. Expressions and references are formatted relative to s, and calls
    /// also use the flow in fOpt. A written Call reads fOpt.Value, so fOpt must hold a flow
    /// whenever w contains a call that is not skipped. callOverrideOpt maps a call's ElementUid to
    /// reference text that replaces the formatted one.
    /// </summary>
    internal static void AppendNodeLines(Dictionary<string, ModelNode> registry, Dictionary<string, ModelNode> ownerSystem, Dictionary<string, ModelNode> ownerFlow, FSharpFunc<TypedPropVal, string> propStr, List<string> lines, ModelNode w, ModelNode s, FSharpOption<ModelNode> fOpt, int depth, FSharpOption<FSharpMap<string, string>> callOverrideOpt)
    {
        // Two spaces per level; depth 2 gives four spaces, and depth 0 gives an empty prefix.
        string indent = StringModule.Replicate(depth, "  ");
        // DS2 reads each name in a call chain as a call of its own, so a call that a chain of this
        // body names is written by that chain alone.
        FSharpList<ModelNode> declared = CollectDeclaredNodes(w);
        // Holds the CallRef of every source and target endpoint of every CallCausal in this body.
        // The Call case compares each call's ElementUid against this set.
        var chained = new HashSet<string>();
        foreach (ModelNode c in declared)
            if (c.nodeKind == "CallCausal")
                foreach (ModelNode e in ListModule.Append(getNodeListField("Sources", c), getNodeListField("Targets", c))) chained.Add(getRefField("CallRef", e));
        // Index in lines of the causal line written most recently, or -1 if none has been written
        // yet.
        int lastCausalLine = -1;
        // Target text of that causal line, compared with the next link's sources.
        string lastTargets = null;
        // Walks the F# list in declaration order, stopping at the empty list, whose TailOrNull is
        // null.
        for (FSharpList<ModelNode> tail = declared; tail.TailOrNull != null; tail = tail.TailOrNull)
        {
            ModelNode node = tail.HeadOrDefault;
            switch (node.nodeKind)
            {
                case "When":
                case "While":
                case "SkipWhen":
                    {
                        string kind = node.nodeKind;
                        string keyword;
                        if (string.Equals(kind, "When"))
                        {
                            keyword = "when";
                        }
                        else if (string.Equals(kind, "While"))
                        {
                            keyword = "while";
                        }
                        else
                        {
                            keyword = "skip when";
                        }
                        // The condition expression is formatted with s as the context node.
                        string expression = FormatExpression(registry, ownerSystem, ownerFlow, getNodeField("Expression", node), FSharpOption<ModelNode>.Some(s));
                        lines.Add($"{indent}{keyword} {expression};");
                        break;
                    }
                case "Interlock":
                    {
                        FSharpOption<string> messageOpt = tryGetStringField("Message", node);
                        // The message is optional; when present it is escaped and placed after a
                        // leading space, and otherwise nothing follows the expression.
                        string message = (messageOpt == null) ? "" : (" " + jsonEscapeString(messageOpt.Value));
                        string expression = FormatExpression(registry, ownerSystem, ownerFlow, getNodeField("Expression", node), FSharpOption<ModelNode>.Some(s));
                        lines.Add($"{indent}interlock {expression}{message};");
                        break;
                    }
                case "DurationStatement":
                    {
                        ModelNode duration = getNodeField("Duration", node);
                        // Magnitude and unit are joined with no space between them, so Magnitude
                        // "5" and Unit "s" give "duration 5s;".
                        lines.Add($"{indent}duration {getStringField("Magnitude", duration) + getStringField("Unit", duration)};");
                        break;
                    }
                case "TokenAssignment":
                    {
                        string fieldName = formatIdent(getStringField("FieldName", node));
                        string expression = FormatExpression(registry, ownerSystem, ownerFlow, getNodeField("Expression", node), FSharpOption<ModelNode>.Some(s));
                        lines.Add($"{indent}token.{fieldName} = {expression};");
                        break;
                    }
                case "Contact":
                    {
                        lines.Add($"{indent}contact {getStringField("Mode", node)};");
                        break;
                    }
                case "Action":
                case "Sensing":
                    {
                        // Duration is optional, and only a node value is written; any other value
                        // kind leaves the suffix empty.
                        FSharpOption<ModelValue> durationOpt = tryGetField("Duration", node);
                        string durationText;
                        if (durationOpt != null && durationOpt.Value is ModelValue.MNode mNode)
                        {
                            ModelNode duration = mNode.item;
                            durationText = " " + getStringField("Magnitude", duration) + getStringField("Unit", duration);
                        }
                        else
                        {
                            durationText = "";
                        }
                        // The keyword is the kind lowercased, "action" or "sensing", followed by
                        // the mode and the optional duration.
                        lines.Add($"{indent}{node.nodeKind.ToLowerInvariant()} {getStringField("Mode", node)}{durationText};");
                        break;
                    }
                case "Output":
                    {
                        FSharpOption<string> addressOpt = tryGetStringField("Address", node);
                        // An address, when present, is escaped and written as " at " plus the
                        // escaped text.
                        string address = (addressOpt == null) ? "" : (" at " + jsonEscapeString(addressOpt.Value));
                        string expression = FormatExpression(registry, ownerSystem, ownerFlow, getNodeField("Expression", node), FSharpOption<ModelNode>.Some(s));
                        string text = $"output {getStringField("DataType", node)}{address} = {expression}";
                        // Release and safe values are appended in this fixed order, and each is
                        // written only when it is a typed property value.
                        FSharpOption<ModelValue> releaseOpt = tryGetField("Release", node);
                        if (releaseOpt != null && releaseOpt.Value is ModelValue.MTypedProp releaseProp)
                        {
                            text = text + " release " + FormatTypedValue(releaseProp.item);
                        }
                        FSharpOption<ModelValue> safeOpt = tryGetField("Safe", node);
                        if (safeOpt != null && safeOpt.Value is ModelValue.MTypedProp safeProp)
                        {
                            text = text + " safe " + FormatTypedValue(safeProp.item);
                        }
                        lines.Add($"{indent}{text};");
                        break;
                    }
                case "Input":
                    {
                        FSharpOption<string> addressOpt = tryGetStringField("Address", node);
                        string address = (addressOpt == null) ? "" : (" at " + jsonEscapeString(addressOpt.Value));
                        string text = $"input {getStringField("DataType", node)}{address}";
                        // The comparison kind picks one of three suffixes. Each kind throws if its
                        // required value is missing, and any other kind throws as well.
                        string comparisonKind = getStringField("ComparisonKind", node);
                        if (string.Equals(comparisonKind, "Compare"))
                        {
                            string op = getStringField("Operator", node);
                            FSharpOption<ModelValue> valueOpt = tryGetField("Value", node);
                            TypedPropVal propVal;
                            if (valueOpt != null && valueOpt.Value is ModelValue.MTypedProp mTypedProp)
                            {
                                propVal = mTypedProp.item;
                            }
                            else
                            {
                                throw new Exception("Missing Input Value");
                            }
                            text = text + $" {op} {FormatTypedValue(propVal)}";
                        }
                        else if (string.Equals(comparisonKind, "Range"))
                        {
                            FSharpOption<ModelValue> boundsOpt = tryGetField("Bounds", node);
                            RangeVal boundsVal;
                            if (boundsOpt != null && boundsOpt.Value is ModelValue.MRange mRange)
                            {
                                boundsVal = mRange.item;
                            }
                            else
                            {
                                throw new Exception("Missing Input Bounds");
                            }
                            // A bound with no literal is written as "0", so a missing min and a
                            // max of "10" give " in [0, 10]".
                            text = text + $" in [{Operators.DefaultArg(boundsVal.MinLiteral, "0")}, {Operators.DefaultArg(boundsVal.MaxLiteral, "0")}]";
                        }
                        else if (string.Equals(comparisonKind, "Set"))
                        {
                            FSharpOption<ModelValue> valuesOpt = tryGetField("Values", node);
                            PropListVal propListVal;
                            if (valuesOpt != null && valuesOpt.Value is ModelValue.MPropList mPropList)
                            {
                                propListVal = mPropList.item;
                            }
                            else
                            {
                                throw new Exception("Missing Input Values");
                            }
                            // Each item is formatted through propStr, and the results are joined
                            // with ", " inside braces, for example " in {a, b}".
                            FSharpList<string> values = ListModule.Map(propStr, propListVal.ItemList);
                            string joined = StringModule.Concat(", ", values);
                            text = text + $" in {{{joined}}}";
                        }
                        else
                        {
                            throw new Exception($"Unsupported ComparisonKind: {comparisonKind}");
                        }
                        lines.Add($"{indent}{text};");
                        break;
                    }
                case "Call":
                    {
                        string elementUid = getStringField("ElementUid", node);
                        // Skips a call that a chain in this body already names. A call with its
                        // own body or a reuse-completed flag is still written, because the chain
                        // cannot carry that text.
                        if (chained.Contains(elementUid) && CollectDeclaredNodes(node).IsEmpty && !getBoolField("ReuseCompleted", node)) break;
                        ModelNode flow = fOpt.Value;
                        // The override is looked up by ElementUid. If there is no map or no entry,
                        // the reference is formatted from the resolved ApiRef node.
                        FSharpOption<string> overrideOpt = (callOverrideOpt != null)
                            ? MapModule.TryFind(elementUid, callOverrideOpt.Value)
                            : null;
                        string reference = (overrideOpt != null)
                            ? overrideOpt.Value
                            : FormatReference(ownerSystem, ownerFlow, ResolveNode(registry, getRefField("ApiRef", node)), FSharpOption<ModelNode>.Some(s), FSharpOption<ModelNode>.Some(flow));
                        string reuse = getBoolField("ReuseCompleted", node) ? " reuse completed" : "";
                        string text = reference + reuse;
                        // An empty declared list has a null TailOrNull, so the call becomes a
                        // single line; otherwise it opens a brace block holding its own body.
                        if (CollectDeclaredNodes(node).TailOrNull == null)
                        {
                            lines.Add($"{indent}{text};");
                        }
                        else
                        {
                            lines.Add($"{indent}{text} {{");
                            // Recurses with null overrides, so calls nested inside this block
                            // always format their references from ApiRef.
                            AppendNodeLines(registry, ownerSystem, ownerFlow, propStr, lines, node, s, fOpt, depth + 1, null);
                            lines.Add($"{indent}}}");
                        }
                        break;
                    }
                case "CallCausal":
                    {
                        // Endpoints get the same override map as calls, so an overridden call
                        // reads the same in a chain as it does alone.
                        string sources = JoinEndpointList(registry, ownerSystem, ownerFlow, getNodeListField("Sources", node), s, fOpt, callOverrideOpt);
                        string targets = JoinEndpointList(registry, ownerSystem, ownerFlow, getNodeListField("Targets", node), s, fOpt, callOverrideOpt);
                        // A link whose sources are the targets of the link just written continues
                        // that chain, so the calls they share are not named twice.
                        if (lastCausalLine == lines.Count - 1 && sources == lastTargets)
                            lines[lastCausalLine] = lines[lastCausalLine].TrimEnd(';') + $" {getStringField("Operator", node)} {targets};";
                        else
                            lines.Add($"{indent}{sources} {getStringField("Operator", node)} {targets};");
                        // After a merge this still points at the same line, so a third link can
                        // extend it too. For example, "A op B;" followed by a link from B to C
                        // becomes "A op B op C;". The lines.Count - 1 check above merges only when
                        // no other line was added in between.
                        lastCausalLine = lines.Count - 1;
                        lastTargets = targets;
                        break;
                    }
                // Any other node kind writes no line and leaves the causal state unchanged.
                default:
                    break;
            }
        }
    }
}
