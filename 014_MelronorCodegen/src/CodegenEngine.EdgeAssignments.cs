/*
 * Builds structured-text lines that load an edge's per-slot registers from the work registers of
 * that edge's source works. TryEmitEdge is the entry point: it hands the edge to
 * EmitEdgeAssignments only when a token plan exists and HasCyclicFeedback agrees, and every line
 * goes into the caller's StringBuilder. For each field entry of the plan, the first sorted source
 * is copied without a condition. With two or more sources, IF blocks keyed on E_<edge>_REP_IDX,
 * own flags and write masks follow, so at run time a later matching block overrides an earlier
 * one. The plan's OwnMeasFlag decides whether own and meas registers travel with the token.
 */
namespace Melronor.Codegen;
public static partial class CodegenEngine
{
    /// <summary>
    /// Appends assignments for one edge, one pass per plan field entry, and returns nothing. The
    /// sources come from GetSortedSources, so each source's position in that list is the number
    /// compared against E_&lt;edge&gt;_REP_IDX. With one source, only the plain copies are written.
    /// </summary>
    internal static void EmitEdgeAssignments(System.Text.StringBuilder sb, Melronor.Ir.IrEdgeGroup ed, CodegenEngine.StTokenPlan plan, Microsoft.FSharp.Core.Unit unitVar)
    {
        var edgeIdx = ed.EdgeIndex;
        // The list must not be empty, because Head on an empty F# list throws. Its order fixes
        // which source is the default (index 0) and which REP_IDX value picks each other source.
        var items = GetSortedSources(ed);
        // The first sorted source gives the default values that every later conditional line may
        // replace.
        var targetId = safeStId(items.Head.Ref);
        var statePairs = plan.FieldEntries;
        // An F# list node with a null tail is the empty terminator, so this loop visits each field
        // entry exactly once.
        while (statePairs.TailOrNull != null)
        {
            var matchValue = statePairs.HeadOrDefault;
            // Only the first tuple element, the slot id, is used. Each register name below is
            // built from the edge index or the source id together with this slot.
            var stateSlotId = matchValue.Item1;
            var edgeToken = stEdgeTokenRegister(edgeIdx, stateSlotId);
            // Emits a line such as "<edge token> := <first source token>;". This line comes before
            // any conditional block, so the edge token has a value even when no IF below matches.
            sb.AppendLine(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string>>("%s := %s;")).Invoke(edgeToken).Invoke(stWorkTokenRegister(targetId, stateSlotId)));
            // The own/meas branch copies three registers per source and adds an ownership claim
            // pass. The else branch copies only the token.
            if (plan.OwnMeasFlag)
            {
                var edgeOwn = stEdgeOwnRegister(edgeIdx, stateSlotId);
                var edgeMeas = stEdgeMeasRegister(edgeIdx, stateSlotId);
                sb.AppendLine(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string>>("%s := %s;")).Invoke(edgeOwn).Invoke(stWorkOwnRegister(targetId, stateSlotId)));
                sb.AppendLine(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string>>("%s := %s;")).Invoke(edgeMeas).Invoke(stWorkMeasRegister(targetId, stateSlotId)));
                // With a single source there is nothing to choose between, so none of the REP_IDX
                // or mask blocks are written.
                if (items.Length >= 2)
                {
                    // Indexed pairs each source with its 0-based position. Position 0 is skipped
                    // below because the unconditional copies already cover it.
                    var items_nz = Microsoft.FSharp.Collections.ListModule.Indexed(items);
                    while (items_nz.TailOrNull != null)
                    {
                        var matchValue_1 = items_nz.HeadOrDefault;
                        var matchValue_2 = matchValue_1.Item2;
                        var repIdx = matchValue_1.Item1;
                        // For sources A, B and C on edge 3, this writes "IF E_3_REP_IDX = 1 THEN
                        // …" for B and "= 2" for C, each copying that source's token, own and
                        // meas.
                        if (repIdx > 0)
                        {
                            var entryId = safeStId(matchValue_2.Ref);
                            sb.AppendLine(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<int, int, string, string, string, string, string, System.Tuple<string>>>("IF E_%d_REP_IDX = %d THEN %s := %s; %s := %s; %s := %s; END_IF;")).Invoke(edgeIdx).Invoke(repIdx).Invoke(edgeToken).Invoke(stWorkTokenRegister(entryId, stateSlotId)).Invoke(edgeOwn).Invoke(stWorkOwnRegister(entryId, stateSlotId)).Invoke(edgeMeas).Invoke(stWorkMeasRegister(entryId, stateSlotId)));
                        }
                        items_nz = items_nz.TailOrNull;
                    }
                    // This pass runs for every source, including index 0. The first source whose
                    // own register is TRUE while the edge's own is still FALSE supplies the token
                    // and meas, and the edge's own is then set TRUE. That blocks later sources in
                    // this pass from claiming the edge.
                    items_nz = Microsoft.FSharp.Collections.ListModule.Indexed(items);
                    while (items_nz.TailOrNull != null)
                    {
                        var matchValue_1 = items_nz.HeadOrDefault;
                        var matchValue_2 = matchValue_1.Item2;
                        var entryId = safeStId(matchValue_2.Ref);
                        sb.AppendLine(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string, string, string, string, string, string>>("IF (NOT %s) AND %s THEN %s := %s; %s := TRUE; %s := %s; END_IF;")).Invoke(edgeOwn).Invoke(stWorkOwnRegister(entryId, stateSlotId)).Invoke(edgeToken).Invoke(stWorkTokenRegister(entryId, stateSlotId)).Invoke(edgeOwn).Invoke(edgeMeas).Invoke(stWorkMeasRegister(entryId, stateSlotId)));
                        items_nz = items_nz.TailOrNull;
                    }
                    // This pass covers sources that are not the selected one but have their write
                    // mask set. Such a source overwrites the token and forces own and meas to
                    // TRUE, replacing whatever the earlier passes chose.
                    items_nz = Microsoft.FSharp.Collections.ListModule.Indexed(items);
                    while (items_nz.TailOrNull != null)
                    {
                        var matchValue_1 = items_nz.HeadOrDefault;
                        var matchValue_2 = matchValue_1.Item2;
                        var repIdx = matchValue_1.Item1;
                        var entryId = safeStId(matchValue_2.Ref);
                        // The meas register is set to the literal TRUE here rather than copied
                        // from the source.
                        sb.AppendLine(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<int, int, string, string, string, string, string>>("IF (E_%d_REP_IDX <> %d) AND %s THEN %s := %s; %s := TRUE; %s := TRUE; END_IF;")).Invoke(edgeIdx).Invoke(repIdx).Invoke(stWorkWriteMaskRegister(entryId, stateSlotId)).Invoke(edgeToken).Invoke(stWorkTokenRegister(entryId, stateSlotId)).Invoke(edgeOwn).Invoke(edgeMeas));
                        items_nz = items_nz.TailOrNull;
                    }
                    // This is the last pass, so a write by the REP_IDX-selected source comes after
                    // every other source's masked write in the emitted code. At run time it
                    // therefore decides the final token when its mask is set.
                    items_nz = Microsoft.FSharp.Collections.ListModule.Indexed(items);
                    while (items_nz.TailOrNull != null)
                    {
                        var matchValue_1 = items_nz.HeadOrDefault;
                        var matchValue_2 = matchValue_1.Item2;
                        var repIdx = matchValue_1.Item1;
                        var entryId = safeStId(matchValue_2.Ref);
                        // Same shape as the previous pass with the condition flipped to "=". For
                        // any one source, at most one of these two lines can fire.
                        sb.AppendLine(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<int, int, string, string, string, string, string>>("IF (E_%d_REP_IDX = %d) AND %s THEN %s := %s; %s := TRUE; %s := TRUE; END_IF;")).Invoke(edgeIdx).Invoke(repIdx).Invoke(stWorkWriteMaskRegister(entryId, stateSlotId)).Invoke(edgeToken).Invoke(stWorkTokenRegister(entryId, stateSlotId)).Invoke(edgeOwn).Invoke(edgeMeas));
                        items_nz = items_nz.TailOrNull;
                    }
                }
            }
            else
            {
                // Token-only variant: the same REP_IDX selection and the masked write passes, but
                // no own/meas registers and no ownership-claim pass.
                if (items.Length >= 2)
                {
                    var items_nz_1 = Microsoft.FSharp.Collections.ListModule.Indexed(items);
                    while (items_nz_1.TailOrNull != null)
                    {
                        var matchValue_1 = items_nz_1.HeadOrDefault;
                        var matchValue_2 = matchValue_1.Item2;
                        var repIdx = matchValue_1.Item1;
                        // As in the own/meas branch, index 0 is left to the unconditional copy.
                        // Only positions 1 and up get a REP_IDX selector line.
                        if (repIdx > 0)
                        {
                            var entryId = safeStId(matchValue_2.Ref);
                            sb.AppendLine(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<int, int, string, string>>("IF E_%d_REP_IDX = %d THEN %s := %s; END_IF;")).Invoke(edgeIdx).Invoke(repIdx).Invoke(edgeToken).Invoke(stWorkTokenRegister(entryId, stateSlotId)));
                        }
                        items_nz_1 = items_nz_1.TailOrNull;
                    }
                    // Masked writes from non-selected sources come first, so a masked write from
                    // the selected source, emitted in the next loop, comes after them.
                    var items_nz_2 = Microsoft.FSharp.Collections.ListModule.Indexed(items);
                    while (items_nz_2.TailOrNull != null)
                    {
                        var matchValue_1 = items_nz_2.HeadOrDefault;
                        var matchValue_2 = matchValue_1.Item2;
                        var repIdx = matchValue_1.Item1;
                        var entryId = safeStId(matchValue_2.Ref);
                        sb.AppendLine(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<int, int, string, string, string>>("IF (E_%d_REP_IDX <> %d) AND %s THEN %s := %s; END_IF;")).Invoke(edgeIdx).Invoke(repIdx).Invoke(stWorkWriteMaskRegister(entryId, stateSlotId)).Invoke(edgeToken).Invoke(stWorkTokenRegister(entryId, stateSlotId)));
                        items_nz_2 = items_nz_2.TailOrNull;
                    }
                    // Reuses items_nz_2 with a fresh Indexed list, because the previous loop left
                    // it at the empty terminator.
                    items_nz_2 = Microsoft.FSharp.Collections.ListModule.Indexed(items);
                    while (items_nz_2.TailOrNull != null)
                    {
                        var matchValue_1 = items_nz_2.HeadOrDefault;
                        var matchValue_2 = matchValue_1.Item2;
                        var repIdx = matchValue_1.Item1;
                        var entryId = safeStId(matchValue_2.Ref);
                        // For a two-source edge 3 with REP_IDX = 0, the first source's masked line
                        // fires in this loop and the second source's fires in the previous one.
                        // The first source's write is emitted later, so it leaves the final token.
                        sb.AppendLine(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<int, int, string, string, string>>("IF (E_%d_REP_IDX = %d) AND %s THEN %s := %s; END_IF;")).Invoke(edgeIdx).Invoke(repIdx).Invoke(stWorkWriteMaskRegister(entryId, stateSlotId)).Invoke(edgeToken).Invoke(stWorkTokenRegister(entryId, stateSlotId)));
                        items_nz_2 = items_nz_2.TailOrNull;
                    }
                }
            }
            // Moves to the next field entry. Lines for each slot are emitted as one contiguous
            // group before the next slot starts.
            statePairs = statePairs.TailOrNull;
        }
    }
    /// <summary>
    /// Guarded entry point: it writes nothing unless both checks pass, and in that case it adds
    /// lines to sb in place.
    /// </summary>
    internal static void TryEmitEdge(Microsoft.FSharp.Core.FSharpOption<CodegenEngine.StTokenPlan> tokenPlan, System.Text.StringBuilder sb, Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> worksById, Melronor.Ir.IrEdgeGroup ed)
    {
        // An F# option of None is represented as null, so only a Some plan gets past this check.
        if (tokenPlan != null)
        {
            var tokenPlan_1 = tokenPlan;
            // HasCyclicFeedback is given the whole option, the work map and the edge. Only a true
            // result lets assignments for this edge be emitted.
            if (HasCyclicFeedback(tokenPlan, worksById, ed))
            {
                var plan = tokenPlan_1.Value;
                // The trailing null fills EmitEdgeAssignments' Unit parameter, since F# represents
                // unit as null.
                EmitEdgeAssignments(sb, ed, plan, null);
            }
        }
    }
}
