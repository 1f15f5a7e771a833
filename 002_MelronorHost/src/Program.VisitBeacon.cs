/*
 * Turns MCP initialize and tools/call traffic from outside callers into small JSON events and
 * posts them to a statistics endpoint in the background. record takes each RPC request and its
 * response and filters them by method, Origin, probe tool names and public client address.
 * RecordVisit then builds an event and offers it to a bounded channel. start launches a
 * BeaconSenderContext task that drains the channel and sends each event with a bearer token over a
 * shared HttpClient. The clients map links the name and version from an initialize call to later
 * calls from the same address and user agent.
 */
namespace Melronor.Host
{
  using System;
  using System.Collections.Concurrent;
  using System.Linq;
  using System.Net;
  using System.Net.Http;
  using System.Net.Http.Headers;
  using System.Net.Sockets;
  using System.Text.Json;
  using System.Text.Json.Nodes;
  using System.Threading;
  using System.Threading.Channels;
  using System.Threading.Tasks;
  using Microsoft.AspNetCore.Builder;
  using Microsoft.AspNetCore.Http;
  using Microsoft.AspNetCore.HttpOverrides;
  using Microsoft.AspNetCore.ResponseCompression;
  using Microsoft.AspNetCore.Server.Kestrel.Core;
  using Microsoft.Extensions.DependencyInjection;
  using Microsoft.Extensions.Hosting;
  using Microsoft.Extensions.Logging;
  using Microsoft.FSharp.Core;
  using Melronor.Rt;

  /// <summary>
  /// Host-side visit beacon path.
  /// MCP initialize and tools/call traffic is queued in a bounded channel
  /// and sent to the statistics endpoint by a background worker.
  /// </summary>
  public static partial class HostVisitBeacon
  {
    internal static readonly string EnvToken = Environment.GetEnvironmentVariable("MELRONOR_VISIT_TOKEN");

    /// <summary>
    /// A missing variable becomes empty and whitespace is trimmed, so tracking stays off unless the
    /// variable holds non-whitespace text.
    /// </summary>
    internal static readonly string token = EnvToken == null ? "" : EnvToken.Trim();

    internal static readonly string EnvEndpoint = Environment.GetEnvironmentVariable("MELRONOR_VISIT_ENDPOINT");

    /// <summary>
    /// A missing or blank variable falls back to the built-in default endpoint.
    /// </summary>
    internal static readonly string endpoint =
      string.IsNullOrWhiteSpace(EnvEndpoint)
        ? "https://stats-receiver.example/HelpDS/stat/mcp.php"
        : EnvEndpoint.Trim();

    public static bool enabled { get; } = !string.Equals(token, "");

    /// <summary>
    /// The queue holds at most 2000 events. When it is full, DropWrite discards the new event
    /// instead of making the request thread wait. SingleReader matches the one sender task.
    /// </summary>
    internal static BoundedChannelOptions QueueOptions = new BoundedChannelOptions(2000)
    {
      FullMode = BoundedChannelFullMode.DropWrite,
      SingleReader = true
    };

    internal static readonly Channel<JsonObject> queue = Channel.CreateBounded<JsonObject>(QueueOptions);

    // (clientName, clientVersion) from the initialize handshake
    internal static readonly ConcurrentDictionary<string, (string, string)> clients =
      new ConcurrentDictionary<string, (string, string)>();

    /// <summary>
    /// A single client is created on first send and reused. The 10-second timeout caps how long one
    /// stalled post can hold up the queue.
    /// </summary>
    internal static readonly Lazy<HttpClient> SharedHttpClient = new Lazy<HttpClient>(() =>
    {
      var c = new HttpClient();
      c.Timeout = TimeSpan.FromSeconds(10.0);
      return c;
    });

    /// <summary>
    /// Each control character becomes a space, the result is trimmed, then cut to n characters, and
    /// null gives "". Example with n=2: "abc\n" becomes "abc " then "abc" then "ab".
    /// </summary>
    internal static string SanitizeAndTruncate(int n, string s)
    {
      if (s == null) return "";
      var t = new string(s.ToCharArray().Select(c => char.IsControl(c) ? ' ' : c).ToArray()).Trim();
      return t.Length > n ? t.Substring(0, n) : t;
    }

    /// <summary>
    /// Returns "" for a null object, a missing key, a nested object or array, or a non-string value
    /// such as the number 5.
    /// </summary>
    internal static string GetJsonString(JsonObject o, string key)
    {
      if (o == null) return "";
      if (o[key] is JsonValue v)
      {
        if (v.TryGetValue<string>(out var x)) return x;
        return "";
      }
      return "";
    }

    internal static JsonObject GetJsonObject(JsonObject o, string key)
    {
      if (o == null) return null;
      if (o[key] is JsonObject x) return x;
      return null;
    }

