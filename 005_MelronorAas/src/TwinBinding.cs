/*
 * Produces the canonical text and SHA-256 fingerprint of a twin-binding JSON document, either from
 * caller-supplied JSON or from a default built out of an SDF document and a control-project IR.
 * canonicalizeOrDefault is the entry point: blank input goes to defaultFromIr, otherwise a 2 MiB
 * size cap is checked and ParseAndCanonicalize validates the root, the schema string and the
 * absence of keys matching a shared pattern. Both paths end in toCanonicalJsonString, which sorts
 * object keys ordinally and serializes with shared options, and then in computeSha256Text, which
 * hashes that text. Serializer options and the key pattern live in
 * AasRepositoryHelpers.AasSharedData, so changing them there changes canonical output and hashes
 * here.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Aas
{
    public static partial class TwinBinding
    {
        /// <summary>
        /// Options used for every canonical serialization; because they come from shared data, any
        /// change to them changes the canonical text and therefore every hash produced here.
        /// </summary>
        internal static System.Text.Json.JsonSerializerOptions jsonOpts => AasRepositoryHelpers.AasSharedData.TwinBindingJsonOptions;

        /// <summary>
        /// Reads and writes go straight through to the shared default options, so setting this
        /// replaces the shared value rather than a copy owned by this class.
        /// </summary>
        internal static System.Text.Json.JsonSerializerOptions ExtraJsonOptions
        {
            get => AasRepositoryHelpers.AasSharedData.DefaultJsonOptions;
            set => AasRepositoryHelpers.AasSharedData.DefaultJsonOptions = value;
        }

        /// <summary>
        /// Shared regex tested against each object key by FindProhibitedKey; one match within the
        /// depth limit rejects the whole document.
        /// </summary>
        internal static System.Text.RegularExpressions.Regex prohibitedKeyPattern => AasRepositoryHelpers.AasSharedData.SensitiveKeyPattern;

        public static string computeSha256Bytes(byte[] bytes)
        {
            var digest = SHA256.HashData(bytes);
            // Formats the digest as 'sha256:' followed by 64 lowercase hex characters, since
            // SHA-256 yields 32 bytes.
            return "sha256:" + Convert.ToHexString(digest).ToLowerInvariant();
        }

        public static string computeSha256Text(string text)
        {
            // Normalizing first makes the same document hash identically with Windows or Unix line
            // endings; only CRLF pairs become LF, so a lone CR is kept and still changes the hash.
            var normalized = text.Replace("\r\n", "\n");
            return computeSha256Bytes(Encoding.UTF8.GetBytes(normalized));
        }

        public static string toCanonicalJsonString(System.Text.Json.Nodes.JsonNode node)
        {
            // Sorting before serializing makes the output independent of key insertion order, so
            // equal documents yield equal text and equal hashes.
            var sorted = sortAndSanitizeNode(node, 0);
            // Line endings are normalized and one trailing newline appended, so an empty object
            // serializes as '{}' and is returned as '{}\n'.
            return sorted.ToJsonString(jsonOpts).Replace("\r\n", "\n") + "\n";
        }

        /// <summary>
        /// A copy of the node with every object's keys in ordinal order, down to the same 32-level
        /// cap as the prohibited-key scan; deeper parts are copied unchanged.
        /// </summary>
        internal static System.Text.Json.Nodes.JsonNode sortAndSanitizeNode(System.Text.Json.Nodes.JsonNode node, int d)
        {
            // A JSON null value arrives as a null node and stays null in the copy.
            if ((object)node == null)
            {
                return null;
            }
            // Depth is 0 at the root, so levels 0 to 32 are sorted; past that the subtree is
            // cloned as-is and keeps its original key order.
            if (d > 32)
            {
                return node.DeepClone();
            }
            if (node is System.Text.Json.Nodes.JsonObject objNode)
            {
                var sorted = new System.Text.Json.Nodes.JsonObject();
                // Ordinal comparison ignores culture, so 'B' sorts before 'a'.
                foreach (var kv in System.Linq.Enumerable.OrderBy(objNode, kv => kv.Key, StringComparer.Ordinal))
                {
                    // Children are rebuilt rather than moved, because a System.Text.Json node that
                    // already has a parent cannot be added to another one.
                    sorted[kv.Key] = sortAndSanitizeNode(kv.Value, d + 1);
                }
                return sorted;
            }
            if (node is System.Text.Json.Nodes.JsonArray arrNode)
            {
                var arr = new System.Text.Json.Nodes.JsonArray();
                foreach (var item in arrNode)
                {
                    // Array order is preserved; only objects inside the array get their keys
                    // sorted.
                    arr.Add(sortAndSanitizeNode(item, d + 1));
                }
                return arr;
            }
            // Leaf values are cloned for the same parenting reason.
            return node.DeepClone();
        }

        /// <summary>
        /// Walks the F# list cell by cell; the empty list is the cell whose tail is null, so the
        /// loop stops there. Comparison is ordinal and case-sensitive.
        /// </summary>
        internal static bool ListContainsValue<T>(string value, T e, FSharpList<string> xs1)
        {
            while (xs1.TailOrNull != null)
            {
                if (string.Equals(value, xs1.HeadOrDefault))
                {
                    return true;
                }
                xs1 = xs1.TailOrNull;
            }
            return false;
        }

        [CompilationArgumentCounts(new[] { 1, 1 })]
        public static string defaultFromIr(SdfDocument sdf, ControlProjectIr ir)
        {
            // Fixed header fields carried by every generated default; ParseAndCanonicalize accepts
            // this same schema value if such a document is fed back in.
            var root = new System.Text.Json.Nodes.JsonObject();
            root["schema"] = System.Text.Json.Nodes.JsonValue.Create("melronor-twin-binding/1");
            root["authoringRole"] = System.Text.Json.Nodes.JsonValue.Create("DECLARATIVE_3D_TWIN_BINDING_SSOT");
            root["coordinateProfile"] = System.Text.Json.Nodes.JsonValue.Create("lib3d-world/1");
            root["projectName"] = System.Text.Json.Nodes.JsonValue.Create(ir.ProjectName);
            root["projectUid"] = System.Text.Json.Nodes.JsonValue.Create(ir.ProjectUid);

            // Parent frame at the origin with the identity rotation, the quaternion with 1 in its
            // last slot.
            var parent = new System.Text.Json.Nodes.JsonObject();
            var posArr = new System.Text.Json.Nodes.JsonArray();
            posArr.Add(System.Text.Json.Nodes.JsonValue.Create(0.0));
            posArr.Add(System.Text.Json.Nodes.JsonValue.Create(0.0));
            posArr.Add(System.Text.Json.Nodes.JsonValue.Create(0.0));
            var quatArr = new System.Text.Json.Nodes.JsonArray();
            quatArr.Add(System.Text.Json.Nodes.JsonValue.Create(0.0));
            quatArr.Add(System.Text.Json.Nodes.JsonValue.Create(0.0));
            quatArr.Add(System.Text.Json.Nodes.JsonValue.Create(0.0));
            quatArr.Add(System.Text.Json.Nodes.JsonValue.Create(1.0));
            parent["position"] = posArr;
            parent["quaternion"] = quatArr;
            root["parent"] = parent;

            var systemsArr = new System.Text.Json.Nodes.JsonArray();
            var systemsFs = sdf.Project.Systems;
            // Systems are taken in SDF order; the loop keeps the current cell and its tail and
            // stops when the tail is null, i.e. at the empty list.
            var systemsTail = systemsFs.TailOrNull;
            while (systemsTail != null)
            {
                var s = systemsFs.HeadOrDefault;
                var sObj = new System.Text.Json.Nodes.JsonObject();
                sObj["systemName"] = System.Text.Json.Nodes.JsonValue.Create(s.Name);
                // Only 'ds2/v2' documents get uid, relative role and a kind taken from membership
                // in ir.ActiveSystems; any other language version derives kind and asset class
                // from the SDF system's own Kind.
                if (string.Equals(sdf.LanguageVersion, "ds2/v2"))
                {
                    var roleOption = MapModule.TryFind<string, RelativeSystemRole>(s.Name, ir.SystemRoles);
                    // A system with no entry in ir.SystemRoles is labelled 'UnusedSystem'.
                    string roleName = roleOption != null ? roleOption.Value.AsString : "UnusedSystem";
                    sObj["systemUid"] = System.Text.Json.Nodes.JsonValue.Create(s.Uid);
                    sObj["systemKind"] = System.Text.Json.Nodes.JsonValue.Create(ListContainsValue<string>(s.Name, s.Name, ir.ActiveSystems) ? "active" : "passive");
                    sObj["relativeRole"] = System.Text.Json.Nodes.JsonValue.Create(roleName);
                    sObj["assetClass"] = System.Text.Json.Nodes.JsonValue.Create("MelronorFractalSystem");
                }
                else
                {
                    sObj["systemKind"] = System.Text.Json.Nodes.JsonValue.Create(s.Kind.IsActiveSystem ? "active" : "passive");
                    sObj["assetClass"] = System.Text.Json.Nodes.JsonValue.Create(s.Kind.IsActiveSystem ? "ActiveSystemController" : "PassiveDeviceUnit");
                }
                systemsArr.Add(sObj);
                systemsFs = systemsTail;
                systemsTail = systemsFs.TailOrNull;
            }
            root["systems"] = systemsArr;

            var instancesArr = new System.Text.Json.Nodes.JsonArray();
            // One scene instance per IR work, in IR order; workIdx counts them from 0.
            var worksFs = ir.Works;
            int workIdx = 0;
            var workTail = worksFs.TailOrNull;
            while (workTail != null)
            {
                var w = worksFs.HeadOrDefault;
                int idx = workIdx;
                var wObj = new System.Text.Json.Nodes.JsonObject();
                wObj["instanceId"] = System.Text.Json.Nodes.JsonValue.Create(w.MintedIds.SceneNodeId);
                wObj["assetId"] = System.Text.Json.Nodes.JsonValue.Create(w.MintedIds.AssetId);
                wObj["workId"] = System.Text.Json.Nodes.JsonValue.Create(w.Id);
                wObj["workUid"] = System.Text.Json.Nodes.JsonValue.Create(w.Uid);
                wObj["system"] = System.Text.Json.Nodes.JsonValue.Create(w.SystemName);
                wObj["systemKind"] = System.Text.Json.Nodes.JsonValue.Create(w.SystemKind.IsActiveSystem ? "active" : "passive");
                wObj["assetTypeId"] = System.Text.Json.Nodes.JsonValue.Create(w.SystemKind.IsActiveSystem ? "lib3d.station.workcell" : "lib3d.unit.actuator");
                wObj["packageId"] = System.Text.Json.Nodes.JsonValue.Create("pkg:melronor-lib3d-core/1.0.0");
                wObj["hotPlugPoseSync"] = System.Text.Json.Nodes.JsonValue.Create("ENABLED_Q_COMMITTED_LATCH");
                var posW = new System.Text.Json.Nodes.JsonArray();
                // Instances are laid out along x, 1.5 units apart and rounded to 3 decimals: the
                // third work (index 2) gets position [3.0, 0, 0].
                posW.Add(System.Text.Json.Nodes.JsonValue.Create(Math.Round(idx * 1.5, 3)));
                posW.Add(System.Text.Json.Nodes.JsonValue.Create(0.0));
                posW.Add(System.Text.Json.Nodes.JsonValue.Create(0.0));
                var quatW = new System.Text.Json.Nodes.JsonArray();
                quatW.Add(System.Text.Json.Nodes.JsonValue.Create(0.0));
                quatW.Add(System.Text.Json.Nodes.JsonValue.Create(0.0));
                quatW.Add(System.Text.Json.Nodes.JsonValue.Create(0.0));
                quatW.Add(System.Text.Json.Nodes.JsonValue.Create(1.0));
                var scaleW = new System.Text.Json.Nodes.JsonArray();
                scaleW.Add(System.Text.Json.Nodes.JsonValue.Create(1.0));
                scaleW.Add(System.Text.Json.Nodes.JsonValue.Create(1.0));
                scaleW.Add(System.Text.Json.Nodes.JsonValue.Create(1.0));
                wObj["position"] = posW;
                wObj["quaternion"] = quatW;
                wObj["scale"] = scaleW;
                instancesArr.Add(wObj);
                workIdx = workIdx + 1;
                worksFs = workTail;
                workTail = worksFs.TailOrNull;
            }
            root["instances"] = instancesArr;

            // The default passes through the same canonicalization as supplied input, so its
            // output key order is ordinal, not the insertion order above.
            return toCanonicalJsonString(root);
        }

        /// <summary>
        /// Depth-first search returning the first matching key in document order, testing a key
        /// before descending into its value. Returns None (null) for nulls, scalars, clean subtrees
        /// and anything deeper than 32 levels, so keys below that depth are never tested.
        /// </summary>
        internal static FSharpOption<string> FindProhibitedKey(System.Text.Json.Nodes.JsonNode cur, int d)
        {
            if ((d > 32) || ((object)cur == null))
            {
                return null;
            }
            else if (cur is System.Text.Json.Nodes.JsonObject objNode)
            {
                foreach (var kv in objNode)
                {
                    if (prohibitedKeyPattern.IsMatch(kv.Key))
                    {
                        return FSharpOption<string>.Some(kv.Key);
                    }
                    var found = FindProhibitedKey(kv.Value, d + 1);
                    if (found != null)
                    {
                        return found;
                    }
                }
                return null;
            }
            else if (cur is System.Text.Json.Nodes.JsonArray arrNode)
            {
                foreach (var item in arrNode)
                {
                    var found = FindProhibitedKey(item, d + 1);
                    if (found != null)
                    {
                        return found;
                    }
                }
                return null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Yields 0 when the key is missing, holds JSON null or holds a non-array, so callers
        /// cannot tell an empty array from an absent one.
        /// </summary>
        internal static int ArrayLengthOf(System.Text.Json.Nodes.JsonObject objNode, string key)
        {
            if (objNode.ContainsKey(key) && ((((object)objNode[key]) != null) && (objNode[key] is System.Text.Json.Nodes.JsonArray)))
            {
                return objNode[key].AsArray().Count;
            }
            else
            {
                return 0;
            }
        }

        public static FSharpList<Tuple<string, string>> extractFractalPartMetadata(string canonTwinJson)
        {
            // Blank input, a non-object root and any exception during parsing or extraction all
            // return the empty list, so failures here are silent.
            if (string.IsNullOrWhiteSpace(canonTwinJson))
            {
                return FSharpList<Tuple<string, string>>.Empty;
            }
            else
            {
                try
                {
                    var root = System.Text.Json.Nodes.JsonNode.Parse(canonTwinJson);
                    if (root is System.Text.Json.Nodes.JsonObject rootObj)
                    {
                        // The parsed root object is handed to fdy with null as its second
                        // argument.
                        return fdy(rootObj, null);
                    }
                    else
                    {
                        return FSharpList<Tuple<string, string>>.Empty;
                    }
                }
                catch (Exception)
                {
                    return FSharpList<Tuple<string, string>>.Empty;
                }
            }
        }

        /// <summary>
        /// Returns Ok of (canonical text, its hash) or Error of (code, message); every error uses
        /// the E422 code except a prohibited key, which uses E403.
        /// </summary>
        internal static FSharpResult<Tuple<string, string>, Tuple<string, string>> ParseAndCanonicalize(string raw, Unit unitVar)
        {
            try
            {
                var root = System.Text.Json.Nodes.JsonNode.Parse(raw);
                if (root is System.Text.Json.Nodes.JsonObject rootObj)
                {
                    // A missing or null schema becomes the empty string and fails the check below;
                    // a non-string schema makes GetValue throw, which the catch reports as a parse
                    // failure.
                    string schemaStr = (rootObj.ContainsKey("schema") && (((object)rootObj["schema"]) != null)) ? rootObj["schema"].GetValue<string>() : "";
                    // Exact, case-sensitive match against the two accepted schema versions.
                    if (!(string.Equals(schemaStr, "melronor-twin-binding/1") || string.Equals(schemaStr, "melronor-twin-binding/1.1")))
                    {
                        return FSharpResult<Tuple<string, string>, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E422_INVALID_TWIN_BINDING", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("twin.binding.json schema must be 'melronor-twin-binding/1' or 'melronor-twin-binding/1.1', got '%s'.")).Invoke(schemaStr)));
                    }
                    else
                    {
                        // The scan runs on the parsed input before canonicalization, with the same
                        // 32-level limit used for sorting.
                        var prohibitedOpt = FindProhibitedKey(rootObj, 0);
                        if (prohibitedOpt is FSharpOption<string> p)
                        {
                            string foundKey = p.Value;
                            return FSharpResult<Tuple<string, string>, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E403_TWIN_BINDING_PROHIBITED_FIELD", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("twin.binding.json contains prohibited runtime/evidence/secret field '%s'.")).Invoke(foundKey)));
                        }
                        else
                        {
                            var canonicalText = toCanonicalJsonString(rootObj);
                            // The hash covers the canonical text, so inputs differing only in
                            // whitespace or key order give the same hash.
                            return FSharpResult<Tuple<string, string>, Tuple<string, string>>.NewOk(new Tuple<string, string>(canonicalText, computeSha256Text(canonicalText)));
                        }
                    }
                }
                else
                {
                    // Also reached for arrays, scalars and the literal null, whose parse result is
                    // a null node.
                    return FSharpResult<Tuple<string, string>, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E422_INVALID_TWIN_BINDING", "twin.binding.json root must be a JSON object."));
                }
            }
            catch (Exception ex)
            {
                // Malformed JSON, and exceptions thrown by the checks above, end up here with the
                // exception message embedded in the error.
                return FSharpResult<Tuple<string, string>, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E422_INVALID_TWIN_BINDING", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Failed to parse twin.binding.json: %s")).Invoke(ex.Message)));
            }
        }

        [CompilationArgumentCounts(new[] { 1, 1, 1 })]
        public static FSharpResult<Tuple<string, string>, Tuple<string, string>> canonicalizeOrDefault(FSharpOption<string> twinJsonOpt, SdfDocument sdf, ControlProjectIr ir)
        {
            // None or a blank string means no binding was supplied; the generated default skips
            // the size, schema and prohibited-key checks.
            if (twinJsonOpt == null || string.IsNullOrWhiteSpace(twinJsonOpt.Value))
            {
                string def = defaultFromIr(sdf, ir);
                return FSharpResult<Tuple<string, string>, Tuple<string, string>>.NewOk(new Tuple<string, string>(def, computeSha256Text(def)));
            }
            else
            {
                string raw = twinJsonOpt.Value;
                // Size is measured in UTF-8 bytes, not characters, so multi-byte text reaches the
                // limit sooner.
                int byteCount = Encoding.UTF8.GetByteCount(raw);
                // 2097152 is 2 × 1024 × 1024, the 2 MiB stated in the error, and exactly that many
                // bytes is still accepted; checking before parsing keeps oversized input from
                // being parsed at all.
                if (byteCount > 2097152)
                {
                    return FSharpResult<Tuple<string, string>, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E413_TWIN_BINDING_TOO_LARGE", "twin.binding.json must be at most 2 MiB of UTF-8 JSON."));
                }
                else
                {
                    return ParseAndCanonicalize(raw, null);
                }
            }
        }
    }
}
