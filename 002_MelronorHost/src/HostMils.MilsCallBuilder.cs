/*
 * Provides small F# function objects that the host's MILS translation passes to List, Array and
 * Map helpers as predicates, selectors and mappers. Each object holds the values it needs (the IR,
 * lookup maps, a helper or command work, names) in public fields set once by its constructor, and
 * its Invoke runs one test or one transformation per element. MapAuthoringCalls drives
 * MilsCallBuilder over an authoring work's calls to turn each call into a runtime MilsCall. When a
 * call cannot be bound to exactly one IR call binding, the builder throws Unsupported with an
 * identity or unsupported code. Other objects filter IR edges and mutexes against a helper or
 * command work, resolve observation works, and build feed API tuples from API rounds.
 */
namespace Melronor.Host
{
  public static partial class HostMils
  {
    internal sealed partial class ResultToOptionMapper
      : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<string,
          Microsoft.FSharp.Core.FSharpResult<System.Tuple<Melronor.Core.SystemDecl,
          Microsoft.FSharp.Core.FSharpOption<Melronor.Core.FlowDecl>,
          Melronor.Core.WorkDecl,
          Microsoft.FSharp.Core.FSharpOption<string>,
          Microsoft.FSharp.Core.FSharpOption<string>,
          Microsoft.FSharp.Collections.FSharpList<string>>,
          System.Tuple<string,
          string,
          bool>>>, Microsoft.FSharp.Core.FSharpOption<string>>
    {
      /// <summary>
      /// One shared instance is used, because the mapper keeps no state.
      /// </summary>
      internal static readonly Melronor.Host.HostMils.ResultToOptionMapper Instance = new Melronor.Host.HostMils.ResultToOptionMapper();
      
      /// <summary>
      /// Keeps the path of each entry whose result failed. FSharpResult uses tag 1 for Error, so an
      /// Error yields Some(path) and an Ok yields None. A choose-style pass using this mapper
      /// therefore collects only the failing paths.
      /// </summary>
      public override Microsoft.FSharp.Core.FSharpOption<string> Invoke(System.Tuple<string,
      Microsoft.FSharp.Core.FSharpResult<System.Tuple<Melronor.Core.SystemDecl,
      Microsoft.FSharp.Core.FSharpOption<Melronor.Core.FlowDecl>,
      Melronor.Core.WorkDecl,
      Microsoft.FSharp.Core.FSharpOption<string>,
      Microsoft.FSharp.Core.FSharpOption<string>,
      Microsoft.FSharp.Collections.FSharpList<string>>,
      System.Tuple<string,
      string,
      bool>>> tupledArg)
      {
        string path = tupledArg.Item1;
        Microsoft.FSharp.Core.FSharpResult<System.Tuple<Melronor.Core.SystemDecl,
        Microsoft.FSharp.Core.FSharpOption<Melronor.Core.FlowDecl>,
        Melronor.Core.WorkDecl,
        Microsoft.FSharp.Core.FSharpOption<string>,
        Microsoft.FSharp.Core.FSharpOption<string>,
        Microsoft.FSharp.Collections.FSharpList<string>>,
        System.Tuple<string,
        string,
        bool>> r = tupledArg.Item2;
        if (r.Tag == 1)
        {
          return Microsoft.FSharp.Core.FSharpOption<string>.Some(path);
        }
        else
        {
          // Null is how FSharpOption represents None.
          return null;
        }
      }
    }
    
    [System.Serializable]
    internal sealed class MatchesCommandRef
      : Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.EndpointItem, bool>
    {
      /// <summary>
      /// The work whose Id is compared with endpoint refs. It is set once by the constructor.
      /// </summary>
      public Melronor.Ir.IrWork command;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal MatchesCommandRef(Melronor.Ir.IrWork command)
        : base()
      {
        this.command = command;
      }
      /// <summary>
      /// True when the endpoint's Ref equals the command's Id. EdgeFromCommand uses this test with
      /// List.exists over an edge's sources.
      /// </summary>
      public override bool Invoke(Melronor.Core.EndpointItem item)
      {
        return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<string>(item.Ref, command.Id);
      }
    }
    
