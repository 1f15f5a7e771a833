/*
 * Gives a token type and an expression-tree type value equality, ordering and text output. Each
 * StToken2 object carries an integer tag set by its case's constructor. The four cases with a
 * string payload (tags 0, 1, 2 and 11) are compared by that payload, and any two tokens that share
 * another tag count as equal. Ordering compares tags first and looks at payload text only within
 * one case, so sorted tokens come out grouped by case. Hashing is handed to
 * ArtifactScanVendor.TokenHash. VStExpr is an abstract tree node with five cases, built through
 * its New* factories and told apart by Tag or the Is* properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;


namespace Melronor.ArtifactScan {
  public static partial class ArtifactScanVendor {
    internal partial class StToken2 : global::System.IEquatable<StToken2>, global::System.Collections.IStructuralEquatable, global::System.IComparable<StToken2>, global::System.IComparable, global::System.Collections.IStructuralComparable {

      /// <summary>
      /// Text comes from FSharp.Core's structured formatter with the %+A pattern, so the result
      /// reflects the case and its payload rather than the bare type name.
      /// </summary>
      public override string ToString() {
        // A fresh format object is built and invoked on every call, so this is not meant for hot
        // loops.
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<StToken2,string>>(new PrintfFormat<FSharpFunc<StToken2,string>,Unit,string,string,StToken2>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Tags decide first: different tags return their difference, so only the sign is meaningful.
      /// Example: TIdent("x") against TNumber("1") gives 0 − 1 = −1, and OperatorToken against
      /// TString gives 11 − 2 = 9. Within tags 0, 1, 2 and 11 the payloads go through
      /// string.CompareOrdinal, so "B" sorts before "a" (code units 66 and 97). Any other shared
      /// tag returns 0. A null argument makes this instance greater (1).
      /// </summary>
      public int CompareTo(StToken2 obj) { if (this != null) { if (obj != null) { int a = tag; int b = obj.tag; if (a == b) { switch (Tag) { case 0: { var tmp = (StToken2.TIdent)this; var tmp2 = (StToken2.TIdent)obj; IComparer c = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer; return string.CompareOrdinal(tmp.Text2, tmp2.Text2); } case 1: { var tmp3 = (StToken2.TNumber)this; var tmp4 = (StToken2.TNumber)obj; IComparer c2 = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer; return string.CompareOrdinal(tmp3.Literal, tmp4.Literal); } case 2: { var tmp5 = (StToken2.TString)this; var tmp6 = (StToken2.TString)obj; IComparer c3 = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer; return string.CompareOrdinal(tmp5.Content, tmp6.Content); } case 11: { var tmp7 = (StToken2.OperatorToken)this; var tmp8 = (StToken2.OperatorToken)obj; IComparer c4 = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer; return string.CompareOrdinal(tmp7.Symbol, tmp8.Symbol); } } return 0; } return a-b; } return 1; } if (obj != null) { return -1; } return 0; }

      /// <summary>
      /// The argument is cast, so an object of another type throws InvalidCastException. Null casts
      /// to a null token and gets 1 from the typed overload.
      /// </summary>
      public int CompareTo(object obj) => CompareTo((StToken2)obj);

      /// <summary>
      /// Same ordering as the typed overload, with the supplied comparer never consulted, so
      /// structural comparison always yields ordinal payload order. The cast runs before any null
      /// or tag check, so a non-token argument throws here too.
      /// </summary>
      public int CompareTo(object obj, IComparer comp) { var tmp = (StToken2)obj; if (this != null) { if (((StToken2)obj) != null) { int a = tag; int b = tmp.tag; if (a == b) { switch (Tag) { case 0: { var tmp2 = (StToken2.TIdent)this; var tmp3 = (StToken2.TIdent)tmp; return string.CompareOrdinal(tmp2.Text2, tmp3.Text2); } case 1: { var tmp4 = (StToken2.TNumber)this; var tmp5 = (StToken2.TNumber)tmp; return string.CompareOrdinal(tmp4.Literal, tmp5.Literal); } case 2: { var tmp6 = (StToken2.TString)this; var tmp7 = (StToken2.TString)tmp; return string.CompareOrdinal(tmp6.Content, tmp7.Content); } case 11: { var tmp8 = (StToken2.OperatorToken)this; var tmp9 = (StToken2.OperatorToken)tmp; return string.CompareOrdinal(tmp8.Symbol, tmp9.Symbol); } } return 0; } return a-b; } return 1; } if (((StToken2)obj) != null) { return -1; } return 0; }

      /// <summary>
      /// The hash comes from ArtifactScanVendor.TokenHash, called with null rather than the
      /// comparer passed in. Equal tokens must keep equal hashes, so any change to what Equals
      /// looks at has to be matched there.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp) { if (this != null) { return ArtifactScanVendor.TokenHash(this, null); } return 0; }
      /// <summary>
      /// Goes through the structural overload with FSharp.Core's generic equality comparer, which
      /// ends in the same TokenHash call.
      /// </summary>
      public sealed override int GetHashCode() => ((global::System.Collections.IStructuralEquatable)this).GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);

      /// <summary>
      /// Equality mirrors the ordering. Different tags are unequal. Tags 0, 1, 2 and 11 compare
      /// payloads with static string.Equals, which is ordinal and treats two null payloads as
      /// equal. Any other shared tag is equal with no further check. A null argument gives false,
      /// and the comparer is ignored.
      /// </summary>
      internal bool Equals(StToken2 obj, global::System.Collections.IEqualityComparer comp) { if (this != null) { if (obj != null) { int a = tag; int b = obj.tag; if (a == b) { switch (Tag) { case 0: { var tmp = (StToken2.TIdent)this; var tmp2 = (StToken2.TIdent)obj; return string.Equals(tmp.Text2, tmp2.Text2); } case 1: { var tmp3 = (StToken2.TNumber)this; var tmp4 = (StToken2.TNumber)obj; return string.Equals(tmp3.Literal, tmp4.Literal); } case 2: { var tmp5 = (StToken2.TString)this; var tmp6 = (StToken2.TString)obj; return string.Equals(tmp5.Content, tmp6.Content); } case 11: { var tmp7 = (StToken2.OperatorToken)this; var tmp8 = (StToken2.OperatorToken)obj; return string.Equals(tmp7.Symbol, tmp8.Symbol); } } return true; } return false; } return false; } return !(obj != null); }
      /// <summary>
      /// Anything that is not a StToken2, null included, is unequal; otherwise the typed overload
      /// above decides.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) { var tmp = this; var tmp2 = obj as StToken2; if (tmp2 != null) { return tmp.Equals(tmp2, comp); } return false; }
      /// <summary>
      /// Keeps the same rules as the comparer-taking overload, so dictionaries and sets using
      /// IEquatable agree with structural callers. Example: two TString("ab") tokens are equal, but
      /// TString("ab") and TIdent("ab") are not, because tags 2 and 0 differ before any text is
      /// read.
      /// </summary>
      public bool Equals(StToken2 obj) { if (this != null) { if (obj != null) { int a = tag; int b = obj.tag; if (a == b) { switch (Tag) { case 0: { var tmp = (StToken2.TIdent)this; var tmp2 = (StToken2.TIdent)obj; return string.Equals(tmp.Text2, tmp2.Text2); } case 1: { var tmp3 = (StToken2.TNumber)this; var tmp4 = (StToken2.TNumber)obj; return string.Equals(tmp3.Literal, tmp4.Literal); } case 2: { var tmp5 = (StToken2.TString)this; var tmp6 = (StToken2.TString)obj; return string.Equals(tmp5.Content, tmp6.Content); } case 11: { var tmp7 = (StToken2.OperatorToken)this; var tmp8 = (StToken2.OperatorToken)obj; return string.Equals(tmp7.Symbol, tmp8.Symbol); } } return true; } return false; } return false; } return !(obj != null); }
      /// <summary>
      /// Object equality defers to the typed overload; a non-token argument yields false.
      /// </summary>
      public sealed override bool Equals(object obj) { var tmp = obj as StToken2; if (tmp != null) { return Equals(tmp); } return false; }

      /// <summary>
      /// TIdent is the tag-0 case with one string payload. The debugger shows it through IdentProxy
      /// and the __DebugDisplay text.
      /// </summary>
      [Serializable]
      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      [global::System.Diagnostics.DebuggerTypeProxy(typeof(IdentProxy))]
      internal class TIdent : StToken2 {
        /// <summary>
        /// Text2 is the value that CompareTo, Equals and IdentProxy read. It is hidden from the
        /// debugger's field list so the proxy view is shown instead.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string Text2;
        /// <summary>
        /// Tells the trimmer to keep StToken2's public and non-public fields and properties
        /// whenever this constructor survives, so reflection-based printing still finds them.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(( global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | (global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | (global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties))), typeof(StToken2))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal TIdent(string item) : base(0) {
          // base(0) fixes the tag that the switch cases in CompareTo and Equals match on. The item
          // is stored without a null check; a null payload still compares, because CompareOrdinal
          // and string.Equals accept null.
          this.Text2 = item;
        }
        /// <summary>
        /// Item exposes the payload under the mapping for case 0, field 0, which FSharp.Core
        /// reflection uses to find the case's data.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
        internal string Item {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get {
            // Returns the stored reference itself; the field is readonly, so a token's text cannot
            // change after construction.
            return Text2;
          }
        }
      }

      /// <summary>
      /// TNumber is the tag-1 case. Its payload stays the literal text, so "1.0" and "1" are
      /// different tokens and sort by code units, not by numeric value.
      /// </summary>
      [Serializable]
      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      [global::System.Diagnostics.DebuggerTypeProxy(typeof(NumberProxy))]
      internal class TNumber : StToken2 {
        /// <summary>
        /// Literal is the only value equality and ordering read for this case.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string Literal;
        /// <summary>
        /// Keeps StToken2's fields and properties from trimming whenever this constructor is kept.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(( global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | (global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | (global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties))), typeof(StToken2))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal TNumber(string item) : base(1) {
          // base(1) must stay in step with case 1 of the switch statements above, or numbers would
          // fall into the payload-free branch and all compare equal.
          this.Literal = item;
        }
        /// <summary>
        /// Exposes Literal as field 0 of case 1 for FSharp.Core reflection.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
        internal string Item {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get {
            // Hands back the stored literal text unchanged.
            return Literal;
          }
        }
      }

      /// <summary>
      /// TString is the tag-2 case, whose payload is the text compared ordinally in CompareTo and
      /// Equals.
      /// </summary>
      [Serializable]
      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      [global::System.Diagnostics.DebuggerTypeProxy(typeof(StringProxy))]
      internal class TString : StToken2 {
        /// <summary>
        /// Content is hidden from the debugger so StringProxy's Item is displayed instead.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string Content;
        /// <summary>
        /// Keeps StToken2's fields and properties from trimming while this constructor is kept.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(( global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | (global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | (global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties))), typeof(StToken2))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal TString(string item) : base(2) {
          // base(2) ties this case to case 2 of the comparison and equality switches.
          this.Content = item;
        }
        /// <summary>
        /// Exposes Content as field 0 of case 2 for FSharp.Core reflection.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 0)]
        internal string Item {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get {
            // Hands back the stored content without copying or escaping it.
            return Content;
          }
        }
      }

      /// <summary>
      /// OperatorToken is the tag-11 case. Because ordering subtracts tags, it sorts after every
      /// case with a lower tag whatever its symbol.
      /// </summary>
      [Serializable]
      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
      [global::System.Diagnostics.DebuggerTypeProxy(typeof(OpProxy))]
      internal class OperatorToken : StToken2 {
        /// <summary>
        /// Symbol is the payload used by case 11 in CompareTo and Equals.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly string Symbol;
        /// <summary>
        /// Keeps StToken2's fields and properties from trimming while this constructor is kept.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(( global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | (global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | (global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties))), typeof(StToken2))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal OperatorToken(string item) : base(11) {
          // base(11) must match case 11 in the switches, which is the only payload case whose tag
          // is not 0 to 2.
          this.Symbol = item;
        }
        /// <summary>
        /// Exposes Symbol as field 0 of case 11 for FSharp.Core reflection.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11, 0)]
        internal string Item {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get {
            // Hands back the stored symbol text unchanged.
            return Symbol;
          }
        }
      }
      /// <summary>
      /// The debugger builds IdentProxy from a TIdent and shows its Item property in place of the
      /// raw fields.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class IdentProxy {
        /// <summary>
        /// Holds the token being inspected; the proxy only reads it.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal StToken2.TIdent _obj;
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(( global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | (global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | (global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties))), typeof(StToken2))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public IdentProxy(StToken2.TIdent obj) {
          // Stores the token as given; if the debugger passes null, Item throws on access.
          this._obj = obj;
        }
        /// <summary>
        /// Mirrors TIdent.Item so the debugger view shows one readable entry.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
        public string Item {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get {
            // Reads Text2 straight from the wrapped token, so the view always matches what
            // equality uses.
            return this._obj.Text2;
          }
        }
      }

      /// <summary>
      /// Debugger view for TNumber, showing its literal as Item.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class NumberProxy {
        /// <summary>
        /// Wrapped token, read-only use.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal StToken2.TNumber _obj;
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(( global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | (global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | (global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties))), typeof(StToken2))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public NumberProxy(StToken2.TNumber obj) {
          // Stores the number token for later reads by Item.
          this._obj = obj;
        }
        /// <summary>
        /// Same mapping as TNumber.Item: case 1, field 0.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
        public string Item {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get {
            // Returns the literal text the token was built with.
            return this._obj.Literal;
          }
        }
      }

      /// <summary>
      /// Debugger view for TString, showing its content as Item.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class StringProxy {
        /// <summary>
        /// Wrapped token, read-only use.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal StToken2.TString _obj;
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(( global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | (global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | (global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties))), typeof(StToken2))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public StringProxy(StToken2.TString obj) {
          // Stores the string token for later reads by Item.
          this._obj = obj;
        }
        /// <summary>
        /// Same mapping as TString.Item: case 2, field 0.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 0)]
        public string Item {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get {
            // Returns the token's content as stored.
            return this._obj.Content;
          }
        }
      }

      /// <summary>
      /// Debugger view for OperatorToken, showing its symbol as Item.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class OpProxy {
        /// <summary>
        /// Wrapped token, read-only use.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal StToken2.OperatorToken _obj;
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(( global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | (global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | (global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties))), typeof(StToken2))]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public OpProxy(StToken2.OperatorToken obj) {
          // Stores the operator token for later reads by Item.
          this._obj = obj;
        }
        /// <summary>
        /// Same mapping as OperatorToken.Item: case 11, field 0.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11, 0)]
        public string Item {
          [global::System.Diagnostics.DebuggerNonUserCode]
          get {
            // Returns the operator symbol as stored.
            return this._obj.Symbol;
          }
        }
      }
      }

    [Serializable]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    internal abstract partial class VStExpr : global::System.IEquatable<VStExpr>, global::System.Collections.IStructuralEquatable, global::System.IComparable<VStExpr>, global::System.IComparable, global::System.Collections.IStructuralComparable {
      /// <summary>
      /// The tag is fixed in the constructor; Tag and every Is* property read it, so it alone
      /// decides which case a node is.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly int _tag;
      /// <summary>
      /// Unlike the token's attributes, this one also keeps nested types, which holds the case
      /// classes through trimming.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(( global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | (global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | (global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | (global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | (global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties))))), typeof(VStExpr))]
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal VStExpr(int _tag) {
        // Only case classes call this, passing their own case number.
        this._tag = _tag;
      }
      /// <summary>
      /// Wraps a ScalarValue from Melronor.Ir as a constant leaf. Callers go through these New*
      /// factories rather than the case constructors.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
      internal static VStExpr NewEConst(global::Melronor.Ir.ScalarValue item) { return new VStExpr.EConst(item); }
      /// <summary>
      /// True only when Tag is 0. The case classes set that number, so the check holds only while
      /// EConst passes 0.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal bool IsEConst {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return Tag == 0; }
      }
      /// <summary>
      /// Builds a variable leaf from a name string.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
      internal static VStExpr NewEVar(string item) { return new VStExpr.EVar(item); }
      /// <summary>
      /// True only for Tag 1.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal bool IsEVar {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return Tag == 1; }
      }
      /// <summary>
      /// Pairs a base name with a member name, both plain strings, so the member access is not
      /// resolved here.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
      internal static VStExpr NewEMember(string _baseName, string _memberName) { return new VStExpr.EMember(_baseName, _memberName); }
      /// <summary>
      /// True only for Tag 2.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal bool IsEMember {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return Tag == 2; }
      }
      /// <summary>
      /// Builds a one-operand node. The operator is a string and the inner node is another VStExpr,
      /// which is how trees nest.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)]
      internal static VStExpr NewEUnary(string _op, VStExpr _inner) { return new VStExpr.EUnary(_op, _inner); }
      /// <summary>
      /// True only for Tag 3.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal bool IsEUnary {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return Tag == 3; }
      }
      /// <summary>
      /// Builds a two-operand node from an operator string and left and right subtrees.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 4)]
      internal static VStExpr NewEBinary(string _op, VStExpr _lhs, VStExpr _rhs) { return new VStExpr.EBinary(_op, _lhs, _rhs); }
      /// <summary>
      /// True only for Tag 4. Tags 0 to 4 cover the five factories above.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal bool IsEBinary {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return Tag == 4; }
      }
      /// <summary>
      /// Read-only view of _tag used by the Is* checks; the debugger list hides it.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int Tag {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get { return _tag; }
      }

      /// <summary>
      /// The debugger display and ToString both format through FSharp.Core's structured printer,
      /// with the patterns %+0.8A and %+A respectively, and each builds a new format object per
      /// call.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      [global::System.Runtime.CompilerServices.SpecialName]    internal object __DebugDisplay() => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<VStExpr,string>>(new PrintfFormat<FSharpFunc<VStExpr,string>,Unit,string,string,string>("%+0.8A")).Invoke(this);public override string ToString() => global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<VStExpr,string>>(new PrintfFormat<FSharpFunc<VStExpr,string>,Unit,string,string,VStExpr>("%+A")).Invoke(this);
      }
  }
}
