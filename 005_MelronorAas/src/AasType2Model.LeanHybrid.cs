using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;
using SystemEntry = System.Tuple<string, Melronor.Core.SystemKind, Microsoft.FSharp.Core.FSharpOption<Melronor.Core.SystemDecl>>;
using ShellEntry = System.Tuple<Melronor.Aas.AasShellDoc, string, string, string, string, bool, Melronor.Aas.AasSubmodelDoc>;

namespace Melronor.Aas;

public static partial class AasType2Model
{
    /// <summary>Whether the system is recorded as having physical I/O; a missing system has none.</summary>
    internal static bool HasPhysicalIo(FSharpMap<string, bool> activeHasPhysIoMap, string sysName)
    {
        FSharpOption<bool> v = MapModule.TryFind(sysName, activeHasPhysIoMap);
        return v != null && v.Value;
    }

    /// <summary>
    /// The lean hybrid environment: one shell per system (built by ShellDocBuilder), each with its
    /// own SequenceControlData submodel, and for every active system its nameplate and, when it
    /// owns physical I/O, its interface description and mapping configuration. Returns the
    /// primary shell, the other shells, the sequence submodels and the nameplate/interface
    /// submodels. Without the bootstrap nameplate the primary active system takes the project
    /// shell id and the project SequenceControlData id.
    /// </summary>
    public static Tuple<AasShellDoc, FSharpList<AasShellDoc>, FSharpList<AasSubmodelDoc>, FSharpList<AasSubmodelDoc>> buildLeanHybridEnvironment(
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
        FSharpList<Tuple<string, string, string, string>> flatFileRefs,
        bool includeBootstrapNameplate)
    {
        string pName = ir.ProjectName ?? "";
        string projectGuid = makeUrnSegment("Project", pName);
        string projectUid = ir.ProjectUid ?? "";
        string uLocalGuid = (projectUid.Length >= 16) ? projectUid.Substring(4, 12) : projectUid;
        string langVer = (sdfOpt != null && !string.IsNullOrWhiteSpace(sdfOpt.Value.LanguageVersion))
            ? sdfOpt.Value.LanguageVersion
            : (string.IsNullOrWhiteSpace(ir.LanguageVersion) ? "ds2/v2" : ir.LanguageVersion);

        // Systems are resolved as in buildType2Environment.
        FSharpList<SystemEntry> resolvedSystems;
        if (sdfOpt != null)
        {
            resolvedSystems = ListModule.Map(SystemDeclToTuple.Instance, sdfOpt.Value.Project.Systems);
        }
        else
        {
            var uniqueIr = ListModule.DistinctBy(SystemNameKey.Instance, ListModule.Map(WorkSystemTupler.Instance, ir.Works));
            var namesFromWorks = new FSharpSet<string>(ListModule.Map(KindedNameSelector.Instance, uniqueIr));
            var fromRoles = ListModule.Map(new RoleToKindMapper(ir), ListModule.Filter(new SystemNameNotInSet(namesFromWorks), MapModule.ToList(ir.SystemRoles)));
            resolvedSystems = ListModule.Map(SystemKindPairMapper.Instance, ListModule.Append(uniqueIr, fromRoles));
        }
        FSharpList<SystemEntry> systems = resolvedSystems.IsEmpty
            ? FSharpList<SystemEntry>.Cons(Tuple.Create(string.IsNullOrWhiteSpace(pName) ? "Main" : pName, SystemKind.ActiveSystem, (FSharpOption<SystemDecl>)null), FSharpList<SystemEntry>.Empty)
            : resolvedSystems;

        FSharpList<string> allSysNames = ListModule.Map(SystemEntryNameSelector.Instance, systems);
        IrSystemIndex irIdx = buildIrSystemIndex(allSysNames, ir);

        bool hasExplicitActive = string.Equals(langVer, "ds2/v2")
            ? !ir.ActiveSystems.IsEmpty
            : !ListModule.Choose(ActiveSystemNameSelector.Instance, systems).IsEmpty;
        FSharpList<Tuple<string, bool>> activeFlags = ListModule.MapIndexed(new NameActiveFlagPairer(ir, langVer, hasExplicitActive), systems);
        FSharpMap<string, bool> isActiveBySysName = MapModule.OfList(activeFlags);
        FSharpList<string> activeSysNames = ListModule.Choose(ActiveNameOptionFilter.Instance, activeFlags);
        FSharpOption<string> primaryActiveSysNameOpt = ListModule.TryHead(activeSysNames);

        string primaryShellId = $"urn:melronor:aas:shell:{projectGuid}:{uLocalGuid}";
        string repoSeqSmId = $"urn:melronor:aas:sm:{projectGuid}:SequenceControlData";
        string repoAimcSmId = $"urn:melronor:aas:sm:{projectGuid}:AssetInterfacesMappingConfiguration";

        FSharpMap<string, string> sysShellIdBySysName = MapModule.OfList(ListModule.Map(new SystemShellIdentity(ir, includeBootstrapNameplate, primaryShellId, primaryActiveSysNameOpt), systems));
        var sysStructBySysNameLean = MapModule.OfList(ListModule.Map(new SystemSequenceStructureMapper(ir, irIdx), systems));
        FSharpMap<string, SystemSeqRefIndex> refIndexBySysNameLean = MapModule.Map(new BootstrapNameplateIndexFilter(includeBootstrapNameplate, repoSeqSmId, primaryActiveSysNameOpt), sysStructBySysNameLean);

        // A passive system belongs to the active system that reaches it through calls (or to the
        // single active system); each active system owns its own bindings and those of its passives.
        var reverseCallers = new Dictionary<string, List<string>>(StringComparer.Ordinal);
        foreach (IrWork w in ir.Works)
        {
            foreach (string callee in ListModule.Map(TargetSystemNameSelector.Instance, w.CallBindings))
            {
                if (string.IsNullOrWhiteSpace(callee) || string.Equals(callee, w.SystemName))
                {
                    continue;
                }
                if (!reverseCallers.TryGetValue(callee, out List<string> callers))
                {
                    callers = new List<string>();
                    reverseCallers[callee] = callers;
                }
                if (!callers.Contains(w.SystemName))
                {
                    callers.Add(w.SystemName);
                }
            }
        }
        var passiveOwned = ListModule.Choose(new ReachingPrimaryResolver(primaryActiveSysNameOpt, isActiveBySysName, activeSysNames, reverseCallers), systems);
        FSharpMap<string, FSharpList<Tuple<string, FSharpOption<SystemDecl>>>> passiveByActive = MapModule.OfList(ListModule.Map(PassiveDeclListMapper.Instance, ListModule.GroupBy(PassiveSystemNameSelector.Instance, passiveOwned)));
        var ownedByActive = ListModule.Choose(new PassiveOwnersByActive(isActiveBySysName, passiveByActive), systems);
        FSharpMap<string, FSharpList<IoBindingEntry>> effBindingsMap = MapModule.OfList(ListModule.Map(new SystemIoBindingLoader(ir, irIdx), systems));
        var ownedCollector = new OwnedBindingsCollector(effBindingsMap);
        var activeOwnedBindingsMap = MapModule.OfList(ListModule.Map<Tuple<string, FSharpList<Tuple<string, FSharpOption<SystemDecl>>>>, Tuple<string, FSharpList<IoBindingEntry>>>(
            FuncConvert.FromFunc<Tuple<string, FSharpList<Tuple<string, FSharpOption<SystemDecl>>>>, Tuple<string, FSharpList<IoBindingEntry>>>(g => Tuple.Create(g.Item1, ownedCollector.Invoke(g.Item1, g.Item2))), ownedByActive));
        var hasOwned = new HasOwnedBindingsPredicate(irIdx, activeOwnedBindingsMap);
        var activeHasPhysIoMap = MapModule.OfList(ListModule.Map<Tuple<string, FSharpList<Tuple<string, FSharpOption<SystemDecl>>>>, Tuple<string, bool>>(
            FuncConvert.FromFunc<Tuple<string, FSharpList<Tuple<string, FSharpOption<SystemDecl>>>>, Tuple<string, bool>>(g => Tuple.Create(g.Item1, hasOwned.Invoke(g.Item1, g.Item2))), ownedByActive));

        FSharpOption<AasElementNode> productsNodeOpt = ir.Products.IsEmpty ? null : FSharpOption<AasElementNode>.Some(SubmodelList("Products", "Product", "Products", null, ListModule.Map(ProductSchemaNodeMapper.Instance, ir.Products)));
        AasElementNode userAnnotationsNode = AasElementNode.NewAasSmcQual("UserAnnotations", FSharpOption<string>.Some("User Annotations"),
            FSharpList<Tuple<string, string, string>>.Cons(Tuple.Create("melronor:owner", "xs:string", "user-shared"), FSharpList<Tuple<string, string, string>>.Empty),
            FSharpList<AasElementNode>.Empty);
        FSharpList<Tuple<string, string, string>> compilerDocQuals = FSharpList<Tuple<string, string, string>>.Cons(Tuple.Create("melronor:owner", "xs:string", "ds2-compiler"), FSharpList<Tuple<string, string, string>>.Empty);
        FSharpList<AasElementNode> sourceFiles = ListModule.Map(ArtifactFileNodeMapper.Instance, flatFileRefs);
        bool hasDigitalTwinFile = ListModule.Exists(TwinBindingFilePredicate.Instance, flatFileRefs);
        bool hasExplicitTwin = twinJsonOpt != null && !string.IsNullOrWhiteSpace(twinJsonOpt.Value);
        string activeSystemsCsv = string.Join(",", activeSysNames);

        FSharpList<ShellEntry> entries0 = ListModule.MapIndexed(new ShellDocBuilder(ir, sourceShaOpt, twinShaOpt, twinJsonOpt, includeBootstrapNameplate, pName, langVer, hasExplicitTwin,
            allSysNames, irIdx, hasExplicitActive, primaryActiveSysNameOpt, activeHasPhysIoMap, sysShellIdBySysName, sysStructBySysNameLean, refIndexBySysNameLean,
            productsNodeOpt, userAnnotationsNode, sourceFiles, hasDigitalTwinFile, compilerDocQuals, activeSystemsCsv, repoAimcSmId), systems);

        // Without the bootstrap nameplate, the primary active system is the project itself: its
        // shell takes the project shell id and its sequence submodel the project sequence id.
        string primarySysName = primaryActiveSysNameOpt != null ? primaryActiveSysNameOpt.Value : entries0.Head.Item2;
        if (!includeBootstrapNameplate)
        {
            entries0 = ListModule.Map<ShellEntry, ShellEntry>(FuncConvert.FromFunc<ShellEntry, ShellEntry>(e =>
            {
                if (!string.Equals(e.Item2, primarySysName))
                {
                    return e;
                }
                AasSubmodelDoc sm = e.Item7;
                AasSubmodelDoc repoSm = new AasSubmodelDoc(repoSeqSmId, sm.idShortValue, sm.displayNameValue, sm.semanticIdValue, sm.summaryValue, sm.elementsValue,
                    ListModule.Map(new SubmodelRefUpdater(repoSeqSmId, sm.idValue), sm.structuredElementsValue));
                AasShellDoc sh = e.Item1;
                FSharpList<string> refs = ListModule.Map(FuncConvert.FromFunc<string, string>(r => string.Equals(r, sm.idValue) ? repoSeqSmId : r), sh.submodelRefsValue);
                AasShellDoc repoShell = new AasShellDoc(primaryShellId, makeScopedIdShort("Project", pName), FSharpOption<string>.Some(pName), sh.assetTypeValue, sh.globalAssetIdValue, refs);
                return new ShellEntry(repoShell, e.Item2, e.Item3, e.Item4, e.Item5, e.Item6, repoSm);
            }), entries0);
        }

        // Shell idShorts are made unique over all shells; the renamed shells go back into the entries.
        FSharpList<ShellEntry> entries = ListModule.Map2(ShellDocReplacer.Singleton, ensureUniqueShellIdShorts(ListModule.Map(ShellDocSelector3.ShellDocSelectorInstance, entries0)), entries0);
        FSharpList<AasSubmodelDoc> seqSubmodels = ListModule.Map(SubmodelDocSelector2.SubmodelDocSelectorInstance, entries);
        FSharpMap<string, Tuple<string, int>> portCoordByQualifiedId = BuildSubmodelPortIndex(seqSubmodels);
        FSharpList<AasSubmodelDoc> activeSubmodels = includeBootstrapNameplate
            ? ListModule.Collect(new SubmodelListBuilder(ir, irIdx, activeOwnedBindingsMap, activeHasPhysIoMap, portCoordByQualifiedId), ListModule.Filter(ShellFlagSelector.FlagSelectorInstance, entries))
            : FSharpList<AasSubmodelDoc>.Empty;

        ShellEntry primaryEntry = ListModule.TryFind(new ShellEntryNameMatcher(primarySysName), entries)?.Value ?? entries.Head;
        FSharpList<AasShellDoc> otherShells = ListModule.Choose(new ShellDocExcludingSystemFilter(primaryEntry.Item2), entries);
        FSharpList<AasSubmodelDoc> orderedSeq = FSharpList<AasSubmodelDoc>.Cons(primaryEntry.Item7, ListModule.Choose(new SubmodelDocExcludingSystemFilter(primaryEntry.Item2), entries));
        return new Tuple<AasShellDoc, FSharpList<AasShellDoc>, FSharpList<AasSubmodelDoc>, FSharpList<AasSubmodelDoc>>(primaryEntry.Item1, otherShells, orderedSeq, activeSubmodels);
    }

    [Serializable]
    internal sealed class ShellEntryNameMatcher : FSharpFunc<ShellEntry, bool>
    {
        public string sysName;

        internal ShellEntryNameMatcher(string sysName)
        {
            this.sysName = sysName;
        }

        public override bool Invoke(ShellEntry e) => string.Equals(e.Item2, sysName);
    }
}
