/*
 * Holds shared defaults for PLCopen XML export: a segmentation policy, the XML namespace, a
 * mapping element name, invariant culture, a UTF-8 encoding and an identifier regex. All of them
 * are set once in the static constructor and are read-only afterwards, apart from one writable
 * counter.
 */
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Melronor.Export.PlcOpen;
namespace ExportConstants
{
    internal static class PlcOpenDefaults2
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly PlcOpenPouSegmenter.SegmentationPolicy DefaultSegmentationPolicy;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly XNamespace PlcOpenNamespace;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly XName MappingName;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly System.Globalization.CultureInfo InvariantCulture;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly UTF8Encoding Utf8NoBom;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Regex IdentifierPattern;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static int SharedCounter;
        /// <summary>
        /// The runtime runs this once, before any field is first read, so every reader sees these
        /// values; UTF8Encoding(false) writes no byte order mark.
        /// </summary>
        static PlcOpenDefaults2() { DefaultSegmentationPolicy = new PlcOpenPouSegmenter.SegmentationPolicy(200, 28000); PlcOpenNamespace = XNamespace.Get("http://www.plcopen.org/xml/tc6_0201"); MappingName = XName.Get("mapping", "urn:melronor:plc-program:1"); InvariantCulture = System.Globalization.CultureInfo.InvariantCulture; Utf8NoBom = new UTF8Encoding(false); IdentifierPattern = new Regex(@"[\p{L}_][\p{L}\p{Nd}_]*", RegexOptions.CultureInvariant); }
    }
}
