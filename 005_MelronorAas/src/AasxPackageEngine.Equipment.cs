using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using JointSpec = System.Tuple<string, string, string, double, double, double, System.Text.Json.Nodes.JsonObject, System.Tuple<Microsoft.FSharp.Core.FSharpOption<System.Text.Json.Nodes.JsonObject>>>;

namespace Melronor.Aas
{
    /// <summary>
    /// The metadata steps of the 3D library equipment package: joint markers, the twin binding,
    /// the shell and nameplate data, and the thumbnail.
    /// </summary>
    public static partial class AasxPackageEngine
    {
        /// <summary>Control characters are not allowed in manufacturer text.</summary>
        [Serializable]
        internal sealed class CharFilters : FSharpFunc<char, bool>
        {
            internal static readonly CharFilters Instance = new CharFilters();

            public override bool Invoke(char c) => char.IsControl(c);
        }

        internal static List<Tuple<string, string, JsonObject>> bindingsOfMetadata(JsonObject meta)
        {
            var bindings = new List<Tuple<string, string, JsonObject>>();
            if (meta["bindings"] is JsonArray arr)
            {
                foreach (JsonObject bo in arr.OfType<JsonObject>())
                {
                    bindings.Add(Tuple.Create(GetJsonStringValue(bo, "targetJoint").Trim(), GetJsonStringValue(bo, "bindingMode").Trim(), bo));
                }
            }
            return bindings;
        }

        /// <summary>
        /// The joints the metadata declares ("joints", each with its "id"), as joint specs matched
        /// against the metadata's "bindings"; unreadable metadata gives none.
        /// </summary>
        internal static FSharpList<JointSpec> ParseMarkersFromMetadata(string metadataJson, Unit unitVar)
        {
            JsonObject meta;
            try
            {
                meta = JsonNode.Parse(metadataJson) as JsonObject;
            }
            catch (System.Text.Json.JsonException)
            {
                meta = null;
            }
            if (meta == null || meta["joints"] is not JsonArray joints)
            {
                return FSharpList<JointSpec>.Empty;
            }
            FSharpList<Tuple<string, string, JsonObject>> bindings = ListModule.OfSeq(bindingsOfMetadata(meta));
            var specs = new List<JointSpec>();
            foreach (JsonObject jo in joints.OfType<JsonObject>())
            {
                string jid = GetJsonStringValue(jo, "id").Trim();
                if (jid.Length == 0) continue;
                FSharpOption<JointSpec> spec = ParseJointSpec(bindings, jo, jid, null);
                if (spec != null) specs.Add(spec.Value);
            }
            return ListModule.OfSeq(specs);
        }

        /// <summary>
        /// The metadata's joints and bindings go into the twin binding; for a generated library
        /// source each joint also gets its Minimum/Maximum/Initial motion bindings.
        /// </summary>
        internal static void ApplyMetadataToTwinBinding(FSharpList<JointSpec> markers, bool generatedImplicitly, JsonObject twinObj, JsonObject meta, Unit unitVar)
        {
            if (meta["joints"] is JsonArray joints) twinObj["joints"] = joints.DeepClone();
            if (meta["bindings"] is JsonArray bindings) twinObj["bindings"] = bindings.DeepClone();
            if (!generatedImplicitly || markers.IsEmpty) return;
            var claimed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            FSharpFunc<string, string> claimJointId = FuncConvert.FromFunc<string, string>(id =>
            {
                string candidate = id;
                for (int n = 2; !claimed.Add(candidate); n++) candidate = id + "_" + n.ToString(System.Globalization.CultureInfo.InvariantCulture);
                return candidate;
            });
            var motionBindings = new JsonArray();
            int idx = 0;
            foreach (JointSpec spec in markers)
            {
                AddMotionBindings(motionBindings, claimJointId, idx, spec.Item1, spec.Item4, spec.Item5, spec.Item6, null);
                idx++;
            }
            twinObj["motionBindings"] = motionBindings;
        }