    [System.Serializable]
    internal sealed class EdgeFromCommand
      : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrEdgeGroup, bool>
    {
      public Melronor.Ir.IrWork command;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal EdgeFromCommand(Melronor.Ir.IrWork command)
        : base()
      {
        this.command = command;
      }
      /// <summary>
      /// Selects edges that leave the command. Explicit reset edges are rejected outright. Any
      /// other edge qualifies if at least one source endpoint refers to the command's Id, so an
      /// edge with an empty Sources list never qualifies.
      /// </summary>
      public override bool Invoke(Melronor.Ir.IrEdgeGroup other)
      {
        if (!other.IsExplicitReset)
        {
          return Microsoft.FSharp.Collections.ListModule.Exists<Melronor.Core.EndpointItem>(new Melronor.Host.HostMils.MatchesCommandRef(command), other.Sources);
        }
        else
        {
          return false;
        }
      }
    }
    
    [System.Serializable]
    internal sealed class SourceNotHelper
      : Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.EndpointItem, bool>
    {
      public Melronor.Ir.IrWork helper;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal SourceNotHelper(Melronor.Ir.IrWork helper)
        : base()
      {
        this.helper = helper;
      }
      /// <summary>
      /// True when the source endpoint does not refer to the helper. It is combined with
      /// List.forall, so an edge passes only when none of its sources is the helper.
      /// </summary>
      public override bool Invoke(Melronor.Core.EndpointItem item)
      {
        return !Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<string>(item.Ref, helper.Id);
      }
    }
    
    [System.Serializable]
    internal sealed class TargetNotHelper
      : Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.EndpointItem, bool>
    {
      public Melronor.Ir.IrWork helper;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal TargetNotHelper(Melronor.Ir.IrWork helper)
        : base()
      {
        this.helper = helper;
      }
      /// <summary>
      /// Runs the same test as SourceNotHelper, applied to an edge's targets.
      /// </summary>
      public override bool Invoke(Melronor.Core.EndpointItem item)
      {
        return !Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<string>(item.Ref, helper.Id);
      }
    }
    
    [System.Serializable]
    internal sealed class IsIndependentEdge
      : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrEdgeGroup, bool>
    {
      public Melronor.Ir.IrEdgeGroup edge;
      /// <summary>
      /// The work whose Id must not appear in any endpoint of the other edges.
      /// </summary>
      public Melronor.Ir.IrWork helper;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal IsIndependentEdge(Melronor.Ir.IrEdgeGroup edge, Melronor.Ir.IrWork helper)
        : base()
      {
        this.edge = edge;
        this.helper = helper;
      }
      /// <summary>
      /// Keeps the edge under consideration itself, matched by EdgeIndex, plus every other edge
      /// that touches the helper on neither side. Example: with helper Id "H", an edge with sources
      /// [A] and targets [B] passes, while one with targets [B; H] fails. Empty Sources and Targets
      /// lists pass, since forall on an empty list is true.
      /// </summary>
      public override bool Invoke(Melronor.Ir.IrEdgeGroup other)
      {
        if (other.EdgeIndex == edge.EdgeIndex)
        {
          return true;
        }
        else
        {
          // Targets are checked only after all sources pass, so an edge whose source is the helper
          // is rejected without looking at its targets.
          if (Microsoft.FSharp.Collections.ListModule.ForAll<Melronor.Core.EndpointItem>(new Melronor.Host.HostMils.SourceNotHelper(helper), other.Sources))
          {
            return Microsoft.FSharp.Collections.ListModule.ForAll<Melronor.Core.EndpointItem>(new Melronor.Host.HostMils.TargetNotHelper(helper), other.Targets);
          }
          else
          {
            return false;
          }
        }
      }
    }
    
    [System.Serializable]
    internal sealed class MutexExcludesHelper
      : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrMutex, bool>
    {
      public Melronor.Ir.IrWork helper;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal MutexExcludesHelper(Melronor.Ir.IrWork helper)
        : base()
      {
        this.helper = helper;
      }
      /// <summary>
      /// A mutex pair is kept only when the helper appears on neither side. If Left is the helper,
      /// the Right side is never examined.
      /// </summary>
      public override bool Invoke(Melronor.Ir.IrMutex pair)
      {
        if (!Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<string>(pair.Left, helper.Id))
        {
          return !Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<string>(pair.Right, helper.Id);
        }
        else
        {
          return false;
        }
      }
    }
    
