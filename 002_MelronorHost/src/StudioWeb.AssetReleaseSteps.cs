/*
 * Supplies the small F# function objects behind an asset-release lookup that runs in a task
 * yielding a JsonObject. They cover three jobs: a matcher that picks JSON items by asset type,
 * provider and release; adapters that let curried callbacks written for JsonNode be called with a
 * JsonObject; and the resumable steps of a loop over (key, field) string pairs. In that loop,
 * EnumerationBodyFactory hands one enumerator to both EnumeratorMoveNextFunc and PairIteratorStep,
 * so MoveNext runs before each read of Current. Each pair goes to a two-string body such as
 * ResolveItemStep, which copies one text field of an item into a shared resolve object.
 */
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading.Channels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Melronor.Rt;
using Melronor.Aas;
using Melronor.Ir;
using Melronor.Core;
using Melronor.Runtime;
using Melronor.Codegen;
using Melronor.Export.Abstractions;
using Melronor.Export.PlcVendors;
using Melronor.Export.HmiScada;
using Melronor.Export.TimingSafetyDiag;
using Melronor.Export.Electrical;
using Melronor.Export.CadTwinMedia;
using Melronor.Export.Registry;
using Melronor.Export.AasxBundle;
using Melronor.PlcReverse;

namespace Melronor.Host {
  public static partial class StudioWeb
  {
    /// <summary>
    /// Re-types a four-argument curried callback from JsonNode to JsonObject. JsonObject derives
    /// from JsonNode, so the object passes straight through. Each later argument (a bool, then two
    /// doubles) is forwarded by a chain of wrappers that ends in the inner function's own Unit
    /// result.
    /// </summary>
    [Serializable]
    internal sealed class ObjectNodeAdapter : FSharpFunc<JsonObject, FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<JsonNode, FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>>> Inner;
        [DebuggerNonUserCode]
        internal ObjectNodeAdapter(FSharpFunc<JsonNode, FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>>> inner) {
            this.Inner = inner;
        }
        public override FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>> Invoke(JsonObject arg10) {
            // Applying only the first argument yields the inner partial application. Wrapping it
            // in BoolCurryClosure keeps the remaining arguments curried one at a time.
            FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>> next = Inner.Invoke(arg10);
            return new BoolCurryClosure(next);
        }
    }

    /// <summary>
    /// Lifts a callback curried over string then JsonNode into one over string then JsonObject. The
    /// string is applied to vector, and the partial result goes to ObjectNodeAdapter for the
    /// JsonObject step.
    /// </summary>
    [Serializable]
    internal sealed class StringToFilterClosure : FSharpFunc<string, FSharpFunc<JsonObject, FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>>>> {
        public FSharpFunc<string, FSharpFunc<JsonNode, FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>>>> vector;
        [DebuggerNonUserCode]
        internal StringToFilterClosure(FSharpFunc<string, FSharpFunc<JsonNode, FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>>>> vector) {
            this.vector = vector;
        }
        public override FSharpFunc<JsonObject, FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>>> Invoke(string arg00) {
            FSharpFunc<JsonNode, FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>>> inner = vector.Invoke(arg00);
            return new ObjectNodeAdapter(inner);
        }
    }

