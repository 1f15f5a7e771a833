/*
 * Holds an immutable F# record of four strings, instanceId, runOutput, slowInput and targetInput,
 * with value semantics. Equality and ordering test the strings in that declared order and stop at
 * the first difference. Hashing folds them from last to first, and ToString prints named fields
 * through "%+A". Every comparison is ordinal and case-sensitive, and no comparer-taking overload
 * consults its comparer, since no field is a collection.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class SilsSensorSequence : IEquatable<SilsSensorSequence>, IStructuralEquatable, IComparable<SilsSensorSequence>, IComparable, IStructuralComparable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal readonly string instanceId;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal readonly string runOutput;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal readonly string slowInput;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal readonly string targetInput;

	[CompilationMapping(SourceConstructFlags.Field, 0)]
	public string InstanceId
	{
		[DebuggerNonUserCode]
		get
		{
			return instanceId;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 1)]
	public string RunOutput
	{
		[DebuggerNonUserCode]
		get
		{
			return runOutput;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 2)]
	public string SlowInput
	{
		[DebuggerNonUserCode]
		get
		{
			return slowInput;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 3)]
	public string TargetInput
	{
		[DebuggerNonUserCode]
		get
		{
			return targetInput;
		}
	}

	/// <summary>
	/// Accepts any strings, null included, and stores them unchanged. The attribute preserves
	/// fields and properties for reflection-based access such as the %A printer.
	/// </summary>
	[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsSensorSequence))]
	public SilsSensorSequence(string instanceId, string runOutput, string slowInput, string targetInput)
	{
		this.instanceId = instanceId;
		this.runOutput = runOutput;
		this.slowInput = slowInput;
		this.targetInput = targetInput;
	}

	public override string ToString()
	{
		return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SilsSensorSequence, string>, Unit, string, string, SilsSensorSequence>("%+A")).Invoke(this);
	}

	/// <summary>
	/// Returns the first nonzero ordinal comparison across instanceId, runOutput, slowInput and
	/// targetInput, with null sorting before any string. Example: instanceIds "s1" and "s1" tie, so
	/// runOutputs "a" and "b" decide and the result is negative. A null argument gives 1.
	/// </summary>
	public int CompareTo(SilsSensorSequence obj)
	{
		if (this != null)
		{
			if ((object)obj != null)
			{
				int num = 0;
				num = string.CompareOrdinal(instanceId, obj.instanceId);
				if (num != 0)
				{
					return num;
				}
				num = string.CompareOrdinal(runOutput, obj.runOutput);
				if (num != 0)
				{
					return num;
				}
				num = string.CompareOrdinal(slowInput, obj.slowInput);
				if (num != 0)
				{
					return num;
				}
				return string.CompareOrdinal(targetInput, obj.targetInput);
			}
			return 1;
		}
		if ((object)obj != null)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// A non-null argument of a different type throws InvalidCastException on the cast instead of
	/// returning a result.
	/// </summary>
	public int CompareTo(object obj)
	{
		return CompareTo((SilsSensorSequence)obj);
	}

	/// <summary>
	/// Gives the same ordering as the typed overload; comp is ignored.
	/// </summary>
	public int CompareTo(object obj, IComparer comp)
	{
		SilsSensorSequence silsSensorSequence = (SilsSensorSequence)obj;
		if (this != null)
		{
			if ((object)silsSensorSequence != null)
			{
				int num = default(int);
				num = string.CompareOrdinal(instanceId, silsSensorSequence.instanceId);
				if (num != 0)
				{
					return num;
				}
				int num2 = default(int);
				num2 = string.CompareOrdinal(runOutput, silsSensorSequence.runOutput);
				if (num2 != 0)
				{
					return num2;
				}
				int num3 = default(int);
				num3 = string.CompareOrdinal(slowInput, silsSensorSequence.slowInput);
				if (num3 != 0)
				{
					return num3;
				}
				return string.CompareOrdinal(targetInput, silsSensorSequence.targetInput);
			}
			return 1;
		}
		if ((object)silsSensorSequence != null)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Starting from 0, targetInput is hashed first and instanceId last. Each step adds the
	/// constant, the string's hash (0 for null) and the previous value shifted left 6 plus shifted
	/// right 2. Position matters: swapping two field values generally changes the result even
	/// though the same strings are involved. String hashes vary per process on current .NET, so
	/// these values suit in-memory tables only.
	/// </summary>
	public int GetHashCode(IEqualityComparer comp)
	{
		if (this != null)
		{
			int num = 0;
			int num2 = -1640531527;
			string obj = targetInput;
			int num3 = num2 + ((obj == null) ? 0 : obj.GetHashCode()) + ((num << 6) + (num >> 2));
			int num4 = -1640531527;
			obj = slowInput;
			int num5 = num4 + ((obj == null) ? 0 : obj.GetHashCode()) + ((num3 << 6) + (num3 >> 2));
			int num6 = -1640531527;
			obj = runOutput;
			int num7 = num6 + ((obj == null) ? 0 : obj.GetHashCode()) + ((num5 << 6) + (num5 >> 2));
			int num8 = -1640531527;
			obj = instanceId;
			return num8 + ((obj == null) ? 0 : obj.GetHashCode()) + ((num7 << 6) + (num7 >> 2));
		}
		return 0;
	}

	public sealed override int GetHashCode()
	{
		return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
	}

	/// <summary>
	/// Short-circuits on the first unequal field; comp is unused.
	/// </summary>
	public bool Equals(SilsSensorSequence obj, IEqualityComparer comp)
	{
		if (this != null)
		{
			if ((object)obj != null)
			{
				if (string.Equals(instanceId, obj.instanceId))
				{
					if (string.Equals(runOutput, obj.runOutput))
					{
						if (string.Equals(slowInput, obj.slowInput))
						{
							return string.Equals(targetInput, obj.targetInput);
						}
						return false;
					}
					return false;
				}
				return false;
			}
			return false;
		}
		return (object)obj == null;
	}

	public bool Equals(object obj, IEqualityComparer comp)
	{
		if (obj is SilsSensorSequence silsSensorSequence)
		{
			return Equals(silsSensorSequence, comp);
		}
		return false;
	}

	/// <summary>
	/// Makes the same four checks as the comp overload, so two instances whose four fields are all
	/// null are equal.
	/// </summary>
	public bool Equals(SilsSensorSequence obj)
	{
		if (this != null)
		{
			if ((object)obj != null)
			{
				if (string.Equals(instanceId, obj.instanceId))
				{
					if (string.Equals(runOutput, obj.runOutput))
					{
						if (string.Equals(slowInput, obj.slowInput))
						{
							return string.Equals(targetInput, obj.targetInput);
						}
						return false;
					}
					return false;
				}
				return false;
			}
			return false;
		}
		return (object)obj == null;
	}

	public sealed override bool Equals(object obj)
	{
		return Equals(obj as SilsSensorSequence);
	}
}
