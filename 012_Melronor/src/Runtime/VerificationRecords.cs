using System;
using System.Collections;
using Microsoft.FSharp.Core;
using PlantFeatures;

namespace Melronor.Runtime
{
    /// <summary>
    /// One adversarial scenario's outcome: id, category, verdict, invariant, scope, whether it was
    /// evaluated against the model, whether it is synthetic, the model verdict, the kernel
    /// self-check verdict and the applicability reason.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class AdversarialScenarioResult : IEquatable<AdversarialScenarioResult>, IStructuralEquatable, IComparable<AdversarialScenarioResult>, IComparable, IStructuralComparable
    {
        internal string scenarioId;
        internal string categoryName;
        internal string statusText;
        internal string invariantText;
        internal string scopeName;
        internal bool applicableToModelFlag;
        internal bool syntheticFlag;
        internal string modelStatusText;
        internal string kernelSelfCheckText;
        internal string applicabilityReasonText;

        public AdversarialScenarioResult(string id, string category, string status, string invariant, string scope, bool applicableToModel, bool isSynthetic, string modelStatus, string engineKernelSelfCheck, string applicabilityReason)
        {
            scenarioId = id;
            categoryName = category;
            statusText = status;
            invariantText = invariant;
            scopeName = scope;
            applicableToModelFlag = applicableToModel;
            syntheticFlag = isSynthetic;
            modelStatusText = modelStatus;
            kernelSelfCheckText = engineKernelSelfCheck;
            applicabilityReasonText = applicabilityReason;
        }

        public string Id => scenarioId;
        public string Category => categoryName;
        public string Status => statusText;
        public string Invariant => invariantText;
        public string Scope => scopeName;
        public bool ApplicableToModel => applicableToModelFlag;
        public bool IsSynthetic => syntheticFlag;
        public string ModelStatus => modelStatusText;
        public string EngineKernelSelfCheck => kernelSelfCheckText;
        public string ApplicabilityReason => applicabilityReasonText;

        public override string ToString()
            => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<AdversarialScenarioResult, string>, Unit, string, string, AdversarialScenarioResult>("%+A")).Invoke(this);

        public int CompareTo(AdversarialScenarioResult obj)
        {
            if (obj == null) return 1;
            int n = string.CompareOrdinal(scenarioId, obj.scenarioId);
            return n < 0 ? n : ComparisonHelpers.CompareResultWithPrefix(this, obj, n, null);
        }

        public int CompareTo(object obj) => CompareTo((AdversarialScenarioResult)obj);

        public int CompareTo(object obj, IComparer comp)
        {
            var other = (AdversarialScenarioResult)obj;
            if (other == null) return 1;
            int n = string.CompareOrdinal(scenarioId, other.scenarioId);
            return n < 0 ? n : ComparisonHelpers.CompareResultWithPrefixFast(this, other, n, null);
        }

        public int GetHashCode(IEqualityComparer comp) => ComparisonHelpers.GetResultHashCode(this, null);

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(AdversarialScenarioResult obj, IEqualityComparer comp)
            => obj != null && string.Equals(scenarioId, obj.scenarioId) && ComparisonHelpers.ResultEquals(this, obj, null);

        public bool Equals(object obj, IEqualityComparer comp) => obj is AdversarialScenarioResult other && Equals(other, comp);

        public bool Equals(AdversarialScenarioResult obj) => obj != null && ComparisonHelpers.ResultEqualsWithKey(this, obj, null);

