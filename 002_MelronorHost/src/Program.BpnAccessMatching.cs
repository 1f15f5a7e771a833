/*
 * Implements a set of F# function values as C# classes nested in HostProgram, used to match,
 * filter and redact AAS JSON for HTTP requests. BpnHeaderMatcher turns a request header into an
 * optional trimmed value, and the small predicates compare strings or JSON "value" fields against
 * a value captured at construction. The curried wrapper classes take one argument at a time: each
 * applies its Inner function to the argument it receives and wraps the returned function, so the
 * last wrapper in the chain yields Inner's final string. ModifierHandler derives two flags from
 * the path modifier, parses query options, and either writes a 400 error body or hands the parsed
 * result to RespondWithAasQuery.
 */
#nullable disable
using System;
using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Host
{
  public static partial class HostProgram
  {
    internal sealed partial class BpnHeaderMatcher : FSharpFunc<string, FSharpOption<string>>
    {
      /// <summary>
      /// Returns None (null, the F# representation) when the header is absent or its trimmed text
      /// is empty, else Some of the trimmed text; for example "  BPNL1 " gives Some("BPNL1") and "
      /// " gives None. The context is the one held by this instance, so each matcher is bound to a
      /// single request.
      /// </summary>
      public override FSharpOption<string> Invoke(string hdr)
      {
        var ctx = this.ctx;
        if (ctx.Request.Headers.ContainsKey(hdr))
        {
          string arg;
          var arg2 = ctx.Request.Headers[hdr];
          // StringValues.ToString joins several values of a repeated header with commas, so a
          // repeated header yields one combined string rather than its first value.
          arg = arg2.ToString().Trim();
          if (String.IsNullOrEmpty(arg))
          {
            return null;
          }

          return FSharpOption<string>.Some(arg);
        }
        else
        {
          return null;
        }
      }
    }

    [System.Serializable]
    internal sealed class NonEmptyStringTest : FSharpFunc<string, bool>
    {
      [DebuggerNonUserCode]
      internal NonEmptyStringTest()
      {
      }

      /// <summary>
      /// A string of spaces counts as non-empty here because nothing is trimmed; the argument must
      /// be non-null, since Length is read directly.
      /// </summary>
      public override bool Invoke(string s)
      {
        var s2 = s;
        return s2.Length > 0;
      }

      /// <summary>
      /// The closure captures nothing, so one shared instance serves every caller.
      /// </summary>
      internal static readonly NonEmptyStringTest Instance = new NonEmptyStringTest();
    }

    [System.Serializable]
    internal sealed class BpnMatchPredicate : FSharpFunc<string, bool>
    {
      public string callerBpn;
      [DebuggerNonUserCode]
      internal BpnMatchPredicate(string callerBpn)
      {
        this.callerBpn = callerBpn;
      }

      /// <summary>
      /// Ordinal case-insensitive comparison, so "bpnl1" matches a caller value of "BPNL1"; culture
      /// rules play no part.
      /// </summary>
      public override bool Invoke(string p)
      {
        return (String.Equals(p, callerBpn, StringComparison.OrdinalIgnoreCase));
      }
    }

    [System.Serializable]
    internal sealed class PipelineStepA : FSharpFunc<string, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal PipelineStepA(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Second step of the chain built by DenialMessageBuilder: forwards the final argument to the
      /// function that the first step produced.
      /// </summary>
      public override string Invoke(string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }

    [System.Serializable]
    internal sealed class DenialMessageBuilder : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal DenialMessageBuilder(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Applies Inner to the first argument and wraps the partial result, so calling this with a
      /// and then b equals Inner(a)(b).
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        var next = Inner.Invoke(arg10);
        return new PipelineStepA(next);
      }
    }

    [System.Serializable]
    internal sealed class PipelineStepC : FSharpFunc<string, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal PipelineStepC(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg30)
      {
        // Last step of the three-argument LinkFormatter chain; its result is the string Inner
        // finally returns.
        return Inner.Invoke(arg30);
      }
    }

    [System.Serializable]
    internal sealed class PipelineStepD : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal PipelineStepD(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Middle step of the LinkFormatter chain: applies the second argument and wraps the result
      /// in PipelineStepC for the third.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg20)
      {
        var next = Inner.Invoke(arg20);
        return new PipelineStepC(next);
      }
    }

    [System.Serializable]
    internal sealed class LinkFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
      [DebuggerNonUserCode]
      internal LinkFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Entry of a three-argument curried chain: LinkFormatter takes the first argument,
      /// PipelineStepD the second and PipelineStepC the third, for a result equal to
      /// Inner(a)(b)(c).
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        var next = Inner.Invoke(arg10);
        return new PipelineStepD(next);
      }
    }

    [System.Serializable]
    internal sealed class PipelineStepF : FSharpFunc<string, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal PipelineStepF(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg30)
      {
        // Last step of the PipelineStepH chain; it only forwards the third argument.
        return Inner.Invoke(arg30);
      }
    }

    [System.Serializable]
    internal sealed class PipelineStepG : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal PipelineStepG(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Middle step of the PipelineStepH chain, taking the second argument and wrapping the result
      /// in PipelineStepF.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg20)
      {
        var next = Inner.Invoke(arg20);
        return new PipelineStepF(next);
      }
    }

    [System.Serializable]
    internal sealed class PipelineStepH : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
      [DebuggerNonUserCode]
      internal PipelineStepH(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Entry of a second three-argument chain with the same shape as LinkFormatter: H, then G,
      /// then F.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        var next = Inner.Invoke(arg10);
        return new PipelineStepG(next);
      }
    }

    [System.Serializable]
    internal sealed class AssetIdSuffixFilter : FSharpFunc<JsonNode, FSharpOption<JsonObject>>
    {
      /// <summary>
      /// Compared verbatim and ordinally against the end of globalAssetId; it is not altered here.
      /// </summary>
      public string escapedSuffix;
      [DebuggerNonUserCode]
      internal AssetIdSuffixFilter(string escapedSuffix)
      {
        this.escapedSuffix = escapedSuffix;
      }

      /// <summary>
      /// Keeps only JSON objects whose assetInformation.globalAssetId ends with the captured
      /// suffix. For example, with suffix "123" an asset whose globalAssetId is "urn:x:123" gives
      /// Some(object), while one ending in "124" gives None.
      /// </summary>
      public override FSharpOption<JsonObject> Invoke(JsonNode n)
      {
        var escapedSuffix = this.escapedSuffix;
        // A null node or a node that is not an object is dropped rather than throwing, so arrays
        // and primitives in the source list are skipped.
        if (n != null && n is JsonObject)
        {
          var jo = n.AsObject();
          string gaid;
          if (jo.ContainsKey("assetInformation") && jo["assetInformation"] is JsonObject)
          {
            gaid = HostProgram.GetStringValue(jo["assetInformation"].AsObject(), "globalAssetId");
          }
          else
          {
            // Without an assetInformation object the id is treated as the empty string instead of
            // null, so EndsWith is always called on a real string.
            gaid = "";
          }
          // Ordinal comparison is case-sensitive: a suffix "ABC" does not match an id ending in
          // "abc".
          if (gaid.EndsWith(escapedSuffix, StringComparison.Ordinal))
          {
            return FSharpOption<JsonObject>.Some(jo);
          }
          else
          {
            return null;
          }
        }
        else
        {
          return null;
        }
      }
    }

    [System.Serializable]
    internal sealed class PipelineStepI : FSharpFunc<string, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal PipelineStepI(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Second step of the OriginFormatter chain; it forwards the last argument unchanged.
      /// </summary>
      public override string Invoke(string arg20)
      {
        return Inner.Invoke(arg20);
      }
    }

    [System.Serializable]
    internal sealed class OriginFormatter : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal OriginFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Two-argument curried adapter: the first argument is applied here and the second by
      /// PipelineStepI, for a result equal to Inner(a)(b).
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        var next = Inner.Invoke(arg10);
        return new PipelineStepI(next);
      }
    }

    [System.Serializable]
    internal sealed class PipelineStepK : FSharpFunc<string, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal PipelineStepK(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg20)
      {
        // Second step of the PipelineStepL chain.
        return Inner.Invoke(arg20);
      }
    }

    [System.Serializable]
    internal sealed class PipelineStepL : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal PipelineStepL(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Same two-step pattern as OriginFormatter, with PipelineStepK taking the second argument.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        var next = Inner.Invoke(arg10);
        return new PipelineStepK(next);
      }
    }

    [System.Serializable]
    internal sealed class PipelineStepM : FSharpFunc<string, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal PipelineStepM(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg20)
      {
        // Second step of the EndpointFormatter chain.
        return Inner.Invoke(arg20);
      }
    }

    [System.Serializable]
    internal sealed class EndpointFormatter : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal EndpointFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Two-argument curried adapter finishing in PipelineStepM; the result equals Inner(a)(b).
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        var next = Inner.Invoke(arg10);
        return new PipelineStepM(next);
      }
    }

    [System.Serializable]
    internal sealed class SensitiveKeyRedactor : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<HttpContext, JsonNode, JsonNode>
    {
      /// <summary>
      /// Set of source keys passed on every call to RedactSensitiveNode; it is fixed at
      /// construction.
      /// </summary>
      public FSharpSet<string> sensitiveAasSourceKeysLower;
      [DebuggerNonUserCode]
      internal SensitiveKeyRedactor(FSharpSet<string> sensitiveAasSourceKeysLower)
      {
        this.sensitiveAasSourceKeysLower = sensitiveAasSourceKeysLower;
      }

      /// <summary>
      /// Optimized two-argument closure, so F# callers can pass context and node in one call
      /// instead of building an intermediate function.
      /// </summary>
      public override JsonNode Invoke(HttpContext ctx, JsonNode node)
      {
        return HostProgram.RedactSensitiveNode(sensitiveAasSourceKeysLower, ctx, node);
      }
    }

    [System.Serializable]
    internal sealed class SemanticKeyMatcher : FSharpFunc<JsonNode, bool>
    {
      public string expSem;
      [DebuggerNonUserCode]
      internal SemanticKeyMatcher(string expSem)
      {
        this.expSem = expSem;
      }

      /// <summary>
      /// True only for a key object whose "value" equals expSem exactly (ordinal, case-sensitive);
      /// null and non-object keys give false.
      /// </summary>
      public override bool Invoke(JsonNode kn)
      {
        if ((!(kn == null)) && (kn is JsonObject))
        {
          var keyObj = kn.AsObject();
          return (String.Equals(HostProgram.GetStringValue(keyObj, "value"), expSem));
        }
        else
        {
          return false;
        }
      }
    }

    [System.Serializable]
    internal sealed class ReferenceMatcher : FSharpFunc<JsonNode, bool>
    {
      public string expSem;
      [DebuggerNonUserCode]
      internal ReferenceMatcher(string expSem)
      {
        this.expSem = expSem;
      }

      public override bool Invoke(JsonNode refNode)
      {
        // Delegates the whole reference check to ContainsSemanticKey with the captured expected
        // value.
        return (HostProgram.ContainsSemanticKey(expSem, refNode));
      }
    }

    [System.Serializable]
    internal sealed class ObjectNodeAdapter : FSharpFunc<JsonObject, JsonNode>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<JsonNode, JsonNode> Inner;
      [DebuggerNonUserCode]
      internal ObjectNodeAdapter(FSharpFunc<JsonNode, JsonNode> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Narrows the accepted input to JsonObject so a JsonNode-to-JsonNode redactor fits where an
      /// object mapper is expected; the object is passed through as a JsonNode.
      /// </summary>
      public override JsonNode Invoke(JsonObject arg10)
      {
        return Inner.Invoke(arg10);
      }
    }

    [System.Serializable]
    internal sealed class NodeRedactorFunc : FSharpFunc<HttpContext, FSharpFunc<JsonObject, JsonNode>>
    {
      public FSharpFunc<HttpContext, FSharpFunc<JsonNode, JsonNode>> redactAasNodeForHttp;
      [DebuggerNonUserCode]
      internal NodeRedactorFunc(FSharpFunc<HttpContext, FSharpFunc<JsonNode, JsonNode>> redactAasNodeForHttp)
      {
        this.redactAasNodeForHttp = redactAasNodeForHttp;
      }

      /// <summary>
      /// Applies the HTTP context first to get the per-request redactor, then adapts it to take
      /// JsonObject inputs.
      /// </summary>
      public override FSharpFunc<JsonObject, JsonNode> Invoke(HttpContext arg00)
      {
        var redactor = redactAasNodeForHttp.Invoke(arg00);
        return new ObjectNodeAdapter(redactor);
      }
    }

    [System.Serializable]
    internal sealed class ModifierHandler : FSharpFunc<HttpContext, Task>
    {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public FSharpSet<string> sensitiveAasSourceKeysLower;
      public FSharpFunc<HttpContext, FSharpFunc<JsonNode, JsonNode>> redactAasNodeForHttp;
      /// <summary>
      /// The path modifier for this route; null means no modifier was given.
      /// </summary>
      public FSharpOption<string> modifierOpt;
      [DebuggerNonUserCode]
      internal ModifierHandler(string defaultChannel, HostStateModule.HostState state, FSharpSet<string> sensitiveAasSourceKeysLower, FSharpFunc<HttpContext, FSharpFunc<JsonNode, JsonNode>> redactAasNodeForHttp, FSharpOption<string> modifierOpt)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.sensitiveAasSourceKeysLower = sensitiveAasSourceKeysLower;
        this.redactAasNodeForHttp = redactAasNodeForHttp;
        this.modifierOpt = modifierOpt;
      }

      /// <summary>
      /// Flags from the modifier: m is true for no modifier, "$value" or "$path"; semAllowed only
      /// for no modifier or "$value". Thus "$path" gives m=true, semAllowed=false, and any other
      /// modifier gives both false. Both go to ParseQueryOptions, which can reject the request.
      /// </summary>
      public override Task Invoke(HttpContext ctx)
      {
        var defaultChannel = this.defaultChannel;
        var state = this.state;
        var sensitiveAasSourceKeysLower = this.sensitiveAasSourceKeysLower;
        var redactAasNodeForHttp = this.redactAasNodeForHttp;
        var modifier = this.modifierOpt;
        bool a;
        // Structural equality compares the option contents, so a freshly built Some("$value")
        // matches a modifier holding the same string.
        if ((modifier == null) || (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(modifier, FSharpOption<string>.Some("$value"))))
        {
          a = true;
        }
        else
        {
          a = (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(modifier, FSharpOption<string>.Some("$path")));
        }
        var m = a;
        bool b;
        if ((modifier == null))
        {
          b = true;
        }
        else
        {
          b = Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(modifier, FSharpOption<string>.Some("$value"));
        }
        var semAllowed = b;
        var qr = HostProgram.ParseQueryOptions(state, ctx, m, semAllowed);
        // A parse error becomes a JSON error body built from its code and message and is written
        // with status 400; no query is run.
        if (qr.IsError)
        {
          var error = qr.ErrorValue;
          var m_ = error.Item2;
          var code = error.Item1;
          var err = HostProgram.BuildErrorResponse(code, m_);
          return (HostProgram.WriteJsonResponse(defaultChannel, state, 400, err.ToJsonString(HostSerializers.jsonOptions), ctx));
        }
        else
        {
          var vv = qr;
          // The whole Result is passed on, not its unwrapped value, together with the original
          // modifier so the responder can shape the output.
          return (HostProgram.RespondWithAasQuery(defaultChannel, state, sensitiveAasSourceKeysLower, redactAasNodeForHttp, modifier, ctx, vv, null));
        }
      }
    }

    [System.Serializable]
    internal sealed class IcoValueMatcher : FSharpFunc<JsonNode, bool>
    {
      public string expIco;
      [DebuggerNonUserCode]
      internal IcoValueMatcher(string expIco)
      {
        this.expIco = expIco;
      }

      /// <summary>
      /// Compares the key's "value" field ordinally with expIco; null and non-object keys do not
      /// match.
      /// </summary>
      public override bool Invoke(JsonNode kn)
      {
        if ((!(kn == null)) && (kn is JsonObject))
        {
          var keyObj = kn.AsObject();
          return (String.Equals(HostProgram.GetStringValue(keyObj, "value"), expIco));
        }
        else
        {
          return false;
        }
      }
    }

    [System.Serializable]
    internal sealed class KeysArrayMatcher : FSharpFunc<JsonNode, bool>
    {
      public string expIco;
      [DebuggerNonUserCode]
      internal KeysArrayMatcher(string expIco)
      {
        this.expIco = expIco;
      }

      public override bool Invoke(JsonNode rn)
      {
        // True only when the node is an object with a "keys" array holding at least one key whose
        // "value" equals expIco; a "keys" entry that is not an array gives false.
        if ((!(rn == null)) && (rn is JsonObject && rn.AsObject().ContainsKey("keys")))
        {
          var o = rn.AsObject()["keys"];
          if (o is JsonArray)
          {
            var arr = rn.AsObject()["keys"].AsArray();
            // SeqModule.Exists stops at the first matching key, and an empty array gives false.
            return (SeqModule.Exists<JsonNode>(new IcoValueMatcher(expIco), arr));
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
    }

    [System.Serializable]
    internal sealed class DataSpecValueMatcher : FSharpFunc<JsonNode, bool>
    {
      public string expDs;
      [DebuggerNonUserCode]
      internal DataSpecValueMatcher(string expDs)
      {
        this.expDs = expDs;
      }

      /// <summary>
      /// Same exact ordinal "value" check as IcoValueMatcher, but against expDs.
      /// </summary>
      public override bool Invoke(JsonNode kn)
      {
        if ((!(kn == null)) && (kn is JsonObject))
        {
          var keyObj = kn.AsObject();
          return (String.Equals(HostProgram.GetStringValue(keyObj, "value"), expDs));
        }
        else
        {
          return false;
        }
      }
    }

    [System.Serializable]
    internal sealed class DataSpecKeysMatcher : FSharpFunc<JsonNode, bool>
    {
      public string expDs;
      [DebuggerNonUserCode]
      internal DataSpecKeysMatcher(string expDs)
      {
        this.expDs = expDs;
      }

      /// <summary>
      /// Follows entry.dataSpecification.keys and is true when any key value equals expDs; a
      /// missing level or one of the wrong JSON kind anywhere on that path gives false.
      /// </summary>
      public override bool Invoke(JsonNode en)
      {
        if ((!(en == null)) && (en is JsonObject))
        {
          var entry = en.AsObject();
          if (entry.ContainsKey("dataSpecification") && entry["dataSpecification"] is JsonObject)
          {
            var spec = entry["dataSpecification"].AsObject();
            if (spec.ContainsKey("keys") && spec["keys"] is JsonArray)
            {
              var keys = spec["keys"].AsArray();
              return (SeqModule.Exists<JsonNode>(new DataSpecValueMatcher(expDs), keys));
            }
            return false;
          }
          return false;
        }
        else
        {
          return false;
        }
      }
    }

    [System.Serializable]
    internal sealed class RequestHandler
    {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public RequestHandler(string defaultChannel, HostStateModule.HostState state)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }

      /// <summary>
      /// Builds a fresh handler from CreateHandler with the captured channel and state on each
      /// request, then runs it on the context.
      /// </summary>
      internal Task Invoke(HttpContext delegateArg0)
      {
        return HostProgram.CreateHandler(defaultChannel, state, false).Invoke(delegateArg0);
      }
    }

    [System.Serializable]
    internal sealed partial class ChannelRootHandler
    {
      /// <summary>
      /// Default channel and host state captured when the channel root route is set up.
      /// </summary>
      public string defaultChannel;
      public HostStateModule.HostState state;
      public ChannelRootHandler(string defaultChannel, HostStateModule.HostState state)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }
    }
  }
}
