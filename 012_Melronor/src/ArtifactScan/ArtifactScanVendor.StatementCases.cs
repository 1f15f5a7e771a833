/*
 * Gives a closed set of three statement cases structural equality, hashing, ordering and text
 * rendering. Every comparison first maps both operands to a case tag (SAssign 0, IfStatement 1,
 * SFbCall 2). Operands with different tags are settled by that tag alone. Operands with the same
 * tag are compared field by field in a fixed order, and nested expressions and lists are handed to
 * their own F# structural comparers. The overloads that take a comparer pass the caller's
 * IComparer or IEqualityComparer down into those nested values, while the plain overloads use the
 * F# generic defaults. The case classes hold only readonly fields, each set once by its
 * constructor.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan {
	public static partial class ArtifactScanVendor {
		internal abstract partial class StructuredTextStatement : IEquatable<StructuredTextStatement>, IStructuralEquatable, IComparable<StructuredTextStatement>, IComparable, IStructuralComparable {
			/// <summary>
			/// Debugger text for the case classes, whose DebuggerDisplay attributes call this
			/// method; it uses the same %A structured formatting as ToString, with added width and
			/// precision modifiers.
			/// </summary>
			[SpecialName]
			[DebuggerNonUserCode]
			internal object __DebugDisplay() {
				return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<StructuredTextStatement, string>>(new PrintfFormat<FSharpFunc<StructuredTextStatement, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
			}

			/// <summary>
			/// Renders the whole statement tree with F# %+A formatting, which prints the case name
			/// and its fields and recurses into nested lists and expressions.
			/// </summary>
			public override string ToString() {
				return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<StructuredTextStatement, string>>(new PrintfFormat<FSharpFunc<StructuredTextStatement, string>, Unit, string, string, StructuredTextStatement>("%+A")).Invoke(this);
			}

			/// <summary>
			/// Orders statements by case tag first, so assignments sort before IF statements and
			/// those before calls; for example, an SAssign against an SFbCall returns 0 - 2 = -2.
			/// Equal tags are compared field by field, and the first nonzero result is returned.
			/// </summary>
			public int CompareTo(StructuredTextStatement obj) {
				if (this != null) {
					if (obj != null) {
						int num = this switch {
							SFbCall => 2,
							IfStatement => 1,
							_ => 0,
						};
						int num2 = obj switch {
							SFbCall => 2,
							IfStatement => 1,
							_ => 0,
						};
						// The casts of obj below rely on both operands having the same tag and
						// therefore the same case.
						if (num == num2) {
							switch (this) {
								case SAssign sAssign: {
									SAssign sAssign2 = (SAssign)obj;
									string target = sAssign._target;
									string target2 = sAssign2._target;
									// Targets compare by ordinal character codes, so "B" (66)
									// sorts before "a" (97); the expressions are consulted only
									// when the targets tie.
									int num3 = string.CompareOrdinal(target, target2);
									if (num3 < 0) {
										return num3;
									}
									if (num3 > 0) {
										return num3;
									}
									// This overload takes no comparer, so nested values use F#'s
									// default generic comparer.
									System.Collections.IComparer structuralComparer = LanguagePrimitives.GenericComparer;
									VStExpr expr = sAssign._expr;
									VStExpr expr2 = sAssign2._expr;
									return expr.CompareTo(expr2, structuralComparer);
								}
								case IfStatement sIf: {
									IfStatement sIf2 = (IfStatement)obj;
									System.Collections.IComparer structuralComparer = LanguagePrimitives.GenericComparer;
									FSharpList<Tuple<VStExpr, FSharpList<StructuredTextStatement>>> branches = sIf._branches;
									FSharpList<Tuple<VStExpr, FSharpList<StructuredTextStatement>>> branches2 = sIf2._branches;
									// Branch lists compare element by element as F# lists, each
									// condition and body pair by condition first; when the branch
									// lists tie, the else body decides.
									int num3 = branches.CompareTo(branches2, structuralComparer);
									if (num3 < 0) {
										return num3;
									}
									if (num3 > 0) {
										return num3;
									}
									structuralComparer = LanguagePrimitives.GenericComparer;
									FSharpList<StructuredTextStatement> elseBody = sIf._elseBody;
									FSharpList<StructuredTextStatement> elseBody2 = sIf2._elseBody;
									return ((IStructuralComparable)elseBody).CompareTo(elseBody2, structuralComparer);
								}
								case SFbCall sFbCall: {
									SFbCall sFbCall2 = (SFbCall)obj;
									System.Collections.IComparer structuralComparer = LanguagePrimitives.GenericComparer;
									string instName = sFbCall._instName;
									string instName2 = sFbCall2._instName;
									// Calls order by instance name, then by input argument list,
									// then by output argument list.
									int num3 = string.CompareOrdinal(instName, instName2);
									if (num3 < 0) {
										return num3;
									}
									if (num3 > 0) {
										return num3;
									}
									structuralComparer = LanguagePrimitives.GenericComparer;
									FSharpList<Tuple<string, VStExpr>> inArgs = sFbCall._inArgs;
									FSharpList<Tuple<string, VStExpr>> inArgs2 = sFbCall2._inArgs;
									int num4 = inArgs.CompareTo(inArgs2, structuralComparer);
									if (num4 < 0) {
										return num4;
									}
									if (num4 > 0) {
										return num4;
									}
									structuralComparer = LanguagePrimitives.GenericComparer;
									FSharpList<Tuple<string, string>> outArgs = sFbCall._outArgs;
									FSharpList<Tuple<string, string>> outArgs2 = sFbCall2._outArgs;
									return outArgs.CompareTo(outArgs2, structuralComparer);
								}
								// Reached only for a tag-0 case other than SAssign; such pairs
								// count as equal.
								default: {
									return 0;
								}
							}
						}
						// With different tags the result is the tag difference, so its magnitude
						// can be 1 or 2, not only 1.
						return num - num2;
					}
					// A null operand sorts before any statement: non-null against null gives 1,
					// null against non-null gives -1, and two nulls give 0.
					return 1;
				}
				if (obj != null) {
					return -1;
				}
				return 0;
			}

			/// <summary>
			/// Throws InvalidCastException when obj is not a statement; a null obj passes the cast
			/// and sorts first.
			/// </summary>
			public int CompareTo(object obj) {
				return CompareTo((StructuredTextStatement)obj);
			}

			/// <summary>
			/// Same ordering as the typed CompareTo, but every nested expression and list
			/// comparison receives comp, so a custom comparer governs the whole tree; only the
			/// strings still compare ordinally.
			/// </summary>
			public int CompareTo(object obj, IComparer comp) {
				StructuredTextStatement vStStmt = (StructuredTextStatement)obj;
				if (this != null) {
					if (vStStmt != null) {
						int num = this switch {
							SFbCall => 2,
							IfStatement => 1,
							_ => 0,
						};
						int num2 = vStStmt switch {
							SFbCall => 2,
							IfStatement => 1,
							_ => 0,
						};
						if (num == num2) {
							switch (this) {
								case SAssign sAssign: {
									SAssign sAssign2 = (SAssign)vStStmt;
									string target = sAssign._target;
									string target2 = sAssign2._target;
									int num3 = string.CompareOrdinal(target, target2);
									if (num3 < 0) {
										return num3;
									}
									if (num3 > 0) {
										return num3;
									}
									VStExpr expr = sAssign._expr;
									VStExpr expr2 = sAssign2._expr;
									return expr.CompareTo(expr2, comp);
								}
								case IfStatement sIf: {
									IfStatement sIf2 = (IfStatement)vStStmt;
									FSharpList<Tuple<VStExpr, FSharpList<StructuredTextStatement>>> branches = sIf._branches;
									FSharpList<Tuple<VStExpr, FSharpList<StructuredTextStatement>>> branches2 = sIf2._branches;
									int num3 = branches.CompareTo(branches2, comp);
									if (num3 < 0) {
										return num3;
									}
									if (num3 > 0) {
										return num3;
									}
									FSharpList<StructuredTextStatement> elseBody = sIf._elseBody;
									FSharpList<StructuredTextStatement> elseBody2 = sIf2._elseBody;
									return ((IStructuralComparable)elseBody).CompareTo(elseBody2, comp);
								}
								case SFbCall sFbCall: {
									SFbCall sFbCall2 = (SFbCall)vStStmt;
									string instName = sFbCall._instName;
									string instName2 = sFbCall2._instName;
									int num3 = string.CompareOrdinal(instName, instName2);
									if (num3 < 0) {
										return num3;
									}
									if (num3 > 0) {
										return num3;
									}
									FSharpList<Tuple<string, VStExpr>> inArgs = sFbCall._inArgs;
									FSharpList<Tuple<string, VStExpr>> inArgs2 = sFbCall2._inArgs;
									int num4 = inArgs.CompareTo(inArgs2, comp);
									if (num4 < 0) {
										return num4;
									}
									if (num4 > 0) {
										return num4;
									}
									FSharpList<Tuple<string, string>> outArgs = sFbCall._outArgs;
									FSharpList<Tuple<string, string>> outArgs2 = sFbCall2._outArgs;
									return outArgs.CompareTo(outArgs2, comp);
								}
								default: {
									return 0;
								}
							}
						}
						return num - num2;
					}
					return 1;
				}
				if (vStStmt != null) {
					return -1;
				}
				return 0;
			}

			/// <summary>
			/// Seeds num with the case tag, then folds each field in as num = C + (h + (num
			/// &lt;&lt; 6) + (num &gt;&gt; 2)), where C is the same fixed constant at every step.
			/// Fields are folded in reverse declaration order, and a null string contributes 0.
			/// </summary>
			public int GetHashCode(IEqualityComparer comp) {
				if (this != null) {
					int num = 0;
					switch (this) {
						case SAssign sAssign: {
							num = 0;
							// Worked example: seed 0 gives (0 << 6) + (0 >> 2) = 0, so after this
							// step num is C + hash(expr).
							num = -1640531527 + (sAssign._expr.GetHashCode(comp) + ((num << 6) + (num >> 2)));
							num = -1640531527 + (((sAssign._target != null) ? sAssign._target.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
							break;
						}
						case IfStatement sIf: {
							// Seed 1 makes the first mix term (1 << 6) + (1 >> 2) = 64, which
							// separates IF statements from assignments whose fields hash alike.
							num = 1;
							num = -1640531527 + (((IStructuralEquatable)sIf._elseBody).GetHashCode(comp) + ((num << 6) + (num >> 2)));
							num = -1640531527 + (sIf._branches.GetHashCode(comp) + ((num << 6) + (num >> 2)));
							break;
						}
						case SFbCall sFbCall: {
							// Seed 2 gives a first mix term of (2 << 6) + (2 >> 2) = 128.
							num = 2;
							num = -1640531527 + (sFbCall._outArgs.GetHashCode(comp) + ((num << 6) + (num >> 2)));
							num = -1640531527 + (sFbCall._inArgs.GetHashCode(comp) + ((num << 6) + (num >> 2)));
							num = -1640531527 + (((sFbCall._instName != null) ? sFbCall._instName.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
							break;
						}
					}
					// Under C#'s default unchecked arithmetic, the repeated additions wrap around
					// rather than throw.
					return num;
				}
				return 0;
			}

			/// <summary>
			/// Uses the same F# generic equality comparer as the plain Equals, so equal statements
			/// hash alike; sealed, so the cases share one definition.
			/// </summary>
			public sealed override int GetHashCode() {
				return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
			}

			/// <summary>
			/// Structural equality with comp passed into the expressions and lists; different tags
			/// are unequal, strings compare ordinally through string.Equals, and two nulls are
			/// equal.
			/// </summary>
			internal bool Equals(StructuredTextStatement obj, IEqualityComparer comp) {
				if (this != null) {
					if (obj != null) {
						int num = this switch {
							SFbCall => 2,
							IfStatement => 1,
							_ => 0,
						};
						int num2 = obj switch {
							SFbCall => 2,
							IfStatement => 1,
							_ => 0,
						};
						if (num == num2) {
							switch (this) {
								case SAssign sAssign: {
									SAssign sAssign2 = (SAssign)obj;
									return string.Equals(sAssign._target, sAssign2._target) && sAssign._expr.Equals(sAssign2._expr, comp);
								}
								case IfStatement sIf: {
									IfStatement sIf2 = (IfStatement)obj;
									return sIf._branches.Equals(sIf2._branches, comp) && sIf._elseBody.Equals(sIf2._elseBody, comp);
								}
								case SFbCall sFbCall: {
									SFbCall sFbCall2 = (SFbCall)obj;
									// Short-circuits: output arguments are checked only after the
									// instance name and inputs match.
									if (string.Equals(sFbCall._instName, sFbCall2._instName) && ((IStructuralEquatable)sFbCall._inArgs).Equals(sFbCall2._inArgs, comp)) {
										return ((IStructuralEquatable)sFbCall._outArgs).Equals(sFbCall2._outArgs, comp);
									}
									return false;
								}
								default: {
									return true;
								}
							}
						}
						return false;
					}
					return false;
				}
				return obj == null;
			}

			/// <summary>
			/// A null or non-statement obj is unequal; anything else goes to the comparer-taking
			/// typed Equals.
			/// </summary>
			public bool Equals(object obj, IEqualityComparer comp) {
				StructuredTextStatement vStStmt = this;
				StructuredTextStatement vStStmt2 = obj as StructuredTextStatement;
				if (vStStmt2 is StructuredTextStatement vStStmt3) {
					return vStStmt.Equals(vStStmt3, comp);
				}
				return false;
			}

			/// <summary>
			/// Default equality compares the lists with F#'s ER generic equality, under which NaN
			/// equals itself, which keeps Equals consistent with GetHashCode.
			/// </summary>
			public bool Equals(StructuredTextStatement obj) {
				if (this != null) {
					if (obj != null) {
						int num = this switch {
							SFbCall => 2,
							IfStatement => 1,
							_ => 0,
						};
						int num2 = obj switch {
							SFbCall => 2,
							IfStatement => 1,
							_ => 0,
						};
						if (num == num2) {
							switch (this) {
								case SAssign sAssign: {
									SAssign sAssign2 = (SAssign)obj;
									return string.Equals(sAssign._target, sAssign2._target) && sAssign._expr.Equals(sAssign2._expr);
								}
								case IfStatement sIf: {
									IfStatement sIf2 = (IfStatement)obj;
									return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(sIf._branches, sIf2._branches) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(sIf._elseBody, sIf2._elseBody);
								}
								case SFbCall sFbCall: {
									SFbCall sFbCall2 = (SFbCall)obj;
									if (string.Equals(sFbCall._instName, sFbCall2._instName) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(sFbCall._inArgs, sFbCall2._inArgs)) {
										return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(sFbCall._outArgs, sFbCall2._outArgs);
									}
									return false;
								}
								default: {
									return true;
								}
							}
						}
						return false;
					}
					return false;
				}
				return obj == null;
			}

			/// <summary>
			/// Routes to the typed Equals; a null or non-statement obj gives false.
			/// </summary>
			public sealed override bool Equals(object obj) {
				StructuredTextStatement vStStmt = this;
				StructuredTextStatement vStStmt2 = obj as StructuredTextStatement;
				if (vStStmt2 is StructuredTextStatement vStStmt3) {
					return vStStmt.Equals(vStStmt3);
				}
				return false;
			}

			[DebuggerDisplay("{__DebugDisplay(),nq}")]
			[DebuggerTypeProxy(typeof(AssignDebugView))]
			[SpecialName]
			[Serializable]
			internal class SAssign : StructuredTextStatement {
				/// <summary>
				/// Name being assigned; it is the first ordering key and the last field folded into
				/// the hash.
				/// </summary>
				[DebuggerBrowsable(DebuggerBrowsableState.Never)]
				internal readonly string _target;

				/// <summary>
				/// Value expression; it is compared only when the targets tie.
				/// </summary>
				[DebuggerBrowsable(DebuggerBrowsableState.Never)]
				internal readonly VStExpr _expr;

				[DebuggerNonUserCode]
				[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(StructuredTextStatement))]
				internal SAssign(string _target, VStExpr _expr) {
					this._target = _target;
					this._expr = _expr;
				}

				/// <summary>
				/// CompilationMapping(Field, 0, 0) marks this as field 0 of case tag 0 for F#
				/// reflection; these tag numbers match the ones used in the switches above.
				/// </summary>
				[DebuggerNonUserCode]
				[CompilationMapping(SourceConstructFlags.Field, 0, 0)]
				internal string target {
					[DebuggerNonUserCode]
					get {
						return _target;
					}
				}

				[DebuggerNonUserCode]
				[CompilationMapping(SourceConstructFlags.Field, 0, 1)]
				internal VStExpr expr {
					[DebuggerNonUserCode]
					get {
						return _expr;
					}
				}
			}

			[DebuggerDisplay("{__DebugDisplay(),nq}")]
			[DebuggerTypeProxy(typeof(IfDebugView))]
			[SpecialName]
			[Serializable]
			internal class IfStatement : StructuredTextStatement {
				/// <summary>
				/// Condition and body pairs in order; an empty list compares before any non-empty
				/// one.
				/// </summary>
				[DebuggerBrowsable(DebuggerBrowsableState.Never)]
				internal readonly FSharpList<Tuple<VStExpr, FSharpList<StructuredTextStatement>>> _branches;

				/// <summary>
				/// Statements for the final else; compared only after the branch lists tie.
				/// </summary>
				[DebuggerBrowsable(DebuggerBrowsableState.Never)]
				internal readonly FSharpList<StructuredTextStatement> _elseBody;

				[DebuggerNonUserCode]
				[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(StructuredTextStatement))]
				internal IfStatement(FSharpList<Tuple<VStExpr, FSharpList<StructuredTextStatement>>> _branches, FSharpList<StructuredTextStatement> _elseBody) {
					this._branches = _branches;
					this._elseBody = _elseBody;
				}

				/// <summary>
				/// Mapping (1, 0) marks tag 1, field 0, which matches IfStatement's tag in the
				/// switches.
				/// </summary>
				[DebuggerNonUserCode]
				[CompilationMapping(SourceConstructFlags.Field, 1, 0)]
				internal FSharpList<Tuple<VStExpr, FSharpList<StructuredTextStatement>>> branches {
					[DebuggerNonUserCode]
					get {
						return _branches;
					}
				}

				[DebuggerNonUserCode]
				[CompilationMapping(SourceConstructFlags.Field, 1, 1)]
				internal FSharpList<StructuredTextStatement> elseBody {
					[DebuggerNonUserCode]
					get {
						return _elseBody;
					}
				}
			}

			[DebuggerDisplay("{__DebugDisplay(),nq}")]
			[DebuggerTypeProxy(typeof(FbCallProxy))]
			[SpecialName]
			[Serializable]
			internal partial class SFbCall : StructuredTextStatement {
				/// <summary>
				/// Instance name; it is the first ordering key for calls and the last field folded
				/// into the hash.
				/// </summary>
				[DebuggerBrowsable(DebuggerBrowsableState.Never)]
				internal readonly string _instName;

				/// <summary>
				/// Named inputs as name and expression pairs; their order matters for both equality
				/// and comparison.
				/// </summary>
				[DebuggerBrowsable(DebuggerBrowsableState.Never)]
				internal readonly FSharpList<Tuple<string, VStExpr>> _inArgs;

				/// <summary>
				/// Output bindings as pairs of strings, compared last and hashed first.
				/// </summary>
				[DebuggerBrowsable(DebuggerBrowsableState.Never)]
				internal readonly FSharpList<Tuple<string, string>> _outArgs;

				[DebuggerNonUserCode]
				[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(StructuredTextStatement))]
				internal SFbCall(string _instName, FSharpList<Tuple<string, VStExpr>> _inArgs, FSharpList<Tuple<string, string>> _outArgs) {
					this._instName = _instName;
					this._inArgs = _inArgs;
					this._outArgs = _outArgs;
				}

				/// <summary>
				/// Mappings (2, 0) and (2, 1) mark fields 0 and 1 of tag 2.
				/// </summary>
				[DebuggerNonUserCode]
				[CompilationMapping(SourceConstructFlags.Field, 2, 0)]
				internal string instName {
					[DebuggerNonUserCode]
					get {
						return _instName;
					}
				}

				[DebuggerNonUserCode]
				[CompilationMapping(SourceConstructFlags.Field, 2, 1)]
				internal FSharpList<Tuple<string, VStExpr>> inArgs {
					[DebuggerNonUserCode]
					get {
						return _inArgs;
					}
				}
			}
		}
	}
}
