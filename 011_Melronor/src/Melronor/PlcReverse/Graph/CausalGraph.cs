/*
 * Holds one extracted causality graph as a record of six values: the active system, the passive
 * devices, the arrows between them, the extraction mode, and counts of arrows and nodes left out
 * by truncation. The constructor sets every field once, and callers read them through getter-only
 * properties. Equality and hashing cover all six fields. Ordering compares the active system, then
 * the passive device arrays, and hands any remaining decision to CausalGraphComparers in the
 * Patterns namespace. The F# mapping attributes let FSharp.Core treat the class as a record, and
 * ToString uses F# structured formatting.
 */
using System;
using Melronor.PlcReverse.Logic;

namespace Melronor.PlcReverse.Graph;

/// <summary>Directed causality graph over a captured system's devices.</summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(
	global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class CausalGraph :
	global::System.IEquatable<global::Melronor.PlcReverse.Graph.CausalGraph>,
	global::System.Collections.IStructuralEquatable,
	global::System.IComparable<global::Melronor.PlcReverse.Graph.CausalGraph>,
	global::System.IComparable,
	global::System.Collections.IStructuralComparable
{
	/// <summary>
	/// Backing field for Active. CompareTo examines it first and GetHashCode folds it in last.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal global::Melronor.PlcReverse.Graph.ActiveSystem activeSystem;
	/// <summary>
	/// Backing field for Passive. FSharp.Core generic equality, hashing and comparison examine this
	/// array element by element, not by reference.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal global::Melronor.PlcReverse.Logic.PassiveDevice[] passiveDevices;
	/// <summary>
	/// Backing field for Edges. It takes part in equality and hashing, but CompareTo in this class
	/// never reads it directly.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal global::Melronor.PlcReverse.Logic.Arrow[] arrows;
	/// <summary>
	/// Backing field for Mode. Equality and hashing use its own Equals and GetHashCode overloads
	/// that take a comparer.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal global::Melronor.PlcReverse.Graph.ExtractionMode extractionSetting;
	/// <summary>
	/// Stored as given. Equality compares it with a plain integer test after every other field
	/// except the node count has matched.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal int truncatedArrowCount;
	/// <summary>
	/// Stored as given. It is the last field compared by Equals and the first folded into the hash.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal int truncatedNodeCount;
	/// <summary>
	/// The Field index in each CompilationMapping attribute, 0 to 5, gives the property's position
	/// in the record and matches the constructor's parameter order.
	/// </summary>
	[global::Microsoft.FSharp.Core.CompilationMapping(
		global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
	public global::Melronor.PlcReverse.Graph.ActiveSystem Active
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return this.activeSystem;
		}
	}
	[global::Microsoft.FSharp.Core.CompilationMapping(
		global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
	public global::Melronor.PlcReverse.Logic.PassiveDevice[] Passive
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			// Returns the stored array itself, so a caller who changes an element also changes
			// this graph's equality and hash results.
			return this.passiveDevices;
		}
	}
	[global::Microsoft.FSharp.Core.CompilationMapping(
		global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
	public global::Melronor.PlcReverse.Logic.Arrow[] Edges
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return this.arrows;
		}
	}
	[global::Microsoft.FSharp.Core.CompilationMapping(
		global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
	public global::Melronor.PlcReverse.Graph.ExtractionMode Mode
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return this.extractionSetting;
		}
	}
	[global::Microsoft.FSharp.Core.CompilationMapping(
		global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
	public int TruncatedArrows
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return this.truncatedArrowCount;
		}
	}
	[global::Microsoft.FSharp.Core.CompilationMapping(
		global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
	public int TruncatedNodes
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return this.truncatedNodeCount;
		}
	}
	/// <summary>
	/// Copies the six arguments into the fields with no null or range checks. The DynamicDependency
	/// attribute keeps the fields and properties reachable for reflection-based formatting when
	/// trimming.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.DynamicDependency(
		global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
		| global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
		| global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
		| global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
		typeof(global::Melronor.PlcReverse.Graph.CausalGraph))]
	public CausalGraph(
		global::Melronor.PlcReverse.Graph.ActiveSystem active,
		global::Melronor.PlcReverse.Logic.PassiveDevice[] passive,
		global::Melronor.PlcReverse.Logic.Arrow[] edges,
		global::Melronor.PlcReverse.Graph.ExtractionMode mode,
		int truncatedArrows,
		int truncatedNodes)
	{
		this.activeSystem = active;
		this.passiveDevices = passive;
		this.arrows = edges;
		this.extractionSetting = mode;
		this.truncatedArrowCount = truncatedArrows;
		this.truncatedNodeCount = truncatedNodes;
	}
	/// <summary>
	/// Uses the F# %+A structured format, so the text lists the record's field names with their
	/// values.
	/// </summary>
	public override string ToString()
	{
		return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<
			global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Graph.CausalGraph, string>>(
				new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Graph.CausalGraph, string>,
					global::Microsoft.FSharp.Core.Unit,
					string,
					string,
					global::Melronor.PlcReverse.Graph.CausalGraph>("%+A"))
			.Invoke(this);
	}
	/// <summary>
	/// Orders by activeSystem, then passiveDevices. A negative result from either step is returned
	/// at once. A zero or positive passive result is passed to CompareCausalGraphs, whose return
	/// value becomes the result.
	/// </summary>
	public int CompareTo(global::Melronor.PlcReverse.Graph.CausalGraph obj)
	{
		if (this != null)
		{
			if (obj != null)
			{
				int tmp = 0;
				// FSharp.Core's GenericComparer gives the default structural ordering for the
				// active system comparison.
				global::System.Collections.IComparer gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
				global::Melronor.PlcReverse.Graph.ActiveSystem fst = this.activeSystem;
				global::Melronor.PlcReverse.Graph.ActiveSystem snd = obj.activeSystem;
				tmp = fst.CompareTo(snd, gcomp);
				if (tmp < 0)
				{
					return tmp;
				}
				else
				{
					if (tmp > 0)
					{
						return tmp;
					}
					else
					{
						// Compares the two arrays with FSharp.Core generic comparison, which
						// examines them element by element.
						int tmp1 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare
							.GenericComparisonWithComparerIntrinsic<global::Melronor.PlcReverse.Logic.PassiveDevice[]>(
								global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer,
								this.passiveDevices,
								obj.passiveDevices);
						if (tmp1 < 0)
						{
							return tmp1;
						}
						else
						{
							// At this point tmp1 is zero or positive, and that value travels with
							// both graphs into the helper.
							return global::Patterns.CausalGraphComparers.CompareCausalGraphs(this, obj, tmp1, null);
						}
					}
				}
			}
			else
			{
				// A non-null argument ranks below this instance, so null sorts first.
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
	/// <summary>
	/// Casts directly, so an argument of another type throws InvalidCastException, and a null
	/// argument reaches the null branch and yields 1.
	/// </summary>
	public int CompareTo(object obj)
	{
		return this.CompareTo(((global::Melronor.PlcReverse.Graph.CausalGraph)obj));
	}
	/// <summary>
	/// Follows the same order as the typed CompareTo but threads the caller's comparer through the
	/// active-system, passive-array and final helper comparisons.
	/// </summary>
	public int CompareTo(
		object obj,
		global::System.Collections.IComparer comp)
	{
		global::Melronor.PlcReverse.Graph.CausalGraph otherTyped
			= ((global::Melronor.PlcReverse.Graph.CausalGraph)obj);
		if (this != null)
		{
			if (((global::Melronor.PlcReverse.Graph.CausalGraph)obj) != null)
			{
				int tmp = 0;
				global::Melronor.PlcReverse.Graph.ActiveSystem fst = this.activeSystem;
				global::Melronor.PlcReverse.Graph.ActiveSystem snd = otherTyped.activeSystem;
				tmp = fst.CompareTo(((object)snd), comp);
				if (tmp < 0)
				{
					return tmp;
				}
				else
				{
					if (tmp > 0)
					{
						return tmp;
					}
					else
					{
						int tmp1 = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare
							.GenericComparisonWithComparerIntrinsic<global::Melronor.PlcReverse.Logic.PassiveDevice[]>(
								comp,
								this.passiveDevices,
								otherTyped.passiveDevices);
						if (tmp1 < 0)
						{
							return tmp1;
						}
						else
						{
							return global::Patterns.CausalGraphComparers.CompareCausalGraphsWith(comp, this, otherTyped, tmp1, null);
						}
					}
				}
			}
			else
			{
				return 1;
			}
		}
		else
		{
			if (((global::Melronor.PlcReverse.Graph.CausalGraph)obj) != null)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}
	}
	/// <summary>
	/// Folds the six fields in reverse declaration order. Each step adds a fixed constant, the
	/// field's hash, and the running value shifted left by 6 plus shifted right by 2. Reordering
	/// these steps changes every hash.
	/// </summary>
	public int GetHashCode(global::System.Collections.IEqualityComparer comp)
	{
		if (this != null)
		{
			int tmp = 0;
			// With tmp starting at 0, a node count of 3 gives the constant plus 3 after this step.
			tmp = -1640531527 + ((int)this.truncatedNodeCount + ((tmp << 6) + (tmp >> 2)));
			tmp = -1640531527 + ((int)this.truncatedArrowCount + ((tmp << 6) + (tmp >> 2)));
			tmp = -1640531527 + (this.extractionSetting.GetHashCode(comp) + ((tmp << 6) + (tmp >> 2)));
			tmp = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Melronor.PlcReverse.Logic.Arrow[]>(
				comp,
				this.arrows) + ((tmp << 6) + (tmp >> 2)));
			tmp = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Melronor.PlcReverse.Logic.PassiveDevice[]>(
				comp,
				this.passiveDevices) + ((tmp << 6) + (tmp >> 2)));
			// The active system is folded in last, so its hash is shifted least.
			tmp = -1640531527 + (this.activeSystem.GetHashCode(comp) + ((tmp << 6) + (tmp >> 2)));
			return tmp;
		}
		else
		{
			return 0;
		}
	}
	/// <summary>
	/// Uses FSharp.Core's GenericEqualityComparer, which keeps the plain hash in step with Equals
	/// under that same comparer.
	/// </summary>
	public override int GetHashCode()
	{
		return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
	}
	/// <summary>
	/// Checks the fields in declaration order with the caller's comparer and returns false at the
	/// first difference. Two graphs are equal only if all six fields match.
	/// </summary>
	public bool Equals(
		global::Melronor.PlcReverse.Graph.CausalGraph obj,
		global::System.Collections.IEqualityComparer comp)
	{
		if (this != null)
		{
			if (obj != null)
			{
				global::Melronor.PlcReverse.Graph.ActiveSystem fst = this.activeSystem;
				if (fst.Equals(obj.activeSystem, comp))
				{
					if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare
						.GenericEqualityWithComparerIntrinsic<global::Melronor.PlcReverse.Logic.PassiveDevice[]>(
							comp,
							this.passiveDevices,
							obj.passiveDevices))
					{
						if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare
							.GenericEqualityWithComparerIntrinsic<global::Melronor.PlcReverse.Logic.Arrow[]>(
								comp,
								this.arrows,
								obj.arrows))
						{
							global::Melronor.PlcReverse.Graph.ExtractionMode fst1 = this.extractionSetting;
							if (fst1.Equals(obj.extractionSetting, comp))
							{
								if (((int)this.truncatedArrowCount == (int)obj.truncatedArrowCount))
								{
									return ((int)this.truncatedNodeCount == (int)obj.truncatedNodeCount);
								}
								else
								{
									return false;
								}
							}
							else
							{
								return false;
							}
						}
						else
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		else
		{
			return (obj == null);
		}
	}
	/// <summary>
	/// Any argument that is not a CausalGraph, including null, yields false instead of throwing.
	/// </summary>
	public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
	{
		global::Melronor.PlcReverse.Graph.CausalGraph objTyped
			= obj as global::Melronor.PlcReverse.Graph.CausalGraph;
		if (objTyped != null)
		{
			global::Melronor.PlcReverse.Graph.CausalGraph
				OK_0 = objTyped;
			return this.Equals(OK_0, comp);
		}
		else
		{
			return false;
		}
	}
	/// <summary>
	/// Makes the same field-by-field checks without a comparer, using each field's own Equals and
	/// FSharp.Core generic array equality for the two arrays.
	/// </summary>
	public bool Equals(global::Melronor.PlcReverse.Graph.CausalGraph obj)
	{
		if (this != null)
		{
			if (obj != null)
			{
				if (this.activeSystem.Equals(obj.activeSystem))
				{
					if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare
						.GenericEqualityERIntrinsic<global::Melronor.PlcReverse.Logic.PassiveDevice[]>(
							this.passiveDevices,
							obj.passiveDevices))
					{
						if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare
							.GenericEqualityERIntrinsic<global::Melronor.PlcReverse.Logic.Arrow[]>(
								this.arrows,
								obj.arrows))
						{
							if (this.extractionSetting.Equals(obj.extractionSetting))
							{
								if (((int)this.truncatedArrowCount == (int)obj.truncatedArrowCount))
								{
									return ((int)this.truncatedNodeCount == (int)obj.truncatedNodeCount);
								}
								else
								{
									return false;
								}
							}
							else
							{
								return false;
							}
						}
						else
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		else
		{
			return (obj == null);
		}
	}
	/// <summary>
	/// Accepts any object, returning false for null or another type before delegating to the typed
	/// Equals.
	/// </summary>
	public override bool Equals(object obj)
	{
		global::Melronor.PlcReverse.Graph.CausalGraph objTyped
			= obj as global::Melronor.PlcReverse.Graph.CausalGraph;
		if (objTyped != null)
		{
			global::Melronor.PlcReverse.Graph.CausalGraph
				OK_1 = objTyped;
			return this.Equals(OK_1);
		}
		else
		{
			return false;
		}
	}
}
