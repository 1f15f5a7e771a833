using System;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostMils
{
    /// <summary>The name shown for a runtime work id: its authored id when one is known, else the id itself.</summary>
    internal static string DisplayIdOf(FSharpMap<string, string> displayedId, string workId)
    {
        FSharpOption<string> shown = MapModule.TryFind<string, string>(workId, displayedId);
        return shown == null ? workId : shown.Value;
    }

    /// <summary>
    /// The ds2/v1 edge filter: every passive step an edge leads from must be a runtime work, and
    /// passive token-reset pairs that fold away (IsTokenResetPair) are not kept. Call targets are
    /// the works any call binding targets, exposed API targets the works an API commands.
    /// </summary>
    internal static FSharpFunc<IrEdgeGroup, bool> requirePassiveSteps(AuthoringResult analysis, SdfDocument lowered, ControlProjectIr ir, FSharpMap<string, IrWork> runtimeWorks)
    {
        FSharpSet<string> callTargets = SetModule.OfSeq<string>(ir.Works.SelectMany(w => w.CallBindings).Select(cb => cb.TargetWorkId));
        FSharpSet<string> exposedApiTargets = SetModule.OfSeq<string>(ir.ApiCommandWorkIds);
        FSharpSet<string> unresolvedApiSystems = SetModule.Empty<string>();
        return new IsUnresolvedEdge(ir, false, runtimeWorks, callTargets, exposedApiTargets, unresolvedApiSystems);
    }

    /// <summary>ds2/v2: an edge outside the playing system is kept when all its sources are works of the IR.</summary>
    [Serializable]
    internal sealed class EdgeSourcesInWorksPredicate : FSharpFunc<IrEdgeGroup, bool>
    {
        public ControlProjectIr ir;

        internal EdgeSourcesInWorksPredicate(ControlProjectIr ir)
        {
            this.ir = ir;
        }

        public override bool Invoke(IrEdgeGroup edge) => edge.Sources.All(src => ir.Works.Any(w => string.Equals(w.Id, src.Ref)));
    }

    [Serializable]
    internal sealed class ActiveSystemMatcher : FSharpFunc<AuthoringSystem, bool>
    {
        public string systemId;

        internal ActiveSystemMatcher(string systemId)
        {
            this.systemId = systemId;
        }

        public override bool Invoke(AuthoringSystem system) => string.Equals(system.id, systemId) && string.Equals(system.kind, "active");
    }

    [Serializable]
    internal sealed class SystemIdMatcher : FSharpFunc<AuthoringWork, bool>
    {
        public string systemId;

        internal SystemIdMatcher(string systemId)
        {
            this.systemId = systemId;
        }

        public override bool Invoke(AuthoringWork work) => string.Equals(work.systemId, systemId);
    }

    /// <summary>A passive work named by an observe: its qualified id, or the project-qualified reference.</summary>
    [Serializable]
    internal sealed class PassiveObserveWorkMatcher : FSharpFunc<IrWork, bool>
    {
        public string projectName;
        public IrScopedObserve observation;
        public string reference;
        public string qualified;

        internal PassiveObserveWorkMatcher(string projectName, IrScopedObserve observation, string reference, string qualified)
        {
            this.projectName = projectName;
            this.observation = observation;
            this.reference = reference;
            this.qualified = qualified;
        }

        public override bool Invoke(IrWork work)
        {
            return work.SystemKind.Equals(SystemKind.PassiveSystem, LanguagePrimitives.GenericEqualityComparer)
                && (string.Equals(work.QualifiedId, qualified) || string.Equals(work.QualifiedId, projectName + "." + reference));
        }
    }

    /// <summary>An edge group's index with the authored edge ids of its group (its uid when none is authored).</summary>
    [Serializable]
    internal sealed class EdgeIndexMapper : FSharpFunc<IrEdgeGroup, Tuple<int, FSharpList<string>>>
    {
        public AuthoringResult analysis;
        public FSharpMap<string, string> displayedId;

        internal EdgeIndexMapper(AuthoringResult analysis, FSharpMap<string, string> displayedId)
        {
            this.analysis = analysis;
            this.displayedId = displayedId;
        }

        public override Tuple<int, FSharpList<string>> Invoke(IrEdgeGroup edge)
        {
            string[] ids = analysis.edges.Where(e => string.Equals(e.groupId, edge.Uid)).Select(e => e.id).ToArray();
            return Tuple.Create(edge.EdgeIndex, ids.Length == 0 ? FSharpList<string>.Cons(edge.Uid, FSharpList<string>.Empty) : ListModule.OfArray(ids));
        }
    }

    [Serializable]
    internal sealed class MilsWorkStateJsonSerializer : FSharpFunc<MilsWorkState, JsonObject>
    {
        public FSharpMap<string, string> displayedId;

        internal MilsWorkStateJsonSerializer(FSharpMap<string, string> displayedId)
        {
            this.displayedId = displayedId;
        }

        public override JsonObject Invoke(MilsWorkState w)
        {
            return ToJsonObject(ListModule.OfArray(new[]
            {
                Tuple.Create("workId", (JsonNode)JsonValue.Create(DisplayIdOf(displayedId, w.WorkId))),
                Tuple.Create("phase", (JsonNode)JsonValue.Create(w.Phase)),
                Tuple.Create("execId", (JsonNode)JsonValue.Create(w.ExecId)),
                Tuple.Create("elapsedMs", (JsonNode)JsonValue.Create(w.ElapsedMs))
            }));
        }
    }

    [Serializable]
    internal sealed class CallStateJsonMapper : FSharpFunc<MilsCallState, JsonObject>
    {
        public FSharpMap<string, string> displayedId;

        internal CallStateJsonMapper(FSharpMap<string, string> displayedId)
        {
            this.displayedId = displayedId;
        }

        public override JsonObject Invoke(MilsCallState c)
        {
            return ToJsonObject(ListModule.OfArray(new[]
            {
                Tuple.Create("callId", (JsonNode)JsonValue.Create(c.CallId)),
                Tuple.Create("callerWorkId", (JsonNode)JsonValue.Create(DisplayIdOf(displayedId, c.CallerWorkId))),
                Tuple.Create("targetWorkId", (JsonNode)JsonValue.Create(DisplayIdOf(displayedId, c.TargetWorkId))),
                Tuple.Create("phase", (JsonNode)JsonValue.Create(c.Phase)),
                Tuple.Create("callerExecId", (JsonNode)JsonValue.Create(c.CallerExecId)),
                Tuple.Create("targetExecId", (JsonNode)JsonValue.Create(c.TargetExecId))
            }));
        }
    }

    [Serializable]
    internal sealed class JsonStringNodeConverter : FSharpFunc<string, JsonNode>
    {
        internal static readonly JsonStringNodeConverter Instance = new JsonStringNodeConverter();
        public override JsonNode Invoke(string s) => JsonValue.Create(s);
    }

    [Serializable]
    internal sealed class EdgesByIndexLookup : FSharpFunc<int, FSharpList<string>>
    {
        public FSharpMap<int, FSharpList<string>> edgesByIndex;

        internal EdgesByIndexLookup(FSharpMap<int, FSharpList<string>> edgesByIndex)
        {
            this.edgesByIndex = edgesByIndex;
        }

        public override FSharpList<string> Invoke(int index)
        {
            FSharpOption<FSharpList<string>> ids = MapModule.TryFind<int, FSharpList<string>>(index, edgesByIndex);
            return ids == null ? FSharpList<string>.Empty : ids.Value;
        }
    }

    [Serializable]
    internal sealed class DisplayIdJsonMapper : FSharpFunc<string, JsonNode>
    {
        public FSharpMap<string, string> displayedId;

        internal DisplayIdJsonMapper(FSharpMap<string, string> displayedId)
        {
            this.displayedId = displayedId;
        }

        public override JsonNode Invoke(string workId) => JsonValue.Create(DisplayIdOf(displayedId, workId));
    }

    internal sealed partial class ApiTupleJsonMapper
    {
        public FSharpMap<string, string> displayedId;

        internal ApiTupleJsonMapper(FSharpMap<string, string> displayedId)
        {
            this.displayedId = displayedId;
        }
    }
}
