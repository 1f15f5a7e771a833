/*
 * Works out which JSON instance object in a parsed twin document belongs to a target system, and
 * resolves source reference strings to entries in per-system work coordinate maps.
 * ResolveRootInstance reads an instances, twinInstances or nodes array and hands it to
 * SelectInstanceFromArray. That method drops objects that IsAutoWorkLatchPackage flags, then
 * prefers a scoped match, then picks an unscoped candidate by position. Without such an array, the
 * root object itself is tested against the target system by its bound system name or its instance
 * id. In every method a null F# option means None.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Ir;

namespace Melronor.Aas
{
    public static partial class AasType2Model
    {
        /// <summary>
        /// Returns None unless the node holds a JSON array of at least four elements, otherwise the
        /// result of QuaternionToEulerDegrees; callers compare that result with (0,0,0) as a
        /// three-value rotation.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpOption<Tuple<double, double, double>> TryParseQuaternionNode(Microsoft.FSharp.Core.FSharpOption<JsonNode> nOpt)
        {
            if (nOpt?.Value is JsonArray quatArr && quatArr.Count >= 4)
            {
                return QuaternionToEulerDegrees(quatArr, null);
            }
            return null;
        }

        /// <summary>
        /// True only when all six checks pass: only default keys, a workcell or actuator asset
        /// type, unit scale, zero rotation, an on-grid position and an instance id known to
        /// ir.Works. A missing or unparsable scale or quaternion makes it false. unitVar is not
        /// read.
        /// </summary>
        internal static bool IsIdentityWorkcellInstance(ControlProjectIr ir, Microsoft.FSharp.Collections.FSharpSet<string> defaultAutoWorkKeys, JsonObject o, Microsoft.FSharp.Core.Unit unitVar)
        {
            // Key membership is tested against defaultAutoWorkKeys as given, so any extra key
            // fails the check; an object with no keys passes this step.
            bool hasCustomKeys = o.Any(kvp => !defaultAutoWorkKeys.Contains(kvp.Key));
            bool isWorkcell = false;
            
            var atOpt = tryGetStrCi(o, Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "assetTypeId" }));
            if (atOpt != null)
            {
                string atStr = atOpt.Value;
                if (string.Equals(atStr, "lib3d.station.workcell", StringComparison.Ordinal)
                    || string.Equals(atStr, "lib3d.unit.actuator", StringComparison.Ordinal))
                {
                    isWorkcell = true;
                }
            }

            var scaleOpt = tryParseVec3Floats(1.0, tryGetPropCi(o, Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "scale" })));
            bool isUnitScale = scaleOpt != null && etw(scaleOpt.Value.Item1, scaleOpt.Value.Item2, scaleOpt.Value.Item3, 1.0, 1.0, 1.0);

            var quatOpt = TryParseQuaternionNode(tryGetPropCi(o, Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "quaternion" })));
            bool isIdentityQuat = quatOpt != null && etw(quatOpt.Value.Item1, quatOpt.Value.Item2, quatOpt.Value.Item3, 0.0, 0.0, 0.0);

            var posOpt = tryGetPropCi(o, Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "position" }));
            bool isGridPos = false;
            // Needs at least three entries, all of which must parse as numbers; entries after the
            // third are ignored.
            if (posOpt?.Value is JsonArray posArr && posArr.Count >= 3)
            {
                var xOpt = tryGetFloatNode(posArr[0]);
                var yOpt = tryGetFloatNode(posArr[1]);
                var zOpt = tryGetFloatNode(posArr[2]);
                if (xOpt != null && yOpt != null && zOpt != null)
                {
                    double y = yOpt.Value;
                    double z = zOpt.Value;
                    double x = xOpt.Value;
                    // Position must lie on the non-negative X axis at a multiple of 1.5. For
                    // example, x = 3.0 gives gridIndex 2.0, which is on the grid. x = 2.0 gives
                    // 1.333, which is 0.333 from the nearest integer and fails the 1e-4 test.
                    if (Math.Abs(z) < 1e-6 && Math.Abs(y) < 1e-6 && x >= -1e-6)
                    {
                        double gridIndex = x / 1.50;
                        if (Math.Abs(gridIndex - Math.Round(gridIndex)) < 1e-4)
                        {
                            isGridPos = true;
                        }
                    }
                }
            }

            var instIdOpt = tryGetStrCi(o, Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "instanceId" }));
            // Instance id must equal an IrWork.Id exactly, case-sensitive.
            bool isIrInst = instIdOpt != null && Microsoft.FSharp.Collections.ListModule.Exists(Microsoft.FSharp.Core.FuncConvert.FromFunc<IrWork, bool>(w => string.Equals(w.Id, instIdOpt.Value, StringComparison.Ordinal)), ir.Works);

            return !hasCustomKeys && isWorkcell && isUnitScale && isIdentityQuat && isGridPos && isIrInst;
        }

        /// <summary>
        /// Both the sync mode and the package id must equal their literals exactly (ordinal) before
        /// the more costly identity check runs. SelectInstanceFromArray uses this to discard such
        /// objects as candidates.
        /// </summary>
        internal static bool IsAutoWorkLatchPackage(ControlProjectIr ir, Microsoft.FSharp.Collections.FSharpSet<string> defaultAutoWorkKeys, JsonObject o)
        {
            var syncOpt = tryGetStrCi(o, Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "hotPlugPoseSync" }));
            var packageIdOpt = tryGetStrCi(o, Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "packageId" }));
            
            if (syncOpt != null && string.Equals(syncOpt.Value, "ENABLED_Q_COMMITTED_LATCH", StringComparison.Ordinal)
                && packageIdOpt != null && string.Equals(packageIdOpt.Value, "pkg:melronor-lib3d-core/1.0.0", StringComparison.Ordinal))
            {
                return Melronor.Aas.AasType2Model.IsIdentityWorkcellInstance(ir, defaultAutoWorkKeys, o, null);
            }
            return false;
        }

        /// <summary>
        /// Reads the system reference from any of four aliases through tryGetStrCi and trims it. A
        /// blank or whitespace-only value counts as no binding and yields None.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpOption<string> GetBoundSystemName(JsonObject o)
        {
            var sysRef = tryGetStrCi(o, Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "boundSystem", "targetSystem", "system", "systemName" }));
            if (sysRef != null && !string.IsNullOrWhiteSpace(sysRef.Value))
            {
                return Microsoft.FSharp.Core.FSharpOption<string>.Some(sysRef.Value.Trim());
            }
            return null;
        }

        /// <summary>
        /// A bound system name takes precedence: if one exists but differs, instanceId/id is never
        /// consulted. Both comparisons ignore case and also accept a "Twin_" prefix. For example,
        /// target "Press" matches "press" and "TWIN_Press".
        /// </summary>
        internal static bool MatchesTargetSystem(string targetSys, JsonObject o)
        {
            var sysRefOpt = GetBoundSystemName(o);
            if (sysRefOpt != null)
            {
                string sysRef = sysRefOpt.Value;
                return string.Equals(sysRef, targetSys, StringComparison.OrdinalIgnoreCase) 
                    || string.Equals(sysRef, "Twin_" + targetSys, StringComparison.OrdinalIgnoreCase);
            }
            
            var instIdOpt = tryGetStrCi(o, Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "instanceId", "id" }));
            if (instIdOpt != null)
            {
                string instId = instIdOpt.Value;
                return string.Equals(instId, targetSys, StringComparison.OrdinalIgnoreCase) 
                    || string.Equals(instId, "Twin_" + targetSys, StringComparison.OrdinalIgnoreCase);
            }
            
            return false;
        }

        /// <summary>
        /// An instance is unassigned when it has no bound system and either has no id or its id
        /// matches no name in allSysNames, with or without the "Twin_" prefix. With an empty
        /// allSysNames, every unbound instance is unassigned.
        /// </summary>
        internal static bool IsUnassignedInstance(Microsoft.FSharp.Collections.FSharpList<string> allSysNames, JsonObject o)
        {
            if (GetBoundSystemName(o) != null)
            {
                return false;
            }
            var instIdOpt = tryGetStrCi(o, Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "instanceId", "id" }));
            if (instIdOpt == null)
            {
                return true;
            }
            string instId = instIdOpt.Value;
            return !Microsoft.FSharp.Collections.ListModule.Exists(Microsoft.FSharp.Core.FuncConvert.FromFunc<string, bool>(s => string.Equals(instId, s, StringComparison.OrdinalIgnoreCase) || string.Equals(instId, "Twin_" + s, StringComparison.OrdinalIgnoreCase)), allSysNames);
        }

        /// <summary>
        /// A key's presence alone counts, whatever its value, and ContainsKey uses the object's own
        /// key comparer rather than the lookup helpers. Failing that, only a parent object whose
        /// position, scale or rotation differs from identity counts as placement.
        /// </summary>
        internal static bool HasPlacement(JsonObject root)
        {
            var transFields = new[]
            {
                "mountTransform", "transform", "placement", 
                "translationMm", "positionMm", "translation", "position", 
                "rotationDeg", "eulerDeg", "rotation", "euler", "quaternion", "orientation", "rotationY", 
                "scale", "scaleVec", "assetTypeId", "modelType", "modelKind", "libraryAssetId", "catalogId", 
                "joints", "motionBindings", "bindings", "portFrames", "ports", "frames", "bounds", "boundingBox", "aabb", 
                "models3dSubmodelId", "models3dId", "models3DRef"
            };
            
            if (Microsoft.FSharp.Collections.ListModule.Exists(Microsoft.FSharp.Core.FuncConvert.FromFunc<string, bool>(f => root.ContainsKey(f)), Microsoft.FSharp.Collections.ListModule.OfArray(transFields)))
            {
                return true;
            }

            var parentOpt = tryGetPropCi(root, Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "parent" }));
            if (parentOpt?.Value is JsonObject parentObj)
            {
                var posField = tryParseVec3Floats(1.0, tryGetPropCi(parentObj, Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "translationMm", "positionMm", "translation", "position" })));
                var scaleField = tryParseVec3Floats(1.0, tryGetPropCi(parentObj, Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "scale", "scaleVec" })));
                
                var eulOpt = tryParseVec3Floats(1.0, tryGetPropCi(parentObj, Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "rotationDeg", "eulerDeg", "rotation", "euler" })));
                // Euler fields win: the quaternion or orientation field is read only when no Euler
                // field parses.
                var quatOpt = eulOpt ?? TryParseQuaternionNode(tryGetPropCi(parentObj, Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "quaternion", "orientation" })));
                
                // Each check returns as soon as a non-identity value is seen. Fields that are
                // absent or fail to parse are skipped, so a parent with only identity or
                // unreadable values gives false.
                if (posField != null && !etw(posField.Value.Item1, posField.Value.Item2, posField.Value.Item3, 0.0, 0.0, 0.0))
                {
                    return true;
                }
                if (scaleField != null && !etw(scaleField.Value.Item1, scaleField.Value.Item2, scaleField.Value.Item3, 1.0, 1.0, 1.0))
                {
                    return true;
                }
                if (quatOpt != null && !etw(quatOpt.Value.Item1, quatOpt.Value.Item2, quatOpt.Value.Item3, 0.0, 0.0, 0.0))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Chooses one object from arr for targetSys, falling back to root only when no usable
        /// candidate remains. unitVar is not read.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpOption<JsonObject> SelectInstanceFromArray(Microsoft.FSharp.Collections.FSharpList<string> allSysNames, ControlProjectIr ir, Microsoft.FSharp.Collections.FSharpSet<string> defaultAutoWorkKeys, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<JsonObject, bool>> matchesSystemScope, Microsoft.FSharp.Core.FSharpFunc<JsonObject, bool> isUnscopedObj, string targetSys, JsonObject root, JsonArray arr, Microsoft.FSharp.Core.Unit unitVar)
        {
            var candidates = Microsoft.FSharp.Collections.SeqModule.ToList(Microsoft.FSharp.Collections.SeqModule.Choose(Microsoft.FSharp.Core.FuncConvert.FromFunc<JsonNode, Microsoft.FSharp.Core.FSharpOption<JsonObject>>(c => c is JsonObject o1 && !IsAutoWorkLatchPackage(ir, defaultAutoWorkKeys, o1) ? Microsoft.FSharp.Core.FSharpOption<JsonObject>.Some(o1) : null), arr));
            // An empty F# list has a null TailOrNull. Unlike ResolveRootInstance's own root check,
            // this fallback also demands that root carries placement data.
            if (candidates.TailOrNull == null)
            {
                if (HasPlacement(root) && (MatchesTargetSystem(targetSys, root) || IsUnassignedInstance(allSysNames, root)))
                {
                    return Microsoft.FSharp.Core.FSharpOption<JsonObject>.Some(root);
                }
                return null;
            }

            // The first candidate in array order that matchesSystemScope accepts for targetSys
            // wins.
            var scopedMatch = Microsoft.FSharp.Collections.ListModule.TryFind(matchesSystemScope.Invoke(targetSys), candidates);
            if (scopedMatch != null)
            {
                return Microsoft.FSharp.Core.FSharpOption<JsonObject>.Some(scopedMatch.Value);
            }

            var unscopedMatches = Microsoft.FSharp.Collections.ListModule.Filter(isUnscopedObj, candidates);
            if (unscopedMatches.TailOrNull == null)
            {
                return null;
            }
            // With zero or one system name there is nothing to pair by position, so the first
            // unscoped candidate is taken.
            if (allSysNames.Length <= 1)
            {
                return Microsoft.FSharp.Core.FSharpOption<JsonObject>.Some(unscopedMatches.Head);
            }

            // Unscoped candidates are paired with system names by index. For example, with
            // allSysNames [A, B, C], target B and unscoped [u0, u1], index 1 selects u1. Target C
            // gives index 2, which is not below 2, so the result is None; a target not in the list
            // also gives None.
            var sysIdxOpt = Microsoft.FSharp.Collections.ListModule.TryFindIndex(Microsoft.FSharp.Core.FuncConvert.FromFunc<string, bool>(s => string.Equals(s, targetSys, StringComparison.OrdinalIgnoreCase)), allSysNames);
            if (sysIdxOpt != null && sysIdxOpt.Value < unscopedMatches.Length)
            {
                return Microsoft.FSharp.Core.FSharpOption<JsonObject>.Some(unscopedMatches[sysIdxOpt.Value]);
            }

            return null;
        }

        /// <summary>
        /// Entry point: returns None for a missing root. An instances array that is present but
        /// empty falls through to the root checks below.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpOption<JsonObject> ResolveRootInstance(Microsoft.FSharp.Collections.FSharpList<string> allSysNames, ControlProjectIr ir, Microsoft.FSharp.Core.FSharpOption<JsonObject> parsedRootOpt, Microsoft.FSharp.Collections.FSharpSet<string> defaultAutoWorkKeys, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<JsonObject, bool>> matchesSystemScope, Microsoft.FSharp.Core.FSharpFunc<JsonObject, bool> isUnscopedObj, string targetSys)
        {
            if (parsedRootOpt == null)
            {
                return null;
            }
            var root = parsedRootOpt.Value;
            
            var instsNodeOpt = tryGetPropCi(root, Microsoft.FSharp.Collections.ListModule.OfArray(new[] { "instances", "twinInstances", "nodes" }));
            if (instsNodeOpt?.Value is JsonArray arr && arr.Count > 0)
            {
                return SelectInstanceFromArray(allSysNames, ir, defaultAutoWorkKeys, matchesSystemScope, isUnscopedObj, targetSys, root, arr, null);
            }

            // The root is chosen when it matches the target, or when it is unassigned and either
            // there is at most one system or the target is the first system name. For example,
            // with [A, B] an unassigned root resolves only for A.
            if (MatchesTargetSystem(targetSys, root) || (IsUnassignedInstance(allSysNames, root) && (allSysNames.Length <= 1 || Microsoft.FSharp.Collections.ListModule.TryHead(allSysNames) is Microsoft.FSharp.Core.FSharpOption<string> headOpt && string.Equals(headOpt.Value, targetSys, StringComparison.OrdinalIgnoreCase))))
            {
                return Microsoft.FSharp.Core.FSharpOption<JsonObject>.Some(root);
            }

            return null;
        }

        /// <summary>
        /// Returns the matching system index together with the three values stored in its
        /// workCoordsByRef2. A null or blank reference gives None.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpOption<Tuple<Melronor.Aas.AasType2Model.SystemSeqRefIndex, int, int, bool>> ResolveSourceReference(Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Aas.AasType2Model.SystemSeqRefIndex> refIndexBySysName, Microsoft.FSharp.Core.FSharpOption<Melronor.Aas.AasType2Model.SystemSeqRefIndex> hostIdxOpt, string srcRef)
        {
            string trmSrc = srcRef == null ? "" : srcRef.Trim();
            if (string.IsNullOrWhiteSpace(trmSrc))
            {
                return null;
            }

            // The host system's own map is tried first, keyed by the full trimmed reference.
            if (hostIdxOpt != null)
            {
                var ii = hostIdxOpt.Value;
                var localIdxOpt = Microsoft.FSharp.Collections.MapModule.TryFind(trmSrc, ii.workCoordsByRef2);
                if (localIdxOpt != null)
                {
                    var li = localIdxOpt.Value;
                    return Microsoft.FSharp.Core.FSharpOption<Tuple<Melronor.Aas.AasType2Model.SystemSeqRefIndex, int, int, bool>>.Some(Tuple.Create(ii, li.Item1, li.Item2, li.Item3));
                }
            }

            // Otherwise the reference is split at its first dot into system and work parts.
            // "Cell1.Pick.A" gives "Cell1" and "Pick.A", while a leading dot (index 0) means no
            // split.
            int dotIdx = trmSrc.IndexOf('.');
            if (dotIdx > 0)
            {
                string refSys = trmSrc.Substring(0, dotIdx);
                string refWork = trmSrc.Substring(dotIdx + 1);
                var sysIdxOpt = Microsoft.FSharp.Collections.MapModule.TryFind(refSys, refIndexBySysName);
                if (sysIdxOpt != null)
                {
                    var si = sysIdxOpt.Value;
                    var mOpt1 = Microsoft.FSharp.Collections.MapModule.TryFind(trmSrc, si.workCoordsByRef2);
                    var mOpt2 = Microsoft.FSharp.Collections.MapModule.TryFind(refWork, si.workCoordsByRef2);
                    // The full reference is preferred over the part after the dot when both keys
                    // exist in that system's map.
                    var mFinalOpt = mOpt1 ?? mOpt2;
                    if (mFinalOpt != null)
                    {
                        var mFinal = mFinalOpt.Value;
                        return Microsoft.FSharp.Core.FSharpOption<Tuple<Melronor.Aas.AasType2Model.SystemSeqRefIndex, int, int, bool>>.Some(Tuple.Create(si, mFinal.Item1, mFinal.Item2, mFinal.Item3));
                    }
                }
            }

            return null;
        }
    }
}
