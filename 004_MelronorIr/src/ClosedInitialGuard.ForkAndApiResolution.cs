/*
 * Enforces two token-field rules and resolves api references and product numbers for works.
 * trackForkWrites records each work's field writes per fork branch and round, then throws once a
 * join fires with branches that wrote different values. It keeps its bookkeeping only in the map
 * it takes and returns, so pending branch writes carry over between calls only if that map is
 * passed back in. matchApiWorkIn turns a dotted reference into reversed segments that
 * matchesApiSegments tests against each work. requireSingleProductTokenStore inspects admission
 * counts and hands mixed or repeated tokenless rounds to rejectSharedTokenFields, which throws
 * when a guard-read token field is also assigned.
 */
using System;
using System.Collections.Generic;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

public static partial class ClosedInitialGuard
{
    /// <summary>
    /// X-09 / SPEC-01 §5.2: a token field must not take distinct values written on
    /// distinct branches of the same fork in one evaluation round.
    /// </summary>
    public static FSharpMap<Tuple<int, string, int, int>, ForkBranchWrite> trackForkWrites(
        ControlProjectIr ir,
        FSharpMap<Tuple<int, string, int, int>, ForkBranchWrite> state,
        FSharpList<Tuple<int, int>> fired,
        FSharpList<Tuple<IrWork, int, FSharpList<Tuple<string, ScalarValue>>>> writes)
    {
        // A guard on one branch of a fork that reads a field another branch writes is refused: each
        // branch holds its own copy of the fields until the join (TOKEN_FORK_BRANCH_READ_UNSUPPORTED).
        Tuple<FSharpOption<Tuple<string, IrWork, IrWork, string>>, FSharpList<ForkWriteTrack>> profile = forkWriteProfile(environment(ir));
        // forkWriteProfile's first item, when set, names a field that one fork branch reads and
        // another writes. This check runs on every call before any state is touched, so such a
        // project fails even when no writes are passed.
        if (profile.Item1 != null)
        {
            Tuple<string, IrWork, IrWork, string> read = profile.Item1.Value;
            throw tokenProfileError("TOKEN_FORK_BRANCH_READ_UNSUPPORTED", "token." + read.Item1,
                $"Work {read.Item3.QualifiedId} reads token.{read.Item1}, which Work {read.Item2.QualifiedId} writes on another branch of the fork from {read.Item4}; the branches of a fork do not see each other's writes before their join.");
        }

        FSharpList<ForkWriteTrack> tracks = profile.Item2;
        // With no tracked fork fields there is nothing to record or check, so the incoming state
        // is returned unchanged.
        if (tracks.IsEmpty)
        {
            return state;
        }

        FSharpSet<Tuple<int, int>> firedSet = new FSharpSet<Tuple<int, int>>(fired);

        // State keys are (fork edge index, field, round, branch). A fork edge firing in a round
        // starts that fork round afresh, so its earlier entries are dropped. For example, fired
        // containing (4, 2) removes (4, "qty", 2, 0) and (4, "qty", 2, 1) but keeps (4, "qty", 3,
        // 0).
        FSharpMap<Tuple<int, string, int, int>, ForkBranchWrite> state2 =
            MapModule.Filter(
                FuncConvert.FromFunc<Tuple<int, string, int, int>, ForkBranchWrite, bool>(
                    (key, _) => !firedSet.Contains(Tuple.Create(key.Item1, key.Item3))),
                state);

        foreach (Tuple<IrWork, int, FSharpList<Tuple<string, ScalarValue>>> write in writes)
        {
            IrWork work = write.Item1;
            int round = write.Item2;
            foreach (Tuple<string, ScalarValue> field in write.Item3)
            {
                string name = field.Item1;
                ScalarValue value = field.Item2;
                // A write is recorded once for each track on the same field name whose BranchOf
                // lists the work's Id. Works outside every branch of that fork are skipped.
                foreach (ForkWriteTrack track in tracks)
                {
                    if (!string.Equals(track.Field, name))
                    {
                        continue;
                    }

                    FSharpOption<int> branch = MapModule.TryFind<string, int>(work.Id, track.BranchOf);
                    if (branch == null)
                    {
                        continue;
                    }

                    // The branch is part of the key, so a second write by the same branch in the
                    // same round replaces the first. Only writes on different branches can
                    // conflict.
                    Tuple<int, string, int, int> key = Tuple.Create(track.ForkEdgeIndex, name, round, branch.Value);
                    state2 = state2.Add(key, new ForkBranchWrite(value, work.QualifiedId));
                }
            }
        }

        foreach (ForkWriteTrack track in tracks)
        {
            foreach (Tuple<int, int> firing in fired)
            {
                int node = firing.Item1;
                int round = firing.Item2;
                // Only firings of one of this track's join edges settle the pending writes for
                // that round.
                if (!ListModule.Contains(node, track.JoinEdgeIndices))
                {
                    continue;
                }

                FSharpList<ForkBranchWrite> matching =
                    ListModule.Choose(
                        FuncConvert.FromFunc<Tuple<Tuple<int, string, int, int>, ForkBranchWrite>, FSharpOption<ForkBranchWrite>>(
                            entry => entry.Item1.Item1 == track.ForkEdgeIndex
                                     && string.Equals(entry.Item1.Item2, track.Field)
                                     && entry.Item1.Item3 == round
                                ? FSharpOption<ForkBranchWrite>.Some(entry.Item2)
                                : null),
                        MapModule.ToList(state2));

                // The first matching entry is the reference value, and any other entry whose value
                // differs by Equals is a conflict. Branches writing 5 and 5 pass, while 5 and 7
                // throw. Map order decides which works are reported as x and other.
                if (!matching.IsEmpty)
                {
                    ForkBranchWrite x = matching.Head;
                    FSharpOption<ForkBranchWrite> conflict =
                        ListModule.TryFind(
                            FuncConvert.FromFunc<ForkBranchWrite, bool>(candidate => !Equals(candidate.Value, x.Value)),
                            matching.Tail);

                    if (conflict != null)
                    {
                        ForkBranchWrite other = conflict.Value;

                        const string code = "DS2-R501_WRITE_MASK_CONFLICT";

                        string result =
                            $"{code}: [token.{track.Field}] Works {x.WorkId} and {other.WorkId}, in different branches of the fork from {track.ForkSource}, wrote token.{track.Field} with different values in one fork round ({scalarJson(x.Value)} and {scalarJson(other.Value)}), and the branches reached their join. SPEC-01 §5.2 (X-09) blocks that join with WriteMaskConflict. Let one branch write the field (for example with complementary skip when), write the same value, or write separate fields and combine them after the join.";
                        throw new TokenWriteMaskConflictException(result, track.Field, track.ForkSource, x.WorkId,
                            scalarJson(x.Value), other.WorkId, scalarJson(other.Value));
                    }
                }

                // Once the join fires, this fork's entries for the field and round are removed
                // whether or not a check ran. A later firing of a join in the same round therefore
                // finds nothing left to compare.
                state2 =
                    MapModule.Filter(
                        FuncConvert.FromFunc<Tuple<int, string, int, int>, ForkBranchWrite, bool>(
                            (key, _) => !(key.Item1 == track.ForkEdgeIndex
                                          && string.Equals(key.Item2, track.Field)
                                          && key.Item3 == round)),
                        state2);
            }
        }

        return state2;
    }

