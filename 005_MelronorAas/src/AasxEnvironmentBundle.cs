using System;

/// <summary>
/// The full environment read out of an .aasx package (an F# anonymous record, fields in name
/// order): its concept descriptions, the foreign package files (path, bytes), the shells, the DS2
/// source, the submodels, and the twin-binding and UI-session JSON texts when the package holds them.
/// </summary>
[Serializable]
public sealed class AasxEnvironmentBundle<TConceptDescriptions, TForeignFiles, TShells, TSourceDs2Opt, TSubmodels, TTwinBindingJsonOpt, TUiSessionJsonOpt>
{
    public AasxEnvironmentBundle(TConceptDescriptions conceptDescriptions, TForeignFiles foreignFiles, TShells shells, TSourceDs2Opt sourceDs2Opt, TSubmodels submodels, TTwinBindingJsonOpt twinBindingJsonOpt, TUiSessionJsonOpt uiSessionJsonOpt)
    {
        ConceptDescriptions = conceptDescriptions;
        ForeignFiles = foreignFiles;
        Shells = shells;
        SourceDs2Opt = sourceDs2Opt;
        Submodels = submodels;
        TwinBindingJsonOpt = twinBindingJsonOpt;
        UiSessionJsonOpt = uiSessionJsonOpt;
    }

    public TConceptDescriptions ConceptDescriptions { get; }
    public TForeignFiles ForeignFiles { get; }
    public TShells Shells { get; }
    public TSourceDs2Opt SourceDs2Opt { get; }
    public TSubmodels Submodels { get; }
    public TTwinBindingJsonOpt TwinBindingJsonOpt { get; }
    public TUiSessionJsonOpt UiSessionJsonOpt { get; }
}
