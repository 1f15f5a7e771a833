/*
 * Holds the F# function objects that CoreEngine uses to refresh minted IDs and to check dimension
 * selectors. For the refresh, mu takes a dictionary of new Minted4IdBundle values keyed by
 * qualified name and rebuilds each WorkDecl whose current bundle name is a key. mw applies mu to a
 * SystemDecl's works, and through mv to each of its flows. Works are patched only when the system
 * has no dimensions, while unrolled works are always patched. The remaining classes are
 * curried-call adapters, stateless singleton projections, a "1..%d" formatter and a wrapper that
 * turns checkSelector's error into an option.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
  public static partial class CoreEngine
  {
    /// <summary>
    /// Innermost stage of a three-argument curried chain (mr, then mq, then mp). It holds the
    /// function left after two arguments are applied and forwards the third unchanged.
    /// </summary>
    [Serializable]
    internal sealed class mp : FSharpFunc<string, string>
    {
      /// <summary>
      /// Function left after the first two arguments have been applied. It is hidden from the
      /// debugger's variable views.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo3;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal mp(FSharpFunc<string, string> clo3)
      {
        this.clo3 = clo3;
      }

      public override string Invoke(string arg30)
      {
        // Pure forwarding, so mp(f).Invoke(x) gives the same result as f.Invoke(x).
        return clo3.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle stage of the chain. It applies the second argument and wraps what comes back in mp,
    /// so the third argument also passes through an adapter.
    /// </summary>
    [Serializable]
    internal sealed class mq : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo2;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal mq(FSharpFunc<string, FSharpFunc<string, string>> clo2)
      {
        this.clo2 = clo2;
      }

      public override FSharpFunc<string, string> Invoke(string arg20)
      {
        // Partial application happens here: the captured function receives the second argument and
        // returns a function of the third.
        FSharpFunc<string, string> clo3 = clo2.Invoke(arg20);
        return (FSharpFunc<string, string>)new mp(clo3);
      }
    }

    /// <summary>
    /// Outer stage of the chain. mr(f).Invoke(a).Invoke(b).Invoke(c) yields f applied to a, b and
    /// c, with each step wrapped in the next adapter class.
    /// </summary>
    [Serializable]
    internal sealed class mr : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal mr(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        // Applies the first argument, then wraps the rest in mq so the remaining two arguments
        // arrive one at a time.
        FSharpFunc<string, FSharpFunc<string, string>> clo2 = clo1.Invoke(arg10);
        return (FSharpFunc<string, FSharpFunc<string, string>>)new mq(clo2);
      }
    }

    /// <summary>
    /// Projects a four-part tuple onto the pair (WorkDecl.Uid, fourth item). The SystemDecl and the
    /// second string are read but do not affect the result.
    /// </summary>
    [Serializable]
    internal sealed class mt : FSharpFunc<Tuple<SystemDecl, string, WorkDecl, string>, Tuple<string, string>>
    {
      /// <summary>
      /// Shared instance, created once by the static constructor. The class captures nothing, so a
      /// single instance serves every call.
      /// </summary>
      internal static readonly mt dzr;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal mt()
      {
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      static mt()
      {
        dzr = new mt();
      }

      public override Tuple<string, string> Invoke(Tuple<SystemDecl, string, WorkDecl, string> patternInput)
      {
        SystemDecl item1 = patternInput.Item1;
        string item2 = patternInput.Item2;
        WorkDecl item3 = patternInput.Item3;
        string item4 = patternInput.Item4;
        // Example: (system, "a", work whose Uid is "w1", "b") gives ("w1", "b").
        return new Tuple<string, string>(item3.Uid, item4);
      }
    }

    /// <summary>
    /// Replaces a work's minted-ID bundle with the updated one whose qualified name matches the
    /// work's current bundle.
    /// </summary>
    [Serializable]
    internal sealed class mu : FSharpFunc<WorkDecl, WorkDecl>
    {
      /// <summary>
      /// Lookup table from qualified name to replacement bundle. It is only read here, never
      /// modified.
      /// </summary>
      public Dictionary<string, Minted4IdBundle> updatedMintByQName;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal mu(Dictionary<string, Minted4IdBundle> updatedMintByQName)
      {
        this.updatedMintByQName = updatedMintByQName;
      }

      public override WorkDecl Invoke(WorkDecl w)
      {
        Minted4IdBundle m4;
        // The key is the name inside the work's existing bundle, so a match requires the old and
        // new bundles to share a QualifiedName. Works with no entry fall through and are returned
        // as the same instance.
        if (updatedMintByQName.TryGetValue(w.MintedIds.QualifiedName, out m4))
        {
          // Copies every other field from w in constructor order and puts m4 last. If WorkDecl's
          // constructor gains or reorders parameters, this call must change with it.
          return new WorkDecl(
            w.Uid,
            w.Name,
            w.DeclarationOrder,
            w.Dimensions,
            w.InitialFinished,
            w.DurationMs,
            w.DurationRaw,
            w.Action,
            w.Sensing,
            w.WhenExpr,
            w.SkipWhenExpr,
            w.WhileExpr,
            w.Interlocks,
            w.TokenOps,
            w.Calls,
            w.IoSpecs,
            w.CallSpecs,
            w.CallBindings,
            w.RequiredCapability,
            w.CandidatePool,
            m4);
        }
        // No replacement exists, so the original work is returned untouched rather than a copy.
        return w;
      }
    }

    /// <summary>
    /// Rebuilds one flow, passing its works and unrolled works through the work patch. Links and
    /// mutex lists are kept by reference.
    /// </summary>
    [Serializable]
    internal sealed class mv : FSharpFunc<FlowDecl, FlowDecl>
    {
      /// <summary>
      /// The work-level patch, normally an mu instance supplied by mw.
      /// </summary>
      public FSharpFunc<WorkDecl, WorkDecl> patchWorkMinted;

      /// <summary>
      /// The enclosing system. It is used only to read its Dimensions list.
      /// </summary>
      public SystemDecl s;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal mv(FSharpFunc<WorkDecl, WorkDecl> patchWorkMinted, SystemDecl s)
      {
        this.patchWorkMinted = patchWorkMinted;
        this.s = s;
      }

      public override FlowDecl Invoke(FlowDecl f)
      {
        string chn = f.Uid;
        string cho = f.Name;
        bool ckz = f.IsOrigin;
        // On an F# list, a null TailOrNull marks the empty list, so Works are patched only when
        // the system has no dimensions. Example: Dimensions [] patches Works; Dimensions [3]
        // leaves Works as they are.
        FSharpList<WorkDecl> b = ((object)s.Dimensions.TailOrNull == null) ? ListModule.Map<WorkDecl, WorkDecl>(patchWorkMinted, f.Works) : f.Works;
        // Unrolled works are patched whatever the dimensions, so the refreshed bundles always
        // reach them.
        FSharpList<WorkDecl> clb = ListModule.Map<WorkDecl, WorkDecl>(patchWorkMinted, f.UnrolledWorks);
        FSharpList<CausalLink> clc = f.Links;
        FSharpList<MutexPair> cld = f.Mutexes;
        FSharpList<ZoneMutexDecl> cle = f.ZoneMutexes;
        // The other flow fields are passed through by reference, so the new flow shares its links
        // and mutex lists with the old one.
        return new FlowDecl(chn, cho, ckz, b, clb, clc, cld, cle);
      }
    }

    /// <summary>
    /// System-level entry of the refresh. It applies the work patch to the system's own works and
    /// unrolled works, and to every flow through mv.
    /// </summary>
    [Serializable]
    internal sealed class mw : FSharpFunc<SystemDecl, SystemDecl>
    {
      public FSharpFunc<WorkDecl, WorkDecl> patchWorkMinted;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal mw(FSharpFunc<WorkDecl, WorkDecl> patchWorkMinted)
      {
        this.patchWorkMinted = patchWorkMinted;
      }

      /// <summary>
      /// Returns a new SystemDecl whose unpatched fields are shared with s.
      /// </summary>
      public override SystemDecl Invoke(SystemDecl s)
      {
        string clf = s.Uid;
        string clg = s.Name;
        SystemKind clh = s.Kind;
        FSharpList<int> cli = s.Dimensions;
        FSharpList<VariableDecl> clj = s.Variables;
        FSharpList<ObserveDecl> clk = s.Observes;
        FSharpList<ApiDecl> cll = s.Apis;
        // Same dimension rule as in mv: top-level Works are patched only when Dimensions is empty.
        FSharpList<WorkDecl> b = ((object)s.Dimensions.TailOrNull == null) ? ListModule.Map<WorkDecl, WorkDecl>(patchWorkMinted, s.Works) : s.Works;
        // Unrolled works are patched unconditionally.
        FSharpList<WorkDecl> cln = ListModule.Map<WorkDecl, WorkDecl>(patchWorkMinted, s.UnrolledWorks);
        // Each flow gets an mv that captures the original s. Only s.Dimensions is read there, and
        // that list is carried unchanged into the result, so the rule is the same.
        FSharpList<FlowDecl> clo = ListModule.Map<FlowDecl, FlowDecl>((FSharpFunc<FlowDecl, FlowDecl>)new mv(patchWorkMinted, s), s.Flows);
        FSharpList<CausalLink> clp = s.Links;
        FSharpList<MutexPair> clq = s.Mutexes;
        FSharpList<ZoneMutexDecl> clr = s.ZoneMutexes;
        // Arguments follow SystemDecl's constructor order. Links, mutexes and zone mutexes are
        // reused as they are.
        return new SystemDecl(clf, clg, clh, cli, clj, clk, cll, b, cln, clo, clp, clq, clr);
      }
    }

    /// <summary>
    /// Stateless projection from a bundle to its QualifiedName, held as the singleton dzs.
    /// </summary>
    [Serializable]
    internal sealed class mx : FSharpFunc<Minted4IdBundle, string>
    {
      internal static readonly mx dzs;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal mx()
      {
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      static mx()
      {
        dzs = new mx();
      }

      public override string Invoke(Minted4IdBundle m)
      {
        return m.QualifiedName;
      }
    }

    /// <summary>
    /// Same projection as mx, held as a separate singleton, dzt.
    /// </summary>
    [Serializable]
    internal sealed class my : FSharpFunc<Minted4IdBundle, string>
    {
      internal static readonly my dzt;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal my()
      {
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      static my()
      {
        dzt = new my();
      }

      public override string Invoke(Minted4IdBundle m)
      {
        return m.QualifiedName;
      }
    }

    /// <summary>
    /// Innermost stage of a curried adapter for (string, int, int) to string. It forwards the final
    /// int unchanged.
    /// </summary>
    [Serializable]
    internal sealed class mz : FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> clo3;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal mz(FSharpFunc<int, string> clo3)
      {
        this.clo3 = clo3;
      }

      public override string Invoke(int arg30)
      {
        return clo3.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle stage. It applies the first int and wraps the remaining function in mz.
    /// </summary>
    [Serializable]
    internal sealed class na : FSharpFunc<int, FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, string>> clo2;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal na(FSharpFunc<int, FSharpFunc<int, string>> clo2)
      {
        this.clo2 = clo2;
      }

      public override FSharpFunc<int, string> Invoke(int arg20)
      {
        FSharpFunc<int, string> clo3 = clo2.Invoke(arg20);
        return (FSharpFunc<int, string>)new mz(clo3);
      }
    }

    /// <summary>
    /// Outer stage. nb(f).Invoke(s).Invoke(i).Invoke(j) gives f applied to s, i and j.
    /// </summary>
    [Serializable]
    internal sealed class nb : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> clo1;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal nb(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string arg10)
      {
        FSharpFunc<int, FSharpFunc<int, string>> clo2 = clo1.Invoke(arg10);
        return (FSharpFunc<int, FSharpFunc<int, string>>)new na(clo2);
      }
    }

    /// <summary>
    /// Predicate that is true only for strings containing a non-whitespace character. Examples: "x"
    /// gives true, while null, "" and "  " give false.
    /// </summary>
    [Serializable]
    internal sealed class nc : FSharpFunc<string, bool>
    {
      internal static readonly nc dzu;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal nc()
      {
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      static nc()
      {
        dzu = new nc();
      }

      public override bool Invoke(string n)
      {
        return !string.IsNullOrWhiteSpace(n);
      }
    }

    /// <summary>
    /// Inner stage of a two-argument string curried adapter. It forwards the second argument to the
    /// captured function.
    /// </summary>
    [Serializable]
    internal sealed class nd : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal nd(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Outer stage of the adapter. It applies the first string and wraps the result in nd.
    /// </summary>
    [Serializable]
    internal sealed class ne : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ne(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> clo2 = clo1.Invoke(arg10);
        return (FSharpFunc<string, string>)new nd(clo2);
      }
    }

    /// <summary>
    /// Formats an integer as a range string. Example: 4 gives "1..4", and 0 gives "1..0" because
    /// nothing checks the value.
    /// </summary>
    [Serializable]
    internal sealed class nf : FSharpFunc<int, string>
    {
      internal static readonly nf dzv;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal nf()
      {
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      static nf()
      {
        dzv = new nf();
      }

      public override string Invoke(int n)
      {
        // A new PrintfFormat is built on every call, so no formatter state is kept between calls.
        return PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("1..%d")).Invoke(n);
      }
    }

    /// <summary>
    /// Inner stage of another two-argument string adapter. It behaves like nd.
    /// </summary>
    [Serializable]
    internal sealed class ng : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ng(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Outer stage paired with ng. It applies the first argument, then wraps the rest.
    /// </summary>
    [Serializable]
    internal sealed class nh : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal nh(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> clo2 = clo1.Invoke(arg10);
        return (FSharpFunc<string, string>)new ng(clo2);
      }
    }

    /// <summary>
    /// Same "1..%d" formatting as nf, held as the singleton dzw.
    /// </summary>
    [Serializable]
    internal sealed class ni : FSharpFunc<int, string>
    {
      internal static readonly ni dzw;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ni()
      {
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      static ni()
      {
        dzw = new ni();
      }

      public override string Invoke(int n)
      {
        return PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("1..%d")).Invoke(n);
      }
    }

    /// <summary>
    /// Inner stage of a two-argument string adapter, paired with nk.
    /// </summary>
    [Serializable]
    internal sealed class nj : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal nj(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Outer stage. It applies the first argument and wraps the result in nj.
    /// </summary>
    [Serializable]
    internal sealed class nk : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal nk(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> clo2 = clo1.Invoke(arg10);
        return (FSharpFunc<string, string>)new nj(clo2);
      }
    }

    /// <summary>
    /// Same "1..%d" formatting, held as the singleton dzx.
    /// </summary>
    [Serializable]
    internal sealed class nl : FSharpFunc<int, string>
    {
      internal static readonly nl dzx;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal nl()
      {
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      static nl()
      {
        dzx = new nl();
      }

      public override string Invoke(int n)
      {
        return PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("1..%d")).Invoke(n);
      }
    }

    /// <summary>
    /// Inner stage of a two-argument string adapter, paired with nn.
    /// </summary>
    [Serializable]
    internal sealed class nm : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal nm(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Outer stage. It applies the first argument and wraps the result in nm.
    /// </summary>
    [Serializable]
    internal sealed class nn : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal nn(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> clo2 = clo1.Invoke(arg10);
        return (FSharpFunc<string, string>)new nm(clo2);
      }
    }

    /// <summary>
    /// Innermost stage of a second three-argument string chain (nq, then np, then no).
    /// </summary>
    [Serializable]
    internal sealed class no : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo3;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal no(FSharpFunc<string, string> clo3)
      {
        this.clo3 = clo3;
      }

      public override string Invoke(string arg30)
      {
        return clo3.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle stage. It applies the second argument and wraps the rest in no.
    /// </summary>
    [Serializable]
    internal sealed class np : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo2;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal np(FSharpFunc<string, FSharpFunc<string, string>> clo2)
      {
        this.clo2 = clo2;
      }

      public override FSharpFunc<string, string> Invoke(string arg20)
      {
        FSharpFunc<string, string> clo3 = clo2.Invoke(arg20);
        return (FSharpFunc<string, string>)new no(clo3);
      }
    }

    /// <summary>
    /// Outer stage. nq(f).Invoke(a).Invoke(b).Invoke(c) gives f applied to a, b and c.
    /// </summary>
    [Serializable]
    internal sealed class nq : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal nq(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, string>> clo2 = clo1.Invoke(arg10);
        return (FSharpFunc<string, FSharpFunc<string, string>>)new np(clo2);
      }
    }

    /// <summary>
    /// Same "1..%d" formatting, held as the singleton dzy.
    /// </summary>
    [Serializable]
    internal sealed class nr : FSharpFunc<int, string>
    {
      internal static readonly nr dzy;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal nr()
      {
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      static nr()
      {
        dzy = new nr();
      }

      public override string Invoke(int n)
      {
        return PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("1..%d")).Invoke(n);
      }
    }

    /// <summary>
    /// Checks one (index, selector) pair with checkSelector, using the captured label, dimension
    /// sizes, optional dimension names and allowed identifiers. It returns the error pair as Some,
    /// or None when the check passes.
    /// </summary>
    [Serializable]
    internal sealed class ns : FSharpFunc<Tuple<int, string>, FSharpOption<Tuple<string, string>>>
    {
      public string label;

      public FSharpList<int> dimensions;

      public FSharpOption<FSharpList<string>> dimNamesOpt;

      /// <summary>
      /// Identifiers that checkSelector is given as allowed. The set is passed through untouched.
      /// </summary>
      public FSharpSet<string> allowedIdents;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ns(string label, FSharpList<int> dimensions, FSharpOption<FSharpList<string>> dimNamesOpt, FSharpSet<string> allowedIdents)
      {
        this.label = label;
        this.dimensions = dimensions;
        this.dimNamesOpt = dimNamesOpt;
        this.allowedIdents = allowedIdents;
      }

      public override FSharpOption<Tuple<string, string>> Invoke(Tuple<int, string> _arg1)
      {
        int item = _arg1.Item1;
        string item2 = _arg1.Item2;
        // Argument order matters: the tuple's int goes in before its string, after the four
        // captured values.
        FSharpResult<Unit, Tuple<string, string>> result = CoreEngine.checkSelector(label, dimensions, dimNamesOpt, allowedIdents, item, item2);
        if (result.IsError)
        {
          // Only the error payload is kept. The Ok value is Unit and carries no information.
          return FSharpOption<Tuple<string, string>>.Some(result.ErrorValue);
        }
        // null is how an F# option represents None, so a passing selector produces no value.
        return null;
      }
    }

    /// <summary>
    /// True when the tuple's first string equals "_invalid_" exactly, using ordinal, case-sensitive
    /// comparison. The optional name list is ignored.
    /// </summary>
    [Serializable]
    internal sealed class nt : FSharpFunc<Tuple<string, FSharpOption<FSharpList<string>>>, bool>
    {
      internal static readonly nt dzz;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal nt()
      {
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      static nt()
      {
        dzz = new nt();
      }

      public override bool Invoke(Tuple<string, FSharpOption<FSharpList<string>>> t)
      {
        string item = t.Item1;
        return string.Equals(item, "_invalid_");
      }
    }

    /// <summary>
    /// Matches a work whose Name equals the captured name exactly, with ordinal, case-sensitive
    /// comparison. A null name matches only works with a null Name.
    /// </summary>
    [Serializable]
    internal sealed class nu : FSharpFunc<WorkDecl, bool>
    {
      public string name;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal nu(string name)
      {
        this.name = name;
      }

      public override bool Invoke(WorkDecl w)
      {
        return string.Equals(w.Name, name);
      }
    }

    /// <summary>
    /// Projects a dimension declaration onto its Size, as the singleton eaa.
    /// </summary>
    [Serializable]
    internal sealed class nv : FSharpFunc<DimensionDecl, int>
    {
      internal static readonly nv eaa;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal nv()
      {
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      static nv()
      {
        eaa = new nv();
      }

      public override int Invoke(DimensionDecl d)
      {
        return d.Size;
      }
    }

    /// <summary>
    /// Projects a dimension declaration onto its VarName, as the singleton eab.
    /// </summary>
    [Serializable]
    internal sealed class nw : FSharpFunc<DimensionDecl, string>
    {
      internal static readonly nw eab;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal nw()
      {
      }

      [global::System.Diagnostics.DebuggerNonUserCode]
      static nw()
      {
        eab = new nw();
      }

      public override string Invoke(DimensionDecl d)
      {
        return d.VarName;
      }
    }
  }
}