    internal static bool IsPublicAddress(IPAddress address)
    {
      if (address.AddressFamily == AddressFamily.InterNetwork)
      {
        var bytes = address.GetAddressBytes();
        int first = bytes[0];
        int second = bytes[1];
        return first != 0
          && first != 10
          && first != 127
          && !(first == 100 && second >= 64 && second < 128)
          && !(first == 169 && second == 254)
          && !(first == 172 && second >= 16 && second < 32)
          && !(first == 192 && second == 168);
      }
      else
      {
        return !address.IsIPv6LinkLocal
          && !address.IsIPv6SiteLocal
          && !address.IsIPv6UniqueLocal;
      }
    }

    // IPv4-mapped IPv6 peers are compared as IPv4; null stays null.
    internal static IPAddress normalize(IPAddress ip) =>
      ip == null ? null : (ip.IsIPv4MappedToIPv6 ? ip.MapToIPv4() : ip);

    /// <summary>
    /// Returns null, meaning no visit is recorded, when there is no address or it is not public.
    /// X-Real-IP is read only when the direct peer is loopback. An unparsable header falls back to
    /// the direct address.
    /// </summary>
    internal static FSharpOption<string> clientIp(HttpContext ctx)
    {
      var direct = normalize(ctx.Connection.RemoteIpAddress);
      IPAddress eff;
      if (direct != null && IPAddress.IsLoopback(direct))
      {
        if (IPAddress.TryParse(ctx.Request.Headers["X-Real-IP"].ToString().Trim(), out var parsedForwarded))
          eff = normalize(parsedForwarded);
        else
          eff = direct;
      }
      else
      {
        eff = direct;
      }

      if (eff == null || !IsPublicAddress(eff)) return null;
      return FSharpOption<string>.Some(eff.ToString());
    }

    /// <summary>
    /// Only an absolute Origin whose host is the product site or one of its subdomains counts. A
    /// missing or relative Origin is treated as external traffic.
    /// </summary>
    internal static bool fromOwnPage(HttpContext ctx)
    {
      var origin = ctx.Request.Headers["Origin"].ToString();
      if (Uri.TryCreate(origin, UriKind.Absolute, out var u))
      {
        return string.Equals(u.Host, "product-site.example") ||
          u.Host.EndsWith(".product-site.example", StringComparison.OrdinalIgnoreCase);
      }
      return false;
    }

    /// <summary>
    /// Returns 1 for success and 0 for failure. A null response or one without a result object
    /// counts as success. A non-null JSON-RPC error, or result.isError set to true, counts as
    /// failure.
    /// </summary>
    internal static int outcome(JsonObject resp)
    {
      if (resp == null) return 1;
      if (resp.ContainsKey("error") && resp["error"] != null) return 0;
      var result = GetJsonObject(resp, "result");
      if (result == null) return 1;
      if (result["isError"] is JsonValue x)
      {
        if (x.TryGetValue<bool>(out var isError) && isError) return 0;
        return 1;
      }
      return 1;
    }

    internal static bool isSyntheticProbeToolName(string toolName)
    {
      // Known operations and names with the product's own prefixes are never treated as probes.
      // The later checks run on the trimmed, lowercased name.
      if (string.IsNullOrWhiteSpace(toolName) || HostMcpSpecs.isKnownOperation(toolName)) return false;
      var lower = toolName.Trim().ToLowerInvariant();
      if (lower.StartsWith("melronor.", StringComparison.Ordinal) ||
          lower.StartsWith("docs_", StringComparison.Ordinal) ||
          lower.StartsWith("lib3d.", StringComparison.Ordinal))
        return false;
      // Cleanup probes are intentional sentinel names used by smoke / compat
      // checks, not real logged-product identities.
      if (lower.Length >= 6 && lower.StartsWith("__", StringComparison.Ordinal) && lower.EndsWith("__", StringComparison.Ordinal))
        return true;
      // Besides double-underscore sentinels such as "__ab__", names containing any spelling of
      // "nonexistent" or "does not exist" count as probes.
      return lower.Contains("nonexistent")
        || lower.Contains("non_existent")
        || lower.Contains("non-existent")
        || lower.Contains("does_not_exist")
        || lower.Contains("does-not-exist");
    }

    /// <summary>
    /// True for a top-level error whose integer code is JSON-RPC method-not-found (-32601) or
    /// invalid-params (-32602). It is also true for a result whose structuredContent.error.code is
    /// the host's unknown-operation code. A non-integer code gives false.
    /// </summary>
    internal static bool isExpectedUnknownToolRejection(JsonObject resp)
    {
      if (resp == null) return false;
      var err = GetJsonObject(resp, "error");
      if (err == null)
      {
        var result = GetJsonObject(resp, "result");
        if (result == null) return false;
        var structured = GetJsonObject(result, "structuredContent");
        var structuredErr = GetJsonObject(structured, "error");
        return string.Equals(GetJsonString(structuredErr, "code"), "HOST-E404_UNKNOWN_OPERATION");
      }
      if (err["code"] is JsonValue v)
      {
        if (v.TryGetValue<int>(out var code)) return code == -32602 || code == -32601;
        return false;
      }
      return false;
    }

