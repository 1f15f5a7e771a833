/*
 * Builds an OPC UA UANodeSet XML document from a control project. buildNodes flattens an ISA-95
 * object tree into an ordered NodeSpec list: enterprise, site, area, line and works, with KPI
 * folders, PLC status mirrors, writable command mailbox variables and IO channel mirrors. render
 * groups that list into parent-to-child references and writes the header, aliases and one element
 * per node. It then checks the result three ways: structuralCheck, the embedded XSD and a NodeId
 * uniqueness scan. Only when all three pass does it return the text, the HMI tag rows and the
 * tallies; generate packages the text as a file and summaryJson turns the tallies into JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.HmiScada;

/// Emits the UANodeSet XML (HMI object / variable tree) and its offline verification summary.
public static partial class OpcUaNodeSetEmitter
{
    /// <summary>
    /// Pairs of (alias name, NodeId). The first items are the only DataType names structuralCheck
    /// accepts on variables. The second items join the set of NodeIds a ParentNodeId may point to.
    /// render writes every pair into the Aliases block.
    /// </summary>
    public static FSharpList<Tuple<string, string>> aliases => global::AlarmExport.OpcUaWellKnownNodes.KnownNodeIdPairs;

    /// <summary>
    /// Passed through unchanged from AlarmExport.OpcUaWellKnownNodes; buildNodes reads the
    /// enterprise, site and area names from input.hierarchyNames instead.
    /// </summary>
    public static OpcUaHierarchyNames defaultNames => global::AlarmExport.OpcUaWellKnownNodes.DefaultHierarchyNames;

    /// <summary>
    /// Passed through unchanged from the same source; buildNodes looks up Work symbols in
    /// input.workSymbols, whose maps decide which state mirrors and JOG mailboxes each Work gets.
    /// </summary>
    public static OpcUaWorkSymbols emptyWorkSymbols => global::AlarmExport.OpcUaWellKnownNodes.EmptyWorkSymbols;

    /// Namespace URI derived from the project uid; characters outside [A-Za-z0-9._-] become U+hex.
    public static string namespaceUriOf(ControlProjectIr ir)
    {
        var sb = new StringBuilder();
        foreach (char ch in ir.ProjectUid)
        {
            // Only ASCII letters and digits count here, so an accented letter such as 'é' is
            // replaced as well and becomes "U00E9".
            if (char.IsAsciiLetterOrDigit(ch) || ch == '.' || ch == '_' || ch == '-')
            {
                sb.Append(ch);
            }
            else
            {
                // X4 gives exactly four upper-case hex digits per UTF-16 unit, so a character
                // outside the Basic Multilingual Plane is two units and yields two U groups.
                sb.Append("U" + ((int)ch).ToString("X4", CultureInfo.InvariantCulture));
            }
        }
        // An empty or fully filtered uid still yields a usable URI; for example "A/b" becomes
        // "urn:melronor:opcua:AU002Fb", and "" becomes "urn:melronor:opcua:project".
        return "urn:melronor:opcua:" + (sb.Length == 0 ? "project" : sb.ToString());
    }

    /// <summary>
    /// Maps an IR scalar kind to a UA alias name. These names must also appear as alias names in
    /// aliases, because structuralCheck rejects any variable DataType that is not one. Every kind
    /// other than integer, real, long real and string falls through to Boolean.
    /// </summary>
    internal static string dataTypeAlias(ScalarKind kind)
    {
        switch (kind.Tag)
        {
            case ScalarKind.Tags.IntegerKind:
                return "Int32";
            case ScalarKind.Tags.RealKind:
                return "Float";
            case ScalarKind.Tags.LRealKind:
                return "Double";
            case ScalarKind.Tags.StringKind:
                return "String";
            default:
                return "Boolean";
        }
    }

    /// <summary>
    /// Escapes one path segment so that a '/' inside a name cannot add a false level to the
    /// '/'-joined node path. '%' is replaced first so the '%' introduced by "%2F" is not escaped
    /// again: "a/b%c" becomes "a/b%25c", then "a%2Fb%25c". Null and empty both give "", so an empty
    /// site name yields a path like "E//A".
    /// </summary>
    internal static string escapeNodeIdSegment(string raw)
    {
        if (string.IsNullOrEmpty(raw))
        {
            return "";
        }
        return raw.Replace("%", "%25").Replace("/", "%2F");
    }

    /// <summary>
    /// ns=1 is the namespace index of the first NamespaceUris entry, which render fills from
    /// namespaceUriOf, and s= marks a string identifier; AddObjectNode and AddVariableNode build
    /// the same prefix inline.
    /// </summary>
    internal static string nodeId(string path) => "ns=1;s=" + path;

    /// <summary>
    /// '&amp;' is replaced first so the entities added by the later replacements are not escaped
    /// twice; the double quote is escaped because the attributes in renderNode and render are
    /// double-quoted.
    /// </summary>
    private static string EscapeXml(string text) =>
        text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");

    /// XML-escapes a value and wraps it in UA variant syntax.
    internal static string valueOf(string alias, string text) => $"<uax:{alias}>{EscapeXml(text)}</uax:{alias}>";

    /// <summary>
    /// Writes one UAObject or UAVariable element. children maps a parent NodeId to the (reference
    /// type, child NodeId) pairs that render collected, so each node lists its forward references
    /// to its children after its inverse reference to its parent; a node absent from children is a
    /// leaf. AccessLevel and UserAccessLevel always get the same value.
    /// </summary>
    internal static string renderNode(Dictionary<string, List<Tuple<string, string>>> children, NodeSpec node)
    {
        var sb = new StringBuilder();
        // Only two type definitions occur: variables are BaseDataVariableType and everything else
        // is FolderType.
        string typeDefinition = node.kind is NodeKind.VariableNode ? "BaseDataVariableType" : "FolderType";
        if (node.kind is NodeKind.VariableNode variable)
        {
            sb.Append($"  <UAVariable NodeId=\"{EscapeXml(node.nodeId2)}\" BrowseName=\"1:{EscapeXml(node.browseName)}\" ParentNodeId=\"{EscapeXml(node.parentId)}\" DataType=\"{variable._dataType}\" AccessLevel=\"{variable._accessLevel}\" UserAccessLevel=\"{variable._accessLevel}\">\n");
        }
        else
        {
            sb.Append($"  <UAObject NodeId=\"{EscapeXml(node.nodeId2)}\" BrowseName=\"1:{EscapeXml(node.browseName)}\" ParentNodeId=\"{EscapeXml(node.parentId)}\">\n");
        }
        sb.Append($"    <DisplayName>{EscapeXml(node.displayName)}</DisplayName>\n");
        // An empty description leaves out the Description element altogether rather than writing
        // an empty one.
        if (!string.Equals(node.description, ""))
        {
            sb.Append($"    <Description>{EscapeXml(node.description)}</Description>\n");
        }
        sb.Append("    <References>\n");
        sb.Append($"      <Reference ReferenceType=\"HasTypeDefinition\">{typeDefinition}</Reference>\n");
        // IsForward="false" makes this the inverse of the parent's forward Organizes or
        // HasComponent reference, so the link is stated from both ends.
        sb.Append($"      <Reference ReferenceType=\"{node.parentReference}\" IsForward=\"false\">{EscapeXml(node.parentId)}</Reference>\n");
        if (children.TryGetValue(node.nodeId2, out List<Tuple<string, string>> kids))
        {
            foreach (Tuple<string, string> kid in kids)
            {
                sb.Append($"      <Reference ReferenceType=\"{kid.Item1}\">{EscapeXml(kid.Item2)}</Reference>\n");
            }
        }
        sb.Append("    </References>\n");
        // _valueXml goes in unescaped because valueOf already escaped the text and wrapped it in
        // its uax element. None (null) writes no Value element, as happens for every status,
        // mailbox and mirror variable.
        if (node.kind is NodeKind.VariableNode valued && valued._valueXml != null)
        {
            sb.Append($"    <Value>{valued._valueXml.Value}</Value>\n");
        }
        sb.Append(node.kind is NodeKind.VariableNode ? "  </UAVariable>\n" : "  </UAObject>\n");
        return sb.ToString();
    }

    /// JOG bindings keyed by WorkId, and declared bindings keyed by their non-empty request symbol.
    public static Tuple<FSharpMap<string, HmiJogTagBinding>, FSharpMap<string, HmiJogTagBinding>> indexJogBindings(FSharpOption<HmiInterfacePlan> planOpt)
    {
        // A None plan (null) gives two empty maps, so every later lookup misses and no Work gets a
        // JOG mailbox.
        if (planOpt == null)
        {
            return Tuple.Create(MapModule.Empty<string, HmiJogTagBinding>(), MapModule.Empty<string, HmiJogTagBinding>());
        }
        HmiInterfacePlan plan = planOpt.Value;
        // Every binding is indexed by WorkId, whether the PLC declares it or not; when a WorkId
        // repeats, the map keeps the last binding.
        FSharpMap<string, HmiJogTagBinding> byWorkId = MapModule.OfSeq(plan.JogBindings.Select(j => Tuple.Create(j.WorkId, j)));
        // Only bindings the PLC declares and that name a request symbol enter this map, so a
        // lookup through it can only return a declared binding.
        FSharpMap<string, HmiJogTagBinding> byRequestSymbol = MapModule.OfSeq(
            plan.JogBindings
                .Where(j => j.PlcJogDeclared && !string.IsNullOrEmpty(j.JogReqSymbol))
                .Select(j => Tuple.Create(j.JogReqSymbol, j)));
        return Tuple.Create(byWorkId, byRequestSymbol);
    }

    /// <summary>
    /// Picks the JOG binding for one Work. It first takes the binding filed under the Work's own
    /// WorkId if the PLC declares it; otherwise it takes the declared binding whose request symbol
    /// workIdToReq gives for the Work. Example: if "W2" has an undeclared binding and workIdToReq
    /// maps "W2" to "REQ_A", the result is the declared binding with JogReqSymbol "REQ_A", or None
    /// if there is none. The result is therefore always None or a declared binding.
    /// </summary>
    public static FSharpOption<HmiJogTagBinding> resolveJogBindingForWork(FSharpMap<string, HmiJogTagBinding> jogBindings, FSharpMap<string, HmiJogTagBinding> jogByReqSym, FSharpMap<string, string> workIdToReq, string workId)
    {
        FSharpOption<HmiJogTagBinding> direct = MapModule.TryFind(workId, jogBindings);
        if (direct != null && direct.Value.PlcJogDeclared)
        {
            return FSharpOption<HmiJogTagBinding>.Some(direct.Value);
        }
        FSharpOption<string> requestSymbol = MapModule.TryFind(workId, workIdToReq);
        if (requestSymbol == null)
        {
            // With no request symbol for this Work there is nothing left to match on, so the
            // result is None.
            return null;
        }
        return MapModule.TryFind(requestSymbol.Value, jogByReqSym);
    }

    /// <summary>
    /// Appends an object node under parentId and returns its NodeId, which the next level uses as
    /// its parentId. path must already be built from escaped segments. Objects always use
    /// Organizes, carry no tag row and count as neither KPI nor mirror.
    /// </summary>
    internal static string AddObjectNode(List<NodeSpec> nodes, string path, string browse, string display, string description, string parentId)
    {
        string id = "ns=1;s=" + path;
        nodes.Add(new NodeSpec(id, browse, display, description, parentId, "Organizes", NodeKind.ObjectNode, null, false, false));
        return id;
    }

    /// ARC-I3 row of a read-only NodeSet variable mirroring a PLC symbol.
    internal static FSharpOption<HmiTagRow> readOnlyRow(string browse, string plcSymbol, bool isPhysicalOutput) =>
        FSharpOption<HmiTagRow>.Some(new HmiTagRow("opcua", "scada_opcua_nodeset.xml", browse, plcSymbol, HmiTagAccess.HmiReadOnly, "OPCUA_STATUS", isPhysicalOutput));

    /// ARC-I3 row of a writable CommandMailbox variable (access level 3).
    internal static FSharpOption<HmiTagRow> mailboxRow(string browse, string plcSymbol) =>
        FSharpOption<HmiTagRow>.Some(new HmiTagRow("opcua", "scada_opcua_nodeset.xml", browse, plcSymbol, HmiTagAccess.HmiReadWrite, "OPCUA_COMMAND_MAILBOX", false));

    /// <summary>
    /// Appends a variable node linked to its parent by HasComponent and returns its NodeId.
    /// accessLevel follows the OPC UA AccessLevel bits, where 1 is read only and 3 is read and
    /// write; structuralCheck rejects any other value. dataType must be an alias name, and
    /// valueXml, when Some, must already be escaped XML from valueOf.
    /// </summary>
    internal static string AddVariableNode(List<NodeSpec> nodes, string path, string browse, string display, string description, string parentId, string dataType, int accessLevel, FSharpOption<string> valueXml, FSharpOption<HmiTagRow> row, bool isKpi, bool isMirror)
    {
        string id = "ns=1;s=" + path;
        nodes.Add(new NodeSpec(id, browse, display, description, parentId, "HasComponent", NodeKind.NewVariableNode(dataType, accessLevel, valueXml), row, isKpi, isMirror));
        return id;
    }

    /// KPI folder with read-only metric provenance, one value and one status variable per KPI.
    internal static void AddKpiNodes(OpcUaNodeSetInput input, List<NodeSpec> nodes, string parentPath, string parentId, bool lineLevel)
    {
        // Called once for the line with lineLevel true and once per Work with false. Each call
        // adds the KPIs folder, MetricProvenance and two variables per KPI, all of them flagged
        // isKpi; with 8 KPI specs that makes 1 object and 17 variables.
        string kpiPath = parentPath + "/KPIs";
        string kpis = AddObjectNode(nodes, kpiPath, "KPIs", "KPIs", "N-KPI-01..08 reliability and maintenance indicators (SPEC-02 6.5); values need field telemetry unless THEORETICAL_MODEL", parentId);
        string provenanceValue = lineLevel ? "THEORETICAL_MODEL" : "THEORETICAL_MODEL";
        // MetricProvenance mirrors no PLC symbol, so its tag row carries an empty one, and the KPI
        // rows below do the same.
        AddVariableNode(nodes, kpiPath + "/MetricProvenance", "MetricProvenance", "MetricProvenance", "THEORETICAL_MODEL until MEASURED_SHADOW telemetry is bound", kpis, "String", 1, FSharpOption<string>.Some(valueOf("String", provenanceValue)), readOnlyRow("MetricProvenance", "", false), true, false);

        foreach (KpiNodeSpec kpi in input.kpiSpecs)
        {
            string status;
            FSharpOption<double> valueOpt;
            // Only the line carries measured KPI values and statuses; at Work level every KPI is
            // NOT_APPLICABLE and has no value.
            if (lineLevel)
            {
                status = kpi.status;
                valueOpt = kpi.valueOpt;
            }
            else
            {
                status = "NOT_APPLICABLE";
                valueOpt = null;
            }
            // The name is escaped only in the NodeId path, while BrowseName and DisplayName keep
            // it as written. Two KPIs with the same name give the same NodeId, which
            // structuralCheck reports.
            string kpiId = escapeNodeIdSegment(kpi.name);
            string description = $"{kpi.name} [{kpi.unit}]; formula {kpi.formula}";
            // A None value writes no Value element. Otherwise "R" formatting through
            // HmiScadaCommon.inv gives round-trip text inside a uax:Double element, so 0.1 is
            // written as "0.1".
            FSharpOption<string> valueXml = valueOpt == null
                ? null
                : FSharpOption<string>.Some(valueOf("Double", valueOpt.Value.ToString("R", (IFormatProvider)HmiScadaCommon.inv)));
            AddVariableNode(nodes, kpiPath + "/" + kpiId, kpi.name, kpi.name, description, kpis, "Double", 1, valueXml, readOnlyRow(kpi.name, "", false), true, false);
            // The status NodeId appends "_Status" to the escaped name, so a KPI named "X_Status"
            // would share the NodeId of the status of KPI "X", and structuralCheck would report
            // the duplicate.
            AddVariableNode(nodes, kpiPath + "/" + kpiId + "_Status", kpi.name + "_Status", kpi.name + "_Status", "NOT_APPLICABLE when the denominator has no measured value", kpis, "String", 1, FSharpOption<string>.Some(valueOf("String", status)), readOnlyRow(kpi.name + "_Status", "", false), true, false);
        }
    }

    /// Line status mirrors (read-only) and the command mailbox (writable PB/WR slots).
    internal static void AddLineNodes(List<NodeSpec> nodes, string linePath, string lineId, FSharpOption<HmiInterfacePlan> matchValue, Unit unitVar)
    {
        // matchValue must be Some. The caller checks for None before calling, because .Value on
        // None (null) would throw.
        HmiInterfacePlan plan = matchValue.Value;
        string statusPath = linePath + "/Status";
        // Status is an object under the line; the fourteen fixed scalars below and one ACK
        // variable per writable parameter hang under it.
        string statusNode = AddObjectNode(nodes, statusPath, "Status", "Status", "PLC-HMI-REGION-1 line status mirrors (read-only)", lineId);
        (string, string, string)[] statusScalars =
        {
            ("ST_MODE_AUTO", plan.ModeAutoStSymbol, "Boolean"),
            ("ST_MODE_MANUAL", plan.ModeManualStSymbol, "Boolean"),
            ("ST_RUN_ACTIVE", plan.RunActiveStSymbol, "Boolean"),
            ("ST_HOLD", plan.HoldStSymbol, "Boolean"),
            ("ST_ORIGIN_OK", plan.OriginOkStSymbol, "Boolean"),
            ("COMM_OK", plan.CommOkSymbol, "Boolean"),
            ("LAMP_RED", plan.LampRedSymbol, "Boolean"),
            ("LAMP_AMBER", plan.LampAmberSymbol, "Boolean"),
            ("LAMP_GREEN", plan.LampGreenSymbol, "Boolean"),
            ("BUZZER_OUT", plan.BuzzerOutSymbol, "Boolean"),
            ("FIRST_FAULT_CODE", plan.FirstFaultCodeSymbol, "Int32"),
            ("SILENT_STOP", plan.SilentStopActiveSymbol, "Boolean"),
            ("SILENT_STOP_WORK_ID", plan.SilentStopWorkCodeSymbol, "Int32"),
            ("CYCLE_COUNT", plan.CycleCountSymbol, "Int32"),
        };
        // These browse names are fixed literals without '/' or '%', so they go into the path
        // unescaped. All of them are read only (access level 1), and each carries its PLC symbol
        // in both the tag row and the description.
        foreach ((string browse, string plcSymbol, string dataType) in statusScalars)
        {
            AddVariableNode(nodes, statusPath + "/" + browse, browse, browse, "PLC symbol " + plcSymbol, statusNode, dataType, 1, null, readOnlyRow(browse, plcSymbol, false), false, false);
        }

        // Writable parameter write-applied ACK mirrors (read-only).
        foreach (HmiWritableParamBinding wp in plan.WritableParams)
        {
            string description = $"PLC parameter write-applied ACK symbol {wp.AppliedSymbol} for {wp.QualifiedName}";
            // The ACK symbol serves as both BrowseName and path segment, so a parameter whose
            // AppliedSymbol equals one of the fixed names above would repeat a NodeId and fail
            // structuralCheck.
            AddVariableNode(nodes, statusPath + "/" + escapeNodeIdSegment(wp.AppliedSymbol), wp.AppliedSymbol, wp.DisplayName + " Applied", description, statusNode, "Boolean", 1, null, readOnlyRow(wp.AppliedSymbol, wp.AppliedSymbol, false), false, false);
        }

        string mailboxPath = linePath + "/CommandMailbox";
        // CommandMailbox holds the only writable (access level 3) variables at line level: the
        // twelve fixed commands and two variables per writable parameter.
        string mailboxNode = AddObjectNode(nodes, mailboxPath, "CommandMailbox", "CommandMailbox", "ARC-I3 command mailbox: writes reach the PLC HMI_PB_* and HMI_WR_* slots only; physical outputs are driven after the B1 interlock gate", lineId);
        (string, string, string, string)[] commands =
        {
            ("CMD_ESTOP", plan.EstopSymbol, "Boolean", ""),
            ("CMD_MODE_AUTO", plan.ModeAutoPbSymbol, "Boolean", ""),
            ("CMD_MODE_MANUAL", plan.ModeManualPbSymbol, "Boolean", ""),
            ("CMD_MODE_ORIGIN", plan.HomingPbSymbol, "Boolean", ""),
            ("CMD_START", plan.StartPbSymbol, "Boolean", ""),
            ("CMD_STOP_HOLD", plan.StopPbSymbol, "Boolean", " (hold: " + plan.HoldPbSymbol + ")"),
            ("CMD_HOLD", plan.HoldPbSymbol, "Boolean", ""),
            ("CMD_STEP", plan.StepPbSymbol, "Boolean", ""),
            ("CMD_SINGLE_CYCLE", plan.SingleCyclePbSymbol, "Boolean", ""),
            ("CMD_ALARM_RESET", plan.AlarmResetPbSymbol, "Boolean", ""),
            ("CMD_BUZZER_STOP", plan.BuzzerStopPbSymbol, "Boolean", ""),
            ("CMD_HEARTBEAT_IN", plan.HeartbeatInSymbol, "Int32", " (HMI-JOG-WD-1 heartbeat counter)"),
        };
        // Each command becomes a writable variable with a mailboxRow, and its optional note is
        // appended to the description; for CMD_STOP_HOLD that gives "PLC mailbox symbol S (hold:
        // H)".
        foreach ((string browse, string plcSymbol, string dataType, string note) in commands)
        {
            AddVariableNode(nodes, mailboxPath + "/" + browse, browse, browse, "PLC mailbox symbol " + plcSymbol + note, mailboxNode, dataType, 3, null, mailboxRow(browse, plcSymbol), false, false);
        }

        // Writable parameter value mailboxes and request strobes.
        foreach (HmiWritableParamBinding wp in plan.WritableParams)
        {
            string range;
            // The range suffix names only the bounds that are present. Both bounds give " [min=a,
            // max=b]", one bound gives just that bound, and none gives an empty suffix.
            if (wp.MinOpt != null && wp.MaxOpt != null)
            {
                range = $" [min={HmiScadaCommon.scalarValueText(wp.MinOpt.Value)}, max={HmiScadaCommon.scalarValueText(wp.MaxOpt.Value)}]";
            }
            else if (wp.MinOpt != null)
            {
                range = $" [min={HmiScadaCommon.scalarValueText(wp.MinOpt.Value)}]";
            }
            else if (wp.MaxOpt != null)
            {
                range = $" [max={HmiScadaCommon.scalarValueText(wp.MaxOpt.Value)}]";
            }
            else
            {
                range = "";
            }
            string valueDescription = $"PLC writable parameter value mailbox {wp.WriteValSymbol} for {wp.QualifiedName}{range}";
            // The setpoint takes its DataType from the parameter's scalar kind through
            // dataTypeAlias, while the request strobe below is always Boolean.
            AddVariableNode(nodes, mailboxPath + "/" + escapeNodeIdSegment(wp.WriteValSymbol), wp.WriteValSymbol, wp.DisplayName + " Setpoint", valueDescription, mailboxNode, dataTypeAlias(wp.DataType), 3, null, mailboxRow(wp.WriteValSymbol, wp.WriteValSymbol), false, false);
            string strobeDescription = $"PLC writable parameter request strobe {wp.WriteReqSymbol} for {wp.QualifiedName} (ACK: {wp.AppliedSymbol})";
            // Value and strobe sit in the same folder under their own symbols, so WriteValSymbol
            // and WriteReqSymbol must differ for the NodeIds to stay unique.
            AddVariableNode(nodes, mailboxPath + "/" + escapeNodeIdSegment(wp.WriteReqSymbol), wp.WriteReqSymbol, wp.DisplayName + " WriteReq", strobeDescription, mailboxNode, "Boolean", 3, null, mailboxRow(wp.WriteReqSymbol, wp.WriteReqSymbol), false, false);
        }
    }

    /// <summary>
    /// The node tree in XML order: Enterprise/Site/Area/Line objects under Objects (i=85), the
    /// line KPIs, the line status and command mailbox (when there is an HMI plan), then one
    /// object per Work with its read-only PLC state mirrors, its IO channel mirrors, its JOG
    /// request mailbox (only for a JOG declared in the PLC) and its own KPI folder.
    /// </summary>
    internal static FSharpList<NodeSpec> buildNodes(OpcUaNodeSetInput input)
    {
        // Nodes are collected in emission order. Each AddObjectNode call returns the NodeId the
        // next level uses as its parent, so a parent always precedes its children.
        var nodes = new List<NodeSpec>();
        ControlProjectIr ir = input.controlProject;
        OpcUaHierarchyNames names = input.hierarchyNames;
        string enterprisePath = escapeNodeIdSegment(names.enterpriseName);
        // The tree hangs under i=85, which structuralCheck adds to its known parents by hand
        // because no node in the list carries that id.
        string enterprise = AddObjectNode(nodes, enterprisePath, names.enterpriseName, names.enterpriseName, "ISA-95 Enterprise", "i=85");
        string sitePath = enterprisePath + "/" + escapeNodeIdSegment(names.siteName);
        string site = AddObjectNode(nodes, sitePath, names.siteName, names.siteName, "ISA-95 Site", enterprise);
        string areaPath = sitePath + "/" + escapeNodeIdSegment(names.areaName);
        string area = AddObjectNode(nodes, areaPath, names.areaName, names.areaName, "ISA-95 Area", site);
        // The line level is named after the project name rather than the hierarchy names, and its
        // description carries the project uid.
        string linePath = areaPath + "/" + escapeNodeIdSegment(ir.ProjectName);
        string line = AddObjectNode(nodes, linePath, ir.ProjectName, ir.ProjectName, "ISA-95 Line (project " + ir.ProjectUid + ")", area);
        AddKpiNodes(input, nodes, linePath, line, true);
        // A None plan (null) skips the status and command mailbox folders. Work-level JOG
        // mailboxes cannot appear either, because indexJogBindings then returns empty maps.
        if (input.hmiPlan != null)
        {
            AddLineNodes(nodes, linePath, line, input.hmiPlan, null);
        }

        // Built once for all Works: Item1 is keyed by WorkId and Item2 by request symbol.
        var jog = indexJogBindings(input.hmiPlan);
        OpcUaWorkSymbols symbols = input.workSymbols;
        string worksPath = linePath + "/Works";
        // Works is created even when ir.Works is empty, leaving a folder with no children.
        string works = AddObjectNode(nodes, worksPath, "Works", "Works", "DS2 Works of the active systems", line);
        foreach (IrWork w in ir.Works)
        {
            string workPath = worksPath + "/" + escapeNodeIdSegment(w.Id);
            // BrowseName is the raw Work id and DisplayName its qualified id; the description
            // joins the system, flow and source names with dots.
            string work = AddObjectNode(nodes, workPath, w.Id, w.QualifiedId, $"{w.SystemName}.{w.FlowName}.{w.SourceName}", works);
            (string, FSharpMap<string, string>, string)[] mirrors =
            {
                ("Going", symbols.goingMap, "Boolean"),
                ("Finish", symbols.finishMap, "Boolean"),
                ("ElapsedMs", symbols.elapsedMsMap, "Int32"),
                ("Phase", symbols.phaseMap, "Int32"),
                ("TokenRoot", symbols.tokenRootMap, "Int32"),
                ("Fault", symbols.faultMap, "Boolean"),
            };
            // Only symbols the PLC program exposes become variables.
            foreach ((string browse, FSharpMap<string, string> map, string dataType) in mirrors)
            {
                FSharpOption<string> sym = MapModule.TryFind(w.Id, map);
                if (sym == null)
                    continue;
                // Row browse names are qualified with the Work id, for example "W1.Going", so
                // equal state names from different Works stay apart in the tag rows.
                AddVariableNode(nodes, workPath + "/" + browse, browse, browse, "PLC symbol " + sym.Value, work, dataType, 1, null, readOnlyRow(w.Id + "." + browse, sym.Value, false), false, false);
            }
            // Input mirrors get a "DI_" prefix and the output mirrors below get "DO_". Both are
            // read only and are the only nodes with isMirror set, so mirrorVariableCount counts
            // just these. Only the output rows are marked as physical outputs.
            foreach (IoChannelBindingV2 ch in HmiScadaCommon.inputChannelsOfWork(input.channelBindings, w))
            {
                string browse = "DI_" + ch.PlcSymbol;
                AddVariableNode(nodes, workPath + "/" + escapeNodeIdSegment(browse), browse, browse, $"Input mirror {ch.PlcSymbol} at {HmiScadaCommon.channelAddress(ch)}", work, dataTypeAlias(ch.DataType), 1, null, readOnlyRow(browse, ch.PlcSymbol, false), false, true);
            }
            foreach (IoChannelBindingV2 ch in HmiScadaCommon.outputChannelsOfWork(input.channelBindings, w))
            {
                string browse = "DO_" + ch.PlcSymbol;
                AddVariableNode(nodes, workPath + "/" + escapeNodeIdSegment(browse), browse, browse, $"Output mirror {ch.PlcSymbol} at {HmiScadaCommon.channelAddress(ch)} (read-only, ARC-I3)", work, dataTypeAlias(ch.DataType), 1, null, readOnlyRow(browse, ch.PlcSymbol, true), false, true);
            }
            // The JOG mailbox appears only when resolveJogBindingForWork finds a PLC-declared
            // binding. Its tag row points at the binding's request symbol, and its description
            // also names the grant symbol.
            FSharpOption<HmiJogTagBinding> jogOpt = resolveJogBindingForWork(jog.Item1, jog.Item2, symbols.jogReqMap, w.Id);
            if (jogOpt != null)
            {
                HmiJogTagBinding j = jogOpt.Value;
                AddVariableNode(nodes, workPath + "/CMD_JOG_REQ", "CMD_JOG_REQ", "CMD_JOG_REQ", "PLC JOG request mailbox " + j.JogReqSymbol + " (grant: " + j.JogGrantSymbol + ")", work, "Boolean", 3, null, mailboxRow(w.Id + ".CMD_JOG_REQ", j.JogReqSymbol), false, false);
            }
            // Each Work gets its own KPI folder last, so in the XML it follows the Work's mirrors
            // and JOG mailbox.
            AddKpiNodes(input, nodes, workPath, work, false);
        }
        // This list order is the element order render writes.
        return ListModule.OfSeq(nodes);
    }

    /// Structural invariants beyond the schema: unique NodeIds, resolved parents, non-empty
    /// BrowseNames, aliased DataTypes and access levels 1 or 3.
    internal static FSharpList<string> structuralCheck(FSharpList<NodeSpec> nodes)
    {
        // Errors are collected rather than thrown, so one pass reports every broken rule; render
        // then joins them with the schema and uniqueness findings.
        var errors = new List<string>();
        var seen = new HashSet<string>(StringComparer.Ordinal);
        foreach (NodeSpec n in nodes)
        {
            // HashSet.Add returns false on a repeat, so a NodeId that appears three times is
            // reported twice.
            if (!seen.Add(n.nodeId2))
            {
                errors.Add($"Duplicate NodeId {n.nodeId2} (DisplayName={n.displayName})");
            }
        }
        // A parent may be any listed node wherever it sits in the list, i=85, or a NodeId that an
        // alias stands for.
        var known = new HashSet<string>(seen, StringComparer.Ordinal);
        known.Add("i=85");
        foreach (Tuple<string, string> alias in aliases)
        {
            known.Add(alias.Item2);
        }
        foreach (NodeSpec n in nodes)
        {
            if (!known.Contains(n.parentId))
            {
                errors.Add($"Unresolved ParentNodeId {n.parentId} on {n.nodeId2}");
            }
            // Only the exact empty string is flagged here.
            if (string.Equals(n.browseName, ""))
            {
                errors.Add($"Empty BrowseName on {n.nodeId2} (DisplayName={n.displayName})");
            }
            if (n.kind is NodeKind.VariableNode variable)
            {
                // DataType must equal an alias name in aliases, so the output of dataTypeAlias and
                // the fixed names the builders pass all have to be among them.
                if (!aliases.Any(alias => string.Equals(alias.Item1, variable._dataType)))
                {
                    errors.Add($"Unaliased DataType {variable._dataType} on {n.nodeId2}");
                }
                if (variable._accessLevel != 1 && variable._accessLevel != 3)
                {
                    errors.Add($"Unexpected AccessLevel {variable._accessLevel} on {n.nodeId2}");
                }
            }
        }
        return ListModule.OfSeq(errors);
    }

    /// Renders the UANodeSet XML text plus the rows that shadow IO tags and structural tallies.
    public static FSharpResult<Tuple<string, FSharpList<HmiTagRow>, OpcUaNodeSetSummary>, ExportDiagnostic> render(OpcUaNodeSetInput input)
    {
        // The node list is built once and reused for the XML, structuralCheck, the tag rows and
        // the summary, so all four describe the same tree.
        FSharpList<NodeSpec> nodes = buildNodes(input);
        var children = new Dictionary<string, List<Tuple<string, string>>>(StringComparer.Ordinal);
        // Groups forward references by parent NodeId in node order, using the same reference type
        // that the builders put in parentReference, so renderNode can write each parent's
        // children.
        foreach (NodeSpec n in nodes)
        {
            string reference = n.kind is NodeKind.VariableNode ? "HasComponent" : "Organizes";
            if (children.TryGetValue(n.parentId, out List<Tuple<string, string>> kids))
            {
                kids.Add(Tuple.Create(reference, n.nodeId2));
            }
            else
            {
                // The first child of a parent creates its list, and later children append to it.
                children[n.parentId] = new List<Tuple<string, string>> { Tuple.Create(reference, n.nodeId2) };
            }
        }

        string namespaceUri = namespaceUriOf(input.controlProject);
        var sb = new StringBuilder();
        // The header uses fixed LastModified and PublicationDate values rather than the clock, so
        // the same input always renders the same text.
        sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n");
        sb.Append("<UANodeSet xmlns=\"http://opcfoundation.org/UA/2011/03/UANodeSet.xsd\" xmlns:uax=\"http://opcfoundation.org/UA/2008/02/Types.xsd\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" LastModified=\"2000-01-01T00:00:00Z\">\n");
        // This single namespace URI is what ns=1 in every NodeId refers to.
        sb.Append($"  <NamespaceUris>\n    <Uri>{EscapeXml(namespaceUri)}</Uri>\n  </NamespaceUris>\n");
        sb.Append($"  <Models>\n    <Model ModelUri=\"{EscapeXml(namespaceUri)}\" Version=\"2.0.0\" PublicationDate=\"2000-01-01T00:00:00Z\">\n      <RequiredModel ModelUri=\"http://opcfoundation.org/UA/\" Version=\"1.05.03\" PublicationDate=\"2023-12-15T00:00:00Z\"/>\n    </Model>\n  </Models>\n");
        sb.Append("  <Aliases>\n");
        // Alias names and their targets are written unescaped.
        foreach (Tuple<string, string> alias in aliases)
        {
            sb.Append($"    <Alias Alias=\"{alias.Item1}\">{alias.Item2}</Alias>\n");
        }
        sb.Append("  </Aliases>\n");
        foreach (NodeSpec n in nodes)
        {
            sb.Append(renderNode(children, n));
        }
        sb.Append("</UANodeSet>\n");

        string text = sb.ToString();
        // The checks below read the UTF-8 bytes of the same text that is returned.
        byte[] bytes = HmiScadaCommon.utf8.GetBytes(text);
        FSharpList<string> issues = structuralCheck(nodes);
        // Validates against the UANodeSet XSD subset embedded as a resource in the assembly of
        // OpcUaHierarchyNames, with the UANodeSet namespace as the target.
        FSharpResult<Unit, FSharpList<string>> schemaReport = XmlSchemaVerifier.validateAgainstEmbeddedXsd(
            typeof(OpcUaHierarchyNames).Assembly,
            "Melronor.Export.HmiScada.UANodeSet.xsd",
            FSharpOption<string>.Some("http://opcfoundation.org/UA/2011/03/UANodeSet.xsd"),
            bytes);
        // A second NodeId uniqueness check, this time on the rendered XML attributes rather than
        // on the node list.
        FSharpResult<Unit, FSharpList<string>> uniqueReport = XmlSchemaVerifier.checkUniqueAttributeValues(bytes, null, "NodeId");
        FSharpList<string> schemaErrors = schemaReport.IsError ? schemaReport.ErrorValue : FSharpList<string>.Empty;
        FSharpList<string> uniqueErrors = uniqueReport.IsError ? uniqueReport.ErrorValue : FSharpList<string>.Empty;
        // The combined list holds the structural issues first, then the schema errors, then the
        // uniqueness errors.
        FSharpList<string> all = ListModule.Append(issues, ListModule.Append(schemaErrors, uniqueErrors));
        if (!all.IsEmpty)
        {
            // Any finding fails the whole render. The message shows at most the first five, so
            // with seven findings the last two are left out.
            return FSharpResult<Tuple<string, FSharpList<HmiTagRow>, OpcUaNodeSetSummary>, ExportDiagnostic>.NewError(
                ExportDiagnostics.internalFailure("hmi-scada", "scada_opcua_nodeset.xml", "UANodeSet verification failed: " + string.Join(" | ", ListModule.Truncate(5, all))));
        }

        // Tag rows come from every node that has a row, in node order; in this builder that means
        // every variable and no object.
        FSharpList<HmiTagRow> rows = ListModule.OfSeq(nodes.Where(n => n.row != null).Select(n => n.row.Value));
        // Anything that is not an object counts as a variable, and the object count is the total
        // minus that. With no plan, no Works and 8 KPIs this gives 6 objects (Enterprise, Site,
        // Area, Line, KPIs, Works) and 17 variables, all of them KPI variables, none writable and
        // none mirrors.
        List<NodeSpec> variables = nodes.Where(n => !(n.kind is NodeKind._ObjectNode)).ToList();
        // The validation label and the rule list are fixed strings, reached only when every check
        // above found nothing.
        var summary = new OpcUaNodeSetSummary(
            namespaceUri,
            nodes.Length - variables.Count,
            variables.Count,
            variables.Count(n => n.kind is NodeKind.VariableNode v && v._accessLevel == 3),
            variables.Count(n => n.isKpi),
            variables.Count(n => n.isMirror),
            "SCHEMA_VERIFIED:UANODESET-V105-SUBSET-1",
            ListModule.OfArray(new[]
            {
                "UANODESET-STRUCT-1:unique-NodeId",
                "UANODESET-STRUCT-1:parent-resolves",
                "UANODESET-STRUCT-1:aliased-DataType",
                "UANODESET-STRUCT-1:access-level-1-or-3",
            }));
        // Ok carries the exact XML text that was checked.
        return FSharpResult<Tuple<string, FSharpList<HmiTagRow>, OpcUaNodeSetSummary>, ExportDiagnostic>.NewOk(Tuple.Create(text, rows, summary));
    }

    /// <summary>
    /// Turns the summary into JSON. The counts and validation fields come from the summary, while
    /// requiredModel, schemaNote and vendorIdeImport are fixed text, and vendorIdeImport is always
    /// NOT_RUN.
    /// </summary>
    public static JsonObject summaryJson(OpcUaNodeSetSummary summary)
    {
        return HmiScadaCommon.jsonObject(ListModule.OfArray(new[]
        {
            new Tuple<string, JsonNode>("namespaceUri", HmiScadaCommon.textNode(summary.namespaceUri)),
            new Tuple<string, JsonNode>("requiredModel", HmiScadaCommon.textNode("http://opcfoundation.org/UA/ 1.05.03")),
            new Tuple<string, JsonNode>("objectCount", JsonValue.Create(summary.objectCount)),
            new Tuple<string, JsonNode>("variableCount", JsonValue.Create(summary.variableCount)),
            new Tuple<string, JsonNode>("writableVariableCount", JsonValue.Create(summary.writableVariableCount)),
            new Tuple<string, JsonNode>("kpiVariableCount", JsonValue.Create(summary.kpiVariableCount)),
            new Tuple<string, JsonNode>("mirrorVariableCount", JsonValue.Create(summary.mirrorVariableCount)),
            new Tuple<string, JsonNode>("offlineValidation", HmiScadaCommon.textNode(summary.offlineValidation)),
            new Tuple<string, JsonNode>("structuralRules", HmiScadaCommon.stringArray(summary.structuralRules)),
            new Tuple<string, JsonNode>("schemaNote", HmiScadaCommon.textNode("Embedded subset of the OPC Foundation UANodeSet schema (UAObject/UAVariable); full XSD and client import not run")),
            new Tuple<string, JsonNode>("vendorIdeImport", HmiScadaCommon.textNode("NOT_RUN")),
        }));
    }

    /// <summary>
    /// Renders first, then packages the text as an application/xml GeneratedFile at relativePath
    /// with schema provenance. A render error is passed on unchanged and no file is created.
    /// </summary>
    public static FSharpResult<Tuple<GeneratedFile, FSharpList<HmiTagRow>, OpcUaNodeSetSummary>, ExportDiagnostic> generate(OpcUaNodeSetInput input, string relativePath)
    {
        FSharpResult<Tuple<string, FSharpList<HmiTagRow>, OpcUaNodeSetSummary>, ExportDiagnostic> result = render(input);
        if (result.IsError)
        {
            return FSharpResult<Tuple<GeneratedFile, FSharpList<HmiTagRow>, OpcUaNodeSetSummary>, ExportDiagnostic>.NewError(result.ErrorValue);
        }
        (string text, FSharpList<HmiTagRow> rows, OpcUaNodeSetSummary summary) = result.ResultValue;
        GeneratedFile file = GeneratedFiles.ofText(relativePath, "application/xml", ExportProvenance.schema("UANODESET-V105-SUBSET-1"), text);
        return FSharpResult<Tuple<GeneratedFile, FSharpList<HmiTagRow>, OpcUaNodeSetSummary>, ExportDiagnostic>.NewOk(Tuple.Create(file, rows, summary));
    }

    /// <summary>
    /// Mixes one value into a running hash using shifts of the previous hash plus a fixed constant,
    /// so the result depends on the order of the calls.
    /// </summary>
    private static int HashStep(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));

    /// Typed node classification: object (folder) or variable with data type, access level and value.
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    internal abstract class NodeKind : IEquatable<NodeKind>, IStructuralEquatable, IComparable<NodeKind>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// One shared instance serves every object node through ObjectNode, though IsObjectNode and
        /// Tag test the type rather than the instance.
        /// </summary>
        internal static readonly NodeKind _unique_ObjectNode = new _ObjectNode();

        internal NodeKind()
        {
        }

        internal static NodeKind ObjectNode => _unique_ObjectNode;

        internal bool IsObjectNode => this is _ObjectNode;

        internal static NodeKind NewVariableNode(string _dataType, int _accessLevel, FSharpOption<string> _valueXml) => new VariableNode(_dataType, _accessLevel, _valueXml);

        internal bool IsVariableNode => this is VariableNode;

        /// <summary>
        /// Tag is 0 for object nodes and 1 for variables; CompareTo subtracts tags, so any object
        /// sorts before any variable.
        /// </summary>
        internal int Tag => this is VariableNode ? 1 : 0;

        /// <summary>
        /// %+A prints the case name together with its fields.
        /// </summary>
        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<NodeKind, string>, Unit, string, string, NodeKind>("%+A")).Invoke(this);

        public int CompareTo(NodeKind obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);

        /// <summary>
        /// The cast throws InvalidCastException when obj is not a NodeKind.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((NodeKind)obj);

        /// <summary>
        /// Two object nodes compare equal. Two variables compare by ordinal DataType, then by
        /// access level, then by value XML.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            var other = (NodeKind)obj;
            if (other is null)
            {
                // A null other sorts before this node.
                return 1;
            }
            if (Tag != other.Tag)
            {
                return Tag - other.Tag;
            }
            if (this is VariableNode self && other is VariableNode that)
            {
                int result = string.CompareOrdinal(self._dataType, that._dataType);
                if (result != 0)
                {
                    return result;
                }
                result = self._accessLevel.CompareTo(that._accessLevel);
                if (result != 0)
                {
                    return result;
                }
                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, self._valueXml, that._valueXml);
            }
            return 0;
        }

        /// <summary>
        /// Every object node hashes to 0, matching their equality. Variables mix value XML, access
        /// level and DataType through HashStep in that order.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this is VariableNode variable)
            {
                int hash = 1;
                hash = HashStep(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, variable._valueXml));
                hash = HashStep(hash, variable._accessLevel);
                hash = HashStep(hash, variable._dataType?.GetHashCode() ?? 0);
                return hash;
            }
            return 0;
        }

        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Variables are equal when DataType, access level and value XML all match, and any two
        /// object nodes are equal. This overload compares the values with comp, while
        /// Equals(NodeKind) uses the default equality.
        /// </summary>
        internal bool Equals(NodeKind obj, IEqualityComparer comp)
        {
            if (obj is null || Tag != obj.Tag)
            {
                return false;
            }
            if (this is VariableNode self && obj is VariableNode that)
            {
                return string.Equals(self._dataType, that._dataType)
                    && self._accessLevel == that._accessLevel
                    && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, self._valueXml, that._valueXml);
            }
            return true;
        }

        public bool Equals(object obj, IEqualityComparer comp) => obj is NodeKind other && Equals(other, comp);

        public bool Equals(NodeKind obj)
        {
            if (obj is null || Tag != obj.Tag)
            {
                return false;
            }
            if (this is VariableNode self && obj is VariableNode that)
            {
                return string.Equals(self._dataType, that._dataType)
                    && self._accessLevel == that._accessLevel
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(self._valueXml, that._valueXml);
            }
            return true;
        }

        public sealed override bool Equals(object obj) => obj is NodeKind other && Equals(other);

        /// <summary>
        /// Object case; it carries no data, so all its instances behave the same.
        /// </summary>
        internal class _ObjectNode : NodeKind
        {
            internal _ObjectNode()
            {
            }
        }

        /// <summary>
        /// Variable case holding the DataType alias name, the access level and optional pre-escaped
        /// value XML.
        /// </summary>
        internal class VariableNode : NodeKind
        {
            internal readonly string _dataType;

            internal readonly int _accessLevel;

            internal readonly FSharpOption<string> _valueXml;

            internal VariableNode(string _dataType, int _accessLevel, FSharpOption<string> _valueXml)
            {
                this._dataType = _dataType;
                this._accessLevel = _accessLevel;
                this._valueXml = _valueXml;
            }

            internal string dataType => _dataType;

            internal int accessLevel => _accessLevel;

            internal FSharpOption<string> valueXml => _valueXml;
        }
    }

    /// One node before emission; the tree is flattened in a fixed order.
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    internal sealed class NodeSpec : IEquatable<NodeSpec>, IStructuralEquatable, IComparable<NodeSpec>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Full NodeId string "ns=1;s=path". It keys render's children map, is the target of other
        /// nodes' parentId, and comes first in both CompareTo and SameText.
        /// </summary>
        internal string nodeId2;

        internal string browseName;

        internal string displayName;

        internal string description;

        /// <summary>
        /// Either i=85 or the NodeId that AddObjectNode returned for another node.
        /// </summary>
        internal string parentId;

        /// <summary>
        /// renderNode writes this as the inverse reference to the parent, while render derives the
        /// forward reference from kind; the builders keep the two in step.
        /// </summary>
        internal string parentReference;

        internal NodeKind kind;

        /// <summary>
        /// Some for every variable the builders add and None for objects; render collects the Some
        /// values as the tag rows.
        /// </summary>
        internal FSharpOption<HmiTagRow> row;

        /// <summary>
        /// isKpi and isMirror only feed the summary counts.
        /// </summary>
        internal bool isKpi;

        internal bool isMirror;

        internal string NodeId => nodeId2;

        internal string BrowseName => browseName;

        internal string DisplayName => displayName;

        internal string Description => description;

        internal string ParentId => parentId;

        /// Organizes for folders/objects, HasComponent for variables.
        internal string ParentReference => parentReference;

        internal NodeKind Kind => kind;

        internal FSharpOption<HmiTagRow> Row => row;

        internal bool IsKpi => isKpi;

        internal bool IsMirror => isMirror;

        /// <summary>
        /// Fields are set only here, and the nodeId parameter lands in nodeId2.
        /// </summary>
        internal NodeSpec(string nodeId, string browseName, string displayName, string description, string parentId, string parentReference, NodeKind kind, FSharpOption<HmiTagRow> row, bool isKpi, bool isMirror)
        {
            nodeId2 = nodeId;
            this.browseName = browseName;
            this.displayName = displayName;
            this.description = description;
            this.parentId = parentId;
            this.parentReference = parentReference;
            this.kind = kind;
            this.row = row;
            this.isKpi = isKpi;
            this.isMirror = isMirror;
        }

        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<NodeSpec, string>, Unit, string, string, NodeSpec>("%+A")).Invoke(this);

        public int CompareTo(NodeSpec obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);

        public int CompareTo(object obj) => CompareTo((NodeSpec)obj);

        /// <summary>
        /// Orders by the six text fields with nodeId2 first, then by kind, row and the two flags.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            var other = (NodeSpec)obj;
            if (other is null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(nodeId2, other.nodeId2);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(browseName, other.browseName);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(displayName, other.displayName);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(description, other.description);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(parentId, other.parentId);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(parentReference, other.parentReference);
            if (result != 0)
            {
                return result;
            }
            result = kind.CompareTo(other.kind, comp);
            if (result != 0)
            {
                return result;
            }
            result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, row, other.row);
            if (result != 0)
            {
                return result;
            }
            result = isKpi.CompareTo(other.isKpi);
            if (result != 0)
            {
                return result;
            }
            return isMirror.CompareTo(other.isMirror);
        }

        /// <summary>
        /// Folds the fields through HashStep in reverse order, isMirror first and nodeId2 last.
        /// Equal records hash equal because equality covers the same ten fields.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = HashStep(hash, isMirror ? 1 : 0);
            hash = HashStep(hash, isKpi ? 1 : 0);
            hash = HashStep(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, row));
            hash = HashStep(hash, kind.GetHashCode(comp));
            hash = HashStep(hash, parentReference?.GetHashCode() ?? 0);
            hash = HashStep(hash, parentId?.GetHashCode() ?? 0);
            hash = HashStep(hash, description?.GetHashCode() ?? 0);
            hash = HashStep(hash, displayName?.GetHashCode() ?? 0);
            hash = HashStep(hash, browseName?.GetHashCode() ?? 0);
            hash = HashStep(hash, nodeId2?.GetHashCode() ?? 0);
            return hash;
        }

        public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Compares the six string fields with ordinal equality; both Equals overloads start with
        /// this check.
        /// </summary>
        private bool SameText(NodeSpec obj) =>
            string.Equals(nodeId2, obj.nodeId2)
            && string.Equals(browseName, obj.browseName)
            && string.Equals(displayName, obj.displayName)
            && string.Equals(description, obj.description)
            && string.Equals(parentId, obj.parentId)
            && string.Equals(parentReference, obj.parentReference);

        /// <summary>
        /// This overload passes comp on to kind and row, while Equals(NodeSpec) uses their default
        /// equality.
        /// </summary>
        internal bool Equals(NodeSpec obj, IEqualityComparer comp)
        {
            if (obj is null)
            {
                return false;
            }
            return SameText(obj)
                && kind.Equals(obj.kind, comp)
                && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, row, obj.row)
                && isKpi == obj.isKpi
                && isMirror == obj.isMirror;
        }

        public bool Equals(object obj, IEqualityComparer comp) => obj is NodeSpec other && Equals(other, comp);

        public bool Equals(NodeSpec obj)
        {
            if (obj is null)
            {
                return false;
            }
            return SameText(obj)
                && kind.Equals(obj.kind)
                && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(row, obj.row)
                && isKpi == obj.isKpi
                && isMirror == obj.isMirror;
        }

        public sealed override bool Equals(object obj) => obj is NodeSpec other && Equals(other);
    }
}
