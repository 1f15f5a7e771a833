/*
 * Stores two immutable record types and gives each structural ordering, equality and hashing built
 * from its fields. Constructors keep every argument as given, and all fields are readonly, so an
 * instance never changes after it is built. Comparison and equality walk the fields in declaration
 * order and stop at the first difference. Hashing folds the same fields in reverse order. The
 * overloads that take an IComparer or IEqualityComparer pass it to nested values, while the
 * parameterless overloads use the F# generic comparer and equivalence-relation equality, under
 * which NaN equals NaN.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;


namespace Melronor.Ir
{
	/// <summary>
	/// Immutable record of an id string, a PlantUnit and two optional doubles; ordering, equality
	/// and hashing all use exactly these four fields.
	/// </summary>
	[CompilationMapping(SourceConstructFlags.RecordType)]
	[Serializable]
	public sealed class PlantFeatureJoint : IEquatable<PlantFeatureJoint>, IStructuralEquatable, IComparable<PlantFeatureJoint>, IComparable, IStructuralComparable
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[CompilerGenerated]
		internal readonly string id;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[CompilerGenerated]
		internal readonly PlantUnit unit;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[CompilerGenerated]
		internal readonly FSharpOption<double> minimum;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[CompilerGenerated]
		internal readonly FSharpOption<double> maximum;

		[CompilationMapping(SourceConstructFlags.Field, 0)]
		public string Id
		{
			[DebuggerNonUserCode]
			get
			{
				return id;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 1)]
		public PlantUnit Unit
		{
			[DebuggerNonUserCode]
			get
			{
				return unit;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 2)]
		public FSharpOption<double> Minimum
		{
			[DebuggerNonUserCode]
			get
			{
				return minimum;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 3)]
		public FSharpOption<double> Maximum
		{
			[DebuggerNonUserCode]
			get
			{
				return maximum;
			}
		}

		[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantFeatureJoint))]
		public PlantFeatureJoint(string id, PlantUnit unit, FSharpOption<double> minimum, FSharpOption<double> maximum)
		{
			// Arguments are stored unchecked: a null id or null options are accepted, and no
			// ordering between minimum and maximum is enforced.
			this.id = id;
			this.unit = unit;
			this.minimum = minimum;
			this.maximum = maximum;
		}

		public override string ToString()
		{
			// "%+A" renders the record with F# structured formatting from FSharp.Core, so the text
			// is for display and its layout is not something to parse.
			return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PlantFeatureJoint, string>, Microsoft.FSharp.Core.Unit, string, string, PlantFeatureJoint>("%+A")).Invoke(this);
		}

		public int CompareTo(PlantFeatureJoint obj)
		{
			// Lexicographic order: id first, then unit, then minimum, then maximum. The first
			// nonzero result is returned as is, so callers should rely only on its sign; a null
			// argument makes any instance sort after it.
			if (this is PlantFeatureJoint)
			{
				if (obj is PlantFeatureJoint)
				{
					int num;
					IComparer genericComparer = LanguagePrimitives.GenericComparer;
					// Ordinal comparison of UTF-16 code units with no culture: "B" sorts before
					// "a" because 66 is less than 97, and a null id sorts before any non-null id.
					num = string.CompareOrdinal(id, obj.id);
					if (num < 0)
					{
						return num;
					}
					if (num > 0)
					{
						return num;
					}
					genericComparer = LanguagePrimitives.GenericComparer;
					int num2;
					PlantUnit plantUnit = unit;
					PlantUnit obj2 = obj.unit;
					// Reached only when the ids are equal; PlantUnit's own structural comparison
					// decides, with the F# generic comparer handed down.
					num2 = plantUnit.CompareTo((object)obj2, genericComparer);
					if (num2 < 0)
					{
						return num2;
					}
					if (num2 > 0)
					{
						return num2;
					}
					// The options are compared only when id and unit both tie; maximum below is
					// compared only when these tie too.
					int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, minimum, obj.minimum);
					if (num3 < 0)
					{
						return num3;
					}
					if (num3 > 0)
					{
						return num3;
					}
					return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, maximum, obj.maximum);
				}
				return 1;
			}
			if (obj is PlantFeatureJoint)
			{
				return -1;
			}
			return 0;
		}

		public int CompareTo(object obj)
		{
			// The cast throws InvalidCastException for an argument of another type; a null passes
			// the cast and returns 1 from the overload above.
			return CompareTo((PlantFeatureJoint)obj);
		}

		public int CompareTo(object obj, IComparer comp)
		{
			// Same ordering as CompareTo(PlantFeatureJoint), but the caller's comparer goes to the
			// unit and option comparisons; the id test stays ordinal whatever comp is.
			PlantFeatureJoint obj2 = (PlantFeatureJoint)obj;
			if (this is PlantFeatureJoint)
			{
				if ((object)obj is PlantFeatureJoint)
				{
					int num = string.CompareOrdinal(id, obj2.id);
					if (num < 0)
					{
						return num;
					}
					if (num > 0)
					{
						return num;
					}
					int num2;
					PlantUnit plantUnit = unit;
					PlantUnit obj3 = obj2.unit;
					num2 = plantUnit.CompareTo((object)obj3, comp);
					if (num2 < 0)
					{
						return num2;
					}
					if (num2 > 0)
					{
						return num2;
					}
					int num3 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, minimum, obj2.minimum);
					if (num3 < 0)
					{
						return num3;
					}
					if (num3 > 0)
					{
						return num3;
					}
					return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, maximum, obj2.maximum);
				}
				return 1;
			}
			if ((object)obj is PlantFeatureJoint)
			{
				return -1;
			}
			return 0;
		}

		public int GetHashCode(IEqualityComparer comp)
		{
			if (this is PlantFeatureJoint)
			{
				int num = 0;
				// Each step sets num to -1640531527 + h + (num << 6) + (num >> 2), starting from
				// 0, in the order maximum, minimum, unit, id. If maximum hashed to 5, the first
				// step would give -1640531522.
				num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, maximum) + ((num << 6) + (num >> 2)));
				num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, minimum) + ((num << 6) + (num >> 2)));
				num = -1640531527 + (unit.GetHashCode(comp) + ((num << 6) + (num >> 2)));
				int num2 = -1640531527;
				string text = id;
				int num3;
				// A null id contributes 0 instead of throwing. A non-null id uses
				// string.GetHashCode, which on .NET can differ between processes, so these hashes
				// should not be stored across runs.
				if (text == null)
				{
					num3 = 0;
				}
				else
				{
					object? obj = text;
					num3 = ((object)obj).GetHashCode();
				}

				num = num2 + (num3 + ((num << 6) + (num >> 2)));
				return num;
			}
			return 0;
		}

		[SpecialName]
		[DebuggerNonUserCode]
		public sealed override int GetHashCode()
		{
			// Hashes with the F# generic equality comparer, so callers need not supply one.
			return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
		}

		public bool Equals(PlantFeatureJoint obj, IEqualityComparer comp)
		{
			if (this is PlantFeatureJoint)
			{
				if (obj is PlantFeatureJoint)
				{
					// Fields are checked in comparison order, and the first mismatch returns
					// false; the static string.Equals compares ordinally and treats two null ids
					// as equal.
					if (string.Equals(id, obj.id))
					{
						PlantUnit plantUnit = unit;
						PlantUnit obj2 = obj.unit;
						if (plantUnit.Equals(obj2, comp))
						{
							// Option equality goes through comp, so the caller's comparer decides
							// how the wrapped doubles are matched.
							if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, minimum, obj.minimum))
							{
								return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, maximum, obj.maximum);
							}
							return false;
						}
						return false;
					}
					return false;
				}
				return false;
			}
			return !(obj is PlantFeatureJoint);
		}

		public bool Equals(object obj, IEqualityComparer comp)
		{
			// An argument of another type, or null, is simply unequal rather than an error.
			if (obj is PlantFeatureJoint obj2)
			{
				return Equals(obj2, comp);
			}
			return false;
		}

		/// <summary>
		/// Default equality, reached from Equals(object) and from IEquatable-based collections.
		/// </summary>
		public bool Equals(PlantFeatureJoint obj)
		{
			if (this is PlantFeatureJoint)
			{
				if (obj is PlantFeatureJoint)
				{
					if (string.Equals(id, obj.id))
					{
						if (unit.Equals(obj.unit))
						{
							// Equivalence-relation equality: unlike IEEE ==, two options holding
							// NaN count as equal, so an instance always equals itself.
							if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(minimum, obj.minimum))
							{
								return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(maximum, obj.maximum);
							}
							return false;
						}
						return false;
					}
					return false;
				}
				return false;
			}
			return !(obj is PlantFeatureJoint);
		}

		[SpecialName]
		[DebuggerNonUserCode]
		public sealed override bool Equals(object obj)
		{
			if (obj is PlantFeatureJoint obj2)
			{
				return Equals(obj2);
			}
			return false;
		}
	}
	/// <summary>
	/// Immutable record of three strings, a PlantSolverRef, five doubles, a long and a
	/// string-to-string map; all eleven fields take part in ordering, equality and hashing.
	/// </summary>
	[CompilationMapping(SourceConstructFlags.RecordType)]
	[Serializable]
	public sealed class PlantPneumatic : IEquatable<PlantPneumatic>, IStructuralEquatable, IComparable<PlantPneumatic>, IComparable, IStructuralComparable
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[CompilerGenerated]
		internal readonly string id;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[CompilerGenerated]
		internal readonly string jointId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[CompilerGenerated]
		internal readonly PlantSolverRef solver;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[CompilerGenerated]
		internal readonly string valve;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[CompilerGenerated]
		internal readonly double stroke;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[CompilerGenerated]
		internal readonly double initialPosition;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[CompilerGenerated]
		internal readonly double extendSpeed;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[CompilerGenerated]
		internal readonly double retractSpeed;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[CompilerGenerated]
		internal readonly long responseDelayNs;

		/// <summary>
		/// Immutable F# map compared and hashed by content, so two separately built maps with the
		/// same entries match.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[CompilerGenerated]
		internal readonly FSharpMap<string, string> ports;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[CompilerGenerated]
		internal readonly double sensorWidth;

		[CompilationMapping(SourceConstructFlags.Field, 0)]
		public string Id
		{
			[DebuggerNonUserCode]
			get
			{
				return id;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 1)]
		public string JointId
		{
			[DebuggerNonUserCode]
			get
			{
				return jointId;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 2)]
		public PlantSolverRef Solver
		{
			[DebuggerNonUserCode]
			get
			{
				return solver;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 3)]
		public string Valve
		{
			[DebuggerNonUserCode]
			get
			{
				return valve;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 4)]
		public double Stroke
		{
			[DebuggerNonUserCode]
			get
			{
				return stroke;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 5)]
		public double InitialPosition
		{
			[DebuggerNonUserCode]
			get
			{
				return initialPosition;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 6)]
		public double ExtendSpeed
		{
			[DebuggerNonUserCode]
			get
			{
				return extendSpeed;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 7)]
		public double RetractSpeed
		{
			[DebuggerNonUserCode]
			get
			{
				return retractSpeed;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 8)]
		public long ResponseDelayNs
		{
			[DebuggerNonUserCode]
			get
			{
				return responseDelayNs;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 9)]
		public FSharpMap<string, string> Ports
		{
			[DebuggerNonUserCode]
			get
			{
				return ports;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 10)]
		public double SensorWidth
		{
			[DebuggerNonUserCode]
			get
			{
				return sensorWidth;
			}
		}

		[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PlantPneumatic))]
		public PlantPneumatic(string id, string jointId, PlantSolverRef solver, string valve, double stroke, double initialPosition, double extendSpeed, double retractSpeed, long responseDelayNs, FSharpMap<string, string> ports, double sensorWidth)
		{
			// Every value is stored as given: there is no range check on stroke, speeds, delay or
			// sensor width, and null strings or a null map are accepted.
			this.id = id;
			this.jointId = jointId;
			this.solver = solver;
			this.valve = valve;
			this.stroke = stroke;
			this.initialPosition = initialPosition;
			this.extendSpeed = extendSpeed;
			this.retractSpeed = retractSpeed;
			this.responseDelayNs = responseDelayNs;
			this.ports = ports;
			this.sensorWidth = sensorWidth;
		}

		public override string ToString()
		{
			return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<PlantPneumatic, string>, Unit, string, string, PlantPneumatic>("%+A")).Invoke(this);
		}

		/// <summary>
		/// Orders two doubles with plain &lt;, &gt; and ==, which settle every pair unless one side
		/// is NaN; only then is comp consulted. For example, (1.5, 2.0) returns -1 at the first
		/// test, while (NaN, 2.0) fails all three tests and falls through to comp.
		/// </summary>
		private static int CompareFloat(IComparer comp, double x, double y)
		{
			if (x < y)
			{
				return -1;
			}
			if (x > y)
			{
				return 1;
			}
			if (x == y)
			{
				return 0;
			}
			return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, x, y);
		}

		/// <summary>
		/// x != x holds only for NaN, so (NaN, NaN) gives true while (NaN, 1.0) gives false; 0.0
		/// and -0.0 count as equal because == treats them so.
		/// </summary>
		private static bool EqualsFloat(double x, double y)
		{
			return x == y || (x != x && y != y);
		}

		/// <summary>
		/// Sort key order: id, jointId, solver, valve, stroke, initialPosition, extendSpeed,
		/// retractSpeed, responseDelayNs, ports, sensorWidth. Each field only breaks ties left by
		/// all earlier ones.
		/// </summary>
		public int CompareTo(PlantPneumatic obj)
		{
			if (this is PlantPneumatic)
			{
				if (obj is PlantPneumatic)
				{
					int num;
					IComparer genericComparer = LanguagePrimitives.GenericComparer;
					num = string.CompareOrdinal(id, obj.id);
					if (num < 0)
					{
						return num;
					}
					if (num > 0)
					{
						return num;
					}
					genericComparer = LanguagePrimitives.GenericComparer;
					int num2 = string.CompareOrdinal(jointId, obj.jointId);
					if (num2 < 0)
					{
						return num2;
					}
					if (num2 > 0)
					{
						return num2;
					}
					genericComparer = LanguagePrimitives.GenericComparer;
					int num3;
					PlantSolverRef plantSolverRef = solver;
					PlantSolverRef obj2 = obj.solver;
					num3 = plantSolverRef.CompareTo((object)obj2, genericComparer);
					if (num3 < 0)
					{
						return num3;
					}
					if (num3 > 0)
					{
						return num3;
					}
					genericComparer = LanguagePrimitives.GenericComparer;
					int num4 = string.CompareOrdinal(valve, obj.valve);
					if (num4 < 0)
					{
						return num4;
					}
					if (num4 > 0)
					{
						return num4;
					}
					genericComparer = LanguagePrimitives.GenericComparer;
					int num5;
					double num6 = stroke;
					double num7 = obj.stroke;
					// Same logic as CompareFloat, written out inline: -1, 1 or 0 from the plain
					// tests, with NaN left to the generic comparer.
					num5 = ((num6 < num7) ? (-1) : ((num6 > num7) ? 1 : ((num6 == num7) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, num6, num7))));
					if (num5 < 0)
					{
						return num5;
					}
					if (num5 > 0)
					{
						return num5;
					}
					int num8 = CompareFloat(genericComparer, initialPosition, obj.initialPosition);
					if (num8 != 0)
					{
						return num8;
					}
					int num9 = CompareFloat(genericComparer, extendSpeed, obj.extendSpeed);
					if (num9 != 0)
					{
						return num9;
					}
					int num10 = CompareFloat(genericComparer, retractSpeed, obj.retractSpeed);
					if (num10 != 0)
					{
						return num10;
					}
					// A three-way test rather than subtraction, which could overflow for delays
					// far apart, such as long.MaxValue against -1.
					int num11 = (responseDelayNs < obj.responseDelayNs) ? (-1) : ((responseDelayNs > obj.responseDelayNs) ? 1 : 0);
					if (num11 != 0)
					{
						return num11;
					}
					// The maps are compared only when every earlier field ties.
					int num12 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, ports, obj.ports);
					if (num12 != 0)
					{
						return num12;
					}
					return CompareFloat(genericComparer, sensorWidth, obj.sensorWidth);
				}
				// obj is null here, so any instance sorts after null.
				return 1;
			}
			if (obj is PlantPneumatic)
			{
				return -1;
			}
			return 0;
		}

		public int CompareTo(object obj)
		{
			// A cast failure throws InvalidCastException; a null argument returns 1.
			return CompareTo((PlantPneumatic)obj);
		}

		public int CompareTo(object obj, IComparer comp)
		{
			// Mirrors CompareTo(PlantPneumatic) but passes comp to the solver, NaN and map
			// comparisons; strings stay ordinal and the delay stays a plain integer comparison.
			PlantPneumatic obj2 = (PlantPneumatic)obj;
			if (this is PlantPneumatic)
			{
				if ((object)obj is PlantPneumatic)
				{
					int num = string.CompareOrdinal(id, obj2.id);
					if (num < 0)
					{
						return num;
					}
					if (num > 0)
					{
						return num;
					}
					int num2 = string.CompareOrdinal(jointId, obj2.jointId);
					if (num2 < 0)
					{
						return num2;
					}
					if (num2 > 0)
					{
						return num2;
					}
					int num3;
					PlantSolverRef plantSolverRef = solver;
					PlantSolverRef obj3 = obj2.solver;
					num3 = plantSolverRef.CompareTo((object)obj3, comp);
					if (num3 < 0)
					{
						return num3;
					}
					if (num3 > 0)
					{
						return num3;
					}
					int num4 = string.CompareOrdinal(valve, obj2.valve);
					if (num4 < 0)
					{
						return num4;
					}
					if (num4 > 0)
					{
						return num4;
					}
					int num5;
					double num6 = stroke;
					double num7 = obj2.stroke;
					num5 = ((num6 < num7) ? (-1) : ((num6 > num7) ? 1 : ((num6 == num7) ? 0 : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, num6, num7))));
					if (num5 < 0)
					{
						return num5;
					}
					if (num5 > 0)
					{
						return num5;
					}
					int num8 = CompareFloat(comp, initialPosition, obj2.initialPosition);
					if (num8 != 0)
					{
						return num8;
					}
					int num9 = CompareFloat(comp, extendSpeed, obj2.extendSpeed);
					if (num9 != 0)
					{
						return num9;
					}
					int num10 = CompareFloat(comp, retractSpeed, obj2.retractSpeed);
					if (num10 != 0)
					{
						return num10;
					}
					int num11 = (responseDelayNs < obj2.responseDelayNs) ? (-1) : ((responseDelayNs > obj2.responseDelayNs) ? 1 : 0);
					if (num11 != 0)
					{
						return num11;
					}
					int num12 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, ports, obj2.ports);
					if (num12 != 0)
					{
						return num12;
					}
					return CompareFloat(comp, sensorWidth, obj2.sensorWidth);
				}
				return 1;
			}
			if ((object)obj is PlantPneumatic)
			{
				return -1;
			}
			return 0;
		}

		public int GetHashCode(IEqualityComparer comp)
		{
			if (this is PlantPneumatic)
			{
				int num = 0;
				// Folds fields in reverse declaration order, sensorWidth first and id last, using
				// the same step as PlantFeatureJoint: num = -1640531527 + h + (num << 6) + (num >>
				// 2).
				num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, sensorWidth) + ((num << 6) + (num >> 2)));
				num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, ports) + ((num << 6) + (num >> 2)));
				int num2 = -1640531527;
				long num3 = responseDelayNs;
				// XOR of the two 32-bit halves of the delay: 5000000 has a zero high half and
				// contributes 5000000, while -1 has both halves equal to 0xFFFFFFFF and
				// contributes 0.
				num = num2 + ((int)((uint)num3 ^ ((uint)(num3 >> 32))) + ((num << 6) + (num >> 2)));
				num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, retractSpeed) + ((num << 6) + (num >> 2)));
				num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, extendSpeed) + ((num << 6) + (num >> 2)));
				num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, initialPosition) + ((num << 6) + (num >> 2)));
				num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, stroke) + ((num << 6) + (num >> 2)));
				int num4 = -1640531527;
				string text = valve;
				int num5;
				// Null strings contribute 0 here and for jointId and id below, so a null field
				// never throws during hashing.
				if (text == null)
				{
					num5 = 0;
				}
				else
				{
					object? obj = text;
					num5 = ((object)obj).GetHashCode();
				}

				num = num4 + (num5 + ((num << 6) + (num >> 2)));
				num = -1640531527 + (solver.GetHashCode(comp) + ((num << 6) + (num >> 2)));
				int num6 = -1640531527;
				text = jointId;
				int num7;
				if (text == null)
				{
					num7 = 0;
				}
				else
				{
					object? obj2 = text;
					num7 = ((object)obj2).GetHashCode();
				}

				num = num6 + (num7 + ((num << 6) + (num >> 2)));
				int num8 = -1640531527;
				text = id;
				int num9;
				if (text == null)
				{
					num9 = 0;
				}
				else
				{
					object? obj3 = text;
					num9 = ((object)obj3).GetHashCode();
				}

				num = num8 + (num9 + ((num << 6) + (num >> 2)));
				return num;
			}
			return 0;
		}

		[SpecialName]
		[DebuggerNonUserCode]
		public sealed override int GetHashCode()
		{
			return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
		}

		/// <summary>
		/// In this overload the doubles are tested with ==, under which NaN never equals NaN; only
		/// solver and ports see comp. The first mismatch returns false.
		/// </summary>
		public bool Equals(PlantPneumatic obj, IEqualityComparer comp)
		{
			if (this is PlantPneumatic)
			{
				if (obj is PlantPneumatic)
				{
					if (string.Equals(id, obj.id))
					{
						if (string.Equals(jointId, obj.jointId))
						{
							PlantSolverRef plantSolverRef = solver;
							PlantSolverRef obj2 = obj.solver;
							if (plantSolverRef.Equals(obj2, comp))
							{
								if (string.Equals(valve, obj.valve))
								{
									if (stroke == obj.stroke)
									{
										if (initialPosition == obj.initialPosition)
										{
											if (extendSpeed == obj.extendSpeed)
											{
												if (retractSpeed == obj.retractSpeed)
												{
													if (responseDelayNs == obj.responseDelayNs)
													{
														if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, ports, obj.ports))
														{
															return sensorWidth == obj.sensorWidth;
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
			return !(obj is PlantPneumatic);
		}

		public bool Equals(object? obj, IEqualityComparer comp)
		{
			PlantPneumatic plantPneumatic = this;
			// An argument of another type, or null, yields false.
			if (obj is PlantPneumatic obj2)
			{
				return plantPneumatic.Equals(obj2, comp);
			}
			return false;
		}

		/// <summary>
		/// Default equality: same field order as the comparer overload, but the doubles use the
		/// NaN-equal rule, so a record with a NaN stroke still equals itself and can be found again
		/// as a dictionary key.
		/// </summary>
		public bool Equals(PlantPneumatic obj)
		{
			if (this is PlantPneumatic)
			{
				if (obj is PlantPneumatic)
				{
					if (string.Equals(id, obj.id))
					{
						if (string.Equals(jointId, obj.jointId))
						{
							if (solver.Equals(obj.solver))
							{
								if (string.Equals(valve, obj.valve))
								{
									double num = stroke;
									double num2 = obj.stroke;
									// Same test as EqualsFloat, written out inline for stroke and,
									// next, initialPosition.
									if (num==num2 || (num!=num && num2!=num2))
									{
										num = initialPosition;
										num2 = obj.initialPosition;
										if (num==num2 || (num!=num && num2!=num2))
										{
											if (EqualsFloat(extendSpeed, obj.extendSpeed))
											{
												if (EqualsFloat(retractSpeed, obj.retractSpeed))
												{
													if (responseDelayNs == obj.responseDelayNs)
													{
														// Equivalence-relation equality of the two maps by
														// their entries.
														if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(ports, obj.ports))
														{
															return EqualsFloat(sensorWidth, obj.sensorWidth);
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
			return !(obj is PlantPneumatic);
		}

		[SpecialName]
		[DebuggerNonUserCode]
		public sealed override bool Equals(object? obj)
		{
			// Routes through Equals(PlantPneumatic), so object-based callers get the NaN-equal
			// rule; other types and null are unequal.
			if (obj is PlantPneumatic obj2)
			{
				return Equals(obj2);
			}
			return false;
		}
	}
}
