using System;
using System.Collections;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostMils
{
    /// <summary>
    /// What prepareSession hands to a MILS run: the analysis, the lowered SDF and the scoped IR, the
    /// scan period, the calls, the observe targets, the work durations, the runtime works by
    /// authoring id, the displayed ids, the edge index, the playing system, its scope and the
    /// initial works. Comparison, hashing and equality are the helpers in HostMils.AnalysisAndLowering.cs.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class MilsSessionPreparation : IEquatable<MilsSessionPreparation>, IStructuralEquatable, IComparable<MilsSessionPreparation>, IComparable, IStructuralComparable
    {
        internal AuthoringResult lud;
        internal SdfDocument lue;
        internal ControlProjectIr luf;
        internal int lug;
        internal FSharpList<MilsCall> luh;
        internal FSharpMap<string, string> lui;
        internal FSharpMap<string, int> luj;
        internal FSharpMap<string, IrWork> luk;
        internal FSharpMap<string, string> lul;
        internal FSharpMap<int, FSharpList<string>> lum;
        internal string lun;
        internal FSharpSet<string> luo;
        internal FSharpList<string> lup;

        [CompilationMapping(SourceConstructFlags.Field, 0)] public AuthoringResult AnalysisResult => lud;
        [CompilationMapping(SourceConstructFlags.Field, 1)] public SdfDocument SdfSource => lue;
        [CompilationMapping(SourceConstructFlags.Field, 2)] public ControlProjectIr ProjectIr => luf;
        [CompilationMapping(SourceConstructFlags.Field, 3)] public int PeriodValue => lug;
        [CompilationMapping(SourceConstructFlags.Field, 4)] public FSharpList<MilsCall> CallList => luh;
        [CompilationMapping(SourceConstructFlags.Field, 5)] public FSharpMap<string, string> ObserveTargetMap => lui;
        [CompilationMapping(SourceConstructFlags.Field, 6)] public FSharpMap<string, int> OwnDurationMap => luj;
        [CompilationMapping(SourceConstructFlags.Field, 7)] public FSharpMap<string, IrWork> WorksByAuthoringId => luk;
        [CompilationMapping(SourceConstructFlags.Field, 8)] public FSharpMap<string, string> DisplayedIdMap => lul;
        [CompilationMapping(SourceConstructFlags.Field, 9)] public FSharpMap<int, FSharpList<string>> EdgesByIndexMap => lum;
        [CompilationMapping(SourceConstructFlags.Field, 10)] public string SystemIdValue => lun;
        [CompilationMapping(SourceConstructFlags.Field, 11)] public FSharpSet<string> ActiveScopeSet => luo;
        [CompilationMapping(SourceConstructFlags.Field, 12)] public FSharpList<string> EntryWorkIdList => lup;

        public MilsSessionPreparation(AuthoringResult analysisResult, SdfDocument sdfSource, ControlProjectIr projectIr, int periodValue, FSharpList<MilsCall> callList, FSharpMap<string, string> observeTargetMap, FSharpMap<string, int> ownDurationMap, FSharpMap<string, IrWork> worksByAuthoringId, FSharpMap<string, string> displayedIdMap, FSharpMap<int, FSharpList<string>> edgesByIndexMap, string systemIdValue, FSharpSet<string> activeScopeSet, FSharpList<string> entryWorkIdList)
        {
            lud = analysisResult;
            lue = sdfSource;
            luf = projectIr;
            lug = periodValue;
            luh = callList;
            lui = observeTargetMap;
            luj = ownDurationMap;
            luk = worksByAuthoringId;
            lul = displayedIdMap;
            lum = edgesByIndexMap;
            lun = systemIdValue;
            luo = activeScopeSet;
            lup = entryWorkIdList;
        }

        public int CompareTo(MilsSessionPreparation obj)
        {
            if (this == null) return obj == null ? 0 : -1;
            if (obj == null) return 1;
            return CompareSessionPreparation(this, obj, null);
        }

        public int CompareTo(object obj) => CompareTo((MilsSessionPreparation)obj);

        public int CompareTo(object obj, IComparer comp)
        {
            MilsSessionPreparation other = (MilsSessionPreparation)obj;
            if (other == null) return 1;
            return CompareSessionPreparationWith(comp, this, other, null);
        }

        public int GetHashCode(IEqualityComparer comp) => HashSessionPreparationWith(comp, this, null);

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(MilsSessionPreparation obj, IEqualityComparer comp) => obj != null && EqualsSessionPreparationWith(this, obj, comp, null);

        public bool Equals(object obj, IEqualityComparer comp) => obj is MilsSessionPreparation other && Equals(other, comp);

        public bool Equals(MilsSessionPreparation obj) => obj != null && EqualsSessionPreparation(this, obj, null);

        public override bool Equals(object obj) => obj is MilsSessionPreparation other && Equals(other);
    }
}
