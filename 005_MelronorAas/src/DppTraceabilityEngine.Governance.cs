/*
 * Turns a JSON options object into passport governance settings, then builds two submodel
 * documents from those settings and a traced passport: a nameplate and passport metadata.
 * parseGovernanceOptions reads each known key through the pop helpers, which remove the key from
 * the object they are given, so only unread keys are left in it afterwards. The carbon footprint
 * entry is split off and checked separately as an object. The builders fill in passport fields
 * where optional identifiers are missing. Bad input is reported as an ArgumentException that names
 * the offending key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Codegen;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class DppTraceabilityEngine {
    /// <summary>
    /// Wraps a raw JSON element as a node. The idShort comes from the object's own "idShort"
    /// string, or is "Elem" when that key is missing or JSON null.
    /// </summary>
    internal static AasElementNode wrapRaw(JsonObject o) {
        var idShort = o.ContainsKey("idShort") && o["idShort"] != null
            ? o["idShort"].GetValue<string>()
            : "Elem";
        return AasElementNode.NewAasRawJson(idShort, o);
    }

    /// <summary>
    /// Reads and removes a string option, so repeated calls with the same key see it absent.
    /// Surrounding whitespace is trimmed, and an empty or all-space value becomes None (null), the
    /// same as a missing key or a JSON null. A non-string value makes GetValue throw.
    /// </summary>
    internal static FSharpOption<string> popStringOpt(JsonObject opts, string key) {
        if (opts.ContainsKey(key) && opts[key] != null) {
            var value = opts[key].GetValue<string>().Trim();
            opts.Remove(key);
            return value == "" ? null : FSharpOption<string>.Some(value);
        }
        opts.Remove(key);
        return null;
    }

    /// <summary>
    /// Like popStringOpt, but the value is kept untrimmed and a whitespace-only value is rejected
    /// instead of being dropped. An identifier that was given but is blank is an error, not a
    /// default.
    /// </summary>
    internal static FSharpOption<string> popIdentityOpt(JsonObject opts, string key) {
        if (opts.ContainsKey(key) && opts[key] != null) {
            var value = opts[key].GetValue<string>();
            opts.Remove(key);
            if (string.IsNullOrWhiteSpace(value))
                throw new ArgumentException($"{key} must contain a non-whitespace character.", key);
            return FSharpOption<string>.Some(value);
        }
        // The key is removed even when its value is JSON null, so it never counts as left over.
        opts.Remove(key);
        return null;
    }

    /// <summary>
    /// Removes the key in every case. A missing key or a JSON null yields defaultVal, and a
    /// non-boolean value makes GetValue throw.
    /// </summary>
    internal static bool popBool(JsonObject opts, string key, bool defaultVal) {
        if (opts.ContainsKey(key) && opts[key] != null) {
            var value = opts[key].GetValue<bool>();
            opts.Remove(key);
            return value;
        }
        opts.Remove(key);
        return defaultVal;
    }

    /// <summary>
    /// Checks the node's serialized JSON text rather than its runtime type. Quoted strings and
    /// true/false are turned away first. Objects, arrays and a missing node then fail TryParse, so
    /// only plain JSON numbers get past.
    /// </summary>
    internal static double readFiniteFloatFromNode(string key, JsonNode node, double minInclusive, bool allowZero) {
        var text = node == null ? "" : node.ToJsonString().Trim();
        var looksNumeric =
            text != ""
            && !text.StartsWith("\"", StringComparison.Ordinal)
            && !text.Equals("true", StringComparison.OrdinalIgnoreCase)
            && !text.Equals("false", StringComparison.OrdinalIgnoreCase);
        if (!looksNumeric || !double.TryParse(text, NumberStyles.Float, InvariantCulture, out var value) || !double.IsFinite(value))
            throw new ArgumentException($"{key} must be a finite JSON number.", key);
        // With minInclusive 0 and allowZero false, a value of 0 fails the second test (0 <= 0),
        // giving "must be > 0". With allowZero true, 0 passes and only -1 or lower fails.
        if (value < minInclusive || (!allowZero && value <= minInclusive)) {
            var op = allowZero ? ">=" : ">";
            throw new ArgumentException($"{key} must be {op} {fmtDouble(minInclusive)}.", key);
        }
        return value;
    }

    /// <summary>
    /// Returns None for a missing key or JSON null. Objects and arrays are rejected as "must be a
    /// string", and numbers or blank strings as "must be a non-empty string", both under the
    /// parameter name carbonFootprint. A string that passes is returned trimmed.
    /// </summary>
    internal static FSharpOption<string> ReadCarbonFootprintString(JsonObject cfObj, string key) {
        if (cfObj.ContainsKey(key) && cfObj[key] != null) {
            if (cfObj[key] is JsonValue jsonValue) {
                if (!jsonValue.TryGetValue<string>(out var text) || string.IsNullOrWhiteSpace(text))
                    throw new ArgumentException($"{key} must be a non-empty string.", "carbonFootprint");
                return FSharpOption<string>.Some(text.Trim());
            }
            throw new ArgumentException($"{key} must be a string.", "carbonFootprint");
        }
        return null;
    }

    internal static FSharpOption<double> ReadCarbonFootprintNumber(JsonObject cfObj, string key, bool allowZero) {
        if (cfObj.ContainsKey(key) && cfObj[key] != null)
            return FSharpOption<double>.Some(readFiniteFloatFromNode("carbonFootprint." + key, cfObj[key], 0.0, allowZero));
        return null;
    }

    internal static FSharpOption<CarbonFootprintOptions> parseCarbonFootprintOptions(FSharpOption<JsonNode> cfNodeOpt) {
        // Covers both a key that was never given (None) and a key given as JSON null (Some null);
        // both mean no carbon footprint.
        if (cfNodeOpt == null || cfNodeOpt.Value == null)
            return null;
        if (cfNodeOpt.Value is JsonObject cfObj)
            return BuildCarbonFootprintOptions(cfObj, null);
        throw new ArgumentException("carbonFootprint must be a JSON object.", "carbonFootprint");
    }

    internal static DppGovernanceOptions parseGovernanceOptions(JsonObject optsClone) {
        // Keys are read in a fixed order, and accessPolicyMode is checked before allowedReadBpn is
        // read. An unsupported mode therefore throws while the later keys are still in optsClone.
        var manufacturerName = Operators.DefaultArg(popStringOpt(optsClone, "manufacturerName"), "ExampleMaker");
        var bpnManufacturer = popStringOpt(optsClone, "bpnManufacturer");
        var bpnFacility = popStringOpt(optsClone, "bpnFacility");
        var manufacturerPartId = popStringOpt(optsClone, "manufacturerPartId");
        var customerPartId = popStringOpt(optsClone, "customerPartId");
        var delegatedServiceProviderId = popStringOpt(optsClone, "delegatedServiceProviderId");

        // The mode is upper-cased before matching, so "public" is accepted and stored as "PUBLIC".
        // An empty value falls back to PUBLIC.
        var requestedMode = Operators.DefaultArg(popStringOpt(optsClone, "accessPolicyMode"), "PUBLIC").ToUpperInvariant();
        string accessPolicyMode;
        switch (requestedMode) {
            case "PUBLIC":
                accessPolicyMode = "PUBLIC";
                break;
            case "TIERED_DELEGATED":
                accessPolicyMode = "TIERED_DELEGATED";
                break;
            default:
                throw new ArgumentException(
                    $"Unsupported accessPolicyMode: {requestedMode} (expected PUBLIC or TIERED_DELEGATED)",
                    "accessPolicyMode");
        }

        var allowedReadOpt = popStringOpt(optsClone, "allowedReadBpn");
        // The list is split on commas and semicolons, trimmed, and duplicates are removed in
        // first-seen order. For example, "A; B,,A" becomes [A, B].
        var allowedReadBpns = allowedReadOpt == null
            ? FSharpList<string>.Empty
            : ListModule.OfSeq(
                allowedReadOpt.Value
                    .Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => s.Trim())
                    .Where(s => s != "")
                    .Distinct());

        // A non-empty read list switches PUBLIC to TIERED_DELEGATED, so the stored mode can differ
        // from the requested one. TIERED_DELEGATED with an empty list stays as it is.
        var effectiveMode = !allowedReadBpns.IsEmpty && accessPolicyMode == "PUBLIC"
            ? "TIERED_DELEGATED"
            : accessPolicyMode;

        var baseUrlOpt = popStringOpt(optsClone, "identificationLinkBaseUrl");
        string identificationLinkBaseUrl;
        if (baseUrlOpt == null) {
            identificationLinkBaseUrl = "https://id.example/api/id";
        } else {
            var url = baseUrlOpt.Value;
            if (!url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
                && !url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("identificationLinkBaseUrl must start with https:// or http://", "identificationLinkBaseUrl");
            // Every trailing slash is removed so the stored base URL never ends in '/'. Only the
            // scheme prefix is checked, case-insensitively.
            identificationLinkBaseUrl = url.TrimEnd('/');
        }

        var productTokenId = popIdentityOpt(optsClone, "productTokenId");
        var includeEquipmentShell = popBool(optsClone, "includeEquipmentShell", false);

        FSharpOption<JsonNode> carbonFootprintNode = null;
        // The raw node is taken out as it is, JSON null included, and is checked only inside
        // parseCarbonFootprintOptions. A non-object value therefore throws after all other keys
        // have been read.
        if (optsClone.ContainsKey("carbonFootprint")) {
            var node = optsClone["carbonFootprint"];
            optsClone.Remove("carbonFootprint");
            carbonFootprintNode = FSharpOption<JsonNode>.Some(node);
        }

        return new DppGovernanceOptions(
            manufacturerName, bpnManufacturer, bpnFacility, manufacturerPartId, customerPartId,
            delegatedServiceProviderId, effectiveMode, allowedReadBpns, identificationLinkBaseUrl,
            productTokenId, includeEquipmentShell, parseCarbonFootprintOptions(carbonFootprintNode));
    }

    internal static AasSubmodelDoc buildNameplateSubmodel(string npId, string projectName,
        DppGovernanceOptions gov, string assetUri, QualityDppCorrelation.TracedProductPassport p) {
        // The manufacturer part id takes precedence. Without it, the passport's Regime is used
        // both as the product type and in the description.
        var productType = Operators.DefaultArg(gov.ManufacturerPartIdOptValue, p.Regime);
        return new AasSubmodelDoc(
            npId,
            "Nameplate",
            FSharpOption<string>.Some("Digital Nameplate"),
            "https://admin-shell.io/idta/nameplate/3/0/Nameplate",
            $"IDTA 02006-3-0 Digital Nameplate for Product {p.TokenId} ({productType})",
            MapModule.Empty<string, string>(),
            ListModule.OfArray(new[] {
                AasElementNode.NewAasProp("URIOfTheProduct", FSharpOption<string>.Some("URI of the product"),
                    AasValueType.XsAnyUri, assetUri, false),
                AasElementNode.NewAasMlp("ManufacturerName", FSharpOption<string>.Some("Manufacturer name"),
                    ListModule.Singleton(Tuple.Create("en", gov.ManufacturerNameValue))),
                AasElementNode.NewAasMlp("ManufacturerProductDesignation", FSharpOption<string>.Some("Manufacturer product designation"),
                    ListModule.Singleton(Tuple.Create("en", $"{projectName} ({p.Regime})"))),
                AasElementNode.NewAasSmc("AddressInformation", FSharpOption<string>.Some("Address information"),
                    ListModule.OfArray(new[] {
                        AasElementNode.NewAasMlp("Department", FSharpOption<string>.Some("Department"),
                            ListModule.Singleton(Tuple.Create("en", "Quality & Production Engineering"))),
                        AasElementNode.NewAasMlp("NationalCode", FSharpOption<string>.Some("National code"),
                            ListModule.Singleton(Tuple.Create("en", "KR")))
                    })),
                AasElementNode.NewAasProp("ManufacturerProductType", FSharpOption<string>.Some("Manufacturer product type"),
                    AasValueType.XsString, productType, false),
                AasElementNode.NewAasProp("OrderCodeOfManufacturer", FSharpOption<string>.Some("Order code of manufacturer"),
                    AasValueType.XsString, p.LotId, false),
                AasElementNode.NewAasProp("SerialNumber", FSharpOption<string>.Some("Serial number"),
                    AasValueType.XsString, p.TokenId, false),
                AasElementNode.NewAasProp("YearOfConstruction", FSharpOption<string>.Some("Year of construction"),
                    AasValueType.XsString, "2026", false)
            }));
    }

    internal static AasSubmodelDoc buildDppMetadataSubmodel(string dppMetaId, string projectName,
        DppGovernanceOptions gov, string assetUri, QualityDppCorrelation.TracedProductPassport p) {
        // Tag 2 maps to Batch, tag 4 to Model, and every other JoinMode case to Item. The chosen
        // word also appears in the submodel description.
        var granularity = p.JoinMode.Tag switch {
            2 => "Batch",
            4 => "Model",
            _ => "Item"
        };
        // Without a manufacturer BPN, the economic operator falls back to the manufacturer name.
        // Without a facility BPN, the facility falls back to the project name.
        var economicOperatorId = Operators.DefaultArg(gov.BpnManufacturerOptValue, gov.ManufacturerNameValue);
        var facilityId = Operators.DefaultArg(gov.BpnFacilityOptValue, projectName);

        var specIds = new List<string> {
            "IDTA-02006-3-0",
            "IDTA-02099-1-0",
            "IDTA-02011-1-1",
            "IDTA-02031-2",
            "IDTA-02003-2-0"
        };
        // The carbon footprint specification id is listed only when carbon footprint options were
        // parsed, giving six ids instead of five.
        if (gov.CarbonFootprintOptValue != null)
            specIds.Add("IDTA-02023-1-0");
        // Each id is mapped through SpecificationRefFactory.Instance, keeping list order. The
        // results become the value of the contentSpecificationIds list element.
        var specRefs = ListModule.Map(SpecificationRefFactory.Instance, ListModule.OfSeq(specIds));

        return new AasSubmodelDoc(
            dppMetaId,
            "DppMetadata",
            FSharpOption<string>.Some("Digital Product Passport Metadata"),
            "https://admin-shell.io/idta/cds/dppMetadata/1",
            $"IDTA 02099-1-0 Digital Product Passport Metadata for {p.TokenId} ({granularity})",
            MapModule.Empty<string, string>(),
            ListModule.OfArray(new[] {
                wrapRaw(EquipmentLifecycleSubmodels.rawProp("digitalProductPassportId", FSharpOption<string>.Some("Digital Product Passport ID"),
                    "https://admin-shell.io/idta/cds/digitalProductPassportId/1", "xs:string", p.PassportId)),
                wrapRaw(EquipmentLifecycleSubmodels.rawProp("uniqueProductIdentifier", FSharpOption<string>.Some("Unique Product Identifier"),
                    "https://admin-shell.io/idta/cds/uniqueProductIdentifier/1", "xs:string", assetUri)),
                wrapRaw(EquipmentLifecycleSubmodels.rawProp("granularity", FSharpOption<string>.Some("DPP Granularity"),
                    "https://admin-shell.io/idta/cds/granularity/1", "xs:string", granularity)),
                wrapRaw(EquipmentLifecycleSubmodels.rawProp("dppSchemaVersion", FSharpOption<string>.Some("DPP Schema Version"),
                    "https://admin-shell.io/idta/cds/dppSchemaVersion/1", "xs:string", "1.0.2")),
                wrapRaw(EquipmentLifecycleSubmodels.rawProp("dppStatus", FSharpOption<string>.Some("DPP Status"),
                    "https://admin-shell.io/idta/cds/dppStatus/1", "xs:string", "Active")),
                wrapRaw(EquipmentLifecycleSubmodels.rawProp("lastUpdate", FSharpOption<string>.Some("Last Update"),
                    "https://admin-shell.io/idta/cds/lastUpdate/1", "xs:dateTime", "2026-11-10T00:00:00Z")),
                wrapRaw(EquipmentLifecycleSubmodels.rawProp("economicOperatorId", FSharpOption<string>.Some("Economic Operator ID"),
                    "https://admin-shell.io/idta/cds/economicOperatorId/1", "xs:string", economicOperatorId)),
                wrapRaw(EquipmentLifecycleSubmodels.rawProp("facilityId", FSharpOption<string>.Some("Facility ID"),
                    "https://admin-shell.io/idta/cds/facilityId/1", "xs:string", facilityId)),
                wrapRaw(EquipmentLifecycleSubmodels.rawSml("contentSpecificationIds", FSharpOption<string>.Some("Content Specification IDs"),
                    "https://admin-shell.io/idta/cds/contentSpecificationIds/1",
                    "https://admin-shell.io/idta/cds/contentSpecificationId/1",
                    "Property", FSharpOption<string>.Some("xs:string"), specRefs))
            }));
    }
}