    /// <summary>
    /// Segments arrive reversed, with the work name first. With one segment the work must match by
    /// Id or SourceName and sit in flow "root", or in the default flow when one is given. Two
    /// segments also require the named flow, and three also require the system; segments after the
    /// third are not examined. For example, [Press, Main, Line1] matches work Press in flow Main of
    /// system Line1.
    /// </summary>
    internal static bool matchesApiSegments(FSharpOption<string> defaultFlowOpt, FSharpList<string> segments, IrWork work)
    {
        // An empty segment list matches no work.
        if (segments.IsEmpty)
        {
            return false;
        }

        string workName = segments.Head;
        FSharpList<string> rest = segments.Tail;

        if (rest.IsEmpty)
        {
            if (string.Equals(work.Id, workName) || string.Equals(work.SourceName, workName))
            {
                if (string.Equals(work.FlowName, "root"))
                {
                    return true;
                }

                if (defaultFlowOpt != null)
                {
                    string flow = defaultFlowOpt.Value;

                    return string.Equals(work.FlowName, flow);
                }

                return false;
            }

            return false;
        }

        string flowName = rest.Head;

        if (rest.Tail.IsEmpty)
        {
            if (string.Equals(work.Id, workName) || string.Equals(work.SourceName, workName))
            {
                return string.Equals(work.FlowName, flowName);
            }

            return false;
        }

        string systemName = rest.Tail.Head;

        if ((string.Equals(work.Id, workName) || string.Equals(work.SourceName, workName)) && string.Equals(work.FlowName, flowName))
        {
            return string.Equals(work.SystemName, systemName);
        }

        return false;
    }

    internal static FSharpList<IrWork> matchApiWorkIn(ControlProjectIr ir, FSharpOption<string> sysOpt, FSharpOption<string> defaultFlowOpt, string reference)
    {
        // Each piece is trimmed and the list reversed, so "Line1 . Main . Press" becomes [Press,
        // Main, Line1], the order matchesApiSegments reads.
        string[] array = reference.Split('.', StringSplitOptions.None);

        string[] array2 = new string[array.Length];

        for (int i = 0; i < array2.Length; i++)
        {
            array2[i] = array[i].Trim();
        }

        FSharpList<string> segments = ListModule.Reverse<string>(ArrayModule.ToList<string>(array2));

        // When sysOpt is given, the work's system must equal it whatever the segment count.
        // Several works can match, and the result keeps ir.Works order.
        return ListModule.Filter(
            FuncConvert.FromFunc<IrWork, bool>(
                work => (sysOpt == null || string.Equals(work.SystemName, sysOpt.Value))
                        && matchesApiSegments(defaultFlowOpt, segments, work)),
            ir.Works);
    }

