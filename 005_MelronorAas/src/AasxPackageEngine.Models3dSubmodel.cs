/*
 * Assembles a complete Models3D submodel as a System.Text.Json tree for one named system and
 * returns it unserialized. The system name is normalized first, and optional overrides for the
 * submodel id, content type, file format and title fall back to defaults derived from that name.
 * The model file reference is normalized into a path or URL, and its last path segment becomes the
 * FileName property. Elements are built bottom-up: properties go into collections, each collection
 * goes into a one-item list, and the File collection nests FileId, FileVersion and
 * FileClassification under the Model3D list of the returned submodel.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
  public static partial class AasxPackageEngine
  {
    /// Build a Models3D submodel for a system.
    public static JsonObject buildPureModels3dSubmodelJson(
      string systemName,
      FSharpOption<string> submodelIdOpt,
      string modelFileUri,
      FSharpOption<string> contentTypeOpt,
      FSharpOption<string> fileFormatOpt,
      FSharpOption<string> modelTitleOpt)
    {
        // A null, empty or whitespace name falls back to "Main"; otherwise surrounding spaces are
        // dropped, so "  Pump " becomes "Pump". This value feeds every id, title and label below.
        var sn = string.IsNullOrWhiteSpace(systemName) ? "Main" : systemName.Trim();
        // The URN segment and the stable uid are computed from the normalized name alone and are
        // used only in the default submodel id.
        var sUrn = AasType2Model.makeUrnSegment("System", sn);
        var sStable = AasType2Model.computeStableSystemUid(sn, sn);
        // An F# None option reaches C# as null, so the null check must come before reading Value.
        // A supplied id is trimmed and used as is; otherwise the id joins the segment, the uid and
        // a Models3D suffix.
        var smId =
          submodelIdOpt != null && !string.IsNullOrWhiteSpace(submodelIdOpt.Value) ? submodelIdOpt.Value.Trim()
          : $"urn:melronor:aas:sm:system:{sUrn}:{sStable}:Models3D";
        // The content type defaults to binary glTF and is written twice, into DigitalFile and into
        // the FormatQualifier property, so one override changes both.
        var contentType =
          contentTypeOpt != null && !string.IsNullOrWhiteSpace(contentTypeOpt.Value) ? contentTypeOpt.Value.Trim()
          : "model/gltf-binary";
        // The format name only reaches the FormatName property; FormatVersion stays fixed whatever
        // format is given.
        var fileFormat =
          fileFormatOpt != null && !string.IsNullOrWhiteSpace(fileFormatOpt.Value) ? fileFormatOpt.Value.Trim()
          : "GLB";
        // A missing title becomes the name plus a fixed suffix, e.g. "Pump 3D CAD Model", and is
        // stored as an English multi-language value.
        var modelTitle =
          modelTitleOpt != null && !string.IsNullOrWhiteSpace(modelTitleOpt.Value) ? modelTitleOpt.Value.Trim()
          : $"{sn} 3D CAD Model";
        var modelUri =
          string.IsNullOrWhiteSpace(modelFileUri) ? $"/aasx/files/3d/{AasType2Model.makeScopedIdShort("Model", sn)}.glb"
          : modelFileUri.StartsWith("/", StringComparison.Ordinal) || modelFileUri.Contains("://", StringComparison.Ordinal) ? modelFileUri.Trim()
          : "/" + modelFileUri.Trim();

        /// FileId properties
        var baseProps = new JsonNode[] {
          BuildPropertyElementJson("FileDomainId", "https://admin-shell.io/idta/Models3D/Model3D/File/FileId/FileDomaniId/1/0", "xs:string", "MELRONOR"),
          BuildPropertyElementJson("ValueId",      "https://admin-shell.io/idta/Models3D/Model3D/File/FileId/ValueId/1/0",      "xs:string", sn),
          BuildPropertyElementJson("IsPrimary",    "https://admin-shell.io/idta/Models3D/Model3D/File/FileId/IsPrimary/1/0",    "xs:boolean", "true")
        };
        /// FileId SubmodelElementCollection
        var fileIdItemCollection =
          new JsonObject {
            ["modelType"] = JsonValue.Create("SubmodelElementCollection"),
            ["semanticId"] = AasType2Model.buildExternalSemanticIdJson("https://admin-shell.io/idta/Models3D/Model3D/File/FileId/1/0"),
            ["value"] = new JsonArray(baseProps)
          };
        // The FileId list holds exactly this one collection. The list's semanticIdListElement
        // repeats the item's semanticId, typeValueListElement names the item's model type, and the
        // item itself carries no idShort.
        var fileIdList = new JsonNode[] { fileIdItemCollection };
        // Each semanticId comes from its own helper call rather than from one shared node, because
        // adding a JsonNode that already has a parent to a second parent throws.
        var fileId =
          new JsonObject {
            ["modelType"] = JsonValue.Create("SubmodelElementList"),
            ["idShort"] = JsonValue.Create("FileId"),
            ["semanticId"] = AasType2Model.buildExternalSemanticIdJson("https://admin-shell.io/idta/Models3D/Model3D/File/FileId/1/0"),
            ["orderRelevant"] = JsonValue.Create(true),
            ["semanticIdListElement"] = AasType2Model.buildExternalSemanticIdJson("https://admin-shell.io/idta/Models3D/Model3D/File/FileId/1/0"),
            ["typeValueListElement"] = JsonValue.Create("SubmodelElementCollection"),
            ["value"] = new JsonArray(fileIdList)
          };

        // Every branch above yields a string that contains a slash, so lastSlash is never negative
        // here; the fallback below applies only when the uri ends in a slash.
        var lastSlash = modelUri.LastIndexOf('/');
        var modelFileNameComponent =
          lastSlash >= 0 && lastSlash + 1 < modelUri.Length ? modelUri.Substring(lastSlash + 1) : sn + ".glb";

        /// PreviewFile
        var previewFile =
          new JsonObject {
            ["modelType"] = JsonValue.Create("File"),
            ["idShort"] = JsonValue.Create("PreviewFile"),
            ["semanticId"] = AasType2Model.buildExternalSemanticIdJson("https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/PreviewFile/1/0"),
            ["contentType"] = JsonValue.Create("image/png"),
            ["value"] = JsonValue.Create("/aasx/files/thumbnail.png")
          };

        /// DigitalFile
        var digitalFile =
          new JsonObject {
            ["modelType"] = JsonValue.Create("File"),
            ["idShort"] = JsonValue.Create("DigitalFile"),
            ["semanticId"] = AasType2Model.buildExternalSemanticIdJson("https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/DigitalFile/1/0"),
            ["contentType"] = JsonValue.Create(contentType),
            ["value"] = JsonValue.Create(modelUri)
          };

        /// FileFormat
        var formatBaseProps = new JsonNode[] {
          BuildPropertyElementJson("FormatName",      "https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/FileFormat/FormatName/1/0",      "xs:string", fileFormat),
          BuildPropertyElementJson("FormatVersion",   "https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/FileFormat/FormatVersion/1/0",   "xs:string", "2.0"),
          BuildPropertyElementJson("FormatQualifier", "https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/FileFormat/FormatQualifier/1/0", "xs:string", contentType)
        };
        // FileFormat is a plain named collection, not a list, and sits inside the FileVersion item
        // next to the two File elements.
        var fileFormatSec =
          new JsonObject {
            ["modelType"] = JsonValue.Create("SubmodelElementCollection"),
            ["idShort"] = JsonValue.Create("FileFormat"),
            ["semanticId"] = AasType2Model.buildExternalSemanticIdJson("https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/FileFormat/1/0"),
            ["value"] = new JsonArray(formatBaseProps)
          };

        ///  ProvidingOrganization
        var providingOrgBaseProps = new JsonNode[] {
          BuildPropertyElementJson("OrganizationName",         "https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/ProvidingOrganization/OrganizationName/1/0",         "xs:string", "ExampleOrg"),
          BuildPropertyElementJson("OrganizationOfficialName", "https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/ProvidingOrganization//OrganizationOfficialName/1/0", "xs:string", "ExampleOrg Ltd.")
        };
        // The providing organization values are fixed and do not depend on any argument.
        var providingOrgSec =
          new JsonObject {
            ["modelType"] = JsonValue.Create("SubmodelElementCollection"),
            ["idShort"] = JsonValue.Create("ProvidingOrganization"),
            ["semanticId"] = AasType2Model.buildExternalSemanticIdJson("https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/ProvidingOrganization/1/0"),
            ["value"] = new JsonArray(providingOrgBaseProps)
          };

        /// FileVersion SubmodelElementCollection
        var baseRouteProps = new JsonNode[] {
          BuildMultiLanguagePropertyJson("Title", "https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/Title/1/0", "en", modelTitle),
          BuildPropertyElementJson("FileName",      "https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/FileName/1/0",      "xs:string", modelFileNameComponent),
          BuildPropertyElementJson("FileVersionId", "https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/FileVersionID/1/0", "xs:string", "1.0.0"),
          BuildPropertyElementJson("StatusValue",   "https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/StatusValue/1/0",   "xs:string", "Released"),
          BuildPropertyElementJson("SetDate",       "https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/SetDate/1/0",       "xs:date",   "2026-01-01")
        };
        // The order of the value array is fixed: the five scalar properties first, then
        // PreviewFile, DigitalFile, FileFormat and ProvidingOrganization. Concat with ToArray
        // joins them into one array before the JsonArray takes them.
        var fileVersionItemCollection =
          new JsonObject {
            ["modelType"] = JsonValue.Create("SubmodelElementCollection"),
            ["semanticId"] = AasType2Model.buildExternalSemanticIdJson("https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/1/0"),
            ["value"] = new JsonArray(baseRouteProps.Concat(new JsonNode[] { previewFile, digitalFile, fileFormatSec, providingOrgSec }).ToArray())
          };
        // The one-item array lets FileVersion follow the same single-item list pattern as FileId.
        var FileVersionList = new JsonNode[] { fileVersionItemCollection };
        // orderRelevant is set to true on every list built here, even though each list holds one
        // item.
        var fileVersion =
          new JsonObject {
            ["modelType"] = JsonValue.Create("SubmodelElementList"),
            ["idShort"] = JsonValue.Create("FileVersion"),
            ["semanticId"] = AasType2Model.buildExternalSemanticIdJson("https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/1/0"),
            ["orderRelevant"] = JsonValue.Create(true),
            ["semanticIdListElement"] = AasType2Model.buildExternalSemanticIdJson("https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/1/0"),
            ["typeValueListElement"] = JsonValue.Create("SubmodelElementCollection"),
            ["value"] = new JsonArray(FileVersionList)
          };

        /// Classification
        var classificationBaseProps = new JsonNode[] {
          BuildPropertyElementJson("ClassId",              "https://admin-shell.io/idta/Models3D/Model3D/File/FileClassification/ClassId/1/0",   "xs:string", "02-02"),
          BuildMultiLanguagePropertyJson("ClassName",      "https://admin-shell.io/idta/Models3D/Model3D/File/FileClassification/ClassName/1/0", "en", "Geometric 3D model"),
          BuildPropertyElementJson("ClassificationSystem", "https://admin-shell.io/idta/Models3D/Model3D/File/ClassificationSystem/1/0",         "xs:string", "VDI2770:2020")
        };
        // ClassId, ClassName and ClassificationSystem are constants, so every submodel built here
        // carries the same classification.
        var classificationItem =
          new JsonObject {
            ["modelType"] = JsonValue.Create("SubmodelElementCollection"),
            ["semanticId"] = AasType2Model.buildExternalSemanticIdJson("https://admin-shell.io/idta/Models3D/Model3D/File/FileClassification/1/0"),
            ["value"] = new JsonArray(classificationBaseProps)
          };
        // As with FileId and FileVersion, the classification list wraps a single unnamed
        // collection.
        var classificationItemList = new JsonNode[] { classificationItem };
        var classification =
          new JsonObject {
            ["modelType"] = JsonValue.Create("SubmodelElementList"),
            ["idShort"] = JsonValue.Create("FileClassification"),
            ["semanticId"] = AasType2Model.buildExternalSemanticIdJson("https://admin-shell.io/idta/Models3D/Model3D/File/FileClassification/1/0"),
            ["orderRelevant"] = JsonValue.Create(true),
            ["semanticIdListElement"] = AasType2Model.buildExternalSemanticIdJson("https://admin-shell.io/idta/Models3D/Model3D/File/FileClassification/1/0"),
            ["typeValueListElement"] = JsonValue.Create("SubmodelElementCollection"),
            ["value"] = new JsonArray(classificationItemList)
          };

        /// File (Root)
        var fileItemCollection =
          new JsonObject {
            ["modelType"] = JsonValue.Create("SubmodelElementCollection"),
            ["idShort"] = JsonValue.Create("File"),
            ["semanticId"] = AasType2Model.buildExternalSemanticIdJson("https://admin-shell.io/idta/Models3D/Model3D/File/1/0"),
            ["value"] = new JsonArray(fileId, fileVersion, classification)
          };
        // The File collection, which holds FileId, FileVersion and FileClassification in that
        // order, is the only child of the wrapper built next.
        var fileItemList = new JsonNode[] { fileItemCollection };
        // This unnamed collection shares the Model3D semanticId and becomes the single item of the
        // Model3D list.
        var fileSec =
          new JsonObject {
            ["modelType"] = JsonValue.Create("SubmodelElementCollection"),
            ["semanticId"] = AasType2Model.buildExternalSemanticIdJson("https://admin-shell.io/idta/Models3D/Model3D/1/0"),
            ["value"] = new JsonArray(fileItemList)
          };
        var ModelElementList = new JsonNode[] { fileSec };
        // Model3D is the only submodel element of the result, and every nested element hangs from
        // it.
        var ModelElement =
          new JsonObject {
            ["modelType"] = JsonValue.Create("SubmodelElementList"),
            ["idShort"] = JsonValue.Create("Model3D"),
            ["semanticId"] = AasType2Model.buildExternalSemanticIdJson("https://admin-shell.io/idta/Models3D/Model3D/1/0"),
            ["orderRelevant"] = JsonValue.Create(true),
            ["semanticIdListElement"] = AasType2Model.buildExternalSemanticIdJson("https://admin-shell.io/idta/Models3D/Model3D/1/0"),
            ["typeValueListElement"] = JsonValue.Create("SubmodelElementCollection"),
            ["value"] = new JsonArray(ModelElementList)
          };

        /// Complete Submodel Json
        var submodelJsonList = new JsonNode[] { ModelElement };
        // At the top level, only id, displayName and description depend on the inputs, e.g. "Pump
        // Models3D" as display text. idShort, kind, semanticId and the administration version,
        // revision and templateId are fixed. The caller gets the live JsonObject tree and is left
        // to serialize it.
        return new JsonObject {
            ["modelType"] = JsonValue.Create("Submodel"),
            ["id"] = JsonValue.Create(smId),
            ["idShort"] = JsonValue.Create("Models3D"),
            ["kind"] = JsonValue.Create("Instance"),
            ["displayName"] =
              new JsonArray(
                new JsonObject {
                  ["language"] = JsonValue.Create("en"),
                  ["text"] = JsonValue.Create($"{sn} Models3D")
                }
              ),
            ["description"] =
              new JsonArray(
                new JsonObject {
                  ["language"] = JsonValue.Create("en"),
                  ["text"] = JsonValue.Create($"IDTA 02026-1-0 3D Models for System {sn}")
                }
              ),
            ["administration"] =
              new JsonObject {
                ["version"] = JsonValue.Create("1"),
                ["revision"] = JsonValue.Create("0"),
                ["templateId"] = JsonValue.Create("https://admin-shell.io/idta/SubmodelTemplate/ProvisionOf3DModels/1/0")
              },
            ["semanticId"] = AasType2Model.buildExternalSemanticIdJson("https://admin-shell.io/idta/Models3D/1/0"),
            ["submodelElements"] = new JsonArray(submodelJsonList)
          };
    }
  }
}