    [System.Serializable]
    internal sealed class IsUnresolvedEdge
      : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrEdgeGroup, bool>
    {
      /// <summary>
      /// These values are passed unchanged to AllSourcesAreRuntime and IsTokenResetPair; the filter
      /// itself only reads them.
      /// </summary>
      public Melronor.Ir.ControlProjectIr ir;
      public bool isV2;
      public Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> runtimeWorks;
      public Microsoft.FSharp.Collections.FSharpSet<string> callTargets;
      public Microsoft.FSharp.Collections.FSharpSet<string> exposedApiTargets;
      public Microsoft.FSharp.Collections.FSharpSet<string> unresolvedApiSystems;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal IsUnresolvedEdge(Melronor.Ir.ControlProjectIr ir, bool isV2, Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> runtimeWorks, Microsoft.FSharp.Collections.FSharpSet<string> callTargets, Microsoft.FSharp.Collections.FSharpSet<string> exposedApiTargets, Microsoft.FSharp.Collections.FSharpSet<string> unresolvedApiSystems)
        : base()
      {
        this.ir = ir;
        this.isV2 = isV2;
        this.runtimeWorks = runtimeWorks;
        this.callTargets = callTargets;
        this.exposedApiTargets = exposedApiTargets;
        this.unresolvedApiSystems = unresolvedApiSystems;
      }
      /// <summary>
      /// An edge counts only when three checks hold, in this order: AllSourcesAreRuntime is true,
      /// the edge is not an explicit reset, and IsTokenResetPair is false. IsTokenResetPair is
      /// therefore called only for non-reset edges whose sources pass the first check.
      /// </summary>
      public override bool Invoke(Melronor.Ir.IrEdgeGroup edge)
      {
        if (Melronor.Host.HostMils.AllSourcesAreRuntime(this.ir, this.isV2, this.runtimeWorks, edge))
        {
          if (!edge.IsExplicitReset)
          {
            return !Melronor.Host.HostMils.IsTokenResetPair(this.ir, this.runtimeWorks, this.callTargets, this.exposedApiTargets, this.unresolvedApiSystems, edge);
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
    }
    
    [System.Serializable]
    internal sealed class IsScopedEdge
      : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrEdgeGroup, bool>
    {
      public Melronor.Ir.ControlProjectIr ir;
      public bool isV2;
      public string scopeName;
      public Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> runtimeWorks;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal IsScopedEdge(Melronor.Ir.ControlProjectIr ir, bool isV2, string scopeName, Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> runtimeWorks)
        : base()
      {
        this.ir = ir;
        this.isV2 = isV2;
        this.scopeName = scopeName;
        this.runtimeWorks = runtimeWorks;
      }
      /// <summary>
      /// An edge whose Scope equals scopeName is accepted without calling AllSourcesAreRuntime. Any
      /// other edge is accepted only if that check holds.
      /// </summary>
      public override bool Invoke(Melronor.Ir.IrEdgeGroup edge)
      {
        if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<string>(edge.Scope, this.scopeName))
        {
          return true;
        }
        else
        {
          return Melronor.Host.HostMils.AllSourcesAreRuntime(this.ir, this.isV2, this.runtimeWorks, edge);
        }
      }
    }
    [System.Serializable]
    
    internal sealed class MatchesCallIndex
      : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrCallSpec, bool>
    {
      public int index;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal MatchesCallIndex(int index)
        : base()
      {
        this.index = index;
      }
      /// <summary>
      /// Matches call bindings by position. The index comes from Array.mapi in MapAuthoringCalls,
      /// so binding CallIndex values must follow the same zero-based order as the parent's calls
      /// array.
      /// </summary>
      public override bool Invoke(Melronor.Ir.IrCallSpec binding)
      {
        return binding.CallIndex == this.index;
      }
    }
    [System.Serializable]
    
    internal sealed class PredecessorIdSelector
      : Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      public Melronor.Core.AuthoringWork parent;
      public Melronor.Core.AuthoringCall call;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal PredecessorIdSelector(Melronor.Core.AuthoringWork parent, Melronor.Core.AuthoringCall call)
        : base()
      {
        this.parent = parent;
        this.call = call;
      }
      /// <summary>
      /// Turns a predecessor call index into the id of the call at that position in the parent.
      /// Example: with parent calls [c0; c1; c2], index 1 yields c1's id, while -1 or 3 fails the
      /// range check.
      /// </summary>
      public override string Invoke(int predecessor)
      {
        // The range is checked before indexing, so an out-of-range value surfaces as an
        // Unsupported MILS-EIDENTITY error naming the dependent call instead of an index
        // exception.
        if (predecessor < 0 || predecessor >= this.parent.calls.Length)
        {
          string a = string.Concat("Call predecessor cannot be bound: ", this.call.id);
          throw new Melronor.Host.HostMils.Unsupported("MILS-EIDENTITY", a);
        }
        return this.parent.calls[predecessor].id;
      }
    }
    [System.Serializable]
    
    internal sealed class MilsCallBuilder
      : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int,
          Melronor.Core.AuthoringCall,
          Melronor.Runtime.MilsCall>
    {
      /// <summary>
      /// Maps authoring work ids to IR works. It must contain the parent's id, because that entry
      /// is read both for bindings and for the caller id.
      /// </summary>
      public Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> byAuthoringId;
      public Melronor.Core.AuthoringWork parent;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal MilsCallBuilder(Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> byAuthoringId, Melronor.Core.AuthoringWork parent)
        : base()
      {
        this.byAuthoringId = byAuthoringId;
        this.parent = parent;
      }
      /// <summary>
      /// Builds one runtime call in order. It resolves the target work, requires that work to be a
      /// passive system, and finds exactly one IR binding for this call's index. It then turns the
      /// binding's predecessor indices into call ids and copies guards and interlocks from the
      /// binding. Any failed step throws Unsupported, which ends the whole mapping of the parent's
      /// calls.
      /// </summary>
      public override Melronor.Runtime.MilsCall Invoke(int index, Melronor.Core.AuthoringCall call)
      {
        // An empty workId is rejected before the map lookup. A call with no target id therefore
        // reports the same binding error as one whose id has no IR work.
        if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<string>(call.workId, "") || !this.byAuthoringId.ContainsKey(call.workId))
        {
          string c = string.Concat("Call target cannot be bound: ", call.id);
          throw new Melronor.Host.HostMils.Unsupported("MILS-EIDENTITY", c);
        }
        Melronor.Ir.IrWork work = this.byAuthoringId[call.workId];
        // Only calls that target a PassiveSystem work are translated; any other system kind ends
        // with MILS-EUNSUPPORTED.
        if (!work.SystemKind.Equals(Melronor.Core.SystemKind.PassiveSystem, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
        {
          throw new Melronor.Host.HostMils.Unsupported("MILS-EUNSUPPORTED", "Nested Active API plans require a supported MODEL execution profile.");
        }
        // Bindings are taken from the parent's IR work and filtered to those whose CallIndex
        // equals this call's position.
        Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.IrCallSpec> e = Microsoft.FSharp.Collections.ListModule.Filter<Melronor.Ir.IrCallSpec>(new Melronor.Host.HostMils.MatchesCallIndex(index), this.byAuthoringId[this.parent.id].CallBindings);
        // Exact means the filtered list has one element: its tail is non-null and the tail after
        // that is null. That binding's caller and target ids must also match the parent's IR work
        // and the resolved target work. Zero bindings, two or more, or a single binding that
        // points elsewhere all fail.
        bool exact = (object)e.TailOrNull != null
          && (object)e.TailOrNull.TailOrNull == null
          && Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<string>(e.HeadOrDefault.CallerWorkId, this.byAuthoringId[this.parent.id].Id)
          && Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<string>(e.HeadOrDefault.TargetWorkId, work.Id);
        if (!exact)
        {
          string a = string.Concat("Call guards require one exact IR binding: ", call.id);
          throw new Melronor.Host.HostMils.Unsupported("MILS-EIDENTITY", a);
        }
        Melronor.Ir.IrCallSpec d = e.HeadOrDefault;
        // Predecessors are mapped through PredecessorIdSelector, which throws for an index outside
        // the parent's calls.
        Microsoft.FSharp.Collections.FSharpList<string> predecessor = Microsoft.FSharp.Collections.ListModule.Map<int, string>(new Melronor.Host.HostMils.PredecessorIdSelector(this.parent, call), d.PredecessorCallIndices);
        string id = call.id;
        // The caller and target ids are IR work Ids, not the authoring ids used for the lookups.
        string id1 = this.byAuthoringId[this.parent.id].Id;
        string id2 = work.Id;
        // reuseCompleted comes from the authoring call, while the guards and interlocks below come
        // from the IR binding.
        bool reuse = call.reuseCompleted;
        Microsoft.FSharp.Core.FSharpOption<string> whenExpr = d.WhenExpr;
        Microsoft.FSharp.Core.FSharpOption<string> whileExpr = d.WhileExpr;
        Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.IrInterlockSpec> interlocks = d.Interlocks;
        // The uid comes from CoreEngine.computeUid, using the "call" kind and the authoring call
        // id.
        string a1 = Melronor.Core.CoreEngine.computeUid("call", call.id);
        return new Melronor.Runtime.MilsCall(id, id1, id2, predecessor, reuse, whenExpr, whileExpr, interlocks, a1);
      }
    }
    [System.Serializable]
    
    internal sealed class MapAuthoringCalls
      : Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.AuthoringWork, Melronor.Runtime.MilsCall[]>
    {
      public Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> byAuthoringId;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal MapAuthoringCalls(Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> byAuthoringId)
        : base()
      {
        this.byAuthoringId = byAuthoringId;
      }
      /// <summary>
      /// Produces one MilsCall per authoring call, in the same order, and passes each call's array
      /// position to the builder as its index. An empty calls array yields an empty result.
      /// </summary>
      public override Melronor.Runtime.MilsCall[] Invoke(Melronor.Core.AuthoringWork parent)
      {
        return Microsoft.FSharp.Collections.ArrayModule.MapIndexed<Melronor.Core.AuthoringCall,
        Melronor.Runtime.MilsCall>(new Melronor.Host.HostMils.MilsCallBuilder(byAuthoringId, parent), parent.calls);
      }
    }
    
    [System.Serializable]
    internal sealed class IsOutsideIrSystem
      : Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.AuthoringWork, bool>
    {
      public Melronor.Ir.ControlProjectIr ir;
      /// <summary>
      /// Passed to HasAnchoredRole together with the IR.
      /// </summary>
      public bool isV2;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal IsOutsideIrSystem(Melronor.Ir.ControlProjectIr ir, bool isV2)
        : base()
      {
        this.ir = ir;
        this.isV2 = isV2;
      }
      /// <summary>
      /// True when HasAnchoredRole reports false for the parent's system name.
      /// </summary>
      public override bool Invoke(Melronor.Core.AuthoringWork parent)
      {
        return !Melronor.Host.HostMils.HasAnchoredRole(this.ir, this.isV2, parent.systemName);
      }
    }
    [System.Serializable]
    
    internal sealed class QualifyApiEntry
      : Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.ApiDecl, System.Tuple<string,
          System.Tuple<string,
          Melronor.Core.ApiDecl>>>
    {
      public Melronor.Core.SystemDecl system;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal QualifyApiEntry(Melronor.Core.SystemDecl system)
        : base()
      {
        this.system = system;
      }
      /// <summary>
      /// Pairs each API with its qualified key "System.Api" and with a (system name, API) value.
      /// Example: system "Press" with API "Start" gives ("Press.Start", ("Press", Start)).
      /// </summary>
      public override System.Tuple<string, System.Tuple<string,
      Melronor.Core.ApiDecl>> Invoke(Melronor.Core.ApiDecl api)
      {
        return new System.Tuple<string, System.Tuple<string,
        Melronor.Core.ApiDecl>>(string.Concat(system.Name, ".", api.Name), new System.Tuple<string,
        Melronor.Core.ApiDecl>(this.system.Name, api));
      }
    }
    [System.Serializable]
    
    internal sealed class ListSystemApis
      : Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.SystemDecl,
          Microsoft.FSharp.Collections.FSharpList<System.Tuple<string,
          System.Tuple<string,
          Melronor.Core.ApiDecl>>>>
    {
      internal static readonly Melronor.Host.HostMils.ListSystemApis Instance = new Melronor.Host.HostMils.ListSystemApis();
      
      internal ListSystemApis()
        : base()
      {
      }
      /// <summary>
      /// Lists every API of one system as qualified entries, in the order of system.Apis.
      /// </summary>
      public override Microsoft.FSharp.Collections.FSharpList<System.Tuple<string,
      System.Tuple<string,
      Melronor.Core.ApiDecl>>> Invoke(Melronor.Core.SystemDecl system)
      {
        return Microsoft.FSharp.Collections.ListModule.Map<Melronor.Core.ApiDecl, System.Tuple<string,
        System.Tuple<string,
        Melronor.Core.ApiDecl>>>(new Melronor.Host.HostMils.QualifyApiEntry(system), system.Apis);
      }
    }
    [System.Serializable]
    
    internal sealed class ContainsApiKey
      : Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
      public Microsoft.FSharp.Collections.FSharpMap<string, System.Tuple<string,
          Melronor.Core.ApiDecl>> apiDeclarations;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ContainsApiKey(Microsoft.FSharp.Collections.FSharpMap<string, System.Tuple<string,
      Melronor.Core.ApiDecl>> apiDeclarations)
        : base()
      {
        this.apiDeclarations = apiDeclarations;
      }
      /// <summary>
      /// Tests whether the captured map, keyed by qualified API names, contains the key.
      /// </summary>
      public override bool Invoke(string key)
      {
        return this.apiDeclarations.ContainsKey(key);
      }
    }
    
    [System.Serializable]
    internal sealed class MatchesSystemObservation
      : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrWork, bool>
    {
      public Melronor.Core.AuthoringResult analysis;
      public string system;
      public string observation;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal MatchesSystemObservation(Melronor.Core.AuthoringResult analysis, string system, string observation)
        : base()
      {
        this.analysis = analysis;
        this.system = system;
        this.observation = observation;
      }
      /// <summary>
      /// Matches a work whose QualifiedId is "project.system.observation". Example: project "P",
      /// system "S" and observation "Ready" match only "P.S.Ready".
      /// </summary>
      public override bool Invoke(Melronor.Ir.IrWork work)
      {
        return object.Equals(work.QualifiedId, string.Concat(new string[] { analysis.projectName, ".", system, ".", observation }));
      }
    }
    
    [System.Serializable]
    internal sealed class MatchesProjectObservation
      : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrWork, bool>
    {
      public Melronor.Core.AuthoringResult analysis;
      public string observation;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal MatchesProjectObservation(Melronor.Core.AuthoringResult analysis, string observation)
        : base()
      {
        this.analysis = analysis;
        this.observation = observation;
      }
      /// <summary>
      /// Project-level counterpart of MatchesSystemObservation: the expected QualifiedId is
      /// "project.observation", with no system part.
      /// </summary>
      public override bool Invoke(Melronor.Ir.IrWork work)
      {
        return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<string>(work.QualifiedId, string.Concat(this.analysis.projectName, ".", this.observation));
      }
    }
    
    [System.Serializable]
    internal sealed class MatchesSourceObservation
      : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrWork, bool>
    {
      public string system;
      public string observation;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal MatchesSourceObservation(string system, string observation)
        : base()
      {
        this.system = system;
        this.observation = observation;
      }
      /// <summary>
      /// Matches on SystemName and SourceName rather than QualifiedId. Both must equal the captured
      /// values, and SourceName is read only when the system matches.
      /// </summary>
      public override bool Invoke(Melronor.Ir.IrWork work)
      {
        if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<string>(work.SystemName, this.system))
        {
          return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<string>(work.SourceName, this.observation);
        }
        else
        {
          return false;
        }
      }
    }
    
