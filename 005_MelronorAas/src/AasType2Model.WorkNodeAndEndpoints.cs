/*
 * Turns one IR work into an AAS collection element and supplies the naming and node helpers that
 * edge groups use for their source and target endpoints. buildWorkNodeFromIr collects child
 * elements in a fixed order into one list, then wraps them in a "Work"-scoped collection after
 * ensureUniqueSiblings. In lean mode, properties that hold default values are left out. Endpoint
 * references resolve to display names through ResolveEndpointName, which BuildEndpointIdShort and
 * JoinEndpointNames both use. BuildSourceNodes and BuildTargetNodes pick a single reference, an
 * exit flag or a full list by item count and role.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Aas
{
  public static partial class AasType2Model
  {
    // ── Work element builder ──

    /// <summary>
    /// Build a Work element (AasSMC) from an IrWork.
    /// </summary>
    internal static AasElementNode buildWorkNodeFromIr(
      bool leanMode,
      string selfSmId,
      int fIdx,
      int wIdx,
      FSharpMap<string, string> sysShellIdBySysName,
      FSharpMap<string, AasType2Model.SystemSeqRefIndex> refIndexBySysName,
      string projectUid,
      FSharpMap<string, WorkDecl> authoredWorkByUid,
      FSharpSet<string> originEntrySet,
      FSharpSet<string> originSinkSet,
      FSharpMap<string, IoBindingEntry> ioByWorkId,
      IrWork iw)
    {
      // Children are collected in insertion order, so their order in the output follows the order
      // of the Add calls below.
      var stmts = new List<AasElementNode>();

      // WorkName
      stmts.Add(propStr("WorkName", null, iw.SourceName));

      // This branch does nothing; in lean mode IsOriginWork and WatchdogTimeout are never written,
      // and Duration appears only through the fallback that follows.
      if (leanMode)
      {
        // Lean mode: skip IsOriginWork and Duration (except Duration fallback)
      }
      else
      {
        // In full mode, Duration and WatchdogTimeout are written even when zero.
        stmts.Add(propBool("IsOriginWork", null, iw.IsOriginWork));
        stmts.Add(propInt("Duration", null, iw.DurationMs));
        stmts.Add(propInt("WatchdogTimeout", null, iw.ResolvedWatchdogMs));
      }

      // In lean mode, a zero or negative DurationMs is dropped, so at most one Duration property
      // exists in either mode.
      if (leanMode)
      {
        // Lean WorkNode duration fallback
        if (iw.DurationMs > 0)
          stmts.Add(propInt("Duration", null, iw.DurationMs));
      }

      // TokenRole (derived from origin entry/sink sets)
      bool isEntry = SetModule.Contains(iw.Id, originEntrySet);
      // Membership is tested on iw.Id, not on iw.Uid, which the authored lookup below uses.
      bool isSink = SetModule.Contains(iw.Id, originSinkSet);
      // Both sets give "SourceSink", entry only gives "Source", sink only gives "Sink". A work in
      // neither set gets "None", and the check below writes no TokenRole for it.
      string tokenRole = isEntry && isSink ? "SourceSink" : (isEntry ? "Source" : (isSink ? "Sink" : "None"));
      if (!string.Equals(tokenRole, "None"))
        stmts.Add(propStr("TokenRole", null, tokenRole));

      // InitialTokens
      if (isEntry && (!leanMode || iw.IsOriginWork))
        stmts.Add(propInt("InitialTokens", null, iw.IsOriginWork ? 1 : 0));

      // InitialFinished
      if (!leanMode || iw.InitialFinished)
        stmts.Add(propBool("InitialFinished", null, iw.InitialFinished));

      // ActionPolicy / SensingPolicy
      if (!leanMode || !isDefaultActionPolicy(iw.ActionPolicy))
        stmts.Add(propStr("ActionPolicy", null, formatPolicy(iw.ActionPolicy.PolicyName, iw.ActionPolicy.DurationMs)));
      // In lean mode, a policy is written only when the isDefault check rejects it. Each policy is
      // formatted from its name and its own DurationMs.
      if (!leanMode || !isDefaultSensingPolicy(iw.SensingPolicy))
        stmts.Add(propStr("SensingPolicy", null, formatPolicy(iw.SensingPolicy.PolicyName, iw.SensingPolicy.DurationMs)));

      // Guard expressions: WhenExpr, WhileExpr, SkipWhenExpr
      var authored = MapModule.TryFind(iw.Uid, authoredWorkByUid);
      // An authored expression overrides the IR one. A missing authored decl, or an authored None,
      // is null in C#, so `??` falls back to iw's expression. If both are None, no guard is
      // written.
      FSharpOption<string> whenExpr = (authored == null
          ? null
          : authored.Value.WhenExpr) ?? iw.WhenExpr;
      FSharpOption<string> whileExpr = (authored == null
          ? null
          : authored.Value.WhileExpr) ?? iw.WhileExpr;
      FSharpOption<string> skipExpr = (authored == null
          ? null
          : authored.Value.SkipWhenExpr) ?? iw.SkipWhenExpr;

      // WhenGuard and WhileGuard come before Interlocks, but SkipWhenGuard is added after it, so
      // that is the child order.
      if (whenExpr != null)
        stmts.Add(propStr("WhenGuard", null, whenExpr.Value));
      if (whileExpr != null)
        stmts.Add(propStr("WhileGuard", null, whileExpr.Value));

      // Interlocks SML
      if (!iw.Interlocks.IsEmpty)
      {
        // Each interlock is mapped with its list index, and the builder carries the lean flag.
        var ilNodes = ListModule.MapIndexed(
          new InterlockNodeBuilder(leanMode),
          iw.Interlocks);
        stmts.Add(SubmodelList("Interlocks", "Interlock", "Interlocks", null, ilNodes));
      }

      if (skipExpr != null)
        stmts.Add(propStr("SkipWhenGuard", null, skipExpr.Value));

      // TokenOps SML
      if (!iw.TokenOps.IsEmpty)
      {
        // When there is no authored decl, the builder gets an empty list. The node count still
        // follows iw.TokenOps, so it never depends on the authored list.
        FSharpOption<FSharpList<TokenAssignOp>> authoredTokenOps =
          authored == null
              ? null
              : FSharpOption<FSharpList<TokenAssignOp>>.Some(authored.Value.TokenOps);
        FSharpList<TokenAssignOp> emptyTokenOps = FSharpList<TokenAssignOp>.Empty;
        FSharpList<TokenAssignOp> effectiveTokenOps = authoredTokenOps != null ? authoredTokenOps.Value : emptyTokenOps;
        var toNodes = ListModule.MapIndexed(
          new TokenOpNodeBuilder(effectiveTokenOps),
          iw.TokenOps);
        stmts.Add(SubmodelList("TokenOps", "TokenOp", "TokenOps", null, toNodes));
      }

      // I/O SML
      FSharpOption<IoBindingEntry> ioBindingEntry = null;
      // In lean mode, the binding lookup is skipped, so buildIoSpecNodes gets None and sees only
      // the IR IoSpecs.
      if (!leanMode)
        ioBindingEntry = MapModule.TryFind(iw.Id, ioByWorkId);

      // The Io collection is added only when buildIoSpecNodes returns at least one node.
      var ioNodes = buildIoSpecNodes(iw.IoSpecs, ioBindingEntry);
      if (!ioNodes.IsEmpty)
      {
        stmts.Add(AasElementNode.NewAasSmc(
          makeScopedIdShort("Io", "Io"),
          null,
          ensureUniqueSiblings(ioNodes)));
      }

      // Calls SML
      if (!iw.CallBindings.IsEmpty)
      {
        // This path is used only when CallBindings is non-empty; otherwise the plain Calls list
        // below is used. If both are empty, no Calls list is written.
        var callIdxMap = MapModule.OfList(
          ListModule.MapIndexed(CallIndexMapper.Instance, iw.CallBindings));
        // Each binding maps to a list of (key, position) entries. These are flattened and folded
        // into one map, starting empty, for the call builder to look up.
        var callPlanEntriesNested = ListModule.MapIndexed(
          CallIdentifierMapper.Instance, iw.CallBindings);
        var callPlanEntries = ListModule.Concat(callPlanEntriesNested);
        var callPlanIdxMap = ListModule.Fold(
          CallPosMapAccumulator.Instance,
          MapModule.Empty<string, int>(),
          callPlanEntries);

        // Every builder gets the same context, including the authored decl and both index maps,
        // and one node is built per call binding.
        var callNodes = ListModule.Map(
          new CallSpecNodeBuilder(leanMode, selfSmId, fIdx, wIdx, sysShellIdBySysName, refIndexBySysName, projectUid, iw, authored, callIdxMap, callPlanIdxMap),
          iw.CallBindings);
        stmts.Add(SubmodelList("Calls", "Call", "Calls", null, callNodes));
      }
      else if (!iw.Calls.IsEmpty)
      {
        // The fallback builds one node per name in iw.Calls, without index maps or authored data.
        var callNodes = ListModule.Map(
          new CallNameNodeBuilder(leanMode, sysShellIdBySysName, refIndexBySysName, projectUid, iw),
          iw.Calls);
        stmts.Add(SubmodelList("Calls", "Call", "Calls", null, callNodes));
      }

      // Properties from the authored WorkDecl, if available
      if (authored != null)
        AddWorkProperties(leanMode, iw, stmts, authored, null);

      // Runtime state: Phase, ElapsedTime, OutputActive, TokenRootId, TimeoutFault
      if (!leanMode)
      {
        // A phase that is neither Going nor Finish is written as Ready.
        string phaseStr;
        if (iw.InitialPhase.IsGoing)
          phaseStr = "Going";
        else if (iw.InitialPhase.IsFinish)
          phaseStr = "Finish";
        else
          phaseStr = "Ready";
        // These runtime values are only set to their start state here. In lean mode, they are left
        // out entirely.
        stmts.Add(hotStr("Phase", null, phaseStr));
        stmts.Add(hotInt("ElapsedTime", null, 0));
        stmts.Add(hotBool("OutputActive", null, false));
        stmts.Add(hotInt("TokenRootId", null, 0));
        stmts.Add(hotBool("TimeoutFault", null, false));
      }

      // The work is keyed by its SourceName, scoped under "Work", and the same name is passed as
      // the optional second value.
      string sn = iw.SourceName;
      return AasElementNode.NewAasSmc(
        makeScopedIdShort("Work", sn),
        FSharpOption<string>.Some(iw.SourceName),
        ensureUniqueSiblings(SeqModule.ToList(stmts)));
    }

    // ── List lookup helpers ──

    internal static bool ContainsStringInList<T>(string value, T unused, FSharpList<string> items)
    {
      // The F# empty list is the only node whose TailOrNull is null, so the loop visits every
      // element and stops at the end. An empty list returns false.
      for (var rest = items; rest.TailOrNull != null; rest = rest.TailOrNull)
      {
        // String.Equals(string, string) compares ordinally and case-sensitively, and matches two
        // nulls. The T argument is never read.
        if (string.Equals(value, rest.HeadOrDefault))
          return true;
      }
      return false;
    }

    /// <summary>
    /// This has the same logic as ContainsStringInList; sn is tested against each entry and the T
    /// argument is ignored.
    /// </summary>
    internal static bool ContainsSystemNameInList<T>(string sn, T unused, FSharpList<string> items)
    {
      for (var rest = items; rest.TailOrNull != null; rest = rest.TailOrNull)
      {
        if (string.Equals(sn, rest.HeadOrDefault))
          return true;
      }
      return false;
    }

    // ── Endpoint formatting helpers ──

    internal static string resolveIoBindingOwnerSystem(
      FSharpList<string> sysNames,
      ControlProjectIr ir,
      IoBindingEntry b)
    {
      // The first rule takes the IR work that WorkIdMatcher accepts for b, if its SystemName is
      // one of sysNames.
      var irWork = ListModule.TryFind(
        new WorkIdMatcher(b), ir.Works);

      if (irWork != null)
      {
        string sysName = irWork.Value.SystemName;
        if (ContainsStringInList(sysName, sysName, sysNames))
          return irWork.Value.SystemName;
      }

      // The next fallback is the first sysNames entry that QualifiedIdPrefixMatcher built from b
      // accepts.
      var sysNameMatch = ListModule.TryFind(
        new QualifiedIdPrefixMatcher(b), sysNames);
      if (sysNameMatch != null) return sysNameMatch.Value;

      // After that comes the first active system that ActiveSystemMatcher accepts for these
      // sysNames.
      var activeMatch = ListModule.TryFind(
        new ActiveSystemMatcher(sysNames), ir.ActiveSystems);
      if (activeMatch != null) return activeMatch.Value;

      // Last come the first system name, then the project name, then "Main" when the project name
      // is blank. A non-empty string is always returned.
      if (!sysNames.IsEmpty) return sysNames.Head;
      if (string.IsNullOrWhiteSpace(ir.ProjectName)) return "Main";
      return ir.ProjectName;
    }

    internal static string ResolveEndpointName(
      string sysName,
      FSharpMap<string, IrWork> sysWorkById,
      FSharpFunc<IrWork, bool> isSysDirectWork,
      bool includeFlowPrefix,
      string rawRef)
    {
      // The literal "exit" never goes through the work lookup.
      if (string.Equals(rawRef, "exit")) return "exit";

      var irOpt = MapModule.TryFind(rawRef, sysWorkById);
      // A ref that is not a known work id is returned unchanged.
      if (irOpt == null) return rawRef;

      var ir = irOpt.Value;
      // Without the flow prefix, or for a work that isSysDirectWork accepts, only the bare
      // SourceName is used.
      if (!includeFlowPrefix || isSysDirectWork.Invoke(ir))
        return ir.SourceName;

      // The flow name goes after the indexed system segment. For example, sysName "S", SourceName
      // "S[1].Run" and FlowName "F" give "S[1].F.Run".
      if (ir.SourceName.StartsWith(sysName + "[", StringComparison.Ordinal))
      {
        int dotIdx = ir.SourceName.IndexOf('.');
        if (dotIdx > 0)
          return ir.SourceName.Substring(0, dotIdx) + "." + ir.FlowName + ir.SourceName.Substring(dotIdx);
        // With no dot, the flow name is prefixed instead. For example, "S[1]" becomes "F.S[1]".
        return PrintfModule.PrintFormatToStringThen(
          new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s.%s"))
          .Invoke(ir.FlowName).Invoke(ir.SourceName);
      }

      // All other names get the prefix FlowName + ".", so "Run" in flow "F" gives "F.Run".
      return PrintfModule.PrintFormatToStringThen(
        new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s.%s"))
        .Invoke(ir.FlowName).Invoke(ir.SourceName);
    }

    internal static string JoinEndpointNames(
      string sysName,
      FSharpMap<string, IrWork> sysWorkById,
      FSharpFunc<IrWork, bool> isSysDirectWork,
      bool includeFlowPrefix,
      FSharpList<EndpointItem> items)
    {
      // Each item becomes a resolved name, and the names are joined with ", ". An empty list gives
      // an empty string.
      var labels = ListModule.Map(
        new EndpointLabelMapper(sysName, sysWorkById, isSysDirectWork, includeFlowPrefix), items);
      return string.Join(", ", labels);
    }

    internal static string BuildEndpointIdShort(
      string sysName,
      FSharpMap<string, IrWork> sysWorkById,
      FSharpFunc<IrWork, bool> isSysDirectWork,
      bool includeFlowPrefix,
      string fallback,
      FSharpList<EndpointItem> items)
    {
      // Pattern match: empty -> fallback; one item; two items; more items
      if (items.TailOrNull == null)
        return fallback;

      // A single item gives its resolved name, scoped under the fallback stem.
      if (items.TailOrNull.TailOrNull == null)
      {
        // Single item
        var item = items.HeadOrDefault;
        return makeScopedIdShort(fallback,
          ResolveEndpointName(sysName, sysWorkById, isSysDirectWork, includeFlowPrefix, item.Ref));
      }

      var rest = items.TailOrNull;
      // rest holds at least one item here, so this test is true only for three or more items.
      if (rest.TailOrNull.TailOrNull != null)
      {
        // Three or more items
        string headLabel = makeScopedIdShort(fallback,
          ResolveEndpointName(sysName, sysWorkById, isSysDirectWork, includeFlowPrefix, items.HeadOrDefault.Ref));
        // The suffix counts the items after the first. For example, four items give
        // "<head>_Plus3".
        return PrintfModule.PrintFormatToStringThen(
          new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string>("%s_Plus%d"))
          .Invoke(headLabel).Invoke(rest.Length);
      }

      var secondItem = rest.HeadOrDefault;
      var firstItem = items.HeadOrDefault;
      string firstLabel = makeScopedIdShort(fallback,
        ResolveEndpointName(sysName, sysWorkById, isSysDirectWork, includeFlowPrefix, firstItem.Ref));
      string secondLabel = makeScopedIdShort(fallback,
        ResolveEndpointName(sysName, sysWorkById, isSysDirectWork, includeFlowPrefix, secondItem.Ref));
      string combined = firstLabel + "_" + secondLabel;
      // Two labels are joined with "_" if the result is at most 52 characters. Otherwise the
      // result is "<first>_Plus1".
      if (combined.Length <= 52) return combined;
      return PrintfModule.PrintFormatToStringThen(
        new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("%s_Plus1")).Invoke(firstLabel);
    }

    internal static FSharpOption<string> TrimToMaxLength(string raw)
    {
      // Null, empty or all-whitespace input gives None, not an empty string.
      if (string.IsNullOrWhiteSpace(raw)) return null;
      string trimmed = raw.Trim();
      // Trimming happens before the 128-character cut, so surrounding spaces do not count toward
      // the limit.
      return FSharpOption<string>.Some(trimmed.Length > 128 ? trimmed.Substring(0, 128) : trimmed);
    }

    // ── Endpoint node builders ──

    internal static AasElementNode BuildEndpointList(
      AasType2Model.SystemSeqRefIndex selfRefIndex,
      string selfSmId,
      string listKey,
      string stem,
      FSharpList<EndpointItem> items)
    {
      // Each item is built with its index and the given stem, then listed under listKey with
      // "Endpoint" entries.
      var nodes = ListModule.MapIndexed(
        new EndpointElementBuilder(selfRefIndex, selfSmId, stem), items);
      return SubmodelList(listKey, "Endpoint", listKey, null, nodes);
    }

    internal static FSharpList<AasElementNode> BuildSourceNodes(
      AasType2Model.SystemSeqRefIndex selfRefIndex,
      string selfSmId,
      FSharpList<EndpointItem> items)
    {
      // An empty list gives no nodes.
      if (items.TailOrNull == null)
        return FSharpList<AasElementNode>.Empty;

      // Matches: [item] where item.Role = NormalRole
      if (items.TailOrNull.TailOrNull == null
          && items.HeadOrDefault.Role.Equals(EndpointRole.NormalRole))
      {
        // A single normal item becomes one "Source" reference. If TryBuildRefElement returns None,
        // the source is dropped, with no fallback to a list.
        var branch = TryBuildRefElement(selfRefIndex, selfSmId, "Source", "Source", items.HeadOrDefault.Ref);
        if (branch != null)
          return FSharpList<AasElementNode>.Cons(branch.Value, FSharpList<AasElementNode>.Empty);
        return FSharpList<AasElementNode>.Empty;
      }
      // Two or more items, or a single item whose role is not Normal, always become a "Sources"
      // list with stem "Src".
      return FSharpList<AasElementNode>.Cons(
        BuildEndpointList(selfRefIndex, selfSmId, "Sources", "Src", items),
        FSharpList<AasElementNode>.Empty);
    }

    internal static FSharpList<AasElementNode> BuildTargetNodes(
      AasType2Model.SystemSeqRefIndex selfRefIndex,
      string selfSmId,
      FSharpList<EndpointItem> items)
    {
      // An empty list gives no nodes.
      if (items.TailOrNull == null)
        return FSharpList<AasElementNode>.Empty;

      if (items.TailOrNull.TailOrNull == null)
      {
        // Only a single item is checked for a special role here.
        var item = items.HeadOrDefault;

        // Matches: [item] where item.Role = ExitRole
        if (item.Role.Equals(EndpointRole.ExitRole))
          return FSharpList<AasElementNode>.Cons(
            propBool("TargetExit", null, true),
            FSharpList<AasElementNode>.Empty);

        // Matches: [item] where item.Role = NormalRole
        if (item.Role.Equals(EndpointRole.NormalRole))
        {
          // A single normal item becomes one "Target" reference. If TryBuildRefElement returns
          // None, nothing is written.
          var branch = TryBuildRefElement(selfRefIndex, selfSmId, "Target", "Target", item.Ref);
          if (branch != null)
            return FSharpList<AasElementNode>.Cons(branch.Value, FSharpList<AasElementNode>.Empty);
          return FSharpList<AasElementNode>.Empty;
        }
      }

      // Two or more items, or a single item of another role, become a "Targets" list with stem
      // "Tgt".
      return FSharpList<AasElementNode>.Cons(
        BuildEndpointList(selfRefIndex, selfSmId, "Targets", "Tgt", items),
        FSharpList<AasElementNode>.Empty);
    }

    internal static FSharpFunc<IrEdgeGroup, AasElementNode> CreateEdgeGroupMapper(
      bool leanMode,
      string sysName,
      FSharpMap<string, IrWork> sysWorkById,
      AasType2Model.SystemSeqRefIndex selfRefIndex,
      FSharpFunc<IrWork, bool> isSysDirectWork,
      string selfSmId,
      bool includeFlowPrefix)
    {
      // The returned function closes over all the given context, so one instance can map every
      // edge group of one system.
      return new EdgeGroupElementBuilder(
        leanMode, sysName, sysWorkById, selfRefIndex, isSysDirectWork, selfSmId, includeFlowPrefix);
    }
  }
}
