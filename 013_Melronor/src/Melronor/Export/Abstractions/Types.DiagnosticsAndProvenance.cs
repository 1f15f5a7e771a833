/*
 * Turns export outcomes into JSON and packages output bytes as hashed files. Diagnostics become a
 * five-key object. Generated files are built from bytes, text or a JSON node, and every path
 * funnels into ofBytes, which normalizes the path and stamps a sha256 digest. A file's manifest
 * entry embeds its provenance, rendered by ExportProvenance, which collapses the tagged validation
 * states into prefixed strings.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using AddressParsing;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class ExportDiagnostics
    {
        /// <summary>
        /// Maps each diagnostic field to a fixed key. Values are written as stored, with no check
        /// or default.
        /// </summary>
        public static JsonObject toJson(ExportDiagnostic diagnostic)
        {
            JsonObject jsonObject;
            
            jsonObject = new JsonObject((JsonNodeOptions?) null);
            
            jsonObject["code"] = JsonValue.Create(diagnostic.errorCode, (JsonNodeOptions?) null);
            jsonObject["httpStatus"] = JsonValue.Create(diagnostic.httpStatusCode, (JsonNodeOptions?) null);
            jsonObject["family"] = JsonValue.Create(diagnostic.familyName, (JsonNodeOptions?) null);
            jsonObject["target"] = JsonValue.Create(diagnostic.targetName, (JsonNodeOptions?) null);
            jsonObject["message"] = JsonValue.Create(diagnostic.messageText, (JsonNodeOptions?) null);
            return jsonObject;
        }

        /// <summary>
        /// A requested target or value the family does not produce (HTTP 422).
        /// </summary>
        public static ExportDiagnostic unsupported(string family, string target, string message) =>
            new ExportDiagnostic("EXPORT-E422_UNSUPPORTED", 422, family, target, message);

        /// <summary>
        /// An option the caller supplied that the family rejects (HTTP 400).
        /// </summary>
        public static ExportDiagnostic invalidOptions(string family, string target, string message) =>
            new ExportDiagnostic("EXPORT-E400_INVALID_OPTIONS", 400, family, target, message);

        /// <summary>
        /// Generation failed inside the family (HTTP 500).
        /// </summary>
        public static ExportDiagnostic internalFailure(string family, string target, string message) =>
            new ExportDiagnostic("EXPORT-E500_GENERATION_FAILED", 500, family, target, message);
    }
    
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class GeneratedFiles
    {
      [CompilationMapping(SourceConstructFlags.Value)]
      internal static UTF8Encoding utf8 => ExportComparison.Utf8NoBom;

      /// <summary>
      /// Digest label: "sha256:" followed by 64 lowercase hex characters. ofBytes builds the same
      /// form inline, so both give equal strings for equal bytes.
      /// </summary>
      public static string sha256Hex(byte[] bytes)
      {
        return $"sha256:{Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant()}";
      }

      /// <summary>
      /// Null or zero-length content throws ArgumentException, with the path in the message and the
      /// error code as the parameter name. The path is normalized to forward slashes with leading
      /// slashes dropped: \out\plan.json becomes out/plan.json, with the file name plan.json. The
      /// digest covers exactly the stored bytes.
      /// </summary>
      public static GeneratedFile ofBytes(
        string relativePath,
        string contentType,
        VerificationProvenance provenance,
        byte[] bytes)
      {
        if (bytes == null ||
            bytes.Length == 0)
          throw new ArgumentException($"Generated file is empty: {relativePath}",
              "EXPORT-E500_EMPTY_ARTIFACT");
        var str = relativePath.Replace('\\', '/').TrimStart('/');
        return new GeneratedFile(Path.GetFileName(str), str, contentType, bytes,
          $"sha256:{Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant()}", provenance);
      }

      /// <summary>
      /// UTF-8 without a byte order mark; the text is stored as given.
      /// </summary>
      public static GeneratedFile ofText(string relativePath, string contentType, VerificationProvenance provenance, string text)
      {
        // Empty text yields zero bytes, so ofBytes throws.
        return ofBytes(relativePath, contentType, provenance, utf8.GetBytes(text));
      }

      public static GeneratedFile ofJson(string relativePath,
        VerificationProvenance provenance,
        JsonNode node)
      {
        var text = node
          .ToJsonString(new JsonSerializerOptions
          {
              WriteIndented = true,
              Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
          }).Replace("\r\n", "\n") + "\n";
        return ofText(relativePath, "application/json", provenance, text);
      }

      /// <summary>
      /// Describes one file for a manifest. kind is the family id, bytes is the content length,
      /// sha256 is the stored digest, and status is the constant READY for every entry.
      /// </summary>
      public static JsonObject manifestEntry(
        string familyId,
        GeneratedFile file)
      {
        var jsonObject = new JsonObject((JsonNodeOptions?) null);
        jsonObject["kind"] = JsonValue.Create(familyId, 
            (JsonNodeOptions?) null);
        jsonObject["name"] = JsonValue.Create(file.fileNameValue, 
            (JsonNodeOptions?) null);
        jsonObject["path"] = JsonValue.Create(file.relativePathValue, 
            (JsonNodeOptions?) null);
        jsonObject["mimeType"] = JsonValue.Create(file.contentTypeValue,
            (JsonNodeOptions?) null);
        jsonObject["bytes"] =
            JsonValue.Create(file.bytesValue.Length,
                (JsonNodeOptions?) null);
        jsonObject["sha256"] = JsonValue.Create(file.sha256Value, 
            (JsonNodeOptions?) null);
        jsonObject["status"] = JsonValue.Create("READY", 
            (JsonNodeOptions?) null);
        jsonObject["provenance"] = ExportProvenance.toJson(file.provenanceValue);
        return jsonObject;
      }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class ExportProvenance
    {
        [CompilationMapping(SourceConstructFlags.Value)]
        public static VerificationProvenance notRun => ExportComparison.Provenance;

        /// <summary>
        /// The output was checked against the named schema; nothing else was run.
        /// </summary>
        public static VerificationProvenance schema(string schemaId) =>
            new VerificationProvenance(OfflineValidationState.NewSchemaVerified(schemaId), "NOT_RUN", VendorImportState.NotRun, "NOT_RUN");

        /// <summary>
        /// Only the file's internal structure was checked, by the named rule set.
        /// </summary>
        public static VerificationProvenance structural(string ruleSetId) =>
            new VerificationProvenance(OfflineValidationState.NewStructuralVerified(ruleSetId), "NOT_RUN", VendorImportState.NotRun, "NOT_RUN");

        /// <summary>
        /// Renders the validation state as text. SchemaVerified gives SCHEMA_VERIFIED: plus the
        /// schema id, StructuralVerified gives STRUCTURAL_VERIFIED: plus the rule set id, and any
        /// other case, null included, gives NOT_APPLICABLE.
        /// </summary>
        public static string offlineValidationText(OfflineValidationState state)
        {
            return state is OfflineValidationState.SchemaVerified
                ? $"SCHEMA_VERIFIED:{((OfflineValidationState.SchemaVerified) state)._schemaId}"
                : (state is OfflineValidationState.StructuralVerified
                    ? 
                    $"STRUCTURAL_VERIFIED:{((OfflineValidationState.StructuralVerified) state)._ruleSetId}"
                    : "NOT_APPLICABLE");
        }

        /// <summary>
        /// Only VendorCliVerified carries detail, giving VENDOR_CLI_VERIFIED: plus its tool text.
        /// Every other case, null included, reads NOT_RUN, the same word the factories above store
        /// in the plain fields.
        /// </summary>
        public static string vendorImportText(VendorImportState state)
        {
            return state is VendorImportState.VendorCliVerified
                ? $"VENDOR_CLI_VERIFIED:{((VendorImportState.VendorCliVerified) state)._toolAndVersion}"
                : "NOT_RUN";
        }

        /// <summary>
        /// Writes four keys: the two tagged states go through the text helpers above, and the two
        /// plain strings are written as stored.
        /// </summary>
        public static JsonObject toJson(VerificationProvenance provenance)
        {
            JsonObject jsonObject;
            
            jsonObject = new JsonObject((JsonNodeOptions?) null);
            
            jsonObject["offlineValidation"] =
                JsonValue.Create(offlineValidationText(provenance.offlineValidation),
                    (JsonNodeOptions?) null);
            jsonObject["artifactScanEquivalence"] =
                JsonValue.Create(provenance.artifactScanEquivalence,
                    (JsonNodeOptions?) null);
            jsonObject["vendorIdeImport"] =
                JsonValue.Create(vendorImportText(provenance.vendorIdeImport),
                    (JsonNodeOptions?) null);
            
            jsonObject["physicalAcceptance"] = JsonValue.Create(provenance.physicalAcceptance, (JsonNodeOptions?) null);         
            return jsonObject;
        }
    }
}
