using System;

/// <summary>
/// The foreign (non-product) content of an .aasx package, an F# anonymous record (fields in name
/// order): the product-owned submodel data kept per system (AID endpoint, AIMC mappings, shell
/// asset information and extensions, system uids, user annotations), the root relationships, the
/// foreign concept descriptions, files, shells and submodels (JSON, order, XML), the foreign
/// submodel references per system, whether the package had a valid environment, and the foreign
/// references of the primary shell.
/// </summary>
[Serializable]
public sealed class bno<TBaseAidEndpointBySystem, TBaseAimcMappingsBySystem, TBaseShellAssetInfoBySystem, TBaseShellExtensionsBySystem, TBaseSystemUids, TBaseUserAnnotationsBySystem, TForeignAasxRelationships, TForeignConceptDescriptionJson, TForeignConceptDescriptionOrder, TForeignConceptDescriptionXml, TForeignFiles, TForeignShellJson, TForeignShellOrder, TForeignShellXml, TForeignSubmodelJson, TForeignSubmodelOrder, TForeignSubmodelRefsBySystem, TForeignSubmodelXml, THasValidEnvironment, TPrimaryForeignSubmodelRefs>
{
    public bno(TBaseAidEndpointBySystem baseAidEndpointBySystem, TBaseAimcMappingsBySystem baseAimcMappingsBySystem, TBaseShellAssetInfoBySystem baseShellAssetInfoBySystem, TBaseShellExtensionsBySystem baseShellExtensionsBySystem, TBaseSystemUids baseSystemUids, TBaseUserAnnotationsBySystem baseUserAnnotationsBySystem, TForeignAasxRelationships foreignAasxRelationships, TForeignConceptDescriptionJson foreignConceptDescriptionJson, TForeignConceptDescriptionOrder foreignConceptDescriptionOrder, TForeignConceptDescriptionXml foreignConceptDescriptionXml, TForeignFiles foreignFiles, TForeignShellJson foreignShellJson, TForeignShellOrder foreignShellOrder, TForeignShellXml foreignShellXml, TForeignSubmodelJson foreignSubmodelJson, TForeignSubmodelOrder foreignSubmodelOrder, TForeignSubmodelRefsBySystem foreignSubmodelRefsBySystem, TForeignSubmodelXml foreignSubmodelXml, THasValidEnvironment hasValidEnvironment, TPrimaryForeignSubmodelRefs primaryForeignSubmodelRefs)
    {
        BaseAidEndpointBySystem = baseAidEndpointBySystem;
        BaseAimcMappingsBySystem = baseAimcMappingsBySystem;
        BaseShellAssetInfoBySystem = baseShellAssetInfoBySystem;
        BaseShellExtensionsBySystem = baseShellExtensionsBySystem;
        BaseSystemUids = baseSystemUids;
        BaseUserAnnotationsBySystem = baseUserAnnotationsBySystem;
        ForeignAasxRelationships = foreignAasxRelationships;
        ForeignConceptDescriptionJson = foreignConceptDescriptionJson;
        ForeignConceptDescriptionOrder = foreignConceptDescriptionOrder;
        ForeignConceptDescriptionXml = foreignConceptDescriptionXml;
        ForeignFiles = foreignFiles;
        ForeignShellJson = foreignShellJson;
        ForeignShellOrder = foreignShellOrder;
        ForeignShellXml = foreignShellXml;
        ForeignSubmodelJson = foreignSubmodelJson;
        ForeignSubmodelOrder = foreignSubmodelOrder;
        ForeignSubmodelRefsBySystem = foreignSubmodelRefsBySystem;
        ForeignSubmodelXml = foreignSubmodelXml;
        HasValidEnvironment = hasValidEnvironment;
        PrimaryForeignSubmodelRefs = primaryForeignSubmodelRefs;
    }

    public TBaseAidEndpointBySystem BaseAidEndpointBySystem { get; }
    public TBaseAimcMappingsBySystem BaseAimcMappingsBySystem { get; }
    public TBaseShellAssetInfoBySystem BaseShellAssetInfoBySystem { get; }
    public TBaseShellExtensionsBySystem BaseShellExtensionsBySystem { get; }
    public TBaseSystemUids BaseSystemUids { get; }
    public TBaseUserAnnotationsBySystem BaseUserAnnotationsBySystem { get; }
    public TForeignAasxRelationships ForeignAasxRelationships { get; }
    public TForeignConceptDescriptionJson ForeignConceptDescriptionJson { get; }
    public TForeignConceptDescriptionOrder ForeignConceptDescriptionOrder { get; }
    public TForeignConceptDescriptionXml ForeignConceptDescriptionXml { get; }
    public TForeignFiles ForeignFiles { get; }
    public TForeignShellJson ForeignShellJson { get; }
    public TForeignShellOrder ForeignShellOrder { get; }
    public TForeignShellXml ForeignShellXml { get; }
    public TForeignSubmodelJson ForeignSubmodelJson { get; }
    public TForeignSubmodelOrder ForeignSubmodelOrder { get; }
    public TForeignSubmodelRefsBySystem ForeignSubmodelRefsBySystem { get; }
    public TForeignSubmodelXml ForeignSubmodelXml { get; }
    public THasValidEnvironment HasValidEnvironment { get; }
    public TPrimaryForeignSubmodelRefs PrimaryForeignSubmodelRefs { get; }
}

/// <summary>
/// What opening a Studio .aasx gives (an F# anonymous record, fields in name order): the foreign
/// file, shell and submodel counts, whether the DS2 source is authoritative, the source text, and
/// the twin-binding and UI-session texts.
/// </summary>
[Serializable]
public sealed class bnn<TForeignFilesCount, TForeignShellsCount, TForeignSubmodelsCount, THasDs2Authoritative, TSourceDs2, TTwinBindingJson, TUiSessionJson>
{
    public bnn(TForeignFilesCount foreignFilesCount, TForeignShellsCount foreignShellsCount, TForeignSubmodelsCount foreignSubmodelsCount, THasDs2Authoritative hasDs2Authoritative, TSourceDs2 sourceDs2, TTwinBindingJson twinBindingJson, TUiSessionJson uiSessionJson)
    {
        ForeignFilesCount = foreignFilesCount;
        ForeignShellsCount = foreignShellsCount;
        ForeignSubmodelsCount = foreignSubmodelsCount;
        HasDs2Authoritative = hasDs2Authoritative;
        SourceDs2 = sourceDs2;
        TwinBindingJson = twinBindingJson;
        UiSessionJson = uiSessionJson;
    }

    public TForeignFilesCount ForeignFilesCount { get; }
    public TForeignShellsCount ForeignShellsCount { get; }
    public TForeignSubmodelsCount ForeignSubmodelsCount { get; }
    public THasDs2Authoritative HasDs2Authoritative { get; }
    public TSourceDs2 SourceDs2 { get; }
    public TTwinBindingJson TwinBindingJson { get; }
    public TUiSessionJson UiSessionJson { get; }
}
