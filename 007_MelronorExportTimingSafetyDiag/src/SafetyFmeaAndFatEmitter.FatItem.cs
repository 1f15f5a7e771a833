/*
 * Turns FMEA rows read from JSON into numbered FAT items, and defines the function objects that
 * this conversion and the later sheet output pass to the FSharp list, seq and map functions.
 * FatItemFactory is handed the IO channel list, the same channels keyed by id, and a work-id map.
 * For each row it works out the kind, the work ids and the address text, then builds one immutable
 * FatItem. FatItem supplies structural equality, hashing and ordering: it checks its leading
 * fields inline and hands the remaining fields to helpers on the enclosing class. The other small
 * classes are single-purpose functions, and the stateless ones are shared through a static
 * Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
namespace Melronor.Export.TimingSafetyDiag;

public static partial class SafetyFmeaAndFatEmitter
{
	internal sealed partial class FatItem : global::System.IEquatable<FatItem>, global::System.Collections.IStructuralEquatable, global::System.IComparable<FatItem>, global::System.IComparable, global::System.Collections.IStructuralComparable
	{
		/// <summary>
		/// One-based position in the output, which the factory sets to index + 1. It is the first
		/// key for both ordering and equality.
		/// </summary>
		internal readonly int ItemNo;

		/// <summary>
		/// The factory fills this from the row's "failureModeId" text, and TestId reads it back. It
		/// is the second ordering key and is compared ordinally.
		/// </summary>
		internal readonly string TestIdValue;

		/// <summary>
		/// Stores the constructor's kind argument, which the factory computes with kindOf from the
		/// construct text. Kind reads it back, and it is the third ordering key.
		/// </summary>
		internal readonly string Description;

		/// <summary>
		/// Work ids read back through WorkIds. They come from the row's own "workIds", or else from
		/// the owners of the channel named in the construct, and the list may be empty.
		/// </summary>
		internal readonly FSharpList<string> Links;

		/// <summary>
		/// The address argument, which the factory computes. For INPUT or OUTPUT kinds it is the
		/// raw device text, with "UNBOUND" mapped to "LOGICAL_UNBOUND". For other kinds it is the
		/// distinct resolved addresses joined by "; ", or "LOGICAL_UNBOUND" when there are none.
		/// </summary>
		internal readonly string AddressValue;

		/// <summary>
		/// Holds the scenario argument, which the factory fills from the row's "failureMode" text.
		/// Scenario reads it back.
		/// </summary>
		internal readonly string Device2;

		/// <summary>
		/// Holds the procedure argument, which the factory fills from "acceptanceCriterion".
		/// Procedure reads it back.
		/// </summary>
		internal readonly string FailureMode;

		/// <summary>
		/// Holds the expected argument, which the factory fills from "mitigationToVerify". Expected
		/// reads it back.
		/// </summary>
		internal readonly string Construct2;

		/// <summary>
		/// Holds the status argument, which the factory fills from "verificationStatus". Status
		/// reads it back.
		/// </summary>
		internal readonly string Mitigation2;

		/// <summary>
		/// Severity, Occurrence, Detection and InitialRpn each come from nodeInt on the row key of
		/// the same name. No range is checked here, so the values are stored exactly as nodeInt
		/// returns them.
		/// </summary>
		internal readonly int Severity2;

		internal readonly int Occurrence2;

		internal readonly int Detection2;

		internal readonly int InitialRpnValue;

		/// <summary>
		/// The raw "device" text, kept before the UNBOUND mapping. AddressValue can therefore
		/// differ from this field even for INPUT or OUTPUT kinds.
		/// </summary>
		internal readonly string DeviceValue;

		/// <summary>
		/// The raw "construct" text, kept with any "INPUT:" or "OUTPUT:" prefix still in place.
		/// </summary>
		internal readonly string ConstructValue;

		/// <summary>
		/// Taken from the row's "excludedEvidenceCount" and read back through Excluded.
		/// </summary>
		internal readonly int EvidenceCount;

		[global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 1)]
		internal string TestId
		{
			[global::System.Diagnostics.DebuggerNonUserCode]
			get
			{
				return TestIdValue;
			}
		}

		[global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 2)]
		internal string Kind
		{
			[global::System.Diagnostics.DebuggerNonUserCode]
			get
			{
				return Description;
			}
		}

		[global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 3)]
		internal global::Microsoft.FSharp.Collections.FSharpList<string> WorkIds
		{
			[global::System.Diagnostics.DebuggerNonUserCode]
			get
			{
				return Links;
			}
		}

		[global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 4)]
		internal string Address
		{
			[global::System.Diagnostics.DebuggerNonUserCode]
			get
			{
				return AddressValue;
			}
		}

		[global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 5)]
		internal string Scenario
		{
			[global::System.Diagnostics.DebuggerNonUserCode]
			get
			{
				return Device2;
			}
		}

		[global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 6)]
		internal string Procedure
		{
			[global::System.Diagnostics.DebuggerNonUserCode]
			get
			{
				return FailureMode;
			}
		}

		[global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 7)]
		internal string Expected
		{
			[global::System.Diagnostics.DebuggerNonUserCode]
			get
			{
				return Construct2;
			}
		}

		[global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 8)]
		internal string Status
		{
			[global::System.Diagnostics.DebuggerNonUserCode]
			get
			{
				return Mitigation2;
			}
		}

		[global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 9)]
		internal int Severity
		{
			[global::System.Diagnostics.DebuggerNonUserCode]
			get
			{
				return Severity2;
			}
		}

		[global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 10)]
		internal int Occurrence
		{
			[global::System.Diagnostics.DebuggerNonUserCode]
			get
			{
				return Occurrence2;
			}
		}

		[global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 11)]
		internal int Detection
		{
			[global::System.Diagnostics.DebuggerNonUserCode]
			get
			{
				return Detection2;
			}
		}

		[global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 12)]
		internal int InitialRpn
		{
			[global::System.Diagnostics.DebuggerNonUserCode]
			get
			{
				return InitialRpnValue;
			}
		}

		[global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 13)]
		internal string Device
		{
			[global::System.Diagnostics.DebuggerNonUserCode]
			get
			{
				return DeviceValue;
			}
		}

		[global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 14)]
		internal string Construct
		{
			[global::System.Diagnostics.DebuggerNonUserCode]
			get
			{
				return ConstructValue;
			}
		}

		[global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)4, 15)]
		internal int Excluded
		{
			[global::System.Diagnostics.DebuggerNonUserCode]
			get
			{
				return EvidenceCount;
			}
		}

		/// <summary>
		/// Stores each argument unchanged in the matching field. Nothing is validated, so null
		/// strings or lists are kept as given and reach the equality and ordering code.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.DynamicDependency((global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes)1632, typeof(global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.FatItem))]
		internal FatItem(int no, string testId, string kind, global::Microsoft.FSharp.Collections.FSharpList<string> workIds, string address, string scenario, string procedure, string expected, string status, int severity, int occurrence, int detection, int initialRpn, string device, string construct, int excluded)
		{
			ItemNo = no;
			TestIdValue = testId;
			Description = kind;
			Links = workIds;
			AddressValue = address;
			Device2 = scenario;
			FailureMode = procedure;
			Construct2 = expected;
			Mitigation2 = status;
			Severity2 = severity;
			Occurrence2 = occurrence;
			Detection2 = detection;
			InitialRpnValue = initialRpn;
			DeviceValue = device;
			ConstructValue = construct;
			EvidenceCount = excluded;
		}

		public override string ToString()
		{
			// Formats the whole record with the FSharp "%+A" structured printer, so every field
			// appears in the text.
			return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.FatItem, string>>((global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.FatItem, string>, global::Microsoft.FSharp.Core.Unit, string, string>)new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.FatItem, string>, global::Microsoft.FSharp.Core.Unit, string, string, Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.FatItem>("%+A")).Invoke(this);
		}

		/// <summary>
		/// Orders a null argument below any item. For two items the result comes entirely from
		/// CompareLeadingFields.
		/// </summary>
		public int CompareTo(FatItem obj)
		{
			if (this != null)
			{
				if (obj != null)
				{
					return global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.CompareLeadingFields(this, obj, null);
				}
				return 1;
			}
			if (obj != null)
			{
				return -1;
			}
			return 0;
		}

		public int CompareTo(object obj)
		{
			// A non-null argument that is not a FatItem makes the cast throw InvalidCastException.
			// A null argument goes to the typed overload and gives 1.
			return ((global::System.IComparable<FatItem>)this).CompareTo((FatItem)obj);
		}

		/// <summary>
		/// Structural ordering by ItemNo, then TestId, then Description, and after that whatever
		/// CompareListThenKeys decides. The comparer is used only by that helper, not by the first
		/// three keys.
		/// </summary>
		public int CompareTo(object obj, global::System.Collections.IComparer comp)
		{
			FatItem fatItem = (FatItem)obj;
			if (this != null)
			{
				if ((FatItem)obj != null)
				{
					int num2;
					int num = ItemNo;
					int num3 = fatItem.ItemNo;
					// Gives -1, 0 or 1 without subtracting, so the comparison cannot overflow. For
					// example, 3 against 5 gives 0 - 1 = -1, and 5 against 3 gives 1 - 0 = 1.
					num2 = ((num > num3) ? 1 : 0) - ((num < num3) ? 1 : 0);
					if (num2 < 0)
					{
						return num2;
					}
					if (num2 > 0)
					{
						return num2;
					}
					// Ordinal comparison is by UTF-16 code unit and ignores culture, so "B" sorts
					// before "a".
					num = global::System.String.CompareOrdinal(TestIdValue, fatItem.TestIdValue);
					if (num < 0)
					{
						return num;
					}
					if (num > 0)
					{
						return num;
					}
					// A negative result for Description returns straight away. A zero or positive
					// result is passed on as num3 together with the comparer.
					num3 = global::System.String.CompareOrdinal(Description, fatItem.Description);
					if (num3 < 0)
					{
						return num3;
					}
					return global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.CompareListThenKeys(comp, this, fatItem, num3, null);
				}
				return 1;
			}
			if ((FatItem)obj != null)
			{
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// The hash comes from GetItemHashCode with the caller's comparer. Hashing must agree with
		/// the Equals overloads for items to behave as map or set keys.
		/// </summary>
		public int GetHashCode(global::System.Collections.IEqualityComparer comp)
		{
			if (this != null)
			{
				return global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.GetItemHashCode(comp, this, null);
			}
			return 0;
		}

		public sealed override int GetHashCode()
		{
			// Uses the FSharp generic equality comparer, so the plain hash follows the same
			// structural rules as the comparer-based hash.
			return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
		}

		/// <summary>
		/// Equality that uses the comparer: ItemNo, TestId, Description, the work-id list, Address,
		/// Scenario and Procedure are checked here, and the rest goes to EqualsSecondaryFields. The
		/// checks stop at the first mismatch.
		/// </summary>
		internal bool Equals(FatItem obj, global::System.Collections.IEqualityComparer comp)
		{
			if (this != null)
			{
				if (obj != null)
				{
					if (ItemNo == obj.ItemNo)
					{
						// String.Equals is ordinal and case-sensitive, and two null strings count
						// as equal.
						if (global::System.String.Equals(TestIdValue, obj.TestIdValue))
						{
							if (global::System.String.Equals(Description, obj.Description))
							{
								global::Microsoft.FSharp.Collections.FSharpList<string> fSharpList = Links;
								FSharpList<string> other = obj.Links;
								// The list is compared element by element through comp, so the
								// comparer reaches the work ids as well.
								if (fSharpList.Equals(other, comp))
								{
									if (global::System.String.Equals(AddressValue, obj.AddressValue))
									{
										if (global::System.String.Equals(Device2, obj.Device2))
										{
											if (global::System.String.Equals(FailureMode, obj.FailureMode))
											{
												return global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.EqualsSecondaryFields(this, obj, null);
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
			return ((object)obj == null) ?true : false;
		}

		/// <summary>
		/// Any argument that is not a FatItem, null included, gives false rather than throwing.
		/// </summary>
		public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
		{
			FatItem fatItem = this;
			FatItem fatItem2 = obj as FatItem;
			if (fatItem2 != null)
			{
				return fatItem.Equals(fatItem2, comp);
			}
			return false;
		}

		/// <summary>
		/// Equality without a comparer: it checks fields up to Scenario inline and leaves the rest
		/// to EqualsPrimaryFields. So this overload and the comparer-based one split the fields
		/// differently between inline checks and helper.
		/// </summary>
		public bool Equals(FatItem obj)
		{
			if (this != null)
			{
				if (obj != null)
				{
					if (ItemNo == obj.ItemNo)
					{
						if (global::System.String.Equals(TestIdValue, obj.TestIdValue))
						{
							if (global::System.String.Equals(Description, obj.Description))
							{
								// Compares the two work-id lists with FSharp's
								// equivalence-relation generic equality, which here means element
								// by element over the strings.
								if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(Links, obj.Links))
								{
									if (global::System.String.Equals(AddressValue, obj.AddressValue))
									{
										if (global::System.String.Equals(Device2, obj.Device2))
										{
											return global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.EqualsPrimaryFields(this, obj, null);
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
			return ((object)obj == null) ?true : false;
		}

		public sealed override bool Equals(object obj)
		{
			// A null argument, or one of another type, fails the cast and gives false.
			FatItem fatItem = obj as FatItem;
			if (fatItem != null)
			{
				return Equals(fatItem);
			}
			return false;
		}
	}

	/// <summary>
	/// A stateless projection from a channel row to its Address, shared through Instance.
	/// </summary>
	[Serializable]
	internal sealed class AddressSelector : global::Microsoft.FSharp.Core.FSharpFunc<IoChannelPlan.IoChannelRow, string>
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		internal AddressSelector()
		{
		}

		public override string Invoke(IoChannelPlan.IoChannelRow c)
		{
			return c.Address;
		}

		internal static readonly global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.AddressSelector Instance = new global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.AddressSelector();
	}

	/// <summary>
	/// Captures the work-id list and tests one string against it through ContainsText, passing the
	/// string as both of its first two arguments. A new instance is built for each row test.
	/// </summary>
	[Serializable]
	internal sealed class WorkIdMatcher2 : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
	{
		public global::Microsoft.FSharp.Collections.FSharpList<string> workIds;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal WorkIdMatcher2(global::Microsoft.FSharp.Collections.FSharpList<string> workIds)
		{
			this.workIds = workIds;
		}

		public override bool Invoke(string o)
		{
			return global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.ContainsText(o, o, workIds);
		}
	}

	/// <summary>
	/// Matches only bound channel rows. An unbound row is rejected before either the owners or the
	/// logical name are looked at.
	/// </summary>
	[Serializable]
	internal sealed class RowBoundToWorkIds : global::Microsoft.FSharp.Core.FSharpFunc<IoChannelPlan.IoChannelRow, bool>
	{
		public global::Microsoft.FSharp.Collections.FSharpList<string> workIds;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal RowBoundToWorkIds(global::Microsoft.FSharp.Collections.FSharpList<string> workIds)
		{
			this.workIds = workIds;
		}

		public override bool Invoke(IoChannelPlan.IoChannelRow c)
		{
			if (c.Bound)
			{
				// Exists stops at the first owner that matches. An empty Owners list gives false
				// and falls through to the Logical check below.
				if (global::Microsoft.FSharp.Collections.ListModule.Exists<string>((global::Microsoft.FSharp.Core.FSharpFunc<string, bool>)new global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.WorkIdMatcher2(workIds), c.Owners))
				{
					return true;
				}
				string logical = c.Logical;
				// The fallback tests the channel's logical name against the work ids through
				// ContainsValue2, again passing the same string twice.
				return global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.ContainsValue2(logical, logical, workIds);
			}
			return false;
		}
	}

	/// <summary>
	/// Pairs a row with its Id in a tuple, with the key first and the row second.
	/// </summary>
	[Serializable]
	internal sealed class IdRowTupler : global::Microsoft.FSharp.Core.FSharpFunc<IoChannelPlan.IoChannelRow, global::System.Tuple<string, IoChannelPlan.IoChannelRow>>
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		internal IdRowTupler()
		{
		}

		public override global::System.Tuple<string, IoChannelPlan.IoChannelRow> Invoke(IoChannelPlan.IoChannelRow c)
		{
			return new global::System.Tuple<string, IoChannelPlan.IoChannelRow>(c.Id, c);
		}

		internal static readonly global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.IdRowTupler Instance = new global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.IdRowTupler();
	}

	[Serializable]
	internal sealed class NonBlankFilter : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		internal NonBlankFilter()
		{
		}

		/// <summary>
		/// Rejects null, empty and whitespace-only strings. For example, " " gives false and "W1"
		/// gives true.
		/// </summary>
		public override bool Invoke(string s)
		{
			return !global::System.String.IsNullOrWhiteSpace(s);
		}

		internal static readonly global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.NonBlankFilter Instance = new global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.NonBlankFilter();
	}

	[Serializable]
	internal sealed class JsonNodeTextSelector : global::Microsoft.FSharp.Core.FSharpFunc<JsonNode, string>
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		internal JsonNodeTextSelector()
		{
		}

		/// <summary>
		/// Applies nodeText to a JSON node. The factory uses it to read work-id array elements as
		/// text.
		/// </summary>
		public override string Invoke(JsonNode node)
		{
			return global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.nodeText(node);
		}

		internal static readonly global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.JsonNodeTextSelector Instance = new global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.JsonNodeTextSelector();
	}

	/// <summary>
	/// Expands one work id into the IO strings recorded for it in workIo. An id that is not in the
	/// map gives an empty list, not an error.
	/// </summary>
	[Serializable]
	internal sealed class WorkIdExpander : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Collections.FSharpList<string>>
	{
		public global::Microsoft.FSharp.Collections.FSharpMap<string, global::System.Tuple<global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>> workIo;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal WorkIdExpander(global::Microsoft.FSharp.Collections.FSharpMap<string, global::System.Tuple<global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>> workIo)
		{
			this.workIo = workIo;
		}

		public override global::Microsoft.FSharp.Collections.FSharpList<string> Invoke(string wid)
		{
			global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>> fSharpOption = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::System.Tuple<global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>>(wid, workIo);
			if ((object)fSharpOption != null)
			{
				global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>> fSharpOption2 = fSharpOption;
				// Puts the tuple's second list before its first. For example, a map entry of
				// (["A"], ["B"]) gives ["B"; "A"].
				return global::Microsoft.FSharp.Core.Operators.op_Append<string>(fSharpOption2.Value.Item2, fSharpOption2.Value.Item1);
			}
			return global::Microsoft.FSharp.Collections.FSharpList<string>.Empty;
		}
	}

	/// <summary>
	/// Builds one FatItem from a row index and its JSON object. It captures the channel list, the
	/// channels keyed by id, and the work-id map, and these are shared by every row it converts.
	/// </summary>
	[Serializable]
	internal sealed class FatItemFactory : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, JsonObject, FatItem>
	{
		public global::Microsoft.FSharp.Collections.FSharpList<IoChannelPlan.IoChannelRow> channels;

		public global::Microsoft.FSharp.Collections.FSharpMap<string, IoChannelPlan.IoChannelRow> channelById;

		public global::Microsoft.FSharp.Collections.FSharpMap<string, global::System.Tuple<global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>> workIo;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal FatItemFactory(global::Microsoft.FSharp.Collections.FSharpList<IoChannelPlan.IoChannelRow> channels, global::Microsoft.FSharp.Collections.FSharpMap<string, IoChannelPlan.IoChannelRow> channelById, global::Microsoft.FSharp.Collections.FSharpMap<string, global::System.Tuple<global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>> workIo)
		{
			this.channels = channels;
			this.channelById = channelById;
			this.workIo = workIo;
		}

		public override FatItem Invoke(int index, JsonObject row)
		{
			string text = global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.nodeText(row["construct"]);
			string text2 = global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.kindOf(text);
			// Work ids come only from a "workIds" JSON array, read as text with blank entries
			// dropped. A missing value, a null, or a value that is not an array gives an empty
			// list.
			FSharpList<string> fSharpList = ((!(row["workIds"] is JsonArray source)) ? FSharpList<string>.Empty : global::Microsoft.FSharp.Collections.SeqModule.ToList<string>((global::System.Collections.Generic.IEnumerable<string>)global::Microsoft.FSharp.Collections.SeqModule.Filter<string>(global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.NonBlankFilter.Instance, global::Microsoft.FSharp.Collections.SeqModule.Map<JsonNode, string>(global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.JsonNodeTextSelector.Instance, (global::System.Collections.Generic.IEnumerable<JsonNode>)source))));
			// Strips the prefix to get a channel id. For example, "INPUT:DI1" gives "DI1" (after 6
			// characters) and "OUTPUT:Q2" gives "Q2" (after 7). Any other construct text gives
			// None.
			global::Microsoft.FSharp.Core.FSharpOption<string> fSharpOption = (text.StartsWith("INPUT:", global::System.StringComparison.Ordinal) ? global::Microsoft.FSharp.Core.FSharpOption<string>.Some(text.Substring(6)) : (text.StartsWith("OUTPUT:", global::System.StringComparison.Ordinal) ? global::Microsoft.FSharp.Core.FSharpOption<string>.Some(text.Substring(7)) : null));
			FSharpList<string> fSharpList2;
			// A list whose TailOrNull is null is empty, so this test amounts to "the row has at
			// least one explicit work id". Explicit ids always win over ids looked up from the
			// channel.
			if (((!(fSharpList.TailOrNull is null)) ? fSharpList : FSharpList<string>.Empty).TailOrNull != null)
			{
				fSharpList2 = fSharpList;
			}
			else
			{
				// Without explicit ids, the channel named by the construct prefix is looked up. A
				// construct with no prefix, or an id that is not in channelById, leaves the work
				// ids empty.
				global::Microsoft.FSharp.Core.FSharpOption<IoChannelPlan.IoChannelRow> fSharpOption2 = ((fSharpOption == null) ? null : global::Microsoft.FSharp.Collections.MapModule.TryFind<string, IoChannelPlan.IoChannelRow>(fSharpOption.Value, channelById));
				IoChannelPlan.IoChannelRow value;
				// A channel that is found but has no owners also leaves the work ids empty.
				if (fSharpOption2 != null && (object)(value = fSharpOption2.Value).Owners.TailOrNull != null)
				{
					fSharpList2 = value.Owners;
				}
				else
				{
					FSharpList<string> empty = FSharpList<string>.Empty;
					fSharpList2 = empty;
				}
			}
			FSharpList<string> workIds = fSharpList2;
			string text3 = global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.nodeText(row["device"]);
			string device;
			// Kinds other than exactly "INPUT" and "OUTPUT" (ordinal match) take the
			// address-resolution path below.
			if (global::System.String.Equals(text2, "INPUT") || global::System.String.Equals(text2, "OUTPUT"))
			{
				device = (global::System.String.Equals(text3, "UNBOUND") ? "LOGICAL_UNBOUND" : text3);
			}
			else
			{
				// Addresses are the bound addresses for the work ids followed by each id's workIo
				// expansion. Distinct keeps the first occurrence of each, in order. For example,
				// ["X1"] followed by ["X1"; "Y2"] becomes ["X1"; "Y2"], and the text is "X1; Y2".
				FSharpList<string> addresses = global::Microsoft.FSharp.Collections.ListModule.Distinct<string>(global::Microsoft.FSharp.Core.Operators.op_Append<string>(global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.boundAddresses(channels, workIds), global::Microsoft.FSharp.Collections.ListModule.Collect<string, string>(new global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.WorkIdExpander(workIo), workIds)));
				device = ((addresses.TailOrNull == null) ? "LOGICAL_UNBOUND" : global::Microsoft.FSharp.Core.StringModule.Concat("; ", addresses));
			}
			// The index is zero-based, so ItemNo starts at 1. The computed address goes into the
			// address slot, while the raw device and construct texts go into the last string
			// slots.
			return new FatItem(index + 1, global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.nodeText(row["failureModeId"]), text2, workIds, device, global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.nodeText(row["failureMode"]), global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.nodeText(row["acceptanceCriterion"]), global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.nodeText(row["mitigationToVerify"]), global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.nodeText(row["verificationStatus"]), global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.nodeInt(row["severity"]), global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.nodeInt(row["occurrence"]), global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.nodeInt(row["detection"]), global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.nodeInt(row["initialRpn"]), text3, text, global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.nodeInt(row["excludedEvidenceCount"]));
		}
	}

	/// <summary>
	/// Keeps a node only when it is a JsonObject. A null node or any other node type gives None,
	/// which is represented as null.
	/// </summary>
	[Serializable]
	internal sealed class JsonObjectCaster : global::Microsoft.FSharp.Core.FSharpFunc<JsonNode, global::Microsoft.FSharp.Core.FSharpOption<JsonObject>>
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		internal JsonObjectCaster()
		{
		}

		public override global::Microsoft.FSharp.Core.FSharpOption<JsonObject> Invoke(JsonNode _arg1)
		{
			if (_arg1 is JsonObject _arg)
			{
				JsonObject item = _arg;
				return global::Microsoft.FSharp.Core.FSharpOption<JsonObject>.Some(item);
			}
			return null;
		}

		internal static readonly global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.JsonObjectCaster Instance = new global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.JsonObjectCaster();
	}

	/// <summary>
	/// Wraps a string-to-string function and forwards every call to it unchanged.
	/// </summary>
	[Serializable]
	internal sealed class StringFuncAdapter : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
	{
		[global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
		public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal StringFuncAdapter(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2)
		{
			this.Inner = clo2;
		}

		public override string Invoke(string arg20)
		{
			return Inner.Invoke(arg20);
		}
	}

	/// <summary>
	/// Applies the wrapped curried function to its first string and returns the resulting
	/// one-argument function wrapped in a StringFuncAdapter. This lets a two-string function be
	/// supplied one argument at a time.
	/// </summary>
	[Serializable]
	internal sealed class StringFuncCurrier : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
	{
		[global::System.Diagnostics.DebuggerBrowsable((global::System.Diagnostics.DebuggerBrowsableState)0)]
		public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal StringFuncCurrier(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1)
		{
			this.Inner = clo1;
		}

		public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
		{
			global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo = Inner.Invoke(arg10);
			return new global::Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.StringFuncAdapter(clo);
		}
	}

	[Serializable]
	internal sealed partial class EditableRowBuilder : global::Microsoft.FSharp.Core.FSharpFunc<FatItem, global::Microsoft.FSharp.Collections.FSharpList<OoxmlWorkbookWriter.XlCell>>
	{
		/// <summary>
		/// The cell given to the constructor, kept for the life of the builder. The builder maps a
		/// FatItem to a list of workbook cells.
		/// </summary>
		public OoxmlWorkbookWriter.XlCell editable;

		[global::System.Diagnostics.DebuggerNonUserCode]
		internal EditableRowBuilder(OoxmlWorkbookWriter.XlCell editable)
		{
			this.editable = editable;
		}
	}
}
