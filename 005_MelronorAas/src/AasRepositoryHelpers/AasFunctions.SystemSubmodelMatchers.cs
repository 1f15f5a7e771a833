/*
 * Supplies small function objects that F# list, map and option helpers call to pick submodel
 * documents and JSON elements. The lookup returns an option from a submodels map, and the pair
 * readers take the document out of key-document tuples. The suffix matchers and filters accept a
 * submodel whose id starts with any listed system prefix and ends with a given suffix. The
 * short-name matchers compare idShort, and one of them also rejects ids containing ":system:". The
 * JSON selectors return Some for an object whose idShort equals a target, and null, which F# reads
 * as None, otherwise. Each object holds only the values passed to its constructor.
 */
using System;
using System.Text.Json.Nodes;

using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

using Melronor.Aas;

namespace AasRepositoryHelpers {
    internal static partial class AasFunctions {
        internal sealed partial class SubmodelByIdLookup : FSharpFunc<string, FSharpOption<AasSubmodelDoc>> {
            public override FSharpOption<AasSubmodelDoc> Invoke(string k) {
                // Looks k up in the submodels map held by the @this field, so a missing key yields
                // None rather than throwing.
                return MapModule.TryFind(k, this.@this.submodels);
            }
        }

        [Serializable]
        internal sealed class PairDocSelector : FSharpFunc<Tuple<string, AasSubmodelDoc>, AasSubmodelDoc> {
            internal PairDocSelector() {
            }
            public override AasSubmodelDoc Invoke(Tuple<string, AasSubmodelDoc> tupledArg) {
                return tupledArg.Item2;
            }
            /// <summary>
            /// Holds no state, so one shared instance serves every call.
            /// </summary>
            internal static readonly AasFunctions.PairDocSelector Instance = new AasFunctions.PairDocSelector();
        }

        [Serializable]
        internal sealed class SubmodelIdPrefixMatcher : FSharpFunc<string, bool> {
            public AasSubmodelDoc Submodel;
            internal SubmodelIdPrefixMatcher(AasSubmodelDoc s) {
                this.Submodel = s;
            }
            public override bool Invoke(string p) {
                // The prefix test is ordinal and case-sensitive, so an empty-string prefix matches
                // every id.
                return this.Submodel.idValue.StartsWith(p, StringComparison.Ordinal);
            }
        }

        [Serializable]
        internal sealed class SystemSuffixMatcher : FSharpFunc<AasSubmodelDoc, bool> {
            public string smSuffix;
            public FSharpList<string> sysPrefs;
            internal SystemSuffixMatcher(string smSuffix, FSharpList<string> sysPrefs) {
                this.smSuffix = smSuffix;
                this.sysPrefs = sysPrefs;
            }
            public override bool Invoke(AasSubmodelDoc s) {
                // Runs the suffix test only after some prefix matches. For example, the id
                // "urn:x:system:a/Status" with prefixes ["urn:x:system:"] and suffix "/Status"
                // gives true. An empty prefix list makes Exists false, so the result is false
                // whatever the suffix.
                if (ListModule.Exists(new AasFunctions.SubmodelIdPrefixMatcher(s), this.sysPrefs)) {
                    return s.idValue.EndsWith(this.smSuffix, StringComparison.Ordinal);
                }
                return false;
            }
        }

        [Serializable]
        internal sealed class SubmodelIdPrefixFilter : FSharpFunc<string, bool> {
            public AasSubmodelDoc Submodel;
            internal SubmodelIdPrefixFilter(AasSubmodelDoc s) {
                this.Submodel = s;
            }
            public override bool Invoke(string p) {
                return this.Submodel.idValue.StartsWith(p, StringComparison.Ordinal);
            }
        }

        [Serializable]
        internal sealed class SystemSuffixFilter : FSharpFunc<AasSubmodelDoc, bool> {
            public string smSuffix;
            public FSharpList<string> sysPrefs;
            internal SystemSuffixFilter(string smSuffix, FSharpList<string> sysPrefs) {
                this.smSuffix = smSuffix;
                this.sysPrefs = sysPrefs;
            }
            public override bool Invoke(AasSubmodelDoc s) {
                // Applies the same rule as SystemSuffixMatcher: some prefix must match, then the
                // suffix is checked ordinally.
                if (ListModule.Exists(new AasFunctions.SubmodelIdPrefixFilter(s), this.sysPrefs)) {
                    return s.idValue.EndsWith(this.smSuffix, StringComparison.Ordinal);
                }
                return false;
            }
        }

