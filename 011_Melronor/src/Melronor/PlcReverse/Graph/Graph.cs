/*
 * Defines four immutable records that nest into one hierarchy: an ActiveSystem holds Stations,
 * each Station holds Works, each Work holds Calls, and each Call pairs identifying strings with a
 * ClassifiedBit. Every value is supplied once through a constructor and read back through get-only
 * properties. Each type implements value equality, hashing and ordering, so instances can serve as
 * dictionary or set keys and be sorted. Equality and hashing walk down the hierarchy, because
 * comparing two systems compares their station arrays, which compare works, which compare calls.
 * Work, Station and ActiveSystem order by Id, then Name, then child array, while Call hands its
 * ordering to Patterns.CallComparers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Graph
{
    /// <summary>
    /// Leaf record of the hierarchy. Its five values are fixed at construction, and all five take
    /// part in equality and hashing.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Call : IEquatable<Call>, IStructuralEquatable, IComparable<Call>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Backing fields are internal so the equality, hashing and comparison members below can
        /// read them directly. The public properties only return them.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string callId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string callLabel;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string callDevice;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string callApi;

        /// <summary>
        /// Equality and hashing of a Call depend on this ClassifiedBit's own Equals and GetHashCode
        /// overloads, so a change in how that type compares changes which Calls count as equal.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Melronor.PlcReverse.Classifier.ClassifiedBit callBit;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Id
        {
            [DebuggerNonUserCode]
            get
            {
                return callId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Label
        {
            [DebuggerNonUserCode]
            get
            {
                return callLabel;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string Device
        {
            [DebuggerNonUserCode]
            get
            {
                return callDevice;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public string Api
        {
            [DebuggerNonUserCode]
            get
            {
                return callApi;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public Melronor.PlcReverse.Classifier.ClassifiedBit Bit
        {
            [DebuggerNonUserCode]
            get
            {
                return callBit;
            }
        }

        /// <summary>
        /// Values are stored exactly as given; null strings are accepted and are handled by every
        /// equality, hash and comparison member. DynamicDependency keeps this type's fields and
        /// properties from being trimmed, because the %+A printing in ToString reads them by
        /// reflection.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Call))]
        public Call(string id, string label, string device, string api, Melronor.PlcReverse.Classifier.ClassifiedBit bit)
        {
            callId = id;
            callLabel = label;
            callDevice = device;
            callApi = api;
            callBit = bit;
        }

        public override string ToString()
        {
            // FSharp.Core's %+A structured formatter renders the record with its field values. The
            // result is meant for display and logging, not for parsing.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Call, string>>(new PrintfFormat<FSharpFunc<Call, string>, Unit, string, string, Call>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Ordering is decided entirely by Patterns.CallComparers.CompareCalls, not by the field
        /// order used in Equals. A null argument sorts below this instance, so the result is 1.
        /// </summary>
        public int CompareTo(Call obj)
        {
            if (this != null)
            {
                return (obj != null) ? (Patterns.CallComparers.CompareCalls(this, obj, null)) : 1;
            }
            return (obj != null) ? (-1) : 0;
        }

        /// <summary>
        /// The cast throws InvalidCastException for an argument of another type. A null argument
        /// passes through the cast and reaches the null branch of the typed overload.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((Call)obj);
        }

        /// <summary>
        /// Same rule as the typed overload, but the caller's comparer is forwarded to
        /// CompareCallsWith so nested comparisons can use it.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            Call obj2 = (Call)obj;
            if (this != null)
            {
                return ((Call)obj != null) ? (Patterns.CallComparers.CompareCallsWith(comp, this, obj2, null)) : 1;
            }
            return ((Call)obj != null) ? (-1) : 0;
        }

        /// <summary>
        /// Fields are mixed in reverse declaration order, Bit first and Id last, with num =
        /// constant + (fieldHash + (num &lt;&lt; 6) + (num &gt;&gt; 2)). On the first step num is
        /// 0, so the result is just the constant plus the bit's hash. Null strings contribute 0.
        /// The shift on int is arithmetic, so a num of -8 gives num &gt;&gt; 2 = -2 and num
        /// &lt;&lt; 6 = -512. In the default unchecked context the sums wrap instead of throwing.
        /// Any field added to Equals must also be mixed in here so that equal records keep equal
        /// hashes.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 + (callBit.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + ((callApi?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
                num = -1640531527 + ((callDevice?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
                num = -1640531527 + ((callLabel?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
                return -1640531527 + ((callId?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
            }
            return 0;
        }

        public override sealed int GetHashCode()
        {
            // Routes through FSharp.Core's GenericEqualityComparer, so this hash and the
            // comparer-taking overload agree for the default comparer.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(Call obj, IEqualityComparer comp)
        {
            // The four strings are compared ordinally, and two nulls count as equal. The check
            // stops at the first mismatch, so the bit is compared only when all four strings
            // match, using the supplied comparer.
            return (this == null) ? (obj == null) : ((obj != null && string.Equals(callId, obj.callId) && string.Equals(callLabel, obj.callLabel) && string.Equals(callDevice, obj.callDevice) && string.Equals(callApi, obj.callApi)) ? (callBit.Equals(obj.callBit, comp)) : false);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // Returns false for null and for any object that is not a Call.
            return obj is Call x ? (Equals(x, comp)) : false;
        }

        public bool Equals(Call obj)
        {
            // Same field checks as the comparer overload, but the bit uses its own default Equals.
            return (this == null) ? (obj == null) : ((obj != null && string.Equals(callId, obj.callId) && string.Equals(callLabel, obj.callLabel) && string.Equals(callDevice, obj.callDevice) && string.Equals(callApi, obj.callApi)) ? callBit.Equals(obj.callBit) : false);
        }

        public override sealed bool Equals(object obj)
        {
            return obj is Call x ? Equals(x) : false;
        }
    }
    /// <summary>
    /// Groups an ordered array of Calls under an id and a name. The whole array is part of
    /// equality, hashing and ordering.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Work : IEquatable<Work>, IStructuralEquatable, IComparable<Work>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string workId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string workName;

        /// <summary>
        /// The constructor keeps the caller's array reference. Writing into that array later
        /// changes this record's equality and hash, which breaks lookups that already stored the
        /// record as a key.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Call[] workCalls;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Id
        {
            [DebuggerNonUserCode]
            get
            {
                return workId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Name
        {
            [DebuggerNonUserCode]
            get
            {
                return workName;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public Call[] Calls
        {
            [DebuggerNonUserCode]
            get
            {
                return workCalls;
            }
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Work))]
        public Work(string id, string name, Call[] calls)
        {
            workId = id;
            workName = name;
            workCalls = calls;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Work, string>>(new PrintfFormat<FSharpFunc<Work, string>, Unit, string, string, Work>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by Id, then Name, both with ordinal comparison, in which a null string sorts
        /// before any non-null one. Only when both match are the Call arrays compared. The returned
        /// value is the raw CompareOrdinal result, so callers must test only its sign, not whether
        /// it is exactly -1 or 1. A null argument gives 1.
        /// </summary>
        public int CompareTo(Work obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = string.CompareOrdinal(workId, obj.workId);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    int num2 = string.CompareOrdinal(workName, obj.workName);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    // The Call arrays are compared by FSharp.Core's generic comparison using its
                    // default GenericComparer.
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Call[]>(LanguagePrimitives.GenericComparer, workCalls, obj.workCalls);
                }
                return 1;
            }
            return (obj != null) ? (-1) : 0;
        }

        public int CompareTo(object obj)
        {
            // Throws InvalidCastException for a non-Work argument; null reaches the null branch of
            // the typed overload.
            return CompareTo((Work)obj);
        }

        /// <summary>
        /// Same order as the typed overload, but the caller's comparer is used for the Call arrays
        /// instead of the default one.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            Work work = (Work)obj;
            if (this != null)
            {
                if ((Work)obj != null)
                {
                    int num = string.CompareOrdinal(workId, work.workId);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    int num2 = string.CompareOrdinal(workName, work.workName);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Call[]>(comp, workCalls, work.workCalls);
                }
                return 1;
            }
            return ((Work)obj != null) ? (-1) : 0;
        }

        /// <summary>
        /// Uses the same mixing step as Call, again in reverse field order: the Call array's hash
        /// first, then Name, then Id. The array hash comes from FSharp.Core with the supplied
        /// comparer, so it follows each Call's own hash.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Call[]>(comp, workCalls) + ((num << 6) + (num >> 2)));
                num = -1640531527 + ((workName?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
                return -1640531527 + ((workId?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
            }
            return 0;
        }

        public override sealed int GetHashCode()
        {
            // Default hash path, consistent with the comparer-taking overload under
            // GenericEqualityComparer.
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(Work obj, IEqualityComparer comp)
        {
            // Id and Name are checked first, so the costlier array comparison runs only when both
            // strings match. The arrays are compared with the supplied comparer.
            return (this == null) ? (obj == null) : ((obj != null && string.Equals(workId, obj.workId) && string.Equals(workName, obj.workName)) ? LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Call[]>(comp, workCalls, obj.workCalls) : false);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            return obj is Work x ? (Equals(x, comp)) : false;
        }

        public bool Equals(Work obj)
        {
            // Without a comparer, the arrays go through FSharp.Core's equivalence-relation
            // equality instead.
            return (this == null) ? (obj == null) : ((obj != null && string.Equals(workId, obj.workId) && string.Equals(workName, obj.workName)) ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Call[]>(workCalls, obj.workCalls) : false);
        }

        public override sealed bool Equals(object obj)
        {
            // Returns false for null and for any non-Work object.
            return obj is Work x ? Equals(x) : false;
        }
    }
    /// <summary>
    /// Groups an array of Works under an id and a name. Like Work, the whole child array takes part
    /// in equality, hashing and ordering, so two stations are equal only if every nested Work and
    /// Call matches.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Station : IEquatable<Station>, IStructuralEquatable, IComparable<Station>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string stationId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string stationName;

        /// <summary>
        /// Stored by reference from the constructor; changing the array's contents afterwards
        /// changes this station's hash and equality.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Work[] stationWorks;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Id
        {
            [DebuggerNonUserCode]
            get
            {
                return stationId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Name
        {
            [DebuggerNonUserCode]
            get
            {
                return stationName;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public Work[] Works
        {
            [DebuggerNonUserCode]
            get
            {
                return stationWorks;
            }
        }

        /// <summary>
        /// The DynamicDependency attribute serves the same reflective printing as on Call.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Station))]
        public Station(string id, string name, Work[] works)
        {
            stationId = id;
            stationName = name;
            stationWorks = works;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Station, string>>(new PrintfFormat<FSharpFunc<Station, string>, Unit, string, string, Station>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Ordinal Id, then ordinal Name, then the Work arrays through FSharp.Core generic
        /// comparison. The result may be any negative or positive int. A null argument sorts first,
        /// giving 1.
        /// </summary>
        public int CompareTo(Station obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = string.CompareOrdinal(stationId, obj.stationId);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    int num2 = string.CompareOrdinal(stationName, obj.stationName);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Work[]>(LanguagePrimitives.GenericComparer, stationWorks, obj.stationWorks);
                }
                return 1;
            }
            return (obj != null) ? (-1) : 0;
        }

        public int CompareTo(object obj)
        {
            return CompareTo((Station)obj);
        }

        /// <summary>
        /// The casting overload throws on a non-Station argument; otherwise it follows the typed
        /// order but with the caller's comparer for the Work arrays.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            Station station = (Station)obj;
            if (this != null)
            {
                if ((Station)obj != null)
                {
                    int num = string.CompareOrdinal(stationId, station.stationId);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    int num2 = string.CompareOrdinal(stationName, station.stationName);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Work[]>(comp, stationWorks, station.stationWorks);
                }
                return 1;
            }
            return ((Station)obj != null) ? (-1) : 0;
        }

        /// <summary>
        /// The Work array's hash is mixed in first, then Name and Id. Hashing a station therefore
        /// hashes every nested Work, and through them their Calls.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Work[]>(comp, stationWorks) + ((num << 6) + (num >> 2)));
                num = -1640531527 + ((stationName?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
                return -1640531527 + ((stationId?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
            }
            return 0;
        }

        public override sealed int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(Station obj, IEqualityComparer comp)
        {
            // Strings are compared first, and the Work arrays only when Id and Name match, using
            // the supplied comparer.
            return (this == null) ? (obj == null) : ((obj != null && string.Equals(stationId, obj.stationId) && string.Equals(stationName, obj.stationName)) ? LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Work[]>(comp, stationWorks, obj.stationWorks) : false);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            return obj is Station x ? (Equals(x, comp)) : false;
        }

        public bool Equals(Station obj)
        {
            // Default equality uses FSharp.Core's equivalence-relation form for the Work arrays.
            return (this == null) ? (obj == null) : ((obj != null && string.Equals(stationId, obj.stationId) && string.Equals(stationName, obj.stationName)) ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Work[]>(stationWorks, obj.stationWorks) : false);
        }

        public override sealed bool Equals(object obj)
        {
            return obj is Station x ? Equals(x) : false;
        }
    }
    /// <summary>
    /// Root of the hierarchy: an id and a name over an array of Stations. Its equality, hash and
    /// order reach every Station, Work and Call beneath it, so their cost grows with the size of
    /// the whole tree.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ActiveSystem : IEquatable<ActiveSystem>, IStructuralEquatable, IComparable<ActiveSystem>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string systemId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string systemName;

        /// <summary>
        /// The caller's array is kept as is; mutating it after construction changes this system's
        /// equality and hash.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Station[] systemStations;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Id
        {
            [DebuggerNonUserCode]
            get
            {
                return systemId;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Name
        {
            [DebuggerNonUserCode]
            get
            {
                return systemName;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public Station[] Stations
        {
            [DebuggerNonUserCode]
            get
            {
                return systemStations;
            }
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ActiveSystem))]
        public ActiveSystem(string id, string name, Station[] stations)
        {
            systemId = id;
            systemName = name;
            systemStations = stations;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ActiveSystem, string>>(new PrintfFormat<FSharpFunc<ActiveSystem, string>, Unit, string, string, ActiveSystem>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by ordinal systemId, then systemName, then the Station arrays. Callers should
        /// test only the sign of the result, and a null argument gives 1.
        /// </summary>
        public int CompareTo(ActiveSystem obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = string.CompareOrdinal(systemId, obj.systemId);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    int num2 = string.CompareOrdinal(systemName, obj.systemName);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Station[]>(LanguagePrimitives.GenericComparer, systemStations, obj.systemStations);
                }
                return 1;
            }
            return (obj != null) ? (-1) : 0;
        }

        public int CompareTo(object obj)
        {
            return CompareTo((ActiveSystem)obj);
        }

        /// <summary>
        /// Throws InvalidCastException for a non-ActiveSystem argument. The supplied comparer is
        /// forwarded into the Station array comparison.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            ActiveSystem activeSystem = (ActiveSystem)obj;
            if (this != null)
            {
                if ((ActiveSystem)obj != null)
                {
                    int num = string.CompareOrdinal(systemId, activeSystem.systemId);
                    if (num < 0)
                    {
                        return num;
                    }
                    if (num > 0)
                    {
                        return num;
                    }
                    int num2 = string.CompareOrdinal(systemName, activeSystem.systemName);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    if (num2 > 0)
                    {
                        return num2;
                    }
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<Station[]>(comp, systemStations, activeSystem.systemStations);
                }
                return 1;
            }
            return ((ActiveSystem)obj != null) ? (-1) : 0;
        }

        /// <summary>
        /// Same mixing step as the other records: the Station array first, then Name, then Id. Null
        /// strings contribute 0.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<Station[]>(comp, systemStations) + ((num << 6) + (num >> 2)));
                num = -1640531527 + ((systemName?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
                return -1640531527 + ((systemId?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
            }
            return 0;
        }

        public override sealed int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(ActiveSystem obj, IEqualityComparer comp)
        {
            // The Station arrays are compared only after both strings match ordinally, and they
            // use the supplied comparer.
            return (this == null) ? (obj == null) : ((obj != null && string.Equals(systemId, obj.systemId) && string.Equals(systemName, obj.systemName)) ? LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<Station[]>(comp, systemStations, obj.systemStations) : false);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            return obj is ActiveSystem x ? (Equals(x, comp)) : false;
        }

        public bool Equals(ActiveSystem obj)
        {
            // The comparer-free path uses FSharp.Core's equivalence-relation equality for the
            // Station arrays.
            return (this == null) ? (obj == null) : ((obj != null && string.Equals(systemId, obj.systemId) && string.Equals(systemName, obj.systemName)) ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Station[]>(systemStations, obj.systemStations) : false);
        }

        public override sealed bool Equals(object obj)
        {
            // Returns false for null and for any object that is not an ActiveSystem.
            return obj is ActiveSystem x ? Equals(x) : false;
        }
    }
}
