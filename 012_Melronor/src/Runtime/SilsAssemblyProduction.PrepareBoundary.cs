/*
 * Plans one assembly-production step at an observed scan boundary. prepare first checks that the
 * state sits just past the observed scan and that every kernel work belongs to a policy root. It
 * then walks the assembly groups by conveyor and decides, for each, whether the parent components
 * and the parked carrier can be married, or else records a block reason or a rejection. Every
 * decision goes through one reference to the immutable state, so later groups see the updates made
 * by earlier ones. The other helpers keep the per-work execution history and test whether all
 * calls owned by a root have closed.
 */
namespace Melronor.Runtime;

using System;
using System.Collections.Generic;
using System.Linq;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Rt;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

/// <summary>Pure assembly-production policy at the observed B0 boundary.</summary>
public static partial class SilsAssemblyProduction {
  /// <summary>
  /// Returns a plan holding the updated state, the rejection events, the pending component
  /// admissions, the marriage candidates, the retired assemblies, the admission ids and the
  /// conveyors consumed this scan; the input state is never mutated.
  /// </summary>
  public static SilsAssemblyB0Plan prepare(
    SilsAssemblyPolicy policy,
    ControlProjectIr ir,
    FSharpList<PlantProgram> plants,
    long scan,
    ScanState kernel,
    bool allowGate,
    SilsAssemblyState state
  ) {
    // Rebuilds the item with every field carried over except the reason, which takes the given
    // value; passing null (F# None) clears it.
    static SilsAssemblyItem withBlockReason(SilsAssemblyItem item, FSharpOption<string> reason) =>
      new SilsAssemblyItem(
        item.Binding,
        item.Phase,
        reason,
        item.AdmittedOrder,
        item.CarrierAdmittedAtScan,
        item.MarriageEyeSeenAtScan,
        item.Genealogy,
        item.ExitEyeSeenAtScan,
        item.ReleasedAtScan,
        item.QualifiedAtScan,
        item.TerminalExecId,
        item.ExitedAtScan,
        item.ConveyorHistory,
        item.WorkExecutions
      );

    // FSharpMap.Add replaces any entry already stored under id, so this is an upsert of one
    // assembly item.
    static SilsAssemblyState withAssembly(SilsAssemblyState current, string id, SilsAssemblyItem item) =>
      new SilsAssemblyState(
        current.components,
        current.assemblies.Add(id, item),
        current.workExecOwners,
        current.nextAdmissionOrder,
        current.lastObservedScan,
        current.lastCommittedScan,
        current.lastPhysical,
        current.rejections,
        current.rejectionKeys,
        current.pendingEvents
      );

    // For example, scan 40 is accepted only when the state observed 40 and last committed 39; any
    // other pair fails the demand below.
    var observedBoundary = state.lastObservedScan == scan && state.lastCommittedScan == (scan - 1L);
    demand(observedBoundary, "Prepare requires the next observed assembly boundary");
    // The topology index supplies AssemblyByParentsTable, which maps a set of parent component
    // pairs to the product binding they publish.
    var index = buildTopology(policy, ir, plants);
    var emittedWork = ListModule.Append(
      ListModule.Map(ComponentBindingRootIdSelector.Instance, policy.Components),
      ListModule.Map(ProductBindingRootIdSelector.Instance, policy.Assemblies)
    );
    // The set of root ids from both component and product bindings; each kernel work is checked
    // against it so that work not bound by this policy stops the step.
    var expectedWork = new FSharpSet<int>(emittedWork);
    demand(
      MapModule.ForAll(
        new BoundRootFilter(expectedWork),
        kernel.works
      ),
      "Foreign logical root in assembly production"
    );

    // Retirements are derived from the state as it was on entry, before any change made in this
    // step.
    var retired = ListModule.Choose(
      new RetirementBuilder(scan, kernel),
      MapModule.ToList(state.assemblies)
    );
    // With the gate closed, no component lot is offered for admission and the pending list is
    // empty.
    var firstPending = allowGate
      ? ListModule.Choose(
          new AdmissionBuilder(kernel, state, index),
          ListModule.SortBy(ComponentLotSortKey.Instance, ListModule.GroupBy(
            ComponentLotGrouper.Instance,
            ListModule.Map(
              ComponentEntryToItem.Instance,
              MapModule.ToList(state.components)
            )
          ))
        )
      : FSharpList<SilsAssemblyComponentAdmission>.Empty;
    // The mutable reference is handed to ComponentLookup, AwaitingMarriagePredicate and
    // ItemByProductResolver, so each group reads the state as left by the groups processed before
    // it.
    var value = new FSharpRef<SilsAssemblyState>(state);
    var events = new List<SilsAssemblyEvent>();
    var marriageCandidates = new List<SilsAssemblyMarriageCandidate>();
    var consumedPairs = SetModule.Empty<string>();
    // Groups are keyed by conveyor (Item1) and sorted, which fixes the order in which conveyors
    // claim state changes.
    var readyGroups = ListModule.SortBy(
      AssemblyGroupSortKey.Instance,
      ListModule.GroupBy(
        AssemblyLotGrouper.Instance,
        policy.Assemblies
      )
    );
    var groupOrder = readyGroups;
    var groupCursor = groupOrder.TailOrNull;
    // A non-empty F# list always has a non-null tail, so this loop visits each head once and ends
    // after the last element.
    while (groupCursor is not null) {
      var matchExpr = groupOrder.HeadOrDefault;
      var members = matchExpr.Item2;
      var conveyor = matchExpr.Item1;
      // Runtime state of the conveyor's work, used later to decide whether the marriage station is
      // open.
      var root = GetWorkRuntimeState(kernel, conveyor);
      // Parent work ids come only from the first member's ParentComponents, deduplicated and
      // sorted, so every member of a group is treated as sharing those parents.
      var parents = ListModule.Sort(
        ListModule.Distinct(
          ListModule.Map(
            new HandoffWorkIdResolver(policy),
            members.Head.ParentComponents
          )
        )
      );
      // Choose drops parents whose component cannot be found, so a shorter list means at least one
      // counterpart is missing.
      var available = ListModule.Choose(
        new ComponentLookup(kernel, value),
        parents
      );
      // The first member item passing the awaiting-marriage filter, by ItemSortKey order, is the
      // carrier taken as parked at this conveyor; null if none.
      var parkedAssembly = ListModule.TryHead(
        ListModule.SortBy(
          ItemSortKey.Instance,
          ListModule.Filter(
            new AwaitingMarriagePredicate(value),
            ListModule.Map(
              new ItemByProductResolver(value),
              members
            )
          )
        )
      );
      // Missing components: the conveyor is consumed and each waiting member records why it cannot
      // marry yet.
      if (available.Length < parents.Length) {
        consumedPairs = consumedPairs.Add(conveyor);
        var pairOrder = members;
        var pairCursor = pairOrder.TailOrNull;
        while (pairCursor is not null) {
          var member = pairOrder.HeadOrDefault;
          var item = value.contents.assemblies[member.Id];
          if (item.Phase.Equals(SilsAssemblyPhase.AssemblyAwaitingMarriage)) {
            var location = value.contents.lastPhysical[member.Id].ConveyorId;
            // COUNTERPART_NOT_READY only when the carrier's last physical conveyor is its entry
            // conveyor and the marriage eye has fired; otherwise the carrier itself is not in
            // place.
            var reason =
              Equals(location, FSharpOption<string>.Some(member.EntryConveyorId))
              && item.MarriageEyeSeenAtScan is not null
                ? "COUNTERPART_NOT_READY"
                : "CARRIER_NOT_AT_MARRIAGE";
            value.contents = withAssembly(
              value.contents,
              member.Id,
              withBlockReason(item, FSharpOption<string>.Some(reason))
            );
          }

          pairOrder = pairCursor;
          pairCursor = pairOrder.TailOrNull;
        }
      } else {
        var pairs = ListModule.Map(
          ComponentPairKey.Instance,
          available
        );
        // Using a set makes the lookup independent of the order in which the components were
        // found.
        var pairMap = new FSharpSet<Tuple<string, string>>(pairs);
        var publication = MapModule.TryFind(
          pairMap,
          index.AssemblyByParentsTable
        );
        // No product is published for this component combination, so the pair is rejected as a
        // mismatch.
        if (publication is null) {
          consumedPairs = consumedPairs.Add(conveyor);
          var components = ListModule.Sort(
            ListModule.Map(
              ComponentIdSelector3.Instance,
              available
            )
          );
          // The rejection names the parked carrier, when there is one, ahead of the sorted
          // component ids.
          var parkedComponents = parkedAssembly is not null
            ? FSharpList<string>.Cons(
                parkedAssembly.Value.Binding.Id,
                components
              )
            : components;
          var actualPair = string.Join(
            ", ",
            ListModule.Map(
              ComponentLabelSelector.Instance,
              available
            )
          );
          // The key built from conveyor and sorted component ids identifies the rejection; Item2
          // of the result is the new state and Item3 the events to emit.
          var rejection = recordRejection(
            "ASSEMBLY_PAIR_MISMATCH_REJECTED",
            scan,
            FSharpOption<string>.Some(conveyor),
            parkedComponents,
            $"live-pair-mismatch:{conveyor}:{string.Join(",", components)}",
            $"Component pair/lot mismatch at {conveyor}: [{actualPair}]",
            value.contents
          );
          var rejectionEvents = rejection.Item3;
          var recorded = rejection.Item2;
          value.contents = recorded;
          var eventOrder = rejectionEvents;
          var eventCursor = eventOrder.TailOrNull;
          while (eventCursor is not null) {
            var detail = eventOrder.HeadOrDefault;
            events.Add(detail);
            eventOrder = eventCursor;
            eventCursor = eventOrder.TailOrNull;
          }

          // Every member still awaiting marriage is blocked, not only the parked one.
          var pairOrder = members;
          var pairCursor = pairOrder.TailOrNull;
          while (pairCursor is not null) {
            var member = pairOrder.HeadOrDefault;
            var item = value.contents.assemblies[member.Id];
            if (item.Phase.Equals(SilsAssemblyPhase.AssemblyAwaitingMarriage)) {
              value.contents = withAssembly(
                value.contents,
                member.Id,
                withBlockReason(item, FSharpOption<string>.Some("PAIR_MISMATCH_BLOCKED"))
              );
            }

            pairOrder = pairCursor;
            pairCursor = pairOrder.TailOrNull;
          }
        } else {
          var candidate = publication;
          var primary = candidate.Value;
          var carrier = value.contents.assemblies[primary.Id];
          // The station is open only with the gate allowed, the conveyor work Ready, no token root
          // held (0) and no output intent pending.
          var stationOpen =
            allowGate
            && root.phaseValue.Equals(Phase.Ready)
            && root.tokenRootIdValue == 0
            && !root.outputIntentFlag;
          // A carrier that has left the waiting phase or already has a genealogy would be married
          // twice; only a rejection is recorded and its block reason is left unchanged.
          if (
            !carrier.Phase.Equals(SilsAssemblyPhase.AssemblyAwaitingMarriage)
            || carrier.Genealogy is not null
          ) {
            consumedPairs = consumedPairs.Add(conveyor);
            var rejection = recordRejection(
              "ASSEMBLY_DUPLICATE_MARRIAGE_REJECTED",
              scan,
              FSharpOption<string>.Some(conveyor),
              FSharpList<string>.Cons(
                primary.Id,
                FSharpList<string>.Empty
              ),
              $"live-dup-marry:{primary.Id}",
              $"Assembly {primary.Id} already married",
              value.contents
            );
            var rejectionEvents = rejection.Item3;
            var recorded = rejection.Item2;
            value.contents = recorded;
            var eventOrder = rejectionEvents;
            var eventCursor = eventOrder.TailOrNull;
            while (eventCursor is not null) {
              var detail = eventOrder.HeadOrDefault;
              events.Add(detail);
              eventOrder = eventCursor;
              eventCursor = eventOrder.TailOrNull;
            }
          } else if (parkedAssembly is null) {
            consumedPairs = consumedPairs.Add(conveyor);
            value.contents = withAssembly(
              value.contents,
              primary.Id,
              withBlockReason(carrier, FSharpOption<string>.Some("CARRIER_NOT_AT_MARRIAGE"))
            );
          } else if (
            !string.Equals(
              parkedAssembly.Value.Binding.Id,
              primary.Id
            )
            || !string.Equals(
              parkedAssembly.Value.Binding.LotId,
              primary.LotId
            )
          ) {
            // The carrier at the conveyor differs from the published one in id or lot; the
            // rejection names that carrier, but the block reason below goes on the published
            // carrier.
            SilsAssemblyItem mismatched = parkedAssembly.Value;
            consumedPairs = consumedPairs.Add(conveyor);
            var components = ListModule.Sort(
              ListModule.Map(
                ComponentIdSelector3.Instance,
                available
              )
            );
            var message =
              $"Carrier {mismatched.Binding.Id}({mismatched.Binding.LotId}) at {conveyor} does not match ready component lot {primary.Id}({primary.LotId})";
            var rejection = recordRejection(
              "ASSEMBLY_CARRIER_LOT_MISMATCH_REJECTED",
              scan,
              FSharpOption<string>.Some(conveyor),
              FSharpList<string>.Cons(
                mismatched.Binding.Id,
                components
              ),
              $"live-carrier-mismatch:{conveyor}:{mismatched.Binding.Id}:{primary.Id}",
              message,
              value.contents
            );
            var rejectionEvents = rejection.Item3;
            var recorded = rejection.Item2;
            value.contents = recorded;
            var eventOrder = rejectionEvents;
            var eventCursor = eventOrder.TailOrNull;
            while (eventCursor is not null) {
              var detail = eventOrder.HeadOrDefault;
              events.Add(detail);
              eventOrder = eventCursor;
              eventCursor = eventOrder.TailOrNull;
            }

            value.contents = withAssembly(
              value.contents,
              primary.Id,
              withBlockReason(
                carrier,
                FSharpOption<string>.Some(
                  "CARRIER_LOT_MISMATCH_BLOCKED"
                )
              )
            );
          } else if (!stationOpen || root.latchMemFlag) {
            consumedPairs = consumedPairs.Add(conveyor);
            value.contents = withAssembly(
              value.contents,
              primary.Id,
              withBlockReason(
                carrier,
                FSharpOption<string>.Some(
                  "MARRIAGE_STATION_BUSY_OR_GATED"
                )
              )
            );
          } else {
            // Success path: the block reason is cleared, and this is the only branch that leaves
            // the conveyor out of consumedPairs.
            value.contents = withAssembly(
              value.contents,
              primary.Id,
              withBlockReason(carrier, null)
            );
            // The candidate pairs the published carrier with the conveyor's current exec id and
            // the found components' ids.
            marriageCandidates.Add(
              new SilsAssemblyMarriageCandidate(
                primary.Id,
                conveyor,
                primary.RootId,
                root.execIdValue,
                ListModule.Map(
                  ComponentIdListSelector.Instance,
                  available
                )
              )
            );
          }
        }
      }

      groupOrder = groupCursor;
      groupCursor = groupOrder.TailOrNull;
    }

    return new SilsAssemblyB0Plan(
      value.contents,
      SeqModule.ToList(events),
      firstPending,
      SeqModule.ToList(marriageCandidates),
      retired,
      new FSharpSet<string>(
        ListModule.Map(
          AdmissionIdSelector.Instance,
          firstPending
        )
      ),
      consumedPairs
    );
  }
  /// <summary>
  /// Updates the entry matched for workId and execId in place, or else appends a new one at the
  /// end, so history keeps first-seen order.
  /// </summary>
  internal static FSharpList<SilsAssemblyWorkExecution> upsertWorkExecution(long scan, string workId, int execId, FSharpList<string> callExecIds, FSharpList<SilsAssemblyWorkExecution> history) {
    var index = ListModule.TryFindIndex(
      new MatchingExecutionPredicate(workId, execId),
      history
    );
    // For example, with no match for work W exec 7 at scan 12 and calls [b, a, b], the appended
    // entry is (W, 7, 12, 12, [a, b]); both scan fields start at the current scan.
    var result = index is not null
      ? ListModule.MapIndexed(
          new ExecutionUpdater(scan, callExecIds, index.Value),
          history
        )
      : ListModule.Append(
          history,
          FSharpList<SilsAssemblyWorkExecution>.Cons(
            new SilsAssemblyWorkExecution(
              workId,
              execId,
              scan,
              scan,
              ListModule.Sort(ListModule.Distinct(callExecIds))
            ),
            FSharpList<SilsAssemblyWorkExecution>.Empty
          )
        );
    return result;
  }
  /// <summary>
  /// Each history entry is passed through KnownCallsAttacher with the call ids keyed by a (string,
  /// int) owner pair; list order is preserved.
  /// </summary>
  internal static FSharpList<SilsAssemblyWorkExecution> attachKnownCalls(FSharpMap<Tuple<string, int>, FSharpList<string>> callExecIdsByOwner, FSharpList<SilsAssemblyWorkExecution> history) => ListModule.Map(
    new KnownCallsAttacher(callExecIdsByOwner),
    history
  );

  /// <summary>
  /// Gathers the owner entries picked out for root and reports whether CallsClosedPredicate holds
  /// for each of them.
  /// </summary>
  internal static bool AllOwnedCallsClosed(FSharpMap<Tuple<string, int>, bool> callsClosed, FSharpRef<FSharpMap<Tuple<string, int>, int>> owners, int root) {
    var owned = ListModule.Choose(
      new OwnerRootSelector(root),
      MapModule.ToList(owners.contents)
    );
    // A root owning no calls yields false rather than the vacuous true of ForAll, so having
    // nothing to wait on does not count as closed.
    return owned.TailOrNull is not null
      ? ListModule.ForAll(
          new CallsClosedPredicate(callsClosed),
          owned
        )
      : false;
  }
}
