using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using AasRepositoryHelpers;

namespace Melronor.Aas;

/// <summary>
/// Outcome of validating a staged AASX transaction: seven checks and the failure reasons.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class AasStagingValidation : IEquatable<AasStagingValidation>, IStructuralEquatable, IComparable<AasStagingValidation>, IComparable, IStructuralComparable
{
    internal bool flag1;
    internal bool flag2;
    internal bool flag3;
    internal bool flag4;
    internal bool flag5;
    internal bool flag6;
    internal bool flag7;
    internal FSharpList<string> messages;

    public AasStagingValidation(bool valid, bool conceptDescsRegistered, bool projectSubmodelsRegistered, bool projectShellRegistered,
        bool systemShellsValid, bool topologicalOrderPreserved, bool descriptorsIndexed, FSharpList<string> failureReasons)
    {
        flag1 = valid;
        flag2 = conceptDescsRegistered;
        flag3 = projectSubmodelsRegistered;
        flag4 = projectShellRegistered;
        flag5 = systemShellsValid;
        flag6 = topologicalOrderPreserved;
        flag7 = descriptorsIndexed;
        messages = failureReasons;
    }

    [CompilationMapping(SourceConstructFlags.Field, 0)] public bool Valid => flag1;
    [CompilationMapping(SourceConstructFlags.Field, 1)] public bool ConceptDescsRegistered => flag2;
    [CompilationMapping(SourceConstructFlags.Field, 2)] public bool ProjectSubmodelsRegistered => flag3;
    [CompilationMapping(SourceConstructFlags.Field, 3)] public bool ProjectShellRegistered => flag4;
    [CompilationMapping(SourceConstructFlags.Field, 4)] public bool SystemShellsValid => flag5;
    [CompilationMapping(SourceConstructFlags.Field, 5)] public bool TopologicalOrderPreserved => flag6;
    [CompilationMapping(SourceConstructFlags.Field, 6)] public bool DescriptorsIndexed => flag7;
    [CompilationMapping(SourceConstructFlags.Field, 7)] public FSharpList<string> FailureReasons => messages;

    public int CompareTo(AasStagingValidation obj) => obj == null ? 1 : AasFunctions.CompareValidations(this, obj, null);
    public int CompareTo(object obj) => CompareTo((AasStagingValidation)obj);
    public int CompareTo(object obj, IComparer comp) =>
        obj == null ? 1 : AasFunctions.CompareValidationsWithComparer(comp, this, (AasStagingValidation)obj, null);
    public int GetHashCode(IEqualityComparer comp) => AasFunctions.GetValidationHash(comp, this, null);
    public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    public bool Equals(AasStagingValidation obj, IEqualityComparer comp) => AasFunctions.ValidationsEqual(this, obj, comp, null);
    public bool Equals(object obj, IEqualityComparer comp) => obj is AasStagingValidation v && Equals(v, comp);
    public bool Equals(AasStagingValidation obj) => Equals(obj, LanguagePrimitives.GenericEqualityComparer);
    public override bool Equals(object obj) => obj is AasStagingValidation v && Equals(v);
}
