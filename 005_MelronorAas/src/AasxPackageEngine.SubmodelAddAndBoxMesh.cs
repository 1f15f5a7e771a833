/*
 * Adds a submodel JSON object to one shell of an AASX package given as zip bytes, and builds box
 * geometry and glTF JSON pieces. addSubmodelToSystemInAasx checks the submodel id, reads the zip
 * entries and parses the environment. FindShellAndAttachSubmodel then picks the first matching
 * shell, and AddSubmodelWithIdCheck works out the effective submodel id, rejects a conflict and
 * passes the shared environment, submodel array and chosen shell to ejm. Each failure these steps
 * check for comes back as an Error pair of code and message. BuildCombinedBoxMesh merges
 * BuildBoxMesh outputs into one mesh with 16-bit indices, while the other helpers build material
 * and node objects, pad a binary stream and match referenced submodels to a target key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class AasxPackageEngine
    {
        /// <summary>
        /// Expects matchValue to be Some, which FindShellAndAttachSubmodel ensures by returning
        /// early when no shell matches.
        /// </summary>
        internal static FSharpResult<byte[], Tuple<string, string>> AddSubmodelWithIdCheck(JsonObject submodelJson, FSharpList<Tuple<string, byte[]>> supplementaryFiles, string rawSmId, FSharpMap<string, byte[]> files, JsonObject jEnv, JsonArray shellsArr, JsonArray smsArr, FSharpOption<JsonObject> matchValue, Unit unitVar)
        {
            const string smPrefix = "urn:melronor:aas:sm:system:";
            const string smSuffix = ":Models3D";
            const string shellPrefix = "urn:melronor:aas:shell:system:";

            JsonObject shell = matchValue.Value;
            // A shell without an id yields an empty string, which never starts with shellPrefix,
            // so the raw id is then kept.
            string shellId = shell.ContainsKey("id") && shell["id"] != null ? shell["id"].GetValue<string>() : "";

            string effectiveSmId;
            // The length test rejects the case where prefix and suffix share the colon:
            // 'urn:melronor:aas:sm:system:Models3D' passes both string tests but has 35 characters
            // against 36, and without the test the Substring length would be negative.
            if (rawSmId.StartsWith(smPrefix, StringComparison.OrdinalIgnoreCase)
                && rawSmId.EndsWith(smSuffix, StringComparison.OrdinalIgnoreCase)
                && rawSmId.Length >= smPrefix.Length + smSuffix.Length)
            {
                // Example: "urn:melronor:aas:sm:system:PumpA:Models3D" gives systemPart "PumpA".
                string systemPart = rawSmId.Substring(smPrefix.Length, rawSmId.Length - smPrefix.Length - smSuffix.Length);
                // The system part counts as a key when it has no colon, or when it is exactly two
                // parts whose second equals computeStableSystemUid of the first passed twice,
                // compared ordinally; any other colon form keeps the raw id.
                bool isSystemKey;
                if (!systemPart.Contains(':'))
                {
                    isSystemKey = true;
                }
                else
                {
                    string[] parts = systemPart.Split(':');
                    isSystemKey = parts.Length == 2 && string.Equals(parts[1], AasType2Model.computeStableSystemUid(parts[0], parts[0]));
                }
                if (isSystemKey && shellId.StartsWith(shellPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    string shellSystemPart = shellId.Substring(shellPrefix.Length);
                    // Example: raw 'urn:melronor:aas:sm:system:PumpA:Models3D' with shell
                    // 'urn:melronor:aas:shell:system:PumpA:X' gives
                    // 'urn:melronor:aas:sm:system:PumpA:X:Models3D', while a shell part without a
                    // colon, such as 'PumpA', leaves the raw id. The rebuilt id takes the
                    // constants' casing, since the prefix tests ignore case.
                    effectiveSmId = shellSystemPart.Contains(':') ? smPrefix + shellSystemPart + smSuffix : rawSmId;
                }
                else
                {
                    effectiveSmId = rawSmId;
                }
            }
            else
            {
                effectiveSmId = rawSmId;
            }

            // The conflict test uses the effective id, so a rewritten id is what must be free; a
            // hit from ShellSubmodelMatcher on any shell entry returns before ejm is called.
            if (SeqModule.Exists<JsonNode>(new ShellSubmodelMatcher(shellId, effectiveSmId), shellsArr))
            {
                return FSharpResult<byte[], Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-REPO-E409_IDENTIFIABLE_ID_CONFLICT", "Submodel 식별자 '" + effectiveSmId + "'가 패키지 내 다른 System AAS에서 이미 사용 중입니다."));
            }
            // Both ids go on: rawSmId as trimmed by the public entry and effectiveSmId as resolved
            // above, with the env and submodels array the caller may have just created.
            return ejm(submodelJson, supplementaryFiles, rawSmId, files, jEnv, smsArr, shell, effectiveSmId, null);
        }

        internal static FSharpResult<byte[], Tuple<string, string>> FindShellAndAttachSubmodel(string targetSystemOrShellId, JsonObject submodelJson, FSharpList<Tuple<string, byte[]>> supplementaryFiles, string rawSmId, FSharpMap<string, byte[]> files, FSharpOption<JsonObject> matchValue, Unit unitVar)
        {
            JsonObject env = matchValue.Value;
            // A missing shell array becomes an empty array that is not stored in env, so the
            // search below finds nothing and the not-found error follows.
            JsonArray shells = env.ContainsKey("assetAdministrationShells") && env["assetAdministrationShells"] != null
                ? env["assetAdministrationShells"].AsArray()
                : new JsonArray();

            JsonArray submodels;
            if (env.ContainsKey("submodels") && env["submodels"] != null)
            {
                submodels = env["submodels"].AsArray();
            }
            else
            {
                // A missing submodels array is created and stored in env, so the array passed on
                // is the one env holds and additions to it land in the environment.
                submodels = new JsonArray();
                env["submodels"] = submodels;
            }

            FSharpOption<JsonObject> targetShell = null;
            // Null entries are skipped and the first matching shell wins, since later shells are
            // not tested once targetShell is set. The third argument tells
            // matchesTargetSystemOrShell whether the shell is first in the array.
            for (int index = 0; index < shells.Count; index++)
            {
                if (targetShell == null && shells[index] != null)
                {
                    JsonObject shell = shells[index].AsObject();
                    if (matchesTargetSystemOrShell(targetSystemOrShellId, shell, index == 0))
                    {
                        targetShell = FSharpOption<JsonObject>.Some(shell);
                    }
                }
            }

            // Null is the F# None here, so this is the no-match case.
            if (targetShell == null)
            {
                return FSharpResult<byte[], Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E404_SHELL_NOT_FOUND", "대상 System AAS('" + targetSystemOrShellId + "')를 패키지에서 찾을 수 없습니다."));
            }
            return AddSubmodelWithIdCheck(submodelJson, supplementaryFiles, rawSmId, files, env, shells, submodels, targetShell, null);
        }

        /// <summary>
        /// Checks run cheapest first, so an absent or blank submodel id is reported before the zip
        /// is read at all.
        /// </summary>
        public static FSharpResult<byte[], Tuple<string, string>> addSubmodelToSystemInAasx(byte[] baseAasxBytes, string targetSystemOrShellId, JsonObject submodelJson, FSharpList<Tuple<string, byte[]>> supplementaryFiles)
        {
            if (submodelJson == null)
            {
                return FSharpResult<byte[], Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E400_INVALID_SUBMODEL", "추가할 Submodel JSON 객체가 비어 있습니다."));
            }
            // The trimmed id is what later steps receive as rawSmId; ' urn:a ' becomes 'urn:a'.
            string smId = submodelJson.ContainsKey("id") && submodelJson["id"] != null
                ? submodelJson["id"].GetValue<string>().Trim()
                : "";
            if (string.IsNullOrWhiteSpace(smId))
            {
                return FSharpResult<byte[], Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E400_MISSING_SUBMODEL_ID", "추가할 Submodel의 전역 식별자(id)가 필요합니다."));
            }
            FSharpResult<FSharpMap<string, byte[]>, Tuple<string, string>> entriesResult = readBoundedZipEntries(baseAasxBytes);
            // Tag 0 is the Ok case of the F# Result, so any other tag means the entries could not
            // be read and that error pair is passed on unchanged.
            if (entriesResult.Tag != 0)
            {
                return FSharpResult<byte[], Tuple<string, string>>.NewError(entriesResult.ErrorValue);
            }
            FSharpMap<string, byte[]> files = entriesResult.ResultValue;
            FSharpOption<JsonObject> env = tryParsePrimaryEnvironmentJsonFromFiles(files);
            if (env == null)
            {
                return FSharpResult<byte[], Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E422_INVALID_AASX_PACKAGE", "AASX 패키지 내 IDTA Environment(data.json 또는 data.xml)를 읽을 수 없습니다."));
            }
            return FindShellAndAttachSubmodel(targetSystemOrShellId, submodelJson, supplementaryFiles, smId, files, env, null);
        }

        /// <summary>
        /// Builds one axis-aligned box of size sx by sy by sz centred on (cx, cy, cz) as
        /// flat-shaded geometry: every face has its own four corners and one normal, giving 24
        /// positions, 24 normals and 36 indices.
        /// </summary>
        internal static Tuple<Tuple<float, float, float>[], Tuple<float, float, float>[], ushort[]> BuildBoxMesh(float sx, float sy, float sz, float cx, float cy, float cz)
        {
            // Half extents; a box of size 2 by 4 by 6 has corners at plus or minus 1, 2 and 3
            // around the centre.
            float a = sx * 0.5f;
            float b = sy * 0.5f;
            float c = sz * 0.5f;
            // Each face pairs an outward unit normal with four corners ordered so that, for
            // positive sizes, corners 0, 1, 2 turn counterclockwise seen from outside, agreeing
            // with the normal; the triangle indices below rely on this order.
            Tuple<Tuple<float, float, float>, Tuple<float, float, float>[]>[] faces = new Tuple<Tuple<float, float, float>, Tuple<float, float, float>[]>[]
            {
                new Tuple<Tuple<float, float, float>, Tuple<float, float, float>[]>(new Tuple<float, float, float>(0.0f, 0.0f, 1.0f), new Tuple<float, float, float>[]{new Tuple<float, float, float>(-a, -b, c), new Tuple<float, float, float>(a, -b, c), new Tuple<float, float, float>(a, b, c), new Tuple<float, float, float>(-a, b, c)}),
                new Tuple<Tuple<float, float, float>, Tuple<float, float, float>[]>(new Tuple<float, float, float>(0.0f, 0.0f, -1.0f), new Tuple<float, float, float>[]{new Tuple<float, float, float>(a, -b, -c), new Tuple<float, float, float>(-a, -b, -c), new Tuple<float, float, float>(-a, b, -c), new Tuple<float, float, float>(a, b, -c)}),
                new Tuple<Tuple<float, float, float>, Tuple<float, float, float>[]>(new Tuple<float, float, float>(1.0f, 0.0f, 0.0f), new Tuple<float, float, float>[]{new Tuple<float, float, float>(a, -b, c), new Tuple<float, float, float>(a, -b, -c), new Tuple<float, float, float>(a, b, -c), new Tuple<float, float, float>(a, b, c)}),
                new Tuple<Tuple<float, float, float>, Tuple<float, float, float>[]>(new Tuple<float, float, float>(-1.0f, 0.0f, 0.0f), new Tuple<float, float, float>[]{new Tuple<float, float, float>(-a, -b, -c), new Tuple<float, float, float>(-a, -b, c), new Tuple<float, float, float>(-a, b, c), new Tuple<float, float, float>(-a, b, -c)}),
                new Tuple<Tuple<float, float, float>, Tuple<float, float, float>[]>(new Tuple<float, float, float>(0.0f, 1.0f, 0.0f), new Tuple<float, float, float>[]{new Tuple<float, float, float>(-a, b, c), new Tuple<float, float, float>(a, b, c), new Tuple<float, float, float>(a, b, -c), new Tuple<float, float, float>(-a, b, -c)}),
                new Tuple<Tuple<float, float, float>, Tuple<float, float, float>[]>(new Tuple<float, float, float>(0.0f, -1.0f, 0.0f), new Tuple<float, float, float>[]{new Tuple<float, float, float>(-a, -b, -c), new Tuple<float, float, float>(a, -b, -c), new Tuple<float, float, float>(a, -b, c), new Tuple<float, float, float>(-a, -b, c)})
            };
            List<Tuple<float, float, float>> positions = new List<Tuple<float, float, float>>();
            List<Tuple<float, float, float>> normals = new List<Tuple<float, float, float>>();
            List<ushort> indices = new List<ushort>();
            ushort baseIndex = 0;
            foreach (Tuple<Tuple<float, float, float>, Tuple<float, float, float>[]> face in faces)
            {
                Tuple<float, float, float> normal = face.Item1;
                foreach (Tuple<float, float, float> corner in face.Item2)
                {
                    // Corners are built around the origin and moved by the centre here.
                    positions.Add(new Tuple<float, float, float>(corner.Item1 + cx, corner.Item2 + cy, corner.Item3 + cz));
                    normals.Add(new Tuple<float, float, float>(normal.Item1, normal.Item2, normal.Item3));
                }
                // Each quad becomes triangles 0-1-2 and 0-2-3 of its own four vertices; the second
                // face, with baseIndex 4, yields 4,5,6,4,6,7.
                indices.Add((ushort)(baseIndex + 0));
                indices.Add((ushort)(baseIndex + 1));
                indices.Add((ushort)(baseIndex + 2));
                indices.Add((ushort)(baseIndex + 0));
                indices.Add((ushort)(baseIndex + 2));
                indices.Add((ushort)(baseIndex + 3));
                baseIndex = (ushort)(baseIndex + 4);
            }
            return new Tuple<Tuple<float, float, float>[], Tuple<float, float, float>[], ushort[]>(positions.ToArray(), normals.ToArray(), indices.ToArray());
        }

        /// <summary>
        /// Merges boxes given as (sx, sy, sz, cx, cy, cz) into one mesh; an empty list gives three
        /// empty arrays.
        /// </summary>
        internal static Tuple<Tuple<float, float, float>[], Tuple<float, float, float>[], ushort[]> BuildCombinedBoxMesh(FSharpList<Tuple<float, float, float, float, float, float>> boxes)
        {
            List<Tuple<float, float, float>> positions = new List<Tuple<float, float, float>>();
            List<Tuple<float, float, float>> normals = new List<Tuple<float, float, float>>();
            List<ushort> indices = new List<ushort>();
            ushort baseIndex = 0;
            foreach (Tuple<float, float, float, float, float, float> box in boxes)
            {
                Tuple<Tuple<float, float, float>[], Tuple<float, float, float>[], ushort[]> mesh = BuildBoxMesh(box.Item1, box.Item2, box.Item3, box.Item4, box.Item5, box.Item6);
                Tuple<float, float, float>[] boxPositions = mesh.Item1;
                positions.AddRange(boxPositions);
                normals.AddRange(mesh.Item2);
                foreach (ushort index in mesh.Item3)
                {
                    // Indices are shifted by the vertex count already present: the second box has
                    // baseIndex 24, so its indices 0 to 23 become 24 to 47.
                    indices.Add((ushort)(baseIndex + index));
                }
                // The total must fit 16-bit indices: 2730 boxes use 65520 vertices, and one more
                // box needs indices up to 65543, which a ushort cannot hold.
                baseIndex = (ushort)(baseIndex + (ushort)boxPositions.Length);
            }
            return new Tuple<Tuple<float, float, float>[], Tuple<float, float, float>[], ushort[]>(positions.ToArray(), normals.ToArray(), indices.ToArray());
        }

        /// <summary>
        /// Writes zero bytes until the stream position is a multiple of 4; position 10 gets two
        /// zeros and ends at 12, an aligned position gets none. bw must write into binMs, otherwise
        /// Position never moves and the loop does not end.
        /// </summary>
        internal static void PadStreamToFourBytes(MemoryStream binMs, BinaryWriter bw, Unit unitVar0)
        {
            while (binMs.Position % 4 != 0)
            {
                bw.Write((byte)0);
            }
        }

        /// <summary>
        /// Produces a glTF metallic-roughness material; alpha in baseColorFactor is fixed at 1.0
        /// and the other factors are written as given, without clamping.
        /// </summary>
        internal static JsonObject CreatePbrMaterialJson(string name, double r, double g, double b, double metal, double rough)
        {
            JsonArray baseColor = new JsonArray();
            baseColor.Add((JsonNode)JsonValue.Create(r));
            baseColor.Add((JsonNode)JsonValue.Create(g));
            baseColor.Add((JsonNode)JsonValue.Create(b));
            baseColor.Add((JsonNode)JsonValue.Create(1.0));
            JsonObject pbr = new JsonObject();
            pbr["baseColorFactor"] = baseColor;
            pbr["metallicFactor"] = JsonValue.Create(metal);
            pbr["roughnessFactor"] = JsonValue.Create(rough);
            JsonObject material = new JsonObject();
            material["name"] = JsonValue.Create(name);
            material["pbrMetallicRoughness"] = pbr;
            return material;
        }

        /// <summary>
        /// Only the optional parts supplied are written: mesh when meshOpt is Some, translation as
        /// an x, y, z array when transOpt is Some, and children as node indices when the list is
        /// non-empty; otherwise the key is left out.
        /// </summary>
        internal static JsonObject CreateGltfNodeJson(string name, FSharpOption<int> meshOpt, FSharpOption<Tuple<double, double, double>> transOpt, FSharpList<int> children)
        {
            JsonObject node = new JsonObject();
            node["name"] = JsonValue.Create(name);
            if (meshOpt != null)
            {
                node["mesh"] = JsonValue.Create(meshOpt.Value);
            }
            if (transOpt != null)
            {
                Tuple<double, double, double> translation = transOpt.Value;
                JsonArray translationArr = new JsonArray();
                translationArr.Add((JsonNode)JsonValue.Create(translation.Item1));
                translationArr.Add((JsonNode)JsonValue.Create(translation.Item2));
                translationArr.Add((JsonNode)JsonValue.Create(translation.Item3));
                node["translation"] = translationArr;
            }
            if (!children.IsEmpty)
            {
                JsonArray childrenArr = new JsonArray();
                foreach (int child in children)
                {
                    childrenArr.Add((JsonNode)JsonValue.Create(child));
                }
                node["children"] = childrenArr;
            }
            return node;
        }

        /// <summary>
        /// True as soon as xs1 holds an entry equal to targetSmKey under ordinal, case-sensitive
        /// comparison; an empty list gives false.
        /// </summary>
        internal static bool ContainsTargetKey<T>(string targetSmKey, T state, FSharpList<string> xs1)
        {
            foreach (string key in xs1)
            {
                if (string.Equals(targetSmKey, key))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same scan as ContainsTargetKey, here testing whether sid appears exactly, with case,
        /// among the shell's reference ids.
        /// </summary>
        internal static bool ContainsShellRefId<T>(string sid, T state, FSharpList<string> xs1)
        {
            foreach (string refId in xs1)
            {
                if (string.Equals(sid, refId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the submodel's id when the shell references it exactly and it answers
        /// targetSmKey, otherwise None.
        /// </summary>
        internal static FSharpOption<string> MatchSubmodelForTarget(string targetSmKey, FSharpList<string> shellRefIds, JsonNode smNode, Unit unitVar)
        {
            JsonObject sm = smNode.AsObject();
            // A missing id or idShort becomes an empty string; an empty id only passes the
            // reference test if shellRefIds holds an empty entry.
            string smId = sm.ContainsKey("id") && sm["id"] != null ? sm["id"].GetValue<string>() : "";
            string idShort = sm.ContainsKey("idShort") && sm["idShort"] != null ? sm["idShort"].GetValue<string>() : "";
            if (ContainsShellRefId<string>(smId, smId, shellRefIds))
            {
                bool matches;
                // The id is compared ignoring case, the idShort exactly; failing both, a key
                // ending in ':Models3D' accepts any referenced submodel whose idShort is
                // 'Models3D', whatever its id.
                if (smId.Equals(targetSmKey, StringComparison.OrdinalIgnoreCase) || idShort.Equals(targetSmKey, StringComparison.Ordinal))
                {
                    matches = true;
                }
                else if (targetSmKey.EndsWith(":Models3D", StringComparison.Ordinal))
                {
                    // Example: key 'urn:melronor:aas:sm:system:PumpA:Models3D' with a referenced
                    // submodel of idShort 'Models3D' and another id returns that submodel's own
                    // id.
                    matches = idShort.Equals("Models3D", StringComparison.Ordinal);
                }
                else
                {
                    matches = false;
                }
                if (matches)
                {
                    return FSharpOption<string>.Some(smId);
                }
            }
            return null;
        }
    }
}
