/*
 * Compiles a lowered PLC bundle into a runtime execution plan and carries the result records that
 * go with it. compileRtBundle gives every declared variable a typed slot, then emits each rung's
 * optional guard and its expression into one shared postfix instruction tape. EmitScalarTape,
 * InferSlotKind and InternLrealConstant fill that tape, the slot maps and a deduplicated LREAL
 * constant pool, and they work from the state compileRtBundle threads through them.
 * PropagateSyncRoles uses CollectExprRefs to pick the rungs that feed edge-memory variables.
 * resolveInputValidWireTag ties each input channel to its validity bits. The plan is then encoded
 * twice and hashed, and the small F# function classes below serve as callbacks for filtering,
 * mapping and printf-style formatting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using static Melronor.Rt.RtHils;
using Diagnostic = Melronor.Core.Diagnostic;
using LoweredPlcBundle = Melronor.Codegen.TypedPlcIr.LoweredPlcBundle;
using PlcRungSpec = Melronor.Codegen.TypedPlcIr.PlcRungSpec;
using PlcVarSpec = Melronor.Codegen.TypedPlcIr.PlcVarSpec;

namespace Melronor.Runtime;

public static partial class DsHilsClosedLoop
{
    /// <summary>
    /// Result of one scenario run: two identity strings, a completion flag, scan and frame
    /// counters, two safety flags, a receipt JSON object and the collected log lines. Every
    /// property simply returns its readonly backing field, so none of the fifteen values can be
    /// reassigned after construction. The JSON object itself stays mutable, though. Because this is
    /// a record, its generated equality compares all fifteen fields, each through its own Equals.
    /// </summary>
    [System.Serializable]
    public sealed record HilsScenarioResult
    {
        internal readonly string scenarioId;
        internal readonly string runId;
        internal readonly bool completed;
        internal readonly long totalScans;
        internal readonly long framesSent;
        internal readonly long framesAccepted;
        internal readonly long crcRejected;
        internal readonly long wireRejected;
        internal readonly long staleTrips;
        internal readonly long recoverySyncCount;
        internal readonly bool safeCutoffVerified;
        internal readonly bool virtualSafeOutputObserved;
        internal readonly long zeroAllocBytes;
        /// <summary>
        /// The record keeps the JsonObject reference exactly as it was passed in. Any change the
        /// caller later makes to that object shows through ReceiptJson.
        /// </summary>
        internal readonly JsonObject receiptJson;
        /// <summary>
        /// An immutable F# list, so sharing it between results cannot change either of them.
        /// </summary>
        internal readonly FSharpList<string> logLines;

        /// <summary>
        /// Positional constructor that assigns each argument to its field with no checks at all:
        /// nulls and negative counters are stored as given. Callers must keep the argument order,
        /// because several neighbouring parameters share the type long or bool and a swap would
        /// still compile.
        /// </summary>
        public HilsScenarioResult(
            string scenarioId,
            string runId,
            bool completed,
            long totalScans,
            long framesSent,
            long framesAccepted,
            long crcRejected,
            long wireRejected,
            long staleTrips,
            long recoverySyncCount,
            bool safeCutoffVerified,
            bool virtualSafeOutputObserved,
            long zeroAllocBytes,
            JsonObject receiptJson,
            FSharpList<string> logLines)
        {
            this.scenarioId = scenarioId;
            this.runId = runId;
            this.completed = completed;
            this.totalScans = totalScans;
            this.framesSent = framesSent;
            this.framesAccepted = framesAccepted;
            this.crcRejected = crcRejected;
            this.wireRejected = wireRejected;
            this.staleTrips = staleTrips;
            this.recoverySyncCount = recoverySyncCount;
            this.safeCutoffVerified = safeCutoffVerified;
            this.virtualSafeOutputObserved = virtualSafeOutputObserved;
            this.zeroAllocBytes = zeroAllocBytes;
            this.receiptJson = receiptJson;
            this.logLines = logLines;
        }

        public string ScenarioId => scenarioId;
        public string RunId => runId;
        public bool Completed => completed;
        public long TotalScans => totalScans;
        public long FramesSent => framesSent;
        public long FramesAccepted => framesAccepted;
        public long CrcRejected => crcRejected;
        public long WireRejected => wireRejected;
        public long StaleTrips => staleTrips;
        public long RecoverySyncCount => recoverySyncCount;
        public bool SafeCutoffVerified => safeCutoffVerified;
        public bool VirtualSafeOutputObserved => virtualSafeOutputObserved;
        public long ZeroAllocBytes => zeroAllocBytes;
        public JsonObject ReceiptJson => receiptJson;
        public FSharpList<string> LogLines => logLines;
    }

    /// <summary>
    /// Output of compileRtBundle. It holds the decoded plan, its two byte encodings with their
    /// digests, the I/O binding plan the compile started from, one name-to-slot map per value kind,
    /// and the input and output channel tables. Record equality compares the two byte arrays by
    /// reference, so two bundles compiled separately from the same input are not equal even when
    /// their bytes match.
    /// </summary>
    [System.Serializable]
    public sealed record CompiledRtBundle
    {
        internal readonly RtExecPlanV2 execPlan;
        /// <summary>
        /// Holds the bytes from encodeCorePlanV2. corePlanHash is "sha256:" plus the lowercase hex
        /// SHA-256 of exactly these bytes, so whoever replaces one of the pair must recompute the
        /// other.
        /// </summary>
        internal readonly byte[] corePlanData;
        internal readonly string corePlanHash;
        /// <summary>
        /// Holds the bytes from encodeExecPlanV2. It is paired with execPlanHash the same way the
        /// core bytes are paired with corePlanHash.
        /// </summary>
        internal readonly byte[] planData;
        internal readonly string execPlanHash;
        internal readonly IoBindingPlanV2 ioBindingPlan;
        /// <summary>
        /// Slot numbers count separately for each kind, starting at 0. Bool slot 3 and int slot 3
        /// are therefore different storage cells, and a name appears in just one of these four
        /// maps.
        /// </summary>
        internal readonly FSharpMap<string, int> boolSlots;
        internal readonly FSharpMap<string, int> intSlots;
        internal readonly FSharpMap<string, int> realSlots;
        internal readonly FSharpMap<string, int> lrealSlots;
        /// <summary>
        /// Each tuple is (plant channel or PLC address name, port type, slot kind, index among the
        /// inputs of the same kind, frame offset counted across all inputs). The fourth item
        /// indexes the per-kind wire arrays, not the variable slots.
        /// </summary>
        internal readonly FSharpList<Tuple<string, PlantPortType, RtSlotKind, int, int>> inputChannels;
        /// <summary>
        /// Uses the same layout as the input tuples, plus the channel's safe value as a PlantValue
        /// in the sixth position.
        /// </summary>
        internal readonly FSharpList<Tuple<string, PlantPortType, RtSlotKind, int, int, PlantValue>> outputChannels;

        /// <summary>
        /// The parameter names differ from the field names, but the order here decides which field
        /// receives which value. compileRtBundle passes the core encoding before the full exec
        /// encoding.
        /// </summary>
        public CompiledRtBundle(
            RtExecPlanV2 plan,
            byte[] corePlanBytes,
            string corePlanSha256,
            byte[] planBytes,
            string execPlanSha256,
            IoBindingPlanV2 ioPlan,
            FSharpMap<string, int> boolSlotByName,
            FSharpMap<string, int> intSlotByName,
            FSharpMap<string, int> realSlotByName,
            FSharpMap<string, int> lRealSlotByName,
            FSharpList<Tuple<string, PlantPortType, RtSlotKind, int, int>> inputPlantChannels,
            FSharpList<Tuple<string, PlantPortType, RtSlotKind, int, int, PlantValue>> outputPlantChannels)
        {
            execPlan = plan;
            corePlanData = corePlanBytes;
            corePlanHash = corePlanSha256;
            planData = planBytes;
            execPlanHash = execPlanSha256;
            ioBindingPlan = ioPlan;
            boolSlots = boolSlotByName;
            intSlots = intSlotByName;
            realSlots = realSlotByName;
            lrealSlots = lRealSlotByName;
            inputChannels = inputPlantChannels;
            outputChannels = outputPlantChannels;
        }

        public RtExecPlanV2 Plan => execPlan;
        public byte[] CorePlanBytes => corePlanData;
        public string CorePlanSha256 => corePlanHash;
        public byte[] PlanBytes => planData;
        public string ExecPlanSha256 => execPlanHash;
        public IoBindingPlanV2 IoPlan => ioBindingPlan;
        public FSharpMap<string, int> BoolSlotByName => boolSlots;
        public FSharpMap<string, int> IntSlotByName => intSlots;
        public FSharpMap<string, int> RealSlotByName => realSlots;
        public FSharpMap<string, int> LRealSlotByName => lrealSlots;
        public FSharpList<Tuple<string, PlantPortType, RtSlotKind, int, int>> InputPlantChannels => inputChannels;
        public FSharpList<Tuple<string, PlantPortType, RtSlotKind, int, int, PlantValue>> OutputPlantChannels => outputChannels;
    }

    /// <summary>
    /// Adds to acc the name of every variable an expression reads. A binary node recurses into its
    /// left side and then loops on its right side, and a unary node loops on its operand, so a long
    /// right-leaning chain uses no extra stack. For (a + b) &gt; SCAN_DT_MS the set ends up holding
    /// a, b and SCAN_DT_MS; a name read twice is stored once because acc is a set.
    /// </summary>
    internal static void CollectExprRefs(
        HashSet<string> acc,
        ScalarExpression e)
    {
        while (true)
        {
            switch (e.Tag)
            {
                // Tag 0 is a literal, which references nothing.
                case 0:
                    return;
                case 2:
                    // A bound reference keeps its variable name in Item1, not in Item.
                    acc.Add(((ScalarExpression.ScalarBoundReference)e).Item1);
                    return;
                case 3:
                    e = ((ScalarExpression.ScalarUnary)e).Item2;
                    continue;
                case 4:
                {
                    var bn = (ScalarExpression.ScalarBinary)e;
                    CollectExprRefs(acc, bn.Item2);
                    e = bn.Item3;
                    continue;
                }
                // Any remaining tag is cast as a plain reference (tag 1). An unexpected tag would
                // make this cast throw InvalidCastException.
                default:
                    acc.Add(((ScalarExpression.ScalarReference)e).Item);
                    return;
            }
        }
    }

    /// <summary>
    /// The bare name behind a validity or input alias: "IO_V_PUMP", "IO_I_PUMP" and "INPUT_PUMP"
    /// all give "PUMP"; a name with none of these prefixes gives none.
    /// </summary>
    internal static FSharpOption<string> validityAliasSuffix(string name)
    {
        // The three prefixes cannot overlap, so at most one can match. Requiring a character after
        // the prefix makes a bare "IO_V_" give none instead of an empty suffix.
        foreach (var prefix in new[] { "IO_V_", "IO_I_", "INPUT_" })
        {
            if (name.StartsWith(prefix, StringComparison.Ordinal) && name.Length > prefix.Length)
            {
                return FSharpOption<string>.Some(name[prefix.Length..]);
            }
        }
        return null;
    }

    /// <summary>
    /// Returns a validity tag and the bool slot it refers to, for one input symbol. Tag 0 means no
    /// validity variable was found; tag 1 means one was found; tag 2 means one was found and its
    /// SAMPLE_VALID_ and PREV_VALID_ partners sit in the next two bool slots. For example, sym
    /// "IO_I_PUMP" with IO_V_PUMP at slot 7, SAMPLE_VALID_PUMP at 8 and PREV_VALID_PUMP at 9 gives
    /// (2, 7). If SAMPLE_VALID_PUMP were at slot 12 instead, the result would be (1, 7).
    /// </summary>
    public static Tuple<byte, int>
    resolveInputValidWireTag(
        FSharpFunc<string, FSharpOption<int>> boolLookup,
        string sym,
        FSharpOption<string>? validSymOpt)
    {
        // The candidate list is in priority order: an explicitly named validity symbol comes
        // first, then the IO_V_ form of the stripped name, and then IO_V_ in front of the whole
        // symbol.
        var cands = new ListCollector<string>();
        // A blank or whitespace-only explicit symbol is skipped, so lookup falls through to the
        // derived names.
        if (validSymOpt is not null
            && !string.IsNullOrWhiteSpace(validSymOpt.Value))
        {
            cands.Add(validSymOpt.Value);
        }
        // The slice 5 skips "IO_I_" and the slice 6 skips "INPUT_". Both "IO_I_PUMP" and
        // "INPUT_PUMP" therefore yield the candidate "IO_V_PUMP".
        if (sym.StartsWith("IO_I_", StringComparison.Ordinal))
        {
            cands.Add("IO_V_" + sym[5..]);
        }
        else if (sym.StartsWith("INPUT_", StringComparison.Ordinal))
        {
            cands.Add("IO_V_" + sym[6..]);
        }
        // This candidate is always added last. For "IO_I_PUMP" it is "IO_V_IO_I_PUMP", and it can
        // only win when none of the earlier candidates has a bool slot.
        cands.Add("IO_V_" + sym);
        var all = cands.Close();
        // TryPick stops at the first candidate that boolLookup resolves. When several validity
        // variables exist, the candidate order alone decides which slot is used.
        var pickedOpt = ListModule.TryPick(
            new BoolLookupToTuple(boolLookup),
            all);
        if (pickedOpt is null)
        {
            // Nothing resolved, so tag 0 goes out with slot 0 and no lookup is made for that slot.
            return new Tuple<byte, int>((byte)0, 0);
        }
        var picked = pickedOpt;
        var pickedName = picked.Value.Item1;
        var vSlot = picked.Value.Item2;
        // Collects the base names under which the SAMPLE_VALID_/PREV_VALID_ pair is looked for:
        // the suffix of the chosen validity name, the suffix of the input symbol, and the symbol
        // itself.
        var cands2 = new ListCollector<string>();
        var suffixOpt = validityAliasSuffix(pickedName);
        if (suffixOpt is not null)
        {
            cands2.Add(suffixOpt.Value);
        }
        var suffixOpt2 = validityAliasSuffix(sym);
        if (suffixOpt2 is not null)
        {
            cands2.Add(suffixOpt2.Value);
        }
        cands2.Add(sym);
        // Distinct removes repeats, such as "PUMP" arriving from both IO_V_PUMP and IO_I_PUMP, so
        // each base name is checked once.
        var canonical = ListModule.Distinct(cands2.Close());
        // Exists succeeds as soon as one base name has its sample slot at vSlot + 1 and its
        // previous slot at vSlot + 2.
        if (ListModule.Exists(
            new SampleValidCheck(boolLookup, vSlot),
            canonical))
        {
            return new Tuple<byte, int>((byte)2, vSlot);
        }
        return new Tuple<byte, int>((byte)1, vSlot);
    }

    /// <summary>
    /// Returns the index of d in the shared LREAL constant pool, and appends d only when it has not
    /// been seen before. Interning 2.5, then 1.0, then 2.5 returns 0, 1 and 0 and leaves a pool of
    /// two entries. The list and the dictionary must only ever change together through this method,
    /// or indices drift from values.
    /// </summary>
    internal static int InternLrealConstant(
        List<double> lrealConsts,
        Dictionary<ulong, int> lrealConstMap,
        double d)
    {
        // The key is the raw IEEE bit pattern, so 0.0 and -0.0 become separate entries, while
        // repeated NaNs with identical bits share one entry.
        var bits = (ulong)BitConverter.DoubleToInt64Bits(d);
        if (lrealConstMap.TryGetValue(bits, out var existing))
        {
            return existing;
        }
        var index = lrealConsts.Count;
        lrealConsts.Add(d);
        lrealConstMap[bits] = index;
        return index;
    }

    /// <summary>
    /// Gives the slot kind that an expression yields, without emitting anything; EmitScalarTape
    /// uses it to pick typed opcodes. References take their declared kind, "not" and the comparison
    /// and logic operators give Bool, "real_to_lreal" gives LReal, and other operators take the
    /// kind of their operand or of their left operand. For example, r * 2 with r REAL infers Real.
    /// </summary>
    internal static RtSlotKind InferSlotKind(
        Dictionary<string, RtSlotKind> varKindMap,
        ScalarExpression expr)
    {
        while (true)
        {
            switch (expr.Tag)
            {
                case 1:
                    // A name missing from varKindMap throws KeyNotFoundException here, which stops
                    // the whole compile.
                    return varKindMap[((ScalarExpression.ScalarReference)expr).Item];
                case 2:
                    return varKindMap[((ScalarExpression.ScalarBoundReference)expr).Item1];
                case 3:
                {
                    var un = (ScalarExpression.ScalarUnary)expr;
                    // Operator names are matched without regard to case, so "NOT" and "Not" behave
                    // like "not".
                    if (un.Item1.Equals("not", StringComparison.OrdinalIgnoreCase))
                    {
                        return RtSlotKind.RtBoolSlot;
                    }
                    if (un.Item1.Equals("real_to_lreal", StringComparison.OrdinalIgnoreCase))
                    {
                        return RtSlotKind.RtLRealSlot;
                    }
                    // Any other unary operator ("-", "+", "abs" or an unknown one) keeps the
                    // operand's kind, so the loop continues on the operand.
                    expr = un.Item2;
                    continue;
                }
                case 4:
                {
                    var bn = (ScalarExpression.ScalarBinary)expr;
                    // The comparison and logic operators always produce Bool, whatever their
                    // operands are.
                    switch (bn.Item1.ToLowerInvariant())
                    {
                        case "and":
                        case "or":
                        case "xor":
                        case "==":
                        case "!=":
                        case "<":
                        case "<=":
                        case ">":
                        case ">=":
                            return RtSlotKind.RtBoolSlot;
                    }
                    // Arithmetic takes the left operand's kind and never looks at the right one.
                    // So 1 + r infers Int even when r is REAL, because the left side is an integer
                    // literal.
                    expr = bn.Item2;
                    continue;
                }
                default:
                    // A literal's own tag picks the kind: 0 is boolean, 2 is real, 3 is lreal.
                    switch (((ScalarExpression.ScalarLiteral)expr).Item.Tag)
                    {
                        case 0:
                            return RtSlotKind.RtBoolSlot;
                        case 2:
                            return RtSlotKind.RtRealSlot;
                        case 3:
                            return RtSlotKind.RtLRealSlot;
                        // Integer literals land here, and so do string literals, which
                        // EmitScalarTape pushes as integer string-table ids.
                        default:
                            return RtSlotKind.RtIntSlot;
                    }
            }
        }
    }

    /// <summary>
    /// Appends the postfix (RPN) form of expr to tape: operands first, then the operator. ((x &lt;
    /// 10) and run), with x INT and run BOOL, emits PushIntVar x, PushIntLit 10, IntLt, PushBoolVar
    /// run, BoolAnd. The slot maps must already hold every referenced name. Operators without an
    /// opcode for the chosen kind, and unknown operators, throw InvalidOperationException with an
    /// RT_COMPILE_ code and the operator text.
    /// </summary>
    internal static void EmitScalarTape(
        LoweredPlcBundle bundle,
        List<double> lrealConsts,
        Dictionary<ulong, int> lrealConstMap,
        Dictionary<string, int> boolMap,
        Dictionary<string, int> intMap,
        Dictionary<string, int> realMap,
        Dictionary<string, int> lrealMap,
        Dictionary<string, RtSlotKind> varKindMap,
        List<RtRpnInstr> tape,
        ScalarExpression expr)
    {
        switch (expr.Tag)
        {
            case 1:
            case 2:
            {
                // Both reference forms are handled in one place; only the field holding the name
                // differs between them.
                var sr = expr.Tag == 2
                    ? ((ScalarExpression.ScalarBoundReference)expr).Item1
                    : ((ScalarExpression.ScalarReference)expr).Item;
                // Each kind pushes from its own slot map. A kind outside these four cases emits
                // nothing, which would leave the tape one operand short.
                switch (varKindMap[sr])
                {
                    case RtSlotKind.RtBoolSlot:
                    {
                        var slot = boolMap[sr];
                        tape.Add(new RtRpnInstr(
                            RtOpCode.PushBoolVar,
                            slot,
                            0f));
                        break;
                    }
                    case RtSlotKind.RtIntSlot:
                    {
                        // SCAN_DT_MS is read through its own opcode instead of its int slot.
                        // compileRtBundle gives that slot the initial value 0 and never parses its
                        // declared initial value.
                        if (string.Equals(
                            sr,
                            "SCAN_DT_MS",
                            StringComparison.Ordinal))
                        {
                            tape.Add(new RtRpnInstr(
                                RtOpCode.PushScanDtMs,
                                0,
                                0f));
                            break;
                        }
                        var slot = intMap[sr];
                        tape.Add(new RtRpnInstr(
                            RtOpCode.PushIntVar,
                            slot,
                            0f));
                        break;
                    }
                    case RtSlotKind.RtRealSlot:
                    {
                        var slot = realMap[sr];
                        tape.Add(new RtRpnInstr(
                            RtOpCode.PushRealVar,
                            slot,
                            0f));
                        break;
                    }
                    case RtSlotKind.RtLRealSlot:
                    {
                        var slot = lrealMap[sr];
                        tape.Add(new RtRpnInstr(
                            RtOpCode.PushLRealVar,
                            slot,
                            0f));
                        break;
                    }
                }
                return;
            }
            case 3:
            {
                var un = (ScalarExpression.ScalarUnary)expr;
                var uop = un.Item1;
                var ue = un.Item2;
                // The operand is emitted before the operator, so its value is on the stack when
                // the operator runs.
                EmitScalarTape(
                    bundle,
                    lrealConsts, lrealConstMap,
                    boolMap, intMap, realMap, lrealMap,
                    varKindMap,
                    tape,
                    ue);
                // The operand's kind decides which typed opcode "abs" and "-" use; "not" and
                // "real_to_lreal" ignore it.
                var k = InferSlotKind(varKindMap, ue);
                switch (uop.ToLowerInvariant())
                {
                    case "not":
                        tape.Add(new RtRpnInstr(
                            RtOpCode.BoolNot,
                            0,
                            0f));
                        break;
                    case "real_to_lreal":
                    {
                        tape.Add(new RtRpnInstr(
                            RtOpCode.RealToLReal,
                            0,
                            0f));
                        break;
                    }
                    // abs exists only for Real and LReal; abs on an INT operand throws.
                    case "abs":
                    {
                        switch (k)
                        {
                            case RtSlotKind.RtRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.RealAbs,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtLRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.LRealAbs,
                                    0,
                                    0f));
                                break;
                            default:
                                throw new InvalidOperationException(
                                    $"RT_COMPILE_UNARY: {uop}");
                        }
                        break;
                    }
                    case "-":
                    {
                        switch (k)
                        {
                            case RtSlotKind.RtIntSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.IntNeg,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.RealNeg,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtLRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.LRealNeg,
                                    0,
                                    0f));
                                break;
                            default:
                                throw new InvalidOperationException(
                                    $"RT_COMPILE_UNARY: {uop}");
                        }
                        break;
                    }
                    // Unary plus adds no instruction, leaving the operand's value as the result.
                    case "+":
                        break;
                    default:
                        throw new InvalidOperationException(
                            $"RT_COMPILE_UNARY: {uop}");
                }
                return;
            }
            case 4:
            {
                var bn = (ScalarExpression.ScalarBinary)expr;
                var bop = bn.Item1;
                var l = bn.Item2;
                var r = bn.Item3;
                // Left is emitted before right, so the right operand sits on top of the stack when
                // the operator pops. This order matters for "-", "/", "%" and the comparisons.
                EmitScalarTape(
                    bundle,
                    lrealConsts, lrealConstMap,
                    boolMap, intMap, realMap, lrealMap,
                    varKindMap,
                    tape,
                    l);
                EmitScalarTape(
                    bundle,
                    lrealConsts, lrealConstMap,
                    boolMap, intMap, realMap, lrealMap,
                    varKindMap,
                    tape,
                    r);
                // Only the left operand's kind selects the opcode. An INT on the left and a REAL
                // on the right emits an Int opcode.
                var k = InferSlotKind(varKindMap, l);
                switch (bop.ToLowerInvariant())
                {
                    // The logic opcodes are chosen without checking kinds, on the basis that both
                    // sides are Bool.
                    case "and":
                        tape.Add(new RtRpnInstr(
                            RtOpCode.BoolAnd,
                            0,
                            0f));
                        break;
                    case "or":
                        tape.Add(new RtRpnInstr(
                            RtOpCode.BoolOr,
                            0,
                            0f));
                        break;
                    case "xor":
                        tape.Add(new RtRpnInstr(
                            RtOpCode.BoolXor,
                            0,
                            0f));
                        break;
                    // Equality and inequality have opcodes for all four kinds, including Bool.
                    case "==":
                        switch (k)
                        {
                            case RtSlotKind.RtBoolSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.BoolEq,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtIntSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.IntEq,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.RealEq,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtLRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.LRealEq,
                                    0,
                                    0f));
                                break;
                            default:
                                throw new InvalidOperationException(
                                    $"RT_COMPILE_BINARY: {bop}");
                        }
                        break;
                    case "!=":
                        switch (k)
                        {
                            case RtSlotKind.RtBoolSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.BoolNe,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtIntSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.IntNe,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.RealNe,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtLRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.LRealNe,
                                    0,
                                    0f));
                                break;
                            default:
                                throw new InvalidOperationException(
                                    $"RT_COMPILE_BINARY: {bop}");
                        }
                        break;
                    // The ordering comparisons have no Bool variant, so comparing two BOOLs with
                    // "<" throws.
                    case "<":
                        switch (k)
                        {
                            case RtSlotKind.RtIntSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.IntLt,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.RealLt,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtLRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.LRealLt,
                                    0,
                                    0f));
                                break;
                            default:
                                throw new InvalidOperationException(
                                    $"RT_COMPILE_BINARY: {bop}");
                        }
                        break;
                    case "<=":
                        switch (k)
                        {
                            case RtSlotKind.RtIntSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.IntLe,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.RealLe,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtLRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.LRealLe,
                                    0,
                                    0f));
                                break;
                            default:
                                throw new InvalidOperationException(
                                    $"RT_COMPILE_BINARY: {bop}");
                        }
                        break;
                    case ">":
                        switch (k)
                        {
                            case RtSlotKind.RtIntSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.IntGt,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.RealGt,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtLRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.LRealGt,
                                    0,
                                    0f));
                                break;
                            default:
                                throw new InvalidOperationException(
                                    $"RT_COMPILE_BINARY: {bop}");
                        }
                        break;
                    case ">=":
                        switch (k)
                        {
                            case RtSlotKind.RtIntSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.IntGe,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.RealGe,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtLRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.LRealGe,
                                    0,
                                    0f));
                                break;
                            default:
                                throw new InvalidOperationException(
                                    $"RT_COMPILE_BINARY: {bop}");
                        }
                        break;
                    case "+":
                        switch (k)
                        {
                            case RtSlotKind.RtIntSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.IntAdd,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.RealAdd,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtLRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.LRealAdd,
                                    0,
                                    0f));
                                break;
                            default:
                                throw new InvalidOperationException(
                                    $"RT_COMPILE_BINARY: {bop}");
                        }
                        break;
                    case "-":
                        switch (k)
                        {
                            case RtSlotKind.RtIntSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.IntSub,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.RealSub,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtLRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.LRealSub,
                                    0,
                                    0f));
                                break;
                            default:
                                throw new InvalidOperationException(
                                    $"RT_COMPILE_BINARY: {bop}");
                        }
                        break;
                    case "*":
                        switch (k)
                        {
                            case RtSlotKind.RtIntSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.IntMul,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.RealMul,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtLRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.LRealMul,
                                    0,
                                    0f));
                                break;
                            default:
                                throw new InvalidOperationException(
                                    $"RT_COMPILE_BINARY: {bop}");
                        }
                        break;
                    case "/":
                        switch (k)
                        {
                            case RtSlotKind.RtIntSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.IntDiv,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.RealDiv,
                                    0,
                                    0f));
                                break;
                            case RtSlotKind.RtLRealSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.LRealDiv,
                                    0,
                                    0f));
                                break;
                            default:
                                throw new InvalidOperationException(
                                    $"RT_COMPILE_BINARY: {bop}");
                        }
                        break;
                    // Modulo exists only for Int; "%" on REAL or LREAL operands throws.
                    case "%":
                        switch (k)
                        {
                            case RtSlotKind.RtIntSlot:
                                tape.Add(new RtRpnInstr(
                                    RtOpCode.IntMod,
                                    0,
                                    0f));
                                break;
                            default:
                                throw new InvalidOperationException(
                                    $"RT_COMPILE_BINARY: {bop}");
                        }
                        break;
                    default:
                        throw new InvalidOperationException(
                            $"RT_COMPILE_BINARY: {bop}");
                }
                return;
            }
            // Tag 0 is a literal; the default case handles any other tag the same way.
            case 0:
            default:
            {
                var lit = ((ScalarExpression.ScalarLiteral)expr).Item;
                switch (lit.Tag)
                {
                    case 0:
                    {
                        var bv = ((ScalarValue.BooleanValue)lit).Item;
                        // A boolean literal is carried as 1 or 0 in the integer operand field.
                        var bargs = bv ? 1 : 0;
                        tape.Add(
                            new RtRpnInstr(
                                RtOpCode.PushBoolLit,
                                bargs,
                                0f));
                        break;
                    }
                    case 1:
                    {
                        var iv = ((ScalarValue.IntegerValue)lit).Item;
                        tape.Add(
                            new RtRpnInstr(
                                RtOpCode.PushIntLit,
                                iv,
                                0f));
                        break;
                    }
                    case 2:
                    {
                        // A REAL literal fits in the float operand field, so it is carried inline
                        // with no pool entry.
                        var rv = ((ScalarValue.RealValue)lit).Item;
                        tape.Add(
                            new RtRpnInstr(
                                RtOpCode.PushRealLit,
                                0,
                                rv));
                        break;
                    }
                    // A double would lose precision in the float operand field, so LREAL literals
                    // go through the constant pool and push the pool index instead.
                    case 3:
                    {
                        var lv = ((ScalarValue.LRealValue)lit).Item;
                        var lri = InternLrealConstant(lrealConsts, lrealConstMap, lv);
                        tape.Add(
                            new RtRpnInstr(
                                RtOpCode.PushLRealLit,
                                lri,
                                0f));
                        break;
                    }
                    case 4:
                    {
                        // String literals become integer ids from the I/O plan's string table. A
                        // literal missing from the table pushes 0, the same as an empty id.
                        var sv = ((ScalarValue.StringValue)lit).Item;
                        var sidOpt = MapModule.TryFind(
                            sv,
                            bundle.IoPlan.StringTable.LiteralToId);
                        var sid = sidOpt is null ? 0 : sidOpt.Value;
                        tape.Add(
                            new RtRpnInstr(
                                RtOpCode.PushIntLit,
                                sid,
                                0f));
                        break;
                    }
                    // Literal tags with no case of their own push the integer 0.
                    default:
                        tape.Add(new RtRpnInstr(
                            RtOpCode.PushIntLit,
                            0,
                            0f));
                        break;
                }
                return;
            }
        }
    }

    /// <summary>
    /// Grows syncRungSet to a fixed point. A rung joins when its target is in neededSyncTargets and
    /// either its target has an edge-seed role, or the rung has no guard and its target's role is
    /// not forbidden. A rung that joins adds every non-forbidden name its guard and expression read
    /// to neededSyncTargets, which can make more rungs join. For example, if EDGE_MEM variable E is
    /// set by rung 5, "E := A and B", and A is set by rung 2 with no guard, then rung 5 adds A and
    /// B, and rung 2 joins in the same pass.
    /// </summary>
    internal static void PropagateSyncRoles(
        Dictionary<string, string> varRoleMap,
        PlcRungSpec[] rungArr,
        FSharpSet<string> edgeSeedRoles,
        FSharpSet<string> forbiddenSyncRoles,
        HashSet<string> neededSyncTargets,
        HashSet<int> syncRungSet,
        Unit unitVar)
    {
        // The loop runs again after any pass that added a rung. Rungs are only ever added, so it
        // ends after at most one pass per rung plus one final pass that adds nothing.
        var progress = true;
        while (progress)
        {
            progress = false;
            var rungArrLength = rungArr.Length;
            var lastIndex = rungArrLength - 1;
            var index = 0;
            if (index <= lastIndex)
            {
                // Rungs are walked from the last index down to 0, and index stays 0 throughout, so
                // the loop ends once lastIndex passes below 0. A walk backwards lets a consumer
                // rung that comes later in the program pull in its earlier producers within one
                // pass.
                do
                {
                    // A rung already selected is skipped, so each index is added once and its
                    // references are collected once.
                    if (!syncRungSet.Contains(lastIndex))
                    {
                        var r = rungArr[lastIndex];
                        string targetRole;
                        if (varRoleMap.TryGetValue(
                            r.Target,
                            out var vr))
                        {
                            targetRole = vr;
                        }
                        else
                        {
                            // A variable without a role gets the empty string, which is neither an
                            // edge-seed role nor a forbidden one.
                            targetRole = "";
                        }
                        var isEdgeSeedTarget = edgeSeedRoles.Contains(
                            targetRole);
                        // A guarded rung only qualifies when its target is an edge seed; guarded
                        // rungs writing ordinary variables stay out.
                        var isAllowedSyncTarget =
                            r.Guard is null
                            && !forbiddenSyncRoles.Contains(targetRole);
                        if (neededSyncTargets.Contains(r.Target))
                        {
                            if (isEdgeSeedTarget || isAllowedSyncTarget)
                            {
                                syncRungSet.Add(lastIndex);
                                progress = true;
                                var refList =
                                    new HashSet<string>(
                                        StringComparer.Ordinal);
                                // The guard's references are collected too, so the variables a
                                // sync rung's guard reads are also produced by sync rungs when
                                // possible.
                                CollectExprRefs(
                                    refList,
                                    r.Expression);
                                var gThird = r.Guard;
                                if (gThird is not null)
                                {
                                    var some = gThird;
                                    CollectExprRefs(
                                        refList,
                                        some.Value);
                                }
                                var enumRefs = refList.GetEnumerator();
                                try
                                {
                                    while (enumRefs.MoveNext())
                                    {
                                        var toCheck = enumRefs.Current;
                                        string checkRole;
                                        if (varRoleMap.TryGetValue(
                                            toCheck,
                                            out var vc))
                                        {
                                            checkRole = vc;
                                        }
                                        else
                                        {
                                            checkRole = "";
                                        }
                                        var isForbidden =
                                            forbiddenSyncRoles.Contains(
                                                checkRole);
                                        // References with a forbidden role are never added, so the
                                        // rungs that write them are never pulled in through this
                                        // reference. They can still join if their target becomes
                                        // needed another way.
                                        if (!isForbidden)
                                        {
                                            neededSyncTargets.Add(
                                                toCheck);
                                        }
                                    }
                                }
                                finally
                                {
                                    enumRefs.Dispose();
                                }
                            }
                        }
                    }
                    lastIndex--;
                } while (lastIndex != index - 1);
            }
        }
    }

    /// <summary>
    /// Compiles a lowered PLC bundle into a CompiledRtBundle in five steps that depend on each
    /// other: slot allocation, rung emission onto one tape, sync rung selection, input and output
    /// wire mapping, then plan encoding and hashing. All slot maps and varKindMap must be complete
    /// before any rung is emitted, because EmitScalarTape and the channel loops look names up
    /// directly and throw on any that are missing. scanPeriodMs sets the plan's period in
    /// nanoseconds and twice that value as its second time parameter.
    /// </summary>
    public static CompiledRtBundle
    compileRtBundle(
        LoweredPlcBundle bundle,
        int scanPeriodMs)
    {
        // Per-kind parallel lists: a name and its initial value share one index, and that index is
        // the variable's slot.
        var boolNames = new List<string>();
        var boolInits = new List<byte>();
        var intNames = new List<string>();
        var intInits = new List<int>();
        var realNames = new List<string>();
        var realInits = new List<float>();
        var lrealNames = new List<string>();
        var lrealInits = new List<double>();
        // This is the LREAL constant pool; PushLRealLit operands index into it, and EmitScalarTape
        // fills it through InternLrealConstant.
        var lrealConsts = new List<double>();
        var lrealConstMap =
            new Dictionary<ulong, int>();
        var boolMap =
            new Dictionary<string, int>(StringComparer.Ordinal);
        var intMap =
            new Dictionary<string, int>(StringComparer.Ordinal);
        var realMap =
            new Dictionary<string, int>(StringComparer.Ordinal);
        var lrealMap =
            new Dictionary<string, int>(StringComparer.Ordinal);
        var varKindMap =
            new Dictionary<string, RtSlotKind>(StringComparer.Ordinal);
        var varRoleMap =
            new Dictionary<string, string>(StringComparer.Ordinal);
        // Variables get slots in declaration order. With BOOL a, INT n and BOOL b, a is bool slot
        // 0, b is bool slot 1 and n is int slot 0.
        foreach (var v in bundle.Variables)
        {
            varRoleMap[v.Name] = v.Role;
            // The data type is matched without regard to case. Only BOOL, REAL and LREAL have
            // their own kinds; every other type becomes an int slot.
            var dt = v.DataType.ToUpperInvariant();
            switch (dt)
            {
                case "BOOL":
                {
                    var idx = boolNames.Count;
                    boolNames.Add(v.Name);
                    // Only an initial value that equals "TRUE" (in any case) sets the bit;
                    // anything else, including an empty value, gives 0.
                    boolInits.Add(
                        v.Initial.Equals(
                            "TRUE",
                            StringComparison.OrdinalIgnoreCase)
                        ? (byte)1 : (byte)0);
                    boolMap[v.Name] = idx;
                    varKindMap[v.Name] = RtSlotKind.RtBoolSlot;
                    break;
                }
                case "REAL":
                {
                    var idx = realNames.Count;
                    realNames.Add(v.Name);
                    // An optional "REAL#" prefix is dropped before parsing, so "REAL#1.5" and
                    // "1.5" both give 1.5f.
                    var initialText = v.Initial.StartsWith(
                        "REAL#",
                        StringComparison.OrdinalIgnoreCase)
                        ? v.Initial[5..]
                        : v.Initial;
                    // Parsing uses the invariant culture, so "1.5" reads the same on every
                    // machine. A failed parse leaves the out value at 0, and that 0 is stored
                    // without any error.
                    _ = float.TryParse(
                        initialText,
                        NumberStyles.Float,
                        CultureInfo.InvariantCulture,
                        out var realValue);
                    realInits.Add(realValue);
                    realMap[v.Name] = idx;
                    varKindMap[v.Name] = RtSlotKind.RtRealSlot;
                    break;
                }
                case "LREAL":
                {
                    var idx = lrealNames.Count;
                    lrealNames.Add(v.Name);
                    // The same approach as REAL, but with the six-character "LREAL#" prefix and
                    // double precision.
                    var initialText = v.Initial.StartsWith(
                        "LREAL#",
                        StringComparison.OrdinalIgnoreCase)
                        ? v.Initial[6..]
                        : v.Initial;
                    _ = double.TryParse(
                        initialText,
                        NumberStyles.Float,
                        CultureInfo.InvariantCulture,
                        out var lrealValue);
                    lrealInits.Add(lrealValue);
                    lrealMap[v.Name] = idx;
                    varKindMap[v.Name] = RtSlotKind.RtLRealSlot;
                    break;
                }
                default:
                {
                    var idx = intNames.Count;
                    intNames.Add(v.Name);
                    var initialText = v.Initial;
                    // "DINT#" and "INT#" prefixes are dropped, so "DINT#42" and "INT#42" both
                    // become 42. Other typed forms fail to parse and give 0.
                    if (initialText.StartsWith(
                        "DINT#",
                        StringComparison.OrdinalIgnoreCase))
                        initialText = initialText[5..];
                    else if (initialText.StartsWith(
                        "INT#",
                        StringComparison.OrdinalIgnoreCase))
                        initialText = initialText[4..];
                    var value = 0;
                    // SCAN_DT_MS always starts at 0 whatever its declared initial value, because
                    // expressions read it through PushScanDtMs.
                    if (!v.Name.Equals(
                        "SCAN_DT_MS",
                        StringComparison.Ordinal))
                    {
                        _ = int.TryParse(
                            initialText,
                            NumberStyles.Integer,
                            CultureInfo.InvariantCulture,
                            out value);
                    }
                    intInits.Add(value);
                    intMap[v.Name] = idx;
                    varKindMap[v.Name] = RtSlotKind.RtIntSlot;
                    break;
                }
            }
        }
        var rpn = new List<RtRpnInstr>();
        var rungArr = ListModule.ToArray(bundle.Rungs);
        var rungArrLength = rungArr.Length;
        var compiledRungs = new List<RtCompiledRung>();
        // Each rung is compiled in order, and its guard and expression are appended to the same
        // rpn list. Rungs are therefore only described by offset and length into that shared tape.
        for (var ri = 0; ri < rungArrLength; ri++)
        {
            var r = rungArr[ri];
            // The rung target must be a declared variable; otherwise this lookup throws.
            var targetKind = varKindMap[r.Target];
            var targetSlot = 0;
            switch (targetKind)
            {
                case RtSlotKind.RtBoolSlot:
                    targetSlot = boolMap[r.Target];
                    break;
                case RtSlotKind.RtIntSlot:
                    targetSlot = intMap[r.Target];
                    break;
                case RtSlotKind.RtRealSlot:
                    targetSlot = realMap[r.Target];
                    break;
                case RtSlotKind.RtLRealSlot:
                    targetSlot = lrealMap[r.Target];
                    break;
            }
            byte hasGuard = 0;
            var guardProgOffset = 0;
            var guardLength = 0;
            var guardOpt = r.Guard;
            // The guard is emitted before the expression, so a rung's guard span comes right
            // before its expression span on the tape.
            if (guardOpt is not null)
            {
                var some = guardOpt;
                var guardExpr = some.Value;
                var gStart = rpn.Count;
                EmitScalarTape(
                    bundle,
                    lrealConsts, lrealConstMap,
                    boolMap, intMap, realMap, lrealMap,
                    varKindMap,
                    rpn,
                    guardExpr);
                hasGuard = 1;
                guardProgOffset = gStart;
                guardLength = rpn.Count - gStart;
            }
            var exprStart = rpn.Count;
            EmitScalarTape(
                bundle,
                lrealConsts, lrealConstMap,
                boolMap, intMap, realMap, lrealMap,
                varKindMap,
                rpn,
                r.Expression);
            var exprLength = rpn.Count - exprStart;
            // Records where the rung's code lies. If the first rung has a 3-instruction guard and
            // a 4-instruction expression, it gets guard (0, 3) and expression (3, 4), and the next
            // rung starts at offset 7.
            compiledRungs.Add(
                new RtCompiledRung(
                    targetKind,
                    targetSlot,
                    hasGuard,
                    guardProgOffset,
                    guardLength,
                    exprStart,
                    exprLength));
        }

        // These roles seed the sync search: every variable with one of them is needed from the
        // start, and their rungs may join even when guarded.
        var edgeSeedRolesSource = new[]
        {
            "EDGE_MEM", "OBS_EDGE", "SNS_PREV"
        };
        var edgeSeedRoles = new FSharpSet<string>(edgeSeedRolesSource);
        // Variables with these roles never become sync targets through propagation, and unguarded
        // rungs writing them are not selected.
        var forbiddenSyncRolesSource = new[]
        {
            "GOING", "FINISH", "EDGE_PULSE",
            "CAUSAL_LEDGER", "EXIT_LEDGER",
            "TIMER_MS",
            "SNS_TON_MS", "OBS_TON", "OBS_TON_MS",
            "FAULT_LATCH", "HMI_INTERNAL", "HMI_STATE",
            "OUTPUT_CHANNEL",
            "SAMPLE_VALID_MEM", "SAMPLE_VALID_SNAP",
            "SENSING_STATE"
        };
        var forbiddenSyncRoles = new FSharpSet<string>(forbiddenSyncRolesSource);
        var stabilityResetRolesSource = new[]
        {
            "SNS_TON_MS", "OBS_TON", "OBS_TON_MS"
        };
        var stabilityResetRoles = new FSharpSet<string>(stabilityResetRolesSource);
        // The seeds are the int slots of variables whose role is in the stability reset set, with
        // duplicates removed and sorted ascending. A variable with such a role that is not an int
        // slot is dropped by the selector.
        var syncSeedsList = ListModule.Sort(
            ListModule.Distinct(
                ListModule.Choose(
                    new StabilityResetSlotSelector(intMap, stabilityResetRoles),
                    bundle.Variables)));
        var syncSeeds = ListModule.ToArray(syncSeedsList);
        var neededSyncTargets = new HashSet<string>(
            StringComparer.Ordinal);
        // Every variable with an edge-seed role is needed from the start.
        foreach (var kv in varRoleMap)
        {
            if (edgeSeedRoles.Contains(kv.Value))
            {
                _ = neededSyncTargets.Add(kv.Key);
            }
        }
        var syncRungSet = new HashSet<int>();
        // Without any edge-seed variable the search is skipped, and syncRungs stays empty.
        if (neededSyncTargets.Count > 0)
        {
            PropagateSyncRoles(
                varRoleMap, rungArr, edgeSeedRoles,
                forbiddenSyncRoles,
                neededSyncTargets, syncRungSet, null);
        }
        // The selected rung indices are sorted ascending, so the plan lists them in program order
        // whatever order they were found in.
        var syncRungs = SeqModule.ToArray(
            SeqModule.Sort(syncRungSet));
        var ioChannels = bundle.IoPlan.Channels;
        // Only input-direction channels with a plant channel or PLC address name are kept, sorted
        // by that name. Frame offsets then follow name order, not the order of the I/O plan.
        var inputIoChannelsSorted = ListModule.SortBy(
            InputChannelName.Shared,
            ListModule.Choose(
                InputChannelBinding.Shared,
                ioChannels));
        var inputValidPolicyLookup = new BoolSlotLookup(
            boolMap);
        var nextInputFrame = 0;
        var nRealIn = 0;
        var nIntIn = 0;
        var nBoolIn = 0;
        var inputWireSlots = new List<RtWireSlotMap>();
        var inputPlantChannels = new List<Tuple<
            string, PlantPortType, RtSlotKind, int, int>>();
        {
            var workList = inputIoChannelsSorted;
            // F# lists end with a node whose TailOrNull is null, so the loop visits each element
            // once and stops at the empty list.
            while (!(workList.TailOrNull is null))
            {
                var ch = workList.HeadOrDefault;
                var pName = ch.Item1;
                var cm = ch.Item2;
                var plcSym = cm.PlcSymbol;
                // The channel's PLC symbol must be a declared variable, or this lookup throws.
                var vKind = varKindMap[plcSym];
                // The frame offset counts every input whatever its kind, while ns below counts
                // only inputs of the same kind. With inputs A (REAL), B (BOOL) and C (REAL), the
                // frame offsets are 0, 1, 2, the real indices 0 and 1, the bool index 0, and the
                // input layout is 2 real, 0 int, 1 bool.
                var frameOff = nextInputFrame;
                nextInputFrame++;
                // Validity is resolved against bool slots only, and it is resolved for every kind
                // of input.
                var policyTagVSlotPair =
                    resolveInputValidWireTag(
                        inputValidPolicyLookup,
                        plcSym,
                        cm.ValidBitSymbol);
                var vTag = policyTagVSlotPair.Item1;
                var vSlot = policyTagVSlotPair.Item2;
                switch (vKind)
                {
                    case RtSlotKind.RtIntSlot:
                    {
                        var ns = nIntIn;
                        nIntIn++;
                        inputWireSlots.Add(
                            new RtWireSlotMap(
                                vKind,
                                intMap[plcSym],
                                ns,
                                frameOff,
                                vTag,
                                vSlot,
                                0f));
                        inputPlantChannels.Add(Tuple.Create(
                            pName,
                            PlantPortType.PlantInt32Type,
                            vKind,
                            ns,
                            frameOff));
                        break;
                    }
                    case RtSlotKind.RtRealSlot:
                    {
                        var ns = nRealIn;
                        nRealIn++;
                        inputWireSlots.Add(
                            new RtWireSlotMap(
                                vKind,
                                realMap[plcSym],
                                ns,
                                frameOff,
                                vTag,
                                vSlot,
                                0f));
                        inputPlantChannels.Add(Tuple.Create(
                            pName,
                            PlantPortType.PlantFloat32Type,
                            vKind,
                            ns,
                            frameOff));
                        break;
                    }
                    // Every kind other than INT and REAL takes this branch and needs a bool slot.
                    // An LREAL symbol has none, so boolMap throws for it.
                    default:
                    {
                        var ns = nBoolIn;
                        nBoolIn++;
                        inputWireSlots.Add(
                            new RtWireSlotMap(
                                vKind,
                                boolMap[plcSym],
                                ns,
                                frameOff,
                                vTag,
                                vSlot,
                                0f));
                        inputPlantChannels.Add(Tuple.Create(
                            pName,
                            PlantPortType.PlantBoolType,
                            vKind,
                            ns,
                            frameOff));
                        break;
                    }
                }
                workList = workList.TailOrNull;
            }
        }

        // Output channels are selected and sorted by name the same way, but their frame offsets
        // and per-kind counters start again from 0.
        var outputIoChannelsSorted = ListModule.SortBy(
            OutputChannelName.Shared,
            ListModule.Choose(
                OutputChannelBinding.Shared,
                ioChannels));
        var outputWireSlots = new List<RtWireSlotMap>();
        var outputPlantChannels = new List<Tuple<
            string, PlantPortType, RtSlotKind, int, int, PlantValue>>();
        var nextOutputFrame = 0;
        var nRealOut = 0;
        var nIntOut = 0;
        var nBoolOut = 0;
        {
            var workList = outputIoChannelsSorted;
            while (!(workList.TailOrNull is null))
            {
                var ch = workList.HeadOrDefault;
                var pName = ch.Item1;
                var cm = ch.Item2;
                var plcSym = cm.PlcSymbol;
                var vKind = varKindMap[plcSym];
                var frameOff = nextOutputFrame;
                nextOutputFrame++;
                switch (vKind)
                {
                    case RtSlotKind.RtIntSlot:
                    {
                        var ns = nIntOut;
                        nIntOut++;
                        // An INT output's safe value is taken only from an integer literal; any
                        // other value or none gives 0. It travels in the int field of the wire
                        // map.
                        var safe = cm.SafeValue;
                        var vb = safe is ScalarValue.IntegerValue iv
                            ? iv.Item
                            : 0;
                        outputWireSlots.Add(
                            new RtWireSlotMap(
                                vKind,
                                intMap[plcSym],
                                ns,
                                frameOff,
                                (byte)0,
                                vb,
                                0f));
                        outputPlantChannels.Add(Tuple.Create(
                            pName,
                            PlantPortType.PlantInt32Type,
                            vKind,
                            ns,
                            frameOff,
                            PlantValue.NewPlantInt32(vb)));
                        break;
                    }
                    case RtSlotKind.RtRealSlot:
                    {
                        var ns = nRealOut;
                        nRealOut++;
                        var safe = cm.SafeValue;
                        // A REAL output accepts a real or an integer safe value and widens the
                        // integer to float. Anything else gives 0f, which travels in the float
                        // field.
                        float vr = safe switch
                        {
                            ScalarValue.RealValue rv => rv.Item,
                            ScalarValue.IntegerValue iv => iv.Item,
                            _ => 0f
                        };
                        outputWireSlots.Add(
                            new RtWireSlotMap(
                                vKind,
                                realMap[plcSym],
                                ns,
                                frameOff,
                                (byte)0,
                                0,
                                vr));
                        outputPlantChannels.Add(Tuple.Create(
                            pName,
                            PlantPortType.PlantFloat32Type,
                            vKind,
                            ns,
                            frameOff,
                            PlantValue.NewPlantFloat32(vr)));
                        break;
                    }
                    default:
                    {
                        var ns = nBoolOut;
                        nBoolOut++;
                        var safe = cm.SafeValue;
                        // A BOOL output's safe value is 1 only for a true boolean; it travels in
                        // the byte field, the one that holds the validity tag for inputs.
                        byte vo = safe is ScalarValue.BooleanValue bv && bv.Item ? (byte)1 : (byte)0;
                        outputWireSlots.Add(
                            new RtWireSlotMap(
                                vKind,
                                boolMap[plcSym],
                                ns,
                                frameOff,
                                vo,
                                0,
                                0f));
                        // The same safe value is stored as a PlantValue in the channel table, so
                        // the wire map and the plant side agree on it.
                        outputPlantChannels.Add(Tuple.Create(
                            pName,
                            PlantPortType.PlantBoolType,
                            vKind,
                            ns,
                            frameOff,
                            PlantValue.NewPlantBool(vo != 0)));
                        break;
                    }
                }
                workList = workList.TailOrNull;
            }
        }

        // The int is multiplied by a long, so the product is computed in 64 bits; 10 ms gives
        // 10,000,000 ns, and the second argument below is 20,000,000.
        var scanNs = scanPeriodMs * 1_000_000L;
        // GLOBAL_GATE_SNAP's bool slot is used if it exists; -1 marks that there is none.
        var globalGateSlot = boolMap.TryGetValue("GLOBAL_GATE_SNAP", out var gateSlot)
            ? gateSlot
            : -1;
        // The HMI heartbeat-in symbol is looked up among int slots only, and -1 is used when it is
        // not one.
        var heartbeatSlot = intMap.TryGetValue(bundle.IoPlan.HmiPlan.HeartbeatInSymbol, out var heartbeatIn)
            ? heartbeatIn
            : -1;
        // The arguments are positional, and each group of arrays must stay in the same slot order
        // as the maps that produced it. The two layouts are built from the input counters and the
        // output counters respectively.
        var execPlan = new RtExecPlanV2(
            parseHashPrefix64(bundle.IoPlan.IoBindingSha256),
            scanNs, scanNs * 2L,
            boolInits.ToArray(),
            intInits.ToArray(),
            realInits.ToArray(),
            lrealInits.ToArray(),
            lrealConsts.ToArray(),
            globalGateSlot,
            heartbeatSlot,
            rpn.ToArray(),
            compiledRungs.ToArray(),
            syncRungs,
            syncSeeds,
            inputWireSlots.ToArray(),
            outputWireSlots.ToArray(),
            createWireLayout(
                nRealIn,
                nIntIn,
                nBoolIn),
            createWireLayout(
                nRealOut,
                nIntOut,
                nBoolOut));
        var corePlanBytes = encodeCorePlanV2(execPlan);
        var execPlanBytes = encodeExecPlanV2(execPlan);
        // Both digests are SHA-256 over the encoded bytes, written as "sha256:" plus lowercase
        // hex. The slot dictionaries are copied into F# maps.
        var result = new CompiledRtBundle(
            execPlan,
            corePlanBytes,
            "sha256:" + Convert.ToHexString(
                SHA256.HashData(corePlanBytes)).ToLowerInvariant(),
            execPlanBytes,
            "sha256:" + Convert.ToHexString(
                SHA256.HashData(execPlanBytes)).ToLowerInvariant(),
            bundle.IoPlan,
            MapModule.OfSeq(
                SeqModule.Map(
                    BoolSlotPair.Shared,
                    boolMap)),
            MapModule.OfSeq(
                SeqModule.Map(
                    IntSlotPair.Shared,
                    intMap)),
            MapModule.OfSeq(
                SeqModule.Map(
                    RealSlotPair.Shared,
                    realMap)),
            MapModule.OfSeq(
                SeqModule.Map(
                    LRealSlotPair.Shared,
                    lrealMap)),
            SeqModule.ToList(inputPlantChannels),
            SeqModule.ToList(outputPlantChannels));
        return result;
    }

    /// <summary>
    /// Nearest-rank percentile over an array sorted ascending by the caller: index ceil(q·n) − 1,
    /// clamped to the array bounds. With 10 values, q = 0.95 gives ceil(9.5) − 1 = 9, the largest
    /// value, and q = 0.5 gives index 4. q = 0 clamps up to index 0, and an empty array gives 0.
    /// </summary>
    internal static long
    percentile(
        long[] sorted,
        double q)
    {
        if (sorted.Length == 0)
        {
            return 0;
        }
        var rank = (int)Math.Ceiling(q * sorted.Length) - 1;
        var hi = Math.Min(
            sorted.Length - 1, rank);
        var idx = Math.Max(0, hi);
        return sorted[idx];
    }

    /// <summary>
    /// Returns the first work, in list order, that matches wref. List.find throws
    /// KeyNotFoundException when none matches.
    /// </summary>
    internal static IrWork FindWorkByRef(ControlProjectIr ir, string wref) =>
        ListModule.Find(new WorkReferenceMatcher(wref), ir.Works);

    /// <summary>
    /// Turns a bool lookup into a lookup that keeps the name beside the found slot. TryPick can
    /// then report which candidate won as well as its slot.
    /// </summary>
    [System.Serializable]
    internal sealed class BoolLookupToTuple : FSharpFunc<string, FSharpOption<Tuple<string, int>>>
    {
        public FSharpFunc<string, FSharpOption<int>> boolLookup;

        [DebuggerNonUserCode]
        internal BoolLookupToTuple(FSharpFunc<string, FSharpOption<int>> boolLookup)
        {
            this.boolLookup = boolLookup;
        }

        public override FSharpOption<Tuple<string, int>> Invoke(string vs)
        {
            var vOpt = boolLookup.Invoke(vs);
            if (vOpt is not null)
            {
                var vSlot = vOpt.Value;
                return FSharpOption<Tuple<string, int>>.Some(new Tuple<string, int>(vs, vSlot));
            }
            return null;
        }
    }

    /// <summary>
    /// Existence test for one base name sfx: true only when SAMPLE_VALID_sfx is in bool slot vSlot
    /// + 1 and PREV_VALID_sfx is in vSlot + 2. A missing name gives None, which never equals Some,
    /// so the check fails.
    /// </summary>
    [System.Serializable]
    internal sealed class SampleValidCheck : FSharpFunc<string, bool>
    {
        public FSharpFunc<string, FSharpOption<int>> boolLookup;

        public int vSlot;

        [DebuggerNonUserCode]
        internal SampleValidCheck(FSharpFunc<string, FSharpOption<int>> boolLookup, int vSlot)
        {
            this.boolLookup = boolLookup;
            this.vSlot = vSlot;
        }

        public override bool Invoke(string sfx)
        {
            var opt3b = boolLookup.Invoke("SAMPLE_VALID_" + sfx);
            var expected1 = vSlot + 1;
            // Generic equality compares the two options by value, so Some 8 matches Some 8 even
            // though they are different objects.
            if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(opt3b, FSharpOption<int>.Some(expected1)))
            {
                opt3b = boolLookup.Invoke("PREV_VALID_" + sfx);
                expected1 = vSlot + 2;
                return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(opt3b, FSharpOption<int>.Some(expected1));
            }
            return false;
        }
    }

    /// <summary>
    /// Chooser for the sync seeds. A variable yields its int slot when its role is a stability
    /// reset role and its name is an int slot; every other variable is skipped.
    /// </summary>
    [System.Serializable]
    internal sealed class StabilityResetSlotSelector : FSharpFunc<PlcVarSpec, FSharpOption<int>>
    {
        public Dictionary<string, int> intMap;

        public FSharpSet<string> stabilityResetRoles;

        [DebuggerNonUserCode]
        internal StabilityResetSlotSelector(Dictionary<string, int> intMap, FSharpSet<string> stabilityResetRoles)
        {
            this.intMap = intMap;
            this.stabilityResetRoles = stabilityResetRoles;
        }

        public override FSharpOption<int> Invoke(PlcVarSpec v)
        {
            if (stabilityResetRoles.Contains(v.Role))
            {
                if (intMap.TryGetValue(v.Name, out var it))
                {
                    return FSharpOption<int>.Some(it);
                }
                return null;
            }
            return null;
        }
    }

    /// <summary>
    /// Sort key for input channels: the chosen plant or PLC name.
    /// </summary>
    [System.Serializable]
    internal sealed class InputChannelName : FSharpFunc<Tuple<string, IoChannelBindingV2>, string>
    {
        [DebuggerNonUserCode]
        internal InputChannelName()
        {
        }

        public override string Invoke(Tuple<string, IoChannelBindingV2> tupledArg) => tupledArg.Item1;

        internal static readonly InputChannelName Shared = new InputChannelName();
    }

    /// <summary>
    /// Chooser that keeps input channels and pairs each with its display name. The plant channel is
    /// preferred, the PLC address is the fallback, and a channel with neither is dropped.
    /// </summary>
    [System.Serializable]
    internal sealed class
    InputChannelBinding : FSharpFunc<IoChannelBindingV2, FSharpOption<Tuple<string, IoChannelBindingV2>>>
    {
        [DebuggerNonUserCode]
        internal InputChannelBinding()
        {
        }

        public override FSharpOption<Tuple<string, IoChannelBindingV2>>
        Invoke(IoChannelBindingV2 ch)
        {
            var dir = ch.Direction;
            var maybePlantAddr = ch.PlantChannel;
            var maybePlcAddr = ch.PlcAddressOpt;
            FSharpOption<string> chopt;
            if (maybePlantAddr is not null)
            {
                chopt = maybePlantAddr;
            }
            else
            {
                chopt = maybePlcAddr;
            }
            if (dir.Tag == IoDirectionV2.Tags.IoDirInput && chopt is not null)
            {
                var some = chopt;
                var addr = some.Value;
                return FSharpOption<Tuple<string, IoChannelBindingV2>>.Some(new Tuple<string, IoChannelBindingV2>(addr, ch));
            }
            return null;
        }

        internal static readonly InputChannelBinding Shared = new InputChannelBinding();
    }

    /// <summary>
    /// Adapts the bool slot dictionary to an F# option-returning function, as
    /// resolveInputValidWireTag expects. An unknown name gives None instead of throwing.
    /// </summary>
    [System.Serializable]
    internal sealed class BoolSlotLookup : FSharpFunc<string, FSharpOption<int>>
    {
        public Dictionary<string, int> boolMap;

        [DebuggerNonUserCode]
        internal BoolSlotLookup(Dictionary<string, int> boolMap)
        {
            this.boolMap = boolMap;
        }

        public override FSharpOption<int> Invoke(string k)
        {
            if (boolMap.TryGetValue(k, out var it))
            {
                return FSharpOption<int>.Some(it);
            }
            return null;
        }
    }

    /// <summary>
    /// Sort key for output channels, the same as for inputs.
    /// </summary>
    [System.Serializable]
    internal sealed class OutputChannelName : FSharpFunc<Tuple<string, IoChannelBindingV2>, string>
    {
        [DebuggerNonUserCode]
        internal OutputChannelName()
        {
        }

        public override string Invoke(Tuple<string, IoChannelBindingV2> tupledArg) => tupledArg.Item1;

        internal static readonly OutputChannelName Shared = new OutputChannelName();
    }

    /// <summary>
    /// Chooser that works like InputChannelBinding but keeps only output-direction channels.
    /// </summary>
    [System.Serializable]
    internal sealed class
    OutputChannelBinding : FSharpFunc<
        IoChannelBindingV2, FSharpOption<Tuple<string, IoChannelBindingV2>>>
    {
        [DebuggerNonUserCode]
        internal OutputChannelBinding()
        {
        }

        public override FSharpOption<Tuple<string, IoChannelBindingV2>>
        Invoke(IoChannelBindingV2 ch)
        {
            var dir = ch.Direction;
            var maybePlantAddr = ch.PlantChannel;
            var maybePlcAddr = ch.PlcAddressOpt;
            FSharpOption<string> chopt;
            if (maybePlantAddr is not null)
            {
                chopt = maybePlantAddr;
            }
            else
            {
                chopt = maybePlcAddr;
            }
            if (dir.Tag == IoDirectionV2.Tags.IoDirOutput && chopt is not null)
            {
                var some = chopt;
                var addr = some.Value;
                return FSharpOption<Tuple<string, IoChannelBindingV2>>.Some(new Tuple<string, IoChannelBindingV2>(addr, ch));
            }
            return null;
        }

        internal static readonly OutputChannelBinding Shared = new OutputChannelBinding();
    }

    /// <summary>
    /// Turns a dictionary entry into a tuple so MapModule.OfSeq can build an F# map. This class and
    /// the three that follow behave identically; only their names differ.
    /// </summary>
    [System.Serializable]
    internal sealed class BoolSlotPair : FSharpFunc<KeyValuePair<string, int>, Tuple<string, int>>
    {
        [DebuggerNonUserCode]
        internal BoolSlotPair()
        {
        }

        public override Tuple<string, int> Invoke(KeyValuePair<string, int> kv) =>
            new Tuple<string, int>(kv.Key, kv.Value);

        internal static readonly BoolSlotPair Shared = new BoolSlotPair();
    }

    [System.Serializable]
    internal sealed class IntSlotPair : FSharpFunc<KeyValuePair<string, int>, Tuple<string, int>>
    {
        [DebuggerNonUserCode]
        internal IntSlotPair()
        {
        }

        public override Tuple<string, int> Invoke(KeyValuePair<string, int> kv) =>
            new Tuple<string, int>(kv.Key, kv.Value);

        internal static readonly IntSlotPair Shared = new IntSlotPair();
    }

    [System.Serializable]
    internal sealed class RealSlotPair : FSharpFunc<KeyValuePair<string, int>, Tuple<string, int>>
    {
        [DebuggerNonUserCode]
        internal RealSlotPair()
        {
        }

        public override Tuple<string, int> Invoke(KeyValuePair<string, int> kv) =>
            new Tuple<string, int>(kv.Key, kv.Value);

        internal static readonly RealSlotPair Shared = new RealSlotPair();
    }

    [System.Serializable]
    internal sealed class LRealSlotPair : FSharpFunc<KeyValuePair<string, int>, Tuple<string, int>>
    {
        [DebuggerNonUserCode]
        internal LRealSlotPair()
        {
        }

        public override Tuple<string, int> Invoke(KeyValuePair<string, int> kv) =>
            new Tuple<string, int>(kv.Key, kv.Value);

        internal static readonly LRealSlotPair Shared = new LRealSlotPair();
    }

    /// <summary>
    /// Keeps diagnostics whose severity is exactly "error"; the comparison is ordinal, so "Error"
    /// does not match.
    /// </summary>
    [System.Serializable]
    internal sealed class ErrorDiagnosticFilter : FSharpFunc<Diagnostic, bool>
    {
        [DebuggerNonUserCode]
        internal ErrorDiagnosticFilter()
        {
        }

        public override bool Invoke(Diagnostic d) =>
            string.Equals(d.Severity, "error");

        internal static readonly ErrorDiagnosticFilter Shared = new ErrorDiagnosticFilter();
    }

    /// <summary>
    /// Matches a work by id, by qualified id, by the joined "system.flow.source" name or by its
    /// bare source name, all compared ordinally. A bare name can match several works, and
    /// FindWorkByRef then takes the first one.
    /// </summary>
    [System.Serializable]
    internal sealed class WorkReferenceMatcher : FSharpFunc<IrWork, bool>
    {
        public string wref;

        [DebuggerNonUserCode]
        internal WorkReferenceMatcher(string wref)
        {
            this.wref = wref;
        }

        public override bool Invoke(IrWork w)
        {
            if (w.Id.Equals(wref, StringComparison.Ordinal)
                || w.QualifiedId.Equals(wref, StringComparison.Ordinal)
                || (w.SystemName + "." + w.FlowName + "." + w.SourceName).Equals(wref, StringComparison.Ordinal))
            {
                return true;
            }
            return w.SourceName.Equals(wref, StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// Keeps COMMAND_INPUT variables that belong to the given work, either by owner id or by a
    /// source name equal to the work's qualified id.
    /// </summary>
    [System.Serializable]
    internal sealed class CommandInputVarFilter : FSharpFunc<PlcVarSpec, bool>
    {
        public IrWork entryWork;

        [DebuggerNonUserCode]
        internal CommandInputVarFilter(IrWork entryWork)
        {
            this.entryWork = entryWork;
        }

        public override bool Invoke(PlcVarSpec v)
        {
            if (string.Equals(v.Role, "COMMAND_INPUT"))
            {
                if (string.Equals(v.OwnerWorkId, entryWork.Id))
                {
                    return true;
                }
                return string.Equals(v.SourceName, entryWork.QualifiedId);
            }
            return false;
        }
    }

    /// <summary>
    /// Keeps FINISH variables owned by the given work; unlike the command-input filter, it matches
    /// by owner id only.
    /// </summary>
    [System.Serializable]
    internal sealed class FinishVarFilter : FSharpFunc<PlcVarSpec, bool>
    {
        public IrWork terminalWork;

        [DebuggerNonUserCode]
        internal FinishVarFilter(IrWork terminalWork)
        {
            this.terminalWork = terminalWork;
        }

        public override bool Invoke(PlcVarSpec v)
        {
            if (string.Equals(v.Role, "FINISH"))
            {
                return string.Equals(v.OwnerWorkId, terminalWork.Id);
            }
            return false;
        }
    }

    /// <summary>
    /// Keeps EXEC_ID variables owned by the given work, matched by owner id only.
    /// </summary>
    [System.Serializable]
    internal sealed class ExecIdVarFilter : FSharpFunc<PlcVarSpec, bool>
    {
        public IrWork terminalWork;

        [DebuggerNonUserCode]
        internal ExecIdVarFilter(IrWork terminalWork)
        {
            this.terminalWork = terminalWork;
        }

        public override bool Invoke(PlcVarSpec v)
        {
            if (string.Equals(v.Role, "EXEC_ID"))
            {
                return string.Equals(v.OwnerWorkId, terminalWork.Id);
            }
            return false;
        }
    }

    /// <summary>
    /// The printf formatting classes below share one pattern. Each step applies one argument to the
    /// inner curried function and wraps the result in the next step class, and a leaf applies the
    /// last argument and returns the string. This leaf ends the int, long, string, long chain that
    /// begins at FormatIntStep.
    /// </summary>
    [System.Serializable]
    internal sealed class FormatLongLeaf : FSharpFunc<long, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<long, string> Inner;

        [DebuggerNonUserCode]
        internal FormatLongLeaf(FSharpFunc<long, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(long value) => Inner.Invoke(value);
    }

    /// <summary>
    /// This step receives the third argument of the FormatIntStep chain and hands on to the long
    /// leaf.
    /// </summary>
    [System.Serializable]
    internal sealed class FormatStringStep : FSharpFunc<string, FSharpFunc<long, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<long, string>> Inner;

        [DebuggerNonUserCode]
        internal FormatStringStep(FSharpFunc<string, FSharpFunc<long, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<long, string> Invoke(string value)
        {
            var next = Inner.Invoke(value);
            return new FormatLongLeaf(next);
        }
    }

    [System.Serializable]
    internal sealed class FormatLongStep : FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>> Inner;

        [DebuggerNonUserCode]
        internal FormatLongStep(FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<long, string>> Invoke(long value)
        {
            var next = Inner.Invoke(value);
            return new FormatStringStep(next);
        }
    }

    /// <summary>
    /// Entry step of a four-argument chain: int, long, string, long. Each call to Invoke builds a
    /// new wrapper, so the chain allocates once per argument.
    /// </summary>
    [System.Serializable]
    internal sealed class
    FormatIntStep : FSharpFunc<int, FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>>> Inner;

        [DebuggerNonUserCode]
        internal FormatIntStep(FSharpFunc<int, FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>> Invoke(int value)
        {
            var next = Inner.Invoke(value);
            return new FormatLongStep(next);
        }
    }

    /// <summary>
    /// Last step of the six-argument chain that starts at FormatStringEndPointStep: string,
    /// endpoint, endpoint, int, int, ulong.
    /// </summary>
    [System.Serializable]
    internal sealed class FormatULongLeaf : FSharpFunc<ulong, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<ulong, string> Inner;

        [DebuggerNonUserCode]
        internal FormatULongLeaf(FSharpFunc<ulong, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(ulong value) => Inner.Invoke(value);
    }

    [System.Serializable]
    internal sealed class FormatIntULongStep : FSharpFunc<int, FSharpFunc<ulong, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<ulong, string>> Inner;

        [DebuggerNonUserCode]
        internal FormatIntULongStep(FSharpFunc<int, FSharpFunc<ulong, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<ulong, string> Invoke(int value)
        {
            var next = Inner.Invoke(value);
            return new FormatULongLeaf(next);
        }
    }

    [System.Serializable]
    internal sealed class FormatIntIntStep : FSharpFunc<int, FSharpFunc<int, FSharpFunc<ulong, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<ulong, string>>> Inner;

        [DebuggerNonUserCode]
        internal FormatIntIntStep(FSharpFunc<int, FSharpFunc<int, FSharpFunc<ulong, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<ulong, string>> Invoke(int value)
        {
            var next = Inner.Invoke(value);
            return new FormatIntULongStep(next);
        }
    }

    /// <summary>
    /// This step takes the second endpoint of that chain, then the two ints and the ulong follow.
    /// </summary>
    [System.Serializable]
    internal sealed class
    FormatEndPointStep : FSharpFunc<IPEndPoint, FSharpFunc<int, FSharpFunc<int, FSharpFunc<ulong, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<IPEndPoint, FSharpFunc<int, FSharpFunc<int, FSharpFunc<ulong, string>>>> Inner;

        [DebuggerNonUserCode]
        internal FormatEndPointStep(FSharpFunc<IPEndPoint, FSharpFunc<int, FSharpFunc<int, FSharpFunc<ulong, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<ulong, string>>> Invoke(IPEndPoint value)
        {
            var next = Inner.Invoke(value);
            return new FormatIntIntStep(next);
        }
    }

    [System.Serializable]
    internal sealed class
    FormatEndPointPairStep : FSharpFunc<IPEndPoint, FSharpFunc<IPEndPoint, FSharpFunc<int, FSharpFunc<int, FSharpFunc<ulong, string>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<IPEndPoint, FSharpFunc<IPEndPoint, FSharpFunc<int, FSharpFunc<int, FSharpFunc<ulong, string>>>>> Inner;

        [DebuggerNonUserCode]
        internal FormatEndPointPairStep(FSharpFunc<IPEndPoint, FSharpFunc<IPEndPoint, FSharpFunc<int, FSharpFunc<int, FSharpFunc<ulong, string>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<IPEndPoint, FSharpFunc<int, FSharpFunc<int, FSharpFunc<ulong, string>>>> Invoke(IPEndPoint value)
        {
            var next = Inner.Invoke(value);
            return new FormatEndPointStep(next);
        }
    }

    /// <summary>
    /// Entry step for the endpoint chain. Its string argument is applied first, and then
    /// FormatEndPointPairStep takes over.
    /// </summary>
    [System.Serializable]
    internal sealed class
    FormatStringEndPointStep : FSharpFunc<
        string,
        FSharpFunc<
            IPEndPoint,
            FSharpFunc<IPEndPoint,
            FSharpFunc<int, FSharpFunc<int, FSharpFunc<ulong, string>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<IPEndPoint, FSharpFunc<IPEndPoint, FSharpFunc<int, FSharpFunc<int, FSharpFunc<ulong, string>>>>>> Inner;

        [DebuggerNonUserCode]
        internal FormatStringEndPointStep(FSharpFunc<string, FSharpFunc<IPEndPoint, FSharpFunc<IPEndPoint, FSharpFunc<int, FSharpFunc<int, FSharpFunc<ulong, string>>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<
            IPEndPoint,
            FSharpFunc<
                IPEndPoint,
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<ulong, string>>>>>
        Invoke(string value)
        {
            var next = Inner.Invoke(value);
            return new FormatEndPointPairStep(next);
        }
    }

    /// <summary>
    /// Leaf of the two-argument int, ulong chain that starts at FormatIntTailStep.
    /// </summary>
    [System.Serializable]
    internal sealed class FormatULongTailLeaf : FSharpFunc<ulong, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<ulong, string> Inner;

        [DebuggerNonUserCode]
        internal FormatULongTailLeaf(FSharpFunc<ulong, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(ulong value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Applies the int, then wraps the result so the ulong comes last.
    /// </summary>
    [System.Serializable]
    internal sealed class FormatIntTailStep : FSharpFunc<int, FSharpFunc<ulong, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<ulong, string>> Inner;

        [DebuggerNonUserCode]
        internal FormatIntTailStep(FSharpFunc<int, FSharpFunc<ulong, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<ulong, string> Invoke(int value)
        {
            var next = Inner.Invoke(value);
            return new FormatULongTailLeaf(next);
        }
    }

    /// <summary>
    /// Leaf of the two-argument int, long chain that starts at FormatIntLongStep.
    /// </summary>
    [System.Serializable]
    internal sealed class FormatLongTailLeaf : FSharpFunc<long, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<long, string> Inner;

        [DebuggerNonUserCode]
        internal FormatLongTailLeaf(FSharpFunc<long, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(long value) => Inner.Invoke(value);
    }

    [System.Serializable]
    internal sealed class FormatIntLongStep : FSharpFunc<int, FSharpFunc<long, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<long, string>> Inner;

        [DebuggerNonUserCode]
        internal FormatIntLongStep(FSharpFunc<int, FSharpFunc<long, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<long, string> Invoke(int value)
        {
            var next = Inner.Invoke(value);
            return new FormatLongTailLeaf(next);
        }
    }

    /// <summary>
    /// Leaf of the int, WireDecodeStatus chain. The status value goes to the inner formatter as it
    /// is.
    /// </summary>
    [System.Serializable]
    internal sealed class FormatWireStatusLeaf : FSharpFunc<WireDecodeStatus, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<WireDecodeStatus, string> Inner;

        [DebuggerNonUserCode]
        internal FormatWireStatusLeaf(FSharpFunc<WireDecodeStatus, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(WireDecodeStatus value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Entry step of the two-argument int, WireDecodeStatus chain.
    /// </summary>
    [System.Serializable]
    internal sealed class FormatIntWireStatusStep : FSharpFunc<int, FSharpFunc<WireDecodeStatus, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<WireDecodeStatus, string>> Inner;

        [DebuggerNonUserCode]
        internal FormatIntWireStatusStep(FSharpFunc<int, FSharpFunc<WireDecodeStatus, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<WireDecodeStatus, string> Invoke(int value)
        {
            var next = Inner.Invoke(value);
            return new FormatWireStatusLeaf(next);
        }
    }

    /// <summary>
    /// Checks one output channel against the current output wire arrays. dBools, dInts and dReals
    /// are indexed by the channel's per-kind index, so a bool channel with index 2 and safe value
    /// false matches when dBools[2] is 0. An LREAL channel, or a safe value whose type does not fit
    /// the slot kind, counts as matching.
    /// </summary>
    [System.Serializable]
    internal sealed class
    SlotValueMatcher : FSharpFunc<
        Tuple<string, PlantPortType, RtSlotKind, int, int, PlantValue>, bool>
    {
        public float[] dReals;

        public int[] dInts;

        public byte[] dBools;

        [DebuggerNonUserCode]
        internal SlotValueMatcher(float[] dReals, int[] dInts, byte[] dBools)
        {
            this.dReals = dReals;
            this.dInts = dInts;
            this.dBools = dBools;
        }

        public override bool Invoke(
            Tuple<string, PlantPortType, RtSlotKind, int, int, PlantValue> tupledArg)
        {
            var slotKind = tupledArg.Item3;
            var slotIdx = tupledArg.Item4;
            var inVal = tupledArg.Item6;
            switch (slotKind)
            {
                case RtSlotKind.RtBoolSlot:
                    // A bool slot is compared as non-zero against the boolean, so any non-zero
                    // byte counts as true.
                    if (inVal is PlantValue.PlantBool pvb)
                    {
                        var b = pvb.Item;
                        return (dBools[slotIdx] != 0) == b;
                    }
                    break;
                case RtSlotKind.RtIntSlot:
                    if (inVal is PlantValue.PlantInt32 pvi)
                    {
                        var i = pvi.Item;
                        return dInts[slotIdx] == i;
                    }
                    break;
                case RtSlotKind.RtRealSlot:
                    if (inVal is PlantValue.PlantFloat32 pvf)
                    {
                        var r = pvf.Item;
                        // Floats are compared exactly, with no tolerance, and NaN never matches.
                        return dReals[slotIdx] == r;
                    }
                    break;
            }
            return true;
        }
    }

    /// <summary>
    /// Leaf of the int, byte chain started by FormatIntByteStep.
    /// </summary>
    [System.Serializable]
    internal sealed class FormatByteLeaf : FSharpFunc<byte, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<byte, string> Inner;

        [DebuggerNonUserCode]
        internal FormatByteLeaf(FSharpFunc<byte, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(byte value) => Inner.Invoke(value);
    }

    [System.Serializable]
    internal sealed class FormatIntByteStep : FSharpFunc<int, FSharpFunc<byte, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<byte, string>> Inner;

        [DebuggerNonUserCode]
        internal FormatIntByteStep(FSharpFunc<int, FSharpFunc<byte, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<byte, string> Invoke(int value)
        {
            var next = Inner.Invoke(value);
            return new FormatByteLeaf(next);
        }
    }

    /// <summary>
    /// Keeps plant ports whose direction equals ActuatorInput, compared through F#'s generic
    /// structural equality.
    /// </summary>
    [System.Serializable]
    internal sealed class ActuatorInputFilter : FSharpFunc<PlantPort, bool>
    {
        [DebuggerNonUserCode]
        internal ActuatorInputFilter()
        {
        }

        public override bool Invoke(PlantPort p)
        {
            var pDir = p.Direction;
            var aiDir = PlantPortDirection.ActuatorInput;
            return pDir.Equals(aiDir, LanguagePrimitives.GenericEqualityComparer);
        }

        internal static readonly ActuatorInputFilter Shared = new ActuatorInputFilter();
    }

    /// <summary>
    /// Maps an output channel to (channel name, current value) from the wire arrays, again by
    /// per-kind index. An LREAL or other kind has no array here and falls back to the channel's
    /// safe value.
    /// </summary>
    [System.Serializable]
    internal sealed class
    PlantSlotToValue : FSharpFunc<
        Tuple<string, PlantPortType, RtSlotKind, int, int, PlantValue>,
        Tuple<string, PlantValue>>
    {
        public float[] dReals;

        public int[] dInts;

        public byte[] dBools;

        [DebuggerNonUserCode]
        internal PlantSlotToValue(float[] dReals, int[] dInts, byte[] dBools)
        {
            this.dReals = dReals;
            this.dInts = dInts;
            this.dBools = dBools;
        }

        public override Tuple<string, PlantValue>
        Invoke(Tuple<string, PlantPortType, RtSlotKind, int, int, PlantValue> tupledArg)
        {
            var plantChannel = tupledArg.Item1;
            var slotKind = tupledArg.Item3;
            var slotIdx = tupledArg.Item4;
            var outVal = tupledArg.Item6;
            var key = plantChannel;
            var value = slotKind switch
            {
                RtSlotKind.RtBoolSlot => PlantValue.NewPlantBool(dBools[slotIdx] != 0),
                RtSlotKind.RtIntSlot => PlantValue.NewPlantInt32(dInts[slotIdx]),
                RtSlotKind.RtRealSlot => PlantValue.NewPlantFloat32(dReals[slotIdx]),
                _ => outVal
            };
            return new Tuple<string, PlantValue>(key, value);
        }
    }

    /// <summary>
    /// Gives a plant port the value decoded from the wire for its channel. A channel missing from
    /// that map gets the port's own safe value, and a port without a safe value gets boolean false.
    /// </summary>
    [System.Serializable]
    internal sealed class PlantPortValueLookup : FSharpFunc<PlantPort, Tuple<string, PlantValue>>
    {
        public FSharpMap<string, PlantValue> outMapFromWire;

        [DebuggerNonUserCode]
        internal PlantPortValueLookup(FSharpMap<string, PlantValue> outMapFromWire)
        {
            this.outMapFromWire = outMapFromWire;
        }

        public override Tuple<string, PlantValue> Invoke(PlantPort pt)
        {
            PlantValue defVal;
            var safeOpt = pt.SafeValue;
            var def0 = PlantValue.NewPlantBool(false);
            if (safeOpt is not null)
            {
                defVal = safeOpt.Value;
            }
            else
            {
                defVal = def0;
            }
            var chk = pt.Channel;
            safeOpt = MapModule.TryFind(pt.Channel, outMapFromWire);
            PlantValue valOpt;
            if (safeOpt is not null)
            {
                valOpt = safeOpt.Value;
            }
            else
            {
                valOpt = defVal;
            }
            return new Tuple<string, PlantValue>(chk, valOpt);
        }
    }

    /// <summary>
    /// Leaf of the string, double, double, bool chain used by AxisStateLogFormatter.
    /// </summary>
    [System.Serializable]
    internal sealed class FormatBoolLeaf : FSharpFunc<bool, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<bool, string> Inner;

        [DebuggerNonUserCode]
        internal FormatBoolLeaf(FSharpFunc<bool, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(bool value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Applies the second double and then hands on to the bool leaf.
    /// </summary>
    [System.Serializable]
    internal sealed class FormatDoubleBoolStep : FSharpFunc<double, FSharpFunc<bool, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<double, FSharpFunc<bool, string>> Inner;

        [DebuggerNonUserCode]
        internal FormatDoubleBoolStep(FSharpFunc<double, FSharpFunc<bool, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<bool, string> Invoke(double value)
        {
            var next = Inner.Invoke(value);
            return new FormatBoolLeaf(next);
        }
    }

    [System.Serializable]
    internal sealed class FormatDoubleDoubleStep : FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>> Inner;

        [DebuggerNonUserCode]
        internal FormatDoubleDoubleStep(FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<double, FSharpFunc<bool, string>> Invoke(double value)
        {
            var next = Inner.Invoke(value);
            return new FormatDoubleBoolStep(next);
        }
    }

    /// <summary>
    /// Entry step of that chain: the axis key goes in first, then position, velocity and
    /// acknowledge.
    /// </summary>
    [System.Serializable]
    internal sealed class
    FormatStringDoubleStep : FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>>> Inner;

        [DebuggerNonUserCode]
        internal FormatStringDoubleStep(FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>>
        Invoke(string value)
        {
            var next = Inner.Invoke(value);
            return new FormatDoubleDoubleStep(next);
        }
    }

    /// <summary>
    /// Formats one (axis key, state) pair. Key "X" with position 1.23456, velocity 0 and
    /// acknowledge true gives "X(pos=1.235,vel=0.000,ack=true)"; %.3f rounds to three decimals and
    /// %b prints true or false.
    /// </summary>
    [System.Serializable]
    internal sealed class AxisStateLogFormatter : FSharpFunc<Tuple<string, PlantAxisState>, string>
    {
        [DebuggerNonUserCode]
        internal AxisStateLogFormatter()
        {
        }

        public override string Invoke(Tuple<string, PlantAxisState> tupledArg)
        {
            var k = tupledArg.Item1;
            var state = tupledArg.Item2;
            // The format object is built again on every call; InvokeFast then supplies all four
            // arguments through the step chain.
            var format =
                PrintfModule.PrintFormatToStringThen(
                    new PrintfFormat<
                        FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>>>,
                        Unit,
                        string,
                        string,
                        Tuple<string, double, double, bool>>("%s(pos=%.3f,vel=%.3f,ack=%b)"));
            return FSharpFunc<string, double>.InvokeFast<double, bool, string>(
                new FormatStringDoubleStep(format),
                k,
                state.Position,
                state.Velocity,
                state.Ack);
        }

        internal static readonly AxisStateLogFormatter Shared = new AxisStateLogFormatter();
    }

    [System.Serializable]
    internal sealed class FormatStringLeaf : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal FormatStringLeaf(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Step of the int, ulong, ulong, string chain: it applies the first ulong and passes to the
    /// ulong-then-string steps.
    /// </summary>
    [System.Serializable]
    internal sealed class FormatULongStringStep : FSharpFunc<ulong, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<ulong, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal FormatULongStringStep(FSharpFunc<ulong, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(ulong value)
        {
            var next = Inner.Invoke(value);
            return new FormatStringLeaf(next);
        }
    }

    [System.Serializable]
    internal sealed class
    FormatULongULongStep : FSharpFunc<ulong, FSharpFunc<ulong, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<ulong, FSharpFunc<ulong, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal FormatULongULongStep(FSharpFunc<ulong, FSharpFunc<ulong, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<ulong, FSharpFunc<string, string>> Invoke(ulong value)
        {
            var next = Inner.Invoke(value);
            return new FormatULongStringStep(next);
        }
    }

    /// <summary>
    /// Entry step of that four-argument chain; the string leaf comes last.
    /// </summary>
    [System.Serializable]
    internal sealed class
    FormatIntULongULongStep : FSharpFunc<int, FSharpFunc<ulong, FSharpFunc<ulong, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<ulong, FSharpFunc<ulong, FSharpFunc<string, string>>>> Inner;

        [DebuggerNonUserCode]
        internal FormatIntULongULongStep(FSharpFunc<int, FSharpFunc<ulong, FSharpFunc<ulong, FSharpFunc<string, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<ulong, FSharpFunc<ulong, FSharpFunc<string, string>>>
        Invoke(int value)
        {
            var next = Inner.Invoke(value);
            return new FormatULongULongStep(next);
        }
    }

    /// <summary>
    /// Leaf of the second string, double, double, bool chain, used by AxisStateSummaryFormatter.
    /// </summary>
    [System.Serializable]
    internal sealed class FormatBoolTail : FSharpFunc<bool, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<bool, string> Inner;

        [DebuggerNonUserCode]
        internal FormatBoolTail(FSharpFunc<bool, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(bool value) => Inner.Invoke(value);
    }

    [System.Serializable]
    internal sealed class FormatDoubleBoolTail : FSharpFunc<double, FSharpFunc<bool, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<double, FSharpFunc<bool, string>> Inner;

        [DebuggerNonUserCode]
        internal FormatDoubleBoolTail(FSharpFunc<double, FSharpFunc<bool, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<bool, string> Invoke(double value)
        {
            var next = Inner.Invoke(value);
            return new FormatBoolTail(next);
        }
    }

    [System.Serializable]
    internal sealed class FormatDoubleDoubleTail : FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>> Inner;

        [DebuggerNonUserCode]
        internal FormatDoubleDoubleTail(FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<double, FSharpFunc<bool, string>> Invoke(double value)
        {
            var next = Inner.Invoke(value);
            return new FormatDoubleBoolTail(next);
        }
    }

    /// <summary>
    /// Entry step of the summary chain. It has the same shape as FormatStringDoubleStep but wraps
    /// in the Tail classes.
    /// </summary>
    [System.Serializable]
    internal sealed class
    FormatStringDoubleDoubleStep : FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>>> Inner;

        [DebuggerNonUserCode]
        internal FormatStringDoubleDoubleStep(FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>>
        Invoke(string value)
        {
            var next = Inner.Invoke(value);
            return new FormatDoubleDoubleTail(next);
        }
    }

    /// <summary>
    /// Uses the same format string as AxisStateLogFormatter, so for the same input both produce
    /// identical text.
    /// </summary>
    [System.Serializable]
    internal sealed class AxisStateSummaryFormatter : FSharpFunc<Tuple<string, PlantAxisState>, string>
    {
        [DebuggerNonUserCode]
        internal AxisStateSummaryFormatter()
        {
        }

        public override string Invoke(Tuple<string, PlantAxisState> tupledArg)
        {
            var k = tupledArg.Item1;
            var state = tupledArg.Item2;
            var format = PrintfModule.PrintFormatToStringThen(
                new PrintfFormat<
                    FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>>>,
                    Unit,
                    string,
                    string,
                    Tuple<string, double, double, bool>>("%s(pos=%.3f,vel=%.3f,ack=%b)"));
            return FSharpFunc<string, double>.InvokeFast<double, bool, string>(
                new FormatStringDoubleDoubleStep(format),
                k,
                state.Position,
                state.Velocity,
                state.Ack);
        }

        internal static readonly AxisStateSummaryFormatter Shared = new AxisStateSummaryFormatter();
    }

    [System.Serializable]
    internal sealed class FormatStringTail : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal FormatStringTail(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Applies the first string of the int, string, string chain and leaves the last string to
    /// FormatStringTail.
    /// </summary>
    [System.Serializable]
    internal sealed class FormatStringPairStep : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal FormatStringPairStep(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            var next = Inner.Invoke(value);
            return new FormatStringTail(next);
        }
    }

    /// <summary>
    /// Entry step of that three-argument chain.
    /// </summary>
    [System.Serializable]
    internal sealed class FormatIntStringPairStep : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal FormatIntStringPairStep(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(int value)
        {
            var next = Inner.Invoke(value);
            return new FormatStringPairStep(next);
        }
    }

    [System.Serializable]
    internal sealed class FormatBoolTailStep : FSharpFunc<bool, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<bool, string> Inner;

        [DebuggerNonUserCode]
        internal FormatBoolTailStep(FSharpFunc<bool, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(bool value) => Inner.Invoke(value);
    }

    /// <summary>
    /// Two-argument chain, long then bool, finished by FormatBoolTailStep.
    /// </summary>
    [System.Serializable]
    internal sealed class FormatLongBoolStep : FSharpFunc<long, FSharpFunc<bool, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<long, FSharpFunc<bool, string>> Inner;

        [DebuggerNonUserCode]
        internal FormatLongBoolStep(FSharpFunc<long, FSharpFunc<bool, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<bool, string> Invoke(long value)
        {
            var next = Inner.Invoke(value);
            return new FormatBoolTailStep(next);
        }
    }

    /// <summary>
    /// True only when a measured duration is strictly longer than the PLC period. A scan that takes
    /// exactly plcPeriodNs does not count.
    /// </summary>
    [System.Serializable]
    internal sealed class PeriodExceedsCheck : FSharpFunc<long, bool>
    {
        public long plcPeriodNs;

        [DebuggerNonUserCode]
        internal PeriodExceedsCheck(long plcPeriodNs)
        {
            this.plcPeriodNs = plcPeriodNs;
        }

        public override bool Invoke(long ns)
        {
            return ns > plcPeriodNs;
        }
    }

    /// <summary>
    /// Leaf for the ninth and last argument of the chain started by FormatStringStringStringStep:
    /// three strings, two ints, an optional int, an optional int pair, a bool and a string.
    /// </summary>
    [System.Serializable]
    internal sealed class FormatStringNineLeaf : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal FormatStringNineLeaf(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        public override string Invoke(string value) => Inner.Invoke(value);
    }

    [System.Serializable]
    internal sealed class FormatBoolStringStep : FSharpFunc<bool, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<bool, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal FormatBoolStringStep(FSharpFunc<bool, FSharpFunc<string, string>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(bool value)
        {
            var next = Inner.Invoke(value);
            return new FormatStringNineLeaf(next);
        }
    }

    /// <summary>
    /// This step applies the optional pair. None and Some both pass through to the inner formatter
    /// without change.
    /// </summary>
    [System.Serializable]
    internal sealed class
    FormatOptionTupleStep : FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal FormatOptionTupleStep(FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<bool, FSharpFunc<string, string>> Invoke(FSharpOption<Tuple<int, int>> value)
        {
            var next = Inner.Invoke(value);
            return new FormatBoolStringStep(next);
        }
    }

    /// <summary>
    /// This step applies the optional int, the sixth argument of the chain.
    /// </summary>
    [System.Serializable]
    internal sealed class
    FormatOptionIntStep : FSharpFunc<FSharpOption<int>, FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<FSharpOption<int>, FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>>> Inner;

        [DebuggerNonUserCode]
        internal FormatOptionIntStep(FSharpFunc<FSharpOption<int>, FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>> Invoke(FSharpOption<int> value)
        {
            var next = Inner.Invoke(value);
            return new FormatOptionTupleStep(next);
        }
    }

    /// <summary>
    /// This step applies the second int of the chain.
    /// </summary>
    [System.Serializable]
    internal sealed class
    FormatIntOptionStep : FSharpFunc<
        int,
        FSharpFunc<
            FSharpOption<int>,
            FSharpFunc<FSharpOption<Tuple<int, int>>,
            FSharpFunc<bool, FSharpFunc<string, string>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<FSharpOption<int>, FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>>>> Inner;

        [DebuggerNonUserCode]
        internal FormatIntOptionStep(FSharpFunc<int, FSharpFunc<FSharpOption<int>, FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<FSharpOption<int>, FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>>> Invoke(int value)
        {
            var next = Inner.Invoke(value);
            return new FormatOptionIntStep(next);
        }
    }

    [System.Serializable]
    internal sealed class
    FormatIntIntOptionStep : FSharpFunc<int, FSharpFunc<int, FSharpFunc<FSharpOption<int>, FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<int, FSharpFunc<FSharpOption<int>, FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>>>>> Inner;

        [DebuggerNonUserCode]
        internal FormatIntIntOptionStep(FSharpFunc<int, FSharpFunc<int, FSharpFunc<FSharpOption<int>, FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<FSharpOption<int>, FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>>>> Invoke(int value)
        {
            var next = Inner.Invoke(value);
            return new FormatIntOptionStep(next);
        }
    }

    /// <summary>
    /// This step applies the third string, then hands the two ints to FormatIntIntOptionStep.
    /// </summary>
    [System.Serializable]
    internal sealed class
    FormatStringIntStep : FSharpFunc<
        string,
        FSharpFunc<
            int,
            FSharpFunc<int,
            FSharpFunc<FSharpOption<int>,
            FSharpFunc<FSharpOption<Tuple<int, int>>,
            FSharpFunc<bool, FSharpFunc<string, string>>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<FSharpOption<int>, FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>>>>>> Inner;

        [DebuggerNonUserCode]
        internal FormatStringIntStep(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<FSharpOption<int>, FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<FSharpOption<int>, FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>>>>> Invoke(string value)
        {
            var next = Inner.Invoke(value);
            return new FormatIntIntOptionStep(next);
        }
    }

    [System.Serializable]
    internal sealed class
    FormatStringStringStep : FSharpFunc<
        string,
        FSharpFunc<
            string,
            FSharpFunc<
                int,
                FSharpFunc<int,
                    FSharpFunc<FSharpOption<int>,
                    FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<FSharpOption<int>, FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>>>>>>> Inner;

        [DebuggerNonUserCode]
        internal FormatStringStringStep(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<FSharpOption<int>, FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>>>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<FSharpOption<int>, FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>>>>>> Invoke(string value)
        {
            var next = Inner.Invoke(value);
            return new FormatStringIntStep(next);
        }
    }

    /// <summary>
    /// Entry step of the nine-argument chain. Each Invoke below passes to the next wrapper until
    /// FormatStringNineLeaf returns the string.
    /// </summary>
    [System.Serializable]
    internal sealed class
    FormatStringStringStringStep : FSharpFunc<
        string,
        FSharpFunc<
            string,
            FSharpFunc<
                string,
                FSharpFunc<
                    int, FSharpFunc<int,
                    FSharpFunc<FSharpOption<int>,
                    FSharpFunc<FSharpOption<Tuple<int, int>>,
                    FSharpFunc<bool, FSharpFunc<string, string>>>>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<FSharpOption<int>, FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>>>>>>>> Inner;

        [DebuggerNonUserCode]
        internal FormatStringStringStringStep(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<FSharpOption<int>, FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>>>>>>>> inner)
        {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<FSharpOption<int>, FSharpFunc<FSharpOption<Tuple<int, int>>, FSharpFunc<bool, FSharpFunc<string, string>>>>>>>> Invoke(string value)
        {
            var next = Inner.Invoke(value);
            return new FormatStringStringStep(next);
        }
    }
}