    internal static FSharpList<Tuple<ApiDecl, string, FSharpList<IrWork>, FSharpList<IrWork>>> resolveApiCommandAndObserveWorks(ControlProjectIr ir)
    {
        // Drops the leading scope option from each scoped resolution and keeps the api, its string
        // and both work lists in the same order.
        return
            ListModule.Map(
                FuncConvert.FromFunc<Tuple<FSharpOption<string>, ApiDecl, string, FSharpList<IrWork>, FSharpList<IrWork>>, Tuple<ApiDecl, string, FSharpList<IrWork>, FSharpList<IrWork>>>(
                    scoped => Tuple.Create(scoped.Item2, scoped.Item3, scoped.Item4, scoped.Item5)),
                resolveScopedApiCommandAndObserveWorks(ir));
    }

    /// <summary>Product index by name, for the declared `product` schemas.</summary>
    public static FSharpMap<string, int> productSpecIndexByName(ControlProjectIr ir)
    {
        // The index is the schema's one-based position in Products, the numbering the runtime's
        // per-spec initial maps use (0 means no spec). MapModule.OfList keeps the last entry for a
        // repeated name, so duplicate names map to their last position.
        return MapModule.OfList(ListModule.MapIndexed(ProductOrdinal.Instance, ir.Products));
    }

    /// <summary>Product index of each command-capable work that declares one.</summary>
    public static FSharpMap<string, int> productSpecOfCommandWork(ControlProjectIr ir)
    {
        // Works whose product name matches no declared product schema are left out of the result
        // rather than given index 0.
        FSharpMap<string, int> indexByName = productSpecIndexByName(ir);

        return
            MapModule.OfList(
                ListModule.Choose(
                    FuncConvert.FromFunc<Tuple<string, string>, FSharpOption<Tuple<string, int>>>(pair =>
                    {
                        FSharpOption<int> index = MapModule.TryFind<string, int>(pair.Item2, indexByName);
                        return index == null ? null : FSharpOption<Tuple<string, int>>.Some(Tuple.Create(pair.Item1, index.Value));
                    }),
                    MapModule.ToList(productKindOfCommandWork(ir))));
    }

    internal static bool inEdgeGroup(ControlProjectIr ir, string wid)
    {
        // True when wid equals the Ref of any source or target endpoint in any edge group of
        // ir.Edges. The comparison is ordinal and exact.
        return
            ListModule.Exists(
                FuncConvert.FromFunc<IrEdgeGroup, bool>(group => ListModule.Exists(FuncConvert.FromFunc<EndpointItem, bool>(item => string.Equals(item.Ref, wid)), ListModule.Append(group.Sources, group.Targets))),
                ir.Edges);
    }

    /// <summary>
    /// Breadth-first search from wid along forwardAdj, returning true when targetId is reachable;
    /// wid equal to targetId counts as reached. The seen set stops cycles from looping, and an id
    /// without an adjacency entry has no successors. With a→b and b→a, reaches(a, c) visits a and
    /// b, then returns false.
    /// </summary>
    internal static bool reaches(FSharpMap<string, FSharpList<string>> forwardAdj, string wid, string targetId)
    {
        HashSet<string> seen = new HashSet<string>(StringComparer.Ordinal);

        Queue<string> queue = new Queue<string>();
        queue.Enqueue(wid);
        seen.Add(wid);

        bool found = false;
        // The loop ends as soon as the target is dequeued or the queue is empty.
        while (queue.Count > 0 && !found)
        {
            string cur = queue.Dequeue();

            if (string.Equals(cur, targetId))
            {
                found = true;
                continue;
            }

            FSharpOption<FSharpList<string>> next = MapModule.TryFind<string, FSharpList<string>>(cur, forwardAdj);

            foreach (string successor in next == null ? FSharpList<string>.Empty : next.Value)
            {
                if (seen.Add(successor))
                {
                    queue.Enqueue(successor);
                }
            }
        }

        return found;
    }

