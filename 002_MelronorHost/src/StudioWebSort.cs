/*
 * Helpers for a studio web host that handles JSON requests. ShouldBypass decides from a raw
 * request body whether the request needs no further processing, and ForwardToEngine relays a
 * request to an optional 3D engine endpoint or answers 503 when none is configured. Four list-scan
 * helpers test whether a path string occurs in an F# string list. Attachment is an immutable
 * record of file metadata plus its data, with structural equality, hashing and ordering. The small
 * FSharpFunc subclasses are function objects for formatting chat messages as text and for
 * filtering strings, characters and JSON properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Reflection;

namespace Melronor.Host {
  public static partial class StudioWeb {
    /// <summary>
    /// Returns true for bodies that carry no work. Examples: "" or "  " gives true; {"action":" GET
    /// "} gives true; {"action":"put"} gives false; {"prompt":"x"} gives false; {} gives true.
    /// </summary>
    internal static bool ShouldBypass(string rawBody) {
      // An empty or whitespace-only body counts as a bypass without any parsing.
      if (string.IsNullOrWhiteSpace(rawBody)) {
        return true;
      }

      // Malformed JSON lands in the catch and yields false. A valid JSON value that is not an
      // object, such as an array, also yields false.
      try {
        JsonObject body = JsonNode.Parse(rawBody) as JsonObject;
        if (body == null) {
          return false;
        }

        // A property explicitly set to JSON null yields a null node here, so {"action":null} skips
        // this branch and falls through to the content check below.
        if (body.TryGetPropertyValue("action", out JsonNode action) && action != null) {
          // Only a string action counts; a numeric or object action returns false. The value is
          // trimmed and compared case-insensitively against "get".
          if (action is JsonValue value && value.TryGetValue<string>(out string text)) {
            return text.Trim().Equals("get", StringComparison.OrdinalIgnoreCase);
          }

          return false;
        }

        // With no action, the body is a bypass only when operations, prompt and plan are all
        // absent or null.
        return !StudioWeb.HasNonNullProperty(body, "operations") && !StudioWeb.HasNonNullProperty(body, "prompt") && !StudioWeb.HasNonNullProperty(body, "plan");
      }
      catch (Exception) {
        // Any parse failure is treated as a real request rather than a bypass.
        return false;
      }
    }

    /// <summary>
    /// Walks the F# list node by node and compares each head with ordinal, case-sensitive equality;
    /// an empty list gives false.
    /// </summary>
    internal static bool ContainsUpstreamPath<T>(string upstreamPath, T state, FSharpList<string> items) {
      // In an F# list the empty terminal node has a null TailOrNull, so this condition stops just
      // before it and visits every real element.
      for (FSharpList<string> rest = items; rest.TailOrNull != null; rest = rest.TailOrNull) {
        if (string.Equals(upstreamPath, rest.HeadOrDefault)) {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// The endpoint option decides between proxying and an error reply. The returned null is the F#
    /// unit value that callers expect.
    /// </summary>
    internal static async Task<Unit> ForwardToEngine(FSharpOption<Uri> engineEndpoint, HttpClient client, string upstreamPath, HttpContext ctx) {
      // A null FSharpOption is None, meaning no engine URL was configured.
      if (engineEndpoint == null) {
        await StudioTasks.WriteJson(ctx, 503, StudioWeb.BuildUnavailableResponse("ENGINE3D_UNAVAILABLE", "The 3D engine is not available here (MELRONOR_3D_ENGINE_URL)."));
        return null;
      }
      // Stays None for non-POST methods, so only POST requests forward a body upstream.
      FSharpOption<string> postBodyOpt = null;
      // Reads the whole POST body as UTF-8 text up front. The read honours RequestAborted, so a
      // client disconnect cancels it.
      if (HttpMethods.IsPost(ctx.Request.Method)) {
        using var reader = new System.IO.StreamReader(ctx.Request.Body, System.Text.Encoding.UTF8);
        postBodyOpt = FSharpOption<string>.Some(await reader.ReadToEndAsync(ctx.RequestAborted));
      }
      // Awaited so the response is complete before this task finishes.
      await StudioWeb.ProxyRequestAsync(client, upstreamPath, ctx, engineEndpoint.Value, postBodyOpt);
      return null;
    }

    /// <summary>
    /// Same linear ordinal scan as ContainsUpstreamPath: true on the first equal head, false for an
    /// empty list.
    /// </summary>
    internal static bool ContainsPath<T>(string path, T state, FSharpList<string> items) {
      for (FSharpList<string> rest = items; rest.TailOrNull != null; rest = rest.TailOrNull) {
        if (string.Equals(path, rest.HeadOrDefault)) {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Same linear ordinal scan as ContainsPath; the list order affects only how early a match
    /// returns.
    /// </summary>
    internal static bool ContainsPathSegment<T>(string path, T state, FSharpList<string> items) {
      for (FSharpList<string> rest = items; rest.TailOrNull != null; rest = rest.TailOrNull) {
        if (string.Equals(path, rest.HeadOrDefault)) {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Same linear ordinal scan as the three helpers above.
    /// </summary>
    internal static bool ContainsPathItem<T>(string path, T state, FSharpList<string> items) {
      for (FSharpList<string> rest = items; rest.TailOrNull != null; rest = rest.TailOrNull) {
        if (string.Equals(path, rest.HeadOrDefault)) {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Immutable record of an uploaded file: name, MIME type, byte size, base64 text and raw bytes,
    /// all set once by the constructor. Two attachments are equal only when all five fields match,
    /// with the byte arrays compared element by element rather than by reference.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class Attachment : IEquatable<StudioWeb.Attachment>, IStructuralEquatable, IComparable<StudioWeb.Attachment>, IComparable, IStructuralComparable {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string fileName;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string mimeType;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal long byteSize;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string base64Data;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal byte[] rawBytes2;
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      internal string Name {
        [DebuggerNonUserCode]
        get {
          return this.fileName;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      internal string MimeType {
        [DebuggerNonUserCode]
        get {
          return this.mimeType;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2)]
      internal long Size {
        [DebuggerNonUserCode]
        get {
          return this.byteSize;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 3)]
      internal string DataBase64 {
        [DebuggerNonUserCode]
        get {
          return this.base64Data;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 4)]
      internal byte[] Bytes {
        [DebuggerNonUserCode]
        get {
          return this.rawBytes2;
        }
      }

      /// <summary>
      /// The DynamicDependency keeps this type's fields and properties when the assembly is
      /// trimmed, so reflection-based printing such as ToString's %+A still sees them.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(StudioWeb.Attachment))]
      internal Attachment(string name, string mimeType, long size, string dataBase64, byte[] bytes) {
        this.fileName = name;
        this.mimeType = mimeType;
        this.byteSize = size;
        this.base64Data = dataBase64;
        this.rawBytes2 = bytes;
      }

      /// <summary>
      /// Uses F#'s %+A structured formatting, which prints the record with its field names.
      /// </summary>
      public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<StudioWeb.Attachment, string>>(new PrintfFormat<FSharpFunc<StudioWeb.Attachment, string>, Unit, string, string, StudioWeb.Attachment>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Null sorts before any instance. Two non-null attachments are ordered by
      /// CompareAttachments.
      /// </summary>
      public int CompareTo(StudioWeb.Attachment obj) {
        StudioWeb.Attachment attachment = this;
        StudioWeb.Attachment attachment1 = obj;
        // Comparing against null returns 1, so this instance sorts after null.
        if (attachment == null) {
          return (attachment1 == null) ? 0 : -1;
        }

        if (attachment1 != null) {
          return StudioWeb.CompareAttachments(attachment, attachment1, null);
        }

        return 1;
      }

      public int CompareTo(object obj) {
        return this.CompareTo((StudioWeb.Attachment)obj);
      }

      /// <summary>
      /// The supplied comparer is passed on to CompareAttachmentsUsing. A null obj returns 1,
      /// matching the typed overload.
      /// </summary>
      public int CompareTo(object obj, IComparer comp) {
        StudioWeb.Attachment attachment = this;
        StudioWeb.Attachment attachment1 = (StudioWeb.Attachment)obj;
        if (attachment == null) {
          return obj == null ? 0 : -1;
        }

        if (obj != null) {
          return StudioWeb.CompareAttachmentsUsing(comp, attachment, attachment1, null);
        }

        return 1;
      }

      /// <summary>
      /// Folds the fields in reverse declaration order: bytes, base64, size, MIME type, name. Each
      /// step computes i = C + (fieldHash + (i &lt;&lt; 6) + (i &gt;&gt; 2)), so the field order
      /// changes the result.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) {
        StudioWeb.Attachment attachment = this;
        if (attachment != null) {
          int i = 0;
          // With i starting at 0, the first step reduces to C + hash(bytes). The array hash goes
          // through the comparer, so it depends on contents, not on identity.
          i = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<byte[]>(comp, this.rawBytes2) + ((i << 6) + (i >> 2)));
          int num = -1640531527;
          string str = this.base64Data;
          // A null string contributes 0 instead of throwing.
          i = num + ((str == null ? 0 : ((object)str).GetHashCode()) + ((i << 6) + (i >> 2)));
          int num1 = -1640531527;
          long num2 = this.byteSize;
          // Folds the 64-bit size into 32 bits by XOR-ing its high half into its low half before
          // casting.
          i = num1 + 
              ((int)(num2 ^ num2 >> 32) 
            + 
              ((i << 6) + (i >> 2)));
          int num3 = -1640531527;
          string str1 = this.mimeType;
          i = num3 + 
              ((str1 == null ? 0 : ((object)str1).GetHashCode()) 
            + 
              ((i << 6) + (i >> 2)));
          int num4 = -1640531527;
          string str2 = this.fileName;
          i = num4 + 
              ((str2 == null ? 0 : ((object)str2).GetHashCode()) 
            + 
              ((i << 6) + (i >> 2)));
          return i;
        }

        return 0;
      }

      public sealed override int GetHashCode() {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Comparer-aware equality used by IStructuralEquatable. It checks the fields in declaration
      /// order and stops at the first mismatch.
      /// </summary>
      internal bool Equals(StudioWeb.Attachment obj, IEqualityComparer comp) {
        StudioWeb.Attachment attachment = this;
        if (attachment != null) {
          return 
              obj == null ? false : string.Equals(this.fileName, obj.fileName)
          && 
              string.Equals(this.mimeType, obj.mimeType) 
          && 
              this.byteSize == obj.byteSize 
          && 
              string.Equals(this.base64Data, obj.base64Data) 
          && 
              LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<byte[]>(comp, this.rawBytes2, obj.rawBytes2);
        }

        // A null argument compared with this instance yields false, since this instance is never
        // null.
        return object.ReferenceEquals(obj, null);
      }

      /// <summary>
      /// Any argument that is not an Attachment, including null, yields false.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp) {
        StudioWeb.Attachment attachment;
        StudioWeb.Attachment attachment1 = obj as StudioWeb.Attachment;
        if (attachment1 != null) {
          attachment = attachment1;
        }
        else {
          attachment = null;
        }

        if (attachment != null) {
          return this.Equals(attachment, comp);
        }

        return false;
      }

      /// <summary>
      /// Typed equality that compares the byte arrays with F#'s structural equality, element by
      /// element.
      /// </summary>
      public bool Equals(StudioWeb.Attachment obj) {
        StudioWeb.Attachment attachment = this;
        if (attachment != null) {
          return 
              obj == null ? false : string.Equals(this.fileName, obj.fileName)
          && 
              string.Equals(this.mimeType, obj.mimeType) 
          && 
              this.byteSize == obj.byteSize 
          && 
              string.Equals(this.base64Data, obj.base64Data) 
          &&
              LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<byte[]>(this.rawBytes2, obj.rawBytes2);
        }

        // A null argument yields false here as well.
        return object.ReferenceEquals(obj, null);
      }

      /// <summary>
      /// Routes to the typed Equals, so this override agrees with GetHashCode on all five fields.
      /// </summary>
      public sealed override bool Equals(object obj) {
        StudioWeb.Attachment attachment = this;
        StudioWeb.Attachment attachment1 = obj as StudioWeb.Attachment;
        if (attachment1 != null) {
          return this.Equals(attachment1);
        }

        return false;
      }
    }

    /// <summary>
    /// Function object that forwards a string to the wrapped function. CurriedStringFunction uses
    /// it to wrap the second stage of a two-argument function.
    /// </summary>
    [Serializable]
    internal sealed class StringFunctionWrapper : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> innerFunction;
      [DebuggerNonUserCode]
      internal StringFunctionWrapper(FSharpFunc<string, string> innerFunction) {
        this.innerFunction = innerFunction;
      }

      public override string Invoke(string arg20) {
        return this.innerFunction.Invoke(arg20);
      }
    }

    /// <summary>
    /// Adapts a curried two-string function. Applying the first argument returns the inner partial
    /// function wrapped in StringFunctionWrapper, so InvokeFast can supply both arguments.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringFunction : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunction;
      [DebuggerNonUserCode]
      internal CurriedStringFunction(FSharpFunc<string, FSharpFunc<string, string>> innerFunction) {
        this.innerFunction = innerFunction;
      }

      /// <summary>
      /// Applies only the first argument. The second arrives later through the returned wrapper.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> fSharpFunc = this.innerFunction.Invoke(arg10);
        return new StudioWeb.StringFunctionWrapper(fSharpFunc);
      }
    }

    /// <summary>
    /// Formats one chat message node as the role in upper case between &lt;&lt; and &gt;&gt;, then
    /// a newline and the content. Instance is a shared singleton, since the type holds no state.
    /// </summary>
    [Serializable]
    internal sealed class ChatMessageFormatter : FSharpFunc<JsonNode, string> {
      internal static readonly StudioWeb.ChatMessageFormatter Instance;
      [DebuggerNonUserCode]
      static ChatMessageFormatter() {
        StudioWeb.ChatMessageFormatter.Instance = new StudioWeb.ChatMessageFormatter();
      }

      [DebuggerNonUserCode]
      internal ChatMessageFormatter() {
      }

      /// <summary>
      /// Example: {"role":"assistant","content":"hi"} becomes "&lt;&lt;ASSISTANT&gt;&gt;\nhi". With
      /// no role the header is &lt;&lt;USER&gt;&gt;.
      /// </summary>
      public override string Invoke(JsonNode m) {
        JsonObject jsonObject = m.AsObject();
        // The format takes two strings: the role first, then the content.
        FSharpFunc<string, FSharpFunc<string, string>> fSharpFunc = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("<<%s>>\n%s"));
        JsonNode item = jsonObject["content"];
        string str = "";
        // Only a JSON value can supply content. A missing key, an object, an array, or a value
        // that cannot be read as a string all give "".
        if (item is JsonValue) {
          JsonValue jsonValue = (JsonValue)item;
          try {
            str = jsonValue.GetValue<string>();
          }
          catch (Exception) {
            str = "";
          }
        }

        string str1 = str;
        // A missing or JSON-null role falls back to "USER". A present role is read as a string and
        // upper-cased with invariant culture.
        return FSharpFunc<string, string>.InvokeFast<string>(new StudioWeb.CurriedStringFunction(fSharpFunc), jsonObject.ContainsKey("role") && jsonObject["role"] != null ? jsonObject["role"].GetValue<string>().ToUpperInvariant() : "USER", str1);
      }
    }

    /// <summary>
    /// Captures a message and reports whether a given term occurs in it as an ordinal,
    /// case-sensitive substring.
    /// </summary>
    [Serializable]
    internal sealed class ContainsTermPredicate : FSharpFunc<string, bool> {
      public string message;
      [DebuggerNonUserCode]
      internal ContainsTermPredicate(string message) {
        this.message = message;
      }

      /// <summary>
      /// Ordinal matching means "Foo" does not match "foo".
      /// </summary>
      public override bool Invoke(string term) {
        return this.message.Contains(term, StringComparison.Ordinal);
      }
    }

    /// <summary>
    /// Predicate over JSON object entries that keeps every property except the four attachment
    /// fields: name, mimeType, size and dataBase64.
    /// </summary>
    [Serializable]
    internal sealed class NonAttachmentKeyFilter : FSharpFunc<KeyValuePair<string, JsonNode>, bool> {
      internal static readonly StudioWeb.NonAttachmentKeyFilter Instance;
      [DebuggerNonUserCode]
      internal NonAttachmentKeyFilter() {
      }

      /// <summary>
      /// The key test is exact and case-sensitive, so "Name" passes the filter. The four-name set
      /// is rebuilt on every call.
      /// </summary>
      public override bool Invoke(KeyValuePair<string, JsonNode> entry) {
        return !(new FSharpSet<string>(ListModule.OfArray(new string[] { "name", "mimeType", "size", "dataBase64" }))).Contains(entry.Key);
      }

      [DebuggerNonUserCode]
      static NonAttachmentKeyFilter() {
        StudioWeb.NonAttachmentKeyFilter.Instance = new StudioWeb.NonAttachmentKeyFilter();
      }
    }

    /// <summary>
    /// Singleton predicate that flags Unicode control characters, such as tab, newline and NUL,
    /// using char.IsControl.
    /// </summary>
    [Serializable]
    internal sealed class ControlCharPredicate : FSharpFunc<char, bool> {
      internal static readonly StudioWeb.ControlCharPredicate Instance;
      [DebuggerNonUserCode]
      internal ControlCharPredicate() {
      }

      public override bool Invoke(char c) {
        return char.IsControl(c);
      }

      [DebuggerNonUserCode]
      static ControlCharPredicate() {
        StudioWeb.ControlCharPredicate.Instance = new StudioWeb.ControlCharPredicate();
      }
    }

    /// <summary>
    /// Reads string-valued properties from a captured JSON node by key.
    /// </summary>
    [Serializable]
    internal sealed class JsonNodeStringLookup : FSharpFunc<string, string> {
      public JsonNode node;
      [DebuggerNonUserCode]
      internal JsonNodeStringLookup(JsonNode node) {
        this.node = node;
      }

      /// <summary>
      /// Returns null when the key is missing, the property is JSON null, the value is not a
      /// JsonValue, or it cannot be read as a string. Otherwise it returns the string as stored.
      /// </summary>
      public override string Invoke(string key) {
        JsonNode item = this.node[key];
        string str = null;
        // Arrays and objects fail this test, so they give null rather than their JSON text.
        if (item is JsonValue) {
          JsonValue jsonValue = (JsonValue)item;
          string str1 = "";
          if (jsonValue.TryGetValue<string>(out str1)) {
            str = str1;
          }
        }

        return str;
      }
    }

    /// <summary>
    /// Function object that passes its string argument straight to the wrapped function and returns
    /// that result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class PartialStringFunc : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> innerFunction;
      [DebuggerNonUserCode]
      internal PartialStringFunc(FSharpFunc<string, string> innerFunction) {
        this.innerFunction = innerFunction;
      }

      public override string Invoke(string arg10) {
        return this.innerFunction.Invoke(arg10);
      }
    }
  }
}
