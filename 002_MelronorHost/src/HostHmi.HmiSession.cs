/*
 * Turns HMI binding-plan records (lamps, manual rows, control-bar bindings, plan checks, stop
 * terms and their signals) into JSON objects, each mapper building an ordered list of key/node
 * pairs and handing it to ToJsonObject. A set of predicate function objects selects items by exact
 * string match on a role, binding kind, row status or diagnostic severity, and ApiCountByRole uses
 * ApiRoleFilter to count APIs per role. ScalarEvaluator evaluates scalar expressions against a
 * fixed variable map. HmiSession bundles a plan, a MILS preparation, an operator session and an
 * authoring result as one immutable record with structural equality and hashing.
 */
using System;
using System.Collections;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, System.Text.Json.Nodes.JsonNode>>;
using static Melronor.Host.HostMils;
using Melronor.Runtime;
namespace Melronor.Host;
public static partial class HostHmi
{
    internal sealed class LampJsonMapper : FSharpFunc<Melronor.Ir.HmiLamp, JsonNode>
    {
        internal LampJsonMapper() { }
        /// <summary>
        /// Keys are emitted in the cons order shown, so the JSON object lists id, kind, source and
        /// expr in that order.
        /// </summary>
        public override JsonNode Invoke(Melronor.Ir.HmiLamp l) { return ToJsonObject(Cons(Tuple.Create("id", (JsonNode)JsonValue.Create(l.Id)), Cons(Tuple.Create("kind", (JsonNode)JsonValue.Create(l.Kind)), Cons(Tuple.Create("source", (JsonNode)JsonValue.Create(l.Source)), Cons(Tuple.Create("expr", (JsonNode)JsonValue.Create(l.Expr)), Empty))))); }
        /// <summary>
        /// The mapper holds no state, so this one shared instance can be reused by every caller.
        /// </summary>
        internal static readonly LampJsonMapper Instance = new LampJsonMapper();
    }

    internal sealed class ManualRowJsonMapper : FSharpFunc<Melronor.Ir.HmiManualRow, JsonNode>
    {
        internal ManualRowJsonMapper() { }
        public override JsonNode Invoke(Melronor.Ir.HmiManualRow r) {
            // An ActiveApi equal to "" is written as a JSON null rather than an empty string, so
            // the HMI can tell "no active API" apart from a real name; every other field is copied
            // as-is.
            return ToJsonObject(Cons(Tuple.Create("row", (JsonNode)JsonValue.Create(r.Row)), Cons(Tuple.Create("device", (JsonNode)JsonValue.Create(r.Device)), Cons(Tuple.Create("side", (JsonNode)JsonValue.Create(r.Side)), Cons(Tuple.Create("label", (JsonNode)JsonValue.Create(r.Label)), Cons(Tuple.Create("device_api", (JsonNode)JsonValue.Create(r.DeviceApi)), Cons(Tuple.Create("device_work", (JsonNode)JsonValue.Create(r.DeviceWork)), Cons(Tuple.Create("active_api", string.Equals(r.ActiveApi, "") ? null : (JsonNode)JsonValue.Create(r.ActiveApi)), Cons(Tuple.Create("jog_mode", (JsonNode)JsonValue.Create(r.JogMode)), Cons(Tuple.Create("status", (JsonNode)JsonValue.Create(r.Status)), Cons(Tuple.Create("reason", (JsonNode)JsonValue.Create(r.Reason)), Empty)))))))))));
        }
        internal static readonly ManualRowJsonMapper Instance = new ManualRowJsonMapper();
    }

    internal sealed class ControlBarBindingToJson : FSharpFunc<Melronor.Ir.HmiControlBarBinding, JsonNode>
    {
        internal ControlBarBindingToJson() { }
        /// <summary>
        /// Binds is emitted unchanged; ApiBindingFilter later relies on its value being exactly
        /// "api" to select API-bound buttons.
        /// </summary>
        public override JsonNode Invoke(Melronor.Ir.HmiControlBarBinding c) { return ToJsonObject(Cons(Tuple.Create("button", (JsonNode)JsonValue.Create(c.Button)), Cons(Tuple.Create("tag", (JsonNode)JsonValue.Create(c.Tag)), Cons(Tuple.Create("binds", (JsonNode)JsonValue.Create(c.Binds)), Cons(Tuple.Create("target", (JsonNode)JsonValue.Create(c.Target)), Empty))))); }
        internal static readonly ControlBarBindingToJson Instance = new ControlBarBindingToJson();
    }

    internal sealed class PlanCheckJsonMapper : FSharpFunc<Melronor.Ir.HmiPlanCheck, JsonNode>
    {
        internal PlanCheckJsonMapper() { }
        /// <summary>
        /// Produces a three-key object (level, code, message) per plan check, with no filtering by
        /// level here.
        /// </summary>
        public override JsonNode Invoke(Melronor.Ir.HmiPlanCheck c) { return ToJsonObject(Cons(Tuple.Create("level", (JsonNode)JsonValue.Create(c.Level)), Cons(Tuple.Create("code", (JsonNode)JsonValue.Create(c.Code)), Cons(Tuple.Create("message", (JsonNode)JsonValue.Create(c.Message)), Empty)))); }
        internal static readonly PlanCheckJsonMapper Instance = new PlanCheckJsonMapper();
    }

