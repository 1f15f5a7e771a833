/*
 * Checks for resolved operations, reads a project's current layout from the engine, and clones a
 * baseline scene into a preview workspace, all as resumable task steps that produce a JsonObject.
 * SceneLayoutFetch either stops early or sends a layout get and binds its result to
 * LayoutResultContinuation. PreviewIdStep derives a stable preview id, builds a clone operation
 * list from the baseline scene's parent and instances, and only then lets ApplyCloneStep send that
 * list as a layout apply. Each step passes the endpoint, client, token, baseline and the shared
 * operations, pins, unresolved and warnings arrays forward through constructor fields.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Entry = System.Tuple<string, System.Text.Json.Nodes.JsonNode>;
using JsonResultCode = Microsoft.FSharp.Core.CompilerServices.ResumableCode<Microsoft.FSharp.Control.TaskStateMachineData<System.Text.Json.Nodes.JsonObject>, System.Text.Json.Nodes.JsonObject>;
using UnitCode = Microsoft.FSharp.Core.CompilerServices.ResumableCode<Microsoft.FSharp.Control.TaskStateMachineData<System.Text.Json.Nodes.JsonObject>, Microsoft.FSharp.Core.Unit>;
using JsonStateMachine = Microsoft.FSharp.Core.CompilerServices.ResumableStateMachine<Microsoft.FSharp.Control.TaskStateMachineData<System.Text.Json.Nodes.JsonObject>>;

namespace Melronor.Host;

public static partial class StudioWeb
{
    internal sealed partial class ApplyCloneStep : FSharpFunc<Unit, JsonResultCode>
    {
        public override JsonResultCode Invoke(Unit unitVar)
        {
            // The engine call starts as soon as this runs, which is why the apply generator is
            // deferred until the clone list is complete. The preview id is the target workspace,
            // the expected revision is sent as 0, and the request id reuses the full 64-character
            // digest, so the same project, workspace and request id produce the same apply request
            // id.
            Task<JsonObject> applied = StudioWeb.CallEngine(engineEndpoint, client, "layout", StudioWeb.obj(
                FSharpList<Entry>.Cons(new Entry("action", JsonValue.Create("apply")),
                FSharpList<Entry>.Cons(new Entry("projectId", JsonValue.Create(project)),
                FSharpList<Entry>.Cons(new Entry("workspaceId", JsonValue.Create(previewId)),
                FSharpList<Entry>.Cons(new Entry("expectedRevision", JsonValue.Create(0)),
                FSharpList<Entry>.Cons(new Entry("requestId", JsonValue.Create("studio-clone-" + digest)),
                FSharpList<Entry>.Cons(new Entry("operations", clone),
                FSharpList<Entry>.Empty))))))), token);
            // The continuation also receives digest and previewId, so later steps can refer to the
            // same preview workspace without recomputing the hash.
            FSharpFunc<JsonObject, JsonResultCode> continuation = new ApplyResultContinuation(engineEndpoint, client, baseline, token, operations, pins, unresolved, warnings, project, workspace, digest, previewId);
            // Binding waits on the apply task and feeds its JsonObject into
            // ApplyResultContinuation.
            return new JsonResultCode(new TaskBindStep(applied, continuation).Invoke);
        }
    }

    [Serializable]
    internal sealed class CloneGeneratorRunner
    {
        /// <summary>
        /// Holds a step that is not invoked until the state machine reaches it.
        /// </summary>
        public FSharpFunc<Unit, JsonResultCode> generator;

        public CloneGeneratorRunner(FSharpFunc<Unit, JsonResultCode> generator)
        {
            this.generator = generator;
        }

        internal bool Invoke(ref JsonStateMachine sm)
        {
            // F# represents unit as null, so passing null is the unit argument; invoking here
            // rather than at construction keeps the generator's side effects in sequence.
            return generator.Invoke(null).Invoke(ref sm);
        }
    }

    [Serializable]
    internal sealed class CloneSequence
    {
        /// <summary>
        /// task1 yields unit and runs first; task2 supplies the final JsonObject.
        /// </summary>
        public UnitCode task1;
        public JsonResultCode task2;

        public CloneSequence(UnitCode task1, JsonResultCode task2)
        {
            this.task1 = task1;
            this.task2 = task2;
        }

        internal bool Invoke(ref JsonStateMachine sm)
        {
            // CombineDynamic runs task1 and, once it has completed, possibly after suspending and
            // resuming, continues with task2.
            return ResumableCode.CombineDynamic<TaskStateMachineData<JsonObject>, JsonObject>(ref sm, task1, task2);
        }
    }

    [Serializable]
    internal sealed class PreviewIdStep : FSharpFunc<Unit, JsonResultCode>
    {
        /// <summary>
        /// Carries the context handed over from the layout result, including the resolved project
        /// and workspace names.
        /// </summary>
        public FSharpOption<Uri> engineEndpoint;
        public HttpClient client;
        public JsonObject baseline;
        public string requestId;
        public CancellationToken token;
        public JsonArray operations;
        public JsonArray pins;
        public JsonArray unresolved;
        public JsonArray warnings;
        public string project;
        public string workspace;

        internal PreviewIdStep(FSharpOption<Uri> engineEndpoint, HttpClient client, JsonObject baseline, string requestId, CancellationToken token, JsonArray operations, JsonArray pins, JsonArray unresolved, JsonArray warnings, string project, string workspace)
        {
            this.engineEndpoint = engineEndpoint;
            this.client = client;
            this.baseline = baseline;
            this.requestId = requestId;
            this.token = token;
            this.operations = operations;
            this.pins = pins;
            this.unresolved = unresolved;
            this.warnings = warnings;
            this.project = project;
            this.workspace = workspace;
        }

        public override JsonResultCode Invoke(Unit unitVar)
        {
            // SHA-256 gives 32 bytes, which become 64 lowercase hex characters. Because the digest
            // is taken over project, workspace and request id joined with colons, repeating the
            // same request yields the same ids.
            string digest = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(string.Concat(project, ":", workspace, ":", requestId)))).ToLowerInvariant();
            // Only the first 32 hex characters are kept, so the preview id is "studio-preview-"
            // plus 32 characters, 47 in total.
            string previewId = "studio-preview-" + digest.Substring(0, 32);
            JsonArray clone = new JsonArray();
            // The parent node is deep-cloned because a JsonNode already attached to the baseline
            // cannot be added to a second parent. A direct add would throw.
            clone.Add((JsonNode)StudioWeb.obj(
                FSharpList<Entry>.Cons(new Entry("op", JsonValue.Create("parent")),
                FSharpList<Entry>.Cons(new Entry("parent", baseline["scene"]["parent"].DeepClone()),
                FSharpList<Entry>.Empty))));
            // Throws if the baseline scene lacks an instances array. The single enumerator is
            // shared by the loop and the cleanup step, so both must receive this same instance.
            IEnumerator<JsonNode> instances = baseline["scene"]["instances"].AsArray().GetEnumerator();
            // The per-instance body is given the baseline and the clone list it appends to.
            FSharpFunc<JsonNode, UnitCode> body = new InstanceBodyStep(baseline, clone);
            FSharpFunc<IEnumerator<JsonNode>, UnitCode> loopBody = new ForEachStep3(body);
            UnitCode loop = new UnitCode(new InstanceLoopStep(instances, loopBody).Invoke);
            UnitCode cleanup = new UnitCode(new InstanceEnumeratorCheck(instances).Invoke);
            // The instance loop and the enumerator cleanup are joined into one unit step that runs
            // before the apply.
            UnitCode copyInstances = new UnitCode(new InstanceCombineStep(loop, cleanup).Invoke);
            FSharpFunc<Unit, JsonResultCode> apply = new ApplyCloneStep(engineEndpoint, client, baseline, token, operations, pins, unresolved, warnings, project, workspace, digest, previewId, clone);
            JsonResultCode applyCode = new JsonResultCode(new CloneGeneratorRunner(apply).Invoke);
            // Copying first and applying second guarantees the apply request is built from the
            // finished clone list.
            return new JsonResultCode(new CloneSequence(copyInstances, applyCode).Invoke);
        }
    }

    [Serializable]
    internal sealed class GeneratorRunner
    {
        /// <summary>
        /// Same deferral as CloneGeneratorRunner, so the generator runs only when the state machine
        /// reaches it.
        /// </summary>
        public FSharpFunc<Unit, JsonResultCode> generator;

        public GeneratorRunner(FSharpFunc<Unit, JsonResultCode> generator)
        {
            this.generator = generator;
        }

        internal bool Invoke(ref JsonStateMachine sm)
        {
            return generator.Invoke(null).Invoke(ref sm);
        }
    }

    [Serializable]
    internal sealed class CombinedSequence
    {
        /// <summary>
        /// task1 finishes first, then task2 produces the JsonObject result.
        /// </summary>
        public UnitCode task1;
        public JsonResultCode task2;

        public CombinedSequence(UnitCode task1, JsonResultCode task2)
        {
            this.task1 = task1;
            this.task2 = task2;
        }

        internal bool Invoke(ref JsonStateMachine sm)
        {
            return ResumableCode.CombineDynamic<TaskStateMachineData<JsonObject>, JsonObject>(ref sm, task1, task2);
        }
    }

    [Serializable]
    internal sealed partial class LayoutResultContinuation : FSharpFunc<JsonObject, JsonResultCode>
    {
        /// <summary>
        /// Holds the same eleven fields as PreviewIdStep, with project and workspace already
        /// resolved from the intent.
        /// </summary>
        public FSharpOption<Uri> engineEndpoint;
        public HttpClient client;
        public JsonObject baseline;
        public string requestId;
        public CancellationToken token;
        public JsonArray operations;
        public JsonArray pins;
        public JsonArray unresolved;
        public JsonArray warnings;
        public string project;
        public string workspace;

        internal LayoutResultContinuation(FSharpOption<Uri> engineEndpoint, HttpClient client, JsonObject baseline, string requestId, CancellationToken token, JsonArray operations, JsonArray pins, JsonArray unresolved, JsonArray warnings, string project, string workspace)
        {
            this.engineEndpoint = engineEndpoint;
            this.client = client;
            this.baseline = baseline;
            this.requestId = requestId;
            this.token = token;
            this.operations = operations;
            this.pins = pins;
            this.unresolved = unresolved;
            this.warnings = warnings;
            this.project = project;
            this.workspace = workspace;
        }
    }

    [Serializable]
    internal sealed class TaskBindStep
    {
        /// <summary>
        /// The pending engine call whose JsonObject is passed on to the continuation.
        /// </summary>
        public Task<JsonObject> task;
        public FSharpFunc<JsonObject, JsonResultCode> continuation;

        public TaskBindStep(Task<JsonObject> task, FSharpFunc<JsonObject, JsonResultCode> continuation)
        {
            this.task = task;
            this.continuation = continuation;
        }

        internal bool Invoke(ref JsonStateMachine sm)
        {
            // StudioWeb.BindTaskDynamic receives the state machine by reference, so suspension and
            // resumption act on the caller's machine.
            return StudioWeb.BindTaskDynamic(ref sm, task, continuation);
        }
    }

    [Serializable]
    internal sealed class SceneLayoutFetch : FSharpFunc<Unit, JsonResultCode>
    {
        public FSharpOption<Uri> engineEndpoint;
        public HttpClient client;
        public JsonObject intent;
        public JsonObject baseline;
        public string requestId;
        public CancellationToken token;
        public JsonArray operations;
        public JsonArray pins;
        public JsonArray unresolved;
        public JsonArray warnings;

        internal SceneLayoutFetch(FSharpOption<Uri> engineEndpoint, HttpClient client, JsonObject intent, JsonObject baseline, string requestId, CancellationToken token, JsonArray operations, JsonArray pins, JsonArray unresolved, JsonArray warnings)
        {
            this.engineEndpoint = engineEndpoint;
            this.client = client;
            this.intent = intent;
            this.baseline = baseline;
            this.requestId = requestId;
            this.token = token;
            this.operations = operations;
            this.pins = pins;
            this.unresolved = unresolved;
            this.warnings = warnings;
        }

        public override JsonResultCode Invoke(Unit unitVar)
        {
            // With no resolved operations the engine is never called; the unavailable response
            // carries the unresolved list, and its message says the existing scene is kept.
            if (operations.Count == 0)
            {
                JsonObject result = StudioWeb.BuildUnavailableResponse("STUDIO_SCENE_ASSET_UNAVAILABLE", "표시할 카탈로그 장비를 찾지 못했습니다. 미해결 항목을 확인해 주세요. 기존 장면은 유지됩니다.");
                result["unresolved"] = unresolved;
                return new JsonResultCode(new ResultStep(result).Invoke);
            }
            string project = StudioWeb.text(intent, "projectId");
            string requestedWorkspace = StudioWeb.text(intent, "workspaceId");
            // An empty workspaceId from the intent becomes "default": "" gives "default", while
            // "ws1" stays "ws1". The resolved name is used both for the get and in later steps.
            string workspace = string.Equals(requestedWorkspace, "") ? "default" : requestedWorkspace;
            Task<JsonObject> layout = StudioWeb.CallEngine(engineEndpoint, client, "layout", StudioWeb.obj(
                FSharpList<Entry>.Cons(new Entry("action", JsonValue.Create("get")),
                FSharpList<Entry>.Cons(new Entry("projectId", JsonValue.Create(project)),
                FSharpList<Entry>.Cons(new Entry("workspaceId", JsonValue.Create(workspace)),
                FSharpList<Entry>.Empty)))), token);
            // The resolved project and workspace go into the continuation, so they are not read
            // again from the intent.
            FSharpFunc<JsonObject, JsonResultCode> continuation = new LayoutResultContinuation(engineEndpoint, client, baseline, requestId, token, operations, pins, unresolved, warnings, project, workspace);
            return new JsonResultCode(new TaskBindStep(layout, continuation).Invoke);
        }
    }
}
