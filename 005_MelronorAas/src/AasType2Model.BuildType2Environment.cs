/*
 * Assembles an Asset Administration Shell environment for a control project from its IR, an
 * optional SDF document, a verification report, a sandbox promotion result and optional digests
 * and twin JSON. It first settles the project identity and language version, and the list of
 * systems, which is never empty because a fallback system is added. Indexes are built once per
 * system and shared by every per-system shell and submodel. It then builds seven project-level
 * submodels: Nameplate, SequenceControlData, OpcUaAndIoBinding, Spatial3DAndKinematics,
 * OperationalAndMaintenanceKPI, AutonomousType3Contract and EngineeringDocuments. The root shell
 * is rebuilt at the end so that it references the ids of those seven submodels.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;

namespace Melronor.Aas
{
    public static partial class AasType2Model
    {
        /// <summary>
        /// Returns a 4-tuple: the root shell, which references only the seven project-level
        /// submodels; the per-system shells; those seven submodels in a fixed order; and the
        /// per-system submodels, which line up one-to-one with the per-system shells.
        /// </summary>
        public static Tuple<AasShellDoc, FSharpList<AasShellDoc>, FSharpList<AasSubmodelDoc>, FSharpList<AasSubmodelDoc>> buildType2Environment(
            FSharpOption<SdfDocument> sdfOpt,
            ControlProjectIr ir,
            VerificationReport verReport,
            SandboxPromotionResult promo,
            FSharpOption<string> sourceShaOpt,
            FSharpOption<string> canonicalShaOpt,
            FSharpOption<string> twinShaOpt,
            FSharpOption<string> sealDigestOpt,
            FSharpOption<string> twinJsonOpt,
            FSharpOption<string> execPlanStatusOpt,
            int execPlanInstrCount,
            FSharpOption<string> targetProfOpt,
            FSharpMap<string, FSharpList<Tuple<string, string, string, string>>> fileRefsBySmBinding)
        {
            // A null project name becomes the empty string, so the URN segments, display names and
            // metadata below never see null.
            string projectName = ir.ProjectName ?? "";
            string projectGuid = makeUrnSegment("Project", projectName);
            string projectUid = ir.ProjectUid ?? "";
            // The local id segment is the 12 characters at positions 4 to 15 when the uid has at
            // least 16 characters; a shorter uid, including an empty one, is used whole. For
            // example, a 20-character uid gives its 5th through 16th characters.
            string uLocalGuid = (projectUid.Length >= 16) ? projectUid.Substring(4, 12) : projectUid;

            string languageVersion;
            // Precedence is a non-blank SDF language version, then a non-blank IR language
            // version, then the literal "ds2/v2". This value decides whether the ds2/v2-only
            // metadata is added further down.
            if (sdfOpt != null && !string.IsNullOrWhiteSpace((sdfOpt.Value).LanguageVersion)) {
                languageVersion = (sdfOpt.Value).LanguageVersion;
            } else {
                languageVersion = string.IsNullOrWhiteSpace(ir.LanguageVersion) ? "ds2/v2" : ir.LanguageVersion;
            }

            string urnShellPlc = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(
                new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>(
                    "urn:melronor:aas:shell:%s:%s")).Invoke(projectGuid).Invoke(uLocalGuid);

            // Holds the Scan value of the last IR trace entry, formatted with the invariant
            // culture, or "0" when the trace list is empty (TailOrNull is null only for the empty
            // list). It is published as HotPlaneLatestScan in the I/O binding submodel.
            string belt = verReport.IrTrace.TailOrNull != null
                ? ListModule.Last(verReport.IrTrace).Scan.ToString(System.Globalization.CultureInfo.InvariantCulture)
                : "0";

            // When the options are None, the execution plan status defaults to "COMPILED" and the
            // target profile defaults to the literal shown on the next line.
            string execPlanStatus = Operators.DefaultArg(execPlanStatusOpt, "COMPILED");
            string targetProf = Operators.DefaultArg(targetProfOpt, "LS_XG5000_XGI_USERFB/1");

            FSharpList<Tuple<string, SystemKind, FSharpOption<SystemDecl>>> resolvedSystems;
            // When an SDF is supplied, its declared systems are taken as they are. Without one,
            // systems come from the IR works, deduplicated by system name, followed by the system
            // roles whose names did not already appear among the works. Works-derived systems
            // therefore come before role-only ones.
            if (sdfOpt != null) {
                var sdf = sdfOpt.Value;
                resolvedSystems = ListModule.Map(SystemDeclToTuple.Instance, sdf.Project.Systems);
            } else {
                var uniqueIr = ListModule.DistinctBy(SystemNameKey.Instance, ListModule.Map(WorkSystemTupler.Instance, ir.Works));
                var namesFromWorks = new FSharpSet<string>(ListModule.Map(KindedNameSelector.Instance, uniqueIr));
                var fromRoles = ListModule.Map(
                    new RoleToKindMapper(ir),
                    ListModule.Filter(new SystemNameNotInSet(namesFromWorks), MapModule.ToList(ir.SystemRoles)));
                resolvedSystems = ListModule.Map(SystemKindPairMapper.Instance, ListModule.Append(uniqueIr, fromRoles));
            }

            // If no system was resolved, a single ActiveSystem entry is added, named after the
            // project or "Main" when the name is blank. Every later per-system step therefore sees
            // at least one system.
            var primarySystemInfo = resolvedSystems.TailOrNull != null
                ? resolvedSystems
                : FSharpList<Tuple<string, SystemKind, FSharpOption<SystemDecl>>>.Cons(Tuple.Create(
                    string.IsNullOrWhiteSpace(projectName) ? "Main" : projectName,
                    SystemKind.ActiveSystem,
                    (FSharpOption<SystemDecl>)null),
                    FSharpList<Tuple<string, SystemKind, FSharpOption<SystemDecl>>>.Empty);

            FSharpList<string> sysList = ListModule.Map(SystemEntryNameSelector.Instance, primarySystemInfo);
            // This uses ordinal comparison, so system names that differ only in case are treated
            // as separate systems by the I/O binding builder.
            var sysNameSet = new HashSet<string>(sysList, StringComparer.Ordinal);

            // The index is built once here and is shared by the per-system precomputation, the
            // entry builder and the I/O binding builder.
            IrSystemIndex idxBySys = buildIrSystemIndex(sysList, ir);

            // Map.ofList keeps the last binding for a repeated key, so if two system entries give
            // the same key, the later one wins.
            FSharpMap<string, string> binFirstWork = MapModule.OfList(ListModule.Map(new SystemShellIdentity(ir, true, null, null), primarySystemInfo));

            FSharpMap<string, Tuple<FSharpList<VariableDecl>, FSharpList<ObserveDecl>, FSharpList<ApiDecl>, FSharpList<IrWork>, FSharpMap<string, IrWork>, FSharpFunc<IrWork, bool>, FSharpList<Tuple<string, bool, FSharpList<IrWork>>>, Tuple<FSharpList<IrEdgeGroup>, SystemSeqRefIndex>>> precompByKey =
                MapModule.OfList(ListModule.Map(new SystemSequenceStructureMapper(ir, idxBySys), primarySystemInfo));

            FSharpMap<string, SystemSeqRefIndex> memoIdxByKey = MapModule.Map(new BootstrapNameplateIndexFilter(true, null, null), precompByKey);

            FSharpList<AasElementNode> productNodes = ListModule.Map(ProductSchemaNodeMapper.Instance, ir.Products);
            AasElementNode productsNode = SubmodelList("Products", "Product", "Products", null, productNodes);

            FSharpList<Tuple<string, string, string>> ownerProps = FSharpList<Tuple<string, string, string>>.Cons(
                Tuple.Create("melronor:owner", "xs:string", "ds2-compiler"),
                FSharpList<Tuple<string, string, string>>.Empty);

            // File references bound under "SequenceControlData" become artifact file nodes. A
            // missing key gives an empty list, not a failure.
            var sequenceDocsItem = MapModule.TryFind("SequenceControlData", fileRefsBySmBinding);
            FSharpList<AasElementNode> sequenceDocNodes = sequenceDocsItem != null
                ? ListModule.Map(ArtifactFileNodeMapper.Instance, sequenceDocsItem.Value)
                : FSharpList<AasElementNode>.Empty;

            // This is true when at least one system satisfies the predicate built from the IR and
            // the language version. The flag goes to every indexed entry.
            bool has5kActive = ListModule.Exists(new ActiveSystemPredicate(ir, languageVersion), primarySystemInfo);

            FSharpList<Tuple<AasShellDoc, string, string, string, bool, AasSubmodelDoc>> submodelEntries = ListModule.MapIndexed(
                new IndexedSystemEntryBuilder(ir, verReport, promo, sourceShaOpt, twinShaOpt, twinJsonOpt,
                    projectName, projectGuid, languageVersion, targetProf, sysList, idxBySys, binFirstWork,
                    precompByKey, memoIdxByKey, productsNode, ownerProps, sequenceDocNodes, has5kActive),
                primarySystemInfo);

            string assetUrn = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(
                new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>(
                    "urn:melronor:aas:asset:%s:%s")).Invoke(projectGuid).Invoke(uLocalGuid);

            // The root shell starts with an empty submodel list because the submodel ids are known
            // only at the end; the return statement rebuilds it with those ids.
            var rootShell = new AasShellDoc(urnShellPlc, makeScopedIdShort("Project", projectName), FSharpOption<string>.Some(projectName), "CompositeProjectLine",
                assetUrn, FSharpList<string>.Empty);

            // The root shell is put first so that Head can be taken as the root and Tail as the
            // system shells after idShorts are made unique across all shells.
            FSharpList<AasShellDoc> shells = ensureUniqueShellIdShorts(FSharpList<AasShellDoc>.Cons(
                rootShell,
                ListModule.Map(ShellDocSelector.Instance, submodelEntries)));

            var shellHead = shells.Head;
            FSharpList<AasShellDoc> shellsRest = shells.Tail;

            // Map2 pairs each system shell with its entry by position and throws if the two lists
            // differ in length, so the uniqueness step must keep one shell per entry.
            var entries = ListModule.Map2(ShellChainCombiner.Instance, shellsRest, submodelEntries);
            FSharpList<AasSubmodelDoc> systemSubmodels = ListModule.Map(SubmodelDocSelector.Instance, entries);

            // These four keys are always present in the Nameplate. The digests below are appended
            // in a fixed order, each only when its option is Some.
            var envMetadata = new List<Tuple<string, string>>
            {
                Tuple.Create("ProjectName", projectName),
                Tuple.Create("ProjectUid", projectUid),
                Tuple.Create("LanguageVersion", languageVersion),
                Tuple.Create("Minted4IdCount", ir.Minted4IdRegistry.Length.ToString(System.Globalization.CultureInfo.InvariantCulture))
            };
            if (sourceShaOpt != null) envMetadata.Add(Tuple.Create("SourceSha256", sourceShaOpt.Value));
            if (canonicalShaOpt != null) envMetadata.Add(Tuple.Create("CanonicalDs2Sha256", canonicalShaOpt.Value));
            if (twinShaOpt != null) envMetadata.Add(Tuple.Create("TwinBindingSha256", twinShaOpt.Value));
            if (sealDigestOpt != null) envMetadata.Add(Tuple.Create("SealDigest", sealDigestOpt.Value));

            // The fractal summary is added only when at least one system entry exists. It is one
            // comma-joined list with one formatted key per entry.
            if (entries.TailOrNull != null) {
                FSharpList<string> subSummary = ListModule.Map(EndpointKeyFormatter.Instance, entries);
                envMetadata.Add(Tuple.Create("FractalShellSummary", string.Join(",", subSummary)));
            }

            // The exact ordinal match on "ds2/v2" adds the IR's ActiveSystems and the per-entry
            // RelativeSystemRoles pairs. Any other language version, including a different case,
            // omits both.
            if (string.Equals(languageVersion, "ds2/v2", StringComparison.Ordinal)) {
                FSharpList<string> subSummary = ListModule.Map(PairKeyFormatter.Instance, entries);
                envMetadata.Add(Tuple.Create("ActiveSystems", string.Join(",", ir.ActiveSystems)));
                envMetadata.Add(Tuple.Create("RelativeSystemRoles", string.Join(",", subSummary)));
            }

            FSharpList<AasElementNode> submodelsHeadNodes;
            // With entries present, the Nameplate gets one FractalSystemHierarchy collection
            // holding one property per system, and ensureUniqueSiblings keeps the sibling idShorts
            // distinct.
            if (entries.TailOrNull == null) {
                submodelsHeadNodes = FSharpList<AasElementNode>.Empty;
            } else {
                FSharpList<AasElementNode> childrenForFirstSys = ListModule.Map(PropertyNodeFactory.Instance, entries);
                submodelsHeadNodes = FSharpList<AasElementNode>.Cons(
                    AasElementNode.NewAasSmc(makeScopedIdShort("FractalSystemHierarchy", "FractalSystemHierarchy"), null, ensureUniqueSiblings(childrenForFirstSys)),
                    FSharpList<AasElementNode>.Empty);
            }

            // The Nameplate submodel id is "urn:melronor:aas:sm:" followed by projectGuid and
            // ":Nameplate". Its description embeds the project name and the Minted4 id count.
            var submodelsHead = makeSubmodelDoc(fileRefsBySmBinding,
                PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
                    new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
                        "urn:melronor:aas:sm:%s:Nameplate")).Invoke(projectGuid),
                "Nameplate",
                FSharpOption<string>.Some(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
                    new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s Nameplate")).Invoke(projectName)),
                "urn:melronor:aas:submodel:Nameplate:1.0",
                PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>(
                        "Project=%s, Minted4IDs=%d, SSOT=model.ds2+twin.binding.json"))
                .Invoke(projectName).Invoke(ir.Minted4IdRegistry.Length),
                ListModule.OfSeq(envMetadata),
                submodelsHeadNodes);

            // The primary system is the first entry whose flag is set. If no entry is flagged, the
            // first entry is used, and the result is None only when there are no entries.
            var primaryEntry = ListModule.TryFind(FlagFromSubmodelTuple.Instance, entries) ?? ListModule.TryHead(entries);

            string primarySystemName = primaryEntry != null
                ? primaryEntry.Value.Item2
                : (string.IsNullOrWhiteSpace(projectName) ? "Main" : projectName);

            string sequenceSmId = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
                new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
                    "urn:melronor:aas:sm:%s:SequenceControlData")).Invoke(projectGuid);

            var sequenceProps = new List<Tuple<string, string>>
            {
                Tuple.Create("SystemName", primarySystemName),
                Tuple.Create("LanguageVersion", languageVersion),
                Tuple.Create("ProjectName", projectName),
                Tuple.Create("ProjectUid", projectUid),
                Tuple.Create("ActiveSystems", string.Join(",", ir.ActiveSystems))
            };
            // SealDigest is added only when a seal digest was given. Every later property is
            // always present.
            if (sealDigestOpt != null) sequenceProps.Add(Tuple.Create("SealDigest", sealDigestOpt.Value));
            sequenceProps.Add(Tuple.Create("IrSchemaVersion", ir.SchemaVersion));
            sequenceProps.Add(Tuple.Create("WorkCount", ir.Works.Length.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            sequenceProps.Add(Tuple.Create("EdgeCount", ir.Edges.Length.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            sequenceProps.Add(Tuple.Create("ExecPlanStatus", execPlanStatus));
            sequenceProps.Add(Tuple.Create("ExecPlanInstrCount", execPlanInstrCount.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            sequenceProps.Add(Tuple.Create("SealedSdfRef", "/aasx/files/01_runtime_ir/sealed_sdf.json"));
            sequenceProps.Add(Tuple.Create("ExecPlanV2Ref", "/aasx/files/01_runtime_ir/exec_plan_v2.json"));
            sequenceProps.Add(Tuple.Create("PlcSymbolsRef", "/aasx/files/01_runtime_ir/plc-symbols.json"));

            // Produces one binding element per IoBindingPlan item. Each element is resolved
            // against the system names, the memo indexes and the sequence submodel id, with the
            // primary system name passed to the builder.
            AasElementNode ioPortElsNode = SubmodelList("IoPortBindings", "IoPortBinding", "IoPortBindings",
                FSharpOption<string>.Some("Logical I/O Port Bindings"),
                ListModule.Map(new IoBindingElementBuilder(ir, sysList, sysNameSet, idxBySys, memoIdxByKey, primarySystemName, sequenceSmId), ir.IoBindingPlan));

            FSharpList<AasElementNode> sequenceElements;
            // When a primary entry exists, the sequence submodel reuses that system submodel's
            // structured elements, each passed through a rewriter that is given the sequence
            // submodel id and the I/O port node.
            if (primaryEntry != null) {
                AasSubmodelDoc primarySubmodel = primaryEntry.Value.Item6;
                sequenceElements = ListModule.Map(
                    new SubmodelRefRewriter(sequenceSmId, ioPortElsNode, primarySubmodel),
                    primarySubmodel.structuredElementsValue);
            } else {
                // Without a primary entry, four elements are built directly: SystemName, products,
                // I/O bindings and the control artifacts. The artifacts' submodel reference is
                // taken from the memo index for the primary name when one exists, otherwise from
                // the sequence submodel id, and then rewritten toward sequenceSmId.
                var refIdxOpt = MapModule.TryFind(primarySystemName, memoIdxByKey);
                string submodelRefId = refIdxOpt != null ? refIdxOpt.Value.submodelId : sequenceSmId;
                sequenceElements = FSharpList<AasElementNode>.Cons(propStr("SystemName", null, primarySystemName),
                    FSharpList<AasElementNode>.Cons(productsNode,
                        FSharpList<AasElementNode>.Cons(ioPortElsNode,
                            FSharpList<AasElementNode>.Cons(
                                rewriteElementSubmodelRef(submodelRefId, sequenceSmId,
                                    BuildControlArtifacts(ir, verReport, promo, sourceShaOpt, twinShaOpt, twinJsonOpt,
                                        projectName, languageVersion, targetProf, sysList, binFirstWork, memoIdxByKey,
                                        ownerProps, sequenceDocNodes, submodelRefId, primarySystemName)),
                                FSharpList<AasElementNode>.Empty))));
            }

            // This is the only submodel built with the constructor instead of makeSubmodelDoc, so
            // fileRefsBySmBinding is not passed to it.
            var sequenceSubmodel = new AasSubmodelDoc(
                sequenceSmId,
                "SequenceControlData",
                FSharpOption<string>.Some(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
                    new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s SequenceControlData")).Invoke(projectName)),
                AasxSemantics.SequenceControlDataSubmodelUri,
                PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>(
                    new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>, Unit, string, string, Tuple<int, int, string>>(
                        "Works=%d, Edges=%d, Schema=melronor-ir/1.0 (B0..B6), ExecPlan=%s"))
                .Invoke(ir.Works.Length).Invoke(ir.Edges.Length).Invoke(execPlanStatus),
                MapModule.OfList(ListModule.OfSeq(sequenceProps)),
                sequenceElements);

            var ioBindingSubmodel = makeSubmodelDoc(fileRefsBySmBinding,
                PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
                    new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
                        "urn:melronor:aas:sm:%s:OpcUaAndIoBinding")).Invoke(projectGuid),
                "OpcUaAndIoBinding",
                FSharpOption<string>.Some("OPC UA and I/O Binding"),
                "urn:melronor:aas:submodel:OpcUaAndIoBinding:1.0",
                PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(
                    new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>(
                        "IoBindings=%d, HotPlane=DoubleBufferedLockFree, DirectPhysicalWrites=0")).Invoke(ir.IoBindingPlan.Length),
                ListModule.OfArray(new[] {
                    Tuple.Create("HotPlaneBuffer", "DoubleBufferedLockFree"),
                    Tuple.Create("HotPlaneLatestScan", belt),
                    Tuple.Create("IoBindingCount", ir.IoBindingPlan.Length.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    Tuple.Create("HmiRegionContract", "PLC-HMI-REGION-1"),
                    Tuple.Create("DirectPhysicalOutputWriteTags", "0"),
                    Tuple.Create("HmiTagsRef", "/aasx/files/03_hmi_scada/hmi-tags.json"),
                    Tuple.Create("IoBindingRef", "/aasx/files/02_plc_bundle/io-binding.json"),
                    Tuple.Create("OpcUaNodeSetRef", "/aasx/files/03_hmi_scada/scada_opcua_nodeset.xml")
                }),
                FSharpList<AasElementNode>.Empty);

            // Fractal part metadata is read only when the twin JSON is present and not blank;
            // otherwise the list is empty.
            FSharpList<Tuple<string, string>> fractalPartMetadata =
                (twinJsonOpt != null && !string.IsNullOrWhiteSpace(twinJsonOpt.Value))
                    ? TwinBinding.extractFractalPartMetadata(twinJsonOpt.Value)
                    : FSharpList<Tuple<string, string>>.Empty;

            FSharpList<string> sweptAabbPairs = resolveSweptAabbPairsByWork(twinJsonOpt, ir.Works);

            // WorkToJointMotionMap holds one formatted item per IR work, joined with commas; it is
            // an empty string when there are no works.
            var spatialProps = new List<Tuple<string, string>>
            {
                Tuple.Create("Lib3dRemoteBinding", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
                    new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("urn:melronor:3d:lib3d:%s")).Invoke(projectGuid)),
                Tuple.Create("WorkToJointMotionMap", string.Join(",", ListModule.Map(WorkIdMappingFormatter.Instance, ir.Works))),
                Tuple.Create("HotPlugPoseSync", "ENABLED_Q_COMMITTED_LATCH")
            };
            // SweptAabbByWork is added only when at least one pair was resolved, so an empty
            // result leaves the key out instead of writing an empty value.
            if (sweptAabbPairs.TailOrNull != null) spatialProps.Add(Tuple.Create("SweptAabbByWork", string.Join(",", sweptAabbPairs)));
            if (twinShaOpt != null) spatialProps.Add(Tuple.Create("TwinBindingSha256", twinShaOpt.Value));
            spatialProps.Add(Tuple.Create("TwinBindingRef", "/aasx/files/00_source/twin.binding.json"));

            // The spatial properties come first and the fractal part metadata from the twin JSON
            // is appended after them.
            var spatialSubmodel = makeSubmodelDoc(fileRefsBySmBinding,
                PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
                    new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
                        "urn:melronor:aas:sm:%s:Spatial3DAndKinematics")).Invoke(projectGuid),
                "Spatial3DAndKinematics",
                FSharpOption<string>.Some("Spatial 3D and Kinematics"),
                "urn:melronor:aas:submodel:Spatial3DAndKinematics:1.0",
                "DS2-3D-SYNC-1",
                ListModule.Append(ListModule.OfSeq(spatialProps), fractalPartMetadata),
                FSharpList<AasElementNode>.Empty);

            // Apart from the monitored work count, every KPI value here is a fixed literal that
            // does not depend on any input.
            var kpiSubmodel = makeSubmodelDoc(fileRefsBySmBinding,
                PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
                    new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
                        "urn:melronor:aas:sm:%s:OperationalAndMaintenanceKPI")).Invoke(projectGuid),
                "OperationalAndMaintenanceKPI",
                FSharpOption<string>.Some("Operational and Maintenance KPI"),
                "urn:melronor:aas:submodel:OperationalAndMaintenanceKPI:1.0",
                PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(
                    new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("MonitoredWorks=%d")).Invoke(ir.Works.Length),
                ListModule.OfArray(new[] {
                    Tuple.Create("MonitoredWorkCount", ir.Works.Length.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    Tuple.Create("OmegaBaseline", "1.0"),
                    Tuple.Create("PhiBaseline", "1.0"),
                    Tuple.Create("MetricProvenance", "THEORETICAL_MODEL"),
                    Tuple.Create("EquipmentUtilization", "NOT_APPLICABLE"),
                    Tuple.Create("PlannedAvailability", "NOT_APPLICABLE"),
                    Tuple.Create("TimeAvailability", "NOT_APPLICABLE"),
                    Tuple.Create("MTBF", "NOT_APPLICABLE"),
                    Tuple.Create("MTTR", "NOT_APPLICABLE"),
                    Tuple.Create("FailureIntensity", "NOT_APPLICABLE"),
                    Tuple.Create("PerformanceEfficiency", "NOT_APPLICABLE"),
                    Tuple.Create("GoodQualityRate", "NOT_APPLICABLE"),
                    Tuple.Create("ObservedUPH", "NOT_APPLICABLE"),
                    Tuple.Create("CompletedProductCount", "0"),
                    Tuple.Create("GoodProductCount", "0"),
                    Tuple.Create("WipTokenCount", "0"),
                    Tuple.Create("TotalTokenWorkMs", "0"),
                    Tuple.Create("TotalTokenWaitMs", "0"),
                    Tuple.Create("FailureCount", "0"),
                    Tuple.Create("RepairTimeMs", "0"),
                    Tuple.Create("OperatingTimeMs", "0"),
                    Tuple.Create("LoadingTimeMs", "0"),
                    Tuple.Create("ActiveFaultState", "NONE"),
                    Tuple.Create("LegacyDefinitionVersion", "LEGACY_GOING_FAILCOUNT/1"),
                    Tuple.Create("ReliabilityDefinitionVersion", "ASSET_RELIABILITY/2"),
                    Tuple.Create("MTBF_OperatingExposure_Sec", "NOT_APPLICABLE"),
                    Tuple.Create("MTTR_Restoration_Completed_Sec", "NOT_APPLICABLE"),
                    Tuple.Create("MeanActiveRepairTime_Sec", "NOT_APPLICABLE"),
                    Tuple.Create("CandidateAnomalyCount", "0"),
                    Tuple.Create("CoverageStatus", "UNOBSERVED"),
                    Tuple.Create("LegacyCohortStatus", "NOT_APPLICABLE")
                }),
                FSharpList<AasElementNode>.Empty);

            // The contract submodel copies the promotion result. Its booleans are written as
            // lowercase "true" or "false", and its version strings and reason are passed through
            // unchanged.
            var contractSubmodel = makeSubmodelDoc(fileRefsBySmBinding,
                PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
                    new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
                        "urn:melronor:aas:sm:%s:AutonomousType3Contract")).Invoke(projectGuid),
                "AutonomousType3Contract",
                FSharpOption<string>.Some("Autonomous Type-3 Contract"),
                "urn:melronor:aas:submodel:AutonomousType3Contract:1.0",
                PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
                    new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
                        "AAS-TIER-POLICY-1 (Ver01 -> Ver02 -> Ver03, Active=%s)")).Invoke(promo.targetVersion),
                ListModule.OfArray(new[] {
                    Tuple.Create("TierPolicy", "AAS-TIER-POLICY-1"),
                    Tuple.Create("ActiveSandboxVersion", promo.targetVersion),
                    Tuple.Create("FromSandboxVersion", promo.fromVersion),
                    Tuple.Create("Promoted", promo.promoted ? "true" : "false"),
                    Tuple.Create("Ver01SimPass", promo.ver01SimPass ? "true" : "false"),
                    Tuple.Create("Ver02CollisionFree", promo.ver02CollisionFree ? "true" : "false"),
                    Tuple.Create("Ver03ZeroAstPlcSilsPass", promo.ver03ZeroAstPlcSilsPass ? "true" : "false"),
                    Tuple.Create("PromotionReason", promo.reason),
                    Tuple.Create("PromotionEvidenceScope", "LOGICAL_SIMULATION_ONLY"),
                    Tuple.Create("Ver02EvidenceStatus", "NOT_RUN"),
                    Tuple.Create("Ver03EvidenceStatus", "NOT_RUN"),
                    Tuple.Create("RecoveryHandoverEvidenceStatus", "NOT_RUN"),
                    Tuple.Create("PhysicalExecution", "NOT_RUN"),
                    Tuple.Create("XilsReceiptRef", "/aasx/files/04_proofs_and_docs/xils_receipt.json")
                }),
                FSharpList<AasElementNode>.Empty);

            // Engineering document references come from the "EngineeringDocuments" binding. A
            // missing key is treated the same as an empty list.
            var engDocsItem = MapModule.TryFind("EngineeringDocuments", fileRefsBySmBinding);
            FSharpList<Tuple<string, string, string, string>> engDocRefs = engDocsItem != null
                ? engDocsItem.Value
                : FSharpList<Tuple<string, string, string, string>>.Empty;
            // The referenced document names are gathered into a set; each XG file check below
            // looks for an exact path in it.
            var engDocPaths = new FSharpSet<string>(ListModule.Map(EngineeringDocumentNameMapper.Instance, engDocRefs));
            bool hasEngDocs = !engDocPaths.IsEmpty;
            // With no engineering documents bound at all, all three XG files are assumed present.
            // Once any document is bound, each file counts only if its exact path is listed. For
            // example, binding only PROGRAM.st sets all three flags to false.
            bool hasXg5000Xml = !hasEngDocs || SetModule.Contains("/aasx/files/02_plc_bundle/target_ls_xgi/ls_xg5000_project.xml", engDocPaths);
            bool hasXg5000Symbols = !hasEngDocs || SetModule.Contains("/aasx/files/02_plc_bundle/target_ls_xgi/ls_xg5000_symbols.csv", engDocPaths);
            bool hasXgiXgwx = !hasEngDocs || SetModule.Contains("/aasx/files/02_plc_bundle/target_ls_xgi/ls_xgi_userfb_project.xgwx", engDocPaths);

            // A null evidence status from the report is written as "NOT_RUN" in both the
            // properties and the summary.
            string evidenceStatus = verReport.EvidenceStatus ?? "NOT_RUN";

            // The kill rate uses two decimals with the invariant culture, so 0.5 is written as
            // "0.50" whatever the current locale. The summary's %.2f uses the same precision.
            var engDocsProps = new List<Tuple<string, string>>
            {
                Tuple.Create("EvidenceStatus", evidenceStatus),
                Tuple.Create("MutationKillRate", verReport.KillRate.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)),
                Tuple.Create("TargetPlcProfile", targetProf),
                Tuple.Create("PlcStBundleRef", "/aasx/files/02_plc_bundle/PROGRAM.st"),
                Tuple.Create("PlcopenXmlRef", "/aasx/files/02_plc_bundle/PROGRAM.xml")
            };
            // A missing XG5000 project XML is recorded as a legacy skip status. The symbols and
            // XGWX references are simply left out when their files are missing.
            if (hasXg5000Xml) {
                engDocsProps.Add(Tuple.Create("Xg5000XmlRef", "/aasx/files/02_plc_bundle/target_ls_xgi/ls_xg5000_project.xml"));
            } else {
                engDocsProps.Add(Tuple.Create("Xg5000LegacyStatus", "SKIPPED_UNSUPPORTED_CLOSED_PROFILE"));
            }
            if (hasXg5000Symbols) {
                engDocsProps.Add(Tuple.Create("Xg5000SymbolsRef", "/aasx/files/02_plc_bundle/target_ls_xgi/ls_xg5000_symbols.csv"));
            }
            if (hasXgiXgwx) {
                engDocsProps.Add(Tuple.Create("XgiNativeXgwxRef", "/aasx/files/02_plc_bundle/target_ls_xgi/ls_xgi_userfb_project.xgwx"));
            }
            // These three references are always added, whatever the bound documents contain.
            engDocsProps.Add(Tuple.Create("HmiPanelHtmlRef", "/aasx/files/03_hmi_scada/hmi_panel.html"));
            engDocsProps.Add(Tuple.Create("XpBuilderTagsRef", "/aasx/files/03_hmi_scada/ls_xpbuilder_tags.csv"));
            engDocsProps.Add(Tuple.Create("PackageManifestRef", "/aasx/files/04_proofs_and_docs/package_manifest.json"));

            var engDocsSubmodel = makeSubmodelDoc(fileRefsBySmBinding,
                PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
                    new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
                        "urn:melronor:aas:sm:%s:EngineeringDocuments")).Invoke(projectGuid),
                "EngineeringDocuments",
                FSharpOption<string>.Some("Engineering Documents"),
                "urn:melronor:aas:submodel:EngineeringDocuments:1.0",
                PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<double, FSharpFunc<string, string>>>>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<double, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, double, string>>(
                        "Status=%s, KillRate=%.2f, Target=%s"))
                .Invoke(evidenceStatus).Invoke(verReport.KillRate).Invoke(targetProf),
                ListModule.OfSeq(engDocsProps),
                FSharpList<AasElementNode>.Empty);

            // The Nameplate is always first, followed by the other six in a fixed order. This list
            // sets both the returned submodel order and the order of ids on the root shell.
            FSharpList<AasSubmodelDoc> resultingSubmodels = ListModule.OfArray(new[] {
                submodelsHead,
                sequenceSubmodel,
                ioBindingSubmodel,
                spatialSubmodel,
                kpiSubmodel,
                contractSubmodel,
                engDocsSubmodel
            });

            // The root shell is rebuilt from the head shell's fields so that it keeps any idShort
            // change made by the uniqueness pass. Only the ids of the seven project-level
            // submodels are attached to it.
            return Tuple.Create(new AasShellDoc(shellHead.idValue, shellHead.idShortValue, shellHead.displayNameValue, shellHead.assetTypeValue, shellHead.globalAssetIdValue,
                ListModule.Map(ShellSubmodelIdSelector.Instance, resultingSubmodels)), shellsRest, resultingSubmodels, systemSubmodels);
        }
    }
}
