/*
 * Supplies small F# function objects for HostIntake. One group passes string arguments one at a
 * time through layered wrappers, and another turns product declarations into field tuples and
 * tests scoped entries or tuples against captured strings. In each curried chain, applying the
 * outer object to a string calls the wrapped function at once and wraps the partial result in the
 * next layer. The final string is therefore whatever the innermost function returns for the same
 * arguments in the same order. ProductFieldsMapper builds one ProductFieldToTuple per product and
 * maps it over that product's fields, giving tuples whose first item TupleNameMatcher2 compares
 * with a name. The matchers hold no state beyond the strings passed to their constructors, and
 * they fit wherever an F# function returning bool is taken.
 */
using System;
using Melronor.Core;
using Melronor.Host;
using Melronor.Ir;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Host {

public static partial class HostIntake {
  internal sealed partial class CurriedStringFuncThreeArgs : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> {
    /// <summary>
    /// Passes the argument to Inner and returns that partial result directly, with no further
    /// wrapper layer. The chain started by CurryFourArgs stops wrapping here, and the remaining two
    /// strings go straight to whatever Inner returned.
    /// </summary>
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20) {
      FSharpFunc<string, FSharpFunc<string, string>> cloB = Inner.Invoke(arg20);
      return cloB;
    }
  }

  /// <summary>
  /// Four-step curried wrapper: its Invoke applies the first string and hands the rest to
  /// CurriedStringFuncThreeArgs. The result after four strings equals InnerFunc applied to the same
  /// four strings in order.
  /// </summary>
  [System.Serializable]
  internal sealed class CurryFourArgs : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> {
    /// <summary>
    /// Hidden from debugger variable views; it is the function every call of Invoke is forwarded
    /// to, and the constructor sets it.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunc;

    /// <summary>
    /// Marked as non-user code so the debugger steps over this plain field store.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    internal CurryFourArgs(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10) {
      // InnerFunc runs as soon as the first string arrives rather than after all four, so any work
      // it does on partial application happens on each call of this Invoke.
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> cloB = InnerFunc.Invoke(arg10);
      return new CurriedStringFuncThreeArgs(cloB);
    }
  }

  /// <summary>
  /// Forwards one string to InnerFunc and returns the result unchanged; CurryTwoArgs produces it as
  /// the last layer of its chain.
  /// </summary>
  [System.Serializable]
  internal sealed class ForwardStringCallA : Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal ForwardStringCallA(FSharpFunc<string, string> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override string Invoke(string arg30) {
      return InnerFunc.Invoke(arg30);
    }
  }

  /// <summary>
  /// Middle layer of the CurryThreeArgsOuter chain: applies the second string and wraps the
  /// resulting one-argument function in ForwardStringCallA.
  /// </summary>
  [System.Serializable]
  internal sealed class CurryTwoArgs : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal CurryTwoArgs(FSharpFunc<string, FSharpFunc<string, string>> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override FSharpFunc<string, string> Invoke(string arg20) {
      FSharpFunc<string, string> cloB = InnerFunc.Invoke(arg20);
      return new ForwardStringCallA(cloB);
    }
  }

  /// <summary>
  /// Three-step wrapper. For strings a, b, c, Invoke(a).Invoke(b).Invoke(c) passes through
  /// CurryTwoArgs and ForwardStringCallA and returns exactly
  /// InnerFunc.Invoke(a).Invoke(b).Invoke(c).
  /// </summary>
  [System.Serializable]
  internal sealed class CurryThreeArgsOuter : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal CurryThreeArgsOuter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
      FSharpFunc<string, FSharpFunc<string, string>> cloB = InnerFunc.Invoke(arg10);
      return new CurryTwoArgs(cloB);
    }
  }

  /// <summary>
  /// Terminal forwarder of the CurryThreeArgsFirst chain; it adds nothing to the inner result.
  /// </summary>
  [System.Serializable]
  internal sealed class ForwardStringCallB : Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal ForwardStringCallB(FSharpFunc<string, string> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override string Invoke(string arg30) {
      return InnerFunc.Invoke(arg30);
    }
  }

  /// <summary>
  /// Takes the second string of the CurryThreeArgsFirst chain and wraps the function it gets back
  /// in ForwardStringCallB.
  /// </summary>
  [System.Serializable]
  internal sealed class CurryThreeArgsInner : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal CurryThreeArgsInner(FSharpFunc<string, FSharpFunc<string, string>> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override FSharpFunc<string, string> Invoke(string arg20) {
      FSharpFunc<string, string> cloB = InnerFunc.Invoke(arg20);
      return new ForwardStringCallB(cloB);
    }
  }

  /// <summary>
  /// Same shape as CurryThreeArgsOuter but built from other layers: the first string goes to
  /// InnerFunc here, the second to CurryThreeArgsInner, and the third to ForwardStringCallB.
  /// </summary>
  [System.Serializable]
  internal sealed class CurryThreeArgsFirst : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal CurryThreeArgsFirst(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
      FSharpFunc<string, FSharpFunc<string, string>> cloB = InnerFunc.Invoke(arg10);
      return new CurryThreeArgsInner(cloB);
    }
  }

  /// <summary>
  /// Last layer of the four-string chain from CurryFourArgsSecond; it receives the fourth argument.
  /// </summary>
  [System.Serializable]
  internal sealed class ForwardStringCallC : Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal ForwardStringCallC(FSharpFunc<string, string> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override string Invoke(string arg40) {
      return InnerFunc.Invoke(arg40);
    }
  }

  /// <summary>
  /// Third step of the CurryFourArgsSecond chain: applies the third string and wraps the result in
  /// ForwardStringCallC.
  /// </summary>
  [System.Serializable]
  internal sealed class CurryTwoArgsInner : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal CurryTwoArgsInner(FSharpFunc<string, FSharpFunc<string, string>> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override FSharpFunc<string, string> Invoke(string arg30) {
      FSharpFunc<string, string> cloB = InnerFunc.Invoke(arg30);
      return new ForwardStringCallC(cloB);
    }
  }

  /// <summary>
  /// Second step of the CurryFourArgsSecond chain. CurryFourArgsSecond creates it, and it hands its
  /// result on to CurryTwoArgsInner.
  /// </summary>
  [System.Serializable]
  internal sealed class CurryThreeArgsSecond : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal CurryThreeArgsSecond(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20) {
      FSharpFunc<string, FSharpFunc<string, string>> cloB = InnerFunc.Invoke(arg20);
      return new CurryTwoArgsInner(cloB);
    }
  }

  /// <summary>
  /// Four-step wrapper whose layers are separate objects: CurryThreeArgsSecond, CurryTwoArgsInner,
  /// then ForwardStringCallC. For a, b, c, d the result is
  /// InnerFunc.Invoke(a).Invoke(b).Invoke(c).Invoke(d), and a full application allocates three new
  /// wrappers along the way.
  /// </summary>
  [System.Serializable]
  internal sealed class CurryFourArgsSecond : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal CurryFourArgsSecond(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10) {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> cloB = InnerFunc.Invoke(arg10);
      return new CurryThreeArgsSecond(cloB);
    }
  }

  /// <summary>
  /// Final forwarder of the CurryThreeArgsThird chain; it returns the inner result unchanged.
  /// </summary>
  [System.Serializable]
  internal sealed class ForwardStringCallD : Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal ForwardStringCallD(FSharpFunc<string, string> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override string Invoke(string arg30) {
      return InnerFunc.Invoke(arg30);
    }
  }

  /// <summary>
  /// Second step of the CurryThreeArgsThird chain: applies the second string and wraps the result
  /// in ForwardStringCallD.
  /// </summary>
  [System.Serializable]
  internal sealed class CurryTwoArgsSecond : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal CurryTwoArgsSecond(FSharpFunc<string, FSharpFunc<string, string>> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override FSharpFunc<string, string> Invoke(string arg20) {
      FSharpFunc<string, string> cloB = InnerFunc.Invoke(arg20);
      return new ForwardStringCallD(cloB);
    }
  }

  /// <summary>
  /// Three-step wrapper whose layers are CurryTwoArgsSecond, then ForwardStringCallD.
  /// </summary>
  [System.Serializable]
  internal sealed class CurryThreeArgsThird : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal CurryThreeArgsThird(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
      FSharpFunc<string, FSharpFunc<string, string>> cloB = InnerFunc.Invoke(arg10);
      return new CurryTwoArgsSecond(cloB);
    }
  }

  /// <summary>
  /// Function bound to one ProductDecl, so every field mapped through it is tagged with that same
  /// product's name.
  /// </summary>
  [System.Serializable]
  internal sealed class ProductFieldToTuple : Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.ProductField, Tuple<string, FSharpOption<string>, string>> {
    /// <summary>
    /// The captured product; only its Name is read, once per mapped field.
    /// </summary>
    public Melronor.Core.ProductDecl Product;

    [System.Diagnostics.DebuggerNonUserCode]
    internal ProductFieldToTuple(Melronor.Core.ProductDecl Product) {
      this.Product = Product;
    }
    public override Tuple<string, FSharpOption<string>, string> Invoke(Melronor.Core.ProductField f) {
      // Only the first '=' counts. For TypeName "int = 0", eqIndex is 4, the text after it is "
      // 0", and trimming gives Some("0"). "a=b=c" yields Some("b=c"), and a TypeName ending in '='
      // yields Some("") rather than None.
      int eqIndex = f.TypeName.IndexOf('=');
      string func = f.Name;
      FSharpOption<string> typeRef;
      if (eqIndex >= 0) {
        string stc = f.TypeName.Substring(eqIndex + 1).Trim();
        typeRef = FSharpOption<string>.Some(stc);
      }
      else {
        // Null is how F# represents None for an option, so a TypeName with no '=' gives None as
        // the middle item, while the field name and product name are filled in either way.
        typeRef = null;
      }
      string func2 = Product.Name;
      // Tuple order is field name, optional text after '=', then product name. TupleNameMatcher2
      // reads Item1, so changing this order changes what that matcher compares.
      return Tuple.Create<string, FSharpOption<string>, string>(func, typeRef, func2);
    }
  }

  [System.Serializable]
  internal sealed class ProductFieldsMapper : Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.ProductDecl, FSharpList<Tuple<string, FSharpOption<string>, string>>> {
    /// <summary>
    /// A single shared instance; the class has no fields, so one object serves every call.
    /// </summary>
    internal static readonly HostIntake.ProductFieldsMapper Instance = new HostIntake.ProductFieldsMapper();

    [System.Diagnostics.DebuggerNonUserCode]
    internal ProductFieldsMapper() {
    }
    /// <summary>
    /// Creates a fresh ProductFieldToTuple bound to p and maps it over p.Fields, giving one tuple
    /// per field in the original order. A product with no fields yields an empty list.
    /// </summary>
    public override FSharpList<Tuple<string, FSharpOption<string>, string>> Invoke(Melronor.Core.ProductDecl p) =>
      Microsoft.FSharp.Collections.ListModule.Map<Melronor.Core.ProductField, System.Tuple<string, Microsoft.FSharp.Core.FSharpOption<string>, string>>((Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.ProductField, System.Tuple<string, Microsoft.FSharp.Core.FSharpOption<string>, string>>)new HostIntake.ProductFieldToTuple(p), p.Fields);
  }

  /// <summary>
  /// Predicate that is true only when a scoped variable's SystemName and its declaration's Name
  /// both equal the captured strings.
  /// </summary>
  [System.Serializable]
  internal sealed class ScopedVariableMatcher : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrScopedVariable, bool> {
    /// <summary>
    /// Comparison values captured at construction and read on every call.
    /// </summary>
    public string system;
    public string name;

    [System.Diagnostics.DebuggerNonUserCode]
    internal ScopedVariableMatcher(string system, string name) {
      this.system = system;
      this.name = name;
    }
    /// <summary>
    /// string.Equals here is ordinal and case-sensitive, and two nulls compare equal. Because of
    /// &amp;&amp;, the declaration name is read only when the system names already match.
    /// </summary>
    public override bool Invoke(Melronor.Ir.IrScopedVariable v) =>
      string.Equals(v.SystemName, system)
            && string.Equals(v.Declaration.Name, name);
  }

  /// <summary>
  /// Same test as ScopedVariableMatcher, applied to scoped observe entries instead of scoped
  /// variables.
  /// </summary>
  [System.Serializable]
  internal sealed class ScopedObserveMatcher : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrScopedObserve, bool> {
    public string system;
    public string name;

    [System.Diagnostics.DebuggerNonUserCode]
    internal ScopedObserveMatcher(string system, string name) {
      this.system = system;
      this.name = name;
    }
    /// <summary>
    /// Ordinal and case-sensitive, so "Sys" and "sys" count as different systems; the declaration
    /// is consulted only after SystemName matches.
    /// </summary>
    public override bool Invoke(Melronor.Ir.IrScopedObserve o) =>
      string.Equals(o.SystemName, system)
            && string.Equals(o.Declaration.Name, name);
  }

  /// <summary>
  /// Final forwarder of the CurryThreeArgsFourth chain.
  /// </summary>
  [System.Serializable]
  internal sealed class ForwardStringCallE : Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal ForwardStringCallE(FSharpFunc<string, string> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override string Invoke(string arg30) {
      return InnerFunc.Invoke(arg30);
    }
  }

  /// <summary>
  /// Second step of the CurryThreeArgsFourth chain: applies the second string and wraps the result
  /// in ForwardStringCallE.
  /// </summary>
  [System.Serializable]
  internal sealed class CurryTwoArgsThird : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal CurryTwoArgsThird(FSharpFunc<string, FSharpFunc<string, string>> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override FSharpFunc<string, string> Invoke(string arg20) {
      FSharpFunc<string, string> cloB = InnerFunc.Invoke(arg20);
      return new ForwardStringCallE(cloB);
    }
  }

  /// <summary>
  /// Three-step wrapper whose layers are CurryTwoArgsThird, then ForwardStringCallE.
  /// </summary>
  [System.Serializable]
  internal sealed class CurryThreeArgsFourth : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal CurryThreeArgsFourth(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
      FSharpFunc<string, FSharpFunc<string, string>> cloB = InnerFunc.Invoke(arg10);
      return new CurryTwoArgsThird(cloB);
    }
  }

  /// <summary>
  /// Forwarder for the second and last string of CurryThreeArgsFifth.
  /// </summary>
  [System.Serializable]
  internal sealed class ForwardStringCallF : Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal ForwardStringCallF(FSharpFunc<string, string> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override string Invoke(string arg20) {
      return InnerFunc.Invoke(arg20);
    }
  }

  /// <summary>
  /// Despite its name, this wrapper takes two strings, not three: the first goes to InnerFunc here
  /// and the second to ForwardStringCallF.
  /// </summary>
  [System.Serializable]
  internal sealed class CurryThreeArgsFifth : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal CurryThreeArgsFifth(FSharpFunc<string, FSharpFunc<string, string>> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override FSharpFunc<string, string> Invoke(string arg10) {
      FSharpFunc<string, string> cloB = InnerFunc.Invoke(arg10);
      return new ForwardStringCallF(cloB);
    }
  }

  /// <summary>
  /// Matches a field tuple by field name alone; the optional text and the product name are ignored,
  /// so equally named fields of different products all match.
  /// </summary>
  [System.Serializable]
  internal sealed class TupleNameMatcher2 : Microsoft.FSharp.Core.FSharpFunc<Tuple<string, FSharpOption<string>, string>, bool> {
    public string name;

    [System.Diagnostics.DebuggerNonUserCode]
    internal TupleNameMatcher2(string name) {
      this.name = name;
    }
    /// <summary>
    /// Item1 is the field name as ProductFieldToTuple places it; the comparison is ordinal and
    /// case-sensitive.
    /// </summary>
    public override bool Invoke(Tuple<string, FSharpOption<string>, string> tupIA) =>
      string.Equals(tupIA.Item1, name);
  }

  /// <summary>
  /// Final forwarder of the CurryThreeArgsSixth chain.
  /// </summary>
  [System.Serializable]
  internal sealed class ForwardStringCallG : Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal ForwardStringCallG(FSharpFunc<string, string> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override string Invoke(string arg30) {
      return InnerFunc.Invoke(arg30);
    }
  }

  /// <summary>
  /// Second step of the CurryThreeArgsSixth chain: applies the second string and wraps the result
  /// in ForwardStringCallG.
  /// </summary>
  [System.Serializable]
  internal sealed class CurryTwoArgsFourth : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal CurryTwoArgsFourth(FSharpFunc<string, FSharpFunc<string, string>> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override FSharpFunc<string, string> Invoke(string arg20) {
      FSharpFunc<string, string> cloB = InnerFunc.Invoke(arg20);
      return new ForwardStringCallG(cloB);
    }
  }

  /// <summary>
  /// Three-step wrapper whose layers are CurryTwoArgsFourth, then ForwardStringCallG.
  /// </summary>
  [System.Serializable]
  internal sealed class CurryThreeArgsSixth : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal CurryThreeArgsSixth(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
      FSharpFunc<string, FSharpFunc<string, string>> cloB = InnerFunc.Invoke(arg10);
      return new CurryTwoArgsFourth(cloB);
    }
  }

  /// <summary>
  /// Forwarder for the last string passed to CurryStepMid.
  /// </summary>
  [System.Serializable]
  internal sealed class ForwardStringCallH : Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal ForwardStringCallH(FSharpFunc<string, string> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override string Invoke(string arg30) {
      return InnerFunc.Invoke(arg30);
    }
  }

  /// <summary>
  /// Two-step wrapper: applies the first string to InnerFunc and wraps the returned function in
  /// ForwardStringCallH for the second.
  /// </summary>
  [System.Serializable]
  internal sealed class CurryStepMid : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal CurryStepMid(FSharpFunc<string, FSharpFunc<string, string>> InnerFunc) {
      this.InnerFunc = InnerFunc;
    }
    public override FSharpFunc<string, string> Invoke(string arg20) {
      // InnerFunc is called here with only the first string, so its partial application happens
      // before the second string is known.
      FSharpFunc<string, string> cloB = InnerFunc.Invoke(arg20);
      return new ForwardStringCallH(cloB);
    }
  }
}
}