    // A probe is a sentinel tool name that the host rejected as unknown.
    internal static bool isSyntheticNegativeToolProbe(string toolName, JsonObject resp) =>
      isSyntheticProbeToolName(toolName) && isExpectedUnknownToolRejection(resp);

    internal static void RecordVisit(HttpContext ctx, string channel, JsonObject resp,
                                     string methodName, JsonObject parameters,
                                     string rawToolName, FSharpOption<string> ip)
    {
      // Callers pass only a Some address, so Value is present here.
      var v = ip.Value;
      var ua = SanitizeAndTruncate(300, ctx.Request.Headers.UserAgent.ToString());
      // Identity is keyed by address plus the truncated user agent, so two clients behind one
      // address with the same agent share an entry.
      var key = v + "|" + ua;
      (string, string) identity;
      if (string.Equals(methodName, "initialize"))
      {
        var clientInfo = GetJsonObject(parameters, "clientInfo");
        identity = (SanitizeAndTruncate(80, GetJsonString(clientInfo, "name")),
                    SanitizeAndTruncate(40, GetJsonString(clientInfo, "version")));
        // The map is emptied whole once it passes 5000 entries. Clients seen before that report
        // empty names until they send initialize again.
        if (clients.Count > 5000)
          clients.Clear();
        clients[key] = identity;
      }
      else
      {
        // Calls from a key never seen in an initialize report empty name and version.
        if (!clients.TryGetValue(key, out identity))
          identity = ("", "");
      }

      var (clientName, clientVersion) = identity;
      var ev = new JsonObject();
      // Timestamp in Unix seconds (UTC).
      ev["t"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
      ev["ip"] = v;
      ev["ua"] = ua;
      ev["ch"] = SanitizeAndTruncate(20, channel);
      ev["m"] = methodName;
      // The tool name is filled only for tools/call and is empty for initialize.
      ev["tool"] = string.Equals(methodName, "tools/call") ? SanitizeAndTruncate(80, rawToolName) : "";
      ev["cn"] = clientName;
      ev["cv"] = clientVersion;
      ev["ok"] = outcome(resp);
      // The write result is ignored, so an event dropped by a full queue is lost silently.
      queue.Writer.TryWrite(ev); // best effort
    }

    /// Validation + enqueue driver for initialize and tools/call traffic.
    /// Synthetic probes (nonexistent op names) are intentionally ignored.
    public static void @record(HttpContext ctx, string channel, JsonObject rpc, JsonObject resp)
    {
      if (enabled)
      {
        // Every exception is swallowed, so recording cannot change or fail the RPC handling around
        // it.
        try
        {
          var methodName = GetJsonString(rpc, "method");
          if ((string.Equals(methodName, "initialize") || string.Equals(methodName, "tools/call"))
              && !fromOwnPage(ctx))
          {
            var parameters = GetJsonObject(rpc, "params");
            var rawToolName = string.Equals(methodName, "tools/call") ? GetJsonString(parameters, "name") : "";

            // Probe calls are dropped before any address lookup or identity update.
            if (string.Equals(methodName, "tools/call") && isSyntheticNegativeToolProbe(rawToolName, resp))
              return;

            var ip = clientIp(ctx);
            if (ip != null)
              RecordVisit(ctx, channel, resp, methodName, parameters, rawToolName, ip);
          }
        }
        catch (Exception)
        {
        }
      }
    }

    /// Background-worker start: one background task; no blocking caller flow.
    public static void start(CancellationToken stopping)
    {
      if (enabled)
      {
        // The task is started and not awaited, so start returns at once. It ends when stopping is
        // cancelled.
        Task.Run(new Func<Task>(new BeaconSenderContext(stopping).Invoke));
      }
    }

    internal sealed partial class BeaconSenderContext
    {
      public CancellationToken stopping;

      public BeaconSenderContext(CancellationToken stopping)
      {
        this.stopping = stopping;
      }

      /// Drains the queue one event at a time and posts each as JSON to the statistics endpoint;
      /// a failed send drops that event.
      internal async Task Invoke()
      {
        try
        {
          // Cancelling stopping makes ReadAllAsync throw OperationCanceledException, which the
          // outer catch absorbs to end the loop quietly.
          await foreach (var ev in queue.Reader.ReadAllAsync(stopping))
          {
            try
            {
              using var req = new HttpRequestMessage(HttpMethod.Post, endpoint);
              req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
              req.Content = new StringContent(ev.ToJsonString(), System.Text.Encoding.UTF8, "application/json");
              // The response is disposed unread and its status is not checked, so a non-success
              // reply is dropped just like a network error.
              using var resp = await SharedHttpClient.Value.SendAsync(req, stopping);
            }
            catch (Exception) when (!stopping.IsCancellationRequested)
            {
            }
          }
        }
        catch (OperationCanceledException)
        {
        }
      }
    }
  }
}
