/*
 * Provides small function objects over ModelNode values and a JVal union of JSON-like values with
 * ordering, hashing and equality. The curried adapters take a two-argument function: applying the
 * first argument returns a wrapper that forwards the second argument to the partially applied
 * Inner. Selectors read named node fields through getStringField, tryGetStringField and
 * getIntField. Predicates test nodeKind, ArrayBaseName, the presence of DeclarationOrder, or plain
 * string equality. ArraySystemLookup keeps a reference to a shared registry dictionary, so it sees
 * later changes to it. JVal values compare, hash and test equal by case tag first, then by
 * payload.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Linq;
using Melronor.Codegen;
using Melronor.Ir;
using Melronor.Runtime;
using Melronor.Core;
using System.Security.Cryptography;
using System.Net.Http;
using System.Text.Json;
using System.Xml.Schema;

namespace Melronor.Aas;

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
public static partial class Ds2AasSubmodel1 {
  /// <summary>
  /// Forwards a set-to-string call unchanged to Inner. StringToSetFuncAdapter returns one of these
  /// for the second step of a curried call, so the wrapper adds no logic of its own.
  /// </summary>
  [global::System.Serializable]
  internal sealed class SetToStringAdapter : FSharpFunc<FSharpSet<string>, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<FSharpSet<string>, string> Inner;
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal SetToStringAdapter(FSharpFunc<FSharpSet<string>, string> inner) {
      this.Inner = inner;
    }
    public override string Invoke(FSharpSet<string> set) {
      return this.Inner.Invoke(set);
    }
  }
  /// <summary>
  /// Applies the string argument of a curried string -&gt; set -&gt; string function and wraps the
  /// partial result, so f.Invoke(s).Invoke(set) ends up as Inner.Invoke(s).Invoke(set).
  /// </summary>
  [global::System.Serializable]
  internal sealed class StringToSetFuncAdapter : FSharpFunc<string, FSharpFunc<FSharpSet<string>, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<FSharpSet<string>, string>> Inner;
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal StringToSetFuncAdapter(FSharpFunc<string, FSharpFunc<FSharpSet<string>, string>> inner) {
      this.Inner = inner;
    }
    public override FSharpFunc<FSharpSet<string>, string> Invoke(string text) {
      // Inner is invoked once for each string argument and the partial function is not cached, so
      // each call allocates a new wrapper.
      FSharpFunc<FSharpSet<string>, string> next = this.Inner.Invoke(text);
      return new SetToStringAdapter(next);
    }
  }
  /// <summary>
  /// Same forwarding shape as SetToStringAdapter. It is the second-step wrapper that
  /// MissingFieldsFormatter returns.
  /// </summary>
  [global::System.Serializable]
  internal sealed class SetToStringWrapper : FSharpFunc<FSharpSet<string>, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<FSharpSet<string>, string> Inner;
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal SetToStringWrapper(FSharpFunc<FSharpSet<string>, string> inner) {
      this.Inner = inner;
    }
    public override string Invoke(FSharpSet<string> set) {
      return this.Inner.Invoke(set);
    }
  }
  /// <summary>
  /// Same two-step forwarding as StringToSetFuncAdapter, but the partial result is wrapped in
  /// SetToStringWrapper. The actual text is produced entirely by Inner.
  /// </summary>
  [global::System.Serializable]
  internal sealed class MissingFieldsFormatter : FSharpFunc<string, FSharpFunc<FSharpSet<string>, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<FSharpSet<string>, string>> Inner;
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal MissingFieldsFormatter(FSharpFunc<string, FSharpFunc<FSharpSet<string>, string>> inner) {
      this.Inner = inner;
    }
    public override FSharpFunc<FSharpSet<string>, string> Invoke(string text) {
      FSharpFunc<FSharpSet<string>, string> next = this.Inner.Invoke(text);
      return new SetToStringWrapper(next);
    }
  }
  /// <summary>
  /// Predicate that returns true for nodes whose nodeKind differs from expEp. As a filter it
  /// therefore keeps the nodes of other kinds and drops the ones equal to expEp.
  /// </summary>
  [global::System.Serializable]
  internal sealed class EndpointKindMatcher : FSharpFunc<ModelNode, bool> {
    public string expEp;
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal EndpointKindMatcher(string expEp) {
      this.expEp = expEp;
    }
    public override bool Invoke(ModelNode e) {
      // string.Equals is ordinal and handles null. Two nulls count as equal and yield false, while
      // a null nodeKind against a non-null expEp yields true.
      return !string.Equals(e.nodeKind, this.expEp);
    }
  }
  /// <summary>
  /// Resolves a key u against the captured registry through ResolveNode. The dictionary is held by
  /// reference, so entries added after construction are visible on later calls.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ArraySystemLookup : FSharpFunc<string, ModelNode> {
    public Dictionary<string, ModelNode> registry;
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal ArraySystemLookup(Dictionary<string, ModelNode> registry) {
      this.registry = registry;
    }
    public override ModelNode Invoke(string u) {
      // A new one-element list, and from it a new set holding only "System", is built on every
      // call and passed as ResolveNode's third argument.
      FSharpList<string> kinds = FSharpList<string>.Cons("System", FSharpList<string>.Empty);
      return ResolveNode(this.registry, u, new FSharpSet<string>(kinds));
    }
  }
  /// <summary>
  /// Projects a node to its ElementUid string through getStringField. The selector holds no state,
  /// so the shared Instance can serve every caller.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ElementUidSelector2 : FSharpFunc<ModelNode, string> {
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal ElementUidSelector2() {
    }
    public override string Invoke(ModelNode n) {
      return getStringField("ElementUid", n);
    }
    internal static readonly ElementUidSelector2 Instance = new ElementUidSelector2();
  }
  /// <summary>
  /// Keeps nodes whose optional ArrayBaseName equals baseName. Both sides are options compared with
  /// F# structural equality, so a node without the field (None) never matches. Some "Valve" matches
  /// only when baseName is exactly "Valve".
  /// </summary>
  [global::System.Serializable]
  internal sealed class ArrayBaseNameFilter : FSharpFunc<ModelNode, bool> {
    public string baseName;
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal ArrayBaseNameFilter(string baseName) {
      this.baseName = baseName;
    }
    public override bool Invoke(ModelNode x) {
      return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(tryGetStringField("ArrayBaseName", x), FSharpOption<string>.Some(this.baseName));
    }
  }
  /// <summary>
  /// Ordinal equality test against Expected, so case matters: "A1" against "a1" gives false. A null
  /// Expected matches only a null argument.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ExpansionIndexFinder : FSharpFunc<string, bool> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public string Expected;
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal ExpansionIndexFinder(string expected) {
      this.Expected = expected;
    }
    public override bool Invoke(string y) {
      return string.Equals(this.Expected, y);
    }
  }
  /// <summary>
  /// True when tryGetField returns a non-null result for DeclarationOrder. The reference test never
  /// unwraps the value, so the field's stored type plays no part here.
  /// </summary>
  [global::System.Serializable]
  internal sealed class HasDeclarationOrderPredicate : FSharpFunc<ModelNode, bool> {
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal HasDeclarationOrderPredicate() {
    }
    public override bool Invoke(ModelNode x) {
      return (object)tryGetField("DeclarationOrder", x) != null;
    }
    internal static readonly HasDeclarationOrderPredicate Instance = new HasDeclarationOrderPredicate();
  }
  /// <summary>
  /// Reads DeclarationOrder as an int through getIntField. Filtering with
  /// HasDeclarationOrderPredicate first limits it to nodes where that field is present.
  /// </summary>
  [global::System.Serializable]
  internal sealed class DeclarationIndexSelector : FSharpFunc<ModelNode, int> {
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal DeclarationIndexSelector() {
    }
    public override int Invoke(ModelNode n) {
      return getIntField("DeclarationOrder", n);
    }
    internal static readonly DeclarationIndexSelector Instance = new DeclarationIndexSelector();
  }
  /// <summary>
  /// Second-step wrapper for DeclarationOrderFormatter. It forwards the remaining string argument
  /// to the partially applied Inner.
  /// </summary>
  [global::System.Serializable]
  internal sealed class StringTransformAdapter : FSharpFunc<string, string> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> Inner;
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal StringTransformAdapter(FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }
    public override string Invoke(string text) {
      return this.Inner.Invoke(text);
    }
  }
  /// <summary>
  /// Two-step forwarding for a curried string -&gt; string -&gt; string function. The first string
  /// is applied to Inner, and the partial result is wrapped in StringTransformAdapter for the
  /// second string.
  /// </summary>
  [global::System.Serializable]
  internal sealed class DeclarationOrderFormatter : FSharpFunc<string, FSharpFunc<string, string>> {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal DeclarationOrderFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner) {
      this.Inner = inner;
    }
    public override FSharpFunc<string, string> Invoke(string text) {
      FSharpFunc<string, string> next = this.Inner.Invoke(text);
      return new StringTransformAdapter(next);
    }
  }
  /// <summary>
  /// Projects a node to its optional Address. A missing address stays None, so callers can skip
  /// such nodes instead of failing on them.
  /// </summary>
  [global::System.Serializable]
  internal sealed class AddressSelector : FSharpFunc<ModelNode, FSharpOption<string>> {
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal AddressSelector() {
    }
    public override FSharpOption<string> Invoke(ModelNode n) {
      return tryGetStringField("Address", n);
    }
    internal static readonly AddressSelector Instance = new AddressSelector();
  }
  /// <summary>
  /// Reads ElementUid, the same field ElementUidSelector2 reads, so both selectors return the same
  /// string for the same node.
  /// </summary>
  [global::System.Serializable]
  internal sealed class CallNameSelector : FSharpFunc<ModelNode, string> {
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal CallNameSelector() {
    }
    public override string Invoke(ModelNode n) {
      return getStringField("ElementUid", n);
    }
    internal static readonly CallNameSelector Instance = new CallNameSelector();
  }
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
  [global::System.Serializable]
  [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
  [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
  public abstract partial class JVal : global::System.IEquatable<global::Melronor.Aas.Ds2AasSubmodel1.JVal>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Aas.Ds2AasSubmodel1.JVal>, global::System.IComparable, global::System.Collections.IStructuralComparable {
    /// <summary>
    /// Case number fixed at construction: 0 is JObj, 1 is JArr, 2 is JStr and 3 is JBool.
    /// Comparison, hashing and equality all check it before looking at the payload.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly int _tag;
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency((global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties), typeof(global::Melronor.Aas.Ds2AasSubmodel1.JVal))]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal JVal(int _tag) {
      this._tag = _tag;
    }
    /// <summary>
    /// The JObj payload is a list of name/value pairs. Because lists compare and test equal element
    /// by element, two objects with the same pairs in a different order are neither equal nor
    /// ordered alike.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
    public static global::Melronor.Aas.Ds2AasSubmodel1.JVal NewJObj(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::Melronor.Aas.Ds2AasSubmodel1.JVal>> item) {
      return new global::Melronor.Aas.Ds2AasSubmodel1.JVal.JObj(item);
    }
    /// <summary>
    /// Check if the union is tagged correctly
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsJObj {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      get {
        return this.Tag == 0;
      }
    }
    /// <summary>
    /// The JArr payload is a list of JVal values, so arrays nest freely and compare element by
    /// element.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    public static global::Melronor.Aas.Ds2AasSubmodel1.JVal NewJArr(global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Aas.Ds2AasSubmodel1.JVal> item) {
      return new global::Melronor.Aas.Ds2AasSubmodel1.JVal.JArr(item);
    }
    /// <summary>
    /// Check if the union is tagged correctly
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsJArr {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      get {
        return this.Tag == 1;
      }
    }
    /// <summary>
    /// Payload of the string case. A null payload hashes as 0, and ordinal comparison places null
    /// before any non-null string.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    public static global::Melronor.Aas.Ds2AasSubmodel1.JVal NewJStr(string item) {
      return new global::Melronor.Aas.Ds2AasSubmodel1.JVal.JStr(item);
    }
    /// <summary>
    /// Check if the union is tagged correctly
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsJStr {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      get {
        return this.Tag == 2;
      }
    }
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    public static global::Melronor.Aas.Ds2AasSubmodel1.JVal NewJBool(bool item) {
      return new global::Melronor.Aas.Ds2AasSubmodel1.JVal.JBool(item);
    }
    /// <summary>
    /// Check if the union is tagged correctly
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool IsJBool {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      get {
        return this.Tag == 3;
      }
    }
    /// <summary>
    /// Returns the tag of the union value
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode()]
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Tag {
      [global::System.Diagnostics.DebuggerNonUserCode()]
      get {
        return this._tag;
      }
    }
    /// <summary>
    /// The debugger display and ToString both use F# structured %A formatting. The debugger variant
    /// adds flag, width and precision settings to the format.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal object __DebugDisplay() {
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Aas.Ds2AasSubmodel1.JVal, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Aas.Ds2AasSubmodel1.JVal, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
    }
    public override string ToString() {
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Aas.Ds2AasSubmodel1.JVal, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Aas.Ds2AasSubmodel1.JVal, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Aas.Ds2AasSubmodel1.JVal>("%+A")).Invoke(this);
    }
    /// <summary>
    /// Orders by case first, then by payload. Different cases return tag1 - tag2, e.g. a JStr (2)
    /// against a JObj (0) gives 2, so objects sort before arrays, strings and booleans. Within one
    /// case, lists compare with GenericComparer, strings compare ordinally, and booleans compare as
    /// 0/1 so false sorts before true.
    /// </summary>
    public int CompareTo(global::Melronor.Aas.Ds2AasSubmodel1.JVal obj) {
      // These null checks place a null value before any non-null one and treat two nulls as equal.
      if (this == null) {
        if (obj == null) {
          return 0;
        }
        return -1;
      }
      if (obj == null) {
        return 1;
      }
      int tag1 = this._tag;
      int tag2 = obj._tag;
      if (tag1 == tag2) {
      switch (this.Tag) {
        case 0: {
            return ((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JObj)this).item.CompareTo((object)((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JObj)obj).item, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
        }
        case 1: {
            return ((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JArr)this).item.CompareTo((object)((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JArr)obj).item, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
        }
        case 2: {
            return string.CompareOrdinal(((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JStr)this).item, ((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JStr)obj).item);
        }
        default: {
            return (((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JBool)this).item ? 1 : 0) - (((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JBool)obj).item ? 1 : 0);
          }
        }
      } else {
        // Tags range from 0 to 3, so this difference stays between -3 and 3.
        return tag1 - tag2;
      }
    }
    /// <summary>
    /// The cast throws InvalidCastException for a non-JVal argument. A null argument casts to null
    /// and so yields 1.
    /// </summary>
    public int CompareTo(object obj) {
      return this.CompareTo((global::Melronor.Aas.Ds2AasSubmodel1.JVal)obj);
    }
    /// <summary>
    /// Same ordering as the typed CompareTo, but list payloads use the supplied comparer, so nested
    /// JVal values follow the caller's rules. The string and boolean cases ignore comp.
    /// </summary>
    public int CompareTo(object obj, global::System.Collections.IComparer comp) {
      global::Melronor.Aas.Ds2AasSubmodel1.JVal jVal = (global::Melronor.Aas.Ds2AasSubmodel1.JVal)obj;
      if (this == null) {
        if ((global::Melronor.Aas.Ds2AasSubmodel1.JVal)obj == null) {
          return 0;
        }
        return -1;
      }
      if ((global::Melronor.Aas.Ds2AasSubmodel1.JVal)obj == null) {
        return 1;
      }
      int tag1 = this._tag;
      int tag2 = jVal._tag;
      if (tag1 == tag2) {
      switch (this.Tag) {
        case 0: {
            return ((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JObj)this).item.CompareTo((object)((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JObj)jVal).item, comp);
        }
        case 1: {
            return ((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JArr)this).item.CompareTo((object)((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JArr)jVal).item, comp);
        }
        case 2: {
            return string.CompareOrdinal(((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JStr)this).item, ((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JStr)jVal).item);
        }
        default: {
            return (((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JBool)this).item ? 1 : 0) - (((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JBool)jVal).item ? 1 : 0);
          }
        }
      } else {
        return tag1 - tag2;
      }
    }
    /// <summary>
    /// Mixes the payload hash with a per-case seed: -1640531527 + (payloadHash + (seed&lt;&lt;6) +
    /// (seed&gt;&gt;2)). Seeds 0 to 3 add 0, 64, 128 and 192. For JBool true this is 1 + 192 = 193,
    /// giving -1640531334; JBool false gives -1640531335.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
      if (this == null) {
        return 0;
      }
      int seed = 0;
      switch (this.Tag) {
        case 0: {
            seed = 0;
            return -1640531527 + (((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JObj)this).item.GetHashCode(comp) + ((seed << 6) + (seed >> 2)));
        }
        case 1: {
            seed = 1;
            return -1640531527 + (((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JArr)this).item.GetHashCode(comp) + ((seed << 6) + (seed >> 2)));
        }
        case 2: {
            seed = 2;
            string text = ((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JStr)this).item;
            // A null string hashes as 0. The string's own GetHashCode is used rather than comp,
            // which matches the ordinal == used in Equals.
            return -1640531527 + ((text == null ? 0 : text.GetHashCode()) + ((seed << 6) + (seed >> 2)));
        }
        default: {
            seed = 3;
            return -1640531527 + ((((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JBool)this).item ? 1 : 0) + ((seed << 6) + (seed >> 2)));
          }
      }
    }
    /// <summary>
    /// Because this override is sealed, no case can replace it. It delegates to the comparer-based
    /// overload using F#'s GenericEqualityComparer.
    /// </summary>
    public sealed override int GetHashCode() {
      return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }
    /// <summary>
    /// Two values are equal only when their cases match and their payloads match. Lists compare
    /// through Equals with comp, strings with ordinal ==, and booleans directly. Different cases
    /// are never equal: JStr "true" against JBool true gives false.
    /// </summary>
    public bool Equals(global::Melronor.Aas.Ds2AasSubmodel1.JVal obj, global::System.Collections.IEqualityComparer comp) {
      if (this == null) {
        return (object)obj == null;
      }
      if (obj == null) {
        return false;
      }
      int tag1 = this._tag;
      int tag2 = obj._tag;
      if (tag1 == tag2) {
      switch (this.Tag) {
        case 0: {
            return ((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JObj)this).item.Equals((object)((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JObj)obj).item, comp);
        }
        case 1: {
            return ((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JArr)this).item.Equals((object)((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JArr)obj).item, comp);
        }
        case 2: {
            return ((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JStr)this).item == ((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JStr)obj).item;
        }
        default: {
            return ((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JBool)this).item == ((global::Melronor.Aas.Ds2AasSubmodel1.JVal.JBool)obj).item;
          }
        }
      } else {
        return false;
      }
    }
    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
      // A non-JVal argument gives false here instead of throwing, unlike CompareTo(object), which
      // casts its argument without checking.
      return (this == null) ? ((object)((global::Melronor.Aas.Ds2AasSubmodel1.JVal)obj) == null) : (obj is global::Melronor.Aas.Ds2AasSubmodel1.JVal && this.Equals((global::Melronor.Aas.Ds2AasSubmodel1.JVal)obj, comp));
    }
  }
}
