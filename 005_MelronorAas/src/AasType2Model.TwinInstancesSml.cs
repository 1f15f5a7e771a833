/*
 * Builds the TwinInstances list of element nodes and puts it, with fixed and project-derived
 * properties, into a ControlArtifacts collection. buildTwinInstancesSmlCore works out the relevant
 * works, a system name, an owner submodel id and an optional parsed twin JSON document. It then
 * builds either one instance for that system or, in explicit-spec mode, only instances for systems
 * the document gives a root instance. BuildControlArtifacts uses the non-explicit path. Further
 * helpers test submodels for control artifacts, pick active systems, check whether a list holds a
 * name and turn file references into file nodes.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Melronor.Ir;
using Melronor.Runtime;
namespace Melronor.Aas;

public static partial class AasType2Model
{
  /// <summary>
  /// Returns None only in explicit-spec mode when no system qualifies. Otherwise it returns a
  /// TwinInstances list: one instance in default mode, or one per qualifying system in explicit
  /// mode.
  /// </summary>
  internal static FSharpOption<AasElementNode> buildTwinInstancesSmlCore(
    bool requireExplicitSpec,
    bool isPrimaryArtifactOwner,
    FSharpOption<string> ownerArtifactsSmIdOpt,
    FSharpMap<string, string> sysShellIdBySysName,
    FSharpMap<string, SystemSeqRefIndex> refIndexBySysName,
    FSharpList<string> allSysNames,
    FSharpOption<string> sysNameOpt,
    FSharpOption<string> twinJsonOpt,
    ControlProjectIr ir) {
    FSharpList<IrWork> works;
    if (sysNameOpt != null)
    {
      // Works are narrowed only when a system name is given. If no work matches, every work is
      // kept, so the builders never receive an empty set just because the name matched nothing.
      FSharpList<IrWork> matchedWorks = ListModule.Filter<IrWork>(new SystemNameMatcher(sysNameOpt.Value), ir.Works);
      works = matchedWorks.IsEmpty ? ir.Works : matchedWorks;
    }
    else
      works = ir.Works;
    string sysName;
    // The system name falls through several sources: a non-blank argument first, then the head of
    // allSysNames, then a non-blank project name, and finally "Main". For example, no argument, an
    // empty allSysNames and a project name of "  " give "Main".
    if (sysNameOpt != null && !string.IsNullOrWhiteSpace(sysNameOpt.Value))
      sysName = sysNameOpt.Value;
    else
      sysName = allSysNames.IsEmpty ? (string.IsNullOrWhiteSpace(ir.ProjectName) ? "Main" : ir.ProjectName) : ListModule.Head<string>(allSysNames);
    FSharpOption<string> ownerSmIdOpt;
    // A non-blank owner submodel id passed in wins. Otherwise the submodelId from the ref index
    // stored under sysName is used, but only if it is non-blank.
    if (ownerArtifactsSmIdOpt != null && !string.IsNullOrWhiteSpace(ownerArtifactsSmIdOpt.Value))
      ownerSmIdOpt = FSharpOption<string>.Some(ownerArtifactsSmIdOpt.Value);
    else
    {
      FSharpOption<SystemSeqRefIndex> refIndex = MapModule.TryFind<string, SystemSeqRefIndex>(sysName, refIndexBySysName);
      ownerSmIdOpt = refIndex != null && !string.IsNullOrWhiteSpace(refIndex.Value.submodelId) ? FSharpOption<string>.Some(refIndex.Value.submodelId) : (FSharpOption<string>) null;
    }
    string smIdStr;
    // Builders below take a plain string, so a missing owner id becomes the empty string.
    if (ownerSmIdOpt != null)
      smIdStr = ownerSmIdOpt.Value;
    else
      smIdStr = "";
    FSharpOption<JsonObject> twinDoc;
    // Only a non-blank twin text is parsed. A root object is used as it is. A root array whose
    // first element is an object is wrapped as an object under "instances". Any other shape, or a
    // parse exception, leaves no document, so bad JSON never stops the build.
    if (twinJsonOpt != null && !string.IsNullOrWhiteSpace(twinJsonOpt.Value))
    {
      try
      {
        JsonNode jsonNode = JsonNode.Parse(twinJsonOpt.Value, new JsonNodeOptions?(), new JsonDocumentOptions());
        if (jsonNode is JsonObject rootObject)
          twinDoc = FSharpOption<JsonObject>.Some(rootObject);
        else if (jsonNode is JsonArray jsonArray && jsonArray.Count > 0 && jsonArray[0] is JsonObject)
        {
          JsonObject jsonObject = new JsonObject(new JsonNodeOptions?());
          // The builders look for instances under this key, so bare-array input gets the same
          // shape as an object root.
          jsonObject["instances"] = jsonArray.DeepClone();
          twinDoc = FSharpOption<JsonObject>.Some(jsonObject);
        }
        else
          twinDoc = null;
      }
      catch (Exception)
      {
        twinDoc = null;
      }
    }
    else
      twinDoc = null;
    // These twelve keys go, together with the filter and the matcher, to every root-instance
    // lookup and instance builder in both modes.
    FSharpSet<string> validKnownKeys = SetModule.OfList<string>(ListModule.OfArray<string>(new string[12]
    {
      "instanceId",
      "assetId",
      "workId",
      "workUid",
      "system",
      "systemKind",
      "assetTypeId",
      "packageId",
      "hotPlugPoseSync",
      "position",
      "quaternion",
      "scale"
    }));
    FSharpFunc<string, FSharpFunc<JsonObject, bool>> instanceFilter = InstanceFilters.Instance;
    // The matcher is built over all system names, not only sysName.
    FSharpFunc<JsonObject, bool> systemMatcher = new AnySystemNameMatcher(allSysNames);
    FSharpList<string> sysNames;
    if (requireExplicitSpec)
    {
      FSharpList<string> fsharpList;
      // A primary artifact owner with known systems keeps each system the explicit-spec filter
      // accepts, in the order of allSysNames. Any other caller gets at most sysName, and only when
      // ResolveRootInstance finds its root instance in the document.
      if (isPrimaryArtifactOwner && !allSysNames.IsEmpty)
        fsharpList = ListModule.Filter<string>(new ExplicitSpecFilter(allSysNames, ir, twinDoc, validKnownKeys, instanceFilter, systemMatcher), allSysNames);
      else
        fsharpList = ResolveRootInstance(allSysNames, ir, twinDoc, validKnownKeys, instanceFilter, systemMatcher, sysName) != null ? FSharpList<string>.Cons(sysName, FSharpList<string>.Empty) : FSharpList<string>.Empty;
      sysNames = fsharpList;
      // An empty selection means the document specifies nothing for these systems. Returning None
      // instead of an empty list lets the caller leave the element out.
      if (sysNames.IsEmpty)
        return FSharpOption<AasElementNode>.None;
      InstanceNodeBuilder instanceNodeBuilder = new InstanceNodeBuilder(sysShellIdBySysName, refIndexBySysName, allSysNames, ir, works, smIdStr, twinDoc, validKnownKeys, instanceFilter, systemMatcher);
      // MapIndexed hands the builder each system's position and name, so the first system is built
      // with index 0.
      AasElementNode aasElementNode = SubmodelList("TwinInstances", "TwinInstance", "TwinInstances", FSharpOption<string>.Some("3D Twin Instances & Motion Synchronization"), ListModule.MapIndexed<string, AasElementNode>(instanceNodeBuilder, sysNames));
      return FSharpOption<AasElementNode>.Some(aasElementNode);
    }
    else
    {
      // Default mode always yields exactly one instance, built at index 0 for sysName from the
      // narrowed works, whether or not a twin document exists.
      FSharpList<AasElementNode> instanceElems = FSharpList<AasElementNode>.Cons(BuildTwinInstance(sysShellIdBySysName, refIndexBySysName, allSysNames, ir, smIdStr, twinDoc, validKnownKeys, instanceFilter, systemMatcher, 0, sysName, works), FSharpList<AasElementNode>.Empty);
      AasElementNode aasElementNode = SubmodelList("TwinInstances", "TwinInstance", "TwinInstances", FSharpOption<string>.Some("3D Twin Instances & Motion Synchronization"), instanceElems);
      return FSharpOption<AasElementNode>.Some(aasElementNode);
    }
  }

  /// <summary>
  /// The TwinInstances list of one artifact owner: without an explicit spec the list always holds
  /// the owner system's instance.
  /// </summary>
  internal static AasElementNode buildTwinInstancesSml(FSharpOption<string> ownerArtifactsSmIdOpt, FSharpMap<string, string> sysShellIdBySysName, FSharpMap<string, SystemSeqRefIndex> refIndexBySysName, FSharpList<string> allSysNames, FSharpOption<string> sysNameOpt, FSharpOption<string> twinJsonOpt, ControlProjectIr ir) =>
    buildTwinInstancesSmlCore(false, false, ownerArtifactsSmIdOpt, sysShellIdBySysName, refIndexBySysName, allSysNames, sysNameOpt, twinJsonOpt, ir).Value;

  /// <summary>
  /// The TwinInstances list only for systems the twin document gives a root instance; None when
  /// it gives none.
  /// </summary>
  internal static FSharpOption<AasElementNode> tryBuildExplicitTwinInstancesSml(bool isPrimaryArtifactOwner, FSharpOption<string> ownerArtifactsSmIdOpt, FSharpMap<string, string> sysShellIdBySysName, FSharpMap<string, SystemSeqRefIndex> refIndexBySysName, FSharpList<string> allSysNames, FSharpOption<string> sysNameOpt, FSharpOption<string> twinJsonOpt, ControlProjectIr ir) =>
    buildTwinInstancesSmlCore(true, isPrimaryArtifactOwner, ownerArtifactsSmIdOpt, sysShellIdBySysName, refIndexBySysName, allSysNames, sysNameOpt, twinJsonOpt, ir);

  /// <summary>
  /// True as soon as one structured element of the submodel satisfies ControlArtifactPredicate; a
  /// submodel with no structured elements gives false.
  /// </summary>
  public static bool hasControlArtifacts(AasSubmodelDoc sm) =>
    ListModule.Exists<AasElementNode>(ControlArtifactPredicate.Instance, sm.structuredElementsValue);

  public static FSharpList<string> extractActiveSystemsByControlArtifacts(
    FSharpList<AasSubmodelDoc> submodels)
  {
    // Each submodel yields at most one binding. Only when no submodel yields one are the
    // per-submodel name lists gathered and joined instead.
    FSharpList<string> smBindings = ListModule.Choose<AasSubmodelDoc, string>(ActiveSystemSelector.Instance, submodels);
    return !smBindings.IsEmpty ? smBindings : ListModule.Collect<AasSubmodelDoc, string>(ActiveSystemCollector.Instance, submodels);
  }

  /// <summary>
  /// Walks the list from the head and returns true at the first element equal to sn under ordinal
  /// string equality; an empty list, or reaching the end, gives false.
  /// </summary>
  internal static bool ListContainsSysName<T>(string sn, T e, FSharpList<string> xs1)
  {
    while (true)
    {
      if (xs1.IsEmpty)
        return false;
      FSharpList<string> tail = xs1.TailOrNull;
      if (!(xs1.Head != sn))
        return true;
      xs1 = tail;
    }
  }

  internal static AasElementNode BuildControlArtifacts(
    ControlProjectIr ir,
    VerificationReport verReport,
    SandboxPromotionResult promo,
    FSharpOption<string> sourceShaOpt,
    FSharpOption<string> twinShaOpt,
    FSharpOption<string> twinJsonOpt,
    string pName,
    string langVer,
    string targetProf,
    FSharpList<string> allSysNames,
    FSharpMap<string, string> sysShellIdBySysNameType2,
    FSharpMap<string, SystemSeqRefIndex> refIndexBySysNameType2,
    FSharpList<Tuple<string, string, string>> type2CompilerQuals,
    FSharpList<AasElementNode> seqBoundArtifactFiles,
    string ownerSmId,
    string sysName) {
    // The owner submodel id and system name are passed explicitly, so the fallbacks inside the
    // core apply only if they are blank.
    AasElementNode twinInstancesElem = buildTwinInstancesSml(FSharpOption<string>.Some(ownerSmId), sysShellIdBySysNameType2, refIndexBySysNameType2, allSysNames, FSharpOption<string>.Some(sysName), twinJsonOpt, ir);
    string idShort = "ControlArtifacts";
    FSharpOption<string> description = FSharpOption<string>.Some("Control Model, Twin & PLC Artifacts");
    FSharpList<Tuple<string, string, string>> quals = type2CompilerQuals;
    ListCollector<AasElementNode> listCollector = new ListCollector<AasElementNode>();
    // These three values are constant for every artifact collection built here.
    listCollector.Add(propStr("ArtifactGroupId", null, "DS2-ART-01-RUNTIME-PROOFS"));
    listCollector.Add(propStr("ArtifactState", null, "Released"));
    listCollector.Add(propStr("AuthoringState", null, "COMPILED"));
    // The project name property is left out when the name is blank.
    if (!string.IsNullOrWhiteSpace(pName))
      listCollector.Add(propStr("ProjectName", null, pName));
    listCollector.Add(propStr("LanguageVersion", null, langVer));
    FSharpList<string> activeSystems = ir.ActiveSystems;
    // Active systems are joined without spaces, so ["A","B"] becomes "A,B". The property is
    // omitted for an empty list.
    if (!activeSystems.IsEmpty)
      listCollector.Add(propStr("ActiveSystems", null, string.Join(",", (IEnumerable<string>) activeSystems)));
    // Each hash is added only when present and non-blank, after stripShaPrefix has been applied.
    if (sourceShaOpt != null && !string.IsNullOrWhiteSpace(sourceShaOpt.Value))
      listCollector.Add(propStr("SourceSha256", null, stripShaPrefix(sourceShaOpt.Value)));
    if (twinShaOpt != null && !string.IsNullOrWhiteSpace(twinShaOpt.Value))
      listCollector.Add(propStr("TwinBindingSha256", null, stripShaPrefix(twinShaOpt.Value)));
    string propertyName = "EvidenceStatus";
    string evidenceStatus = verReport.EvidenceStatus;
    string str;
    // A report with no evidence status is recorded as "NOT_RUN".
    if (evidenceStatus != null)
      str = evidenceStatus;
    else
      str = "NOT_RUN";
    listCollector.Add(propStr(propertyName, null, str));
    listCollector.Add(propStr("ActiveSandboxVersion", null, promo.targetVersion));
    listCollector.Add(propStr("TargetPlcProfile", null, targetProf));
    // The order of Add calls fixes the order of children in the collection. The twin instances
    // follow the scalar properties.
    listCollector.Add(twinInstancesElem);
    // The source/twin and PLC/HMI lists are always emitted empty. Only the runtime proofs list
    // carries the sequence-bound files.
    listCollector.Add(SubmodelList("SourceAndTwinArtifacts", "ArtifactFile", "SourceAndTwinArtifacts", FSharpOption<string>.Some("DS2 Source, 3D Twin Binding & UI Session"), FSharpList<AasElementNode>.Empty));
    listCollector.Add(SubmodelList("RuntimeIrAndProofs", "ArtifactFile", "RuntimeIrAndProofs", FSharpOption<string>.Some("Sealed SDF, Execution Plan IR, 3D Twin Scene & Verification Proofs"), seqBoundArtifactFiles));
    listCollector.Add(SubmodelList("PlcAndHmiDeliverables", "ArtifactFile", "PlcAndHmiDeliverables", FSharpOption<string>.Some("IEC 61131-3 PLC Codegen, LS XG5000 & HMI/SCADA Deliverables"), FSharpList<AasElementNode>.Empty));
    // ensureUniqueSiblings is applied to the finished child list before it is wrapped with the
    // compiler qualifiers.
    return AasElementNode.NewAasSmcQual(idShort, description, quals, ensureUniqueSiblings(listCollector.Close()));
  }

  /// <summary>
  /// Same linear scan as ListContainsSysName: true at the first element equal to sysName, false for
  /// an empty list.
  /// </summary>
  internal static bool ListHasSysName<T>(string sysName, T e, FSharpList<string> xs1)
  {
    while (true)
    {
      if (xs1.IsEmpty)
        return false;
      FSharpList<string> tail = xs1.TailOrNull;
      if (!(xs1.Head != sysName))
        return true;
      xs1 = tail;
    }
  }

  /// <summary>
  /// Linear scan from the head; it stops with true at the first match and ends with false once the
  /// list is exhausted.
  /// </summary>
  internal static bool ListIncludesSysName<T>(string sysName, T e, FSharpList<string> xs1)
  {
    while (true)
    {
      if (xs1.IsEmpty)
        return false;
      FSharpList<string> tail = xs1.TailOrNull;
      if (!(xs1.Head != sysName))
        return true;
      xs1 = tail;
    }
  }

  internal static FSharpList<AasElementNode> BuildArtifactFileNodes(
    FSharpMap<string, FSharpList<Tuple<string, string, string, string>>> fileRefsBySmBinding,
    string smBinding)
  {
    // A binding with no entry in the map yields an empty list. Otherwise each four-part file
    // reference becomes one node through AasFileNodeFactory, keeping the stored order.
    FSharpOption<FSharpList<Tuple<string, string, string, string>>> fileRefs = MapModule.TryFind<string, FSharpList<Tuple<string, string, string, string>>>(smBinding, fileRefsBySmBinding);
    if (fileRefs == null)
      return FSharpList<AasElementNode>.Empty;
    return ListModule.Map<Tuple<string, string, string, string>, AasElementNode>(AasFileNodeFactory.Instance, fileRefs.Value);
  }
}
