using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace ExportConstants
{
    /// <summary>
    /// JSON writer settings and the unbound-address text of the PLC symbol table. The compact and
    /// indented options keep non-ASCII identifiers unescaped; the two mutable slots start compact.
    /// </summary>
    internal static class JsonSettings
    {
        internal static readonly string UnboundText = "UNBOUND";

        internal static readonly JsonSerializerOptions CompactJsonOptions = new JsonSerializerOptions { WriteIndented = false, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        internal static readonly JsonSerializerOptions IndentedJsonOptions = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        internal static JsonSerializerOptions DefaultJsonOptions = CompactJsonOptions;

        internal static JsonSerializerOptions FallbackJsonOptions = CompactJsonOptions;

        internal static readonly CultureInfo InvariantCulture = CultureInfo.InvariantCulture;
    }
}
