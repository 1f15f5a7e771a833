/*
 * Defines the value semantics of the structured-text analysis types: a type tag with its keyword
 * name, a variable declaration record, an expression paired with its type and an optional integer,
 * and a two-case statement type. Equality, hashing and ordering are structural: each record
 * compares its fields in declaration order and stops at the first difference. The type tag alone
 * decides equality, hash and order for StType, and the records delegate to that when they compare
 * their type field. Statements are ordered first by case tag, and ArtifactScanSt.CompareStatements
 * is called only when both sides are the same case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;

namespace Melronor.ArtifactScan
{
    /// <summary>
    /// ST language AST analysis (shared types and utilities).
    /// </summary>
    public static partial class ArtifactScanSt
    {
        internal sealed partial class StType : IEquatable<StType>, IStructuralEquatable, IComparable<StType>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Orders purely by Tag, so two StType instances with the same tag compare as 0
            /// whatever else they hold. The result is always -1, 0 or 1; for example, tag 1 (INT)
            /// against tag 3 (REAL) gives -1.
            /// </summary>
            public int CompareTo(StType obj) {
              return this == null? obj == null? 0: -1
                : (object)obj == null? 1
                : this.Tag < obj.Tag? -1
                : this.Tag > obj.Tag? 1
                : 0;
            }

            /// <summary>
            /// The cast means a non-null argument that is not an StType throws InvalidCastException
            /// instead of returning an ordering.
            /// </summary>
            public int CompareTo(object obj) { return CompareTo((StType)obj); }

            /// <summary>
            /// The supplied comparer is ignored; tags are compared with the default int comparer,
            /// which gives the same ordering as the typed overload above.
            /// </summary>
            public int CompareTo(object obj, IComparer comp) {
              return this == null? (obj == null? 0: -1)
                : (object)obj == null? 1
                : Comparer<int>.Default.Compare(this.Tag, ((StType)obj).Tag);
            }

            /// <summary>
            /// The hash is the tag itself, for example 4 for LREAL, which keeps it consistent with
            /// equality by tag; the comparer argument is not used.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) { return this == null? 0: this.Tag; }

            public sealed override int GetHashCode() { return GetHashCode(LanguagePrimitives.GenericEqualityComparer); }

            /// <summary>
            /// Tag equality is the whole test; the comparer is accepted for the structural-equality
            /// interface but plays no part.
            /// </summary>
            internal bool Equals(StType obj, IEqualityComparer comp) {
              return this == null? obj == null
                : !((object)obj == null) && this.Tag == obj.Tag;
            }

            /// <summary>
            /// Any argument that is not an StType, including null, compares unequal rather than
            /// throwing.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) {
              StType tmp;
              if ((tmp = obj as StType) != null) return Equals(tmp, comp);
              return false;
            }

            /// <summary>
            /// Maps the tag to its structured-text keyword: 0 BOOL, 1 INT, 2 DINT, 3 REAL, 4 LREAL,
            /// 5 STRING.
            /// </summary>
            internal string Name
            {
                get
                {
                    switch (Tag) {
                        case 0: {
                            return "BOOL";
                          }
                        case 1: {
                            return "INT";
                          }
                        case 2: {
                            return "DINT";
                          }
                        case 3: {
                            return "REAL";
                          }
                        case 4: {
                            return "LREAL";
                          }
                        case 5: {
                            return "STRING";
                          }
                        // Any tag outside 0..5 also yields "BOOL", so an unexpected tag still
                        // produces a valid keyword instead of failing.
                        default: {
                            return "BOOL";
                          }
                      }
                }
            }

            /// <summary>
            /// Same tag-only rule as the comparer overload, so the two Equals paths always agree.
            /// </summary>
            public bool Equals(StType obj) {
              return this == null? obj == null
                : !((object)obj == null) && this.Tag == obj.Tag;
            }

            /// <summary>
            /// Routes through the typed Equals; a null or foreign-typed object is simply unequal.
            /// </summary>
            public sealed override bool Equals(object obj) {
              StType tmp;
              if ((tmp = obj as StType) != null) return Equals(tmp);
              return false;
            }
        }

        /// <summary>
        /// Immutable variable declaration: name, data type, direction, initial value and constant
        /// flag. Ordering, equality and hashing all walk these five fields.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
        internal sealed class StVarDecl : IEquatable<StVarDecl>, IStructuralEquatable, IComparable<StVarDecl>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// The backing fields are internal, so code in the same assembly can read them
            /// directly; the properties below expose them read-only.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string declaredName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal StType dataType;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string direction;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal ScalarValue initialData;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool constantFlag;

            /// <summary>
            /// The Field index 0..4 on these properties records the field order, and CompareTo and
            /// Equals follow that order: name, type, direction, initial value, constant flag.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0)]
            internal string Name
            {
                [DebuggerNonUserCode]
                get { return this.declaredName; }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            internal ArtifactScanSt.StType Type
            {
                [DebuggerNonUserCode]
                get { return this.dataType; }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            internal string Direction
            {
                [DebuggerNonUserCode]
                get { return this.direction; }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            internal ScalarValue InitialValue
            {
                [DebuggerNonUserCode]
                get { return this.initialData; }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4)]
            internal bool IsConstant
            {
                [DebuggerNonUserCode]
                get { return this.constantFlag; }
            }

            /// <summary>
            /// Stores the arguments without checks. Strings may be null, but comparison, equality
            /// and hashing dereference dataType and initialData, so those two must be non-null for
            /// those operations to work.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(StVarDecl))]
            internal StVarDecl(string name, ArtifactScanSt.StType type, string direction, ScalarValue initialValue, bool isConstant)
            {
                this.declaredName = name;
                this.dataType = type;
                this.direction = direction;
                this.initialData = initialValue;
                this.constantFlag = isConstant;
            }

            /// <summary>
            /// Renders the record through F# "%+A" structured formatting, which prints the field
            /// names alongside their values.
            /// </summary>
            public override string ToString() { return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<StVarDecl, string>>(new PrintfFormat<FSharpFunc<StVarDecl, string>, Unit, string, string, StVarDecl>("%+A")).Invoke(this); }

            /// <summary>
            /// Lexicographic order over the five fields, returning the first non-zero field result
            /// as it stands. Callers should therefore test only its sign, because the string steps
            /// can return magnitudes other than 1.
            /// </summary>
            public int CompareTo(StVarDecl obj) {
              if (this == null) {
                return ((object)obj == null? 0: -1);
              } else if ((object)obj != null) {
                int num;
                IComparer comp;
                comp = LanguagePrimitives.GenericComparer;
                // Ordinal comparison is case-sensitive and culture-independent, so "Speed" sorts
                // before "speed" because 'S' has a lower code than 's'. A null name sorts before
                // any non-null name.
                num = string.CompareOrdinal(this.declaredName, obj.declaredName);
                if (num < 0) {
                  return num;
                } else if (num > 0) {
                  return num;
                } else {
                  comp = LanguagePrimitives.GenericComparer;
                  int num2;
                  // The type tie-break uses StType's tag order, so an INT declaration sorts before
                  // a REAL declaration with the same name.
                  num2 = this.dataType.CompareTo(obj.dataType, comp);
                  if (num2 < 0) {
                    return num2;
                  } else if (num2 > 0) {
                    return num2;
                  } else {
                    comp = LanguagePrimitives.GenericComparer;
                    int num3;
                    num3 = string.CompareOrdinal(this.direction, obj.direction);
                    if (num3 < 0) {
                      return num3;
                    } else if (num3 > 0) {
                      return num3;
                    } else {
                      comp = LanguagePrimitives.GenericComparer;
                      int num4;
                      // The initial-value tie-break is delegated to ScalarValue's own structural
                      // comparison, using the generic comparer assigned just above.
                      num4 = this.initialData.CompareTo(obj.initialData, comp);
                      if (num4 < 0) {
                        return num4;
                      } else if (num4 > 0) {
                        return num4;
                      } else {
                        comp = LanguagePrimitives.GenericComparer;
                        int num5;
                        // The last tie-break is bool ordering, so a non-constant declaration sorts
                        // before an otherwise identical constant one.
                        num5 = (this.constantFlag.CompareTo(obj.constantFlag));
                        if (num5 < 0) {
                          return num5;
                        } else if (num5 > 0) {
                          return num5;
                        } else {
                          return 0;
                        };
                      };
                    };
                  };
                };
              } else {
                // Any non-null declaration sorts after a null argument.
                return 1;
              };
            }

            /// <summary>
            /// A non-StVarDecl argument makes the cast throw InvalidCastException.
            /// </summary>
            public int CompareTo(object obj) { return CompareTo((StVarDecl)obj); }

            /// <summary>
            /// Same field order as the typed CompareTo, except that the caller's comparer is passed
            /// on to the type and initial-value comparisons instead of the generic comparer. The
            /// cast happens before the null test, which is harmless because casting null succeeds.
            /// </summary>
            public int CompareTo(object obj, IComparer comp) {
              StVarDecl tmp = (StVarDecl)obj;
              if (this == null) {
                return ((object)obj == null? 0: -1);
              } else if ((object)obj != null) {
                int num;
                num = string.CompareOrdinal(this.declaredName, tmp.declaredName);
                if (num < 0) {
                  return num;
                } else if (num > 0) {
                  return num;
                } else {
                  int num2;
                  num2 = this.dataType.CompareTo(tmp.dataType, comp);
                  if (num2 < 0) {
                    return num2;
                  } else if (num2 > 0) {
                    return num2;
                  } else {
                    int num3;
                    num3 = string.CompareOrdinal(this.direction, tmp.direction);
                    if (num3 < 0) {
                      return num3;
                    } else if (num3 > 0) {
                      return num3;
                    } else {
                      int num4;
                      num4 = this.initialData.CompareTo(tmp.initialData, comp);
                      if (num4 < 0) {
                        return num4;
                      } else if (num4 > 0) {
                        return num4;
                      } else {
                        int num5;
                        num5 = (this.constantFlag.CompareTo(tmp.constantFlag));
                        if (num5 < 0) {
                          return num5;
                        } else if (num5 > 0) {
                          return num5;
                        } else {
                          return 0;
                        };
                      };
                    };
                  };
                };
              } else {
                return 1;
              };
            }

            /// <summary>
            /// Folds the field hashes in reverse field order. Each step adds the field hash and
            /// shifted copies of the running value to a fixed constant, and int arithmetic wraps on
            /// overflow.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) {
              int num;
              if (this == null) {
                return 0;
              } else {
                num = 0;
                // First step with num at 0: both shifts give 0, so a constant declaration
                // contributes -1640531527 + 1 = -1640531526 and a non-constant one contributes
                // -1640531527.
                num = -1640531527 + ((this.constantFlag ? 1 : 0) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (this.initialData.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + ((this.direction == null ? 0 : this.direction.GetHashCode()) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (this.dataType.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                // The string fields use string.GetHashCode and not the comparer. This matches the
                // ordinal string.Equals in Equals, so equal declarations always hash equally.
                num = -1640531527 + ((this.declaredName == null ? 0 : this.declaredName.GetHashCode()) + ((num << 6) + (num >> 2)));
                return num;
              };
            }

            /// <summary>
            /// The parameterless overrides use F#'s generic equality comparer, so GetHashCode() and
            /// GetHashCode(comp) agree for the default case.
            /// </summary>
            public sealed override int GetHashCode() { return GetHashCode(LanguagePrimitives.GenericEqualityComparer); }

            /// <summary>
            /// Short-circuits at the first mismatching field, in the same order as CompareTo. Names
            /// and directions are compared ordinally and case-sensitively, and the comparer reaches
            /// only the type and initial-value checks.
            /// </summary>
            internal bool Equals(StVarDecl obj, IEqualityComparer comp) {
              if (this == null) {
                return ((object)obj == null);
              } else if ((object)obj != null) {
                if (string.Equals(this.declaredName, obj.declaredName)) {
                  if (this.dataType.Equals(obj.dataType, comp)) {
                    if (string.Equals(this.direction, obj.direction)) {
                      if (this.initialData.Equals(obj.initialData, comp)) {
                        return (this.constantFlag == obj.constantFlag);
                      } else {
                        return false;
                      };
                    } else {
                      return false;
                    };
                  } else {
                    return false;
                  };
                } else {
                  return false;
                };
              } else {
                return false;
              };
            }

            /// <summary>
            /// A null or non-StVarDecl argument gives false.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) {
              StVarDecl tmp;
              if ((tmp = obj as StVarDecl) != null) return Equals(tmp, comp);
              return false;
            }

            /// <summary>
            /// Same field-by-field test without a comparer; the type and initial value use their
            /// own typed Equals.
            /// </summary>
            public bool Equals(StVarDecl obj) {
              if (this == null) {
                return ((object)obj == null);
              } else if ((object)obj != null) {
                if (string.Equals(this.declaredName, obj.declaredName)) {
                  if (this.dataType.Equals(obj.dataType)) {
                    if (string.Equals(this.direction, obj.direction)) {
                      if (this.initialData.Equals(obj.initialData)) {
                        return (this.constantFlag == obj.constantFlag);
                      } else {
                        return false;
                      };
                    } else {
                      return false;
                    };
                  } else {
                    return false;
                  };
                } else {
                  return false;
                };
              } else {
                return false;
              };
            }

            /// <summary>
            /// Entry point for object-typed equality; it forwards only when the argument is a
            /// StVarDecl.
            /// </summary>
            public sealed override bool Equals(object obj) {
              StVarDecl tmp;
              if ((tmp = obj as StVarDecl) != null) return Equals(tmp);
              return false;
            }
        }

        /// <summary>
        /// Immutable pairing of a scalar expression with its StType, plus an optional 64-bit
        /// integer. All three fields take part in equality, hashing and ordering.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
        internal sealed class TypedExpr : IEquatable<TypedExpr>, IStructuralEquatable, IComparable<TypedExpr>, IComparable, IStructuralComparable
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal ScalarExpression scalarExpr;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal StType elementType;

            /// <summary>
            /// F# option: None is represented as null, and Some carries a long.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpOption<long> flexibleValue;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            internal ScalarExpression Expr
            {
                [DebuggerNonUserCode]
                get { return this.scalarExpr; }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            internal ArtifactScanSt.StType Type
            {
                [DebuggerNonUserCode]
                get { return this.elementType; }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            internal FSharpOption<long> FlexibleInt
            {
                [DebuggerNonUserCode]
                get { return this.flexibleValue; }
            }

            /// <summary>
            /// Stores the three values unchecked. Expr and Type are dereferenced by compare, hash
            /// and equality, so they must be non-null; flexibleInt may be None.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TypedExpr))]
            internal TypedExpr(ScalarExpression expr, ArtifactScanSt.StType type, FSharpOption<long> flexibleInt)
            {
                this.scalarExpr = expr;
                this.elementType = type;
                this.flexibleValue = flexibleInt;
            }

            /// <summary>
            /// Uses the same "%+A" structured rendering as StVarDecl.
            /// </summary>
            public override string ToString() { return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TypedExpr, string>>(new PrintfFormat<FSharpFunc<TypedExpr, string>, Unit, string, string, TypedExpr>("%+A")).Invoke(this); }

            /// <summary>
            /// Orders by expression first (ScalarExpression's structural comparison), then by type
            /// tag, then by the optional integer.
            /// </summary>
            public int CompareTo(TypedExpr obj) {
              if (this == null) {
                return ((object)obj == null? 0: -1);
              } else if ((object)obj != null) {
                int num;
                IComparer comp;
                comp = LanguagePrimitives.GenericComparer;
                num = this.scalarExpr.CompareTo(obj.scalarExpr, comp);
                if (num < 0) {
                  return num;
                } else if (num > 0) {
                  return num;
                } else {
                  comp = LanguagePrimitives.GenericComparer;
                  int num2;
                  num2 = this.elementType.CompareTo(obj.elementType, comp);
                  if (num2 < 0) {
                    return num2;
                  } else if (num2 > 0) {
                    return num2;
                  } else {
                    // F# generic comparison puts None before any Some and compares Some values
                    // numerically, so Some 3 sorts before Some 10.
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<long>>(LanguagePrimitives.GenericComparer, this.flexibleValue, obj.flexibleValue);
                  };
                };
              } else {
                return 1;
              };
            }

            public int CompareTo(object obj) { return CompareTo((TypedExpr)obj); }

            /// <summary>
            /// Comparer-aware variant; the caller's comparer reaches all three field comparisons,
            /// including the option.
            /// </summary>
            public int CompareTo(object obj, IComparer comp) {
              TypedExpr tmp = (TypedExpr)obj;
              if (this == null) {
                return ((object)obj == null? 0: -1);
              } else if ((object)obj != null) {
                int num;
                num = this.scalarExpr.CompareTo(tmp.scalarExpr, comp);
                if (num < 0) {
                  return num;
                } else if (num > 0) {
                  return num;
                } else {
                  int num2;
                  num2 = this.elementType.CompareTo(tmp.elementType, comp);
                  if (num2 < 0) {
                    return num2;
                  } else if (num2 > 0) {
                    return num2;
                  } else {
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<long>>(comp, this.flexibleValue, tmp.flexibleValue);
                  };
                };
              } else {
                return 1;
              };
            }

            /// <summary>
            /// Same hash-folding scheme as StVarDecl, starting from the option, then the type, then
            /// the expression. None hashes as 0 under F# generic hashing.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) {
              int num;
              if (this == null) {
                return 0;
              } else {
                num = 0;
                num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<long>>(comp, this.flexibleValue) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (this.elementType.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (this.scalarExpr.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                return num;
              };
            }

            public sealed override int GetHashCode() { return GetHashCode(LanguagePrimitives.GenericEqualityComparer); }

            /// <summary>
            /// Field-by-field equality in declaration order, returning false at the first mismatch.
            /// </summary>
            internal bool Equals(TypedExpr obj, IEqualityComparer comp) {
              if (this == null) {
                return ((object)obj == null);
              } else if ((object)obj != null) {
                if (this.scalarExpr.Equals(obj.scalarExpr, comp)) {
                  if (this.elementType.Equals(obj.elementType, comp)) {
                    return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<long>>(comp, this.flexibleValue, obj.flexibleValue);
                  } else {
                    return false;
                  };
                } else {
                  return false;
                };
              } else {
                return false;
              };
            }

            public bool Equals(object obj, IEqualityComparer comp) {
              TypedExpr tmp;
              if ((tmp = obj as TypedExpr) != null) return Equals(tmp, comp);
              return false;
            }

            public bool Equals(TypedExpr obj) {
              if (this == null) {
                return ((object)obj == null);
              } else if ((object)obj != null) {
                if (this.scalarExpr.Equals(obj.scalarExpr)) {
                  if (this.elementType.Equals(obj.elementType)) {
                    // The comparer-less path uses F# equivalence-relation equality for the option,
                    // so None equals only None and Some values match when their longs are equal.
                    return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<long>>(this.flexibleValue, obj.flexibleValue);
                  } else {
                    return false;
                  };
                } else {
                  return false;
                };
              } else {
                return false;
              };
            }

            /// <summary>
            /// Object-typed equality; only TypedExpr arguments can be equal.
            /// </summary>
            public sealed override bool Equals(object obj) {
              TypedExpr tmp;
              if ((tmp = obj as TypedExpr) != null) return Equals(tmp);
              return false;
            }
        }

        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
        internal abstract partial class Statement : IEquatable<Statement>, IStructuralEquatable, IComparable<Statement>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Constructor for the union cases; new statements are built through the NewStAssign
            /// and NewStBranch factories.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Statement))]
            [DebuggerNonUserCode]
            internal Statement() { }

            /// <summary>
            /// Builds the assignment case from a target name, the assigned scalar expression and a
            /// line number.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            [DebuggerNonUserCode]
            internal static ArtifactScanSt.Statement NewStAssign(string _target, ScalarExpression _value, int _line) { return new Statement.StAssign(_target, _value, _line); }

            /// <summary>
            /// True only for the assignment case.
            /// </summary>
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsStAssign
            {
                [DebuggerNonUserCode]
                get { return this is Statement.StAssign; }
            }

            /// <summary>
            /// Builds the branch case from an ordered list of (condition, body) clauses, an else
            /// body and a line number. Bodies are lists of Statement, so branches nest.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            [DebuggerNonUserCode]
            internal static ArtifactScanSt.Statement NewStBranch(FSharpList<Tuple<ScalarExpression, FSharpList<ArtifactScanSt.Statement>>> _clauses, FSharpList<ArtifactScanSt.Statement> _elseBody, int _line) { return new Statement.StBranch(_clauses, _elseBody, _line); }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsStBranch
            {
                [DebuggerNonUserCode]
                get { return this is Statement.StBranch; }
            }

            /// <summary>
            /// Tag 1 for StBranch and 0 for every other case, matching the case indexes on the two
            /// factories.
            /// </summary>
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int Tag
            {
                [DebuggerNonUserCode]
                get
                {
                    int num;
                    if (this is Statement.StBranch) {
                      num = 1;
                    } else {
                      num = 0;
                    };
                    return num;
                }
            }

            /// <summary>
            /// Backs the DebuggerDisplay attribute; the debugger shows this structured rendering
            /// without quotes.
            /// </summary>
            [SpecialName]
            [DebuggerNonUserCode]
            internal object __DebugDisplay() { return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ArtifactScanSt.Statement, string>>(new PrintfFormat<FSharpFunc<ArtifactScanSt.Statement, string>, Unit, string, string, string>("%+0.8A")).Invoke(this); }

            /// <summary>
            /// Full structured rendering of the statement, including nested clause bodies.
            /// </summary>
            public override string ToString() { return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ArtifactScanSt.Statement, string>>(new PrintfFormat<FSharpFunc<ArtifactScanSt.Statement, string>, Unit, string, string, ArtifactScanSt.Statement>("%+A")).Invoke(this); }

            /// <summary>
            /// Orders first by case tag and calls ArtifactScanSt.CompareStatements only when both
            /// statements are the same case, passing a null comparer.
            /// </summary>
            public int CompareTo(Statement obj) {
              if (this != null) {
                if ((object)obj != null) {
                  Statement tmp;
                  Statement tmp3;
                  tmp = this;
                  int num;
                  if (!(tmp is Statement.StBranch)) {
                    num = 0;
                  } else {
                    num = 1;
                  };
                  tmp3 = obj;
                  int num2;
                  if (!(tmp3 is Statement.StBranch)) {
                    num2 = 0;
                  } else {
                    num2 = 1;
                  };
                  if (num == num2) {
                    return ArtifactScanSt.CompareStatements(this, obj, null);
                  } else {
                    // Tags differ here, so the result is their difference: an assignment against a
                    // branch gives 0 - 1 = -1, and the reverse gives 1.
                    return num - num2;
                  };
                } else {
                  return 1;
                };
              } else {
                // A null receiver sorts before any non-null statement and equals null.
                return ((object)obj != null? -1: 0);
              };
            }
        }
    }
}