    [System.Serializable]
    internal sealed class IsNotInSystemWork
      : Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.AuthoringWork, bool>
    {
      public Melronor.Ir.ControlProjectIr ir;
      public bool isV2;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal IsNotInSystemWork(Melronor.Ir.ControlProjectIr ir, bool isV2)
        : base()
      {
        this.ir = ir;
        this.isV2 = isV2;
      }
      /// <summary>
      /// Runs the same test as IsOutsideIrSystem: true when HasAnchoredRole is false for the work's
      /// system name.
      /// </summary>
      public override bool Invoke(Melronor.Core.AuthoringWork p)
      {
        return !Melronor.Host.HostMils.HasAnchoredRole(this.ir, this.isV2, p.systemName);
      }
    }
    [System.Serializable]
    
    internal sealed class ResolvePassiveObservation
      : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrScopedObserve,
          Microsoft.FSharp.Core.FSharpOption<System.Tuple<string,
          string>>>
    {
      public Melronor.Ir.ControlProjectIr ir;
      public Melronor.Core.AuthoringResult analysis;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ResolvePassiveObservation(Melronor.Ir.ControlProjectIr ir, Melronor.Core.AuthoringResult analysis)
        : base()
      {
        this.ir = ir;
        this.analysis = analysis;
      }
      /// <summary>
      /// Resolves an observation to its work id through resolvePassiveObserveWorkId. When that
      /// yields None the observation is dropped; otherwise the result pairs the observation's
      /// QualifiedName with the work id.
      /// </summary>
      public override Microsoft.FSharp.Core.FSharpOption<System.Tuple<string, string>> Invoke(Melronor.Ir.IrScopedObserve observation)
      {
        Microsoft.FSharp.Core.FSharpOption<string> a = Melronor.Host.HostMils.resolvePassiveObserveWorkId(analysis.projectName, ir, observation);
        if ((object)a == null)
        {
          return null;
        }
        Microsoft.FSharp.Core.FSharpOption<string> b = a;
        string c = b.Value;
        return Microsoft.FSharp.Core.FSharpOption<System.Tuple<string,
        string>>.Some(new System.Tuple<string, string>(observation.QualifiedName, c));
      }
    }
    [System.Serializable]
    
