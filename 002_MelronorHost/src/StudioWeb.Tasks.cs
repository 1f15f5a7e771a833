using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Entry = System.Tuple<string, System.Text.Json.Nodes.JsonNode>;
using JsonResultCode = Microsoft.FSharp.Core.CompilerServices.ResumableCode<Microsoft.FSharp.Control.TaskStateMachineData<System.Text.Json.Nodes.JsonObject>, System.Text.Json.Nodes.JsonObject>;
using UnitCode = Microsoft.FSharp.Core.CompilerServices.ResumableCode<Microsoft.FSharp.Control.TaskStateMachineData<System.Text.Json.Nodes.JsonObject>, Microsoft.FSharp.Core.Unit>;
using JsonStateMachine = Microsoft.FSharp.Core.CompilerServices.ResumableStateMachine<Microsoft.FSharp.Control.TaskStateMachineData<System.Text.Json.Nodes.JsonObject>>;
using ProxyCode = Microsoft.FSharp.Core.CompilerServices.ResumableCode<Microsoft.FSharp.Control.TaskStateMachineData<Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.Unit>;
using ProxyStateMachine = Microsoft.FSharp.Core.CompilerServices.ResumableStateMachine<Microsoft.FSharp.Control.TaskStateMachineData<Microsoft.FSharp.Core.Unit>>;

namespace Melronor.Host;

public static partial class StudioWeb
{
    /// <summary>The wiki page Markdown for the language, falling back to the Korean page (the language actually used is dropped).</summary>
    public static FSharpOption<string> resolveWikiMarkdownForRepoWithLang(string repoRoot, string rawLang, string slug)
    {
        FSharpOption<Tuple<string, string>> resolved = resolveWikiMarkdownWithActualLangForRepo(repoRoot, rawLang, slug);
        return resolved == null ? null : FSharpOption<string>.Some(resolved.Value.Item2);
    }

