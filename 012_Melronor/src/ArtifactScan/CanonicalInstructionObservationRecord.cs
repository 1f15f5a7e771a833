/*
 * Holds one immutable observation of an instruction. It carries run and attempt identifiers, three
 * Sha256-named strings, a subscription identity, scan and time values, the instruction's id, index
 * and sequence, an optional source span, an expression path, operand values, execution status,
 * target before and after values, and trace counters. The constructor stores its 24 arguments
 * without checks into readonly fields, and each field is read through a getter tagged with its
 * position 0 to 23. Ordering compares Schema, RunId and AttemptId ordinally and hands the rest to
 * ArtifactScanComparers. Equality tests leading strings and then delegates there too, hashing is
 * delegated entirely, and ToString uses F# structured formatting.
 */
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PlantFeatures;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using static Microsoft.FSharp.Core.Operators;


namespace Melronor.ArtifactScan
{
  /// <summary>
  /// Marked serializable and mapped as an F# record type, so F# reflection and printing treat it as
  /// a record whose fields follow the Field indices on the properties below; it also implements
  /// generic and structural equality and comparison.
  /// </summary>
  [Serializable]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  public sealed class CanonicalInstructionObservationRecord : global::System.IEquatable<CanonicalInstructionObservationRecord>, global::System.Collections.IStructuralEquatable, global::System.IComparable<CanonicalInstructionObservationRecord>, global::System.IComparable, global::System.Collections.IStructuralComparable
  {
    /// <summary>
    /// Each backing field is readonly and hidden from the debugger, so an instance never changes
    /// after construction and the debugger shows the public properties instead of these duplicates.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string SchemaValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string RunIdValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string AttemptIdValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string ManifestSha256Value;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string LoadedArtifactSha256Value;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string SourceMapSha256Value;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string SubscriptionIdentityValue;

    /// <summary>
    /// StateScan is held as a 64-bit integer, while LogicalTimeNs below is kept as a string, so any
    /// numeric use of the logical time needs parsing by the caller.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly long StateScanValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string LogicalTimeNsValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string InstructionIdValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int InstructionIndexValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int ObservationSequenceValue;

    /// <summary>
    /// Optional pair of ints; FSharpOption represents None as null, so a missing span reads back as
    /// a null reference from C#.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpOption<Tuple<int, int>> SourceSpanValue;

    /// <summary>
    /// Immutable F# list of pairs, each a string with its own list of ints; an empty path is
    /// FSharpList.Empty, not null, when built from F#.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpList<Tuple<string, FSharpList<int>>> ExpressionPathValue;

    /// <summary>
    /// Pairs of a name and a ScalarValue, kept in list order, so two records whose pairs are in
    /// different orders hold different lists.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpList<Tuple<string, ScalarValue>> OperandValuesBeforeValue;

    /// <summary>
    /// Three states: Some true, Some false, or None (null), so callers must check for None before
    /// reading Value.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpOption<bool> EnabledValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string ExecutionStatusValue;

    /// <summary>
    /// Optional result; None, which is null, is stored when no result was supplied.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpOption<ScalarValue> EvaluatedResultValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly string TargetValue;

    /// <summary>
    /// TargetBefore and TargetAfter are separate options, so either side can be absent
    /// independently of the other and of WriteApplied.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpOption<ScalarValue> TargetBeforeValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly FSharpOption<ScalarValue> TargetAfterValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly bool WriteAppliedValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly long TraceWatermarkValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly int DroppedCountValue;

    /// <summary>
    /// The Field index gives this property's position in the record (Schema is 0, DroppedCount is
    /// 23); keep the indices in step with the constructor's parameter order when adding fields.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string Schema
    {
      [DebuggerNonUserCode]
      get
      {
        return this.SchemaValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public string RunId
    {
      [DebuggerNonUserCode]
      get
      {
        return this.RunIdValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public string AttemptId
    {
      [DebuggerNonUserCode]
      get
      {
        return this.AttemptIdValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public string ManifestSha256
    {
      [DebuggerNonUserCode]
      get
      {
        return this.ManifestSha256Value;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public string LoadedArtifactSha256
    {
      [DebuggerNonUserCode]
      get
      {
        return this.LoadedArtifactSha256Value;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    public string SourceMapSha256
    {
      [DebuggerNonUserCode]
      get
      {
        return this.SourceMapSha256Value;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
    public string SubscriptionIdentity
    {
      [DebuggerNonUserCode]
      get
      {
        return this.SubscriptionIdentityValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
    public long StateScan
    {
      [DebuggerNonUserCode]
      get
      {
        return this.StateScanValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
    public string LogicalTimeNs
    {
      [DebuggerNonUserCode]
      get
      {
        return this.LogicalTimeNsValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
    public string InstructionId
    {
      [DebuggerNonUserCode]
      get
      {
        return this.InstructionIdValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
    public int InstructionIndex
    {
      [DebuggerNonUserCode]
      get
      {
        return this.InstructionIndexValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
    public int ObservationSequence
    {
      [DebuggerNonUserCode]
      get
      {
        return this.ObservationSequenceValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
    public FSharpOption<Tuple<int, int>> SourceSpan
    {
      [DebuggerNonUserCode]
      get
      {
        return this.SourceSpanValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
    public FSharpList<Tuple<string, FSharpList<int>>> ExpressionPath
    {
      [DebuggerNonUserCode]
      get
      {
        return this.ExpressionPathValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 14)]
    public FSharpList<Tuple<string, ScalarValue>> OperandValuesBefore
    {
      [DebuggerNonUserCode]
      get
      {
        return this.OperandValuesBeforeValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 15)]
    public FSharpOption<bool> Enabled
    {
      [DebuggerNonUserCode]
      get
      {
        return this.EnabledValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 16)]
    public string ExecutionStatus
    {
      [DebuggerNonUserCode]
      get
      {
        return this.ExecutionStatusValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 17)]
    public FSharpOption<ScalarValue> EvaluatedResult
    {
      [DebuggerNonUserCode]
      get
      {
        return this.EvaluatedResultValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 18)]
    public string Target
    {
      [DebuggerNonUserCode]
      get
      {
        return this.TargetValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 19)]
    public FSharpOption<ScalarValue> TargetBefore
    {
      [DebuggerNonUserCode]
      get
      {
        return this.TargetBeforeValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 20)]
    public FSharpOption<ScalarValue> TargetAfter
    {
      [DebuggerNonUserCode]
      get
      {
        return this.TargetAfterValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 21)]
    public bool WriteApplied
    {
      [DebuggerNonUserCode]
      get
      {
        return this.WriteAppliedValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 22)]
    public long TraceWatermark
    {
      [DebuggerNonUserCode]
      get
      {
        return this.TraceWatermarkValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 23)]
    public int DroppedCount
    {
      [DebuggerNonUserCode]
      get
      {
        return this.DroppedCountValue;
      }
    }

    /// <summary>
    /// DynamicDependency tells the trimmer to keep every public and non-public field and property
    /// of this type whenever the constructor is kept, so reflection-based printing and
    /// serialization still find them after trimming.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.ArtifactScan.CanonicalInstructionObservationRecord))]
    public CanonicalInstructionObservationRecord(string schema, string runId, string attemptId, string manifestSha256, string loadedArtifactSha256, string sourceMapSha256, string subscriptionIdentity, long stateScan, string logicalTimeNs, string instructionId, int instructionIndex, int observationSequence, FSharpOption<Tuple<int, int>> sourceSpan, FSharpList<Tuple<string, FSharpList<int>>> expressionPath, FSharpList<Tuple<string, ScalarValue>> operandValuesBefore, FSharpOption<bool> enabled, string executionStatus, FSharpOption<ScalarValue> evaluatedResult, string target, FSharpOption<ScalarValue> targetBefore, FSharpOption<ScalarValue> targetAfter, bool writeApplied, long traceWatermark, int droppedCount)
    {
      // Arguments are copied into fields in parameter order with no validation; null strings, null
      // lists and None options are all stored as given.
      this.SchemaValue = schema;
      this.RunIdValue = runId;
      this.AttemptIdValue = attemptId;
      this.ManifestSha256Value = manifestSha256;
      this.LoadedArtifactSha256Value = loadedArtifactSha256;
      this.SourceMapSha256Value = sourceMapSha256;
      this.SubscriptionIdentityValue = subscriptionIdentity;
      this.StateScanValue = stateScan;
      this.LogicalTimeNsValue = logicalTimeNs;
      this.InstructionIdValue = instructionId;
      this.InstructionIndexValue = instructionIndex;
      this.ObservationSequenceValue = observationSequence;
      this.SourceSpanValue = sourceSpan;
      this.ExpressionPathValue = expressionPath;
      this.OperandValuesBeforeValue = operandValuesBefore;
      this.EnabledValue = enabled;
      this.ExecutionStatusValue = executionStatus;
      this.EvaluatedResultValue = evaluatedResult;
      this.TargetValue = target;
      this.TargetBeforeValue = targetBefore;
      this.TargetAfterValue = targetAfter;
      this.WriteAppliedValue = writeApplied;
      this.TraceWatermarkValue = traceWatermark;
      this.DroppedCountValue = droppedCount;
    }

    public override string ToString()
    {
      // Formats the record with the F# "%+A" pattern, which prints it in structured form with its
      // field names and values.
      return PrintFormatToString<FSharpFunc<CanonicalInstructionObservationRecord, string>>(new PrintfFormat<FSharpFunc<CanonicalInstructionObservationRecord, string>, Unit, string, string, CanonicalInstructionObservationRecord>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders records by Schema, then RunId, then AttemptId, each with string.CompareOrdinal, so
    /// ordering is by character code and case-sensitive ("B" sorts before "a"). Only when all three
    /// are decided does ArtifactScanComparers finish the ordering.
    /// </summary>
    public int CompareTo(CanonicalInstructionObservationRecord obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          IComparer genericComparer;
          int num;
          genericComparer = LanguagePrimitives.GenericComparer;
          // Example: Schema "v1" against "v2" gives a negative ordinal result, which is returned
          // at once, and no later field is examined.
          num = string.CompareOrdinal(this.SchemaValue, obj.SchemaValue);
          if (num < 0)
            return num;
          if (num > 0)
            return num;
          genericComparer = LanguagePrimitives.GenericComparer;
          int num2 = string.CompareOrdinal(this.RunIdValue, obj.RunIdValue);
          if (num2 < 0)
            return num2;
          if (num2 > 0)
            return num2;
          genericComparer = LanguagePrimitives.GenericComparer;
          int num3 = string.CompareOrdinal(this.AttemptIdValue, obj.AttemptIdValue);
          if (num3 < 0)
            return num3;
          // At this point AttemptId compared equal or greater, so num3 is zero or positive;
          // CompareRecordNames receives that result along with both records and produces the final
          // answer.
          return ArtifactScanComparers.CompareRecordNames(this, obj, num3, null);
        }
        // A null argument sorts before any existing record, so this record compares greater and 1
        // is returned.
        return 1;
      }
      if (obj != null)
        return -1;
      return 0;
    }

    public int CompareTo(object obj)
    {
      // Casts with a hard cast: a null argument becomes a null record and yields 1, while an
      // object of another type throws InvalidCastException.
      return this.CompareTo((CanonicalInstructionObservationRecord)obj);
    }

    /// <summary>
    /// Structural comparison over the same three leading strings, ordinal and in the same order as
    /// the typed CompareTo, with the supplied comparer handed on for the remaining fields.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      // Hard cast, so a non-record argument throws rather than returning a value.
      CanonicalInstructionObservationRecord that = (CanonicalInstructionObservationRecord)obj;
      if (this != null)
      {
        if (that != null)
        {
          int num = string.CompareOrdinal(this.SchemaValue, that.SchemaValue);
          if (num < 0)
            return num;
          if (num > 0)
            return num;
          int num2 = string.CompareOrdinal(this.RunIdValue, that.RunIdValue);
          if (num2 < 0)
            return num2;
          if (num2 > 0)
            return num2;
          int num3 = string.CompareOrdinal(this.AttemptIdValue, that.AttemptIdValue);
          if (num3 < 0)
            return num3;
          // Same hand-off as the typed overload, but it passes comp so ArtifactScanComparers can
          // use the caller's comparer for the rest of the record.
          return ArtifactScanComparers.CompareRecordNamesWithComparer(comp, this, that, num3, null);
        }
        return 1;
      }
      if (that != null)
        return -1;
      return 0;
    }

    /// <summary>
    /// Hashing is delegated entirely to ArtifactScanComparers.RecordHashCode with the given
    /// comparer; records that compare equal must produce the same hash, so any change to the
    /// equality checks here has to be matched there.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
        return ArtifactScanComparers.RecordHashCode(comp, this, null);
      return 0;
    }

    public sealed override int GetHashCode()
    {
      // Parameterless hash uses the F# generic equality comparer, so dictionary and set lookups
      // hash the same way as structural equality with that comparer.
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Equality under a supplied comparer first tests seven string fields (Schema through
    /// SubscriptionIdentity) with string.Equals, which is ordinal and treats two nulls as equal,
    /// and returns false at the first mismatch.
    /// </summary>
    public bool Equals(CanonicalInstructionObservationRecord obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(this.SchemaValue, obj.SchemaValue))
          {
            if (string.Equals(this.RunIdValue, obj.RunIdValue))
            {
              if (string.Equals(this.AttemptIdValue, obj.AttemptIdValue))
              {
                if (string.Equals(this.ManifestSha256Value, obj.ManifestSha256Value))
                {
                  if (string.Equals(this.LoadedArtifactSha256Value, obj.LoadedArtifactSha256Value))
                  {
                    if (string.Equals(this.SourceMapSha256Value, obj.SourceMapSha256Value))
                    {
                      if (string.Equals(this.SubscriptionIdentityValue, obj.SubscriptionIdentityValue))
                      {
                        // All seven strings matched; RecordEquals compares the remaining fields
                        // and uses comp for them.
                        return ArtifactScanComparers.RecordEquals(this, obj, comp, null);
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
      // Reached only when this is null: two nulls count as equal, and a null against a record does
      // not.
      return obj == null;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      CanonicalInstructionObservationRecord canonicalInstructionObservationRecord = this;
      // Uses an "as" cast, so a null or an object of another type yields false instead of
      // throwing.
      CanonicalInstructionObservationRecord canonicalInstructionObservationRecord2 = obj as CanonicalInstructionObservationRecord;
      if ((object)canonicalInstructionObservationRecord2 != null)
      {
        return canonicalInstructionObservationRecord.Equals(canonicalInstructionObservationRecord2, comp);
      }
      return false;
    }

    /// <summary>
    /// Typed equality without a comparer checks five string fields here, Schema through
    /// LoadedArtifactSha256, in order and stopping at the first mismatch, before handing the rest
    /// to RecordStructuralEquals.
    /// </summary>
    public bool Equals(CanonicalInstructionObservationRecord obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          if (string.Equals(this.SchemaValue, obj.SchemaValue))
          {
            if (string.Equals(this.RunIdValue, obj.RunIdValue))
            {
              if (string.Equals(this.AttemptIdValue, obj.AttemptIdValue))
              {
                if (string.Equals(this.ManifestSha256Value, obj.ManifestSha256Value))
                {
                  if (string.Equals(this.LoadedArtifactSha256Value, obj.LoadedArtifactSha256Value))
                    return ArtifactScanComparers.RecordStructuralEquals(this, obj, null);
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
      return obj == null;
    }

    /// <summary>
    /// Object equality accepts only this record type via an "as" cast; any other type or null gives
    /// false, otherwise the typed Equals above decides.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      CanonicalInstructionObservationRecord canonicalInstructionObservationRecord = obj as CanonicalInstructionObservationRecord;
      if ((object)canonicalInstructionObservationRecord != null)
        return this.Equals(canonicalInstructionObservationRecord);
      return false;
    }
  }
}
