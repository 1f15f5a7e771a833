/*
 * Defines function objects that adapt F# curried functions and pull trimmed strings out of JSON
 * nodes, plus a static catalog of equipment envelope specs and language keywords. The
 * string-to-int-to-string closures forward each argument to an inner function and wrap the partial
 * result in DelegatingIntFunc, so the second step goes through one more forwarding object.
 * JsonStringExtractor is a stateless singleton that turns a JsonNode into an F# option.
 * SceneCatalogData builds every field once in its static constructor; after that only SpareCount
 * stays writable.
 */
using System;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Host;


namespace Melronor.Host
{
  public static partial class HostSceneFromMedia
  {
    internal sealed partial class CurriedStringClosure : FSharpFunc<string, FSharpFunc<int, string>>
    {
        /// <summary>
        /// Stores the curried function that Invoke forwards to; the wrapper itself keeps no other
        /// state.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedStringClosure(FSharpFunc<string, FSharpFunc<int, string>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Applies Inner to the string and wraps the returned int function, so calling the result
        /// with an int gives the same string Inner would give.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(string arg10)
        {
            FSharpFunc<int, string> clo = Inner.Invoke(arg10);
            return new DelegatingIntFunc(clo);
        }
    }

    /// <summary>
    /// Forwards an int argument to a wrapped F# function, letting the curried wrappers above hand
    /// back a uniform closure type.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DelegatingIntFunc : FSharpFunc<int, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> InnerIntFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal DelegatingIntFunc(FSharpFunc<int, string> innerIntFunc)
        {
            this.InnerIntFunc = innerIntFunc;
        }

        /// <summary>
        /// Returns whatever InnerIntFunc returns for the same int, with nothing added.
        /// </summary>
        public override string Invoke(int arg20)
        {
            return InnerIntFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// Same forwarding shape as CurriedStringClosure, but holds its target in the public InnerFunc
    /// field.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WrappingStringClosure : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal WrappingStringClosure(FSharpFunc<string, FSharpFunc<int, string>> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }

        public override FSharpFunc<int, string> Invoke(string arg10)
        {
            FSharpFunc<int, string> clo = InnerFunc.Invoke(arg10);
            return new DelegatingIntFunc(clo);
        }
    }

    /// <summary>
    /// Maps a JSON node to Some of its trimmed text when it holds a JSON string, and to None
    /// otherwise.
    /// </summary>
    [global::System.Serializable]
    internal sealed class JsonStringExtractor : FSharpFunc<JsonNode, FSharpOption<string>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal JsonStringExtractor()
        {
        }

        public override FSharpOption<string> Invoke(JsonNode x)
        {
            // The null check comes first so a missing node gives None instead of failing in
            // GetValueKind. Numbers, booleans, objects and arrays also fall through to None.
            if (x != null && x.GetValueKind() == JsonValueKind.String)
            {
                // Trims surrounding whitespace, so "  b01 " becomes Some "b01" and an all-space
                // string becomes Some of an empty string, not None.
                return FSharpOption<string>.Some(x.GetValue<string>().Trim());
            }
            // A null FSharpOption is how F# represents None.
            return null;
        }

        /// <summary>
        /// One shared instance is enough because the extractor has no fields.
        /// </summary>
        internal static readonly JsonStringExtractor Instance = new JsonStringExtractor();
    }
  }
}

namespace Serialization
{
  /// <summary>
  /// Read-only lookup data shared through static fields, all assigned once by the static
  /// constructor before first use.
  /// </summary>
  internal static class SceneCatalogData
  {
    /// <summary>
    /// UTF-8 encoder that writes no byte-order mark as a preamble.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly System.Text.UTF8Encoding Utf8NoBom;

    /// <summary>
    /// Envelope specs keyed by the string that EnvelopeWithKey pairs with each spec.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpMap<string, HostSceneFromMedia.Lib3dEnvelopeSpec> EnvelopeSpecsByName;

    /// <summary>
    /// Set form of the reserved words, for membership tests.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpSet<string> KeywordSet;

    /// <summary>
    /// The 36 keywords in declaration order, from "ds2" to "reset".
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpList<string> Keywords;

    /// <summary>
    /// The only static field that is not readonly; the static constructor never assigns it, so it
    /// starts at zero.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static int SpareCount;

