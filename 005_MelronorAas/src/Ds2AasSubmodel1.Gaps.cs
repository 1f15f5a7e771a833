using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class Ds2AasSubmodel1
{
    /// <summary>
    /// Renders one zone_mutex member (a Work uid) as its reference text, seen from the flow and
    /// system that hold the zone.
    /// </summary>
    [Serializable]
    internal sealed class MemberNameMapper : FSharpFunc<string, string>
    {
        public Dictionary<string, ModelNode> registry;
        public Dictionary<string, ModelNode> ownerSystem;
        public Dictionary<string, ModelNode> ownerFlow;
        public ModelNode flow;
        public ModelNode system;

        internal MemberNameMapper(Dictionary<string, ModelNode> registry, Dictionary<string, ModelNode> ownerSystem, Dictionary<string, ModelNode> ownerFlow, ModelNode flow, ModelNode system)
        {
            this.registry = registry;
            this.ownerSystem = ownerSystem;
            this.ownerFlow = ownerFlow;
            this.flow = flow;
            this.system = system;
        }

        public override string Invoke(string uid)
        {
            return FormatReference(ownerSystem, ownerFlow, ResolveNode(registry, uid), FSharpOption<ModelNode>.Some(system), FSharpOption<ModelNode>.Some(flow));
        }
    }
    /// <summary>The named property of a JSON object; a missing property or a non-object fails.</summary>
    public static JVal jProp(string key, JVal j)
    {
        FSharpOption<JVal> v = tryJProp(key, j);
        if (v == null)
        {
            throw new InvalidOperationException("Missing JSON property '" + key + "'");
        }
        return v.Value;
    }

    [Serializable]
    internal sealed class FindValueByKey : FSharpFunc<Tuple<string, JVal>, FSharpOption<JVal>>
    {
        public string key;

        internal FindValueByKey(string key)
        {
            this.key = key;
        }

        public override FSharpOption<JVal> Invoke(Tuple<string, JVal> kv) =>
            string.Equals(kv.Item1, key, StringComparison.Ordinal) ? FSharpOption<JVal>.Some(kv.Item2) : null;
    }

    [Serializable]
    internal sealed class MatchesKey : FSharpFunc<Tuple<string, JVal>, bool>
    {
        public string key;

        internal MatchesKey(string key)
        {
            this.key = key;
        }

        public override bool Invoke(Tuple<string, JVal> kv) => string.Equals(kv.Item1, key, StringComparison.Ordinal);
    }

    [Serializable]
    internal sealed class PropertyValueReplacer : FSharpFunc<Tuple<string, JVal>, Tuple<string, JVal>>
    {
        public string key;
        public JVal value;

        internal PropertyValueReplacer(string key, JVal value)
        {
            this.key = key;
            this.value = value;
        }

        public override Tuple<string, JVal> Invoke(Tuple<string, JVal> kv) =>
            string.Equals(kv.Item1, key, StringComparison.Ordinal) ? new Tuple<string, JVal>(kv.Item1, value) : kv;
    }

    [Serializable]
    internal sealed class ArrayDepthMapper : FSharpFunc<JVal, int>
    {
        internal static readonly ArrayDepthMapper Instance = new ArrayDepthMapper();

        public override int Invoke(JVal v) => jsonContainerDepth(v);
    }

    [Serializable]
    internal sealed class EntryDepthSelector : FSharpFunc<Tuple<string, JVal>, int>
    {
        internal static readonly EntryDepthSelector Instance = new EntryDepthSelector();

        public override int Invoke(Tuple<string, JVal> kv) => jsonContainerDepth(kv.Item2);
    }

    /// <summary>
    /// Writes an Expression node back as DS2 guard text: references through FormatReference from
    /// the current system, token fields as token.Field, literals as typed values, and unary and
    /// binary operators with nested binary operands in parentheses.
    /// </summary>
    public static string FormatExpression(Dictionary<string, ModelNode> registry, Dictionary<string, ModelNode> ownerSystem, Dictionary<string, ModelNode> ownerFlow, ModelNode expr, FSharpOption<ModelNode> curSysOpt)
    {
        string kind = getStringField("ExpressionKind", expr);
        switch (kind)
        {
            case "Reference":
                return FormatReference(ownerSystem, ownerFlow, ResolveNode(registry, getRefField("TargetRef", expr)), curSysOpt, null);
            case "TokenReference":
                return "token." + getStringField("FieldName", expr);
            case "Literal":
            {
                FSharpOption<ModelValue> lit = tryGetField("LiteralValue", expr);
                if (lit != null && lit.Value is ModelValue.MTypedProp tp)
                {
                    return FormatTypedValue(tp.item);
                }
                return getStringField("LiteralValue", expr);
            }
            case "Unary":
            {
                string op = getStringField("Operator", expr);
                ModelNode operand = getNodeListField("Operands", expr).Head;
                string inner = new NodeIdResolver(registry, ownerSystem, ownerFlow, curSysOpt).Invoke(operand);
                if (string.Equals(getStringField("ExpressionKind", operand), "Binary"))
                {
                    inner = "(" + inner + ")";
                }
                return op.Length > 0 && char.IsLetter(op[0]) ? op + " " + inner : op + inner;
            }
            case "Binary":
            {
                string op = getStringField("Operator", expr);
                var fmt = new BinaryOperandFormatter(registry, ownerSystem, ownerFlow, curSysOpt);
                FSharpList<string> parts = ListModule.Map<ModelNode, string>(new BinaryOperandText(fmt), getNodeListField("Operands", expr));
                return string.Join(" " + op + " ", parts);
            }
            default:
                throw new InvalidOperationException("Unknown ExpressionKind '" + kind + "'");
        }
    }

    /// <summary>A binary operand, put in parentheses when it is itself a binary expression.</summary>
    [Serializable]
    internal sealed class BinaryOperandText : FSharpFunc<ModelNode, string>
    {
        public FSharpFunc<ModelNode, string> format;

        internal BinaryOperandText(FSharpFunc<ModelNode, string> format)
        {
            this.format = format;
        }

        public override string Invoke(ModelNode x)
        {
            string text = format.Invoke(x);
            return string.Equals(getStringField("ExpressionKind", x), "Binary") ? "(" + text + ")" : text;
        }
    }
    /// <summary>Every node of the model, depth first, the node itself before its fields' nodes.</summary>
    public static IEnumerable<ModelNode> walkModel(ModelNode node)
    {
        return new ModelNodeEnumerator(node, null, null, null, null, 0, null);
    }

    /// <summary>The uid the mapping gives, or the uid itself when the mapping has none.</summary>
    public static string RemapUid(FSharpMap<string, string> mapping, string uid)
    {
        FSharpOption<string> mapped = MapModule.TryFind(uid, mapping);
        return mapped != null ? mapped.Value : uid;
    }

    /// <summary>The node with every ElementUid and reference rewritten through the mapping.</summary>
    public static ModelNode rebindUids(FSharpMap<string, string> mapping, ModelNode node)
    {
        return new ModelNode(node.nodeKind, ListModule.Map(new ModelEntryRebinder(mapping, new UidMappingResolver(mapping)), node.nodeFields));
    }

    /// <summary>The concept name of an element's semanticId; None without one or for an unknown one.</summary>
    public static FSharpOption<string> tryConceptName(JVal element)
    {
        FSharpOption<JVal> sem = tryJProp("semanticId", element);
        return sem == null ? null : tryConceptNameOfSemantic(sem.Value);
    }

    /// <summary>The names of the project's active systems, in ActiveSystems order.</summary>
    public static FSharpList<string> activeSystemNames(ModelNode model)
    {
        var byUid = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (ModelNode sys in getNodeListField("Systems", model))
        {
            byUid[getStringField("ElementUid", sys)] = getStringField("OriginalName", sys);
        }
        var names = new List<string>();
        foreach (string uid in getRefListField("ActiveSystems", model))
        {
            names.Add(byUid.TryGetValue(uid, out string name) ? name : uid);
        }
        return ListModule.OfSeq(names);
    }

    /// <summary>
    /// Reads JSON text into a JVal. Numbers keep their JSON text as a string; JSON null is not a
    /// JVal and fails.
    /// </summary>
    public static JVal parseJVal(string text)
    {
        return JValOfNode(System.Text.Json.Nodes.JsonNode.Parse(text));
    }

    internal static JVal JValOfNode(System.Text.Json.Nodes.JsonNode node)
    {
        switch (node)
        {
            case System.Text.Json.Nodes.JsonObject o:
                var fields = new List<Tuple<string, JVal>>();
                foreach (KeyValuePair<string, System.Text.Json.Nodes.JsonNode> kv in o)
                {
                    fields.Add(Tuple.Create(kv.Key, JValOfNode(kv.Value)));
                }
                return JVal.NewJObj(ListModule.OfSeq(fields));
            case System.Text.Json.Nodes.JsonArray a:
                var items = new List<JVal>();
                foreach (System.Text.Json.Nodes.JsonNode item in a)
                {
                    items.Add(JValOfNode(item));
                }
                return JVal.NewJArr(ListModule.OfSeq(items));
            case System.Text.Json.Nodes.JsonValue v:
                if (v.TryGetValue(out string s)) return JVal.NewJStr(s);
                if (v.TryGetValue(out bool b)) return JVal.NewJBool(b);
                return JVal.NewJStr(v.ToJsonString());
            default:
                throw new InvalidOperationException("JSON null has no JVal form");
        }
    }

    /// <summary>Compact JSON text of a JVal, fields in their stored order.</summary>
    public static string serializeJVal(JVal v)
    {
        return JsonNodeOfJVal(v).ToJsonString();
    }

    internal static System.Text.Json.Nodes.JsonNode JsonNodeOfJVal(JVal v)
    {
        switch (v)
        {
            case JVal.JObj o:
                var obj = new System.Text.Json.Nodes.JsonObject();
                foreach (Tuple<string, JVal> kv in o.item)
                {
                    obj[kv.Item1] = JsonNodeOfJVal(kv.Item2);
                }
                return obj;
            case JVal.JArr a:
                var arr = new System.Text.Json.Nodes.JsonArray();
                foreach (JVal item in a.item)
                {
                    arr.Add(JsonNodeOfJVal(item));
                }
                return arr;
            case JVal.JStr s:
                return System.Text.Json.Nodes.JsonValue.Create(s.item);
            default:
                return System.Text.Json.Nodes.JsonValue.Create(((JVal.JBool)v).item);
        }
    }
}
