/*
 * Turns control IR elements into JSON nodes for an inspection export, using small closures that
 * derive from F# function types so they can be passed to ListModule.Map, Exists, ForAll and
 * SortBy. The edge-group and mutex closures also append a Transaction to a shared transactions
 * list as they build their JSON, so that list fills in the same order the closures are invoked.
 * The edge-group closure also registers an operation and a source-map entry, and the transaction
 * refers to that operation by its returned id. Passive-system groups are sorted by (Uid, Id), and
 * ClassifyPassiveGroup keeps a group only when every pair of its works is the same work or is
 * named by a mutex in either order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Melronor.Core;
namespace Melronor.Ir {

  public static partial class ControlInspection {

  internal sealed partial class qa : FSharpFunc<IrEdgeGroup, JsonNode> {
    /// <summary>
    /// Derives everything from one edge group: a transaction id, a start mode, the state slots it
    /// reads and writes, and its effects. These feed an operation entry, a Transaction, a
    /// source-map entry and the returned JSON object.
    /// </summary>
    public override JsonNode Invoke(IrEdgeGroup edge) {
      // The invariant culture keeps the index digits independent of the machine locale, so uid
      // "u7" with index 3 always gives "edge:u7:3".
      string transactionId = "edge:" + edge.Uid + ":" + edge.EdgeIndex.ToString(null, CultureInfo.InvariantCulture);
      FSharpList<string> sources = ListModule.Map<EndpointItem, string>(EndpointRefOf.Instance, edge.Sources);
      FSharpList<string> targets = ListModule.Map<EndpointItem, string>(EndpointRefOf.Instance, edge.Targets);
      // An explicit reset takes precedence over a transfer, so an edge flagged as both gets the
      // reset mode. The effects below follow the same precedence.
      string startMode;
      if (edge.IsExplicitReset) {
        startMode = "RESET_ON_ACCEPTED_STARTED";
      } else if (edge.IsTransfer) {
        startMode = "ATOMIC_START_TRANSFER_CLEAR";
      } else {
        startMode = "START_FROM_UNCONSUMED_COMPLETION";
      }
      // Reads are the phase slot of each source owner, plus each source owner's tokenRootId for a
      // transfer. Distinct drops repeats when several endpoints resolve to the same owner.
      ListCollector<string> readCollector = default;
      readCollector.AddMany(ListModule.Map<string, string>(PhaseSlotId.Instance, selectOwners(ir, sources)));
      if (edge.IsTransfer) {
        readCollector.AddMany(ListModule.Map<string, string>(new NamedSlotId("tokenRootId"), selectOwners(ir, sources)));
      }
      FSharpList<string> reads = ListModule.Distinct<string>(readCollector.Close());
      // Writes always cover the targets' next.phase. Any reset edge, not only an explicit one,
      // also writes the sources' next.phase, and a transfer writes tokenRootId on both sides.
      ListCollector<string> writeCollector = default;
      writeCollector.AddMany(ListModule.Map<string, string>(new NamedSlotId("next.phase"), selectOwners(ir, targets)));
      if (edge.IsReset) {
        writeCollector.AddMany(ListModule.Map<string, string>(new NamedSlotId("next.phase"), selectOwners(ir, sources)));
      }
      if (edge.IsTransfer) {
        writeCollector.AddMany(ListModule.Map<string, string>(new NamedSlotId("tokenRootId"), selectOwners(ir, ListModule.Append<string>(sources, targets))));
      }
      FSharpList<string> writes = ListModule.Distinct<string>(writeCollector.Close());
      // The id returned here is the only entry in the transaction's operation list below. The
      // registration must therefore happen before the Transaction is built.
      string operationId = addOperation(operations, transactionId, "transaction", "B4", startMode, reads, writes, null, FSharpList<string>.Empty);
      // Two or more sources give AND_ALL_SOURCES. An edge with one source, or with none, gets
      // ONE_SOURCE.
      string sourceCondition = sources.Length > 1 ? "AND_ALL_SOURCES" : "ONE_SOURCE";
      FSharpList<string> effects;
      if (edge.IsExplicitReset) {
        effects = FSharpList<string>.Cons("CLEAR_RESETTABLE_FINISH", FSharpList<string>.Empty);
      } else if (edge.IsTransfer) {
        effects = FSharpList<string>.Cons("START_TARGETS", FSharpList<string>.Cons("TRANSFER_TOKEN", FSharpList<string>.Cons("CLEAR_SOURCES", FSharpList<string>.Empty)));
      } else {
        effects = FSharpList<string>.Cons("START_TARGETS", FSharpList<string>.Cons("CONSUME_COMPLETION_ROUND", FSharpList<string>.Empty));
      }
      // Endpoint refs and roles are both mapped from the same edge.Sources and edge.Targets lists,
      // so the role lists line up position by position with the sources and targets.
      transactions.Add(new Transaction(
        transactionId,
        edge.Op.Symbol,
        sources,
        targets,
        ListModule.Map<EndpointItem, string>(EndpointRoleOf.Instance, edge.Sources),
        ListModule.Map<EndpointItem, string>(EndpointRoleOf.Instance, edge.Targets),
        sourceCondition,
        effects,
        FSharpList<string>.Cons(operationId, FSharpList<string>.Empty),
        true));
      // Links the generated transaction id back to the edge's uid under the "edge-group" kind.
      addSourceMapEntry(sourceMap, transactionId, edge.Uid, "edge-group", null);
      // sourceMode and targetMode use the same count test as sourceCondition. For example, one
      // source and two targets give SINGLE and ATOMIC_FORK. The transaction id appears twice, as
      // "id" and as "transactionId".
      return obj(ListModule.OfArray(new[] {
        new Tuple<string, JsonNode>("id", s(transactionId)),
        new Tuple<string, JsonNode>("uid", s(edge.Uid)),
        new Tuple<string, JsonNode>("edgeIndex", JsonValue.Create(edge.EdgeIndex)),
        new Tuple<string, JsonNode>("operator", s(edge.Op.Symbol)),
        new Tuple<string, JsonNode>("sources", strs(sources)),
        new Tuple<string, JsonNode>("targets", strs(targets)),
        new Tuple<string, JsonNode>("sourceRoles", strs(ListModule.Map<EndpointItem, string>(EndpointRoleOf.Instance, edge.Sources))),
        new Tuple<string, JsonNode>("targetRoles", strs(ListModule.Map<EndpointItem, string>(EndpointRoleOf.Instance, edge.Targets))),
        new Tuple<string, JsonNode>("sourceMode", s(sources.Length > 1 ? "AND" : "SINGLE")),
        new Tuple<string, JsonNode>("targetMode", s(targets.Length > 1 ? "ATOMIC_FORK" : "SINGLE")),
        new Tuple<string, JsonNode>("scope", s(edge.Scope)),
        new Tuple<string, JsonNode>("priorityRank", JsonValue.Create(edge.PriorityRank)),
        new Tuple<string, JsonNode>("isTransfer", JsonValue.Create(edge.IsTransfer)),
        new Tuple<string, JsonNode>("isReset", JsonValue.Create(edge.IsReset)),
        new Tuple<string, JsonNode>("isExplicitReset", JsonValue.Create(edge.IsExplicitReset)),
        new Tuple<string, JsonNode>("isSelfCycle", JsonValue.Create(edge.IsSelfCycle)),
        new Tuple<string, JsonNode>("transactionId", s(transactionId))
      }));
    }
  }
  
  /// <summary>
  /// Takes a position and a mutex as two arguments, so the mutex's index becomes its id, for
  /// example index 0 gives "mutex:0". The transaction treats Left as the single source and Right as
  /// the single target, both with the role "normal", and lists no operation ids.
  /// </summary>
  [Serializable]
  internal sealed class MutexJson : OptimizedClosures.FSharpFunc<int, IrMutex, JsonNode> {
    /// <summary>
    /// Shared output list supplied by the caller. Each Invoke appends exactly one mutex transaction
    /// to it.
    /// </summary>
    public List<Transaction> transactions;

    internal MutexJson(List<Transaction> transactions) {
        this.transactions = transactions;
    }

    public override JsonNode Invoke(int index, IrMutex mutex) {
      string mutexId = "mutex:" + index.ToString(null, CultureInfo.InvariantCulture);
      transactions.Add(new Transaction(
        mutexId,
        "<|>",
        FSharpList<string>.Cons(mutex.Left, FSharpList<string>.Empty),
        FSharpList<string>.Cons(mutex.Right, FSharpList<string>.Empty),
        FSharpList<string>.Cons("normal", FSharpList<string>.Empty),
        FSharpList<string>.Cons("normal", FSharpList<string>.Empty),
        "MUTEX_RESOURCE_ADMISSIBLE",
        FSharpList<string>.Cons("REJECT_CONCURRENT_OCCUPANCY", FSharpList<string>.Cons("AUTHORIZED_OPPOSITE_FINISH_RELEASE", FSharpList<string>.Empty)),
        FSharpList<string>.Empty,
        true));
      // The JSON carries only id, scope, left and right. The admissibility condition and effects
      // exist only on the Transaction added above.
      return obj(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("id", s(mutexId)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("scope", s(mutex.Scope)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("left", s(mutex.Left)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("right", s(mutex.Right)), FSharpList<Tuple<string, JsonNode>>.Empty)))));
    }
  }

  /// <summary>
  /// Projects a work to its Id, used to build the workIds array of a passive system.
  /// </summary>
  [Serializable]
  internal sealed class WorkId : FSharpFunc<IrWork, string> {
    internal WorkId() {
    }

    public override string Invoke(IrWork work) {
      return work.Id;
    }

    internal static readonly WorkId Instance = new WorkId();
  }

  /// <summary>
  /// Every passive system is emitted with a fixed capacity of 1 and the EXACT_SYSTEM_INSTANCE owner
  /// policy. workIds keep the order of the list passed in.
  /// </summary>
  [Serializable]
  internal sealed class PassiveSystemJson : FSharpFunc<Tuple<string, FSharpList<IrWork>>, JsonNode> {
    internal PassiveSystemJson() {
    }

    public override JsonNode Invoke(Tuple<string, FSharpList<IrWork>> group) {
      string systemId = group.Item1;
      FSharpList<IrWork> works = group.Item2;
      return obj(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("id", s(systemId)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("kind", s("PASSIVE_SYSTEM")), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("capacity", JsonValue.Create(1)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("workIds", strs(ListModule.Map<IrWork, string>(WorkId.Instance, works))), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("ownerPolicy", s("EXACT_SYSTEM_INSTANCE")), FSharpList<Tuple<string, JsonNode>>.Empty))))));
    }

    internal static readonly PassiveSystemJson Instance = new PassiveSystemJson();
  }

  /// <summary>
  /// Sort key for works within a group, compared on Uid first, with Id breaking ties.
  /// </summary>
  [Serializable]
  internal sealed class WorkSortKey : FSharpFunc<IrWork, Tuple<string, string>> {
    internal WorkSortKey() {
    }

    public override Tuple<string, string> Invoke(IrWork work) {
      return new Tuple<string, string>(work.Uid, work.Id);
    }

    internal static readonly WorkSortKey Instance = new WorkSortKey();
  }

  /// <summary>
  /// Tests whether one mutex names the pair of works in either order. For example, a mutex with
  /// Left "A" and Right "B" matches first "B" and second "A" through the second branch.
  /// </summary>
  [Serializable]
  internal sealed class MutexCoversPair : FSharpFunc<IrMutex, bool> {
    public IrWork first;
    public IrWork second;

    internal MutexCoversPair(IrWork first, IrWork second) {
      this.first = first;
      this.second = second;
    }

    public override bool Invoke(IrMutex mutex) {
      if (string.Equals(mutex.Left, first.Id) && string.Equals(mutex.Right, second.Id)) {
        return true;
      }
      if (string.Equals(mutex.Left, second.Id)) {
        return string.Equals(mutex.Right, first.Id);
      }
      return false;
    }
  }

  /// <summary>
  /// A work counts as excluding itself. This lets the all-pairs check run over a list that contains
  /// the work being tested.
  /// </summary>
  [Serializable]
  internal sealed class WorkExcludes : FSharpFunc<IrWork, bool> {
    public ControlProjectIr ir;
    public IrWork first;

    internal WorkExcludes(ControlProjectIr ir, IrWork first) {
      this.ir = ir;
      this.first = first;
    }

    public override bool Invoke(IrWork second) {
      if (string.Equals(first.Id, second.Id)) {
        return true;
      }
      // Any mutex in ir.Mutexes naming this pair in either order is enough; no scope comparison is
      // made.
      return ListModule.Exists<IrMutex>(new MutexCoversPair(first, second), ir.Mutexes);
    }
  }

  /// <summary>
  /// Checks one work against every work in the sorted group, itself included. Applied to each work
  /// in turn, this makes the group test quadratic in group size.
  /// </summary>
  [Serializable]
  internal sealed class WorkExcludesAll : FSharpFunc<IrWork, bool> {
    public ControlProjectIr ir;
    public FSharpList<IrWork> sorted;

    internal WorkExcludesAll(ControlProjectIr ir, FSharpList<IrWork> sorted) {
      this.ir = ir;
      this.sorted = sorted;
    }

    public override bool Invoke(IrWork work) {
      return ListModule.ForAll<IrWork>(new WorkExcludes(ir, work), sorted);
    }
  }

  /// <summary>
  /// Returns the group with its works sorted when it has at most one work, an empty group included,
  /// or when every pair is excluded. For works A, B and C with mutexes A&lt;|&gt;B and B&lt;|&gt;C
  /// but none between A and C, the result is None.
  /// </summary>
  [Serializable]
  internal sealed class ClassifyPassiveGroup : FSharpFunc<Tuple<string, FSharpList<IrWork>>, FSharpOption<Tuple<string, FSharpList<IrWork>>>> {
    public ControlProjectIr ir;

    internal ClassifyPassiveGroup(ControlProjectIr ir) {
      this.ir = ir;
    }

    public override FSharpOption<Tuple<string, FSharpList<IrWork>>> Invoke(Tuple<string, FSharpList<IrWork>> group) {
      string systemId = group.Item1;
      FSharpList<IrWork> sorted = ListModule.SortBy<IrWork, Tuple<string, string>>(WorkSortKey.Instance, group.Item2);
      if (sorted.Length <= 1 || ListModule.ForAll<IrWork>(new WorkExcludesAll(ir, sorted), sorted)) {
        return FSharpOption<Tuple<string, FSharpList<IrWork>>>.Some(new Tuple<string, FSharpList<IrWork>>(systemId, sorted));
      }
      return FSharpOption<Tuple<string, FSharpList<IrWork>>>.None;
    }
  }

  /// <summary>
  /// Returns a group's system id, the first element of the tuple.
  /// </summary>
  [Serializable]
  internal sealed class GroupKey : FSharpFunc<Tuple<string, FSharpList<IrWork>>, string> {
    internal GroupKey() {
    }

    public override string Invoke(Tuple<string, FSharpList<IrWork>> group) {
      return group.Item1;
    }

    internal static readonly GroupKey Instance = new GroupKey();
  }

  /// <summary>
  /// Keys a work by its SystemInstanceId.
  /// </summary>
  [Serializable]
  internal sealed class WorkOwnerKey : FSharpFunc<IrWork, string> {
    internal WorkOwnerKey() {
    }

    public override string Invoke(IrWork work) {
      return work.SystemInstanceId;
    }

    internal static readonly WorkOwnerKey Instance = new WorkOwnerKey();
  }

  /// <summary>
  /// Compares the work's system kind with PassiveSystem using F# generic equality.
  /// </summary>
  [Serializable]
  internal sealed class IsPassiveSystemWork : FSharpFunc<IrWork, bool> {
    internal IsPassiveSystemWork() {
    }

    public override bool Invoke(IrWork work) {
      return work.SystemKind.Equals(SystemKind.PassiveSystem, LanguagePrimitives.GenericEqualityComparer);
    }

    internal static readonly IsPassiveSystemWork Instance = new IsPassiveSystemWork();
  }
  
  /// <summary>
  /// The entry's WorkId is emitted under the key "ownerId". Every entry gets the same fixed status
  /// string.
  /// </summary>
  [Serializable]
  internal sealed class IoBindingEntryJson : FSharpFunc<IoBindingEntry, JsonNode> {
    internal IoBindingEntryJson() {
    }

    public override JsonNode Invoke(IoBindingEntry x) {
      return obj(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("ownerId", s(x.WorkId)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("qualifiedId", s(x.QualifiedId)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("sensorInputAddress", s(x.SensorInputAddress)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("actuatorOutputAddress", s(x.ActuatorOutputAddress)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("phaseRegisterAddress", s(x.PhaseRegisterAddress)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("tokenRootRegisterAddress", s(x.TokenRootRegisterAddress)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("elapsedMsRegisterAddress", s(x.ElapsedMsRegisterAddress)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("status", s("LEGACY_IR_ADDRESS_PLAN_NOT_PHYSICAL_DRIVER_PROOF")), FSharpList<Tuple<string, JsonNode>>.Empty)))))))));
    }

    internal static readonly IoBindingEntryJson Instance = new IoBindingEntryJson();
  }
  
  /// <summary>
  /// Wraps fieldJson as an F# function so ProductSchemaJson can map it over a schema's fields.
  /// </summary>
  [Serializable]
  internal sealed class ScalarFieldJson : FSharpFunc<IrScalarField, JsonNode> {
    internal ScalarFieldJson() {
    }

    public override JsonNode Invoke(IrScalarField value) {
        return fieldJson(value);
    }

    internal static readonly ScalarFieldJson Instance = new ScalarFieldJson();
  }
  
  [Serializable]
  internal sealed partial class ProductSchemaJson : FSharpFunc<IrProductSchema, JsonNode> {
    internal ProductSchemaJson() {
    }

    public override JsonNode Invoke(IrProductSchema x) {
      // Field order in the emitted schema follows the order of x.Fields.
      FSharpList<JsonNode> fields = ListModule.Map<IrScalarField, JsonNode>(ScalarFieldJson.Instance, x.Fields);
      // The mapped F# list is copied to an array because the JsonArray constructor takes an array
      // of nodes.
      return obj(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("name", s(x.Name)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("fields", new JsonArray(ListModule.ToArray<JsonNode>(fields))), FSharpList<Tuple<string, JsonNode>>.Empty)));
    }
  }
  }
}
