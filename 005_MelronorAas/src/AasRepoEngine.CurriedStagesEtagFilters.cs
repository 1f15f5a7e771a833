/*
 * Supplies small function objects, nested in AasRepoEngine, that F# collection and pipeline code
 * can call as FSharpFunc values. Most are pure pass-through wrappers: a curried stage applies its
 * Inner function to one argument and wraps the returned function in the next stage class, so the
 * final result is exactly what Inner gives after all its arguments. The rest are predicates,
 * option-returning choosers, ordinal comparers and a prefix rewriter for submodel URNs, JSON
 * objects, SHA-256 hash entries and ids. Stateless ones share a static Instance singleton, while
 * stateful ones carry captured prefixes, ids or a submodel map in public fields set by their
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class AasRepoEngine
{
    internal sealed partial class ForwardingStringFuncC : FSharpFunc<string, string>
    {
        /// <summary>
        /// Keeps the function produced by an earlier curried stage; Invoke adds no behaviour, so
        /// results and exceptions are exactly those of the wrapped function.
        /// </summary>
        internal ForwardingStringFuncC(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string value)
        {
            return Inner.Invoke(value);
        }
    }

    internal sealed class HttpStatusFormatter : FSharpFunc<int, FSharpFunc<string, string>>
    {
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;

        internal HttpStatusFormatter(FSharpFunc<int, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Applies Inner to the int and wraps the returned string function, so
        /// Invoke(404).Invoke("x") returns Inner.Invoke(404).Invoke("x"). If Inner returns null,
        /// the wrapper is still built and its first Invoke throws NullReferenceException.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(int value)
        {
            FSharpFunc<string, string> next = Inner.Invoke(value);
            return new ForwardingStringFuncC(next);
        }
    }

    internal sealed class StringStageThree : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringStageThree(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Last stage of the CurriedStageOne chain; it forwards the final string argument and
        /// returns Inner's string result unchanged.
        /// </summary>
        public override string Invoke(string value)
        {
            return Inner.Invoke(value);
        }
    }

    internal sealed class CurriedStageTwo : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurriedStageTwo(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> next = Inner.Invoke(value);
            return new StringStageThree(next);
        }
    }

    /// <summary>
    /// Entry point of a three-string chain: arguments a, b, c reach Inner as
    /// Inner.Invoke(a).Invoke(b).Invoke(c). The intermediate functions are wrapped in
    /// CurriedStageTwo and then StringStageThree.
    /// </summary>
    internal sealed class CurriedStageOne : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal CurriedStageOne(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(value);
            return new CurriedStageTwo(next);
        }
    }

    internal sealed class StringStageFour : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringStageFour(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Third stage of the four-argument chain started by CurriedStageOneRewrap; it hands the last
    /// argument to StringStageFour.
    /// </summary>
    internal sealed class CurriedStageThree : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurriedStageThree(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> next = Inner.Invoke(value);
            return new StringStageFour(next);
        }
    }

    internal sealed class CurriedStageTwoRewrap : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal CurriedStageTwoRewrap(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(value);
            return new CurriedStageThree(next);
        }
    }

    /// <summary>
    /// Entry point of a four-string chain: CurriedStageOneRewrap, CurriedStageTwoRewrap,
    /// CurriedStageThree, StringStageFour. The result equals Inner applied to all four arguments in
    /// order.
    /// </summary>
    internal sealed class CurriedStageOneRewrap : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        internal CurriedStageOneRewrap(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = Inner.Invoke(value);
            return new CurriedStageTwoRewrap(next);
        }
    }

    internal sealed class StringStageThreeAlt : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringStageThreeAlt(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string value)
        {
            return Inner.Invoke(value);
        }
    }

    internal sealed class IntStageTwo : FSharpFunc<int, FSharpFunc<string, string>>
    {
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;

        internal IntStageTwo(FSharpFunc<int, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(int value)
        {
            FSharpFunc<string, string> next = Inner.Invoke(value);
            return new StringStageThreeAlt(next);
        }
    }

    /// <summary>
    /// Entry point of a string, int, string chain ending in StringStageThreeAlt; only the middle
    /// argument is an int.
    /// </summary>
    internal sealed class IntCurriedStageOne : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> Inner;

        internal IntCurriedStageOne(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string value)
        {
            FSharpFunc<int, FSharpFunc<string, string>> next = Inner.Invoke(value);
            return new IntStageTwo(next);
        }
    }

    internal sealed class StringStageTwoAlt : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringStageTwoAlt(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Two-string chain: the first argument goes to Inner here, and the second is forwarded by
    /// StringStageTwoAlt.
    /// </summary>
    internal sealed class CurriedStageOneAlt : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurriedStageOneAlt(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> next = Inner.Invoke(value);
            return new StringStageTwoAlt(next);
        }
    }

    internal sealed class StringStageThreeBeta : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringStageThreeBeta(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string value)
        {
            return Inner.Invoke(value);
        }
    }

    internal sealed class CurriedStageTwoBeta : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal CurriedStageTwoBeta(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> next = Inner.Invoke(value);
            return new StringStageThreeBeta(next);
        }
    }

    /// <summary>
    /// Same three-string shape as CurriedStageOne, but its intermediate functions are wrapped in
    /// the Beta stage classes instead.
    /// </summary>
    internal sealed class CurriedStageOneBeta : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal CurriedStageOneBeta(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(value);
            return new CurriedStageTwoBeta(next);
        }
    }

    internal sealed class StringStageTwoGamma : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringStageTwoGamma(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Same int-then-string shape as HttpStatusFormatter, ending in StringStageTwoGamma.
    /// </summary>
    internal sealed class IntStageOneAlt : FSharpFunc<int, FSharpFunc<string, string>>
    {
        public FSharpFunc<int, FSharpFunc<string, string>> Inner;

        internal IntStageOneAlt(FSharpFunc<int, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(int value)
        {
            FSharpFunc<string, string> next = Inner.Invoke(value);
            return new StringStageTwoGamma(next);
        }
    }

    internal sealed class StudioRefPicker : FSharpFunc<string, FSharpOption<string>>
    {
        internal StudioRefPicker()
        {
        }

        public override FSharpOption<string> Invoke(string r)
        {
            // Both tests are ordinal and case-sensitive, so a reference starting "URN:" is
            // rejected, and ":system:" anywhere in the string excludes it. For an accepted
            // reference the chooser returns whatever TryGetSmUrnKey yields for the full reference.
            // A null reference throws at StartsWith.
            if (r.StartsWith("urn:melronor:aas:sm:", StringComparison.Ordinal) && !r.Contains(":system:", StringComparison.Ordinal))
            {
                return TryGetSmUrnKey(r);
            }
            // FSharpOption represents None as null, so a rejected reference drops out of a choose.
            return null;
        }

        /// <summary>
        /// Holds no state, so one shared instance serves every caller.
        /// </summary>
        internal static readonly StudioRefPicker Instance = new StudioRefPicker();
    }

    internal sealed class ControlDataUrnFilter : FSharpFunc<string, FSharpOption<string>>
    {
        internal ControlDataUrnFilter()
        {
        }

        public override FSharpOption<string> Invoke(string r)
        {
            // Unlike StudioRefPicker, this filter does not exclude ":system:" references; it keeps
            // any submodel URN whose last segment names one of the three control-data kinds, for
            // example "urn:melronor:aas:sm:x:HandoverDocumentation".
            if (r.StartsWith("urn:melronor:aas:sm:", StringComparison.Ordinal))
            {
                // Each suffix includes its leading colon, so only a whole last segment matches:
                // "urn:melronor:aas:sm:x:XSequenceControlData" fails because it does not end with
                // ":SequenceControlData".
                bool isControlData =
                    r.EndsWith(":SequenceControlData", StringComparison.Ordinal)
                    || r.EndsWith(":AssetInterfacesMappingConfiguration", StringComparison.Ordinal)
                    || r.EndsWith(":HandoverDocumentation", StringComparison.Ordinal);
                if (isControlData)
                {
                    return TryGetSmUrnKey(r);
                }
            }
            return null;
        }

        internal static readonly ControlDataUrnFilter Instance = new ControlDataUrnFilter();
    }

    internal sealed class IdentifiedObjectSelector : FSharpFunc<Tuple<JsonObject, FSharpOption<string>>, FSharpOption<Tuple<string, JsonObject>>>
    {
        internal IdentifiedObjectSelector()
        {
        }

        public override FSharpOption<Tuple<string, JsonObject>> Invoke(Tuple<JsonObject, FSharpOption<string>> tupledArg)
        {
            JsonObject obj = tupledArg.Item1;
            // Only Item1 is read and the optional string in Item2 is ignored. An object with an
            // empty id is dropped; otherwise it is paired with its id, so {"id":"urn:a"} gives
            // Some(("urn:a", obj)).
            string id = jStr(obj, "id");
            if (id.Length == 0)
            {
                return null;
            }
            // The returned tuple holds the same JsonObject instance that came in.
            return FSharpOption<Tuple<string, JsonObject>>.Some(new Tuple<string, JsonObject>(id, obj));
        }

        internal static readonly IdentifiedObjectSelector Instance = new IdentifiedObjectSelector();
    }

    internal sealed class KeyOrdinalComparer : OptimizedClosures.FSharpFunc<KeyValuePair<string, JsonNode>, KeyValuePair<string, JsonNode>, int>
    {
        internal KeyOrdinalComparer()
        {
        }

        public override int Invoke(KeyValuePair<string, JsonNode> left, KeyValuePair<string, JsonNode> right)
        {
            // Orders pairs by key alone, comparing UTF-16 code units, so "B" (66) sorts before "a"
            // (97). Values never affect the order, and equal keys compare as 0.
            return StringComparer.Ordinal.Compare(left.Key, right.Key);
        }

        internal static readonly KeyOrdinalComparer Instance = new KeyOrdinalComparer();
    }

    internal sealed class Sha256PropertyFilter : FSharpFunc<JsonNode, bool>
    {
        internal Sha256PropertyFilter()
        {
        }

        public override bool Invoke(JsonNode cn)
        {
            // The modelType must be exactly "Property" (string.Equals is ordinal and
            // case-sensitive), while idShort "sha256" or "SHA256" both pass. Non-object nodes
            // return false before any AsObject call, so arrays and plain values cannot throw here.
            if (cn is JsonObject
                && string.Equals(jStr(cn.AsObject(), "modelType"), "Property")
                && jStr(cn.AsObject(), "idShort").Equals("Sha256", StringComparison.OrdinalIgnoreCase))
            {
                // Only a value with at least one non-whitespace character counts, so a property
                // with a blank hash is not picked.
                return !string.IsNullOrWhiteSpace(jStr(cn.AsObject(), "value"));
            }
            return false;
        }

        internal static readonly Sha256PropertyFilter Instance = new Sha256PropertyFilter();
    }

    internal sealed class Sha256QualifierFilter : FSharpFunc<JsonNode, bool>
    {
        internal Sha256QualifierFilter()
        {
        }

        public override bool Invoke(JsonNode qn)
        {
            // Unlike the property filter, the qualifier type match is case-sensitive: a qualifier
            // of type "SHA256" is rejected.
            if (qn is JsonObject && string.Equals(jStr(qn.AsObject(), "type"), "sha256"))
            {
                return !string.IsNullOrWhiteSpace(jStr(qn.AsObject(), "value"));
            }
            return false;
        }

        internal static readonly Sha256QualifierFilter Instance = new Sha256QualifierFilter();
    }

    internal sealed class SubmodelIdFilter : FSharpFunc<Tuple<string, Tuple<string, string>>, FSharpOption<string>>
    {
        /// <summary>
        /// Immutable F# map captured at construction and read on every Invoke to check submodel
        /// membership.
        /// </summary>
        public FSharpMap<string, JsonObject> sms;

        internal SubmodelIdFilter(FSharpMap<string, JsonObject> sms)
        {
            this.sms = sms;
        }

        public override FSharpOption<string> Invoke(Tuple<string, Tuple<string, string>> tupledArg)
        {
            // Reads only the second string of the inner pair, ignoring both the outer string and
            // the first inner string. The id is kept only when it is non-blank and is a key of
            // sms, so entries that point at submodels absent from the map drop out.
            Tuple<string, string> entry = tupledArg.Item2;
            string smId = entry.Item2;
            if (!string.IsNullOrWhiteSpace(smId) && MapModule.ContainsKey(smId, sms))
            {
                return FSharpOption<string>.Some(smId);
            }
            return null;
        }
    }

    internal sealed class OrdinalStringComparer : OptimizedClosures.FSharpFunc<string, string, int>
    {
        internal OrdinalStringComparer()
        {
        }

        public override int Invoke(string left, string right)
        {
            // Culture-independent ordering, so sorted output is the same on every machine locale.
            return StringComparer.Ordinal.Compare(left, right);
        }

        internal static readonly OrdinalStringComparer Instance = new OrdinalStringComparer();
    }

    internal sealed class OwnedSubmodelFilter : FSharpFunc<string, bool>
    {
        internal OwnedSubmodelFilter()
        {
        }

        public override bool Invoke(string smId)
        {
            // The decision rests entirely on isMelronorOwnedSubmodelId; this wrapper only lets
            // that function be passed where an FSharpFunc is expected.
            return isMelronorOwnedSubmodelId(smId);
        }

        internal static readonly OwnedSubmodelFilter Instance = new OwnedSubmodelFilter();
    }

    internal sealed class AidPrefixMatcher : FSharpFunc<Tuple<string, JsonObject>, FSharpOption<string>>
    {
        public string NamespacePrefix;
        public string aidId;

        internal AidPrefixMatcher(string namespacePrefix, string aidId)
        {
            NamespacePrefix = namespacePrefix;
            this.aidId = aidId;
        }

        public override FSharpOption<string> Invoke(Tuple<string, JsonObject> tupledArg)
        {
            string id = tupledArg.Item1;
            // An id passes on an ordinal prefix match or on exact equality with aidId
            // (string.Equals is ordinal). For example, with prefix "urn:x:aid:" both "urn:x:aid:1"
            // and the exact aidId are kept, and the id string itself becomes the Some value.
            if (id.StartsWith(NamespacePrefix, StringComparison.Ordinal) || string.Equals(id, aidId))
            {
                return FSharpOption<string>.Some(id);
            }
            return null;
        }
    }

    internal sealed class ControlArtifactsFilter : FSharpFunc<JsonNode, bool>
    {
        internal ControlArtifactsFilter()
        {
        }

        public override bool Invoke(JsonNode el)
        {
            if (el is JsonObject)
            {
                // Non-object nodes return false. The idShort comparison ignores case, so
                // "controlartifacts" also matches.
                return jStr(el.AsObject(), "idShort").Equals("ControlArtifacts", StringComparison.OrdinalIgnoreCase);
            }
            return false;
        }

        internal static readonly ControlArtifactsFilter Instance = new ControlArtifactsFilter();
    }

    internal sealed class PrefixRewriter : FSharpFunc<string, string>
    {
        public string oldPrefix;
        public string newPrefix;

        internal PrefixRewriter(string oldPrefix, string newPrefix)
        {
            this.oldPrefix = oldPrefix;
            this.newPrefix = newPrefix;
        }

        public override string Invoke(string value)
        {
            // Only a leading match is replaced. With oldPrefix "urn:a:" and newPrefix "urn:b:",
            // "urn:a:sm:urn:a:" becomes "urn:b:sm:urn:a:", and a value without the prefix comes
            // back as the same string.
            if (value.StartsWith(oldPrefix, StringComparison.Ordinal))
            {
                return newPrefix + value.Substring(oldPrefix.Length);
            }
            return value;
        }
    }

    internal sealed partial class SubmodelIdRewriter : FSharpFunc<string, string>
    {
        public string oldPrimaryShellId;
        public string oldPrimarySeqId;
        /// <summary>
        /// The only non-string field is an F# map from strings to string pairs. FSharpMap is
        /// immutable, so code holding this reference cannot change its entries, though the public
        /// field itself can be reassigned.
        /// </summary>
        public FSharpMap<string, Tuple<string, string>> existingSystemIds;
        public string targetShellId;
        public string oldSmPrefix;
        public string oldSmSegPrefix;
        public string newSmPrefix;
        public string newSysSmPrefix;
        public string oldAidId;
        public string oldAidSegId;
        public string newAidId;
        public string oldSysShellPrefix;
        public string oldSysShellSegPrefix;
        public string newSysShellPrefix;
        public string targetPrimarySeqId;
    }
}
