/*
 * Decides whether the raw sensor inputs of a work or call are satisfied by values read from a
 * snapshot, and works out the sensing configuration (contact kind, sensing kind, delay) for works
 * and calls. Input checks parse the IoSpecs, fetch each input through a lookup function, and
 * return an optional boolean; None means a value was missing or unusable. Three step functions
 * compute one scan of latch, delayed and immediate sensing. Each one only reads its arguments and
 * returns a done flag, a next-state byte, the next timer value and the exec id. The remaining
 * helpers gather product field sets, literal values and initial product field maps for join
 * encoding, with weak caches keyed by the IR instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Ir;

public static partial class ClosedInitialGuard
{
    /// <summary>
    /// Combines each input's result into acc with logical AND, and returns None as soon as a lookup
    /// finds nothing. Once acc is false, later inputSatisfiedBy calls are skipped, but later
    /// lookups still run and can still turn the result into None. Example: inputs [a, b] with a
    /// satisfied and b not gives Some(false); if b is unmeasured the result is None. An empty list
    /// returns Some(acc).
    /// </summary>
    internal static FSharpOption<bool> evaluateInputsLoop(FSharpFunc<AstInputSpec, FSharpOption<ScalarValue>> tryLookup, bool acc, FSharpList<AstInputSpec> inputs)
    {
        while (!inputs.IsEmpty)
        {
            AstInputSpec input = inputs.Head;
            FSharpOption<ScalarValue> found = tryLookup.Invoke(input);
            if (found == null)
            {
                return null;
            }
            ScalarValue value = found.Value;
            // Unmeasured and not-applicable values count as missing data, not as false, so one
            // such input makes the whole answer unknown.
            if (value.Equals(ScalarValue.UnmeasuredValue, LanguagePrimitives.GenericEqualityComparer)
                || value.Equals(ScalarValue.NotApplicableValue, LanguagePrimitives.GenericEqualityComparer))
            {
                return null;
            }
            acc = acc && inputSatisfiedBy(input, value);
            inputs = inputs.Tail;
        }
        return FSharpOption<bool>.Some(acc);
    }

    internal static FSharpOption<ScalarValue> lookupSnapshotKeys(ControlProjectIr ir, FSharpList<string> keys)
    {
        // TryPick returns the first key for which tryFindMeasured finds a value, so key order sets
        // priority. An empty key list gives None.
        return ListModule.TryPick(FuncConvert.FromFunc<string, FSharpOption<ScalarValue>>(key => tryFindMeasured(key, ir)), keys);
    }

    internal static FSharpList<string> channelLookupKeys(AstInputSpec inp)
    {
        FSharpOption<string> channel = inp.ChannelOpt;
        // An absent, empty or whitespace-only channel yields no keys at all.
        if (channel != null && !string.IsNullOrWhiteSpace(channel.Value))
        {
            string name = channel.Value;
            // For names starting with "%", the name is tried as written first and its
            // upper-invariant form second; for example "%ix0.1" gives ["%ix0.1", "%IX0.1"]. Any
            // other name is a single key with its case unchanged.
            if (name.StartsWith("%", StringComparison.Ordinal))
            {
                return FSharpList<string>.Cons(name, FSharpList<string>.Cons(name.ToUpperInvariant(), FSharpList<string>.Empty));
            }
            return FSharpList<string>.Cons(name, FSharpList<string>.Empty);
        }
        return FSharpList<string>.Empty;
    }

    /// <summary>
    /// Only works that have their own sensor input are evaluated. For any other work, None is
    /// returned, the same result as for missing data.
    /// </summary>
    public static FSharpOption<bool> evaluateWorkRawSensorInput(ControlProjectIr ir, IrWork work)
    {
        if (workHasOwnSensorInput(work))
        {
            ParsedIoSummary a = StructuredIoSpec.parseSpecs(work.IoSpecs);
            return evaluateInputsLoop(FuncConvert.FromFunc<AstInputSpec, FSharpOption<ScalarValue>>(inp => lookupWorkInput(ir, work, inp)), true, a.Inputs);
        }
        return null;
    }

    /// <summary>
    /// A call whose parsed IoSpecs have no inputs returns None rather than Some(true), so an empty
    /// input list is never read as satisfied.
    /// </summary>
    public static FSharpOption<bool> evaluateCallRawSensorSnapshotOverride(ControlProjectIr ir, IrCallSpec cb)
    {
        ParsedIoSummary a = StructuredIoSpec.parseSpecs(cb.IoSpecs);
        if (a.Inputs.IsEmpty)
        {
            return null;
        }
        return evaluateInputsLoop(FuncConvert.FromFunc<AstInputSpec, FSharpOption<ScalarValue>>(inp => lookupCallInput(ir, cb, inp)), true, a.Inputs);
    }

    public static bool callMatchesTargetWork(IrWork work, IrCallSpec cb)
    {
        // Matches when Id or QualifiedId equals TargetWorkId. Otherwise the work's local source
        // name is compared with RawTargetRef, but only when the system names are equal. The static
        // string.Equals compares ordinally and accepts nulls.
        if (!string.Equals(work.Id, cb.TargetWorkId) && !string.Equals(work.QualifiedId, cb.TargetWorkId))
        {
            if (string.Equals(work.SystemName, cb.TargetSystemName))
            {
                return string.Equals(localSourceName(work), cb.RawTargetRef);
            }
            return false;
        }
        return true;
    }

    public static bool callMatchesObservedWork(ControlProjectIr ir, IrWork work, IrCallSpec cb)
    {
        FSharpOption<string> observed = cb.ObserveWorkIdOpt;
        // An explicit observed id is used only when some work in the IR carries it (by workHasId).
        // In that case only Id or QualifiedId equality with that id decides the match. An observed
        // id that matches no work is ignored, and target matching applies instead.
        if (observed != null)
        {
            string c = observed.Value;
            if (ListModule.Exists<IrWork>(FuncConvert.FromFunc<IrWork, bool>(w => workHasId(c, w)), ir.Works))
            {
                if (string.Equals(work.Id, c))
                {
                    return true;
                }
                return string.Equals(work.QualifiedId, c);
            }
        }
        return callMatchesTargetWork(work, cb);
    }

    public static bool workHasIncomingCallActuatorOutput(ControlProjectIr ir, IrWork work)
    {
        // Under any language version other than "ds2/v2", and for works whose Id starts with
        // "__api_boundary__", the answer is always false. Otherwise it is true when some other
        // work with its own actuator output drives this work.
        if (string.Equals(ir.LanguageVersion, "ds2/v2") && !work.Id.StartsWith("__api_boundary__", StringComparison.Ordinal))
        {
            return ListModule.Exists(FuncConvert.FromFunc<IrWork, bool>(w =>
            {
                // A work is not its own caller.
                if (w == work)
                {
                    return false;
                }
                if (!workHasOwnActuatorOutput(w))
                {
                    return false;
                }
                return workDrivesTarget(ir, work, w);
            }), ir.Works);
        }
        return false;
    }

    public static bool workHasIncomingCallSensorInput(ControlProjectIr ir, IrWork work)
    {
        // Sensor-side counterpart of the check above. It has no api-boundary exclusion and is true
        // when some other work with its own sensor input observes this work.
        if (string.Equals(ir.LanguageVersion, "ds2/v2"))
        {
            return ListModule.Exists(FuncConvert.FromFunc<IrWork, bool>(w =>
            {
                if (w == work)
                {
                    return false;
                }
                if (!workHasOwnSensorInput(w))
                {
                    return false;
                }
                return workObservesTarget(ir, work, w);
            }), ir.Works);
        }
        return false;
    }

    public static int effectiveClosedDurationMs(IrWork work)
    {
        // Virtual sensing can only lengthen the closed duration. With DurationMs 100, a virtual
        // duration of 250 gives 250, a virtual duration of 50 gives 100, and no virtual duration
        // gives 100.
        if (work.SensingPolicy is SensingPolicy.SensingVirtual virtualSensing
            && virtualSensing.durationMsOpt != null
            && virtualSensing.durationMsOpt.Value > work.DurationMs)
        {
            return virtualSensing.durationMsOpt.Value;
        }
        return work.DurationMs;
    }

    public static bool workForbidsZeroScanInstantComplete(IrWork work)
    {
        // A pulse action with a positive duration always forbids instant completion, whatever the
        // closed duration is.
        if (work.ActionPolicy is ActionPolicy.ActionPulse pulse && pulse.durationMs > 0)
        {
            return true;
        }
        // With a zero closed duration, an own sensor input (read from the scan snapshot) or an own
        // actuator output still rules out completing on scan zero.
        if (effectiveClosedDurationMs(work) <= 0)
        {
            if (workHasOwnSensorInput(work))
            {
                return true;
            }
            return workHasOwnActuatorOutput(work);
        }
        // When the effective closed duration is positive, only the pulse rule above can forbid.
        return false;
    }

    /// <summary>
    /// Exact, case-sensitive match: no contact or an unknown string gives 0, "nc" gives 1, "rise"
    /// gives 2 and "fall" gives 3. For example "NC" gives 0.
    /// </summary>
    public static byte parseContactKind(FSharpOption<string> contactOpt)
    {
        if (contactOpt == null)
        {
            return 0;
        }
        switch (contactOpt.Value)
        {
            case "nc":
                return 1;
            case "rise":
                return 2;
            case "fall":
                return 3;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Returns (kind, delay). Latch gives 2 with its duration clamped to at least 0, so the delay
    /// can be 0. Pulse, and Normal with a duration, give 1 and the delay only when the clamped
    /// delay is positive; otherwise they give (0, 0). Examples: pulse 30 gives (1, 30) and pulse -5
    /// gives (0, 0).
    /// </summary>
    public static ValueTuple<byte, int> parseSensingKindAndDelayMs(SensingPolicy policy)
    {
        switch (policy)
        {
            case SensingPolicy.SensingLatch latch:
                return new ValueTuple<byte, int>(2, Math.Max(latch.durationMs, 0));
            case SensingPolicy.SensingPulse pulse:
            {
                int delayMs = Math.Max(pulse.durationMs, 0);
                if (delayMs > 0)
                {
                    return new ValueTuple<byte, int>(1, delayMs);
                }
                return new ValueTuple<byte, int>(0, 0);
            }
            // The when guard sends Normal without a duration to the default branch, which gives
            // (0, 0).
            case SensingPolicy.SensingNormal normal when normal.durationMsOpt != null:
            {
                int delayMs = Math.Max(normal.durationMsOpt.Value, 0);
                if (delayMs > 0)
                {
                    return new ValueTuple<byte, int>(1, delayMs);
                }
                return new ValueTuple<byte, int>(0, 0);
            }
            default:
                return new ValueTuple<byte, int>(0, 0);
        }
    }

    public static ValueTuple<byte, byte, int> workEffectiveSensingConfig(IrWork work)
    {
        ParsedIoSummary a = StructuredIoSpec.parseSpecs(work.IoSpecs);
        byte contactKind = parseContactKind(a.ContactOpt);
        // A sensing policy parsed from the IoSpecs overrides the work's own SensingPolicy. The
        // contact kind comes only from the IoSpecs.
        SensingPolicy sensing = a.SensingOpt != null ? a.SensingOpt.Value : work.SensingPolicy;
        ValueTuple<byte, int> f = parseSensingKindAndDelayMs(sensing);
        return new ValueTuple<byte, byte, int>(contactKind, f.Item1, f.Item2);
    }

    public static ValueTuple<byte, byte, int> callEffectiveSensingConfig(ControlProjectIr ir, IrCallSpec cb, IrWork targetWork)
    {
        ParsedIoSummary a = StructuredIoSpec.parseSpecs(cb.IoSpecs);
        // Values set on the call take precedence over those parsed from its IoSpecs; the ?? works
        // because an F# None option is null.
        FSharpOption<string> contactOpt = cb.ContactOpt ?? a.ContactOpt;
        // Under "ds2/v2", a call with its own inputs defaults to plain Normal sensing without a
        // duration, giving (0, 0), instead of inheriting the target work's policy.
        SensingPolicy fallback = string.Equals(ir.LanguageVersion, "ds2/v2") && !a.Inputs.IsEmpty
            ? SensingPolicy.NewSensingNormal(FSharpOption<int>.None)
            : targetWork.SensingPolicy;
        FSharpOption<SensingPolicy> sensingOpt = cb.SensingOpt ?? a.SensingOpt;
        ValueTuple<byte, int> k = parseSensingKindAndDelayMs(sensingOpt != null ? sensingOpt.Value : fallback);
        return new ValueTuple<byte, byte, int>(parseContactKind(contactOpt), k.Item1, k.Item2);
    }

    internal static ValueTuple<byte, byte, int, int> latchSensingStep(byte contactKind, int delayMs, int scanDtMs, bool sv, bool combinedRaw, bool rawValueChanged, bool currExec, int execId, bool compPermit, bool cancelOrFault, int tonMs, int execPrev, bool goPrev, bool prmOrGatePrev, bool rawPrev, bool seenOrHold, bool prevSv, byte baseNextSv, Unit unitVar)
    {
        // For contact kinds 1 and 3 the contact counts as on when the raw value is low; for the
        // other kinds, when it is high.
        bool contactOn = (contactKind == 1 || contactKind == 3) ? !combinedRaw : combinedRaw;
        bool sameExec = currExec && goPrev && execId == execPrev;
        bool freshQualify = sameExec && prevSv && sv && prmOrGatePrev && compPermit && !rawPrev && contactOn;
        bool holding = (seenOrHold || (compPermit && freshQualify)) && currExec && !cancelOrFault;
        bool restart = (!prevSv && sv) || (!prmOrGatePrev && compPermit);
        bool rawChanged = prevSv && rawValueChanged;
        // The timer resets on any break in the same exec, on loss of hold, sv or permit, on a
        // restart edge, or on a raw change. Because !seenOrHold also resets it and done needs no
        // reset, a latch that first qualifies in this scan cannot complete in the same scan.
        bool resetTimer = !sameExec || !holding || !sv || !compPermit || restart || rawChanged || !seenOrHold;
        int timer = resetTimer ? 0 : tonMs;
        // Example: delayMs 100, scanDtMs 10, tonMs 90 with no reset gives a timer of 90, next 100,
        // and done if the other conditions hold. The timer stops growing once it reaches delayMs.
        int nextTonMs = (delayMs > 0 && !resetTimer && timer < delayMs) ? timer + scanDtMs : timer;
        bool done = currExec && !cancelOrFault && holding && sv && compPermit && !resetTimer && nextTonMs >= delayMs;
        // State bits: 1 current exec, 2 permit, 4 contact on, 8 holding, all combined with
        // baseNextSv by OR.
        byte nextState = (byte)((currExec ? 1 : 0) | (compPermit ? 2 : 0) | (contactOn ? 4 : 0) | (holding ? 8 : 0) | baseNextSv);
        return new ValueTuple<byte, byte, int, int>((byte)(done ? 1 : 0), nextState, nextTonMs, execId);
    }

    internal static ValueTuple<byte, byte, int, int> delayedSensingStep(byte contactKind, int delayMs, int scanDtMs, bool sv, bool combinedRaw, bool currExec, int execId, bool compPermit, bool cancelOrFault, bool holdEdgeQual, int tonMs, int execPrev, bool goPrev, bool prmOrGatePrev, bool rawPrev, bool prevSv, byte baseNextSv, Unit unitVar)
    {
        bool contactOn = contactKind == 1 ? !combinedRaw : combinedRaw;
        bool qualified;
        // Rise (2) and fall (3) qualify on a raw edge against rawPrev, with sv on this scan and
        // the previous one; with holdEdgeQual, prmOrGatePrev also qualifies. Other kinds are level
        // checks, inverted for kind 1.
        switch (contactKind)
        {
            case 2:
            {
                bool edge = sv && prevSv && combinedRaw && !rawPrev;
                qualified = holdEdgeQual ? (edge || prmOrGatePrev) : edge;
                break;
            }
            case 3:
            {
                bool edge = sv && prevSv && !combinedRaw && rawPrev;
                qualified = holdEdgeQual ? (edge || prmOrGatePrev) : edge;
                break;
            }
            default:
                qualified = sv && contactOn;
                break;
        }
        bool sameExec = currExec && goPrev && execId == execPrev;
        bool active = currExec && !cancelOrFault && sv && compPermit && qualified;
        bool accumulate = sameExec && active && prmOrGatePrev && tonMs < delayMs;
        // Because the reset also requires prmOrGatePrev, the first active scan after the gate
        // opens always starts the timer at 0.
        bool reset = !sameExec || !active || !prmOrGatePrev;
        // Example: delay 50 and dt 20 with tonMs 0 and no reset give 20, then 40, then 60, and
        // done is set on the scan that reaches 60.
        int nextTonMs = reset ? 0 : (accumulate ? tonMs + scanDtMs : tonMs);
        bool done = active && nextTonMs >= delayMs;
        // Bit 4 records the raw level only for edge contact kinds. The other bits are 1 for
        // current exec and 2 for active, combined with baseNextSv.
        bool edgeRaw = (contactKind == 2 || contactKind == 3) && combinedRaw;
        byte nextState = (byte)((currExec ? 1 : 0) | (active ? 2 : 0) | (edgeRaw ? 4 : 0) | baseNextSv);
        return new ValueTuple<byte, byte, int, int>((byte)(done ? 1 : 0), nextState, nextTonMs, execId);
    }

    internal static ValueTuple<byte, byte, int, int> immediateSensingStep(byte contactKind, bool sv, bool combinedRaw, bool currExec, int execId, bool holdEdgeQual, bool rawPrev, bool seenOrHold, bool prevSv, byte baseNextSv, Unit unitVar)
    {
        // Fires without a timer, so the returned timer is always 0. Kind 1 fires on sv with the
        // raw value low, and the default fires on sv with it high. For edge kinds with
        // holdEdgeQual, an earlier seenOrHold keeps firing while the exec is current.
        bool fired;
        switch (contactKind)
        {
            case 1:
                fired = sv && !combinedRaw;
                break;
            case 2:
            {
                bool edge = sv && prevSv && combinedRaw && !rawPrev;
                fired = holdEdgeQual ? currExec && (edge || seenOrHold) : edge;
                break;
            }
            case 3:
            {
                bool edge = sv && prevSv && !combinedRaw && rawPrev;
                fired = holdEdgeQual ? currExec && (edge || seenOrHold) : edge;
                break;
            }
            default:
                fired = sv && combinedRaw;
                break;
        }
        bool edgeRaw = (contactKind == 2 || contactKind == 3) && combinedRaw;
        // The fired result is stored in bit 8 alongside exec (1) and the edge raw level (4).
        byte nextState = (byte)((currExec ? 1 : 0) | (edgeRaw ? 4 : 0) | (fired ? 8 : 0) | baseNextSv);
        return new ValueTuple<byte, byte, int, int>((byte)(fired ? 1 : 0), nextState, 0, execId);
    }

    public static bool hasMultiSourceTransferJoin(ControlProjectIr ir)
    {
        // True when any edge group passes isPlainFanEdge; an IR with no edges gives false.
        return ListModule.Exists<IrEdgeGroup>(FuncConvert.FromFunc<IrEdgeGroup, bool>(isPlainFanEdge), ir.Edges);
    }

    public static FSharpSet<string> productDeclaredFieldSet(ControlProjectIr ir, string productName)
    {
        // An empty or null name, or a name matching no product in selectedProducts(ir), gives an
        // empty set. Duplicate field names collapse into one entry.
        if (string.IsNullOrEmpty(productName))
        {
            return SetModule.Empty<string>();
        }
        FSharpOption<IrProductSchema> product = ListModule.TryFind(FuncConvert.FromFunc<IrProductSchema, bool>(p => p.Name == productName), selectedProducts(ir));
        if (product == null)
        {
            return SetModule.Empty<string>();
        }
        FSharpList<string> names = ListModule.Map(FuncConvert.FromFunc<IrScalarField, string>(field => field.Name), product.Value.Fields);
        return new FSharpSet<string>(names);
    }

    /// <summary>
    /// Weakly keyed by the IR instance, so an entry lives only as long as its IR.
    /// </summary>
    internal static ConditionalWeakTable<ControlProjectIr, Tuple<object, Dictionary<string, int>, Dictionary<long, int>>> joinSymbolCache { get; } =
        new ConditionalWeakTable<ControlProjectIr, Tuple<object, Dictionary<string, int>, Dictionary<long, int>>>();

    internal static void collectStringLiteralsInScalarValue(HashSet<string> strings, HashSet<long> lreals, ScalarValue value)
    {
        // Only string and LReal literals are recorded; every other value kind is ignored.
        switch (value)
        {
            case ScalarValue.StringValue str:
                strings.Add(str.Item);
                break;
            case ScalarValue.LRealValue lreal:
            {
                // -0.0 == 0.0 is true, so negative zero is replaced by positive zero and both
                // produce the same bits. Every NaN is mapped to one canonical quiet-NaN pattern,
                // so equal values share one entry.
                double normalized = lreal.Item == 0.0 ? 0.0 : lreal.Item;
                long bits = double.IsNaN(normalized) ? 0x7FF8000000000000L : BitConverter.DoubleToInt64Bits(normalized);
                lreals.Add(bits);
                break;
            }
        }
    }

    internal static void collectStringLiteralsInScalarExpression(HashSet<string> strings, HashSet<long> lreals, ScalarExpression expression)
    {
        // Loops on a unary operand and on binary Item3, and recurses only into binary Item2, so a
        // long chain along Item3 does not deepen the stack. Other expression forms contribute
        // nothing.
        while (true)
        {
            switch (expression)
            {
                case ScalarExpression.ScalarLiteral literal:
                    collectStringLiteralsInScalarValue(strings, lreals, literal.Item);
                    return;
                case ScalarExpression.ScalarUnary unary:
                    expression = unary.Item2;
                    break;
                case ScalarExpression.ScalarBinary binary:
                    collectStringLiteralsInScalarExpression(strings, lreals, binary.Item2);
                    expression = binary.Item3;
                    break;
                default:
                    return;
            }
        }
    }

    public static ScalarValue encodeJoinFieldValue(ControlProjectIr ir, ScalarKind declaredKind, ScalarValue value)
    {
        // Boolean and integer values pass through unchanged; values of every other declared kind
        // become the integer from encodeScalarForJoinRegister.
        if (declaredKind.Equals(ScalarKind.BooleanKind, LanguagePrimitives.GenericEqualityComparer)
            || declaredKind.Equals(ScalarKind.IntegerKind, LanguagePrimitives.GenericEqualityComparer))
        {
            return value;
        }
        return ScalarValue.NewIntegerValue(encodeScalarForJoinRegister(ir, value));
    }

    /// <summary>
    /// Per-IR GuardEnvironment cache, weakly keyed so that it does not keep the IR alive.
    /// </summary>
    internal static ConditionalWeakTable<ControlProjectIr, GuardEnvironment> environmentCache { get; } =
        new ConditionalWeakTable<ControlProjectIr, GuardEnvironment>();

    public static FSharpMap<string, ScalarValue> productFieldInitialMap(GuardEnvironment env, string productName)
    {
        // An empty or null product name skips the defaults and folds the overlay over
        // GuardProductFields onto an empty map, with no product.
        if (string.IsNullOrEmpty(productName))
        {
            return ListModule.Fold(new ProductFieldInitialOverlay(env, null), MapModule.Empty<string, ScalarValue>(), env.GuardProductFields);
        }
        FSharpOption<IrProductSchema> a = ListModule.TryFind(FuncConvert.FromFunc<IrProductSchema, bool>(p => p.Name == productName), selectedProducts(env.GuardIr));
        if (a != null)
        {
            IrProductSchema prod = a.Value;
            // Defaults are each field's zero value for its kind, encoded as a join value. Fields
            // without a kind are skipped; the overlay fold then starts from these defaults.
            FSharpMap<string, ScalarValue> defaults = ListModule.Fold(
                FuncConvert.FromFunc<FSharpMap<string, ScalarValue>, IrScalarField, FSharpMap<string, ScalarValue>>((acc, field) =>
                    field.Kind == null ? acc : MapModule.Add(field.Name, encodeJoinFieldValue(env.GuardIr, field.Kind.Value, IoBindingBuilderV2.defaultZeroValue(field.Kind.Value)), acc)),
                MapModule.Empty<string, ScalarValue>(),
                prod.Fields);
            return ListModule.Fold(new ProductFieldInitialOverlay(env, prod), defaults, env.GuardProductFields);
        }
        // A name that is not among the selected products is looked up among all the IR's Products.
        FSharpOption<IrProductSchema> f = ListModule.TryFind(FuncConvert.FromFunc<IrProductSchema, bool>(p => p.Name == productName), env.GuardIr.Products);
        if (f != null)
        {
            IrProductSchema prod = f.Value;
            FSharpMap<string, ScalarValue> defaults = ListModule.Fold(
                FuncConvert.FromFunc<FSharpMap<string, ScalarValue>, IrScalarField, FSharpMap<string, ScalarValue>>((acc, field) =>
                    field.Kind == null ? acc : MapModule.Add(field.Name, encodeJoinFieldValue(env.GuardIr, field.Kind.Value, IoBindingBuilderV2.defaultZeroValue(field.Kind.Value)), acc)),
                MapModule.Empty<string, ScalarValue>(),
                prod.Fields);
            return ListModule.Fold(new ProductFieldInitialOverlay(env, prod), defaults, env.GuardProductFields);
        }
        // An unknown product name falls back to the same result as an empty name.
        return ListModule.Fold(new ProductFieldInitialOverlay(env, null), MapModule.Empty<string, ScalarValue>(), env.GuardProductFields);
    }
}
