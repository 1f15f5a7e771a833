/*
 * Holds the intake rule record and the small function objects that load it from JSON embedded in
 * the assembly. EmbeddedRulesJson and EmbeddedSchemaJson return raw bytes through
 * HostIntake.embedded. RulesLoader passes the rule bytes from HostIntake.rulesBytes to
 * HostIntake.parseRules, and SchemaJsonParser decodes the schema bytes as UTF-8 into a JsonObject.
 * The reader classes each turn one JSON node or key/value pair into a string, decimal, list, map
 * or tuple, so whole arrays and objects can be mapped into F# lists, sets and maps. IntakeRules
 * stores the finished regexes, tables, caps and limits, and hands part of its equality and hashing
 * to helpers on HostIntake.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.Host;

public static partial class HostIntake
{
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed partial class IntakeRules : IEquatable<IntakeRules>, IStructuralEquatable
    {
        /// <summary>
        /// The DynamicDependency attribute tells the trimmer to keep every public and non-public
        /// field and property of IntakeRules whenever this constructor is kept. Reflection-based
        /// printing, such as the %+A format in ToString, can then still find them. The constructor
        /// stores each argument as given, with no checks, so null or empty collections pass
        /// straight into the record.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(IntakeRules))]
        public IntakeRules(string version, string sha256, FSharpList<string> kinds, FSharpMap<string, string> aliases, Regex marker, FSharpList<string> markerPrefixes, Regex assumptionMarker, FSharpList<Regex> badMarkers, FSharpList<Regex> addr, Regex qty, Regex quoted, Regex wordScan, Regex wordPattern, FSharpSet<string> wordRoles, FSharpSet<string> stopWords, FSharpSet<string> coverRoles, FSharpMap<string, decimal> timeUnits, Regex timeText, FSharpSet<string> commaLangs, Regex distributive, Regex realTime, FSharpSet<char> foldRemove, FSharpList<string> ruleIds, FSharpMap<string, string> ruleTexts, FSharpMap<string, string> ruleDefaults, FSharpMap<string, FSharpList<string>> kindTables, FSharpMap<string, string> kindCards, FSharpMap<string, FSharpList<string>> kindRules, FSharpMap<string, FSharpList<string>> kindSyntaxKeys, FSharpMap<string, FSharpList<FSharpList<string>>> kindRequiredRoles, FSharpMap<string, string> severity, FSharpMap<string, FSharpMap<string, string>> severityOverrides, FSharpList<Tuple<string, string>> partialSheetSeverity, FSharpMap<string, CapSet> caps, int sheetBytes, int sheetRows, int echoChars, int quickFixChars, FSharpList<string> truncationOrder, Regex sheetPlaceholder, FSharpList<decimal> timeGrid, int makespanBase, int makespanPerTransferEdge, int makespanPerZeroMsWork)
        {
            this.version = version;
            this.sha256 = sha256;
            this.kinds = kinds;
            this.aliases = aliases;
            this.marker = marker;
            this.markerPrefixes = markerPrefixes;
            this.assumptionMarker = assumptionMarker;
            this.badMarkers = badMarkers;
            // The addr parameter is stored in the field addr2, not in a field named addr.
            this.addr2 = addr;
            this.qty = qty;
            this.quoted = quoted;
            this.wordScan = wordScan;
            this.wordPattern = wordPattern;
            this.wordRoles = wordRoles;
            this.stopWords = stopWords;
            this.coverRoles = coverRoles;
            this.timeUnits = timeUnits;
            this.timeText = timeText;
            this.commaLangs = commaLangs;
            this.distributive = distributive;
            this.realTime = realTime;
            this.foldRemove = foldRemove;
            this.ruleIds = ruleIds;
            this.ruleTexts = ruleTexts;
            this.ruleDefaults = ruleDefaults;
            this.kindTables = kindTables;
            this.kindCards = kindCards;
            this.kindRules = kindRules;
            this.kindSyntaxKeys = kindSyntaxKeys;
            this.kindRequiredRoles = kindRequiredRoles;
            this.severity = severity;
            this.severityOverrides = severityOverrides;
            this.partialSheetSeverity = partialSheetSeverity;
            // Likewise, caps is stored in caps2. Code that reads the record must use these field
            // names.
            this.caps2 = caps;
            this.sheetBytes = sheetBytes;
            this.sheetRows = sheetRows;
            this.echoChars = echoChars;
            this.quickFixChars = quickFixChars;
            this.truncationOrder = truncationOrder;
            this.sheetPlaceholder = sheetPlaceholder;
            this.timeGrid = timeGrid;
            this.makespanBase = makespanBase;
            this.makespanPerTransferEdge = makespanPerTransferEdge;
            this.makespanPerZeroMsWork = makespanPerZeroMsWork;
        }

        public override string ToString()
        {
            // Formats the record with the F# %+A structured format, which prints every field with
            // its name. The text can be long, since it includes the rule maps, lists and regexes.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<IntakeRules, string>>(
                  new PrintfFormat<FSharpFunc<IntakeRules, string>, Unit, string, string, IntakeRules>("%+A")).Invoke(this);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            // Hashing is delegated to HostIntake.GetIntakeRulesHash with the caller's comparer, so
            // the choice of fields and how they are combined live there. The third argument is
            // passed as null.
            return this == null ? 0 : HostIntake.GetIntakeRulesHash(comp, this, null);
        }

        public sealed override int GetHashCode()
        {
            // Uses F#'s generic equality comparer, so the hash follows the same structural rules
            // as Equals(object, IEqualityComparer) when that overload is given the same comparer.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// This comparer-aware equality is used by structural comparisons that supply their own
        /// IEqualityComparer.
        /// </summary>
        public bool Equals(IntakeRules? obj, IEqualityComparer comp)
        {
            if (this == null)
            {
                return obj == null;
            }

            // version and sha256 are compared ordinally first. These are cheap string checks, so
            // records that differ there are rejected before any list, map or regex comparison
            // runs.
            if (obj != null && string.Equals(version, obj.version) && string.Equals(sha256, obj.sha256))
            {
                FSharpList<string> thisKinds = kinds;
                FSharpList<string> otherKinds = obj.kinds;
                // Here kinds, aliases and marker are compared with the comparer, and
                // HostIntake.EqualsFirstPart checks the remaining fields. Regex does not override
                // Equals, so marker matches only when both records hold the same Regex instance.
                if (thisKinds.Equals((object)otherKinds, comp) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, string>>(comp, aliases, obj.aliases) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Regex>(comp, marker, obj.marker) && HostIntake.EqualsFirstPart(this, obj, comp, null))
                {
                    return true;
                }
            }
            return false;
        }

        public bool Equals(object? obj, IEqualityComparer comp)
        {
            // An argument of any other type, or null, yields false without calling the typed
            // overload.
            if (obj is IntakeRules obj2)
            {
                return Equals(obj2, comp);
            }
            return false;
        }

        /// <summary>
        /// This overload is used by IEquatable and by the object Equals override below.
        /// </summary>
        public bool Equals(IntakeRules? obj)
        {
            if (this == null)
            {
                return obj == null;
            }

            // Compares the first seven fields inline, from version through assumptionMarker, using
            // F# equivalence-relation equality. HostIntake.EqualsFifthPart compares the rest. The
            // && chain stops at the first difference, so the earlier fields are the cheap rejects.
            if (obj != null && string.Equals(version, obj.version) && string.Equals(sha256, obj.sha256) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(kinds, obj.kinds) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(aliases, obj.aliases) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(marker, obj.marker) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(markerPrefixes, obj.markerPrefixes) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(assumptionMarker, obj.assumptionMarker) && HostIntake.EqualsFifthPart(this, obj, null))
            {
                return true;
            }
            return false;
        }

        public sealed override bool Equals(object? obj)
        {
            // Anything that is not an IntakeRules, null included, compares unequal.
            if (obj is IntakeRules obj2)
            {
                return Equals(obj2);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class EmbeddedRulesJson : FSharpFunc<Unit, byte[]>
    {
        [DebuggerNonUserCode]
        internal EmbeddedRulesJson()
        {
        }

        /// <summary>
        /// The unit argument is ignored. Each call returns whatever HostIntake.embedded yields for
        /// the resource named Melronor.Host.intake-rules.json.
        /// </summary>
        public override byte[] Invoke(Unit unitVar)
        {
            return HostIntake.embedded("Melronor.Host.intake-rules.json");
        }

        /// <summary>
        /// The class holds no state, so one shared instance serves every caller.
        /// </summary>
        internal static readonly EmbeddedRulesJson Instance = new EmbeddedRulesJson();
    }

    [Serializable]
    internal sealed class EmbeddedSchemaJson : FSharpFunc<Unit, byte[]>
    {
        [DebuggerNonUserCode]
        internal EmbeddedSchemaJson()
        {
        }

        public override byte[] Invoke(Unit unitVar)
        {
            // Same pattern as the rules reader, but for the resource holding the intake schema.
            return HostIntake.embedded("Melronor.Host.intake.schema.json");
        }

        internal static readonly EmbeddedSchemaJson Instance = new EmbeddedSchemaJson();
    }

    [Serializable]
    internal sealed class SchemaJsonParser : FSharpFunc<Unit, JsonObject>
    {
        [DebuggerNonUserCode]
        internal SchemaJsonParser()
        {
        }

        public override JsonObject Invoke(Unit unitVar)
        {
            // Reads the schema bytes through HostIntake.schemaBytes.Value, decodes them as UTF-8
            // and parses them. AsObject throws if the JSON root is not an object, for example an
            // array.
            return JsonNode.Parse(Encoding.UTF8.GetString(HostIntake.schemaBytes.Value)).AsObject();
        }

        internal static readonly SchemaJsonParser Instance = new SchemaJsonParser();
    }

    [Serializable]
    internal sealed class JsonTextReader : FSharpFunc<JsonNode, string>
    {
        [DebuggerNonUserCode]
        internal JsonTextReader()
        {
        }

        public override string Invoke(JsonNode node)
        {
            // GetValue<string> throws when the node is not a JSON string. A number such as 5 is
            // not converted to "5".
            return node.GetValue<string>();
        }

        internal static readonly JsonTextReader Instance = new JsonTextReader();
    }

    [Serializable]
    internal sealed class JsonStringListReader : FSharpFunc<JsonNode, FSharpList<string>>
    {
        /// <summary>
        /// Reads each element of the array. It is passed in so the same list logic can work with
        /// any element reader.
        /// </summary>
        public FSharpFunc<JsonNode, string> text;

        [DebuggerNonUserCode]
        internal JsonStringListReader(FSharpFunc<JsonNode, string> text)
        {
            this.text = text;
        }

        public override FSharpList<string> Invoke(JsonNode node)
        {
            // List building itself happens in HostIntake.ParseStringList. This class only binds
            // the element reader to it so it can be used as a one-argument function.
            return HostIntake.ParseStringList(text, node);
        }
    }

    [Serializable]
    internal sealed class DecimalEntryReader : FSharpFunc<KeyValuePair<string, JsonNode>, Tuple<string, decimal>>
    {
        [DebuggerNonUserCode]
        internal DecimalEntryReader()
        {
        }

        public override Tuple<string, decimal> Invoke(KeyValuePair<string, JsonNode> kv)
        {
            // Keeps the property name and reads the value as a JSON number. A value such as "1.5"
            // in quotes throws rather than being parsed. For example, {"min": 60} becomes ("min",
            // 60m).
            return new Tuple<string, decimal>(kv.Key, kv.Value.GetValue<decimal>());
        }

        internal static readonly DecimalEntryReader Instance = new DecimalEntryReader();
    }

    [Serializable]
    internal sealed class RegexEscaper : FSharpFunc<string, string>
    {
        [DebuggerNonUserCode]
        internal RegexEscaper()
        {
        }

        public override string Invoke(string str)
        {
            // Regex.Escape makes literal text safe inside a pattern. For example, "a.b" becomes
            // "a\.b", so the dot matches only a dot.
            return Regex.Escape(str);
        }

        internal static readonly RegexEscaper Instance = new RegexEscaper();
    }

    [Serializable]
    internal sealed class LengthThenOrdinalComparer : OptimizedClosures.FSharpFunc<string, string, int>
    {
        [DebuggerNonUserCode]
        internal LengthThenOrdinalComparer()
        {
        }

        public override int Invoke(string a, string b)
        {
            // Sorts longer strings first, then orders strings of equal length ordinally. For a =
            // "ab" and b = "abc": num = 3 and num2 = 2, so num3 = 1 and num4 = 1. A positive
            // result places "ab" after "abc".
            int num = b.Length;
            int num2 = a.Length;
            int num3 = (num > num2) ? 1 : 0;
            // Builds the sign from two comparisons instead of subtracting the lengths, so the
            // result is always -1, 0 or 1 and cannot overflow.
            int num4 = num3 - ((num < num2) ? 1 : 0);
            if (num4 == 0)
            {
                // Equal lengths fall back to ordinal order. "ba" against "ab" gives a positive
                // value, so "ab" comes first. Ties are fully ordered, which keeps the result
                // deterministic. In a regex alternation built from a list in this order, a longer
                // literal is tried before any shorter one that is its prefix.
                return string.CompareOrdinal(a, b);
            }
            return num4;
        }

        internal static readonly LengthThenOrdinalComparer Instance = new LengthThenOrdinalComparer();
    }

    [Serializable]
    internal sealed class TupleKeySelector : FSharpFunc<Tuple<string, decimal>, string>
    {
        [DebuggerNonUserCode]
        internal TupleKeySelector()
        {
        }

        public override string Invoke(Tuple<string, decimal> tupledArg)
        {
            // Takes the name out of a (name, decimal) pair, as read by DecimalEntryReader.
            return tupledArg.Item1;
        }

        internal static readonly TupleKeySelector Instance = new TupleKeySelector();
    }

    [Serializable]
    internal sealed class PatternEscaper : FSharpFunc<string, string>
    {
        [DebuggerNonUserCode]
        internal PatternEscaper()
        {
        }

        public override string Invoke(string str)
        {
            // Behaves the same as RegexEscaper: every regex metacharacter in the input is escaped.
            return Regex.Escape(str);
        }

        internal static readonly PatternEscaper Instance = new PatternEscaper();
    }

    [Serializable]
    internal sealed class StringEntryReader : FSharpFunc<KeyValuePair<string, JsonNode>, Tuple<string, string>>
    {
        [DebuggerNonUserCode]
        internal StringEntryReader()
        {
        }

        public override Tuple<string, string> Invoke(KeyValuePair<string, JsonNode> kv)
        {
            // Produces a (key, text) pair. The value must be a JSON string, or GetValue throws.
            return new Tuple<string, string>(kv.Key, kv.Value.GetValue<string>());
        }

        internal static readonly StringEntryReader Instance = new StringEntryReader();
    }

    [Serializable]
    internal sealed class CultureInvariantRegexFactory : FSharpFunc<string, Regex>
    {
        [DebuggerNonUserCode]
        internal CultureInvariantRegexFactory()
        {
        }

        public override Regex Invoke(string p)
        {
            // CultureInvariant makes case-insensitive matching, when a pattern turns it on, ignore
            // the current culture, so the same input matches the same way on every machine. No
            // match timeout is passed, so the default timeout applies.
            return new Regex(p, RegexOptions.CultureInvariant);
        }

        internal static readonly CultureInvariantRegexFactory Instance = new CultureInvariantRegexFactory();
    }

    [Serializable]
    internal sealed class CultureInvariantRegexBuilder : FSharpFunc<string, Regex>
    {
        [DebuggerNonUserCode]
        internal CultureInvariantRegexBuilder()
        {
        }

        public override Regex Invoke(string p)
        {
            // Identical to CultureInvariantRegexFactory: a culture-invariant Regex with no
            // explicit timeout.
            return new Regex(p, RegexOptions.CultureInvariant);
        }

        internal static readonly CultureInvariantRegexBuilder Instance = new CultureInvariantRegexBuilder();
    }

    [Serializable]
    internal sealed class LiteralPatternEscaper : FSharpFunc<string, string>
    {
        [DebuggerNonUserCode]
        internal LiteralPatternEscaper()
        {
        }

        public override string Invoke(string str)
        {
            // Same escaping as the other two escapers, so patterns made from either one match the
            // same text.
            return Regex.Escape(str);
        }

        internal static readonly LiteralPatternEscaper Instance = new LiteralPatternEscaper();
    }

    [Serializable]
    internal sealed class StringToCharList : FSharpFunc<string, FSharpList<char>>
    {
        [DebuggerNonUserCode]
        internal StringToCharList()
        {
        }

        public override FSharpList<char> Invoke(string c)
        {
            // Splits by UTF-16 code unit, not by rune. A character outside the Basic Multilingual
            // Plane therefore yields two surrogate chars in the list.
            return SeqModule.ToList<char>(c);
        }

        internal static readonly StringToCharList Instance = new StringToCharList();
    }

    [Serializable]
    internal sealed class IdKoPairReader : FSharpFunc<JsonNode, Tuple<string, string>>
    {
        [DebuggerNonUserCode]
        internal IdKoPairReader()
        {
        }

        public override Tuple<string, string> Invoke(JsonNode r)
        {
            // Each row needs string properties named id and ko. A missing property makes the
            // indexer return null, and the following GetValue call then fails.
            return new Tuple<string, string>(r["id"].GetValue<string>(), r["ko"].GetValue<string>());
        }

        internal static readonly IdKoPairReader Instance = new IdKoPairReader();
    }

    [Serializable]
    internal sealed class IdDefaultPairReader : FSharpFunc<JsonNode, Tuple<string, string>>
    {
        [DebuggerNonUserCode]
        internal IdDefaultPairReader()
        {
        }

        public override Tuple<string, string> Invoke(JsonNode r)
        {
            // Same shape as IdKoPairReader, but reads the row's default text instead of ko.
            return new Tuple<string, string>(r["id"].GetValue<string>(), r["default"].GetValue<string>());
        }

        internal static readonly IdDefaultPairReader Instance = new IdDefaultPairReader();
    }

    [Serializable]
    internal sealed class KeyedTextListReader : FSharpFunc<KeyValuePair<string, JsonNode>, Tuple<string, FSharpList<string>>>
    {
        /// <summary>
        /// Reads each element of the list held under a key.
        /// </summary>
        public FSharpFunc<JsonNode, string> text;

        [DebuggerNonUserCode]
        internal KeyedTextListReader(FSharpFunc<JsonNode, string> text)
        {
            this.text = text;
        }

        public override Tuple<string, FSharpList<string>> Invoke(KeyValuePair<string, JsonNode> kv)
        {
            // Keeps the property name and lets HostIntake.ParseStringList read the value, so {"k":
            // ["a","b"]} becomes ("k", ["a"; "b"]) when text reads plain strings.
            return new Tuple<string, FSharpList<string>>(kv.Key, HostIntake.ParseStringList(text, kv.Value));
        }
    }

    [Serializable]
    internal sealed class KeyStringEntryReader : FSharpFunc<KeyValuePair<string, JsonNode>, Tuple<string, string>>
    {
        [DebuggerNonUserCode]
        internal KeyStringEntryReader()
        {
        }

        public override Tuple<string, string> Invoke(KeyValuePair<string, JsonNode> kv)
        {
            return new Tuple<string, string>(kv.Key, kv.Value.GetValue<string>());
        }

        internal static readonly KeyStringEntryReader Instance = new KeyStringEntryReader();
    }

    [Serializable]
    internal sealed class KeyedTextListReaderAlt : FSharpFunc<KeyValuePair<string, JsonNode>, Tuple<string, FSharpList<string>>>
    {
        /// <summary>
        /// Reads each element of the list held under a key.
        /// </summary>
        public FSharpFunc<JsonNode, string> text;

        [DebuggerNonUserCode]
        internal KeyedTextListReaderAlt(FSharpFunc<JsonNode, string> text)
        {
            this.text = text;
        }

        public override Tuple<string, FSharpList<string>> Invoke(KeyValuePair<string, JsonNode> kv)
        {
            // Behaves like KeyedTextListReader: the key stays as it is and the value goes through
            // HostIntake.ParseStringList.
            return new Tuple<string, FSharpList<string>>(kv.Key, HostIntake.ParseStringList(text, kv.Value));
        }
    }

    [Serializable]
    internal sealed class KeyedStringListReader : FSharpFunc<KeyValuePair<string, JsonNode>, Tuple<string, FSharpList<string>>>
    {
        /// <summary>
        /// Reads each element of the list held under a key.
        /// </summary>
        public FSharpFunc<JsonNode, string> text;

        [DebuggerNonUserCode]
        internal KeyedStringListReader(FSharpFunc<JsonNode, string> text)
        {
            this.text = text;
        }

        public override Tuple<string, FSharpList<string>> Invoke(KeyValuePair<string, JsonNode> kv)
        {
            // Same key/list pairing as the two readers above.
            return new Tuple<string, FSharpList<string>>(kv.Key, HostIntake.ParseStringList(text, kv.Value));
        }
    }

    [Serializable]
    internal sealed class KeyedNestedListReader : FSharpFunc<KeyValuePair<string, JsonNode>, Tuple<string, FSharpList<FSharpList<string>>>>
    {
        /// <summary>
        /// Turns one inner array element into a list of strings.
        /// </summary>
        public FSharpFunc<JsonNode, FSharpList<string>> texts;

        [DebuggerNonUserCode]
        internal KeyedNestedListReader(FSharpFunc<JsonNode, FSharpList<string>> texts)
        {
            this.texts = texts;
        }

        public override Tuple<string, FSharpList<FSharpList<string>>> Invoke(KeyValuePair<string, JsonNode> kv)
        {
            string key = kv.Key;
            // AsArray throws if the value under the key is not a JSON array.
            JsonArray jsonArray = kv.Value.AsArray();
            // Maps each inner element through texts in order. If texts reads arrays of strings,
            // {"k": [["a","b"],["c"]]} becomes ("k", [["a";"b"];["c"]]). An empty outer array
            // gives an empty list.
            return new Tuple<string, FSharpList<FSharpList<string>>>(key, SeqModule.ToList<FSharpList<string>>(SeqModule.Map<JsonNode, FSharpList<string>>(texts, jsonArray)));
        }
    }

    [Serializable]
    internal sealed class KeyStringValueReader : FSharpFunc<KeyValuePair<string, JsonNode>, Tuple<string, string>>
    {
        [DebuggerNonUserCode]
        internal KeyStringValueReader()
        {
        }

        public override Tuple<string, string> Invoke(KeyValuePair<string, JsonNode> kv)
        {
            // Reads one key/value property as a (key, text) pair. The value must be a JSON string.
            return new Tuple<string, string>(kv.Key, kv.Value.GetValue<string>());
        }

        internal static readonly KeyStringValueReader Instance = new KeyStringValueReader();
    }

    [Serializable]
    internal sealed class PairStringReader : FSharpFunc<KeyValuePair<string, JsonNode>, Tuple<string, string>>
    {
        [DebuggerNonUserCode]
        internal PairStringReader()
        {
        }

        public override Tuple<string, string> Invoke(KeyValuePair<string, JsonNode> o)
        {
            // Used only inside KeyedStringMapReader, for the properties of each nested object.
            return new Tuple<string, string>(o.Key, o.Value.GetValue<string>());
        }

        internal static readonly PairStringReader Instance = new PairStringReader();
    }

    [Serializable]
    internal sealed class KeyedStringMapReader : FSharpFunc<KeyValuePair<string, JsonNode>, Tuple<string, FSharpMap<string, string>>>
    {
        [DebuggerNonUserCode]
        internal KeyedStringMapReader()
        {
        }

        public override Tuple<string, FSharpMap<string, string>> Invoke(KeyValuePair<string, JsonNode> kv)
        {
            string key = kv.Key;
            JsonObject jsonObject = kv.Value.AsObject();
            // Converts the nested object into an F# map, so {"a": {"x": "high"}} becomes ("a", map
            // ["x", "high"]). Every nested value must be a JSON string. An empty object gives an
            // empty map.
            return new Tuple<string, FSharpMap<string, string>>(key, MapModule.OfSeq<string, string>(SeqModule.Map((FSharpFunc<KeyValuePair<string, JsonNode>, Tuple<string, string>>)HostIntake.PairStringReader.Instance, jsonObject)));
        }

        internal static readonly KeyedStringMapReader Instance = new KeyedStringMapReader();
    }

    [Serializable]
    internal sealed class CapSetLookup : FSharpFunc<string, Tuple<string, CapSet>>
    {
        /// <summary>
        /// The capability section of the parsed rules, shared by every lookup this instance
        /// performs.
        /// </summary>
        public JsonObject caps;

        [DebuggerNonUserCode]
        internal CapSetLookup(JsonObject caps)
        {
            this.caps = caps;
        }

        public override Tuple<string, CapSet> Invoke(string p)
        {
            // Pairs each name with the CapSet that HostIntake.ReadCapabilitySet builds from caps,
            // so a list of names becomes (name, CapSet) pairs that can fill a map.
            return new Tuple<string, CapSet>(p, HostIntake.ReadCapabilitySet(caps, p));
        }
    }

    [Serializable]
    internal sealed class DecimalNodeReader : FSharpFunc<JsonNode, decimal>
    {
        [DebuggerNonUserCode]
        internal DecimalNodeReader()
        {
        }

        public override decimal Invoke(JsonNode g)
        {
            // Each grid entry must be a JSON number. Its exact decimal value is kept, with no
            // rounding through double.
            return g.GetValue<decimal>();
        }

        internal static readonly DecimalNodeReader Instance = new DecimalNodeReader();
    }

    [Serializable]
    internal sealed class RulesLoader : FSharpFunc<Unit, IntakeRules>
    {
        [DebuggerNonUserCode]
        internal RulesLoader()
        {
        }

        public override IntakeRules Invoke(Unit unitVar)
        {
            // Hands the embedded rule bytes, read through HostIntake.rulesBytes.Value, to
            // HostIntake.parseRules. Any parse error therefore surfaces when this function is
            // invoked.
            return HostIntake.parseRules(HostIntake.rulesBytes.Value);
        }

        internal static readonly RulesLoader Instance = new RulesLoader();
    }

    [Serializable]
    internal sealed class RuneFilter : FSharpFunc<System.Text.Rune, bool>
    {
        [DebuggerNonUserCode]
        internal RuneFilter()
        {
        }

        public override bool Invoke(System.Text.Rune rune)
        {
            // Keeps a rune unless it is a line or paragraph separator, a control character or an
            // invisible format character. 'A' passes. '\n' and '\t' are Control and are dropped.
            // U+2028 is a LineSeparator, and U+200B is Format, so both are removed. Working on
            // runes means a surrogate pair is judged as one character.
            return System.Text.Rune.GetUnicodeCategory(rune) is not (
                System.Globalization.UnicodeCategory.LineSeparator or
                System.Globalization.UnicodeCategory.ParagraphSeparator or
                System.Globalization.UnicodeCategory.Control or
                System.Globalization.UnicodeCategory.Format);
        }

        /// <summary>
        /// Stateless, so one shared instance can be reused as the filter function everywhere.
        /// </summary>
        internal static readonly RuneFilter Instance = new RuneFilter();
    }
}
