/*
 * Turns the IdShort of a sequence-control data element into a canonical concept key, and turns a
 * semantic URI into a ConceptSpec. Key resolution is a chain.
 * resolveSequenceControlConceptKeyWithParent first applies parent-specific rules. It then hands
 * off to ClassifyCoordinateConcept, then ClassifyTypedConcept, then the generic prefix rules in
 * ClassifyConceptKey. Spec lookup checks the concurrent extension registry first, then fixed URIs
 * and stripped prefixes against the IdShort-keyed map, with Models3D IRIs and a full-URI standard
 * map last. The static map, unit and registry properties read AasRepositoryHelpers.AasSharedData
 * on every access, and ConceptSpec is an immutable record with structural comparison.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class AasxSemantics
{
  /// <summary>Resolve key fallback when the parent is unknown.</summary>
  internal static string ClassifyConceptKey(string k, Microsoft.FSharp.Core.Unit unitVar)
  {
    // Prefix tests run in order and the first match wins. For example, "PortFrame_A" is not caught
    // by "Port_" because its fifth character is 'F', so it reaches the "PortFrame_" test. k must
    // not be null, because the first StartsWith call dereferences it.
    string result;
    // The "_Mutex_" test is a Contains check placed after every prefix test, so "Zone_Mutex_1"
    // still resolves to "Zone".
    if (k.StartsWith("Prop_", StringComparison.Ordinal))
      result = "FlowProperty";
    else if (k.StartsWith("Edge_", StringComparison.Ordinal) || k.StartsWith("CfEdge_", StringComparison.Ordinal))
      result = "Edge";
    else if (k.StartsWith("System_", StringComparison.Ordinal))
      result = "System";
    else if (k.StartsWith("Product_", StringComparison.Ordinal))
      result = "Product";
    else if (k.StartsWith("Port_", StringComparison.Ordinal))
      result = "IoPortBinding";
    else if (k.StartsWith("Twin_", StringComparison.Ordinal))
      result = "TwinInstance";
    else if (k.StartsWith("Joint_", StringComparison.Ordinal))
      result = "Joint";
    else if (k.StartsWith("PortFrame_", StringComparison.Ordinal))
      result = "PortFrame";
    else if (k.StartsWith("Motion_", StringComparison.Ordinal))
      result = "MotionBinding";
    else if (k.StartsWith("Artifact_", StringComparison.Ordinal))
      result = "ArtifactFile";
    else if (k.StartsWith("DigitalFile_", StringComparison.Ordinal))
      result = "DigitalFile";
    else if (k.StartsWith("Interlock_", StringComparison.Ordinal))
      result = "Interlock";
    else if (k.StartsWith("Field_", StringComparison.Ordinal))
      result = "TokenOp";
    else if (k.StartsWith("Zone_", StringComparison.Ordinal))
      result = "Zone";
    else if (k.Contains("_Mutex_", StringComparison.Ordinal))
      result = "Mutex";
    else if (string.IsNullOrWhiteSpace(k))
      result = "Element";
    else
      result = k;
    // An empty or whitespace-only k matches no prefix and becomes "Element". Any other unmatched
    // key is returned unchanged, so "Speed" stays "Speed".
    return result;
  }

  /// <summary>
  /// Parent rules win over the prefix tests below. Axis keys must be exactly "X", "Y" or "Z"
  /// (ordinal, case-sensitive). For example, parent Rotation with "Y" gives "AngleY", and parent
  /// Scale with "Z" gives "VectorZ". Joints, MotionBindings and UserAnnotations parents map every
  /// child regardless of its key. Under MotionBinding only "Source" is special, and other children
  /// fall through to the prefixes.
  /// </summary>
  internal static string ClassifyTypedConcept(FSharpOption<string> parentConceptOpt, string k, Microsoft.FSharp.Core.Unit unitVar)
  {
    bool isAxisKey = string.Equals(k, "X") || string.Equals(k, "Y") || string.Equals(k, "Z");
    if (parentConceptOpt != null)
    {
      var x = parentConceptOpt.Value;
      if (x == "Rotation" && isAxisKey)
        return "Angle" + k;
      if ((x == "Scale" || x == "Axis" || x == "NormalAxis" || x == "PortUpAxis") && isAxisKey)
        return "Vector" + k;
      if (x == "Joints")
        return "Joint";
      if (x == "MotionBindings")
        return "MotionBinding";
      if (x == "MotionBinding" && string.Equals(k, "Source"))
        return "MotionSource";
      if (x == "UserAnnotations")
        return "Note";
    }

    string result;
    // The Flow_, Work_, Call_ and ApiDef_ prefixes are tested only here, ahead of the generic
    // prefix fallback. Null is passed for the F# unit argument.
    if (k.StartsWith("Flow_", StringComparison.Ordinal))
      result = "Flow";
    else if (k.StartsWith("Work_", StringComparison.Ordinal))
      result = "Work";
    else if (k.StartsWith("Call_", StringComparison.Ordinal))
      result = "Call";
    else if (k.StartsWith("ApiDef_", StringComparison.Ordinal))
      result = "ApiDef";
    else
      result = ClassifyConceptKey(k, null);
    return result;
  }

  /// <summary>
  /// Coordinate parents are checked before the typed ones. For example, Pivot with "X" gives
  /// "CoordX", while Pivot with "Name" goes on to ClassifyTypedConcept unchanged.
  /// </summary>
  internal static string ClassifyCoordinateConcept(FSharpOption<string> parentConceptOpt, string k, Microsoft.FSharp.Core.Unit unitVar)
  {
    bool isAxisKey = string.Equals(k, "X") || string.Equals(k, "Y") || string.Equals(k, "Z");
    if (parentConceptOpt != null)
    {
      var x = parentConceptOpt.Value;
      if ((x == "Translation" || x == "Position" || x == "Pivot" || x == "AabbMin" || x == "AabbMax") && isAxisKey)
        return "Coord" + k;
    }
    return ClassifyTypedConcept(parentConceptOpt, k, null);
  }

  /// <summary>
  /// Resolve a sequence-control data element's IdShort to its canonical
  /// concept-key, given the parent AAS-node IdShort (or None if unknown). Rules:
  ///   - Short axis keys (X/Y/Z) are context-ambiguous:
  ///       * inside Rotation → {Angle*};
  ///       * inside Scale, Axis, NormalAxis, PortUpAxis → {Vector*};
  ///       * inside Translation, Position, Pivot, AabbMin, AabbMax → {Coord*}.
  ///   - Special known parents: Products/Product/Systems/Variables/Observes/Apis/Flows/
  ///     Works/Edges/CrossFlowEdges/Sources/Targets/Endpoint/Calls/Predecessors/Interlocks/
  ///     TokenOps/Outputs/Inputs/Mutexes/Members/IoPortBindings/IoPortBinding/
  ///     artifact groups/TwinInstances/PortFrames/PortFrame/StaticAabb/SweptAabb.
  /// </summary>
  [CompilationArgumentCounts(new int[] { 1, 1 })]
  public static string resolveSequenceControlConceptKeyWithParent(
    FSharpOption<string> parentConceptOpt,
    string rawIdShort)
  {
    // A null IdShort becomes "Element" and a non-null one is trimmed, so " X " under Rotation
    // still yields "AngleX". With no parent, null traces through the whole chain and comes back as
    // "Element".
    string trimmed;
    if (rawIdShort == null)
      trimmed = "Element";
    else
      trimmed = rawIdShort.Trim();
    var raw = trimmed;
    if (parentConceptOpt != null)
    {
      // Collection parents return their item concept whatever the child's IdShort is. Endpoint,
      // IoPortBinding, PortFrame and the two Aabb parents only recognise particular children and
      // break out for the rest. When a resolved key is passed as the parent of its own children,
      // the chain composes. PortFrame with "UpAxis" gives "PortUpAxis", whose "X" child gives
      // "VectorX". StaticAabb with "Min" gives "AabbMin", whose "X" child gives "CoordX".
      switch (parentConceptOpt.Value)
      {
        case "Products":
          return "Product";
        case "Product":
          return "PartId";
        case "Systems":
          return "System";
        case "Variables":
          return "Variable";
        case "Observes":
          return "Observe";
        case "Apis":
          return "Api";
        case "Flows":
          return "Flow";
        case "Works":
          return "Work";
        case "Edges":
        case "CrossFlowEdges":
          return "Edge";
        case "Sources":
        case "Targets":
          return "Endpoint";
        case "Endpoint":
          if (raw == "Work")
            return "EndpointWork";
          if (raw == "TokenRole")
            return "EndpointTokenRole";
          break;
        case "Calls":
          return "Call";
        case "Predecessors":
          return "Predecessor";
        case "Interlocks":
          return "Interlock";
        case "TokenOps":
          return "TokenOp";
        case "Outputs":
          return "Output";
        case "Inputs":
          return "Input";
        case "Mutexes":
          // The test is ordinal and case-sensitive, so "Zone1" gives Zone but "zone1" gives Mutex.
          if (raw.StartsWith("Zone", StringComparison.Ordinal))
            return "Zone";
          else
            return "Mutex";
        case "Members":
          return "Member";
        case "IoPortBindings":
          return "IoPortBinding";
        case "IoPortBinding":
          if (raw == "PortName")
            return "IoPortName";
          break;
        case "SourceAndTwinArtifacts":
        case "RuntimeIrAndProofs":
        case "PlcAndHmiDeliverables":
          return "ArtifactFile";
        case "TwinInstances":
          return "TwinInstance";
        case "PortFrames":
          return "PortFrame";
        case "PortFrame":
          if (raw == "UpAxis")
            return "PortUpAxis";
          break;
        case "StaticAabb":
        case "SweptAabb":
          if (raw == "Min")
            return "AabbMin";
          if (raw == "Max")
            return "AabbMax";
          break;
      }
    }
    // The rvelteria chain runs from coordinate parents, to typed parents and prefixes, to the
    // generic prefix fallback.
    return ClassifyCoordinateConcept(parentConceptOpt, raw, null);
  }

  /// <summary>
  /// Each of these three unit getters returns the pair stored in the shared data and does no
  /// caching of its own.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Value)]
  internal static FSharpOption<Tuple<string, string>> msUnitOpt
  {
    get
    {
      return AasRepositoryHelpers.AasSharedData.SecondUnit;
    }
  }

  [CompilationMapping(SourceConstructFlags.Value)]
  internal static FSharpOption<Tuple<string, string>> mmUnitOpt
  {
    get
    {
      return AasRepositoryHelpers.AasSharedData.MillimetreUnit;
    }
  }

  [CompilationMapping(SourceConstructFlags.Value)]
  internal static FSharpOption<Tuple<string, string>> degUnitOpt
  {
    get
    {
      return AasRepositoryHelpers.AasSharedData.DegreeUnit;
    }
  }

  /// <summary>
  /// One built-in catalogue entry keyed by its IdShort: labels and definitions in English, German
  /// and Korean, no IsCaseOf references.
  /// </summary>
  internal static Tuple<string, ConceptSpec> fev(string idShort, string nameEn, string nameDe, string nameKo,
    string defEn, string defDe, string defKo, FSharpOption<string> dataTypeOpt, FSharpOption<Tuple<string, string>> unitOpt)
  {
    // The returned pair is keyed by the same idShort the spec carries. A map built from these
    // entries therefore looks specs up by IdShort.
    return Tuple.Create(idShort, new ConceptSpec(idShort, Tuple.Create(nameEn, nameDe, nameKo),
      Tuple.Create(defEn, defDe, defKo), dataTypeOpt, unitOpt, FSharpList<string>.Empty));
  }

  /// <summary>
  /// Catalogue entry keyed by a semantic identifier, with no unit and no IsCaseOf references.
  /// </summary>
  internal static Tuple<TKey, ConceptSpec> MakeConceptEntry<TKey>(TKey key, string idShort,
    Tuple<string, string, string> names, Tuple<string, string, string> definitions, FSharpOption<string> dataTypeOpt)
  {
    // Unlike fev, the key here is independent of idShort, and the unit is passed as null (F#
    // None).
    return Tuple.Create(key, new ConceptSpec(idShort, names, definitions, dataTypeOpt, null, FSharpList<string>.Empty));
  }

  /// <summary>
  /// Built-in ConceptSpecs keyed by IdShort.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Value)]
  internal static FSharpMap<string, ConceptSpec> conceptSpecMap
  {
    get
    {
      // Every IdShort-keyed lookup in this file reads this map, which is the ImportedConceptSpecs
      // value of the shared data.
      return AasRepositoryHelpers.AasSharedData.ImportedConceptSpecs;
    }
  }

  /// <summary>
  /// Keyed by full URI rather than IdShort, and consulted only as the last step of
  /// ResolveModels3DConceptSpec.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Value)]
  internal static FSharpMap<string, ConceptSpec> idtaStandardConceptSpecMap
  {
    get
    {
      return AasRepositoryHelpers.AasSharedData.BuiltInConceptSpecs;
    }
  }

  /// <summary>
  /// AAS `SubmodelDescriptor.semanticId` 가 이 Submodel IRI 묶음에 속하면 sequence-control 데이터로 판정.
  /// </summary>
  public static bool isSequenceControlDataSemanticUri(string sem)
  {
    // A null URI is treated as empty, and surrounding whitespace is ignored. All tests here are
    // ordinal and case-sensitive, whereas the identifier check further down ignores case for most
    // prefixes.
    string trimmed;
    if (sem == null)
      trimmed = "";
    else
      trimmed = sem.Trim();
    var s = trimmed;
    return string.Equals(s, SequenceControlDataSubmodelUri)
        || s.StartsWith(SequenceControlDataPrefix, StringComparison.Ordinal)
        || string.Equals(s, "https://vallezo.com/smt/SequenceControlData/2/0")
        || s.StartsWith(LegacySequenceControlDataV2Prefix, StringComparison.Ordinal)
        || s.StartsWith("https://admin-shell.io/idta/SequenceControlData/", StringComparison.Ordinal);
  }

  /// <summary>
  /// Key 마다 기대되는 AAS valueType 추정.
  /// </summary>
  public static AasValueType expectedValueTypeForConceptKey(string rawKey)
  {
    // No parent is passed, so axis keys are never context-resolved. For example, "X" stays "X" and
    // is looked up as "X". Only conceptSpecMap is consulted; specs in the extension registry do
    // not affect the result.
    var key = resolveSequenceControlConceptKeyWithParent(null, rawKey);
    var specOpt = MapModule.TryFind(key, conceptSpecMap);
    FSharpOption<string> dataTypeOpt;
    if (specOpt != null)
      dataTypeOpt = specOpt.Value.DataTypeOpt;
    else
      dataTypeOpt = null;
    // A missing spec, a spec without a data type, or any data type not listed below all fall back
    // to XsString.
    if (dataTypeOpt != null)
    {
      switch (dataTypeOpt.Value)
      {
        case "INTEGER_COUNT":
        case "INTEGER_MEASURE":
        case "INTEGER_CURRENCY":
          return AasValueType.XsInt;
        case "REAL_COUNT":
        case "REAL_MEASURE":
        case "REAL_CURRENCY":
          return AasValueType.XsDouble;
        case "BOOLEAN":
          return AasValueType.XsBoolean;
        case "IRI":
          return AasValueType.XsAnyUri;
      }
    }
    return AasValueType.XsString;
  }

  /// <summary>
  /// ConceptSpec을 주입하기 위한 extension 레지스트리.
  /// 빌트인 conceptSpecMap은 변경하지 않으며, tryGetConceptSpec은 extension을 먼저 조회한 뒤 빌트인으로 폴백한다.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Value)]
  internal static ConcurrentDictionary<string, ConceptSpec> externalConceptSpecs
  {
    get
    {
      // The registry lives in the shared data, so entries registered here persist for as long as
      // that shared instance does.
      return AasRepositoryHelpers.AasSharedData.ConceptSpecCache;
    }
  }

  /// <summary>
  /// ConceptSpec을 키 기준으로 extension에 등록한다.
  /// 이전 호출로 등록된 값은 새 값으로 교체한다.
  /// </summary>
  public static void registerExternalConceptSpecs(
    FSharpList<Tuple<string, ConceptSpec>> entries)
  {
    // Entries are applied in list order, so a key repeated in one list keeps its last value. An
    // empty list changes nothing, and existing keys not in the list are kept.
    foreach (var kv in entries)
      externalConceptSpecs[kv.Item1] = kv.Item2;
  }

  /// <summary>
  /// Models3D 관련 IRI를 빌트인 ConceptSpec으로 해석하고, 그 외에는 IDTA 표준 ConceptSpec 맵에서 조회한다.
  /// </summary>
  internal static FSharpOption<ConceptSpec> ResolveModels3DConceptSpec(string u, Microsoft.FSharp.Core.Unit unitVar)
  {
    // The three exact submodel or template URIs all resolve to the spec stored under "Models3D".
    if (string.Equals(u, Models3DSubmodelUri)
        || string.Equals(u, Models3DLegacySubmodelUri)
        || string.Equals(u, Models3DTemplateUri))
      return MapModule.TryFind("Models3D", conceptSpecMap);

    // The remainder after the prefix becomes the lookup key, with "3DModel" renamed to
    // "ModelFile". The remainder is not split on '/'.
    if (u.StartsWith(Models3DPrefix, StringComparison.Ordinal))
    {
      var tail = u.Substring(Models3DPrefix.Length);
      string key;
      if (string.Equals(tail, "3DModel"))
        key = "ModelFile";
      else
        key = tail;

      return MapModule.TryFind(key, conceptSpecMap);
    }

    // Models3DPrefix is tested first, so a URI matching both prefixes takes that earlier branch.
    if (u.StartsWith("https://admin-shell.io/idta/Models3D/", StringComparison.Ordinal))
    {
      // strip the multi-version suffix (.../1/0).
      var idtaTail = u.Substring("https://admin-shell.io/idta/Models3D/".Length);
      string unversioned;
      // Only one exact "/1/0" suffix is removed. For example, ".../Models3D/3DModel/1/0" gives
      // "3DModel" and then "ModelFile". By contrast, "Foo/2/0" keeps its suffix, and its last
      // segment "0" becomes the key.
      if (idtaTail.EndsWith("/1/0", StringComparison.Ordinal))
        unversioned = idtaTail.Substring(0, idtaTail.Length - 4);
      else
        unversioned = idtaTail;

      string lastSegment;
      var i = unversioned.LastIndexOf('/');
      if (i >= 0)
        lastSegment = unversioned.Substring(i + 1);
      else
        lastSegment = unversioned;

      string key;
      if (string.Equals(lastSegment, "3DModel"))
        key = "ModelFile";
      else
        key = lastSegment;

      return MapModule.TryFind(key, conceptSpecMap);
    }

    // Anything matching no Models3D form is looked up as the whole trimmed URI.
    return MapModule.TryFind(u, idtaStandardConceptSpecMap);
  }

  public static FSharpOption<ConceptSpec> tryGetConceptSpec(string conceptUri)
  {
    string s;
    if (conceptUri == null)
      s = "";
    else
      s = conceptUri.Trim();
    var clean = s;
    // The registry is checked before everything else with the exact trimmed URI. A registration
    // therefore overrides any built-in resolution for that URI. A null URI becomes empty and works
    // its way down to the standard-map lookup.
    ConceptSpec external = null;
    if (externalConceptSpecs.TryGetValue(clean, out external))
      return FSharpOption<ConceptSpec>.Some(
        external);
    if (string.Equals(clean, SmtCardinalitySemanticUri))
      return MapModule.TryFind("Cardinality", conceptSpecMap);
    if (string.Equals(clean, SmtAccessModeSemanticUri))
      return MapModule.TryFind("AccessMode", conceptSpecMap);
    if (string.Equals(clean, SmtAllowedValueSemanticUri))
      return MapModule.TryFind("AllowedValue", conceptSpecMap);
    if (string.Equals(clean, SequenceControlDataSubmodelUri)
        || string.Equals(clean, "https://vallezo.com/smt/SequenceControlData/2/0"))
      return MapModule.TryFind("SequenceControlData", conceptSpecMap);
    // For each prefix, the remainder after it is used as the IdShort key without further trimming
    // or splitting. The order of these tests decides the match if two prefixes overlap.
    if (clean.StartsWith(SequenceControlDataPrefix, StringComparison.Ordinal))
      return MapModule.TryFind(
        clean.Substring(SequenceControlDataPrefix.Length), conceptSpecMap);
    if (clean.StartsWith(LegacySequenceControlDataV2Prefix, StringComparison.Ordinal))
      return MapModule.TryFind(
        clean.Substring(LegacySequenceControlDataV2Prefix.Length), conceptSpecMap);
    if (clean.StartsWith(AimcExtensionPrefix, StringComparison.Ordinal))
      return MapModule.TryFind(
        clean.Substring(AimcExtensionPrefix.Length), conceptSpecMap);
    if (clean.StartsWith(QualifierSemanticPrefix, StringComparison.Ordinal))
      return MapModule.TryFind(
        clean.Substring(QualifierSemanticPrefix.Length), conceptSpecMap);
    return ResolveModels3DConceptSpec(clean, null);
  }

  public static bool isBuiltInOrValleZoCdId(string id)
  {
    string trimmed;
    if (id == null)
      trimmed = "";
    else
      trimmed = id.Trim();
    var s = trimmed;
    // The three urn prefixes are compared case-sensitively, and every later test ignores case.
    // CdBaseUrl needs a trailing "/" here, so the bare base URL alone does not pass this test.
    return s.StartsWith("urn:melronor:cd:", StringComparison.Ordinal)
        || s.StartsWith("urn:melronor:aas:concept:", StringComparison.Ordinal)
        || s.StartsWith("urn:melronor:aas:submodel:", StringComparison.Ordinal)
        || s.StartsWith(CdBaseUrl + "/", StringComparison.OrdinalIgnoreCase)
        || s.StartsWith(LegacyCdPrefix, StringComparison.OrdinalIgnoreCase)
        || s.Equals(SequenceControlDataSubmodelUri, StringComparison.OrdinalIgnoreCase)
        || s.Equals("https://vallezo.com/smt/SequenceControlData/2/0", StringComparison.OrdinalIgnoreCase)
        || s.StartsWith(SequenceControlDataPrefix, StringComparison.OrdinalIgnoreCase)
        || s.StartsWith(LegacySequenceControlDataV2Prefix, StringComparison.OrdinalIgnoreCase)
        || s.StartsWith(AimcExtensionPrefix, StringComparison.OrdinalIgnoreCase)
        || s.StartsWith(QualifierSemanticPrefix, StringComparison.OrdinalIgnoreCase)
        || s.StartsWith(DppSubmodelPrefix, StringComparison.OrdinalIgnoreCase)
        || s.StartsWith(MfgQualitySubmodelPrefix, StringComparison.OrdinalIgnoreCase)
        || s.Equals(DppIdtaSupplementalUri, StringComparison.OrdinalIgnoreCase)
        || s.StartsWith("https://admin-shell.io/idta/Models3D", StringComparison.OrdinalIgnoreCase);
  }

  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed partial class ConceptSpec : IEquatable<ConceptSpec>, IStructuralEquatable, IComparable<ConceptSpec>,
    IComparable, IStructuralComparable
  {
    /// <summary>
    /// The backing fields are set only by the constructor and exposed read-only through properties.
    /// fev fills names and definitions as English, German, Korean triples.
    /// expectedValueTypeForConceptKey reads dataTypeOpt as strings such as "REAL_MEASURE".
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string idShort;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Tuple<string, string, string> names;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Tuple<string, string, string> definitions;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> dataTypeOpt;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<Tuple<string, string>> unitOpt;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> isCaseOf;
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string IdShort
    {
      [DebuggerNonUserCode]
      get { return this.idShort; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public Tuple<string, string, string> Names
    {
      [DebuggerNonUserCode]
      get { return this.names; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public Tuple<string, string, string> Definitions
    {
      [DebuggerNonUserCode]
      get { return this.definitions; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public FSharpOption<string> DataTypeOpt
    {
      [DebuggerNonUserCode]
      get { return this.dataTypeOpt; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FSharpOption<Tuple<string, string>> UnitOpt
    {
      [DebuggerNonUserCode]
      get { return this.unitOpt; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public FSharpList<string> IsCaseOf
    {
      [DebuggerNonUserCode]
      get { return this.isCaseOf; }
    }

    [DynamicDependency(
      DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields
        | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
      typeof(ConceptSpec))]
    public ConceptSpec(
      string idShort,
      Tuple<string, string, string> names,
      Tuple<string, string, string> definitions,
      FSharpOption<string> dataTypeOpt,
      FSharpOption<Tuple<string, string>> unitOpt,
      FSharpList<string> isCaseOf)
    {
      this.idShort = idShort;
      this.names = names;
      this.definitions = definitions;
      this.dataTypeOpt = dataTypeOpt;
      this.unitOpt = unitOpt;
      this.isCaseOf = isCaseOf;
    }

    public override string ToString()
    {
      // Formats the record with F#'s "%+A" structured printer, which lists its fields.
      var format = new PrintfFormat<FSharpFunc<ConceptSpec, string>, Microsoft.FSharp.Core.Unit, string, string, ConceptSpec>(
        "%+A");
      return ExtraTopLevelOperators.PrintFormatToString(
        format).Invoke(this);
    }

    /// <summary>
    /// Field ordering is delegated to CompareConceptSpec. The other branches place a null instance
    /// before a non-null one and treat two nulls as equal.
    /// </summary>
    public int CompareTo(ConceptSpec obj)
    {
      if (this != null)
        return CompareConceptSpec(this, obj, null);
      if (obj != null)
        return -1;
      return 0;
    }

    public int CompareTo(object obj)
    {
      // A non-null argument that is not a ConceptSpec makes the cast throw InvalidCastException.
      return CompareTo((ConceptSpec)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
      // Passes both the original object and its cast form on to CompareConceptSpecWith, together
      // with the caller's comparer.
      var optNonNull = (ConceptSpec)obj;
      if (this != null)
        return CompareConceptSpecWith(comp, this, obj, optNonNull, null);
      if ((ConceptSpec)obj != null)
        return -1;
      return 0;
    }

    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
        return GetConceptSpecHash(comp, this, null);
      return 0;
    }

    public sealed override int GetHashCode()
    {
      // Hashes with F#'s generic equality comparer, so the hash follows the same structural rules
      // as the comparer-based Equals.
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(ConceptSpec obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          var clo1 = this;
          // The IdShorts are compared first as a cheap rejection, and the full field comparison in
          // ConceptSpecEquals runs only when they match. A null obj gives false.
          if (string.Equals(clo1.idShort, obj.idShort))
            return
              ConceptSpecEquals(
                this, obj, comp, null);
          else
            return false;
        }

        return false;
      }

      return !(obj != null);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      var tmp2 = this;
      // A null or non-ConceptSpec argument is never equal and gives false.
      var conceptNonNull = obj as ConceptSpec;
      if (conceptNonNull != null) return tmp2.Equals(conceptNonNull, comp);

      return false;
    }
  }
}
