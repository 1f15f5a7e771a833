/*
 * Turns raw labels, including Hangul text, into ASCII idShorts and URN segments, and builds AAS
 * element nodes such as properties, submodel element lists, file artifacts and IO spec nodes
 * around those ids. Hangul runs are rendered through a glossary scan, with per-syllable
 * romanization as the fallback. Sibling idShorts are handed to case-insensitive uniquifier objects
 * that hold a fresh set per call. RekeyNode rebuilds a node under a new idShort.
 * syncFlatPropsIntoStructured merges a submodel's flat key/value map into its structured element
 * list. The serializer and writer options are not held here; they are read from and written to
 * AasSharedData.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Codegen;
using Melronor.Runtime;
using System.Text.RegularExpressions;
using System.Collections.Concurrent;
using System.Text.Json.Serialization;
using AasRepositoryHelpers;

namespace Melronor.Aas
{
    public static partial class AasType2Model
    {
        internal static UTF8Encoding utf8NoBom => AasSharedData.StrictUtf8Encoding;
        internal static JsonSerializerOptions jsonIndentedOpts => AasSharedData.AasType2JsonOptions;
        /// <summary>
        /// The setter replaces the shared default in AasSharedData, so every other reader of
        /// AasType2JsonOptionsDefault sees the new options too.
        /// </summary>
        internal static JsonSerializerOptions SerializerOptions
        {
            get => AasSharedData.AasType2JsonOptionsDefault;
            set => AasSharedData.AasType2JsonOptionsDefault = value;
        }

        internal static JsonWriterOptions jsonIndentedWriterOpts => AasSharedData.AasJsonWriterOptions;
        internal static JsonWriterOptions WriterOptions
        {
            get => AasSharedData.IndentedJsonWriterOptions;
            set => AasSharedData.IndentedJsonWriterOptions = value;
        }

        /// <summary>
        /// The string must be non-empty and at most 128 characters, start with an ASCII letter, and
        /// contain only ASCII letters, digits and underscores. For example "Motor_1" passes, while
        /// "1Motor" and "Motor-1" fail.
        /// </summary>
        public static bool isStrictAsciiIdShort(string s) => 
            !string.IsNullOrEmpty(s) && s.Length <= 128 && 
            (s[0] >= 'A' && s[0] <= 'Z' || s[0] >= 'a' && s[0] <= 'z') && 
            s.All(ch => 
                ch >= 'A' && ch <= 'Z' || 
                ch >= 'a' && ch <= 'z' || 
                ch >= '0' && ch <= '9' || 
                ch == '_');

        /// <summary>
        /// These are the jamo romanization tables that romanizeHangulSyllable indexes by initial,
        /// medial and final position.
        /// </summary>
        internal static string[] hangulInitials => AasSharedData.HangulOnsets;

        internal static string[] hangulMedials => AasSharedData.HangulVowels;

        internal static string[] hangulFinals => AasSharedData.HangulFinals;

        /// <summary>
        /// TransliterateHangulRun scans this array in order, and the first entry that matches at
        /// the current position wins. The array's order therefore decides which term is used when
        /// entries overlap.
        /// </summary>
        internal static Tuple<string, string>[] koGlossarySorted => AasSharedData.SortedTermPairs;

        internal static Tuple<string, string>[] KoGlossaryExact => AasSharedData.KoreanEnglishTerms;

        internal static Tuple<string, string>[] KoGlossaryPhrases => AasSharedData.TermPairsSource;

        internal static string romanizeHangulSyllable(char ch)
        {
            // Precomposed Hangul syllables start at U+AC00, and the block holds 11172 of them. Any
            // character outside that range yields an empty string and is dropped.
            var code = ch - '\uAC00'; // ch - 0xAC00
            if (code < 0 || code > 11171) return "";
            // The code decomposes as initial*588 + medial*28 + final. For '한' (U+D55C) the code is
            // 10588, giving initial 18, medial 0 and final 4.
            var i = code / 588;
            var m = code % 588 / 28;
            var f = code % 28;
            var latin = hangulInitials[i] + hangulMedials[m] + hangulFinals[f];
            // The first letter is upper-cased so that consecutive syllables concatenate as
            // separate capitalised parts.
            if (latin.Length == 0) return "";
            return char.ToUpperInvariant(latin[0]) + latin.Substring(1);
        }

        /// <summary>
        /// The loop walks the run greedily. At each position it emits the English term of the first
        /// glossary entry that matches and skips past it; otherwise it romanizes one syllable and
        /// moves on by one character.
        /// </summary>
        internal static string TransliterateHangulRun(string hRun, Microsoft.FSharp.Core.Unit unitVar2)
        {
            var sb = new StringBuilder();
            var idx = 0;
            while (idx < hRun.Length)
            {
                var matched = false;
                var g = 0;
                while (g < koGlossarySorted.Length && !matched)
                {
                    var entry = koGlossarySorted[g];
                    var ko = entry.Item1;
                    var en = entry.Item2;
                    // The length check comes before the ordinal comparison so that a glossary
                    // entry longer than the rest of the run is skipped instead of reading past its
                    // end.
                    if (idx + ko.Length <= hRun.Length && string.CompareOrdinal(hRun, idx, ko, 0, ko.Length) == 0)
                    {
                        sb.Append(en);
                        idx += ko.Length;
                        matched = true;
                    }
                    else
                    {
                        g++;
                    }
                }
                if (!matched)
                {
                    sb.Append(romanizeHangulSyllable(hRun[idx]));
                    idx++;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// A run that is exactly one of these seven single-syllable Korean particles is dropped
        /// when it directly follows an ASCII letter or digit. For example, the "를" in "Motor를"
        /// contributes nothing. In any other position the run is transliterated.
        /// </summary>
        internal static string translateHangulRun(bool afterAsciiOrDigit, string hRun) =>
            (afterAsciiOrDigit && 
                (string.Equals(hRun, "을") || 
                string.Equals(hRun, "를") || 
                string.Equals(hRun, "이") || 
                string.Equals(hRun, "가") || 
                string.Equals(hRun, "은") || 
                string.Equals(hRun, "는") || 
                string.Equals(hRun, "의")))
            ? "" 
            : TransliterateHangulRun(hRun, null);

        internal static Regex subRunPattern => AasSharedData.WordTokenPattern;

        /// <summary>
        /// A fallbackStem that is not itself a valid idShort is replaced by "Item". Blank input
        /// returns the stem, and input that is already valid after trimming is returned as is.
        /// </summary>
        public static string makeScopedIdShort(string fallbackStem, string raw)
        {
            var stem = isStrictAsciiIdShort(fallbackStem) ? fallbackStem : "Item";
            if (string.IsNullOrWhiteSpace(raw)) return stem;
            var s = raw.Trim();
            if (isStrictAsciiIdShort(s)) return s;
            // Splitting on every run of characters that are neither ASCII alphanumerics nor Hangul
            // syllables breaks "12 mm/s" into "12", "mm" and "s". These tokens then go through
            // OptionalStringMapper before being joined.
            var tokens = Microsoft.FSharp.Collections.ArrayModule.Choose<string, string>(
                OptionalStringMapper.Instance,
                Regex.Split(s, @"[^0-9A-Za-z\uAC00-\uD7A3]+"));
            var joined = string.Join("_", tokens);
            // Repeated underscores are collapsed and edge underscores removed. If those tokens
            // come through the mapper unchanged, "12_mm_s" starts with a digit and therefore
            // becomes "N_12_mm_s".
            var collapsed = Regex.Replace(joined, @"_+", "_").Trim('_');
            var proposed = string.IsNullOrEmpty(collapsed) 
                ? stem 
                : (char.IsDigit(collapsed[0]) ? "N_" + collapsed : collapsed);
            // Cutting to 120 characters keeps the result within the 128-character limit. Trailing
            // underscores exposed by the cut are trimmed.
            return proposed.Length > 120 ? proposed.Substring(0, 120).TrimEnd('_') : proposed;
        }

        /// <summary>
        /// This accepts up to 256 characters that start with an ASCII alphanumeric or underscore
        /// and may then include dots and hyphens, so "v1.2-beta" is kept unchanged. Anything else
        /// falls back to idShort sanitizing.
        /// </summary>
        public static string makeUrnSegment(string fallbackStem, string raw)
        {
            var stem = isStrictAsciiIdShort(fallbackStem) ? fallbackStem : "Item";
            if (string.IsNullOrWhiteSpace(raw)) return stem;
            var t = raw.Trim();
            if (Regex.IsMatch(t, @"^[A-Za-z0-9_][A-Za-z0-9._-]{0,255}$"))
                return t;
            return makeScopedIdShort(stem, t);
        }

        /// <summary>
        /// Each ':' or '.' separated part is sanitized separately and rejoined with ':'. As a
        /// result "Robot.Arm:V2" becomes "Robot:Arm:V2", so dots end up as colons.
        /// </summary>
        public static string makeAssetTypeTail(string fallbackStem, string raw)
        {
            if (string.IsNullOrWhiteSpace(raw)) return makeUrnSegment(fallbackStem, "");
            var separators = new[] { ':', '.' };
            var parts = raw.Trim().Split(separators, StringSplitOptions.RemoveEmptyEntries);
            var cleaned = parts.Select(p => makeUrnSegment(fallbackStem, p)).ToArray();
            var nonEmpty = Microsoft.FSharp.Collections.ArrayModule.Filter(
                FuncConvert.FromFunc<string, bool>(s => !string.IsNullOrEmpty(s)), 
                cleaned);
            if (nonEmpty.Length == 0) return makeUrnSegment(fallbackStem, "");
            return string.Join(":", nonEmpty);
        }

        /// <summary>
        /// The node is rebuilt case by case with every field copied except the idShort. Collection
        /// children are re-run through ensureUniqueSiblings, list children are mapped through
        /// normalizeListChild, and any case not listed here is returned unchanged.
        /// </summary>
        internal static AasElementNode RekeyNode(FSharpFunc<AasElementNode, AasElementNode> normalizeListChild, AasElementNode n, string newId)
        {
            JsonObject withIdShort(JsonObject rawObj)
            {
                // The raw JSON is deep-cloned before idShort is overwritten so that the JsonObject
                // held by the original node is left untouched.
                var cloned = rawObj.DeepClone().AsObject();
                cloned["idShort"] = JsonValue.Create(newId);
                return cloned;
            }

            return n is AasElementNode.AasProp p 
                ? AasElementNode.NewAasProp(newId, p._displayLabel, p._valueType, p._valueStr, p._readOnly)
                : n is AasElementNode.AasMlp m 
                    ? AasElementNode.NewAasMlp(newId, m._displayLabel, m._values)
                    : n is AasElementNode.AasRef r 
                        ? AasElementNode.NewAasRef(newId, r._displayLabel, r._refType, r._targetId)
                        : n is AasElementNode.AasRefFull rf 
                            ? AasElementNode.NewAasRefFull(newId, rf._displayLabel, rf._semanticIdOpt, rf._refType, rf._referredSemanticIdOpt, rf._keys)
                            : n is AasElementNode.AasRel rel 
                                ? AasElementNode.NewAasRel(newId, rel._displayLabel, rel._semanticIdOpt, rel._firstKeys, rel._secondKeys)
                                : n is AasElementNode.AasOper oper 
                                    ? AasElementNode.NewAasOper(newId, oper._displayLabel)
                                    : n is AasElementNode.AasFile f 
                                        ? AasElementNode.NewAasFile(newId, f._displayLabel, f._contentType, f._rfc8089Uri, f._sha256)
                                        : n is AasElementNode.AasSmc smc 
                                            ? AasElementNode.NewAasSmc(newId, smc._displayLabel, ensureUniqueSiblings(smc._children))
                                            : n is AasElementNode.AasSmcQual smcQ 
                                                ? AasElementNode.NewAasSmcQual(newId, smcQ._displayLabel, smcQ._qualifiers, ensureUniqueSiblings(smcQ._children))
                                                : n is AasElementNode.AasSml sml 
                                                    ? AasElementNode.NewAasSml(newId, sml._displayLabel, sml._semanticIdOpt, sml._qualifiers, sml._orderRelevant, sml._semanticIdListElementOpt, sml._typeValueListElement, sml._valueTypeListElementOpt, Microsoft.FSharp.Collections.ListModule.Map(normalizeListChild, sml._children))
                                                    : n is AasElementNode.AasRawJson rawJson 
                                                        ? AasElementNode.NewAasRawJson(newId, withIdShort(rawJson._rawObj))
                                                        : n;
        }

        /// <summary>
        /// The set is created fresh on each call and handed to the mapper. Whatever it records is
        /// therefore scoped to this one sibling list and compared ignoring case, so "Motor" and
        /// "motor" collide.
        /// </summary>
        public static Microsoft.FSharp.Collections.FSharpList<AasElementNode> ensureUniqueSiblings(Microsoft.FSharp.Collections.FSharpList<AasElementNode> nodes)
        {
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            FSharpFunc<AasElementNode, AasElementNode> normalizeListChild = ElementMapper.Shared;
            return Microsoft.FSharp.Collections.ListModule.Map<AasElementNode, AasElementNode>(new ElementIdShortUniquifier(seen, normalizeListChild), nodes);
        }

        /// <summary>
        /// Each call creates its own claimed set. Repeated invocations of the returned function
        /// share that set, while separate claimers never see each other's ids.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpFunc<string, string> makeUniqueScopedIdClaimer(string fallbackStem)
        {
            var claimed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            return new IdShortUniquifier(fallbackStem, claimed);
        }

        /// <summary>
        /// MapIndexed passes each shell's position in the list to the uniquifier along with the
        /// shell. All shells share the one case-insensitive set.
        /// </summary>
        public static FSharpList<AasShellDoc> ensureUniqueShellIdShorts(FSharpList<AasShellDoc> shells)
        {
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            return Microsoft.FSharp.Collections.ListModule.MapIndexed<AasShellDoc, AasShellDoc>(new ShellDocUniquifier(seen), shells);
        }

        /// <summary>
        /// Blank input gives an empty string. Otherwise an optional case-insensitive "sha256:"
        /// prefix is removed and the digest lower-cased, so " SHA256: ABCD" becomes "abcd".
        /// </summary>
        internal static string stripShaPrefix(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw)) return "";
            var s = raw.Trim();
            var t = s.StartsWith("sha256:", StringComparison.OrdinalIgnoreCase)
                ? s.Substring("sha256:".Length).Trim()
                : s;
            return t.ToLowerInvariant();
        }

        /// <summary>
        /// The prop helpers use "Prop" as the fallback stem and pass true for the node's read-only
        /// flag. The hot helpers below use "Hot" and pass false.
        /// </summary>
        public static AasElementNode propInt(string idShort, FSharpOption<string> displayOpt, int v) =>
            AasElementNode.NewAasProp(makeScopedIdShort("Prop", idShort), displayOpt, AasValueType.XsInt, v.ToString(CultureInfo.InvariantCulture), true);

        public static AasElementNode propDouble(string idShort, FSharpOption<string> displayOpt, double v)
        {
            // The value is rounded to four decimals first. If the result is whole within 1e-6,
            // "%.1f" keeps one decimal so it still reads as a double: 3.00002 becomes "3.0".
            // Otherwise up to four decimals are printed, so 2.123456 becomes "2.1235".
            var rounded = Math.Round(v, 4);
            var text = Math.Abs(rounded - Math.Round(rounded)) < 1e-6
                ? Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<double, string>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<double, string>, Microsoft.FSharp.Core.Unit, string, string, double>("%.1f")).Invoke(rounded)
                : rounded.ToString("0.####", CultureInfo.InvariantCulture);
            return AasElementNode.NewAasProp(makeScopedIdShort("Prop", idShort), displayOpt, AasValueType.XsDouble, text, true);
        }

        public static AasElementNode propStr(string idShort, FSharpOption<string> displayOpt, string v) =>
            AasElementNode.NewAasProp(makeScopedIdShort("Prop", idShort), displayOpt, AasValueType.XsString, v, true);

        public static AasElementNode propBool(string idShort, FSharpOption<string> displayOpt, bool v) =>
            AasElementNode.NewAasProp(makeScopedIdShort("Prop", idShort), displayOpt, AasValueType.XsBoolean, v ? "true" : "false", true);

        public static AasElementNode hotStr(string idShort, FSharpOption<string> displayOpt, string v) =>
            AasElementNode.NewAasProp(makeScopedIdShort("Hot", idShort), displayOpt, AasValueType.XsString, v, false);

        public static AasElementNode hotBool(string idShort, FSharpOption<string> displayOpt, bool v) =>
            AasElementNode.NewAasProp(makeScopedIdShort("Hot", idShort), displayOpt, AasValueType.XsBoolean, v ? "true" : "false", false);

        public static AasElementNode hotInt(string idShort, FSharpOption<string> displayOpt, int v) =>
            AasElementNode.NewAasProp(makeScopedIdShort("Hot", idShort), displayOpt, AasValueType.XsInt, v.ToString(CultureInfo.InvariantCulture), false);

        /// <summary>
        /// The idShort comes from rawId, with listConceptKey as the fallback stem. Both semantic
        /// ids append their concept key to the same fixed base. The list is order-relevant, has no
        /// qualifiers and no list value type, and its children are mapped through
        /// NodeUniqueSiblings.
        /// </summary>
        public static AasElementNode SubmodelList(string listConceptKey, string elemConceptKey, string rawId, FSharpOption<string> displayOpt, FSharpList<AasElementNode> children)
        {
            var id = makeScopedIdShort(listConceptKey, rawId);
            var normalizedChildren = Microsoft.FSharp.Collections.ListModule.Map<AasElementNode, AasElementNode>(NodeUniqueSiblings.Shared, children);
            return AasElementNode.NewAasSml(id, displayOpt, 
                FSharpOption<string>.Some("https://vendor.example/smt/SequenceControlData/1/0/" + listConceptKey), 
                FSharpList<Tuple<string, string, string>>.Empty, 
                true, 
                FSharpOption<string>.Some("https://vendor.example/smt/SequenceControlData/1/0/" + elemConceptKey), 
                "SubmodelElementCollection", 
                null, 
                normalizedChildren);
        }

        /// <summary>
        /// This mirrors SubmodelList but declares ReferenceElement items and passes the children
        /// through unmapped.
        /// </summary>
        public static AasElementNode smlRefs(string listConceptKey, string elemConceptKey, string rawId, FSharpOption<string> displayOpt, FSharpList<AasElementNode> children) =>
            AasElementNode.NewAasSml(makeScopedIdShort(listConceptKey, rawId), displayOpt, 
                FSharpOption<string>.Some("https://vendor.example/smt/SequenceControlData/1/0/" + listConceptKey), 
                FSharpList<Tuple<string, string, string>>.Empty, 
                true, 
                FSharpOption<string>.Some("https://vendor.example/smt/SequenceControlData/1/0/" + elemConceptKey), 
                "ReferenceElement", 
                null, 
                children);

        public static AasElementNode artifactFileNode(string displayLabel, string contentType, string rfc8089Uri, string rawSha)
        {
            var sha = stripShaPrefix(rawSha);
            // The label is sanitized with the "File" stem and then prefixed. A prefixed id of 129
            // or more characters is no longer valid, so the outer call re-sanitizes and truncates
            // it to 120.
            var stem = "Artifact_" + makeScopedIdShort("File", displayLabel);
            // The File node's own digest field is left empty. The normalized digest lives in a
            // sibling Sha256 property instead.
            return AasElementNode.NewAasSmc(makeScopedIdShort("ArtifactFile", stem), FSharpOption<string>.Some(displayLabel),
                ensureUniqueSiblings(FSharpList<AasElementNode>.Cons(
                    AasElementNode.NewAasFile("DigitalFile", FSharpOption<string>.Some(displayLabel), contentType, rfc8089Uri, ""),
                    FSharpList<AasElementNode>.Cons(propStr("Sha256", null, sha), FSharpList<AasElementNode>.Empty))));
        }

        /// <summary>
        /// For xs:int, unparsable text becomes "0". For xs:double, the trimmed original text is
        /// kept when it parses to a finite number, so "1e3" stays "1e3", while "abc" and "NaN"
        /// become "0.0". Booleans are "true" only for a case-insensitive "true", and other types
        /// pass through with null turned into "".
        /// </summary>
        internal static string FormatValue(AasValueType vt, string rawV) =>
            vt.IsXsInt
                ? (int.TryParse(rawV, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)
                    ? i.ToString(CultureInfo.InvariantCulture)
                    : "0")
                : vt.IsXsDouble
                    ? (double.TryParse(rawV, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) && double.IsFinite(d)
                        ? ((rawV ?? "").Trim() is { Length: > 0 } normalized
                            ? normalized
                            : d.ToString("0.0####", CultureInfo.InvariantCulture))
                        : "0.0")
                    : vt.IsXsBoolean
                        ? (string.Equals(rawV, "true", StringComparison.OrdinalIgnoreCase) ? "true" : "false")
                        : (rawV ?? "");

        /// <summary>
        /// Structured elements picked by InlinePropertyChooser are indexed by key into a map.
        /// Map.ofList keeps the last of any duplicate keys. The flat entries are sorted with the
        /// shared comparer and each one is built into a node using that map.
        /// </summary>
        public static AasSubmodelDoc syncFlatPropsIntoStructured(AasSubmodelDoc sm)
        {
            var flatMap = Microsoft.FSharp.Collections.MapModule.OfList(
                Microsoft.FSharp.Collections.ListModule.Choose<AasElementNode, Tuple<string, Tuple<FSharpOption<string>, AasValueType, bool>>>(InlinePropertyChooser.Shared, sm.structuredElementsValue));
            var nonProp = Microsoft.FSharp.Collections.ListModule.Filter<AasElementNode>(NonInlinePropertyFilter.Shared, sm.structuredElementsValue);
            var patched = Microsoft.FSharp.Collections.ListModule.Map<Tuple<string, string>, AasElementNode>(
                new FlatPropNodeBuilder(flatMap),
                Microsoft.FSharp.Collections.ListModule.SortWith<Tuple<string, string>>(OrdinalKeyComparerFactory.Shared, Microsoft.FSharp.Collections.MapModule.ToList(sm.elementsValue)));
            // The rebuilt nodes come first, followed by the structured elements the filter kept.
            // The whole list is then made unique, while the flat elementsValue map is passed
            // through unchanged.
            return new AasSubmodelDoc(
                sm.idValue,
                sm.idShortValue,
                sm.displayNameValue,
                sm.semanticIdValue,
                sm.summaryValue,
                sm.elementsValue,
                ensureUniqueSiblings(Microsoft.FSharp.Core.Operators.op_Append(patched, nonProp)));
        }

        /// <summary>
        /// A range renders as "in [0, 10]", a set as "in {a, b}", and a comparison as its operator
        /// and right side, such as "&gt;= 5". Any case other than range or set is cast to
        /// InputCompare, and that cast throws for anything else.
        /// </summary>
        internal static string formatInputCondition(AstInputCondition cond)
        {
            if (cond is AstInputCondition.InputRange ir)
            {
                return Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string>>("in [%s, %s]")).Invoke(ir.lo).Invoke(ir.hi);
            }
            else if (cond is AstInputCondition.InputSet iset)
            {
                var items = iset.items;
                return Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("in {%s}")).Invoke(string.Join(", ", items));
            }
            else
            {
                var ic = (AstInputCondition.InputCompare)cond;
                return Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string>>("%s %s")).Invoke(ic.op).Invoke(ic.rhs);
            }
        }

        /// <summary>
        /// The Contact property comes first, then the Outputs list, then the Inputs list. Each list
        /// is added only when it is non-empty.
        /// </summary>
        internal static FSharpList<AasElementNode> buildIoSpecNodes(FSharpList<string> ioSpecs, FSharpOption<IoBindingEntry> _ioEntryOpt)
        {
            var summary = StructuredIoSpec.parseSpecs(ioSpecs);
            var items = new List<AasElementNode>();

            // An F# None option is represented as null, so this checks whether a contact was
            // parsed.
            if (summary.ContactOpt != null)
            {
                items.Add(propStr("Contact", null, summary.ContactOpt.Value));
            }
            // TailOrNull is null only for the empty F# list, so this tests whether any outputs
            // were parsed.
            if (!(summary.Outputs.TailOrNull == null))
            {
                var outputNodes = Microsoft.FSharp.Collections.ListModule.Map<AstOutputSpec, AasElementNode>(OutputSpecMapper.SharedOutputMapper, summary.Outputs);
                items.Add(SubmodelList("Outputs", "Output", "Outputs", null, outputNodes));
            }
            if (!(summary.Inputs.TailOrNull == null))
            {
                var inputNodes = Microsoft.FSharp.Collections.ListModule.Map<AstInputSpec, AasElementNode>(InputSpecMapper.SharedInputMapper, summary.Inputs);
                items.Add(SubmodelList("Inputs", "Input", "Inputs", null, inputNodes));
            }
            return Microsoft.FSharp.Collections.SeqModule.ToList(items);
        }
    }
}
