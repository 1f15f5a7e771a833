/*
 * Builds the digital-twin instance element for one target system. It reads an optional JSON root
 * object resolved for that system and pulls identity, asset type, placement, bounds, port frames,
 * joints and motion bindings from it, filling each missing piece with a default. Most values are
 * looked up under several alternative key names. Placement values are also searched across the
 * mount-transform, root and parent objects in a fixed order of preference. Joints are built before
 * bindings because every binding builder receives the joint list and an index from joint idShort
 * to list position. The result is one collection holding the instance id, optional bound-system
 * and 3D-model references, the asset type id and five spatial sub-elements.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Vec3 = System.Tuple<double, double, double>;
using Aabb = System.Tuple<double, double, double, double, double, double>;

namespace Melronor.Aas;

public static partial class AasType2Model
{
    /// <summary>
    /// A collection element is returned even when no root object is found; every field then comes
    /// from targetSys, the works list and fixed defaults. refIndexBySysName is used here for the
    /// sequence index lookup and is also forwarded to the binding builders, as are instIdx and
    /// ownerArtifactsSmId.
    /// </summary>
    internal static AasElementNode BuildTwinInstance(FSharpMap<string, string> sysShellIdBySysName, FSharpMap<string, SystemSeqRefIndex> refIndexBySysName, FSharpList<string> allSysNames, ControlProjectIr ir, string ownerArtifactsSmId, FSharpOption<JsonObject> parsedRootOpt, FSharpSet<string> defaultAutoWorkKeys, FSharpFunc<string, FSharpFunc<JsonObject, bool>> matchesSystemScope, FSharpFunc<JsonObject, bool> isUnscopedObj, int instIdx, string targetSys, FSharpList<IrWork> works)
    {
        // Yields None (null in C#) when the owner is absent or when the property found is not a
        // JSON object, so a scalar or array stored under these keys is ignored.
        static FSharpOption<JsonObject> ChildObject(FSharpOption<JsonObject> owner, FSharpList<string> names)
        {
            if (owner == null)
            {
                return null;
            }
            FSharpOption<JsonNode> node = tryGetPropCi(owner.Value, names);
            return node != null && node.Value is JsonObject child ? FSharpOption<JsonObject>.Some(child) : null;
        }

        // Null stands for a missing property, a non-array value or an empty array, so callers
        // treat an empty list as if the key were absent and fall through to their defaults.
        static JsonArray NonEmptyArrayOf(JsonObject owner, FSharpList<string> names)
        {
            FSharpOption<JsonNode> node = tryGetPropCi(owner, names);
            return node != null && node.Value is JsonArray array && array.Count > 0 ? array : null;
        }

        // These small helpers share one rule: an absent owner gives None without any lookup, so
        // callers can pass the result of ChildObject straight in.
        static FSharpOption<string> StrOf(FSharpOption<JsonObject> owner, FSharpList<string> names) =>
            owner == null ? null : tryGetStrCi(owner.Value, names);

        static FSharpOption<Vec3> Vec3Of(FSharpOption<JsonObject> owner, FSharpList<string> names) =>
            owner == null ? null : tryParseVec3Floats(1.0, tryGetPropCi(owner.Value, names));

        // Quaternion candidates come back as three components, the same shape as Euler candidates,
        // so both can compete in the single rotation pick below.
        static FSharpOption<Vec3> QuaternionOf(FSharpOption<JsonObject> owner, FSharpList<string> names) =>
            owner == null ? null : TryParseQuaternionNode(tryGetPropCi(owner.Value, names));

        static FSharpOption<Aabb> AabbOf(FSharpOption<JsonObject> owner, FSharpList<string> names) =>
            owner == null ? null : tryParseAabbFloats(tryGetPropCi(owner.Value, names));

        // Every later read goes through root, mountObj or parentObj; when root is None all three
        // are None and the whole element is built from defaults.
        FSharpOption<JsonObject> root = ResolveRootInstance(allSysNames, ir, parsedRootOpt, defaultAutoWorkKeys, matchesSystemScope, isUnscopedObj, targetSys);
        // mountObj is consulted before root and parentObj after it in each placement pick below.
        FSharpOption<JsonObject> mountObj = ChildObject(root, ListModule.OfArray(new string[3] { "mountTransform", "transform", "placement" }));
        FSharpOption<JsonObject> parentObj = ChildObject(root, ListModule.OfArray(new string[1] { "parent" }));

        bool isHotPlugLatch = false;
        if (root != null)
        {
            FSharpOption<string> poseSync = tryGetStrCi(root.Value, ListModule.OfArray(new string[1] { "hotPlugPoseSync" }));
            FSharpOption<string> packageId = tryGetStrCi(root.Value, ListModule.OfArray(new string[1] { "packageId" }));
            // Latch mode needs both an exact, case-sensitive pose-sync value and an exact package
            // id; any other value of either leaves it off.
            isHotPlugLatch = poseSync != null && string.Equals(poseSync.Value, "ENABLED_Q_COMMITTED_LATCH") && packageId != null && string.Equals(packageId.Value, "pkg:melronor-lib3d-core/1.0.0");
        }

        FSharpOption<string> instanceIdOpt = StrOf(root, ListModule.OfArray(new string[2] { "instanceId", "id" }));
        // Under latch mode, an instance id that SceneNodeIdMatcher matches in any work of the
        // whole IR (ir.Works, not only works) is discarded, so the scoped Twin_ fallback is used
        // instead.
        if (instanceIdOpt != null && isHotPlugLatch && ListModule.Exists<IrWork>(new SceneNodeIdMatcher(instanceIdOpt.Value), ir.Works))
        {
            instanceIdOpt = null;
        }
        // The fallback is computed even when an instance id exists.
        string twinFallbackId = makeScopedIdShort("Twin", "Twin_" + targetSys);
        string instanceId = instanceIdOpt != null ? instanceIdOpt.Value : twinFallbackId;

        FSharpOption<string> boundSysOpt = StrOf(root, ListModule.OfArray(new string[4] { "boundSystem", "targetSystem", "system", "systemName" }));
        // The bound system defaults to targetSys; it selects the shell reference below and is the
        // second choice for the sequence reference index.
        string boundSysName = boundSysOpt != null ? boundSysOpt.Value : targetSys;

        FSharpOption<string> assetTypeSource = null;
        if (root != null)
        {
            FSharpOption<string> modelKind = tryGetStrCi(root.Value, ListModule.OfArray(new string[4] { "modelType", "modelKind", "libraryAssetId", "catalogId" }));
            FSharpOption<string> assetTypeOpt = tryGetStrCi(root.Value, ListModule.OfArray(new string[2] { "assetTypeId", "assetId" }));
            // For the two listed asset types under latch mode, model kind wins over the asset id;
            // otherwise the asset id wins. Example: latch on, assetTypeId lib3d.unit.actuator and
            // modelType X gives X; latch off gives lib3d.unit.actuator.
            bool preferModelKind = isHotPlugLatch && assetTypeOpt != null && (assetTypeOpt.Value == "lib3d.station.workcell" || assetTypeOpt.Value == "lib3d.unit.actuator");
            assetTypeSource = preferModelKind ? (modelKind ?? assetTypeOpt) : (assetTypeOpt ?? modelKind);
        }
        string assetFallback = "melronor.lib3d." + makeScopedIdShort("Asset", targetSys);
        string rawAssetType = assetTypeSource != null ? assetTypeSource.Value : assetFallback;
        string text = rawAssetType.Trim();
        string assetTypeId;
        // A value is kept verbatim only if it starts with urn: in any case or contains :// and
        // consists solely of printable ASCII without spaces; a URN containing a space falls
        // through to the last branch and gets prefixed again.
        if ((text.StartsWith("urn:", StringComparison.OrdinalIgnoreCase) || text.Contains("://", StringComparison.Ordinal)) && Regex.IsMatch(text, "^[\\x21-\\x7E]+$"))
        {
            assetTypeId = text;
        }
        else if (text.StartsWith("melronor.lib3d.", StringComparison.OrdinalIgnoreCase))
        {
            // The generated fallback always starts with this prefix, so a missing asset type lands
            // here with the scoped Asset idShort as the tail input.
            assetTypeId = "urn:melronor:aas:asset-type:lib3d:" + makeAssetTypeTail("Asset", text.Substring("melronor.lib3d.".Length));
        }
        else if (text.StartsWith("lib3d.", StringComparison.OrdinalIgnoreCase))
        {
            // Example: lib3d.station.workcell loses its six-character prefix and only
            // station.workcell reaches makeAssetTypeTail.
            assetTypeId = "urn:melronor:aas:asset-type:lib3d:" + makeAssetTypeTail("Asset", text.Substring("lib3d.".Length));
        }
        else
        {
            // Any other text, such as a bare catalog name, is passed whole as the tail input.
            assetTypeId = "urn:melronor:aas:asset-type:lib3d:" + makeAssetTypeTail("Asset", text);
        }

        // Read here but only turned into a reference near the end, where a blank value is skipped.
        FSharpOption<string> models3dRefOpt = StrOf(root, ListModule.OfArray(new string[3] { "models3dSubmodelId", "models3dId", "models3DRef" }));

        FSharpList<string> translationKeys = ListModule.OfArray(new string[4] { "translationMm", "positionMm", "translation", "position" });
        // TryPick returns the first candidate the selector maps to Some, giving the order mount,
        // root, parent; when none qualifies, translation is the origin.
        FSharpOption<Vec3> translationPick = ListModule.TryPick<FSharpOption<Vec3>, Vec3>(Vec3CandidateSelector.Instance, ListModule.OfArray(new FSharpOption<Vec3>[3]
        {
            Vec3Of(mountObj, translationKeys),
            Vec3Of(root, translationKeys),
            Vec3Of(parentObj, translationKeys)
        }));
        Vec3 translation = translationPick != null ? translationPick.Value : new Vec3(0.0, 0.0, 0.0);

        FSharpList<string> rotationKeys = ListModule.OfArray(new string[4] { "rotationDeg", "eulerDeg", "rotation", "euler" });
        FSharpList<string> quaternionKeys = ListModule.OfArray(new string[2] { "quaternion", "orientation" });
        FSharpOption<Vec3> rotationMount = Vec3Of(mountObj, rotationKeys);
        FSharpOption<Vec3> rotationRoot = Vec3Of(root, rotationKeys);
        FSharpOption<Vec3> rotationParent = Vec3Of(parentObj, rotationKeys);
        FSharpOption<Vec3> quaternionMount = QuaternionOf(mountObj, quaternionKeys);
        FSharpOption<Vec3> quaternionRoot = QuaternionOf(root, quaternionKeys);
        FSharpOption<Vec3> quaternionParent = QuaternionOf(parentObj, quaternionKeys);
        FSharpOption<Vec3> yawOnly = null;
        if (root != null)
        {
            FSharpOption<double> yaw = tryGetFloatCi(root.Value, ListModule.OfArray(new string[2] { "rotationY", "yawDeg" }));
            if (yaw != null)
            {
                yawOnly = FSharpOption<Vec3>.Some(new Vec3(0.0, yaw.Value, 0.0));
            }
        }
        // Preference order is Euler angles on mount, root and parent, then quaternions in the same
        // object order, then a bare yaw. Example: a root with only yawDeg 90 yields (0, 90, 0),
        // but any rotation or quaternion key on any of the three objects overrides it.
        FSharpOption<Vec3> rotationPick = ListModule.TryPick<FSharpOption<Vec3>, Vec3>(Vec3CandidateSelector.Instance, ListModule.OfArray(new FSharpOption<Vec3>[7] { rotationMount, rotationRoot, rotationParent, quaternionMount, quaternionRoot, quaternionParent, yawOnly }));
        Vec3 rotation = rotationPick != null ? rotationPick.Value : new Vec3(0.0, 0.0, 0.0);

        FSharpList<string> scaleKeys = ListModule.OfArray(new string[2] { "scale", "scaleVec" });
        FSharpOption<Vec3> scalePick = ListModule.TryPick<FSharpOption<Vec3>, Vec3>(Vec3CandidateSelector.Instance, ListModule.OfArray(new FSharpOption<Vec3>[3]
        {
            Vec3Of(mountObj, scaleKeys),
            Vec3Of(root, scaleKeys),
            Vec3Of(parentObj, scaleKeys)
        }));
        // Scale defaults to (1, 1, 1), the multiplicative identity, rather than zero.
        Vec3 scale = scalePick != null ? scalePick.Value : new Vec3(1.0, 1.0, 1.0);

        FSharpOption<JsonObject> boundsObj = ChildObject(root, ListModule.OfArray(new string[3] { "bounds", "boundingBox", "aabb" }));
        FSharpList<string> staticKeys = ListModule.OfArray(new string[2] { "staticAabbMm", "staticAabb" });
        // Each box is picked separately, first from the bounds object and then from root.
        FSharpOption<Aabb> staticPick = ListModule.TryPick<FSharpOption<Aabb>, Aabb>(AabbCandidateSelector.Instance, ListModule.OfArray(new FSharpOption<Aabb>[2]
        {
            AabbOf(boundsObj, staticKeys),
            AabbOf(root, staticKeys)
        }));
        FSharpList<string> sweptKeys = ListModule.OfArray(new string[2] { "sweptAabbMm", "sweptAabb" });
        FSharpOption<Aabb> sweptPick = ListModule.TryPick<FSharpOption<Aabb>, Aabb>(AabbCandidateSelector.Instance, ListModule.OfArray(new FSharpOption<Aabb>[2]
        {
            AabbOf(boundsObj, sweptKeys),
            AabbOf(root, sweptKeys)
        }));
        Aabb staticAabb;
        Aabb sweptAabb;
        // The whole bounds object is parsed as a box only when at least one of the two boxes was
        // not found explicitly.
        if (staticPick != null && sweptPick != null)
        {
            staticAabb = staticPick.Value;
            sweptAabb = sweptPick.Value;
        }
        else
        {
            // The bounds object itself may hold the six numbers; it then serves as the static box
            // and as the base of a derived swept box.
            FSharpOption<Aabb> wholeBounds = boundsObj == null ? null : tryParseAabbFloats(FSharpOption<JsonNode>.Some(boundsObj.Value));
            if (wholeBounds != null)
            {
                Aabb box = wholeBounds.Value;
                staticAabb = staticPick != null ? staticPick.Value : new Aabb(box.Item1, box.Item2, box.Item3, box.Item4, box.Item5, box.Item6);
                // The derived swept box widens only the fourth component, by the larger of 100 and
                // 20% of its distance from the first. Example: first 0, fourth 1000 gives 200, so
                // fourth becomes 1200; first 0, fourth 300 gives 60, so the floor of 100 makes it
                // 400.
                sweptAabb = sweptPick != null ? sweptPick.Value : new Aabb(box.Item1, box.Item2, box.Item3, box.Item4 + Math.Max(100.0, (box.Item4 - box.Item1) * 0.2), box.Item5, box.Item6);
            }
            else
            {
                // With no bounds at all the defaults follow the same rule: a span of 1000 widened
                // by 200 gives the 1200 of the swept default.
                staticAabb = staticPick != null ? staticPick.Value : new Aabb(0.0, 0.0, 0.0, 1000.0, 1000.0, 1000.0);
                sweptAabb = sweptPick != null ? sweptPick.Value : new Aabb(0.0, 0.0, 0.0, 1200.0, 1000.0, 1000.0);
            }
        }

        FSharpList<AasElementNode> portFrames = FSharpList<AasElementNode>.Empty;
        if (root != null)
        {
            // A non-empty portFrames or ports array wins; non-object items are skipped before
            // numbering, so the index passed to PortFrameBuilder counts objects only.
            JsonArray portArray = NonEmptyArrayOf(root.Value, ListModule.OfArray(new string[2] { "portFrames", "ports" }));
            if (portArray != null)
            {
                portFrames = SeqModule.ToList(SeqModule.MapIndexed<JsonObject, AasElementNode>(PortFrameBuilder.PortFrameBuilderInstance, SeqModule.Choose<JsonNode, JsonObject>(AsJsonObject.Instance, portArray)));
            }
            else
            {
                // Only when no usable array exists is a frames object read, each key/value entry
                // being offered to PortFrameEntryBuilder, which may drop entries.
                FSharpOption<JsonNode> framesNode = tryGetPropCi(root.Value, ListModule.OfArray(new string[1] { "frames" }));
                if (framesNode != null && framesNode.Value is JsonObject framesObj && framesObj.Count > 0)
                {
                    portFrames = SeqModule.ToList(SeqModule.Choose<KeyValuePair<string, JsonNode>, AasElementNode>(PortFrameEntryBuilder.PortFrameEntryBuilderInstance, framesObj));
                }
            }
        }
        // An empty result, including an array whose items were all skipped, is replaced by one
        // mount_base frame at the origin with normal (0, 0, -1) and up axis (0, 1, 0).
        if (portFrames.IsEmpty)
        {
            FSharpList<AasElementNode> mountBaseFields = ListModule.OfArray(new AasElementNode[4]
            {
                propStr("PortName", null, "mount_base"),
                Vec3Element("Position", "Position", null, 0.0, 0.0, 0.0),
                Vec3Element("NormalAxis", "NormalAxis", null, 0.0, 0.0, -1.0),
                Vec3Element("PortUpAxis", "UpAxis", null, 0.0, 1.0, 0.0)
            });
            portFrames = ListModule.OfArray(new AasElementNode[1]
            {
                AasElementNode.NewAasSmc(makeScopedIdShort("PortFrame", "PortFrame_mount_base"), FSharpOption<string>.Some("mount_base"), ensureUniqueSiblings(mountBaseFields))
            });
        }

        // This claimer is handed to CustomJointIdBuilder and shared by every declared joint of
        // this instance.
        FSharpFunc<string, string> jointClaimer = makeUniqueScopedIdClaimer("Joint");
        FSharpList<Tuple<int, string, string, string, double, double, double, Tuple<AasElementNode>>> declaredJoints = FSharpList<Tuple<int, string, string, string, double, double, double, Tuple<AasElementNode>>>.Empty;
        if (root != null)
        {
            JsonArray jointArray = NonEmptyArrayOf(root.Value, ListModule.OfArray(new string[1] { "joints" }));
            if (jointArray != null)
            {
                // As with port frames, non-object items are dropped first, so the index seen by
                // the builder counts objects only.
                declaredJoints = SeqModule.ToList(SeqModule.MapIndexed<JsonObject, Tuple<int, string, string, string, double, double, double, Tuple<AasElementNode>>>(new CustomJointIdBuilder(jointClaimer), SeqModule.Choose<JsonNode, JsonObject>(AsJsonObject.Instance, jointArray)));
            }
        }

        FSharpList<Tuple<IrWork, int, string, AasElementNode>> defaultJoints = FSharpList<Tuple<IrWork, int, string, AasElementNode>>.Empty;
        // Default joints are made only when no declared joint exists: one per entry in works, with
        // a separate claimer and a count of works per source name handed to DefaultJointBuilder.
        if (declaredJoints.IsEmpty)
        {
            FSharpFunc<string, string> defaultJointClaimer = makeUniqueScopedIdClaimer("Joint");
            FSharpMap<string, int> countBySource = MapModule.OfList(ListModule.CountBy<IrWork, string>(SourceNameSelector.Instance, works));
            defaultJoints = ListModule.MapIndexed<IrWork, Tuple<IrWork, int, string, AasElementNode>>(new DefaultJointBuilder(defaultJointClaimer, countBySource), works);
        }

        // jointNodes keeps the order of whichever list was used, and that order defines the
        // positions recorded next.
        FSharpList<AasElementNode> jointNodes = !declaredJoints.IsEmpty
            ? ListModule.Map<Tuple<int, string, string, string, double, double, double, Tuple<AasElementNode>>, AasElementNode>(JointNodeSelector.Instance, declaredJoints)
            : ListModule.Map<Tuple<IrWork, int, string, AasElementNode>, AasElementNode>(IrJointNodeSelector.Instance, defaultJoints);

        // Only the first position of each idShort is stored, so duplicates resolve to the earliest
        // joint. Example: idShorts A, B, A give A at 0 and B at 1.
        Dictionary<string, int> firstIndexByIdShort = new Dictionary<string, int>(StringComparer.Ordinal);
        int jointIndex = 0;
        foreach (AasElementNode jointNode in jointNodes)
        {
            if (!firstIndexByIdShort.ContainsKey(jointNode.IdShort))
            {
                firstIndexByIdShort[jointNode.IdShort] = jointIndex;
            }
            jointIndex++;
        }
        FSharpMap<string, int> jointIndexByIdShort = MapModule.OfSeq(SeqModule.Map<KeyValuePair<string, int>, Tuple<string, int>>(KeyValuePairToTuple.Instance, firstIndexByIdShort));

        FSharpOption<SystemSeqRefIndex> refByTarget = MapModule.TryFind(targetSys, refIndexBySysName);
        FSharpOption<SystemSeqRefIndex> refByBound = MapModule.TryFind(boundSysName, refIndexBySysName);
        // The target system's index is preferred; the bound system's is used only when the target
        // has none, and both may be None.
        FSharpOption<SystemSeqRefIndex> seqRefIndex = refByTarget ?? refByBound;

        FSharpOption<string> bindingMode = StrOf(root, ListModule.OfArray(new string[1] { "ds2Binding" }));
        // The match ignores case; in this mode no binding is built at all, whatever the JSON or
        // works contain.
        bool unboundLogicalOnly = bindingMode != null && bindingMode.Value.Equals("UNBOUND_LOGICAL_ONLY", StringComparison.OrdinalIgnoreCase);
        FSharpFunc<string, string> motionClaimer = makeUniqueScopedIdClaimer("Motion");

        FSharpList<AasElementNode> explicitBindings = FSharpList<AasElementNode>.Empty;
        if (!unboundLogicalOnly)
        {
            // One set lives for the whole mapping and is given to MotionBindingFactory, so
            // anything it records for one binding is visible to later ones, in array order,
            // because ToList forces the sequence here.
            HashSet<int> usedJointIndexes = new HashSet<int>();
            if (root != null)
            {
                JsonArray bindingArray = NonEmptyArrayOf(root.Value, ListModule.OfArray(new string[2] { "motionBindings", "bindings" }));
                if (bindingArray != null)
                {
                    // Items pass through JointNodeFilter before numbering, so the index counts
                    // accepted items only.
                    explicitBindings = SeqModule.ToList(SeqModule.MapIndexed<JsonObject, AasElementNode>(new MotionBindingFactory(refIndexBySysName, ownerArtifactsSmId, instIdx, works, declaredJoints, jointNodes, jointIndexByIdShort, seqRefIndex, motionClaimer, usedJointIndexes), SeqModule.Choose<JsonNode, JsonObject>(JointNodeFilter.Instance, bindingArray)));
                }
            }
        }

        FSharpList<AasElementNode> motionBindings;
        // Binding sources fall through in order: none for the unbound mode, explicit bindings, one
        // per work against declared joints, then one per default joint. An explicit array whose
        // items are all filtered out falls through like a missing one.
        if (unboundLogicalOnly)
        {
            motionBindings = FSharpList<AasElementNode>.Empty;
        }
        else if (!explicitBindings.IsEmpty)
        {
            motionBindings = explicitBindings;
        }
        else if (!declaredJoints.IsEmpty)
        {
            motionBindings = ListModule.MapIndexed<IrWork, AasElementNode>(new WorkBindingFactory(refIndexBySysName, ownerArtifactsSmId, instIdx, declaredJoints, jointNodes, jointIndexByIdShort, seqRefIndex, motionClaimer), works);
        }
        else
        {
            // Each default joint tuple carries its work, so this also yields one binding per work.
            motionBindings = ListModule.Map<Tuple<IrWork, int, string, AasElementNode>, AasElementNode>(new MotionBindingBuilder(refIndexBySysName, ownerArtifactsSmId, instIdx, jointNodes, jointIndexByIdShort, seqRefIndex, motionClaimer), defaultJoints);
        }

        FSharpList<AasElementNode> boundSystemRefs = FSharpList<AasElementNode>.Empty;
        FSharpOption<string> shellIdOpt = MapModule.TryFind(boundSysName, sysShellIdBySysName);
        // The reference is added only when the bound system has a non-blank shell id; otherwise
        // the child is omitted rather than left empty.
        if (shellIdOpt != null && !string.IsNullOrWhiteSpace(shellIdOpt.Value))
        {
            boundSystemRefs = ListModule.OfArray(new AasElementNode[1]
            {
                makeModelRefWithConcept("BoundSystem", "BoundSystem", null, ListModule.OfArray(new Tuple<string, string>[1] { new Tuple<string, string>("AssetAdministrationShell", shellIdOpt.Value) }))
            });
        }

        FSharpList<AasElementNode> models3dRefs = FSharpList<AasElementNode>.Empty;
        // The reference keys point at the given submodel and its Model3D list element; a blank id
        // skips the element entirely.
        if (models3dRefOpt != null && !string.IsNullOrWhiteSpace(models3dRefOpt.Value))
        {
            models3dRefs = ListModule.OfArray(new AasElementNode[1]
            {
                AasElementNode.NewAasRefFull("Models3DRef", FSharpOption<string>.Some("Models3D Submodel Reference"), FSharpOption<string>.Some("https://vallezo.com/smt/SequenceControlData/1/0/Models3DRef"), "ModelReference", FSharpOption<string>.Some("https://admin-shell.io/idta/Models3D/1/0"), ListModule.OfArray(new Tuple<string, string>[2]
                {
                    new Tuple<string, string>("Submodel", models3dRefOpt.Value),
                    new Tuple<string, string>("SubmodelElementList", "Model3D")
                }))
            });
        }

        // targetSys, not the bound system name, is passed as the second argument of the outer
        // collection.
        FSharpOption<string> classType = FSharpOption<string>.Some(targetSys);
        FSharpList<AasElementNode> instanceIdProps = ListModule.OfArray(new AasElementNode[1] { propStr("InstanceId", null, instanceId) });
        FSharpList<AasElementNode> assetTypeProps = ListModule.OfArray(new AasElementNode[1] { propUri("AssetTypeId", null, assetTypeId) });
        FSharpList<AasElementNode> transformFields = ListModule.OfArray(new AasElementNode[3]
        {
            Vec3Element("Translation", "Translation", null, translation.Item1, translation.Item2, translation.Item3),
            Vec3Element("Rotation", "Rotation", null, rotation.Item1, rotation.Item2, rotation.Item3),
            Vec3Element("Scale", "Scale", null, scale.Item1, scale.Item2, scale.Item3)
        });
        // Each sub-collection runs ensureUniqueSiblings over its own children, as the outer one
        // does over its children.
        AasElementNode mountTransform = AasElementNode.NewAasSmc(makeScopedIdShort("MountTransform", "MountTransform"), FSharpOption<string>.Some("Spatial Mount Transform"), ensureUniqueSiblings(transformFields));
        FSharpList<AasElementNode> boundsFields = ListModule.OfArray(new AasElementNode[2]
        {
            AabbElement("StaticAabb", "StaticAabb", null, staticAabb.Item1, staticAabb.Item2, staticAabb.Item3, staticAabb.Item4, staticAabb.Item5, staticAabb.Item6),
            AabbElement("SweptAabb", "SweptAabb", null, sweptAabb.Item1, sweptAabb.Item2, sweptAabb.Item3, sweptAabb.Item4, sweptAabb.Item5, sweptAabb.Item6)
        });
        AasElementNode bounds = AasElementNode.NewAasSmc(makeScopedIdShort("Bounds", "Bounds"), FSharpOption<string>.Some("Spatial Bounding Volumes"), ensureUniqueSiblings(boundsFields));
        AasElementNode portFrameList = SubmodelList("PortFrames", "PortFrame", "PortFrames", FSharpOption<string>.Some("Attachment Port Coordinate Frames"), portFrames);
        AasElementNode jointList = SubmodelList("Joints", "Joint", "Joints", FSharpOption<string>.Some("Kinematic Joints"), jointNodes);
        AasElementNode motionBindingList = SubmodelList("MotionBindings", "MotionBinding", "MotionBindings", FSharpOption<string>.Some("Sequence-to-3D Motion Bindings"), motionBindings);
        FSharpList<AasElementNode> spatialElements = ListModule.OfArray(new AasElementNode[5] { mountTransform, bounds, portFrameList, jointList, motionBindingList });

        // Child order is fixed: InstanceId, optional BoundSystem, AssetTypeId, optional
        // Models3DRef, then mount transform, bounds, port frames, joints and motion bindings.
        FSharpList<AasElementNode> children = ListModule.Append(instanceIdProps, ListModule.Append(boundSystemRefs, ListModule.Append(assetTypeProps, ListModule.Append(models3dRefs, spatialElements))));
        // The outer idShort is scoped from instanceId, so the latch rule above also changes this
        // name.
        return AasElementNode.NewAasSmc(makeScopedIdShort("TwinInstance", instanceId), classType, ensureUniqueSiblings(children));
    }
}
