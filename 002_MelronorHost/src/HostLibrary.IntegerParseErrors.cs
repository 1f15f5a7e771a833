/*
 * Small F# function objects used by HostLibrary: a key-token matcher for JSON-object entries,
 * chains of curried wrappers that end in a string, option and word filters, and readers that pull
 * string values out of JSON nodes. Each curried wrapper holds an inner function; applying one
 * argument calls the inner with it and wraps the partial result in the next wrapper. Once every
 * argument is supplied, the string comes from the inner function unchanged. The factory classes
 * take a JsonObject and return a string-to-string reader built by CreateNodeValueReader, wrapped
 * in a forwarding step. The only state is fields set in constructors.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace Melronor.Host
{
    public static partial class HostLibrary
    {
        internal sealed partial class LowerKeyFilter : FSharpFunc<string, bool>
        {
            internal LowerKeyFilter(string lowerKey)
            {
                LowerKey = lowerKey;
            }

            /// <summary>
            /// string.Contains(string) compares ordinally, so a token matches only if it is
            /// lower-case too. An empty token always matches, and a null token throws
            /// ArgumentNullException.
            /// </summary>
            public override bool Invoke(string token) => LowerKey.Contains(token);
        }

        // Keeps an entry only when its lower-cased key contains every requested token.
        [Serializable]
        internal sealed class RequiredTokenMatcher : FSharpFunc<KeyValuePair<string, JsonObject>, FSharpOption<Tuple<string, JsonObject, int>>>
        {
            /// <summary>
            /// Tokens every key must contain. With an empty array, ForAll is vacuously true, so
            /// every entry is kept.
            /// </summary>
            public string[] reqTokens;

            internal RequiredTokenMatcher(string[] reqTokens)
            {
                this.reqTokens = reqTokens;
            }

            public override FSharpOption<Tuple<string, JsonObject, int>> Invoke(KeyValuePair<string, JsonObject> kv)
            {
                // The invariant culture keeps the lower-casing the same whatever the thread's
                // current culture is.
                var keyLower = kv.Key.ToLowerInvariant();
                // ForAll stops at the first token the key lacks. Example: key "Main-Server" with
                // tokens ["main","serv"] lowers to "main-server", which contains both, so the
                // result is Some("Main-Server", value, 11).
                if (ArrayModule.ForAll<string>(new LowerKeyFilter(keyLower), reqTokens))
                    return FSharpOption<Tuple<string, JsonObject, int>>.Some(new Tuple<string, JsonObject, int>(kv.Key, kv.Value, keyLower.Length));
                // A null FSharpOption is F#'s None, so the entry is dropped.
                return null;
            }
        }

        /// <summary>
        /// Last link of the bound chain: forwards the final int to the function produced after the
        /// string and first int were applied.
        /// </summary>
        [Serializable]
        internal sealed class BoundIntToString : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal BoundIntToString(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int value) => Inner.Invoke(value);
        }

        /// <summary>
        /// Applies the first int to the inner function and wraps the result, so the second int goes
        /// through BoundIntToString.
        /// </summary>
        [Serializable]
        internal sealed class BoundIntCurry : FSharpFunc<int, FSharpFunc<int, string>>
        {
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;

            internal BoundIntCurry(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(int value) => new BoundIntToString(Inner.Invoke(value));
        }

        /// <summary>
        /// Entry of a three-argument chain: builder.Invoke("x").Invoke(1).Invoke(2) returns the
        /// same string as inner.Invoke("x").Invoke(1).Invoke(2).
        /// </summary>
        [Serializable]
        internal sealed class IntegerTypeErrorBuilder : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

            internal IntegerTypeErrorBuilder(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner)
            {
                Inner = inner;
            }

            /// <summary>
            /// Each application allocates a new wrapper, so partial applications can be kept and
            /// reused independently.
            /// </summary>
            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string value) => new BoundIntCurry(Inner.Invoke(value));
        }

        /// <summary>
        /// Final forwarding step of the Forwarded chain, passing the last int through unchanged.
        /// </summary>
        [Serializable]
        internal sealed class ForwardedIntToString : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal ForwardedIntToString(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int value) => Inner.Invoke(value);
        }

        /// <summary>
        /// Applies one int and hands the result to ForwardedIntToString.
        /// </summary>
        [Serializable]
        internal sealed class ForwardedIntCurry : FSharpFunc<int, FSharpFunc<int, string>>
        {
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;

            internal ForwardedIntCurry(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(int value) => new ForwardedIntToString(Inner.Invoke(value));
        }

        /// <summary>
        /// Same string, int, int shape as IntegerTypeErrorBuilder, with ForwardedIntCurry and
        /// ForwardedIntToString as the later links.
        /// </summary>
        [Serializable]
        internal sealed class ForwardedStringCurry : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

            internal ForwardedStringCurry(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string value) => new ForwardedIntCurry(Inner.Invoke(value));
        }

        /// <summary>
        /// Final link of the chain started by IntegerParseErrorBuilder.
        /// </summary>
        [Serializable]
        internal sealed class ReboundIntToString : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal ReboundIntToString(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int value) => Inner.Invoke(value);
        }

        /// <summary>
        /// Middle link: consumes the first int and wraps what the inner returns.
        /// </summary>
        [Serializable]
        internal sealed class ReboundIntCurry : FSharpFunc<int, FSharpFunc<int, string>>
        {
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;

            internal ReboundIntCurry(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(int value) => new ReboundIntToString(Inner.Invoke(value));
        }

        /// <summary>
        /// Three-argument builder whose links are ReboundIntCurry and then ReboundIntToString.
        /// Arguments reach the inner function unaltered.
        /// </summary>
        [Serializable]
        internal sealed class IntegerParseErrorBuilder : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

            internal IntegerParseErrorBuilder(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string value) => new ReboundIntCurry(Inner.Invoke(value));
        }

        /// <summary>
        /// Last link of the Chained sequence.
        /// </summary>
        [Serializable]
        internal sealed class ChainedIntToString : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal ChainedIntToString(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int value) => Inner.Invoke(value);
        }

        /// <summary>
        /// Applies the first int and wraps the result in ChainedIntToString.
        /// </summary>
        [Serializable]
        internal sealed class ChainedIntCurry : FSharpFunc<int, FSharpFunc<int, string>>
        {
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;

            internal ChainedIntCurry(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(int value) => new ChainedIntToString(Inner.Invoke(value));
        }

        /// <summary>
        /// Start of another string, int, int chain built the same way as the others above.
        /// </summary>
        [Serializable]
        internal sealed class ChainedStringCurry : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

            internal ChainedStringCurry(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string value) => new ChainedIntCurry(Inner.Invoke(value));
        }

        /// <summary>
        /// Final step of the two-argument Direct chain.
        /// </summary>
        [Serializable]
        internal sealed class DirectIntToString : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal DirectIntToString(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int value) => Inner.Invoke(value);
        }

        /// <summary>
        /// Two-stage version: after the string is applied, only one int remains before the result
        /// string.
        /// </summary>
        [Serializable]
        internal sealed class DirectStringCurry : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal DirectStringCurry(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string value) => new DirectIntToString(Inner.Invoke(value));
        }

        /// <summary>
        /// Last link under ClampedIntegerParseErrorBuilder. It forwards the int as received.
        /// </summary>
        [Serializable]
        internal sealed class WrappedIntToString : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal WrappedIntToString(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int value) => Inner.Invoke(value);
        }

        /// <summary>
        /// Applies the first int and wraps the result in WrappedIntToString.
        /// </summary>
        [Serializable]
        internal sealed class WrappedIntCurry : FSharpFunc<int, FSharpFunc<int, string>>
        {
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;

            internal WrappedIntCurry(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(int value) => new WrappedIntToString(Inner.Invoke(value));
        }

        /// <summary>
        /// Passes the string and both ints to the inner function without changing them.
        /// </summary>
        [Serializable]
        internal sealed class ClampedIntegerParseErrorBuilder : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

            internal ClampedIntegerParseErrorBuilder(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string value) => new WrappedIntCurry(Inner.Invoke(value));
        }

        // Reads a field and returns (key, trimmed value) when the value is not blank.
        [Serializable]
        internal sealed class AssetIdSelector : FSharpFunc<string, FSharpOption<Tuple<string, string>>>
        {
            /// <summary>
            /// Optional JSON object read on every call. Whether a None here yields an error or None
            /// is decided by tryExtractStringField.
            /// </summary>
            public FSharpOption<JsonObject> pOpt;

            internal AssetIdSelector(FSharpOption<JsonObject> pOpt)
            {
                this.pOpt = pOpt;
            }

            public override FSharpOption<Tuple<string, string>> Invoke(string k)
            {
                // The result carries both success and failure. Only an Ok result holding Some is
                // used below.
                var result = HostLibrary.tryExtractStringField(pOpt, k);
                // ResultValue is an option, so a null check here means the field was absent even
                // though the lookup succeeded.
                if (result.IsOk && result.ResultValue != null)
                {
                    var value = result.ResultValue.Value;
                    // Blank and whitespace-only values are rejected. Example: "  abc " gives (k,
                    // "abc"), while "   " gives None.
                    if (!string.IsNullOrWhiteSpace(value))
                        return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(k, value.Trim()));
                }
                // Errors, absent fields and blank values all become None, so callers cannot tell
                // them apart.
                return null;
            }
        }

        /// <summary>
        /// Collapses Some("") to None so that empty strings and missing values are treated alike.
        /// </summary>
        [Serializable]
        internal sealed class NonEmptyOptionFilter : FSharpFunc<FSharpOption<string>, FSharpOption<string>>
        {
            internal NonEmptyOptionFilter()
            {
            }

            public override FSharpOption<string> Invoke(FSharpOption<string> o)
            {
                // Some(null) passes through as Some(null), because string.Equals(null, "") is
                // false.
                if (o != null && !string.Equals(o.Value, ""))
                    return FSharpOption<string>.Some(o.Value);
                return null;
            }

            /// <summary>
            /// The filter holds no state, so one shared instance serves all callers.
            /// </summary>
            internal static readonly NonEmptyOptionFilter Default = new NonEmptyOptionFilter();
        }

        [Serializable]
        internal sealed class NonEmptyWordTest : FSharpFunc<string, bool>
        {
            internal NonEmptyWordTest()
            {
            }

            /// <summary>
            /// Only the exact empty string fails. Whitespace words and null both return true.
            /// </summary>
            public override bool Invoke(string word) => !string.Equals(word, "");

            internal static readonly NonEmptyWordTest Default = new NonEmptyWordTest();
        }

        // Reads a string property, yielding "" when it is missing or not a string.
        [Serializable]
        internal sealed class JsonStringReader : FSharpFunc<string, string>
        {
            public JsonNode node;

            internal JsonStringReader(JsonNode node)
            {
                this.node = node;
            }

            public override string Invoke(string key)
            {
                // A missing key and an explicit JSON null both read as null through the indexer,
                // so both give "".
                if (node is null || node[key] is null) return "";
                try
                {
                    // GetValue<string> throws for numbers, booleans, objects and arrays, and the
                    // catch maps those to "". Example: for {"n":5}, key "n" yields "".
                    return node[key].GetValue<string>();
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Forwards to the reader built by JsonStringFactory.
        /// </summary>
        [Serializable]
        internal sealed class StringStepOne : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringStepOne(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string value) => Inner.Invoke(value);
        }

        /// <summary>
        /// Turns a JsonObject into a per-key string reader. It holds no state, hence the shared
        /// Default.
        /// </summary>
        [Serializable]
        internal sealed class JsonStringFactory : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            internal JsonStringFactory()
            {
            }

            /// <summary>
            /// Each call builds a new reader over obj, so readers for different objects do not
            /// interfere.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(JsonObject obj) => new StringStepOne(HostLibrary.CreateNodeValueReader(obj));

            internal static readonly JsonStringFactory Default = new JsonStringFactory();
        }

        /// <summary>
        /// Forwarding wrapper around the reader made by JsonStringFactoryTwo.
        /// </summary>
        [Serializable]
        internal sealed class StringStepTwo : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringStepTwo(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string value) => Inner.Invoke(value);
        }

        /// <summary>
        /// Same construction as JsonStringFactory, with StringStepTwo as the wrapper.
        /// </summary>
        [Serializable]
        internal sealed class JsonStringFactoryTwo : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            internal JsonStringFactoryTwo()
            {
            }

            public override FSharpFunc<string, string> Invoke(JsonObject obj) => new StringStepTwo(HostLibrary.CreateNodeValueReader(obj));

            internal static readonly JsonStringFactoryTwo Default = new JsonStringFactoryTwo();
        }

        /// <summary>
        /// Forwarding wrapper for JsonStringFactoryThree's reader.
        /// </summary>
        [Serializable]
        internal sealed class StringStepThree : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringStepThree(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string value) => Inner.Invoke(value);
        }

        /// <summary>
        /// Same construction again, wrapping the reader in StringStepThree.
        /// </summary>
        [Serializable]
        internal sealed class JsonStringFactoryThree : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            internal JsonStringFactoryThree()
            {
            }

            public override FSharpFunc<string, string> Invoke(JsonObject obj) => new StringStepThree(HostLibrary.CreateNodeValueReader(obj));

            internal static readonly JsonStringFactoryThree Default = new JsonStringFactoryThree();
        }

        /// <summary>
        /// Forwards a key to its inner reader and returns that reader's string as is.
        /// </summary>
        [Serializable]
        internal sealed class StringStepFour : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringStepFour(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string value) => Inner.Invoke(value);
        }

        [Serializable]
        internal sealed partial class RecordBuilderClosure : OptimizedClosures.FSharpFunc<int, JsonObject, Tuple<int, JsonObject, string, string, string, string, string, Tuple<string>>>
        {
            /// <summary>
            /// Two-argument optimized closure taking an int and a JsonObject to an eight-item
            /// tuple: the int, the object, five strings, and a nested Tuple&lt;string&gt; carrying
            /// the eighth item.
            /// </summary>
            internal RecordBuilderClosure()
            {
            }

            /// <summary>
            /// Shared instance, since the constructor takes no arguments and the class declares no
            /// fields.
            /// </summary>
            internal static readonly RecordBuilderClosure Default = new RecordBuilderClosure();
        }

        [Serializable]
        internal sealed class BundleHolder
        {
            /// <summary>
            /// Public mutable reference, so every holder of the same BundleHolder sees a Bundle
            /// assigned here.
            /// </summary>
            public HostLibrary.Bundle release;

            public BundleHolder(HostLibrary.Bundle release)
            {
                this.release = release;
            }
        }

        /// <summary>
        /// Forwarding wrapper used by JsonFieldSelector.
        /// </summary>
        [Serializable]
        internal sealed class StringStepFive : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringStepFive(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string value) => Inner.Invoke(value);
        }

        [Serializable]
        internal sealed partial class JsonFieldSelector : FSharpFunc<JsonObject, FSharpFunc<string, string>>
        {
            internal JsonFieldSelector()
            {
            }

            /// <summary>
            /// Unlike the factories above, this class exposes no Default instance, so callers
            /// construct it themselves.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(JsonObject obj) => new StringStepFive(HostLibrary.CreateNodeValueReader(obj));
        }
    }
}
