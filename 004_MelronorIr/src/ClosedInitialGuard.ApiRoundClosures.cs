/*
 * Closures that select fork-branch writes, compare write values, build curried string formatters
 * and resolve which works report an API's status. Each class subclasses FSharpFunc, keeps what it
 * captured in public fields and applies one test or projection in Invoke; those that capture
 * nothing are shared through a static Instance. ApiStatusWorks chains several of them and returns
 * the first non-empty result of three lookups: the status expression read as a work path via
 * matchApiWorkIn, then as an observe reference (ObserveMatchesRef, ObserveAliasTarget,
 * SameSystemActiveWork), then through recorded API rounds (RoundMatchesCommandApi,
 * RoundTargetWork). The CurriedFormat classes nest, so each takes one string and hands back the
 * next smaller wrapper.
 */
using System;
using System.Diagnostics;
using Melronor.Core;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
namespace Melronor.Ir
{
  public static partial class ClosedInitialGuard
  {
    internal sealed partial class aeq : FSharpFunc<Tuple<Tuple<int, string, int, int>, ForkBranchWrite>, FSharpOption<ForkBranchWrite>>
    {
      /// <summary>
      /// Picks the write paired with a key only when the key's first item equals
      /// track.ForkEdgeIndex, its second equals track.Field and its third equals root; any other
      /// pair gives None. The tuple shape lets it serve as a chooser over (key, write) pairs. track
      /// and root are read from members of the class that this code does not declare.
      /// </summary>
      public override FSharpOption<ForkBranchWrite> Invoke(Tuple<Tuple<int, string, int, int>, ForkBranchWrite> tupledArg)
      {
        Tuple<int, string, int, int> _arg1 = tupledArg.Item1;
        ForkBranchWrite w = tupledArg.Item2;
        int forkId = _arg1.Item3;
        int branchId = _arg1.Item1;
        string field = _arg1.Item2;
        // Both the index and the field must match before the root comparison is reached. For
        // example, key (3, "x", 7, _) with ForkEdgeIndex 3, Field "x" and root 7 returns Some(w),
        // but root 8 returns None.
        if (branchId == track.ForkEdgeIndex && string.Equals(field, track.Field))
        {
          if (forkId == root)
          {
            return FSharpOption<ForkBranchWrite>.Some(w);
          }
        }
        // Null is the runtime form of F# None, so callers see "no match" rather than a null
        // reference.
        return null;
      }
    }
    /// <summary>
    /// Predicate that is true when another write's Value differs from the captured first write's
    /// Value, so applying it across a set of writes reveals whether they disagree.
    /// </summary>
    [Serializable]
    internal sealed class DiffersFromFirstWrite : FSharpFunc<ForkBranchWrite, bool>
    {
      public ForkBranchWrite first;
      [DebuggerNonUserCode]
      internal DiffersFromFirstWrite(ForkBranchWrite first) { this.first = first; }
      public override bool Invoke(ForkBranchWrite other)
      {
        ScalarValue a = other.Value;
        ScalarValue b = first.Value;
        // GenericEqualityComparer gives F# structural equality, so two ScalarValue instances with
        // the same content count as equal even if they are separate objects.
        return !a.Equals(b, LanguagePrimitives.GenericEqualityComparer);
      }
    }
    /// <summary>
    /// Innermost formatter wrapper: it takes the last string and returns the finished text from the
    /// captured function.
    /// </summary>
    [Serializable]
    internal sealed class CurriedFormat1 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo8;
      [DebuggerNonUserCode]
      internal CurriedFormat1(FSharpFunc<string, string> clo8) { this.clo8 = clo8; }
      public override string Invoke(string arg80) => clo8.Invoke(arg80);
    }
    [Serializable]
    internal sealed class CurriedFormat2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo7;
      [DebuggerNonUserCode]
      internal CurriedFormat2(FSharpFunc<string, FSharpFunc<string, string>> clo7) { this.clo7 = clo7; }
      /// <summary>
      /// Applies the stored function to this one argument straight away and wraps the partial
      /// result, so each call fixes one more string.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg70)
      {
        FSharpFunc<string, string> clo8 = clo7.Invoke(arg70);
        return new CurriedFormat1(clo8);
      }
    }
    [Serializable]
    internal sealed class CurriedFormat3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo6;
      [DebuggerNonUserCode]
      internal CurriedFormat3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo6) { this.clo6 = clo6; }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg60)
      {
        FSharpFunc<string, FSharpFunc<string, string>> clo7 = clo6.Invoke(arg60);
        return new CurriedFormat2(clo7);
      }
    }
    [Serializable]
    internal sealed class CurriedFormat4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo5;
      [DebuggerNonUserCode]
      internal CurriedFormat4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo5) { this.clo5 = clo5; }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg50)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo6 = clo5.Invoke(arg50);
        return new CurriedFormat3(clo6);
      }
    }
    [Serializable]
    internal sealed class CurriedFormat5 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo4;
      [DebuggerNonUserCode]
      internal CurriedFormat5(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo4) { this.clo4 = clo4; }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg40)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo5 = clo4.Invoke(arg40);
        return new CurriedFormat4(clo5);
      }
    }
    [Serializable]
    internal sealed class CurriedFormat6 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> clo3;
      [DebuggerNonUserCode]
      internal CurriedFormat6(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> clo3) { this.clo3 = clo3; }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg30)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo4 = clo3.Invoke(arg30);
        return new CurriedFormat5(clo4);
      }
    }
    [Serializable]
    internal sealed class CurriedFormat7 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> clo2;
      [DebuggerNonUserCode]
      internal CurriedFormat7(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> clo2) { this.clo2 = clo2; }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Invoke(string arg20)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> clo3 = clo2.Invoke(arg20);
        return new CurriedFormat6(clo3);
      }
    }
    /// <summary>
    /// Outermost wrapper, taking eight strings one call at a time. CurriedFormat8(f).Invoke("a")
    /// yields CurriedFormat7(f("a")), then .Invoke("b") yields CurriedFormat6(f("a")("b")), and so
    /// on until the eighth call returns the string.
    /// </summary>
    [Serializable]
    internal sealed class CurriedFormat8 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> clo1;
      [DebuggerNonUserCode]
      internal CurriedFormat8(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> clo1) { this.clo1 = clo1; }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> clo2 = clo1.Invoke(arg10);
        return new CurriedFormat7(clo2);
      }
    }
    /// <summary>
    /// Predicate over writes built from one key; the write argument itself is not inspected, so the
    /// answer is fixed when the closure is created.
    /// </summary>
    [Serializable]
    internal sealed class NotRootWrite : FSharpFunc<ForkBranchWrite, bool>
    {
      public ForkWriteTrack track;
      public int root;
      public int fork;
      public string field;
      public int written;
      [DebuggerNonUserCode]
      internal NotRootWrite(ForkWriteTrack track, int root, int fork, string field, int written) { this.track = track; this.root = root; this.fork = fork; this.field = field; this.written = written; }
      public override bool Invoke(ForkBranchWrite _arg5)
      {
        // The result is false only when all three hold: the key's fork equals track.ForkEdgeIndex,
        // its field equals track.Field and its written value equals root.
        if (fork == track.ForkEdgeIndex)
        {
          if (string.Equals(field, track.Field))
          {
            // With ForkEdgeIndex 2, Field "mode" and root 5, a key (2, "mode", 5, _) yields false
            // and (2, "mode", 6, _) yields true.
            return written != root;
          }
        }
        // A key on another fork edge or another field is always kept.
        return true;
      }
    }
    /// <summary>
    /// Curried form of NotRootWrite: it takes a key tuple first and returns the predicate for
    /// writes under that key, sharing the same track and root.
    /// </summary>
    [Serializable]
    internal sealed class NotRootWriteByKey : FSharpFunc<Tuple<int, string, int, int>, FSharpFunc<ForkBranchWrite, bool>>
    {
      public ForkWriteTrack track;
      public int root;
      [DebuggerNonUserCode]
      internal NotRootWriteByKey(ForkWriteTrack track, int root) { this.track = track; this.root = root; }
      /// <summary>
      /// Unpacks the key by position: item one is the fork, item two the field, item three the
      /// written value.
      /// </summary>
      public override FSharpFunc<ForkBranchWrite, bool> Invoke(Tuple<int, string, int, int> tupledArg)
      {
        int fork = tupledArg.Item1;
        string field = tupledArg.Item2;
        int written = tupledArg.Item3;
        int line = tupledArg.Item4;
        return new NotRootWrite(track, root, fork, field, written);
      }
    }
    /// <summary>
    /// Matches works of kind ActiveSystem whose system name equals sysOpt when that is Some, then
    /// defers the path test to matchesApiSegments with the captured default flow and segments.
    /// </summary>
    [Serializable]
    internal sealed class ActiveSystemWorkMatch : FSharpFunc<IrWork, bool>
    {
      public FSharpOption<string> sysOpt;
      public FSharpOption<string> defaultFlowOpt;
      public FSharpList<string> segments;
      [DebuggerNonUserCode]
      internal ActiveSystemWorkMatch(FSharpOption<string> sysOpt, FSharpOption<string> defaultFlowOpt, FSharpList<string> segments) { this.sysOpt = sysOpt; this.defaultFlowOpt = defaultFlowOpt; this.segments = segments; }
      public override bool Invoke(IrWork work)
      {
        SystemKind a = work.SystemKind;
        SystemKind b = SystemKind.ActiveSystem;
        if (a.Equals(b, LanguagePrimitives.GenericEqualityComparer))
        {
          bool d;
          // A None system filter accepts every system name, leaving only the kind and segment
          // tests.
          if (sysOpt == null)
          {
            d = true;
          }
          else
          {
            FSharpOption<string> ext = sysOpt;
            d = string.Equals(work.SystemName, ext.Value);
          }
          if (d)
          {
            // Reached only for ActiveSystem works that passed the system filter, so
            // matchesApiSegments is never asked about other kinds.
            return ClosedInitialGuard.matchesApiSegments(defaultFlowOpt, segments, work);
          }
        }
        return false;
      }
    }
    [Serializable]
    internal sealed class ProductNameOf : FSharpFunc<IrProductSchema, string>
    {
      /// <summary>
      /// Stateless, so one shared instance serves every caller.
      /// </summary>
      internal static readonly ProductNameOf Instance = new ProductNameOf();
      [DebuggerNonUserCode]
      internal ProductNameOf() { }
      public override string Invoke(IrProductSchema product)
      {
        return product.Name;
      }
    }
    /// <summary>
    /// Tags an API with its prefix as Some, giving it the same (option, api) shape as UnprefixedApi
    /// so both kinds can share one list.
    /// </summary>
    [Serializable]
    internal sealed class PrefixedApi : FSharpFunc<Tuple<string, ApiDecl>, Tuple<FSharpOption<string>, ApiDecl>>
    {
      internal static readonly PrefixedApi Instance = new PrefixedApi();
      [DebuggerNonUserCode]
      internal PrefixedApi() { }
      public override Tuple<FSharpOption<string>, ApiDecl> Invoke(Tuple<string, ApiDecl> tupledArg)
      {
        string pre = tupledArg.Item1;
        ApiDecl api = tupledArg.Item2;
        return new Tuple<FSharpOption<string>, ApiDecl>(FSharpOption<string>.Some(pre), api);
      }
    }
    [Serializable]
    internal sealed class UnprefixedApi : FSharpFunc<ApiDecl, Tuple<FSharpOption<string>, ApiDecl>>
    {
      internal static readonly UnprefixedApi Instance = new UnprefixedApi();
      [DebuggerNonUserCode]
      internal UnprefixedApi() { }
      public override Tuple<FSharpOption<string>, ApiDecl> Invoke(ApiDecl api)
      {
        // Null stands for None here, marking an API that had no prefix.
        return new Tuple<FSharpOption<string>, ApiDecl>(null, api);
      }
    }
    /// <summary>
    /// True for the work whose Id equals the round's CommandWorkId.
    /// </summary>
    [Serializable]
    internal sealed class WorkIsRoundCommand : FSharpFunc<IrWork, bool>
    {
      public IrApiRound r;
      [DebuggerNonUserCode]
      internal WorkIsRoundCommand(IrApiRound r) { this.r = r; }
      public override bool Invoke(IrWork w)
      {
        return string.Equals(w.Id, r.CommandWorkId);
      }
    }
    [Serializable]
    internal sealed class RoundCommandWork : FSharpFunc<IrApiRound, FSharpOption<IrWork>>
    {
      public ControlProjectIr ir;
      [DebuggerNonUserCode]
      internal RoundCommandWork(ControlProjectIr ir) { this.ir = ir; }
      public override FSharpOption<IrWork> Invoke(IrApiRound r)
      {
        // TryFind returns the first matching work in ir.Works, or None when no work has that Id.
        return ListModule.TryFind<IrWork>(new ClosedInitialGuard.WorkIsRoundCommand(r), ir.Works);
      }
    }
    /// <summary>
    /// Keeps rounds whose system name and API name both equal the captured ones; either mismatch
    /// rejects the round.
    /// </summary>
    [Serializable]
    internal sealed class RoundMatchesSystemApi : FSharpFunc<IrApiRound, bool>
    {
      public ApiDecl api;
      public string sysName;
      [DebuggerNonUserCode]
      internal RoundMatchesSystemApi(ApiDecl api, string sysName) { this.api = api; this.sysName = sysName; }
      public override bool Invoke(IrApiRound r)
      {
        if (string.Equals(r.SystemName, sysName))
        {
          return string.Equals(r.ApiName, api.Name);
        }
        return false;
      }
    }
    [Serializable]
    internal sealed class WorkIdOf : FSharpFunc<IrWork, string>
    {
      internal static readonly WorkIdOf Instance = new WorkIdOf();
      [DebuggerNonUserCode]
      internal WorkIdOf() { }
      public override string Invoke(IrWork w)
      {
        return w.Id;
      }
    }
    /// <summary>
    /// Keeps ActiveSystem works in the same system as the command work, so targets reached through
    /// aliases in other systems or of other kinds are dropped.
    /// </summary>
    [Serializable]
    internal sealed class SameSystemActiveWork : FSharpFunc<IrWork, bool>
    {
      public IrWork cmdWork;
      [DebuggerNonUserCode]
      internal SameSystemActiveWork(IrWork cmdWork) { this.cmdWork = cmdWork; }
      public override bool Invoke(IrWork w)
      {
        SystemKind a = w.SystemKind;
        SystemKind b = SystemKind.ActiveSystem;
        if (a.Equals(b, LanguagePrimitives.GenericEqualityComparer))
        {
          return string.Equals(w.SystemName, cmdWork.SystemName);
        }
        return false;
      }
    }
    [Serializable]
    internal sealed class ObserveAliasTarget : FSharpFunc<IrScopedObserve, FSharpOption<IrWork>>
    {
      public ControlProjectIr ir;
      [DebuggerNonUserCode]
      internal ObserveAliasTarget(ControlProjectIr ir) { this.ir = ir; }
      public override FSharpOption<IrWork> Invoke(IrScopedObserve observe)
      {
        // Returns whatever aliasTarget yields, so observes with no target drop out when used with
        // Choose.
        return ClosedInitialGuard.aliasTarget(ir, observe);
      }
    }
    [Serializable]
    internal sealed class ObserveMatchesRef : FSharpFunc<IrScopedObserve, bool>
    {
      public IrWork cmdWork;
      public string obsRef;
      [DebuggerNonUserCode]
      internal ObserveMatchesRef(IrWork cmdWork, string obsRef) { this.cmdWork = cmdWork; this.obsRef = obsRef; }
      /// <summary>
      /// The observe must be in the command work's system, and the reference may name it in any of
      /// three forms, tried in order: bare declaration name, qualified name, or system name, a dot
      /// and declaration name.
      /// </summary>
      public override bool Invoke(IrScopedObserve obs)
      {
        if (string.Equals(obs.SystemName, cmdWork.SystemName))
        {
          bool a = string.Equals(obs.Declaration.Name, obsRef);
          if (!a)
          {
            a = string.Equals(obs.QualifiedName, obsRef);
          }
          if (!a)
          {
            // For system "Press" and declaration "Ready", the reference "Press.Ready" matches here
            // even if the qualified name is written another way.
            return string.Equals(string.Concat(obs.SystemName, ".", obs.Declaration.Name), obsRef);
          }
          return true;
        }
        return false;
      }
    }
    [Serializable]
    internal sealed class WorkIsRoundTarget : FSharpFunc<IrWork, bool>
    {
      public IrApiRound r;
      [DebuggerNonUserCode]
      internal WorkIsRoundTarget(IrApiRound r) { this.r = r; }
      /// <summary>
      /// True for the work whose Id equals the round's ObserveWorkId, which is the work a round
      /// points at.
      /// </summary>
      public override bool Invoke(IrWork w)
      {
        return string.Equals(w.Id, r.ObserveWorkId);
      }
    }
    [Serializable]
    internal sealed class RoundTargetWork : FSharpFunc<IrApiRound, FSharpOption<IrWork>>
    {
      public ControlProjectIr ir;
      [DebuggerNonUserCode]
      internal RoundTargetWork(ControlProjectIr ir) { this.ir = ir; }
      public override FSharpOption<IrWork> Invoke(IrApiRound r)
      {
        // Returns the first such work, or None, so rounds whose target is missing from ir.Works
        // are skipped by Choose.
        return ListModule.TryFind<IrWork>(new ClosedInitialGuard.WorkIsRoundTarget(r), ir.Works);
      }
    }
    [Serializable]
    internal sealed class RoundMatchesCommandApi : FSharpFunc<IrApiRound, bool>
    {
      public ApiDecl api;
      public IrWork cmdWork;
      [DebuggerNonUserCode]
      internal RoundMatchesCommandApi(ApiDecl api, IrWork cmdWork) { this.api = api; this.cmdWork = cmdWork; }
      /// <summary>
      /// A round matches only when system name, API name and command work id all agree, so rounds
      /// of the same API issued by another command work are excluded.
      /// </summary>
      public override bool Invoke(IrApiRound r)
      {
        if (string.Equals(r.SystemName, cmdWork.SystemName))
        {
          if (string.Equals(r.ApiName, api.Name))
          {
            return string.Equals(r.CommandWorkId, cmdWork.Id);
          }
        }
        return false;
      }
    }
    [Serializable]
    internal sealed class ApiStatusWorks : FSharpFunc<IrWork, FSharpList<IrWork>>
    {
      public ControlProjectIr ir;
      public ApiDecl api;
      [DebuggerNonUserCode]
      internal ApiStatusWorks(ControlProjectIr ir, ApiDecl api) { this.ir = ir; this.api = api; }
      /// <summary>
      /// Gives the works whose state reports on the API after cmdWork runs. Each fallback runs only
      /// when the one before it returns an empty list, so the result may still be empty after the
      /// last step.
      /// </summary>
      public override FSharpList<IrWork> Invoke(IrWork cmdWork)
      {
        FSharpOption<string> statusExprOpt = api.StatusExprOpt;
        if (statusExprOpt == null)
        {
          // With no status expression, the command work is its own status source and comes back as
          // a one-item list.
          return FSharpList<IrWork>.Cons(cmdWork, FSharpList<IrWork>.Empty);
        }
        FSharpOption<string> ext = statusExprOpt;
        string expr = ext.Value;
        // First reads the expression as a work path, limited to the command work's system and
        // flow.
        FSharpList<IrWork> byPath = ClosedInitialGuard.matchApiWorkIn(ir, FSharpOption<string>.Some(cmdWork.SystemName), FSharpOption<string>.Some(cmdWork.FlowName), expr);
        // An F# list is non-empty exactly when TailOrNull is not null, so this tests for at least
        // one match.
        if (byPath.TailOrNull != null)
        {
          return byPath;
        }
        // Second, reads the expression as an observe reference: observes named by it are mapped to
        // their alias target works, then only ActiveSystem works in the command's system are kept.
        FSharpList<IrWork> targets = ListModule.Filter(new ClosedInitialGuard.SameSystemActiveWork(cmdWork), ListModule.Choose(new ClosedInitialGuard.ObserveAliasTarget(ir), ListModule.Filter(new ClosedInitialGuard.ObserveMatchesRef(cmdWork, expr), ir.Observes)));
        if (targets.TailOrNull != null)
        {
          return targets;
        }
        // Last, uses the recorded product API rounds for this API and command work and returns the
        // works those rounds point at.
        return ListModule.Choose(new ClosedInitialGuard.RoundTargetWork(ir), ListModule.Filter(new ClosedInitialGuard.RoundMatchesCommandApi(api, cmdWork), ir.ProductApiRounds));
      }
    }
  }
}
