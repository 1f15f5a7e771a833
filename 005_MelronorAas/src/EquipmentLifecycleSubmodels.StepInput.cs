using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class EquipmentLifecycleSubmodels
{
    /// <summary>
    /// One step of a custom maintenance interval: titles and descriptions in English and Korean,
    /// the optional target work, whether lock-out/tag-out is required and the estimated minutes.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class CustomMaintenanceStepInput : IEquatable<CustomMaintenanceStepInput>, IStructuralEquatable, IComparable<CustomMaintenanceStepInput>, IComparable, IStructuralComparable
    {
        internal string titleEn;
        internal string titleKo;
        internal string descriptionEn;
        internal string descriptionKo;
        internal FSharpOption<string> targetWorkIdOpt;
        internal bool lotoRequired;
        internal double estimatedMinutes;

        public CustomMaintenanceStepInput(string titleEn, string titleKo, string descriptionEn, string descriptionKo,
            FSharpOption<string> targetWorkIdOpt, bool lotoRequired, double estimatedMinutes)
        {
            this.titleEn = titleEn;
            this.titleKo = titleKo;
            this.descriptionEn = descriptionEn;
            this.descriptionKo = descriptionKo;
            this.targetWorkIdOpt = targetWorkIdOpt;
            this.lotoRequired = lotoRequired;
            this.estimatedMinutes = estimatedMinutes;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)] public string TitleEn => titleEn;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public string TitleKo => titleKo;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public string DescriptionEn => descriptionEn;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public string DescriptionKo => descriptionKo;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public FSharpOption<string> TargetWorkIdOpt => targetWorkIdOpt;
        [CompilationMapping(SourceConstructFlags.Field, 5)] public bool LotoRequired => lotoRequired;
        [CompilationMapping(SourceConstructFlags.Field, 6)] public double EstimatedMinutes => estimatedMinutes;

        public int CompareTo(object obj, IComparer comp)
        {
            var o = (CustomMaintenanceStepInput)obj;
            if (o == null) return 1;
            int c = string.CompareOrdinal(titleEn, o.titleEn);
            if (c == 0) c = string.CompareOrdinal(titleKo, o.titleKo);
            if (c == 0) c = string.CompareOrdinal(descriptionEn, o.descriptionEn);
            if (c == 0) c = string.CompareOrdinal(descriptionKo, o.descriptionKo);
            if (c == 0) c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, targetWorkIdOpt, o.targetWorkIdOpt);
            if (c == 0) c = lotoRequired.CompareTo(o.lotoRequired);
            if (c == 0) c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, estimatedMinutes, o.estimatedMinutes);
            return c;
        }
        public int CompareTo(object obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);
        public int CompareTo(CustomMaintenanceStepInput obj) => CompareTo((object)obj);

        public int GetHashCode(IEqualityComparer comp) => HashStepInput(comp, this, null);
        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        public bool Equals(object obj, IEqualityComparer comp) =>
            obj is CustomMaintenanceStepInput o
            && string.Equals(titleEn, o.titleEn) && string.Equals(titleKo, o.titleKo)
            && string.Equals(descriptionEn, o.descriptionEn) && string.Equals(descriptionKo, o.descriptionKo)
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, targetWorkIdOpt, o.targetWorkIdOpt)
            && lotoRequired == o.lotoRequired
            && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, estimatedMinutes, o.estimatedMinutes);
        public bool Equals(CustomMaintenanceStepInput obj) => Equals(obj, LanguagePrimitives.GenericEqualityERComparer);
        public override bool Equals(object obj) => obj is CustomMaintenanceStepInput o && Equals(o);
    }
}