    /// <summary>
    /// One request to the loopback 3D engine: the payload is POSTed as JSON to api/{route} under the
    /// engine root and the JSON object it answers is returned. A non-success status throws with the
    /// engine's body; an engine that is not configured throws before any request.
    /// </summary>
    internal static async Task<JsonObject> CallEngine(FSharpOption<Uri> engineEndpoint, HttpClient client, string route, JsonObject payload, CancellationToken token)
    {
        if (engineEndpoint == null)
            throw new InvalidOperationException("The 3D engine is not configured (MELRONOR_3D_ENGINE_URL).");
        using var request = new HttpRequestMessage(HttpMethod.Post, new Uri(engineEndpoint.Value, "api/" + route));
        request.Content = new StringContent(payload.ToJsonString(), Encoding.UTF8, "application/json");
        using HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token);
        if (!response.IsSuccessStatusCode)
        {
            string body = await response.Content.ReadAsStringAsync(token);
            throw new HttpRequestException("3D engine " + route + " answered " + (int)response.StatusCode + ": " + body, null, response.StatusCode);
        }
        await using Stream stream = await response.Content.ReadAsStreamAsync(token);
        JsonNode answer = await JsonNode.ParseAsync(stream, cancellationToken: token);
        return answer.AsObject();
    }

    /// <summary>
    /// Binds a task inside a dynamic task state machine: a finished task goes straight on to the
    /// continuation; a pending one suspends the machine and resumes it with the task's result.
    /// </summary>
    internal static bool BindTaskDynamic<TOverall, TResult1, TResult2>(ref ResumableStateMachine<TaskStateMachineData<TOverall>> sm, Task<TResult1> task, FSharpFunc<TResult1, ResumableCode<TaskStateMachineData<TOverall>, TResult2>> continuation)
    {
        TaskAwaiter<TResult1> awaiter = task.GetAwaiter();
        ResumptionFunc<TaskStateMachineData<TOverall>> cont = (ref ResumableStateMachine<TaskStateMachineData<TOverall>> sm2) => continuation.Invoke(awaiter.GetResult()).Invoke(ref sm2);
        if (awaiter.IsCompleted)
            return cont.Invoke(ref sm);
        sm.ResumptionDynamicInfo.ResumptionData = awaiter;
        sm.ResumptionDynamicInfo.ResumptionFunc = cont;
        return false;
    }

    /// <summary>
    /// The plan's operations (objects) go to the engine; entries that are no object, and the
    /// plan's own unresolved list, are reported as unresolved; pins and warnings are carried over.
    /// </summary>
    internal static void CollectPlanOperations(JsonNode plan, JsonArray operations, JsonArray pins, JsonArray unresolved, JsonArray warnings)
    {
        if (plan is not JsonObject p)
            return;
        if (p["operations"] is JsonArray ops)
        {
            foreach (JsonNode op in ops)
            {
                if (op is JsonObject)
                    operations.Add(op.DeepClone());
                else
                    unresolved.Add(op?.DeepClone());
            }
        }
        if (p["unresolved"] is JsonArray open)
            foreach (JsonNode item in open) unresolved.Add(item?.DeepClone());
        if (p["pins"] is JsonArray pinned)
            foreach (JsonNode item in pinned) pins.Add(item?.DeepClone());
        if (p["warnings"] is JsonArray warned)
            foreach (JsonNode item in warned) warnings.Add(item?.DeepClone());
    }

    /// <summary>Question cards: objects are copied; a plain non-blank string becomes {"prompt": text}.</summary>
    internal static void AppendQuestions(JsonArray questions, JsonArray items, Unit unitVar)
    {
        foreach (JsonNode item in items)
        {
            if (item is JsonObject card)
                questions.Add(card.DeepClone());
            else if (item is JsonValue v && v.TryGetValue<string>(out string text) && !string.IsNullOrWhiteSpace(text))
                questions.Add(obj(ListModule.OfArray(new[] { Tuple.Create("prompt", str(text.Trim())) })));
        }
    }

    /// <summary>The image-based generation guide (photo/drawing, observation sheet melronor-intake/1, then ds2 v2 source).</summary>
    internal static class ParametricNormalizationGuidance
    {
        internal const string sourcePath = "docs/07_이미지_기반_DSL_생성지침.md";
    }

    /// <summary>A display item or provider entry is an object whose release_version, when given, is no blank text.</summary>
    [Serializable]
    internal sealed class ReleaseManifestFilter : FSharpFunc<JsonNode, bool>
    {
        internal static readonly ReleaseManifestFilter Instance = new ReleaseManifestFilter();

        public override bool Invoke(JsonNode item) => item is JsonObject io && HasNonBlankField(io, "release_version");
    }

    // ---- adopt-plan steps (layout fetch, preview clone, apply) ----

    internal sealed partial class LayoutResultContinuation
    {
        /// <summary>An engine error on the layout read ends the request with that answer; otherwise the preview clone is built.</summary>
        public override JsonResultCode Invoke(JsonObject layout)
        {
            if (layout.ContainsKey("error"))
                return new JsonResultCode(new ResultStep(layout).Invoke);
            FSharpFunc<Unit, JsonResultCode> preview = new PreviewIdStep(engineEndpoint, client, baseline, requestId, token, operations, pins, unresolved, warnings, project, workspace);
            return new JsonResultCode(new GeneratorRunner(preview).Invoke);
        }
    }

    internal sealed partial class ApplyCloneStep
    {
        public FSharpOption<Uri> engineEndpoint;
        public HttpClient client;
        public JsonObject baseline;
        public CancellationToken token;
        public JsonArray operations;
        public JsonArray pins;
        public JsonArray unresolved;
        public JsonArray warnings;
        public string project;
        public string workspace;
        public string digest;
        public string previewId;
        public JsonArray clone;

        internal ApplyCloneStep(FSharpOption<Uri> engineEndpoint, HttpClient client, JsonObject baseline, CancellationToken token, JsonArray operations, JsonArray pins, JsonArray unresolved, JsonArray warnings, string project, string workspace, string digest, string previewId, JsonArray clone)
        {
            this.engineEndpoint = engineEndpoint;
            this.client = client;
            this.baseline = baseline;
            this.token = token;
            this.operations = operations;
            this.pins = pins;
            this.unresolved = unresolved;
            this.warnings = warnings;
            this.project = project;
            this.workspace = workspace;
            this.digest = digest;
            this.previewId = previewId;
            this.clone = clone;
        }
    }

    /// <summary>
    /// After the clone: an engine error ends the request with that answer; otherwise the requested
    /// operations are applied to the preview workspace at the revision the clone produced.
    /// </summary>
    [Serializable]
    internal sealed class ApplyResultContinuation : FSharpFunc<JsonObject, JsonResultCode>
    {
        public FSharpOption<Uri> engineEndpoint;
        public HttpClient client;
        public JsonObject baseline;
        public CancellationToken token;
        public JsonArray operations;
        public JsonArray pins;
        public JsonArray unresolved;
        public JsonArray warnings;
        public string project;
        public string workspace;
        public string digest;
        public string previewId;

        internal ApplyResultContinuation(FSharpOption<Uri> engineEndpoint, HttpClient client, JsonObject baseline, CancellationToken token, JsonArray operations, JsonArray pins, JsonArray unresolved, JsonArray warnings, string project, string workspace, string digest, string previewId)
        {
            this.engineEndpoint = engineEndpoint;
            this.client = client;
            this.baseline = baseline;
            this.token = token;
            this.operations = operations;
            this.pins = pins;
            this.unresolved = unresolved;
            this.warnings = warnings;
            this.project = project;
            this.workspace = workspace;
            this.digest = digest;
            this.previewId = previewId;
        }

        public override JsonResultCode Invoke(JsonObject applied)
        {
            if (applied.ContainsKey("error"))
                return new JsonResultCode(new ResultStep(applied).Invoke);
            Task<JsonObject> adopted = CallEngine(engineEndpoint, client, "layout", obj(
                FSharpList<Entry>.Cons(new Entry("action", JsonValue.Create("apply")),
                FSharpList<Entry>.Cons(new Entry("projectId", JsonValue.Create(project)),
                FSharpList<Entry>.Cons(new Entry("workspaceId", JsonValue.Create(previewId)),
                FSharpList<Entry>.Cons(new Entry("expectedRevision", applied["revision"]?.DeepClone()),
                FSharpList<Entry>.Cons(new Entry("requestId", JsonValue.Create("studio-plan-" + digest)),
                FSharpList<Entry>.Cons(new Entry("operations", operations.DeepClone()),
                FSharpList<Entry>.Empty))))))), token);
            FSharpFunc<JsonObject, JsonResultCode> continuation = new AdoptRequestContinuation(baseline, operations, pins, unresolved, warnings, project, workspace, digest, previewId, applied);
            return new JsonResultCode(new TaskBindStep(adopted, continuation).Invoke);
        }
    }

    internal sealed partial class AdoptRequestContinuation
    {
        /// <summary>
        /// The preview answer: the layout the engine produced in the preview workspace, with the
        /// pins, unresolved items and warnings; display only, never physical execution. An engine
        /// error is handed on as it came.
        /// </summary>
        public override JsonResultCode Invoke(JsonObject layout)
        {
            JsonObject result;
            if (layout.ContainsKey("error"))
            {
                result = layout;
            }
            else
            {
                result = obj(ListModule.OfArray(new Entry[]
                {
                    new Entry("status", JsonValue.Create("preview")),
                    new Entry("scope", JsonValue.Create("DISPLAY_PREVIEW")),
                    new Entry("physical_execution_eligible", JsonValue.Create(false)),
                    new Entry("core_verified", JsonValue.Create(false)),
                    new Entry("projectId", JsonValue.Create(project)),
                    new Entry("workspaceId", JsonValue.Create(workspace)),
                    new Entry("previewWorkspaceId", JsonValue.Create(previewId)),
                    new Entry("requestDigest", JsonValue.Create(digest)),
                    new Entry("clone", applied.DeepClone()),
                    new Entry("layout", layout),
                    new Entry("operations", operations.DeepClone()),
                    new Entry("pins", pins.DeepClone()),
                    new Entry("unresolved", unresolved.DeepClone()),
                    new Entry("warnings", warnings.DeepClone()),
                    new Entry("adopted", JsonValue.Create(false))
                }));
            }
            return new JsonResultCode(new AdoptRequestRunner(result).Invoke);
        }
    }

    /// <summary>Restores the source-work and display links of a cloned instance from the baseline projection entry with its instance_id.</summary>
    [Serializable]
    internal sealed class InstanceBinder : FSharpFunc<JsonNode, UnitCode>
    {
        public JsonObject result;

        internal InstanceBinder(JsonObject result)
        {
            this.result = result;
        }

        public override UnitCode Invoke(JsonNode projected)
        {
            if (projected is JsonObject p && string.Equals(text(p, "instance_id"), text(result, "instance_id"), StringComparison.Ordinal))
            {
                result["source_work"] = p["source_work"]?.DeepClone();
                result["display_mapping"] = p["display_mapping"]?.DeepClone();
            }
            return new UnitCode(AlwaysCompleteStepOne.Invoke);
        }
    }

    /// <summary>Appends the prepared instance to the clone operations as an add.</summary>
    [Serializable]
    internal sealed class CloneBinder : FSharpFunc<Unit, UnitCode>
    {
        public JsonArray clone;
        public JsonObject result;

        internal CloneBinder(JsonArray clone, JsonObject result)
        {
            this.clone = clone;
            this.result = result;
        }

        public override UnitCode Invoke(Unit unitVar)
        {
            clone.Add((JsonNode)obj(
                FSharpList<Entry>.Cons(new Entry("op", JsonValue.Create("add")),
                FSharpList<Entry>.Cons(new Entry("instance", result),
                FSharpList<Entry>.Empty))));
            return new UnitCode(AlwaysCompleteStepTwo.Invoke);
        }
    }

    [Serializable]
    internal sealed class GeneratorStep2
    {
        public FSharpFunc<Unit, UnitCode> generator;

        public GeneratorStep2(FSharpFunc<Unit, UnitCode> generator)
        {
            this.generator = generator;
        }

        internal bool Invoke(ref JsonStateMachine sm)
        {
            return generator.Invoke(null).Invoke(ref sm);
        }
    }

    internal sealed partial class UnresolvedStepFunc
    {
        public override UnitCode Invoke(JsonNode item)
        {
            unresolved.Add(item?.DeepClone());
            return new UnitCode(AlwaysCompleteStepThree.Invoke);
        }
    }

    // ---- engine proxy steps ----

    internal sealed partial class ReturnDoneFunc
    {
        public override ProxyCode Invoke(Unit unitVar) => new ProxyCode(AlwaysDoneStep.Invoke);
    }

    internal sealed partial class WaitTaskStep
    {
        internal bool Invoke(ref ProxyStateMachine sm)
        {
            var awaiter = new FSharpRef<TaskAwaiter>(task.GetAwaiter());
            if (awaiter.Value.IsCompleted)
            {
                awaiter.Value.GetResult();
                return continuation.Invoke(null).Invoke(ref sm);
            }
            sm.ResumptionDynamicInfo.ResumptionData = awaiter.Value;
            sm.ResumptionDynamicInfo.ResumptionFunc = new ResumptionFunc<TaskStateMachineData<Unit>>(new AwaitTaskContinuation(continuation, awaiter).Invoke);
            return false;
        }
    }

    internal sealed partial class ValueAwaiterHolder
    {
        internal bool Invoke(ref ProxyStateMachine sm)
        {
            awaiter.Value.GetResult();
            return true;
        }
    }

    internal sealed partial class StreamHolder
    {
        /// <summary>Disposes the upstream stream asynchronously, suspending while the dispose is pending.</summary>
        internal bool Invoke(ref ProxyStateMachine sm)
        {
            if (stream == null)
                return true;
            var awaiter = new FSharpRef<ValueTaskAwaiter>(stream.DisposeAsync().GetAwaiter());
            if (awaiter.Value.IsCompleted)
            {
                awaiter.Value.GetResult();
                return true;
            }
            sm.ResumptionDynamicInfo.ResumptionData = awaiter.Value;
            sm.ResumptionDynamicInfo.ResumptionFunc = new ResumptionFunc<TaskStateMachineData<Unit>>(new ValueAwaiterHolder(awaiter).Invoke);
            return false;
        }
    }

    [Serializable]
    internal sealed class CompensationStep6
    {
        public ProxyCode compensation;

        public CompensationStep6(ProxyCode compensation)
        {
            this.compensation = compensation;
        }

        internal bool Invoke(ref ProxyStateMachine sm)
        {
            return compensation.Invoke(ref sm);
        }
    }

    /// <summary>A streamed upstream answer: its status and content type, then the body copied to the client.</summary>
    [Serializable]
    internal sealed class StreamForwardFunc : FSharpFunc<Stream, ProxyCode>
    {
        public string upstreamPath;
        public HttpContext ctx;
        public HttpResponseMessage response;

        internal StreamForwardFunc(string upstreamPath, HttpContext ctx, HttpResponseMessage response)
        {
            this.upstreamPath = upstreamPath;
            this.ctx = ctx;
            this.response = response;
        }

        public override ProxyCode Invoke(Stream stream)
        {
            ctx.Response.StatusCode = (int)response.StatusCode;
            if (response.Content.Headers.ContentType != null)
                ctx.Response.ContentType = response.Content.Headers.ContentType.ToString();
            ctx.Response.Headers["Cache-Control"] = "no-store";
            return new StreamCopyFunc(ctx).Invoke(stream);
        }
    }

    /// <summary>Copies one named upstream header (response or content header) when the upstream sent it.</summary>
    [Serializable]
    internal sealed class HeaderCopyFunc : FSharpFunc<string, ProxyCode>
    {
        public HttpContext ctx;
        public HttpResponseMessage response;

        internal HeaderCopyFunc(HttpContext ctx, HttpResponseMessage response)
        {
            this.ctx = ctx;
            this.response = response;
        }

        public override ProxyCode Invoke(string name)
        {
            if (response.Headers.TryGetValues(name, out IEnumerable<string> values) || response.Content.Headers.TryGetValues(name, out values))
                ctx.Response.Headers[name] = string.Join(", ", values);
            return new ProxyCode(DoneStep3.Invoke);
        }
    }

    [Serializable]
    internal sealed class EnumeratorLoopBuilder : FSharpFunc<IEnumerator<string>, ProxyCode>
    {
        public FSharpFunc<string, ProxyCode> body;

        internal EnumeratorLoopBuilder(FSharpFunc<string, ProxyCode> body)
        {
            this.body = body;
        }

        public override ProxyCode Invoke(IEnumerator<string> e)
        {
            var step = new HeaderStep(body, e);
            return new ProxyCode((ref ProxyStateMachine sm) => ResumableCode.WhileDynamic(ref sm, new HeaderMoveNext(e), new ProxyCode(step.Invoke)));
        }
    }

    [Serializable]
    internal sealed class HeaderStep
    {
        public FSharpFunc<string, ProxyCode> body;
        public IEnumerator<string> names;

        public HeaderStep(FSharpFunc<string, ProxyCode> body, IEnumerator<string> names)
        {
            this.body = body;
            this.names = names;
        }

        internal bool Invoke(ref ProxyStateMachine sm) => body.Invoke(names.Current).Invoke(ref sm);
    }

    [Serializable]
    internal sealed class HeaderMoveNext : FSharpFunc<Unit, bool>
    {
        public IEnumerator<string> names;

        internal HeaderMoveNext(IEnumerator<string> names)
        {
            this.names = names;
        }

        public override bool Invoke(Unit unitVar) => names.MoveNext();
    }

    [Serializable]
    internal sealed class HeaderLoopStep
    {
        public IEnumerator<string> resource;
        public FSharpFunc<IEnumerator<string>, ProxyCode> body;

        public HeaderLoopStep(IEnumerator<string> resource, FSharpFunc<IEnumerator<string>, ProxyCode> body)
        {
            this.resource = resource;
            this.body = body;
        }

        internal bool Invoke(ref ProxyStateMachine sm) => body.Invoke(resource).Invoke(ref sm);
    }

    [Serializable]
    internal sealed class HeaderDisposeStep
    {
        public IEnumerator<string> resource;

        public HeaderDisposeStep(IEnumerator<string> resource)
        {
            this.resource = resource;
        }

        internal bool Invoke(ref ProxyStateMachine sm)
        {
            resource?.Dispose();
            return true;
        }
    }

    internal sealed partial class ErrorResponseFunc
    {
        /// <summary>The relayed answer's body (none for HEAD), after its status and headers are set.</summary>
        public override ProxyCode Invoke(Unit unitVar)
        {
            if (HttpMethods.IsHead(ctx.Request.Method))
                return new ProxyCode(DoneStep3.Invoke);
            Task copy = response.Content.CopyToAsync(ctx.Response.Body, ctx.RequestAborted);
            return new ProxyCode(new WaitTaskStep(copy, ReturnDoneFunc.Instance).Invoke);
        }
    }
}
