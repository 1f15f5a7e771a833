/*
 * Wraps curried F# functions over strings so that one argument is applied at each step, and
 * supplies small projection and predicate functions over the document types. Each two-level
 * wrapper applies its stored function to the first argument and wraps the partial result in a
 * forwarder that passes the second argument through unchanged. The three- and four-level chains
 * (buq, bvc, bvg) take off one argument per level in the same way, so the outer object given all
 * its arguments returns exactly what its stored function returns. Projection objects read one
 * member and live as static singletons. The predicates bvl and bvm capture a value at construction
 * and test each argument against it.
 */
using System;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Text.Json;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
namespace Melronor.Core;

public static partial class CoreEngine {
  /// <summary>
  /// Given pad, it invokes the stored curried function once and returns a new buk around the
  /// partial result. So buj(f).Invoke("p").Invoke("j") yields f("p")("j") unchanged, and a fresh
  /// buk is allocated on every call.
  /// </summary>
  [Serializable]
  internal sealed class buj : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo1;
    [DebuggerNonUserCode]
    internal buj(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
      this.clo1 = clo1;
    }
    /// <summary>
    /// Any exception or side effect of applying the first argument surfaces here, before the second
    /// argument exists, because clo1 runs eagerly rather than on the later call.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string pad) {
      FSharpFunc<string, string> a = clo1.Invoke(pad);
      return new buk(a);
    }
  }
  /// <summary>
  /// Final step shared by buj and bul: clo2 already holds the first argument, so Invoke only
  /// forwards json and returns its result as is.
  /// </summary>
  [Serializable]
  internal sealed class buk : FSharpFunc<string, string> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo2;
    [DebuggerNonUserCode]
    internal buk(FSharpFunc<string, string> clo2) {
      this.clo2 = clo2;
    }
    public override string Invoke(string json) {
      return clo2.Invoke(json);
    }
  }
  /// <summary>
  /// Same shape as buj, with the first argument named json; it also finishes in buk, so the two
  /// differ only in parameter naming.
  /// </summary>
  [Serializable]
  internal sealed class bul : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo1;
    [DebuggerNonUserCodeAttribute]
    internal bul(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
      this.clo1 = clo1;
    }
    public override FSharpFunc<string, string> Invoke(string json) {
      FSharpFunc<string, string> a = clo1.Invoke(json);
      return new buk(a);
    }
  }
  /// <summary>
  /// Forwarding end of the bun chain: it returns whatever clo2 returns for json, null included,
  /// without inspecting it.
  /// </summary>
  [Serializable]
  internal sealed class bum : FSharpFunc<string, string> {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo2;
    [DebuggerNonUserCodeAttribute]
    internal bum(FSharpFunc<string, string> clo2) {
      this.clo2 = clo2;
    }
    public override string Invoke(string json) {
      return clo2.Invoke(json);
    }
  }
  /// <summary>
  /// Applies json to clo1 and wraps the partial function in bum; the second argument reaches the
  /// stored function only when bum is invoked.
  /// </summary>
  [Serializable]
  internal sealed class bun : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo1;
    [DebuggerNonUserCodeAttribute]
    internal bun(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
      this.clo1 = clo1;
    }
    public override FSharpFunc<string, string> Invoke(string json) {
      FSharpFunc<string, string> a = clo1.Invoke(json);
      return new bum(a);
    }
  }
  /// <summary>
  /// Last link of the three-argument chain built by buq. clo3 already carries text and pad, so this
  /// call completes the application.
  /// </summary>
  [Serializable]
  internal sealed class buo : FSharpFunc<string, string> {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo3;
    [DebuggerNonUserCodeAttribute]
    internal buo(FSharpFunc<string, string> clo3) {
      this.clo3 = clo3;
    }
    public override string Invoke(string json) {
      return clo3.Invoke(json);
    }
  }
  /// <summary>
  /// Middle link of the three-argument chain. It receives pad after buq has supplied text, then
  /// defers the last argument to buo.
  /// </summary>
  [Serializable]
  internal sealed class bup : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo2;
    [DebuggerNonUserCodeAttribute]
    internal bup(FSharpFunc<string, FSharpFunc<string, string>> clo2) {
      this.clo2 = clo2;
    }
    public override FSharpFunc<string, string> Invoke(string pad) {
      FSharpFunc<string, string> a = clo2.Invoke(pad);
      return new buo(a);
    }
  }
  /// <summary>
  /// Entry of a three-argument chain. Trace: buq(f).Invoke("t") gives bup(f("t")); .Invoke("p")
  /// gives buo(f("t")("p")); .Invoke("j") returns f("t")("p")("j").
  /// </summary>
  [Serializable]
  internal sealed class buq : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;
    [DebuggerNonUserCodeAttribute]
    internal buq(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1) {
      this.clo1 = clo1;
    }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string text) {
      FSharpFunc<string, FSharpFunc<string, string>> a = clo1.Invoke(text);
      return new bup(a);
    }
  }
  /// <summary>
  /// Forwarder that ends the bus chain; text is the second argument here, after pad2 was applied by
  /// bus.
  /// </summary>
  [Serializable]
  internal sealed class bur : FSharpFunc<string, string> {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo2;
    [DebuggerNonUserCodeAttribute]
    internal bur(FSharpFunc<string, string> clo2) {
      this.clo2 = clo2;
    }
    public override string Invoke(string text) {
      return clo2.Invoke(text);
    }
  }
  /// <summary>
  /// Applies pad2 first, then wraps the result in bur. The argument order is therefore pad2 then
  /// text, the reverse of buw.
  /// </summary>
  [Serializable]
  internal sealed class bus : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo1;
    [DebuggerNonUserCodeAttribute]
    internal bus(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
      this.clo1 = clo1;
    }
    public override FSharpFunc<string, string> Invoke(string pad2) {
      FSharpFunc<string, string> a = clo1.Invoke(pad2);
      return new bur(a);
    }
  }
  /// <summary>
  /// Forwarder that ends the buu chain, passing pad to the function that already holds pad2.
  /// </summary>
  [Serializable]
  internal sealed class but : FSharpFunc<string, string> {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo2;
    [DebuggerNonUserCodeAttribute]
    internal but(FSharpFunc<string, string> clo2) {
      this.clo2 = clo2;
    }
    public override string Invoke(string pad) {
      return clo2.Invoke(pad);
    }
  }
  /// <summary>
  /// Applies pad2 and wraps the result in but. It has the same shape as bus, but the second
  /// argument is named pad rather than text.
  /// </summary>
  [Serializable]
  internal sealed class buu : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo1;
    [DebuggerNonUserCodeAttribute]
    internal buu(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
      this.clo1 = clo1;
    }
    public override FSharpFunc<string, string> Invoke(string pad2) {
      FSharpFunc<string, string> a = clo1.Invoke(pad2);
      return new but(a);
    }
  }
  /// <summary>
  /// Forwarder that ends the buw chain. clo2 already holds text, so this call supplies pad.
  /// </summary>
  [Serializable]
  internal sealed class buv : FSharpFunc<string, string> {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo2;
    [DebuggerNonUserCodeAttribute]
    internal buv(FSharpFunc<string, string> clo2) {
      this.clo2 = clo2;
    }
    public override string Invoke(string pad) {
      return clo2.Invoke(pad);
    }
  }
  /// <summary>
  /// Applies text first and wraps the result in buv. Callers must supply text before pad.
  /// </summary>
  [Serializable]
  internal sealed class buw : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo1;
    [DebuggerNonUserCodeAttribute]
    internal buw(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
      this.clo1 = clo1;
    }
    public override FSharpFunc<string, string> Invoke(string text) {
      FSharpFunc<string, string> a = clo1.Invoke(text);
      return new buv(a);
    }
  }
  /// <summary>
  /// Forwarder that ends the buy chain, supplying text after pad2.
  /// </summary>
  [Serializable]
  internal sealed class bux : FSharpFunc<string, string> {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo2;
    [DebuggerNonUserCodeAttribute]
    internal bux(FSharpFunc<string, string> clo2) {
      this.clo2 = clo2;
    }
    public override string Invoke(string text) {
      return clo2.Invoke(text);
    }
  }

  /// <summary>
  /// Applies pad2, then defers text to bux. Net result: buy(f).Invoke(a).Invoke(b) equals f(a)(b).
  /// </summary>
  [Serializable]
  internal sealed class buy : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo1;
    [DebuggerNonUserCodeAttribute]
    internal buy(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
      this.clo1 = clo1;
    }
    public override FSharpFunc<string, string> Invoke(string pad2) {
      FSharpFunc<string, string> a = clo1.Invoke(pad2);
      return new bux(a);
    }
  }
  /// <summary>
  /// Last link of the bvc chain. clo4 already holds three arguments, and pad is the fourth.
  /// </summary>
  [Serializable]
  internal sealed class buz : FSharpFunc<string, string> {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo4;
    [DebuggerNonUserCodeAttribute]
    internal buz(FSharpFunc<string, string> clo4) {
      this.clo4 = clo4;
    }
    public override string Invoke(string pad) {
      return clo4.Invoke(pad);
    }
  }
  /// <summary>
  /// Third link of the bvc chain: it supplies the third argument and wraps the result in buz.
  /// </summary>
  [Serializable]
  internal sealed class bva : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo3;
    [DebuggerNonUserCodeAttribute]
    internal bva(FSharpFunc<string, FSharpFunc<string, string>> clo3) {
      this.clo3 = clo3;
    }
    public override FSharpFunc<string, string> Invoke(string text) {
      FSharpFunc<string, string> a = clo3.Invoke(text);
      return new buz(a);
    }
  }
  /// <summary>
  /// Second link of the bvc chain: it supplies the second text argument and wraps the result in
  /// bva.
  /// </summary>
  [Serializable]
  internal sealed class bvb : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2;
    [DebuggerNonUserCodeAttribute]
    internal bvb(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2) {
      this.clo2 = clo2;
    }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string text) {
      FSharpFunc<string, FSharpFunc<string, string>> a = clo2.Invoke(text);
      return new bva(a);
    }
  }
  /// <summary>
  /// Entry of a four-argument chain. Trace: bvc(f).Invoke("a") gives bvb; .Invoke("b") gives bva;
  /// .Invoke("c") gives buz; .Invoke("p") returns f("a")("b")("c")("p"). The first three arguments
  /// are all named text.
  /// </summary>
  [Serializable]
  internal sealed class bvc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1;
    [DebuggerNonUserCodeAttribute]
    internal bvc(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1) {
      this.clo1 = clo1;
    }
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string text) {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> a = clo1.Invoke(text);
      return new bvb(a);
    }
  }
  /// <summary>
  /// Last link of the bvg chain; all four of its arguments are named text.
  /// </summary>
  [Serializable]
  internal sealed class bvd : FSharpFunc<string, string> {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo4;
    [DebuggerNonUserCodeAttribute]
    internal bvd(FSharpFunc<string, string> clo4) {
      this.clo4 = clo4;
    }
    public override string Invoke(string text) {
      return clo4.Invoke(text);
    }
  }
  /// <summary>
  /// Third link of the bvg chain: it applies one more text and wraps the result in bvd.
  /// </summary>
  [Serializable]
  internal sealed class bve : FSharpFunc<string, FSharpFunc<string, string>> {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo3;
    [DebuggerNonUserCodeAttribute]
    internal bve(FSharpFunc<string, FSharpFunc<string, string>> clo3) {
      this.clo3 = clo3;
    }
    public override FSharpFunc<string, string> Invoke(string text) {
      FSharpFunc<string, string> a = clo3.Invoke(text);
      return new bvd(a);
    }
  }
  /// <summary>
  /// Second link of the bvg chain: it applies the second text and wraps the result in bve.
  /// </summary>
  [Serializable]
  internal sealed class bvf : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2;
    [DebuggerNonUserCodeAttribute]
    internal bvf(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2) {
      this.clo2 = clo2;
    }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string text) {
      FSharpFunc<string, FSharpFunc<string, string>> a = clo2.Invoke(text);
      return new bve(a);
    }
  }
  /// <summary>
  /// Entry of the other four-argument chain. It matches bvc except that the fourth argument is
  /// named text and the chain ends in bvd instead of buz.
  /// </summary>
  [Serializable]
  internal sealed class bvg : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1;
    [DebuggerNonUserCodeAttribute]
    internal bvg(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1) {
      this.clo1 = clo1;
    }
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string text) {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> a = clo1.Invoke(text);
      return new bvf(a);
    }
  }
  /// <summary>
  /// Projection from a source context to its declared links, keyed by a name with an optional
  /// second name. It returns the map itself without copying or filtering.
  /// </summary>
  [Serializable]
  internal sealed class bvh : FSharpFunc<SdfSourceContext, FSharpMap<Tuple<string, FSharpOption<string>>, FSharpList<CausalLink>>> {
    [DebuggerNonUserCode]
    internal bvh() {
    }
    public override FSharpMap<Tuple<string, FSharpOption<string>>, FSharpList<CausalLink>> Invoke(SdfSourceContext ctx) {
      return ctx.DeclaredLinks;
    }
    /// <summary>
    /// Shared instance; the class holds no state, so one object serves every caller.
    /// </summary>
    internal static readonly bvh ekn = new bvh();
  }
  /// <summary>
  /// Projection returning the context's declared mutexes under the same tuple key shape as bvh.
  /// </summary>
  [Serializable]
  internal sealed class bvi : FSharpFunc<SdfSourceContext, FSharpMap<Tuple<string, FSharpOption<string>>, FSharpList<MutexPair>>> {
    [DebuggerNonUserCode]
    internal bvi() {
    }
    public override FSharpMap<Tuple<string, FSharpOption<string>>, FSharpList<MutexPair>> Invoke(SdfSourceContext ctx) {
      return ctx.DeclaredMutexes;
    }
    internal static readonly bvi eko = new bvi();
  }
  /// <summary>
  /// Projection returning the context's declared zone mutexes, with the same key shape as bvh and
  /// bvi.
  /// </summary>
  [Serializable]
  internal sealed class bvj : FSharpFunc<SdfSourceContext, FSharpMap<Tuple<string, FSharpOption<string>>, FSharpList<ZoneMutexDecl>>> {
    [DebuggerNonUserCode]
    internal bvj() {
    }
    public override FSharpMap<Tuple<string, FSharpOption<string>>, FSharpList<ZoneMutexDecl>> Invoke(SdfSourceContext ctx) {
      return ctx.DeclaredZoneMutexes;
    }
    internal static readonly bvj ekp = new bvj();
  }
  /// <summary>
  /// Projection from a work declaration to its Name, held as the singleton ekq.
  /// </summary>
  [Serializable]
  internal sealed class bvk : FSharpFunc<WorkDecl, string> {
    [DebuggerNonUserCode]
    internal bvk() {
    }
    public override string Invoke(WorkDecl w) {
      return w.Name;
    }
    internal static readonly bvk ekq = new bvk();
  }

  /// <summary>
  /// Predicate that matches declarations by name against the captured s. Static string.Equals is
  /// ordinal and case-sensitive, so "Pump" and "pump" differ, while two null names match.
  /// </summary>
  [Serializable]
  internal sealed class bvl : FSharpFunc<SystemDecl, bool> {
    public SystemDecl s;
    [DebuggerNonUserCodeAttribute]
    internal bvl(SystemDecl s) {
      this.s = s;
    }
    /// <summary>
    /// Compares only Name; declarations that differ in any other member still count as equal here.
    /// </summary>
    public override bool Invoke(SystemDecl original) {
      return string.Equals(original.Name, s.Name);
    }
  }
  /// <summary>
  /// Predicate bound to one document: the reserved names depend on that document's schema.
  /// </summary>
  [Serializable]
  internal sealed class bvm : FSharpFunc<string, bool> {
    public SdfDocument sdf;
    [DebuggerNonUserCodeAttribute]
    internal bvm(SdfDocument sdf) {
      this.sdf = sdf;
    }
    /// <summary>
    /// Returns true when the name is empty, or is a valid identifier that the document does not
    /// reserve.
    /// </summary>
    public override bool Invoke(string name) {
      if (string.Equals(name, "")) {
        return true;
      }
      // The pattern needs a first character that is a word character but not a digit, followed
      // only by word characters. "a1" and "_x" match; "1a", "a-b" and "a b" fail. A null name
      // passes the check above and makes Regex.IsMatch throw ArgumentNullException.
      if (Regex.IsMatch(name, "^[^\\W\\d][\\w]*$") && GuardExpressions.isValidUnquotedIdent(name)) {
        // A valid name is accepted only if it is not reserved under the document's schema.
        return !CoreEngine.isReservedName(sdf, name);
      }
      // Anything that fails either check is rejected, even when it is not reserved.
      return false;
    }
  }
  /// <summary>
  /// Forwarder for a function from an int index; it returns clo2's result for wgIdx unchanged.
  /// </summary>
  [Serializable]
  internal sealed class bvn : FSharpFunc<int, string> {
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> clo2;
    [DebuggerNonUserCodeAttribute]
    internal bvn(FSharpFunc<int, string> clo2) {
      this.clo2 = clo2;
    }
    public override string Invoke(int wgIdx) {
      return clo2.Invoke(wgIdx);
    }
  }
  [Serializable]
  internal sealed partial class bvo : FSharpFunc<string, FSharpFunc<int, string>> {
    /// <summary>
    /// Curried function taking a string and then an int; its inner type is the one bvn forwards.
    /// </summary>
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> clo1;
    [DebuggerNonUserCodeAttribute]
    internal bvo(FSharpFunc<string, FSharpFunc<int, string>> clo1) {
      this.clo1 = clo1;
    }
  }
}
