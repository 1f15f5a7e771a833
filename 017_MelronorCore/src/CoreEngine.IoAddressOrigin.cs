/*
 * Defines small value types the core engine uses to record where an I/O address came from and how
 * an API reference is written and used. IoAddressOrigin is an immutable four-field record whose
 * equality, hashing and ordering all walk its fields, so origins can act as dictionary keys and
 * sort in a fixed order. ApiSourceForm and ApiReferenceRole are choices without data: each case is
 * one shared instance told apart only by an integer tag, and ApiSourceForm compares, hashes and
 * equates by that tag alone. The nested dm part adds read-only accessors for three values held in
 * its _obj.
 */
namespace Melronor.Core {
  using System;
  using System.CodeDom.Compiler;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using System.Runtime.CompilerServices;
  using Microsoft.FSharp.Core;

  public static partial class CoreEngine {
    internal abstract partial class IoAddressOwner : global::System.IEquatable<IoAddressOwner>, global::System.Collections.IStructuralEquatable, global::System.IComparable<IoAddressOwner>, global::System.IComparable, global::System.Collections.IStructuralComparable {
      
      internal partial class dm {
        /// <summary>
        /// Passes _obj.item2 through unchanged; as an FSharpOption&lt;int&gt; it may be None, which
        /// the F# core library represents as null, so callers must check it before reading Value.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 1)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public FSharpOption<int> Item2 { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return this._obj.item2; } }
        /// <summary>
        /// The mapping attribute marks this as field 2 of union case 3; the getter returns
        /// _obj.item3 with no validation or range check.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 2)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public int Item3 { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return this._obj.item3; } }
        /// <summary>
        /// Field 3 of the same case; _obj.item4 is returned as stored.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 3)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public int Item4 { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return this._obj.item4; } }
      }
    }
    
