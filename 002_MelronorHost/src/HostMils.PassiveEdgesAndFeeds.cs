/*
 * Supports a host that turns a control project's IR into executable plans. It decides whether a
 * passive system's token-reset edge can be merged into its caller, and checks that API aliases and
 * compound observe completions resolve to exactly one Work. It also builds and reads feed API
 * options from JSON, derives a lineage hash from a schedule prefix, and converts scalar values to
 * JSON nodes. IsTokenResetPair checks the edge's shape and then defers to CanMergePassiveEdge.
 * ResolveApiAlias follows shortcuts until it reaches ResolveCompoundObserve. Feed entries built by
 * BuildFeedApis are matched by ReadFeedApi through GetCommandableFeedApi. Every rejection is
 * raised as Unsupported with a code and a detail message.
 */
using System;
using System.Collections;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host {
  public static partial class HostMils
  {
    internal static bool IsSystemInRoles(ControlProjectIr ir, bool isV2, string sysName)
    {
      // In v2 projects the answer comes only from the SystemRoles map. Otherwise it comes from
      // scanning the Works list.
      if (isV2)
      {
        FSharpOption<RelativeSystemRole> optionalValue = MapModule.TryFind<string, RelativeSystemRole>(sysName, ir.SystemRoles);
        if (optionalValue != null)
        {
          FSharpOption<RelativeSystemRole> x = optionalValue;
          // Only role tags 2 and 3 count as being in roles. A missing entry or any other tag
          // yields false.
          switch (x.Value.Tag)
          {
            case 2:
            case 3:
              return true;
          }
        }
        return false;
      }
      // True as soon as any Work satisfies the filter built from sysName. An empty Works list
      // gives false.
      return ListModule.Exists<IrWork>((FSharpFunc<IrWork, bool>)new HostMils.PassiveSystemWorkFilter(sysName), ir.Works);
    }

    /// <summary>
    /// Linear scan with ordinal string equality. For example, "B" against ["A"; "B"] returns true
    /// on the second cell. The e argument plays no part in the result.
    /// </summary>
    internal static bool ListContainsValue<TItem>(string value, TItem e, FSharpList<string> xs1)
    {
      // An F# list cell whose tail is null is the empty list, so the loop stops at the end of the
      // list.
      while (!(xs1.TailOrNull is null))
      {
        FSharpList<string> list2 = xs1;
        FSharpList<string> tailOrNull = list2.TailOrNull;
        string value2 = list2.HeadOrDefault;
        if (string.Equals(value, value2))
        {
          return true;
        }
        xs1 = tailOrNull;
      }
      return false;
    }

    internal static bool AllSourcesAreRuntime(ControlProjectIr ir, bool isV2, FSharpMap<string, IrWork> runtimeWorks, IrEdgeGroup edge)
    {
      // List.forall is true for an empty Sources list, so an edge with no sources passes.
      return ListModule.ForAll<EndpointItem>((FSharpFunc<EndpointItem, bool>)new HostMils.PassiveEndpointFilter(ir, isV2, runtimeWorks), edge.Sources);
    }

    /// <summary>
    /// Both source.Ref and target.Ref must be keys of runtimeWorks, because the map indexer throws
    /// for a missing key. The result is true only when the target is an isolation candidate and
    /// both Works satisfy every shape condition below.
    /// </summary>
    internal static bool CanMergePassiveEdge(ControlProjectIr ir, FSharpMap<string, IrWork> runtimeWorks, FSharpSet<string> callTargets, FSharpSet<string> exposedApiTargets, FSharpSet<string> unresolvedApiSystems, IrEdgeGroup edge, EndpointItem target, EndpointItem source, Unit unitVar)
    {
      IrWork sourceWork = runtimeWorks[source.Ref];
      IrWork work = runtimeWorks[target.Ref];
      // The source must have exactly one edge group matched by EdgeFromCommand. Zero or several
      // groups block the merge.
      bool ownSource = ListModule.Filter<IrEdgeGroup>((FSharpFunc<IrEdgeGroup, bool>)new HostMils.EdgeFromCommand(sourceWork), ir.Edges).Length == 1;
      bool isolatedCandidate;
      // The target must be neither a call target nor an exposed API target, and every edge must
      // pass IsIndependentEdge. Only then are the mutexes checked, each of which must pass
      // MutexExcludesHelper.
      if (!callTargets.Contains(work.Id) && !exposedApiTargets.Contains(work.Id) && ListModule.ForAll<IrEdgeGroup>((FSharpFunc<IrEdgeGroup, bool>)new HostMils.IsIndependentEdge(edge, work), ir.Edges))
      {
        isolatedCandidate = ListModule.ForAll<IrMutex>((FSharpFunc<IrMutex, bool>)new HostMils.MutexExcludesHelper(work), ir.Mutexes);
      }
      else
      {
        isolatedCandidate = false;
      }
      bool callerIsolationCandidate = isolatedCandidate;
      // Both Works must be passive, in the same system instance and flow, and the source system
      // must not be unresolved. The source must be a call target with no calls of its own. The
      // target must be inert: zero duration and sensing, not initially finished, default normal
      // policies, no guard expressions, and empty interlock, call, binding, IO and token-op lists.
      if (sourceWork.SystemKind.Equals(SystemKind.PassiveSystem, LanguagePrimitives.GenericEqualityComparer) && work.SystemKind.Equals(SystemKind.PassiveSystem, LanguagePrimitives.GenericEqualityComparer) && string.Equals(sourceWork.SystemInstanceId, work.SystemInstanceId) && string.Equals(sourceWork.FlowName, work.FlowName) && !unresolvedApiSystems.Contains(sourceWork.SystemName) && ownSource && callTargets.Contains(sourceWork.Id) && sourceWork.Calls.TailOrNull is null && sourceWork.CallBindings.TailOrNull is null && work.DurationMs == 0 && work.SensingMs == 0 && !work.InitialFinished && work.ActionPolicy.Equals(ActionPolicy.NewActionNormal((FSharpOption<int>)null), LanguagePrimitives.GenericEqualityComparer) && work.SensingPolicy.Equals(SensingPolicy.NewSensingNormal((FSharpOption<int>)null), LanguagePrimitives.GenericEqualityComparer) && work.WhenExpr is null && work.SkipWhenExpr is null && work.WhileExpr is null && work.Interlocks.TailOrNull is null && work.Calls.TailOrNull is null && work.CallBindings.TailOrNull is null && work.IoSpecs.TailOrNull is null && work.TokenOps.TailOrNull is null)
      {
        return callerIsolationCandidate;
      }
      else
      {
        return false;
      }
    }

    internal static bool IsTokenResetPair(ControlProjectIr ir, FSharpMap<string, IrWork> runtimeWorks, FSharpSet<string> callTargets, FSharpSet<string> exposedApiTargets, FSharpSet<string> unresolvedApiSystems, IrEdgeGroup edge)
    {
      FSharpList<EndpointItem> sources = edge.Sources;
      FSharpList<EndpointItem> targets = edge.Targets;
      // Matches exactly one source and exactly one target. A cell whose tail's tail is null holds
      // a single element, so empty or longer lists fall through to false.
      if (!(sources.TailOrNull is null))
      {
        FSharpList<EndpointItem> list = sources;
        if (list.TailOrNull.TailOrNull is null && !(targets.TailOrNull is null))
        {
          FSharpList<EndpointItem> list1 = targets;
          if (list1.TailOrNull.TailOrNull is null)
          {
            EndpointItem headOrDefault = list1.HeadOrDefault;
            EndpointItem item = list.HeadOrDefault;
            CausalOp op = edge.Op;
            CausalOp resetOp = CausalOp.TokenReset;
            bool resetPair = false;
            // The edge must be a TokenReset that is not a self cycle and joins two different refs.
            // Both endpoints must have NormalRole, and only the target's presence in runtimeWorks
            // is checked here.
            if (op.Equals(resetOp, LanguagePrimitives.GenericEqualityComparer) && !edge.IsSelfCycle && !string.Equals(item.Ref, headOrDefault.Ref))
            {
              if (item.Role.Equals(EndpointRole.NormalRole, LanguagePrimitives.GenericEqualityComparer) && headOrDefault.Role.Equals(EndpointRole.NormalRole, LanguagePrimitives.GenericEqualityComparer))
              {
                resetPair = runtimeWorks.ContainsKey(headOrDefault.Ref);
              }
            }
            if (resetPair)
            {
              EndpointItem target = list1.HeadOrDefault;
              EndpointItem source = list.HeadOrDefault;
              return CanMergePassiveEdge(ir, runtimeWorks, callTargets, exposedApiTargets, unresolvedApiSystems, edge, target, source, null);
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Returns without any check when the API has no status expression.
    /// </summary>
    internal static void ResolveCompoundObserve(ControlProjectIr ir, AuthoringResult analysis, IrWork target, string system, ApiDecl api, Unit unitVar)
    {
      FSharpOption<string> statusPathOpt = api.StatusExprOpt;
      if (!(statusPathOpt is null))
      {
        FSharpOption<string> optionalValue = statusPathOpt;
        string statusPath = optionalValue.Value;
        // Candidates are sought in three stages, each used only if the previous one found nothing:
        // system-scoped matches, then project-wide matches, then source matches.
        FSharpList<IrWork> sameSystem = ListModule.Filter<IrWork>((FSharpFunc<IrWork, bool>)new HostMils.MatchesSystemObservation(analysis, system, statusPath), ir.Works);
        FSharpList<IrWork> matching;
        if (!(sameSystem.TailOrNull is null))
        {
          matching = sameSystem;
        }
        else
        {
          FSharpList<IrWork> sameFlat = ListModule.Filter<IrWork>((FSharpFunc<IrWork, bool>)new HostMils.MatchesProjectObservation(analysis, statusPath), ir.Works);
          if (!(sameFlat.TailOrNull is null))
          {
            matching = sameFlat;
          }
          else
          {
            matching = ListModule.Filter<IrWork>((FSharpFunc<IrWork, bool>)new HostMils.MatchesSourceObservation(system, statusPath), ir.Works);
          }
        }
        FSharpList<IrWork> candidates = matching;
        // Exactly one candidate is required. If it is the command Work itself (same QualifiedId),
        // completion is local. A different Work is accepted only when the language version is
        // "ds2/v2". No match, several matches, or a rejected single match all throw.
        if (!(candidates.TailOrNull is null))
        {
          FSharpList<IrWork> list = candidates;
          if (list.TailOrNull.TailOrNull is null)
          {
            IrWork item = list.HeadOrDefault;
            bool localCompletion;
            if (string.Equals(item.QualifiedId, target.QualifiedId))
            {
              localCompletion = true;
            }
            else
            {
              localCompletion = string.Equals(ir.LanguageVersion, "ds2/v2");
            }
            if (localCompletion)
            {
              return;
            }
          }
        }
        throw new HostMils.Unsupported("MILS-EUNSUPPORTED", "Compound API observe completion differs from the command Work or is ambiguous; no partial execution is substituted.");
      }
    }

    /// <summary>
    /// Follows shortcut references from apiId until it reaches an undeclared id, a declaration
    /// without a shortcut, or a shortcut that resolves nowhere.
    /// </summary>
    internal static void ResolveApiAlias(ControlProjectIr ir, AuthoringResult analysis, FSharpMap<string, Tuple<string, ApiDecl>> apiDeclarations, FSharpSet<string> seen, string apiId, IrWork target)
    {
      while (true)
      {
        // seen holds every id already left behind, so a chain such as A to B to A throws on the
        // second visit to A.
        if (seen.Contains(apiId))
        {
          throw new HostMils.Unsupported("MILS-EUNSUPPORTED", "Cyclic API aliases cannot execute.");
        }
        FSharpOption<Tuple<string, ApiDecl>> optionalValue = MapModule.TryFind<string, Tuple<string, ApiDecl>>(apiId, apiDeclarations);
        // Unknown API ids end resolution silently.
        if (optionalValue is null)
        {
          return;
        }
        FSharpOption<Tuple<string, ApiDecl>> x = optionalValue;
        string source = x.Value.Item1;
        ApiDecl api = x.Value.Item2;
        FSharpOption<string> optionalValue1 = api.ShortcutRef;
        if (optionalValue1 is null)
        {
          // A declaration without a shortcut is compound, so its observe completion is validated
          // against the target.
          ResolveCompoundObserve(ir, analysis, target, source, api, null);
          return;
        }
        string shortcutRef = optionalValue1.Value;
        // The bare shortcut is tried before the source-qualified form, and the first declared one
        // wins. For example, source "Valve" with shortcut "Close" tries "Close" and then
        // "Valve.Close".
        FSharpList<string> matches = ListModule.Filter<string>((FSharpFunc<string, bool>)new HostMils.ContainsApiKey(apiDeclarations), FSharpList<string>.Cons(shortcutRef, FSharpList<string>.Cons(source + "." + shortcutRef, FSharpList<string>.Empty)));
        if (matches.TailOrNull is null)
        {
          return;
        }
        string value = matches.HeadOrDefault;
        // SetModule.Add returns a new set, so the caller's seen set is left unchanged.
        seen = SetModule.Add<string>(apiId, seen);
        apiId = value;
      }
    }

    /// <summary>
    /// Always returns a one-element list. The tuple holds the feed API, whether replay is selected,
    /// and a flag that is always true.
    /// </summary>
    internal static FSharpList<Tuple<MilsFeedApi, bool, bool>> BuildFeedApis(SdfDocument sdf, AuthoringWork entry, FSharpSet<string> activeScope, ControlProjectIr scopedIr, string entryIr, Unit unitVar)
    {
      FSharpList<string> terminals = SetModule.ToList<string>(MilsEngine.terminalWorks(scopedIr, entryIr, activeScope));
      bool replaySelected;
      // Replay is selected when the entry's flow links contain a reset link. When no flow matches,
      // the system's own links are used instead. When no system matches, replay is false.
      FSharpOption<SystemDecl> optionalValue = ListModule.TryFind<SystemDecl>((FSharpFunc<SystemDecl, bool>)new HostMils.MatchesEntrySystem(entry), sdf.Project.Systems);
      FSharpOption<bool> optionalValue1;
      if (optionalValue is null)
      {
        optionalValue1 = null;
      }
      else
      {
        FSharpOption<SystemDecl> x = optionalValue;
        SystemDecl target = x.Value;
        FSharpOption<FlowDecl> optionalValue2 = ListModule.TryFind<FlowDecl>((FSharpFunc<FlowDecl, bool>)new HostMils.MatchesEntryFlow(entry), target.Flows);
        FSharpOption<FSharpList<CausalLink>> optionalValue3;
        if (optionalValue2 is null)
        {
          optionalValue3 = null;
        }
        else
        {
          FSharpOption<FlowDecl> x1 = optionalValue2;
          FlowDecl flow = x1.Value;
          optionalValue3 = FSharpOption<FSharpList<CausalLink>>.Some(flow.Links);
        }
        FSharpList<CausalLink> defaultLinks = target.Links;
        FSharpList<CausalLink> optionalValue4;
        if (optionalValue3 is null)
        {
          optionalValue4 = defaultLinks;
        }
        else
        {
          optionalValue4 = optionalValue3.Value;
        }
        optionalValue1 = FSharpOption<bool>.Some(ListModule.Exists<CausalLink>((FSharpFunc<CausalLink, bool>)HostMils.IsResetLink.Instance, optionalValue4));
      }
      FSharpOption<bool> optionalValue5 = optionalValue1;
      bool value;
      if (optionalValue5 is null)
      {
        value = false;
      }
      else
      {
        value = optionalValue5.Value;
      }
      replaySelected = value;
      string name = entry.id;
      string system = entryIr;
      FSharpList<string> terminalWorks = terminals;
      bool isSelfAutostart;
      // With no terminal Works the feed counts as self-autostarting. Otherwise the engine decides
      // whether the round loops back on itself.
      if (terminals.TailOrNull is null)
      {
        isSelfAutostart = true;
      }
      else
      {
        isSelfAutostart = MilsEngine.isSelfLoopingRound(scopedIr, entryIr, terminals);
      }
      // entry.id is passed both as the API name and as the last constructor argument.
      return FSharpList<Tuple<MilsFeedApi, bool, bool>>.Cons(new Tuple<MilsFeedApi, bool, bool>(new MilsFeedApi(name, system, terminalWorks, isSelfAutostart, entry.id), replaySelected, true), FSharpList<Tuple<MilsFeedApi, bool, bool>>.Empty);
    }

    /// <summary>
    /// Returns the ApiName of the first available tuple accepted by MatchesApiValue. If none is
    /// accepted, it throws MILS-EOPTION naming the requested value.
    /// </summary>
    internal static string GetCommandableFeedApi(AuthoringWork entry, FSharpList<Tuple<MilsFeedApi, bool, bool>> available, string value)
    {
      FSharpOption<Tuple<MilsFeedApi, bool, bool>> optionalValue = ListModule.TryFind<Tuple<MilsFeedApi, bool, bool>>((FSharpFunc<Tuple<MilsFeedApi, bool, bool>, bool>)new HostMils.MatchesApiValue(entry, value), available);
      FSharpOption<Tuple<MilsFeedApi, bool, bool>> plan;
      if (!(optionalValue is null))
      {
        plan = optionalValue;
        return plan.Value.Item1.ApiName;
      }
      else
      {
        string message = "feed api is not commandable in this flow: " + value;
        throw new HostMils.Unsupported("MILS-EOPTION", message);
      }
    }

    /// <summary>
    /// Same ordinal linear scan as ListContainsValue, used for key lookups. The e argument does not
    /// affect the result.
    /// </summary>
    internal static bool ListContainsKey<TItem>(string key, TItem e, FSharpList<string> xs1)
    {
      while (!(xs1.TailOrNull is null))
      {
        FSharpList<string> list2 = xs1;
        FSharpList<string> tailOrNull = list2.TailOrNull;
        string value2 = list2.HeadOrDefault;
        if (string.Equals(key, value2))
        {
          return true;
        }
        xs1 = tailOrNull;
      }
      return false;
    }

    /// <summary>
    /// A missing "api" property falls back to defaultApi. A present one must be a non-blank JSON
    /// string, which is then checked for commandability.
    /// </summary>
    internal static string ReadFeedApi(AuthoringWork entry, FSharpList<Tuple<MilsFeedApi, bool, bool>> available, string defaultApi, JsonObject item)
    {
      JsonNode? rawApi;
      JsonValue? apiValue;
      string? value;
      if (!item.TryGetPropertyValue("api", out rawApi))
      {
        return defaultApi;
      }
      else
      {
        // A JSON null or a non-value node becomes null here and ends in the throw below.
        apiValue = rawApi as JsonValue;
      }
      if (!(apiValue is null) && apiValue.TryGetValue<string>(out value) && !string.IsNullOrWhiteSpace(value))
      {
        return GetCommandableFeedApi(entry, available, apiValue.GetValue<string>());
      }
      throw new HostMils.Unsupported("MILS-EOPTION", "A feed api must be a non-empty api name.");
    }

    /// <summary>
    /// A missing property yields an empty list. A present one must be a JSON array with at most
    /// limit entries. For example, with limit 3, four entries throw and three are returned in
    /// order.
    /// </summary>
    internal static FSharpList<JsonNode?> ReadFeedArray(JsonObject feed, string name, int limit)
    {
      JsonNode? raw;
      JsonArray? value;
      if (!feed.TryGetPropertyValue(name, out raw))
      {
        return FSharpList<JsonNode?>.Empty;
      }
      else
      {
        value = raw as JsonArray;
      }
      if (!(value is null))
      {
        if (value.Count <= limit)
        {
          JsonArray array = value;
          return SeqModule.ToList<JsonNode?>(array);
        }
      }
      // Builds the message with the property name and limit substituted into the format string.
      FSharpFunc<string, FSharpFunc<int, string>> item = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("feed %s must be an array of at most %d entries."));
      string message = FSharpFunc<string, int>.InvokeFast<string>((FSharpFunc<string, FSharpFunc<int, string>>)new HostMils.FeedFormatInvoker(item), name, limit);
      throw new HostMils.Unsupported("MILS-EOPTION", message);
    }

    /// <summary>
    /// Produces "lineage|scan|hash", where scan is formatted with the invariant culture. The hash
    /// is the lowercase hex SHA-256 of the UTF-8 schedule prefix for that scan, so lineage "L" with
    /// scan 12 gives "L|12|" followed by 64 hex characters.
    /// </summary>
    internal static string ComputeLineageHash(MilsFeedPlan plan, string lineage, int scan)
    {
      string[] strings = new string[5];
      strings[0] = lineage;
      strings[1] = "|";
      strings[2] = ((System.IFormattable)scan).ToString((string)null, System.Globalization.CultureInfo.InvariantCulture);
      strings[3] = "|";
      string[] strArray = strings;
      int index = 4;
      string value = schedulePrefix(plan, scan);
      byte[] array = System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(value));
      strArray[index] = System.Convert.ToHexString(array).ToLowerInvariant();
      return string.Concat(strings);
    }

    internal static JsonNode? ToJsonNode(ScalarValue _arg1)
    {
      JsonNodeOptions? c = default(JsonNodeOptions?);
      // Maps each scalar tag to a JSON node: integers, reals and long reals become numbers, and
      // strings stay strings. Tags 5 and 6 become the fixed strings shown. Any other tag is
      // handled as the boolean case.
      switch (_arg1.Tag)
      {
        case 1:
          ScalarValue.IntegerValue integerValue = (ScalarValue.IntegerValue)_arg1;
          int value = integerValue.Item;
          int number2 = value;
          c = default(JsonNodeOptions?);
          return JsonValue.Create(number2, c);
        case 2:
          ScalarValue.RealValue realValue = (ScalarValue.RealValue)_arg1;
          // The single-precision value is widened to double before it is stored.
          float value1 = realValue.Item;
          double number3 = value1;
          c = default(JsonNodeOptions?);
          return JsonValue.Create(number3, c);
        case 3:
          ScalarValue.LRealValue lRealValue = (ScalarValue.LRealValue)_arg1;
          double value2 = lRealValue.Item;
          double number4 = value2;
          c = default(JsonNodeOptions?);
          return JsonValue.Create(number4, c);
        case 4:
          ScalarValue.StringValue stringValue = (ScalarValue.StringValue)_arg1;
          string value3 = stringValue.Item;
          string text = value3;
          c = default(JsonNodeOptions?);
          return JsonValue.Create(text, c);
        case 5:
          c = default(JsonNodeOptions?);
          return JsonValue.Create("UNMEASURED", c);
        case 6:
          c = default(JsonNodeOptions?);
          return JsonValue.Create("NOT_APPLICABLE", c);
        default:
          ScalarValue.BooleanValue booleanValue = (ScalarValue.BooleanValue)_arg1;
          bool value4 = booleanValue.Item;
          bool flag = value4;
          return JsonValue.Create(flag, c);
      }
    }

    /// <summary>
    /// Exception carrying an error code and a detail text. Two instances are equal when both
    /// strings match ordinally.
    /// </summary>
    internal class Unsupported : Exception, IStructuralEquatable
    {
      internal string code;
      internal string detail;

      internal Unsupported(string data0, string data1)
      {
        code = data0;
        detail = data1;
      }

      internal string Data0
      {
        get
        {
          return code;
        }
      }

      internal string Data1
      {
        get
        {
          return detail;
        }
      }

      public override string Message
      {
        get
        {
          // Message renders the whole exception with F# structured formatting (%+A), which
          // includes both fields.
          return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Unsupported, string>>(new PrintfFormat<FSharpFunc<Unsupported, string>, Unit, string, string, Unsupported>("%+A")).Invoke(this);
        }
      }

      /// <summary>
      /// Mixes the detail hash first and then the code hash, using shift-and-add steps with a fixed
      /// constant. Equal strings give equal hashes, which keeps this consistent with Equals. String
      /// hashes in .NET are not stable across processes.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        int hash = 0;
        int detailHash = Data1 == null ? 0 : Data1.GetHashCode();
        hash = -1640531527 + (detailHash + ((hash << 6) + (hash >> 2)));
        int codeHash = Data0 == null ? 0 : Data0.GetHashCode();
        hash = -1640531527 + (codeHash + ((hash << 6) + (hash >> 2)));
        return hash;
      }

      public override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// The comparer is ignored, and the comparison is the same as the plain Equals.
      /// </summary>
      internal bool Equals(Exception obj, IEqualityComparer comp)
      {
        return Equals(obj);
      }

      public bool Equals(object obj, IEqualityComparer comp)
      {
        Exception other = obj as Exception;
        if (other != null)
        {
          return Equals(other, comp);
        }
        return false;
      }

      /// <summary>
      /// Any exception that is not an Unsupported compares unequal.
      /// </summary>
      internal bool Equals(Exception obj)
      {
        if (obj is Unsupported other)
        {
          return string.Equals(Data0, other.Data0) && string.Equals(Data1, other.Data1);
        }
        return false;
      }

      public override bool Equals(object obj)
      {
        Exception other = obj as Exception;
        if (other != null)
        {
          return Equals(other);
        }
        return false;
      }
    }

    /// <summary>
    /// F# function object that returns its argument typed as JsonNode. A single shared Instance
    /// serves each node type.
    /// </summary>
    [Serializable]
    internal sealed class JsonNodeUpcaster<TNode> : FSharpFunc<TNode, JsonNode> where TNode : JsonNode
    {
      internal static readonly JsonNodeUpcaster<TNode> Instance = new JsonNodeUpcaster<TNode>();

      internal JsonNodeUpcaster()
      {
      }

      public override JsonNode Invoke(TNode value)
      {
        return value;
      }
    }
  }
}
