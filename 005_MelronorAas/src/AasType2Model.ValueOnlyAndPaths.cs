/*
 * Converts AAS element trees into value-only JSON and resolves elements by idShort path.
 * elementToValueOnlyJson dispatches on the element case. It recurses into collections through
 * ChildrenToValueOnlyObject and into lists directly, and it hands raw JSON elements to
 * BuildValueOnlyFromRawObject; submodelToValueOnlyJson applies it to each root element.
 * tryResolveElementByPath parses a path into name and index steps with tryParseStrictIdShortPath
 * and SplitIdShortPath, then ResolvePathSteps walks those steps from the roots, using
 * FindCandidateBySegment for names. Both entry points use the submodel's structured elements and
 * fall back to syncFlatPropsIntoStructured when that list is empty; a null FSharpOption stands for
 * None throughout.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class AasType2Model
{
    /// <summary>
    /// Value-only JSON for a raw AAS element object: Property → coerced scalar value;
    /// Range → min/max only; RelationshipElement → first/second clones; Operation → none;
    /// anything else → a clone of <c>value</c> if present, else of the whole object.
    /// </summary>
    private static FSharpOption<JsonNode> BuildValueOnlyFromRawObject(JsonObject rawObj)
    {
        // A missing modelType becomes the empty string, which matches no case and falls through to
        // the generic clone below the switch.
        var modelType = rawObj["modelType"] is null ? "" : rawObj["modelType"]!.GetValue<string>();
        switch (modelType)
        {
            case "Property":
                // A Property lacking either value or valueType breaks out of the switch instead of
                // returning, so it gets the generic fallback: a clone of value if present, else of
                // the whole object.
                if (rawObj["value"] is not null && rawObj["valueType"] is not null)
                {
                    return FSharpOption<JsonNode>.Some(coerceScalarValueOnlyJson(
                        rawObj["valueType"]!.GetValue<string>(),
                        rawObj["value"]!.GetValue<string>()));
                }
                break;
            case "Range":
            {
                // Without a valueType the bounds are coerced as xs:string; both min and max keys
                // are always written, holding JSON null when a bound is absent.
                var valueType =
                    rawObj.ContainsKey("valueType") && rawObj["valueType"] is not null
                        ? rawObj["valueType"]!.GetValue<string>()
                        : "xs:string";
                var range = new JsonObject();
                range["min"] =
                    rawObj.ContainsKey("min") && rawObj["min"] is not null
                        ? coerceScalarValueOnlyJson(valueType, rawObj["min"]!.GetValue<string>())
                        : null;
                range["max"] =
                    rawObj.ContainsKey("max") && rawObj["max"] is not null
                        ? coerceScalarValueOnlyJson(valueType, rawObj["max"]!.GetValue<string>())
                        : null;
                return FSharpOption<JsonNode>.Some(range);
            }
            case "RelationshipElement":
            {
                var relation = new JsonObject();
                // Only the keys that are present are copied, and DeepClone keeps the new nodes
                // detached from rawObj so they can be attached to the new parent.
                foreach (var step in new[] { "first", "second" })
                {
                    if (rawObj[step] is not null)
                        relation[step] = rawObj[step]!.DeepClone();
                }
                return FSharpOption<JsonNode>.Some(relation);
            }
            case "Operation":
                // null is the F# None, so an Operation contributes nothing wherever callers skip
                // None children.
                return null;
        }

        // Generic fallback for every other modelType, including an unmatched Property.
        if (rawObj.ContainsKey("value") && rawObj["value"] is not null)
            return FSharpOption<JsonNode>.Some(rawObj["value"]!.DeepClone());
        return FSharpOption<JsonNode>.Some(rawObj.DeepClone());
    }

    /// <summary>
    /// AAS value-only JSON for one element. Property → typed scalar value;
    /// MultiLanguageProperty → array of language/text objects; reference → embedded ref object;
    /// relationship → first/second refs; file → contentType + value; Operation → none;
    /// SMC → object keyed by child idShort; SML → ordered array of child values.
    /// </summary>
    public static FSharpOption<JsonNode> elementToValueOnlyJson(AasElementNode el)
    {
        switch (el)
        {
            case AasElementNode.AasProp p:
                if (p.valueType.IsXsInt)
                {
                    // Unparseable or out-of-range text yields 0, e.g. "abc" or "3000000000" both
                    // become 0.
                    var intValue = int.TryParse(p.valueStr, NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsedInt) ? parsedInt : 0;
                    return FSharpOption<JsonNode>.Some(JsonValue.Create(intValue));
                }
                if (p.valueType.IsXsDouble)
                {
                    // Parse failures and non-finite results such as "NaN" or "Infinity" all become
                    // 0.
                    var doubleValue =
                        double.TryParse(p.valueStr, NumberStyles.Float, CultureInfo.InvariantCulture, out var parsedDouble) && double.IsFinite(parsedDouble)
                            ? parsedDouble
                            : 0d;
                    return FSharpOption<JsonNode>.Some(JsonValue.Create(doubleValue));
                }
                if (p.valueType.IsXsBoolean)
                {
                    // Only a case-insensitive "true" gives true; "1", "yes", null or anything else
                    // gives false.
                    return FSharpOption<JsonNode>.Some(JsonValue.Create(string.Equals(p.valueStr, "true", StringComparison.OrdinalIgnoreCase)));
                }
                // Any other value type keeps the raw text, with null written as "".
                return FSharpOption<JsonNode>.Some(JsonValue.Create(p.valueStr ?? ""));
            case AasElementNode.AasMlp mlp:
            {
                var texts = new JsonArray();
                foreach (var (lang, txt) in mlp.values)
                {
                    var entry = new JsonObject();
                    // Each pair becomes a one-key object, and a blank language falls back to "en",
                    // e.g. ("", "Pump") gives {"en":"Pump"}.
                    entry[string.IsNullOrWhiteSpace(lang) ? "en" : lang] = JsonValue.Create(txt ?? "");
                    texts.Add(entry);
                }
                return FSharpOption<JsonNode>.Some(texts);
            }
            case AasElementNode.AasRef r:
                return FSharpOption<JsonNode>.Some(buildModelRefJson(r.refType, r.targetId));
            case AasElementNode.AasRefFull full:
                return FSharpOption<JsonNode>.Some(buildFullRefJson(full.refType, full.referredSemanticIdOpt, full.keys));
            case AasElementNode.AasRel rel:
                // Both relationship ends are emitted as ModelReference keys with no referred
                // semantic id.
                return FSharpOption<JsonNode>.Some(
                    new JsonObject
                    {
                        ["first"] = buildFullRefJson("ModelReference", null, rel.firstKeys),
                        ["second"] = buildFullRefJson("ModelReference", null, rel.secondKeys)
                    });
            // Property pattern matching any node whose IsAasOper is true; it returns None, so the
            // element is omitted by its parent.
            case { IsAasOper: true }:
                return null;
            case AasElementNode.AasFile file:
                return FSharpOption<JsonNode>.Some(
                    new JsonObject
                    {
                        ["contentType"] = file.contentType,
                        ["value"] = file.rfc8089Uri
                    });
            case AasElementNode.AasSmcQual qualifiedCollection:
                return FSharpOption<JsonNode>.Some(ChildrenToValueOnlyObject(qualifiedCollection.children));
            case AasElementNode.AasSmc collection:
                return FSharpOption<JsonNode>.Some(ChildrenToValueOnlyObject(collection.children));
            case AasElementNode.AasSml smList:
            {
                var items = new JsonArray();
                // Children that yield None are skipped, so array positions can differ from the
                // indexes ResolvePathSteps uses: an Operation at index 0 puts the Property at
                // index 1 into array position 0.
                foreach (var x in smList.children)
                {
                    var child = elementToValueOnlyJson(x);
                    if (child != null)
                        items.Add(child.Value);
                }
                return FSharpOption<JsonNode>.Some(items);
            }
            case AasElementNode.AasRawJson raw:
                return BuildValueOnlyFromRawObject(raw.rawObj);
            default:
                return null;
        }
    }

    /// <summary>
    /// Builds an object keyed by each child's IdShort, omitting children that yield None; a
    /// repeated IdShort overwrites the earlier entry because the JsonObject indexer replaces
    /// existing keys.
    /// </summary>
    private static JsonObject ChildrenToValueOnlyObject(FSharpList<AasElementNode> children)
    {
        var jo = new JsonObject();
        foreach (var x in children)
        {
            var child = elementToValueOnlyJson(x);
            if (child != null)
                jo[x.IdShort] = child.Value;
        }
        return jo;
    }

    public static JsonObject submodelToValueOnlyJson(AasSubmodelDoc sm)
    {
        var jo = new JsonObject();
        // An empty structured list is rebuilt from the flat properties by
        // syncFlatPropsIntoStructured before the roots are walked.
        var roots =
            sm.structuredElementsValue.IsEmpty
                ? syncFlatPropsIntoStructured(sm).structuredElementsValue
                : sm.structuredElementsValue;
        foreach (var x in roots)
        {
            var child = elementToValueOnlyJson(x);
            if (child != null)
                jo[x.IdShort] = child.Value;
        }
        return jo;
    }

    // ------------------------------------------------------------------
    // Strict idShort-path resolver.
    // ------------------------------------------------------------------

    /// <summary>
    /// Splits a normalised path into steps. Each dot-separated segment is
    /// <c>ID</c> or <c>ID[NAT]...</c>, NAT = decimal digits with no leading
    /// zeros. Empty segments, whitespace inside a segment, empty brackets
    /// and non-NAT indexes make the whole parse fail.
    /// </summary>
    private static FSharpOption<FSharpList<FSharpChoice<string, int>>> SplitIdShortPath(string norm)
    {
        var segments = norm.Split('.');
        var acc = new List<FSharpChoice<string, int>>();
        // isFirstPlainSegment acts as the success flag: once any segment fails it turns false,
        // every later segment is skipped, and the parse returns None.
        var isFirstPlainSegment = true;

        foreach (var rawSeg in segments)
        {
            if (!isFirstPlainSegment) continue;

            // Trimming first tolerates spaces at a segment's edges ("a . b" parses), while
            // whitespace left inside, detected through WhitespaceCharPredicate, fails the parse.
            var seg = rawSeg.Trim();
            if (string.IsNullOrEmpty(seg) || SeqModule.Exists(WhitespaceCharPredicate.Instance, seg)) { isFirstPlainSegment = false; continue; }

            if (seg.Contains('[') || seg.Contains(']'))
            {
                var open = seg.IndexOf('[');
                // open <= 0 rejects a segment that starts with '[' and has no name, and one that
                // holds only ']' (IndexOf gives -1).
                if (open <= 0) { isFirstPlainSegment = false; continue; }

                var headPart = seg[..open];
                // Rejects a stray ']' before the first '[', e.g. "a]b[0]".
                if (headPart.Contains(']')) { isFirstPlainSegment = false; continue; }
                acc.Add(FSharpChoice<string, int>.NewChoice1Of2(headPart));

                var rest = seg[open..];
                while (true)
                {
                    // After each index the remainder must start with another '[', so "a[0]x" fails
                    // while "a[0][1]" gives the steps a, 0, 1.
                    if (!rest.StartsWith("[", StringComparison.Ordinal)) { isFirstPlainSegment = false; break; }
                    var close = rest.IndexOf(']');
                    // close <= 1 covers both an empty "[]" and a missing ']' (IndexOf returns -1).
                    if (close <= 1) { isFirstPlainSegment = false; break; }
                    var inner = rest.Substring(1, close - 1);
                    // The pattern allows "0" or digits without a leading zero, rejecting "01",
                    // "-1" and "+1"; TryParse with NumberStyles.None then fails on values above
                    // int.MaxValue such as "99999999999".
                    if (!Regex.IsMatch(inner, "^(?:0|[1-9][0-9]*)$")) { isFirstPlainSegment = false; break; }
                    if (!int.TryParse(inner, NumberStyles.None, CultureInfo.InvariantCulture, out var idx)) { isFirstPlainSegment = false; break; }
                    if (idx < 0) { isFirstPlainSegment = false; break; }

                    acc.Add(FSharpChoice<string, int>.NewChoice2Of2(idx));
                    rest = rest[(close + 1)..];
                    if (rest.Length <= 0) break;
                }
            }
            else
            {
                acc.Add(FSharpChoice<string, int>.NewChoice1Of2(seg));
            }
        }

        // Example: "list[2].name" gives Some [Choice1Of2 "list"; Choice2Of2 2; Choice1Of2 "name"].
        return isFirstPlainSegment && acc.Count > 0
            ? FSharpOption<FSharpList<FSharpChoice<string, int>>>.Some(SeqModule.ToList(acc))
            : null;
    }

    /// <summary>
    /// Strict syntactic parse of an idShort path. Percent-escapes are
    /// decoded first, surrounding whitespace and slashes are trimmed and
    /// remaining slashes count as dots. Returns None on any malformed input.
    /// </summary>
    public static FSharpOption<FSharpList<FSharpChoice<string, int>>> tryParseStrictIdShortPath(string rawPath)
    {
        // Null, empty or whitespace-only input is None.
        if (string.IsNullOrWhiteSpace(rawPath)) return null;

        string decoded;
        try
        {
            decoded = Uri.UnescapeDataString(rawPath);
        }
        catch (Exception)
        {
            // If unescaping throws, the empty string is rejected by the whitespace check below, so
            // the result is None.
            decoded = "";
        }

        // Example: " /Motor%2FSpeed/ " decodes to " /Motor/Speed/ ", is trimmed to "Motor/Speed"
        // and becomes "Motor.Speed"; whitespace between slashes and names survives here and is
        // trimmed per segment.
        var cleaned = decoded.Trim().Trim('/').Replace('/', '.');
        if (string.IsNullOrWhiteSpace(cleaned)) return null;

        return SplitIdShortPath(cleaned);
    }

    /// <summary>
    /// First element matching <c>seg</c> among <c>candidates</c>: an idShort
    /// match is preferred, then an ordinal idShort match, then a display
    /// label match; within each, the first in list order wins.
    /// </summary>
    internal static FSharpOption<AasElementNode> FindCandidateBySegment(string seg, FSharpList<AasElementNode> candidates)
    {
        // None is null, so each ?? moves on to the next matcher only when the previous one found
        // nothing.
        var byIdShort = ListModule.TryFind<AasElementNode>(new IdShortMatcher(seg), candidates);
        var byOrdinal = byIdShort ?? ListModule.TryFind<AasElementNode>(new IdShortOrdinalMatcher(seg), candidates);
        return byOrdinal ?? ListModule.TryFind<AasElementNode>(new DisplayLabelMatcher(seg), candidates);
    }

    /// <summary>
    /// Walks the steps level by level. A name step picks a candidate by
    /// segment; an index step is only valid directly inside an SML and
    /// must be in range. SMC children are entered as a plain level, SML
    /// children as an indexable level; any other element ends the walk.
    /// </summary>
    internal static FSharpOption<AasElementNode> ResolvePathSteps(FSharpList<FSharpChoice<string, int>> remSteps, bool inList, FSharpList<AasElementNode> candidates)
    {
        // An empty step list skips the loop and yields None.
        while (!remSteps.IsEmpty)
        {
            var step = remSteps.Head;
            var rest = remSteps.Tail;

            FSharpOption<AasElementNode> found;
            // The walk starts with inList false, so an index is accepted only after the previous
            // step landed on an SML; an index after a collection fails.
            if (step is FSharpChoice<string, int>.Choice2Of2 index)
            {
                // Indexing an F# list walks from its head, and the index counts every child,
                // including those left out of value-only output.
                found = inList && index.Item >= 0 && index.Item < candidates.Length
                    ? FSharpOption<AasElementNode>.Some(candidates[index.Item])
                    : null;
            }
            else
            {
                // Name steps are accepted at every level, including inside an SML, where they
                // match list children by segment.
                found = FindCandidateBySegment(((FSharpChoice<string, int>.Choice1Of2)step).Item, candidates);
            }

            if (found == null) return null;
            // The final step may land on any element kind; only intermediate steps must be
            // containers.
            if (rest.IsEmpty) return FSharpOption<AasElementNode>.Some(found.Value);

            // Both collection variants open a plain level, while an SML opens an indexable one.
            switch (found.Value)
            {
                case AasElementNode.AasSmcQual qualifiedCollection:
                    candidates = qualifiedCollection.children;
                    inList = false;
                    break;
                case AasElementNode.AasSmc collection:
                    candidates = collection.children;
                    inList = false;
                    break;
                case AasElementNode.AasSml smList:
                    candidates = smList.children;
                    inList = true;
                    break;
                default:
                    // A non-container with steps still left gives None, e.g. "Temp.x" where Temp
                    // is a Property.
                    return null;
            }

            remSteps = rest;
        }

        return null;
    }

    public static FSharpOption<AasElementNode> tryResolveElementByPath(AasSubmodelDoc sm, string idShortPath)
    {
        var steps = tryParseStrictIdShortPath(idShortPath);
        if (steps == null) return null;

        var roots =
            sm.structuredElementsValue.IsEmpty
                ? syncFlatPropsIntoStructured(sm).structuredElementsValue
                : sm.structuredElementsValue;
        return ResolvePathSteps(steps.Value, false, roots);
    }

    internal sealed class AsciiIdCharPredicate : FSharpFunc<char, bool>
    {
        internal AsciiIdCharPredicate()
        {
        }

        public override bool Invoke(char c)
        {
            // ASCII letters, digits and '_' only; non-ASCII letters such as 'é' return false.
            if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9'))
                return true;
            return c == '_';
        }

        internal static readonly AsciiIdCharPredicate Instance = new AsciiIdCharPredicate();
    }

    internal sealed class LengthComparer : OptimizedClosures.FSharpFunc<Tuple<string, string>, Tuple<string, string>, int>
    {
        internal LengthComparer()
        {
        }

        public override int Invoke(Tuple<string, string> a, Tuple<string, string> b)
        {
            // Sorts by Item1 length, longest first: ("abc", _) against ("ab", _) gives
            // 2.CompareTo(3) = -1, so "abc" comes first; equal lengths give 0.
            return b.Item1.Length.CompareTo(a.Item1.Length);
        }

        internal static readonly LengthComparer Instance = new LengthComparer();
    }

    internal sealed partial class OptionalStringMapper : FSharpFunc<string, FSharpOption<string>>
    {
        internal OptionalStringMapper()
        {
        }

        public override FSharpOption<string> Invoke(string token)
        {
            // Empty pieces left by the split are dropped.
            return string.IsNullOrEmpty(token) ? null : FSharpOption<string>.Some(token);
        }

        internal static readonly OptionalStringMapper Instance = new OptionalStringMapper();
    }

    internal sealed class NonEmptySegmentFilter : FSharpFunc<string, bool>
    {
        internal NonEmptySegmentFilter()
        {
        }

        public override bool Invoke(string p)
        {
            // Null, empty and whitespace-only pieces are rejected.
            return !string.IsNullOrWhiteSpace(p);
        }

        internal static readonly NonEmptySegmentFilter Instance = new NonEmptySegmentFilter();
    }

    internal sealed partial class ElementMapper : FSharpFunc<AasElementNode, AasElementNode>
    {
        internal ElementMapper()
        {
        }
    }
}
