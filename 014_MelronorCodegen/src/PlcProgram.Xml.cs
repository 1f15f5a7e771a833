using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;

namespace Melronor.Codegen
{
    public static partial class PlcProgram
    {
        /// <summary>
        /// PLCopen TC6 XML of a program: its variables as the POU interface (inputs, outputs, then
        /// locals, the order emitSt uses) and one LD network per instruction graph, run by one cyclic
        /// task at the program's scan period.
        /// </summary>
        internal static string emitXml(Program program, FSharpList<Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>>> graphs)
        {
            XNamespace ns = XNamespace.Get("http://www.plcopen.org/xml/tc6_0201");
            XNamespace mappingNs = XNamespace.Get("urn:melronor:plc-program:1");
            List<object> interfaceItems = new List<object>();
            foreach (Tuple<string, string> section in new[] { Tuple.Create("input", "inputVars"), Tuple.Create("output", "outputVars"), Tuple.Create("local", "localVars") })
            {
                FSharpList<Variable> active = ListModule.Filter(new VariableDirectionMatcher(section.Item1), program.VariableList);
                // Empty sections are left out, as emitSt leaves out their VAR block.
                if (active.IsEmpty)
                    continue;
                List<object> declared = new List<object>();
                foreach (Variable v in active)
                {
                    List<object> content = new List<object>();
                    content.Add(new XAttribute(XName.Get("name"), v.variableName));
                    // An empty address is treated like a missing one, as in emitSt.
                    if (v.addressOption != null && !string.Equals(v.addressOption.Value, ""))
                        content.Add(new XAttribute(XName.Get("address"), v.addressOption.Value));
                    content.Add(BuildXmlElement(ns, "type", ListModule.OfArray(new object[] { new XElement(ns + (string.Equals(v.variableDataType, "STRING") ? "string" : v.variableDataType)) })));
                    content.Add(BuildXmlElement(ns, "initialValue", ListModule.OfArray(new object[] { new XElement(ns + "simpleValue", new XAttribute(XName.Get("value"), v.initialValue)) })));
                    declared.Add(BuildXmlElement(ns, "variable", ListModule.OfSeq(content)));
                }
                interfaceItems.Add(BuildXmlElement(ns, section.Item2, ListModule.OfSeq(declared)));
            }
            string interval = "T#" + program.ScanPeriod.ToString(CultureInfo.InvariantCulture) + "ms";
            XDocument doc = BuildProjectXml(program, graphs, ns, mappingNs, ListModule.OfSeq(interfaceItems), "TASK_MAIN", interval, false);
            return doc.Declaration.ToString() + "\n" + doc.ToString(SaveOptions.None).Replace("\r\n", "\n") + "\n";
        }
    }
}
