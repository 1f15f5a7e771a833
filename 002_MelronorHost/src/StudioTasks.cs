/*
 * Stores each studio workspace's task list as one JSON file and serves it over GET and POST
 * /api/studio/tasks. ResolveWorkspace first maps a request to a channel and a workspace key, taken
 * from a cookie or from the owner token. GetOrLoadStore turns that key into a Store, and reads and
 * validates the file when the cache has no usable entry. SaveDocument bumps the revision, records
 * a request receipt, applies size and folder quotas, and writes through a temp file before it
 * updates the cached document. mapRoutes builds the folder path, a gate object and the cache
 * dictionary once, and hands the same instances to both route handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Melronor.Host
{
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static partial class StudioTasks
  {
    internal static JsonNode value(string s)
    {
      return global::System.Text.Json.Nodes.JsonValue.Create(s, default(JsonNodeOptions?));
    }

    /// <summary>
    /// Builds the blank store document. Its schema string and its revision, tasks and receipts
    /// fields are exactly what LoadStore checks when it reads a file back. Because revision starts
    /// at 0, a save against this document with expected 0 writes revision 1.
    /// </summary>
    internal static JsonObject empty()
    {
      var empty = new JsonObject(default(JsonNodeOptions?));
      empty["schema"] = global::System.Text.Json.Nodes.JsonValue.Create("melronor-studio-tasks/1", default(JsonNodeOptions?));
      empty["revision"] = global::System.Text.Json.Nodes.JsonValue.Create(0L, default(JsonNodeOptions?));
      empty["tasks"] = new JsonArray(default(JsonNodeOptions?));
      empty["receipts"] = new JsonObject(default(JsonNodeOptions?));
      return empty;
    }

    /// <summary>
    /// Copies revision and tasks with DeepClone because a JsonNode can have only one parent.
    /// Attaching the stored nodes directly would throw, and would let the response share nodes with
    /// the cached document. Schema and receipts are left out, so the request digests are not echoed
    /// to clients.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1 })]
    internal static JsonObject snapshot(string channel, JsonObject doc)
    {
      var jsonObject = new JsonObject(default(JsonNodeOptions?));
      jsonObject["channel"] = global::System.Text.Json.Nodes.JsonValue.Create(channel, default(JsonNodeOptions?));
      jsonObject["revision"] = doc["revision"].DeepClone();
      jsonObject["tasks"] = doc["tasks"].DeepClone();
      return jsonObject;
    }

    /// <summary>
    /// Returns the snapshot of doc plus an error object holding code and message. SaveDocument
    /// passes the pre-save document here, so a rejected client gets the revision and tasks that are
    /// still stored and can resync from them.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1, 1, 1 })]
    internal static JsonObject reject(string channel, JsonObject doc, string code, string message)
    {
      var jsonObject = snapshot(channel, doc);
      var jsonObject2 = new JsonObject(default(JsonNodeOptions?));
      jsonObject2["code"] = global::System.Text.Json.Nodes.JsonValue.Create(code, default(JsonNodeOptions?));
      jsonObject2["message"] = global::System.Text.Json.Nodes.JsonValue.Create(message, default(JsonNodeOptions?));
      jsonObject["error"] = jsonObject2;
      return jsonObject;
    }

    /// <summary>
    /// Walks the F# list by reassigning list to its tail until it reaches the empty list, whose
    /// TailOrNull is null. Returns true on the first head that is ordinal-equal to value. Example:
    /// "password" checked against the five sensitive names matches on the fourth step.
    /// </summary>
    internal static bool ContainsValue<T>(string value, T element, FSharpList<string> list)
    {
      while (true)
      {
        if (list.TailOrNull != null)
        {
          var tail = list;
          var rest = tail.TailOrNull;
          var head = tail.HeadOrDefault;
          if (string.Equals(value, head))
          {
            return true;
          }

          var value2 = value;
          var x2 = element;
          list = rest;
          element = x2;
          value = value2;
          continue;
        }

        return false;
      }
    }

    /// <summary>
    /// Recursively reports whether any object at any depth has a key in the sensitive name list.
    /// Objects test each entry with SensitiveEntryPredicate and arrays test each element with
    /// SensitiveNodePredicate, and both call back here, so the walk descends until scalars or null
    /// return false. Example: {"a":[{"Password":1}]} is true because keys are lowercased first,
    /// while "my_password" is false since only whole keys match.
    /// </summary>
    internal static bool ContainsSecretKey(JsonNode current)
    {
      FSharpFunc<JsonNode, bool> clo12 = SensitiveNodePredicate.Instance;
      if (current is JsonObject jsonObject)
      {
        return SeqModule.Exists<KeyValuePair<string, JsonNode>>(SensitiveEntryPredicate.Instance, jsonObject);
      }

      if (current is JsonArray value)
      {
        return SeqModule.Exists<JsonNode>(clo12, value);
      }

      return false;
    }

    /// <summary>
    /// Returns true only when a non-blank token is configured and HostPrivacy.fixedTimeEqualsAscii
    /// reports it equal to the presented value. A request that sends neither header is compared
    /// against the empty string.
    /// </summary>
    internal static bool IsAuthorized(HttpContext ctx)
    {
      var environmentVariable = Environment.GetEnvironmentVariable("MELRONOR_AUTH_TOKEN");
      // An unset or blank MELRONOR_AUTH_TOKEN disables owner authorization entirely.
      if (!string.IsNullOrWhiteSpace(environmentVariable))
      {
        var text = environmentVariable;
        string item;
        // The Authorization header takes precedence over X-Melronor-Token. The "Bearer " prefix is
        // optional and case-sensitive.
        if (ctx.Request.Headers.ContainsKey("Authorization"))
        {
          var text2 = ctx.Request.Headers["Authorization"].ToString().Trim();
          // Seven is the length of "Bearer ", so only the remainder, trimmed again, is compared
          // with the configured token.
          item = (text2.StartsWith("Bearer ", StringComparison.Ordinal) ? text2.Substring(7).Trim() : text2);
        }
        else
        {
          if(ctx.Request.Headers.ContainsKey("X-Melronor-Token"))
          {
            item = ctx.Request.Headers["X-Melronor-Token"].ToString().Trim();
          }
          else
          {
            item = "";
          }
        }

        return HostPrivacy.fixedTimeEqualsAscii(text, item);
      }

      return false;
    }

    /// <summary>
    /// Returns (channel, workspace key, allowRecoveryWrite, ownerAuthorized, hasValidCookie). The
    /// channel query value is used only when it is exactly "experimental" or "stable". Any other
    /// value, including a missing one, falls back to defaultChannel, so the channel placed in the
    /// key is one of those literals or the caller's default.
    /// </summary>
    internal static Tuple<string, string, bool, bool, bool> ResolveWorkspace(string defaultChannel, HttpContext ctx, bool allowIssueCookie)
    {
      string channel = ctx.Request.Query["channel"].ToString();
      string task;
      if (string.Equals(channel, "experimental"))
      {
        task = "experimental";
      }
      else if (string.Equals(channel, "stable"))
      {
        task = "stable";
      }
      else
      {
        task = defaultChannel;
      }

      string cookie = task;
      bool ownerAuthorized = IsAuthorized(ctx);
      string text = ctx.Request.Cookies["melronor-studio-workspace"];
      // A cookie counts only if it is exactly 64 lowercase hex characters, which is the form
      // issued below. A missing cookie is null and is rejected before the regex runs.
      bool flag = (!string.Equals(text, null) ? Regex.IsMatch(text, "^[a-f0-9]{64}$") : false);
      string raw;

      // A valid cookie takes precedence over owner identity, so an owner who also carries a
      // browser cookie keeps using that cookie's workspace.
      if (flag)
      {
        raw = text;
      }
      else
      {
        if(ownerAuthorized)
        {
          // Owner identity comes from a hash of the trimmed token, prefixed with "owner-" so that
          // the raw value never matches the 64-hex cookie form. Changing the token therefore moves
          // the owner to a different workspace file.
          var authToken = Environment.GetEnvironmentVariable("MELRONOR_AUTH_TOKEN").Trim();
          raw = "owner-" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(authToken))).ToLowerInvariant();
        }
        else
        {
          if(allowIssueCookie)
          {
            // The 32 random bytes become 64 lowercase hex characters, which pass the regex above
            // on the next request. The cookie is HttpOnly, SameSite Strict and kept for 30 days,
            // and it is marked Secure only when StudioProvider.isSecureRequest says so. On this
            // request flag stays false, so a newly issued cookie does not yet allow a recovery
            // write for a non-owner.
            var raw2 = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
            ctx.Response.Cookies.Append("melronor-studio-workspace", raw2, new CookieOptions
            {
              HttpOnly = true,
              IsEssential = true,
              SameSite = SameSiteMode.Strict,
              Secure = StudioProvider.isSecureRequest(ctx),
              MaxAge = new TimeSpan?(TimeSpan.FromDays(30.0)),
              Path = "/"
            });
            raw = raw2;
          }
          else
          {
            // With no valid cookie, no owner token and no permission to issue a cookie, the
            // workspace key becomes empty. GetOrLoadStore then hands back a store that has no path
            // and is not cached.
            raw = "";
          }
        }
      }

      // Owners may always write. Anyone else may write only when strict zero exposure is not
      // enforced, mry(ctx) holds and the request carried a valid cookie.
      bool allowRecoveryWrite;
      if (ownerAuthorized)
      {
        allowRecoveryWrite = true;
      }
      else if (!HostPrivacy.isStrictZeroExposureEnforced() && mry(ctx))
      {
        allowRecoveryWrite = flag;
      }
      else
      {
        allowRecoveryWrite = false;
      }

      // The raw identity is hashed again and prefixed with the channel, so the file name never
      // contains the cookie or the token, and each channel gets its own file. Example: channel
      // "stable" with a valid cookie gives "stable-" followed by 64 hex characters, and the file
      // is that name plus ".json".
      string workspace = string.Equals(raw, "") ? "" : cookie + "-" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(raw))).ToLowerInvariant();
      return Tuple.Create<string, string, bool, bool, bool>(cookie, workspace, allowRecoveryWrite, ownerAuthorized, flag);
    }

    /// <summary>
    /// Tests one array element for ContainsSecretKey. The single shared Instance holds no state.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [Serializable]
    internal sealed class SensitiveNodePredicate : FSharpFunc<JsonNode, bool>
    {
      internal static readonly SensitiveNodePredicate Instance = new SensitiveNodePredicate();

      [DebuggerNonUserCode]
      internal SensitiveNodePredicate()
      {
      }

      public override bool Invoke(JsonNode current)
      {
        return StudioTasks.ContainsSecretKey(current);
      }
    }

    /// <summary>
    /// Tests one object entry: true when the lowercased key exactly equals one of five sensitive
    /// names, or when its value holds such a key further down. The name list is rebuilt on every
    /// call.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [Serializable]
    internal sealed class SensitiveEntryPredicate : FSharpFunc<KeyValuePair<string, JsonNode>, bool>
    {
      internal static readonly SensitiveEntryPredicate Instance = new SensitiveEntryPredicate();

      [DebuggerNonUserCode]
      internal SensitiveEntryPredicate()
      {
      }

      public override bool Invoke(KeyValuePair<string, JsonNode> p)
      {
        var tail = FSharpList<string>.Cons("api_key", FSharpList<string>.Cons("apikey", FSharpList<string>.Cons("authorization", FSharpList<string>.Cons("password", FSharpList<string>.Cons("access_token", FSharpList<string>.Empty)))));
        var text = p.Key.ToLowerInvariant();
        return StudioTasks.ContainsValue<string>(text, text, tail) || StudioTasks.ContainsSecretKey(p.Value);
      }
    }

    /// <summary>
    /// Reads key.json from folder and returns a Store. Any failure, including a missing field that
    /// throws during the schema check, is logged to stderr and becomes an empty document flagged
    /// ReadError. A missing file is not an error and yields a fresh empty document. Successful
    /// loads are cached, while a failed load evicts any cached entry so the next request reads the
    /// file again.
    /// </summary>
    internal static Store LoadStore(string folder, Dictionary<string, Store> stores, string key, Unit unitVar)
    {
      string text = Path.Combine(folder, key + ".json");
      Tuple<JsonObject, bool> tuple;
      try
      {
        if (!File.Exists(text))
        {
          tuple = Tuple.Create<JsonObject, bool>(empty(), false);
        }
        else
        {
          // Files over 4 MiB are refused before parsing, which is the same byte limit SaveDocument
          // applies when writing.
          if (new FileInfo(text).Length > 4194304L)
          {
            throw new InvalidDataException("Task store file exceeds 4 MiB limit.");
          }

          JsonObject jsonObject = JsonNode.Parse(File.ReadAllText(text, Encoding.UTF8), default(JsonNodeOptions?), default(JsonDocumentOptions)).AsObject();
          // Requires the exact schema string, a non-negative revision, at most 200 tasks and at
          // most 1000 receipts. The receipt bound matches the count SaveDocument trims to.
          if (!string.Equals(jsonObject["schema"].GetValue<string>(), "melronor-studio-tasks/1") || jsonObject["revision"].GetValue<long>() < 0L || jsonObject["tasks"].AsArray().Count > 200 || jsonObject["receipts"].AsObject().Count > 1000)
          {
            throw new InvalidDataException("Task store schema or bounds invalid.");
          }

          tuple = Tuple.Create<JsonObject, bool>(jsonObject, false);
        }
      }
      catch (Exception ex)
      {
        object obj;
        // Unwraps RuntimeWrappedException so that the logged message comes from the thrown object
        // itself.
        if (ex is RuntimeWrappedException exception)
        {
          object item = exception.WrappedException;
          obj = item;
        }
        else
        {
          obj = ex;
        }

        Exception ex2 = (Exception)obj;
        TextWriter @error = Console.Error;
        @error.WriteLine($"[StudioTasks] Failed to read task store '{text}': {ex2.Message}");
        tuple = Tuple.Create<JsonObject, bool>(empty(), true);
      }

      bool flag = tuple.Item2;
      JsonObject item2 = tuple.Item1;
      Store store = new Store(text, item2, flag);
      if (flag)
      {
        bool flag2 = stores.Remove(key);
      }
      else
      {
        // Bounds the cache by dropping every entry once 1024 are held, rather than evicting one.
        // Later requests reload their workspaces from disk.
        if (stores.Count >= 1024)
        {
          stores.Clear();
        }

        stores[key] = store;
      }

      return store;
    }

    /// <summary>
    /// An empty key returns a throwaway Store with no path that is never cached. A cached entry is
    /// reused unless it carries ReadError; in every other case the file is loaded.
    /// </summary>
    internal static Store GetOrLoadStore(string folder, Dictionary<string, Store> stores, string key)
    {
      if (string.IsNullOrEmpty(key))
      {
        return new Store("", empty(), false);
      }

      if (stores.TryGetValue(key, out var value) && !value.ReadError)
      {
        return value;
      }

      return LoadStore(folder, stores, key, null);
    }

    /// <summary>
    /// Mutates next in place: revision becomes expected+1 and receipts maps requestId to digest. On
    /// success the file is replaced, store.Document points at next, and the result is 200 with its
    /// snapshot. A limit breach returns 409 and an I/O or permission failure returns 503, both with
    /// a snapshot of current; any other exception propagates.
    /// </summary>
    internal static Tuple<int, JsonObject> SaveDocument(string folder, string channel, string requestId, long expected, string digest, Store store, JsonObject current, JsonObject next, Unit unitVar)
    {
      next["revision"] = global::System.Text.Json.Nodes.JsonValue.Create(expected + 1, default(JsonNodeOptions?));
      JsonObject jsonObject = next["receipts"].AsObject();
      jsonObject[requestId] = global::System.Text.Json.Nodes.JsonValue.Create(digest, default(JsonNodeOptions?));
      // JsonObject keeps insertion order, so Head is the oldest receipt. With 1000 stored, a new
      // id makes 1001 and the first one is dropped, bringing the count back to 1000. Re-sending a
      // known requestId overwrites its value and leaves the count unchanged.
      if (jsonObject.Count > 1000)
      {
        JsonObject jsonObject2 = jsonObject;
        KeyValuePair<string, JsonNode> keyValuePair = SeqModule.Head<KeyValuePair<string, JsonNode>>(jsonObject);
        bool flag = jsonObject2.Remove(keyValuePair.Key);
      }

      try
      {
        string text = next.ToJsonString(null) + "\n";
        int byteCount = Encoding.UTF8.GetByteCount(text);
        // The serialized text, including its trailing newline, may be at most 4 MiB as UTF-8
        // bytes. The bare InvalidDataException here is turned into the 409 response below.
        if (byteCount > 4194304)
        {
          throw new InvalidDataException();
        }

        // The folder quota is checked only when this workspace's file does not exist yet, so it
        // limits the creation of new workspaces. Creation is refused when 64 or more .json files
        // exist, or when their total size plus the new file exceeds 32 MiB. Example: 33,000,000
        // existing bytes plus a 600,000-byte document is 33,600,000, which is above 33,554,432, so
        // the save is refused.
        if (!File.Exists(store.Path) && Directory.Exists(folder))
        {
          string[] array = Directory.GetFiles(folder, "*.json");
          if (array == null)
          {
            throw new ArgumentNullException("array");
          }

          long num = 0L;
          for (int i = 0; i < array.Length; i++)
          {
            long num2 = num;
            string path = array[i];
            num = checked(num2 + new FileInfo(path).Length);
          }

          long num3 = num;
          if (array.Length >= 64 || num3 + (long)byteCount > 33554432L)
          {
            throw new InvalidDataException();
          }
        }

        Directory.CreateDirectory(folder);
        // The document is written to a .tmp sibling and then moved over the target with overwrite,
        // so a failed write leaves the existing file untouched. The .tmp name does not match
        // *.json and is not counted by the quota. store.Document changes only after the move
        // succeeds.
        string path2 = store.Path + ".tmp";
        File.WriteAllText(path2, text, new UTF8Encoding(false));
        File.Move(path2, store.Path, true);
        store.Document = next;
        return Tuple.Create<int, JsonObject>(200, snapshot(channel, next));
      }
      catch (Exception ex)
      {
        object obj;
        if (ex is RuntimeWrappedException exception)
        {
          object item = exception.WrappedException;
          obj = item;
        }
        else
        {
          obj = ex;
        }

        Exception ex2 = (Exception)obj;
        if (ex2 is InvalidDataException)
        {
          return Tuple.Create<int, JsonObject>(409, reject(channel, current, "STUDIO_TASK_LIMIT", "보관할 작업의 총 크기를 초과했습니다. 현재 초안을 브라우저에 유지합니다."));
        }

        // Only quota failures and I/O-style failures become responses. Anything else is rethrown
        // with its original stack.
        if (!(ex2 is IOException) && !(ex2 is UnauthorizedAccessException))
        {
          throw;
        }

        return Tuple.Create<int, JsonObject>(503, reject(channel, current, "STUDIO_STORE_UNAVAILABLE", "작업을 서버에 저장하지 못했습니다. 현재 화면의 초안은 유지됩니다."));
      }
    }

    /// <summary>
    /// Builds the workspace path as root/melronor-studio/workspaces, trimming a configured
    /// directory and making it absolute first. Both handlers receive the same folder, gate object
    /// and stores dictionary, so GET and POST share one cache per app.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1, 1 })]
    public static void mapRoutes(WebApplication app, string repoRoot, string defaultChannel)
    {
      string configured = Environment.GetEnvironmentVariable("MELRONOR_WORKSPACE_DIR");
      string root;
      // Without MELRONOR_WORKSPACE_DIR, workspaces live under the repo's obj folder.
      if (string.IsNullOrWhiteSpace(configured))
      {
        root = Path.Combine(repoRoot, "obj");
      }
      else
      {
        root = Path.GetFullPath(configured.Trim());
      }

      string folder = Path.Combine(root, "melronor-studio", "workspaces");
      object gate = new object();
      Dictionary<string, Store> stores = new Dictionary<string, Store>();
      app.MapGet("/api/studio/tasks", (Delegate)new Func<HttpContext, Task>(new GetTasksClosure(defaultChannel, folder, gate, stores).Invoke));
      app.MapPost("/api/studio/tasks", (Delegate)new Func<HttpContext, Task>(new PostTasksClosure(defaultChannel, folder, gate, stores).Invoke));
    }

    /// <summary>
    /// Cache entry for one workspace: the file path, the current document and whether the last read
    /// failed. The document is the only mutable field and is replaced after a successful save.
    /// Equality and hashing cover all three fields, and the document is compared through the
    /// supplied generic comparer.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.RecordType | Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    [Serializable]
    internal sealed class Store : IEquatable<Store>, IStructuralEquatable
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string FilePath;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal JsonObject JsonDocument;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool ReadFailed;

      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      internal string Path
      {
        [DebuggerNonUserCode]
        get { return this.FilePath; }
      }

      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      internal JsonObject Document
      {
        [DebuggerNonUserCode]
        get { return this.JsonDocument; }
        [DebuggerNonUserCode]
        set { this.JsonDocument = value; }
      }

      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      internal bool ReadError
      {
        [DebuggerNonUserCode]
        get { return this.ReadFailed; }
      }

      [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.StudioTasks.Store))]
      internal Store(string path, JsonObject document, bool readError)
      {
        FilePath = path;
        JsonDocument = document;
        ReadFailed = readError;
      }

      public override string ToString()
      {
        // Formats the record with %+A, which prints its fields by name.
        string text = ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Store, string>>(new PrintfFormat<FSharpFunc<Store, string>, Unit, string, string, Store>("%+A")).Invoke(this);
        return text;
      }

      public int GetHashCode(IEqualityComparer comp)
      {
        int hash = 0;
        hash = -1640531527 + ((ReadFailed ? 1 : 0) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<JsonObject>(comp, JsonDocument) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((FilePath == null ? 0 : FilePath.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        return hash;
      }

      public sealed override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      internal bool Equals(Store obj, IEqualityComparer comp)
      {
        return (obj != null) && string.Equals(FilePath, obj.FilePath) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<JsonObject>(comp, JsonDocument, obj.JsonDocument) && (ReadFailed == obj.ReadFailed);
      }

      public bool Equals(object obj, IEqualityComparer comp)
      {
        Store store = this;
        return !(obj is Store obj2) ? false : store.Equals(obj2, comp);
      }

      public bool Equals(Store obj)
      {
        return (obj != null) && string.Equals(FilePath, obj.FilePath) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<JsonObject>(JsonDocument, obj.JsonDocument) && (ReadFailed == obj.ReadFailed);
      }

      public sealed override bool Equals(object obj)
      {
        return !(obj is Store obj2) ? false : Equals(obj2);
      }
    }

    [Serializable]
    internal sealed partial class GetTasksClosure
    {
      /// <summary>
      /// Captured state for the GET handler. The gate and stores instances are the same objects
      /// held by PostTasksClosure.
      /// </summary>
      public string defaultChannel;

      public string folder;

      public object gate;

      public Dictionary<string, Store> stores;

      public GetTasksClosure(string defaultChannel, string folder, object gate, Dictionary<string, Store> stores)
      {
        this.defaultChannel = defaultChannel;
        this.folder = folder;
        this.gate = gate;
        this.stores = stores;
      }
    }

    /// <summary>
    /// Matches a task node whose "id" string equals the captured id under ordinal comparison.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [Serializable]
    internal sealed class IdMatchPredicate : FSharpFunc<JsonNode, bool>
    {
      public string id;

      [DebuggerNonUserCode]
      internal IdMatchPredicate(string id)
      {
        this.id = id;
      }

      public override bool Invoke(JsonNode item)
      {
        return string.Equals(item["id"].GetValue<string>(), id);
      }
    }

    [Serializable]
    internal sealed partial class PostTasksClosure
    {
      /// <summary>
      /// Captured state for the POST handler: the folder path, gate and cache created once in
      /// mapRoutes and shared with GetTasksClosure.
      /// </summary>
      public string defaultChannel;

      public string folder;

      public object gate;

      public Dictionary<string, Store> stores;

      public PostTasksClosure(string defaultChannel, string folder, object gate, Dictionary<string, Store> stores)
      {
        this.defaultChannel = defaultChannel;
        this.folder = folder;
        this.gate = gate;
        this.stores = stores;
      }
    }
  }
}
