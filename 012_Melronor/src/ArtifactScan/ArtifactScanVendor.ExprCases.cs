/*
 * Defines the five cases of the VStExpr expression union (constant, variable, member access, unary
 * and binary) with their ordering, hashing and object equality, plus the StructuredTextStatement
 * union whose SAssign, if-chain and SFbCall cases hold VStExpr values. Each case constructor
 * passes a fixed tag from 0 to 4 to the base, and both CompareTo and GetHashCode branch on that
 * tag before they look at any fields. Ordering sorts by tag first and passes same-tag pairs to
 * ArtifactScanVendor.CompareExpr, while hashing folds each field into a running integer. Debugger
 * proxy classes mirror each case's fields so the debugger shows them by name.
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

namespace Melronor.ArtifactScan {
  public static partial class ArtifactScanVendor {
    internal abstract partial class VStExpr : IEquatable<VStExpr>, IStructuralEquatable, IComparable<VStExpr>, IComparable, IStructuralComparable {
      /// <summary>
      /// Orders expressions by case tag first, so every EConst sorts before every EVar, and so on
      /// up to EBinary. Fields are compared only when the tags match. Example: an EVar (tag 1)
      /// against an EBinary (tag 4) returns 1 - 4 = -3, so callers should rely only on the sign. A
      /// null argument sorts below any expression and gives 1.
      /// </summary>
      public int CompareTo(VStExpr obj) {
        if ((object)this != null) {
          if ((object)obj != null) {
            int c1_tag = this._tag;
            int c2_tag = obj._tag;
            // Matching tags mean both objects are the same case class, so CompareExpr receives two
            // instances of one case, with null as its third argument.
            if (c1_tag == c2_tag) return ArtifactScanVendor.CompareExpr(this, obj, null);
            // With the tags 0 to 4 that the case constructors pass, the difference lies between -4
            // and 4 and cannot overflow.
            return c1_tag - c2_tag;
          }
          return 1;
        }
        if ((object)obj != null) {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// Non-generic IComparable entry point. A non-VStExpr argument makes the cast throw
      /// InvalidCastException, while null passes through and compares as 1.
      /// </summary>
      public int CompareTo(object obj) {
        return this.CompareTo((VStExpr) obj);
      }

      /// <summary>
      /// Builds a structural hash that starts from the case tag and folds in each field in a fixed
      /// order with the step h = C + (field + ((h &lt;&lt; 6) + (h &gt;&gt; 2))), where C is the
      /// constant repeated on every step. Arithmetic is unchecked, so overflow wraps. Child
      /// expressions are hashed recursively with the same comparer, and string fields use their own
      /// GetHashCode, with null counting as 0. Example for an EVar whose name is null: h starts at
      /// 1, and the step gives -1640531527 + (0 + 64 + 0) = -1640531463.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) {
        if ((object)this == null) {
          return 0;
        } else {
          int tag1 = 0;
          switch (this.Tag) {
            // Tag 0 and any tag not listed below take the EConst path. Because h is 0 here, the
            // mixing term is zero and the result is the constant plus the value's hash.
            case 0:
            default: {
              ArtifactScanVendor.VStExpr.EConst _unionCase = (ArtifactScanVendor.VStExpr.EConst) this;
              tag1 = 0;
              tag1 = -1640531527 + (_unionCase.Value.GetHashCode(comp) + ((tag1 << 6) + (tag1 >> 2)));
              return tag1;
            }
            case 1: {
              ArtifactScanVendor.VStExpr.EVar _unionCase = (ArtifactScanVendor.VStExpr.EVar) this;
              tag1 = 1;
              int num1 = -1640531527;
              // String hash codes in modern .NET are randomized per process, so these hashes are
              // only meaningful within one run.
              string item = _unionCase.Name2;
              int num2;
              if (item == null) {
                num2 = 0;
              } else {
                num2 = item.GetHashCode();
              }

              tag1 = num1 + (num2 + ((tag1 << 6) + (tag1 >> 2)));
              return tag1;
            }
            case 2: {
              ArtifactScanVendor.VStExpr.EMember _unionCase = (ArtifactScanVendor.VStExpr.EMember) this;
              // The member name is folded in before the base name. Since each step shifts the
              // running value, swapping the two strings generally changes the hash.
              tag1 = 2;
              int num3 = -1640531527;
              string memberName = _unionCase._memberName;
              int num4;
              if (memberName == null) {
                num4 = 0;
              } else {
                num4 = memberName.GetHashCode();
              }

              tag1 = num3 + (num4 + ((tag1 << 6) + (tag1 >> 2)));
              string baseName = _unionCase._baseName;
              int num5;
              if (baseName == null) {
                num5 = 0;
              } else {
                num5 = baseName.GetHashCode();
              }

              tag1 = -1640531527 + (num5 + ((tag1 << 6) + (tag1 >> 2)));
              return tag1;
            }
            case 3: {
              ArtifactScanVendor.VStExpr.EUnary _unionCase = (ArtifactScanVendor.VStExpr.EUnary) this;
              tag1 = 3;
              // The inner expression is hashed before the operator string, so a deeply nested
              // expression recurses once per level.
              tag1 = -1640531527 + (_unionCase._inner.GetHashCode(comp) + ((tag1 << 6) + (tag1 >> 2)));
              string _op = _unionCase.Op;
              int num6;
              if (_op == null) {
                num6 = 0;
              } else {
                num6 = _op.GetHashCode();
              }

              tag1 = -1640531527 + (num6 + ((tag1 << 6) + (tag1 >> 2)));
              return tag1;
            }
            case 4: {
              ArtifactScanVendor.VStExpr.EBinary _unionCase = (ArtifactScanVendor.VStExpr.EBinary) this;
              tag1 = 4;
              // The right operand is folded in before the left, so a op b and b op a generally
              // hash differently even though both children go through the same comparer.
              tag1 = -1640531527 + (_unionCase.Right2.GetHashCode(comp) + ((tag1 << 6) + (tag1 >> 2)));
              tag1 = -1640531527 + (_unionCase.Left2.GetHashCode(comp) + ((tag1 << 6) + (tag1 >> 2)));
              string _op = _unionCase.Op;
              int num7;
              if (_op == null) {
                num7 = 0;
              } else {
                num7 = _op.GetHashCode();
              }

              tag1 = -1640531527 + (num7 + ((tag1 << 6) + (tag1 >> 2)));
              return tag1;
            }
          }
        }
      }

      /// <summary>
      /// Passes FSharp.Core's generic equality comparer into the structural overload, so default
      /// hashing and the recursion into child expressions share one comparer. The method is sealed,
      /// so no case class can override it.
      /// </summary>
      public sealed override int GetHashCode() {
        IEqualityComparer comp = LanguagePrimitives.GenericEqualityComparer;
        return this.GetHashCode(comp);
      }

      /// <summary>
      /// Returns false for null or for any object that is not a VStExpr, and otherwise defers to
      /// the typed overload with the same comparer.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp) {
        VStExpr self = this;
        VStExpr other = obj as VStExpr;
        if (other != null) {
          return self.Equals(other, comp);
        }
        return false;
      }

      /// <summary>
      /// Mirrors the comparer overload but calls the typed Equals without a comparer. It is sealed
      /// like GetHashCode, so the pair stays consistent across all cases.
      /// </summary>
      public sealed override bool Equals(object obj) {
        VStExpr other = obj as VStExpr;
        if (other != null) {
          return this.Equals(other);
        }
        return false;
      }

      /// <summary>
      /// Case 0 is a constant expression wrapping one ScalarValue. The debugger shows it through
      /// ConstantExprProxy, and the raw field is hidden from the debugger view.
      /// </summary>
      [Serializable()]
      [SpecialName()]
      [DebuggerTypeProxy(typeof(ConstantExprProxy))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class EConst : VStExpr {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly ScalarValue Value;

        /// <summary>
        /// DynamicDependency marks VStExpr's fields and properties as used so the trimmer keeps
        /// them. base(0) stores tag 0, which CompareTo and GetHashCode branch on.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VStExpr))]
        [DebuggerNonUserCode()]
        internal EConst(ScalarValue item) : base(0) {
          this.Value = item;
        }

        /// <summary>
        /// CompilationMapping records case 0, field 0, which is how FSharp.Core reflection locates
        /// this value as the case's first field.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode()]
        internal ScalarValue Item {
          [DebuggerNonUserCode()]
          get {
            return this.Value;
          }
        }
      }

      /// <summary>
      /// Case 1 is a variable referenced by name. The name may be null, which hashing treats as 0.
      /// </summary>
      [Serializable()]
      [SpecialName()]
      [DebuggerTypeProxy(typeof(VariableExprProxy))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class EVar : VStExpr {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string Name2;

        /// <summary>
        /// Tag 1 is passed to the base, and the name is stored as given, without any checks.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VStExpr))]
        [DebuggerNonUserCode()]
        internal EVar(string item) : base(1) {
          this.Name2 = item;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode()]
        internal string Item {
          [DebuggerNonUserCode()]
          get {
            return this.Name2;
          }
        }
      }

      /// <summary>
      /// Case 2 is a member access holding a base name and a member name, both strings. The mapping
      /// field indexes 0 and 1 below follow constructor order, not hashing order.
      /// </summary>
      [Serializable()]
      [SpecialName()]
      [DebuggerTypeProxy(typeof(MemberExprProxy))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class EMember : VStExpr {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _baseName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _memberName;

        /// <summary>
        /// Tag 2 is passed to the base. Both names are stored as given, and either may be null,
        /// which hashing treats as 0.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VStExpr))]
        [DebuggerNonUserCode()]
        internal EMember(string _baseName, string _memberName) : base(2) {
          this._baseName = _baseName;
          this._memberName = _memberName;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        [DebuggerNonUserCode()]
        internal string baseName {
          [DebuggerNonUserCode()]
          get {
            return this._baseName;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
        [DebuggerNonUserCode()]
        internal string memberName {
          [DebuggerNonUserCode()]
          get {
            return this._memberName;
          }
        }
      }

      /// <summary>
      /// Case 3 is an operator string applied to one inner expression, with tag 3 passed to the
      /// base.
      /// </summary>
      [Serializable()]
      [SpecialName()]
      [DebuggerTypeProxy(typeof(UnaryExprProxy))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class EUnary : VStExpr {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string Op;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly VStExpr _inner;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VStExpr))]
        [DebuggerNonUserCode()]
        internal EUnary(string _op, VStExpr _inner) : base(3) {
          this.Op = _op;
          this._inner = _inner;
        }

        [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
        [DebuggerNonUserCode()]
        internal string Operator {
          [DebuggerNonUserCode()]
          get {
            return this.Op;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
        [DebuggerNonUserCode()]
        internal VStExpr inner {
          [DebuggerNonUserCode()]
          get {
            return this._inner;
          }
        }
      }

      /// <summary>
      /// Case 4 is an operator with left and right operands. The mapping field indexes run operator
      /// 0, left 1, right 2, matching the constructor rather than the right-first hashing order.
      /// </summary>
      [Serializable()]
      [SpecialName()]
      [DebuggerTypeProxy(typeof(BinaryExprProxy))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class EBinary : VStExpr {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string Op;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly VStExpr Left2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly VStExpr Right2;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VStExpr))]
        [DebuggerNonUserCode()]
        internal EBinary(string _op, VStExpr _lhs, VStExpr _rhs) : base(4) {
          this.Op = _op;
          this.Left2 = _lhs;
          this.Right2 = _rhs;
        }

        [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
        [DebuggerNonUserCode()]
        internal string Operator {
          [DebuggerNonUserCode()]
          get {
            return this.Op;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4, 1)]
        [DebuggerNonUserCode()]
        internal VStExpr Left {
          [DebuggerNonUserCode()]
          get {
            return this.Left2;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4, 2)]
        [DebuggerNonUserCode()]
        internal VStExpr Right {
          [DebuggerNonUserCode()]
          get {
            return this.Right2;
          }
        }
      }

      /// <summary>
      /// Debugger view for EConst. The debugger shows this object in place of the case, exposing
      /// the wrapped value as Item while the raw field stays hidden.
      /// </summary>
      [SpecialName()]
      internal class ConstantExprProxy {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal VStExpr.EConst _obj;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VStExpr))]
        [DebuggerNonUserCode()]
        public ConstantExprProxy(VStExpr.EConst obj) {
          this._obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode()]
        public ScalarValue Item { [DebuggerNonUserCode()]get {
            return this._obj.Value;
          }
        }
      }

      /// <summary>
      /// Debugger view for EVar, exposing the stored name as Item.
      /// </summary>
      [SpecialName()]
      internal class VariableExprProxy {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal VStExpr.EVar _obj;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VStExpr))]
        [DebuggerNonUserCode()]
        public VariableExprProxy(VStExpr.EVar obj) {
          this._obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode()]
        public string Item { [DebuggerNonUserCode()]get {
            return this._obj.Name2;
          }
        }
      }

      /// <summary>
      /// Debugger view for EMember, exposing both names under the case's field names.
      /// </summary>
      [SpecialName()]
      internal class MemberExprProxy {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal VStExpr.EMember _obj;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VStExpr))]
        [DebuggerNonUserCode()]
        public MemberExprProxy(VStExpr.EMember obj) {
          this._obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        [DebuggerNonUserCode()]
        public string baseName { [DebuggerNonUserCode()]get {
            return this._obj._baseName;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
        [DebuggerNonUserCode()]
        public string memberName { [DebuggerNonUserCode()]get {
            return this._obj._memberName;
          }
        }
      }

      /// <summary>
      /// Debugger view for EUnary, showing the operator and the inner expression. Expanding inner
      /// uses the proxy for that child's own case.
      /// </summary>
      [SpecialName()]
      internal class UnaryExprProxy {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal VStExpr.EUnary _obj;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VStExpr))]
        [DebuggerNonUserCode()]
        public UnaryExprProxy(VStExpr.EUnary obj) {
          this._obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
        [DebuggerNonUserCode()]
        public string Operator { [DebuggerNonUserCode()]get {
            return this._obj.Op;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
        [DebuggerNonUserCode()]
        public VStExpr inner { [DebuggerNonUserCode()]get {
            return this._obj._inner;
          }
        }
      }

      /// <summary>
      /// Debugger view for EBinary, showing the operator and the left and right operands, each
      /// expandable through its own case proxy.
      /// </summary>
      [SpecialName()]
      internal class BinaryExprProxy {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal VStExpr.EBinary _obj;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VStExpr))]
        [DebuggerNonUserCode()]
        public BinaryExprProxy(VStExpr.EBinary obj) {
          this._obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
        [DebuggerNonUserCode()]
        public string Operator { [DebuggerNonUserCode()]get {
            return this._obj.Op;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4, 1)]
        [DebuggerNonUserCode()]
        public VStExpr Left { [DebuggerNonUserCode()]get {
            return this._obj.Left2;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4, 2)]
        [DebuggerNonUserCode()]
        public VStExpr Right { [DebuggerNonUserCode()]get {
            return this._obj.Right2;
          }
        }
      }
    }

    [Serializable()]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
    internal abstract partial class StructuredTextStatement : IEquatable<StructuredTextStatement>, IStructuralEquatable, IComparable<StructuredTextStatement>, IComparable, IStructuralComparable {
      /// <summary>
      /// The class is abstract and this constructor is internal, so instances come only from the
      /// case classes, normally through the New* factories below.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(StructuredTextStatement))]
      [DebuggerNonUserCode()]
      internal StructuredTextStatement() {
      }

      /// <summary>
      /// Factory for case 0, which assigns an expression to a target named by a string. The result
      /// is typed as the base union, so callers tell cases apart through Tag or the Is* properties.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      [DebuggerNonUserCode()]
      internal static StructuredTextStatement NewSAssign(string _target, VStExpr _expr) {
        StructuredTextStatement anon = new StructuredTextStatement.SAssign(_target, _expr);
        return anon;
      }

      /// <summary>
      /// Plain type test, true only for SAssign instances.
      /// </summary>
      [DebuggerNonUserCode()]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool IsSAssign { [DebuggerNonUserCode()]get {
          return this is ArtifactScanVendor.StructuredTextStatement.SAssign;
        }
      }

      /// <summary>
      /// Factory for case 1, an if chain: each tuple pairs a condition expression with a statement
      /// list, and a separate list holds the else body. The object built is of class IfStatement,
      /// so type tests must use that class rather than the case name.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      [DebuggerNonUserCode()]
      internal static StructuredTextStatement NewSIf(FSharpList<Tuple<VStExpr, FSharpList<StructuredTextStatement>>> _branches, FSharpList<StructuredTextStatement> _elseBody) {
        StructuredTextStatement anon = new StructuredTextStatement.IfStatement(_branches, _elseBody);
        return anon;
      }

      /// <summary>
      /// Tests for IfStatement, the class that NewSIf builds.
      /// </summary>
      [DebuggerNonUserCode()]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool IsSIf { [DebuggerNonUserCode()]get {
          return this is ArtifactScanVendor.StructuredTextStatement.IfStatement;
        }
      }

      /// <summary>
      /// Factory for case 2. It takes the instance name, the input arguments as (name, expression)
      /// pairs and the output arguments as pairs of strings.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
      [DebuggerNonUserCode()]
      internal static StructuredTextStatement NewSFbCall(string _instName, FSharpList<Tuple<string, VStExpr>> _inArgs, FSharpList<Tuple<string, string>> _outArgs) {
        StructuredTextStatement anon = new StructuredTextStatement.SFbCall(_instName, _inArgs, _outArgs);
        return anon;
      }

      [DebuggerNonUserCode()]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool IsSFbCall { [DebuggerNonUserCode()]get {
          return this is ArtifactScanVendor.StructuredTextStatement.SFbCall;
        }
      }

      /// <summary>
      /// Derives the tag from the runtime type instead of a stored field, unlike VStExpr. SFbCall
      /// gives 2, IfStatement gives 1 and everything else gives 0, so SAssign is the fallback case.
      /// </summary>
      [DebuggerNonUserCode()]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int Tag { [DebuggerNonUserCode()]get {
          if (this is ArtifactScanVendor.StructuredTextStatement.SFbCall) {
            return 2;
          } else if (this is ArtifactScanVendor.StructuredTextStatement.IfStatement) {
            return 1;
          } else {
            return 0;
          }
        }
      }
    }
  }
}
