/*
 * Answers read queries over an XmlModel's Works, Flows and Systems lists: plain name listings,
 * case-tolerant searches, exact-key lookups and counts. Each public method first rejects a null
 * model with ArgumentNullException, then projects or filters those lists with LINQ into a newly
 * built list or dictionary. Exact lookups use static string.Equals, which compares ordinally and
 * case-sensitively. Dictionary results are keyed either by a fixed label or by the requested name,
 * and whether that key appears when nothing matches differs by method.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melronor.Core;

/// <summary>
/// Queries and mutates an <see cref="XmlModel"/> produced by
/// <see cref="XmlParser.parseXmlString"/>.
/// </summary>
public static partial class CoreEngine
{
    // ---- Listing helpers -------------------------------------------------

    public static List<string> listWorks(XmlModel model)
    {
        if (model is null) throw new ArgumentNullException(nameof(model));
        // Names come from each work's wcjt through XmlParser.getName, in list order; an empty
        // Works list gives an empty list.
        return model.Works.Select(w => XmlParser.getName(w.wcjt)).ToList();
    }

    public static List<string> listFlows(XmlModel model)
    {
        if (model is null) throw new ArgumentNullException(nameof(model));
        return model.Flows.Select(f => XmlParser.getName(f.fcjt)).ToList();
    }

    public static List<string> listSystems(XmlModel model)
    {
        if (model is null) throw new ArgumentNullException(nameof(model));
        return model.Systems.Select(s => XmlParser.getName(s.sname)).ToList();
    }

    public static List<string> listAll(XmlModel model)
    {
        if (model is null) throw new ArgumentNullException(nameof(model));
        // Only counts are reported, always in the order works, systems, flows; a model with 2
        // works, 1 system and 0 flows yields "workcount 2", "systemcount 1", "flowcount 0".
        return new List<string>
        {
            $"workcount {model.Works.Count}",
            $"systemcount {model.Systems.Count}",
            $"flowcount {model.Flows.Count}",
        };
    }

    public static List<string> listCjts(XmlModel model)
    {
        if (model is null) throw new ArgumentNullException(nameof(model));
        // Uses the same projection as listWorks, so both return equal lists for the same model.
        return model.Works.Select(w => XmlParser.getName(w.wcjt)).ToList();
    }

    public static List<string> listFlow(string flowName, XmlModel model)
    {
        if (model is null) throw new ArgumentNullException(nameof(model));
        // The first flow whose fcjt.cky equals flowName ordinally is used; later flows with the
        // same key are ignored.
        var flow = model.Flows.FirstOrDefault(f => string.Equals(f.fcjt.cky, flowName));
        // The header line is always first, so a name that matches no flow returns a one-line list.
        var output = new List<string> { $"flow name {flowName}" };
        if (flow is not null)
        {
            // Works belong to the flow when their wcjt.cky equals the flow's fcjt.cky, and they
            // are appended in model order.
            model.Works
                .Where(w => string.Equals(w.wcjt.cky, flow.fcjt.cky))
                .ToList()
                .ForEach(w => output.Add(XmlParser.getName(w.wcjt)));
        }
        return output;
    }

    // ---- Find helpers (name filter) ---------------------------------------

    /// <summary>
    /// Substring + case-insensitive substring filter. Returns every node whose
    /// <c>Name</c> contains <paramref name="name"/> as an exact substring OR as a
    /// case-insensitive substring. Empty/whitespace input is a no-op.
    /// </summary>
    public static Dictionary<string, List<SystemNode>> findSys(string? name, XmlModel? model)
    {
        if (name is null) throw new ArgumentNullException(nameof(name));
        if (model is null) throw new ArgumentNullException(nameof(model));

        // Blank input returns a dictionary without the "Systems" key, whereas a non-blank name
        // that matches nothing returns the key with an empty list.
        if (string.IsNullOrWhiteSpace(name))
            return new Dictionary<string, List<SystemNode>>();

        // The query is lowered once and each system name is lowered per element, both with the
        // invariant culture, so the second test ignores case differences no matter what the
        // current culture is.
        var lower = name.ToLowerInvariant();
        var matches = model.Systems
            .Where(s => StringExtensions.Contains(s.sname, name) ||
                        StringExtensions.Contains(s.sname.ToLowerInvariant(), lower))
            .ToList();
        return new Dictionary<string, List<SystemNode>> { ["Systems"] = matches };
    }

    public static Dictionary<string, List<FlowNode>> findFlow(string? name, XmlModel? model)
    {
        if (name is null) throw new ArgumentNullException(nameof(name));
        if (model is null) throw new ArgumentNullException(nameof(model));

        if (string.IsNullOrWhiteSpace(name))
            return new Dictionary<string, List<FlowNode>>();

        var lower = name.ToLowerInvariant();
        // Flows are searched on fcjt.cky using the same exact-then-lowercased test as findSys.
        var matches = model.Flows
            .Where(f => StringExtensions.Contains(f.fcjt.cky, name) ||
                        StringExtensions.Contains(f.fcjt.cky.ToLowerInvariant(), lower))
            .ToList();
        return new Dictionary<string, List<FlowNode>> { ["Flows"] = matches };
    }

    public static Dictionary<string, List<WorkNode>> findWork(string? name, XmlModel? model)
    {
        if (name is null) throw new ArgumentNullException(nameof(name));
        if (model is null) throw new ArgumentNullException(nameof(model));

        if (string.IsNullOrWhiteSpace(name))
            return new Dictionary<string, List<WorkNode>>();

        var lower = name.ToLowerInvariant();
        // Works are searched on wcjt.cky using the same two tests.
        var matches = model.Works
            .Where(w => StringExtensions.Contains(w.wcjt.cky, name) ||
                        StringExtensions.Contains(w.wcjt.cky.ToLowerInvariant(), lower))
            .ToList();
        return new Dictionary<string, List<WorkNode>> { ["Works"] = matches };
    }

    // ---- Get helpers ------------------------------------------------------

    public static Dictionary<string, List<WorkDecl>> getWork(string workName, XmlModel model)
    {
        if (model is null) throw new ArgumentNullException(nameof(model));
        if (workName is null) throw new ArgumentNullException(nameof(workName));
        // Each matching work becomes a WorkDecl holding its raw key and display name; the workName
        // key is present even when the list is empty.
        var matches = model.Works
            .Where(w => string.Equals(w.wcjt.cky, workName))
            .Select(node => new WorkDecl(node.wcjt.cky, XmlParser.getName(node.wcjt)))
            .ToList();
        return new Dictionary<string, List<WorkDecl>> { [workName] = matches };
    }

    public static Dictionary<string, List<FlowDecl>> getFlowOrSys(string flowOrSysName, XmlModel model)
    {
        if (model is null) throw new ArgumentNullException(nameof(model));
        if (flowOrSysName is null) throw new ArgumentNullException(nameof(flowOrSysName));

        var output = new Dictionary<string, List<FlowDecl>>();
        // Both membership tests run before branching; flows are checked by fcjt.cky and systems by
        // sckname.cky.
        var isFlow = model.Flows.Any(f => string.Equals(f.fcjt.cky, flowOrSysName));
        var isSystem = model.Systems.Any(s => string.Equals(s.sckname.cky, flowOrSysName));

        // When a name matches both a flow and a system, this flow branch is taken and the system
        // branch is skipped.
        if (isFlow)
        {
            var matching = model.Works
                .Where(w => string.Equals(w.wcjt.cky, flowOrSysName))
                .Select(w => new FlowDecl(XmlParser.getName(w.wcjt), w.jobnum))
                .ToList();
            output[flowOrSysName] = matching;
        }
        else if (isSystem)
        {
            // The system branch takes every work in the model without filtering by name, pairing
            // each display name with its jobnum.
            var matching = model.Works.Select(w => new FlowDecl(XmlParser.getName(w.wcjt), w.jobnum)).ToList();
            output[flowOrSysName] = matching;
        }

        // If the name matched neither a flow nor a system, the dictionary is empty and has no key
        // for it.
        return output;
    }

    public static Dictionary<string, List<SystemDecl>> getSystem(string flowOrSysName, XmlModel model)
    {
        if (model is null) throw new ArgumentNullException(nameof(model));
        if (flowOrSysName is null) throw new ArgumentNullException(nameof(flowOrSysName));

        // Systems are matched on clg here, not on sckname as in getFlowOrSys, and each declaration
        // takes its name from cjt.
        var matches = model.Systems
            .Where(s => string.Equals(s.clg, flowOrSysName))
            .Select(s => new SystemDecl(XmlParser.getName(s.cjt)))
            .ToList();
        return new Dictionary<string, List<SystemDecl>> { [flowOrSysName] = matches };
    }

    public static Dictionary<string, List<FlowDecl>> getFlow(string flowName, XmlModel model)
    {
        if (model is null) throw new ArgumentNullException(nameof(model));
        if (flowName is null) throw new ArgumentNullException(nameof(flowName));

        var output = new Dictionary<string, List<FlowDecl>>();
        // Unlike getFlowOrSys, Systems are never consulted; an unknown flow name leaves the
        // dictionary empty.
        var flow = model.Flows.FirstOrDefault(f => string.Equals(f.fcjt.cky, flowName));
        if (flow is not null)
        {
            var matching = model.Works
                .Where(w => string.Equals(w.wcjt.cky, flow.fcjt.cky))
                .Select(w => new FlowDecl(XmlParser.getName(w.wcjt), w.jobnum))
                .ToList();
            output[flowName] = matching;
        }
        return output;
    }

    // ---- Count helpers ----------------------------------------------------

    public static Dictionary<string, int> getWorkCount(XmlModel model)
    {
        if (model is null) throw new ArgumentNullException(nameof(model));
        return new Dictionary<string, int> { ["WorkCount"] = model.Works.Count };
    }

    public static Dictionary<string, int> getFlowOrSysCount(string flowOrSysName, XmlModel model)
    {
        if (model is null) throw new ArgumentNullException(nameof(model));
        if (flowOrSysName is null) throw new ArgumentNullException(nameof(flowOrSysName));

        var output = new Dictionary<string, int>();
        // Follows the same flow-first branching as getFlowOrSys but returns counts: a flow key
        // shared by 3 works gives {name: 3}, while a system key gives the total Works.Count.
        var isFlow = model.Flows.Any(f => string.Equals(f.fcjt.cky, flowOrSysName));
        var isSystem = model.Systems.Any(s => string.Equals(s.sckname.cky, flowOrSysName));

        if (isFlow)
        {
            int count = model.Works.Count(w => string.Equals(w.wcjt.cky, flowOrSysName));
            output[flowOrSysName] = count;
        }
        else if (isSystem)
        {
            output[flowOrSysName] = model.Works.Count;
        }

        return output;
    }

    public static Dictionary<string, int> getSystemCount(string flowOrSysName, XmlModel model)
    {
        if (model is null) throw new ArgumentNullException(nameof(model));
        if (flowOrSysName is null) throw new ArgumentNullException(nameof(flowOrSysName));

        // The key is always present, so a clg value that matches nothing yields {name: 0}.
        int count = model.Systems.Count(s => string.Equals(s.clg, flowOrSysName));
        return new Dictionary<string, int> { [flowOrSysName] = count };
    }

    public static Dictionary<string, int> getFlowCount(string flowName, XmlModel model)
    {
        if (model is null) throw new ArgumentNullException(nameof(model));
        if (flowName is null) throw new ArgumentNullException(nameof(flowName));

        // This counts flows, not works, whose fcjt.cky equals flowName, so two flows sharing a key
        // give 2.
        int count = model.Flows.Count(f => string.Equals(f.fcjt.cky, flowName));
        return new Dictionary<string, int> { [flowName] = count };
    }
}
