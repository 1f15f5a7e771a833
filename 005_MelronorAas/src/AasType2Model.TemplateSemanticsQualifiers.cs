/*
 * Works out the template semantic id for a submodel element from its owning submodel's semantic id
 * and its idShort, and builds the qualifier list for submodels and elements.
 * resolveTemplateElementSemantics trims the submodel id and hands it to ResolveSubmodelElementUri.
 * That method picks one per-template resolver by the submodel id and returns an optional URI plus
 * a list of supplemental key groups. GetDefaultQualifiers gives the base qualifiers for a submodel
 * id. AddQualifiersToJson filters such a base list, adds Submodel Template cardinality,
 * access-mode and allowed-value qualifiers from templateCardinalityForConcept and
 * templateAllowedValueForConcept, and writes the array into a JSON object.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;


namespace Melronor.Aas
{
public static partial class AasType2Model
{
   /// <summary>
   /// Resolves an element idShort inside the mapping-configuration submodel. Every branch here
   /// returns an empty key-group list, and a missing match returns null as the first item, which is
   /// the F# None. Exact names are tested before the two prefix rules.
   /// </summary>
   internal static Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>> ResolveMappingConfigurationUri(string cleanId, Unit unitVar)
  {
    // The static string.Equals is an ordinal, case-sensitive compare and accepts null. So
    // "mappingConfigurations" in lower case falls through every test and resolves to None.
    if (string.Equals(cleanId, "MappingConfigurations"))
    {
      // @contract TagMapping.MappingConfigurations [https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/MappingConfigurations]
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some("https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/MappingConfigurations"), ListModule.Empty<FSharpList<string>>());
    }
    if (string.Equals(cleanId, "InterfaceReference"))
    {
      // @contract TagMapping.InterfaceReference [https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/InterfaceReference]
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some("https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/InterfaceReference"), ListModule.Empty<FSharpList<string>>());
    }
    if (string.Equals(cleanId, "MappingSourceSinkRelations"))
    {
      // @contract TagMapping.MappingSourceSinkRelations [https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/MappingSourceSinkRelations]
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some("https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/MappingSourceSinkRelations"), ListModule.Empty<FSharpList<string>>());
    }
    // These element names have no standard concept, so they share one project namespace. The
    // idShort is appended to that namespace as is, for example "WorkId" becomes that base plus
    // "WorkId".
    bool equalsResult_3 = string.Equals(cleanId, "HotPlaneBuffer") ? true : (string.Equals(cleanId, "HotPlaneLatestScan")) ? true : (string.Equals(cleanId, "IoBindingCount")) ? true : (string.Equals(cleanId, "HmiRegionContract")) ? true : (string.Equals(cleanId, "DirectPhysicalOutputWriteTags")) ? true : (string.Equals(cleanId, "LogicalPort")) ? true : (string.Equals(cleanId, "WorkId")) ? true : (string.Equals(cleanId, "SensorInputAddress")) ? true : (string.Equals(cleanId, "ActuatorOutputAddress")) ? true : (string.Equals(cleanId, "PhaseRegisterAddress")) ? true : (string.Equals(cleanId, "OpcUaNodeId")) ? true : (string.Equals(cleanId, "EndpointBaseUrl")) ? true : (string.Equals(cleanId, "BindingState"));
    if (equalsResult_3)
    {
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some("https://vallezo.example/aas/aimc/1/0/" + cleanId), ListModule.Empty<FSharpList<string>>());
    }
    // cleanId must be non-null from here on, since StartsWith is called on it. Any idShort such as
    // "Rel_3" maps to the single relation concept, so all numbered relations share one semantic
    // id.
    if (cleanId.StartsWith("Rel_", StringComparison.Ordinal))
    {
      // @contract TagMapping.MappingSourceSinkRelation [https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/MappingSourceSinkRelation]
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some("https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/MappingSourceSinkRelation"), ListModule.Empty<FSharpList<string>>());
    }
    // This test runs only after the "Rel_" test, so an id starting with "Rel_" never reaches it.
    // An id like "Mapping_A" gets the per-section concept.
    if (cleanId.StartsWith("Mapping_", StringComparison.Ordinal))
    {
      // @contract TagMapping.Section [https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/MappingConfiguration]
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some("https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/MappingConfiguration"), ListModule.Empty<FSharpList<string>>());
    }
    // A null first item tells the caller that no template semantic id is known for this element.
    return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(null, ListModule.Empty<FSharpList<string>>());
  }
   /// <summary>
   /// Resolves an element idShort inside a Models3D submodel. Each name is an exact, case-sensitive
   /// match, and every branch returns an empty key-group list. Because the tests are exact, their
   /// order among themselves does not change the result.
   /// </summary>
   internal static Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>> ResolveModels3DUri(string cleanId, Unit unitVar)
  {
    if (string.Equals(cleanId, "Model3D"))
    {
      // @contract TagMapping.Models3D.Submodel [https://admin-shell.io/idta/Models3D/Model3D/1/0]
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some("https://admin-shell.io/idta/Models3D/Model3D/1/0"), ListModule.Empty<FSharpList<string>>());
    }
    if (string.Equals(cleanId, "ModelFile"))
    {
      // @contract TagMapping.ModelFile [https://admin-shell.io/idta/Models3D/3DModel/1/0]
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some("https://admin-shell.io/idta/Models3D/3DModel/1/0"), ListModule.Empty<FSharpList<string>>());
    }
    if (string.Equals(cleanId, "File"))
    {
      // @contract TagMapping.ModelFile.File [https://admin-shell.io/idta/Models3D/Model3D/File/1/0]
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some("https://admin-shell.io/idta/Models3D/Model3D/File/1/0"), ListModule.Empty<FSharpList<string>>());
    }
    if (string.Equals(cleanId, "FileId"))
    {
      // @contract TagMapping.ModelFile.FileId [https://admin-shell.io/idta/Models3D/Model3D/File/FileId/1/0]
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some("https://admin-shell.io/idta/Models3D/Model3D/File/FileId/1/0"), ListModule.Empty<FSharpList<string>>());
    }
    if (string.Equals(cleanId, "IsPrimary"))
    {
      // @contract TagMapping.ModelFile.FileId_IsPrimary [https://admin-shell.io/idta/Models3D/Model3D/File/FileId/IsPrimary/1/0]
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some("https://admin-shell.io/idta/Models3D/Model3D/File/FileId/IsPrimary/1/0"), ListModule.Empty<FSharpList<string>>());
    }
    if (string.Equals(cleanId, "FileIdentifier"))
    {
      // @contract TagMapping.ModelFile.FileId_FileIdentifier [https://admin-shell.io/idta/Models3D/Model3D/File/FileId/FileIdentifier/1/0]
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some("https://admin-shell.io/idta/Models3D/Model3D/File/FileId/FileIdentifier/1/0"), ListModule.Empty<FSharpList<string>>());
    }
    if (string.Equals(cleanId, "FileVersion"))
    {
      // @contract TagMapping.FileVersion [https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/1/0]
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some("https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/1/0"), ListModule.Empty<FSharpList<string>>());
    }
    // "FileVersionId" is matched here with a lowercase "d", while the URI it returns ends in
    // "FileVersionID".
    if (string.Equals(cleanId, "FileVersionId"))
    {
      // @contract TagMapping.FileVersion.FileVersionID [https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/FileVersionID/1/0]
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some("https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/FileVersionID/1/0"), ListModule.Empty<FSharpList<string>>());
    }
    if (string.Equals(cleanId, "DigitalFile"))
    {
      // @contract TagMapping.FileVersion.DigitalFile [https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/DigitalFile/1/0]
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some("https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/DigitalFile/1/0"), ListModule.Empty<FSharpList<string>>());
    }
    if (string.Equals(cleanId, "Marking_3DModel"))
    {
      // @contract TagMapping.Marking3DModel [https://admin-shell.io/idta/Models3D/Marking_3DModel/1/0]
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some("https://admin-shell.io/idta/Models3D/Marking_3DModel/1/0"), ListModule.Empty<FSharpList<string>>());
    }
    if (string.Equals(cleanId, "FileMetaData"))
    {
      // @contract TagMapping.FileMetaData [https://admin-shell.io/idta/Models3D/FileMetaData/1/0]
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some("https://admin-shell.io/idta/Models3D/FileMetaData/1/0"), ListModule.Empty<FSharpList<string>>());
    }
    if (string.Equals(cleanId, "FileFormat"))
    {
      // @contract TagMapping.FileFormat [https://admin-shell.io/idta/Models3D/FileFormat/1/0]
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some("https://admin-shell.io/idta/Models3D/FileFormat/1/0"), ListModule.Empty<FSharpList<string>>());
    }
    if (string.Equals(cleanId, "Title"))
    {
      // @contract TagMapping.Title [https://admin-shell.io/idta/Models3D/Title/1/0]
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some("https://admin-shell.io/idta/Models3D/Title/1/0"), ListModule.Empty<FSharpList<string>>());
    }
    // These three names have no concept of their own. They are appended to the Models3D base, so
    // "UpAxis" becomes that base followed by "UpAxis".
    bool equalsResult_13 = string.Equals(cleanId, "FormatVersion") ? true : string.Equals(cleanId, "UnitSystem") ? true : string.Equals(cleanId, "UpAxis");
    if (equalsResult_13)
    {
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some("https://admin-shell.io/idta/Models3D/1/0/" + cleanId), ListModule.Empty<FSharpList<string>>());
    }
    // Any other idShort, including "file" in lower case, gets None.
    return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(null, ListModule.Empty<FSharpList<string>>());
  }
   /// <summary>
   /// Dispatches on the trimmed submodel semantic id, in a fixed order: Asset Interfaces
   /// Description, mapping configuration, Models3D, sequence-control data, the two project template
   /// prefixes, then the project's own URN submodels. The first family that matches decides the
   /// result, and later families are not tried. parentIdShortOpt is used only by the
   /// interface-description resolver, and parentConceptOpt only by the sequence-control branch.
   /// </summary>
   internal static Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>> ResolveSubmodelElementUri(FSharpOption<string> parentIdShortOpt, FSharpOption<string> parentConceptOpt, string cleanSmSem, string cleanId, Unit unitVar)
  {
    // Both the 1/1 and the 1/0 interface-description ids resolve the same way.
    bool equalsResult = string.Equals(cleanSmSem, "https://admin-shell.io/idta/AssetInterfacesDescription/1/1/Submodel") ? true : string.Equals(cleanSmSem, "https://admin-shell.io/idta/AssetInterfacesDescription/1/0/Submodel");
    if (equalsResult)
    {
      return ResolveWotTermIds(parentIdShortOpt, cleanId, null);
    }
    bool equalsResult_1 = string.Equals(cleanSmSem, "https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/1/0/Submodel");
    if (equalsResult_1)
    {
      return ResolveMappingConfigurationUri(cleanId, null);
    }
    // The prefix test already covers both exact ids before it. Any id starting with the Models3D
    // base, under any version path, goes to ResolveModels3DUri.
    bool equalsResult_2 = string.Equals(cleanSmSem, "https://admin-shell.io/idta/Models3D/1/0") ? true : string.Equals(cleanSmSem, "https://admin-shell.io/idta/Models3D/1/0/Submodel") ? true : cleanSmSem.StartsWith("https://admin-shell.io/idta/Models3D/", StringComparison.Ordinal);
    if (equalsResult_2)
    {
      return ResolveModels3DUri(cleanId, null);
    }
    bool isSeqSem = AasxSemantics.isSequenceControlDataSemanticUri(cleanSmSem);
    if (isSeqSem)
    {
      // The concept key comes from the parent concept together with the idShort, so the same
      // idShort can map to different keys under different parents. The key, not the raw idShort,
      // is appended to the sequence-control template base.
      string conceptKey = AasxSemantics.resolveSequenceControlConceptKeyWithParent(parentConceptOpt, cleanId);
      string tag = "https://vallezo.example/smt/SequenceControlData/1/0/" + conceptKey;
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some(tag), ListModule.Empty<FSharpList<string>>());
    }
    // For product-passport submodels the element idShort is appended to the same prefix that
    // identified the submodel. For example, idShort "Carbon" gets that prefix plus "Carbon".
    bool isDppSM = cleanSmSem.StartsWith("https://vallezo.example/smt/DigitalProductPassport/1/0/", StringComparison.Ordinal);
    if (isDppSM)
    {
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some("https://vallezo.example/smt/DigitalProductPassport/1/0/" + cleanId), ListModule.Empty<FSharpList<string>>());
    }
    bool isMGQM = cleanSmSem.StartsWith("https://vallezo.example/smt/ManufacturingGenealogyAndQuality/1/0/", StringComparison.Ordinal);
    if (isMGQM)
    {
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some("https://vallezo.example/smt/ManufacturingGenealogyAndQuality/1/0/" + cleanId), ListModule.Empty<FSharpList<string>>());
    }
    bool isKnown = cleanSmSem.StartsWith("urn:melronor:aas:submodel:", StringComparison.Ordinal);
    if (isKnown)
    {
      // The idShort is first scoped with the "CD" tag by makeScopedIdShort. The result is then
      // placed after the concept-description URN prefix.
      string shortId = makeScopedIdShort("CD", cleanId);
      return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(FSharpOption<string>.Some("urn:melronor:cd:" + shortId), ListModule.Empty<FSharpList<string>>());
    }
    // Submodels outside every family listed above give their elements no semantic id.
    return new Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>>(null, ListModule.Empty<FSharpList<string>>());
  }
   /// <summary>
   /// The template semantic id of an element and its supplemental key groups, from the owning
   /// submodel's trimmed semantic id and the element's scoped idShort.
   /// </summary>
   internal static Tuple<FSharpOption<string>, FSharpList<FSharpList<string>>> resolveTemplateElementSemantics(string smSem, FSharpOption<string> parentIdShortOpt, FSharpOption<string> parentConceptOpt, string idShort)
  {
    // A null smSem is treated as an empty string, and surrounding whitespace is trimmed, so " X "
    // and "X" resolve alike. The idShort is passed through untrimmed. The final argument fills the
    // unused unit parameter.
    return ResolveSubmodelElementUri(parentIdShortOpt, parentConceptOpt, (smSem ?? "").Trim(), idShort, null);
  }
   /// <summary>
   /// The qualifiers written on a submodel, from its trimmed semantic id (a missing one counts as
   /// empty).
   /// </summary>
   internal static FSharpList<Tuple<string, string, string>> submodelQualifiers(AasSubmodelDoc sm)
  {
    // A null semanticIdValue becomes an empty string. An empty id matches none of the known
    // prefixes or ids, so such a submodel gets the default owner qualifier.
    return GetDefaultQualifiers(sm.semanticIdValue == null ? "" : sm.semanticIdValue.Trim(), null);
  }
   /// <summary>
   /// Submodels following a recognised public or project template get no extra qualifiers. Every
   /// other semantic id, including an empty one, gets exactly one owner qualifier, typed xs:string.
   /// The comparisons are ordinal and case-sensitive.
   /// </summary>
   internal static FSharpList<Tuple<string, string, string>> GetDefaultQualifiers(string sem, Unit unitVar)
  {
    // Some entries are prefix tests and others are exact ids. The exact documentation id is
    // already covered by the vdi prefix test before it, so it never changes the outcome.
    bool isKnownSm = sem.StartsWith("https://admin-shell.io/idta/nameplate/", StringComparison.Ordinal) ? true : sem.StartsWith("https://admin-shell.io/idta/AssetInterfacesDescription/", StringComparison.Ordinal) ? true : sem.StartsWith("https://admin-shell.io/idta/AssetInterfacesMappingConfiguration/", StringComparison.Ordinal) ? true : sem.StartsWith("https://admin-shell.io/idta/Models3D", StringComparison.Ordinal) ? true : sem.StartsWith("https://admin-shell.io/vdi/2770/", StringComparison.Ordinal) ? true : string.Equals(sem, "https://admin-shell.io/idta/cds/dppMetadata/1") ? true : string.Equals(sem, "https://admin-shell.io/idta/HierarchicalStructures/1/1/Submodel") ? true : string.Equals(sem, "https://admin-shell.io/idta/ExecutedProcesses/1/0") ? true : string.Equals(sem, "0173-1#01-AHX837#002") ? true : string.Equals(sem, "https://admin-shell.io/ZVEI/TechnicalData/Submodel/1/2") ? true : string.Equals(sem, "0173-1#01-AHF578#003") ? true : string.Equals(sem, "https://admin-shell.io/vdi/2770/1/0/Documentation") ? true : string.Equals(sem, "https://admin-shell.io/idta/MaintenanceInstructions/1/0") ? true : string.Equals(sem, "https://admin-shell.io/idta/PredictiveMaintenance/1/0") ? true : sem.StartsWith("https://vallezo.example/smt/DigitalProductPassport/1/0/", StringComparison.Ordinal) ? true : sem.StartsWith("https://vallezo.example/smt/ManufacturingGenealogyAndQuality/1/0/", StringComparison.Ordinal) ? true : sem.StartsWith("https://admin-shell.io/idta/CarbonFootprint/", StringComparison.Ordinal);
    if (isKnownSm)
    {
      return ListModule.Empty<Tuple<string, string, string>>();
    }
    else
    {
      // The tuple order is (type, valueType, value). This matches how AddQualifiersToJson reads
      // Item1 as the type and Item3 as the value.
      Tuple<string, string, string>[] values = new Tuple<string, string, string>[] { new Tuple<string, string, string>("melronor:owner", "xs:string", "ds2-compiler") };
      return ListModule.OfArray(values);
    }
  }
   /// <summary>
   /// Maps a sequence-control concept key to a Submodel Template cardinality in three tiers.
   /// Repeatable structural concepts get "ZeroToMany", required scalar properties get "One", and
   /// any other key, including an unknown or empty one, gets "ZeroToOne". For example, "Work" gives
   /// ZeroToMany, "WorkName" gives One and "UserAnnotations" gives ZeroToOne.
   /// </summary>
   internal static string templateCardinalityForConcept(string conceptKey)
  {
    bool equalsResult_171 = string.Equals(conceptKey, "Product") ? true : string.Equals(conceptKey, "PartId") ? true : string.Equals(conceptKey, "System") ? true : string.Equals(conceptKey, "Variable") ? true : string.Equals(conceptKey, "Observe") ? true : string.Equals(conceptKey, "Api") ? true : string.Equals(conceptKey, "ApiDef") ? true : string.Equals(conceptKey, "Flow") ? true : string.Equals(conceptKey, "FlowProperty") ? true : string.Equals(conceptKey, "Work") ? true : string.Equals(conceptKey, "Edge") ? true : string.Equals(conceptKey, "Endpoint") ? true : string.Equals(conceptKey, "Call") ? true : string.Equals(conceptKey, "Predecessor") ? true : string.Equals(conceptKey, "Interlock") ? true : string.Equals(conceptKey, "TokenOp") ? true : string.Equals(conceptKey, "Output") ? true : string.Equals(conceptKey, "Input") ? true : string.Equals(conceptKey, "Mutex") ? true : string.Equals(conceptKey, "Zone") ? true : string.Equals(conceptKey, "Member") ? true : string.Equals(conceptKey, "IoPortBinding") ? true : string.Equals(conceptKey, "TwinInstance") ? true : string.Equals(conceptKey, "PortFrame") ? true : string.Equals(conceptKey, "Joint") ? true : string.Equals(conceptKey, "MotionBinding") ? true : string.Equals(conceptKey, "ArtifactFile") ? true : string.Equals(conceptKey, "Note");
    if (equalsResult_171)
    {
      return "ZeroToMany";
    }
    // This tier is checked only after the ZeroToMany list, so a key present in both lists would
    // get ZeroToMany. "DigitalFile" here is a concept key, separate from the Models3D idShort of
    // the same name.
    bool equalsResult_5 = string.Equals(conceptKey, "LanguageVersion") ? true : string.Equals(conceptKey, "ProjectName") ? true : string.Equals(conceptKey, "ProjectUid") ? true : string.Equals(conceptKey, "ActiveSystems") ? true : string.Equals(conceptKey, "IrSchemaVersion") ? true : string.Equals(conceptKey, "WorkCount") ? true : string.Equals(conceptKey, "EdgeCount") ? true : string.Equals(conceptKey, "ExecPlanStatus") ? true : string.Equals(conceptKey, "ExecPlanInstrCount") ? true : string.Equals(conceptKey, "SystemName") ? true : string.Equals(conceptKey, "RelativeRole") ? true : string.Equals(conceptKey, "IsActive") ? true : string.Equals(conceptKey, "FlowName") ? true : string.Equals(conceptKey, "WorkName") ? true : string.Equals(conceptKey, "IoPortName") ? true : string.Equals(conceptKey, "TargetWork") ? true : string.Equals(conceptKey, "SignalValue") ? true : string.Equals(conceptKey, "InstanceId") ? true : string.Equals(conceptKey, "BoundSystem") ? true : string.Equals(conceptKey, "AssetTypeId") ? true : string.Equals(conceptKey, "PortName") ? true : string.Equals(conceptKey, "JointName") ? true : string.Equals(conceptKey, "JointType") ? true : string.Equals(conceptKey, "BindingMode") ? true : string.Equals(conceptKey, "MotionSource") ? true : string.Equals(conceptKey, "TargetJoint") ? true : string.Equals(conceptKey, "CoordX") ? true : string.Equals(conceptKey, "CoordY") ? true : string.Equals(conceptKey, "CoordZ") ? true : string.Equals(conceptKey, "AngleX") ? true : string.Equals(conceptKey, "AngleY") ? true : string.Equals(conceptKey, "AngleZ") ? true : string.Equals(conceptKey, "VectorX") ? true : string.Equals(conceptKey, "VectorY") ? true : string.Equals(conceptKey, "VectorZ") ? true : string.Equals(conceptKey, "AabbMin") ? true : string.Equals(conceptKey, "AabbMax") ? true : string.Equals(conceptKey, "DigitalFile") ? true : string.Equals(conceptKey, "Sha256") ? true : string.Equals(conceptKey, "ArtifactGroupId") ? true : string.Equals(conceptKey, "ArtifactState");
    if (equalsResult_5)
    {
      return "One";
    }
    else
    {
      return "ZeroToOne";
    }
  }
   /// <summary>
   /// Gives an anchored regular expression listing the permitted values for a concept key, or null
   /// (F# None) when the key is unrestricted. Only one branch can match, since each is an exact
   /// compare on a different key.
   /// </summary>
   internal static FSharpOption<string> templateAllowedValueForConcept(string conceptKey)
  {
    if (string.Equals(conceptKey, "LanguageVersion"))
    {
      // The ^ and $ anchors make the pattern match a whole value, so "ds2/v1" passes but "ds2/v10"
      // does not.
      return FSharpOption<string>.Some("^(ds2/v1|ds2/v2)$");
    }
    if (string.Equals(conceptKey, "RelativeRole"))
    {
      return FSharpOption<string>.Some("^(ActiveTarget|PassiveSubordinate|EncapsulatedPlant|UpperCaller|DisconnectedExternal)$");
    }
    if (string.Equals(conceptKey, "TokenRole"))
    {
      return FSharpOption<string>.Some("^(Normal|Source|Sink|SourceSink|Ignore|Reset|None)$");
    }
    if (string.Equals(conceptKey, "EndpointTokenRole"))
    {
      return FSharpOption<string>.Some("^(drop)$");
    }
    if (string.Equals(conceptKey, "Operator"))
    {
      // Inside the alternation the pipe characters of the operator tokens are escaped, so they are
      // taken as literal text. For example, "=|>" is one permitted operator, not a split point.
      return FSharpOption<string>.Some("^(>|\\|>|=>|=\\|>|<\\|>)$");
    }
    if (string.Equals(conceptKey, "JointType"))
    {
      return FSharpOption<string>.Some("^(Prismatic|Revolute|Continuous|Path)$");
    }
    if (string.Equals(conceptKey, "BindingMode"))
    {
      return FSharpOption<string>.Some("^(WorkPhaseLerp|BinaryActuator|ContinuousVelocity|DirectVariableTrack)$");
    }
    if (string.Equals(conceptKey, "DurationMode"))
    {
      return FSharpOption<string>.Some("^(Fixed)$");
    }
    if (string.Equals(conceptKey, "Interpolation"))
    {
      return FSharpOption<string>.Some("^(Linear|SmoothStep|Trapezoidal)$");
    }
    bool equalsResult_8 = string.Equals(conceptKey, "ArtifactState");
    if (equalsResult_8)
    {
      return FSharpOption<string>.Some("^(Released|Draft|Authoritative|Generated|Verified|Pending|Skipped)$");
    }
    else
    {
      // Keys outside the list, such as "Work", get no allowed-value qualifier from
      // AddQualifiersToJson.
      return null;
    }
  }
   /// <summary>
   /// Builds the element's qualifier array from baseQuals and, for template sequence-control
   /// elements, adds generated SMT qualifiers. The array is then stored on o. Base qualifiers are
   /// written first, followed by cardinality, access mode and, when defined, allowed value.
   /// </summary>
   internal static void AddQualifiersToJson(string smKind, FSharpOption<string> parentConceptOpt, JsonObject o, bool isSeqSm, string idShort, FSharpList<Tuple<string, string, string>> baseQuals)
  {
    var builtQuals = new JsonArray();
    // This walks the F# list by its cons cells. The terminating empty node has a null TailOrNull,
    // so the loop visits each real element once and skips nothing. An empty baseQuals produces no
    // iterations.
    var c = baseQuals;
    var c1 = c.TailOrNull;
    while (c1 != null)
    {
      var matchValue = c.HeadOrDefault;
      string value = matchValue.Item2;
      string valueType = matchValue.Item3;
      string qtype = matchValue.Item1;
      // Incoming SMT cardinality, access-mode and allowed-value qualifiers are always dropped.
      // Template elements get them regenerated below, so no duplicates appear, and non-template
      // elements end up carrying none.
      if (string.Equals(qtype, "SMT/Cardinality") ? true : string.Equals(qtype, "SMT/AccessMode") ? true : string.Equals(qtype, "SMT/AllowedValue"))
      {
      }
      else
      {
        builtQuals.Add((JsonNode)buildQualifierJson(qtype, value, valueType));
      }
      c = c1;
      c1 = c.TailOrNull;
    }
    // The generated qualifiers need both a sequence-control submodel and smKind equal to
    // "Template" (ordinal, case-sensitive). An instance submodel gets only the filtered base list.
    if (isSeqSm ? string.Equals(smKind, "Template") : false)
    {
      string conceptKey = AasxSemantics.resolveSequenceControlConceptKeyWithParent(parentConceptOpt, idShort);
      string cardinality = templateCardinalityForConcept(conceptKey);
      // Only "UserAnnotations" and "Note" are editable; every other concept is Read/Only. For
      // example, "JointType" yields cardinality One, access Read/Only, and its allowed-value
      // pattern, three qualifiers in all.
      string accessMode = (string.Equals(conceptKey, "UserAnnotations") ? true : string.Equals(conceptKey, "Note")) ? "Read/Write" : "Read/Only";
      builtQuals.Add((JsonNode)buildSmtQualifierJson("TemplateQualifier", "https://admin-shell.io/SubmodelTemplates/Cardinality/1/0", "SMT/Cardinality", cardinality));
      builtQuals.Add((JsonNode)buildSmtQualifierJson("TemplateQualifier", "https://admin-shell.io/SubmodelTemplates/AccessMode/1/0", "SMT/AccessMode", accessMode));
      FSharpOption<string> allowedOpt = templateAllowedValueForConcept(conceptKey);
      // A null option means the concept has no value restriction, and no allowed-value qualifier
      // is added.
      if (allowedOpt != null)
      {
        FSharpOption<string> matchValue = allowedOpt;
        string item = matchValue.Value;
        builtQuals.Add((JsonNode)buildSmtQualifierJson("TemplateQualifier", "https://admin-shell.io/SubmodelTemplates/AllowedValue/1/0", "SMT/AllowedValue", item));
      }
    }
    // The "qualifiers" property is set only when there is at least one qualifier. An empty result
    // writes nothing and leaves any existing value on o untouched.
    if (builtQuals.Count > 0)
    {
      o["qualifiers"] = builtQuals;
    }
  }

}
}