        [Serializable]
        internal sealed class PairDocExtractor : FSharpFunc<Tuple<string, AasSubmodelDoc>, AasSubmodelDoc> {
            internal PairDocExtractor() {
            }
            public override AasSubmodelDoc Invoke(Tuple<string, AasSubmodelDoc> tupledArg) {
                return tupledArg.Item2;
            }
            /// <summary>
            /// Shares one stateless instance, as PairDocSelector does.
            /// </summary>
            internal static readonly AasFunctions.PairDocExtractor Instance = new AasFunctions.PairDocExtractor();
        }

        [Serializable]
        internal sealed class ShortNameMatcher : FSharpFunc<AasSubmodelDoc, bool> {
            public string shortName;
            internal ShortNameMatcher(string shortName) {
                this.shortName = shortName;
            }
            public override bool Invoke(AasSubmodelDoc s) {
                // The two-argument string.Equals compares ordinally, and two nulls count as equal.
                if (string.Equals(s.idShortValue, this.shortName)) {
                    // Excludes system submodels that share the short name. For example, with
                    // idShort "Nameplate", the id "urn:a:system:Nameplate" is rejected and
                    // "urn:a:Nameplate" is accepted.
                    return !s.idValue.Contains(":system:", StringComparison.Ordinal);
                }
                return false;
            }
        }

        [Serializable]
        internal sealed class ShortNameFallbackMatcher : FSharpFunc<AasSubmodelDoc, bool> {
            public string shortName;
            internal ShortNameFallbackMatcher(string shortName) {
                this.shortName = shortName;
            }
            public override bool Invoke(AasSubmodelDoc s) {
                // Matches idShort alone, so system submodels with the same short name also pass.
                return string.Equals(s.idShortValue, this.shortName);
            }
        }

        [Serializable]
        internal sealed class KeyedShortNameMatcher : FSharpFunc<AasSubmodelDoc, bool> {
            public string shortName;
            internal KeyedShortNameMatcher(string shortName) {
                this.shortName = shortName;
            }
            public override bool Invoke(AasSubmodelDoc s) {
                return string.Equals(s.idShortValue, this.shortName);
            }
        }

        [Serializable]
        internal sealed class PairDocReader : FSharpFunc<Tuple<string, AasSubmodelDoc>, AasSubmodelDoc> {
            internal PairDocReader() {
            }
            public override AasSubmodelDoc Invoke(Tuple<string, AasSubmodelDoc> tupledArg) {
                return tupledArg.Item2;
            }
            /// <summary>
            /// Shares one stateless instance, like the other pair readers.
            /// </summary>
            internal static readonly AasFunctions.PairDocReader Instance = new AasFunctions.PairDocReader();
        }

        [Serializable]
        internal sealed class ControlArtifactsSelector : FSharpFunc<JsonNode, FSharpOption<JsonObject>> {
            internal ControlArtifactsSelector() {
            }
            public override FSharpOption<JsonObject> Invoke(JsonNode ge) {
                // The object cast checks for a missing key or a JSON null before the value is
                // read. GetValue<string> throws if idShort holds a number or any other non-string
                // value.
                if (ge is JsonObject
                    && (object)ge["idShort"] != null
                    && string.Equals(ge["idShort"].GetValue<string>(), "ControlArtifacts")) {
                    return FSharpOption<JsonObject>.Some(ge.AsObject());
                }
                // Null stands for None, so non-objects and other idShorts are skipped by the
                // choose or tryPick that calls this.
                return null;
            }
            internal static readonly AasFunctions.ControlArtifactsSelector Instance = new AasFunctions.ControlArtifactsSelector();
        }

        [Serializable]
        internal sealed class IdShortObjectMatcher : FSharpFunc<JsonNode, FSharpOption<JsonObject>> {
            public string idShort;
            internal IdShortObjectMatcher(string idShort) {
                this.idShort = idShort;
            }
            public override FSharpOption<JsonObject> Invoke(JsonNode n) {
                if (n == null) {
                    // A JSON null element in an array arrives as a null node and is skipped here.
                    return null;
                }
                // AsObject throws InvalidOperationException when n is an array or a plain value,
                // unlike the type test in ControlArtifactsSelector.
                JsonObject jsonObject = n.AsObject();
                // A missing or null idShort becomes "", so a target idShort of "" matches such
                // objects.
                string text = jsonObject.ContainsKey("idShort") && (object)jsonObject["idShort"] != null
                    ? jsonObject["idShort"].GetValue<string>()
                    : "";
                if (string.Equals(text, this.idShort, StringComparison.Ordinal)) {
                    return FSharpOption<JsonObject>.Some(jsonObject);
                }
                return null;
            }
        }
    }
}