    internal sealed class ApiRoleFilter : FSharpFunc<Melronor.Ir.HmiApiBinding, bool>
    {
        /// <summary>
        /// Captured role that each binding is compared against; the match is ordinal and
        /// case-sensitive, so "Start" and "start" are different roles.
        /// </summary>
        public string role;
        internal ApiRoleFilter(string role) { this.role = role; }
        public override bool Invoke(Melronor.Ir.HmiApiBinding a) { return string.Equals(a.Role, role); }
    }

    /// <summary>
    /// Maps a role name to a (role, count) pair, e.g. with Apis whose roles are start, stop, start,
    /// Invoke("start") yields ("start", 2) and an unknown role yields ("unknown", 0).
    /// </summary>
    internal sealed class ApiCountByRole : FSharpFunc<string, Tuple<string, JsonNode>>
    {
        public Melronor.Ir.HmiBindingPlan plan;
        internal ApiCountByRole(Melronor.Ir.HmiBindingPlan plan) { this.plan = plan; }
        public override Tuple<string, JsonNode> Invoke(string role)
        {
            // The whole Apis list is filtered again for every role asked for, so the cost grows
            // with roles times APIs; only the length of the filtered list is used.
            int count = ListModule.Filter(new ApiRoleFilter(role), plan.Apis).Length;
            return Tuple.Create(role, (JsonNode)JsonValue.Create(count));
        }
    }

    internal sealed class ApiBindingFilter : FSharpFunc<Melronor.Ir.HmiControlBarBinding, bool>
    {
        internal ApiBindingFilter() { }
        /// <summary>
        /// Only bindings whose Binds is exactly "api" pass; any other binding kind, or a different
        /// case, is rejected.
        /// </summary>
        public override bool Invoke(Melronor.Ir.HmiControlBarBinding c) { return string.Equals(c.Binds, "api"); }
        internal static readonly ApiBindingFilter Instance = new ApiBindingFilter();
    }

    internal sealed class BoundRowFilter : FSharpFunc<Melronor.Ir.HmiManualRow, bool>
    {
        internal BoundRowFilter() { }
        /// <summary>
        /// Matches rows with Status exactly "bound"; together with the "not_applicable" and
        /// "unbound" predicates below it lets callers count rows by status, and a row with any
        /// other status matches none of the three.
        /// </summary>
        public override bool Invoke(Melronor.Ir.HmiManualRow r) { return string.Equals(r.Status, "bound"); }
        internal static readonly BoundRowFilter Instance = new BoundRowFilter();
    }

    internal sealed class ManualNotApplicablePredicate : FSharpFunc<Melronor.Ir.HmiManualRow, bool>
    {
        internal ManualNotApplicablePredicate() { }
        public override bool Invoke(Melronor.Ir.HmiManualRow r) { return string.Equals(r.Status, "not_applicable"); }
        internal static readonly ManualNotApplicablePredicate Instance = new ManualNotApplicablePredicate();
    }

    internal sealed class ManualUnboundPredicate : FSharpFunc<Melronor.Ir.HmiManualRow, bool>
    {
        internal ManualUnboundPredicate() { }
        public override bool Invoke(Melronor.Ir.HmiManualRow r) { return string.Equals(r.Status, "unbound"); }
        internal static readonly ManualUnboundPredicate Instance = new ManualUnboundPredicate();
    }

    internal sealed class ErrorDiagnosticFilter : FSharpFunc<Melronor.Core.AuthoringDiagnostic, bool>
    {
        internal ErrorDiagnosticFilter() { }
        /// <summary>
        /// Keeps only diagnostics whose severity is exactly "error"; warnings and other severities
        /// are dropped.
        /// </summary>
        public override bool Invoke(Melronor.Core.AuthoringDiagnostic d) { return string.Equals(d.severity, "error"); }
        internal static readonly ErrorDiagnosticFilter Instance = new ErrorDiagnosticFilter();
    }