    internal sealed class ToFeedApi
      : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrApiRound,
          System.Tuple<Melronor.Runtime.MilsFeedApi, bool,
          bool>>
    {
      /// <summary>
      /// Maps IR work ids to the names shown for them; a missing key falls back to the raw id.
      /// </summary>
      public Microsoft.FSharp.Collections.FSharpMap<string, string> displayedId;
      public Melronor.Ir.ControlProjectIr scopedIr;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ToFeedApi(Microsoft.FSharp.Collections.FSharpMap<string, string> displayedId, Melronor.Ir.ControlProjectIr scopedIr)
        : base()
      {
        this.displayedId = displayedId;
        this.scopedIr = scopedIr;
      }
      /// <summary>
      /// Turns one API round into a feed API plus two flags: the round's RepeatDeclared value and a
      /// constant false.
      /// </summary>
      public override System.Tuple<Melronor.Runtime.MilsFeedApi, bool, bool> Invoke(Melronor.Ir.IrApiRound round)
      {
        string apiName = round.ApiName;
        string commandWorkId = round.CommandWorkId;
        // The feed API receives a one-element list holding the round's single observe work.
        Microsoft.FSharp.Collections.FSharpList<string> observeWorkIds = Microsoft.FSharp.Collections.FSharpList<string>.Cons(round.ObserveWorkId, Microsoft.FSharp.Collections.FSharpList<string>.Empty);
        // Self-loop detection receives the same one-element observe list and checks it against the
        // scoped IR.
        bool selfLoop = Melronor.Runtime.MilsEngine.isSelfLoopingRound(this.scopedIr, round.CommandWorkId, Microsoft.FSharp.Collections.FSharpList<string>.Cons(round.ObserveWorkId, Microsoft.FSharp.Collections.FSharpList<string>.Empty));
        // The display label is the mapped name for the command work when displayedId has one, and
        // the raw CommandWorkId otherwise.
        Microsoft.FSharp.Core.FSharpOption<string> a = Microsoft.FSharp.Collections.MapModule.TryFind<string, string>(round.CommandWorkId, this.displayedId);
        string b = round.CommandWorkId;
        string c;
        if ((object)a != null)
        {
          c = a.Value;
        }
        else
        {
          c = b;
        }
        return new System.Tuple<Melronor.Runtime.MilsFeedApi, bool,
        bool>(new Melronor.Runtime.MilsFeedApi(apiName, commandWorkId, observeWorkIds, selfLoop, c), round.RepeatDeclared, false);
      }
    }
    [System.Serializable]
    
