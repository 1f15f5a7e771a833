/*
 * These are F# closure objects (FSharpFunc subclasses) used while a product is assembled from
 * parent components and those components are consumed. Small selectors project ids, lot labels and
 * root ids from component items, bindings and admissions. Chains of string adapters apply curried
 * printf-style formatters one argument at a time. Execution-history closures merge call execution
 * ids into work execution records. Predicates and choosers read the call-closure map, the owners
 * map and the work root tokens. MarriageParentResolver and ComponentConsumer share the same
 * FSharpRef component cell: the resolver reads a component and checks that it is still ready for
 * marriage, and the consumer writes it back as consumed, so a component resolved after consumption
 * fails the resolver's qualification demand.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
public static partial class SilsAssemblyProduction
{
  /// <summary>
  /// Labels a component as "role=id(lot)" from its binding. The format function is rebuilt on every
  /// call, and nothing is cached in the singleton.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ComponentLabelSelector : FSharpFunc<global::Melronor.Runtime.SilsAssemblyComponentItem, string>
  {
    internal static readonly ComponentLabelSelector Instance = new ComponentLabelSelector();
    internal ComponentLabelSelector() { }
    public override string Invoke(global::Melronor.Runtime.SilsAssemblyComponentItem c)
    {
      // The "%s=%s(%s)" format yields a function curried over three strings. For example, Role
      // "A", Id "c1" and LotId "L7" give "A=c1(L7)".
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> format =
        PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(
          new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>,
              Microsoft.FSharp.Core.Unit, string, string, global::System.Tuple<string, string, string>>("%s=%s(%s)"));
      // InvokeFast supplies all three binding fields. The StringFuncCurry3 wrapper forwards each
      // application to the format function, so the output is exactly what the format produces.
      return FSharpFunc<string, string>.InvokeFast<string, string>(
        new global::Melronor.Runtime.SilsAssemblyProduction.StringFuncCurry3(format),
        c.BackingBinding.Role, c.BackingBinding.Id, c.BackingBinding.LotId);
    }
  }
  /// <summary>
  /// This is the middle stage of the three-argument chain. It applies one string to Inner and wraps
  /// the remaining one-argument function in StringFuncAdapter, so it adds no formatting of its own.
  /// </summary>
  [global::System.Serializable]
  internal sealed class StringFuncCurry2 : FSharpFunc<string, FSharpFunc<string, string>>
  {
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    internal StringFuncCurry2(FSharpFunc<string, FSharpFunc<string, string>> Inner)
    {
      this.Inner = Inner;
    }
    public override FSharpFunc<string, string> Invoke(string arg20)
    {
      FSharpFunc<string, string> clo = this.Inner.Invoke(arg20);
      return new global::Melronor.Runtime.SilsAssemblyProduction.StringFuncAdapter(clo);
    }
  }
  /// <summary>
  /// This is the last stage of the three-argument chain. It hands the final string straight to the
  /// wrapped function and returns that function's result unchanged.
  /// </summary>
  [global::System.Serializable]
  internal sealed class StringFuncAdapter : FSharpFunc<string, string>
  {
    public FSharpFunc<string, string> Inner;
    internal StringFuncAdapter(FSharpFunc<string, string> Inner)
    {
      this.Inner = Inner;
    }
    public override string Invoke(string arg30)
    {
      return this.Inner.Invoke(arg30);
    }
  }
  /// <summary>
  /// This is the outer stage of the three-argument chain. Applying the first string yields a
  /// StringFuncCurry2, which yields a StringFuncAdapter, so three applications reproduce Inner's
  /// result one argument at a time.
  /// </summary>
  [global::System.Serializable]
  internal sealed class StringFuncCurry3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
    internal StringFuncCurry3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner)
    {
      this.Inner = Inner;
    }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
    {
      FSharpFunc<string, FSharpFunc<string, string>> clo = this.Inner.Invoke(arg10);
      return new global::Melronor.Runtime.SilsAssemblyProduction.StringFuncCurry2(clo);
    }
  }
  /// <summary>
  /// Projects the component's binding Id. The result is the same as ComponentIdListSelector's.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ComponentIdSelector3 : FSharpFunc<global::Melronor.Runtime.SilsAssemblyComponentItem, string>
  {
    internal static readonly ComponentIdSelector3 Instance = new ComponentIdSelector3();
    internal ComponentIdSelector3() { }
    public override string Invoke(global::Melronor.Runtime.SilsAssemblyComponentItem c)
    {
      return c.BackingBinding.Id;
    }
  }
  /// <summary>
  /// This is the last stage of the five-argument chain that starts at CarrierMismatchFormatter. It
  /// passes the fifth string to the wrapped function unchanged.
  /// </summary>
  [global::System.Serializable]
  internal sealed class StringFuncForwarder : FSharpFunc<string, string>
  {
    public FSharpFunc<string, string> Inner;

    internal StringFuncForwarder(FSharpFunc<string, string> Inner)
    {
      this.Inner = Inner;
    }
    public override string Invoke(string arg50)
    {
      return this.Inner.Invoke(arg50);
    }
  }
  /// <summary>
  /// This is the fourth stage of the five-argument chain. It applies one string and wraps the
  /// one-argument remainder in StringFuncForwarder.
  /// </summary>
  [global::System.Serializable]
  internal sealed class StringFuncCurry2Adapter : FSharpFunc<string, FSharpFunc<string, string>>
  {
    public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    internal StringFuncCurry2Adapter(FSharpFunc<string, FSharpFunc<string, string>> Inner)
    {
      this.Inner = Inner;
    }
    public override FSharpFunc<string, string> Invoke(string arg40)
    {
      FSharpFunc<string, string> clo = this.Inner.Invoke(arg40);
      return new global::Melronor.Runtime.SilsAssemblyProduction.StringFuncForwarder(clo);
    }
  }
  /// <summary>
  /// This is the third stage of the five-argument chain. It applies one string and wraps the
  /// remainder in StringFuncCurry2Adapter.
  /// </summary>
  [global::System.Serializable]
  internal sealed class StringFuncCurry3Adapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
    internal StringFuncCurry3Adapter(
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner)
    {
      this.Inner = Inner;
    }
    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg30)
    {
      FSharpFunc<string, FSharpFunc<string, string>> clo = this.Inner.Invoke(arg30);
      return new global::Melronor.Runtime.SilsAssemblyProduction.StringFuncCurry2Adapter(clo);
    }
  }
  /// <summary>
  /// This is the second stage of the five-argument chain. It applies one string and wraps the
  /// remainder in StringFuncCurry3Adapter.
  /// </summary>
  [global::System.Serializable]
  internal sealed class StringFuncCurry4Adapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
  {
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;
    internal StringFuncCurry4Adapter(
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner)
    {
      this.Inner = Inner;
    }
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(
      string arg20)
    {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo = this.Inner.Invoke(arg20);
      return new global::Melronor.Runtime.SilsAssemblyProduction.StringFuncCurry3Adapter(clo);
    }
  }
  /// <summary>
  /// This is the outer stage of a five-string curried chain: CarrierMismatchFormatter, then
  /// StringFuncCurry4Adapter, StringFuncCurry3Adapter, StringFuncCurry2Adapter and
  /// StringFuncForwarder. Each stage applies one string to its Inner and wraps what comes back, so
  /// after five applications Inner's string is returned unchanged.
  /// </summary>
  [global::System.Serializable]
  internal sealed class CarrierMismatchFormatter : FSharpFunc<string,
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
  {
    public FSharpFunc<string,
          FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

    internal CarrierMismatchFormatter(
      FSharpFunc<string,
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner)
    {
      this.Inner = Inner;
    }
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(
      string arg10)
    {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo =
        this.Inner.Invoke(arg10);
      return new global::Melronor.Runtime.SilsAssemblyProduction.StringFuncCurry4Adapter(clo);
    }
  }
  /// <summary>
  /// Projects the binding Id of a component item, identical to ComponentIdSelector3.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ComponentIdListSelector : FSharpFunc<global::Melronor.Runtime.SilsAssemblyComponentItem, string>
  {
    internal static readonly ComponentIdListSelector Instance = new ComponentIdListSelector();
    internal ComponentIdListSelector() { }
    public override string Invoke(global::Melronor.Runtime.SilsAssemblyComponentItem c)
    {
      return c.BackingBinding.Id;
    }
  }
  /// <summary>
  /// Keys an admission by its EntryWorkKey rather than by any binding id.
  /// </summary>
  [global::System.Serializable]
  internal sealed class AdmissionIdSelector : FSharpFunc<global::Melronor.Runtime.SilsAssemblyComponentAdmission, string>
  {
    internal static readonly AdmissionIdSelector Instance = new AdmissionIdSelector();
    internal AdmissionIdSelector() { }
    public override string Invoke(global::Melronor.Runtime.SilsAssemblyComponentAdmission a)
    {
      return a.EntryWorkKey;
    }
  }
  /// <summary>
  /// Matches a work execution only when both its work id and its execution id equal the captured
  /// pair. The static string.Equals compares ordinally and treats two nulls as equal.
  /// </summary>
  [global::System.Serializable]
  internal sealed class MatchingExecutionPredicate : FSharpFunc<global::Melronor.Runtime.SilsAssemblyWorkExecution, bool>
  {
    public string workId;
    public int execId;
    internal MatchingExecutionPredicate(string workId, int execId)
    {
      this.workId = workId;
      this.execId = execId;
    }
    public override bool Invoke(global::Melronor.Runtime.SilsAssemblyWorkExecution h)
    {
      return string.Equals(h.workIdValue, this.workId)
             && h.execIdValue == this.execId;
    }
  }
  /// <summary>
  /// This indexed mapping step rewrites only the execution at position idx with the captured scan
  /// and call execution ids.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ExecutionUpdater : OptimizedClosures.FSharpFunc<int, global::Melronor.Runtime.SilsAssemblyWorkExecution,
      global::Melronor.Runtime.SilsAssemblyWorkExecution>
  {
    public long scan;
    public FSharpList<string> callExecIds;
    public int idx;
    internal ExecutionUpdater(long scan, FSharpList<string> callExecIds, int idx)
    {
      this.scan = scan;
      this.callExecIds = callExecIds;
      this.idx = idx;
    }
    public override global::Melronor.Runtime.SilsAssemblyWorkExecution Invoke(int i, global::Melronor.Runtime.SilsAssemblyWorkExecution h)
    {
      // Elements at other indices are returned as the same instance, unmodified.
      if (i != this.idx)
        return h;
      string tupledArg = h.workIdValue;
      int tupledArg1 = h.execIdValue;
      long tupledArg2 = h.firstScanValue;
      long tupledArg3 = h.lastScanValue;
      // The last-seen scan only moves forward, while the first scan is kept. For example, with a
      // stored last scan of 12, a scan of 10 leaves 12 and a scan of 15 gives 15.
      long scan = tupledArg3 < this.scan ? this.scan : tupledArg3;
      // Call ids are appended, deduplicated and sorted with F#'s ordinal string comparison. For
      // example, ["c2";"c1"] plus ["c1";"c3"] becomes ["c1";"c2";"c3"], so repeating the update
      // with the same ids changes nothing.
      return new global::Melronor.Runtime.SilsAssemblyWorkExecution(tupledArg, tupledArg1, tupledArg2,
        scan,
        ListModule.Sort(ListModule.Distinct(Operators.op_Append(h.callExecIdList, this.callExecIds))));
    }
  }
  /// <summary>
  /// Attaches the call execution ids recorded for an execution's (work id, exec id) owner key,
  /// keeping the existing scans.
  /// </summary>
  [global::System.Serializable]
  internal sealed class KnownCallsAttacher : FSharpFunc<global::Melronor.Runtime.SilsAssemblyWorkExecution, global::Melronor.Runtime.SilsAssemblyWorkExecution>
  {
    public FSharpMap<global::System.Tuple<string, int>, FSharpList<string>> callExecIdsByOwner;
    internal KnownCallsAttacher(FSharpMap<global::System.Tuple<string, int>, FSharpList<string>> callExecIdsByOwner)
    {
      this.callExecIdsByOwner = callExecIdsByOwner;
    }
    public override global::Melronor.Runtime.SilsAssemblyWorkExecution Invoke(
      global::Melronor.Runtime.SilsAssemblyWorkExecution h)
    {
      global::System.Tuple<string, int> tupledArg = new global::System.Tuple<string, int>(h.workIdValue, h.execIdValue);
      // A missing key yields None, which is null in F#, so the type pattern fails and the original
      // execution is returned.
      if (MapModule.TryFind(tupledArg, this.callExecIdsByOwner) is FSharpOption<FSharpList<string>> a)
      {
        FSharpList<string> value = a.Value;
        // A non-null TailOrNull means the list is non-empty. An empty list also falls through,
        // returning the same instance instead of rebuilding an identical record.
        if (value.TailOrNull != null)
        {
          FSharpList<string> items = value;
          // The merge here follows the same rule as ExecutionUpdater: existing ids plus the
          // owner's ids, deduplicated, then sorted.
          return new global::Melronor.Runtime.SilsAssemblyWorkExecution(h.workIdValue, h.execIdValue, h.firstScanValue, h.lastScanValue,
            ListModule.Sort(ListModule.Distinct(Operators.op_Append(h.callExecIdList, items))));
        }
      }
      return h;
    }
  }
  /// <summary>
  /// Projects the root id of a component binding, for grouping or collecting roots.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ComponentBindingRootIdSelector : FSharpFunc<global::Melronor.Ir.SilsAssemblyComponentBinding, int>
  {
    internal static readonly ComponentBindingRootIdSelector Instance = new ComponentBindingRootIdSelector();
    internal ComponentBindingRootIdSelector() { }
    public override int Invoke(global::Melronor.Ir.SilsAssemblyComponentBinding c)
    {
      return c.RootId;
    }
  }
  /// <summary>
  /// Projects the root id of a product binding.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ProductBindingRootIdSelector : FSharpFunc<global::Melronor.Ir.SilsAssemblyProductBinding, int>
  {
    internal static readonly ProductBindingRootIdSelector Instance = new ProductBindingRootIdSelector();
    internal ProductBindingRootIdSelector() { }
    public override int Invoke(global::Melronor.Ir.SilsAssemblyProductBinding a)
    {
      return a.RootId;
    }
  }
  /// <summary>
  /// This is a chooser over owner entries of the form ((work id, exec id), root). It returns the
  /// owner key when the root equals the captured root, and otherwise returns null, which is F#'s
  /// None.
  /// </summary>
  [global::System.Serializable]
  internal sealed class OwnerRootSelector : FSharpFunc<global::System.Tuple<global::System.Tuple<string, int>, int>,
      FSharpOption<global::System.Tuple<string, int>>>
  {
    public int root;
    internal OwnerRootSelector(int root)
    {
      this.root = root;
    }
    public override FSharpOption<global::System.Tuple<string, int>> Invoke(
      global::System.Tuple<global::System.Tuple<string, int>, int> tupledArg)
    {
      global::System.Tuple<string, int> item1 = tupledArg.Item1;
      int item2 = tupledArg.Item2;
      return item2 == this.root ? FSharpOption<global::System.Tuple<string, int>>.Some(item1) : null;
    }
  }

  /// <summary>
  /// Returns true only when the owner key maps to true. A missing key or a stored false both give
  /// false.
  /// </summary>
  [global::System.Serializable]
  internal sealed class CallsClosedPredicate : FSharpFunc<global::System.Tuple<string, int>, bool>
  {
    public FSharpMap<global::System.Tuple<string, int>, bool> callsClosed;
    internal CallsClosedPredicate(FSharpMap<global::System.Tuple<string, int>, bool> callsClosed)
    {
      this.callsClosed = callsClosed;
    }
    public override bool Invoke(global::System.Tuple<string, int> k)
    {
      FSharpOption<bool> a = MapModule.TryFind(k, this.callsClosed);
      // Structural equality against Some(true) handles the None case without a separate null
      // check.
      return LanguagePrimitives.GenericEquality(a, FSharpOption<bool>.Some(true));
    }
  }

  /// <summary>
  /// Flags a work whose token root differs from the product binding's root, and ignores the work
  /// id. For example, with a product root of 5, a token root of 0 gives true.
  /// </summary>
  [global::System.Serializable]
  internal sealed class WorkRootMismatchPredicate : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, bool>
  {
    public global::Melronor.Ir.SilsAssemblyProductBinding ProductBinding;
    internal WorkRootMismatchPredicate(global::Melronor.Ir.SilsAssemblyProductBinding ProductBinding)
    {
      this.ProductBinding = ProductBinding;
    }
    public override bool Invoke(string wid, WorkRuntimeState w)
    {
      return w.tokenRootIdValue != this.ProductBinding.RootId;
    }
  }

  /// <summary>
  /// Resolves a marriage parent reference to its component item and demands that the component
  /// still qualifies before it is returned.
  /// </summary>
  [global::System.Serializable]
  internal sealed class MarriageParentResolver : FSharpFunc<global::Melronor.Ir.SilsAssemblyParentRef, global::Melronor.Runtime.SilsAssemblyComponentItem>
  {
    public FSharpMap<global::System.Tuple<string, int>, bool> callsClosed;
    public FSharpRef<FSharpMap<string, global::Melronor.Runtime.SilsAssemblyComponentItem>> comps;
    public FSharpRef<global::Melronor.Runtime.ScanState> kernel;
    public FSharpRef<FSharpMap<global::System.Tuple<string, int>, int>> owners;
    public global::Melronor.Ir.SilsAssemblyProductBinding ProductBinding;
    internal MarriageParentResolver(FSharpMap<global::System.Tuple<string, int>, bool> callsClosed,
      FSharpRef<FSharpMap<string, global::Melronor.Runtime.SilsAssemblyComponentItem>> comps,
      FSharpRef<global::Melronor.Runtime.ScanState> kernel,
      FSharpRef<FSharpMap<global::System.Tuple<string, int>, int>> owners,
      global::Melronor.Ir.SilsAssemblyProductBinding ProductBinding)
    {
      this.callsClosed = callsClosed;
      this.comps = comps;
      this.kernel = kernel;
      this.owners = owners;
      this.ProductBinding = ProductBinding;
    }
    public override global::Melronor.Runtime.SilsAssemblyComponentItem Invoke(
      global::Melronor.Ir.SilsAssemblyParentRef pref)
    {
      // The FSharpMap indexer throws KeyNotFoundException if the reference names a component that
      // is not in the shared cell.
      global::Melronor.Runtime.SilsAssemblyComponentItem cItem =
        this.comps.contents[pref.ComponentBindingId];
      bool flag;
      // A component qualifies only if it is ready for marriage, has no consuming assembly, belongs
      // to the product's lot, and has both a handoff exec id and a handoff eye-seen scan.
      // Short-circuiting means AllOwnedCallsClosed runs only once all of these hold.
      if (cItem.BackingPhase.Equals(SilsAssemblyComponentPhase.ComponentReadyForMarriage)
          && cItem.BackingConsumedByAssemblyId == null
          && string.Equals(cItem.BackingBinding.LotId, this.ProductBinding.LotId)
          && cItem.BackingHandoffExecId != null
          && cItem.BackingHandoffEyeSeenAtScan != null)
        flag = SilsAssemblyProduction.AllOwnedCallsClosed(this.callsClosed, this.owners, cItem.BackingBinding.RootId);
      else
        flag = false;
      // The failure message carries the component id so that the lost parent can be identified.
      SilsAssemblyProduction.demand(flag, "Marriage parent component lost qualification: " + cItem.BackingBinding.Id);
      // The handoff work of the parent must hold a token root of 0. This is checked after
      // qualification, and the works indexer throws if HandoffWorkId is not present.
      SilsAssemblyProduction.demand(this.kernel.contents.works[cItem.BackingBinding.HandoffWorkId].tokenRootIdValue == 0,
        "Marriage join must clear parent handoff Work tokens");
      return cItem;
    }
  }
  /// <summary>
  /// Projects the root id from a component item's binding.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ComponentItemRootIdSelector : FSharpFunc<global::Melronor.Runtime.SilsAssemblyComponentItem, int>
  {
    internal static readonly ComponentItemRootIdSelector Instance = new ComponentItemRootIdSelector();
    internal ComponentItemRootIdSelector() { }
    public override int Invoke(global::Melronor.Runtime.SilsAssemblyComponentItem c)
    {
      return c.BackingBinding.RootId;
    }
  }
  /// <summary>
  /// This fold step drops root r from the accumulator. F# Map.Remove returns the map unchanged when
  /// r is absent, so duplicate or unknown roots are harmless.
  /// </summary>
  [global::System.Serializable]
  internal sealed class RootIdMapRemover : OptimizedClosures.FSharpFunc<FSharpMap<int, FSharpList<int>>, int,
      FSharpMap<int, FSharpList<int>>>
  {
    internal static readonly RootIdMapRemover Instance = new RootIdMapRemover();
    internal RootIdMapRemover() { }
    public override FSharpMap<int, FSharpList<int>> Invoke(
      FSharpMap<int, FSharpList<int>> acc, int r)
    {
      return acc.Remove(r);
    }
  }
  /// <summary>
  /// Marks one parent component as consumed by the current marriage, records an event, and returns
  /// the evidence used for the product.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ComponentConsumer : FSharpFunc<global::Melronor.Runtime.SilsAssemblyComponentItem, SilsAssemblyParentWitness>
  {
    public long scan;
    public System.Collections.Generic.List<SilsAssemblyEvent> events;
    public FSharpRef<FSharpMap<string, global::Melronor.Runtime.SilsAssemblyComponentItem>> comps;
    public global::Melronor.Runtime.SilsAssemblyMarriageCandidate MarriageCandidate;
    public global::Melronor.Ir.SilsAssemblyProductBinding ProductBinding;
    public global::Melronor.Runtime.WorkRuntimeState curM;
    internal ComponentConsumer(long scan, System.Collections.Generic.List<SilsAssemblyEvent> events,
      FSharpRef<FSharpMap<string, global::Melronor.Runtime.SilsAssemblyComponentItem>> comps,
      global::Melronor.Runtime.SilsAssemblyMarriageCandidate MarriageCandidate, global::Melronor.Ir.SilsAssemblyProductBinding ProductBinding,
      global::Melronor.Runtime.WorkRuntimeState curM)
    {
      this.scan = scan;
      this.events = events;
      this.comps = comps;
      this.MarriageCandidate = MarriageCandidate;
      this.ProductBinding = ProductBinding;
      this.curM = curM;
    }
    public override SilsAssemblyParentWitness Invoke(global::Melronor.Runtime.SilsAssemblyComponentItem cItem)
    {
      FSharpRef<FSharpMap<string, global::Melronor.Runtime.SilsAssemblyComponentItem>> comps = this.comps;
      string id1 = cItem.BackingBinding.Id;
      // The rebuilt item copies every field except the phase, which becomes ComponentConsumed. Its
      // four trailing optional slots take the scan, the product binding id, the marriage work key
      // and the current marriage execution id.
      global::Melronor.Runtime.SilsAssemblyComponentItem silsAssemblyComponentItem =
        new global::Melronor.Runtime.SilsAssemblyComponentItem(cItem.BackingBinding, SilsAssemblyComponentPhase.ComponentConsumed, cItem.BackingAdmittedOrder,
          cItem.BackingAdmittedAtScan, cItem.BackingStartedAtScan, cItem.BackingEntryExecId, cItem.BackingHandoffEyeSeenAtScan,
          cItem.BackingReadyForMarriageAtScan, cItem.BackingHandoffExecId, cItem.BackingReleasedAtScan,
          FSharpOption<long>.Some(this.scan), FSharpOption<string>.Some(this.ProductBinding.Id),
          FSharpOption<string>.Some(this.MarriageCandidate.MarriageWorkKey),
          FSharpOption<int>.Some(this.curM.execIdValue), cItem.BackingWorkExecutions);
      // Map.Add replaces the entry under the same id, so later reads of the shared cell, including
      // the resolver's, see the consumed phase.
      comps.contents = comps.contents.Add(id1, silsAssemblyComponentItem);
      System.Collections.Generic.List<SilsAssemblyEvent> events = this.events;
      string id = cItem.BackingBinding.Id;
      int rootId = cItem.BackingBinding.RootId;
      string contextId = this.MarriageCandidate.MarriageWorkKey;
      FSharpOption<string> some = FSharpOption<string>.Some(contextId);
      int timeStep = this.curM.execIdValue;
      // The event reuses the same scan, marriage work key and execution id as the stored item, so
      // the log and the state agree.
      events.Add(new SilsAssemblyEvent("PRODUCTION_COMPONENT_CONSUMED", id, rootId, this.scan, some,
        FSharpOption<int>.Some(timeStep), "Consumed into " + this.ProductBinding.Id));
      // The witness reads .Value from the handoff exec id and the eye-seen scan. It therefore
      // relies on both being Some, which is the condition the resolver demands before a component
      // reaches this step.
      return new SilsAssemblyParentWitness(cItem.BackingBinding.Role, cItem.BackingBinding.Id, cItem.BackingBinding.PhysicalProductId,
        cItem.BackingBinding.ProductType, cItem.BackingBinding.LotId, cItem.BackingBinding.RootId, cItem.BackingBinding.HandoffWorkId,
        cItem.BackingHandoffExecId.Value, cItem.BackingBinding.HandoffSensorId, cItem.BackingHandoffEyeSeenAtScan.Value);
    }
  }
  /// <summary>
  /// Renders a parent witness as "role=physical product id", for example "A=P-9".
  /// </summary>
  [global::System.Serializable]
  internal sealed class ParentWitnessFormatter : FSharpFunc<SilsAssemblyParentWitness, string>
  {
    internal static readonly ParentWitnessFormatter Instance = new ParentWitnessFormatter();
    internal ParentWitnessFormatter() { }
    public override string Invoke(SilsAssemblyParentWitness p)
    {
      return p.RoleBacking + "=" + p.PhysicalProductIdBacking;
    }
  }
  /// <summary>
  /// Keeps only the work id from a (work id, exec id) pair.
  /// </summary>
  [global::System.Serializable]
  internal sealed class TupleFirstSelector : FSharpFunc<global::System.Tuple<string, int>, string>
  {
    internal static readonly TupleFirstSelector Instance = new TupleFirstSelector();
    internal TupleFirstSelector() { }
    public override string Invoke(global::System.Tuple<string, int> tupledArg)
    {
      return tupledArg.Item1;
    }
  }
  /// <summary>
  /// This is a chooser over (work id, work state) pairs. It keeps works whose token root equals the
  /// captured root and pairs each work id with its current exec id.
  /// </summary>
  [global::System.Serializable]
  internal sealed class OwnerRootMatcher : FSharpFunc<global::System.Tuple<string, WorkRuntimeState>,
      FSharpOption<global::System.Tuple<string, int>>>
  {
    public int root;
    internal OwnerRootMatcher(int root)
    {
      this.root = root;
    }
    public override FSharpOption<global::System.Tuple<string, int>> Invoke(
      global::System.Tuple<string, WorkRuntimeState> tupledArg)
    {
      string item1 = tupledArg.Item1;
      WorkRuntimeState item2 = tupledArg.Item2;
      // For example, with root 7, a work "w1" whose token root is 7 and exec id is 3 gives
      // Some(("w1", 3)), and any other token root gives None.
      return item2.tokenRootIdValue != this.root
        ? null
        : FSharpOption<global::System.Tuple<string, int>>.Some(new global::System.Tuple<string, int>(item1, item2.execIdValue));
    }
  }

  /// <summary>
  /// Projects a component binding's Id, for example to list or key components.
  /// </summary>
  [global::System.Serializable]
  internal sealed class ComponentBindingIdSelector : FSharpFunc<global::Melronor.Ir.SilsAssemblyComponentBinding, string>
  {
    internal static readonly ComponentBindingIdSelector Instance = new ComponentBindingIdSelector();
    internal ComponentBindingIdSelector() { }
    public override string Invoke(global::Melronor.Ir.SilsAssemblyComponentBinding x)
    {
      return x.Id;
    }
  }

  [global::System.Serializable]
  internal sealed partial class ProductBindingIdSelector : FSharpFunc<global::Melronor.Ir.SilsAssemblyProductBinding, string>
  {
    internal ProductBindingIdSelector() { }
    /// <summary>
    /// Projects a product binding's Id.
    /// </summary>
    public override string Invoke(global::Melronor.Ir.SilsAssemblyProductBinding x)
    {
      return x.Id;
    }
  }
}
}
