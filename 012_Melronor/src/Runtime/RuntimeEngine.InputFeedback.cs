/*
 * Works out, for each scan snapshot, the value each input symbol of a call should take.
 * InputSpecFeedbackMapper turns one input spec into a deferred sequence of FeedbackRow tuples:
 * symbol, observed work id, pulse flag, and two candidate values. It picks the symbol from the
 * plant channel map or from a fallback counter that all inputs of a call share.
 * SnapshotFeedbackProjector maps a snapshot index to one (symbol, value) pair per pre-grouped row
 * list. For each group, FeedbackValueSelector tries PlantFinishedPredicate first, then
 * SnapshotPlantPredicate, then the group's first row. The other closures key works and variable
 * specs by id or name, match endpoint refs, test whether a work depends on an unmeasured input,
 * and clear the initial-finished flag on selected passive works.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using FeedbackRow = System.Tuple<string, string, bool, Melronor.Ir.ScalarValue, Melronor.Ir.ScalarValue>;

namespace Melronor.Runtime;

public static partial class RuntimeEngine
{
    internal sealed partial class InputFeedbackSequence : FSharpFunc<Unit, IEnumerable<FeedbackRow>>
    {
        public PlcProgram.CanonicalStVerificationProgram canonProg;
        public FSharpSet<string> inputVarNames;
        public ControlProjectIr targetIr;
        public IrCallSpec origCb;
        public string origObsWid;
        public FSharpOption<string> effContact;
        public bool isPulseFeedback;
        public AstInputSpec inp;
        public FSharpOption<string> inSymOpt;
        /// <summary>
        /// Fallback symbol, used only when inSymOpt is None; it is computed before this closure is
        /// built, so it reflects the shared counter at mapping time, not at enumeration time.
        /// </summary>
        public string fbSym;

        internal InputFeedbackSequence(
            PlcProgram.CanonicalStVerificationProgram canonProg,
            FSharpSet<string> inputVarNames,
            ControlProjectIr targetIr,
            IrCallSpec origCb,
            string origObsWid,
            FSharpOption<string> effContact,
            bool isPulseFeedback,
            AstInputSpec inp,
            FSharpOption<string> inSymOpt,
            string fbSym)
        {
            this.canonProg = canonProg;
            this.inputVarNames = inputVarNames;
            this.targetIr = targetIr;
            this.origCb = origCb;
            this.origObsWid = origObsWid;
            this.effContact = effContact;
            this.isPulseFeedback = isPulseFeedback;
            this.inp = inp;
            this.inSymOpt = inSymOpt;
            this.fbSym = fbSym;
        }

        /// <summary>
        /// Runs only when the delayed sequence is enumerated, and yields zero or one FeedbackRow.
        /// </summary>
        public override IEnumerable<FeedbackRow> Invoke(Unit unitVar)
        {
            // The plant channel symbol wins over the fallback; e.g. inSymOpt Some "X" gives "X"
            // even when fbSym is "IO_CIN_c_0_0".
            string sym = Operators.DefaultArg(inSymOpt, fbSym);
            // Symbols that are not declared input variables produce no row at all, so they never
            // reach grouping or value selection.
            if (!SetModule.Contains(sym, inputVarNames))
                return SeqModule.Empty<FeedbackRow>();

            // A Some result pins the sensor to a fixed raw state; None means the contact-driven
            // values below apply.
            FSharpOption<bool> rawOverride = ClosedInitialGuard.evaluateCallRawSensorSnapshotOverride(targetIr, origCb);
            if (rawOverride != null)
            {
                // The contact is deliberately passed as None here: with a pinned raw state, only
                // the two base values matter and the effective contact must not influence them.
                var values = makeCanonicalCallFeedbackValues(
                    canonProg.Bundle.IoPlan.StringTable.LiteralToId, inp.DataType, inp.Condition, FSharpOption<string>.None);
                // True selects Item1 and false selects Item2; the same value fills both value
                // slots, so the row yields that value whichever branch FeedbackValueSelector
                // takes.
                ScalarValue pinned = rawOverride.Value ? values.Item1 : values.Item2;
                return SeqModule.Singleton(new FeedbackRow(sym, origObsWid, isPulseFeedback, pinned, pinned));
            }

            // Without an override, the effective contact shapes the two values, and they go into
            // the row's two value slots in order.
            var feedback = makeCanonicalCallFeedbackValues(
                canonProg.Bundle.IoPlan.StringTable.LiteralToId, inp.DataType, inp.Condition, effContact);
            return SeqModule.Singleton(new FeedbackRow(sym, origObsWid, isPulseFeedback, feedback.Item1, feedback.Item2));
        }
    }

    /// <summary>
    /// Maps one input spec of a call binding to its feedback rows; instances are reused across all
    /// inputs of that call so they can share callSyms and fallbackIdx.
    /// </summary>
    [Serializable]
    internal sealed class InputSpecFeedbackMapper : FSharpFunc<AstInputSpec, IEnumerable<FeedbackRow>>
    {
        public PlcProgram.CanonicalStVerificationProgram canonProg;
        public FSharpSet<string> inputVarNames;
        public FSharpMap<string, string> ioInputChannelByPlant;
        public ControlProjectIr targetIr;
        public string csid;
        public IrCallSpec cb;
        public IrCallSpec origCb;
        public string origObsWid;
        public FSharpOption<string> effContact;
        public bool isPulseFeedback;
        public FSharpList<string> callSyms;
        /// <summary>
        /// Mutable counter shared by reference; each input without a plant channel consumes one
        /// index, so the mapping order of inputs decides which fallback symbol each gets.
        /// </summary>
        public FSharpRef<int> fallbackIdx;

        internal InputSpecFeedbackMapper(
            PlcProgram.CanonicalStVerificationProgram canonProg,
            FSharpSet<string> inputVarNames,
            FSharpMap<string, string> ioInputChannelByPlant,
            ControlProjectIr targetIr,
            string csid,
            IrCallSpec cb,
            IrCallSpec origCb,
            string origObsWid,
            FSharpOption<string> effContact,
            bool isPulseFeedback,
            FSharpList<string> callSyms,
            FSharpRef<int> fallbackIdx)
        {
            this.canonProg = canonProg;
            this.inputVarNames = inputVarNames;
            this.ioInputChannelByPlant = ioInputChannelByPlant;
            this.targetIr = targetIr;
            this.csid = csid;
            this.cb = cb;
            this.origCb = origCb;
            this.origObsWid = origObsWid;
            this.effContact = effContact;
            this.isPulseFeedback = isPulseFeedback;
            this.callSyms = callSyms;
            this.fallbackIdx = fallbackIdx;
        }

        public override IEnumerable<FeedbackRow> Invoke(AstInputSpec inp)
        {
            FSharpOption<string> channel = inp.ChannelOpt;
            // Addresses starting with "%" are upper-cased with the invariant culture, e.g.
            // "%ix0.1" becomes "%IX0.1"; other channel names are kept as written.
            FSharpOption<string> normalizedChannel = channel == null
                ? null
                : FSharpOption<string>.Some(
                    channel.Value.StartsWith("%", StringComparison.Ordinal)
                        ? channel.Value.ToUpperInvariant()
                        : channel.Value);

            // The channel is first looked up exactly as written, and the normalized form is tried
            // only if that misses, so an exact-case map entry takes precedence.
            FSharpOption<string> plantChannel = channel == null
                ? null
                : MapModule.TryFind(channel.Value, ioInputChannelByPlant);
            if (plantChannel == null && normalizedChannel != null)
                plantChannel = MapModule.TryFind(normalizedChannel.Value, ioInputChannelByPlant);

            // TryItem yields None when the counter is past the end of callSyms, which switches to
            // the synthesized name below.
            FSharpOption<string> callSym = ListModule.TryItem(fallbackIdx.contents, callSyms);
            // Example: csid "c1", CallIndex 2, counter 3 and only two callSyms gives
            // "IO_CIN_c1_2_3"; the invariant culture keeps the digits culture-neutral.
            string fbSym = callSym != null
                ? callSym.Value
                : string.Create(CultureInfo.InvariantCulture, $"IO_CIN_{csid}_{cb.CallIndex}_{fallbackIdx.contents}");

            // Inputs resolved through the plant map do not consume a fallback slot. With callSyms
            // ["A"] and two unmapped inputs, the first gets "A" and the second gets "IO_CIN_…_1".
            if (plantChannel == null)
                fallbackIdx.contents = fallbackIdx.contents + 1;

            // Delay defers the override check and value construction until enumeration, but the
            // symbol choice and the counter update above have already happened eagerly.
            return SeqModule.Delay<FeedbackRow>(new InputFeedbackSequence(
                canonProg, inputVarNames, targetIr, origCb, origObsWid, effContact, isPulseFeedback, inp, plantChannel, fbSym));
        }
    }

    /// <summary>
    /// Key selector returning a row's symbol.
    /// </summary>
    [Serializable]
    internal sealed class FirstItemSelector9 : FSharpFunc<FeedbackRow, string>
    {
        internal FirstItemSelector9()
        {
        }

        public override string Invoke(FeedbackRow tupledArg)
        {
            return tupledArg.Item1;
        }

        internal static readonly FirstItemSelector9 SharedInstance = new FirstItemSelector9();
    }

    [Serializable]
    internal sealed class PlantFinishedPredicate : FSharpFunc<FeedbackRow, bool>
    {
        public IReadOnlyList<ScanSnapshot> snaps;
        public int snapIndex;
        public FSharpSet<string> obsSnapFinSet;
        public FSharpSet<string> obsEndStopSet;

        internal PlantFinishedPredicate(
            IReadOnlyList<ScanSnapshot> snaps,
            int snapIndex,
            FSharpSet<string> obsSnapFinSet,
            FSharpSet<string> obsEndStopSet)
        {
            this.snaps = snaps;
            this.snapIndex = snapIndex;
            this.obsSnapFinSet = obsSnapFinSet;
            this.obsEndStopSet = obsEndStopSet;
        }

        public override bool Invoke(FeedbackRow tupledArg)
        {
            // Passes the row's observed work id and pulse flag, together with the snapshot
            // context, to jly.
            return jly(snaps, snapIndex, obsSnapFinSet, obsEndStopSet, tupledArg.Item2, tupledArg.Item3);
        }
    }

    [Serializable]
    internal sealed class SnapshotPlantPredicate : FSharpFunc<FeedbackRow, bool>
    {
        public IReadOnlyList<ScanSnapshot> snaps;
        public int snapIndex;

        internal SnapshotPlantPredicate(IReadOnlyList<ScanSnapshot> snaps, int snapIndex)
        {
            this.snaps = snaps;
            this.snapIndex = snapIndex;
        }

        public override bool Invoke(FeedbackRow tupledArg)
        {
            // Unlike PlantFinishedPredicate, only the observed work id is passed on; the pulse
            // flag plays no part here.
            return jlz(snaps, snapIndex, tupledArg.Item2);
        }
    }

    /// <summary>
    /// Reduces one symbol's rows to a single value for one snapshot, using a three-step fallback
    /// order.
    /// </summary>
    [Serializable]
    internal sealed class FeedbackValueSelector : FSharpFunc<Tuple<string, FSharpList<FeedbackRow>>, Tuple<string, ScalarValue>>
    {
        public IReadOnlyList<ScanSnapshot> snaps;
        public int snapIndex;
        public FSharpSet<string> obsSnapFinSet;
        public FSharpSet<string> obsEndStopSet;

        internal FeedbackValueSelector(
            IReadOnlyList<ScanSnapshot> snaps,
            int snapIndex,
            FSharpSet<string> obsSnapFinSet,
            FSharpSet<string> obsEndStopSet)
        {
            this.snaps = snaps;
            this.snapIndex = snapIndex;
            this.obsSnapFinSet = obsSnapFinSet;
            this.obsEndStopSet = obsEndStopSet;
        }

        public override Tuple<string, ScalarValue> Invoke(Tuple<string, FSharpList<FeedbackRow>> tupledArg)
        {
            string plant = tupledArg.Item1;
            FSharpList<FeedbackRow> rows = tupledArg.Item2;

            // The first row, in list order, for which jly holds supplies its Item4; a later
            // matching row is never consulted.
            FSharpOption<FeedbackRow> finished = ListModule.TryFind<FeedbackRow>(
                new PlantFinishedPredicate(snaps, snapIndex, obsSnapFinSet, obsEndStopSet), rows);
            if (finished != null)
                return new Tuple<string, ScalarValue>(plant, finished.Value.Item4);

            // Otherwise the first row accepted by jlz supplies Item5 instead.
            FSharpOption<FeedbackRow> observed = ListModule.TryFind<FeedbackRow>(
                new SnapshotPlantPredicate(snaps, snapIndex), rows);
            if (observed != null)
                return new Tuple<string, ScalarValue>(plant, observed.Value.Item5);

            // With no match, the first row's Item5 is used; Head throws on an empty list, so every
            // group must hold at least one row.
            return new Tuple<string, ScalarValue>(plant, ListModule.Head(rows).Item5);
        }
    }

    /// <summary>
    /// Produces, for a snapshot index, the (symbol, value) list covering every group in
    /// plantFeedbackGroups in their existing order.
    /// </summary>
    [Serializable]
    internal sealed class SnapshotFeedbackProjector : FSharpFunc<int, FSharpList<Tuple<string, ScalarValue>>>
    {
        public IReadOnlyList<ScanSnapshot> snaps;
        public FSharpList<Tuple<string, FSharpList<FeedbackRow>>> plantFeedbackGroups;

        internal SnapshotFeedbackProjector(
            IReadOnlyList<ScanSnapshot> snaps,
            FSharpList<Tuple<string, FSharpList<FeedbackRow>>> plantFeedbackGroups)
        {
            this.snaps = snaps;
            this.plantFeedbackGroups = plantFeedbackGroups;
        }

        public override FSharpList<Tuple<string, ScalarValue>> Invoke(int snapIndex)
        {
            Tuple<FSharpSet<string>, FSharpSet<string>> state;
            // An out-of-range index or a snapshot missing from snapPlantStateTable falls back to
            // two empty sets rather than failing.
            if (snapIndex >= 0 && snapIndex < snaps.Count
                && snapPlantStateTable.TryGetValue(snaps[snapIndex], out var found))
                state = found;
            else
                state = new Tuple<FSharpSet<string>, FSharpSet<string>>(SetModule.Empty<string>(), SetModule.Empty<string>());

            // The table's tuple order is swapped on purpose: Item2 becomes obsSnapFinSet and Item1
            // becomes obsEndStopSet.
            return ListModule.Map<Tuple<string, FSharpList<FeedbackRow>>, Tuple<string, ScalarValue>>(
                new FeedbackValueSelector(snaps, snapIndex, state.Item2, state.Item1), plantFeedbackGroups);
        }
    }

    [Serializable]
    internal sealed partial class SnapshotFeedbackFactory
        : FSharpFunc<IReadOnlyList<ScanSnapshot>, FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, ScalarValue>>>>>
    {
        public ControlProjectIr cutIr;
        public PlcProgram.CanonicalStVerificationProgram canonProg;
        public FSharpSet<string> inputVarNames;
        public FSharpMap<string, string> ioInputChannelByPlant;
        public ControlProjectIr targetIr;

        internal SnapshotFeedbackFactory(
            ControlProjectIr cutIr,
            PlcProgram.CanonicalStVerificationProgram canonProg,
            FSharpSet<string> inputVarNames,
            FSharpMap<string, string> ioInputChannelByPlant,
            ControlProjectIr targetIr)
        {
            this.cutIr = cutIr;
            this.canonProg = canonProg;
            this.inputVarNames = inputVarNames;
            this.ioInputChannelByPlant = ioInputChannelByPlant;
            this.targetIr = targetIr;
        }
    }

    /// <summary>
    /// Pairs each work with its Id, so works can be keyed by id.
    /// </summary>
    [Serializable]
    internal sealed class WorkByIdMapper : FSharpFunc<IrWork, Tuple<string, IrWork>>
    {
        internal WorkByIdMapper()
        {
        }

        public override Tuple<string, IrWork> Invoke(IrWork w)
        {
            return new Tuple<string, IrWork>(w.Id, w);
        }

        internal static readonly WorkByIdMapper SharedInstance = new WorkByIdMapper();
    }

    [Serializable]
    internal sealed class EndpointRefMatcher3 : FSharpFunc<EndpointItem, bool>
    {
        public string cur;

        internal EndpointRefMatcher3(string cur)
        {
            this.cur = cur;
        }

        public override bool Invoke(EndpointItem src)
        {
            // Static string.Equals compares ordinally and accepts null on either side, with two
            // nulls counting as equal.
            return string.Equals(src.Ref, cur);
        }
    }

    [Serializable]
    internal sealed class WorkLookup : FSharpFunc<string, FSharpOption<IrWork>>
    {
        public FSharpMap<string, IrWork> worksById;

        internal WorkLookup(FSharpMap<string, IrWork> worksById)
        {
            this.worksById = worksById;
        }

        public override FSharpOption<IrWork> Invoke(string id)
        {
            // Unknown ids give None instead of throwing.
            return MapModule.TryFind(id, worksById);
        }
    }

    [Serializable]
    internal sealed class UnmeasuredPrefixPredicate : FSharpFunc<Tuple<string, string, string>, bool>
    {
        internal UnmeasuredPrefixPredicate()
        {
        }

        public override bool Invoke(Tuple<string, string, string> tupledArg)
        {
            // Case-sensitive ordinal prefix test on the middle element only; "unmeasured_x" does
            // not match.
            return tupledArg.Item2.StartsWith("UNMEASURED", StringComparison.Ordinal);
        }

        internal static readonly UnmeasuredPrefixPredicate SharedInstance = new UnmeasuredPrefixPredicate();
    }

    [Serializable]
    internal sealed class CallRawSensorOverrideCheck : FSharpFunc<IrCallSpec, bool>
    {
        public ControlProjectIr ir;

        internal CallRawSensorOverrideCheck(ControlProjectIr ir)
        {
            this.ir = ir;
        }

        public override bool Invoke(IrCallSpec cb)
        {
            // Calls whose specs parse to no inputs are rejected first, so the override is never
            // evaluated for them.
            ParsedIoSummary summary = StructuredIoSpec.parseSpecs(cb.IoSpecs);
            if (summary.Inputs.IsEmpty)
                return false;
            // True only when the call has inputs and no raw sensor override applies, i.e. its
            // sensors stay contact-driven.
            return ClosedInitialGuard.evaluateCallRawSensorSnapshotOverride(ir, cb) == null;
        }
    }

    [Serializable]
    internal sealed class WorkUnmeasuredInputPredicate : FSharpFunc<IrWork, bool>
    {
        public ControlProjectIr ir;

        internal WorkUnmeasuredInputPredicate(ControlProjectIr ir)
        {
            this.ir = ir;
        }

        public override bool Invoke(IrWork ow)
        {
            // Checks short-circuit in order: the work's own sensor input first, then guard terms
            // in WhenExpr, then in WhileExpr.
            if (workHasUnmeasuredOwnSensorInput(ir, ow)
                || HasMatchingGuardTerm(ir, ow, ow.WhenExpr)
                || HasMatchingGuardTerm(ir, ow, ow.WhileExpr))
                return true;
            // The per-call fallback check applies to every language version except exactly
            // "ds2/v2", where this predicate returns false once the checks above fail.
            if (!string.Equals(ir.LanguageVersion, "ds2/v2"))
                return ListModule.Exists<IrCallSpec>(new CallRawSensorOverrideCheck(ir), ow.CallBindings);
            return false;
        }
    }

    /// <summary>
    /// Pairs each PLC variable spec with its Name, so specs can be keyed by name.
    /// </summary>
    [Serializable]
    internal sealed class VarSpecNameMapper : FSharpFunc<TypedPlcIr.PlcVarSpec, Tuple<string, TypedPlcIr.PlcVarSpec>>
    {
        internal VarSpecNameMapper()
        {
        }

        public override Tuple<string, TypedPlcIr.PlcVarSpec> Invoke(TypedPlcIr.PlcVarSpec v)
        {
            return new Tuple<string, TypedPlcIr.PlcVarSpec>(v.Name, v);
        }

        internal static readonly VarSpecNameMapper SharedInstance = new VarSpecNameMapper();
    }

    [Serializable]
    internal sealed class PassiveWorkTouchedRewriter : FSharpFunc<IrWork, IrWork>
    {
        public FSharpSet<string> originTouchedPassiveSet;

        internal PassiveWorkTouchedRewriter(FSharpSet<string> originTouchedPassiveSet)
        {
            this.originTouchedPassiveSet = originTouchedPassiveSet;
        }

        public override IrWork Invoke(IrWork w)
        {
            // All four conditions must hold: initially finished, of kind PassiveSystem, not an
            // origin work, and listed in originTouchedPassiveSet.
            if (w.InitialFinished
                && w.SystemKind.Equals(SystemKind.PassiveSystem, LanguagePrimitives.GenericEqualityComparer)
                && !w.IsOriginWork
                && SetModule.Contains(w.Id, originTouchedPassiveSet))
            {
                // Rebuilds the work from its own fields, with the false between InitialPhase and
                // DurationMs filling the slot that matches InitialFinished.
                return new IrWork(
                    w.SourceName, w.Uid, w.Id, w.QualifiedId, w.DeclarationOrder, w.SystemName, w.SystemInstanceId,
                    w.SystemKind, w.FlowName, w.IsOriginWork, w.InitialPhase, false, w.DurationMs, w.SensingMs,
                    w.ResolvedWatchdogMs, w.ActionPolicy, w.SensingPolicy, w.WhenExpr, w.SkipWhenExpr, w.WhileExpr,
                    w.Interlocks, w.TokenOps, w.Calls, w.CallBindings, w.IoSpecs, w.MintedIds);
            }
            // Works that fail any condition come back as the same instance, untouched.
            return w;
        }
    }

    [Serializable]
    internal sealed partial class SnapshotFeedbackClosure
        : FSharpFunc<List<ScanSnapshot>, FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, ScalarValue>>>>>
    {
        /// <summary>
        /// Target of the wrapped call; it takes the read-only list view of the snapshots.
        /// </summary>
        public FSharpFunc<IReadOnlyList<ScanSnapshot>, FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, ScalarValue>>>>> Inner;

        internal SnapshotFeedbackClosure(
            FSharpFunc<IReadOnlyList<ScanSnapshot>, FSharpOption<FSharpFunc<int, FSharpList<Tuple<string, ScalarValue>>>>> inner)
        {
            this.Inner = inner;
        }
    }
}
