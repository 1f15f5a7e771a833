/*
 * Turns a set of requested GRAFCET export targets and a JSON options object into an export result.
 * generate normalizes and screens the targets, ValidateAndBuild validates the options and builds
 * Settings and the semantic model, LayoutAndBuildOutput lays out the drawing, and
 * BuildExportOutput emits the requested files plus a JSON report. Each gate returns an error
 * result with diagnostics instead of a partial output, and an exception thrown after option
 * validation becomes an internalFailure diagnostic. Settings is an immutable record of the parsed
 * options; its ordering, hashing and equality come from the static Compare*, GetSettingsHash and
 * ValuesEqual helpers, which read its internal fields directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Export.Abstractions;

namespace Melronor.Export.PlcOpen;

public static partial class GrafcetExportProvider
{
    /// <summary>
    /// These catalog properties read from ExportConstants.GrafcetExportSettings, so target lists,
    /// format sets and option specs are changed there rather than here.
    /// </summary>
    public static FSharpList<string> serviceCodes => ExportConstants.GrafcetExportSettings.ServiceTags;

    /// <summary>
    /// generate checks every normalized target against this set, and any target not in it becomes
    /// an unsupported diagnostic in ValidateAndBuild.
    /// </summary>
    public static FSharpSet<string> supportedTargets => ExportConstants.GrafcetExportSettings.AllFormatSet;

    internal static FSharpList<string> TargetAliases => ExportConstants.GrafcetExportSettings.AllFormatNames;

    public static FSharpSet<string> supportedSingleFormats => ExportConstants.GrafcetExportSettings.BundleFormatSet;

    internal static FSharpList<string> FallbackTargets => ExportConstants.GrafcetExportSettings.BundleFormatNames;

    /// <summary>
    /// validateOptions passes these specs to ExportOptionsValidator.validate, and ValidateAndBuild
    /// passes them again on every generate call.
    /// </summary>
    public static FSharpList<ExportOptionsValidator.OptionSpec> optionSpecs => ExportConstants.GrafcetExportSettings.ExportOptionSpecs;

    /// <summary>
    /// Last tier of the ordering for CompareSettings. It compares owner, drawnBy, checkedBy,
    /// approvedBy and issueDate ordinally and returns the first nonzero result. CompareOrdinal is
    /// case-sensitive and ranks a null string before any non-null one.
    /// </summary>
    internal static int CompareMetadataOrdinal(Settings @this, Settings obj, Unit unitVar)
    {
        int result = string.CompareOrdinal(@this.owner, obj.owner);
        if (result != 0) return result;

        result = string.CompareOrdinal(@this.drawnBy, obj.drawnBy);
        if (result != 0) return result;

        result = string.CompareOrdinal(@this.checkedBy, obj.checkedBy);
        if (result != 0) return result;

        result = string.CompareOrdinal(@this.approvedBy, obj.approvedBy);
        if (result != 0) return result;

        return string.CompareOrdinal(@this.issueDate, obj.issueDate);
    }

    /// <summary>
    /// Middle tier of the ordering. n carries the includeAgrafeXmi difference from the caller,
    /// which has already returned when that difference was negative. A positive n therefore ends
    /// the comparison here, and only n == 0 goes on to macro expansions and the drawing identity
    /// strings.
    /// </summary>
    internal static int CompareLayoutThenMetadata(Settings @this, Settings obj, int n, Unit unitVar)
    {
        if (n > 0) return n;

        // Booleans are compared as 0 or 1, so false sorts before true; false against true gives 0
        // - 1 = -1.
        int result = (@this.includeMacroExpansions ? 1 : 0) - (obj.includeMacroExpansions ? 1 : 0);
        if (result != 0) return result;

        result = string.CompareOrdinal(@this.documentType, obj.documentType);
        if (result != 0) return result;

        result = string.CompareOrdinal(@this.drawingNo, obj.drawingNo);
        if (result != 0) return result;

        result = string.CompareOrdinal(@this.revision, obj.revision);
        if (result != 0) return result;

        return CompareMetadataOrdinal(@this, obj, null);
    }

    /// <summary>
    /// Backs CompareTo(Settings), and a null other always yields 1. Fields are compared in this
    /// order: language, paperSize, includeGemmaNotes, includeAgrafeXmi, includeMacroExpansions,
    /// documentType, drawingNo, revision, and then the metadata fields through
    /// CompareMetadataOrdinal.
    /// </summary>
    internal static int CompareSettings(Settings @this, Settings obj, Unit unitVar)
    {
        if (obj == null) return 1;

        int result = string.CompareOrdinal(@this.language, obj.language);
        if (result != 0) return result;

        result = string.CompareOrdinal(@this.paperSize, obj.paperSize);
        if (result != 0) return result;

        result = (@this.includeGemmaNotes ? 1 : 0) - (obj.includeGemmaNotes ? 1 : 0);
        if (result != 0) return result;

        result = (@this.includeAgrafeXmi ? 1 : 0) - (obj.includeAgrafeXmi ? 1 : 0);
        // Only a negative difference returns here. Zero or +1 is handed on as n, and
        // CompareLayoutThenMetadata returns +1 at once, so the net result matches the != 0 checks
        // above.
        if (result < 0) return result;

        return CompareLayoutThenMetadata(@this, obj, result, null);
    }

    /// <summary>
    /// Same comparison as CompareMetadataOrdinal, reached from CompareTo(object, IComparer) through
    /// CompareLayoutNonNull after the caller has ruled out a null other.
    /// </summary>
    internal static int CompareMetadataNonNull(Settings @this, Settings objTemp, Unit unitVar)
    {
        int result = string.CompareOrdinal(@this.owner, objTemp.owner);
        if (result != 0) return result;

        result = string.CompareOrdinal(@this.drawnBy, objTemp.drawnBy);
        if (result != 0) return result;

        result = string.CompareOrdinal(@this.checkedBy, objTemp.checkedBy);
        if (result != 0) return result;

        result = string.CompareOrdinal(@this.approvedBy, objTemp.approvedBy);
        if (result != 0) return result;

        return string.CompareOrdinal(@this.issueDate, objTemp.issueDate);
    }

    /// <summary>
    /// Counterpart of CompareLayoutThenMetadata for the IComparer path, with the same contract for
    /// n: a positive n is returned and zero continues the comparison.
    /// </summary>
    internal static int CompareLayoutNonNull(Settings @this, Settings objTemp, int n, Unit unitVar)
    {
        if (n > 0) return n;

        int result = (@this.includeMacroExpansions ? 1 : 0) - (objTemp.includeMacroExpansions ? 1 : 0);
        if (result != 0) return result;

        result = string.CompareOrdinal(@this.documentType, objTemp.documentType);
        if (result != 0) return result;

        result = string.CompareOrdinal(@this.drawingNo, objTemp.drawingNo);
        if (result != 0) return result;

        result = string.CompareOrdinal(@this.revision, objTemp.revision);
        if (result != 0) return result;

        return CompareMetadataNonNull(@this, objTemp, null);
    }

    /// <summary>
    /// Folds one value into the running hash as constant + value + (hash &lt;&lt; 6) + (hash
    /// &gt;&gt; 2). Because the earlier hash is shifted at each step, changing the order in which
    /// fields are mixed changes the result.
    /// </summary>
    private static int MixHash(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));

    /// <summary>
    /// A null string contributes 0. string.GetHashCode is randomized per process in .NET, so these
    /// hashes differ between runs and must not be persisted or compared across processes.
    /// </summary>
    private static int HashOf(string text) => text == null ? 0 : text.GetHashCode();

    /// <summary>
    /// Hashes all thirteen fields, which is the same set both Equals overloads compare, so equal
    /// Settings give equal hashes. The strings are mixed from issueDate back to documentType,
    /// followed by the three flags, then paperSize, with language last.
    /// </summary>
    internal static int GetSettingsHash(Settings @this, Unit unitVar)
    {
        int hash = 0;

        foreach (string text in new string[] { @this.issueDate, @this.approvedBy, @this.checkedBy, @this.drawnBy, @this.owner, @this.revision, @this.drawingNo, @this.documentType })
        {
            hash = MixHash(hash, HashOf(text));
        }

        hash = MixHash(hash, @this.includeMacroExpansions ? 1 : 0);
        hash = MixHash(hash, @this.includeAgrafeXmi ? 1 : 0);
        hash = MixHash(hash, @this.includeGemmaNotes ? 1 : 0);
        hash = MixHash(hash, HashOf(@this.paperSize));
        hash = MixHash(hash, HashOf(@this.language));
        return hash;
    }

    /// <summary>
    /// Compares includeMacroExpansions and the eight title-block strings, the part of equality
    /// shared by both Equals overloads. string.Equals is ordinal and case-sensitive here, and two
    /// nulls count as equal.
    /// </summary>
    internal static bool ValuesEqual(Settings @this, Settings obj, Unit unitVar)
    {
        return @this.includeMacroExpansions == obj.includeMacroExpansions
            && string.Equals(@this.documentType, obj.documentType)
            && string.Equals(@this.drawingNo, obj.drawingNo)
            && string.Equals(@this.revision, obj.revision)
            && string.Equals(@this.owner, obj.owner)
            && string.Equals(@this.drawnBy, obj.drawnBy)
            && string.Equals(@this.checkedBy, obj.checkedBy)
            && string.Equals(@this.approvedBy, obj.approvedBy)
            && string.Equals(@this.issueDate, obj.issueDate);
    }

    /// <summary>
    /// Adds the includeAgrafeXmi check in front of ValuesEqual for Equals(Settings). Together with
    /// that method's inline checks, it covers the same fields as Equals(Settings,
    /// IEqualityComparer).
    /// </summary>
    internal static bool ValuesEqualInOrder(Settings @this, Settings obj, Unit unitVar)
    {
        return @this.includeAgrafeXmi == obj.includeAgrafeXmi
            && ValuesEqual(@this, obj, null);
    }

    /// <summary>
    /// Reads an optional string option. The fallback is used when the key is absent, holds JSON
    /// null (the indexer gives a null node for both), or holds a non-string such as a number. A
    /// present string is trimmed, so "  A4 " yields "A4", and an all-blank string yields an empty
    /// string rather than the fallback.
    /// </summary>
    internal static string readText(JsonObject options, string key, string fallback)
    {
        var json = options[key];

        if (object.ReferenceEquals(json, null))
        {
            return fallback;
        }
        else
        {
            if (!(json.GetValueKind() == JsonValueKind.String))
            {
                return fallback;
            }
            else
            {
                return json.GetValue<string>().Trim();
            }
        }
    }

    /// <summary>
    /// Reads an optional boolean option. Only JSON true and false are honored, so a string "true"
    /// or a number 1 falls back to the default.
    /// </summary>
    internal static bool readBool(JsonObject options, string key, bool fallback)
    {
        var json = options[key];

        if (object.ReferenceEquals(json, null))
        {
            return fallback;
        }
        else
        {
            switch (json.GetValueKind())
            {
                case JsonValueKind.True:
                    {
                        return true;
                    }
                case JsonValueKind.False:
                    {
                        return false;
                    }
                default:
                    {
                        return fallback;
                    }
            }
        }
    }

    /// <summary>
    /// Builds Settings from options, with a default for each key that is missing or of the wrong
    /// type. Language goes through Iso7200Metadata.normalizeLanguage, and paper_size is upper-cased
    /// after trimming, so " a4" becomes "A4". By default GEMMA notes are on, while
    /// include_agrafe_xmi and include_macro_expansions are off.
    /// </summary>
    public static Settings settingsOf(JsonObject options)
    {
        // Replacing a null object with an empty one lets every read below run and return its
        // fallback, instead of failing on the indexer.
        options = (object.ReferenceEquals(options, null) ? (new JsonObject(default(JsonNodeOptions?))) : options);
        return new Settings(Iso7200Metadata.normalizeLanguage(readText(options!, "language", "ko")), readText(options!, "paper_size", "A3").ToUpperInvariant(), readBool(options!, "include_gemma_notes", true), readBool(options!, "include_agrafe_xmi", false), readBool(options!, "include_macro_expansions", false), readText(options!, "document_type", ""), readText(options!, "drawing_no", ""), readText(options!, "revision", "DRAFT"), readText(options!, "owner", "UNSPECIFIED"), readText(options!, "drawn_by", "MELRONOR-AUTO"), readText(options!, "checked_by", "DRAFT"), readText(options!, "approved_by", "DRAFT"), readText(options!, "issue_date", "UNSPECIFIED"));
    }

    /// <summary>
    /// Shortens a hash string for the title block. It trims, drops a leading "sha256:" prefix in
    /// any letter case, keeps at most the first 12 characters, and returns "-" when nothing is
    /// left. For example "sha256:0123456789abcdef" gives "0123456789ab", "abc" stays "abc", and
    /// null or whitespace gives "-".
    /// </summary>
    internal static string shortHash12(string raw)
    {
        string text2 = (object.ReferenceEquals(raw, null) ? "" : raw.Trim());
        string text3;

        if (text2.StartsWith("sha256:", StringComparison.OrdinalIgnoreCase))
        {
            // 7 is the length of the "sha256:" prefix checked just above.
            text3 = text2.Substring(7);
        }
        else
        {
            text3 = text2;
        }

        string text4 = text3;

        if (text4.Length > 12)
        {
            return text4.Substring(0, 12);
        }
        else
        {
            if (string.Equals(text4, ""))
            {
                return "-";
            }
            else
            {
                return text4;
            }
        }
    }

    /// <summary>
    /// A null input becomes an empty JSON string, so report text fields are never JSON null.
    /// </summary>
    internal static JsonNode ToJsonValue(string s)
    {
        string text = (object.ReferenceEquals(s, null) ? "" : s);
        return (JsonNode)JsonValue.Create(text, default(JsonNodeOptions?));
    }

    private static Tuple<string, JsonNode> Field(string key, JsonNode value) => new Tuple<string, JsonNode>(key, value);

    /// <summary>
    /// Together with Field, this lets each report object below be written as a flat key/value list
    /// and built by EngineeringCommon.CreateJsonObject.
    /// </summary>
    private static JsonObject ObjectOf(params Tuple<string, JsonNode>[] fields) => EngineeringCommon.CreateJsonObject(ListModule.OfArray(fields));

    /// <summary>
    /// Emits the requested files from a laid-out document and wraps them, with a JSON report, in an
    /// Ok result. The JSON model node is emitted first in every case, since both the JSON file and
    /// the HTML page use it. Each file kind is chosen through wantsAny, so a bundle target
    /// ("grafcet" or "grafcet-zip") turns on JSON, SVG, HTML, PDF and DXF together.
    /// </summary>
    internal static FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> BuildExportOutput(ExportSnapshot snapshot, FSharpSet<string> normalizedTargets, Settings cfg, GrafcetSemanticModel model, GrafcetDrawingDocument doc, Unit unitVar)
    {
        JsonObject json = GrafcetSpecCadEmitter.emitJsonNode(snapshot, model, doc);
        bool wantJson = wantsAny(normalizedTargets, ListModule.OfArray(new string[2] { "grafcet-json", "grafcet.json" }));
        bool wantSvg = wantsAny(normalizedTargets, ListModule.OfArray(new string[2] { "grafcet-svg", "grafcet.svg" }));
        bool wantHtml = wantsAny(normalizedTargets, ListModule.OfArray(new string[2] { "grafcet-html", "grafcet.html" }));
        bool wantPdf = wantsAny(normalizedTargets, ListModule.OfArray(new string[2] { "grafcet-pdf", "grafcet.pdf" }));
        bool wantDxf = wantsAny(normalizedTargets, ListModule.OfArray(new string[2] { "grafcet-dxf", "grafcet.dxf" }));
        // AgrafE XMI is not selected through wantsAny. An explicit target always includes it, a
        // bundle target includes it only when include_agrafe_xmi is set, and otherwise it is left
        // out.
        bool wantAgrafe;

        if (normalizedTargets.Contains("grafcet-agrafe") || normalizedTargets.Contains("grafcet.agrafe.xmi"))
        {
            wantAgrafe = true;
        }
        else if (normalizedTargets.Contains("grafcet") || normalizedTargets.Contains("grafcet-zip"))
        {
            wantAgrafe = cfg.includeAgrafeXmi;
        }
        else
        {
            wantAgrafe = false;
        }

        // Files are added in a fixed order (model, sheets, CAD, exchange). The same order is used
        // for the report's files list and the archive input.
        List<GeneratedFile> files = new List<GeneratedFile>();

        if (wantJson)
        {
            files.Add(GeneratedFiles.ofJson("01_model/grafcet.json", ExportProvenance.structural("GRAFCET-JSON-60848-1"), json));
        }

        // Lazy limits SVG emission to one call, even though validation, the SVG file and the HTML
        // page all read the bytes. It also skips emission entirely when neither SVG nor HTML is
        // wanted.
        Lazy<byte[]> svgBytes = Microsoft.FSharp.Control.LazyExtensions.Create<byte[]>(FSharpFunc<Unit, byte[]>.FromConverter(_unitVar => GrafcetSpecCadEmitter.emitSvgBytes(doc)));

        // The SVG is checked before it is written or embedded in HTML. On failure this throws, and
        // ValidateAndBuild's catch turns it into an internalFailure whose message starts with
        // "InvalidOperationException: EXPORT-E500_SVG_STRUCTURE:", followed by the validator
        // errors joined by " | ".
        if (wantSvg || wantHtml)
        {
            FSharpResult<int, FSharpList<string>> sv = SvgSheetWriter.ValidateSvgBytes(svgBytes.Value, null);

            if (sv.IsError)
            {
                string ot = String.Concat("EXPORT-E500_SVG_STRUCTURE: ", StringModule.Concat(" | ", sv.ErrorValue));
                throw new InvalidOperationException(ot);
            }
        }

        if (wantSvg)
        {
            files.Add(GeneratedFiles.ofBytes("02_sheets/grafcet.svg", "image/svg+xml", ExportProvenance.structural("SVG-XML-WELLFORMED-1"), svgBytes.Value));
        }

        if (wantHtml)
        {
            byte[] htmlBytes = GrafcetSpecCadEmitter.emitHtmlBytes(model, doc, svgBytes.Value, json);
            files.Add(GeneratedFiles.ofBytes("02_sheets/grafcet.html", "text/html;charset=utf-8", ExportProvenance.structural("GRAFCET-HTML-OFFLINE-CSP-1"), htmlBytes));
        }

        // These keep their defaults when PDF or DXF is not requested, so the report then shows an
        // objectCount and entityRecords of 0 and no unsupported glyphs.
        char[] unsupportedGlyphs = Array.Empty<char>();
        int pdfObjectCount = 0;

        if (wantPdf)
        {
            Tuple<byte[], char[], int> pdf = GrafcetSpecCadEmitter.emitPdfBytes(doc);
            unsupportedGlyphs = pdf.Item2;
            pdfObjectCount = pdf.Item3;
            files.Add(GeneratedFiles.ofBytes("03_cad/grafcet.pdf", "application/pdf", ExportProvenance.structural("ISO7200-PDF-XREF-1"), pdf.Item1));
        }

        int dxfEntityRecords = 0;

        if (wantDxf)
        {
            Tuple<byte[], int> dxf = GrafcetSpecCadEmitter.emitDxfBytes(doc);
            dxfEntityRecords = dxf.Item2;
            files.Add(GeneratedFiles.ofBytes("03_cad/grafcet.dxf", "application/dxf", ExportProvenance.structural("DXF-AC1032-STRUCT-1"), dxf.Item1));
        }

        if (wantAgrafe)
        {
            files.Add(GeneratedFiles.ofBytes("04_exchange/grafcet.agrafe.xmi", "application/xml", ExportProvenance.structural("AGRAFE-ECORE-XMI-WELLFORMED-1"), GrafcetSpecCadEmitter.emitAgrafeXmiBytes(model)));
        }

        // When grafcet-zip is the only target, the output is just the archive holding every file
        // built above. When grafcet-zip comes with other targets, the loose files are returned
        // with the archive appended after them. Without grafcet-zip, the loose files are returned
        // as built.
        FSharpList<GeneratedFile> files_;

        // Equality with a one-element set means exactly {"grafcet-zip"}; a request such as
        // {"grafcet-zip", "grafcet-pdf"} falls through to the next branch.
        if (normalizedTargets.Equals(SetModule.Singleton<string>("grafcet-zip")))
        {
            // The archive name uses the snapshot's document stem, so a stem of "line1" gives
            // "line1.grafcet.zip".
            string name = String.Concat(snapshot.DocumentStem, ".grafcet.zip");
            files_ = ListModule.OfArray(new GeneratedFile[1] { DeterministicArchiveWriter.buildFromGeneratedFiles("grafcet", name, SeqModule.ToList<GeneratedFile>(files)) });
        }
        else if (normalizedTargets.Contains("grafcet-zip"))
        {
            string name = String.Concat(snapshot.DocumentStem, ".grafcet.zip");
            files_ = ListModule.Append(SeqModule.ToList<GeneratedFile>(files), ListModule.OfArray(new GeneratedFile[1] { DeterministicArchiveWriter.buildFromGeneratedFiles("grafcet", name, SeqModule.ToList<GeneratedFile>(files)) }));
        }
        else
        {
            files_ = SeqModule.ToList<GeneratedFile>(files);
        }

        // Records the declared profile and the pass flags of the static and layout checks. When
        // called through ValidateAndBuild and LayoutAndBuildOutput, both flags are true, because a
        // failed check is rejected before this method runs.
        JsonObject standardsAudit = ObjectOf(
            Field("standardsProfile", ToJsonValue("IEC-60848-ED3-SUBSET-DECLARED")),
            Field("normativeCitation", ToJsonValue(Iso7200Metadata.captionsFor(doc.languageCode).NormativeCitation)),
            Field("fullStandardAudit", ToJsonValue("INCONCLUSIVE")),
            Field("staticCheckRuleSet", ToJsonValue(model.staticCheck.ruleSetId)),
            Field("staticCheckPassed", JsonValue.Create(model.staticCheck.passed)),
            Field("layoutCheckRuleSet", ToJsonValue(doc.verificationResult.ruleSet)),
            Field("layoutCheckPassed", JsonValue.Create(doc.verificationResult.passed)));

        // Each count is the length of a coverage ledger array. omittedCount is 0 on the
        // LayoutAndBuildOutput path, since any omitted ID is rejected there.
        JsonObject coverageLedger = ObjectOf(
            Field("works", JsonValue.Create(model.coverageLedger.expectedWorkIds.Length)),
            Field("edges", JsonValue.Create(model.coverageLedger.expectedEdgeUids.Length)),
            Field("calls", JsonValue.Create(model.coverageLedger.expectedCallIds.Length)),
            Field("mutexes", JsonValue.Create(model.coverageLedger.expectedMutexPairs.Length)),
            Field("zoneMutexes", JsonValue.Create(model.coverageLedger.expectedZoneMutexes.Length)),
            Field("omittedCount", JsonValue.Create(model.coverageLedger.omittedIds.Length)));

        // The render note depends only on the glyph count: 0 unsupported glyphs gives
        // ALL_STROKES_NATIVE, and a count of 3 gives the CJK/kana note pointing to SVG, HTML or
        // DXF.
        JsonObject pdfDiagnostics = ObjectOf(
            Field("fontPolicy", ToJsonValue("EmbeddedOnly")),
            Field("objectCount", JsonValue.Create(pdfObjectCount)),
            Field("unsupportedStrokeGlyphCount", JsonValue.Create(unsupportedGlyphs.Length)),
            Field("toUnicodeCmapLossless", JsonValue.Create(true)),
            Field("cjkVisualRenderNote", ToJsonValue(unsupportedGlyphs.Length == 0 ? "ALL_STROKES_NATIVE" : "CJK_KANA_TOUNICODE_PRESERVED_VISUAL_USE_SVG_HTML_DXF")));

        JsonObject dxfDiagnostics = ObjectOf(
            Field("acadVersion", ToJsonValue("AC1032")),
            Field("entityRecords", JsonValue.Create(dxfEntityRecords)),
            Field("longExpressionEntity", ToJsonValue("MTEXT")));

        // The files entry is built from files_, so in the zip-only case it lists a single manifest
        // entry for the archive.
        JsonObject report = ObjectOf(
            Field("schema", ToJsonValue("melronor-grafcet-export-report/1")),
            Field("family", ToJsonValue("grafcet")),
            Field("serviceCodes", EngineeringCommon.array(ListModule.Map<string, JsonNode>(FSharpFunc<string, JsonNode>.FromConverter(ToJsonValue), serviceCodes))),
            Field("project", ToJsonValue(snapshot.Ir.ProjectName)),
            Field("projectUid", ToJsonValue(snapshot.Ir.ProjectUid)),
            Field("languageVersion", ToJsonValue(snapshot.Ir.LanguageVersion)),
            Field("scanPeriodMs", JsonValue.Create(snapshot.Ir.ScanPeriodMs)),
            Field("documentStem", ToJsonValue(snapshot.DocumentStem)),
            Field("semanticSource", ToJsonValue(model.semanticSource)),
            Field("g0ExtractionMode", ToJsonValue(model.g0ExtractionMode)),
            Field("canonicalProgramHash", ToJsonValue(model.canonicalProgramHash)),
            Field("layoutVariantId", ToJsonValue(doc.layoutVariant)),
            Field("paperSize", ToJsonValue(doc.paperCodeValue)),
            Field("language", ToJsonValue(doc.languageCode)),
            Field("sheetCount", JsonValue.Create(doc.sheetList.Length)),
            Field("standardsAudit", standardsAudit),
            Field("coverageLedger", coverageLedger),
            Field("pdfDiagnostics", pdfDiagnostics),
            Field("dxfDiagnostics", dxfDiagnostics),
            Field("files", EngineeringCommon.array(ListModule.Map<GeneratedFile, JsonNode>(FSharpFunc<GeneratedFile, JsonNode>.FromConverter(f => GeneratedFiles.manifestEntry("grafcet", f)), files_))),
            Field("vendorIdeImport", ToJsonValue("NOT_RUN")),
            Field("physicalAcceptance", ToJsonValue("NOT_RUN")),
            Field("productMutation", JsonValue.Create(false)));

        // Reaching this line always yields Ok with status "READY"; failures before this point
        // either throw or were rejected by the callers' gates.
        return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewOk(new ExportFamilyOutput("grafcet", serviceCodes, "READY", FSharpOption<JsonObject>.Some(report), files_));
    }

    /// <summary>
    /// Engineering completeness gate: a GRAFCET document must not silently drop
    /// any normalized work. Omitted IDs and a failed layout verification make the
    /// export fail closed.
    /// </summary>
    internal static FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> LayoutAndBuildOutput(ExportSnapshot snapshot, FSharpSet<string> normalizedTargets, Settings cfg, GrafcetSemanticModel model, Unit unitVar)
    {
        if (!model.coverageLedger.omittedIds.IsEmpty)
        {
            return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(ListModule.OfArray(new ExportDiagnostic[1] { ExportDiagnostics.internalFailure("grafcet", "coverageLedger", String.Concat("GRAFCET coverage incomplete; omitted IDs: ", StringModule.Concat(", ", model.coverageLedger.omittedIds))) }));
        }

        // Layout takes the paper, language, macro flag and title-block strings from Settings, plus
        // 12-character forms of the source hash and seal digest made by shortHash12.
        GrafcetDrawingDocument doc = GrafcetLayoutEngine.layout(model, new GrafcetLayoutOptions(cfg.paperSize, cfg.language, cfg.includeMacroExpansions, cfg.documentType, cfg.drawingNo, cfg.revision, cfg.owner, cfg.drawnBy, cfg.checkedBy, cfg.approvedBy, cfg.issueDate, shortHash12(snapshot.NormalizedSourceHash), shortHash12(snapshot.SealDigest)));

        if (!doc.verificationResult.passed)
        {
            // As with the static check, only the first six issues are kept, in the order border,
            // title block, text overlap, unpaired connector.
            FSharpList<string> issues = ListModule.Truncate<string>(6, ListModule.Append(doc.verificationResult.outOfBoundsHitList, ListModule.Append(doc.verificationResult.titleBlockHitList, ListModule.Append(doc.verificationResult.labelOverlapList, doc.verificationResult.unpairedConnectorList))));
            // The kept issues are joined with " | ", so issues "a" and "b" appear as "a | b" after
            // the fixed message prefix.
            string js = StringModule.Concat(" | ", issues);
            return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(ListModule.OfArray(new ExportDiagnostic[1] { ExportDiagnostics.internalFailure("grafcet", "layout", String.Concat("ISO 5457 / GRAFCET layout geometry verification failed: ", js)) }));
        }

        return BuildExportOutput(snapshot, normalizedTargets, cfg, model, doc, null);
    }

    /// <summary>
    /// Second stage after target screening. Any unknown targets yield one unsupported diagnostic
    /// each and stop the export before the options are examined. The options then go through
    /// ExportOptionsValidator.validate again, and its errors are returned unchanged.
    /// </summary>
    internal static FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> ValidateAndBuild(ExportSnapshot snapshot, JsonObject validatedOptions, FSharpSet<string> normalizedTargets, FSharpList<string> unknown, Unit unitVar)
    {
        if (!unknown.IsEmpty)
        {
            return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(ListModule.Map<string, ExportDiagnostic>(FSharpFunc<string, ExportDiagnostic>.FromConverter(t => ExportDiagnostics.unsupported("grafcet", t, $"Unsupported target '{t}' for grafcet family.")), unknown));
        }
        else
        {
            FSharpResult<JsonObject, FSharpList<ExportDiagnostic>> p0 = ExportOptionsValidator.validate("grafcet", optionSpecs, validatedOptions);

            if (p0.IsError)
            {
                return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(p0.ErrorValue);
            }
            else
            {
                JsonObject options = p0.ResultValue;
                FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> l;

                // Everything from settings parsing through layout and file emission runs inside
                // this try, so any exception there, including the SVG structure failure, becomes a
                // single internalFailure diagnostic labelled with the exception type name.
                try
                {
                    Settings cfg = settingsOf(options);
                    GrafcetSemanticModel model = GrafcetModel.build(snapshot, new GrafcetModelOptions(cfg.language, cfg.includeGemmaNotes));

                    if (!model.staticCheck.passed)
                    {
                        // Up to six issues are kept, in the order step, transition, action, link.
                        // With eight step issues and two link issues, only the first six step
                        // issues remain.
                        FSharpList<string> otj = ListModule.Truncate<string>(6, ListModule.Append(model.staticCheck.stepIssues, ListModule.Append(model.staticCheck.transitionIssues, ListModule.Append(model.staticCheck.actionIssues, model.staticCheck.linkIssues))));
                        string js = StringModule.Concat(" | ", otj);
                        l = FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(ListModule.OfArray(new ExportDiagnostic[1] { ExportDiagnostics.internalFailure("grafcet", "staticCheck", String.Concat("IEC 60848 static compliance gate failed: ", js)) }));
                    }
                    else
                    {
                        l = LayoutAndBuildOutput(snapshot, normalizedTargets, cfg, model, null);
                    }
                }
                catch (Exception ex)
                {
                    l = FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(ListModule.OfArray(new ExportDiagnostic[1] { ExportDiagnostics.internalFailure("grafcet", "grafcet", String.Concat(ex.GetType().Name, ": ", ex.Message)) }));
                }

                return l;
            }
        }
    }

    /// <summary>
    /// Public entry point. Targets are trimmed and lower-cased first, so " Grafcet-PDF " and
    /// "grafcet-pdf" are the same target and collapse into one set entry; a null entry becomes an
    /// empty string.
    /// </summary>
    public static FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> generate(ExportSnapshot snapshot, FSharpSet<string> targets, JsonObject validatedOptions)
    {
        FSharpSet<string> normalizedTargets = SetModule.Map<string, string>(FSharpFunc<string, string>.FromConverter(t =>
        {
            string text = (object.ReferenceEquals(t, null) ? "" : t);
            return text.Trim().ToLowerInvariant();
        }), targets);

        // This check runs before the unknown-target check, so a DWG request gets this specific 422
        // diagnostic rather than a generic unsupported one, even when valid targets come with it.
        if (normalizedTargets.Contains("grafcet-dwg") || normalizedTargets.Contains("grafcet.dwg"))
        {
            return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(ListModule.OfArray(new ExportDiagnostic[1] { new ExportDiagnostic("EXPORT-E422_DWG_R12_EXCLUDED", 422, "grafcet", "grafcet-dwg", "Legacy AutoCAD R11/R12 (AC1009) DWG is excluded for IEC 60848 GRAFCET to prevent 120-byte expression truncation and non-ASCII identifier loss; request lossless UTF-8 'grafcet-dxf' (AC1032) or 'grafcet-pdf' instead.") }));
        }
        else
        {
            // Computed before the empty check but used only by ValidateAndBuild; an empty target
            // set gives an empty list here.
            FSharpList<string> unknown = SetModule.ToList<string>(SetModule.Filter<string>(FSharpFunc<string, bool>.FromConverter(t => !supportedTargets.Contains(t)), normalizedTargets));

            // An empty request fails with a message listing every supported target joined by ", ".
            if (normalizedTargets.IsEmpty)
            {
                return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(ListModule.OfArray(new ExportDiagnostic[1] { ExportDiagnostics.unsupported("grafcet", "targets", $"No target was requested; grafcet supports: {StringModule.Concat(", ", SetModule.ToList<string>(supportedTargets))}.") }));
            }
            else
            {
                return ValidateAndBuild(snapshot, validatedOptions, normalizedTargets, unknown, null);
            }
        }
    }

    public static IExportProvider provider => ExportConstants.GrafcetExportSettings.ExportProvider;

    /// <summary>
    /// Uses the same validator and option specs that ValidateAndBuild applies during generate.
    /// </summary>
    public static FSharpResult<JsonObject, FSharpList<ExportDiagnostic>> validateOptions(JsonObject familyOptions) => ExportOptionsValidator.validate("grafcet", optionSpecs, familyOptions);

    /// <summary>
    /// A file is wanted when one of its target names is requested or when a bundle target
    /// ("grafcet" or "grafcet-zip") is.
    /// </summary>
    internal static bool wantsAny(FSharpSet<string> targets, FSharpList<string> names) => targets.Contains("grafcet") || targets.Contains("grafcet-zip") || ListModule.Exists(FSharpFunc<string, bool>.FromConverter(targets.Contains), names);

    /// <summary>
    /// Adapter that exposes the static members through IExportProvider under the family id
    /// "grafcet"; each member forwards its call with no logic of its own.
    /// </summary>
    internal sealed class GrafcetExportProviderImpl : IExportProvider
    {
        string IExportProvider.FamilyId => "grafcet";
        FSharpList<string> IExportProvider.ServiceCodes => serviceCodes;
        FSharpSet<string> IExportProvider.SupportedTargets => supportedTargets;
        FSharpSet<string> IExportProvider.SupportedSingleFormats => supportedSingleFormats;
        FSharpResult<JsonObject, FSharpList<ExportDiagnostic>> IExportProvider.ValidateOptions(JsonObject familyOptions) => validateOptions(familyOptions);
        FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> IExportProvider.Generate(ExportSnapshot snapshot, FSharpSet<string> targets, JsonObject validatedOptions) => generate(snapshot, targets, validatedOptions);
    }


    /// <summary>
    /// Immutable options record with value semantics. Equality and hashing cover all thirteen
    /// fields with ordinal string comparison, and ordering follows the constructor's field order.
    /// Instances come from settingsOf and are only read during model building, layout and emission.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class Settings : IEquatable<Settings>, IStructuralEquatable, IComparable<Settings>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Fields are internal so the static compare, hash and equality helpers of the enclosing
        /// class can read them directly.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string language;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string paperSize;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool includeGemmaNotes;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool includeAgrafeXmi;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool includeMacroExpansions;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string documentType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string drawingNo;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string revision;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string owner;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string drawnBy;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string checkedBy;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string approvedBy;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string issueDate;

        public string Language => language;

        public string PaperSize => paperSize;

        public bool IncludeGemmaNotes => includeGemmaNotes;

        public bool IncludeAgrafeXmi => includeAgrafeXmi;

        public bool IncludeMacroExpansions => includeMacroExpansions;

        public string DocumentType => documentType;

        public string DrawingNo => drawingNo;

        public string Revision => revision;

        public string Owner => owner;

        public string DrawnBy => drawnBy;

        public string CheckedBy => checkedBy;

        public string ApprovedBy => approvedBy;

        public string IssueDate => issueDate;

        public Settings(string language, string paperSize, bool includeGemmaNotes, bool includeAgrafeXmi, bool includeMacroExpansions, string documentType, string drawingNo, string revision, string owner, string drawnBy, string checkedBy, string approvedBy, string issueDate)
        {
            this.language = language;
            this.paperSize = paperSize;
            this.includeGemmaNotes = includeGemmaNotes;
            this.includeAgrafeXmi = includeAgrafeXmi;
            this.includeMacroExpansions = includeMacroExpansions;
            this.documentType = documentType;
            this.drawingNo = drawingNo;
            this.revision = revision;
            this.owner = owner;
            this.drawnBy = drawnBy;
            this.checkedBy = checkedBy;
            this.approvedBy = approvedBy;
            this.issueDate = issueDate;
        }

        /// <summary>
        /// Uses F# "%+A" structured formatting, which prints the record with its field names.
        /// </summary>
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Settings, string>>(new PrintfFormat<FSharpFunc<Settings, string>, Unit, string, string, Settings>("%+A")).Invoke(this);

        public int CompareTo(Settings obj) => CompareSettings(this, obj, null);

        /// <summary>
        /// A non-Settings argument makes the cast throw InvalidCastException; null becomes a null
        /// Settings and compares as 1.
        /// </summary>
        public int CompareTo(object obj) => CompareTo((Settings)obj);

        /// <summary>
        /// The comparer argument is not used, and the resulting order is the same as
        /// CompareSettings.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            Settings other = (Settings)obj;

            if (other == null)
            {
                return 1;
            }

            int result = string.CompareOrdinal(language, other.language);
            if (result != 0) return result;

            result = string.CompareOrdinal(paperSize, other.paperSize);
            if (result != 0) return result;

            result = (includeGemmaNotes ? 1 : 0) - (other.includeGemmaNotes ? 1 : 0);
            if (result != 0) return result;

            result = (includeAgrafeXmi ? 1 : 0) - (other.includeAgrafeXmi ? 1 : 0);
            // As in CompareSettings, only a negative flag difference returns here, and +1 or 0
            // goes on as n.
            if (result < 0) return result;

            return CompareLayoutNonNull(this, other, result, null);
        }

        /// <summary>
        /// The comparer is not used, so both hash overloads return GetSettingsHash.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) => GetSettingsHash(this, null);

        public override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// The comparer is not used; the fields compared are the thirteen that GetSettingsHash
        /// mixes.
        /// </summary>
        public bool Equals(Settings obj, IEqualityComparer comp)
        {
            return obj != null
                && string.Equals(language, obj.language)
                && string.Equals(paperSize, obj.paperSize)
                && includeGemmaNotes == obj.includeGemmaNotes
                && includeAgrafeXmi == obj.includeAgrafeXmi
                && ValuesEqual(this, obj, null);
        }

        /// <summary>
        /// Any object that is not a Settings, including null, is unequal.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            Settings right = obj as Settings;
            return right != null && this.Equals(right, comp);
        }

        /// <summary>
        /// Compares the same fields as the comparer overload, only split differently between the
        /// inline checks and ValuesEqualInOrder.
        /// </summary>
        public bool Equals(Settings obj)
        {
            return obj != null
                && string.Equals(language, obj.language)
                && string.Equals(paperSize, obj.paperSize)
                && includeGemmaNotes == obj.includeGemmaNotes
                && ValuesEqualInOrder(this, obj, null);
        }

        public override bool Equals(object obj)
        {
            Settings other = obj as Settings;
            return other != null && Equals(other);
        }
    }
}
