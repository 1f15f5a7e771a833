/*
 * Turns HMI binding data and operator lamp, feed and work records into System.Text.Json nodes, as
 * F# function objects that list operations such as map, exists and tryFind can take.
 * BindingJsonMapper drives the binding path: it splits each key on dots and uses PassiveApiFilter
 * and UnitDeviceFilter to search the plan's passive APIs and units. It then either builds a
 * device/api/work/start/finish object or yields None to drop the entry. The stateless mappers each
 * expose one shared Instance, while the filters carry the device and key parts they were built
 * with.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using JsonField = System.Tuple<string, System.Text.Json.Nodes.JsonNode>;
using JsonFieldList = Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>;

namespace Melronor.Host;

public static partial class HostHmi
{
    /// <summary>
    /// Predicate that matches a passive API to a binding key, by owner system and by the key's last
    /// dot-separated part.
    /// </summary>
    [Serializable]
    internal sealed class PassiveApiFilter : FSharpFunc<HmiPassiveApi, bool>
    {
        /// <summary>
        /// Segments of the binding key after splitting on dots; only the last element is read.
        /// </summary>
        public string[] parts;

        public string device;

        [DebuggerNonUserCode]
        internal PassiveApiFilter(string[] parts, string device)
        {
            this.parts = parts;
            this.device = device;
        }

        /// <summary>
        /// Ordinal comparisons through the static string.Equals also treat two nulls as equal, so a
        /// null OwnerSystem matches only a null device.
        /// </summary>
        public override bool Invoke(HmiPassiveApi p)
        {
            if (string.Equals(p.OwnerSystem, device))
            {
                string work = p.Work;
                // The checks run only after the owner matches. From BindingJsonMapper they cannot
                // fire, because String.Split always returns at least one element.
                if (parts == null)
                {
                    throw new ArgumentNullException("array");
                }

                if (parts.Length == 0)
                {
                    throw new ArgumentException(LanguagePrimitives.ErrorStrings.InputArrayEmptyString, "array");
                }

                // For key "Press.Clamp", a passive API with OwnerSystem "Press" and Work "Clamp"
                // matches. A key with no dot compares Work against the device name itself.
                return string.Equals(work, parts[parts.Length - 1]);
            }

            return false;
        }
    }

    /// <summary>
    /// Predicate that is true for a unit whose Device equals the captured device name, used to test
    /// whether any unit exists for that device.
    /// </summary>
    [Serializable]
    internal sealed class UnitDeviceFilter : FSharpFunc<HmiUnit, bool>
    {
        public string device;

        [DebuggerNonUserCode]
        internal UnitDeviceFilter(string device)
        {
            this.device = device;
        }

        public override bool Invoke(HmiUnit u)
        {
            return string.Equals(u.Device, device);
        }
    }

    /// <summary>
    /// Maps one binding entry (dotted key to a start/finish pair) to an optional JSON object.
    /// Returning None lets a choose-style caller skip keys whose device is unknown to the plan.
    /// </summary>
    [Serializable]
    internal sealed class BindingJsonMapper : FSharpFunc<KeyValuePair<string, Tuple<int, int>>, FSharpOption<JsonNode>>
    {
        public HmiBindingPlan plan;

        [DebuggerNonUserCode]
        internal BindingJsonMapper(HmiBindingPlan plan)
        {
            this.plan = plan;
        }

        public override FSharpOption<JsonNode> Invoke(KeyValuePair<string, Tuple<int, int>> kv)
        {
            JsonNodeOptions? nOptions = null;
            string work = kv.Key;
            // StringSplitOptions.None keeps empty segments, so "A..B" gives three parts. The first
            // part is always taken as the device name.
            string[] parts = work.Split('.', StringSplitOptions.None);
            string deviceName = parts[0];
            // The filter is built from the same parts and device, so it and the unit check below
            // agree on what the device is.
            FSharpOption<HmiPassiveApi> passiveApi = ListModule.TryFind<HmiPassiveApi>(new PassiveApiFilter(parts, deviceName), plan.PassiveApis);
            // The entry is kept if any unit belongs to the device, or if a passive API matched
            // even though no unit exists for that device.
            if (ListModule.Exists<HmiUnit>(new UnitDeviceFilter(deviceName), plan.Units) || passiveApi != null)
            {
                FSharpOption<string> passiveApiName = (passiveApi != null) ? FSharpOption<string>.Some(passiveApi.Value.Name) : null;
                if (parts == null)
                {
                    throw new ArgumentNullException("array");
                }

                if (parts.Length == 0)
                {
                    throw new ArgumentException(LanguagePrimitives.ErrorStrings.InputArrayEmptyString, "array");
                }

                string lastPart = parts[parts.Length - 1];
                // The api field prefers the matched passive API's Name. Otherwise it falls back to
                // the last key part: for "Press.Clamp" with only a unit named "Press", api is
                // "Clamp".
                string apiName = (passiveApiName != null) ? passiveApiName.Value : lastPart;
                // Item1 becomes "start" and Item2 becomes "finish", written as JSON numbers
                // unchanged.
                Tuple<int, int> span = kv.Value;
                int start = span.Item1;
                int finish = span.Item2;
                return FSharpOption<JsonNode>.Some(HostMils.ToJsonObject(
                    JsonFieldList.Cons(new JsonField("device", JsonValue.Create(deviceName, nOptions)),
                    JsonFieldList.Cons(new JsonField("api", JsonValue.Create(apiName, nOptions)),
                    JsonFieldList.Cons(new JsonField("work", JsonValue.Create(work, nOptions)),
                    JsonFieldList.Cons(new JsonField("start", JsonValue.Create(start, nOptions)),
                    JsonFieldList.Cons(new JsonField("finish", JsonValue.Create(finish, nOptions)),
                    JsonFieldList.Empty)))))));
            }

            // Null is F# None here, so the key produces no JSON node.
            return null;
        }
    }

    /// <summary>
    /// Turns a (name, flag) pair into a named boolean JSON field, used to build a unit lamp's
    /// outputs object.
    /// </summary>
    [Serializable]
    internal sealed class BoolPairToJson : FSharpFunc<Tuple<string, bool>, JsonField>
    {
        /// <summary>
        /// One shared instance suffices because the mapper holds no state.
        /// </summary>
        internal static readonly BoolPairToJson Instance = new BoolPairToJson();

        [DebuggerNonUserCode]
        internal BoolPairToJson()
        {
        }

        public override JsonField Invoke(Tuple<string, bool> tupledArg)
        {
            string name = tupledArg.Item1;
            bool value = tupledArg.Item2;
            JsonNodeOptions? nOptions = null;
            return new JsonField(name, JsonValue.Create(value, nOptions));
        }
    }

    /// <summary>
    /// Flattens an operator unit lamp into a JSON object of its lamp states, position, api and
    /// fault.
    /// </summary>
    [Serializable]
    internal sealed class UnitLampToJson : FSharpFunc<OperatorUnitLamp, JsonNode>
    {
        internal static readonly UnitLampToJson Instance = new UnitLampToJson();

        [DebuggerNonUserCode]
        internal UnitLampToJson()
        {
        }

        public override JsonNode Invoke(OperatorUnitLamp u)
        {
            JsonNodeOptions? nOptions = null;
            // The outputs list of (name, bool) pairs is mapped through BoolPairToJson and nested
            // as its own object, so each output name becomes a key holding its boolean.
            return HostMils.ToJsonObject(
                JsonFieldList.Cons(new JsonField("device", JsonValue.Create(u.Device, nOptions)),
                JsonFieldList.Cons(new JsonField("ret", JsonValue.Create(u.Return, nOptions)),
                JsonFieldList.Cons(new JsonField("adv", JsonValue.Create(u.Advance, nOptions)),
                JsonFieldList.Cons(new JsonField("mid", JsonValue.Create(u.Mid, nOptions)),
                JsonFieldList.Cons(new JsonField("going", JsonValue.Create(u.Going, nOptions)),
                JsonFieldList.Cons(new JsonField("position", JsonValue.Create(u.Position, nOptions)),
                JsonFieldList.Cons(new JsonField("api", JsonValue.Create(u.Api, nOptions)),
                JsonFieldList.Cons(new JsonField("fault", JsonValue.Create(u.Fault, nOptions)),
                JsonFieldList.Cons(new JsonField("outputs", HostMils.ToJsonObject(ListModule.Map<Tuple<string, bool>, JsonField>(BoolPairToJson.Instance, u.Outputs))),
                JsonFieldList.Empty))))))))));
        }
    }

    /// <summary>
    /// Builds the JSON status object for one operator API lamp: identity, state, code, request,
    /// completion count and queue flag.
    /// </summary>
    [Serializable]
    internal sealed class ApiLampToJson : FSharpFunc<OperatorApiLamp, JsonNode>
    {
        internal static readonly ApiLampToJson Instance = new ApiLampToJson();

        [DebuggerNonUserCode]
        internal ApiLampToJson()
        {
        }

        public override JsonNode Invoke(OperatorApiLamp a)
        {
            JsonNodeOptions? nOptions = null;
            JsonObject jsonObject = HostMils.ToJsonObject(
                JsonFieldList.Cons(new JsonField("api_id", JsonValue.Create(a.ApiId, nOptions)),
                JsonFieldList.Cons(new JsonField("state", JsonValue.Create(a.State, nOptions)),
                JsonFieldList.Cons(new JsonField("code", JsonValue.Create(a.Code, nOptions)),
                JsonFieldList.Cons(new JsonField("request_id", JsonValue.Create(a.RequestId, nOptions)),
                JsonFieldList.Cons(new JsonField("done_count", JsonValue.Create(a.DoneCount, nOptions)),
                JsonFieldList.Cons(new JsonField("queued", JsonValue.Create(a.Queued, nOptions)),
                JsonFieldList.Empty)))))));
            // A note field is added only for the exact code "INTERLOCK" with a non-empty Note.
            // Every other code leaves the object with its six base fields.
            if (string.Equals(a.Code, "INTERLOCK") && !string.Equals(a.Note, ""))
            {
                jsonObject["note"] = JsonValue.Create(a.Note, nOptions);
            }

            return jsonObject;
        }
    }

    /// <summary>
    /// Builds a named JSON field from a scalar value, leaving the value's JSON form to
    /// ControlMonitorRuntime.scalar.
    /// </summary>
    [Serializable]
    internal sealed class ScalarPairToJson : FSharpFunc<Tuple<string, ScalarValue>, JsonField>
    {
        internal static readonly ScalarPairToJson Instance = new ScalarPairToJson();

        [DebuggerNonUserCode]
        internal ScalarPairToJson()
        {
        }

        public override JsonField Invoke(Tuple<string, ScalarValue> tupledArg)
        {
            string name = tupledArg.Item1;
            ScalarValue value = tupledArg.Item2;
            return new JsonField(name, ControlMonitorRuntime.scalar(value));
        }
    }

    /// <summary>
    /// Expands a six-item work tuple into named JSON fields. The tuple order is work, work id,
    /// block generation, then the three flags: latch resume required, output intent and latch
    /// memory.
    /// </summary>
    [Serializable]
    internal sealed class WorkRecordToJson : FSharpFunc<Tuple<string, string, int, bool, bool, bool>, JsonNode>
    {
        internal static readonly WorkRecordToJson Instance = new WorkRecordToJson();

        [DebuggerNonUserCode]
        internal WorkRecordToJson()
        {
        }

        public override JsonNode Invoke(Tuple<string, string, int, bool, bool, bool> tupledArg)
        {
            string work = tupledArg.Item1;
            string workId = tupledArg.Item2;
            int blockGen = tupledArg.Item3;
            bool latchResumeRequired = tupledArg.Item4;
            bool outputIntent = tupledArg.Item5;
            bool latchMem = tupledArg.Item6;
            JsonNodeOptions? nOptions = null;
            return HostMils.ToJsonObject(
                JsonFieldList.Cons(new JsonField("work", JsonValue.Create(work, nOptions)),
                JsonFieldList.Cons(new JsonField("work_id", JsonValue.Create(workId, nOptions)),
                JsonFieldList.Cons(new JsonField("block_gen", JsonValue.Create(blockGen, nOptions)),
                JsonFieldList.Cons(new JsonField("latch_resume_required", JsonValue.Create(latchResumeRequired, nOptions)),
                JsonFieldList.Cons(new JsonField("output_intent", JsonValue.Create(outputIntent, nOptions)),
                JsonFieldList.Cons(new JsonField("latch_mem", JsonValue.Create(latchMem, nOptions)),
                JsonFieldList.Empty)))))));
        }
    }

    /// <summary>
    /// Builds a field keyed by the unit's device name whose value is its api. Mapping a list of
    /// units this way gives one device-to-api entry per unit.
    /// </summary>
    [Serializable]
    internal sealed class UnitDeviceApiPair : FSharpFunc<OperatorUnitLamp, JsonField>
    {
        internal static readonly UnitDeviceApiPair Instance = new UnitDeviceApiPair();

        [DebuggerNonUserCode]
        internal UnitDeviceApiPair()
        {
        }

        public override JsonField Invoke(OperatorUnitLamp u)
        {
            string device = u.Device;
            string api = u.Api;
            JsonNodeOptions? nOptions = null;
            return new JsonField(device, JsonValue.Create(api, nOptions));
        }
    }

    /// <summary>
    /// Builds the JSON for an auto-feed entry; its shape depends on whether the feed is waiting.
    /// </summary>
    [Serializable]
    internal sealed class AutoFeedToJson : FSharpFunc<OperatorAutoFeed, JsonNode>
    {
        internal static readonly AutoFeedToJson Instance = new AutoFeedToJson();

        [DebuggerNonUserCode]
        internal AutoFeedToJson()
        {
        }

        public override JsonNode Invoke(OperatorAutoFeed a)
        {
            FSharpOption<Tuple<string, string, FSharpList<OperatorStopTerm>>> waiting = a.Waiting;
            JsonNodeOptions? nOptions = null;
            // None means not waiting: the object carries only api_id plus an empty waiting string,
            // and withTerms is not called.
            if (waiting == null)
            {
                return HostMils.ToJsonObject(
                    JsonFieldList.Cons(new JsonField("api_id", JsonValue.Create(a.ApiId, nOptions)),
                    JsonFieldList.Cons(new JsonField("waiting", JsonValue.Create("", nOptions)),
                    JsonFieldList.Empty)));
            }

            // The waiting tuple holds what is awaited, a note and the stop terms. The terms are
            // handed to withTerms along with the base object, and its result is returned.
            FSharpList<OperatorStopTerm> terms = waiting.Value.Item3;
            string note = waiting.Value.Item2;
            string waitingFor = waiting.Value.Item1;
            return HostHmi.withTerms(terms, HostMils.ToJsonObject(
                JsonFieldList.Cons(new JsonField("api_id", JsonValue.Create(a.ApiId, nOptions)),
                JsonFieldList.Cons(new JsonField("waiting", JsonValue.Create(waitingFor, nOptions)),
                JsonFieldList.Cons(new JsonField("note", JsonValue.Create(note, nOptions)),
                JsonFieldList.Empty)))));
        }
    }

    /// <summary>
    /// Generic function value: each Specialize call yields a new ListLimitClosure for the requested
    /// element type, bound back to this shared specializer.
    /// </summary>
    [Serializable]
    internal sealed class ListLimitSpecializer : FSharpTypeFunc
    {
        internal static readonly ListLimitSpecializer Instance = new ListLimitSpecializer();

        [DebuggerNonUserCode]
        internal ListLimitSpecializer()
        {
        }

        [DebuggerNonUserCode]
        public override object Specialize<T>()
        {
            return new ListLimitClosure<T>(this);
        }
    }

    /// <summary>
    /// Two-argument closure that takes a limit and a list together, without building a curried
    /// intermediate.
    /// </summary>
    [Serializable]
    internal sealed class ListLimitClosure<T> : OptimizedClosures.FSharpFunc<int, FSharpList<T>, FSharpList<T>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ListLimitSpecializer Specializer;

        [DebuggerNonUserCode]
        internal ListLimitClosure(ListLimitSpecializer specializer)
        {
            Specializer = specializer;
        }

        /// <summary>
        /// Passes the limit and the list unchanged to ikt and returns its result.
        /// </summary>
        public override FSharpList<T> Invoke(int limit, FSharpList<T> items)
        {
            return ikt<T>(limit, items);
        }
    }

    /// <summary>
    /// Projects an operator request to its RequestId, for use where requests are mapped or keyed by
    /// id.
    /// </summary>
    [Serializable]
    internal sealed class RequestIdSelector : FSharpFunc<OperatorRequest, string>
    {
        internal static readonly RequestIdSelector Instance = new RequestIdSelector();

        [DebuggerNonUserCode]
        internal RequestIdSelector()
        {
        }

        public override string Invoke(OperatorRequest r)
        {
            return r.RequestId;
        }
    }

    [Serializable]
    internal sealed partial class ActiveRequestPredicate : FSharpFunc<OperatorRequest, bool>
    {
        /// <summary>
        /// Immutable F# set of request ids captured at construction; later changes to the caller's
        /// data cannot alter it.
        /// </summary>
        public FSharpSet<string> recentIds;

        [DebuggerNonUserCode]
        internal ActiveRequestPredicate(FSharpSet<string> recentIds)
        {
            this.recentIds = recentIds;
        }
    }
}
