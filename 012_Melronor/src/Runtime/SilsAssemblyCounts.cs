using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    /// <summary>
    /// Per-stage tallies of assembly components: planned, staged, admitted, in process, consumed
    /// and scrapped. Planned and staged decide the order first, AssemblyComparers the rest.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SilsAssemblyComponentCounts : IEquatable<SilsAssemblyComponentCounts>, IStructuralEquatable, IComparable<SilsAssemblyComponentCounts>, IComparable, IStructuralComparable
    {
        internal int plannedCount;
        internal int stagedCount;
        internal int admittedCount;
        internal int releasedCount;
        internal int marriedCount;
        internal int consumedCount;

        public SilsAssemblyComponentCounts(int planned, int staged, int admitted, int wip, int consumed, int scrapped)
        {
            this.plannedCount = planned;
            this.stagedCount = staged;
            this.admittedCount = admitted;
            this.releasedCount = wip;
            this.marriedCount = consumed;
            this.consumedCount = scrapped;
        }

        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SilsAssemblyComponentCounts, string>, Unit, string, string, SilsAssemblyComponentCounts>("%+A")).Invoke(this);

        private static int CompareInts(int left, int right) => (left > right ? 1 : 0) - (left < right ? 1 : 0);

        public int CompareTo(SilsAssemblyComponentCounts obj)
        {
            if (obj == null) { return 1; }
            int c = CompareInts(plannedCount, obj.plannedCount);
            if (c != 0) { return c; }
            c = CompareInts(stagedCount, obj.stagedCount);
            if (c != 0) { return c; }
            return PlantFeatures.AssemblyComparers.CompareComponentCounts(this, obj, null);
        }

        public int CompareTo(object obj) => CompareTo((SilsAssemblyComponentCounts)obj);

        public int CompareTo(object obj, IComparer comp)
        {
            SilsAssemblyComponentCounts other = (SilsAssemblyComponentCounts)obj;
            if (other == null) { return 1; }
            int c = CompareInts(plannedCount, other.plannedCount);
            if (c != 0) { return c; }
            c = CompareInts(stagedCount, other.stagedCount);
            if (c != 0) { return c; }
            return PlantFeatures.AssemblyComparers.CompareComponentCountsWithComparer(this, other, null);
        }

        private static int Mix(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = Mix(hash, consumedCount);
            hash = Mix(hash, marriedCount);
            hash = Mix(hash, releasedCount);
            hash = Mix(hash, admittedCount);
            hash = Mix(hash, stagedCount);
            hash = Mix(hash, plannedCount);
            return hash;
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(SilsAssemblyComponentCounts obj, IEqualityComparer comp) => Equals(obj);

        public bool Equals(object obj, IEqualityComparer comp) => obj is SilsAssemblyComponentCounts other && Equals(other, comp);

        public bool Equals(SilsAssemblyComponentCounts obj)
        {
            if (obj == null) { return false; }
            return plannedCount == obj.plannedCount && stagedCount == obj.stagedCount && admittedCount == obj.admittedCount
                && releasedCount == obj.releasedCount && marriedCount == obj.marriedCount && consumedCount == obj.consumedCount;
        }

        public override bool Equals(object obj) => obj is SilsAssemblyComponentCounts other && Equals(other);
    }

    /// <summary>
    /// Per-stage tallies of assembly products: planned, awaiting marriage, started, in process,
    /// finished and scrapped. Planned and awaiting decide the order first, AssemblyComparers the
    /// rest.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SilsAssemblyProductCounts : IEquatable<SilsAssemblyProductCounts>, IStructuralEquatable, IComparable<SilsAssemblyProductCounts>, IComparable, IStructuralComparable
    {
        internal int plannedCount;
        internal int awaitingCount;
        internal int startedCount;
        internal int marriedCount;
        internal int completedCount;
        internal int retiredCount;

        public SilsAssemblyProductCounts(int planned, int awaiting, int started, int wip, int finished, int scrapped)
        {
            this.plannedCount = planned;
            this.awaitingCount = awaiting;
            this.startedCount = started;
            this.marriedCount = wip;
            this.completedCount = finished;
            this.retiredCount = scrapped;
        }

        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SilsAssemblyProductCounts, string>, Unit, string, string, SilsAssemblyProductCounts>("%+A")).Invoke(this);

        private static int CompareInts(int left, int right) => (left > right ? 1 : 0) - (left < right ? 1 : 0);

        public int CompareTo(SilsAssemblyProductCounts obj)
        {
            if (obj == null) { return 1; }
            int c = CompareInts(plannedCount, obj.plannedCount);
            if (c != 0) { return c; }
            c = CompareInts(awaitingCount, obj.awaitingCount);
            if (c != 0) { return c; }
            return PlantFeatures.AssemblyComparers.CompareProductCounts(this, obj, null);
        }

        public int CompareTo(object obj) => CompareTo((SilsAssemblyProductCounts)obj);

        public int CompareTo(object obj, IComparer comp)
        {
            SilsAssemblyProductCounts other = (SilsAssemblyProductCounts)obj;
            if (other == null) { return 1; }
            int c = CompareInts(plannedCount, other.plannedCount);
            if (c != 0) { return c; }
            c = CompareInts(awaitingCount, other.awaitingCount);
            if (c != 0) { return c; }
            return PlantFeatures.AssemblyComparers.CompareProductCountsWithComparer(this, other, null);
        }

        private static int Mix(int hash, int value) => -1640531527 + (value + ((hash << 6) + (hash >> 2)));

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = Mix(hash, retiredCount);
            hash = Mix(hash, completedCount);
            hash = Mix(hash, marriedCount);
            hash = Mix(hash, startedCount);
            hash = Mix(hash, awaitingCount);
            hash = Mix(hash, plannedCount);
            return hash;
        }

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(SilsAssemblyProductCounts obj, IEqualityComparer comp) => Equals(obj);

        public bool Equals(object obj, IEqualityComparer comp) => obj is SilsAssemblyProductCounts other && Equals(other, comp);

        public bool Equals(SilsAssemblyProductCounts obj)
        {
            if (obj == null) { return false; }
            return plannedCount == obj.plannedCount && awaitingCount == obj.awaitingCount && startedCount == obj.startedCount
                && marriedCount == obj.marriedCount && completedCount == obj.completedCount && retiredCount == obj.retiredCount;
        }

        public override bool Equals(object obj) => obj is SilsAssemblyProductCounts other && Equals(other);
    }

    /// <summary>
    /// Tallies of one product type (component or assembly tier) and whether they balance. Order,
    /// hash and equality come from AssemblyComparers.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SilsAssemblyTypeCounts : IEquatable<SilsAssemblyTypeCounts>, IStructuralEquatable, IComparable<SilsAssemblyTypeCounts>, IComparable, IStructuralComparable
    {
        internal string productType;
        internal string componentType;
        internal int plannedCount;
        internal int admittedCount;
        internal int marriedCount;
        internal int consumedCount;
        internal int completedCount;
        internal int retiredCount;
        internal bool balanced;

        public SilsAssemblyTypeCounts(string productType, string tier, int planned, int stagedOrAwaiting, int admittedOrMarried, int wip, int completedOrConsumed, int scrapped, bool balanced)
        {
            this.productType = productType;
            this.componentType = tier;
            this.plannedCount = planned;
            this.admittedCount = stagedOrAwaiting;
            this.marriedCount = admittedOrMarried;
            this.consumedCount = wip;
            this.completedCount = completedOrConsumed;
            this.retiredCount = scrapped;
            this.balanced = balanced;
        }

        public string ProductType => productType;
        public string Tier => componentType;
        public int Planned => plannedCount;
        public int StagedOrAwaiting => admittedCount;
        public int AdmittedOrMarried => marriedCount;
        public int Wip => consumedCount;
        public int CompletedOrConsumed => completedCount;
        public int Scrapped => retiredCount;
        public bool Balanced => balanced;

        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SilsAssemblyTypeCounts, string>, Unit, string, string, SilsAssemblyTypeCounts>("%+A")).Invoke(this);

        public int CompareTo(SilsAssemblyTypeCounts obj)
        {
            if (obj == null) { return 1; }
            int c = string.CompareOrdinal(productType, obj.productType);
            if (c != 0) { return c; }
            return PlantFeatures.AssemblyComparers.CompareTypeCountsByName(this, obj, null);
        }

        public int CompareTo(object obj) => CompareTo((SilsAssemblyTypeCounts)obj);

        public int CompareTo(object obj, IComparer comp)
        {
            SilsAssemblyTypeCounts other = (SilsAssemblyTypeCounts)obj;
            if (other == null) { return 1; }
            int c = string.CompareOrdinal(productType, other.productType);
            if (c != 0) { return c; }
            return PlantFeatures.AssemblyComparers.CompareTypeCountsByNameSuffix(this, other, null);
        }

        public int GetHashCode(IEqualityComparer comp) => PlantFeatures.AssemblyComparers.GetTypeCountsHash(this, null);

        public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        public bool Equals(SilsAssemblyTypeCounts obj, IEqualityComparer comp) => Equals(obj);

        public bool Equals(object obj, IEqualityComparer comp) => obj is SilsAssemblyTypeCounts other && Equals(other, comp);

        public bool Equals(SilsAssemblyTypeCounts obj) => obj != null && PlantFeatures.AssemblyComparers.TypeCountsEqual(this, obj, null);

        public override bool Equals(object obj) => obj is SilsAssemblyTypeCounts other && Equals(other);
    }
}
