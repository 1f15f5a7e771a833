/*
 * Supplies the function objects that the assembly SOP emitter passes to F# list, set and map
 * functions to turn works and edge groups into ordered, labelled flow sheets and interlock
 * coverage rows. Edge-group objects drop ExplicitReset groups and expand the rest into (source,
 * target) id pairs limited to the ids of one flow. Readiness predicates then test a candidate
 * against those pairs and a remaining-ids list or set, so a work is picked only after every source
 * of an edge into it has left that collection. Flow-sheet building orders each (system, flow)
 * group, ranks it and numbers its steps from 1, and tuple selectors expose the (rank, group index)
 * key and the sheet. Step selectors and formatters read each step's interlock ids and build
 * "path/index" labels for coverage rows, while stateless objects share one static instance and the
 * rest hold values captured at construction.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Codegen;
using Melronor.Export.Abstractions;

using Operators = Microsoft.FSharp.Core.Operators;

namespace Melronor.Export.CadTwinMedia
{
  public static partial class AssemblySopEmitter
  {
    /// <summary>
    /// Last shown link of the curried chain: applying an int to the held function yields a function
    /// still awaiting an int and a string, which is handed on wrapped in IntToStringBinder rather
    /// than returned bare.
    /// </summary>
    [Serializable]
    internal class IntCurryStep : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> InnerFunction;

      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal IntCurryStep(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> clo4)
      {
        this.InnerFunction = clo4;
      }

      [DebuggerNonUserCode]
      public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(int arg40)
      {
        FSharpFunc<int , FSharpFunc<string , string>> arg20 = this.InnerFunction.Invoke(arg40);
        
        return new AssemblySopEmitter.IntToStringBinder(arg20);
      }
    }

    /// <summary>
    /// Applies the string argument to the held function and wraps the remaining int, int, string to
    /// string function in IntCurryStep, so the next application also passes through a wrapper.
    /// </summary>
    [Serializable]
    internal class StringCurryStep : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> InnerFunction;

      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal StringCurryStep(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> clo3)
      {
        this.InnerFunction = clo3;
      }

      [DebuggerNonUserCode]
      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(string arg30)
      {
        FSharpFunc<int , FSharpFunc<int , FSharpFunc<string , string>>> arg10 = this.InnerFunction.Invoke(arg30);
        
        return new AssemblySopEmitter.IntCurryStep(arg10);
      }
    }

    /// <summary>
    /// Applies the first of two string arguments and wraps what is left in StringCurryStep, which
    /// consumes the second string.
    /// </summary>
    [Serializable]
    internal class StringPairCurryStep : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> InnerFunction;

      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal StringPairCurryStep(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> clo2)
      {
        this.InnerFunction = clo2;
      }

      [DebuggerNonUserCode]
      public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> Invoke(string arg20)
      {
        FSharpFunc<string , FSharpFunc<int , FSharpFunc<int , FSharpFunc<string , string>>>> arg10 = this.InnerFunction.Invoke(arg20);
        
        return new AssemblySopEmitter.StringCurryStep(arg10);
      }
    }

    /// <summary>
    /// Entry of a chain for a function of shape int, string, string, int, int, string to string;
    /// each Invoke consumes exactly one argument, so the arguments must be applied in that order,
    /// passing through StringPairCurryStep, StringCurryStep, IntCurryStep and then
    /// IntToStringBinder.
    /// </summary>
    [Serializable]
    internal class IntStringsCurryStep : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>> InnerFunction;

      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal IntStringsCurryStep(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>> clo1)
      {
        this.InnerFunction = clo1;
      }

      [DebuggerNonUserCode]
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> Invoke(int arg10)
      {
        FSharpFunc<string , FSharpFunc<string , FSharpFunc<int , FSharpFunc<int , FSharpFunc<string , string>>>>> arg00 = this.InnerFunction.Invoke(arg10);
        
        return new AssemblySopEmitter.StringPairCurryStep(arg00);
      }
    }

    /// <summary>
    /// Keeps works whose IsOriginWork flag is set; it holds no state, so the single static instance
    /// is reused.
    /// </summary>
    [Serializable]
    internal class OriginWorkFilter : FSharpFunc<IrWork, bool>
    {
      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal OriginWorkFilter()
      {
      }

      [DebuggerNonUserCode]
      public override bool Invoke(IrWork w)
      {
        return w.IsOriginWork;
      }

      internal static readonly AssemblySopEmitter.OriginWorkFilter OriginWorkFilterInstance = new AssemblySopEmitter.OriginWorkFilter();
    }

    /// <summary>
    /// Projects a work to its Id, the same projection as WorkIdProjection, WorkIdMapper and
    /// WorkIdExtractor.
    /// </summary>
    [Serializable]
    internal class WorkIdSelector : FSharpFunc<IrWork, string>
    {
      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal WorkIdSelector()
      {
      }

      [DebuggerNonUserCode]
      public override string Invoke(IrWork w)
      {
        string id = w.Id;
        
        return id;
      }

      internal static readonly AssemblySopEmitter.WorkIdSelector WorkIdSelectorInstance = new AssemblySopEmitter.WorkIdSelector();
    }

    /// <summary>
    /// Expands an edge group into the cross product of its sources and targets, keeping a pair only
    /// when both refs are in the captured id set. Example: sources [A; B], targets [C], ids {A; C}
    /// gives [(A, C)], and B is dropped. Self pairs such as (A, A) are kept here, unlike in
    /// DeclIndexEdgeMapper, and repeated refs give repeated pairs.
    /// </summary>
    [Serializable]
    internal class EdgeGroupPairSelector : FSharpFunc<Melronor.Ir.IrEdgeGroup, FSharpList<Tuple<string, string>>>
    {
      public FSharpSet<string> ids;

      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal EdgeGroupPairSelector(FSharpSet<string> ids)
      {
        this.ids = ids;
      }

      [DebuggerNonUserCode]
      public override FSharpList<Tuple<string, string>> Invoke(Melronor.Ir.IrEdgeGroup e)
      {
        // Every (source, target) pair of the group whose ends are both in the id set.
        var pairs = new System.Collections.Generic.List<Tuple<string, string>>();
        foreach (var source in e.Sources)
          foreach (var target in e.Targets)
            if (this.ids.Contains(source.Ref) && this.ids.Contains(target.Ref))
              pairs.Add(new Tuple<string, string>(source.Ref, target.Ref));
        // Pair order follows the loops: all targets of the first source, then those of the next.
        return SeqModule.ToList(pairs);
      }
    }

    /// <summary>
    /// Passes every group whose Op is not CausalOp.ExplicitReset, so reset groups never add
    /// ordering pairs; the test uses F# generic equality, which compares union cases structurally.
    /// </summary>
    [Serializable]
    internal class EdgeGroupFilter : FSharpFunc<Melronor.Ir.IrEdgeGroup, bool>
    {
      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal EdgeGroupFilter()
      {
      }

      [DebuggerNonUserCode]
      public override bool Invoke(Melronor.Ir.IrEdgeGroup e)
      {
        int num = e.Op.Equals(CausalOp.ExplicitReset, LanguagePrimitives.GenericEqualityComparer) ? 1 : 0;
        
        return num == 0;
      }

      internal static readonly AssemblySopEmitter.EdgeGroupFilter NonResetEdgePredicateInstance = new AssemblySopEmitter.EdgeGroupFilter();
    }

    /// <summary>
    /// Projects a work to its Id; the static instance serves every call.
    /// </summary>
    [Serializable]
    internal class WorkIdProjection : FSharpFunc<IrWork, string>
    {
      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal WorkIdProjection()
      {
      }

      [DebuggerNonUserCode]
      public override string Invoke(IrWork w)
      {
        string id = w.Id;
        
        return id;
      }

      internal static readonly AssemblySopEmitter.WorkIdProjection WorkIdProjectionInstance = new AssemblySopEmitter.WorkIdProjection();
    }

    /// <summary>
    /// Per-edge test for the candidate Id: an edge (source, target) blocks Id only when target
    /// equals Id and ContainsLabel reports source in the remaining list; edges into any other id
    /// always pass.
    /// </summary>
    [Serializable]
    internal class RemainingEdgeFilter : FSharpFunc<Tuple<string, string>, bool>
    {
      public FSharpRef<FSharpList<string>> remaining;

      public string Id;

      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal RemainingEdgeFilter(FSharpRef<FSharpList<string>> remaining, string id)
      {
        this.remaining = remaining;
        this.Id = id;
      }

      [DebuggerNonUserCode]
      public override bool Invoke(Tuple<string, string> tupledArg)
      {
        string item = tupledArg.Item1;
        
        string s = tupledArg.Item2;
        
        bool flag = !string.Equals(s, this.Id);
        
        FSharpList<string> contents;
        
        // remaining.contents is read on each call, not at construction, so changes made to the
        // shared ref cell between picks are seen by every filter built from it.
        return flag || !AssemblySopEmitter.ContainsLabel<string>(item, item, contents = this.remaining.contents);
      }
    }

    /// <summary>
    /// True when no captured edge blocks id; ForAll over an empty edge list is true, so with no
    /// edges every id qualifies. A fresh RemainingEdgeFilter is built per call to bind the id under
    /// test.
    /// </summary>
    [Serializable]
    internal class IdAllEdgesPredicate : FSharpFunc<string, bool>
    {
      public FSharpList<Tuple<string, string>> edges;

      public FSharpRef<FSharpList<string>> remaining;

      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal IdAllEdgesPredicate(FSharpList<Tuple<string, string>> edges, FSharpRef<FSharpList<string>> remaining)
      {
        this.edges = edges;
        this.remaining = remaining;
      }

      [DebuggerNonUserCode]
      public override bool Invoke(string id)
      {
        return ListModule.ForAll<Tuple<string, string>>(new AssemblySopEmitter.RemainingEdgeFilter(this.remaining, id), this.edges);
      }
    }

    /// <summary>
    /// Keeps ids that differ ordinally from first; used as a filter it removes every occurrence of
    /// first, duplicates included.
    /// </summary>
    [Serializable]
    internal class NotFirstIdPredicate : FSharpFunc<string, bool>
    {
      public string first;

      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal NotFirstIdPredicate(string first)
      {
        this.first = first;
      }

      [DebuggerNonUserCode]
      public override bool Invoke(string id)
      {
        return !string.Equals(id, this.first);
      }
    }

    /// <summary>
    /// Sort key of (CodegenEngine.getWorkDeclOrder called with 0 and the work, Id); tuples compare
    /// element by element, so works with equal declaration order fall back to their Id.
    /// </summary>
    [Serializable]
    internal class WorkDeclOrderKey : FSharpFunc<IrWork, Tuple<int, string>>
    {
      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal WorkDeclOrderKey()
      {
      }

      [DebuggerNonUserCode]
      public override Tuple<int, string> Invoke(IrWork w)
      {
        return new Tuple<int, string>(CodegenEngine.getWorkDeclOrder(0, w), w.Id);
      }

      internal static readonly AssemblySopEmitter.WorkDeclOrderKey WorkDeclOrderKeyInstance = new AssemblySopEmitter.WorkDeclOrderKey();
    }

    /// <summary>
    /// Turns a zero-based index and a work into (Id, index), the same key and value types as
    /// DeclIndexEdgeMapper's declIdx map.
    /// </summary>
    [Serializable]
    internal class IndexedIdPair : OptimizedClosures.FSharpFunc<int, Melronor.Ir.IrWork, Tuple<string, int>>
    {
      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal IndexedIdPair()
      {
      }

      [DebuggerNonUserCode]
      public override Tuple<string, int> Invoke(int i, IrWork w)
      {
        return new Tuple<string, int>(w.Id, i);
      }

      internal static readonly AssemblySopEmitter.IndexedIdPair IndexedIdPairInstance = new AssemblySopEmitter.IndexedIdPair();
    }

    /// <summary>
    /// Projects a work to its Id; stateless, so the static instance is shared.
    /// </summary>
    [Serializable]
    internal class WorkIdMapper : FSharpFunc<IrWork, string>
    {
      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal WorkIdMapper()
      {
      }

      [DebuggerNonUserCode]
      public override string Invoke(IrWork w)
      {
        string id = w.Id;
        
        return id;
      }

      internal static readonly AssemblySopEmitter.WorkIdMapper WorkIdMapperInstance = new AssemblySopEmitter.WorkIdMapper();
    }

    /// <summary>
    /// Like EdgeGroupPairSelector, but the source must be a key of declIdx, the target must be in
    /// idSet, and self-edges are dropped. Example: sources [A], targets [A; B], with A in declIdx
    /// and both in idSet, gives [(A, B)].
    /// </summary>
    [Serializable]
    internal class DeclIndexEdgeMapper : FSharpFunc<Melronor.Ir.IrEdgeGroup, FSharpList<Tuple<string, string>>>
    {
      public FSharpMap<string, int> declIdx;

      public FSharpSet<string> idSet;

      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal DeclIndexEdgeMapper(FSharpMap<string, int> declIdx, FSharpSet<string> idSet)
      {
        this.declIdx = declIdx;
        this.idSet = idSet;
      }

      [DebuggerNonUserCode]
      public override FSharpList<Tuple<string, string>> Invoke(Melronor.Ir.IrEdgeGroup e)
      {
        // (source, target) pairs inside this flow; a work's edge to itself orders nothing.
        var pairs = new System.Collections.Generic.List<Tuple<string, string>>();
        foreach (var source in e.Sources)
          foreach (var target in e.Targets)
            if (this.declIdx.ContainsKey(source.Ref) && this.idSet.Contains(target.Ref) && !string.Equals(source.Ref, target.Ref))
              pairs.Add(new Tuple<string, string>(source.Ref, target.Ref));
        return SeqModule.ToList(pairs);
      }
    }

    /// <summary>
    /// Same non-reset test as EdgeGroupFilter, kept as its own shared instance.
    /// </summary>
    [Serializable]
    internal class NonResetEdgeFilter : FSharpFunc<Melronor.Ir.IrEdgeGroup, bool>
    {
      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal NonResetEdgeFilter()
      {
      }

      [DebuggerNonUserCode]
      public override bool Invoke(Melronor.Ir.IrEdgeGroup e)
      {
        int num = e.Op.Equals(CausalOp.ExplicitReset, LanguagePrimitives.GenericEqualityComparer) ? 1 : 0;
        
        return num == 0;
      }

      internal static readonly AssemblySopEmitter.NonResetEdgeFilter NonResetEdgeFilterInstance = new AssemblySopEmitter.NonResetEdgeFilter();
    }

    /// <summary>
    /// Projects a work to its Id for callers that need a separate instance of this projection.
    /// </summary>
    [Serializable]
    internal class WorkIdExtractor : FSharpFunc<IrWork, string>
    {
      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal WorkIdExtractor()
      {
      }

      [DebuggerNonUserCode]
      public override string Invoke(IrWork w)
      {
        string id = w.Id;
        
        return id;
      }

      internal static readonly AssemblySopEmitter.WorkIdExtractor WorkIdExtractorInstance = new AssemblySopEmitter.WorkIdExtractor();
    }

    /// <summary>
    /// Set-based counterpart of RemainingEdgeFilter keyed by the work's Id: the edge passes unless
    /// it targets Work and its source is still in remSet.
    /// </summary>
    [Serializable]
    internal class RemainingSetEdgeFilter : FSharpFunc<Tuple<string, string>, bool>
    {
      public FSharpSet<string> remSet;

      public IrWork Work;

      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal RemainingSetEdgeFilter(FSharpSet<string> remSet, IrWork w)
      {
        this.remSet = remSet;
        this.Work = w;
      }

      [DebuggerNonUserCode]
      public override bool Invoke(Tuple<string, string> tupledArg)
      {
        string item = tupledArg.Item1;
        
        string s = tupledArg.Item2;
        
        bool flag = !string.Equals(s, this.Work.Id);
        
        return flag || !SetModule.Contains<string>(item, this.remSet);
      }
    }

    /// <summary>
    /// A work is ready when every forward edge passes. Example: forwardEdges [(A, B); (C, B)],
    /// remSet {C}: B fails because C is still in the set, while A passes since no edge targets it.
    /// remSet is an immutable set fixed at construction, unlike the ref cell read by
    /// RemainingEdgeFilter.
    /// </summary>
    [Serializable]
    internal class WorkEdgesRemainingCheck : FSharpFunc<IrWork, bool>
    {
      public FSharpList<Tuple<string, string>> forwardEdges;

      public FSharpSet<string> remSet;

      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal WorkEdgesRemainingCheck(FSharpList<Tuple<string, string>> forwardEdges, FSharpSet<string> remSet)
      {
        this.forwardEdges = forwardEdges;
        this.remSet = remSet;
      }

      [DebuggerNonUserCode]
      public override bool Invoke(IrWork w)
      {
        return ListModule.ForAll<Tuple<string, string>>(new AssemblySopEmitter.RemainingSetEdgeFilter(this.remSet, w), this.forwardEdges);
      }
    }

    /// <summary>
    /// Compares by Id rather than by reference, so any work sharing first's Id is excluded as well.
    /// </summary>
    [Serializable]
    internal class NotFirstWorkPredicate : FSharpFunc<IrWork, bool>
    {
      public Melronor.Ir.IrWork first;

      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal NotFirstWorkPredicate(Melronor.Ir.IrWork first)
      {
        this.first = first;
      }

      [DebuggerNonUserCode]
      public override bool Invoke(IrWork w)
      {
        bool num = !string.Equals(w.Id, this.first.Id);
        
        return num;
      }
    }

    /// <summary>
    /// Takes the sheet back out of the (rank, group index, sheet) triple that FlowSheetBuilder
    /// returns.
    /// </summary>
    [Serializable]
    internal class SheetFromTupleSelector : FSharpFunc<Tuple<int, int, SopFlowSheet>, SopFlowSheet>
    {
      [DebuggerHidden]
      [DebuggerNonUserCode]
      internal SheetFromTupleSelector()
      {
      }

      [DebuggerHidden]
      [DebuggerNonUserCode]
      public override SopFlowSheet Invoke(Tuple<int, int, SopFlowSheet> tupledArg)
      {
        int item = tupledArg.Item1;
        
        int item2 = tupledArg.Item2;
        
        SopFlowSheet item3 = tupledArg.Item3;
        
        return item3;
      }

      internal static readonly AssemblySopEmitter.SheetFromTupleSelector SheetFromTupleSelectorInstance = new AssemblySopEmitter.SheetFromTupleSelector();
    }

    /// <summary>
    /// Extracts the (rank, group index) key of a FlowSheetBuilder triple; compared element by
    /// element, origin sheets (rank 0) come before ACTIVE (1) and PASSIVE (2), and equal ranks keep
    /// group order.
    /// </summary>
    [Serializable]
    internal class GroupKeySelector : FSharpFunc<Tuple<int, int, SopFlowSheet>, Tuple<int, int>>
    {
      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal GroupKeySelector()
      {
      }

      [DebuggerNonUserCode]
      public override Tuple<int, int> Invoke(Tuple<int, int, SopFlowSheet> tupledArg)
      {
        int item = tupledArg.Item1;
        
        int item2 = tupledArg.Item2;
        
        SopFlowSheet item3 = tupledArg.Item3;
        
        return new Tuple<int, int>(item, item2);
      }

      internal static readonly AssemblySopEmitter.GroupKeySelector GroupKeySelectorInstance = new AssemblySopEmitter.GroupKeySelector();
    }

    /// <summary>
    /// True for origin works; FlowSheetBuilder uses its static instance to decide whether a sheet
    /// ranks 0.
    /// </summary>
    [Serializable]
    internal class OriginWorkCheck : FSharpFunc<IrWork, bool>
    {
      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal OriginWorkCheck()
      {
      }

      [DebuggerNonUserCode]
      public override bool Invoke(IrWork w)
      {
        return w.IsOriginWork;
      }

      internal static readonly AssemblySopEmitter.OriginWorkCheck OriginWorkCheckInstance = new AssemblySopEmitter.OriginWorkCheck();
    }

    /// <summary>
    /// Builds one SopStep per work from the captured IR and the snapshot's TypedChannels;
    /// MapIndexed supplies a zero-based i, and i + 1 makes numbering start at 1, so the third work
    /// becomes step 3.
    /// </summary>
    [Serializable]
    internal class StepBuilder : OptimizedClosures.FSharpFunc<int, Melronor.Ir.IrWork, SopStep>
    {
      public ExportSnapshot snapshot;

      public ControlProjectIr Ir;

      [DebuggerHidden]
      [DebuggerNonUserCode]
      internal StepBuilder(ExportSnapshot snapshot, ControlProjectIr ir)
      {
        this.snapshot = snapshot;
        this.Ir = ir;
      }

      [DebuggerHidden]
      [DebuggerNonUserCode]
      public override SopStep Invoke(int i, Melronor.Ir.IrWork w)
      {
        return AssemblySopEmitter.CreateSopStep(this.Ir, this.snapshot.TypedChannels, i + 1, w);
      }
    }

    /// <summary>
    /// Turns one ((system, flow), works) group into a ranked sheet: the works are ordered by
    /// topoSortFlowWorks, the first ordered work sets the drive token, and each ordered work
    /// becomes a numbered step in that order.
    /// </summary>
    [Serializable]
    internal class FlowSheetBuilder : OptimizedClosures.FSharpFunc<int, Tuple<Tuple<string, string>, FSharpList<Melronor.Ir.IrWork>>, Tuple<int, int, SopFlowSheet>>
    {
      public ExportSnapshot snapshot;

      public ControlProjectIr Ir;

      [DebuggerHidden]
      [DebuggerNonUserCode]
      internal FlowSheetBuilder(ExportSnapshot snapshot, ControlProjectIr ir)
      {
        this.snapshot = snapshot;
        this.Ir = ir;
      }

      [DebuggerHidden]
      [DebuggerNonUserCode]
      public override Tuple<int, int, SopFlowSheet> Invoke(int grpIdx, Tuple<Tuple<string, string>, FSharpList<Melronor.Ir.IrWork>> tupledArg)
      {
        Tuple<string, string> item = tupledArg.Item1;
        
        FSharpList<Melronor.Ir.IrWork> works = tupledArg.Item2;
        
        string item2 = item.Item1;
        
        string item3 = item.Item2;
        
        FSharpList<Melronor.Ir.IrWork> works2 = AssemblySopEmitter.topoSortFlowWorks(this.Ir, works);
        
        // Only the head decides the token: ActiveSystem gives "ACTIVE", any other kind "PASSIVE".
        // If the ordered list is empty, Head throws.
        string text = works2.Head.SystemKind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer) ? "ACTIVE" : "PASSIVE";
        
        // Rank 0 if any work is an origin work, whatever the token; otherwise 1 for ACTIVE and 2
        // for PASSIVE. Example: a PASSIVE flow holding one origin work still ranks 0.
        int item4 = ListModule.Exists<Melronor.Ir.IrWork>(AssemblySopEmitter.OriginWorkCheck.OriginWorkCheckInstance, works2) ? 0 : (string.Equals(text, "ACTIVE") ? 1 : 2);
        
        int grpIdx2 = grpIdx;
        
        string systemName = item2;
        
        string flowName = item3;
        
        string driveToken = text;
        
        FSharpList<SopStep> stepList = ListModule.MapIndexed<Melronor.Ir.IrWork, SopStep>(new AssemblySopEmitter.StepBuilder(this.snapshot, this.Ir), works2);
        
        // grpIdx travels as the second key, so sheets with equal rank can still be told apart and
        // kept in group order.
        return new Tuple<int, int, SopFlowSheet>(item4, grpIdx2, new SopFlowSheet(systemName, flowName, driveToken, stepList));
      }
    }

    /// <summary>
    /// Grouping key (SystemName, FlowName), the same shape FlowSheetBuilder unpacks into the
    /// sheet's system and flow names.
    /// </summary>
    [Serializable]
    internal class SystemFlowKeySelector : FSharpFunc<IrWork, Tuple<string, string>>
    {
      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal SystemFlowKeySelector()
      {
      }

      [DebuggerNonUserCode]
      public override Tuple<string, string> Invoke(IrWork w)
      {
        IrWork irWork = w;
        
        string systemName = irWork.SystemName;
        
        string flowName = irWork.FlowName;
        
        return new Tuple<string, string>(systemName, flowName);
      }

      internal static readonly AssemblySopEmitter.SystemFlowKeySelector SystemFlowKeySelectorInstance = new AssemblySopEmitter.SystemFlowKeySelector();
    }

    /// <summary>
    /// Exposes a sheet's step list, already in topological order and numbered from 1.
    /// </summary>
    [Serializable]
    internal class SheetStepsSelector : FSharpFunc<SopFlowSheet, FSharpList<SopStep>>
    {
      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal SheetStepsSelector()
      {
      }

      [DebuggerNonUserCode]
      public override FSharpList<SopStep> Invoke(SopFlowSheet f)
      {
        return f.stepList;
      }

      internal static readonly AssemblySopEmitter.SheetStepsSelector SheetStepsSelectorInstance = new AssemblySopEmitter.SheetStepsSelector();
    }

    /// <summary>
    /// Forwards an int to the held function unchanged, as the final link behind
    /// StringToIntStringWrapper.
    /// </summary>
    [Serializable]
    internal class IntStringInvoker : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> InnerFunction;

      [DebuggerHidden]
      [DebuggerNonUserCode]
      internal IntStringInvoker(FSharpFunc<int, string> clo2)
      {
        this.InnerFunction = clo2;
      }

      [DebuggerHidden]
      [DebuggerNonUserCode]
      public override string Invoke(int arg20)
      {
        return this.InnerFunction.Invoke(arg20);
      }
    }

    /// <summary>
    /// Applies the string, then wraps the partial int to string function in IntStringInvoker, so
    /// InvokeFast can supply both arguments in turn.
    /// </summary>
    [Serializable]
    internal class StringToIntStringWrapper : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> InnerFunction;

      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal StringToIntStringWrapper(FSharpFunc<string, FSharpFunc<int, string>> clo1)
      {
        this.InnerFunction = clo1;
      }

      [DebuggerNonUserCode]
      public override FSharpFunc<int, string> Invoke(string arg10)
      {
        FSharpFunc<int, string> arg00 = this.InnerFunction.Invoke(arg10);
        
        return new AssemblySopEmitter.IntStringInvoker(arg00);
      }
    }

    /// <summary>
    /// Labels a step as workFilePath and stepIndex joined by a slash; a path "a" with index 3 gives
    /// "a/3".
    /// </summary>
    [Serializable]
    internal class StepLabelFormatter : FSharpFunc<SopStep, string>
    {
      [DebuggerHidden]
      [DebuggerNonUserCode]
      internal StepLabelFormatter()
      {
      }

      [DebuggerHidden]
      [DebuggerNonUserCode]
      public override string Invoke(SopStep s)
      {
        // The "%s/%d" format is built on every call; InvokeFast then applies the path first and
        // the index second, matching the order of the placeholders.
        FSharpFunc<string , FSharpFunc<int , string>> anon = PrintfModule.PrintFormatToStringThen<FSharpFunc<string , FSharpFunc<int , string>>>(new Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string , FSharpFunc<int , string>>, Unit, string, string , Tuple<string, int>>("%s/%d" ));
        
        return FSharpFunc<string , int>.InvokeFast<string>(new AssemblySopEmitter.StringToIntStringWrapper(anon), s.workFilePath, s.stepIndex);
      }

      internal static readonly AssemblySopEmitter.StepLabelFormatter StepLabelFormatterInstance = new AssemblySopEmitter.StepLabelFormatter();
    }

    /// <summary>
    /// Keeps steps for which ContainsExpression reports expr among the step's interlockIds.
    /// </summary>
    [Serializable]
    internal class ExprStepPredicate : FSharpFunc<SopStep, bool>
    {
      public string expr;

      [DebuggerHidden]
      [DebuggerNonUserCode]
      internal ExprStepPredicate(string expr)
      {
        this.expr = expr;
      }

      [DebuggerHidden]
      [DebuggerNonUserCode]
      public override bool Invoke(SopStep s)
      {
        FSharpList<string> interlockIds = s.interlockIds;
        
        string expr = this.expr;
        
        return AssemblySopEmitter.ContainsExpression<string>(expr, expr, interlockIds);
      }
    }

    /// <summary>
    /// Builds the coverage row of one interlock expression: filters all steps with
    /// ExprStepPredicate, labels the matches with stepRef in list order and joins the labels into a
    /// row of kind "Interlock". Example: if steps labelled "a/1" and "b/2" carry expr, join
    /// receives ["a/1"; "b/2"]; with no match it receives an empty list.
    /// </summary>
    [Serializable]
    internal class InterlockCoverageRowBuilder : FSharpFunc<string, SopCoverageRow>
    {
      public FSharpList<SopStep> allSteps;

      public FSharpFunc<SopStep, string> stepRef;

      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal InterlockCoverageRowBuilder(FSharpList<SopStep> allSteps, FSharpFunc<SopStep, string> stepRef)
      {
        this.allSteps = allSteps;
        this.stepRef = stepRef;
      }

      [DebuggerNonUserCode]
      public override SopCoverageRow Invoke(string expr)
      {
        FSharpList<SopStep> list = ListModule.Filter<SopStep>(new AssemblySopEmitter.ExprStepPredicate(expr), this.allSteps);
        
        FSharpList<string> source = ListModule.Map<SopStep, string>(this.stepRef, list);
        
        return new SopCoverageRow("Interlock", expr, AssemblySopEmitter.join(source));
      }
    }

    /// <summary>
    /// Returns a step's interlockIds, the same list that ExprStepPredicate searches.
    /// </summary>
    [Serializable]
    internal class StepRequirementsSelector : FSharpFunc<SopStep, FSharpList<string>>
    {
      [DebuggerNonUserCode]
      [DebuggerHidden]
      internal StepRequirementsSelector()
      {
      }

      [DebuggerNonUserCode]
      public override FSharpList<string> Invoke(SopStep s)
      {
        return s.interlockIds;
      }

      internal static readonly AssemblySopEmitter.StepRequirementsSelector StepRequirementsSelectorInstance = new AssemblySopEmitter.StepRequirementsSelector();
    }
  }
}
