/*
 * Applies a playback command to a live panel: it checks the playing flag, the speed and the
 * scan-advance count, updates the clock state, steps scans while paused, bumps the revision and
 * records the command under its key. The Unsupported exception carries the error code and detail
 * for each rejection. The remaining classes are function objects that turn HMI model values
 * (interlocks, API bindings, passive APIs, units, buttons) into JSON objects through ToJsonObject.
 * The mappers without state share a static Instance, while ApiBindingJsonMapper keeps a binding
 * plan so it can mark which APIs this panel's controller may request.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Host.HostMils;
using Melronor.Export.Abstractions;

namespace Melronor.Host;

public static partial class HostHmi
{
    internal static void HandlePlaybackCommand(JsonObject args, LivePanel panel, string commandId, string key, string payload, Unit unitVar)
    {
        // Only commands with a non-empty id are recorded. The 4096-entry cap is checked here,
        // before any panel field is written, so a command rejected for this reason leaves the
        // panel unchanged.
        bool commandLimitReached = (!string.Equals(commandId, "")) && (panel.Commands2.Count >= 4096);
        if (commandLimitReached)
        {
            throw new Unsupported("HMI-ECOMMAND-LIMIT", "Open a new session to issue more commands.");
        }

        bool playing = strictBool(args, "playing", panel.Playing2);
        double speed;
        // If "speed" is absent, the current panel speed is kept. If it is present, it must be a
        // JSON value that reads as a finite double in the inclusive range 0.25 to 8. For example,
        // 8 is accepted and 8.5 fails with the range message. An object or array fails with the
        // "numeric" message.
        if (args.ContainsKey("speed"))
        {
            if (args["speed"] is JsonValue jsonValue)
            {
                if (jsonValue.TryGetValue<double>(out var value) && double.IsFinite(value) && value >= 0.25 && value <= 8.0)
                {
                    speed = value;
                }
                else
                {
                    throw new Unsupported("HMI-ETYPE", "speed must be between 0.25 and 8.");
                }
            }
            else
            {
                throw new Unsupported("HMI-ETYPE", "speed must be numeric.");
            }
        }
        else
        {
            speed = panel.Speed2;
        }

        // The advance count is the number of scans to step in this command, with 0 meaning no
        // stepping.
        int n = strictInt(args, "advance", 0, 0, 20000);
        // Stepping is judged against the requested playing state, not the panel's current one. A
        // command that resumes play and also asks for an advance is rejected before anything
        // changes.
        bool steppingWhilePlaying = n > 0 && playing;
        if (steppingWhilePlaying)
        {
            throw new Unsupported("HMI-ECLOCK", "Pause the clock before stepping scans.");
        }

        // Resume is true only on a transition from paused to playing. A command that keeps an
        // already running clock running does not count.
        bool resume = playing && !panel.Playing2;
        panel.Playing = playing;
        panel.Speed = speed;
        // Carry is cleared on every playback command, including one that only changes the speed.
        panel.Carry = 0.0;
        // On resume, the tick origin is set to the current Stopwatch timestamp. When paused, the
        // origin is cleared to 0. If the clock was already playing and stays playing, the existing
        // origin is left as it is.
        if (resume)
        {
            panel.LastTickTicks = Stopwatch.GetTimestamp();
        }
        else
        {
            if (!playing)
            {
                panel.LastTickTicks = 0L;
            }
        }

        // This runs only while paused, because the check above rejects advance > 0 combined with
        // playing.
        if (n > 0)
        {
            advanceLive(panel, n);
        }

        // The revision is incremented once per accepted command, after the clock and stepping
        // changes.
        panel.Revision = panel.Revision2 + 1;
        if (!string.Equals(commandId, ""))
        {
            bool limitReached = panel.Commands2.Count >= 4096;
            if (limitReached)
            {
                throw new Unsupported("HMI-ECOMMAND-LIMIT", "Open a new session to issue more commands.");
            }

            // The entry pairs the raw payload with an empty JSON object and is stored under key.
            // Reusing an existing key overwrites that entry instead of adding one, so the count
            // does not grow.
            panel.Commands2[key] = Tuple.Create(payload, new JsonObject());
        }
    }

    /// <summary>
    /// Error raised for rejected HMI commands, carrying a code such as "HMI-ETYPE" and a
    /// user-facing detail. Equality and hashing use only these two strings.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Exception)]
    internal class Unsupported : Exception, IStructuralEquatable
    {
        internal string code;

        internal string detail;

        internal string Data0
        {
            get
            {
                return code;
            }
        }

        internal string Data1
        {
            get
            {
                return detail;
            }
        }

        /// <summary>
        /// The message is the F# structured "%+A" rendering of the whole exception value, not the
        /// detail string alone.
        /// </summary>
        public override string Message
        {
            get
            {
                return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Unsupported, string>, Unit, string, string, Unsupported>("%+A")).Invoke(this);
            }
        }

        /// <summary>
        /// Starts from 0 and folds in detail, then code. Each step adds the field's hash to a
        /// shifted copy of the running value, then adds a fixed constant. A null field contributes
        /// 0.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hashAccumulator = 0;
            hashAccumulator = -1640531527 + (((detail != null) ? detail.GetHashCode() : 0) + ((hashAccumulator << 6) + (hashAccumulator >> 2)));
            hashAccumulator = -1640531527 + (((code != null) ? code.GetHashCode() : 0) + ((hashAccumulator << 6) + (hashAccumulator >> 2)));
            return hashAccumulator;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Returns false for null or for any exception that is not Unsupported. Otherwise it
        /// compares code, then detail, with ordinal string equality.
        /// </summary>
        internal bool Equals(Exception obj, IEqualityComparer comp)
        {
            if (!(obj != null))
            {
                return false;
            }

            if (!(obj is Unsupported unsupported))
            {
                return false;
            }

            if (!string.Equals(code, unsupported.code))
            {
                return false;
            }

            return string.Equals(detail, unsupported.detail);
        }

        /// <summary>
        /// Non-exception objects are not equal. Exceptions go through the comparer-aware overload
        /// above.
        /// </summary>
        public bool Equals(object? obj, IEqualityComparer comp)
        {
            return (obj is Exception other) && Equals(other, comp);
        }

        internal bool Equals(Exception obj)
        {
            return Equals(obj, LanguagePrimitives.GenericEqualityComparer);
        }

        public override bool Equals(object? obj)
        {
            return (obj is Exception obj2) && Equals(obj2);
        }

        /// <summary>
        /// Stores the code and the detail in that order.
        /// </summary>
        internal Unsupported(string data0, string data1)
        {
            code = data0;
            detail = data1;
        }

        /// <summary>
        /// With this constructor, code and detail stay null, and both hash as 0.
        /// </summary>
        internal Unsupported()
            : base()
        {
        }

        protected Unsupported(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    internal sealed class StringToJsonNode : FSharpFunc<string, JsonNode>
    {
        internal static readonly StringToJsonNode Instance = new StringToJsonNode();

        [DebuggerNonUserCode]
        internal StringToJsonNode()
        {
        }

        /// <summary>
        /// Wraps the text as a JSON string value.
        /// </summary>
        public override JsonNode Invoke(string text)
        {
            return JsonValue.Create(text);
        }
    }

    [Serializable]
    internal sealed class AuthoringInterlockToJson : FSharpFunc<AuthoringInterlock, JsonNode>
    {
        internal static readonly AuthoringInterlockToJson Instance = new AuthoringInterlockToJson();

        [DebuggerNonUserCode]
        internal AuthoringInterlockToJson()
        {
        }

        public override JsonNode Invoke(AuthoringInterlock interlock)
        {
            // An empty reason is passed to ToJsonObject as a null node instead of an empty string.
            JsonNode reason = string.Equals(interlock.reason, "") ? null : JsonValue.Create(interlock.reason);
            return ToJsonObject(ListModule.OfArray(new[]
            {
                new Tuple<string, JsonNode>("expr", JsonValue.Create(interlock.expr)),
                new Tuple<string, JsonNode>("reason", reason)
            }));
        }
    }

    [Serializable]
    internal sealed class ApiBindingJsonMapper : FSharpFunc<HmiApiBinding, JsonNode>
    {
        /// <summary>
        /// The plan whose Controller decides whether each mapped binding can be requested from this
        /// panel.
        /// </summary>
        public HmiBindingPlan plan;

        [DebuggerNonUserCode]
        internal ApiBindingJsonMapper(HmiBindingPlan plan)
        {
            this.plan = plan;
        }

        public override JsonNode Invoke(HmiApiBinding binding)
        {
            JsonObject json = apiToJson(binding);
            // A request is available only when the binding's owner system equals the plan's
            // controller, compared ordinally. For example, with controller "C1" and owner "C2",
            // request_available is false.
            json["request_available"] = JsonValue.Create(string.Equals(binding.OwnerSystem, plan.Controller));
            // The reason is empty when the request is available. Otherwise it names the panel's
            // own controller; for controller "C1" it ends "this panel operates C1.".
            string reason = string.Equals(binding.OwnerSystem, plan.Controller)
                ? ""
                : string.Concat("This API belongs to another Active controller; this panel operates ", plan.Controller, ".");
            json["unavailable_reason"] = JsonValue.Create(reason);
            return json;
        }
    }

    [Serializable]
    internal sealed class PassiveApiJsonMapper : FSharpFunc<HmiPassiveApi, JsonNode>
    {
        internal static readonly PassiveApiJsonMapper Instance = new PassiveApiJsonMapper();

        [DebuggerNonUserCode]
        internal PassiveApiJsonMapper()
        {
        }

        public override JsonNode Invoke(HmiPassiveApi passive)
        {
            // An empty manual row becomes a null node. The owner kind is always written as
            // "passive", and the active callers go out as a JSON array of strings built by
            // ReportHelpers.strings.
            JsonNode manualRow = string.Equals(passive.ManualRow, "") ? null : JsonValue.Create(passive.ManualRow);
            return ToJsonObject(ListModule.OfArray(new[]
            {
                new Tuple<string, JsonNode>("api_id", JsonValue.Create(passive.ApiId)),
                new Tuple<string, JsonNode>("name", JsonValue.Create(passive.Name)),
                new Tuple<string, JsonNode>("owner_system", JsonValue.Create(passive.OwnerSystem)),
                new Tuple<string, JsonNode>("owner_kind", JsonValue.Create("passive")),
                new Tuple<string, JsonNode>("work", JsonValue.Create(passive.Work)),
                new Tuple<string, JsonNode>("exposure", JsonValue.Create(passive.Exposure)),
                new Tuple<string, JsonNode>("unit_side", JsonValue.Create(passive.UnitSide)),
                new Tuple<string, JsonNode>("manual_row", manualRow),
                new Tuple<string, JsonNode>("active_callers", (JsonNode)ReportHelpers.strings(passive.ActiveCallers))
            }));
        }
    }

    [Serializable]
    internal sealed class UnitJsonMapper : FSharpFunc<HmiUnit, JsonNode>
    {
        internal static readonly UnitJsonMapper Instance = new UnitJsonMapper();

        [DebuggerNonUserCode]
        internal UnitJsonMapper()
        {
        }

        public override JsonNode Invoke(HmiUnit unit)
        {
            // Copies each HMI unit field into a snake_case key, including the analog flag as a
            // JSON boolean.
            return ToJsonObject(ListModule.OfArray(new[]
            {
                new Tuple<string, JsonNode>("device", JsonValue.Create(unit.Device)),
                new Tuple<string, JsonNode>("slot_kind", JsonValue.Create(unit.SlotKind)),
                new Tuple<string, JsonNode>("return_work", JsonValue.Create(unit.ReturnWork)),
                new Tuple<string, JsonNode>("return_api", JsonValue.Create(unit.ReturnApi)),
                new Tuple<string, JsonNode>("advance_work", JsonValue.Create(unit.AdvanceWork)),
                new Tuple<string, JsonNode>("advance_api", JsonValue.Create(unit.AdvanceApi)),
                new Tuple<string, JsonNode>("mid_work", JsonValue.Create(unit.MidWork)),
                new Tuple<string, JsonNode>("mid_api", JsonValue.Create(unit.MidApi)),
                new Tuple<string, JsonNode>("origin_work", JsonValue.Create(unit.OriginWork)),
                new Tuple<string, JsonNode>("rearm_work", JsonValue.Create(unit.RearmWork)),
                new Tuple<string, JsonNode>("is_analog", JsonValue.Create(unit.IsAnalog))
            }));
        }
    }

    [Serializable]
    internal sealed class ButtonJsonMapper : FSharpFunc<HmiButton, JsonNode>
    {
        internal static readonly ButtonJsonMapper Instance = new ButtonJsonMapper();

        [DebuggerNonUserCode]
        internal ButtonJsonMapper()
        {
        }

        public override JsonNode Invoke(HmiButton button)
        {
            // Copies each button field into a snake_case key. Admission is a string collection,
            // converted with ReportHelpers.strings, and min and max are written as-is.
            return ToJsonObject(ListModule.OfArray(new[]
            {
                new Tuple<string, JsonNode>("id", JsonValue.Create(button.Id)),
                new Tuple<string, JsonNode>("kind", JsonValue.Create(button.Kind)),
                new Tuple<string, JsonNode>("target", JsonValue.Create(button.Target)),
                new Tuple<string, JsonNode>("role", JsonValue.Create(button.Role)),
                new Tuple<string, JsonNode>("admission", (JsonNode)ReportHelpers.strings(button.Admission)),
                new Tuple<string, JsonNode>("lifetime", JsonValue.Create(button.Lifetime)),
                new Tuple<string, JsonNode>("input", JsonValue.Create(button.Input)),
                new Tuple<string, JsonNode>("observe", JsonValue.Create(button.Observe)),
                new Tuple<string, JsonNode>("command", JsonValue.Create(button.Command)),
                new Tuple<string, JsonNode>("variable", JsonValue.Create(button.Variable)),
                new Tuple<string, JsonNode>("min", JsonValue.Create(button.Min)),
                new Tuple<string, JsonNode>("max", JsonValue.Create(button.Max))
            }));
        }
    }
}
