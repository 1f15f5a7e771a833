/*
 * Routes one repository operation and supplies small F# function objects that pick values out of
 * AAS JSON nodes. executeOperation normalises the connection mode and the operation name. In
 * builtin or local mode, an operation from a fixed name list runs inside the built-in repository's
 * lock through a deferred wrapper. Every other call goes straight to executeOperationCore. The
 * nested classes subclass FSharpFunc so they can be handed to SeqModule, ListModule and SetModule
 * functions such as Choose, Exists and Filter; selectors return null, which is F# None, when a
 * node does not match.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    /// Stateless HTTP JSON `{ op, config, … }` for TriPlaneAasRepository.
    public static partial class AasRepoEngine
    {
        /// <summary>
        /// Operation names that must be serialised against the built-in repository. Matching is
        /// exact and case-sensitive on the trimmed name, so hyphenated and camel-case spellings are
        /// both listed; "Save" would not match.
        /// </summary>
        private static readonly string[] LockedOperations =
        {
            "save", "open", "list", "delete", "exportAasx", "importAasx",
            "addSubmodel", "add-submodel", "attachSubmodel", "attach-submodel",
            "removeSubmodel", "remove-submodel", "deleteSubmodel", "delete-submodel"
        };

        /// <summary>
        /// Picks between a locked and an unlocked path and returns the same result type either way.
        /// The result is an F# Result whose error case is a tuple of an int and two strings.
        /// </summary>
        public static FSharpResult<JsonObject, Tuple<int, string, string>> executeOperation(
            TriPlaneAasRepository builtinRepo,
            AasRepoConnectionConfig cfg,
            string op,
            string rawSource,
            JsonObject args)
        {
            // A null mode counts as "builtin". Any mode is trimmed and lower-cased, so " Local "
            // becomes "local".
            string mode = (cfg.mode == null ? "builtin" : cfg.mode).Trim().ToLowerInvariant();

            // A null op is never locked. Otherwise the trimmed op is looked up in a set rebuilt
            // from LockedOperations on every call, so " save " counts as locked.
            bool isLockedOperation =
                op != null
                && SetModule.Contains(op.Trim(), SetModule.OfArray(LockedOperations));

            // The deferred wrapper captures the same five arguments and is built on every call,
            // even when the unlocked path below ignores it.
            FSharpFunc<Unit, FSharpResult<JsonObject, Tuple<int, string, string>>> deferred =
                new DeferredRepoOperation(builtinRepo, cfg, op, rawSource, args);

            if (isLockedOperation)
            {
                // Only these three normalised modes take the lock. A mode of "Builtin " normalises
                // to "builtin" and qualifies. A locked operation in any other mode runs unlocked
                // through executeOperationCore.
                bool isBuiltinMode =
                    string.Equals(mode, "") || string.Equals(mode, "builtin") || string.Equals(mode, "local");
                if (isBuiltinMode)
                {
                    // The operation runs as a callback inside WithRepositoryLock, and that call's
                    // result is returned unchanged.
                    return builtinRepo.WithRepositoryLock(deferred);
                }
            }

            return executeOperationCore(builtinRepo, cfg, op, rawSource, args);
        }

        /// <summary>
        /// Picks the trimmed "text" of a language-tagged entry whose "language" equals lang
        /// ignoring case. It returns None for a null node, another language or text that is blank
        /// after trimming.
        /// </summary>
        [Serializable]
        internal sealed class LanguageTextSelector : FSharpFunc<JsonNode, FSharpOption<string>>
        {
            public string lang;

            internal LanguageTextSelector(string lang)
            {
                this.lang = lang;
            }

            public override FSharpOption<string> Invoke(JsonNode item)
            {
                if (item == null)
                {
                    return null;
                }
                // AsObject throws InvalidOperationException when the node is not a JSON object, so
                // callers must pass object items.
                JsonObject obj = item.AsObject();
                if (jStr(obj, "language").Equals(lang, StringComparison.OrdinalIgnoreCase))
                {
                    string text = jStr(obj, "text").Trim();
                    if (text.Length > 0)
                    {
                        return FSharpOption<string>.Some(text);
                    }
                    return null;
                }
                return null;
            }
        }

        /// <summary>
        /// Like LanguageTextSelector without the language filter: any object entry yields its
        /// trimmed "text", and blank text gives None.
        /// </summary>
        [Serializable]
        internal sealed class TrimmedTextSelector : FSharpFunc<JsonNode, FSharpOption<string>>
        {
            internal static readonly TrimmedTextSelector Instance = new TrimmedTextSelector();

            internal TrimmedTextSelector()
            {
            }

            public override FSharpOption<string> Invoke(JsonNode item)
            {
                if (item == null)
                {
                    return null;
                }
                string text = jStr(item.AsObject(), "text").Trim();
                if (text.Length > 0)
                {
                    return FSharpOption<string>.Some(text);
                }
                return null;
            }
        }

        /// <summary>
        /// Accepts characters in U+AC00..U+D7A3 or U+3131..U+318E, inclusive. For example, U+AC00
        /// passes the first test, U+3131 fails the first test but passes the second, and 'A'
        /// (U+0041) fails both.
        /// </summary>
        [Serializable]
        internal sealed class HangulCharChecker : FSharpFunc<char, bool>
        {
            internal static readonly HangulCharChecker Instance = new HangulCharChecker();

            internal HangulCharChecker()
            {
            }

            public override bool Invoke(char c)
            {
                if (c >= '\uAC00' && c <= '\uD7A3')
                {
                    return true;
                }
                // Reached only when c is outside the first range. This second check bounds the
                // other range from above after its lower bound holds.
                if (c >= '\u3131')
                {
                    return c <= '\u318E';
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the JSON object whose "idShort" equals smcShort ignoring case. Non-object nodes,
        /// including null, are None.
        /// </summary>
        [Serializable]
        internal sealed class SmcByShortIdSelector : FSharpFunc<JsonNode, FSharpOption<JsonObject>>
        {
            public string smcShort;

            internal SmcByShortIdSelector(string smcShort)
            {
                this.smcShort = smcShort;
            }

            public override FSharpOption<JsonObject> Invoke(JsonNode n)
            {
                if (n is JsonObject && jStr(n.AsObject(), "idShort").Equals(smcShort, StringComparison.OrdinalIgnoreCase))
                {
                    return FSharpOption<JsonObject>.Some(n.AsObject());
                }
                return null;
            }
        }

        /// <summary>
        /// Yields the "value" of a node whose "modelType" is exactly "Property" and whose "idShort"
        /// matches ignoring case. A matching property with a missing or null "value" yields
        /// Some(""), which keeps it apart from a non-match (None).
        /// </summary>
        [Serializable]
        internal sealed class PropertyValueSelector : FSharpFunc<JsonNode, FSharpOption<string>>
        {
            public string idShort;

            internal PropertyValueSelector(string idShort)
            {
                this.idShort = idShort;
            }

            public override FSharpOption<string> Invoke(JsonNode n)
            {
                if (n == null)
                {
                    return null;
                }
                // Unlike the is-JsonObject checks in the other selectors, a non-null array or
                // scalar here makes AsObject throw.
                JsonObject obj = n.AsObject();
                if (string.Equals(jStr(obj, "modelType"), "Property") && jStr(obj, "idShort").Equals(idShort, StringComparison.OrdinalIgnoreCase))
                {
                    if (obj.ContainsKey("value") && obj["value"] != null)
                    {
                        // GetValue<string> throws when "value" holds a JSON number, boolean or
                        // object instead of a string.
                        return FSharpOption<string>.Some(obj["value"].GetValue<string>());
                    }
                    return FSharpOption<string>.Some("");
                }
                return null;
            }
        }

        /// <summary>
        /// True only for a qualifier object whose "type" is "melronor:owner" and whose "value" is
        /// "ds2-compiler". Both comparisons are ordinal and case-sensitive.
        /// </summary>
        [Serializable]
        internal sealed class OwnerQualifierMatcher : FSharpFunc<JsonNode, bool>
        {
            internal static readonly OwnerQualifierMatcher Instance = new OwnerQualifierMatcher();

            internal OwnerQualifierMatcher()
            {
            }

            public override bool Invoke(JsonNode qn)
            {
                if (qn is JsonObject)
                {
                    JsonObject obj = qn.AsObject();
                    if (string.Equals(jStr(obj, "type"), "melronor:owner"))
                    {
                        return string.Equals(jStr(obj, "value"), "ds2-compiler");
                    }
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// Case-insensitive equality against the captured idShort. It suits ListModule.Exists and
        /// similar calls over plain string lists.
        /// </summary>
        [Serializable]
        internal sealed class IdShortMatcher : FSharpFunc<string, bool>
        {
            public string idShort;

            internal IdShortMatcher(string idShort)
            {
                this.idShort = idShort;
            }

            public override bool Invoke(string s)
            {
                return s.Equals(idShort, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Finds the child object with idShort "UserAnnotations", compared ignoring case.
        /// </summary>
        [Serializable]
        internal sealed class UserAnnotationsSelector : FSharpFunc<JsonNode, FSharpOption<JsonObject>>
        {
            internal static readonly UserAnnotationsSelector Instance = new UserAnnotationsSelector();

            internal UserAnnotationsSelector()
            {
            }

            public override FSharpOption<JsonObject> Invoke(JsonNode n)
            {
                if (n is JsonObject && jStr(n.AsObject(), "idShort").Equals("UserAnnotations", StringComparison.OrdinalIgnoreCase))
                {
                    return FSharpOption<JsonObject>.Some(n.AsObject());
                }
                return null;
            }
        }

        /// <summary>
        /// Finds the child object with idShort "ControlArtifacts", compared ignoring case.
        /// </summary>
        [Serializable]
        internal sealed class ControlArtifactsSelector : FSharpFunc<JsonNode, FSharpOption<JsonObject>>
        {
            internal static readonly ControlArtifactsSelector Instance = new ControlArtifactsSelector();

            internal ControlArtifactsSelector()
            {
            }

            public override FSharpOption<JsonObject> Invoke(JsonNode n)
            {
                if (n is JsonObject && jStr(n.AsObject(), "idShort").Equals("ControlArtifacts", StringComparison.OrdinalIgnoreCase))
                {
                    return FSharpOption<JsonObject>.Some(n.AsObject());
                }
                return null;
            }
        }

        /// <summary>
        /// Behaves exactly like ControlArtifactsSelector: same idShort and the same
        /// case-insensitive test.
        /// </summary>
        [Serializable]
        internal sealed class ControlArtifactsAltSelector : FSharpFunc<JsonNode, FSharpOption<JsonObject>>
        {
            internal static readonly ControlArtifactsAltSelector Instance = new ControlArtifactsAltSelector();

            internal ControlArtifactsAltSelector()
            {
            }

            public override FSharpOption<JsonObject> Invoke(JsonNode n)
            {
                if (n is JsonObject && jStr(n.AsObject(), "idShort").Equals("ControlArtifacts", StringComparison.OrdinalIgnoreCase))
                {
                    return FSharpOption<JsonObject>.Some(n.AsObject());
                }
                return null;
            }
        }

        /// <summary>
        /// Like PropertyValueSelector, but it skips non-objects instead of throwing and returns the
        /// "value" read through jStr without trimming.
        /// </summary>
        [Serializable]
        internal sealed class PropertyValueByNameSelector : FSharpFunc<JsonNode, FSharpOption<string>>
        {
            public string propName;

            internal PropertyValueByNameSelector(string propName)
            {
                this.propName = propName;
            }

            public override FSharpOption<string> Invoke(JsonNode cn)
            {
                if (cn is JsonObject)
                {
                    JsonObject obj = cn.AsObject();
                    if (string.Equals(jStr(obj, "modelType"), "Property") && jStr(obj, "idShort").Equals(propName, StringComparison.OrdinalIgnoreCase))
                    {
                        return FSharpOption<string>.Some(jStr(obj, "value"));
                    }
                    return null;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the "value" of the first kind of qualifier whose "type" matches qualType. When
        /// qualType itself passes AasxSemantics.isProvenanceOriginQualifierType, any type passing
        /// that same check matches, not only an equal string. Otherwise the types are compared
        /// ignoring case.
        /// </summary>
        [Serializable]
        internal sealed class QualifierValueSelector : FSharpFunc<JsonNode, FSharpOption<string>>
        {
            public string qualType;

            internal QualifierValueSelector(string qualType)
            {
                this.qualType = qualType;
            }

            public override FSharpOption<string> Invoke(JsonNode qn)
            {
                if (qn is JsonObject)
                {
                    JsonObject obj = qn.AsObject();
                    string type = jStr(obj, "type");
                    bool matches;
                    if (AasxSemantics.isProvenanceOriginQualifierType(qualType))
                    {
                        matches = AasxSemantics.isProvenanceOriginQualifierType(type);
                    }
                    else
                    {
                        matches = type.Equals(qualType, StringComparison.OrdinalIgnoreCase);
                    }
                    if (matches)
                    {
                        return FSharpOption<string>.Some(jStr(obj, "value"));
                    }
                    return null;
                }
                return null;
            }
        }

        /// <summary>
        /// Maps a JSON string node to its trimmed text and drops blank strings.
        /// GetValue&lt;string&gt; throws for non-string nodes such as numbers;
        /// AutoSuppressedListParser relies on its surrounding catch for that.
        /// </summary>
        [Serializable]
        internal sealed class NonEmptyStringSelector : FSharpFunc<JsonNode, FSharpOption<string>>
        {
            internal static readonly NonEmptyStringSelector Instance = new NonEmptyStringSelector();

            internal NonEmptyStringSelector()
            {
            }

            public override FSharpOption<string> Invoke(JsonNode item)
            {
                if (item == null)
                {
                    return null;
                }
                string text = item.GetValue<string>().Trim();
                if (string.IsNullOrEmpty(text))
                {
                    return null;
                }
                return FSharpOption<string>.Some(text);
            }
        }

        [Serializable]
        internal sealed class NonEmptyPredicate : FSharpFunc<string, bool>
        {
            internal static readonly NonEmptyPredicate Instance = new NonEmptyPredicate();

            internal NonEmptyPredicate()
            {
            }

            /// <summary>
            /// Runs after TrimFunction in AutoSuppressedListParser, so whitespace-only parts arrive
            /// here as "" and are dropped.
            /// </summary>
            public override bool Invoke(string s)
            {
                return s.Length > 0;
            }
        }

        [Serializable]
        internal sealed class TrimFunction : FSharpFunc<string, string>
        {
            internal static readonly TrimFunction Instance = new TrimFunction();

            internal TrimFunction()
            {
            }

            public override string Invoke(string s)
            {
                return s.Trim();
            }
        }

        /// <summary>
        /// Reads the suppression list from an entry named "vallezo:auto-suppressed", matched
        /// ignoring case. Any other entry, a non-object or a blank value gives an empty sequence. A
        /// value starting with "[" is read as a JSON array of strings; anything else is a comma- or
        /// semicolon-separated list.
        /// </summary>
        [Serializable]
        internal sealed class AutoSuppressedListParser : FSharpFunc<JsonNode, IEnumerable<string>>
        {
            internal static readonly AutoSuppressedListParser Instance = new AutoSuppressedListParser();

            internal AutoSuppressedListParser()
            {
            }

            public override IEnumerable<string> Invoke(JsonNode en)
            {
                if (en is JsonObject)
                {
                    JsonObject obj = en.AsObject();
                    if (jStr(obj, "name").Equals("vallezo:auto-suppressed", StringComparison.OrdinalIgnoreCase))
                    {
                        string value = jStr(obj, "value").Trim();
                        if (string.IsNullOrWhiteSpace(value))
                        {
                            return SeqModule.Empty<string>();
                        }
                        // Only a value whose first character after trimming is "[" takes the JSON
                        // path. Malformed JSON such as "[a" falls into the catch and yields
                        // nothing rather than being split as text.
                        if (value.StartsWith("[", StringComparison.Ordinal))
                        {
                            try
                            {
                                // Valid JSON that starts with "[" but is not an array yields
                                // nothing. The parsed items are converted here, inside the catch,
                                // before the sequence is returned.
                                if (JsonNode.Parse(value) is JsonArray array)
                                {
                                    return SeqModule.ToArray<string>(SeqModule.Choose<JsonNode, string>(NonEmptyStringSelector.Instance, array));
                                }
                                return SeqModule.Empty<string>();
                            }
                            catch (Exception)
                            {
                                return SeqModule.Empty<string>();
                            }
                        }
                        // Example: "a; ;b,c" splits to "a", " ", "b" and "c", then trims and
                        // filters to a, b and c. The mapped and filtered sequence is lazy and is
                        // evaluated when the caller enumerates it.
                        string[] parts = value.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                        return SeqModule.Filter<string>(NonEmptyPredicate.Instance, SeqModule.Map<string, string>(TrimFunction.Instance, parts));
                    }
                    return SeqModule.Empty<string>();
                }
                return SeqModule.Empty<string>();
            }
        }

        /// <summary>
        /// True for object children whose "idShort" is not in standardProps. F# set membership is
        /// exact and case-sensitive, so "value" and "Value" are different entries.
        /// </summary>
        [Serializable]
        internal sealed class NonStandardPropPredicate : FSharpFunc<JsonNode, bool>
        {
            public FSharpSet<string> standardProps;

            internal NonStandardPropPredicate(FSharpSet<string> standardProps)
            {
                this.standardProps = standardProps;
            }

            public override bool Invoke(JsonNode cn)
            {
                if (cn is JsonObject)
                {
                    return !standardProps.Contains(jStr(cn.AsObject(), "idShort"));
                }
                return false;
            }
        }

        /// <summary>
        /// Finds the child whose idShort is exactly "MappingConfigurations". Unlike the
        /// UserAnnotations and ControlArtifacts selectors, this comparison is case-sensitive.
        /// </summary>
        [Serializable]
        internal sealed class MappingConfigurationsSelector : FSharpFunc<JsonNode, FSharpOption<JsonObject>>
        {
            internal static readonly MappingConfigurationsSelector Instance = new MappingConfigurationsSelector();

            internal MappingConfigurationsSelector()
            {
            }

            public override FSharpOption<JsonObject> Invoke(JsonNode n)
            {
                if (n is JsonObject && string.Equals(jStr(n.AsObject(), "idShort"), "MappingConfigurations"))
                {
                    return FSharpOption<JsonObject>.Some(n.AsObject());
                }
                return null;
            }
        }

        /// <summary>
        /// Same test as MappingConfigurationsSelector: exact, case-sensitive
        /// "MappingConfigurations".
        /// </summary>
        [Serializable]
        internal sealed class MappingConfigurationsAltSelector : FSharpFunc<JsonNode, FSharpOption<JsonObject>>
        {
            internal static readonly MappingConfigurationsAltSelector Instance = new MappingConfigurationsAltSelector();

            internal MappingConfigurationsAltSelector()
            {
            }

            public override FSharpOption<JsonObject> Invoke(JsonNode n)
            {
                if (n is JsonObject && string.Equals(jStr(n.AsObject(), "idShort"), "MappingConfigurations"))
                {
                    return FSharpOption<JsonObject>.Some(n.AsObject());
                }
                return null;
            }
        }

        /// <summary>
        /// True only for the "MappingSourceSinkRelations" child, matched case-sensitively, when it
        /// has no relations. That means a missing "value", a JSON null or an empty array. A
        /// non-array value, such as a string, counts as not empty and returns false.
        /// </summary>
        [Serializable]
        internal sealed class EmptyMappingRelationsChecker : FSharpFunc<JsonNode, bool>
        {
            internal static readonly EmptyMappingRelationsChecker Instance = new EmptyMappingRelationsChecker();

            internal EmptyMappingRelationsChecker()
            {
            }

            public override bool Invoke(JsonNode cn)
            {
                if (cn is JsonObject)
                {
                    JsonObject obj = cn.AsObject();
                    if (string.Equals(jStr(obj, "idShort"), "MappingSourceSinkRelations"))
                    {
                        if (!obj.ContainsKey("value") || obj["value"] == null)
                        {
                            return true;
                        }
                        if (obj["value"] is JsonArray)
                        {
                            return obj["value"].AsArray().Count == 0;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// Forwards every call to Inner unchanged. It exists only as the wrapper that
        /// CurriedStringFactory returns.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringFunc : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal CurriedStringFunc(FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(int arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Applies Outer to the string and wraps the resulting int-to-string function in
        /// CurriedStringFunc. Calling Invoke(s) and then Invoke(n) therefore gives the same string
        /// as calling Outer directly.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringFactory : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Outer;

            internal CurriedStringFactory(FSharpFunc<string, FSharpFunc<int, string>> outer)
            {
                this.Outer = outer;
            }

            public override FSharpFunc<int, string> Invoke(string arg)
            {
                FSharpFunc<int, string> inner = Outer.Invoke(arg);
                return new CurriedStringFunc(inner);
            }
        }

        /// <summary>
        /// Accepts a child whose idShort is exactly "ControlArtifacts" or "Documents", compared
        /// case-sensitively, and returns it as an object.
        /// </summary>
        [Serializable]
        internal sealed class ControlArtifactsOrDocumentsSelector : FSharpFunc<JsonNode, FSharpOption<JsonObject>>
        {
            internal static readonly ControlArtifactsOrDocumentsSelector Instance = new ControlArtifactsOrDocumentsSelector();

            internal ControlArtifactsOrDocumentsSelector()
            {
            }

            public override FSharpOption<JsonObject> Invoke(JsonNode n)
            {
                if (n is JsonObject)
                {
                    string idShort = jStr(n.AsObject(), "idShort");
                    if (string.Equals(idShort, "ControlArtifacts") || string.Equals(idShort, "Documents"))
                    {
                        return FSharpOption<JsonObject>.Some(n.AsObject());
                    }
                    return null;
                }
                return null;
            }
        }

        /// <summary>
        /// Same match as PropertyValueByNameSelector, but the returned value is trimmed, so a value
        /// of " x " yields "x".
        /// </summary>
        [Serializable]
        internal sealed class PropertyValueSelector2 : FSharpFunc<JsonNode, FSharpOption<string>>
        {
            public string propName;

            internal PropertyValueSelector2(string propName)
            {
                this.propName = propName;
            }

            public override FSharpOption<string> Invoke(JsonNode n)
            {
                if (n is JsonObject)
                {
                    JsonObject obj = n.AsObject();
                    if (string.Equals(jStr(obj, "modelType"), "Property") && jStr(obj, "idShort").Equals(propName, StringComparison.OrdinalIgnoreCase))
                    {
                        return FSharpOption<string>.Some(jStr(obj, "value").Trim());
                    }
                    return null;
                }
                return null;
            }
        }

        /// <summary>
        /// Case-insensitive equality with the captured qt. CandidateHashSelector uses it to test
        /// one qualifier type against each candidate type name.
        /// </summary>
        [Serializable]
        internal sealed class StringEqualsPredicate : FSharpFunc<string, bool>
        {
            public string qt;

            internal StringEqualsPredicate(string qt)
            {
                this.qt = qt;
            }

            public override bool Invoke(string k)
            {
                return qt.Equals(k, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Turns a qualifier into a normalised hash when its trimmed "type" equals any candidate
        /// ignoring case and its trimmed "value" is non-empty. The result always starts with the
        /// lower-case "sha256:" prefix followed by the lower-cased digest.
        /// </summary>
        [Serializable]
        internal sealed class CandidateHashSelector : FSharpFunc<JsonNode, FSharpOption<string>>
        {
            public FSharpList<string> candidates;

            internal CandidateHashSelector(FSharpList<string> candidates)
            {
                this.candidates = candidates;
            }

            public override FSharpOption<string> Invoke(JsonNode qn)
            {
                if (qn is JsonObject)
                {
                    JsonObject obj = qn.AsObject();
                    string type = jStr(obj, "type").Trim();
                    string value = jStr(obj, "value").Trim();
                    if (value.Length > 0 && ListModule.Exists<string>(new StringEqualsPredicate(type), candidates))
                    {
                        string hash;
                        // The prefix "sha256:" is 7 characters, so Substring(7) keeps just the
                        // digest. For example, "SHA256:ABcd" becomes "sha256:abcd", and a bare
                        // "ABcd" becomes "sha256:abcd" as well.
                        if (value.StartsWith("sha256:", StringComparison.OrdinalIgnoreCase))
                        {
                            hash = string.Concat("sha256:", value.Substring(7).ToLowerInvariant());
                        }
                        else
                        {
                            hash = string.Concat("sha256:", value.ToLowerInvariant());
                        }
                        return FSharpOption<string>.Some(hash);
                    }
                    return null;
                }
                return null;
            }
        }

        /// <summary>
        /// Reads the child property named k from docObj through tryReadSmcChildProp. A non-empty
        /// result is normalised the same way CandidateHashSelector does it, so it can be compared
        /// against qualifier hashes.
        /// </summary>
        [Serializable]
        internal sealed class DocumentHashSelector : FSharpFunc<string, FSharpOption<string>>
        {
            public JsonObject docObj;

            internal DocumentHashSelector(JsonObject docObj)
            {
                this.docObj = docObj;
            }

            public override FSharpOption<string> Invoke(string k)
            {
                string value = tryReadSmcChildProp(docObj, k);
                // This value is not trimmed here, so a whitespace-only value counts as non-empty
                // and is kept as is after lower-casing.
                if (value.Length > 0)
                {
                    string hash;
                    if (value.StartsWith("sha256:", StringComparison.OrdinalIgnoreCase))
                    {
                        hash = "sha256:" + value.Substring(7).ToLowerInvariant();
                    }
                    else
                    {
                        hash = "sha256:" + value.ToLowerInvariant();
                    }
                    return FSharpOption<string>.Some(hash);
                }
                return null;
            }
        }
    }
}