    /// <summary>
    /// Runs once per application domain before any field here is read, so the map, list and set are
    /// complete before any caller can see them.
    /// </summary>
    static SceneCatalogData()
    {
        Utf8NoBom = new System.Text.UTF8Encoding(encoderShouldEmitUTF8Identifier: false);
        // Builds twelve specs in a list, turns each into a key and spec tuple through
        // EnvelopeWithKey, then loads the pairs into an immutable map. If two specs yield the same
        // key, MapModule.OfList keeps the later one.
        EnvelopeSpecsByName = MapModule.OfList<string, HostSceneFromMedia.Lib3dEnvelopeSpec>(ListModule.Map<HostSceneFromMedia.Lib3dEnvelopeSpec, global::System.Tuple<string, HostSceneFromMedia.Lib3dEnvelopeSpec>>(HostSceneFromMedia.EnvelopeWithKey.Instance, FSharpList<HostSceneFromMedia.Lib3dEnvelopeSpec>.Cons(new HostSceneFromMedia.Lib3dEnvelopeSpec("b01-01-belt-conveyor", 2.4, 0.83, 0.82, FSharpOption<double>.Some(0.75), null, false, false, "이송공급", "공급재준비", 20), FSharpList<HostSceneFromMedia.Lib3dEnvelopeSpec>.Cons(new HostSceneFromMedia.Lib3dEnvelopeSpec("b01-02-roller-conveyor", 2.0, 0.8, 0.75, FSharpOption<double>.Some(0.75), null, false, false, "롤러이송", "이송재준비", 20), FSharpList<HostSceneFromMedia.Lib3dEnvelopeSpec>.Cons(new HostSceneFromMedia.Lib3dEnvelopeSpec("a01-01-six-axis-robot", 0.84, 1.05, 0.37, null, FSharpOption<string>.Some("a03-01-parallel-gripper"), true, false, "로봇작업", "작업재준비", 30), FSharpList<HostSceneFromMedia.Lib3dEnvelopeSpec>.Cons(new HostSceneFromMedia.Lib3dEnvelopeSpec("a01-04-collaborative-robot", 0.94, 0.98, 0.36, null, FSharpOption<string>.Some("a03-01-parallel-gripper"), true, false, "협동작업", "협동재준비", 30), FSharpList<HostSceneFromMedia.Lib3dEnvelopeSpec>.Cons(new HostSceneFromMedia.Lib3dEnvelopeSpec("a01-02-scara-robot", 0.83, 0.76, 0.24, null, FSharpOption<string>.Some("a03-01-parallel-gripper"), true, false, "고속이재", "이재재준비", 20), FSharpList<HostSceneFromMedia.Lib3dEnvelopeSpec>.Cons(new HostSceneFromMedia.Lib3dEnvelopeSpec("a04-02-pneumatic-linear-clamp-jig", 0.44, 0.82, 0.34, FSharpOption<double>.Some(0.75), null, false, true, "잠금", "해제", 15), FSharpList<HostSceneFromMedia.Lib3dEnvelopeSpec>.Cons(new HostSceneFromMedia.Lib3dEnvelopeSpec("a04-04-servo-press", 0.56, 1.18, 0.45, FSharpOption<double>.Some(0.75), null, false, false, "프레스가압", "가압재준비", 35), FSharpList<HostSceneFromMedia.Lib3dEnvelopeSpec>.Cons(new HostSceneFromMedia.Lib3dEnvelopeSpec("a04-05-nutrunner-spindle", 0.44, 0.85, 0.34, null, null, false, false, "토크체결", "체결재준비", 30), FSharpList<HostSceneFromMedia.Lib3dEnvelopeSpec>.Cons(new HostSceneFromMedia.Lib3dEnvelopeSpec("a05-02-inspection-station", 1.24, 1.65, 0.8, FSharpOption<double>.Some(0.75), null, false, false, "비전검사", "검사재준비", 25), FSharpList<HostSceneFromMedia.Lib3dEnvelopeSpec>.Cons(new HostSceneFromMedia.Lib3dEnvelopeSpec("a05-06-code-reader", 0.44, 1.25, 0.4, FSharpOption<double>.Some(0.75), null, false, false, "바코드리딩", "리딩재준비", 15), FSharpList<HostSceneFromMedia.Lib3dEnvelopeSpec>.Cons(new HostSceneFromMedia.Lib3dEnvelopeSpec("h05-01-module-stacking-press", 1.76, 1.94, 0.98, FSharpOption<double>.Some(0.75), null, false, false, "모듈적층가압", "적층재준비", 40), FSharpList<HostSceneFromMedia.Lib3dEnvelopeSpec>.Cons(new HostSceneFromMedia.Lib3dEnvelopeSpec("h05-02-busbar-laser-welder", 1.98, 2.14, 1.1, FSharpOption<double>.Some(0.75), null, false, false, "레이저용접", "용접재준비", 40), FSharpList<HostSceneFromMedia.Lib3dEnvelopeSpec>.Empty))))))))))))));
        Keywords = FSharpList<string>.Cons("ds2", FSharpList<string>.Cons("project", FSharpList<string>.Cons("system", FSharpList<string>.Cons("flow", FSharpList<string>.Cons("work", FSharpList<string>.Cons("call", FSharpList<string>.Cons("api", FSharpList<string>.Cons("when", FSharpList<string>.Cons("while", FSharpList<string>.Cons("skip", FSharpList<string>.Cons("interlock", FSharpList<string>.Cons("zone_mutex", FSharpList<string>.Cons("variable", FSharpList<string>.Cons("observe", FSharpList<string>.Cons("product", FSharpList<string>.Cons("active", FSharpList<string>.Cons("passive", FSharpList<string>.Cons("finished", FSharpList<string>.Cons("duration", FSharpList<string>.Cons("true", FSharpList<string>.Cons("false", FSharpList<string>.Cons("not", FSharpList<string>.Cons("and", FSharpList<string>.Cons("or", FSharpList<string>.Cons("xor", FSharpList<string>.Cons("command", FSharpList<string>.Cons("exit", FSharpList<string>.Cons("bool", FSharpList<string>.Cons("int32", FSharpList<string>.Cons("float32", FSharpList<string>.Cons("string", FSharpList<string>.Cons("capacity", FSharpList<string>.Cons("members", FSharpList<string>.Cons("writable", FSharpList<string>.Cons("drop", FSharpList<string>.Cons("reset", FSharpList<string>.Empty))))))))))))))))))))))))))))))))))));
        // Built from HostSceneFromMedia.ReservedWordList, not from the Keywords list assigned just
        // above.
        KeywordSet = new FSharpSet<string>(HostSceneFromMedia.ReservedWordList);
    }
  }
}
