/*
 * Defines FastExpr, an expression tree whose literal, variable, unary and binary cases are nested
 * subclasses, each built through a New* factory that passes a fixed tag from 0 to 3 to the base
 * constructor. Equality, ordering and hashing all branch on that tag first. When the tags differ,
 * comparison returns their difference and Equals returns false. When they match, both sides are
 * cast to that case's subclass and their fields are compared, recursing into subtrees, while
 * ordering within a case is handed to CompareFastExprs. The debug-view classes expose each case's
 * hidden fields to the debugger.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Melronor.Ir;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan
{
  public static partial class ArtifactScanSt
  {
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
    internal abstract partial class FastExpr : IEquatable<FastExpr>, IStructuralEquatable, IComparable<FastExpr>, IComparable, System.Collections.IStructuralComparable
    {
      /// <summary>
      /// Literal case, tag 0; it holds one ScalarValue, which equality and hashing delegate to
      /// through the comparer they are given.
      /// </summary>
      [Serializable]
      [SpecialName]
      [DebuggerTypeProxy(typeof(LiteralDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class LiteralExpr : FastExpr
      {
        /// <summary>
        /// Hidden from the debugger because LiteralDebugView shows it through its Item property
        /// instead.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly ScalarValue item;

        /// <summary>
        /// Tells the trimmer to keep FastExpr's fields and properties, which the printf-based
        /// ToString and debugger display read at run time.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FastExpr))]
        [DebuggerNonUserCode]
        internal LiteralExpr(ScalarValue item) : base(0)
        {
          this.item = item;
        }

        /// <summary>
        /// Read-only accessor; no case object can change after construction, so a tree's hash and
        /// equality stay stable once it is built.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        internal ScalarValue Item { [DebuggerNonUserCode] get { return item; } }
      }

      /// <summary>
      /// Variable case, tag 1, identified by a slot number and a name; Equals requires both to
      /// match, with the name compared ordinally through string.Equals.
      /// </summary>
      [Serializable]
      [SpecialName]
      [DebuggerTypeProxy(typeof(VariableDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class FVar : FastExpr
      {
        /// <summary>
        /// Hidden from the debugger; VariableDebugView shows it as slot.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _slot;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _name;

        /// <summary>
        /// Passes tag 1, which Equals, CompareTo and GetHashCode use to cast the object back to
        /// FVar, so it must stay in step with IsFVar and the UnionCase number on NewFVar.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FastExpr))]
        [DebuggerNonUserCode]
        internal FVar(int _slot, string _name) : base(1)
        {
          this._slot = _slot;
          this._name = _name;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        internal int slot { [DebuggerNonUserCode] get { return this._slot; } }

        [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
        [DebuggerNonUserCode]
        internal string name { [DebuggerNonUserCode] get { return this._name; } }
      }

      /// <summary>
      /// Unary case, tag 2: an operator given both as an integer code and as a string, applied to
      /// one subexpression.
      /// </summary>
      [Serializable]
      [SpecialName]
      [DebuggerTypeProxy(typeof(UnaryDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class FUnary : FastExpr
      {
        /// <summary>
        /// Equals requires both the code and the string to match, and the hash mixes in both.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _opCode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _opLower;
        /// <summary>
        /// Subtree; Equals and GetHashCode recurse into it without a null check, so it must be
        /// non-null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FastExpr _inner;

        /// <summary>
        /// Passes tag 2, which must match IsFUnary and the case that casts to FUnary in Equals and
        /// GetHashCode.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FastExpr))]
        [DebuggerNonUserCode]
        internal FUnary(int _opCode, string _opLower, FastExpr _inner) : base(2)
        {
          this._opCode = _opCode;
          this._opLower = _opLower;
          this._inner = _inner;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        [DebuggerNonUserCode]
        internal int opCode { [DebuggerNonUserCode] get { return this._opCode; } }

        [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
        [DebuggerNonUserCode]
        internal string opLower { [DebuggerNonUserCode] get { return this._opLower; } }

        [CompilationMapping(SourceConstructFlags.Field, 2, 2)]
        [DebuggerNonUserCode]
        internal FastExpr inner { [DebuggerNonUserCode] get { return this._inner; } }
      }

      /// <summary>
      /// Binary case, tag 3: an operator code and string with left and right subtrees.
      /// </summary>
      [Serializable]
      [SpecialName]
      [DebuggerTypeProxy(typeof(BinaryDebugView))]
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class FBinary : FastExpr
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _opCode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _opLower;
        /// <summary>
        /// Left operand; Equals compares it before the right one and stops at the first mismatch.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FastExpr _lhs;
        /// <summary>
        /// Right operand; like the left, it is dereferenced unconditionally by Equals and
        /// GetHashCode.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FastExpr _rhs;

        /// <summary>
        /// Passes tag 3, which must match IsFBinary and the casts in Equals and GetHashCode.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FastExpr))]
        [DebuggerNonUserCode]
        internal FBinary(int _opCode, string _opLower, FastExpr _lhs, FastExpr _rhs) : base(3)
        {
          this._opCode = _opCode;
          this._opLower = _opLower;
          this._lhs = _lhs;
          this._rhs = _rhs;
        }

        [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
        [DebuggerNonUserCode]
        internal int opCode { [DebuggerNonUserCode] get { return this._opCode; } }

        [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
        [DebuggerNonUserCode]
        internal string opLower { [DebuggerNonUserCode] get { return this._opLower; } }

        [CompilationMapping(SourceConstructFlags.Field, 3, 2)]
        [DebuggerNonUserCode]
        internal FastExpr lhs { [DebuggerNonUserCode] get { return this._lhs; } }

        [CompilationMapping(SourceConstructFlags.Field, 3, 3)]
        [DebuggerNonUserCode]
        internal FastExpr rhs { [DebuggerNonUserCode] get { return this._rhs; } }
      }

      /// <summary>
      /// Debugger proxy for LiteralExpr, selected by the DebuggerTypeProxy attribute on that class,
      /// so the watch window shows Item rather than the raw field.
      /// </summary>
      [SpecialName]
      internal class LiteralDebugView
      {
        /// <summary>
        /// The wrapped literal, hidden so that only the proxy's properties appear in the debugger.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ArtifactScanSt.FastExpr.LiteralExpr _obj;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FastExpr))]
        [DebuggerNonUserCode]
        public LiteralDebugView(FastExpr.LiteralExpr obj)
        {
          _obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public ScalarValue Item { [DebuggerNonUserCode] get { return this._obj.@item; } }
      }

      /// <summary>
      /// Debugger proxy for FVar, showing slot and name by reading the case's fields directly.
      /// </summary>
      [SpecialName]
      internal class VariableDebugView
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ArtifactScanSt.FastExpr.FVar _obj;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FastExpr))]
        [DebuggerNonUserCode]
        public VariableDebugView(FastExpr.FVar obj)
        {
          _obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public int slot { [DebuggerNonUserCode] get { return this._obj._slot; } }

        [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
        [DebuggerNonUserCode]
        public string name { [DebuggerNonUserCode] get { return this._obj._name; } }
      }

      /// <summary>
      /// Debugger proxy for FUnary; inner is shown as a FastExpr, so the debugger can expand the
      /// subtree through its own proxy in turn.
      /// </summary>
      [SpecialName]
      internal class UnaryDebugView
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ArtifactScanSt.FastExpr.FUnary _obj;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FastExpr))]
        [DebuggerNonUserCode]
        public UnaryDebugView(FastExpr.FUnary obj)
        {
          _obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        [DebuggerNonUserCode]
        public int opCode { [DebuggerNonUserCode] get { return this._obj._opCode; } }

        [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
        [DebuggerNonUserCode]
        public string opLower { [DebuggerNonUserCode] get { return this._obj._opLower; } }

        [CompilationMapping(SourceConstructFlags.Field, 2, 2)]
        [DebuggerNonUserCode]
        public ArtifactScanSt.FastExpr inner { [DebuggerNonUserCode] get { return this._obj._inner; } }
      }

      /// <summary>
      /// Debugger proxy for FBinary, showing the operator and both subtrees.
      /// </summary>
      [SpecialName]
      internal class BinaryDebugView
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ArtifactScanSt.FastExpr.FBinary _obj;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FastExpr))]
        [DebuggerNonUserCode]
        public BinaryDebugView(FastExpr.FBinary obj)
        {
          _obj = obj;
        }

        [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
        [DebuggerNonUserCode]
        public int opCode { [DebuggerNonUserCode] get { return this._obj._opCode; } }

        [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
        [DebuggerNonUserCode]
        public string opLower { [DebuggerNonUserCode] get { return this._obj._opLower; } }

        [CompilationMapping(SourceConstructFlags.Field, 3, 2)]
        [DebuggerNonUserCode]
        public ArtifactScanSt.FastExpr lhs { [DebuggerNonUserCode] get { return this._obj._lhs; } }

        [CompilationMapping(SourceConstructFlags.Field, 3, 3)]
        [DebuggerNonUserCode]
        public ArtifactScanSt.FastExpr rhs { [DebuggerNonUserCode] get { return this._obj._rhs; } }
      }

      /// <summary>
      /// Case discriminator from 0 to 3, fixed by each subclass constructor; it is the first key
      /// for ordering and equality.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly int _tag;

      /// <summary>
      /// Also keeps the nested case types for the trimmer, since formatting reaches them through
      /// reflection.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FastExpr))]
      [DebuggerNonUserCode]
      internal FastExpr(int _tag)
      {
        this._tag = _tag;
      }

      /// <summary>
      /// Factory for the literal case; the result is typed as the base class, so callers test Tag
      /// or IsFLit before casting.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      [DebuggerNonUserCode]
      internal static FastExpr NewFLit(ScalarValue item)
      {
        return new FastExpr.LiteralExpr(item);
      }

      /// <summary>
      /// True for tag 0, the same value on which Equals and GetHashCode fall through to the literal
      /// cast.
      /// </summary>
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool IsFLit { [DebuggerNonUserCode] get { return this.Tag == 0; } }

      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      [DebuggerNonUserCode]
      internal static FastExpr NewFVar(int _slot, string _name)
      {
        return new FastExpr.FVar(_slot, _name);
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool IsFVar { [DebuggerNonUserCode] get { return this.Tag == 1; } }

      [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
      [DebuggerNonUserCode]
      internal static FastExpr NewFUnary(int _opCode, string _opLower, FastExpr _inner)
      {
        return new FastExpr.FUnary(_opCode, _opLower, _inner);
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool IsFUnary { [DebuggerNonUserCode] get { return this.Tag == 2; } }

      [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
      [DebuggerNonUserCode]
      internal static FastExpr NewFBinary(int _opCode, string _opLower, FastExpr _lhs, FastExpr _rhs)
      {
        return new FastExpr.FBinary(_opCode, _opLower, _lhs, _rhs);
      }

      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool IsFBinary { [DebuggerNonUserCode] get { return this.Tag == 3; } }

      /// <summary>
      /// Exposes _tag; each Is* property and switch in this class reads it.
      /// </summary>
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int Tag { [DebuggerNonUserCode] get { return this._tag; } }

      /// <summary>
      /// Text for the DebuggerDisplay attribute; it uses a different format string from ToString.
      /// </summary>
      [SpecialName]
      [DebuggerNonUserCode]
      internal object __DebugDisplay()
      {
        // Builds a formatter from the printf pattern, then applies it to this node.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FastExpr, string>>(new PrintfFormat<FSharpFunc<FastExpr, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
      }

      public override string ToString()
      {
        // Renders the whole tree with F# structured %A formatting, so output size grows with the
        // tree's depth and width.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FastExpr, string>>(new PrintfFormat<FSharpFunc<FastExpr, string>, Unit, string, string, FastExpr>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Orders first by case tag, then by CompareFastExprs within a case.
      /// </summary>
      public int CompareTo(FastExpr obj)
      {
        if (this != null)
        {
          // A null argument sorts before any node, so the result is 1.
          if (obj != null)
          {
            int num = this._tag;
            int tag = obj._tag;
            if (num == tag)
            {
              // Equal tags mean both sides are the same case, so CompareFastExprs can work on
              // matching subclasses.
              return CompareFastExprs(this, obj, null);
            }
            // Tag difference as the result: for example, an FVar (1) against an FBinary (3) gives
            // 1 - 3 = -2, so lower tags sort first.
            return num - tag;
          }
          return 1;
        }
        else if (obj != null)
        {
          return -1;
        }
        return 0;
      }

      public int CompareTo(object obj)
      {
        // A null argument casts to null and gives 1; any other non-FastExpr object makes the cast
        // throw InvalidCastException.
        return this.CompareTo((FastExpr)obj);
      }

      public int CompareTo(object obj, IComparer comp)
      {
        FastExpr other = (FastExpr)obj;
        // Same null rule as CompareTo(FastExpr): null sorts first.
        if (other == null) return 1;
        if (this._tag != other._tag) return this._tag - other._tag;
        return CompareFastExprs(this, other, null);
      }

      /// <summary>
      /// Structural equality case by case: same case, same fields, subtrees and literal values
      /// compared with comp.
      /// </summary>
      public bool Equals(FastExpr obj, IEqualityComparer comp)
      {
        // A null or a different tag ends the check at once, so the casts below always see two
        // objects of the same subclass.
        if (obj == null || this._tag != obj._tag) return false;
        switch (this.Tag)
        {
          case 1:
            {
              FastExpr.FVar a = (FastExpr.FVar)this, b = (FastExpr.FVar)obj;
              return a._slot == b._slot && string.Equals(a._name, b._name);
            }
          case 2:
            {
              FastExpr.FUnary a = (FastExpr.FUnary)this, b = (FastExpr.FUnary)obj;
              // The && chain short-circuits, so subtrees are visited only after the opcode and
              // operator string match.
              return a._opCode == b._opCode && string.Equals(a._opLower, b._opLower) && a._inner.Equals(b._inner, comp);
            }
          case 3:
            {
              FastExpr.FBinary a = (FastExpr.FBinary)this, b = (FastExpr.FBinary)obj;
              return a._opCode == b._opCode && string.Equals(a._opLower, b._opLower) && a._lhs.Equals(b._lhs, comp) && a._rhs.Equals(b._rhs, comp);
            }
          // Tag 0 arrives here, since any other tag is handled by the cases above.
          default:
            // The literal payload decides equality, using the caller's comparer rather than
            // reference identity.
            return ((FastExpr.LiteralExpr)this).item.Equals(((FastExpr.LiteralExpr)obj).item, comp);
        }
      }

      public bool Equals(FastExpr obj)
      {
        // Uses the generic F# equality comparer, so plain Equals and the sealed GetHashCode agree
        // on which comparer they use.
        return this.Equals(obj, LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Seeds the hash with the case tag, then folds in the fields from last to first, each step
      /// adding the field's hash and (h &lt;&lt; 6) + (h &gt;&gt; 2) of the running value to a
      /// fixed constant. Under C#'s default unchecked arithmetic, the sums wrap instead of
      /// throwing.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          int tag = 0;
          switch (this.Tag)
          {
            case 1:
              {
                FastExpr.FVar object_FVar = (FastExpr.FVar)this;
                // For tag 1 the first mixing term is (1 << 6) + (1 >> 2) = 64; tags 2 and 3 give
                // 128 and 192, so equal fields hashed under different cases start from different
                // values.
                tag = 1;
                // The name uses string.GetHashCode rather than comp; a null name counts as 0.
                tag = -1640531527 + ((object_FVar.name != null ? object_FVar.name.GetHashCode() : 0) + ((tag << 6) + (tag >> 2)));
                tag = -1640531527 + (object_FVar.slot + ((tag << 6) + (tag >> 2)));
                return tag;
              }
            case 2:
              {
                FastExpr.FUnary object_FUnary = (FastExpr.FUnary)this;
                tag = 2;
                // The subtree is hashed with the same comparer, recursively, before the operator
                // string and code are folded in.
                tag = -1640531527 + (object_FUnary.inner.GetHashCode(comp) + ((tag << 6) + (tag >> 2)));
                tag = -1640531527 + ((object_FUnary.opLower != null ? object_FUnary.opLower.GetHashCode() : 0) + ((tag << 6) + (tag >> 2)));
                tag = -1640531527 + (object_FUnary.opCode + ((tag << 6) + (tag >> 2)));
                return tag;
              }
            case 3:
              {
                FastExpr.FBinary object_FBinary_3 = (FastExpr.FBinary)this;
                tag = 3;
                // The right subtree is folded in before the left, so swapping the operands usually
                // changes the hash.
                tag = -1640531527 + (object_FBinary_3.rhs.GetHashCode(comp) + ((tag << 6) + (tag >> 2)));
                tag = -1640531527 + (object_FBinary_3.lhs.GetHashCode(comp) + ((tag << 6) + (tag >> 2)));
                tag = -1640531527 + ((object_FBinary_3.opLower != null ? object_FBinary_3.opLower.GetHashCode() : 0) + ((tag << 6) + (tag >> 2)));
                tag = -1640531527 + (object_FBinary_3.opCode + ((tag << 6) + (tag >> 2)));
                return tag;
              }
            default:
              {
                FastExpr.LiteralExpr object_FLit = (FastExpr.LiteralExpr)this;
                // With tag 0 the mixing term is (0 << 6) + (0 >> 2) = 0, so a literal's hash is
                // just the constant plus the item's hash.
                tag = 0;
                tag = -1640531527 + (object_FLit.@item.GetHashCode(comp) + ((tag << 6) + (tag >> 2)));
                return tag;
              }
          }
        }
        // Never reached from an instance call, since this is never null there.
        return 0;
      }

      /// <summary>
      /// Sealed so that no case class can override hashing apart from Equals, which shares the same
      /// comparer.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Non-generic structural equality: anything that is not a FastExpr, including null, gives
      /// false; otherwise the call passes on to the typed overload with the same comparer.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        FastExpr object_ = this;
        FastExpr obj_ = obj as FastExpr;
        if (obj_ != null)
        {
          return object_.Equals(obj_, comp);
        }
        return false;
      }

      /// <summary>
      /// Sealed object equality goes through Equals(FastExpr), which applies the generic comparer,
      /// so collections see the same result as a direct typed call.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        FastExpr obj_ = obj as FastExpr;
        if (obj_ != null)
        {
          return this.Equals(obj_);
        }
        return false;
      }
    }
  }
}