        /// <summary>Every shell of a library package describes an asset type named by the equipment id.</summary>
        internal static void ApplyEquipmentShellMetadata(string cleanId, JsonObject dataDoc, Unit unitVar)
        {
            foreach (JsonObject sh in dataDoc["assetAdministrationShells"].AsArray().OfType<JsonObject>())
            {
                if (sh["assetInformation"] is not JsonObject ai)
                {
                    ai = new JsonObject();
                    sh["assetInformation"] = ai;
                }
                ai["assetKind"] = "Type";
                ai["assetType"] = AasxSemantics.normalizeMelronorAssetType(cleanId);
            }
        }

        internal static void SetFirstLangText(JsonObject mlp, string text)
        {
            string lang = "en";
            if (mlp["value"] is JsonArray old && old.Count > 0 && old[0] is JsonObject first) lang = GetJsonStringValue(first, "language");
            mlp["value"] = new JsonArray(new JsonObject { ["language"] = string.IsNullOrEmpty(lang) ? "en" : lang, ["text"] = text });
        }

        /// <summary>
        /// The nameplate names the manufacturer (normalized, when the metadata gives one without
        /// control characters) and the product designation (the model, else the label).
        /// </summary>
        internal static void ApplyEquipmentSubmodelMetadata(string cleanId, string resolvedSysName, FSharpOption<string> mfrRawOpt, FSharpOption<string> mfrModelOpt, string labelOrId, string categoryOrDefault, JsonObject dataDoc, Unit unitVar)
        {
            foreach (JsonObject sm in dataDoc["submodels"].AsArray().OfType<JsonObject>())
            {
                if (!GetJsonStringValue(sm, "idShort").Equals("Nameplate", StringComparison.OrdinalIgnoreCase) || sm["submodelElements"] is not JsonArray elems) continue;
                FSharpOption<JsonObject> mfr = FindElementByIdShort(elems, "ManufacturerName");
                if (mfr != null && mfrRawOpt != null && !HasDisallowedCharacters(mfrRawOpt.Value))
                {
                    SetFirstLangText(mfr.Value, NormalizeManufacturer(mfrRawOpt.Value));
                }
                FSharpOption<JsonObject> designation = FindElementByIdShort(elems, "ManufacturerProductDesignation");
                if (designation != null)
                {
                    SetFirstLangText(designation.Value, mfrModelOpt != null ? mfrModelOpt.Value : labelOrId);
                }
            }
        }

        /// <summary>
        /// Stores the thumbnail as aasx/files/thumbnail.png and makes it every shell's default
        /// thumbnail; without one the package is rewritten unchanged.
        /// </summary>
        internal static FSharpResult<Tuple<byte[], string, string>, Tuple<string, string>> AttachEquipmentThumbnail(FSharpOption<byte[]> thumbnailBytesOpt, string v3Source, FSharpMap<string, byte[]> files, FSharpOption<JsonObject> dataOpt, Unit unitVar)
        {
            JsonObject dataDoc = dataOpt.Value;
            FSharpList<Tuple<string, byte[]>> extra = FSharpList<Tuple<string, byte[]>>.Empty;
            if (thumbnailBytesOpt != null)
            {
                const string path = "aasx/files/thumbnail.png";
                extra = FSharpList<Tuple<string, byte[]>>.Cons(Tuple.Create(path, thumbnailBytesOpt.Value), extra);
                foreach (JsonObject sh in (dataDoc["assetAdministrationShells"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                {
                    if (sh["assetInformation"] is not JsonObject ai)
                    {
                        ai = new JsonObject();
                        sh["assetInformation"] = ai;
                    }
                    ai["defaultThumbnail"] = new JsonObject { ["path"] = "/" + path, ["contentType"] = "image/png" };
                }
            }
            byte[] bytes = finalizeModifiedAasxWorkingFiles(files, dataDoc, extra);
            return FSharpResult<Tuple<byte[], string, string>, Tuple<string, string>>.NewOk(Tuple.Create(bytes, sha256Tag(bytes), v3Source));
        }
    }
}
