using System;
using System.Collections.Generic;
using System.Linq;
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

    /// <summary>
    /// The names of the project's active systems, in ActiveSystems order; the instances of an
    /// arrayed system give its base name once.
    /// </summary>
    public static FSharpList<string> activeSystemNames(ModelNode model)
    {
        var byUid = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (ModelNode sys in getNodeListField("Systems", model))
        {
            byUid[getStringField("ElementUid", sys)] = Operators.DefaultArg(tryGetStringField("ArrayBaseName", sys), getStringField("OriginalName", sys));
        }
        var names = new List<string>();
        foreach (string uid in getRefListField("ActiveSystems", model))
        {
            string name = byUid.TryGetValue(uid, out string known) ? known : uid;
            if (!names.Contains(name)) names.Add(name);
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
    public sealed partial class AasSubmodel1Bundle
    {
        /// <summary>Every field in declaration order, for the structural comparison and hash.</summary>
        private object[] fieldValues() => new object[] { profileValue, specIdValue, aasVersionValue, languageVersionValue, specVersionValue, projectNameValue, projectUidValue, sourceFileNameValue, sourceSha256HexValue, canonicalDs2TextValue, canonicalDs2Sha256HexValue, reconstructedDs2TextValue, buildCommitValue, sequenceSubmodelIdValue, documentsSubmodelIdValue, shellIdValue, assetIdValue, jsonContainerDepthValue, systemCountValue, workCountValue, causalCountValue, callCountValue, conceptDescriptionCountValue, l0CoreAstEqualValue, fullIrEqualValue, adapterAppliedValue, adapterRulesValue, sdfZipSha256HexValue, sdfZipBytesValue, environmentJValValue, environmentJsonValue, aasxBytesValue };

        public bool Equals(object obj, System.Collections.IEqualityComparer comp) => obj is AasSubmodel1Bundle b && this.Equals(b);

        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            int hash = 0;
            foreach (object v in fieldValues())
            {
                hash = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, v) + ((hash << 6) + (hash >> 2));
            }
            return hash;
        }

        public override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            if (obj is not AasSubmodel1Bundle other) return obj == null ? 1 : throw new ArgumentException("Object must be an AasSubmodel1Bundle.", nameof(obj));
            object[] mine = fieldValues();
            object[] theirs = other.fieldValues();
            for (int i = 0; i < mine.Length; i++)
            {
                int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, mine[i], theirs[i]);
                if (c != 0) return c;
            }
            return 0;
        }

        public int CompareTo(AasSubmodel1Bundle obj) => this.CompareTo((object)obj, LanguagePrimitives.GenericComparer);

        public int CompareTo(object obj) => this.CompareTo(obj, LanguagePrimitives.GenericComparer);
    }
    /// <summary>A duration literal as its Duration node (magnitude text and unit).</summary>
    internal static ModelNode mkDuration(string magnitude, string unit)
    {
        return mkNode("Duration", null, ListModule.OfArray(new[]
        {
            Tuple.Create("Magnitude", ModelValue.NewMString(magnitude)),
            Tuple.Create("Unit", ModelValue.NewMString(unit))
        }));
    }

    /// <summary>
    /// Every coordinate of the dimensions, 1..Size each, the first dimension outermost; named
    /// dimensions also give their (name, index) pairs.
    /// </summary>
    internal static FSharpList<Tuple<FSharpList<int>, FSharpList<Tuple<string, int>>>> EnumerateCoordinates(FSharpList<AstDim> dims)
    {
        var result = new List<Tuple<FSharpList<int>, FSharpList<Tuple<string, int>>>> { Tuple.Create(FSharpList<int>.Empty, FSharpList<Tuple<string, int>>.Empty) };
        foreach (AstDim d in dims)
        {
            var next = new List<Tuple<FSharpList<int>, FSharpList<Tuple<string, int>>>>();
            foreach (var prefix in result)
            {
                for (int i = 1; i <= d.Size; i++)
                {
                    var coords = ListModule.Append(prefix.Item1, FSharpList<int>.Cons(i, FSharpList<int>.Empty));
                    var names = d.VarOpt != null ? ListModule.Append(prefix.Item2, FSharpList<Tuple<string, int>>.Cons(Tuple.Create(d.VarOpt.Value, i), FSharpList<Tuple<string, int>>.Empty)) : prefix.Item2;
                    next.Add(Tuple.Create(coords, names));
                }
            }
            result = next;
        }
        return ListModule.OfSeq(result);
    }

    /// <summary>
    /// The index combinations of a segment: a constant is itself, a range a..b every value in it,
    /// a shift a=>b its target b, and a symbol its bound value (or its name when unbound).
    /// </summary>
    internal static FSharpList<FSharpList<string>> ExpandSegmentIndices(FSharpMap<string, int> symBindings, FSharpList<AstIndexArg> indices)
    {
        var result = new List<FSharpList<string>> { FSharpList<string>.Empty };
        foreach (AstIndexArg arg in indices)
        {
            var values = new List<string>();
            switch (arg)
            {
                case AstIndexArg.IdxConst c:
                    values.Add(c.item.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case AstIndexArg.IdxRange r:
                    for (int i = r.item1; i <= r.item2; i++) values.Add(i.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case AstIndexArg.IdxShift sh:
                    values.Add(sh.item2.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    break;
                default:
                    string name = ((AstIndexArg.IdxSym)arg).item;
                    FSharpOption<int> bound = MapModule.TryFind(name, symBindings);
                    values.Add(bound != null ? bound.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : name);
                    break;
            }
            var next = new List<FSharpList<string>>();
            foreach (FSharpList<string> prefix in result)
            {
                foreach (string v in values) next.Add(ListModule.Append(prefix, FSharpList<string>.Cons(v, FSharpList<string>.Empty)));
            }
            result = next;
        }
        return ListModule.OfSeq(result);
    }

    /// <summary>A dotted name; each segment may carry "[index, ...]".</summary>
    internal static FSharpList<QuerySegment> ParseQualifiedName(AasToken[] tokens, AasToken eof, FSharpRef<int> pos, Unit unitVar0)
    {
        var segments = new List<QuerySegment>();
        while (true)
        {
            string name = ExpectName(tokens, eof, pos, null);
            var idxs = new List<AstIndexArg>();
            if (IsTokenText(tokens, pos, "["))
            {
                ExpectToken(tokens, eof, pos, "[");
                ParseIndexArg(tokens, eof, idxs, pos, null);
                while (IsTokenText(tokens, pos, ","))
                {
                    ExpectToken(tokens, eof, pos, ",");
                    ParseIndexArg(tokens, eof, idxs, pos, null);
                }
                ExpectToken(tokens, eof, pos, "]");
            }
            segments.Add(new QuerySegment(name, ListModule.OfSeq(idxs)));
            if (!IsTokenText(tokens, pos, ".")) break;
            ExpectToken(tokens, eof, pos, ".");
        }
        return ListModule.OfSeq(segments);
    }

    /// <summary>Comma-separated qualified names, or a bracketed group "(a, b)": one stage of a chain.</summary>
    internal static FSharpList<FSharpList<QuerySegment>> ParseQualifiedNameList(AasToken[] tokens, AasToken eof, FSharpRef<int> pos, Unit unitVar0)
    {
        bool group = IsTokenText(tokens, pos, "(");
        if (group) ExpectToken(tokens, eof, pos, "(");
        var names = new List<FSharpList<QuerySegment>> { ParseQualifiedName(tokens, eof, pos, null) };
        while (IsTokenText(tokens, pos, ","))
        {
            ExpectToken(tokens, eof, pos, ",");
            names.Add(ParseQualifiedName(tokens, eof, pos, null));
        }
        if (group) ExpectToken(tokens, eof, pos, ")");
        return ListModule.OfSeq(names);
    }

    /// <summary>
    /// Comma-separated endpoint items, each a qualified name with an optional "drop" before it; a
    /// bracketed group "(a, b)" gives its items.
    /// </summary>
    internal static FSharpList<AstEndpointItem> ParseEndpointItems(AasToken[] tokens, AasToken eof, FSharpRef<int> pos, Unit unitVar0)
    {
        var items = new List<AstEndpointItem>();
        bool group = IsTokenText(tokens, pos, "(");
        if (group) ExpectToken(tokens, eof, pos, "(");
        while (true)
        {
            bool drop = IsTokenText(tokens, pos, "drop");
            if (drop) ExpectToken(tokens, eof, pos, "drop");
            items.Add(new AstEndpointItem(drop, ParseQualifiedName(tokens, eof, pos, null)));
            if (!IsTokenText(tokens, pos, ",")) break;
            ExpectToken(tokens, eof, pos, ",");
        }
        if (group) ExpectToken(tokens, eof, pos, ")");
        return ListModule.OfSeq(items);
    }

    /// <summary>The "[dim, ...]" of an array declaration; none without brackets.</summary>
    internal static FSharpList<AstDim> ParseArrayDims(AasToken[] tokens, AasToken eof, FSharpRef<int> pos, Unit unitVar0)
    {
        var dims = new List<AstDim>();
        if (!IsTokenText(tokens, pos, "[")) return FSharpList<AstDim>.Empty;
        ExpectToken(tokens, eof, pos, "[");
        ParseDimension(tokens, eof, dims, pos, null);
        while (IsTokenText(tokens, pos, ","))
        {
            ExpectToken(tokens, eof, pos, ",");
            ParseDimension(tokens, eof, dims, pos, null);
        }
        ExpectToken(tokens, eof, pos, "]");
        return ListModule.OfSeq(dims);
    }
    /// <summary>
    /// Converts a source that is not yet strict DS2 v2 with the core migration: the migrated
    /// text, whether the migration lost something (its round trip differs), and one hint per
    /// applied migration rule.
    /// </summary>
    internal static Tuple<string, bool, FSharpList<string>> flt(string normalized, Unit unitVar)
    {
        Tuple<Melronor.Core.MigrationReport, Melronor.Core.SdfDocument> migration = Melronor.Core.CoreEngine.migrateDs2SourceTo("ds2/v2", FSharpList<Melronor.Core.GuardEdgeBinding>.Empty, normalized);
        Melronor.Core.MigrationReport report = migration.Item1;
        var hints = new List<string>();
        foreach (Melronor.Core.MigrationRuleHit hit in report.AppliedRules)
        {
            hints.Add(hit.RuleId + ": " + hit.Description);
        }
        string migrated = string.IsNullOrWhiteSpace(report.MigratedSource) ? normalized : report.MigratedSource.Replace("\r\n", "\n");
        return Tuple.Create(migrated, !report.RoundtripIdentical, ListModule.OfSeq(hints));
    }

    /// <summary>The systems with their flows and each flow's works, by name, in declaration order.</summary>
    internal static FSharpList<Tuple<string, FSharpList<Tuple<string, FSharpList<string>>>>> flv(Melronor.Core.SdfDocument sdf)
    {
        var systems = new List<Tuple<string, FSharpList<Tuple<string, FSharpList<string>>>>>();
        foreach (Melronor.Core.SystemDecl sys in sdf.Project.Systems)
        {
            var flows = new List<Tuple<string, FSharpList<string>>>();
            foreach (Melronor.Core.FlowDecl flow in sys.Flows)
            {
                flows.Add(Tuple.Create(flow.Name, ListModule.OfSeq(flow.Works.Select(w => w.Name))));
            }
            systems.Add(Tuple.Create(sys.Name, ListModule.OfSeq(flows)));
        }
        return ListModule.OfSeq(systems);
    }

    /// <summary>
    /// The slug of the package identifiers: the given slug, else the file name without its
    /// extension, lower-cased with every run of other characters than a-z, 0-9 and '-' made one
    /// '-'; when nothing is left, the first 12 hex digits of the source hash.
    /// </summary>
    internal static string sanitizeUrnSlug(FSharpOption<string> idSlugOpt, string fileName, string sourceSha256Lower)
    {
        string raw = idSlugOpt != null && !string.IsNullOrWhiteSpace(idSlugOpt.Value) ? idSlugOpt.Value : System.IO.Path.GetFileNameWithoutExtension(fileName ?? "");
        string slug = System.Text.RegularExpressions.Regex.Replace(raw.Trim().ToLowerInvariant(), "[^a-z0-9-]+", "-").Trim('-');
        return slug.Length > 0 ? slug : sourceSha256Lower.Substring(0, Math.Min(12, sourceSha256Lower.Length));
    }

    /// <summary>The build commit as given (trimmed, lower case), or 40 zeros when none is given
    /// (CompilerBuildCommit is a 40-digit hex commit in the dictionary check).</summary>
    internal static string normalizeBuildCommit(FSharpOption<string> buildCommitOpt) =>
        buildCommitOpt != null && !string.IsNullOrWhiteSpace(buildCommitOpt.Value) ? buildCommitOpt.Value.Trim().ToLowerInvariant() : new string('0', 40);
}
