/*
 * Holds an immutable snapshot of runtime state as a 32-field F# record: phase, elapsed times,
 * execution and token ids, latch, sense, pulse and tail flags, and six per-call arrays. The
 * constructor sets every field once, and the get-only properties return them; no member of this
 * class writes a field afterwards. Ordering and equality test the phase and a few leading scalar
 * fields inline. They then pass this instance, the other instance and, in some overloads, the
 * caller's comparer to PlantFeatures.ComparisonHelpers for the rest. Hashing goes entirely through
 * that helper class, and ToString prints the whole record with F# structured formatting.
 */
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

/// <summary>
/// The RecordType mapping lets F# code and F# reflection treat this class as a record, and
/// Serializable lets attribute-driven .NET serializers persist its fields.
/// </summary>
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
[global::System.Serializable]
public sealed class WorkRuntimeState : global::System.IEquatable<WorkRuntimeState>, global::System.Collections.IStructuralEquatable, global::System.IComparable<WorkRuntimeState>, global::System.IComparable, global::System.Collections.IStructuralComparable
{
	/// <summary>
	/// Every backing field is internal and hidden from the debugger, so a debugger shows the public
	/// property of the same name instead. The CompilationMapping indices 0 to 31 on those
	/// properties follow this declaration order.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal global::Melronor.Core.Phase phaseValue;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal bool initialFinishedFlag;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal int elapsedMsValue;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal int execIdValue;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal int prevExecIdValue;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal bool prevPermitFlag;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal int tokenRootIdValue;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal int tokenSpecIdValue;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal bool latchMemFlag;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal bool everDrivenFlag;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal bool prevLatchPermitFlag;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal bool latchResumeRequiredFlag;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal int blockGenValue;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal int eligibleSinceScanValue;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal bool outputIntentFlag;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal double qCommittedValue;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal byte senseFlagsValue;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal int senseTonMsValue;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal int senseExecPrevValue;

	/// <summary>
	/// The six call arrays below are stored as given. Nothing in this type checks that they are
	/// non-null or that their lengths match.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal int[] callPhasesValues;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal int[] callTargetExecIdValues;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal int[] callCommandExecIdValues;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal byte[] callSenseFlagValues;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal int[] callSenseTonMsValues;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal int[] callSenseExecPrevValues;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal bool pulseEverOnFlag;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal int pulseElapsedMsValue;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal bool pulseLockedOutFlag;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal bool pulseExpiredFlag;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal bool normalEverDrivenFlag;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal bool tailActiveFlag;

