/*
 * Computes layout and naming helpers and builds an XML ladder-logic project document for one
 * program. BuildProjectXml walks each instruction's node graph and turns every node into one
 * graphic element. A running vertical offset, shared with the connection-point builder, stacks the
 * graphs one below another. It then wraps the elements in a fixed project skeleton: file and
 * content headers, a single program POU, and one configuration, resource, task and instance. The
 * smaller helpers are independent pure functions: a per-character width estimate, export-format
 * alias folding, work lookup for a variable spec, and uid name prefixing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Core;

namespace Melronor.Codegen
{
    public static partial class PlcProgram
    {
        /// <summary>
        /// Gives an approximate rendered width for one character. Every non-ASCII character counts
        /// as 12.0, the wide glyphs M, W, @ and # count as 8.5, and anything else counts as 7.2, so
        /// "MW" measures 17.0 and "ab" measures 14.4.
        /// </summary>
        internal static double GetCharWidth(char ch)
        {
            if (ch > 127)
                return 12.0;
            switch (ch)
            {
                case 'M':
                case 'W':
                case '@':
                case '#':
                    return 8.5;
                default:
                    return 7.2;
            }
        }

        // -------------------------------------------------------------------
        // Format canonicalisation. Vendor aliases (`ls`, `xg5000`, `siemens`,
        // ...) are folded to the concrete emitter key (`xgi`, `tia`, ...);
        // any other value is returned trimmed and lower-cased.
        // -------------------------------------------------------------------

        internal static string canonicalExportFormat(string format)
        {
            // A null format becomes the empty string, which matches no alias and is returned as
            // is; " LS " trims and lower-cases to "ls" and so maps to "xgi".
            string key = ((object)format == null) ? "" : format.Trim().ToLowerInvariant();
            if (key == "ls" || key == "xg5000")
                return "xgi";
            if (key == "siemens")
                return "tia";
            if (key == "mitsubishi")
                return "gxw3";
            if (key == "rockwell")
                return "l5x";
            if (key == "omron")
                return "sysmac";
            if (key == "codesys3")
                return "codesys";
            if (key == "beckhoff")
                return "twincat";
            // Unmatched keys pass through already normalised, so " Foo " comes back as "foo" and
            // no caller needs to trim again.
            return key;
        }

        // -------------------------------------------------------------------
        // Resolves the work that owns a variable spec: by owner work id
        // first, then by source name in the qualified-id table.
        // -------------------------------------------------------------------

        internal static FSharpOption<IrWork> FindWorkForSpec(Dictionary<string, IrWork> worksById, Dictionary<string, IrWork> worksByQualifiedId, FSharpOption<TypedPlcIr.PlcVarSpec> specOpt)
        {
            // An F# None option is null at runtime, so this check covers a missing spec.
            if (specOpt == null)
                return null;
            TypedPlcIr.PlcVarSpec spec = specOpt.Value;
            IrWork ownerWork;
            // The owner work id wins even when sourceName would also match an entry in the
            // qualified table; the fallback runs only when the id lookup misses.
            if (worksById.TryGetValue(spec.ownerWorkId, out ownerWork))
                return FSharpOption<IrWork>.Some(ownerWork);
            IrWork qualifiedWork;
            if (worksByQualifiedId.TryGetValue(spec.sourceName, out qualifiedWork))
                return FSharpOption<IrWork>.Some(qualifiedWork);
            return null;
        }

        /// <summary>
        /// Null, empty or whitespace input yields "GLOBAL". The exact, case-sensitive "GLOBAL" and
        /// names already starting with "uid_" are left unchanged, so applying this twice changes
        /// nothing. "Main" becomes "uid_Main", and "global" becomes "uid_global".
        /// </summary>
        internal static string NormalizeUidName(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
                return "GLOBAL";
            if (string.Equals(raw, "GLOBAL") || raw.StartsWith("uid_", StringComparison.Ordinal))
                return raw;
            return "uid_" + raw;
        }

        // Build the graphic XML for one LD program + explicit instruction/node graph.
        internal static XDocument BuildProjectXml(Program program, FSharpList<Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>>> graphs, XNamespace ns, XNamespace mappingNs, FSharpList<object> interfaceItems, string taskName, string taskInterval, bool anchorMappingOnly)
        {
            // Packs its arguments into an F# list, the child-content form BuildXmlElement takes.
            FSharpList<object> Items(params object[] items) => ListModule.OfArray(items);

            List<object> list = new List<object>();
            // Running vertical shift shared by reference with BuildConnectionPointIn. It is added
            // to node Y values, so each graph is drawn below the ones before it.
            FSharpRef<int> xOffset = new FSharpRef<int>(0);
            FSharpList<Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>>> graphList = graphs;
            FSharpList<Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>>> graphRest = graphList.TailOrNull;
            // F# list walk: the empty list has a null tail, so the loop handles every graph and
            // stops at the end without touching the empty node.
            while (graphRest != null)
            {
                Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>> graph = graphList.HeadOrDefault;
                FSharpList<Wire> wires = graph.Item3;
                Instruction instruction = graph.Item1;
                FSharpList<Node> nodes = graph.Item2;
                // Per-graph lookup from node id to a string key built by NodeKeyPairMapper; it is
                // rebuilt for each graph and passed with that graph's wires to resolve input
                // connections.
                FSharpMap<int, string> map = MapModule.OfList(ListModule.Map<Node, Tuple<int, string>>(NodeKeyPairSelector.NodeKeyPairMapper, nodes));
                FSharpList<Node> nodeList = nodes;
                FSharpList<Node> nodeRest = nodeList.TailOrNull;
                while (nodeRest != null)
                {
                    Node node = nodeList.HeadOrDefault;
                    string kind = node.nodeKind;
                    // Rail kinds are renamed to leftPowerRail and rightPowerRail for the element
                    // name; every other kind is used as the element name unchanged.
                    string name = (kind == "leftRail" || kind == "rightRail") ? ((!(kind == "leftRail")) ? "rightPowerRail" : "leftPowerRail") : kind;
                    List<object> children = new List<object>();
                    children.Add(new XAttribute(XName.Get("localId"), (object)node.nodeId));
                    children.Add(new XAttribute(XName.Get("width"), (object)node.nodeWidth));
                    children.Add(new XAttribute(XName.Get("height"), (object)node.nodeHeight));
                    // Connectors and continuations get no executionOrderId; all other node kinds
                    // carry their nodeOrder.
                    if (node.nodeKind != "connector" && node.nodeKind != "continuation")
                        children.Add(new XAttribute(XName.Get("executionOrderId"), (object)node.nodeOrder));
                    if (node.nodeKind == "block")
                        children.Add(new XAttribute(XName.Get("typeName"), (object)node.nodeTypeName));
                    if (node.nodeKind == "contact" || node.nodeKind == "coil")
                        children.Add(new XAttribute(XName.Get("negated"), (object)(node.nodeNegated ? "true" : "false")));
                    if (node.nodeKind == "coil")
                        children.Add(new XAttribute(XName.Get("storage"), (object)"none"));
                    // Only the absolute position is shifted by the running offset; the leftRail
                    // port relPositions below stay relative to their node.
                    children.Add(BuildXmlPosition(ns, "position", node.nodeX, node.nodeY + xOffset.contents));
                    switch (node.nodeKind)
                    {
                        case "block":
                        {
                            // Each input port becomes a variable element named by its port name,
                            // holding the connection point built from the graph's wires and key
                            // map.
                            children.Add(BuildXmlElement(ns, "inputVariables", ListModule.OfSeq<object>(from v in node.nodeInputs
                                select BuildXmlElement(ns, "variable", Items(new XAttribute(XName.Get("formalParameter"), (object)v.portName), BuildConnectionPointIn(ns, wires, map, node, xOffset, v))))));
                            // Blocks always get an inOutVariables element, even though it is
                            // always empty here.
                            children.Add(BuildXmlElement(ns, "inOutVariables", FSharpList<object>.Empty));
                            children.Add(BuildXmlElement(ns, "outputVariables", ListModule.OfSeq<object>(from v in node.nodeOutputs
                                select BuildXmlElement(ns, "variable", Items(new XAttribute(XName.Get("formalParameter"), (object)v.portName), gpq(ns, v))))));
                            break;
                        }
                        case "contact":
                        case "coil":
                            // Contacts and coils read only the first input and output port, so
                            // each must have at least one of each, or Head throws.
                            children.Add(BuildConnectionPointIn(ns, wires, map, node, xOffset, node.nodeInputs.Head));
                            children.Add(gpq(ns, node.nodeOutputs.Head));
                            children.Add(BuildXmlElement(ns, "variable", Items((object)node.nodeVariable)));
                            break;
                        case "inVariable":
                            children.Add(gpq(ns, node.nodeOutputs.Head));
                            children.Add(BuildXmlElement(ns, "expression", Items((object)node.nodeVariable)));
                            break;
                        case "outVariable":
                            children.Add(BuildConnectionPointIn(ns, wires, map, node, xOffset, node.nodeInputs.Head));
                            children.Add(BuildXmlElement(ns, "expression", Items((object)node.nodeVariable)));
                            break;
                        case "connector":
                            children.Add(new XAttribute(XName.Get("name"), (object)node.nodeVariable));
                            children.Add(BuildConnectionPointIn(ns, wires, map, node, xOffset, node.nodeInputs.Head));
                            break;
                        case "continuation":
                            children.Add(new XAttribute(XName.Get("name"), (object)node.nodeVariable));
                            children.Add(gpq(ns, node.nodeOutputs.Head));
                            break;
                        // A left rail has no inputs; it emits one connectionPointOut per output
                        // port, each at its own relative position.
                        case "leftRail":
                            FSharpList<Port> portList = node.nodeOutputs;
                            FSharpList<Port> portRest = portList.TailOrNull;
                            while (portRest != null)
                            {
                                Port port = portList.HeadOrDefault;
                                children.Add(BuildXmlElement(ns, "connectionPointOut", Items(new XAttribute(XName.Get("formalParameter"), (object)port.portName), BuildXmlPosition(ns, "relPosition", port.portX, port.portY))));
                                portList = portRest;
                                portRest = portList.TailOrNull;
                            }
                            break;
                        case "rightRail":
                            children.Add(BuildConnectionPointIn(ns, wires, map, node, xOffset, node.nodeInputs.Head));
                            break;
                        default:
                            // Any node kind not listed above is passed to ThrowUnsupported with
                            // this message instead of producing an element.
                            ThrowUnsupported<Unit>("Unknown XML graphic node");
                            break;
                    }
                    // When anchorMappingOnly is set, only left-rail nodes carry the network
                    // mapping, so each network is tagged once instead of on every node.
                    if (!anchorMappingOnly || node.nodeKind == "leftRail")
                    {
                        XName mappingName = mappingNs + "mapping";
                        object[] content = new object[2]
                        {
                            new XAttribute("networkId", (object)("net_" + instruction.instructionIndex.ToString(null, CultureInfo.InvariantCulture))),
                            new XAttribute("stageId", (object)instruction.stageName)
                        };
                        XElement mapping = new XElement(mappingName, content);
                        // The mapping sits in an addData/data wrapper with handleUnknown set to
                        // "implementation", which lets readers that do not know the custom data
                        // name skip it.
                        children.Add(BuildXmlElement(ns, "addData", Items(BuildXmlElement(ns, "data", Items(new XAttribute(XName.Get("name"), (object)"urn:melronor:plc-program:1"), new XAttribute(XName.Get("handleUnknown"), (object)"implementation"), mapping)))));
                    }
                    list.Add(BuildXmlElement(ns, name, ListModule.OfSeq(children)));
                    nodeList = nodeRest;
                    nodeRest = nodeList.TailOrNull;
                }
                // Moves the offset down by the largest extent NodeExtentMapper reports for this
                // graph, plus a 24-unit gap. Extents of 100 then 60 give offsets 0, 124 and 208.
                // List max throws on an empty list, so every graph needs at least one node.
                xOffset.contents += ListModule.Max(ListModule.Map<Node, int>(NodeExtentSelector.NodeExtentMapper, nodes)) + 24;
                graphList = graphRest;
                graphRest = graphList.TailOrNull;
            }

            // The header attributes are constants and do not depend on the program or graphs.
            XElement fileHeader = BuildXmlElement(ns, "fileHeader", Items(
                new XAttribute(XName.Get("companyName"), (object)"ValleZo"),
                new XAttribute(XName.Get("productName"), (object)"MELRONOR"),
                new XAttribute(XName.Get("productVersion"), (object)"1"),
                new XAttribute(XName.Get("creationDateTime"), (object)"2026-10-28T00:00:00Z")));

            List<object> coordinateItems = new List<object>();
            // Declares 1:1 scaling for all three graphical languages, although the body holds only
            // an LD section.
            foreach (string item in new string[] { "fbd", "ld", "sfc" })
            {
                coordinateItems.Add(BuildXmlElement(ns, item, Items(BuildXmlElement(ns, "scaling", Items(new XAttribute(XName.Get("x"), (object)1), new XAttribute(XName.Get("y"), (object)1))))));
            }
            XElement contentHeader = BuildXmlElement(ns, "contentHeader", Items(
                new XAttribute(XName.Get("name"), (object)program.ProgramName),
                BuildXmlElement(ns, "coordinateInfo", ListModule.OfSeq(coordinateItems))));

            // The single POU is a program named after the input program; its body holds all node
            // elements from every graph in one LD section, in graph and node order.
            XElement pou = BuildXmlElement(ns, "pou", Items(
                new XAttribute(XName.Get("name"), (object)program.ProgramName),
                new XAttribute(XName.Get("pouType"), (object)"program"),
                BuildXmlElement(ns, "interface", interfaceItems),
                BuildXmlElement(ns, "body", Items(BuildXmlElement(ns, "LD", ListModule.OfSeq(list))))));
            XElement types = BuildXmlElement(ns, "types", Items(
                BuildXmlElement(ns, "dataTypes", FSharpList<object>.Empty),
                BuildXmlElement(ns, "pous", Items(pou))));

            // The instance name is fixed; its typeName links it back to the POU declared above.
            XElement pouInstance = BuildXmlElement(ns, "pouInstance", Items(
                new XAttribute(XName.Get("name"), (object)"INST_MAIN"),
                new XAttribute(XName.Get("typeName"), (object)program.ProgramName)));
            // The task uses the caller's name and interval with a constant priority of 1, and runs
            // the single instance.
            XElement task = BuildXmlElement(ns, "task", Items(
                new XAttribute(XName.Get("name"), (object)taskName),
                new XAttribute(XName.Get("interval"), (object)taskInterval),
                new XAttribute(XName.Get("priority"), (object)1),
                pouInstance));
            XElement resource = BuildXmlElement(ns, "resource", Items(
                new XAttribute(XName.Get("name"), (object)"RES_MAIN"),
                task));
            XElement configuration = BuildXmlElement(ns, "configuration", Items(
                new XAttribute(XName.Get("name"), (object)"CFG_MELRONOR"),
                resource));
            XElement instances = BuildXmlElement(ns, "instances", Items(BuildXmlElement(ns, "configurations", Items(configuration))));

            // The project children are added in this order, so headers come before types and types
            // before instances in the output.
            XElement project = BuildXmlElement(ns, "project", Items(fileHeader, contentHeader, types, instances));
            // Passing null as standalone leaves that attribute out of the XML declaration.
            return new XDocument(new XDeclaration("1.0", "utf-8", null), project);
        }
    }
}
