using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class EquipmentLifecycleSubmodels
{
    /// <summary>
    /// Options of the IDTA 02004-2-0 HandoverDocumentation (VDI 2770) section: whether the
    /// generated documents are added, the status and organisation they carry, their language and
    /// the documents given by the caller.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class HandoverDocumentationOptions
    {
        internal bool includeGeneratedDocs;
        internal string organizationShortName;
        internal string organizationOfficialName;
        internal string statusSetDate;
        internal string statusValue;
        internal string language;
        internal FSharpList<HandoverDocumentInput> documents;

        public HandoverDocumentationOptions(bool includeGeneratedDocs, string organizationShortName,
            string organizationOfficialName, string statusSetDate, string statusValue, string language,
            FSharpList<HandoverDocumentInput> documents)
        {
            this.includeGeneratedDocs = includeGeneratedDocs;
            this.organizationShortName = organizationShortName;
            this.organizationOfficialName = organizationOfficialName;
            this.statusSetDate = statusSetDate;
            this.statusValue = statusValue;
            this.language = language;
            this.documents = documents;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)] public bool IncludeGeneratedDocs => includeGeneratedDocs;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public string OrganizationShortName => organizationShortName;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public string OrganizationOfficialName => organizationOfficialName;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public string StatusSetDate => statusSetDate;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public string StatusValue => statusValue;
        [CompilationMapping(SourceConstructFlags.Field, 5)] public string Language => language;
        [CompilationMapping(SourceConstructFlags.Field, 6)] public FSharpList<HandoverDocumentInput> Documents => documents;
    }

    /// <summary>
    /// Reads the handoverDocumentation object. Every key is optional: generated documents are
    /// included, the organisation is MELRONOR, the status is "Released" as of today (UTC) and the
    /// language is "en" unless given. Each entry of "documents" is one document whose file comes
    /// as base64 in "contentBase64"; the section's status and organisation apply where the entry
    /// sets none.
    /// </summary>
    internal static FSharpOption<HandoverDocumentationOptions> djf(JsonObject o, Unit unitVar)
    {
        const string p = "handoverDocumentation";
        static string Or(FSharpOption<string> v, string dflt) => v == null ? dflt : v.Value;

        var includeGenerated = readBoolOpt(p, o, "includeGeneratedDocs");
        var orgShort = Or(readStringOpt(p, o, "organizationShortName"), "MELRONOR");
        var orgOfficial = Or(readStringOpt(p, o, "organizationOfficialName"), orgShort);
        var statusSetDate = Or(readStringOpt(p, o, "statusSetDate"), DateTime.UtcNow.ToString("yyyy-MM-dd", InvariantCulture));
        if (!isValidIsoDate(statusSetDate))
            throw new ArgumentException("statusSetDate must be an ISO 8601 date (YYYY-MM-DD).", p);
        var statusValue = Or(readStringOpt(p, o, "statusValue"), "Released");
        var language = Or(readStringOpt(p, o, "language"), "en");

        var documents = new List<HandoverDocumentInput>();
        if (o.ContainsKey("documents") && o["documents"] != null)
        {
            if (o["documents"] is not JsonArray docArr)
                throw new ArgumentException("documents must be an array.", p);
            foreach (var item in docArr)
            {
                if (item is not JsonObject d)
                    throw new ArgumentException("each documents entry must be a JSON object.", p);
                string Required(string key) =>
                    Or(readStringOpt(p, d, key), null) ?? throw new ArgumentException($"documents entry needs {key}.", p);

                var documentId = Required("documentId");
                var classId = Required("classId");
                var titleEn = Required("titleEn");
                var fileName = sanitizeFileName(p, Required("fileName"));
                byte[] bytes;
                try { bytes = Convert.FromBase64String(Required("contentBase64")); }
                catch (FormatException) { throw new ArgumentException("contentBase64 must be base64 text.", p); }

                var languages = new List<string>();
                if (d.ContainsKey("languages") && d["languages"] != null)
                {
                    if (d["languages"] is not JsonArray langArr)
                        throw new ArgumentException("languages must be an array of strings.", p);
                    foreach (var l in langArr)
                    {
                        var s = l is JsonValue lv && lv.TryGetValue(out string ls) ? ls.Trim() : "";
                        if (s.Length == 0)
                            throw new ArgumentException("languages must be an array of strings.", p);
                        languages.Add(s);
                    }
                }
                else
                    languages.Add(language);

                var docStatusSetDate = Or(readStringOpt(p, d, "statusSetDate"), statusSetDate);
                if (!isValidIsoDate(docStatusSetDate))
                    throw new ArgumentException("statusSetDate must be an ISO 8601 date (YYYY-MM-DD).", p);
                var classNameEn = Or(readStringOpt(p, d, "classNameEn"), classId);
                var isPrimary = readBoolOpt(p, d, "isPrimary");
                documents.Add(new HandoverDocumentInput(
                    documentId, Or(readStringOpt(p, d, "domainId"), orgShort), isPrimary == null || isPrimary.Value,
                    classId, classNameEn, Or(readStringOpt(p, d, "classNameKo"), classNameEn),
                    Or(readStringOpt(p, d, "classificationSystem"), "VDI2770:2020"),
                    Or(readStringOpt(p, d, "version"), "1.0"), ListModule.OfSeq(languages),
                    titleEn, Or(readStringOpt(p, d, "titleKo"), titleEn),
                    Or(readStringOpt(p, d, "subTitleEn"), ""), Or(readStringOpt(p, d, "subTitleKo"), ""),
                    Or(readStringOpt(p, d, "descriptionEn"), ""), Or(readStringOpt(p, d, "descriptionKo"), ""),
                    Or(readStringOpt(p, d, "keywordsEn"), ""), Or(readStringOpt(p, d, "keywordsKo"), ""),
                    docStatusSetDate, Or(readStringOpt(p, d, "statusValue"), statusValue),
                    Or(readStringOpt(p, d, "organizationShortName"), orgShort),
                    Or(readStringOpt(p, d, "organizationOfficialName"), orgOfficial),
                    fileName, Or(readStringOpt(p, d, "contentType"), inferContentType(fileName)), bytes));
            }
        }

        return FSharpOption<HandoverDocumentationOptions>.Some(new HandoverDocumentationOptions(
            includeGenerated == null || includeGenerated.Value, orgShort, orgOfficial, statusSetDate, statusValue,
            language, ListModule.OfSeq(documents)));
    }
}