    internal sealed class IsInActiveScope
      : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrApiRound, bool>
    {
      public Microsoft.FSharp.Collections.FSharpSet<string> activeScope;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal IsInActiveScope(Microsoft.FSharp.Collections.FSharpSet<string> activeScope)
        : base()
      {
        this.activeScope = activeScope;
      }
      /// <summary>
      /// A round belongs to the active scope only when both its command work and its observe work
      /// are in the set. The observe work is checked only if the command is present.
      /// </summary>
      public override bool Invoke(Melronor.Ir.IrApiRound round)
      {
        if (this.activeScope.Contains(round.CommandWorkId))
        {
          return this.activeScope.Contains(round.ObserveWorkId);
        }
        else
        {
          return false;
        }
      }
    }
    
    [System.Serializable]
    internal sealed class MatchesEntrySystem
      : Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.SystemDecl, bool>
    {
      public Melronor.Core.AuthoringWork entry;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal MatchesEntrySystem(Melronor.Core.AuthoringWork entry)
        : base()
      {
        this.entry = entry;
      }
      /// <summary>
      /// Finds the system declaration whose name equals the entry work's system name.
      /// </summary>
      public override bool Invoke(Melronor.Core.SystemDecl system)
      {
        return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<string>(system.Name, this.entry.systemName);
      }
    }
    
