/*
 * Builds, for one named system, the slices of a project's intermediate representation that belong
 * to it, and an index that maps work, API, variable and observe names to positions. It also holds
 * two label normalisers and a helper that appends work properties to an element list.
 * computeSystemSequenceStructureIndexed takes each slice from the system declaration when one is
 * given, otherwise from a prebuilt IrSystemIndex, and otherwise by filtering the whole IR. It then
 * groups works by flow, appends a "SystemScope" group for the works that pass the keep filter, and
 * numbers groups and works to build the coordinate map. AddWorkProperties adds a WorkDimensions
 * property and, in lean mode, capability and candidate-pool properties to a caller-owned list.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;

namespace Melronor.Aas
{
    public static partial class AasType2Model
    {
        /// <summary>
        /// Returns a tuple of variables, observes, APIs, all works of the system, works keyed by id
        /// pair, the keep filter, the work groups, and a nested pair holding the edges and the
        /// SystemSeqRefIndex. Each slice comes from sysOpt first, then idxOpt, then a scan of ir.
        /// Edges and works ignore sysOpt and use only idxOpt or the scan.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1, 1, 1, 1 })]
        internal static Tuple<FSharpList<global::Melronor.Core.VariableDecl>, FSharpList<global::Melronor.Core.ObserveDecl>, FSharpList<global::Melronor.Core.ApiDecl>, FSharpList<global::Melronor.Ir.IrWork>, FSharpMap<string, global::Melronor.Ir.IrWork>, FSharpFunc<global::Melronor.Ir.IrWork, bool>, FSharpList<Tuple<string, bool, FSharpList<global::Melronor.Ir.IrWork>>>, Tuple<FSharpList<global::Melronor.Ir.IrEdgeGroup>, AasType2Model.SystemSeqRefIndex>>
            computeSystemSequenceStructureIndexed(FSharpOption<AasType2Model.IrSystemIndex> idxOpt, bool leanMode, string sysName, FSharpOption<global::Melronor.Core.SystemDecl> sysOpt, global::Melronor.Ir.ControlProjectIr ir)
        {
            FSharpList<global::Melronor.Ir.IrWork> sysWorks;
            // An F# None option is null here, so a null idxOpt means no index. A system missing
            // from the index gets an empty list instead of a failure.
            if ((object)idxOpt == null)
            {
                sysWorks = ListModule.Filter<global::Melronor.Ir.IrWork>(new WorkSystemNameFilter(sysName), ir.Works);
            }
            else
            {
                AasType2Model.IrSystemIndex index = idxOpt.Value;
                FSharpList<global::Melronor.Ir.IrWork> value;
                sysWorks = (index.WorkBySysIndex.TryGetValue(sysName, out value) ? value : FSharpList<global::Melronor.Ir.IrWork>.Empty);
            }
            FSharpList<global::Melronor.Core.VariableDecl> sysVars;
            // A declared system wins outright. Its own Variables list is used even when an index
            // is also supplied.
            if (sysOpt == null)
            {
                if (idxOpt == null)
                {
                    sysVars = ListModule.Map<global::Melronor.Ir.IrScopedVariable, global::Melronor.Core.VariableDecl>(ScopedVariableDeclSelector.Instance, ListModule.Filter<global::Melronor.Ir.IrScopedVariable>(new ScopedVariableSystemFilter2(sysName), ir.Variables));
                }
                else
                {
                    AasType2Model.IrSystemIndex index = idxOpt.Value;
                    FSharpList<global::Melronor.Core.VariableDecl> value;
                    sysVars = (index.VarBySysIndex.TryGetValue(sysName, out value) ? value : FSharpList<global::Melronor.Core.VariableDecl>.Empty);
                }
            }
            else
            {
                global::Melronor.Core.SystemDecl value = sysOpt.Value;
                sysVars = value.Variables;
            }
            FSharpList<global::Melronor.Core.ObserveDecl> sysObserves;
            if (sysOpt == null)
            {
                if (idxOpt == null)
                {
                    sysObserves = ListModule.Map<global::Melronor.Ir.IrScopedObserve, global::Melronor.Core.ObserveDecl>(ScopedObserveDeclSelector.Instance, ListModule.Filter<global::Melronor.Ir.IrScopedObserve>(new ScopedObserveSystemFilter2(sysName), ir.Observes));
                }
                else
                {
                    AasType2Model.IrSystemIndex index = idxOpt.Value;
                    FSharpList<global::Melronor.Core.ObserveDecl> value;
                    sysObserves = (index.ObssBySysIndex.TryGetValue(sysName, out value) ? value : FSharpList<global::Melronor.Core.ObserveDecl>.Empty);
                }
            }
            else
            {
                global::Melronor.Core.SystemDecl value = sysOpt.Value;
                sysObserves = value.Observes;
            }
            FSharpList<global::Melronor.Core.ApiDecl> sysApisBase;
            if (sysOpt == null)
            {
                if (idxOpt == null)
                {
                    // Without a declaration or an index, an API is kept by ApiDeclSystemFilter
                    // against two sets. One holds the names each system work yields through
                    // WorkIdAndSourceNameList. The other holds the names of the API rounds that
                    // belong to this system.
                    FSharpSet<string> sysHandlers = new FSharpSet<string>(ListModule.Collect<global::Melronor.Ir.IrWork, string>(WorkIdAndSourceNameList.Instance, sysWorks));
                    FSharpSet<string> sysRefTriggers = new FSharpSet<string>(ListModule.Map<global::Melronor.Ir.IrApiRound, string>(ApiRoundNameSelector.Instance, ListModule.Filter<global::Melronor.Ir.IrApiRound>(new ApiRoundSystemFilter(sysName), ir.ApiRounds)));
                    sysApisBase = ListModule.Filter<global::Melronor.Core.ApiDecl>(new ApiDeclSystemFilter(sysHandlers, sysRefTriggers), ir.Apis);
                }
                else
                {
                    AasType2Model.IrSystemIndex index = idxOpt.Value;
                    FSharpList<global::Melronor.Core.ApiDecl> value;
                    sysApisBase = (index.ApisBySysIndex.TryGetValue(sysName, out value) ? value : FSharpList<global::Melronor.Core.ApiDecl>.Empty);
                }
            }
            else
            {
                global::Melronor.Core.SystemDecl value = sysOpt.Value;
                sysApisBase = value.Apis;
            }
            // With a declaration, flow names follow the declared Flows order. Otherwise they come
            // from the works' own flow names: Choose drops works without one, and Distinct keeps
            // the first occurrence, so order follows first appearance in sysWorks.
            FSharpList<string> sysExplicitFlowNames = sysOpt != null ?
                ListModule.Map<global::Melronor.Core.FlowDecl, string>(FlowDeclNameSelector.Instance, sysOpt.Value.Flows) :
                ListModule.Distinct<string>(ListModule.Choose<global::Melronor.Ir.IrWork, string>(WorkFlowNameOption.Instance, sysWorks));
            FSharpSet<string> sysExplicitSet = new FSharpSet<string>(sysExplicitFlowNames);
            // UnrolledWorks is used when it is non-empty, and Works otherwise. Without a
            // declaration this id set is empty, so the keep filter sees only the flow-name set.
            FSharpSet<string> sysWorkIdSet = sysOpt != null ?
                new FSharpSet<string>(ListModule.Map<global::Melronor.Core.WorkDecl, string>(WorkDeclUidSelector.Instance, sysOpt.Value.UnrolledWorks.TailOrNull == null ? sysOpt.Value.Works : sysOpt.Value.UnrolledWorks)) :
                SetModule.Empty<string>();
            // The same predicate instance filters sysWorks below and is returned to the caller, so
            // both apply one rule.
            FSharpFunc<global::Melronor.Ir.IrWork, bool> keepSysWork = new WorkDeclaredFlowFilter(sysExplicitSet, sysWorkIdSet);
            // Map.ofList lets a later work whose key repeats replace the earlier one.
            FSharpMap<string, global::Melronor.Ir.IrWork> workMap = MapModule.OfList<string, global::Melronor.Ir.IrWork>(ListModule.Map<global::Melronor.Ir.IrWork, Tuple<string, global::Melronor.Ir.IrWork>>(WorkByIdPair.Instance, sysWorks));
            // The set holds the bare system name plus each flow name formatted with the system
            // name. Edge groups are matched against these sequence names.
            FSharpSet<string> allSeqNames = new FSharpSet<string>(FSharpList<string>.Cons(sysName, ListModule.Map<string, string>(new SystemQualifiedNameFormatter(sysName), sysExplicitFlowNames)));
            // The scan path passes the ids of every work in the IR, not only this system's,
            // alongside this system's workMap.
            FSharpList<global::Melronor.Ir.IrEdgeGroup> sysEdges = idxOpt != null ?
                getSysEdgesIndexed(idxOpt.Value, sysName, allSeqNames) :
                ListModule.Filter<global::Melronor.Ir.IrEdgeGroup>(new EdgeGroupFilter(workMap, allSeqNames, new FSharpSet<string>(ListModule.Map<global::Melronor.Ir.IrWork, string>(WorkIdSelector.Shared, ir.Works))), ir.Edges);
            // Works accepted by keepSysWork form the trailing SystemScope group.
            FSharpList<global::Melronor.Ir.IrWork> sysWorksFiltered = ListModule.Filter<global::Melronor.Ir.IrWork>(keepSysWork, sysWorks);
            // Flow groups come first, one per declared flow or derived flow name. A SystemScope
            // group with a false flag is appended only when sysWorksFiltered is non-empty; an
            // empty list's TailOrNull is null.
            FSharpList<Tuple<string, bool, FSharpList<global::Melronor.Ir.IrWork>>> declaredWorkGroups = sysOpt != null ?
                ListModule.Append<Tuple<string, bool, FSharpList<global::Melronor.Ir.IrWork>>>(ListModule.Map<global::Melronor.Core.FlowDecl, Tuple<string, bool, FSharpList<global::Melronor.Ir.IrWork>>>(new FlowSummaryMapper(sysWorks, sysExplicitSet, sysWorkIdSet), sysOpt.Value.Flows), sysWorksFiltered.TailOrNull == null ? FSharpList<Tuple<string, bool, FSharpList<global::Melronor.Ir.IrWork>>>.Empty : FSharpList<Tuple<string, bool, FSharpList<global::Melronor.Ir.IrWork>>>.Cons(new Tuple<string, bool, FSharpList<global::Melronor.Ir.IrWork>>("SystemScope", false, sysWorksFiltered), FSharpList<Tuple<string, bool, FSharpList<global::Melronor.Ir.IrWork>>>.Empty)) :
                ListModule.Append<Tuple<string, bool, FSharpList<global::Melronor.Ir.IrWork>>>(ListModule.Map<string, Tuple<string, bool, FSharpList<global::Melronor.Ir.IrWork>>>(new FlowNameSummaryMapper(sysWorks, sysExplicitSet, sysWorkIdSet), sysExplicitFlowNames), sysWorksFiltered.TailOrNull == null ? FSharpList<Tuple<string, bool, FSharpList<global::Melronor.Ir.IrWork>>>.Empty : FSharpList<Tuple<string, bool, FSharpList<global::Melronor.Ir.IrWork>>>.Cons(new Tuple<string, bool, FSharpList<global::Melronor.Ir.IrWork>>("SystemScope", false, sysWorksFiltered), FSharpList<Tuple<string, bool, FSharpList<global::Melronor.Ir.IrWork>>>.Empty));
            // The stable UID and the URN segment both feed sysRef, which has the form
            // "urn:melronor:aas:sm:system:<segment>:<uid>:SequenceControlData".
            string sysUid = computeStableSystemUid(ir.ProjectUid, sysName);
            string systemUrnSegment = makeUrnSegment("System", sysName);
            string sysRef = FSharpFunc<string, string>.InvokeFast<string>(new StringFuncBinder(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("urn:melronor:aas:sm:system:%s:%s:SequenceControlData"))), systemUrnSegment, sysUid);
            // Each group name maps to its list position. If two groups share a name, Map.ofList
            // keeps the later position.
            FSharpMap<string, int> seqIndexMap = MapModule.OfList<string, int>(ListModule.MapIndexed<Tuple<string, bool, FSharpList<global::Melronor.Ir.IrWork>>, Tuple<string, int>>(FlowIndexPairer.Shared, declaredWorkGroups));
            // Ordinal comparison makes every coordinate key case-sensitive.
            Dictionary<string, Tuple<int, int, bool>> merged = new Dictionary<string, Tuple<int, int, bool>>(StringComparer.Ordinal);
            int seqIdx = 0;
            // The loop runs until the empty list, whose TailOrNull is null. seqIdx counts every
            // group, including groups with no works, so it stays aligned with seqIndexMap.
            for (FSharpList<Tuple<string, bool, FSharpList<global::Melronor.Ir.IrWork>>> groupCursor = declaredWorkGroups; groupCursor.TailOrNull != null; groupCursor = groupCursor.TailOrNull)
            {
                Tuple<string, bool, FSharpList<global::Melronor.Ir.IrWork>> sg = groupCursor.HeadOrDefault;
                int currentSeqIdx = seqIdx;
                string sgFlowName = sg.Item1;
                FSharpList<global::Melronor.Ir.IrWork> sgWorks = sg.Item3;
                // Work positions restart at zero in each group.
                int wIdx = 0;
                for (FSharpList<global::Melronor.Ir.IrWork> workCursor = sgWorks; workCursor.TailOrNull != null; workCursor = workCursor.TailOrNull)
                {
                    global::Melronor.Ir.IrWork w = workCursor.HeadOrDefault;
                    int currentWIdx = wIdx;
                    // The flag is always true outside lean mode. In lean mode it is true only for
                    // a positive duration, so a work with DurationMs 0 in group 1 at position 3
                    // gets (1, 3, false).
                    Tuple<int, int, bool> mergedRef = new Tuple<int, int, bool>(currentSeqIdx, currentWIdx, (leanMode ? w.DurationMs > 0 : true));
                    // Each work offers up to six keys in a fixed order: Id, QualifiedId,
                    // flow.source, system.flow.source, system.source, and source. Groups are
                    // walked in list order, so an earlier group offers a shared short name such as
                    // the bare source name first.
                    AasType2Model.AddWorkCoordIfAbsent(merged, w.Id, mergedRef);
                    AasType2Model.AddWorkCoordIfAbsent(merged, w.QualifiedId, mergedRef);
                    // Flow-qualified keys are skipped for a blank flow name and for the
                    // SystemScope group. Such works get only their id, qualified-id,
                    // system-qualified and bare keys.
                    if (!((string.IsNullOrWhiteSpace(sgFlowName)) || string.Equals(sgFlowName, "SystemScope", StringComparison.Ordinal)))
                    {
                        // For flow "F" and source "W", this key is "F.W". The next one, with
                        // system "S", is "S.F.W".
                        AasType2Model.AddWorkCoordIfAbsent(merged, FSharpFunc<string, string>.InvokeFast<string>(new ForwardStringBinder(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s"))), sgFlowName, w.SourceName), mergedRef);
                        AasType2Model.AddWorkCoordIfAbsent(merged, FSharpFunc<string, string>.InvokeFast<string, string>(new StringCurryBinder(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s.%s.%s"))), sysName, sgFlowName, w.SourceName), mergedRef);
                    }
                    // With system "S" and source "W", this key is "S.W". Like the bare source name
                    // on the next line, it is added for every group.
                    AasType2Model.AddWorkCoordIfAbsent(merged, FSharpFunc<string, string>.InvokeFast<string>(new InnerStringBinder(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s"))), sysName, w.SourceName), mergedRef);
                    AasType2Model.AddWorkCoordIfAbsent(merged, w.SourceName, mergedRef);
                    wIdx++;
                }
                seqIdx++;
            }
            // The mutable dictionary is copied into an immutable map for the index. API, variable
            // and observe names map to their positions in sysApisBase, sysVars and sysObserves,
            // and a repeated name keeps its last position.
            return new Tuple<FSharpList<global::Melronor.Core.VariableDecl>, FSharpList<global::Melronor.Core.ObserveDecl>, FSharpList<global::Melronor.Core.ApiDecl>, FSharpList<global::Melronor.Ir.IrWork>, FSharpMap<string, global::Melronor.Ir.IrWork>, FSharpFunc<global::Melronor.Ir.IrWork, bool>, FSharpList<Tuple<string, bool, FSharpList<global::Melronor.Ir.IrWork>>>, Tuple<FSharpList<global::Melronor.Ir.IrEdgeGroup>, AasType2Model.SystemSeqRefIndex>>(sysVars, sysObserves, sysApisBase, sysWorks, workMap, keepSysWork, declaredWorkGroups, new Tuple<FSharpList<global::Melronor.Ir.IrEdgeGroup>, AasType2Model.SystemSeqRefIndex>(sysEdges, new AasType2Model.SystemSeqRefIndex(sysRef, seqIndexMap, MapModule.OfSeq<string, Tuple<int, int, bool>>(SeqModule.Map<KeyValuePair<string, Tuple<int, int, bool>>, Tuple<string, Tuple<int, int, bool>>>(KeyValueToTuple.Shared, merged)), MapModule.OfList<string, int>(ListModule.MapIndexed<global::Melronor.Core.ApiDecl, Tuple<string, int>>(ApiNameIndexPairer.Shared, sysApisBase)), MapModule.OfList<string, int>(ListModule.MapIndexed<global::Melronor.Core.VariableDecl, Tuple<string, int>>(VariableNameIndexPairer.Shared, sysVars)), MapModule.OfList<string, int>(ListModule.MapIndexed<global::Melronor.Core.ObserveDecl, Tuple<string, int>>(ObserveNameIndexPairer.Shared, sysObserves)))));
        }

        /// <summary>
        /// Returns None for a None or whitespace-only label. Otherwise it trims the label and cuts
        /// it to at most 128 characters.
        /// </summary>
        internal static FSharpOption<string> NormalizeLabel(FSharpOption<string> labelOpt)
        {
            FSharpOption<string> matchValue;
            if (labelOpt != null)
            {
                FSharpOption<string> t = labelOpt;
                string l = t.Value;
                matchValue = (string.IsNullOrWhiteSpace(l) ? null : FSharpOption<string>.Some(l));
            }
            else
            {
                matchValue = null;
            }
            if (matchValue != null)
            {
                FSharpOption<string> v = matchValue;
                string raw = v.Value;
                string t = raw.Trim();
                // A label of 200 characters after trimming keeps its first 128. A label of 128 or
                // fewer is returned trimmed but otherwise unchanged.
                return FSharpOption<string>.Some((((t.Length <= 128)) ? t : t.Substring(0, 128)));
            }
            return null;
        }

        /// <summary>
        /// Applies exactly the same rules as NormalizeLabel: None on missing or blank input, then
        /// trim and cut to 128 characters.
        /// </summary>
        internal static FSharpOption<string> NormalizeLabelText(FSharpOption<string> labelOpt)
        {
            FSharpOption<string> matchValue;
            if (labelOpt != null)
            {
                FSharpOption<string> t = labelOpt;
                string l = t.Value;
                matchValue = (string.IsNullOrWhiteSpace(l) ? null : FSharpOption<string>.Some(l));
            }
            else
            {
                matchValue = null;
            }
            if (matchValue != null)
            {
                FSharpOption<string> v = matchValue;
                string raw = v.Value;
                string t = raw.Trim();
                return FSharpOption<string>.Some((((t.Length <= 128)) ? t : t.Substring(0, 128)));
            }
            return null;
        }

        /// <summary>
        /// Reads the WorkDecl from matchValue.Value, so the caller passes Some. Properties are
        /// appended to ch in a fixed order: dimensions first, then, in lean mode only, capability
        /// and candidate pool.
        /// </summary>
        internal static void AddWorkProperties(bool leanMode, global::Melronor.Ir.IrWork iw, List<AasElementNode> ch, FSharpOption<global::Melronor.Core.WorkDecl> matchValue, Unit unitVar)
        {
            FSharpOption<global::Melronor.Core.WorkDecl> tup = matchValue;
            global::Melronor.Core.WorkDecl wd = tup.Value;
            var dimensions = wd.Dimensions;
            // A work with no dimensions gets no WorkDimensions property.
            if (!(dimensions.TailOrNull == null))
            {
                // Dimensions are recorded only when the work's source name contains no '['.
                if (iw.SourceName.IndexOf('[') < 0)
                {
                    // Each dimension is rendered by DimensionDeclFormatter and joined with a bare
                    // comma, giving a form like "a,b" with no spaces.
                    string value = string.Join(",", ListModule.Map<global::Melronor.Core.DimensionDecl, string>(DimensionDeclFormatter.Instance, wd.Dimensions));
                    ch.Add(propStr("WorkDimensions", (FSharpOption<string>)null, value));
                }
            }
            if (leanMode)
            {
                FSharpOption<string> defRequiredCapabilityOption = wd.RequiredCapability;
                if (defRequiredCapabilityOption != null)
                {
                    FSharpOption<string> t = defRequiredCapabilityOption;
                    string rawCap = t.Value;
                    // A capability that is blank or whitespace is skipped. A non-blank value is
                    // written as stored, without trimming.
                    if (!string.IsNullOrWhiteSpace(rawCap))
                    {
                        t = defRequiredCapabilityOption;
                        string value = t.Value;
                        ch.Add(propStr("RequiredCapability", (FSharpOption<string>)null, value));
                    }
                }
                var candidatePool = wd.CandidatePool;
                // CandidatePool entries are joined with a bare comma, and an empty pool adds no
                // property.
                if (!(candidatePool.TailOrNull == null))
                {
                    ch.Add(propStr("CandidatePool", (FSharpOption<string>)null, string.Join(",", wd.CandidatePool)));
                }
            }
        }
    }
}