	[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal int tailElapsedMsValue;

	/// <summary>
	/// F# reflection and structured printing read record fields by this index. The constructor's
	/// parameter order must stay in step with indices 0 to 31.
	/// </summary>
	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
	public global::Melronor.Core.Phase Phase
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return phaseValue;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
	public bool InitialFinished
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return initialFinishedFlag;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
	public int ElapsedMs
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return elapsedMsValue;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
	public int ExecId
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return execIdValue;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
	public int PrevExecId
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return prevExecIdValue;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
	public bool PrevPermit
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return prevPermitFlag;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
	public int TokenRootId
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return tokenRootIdValue;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
	public int TokenSpecId
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return tokenSpecIdValue;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
	public bool LatchMem
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return latchMemFlag;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
	public bool EverDriven
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return everDrivenFlag;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
	public bool PrevLatchPermit
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return prevLatchPermitFlag;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
	public bool LatchResumeRequired
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return latchResumeRequiredFlag;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
	public int BlockGen
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return blockGenValue;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
	public int EligibleSinceScan
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return eligibleSinceScanValue;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 14)]
	public bool OutputIntent
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return outputIntentFlag;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 15)]
	public double QCommitted
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return qCommittedValue;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 16)]
	public byte SenseFlags
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return senseFlagsValue;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 17)]
	public int SenseTonMs
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return senseTonMsValue;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 18)]
	public int SenseExecPrev
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return senseExecPrevValue;
		}
	}

	/// <summary>
	/// Returns the stored array itself, not a copy. Writing to its elements changes this snapshot
	/// and any other holder of the same array, even though the record has no setters.
	/// </summary>
	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 19)]
	public int[] CallPhases
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return callPhasesValues;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 20)]
	public int[] CallTargetExecIds
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return callTargetExecIdValues;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 21)]
	public int[] CallCommandExecIds
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return callCommandExecIdValues;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 22)]
	public byte[] CallSenseFlags
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return callSenseFlagValues;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 23)]
	public int[] CallSenseTonMs
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return callSenseTonMsValues;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 24)]
	public int[] CallSenseExecPrev
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return callSenseExecPrevValues;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 25)]
	public bool PulseEverOn
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return pulseEverOnFlag;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 26)]
	public int PulseElapsedMs
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return pulseElapsedMsValue;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 27)]
	public bool PulseLockedOut
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return pulseLockedOutFlag;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 28)]
	public bool PulseExpired
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return pulseExpiredFlag;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 29)]
	public bool NormalEverDriven
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return normalEverDrivenFlag;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 30)]
	public bool TailActive
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return tailActiveFlag;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 31)]
	public int TailElapsedMs
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return tailElapsedMsValue;
		}
	}

	/// <summary>
	/// DynamicDependency keeps this type's public and non-public fields and properties through
	/// trimming. Reflection-based code such as F# "%A" printing can then still find them when only
	/// the constructor is rooted.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.DynamicDependency(
		global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | 
		global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | 
		global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | 
		global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, 
		typeof(WorkRuntimeState))]
	public WorkRuntimeState(global::Melronor.Core.Phase phase, bool initialFinished, int elapsedMs, int execId, int prevExecId, bool prevPermit, int tokenRootId, int tokenSpecId, bool latchMem, bool everDriven, bool prevLatchPermit, bool latchResumeRequired, int blockGen, int eligibleSinceScan, bool outputIntent, double qCommitted, byte senseFlags, int senseTonMs, int senseExecPrev, int[] callPhases, int[] callTargetExecIds, int[] callCommandExecIds, byte[] callSenseFlags, int[] callSenseTonMs, int[] callSenseExecPrev, bool pulseEverOn, int pulseElapsedMs, bool pulseLockedOut, bool pulseExpired, bool normalEverDriven, bool tailActive, int tailElapsedMs)
	{
		// Plain assignments in field order. The array parameters are stored by reference, so the
		// caller and this record share them after construction.
		phaseValue = phase;
		initialFinishedFlag = initialFinished;
		elapsedMsValue = elapsedMs;
		execIdValue = execId;
		prevExecIdValue = prevExecId;
		prevPermitFlag = prevPermit;
		tokenRootIdValue = tokenRootId;
		tokenSpecIdValue = tokenSpecId;
		latchMemFlag = latchMem;
		everDrivenFlag = everDriven;
		prevLatchPermitFlag = prevLatchPermit;
		latchResumeRequiredFlag = latchResumeRequired;
		blockGenValue = blockGen;
		eligibleSinceScanValue = eligibleSinceScan;
		outputIntentFlag = outputIntent;
		qCommittedValue = qCommitted;
		senseFlagsValue = senseFlags;
		senseTonMsValue = senseTonMs;
		senseExecPrevValue = senseExecPrev;
		callPhasesValues = callPhases;
		callTargetExecIdValues = callTargetExecIds;
		callCommandExecIdValues = callCommandExecIds;
		callSenseFlagValues = callSenseFlags;
		callSenseTonMsValues = callSenseTonMs;
		callSenseExecPrevValues = callSenseExecPrev;
		pulseEverOnFlag = pulseEverOn;
		pulseElapsedMsValue = pulseElapsedMs;
		pulseLockedOutFlag = pulseLockedOut;
		pulseExpiredFlag = pulseExpired;
		normalEverDrivenFlag = normalEverDriven;
		tailActiveFlag = tailActive;
		tailElapsedMsValue = tailElapsedMs;
	}

	public override string ToString()
	{
		// "%+A" is F# structured formatting. It prints the record with its field names and values,
		// including the contents of the call arrays, which makes it useful for logs and test
		// failures.
		return ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<WorkRuntimeState, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<WorkRuntimeState, string>, global::Microsoft.FSharp.Core.Unit, string, string, WorkRuntimeState>("%+A")).Invoke(this);
	}

	/// <summary>
	/// Ordering with F#'s generic comparer. The phase comes first, and a nonzero result from it
	/// decides the order without looking at any other field.
	/// </summary>
	public int CompareTo(WorkRuntimeState obj)
	{
		if (this != null)
		{
			if (obj != null)
			{
				// Phase is compared through CompareTo with LanguagePrimitives.GenericComparer, so
				// the order follows whatever structural comparison the Phase type defines.
				int num = phaseValue.CompareTo((object)obj.phaseValue, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
				if (num < 0)
				{
					return num;
				}
				if (num > 0)
				{
					return num;
				}
				// Equal phases hand the rest of the ordering to CompareStateSlots with both
				// instances. No comparer is passed, so this overload uses none of the caller's
				// comparison settings beyond the phase.
				return global::PlantFeatures.ComparisonHelpers.CompareStateSlots(this, obj, null);
			}
			// A non-null instance sorts after null, so comparing against null yields 1.
			return 1;
		}
		// With this null, a non-null argument yields -1 and two nulls yield 0. The result mirrors
		// the 1 returned above.
		if (obj != null)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Casts the argument directly. A value of another type throws InvalidCastException, while null
	/// casts to null and so ends in the return of 1.
	/// </summary>
	public int CompareTo(object obj)
	{
		return CompareTo((WorkRuntimeState)obj);
	}

	/// <summary>
	/// Structural ordering that threads the caller's IComparer through the phase comparison and the
	/// secondary helper. The cast below throws for an argument of another type, as in the untyped
	/// overload.
	/// </summary>
	public int CompareTo(object obj, global::System.Collections.IComparer comp)
	{
		WorkRuntimeState workRuntimeState = (WorkRuntimeState)obj;
		if (this != null)
		{
			if ((WorkRuntimeState)obj != null)
			{
				// Unlike the typed overload, the phase here is compared with the supplied comparer
				// rather than GenericComparer.
				int num = phaseValue.CompareTo((object)workRuntimeState.phaseValue, comp);
				if (num < 0)
				{
					return num;
				}
				if (num > 0)
				{
					return num;
				}
				// Booleans map to 0 or 1 and are subtracted. For example, this finished and the
				// other not finished gives 1 - 0 = 1, so a finished state sorts after an
				// unfinished one when the phases match.
				int num2 = (initialFinishedFlag ? 1 : 0) - (workRuntimeState.initialFinishedFlag ? 1 : 0);
				if (num2 < 0)
				{
					return num2;
				}
				if (num2 > 0)
				{
					return num2;
				}
				// A three-way test is used instead of subtraction. With elapsedMs values of
				// int.MaxValue and -1, subtraction would overflow to a negative number and reverse
				// the order; this test still returns 1.
				int num3 = (elapsedMsValue > workRuntimeState.elapsedMsValue) ? 1 : ((elapsedMsValue < workRuntimeState.elapsedMsValue) ? (-1) : 0);
				if (num3 < 0)
				{
					return num3;
				}
				if (num3 > 0)
				{
					return num3;
				}
				// Phase, initialFinished and elapsedMs are all equal at this point.
				// CompareWorkStateSecondary receives the comparer and both instances to break the
				// tie.
				return global::PlantFeatures.ComparisonHelpers.CompareWorkStateSecondary(comp, this, workRuntimeState, null);
			}
			return 1;
		}
		if ((WorkRuntimeState)obj != null)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// A null this gives 0. Otherwise the whole hash comes from GetWorkStateHashCode with the
	/// supplied comparer, so no field is mixed in here.
	/// </summary>
	public int GetHashCode(global::System.Collections.IEqualityComparer comp)
	{
		if (this != null)
		{
			return global::PlantFeatures.ComparisonHelpers.GetWorkStateHashCode(comp, this, null);
		}
		return 0;
	}

	/// <summary>
	/// The parameterless hash uses F#'s generic equality comparer. It should agree with
	/// Equals(object), which dictionaries and hash sets pair with it.
	/// </summary>
	public sealed override int GetHashCode()
	{
		return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
	}

	/// <summary>
	/// Structural equality under a supplied comparer. The phase is tested with that comparer, then
	/// initialFinished, elapsedMs, execId, prevExecId and prevPermit by ==. Only if all six match
	/// does WorkStateCoreEqual decide the rest.
	/// </summary>
	public bool Equals(WorkRuntimeState obj, global::System.Collections.IEqualityComparer comp)
	{
		if (this != null)
		{
			if (obj != null)
			{
				// Each nested test fails fast. The first differing field returns false without
				// calling the helper.
				if (phaseValue.Equals((object)obj.phaseValue, comp))
				{
					if (initialFinishedFlag == obj.initialFinishedFlag)
					{
						if (elapsedMsValue == obj.elapsedMsValue)
						{
							if (execIdValue == obj.execIdValue)
							{
								if (prevExecIdValue == obj.prevExecIdValue)
								{
									if (prevPermitFlag == obj.prevPermitFlag)
									{
										return global::PlantFeatures.ComparisonHelpers.WorkStateCoreEqual(this, obj, comp, null);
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
		// Reached only when this is null: equal exactly when the argument is also null.
		return obj == null;
	}

	/// <summary>
	/// The "as" cast makes null and objects of other types unequal, returning false instead of
	/// throwing.
	/// </summary>
	public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
	{
		WorkRuntimeState obj2 = this;
		WorkRuntimeState obj3 = obj as WorkRuntimeState;
		if (obj3 != null)
		{
			return obj2.Equals(obj3, comp);
		}
		return false;
	}

	/// <summary>
	/// Typed equality without a comparer. Phase uses its own Equals, then initialFinished,
	/// elapsedMs, execId and prevExecId are tested by ==, and WorkStateHeadEqual receives both
	/// instances for the rest. Unlike the comparer overload above, prevPermitFlag is not tested
	/// here before the helper is called.
	/// </summary>
	public bool Equals(WorkRuntimeState obj)
	{
		if (this != null)
		{
			if (obj != null)
			{
				if (phaseValue.Equals(obj.phaseValue))
				{
					if (initialFinishedFlag == obj.initialFinishedFlag)
					{
						if (elapsedMsValue == obj.elapsedMsValue)
						{
							if (execIdValue == obj.execIdValue)
							{
								if (prevExecIdValue == obj.prevExecIdValue)
								{
									return global::PlantFeatures.ComparisonHelpers.WorkStateHeadEqual(this, obj, null);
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
		return obj == null;
	}

	/// <summary>
	/// Object equality used by collections and Object.Equals callers. A non-WorkRuntimeState
	/// argument or null gives false, and any other value goes through the typed overload.
	/// </summary>
	public sealed override bool Equals(object obj)
	{
		WorkRuntimeState workRuntimeState = obj as WorkRuntimeState;
		if (workRuntimeState != null)
		{
			return Equals(workRuntimeState);
		}
		return false;
	}
}
