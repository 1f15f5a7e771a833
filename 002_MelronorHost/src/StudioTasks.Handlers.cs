using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;

namespace Melronor.Host
{
  public static partial class StudioTasks
  {
    // A cookie-holding caller that is not the owner may write its own list only from the direct
    // loopback peer (no forwarding headers).
    internal static bool mry(HttpContext ctx) => HostProduction.isDirectLoopback(ctx);

    internal static Task WriteJson(HttpContext ctx, int status, JsonObject body)
    {
      ctx.Response.StatusCode = status;
      ctx.Response.ContentType = "application/json; charset=utf-8";
      ctx.Response.Headers["Cache-Control"] = "no-store";
      return ctx.Response.WriteAsync(body.ToJsonString());
    }

    internal sealed partial class GetTasksClosure
    {
      /// <summary>
      /// GET: the workspace's task list and revision; a first visit is issued a workspace cookie.
      /// A store that could not be read answers 503 with the empty list.
      /// </summary>
      internal Task Invoke(HttpContext ctx)
      {
        var ws = ResolveWorkspace(defaultChannel, ctx, true);
        Store store;
        lock (gate)
        {
          store = GetOrLoadStore(folder, stores, ws.Item2);
        }
        if (store.ReadError)
        {
          return WriteJson(ctx, 503, reject(ws.Item1, store.Document, "STUDIO_STORE_UNAVAILABLE", "작업 목록을 읽지 못했습니다."));
        }
        return WriteJson(ctx, 200, snapshot(ws.Item1, store.Document));
      }
    }

    internal sealed partial class PostTasksClosure
    {
      /// <summary>
      /// POST {requestId, expectedRevision, tasks}: replaces the task list when expectedRevision is
      /// the stored revision. A requestId already applied with the same body answers the current
      /// list again; with another body it is a conflict.
      /// </summary>
      internal async Task Invoke(HttpContext ctx)
      {
        var ws = ResolveWorkspace(defaultChannel, ctx, false);
        string channel = ws.Item1;
        Store store;
        lock (gate)
        {
          store = GetOrLoadStore(folder, stores, ws.Item2);
        }
        JsonObject current = store.Document;
        if (string.IsNullOrEmpty(ws.Item2) || !ws.Item3)
        {
          await WriteJson(ctx, 403, reject(channel, current, "STUDIO_TASK_FORBIDDEN", "이 작업 공간에 저장할 권한이 없습니다."));
          return;
        }
        string body;
        using (var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8))
        {
          body = await reader.ReadToEndAsync();
        }
        JsonObject request;
        JsonArray tasks;
        string requestId;
        long expected;
        try
        {
          request = JsonNode.Parse(body).AsObject();
          requestId = request["requestId"].GetValue<string>().Trim();
          expected = request["expectedRevision"].GetValue<long>();
          tasks = request["tasks"].AsArray();
          // Every task is an object with a string id that no other task carries.
          foreach (JsonNode task in tasks)
          {
            string id = task["id"].GetValue<string>();
            if (SeqModule.Length(SeqModule.Filter(new IdMatchPredicate(id), tasks)) != 1)
            {
              throw new InvalidDataException();
            }
          }
        }
        catch (Exception)
        {
          await WriteJson(ctx, 400, reject(channel, current, "STUDIO_TASK_INVALID", "작업 요청 형식이 올바르지 않습니다."));
          return;
        }
        if (requestId.Length == 0 || requestId.Length > 128 || tasks.Count > 200 || ContainsSecretKey(tasks))
        {
          await WriteJson(ctx, 422, reject(channel, current, "STUDIO_TASK_INVALID", "작업 요청 형식이 올바르지 않습니다."));
          return;
        }
        string digest = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(tasks.ToJsonString()))).ToLowerInvariant();
        Tuple<int, JsonObject> result;
        lock (gate)
        {
          current = store.Document;
          JsonObject receipts = current["receipts"].AsObject();
          if (receipts.ContainsKey(requestId))
          {
            result = string.Equals(receipts[requestId].GetValue<string>(), digest)
              ? Tuple.Create(200, snapshot(channel, current))
              : Tuple.Create(409, reject(channel, current, "STUDIO_TASK_REQUEST_REUSED", "같은 요청 ID가 다른 내용으로 이미 사용되었습니다."));
          }
          else if (current["revision"].GetValue<long>() != expected)
          {
            result = Tuple.Create(409, reject(channel, current, "STUDIO_TASK_REVISION_CONFLICT", "다른 곳에서 작업 목록이 바뀌었습니다. 최신 목록을 다시 불러오세요."));
          }
          else
          {
            JsonObject next = current.DeepClone().AsObject();
            next["tasks"] = tasks.DeepClone();
            result = SaveDocument(folder, channel, requestId, expected, digest, store, current, next, null);
          }
        }
        await WriteJson(ctx, result.Item1, result.Item2);
      }
    }
  }
}
