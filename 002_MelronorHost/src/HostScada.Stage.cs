using System;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostScada
{
    /// <summary>
    /// The SCADA stage of a source: the 2D scene with its devices laid out below the step lanes,
    /// each device's asset kind taken from <paramref name="extraSignals"/> (device name, asset
    /// kind id) where given and valid, else from the heuristic; invalid pairs become warnings. The
    /// steps carry a sequential timeline (each step starts when the one before finishes), and the
    /// MODEL execution of the source (HostMils, at most scansOpt scans) is attached as "mils". A
    /// source with error diagnostics answers REJECTED with them.
    /// </summary>
    public static JsonObject stageFromSource(string source, FSharpOption<int> scansOpt, FSharpList<Tuple<string, string>> extraSignals)
    {
        var resp = new JsonObject { ["schema"] = "melronor-scada-stage/1" };
        Tuple<SdfDocument, FSharpList<Diagnostic>> pair = CoreEngine.parseAndAnalyzeDs2(source ?? "");
        FSharpList<Diagnostic> errors = ListModule.Filter<Diagnostic>(DiagnosticPredicate.Default, pair.Item2);
        if (errors.TailOrNull is not null)
            return rejectedJson(resp, errors);
        ControlProjectIr ir = IrLowering.lowerSdfToIr(pair.Item1, 10);
        Scene2d scene = buildScene2d(ir);

        FSharpSet<string> knownKeys = new FSharpSet<string>(ListModule.Map<DeviceInst, string>(DeviceNameSelector.Instance, scene.DeviceList));
        FSharpList<Tuple<string, string>> requested = ListModule.Map(TupleKeyTrimmer.Instance, extraSignals ?? FSharpList<Tuple<string, string>>.Empty);
        FSharpMap<string, AssetKind> explicitKinds = MapModule.OfList(ListModule.Choose(new KnownKeyAssetKindMapper(knownKeys), requested));
        FSharpList<Tuple<string, string>> warnings = ListModule.Choose(new DeviceKeyNormalizer(knownKeys), requested);
        FSharpList<DeviceInst> devices = ListModule.Map<DeviceInst, DeviceInst>(new ExplicitKindApplier(explicitKinds), scene.DeviceList);
        scene = new Scene2d(scene.ProjectName, scene.ControllerList, devices, scene.DeviceUseList, scene.StepList, scene.StepEdgeList, scene.WidthValue, scene.HeightValue);

        StepInst[] ctrl = ListModule.ToArray(scene.StepList);
        var noCalls = new FSharpList<Tuple<string, string, double, string>>[ctrl.Length];
        for (int i = 0; i < ctrl.Length; i++) noCalls[i] = FSharpList<Tuple<string, string, double, string>>.Empty;
        var steps = new JsonArray();
        double start = 0.0;
        for (int i = 0; i < ctrl.Length; i++)
        {
            double finish = ComputeStepTime(ctrl, noCalls, i, start);
            steps.Add(new JsonObject
            {
                ["workId"] = ctrl[i].work.Id,
                ["qualifiedId"] = ctrl[i].work.QualifiedId,
                ["flow"] = FlowNameOrDefault(ctrl[i].work),
                ["calls"] = new JsonArray(ctrl[i].calls.Select(c => (JsonNode)JsonValue.Create(c)).ToArray()),
                ["start"] = Math.Round(start, 3),
                ["finish"] = Math.Round(finish, 3)
            });
            start = finish;
        }

        var mils = new JsonObject();
        if (scansOpt != null) mils["maxScans"] = scansOpt.Value;
        resp["status"] = "OK";
        resp["projectName"] = ir.ProjectName;
        resp["instances"] = stageInstancesJsonWith(new AssetKindSourceLabeler(explicitKinds), scene);
        resp["steps"] = steps;
        resp["bindings"] = bindings(ir, scene);
        resp["warnings"] = new JsonArray(warnings.Select(w => (JsonNode)new JsonObject { ["device"] = w.Item1, ["message"] = w.Item2 }).ToArray());
        resp["mils"] = HostMils.runFromSource(source, mils);
        return resp;
    }
}

public static partial class HostStudioStage
{
    /// <summary>
    /// Binds an OK stage to the authoring model: every stage instance to its authoring system
    /// (by name), every IR work of the project to its unique authoring work (by qualified id), and
    /// every stage step to the authoring work of its step work. What cannot be bound is reported
    /// as an issue with its index, and left out of the bound lists.
    /// </summary>
    internal static void BindStudioStage(string source, AuthoringResult analysis, JsonObject stage, JsonArray devices, JsonArray works, JsonArray steps, JsonArray issues, Unit unitVar)
    {
        ControlProjectIr ir = IrLowering.lowerSdfToIr(CoreEngine.parseDs2ToSdf(source), 10);
        FSharpMap<string, AuthoringWork[]> authoringByQualified = MapModule.OfSeq(analysis.works
            .GroupBy(w => analysis.projectName + "." + w.id)
            .Select(g => Tuple.Create(g.Key, g.ToArray())));
        int index = 0;
        foreach (JsonNode instance in stage["instances"] as JsonArray ?? new JsonArray())
        {
            string system = GetText(instance, "system");
            AuthoringSystem hit = Array.Find(analysis.systems, s => string.Equals(s.name, system) || string.Equals(s.id, system));
            if (hit == null)
                AddIssue(issues, "SCADA-BIND-DEVICE", "Stage device '" + system + "' has no authoring system.", FSharpOption<int>.Some(index));
            else
                devices.Add(new JsonObject { ["instanceId"] = GetText(instance, "instance_id"), ["system"] = system, ["systemId"] = hit.id });
            index++;
        }
        index = 0;
        foreach (IrWork work in ir.Works)
        {
            FSharpOption<AuthoringWork> found = FindUniqueAuthoringWork(authoringByQualified, work);
            if (found == null)
                AddWorkIssue(index, issues, "SCADA-BIND-WORK", "Work '" + work.QualifiedId + "' has no unique authoring work.");
            else
                works.Add(new JsonObject
                {
                    ["workId"] = work.Id,
                    ["authoringId"] = found.Value.id,
                    ["name"] = QualifiedLocalName(work.SystemName, work.Id),
                    ["flow"] = FlowNameOrDefault(work)
                });
            index++;
        }
        index = 0;
        foreach (JsonNode step in stage["steps"] as JsonArray ?? new JsonArray())
        {
            string workId = GetText(step, "workId");
            IrWork work = ir.Works.FirstOrDefault(w => string.Equals(w.Id, workId));
            FSharpOption<AuthoringWork> found = work == null ? null : FindUniqueAuthoringWork(authoringByQualified, work);
            if (found == null)
                AddIssue(issues, "SCADA-BIND-STEP", "Stage step '" + workId + "' has no unique authoring work.", FSharpOption<int>.Some(index));
            else
                steps.Add(new JsonObject { ["workId"] = workId, ["authoringId"] = found.Value.id });
            index++;
        }
    }
}
