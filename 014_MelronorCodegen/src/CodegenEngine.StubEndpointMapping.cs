/*
 * Builds the small F# closure objects that CodegenEngine uses to prune and rewrite its
 * intermediate graph onto kept work ids and stub ids. Edge groups are kept when all their source
 * and target endpoints are kept, and exit-role targets pass without a lookup. The endpoint mappers
 * and PureStartEdgeFilter hand the same lookup tables to ChooseStub or RemapEdgeGroupToStubs and
 * treat a None result as "drop this item". Mutexes and zone members are filtered and resolved the
 * same way, through ResolveKeptWorkId or ZoneMemberResolver. The dictionaries and sets are stored
 * by reference, so every closure built from one call reads the same tables. Each option is None
 * when it is null, in the FSharpOption convention, which is why the null checks below stand for
 * None tests.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Unit = Microsoft.FSharp.Core.Unit;

namespace Melronor.Codegen
{
  public static partial class CodegenEngine
  {
    /// <summary>
    /// Tests an edge-group source endpoint: true only when its Ref is in keptWorkIdSet, with no
    /// role exception, unlike TargetKeptPredicate.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SourceKeptPredicate : FSharpFunc<EndpointItem, bool>
    {
      /// <summary>
      /// F# sets are immutable, so sharing this instance with the other closures from the same call
      /// gives them all the same contents.
      /// </summary>
      public FSharpSet<string> keptWorkIdSet;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SourceKeptPredicate(FSharpSet<string> keptWorkIdSet)
      {
        this.keptWorkIdSet = keptWorkIdSet;
      }

      public override bool Invoke(EndpointItem s)
      {
        // The set compares strings structurally, so a Ref must match a kept id exactly, case
        // included.
        return SetModule.Contains<string>(s.Ref, keptWorkIdSet);
      }
    }

    /// <summary>
    /// Tests an edge-group target endpoint: exit-role targets always pass; any other target passes
    /// only when its Ref is in keptWorkIdSet.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TargetKeptPredicate : FSharpFunc<EndpointItem, bool>
    {
      public FSharpSet<string> keptWorkIdSet;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TargetKeptPredicate(FSharpSet<string> keptWorkIdSet)
      {
        this.keptWorkIdSet = keptWorkIdSet;
      }

      public override bool Invoke(EndpointItem t)
      {
        // For example, a target with role ExitRole and Ref "X" passes even when keptWorkIdSet is
        // empty, because the set is never consulted for it.
        if (t.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer))
        {
          return true;
        }
        return SetModule.Contains<string>(t.Ref, keptWorkIdSet);
      }
    }

    /// <summary>
    /// Keeps an edge group only if every source and every target passes its predicate; ForAll on an
    /// empty list is true, so a group with no sources and no targets is kept.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EdgeKeptPredicate : FSharpFunc<IrEdgeGroup, bool>
    {
      public FSharpSet<string> keptWorkIdSet;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EdgeKeptPredicate(FSharpSet<string> keptWorkIdSet)
      {
        this.keptWorkIdSet = keptWorkIdSet;
      }

      public override bool Invoke(IrEdgeGroup e)
      {
        // Sources are checked first and targets only when every source passed, so one dropped
        // source rejects the group without scanning its targets.
        if (ListModule.ForAll<EndpointItem>(new SourceKeptPredicate(keptWorkIdSet), e.Sources))
        {
          return ListModule.ForAll<EndpointItem>(new TargetKeptPredicate(keptWorkIdSet), e.Targets);
        }
        return false;
      }
    }

    /// <summary>
    /// Maps a source endpoint onto the stub id picked by ChooseStub and keeps its role; the fields
    /// carry ChooseStub's lookup tables unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StubEndpointMapper : FSharpFunc<EndpointItem, FSharpOption<EndpointItem>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Dictionary<string, string> origEntryToStubId;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Dictionary<string, string> singleStubByOrigId;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public HashSet<string> selfRearmedStubEntries;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Dictionary<string, IrWork> peerStubByOrigId;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public HashSet<string> ambiguousStubEntries;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpSet<string> keptWorkIdSet;

      /// <summary>
      /// The owning group supplies only its IsExplicitReset flag, which ChooseStub receives for
      /// every endpoint of that group.
      /// </summary>
      public IrEdgeGroup Group;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal StubEndpointMapper(
        Dictionary<string, string> origEntryToStubId,
        Dictionary<string, string> singleStubByOrigId,
        HashSet<string> selfRearmedStubEntries,
        Dictionary<string, IrWork> peerStubByOrigId,
        HashSet<string> ambiguousStubEntries,
        FSharpSet<string> keptWorkIdSet,
        IrEdgeGroup group
      )
      {
        this.origEntryToStubId = origEntryToStubId;
        this.singleStubByOrigId = singleStubByOrigId;
        this.selfRearmedStubEntries = selfRearmedStubEntries;
        this.peerStubByOrigId = peerStubByOrigId;
        this.ambiguousStubEntries = ambiguousStubEntries;
        this.keptWorkIdSet = keptWorkIdSet;
        this.Group = group;
      }

      public override FSharpOption<EndpointItem> Invoke(EndpointItem s)
      {
        // The tables, the group's explicit-reset flag and this endpoint's Ref are handed to
        // ChooseStub, and its option result alone decides whether the endpoint survives.
        FSharpOption<string> chooseStub = CodegenEngine.ChooseStub(origEntryToStubId, singleStubByOrigId, selfRearmedStubEntries, peerStubByOrigId, ambiguousStubEntries, keptWorkIdSet, Group.IsExplicitReset, s.Ref);

        // A null option is None: ChooseStub found no stub, so this mapper returns None and the
        // endpoint is dropped.
        if (chooseStub != null)
        {
        }
        else
        {
          return null;
        }
        FSharpOption<string> stubRef = chooseStub;
        string chosenStubId = stubRef.Value;
        // Only Ref is replaced: an endpoint with Ref "A" and role R becomes one with the chosen
        // stub id and the same role R.
        return FSharpOption<EndpointItem>.Some(new EndpointItem(chosenStubId, s.Role));
      }
    }

    /// <summary>
    /// Reports whether an endpoint option is Some, by a null test, since None is null.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IsSomePredicate : FSharpFunc<FSharpOption<EndpointItem>, bool>
    {
      /// <summary>
      /// The closure holds no state, so one shared instance serves every call.
      /// </summary>
      internal static readonly IsSomePredicate SomePredicateInstance = new IsSomePredicate();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IsSomePredicate()
      {
      }

      public override bool Invoke(FSharpOption<EndpointItem> option)
      {
        return option != null;
      }
    }

    /// <summary>
    /// Returns its endpoint option unchanged; stateless, hence the single shared instance.
    /// </summary>
    [global::System.Serializable]
    internal sealed class OptionIdentity : FSharpFunc<FSharpOption<EndpointItem>, FSharpOption<EndpointItem>>
    {
      internal static readonly OptionIdentity Instance = new OptionIdentity();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal OptionIdentity()
      {
      }

      public override FSharpOption<EndpointItem> Invoke(FSharpOption<EndpointItem> x)
      {
        return x;
      }
    }

    /// <summary>
    /// Target-side mapper: like StubEndpointMapper, except that exit-role endpoints are returned
    /// unchanged without calling ChooseStub.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ExitAwareStubMapper : FSharpFunc<EndpointItem, FSharpOption<EndpointItem>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Dictionary<string, string> origEntryToStubId;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Dictionary<string, string> singleStubByOrigId;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public HashSet<string> selfRearmedStubEntries;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Dictionary<string, IrWork> peerStubByOrigId;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public HashSet<string> ambiguousStubEntries;

      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpSet<string> keptWorkIdSet;

      public IrEdgeGroup Group;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ExitAwareStubMapper(
        Dictionary<string, string> origEntryToStubId,
        Dictionary<string, string> singleStubByOrigId,
        HashSet<string> selfRearmedStubEntries,
        Dictionary<string, IrWork> peerStubByOrigId,
        HashSet<string> ambiguousStubEntries,
        FSharpSet<string> keptWorkIdSet,
        IrEdgeGroup group
      )
      {
        this.origEntryToStubId = origEntryToStubId;
        this.singleStubByOrigId = singleStubByOrigId;
        this.selfRearmedStubEntries = selfRearmedStubEntries;
        this.peerStubByOrigId = peerStubByOrigId;
        this.ambiguousStubEntries = ambiguousStubEntries;
        this.keptWorkIdSet = keptWorkIdSet;
        this.Group = group;
      }

      public override FSharpOption<EndpointItem> Invoke(EndpointItem t)
      {
        // Exit targets keep their original Ref, matching TargetKeptPredicate, which lets them
        // through without a set lookup.
        if (t.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer))
        {
          return FSharpOption<EndpointItem>.Some(t);
        }
        // Every non-exit target goes through the same ChooseStub call as a source, with the same
        // group flag.
        FSharpOption<string> chooseStub = CodegenEngine.ChooseStub(origEntryToStubId, singleStubByOrigId, selfRearmedStubEntries, peerStubByOrigId, ambiguousStubEntries, keptWorkIdSet, Group.IsExplicitReset, t.Ref);

        if (chooseStub != null)
        {
        }
        else
        {
          // No stub was chosen, so this target is dropped.
          return null;
        }
        FSharpOption<string> stubRef = chooseStub;
        string chosenStubId = stubRef.Value;
        // As for sources, the role is kept and only Ref becomes the chosen stub id.
        return FSharpOption<EndpointItem>.Some(new EndpointItem(chosenStubId, t.Role));
      }
    }

    /// <summary>
    /// Same null-based Some test as IsSomePredicate, held in its own shared instance.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IsPresentPredicate : FSharpFunc<FSharpOption<EndpointItem>, bool>
    {
      internal static readonly IsPresentPredicate PresentPredicateInstance = new IsPresentPredicate();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal IsPresentPredicate()
      {
      }

      public override bool Invoke(FSharpOption<EndpointItem> option)
      {
        return option != null;
      }
    }

    /// <summary>
    /// Identity over endpoint options; stateless, with one shared instance.
    /// </summary>
    [global::System.Serializable]
    internal sealed class OptionIdentityMapper : FSharpFunc<FSharpOption<EndpointItem>, FSharpOption<EndpointItem>>
    {
      internal static readonly OptionIdentityMapper OptionIdentityMapperInstance = new OptionIdentityMapper();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal OptionIdentityMapper()
      {
      }

      public override FSharpOption<EndpointItem> Invoke(FSharpOption<EndpointItem> x)
      {
        return x;
      }
    }

    /// <summary>
    /// Projects an endpoint to its Ref string and ignores its role; stateless.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SourceRefSelector : FSharpFunc<EndpointItem, string>
    {
      internal static readonly SourceRefSelector SourceRefSelectorInstance = new SourceRefSelector();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SourceRefSelector()
      {
      }

      public override string Invoke(EndpointItem s)
      {
        return s.Ref;
      }
    }

    /// <summary>
    /// Same Ref projection as SourceRefSelector, held in its own shared instance.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SourceRefProjector : FSharpFunc<EndpointItem, string>
    {
      internal static readonly SourceRefProjector SourceRefProjectorInstance = new SourceRefProjector();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal SourceRefProjector()
      {
      }

      public override string Invoke(EndpointItem s)
      {
        return s.Ref;
      }
    }

    /// <summary>
    /// Projects a target endpoint to its Ref; role is ignored.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TargetRefSelector : FSharpFunc<EndpointItem, string>
    {
      internal static readonly TargetRefSelector TargetRefSelectorInstance = new TargetRefSelector();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TargetRefSelector()
      {
      }

      public override string Invoke(EndpointItem t)
      {
        return t.Ref;
      }
    }

    /// <summary>
    /// Same target Ref projection, held in a separate shared instance.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TargetRefProjector : FSharpFunc<EndpointItem, string>
    {
      internal static readonly TargetRefProjector TargetRefProjectorInstance = new TargetRefProjector();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal TargetRefProjector()
      {
      }

      public override string Invoke(EndpointItem t)
      {
        return t.Ref;
      }
    }

    /// <summary>
    /// Matches endpoints by Ref alone: Ref "A" with one role equals Ref "A" with any other role.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EndpointRefEquality : FSharpFunc<EndpointItem, bool>
    {
      public EndpointItem Reference;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EndpointRefEquality(EndpointItem reference)
      {
        this.Reference = reference;
      }

      public override bool Invoke(EndpointItem t)
      {
        // The static string.Equals compares ordinally and treats two null Refs as equal rather
        // than throwing.
        return string.Equals(t.Ref, Reference.Ref);
      }
    }

    /// <summary>
    /// True when the endpoint's Ref also appears among Targets; with an empty Targets list it is
    /// false for every endpoint.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EndpointInTargetsPredicate : FSharpFunc<EndpointItem, bool>
    {
      public FSharpList<EndpointItem> Targets;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EndpointInTargetsPredicate(FSharpList<EndpointItem> targets)
      {
        this.Targets = targets;
      }

      public override bool Invoke(EndpointItem s)
      {
        // A new EndpointRefEquality captures s on each call, and Exists stops at the first target
        // with the same Ref.
        return ListModule.Exists<EndpointItem>(new EndpointRefEquality(s), Targets);
      }
    }

    /// <summary>
    /// Lets through only explicit-reset, transfer or PureStart edge groups and remaps them onto
    /// stubs; every other group becomes None.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PureStartEdgeFilter : FSharpFunc<IrEdgeGroup, FSharpOption<IrEdgeGroup>>
    {
      public Dictionary<string, string> origEntryToStubId;

      public Dictionary<string, string> singleStubByOrigId;

      public HashSet<string> selfRearmedStubEntries;

      public Dictionary<string, IrWork> peerStubByOrigId;

      public HashSet<string> ambiguousStubEntries;

      public FSharpSet<string> keptWorkIdSet;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal PureStartEdgeFilter(
        Dictionary<string, string> origEntryToStubId,
        Dictionary<string, string> singleStubByOrigId,
        HashSet<string> selfRearmedStubEntries,
        Dictionary<string, IrWork> peerStubByOrigId,
        HashSet<string> ambiguousStubEntries,
        FSharpSet<string> keptWorkIdSet
      )
      {
        this.origEntryToStubId = origEntryToStubId;
        this.singleStubByOrigId = singleStubByOrigId;
        this.selfRearmedStubEntries = selfRearmedStubEntries;
        this.peerStubByOrigId = peerStubByOrigId;
        this.ambiguousStubEntries = ambiguousStubEntries;
        this.keptWorkIdSet = keptWorkIdSet;
      }

      public override FSharpOption<IrEdgeGroup> Invoke(IrEdgeGroup e)
      {
        // Trace: a group with IsExplicitReset false, IsTransfer false and Op not PureStart returns
        // None; if either flag is true, Op is not examined.
        if (!e.IsExplicitReset && !e.IsTransfer)
        {
          if (!e.Op.Equals(CausalOp.PureStart, LanguagePrimitives.GenericEqualityComparer))
          {
            return null;
          }
        }
        // The remapped result is returned as is, so a group that passes the filter can still come
        // back as None from RemapEdgeGroupToStubs.
        return CodegenEngine.RemapEdgeGroupToStubs(origEntryToStubId, singleStubByOrigId, selfRearmedStubEntries, peerStubByOrigId, ambiguousStubEntries, keptWorkIdSet, e, null);
      }
    }

    /// <summary>
    /// Two-argument closure that takes an index and an edge group, suited to an index-and-item
    /// callback; stateless, with one shared instance.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EdgeGroupRankAssigner : OptimizedClosures.FSharpFunc<int, IrEdgeGroup, IrEdgeGroup>
    {
      internal static readonly EdgeGroupRankAssigner EdgeGroupRankAssignerInstance = new EdgeGroupRankAssigner();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EdgeGroupRankAssigner()
      {
      }

      public override IrEdgeGroup Invoke(int idx, IrEdgeGroup e)
      {
        // A new group is built with idx as the second constructor argument and every other field
        // copied, so index 3 yields a copy whose second field is 3 and whose PriorityRank is
        // untouched.
        return new IrEdgeGroup(
          e.Uid,
          idx,
          e.PriorityRank,
          e.Scope,
          e.Op,
          e.IsTransfer,
          e.IsReset,
          e.IsExplicitReset,
          e.IsSelfCycle,
          e.Sources,
          e.Targets
        );
      }
    }

    /// <summary>
    /// Keeps a mutex only if both Left and Right are in keptWorkIdSet; Right is looked up only
    /// after Left is found.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MutexKeptPredicate : FSharpFunc<IrMutex, bool>
    {
      public FSharpSet<string> keptWorkIdSet;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal MutexKeptPredicate(FSharpSet<string> keptWorkIdSet)
      {
        this.keptWorkIdSet = keptWorkIdSet;
      }

      public override bool Invoke(IrMutex m)
      {
        if (SetModule.Contains<string>(m.Left, keptWorkIdSet))
        {
          return SetModule.Contains<string>(m.Right, keptWorkIdSet);
        }
        return false;
      }
    }

    /// <summary>
    /// Rewrites both ends of a mutex to surviving ids; it holds only the tables ResolveKeptWorkId
    /// needs, not the single-stub or self-rearmed ones.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MutexStubMapper : FSharpFunc<IrMutex, FSharpOption<IrMutex>>
    {
      public Dictionary<string, string> origEntryToStubId;

      public Dictionary<string, IrWork> peerStubByOrigId;

      public HashSet<string> ambiguousStubEntries;

      public FSharpSet<string> keptWorkIdSet;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal MutexStubMapper(
        Dictionary<string, string> origEntryToStubId,
        Dictionary<string, IrWork> peerStubByOrigId,
        HashSet<string> ambiguousStubEntries,
        FSharpSet<string> keptWorkIdSet
      )
      {
        this.origEntryToStubId = origEntryToStubId;
        this.peerStubByOrigId = peerStubByOrigId;
        this.ambiguousStubEntries = ambiguousStubEntries;
        this.keptWorkIdSet = keptWorkIdSet;
      }

      public override FSharpOption<IrMutex> Invoke(IrMutex m)
      {
        // Both ends go through the same rvelteria; if either end has no surviving id, the mutex
        // is dropped.
        FSharpOption<string> mappedLeft = CodegenEngine.ResolveKeptWorkId(origEntryToStubId, peerStubByOrigId, ambiguousStubEntries, keptWorkIdSet, m.Left);
        FSharpOption<string> mappedRight = CodegenEngine.ResolveKeptWorkId(origEntryToStubId, peerStubByOrigId, ambiguousStubEntries, keptWorkIdSet, m.Right);
        if (mappedLeft != null)
        {
          FSharpOption<string> l = mappedLeft;
          if (mappedRight != null)
          {
            FSharpOption<string> r = mappedRight;
            // Ends that resolve to the same id are rejected: Left "A" and Right "B" both mapping
            // to stub "S" would give a mutex of S with itself, so None is returned.
            if (!string.Equals(l.Value, r.Value))
            {
              string rightId = r.Value;
              string leftId = l.Value;
              // Scope is carried over and the resolved ids keep the original left/right order.
              return FSharpOption<IrMutex>.Some(new IrMutex(m.Scope, leftId, rightId));
            }
          }
        }
        return null;
      }
    }

    /// <summary>
    /// Orders a mutex's two ends so the smaller string comes first, so mutexes (B, A) and (A, B)
    /// both give ("A", "B"); Scope is not part of the tuple.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MutexOrderNormalizer : FSharpFunc<IrMutex, Tuple<string, string>>
    {
      internal static readonly MutexOrderNormalizer MutexOrderNormalizerInstance = new MutexOrderNormalizer();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal MutexOrderNormalizer()
      {
      }

      public override Tuple<string, string> Invoke(IrMutex m)
      {
        // Ties take the first branch, so a mutex with equal ends gives the pair in its stored
        // order.
        if (LanguagePrimitives.HashCompare.GenericLessOrEqualIntrinsic<string>(m.Left, m.Right))
        {
          return new Tuple<string, string>(m.Left, m.Right);
        }
        return new Tuple<string, string>(m.Right, m.Left);
      }
    }

    /// <summary>
    /// Wraps the second stage of a curried string formatter and simply forwards its argument to
    /// Inner.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ClosureAdapter : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ClosureAdapter(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string value)
      {
        return Inner.Invoke(value);
      }
    }

    /// <summary>
    /// Applies Outer to the first argument and wraps the returned function, so InvokeFast can feed
    /// two strings through the printf-style format in turn.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ClosureFactory : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Outer;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ClosureFactory(FSharpFunc<string, FSharpFunc<string, string>> outer)
      {
        this.Outer = outer;
      }

      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> inner = Outer.Invoke(value);
        return new ClosureAdapter(inner);
      }
    }

    /// <summary>
    /// Rvelteria order is kept id, then peer stub, then entry stub; changing it changes which id a
    /// member maps to when several apply.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ZoneMemberResolver : FSharpFunc<string, FSharpOption<string>>
    {
      public Dictionary<string, string> origEntryToStubId;

      public Dictionary<string, IrWork> peerStubByOrigId;

      public HashSet<string> ambiguousStubEntries;

      /// <summary>
      /// Ids in this set resolve to themselves before any stub table is consulted.
      /// </summary>
      public FSharpSet<string> nonShadowKeptIdSet;

      /// <summary>
      /// Held only to name the zone in the error message.
      /// </summary>
      public IrZoneMutex ZoneMutex;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ZoneMemberResolver(
        Dictionary<string, string> origEntryToStubId,
        Dictionary<string, IrWork> peerStubByOrigId,
        HashSet<string> ambiguousStubEntries,
        FSharpSet<string> nonShadowKeptIdSet,
        IrZoneMutex zoneMutex
      )
      {
        this.origEntryToStubId = origEntryToStubId;
        this.peerStubByOrigId = peerStubByOrigId;
        this.ambiguousStubEntries = ambiguousStubEntries;
        this.nonShadowKeptIdSet = nonShadowKeptIdSet;
        this.ZoneMutex = zoneMutex;
      }

      public override FSharpOption<string> Invoke(string memberId)
      {
        // Trace: a member in nonShadowKeptIdSet returns itself even if peerStubByOrigId or
        // origEntryToStubId also have an entry for it.
        if (SetModule.Contains<string>(memberId, nonShadowKeptIdSet))
        {
          return FSharpOption<string>.Some(memberId);
        }
        if (peerStubByOrigId.ContainsKey(memberId))
        {
          // A peer stub wins over an entry stub, and the member maps to that IrWork's Id.
          return FSharpOption<string>.Some(peerStubByOrigId[memberId].Id);
        }
        if (origEntryToStubId.TryGetValue(memberId, out string stubId))
        {
          // An entry-stub alias marked ambiguous throws instead of picking one, so resolving such
          // a member halts the whole resolution.
          if (ambiguousStubEntries.Contains(memberId))
          {
            // The two %s slots are filled in order with ZoneMutex.Name and memberId through
            // ClosureFactory and ClosureAdapter.
            throw new InvalidOperationException(
              FSharpFunc<string, string>.InvokeFast<string>(
                new ClosureFactory(
                  PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("PLC_PROGRAM_UNSUPPORTED: zone_mutex '%s' member '%s' has multiple API boundary aliases"))
                ),
                ZoneMutex.Name, memberId)
            );
          }
          // The member resolves to its single entry stub id.
          return FSharpOption<string>.Some(stubId);
        }
        // None when none of the three lookups knows the member.
        return null;
      }
    }

    /// <summary>
    /// Identity over string options; stateless, with one shared instance.
    /// </summary>
    [global::System.Serializable]
    internal sealed class OptionPassthrough : FSharpFunc<FSharpOption<string>, FSharpOption<string>>
    {
      internal static readonly OptionPassthrough OptionPassthroughInstance = new OptionPassthrough();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal OptionPassthrough()
      {
      }

      public override FSharpOption<string> Invoke(FSharpOption<string> x)
      {
        return x;
      }
    }

    /// <summary>
    /// True for a None string option, which is null, so it picks out the members that failed to
    /// resolve.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NonePredicate : FSharpFunc<FSharpOption<string>, bool>
    {
      internal static readonly NonePredicate NonePredicateInstance = new NonePredicate();

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal NonePredicate()
      {
      }

      public override bool Invoke(FSharpOption<string> option)
      {
        return option == null;
      }
    }
  }
}