    internal sealed class ScalarEvaluator : FSharpFunc<Melronor.Ir.ScalarExpression, FSharpResult<Melronor.Ir.ScalarValue, Melronor.Ir.TypedInputError>>
    {
        /// <summary>
        /// Variable map fixed at construction; every expression this instance evaluates sees the
        /// same values.
        /// </summary>
        public FSharpMap<string, Melronor.Ir.ScalarValue> environment;
        internal ScalarEvaluator(FSharpMap<string, Melronor.Ir.ScalarValue> environment) { this.environment = environment; }
        public override FSharpResult<Melronor.Ir.ScalarValue, Melronor.Ir.TypedInputError> Invoke(Melronor.Ir.ScalarExpression expression)
        {
            // Evaluation failures come back as an error Result from TypedInput.evaluate rather
            // than being thrown here.
            return Melronor.Ir.TypedInput.evaluate(environment, expression);
        }
    }

    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class HmiSession : IEquatable<HmiSession>, IStructuralEquatable
    {
        internal Melronor.Ir.HmiBindingPlan plan;
        internal HostMils.MilsSessionPreparation preparation;
        internal Melronor.Runtime.OperatorSession operatorSession;
        internal Melronor.Core.AuthoringResult analysisResult;

        public Melronor.Ir.HmiBindingPlan Plan => plan;
        public HostMils.MilsSessionPreparation Prep => preparation;
        public Melronor.Runtime.OperatorSession Session => operatorSession;
        public Melronor.Core.AuthoringResult Analysis => analysisResult;

        public HmiSession(Melronor.Ir.HmiBindingPlan plan, HostMils.MilsSessionPreparation prep, Melronor.Runtime.OperatorSession session, Melronor.Core.AuthoringResult analysis)
        {
            this.plan = plan;
            preparation = prep;
            operatorSession = session;
            analysisResult = analysis;
        }

        public override string ToString()
        {
            // Renders the record with F# "%+A" structured formatting, which prints field names and
            // nested values.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<HmiSession, string>>(new PrintfFormat<FSharpFunc<HmiSession, string>, Unit, string, string, HmiSession>("%+A")).Invoke(this);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Fields are folded in reverse declaration order, analysis first and plan last; each
            // step adds a fixed constant, the field hash and the previous hash shifted left 6 and
            // right 2. Starting from 0, the first step gives the constant plus the analysis hash,
            // and later steps mix in the earlier result. Integer overflow wraps silently in this
            // unchecked arithmetic.
            hash = -1640531527 + (analysisResult.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            // The operator session is hashed through the generic F# hashing helper with the same
            // comparer, so its hash follows the comparer's structural rules.
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, operatorSession) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (preparation.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (plan.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public override int GetHashCode()
        {
            // The parameterless hash uses F#'s generic equality comparer, so it agrees with the
            // structural Equals(object, comp) path.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(HmiSession obj, IEqualityComparer comp)
        {
            if (obj == null) return false;
            // Compares plan, preparation, operator session and analysis in that order and stops at
            // the first mismatch.
            return plan.Equals((object)obj.plan, comp)
                && preparation.Equals(obj.preparation, comp)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, operatorSession, obj.operatorSession)
                && analysisResult.Equals((object)obj.analysisResult, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // Any object that is not an HmiSession, including null, compares as unequal.
            return obj is HmiSession other && Equals(other, comp);
        }

        public bool Equals(HmiSession obj)
        {
            if (obj == null) return false;
            // Uses the same field order as the comparer overload, but the operator session goes
            // through F#'s ER equality, which treats floating-point NaN as equal to itself.
            return plan.Equals(obj.plan)
                && preparation.Equals(obj.preparation)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(operatorSession, obj.operatorSession)
                && analysisResult.Equals(obj.analysisResult);
        }

        public override bool Equals(object obj)
        {
            return obj is HmiSession other && Equals(other);
        }
    }

    internal sealed class SignalToJson : FSharpFunc<Tuple<string, Melronor.Ir.ScalarValue>, JsonNode>
    {
        internal SignalToJson() { }
        public override JsonNode Invoke(Tuple<string, Melronor.Ir.ScalarValue> tupledArg)
        {
            string name = tupledArg.Item1;
            Melronor.Ir.ScalarValue value = tupledArg.Item2;
            // Each (name, value) pair becomes a two-key object, with the scalar turned into a JSON
            // node by ControlMonitorRuntime.scalar.
            return ToJsonObject(Cons(Tuple.Create("name", (JsonNode)JsonValue.Create(name)), Cons(Tuple.Create("value", ControlMonitorRuntime.scalar(value)), Empty)));
        }
        internal static readonly SignalToJson Instance = new SignalToJson();
    }

    internal sealed class StopTermJsonMapper : FSharpFunc<Melronor.Runtime.OperatorStopTerm, JsonNode>
    {
        internal StopTermJsonMapper() { }
        public override JsonNode Invoke(Melronor.Runtime.OperatorStopTerm t)
        {
            // Signals are converted in list order, so the JSON array keeps the order of t.Signals;
            // an empty list gives an empty array.
            FSharpList<JsonNode> signals = ListModule.Map(SignalToJson.Instance, t.Signals);
            return ToJsonObject(Cons(Tuple.Create("term", (JsonNode)JsonValue.Create(t.Term)), Cons(Tuple.Create("kind", (JsonNode)JsonValue.Create(t.Kind)), Cons(Tuple.Create("signals", (JsonNode)new JsonArray(ListModule.ToArray(signals))), Empty))));
        }
        internal static readonly StopTermJsonMapper Instance = new StopTermJsonMapper();
    }
}
