/*
 * Turns engineering export targets into canonical families, generates one family's export from a
 * snapshot, and checks and stamps the result. tryFamily folds aliases such as "svc-14" or
 * "timing-pdf" to a family, and select expands a target list into distinct families, with
 * "engineering" standing for every family. For one family, optionsFor cuts that family's options
 * out of the resolved title-block envelope and injects engine-owned provenance. generateFor then
 * dispatches to the media, timing/safety/diagnostic or electrical provider, maps failures onto
 * ArgumentException whose ParamName carries an ENGINEERING_ code, validates artifact names and
 * sizes, and stamps the report. package merges several family exports into one zip with a
 * manifest, and the nested FSharpFunc classes are the mapping and comparing functions handed to
 * ListModule.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Export.CadTwinMedia;
using Melronor.Export.Electrical;
using Melronor.Export.TimingSafetyDiag;

namespace Melronor.Export.Registry
{
    /// <summary>
    /// Engineering export catalog. Target aliases share one IR snapshot and one
    /// validation boundary; unavailable engines are rejected explicitly.
    /// </summary>
    public static partial class EngineeringExports
    {
        /// <summary>
        /// The full family list. TargetFamilyMapper returns it for the "engineering" target, so
        /// that target expands to every entry of ArtifactCatalog.FormatNameList.FormatNames.
        /// </summary>
        public static FSharpList<string> families => ArtifactCatalog.FormatNameList.FormatNames;

        /// <summary>
        /// Folds any accepted alias to its canonical family after trimming and lower-casing, so "
        /// Timing-PDF " becomes "timing-pdf" and yields Some "timing". Null input is treated as ""
        /// and, like any unlisted text, returns null, which is how FSharpOption represents None, so
        /// callers test the result against null. The umbrella target "engineering" is not listed
        /// here and also returns null.
        /// </summary>
        public static FSharpOption<string> tryFamily(string value)
        {
            string normalized = value == null ? "" : value.Trim().ToLowerInvariant();
            switch (normalized)
            {
                // Plain names, format-suffixed names (-html, -zip, -pdf, -xlsx, -svg) and svc-
                // service numbers all map to the same family, so later steps see only the family.
                case "scene3d-html":
                case "scene3d-html-zip":
                case "3d-html":
                case "svc-13":
                    return FSharpOption<string>.Some("scene3d-html");
                case "film":
                case "film-html":
                case "film-zip":
                case "svc-19":
                    return FSharpOption<string>.Some("film");
                case "timing":
                case "timing-html":
                case "timing-zip":
                case "timing-report-html":
                case "timing-pdf":
                case "timing-svg":
                case "timing_iso7200.svg":
                case "handshake":
                case "svc-14":
                case "svc-21":
                case "svc-14-timing":
                case "svc-21-handshake":
                    return FSharpOption<string>.Some("timing");
                case "optimizer":
                case "optimize":
                case "optimizer-html":
                case "optimizer-zip":
                case "optimizer-report-html":
                case "optimizer-pdf":
                case "optimizer-xlsx":
                case "svc-15":
                case "svc-15-optimizer":
                    return FSharpOption<string>.Some("optimizer");
                case "io-bom":
                case "io-bom-xlsx":
                case "io-bom-html":
                case "io-bom-zip":
                case "eplan":
                case "svc-16":
                case "svc-16-io-bom":
                    return FSharpOption<string>.Some("io-bom");
                case "safety":
                case "safety-html":
                case "safety-zip":
                case "safety-report-html":
                case "safety-pdf":
                case "fmea":
                case "fat":
                case "fat-xlsx":
                case "fat-pdf":
                case "sistema-csv":
                case "svc-17":
                case "svc-17-safety":
                    return FSharpOption<string>.Some("safety");
                case "shadow":
                case "shadow-html":
                case "shadow-zip":
                case "shadow-report-html":
                case "shadow-pdf":
                case "shadow-xlsx":
                case "svc-18":
                case "svc-18-shadow":
                    return FSharpOption<string>.Some("shadow");
                default:
                    return null;
            }
        }

        /// <summary>
        /// "engineering" is accepted only as an exact, case-sensitive match, while family aliases
        /// go through tryFamily and so tolerate surrounding spaces and any casing; " Engineering"
        /// is therefore rejected.
        /// </summary>
        public static bool isTarget(string value) =>
            string.Equals(value, "engineering", StringComparison.Ordinal)
            || tryFamily(value) != null;

        /// <summary>
        /// Expands each target with TargetFamilyMapper and drops repeats, keeping first-occurrence
        /// order: ["svc-14"; "timing-pdf"; "safety"] gives ["timing"; "safety"]. An unknown target
        /// throws ArgumentException with ParamName ENGINEERING_EXPORT_TARGET, so one bad target
        /// fails the whole selection. An empty list gives an empty list.
        /// </summary>
        public static FSharpList<string> select(FSharpList<string> targets) =>
            ListModule.Distinct<string>(ListModule.Collect<string, string>(TargetFamilyMapper.Instance, targets));

        /// <summary>
        /// Ordinal membership test: true as soon as an element equals value exactly, false for an
        /// empty list. package uses it to see whether any family reported INCONCLUSIVE.
        /// </summary>
        internal static bool ContainsValueTagged<T>(string value, T tag, FSharpList<string> values)
        {
            foreach (var item in values)
                if (string.Equals(value, item, StringComparison.Ordinal))
                    return true;
            return false;
        }

        /// <summary>
        /// Same ordinal membership test as ContainsValueTagged.
        /// </summary>
        internal static bool ContainsValueKeyed<T>(string value, T key, FSharpList<string> values)
        {
            foreach (var item in values)
                if (string.Equals(value, item, StringComparison.Ordinal))
                    return true;
            return false;
        }

        /// <summary>
        /// Builds the options object for one family's generator. It first resolves the title-block
        /// envelope for this family alone, which throws with an ENGINEERING_ code on invalid input.
        /// It then takes the family's own section, falling back to the cad-twin-media section for
        /// scene3d-html and film, to the dpp section for shadow, or else to an empty object.
        /// </summary>
        public static JsonObject optionsFor(
            JsonObject allOptions,
            string family,
            string sourceHash,
            string sourceSha,
            string buildCommit)
        {
            var envelope = resolveEnvelopeForFamilies(ListModule.OfArray(new[] { family }), allOptions);
            JsonObject @object;
            // JsonObject's indexer yields null for a missing key, so an absent or non-object
            // section falls through to the fallbacks below.
            var specific = envelope[family];
            if (specific is JsonObject specificObject)
                @object = specificObject.DeepClone().AsObject();
            else if (family == "scene3d-html" || family == "film")
            {
                var media = envelope["cad-twin-media"];
                @object = media is JsonObject mediaObject
                    ? EngineeringCommon.clone(mediaObject).AsObject()
                    : new JsonObject();
            }
            else if (family == "shadow" && envelope["dpp"] is JsonObject dpp)
            {
                // Shadow reuses a deep clone of the dpp section with the sixteen listed keys
                // removed; the envelope's dpp object keeps them, and a key that is not present is
                // simply skipped by Remove.
                var copy = dpp.DeepClone().AsObject();
                foreach (var source in ListModule.OfArray(new[]
                {
                    "manufacturerName", "bpnManufacturer", "bpnFacility", "manufacturerPartId",
                    "customerPartId", "delegatedServiceProviderId", "accessPolicyMode",
                    "allowedReadBpn", "identificationLinkBaseUrl", "productTokenId",
                    "includeEquipmentShell", "carbonFootprint", "standardSuiteProfile",
                    "handoverDocumentation", "maintenanceInstructions", "predictiveMaintenance"
                })) copy.Remove(source);
                @object = copy;
            }
            else
                @object = new JsonObject();

            // Provenance is engine-owned: each of the four keys, including the "sourceSHA"
            // spelling, must be absent from the chosen section, checked through
            // EngineeringCommon.require with code ENGINEERING_PROVENANCE_READONLY. Only three of
            // them are then written; "sourceSHA" is only refused.
            foreach (var source in ListModule.OfArray(new[]
            {
                "sourceHash", "sourceSha", "sourceSHA", "buildCommit"
            }))
                EngineeringCommon.require(!@object.ContainsKey(source),
                    "ENGINEERING_PROVENANCE_READONLY",
                    source + " is supplied by the engine.");
            // Written after the check, so these engine-supplied values are the ones generateFor
            // later copies into the report.
            @object["sourceHash"] = JsonValue.Create(sourceHash);
            @object["sourceSha"] = JsonValue.Create(sourceSha);
            @object["buildCommit"] = JsonValue.Create(buildCommit);
            return @object;
        }

        /// <summary>
        /// Converts provider diagnostics into the ArgumentException convention used here, where
        /// ParamName carries the code. It never returns normally; the return type only lets callers
        /// write return reject(...).
        /// </summary>
        internal static EngineeringExport reject(FSharpList<ExportDiagnostic> diagnostics)
        {
            // The code comes from the first diagnostic alone: an ENGINEERING_ code passes through,
            // an EXPORT-E500 prefix becomes ENGINEERING_EXPORT_UNAVAILABLE, anything else becomes
            // ENGINEERING_INVALID_OPTIONS. An empty list has a null TailOrNull and also gives
            // ENGINEERING_INVALID_OPTIONS. Example: [EXPORT-E500_X; ENGINEERING_Y] yields
            // ENGINEERING_EXPORT_UNAVAILABLE.
            string code = diagnostics.TailOrNull == null
                ? "ENGINEERING_INVALID_OPTIONS"
                : diagnostics.HeadOrDefault.Code.StartsWith("ENGINEERING_", StringComparison.Ordinal)
                    ? diagnostics.HeadOrDefault.Code
                    : diagnostics.HeadOrDefault.Code.StartsWith("EXPORT-E500", StringComparison.Ordinal)
                        ? "ENGINEERING_EXPORT_UNAVAILABLE"
                        : "ENGINEERING_INVALID_OPTIONS";
            // Every diagnostic's message, not just the first, goes into the exception text, joined
            // with "; ".
            string message = StringModule.Concat("; ", ListModule.Map<ExportDiagnostic, string>(DiagnosticTextSelector.Instance, diagnostics));
            throw new ArgumentException(message, code);
        }

        /// <summary>
        /// Shared path for timing, optimizer, safety and shadow: one provider call selected by
        /// family. Its generated files become artifacts and its report becomes the export report;
        /// errors go through reject.
        /// </summary>
        internal static EngineeringExport timingSafetyDiag(
            ExportSnapshot snapshot,
            string family,
            JsonObject options,
            FSharpSet<string> requested)
        {
            var result = TimingSafetyDiagExportProvider.generateFamily(snapshot, family, options, requested);
            if (!result.IsError)
            {
                var generated = result.ResultValue;
                return new EngineeringExport(generated.Report, ListModule.Map<GeneratedFile, EngineeringArtifact>(GeneratedFileArtifactConverter.Instance, generated.Files));
            }
            return reject(result.ErrorValue);
        }

        /// <summary>
        /// Generates one family's export and enforces the checks every family must pass before
        /// packaging. The switch matches canonical families only, so a raw alias such as
        /// "timing-pdf" ends in ENGINEERING_EXPORT_TARGET.
        /// </summary>
        public static EngineeringExport generateFor(
            ExportSnapshot snapshot,
            string family,
            JsonObject options,
            FSharpSet<string> requested)
        {
            EngineeringExport generated;
            // The try covers generation only; the artifact checks below run outside it, so their
            // failures are not remapped by this catch.
            try
            {
                switch (family)
                {
                    case "scene3d-html":
                        generated = OfflineThreeMediaEmitter.renderTwin(snapshot.Ir, options);
                        break;
                    case "film":
                        generated = OfflineThreeMediaEmitter.film(snapshot.Ir, options);
                        break;
                    case "timing":
                    case "optimizer":
                    case "safety":
                    case "shadow":
                        // The family is added to the requested set, so the provider always sees
                        // its own family requested even when the caller's set lacks it.
                        // FSharpSet.Add returns a new set and leaves requested unchanged.
                        generated = timingSafetyDiag(snapshot, family, options, requested.Add(family));
                        break;
                    case "io-bom":
                        generated = ioBom(snapshot, options);
                        break;
                    default:
                        throw new ArgumentException("Unknown engineering target: " + family, "ENGINEERING_EXPORT_TARGET");
                }
            }
            catch (Exception exception) when (
                exception is not OutOfMemoryException
                && exception is not StackOverflowException)
            {
                // Every caught failure is rethrown as ArgumentException with an ENGINEERING_ code
                // in ParamName. An ArgumentException that already carries such a code, such as the
                // unknown-target one above or one from reject, keeps it. Any other ParamName, for
                // example a plain argument name, becomes ENGINEERING_INVALID_OPTIONS.
                if (exception is ArgumentException argument)
                {
                    string code = argument.ParamName != null
                        && argument.ParamName.StartsWith("ENGINEERING_", StringComparison.Ordinal)
                            ? argument.ParamName
                            : "ENGINEERING_INVALID_OPTIONS";
                    throw new ArgumentException(exception.Message, code);
                }
                // These parse and conversion exception types are all reported as invalid options.
                if (exception is JsonException || exception is FormatException || exception is OverflowException)
                    throw new ArgumentException(exception.Message, "ENGINEERING_INVALID_OPTIONS");
                if (exception is InvalidOperationException invalid)
                {
                    // Only an InvalidOperationException whose message starts with this exact,
                    // case-sensitive marker is reported as ENGINEERING_EXPORT_UNAVAILABLE; any
                    // other InvalidOperationException counts as invalid options.
                    string marker = "MEDIA_RESOURCE_MISSING:";
                    if (invalid.Message.StartsWith(marker, StringComparison.Ordinal))
                        throw new ArgumentException(exception.Message, "ENGINEERING_EXPORT_UNAVAILABLE");
                    throw new ArgumentException(exception.Message, "ENGINEERING_INVALID_OPTIONS");
                }
                // Any other exception type propagates unchanged.
                throw;
            }

            // An empty F# list has a null TailOrNull, so this requires at least one artifact.
            EngineeringCommon.require(generated.Artifacts.TailOrNull != null,
                "ENGINEERING_EMPTY_EXPORT",
                "No artifacts were generated.");
            var names = ListModule.Map<EngineeringArtifact, string>(ArtifactFileNameSelector.Instance, generated.Artifacts);
            // Names must be unique within the family. Distinct shrinks the list when two names
            // match ordinally, so [a.pdf; a.pdf] gives length 1 against 2 and fails.
            EngineeringCommon.require(ListModule.Distinct<string>(names).Length == names.Length,
                "ENGINEERING_DUPLICATE_ARTIFACT",
                "Duplicate artifact names.");
            foreach (var artifact in generated.Artifacts)
            {
                // A name passes only if Path.GetFileName leaves it unchanged, meaning it holds no
                // directory separator for the current platform, and it is non-empty and contains
                // no "..". For example, "out/a.pdf" fails because GetFileName gives "a.pdf", and
                // "a..b.pdf" fails on the "..". These names become zip entry names in package.
                EngineeringCommon.require(
                    string.Equals(Path.GetFileName(artifact.FileName), artifact.FileName, StringComparison.Ordinal)
                        && !string.Equals(artifact.FileName, "", StringComparison.Ordinal)
                        && !artifact.FileName.Contains(".."),
                    "ENGINEERING_ARTIFACT_PATH",
                    "Artifact names must be safe file basenames.");
                // 33554432 bytes is 32 × 1024 × 1024, i.e. 32 MiB; a zero-byte artifact is
                // rejected too.
                EngineeringCommon.require(
                    artifact.Bytes.Length > 0 && artifact.Bytes.Length <= 33554432,
                    "ENGINEERING_ARTIFACT_SIZE",
                    "Artifact is empty or exceeds 32 MiB.");
            }

            // exportSchema is always overwritten. schema is set only when the generator left it
            // absent or JSON null, so a generator's own schema survives.
            generated.Report["exportSchema"] = JsonValue.Create("melronor-engineering-export/1");
            if (generated.Report["schema"] == null)
                generated.Report["schema"] = JsonValue.Create("melronor-engineering-export/1");
            generated.Report["family"] = JsonValue.Create(family);
            // Provenance is read back from the options, which optionsFor filled in, with "" passed
            // as the default for a missing key.
            generated.Report["sourceHash"] = JsonValue.Create(EngineeringCommon.getText(options, "sourceHash", ""));
            generated.Report["sourceSha"] = JsonValue.Create(EngineeringCommon.getText(options, "sourceSha", ""));
            generated.Report["buildCommit"] = JsonValue.Create(EngineeringCommon.getText(options, "buildCommit", ""));
            // The snapshot's projection header pairs are written after provenance, so a pair whose
            // key matches an earlier stamp replaces it.
            foreach (var pair in SnapshotBuilder.projectionHeaderPairs(snapshot, "melronor-engineering/" + family))
                generated.Report[pair.Item1] = JsonValue.Create(pair.Item2);
            // Written last, so neither the generator nor a header pair can leave
            // physicalAcceptance at anything but NOT_RUN.
            generated.Report["physicalAcceptance"] = JsonValue.Create("NOT_RUN");
            return generated;
        }

        /// <summary>
        /// Describes one artifact for the package manifest. It records the family as kind, plus the
        /// name, MIME type and byte count. It also records a lowercase hex SHA-256 of the bytes
        /// with a "sha256:" prefix, and the offline-validation text from the provenance computed
        /// for the artifact's content type, name and bytes. status is fixed at READY and both
        /// external checks at NOT_RUN.
        /// </summary>
        public static JsonObject manifest(string family, EngineeringArtifact artifact)
        {
            var provenance = TimingSafetyDiagExportProvider.provenanceFor(artifact.ContentType, artifact.FileName, artifact.Bytes);
            return EngineeringCommon.CreateJsonObject(ListModule.OfArray(new Tuple<string, JsonNode>[]
            {
                Tuple.Create("kind", (JsonNode)JsonValue.Create(family)),
                Tuple.Create("name", (JsonNode)JsonValue.Create(artifact.FileName)),
                Tuple.Create("mimeType", (JsonNode)JsonValue.Create(artifact.ContentType)),
                Tuple.Create("bytes", (JsonNode)JsonValue.Create(artifact.Bytes.Length)),
                Tuple.Create("sha256", (JsonNode)JsonValue.Create("sha256:" + Convert.ToHexString(SHA256.HashData(artifact.Bytes)).ToLowerInvariant())),
                Tuple.Create("status", (JsonNode)JsonValue.Create("READY")),
                Tuple.Create("offlineValidation", (JsonNode)JsonValue.Create(ExportProvenance.offlineValidationText(provenance.OfflineValidation))),
                Tuple.Create("vendorIdeImport", (JsonNode)JsonValue.Create("NOT_RUN")),
                Tuple.Create("physicalAcceptance", (JsonNode)JsonValue.Create("NOT_RUN"))
            }));
        }

        /// <summary>
        /// Resolves the shared title-block envelope for the given families. A title-block
        /// mismatch or a read-only provenance key keeps its own ENGINEERING_ code; any other
        /// problem is invalid options. All messages are joined with "; ".
        /// </summary>
        public static JsonObject resolveEnvelopeForFamilies(FSharpList<string> families, JsonObject allOptions)
        {
            var resolved = ExportOptionsValidator.resolveTitleBlockEnvelope(families, allOptions);
            if (!resolved.IsError)
                return resolved.ResultValue;
            var diagnostics = resolved.ErrorValue;
            string message = StringModule.Concat("; ", ListModule.Map<ExportDiagnostic, string>(DiagnosticMessageSelector.Instance, diagnostics));
            // Mismatch is checked before the read-only provenance case, so a diagnostics list
            // holding both reports ENGINEERING_TITLEBLOCK_MISMATCH.
            if (ListModule.Exists<ExportDiagnostic>(TitleBlockMismatchPredicate.Instance, diagnostics))
                throw new ArgumentException(message, "ENGINEERING_TITLEBLOCK_MISMATCH");
            if (ListModule.Exists<ExportDiagnostic>(ProvenanceReadonlyPredicate.Instance, diagnostics))
                throw new ArgumentException(message, "ENGINEERING_PROVENANCE_READONLY");
            throw new ArgumentException(message, "ENGINEERING_INVALID_OPTIONS");
        }

        internal static EngineeringArtifact toArtifact(GeneratedFile file) =>
            new EngineeringArtifact(file.FileName, file.ContentType, file.Bytes);

        /// <summary>
        /// The io-bom family: the electrical provider's whole IO BOM set, its report kept as the
        /// export report.
        /// </summary>
        internal static EngineeringExport ioBom(ExportSnapshot snapshot, JsonObject options)
        {
            // Options pass the electrical provider's own validation first, and generation receives
            // the validated value rather than the raw JsonObject.
            var validated = ElectricalExportProvider.validateOptions(options);
            if (validated.IsError)
                return reject(validated.ErrorValue);
            // Only the io-bom set is requested from the electrical provider.
            var result = ElectricalExportProvider.generate(snapshot, SetModule.Singleton<string>("io-bom"), validated.ResultValue);
            if (result.IsError)
                return reject(result.ErrorValue);
            var output = result.ResultValue;
            // ReportJson is an F# option, null when absent, in which case an empty report is used;
            // generateFor then stamps that object.
            return new EngineeringExport(output.ReportJson != null ? output.ReportJson.Value : new JsonObject(), ListModule.Map<GeneratedFile, EngineeringArtifact>(GeneratedFileToArtifact.Instance, output.Files));
        }

        /// <summary>
        /// Packs the artifacts of every family into one deterministic zip, in ordinal name order,
        /// with an engineering manifest holding the reports and one entry per artifact. A single
        /// family gives "&lt;family&gt;.zip", several give "engineering.zip".
        /// </summary>
        public static EngineeringArtifact package(FSharpList<Tuple<string, EngineeringExport>> exports)
        {
            // Artifacts from all families are flattened into (family, artifact) pairs and sorted
            // by file name with ordinal comparison, so "B.pdf" sorts before "a.pdf". The export
            // order has no effect on the result, because equal names, the only ties, are rejected
            // next.
            var artifacts = ListModule.SortWith<Tuple<string, EngineeringArtifact>>(ArtifactNameComparerFactory.Instance, ListModule.Collect<Tuple<string, EngineeringExport>, Tuple<string, EngineeringArtifact>>(ExportArtifactFlattener.Instance, exports));
            var names = ListModule.Map<Tuple<string, EngineeringArtifact>, string>(ArtifactPairFileName.Instance, artifacts);
            // generateFor checks uniqueness within one family; this covers clashes between
            // families, such as two families both producing report.pdf.
            EngineeringCommon.require(ListModule.Distinct<string>(names).Length == names.Length,
                "ENGINEERING_DUPLICATE_ARTIFACT",
                "Duplicate artifact names across engineering families.");
            var families = ListModule.Map<Tuple<string, EngineeringExport>, string>(FSharpFunc<Tuple<string, EngineeringExport>, string>.FromConverter(pair => pair.Item1), exports);
            // A report without a status counts as READY. The package is INCONCLUSIVE when any
            // family's status is exactly INCONCLUSIVE, and READY otherwise, whatever other status
            // text appears.
            var statuses = ListModule.Map<Tuple<string, EngineeringExport>, string>(FSharpFunc<Tuple<string, EngineeringExport>, string>.FromConverter(pair => EngineeringCommon.getText(pair.Item2.Report, "status", "READY")), exports);
            // Package provenance comes from the first export's report only. With no exports,
            // firstReport is null (None) and all three fields become "".
            var firstReport = exports.IsEmpty ? null : FSharpOption<JsonObject>.Some(exports.Head.Item2.Report);
            var manifest = EngineeringCommon.CreateJsonObject(ListModule.OfArray(new Tuple<string, JsonNode>[]
            {
                Tuple.Create("schema", (JsonNode)JsonValue.Create("melronor-engineering-package/1")),
                Tuple.Create("families", EngineeringCommon.array(ListModule.Map<string, JsonNode>(FSharpFunc<string, JsonNode>.FromConverter(family => JsonValue.Create(family)), families))),
                Tuple.Create("status", (JsonNode)JsonValue.Create(ContainsValueTagged("INCONCLUSIVE", 0, statuses) ? "INCONCLUSIVE" : "READY")),
                Tuple.Create("sourceHash", (JsonNode)JsonValue.Create(ReadReportText(firstReport, "sourceHash", ""))),
                Tuple.Create("sourceSha", (JsonNode)JsonValue.Create(ReadReportText(firstReport, "sourceSha", ""))),
                Tuple.Create("buildCommit", (JsonNode)JsonValue.Create(ReadReportText(firstReport, "buildCommit", ""))),
                Tuple.Create("reports", EngineeringCommon.array(ListModule.Map<Tuple<string, EngineeringExport>, JsonNode>(ExportReportCloner.Instance, exports))),
                Tuple.Create("artifacts", EngineeringCommon.array(ListModule.Map<Tuple<string, EngineeringArtifact>, JsonNode>(ManifestBuilder.Instance, artifacts))),
                Tuple.Create("vendorIdeImport", (JsonNode)JsonValue.Create("NOT_RUN")),
                Tuple.Create("physicalAcceptance", (JsonNode)JsonValue.Create("NOT_RUN"))
            }));
            // The manifest is appended after the sorted artifacts, so it is the last zip entry and
            // takes no part in the sort.
            var files = ListModule.Append(ListModule.Map<Tuple<string, EngineeringArtifact>, EngineeringArtifact>(ArtifactOfPair.Instance, artifacts),
                FSharpList<EngineeringArtifact>.Cons(EngineeringCommon.jsonArtifact("engineering-manifest.json", manifest), FSharpList<EngineeringArtifact>.Empty));
            // Each file, manifest included, becomes an archive entry carrying the provenance
            // computed from its content type, name and bytes.
            var entries = ListModule.Map<EngineeringArtifact, DeterministicArchiveWriter.ArchiveEntry>(FSharpFunc<EngineeringArtifact, DeterministicArchiveWriter.ArchiveEntry>.FromConverter(artifact =>
                new DeterministicArchiveWriter.ArchiveEntry(artifact.FileName, artifact.Bytes, artifact.ContentType, TimingSafetyDiagExportProvider.provenanceFor(artifact.ContentType, artifact.FileName, artifact.Bytes))), files);
            // Exactly one export names the zip after its family, e.g. "timing.zip"; no exports or
            // several give "engineering.zip".
            string fileName = families.Length == 1 ? families.Head + ".zip" : "engineering.zip";
            return new EngineeringArtifact(fileName, "application/zip", DeterministicArchiveWriter.buildOrFail(entries, true));
        }

        /// <summary>
        /// Returns the value only when the report exists and the key holds a JSON string; a missing
        /// key, a number or a null report yields fallback.
        /// </summary>
        internal static string ReadReportText(FSharpOption<JsonObject> firstReport, string key, string fallback)
        {
            if (firstReport != null && firstReport.Value[key] != null && firstReport.Value[key].GetValueKind() == JsonValueKind.String)
                return firstReport.Value[key].GetValue<string>();
            return fallback;
        }

        /// <summary>
        /// Maps one target for select: "engineering" (exact and case-sensitive) to the whole family
        /// list, a known alias to a one-element list, and anything else to ArgumentException with
        /// ENGINEERING_EXPORT_TARGET.
        /// </summary>
        internal sealed class TargetFamilyMapper : FSharpFunc<string, FSharpList<string>>
        {
            /// <summary>
            /// The class holds no state, so one shared instance serves every call; the other
            /// Instance fields follow the same pattern.
            /// </summary>
            internal static readonly TargetFamilyMapper Instance = new TargetFamilyMapper();

            public override FSharpList<string> Invoke(string target)
            {
                if (string.Equals(target, "engineering", StringComparison.Ordinal))
                    return families;
                var family = tryFamily(target);
                if (family == null)
                    throw new ArgumentException("Unknown engineering target: " + target, "ENGINEERING_EXPORT_TARGET");
                return FSharpList<string>.Cons(family.Value, FSharpList<string>.Empty);
            }
        }

        /// <summary>
        /// Projects a diagnostic to its message for the joined exception text in
        /// resolveEnvelopeForFamilies.
        /// </summary>
        internal sealed class DiagnosticMessageSelector : FSharpFunc<ExportDiagnostic, string>
        {
            internal static readonly DiagnosticMessageSelector Instance = new DiagnosticMessageSelector();

            public override string Invoke(ExportDiagnostic diagnostic) => diagnostic.Message;
        }

        /// <summary>
        /// Ordinal, exact match on the validator's title-block mismatch code.
        /// </summary>
        internal sealed class TitleBlockMismatchPredicate : FSharpFunc<ExportDiagnostic, bool>
        {
            internal static readonly TitleBlockMismatchPredicate Instance = new TitleBlockMismatchPredicate();

            public override bool Invoke(ExportDiagnostic diagnostic) =>
                string.Equals(diagnostic.Code, "EXPORT-E400_TITLEBLOCK_MISMATCH", StringComparison.Ordinal);
        }

        /// <summary>
        /// Ordinal, exact match on the validator's read-only provenance code.
        /// </summary>
        internal sealed class ProvenanceReadonlyPredicate : FSharpFunc<ExportDiagnostic, bool>
        {
            internal static readonly ProvenanceReadonlyPredicate Instance = new ProvenanceReadonlyPredicate();

            public override bool Invoke(ExportDiagnostic diagnostic) =>
                string.Equals(diagnostic.Code, "EXPORT-E400_PROVENANCE_READONLY", StringComparison.Ordinal);
        }

        /// <summary>
        /// Same projection as DiagnosticMessageSelector; reject uses this one.
        /// </summary>
        internal sealed class DiagnosticTextSelector : FSharpFunc<ExportDiagnostic, string>
        {
            internal static readonly DiagnosticTextSelector Instance = new DiagnosticTextSelector();

            public override string Invoke(ExportDiagnostic diagnostic) => diagnostic.Message;
        }

        /// <summary>
        /// Wraps toArtifact for the io-bom file list.
        /// </summary>
        internal sealed class GeneratedFileToArtifact : FSharpFunc<GeneratedFile, EngineeringArtifact>
        {
            internal static readonly GeneratedFileToArtifact Instance = new GeneratedFileToArtifact();

            public override EngineeringArtifact Invoke(GeneratedFile file) => toArtifact(file);
        }

        /// <summary>
        /// Same conversion as GeneratedFileToArtifact, used for the timing, optimizer, safety and
        /// shadow file list.
        /// </summary>
        internal sealed class GeneratedFileArtifactConverter : FSharpFunc<GeneratedFile, EngineeringArtifact>
        {
            internal static readonly GeneratedFileArtifactConverter Instance = new GeneratedFileArtifactConverter();

            public override EngineeringArtifact Invoke(GeneratedFile file) => toArtifact(file);
        }

        /// <summary>
        /// Name key for the per-family duplicate check in generateFor.
        /// </summary>
        internal sealed class ArtifactFileNameSelector : FSharpFunc<EngineeringArtifact, string>
        {
            internal static readonly ArtifactFileNameSelector Instance = new ArtifactFileNameSelector();

            public override string Invoke(EngineeringArtifact artifact) => artifact.FileName;
        }

        /// <summary>
        /// Second stage of the curried comparer that ListModule.SortWith expects. It holds the left
        /// artifact and compares its file name ordinally with the right pair's, returning a
        /// negative, zero or positive result.
        /// </summary>
        internal sealed class ArtifactNameComparer : FSharpFunc<Tuple<string, EngineeringArtifact>, int>
        {
            /// <summary>
            /// Left-hand artifact, fixed by ArtifactNameComparerFactory.
            /// </summary>
            public EngineeringArtifact Artifact;

            internal ArtifactNameComparer(EngineeringArtifact artifact)
            {
                Artifact = artifact;
            }

            public override int Invoke(Tuple<string, EngineeringArtifact> other) =>
                StringComparer.Ordinal.Compare(Artifact.FileName, other.Item2.FileName);
        }

        /// <summary>
        /// First stage of the curried comparer: takes the left pair and returns a comparer bound to
        /// its artifact. The family in the pair plays no part in the ordering.
        /// </summary>
        internal sealed class ArtifactNameComparerFactory : FSharpFunc<Tuple<string, EngineeringArtifact>, FSharpFunc<Tuple<string, EngineeringArtifact>, int>>
        {
            internal static readonly ArtifactNameComparerFactory Instance = new ArtifactNameComparerFactory();

            public override FSharpFunc<Tuple<string, EngineeringArtifact>, int> Invoke(Tuple<string, EngineeringArtifact> pair) =>
                new ArtifactNameComparer(pair.Item2);
        }

        /// <summary>
        /// Tags each artifact with the family it came from, so package can still name the family in
        /// each manifest entry after flattening.
        /// </summary>
        internal sealed class FamilyArtifactPairer : FSharpFunc<EngineeringArtifact, Tuple<string, EngineeringArtifact>>
        {
            /// <summary>
            /// Family copied into every pair this instance builds.
            /// </summary>
            public string Family;

            internal FamilyArtifactPairer(string family)
            {
                Family = family;
            }

            public override Tuple<string, EngineeringArtifact> Invoke(EngineeringArtifact artifact) =>
                Tuple.Create(Family, artifact);
        }

        /// <summary>
        /// Turns one (family, export) pair into (family, artifact) pairs; ListModule.Collect
        /// concatenates these across exports, in export order, before sorting.
        /// </summary>
        internal sealed class ExportArtifactFlattener : FSharpFunc<Tuple<string, EngineeringExport>, FSharpList<Tuple<string, EngineeringArtifact>>>
        {
            internal static readonly ExportArtifactFlattener Instance = new ExportArtifactFlattener();

            public override FSharpList<Tuple<string, EngineeringArtifact>> Invoke(Tuple<string, EngineeringExport> pair) =>
                ListModule.Map<EngineeringArtifact, Tuple<string, EngineeringArtifact>>(new FamilyArtifactPairer(pair.Item1), pair.Item2.Artifacts);
        }

        /// <summary>
        /// Name key for the cross-family duplicate check in package.
        /// </summary>
        internal sealed class ArtifactPairFileName : FSharpFunc<Tuple<string, EngineeringArtifact>, string>
        {
            internal static readonly ArtifactPairFileName Instance = new ArtifactPairFileName();

            public override string Invoke(Tuple<string, EngineeringArtifact> pair) => pair.Item2.FileName;
        }

        /// <summary>
        /// Deep-clones each report before it goes into the manifest array. A System.Text.Json node
        /// can have only one parent, so the export's own report object is never attached to the
        /// manifest.
        /// </summary>
        internal sealed class ExportReportCloner : FSharpFunc<Tuple<string, EngineeringExport>, JsonNode>
        {
            internal static readonly ExportReportCloner Instance = new ExportReportCloner();

            public override JsonNode Invoke(Tuple<string, EngineeringExport> pair) => pair.Item2.Report.DeepClone();
        }

        /// <summary>
        /// Builds one manifest entry per sorted artifact, with the pair's family as kind.
        /// </summary>
        internal sealed class ManifestBuilder : FSharpFunc<Tuple<string, EngineeringArtifact>, JsonNode>
        {
            internal static readonly ManifestBuilder Instance = new ManifestBuilder();

            public override JsonNode Invoke(Tuple<string, EngineeringArtifact> pair) => manifest(pair.Item1, pair.Item2);
        }

        /// <summary>
        /// Drops the family tag to give the artifact list that goes into the zip.
        /// </summary>
        internal sealed class ArtifactOfPair : FSharpFunc<Tuple<string, EngineeringArtifact>, EngineeringArtifact>
        {
            internal static readonly ArtifactOfPair Instance = new ArtifactOfPair();

            public override EngineeringArtifact Invoke(Tuple<string, EngineeringArtifact> pair) => pair.Item2;
        }
    }
}
