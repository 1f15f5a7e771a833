/*
 * Provides the JSON-schema checks behind intake validation and builds the typed sheet model from a
 * received JSON object. The low-level helpers (isIntegral, jsonEquals, typeMatches, kindLabel)
 * compare nodes for the validator. validateSchema runs ValidateNode with one shared issue list and
 * counter, so every issue carries its discovery number. schemaFindings groups those issues by
 * table row, keeps one per group plus the ungrouped set, and turns them into findings. modelOf
 * normalizes the object and splits it into row lists per table, which facts, allFacts and
 * entityKey then read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Serialization;

namespace Melronor.Host;

public static partial class HostIntake
{
    /// <summary>
    /// Tries an exact decimal first, so 3.0 gives 3.0 == Truncate(3.0) and is integral, while 2.5
    /// is not. Only when numberOf yields nothing does it fall back to a double comparison.
    /// </summary>
    internal static bool isIntegral(JsonNode node)
    {
        FSharpOption<decimal> fSharpOption = HostIntake.numberOf(node);
        if (fSharpOption != null)
        {
            decimal num2 = fSharpOption.Value;
            return num2 == decimal.Truncate(num2);
        }

        // GetValue<double> throws on nodes it cannot read as a double. Mapping that to NaN makes
        // such nodes count as non-integral instead of making the validator throw.
        double num;
        try
        {
            num = node.GetValue<double>();
        }
        catch (Exception)
        {
            num = double.NaN;
        }

        if (double.IsNaN(num) || double.IsInfinity(num))
        {
            return false;
        }

        return Math.Floor(num) == num;
    }

    /// <summary>
    /// Kinds must match first, so 1 and "1" differ. True, False and Null need no further check once
    /// the kinds agree, because each of those kinds has only one value.
    /// </summary>
    internal static bool jsonEquals(JsonNode a, JsonNode b)
    {
        JsonValueKind jsonValueKind = HostIntake.kindOf(a);
        JsonValueKind jsonValueKind2 = HostIntake.kindOf(b);
        if (jsonValueKind != jsonValueKind2)
        {
            return false;
        }

        switch (jsonValueKind)
        {
            case JsonValueKind.True:
            case JsonValueKind.False:
            case JsonValueKind.Null:
                return true;
            case JsonValueKind.String:
                return string.Equals(a.GetValue<string>(), b.GetValue<string>());
            case JsonValueKind.Number:
            {
                FSharpOption<decimal> fSharpOption = HostIntake.numberOf(a);
                FSharpOption<decimal> fSharpOption2 = HostIntake.numberOf(b);
                // Decimal equality ignores scale, so 1 and 1.0 compare equal when both sides have
                // an exact decimal form.
                if (fSharpOption != null && fSharpOption2 != null)
                {
                    return fSharpOption.Value == fSharpOption2.Value;
                }

                // Reached when either side lacks a decimal form. The comparison then uses doubles
                // and can lose the precision the decimal path keeps.
                return a.GetValue<double>() == b.GetValue<double>();
            }
            case JsonValueKind.Array:
            {
                JsonArray jsonArray = a.AsArray();
                JsonArray jsonArray2 = b.AsArray();
                // The counts are compared before the element-wise pass, so a shorter array never
                // matches a longer one that starts the same. Elements are compared by position, so
                // order matters.
                if (jsonArray.Count == jsonArray2.Count)
                {
                    return SeqModule.ForAll2<JsonNode, JsonNode>(JsonEqualityComparer.Instance, jsonArray, jsonArray2);
                }

                return false;
            }
            case JsonValueKind.Object:
            {
                JsonObject jsonObject = a.AsObject();
                JsonObject jsonObject2 = b.AsObject();
                // Because the counts must already be equal, the predicate only checks each
                // property of a against b, and not the reverse.
                if (jsonObject.Count == jsonObject2.Count)
                {
                    return SeqModule.ForAll<KeyValuePair<string, JsonNode>>(
                        new PropertyMatchPredicate(jsonObject2), jsonObject);
                }

                return false;
            }
            default:
                return false;
        }
    }

    /// <summary>
    /// Succeeds if any listed type name matches the node's kind according to JsonTypeMatcher. An
    /// empty name list never matches.
    /// </summary>
    internal static bool typeMatches(FSharpList<string> names, JsonNode node)
    {
        JsonValueKind jsonValueKind = HostIntake.kindOf(node);
        return ListModule.Exists<string>(new JsonTypeMatcher(node, jsonValueKind), names);
    }

    /// <summary>
    /// True and False both map to "boolean". The default branch labels Null and any other kind as
    /// "null".
    /// </summary>
    internal static string kindLabel(JsonNode node)
    {
        switch (HostIntake.kindOf(node))
        {
            case JsonValueKind.Object:
                return "object";
            case JsonValueKind.Array:
                return "array";
            case JsonValueKind.String:
                return "string";
            case JsonValueKind.Number:
                return "number";
            case JsonValueKind.True:
            case JsonValueKind.False:
                return "boolean";
            default:
                return "null";
        }
    }

    /// <summary>
    /// The shared counter is incremented before the issue is built, so the first issue gets 1. The
    /// numbers then follow discovery order across the whole recursive walk.
    /// </summary>
    internal static void AddIssue(List<HostIntake.SchemaIssue> issues, FSharpRef<int> counter, string code,
        FSharpList<HostIntake.PathSeg> path, string text)
    {
        counter.contents = counter.contents + 1;
        issues.Add(new HostIntake.SchemaIssue(code, path, counter.contents, text));
    }

    /// <summary>
    /// A fresh list and counter for each call keeps the numbering starting at 1. ValidateNode
    /// appends in place from the empty root path, and the result keeps that insertion order.
    /// </summary>
    internal static FSharpList<HostIntake.SchemaIssue> validateSchema(JsonObject schema, JsonNode sheet,
        FSharpFunc<string, string> show)
    {
        List<HostIntake.SchemaIssue> list = new List<HostIntake.SchemaIssue>();
        FSharpRef<int> fSharpRef = new FSharpRef<int>(0);
        HostIntake.ValidateNode(show, list, fSharpRef, schema, sheet, FSharpList<HostIntake.PathSeg>.Empty);
        return SeqModule.ToList<HostIntake.SchemaIssue>(list);
    }

    /// <summary>
    /// Only a path whose first segment is a Key yields text, and "" is returned otherwise (an empty
    /// path, or one starting with an Index). For example, ["actions", 3, ...] becomes "actions/3"
    /// when "actions" is in tables. A key outside tables, or a key not followed by an Index, gives
    /// the bare key.
    /// </summary>
    internal static string PathLocator(FSharpSet<string> tables, FSharpList<HostIntake.PathSeg> path)
    {
        if (path.TailOrNull != null)
        {
            FSharpList<HostIntake.PathSeg> fSharpList = path;
            if (fSharpList.HeadOrDefault is HostIntake.PathSeg.Key)
            {
                HostIntake.PathSeg.Key key = (HostIntake.PathSeg.Key)fSharpList.HeadOrDefault;
                // The tail of the tail is non-null only when at least two segments exist, which is
                // needed before the second segment is read.
                if (fSharpList.TailOrNull.TailOrNull != null)
                {
                    FSharpList<HostIntake.PathSeg> tailOrNull = fSharpList.TailOrNull;
                    if (tailOrNull.HeadOrDefault is HostIntake.PathSeg.Index)
                    {
                        HostIntake.PathSeg.Index index = (HostIntake.PathSeg.Index)tailOrNull.HeadOrDefault;
                        if (tables.Contains(key.item))
                        {
                            string item = key.item;
                            int num = index.item;
                            return string.Concat(item, "/", num.ToString(CultureInfo.InvariantCulture));
                        }

                        return key.item;
                    }
                }

                return key.item;
            }
        }

        return "";
    }

    /// <summary>
    /// The schema and the show function come from schemaNode and r. The filtered result of
    /// validateSchema is grouped by the locator that IssueTableLookup derives from the sheet table
    /// set, and FirstSortedIssue reduces each group to a single issue.
    /// </summary>
    internal static FSharpList<HostIntake.Finding> schemaFindings(HostIntake.IntakeRules r, JsonNode sheet)
    {
        FSharpList<HostIntake.SchemaIssue> fSharpList =
            HostIntake.validateSchema(HostIntake.schemaNode.Value, sheet, new EchoRuleClosure(r));
        FSharpSet<string> fSharpSet = new FSharpSet<string>(HostIntake.sheetTables);
        FSharpList<HostIntake.SchemaIssue> fSharpList2 =
            ListModule.Map<Tuple<string, FSharpList<HostIntake.SchemaIssue>>, HostIntake.SchemaIssue>(
                FirstSortedIssue.Instance,
                ListModule.GroupBy<HostIntake.SchemaIssue, string>(
                    new IssueTableLookup(fSharpSet),
                    ListModule.Filter<HostIntake.SchemaIssue>(NotS106Predicate.Instance, fSharpList)));
        // Issues passing IsS106Predicate skip grouping, so every one of them is kept. They are
        // appended after the grouped issues, which fixes the order of the returned findings.
        FSharpList<HostIntake.SchemaIssue> fSharpList3 =
            ListModule.Filter<HostIntake.SchemaIssue>(IsS106Predicate.Instance, fSharpList);
        return ListModule.Map<HostIntake.SchemaIssue, HostIntake.Finding>(
            new IssueToFinding(r),
            Operators.op_Append<HostIntake.SchemaIssue>(fSharpList2, fSharpList3));
    }

    /// <summary>
    /// A row without "st" gets the status "seen", so assumed is false for it. "rule" stays
    /// optional, and the evidence ids come from "ev".
    /// </summary>
    internal static HostIntake.Row rowOf(string table, int index, JsonObject obj)
    {
        FSharpOption<string> fSharpOption = HostIntake.optString(obj, "st");
        string status = fSharpOption != null ? fSharpOption.Value : "seen";
        return new HostIntake.Row(table, index, obj, status, HostIntake.optString(obj, "rule"),
            HostIntake.stringList(obj, "ev"));
    }

    /// <summary>
    /// tableRows supplies (index, object) pairs, and RowFactory turns each into a Row tagged with
    /// the table name, keeping the source index for rowPath.
    /// </summary>
    internal static FSharpList<HostIntake.Row> rowsOf(JsonObject sheet, string table)
    {
        return ListModule.Map<Tuple<int, JsonObject>, HostIntake.Row>(
            new RowFactory(table), HostIntake.tableRows(sheet, table));
    }

    /// <summary>
    /// The table and index are formatted as a pointer-like path, for example table "actions" with
    /// index 2 gives "/actions/2".
    /// </summary>
    internal static string rowPath(HostIntake.Row row)
    {
        FSharpFunc<string, FSharpFunc<int, string>> fSharpFunc =
            PrintfModule.PrintFormatToStringThen<
                FSharpFunc<string, FSharpFunc<int, string>>>(
                new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string>("/%s/%d"));
        return FSharpFunc<string, int>.InvokeFast<string>(
            fSharpFunc, row.tableName, row.rowIndex);
    }

    /// <summary>
    /// An absent value becomes "", so callers such as entityKey never see null. The catch is that
    /// missing fields silently produce empty key parts.
    /// </summary>
    internal static string ReadString(HostIntake.Row row, string key)
    {
        FSharpOption<string> fSharpOption = HostIntake.optString(row.jsonObj, key);
        if (fSharpOption == null)
        {
            return "";
        }

        return fSharpOption.Value;
    }

    /// <summary>
    /// The comparison is ordinal and case-sensitive, so "Assumed" does not count.
    /// </summary>
    internal static bool assumed(HostIntake.Row row)
    {
        return string.Equals(row.stValue, "assumed");
    }

    /// <summary>
    /// Builds a per-table identity string from the row's own fields. For example, an actions row
    /// with sys "S" and name "run" gives "S.run". A mutex row with a "x" and b "y" gives
    /// "x&lt;|&gt;y". An order row with from [p,q] and to [r] gives "S: p,q → r". Tables not listed
    /// here give "", and missing fields leave empty parts, so such keys can coincide.
    /// </summary>
    public static string entityKey(HostIntake.Row row)
    {
        string table = row.tableName;
        if (string.Equals(table, "systems") || string.Equals(table, "products"))
        {
            return HostIntake.ReadString(row, "name");
        }

        if (string.Equals(table, "actions") || string.Equals(table, "works") || string.Equals(table, "signals") ||
            string.Equals(table, "apis") || string.Equals(table, "zones"))
        {
            return HostIntake.ReadString(row, "sys") + "." + HostIntake.ReadString(row, "name");
        }

        if (string.Equals(table, "cycle"))
        {
            return HostIntake.ReadString(row, "sys") + ".cycle";
        }

        if (string.Equals(table, "mutex"))
        {
            return HostIntake.ReadString(row, "a") + "<|>" + HostIntake.ReadString(row, "b");
        }

        if (string.Equals(table, "order"))
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> fSharpFunc =
                PrintfModule.PrintFormatToStringThen<
                    FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(
                    new PrintfFormat<
                        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string>(
                        "%s: %s → %s"));
            return FSharpFunc<string, string>.InvokeFast<string, string>(
                fSharpFunc, HostIntake.ReadString(row, "sys"),
                string.Join(",", HostIntake.stringList(row.jsonObj, "from")),
                string.Join(",", HostIntake.stringList(row.jsonObj, "to")));
        }

        if (string.Equals(table, "guards"))
        {
            return HostIntake.ReadString(row, "on") + " " + HostIntake.ReadString(row, "slot");
        }

        if (string.Equals(table, "io"))
        {
            return HostIntake.ReadString(row, "on") + " " + HostIntake.ReadString(row, "dir");
        }

        if (string.Equals(table, "timeline"))
        {
            string value;
            // Only a numeric t0 is serialized into the key, for example "boot@12". A missing or
            // non-number t0 yields "boot@?".
            if (row.jsonObj.ContainsKey("t0") &&
                HostIntake.kindOf(row.jsonObj["t0"]) == JsonValueKind.Number)
            {
                JsonNode jsonNode = row.jsonObj["t0"];
                value = HostIntake.serialize(jsonNode);
            }
            else
            {
                value = "?";
            }

            return HostIntake.ReadString(row, "of") + "@" + value;
        }

        return "";
    }

    /// <summary>
    /// Mixes every Sheet field hash into the running value in a fixed order, with C# unchecked int
    /// arithmetic letting overflow wrap. A field added to Sheet must be added here and to both
    /// equality methods, or equal sheets could hash differently.
    /// </summary>
    internal static int StructuralHash(IEqualityComparer comp, HostIntake.Sheet @this, Unit unitVar)
    {
        static int Mix(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));

        int num = 0;
        num = Mix(num, @this.Ignored3.GetHashCode(comp));
        num = Mix(num, @this.Unknowns2.GetHashCode(comp));
        num = Mix(num, @this.Assumptions3.GetHashCode(comp));
        num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<
            FSharpMap<string, FSharpList<HostIntake.Row>>>(comp, @this.Facts3));
        num = Mix(num, @this.Visuals3.GetHashCode(comp));
        num = Mix(num, @this.Lines2.GetHashCode(comp));
        num = Mix(num, @this.Sources3.GetHashCode(comp));
        // The hash covers AsString3, Received3 and Node2. The structural equality below compares
        // those three as well, so equal sheets hash alike.
        num = Mix(num, @this.AsString3 ? 1 : 0);
        num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<JsonObject>(comp,
            @this.Received3));
        num = Mix(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<JsonObject>(comp,
            @this.Node2));
        return num;
    }

    /// <summary>
    /// Compares all ten Sheet fields using the supplied comparer, and the &amp;&amp; chain stops at
    /// the first mismatch.
    /// </summary>
    internal static bool StructuralEquals(HostIntake.Sheet @this, HostIntake.Sheet obj, IEqualityComparer comp,
        Unit unitVar)
    {
        return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<JsonObject>(comp, @this.Node2,
                   obj.Node2)
               && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<JsonObject>(comp,
                   @this.Received3, obj.Received3)
               && @this.AsString3 == obj.AsString3
               && @this.Sources3.Equals(obj.Sources3, comp)
               && @this.Lines2.Equals(obj.Lines2, comp)
               && @this.Visuals3.Equals(obj.Visuals3, comp)
               && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<
                   FSharpMap<string, FSharpList<HostIntake.Row>>>(comp, @this.Facts3, obj.Facts3)
               && @this.Assumptions3.Equals(obj.Assumptions3, comp)
               && @this.Unknowns2.Equals(obj.Unknowns2, comp)
               && @this.Ignored3.Equals(obj.Ignored3, comp);
    }

    /// <summary>
    /// Covers the same fields as StructuralEquals but uses F# ER-mode equality, in which a NaN
    /// float equals itself.
    /// </summary>
    internal static bool ValueEquals(HostIntake.Sheet @this, HostIntake.Sheet obj, Unit unitVar)
    {
        return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<JsonObject>(@this.Node2, obj.Node2)
               && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<JsonObject>(@this.Received3,
                   obj.Received3)
               && @this.AsString3 == obj.AsString3
               && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<HostIntake.Row>>(
                   @this.Sources3, obj.Sources3)
               && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<HostIntake.Row>>(
                   @this.Lines2, obj.Lines2)
               && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<HostIntake.Row>>(
                   @this.Visuals3, obj.Visuals3)
               && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<
                   FSharpMap<string, FSharpList<HostIntake.Row>>>(@this.Facts3, obj.Facts3)
               && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<HostIntake.Row>>(
                   @this.Assumptions3, obj.Assumptions3)
               && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<HostIntake.Row>>(
                   @this.Unknowns2, obj.Unknowns2)
               && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<HostIntake.Row>>(
                   @this.Ignored3, obj.Ignored3);
    }

    /// <summary>
    /// Unicode normalization with nfcNode happens before any row is read, so every row sees
    /// normalized strings. The Sheet still keeps the untouched received object next to the
    /// normalized one.
    /// </summary>
    internal static HostIntake.Sheet modelOf(JsonObject received, bool asString)
    {
        JsonObject sheet = HostIntake.nfcNode(received).AsObject();
        FSharpList<HostIntake.Row> sources = HostIntake.rowsOf(sheet, "sources");
        FSharpList<HostIntake.Row> transcript = HostIntake.rowsOf(sheet, "transcript");
        FSharpList<HostIntake.Row> visuals = HostIntake.rowsOf(sheet, "visuals");
        // Each name in factTables is paired with its rows. MapModule.OfList keeps the last entry
        // if a table name repeats.
        FSharpMap<string, FSharpList<HostIntake.Row>> fSharpMap =
            MapModule.OfList<string, FSharpList<HostIntake.Row>>(ListModule.Map<string,
                Tuple<string, FSharpList<HostIntake.Row>>>(
                new RowsByTableClosure(sheet),
                HostIntake.factTables));
        FSharpList<HostIntake.Row> assumptions = HostIntake.rowsOf(sheet, "assumptions");
        FSharpList<HostIntake.Row> unknowns = HostIntake.rowsOf(sheet, "unknowns");
        return new HostIntake.Sheet(sheet, received, asString, sources, transcript, visuals, fSharpMap,
            assumptions, unknowns, HostIntake.rowsOf(sheet, "ignored"));
    }

    /// <summary>
    /// Tables that are not in Facts3 (that is, not in factTables) give an empty list rather than
    /// failing.
    /// </summary>
    internal static FSharpList<HostIntake.Row> facts(HostIntake.Sheet sheet, string table)
    {
        FSharpOption<FSharpList<HostIntake.Row>> fSharpOption =
            MapModule.TryFind<string, FSharpList<HostIntake.Row>>(table, sheet.Facts3);
        FSharpList<HostIntake.Row> empty = FSharpList<HostIntake.Row>.Empty;
        if (fSharpOption == null)
        {
            return empty;
        }

        return fSharpOption.Value;
    }

    /// <summary>
    /// Concatenates the rows table by table in factTables order, going through facts, so absent
    /// tables add nothing.
    /// </summary>
    internal static FSharpList<HostIntake.Row> allFacts(HostIntake.Sheet sheet)
    {
        return ListModule.Collect<string, HostIntake.Row>(new FactsLookupClosure(sheet), HostIntake.factTables);
    }

    internal static FSharpSet<string> reservedNames
    {
        get { return IntakeConstants.ReservedWords; }
    }

    internal static Regex identifierShape
    {
        get { return IntakeConstants.IdentifierPattern; }
    }

    /// <summary>
    /// A name must match the identifier pattern and also not be a reserved word, so a reserved word
    /// with a valid shape is still rejected.
    /// </summary>
    public static bool isIdentifier(string name)
    {
        if (HostIntake.identifierShape.IsMatch(name))
        {
            return !HostIntake.reservedNames.Contains(name);
        }

        return false;
    }

    /// <summary>
    /// Turns free text into an identifier candidate. For example, "2nd-stage.run" becomes
    /// "2nd_stage_run" after separator replacement, then "_2nd_stage_run" because it starts with a
    /// digit.
    /// </summary>
    public static string suggestIdentifier(string name)
    {
        // The input is normalized to NFC first, then each run of dashes, dots, whitespace,
        // slashes, middle dots or colons becomes one underscore.
        string input = Regex.Replace(HostIntake.nfc(name), "[-.\\s/·:]+", "_");
        // In .NET, \w also matches Unicode letters and digits, so accented letters survive. Other
        // characters become "_", runs collapse, and leading or trailing underscores are trimmed.
        string text = Regex.Replace(Regex.Replace(input, "[^\\w]", "_"), "_+", "_").Trim('_');
        string text2;
        // Input such as "--" trims to empty. Substituting "_" keeps path[0] below from indexing an
        // empty string.
        if (string.Equals(text, ""))
        {
            text2 = "_";
        }
        else
        {
            text2 = text;
        }

        string path = text2;
        string value;
        if (char.IsDigit(path[0]))
        {
            value = "_" + path;
        }
        else
        {
            value = path;
        }

        string text3 = value;
        // The reserved check runs after the digit prefix, and a reserved result is made distinct
        // by a leading underscore.
        if (HostIntake.reservedNames.Contains(text3))
        {
            return "_" + text3;
        }

        return text3;
    }

    /// <summary>
    /// Computes edit distance by dynamic programming over an (a.Length+1) by (b.Length+1) table.
    /// Row 0 and column 0 hold the cost of inserting or deleting a whole prefix. Each cell takes
    /// the cheapest of delete, insert, or substitute (cost 0 when the characters match). For
    /// example, "cat" vs "cut" gives 1, and an empty a gives b.Length.
    /// </summary>
    internal static int levenshtein(string a, string b)
    {
        int[,] distances = new int[a.Length + 1, b.Length + 1];
        for (int i = 0; i <= a.Length; i++)
        {
            distances[i, 0] = i;
        }

        for (int j = 0; j <= b.Length; j++)
        {
            distances[0, j] = j;
        }

        for (int i = 1; i <= a.Length; i++)
        {
            for (int j = 1; j <= b.Length; j++)
            {
                int cost = a[i - 1] == b[j - 1] ? 0 : 1;
                int best = Math.Min(distances[i - 1, j] + 1, distances[i, j - 1] + 1);
                distances[i, j] = Math.Min(best, distances[i - 1, j - 1] + cost);
            }
        }

        return distances[a.Length, b.Length];
    }

    /// <summary>
    /// Duplicates are removed and the candidates pre-sorted with the comparer. The stable sort by
    /// distance then keeps that order among equal distances. An empty candidate set returns None.
    /// </summary>
    internal static FSharpOption<string> closest(IEnumerable<string> candidates, string value)
    {
        return SeqModule.TryHead<string>(SeqModule.SortBy<string, int>(
            new LevenshteinDistanceClosure(value),
            SeqModule.SortWith<string>(
                OrdinalComparerClosure.Instance,
                SeqModule.Distinct<string>(candidates))));
    }

    internal static IDictionary<string, Regex> idShape
    {
        get { return IntakeConstants.CodePatternsByPrefix; }
    }

    internal static FSharpSet<string> attributeNames
    {
        get { return IntakeConstants.ColumnNames; }
    }

    internal static FSharpSet<string> unknownAttributeNames
    {
        get { return IntakeConstants.ExtendedColumnNames; }
    }

    /// <summary>
    /// The finding is built against rules r and appended to the caller's list, which the caller
    /// owns and collects.
    /// </summary>
    internal static void AddFinding(HostIntake.IntakeRules r, List<HostIntake.Finding> @out, string code, string path,
        string msg, FSharpOption<string> fix)
    {
        @out.Add(HostIntake.finding(r, code, path, msg, fix));
    }

    /// <summary>
    /// Each evidence id is looked up through LineSourceLookup, and ids for which the lookup yields
    /// nothing are dropped. Building a set removes duplicate sources.
    /// </summary>
    internal static FSharpSet<string> EvidenceSources(FSharpMap<string, string> lineSource, HostIntake.Row row)
    {
        FSharpList<string> fSharpList = ListModule.Choose<string, string>(
            new LineSourceLookup(lineSource),
            row.evList);
        return new FSharpSet<string>(fSharpList);
    }

    /// <summary>
    /// Returns the optional values of time, init, addr, kind and role in that fixed order. Callers
    /// comparing these lists depend on that position.
    /// </summary>
    internal static FSharpList<FSharpOption<string>> KeyFields(HostIntake.Row row)
    {
        return ListModule.Map<string, FSharpOption<string>>(new OptionalRowStringLookup(row),
            FSharpList<string>.Cons("time",
                FSharpList<string>.Cons("init",
                    FSharpList<string>.Cons("addr",
                        FSharpList<string>.Cons("kind",
                            FSharpList<string>.Cons("role", FSharpList<string>.Empty))))));
    }
}
