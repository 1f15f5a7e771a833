/*
 * Supplies small function objects that HostStateModule passes around: string forwarders and their
 * curried forms, predicates over JSON items and string pairs, tuple projections, JSON string
 * lookups, a deferred export-snapshot factory and a two-stage scene builder. Each curried wrapper
 * takes one argument, calls its inner function and wraps the partly applied result in the next
 * smaller wrapper, so CurriedStringFunc4 yields CurriedStringFunc3, then CurriedStringTransform,
 * then StringTransform2. The lookups return an F# option whose None (null at runtime) covers
 * missing keys, JSON nulls, unreadable values and blank text. PayloadSceneBuilder takes source,
 * document, IR, SDF JSON and targets first. Its SceneBuildContinuation later takes the optional
 * payload and hands everything to HostState.BuildScene3dBuildShowExports.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Export.Abstractions;
using Melronor.Export.Registry;

namespace Melronor.Host;

public static partial class HostStateModule
{
    /// <summary>
    /// Holds a one-argument string function and forwards each call to it unchanged;
    /// CurriedStringFunc2 uses it to wrap the function left after its first argument is applied.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringFuncWrapper2 : FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringFuncWrapper2(FSharpFunc<string, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }
        public override string Invoke(string value)
        {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// Two-string curried function: Invoke applies the first string to the inner function and
    /// returns the remaining one-argument function inside a new StringFuncWrapper2, so every call
    /// allocates its own wrapper.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurriedStringFunc2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedStringFunc2(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }
        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> next = InnerFunc.Invoke(value);
            return new HostStateModule.StringFuncWrapper2(next);
        }
    }

    /// <summary>
    /// Predicate over JSON items based on their "operation" field, used to narrow a list by
    /// operation name. The filter string is captured once at construction and shared by every item
    /// tested.
    /// </summary>
    [global::System.Serializable]
    internal sealed class OperationFilter : FSharpFunc<JsonObject, bool>
    {
        public string opFilter;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal OperationFilter(string opFilter)
        {
            this.opFilter = opFilter;
        }
        public override bool Invoke(JsonObject item)
        {
            // A null or empty filter disables filtering, so every item passes, including items
            // with no operation at all.
            if (string.IsNullOrEmpty(opFilter))
            {
                return true;
            }
            // The item passes only when "operation" exists, is not JSON null, and its text
            // contains the filter as an ordinal, case-sensitive substring. Example: filter "scan"
            // accepts "rescan" but rejects "Scan", and rejects an item without the key.
            if (item.ContainsKey("operation"))
            {
                JsonNode operation = item["operation"];
                if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(operation, null))
                {
                    // GetValue<string> has no surrounding catch here, so an operation stored as a
                    // number, object or array raises an exception to the caller rather than
                    // yielding false.
                    return item["operation"].GetValue<string>().Contains(opFilter, StringComparison.Ordinal);
                }
            }
            return false;
        }
    }

    /// <summary>
    /// One-argument forwarder that CurriedStringTransform returns after its first string is
    /// applied.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringTransform2 : FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringTransform2(FSharpFunc<string, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }
        public override string Invoke(string value)
        {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// Applies the first string and wraps the remaining function in StringTransform2;
    /// CurriedStringFunc3 produces this type as its own partial result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurriedStringTransform : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedStringTransform(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }
        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> next = InnerFunc.Invoke(value);
            return new HostStateModule.StringTransform2(next);
        }
    }

    /// <summary>
    /// Three-string curried function: the first Invoke gives a CurriedStringTransform, the second a
    /// StringTransform2, and the third gives the final string from the innermost function.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurriedStringFunc3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedStringFunc3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = InnerFunc.Invoke(value);
            return new HostStateModule.CurriedStringTransform(next);
        }
    }

    /// <summary>
    /// Four-string curried function and the outermost link of its chain: each Invoke applies one
    /// string, and CurriedStringFunc3 wraps what remains.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurriedStringFunc4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunc;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedStringFunc4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = InnerFunc.Invoke(value);
            return new HostStateModule.CurriedStringFunc3(next);
        }
    }

    /// <summary>
    /// One-argument string forwarder returned by IndexedStringFunc2 once its integer argument is
    /// applied.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPipeline : FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringPipeline(FSharpFunc<string, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }
        public override string Invoke(string value)
        {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// Curried function taking an integer first and a string second; Invoke applies the integer and
    /// wraps the remaining string function in StringPipeline.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexedStringFunc2 : FSharpFunc<int, FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, string>> InnerFunc;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IndexedStringFunc2(FSharpFunc<int, FSharpFunc<string, string>> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }
        public override FSharpFunc<string, string> Invoke(int value)
        {
            FSharpFunc<string, string> next = InnerFunc.Invoke(value);
            return new HostStateModule.StringPipeline(next);
        }
    }

    /// <summary>
    /// Maps a name to a pair of the name unchanged and the result of NormalizeServiceToken on it.
    /// PackageKeyFilter and UnavailableValueFilter test the second item, while the first keeps the
    /// original spelling for output.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PairWithComputed : FSharpFunc<string, Tuple<string, string>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PairWithComputed()
        {
        }
        public override Tuple<string, string> Invoke(string s)
        {
            return new Tuple<string, string>(s, NormalizeServiceToken(s));
        }
        /// <summary>
        /// Holds no state, so one shared instance serves every caller.
        /// </summary>
        internal static readonly HostStateModule.PairWithComputed Instance = new HostStateModule.PairWithComputed();
    }

    /// <summary>
    /// Pair predicate that is true only when the pair's second item is in the captured set; the
    /// first item is read but plays no part in the result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class UnavailableValueFilter : FSharpFunc<Tuple<string, string>, bool>
    {
        public FSharpSet<string> unavailable;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal UnavailableValueFilter(FSharpSet<string> unavailable)
        {
            this.unavailable = unavailable;
        }
        public override bool Invoke(Tuple<string, string> tupledArg)
        {
            string name = tupledArg.Item1;
            string key = tupledArg.Item2;
            return unavailable.Contains(key);
        }
    }

    /// <summary>
    /// Pair predicate keyed on the second item. It is false when that key is in packageKeys, and
    /// otherwise true only when the key is also absent from unavailable. Example: with packageKeys
    /// {a} and unavailable {b}, keys a and b give false and c gives true.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PackageKeyFilter : FSharpFunc<Tuple<string, string>, bool>
    {
        public FSharpMap<string, string> packageKeys;
        public FSharpSet<string> unavailable;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PackageKeyFilter(FSharpMap<string, string> packageKeys, FSharpSet<string> unavailable)
        {
            this.packageKeys = packageKeys;
            this.unavailable = unavailable;
        }
        public override bool Invoke(Tuple<string, string> tupledArg)
        {
            string name = tupledArg.Item1;
            string key = tupledArg.Item2;
            // Only the map's keys are checked; the values mapped to them are never read.
            if (packageKeys.ContainsKey(key))
            {
                return false;
            }
            return !unavailable.Contains(key);
        }
    }

    /// <summary>
    /// One-argument string forwarder returned by CurriedStringChain after its first argument is
    /// applied.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringChain : FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringChain(FSharpFunc<string, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }
        public override string Invoke(string value)
        {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// Two-string curried function that applies the first string and wraps the rest in StringChain.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurriedStringChain : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedStringChain(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }
        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> next = InnerFunc.Invoke(value);
            return new HostStateModule.StringChain(next);
        }
    }

    /// <summary>
    /// Projects the first item of a string pair, for example the original name from a
    /// PairWithComputed result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FirstItemSelector3 : FSharpFunc<Tuple<string, string>, string>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal FirstItemSelector3()
        {
        }
        public override string Invoke(Tuple<string, string> tupledArg)
        {
            return tupledArg.Item1;
        }
        internal static readonly HostStateModule.FirstItemSelector3 Instance = new HostStateModule.FirstItemSelector3();
    }

    /// <summary>
    /// Projects the second item of a string pair; one stateless shared instance serves every
    /// caller.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SecondItemSelector2 : FSharpFunc<Tuple<string, string>, string>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SecondItemSelector2()
        {
        }
        public override string Invoke(Tuple<string, string> tupledArg)
        {
            return tupledArg.Item2;
        }
        internal static readonly HostStateModule.SecondItemSelector2 Instance = new HostStateModule.SecondItemSelector2();
    }

    /// <summary>
    /// Deferred snapshot builder: nothing is computed until Invoke runs. The same work then happens
    /// again on every call, including hashing the source and building the enriched SDF JSON.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ExportSnapshotFactory : FSharpFunc<Unit, ExportSnapshot>
    {
        /// <summary>
        /// There is no constructor, so the creator must assign all four fields before Invoke. A
        /// missing HostState, source or IR fails as soon as it is dereferenced.
        /// </summary>
        public HostStateModule.HostState @this;
        public string src;
        public SdfDocument sdf;
        public ControlProjectIr ir;
        public override ExportSnapshot Invoke(Unit unitVar)
        {
            // Builds the snapshot input from the source text, the IR's scan period, the SHA-256
            // hex of the source, the build commit (an empty string when the option is None) and
            // the enriched SDF JSON. SnapshotBuilder.buildFromCompiled then receives that input
            // together with the same document and IR.
            return SnapshotBuilder.buildFromCompiled(new SnapshotBuilder.SnapshotInput(src, null, ir.ScanPeriodMs, HostSerializers.computeSha256Hex(src), Operators.DefaultArg(this.@this.buildCommitOpt, ""), FSharpOption<JsonObject>.Some(HostSerializers.sdfToEnrichedJsonNode(src, sdf, ir))), sdf, ir);
        }
    }

    /// <summary>
    /// Keeps a (code, message) pair only when its code is in keepCodes; the message is never
    /// consulted.
    /// </summary>
    [global::System.Serializable]
    internal sealed class KeepCodeFilter : FSharpFunc<Tuple<string, string>, bool>
    {
        public FSharpSet<string> keepCodes;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal KeepCodeFilter(FSharpSet<string> keepCodes)
        {
            this.keepCodes = keepCodes;
        }
        public override bool Invoke(Tuple<string, string> tupledArg)
        {
            string code = tupledArg.Item1;
            string message = tupledArg.Item2;
            return keepCodes.Contains(code);
        }
    }

    /// <summary>
    /// Projects the second item of a pair, such as the message text of a (code, message) pair kept
    /// by KeepCodeFilter.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SecondTupleSelector : FSharpFunc<Tuple<string, string>, string>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SecondTupleSelector()
        {
        }
        public override string Invoke(Tuple<string, string> tupledArg)
        {
            return tupledArg.Item2;
        }
        internal static readonly HostStateModule.SecondTupleSelector Instance = new HostStateModule.SecondTupleSelector();
    }

    /// <summary>
    /// Action over an integer pair that does nothing; returning null yields F# unit, whose runtime
    /// value is null.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NoOpIntPairAction : FSharpFunc<Tuple<int, int>, Unit>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal NoOpIntPairAction()
        {
        }
        public override Unit Invoke(Tuple<int, int> pair)
        {
            return null;
        }
        internal static readonly HostStateModule.NoOpIntPairAction Instance = new HostStateModule.NoOpIntPairAction();
    }

    /// <summary>
    /// One-argument string forwarder returned by CurriedStringMapper.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringMapper : FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringMapper(FSharpFunc<string, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }
        public override string Invoke(string value)
        {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// Two-string curried function that applies the first string and wraps the rest in
    /// StringMapper.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurriedStringMapper : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedStringMapper(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }
        public override FSharpFunc<string, string> Invoke(string value)
        {
            FSharpFunc<string, string> next = InnerFunc.Invoke(value);
            return new HostStateModule.StringMapper(next);
        }
    }

    /// <summary>
    /// Reads a key from the captured JsonObject as trimmed text and returns None for a missing key,
    /// a JSON null or text that is empty after trimming. Example: "  abc " gives Some "abc", and "
    /// " gives None.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TrimmedJsonStringLookup : FSharpFunc<string, FSharpOption<string>>
    {
        public JsonObject Source;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal TrimmedJsonStringLookup(JsonObject source)
        {
            this.Source = source;
        }
        public override FSharpOption<string> Invoke(string key)
        {
            if (Source.ContainsKey(key))
            {
                JsonNode node = Source[key];
                if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(node, null))
                {
                    // GetValue<string> throws for numbers, booleans, objects and arrays; the catch
                    // turns every such failure into None instead of letting it reach the caller.
                    try
                    {
                        string text = Source[key].GetValue<string>().Trim();
                        if (string.IsNullOrEmpty(text))
                        {
                            return null;
                        }
                        return FSharpOption<string>.Some(text);
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Same contract as TrimmedJsonStringLookup, but it tests instead of catching. A node that is
    /// not a JsonValue (an object or array) gives None, and so does a value that cannot be read as
    /// a string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class JsonStringLookup : FSharpFunc<string, FSharpOption<string>>
    {
        public JsonObject Source;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal JsonStringLookup(JsonObject source)
        {
            this.Source = source;
        }
        public override FSharpOption<string> Invoke(string key)
        {
            if (Source.ContainsKey(key))
            {
                JsonNode node = Source[key];
                if (node != null)
                {
                    JsonValue jsonValue = Source[key] as JsonValue;
                    if (jsonValue != null)
                    {
                        string text = null;
                        // Blankness is checked before trimming, and the Some result carries the
                        // trimmed text. Example: "\t x " passes the check and yields "x".
                        if (jsonValue.TryGetValue(out text) && !string.IsNullOrWhiteSpace(text))
                        {
                            return FSharpOption<string>.Some(text.Trim());
                        }
                        return null;
                    }
                    return null;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Trimmed, non-blank string lookup that relies on a caught exception to turn non-string values
    /// into None.
    /// </summary>
    [global::System.Serializable]
    internal sealed class JsonNonBlankLookup : FSharpFunc<string, FSharpOption<string>>
    {
        public JsonObject Source;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal JsonNonBlankLookup(JsonObject source)
        {
            this.Source = source;
        }
        public override FSharpOption<string> Invoke(string key)
        {
            if (Source.ContainsKey(key))
            {
                JsonNode node = Source[key];
                if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(node, null))
                {
                    try
                    {
                        // Trim already strips whitespace, so checking IsNullOrWhiteSpace on the
                        // trimmed text amounts to checking for an empty result.
                        string text = Source[key].GetValue<string>().Trim();
                        if (string.IsNullOrWhiteSpace(text))
                        {
                            return null;
                        }
                        return FSharpOption<string>.Some(text);
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Presence test for a key: true when the key exists, its node is not JSON null and the node's
    /// text form is not blank.
    /// </summary>
    [global::System.Serializable]
    internal sealed class JsonPresenceCheck : FSharpFunc<string, bool>
    {
        public JsonObject Source;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal JsonPresenceCheck(JsonObject source)
        {
            this.Source = source;
        }
        public override bool Invoke(string key)
        {
            if (Source.ContainsKey(key))
            {
                JsonNode node = Source[key];
                if (node != null)
                {
                    // ToString is used instead of a string read, so non-string nodes also count as
                    // present. A number such as 0 or an empty object, whose text is "{}", both
                    // make the check return true.
                    return !string.IsNullOrWhiteSpace(Source[key]?.ToString());
                }
            }
            return false;
        }
    }

    /// <summary>
    /// First stage of the scene build: it takes five arguments together and returns a function that
    /// still waits for the optional payload. The call into HostState therefore runs only once that
    /// payload is supplied.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PayloadSceneBuilder : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<string, SdfDocument, ControlProjectIr, JsonObject, FSharpList<string>, FSharpFunc<FSharpOption<JsonObject>, FSharpResult<JsonObject, Tuple<string, string>>>>
    {
        public HostState @this;
        [global::System.Diagnostics.DebuggerNonUserCode]
        public override FSharpFunc<FSharpOption<JsonObject>, FSharpResult<JsonObject, Tuple<string, string>>> Invoke(string source, SdfDocument sdf, ControlProjectIr ir, JsonObject sdfObj, FSharpList<string> targets)
        {
            // Captures every argument, plus this builder, in a new continuation; nothing is
            // validated or computed at this stage.
            return new HostStateModule.SceneBuildContinuation { @this = this.@this, Builder = this, source = source, sdf = sdf, ir = ir, sdfObj = sdfObj, targets = targets };
        }
    }

    [global::System.Serializable]
    internal sealed partial class SceneBuildContinuation : FSharpFunc<FSharpOption<JsonObject>, FSharpResult<JsonObject, Tuple<string, string>>>
    {
        /// <summary>
        /// Assigned from the builder when the continuation is created; Invoke reaches HostState
        /// through Builder.@this and does not read this field.
        /// </summary>
        public HostState @this;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public PayloadSceneBuilder Builder;
        public string source;
        public SdfDocument sdf;
        public ControlProjectIr ir;
        public JsonObject sdfObj;
        public FSharpList<string> targets;
        /// <summary>
        /// Second stage: it passes the captured arguments and the payload option to
        /// BuildScene3dBuildShowExports. The result is either the scene JSON object or an error
        /// given as a pair of strings.
        /// </summary>
        public override FSharpResult<JsonObject, Tuple<string, string>> Invoke(FSharpOption<JsonObject> payloadOpt)
        {
            PayloadSceneBuilder builder = Builder;
            string sourceText = source;
            SdfDocument document = sdf;
            ControlProjectIr projectIr = ir;
            JsonObject sdfObject = sdfObj;
            FSharpList<string> targetList = targets;
            return builder.@this.BuildScene3dBuildShowExports(sourceText, document, projectIr, sdfObject, targetList, payloadOpt);
        }
    }

    /// <summary>
    /// Key lookup over a payload that may be absent, giving a trimmed, non-blank string or None.
    /// </summary>
    [global::System.Serializable]
    internal sealed class OptionalPayloadLookup : FSharpFunc<string, FSharpOption<string>>
    {
        public FSharpOption<JsonObject> payloadOpt;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal OptionalPayloadLookup(FSharpOption<JsonObject> payloadOpt)
        {
            this.payloadOpt = payloadOpt;
        }
        public override FSharpOption<string> Invoke(string key)
        {
            // A null option is F# None: with no payload, every key gives None.
            if (payloadOpt != null)
            {
                FSharpOption<JsonObject> payload = payloadOpt;
                JsonObject obj = payload.Value;
                bool present;
                if (obj.ContainsKey(key))
                {
                    JsonNode node = obj[key];
                    // A key that is present with a JSON null value counts as absent, so it gives
                    // None like a missing key.
                    present = !LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(node, null);
                }
                else
                {
                    present = false;
                }
                if (present)
                {
                    obj = payload.Value;
                    try
                    {
                        // Values that are not strings throw from GetValue<string>; the catch maps
                        // them to None, the same as blank text.
                        string text = obj[key].GetValue<string>().Trim();
                        if (string.IsNullOrWhiteSpace(text))
                        {
                            return null;
                        }
                        return FSharpOption<string>.Some(text);
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// One-argument string forwarder that passes each call straight through to its inner function.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringMapperChain : FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> InnerFunc;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringMapperChain(FSharpFunc<string, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }
        public override string Invoke(string value)
        {
            return InnerFunc.Invoke(value);
        }
    }
}
