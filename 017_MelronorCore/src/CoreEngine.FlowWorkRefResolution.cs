/*
 * Resolves textual work references against a system's flows, and supplies the small predicates and
 * mappers that this resolution and related checks apply to F# lists. The flow-scoped resolver
 * strips a flow prefix or a system-and-flow prefix from a reference. It then picks the flow's
 * unrolled works when there are any and its declared works otherwise, and returns (flow name, work
 * name) pairs: it tries the MatchesLeaf filter first and a bracket-insensitive name match second.
 * Other closures filter endpoints, causal links and API origins by role, operator, owner or
 * reference, or forward endpoint refs to resolveWorkRefs. The remaining classes are curried
 * wrappers that each pass one string to an inner closure and wrap what it returns.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Core {
  public static partial class CoreEngine {
    internal sealed partial class biv : FSharpFunc<WorkDecl, Tuple<FSharpOption<string>, string>> {
      /// <summary>
      /// Flow whose name tags every pair this mapper builds. Each work becomes a pair of Some of
      /// that flow's name and the work's own name, so callers can tell which flow a resolved work
      /// came from.
      /// </summary>
      public FlowDecl f;

      internal biv(FlowDecl f) {
        this.f = f;
      }

      public override Tuple<FSharpOption<string>, string> Invoke(WorkDecl w) {
        return new Tuple<FSharpOption<string>, string>(FSharpOption<string>.Some(f.Name), w.Name);
      }
    }
    
    /// <summary>
    /// Keeps a work when its name, with every square-bracket group removed, equals cl exactly and
    /// case-sensitively. For example, a work named "Pick[2]" passes when cl is "Pick".
    /// </summary>
    [global::System.Serializable]
    internal sealed class biw : FSharpFunc<WorkDecl, bool> {
      public string cl;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal biw(string cl) {
        this.cl = cl;
      }
      public override bool Invoke(WorkDecl w) {
        // The pattern matches a '[' followed by any run of non-']' characters and a closing ']'.
        // So "A[x]B[y]" becomes "AB", while an unclosed "[" is left in place.
        return string.Equals(global::System.Text.RegularExpressions.Regex.Replace(w.Name, "\\[[^\\]]*\\]", ""), cl);
      }
    }
    
    /// <summary>
    /// Resolves the captured reference against one flow. It returns None when the reference does
    /// not name that flow or no work in it matches, and otherwise Some of a non-empty list of (Some
    /// flow name, work name) pairs.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bix : FSharpFunc<FlowDecl, FSharpOption<FSharpList<Tuple<FSharpOption<string>, string>>>> {
      public SystemDecl s;
      /// <summary>
      /// Reference text as written, expected to start with a flow name, or with the system and flow
      /// names, joined by dots.
      /// </summary>
      public string rawRef;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bix(SystemDecl s, string rawRef) {
        this.s = s;
        this.rawRef = rawRef;
      }
      public override FSharpOption<FSharpList<Tuple<FSharpOption<string>, string>>> Invoke(FlowDecl f) {
        // With system "S" and flow "F", the reference "F.Pick" strips to "Pick" through the first
        // prefix and "S.F.Pick" strips to "Pick" through the second. The flow-only prefix is tried
        // first, and both tests use ordinal comparison.
        string flowPrefix = string.Concat(f.Name, ".");
        string qualifiedPrefix = string.Concat(s.Name, ".", f.Name, ".");
        FSharpOption<string> stripped;
        if (rawRef.StartsWith(flowPrefix, StringComparison.Ordinal)) {
          stripped = FSharpOption<string>.Some(rawRef.Substring(flowPrefix.Length));
        }
        else if (rawRef.StartsWith(qualifiedPrefix, StringComparison.Ordinal)) {
          stripped = FSharpOption<string>.Some(rawRef.Substring(qualifiedPrefix.Length));
        }
        else {
          // A null option is F#'s None. A reference that carries neither prefix does not belong to
          // this flow, so the method ends with None.
          stripped = null;
        }
        FSharpOption<string> strippedOpt = stripped;
        if (strippedOpt == null) {
        }
        else {
          FSharpOption<string> someStripped = strippedOpt;
          string leaf = someStripped.Value;
          FSharpList<WorkDecl> works;
          // An F# list is empty exactly when its TailOrNull is null. So the unrolled works are
          // searched whenever the flow has at least one, and the declared works only when it has
          // none.
          FSharpList<WorkDecl> primaryWorks = f.Works;
          FSharpList<WorkDecl> secondaryWorks = f.UnrolledWorks;
          FSharpList<WorkDecl> chosenWorks;
          if (secondaryWorks.TailOrNull == null) {
            chosenWorks = primaryWorks;
          }
          else {
            chosenWorks = secondaryWorks;
          }
          works = chosenWorks;
          // First pass: filter with MatchesLeaf against the stripped leaf and tag each hit with
          // this flow. A non-empty result is returned at once, so the bracket-insensitive pass
          // below runs only when this pass finds nothing.
          FSharpList<Tuple<FSharpOption<string>, string>> exactMatches = ListModule.Map<WorkDecl, Tuple<FSharpOption<string>, string>>(new CoreEngine.biv(f), ListModule.Filter<WorkDecl>(new CoreEngine.MatchesLeaf(leaf), works));
          if (exactMatches.TailOrNull == null) {
          }
          else {
            return FSharpOption<FSharpList<Tuple<FSharpOption<string>, string>>>.Some(exactMatches);
          }
          // A leaf that itself contains '[' gets no second pass and resolves to None.
          if (leaf.Contains("[")) {
          }
          else {
            // Second pass: the leaf is compared with each work name stripped of its bracket
            // groups. A leaf "Pick" therefore reaches works named "Pick[1]" and "Pick[2]", and
            // both are returned if both exist. An empty result becomes None rather than Some of an
            // empty list.
            string cleanLeaf = global::System.Text.RegularExpressions.Regex.Replace(leaf, "\\[[^\\]]*\\]", "");
            FSharpList<Tuple<FSharpOption<string>, string>> cleanMatches = ListModule.Map<WorkDecl, Tuple<FSharpOption<string>, string>>(new CoreEngine.biv(f), ListModule.Filter<WorkDecl>(new CoreEngine.biw(cleanLeaf), works));
            if (cleanMatches.TailOrNull == null) {
              return null;
            }
            return FSharpOption<FSharpList<Tuple<FSharpOption<string>, string>>>.Some(cleanMatches);
          }
          return null;
        }
        return null;
      }
    }
    
    /// <summary>
    /// Orders two flows by name length, longest first. It returns 1 when b's name is longer, -1
    /// when a's is longer and 0 on a tie. With a named "Line" (4) and b named "LineA" (5), it
    /// returns 1, so a sort using it puts "LineA" ahead.
    /// </summary>
    [global::System.Serializable]
    internal sealed class biy : OptimizedClosures.FSharpFunc<FlowDecl, FlowDecl, int> {
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal biy() {
      }
      public override int Invoke(FlowDecl a, FlowDecl b) {
        int length = b.Name.Length;
        int length2 = a.Name.Length;
        return (length > length2 ? 1 : 0) - (length < length2 ? 1 : 0);
      }
      
      /// <summary>
      /// Shared instance; the comparer keeps no state, so one object serves every use.
      /// </summary>
      internal static readonly CoreEngine.biy eiz = new CoreEngine.biy();
    }
    
    /// <summary>
    /// Maps a work to a pair whose flow part is None (null) and whose second item is the work's
    /// name, so the pair carries no flow qualifier.
    /// </summary>
    [global::System.Serializable]
    internal sealed class biz : FSharpFunc<WorkDecl, Tuple<FSharpOption<string>, string>> {
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal biz() {
      }
      public override Tuple<FSharpOption<string>, string> Invoke(WorkDecl w) {
        return new Tuple<FSharpOption<string>, string>(null, w.Name);
      }
      
      internal static readonly CoreEngine.biz eja = new CoreEngine.biz();
    }
    
    /// <summary>
    /// Keeps only works whose name equals leaf exactly, using ordinal, case-sensitive comparison; a
    /// null name matches only a null leaf.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bja : FSharpFunc<WorkDecl, bool> {
      public string leaf;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bja(string leaf) {
        this.leaf = leaf;
      }
      public override bool Invoke(WorkDecl w) {
        return string.Equals(w.Name, leaf);
      }
    }
    
    /// <summary>
    /// Same mapping as biz: None for the flow and the work's name as given.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bjb : FSharpFunc<WorkDecl, Tuple<FSharpOption<string>, string>> {
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bjb() {
      }
      public override Tuple<FSharpOption<string>, string> Invoke(WorkDecl w) {
        return new Tuple<FSharpOption<string>, string>(null, w.Name);
      }
      
      internal static readonly CoreEngine.bjb ejb = new CoreEngine.bjb();
    }
    
    /// <summary>
    /// Same bracket-insensitive test as biw. The work name loses every [..] group before the exact
    /// comparison with cl, so "Drop[a][b]" matches "Drop".
    /// </summary>
    [global::System.Serializable]
    internal sealed class bjc : FSharpFunc<WorkDecl, bool> {
      public string cl;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bjc(string cl) {
        this.cl = cl;
      }
      public override bool Invoke(WorkDecl w) {
        return string.Equals(global::System.Text.RegularExpressions.Regex.Replace(w.Name, "\\[[^\\]]*\\]", ""), cl);
      }
    }
    
    /// <summary>
    /// Resolves each endpoint's Ref through resolveWorkRefs with the captured system, flow option
    /// and work list, producing one list of pairs per endpoint. The call passes fOpt before wList,
    /// in a different order from the constructor's parameters.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bjd : FSharpFunc<EndpointItem, FSharpList<Tuple<FSharpOption<string>, string>>> {
      public SystemDecl s;
      public FSharpList<WorkDecl> wList;
      public FSharpOption<string> fOpt;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bjd(SystemDecl s, FSharpList<WorkDecl> wList, FSharpOption<string> fOpt) {
        this.s = s;
        this.wList = wList;
        this.fOpt = fOpt;
      }
      public override FSharpList<Tuple<FSharpOption<string>, string>> Invoke(EndpointItem it) {
        return CoreEngine.resolveWorkRefs(s, fOpt, wList, it.Ref);
      }
    }
    
    /// <summary>
    /// Keeps endpoint items whose role is anything other than ExitRole, using F# generic equality
    /// for the comparison.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bje : FSharpFunc<EndpointItem, bool> {
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bje() {
      }
      public override bool Invoke(EndpointItem it) {
        EndpointRole role = it.Role;
        EndpointRole exitRole = EndpointRole.ExitRole;
        return !role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer);
      }
      
      internal static readonly CoreEngine.bje ejc = new CoreEngine.bje();
    }
    
    /// <summary>
    /// Same forwarding as bjd: each endpoint's Ref goes to resolveWorkRefs together with the
    /// captured system, flow option and works.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bjf : FSharpFunc<EndpointItem, FSharpList<Tuple<FSharpOption<string>, string>>> {
      public SystemDecl s;
      public FSharpList<WorkDecl> wList;
      public FSharpOption<string> fOpt;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bjf(SystemDecl s, FSharpList<WorkDecl> wList, FSharpOption<string> fOpt) {
        this.s = s;
        this.wList = wList;
        this.fOpt = fOpt;
      }
      public override FSharpList<Tuple<FSharpOption<string>, string>> Invoke(EndpointItem it) {
        return CoreEngine.resolveWorkRefs(s, fOpt, wList, it.Ref);
      }
    }
    
    /// <summary>
    /// Same test as bje: true for any role except ExitRole.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bjg : FSharpFunc<EndpointItem, bool> {
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bjg() {
      }
      public override bool Invoke(EndpointItem it) {
        EndpointRole role = it.Role;
        EndpointRole exitRole = EndpointRole.ExitRole;
        return !role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer);
      }
      
      internal static readonly CoreEngine.bjg ejd = new CoreEngine.bjg();
    }
    
    /// <summary>
    /// Innermost layer of the three-string chain bjj, bji, bjh. It applies the wrapped function to
    /// the last argument and returns its string unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bjh : FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo3;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bjh(FSharpFunc<string, string> clo3) {
        this.clo3 = clo3;
      }
      public override string Invoke(string input) {
        return clo3.Invoke(input);
      }
    }
    
    /// <summary>
    /// Middle layer: applies the captured function to one string and wraps the resulting
    /// one-argument function in bjh, so the next call finishes the chain.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bji : FSharpFunc<string, FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo2;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bji(FSharpFunc<string, FSharpFunc<string, string>> clo2) {
        this.clo2 = clo2;
      }
      public override FSharpFunc<string, string> Invoke(string input) {
        FSharpFunc<string, string> clo = clo2.Invoke(input);
        return new CoreEngine.bjh(clo);
      }
    }
    
    /// <summary>
    /// Outer layer of the chain. Applying three strings one at a time yields the same string as
    /// applying them directly to clo1, with each partial result rewrapped on the way.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bjj : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bjj(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1) {
        this.clo1 = clo1;
      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string input) {
        FSharpFunc<string, FSharpFunc<string, string>> clo = clo1.Invoke(input);
        return new CoreEngine.bji(clo);
      }
    }
    
    /// <summary>
    /// Last layer of the four-string chain: hands the final argument to clo4 and returns the
    /// result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bjk : FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo4;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bjk(FSharpFunc<string, string> clo4) {
        this.clo4 = clo4;
      }
      public override string Invoke(string input) {
        return clo4.Invoke(input);
      }
    }
    
    /// <summary>
    /// Third layer: applies one string and wraps the remaining one-argument function in bjk.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bjl : FSharpFunc<string, FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo3;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bjl(FSharpFunc<string, FSharpFunc<string, string>> clo3) {
        this.clo3 = clo3;
      }
      public override FSharpFunc<string, string> Invoke(string input) {
        FSharpFunc<string, string> clo = clo3.Invoke(input);
        return new CoreEngine.bjk(clo);
      }
    }
    
    /// <summary>
    /// Second layer: applies one string and wraps the remaining two-argument function in bjl.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bjm : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bjm(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2) {
        this.clo2 = clo2;
      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string input) {
        FSharpFunc<string, FSharpFunc<string, string>> clo = clo2.Invoke(input);
        return new CoreEngine.bjl(clo);
      }
    }
    
    /// <summary>
    /// Outer layer of the four-string chain bjn, bjm, bjl, bjk. Each Invoke applies one argument to
    /// its captured function and wraps what comes back, until the last layer returns a string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bjn : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bjn(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1) {
        this.clo1 = clo1;
      }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string input) {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo = clo1.Invoke(input);
        return new CoreEngine.bjm(clo);
      }
    }
    
    /// <summary>
    /// Keeps API declaration origins that the captured system owns at system level and whose
    /// declaration has the captured API's name.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bjo : FSharpFunc<CoreEngine.ApiDeclarationOrigin, bool> {
      public SystemDecl s;
      public ApiDecl api;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bjo(SystemDecl s, ApiDecl api) {
        this.s = s;
        this.api = api;
      }
      public override bool Invoke(CoreEngine.ApiDeclarationOrigin o) {
        Tuple<string, FSharpOption<string>> declSrc = o.Owner;
        // The system name loses its bracket groups before the comparison, so a system named
        // "Line[1]" matches an owner recorded as "Line". The owner's flow must also be None under
        // F# generic equality, so a declaration owned by any flow never matches.
        string systemName = global::System.Text.RegularExpressions.Regex.Replace(s.Name, "\\[[^\\]]*\\]", "");
        FSharpOption<string> noFlow = null;
        string declSystem = declSrc.Item1;
        FSharpOption<string> declFlow = declSrc.Item2;
        bool sameOrigin;
        if (string.Equals(declSystem, systemName)) {
          sameOrigin = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericEqualityComparer, declFlow, noFlow);
        }
        else {
          sameOrigin = false;
        }
        if (sameOrigin) {
          // Ordinal, case-sensitive name test, reached only after the owner check passes.
          return string.Equals(o.Declaration.Name, api.Name);
        }
        return false;
      }
    }
    
    /// <summary>
    /// Keeps API references that have the observe role, refer to exactly obsRef and carry at least
    /// one token. A reference with an empty Tokens array is rejected even when role and text match.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bjp : FSharpFunc<CoreEngine.ApiReferenceOrigin, bool> {
      public string obsRef;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bjp(string obsRef) {
        this.obsRef = obsRef;
      }
      public override bool Invoke(CoreEngine.ApiReferenceOrigin r) {
        CoreEngine.ApiReferenceRole role = r.Role;
        CoreEngine.ApiReferenceRole observeRole = CoreEngine.ApiReferenceRole.ApiObserveRole;
        if (role.Equals(observeRole, LanguagePrimitives.GenericEqualityComparer) && string.Equals(r.Reference, obsRef)) {
          return r.Tokens.Length > 0;
        }
        return false;
      }
    }
    
    /// <summary>
    /// Same as bjp without the reference-text test: any observe-role reference with one or more
    /// tokens passes.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bjq : FSharpFunc<CoreEngine.ApiReferenceOrigin, bool> {
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bjq() {
      }
      public override bool Invoke(CoreEngine.ApiReferenceOrigin r) {
        CoreEngine.ApiReferenceRole role = r.Role;
        CoreEngine.ApiReferenceRole observeRole = CoreEngine.ApiReferenceRole.ApiObserveRole;
        if (role.Equals(observeRole, LanguagePrimitives.GenericEqualityComparer)) {
          return r.Tokens.Length > 0;
        }
        return false;
      }
      
      internal static readonly CoreEngine.bjq eje = new CoreEngine.bjq();
    }
    
    /// <summary>
    /// Keeps causal links whose operator is anything other than ExplicitReset, so explicit resets
    /// drop out of the list it filters.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bjr : FSharpFunc<CausalLink, bool> {
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bjr() {
      }
      public override bool Invoke(CausalLink lnk) {
        CausalOp op = lnk.Op;
        CausalOp resetOp = CausalOp.ExplicitReset;
        return !op.Equals(resetOp, LanguagePrimitives.GenericEqualityComparer);
      }
      
      internal static readonly CoreEngine.bjr ejf = new CoreEngine.bjr();
    }
    
    /// <summary>
    /// Keeps endpoint items whose Ref equals cur exactly, compared ordinally and case-sensitively.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bjs : FSharpFunc<EndpointItem, bool> {
      public string cur;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bjs(string cur) {
        this.cur = cur;
      }
      public override bool Invoke(EndpointItem it) {
        return string.Equals(it.Ref, cur);
      }
    }
    
    /// <summary>
    /// Same test as bjs.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bjt : FSharpFunc<EndpointItem, bool> {
      public string cur;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bjt(string cur) {
        this.cur = cur;
      }
      public override bool Invoke(EndpointItem it) {
        return string.Equals(it.Ref, cur);
      }
    }
    
    /// <summary>
    /// Keeps works whose name is in both fwd and bwd, which gives the two sets' intersection
    /// restricted to the filtered list. For fwd {A, B} and bwd {B, C}, only a work named B passes.
    /// bwd is consulted only when fwd contains the name, and each lookup uses the set's own
    /// comparer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bju : FSharpFunc<WorkDecl, bool> {
      public global::System.Collections.Generic.HashSet<string> fwd;
      public global::System.Collections.Generic.HashSet<string> bwd;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bju(global::System.Collections.Generic.HashSet<string> fwd, global::System.Collections.Generic.HashSet<string> bwd) {
        this.fwd = fwd;
        this.bwd = bwd;
      }
      public override bool Invoke(WorkDecl rw) {
        if (fwd.Contains(rw.Name)) {
          return bwd.Contains(rw.Name);
        }
        return false;
      }
    }
    
    /// <summary>
    /// Last layer of the three-string chain bjx, bjw, bjv: hands the final argument to clo3 and
    /// returns the result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bjv : FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo3;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bjv(FSharpFunc<string, string> clo3) {
        this.clo3 = clo3;
      }
      public override string Invoke(string input) {
        return clo3.Invoke(input);
      }
    }
    
    /// <summary>
    /// Middle layer: applies one string and wraps the remaining one-argument function in bjv.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bjw : FSharpFunc<string, FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo2;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bjw(FSharpFunc<string, FSharpFunc<string, string>> clo2) {
        this.clo2 = clo2;
      }
      public override FSharpFunc<string, string> Invoke(string input) {
        FSharpFunc<string, string> clo = clo2.Invoke(input);
        return new CoreEngine.bjv(clo);
      }
    }
    
    /// <summary>
    /// Outer layer: applies the first string to clo1 and wraps the two-argument remainder in bjw,
    /// so three successive calls produce the inner function's string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bjx : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bjx(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1) {
        this.clo1 = clo1;
      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string input) {
        FSharpFunc<string, FSharpFunc<string, string>> clo = clo1.Invoke(input);
        return new CoreEngine.bjw(clo);
      }
    }
    
    /// <summary>
    /// Last layer of the two-string chain bjz, bjy: passes the second argument to clo2 and returns
    /// its result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bjy : FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bjy(FSharpFunc<string, string> clo2) {
        this.clo2 = clo2;
      }
      public override string Invoke(string input) {
        return clo2.Invoke(input);
      }
    }
    
    /// <summary>
    /// Outer layer: applies the first string and wraps the remaining function in bjy.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bjz : FSharpFunc<string, FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bjz(FSharpFunc<string, FSharpFunc<string, string>> clo1) {
        this.clo1 = clo1;
      }
      public override FSharpFunc<string, string> Invoke(string input) {
        FSharpFunc<string, string> clo = clo1.Invoke(input);
        return new CoreEngine.bjy(clo);
      }
    }
    
    /// <summary>
    /// Single-layer forwarder that passes its one string to clo2 and returns the result unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class bka : FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bka(FSharpFunc<string, string> clo2) {
        this.clo2 = clo2;
      }
      public override string Invoke(string input) {
        return clo2.Invoke(input);
      }
    }
  }
}