        public override bool Equals(object obj) => obj is AdversarialScenarioResult other && Equals(other);
    }

    /// <summary>
    /// One mutant of the verification harness: the mutant id, its status (Killed, Survived or
    /// Unreachable), whether a divergence exposed it, and the scan it was killed at.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class MutantResult : IEquatable<MutantResult>, IStructuralEquatable, IComparable<MutantResult>, IComparable, IStructuralComparable
    {
        internal string mutantId;
        internal string status;
        internal bool exposed;
        internal FSharpOption<int> killedAtScan;

        public MutantResult(string mutant, string status, bool exposed, FSharpOption<int> killedAtScan)
        {
            mutantId = mutant;
            this.status = status;
            this.exposed = exposed;
            this.killedAtScan = killedAtScan;
        }

        public string Mutant => mutantId;
        public string Status => status;
        public bool Exposed => exposed;
        public FSharpOption<int> KilledAtScan => killedAtScan;

        private object[] Fields() => new object[] { mutantId, status, exposed, killedAtScan };

        public override string ToString()
            => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<MutantResult, string>, Unit, string, string, MutantResult>("%+A")).Invoke(this);

        public int CompareTo(MutantResult obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);

        public int CompareTo(object obj) => CompareTo((MutantResult)obj);

        public int CompareTo(object obj, IComparer comp)
            => obj == null ? 1 : ArtifactScanComparers.CompareFields(comp, Fields(), ((MutantResult)obj).Fields());

        public int GetHashCode(IEqualityComparer comp) => ArtifactScanComparers.HashFields(comp, Fields());

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(MutantResult obj, IEqualityComparer comp) => obj != null && ArtifactScanComparers.EqualFields(comp, Fields(), obj.Fields());

        public bool Equals(object obj, IEqualityComparer comp) => obj is MutantResult other && Equals(other, comp);

        public bool Equals(MutantResult obj) => obj != null && ArtifactScanComparers.EqualFieldsER(Fields(), obj.Fields());

        public override bool Equals(object obj) => obj is MutantResult other && Equals(other);
    }

    /// <summary>
    /// The first place where the IR trace and the ST trace disagree: scan, its time, the compared
    /// field (a work id), both values, and both output flags.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class DivergenceRecord : IEquatable<DivergenceRecord>, IStructuralEquatable, IComparable<DivergenceRecord>, IComparable, IStructuralComparable
    {
        internal int scanIndex;
        internal int stepIndex;
        internal string fieldName;
        internal string irValue;
        internal string stValue;
        internal bool irPresent;
        internal bool stPresent;

        public DivergenceRecord(int scan, int timeMs, string field, string irValue, string stValue, bool irOutput, bool stOutput)
        {
            scanIndex = scan;
            stepIndex = timeMs;
            fieldName = field;
            this.irValue = irValue;
            this.stValue = stValue;
            irPresent = irOutput;
            stPresent = stOutput;
        }

        public int Scan => scanIndex;
        public int TimeMs => stepIndex;
        public string Field => fieldName;
        public string IrValue => irValue;
        public string StValue => stValue;
        public bool IrOutput => irPresent;
        public bool StOutput => stPresent;

        public override string ToString()
            => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<DivergenceRecord, string>, Unit, string, string, DivergenceRecord>("%+A")).Invoke(this);

        public int CompareTo(DivergenceRecord obj)
        {
            if (obj == null) return 1;
            int c = scanIndex.CompareTo(obj.scanIndex);
            if (c != 0) return c;
            c = stepIndex.CompareTo(obj.stepIndex);
            return c != 0 ? c : ComparisonHelpers.CompareDivergenceRecords(this, obj, null);
        }

        public int CompareTo(object obj) => CompareTo((DivergenceRecord)obj);

        public int CompareTo(object obj, IComparer comp)
        {
            var other = (DivergenceRecord)obj;
            if (other == null) return 1;
            int c = scanIndex.CompareTo(other.scanIndex);
            if (c != 0) return c;
            c = stepIndex.CompareTo(other.stepIndex);
            return c != 0 ? c : ComparisonHelpers.CompareDivergenceRecordsOrdinal(this, other, null);
        }

        public int GetHashCode(IEqualityComparer comp) => ComparisonHelpers.HashDivergenceRecord(this, null);

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(DivergenceRecord obj)
            => obj != null && scanIndex == obj.scanIndex && stepIndex == obj.stepIndex && string.Equals(fieldName, obj.fieldName)
               && string.Equals(irValue, obj.irValue) && string.Equals(stValue, obj.stValue) && irPresent == obj.irPresent && stPresent == obj.stPresent;

        public bool Equals(DivergenceRecord obj, IEqualityComparer comp) => Equals(obj);

        public bool Equals(object obj, IEqualityComparer comp) => obj is DivergenceRecord other && Equals(other);

        public override bool Equals(object obj) => obj is DivergenceRecord other && Equals(other);
    }
}
