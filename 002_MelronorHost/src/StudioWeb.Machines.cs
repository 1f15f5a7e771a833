using System;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Entry = System.Tuple<string, System.Text.Json.Nodes.JsonNode>;

namespace Melronor.Host;

// The IAsyncStateMachine members of the task state machines in StudioWeb.TaskMachineState.cs.
public static partial class StudioWeb
{
    internal partial struct EngineRequestMachine
    {
        public TaskAwaiter<JsonObject> engineAwaiter;

        /// <summary>Runs CallEngine with the machine's arguments and completes the machine's task with its answer.</summary>
        public void MoveNext()
        {
            JsonObject result;
            try
            {
                if (ResumptionPoint == 0)
                {
                    engineAwaiter = CallEngine(engineEndpoint, client, route, payload, token).GetAwaiter();
                    if (!engineAwaiter.IsCompleted)
                    {
                        ResumptionPoint = 1;
                        Data.MethodBuilder.AwaitUnsafeOnCompleted(ref engineAwaiter, ref this);
                        return;
                    }
                }
                result = engineAwaiter.GetResult();
            }
            catch (Exception ex)
            {
                Data.MethodBuilder.SetException(ex);
                return;
            }
            Data.Result = result;
            Data.MethodBuilder.SetResult(result);
        }

        public void SetStateMachine(IAsyncStateMachine machine) => Data.MethodBuilder.SetStateMachine(machine);
    }

    internal partial struct IntentResolveMachine
    {
        /// <summary>
        /// The layout intent for the request (the engine's layout answer to it) and the current
        /// display baseline (its preview of the intent's project and workspace); both must hold
        /// the display-preview contract. The answer is (intent, baseline, the intent's plan), or
        /// None when the request is no object or either answer breaks the contract.
        /// </summary>
        public void MoveNext()
        {
            FSharpOption<Tuple<JsonObject, JsonObject, JsonObject>> result = null;
            try
            {
                switch (ResumptionPoint)
                {
                    case 0:
                        if (input is not JsonObject request)
                            break;
                        awaiter = CallEngine(engineEndpoint, client, "layout", request, token).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            ResumptionPoint = 1;
                            Data.MethodBuilder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                        goto case 1;
                    case 1:
                        intent = awaiter.GetResult();
                        if (!hasValid3dDisplayContract("layout", intent))
                            break;
                        JsonObject previewRequest = obj(
                            FSharpList<Entry>.Cons(new Entry("projectId", JsonValue.Create(text(intent, "projectId"))),
                            FSharpList<Entry>.Cons(new Entry("workspaceId", JsonValue.Create(text(intent, "workspaceId"))),
                            FSharpList<Entry>.Empty)));
                        awaiter0 = CallEngine(engineEndpoint, client, "preview", previewRequest, token).GetAwaiter();
                        if (!awaiter0.IsCompleted)
                        {
                            ResumptionPoint = 2;
                            Data.MethodBuilder.AwaitUnsafeOnCompleted(ref awaiter0, ref this);
                            return;
                        }
                        goto case 2;
                    case 2:
                        baseline = awaiter0.GetResult();
                        if (hasValid3dDisplayContract("preview", baseline) && intent["plan"] is JsonObject plan)
                            result = FSharpOption<Tuple<JsonObject, JsonObject, JsonObject>>.Some(Tuple.Create(intent, baseline, plan));
                        break;
                }
            }
            catch (Exception ex)
            {
                Data.MethodBuilder.SetException(ex);
                return;
            }
            Data.Result = result;
            Data.MethodBuilder.SetResult(result);
        }

        public void SetStateMachine(IAsyncStateMachine machine) => Data.MethodBuilder.SetStateMachine(machine);
    }
}

public static partial class StudioProvider
{
    /// <summary>The AI providers the studio may call (nothing in this build registers one; the studio provider routes are not mapped).</summary>
    internal sealed class Registry
    {
    }

    /// <summary>One resolved AI provider of the registry.</summary>
    internal sealed class Provider
    {
    }
}

public static partial class StudioWeb
{
    internal partial struct ProviderSearchMachine
    {
        /// <summary>
        /// The provider connection check: its body did not come down with this build and no route
        /// starts it, so the machine's task fails instead of answering for a provider it cannot reach.
        /// </summary>
        public void MoveNext() => Data.MethodBuilder.SetException(new NotSupportedException("The studio provider connection check is not part of this build."));

        public void SetStateMachine(IAsyncStateMachine machine) => Data.MethodBuilder.SetStateMachine(machine);
    }

    internal partial struct ProviderProbeMachine
    {
        /// <summary>The provider model-list lookup: as ProviderSearchMachine, not part of this build.</summary>
        public void MoveNext() => Data.MethodBuilder.SetException(new NotSupportedException("The studio provider model lookup is not part of this build."));

        public void SetStateMachine(IAsyncStateMachine machine) => Data.MethodBuilder.SetStateMachine(machine);
    }
}
