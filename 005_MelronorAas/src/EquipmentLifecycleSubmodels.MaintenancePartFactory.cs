/*
 * Turns handover-document inputs and maintenance spare-part tuples into JSON element trees, and
 * provides small function objects over work items and interlock specs for use with F# list
 * operations. The document mapper is called with an index and a document. It picks a unique file
 * name through the shared usedNames collection, records the document bytes in supplFiles under a
 * handover path, and nests the document's identifiers, classification and one version into a
 * single collection. Because usedNames and supplFiles persist across calls, the order of mapping
 * decides which document keeps its sanitized name and which gets a numbered one. The remaining
 * classes hold no state and are used through singleton instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class EquipmentLifecycleSubmodels
{
    internal sealed partial class DocumentEntryMapper : OptimizedClosures.FSharpFunc<int, HandoverDocumentInput, JsonObject>
    {
        /// <summary>
        /// idx is the document's zero-based position; it is used only to number a file whose
        /// sanitized name was already taken.
        /// </summary>
        public override JsonObject Invoke(int idx, HandoverDocumentInput doc)
        {
            // These helpers wrap arrays and pairs into the F# lists and options that the raw
            // builders take; LangStrings always yields an en entry followed by a ko entry.
            static FSharpList<JsonObject> Elements(params JsonObject[] items) => ListModule.OfArray(items);
            static FSharpList<Tuple<string, string>> LangStrings(string en, string ko) =>
                ListModule.OfArray(new[] { new Tuple<string, string>("en", en), new Tuple<string, string>("ko", ko) });
            static FSharpOption<string> Display(string text) => FSharpOption<string>.Some(text);

            var sanitized = sanitizeFileName("handoverDocumentation", doc.fileNameField);
            string fileName;
            // Add returns false when an earlier document already claimed the name, so the first
            // document with a given name keeps it unchanged.
            if (usedNames.Add(sanitized))
            {
                fileName = sanitized;
            }
            else
            {
                // The position is inserted before the extension with two-digit padding; for
                // example, a repeated "manual.pdf" at idx 4 becomes "manual_05.pdf". The numbered
                // name is also recorded so that it counts as used afterwards.
                var stem = Path.GetFileNameWithoutExtension(sanitized);
                var extension = Path.GetExtension(sanitized);
                var numbered = $"{stem}_{idx + 1:00}{extension}";
                usedNames.Add(numbered);
                fileName = numbered;
            }

            // The same path is stored with the bytes in supplFiles and referenced by the file
            // element below, which is how the element and the packaged file correspond.
            var filePath = "aasx/files/handover/" + fileName;
            // The hash is SHA-256 over the document bytes, written as 64 lowercase hex characters
            // and passed to the file element alongside the path.
            var fileHash = Convert.ToHexString(SHA256.HashData(doc.bytesField)).ToLowerInvariant();
            supplFiles.Add(new Tuple<string, byte[]>(filePath, doc.bytesField));

            // Each of the three lists holds exactly one entry collection, meaning one identifier,
            // one classification and one version per input document. The primary flag is written
            // as the literal text "true" or "false" to match its xs:boolean type.
            var documentIdEntry = rawSmc("", null, "0173-1#02-ABI501#003/0173-1#01-AHF580#003", Elements(
                rawProp("DocumentDomainId", Display("Document Domain ID"), "0173-1#02-ABH994#003", "xs:string", doc.domainIdField),
                rawProp("DocumentIdentifier", Display("Document Identifier"), "0173-1#02-AAO099#004", "xs:string", doc.documentIdField),
                rawProp("DocumentIsPrimary", Display("Is Primary"), "0173-1#02-ABH995#003", "xs:boolean", doc.isPrimaryField ? "true" : "false")));
            var documentIds = rawSml("DocumentIds", Display("Document IDs"), "0173-1#02-ABI501#003",
                "0173-1#02-ABI501#003/0173-1#01-AHF580#003", "SubmodelElementCollection", null, Elements(documentIdEntry));

            var classificationEntry = rawSmc("", null, "0173-1#02-ABI502#003/0173-1#01-AHF581#003", Elements(
                rawProp("ClassId", Display("Class ID"), "0173-1#02-AAO105#004", "xs:string", doc.classIdField),
                rawMlp("ClassName", Display("Class Name"), "0173-1#02-AAO106#004", LangStrings(doc.classNameEnField, doc.classNameKoField)),
                rawProp("ClassificationSystem", Display("Classification System"), "0173-1#02-AAO107#004", "xs:string", doc.classificationSystemField)));
            var classifications = rawSml("DocumentClassifications", Display("Document Classifications"), "0173-1#02-ABI502#003",
                "0173-1#02-ABI502#003/0173-1#01-AHF581#003", "SubmodelElementCollection", null, Elements(classificationEntry));

            // When no languages are given, the list falls back to the single code "en". Each code
            // is mapped through LanguageSubmodelBuilder into one element of the Language list.
            var languageCodes = doc.languagesField.IsEmpty
                ? FSharpList<string>.Cons("en", FSharpList<string>.Empty)
                : doc.languagesField;
            var languages = rawSml("Language", Display("Languages"), "0173-1#02-AAO108#004",
                "0173-1#02-AAO108#004/0173-1#02-AAO108#004", "Property", FSharpOption<string>.Some("xs:string"),
                ListModule.Map(LanguageSubmodelBuilder.Instance, languageCodes));

            var digitalFile = rawFile("", null, "0173-1#02-ABK126#003/0173-1#02-ABK126#003", doc.contentTypeField, filePath, fileHash);
            var digitalFiles = rawSml("DigitalFiles", Display("Digital Files"), "0173-1#02-ABK126#003",
                "0173-1#02-ABK126#003/0173-1#02-ABK126#003", "File", null, Elements(digitalFile));

            // A non-blank sourceSha256 is appended to both descriptions; for example, "Pump
            // manual" becomes "Pump manual (sourceSha256=…)". Otherwise the texts pass through
            // unchanged.
            var descriptionEn = string.IsNullOrWhiteSpace(sourceSha256)
                ? doc.descriptionEnField
                : $"{doc.descriptionEnField} (sourceSha256={sourceSha256})";
            var descriptionKo = string.IsNullOrWhiteSpace(sourceSha256)
                ? doc.descriptionKoField
                : $"{doc.descriptionKoField} (sourceSha256={sourceSha256})";

            // The element order in the version entry follows this list and the Add calls below:
            // languages, version, title, optional subtitle, description, keywords, status date and
            // value, organization names, and finally the digital files.
            var versionElements = new List<JsonObject>
            {
                languages,
                rawProp("Version", Display("Version"), "0173-1#02-AAO100#004", "xs:string", doc.versionField),
                rawMlp("Title", Display("Title"), "0173-1#02-AAO109#004", LangStrings(doc.titleEnField, doc.titleKoField))
            };
            // The subtitle is emitted only when at least one language side is non-blank; if only
            // one side is, the other is still passed along as its blank value.
            if (!string.IsNullOrWhiteSpace(doc.subTitleEnField) || !string.IsNullOrWhiteSpace(doc.subTitleKoField))
            {
                versionElements.Add(rawMlp("SubTitle", Display("Subtitle"), "0173-1#02-AAO110#004", LangStrings(doc.subTitleEnField, doc.subTitleKoField)));
            }
            versionElements.Add(rawMlp("Description", Display("Description"), "0173-1#02-AAO111#004", LangStrings(descriptionEn, descriptionKo)));
            versionElements.Add(rawMlp("KeyWords", Display("Keywords"), "0173-1#02-AAO112#004", LangStrings(doc.keywordsEnField, doc.keywordsKoField)));
            // The status set date is passed through as given and only labeled xs:date; no parsing
            // or format check happens here.
            versionElements.Add(rawProp("StatusSetDate", Display("Status Set Date"), "0173-1#02-AAO113#004", "xs:date", doc.statusSetDateField));
            versionElements.Add(rawProp("StatusValue", Display("Status Value"), "0173-1#02-AAO114#004", "xs:string", doc.statusValueField));
            versionElements.Add(rawProp("OrganizationShortName", Display("Organization Short Name"), "0173-1#02-AAO115#004", "xs:string", doc.organizationShortNameField));
            versionElements.Add(rawProp("OrganizationOfficialName", Display("Organization Official Name"), "0173-1#02-AAO116#004", "xs:string", doc.organizationOfficialNameField));
            versionElements.Add(digitalFiles);

            var versionEntry = rawSmc("", null, "0173-1#02-ABI503#003/0173-1#01-AHF582#003", ListModule.OfSeq(versionElements));
            var documentVersions = rawSml("DocumentVersions", Display("Document Versions"), "0173-1#02-ABI503#003",
                "0173-1#02-ABI503#003/0173-1#01-AHF582#003", "SubmodelElementCollection", null, Elements(versionEntry));

            return rawSmc("", null, "0173-1#02-ABI500#003/0173-1#01-AHF579#003", Elements(documentIds, classifications, documentVersions));
        }
    }

    /// <summary>
    /// Converts a (name, reference, quantity) tuple into one spare-part collection holding three
    /// properties in that order.
    /// </summary>
    internal sealed class MaintenancePartSubmodelFactory : FSharpFunc<Tuple<string, string, int>, JsonObject>
    {
        /// <summary>
        /// The class holds no state, so this one shared instance can be passed wherever the
        /// function is needed.
        /// </summary>
        internal static readonly MaintenancePartSubmodelFactory Instance = new MaintenancePartSubmodelFactory();

        internal MaintenancePartSubmodelFactory()
        {
        }

        public override JsonObject Invoke(Tuple<string, string, int> part)
        {
            var partName = part.Item1;
            var partReference = part.Item2;
            var quantity = part.Item3;
            // The integer quantity is turned into text by fmtInt and tagged xs:int, while name and
            // reference go in as xs:string unchanged.
            return rawSmc("", null, "https://admin-shell.io/idta/MaintenanceInstructions/MaintenanceSparePart/1/0", ListModule.OfArray(new[]
            {
                rawProp("PartName", FSharpOption<string>.Some("Part Name"), "https://admin-shell.io/idta/MaintenanceInstructions/PartName/1/0", "xs:string", partName),
                rawProp("PartReference", FSharpOption<string>.Some("Part Reference"), "https://admin-shell.io/idta/MaintenanceInstructions/PartReference/1/0", "xs:string", partReference),
                rawProp("PartQuantity", FSharpOption<string>.Some("Quantity"), "https://admin-shell.io/idta/MaintenanceInstructions/PartQuantity/1/0", "xs:int", fmtInt(quantity))
            }));
        }
    }

    /// <summary>
    /// Returns true exactly when the work's IsOriginWork flag is set, which makes it usable as a
    /// filter over work lists.
    /// </summary>
    internal sealed class IsOriginWorkPredicate : FSharpFunc<IrWork, bool>
    {
        internal static readonly IsOriginWorkPredicate Instance = new IsOriginWorkPredicate();

        internal IsOriginWorkPredicate()
        {
        }

        public override bool Invoke(IrWork w)
        {
            return w.IsOriginWork;
        }
    }

    /// <summary>
    /// Projects each work onto its Id string.
    /// </summary>
    internal sealed class WorkIdSelector : FSharpFunc<IrWork, string>
    {
        internal static readonly WorkIdSelector Instance = new WorkIdSelector();

        internal WorkIdSelector()
        {
        }

        public override string Invoke(IrWork w)
        {
            return w.Id;
        }
    }

    /// <summary>
    /// A work counts as having details when any one of three conditions holds: a positive duration,
    /// at least one interlock, or at least one I/O spec. For example, duration 0 with one I/O spec
    /// and no interlocks gives true, while a negative duration with both lists empty gives false.
    /// </summary>
    internal sealed class WorkHasDetailsPredicate : FSharpFunc<IrWork, bool>
    {
        internal static readonly WorkHasDetailsPredicate Instance = new WorkHasDetailsPredicate();

        internal WorkHasDetailsPredicate()
        {
        }

        public override bool Invoke(IrWork w)
        {
            return w.DurationMs > 0 || !w.Interlocks.IsEmpty || !w.IoSpecs.IsEmpty;
        }
    }

    /// <summary>
    /// Maps an interlock spec to its expression text unchanged.
    /// </summary>
    internal sealed class InterlockExpressionSelector : FSharpFunc<IrInterlockSpec, string>
    {
        internal static readonly InterlockExpressionSelector Instance = new InterlockExpressionSelector();

        internal InterlockExpressionSelector()
        {
        }

        public override string Invoke(IrInterlockSpec i)
        {
            return i.Expr;
        }
    }
}
