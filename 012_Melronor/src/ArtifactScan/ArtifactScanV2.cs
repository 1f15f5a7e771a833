/*
 * Defines two immutable records for scan results: ArtifactInstructionObservation holds what was
 * seen for one instruction, and ArtifactInstructionTrace holds a header plus a list of those
 * observations. The header covers schema, source hash, id namespace, scan index, capacities,
 * counters and a completeness flag. Each constructor copies its arguments into internal fields
 * that only read-only properties expose, so nothing changes after construction. Equality, ordering
 * and hashing check a few leading fields inline, then hand the rest to ArtifactScanComparers.
 * ToString uses F# "%+A" structured formatting for both types.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using PlantFeatures;

namespace Melronor.ArtifactScan;

/// <summary>
/// One instruction's recorded state. The CompilationMapping indices 0 to 12 on the properties
/// follow the constructor's parameter order, and no member can reassign a field, so an instance can
/// sit in several lists at once without copying.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class ArtifactInstructionObservation : IEquatable<ArtifactInstructionObservation>, IStructuralEquatable, IComparable<ArtifactInstructionObservation>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Backing fields are hidden from the debugger so it shows only the matching public properties;
    /// each is assigned exactly once, in the constructor.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int instructionOrdinal;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int sourceLine;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string targetName;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool targetSynthetic;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<ArtifactOperandRead> operandReadList;
    /// <summary>
    /// Stored as given, with no check against the length of operandReadList, so the list and this
    /// count agree only as far as the caller makes them.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int droppedOperandCount;
    /// <summary>
    /// The optional fields use FSharpOption, whose None case is represented as null in .NET. Test
    /// them with IsSome/IsNone or pattern matching rather than reading .Value directly.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<bool> enabledFlag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<string> executionStateText;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<ScalarValue> evaluatedValue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<ScalarValue> targetValueBefore;
    /// <summary>
    /// The candidate value and candidateWriteDone are stored independently. Some here does not
    /// imply the write flag is true, because nothing in this type links them.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<ScalarValue> candidateValueAfter;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool candidateWriteDone;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<ArtifactScanFault> faultValue;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public int InstructionIndex
    {
        [DebuggerNonUserCode]
        get
        {
            return instructionOrdinal;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public int OriginLine
    {
        [DebuggerNonUserCode]
        get
        {
            return sourceLine;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string Target
    {
        [DebuggerNonUserCode]
        get
        {
            return targetName;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public bool TargetIsSynthetic
    {
        [DebuggerNonUserCode]
        get
        {
            return targetSynthetic;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public FSharpList<ArtifactOperandRead> OperandReads
    {
        [DebuggerNonUserCode]
        get
        {
            return operandReadList;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public int DroppedOperandReadCount
    {
        [DebuggerNonUserCode]
        get
        {
            return droppedOperandCount;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public FSharpOption<bool> Enabled
    {
        [DebuggerNonUserCode]
        get
        {
            return enabledFlag;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public FSharpOption<string> ExecutionStatus
    {
        [DebuggerNonUserCode]
        get
        {
            return executionStateText;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public FSharpOption<ScalarValue> EvaluatedResult
    {
        [DebuggerNonUserCode]
        get
        {
            return evaluatedValue;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public FSharpOption<ScalarValue> TargetBefore
    {
        [DebuggerNonUserCode]
        get
        {
            return targetValueBefore;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public FSharpOption<ScalarValue> CandidateTargetAfter
    {
        [DebuggerNonUserCode]
        get
        {
            return candidateValueAfter;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 11)]
    public bool CandidateWriteApplied
    {
        [DebuggerNonUserCode]
        get
        {
            return candidateWriteDone;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 12)]
    public FSharpOption<ArtifactScanFault> FaultOpt
    {
        [DebuggerNonUserCode]
        get
        {
            return faultValue;
        }
    }

    /// <summary>
    /// DynamicDependency keeps every field and property of this type from being trimmed, which
    /// reflection-based printing such as the "%+A" in ToString relies on.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ArtifactInstructionObservation))]
    public ArtifactInstructionObservation(int instructionIndex, int originLine, string target, bool targetIsSynthetic, FSharpList<ArtifactOperandRead> operandReads, int droppedOperandReadCount, FSharpOption<bool> enabled, FSharpOption<string> executionStatus, FSharpOption<ScalarValue> evaluatedResult, FSharpOption<ScalarValue> targetBefore, FSharpOption<ScalarValue> candidateTargetAfter, bool candidateWriteApplied, FSharpOption<ArtifactScanFault> faultOpt)
    {
        instructionOrdinal = instructionIndex;
        sourceLine = originLine;
        targetName = target;
        targetSynthetic = targetIsSynthetic;
        operandReadList = operandReads;
        droppedOperandCount = droppedOperandReadCount;
        enabledFlag = enabled;
        executionStateText = executionStatus;
        evaluatedValue = evaluatedResult;
        targetValueBefore = targetBefore;
        candidateValueAfter = candidateTargetAfter;
        candidateWriteDone = candidateWriteApplied;
        faultValue = faultOpt;
    }

    /// <summary>
    /// "%+A" prints the record structurally with its field names, so output changes whenever a
    /// field is added or renamed.
    /// </summary>
    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<ArtifactInstructionObservation, string>, Unit, string, string, ArtifactInstructionObservation>("%+A")).Invoke(this);
    }

    /// <summary>
    /// A null argument makes this instance sort after it (result 1). Otherwise the whole ordering
    /// comes from CompareObservationHeaders, so how a list of observations sorts depends entirely
    /// on that helper.
    /// </summary>
    public int CompareTo(ArtifactInstructionObservation obj)
    {
        return this == null ? (obj == null ? 0 : -1) : (obj == null ? 1 : ArtifactScanComparers.CompareObservationHeaders(this, obj, null));
    }

    public int CompareTo(object obj)
    {
        // The cast throws InvalidCastException when obj is some other type; a null obj casts
        // without error and yields 1.
        return CompareTo((ArtifactInstructionObservation)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        ArtifactInstructionObservation artifactInstructionObservation = (ArtifactInstructionObservation)obj;
        // The same null rules as the typed overload, but the caller's comparer is passed through
        // so the helper can use it for nested values.
        return this == null ? (artifactInstructionObservation == null ? 0 : -1) : (artifactInstructionObservation == null ? 1 : ArtifactScanComparers.CompareObservationHeadersWithComparer(comp, this, artifactInstructionObservation, null));
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        // The hash is computed wholly by ObservationHashCode with the given comparer; it must stay
        // consistent with the Equals overloads below.
        return this == null ? 0 : ArtifactScanComparers.ObservationHashCode(comp, this, null);
    }

    public sealed override int GetHashCode()
    {
        // Uses the generic F# equality comparer so the plain hash matches the IStructuralEquatable
        // path when that comparer is supplied.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(ArtifactInstructionObservation obj, IEqualityComparer comp)
    {
        // Checks index, origin line, target (ordinal string equality) and the synthetic flag
        // inline, stopping at the first mismatch. For example, observations with index 3 and 4 are
        // unequal before the helper runs. Only if all four match does
        // ObservationEqualsWithComparer compare the remaining fields with comp.
        return this == null ? obj == null : (obj != null && instructionOrdinal == obj.instructionOrdinal && sourceLine == obj.sourceLine && string.Equals(targetName, obj.targetName) && targetSynthetic == obj.targetSynthetic && ArtifactScanComparers.ObservationEqualsWithComparer(this, obj, comp, null));
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        // Any object that is not an observation, including null, is unequal.
        if (obj is ArtifactInstructionObservation artifactInstructionObservation)
        {
            return Equals(artifactInstructionObservation, comp);
        }
        return false;
    }

    public bool Equals(ArtifactInstructionObservation obj)
    {
        // Checks index, origin line and target inline, then ObservationStructuralEquals for the
        // rest. TargetIsSynthetic is not checked inline here, so whether it affects this overload
        // is decided by that helper.
        return this == null ? obj == null : (obj != null && instructionOrdinal == obj.instructionOrdinal && sourceLine == obj.sourceLine && string.Equals(targetName, obj.targetName) && ArtifactScanComparers.ObservationStructuralEquals(this, obj, null));
    }

    public sealed override bool Equals(object obj)
    {
        // Routes to the typed overload; a null or foreign-typed obj gives false.
        if (obj is ArtifactInstructionObservation artifactInstructionObservation)
        {
            return Equals(artifactInstructionObservation);
        }
        return false;
    }
}

/// <summary>
/// A trace header plus its observation list. Like the observation type, it is immutable after
/// construction, with CompilationMapping indices 0 to 10 following constructor order.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class ArtifactInstructionTrace : IEquatable<ArtifactInstructionTrace>, IStructuralEquatable, IComparable<ArtifactInstructionTrace>, IComparable, IStructuralComparable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string schemaText;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string sourceHash;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string idNamespaceText;
    /// <summary>
    /// Unlike the other counters, the scan index is a long.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal long scanOrdinal;
    /// <summary>
    /// The capacities and the observed and dropped counters are stored exactly as passed. Nothing
    /// here checks them against each other or against the length of recordList.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int recordLimit;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int operandReadLimit;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int observedCount;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int droppedRecords;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int droppedReads;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool isComplete;
    /// <summary>
    /// The observations are held in an immutable F# list, so sharing the trace never exposes a list
    /// that can be changed later.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<ArtifactInstructionObservation> recordList;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Schema
    {
        [DebuggerNonUserCode]
        get
        {
            return schemaText;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string SourceUtf8Sha256
    {
        [DebuggerNonUserCode]
        get
        {
            return sourceHash;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string InstructionIdNamespace
    {
        [DebuggerNonUserCode]
        get
        {
            return idNamespaceText;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public long ScanIndex
    {
        [DebuggerNonUserCode]
        get
        {
            return scanOrdinal;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public int RecordCapacity
    {
        [DebuggerNonUserCode]
        get
        {
            return recordLimit;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public int OperandReadCapacity
    {
        [DebuggerNonUserCode]
        get
        {
            return operandReadLimit;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public int ObservedInstructionCount
    {
        [DebuggerNonUserCode]
        get
        {
            return observedCount;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public int DroppedRecordCount
    {
        [DebuggerNonUserCode]
        get
        {
            return droppedRecords;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public int DroppedOperandReadCount
    {
        [DebuggerNonUserCode]
        get
        {
            return droppedReads;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public bool Complete
    {
        [DebuggerNonUserCode]
        get
        {
            return isComplete;
        }
    }

    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public FSharpList<ArtifactInstructionObservation> Records
    {
        [DebuggerNonUserCode]
        get
        {
            return recordList;
        }
    }

    /// <summary>
    /// Copies arguments unchanged. DynamicDependency preserves every field and property for
    /// reflection-based printing.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ArtifactInstructionTrace))]
    public ArtifactInstructionTrace(string schema, string sourceUtf8Sha256, string instructionIdNamespace, long scanIndex, int recordCapacity, int operandReadCapacity, int observedInstructionCount, int droppedRecordCount, int droppedOperandReadCount, bool complete, FSharpList<ArtifactInstructionObservation> records)
    {
        schemaText = schema;
        sourceHash = sourceUtf8Sha256;
        idNamespaceText = instructionIdNamespace;
        scanOrdinal = scanIndex;
        recordLimit = recordCapacity;
        operandReadLimit = operandReadCapacity;
        observedCount = observedInstructionCount;
        droppedRecords = droppedRecordCount;
        droppedReads = droppedOperandReadCount;
        isComplete = complete;
        recordList = records;
    }

    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<ArtifactInstructionTrace, string>, Unit, string, string, ArtifactInstructionTrace>("%+A")).Invoke(this);
    }

    public int CompareTo(ArtifactInstructionTrace obj)
    {
        // Orders first by schema, then source hash, then id namespace, each with ordinal
        // (code-unit) comparison, and returns at the first nonzero result. For example, schema "A"
        // against "a" gives a negative value from the first step alone. CompareTraceHeaders
        // decides only when all three strings are equal.
        return this == null ? (obj == null ? 0 : -1) : (obj == null ? 1 : string.CompareOrdinal(schemaText, obj.schemaText) is var c1 and not 0 ? c1 : string.CompareOrdinal(sourceHash, obj.sourceHash) is var c2 and not 0 ? c2 : string.CompareOrdinal(idNamespaceText, obj.idNamespaceText) is var c3 and not 0 ? c3 : ArtifactScanComparers.CompareTraceHeaders(this, obj, null));
    }

    public int CompareTo(object obj)
    {
        // The cast throws for a non-trace object; a null obj yields 1.
        return CompareTo((ArtifactInstructionTrace)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        ArtifactInstructionTrace artifactInstructionTrace = (ArtifactInstructionTrace)obj;
        // The three leading strings are still compared ordinally whatever comp is; only
        // CompareTraceHeadersWithComparer receives the caller's comparer.
        return this == null ? (artifactInstructionTrace == null ? 0 : -1) : (artifactInstructionTrace == null ? 1 : string.CompareOrdinal(schemaText, artifactInstructionTrace.schemaText) is var c1 and not 0 ? c1 : string.CompareOrdinal(sourceHash, artifactInstructionTrace.sourceHash) is var c2 and not 0 ? c2 : string.CompareOrdinal(idNamespaceText, artifactInstructionTrace.idNamespaceText) is var c3 and not 0 ? c3 : ArtifactScanComparers.CompareTraceHeadersWithComparer(comp, this, artifactInstructionTrace, null));
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        // The hash is computed entirely by TraceHashCode, which must agree with the Equals
        // overloads for traces used as keys.
        return this == null ? 0 : ArtifactScanComparers.TraceHashCode(comp, this, null);
    }

    public sealed override int GetHashCode()
    {
        // Uses the generic F# equality comparer, matching the structural path.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(ArtifactInstructionTrace obj, IEqualityComparer comp)
    {
        // Schema and source hash are compared inline with ordinal equality, so traces of different
        // sources are rejected before TraceEquals compares the rest with comp.
        return this == null ? obj == null : (obj != null && string.Equals(schemaText, obj.schemaText) && string.Equals(sourceHash, obj.sourceHash) && ArtifactScanComparers.TraceEquals(this, obj, comp, null));
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        // Non-trace or null arguments are unequal.
        if (obj is ArtifactInstructionTrace artifactInstructionTrace)
        {
            return Equals(artifactInstructionTrace, comp);
        }
        return false;
    }

    public bool Equals(ArtifactInstructionTrace obj)
    {
        // Only the schema is checked inline; the source hash and all later fields are left to
        // TraceStructuralEquals.
        return this == null ? obj == null : (obj != null && string.Equals(schemaText, obj.schemaText) && ArtifactScanComparers.TraceStructuralEquals(this, obj, null));
    }

    public sealed override bool Equals(object obj)
    {
        // Routes to the typed overload; a null or foreign-typed obj gives false.
        if (obj is ArtifactInstructionTrace artifactInstructionTrace)
        {
            return Equals(artifactInstructionTrace);
        }
        return false;
    }
}
