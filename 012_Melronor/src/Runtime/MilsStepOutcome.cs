/*
 * Holds the result of one dispatcher step as a record: a scan number, an optional blocked message,
 * nine yes/no flags and a list of fired ints. The constructor stores the twelve values, and
 * get-only properties expose them to callers. Equality and ordering walk the fields in declaration
 * order and stop at the first one that differs, while hashing is handed to
 * PlantFeatures.FeedComparers.HashStepOutcome. Because these members read the fields one by one,
 * adding, removing or reordering a field means updating the constructor, both CompareTo bodies and
 * both Equals bodies, and checking that hash helper, together.
 */
namespace Melronor.Runtime;

using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

/// <summary>
/// MILS dispatcher step result. Equality and comparison are structural.
/// </summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class MilsStepOutcome : IEquatable<MilsStepOutcome>, IComparable<MilsStepOutcome>, IComparable, System.Collections.IStructuralEquatable, System.Collections.IStructuralComparable
{
    /// <summary>
    /// Scan number; the first key for both ordering and equality.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int scanValue;
    /// <summary>
    /// F# option: None when no message is present, otherwise Some with the message. In F# generic
    /// comparison, None sorts before any Some.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> blockedMessage;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool budgetHitFlag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool changedFlag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool runningFlag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool terminalFinishedFlag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool pendingEdgesFlag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool retainedRequestsFlag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool anotherExecutionProgressingFlag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool stateTransitionFlag;
    /// <summary>
    /// Ints reported as fired, in list order; they are compared element by element, so the order of
    /// items matters for both equality and ordering.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<int> firedList;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool unreturnedDeviceFlag;

    /// <summary>
    /// Get-only views of the fields with no setters, so code outside the assembly sees each value
    /// as it was constructed.
    /// </summary>
    public int Scan { [DebuggerNonUserCode] get => scanValue; }
    public FSharpOption<string> Blocked { [DebuggerNonUserCode] get => blockedMessage; }
    public bool BudgetHit { [DebuggerNonUserCode] get => budgetHitFlag; }
    public bool Changed { [DebuggerNonUserCode] get => changedFlag; }
    public bool Running { [DebuggerNonUserCode] get => runningFlag; }
    public bool TerminalFinished { [DebuggerNonUserCode] get => terminalFinishedFlag; }
    public bool PendingEdges { [DebuggerNonUserCode] get => pendingEdgesFlag; }
    public bool RetainedRequests { [DebuggerNonUserCode] get => retainedRequestsFlag; }
    public bool AnotherExecutionProgressing { [DebuggerNonUserCode] get => anotherExecutionProgressingFlag; }
    public bool StateTransition { [DebuggerNonUserCode] get => stateTransitionFlag; }
    public FSharpList<int> Fired { [DebuggerNonUserCode] get => firedList; }
    public bool UnreturnedDevice { [DebuggerNonUserCode] get => unreturnedDeviceFlag; }

    /// <summary>
    /// Stores each argument as given, with no checks or copies; the parameter order matches the
    /// order in which the comparison and equality members read the fields.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(MilsStepOutcome))]
    public MilsStepOutcome(int scan, FSharpOption<string> blocked, bool budgetHit, bool changed, bool running, bool terminalFinished, bool pendingEdges, bool retainedRequests, bool anotherExecutionProgressing, bool stateTransition, FSharpList<int> fired, bool unreturnedDevice)
    {
        scanValue = scan;
        blockedMessage = blocked;
        budgetHitFlag = budgetHit;
        changedFlag = changed;
        runningFlag = running;
        terminalFinishedFlag = terminalFinished;
        pendingEdgesFlag = pendingEdges;
        retainedRequestsFlag = retainedRequests;
        anotherExecutionProgressingFlag = anotherExecutionProgressing;
        stateTransitionFlag = stateTransition;
        firedList = fired;
        unreturnedDeviceFlag = unreturnedDevice;
    }

    /// <summary>
    /// Formats the record with F# %+A structured printing.
    /// </summary>
    public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<MilsStepOutcome, string>, Unit, string, string, MilsStepOutcome>("%+A")).Invoke(this);
    /// <summary>
    /// Lexicographic ordering over the twelve fields in declaration order; the first non-zero
    /// result is returned. A null argument sorts below any instance. Example: Scan 4 against Scan 7
    /// returns 4.CompareTo(7), which is negative, and no later field is read.
    /// </summary>
    public int CompareTo(MilsStepOutcome obj)
    {
        if (this is not null)
        {
            if (obj is not null)
            {
                int c;
                // Scan decides first; later fields are read only when scans tie.
                c = Scan.CompareTo(obj.Scan);
                if (c != 0)
                    return c;
                // Option and list use F# generic comparison with the default comparer, so None
                // sorts before Some, and a list that is a prefix of another, such as [1; 2]
                // against [1; 2; 3], sorts first.
                c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, Blocked, obj.Blocked);
                if (c != 0)
                    return c;
                // bool.CompareTo puts false before true, so when all earlier fields match, the
                // outcome with the flag unset sorts first.
                c = BudgetHit.CompareTo(obj.BudgetHit);
                if (c != 0)
                    return c;
                c = Changed.CompareTo(obj.Changed);
                if (c != 0)
                    return c;
                c = Running.CompareTo(obj.Running);
                if (c != 0)
                    return c;
                c = TerminalFinished.CompareTo(obj.TerminalFinished);
                if (c != 0)
                    return c;
                c = PendingEdges.CompareTo(obj.PendingEdges);
                if (c != 0)
                    return c;
                c = RetainedRequests.CompareTo(obj.RetainedRequests);
                if (c != 0)
                    return c;
                c = AnotherExecutionProgressing.CompareTo(obj.AnotherExecutionProgressing);
                if (c != 0)
                    return c;
                c = StateTransition.CompareTo(obj.StateTransition);
                if (c != 0)
                    return c;
                // Fired is compared only when all ten earlier fields tie, and UnreturnedDevice is
                // the final tiebreak after it.
                c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpList<int>>(LanguagePrimitives.GenericComparer, Fired, obj.Fired);
                if (c != 0)
                    return c;
                return UnreturnedDevice.CompareTo(obj.UnreturnedDevice);
            }
            // A non-null instance against a null argument sorts after it.
            return 1;
        }
        return obj is null ? 0 : -1;
    }
    /// <summary>
    /// Casts, so a non-null argument of another type throws InvalidCastException.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((MilsStepOutcome)obj);
    /// <summary>
    /// Same field order as the typed overload, but the given comparer is passed to the Blocked and
    /// Fired comparisons; the int and bool fields still use their own CompareTo.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp)
    {
        var oth = (MilsStepOutcome)obj;
        if (this is not null)
        {
            if (obj is MilsStepOutcome)
            {
                int c;
                c = Scan.CompareTo(oth.Scan);
                if (c != 0)
                    return c;
                c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, Blocked, oth.Blocked);
                if (c != 0)
                    return c;
                c = BudgetHit.CompareTo(oth.BudgetHit);
                if (c != 0)
                    return c;
                c = Changed.CompareTo(oth.Changed);
                if (c != 0)
                    return c;
                c = Running.CompareTo(oth.Running);
                if (c != 0)
                    return c;
                c = TerminalFinished.CompareTo(oth.TerminalFinished);
                if (c != 0)
                    return c;
                c = PendingEdges.CompareTo(oth.PendingEdges);
                if (c != 0)
                    return c;
                c = RetainedRequests.CompareTo(oth.RetainedRequests);
                if (c != 0)
                    return c;
                c = AnotherExecutionProgressing.CompareTo(oth.AnotherExecutionProgressing);
                if (c != 0)
                    return c;
                c = StateTransition.CompareTo(oth.StateTransition);
                if (c != 0)
                    return c;
                c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpList<int>>(comp, Fired, oth.Fired);
                if (c != 0)
                    return c;
                return UnreturnedDevice.CompareTo(oth.UnreturnedDevice);
            }
            return 1;
        }
        return obj is MilsStepOutcome ? -1 : 0;
    }
    /// <summary>
    /// Hashing is delegated. Outcomes that Equals calls equal must get equal hashes, so that helper
    /// has to stay in step with the field checks below whenever a field changes.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp)
    {
        if (this is not null)
            return PlantFeatures.FeedComparers.HashStepOutcome(comp, this, null);
        return 0;
    }
    /// <summary>
    /// The default hash passes F#'s generic equality comparer to the comparer overload.
    /// </summary>
    public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    /// <summary>
    /// Field-by-field equality in declaration order, returning false at the first mismatch. The
    /// comparer is used only for Blocked and Fired, while int and bool fields use ==. A null
    /// argument is never equal to an instance.
    /// </summary>
    public bool Equals(MilsStepOutcome obj, System.Collections.IEqualityComparer comp)
    {
        if (this is not null)
        {
            if (obj is not null)
            {
                if (Scan == obj.Scan)
                {
                    // Two None values are equal; two Some values are equal when their strings are.
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, Blocked, obj.Blocked))
                    {
                        if (BudgetHit == obj.BudgetHit)
                        {
                            if (Changed == obj.Changed)
                            {
                                if (Running == obj.Running)
                                {
                                    if (TerminalFinished == obj.TerminalFinished)
                                    {
                                        if (PendingEdges == obj.PendingEdges)
                                        {
                                            if (RetainedRequests == obj.RetainedRequests)
                                            {
                                                if (AnotherExecutionProgressing == obj.AnotherExecutionProgressing)
                                                {
                                                    if (StateTransition == obj.StateTransition)
                                                    {
                                                        // Lists are equal when they have the same length and
                                                        // equal elements in the same positions, e.g. [2; 5]
                                                        // and [5; 2] differ.
                                                        if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpList<int>>(comp, Fired, obj.Fired))
                                                            return UnreturnedDevice == obj.UnreturnedDevice;
                                                        return false;
                                                    }
                                                    return false;
                                                }
                                                return false;
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return obj is null;
    }
    /// <summary>
    /// Anything that is not a MilsStepOutcome, including null, is unequal.
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp)
    {
        switch (obj)
        {
            case MilsStepOutcome o:
                return Equals(o, comp);
            default:
                return false;
        }
    }
    /// <summary>
    /// Same field walk as the comparer overload, but Blocked and Fired use F# generic equality in
    /// its equivalence-relation form, with no comparer passed.
    /// </summary>
    public bool Equals(MilsStepOutcome obj)
    {
        if (this is not null)
        {
            if (obj is not null)
            {
                if (Scan == obj.Scan)
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(Blocked, obj.Blocked))
                    {
                        if (BudgetHit == obj.BudgetHit)
                        {
                            if (Changed == obj.Changed)
                            {
                                if (Running == obj.Running)
                                {
                                    if (TerminalFinished == obj.TerminalFinished)
                                    {
                                        if (PendingEdges == obj.PendingEdges)
                                        {
                                            if (RetainedRequests == obj.RetainedRequests)
                                            {
                                                if (AnotherExecutionProgressing == obj.AnotherExecutionProgressing)
                                                {
                                                    if (StateTransition == obj.StateTransition)
                                                    {
                                                        // For a list of ints this compares length and each
                                                        // element in order, the same outcome as the comparer
                                                        // overload gives with F#'s generic comparer.
                                                        if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<int>>(Fired, obj.Fired))
                                                            return UnreturnedDevice == obj.UnreturnedDevice;
                                                        return false;
                                                    }
                                                    return false;
                                                }
                                                return false;
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return obj is null;
    }
    /// <summary>
    /// The as cast gives null for other types, which falls to the false branch; otherwise the typed
    /// Equals decides.
    /// </summary>
    public sealed override bool Equals(object obj) => (obj as MilsStepOutcome) switch {
        MilsStepOutcome o => Equals(o),
        _ => false,
    };
}
