/*
 * Helpers for expanding indexed selectors, written as F# function objects that capture their
 * inputs when built. fp and fq rewrite a call binding's text fields through substituteV1Text using
 * a map from names to integers. fu and gh list the indices 1..Size of a dimension. gb turns one
 * selector spec into a list of indices, either directly or through resolveSelector. The predicates
 * pick works by name. gq, gs and gu check that an expanded reference gives each forAll symbol a
 * single number before gv rebuilds an endpoint item from it. The stateless classes each keep one
 * static instance for reuse.
 */
#nullable enable

using System;

namespace Melronor.Core {
  public static partial class CoreEngine {
    /// <summary>
    /// Maps each string through substituteV1Text using the map and mode it captured. fq builds one
    /// in V1IoSpec mode to rewrite every entry of a binding's IoSpecs.
    /// </summary>
    [Serializable]
    internal sealed class fp : Microsoft.FSharp.Core.FSharpFunc<string, string> {
      /// <summary>
      /// Name-to-integer bindings, passed unchanged to substituteV1Text on every call.
      /// </summary>
      public Microsoft.FSharp.Collections.FSharpMap<string, int> bmap;
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public CoreEngine.V1SubstMode mode;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal fp(Microsoft.FSharp.Collections.FSharpMap<string, int> bmap, CoreEngine.V1SubstMode mode) {
        this.bmap = bmap;
        this.mode = mode;
      }
      public override string Invoke(string text) {
        return CoreEngine.substituteV1Text(bmap, mode, text);
      }
    }
    /// <summary>
    /// Rebuilds a CallBindingDecl with its text fields substituted and its other fields copied.
    /// TargetRef and PredecessorTargets use V1BracketOnly mode. WhenExpr and WhileExpr go through
    /// the captured substExpr. Interlocks go through V1InlineInterlockSubstitution. IoSpecs use
    /// V1IoSpec mode.
    /// </summary>
    [Serializable]
    internal sealed class fq : Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.CallBindingDecl, global::Melronor.Core.CallBindingDecl> {
      public Microsoft.FSharp.Collections.FSharpMap<string, int> bmap;
      /// <summary>
      /// Rewrites an optional expression. How None is handled depends on the function supplied by
      /// the caller.
      /// </summary>
      public Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpOption<string>, Microsoft.FSharp.Core.FSharpOption<string>> substExpr;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal fq(Microsoft.FSharp.Collections.FSharpMap<string, int> bmap, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpOption<string>, Microsoft.FSharp.Core.FSharpOption<string>> substExpr) {
        this.bmap = bmap;
        this.substExpr = substExpr;
      }
      public override global::Melronor.Core.CallBindingDecl Invoke(global::Melronor.Core.CallBindingDecl cb) {
        int index = cb.CallIndex;
        // The target is substituted eagerly here. The predecessor targets are mapped element by
        // element with the same mode through V1TextMapping.
        string target = CoreEngine.substituteV1Text(bmap, CoreEngine.V1SubstMode.V1BracketOnly, cb.TargetRef);
        // This local mode is used twice. It holds V1BracketOnly when the V1TextMapping below is
        // built. It is then reassigned to V1IoSpec before fp is built. The enum is passed by
        // value, so the later reassignment does not change the mapping built first.
        CoreEngine.V1SubstMode mode = CoreEngine.V1SubstMode.V1BracketOnly;
        Microsoft.FSharp.Collections.FSharpList<string> args = Microsoft.FSharp.Collections.ListModule.Map<string, string>((Microsoft.FSharp.Core.FSharpFunc<string, string>)new CoreEngine.V1TextMapping(bmap, mode), cb.PredecessorTargets);
        // PredecessorCallIndices, ReuseCompleted, the action and sensing policies and ContactOpt
        // are copied as they are. Only text-bearing fields are substituted.
        Microsoft.FSharp.Collections.FSharpList<int> indices = cb.PredecessorCallIndices;
        bool flag = cb.ReuseCompleted;
        Microsoft.FSharp.Core.FSharpOption<string> firstExpr = this.substExpr.Invoke(cb.WhenExpr);
        Microsoft.FSharp.Core.FSharpOption<string> secondExpr = this.substExpr.Invoke(cb.WhileExpr);
        Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.InterlockDecl> interlocks = Microsoft.FSharp.Collections.ListModule.Map<global::Melronor.Core.InterlockDecl, global::Melronor.Core.InterlockDecl>((Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.InterlockDecl, global::Melronor.Core.InterlockDecl>)new CoreEngine.V1InlineInterlockSubstitution(bmap), cb.Interlocks);
        Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.ActionPolicy> actionPolicy = cb.ActionOpt;
        Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.SensingPolicy> sensingPolicy = cb.SensingOpt;
        Microsoft.FSharp.Core.FSharpOption<string> note = cb.ContactOpt;
        // Must come after the predecessor mapping is built and before fp is built, so that IoSpecs
        // alone get V1IoSpec treatment.
        mode = CoreEngine.V1SubstMode.V1IoSpec;
        // The arguments follow CallBindingDecl's constructor order, with the mapped IoSpecs last.
        // If a field is added there, this call must change with it.
        return new global::Melronor.Core.CallBindingDecl(index, target, args, indices, flag, firstExpr, secondExpr, interlocks, actionPolicy, sensingPolicy, note, Microsoft.FSharp.Collections.ListModule.Map<string, string>((Microsoft.FSharp.Core.FSharpFunc<string, string>)new CoreEngine.fp(bmap, mode), cb.IoSpecs));
      }
    }
    /// <summary>
    /// Formats an int with the invariant culture, so the digits do not depend on the machine's
    /// locale; for example, 12 becomes "12". fx, gf and gk do the same.
    /// </summary>
    [Serializable]
    internal sealed class fr : Microsoft.FSharp.Core.FSharpFunc<int, string> {
      /// <summary>
      /// Shared instance; the class holds no state.
      /// </summary>
      internal static readonly CoreEngine.fr dxx = new CoreEngine.fr();
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal fr() {
      }
      public override string Invoke(int value) {
        return System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
      }
    }
    /// <summary>
    /// True only when the work's name equals the captured name and the work has at least one
    /// dimension. A non-null TailOrNull marks a non-empty F# list.
    /// </summary>
    [Serializable]
    internal sealed class ft : Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.WorkDecl, bool> {
      public string name;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ft(string name) {
        this.name = name;
      }
      public override bool Invoke(global::Melronor.Core.WorkDecl w) {
        // Operators.Equals compares the strings structurally, which means ordinal and
        // case-sensitive.
        if (global::Microsoft.FSharp.Core.Operators .Equals(w.Name, this.name)) 
          return (object) w.Dimensions.TailOrNull != null; 
        else return false;
      }
    }
    /// <summary>
    /// Lists the dimension's indices starting at 1. For Size 3 it gives [1; 2; 3]. A Size of 0 or
    /// below gives an empty list.
    /// </summary>
    [Serializable]
    internal sealed class fu : Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.DimensionDecl, Microsoft.FSharp.Collections.FSharpList<int>> {
      internal static readonly CoreEngine.fu dxy = new CoreEngine.fu();
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal fu() {
      }
      public override Microsoft.FSharp.Collections.FSharpList<int> Invoke(global::Melronor.Core.DimensionDecl d) {
        int size = d.Size;
        // Size minus 1 plus 1 is worked in 64 bits, so the count equals Size. It is clamped to 0
        // when Size is below 1, and then the loop never runs.
        ulong total = System.Convert.ToUInt64((size < 1) ? 0L : (size - 1 + 1L));
        Microsoft.FSharp.Core.CompilerServices.ListCollector<int> collector = new Microsoft.FSharp.Core.CompilerServices.ListCollector<int>();
        ulong step = 0UL;
        int value = 1;
        for (; step < total; step++) {
          collector.Add(value);
          value += 1;
        }
        return collector.Close();
      }
    }
    /// <summary>
    /// Forwards each call to the wrapped one-argument function without changing its result.
    /// </summary>
    [Serializable]
    internal sealed class fv : Microsoft.FSharp.Core.FSharpFunc<string, string> {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, string> clo2;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal fv(Microsoft.FSharp.Core.FSharpFunc<string, string> clo2) {
        this.clo2 = clo2;
      }
      public override string Invoke(string arg20) {
        return this.clo2.Invoke(arg20);
      }
    }
    /// <summary>
    /// Applies a curried two-string function to its first argument and wraps the partial result in
    /// fv. The second argument is supplied later. gd with ge, and gi with gj, pair up the same way.
    /// </summary>
    [Serializable]
    internal sealed class fw : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal fw(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) {
        this.clo1 = clo1;
      }
      public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
        Microsoft.FSharp.Core.FSharpFunc<string, string> inner = this.clo1.Invoke(arg10);
        return new CoreEngine.fv(inner);
      }
    }
    [Serializable]
    internal sealed class fx : Microsoft.FSharp.Core.FSharpFunc<int, string> {
      /// <summary>
      /// Shared instance of the same invariant-culture formatter as fr.
      /// </summary>
      internal static readonly CoreEngine.fx dxz = new CoreEngine.fx();
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal fx() {
      }
      public override string Invoke(int value) {
        return System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
      }
    }
    /// <summary>
    /// Matches on the name alone. Unlike ft, it does not require the work to have dimensions.
    /// </summary>
    [Serializable]
    internal sealed class fy : Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.WorkDecl, bool> {
      public string baseName;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal fy(string baseName) {
        this.baseName = baseName;
      }
      public override bool Invoke(global::Melronor.Core.WorkDecl w) {
        return global::Microsoft.FSharp.Core.Operators .Equals(w.Name, this.baseName);
      }
    }
    /// <summary>
    /// True for the dimension whose VarName equals the captured spec exactly, with no trimming.
    /// </summary>
    [Serializable]
    internal sealed class fz : Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.DimensionDecl, bool> {
      public string spec;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal fz(string spec) {
        this.spec = spec;
      }
      public override bool Invoke(global::Melronor.Core.DimensionDecl d) {
        return global::Microsoft.FSharp.Core.Operators .Equals(d.VarName, this.spec);
      }
    }
    /// <summary>
    /// Gives the first dimension of a work whose VarName equals spec, or None when there is none.
    /// </summary>
    [Serializable]
    internal sealed class ga : Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.WorkDecl, Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.DimensionDecl>> {
      public string spec;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ga(string spec) {
        this.spec = spec;
      }
      public override Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.DimensionDecl> Invoke(global::Melronor.Core.WorkDecl w) {
        return Microsoft.FSharp.Collections.ListModule.TryFind<global::Melronor.Core.DimensionDecl>((Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.DimensionDecl, bool>)new CoreEngine.fz(this.spec), w.Dimensions);
      }
    }
    /// <summary>
    /// Turns a selector spec for dimension dimIdx into the indices it selects. Explicit ranges and
    /// counts are handled here, and any other text goes to resolveSelector with the same bound.
    /// </summary>
    [Serializable]
    internal sealed class gb : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, string, Microsoft.FSharp.Collections.FSharpList<int>> {
      public Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.WorkDecl> works;
      public Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.WorkDecl> workOpt;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal gb(Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.WorkDecl> works, Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.WorkDecl> workOpt) {
        this.works = works;
        this.workOpt = workOpt;
      }
      public override Microsoft.FSharp.Collections.FSharpList<int> Invoke(int dimIdx, string spec) {
        // The upper bound is the Size of the chosen work's dimension at dimIdx when such a work
        // and dimension exist. Otherwise the fixed fallback of 10000 is used.
        int maxIndex;
        if ((object) this.workOpt != null && dimIdx < this.workOpt.Value.Dimensions.Length)
          maxIndex = this.workOpt.Value.Dimensions[dimIdx].Size;
        else
          maxIndex = 10000;
        // The range form is two digit runs joined by ".." or "=>", with optional whitespace, and
        // it must fill the whole spec. The count form is an identifier, a colon and digits. Both
        // patterns are tested on every call, even when the first one matches.
        global::System.Text.RegularExpressions.Match rangeMatch = System.Text.RegularExpressions.Regex.Match(spec, "^(\\d+)\\s*(?:\\.\\.|=>)\\s*(\\d+)$");
        global::System.Text.RegularExpressions.Match countMatch = System.Text.RegularExpressions.Regex.Match(spec, "^[A-Za-z_][A-Za-z0-9_]*\\s*:\\s*(\\d+)$");
        if (rangeMatch.Success) {
          int from = 0;
          int to = 0;
          // Both ends must parse, which fails on int overflow. Both must lie in 1..maxIndex, and
          // the span must be at most 10000. If any check fails, the result is an empty list and
          // resolveSelector is not tried.
          if (int.TryParse(rangeMatch.Groups[1].Value, out from) && int.TryParse(rangeMatch.Groups[2].Value, out to)
              && from >= 1 && to >= 1 && from <= maxIndex && to <= maxIndex && global::System.Math.Abs(to - from) <= 10000) {
            Microsoft.FSharp.Core.CompilerServices.ListCollector<int> collector = default(Microsoft.FSharp.Core.CompilerServices.ListCollector<int>);
            // Ascending specs count up and descending ones count down, ends included. With
            // maxIndex 5, "2..4" gives [2; 3; 4] and "5=>3" gives [5; 4; 3].
            if (from <= to) {
              int count = to - from + 1;
              for (int step = 0; step < count; step++)
                collector.Add(from + step);
            } else {
              int count = from - to + 1;
              for (int step = 0; step < count; step++)
                collector.Add(from - step);
            }
            return collector.Close();
          }
          return Microsoft.FSharp.Collections.FSharpList<int>.Empty;
        }
        if (countMatch.Success) {
          int limit = 0;
          // The identifier is ignored and only the number counts. With maxIndex 5, "i: 3" gives
          // [1; 2; 3], while "i: 0" or "i: 9" gives an empty list.
          if (int.TryParse(countMatch.Groups[1].Value, out limit) && limit >= 1 && limit <= maxIndex) {
            Microsoft.FSharp.Core.CompilerServices.ListCollector<int> collector = default(Microsoft.FSharp.Core.CompilerServices.ListCollector<int>);
            for (int step = 0; step < limit; step++)
              collector.Add(step + 1);
            return collector.Close();
          }
          return Microsoft.FSharp.Collections.FSharpList<int>.Empty;
        }
        // Any spec that is neither a range nor a count, such as a plain index or a symbol, is
        // resolved by resolveSelector against the works and the same maxIndex.
        return CoreEngine.resolveSelector(this.works, this.workOpt, dimIdx, spec, maxIndex);
      }
    }
    /// <summary>
    /// True for a list with at least one element, since an empty F# list has a null tail.
    /// </summary>
    [Serializable]
    internal sealed class gc : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, bool> {
      internal static readonly CoreEngine.gc dya = new CoreEngine.gc();
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal gc() {
      }
      public override bool Invoke(Microsoft.FSharp.Collections.FSharpList<int> lst) {
        return (object) lst.TailOrNull != null;
      }
    }
    [Serializable]
    internal sealed class gd : Microsoft.FSharp.Core.FSharpFunc<string, string> {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, string> clo2;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal gd(Microsoft.FSharp.Core.FSharpFunc<string, string> clo2) {
        this.clo2 = clo2;
      }
      public override string Invoke(string arg20) {
        return this.clo2.Invoke(arg20);
      }
    }
    [Serializable]
    internal sealed class ge : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ge(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) {
        this.clo1 = clo1;
      }
      public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
        Microsoft.FSharp.Core.FSharpFunc<string, string> inner = this.clo1.Invoke(arg10);
        return new CoreEngine.gd(inner);
      }
    }
    [Serializable]
    internal sealed class gf : Microsoft.FSharp.Core.FSharpFunc<int, string> {
      internal static readonly CoreEngine.gf dyb = new CoreEngine.gf();
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal gf() {
      }
      public override string Invoke(int value) {
        return System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
      }
    }
    /// <summary>
    /// Same test as ft: the name equals refStr and the work has at least one dimension.
    /// </summary>
    [Serializable]
    internal sealed class gg : Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.WorkDecl, bool> {
      public string refStr;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal gg(string refStr) {
        this.refStr = refStr;
      }
      public override bool Invoke(global::Melronor.Core.WorkDecl w) {
        if (global::Microsoft.FSharp.Core.Operators .Equals(w.Name, this.refStr)) 
          return (object) w.Dimensions.TailOrNull != null; 
        else return false;
      }
    }
    /// <summary>
    /// Same enumeration as fu. Size 4 gives [1; 2; 3; 4], and a Size below 1 gives an empty list.
    /// </summary>
    [Serializable]
    internal sealed class gh : Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.DimensionDecl, Microsoft.FSharp.Collections.FSharpList<int>> {
      internal static readonly CoreEngine.gh dyc = new CoreEngine.gh();
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal gh() {
      }
      public override Microsoft.FSharp.Collections.FSharpList<int> Invoke(global::Melronor.Core.DimensionDecl d) {
        int size = d.Size;
        ulong total = System.Convert.ToUInt64((size < 1) ? 0L : (size - 1 + 1L));
        Microsoft.FSharp.Core.CompilerServices.ListCollector<int> collector = new Microsoft.FSharp.Core.CompilerServices.ListCollector<int>();
        ulong step = 0UL;
        int value = 1;
        for (; step < total; step++) {
          collector.Add(value);
          value += 1;
        }
        return collector.Close();
      }
    }
    [Serializable]
    internal sealed class gi : Microsoft.FSharp.Core.FSharpFunc<string, string> {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, string> clo2;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal gi(Microsoft.FSharp.Core.FSharpFunc<string, string> clo2) {
        this.clo2 = clo2;
      }
      public override string Invoke(string arg20) {
        return this.clo2.Invoke(arg20);
      }
    }
    [Serializable]
    internal sealed class gj : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal gj(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1) {
        this.clo1 = clo1;
      }
      public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10) {
        Microsoft.FSharp.Core.FSharpFunc<string, string> inner = this.clo1.Invoke(arg10);
        return new CoreEngine.gi(inner);
      }
    }
    [Serializable]
    internal sealed class gk : Microsoft.FSharp.Core.FSharpFunc<int, string> {
      internal static readonly CoreEngine.gk dyd = new CoreEngine.gk();
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal gk() {
      }
      public override string Invoke(int value) {
        return System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
      }
    }
    /// <summary>
    /// A pair is accepted when the symbol is not bound in rightBindings, or when it is bound to the
    /// same value. With {i→2}, the pair (i, 2) passes, (i, 3) fails and (j, 7) passes.
    /// </summary>
    [Serializable]
    internal sealed class gl : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<string, int, bool> {
      public Microsoft.FSharp.Collections.FSharpMap<string, int> rightBindings;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal gl(Microsoft.FSharp.Collections.FSharpMap<string, int> rightBindings) {
        this.rightBindings = rightBindings;
      }
      public override bool Invoke(string symbol, int value) {
        Microsoft.FSharp.Core.FSharpOption<int> bound = Microsoft.FSharp.Collections.MapModule.TryFind<string, int>(symbol, this.rightBindings);
        if ((object) bound != null) {
          return value == bound.Value;
        }
        return true;
      }
    }
    /// <summary>
    /// Folder step that adds one binding to the accumulated map. Map.Add replaces an existing key,
    /// so later pairs win; folding (i, 2) into {i→1} gives {i→2}.
    /// </summary>
    [Serializable]
    internal sealed class gm : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Microsoft.FSharp.Collections.FSharpMap<string, int>, string, int, Microsoft.FSharp.Collections.FSharpMap<string, int>> {
      internal static readonly CoreEngine.gm dye = new CoreEngine.gm();
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal gm() {
      }
      public override Microsoft.FSharp.Collections.FSharpMap<string, int> Invoke(Microsoft.FSharp.Collections.FSharpMap<string, int> acc, string k, int v) {
        return acc.Add(k, v);
      }
    }
    /// <summary>A selector that binds a set of indices by name (a forAll selector, see ForAllSelector).</summary>
    internal static bool isSetSelectorToken(string value) {
      // Tests the raw value without trimming, unlike tryExtractSymbolSelector, so surrounding
      // spaces are left for ForAllSelector to judge.
      return ForAllSelector.Instance.Invoke(value);
    }

    /// <summary>The bound name of a forAll selector; None for an index, a range or the legacy star.</summary>
    internal static Microsoft.FSharp.Core.FSharpOption<string> tryExtractSymbolSelector(string spec) {
      // Trimming first lets padded specs match. The returned symbol is the trimmed text: " i "
      // gives Some "i" if ForAllSelector accepts "i".
      string s = spec.Trim();
      return ForAllSelector.Instance.Invoke(s) ? Microsoft.FSharp.Core.FSharpOption<string>.Some(s) : null;
    }

    /// <summary>
    /// Function-object form of isSetSelectorToken, passing the value through without trimming.
    /// </summary>
    [Serializable]
    internal sealed class gn : Microsoft.FSharp.Core.FSharpFunc<string, bool> {
      internal static readonly CoreEngine.gn dyf = new CoreEngine.gn();
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal gn() {
      }
      public override bool Invoke(string value) {
        return CoreEngine.isSetSelectorToken(value);
      }
    }
    /// <summary>
    /// Same test as ft: the name equals declaredName and the work has at least one dimension.
    /// </summary>
    [Serializable]
    internal sealed class go : Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.WorkDecl, bool> {
      public string declaredName;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal go(string declaredName) {
        this.declaredName = declaredName;
      }
      public override bool Invoke(global::Melronor.Core.WorkDecl work) {
        if (global::Microsoft.FSharp.Core.Operators .Equals(work.Name, this.declaredName)) 
          return (object) work.Dimensions.TailOrNull != null; 
        else return false;
      }
    }
    /// <summary>
    /// True when the trimmed spec is a forAll selector, that is, when tryExtractSymbolSelector
    /// returns Some.
    /// </summary>
    [Serializable]
    internal sealed class gp : Microsoft.FSharp.Core.FSharpFunc<string, bool> {
      internal static readonly CoreEngine.gp dyg = new CoreEngine.gp();
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal gp() {
      }
      public override bool Invoke(string s) {
        return (object) CoreEngine.tryExtractSymbolSelector(s) != null;
      }
    }
    /// <summary>
    /// Pairs a declared spec with the matching selector text of an expanded reference. It gives
    /// (symbol, number) only when the spec is a forAll selector and the text parses as an int.
    /// Otherwise it gives None, so List.choose drops the position; for example, text "x" never
    /// yields a pair.
    /// </summary>
    [Serializable]
    internal sealed class gq : Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string>, Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, int>>> {
      internal static readonly CoreEngine.gq dyh = new CoreEngine.gq();
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal gq() {
      }
      public override Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, int>> Invoke(global::System.Tuple<string, string> tupledArg) {
        string spec = tupledArg.Item1; string text = tupledArg.Item2; Microsoft.FSharp.Core.FSharpOption<string> symbol = CoreEngine.tryExtractSymbolSelector(spec); int number; bool parsed = System.Int32.TryParse(text, out number);
        if ((object) symbol != null) {
          if (parsed) {
            return Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, int>>.Some(new global::System.Tuple<string, int>(symbol.Value, number));
          }
        }
        return null;
      }
    }
    /// <summary>
    /// Takes the number from a (symbol, number) pair.
    /// </summary>
    [Serializable]
    internal sealed class gr : Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, int>, int> {
      internal static readonly CoreEngine.gr dyi = new CoreEngine.gr();
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal gr() {
      }
      public override int Invoke(global::System.Tuple<string, int> tupledArg) {
        return tupledArg.Item2;
      }
    }
    /// <summary>
    /// A symbol's group is consistent when its numbers reduce to exactly one distinct value.
    /// GroupBy never produces an empty group, so Length 1 means every occurrence agrees.
    /// </summary>
    [Serializable]
    internal sealed class gs : Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, int>>>, bool> {
      internal static readonly CoreEngine.gs dyj = new CoreEngine.gs();
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal gs() {
      }
      public override bool Invoke(global::System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, int>>> tupledArg) {
        Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, int>> group = tupledArg.Item2;
        return Microsoft.FSharp.Collections.ListModule.Distinct<int>(Microsoft.FSharp.Collections.ListModule.Map<global::System.Tuple<string, int>, int>((Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, int>, int>)CoreEngine.gr.dyi, group)).Length == 1;
      }
    }
    /// <summary>
    /// Key selector that groups pairs by symbol name.
    /// </summary>
    [Serializable]
    internal sealed class gt : Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, int>, string> {
      internal static readonly CoreEngine.gt dyk = new CoreEngine.gt();
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal gt() {
      }
      public override string Invoke(global::System.Tuple<string, int> tupledArg) {
        return tupledArg.Item1;
      }
    }
    /// <summary>
    /// Checks one expanded reference against the captured specs. It gives the reference with its
    /// symbol bindings, or None when a symbol is given two different numbers.
    /// </summary>
    [Serializable]
    internal sealed class gu : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, Microsoft.FSharp.Collections.FSharpMap<string, int>>>> {
      public Microsoft.FSharp.Collections.FSharpList<string> specs;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal gu(Microsoft.FSharp.Collections.FSharpList<string> specs) {
        this.specs = specs;
      }
      public override Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, Microsoft.FSharp.Collections.FSharpMap<string, int>>> Invoke(string expanded) {
        Microsoft.FSharp.Collections.FSharpList<string> selectors = CoreEngine.refSelectors(expanded);
        // When the selector counts differ, the reference is kept with empty bindings instead of
        // rejected. This check also has to come before List.zip, which throws on lists of
        // different lengths.
        if (this.specs.Length != selectors.Length) return Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, Microsoft.FSharp.Collections.FSharpMap<string, int>>>.Some(new global::System.Tuple<string, Microsoft.FSharp.Collections.FSharpMap<string, int>>(expanded, Microsoft.FSharp.Collections.MapModule.Empty<string, int>()));
        // Only positions whose spec is a forAll selector and whose text is an integer add a pair.
        // Plain index or range positions add nothing.
        Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, int>> pairs = Microsoft.FSharp.Collections.ListModule.Choose<global::System.Tuple<string, string>, global::System.Tuple<string, int>>((Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string>, Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, int>>>)CoreEngine.gq.dyh, Microsoft.FSharp.Collections.ListModule.Zip<string, string>(this.specs, selectors));
        // With specs [i; i], selectors [2; 2] give {i→2} and selectors [2; 3] give None.
        // Map.ofList takes the last duplicate, which is safe here because all values for a symbol
        // are equal.
        if (Microsoft.FSharp.Collections.ListModule.ForAll<global::System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, int>>>>((Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, int>>>, bool>)CoreEngine.gs.dyj, Microsoft.FSharp.Collections.ListModule.GroupBy<global::System.Tuple<string, int>, string>((Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, int>, string>)CoreEngine.gt.dyk, pairs))) return Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, Microsoft.FSharp.Collections.FSharpMap<string, int>>>.Some(new global::System.Tuple<string, Microsoft.FSharp.Collections.FSharpMap<string, int>>(expanded, Microsoft.FSharp.Collections.MapModule.OfList<string, int>(pairs)));
        return null;
      }
    }
    /// <summary>
    /// Builds an endpoint item from the expanded text and the captured item's Role, and ignores the
    /// bindings in the tuple.
    /// </summary>
    [Serializable]
    internal sealed class gv : Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, Microsoft.FSharp.Collections.FSharpMap<string, int>>, global::Melronor.Core.EndpointItem> {
      public global::Melronor.Core.EndpointItem it;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal gv(global::Melronor.Core.EndpointItem it) {
        this.it = it;
      }
      public override global::Melronor.Core.EndpointItem Invoke(global::System.Tuple<string, Microsoft.FSharp.Collections.FSharpMap<string, int>> tupledArg) {
        string expanded = tupledArg.Item1;
        return new global::Melronor.Core.EndpointItem(expanded, this.it.Role);
      }
    }
    [Serializable]
    internal sealed partial class gw : Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, Microsoft.FSharp.Collections.FSharpMap<string, int>>, global::System.Tuple<Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.EndpointItem>, Microsoft.FSharp.Collections.FSharpMap<string, int>>> {
      /// <summary>
      /// Endpoint item given to the constructor and held for the object's lifetime. The type maps
      /// each (expanded text, bindings) pair to a list of endpoint items paired with a bindings
      /// map.
      /// </summary>
      public global::Melronor.Core.EndpointItem it;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal gw(global::Melronor.Core.EndpointItem it) {
        this.it = it;
      }
    }
  }
}
