/*
 * Data shapes for scheduling feed rounds: MilsFeedRound records one round for one API name, and
 * MilsFeedState bundles the scheduler snapshot as F# maps, sets and lists. A round equals another
 * only when all five fields match, and it hashes those same five fields, so equal rounds hash
 * alike. Rounds order first by ordinal API name, and the remaining cases go to FeedComparers.
 * MilsFeedState has no equality or ordering of its own. Its F# collections are persistent, so an
 * update produces a new collection rather than changing the one already stored.
 */
namespace Melronor.Runtime;

using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PlantFeatures;

/// <summary>
/// The record field order is ApiName, Round, Origin, AcceptedScan and CompletedScan, which is also
/// the order Equals checks them. CompletedScan is an F# option, so a round may carry no value
/// there.
/// </summary>
[System.Serializable, CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class MilsFeedRound : IEquatable<MilsFeedRound>, IStructuralEquatable, IComparable<MilsFeedRound>, IComparable, IStructuralComparable
{
    internal string ApiNameValue;

    internal int RoundNumber;

    internal string OriginValue;

    internal int AcceptedScanCount;

    /// <summary>
    /// FSharpOption represents None as null, so this field can be null. Hashing and equality pass
    /// it to F# generic helpers, which accept null.
    /// </summary>
    internal FSharpOption<int> CompletedScanValue;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string ApiName
    {
        [DebuggerNonUserCode]
        get
        {
            return ApiNameValue;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public int Round
    {
        [DebuggerNonUserCode]
        get
        {
            return RoundNumber;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string Origin
    {
        [DebuggerNonUserCode]
        get
        {
            return OriginValue;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public int AcceptedScan
    {
        [DebuggerNonUserCode]
        get
        {
            return AcceptedScanCount;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FSharpOption<int> CompletedScan
    {
        [DebuggerNonUserCode]
        get
        {
            return CompletedScanValue;
        }
    }

    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MilsFeedRound))]
    public MilsFeedRound(string apiName, int round, string origin, int acceptedScan, FSharpOption<int> completedScan)
    {
        ApiNameValue = apiName;
        RoundNumber = round;
        OriginValue = origin;
        AcceptedScanCount = acceptedScan;
        CompletedScanValue = completedScan;
    }

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<MilsFeedRound, string>, Unit, string, string, MilsFeedRound>("%+A")).Invoke((MilsFeedRound)this);
    }

    /// <summary>
    /// Null sorts first. Otherwise only a negative ordinal API-name result is returned here; a zero
    /// or positive result goes, with its value, to FeedComparers.CompareFeedRounds, which gives the
    /// final answer. Example: "alpha" against "beta" is negative and returns at once, but "beta"
    /// against "alpha" still goes to the helper.
    /// </summary>
    public int CompareTo(MilsFeedRound obj)
    {
        if ((object)this != null)
        {
            if (obj != null)
            {
                int num = 0;
                // CompareOrdinal compares UTF-16 code units, so "Zeta" sorts before "alpha"
                // because upper-case letters have lower values. A null name sorts before any
                // non-null name.
                num = String.CompareOrdinal(ApiNameValue, obj.ApiNameValue);
                return num >= 0 ? FeedComparers.CompareFeedRounds(this, obj, num, null) : num;
            }
            else
            {
                return 1;
            }
        }
        else
        {
            if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }

    public int CompareTo(object obj)
    {
        // The cast throws for a non-round argument, and a null argument returns 1.
        return CompareTo((MilsFeedRound)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        MilsFeedRound milsFeedRound = (MilsFeedRound)obj;
        // Null rules match the typed CompareTo. Two non-null rounds go entirely to
        // FeedComparers.CompareFeedRoundsWith with the caller's comparer, without the API-name
        // step above.
        return (object)this != null ? ((MilsFeedRound)obj != null ? FeedComparers.CompareFeedRoundsWith(comp, this, milsFeedRound, null) : 1) : ((MilsFeedRound)obj != null ? -1 : 0);
    }

    /// <summary>
    /// Folds the fields in reverse declaration order, CompletedScan first and ApiName last; each
    /// step sets num = -1640531527 + (fieldHash + (num &lt;&lt; 6) + (num &gt;&gt; 2)). Starting
    /// from 0, the first step is -1640531527 plus the option's hash, and later steps mix in the
    /// running value. Sums wrap silently under C#'s default unchecked arithmetic, and &gt;&gt; is
    /// an arithmetic shift, so a negative running value keeps its sign bits.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if ((object)this != null)
        {
            int num = 0;
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, CompletedScanValue) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (AcceptedScanCount + ((num << 6) + (num >> 2)));
            // A null Origin or ApiName contributes 0. string.GetHashCode is randomized per process
            // on modern .NET, so the result is not stable across runs.
            num = -1640531527 + ((OriginValue == null ? 0 : OriginValue.GetHashCode()) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (RoundNumber + ((num << 6) + (num >> 2)));
            return -1640531527 + ((ApiNameValue == null ? 0 : ApiNameValue.GetHashCode()) + ((num << 6) + (num >> 2)));
        }
        else
        {
            return 0;
        }
    }

    public sealed override int GetHashCode()
    {
        IEqualityComparer @object = LanguagePrimitives.GenericEqualityComparer;
        return GetHashCode((IEqualityComparer)@object);
    }

    /// <summary>
    /// Checks ApiName, Round, Origin and AcceptedScan in that order with ordinal and integer
    /// equality, and only then compares the CompletedScan options through the supplied comparer.
    /// The first mismatch ends the chain with false.
    /// </summary>
    public bool Equals(MilsFeedRound obj, IEqualityComparer comp)
    {
        if ((object)this != null)
        {
            if (obj != null)
            {
                return string.Equals(ApiNameValue, obj.ApiNameValue) ? RoundNumber == obj.RoundNumber ? string.Equals(OriginValue, obj.OriginValue) ? AcceptedScanCount == obj.AcceptedScanCount ? LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, CompletedScanValue, obj.CompletedScanValue) : false : false : false : false;
            }
            else
            {
                return false;
            }
        }
        else
        {
            if (obj != null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        MilsFeedRound milsFeedRound = obj as MilsFeedRound;
        return milsFeedRound != null ? Equals((MilsFeedRound)milsFeedRound, (IEqualityComparer)comp) : false;
    }

    public bool Equals(MilsFeedRound obj)
    {
        if ((object)this != null)
        {
            if (obj != null)
            {
                // Same chain as the comparer overload, except the options use F#'s ER equality:
                // None equals None, and Some 4 equals only Some 4.
                return string.Equals(ApiNameValue, obj.ApiNameValue) ? RoundNumber == obj.RoundNumber ? string.Equals(OriginValue, obj.OriginValue) ? AcceptedScanCount == obj.AcceptedScanCount ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(CompletedScanValue, obj.CompletedScanValue) : false : false : false : false;
            }
            else
            {
                return false;
            }
        }
        else
        {
            if (obj != null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    public sealed override bool Equals(object obj)
    {
        MilsFeedRound milsFeedRound = obj as MilsFeedRound;
        // The as-cast gives false for null or for any other type.
        return milsFeedRound != null ? Equals((MilsFeedRound)milsFeedRound) : false;
    }
}


/// <summary>
/// NoComparison and NoEquality tell F# this record has no structural equality or ordering. No
/// Equals or GetHashCode override exists here, so two states are equal only when they are the same
/// object.
/// </summary>
[System.Serializable, CompilationMapping(SourceConstructFlags.RecordType), NoComparison, NoEquality]
public sealed class MilsFeedState
{
    internal FSharpMap<string, int> InFlightMap;

    internal FSharpMap<string, string> QueuedMap;

    internal FSharpMap<string, string> WaitingMap;

    internal FSharpList<MilsFeedRound> RoundList;

    internal FSharpList<MilsFeedReceipt> ReceiptList;

    /// <summary>
    /// Maps each string key to a set of (string, int) pairs. The F# set keeps those pairs unique
    /// and ordered structurally, comparing the string first and then the int.
    /// </summary>
    internal FSharpMap<string, FSharpSet<Tuple<string, int>>> CausalRoundMap;

    /// <summary>
    /// Both sets hold distinct strings, so adding a string that is already present leaves the set
    /// unchanged.
    /// </summary>
    internal FSharpSet<string> CompletedSelfLoopSet;

    internal FSharpSet<string> SeenSelfRestartSet;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public FSharpMap<string, int> InFlight
    {
        [DebuggerNonUserCode]
        get
        {
            return InFlightMap;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public FSharpMap<string, string> Queued
    {
        [DebuggerNonUserCode]
        get
        {
            return QueuedMap;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public FSharpMap<string, string> Waiting
    {
        [DebuggerNonUserCode]
        get
        {
            return WaitingMap;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public FSharpList<MilsFeedRound> Rounds
    {
        [DebuggerNonUserCode]
        get
        {
            return RoundList;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FSharpList<MilsFeedReceipt> Receipts
    {
        [DebuggerNonUserCode]
        get
        {
            return ReceiptList;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public FSharpMap<string, FSharpSet<Tuple<string, int>>> CausalRounds
    {
        [DebuggerNonUserCode]
        get
        {
            return CausalRoundMap;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public FSharpSet<string> CompletedSelfLoopCandidates
    {
        [DebuggerNonUserCode]
        get
        {
            return CompletedSelfLoopSet;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public FSharpSet<string> SeenSelfRestart
    {
        [DebuggerNonUserCode]
        get
        {
            return SeenSelfRestartSet;
        }
    }

    /// <summary>
    /// Stores the eight references as given, with no copying and no null checks.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MilsFeedState))]
    public MilsFeedState(FSharpMap<string, int> inFlight, FSharpMap<string, string> queued, FSharpMap<string, string> waiting, FSharpList<MilsFeedRound> rounds, FSharpList<MilsFeedReceipt> receipts, FSharpMap<string, FSharpSet<Tuple<string, int>>> causalRounds, FSharpSet<string> completedSelfLoopCandidates, FSharpSet<string> seenSelfRestart)
    {
        InFlightMap = inFlight;
        QueuedMap = queued;
        WaitingMap = waiting;
        RoundList = rounds;
        ReceiptList = receipts;
        CausalRoundMap = causalRounds;
        CompletedSelfLoopSet = completedSelfLoopCandidates;
        SeenSelfRestartSet = seenSelfRestart;
    }

    public override string ToString()
    {
        // %+A prints each field by name and walks into the maps, sets and lists it holds, so the
        // text grows with the schedule.
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<MilsFeedState, string>, Unit, string, string, MilsFeedState>("%+A")).Invoke((MilsFeedState)this);
    }
}