    internal static void rejectSharedTokenFields(ControlProjectIr ir, FSharpList<string> example, int exampleScans, int tokenlessCount, FSharpList<Tuple<string, int>> boundAdmitted)
    {
        // Precondition: when tokenlessCount is at most 1, boundAdmitted must be non-empty, because
        // its Head names the product in the error. requireSingleProductTokenStore only calls this
        // under that condition.
        FSharpList<string> source =
            ListModule.Collect(
                FuncConvert.FromFunc<IrWork, FSharpList<string>>(work => assignedFields(work)),
                ir.Works);

        // A field counts as producible when any work assigns it. Only materialized token fields in
        // that set are reported.
        FSharpSet<string> producible = new FSharpSet<string>(source);

        source =
            ListModule.Filter(
                FuncConvert.FromFunc<string, bool>(name => producible.Contains(name)),
                ListModule.Map(
                    FuncConvert.FromFunc<Tuple<string, ScalarKind, ScalarValue>, string>(field => field.Item1),
                    materializedTokenFields(
                        environment(ir))));

        // If no materialized token field is also assigned, the method returns without error.
        if (!source.IsEmpty)
        {
            FSharpList<string> badtok = ListModule.Map(FuncConvert.FromFunc<string, string>(name => "token." + name), source);

            string details = StringModule.Concat(", ", badtok);

            string verifyHint;

            // Example references are deduplicated and quoted into a one-round externalStimulus
            // hint for round "0", using exampleScans as the scan count.
            if (!example.IsEmpty)
            {
                FSharpList<string> exampleRefs =
                    ListModule.Map(FuncConvert.FromFunc<string, string>(r => "\"" + r + "\""), ListModule.Distinct<string>(example));

                string commaStr = StringModule.Concat(", ", exampleRefs);

                verifyHint =
                    $" Bind the api to a declared `product`, or verify one round instead, e.g. melronor.verify.run with externalStimulus {{\"0\": [{commaStr}]}} and scans {exampleScans}, and report that later rounds were not run.";
            }
            else
            {
                verifyHint =
                    " Bind the api to a declared `product` (`api X { command ...; observe ...; product P; }`) or verify one round at a time.";
            }

            const string code = "TOKEN_FIELD_STORE_SINGLE_PRODUCT";

            // Repeated tokenless rounds get the message about inherited field writes. Otherwise
            // the rounds mix tokenless and product-bound admissions, and the message names the
            // first bound product.
            if (tokenlessCount > 1)
            {
                throw tokenProfileError(code, details,
                    $"The run admitted or planned {tokenlessCount} tokenless rounds (api without `product` binding), and a guard reads {details}, which a TokenAssign writes. Without a `product` binding on the api, later rounds do not admit a fresh product instance and would inherit earlier field writes (SPEC-01 §5.1).{verifyHint}");
            }

            string hdName = boundAdmitted.Head.Item1;

            throw tokenProfileError(code, details,
                $"The run admitted both tokenless rounds and products of '{hdName}' while a guard reads {details}, which a TokenAssign writes.{verifyHint}");
        }
    }

    /// <summary>X-07/WI-06: product token fields must share one product store.</summary>
    public static void requireSingleProductTokenStore(ControlProjectIr ir, FSharpList<Tuple<string, int>> admissions, FSharpList<string> example, int exampleScans)
    {
        // Admissions with a count of zero or less are dropped. DistinctBy then keeps the first
        // entry per name, so a later entry with the same name is ignored rather than summed.
        FSharpList<Tuple<string, int>> admitted =
            ListModule.DistinctBy(
                FuncConvert.FromFunc<Tuple<string, int>, string>(admission => admission.Item1),
                ListModule.Filter(
                    FuncConvert.FromFunc<Tuple<string, int>, bool>(admission => admission.Item2 > 0),
                    admissions));

        // A null or empty name marks tokenless admissions; its count becomes tokenlessCount, or 0
        // when there is none.
        FSharpOption<int> tokenless =
            ListModule.TryPick(
                FuncConvert.FromFunc<Tuple<string, int>, FSharpOption<int>>(
                    admission => string.IsNullOrEmpty(admission.Item1) ? FSharpOption<int>.Some(admission.Item2) : null),
                admitted);

        int tokenlessCount = tokenless != null ? tokenless.Value : 0;

        FSharpList<Tuple<string, int>> boundAdmitted =
            ListModule.Filter(
                FuncConvert.FromFunc<Tuple<string, int>, bool>(admission => !string.IsNullOrEmpty(admission.Item1)),
                admitted);

        // The check runs only when some work assigns token fields and rounds would share one
        // store: more than one tokenless round, or a tokenless round alongside a named product.
        // [("",2)] and [("",1),("P",3)] are checked; [("",1)] and [("P",2),("Q",1)] are not.
        if ((tokenlessCount > 1 || (tokenlessCount >= 1 && !boundAdmitted.IsEmpty))
            && ListModule.Exists(
                FuncConvert.FromFunc<IrWork, bool>(work => !assignedFields(work).IsEmpty),
                ir.Works))
        {
            rejectSharedTokenFields(ir, example, exampleScans, tokenlessCount, boundAdmitted);
        }
    }
}
