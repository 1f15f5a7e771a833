/*
 * Provides the small F# function objects that HostIntake passes to its collection pipelines, along
 * with the IntakeOutcome record that carries a finished intake. The function objects filter rows
 * and findings, project rows into string keys or tuples, and turn those values into
 * System.Text.Json nodes. Stateless functions are reused through a static Instance. Closures hold
 * what they need in public fields, such as the IntakeRules, a keep set, a severity string or a
 * JSON array. Where a value can come from input ("of", "why", tokens, lookups), it goes through
 * echo with the captured rules before it is written to JSON. Rule names, line keys and classes are
 * written unchanged.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Unicode;

namespace Melronor.Host
{
    public static partial class HostIntake {
        internal sealed partial class EmptyJsonNodeFunc : FSharpFunc<string, JsonNode>
        {
            public override JsonNode Invoke(string value)
            {
                // JsonValue.Create with a string returns null for a null input, so a null string
                // becomes a missing node rather than a JSON null value. Any other string,
                // including "", becomes a JSON string value.
                return JsonValue.Create(value, default(JsonNodeOptions?));
            }
            /// <summary>
            /// The function keeps no state, so this single shared instance can be reused across
            /// every pipeline call.
            /// </summary>
            internal static readonly HostIntake.EmptyJsonNodeFunc Instance = new HostIntake.EmptyJsonNodeFunc();
        }

        [Serializable]
        internal sealed class JsonValueFromStringCopy : FSharpFunc<string, JsonNode>
        {
            [DebuggerNonUserCode]
            internal JsonValueFromStringCopy()
            {
            }
            public override JsonNode Invoke(string value)
            {
                return JsonValue.Create(value, default(JsonNodeOptions?));
            }
            internal static readonly HostIntake.JsonValueFromStringCopy Instance = new HostIntake.JsonValueFromStringCopy();
        }

        [Serializable]
        internal sealed class RowNotAssumed : FSharpFunc<HostIntake.Row, bool>
        {
            [DebuggerNonUserCode]
            internal RowNotAssumed()
            {
            }
            public override bool Invoke(HostIntake.Row row)
            {
                // The comparison is ordinal and case-sensitive, so "Assumed" or a null stValue
                // counts as not assumed and returns true. Together with AssumedRowFilter this
                // splits every row into exactly one of two groups.
                return !string.Equals(row.stValue, "assumed");
            }
            internal static readonly HostIntake.RowNotAssumed Instance = new HostIntake.RowNotAssumed();
        }

        [Serializable]
        internal sealed class EntityKeyWithOptionalText : FSharpFunc<HostIntake.Row, Tuple<string, string>>
        {
            [DebuggerNonUserCode]
            internal EntityKeyWithOptionalText()
            {
            }
            public override Tuple<string, string> Invoke(HostIntake.Row row)
            {
                // An F# None option is represented as null here, so a row without a rule option
                // gives (entityKey(row), ""). For example, a row with ruleOption Some "r1" gives
                // (key, "r1").
                return Tuple.Create<string, string>(HostIntake.entityKey(row), row.ruleOption != null ? row.ruleOption.Value : "");
            }
            internal static readonly HostIntake.EntityKeyWithOptionalText Instance = new HostIntake.EntityKeyWithOptionalText();
        }

        [Serializable]
        internal sealed class AssumedRowFilter : FSharpFunc<HostIntake.Row, bool>
        {
            [DebuggerNonUserCode]
            internal AssumedRowFilter()
            {
            }
            public override bool Invoke(HostIntake.Row row)
            {
                // Returns true only when stValue is exactly "assumed". A null or differently cased
                // value returns false.
                return string.Equals(row.stValue, "assumed");
            }
            internal static readonly HostIntake.AssumedRowFilter Instance = new HostIntake.AssumedRowFilter();
        }

        [Serializable]
        internal sealed class RowOfAndRule : FSharpFunc<HostIntake.Row, Tuple<string, string>>
        {
            [DebuggerNonUserCode]
            internal RowOfAndRule()
            {
            }
            public override Tuple<string, string> Invoke(HostIntake.Row row)
            {
                // Reads the "of" and "rule" fields into a pair whose shape matches the tuple that
                // AssumedNodeMapper consumes.
                return Tuple.Create<string, string>(HostIntake.ReadString(row, "of"), HostIntake.ReadString(row, "rule"));
            }
            internal static readonly HostIntake.RowOfAndRule Instance = new HostIntake.RowOfAndRule();
        }

        [Serializable]
        internal sealed class AssumedNodeMapper : FSharpFunc<Tuple<string, string>, JsonNode>
        {
            /// <summary>
            /// Holds the rules that echo needs when the "of" value is written out.
            /// </summary>
            public HostIntake.IntakeRules Rules;

            [DebuggerNonUserCode]
            internal AssumedNodeMapper(HostIntake.IntakeRules rules)
            {
                this.Rules = rules;
            }

            public override JsonNode Invoke(Tuple<string, string> tupledArg)
            {
                string item = tupledArg.Item1;
                string item2 = tupledArg.Item2;
                // Builds {"of": echo(rules, of), "rule": rule}. Only the "of" value goes through
                // echo; the rule name is stored exactly as read.
                JsonObject jsonObject = new JsonObject(default(JsonNodeOptions?));
                ((JsonNode)jsonObject)["of"] = (JsonNode)JsonValue.Create(HostIntake.echo(this.Rules, item), default(JsonNodeOptions?));
                ((JsonNode)jsonObject)["rule"] = (JsonNode)JsonValue.Create(item2, default(JsonNodeOptions?));
                return jsonObject;
            }
        }

        [Serializable]
        internal sealed class PartialStringFunc : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Partial;

            [DebuggerNonUserCode]
            internal PartialStringFunc(FSharpFunc<string, string> partial)
            {
                this.Partial = partial;
            }

            public override string Invoke(string value)
            {
                // Forwards the second curried argument to the function that the first argument
                // already produced.
                return this.Partial.Invoke(value);
            }
        }

        [Serializable]
        internal sealed class CurriedStringFunc3 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Apply;

            [DebuggerNonUserCode]
            internal CurriedStringFunc3(FSharpFunc<string, FSharpFunc<string, string>> apply)
            {
                this.Apply = apply;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                // Applies the first argument, then wraps the returned one-argument function. A
                // later call can then supply the second argument through PartialStringFunc.Invoke.
                FSharpFunc<string, string> partial = this.Apply.Invoke(value);
                return new PartialStringFunc(partial);
            }
        }

        [Serializable]
        internal sealed class RowToMessageJson : FSharpFunc<HostIntake.Row, JsonNode>
        {
            public HostIntake.IntakeRules Rules;

            [DebuggerNonUserCode]
            internal RowToMessageJson(HostIntake.IntakeRules rules)
            {
                this.Rules = rules;
            }

            public override JsonNode Invoke(HostIntake.Row row)
            {
                // Builds a curried two-argument formatter from the "%s: %s" pattern. It yields a
                // function that takes the first string and returns a function that takes the
                // second.
                FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s: %s"));
                // Applies both echoed strings in one call. For example, of = "a" and why = "b"
                // give "a: b", assuming echo returns them unchanged under the given rules. The
                // message is a single JSON string, not an object.
                string value = FSharpFunc<string, string>.InvokeFast<string>(new CurriedStringFunc3(format), HostIntake.echo(this.Rules, HostIntake.ReadString(row, "of")), HostIntake.echo(this.Rules, HostIntake.ReadString(row, "why")));
                return JsonValue.Create(value, default(JsonNodeOptions?));
            }
        }

        [Serializable]
        internal sealed class IgnoredLineKeyMapper : FSharpFunc<HostIntake.Row, string>
        {
            [DebuggerNonUserCode]
            internal IgnoredLineKeyMapper()
            {
            }
            public override string Invoke(HostIntake.Row row)
            {
                // Projects a row to its "line" field, so rows can be keyed or grouped by line
                // text.
                return HostIntake.ReadString(row, "line");
            }
            internal static readonly HostIntake.IgnoredLineKeyMapper Instance = new HostIntake.IgnoredLineKeyMapper();
        }

        [Serializable]
        internal sealed class OmittedEntryJson : FSharpFunc<Tuple<string, int>, JsonNode>
        {
            [DebuggerNonUserCode]
            internal OmittedEntryJson()
            {
            }
            public override JsonNode Invoke(Tuple<string, int> tupledArg)
            {
                string item = tupledArg.Item1;
                int item2 = tupledArg.Item2;
                // Builds {"path": path, "omitted": count}. For example, ("x.txt", 3) becomes
                // {"path":"x.txt","omitted":3}, with the count kept as a JSON number.
                JsonObject jsonObject = new JsonObject(default(JsonNodeOptions?));
                ((JsonNode)jsonObject)["path"] = (JsonNode)JsonValue.Create(item, default(JsonNodeOptions?));
                ((JsonNode)jsonObject)["omitted"] = (JsonNode)JsonValue.Create(item2, default(JsonNodeOptions?));
                return jsonObject;
            }
            internal static readonly HostIntake.OmittedEntryJson Instance = new HostIntake.OmittedEntryJson();
        }

        [Serializable]
        internal sealed class JsonNodeToStringOption : FSharpFunc<JsonNode, FSharpOption<string>>
        {
            [DebuggerNonUserCode]
            internal JsonNodeToStringOption()
            {
            }
            public override FSharpOption<string> Invoke(JsonNode node)
            {
                // Delegates to stringOf and returns its option unchanged, so a caller such as a
                // choose step can drop nodes that give None.
                return HostIntake.stringOf(node);
            }
            internal static readonly HostIntake.JsonNodeToStringOption Instance = new HostIntake.JsonNodeToStringOption();
        }

        [Serializable]
        internal sealed class IndexPredicate : FSharpFunc<int, bool>
        {
            /// <summary>
            /// The array that the indices passed to Invoke refer to. The predicate reads it, so
            /// later changes to the array affect later calls.
            /// </summary>
            public JsonArray items;

            public FSharpFunc<JsonNode, bool> pick;

            [DebuggerNonUserCode]
            internal IndexPredicate(JsonArray items, FSharpFunc<JsonNode, bool> pick)
            {
                this.items = items;
                this.pick = pick;
            }

            public override bool Invoke(int index)
            {
                // Turns a node predicate into an index predicate. The index must lie within the
                // array, or the JsonArray indexer throws ArgumentOutOfRangeException.
                return this.pick.Invoke(this.items[index]);
            }
        }

        [Serializable]
        internal sealed class IsInfoSeverity : FSharpFunc<JsonNode, bool>
        {
            [DebuggerNonUserCode]
            internal IsInfoSeverity()
            {
            }
            public override bool Invoke(JsonNode f)
            {
                // Requires each finding node to have a string "sev" property. A missing key yields
                // a null node and a NullReferenceException, and a non-string value makes GetValue
                // throw. The match is ordinal, so "Info" does not count.
                return string.Equals(f["sev"].GetValue<string>(), "info");
            }
            internal static readonly HostIntake.IsInfoSeverity Instance = new HostIntake.IsInfoSeverity();
        }

        [Serializable]
        internal sealed class IsWarningSeverity : FSharpFunc<JsonNode, bool>
        {
            [DebuggerNonUserCode]
            internal IsWarningSeverity()
            {
            }
            public override bool Invoke(JsonNode f)
            {
                // Same contract as IsInfoSeverity, but it matches only the exact string "warning".
                return string.Equals(f["sev"].GetValue<string>(), "warning");
            }
            internal static readonly HostIntake.IsWarningSeverity Instance = new HostIntake.IsWarningSeverity();
        }

        [Serializable]
        internal sealed class IsErrorSeverity : FSharpFunc<JsonNode, bool>
        {
            [DebuggerNonUserCode]
            internal IsErrorSeverity()
            {
            }
            public override bool Invoke(JsonNode f)
            {
                // Same contract as IsInfoSeverity, but it matches only the exact string "error".
                return string.Equals(f["sev"].GetValue<string>(), "error");
            }
            internal static readonly HostIntake.IsErrorSeverity Instance = new HostIntake.IsErrorSeverity();
        }

        [Serializable]
        internal sealed class IsErrorSeverityAgain : FSharpFunc<JsonNode, bool>
        {
            [DebuggerNonUserCode]
            internal IsErrorSeverityAgain()
            {
            }
            public override bool Invoke(JsonNode f)
            {
                // Uses the same test as IsErrorSeverity and is returned as its own instance.
                return string.Equals(f["sev"].GetValue<string>(), "error");
            }
            internal static readonly HostIntake.IsErrorSeverityAgain Instance = new HostIntake.IsErrorSeverityAgain();
        }

        [Serializable]
        internal sealed class RuleInKeepSet : FSharpFunc<JsonNode, bool>
        {
            /// <summary>
            /// The set of rule names to keep. F# set membership uses string comparison, so the
            /// lookup is case-sensitive.
            /// </summary>
            public FSharpSet<string> keep;

            [DebuggerNonUserCode]
            internal RuleInKeepSet(FSharpSet<string> keep)
            {
                this.keep = keep;
            }

            public override bool Invoke(JsonNode rule)
            {
                // The integer indexer requires the rule node to be a JSON array whose first
                // element is a string naming the rule. The node is kept only if that name is in
                // the keep set. An object node or an empty array makes the indexer throw.
                return keep.Contains(rule[0].GetValue<string>());
            }
        }

        [Serializable]
        internal sealed class JsonPairToStringTuple : FSharpFunc<KeyValuePair<string, JsonNode>, Tuple<string, string>>
        {
            [DebuggerNonUserCode]
            internal JsonPairToStringTuple()
            {
            }
            public override Tuple<string, string> Invoke(KeyValuePair<string, JsonNode> kv)
            {
                // Every property value must be a JSON string. A null value throws
                // NullReferenceException, and a number or nested node makes GetValue throw.
                return Tuple.Create<string, string>(kv.Key, kv.Value.GetValue<string>());
            }
            internal static readonly HostIntake.JsonPairToStringTuple Instance = new HostIntake.JsonPairToStringTuple();
        }

        [Serializable]
        internal sealed class ValueDiffersFromLookup : FSharpFunc<Tuple<string, string>, bool>
        {
            public HostIntake.IntakeRules Rules;

            [DebuggerNonUserCode]
            internal ValueDiffersFromLookup(HostIntake.IntakeRules rules)
            {
                this.Rules = rules;
            }

            public override bool Invoke(Tuple<string, string> tupledArg)
            {
                string item = tupledArg.Item1;
                string item2 = tupledArg.Item2;
                // Looks up the key through LookupCompactCard with the captured rules.
                FSharpOption<string> fSharpOption = HostIntake.LookupCompactCard(Rules, item);
                if (fSharpOption != null)
                {
                    string value = fSharpOption.Value;
                    // Returns true only when a compact card exists and its text differs from the
                    // given value. For example, a lookup of "k" giving Some "v2" against "v1" is
                    // true, and Some "v1" is false.
                    return !string.Equals(value, item2);
                }
                // A key with no compact card is never reported as differing.
                return false;
            }
        }

        [Serializable]
        internal sealed partial class DropCandidate : FSharpFunc<string, bool>
        {
            /// <summary>
            /// Rules captured for use during the candidate test.
            /// </summary>
            public HostIntake.IntakeRules Rules;

            /// <summary>
            /// The intake object is held by reference, so any change made through this field is
            /// visible to whoever created the closure.
            /// </summary>
            public JsonObject intake;

            /// <summary>
            /// A mutable list of (path, count) pairs held by reference. Anything added to it is
            /// seen by the owner, who can later turn the entries into JSON through
            /// OmittedEntryJson.
            /// </summary>
            public List<Tuple<string, int>> omitted;

            [DebuggerNonUserCode]
            internal DropCandidate(HostIntake.IntakeRules rules, JsonObject intake, List<Tuple<string, int>> omitted)
            {
                this.Rules = rules;
                this.intake = intake;
                this.omitted = omitted;
            }
        }

        /// <summary>
        /// An immutable record with structural equality over its three fields. Its references can
        /// still point to mutable JSON nodes.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.RecordType)]
        [Serializable]
        public sealed class IntakeOutcome : IEquatable<HostIntake.IntakeOutcome>, IStructuralEquatable
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal JsonObject intakeJson;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string nextActionText;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal JsonArray nextCallList;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public JsonObject Intake
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.intakeJson;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 1)]
            public string NextAction
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.nextActionText;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 2)]
            public JsonArray NextCalls
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.nextCallList;
                }
            }

            /// <summary>
            /// Stores the given references without copying. Changes later made to the passed
            /// JsonObject or JsonArray appear in this outcome and change its hash and equality.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HostIntake.IntakeOutcome))]
            public IntakeOutcome(JsonObject intake, string nextAction, JsonArray nextCalls)
            {
                intakeJson = intake;
                nextActionText = nextAction;
                nextCallList = nextCalls;
            }
            public override string ToString()
            {
                // Formats the record with F#'s %+A structured printer, which lists field names and
                // values.
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<HostIntake.IntakeOutcome, string>>(new PrintfFormat<FSharpFunc<HostIntake.IntakeOutcome, string>, Unit, string, string, HostIntake.IntakeOutcome>("%+A")).Invoke(this);
            }
            public int GetHashCode(IEqualityComparer comp)
            {
                // Folds the fields in reverse declaration order (nextCalls, nextAction, intake).
                // Each step computes num = C + (fieldHash + (num << 6) + (num >> 2)) from a
                // starting num of 0, so field order affects the result.
                if (null != this)
                {
                    int num = 0;
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<JsonArray>(comp, this.nextCallList) + ((num << 6) + (num >> 2)));
                    var nextAction = this.nextActionText;
                    int num2 = -1640531527;
                    int num3;
                    // A null next action contributes 0 instead of calling GetHashCode on null.
                    if (nextAction == null)
                    {
                        num3 = 0;
                    }
                    else
                    {
                        num3 = nextAction.GetHashCode();
                    }
                    num = num2 + (num3 + ((num << 6) + (num >> 2)));
                    // The JSON nodes are hashed through the supplied comparer, so two outcomes
                    // hash alike only under the same comparer.
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<JsonObject>(comp, this.intakeJson) + ((num << 6) + (num >> 2)));
                    return num;
                }
                return 0;
            }
            public sealed override int GetHashCode()
            {
                // Uses F#'s generic equality comparer, which keeps this hash in step with the
                // comparer-free Equals overloads.
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
            public bool Equals(HostIntake.IntakeOutcome obj, IEqualityComparer comp)
            {
                if (null != this)
                {
                    if (obj != null)
                    {
                        // Compares in declaration order and stops at the first mismatch: intake,
                        // then next action with an ordinal string compare, then next calls.
                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<JsonObject>(comp, this.intakeJson, obj.intakeJson))
                        {
                            if (string.Equals(this.nextActionText, obj.nextActionText))
                            {
                                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<JsonArray>(comp, this.nextCallList, obj.nextCallList);
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return null == obj;
            }
            public bool Equals(object obj, IEqualityComparer comp)
            {
                // Any object that is not an IntakeOutcome, including null, compares as unequal.
                HostIntake.IntakeOutcome intakeOutcome = obj as HostIntake.IntakeOutcome;
                if (intakeOutcome != null)
                {
                    return this.Equals(intakeOutcome, comp);
                }
                return false;
            }
            public bool Equals(HostIntake.IntakeOutcome obj)
            {
                if (null != this)
                {
                    if (obj != null)
                    {
                        // Uses F# generic equality without an outside comparer, so the JSON nodes
                        // are compared as their own Equals defines.
                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<JsonObject>(this.intakeJson, obj.intakeJson))
                        {
                            if (string.Equals(this.nextActionText, obj.nextActionText))
                            {
                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<JsonArray>(this.nextCallList, obj.nextCallList);
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return null == obj;
            }
            public sealed override bool Equals(object obj)
            {
                // Delegates to the typed overload so both entry points give the same answer.
                HostIntake.IntakeOutcome intakeOutcome = obj as HostIntake.IntakeOutcome;
                if (intakeOutcome != null)
                {
                    return this.Equals(intakeOutcome);
                }
                return false;
            }
        }

        [Serializable]
        internal sealed class JsonValueFromStringTwo : FSharpFunc<string, JsonNode>
        {
            [DebuggerNonUserCode]
            internal JsonValueFromStringTwo()
            {
            }
            public override JsonNode Invoke(string value)
            {
                // Uses the same string-to-node conversion as EmptyJsonNodeFunc, with the same null
                // behavior.
                return JsonValue.Create(value, default(JsonNodeOptions?));
            }

            internal static readonly HostIntake.JsonValueFromStringTwo Instance = new HostIntake.JsonValueFromStringTwo();
        }

        [Serializable]
        internal sealed class IsNonUserKey : FSharpFunc<string, bool>
        {
            [DebuggerNonUserCode]
            internal IsNonUserKey()
            {
            }
            public override bool Invoke(string k)
            {
                // Returns false for "" and for "user", and true for anything else. A null key
                // passes both checks and returns true, since string.Equals(null, "") is false.
                if (!string.Equals(k, ""))
                {
                    return !string.Equals(k, "user");
                }
                return false;
            }

            internal static readonly HostIntake.IsNonUserKey Instance = new HostIntake.IsNonUserKey();
        }

        [Serializable]
        internal sealed class RowKind : FSharpFunc<HostIntake.Row, string>
        {
            [DebuggerNonUserCode]
            internal RowKind()
            {
            }
            public override string Invoke(HostIntake.Row row)
            {
                // Projects a row to its "kind" field so rows can be keyed or grouped by kind.
                return HostIntake.ReadString(row, "kind");
            }

            internal static readonly HostIntake.RowKind Instance = new HostIntake.RowKind();
        }

        [Serializable]
        internal sealed class JsonValueFromStringThree : FSharpFunc<string, JsonNode>
        {
            [DebuggerNonUserCode]
            internal JsonValueFromStringThree()
            {
            }
            public override JsonNode Invoke(string value)
            {
                // Same string-to-node conversion, reused through a separate static instance.
                return JsonValue.Create(value, default(JsonNodeOptions?));
            }

            internal static readonly HostIntake.JsonValueFromStringThree Instance = new HostIntake.JsonValueFromStringThree();
        }

        [Serializable]
        internal sealed class FindingJson : FSharpFunc<HostIntake.Finding, JsonNode>
        {
            [DebuggerNonUserCode]
            internal FindingJson()
            {
            }
            public override JsonNode Invoke(HostIntake.Finding f)
            {
                // Delegates the whole JSON shape of a finding to findingNode, so this function
                // adds no fields of its own.
                return HostIntake.findingNode(f);
            }

            internal static readonly HostIntake.FindingJson Instance = new HostIntake.FindingJson();
        }

        [Serializable]
        internal sealed class FindingHasSeverity : FSharpFunc<HostIntake.Finding, bool>
        {
            /// <summary>
            /// The severity text that findings must match exactly.
            /// </summary>
            public string sev;

            [DebuggerNonUserCode]
            internal FindingHasSeverity(string sev)
            {
                this.sev = sev;
            }

            public override bool Invoke(HostIntake.Finding f)
            {
                // The match is ordinal and case-sensitive against severityText. A null on both
                // sides also counts as a match, because string.Equals(null, null) is true.
                return string.Equals(f.severityText, this.sev);
            }
        }

        [Serializable]
        internal sealed class LineTokenClassJson : FSharpFunc<Tuple<string, string, string>, JsonNode>
        {
            public HostIntake.IntakeRules Rules;

            [DebuggerNonUserCode]
            internal LineTokenClassJson(HostIntake.IntakeRules rules)
            {
                this.Rules = rules;
            }

            public override JsonNode Invoke(Tuple<string, string, string> tupledArg)
            {
                string item = tupledArg.Item1;
                string item2 = tupledArg.Item2;
                string item3 = tupledArg.Item3;
                // Builds {"line": line, "token": echo(rules, token), "class": cls}. Only the token
                // goes through echo; line and class are written as given.
                JsonObject jsonObject = new JsonObject(default(JsonNodeOptions?));
                ((JsonNode)jsonObject)["line"] = (JsonNode)JsonValue.Create(item, default(JsonNodeOptions?));
                ((JsonNode)jsonObject)["token"] = (JsonNode)JsonValue.Create(HostIntake.echo(this.Rules, item2), default(JsonNodeOptions?));
                ((JsonNode)jsonObject)["class"] = (JsonNode)JsonValue.Create(item3, default(JsonNodeOptions?));
                return jsonObject;
            }
        }

        [Serializable]
        internal sealed class JsonValueFromStringFour : FSharpFunc<string, JsonNode>
        {
            [DebuggerNonUserCode]
            internal JsonValueFromStringFour()
            {
            }
            public override JsonNode Invoke(string value)
            {
                // Same string-to-node conversion, kept as its own static instance.
                return JsonValue.Create(value, default(JsonNodeOptions?));
            }

            internal static readonly HostIntake.JsonValueFromStringFour Instance = new HostIntake.JsonValueFromStringFour();
        }

        [Serializable]
        internal sealed class ConversionCardJson : FSharpFunc<string, JsonNode>
        {
            [DebuggerNonUserCode]
            internal ConversionCardJson()
            {
            }
            public override JsonNode Invoke(string value)
            {
                // Wraps a string as a JSON string value, the same way as the other string-to-node
                // functions.
                return JsonValue.Create(value, default(JsonNodeOptions?));
            }

            internal static readonly HostIntake.ConversionCardJson Instance = new HostIntake.ConversionCardJson();
        }

        [Serializable]
        internal sealed class JsonValueFromStringSix : FSharpFunc<string, JsonNode>
        {
            [DebuggerNonUserCode]
            internal JsonValueFromStringSix()
            {
            }
            public override JsonNode Invoke(string q)
            {
                // Wraps a string as a JSON string value. A null input gives a null node.
                return JsonValue.Create(q, default(JsonNodeOptions?));
            }

            internal static readonly HostIntake.JsonValueFromStringSix Instance = new HostIntake.JsonValueFromStringSix();
        }
    }
}