    /// <summary>
    /// Last link of the forwarding chain: it passes the final double to Action and returns its
    /// Unit. Calling through all the wrappers therefore has the same effect as calling the wrapped
    /// function directly.
    /// </summary>
    [Serializable]
    internal sealed class DoubleActionClosure : FSharpFunc<double, Unit> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<double, Unit> Action;
        [DebuggerNonUserCode]
        internal DoubleActionClosure(FSharpFunc<double, Unit> action) {
            this.Action = action;
        }
        public override Unit Invoke(double arg40) {
            return Action.Invoke(arg40);
        }
    }

    /// <summary>
    /// Applies the first double and wraps the remaining one-double function in DoubleActionClosure.
    /// For f(o)(true)(1.0)(2.0), Function receives 1.0 here and the next link receives 2.0.
    /// </summary>
    [Serializable]
    internal sealed class DoubleBinaryClosure : FSharpFunc<double, FSharpFunc<double, Unit>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<double, FSharpFunc<double, Unit>> Function;
        [DebuggerNonUserCode]
        internal DoubleBinaryClosure(FSharpFunc<double, FSharpFunc<double, Unit>> function) {
            this.Function = function;
        }
        public override FSharpFunc<double, Unit> Invoke(double arg30) {
            FSharpFunc<double, Unit> action = Function.Invoke(arg30);
            return new DoubleActionClosure(action);
        }
    }

    /// <summary>
    /// Applies the bool argument and hands the two-double remainder to DoubleBinaryClosure. Both
    /// ObjectNodeAdapter and NodeFilterClosure use this link.
    /// </summary>
    [Serializable]
    internal sealed class BoolCurryClosure : FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>> Function;
        [DebuggerNonUserCode]
        internal BoolCurryClosure(FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>> function) {
            this.Function = function;
        }
        public override FSharpFunc<double, FSharpFunc<double, Unit>> Invoke(bool arg20) {
            FSharpFunc<double, FSharpFunc<double, Unit>> next = Function.Invoke(arg20);
            return new DoubleBinaryClosure(next);
        }
    }

    /// <summary>
    /// Does the same JsonNode-to-JsonObject adaptation as ObjectNodeAdapter, but is reached through
    /// StringToObjectClosure instead of StringToFilterClosure.
    /// </summary>
    [Serializable]
    internal sealed class NodeFilterClosure : FSharpFunc<JsonObject, FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<JsonNode, FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>>> Inner;
        [DebuggerNonUserCode]
        internal NodeFilterClosure(FSharpFunc<JsonNode, FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>>> inner) {
            this.Inner = inner;
        }
        public override FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>> Invoke(JsonObject arg10) {
            FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>> next = Inner.Invoke(arg10);
            return new BoolCurryClosure(next);
        }
    }

    /// <summary>
    /// Applies the string to vector and wraps the JsonNode-taking remainder in NodeFilterClosure,
    /// so it behaves like StringToFilterClosure.
    /// </summary>
    [Serializable]
    internal sealed class StringToObjectClosure : FSharpFunc<string, FSharpFunc<JsonObject, FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>>>> {
        public FSharpFunc<string, FSharpFunc<JsonNode, FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>>>> vector;
        [DebuggerNonUserCode]
        internal StringToObjectClosure(FSharpFunc<string, FSharpFunc<JsonNode, FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>>>> vector) {
            this.vector = vector;
        }
        public override FSharpFunc<JsonObject, FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>>> Invoke(string arg00) {
            FSharpFunc<JsonNode, FSharpFunc<bool, FSharpFunc<double, FSharpFunc<double, Unit>>>> inner = vector.Invoke(arg00);
            return new NodeFilterClosure(inner);
        }
    }

    /// <summary>
    /// A resumable step with no work. Returning true tells the state machine the step finished
    /// without suspending, so the task carries straight on.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal static class AlwaysCompleteStepOne {
      internal static bool Invoke(ref ResumableStateMachine<TaskStateMachineData<JsonObject>> sm) {
        return true;
      }
    }

    /// <summary>
    /// Same immediate-completion step as AlwaysCompleteStepOne.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal static class AlwaysCompleteStepTwo {
      internal static bool Invoke(ref ResumableStateMachine<TaskStateMachineData<JsonObject>> sm) {
        return true;
      }
    }

    /// <summary>
    /// Same immediate-completion step as AlwaysCompleteStepOne.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal static class AlwaysCompleteStepThree {
      internal static bool Invoke(ref ResumableStateMachine<TaskStateMachineData<JsonObject>> sm) {
        return true;
      }
    }

    /// <summary>
    /// Another no-work step that reports completion at once. ResolveItemStep returns this one after
    /// handling each pair.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal static class AlwaysCompleteStepFour {
      internal static bool Invoke(ref ResumableStateMachine<TaskStateMachineData<JsonObject>> sm) {
        return true;
      }
    }

    /// <summary>
    /// Predicate over JSON items. The asset type must always match exactly. An empty providerId or
    /// release matches any value in that field; any other value must equal the item's field.
    /// Comparisons use static string.Equals, which is ordinal and case-sensitive.
    /// </summary>
    [Serializable]
    internal sealed class AssetReleaseMatcher : FSharpFunc<JsonNode, bool> {
        public string assetType;
        public string providerId;
        public string release;
        [DebuggerNonUserCode]
        internal AssetReleaseMatcher(string assetType, string providerId, string release) {
            this.assetType = assetType;
            this.providerId = providerId;
            this.release = release;
        }
        public override bool Invoke(JsonNode item) {
            // Example: with assetType "robot", providerId "" and release "2.0", an item with
            // asset_type_id "robot", any provider_id and release_version "2.0" matches. The same
            // item with release_version "2.1" does not match, and neither does one whose asset
            // type is "Robot".
            return string.Equals(StudioWeb.text(item, "asset_type_id"), assetType) && (string.Equals(providerId, "") || string.Equals(StudioWeb.text(item, "provider_id"), providerId)) && (string.Equals(release, "") || string.Equals(StudioWeb.text(item, "release_version"), release));
        }
    }

    /// <summary>
    /// Same immediate-completion step as AlwaysCompleteStepOne.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal static class AlwaysCompleteStepFive {
      internal static bool Invoke(ref ResumableStateMachine<TaskStateMachineData<JsonObject>> sm) {
        return true;
      }
    }

    /// <summary>
    /// Same immediate-completion step as AlwaysCompleteStepOne.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal static class AlwaysCompleteStepSix {
      internal static bool Invoke(ref ResumableStateMachine<TaskStateMachineData<JsonObject>> sm) {
        return true;
      }
    }

    /// <summary>
    /// Same immediate-completion step as AlwaysCompleteStepOne.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal static class AlwaysCompleteStepSeven {
      internal static bool Invoke(ref ResumableStateMachine<TaskStateMachineData<JsonObject>> sm) {
        return true;
      }
    }

    /// <summary>
    /// Two-argument step run once per (key, field) pair. It holds the source item and the resolve
    /// object that every pair handled by this instance writes into.
    /// </summary>
    [Serializable]
    internal sealed class ResolveItemStep : OptimizedClosures.FSharpFunc<string, string, ResumableCode<TaskStateMachineData<JsonObject>, Unit>> {
        public JsonNode item;
        public JsonObject resolve;
        [DebuggerNonUserCode]
        internal ResolveItemStep(JsonNode item, JsonObject resolve) {
            this.item = item;
            this.resolve = resolve;
        }
        /// <summary>
        /// Copies the item's text field (second string) into the resolve object under the first
        /// string; an absent or blank field is left out.
        /// </summary>
        public override ResumableCode<TaskStateMachineData<JsonObject>, Unit> Invoke(string key, string field) {
            string value = StudioWeb.text(item, field);
            // Null, empty or whitespace-only values are skipped. The key is then left absent, or
            // keeps what an earlier pair wrote, rather than holding a blank string.
            if (!string.IsNullOrWhiteSpace(value)) {
                // The indexer adds or replaces, so when two pairs share a key the later non-blank
                // field wins. For example, pairs (name, title) then (name, label), with label
                // "Arm", leave name = "Arm".
                resolve[key] = JsonValue.Create(value);
            }
            // The write is synchronous, so the step returns code that completes at once and the
            // enclosing loop never suspends on it.
            return new ResumableCode<TaskStateMachineData<JsonObject>, Unit>(AlwaysCompleteStepFour.Invoke);
        }
    }

    /// <summary>
    /// Loop body: reads the enumerator's current pair and runs Body on its two strings against the
    /// same state machine. It must only run after MoveNext has returned true. WhileDynamic ensures
    /// this through EnumeratorMoveNextFunc, which shares this enumerator.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class PairIteratorStep {
      public FSharpFunc<string, FSharpFunc<string, ResumableCode<TaskStateMachineData<JsonObject>, Unit>>> Body;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<Tuple<string, string>> Enumerator;
      public PairIteratorStep(FSharpFunc<string, FSharpFunc<string, ResumableCode<TaskStateMachineData<JsonObject>, Unit>>> body,  IEnumerator<Tuple<string, string>> enumerator) {
        this.Body = body;
        this.Enumerator = enumerator;
      }
      internal bool Invoke(ref ResumableStateMachine<TaskStateMachineData<JsonObject>> sm) {
        Tuple<string, string> tupledArg = Enumerator.Current;
        // InvokeFast passes both strings in one call when Body is a two-argument closure like
        // ResolveItemStep, instead of applying them one at a time. The code Body returns then runs
        // immediately, and its completion flag is passed up.
        return FSharpFunc<string, string>.InvokeFast<ResumableCode<TaskStateMachineData<JsonObject>, Unit>>(Body, tupledArg.Item1, tupledArg.Item2).Invoke(ref sm);
      }
    }

    /// <summary>
    /// Loop condition: advances the shared enumerator and returns whether a pair is available. It
    /// is also what moves Current for PairIteratorStep, so it must run before each body.
    /// </summary>
    [Serializable]
    internal sealed class EnumeratorMoveNextFunc : FSharpFunc<Unit, bool> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerator<Tuple<string, string>> Enumerator;
        [DebuggerNonUserCode]
        internal EnumeratorMoveNextFunc(IEnumerator<Tuple<string, string>> enumerator) {
            this.Enumerator = enumerator;
        }
        public override bool Invoke(Unit unitVar0) {
            return Enumerator.MoveNext();
        }
    }

    /// <summary>
    /// Wraps ResumableCode.WhileDynamic, which calls the condition and runs body while it is true.
    /// If body suspends it returns false, so the loop can resume later from the same enumerator
    /// position. With an empty enumerator the body never runs and the step completes at once.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class WhileEnumerationStep {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<Tuple<string, string>> Enumerator;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ResumableCode<TaskStateMachineData<JsonObject>, Unit> body;
      public WhileEnumerationStep(IEnumerator<Tuple<string, string>> enumerator, ResumableCode<TaskStateMachineData<JsonObject>, Unit> body) {
        this.Enumerator = enumerator;
        this.body = body;
      }
      internal bool Invoke(ref ResumableStateMachine<TaskStateMachineData<JsonObject>> sm) {
        return ResumableCode.WhileDynamic<TaskStateMachineData<JsonObject>>(ref sm, new EnumeratorMoveNextFunc(Enumerator), body);
      }
    }

    /// <summary>
    /// Builds the whole loop for one enumerator. The per-pair step and the while wrapper both
    /// receive the same e, which keeps condition and body in step. Body is the two-string function
    /// that each pair is given to.
    /// </summary>
    [Serializable]
    internal sealed class EnumerationBodyFactory : FSharpFunc<IEnumerator<Tuple<string, string>>, ResumableCode<TaskStateMachineData<JsonObject>, Unit>> {
        public FSharpFunc<string, FSharpFunc<string, ResumableCode<TaskStateMachineData<JsonObject>, Unit>>> Body;
        [DebuggerNonUserCode]
        internal EnumerationBodyFactory(FSharpFunc<string, FSharpFunc<string, ResumableCode<TaskStateMachineData<JsonObject>, Unit>>> body) {
            this.Body = body;
        }
        public override ResumableCode<TaskStateMachineData<JsonObject>, Unit> Invoke(IEnumerator<Tuple<string, string>> e) {
            // The per-pair step is built first so it can be passed into the while wrapper as its
            // body. Nothing runs until the returned code is invoked with a state machine.
            ResumableCode<TaskStateMachineData<JsonObject>, Unit> compensation = new ResumableCode<TaskStateMachineData<JsonObject>, Unit>(new PairIteratorStep(Body, e).Invoke);
            return new ResumableCode<TaskStateMachineData<JsonObject>, Unit>(new WhileEnumerationStep(e, compensation).Invoke);
        }
    }

    /// <summary>
    /// Runs the loop for a held enumerator. Each call to Invoke applies body to resource, then runs
    /// the resulting code on the state machine and returns its completion flag.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ResourceEnumerationStep {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<Tuple<string, string>> resource;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<IEnumerator<Tuple<string, string>>, ResumableCode<TaskStateMachineData<JsonObject>, Unit>> body;
      public ResourceEnumerationStep(IEnumerator<Tuple<string, string>> resource,  FSharpFunc<IEnumerator<Tuple<string, string>>, ResumableCode<TaskStateMachineData<JsonObject>, Unit>> body) {
        this.resource = resource;
        this.body = body;
      }
      internal bool Invoke(ref ResumableStateMachine<TaskStateMachineData<JsonObject>> sm) {
        return body.Invoke(resource).Invoke(ref sm);
      }
    }

    /// <summary>
    /// Only holds an enumerator reference and has no behaviour of its own.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ResourceHolder2 {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IEnumerator<Tuple<string, string>> resource;
      public ResourceHolder2(IEnumerator<Tuple<string, string>> resource) {
        this.resource = resource;
      }
    }

    /// <summary>
    /// Runs the stored code against the state machine and returns its completion flag unchanged.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class CompensationStep {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ResumableCode<TaskStateMachineData<JsonObject>, Unit> compensation;
      public CompensationStep(ResumableCode<TaskStateMachineData<JsonObject>, Unit> compensation) {
        this.compensation = compensation;
      }
      internal bool Invoke(ref ResumableStateMachine<TaskStateMachineData<JsonObject>> sm) {
        return compensation.Invoke(ref sm);
      }
    }
  }
}