    [System.Serializable]
    internal sealed class IsResetLink
      : Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.CausalLink, bool>
    {
      /// <summary>
      /// This predicate keeps no state, so one shared instance is used.
      /// </summary>
      internal static readonly Melronor.Host.HostMils.IsResetLink Instance = new Melronor.Host.HostMils.IsResetLink();
      
      internal IsResetLink()
        : base()
      {
      }
      /// <summary>
      /// Selects causal links whose operation is a reset.
      /// </summary>
      public override bool Invoke(Melronor.Core.CausalLink link)
      {
        return link.Op.IsReset;
      }
    }
    
    [System.Serializable]
    internal sealed class MatchesEntryFlow
      : Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.FlowDecl, bool>
    {
      public Melronor.Core.AuthoringWork entry;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal MatchesEntryFlow(Melronor.Core.AuthoringWork entry)
        : base()
      {
        this.entry = entry;
      }
      /// <summary>
      /// Finds the flow declaration whose name equals the entry work's flow name.
      /// </summary>
      public override bool Invoke(Melronor.Core.FlowDecl flow)
      {
        return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<string>(flow.Name, this.entry.flowName);
      }
    }
    
    [System.Serializable]
    internal sealed class MatchesEntryCommand
      : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Melronor.Runtime.MilsFeedApi, bool, bool>, bool>
    {
      /// <summary>
      /// IR id of the entry's command work, compared with each feed API's CommandWorkId.
      /// </summary>
      public string entryIr;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal MatchesEntryCommand(string entryIr)
        : base()
      {
        this.entryIr = entryIr;
      }
      /// <summary>
      /// Only the feed API part of the tuple is read; the two flags are ignored.
      /// </summary>
      public override bool Invoke(System.Tuple<Melronor.Runtime.MilsFeedApi, bool, bool> tupledArg)
      {
        Melronor.Runtime.MilsFeedApi api = tupledArg.Item1;
        bool _ = tupledArg.Item2;
        bool _1 = tupledArg.Item3;
        return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<string>(api.CommandWorkId, this.entryIr);
      }
    }
    
    [System.Serializable]
    internal sealed class MatchesApiValue
      : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Melronor.Runtime.MilsFeedApi, bool, bool>, bool>
    {
      public Melronor.Core.AuthoringWork entry;
      /// <summary>
      /// The name being looked up, either bare or qualified with a system name.
      /// </summary>
      public string value;
      
      [System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal MatchesApiValue(Melronor.Core.AuthoringWork entry, string value)
        : base()
      {
        this.entry = entry;
        this.value = value;
      }
      /// <summary>
      /// Accepts the API when the value equals its bare name or its name qualified with the entry's
      /// system. Example: for entry system "Press" and API "Start", both "Start" and "Press.Start"
      /// match, while "Other.Start" does not.
      /// </summary>
      public override bool Invoke(System.Tuple<Melronor.Runtime.MilsFeedApi, bool, bool> tupledArg)
      {
        Melronor.Runtime.MilsFeedApi api = tupledArg.Item1;
        bool _ = tupledArg.Item2;
        bool _1 = tupledArg.Item3;
        {
          if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<string>(api.ApiName, this.value))
          {
            return true;
          }
          else
          {
            return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<string>(string.Concat(this.entry.systemName, ".", api.ApiName), this.value);
          }
        }
      }
    }
  }
}