    /// <summary>
    /// Record of four values (owner, direction, ordinal, token), each set once by the constructor;
    /// comparison and equality test them in that order, while the hash mixes them in reverse order.
    /// </summary>
    [global::System.Serializable()]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class IoAddressOrigin : global::System.IEquatable<IoAddressOrigin>, global::System.Collections.IStructuralEquatable, global::System.IComparable<IoAddressOrigin>, global::System.IComparable, global::System.Collections.IStructuralComparable {
      
      /// <summary>
      /// Owner and token are dereferenced without null checks in CompareTo, GetHashCode and Equals,
      /// so an origin must hold non-null values in both before it is compared, hashed or tested for
      /// equality.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal IoAddressOwner owner;
      
      /// <summary>
      /// May be null: hashing maps null to 0, string.CompareOrdinal ranks null before any string,
      /// and string.Equals treats two nulls as equal.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string direction;
      
      /// <summary>
      /// Compared numerically and added straight into the hash without any transformation.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int ordinal;
      
      /// <summary>
      /// Compared last, so it only decides the order between origins that already agree on owner,
      /// direction and ordinal.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal Tok token;
      
      /// <summary>
      /// Field indexes 0 to 3 in the mapping attributes follow the constructor parameter order,
      /// which is also the order used by the comparisons.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      internal IoAddressOwner Owner { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return this.owner; } }
      
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      internal string Direction { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return this.direction; } }
      
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      internal int Ordinal { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return this.ordinal; } }
      
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      internal Tok Token { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return this.token; } }
      
      /// <summary>
      /// Stores the four arguments as given, with no validation; string and object arguments are
      /// kept by reference.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields |
        global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields |
        global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties |
        global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Core.CoreEngine.IoAddressOrigin))]
      internal IoAddressOrigin(IoAddressOwner owner, string direction, int ordinal, Tok token) {
        this.owner = owner;
        this.direction = direction;
        this.ordinal = ordinal;
        this.token = token;
      }
      
      /// <summary>
      /// Formats the whole record with the F# core library's "%+A" structured printer, so the text
      /// shows every field by name.
      /// </summary>
      public override string ToString() {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.CoreEngine.IoAddressOrigin, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.CoreEngine.IoAddressOrigin, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Core.CoreEngine.IoAddressOrigin>("%+A")).Invoke(this);
      }
      
      /// <summary>
      /// Lexicographic order. Owner is compared with the F# generic comparer, then direction by
      /// ordinal, case-sensitive string comparison, then ordinal, then token. The first nonzero
      /// result is returned as is, so callers must test its sign and not compare it with -1.
      /// Example: with equal owners and directions "in" and "out", CompareOrdinal is negative
      /// because 'i' precedes 'o', and ordinal and token are never read.
      /// </summary>
      public int CompareTo(IoAddressOrigin obj) {
        if (object.ReferenceEquals(this, null)) return object.ReferenceEquals(obj, null) ? 0 : -1;
        else {
          // A null argument ranks below any instance, so this branch returns 1.
          if (!object.ReferenceEquals(obj, null)) {
            int num;
            num = this.owner.CompareTo(obj.owner, LanguagePrimitives.GenericComparer);
            if (num < 0) return num;
            else if (0 < num) return num;
            else {
              num = string.CompareOrdinal(this.direction, obj.direction);
              if (num < 0) return num;
              else if (0 < num) return num;
              else {
                num = global::System.Collections.Generic.Comparer<int>.Default.Compare(this.ordinal, obj.ordinal);
                if (num < 0) return num;
                else if (0 < num) return num;
                else return this.token.CompareTo(obj.token, LanguagePrimitives.GenericComparer);
              }
            }
          }
          else return 1;
        }
      }
      
      /// <summary>
      /// Casts before delegating: null reaches the typed overload and yields 1, while an object of
      /// any other type throws InvalidCastException.
      /// </summary>
      public int CompareTo(object obj) {
        return this.CompareTo((IoAddressOrigin) obj);
      }

      /// <summary>
      /// Same field order as the typed overload, but the supplied comparer is passed to owner and
      /// token and also decides the ordinal step; direction always uses ordinal string comparison
      /// whatever comp is.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp) {
        // A cast, not an 'as' test, so a non-origin argument throws here, and a null argument
        // falls through to the branch that returns 1.
        IoAddressOrigin other = (IoAddressOrigin) obj;
        if (object.ReferenceEquals(this, null)) return object.ReferenceEquals(other, null) ? 0 : -1;
        else {
          if (other as object != null) {
            int num;
            // The owner's structural CompareTo receives comp, so a custom comparer reaches nested
            // values too.
            num = this.owner.CompareTo(other.owner, comp);
            if (num < 0) return num;
            else if (0 < num) return num;
            else {
              num = string.CompareOrdinal(this.direction, other.direction);
              if (num < 0) return num;
              else if (0 < num) return num;
              else {
                // The two ints are boxed for comp.Compare; with a default comparer this gives
                // plain numeric order.
                num = comp.Compare(this.ordinal, other.ordinal);
                if (num < 0) return num;
                else if (0 < num) return num;
                else return this.token.CompareTo(other.token, comp);
              }
            }
          }
          else return 1;
        }
      }
      
      /// <summary>
      /// Starts at 0 and folds in token, ordinal, direction and owner. Each step adds the field's
      /// hash, the previous value shifted left 6 and right 2, and the fixed constant, so the same
      /// values placed in different fields give different results. Example: with a token hash of 7,
      /// the first step gives -1640531527 + 7 + 0 + 0 = -1640531520, and that value is then mixed
      /// into the ordinal step.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
        if (this == null) return 0;
        int num = 0;
        num = -1640531527 + (this.token.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (this.ordinal + ((num << 6) + (num >> 2)));
        // A null direction contributes 0; otherwise the string's own hash is used and comp is not
        // consulted for it.
        num = -1640531527 + (((this.direction == null) ? 0 : this.direction.GetHashCode()) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (this.owner.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        return num;
      }
      
      /// <summary>
      /// Routes through the structural overload with the F# generic equality comparer, so both hash
      /// entry points mix the fields the same way.
      /// </summary>
      public sealed override int GetHashCode() {
        return ((global::System.Collections.IStructuralEquatable) this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
      
      /// <summary>
      /// Fields are tested in the order owner, direction, ordinal, token, and &amp;&amp; stops at
      /// the first mismatch. Owner and token use comp, direction uses string.Equals (ordinal,
      /// case-sensitive) and ordinal uses ==.
      /// </summary>
      internal bool Equals(IoAddressOrigin obj, global::System.Collections.IEqualityComparer comp) {
        if (this == null) return obj == null;
        else if (!object.ReferenceEquals(obj, null))
               return (((this.owner.Equals(obj.owner, comp)) && (string.Equals(this.direction, obj.direction))) &&
                 ((this.ordinal == obj.ordinal) && (this.token.Equals(obj.token, comp))));
        // Reached only for a null argument, since no instance equals null.
        return false;
      }
      
      /// <summary>
      /// The 'as' conversion turns a non-origin argument into null, so it compares unequal instead
      /// of throwing, unlike CompareTo(object).
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
        return this.Equals(obj as IoAddressOrigin, comp);
      }
      
      /// <summary>
      /// Same field checks as the comparer overload, except that owner and token are tested with
      /// their own Equals and no comparer.
      /// </summary>
      public bool Equals(IoAddressOrigin obj) {
        if (this == null) return obj == null;
        else if (!object.ReferenceEquals(obj, null))
               return (((this.owner.Equals(obj.owner)) && (string.Equals(this.direction, obj.direction))) &&
                 ((this.ordinal == obj.ordinal) && (this.token.Equals(obj.token))));
        return false;
      }
      
      /// <summary>
      /// Accepts any object; anything that is not an IoAddressOrigin is unequal through the 'as'
      /// conversion.
      /// </summary>
      public sealed override bool Equals(object obj) {
        return this == null ? obj == null : this.Equals(obj as IoAddressOrigin);
      }
    }
    
    /// <summary>
    /// Four cases without data, with tags 0 shortcut, 1 range, 2 block and 3 other, each backed by
    /// one shared instance made when the type initializes. Ordering, hashing and equality read only
    /// the tag, so an instance built through the internal constructor with the same tag equals the
    /// shared one.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet=global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class ApiSourceForm : global::System.IEquatable<ApiSourceForm>, global::System.Collections.IStructuralEquatable, global::System.IComparable<ApiSourceForm>, global::System.IComparable, global::System.Collections.IStructuralComparable {
      
      /// <summary>
      /// Selects the case. Nothing checks its range, so constructing with any value outside 0 to 3
      /// gives an instance for which every Is property is false.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly int _tag;
      
      /// <summary>
      /// The shared instances returned by the static case properties. Comparing by reference
      /// matches tag equality only while callers obtain cases through those properties.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly ApiSourceForm _unique_ApiShortcutForm = new ApiSourceForm(0);
      
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly ApiSourceForm _unique_ApiRangeForm = new ApiSourceForm(1);
      
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly ApiSourceForm _unique_ApiBlockForm = new ApiSourceForm(2);
      
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly ApiSourceForm _unique_ApiOtherForm = new ApiSourceForm(3);
      
      /// <summary>
      /// Stores the tag as given; the four shared instances above are the only calls shown.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields |
        global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields |
        global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes |
        global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes |
        global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties |
        global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Core.CoreEngine.ApiSourceForm))]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ApiSourceForm(int _tag) {
        this._tag = _tag;
      }
      
      /// <summary>
      /// Returns the same shared instance on every read, so repeated reads are reference-equal.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal static ApiSourceForm ApiShortcutForm { [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)] [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return ApiSourceForm._unique_ApiShortcutForm; } }
      
      /// <summary>
      /// The Is properties test the tag, not reference identity, so they agree with Equals.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal bool IsApiShortcutForm { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return this._tag == 0; } }
      
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal static ApiSourceForm ApiRangeForm { [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)] [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return ApiSourceForm._unique_ApiRangeForm; } }
      
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal bool IsApiRangeForm { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return this._tag == 1; } }
      
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal static ApiSourceForm ApiBlockForm { [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)] [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return ApiSourceForm._unique_ApiBlockForm; } }
      
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal bool IsApiBlockForm { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return this._tag == 2; } }
      
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal static ApiSourceForm ApiOtherForm { [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)] [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return ApiSourceForm._unique_ApiOtherForm; } }
      
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal bool IsApiOtherForm { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return this._tag == 3; } }
      
      /// <summary>
      /// The raw tag (0 to 3 for the shared cases) is also the sort key and, unchanged, the hash
      /// code.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal int Tag { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return this._tag; } }
      
      /// <summary>
      /// Called by the class's DebuggerDisplay attribute, where "nq" drops the surrounding quotes;
      /// it formats the case with the "%+0.8A" printer format.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName()]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal object __DebugDisplay() {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.CoreEngine.ApiSourceForm, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.CoreEngine.ApiSourceForm, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
      }
      
      /// <summary>
      /// Uses the "%+A" structured format, so the text names the case.
      /// </summary>
      public override string ToString() {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.CoreEngine.ApiSourceForm, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.CoreEngine.ApiSourceForm, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Core.CoreEngine.ApiSourceForm>("%+A")).Invoke(this);
      }
      
      /// <summary>
      /// Orders by tag: shortcut, then range, block and other. Example: ApiShortcutForm against
      /// ApiOtherForm compares 0 with 3 and returns a negative number; a null argument ranks lower,
      /// so the result is 1.
      /// </summary>
      public int CompareTo(ApiSourceForm obj) {
        if (object.ReferenceEquals(this, null)) return object.ReferenceEquals(obj, null) ? 0 : -1;
        else return object.ReferenceEquals(obj, null) ? 1 : this._tag.CompareTo(obj._tag);
      }
      
      /// <summary>
      /// The cast makes another type throw InvalidCastException, while null yields 1 through the
      /// typed overload.
      /// </summary>
      public int CompareTo(object obj) {
        return this.CompareTo((ApiSourceForm) obj);
      }
      
      /// <summary>
      /// Same tag order, but comp decides it and receives the two tags boxed as objects.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp) {
        ApiSourceForm other = (ApiSourceForm) obj;
        if (object.ReferenceEquals(this, null)) return object.ReferenceEquals(other, null) ? 0 : -1;
        else return !(other as object != null) ? 1 : comp.Compare(this._tag, other._tag);
      }
      
      /// <summary>
      /// The hash is the tag itself, 0 to 3, and ignores comp, so equal cases always share a hash.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
        return this == null ? 0 : this._tag;
      }
      
      /// <summary>
      /// Delegates to the structural overload, so both hash entry points return the tag.
      /// </summary>
      public sealed override int GetHashCode() {
        return ((global::System.Collections.IStructuralEquatable) this).GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
      
      /// <summary>
      /// Equal exactly when the tags match; comp is ignored, and Comparer&lt;int&gt;.Default
      /// returns 0 only for equal integers.
      /// </summary>
      internal bool Equals(ApiSourceForm obj, global::System.Collections.IEqualityComparer comp) {
        if (this == null) return obj == null;
        else return !object.ReferenceEquals(obj, null) ? global::System.Collections.Generic.Comparer<int>.Default.Compare(this._tag, obj._tag) == 0 : false;
      }
      
      /// <summary>
      /// A non-ApiSourceForm argument becomes null through 'as' and is therefore unequal.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
        return this.Equals(obj as ApiSourceForm, comp);
      }
      
      /// <summary>
      /// Compares tags directly; a null argument is never equal.
      /// </summary>
      public bool Equals(ApiSourceForm obj) {
        if (this == null) return obj == null;
        else return !object.ReferenceEquals(obj, null) ? this._tag == obj._tag : false;
      }
      
      /// <summary>
      /// Accepts any object and returns false for anything that is not an ApiSourceForm.
      /// </summary>
      public sealed override bool Equals(object obj) {
        return this == null ? obj == null : this.Equals(obj as ApiSourceForm);
      }
    }
    
    [global::System.Serializable()]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet=global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    internal sealed partial class ApiReferenceRole : global::System.IEquatable<ApiReferenceRole>, global::System.Collections.IStructuralEquatable, global::System.IComparable<ApiReferenceRole>, global::System.IComparable, global::System.Collections.IStructuralComparable {
      
      /// <summary>
      /// Tags 0 shortcut, 1 command and 2 observe select the role; like ApiSourceForm, a case is
      /// identified by this integer alone.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly int _tag;
      
      /// <summary>
      /// Shared role instances created when the type initializes, with tags 0, 1 and 2; the static
      /// case properties below return them.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly ApiReferenceRole _unique_ApiShortcutRole = new ApiReferenceRole(0);
      
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly ApiReferenceRole _unique_ApiCommandRole = new ApiReferenceRole(1);
      
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly ApiReferenceRole _unique_ApiObserveRole = new ApiReferenceRole(2);
      
      /// <summary>
      /// Stores the tag without a range check; a value outside 0 to 2 makes every Is property
      /// false.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields |
        global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields |
        global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes |
        global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes |
        global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties |
        global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Core.CoreEngine.ApiReferenceRole))]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ApiReferenceRole(int _tag) {
        this._tag = _tag;
      }
      
      /// <summary>
      /// Returns the shared instance, so every read yields the same reference.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal static ApiReferenceRole ApiShortcutRole { [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)] [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return ApiReferenceRole._unique_ApiShortcutRole; } }
      
      /// <summary>
      /// Tests the tag rather than the reference, so an instance built by the constructor with tag
      /// 0 also counts as the shortcut role.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal bool IsApiShortcutRole { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return this._tag == 0; } }
      
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal static ApiReferenceRole ApiCommandRole { [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)] [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return ApiReferenceRole._unique_ApiCommandRole; } }
      
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal bool IsApiCommandRole { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return this._tag == 1; } }
      
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal static ApiReferenceRole ApiObserveRole { [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)] [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return ApiReferenceRole._unique_ApiObserveRole; } }
      
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal bool IsApiObserveRole { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return this._tag == 2; } }
      
      /// <summary>
      /// Raw tag, 0 to 2 for the shared roles, usable as a switch key when dispatching on the role.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal int Tag { [global::System.Diagnostics.DebuggerNonUserCodeAttribute()] get { return this._tag; } }
    }
  }
}
