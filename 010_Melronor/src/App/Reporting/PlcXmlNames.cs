using System.Xml.Linq;
using Microsoft.FSharp.Collections;

namespace ExportConstants
{
    /// <summary>
    /// Names the AutomationML (CAEX) export of the electrical part uses: the role classes its
    /// elements refer to (PLC, Rack, PLCModule, PLCChannel) and the XML Schema instance namespace.
    /// </summary>
    internal static class PlcXmlNames
    {
        internal static readonly FSharpList<string> HierarchyNames =
            ListModule.OfArray(new[] { "PLC", "Rack", "PLCModule", "PLCChannel" });

        internal static readonly XNamespace XsiNamespace = XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance");
    }
}
