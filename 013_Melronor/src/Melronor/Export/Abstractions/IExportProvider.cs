using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions
{
    /// <summary>
    /// Contract every export family implements: its id and service codes, the targets it
    /// produces, option validation, and generation from one snapshot.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public interface IExportProvider
    {
        string FamilyId { get; }
        FSharpList<string> ServiceCodes { get; }
        FSharpSet<string> SupportedTargets { get; }
        FSharpSet<string> SupportedSingleFormats { get; }
        FSharpResult<JsonObject, FSharpList<ExportDiagnostic>> ValidateOptions(JsonObject familyOptions);
        FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> Generate(ExportSnapshot snapshot, FSharpSet<string> targets, JsonObject validatedOptions);
    }

    /// <summary>
    /// One file of an engineering export: a safe base name, its content type and its bytes.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class EngineeringArtifact
    {
        internal string fileName;
        internal string contentType;
        internal byte[] bytes;

        public EngineeringArtifact(string fileName, string contentType, byte[] bytes)
        {
            this.fileName = fileName;
            this.contentType = contentType;
            this.bytes = bytes;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string FileName => fileName;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string ContentType => contentType;

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public byte[] Bytes => bytes;
    }

    /// <summary>
    /// The JSON report of one engineering export together with the artifacts it produced.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class EngineeringExport
    {
        internal JsonObject report;
        internal FSharpList<EngineeringArtifact> artifacts;

        public EngineeringExport(JsonObject report, FSharpList<EngineeringArtifact> artifacts)
        {
            this.report = report;
            this.artifacts = artifacts;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public JsonObject Report => report;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpList<EngineeringArtifact> Artifacts => artifacts;
    }
}
