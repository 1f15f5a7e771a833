using System;
using System.IO;
using System.IO.Compression;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.CadTwinMedia
{
    public static partial class CadTwinMediaExportProvider
    {
        /// <summary>
        /// Post-processing of an options object that passed the spec check: the validated copy is
        /// handed on as it is.
        /// </summary>
        internal static FSharpResult<System.Text.Json.Nodes.JsonObject, FSharpList<ExportDiagnostic>> adp(FSharpResult<System.Text.Json.Nodes.JsonObject, FSharpList<ExportDiagnostic>> validated, Unit unitVar)
        {
            return validated;
        }

        /// <summary>True when any requested target belongs to the given target group.</summary>
        internal static bool adr(FSharpSet<string> targets, FSharpSet<string> group)
        {
            return SetModule.Exists(new SetMembershipFilter(group), targets);
        }

        /// <summary>
        /// Fills the engine-owned provenance keys from the snapshot where the options leave them
        /// absent.
        /// </summary>
        internal static System.Text.Json.Nodes.JsonObject withProvenanceDefaults(ExportSnapshot snapshot, System.Text.Json.Nodes.JsonObject result)
        {
            SetStringIfAbsent(result, "sourceHash", snapshot.NormalizedSourceHash);
            SetStringIfAbsent(result, "sourceSha", snapshot.SourceCommitSha);
            SetStringIfAbsent(result, "buildCommit", snapshot.BuildCommit);
            return result;
        }

        /// <summary>
        /// Structural provenance for a workbook that opens as a zip holding the content types, the
        /// workbook part and at least one worksheet; anything else is notRun.
        /// </summary>
        internal static VerificationProvenance xlsxStructural(byte[] bytes)
        {
            try
            {
                using var zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read);
                var sheets = 0;
                var parts = 0;
                foreach (var entry in zip.Entries)
                {
                    if (entry.FullName == "[Content_Types].xml" || entry.FullName == "xl/workbook.xml") parts++;
                    if (entry.FullName.StartsWith("xl/worksheets/sheet", StringComparison.Ordinal)) sheets++;
                }
                return parts == 2 && sheets > 0 ? ExportProvenance.structural("OOXML-XLSX-STRUCT-1") : ExportProvenance.notRun;
            }
            catch (InvalidDataException)
            {
                return ExportProvenance.notRun;
            }
        }

        internal sealed partial class SetMembershipFilter
        {
            public override bool Invoke(string t)
            {
                return entries.Contains(t);
            }
        }
    }
}
