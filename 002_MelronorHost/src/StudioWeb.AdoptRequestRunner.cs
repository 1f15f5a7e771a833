/*
 * Builds F# resumable-code steps for a task that yields a JsonObject. The main step deep-copies an
 * input node and nulls two of its fields. It then walks the baseline's projection instances and,
 * after that, runs a step given a clone array, with both writing into the same copy. The walk is a
 * while loop over one shared enumerator: MoveNextCheck advances it, ForEachBody reads it, and
 * InstanceEnumeratorCheck disposes it in a try/finally. Each Invoke returns true when its step
 * finished without suspending, and AdoptRequestRunner stores a given object as the task's result.
 */
#nullable disable
namespace Melronor.Host
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text.Json.Nodes;
    using Microsoft.FSharp.Core;
    using Microsoft.FSharp.Control;
    using CompilerServices = Microsoft.FSharp.Core.CompilerServices;

    public static partial class StudioWeb
    {
        internal sealed partial class CombineStep
        {
            /// <summary>
            /// Holds two steps to run in sequence, so the second starts only once the first has
            /// completed, even if the first suspends and later resumes.
            /// </summary>
            public CombineStep(CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit> task1, CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit> task2)
            {
                this.task1 = task1;
                this.task2 = task2;
            }

            /// <summary>
            /// CombineDynamic runs task1 and, if it returns true, runs task2 at once. If task1
            /// suspends, it returns false and task2 runs when the machine resumes.
            /// </summary>
            internal bool Invoke(ref CompilerServices.ResumableStateMachine<TaskStateMachineData<JsonObject>> sm)
            {
                return CompilerServices.ResumableCode.CombineDynamic(ref sm, task1, task2);
            }
        }

        /// <summary>
        /// Maps an input node to the code that builds and fills a copy of it. baseline supplies the
        /// instance list and clone goes to the step that runs after the walk.
        /// </summary>
        [Serializable]
        internal sealed class InstanceBodyStep : FSharpFunc<JsonNode, CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit>>
        {
            public JsonObject baseline;
            public JsonArray clone;

            [DebuggerNonUserCode]
            internal InstanceBodyStep(JsonObject baseline, JsonArray clone)
            {
                this.baseline = baseline;
                this.clone = clone;
            }

            public override CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit> Invoke(JsonNode original)
            {
                // The deep copy keeps the edits below off original. AsObject throws if original is
                // not a JSON object.
                JsonObject result = original.DeepClone().AsObject();
                // Assigning null keeps both keys in the copy, with JSON null as their values,
                // rather than removing them.
                result["source_work"] = null;
                result["display_mapping"] = null;
                // Precondition: baseline must hold projection.instances as an array. A missing
                // level breaks the indexer chain, and a non-array makes AsArray throw.
                IEnumerable<JsonNode> instances = baseline["projection"]["instances"].AsArray();
                // result is passed by reference, so the per-instance step and CloneBinder both
                // write into this one object.
                FSharpFunc<JsonNode, CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit>> body = new InstanceBinder(result);
                // The enumerator is created now, while the code is being built. This single
                // instance is shared by the loop condition, the loop body and the disposal step.
                IEnumerator<JsonNode> e = instances.GetEnumerator();
                FSharpFunc<IEnumerator<JsonNode>, CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit>> loopFactory = new ForEachStep3(body);
                CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit> code = new CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit>(new InstanceLoopStep(e, loopFactory).Invoke);
                CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit> resumableCode = new CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit>(new InstanceEnumeratorCheck(e).Invoke);
                // The loop is the try body and the disposal is the finally part, so the enumerator
                // is released whether the walk completes or throws.
                CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit> task = new CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit>(new InstanceCombineStep(code, resumableCode).Invoke);
                FSharpFunc<Unit, CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit>> body2 = new CloneBinder(clone, result);
                // Reusing the variable does not change task, because the loop delegate was already
                // captured there.
                code = new CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit>(new GeneratorStep2(body2).Invoke);

                // Example: with two instances, the per-instance step runs twice, then the
                // enumerator is disposed, then the clone step runs once on the same result.
                return new CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit>(new CombineStep(task, code).Invoke);
            }
        }

        /// <summary>
        /// The loop body applies the per-instance function to the current element and runs the code
        /// it returns.
        /// </summary>
        [Serializable]
        internal sealed class ForEachBody
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<JsonNode, CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit>> body;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<JsonNode> Elements;

            public ForEachBody(FSharpFunc<JsonNode, CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit>> body, IEnumerator<JsonNode> elements)
            {
                this.body = body;
                this.Elements = elements;
            }

            internal bool Invoke(ref CompilerServices.ResumableStateMachine<TaskStateMachineData<JsonObject>> sm)
            {
                // Current is only valid after MoveNext has returned true. WhileLoop ensures this
                // by evaluating MoveNextCheck before each run of this body.
                return body.Invoke(Elements.Current).Invoke(ref sm);
            }
        }

        /// <summary>
        /// The loop condition advances the shared enumerator as a side effect, so it must be
        /// evaluated once per iteration and no more.
        /// </summary>
        [Serializable]
        internal sealed class MoveNextCheck : FSharpFunc<Unit, bool>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<JsonNode> Elements;

            [DebuggerNonUserCode]
            internal MoveNextCheck(IEnumerator<JsonNode> elements)
            {
                this.Elements = elements;
            }

            public override bool Invoke(Unit unitVar0)
            {
                // Returns false past the last element, which ends the loop. An empty instances
                // array runs the body zero times.
                return Elements.MoveNext();
            }
        }

        [Serializable]
        internal sealed class WhileLoop
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<JsonNode> Elements;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit> body;

            public WhileLoop(IEnumerator<JsonNode> elements, CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit> body)
            {
                this.Elements = elements;
                this.body = body;
            }

            /// <summary>
            /// WhileDynamic alternates condition and body. If the body suspends, this returns false
            /// and, on resumption, continues from that body instead of restarting the loop.
            /// </summary>
            internal bool Invoke(ref CompilerServices.ResumableStateMachine<TaskStateMachineData<JsonObject>> sm)
            {
                return CompilerServices.ResumableCode.WhileDynamic(ref sm, new MoveNextCheck(Elements), body);
            }
        }

        [Serializable]
        internal sealed class ForEachStep3 : FSharpFunc<IEnumerator<JsonNode>, CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<JsonNode, CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit>> body;

            [DebuggerNonUserCode]
            internal ForEachStep3(FSharpFunc<JsonNode, CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit>> body)
            {
                this.body = body;
            }

            /// <summary>
            /// Builds the while loop for a given enumerator. The condition and the body both hold
            /// the same e, so they see each other's progress.
            /// </summary>
            public override CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit> Invoke(IEnumerator<JsonNode> e)
            {
                CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit> body = new CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit>(new ForEachBody(this.body, e).Invoke);

                return new CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit>(new WhileLoop(e, body).Invoke);
            }
        }

        [Serializable]
        internal sealed class InstanceLoopStep
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<JsonNode> resource;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<IEnumerator<JsonNode>, CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit>> body;

            public InstanceLoopStep(IEnumerator<JsonNode> resource, FSharpFunc<IEnumerator<JsonNode>, CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit>> body)
            {
                this.resource = resource;
                this.body = body;
            }

            /// <summary>
            /// Hands the stored enumerator to the loop factory at run time and runs the loop code
            /// it returns.
            /// </summary>
            internal bool Invoke(ref CompilerServices.ResumableStateMachine<TaskStateMachineData<JsonObject>> sm)
            {
                return body.Invoke(resource).Invoke(ref sm);
            }
        }

        [Serializable]
        internal sealed class InstanceEnumeratorCheck
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<JsonNode> resource;

            public InstanceEnumeratorCheck(IEnumerator<JsonNode> resource)
            {
                this.resource = resource;
            }

            internal bool Invoke(ref CompilerServices.ResumableStateMachine<TaskStateMachineData<JsonObject>> sm)
            {
                // The cleanup step of the instance walk: the enumerator is released once.
                resource?.Dispose();
                // Returning true marks the cleanup as done without suspending, so the finally part
                // never waits.
                return true;
            }
        }

        /// <summary>
        /// Wraps the cleanup code as a separate step so it can be passed as the finally part of the
        /// try/finally.
        /// </summary>
        [Serializable]
        internal sealed class CompensationStep4
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit> compensation;

            public CompensationStep4(CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit> compensation)
            {
                this.compensation = compensation;
            }

            internal bool Invoke(ref CompilerServices.ResumableStateMachine<TaskStateMachineData<JsonObject>> sm)
            {
                return compensation.Invoke(ref sm);
            }
        }

        [Serializable]
        internal sealed class InstanceCombineStep
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit> body;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit> compensation;

            public InstanceCombineStep(CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit> body, CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit> compensation)
            {
                this.body = body;
                this.compensation = compensation;
            }

            internal bool Invoke(ref CompilerServices.ResumableStateMachine<TaskStateMachineData<JsonObject>> sm)
            {
                // TryFinallyAsyncDynamic runs the compensation after the body ends, whether it
                // ends normally or by exception. This also holds when the body suspended and later
                // resumed.
                return CompilerServices.ResumableCode.TryFinallyAsyncDynamic(ref sm, body, new CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit>(new CompensationStep4(compensation).Invoke));
            }
        }

        /// <summary>
        /// Final step that places a ready JsonObject into the state machine as the task's outcome.
        /// </summary>
        [Serializable]
        internal sealed class AdoptRequestRunner
        {
            public JsonObject result;

            public AdoptRequestRunner(JsonObject result)
            {
                this.result = result;
            }

            internal bool Invoke(ref CompilerServices.ResumableStateMachine<TaskStateMachineData<JsonObject>> sm)
            {
                // Data.Result is the value the task completes with. Returning true means this step
                // finishes in one call.
                sm.Data.Result = result;
                return true;
            }
        }

        [Serializable]
        internal sealed partial class AdoptRequestContinuation : FSharpFunc<JsonObject, CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, JsonObject>>
        {
            /// <summary>
            /// The constructor only stores these captured values and performs no checks, so null
            /// arrays or strings pass through unchanged to whatever later reads them.
            /// </summary>
            public JsonObject baseline;
            public JsonArray operations;
            public JsonArray pins;
            public JsonArray unresolved;
            public JsonArray warnings;
            public string project;
            public string workspace;
            public string digest;
            public string previewId;
            public JsonObject applied;

            [DebuggerNonUserCode]
            internal AdoptRequestContinuation(JsonObject baseline, JsonArray operations, JsonArray pins, JsonArray unresolved, JsonArray warnings, string project, string workspace, string digest, string previewId, JsonObject applied)
            {
                this.baseline = baseline;
                this.operations = operations;
                this.pins = pins;
                this.unresolved = unresolved;
                this.warnings = warnings;
                this.project = project;
                this.workspace = workspace;
                this.digest = digest;
                this.previewId = previewId;
                this.applied = applied;
            }
        }
    }
}
